/*
 * Splits the TCP byte stream into K12RequestInfo messages using a fixed-size header. The header
 * layout is: a two-byte UTF-8 command key, a 32-bit body length at bytes 2–5, the total block
 * count at bytes 6–9 and the current block number at bytes 10–13. All numbers are read with
 * BitConverter in the machine's byte order. SuperSocket's FixedHeaderReceiveFilter reads the
 * header, asks GetBodyLengthFromHeader how many body bytes follow, then hands header and body to
 * ResolveRequestInfo.
 */
using System;
using System.Linq;
using System.Text;
using K12SmartLesson.Common.Helpers;
using SuperSocket.Common;
using SuperSocket.Facility.Protocol;
using SuperSocket.SocketBase.Protocol;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocket
{
    public class K12ReceiveFilter : FixedHeaderReceiveFilter<K12RequestInfo>
    {
        public K12ReceiveFilter(int headerSize) : base(headerSize)
        {
        }

        public K12ReceiveFilter() : base(PackageHelper.HeaderSize)
        {
        }

        /// <summary>
        /// Example: length bytes 10 00 00 00 on a little-endian machine give 16. A negative length
        /// puts the filter into the Error state and returns 0.
        /// </summary>
        protected override int GetBodyLengthFromHeader(byte[] header, int offset, int length)
        {
            var lengthBytes = header.Skip(offset + 2).Take(4).ToArray();

            var bodyLength = BitConverter.ToInt32(lengthBytes, 0);
            if (bodyLength < 0)
            {
                State = FilterState.Error;
                return 0;
            }

            return bodyLength;
        }

        protected override K12RequestInfo ResolveRequestInfo(ArraySegment<byte> header, byte[] bodyBuffer, int offset, int length)
        {
            var key = Encoding.UTF8.GetString(header.Array, header.Offset, 2);

            #region Log
            {
                Console.WriteLine($"收到命令{key}，时间：{DateTime.Now.Second},毫秒：{DateTime.Now.Millisecond}");
            }
            #endregion
            var totalNoByets = new byte[] { header.Array[header.Offset + 6], header.Array[header.Offset + 7], header.Array[header.Offset + 8], header.Array[header.Offset + 9] };
            int totalBlockCount = BitConverter.ToInt32(totalNoByets, 0);

            var currentNoBytes = new byte[] { header.Array[header.Offset + 10], header.Array[header.Offset + 11], header.Array[header.Offset + 12], header.Array[header.Offset + 13] };
            int currentBlockNo = BitConverter.ToInt32(currentNoBytes, 0);

            // Copies the body out of the shared receive buffer into its own array.
            var body = bodyBuffer.CloneRange(offset, length);

            return new K12RequestInfo(key, body)
            {
                TotalBlockCount = totalBlockCount,
                CurrentBlockNo = currentBlockNo,
                ContentLength = GetBodyLengthFromHeader(header.Array, header.Offset, 4),
            };
        }
    }
}
