/*
 * Dispatches each JSON message from one pad session by its cmd field. A heartbeat refreshes the
 * session timestamp. A login stores the student's Kid and Name on the session, registers the
 * session under that Kid, replies, and publishes a login event. Projection control and status
 * requests become events on a shared aggregator, tagged with the Kid and Name from an earlier
 * login on the same session.
 */
using System;

using K12SmartLesson.Common.Helpers;

using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;

using Caliburn.Micro;

using Newtonsoft.Json;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandHandlers
{
    public class MainCommandHandler : BaseCommandHandler
    {
        public MainCommandHandler(string name, K12SocketSession session)
           : base(name, session)
        {
        }

        /// <summary>
        /// Shared by all instances and resolved once from IoC, so the container must be configured
        /// before this class is first touched.
        /// </summary>
        private static readonly IEventAggregator _event;

        static MainCommandHandler()
        {
            _event = IoC.Get<IEventAggregator>();
        }

        public override void Handle(string json)
        {
            // Parsed only to read cmd; each case re-parses the same JSON into its typed model.
            var basicData = JsonConvert.DeserializeObject<PadBasicModel>(json);

            System.Console.WriteLine("81.cmd:" + basicData.cmd.ToString());
            // Commands not matched below are ignored without a reply.
            switch (basicData.cmd)
            {
                case CommandNames.HeartBeat://心跳包

                    _session.HeartBeatTime = DateTime.Now;

                    break;

                case CommandNames.Login://初始登陆
                    var data = JsonConvert.DeserializeObject<PadBasicModel<LoginModel>>(json).data;
                    _session.Kid = data.Kid;
                    _session.Name = data.Name;
                    System.Console.WriteLine("学生登陆：Kid-" + data.Kid + " Name-" + data.Name);

                    K12SessionFactory.AddClient(data.Kid, _session);

                    // The reply is packed with this handler's Name.
                    var loginResultByte = PackageHelper.MessageToBytes(JsonConvert.SerializeObject(new PadBasicModel<LoginCallbackModel>(CommandNames.Login, new LoginCallbackModel())), Name);

                    _session.Send(loginResultByte, 0, loginResultByte.Length);

                    // Raised only after the login reply has been sent.
                    _event.Publish(new StudentLoginStatusEventModel(true, data.Kid, data.Name));

                    break;

                case CommandNames.UdpPadControl://开启或关闭UDP投影
                    var exhibitionContrlData = JsonConvert.DeserializeObject<PadBasicModel<UdpPadControlModel>>(json);

                    System.Console.WriteLine("==投屏学生：Kid-" + _session.Kid + " Name-" + _session.Name + " IsStart:" + exhibitionContrlData.data.IsStart.ToString());

                    _event.Publish(new UdpExhibitionControlEventModel(_session.Kid, _session.Name, exhibitionContrlData.data.IsStart));

                    break;
                case CommandNames.UdpRequestExhibitionStatus://获取UDP投屏状态

                    System.Console.WriteLine("请求投屏状态：Kid-" + _session.Kid + " Name-" + _session.Name);
                    _event.Publish(new UdpExhibitionStatusRequestEventModel(this._session.Kid));

                    break;
            }
        }
    }
}
