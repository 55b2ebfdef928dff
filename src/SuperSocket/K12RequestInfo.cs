/*
 * Extends SuperSocket's BinaryRequestInfo (a Key plus Body bytes) with the header's body length,
 * block count and block number.
 */
using SuperSocket.SocketBase.Protocol;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocket
{
    public class K12RequestInfo : BinaryRequestInfo
    {
        public int ContentLength { get; set; }

        public int TotalBlockCount { get; set; }

        public int CurrentBlockNo { get; set; }


        public K12RequestInfo(string key, byte[] body) : base(key, body)
        {
        }
    }
}
