// Replacement for SuperSocket 1.6 (SuperSocket.Common), written for this project from its callers.
// Not the original library: only the members the screen device uses.
using System;

namespace SuperSocket.Common
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Copies length bytes of source, starting at offset, into a new array.
        /// </summary>
        public static byte[] CloneRange(this byte[] source, int offset, int length)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            var target = new byte[length];
            Buffer.BlockCopy(source, offset, target, 0, length);
            return target;
        }
    }
}
