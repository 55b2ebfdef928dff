// Replacement for SuperSocket 1.6 (SuperSocket.SocketBase.Protocol), written for this project from its callers.
// Not the original library: only the members the screen device uses.
namespace SuperSocket.SocketBase.Protocol
{
    /// <summary>
    /// A request made of a key and a binary body.
    /// </summary>
    public class BinaryRequestInfo : IRequestInfo
    {
        public BinaryRequestInfo(string key, byte[] body)
        {
            Key = key;
            Body = body;
        }

        public string Key { get; private set; }

        public byte[] Body { get; private set; }
    }
}
