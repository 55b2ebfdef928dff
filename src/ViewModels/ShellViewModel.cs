/*
 * Runs the screen device's startup shell. It listens for UDP broadcasts that fill the login list,
 * and it switches the shell's content between the login and login-success view models as sessions
 * connect and disconnect. When the view loads it checks activation and the group number, showing a
 * dialog when either is missing, and then starts broadcasting. A connected session hides this
 * window and shows the main container window, while a disconnect brings the shell back with the
 * login content. The menu actions open dialogs for the network, the group number and activation,
 * and refuse network and group changes while the login-success content is shown.
 */
using Caliburn.Micro;
using Newtonsoft.Json;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models.SessionModels;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Activate;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Login;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Main;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Notifications;
using K12SmartLessonForPad.ScreenDevice.Views;
using K12SmartLessonForPad.Utility.Protocols.Broadcast;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels
{
    /// <summary>
	/// 大屏带网络启动
	/// </summary>
    public class ShellViewModel : ViewScreen<ShellView>,
        IHandle<SessionConnectedEventModel>,
        IHandle<SessionDisconnectedEventModel>,
        IHandle<ToolBarExitEventModel>,
        IHandle<ShowShellViewEventModel>
    {
        /// <summary>
        /// Created in InitBoardcast and stays null if the listener constructor throws, which is why
        /// WindowClose stops it with a null-conditional call.
        /// </summary>
        private BroadcastListener _broadcastListener;

        private readonly IEventAggregator _event;

        private readonly IWindowManager _windowManager;

        private LoginViewModel _loginViewModel;

        private LoginSuccessViewModel _loginSuccessViewModel;

        private GroupSettingScreenViewModel _groupSettingViewModel;

        private NetworkSelectViewModel _networkSelectViewModel;

        /// <summary>
        /// Unlike the other child view models, this one is built at field initialisation. Its View
        /// stays null until the first connect shows it through the window manager, and both
        /// WindowClose and the connect handler branch on that null.
        /// </summary>
        private ScreenMainContainerViewModel mainViewModel = new ScreenMainContainerViewModel();

        private ActivateContainerScreenViewModel _activateContainerScreenViewModel;

        /// <summary>
        /// Backing field for LoginContent. It holds either _loginViewModel or
        /// _loginSuccessViewModel, and ChangeNetwork and ChangeGroupNo compare it by reference to
        /// tell whether a session is up.
        /// </summary>
        private ViewAware loginContent;

        private bool isMenuPopup;

        public ShellViewModel()
        {
            _windowManager = IoC.Get<IWindowManager>();
            _event = IoC.Get<IEventAggregator>();
            // Registers this instance for the four IHandle message types declared on the class.
            _event.Subscribe(this);
            _loginViewModel = new LoginViewModel();
            // Starts listening once _loginViewModel, which every broadcast goes to, is assigned.
            InitBoardcast();
            _loginSuccessViewModel = new LoginSuccessViewModel();
            _groupSettingViewModel = new GroupSettingScreenViewModel();
            // Only this dialog's OnGroupSetting event is hooked. Its handler restarts broadcasting
            // and publishes the new number.
            _groupSettingViewModel.OnGroupSetting += _groupSettingViewModel_OnGroupSetting;
            _networkSelectViewModel = new NetworkSelectViewModel();
            _activateContainerScreenViewModel = new ActivateContainerScreenViewModel();
            LoginContent = _loginViewModel;
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // With no activation info, the start page is shown as a modal dialog. Otherwise the
            // stored info is refreshed on a background task.
            if (ActivateManager.Instance.GetActivateInfo() == null)
            {
                _windowManager.ShowDialog(new StartPageViewModel());
            }
            else
            {
                // Runs off the UI thread so the refresh does not hold up loading. A non-blank Msg
                // from CheckActivateStatus is shown as a tip window and any live session is
                // dropped, both marshalled back to the UI thread.
                Task.Run(async () =>
                {
                    await ActivateManager.Instance.UpdateActiveInfo();
                    ActivateManager.NofifyExpiredTimeModel result = ActivateManager.Instance.CheckActivateStatus();
                    if (!string.IsNullOrWhiteSpace(result.Msg))
                    {
                        Execute.OnUIThread(() =>
                        {
                            _windowManager.ShowWindow(new TipNotificationContentViewModel(result.Msg));

                            if (SessionManager.Instance.IsConnected)
                            {
                                SessionManager.Instance.Disconnected();
                            }
                        });
                    }
                });
            }
            // Runs without waiting for the activation task above, so this dialog can appear while
            // the refresh is still in flight. The Owner setting ties the dialog to the shell
            // window.
            if (!CustomerSettingManager.GetGroupNumber().HasValue)
            {
                _windowManager.ShowDialog(_groupSettingViewModel, null, new Dictionary<string, object>
                {
                    ["Owner"] = View
                });
            }

            // Reached only after any modal dialog above has closed, since ShowDialog blocks until
            // then.
            NetworkManager.Instance.StartBroadcast();
        }

        public ViewAware LoginContent
        {
            set
            {
                loginContent = value;
                NotifyOfPropertyChange(() => LoginContent);
            }
            get
            {
                return loginContent;
            }
        }

        public bool IsMenuPopup
        {
            set
            {
                isMenuPopup = value;
                NotifyOfPropertyChange(() => IsMenuPopup);
            }
            get
            {
                return isMenuPopup;
            }
        }

        public ScreenMainContainerViewModel MainViewModel
        {
            set
            {
                this.mainViewModel = value;
                NotifyOfPropertyChange(() => MainViewModel);
            }
            get
            {
                return this.mainViewModel;
            }
        }

        public void Handle(SessionDisconnectedEventModel message)
        {
            Execute.OnUIThread(() =>
            {
                LoginContent = _loginViewModel;
                // The main window stays visible after a disconnect if its right tool panel still
                // reports students.
                if (!this.mainViewModel.RightToolControlContent.HasStudent)
                {
                    mainViewModel.Hide();
                }
                // Calls the window directly rather than the guarded ViewScreen.Show.
                View.Show();
            });
        }

        public void Handle(SessionConnectedEventModel message)
        {
            //连接成功后分发当前场景信息
            _event.PublishOnCurrentThread(new DistributeSubjectEventModel() { FileName = string.Empty });
            // Falls back to the fixed label when no broadcast entry is selected in the login list.
            if (_loginViewModel is null || _loginViewModel.SelectedBroadcastViewModel is null)
            {
                _loginSuccessViewModel.SetHostName("PC大屏");
            }
            else
            {
                _loginSuccessViewModel.SetHostName(_loginViewModel.SelectedBroadcastViewModel.HostName);
            }

            Execute.OnUIThread(() =>
            {
                LoginContent = _loginSuccessViewModel;
                View.Hide();
                // The first connect creates the main window through ShowWindow. Later connects
                // reuse that window, showing and activating it through ViewScreen's guarded
                // methods.
                if (mainViewModel.View is null)
                {
                    _windowManager.ShowWindow(mainViewModel);
                }
                else
                {
                    mainViewModel.Show();
                    mainViewModel.Activate();
                }
            });
        }

        public void Handle(ShowShellViewEventModel message)
        {
            Execute.OnUIThread(() =>
            {
                this.Show();
                this.Activate();
            });
        }

        #region 广播监听

        /// <summary>
        /// Failures while creating or starting the listener are logged with the port and then
        /// swallowed, so the shell still opens without broadcast discovery.
        /// </summary>
        private void InitBoardcast()
        {
            try
            {
                _broadcastListener = new BroadcastListener(
                    GlobalConfigConstant.UDPBroadcastListenerPort);
                _broadcastListener.OnReceived += broadcastListener_OnReceived;
                _broadcastListener.Start();
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error("开启广播失败:" + GlobalConfigConstant.UDPBroadcastListenerPort);
                LoggerManager.LogInstance.Error(e);
            }
        }

        /// <summary>
        /// Deserialises on the calling thread, then passes the model and the sender's endpoint to
        /// the login view model on the UI thread.
        /// </summary>
        private void broadcastListener_OnReceived(string json, IPEndPoint remoteEndPoint)
        {
            BroadcastModel broadcastModel = JsonConvert.DeserializeObject<BroadcastModel>(json);
            Execute.OnUIThread(() => _loginViewModel.AddOrRefreshBroadcast(broadcastModel, remoteEndPoint));
        }
        #endregion

        #region 菜单

        /// <summary>
        /// 直接退出
        /// </summary>
        public void WindowClose()
        {
            // Hides the shell first. The process shuts down only if the main window was never
            // shown; otherwise the app keeps running with the main window and the listener still
            // active.
            this.Hide();
            if (this.mainViewModel.View is null)
            {
                _broadcastListener?.Stop();
                Application.Current.Shutdown();
            }
        }

        public void ShowMenu()
        {
            IsMenuPopup = true;
            // Keeps the shell above other windows while the menu popup is open, and PopupClosed
            // resets it.
            View.Topmost = true;
        }

        public void ChangeNetwork()
        {
            IsMenuPopup = false;
            // The two session handlers make LoginContent the success view model exactly while a
            // session is connected, so this check blocks network changes during a session.
            if (LoginContent == _loginSuccessViewModel)
            {
                _windowManager.ShowDialog(new TipNotificationContentViewModel("与大屏连接时不能选择网卡"));
                return;
            }

            _windowManager.ShowDialog(_networkSelectViewModel);
        }

        public void ChangeGroupNo()
        {
            IsMenuPopup = false;
            // Same connected-session guard as ChangeNetwork, applied to the group number.
            if (LoginContent == _loginSuccessViewModel)
            {
                _windowManager.ShowDialog(new TipNotificationContentViewModel("与大屏连接时不能修改组号"));
                return;
            }

            _windowManager.ShowDialog(_groupSettingViewModel);
        }

        public void ActivateCode()
        {
            IsMenuPopup = false;
            _windowManager.ShowDialog(_activateContainerScreenViewModel);
        }

        public void Handle(ToolBarExitEventModel message)
        {
            // Closes the screen through Caliburn. Once the window's Closed event fires, ViewScreen
            // marks it disposed and its guarded methods stop acting.
            TryClose();
        }

        public void PopupClosed()
        {
            View.Topmost = false;
        }

        #endregion

        /// <summary>
        /// Called when the group dialog reports a number. Broadcasting is restarted and the number
        /// is published to the other subscribers on the aggregator.
        /// </summary>
        private void _groupSettingViewModel_OnGroupSetting(int number)
        {
            NetworkManager.Instance.StartBroadcast();
            _event.Publish(new GroupNumberChangedEventModel(number));
        }
    }
}
