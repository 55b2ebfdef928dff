using Caliburn.Micro;
using K12SmartLesson.Common.Helpers;
using K12SmartLessonForPad.Utility.Protocols.Udp;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocket;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;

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

        private UdpGroupPackageListener _receiver;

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

                    if (!StartReceiving())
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
        /// 在 ExhibitionPort 上开始接收（已在接收时沿用），用分组广播的同一个UDP包监听按块号重组
        /// </summary>
        private bool StartReceiving()
        {
            if (_receiver != null)
            {
                return true;
            }

            var receiver = new UdpGroupPackageListener(IPAddress.Any.ToString(), GlobalConfigConstant.ExhibitionPort);
            receiver.OnDataReceviced += image => _event.Publish(new ExhibitionFrameReceiveEventModel(image));
            try
            {
                receiver.Start(null);
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error($"投屏端口{GlobalConfigConstant.ExhibitionPort}打开失败", e);
                return false;
            }
            _receiver = receiver;
            return true;
        }

        private void StopReceiving()
        {
            _currentKid = null;
            _currentName = null;

            _receiver?.Close();
            _receiver = null;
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
