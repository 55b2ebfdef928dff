/*
 * Lets the user pick which network adapter the device uses. On load it wraps each cached adapter
 * from NetworkHelper.Items in a NetworkViewModel and marks the one saved in the customer settings,
 * or the first when none matches; choosing an entry stores it as the current network, saves its
 * id, starts the broadcast, publishes NetworkChangedEventModel on the shared event aggregator and
 * closes the window.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Login
{
    /// <summary>
    /// NetworkSelectVIewModel.xaml 的交互逻辑
    /// </summary>
    public class NetworkSelectViewModel : Screen
    {
        private readonly IEventAggregator _event;
        private BindableCollection<NetworkViewModel> networkItems = new BindableCollection<NetworkViewModel>();

        /// <summary>
        /// 初始化
        /// </summary>
        public NetworkSelectViewModel()
        {
            // The aggregator is taken from the IoC container, so it must be registered before this
            // view model is built.
            _event = IoC.Get<IEventAggregator>();
        }

        /// <summary>
        /// wifi热点信息集合
        /// </summary>
        public BindableCollection<NetworkViewModel> NetworkItems
        {
            get
            {
                return networkItems;
            }
            set
            {
                networkItems = value;
                NotifyOfPropertyChange(() => NetworkItems);
            }
        }

        private NetworkViewModel selectedNetworkViewModel;
        /// <summary>
        /// 选中的wifi热点信息
        /// </summary>
        public NetworkViewModel SelectedNetworkViewModel
        {
            get
            {
                return selectedNetworkViewModel;
            }

            set
            {
                selectedNetworkViewModel = value;
                NotifyOfPropertyChange(() => SelectedNetworkViewModel);
            }
        }

        /// <summary>
        /// 当视图加载完毕
        /// </summary>
        /// <param name="view"></param>
        protected override void OnViewLoaded(object view)
        {
            // The list is rebuilt on each load, but from NetworkHelper's cache, so it holds the
            // adapters found at the first scan.
            NetworkItems.Clear();
            var networks = NetworkHelper.Items;
            NetworkItems.AddRange(networks.Select(p =>
            {
                return new NetworkViewModel(p);
            }));
            if (networkItems.Count > 0)
            {
                string id = CustomerSettingManager.GetSelectedNetworkInterfaceInfoId();
                // When the saved id matches no adapter, for example after the adapter was removed,
                // the first entry is marked instead. Only the IsSelected flag is set;
                // SelectedNetworkViewModel is not changed here.
                NetworkViewModel model = NetworkItems.FirstOrDefault(p => p.Info.InterfaceId == id);
                if (model == null)
                {
                    NetworkItems[0].IsSelected = true;
                }
                else
                {
                    model.IsSelected = true;
                }
            }
            base.OnViewLoaded(view);
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        public void WindowClose()
        {
            TryClose();
        }

        /// <summary>
        /// 选择wifi热点
        /// </summary>
        public void WifiSelectionChanged()
        {
            // Clears every flag before marking the chosen entry, so exactly one entry shows as
            // selected. SelectedNetworkViewModel must be set by the view before this runs.
            foreach (NetworkViewModel model in NetworkItems)
            {
                model.IsSelected = false;
            }
            SelectedNetworkViewModel.IsSelected = true;
            // The cache is updated first because the saved id is read back from
            // CacheData.CurrentNetwork on the next line.
            CacheData.CurrentNetwork = SelectedNetworkViewModel.Info;
            CustomerSettingManager.SetSelectedNetworkInterfaceInfoId(CacheData.CurrentNetwork.InterfaceId);
            NetworkManager.Instance.StartBroadcast();
            // Published after CacheData.CurrentNetwork already holds the new choice and the
            // broadcast has been started.
            _event.Publish(new NetworkChangedEventModel());

            TryClose();
        }

        /// <summary>
        /// ViewModel的包装类
        /// </summary>
        public class NetworkViewModel : PropertyChangedBase
        {
            /// <summary>
            /// Wraps one NetworkInterfaceInfo for the list; only IsSelected can change and raise a
            /// notification, the other properties read straight from the wrapped info.
            /// </summary>
            private NetworkInterfaceInfo _info;
            private bool isSelected;
            /// <summary>
            /// 初始化
            /// </summary>
            /// <param name="info"></param>
            public NetworkViewModel(NetworkInterfaceInfo info)
            {
                _info = info;
            }
            /// <summary>
            /// 获取wifi热点的名称
            /// </summary>
            public string HostName
            {
                get
                {
                    return _info.HostName;
                }
            }
            /// <summary>
            /// 获取是否为wifi
            /// </summary>
            public bool IsWifi
            {
                get
                {
                    return _info.IsWifi;
                }
            }

            /// <summary>
            /// 获取wifi热点的原信息
            /// </summary>
            public NetworkInterfaceInfo Info
            {
                get
                {
                    return _info;
                }
            }

            /// <summary>
            /// 是否被选中
            /// </summary>
            public bool IsSelected
            {
                get
                {
                    return isSelected;
                }
                set
                {
                    isSelected = value;
                    NotifyOfPropertyChange(() => IsSelected);
                }
            }
        }
    }
}
