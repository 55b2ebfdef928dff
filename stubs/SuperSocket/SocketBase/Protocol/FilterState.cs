// Replacement for SuperSocket 1.6 (SuperSocket.SocketBase.Protocol), written for this project from its callers.
// Not the original library: only the members the screen device uses.
namespace SuperSocket.SocketBase.Protocol
{
    /// <summary>
    /// State of a receive filter; Error makes the server close the session (CloseReason.ProtocolError).
    /// </summary>
    public enum FilterState
    {
        Normal = 0,
        Error
    }
}
