// Replacement for SuperSocket 1.6 (SuperSocket.SocketBase.Protocol), written for this project from its callers.
// Not the original library: only the members the screen device uses.
namespace SuperSocket.SocketBase.Protocol
{
    /// <summary>
    /// Makes the receive filter of each new session.
    /// </summary>
    public interface IReceiveFilterFactory<TRequestInfo>
        where TRequestInfo : IRequestInfo
    {
        IReceiveFilter<TRequestInfo> CreateFilter();
    }
}
