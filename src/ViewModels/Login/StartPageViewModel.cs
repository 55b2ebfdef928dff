/*
 * Runs the first-start flow in one window: the activation container in mode 1 is shown first, and
 * once activation completes the group setting page in mode 1 replaces it. Closing the activation
 * page shuts the whole application down, while finishing group setting only closes this window.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Activate;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Login
{
    /// <summary>
    /// StartWindowViewModel.xaml 的交互逻辑
    /// </summary>
    public class StartPageViewModel : Screen
    {
        private GroupSettingViewModel _groupSettingViewModel;
        private ActivateContainerViewModel _activateContainerViewModel;
        private ViewAware contentView;

        /// <summary>
        /// 初始化
        /// </summary>
        public StartPageViewModel()
        {
            _groupSettingViewModel = new GroupSettingViewModel(mode: 1);
            _groupSettingViewModel.OnGroupSetting += _groupSettingViewModel_OnGroupSetting;

            _activateContainerViewModel = new ActivateContainerViewModel(mode: 1);
            _activateContainerViewModel.OnActivated += _activateContainerViewModel_OnActivated;
            _activateContainerViewModel.OnClosed += _activateContainerViewModel_OnClosed;
        }

        /// <summary>
        /// 当视图加载完毕
        /// </summary>
        /// <param name="view"></param>
        protected override void OnViewLoaded(object view)
        {
            // Content is set when the view loads rather than in the constructor, so the activation
            // page is what appears first.
            ContentView = _activateContainerViewModel;
            base.OnViewLoaded(view);
        }

        /// <summary>
        /// 当激活成功
        /// </summary>
        private void _activateContainerViewModel_OnActivated()
        {
            ContentView = _groupSettingViewModel;
        }

        /// <summary>
        /// 当激活页面关闭
        /// </summary>
        private void _activateContainerViewModel_OnClosed()
        {
            TryClose();
            // Shutdown follows TryClose, so without an activation the application does not
            // continue past the start page.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// 组设置完毕
        /// </summary>
        /// <param name="obj"></param>
        private void _groupSettingViewModel_OnGroupSetting(int obj)
        {
            // The group number passed in is not used here; the window just closes.
            TryClose();
        }

        /// <summary>
        /// 当前显示页面
        /// </summary>
        public ViewAware ContentView
        {
            get
            {
                return contentView;
            }

            set
            {
                contentView = value;
                NotifyOfPropertyChange(() => ContentView);
            }
        }    
    }
}
