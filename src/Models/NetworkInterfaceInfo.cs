/*
 * Describes one network interface (address, host name or Wi-Fi profile, type and id) and tracks
 * connection changes for wireless ones. The four-argument constructor stores the values, then,
 * only for Wireless80211, obtains a WLAN controller from WifiHelper and subscribes to its
 * notifications, swallowing any exception. On a completed connection the handler refreshes
 * HostName and InterNetwork from the controller and raises OnWifiConnectedChanged with this
 * instance. Instances from the parameterless constructor never subscribe, so they never raise the
 * event.
 */
using K12SmartLessonForPad.ScreenDevice.Utilities;
using NativeWifi;
using System;
using System.Net.NetworkInformation;

namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class NetworkInterfaceInfo
    {
        /// <summary>
        /// Raised only when a handler is attached at the moment a connection completes; with no
        /// handler, HostName and InterNetwork are not refreshed either.
        /// </summary>
        public event Action<NetworkInterfaceInfo> OnWifiConnectedChanged;

        /// <summary>
        /// The interface's IPv4 address.
        /// </summary>
        public string InterNetwork { get; set; }
        /// <summary>
        /// The interface's listen port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// The interface's host name or wifi hotspot
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// The interface can use for service.
        /// </summary>
        public bool IsSuccess { get; set; }

        public NetworkInterfaceType InterfaceType { get; set; }

        public string InterfaceId { get; set; }

        public bool IsWifi => InterfaceType == NetworkInterfaceType.Wireless80211;

        /// <summary>
        /// Null for non-wireless interfaces, for the parameterless constructor, or when
        /// GetWifiController threw.
        /// </summary>
        public WlanClient.WlanInterface WifiController { get; private set; }

        public NetworkInterfaceInfo()
        {
        }

        public NetworkInterfaceInfo(string hostName, string interNetwork, NetworkInterfaceType interfaceType, string interfaceId)
        {
            HostName = hostName;
            InterNetwork = interNetwork;
            InterfaceType = interfaceType;
            InterfaceId = interfaceId;
            InitWifiController();
        }


        private void InitWifiController()
        {
            if (IsWifi)
            {
                try
                {
                    WifiController = WifiHelper.GetWifiController(InterfaceId);
                    WifiController.WlanConnectionNotification += WifiController_WlanConnectionNotification;
                }
                catch (Exception)
                { }
            }
        }

        private void WifiController_WlanConnectionNotification(Wlan.WlanNotificationData notifyData, Wlan.WlanConnectionNotificationData connNotifyData)
        {
            try
            {
                // The notification code is matched by its enum name as a string; any exception
                // during the refresh is swallowed.
                if (notifyData.NotificationCode.ToString() == "ConnectionComplete" && (OnWifiConnectedChanged != null))
                {
                    HostName = WifiController.CurrentConnection.profileName;
                    InterNetwork = NetworkHelper.GetIPFromNetworkInterface(WifiController.NetworkInterface);
                    OnWifiConnectedChanged(this);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
