/*
 * Switches between four activation pages held for the life of the container: entering a code,
 * showing the current activation, success and failure. On load it picks the entry page or the
 * status page from the stored activation record; each child's events then move Content to the next
 * page, and the success page's Next raises OnActivated for the host. Because the children are
 * created once and reused, anything a child holds, such as a typed code, is still there when its
 * page is shown again.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Login;
using System;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Activate
{
    /// <summary>
    /// ActivateContainerView.xaml 的交互逻辑
    /// </summary>
    public class ActivateContainerViewModel : Screen
    {
        private ActivatedViewModel _activatedViewModel;
        private ActivateFailViewModel _activateFailViewModel;
        private ActivateSuccessViewModel _activateSuccessViewModel;
        private ActivatingViewModel _activatingViewModel;

        /// <summary>
        /// 激活成功后事件
        /// </summary>
        public event Action OnActivated;

        /// <summary>
        /// 页面关闭事件
        /// </summary>
        public event Action OnClosed;
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="mode"></param>
        public ActivateContainerViewModel(int mode)
        {
            // Mode only changes the step label here: mode 1 shows "1/2", any other value leaves
            // Step null.
            Mode = mode;
            if(mode == 1)
            {
                Step = "1/2";
            }
            // Handlers are wired once here; the two pages that send a code share the same success
            // and failure outcomes.
            _activatedViewModel = new ActivatedViewModel();
            _activatedViewModel.OnActivateFailed += _activatedViewModel_OnActivateFailed;
            _activatedViewModel.OnActivteSuccess += _activatedViewModel_OnActivteSuccess;

            _activateFailViewModel = new ActivateFailViewModel();
            _activateFailViewModel.OnReActivate += _activateFailViewModel_OnReActivate;

            _activateSuccessViewModel = new ActivateSuccessViewModel();
            _activateSuccessViewModel.OnNext += _activateSuccessViewModel_OnNext;

            _activatingViewModel = new ActivatingViewModel();
            _activatingViewModel.OnActivateFailed += _activatingViewModel_OnActivateFailed;
            _activatingViewModel.OnActivteSuccess += _activatingViewModel_OnActivteSuccess;
        }

        /// <summary>
        /// 获取使用场景模式
        /// </summary>
        public int Mode { get; private set; }

        private string header = "激活授权";
        /// <summary>
        /// 获取或设置首部
        /// </summary>
        public string Header
        {
            get
            {
                return header;
            }

            set
            {
                header = value;
                NotifyOfPropertyChange(() => Header);
            }
        }

        private string step;
        /// <summary>
        /// 设置或获取步骤 1/5 2/5
        /// </summary>
        public string Step
        {
            get
            {
                return step;
            }

            set
            {
                step = value;
                NotifyOfPropertyChange(() => Step);
            }
        }

        private ViewAware content;
        /// <summary>
        /// 获取当前激活页面
        /// </summary>
        public ViewAware Content
        {
            get
            {
                return content;
            }

            set
            {
                content = value;
                NotifyOfPropertyChange(() => Content);
            }
        }

        /// <summary>
        /// 当视图加载
        /// </summary>
        /// <param name="view"></param>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Only the stored activation record decides the first page; the server record is left
            // to the status page, which shows its error text when it is not valid.
            ActivateModel model = ActivateManager.Instance.GetActivateInfo();

            if (model == null)
            {
                //需要激活
                Content = _activatingViewModel;
                return;
            }
            Content = _activatedViewModel;
        }
        #region 激活中视图激活成功
        /// <summary>
        /// 激活中视图激活成功
        /// </summary>
        private void _activatingViewModel_OnActivteSuccess()
        {
            Content = _activateSuccessViewModel;
        }
        /// <summary>
        /// 激活中视图激活失败
        /// </summary>
        private void _activatingViewModel_OnActivateFailed()
        {
            Content = _activateFailViewModel;
        }
        #endregion
        #region 激活状态页面激活成功
        /// <summary>
        /// 激活状态页面激活成功
        /// </summary>
        private void _activatedViewModel_OnActivteSuccess()
        {
            Content = _activateSuccessViewModel;
        }
        /// <summary>
        /// 激活状态页面激活失败
        /// </summary>
        private void _activatedViewModel_OnActivateFailed()
        {
            Content = _activateFailViewModel;
        }
        #endregion
        /// <summary>
        /// 激活成功点击下一步
        /// </summary>
        private void _activateSuccessViewModel_OnNext()
        {
            // The status page reloads the records before it is shown, so it displays the code just
            // activated rather than the one it loaded earlier.
            _activatedViewModel.RefreshCode();
            Content = _activatedViewModel;
            // Raised after Content changes, so a host that swaps in another page replaces the
            // status page.
            OnActivated?.Invoke();
        }
        /// <summary>
        /// 激活失败点击重新激活
        /// </summary>
        private void _activateFailViewModel_OnReActivate()
        {
            // Unlike the load path, a retry needs both the activation record and the server record
            // to return to the status page; if either is missing the code entry page is shown.
            ActivateModel model = ActivateManager.Instance.GetActivateInfo();
            ServerVaildRecordModel serverModel = ActivateManager.Instance.GetServerVaild();
            if (model == null || serverModel == null)
            {
                Content = _activatingViewModel;
            }
            else
            {
                _activatedViewModel.RefreshCode();
                Content = _activatedViewModel;
            }
        }
        /// <summary>
        /// 点击关闭
        /// </summary>
        public void Close()
        {
            // OnClosed fires before TryClose, so a host that closes or shuts down in its handler
            // does so while this screen is still open.
            OnClosed?.Invoke();
            TryClose();
        }
    }
}
