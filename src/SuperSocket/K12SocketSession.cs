/*
 * Per-connection state for a pad client: a login flag, Name, Type, Kid and the last heartbeat
 * time. K12SessionFactory, ScreenShotCommand and the handlers read and update this state.
 * HeartBeatTime holds DateTime.MinValue until something sets it, so a registered session that has
 * never had it set is already past the 36-second deadline. Processing errors are logged and
 * answered with an Error command before SuperSocket's own handling runs. Requests whose key
 * matches no command are only logged.
 */
using K12SmartLesson.Common.Helpers;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models;
using Newtonsoft.Json;
using SuperSocket.SocketBase;
using System;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocket
{
    public class K12SocketSession : AppSession<K12SocketSession, K12RequestInfo>
    {
        /// <summary>
        /// 是否已登录
        /// </summary>
        public bool IsLoggedIn { get; set; }

        /// <summary>
        /// 名称，登录的时候提供
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// 类型，一般是WEB/PAD，登录的时候提供
        /// </summary>
        public string Type { set; get; }

        /// <summary>
        /// 唯一值，一般是mac，登录的时候提供
        /// </summary>
        public string Kid { get; set; }

        /// <summary>
        /// 心跳时间
        /// </summary>
        public DateTime HeartBeatTime { set; get; }

        protected override void OnSessionStarted()
        {
        }

        protected override void HandleException(Exception e)
        {
            LoggerManager.LogInstance.Error("Session Exception", e);

            // The reply is framed like every other command: PadBasicModel JSON under the
            // MainCommand key, carrying the fixed text "Error".
            var cmdJson = JsonConvert.SerializeObject(new PadBasicModel<ErrorModel>(CommandNames.Error, new ErrorModel("Error")));

            var bytes = cmdJson.MessageToBytes(CommandNames.MainCommand);

             
            Send(bytes, 0, bytes.Length);
            
            base.HandleException(e);
        }

        /// <summary>
        /// Only the key is logged and no reply is sent, so the client gets no notice.
        /// </summary>
        protected override void HandleUnknownRequest(K12RequestInfo requestInfo)
        {

            LoggerManager.LogInstance.Error("HandleUnknownRequest Exception.Key:" + requestInfo.Key);
        }

        public override void Close(CloseReason reason)
        {
            base.Close(reason);
        }

        public override void Send(byte[] data, int offset, int length)
        {
            base.Send(data, offset, length);
        }
    }
}
