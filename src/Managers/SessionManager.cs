using Caliburn.Micro;
using K12SmartLesson.Common.Helpers;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models;
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models.SessionModels;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    /// <summary>
    /// 与教师端（主屏）的连接：TCP，K12 包格式（同PAD端的 PackageHelper / K12ReceiveFilter）。
    /// 收到的每个包发布为 SessionReceviedDataEventModel，由 MultiScreenManager 处理
    /// </summary>
    public class SessionManager
    {
        /// <summary>
        /// 连接超时（毫秒）
        /// </summary>
        private const int ConnectTimeout = 5000;

        /// <summary>
        /// 教师端每10秒发一次心跳，超过36秒没有收到任何数据视为断线
        /// </summary>
        private static readonly TimeSpan HeartBeatTimeout = TimeSpan.FromSeconds(36);

        /// <summary>
        /// 单个包体的上限，超过视为数据错误
        /// </summary>
        private const int MaxBodyLength = 64 * 1024 * 1024;

        private static SessionManager _instance;

        public static SessionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SessionManager();
                }
                return _instance;
            }
        }

        private readonly IEventAggregator _event;

        private readonly object _lock = new object();

        private TcpClient _client;

        private Timer _heartBeatTimer;

        private DateTime _lastReceivedTime;

        private SessionManager()
        {
            _event = IoC.Get<IEventAggregator>();
        }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// 连接教师端并登录（命令"01"，ScreenLoginModel），成功后发布 SessionConnectedEventModel；
        /// 已连接时不做任何事，连接失败只记日志
        /// </summary>
        public async Task Connect(string ip, int port)
        {
            if (IsConnected)
            {
                return;
            }

            var client = new TcpClient();
            try
            {
                var connectTask = client.ConnectAsync(ip, port);
                if (await Task.WhenAny(connectTask, Task.Delay(ConnectTimeout)) != connectTask)
                {
                    throw new TimeoutException("连接超时");
                }
                await connectTask;
            }
            catch (Exception ex)
            {
                client.Close();
                LoggerManager.LogInstance.Error("连接教师端失败:" + ip + ":" + port, ex);
                return;
            }

            lock (_lock)
            {
                _client = client;
                _lastReceivedTime = DateTime.Now;
                _heartBeatTimer = new Timer(CheckHeartBeat, client, 5000, 5000);
                IsConnected = true;
            }
            CacheData.MainScreenIP = ip;

            var thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "SessionManager" };
            thread.Start(client);

            //组号由程序启动时（NetworkManager.Start）或设置组号时写入 CacheData
            var groupName = string.Format("第{0}组", CacheData.GroupNumber);
            Send(ScreenCommandNames.Login, JsonConvert.SerializeObject(new ScreenLoginModel(CacheData.Id, groupName)));
            if (_client != client)
            {
                //登录未发出，连接已关闭
                return;
            }

            LoggerManager.LogInstance.Info("已连接教师端:" + ip + ":" + port);
            _event.Publish(new SessionConnectedEventModel());
        }

        /// <summary>
        /// 断开与教师端的连接，发布 SessionDisconnectedEventModel；未连接时不做任何事
        /// </summary>
        public void Disconnected()
        {
            Close(_client);
        }

        /// <summary>
        /// 向教师端发一个包；未连接时忽略，发送失败时断开连接
        /// </summary>
        public void Send(string key, string json)
        {
            var client = _client;
            if (client == null)
            {
                return;
            }

            var bytes = json.MessageToBytes(key);
            try
            {
                //多个线程（心跳、截图、命令）都会发送，整包写入不能交错
                lock (client)
                {
                    client.GetStream().Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error("向教师端发送失败:" + key, ex);
                Close(client);
            }
        }

        #region 接收

        private void ReceiveLoop(object state)
        {
            var client = (TcpClient)state;
            try
            {
                var stream = client.GetStream();
                var header = new byte[PackageHelper.HeaderSize];
                //分块发送的包，按块号拼接
                MemoryStream blocks = null;
                while (ReadFully(stream, header))
                {
                    var key = Encoding.UTF8.GetString(header, 0, 2);
                    int bodyLength = BitConverter.ToInt32(header, 2);
                    int totalBlockCount = BitConverter.ToInt32(header, 6);
                    int currentBlockNo = BitConverter.ToInt32(header, 10);
                    if (bodyLength < 0 || bodyLength > MaxBodyLength)
                    {
                        LoggerManager.LogInstance.Error("教师端数据错误，包体长度:" + bodyLength);
                        break;
                    }

                    var body = new byte[bodyLength];
                    if (!ReadFully(stream, body))
                    {
                        break;
                    }
                    _lastReceivedTime = DateTime.Now;

                    if (totalBlockCount > 1)
                    {
                        if (currentBlockNo == 0 || blocks == null)
                        {
                            blocks = new MemoryStream();
                        }
                        blocks.Write(body, 0, body.Length);
                        if (currentBlockNo < totalBlockCount - 1)
                        {
                            continue;
                        }
                        body = blocks.ToArray();
                        blocks = null;
                    }

                    try
                    {
                        //按收到的顺序逐个处理
                        _event.PublishOnCurrentThread(new SessionReceviedDataEventModel(key, Encoding.UTF8.GetString(body)));
                    }
                    catch (Exception ex)
                    {
                        LoggerManager.LogInstance.Error("处理教师端命令失败:" + key, ex);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
                //连接被关闭或中断
            }

            Close(client);
        }

        /// <summary>
        /// 读满缓冲区；对方关闭连接时返回false
        /// </summary>
        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read <= 0)
                {
                    return false;
                }
                offset += read;
            }
            return true;
        }

        #endregion

        private void CheckHeartBeat(object state)
        {
            if (DateTime.Now - _lastReceivedTime > HeartBeatTimeout)
            {
                LoggerManager.LogInstance.Error("教师端心跳超时");
                Close((TcpClient)state);
            }
        }

        /// <summary>
        /// 关闭指定的连接；它仍是当前连接时发布 SessionDisconnectedEventModel
        /// </summary>
        private void Close(TcpClient client)
        {
            if (client == null)
            {
                return;
            }

            lock (_lock)
            {
                if (_client != client)
                {
                    return;
                }
                _client = null;
                IsConnected = false;
                _heartBeatTimer?.Dispose();
                _heartBeatTimer = null;
            }

            client.Close();
            LoggerManager.LogInstance.Info("已断开教师端");
            _event.Publish(new SessionDisconnectedEventModel());
        }
    }
}
