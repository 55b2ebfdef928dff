/*
 * SuperSocket server for the pad connections. Each connection gets a K12ReceiveFilter through
 * DefaultReceiveFilterFactory. Each parsed request goes to the command whose Name equals its Key,
 * such as MainCommand or the "82" ScreenShotCommand. Stop and the stopped callback only add log
 * lines around the base behavior.
 */
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models;
using Newtonsoft.Json;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Command;
using SuperSocket.SocketBase.Protocol;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocket
{
    public class K12SocketServer : AppServer<K12SocketSession, K12RequestInfo>
    {
        public K12SocketServer() : base(new DefaultReceiveFilterFactory<K12ReceiveFilter, K12RequestInfo>())
        {
        }

        protected override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            base.ExecuteCommand(session, requestInfo);
        }

        public override void Stop()
        {
            LoggerManager.LogInstance.Info("手动关闭K12SocketServer");
            base.Stop();
        }

        protected override void OnStopped()
        {
            LoggerManager.LogInstance.Info("K12SocketServer已经停止");
            base.OnStopped();
        }
    }
}
