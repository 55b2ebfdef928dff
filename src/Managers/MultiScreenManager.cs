using Caliburn.Micro;
using K12SmartLesson.Common.Helpers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models;
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models.SessionModels;
using K12SmartLessonForPad.ScreenDevice.Utilities;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    /// <summary>
    /// 处理教师端下发的多屏命令（命令"ab"）。
    /// 包体是 PadBasicModel&lt;T&gt; 的 json：cmd 为 SubScreenMultiCommandNames，data 为各命令的参数；
    /// 回复教师端用同样的格式。程序启动时调用 Start
    /// </summary>
    public class MultiScreenManager :
        IHandle<SessionReceviedDataEventModel>,
        IHandle<SessionDisconnectedEventModel>
    {
        /// <summary>
        /// 截图发送间隔（毫秒）
        /// </summary>
        private const int ScreenShotInterval = 3000;

        /// <summary>
        /// 截图的JPEG质量
        /// </summary>
        private const long ScreenShotQuality = 30;

        /// <summary>
        /// 画面帧发送间隔（毫秒）
        /// </summary>
        private const int FrameInterval = 100;

        /// <summary>
        /// 画面帧按块发送，每块包体的字节数
        /// </summary>
        private const int FrameBlockSize = 8 * 1024;

        private static MultiScreenManager _instance;

        public static MultiScreenManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MultiScreenManager();
                }
                return _instance;
            }
        }

        private readonly IEventAggregator _event;

        private Timer _screenShotTimer;

        private CancellationTokenSource _frameCancellation;

        private FrameSourceHandler _frameSourceHandler;

        /// <summary>
        /// 创建时即开始处理教师端命令
        /// </summary>
        private MultiScreenManager()
        {
            _event = IoC.Get<IEventAggregator>();
            _event.Subscribe(this);
        }

        /// <summary>
        /// 程序启动时调用：开始跟踪要发送给教师端的画面（TranferFrameChangedEventModel）。
        /// 该消息带WPF元素，单独订阅，使不用WPF的场合（如测试）只处理命令
        /// </summary>
        public void Start()
        {
            if (_frameSourceHandler == null)
            {
                _frameSourceHandler = new FrameSourceHandler();
                _event.Subscribe(_frameSourceHandler);
            }
        }

        /// <summary>
        /// 是否正在向教师端发送画面帧
        /// </summary>
        public bool IsSendFraming { get; private set; }

        public void Handle(SessionReceviedDataEventModel message)
        {
            if (message.Cmd != ScreenCommandNames.MultiScreen)
            {
                return;
            }

            try
            {
                var command = JsonConvert.DeserializeObject<PadBasicModel>(message.Json);
                switch (command.cmd)
                {
                    case SubScreenMultiCommandNames.HeartBeat://心跳，原样回复
                        SendToTeacher(new PadBasicModel() { cmd = SubScreenMultiCommandNames.HeartBeat });
                        break;

                    case SubScreenMultiCommandNames.SendScreenShotControl://开始或停止定时发送截图
                        if (GetData<ScreenShotControlModel>(message.Json).IsStart)
                        {
                            StartScreenShot();
                        }
                        else
                        {
                            StopScreenShot();
                        }
                        break;

                    case SubScreenMultiCommandNames.SendScreenShot://发送一张截图
                        Task.Run(() => SendScreenShot());
                        break;

                    case SubScreenMultiCommandNames.SendScreenFrame://开始或停止发送画面帧
                        var frameControl = GetData<ScreenFrameControlModel>(message.Json);
                        if (frameControl.IsStart)
                        {
                            StartSendFrame(new IPEndPoint(IPAddress.Parse(CacheData.MainScreenIP), frameControl.Port));
                        }
                        else
                        {
                            StopSendFrame();
                        }
                        break;

                    case SubScreenMultiCommandNames.DistributeSubject://下发题目图片，FileName 为空表示清除
                        _event.Publish(GetData<DistributeSubjectEventModel>(message.Json));
                        break;

                    case SubScreenMultiCommandNames.GroupBroadcast://分组广播开关
                        _event.Publish(GetData<GroupBroadcastEventModel>(message.Json));
                        break;

                    case SubScreenMultiCommandNames.ScrennAppClosed://教师端程序关闭
                        SessionManager.Instance.Disconnected();
                        break;

                    case SubScreenMultiCommandNames.SyncTime://倒计时同步
                        _event.Publish(GetData<ScreenSyncTimeModel>(message.Json));
                        break;

                    default:
                        LoggerManager.LogInstance.Info("未知的多屏命令:" + command.cmd);
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error("处理多屏命令失败:" + message.Json, ex);
            }
        }

        public void Handle(SessionDisconnectedEventModel message)
        {
            StopScreenShot();
            StopSendFrame();
        }

        /// <summary>
        /// 取命令的 data，没有 data 时返回新的空模型
        /// </summary>
        private static T GetData<T>(string json) where T : class, new()
        {
            return JsonConvert.DeserializeObject<PadBasicModel<T>>(json).data ?? new T();
        }

        private static void SendToTeacher(PadBasicModel model)
        {
            SessionManager.Instance.Send(ScreenCommandNames.MultiScreen, JsonConvert.SerializeObject(model));
        }

        #region 截图

        private void StartScreenShot()
        {
            StopScreenShot();
            _screenShotTimer = new Timer(state => SendScreenShot(), null, 0, ScreenShotInterval);
        }

        private void StopScreenShot()
        {
            _screenShotTimer?.Dispose();
            _screenShotTimer = null;
        }

        /// <summary>
        /// 截取整个屏幕，压缩为JPEG后以base64发给教师端
        /// </summary>
        private void SendScreenShot()
        {
            try
            {
                using (var bitmap = ScreenCaptureHelper.Capture())
                {
                    if (bitmap == null)
                    {
                        return;
                    }

                    using (var stream = new MemoryStream())
                    {
                        ImageHelper.Compress(bitmap, stream, ScreenShotQuality);
                        var screenShot = new ScreenShotModel()
                        {
                            Kid = CacheData.Id,
                            ImageString = Convert.ToBase64String(stream.ToArray())
                        };
                        SendToTeacher(new PadBasicModel<ScreenShotModel>(SubScreenMultiCommandNames.SendScreenShot, screenShot));
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerManager.LogInstance.Error("发送截图失败", ex);
            }
        }

        #endregion

        #region 画面帧

        /// <summary>
        /// 持续把当前画面（JPEG，GZip压缩）按块经UDP发给教师端
        /// </summary>
        private void StartSendFrame(IPEndPoint endPoint)
        {
            StopSendFrame();
            var cancellation = new CancellationTokenSource();
            _frameCancellation = cancellation;
            IsSendFraming = true;
            Task.Factory.StartNew(() => SendFrameLoop(endPoint, cancellation.Token), TaskCreationOptions.LongRunning);
        }

        private void StopSendFrame()
        {
            IsSendFraming = false;
            _frameCancellation?.Cancel();
            _frameCancellation = null;
        }

        private void SendFrameLoop(IPEndPoint endPoint, CancellationToken token)
        {
            using (var client = new UdpClient())
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        var frame = GZipHelper.CompressByte(CaptureFrame());
                        if (frame != null)
                        {
                            SendBlocks(client, frame, endPoint);
                        }
                    }
                    catch (Exception ex)
                    {
                        LoggerManager.LogInstance.Error("发送画面帧失败", ex);
                    }
                    token.WaitHandle.WaitOne(FrameInterval);
                }
            }
        }

        /// <summary>
        /// 在UI线程把当前画面渲染为JPEG；没有画面时返回null
        /// </summary>
        private byte[] CaptureFrame()
        {
            var source = _frameSourceHandler?.Last?.Source;
            if (source == null)
            {
                return null;
            }

            byte[] bytes = null;
            Execute.OnUIThread(() => bytes = ImageHelper.CanvasToBytes(source));
            return bytes;
        }

        private static void SendBlocks(UdpClient client, byte[] frame, IPEndPoint endPoint)
        {
            int totalBlockCount = (frame.Length + FrameBlockSize - 1) / FrameBlockSize;
            for (int i = 0; i < totalBlockCount; i++)
            {
                var body = new byte[Math.Min(FrameBlockSize, frame.Length - i * FrameBlockSize)];
                Buffer.BlockCopy(frame, i * FrameBlockSize, body, 0, body.Length);
                var package = PackageHelper.MessageToBytes(body, ScreenCommandNames.MultiScreen, totalBlockCount, i);
                client.Send(package, package.Length, endPoint);
            }
        }

        /// <summary>
        /// 记住最后一次指定的画面（Source 为空表示暂不发送）
        /// </summary>
        private class FrameSourceHandler : IHandle<TranferFrameChangedEventModel>
        {
            public TranferFrameChangedEventModel Last { get; private set; }

            public void Handle(TranferFrameChangedEventModel message)
            {
                Last = message;
            }
        }

        #endregion
    }
}
