/*
 * Base class for command handlers bound to one K12SocketSession. Subclasses implement Handle, and
 * callers go through Execute, which logs the handler name and runs Handle on the thread pool.
 */
using K12SmartLessonForPad.ScreenDevice.Managers;
using System;
using System.Threading.Tasks;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandHandlers
{
    public abstract class BaseCommandHandler : ISuperSocketCommandHandler
    {
        protected K12SocketSession _session;
        public abstract void Handle(string json);

        public BaseCommandHandler(string name, K12SocketSession session)
        {
            Name = name;
            _session = session;
        }

        public string Name { get; protected set; }

        /// <summary>
        /// Returns before Handle runs. Exceptions from Handle are logged and not rethrown, and two
        /// requests can be handled at the same time and finish in any order.
        /// </summary>
        public void Execute(string json)
        {
            Task.Run(() =>
            {
                try
                {
                    #region Log

                    {
                        LoggerManager.LogInstance.Info($"CommandHandler:{Name}");
                    }

                    #endregion
                    Handle(json);
                }
                catch (Exception e)
                {
                    LoggerManager.LogInstance.Error("CommandHandler:" + Name + ".Exception", e);
                }
            });
        }
    }
}
