// Replacement for SuperSocket 1.6 (SuperSocket.SocketBase), written for this project from its callers.
// Not the original library: only the members the screen device uses.
namespace SuperSocket.SocketBase
{
    /// <summary>
    /// Handler of a session event (NewSessionConnected).
    /// </summary>
    public delegate void SessionHandler<TAppSession>(TAppSession session);

    /// <summary>
    /// Handler of a session event with a value (SessionClosed with its CloseReason).
    /// </summary>
    public delegate void SessionHandler<TAppSession, TParam>(TAppSession session, TParam value);
}
