using Caliburn.Micro;
using K12SmartLesson.Common.Helpers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocket;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    /// <summary>
    /// PAD 投屏：处理 PAD 的开始/停止投屏和投屏状态请求、格子的选择，
    /// 投屏时在 ExhibitionPort 上接收 UDP 帧并按块号重组。同一时间只有一个 PAD 投屏
    /// </summary>
    public class ExhibitionManager :
        IHandle<UdpExhibitionControlEventModel>,
        IHandle<UdpExhibitionStatusRequestEventModel>,
        IHandle<SessionSelectedEventModel>,
        IHandle<StudentLoginStatusEventModel>
    {
        private static ExhibitionManager _instance;
        private static readonly object _instanceLock = new object();

        /// <summary>
        /// 程序启动时（IoC 准备好之后）创建，之后一直订阅事件
        /// </summary>
        public static ExhibitionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ExhibitionManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private readonly IEventAggregator _event;

        private readonly object _lock = new object();

        /// <summary>
        /// 正在投屏的 PAD，没有时为空
        /// </summary>
        private string _currentKid;

        private string _currentName;

        private volatile UdpClient _receiver;

        /// <summary>
        /// 投屏 PAD 的地址，取不到时不过滤
        /// </summary>
        private volatile IPAddress _receiveAddress;

        private ExhibitionManager()
        {
            _event = IoC.Get<IEventAggregator>();
            _event.Subscribe(this);
        }

        #region 处理事件

        /// <summary>
        /// PAD 请求开始或停止投屏（命令2）
        /// </summary>
        public void Handle(UdpExhibitionControlEventModel message)
        {
            if (string.IsNullOrWhiteSpace(message.Kid))
            {
                return;
            }

            //事件在锁外发布：订阅者在UI线程处理，而UI线程也可能在等这把锁
            lock (_lock)
            {
                if (message.IsStart)
                {
                    //换人投屏：先让之前的 PAD 停下
                    if (_currentKid != null && _currentKid != message.Kid)
                    {
                        SendExhibitionCommand(_currentKid, CommandNames.UdpExhibitionComfirm, false);
                    }

                    if (!StartReceiving(message.Kid))
                    {
                        return;
                    }
                    _currentKid = message.Kid;
                    _currentName = message.Name;
                }
                else
                {
                    if (_currentKid != message.Kid)
                    {
                        return;
                    }
                    StopReceiving();
                }
            }

            SwitchGroupBroadcast(message.IsStart);
            _event.Publish(new UdpExhibitionEventModel(message.Kid, message.Name, message.IsStart));
        }

        /// <summary>
        /// PAD 请求投屏状态（命令3）：回复它是否正在投屏
        /// </summary>
        public void Handle(UdpExhibitionStatusRequestEventModel message)
        {
            bool isStart;
            lock (_lock)
            {
                isStart = _currentKid != null && _currentKid == message.Kid;
            }
            SendExhibitionCommand(message.Kid, CommandNames.UdpRequestExhibitionStatus, isStart);
        }

        /// <summary>
        /// 选中学生格子：让该 PAD 开始投屏（之前投屏的 PAD 停止）；选中主题：让投屏的 PAD 停止
        /// </summary>
        public void Handle(SessionSelectedEventModel message)
        {
            string kid, name;
            lock (_lock)
            {
                if (message.Type == 1)
                {
                    if (string.IsNullOrWhiteSpace(message.Kid) || message.Kid == _currentKid)
                    {
                        return;
                    }
                    if (_currentKid != null)
                    {
                        SendExhibitionCommand(_currentKid, CommandNames.UdpExhibitionComfirm, false);
                    }
                    SendExhibitionCommand(message.Kid, CommandNames.UdpExhibitionComfirm, true);
                    return;
                }
                else
                {
                    if (_currentKid == null)
                    {
                        return;
                    }
                    kid = _currentKid;
                    name = _currentName;
                    SendExhibitionCommand(kid, CommandNames.UdpExhibitionComfirm, false);
                    StopReceiving();
                }
            }
            SwitchGroupBroadcast(false);
            _event.Publish(new UdpExhibitionEventModel(kid, name, false));
        }

        /// <summary>
        /// 投屏的 PAD 断开：停止接收
        /// </summary>
        public void Handle(StudentLoginStatusEventModel message)
        {
            if (message.IsLogin)
            {
                return;
            }

            lock (_lock)
            {
                if (_currentKid == null || _currentKid != message.Kid)
                {
                    return;
                }
                StopReceiving();
            }
            SwitchGroupBroadcast(false);
            _event.Publish(new UdpExhibitionEventModel(message.Kid, message.Name, false));
        }

        #endregion

        #region UDP 接收

        /// <summary>
        /// 在 ExhibitionPort 上开始接收（已在接收时沿用），只收该 PAD 地址发来的包
        /// </summary>
        private bool StartReceiving(string kid)
        {
            _receiveAddress = K12SessionFactory.Sessions.FirstOrDefault(p => p.Kid == kid)?.RemoteEndPoint?.Address;

            if (_receiver != null)
            {
                return true;
            }

            UdpClient receiver;
            try
            {
                receiver = new UdpClient(new IPEndPoint(IPAddress.Any, GlobalConfigConstant.ExhibitionPort));
                //一帧的多个块会连续到达，加大接收缓冲
                receiver.Client.ReceiveBufferSize = 4 * 1024 * 1024;
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error($"投屏端口{GlobalConfigConstant.ExhibitionPort}打开失败", e);
                return false;
            }
            _receiver = receiver;

            new Thread(() => ReceiveLoop(receiver))
            {
                IsBackground = true,
                Name = "ExhibitionReceiver"
            }.Start();
            return true;
        }

        private void StopReceiving()
        {
            _currentKid = null;
            _currentName = null;

            var receiver = _receiver;
            _receiver = null;
            receiver?.Close();
        }

        /// <summary>
        /// 接收并重组：块号必须从0开始依次到达，乱序或丢块的帧整帧丢弃，不会拼出错误的帧
        /// </summary>
        private void ReceiveLoop(UdpClient receiver)
        {
            MemoryStream frame = null;
            int totalBlockCount = 0;
            int nextBlockNo = 0;

            while (_receiver == receiver)
            {
                byte[] data;
                var remote = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    data = receiver.Receive(ref remote);
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                    //关闭后退出；其他错误继续接收
                    continue;
                }

                var address = _receiveAddress;
                if (address != null && !address.Equals(remote.Address))
                {
                    continue;
                }

                int bodyLength, total, blockNo;
                if (!TryReadHeader(data, out bodyLength, out total, out blockNo))
                {
                    frame = null;
                    continue;
                }

                if (blockNo == 0)
                {
                    frame = new MemoryStream();
                    totalBlockCount = total;
                    nextBlockNo = 0;
                }
                if (frame == null || total != totalBlockCount || blockNo != nextBlockNo)
                {
                    frame = null;
                    continue;
                }

                frame.Write(data, PackageHelper.HeaderSize, bodyLength);
                nextBlockNo++;

                if (nextBlockNo == totalBlockCount)
                {
                    var image = frame.ToArray();
                    frame = null;
                    if (_receiver == receiver)
                    {
                        _event.Publish(new ExhibitionFrameReceiveEventModel(image));
                    }
                }
            }
        }

        /// <summary>
        /// 读取 K12 包头：包体长度须与数据报一致，块号在总块数之内
        /// </summary>
        private static bool TryReadHeader(byte[] data, out int bodyLength, out int total, out int blockNo)
        {
            bodyLength = total = blockNo = 0;
            if (data.Length < PackageHelper.HeaderSize)
            {
                return false;
            }
            bodyLength = BitConverter.ToInt32(data, 2);
            total = BitConverter.ToInt32(data, 6);
            blockNo = BitConverter.ToInt32(data, 10);
            return bodyLength == data.Length - PackageHelper.HeaderSize && total > 0 && blockNo >= 0 && blockNo < total;
        }

        #endregion

        /// <summary>
        /// 向 PAD 发送投屏命令（3：投屏状态；4：开始/停止投屏）
        /// </summary>
        private static void SendExhibitionCommand(string kid, int cmd, bool isStart)
        {
            try
            {
                var name = K12SessionFactory.Sessions.FirstOrDefault(p => p.Kid == kid)?.Name;
                var json = JsonConvert.SerializeObject(new PadBasicModel<UdpPadControlModel>(cmd, new UdpPadControlModel
                {
                    Kid = kid,
                    Name = name,
                    IsStart = isStart
                }));
                var bytes = json.MessageToBytes(CommandNames.MainCommand);
                K12SessionFactory.SendMessage(kid, bytes);
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error($"向PAD发送投屏命令{cmd}失败，Kid:{kid}", e);
            }
        }

        /// <summary>
        /// 投屏时关掉教师的分组广播，停止后恢复
        /// </summary>
        private static void SwitchGroupBroadcast(bool isExhibition)
        {
            try
            {
                CallExhibitionSwitch(isExhibition);
            }
            catch (Exception e)
            {
                //BroadcastManager 用到界面类型，没有界面的环境（测试）里加载不了
                LoggerManager.LogInstance.Error("切换分组广播失败", e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CallExhibitionSwitch(bool isExhibition)
        {
            BroadcastManager.Instance.ExhibitionSwitch(isExhibition);
        }
    }
}
