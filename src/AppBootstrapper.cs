using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.ViewModels;
using System;
using System.Windows;

namespace K12SmartLessonForPad.ScreenDevice
{
    /// <summary>
    /// 程序启动器：注册服务，启动时显示 ShellViewModel
    /// </summary>
    public class AppBootstrapper : BootstrapperBase
    {
        private IWindowManager _windowManager;

        private IEventAggregator _eventAggregator;

        public AppBootstrapper()
        {
            Initialize();
        }

        /// <summary>
        /// 窗口管理与事件聚合各一个实例
        /// </summary>
        protected override void Configure()
        {
            _windowManager = new WindowManager();
            _eventAggregator = new EventAggregator();
        }

        protected override object GetInstance(Type service, string key)
        {
            if (service == typeof(IWindowManager) || service == typeof(WindowManager))
            {
                return _windowManager;
            }

            if (service == typeof(IEventAggregator) || service == typeof(EventAggregator))
            {
                return _eventAggregator;
            }

            return Activator.CreateInstance(service);
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            LoggerManager.LogInstance.Info("程序启动");

            // 组播管理自己订阅事件，只在这里创建
            BroadcastManager broadcastManager = BroadcastManager.Instance;

            // 网络服务：PAD的Socket服务与广播、PAD投屏、教师端多屏命令
            NetworkManager.Instance.Start();
            ExhibitionManager exhibitionManager = ExhibitionManager.Instance;
            MultiScreenManager.Instance.Start();

            DisplayRootViewFor<ShellViewModel>();
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            // 网络服务：停止
            SessionManager.Instance.Disconnected();
            NetworkManager.Instance.Stop();

            LoggerManager.LogInstance.Info("程序退出");
        }
    }
}
