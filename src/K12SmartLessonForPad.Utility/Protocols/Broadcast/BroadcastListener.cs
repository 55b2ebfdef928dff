using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace K12SmartLessonForPad.Utility.Protocols.Broadcast
{
    /// <summary>
    /// UDP广播监听：在本机所有地址的指定端口上接收数据报，按UTF-8文本通知
    /// </summary>
    public class BroadcastListener
    {
        private readonly int _port;

        private UdpClient _client;

        /// <summary>
        /// 收到一个数据报：文本内容、发送方地址。在监听线程上触发
        /// </summary>
        public event Action<string, IPEndPoint> OnReceived;

        /// <param name="port">监听的本地端口</param>
        public BroadcastListener(int port)
        {
            _port = port;
        }

        /// <summary>
        /// 绑定端口并开始接收；端口被占用时抛出 SocketException
        /// </summary>
        public void Start()
        {
            if (_client != null)
            {
                return;
            }

            var client = new UdpClient();
            //允许其他程序同时监听该端口
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(new IPEndPoint(IPAddress.Any, _port));
            _client = client;

            var thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "BroadcastListener:" + _port };
            thread.Start(client);
        }

        /// <summary>
        /// 停止接收并释放端口
        /// </summary>
        public void Stop()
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
                    //Stop 关闭后退出；其他错误（如对端不可达的ICMP）继续接收
                    continue;
                }

                try
                {
                    OnReceived?.Invoke(Encoding.UTF8.GetString(data), remoteEndPoint);
                }
                catch (Exception ex)
                {
                    //处理方的异常不能中断监听
                    Console.WriteLine("处理广播失败：" + ex.Message);
                }
            }
        }
    }
}
