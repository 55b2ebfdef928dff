using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace K12SmartLessonForPad.Utility.Protocols.Udp
{
    /// <summary>
    /// 分组广播的UDP包监听，按块号重组一帧
    /// 每个数据报是一个K12包：2字节命令 + 4字节包体长度 + 4字节总块数 + 4字节当前块号(从0开始) + 包体
    /// </summary>
    public class UdpGroupPackageListener
    {
        private const int HeaderSize = 14;

        private readonly IPAddress _groupAddress;

        private readonly int _port;

        private UdpClient _client;

        //正在重组的一帧
        private MemoryStream _frame;

        private int _totalBlockCount;

        private int _nextBlockNo;

        /// <summary>
        /// 收到完整的一帧（各块包体按块号拼接）。在监听线程上触发
        /// </summary>
        public event Action<byte[]> OnDataReceviced;

        /// <summary>
        /// 组播地址和端口取 App.config 的 UDP-GroupBroadcast-Address / UDP-GroupBroadcast-Port
        /// </summary>
        public UdpGroupPackageListener()
            : this(ConfigurationManager.AppSettings["UDP-GroupBroadcast-Address"] ?? "239.0.0.222",
                  int.Parse(ConfigurationManager.AppSettings["UDP-GroupBroadcast-Port"] ?? "8092"))
        {
        }

        public UdpGroupPackageListener(string groupAddress, int port)
        {
            _groupAddress = IPAddress.Parse(groupAddress);
            _port = port;
        }

        /// <summary>
        /// 绑定端口，在本机IP所在网卡上加入组播组并开始接收
        /// </summary>
        /// <param name="localIP">本机网卡IPv4地址；为空或不是IPv4时由系统选择网卡</param>
        public void Start(string localIP)
        {
            if (_client != null)
            {
                return;
            }

            var client = new UdpClient();
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.ReceiveBufferSize = 1024 * 1024;
            client.Client.Bind(new IPEndPoint(IPAddress.Any, _port));

            //不是组播地址（如PAD投屏的单播）时只监听端口
            var first = _groupAddress.GetAddressBytes()[0];
            IPAddress localAddress;
            if (first >= 224 && first <= 239)
            {
                if (IPAddress.TryParse(localIP ?? string.Empty, out localAddress) && localAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    client.JoinMulticastGroup(_groupAddress, localAddress);
                }
                else
                {
                    client.JoinMulticastGroup(_groupAddress);
                }
            }
            _client = client;

            var thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "UdpGroupPackageListener:" + _port };
            thread.Start(client);
        }

        /// <summary>
        /// 停止接收并释放端口
        /// </summary>
        public void Close()
        {
            var client = _client;
            _client = null;
            client?.Close();
        }

        private void ReceiveLoop(object state)
        {
            var client = (UdpClient)state;
            while (_client == client)
            {
                IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try
                {
                    data = client.Receive(ref remoteEndPoint);
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                    continue;
                }

                byte[] frame = Receive(data);
                if (frame == null)
                {
                    continue;
                }

                try
                {
                    OnDataReceviced?.Invoke(frame);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("处理分组广播帧失败：" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 收下一块，凑齐一帧时返回该帧，否则返回null。
        /// 块号0开始新的一帧，之后的块须依次到达；乱序或丢块的帧整帧丢弃，不会拼出错误的帧
        /// </summary>
        private byte[] Receive(byte[] data)
        {
            if (data.Length < HeaderSize)
            {
                return null;
            }

            int bodyLength = BitConverter.ToInt32(data, 2);
            int totalBlockCount = BitConverter.ToInt32(data, 6);
            int currentBlockNo = BitConverter.ToInt32(data, 10);
            if (bodyLength < 0 || bodyLength > data.Length - HeaderSize || totalBlockCount < 1 || currentBlockNo < 0 || currentBlockNo >= totalBlockCount)
            {
                return null;
            }

            if (currentBlockNo == 0)
            {
                _frame = new MemoryStream();
                _totalBlockCount = totalBlockCount;
                _nextBlockNo = 0;
            }
            if (_frame == null || totalBlockCount != _totalBlockCount || currentBlockNo != _nextBlockNo)
            {
                _frame = null;
                return null;
            }

            _frame.Write(data, HeaderSize, bodyLength);
            _nextBlockNo++;
            if (_nextBlockNo < _totalBlockCount)
            {
                return null;
            }

            var frame = _frame.ToArray();
            _frame = null;
            return frame;
        }
    }
}
