// Replacement for SuperSocket 1.6 (SuperSocket.SocketBase.Command), written for this project from its callers.
// Not the original library: only the members the screen device uses.
using SuperSocket.SocketBase.Protocol;

namespace SuperSocket.SocketBase.Command
{
    /// <summary>
    /// A command of the server. The server finds the non-abstract subclasses in its own assembly, makes one
    /// instance of each, and runs the one whose Name equals a request's Key.
    /// </summary>
    public abstract class CommandBase<TAppSession, TRequestInfo>
        where TAppSession : AppSession<TAppSession, TRequestInfo>, new()
        where TRequestInfo : class, IRequestInfo
    {
        /// <summary>
        /// The request key this command handles; the class name unless overridden.
        /// </summary>
        public virtual string Name
        {
            get { return GetType().Name; }
        }

        public abstract void ExecuteCommand(TAppSession session, TRequestInfo requestInfo);
    }
}
