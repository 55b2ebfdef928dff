// Stand-in for the managed Wi-Fi API (NativeWifi, a wrapper over the Windows WLAN service), written for this project.
// No OS Wi-Fi API is available here, so it only lists the machine's wireless adapters through
// System.Net.NetworkInformation, reports the adapter's name as the connection's profile name, and never raises
// connection notifications. Only the members this project's code uses are present.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace NativeWifi
{
    /// <summary>
    /// Lists the machine's wireless network adapters.
    /// </summary>
    public class WlanClient
    {
        /// <summary>
        /// One wireless network adapter.
        /// </summary>
        public class WlanInterface
        {
            internal WlanInterface(NetworkInterface networkInterface)
            {
                NetworkInterface = networkInterface;
            }

            /// <summary>
            /// The adapter as System.Net.NetworkInformation sees it.
            /// </summary>
            public NetworkInterface NetworkInterface { get; }

            /// <summary>
            /// The current connection. Without an OS Wi-Fi API the adapter's name stands for the profile (SSID).
            /// </summary>
            public Wlan.WlanConnectionAttributes CurrentConnection
            {
                get { return new Wlan.WlanConnectionAttributes { profileName = NetworkInterface.Name }; }
            }

            /// <summary>
            /// Raised on connection changes by the real API. Never raised here: nothing watches the adapter.
            /// </summary>
            public event WlanConnectionNotificationEventHandler WlanConnectionNotification
            {
                add { }
                remove { }
            }

            /// <summary>
            /// Handler of <see cref="WlanConnectionNotification"/>.
            /// </summary>
            public delegate void WlanConnectionNotificationEventHandler(Wlan.WlanNotificationData notifyData, Wlan.WlanConnectionNotificationData connNotifyData);
        }

        /// <summary>
        /// The wireless adapters present when the client was made; empty when there are none.
        /// </summary>
        public WlanInterface[] Interfaces { get; }

        public WlanClient()
        {
            NetworkInterface[] all;
            try
            {
                all = NetworkInterface.GetAllNetworkInterfaces();
            }
            catch (NetworkInformationException)
            {
                all = new NetworkInterface[0];
            }
            Interfaces = all
                .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                .Select(n => new WlanInterface(n))
                .ToArray();
        }
    }
}
