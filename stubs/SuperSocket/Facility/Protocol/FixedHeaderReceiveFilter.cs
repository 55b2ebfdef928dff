// Replacement for SuperSocket 1.6 (SuperSocket.Facility.Protocol), written for this project from its callers.
// Not the original library: only the members the screen device uses.
using System;
using SuperSocket.SocketBase.Protocol;

namespace SuperSocket.Facility.Protocol
{
    /// <summary>
    /// Receive filter for frames made of a fixed-size header followed by a body whose length the header gives.
    /// Copes with a frame split over several reads (the header too) and with several frames in one read.
    /// </summary>
    public abstract class FixedHeaderReceiveFilter<TRequestInfo> : IReceiveFilter<TRequestInfo>
        where TRequestInfo : class, IRequestInfo
    {
        private readonly int _headerSize;

        // Header of the frame being read: a fresh array per frame, so the request may keep it.
        private byte[] _header;
        private int _headerFilled;

        // Body of the frame being read, once the header is complete (_body stays null while the body comes whole in one read).
        private bool _headerDone;
        private int _bodyLength;
        private byte[] _body;
        private int _bodyFilled;

        protected FixedHeaderReceiveFilter(int headerSize)
        {
            if (headerSize <= 0)
                throw new ArgumentOutOfRangeException(nameof(headerSize));

            _headerSize = headerSize;
            _header = new byte[headerSize];
        }

        /// <summary>
        /// Normal, or Error when the data cannot be parsed (set by a subclass, e.g. in GetBodyLengthFromHeader).
        /// </summary>
        public FilterState State { get; protected set; }

        /// <summary>
        /// Reads the body length from the complete header (header[offset .. offset + length)).
        /// </summary>
        protected abstract int GetBodyLengthFromHeader(byte[] header, int offset, int length);

        /// <summary>
        /// Makes the request of a complete frame. header has Offset 0 and is the frame's own array;
        /// the body is bodyBuffer[offset .. offset + length) and is only valid during the call.
        /// </summary>
        protected abstract TRequestInfo ResolveRequestInfo(ArraySegment<byte> header, byte[] bodyBuffer, int offset, int length);

        public TRequestInfo Filter(byte[] readBuffer, int offset, int length, out int rest)
        {
            rest = 0;
            if (State == FilterState.Error)
                return null;

            var pos = offset;
            var end = offset + length;

            if (!_headerDone)
            {
                var take = Math.Min(_headerSize - _headerFilled, end - pos);
                Buffer.BlockCopy(readBuffer, pos, _header, _headerFilled, take);
                _headerFilled += take;
                pos += take;

                if (_headerFilled < _headerSize)
                    return null;

                var bodyLength = GetBodyLengthFromHeader(_header, 0, _headerSize);
                if (State == FilterState.Error)
                    return null;
                if (bodyLength < 0)
                {
                    State = FilterState.Error;
                    return null;
                }

                _headerDone = true;
                _bodyLength = bodyLength;
                _body = null;
                _bodyFilled = 0;
            }

            var available = end - pos;
            TRequestInfo request;

            if (_body == null && available >= _bodyLength)
            {
                // The whole body is in this read: resolve straight from the read buffer.
                request = ResolveRequestInfo(new ArraySegment<byte>(_header, 0, _headerSize), readBuffer, pos, _bodyLength);
                pos += _bodyLength;
            }
            else
            {
                if (_body == null)
                    _body = new byte[_bodyLength];

                var take = Math.Min(_bodyLength - _bodyFilled, available);
                Buffer.BlockCopy(readBuffer, pos, _body, _bodyFilled, take);
                _bodyFilled += take;
                pos += take;

                if (_bodyFilled < _bodyLength)
                    return null;

                request = ResolveRequestInfo(new ArraySegment<byte>(_header, 0, _headerSize), _body, 0, _bodyLength);
            }

            // Ready for the next frame.
            _header = new byte[_headerSize];
            _headerFilled = 0;
            _headerDone = false;
            _body = null;
            _bodyFilled = 0;
            _bodyLength = 0;

            rest = end - pos;
            return request;
        }
    }
}
