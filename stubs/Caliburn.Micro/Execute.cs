// Stand-in for Caliburn.Micro, written for this project: runs actions on the UI thread through a
// marshaller the bootstrapper sets. No WPF types here, so it loads under Mono in tests; with no
// marshaller set the actions run inline on the calling thread.
using System;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>
    /// UI-thread execution helpers.
    /// </summary>
    public static class Execute
    {
        private static Action<Action> _marshaller;
        private static Func<Action, Task> _asyncMarshaller;

        /// <summary>
        /// Sets how actions reach the UI thread. <paramref name="marshaller"/> must run the action
        /// synchronously on the UI thread (inline when already there); <paramref name="asyncMarshaller"/>,
        /// when given, queues the action on the UI thread and returns a task completing after it ran.
        /// Passing null for both restores inline execution.
        /// </summary>
        public static void SetUIThreadMarshaller(Action<Action> marshaller, Func<Action, Task> asyncMarshaller = null)
        {
            _marshaller = marshaller;
            _asyncMarshaller = asyncMarshaller;
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public static void OnUIThread(Action action)
        {
            var marshaller = _marshaller;
            if (marshaller == null)
            {
                action();
            }
            else
            {
                marshaller(action);
            }
        }

        /// <summary>
        /// Queues the action on the UI thread; the task completes once it has run.
        /// </summary>
        public static Task OnUIThreadAsync(Action action)
        {
            var asyncMarshaller = _asyncMarshaller;
            if (asyncMarshaller != null)
            {
                return asyncMarshaller(action);
            }

            var marshaller = _marshaller;
            if (marshaller != null)
            {
                return Task.Run(() => marshaller(action));
            }

            try
            {
                action();
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                var source = new TaskCompletionSource<bool>();
                source.SetException(ex);
                return source.Task;
            }
        }
    }
}
