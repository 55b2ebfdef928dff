/*
 * Handles requests whose key is CommandNames.MainCommand. The body is decoded as UTF-8 JSON and
 * passed to a new MainCommandHandler, whose Execute queues the work on the thread pool and returns
 * at once. So this try block only catches failures in decoding or construction; handler failures
 * are logged inside BaseCommandHandler.
 */
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandHandlers;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels;
using SuperSocket.SocketBase.Command;
using System;
using System.Text;



namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.Commands
{
    public class MainCommand : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name => CommandNames.MainCommand;


        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            try
            {
                var json = Encoding.UTF8.GetString(requestInfo.Body);
                var handler = new MainCommandHandler(Name, session);
                handler.Execute(json);
            }
            catch (Exception e)
            {
                LoggerManager.LogInstance.Error("Command:" + Name + ".Exception", e);
            }
        }
    }
}
