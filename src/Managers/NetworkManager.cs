using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocket;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using Newtonsoft.Json;
using SuperSocket.SocketBase;
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    /// <summary>
    /// 本机网络：PAD 的 Socket 服务和向 PAD 的广播
    /// </summary>
    public class NetworkManager
    {
        /// <summary>
        /// 广播间隔（毫秒）
        /// </summary>
        private const int BroadcastInterval = 2000;

        /// <summary>
        /// 心跳超时检查间隔（毫秒）
        /// </summary>
        private const int MonitorInterval = 5000;

        private static NetworkManager _instance;
        private static readonly object _instanceLock = new object();

        public static NetworkManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new NetworkManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private readonly object _lock = new object();

        private readonly IEventAggregator _event;

        private K12SocketServer _server;

        private Timer _monitorTimer;

        private CancellationTokenSource _broadcastCancellation;

        private NetworkManager()
        {
            _event = IoC.Get<IEventAggregator>();
            SocketPort = int.Parse(ConfigurationManager.AppSettings["Socket-Port"] ?? "8081");
            BroadcastAddress = ConfigurationManager.AppSettings["UDP-BroadcastSend-Address"];
        }

        /// <summary>
        /// PAD 连接的 Socket 端口（App.config 的 Socket-Port，默认8081）；在 Start 之前修改才生效
        /// </summary>
        public int SocketPort { get; set; }

        /// <summary>
        /// 向 PAD 广播的目标地址（App.config 的 UDP-BroadcastSend-Address）；
        /// 为空时取当前网卡所在子网的广播地址，取不到时用 255.255.255.255。在 StartBroadcast 之前修改才生效
        /// </summary>
        public string BroadcastAddress { get; set; }

        /// <summary>
        /// 程序启动时调用：确定当前网卡，启动 PAD 的 Socket 服务、心跳发送和心跳超时检查
        /// </summary>
        /// <returns>服务是否已在监听</returns>
        public bool Start()
        {
            lock (_lock)
            {
                if (_server != null)
                {
                    return true;
                }

                //已保存的组号，广播和二维码都用它
                var groupNumber = CustomerSettingManager.GetGroupNumber();
                if (groupNumber.HasValue)
                {
                    CacheData.GroupNumber = groupNumber.Value;
                }

                if (CacheData.CurrentNetwork == null)
                {
                    CacheData.CurrentNetwork = SelectNetwork();
                }
                if (CacheData.CurrentNetwork != null)
                {
                    CacheData.CurrentNetwork.Port = SocketPort;
                }

                var server = new K12SocketServer();
                server.NewSessionConnected += Server_NewSessionConnected;
                server.SessionClosed += Server_SessionClosed;
                if (!server.Setup(SocketPort) || !server.Start())
                {
                    LoggerManager.LogInstance.Error($"PAD的Socket服务启动失败，端口：{SocketPort}");
                    return false;
                }
                _server = server;

                K12SessionFactory.StartSendHeartBeat();
                _monitorTimer = new Timer(_ => K12SessionFactory.MonitorHeartBeatTime(), null, MonitorInterval, MonitorInterval);

                LoggerManager.LogInstance.Info($"PAD的Socket服务已启动，端口：{SocketPort}");
                return true;
            }
        }

        /// <summary>
        /// 程序退出时调用：通知各 PAD 服务端关闭，停止广播、心跳和 Socket 服务
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                StopBroadcast();

                if (_server == null)
                {
                    return;
                }

                _monitorTimer?.Dispose();
                _monitorTimer = null;
                K12SessionFactory.StopSendHeartBeat();
                K12SessionFactory.ServerClosed();

                _server.Stop();
                _server = null;
            }
        }

        /// <summary>
        /// （重新）开始向 PAD 广播本机的 IP、端口和组号；组号或网卡改变后再调用
        /// </summary>
        public void StartBroadcast()
        {
            lock (_lock)
            {
                StopBroadcast();

                var network = CacheData.CurrentNetwork;
                if (network == null)
                {
                    LoggerManager.LogInstance.Info("没有可用的网卡，不广播");
                    return;
                }
                network.Port = SocketPort;

                var target = new IPEndPoint(GetBroadcastAddress(network), GlobalConfigConstant.UDPBroadcastSendPort);
                var cancellation = new CancellationTokenSource();
                _broadcastCancellation = cancellation;

                Task.Factory.StartNew(() => BroadcastLoop(target, cancellation.Token), TaskCreationOptions.LongRunning);
                LoggerManager.LogInstance.Info($"开始向PAD广播：{target}");
            }
        }

        private void StopBroadcast()
        {
            _broadcastCancellation?.Cancel();
            _broadcastCancellation = null;
        }

        /// <summary>
        /// 周期发送广播；每次都取当前的 IP 和组号，WIFI 重连后的新 IP 也能发出
        /// </summary>
        private void BroadcastLoop(IPEndPoint target, CancellationToken token)
        {
            try
            {
                using (var client = new UdpClient())
                {
                    client.EnableBroadcast = true;
                    while (!token.IsCancellationRequested)
                    {
                        try
                        {
                            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(CreateBroadcastModel()));
                            client.Send(bytes, bytes.Length, target);
                        }
                        catch (Exception e)
                        {
                            LoggerManager.LogInstance.Error("向PAD广播失败", e);
                        }

                        token.WaitHandle.WaitOne(BroadcastInterval);
                    }
                }
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error("向PAD广播异常结束", e);
            }
        }

        private BroadcastModel CreateBroadcastModel()
        {
            return new BroadcastModel
            {
                IP = CacheData.CurrentNetwork?.InterNetwork,
                Port = SocketPort,
                HostName = $"第{CacheData.GroupNumber}组",
                GroupNumber = CacheData.GroupNumber,
                Type = 0
            };
        }

        /// <summary>
        /// 设置的地址优先，否则取网卡子网的广播地址（IP | ~掩码），都取不到时用 255.255.255.255
        /// </summary>
        private IPAddress GetBroadcastAddress(NetworkInterfaceInfo network)
        {
            IPAddress address;
            if (!string.IsNullOrWhiteSpace(BroadcastAddress) && IPAddress.TryParse(BroadcastAddress, out address))
            {
                return address;
            }

            try
            {
                var adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(p => p.Id == network.InterfaceId);
                var unicast = adapter?.GetIPProperties().UnicastAddresses
                    .FirstOrDefault(p => p.Address.AddressFamily == AddressFamily.InterNetwork && p.Address.ToString() == network.InterNetwork);
                if (unicast != null && unicast.IPv4Mask != null)
                {
                    var ip = unicast.Address.GetAddressBytes();
                    var mask = unicast.IPv4Mask.GetAddressBytes();
                    var broadcast = new byte[4];
                    for (int i = 0; i < 4; i++)
                    {
                        broadcast[i] = (byte)(ip[i] | ~mask[i]);
                    }
                    return new IPAddress(broadcast);
                }
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error("取子网广播地址失败", e);
            }
            return IPAddress.Broadcast;
        }

        /// <summary>
        /// 保存过的网卡优先，否则第一个可用网卡
        /// </summary>
        private static NetworkInterfaceInfo SelectNetwork()
        {
            try
            {
                var items = NetworkHelper.Items;
                var id = CustomerSettingManager.GetSelectedNetworkInterfaceInfoId();
                return items.FirstOrDefault(p => p.InterfaceId == id) ?? items.FirstOrDefault();
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error("获取网卡失败", e);
                return null;
            }
        }

        private void Server_NewSessionConnected(K12SocketSession session)
        {
            //从连上开始计心跳，登录前没发心跳的 PAD 不会在第一次检查时被断开
            session.HeartBeatTime = DateTime.Now;
        }

        /// <summary>
        /// PAD 断开：移除会话并通知去掉它的格子。
        /// ServerClosing 是服务端自己关的（相同Kid顶号、程序退出），这时会话已被替换或清空，不通知
        /// </summary>
        private void Server_SessionClosed(K12SocketSession session, CloseReason reason)
        {
            LoggerManager.LogInstance.Info($"PAD断开：Kid-{session.Kid} Name-{session.Name} 原因：{reason}");

            if (reason == CloseReason.ServerClosing || string.IsNullOrWhiteSpace(session.Kid))
            {
                return;
            }

            K12SessionFactory.RemoveClient(session.Kid, session);
            _event.Publish(new StudentLoginStatusEventModel(false, session.Kid, session.Name));
        }
    }
}
