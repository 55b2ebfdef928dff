/*
 * Receives pad screenshots under key "82". Each one counts as a sign of life, so the session's
 * HeartBeatTime is refreshed. The raw body bytes are then published, with the session's Kid and
 * Name, as a PadScreenShotRefreshEventModel on the Caliburn.Micro event aggregator.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandHandlers;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using SuperSocket.SocketBase.Command;
using System;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.Commands
{
    //不验证连接
    public class ScreenShotCommand : CommandBase<K12SocketSession, K12RequestInfo>
    {
        private static readonly IEventAggregator _event;

        /// <summary>
        /// Resolved once from IoC when the type is first used, so the container must already be set
        /// up by then.
        /// </summary>
        static ScreenShotCommand()
        {
            _event = IoC.Get<IEventAggregator>();
        }

        public override string Name => "82";

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            try
            {
                Console.WriteLine("收到PAD的快照");
                session.HeartBeatTime = DateTime.Now;
                _event.Publish(new PadScreenShotRefreshEventModel(session.Kid,session.Name, requestInfo.Body));
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error("Command:" + Name + ".Exception", e);
            }
        }
    }
}
