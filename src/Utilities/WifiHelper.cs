/*
 * Finds a wireless interface by its network interface Id through NativeWifi's WlanClient. Both
 * methods create a new WlanClient on each call and scan its interfaces for an exact Id match.
 */
using NativeWifi;

namespace K12SmartLessonForPad.ScreenDevice.Utilities
{
    public static class WifiHelper
    {
        public static string GetWifiSSID(string networkInterfaceId)
        {
            var wifiClient = new WlanClient();

            foreach (WlanClient.WlanInterface wlanIface in wifiClient.Interfaces)
            {
                if (wlanIface.NetworkInterface.Id == networkInterfaceId)
                {
                    // Returns the profile name of the current connection, which is read only when
                    // the Id matches.
                    return wlanIface.CurrentConnection.profileName;
                }
            }

            // Falls back to a fixed label when no interface has the given Id.
            return "无线";
        }

        /// <remarks>
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms706876.aspx
        /// </remarks>
        public static WlanClient.WlanInterface GetWifiController(string networkInterfaceId)
        {
            var wifiClient = new WlanClient();

            foreach (WlanClient.WlanInterface wlanIface in wifiClient.Interfaces)
            {
                if (wlanIface.NetworkInterface.Id == networkInterfaceId)
                {
                    return wlanIface;
                }
            }

            // Null tells the caller that no interface matched.
            return null;
        }
    }
}
