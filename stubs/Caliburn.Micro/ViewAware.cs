// Stand-in for Caliburn.Micro, written for this project: a view model that is told when its view
// has loaded and is ready. No WPF types here (views are plain objects), so it loads under Mono in
// tests; WindowManager and View.Model (the UI half of this assembly) call the internal hooks.
namespace Caliburn.Micro
{
    /// <summary>
    /// View model aware of its view.
    /// </summary>
    public class ViewAware : PropertyChangedBase
    {
        private object _view;

        /// <summary>
        /// The view most recently attached to this view model, or null.
        /// </summary>
        public object GetView()
        {
            return _view;
        }

        /// <summary>
        /// Called once the attached view has loaded.
        /// </summary>
        protected virtual void OnViewLoaded(object view)
        {
        }

        /// <summary>
        /// Called after <see cref="OnViewLoaded"/>, once the loaded view has been laid out and rendered.
        /// </summary>
        protected virtual void OnViewReady(object view)
        {
        }

        internal void AttachView(object view)
        {
            _view = view;
        }

        internal void RaiseViewLoaded(object view)
        {
            OnViewLoaded(view);
        }

        internal void RaiseViewReady(object view)
        {
            OnViewReady(view);
        }
    }
}
