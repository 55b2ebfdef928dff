/*
 * Lists the machine's active wired and wireless network adapters with one address each, for
 * display and selection elsewhere. GetAllNetWorkInterfaces filters the adapters, GetAllIpAddresses
 * picks an address per adapter and pairs it with a display name from GetHostName, and Items keeps
 * that list in a static field after its first read. GetIPFromNetworkInterface applies the same
 * address choice to a single adapter and returns only the string.
 */
using K12SmartLessonForPad.ScreenDevice.Models;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace K12SmartLessonForPad.ScreenDevice.Utilities
{
    public static class NetworkHelper
    {
        /// <summary>
        /// Shared cache behind Items; filled once and then handed out as the same list instance to
        /// every caller.
        /// </summary>
        private static List<NetworkInterfaceInfo> items = new List<NetworkInterfaceInfo>();
        /// <summary>
        /// 获取本机IP地址信息
        /// </summary>
        public static List<NetworkInterfaceInfo> Items
        {
            get
            {
                // Only an empty cache triggers a scan, so adapters added or changed later are not
                // seen; if the scan finds none, every read scans again.
                if (items.Count <= 0)
                {
                    items.AddRange(GetAllIpAddresses());
                }
                return items;
            }
        }

        /// <summary>
        /// 获取设备ip集合
        /// </summary>
        /// <returns></returns>
        public static List<NetworkInterfaceInfo> GetAllIpAddresses()
        {
            //首先获取网卡信息
            var netcards = GetAllNetWorkInterfaces();
            List<NetworkInterfaceInfo> result = new List<NetworkInterfaceInfo>();
            foreach (var item in netcards)
            {
                //获取所有ip信息
                var ipCollection = item.GetIPProperties().UnicastAddresses;
                //根据网卡类型获取ip信息
                var info = ipCollection.FirstOrDefault(w => w.Address.AddressFamily == AddressFamily.InterNetwork);
                if (info == null)
                {
                    info = ipCollection.FirstOrDefault(w => w.Address.AddressFamily == AddressFamily.InterNetworkV6);
                    if (info != null)
                    {
                        //处理ipv6的情况
                        // Only an IPv4-mapped address holds an IPv4 address; any other is reported as it is.
                        string address = info.Address.IsIPv4MappedToIPv6 ? info.Address.MapToIPv4().ToString() : info.Address.ToString();
                        result.Add(new NetworkInterfaceInfo(GetHostName(item), address, item.NetworkInterfaceType, item.Id));
                    }
                    continue;
                }
                string ipAddress = info.Address.ToString();
                result.Add(new NetworkInterfaceInfo(GetHostName(item), ipAddress, item.NetworkInterfaceType, item.Id));
            }
            return result;
        }

        /// <summary>
        /// 获取指定网卡上的ip信息
        /// </summary>
        /// <param name="network"></param>
        /// <returns></returns>
        public static string GetIPFromNetworkInterface(NetworkInterface network)
        {
            //获取所有ip信息
            var ipCollection = network.GetIPProperties().UnicastAddresses;
            //根据网卡类型获取ip信息
            var info = ipCollection.FirstOrDefault(w => w.Address.AddressFamily == AddressFamily.InterNetwork);
            // Stays empty when the adapter has no IPv4 or IPv6 unicast address.
            string address = string.Empty;
            if (info == null)
            {
                info = ipCollection.FirstOrDefault(w => w.Address.AddressFamily == AddressFamily.InterNetworkV6);

                if (info != null)
                {
                    //处理ipv6的情况
                    address = info.Address.IsIPv4MappedToIPv6 ? info.Address.MapToIPv4().ToString() : info.Address.ToString();
                }
            }
            else
            {
                address = info.Address.ToString();
            }
            return address;
        }

        /// <summary>
        /// 获取所有网卡
        /// </summary>
        /// <returns></returns>
        private static IEnumerable<NetworkInterface> GetAllNetWorkInterfaces()
        {
            // Keeps adapters that are up and are Ethernet or 802.11 wireless, and drops those
            // whose description contains either of the two excluded substrings. The query is lazy,
            // so the adapters are read when the caller enumerates it.
            return from w in NetworkInterface.GetAllNetworkInterfaces()
                   where w.OperationalStatus == OperationalStatus.Up &&
                         (w.NetworkInterfaceType == NetworkInterfaceType.Ethernet || w.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) &&
                         !w.Description.Contains("VMware") && !w.Description.Contains("Bluetooth")
                   select w;
        }

        /// <summary>
        /// 获取wifi的名称
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private static string GetHostName(NetworkInterface info)
        {
            // Wireless adapters are labelled by the network name from WifiHelper, looked up by
            // adapter id; all others by their adapter name.
            if(info.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
            {
                return WifiHelper.GetWifiSSID(info.Id);
            }
            return info.Name;
        }
    }
}
