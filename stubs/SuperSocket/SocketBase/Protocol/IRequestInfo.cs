// Replacement for SuperSocket 1.6 (SuperSocket.SocketBase.Protocol), written for this project from its callers.
// Not the original library: only the members the screen device uses.
namespace SuperSocket.SocketBase.Protocol
{
    /// <summary>
    /// A request parsed by a receive filter; its Key selects the command.
    /// </summary>
    public interface IRequestInfo
    {
        string Key { get; }
    }
}
