/*
 * Backs the connection screen, where a teacher host is picked from received broadcasts or typed in
 * by address and port. AddOrRefreshBroadcast adds each sender to Items, or renews it if already
 * listed. Each BroadcastViewModel watches its own age and asks to be removed after ten seconds
 * without a refresh. The first broadcast can also schedule a single automatic connection attempt.
 * Connect first checks the activation status through ActivateManager, then connects through
 * SessionManager using whichever tab is active.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.ViewModels.Notifications;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Login
{
    public class LoginViewModel : ViewAware
    {
        #region 成员属性
        private BindableCollection<BroadcastViewModel> items = new BindableCollection<BroadcastViewModel>();
        public BindableCollection<BroadcastViewModel> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                NotifyOfPropertyChange(() => Items);
            }
        }

        /// <summary>
        /// Set when the first automatic attempt is considered; once set, later broadcasts never
        /// schedule another attempt.
        /// </summary>
        private bool isAutoConnecting;

        private BroadcastViewModel selectedBroadcastViewModel;
        public BroadcastViewModel SelectedBroadcastViewModel
        {
            get
            {
                return selectedBroadcastViewModel;
            }
            set
            {
                selectedBroadcastViewModel = value;
                NotifyOfPropertyChange(() => SelectedBroadcastViewModel);
            }
        }

        private bool isAutoTabSelected = true;
        public bool IsAutoTabSelected
        {
            get
            {
                return isAutoTabSelected;
            }
            set
            {
                isAutoTabSelected = value;
                NotifyOfPropertyChange(() => IsAutoTabSelected);
            }
        }

        private string ip;
        public string IP
        {
            get
            {
                return ip;
            }
            set
            {
                ip = value;
                NotifyOfPropertyChange(() => IP);
            }
        }

        /// <summary>
        /// Kept as text for the input box; Connect parses it only when connecting manually.
        /// </summary>
        private string port = "8899";
        public string Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
                NotifyOfPropertyChange(() => Port);
            }
        }
        #endregion

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            Items.Clear();
        }

        /// <summary>
        /// On the auto tab this needs a selected broadcast. On the manual tab it needs a non-blank
        /// IP and a port that parses as an int. For example, "8899" gives 8899, while "abc" or a
        /// blank IP returns without connecting and without a message.
        /// </summary>
        public async Task Connect()
        {
            //先检查适配状态
            var status = ActivateManager.Instance.CheckActivateStatus();
            if (!status.IsVaild)
            {
                IoC.Get<IWindowManager>()
                    .ShowWindow(new TipNotificationContentViewModel(status.Msg));
                return;
            }

            if (isAutoTabSelected)
            {
                if (SelectedBroadcastViewModel == null) { return; }

                await SessionManager.Instance.Connect(selectedBroadcastViewModel.IP, selectedBroadcastViewModel.Port);
            }
            else
            {
                int port = 0;
                if (!string.IsNullOrWhiteSpace(ip) && int.TryParse(this.port, out port))
                {
                    await SessionManager.Instance.Connect(ip, port);
                }
            }
        }

        public void NetworkSelectionChanged()
        {
            // Marks only the bound selection, so the highlighted row always matches it.
            if (SelectedBroadcastViewModel == null) { return; }

            foreach (var item in items)
            {
                item.IsSelected = false;
            }

            SelectedBroadcastViewModel.IsSelected = true;
        }

        /// <summary>
        /// Senders are matched by address only. A second broadcast from the same address just
        /// renews RefreshData, which resets its expiry, and keeps the first port and host name.
        /// </summary>
        public void AddOrRefreshBroadcast(BroadcastModel item, IPEndPoint remoteEndPoint)
        {
            //查询老师端是否存在，存在的话，就更新时间，不存在的话就显示在列表
            var existing = Items.FirstOrDefault(p => p.IP == remoteEndPoint.Address.ToString());
            if (existing != null)
            {
                existing.RefreshData = DateTime.Now;
            }
            else
            {
                var vm = new BroadcastViewModel(remoteEndPoint.Address.ToString(), item.HostName, item.Port);
                vm.OnExpired += OnBroadcastExpired;
                Items.Add(vm);
            }

            // Runs at most once per instance. If activation is invalid or no group number is
            // saved, the attempt is abandoned for good because the flag is already set.
            if (!isAutoConnecting && items.Count >= 1)
            {
                //连接教师机
                isAutoConnecting = true;

                //先检查适配状态
                var status = ActivateManager.Instance.CheckActivateStatus();
                if (!status.IsVaild) { return; }
                //检查是否有组号
                var number = CustomerSettingManager.GetGroupNumber();
                if (number == null) { return; }

                // The three-second wait lets broadcasts from other senders arrive first. The
                // connection goes ahead only when no session is open and exactly one host is
                // listed.
                Task.Factory.StartNew(async () =>
                {
                    System.Threading.Thread.Sleep(3000);
                    //只有在自动链接的情况下
                    if (SessionManager.Instance.IsConnected) { return; }

                    //列表只在UI线程上改动，也在UI线程上读
                    BroadcastViewModel vm = null;
                    var count = 0;
                    // The list is read on the UI thread because broadcasts and expiries change it
                    // there.
                    Execute.OnUIThread(() => { vm = items.FirstOrDefault(); count = items.Count; });
                    if (count == 1 && vm != null)
                    {
                        // The field is set directly, so no selection change is sent to the view.
                        selectedBroadcastViewModel = vm;
                        await SessionManager.Instance.Connect(vm.IP, vm.Port);
                    }
                });
            }
        }

        /// <summary>
        /// Expiry fires from a background task, so the removal is marshalled to the UI thread where
        /// the list is bound.
        /// </summary>
        private void OnBroadcastExpired(BroadcastViewModel model)
        {
            Execute.OnUIThread(() =>
            {
                items.Remove(model);
            });
        }

        /// <summary>
        /// A host found by broadcast. Its constructor starts a polling task that keeps running
        /// until the entry expires.
        /// </summary>
        public class BroadcastViewModel : ViewAware
        {
            public event Action<BroadcastViewModel> OnExpired;

            public BroadcastViewModel(string ip, string hostname, int port)
            {
                this.IP = ip;
                this.HostName = hostname;
                this.Port = port;

                this.RefreshData = DateTime.Now;

                // Checks once per second. For example, if the last refresh was at t=0, the check
                // at about t=10 sees Interval ≥ 10, raises OnExpired once and stops the loop.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        if (Interval >= 10)
                        {
                            OnExpired?.Invoke(this);
                            break;
                        }
                        await Task.Delay(1000);
                    }
                });
            }

            public string IP { get; set; }
            public int Port { get; set; }
            public string HostName { get; set; }

            public DateTime RefreshData { get; set; }

            /// <summary>
            /// Seconds since the last refresh, recomputed on every read.
            /// </summary>
            public double Interval
            {
                get
                {
                    return (DateTime.Now - RefreshData).TotalSeconds;
                }
            }

            private bool isSelected;
            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    isSelected = value;
                    NotifyOfPropertyChange(() => IsSelected);
                }
            }
        }
    }
}
