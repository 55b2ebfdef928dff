// Stand-in for Caliburn.Micro, written for this project: a view model that can close the window
// WindowManager showed it in. No WPF types here (the window is closed through a delegate
// WindowManager sets), so it loads under Mono in tests.
using System;

namespace Caliburn.Micro
{
    /// <summary>
    /// View model shown in its own window.
    /// </summary>
    public class Screen : ViewAware
    {
        private Action<bool?> _closer;

        /// <summary>
        /// Closes the window this screen was shown in by WindowManager. When it was shown as a
        /// dialog and <paramref name="dialogResult"/> has a value, that value becomes the dialog's
        /// result. Does nothing when the screen is not shown in a window of its own.
        /// </summary>
        public virtual void TryClose(bool? dialogResult = null)
        {
            _closer?.Invoke(dialogResult);
        }

        internal void SetCloser(Action<bool?> closer)
        {
            _closer = closer;
        }

        internal void ClearCloser(Action<bool?> closer)
        {
            if (_closer == closer)
            {
                _closer = null;
            }
        }
    }
}
