/*
 * Serves as the base for Caliburn screens whose view is a WPF Window of a known type. It captures
 * the typed window when the view loads and records when that window closes. Show, Hide, Activate
 * and SetLocation all pass one check and do nothing before the view has loaded or after it has
 * closed, so callers need no null checks of their own. Subclasses override Closed to react when
 * the window closes.
 */
using Caliburn.Micro;
using System.Windows;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels
{
    public abstract class ViewScreen<TView> : Screen
        where TView : Window
    {
        private TView _view;
        /// <summary>
        /// This class sets it only when the window closes, though the public IsDisposed setter lets
        /// other code change it too.
        /// </summary>
        private bool isDispose;

        /// <summary>
        /// 视图
        /// </summary>
        public TView View
        {
            get { return _view; }
        }

        /// <summary>
        /// 是否释放掉
        /// </summary>
        public bool IsDisposed
        {
            set
            {
                isDispose = value;
            }
            get
            {
                return isDispose;
            }
        }

        protected override void OnViewLoaded(object view)
        {
            // The loaded view must be a TView. The as-cast gives null otherwise, and the event
            // wiring below then fails.
            _view = view as TView;
            // Detaching before attaching keeps a single Closed handler if the view loads more than
            // once.
            _view.Closed -= _view_Closed;
            _view.Closed += _view_Closed;
            base.OnViewLoaded(view);
        }

        /// <summary>
        /// 销毁之前
        /// </summary>
        protected virtual void Closed()
        {

        }

        private void _view_Closed(object sender, System.EventArgs e)
        {
            IsDisposed = true;
            this.Closed();
        }

        /// <summary>
        /// 显示
        /// </summary>
        public void Show()
        {
            if (!VaildateWindowStatus())
            {
                return;
            }

            _view.Show();
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public void Hide()
        {
            if (!VaildateWindowStatus())
            {
                return;
            }

            _view.Hide();
        }

        public void Activate()
        {
            if (!VaildateWindowStatus())
            {
                return;
            }

            _view.Activate();
        }

        /// <summary>
        /// 设置位置
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        public void SetLocation(int left, int top)
        {
            if (!VaildateWindowStatus())
            {
                return;
            }
            _view.Left = left;
            _view.Top = top;
        }

        /// <summary>
        /// 验证窗口状态
        /// </summary>
        private bool VaildateWindowStatus()
        {
            // Returns false before OnViewLoaded has run or after the window has closed.
            if (_view == null || isDispose)
            {
                return false;
            }

            return true;
        }
    }
}
