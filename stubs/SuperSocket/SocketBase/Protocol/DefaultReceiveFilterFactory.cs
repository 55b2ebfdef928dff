// Replacement for SuperSocket 1.6 (SuperSocket.SocketBase.Protocol), written for this project from its callers.
// Not the original library: only the members the screen device uses.
namespace SuperSocket.SocketBase.Protocol
{
    /// <summary>
    /// Makes a new TReceiveFilter (parameterless constructor) for each session.
    /// </summary>
    public class DefaultReceiveFilterFactory<TReceiveFilter, TRequestInfo> : IReceiveFilterFactory<TRequestInfo>
        where TReceiveFilter : IReceiveFilter<TRequestInfo>, new()
        where TRequestInfo : IRequestInfo
    {
        public IReceiveFilter<TRequestInfo> CreateFilter()
        {
            return new TReceiveFilter();
        }
    }
}
