// Replacement for SuperSocket 1.6 (SuperSocket.SocketBase.Protocol), written for this project from its callers.
// Not the original library: only the members the screen device uses.
namespace SuperSocket.SocketBase.Protocol
{
    /// <summary>
    /// Turns the bytes of one connection into requests. One instance per session.
    /// </summary>
    public interface IReceiveFilter<TRequestInfo>
        where TRequestInfo : IRequestInfo
    {
        /// <summary>
        /// Consumes bytes of readBuffer from offset on. Returns a request when one is complete (null/default
        /// when more data is needed); rest is the count of bytes at the end of the range not yet consumed,
        /// to be passed in again.
        /// </summary>
        TRequestInfo Filter(byte[] readBuffer, int offset, int length, out int rest);

        FilterState State { get; }
    }
}
