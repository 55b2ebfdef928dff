// Replacement for SuperSocket 1.6 (SuperSocket.SocketBase), written for this project from its callers.
// Not the original library: only the members the screen device uses.
namespace SuperSocket.SocketBase
{
    /// <summary>
    /// Why a session was closed; handed to AppServer.SessionClosed.
    /// </summary>
    public enum CloseReason
    {
        /// <summary>Not known.</summary>
        Unknown = 0,

        /// <summary>The server was stopped (AppServer.Stop).</summary>
        ServerShutdown,

        /// <summary>The client closed or reset the connection.</summary>
        ClientClosing,

        /// <summary>The server's own code closed the session.</summary>
        ServerClosing,

        /// <summary>A command failed and HandleException closed the session.</summary>
        ApplicationError,

        /// <summary>The socket failed while receiving or sending.</summary>
        SocketError,

        /// <summary>The session timed out.</summary>
        TimeOut,

        /// <summary>The receive filter rejected the data.</summary>
        ProtocolError
    }
}
