using System;
using System.Text;

namespace K12SmartLesson.Common.Helpers
{
    /// <summary>
    /// K12 包格式：2字节命令 + 4字节包体长度 + 4字节总块数 + 4字节当前块号(从0开始) + 包体
    /// </summary>
    public static class PackageHelper
    {
        public const int HeaderSize = 14;

        /// <summary>
        /// 把消息打成一个完整的包（总块数1，块号0）
        /// </summary>
        public static byte[] MessageToBytes(this string message, string key)
        {
            return MessageToBytes(Encoding.UTF8.GetBytes(message ?? string.Empty), key, 1, 0);
        }

        /// <summary>
        /// 把一块包体打成包
        /// </summary>
        public static byte[] MessageToBytes(byte[] body, string key, int totalBlockCount, int currentBlockNo)
        {
            var bytes = new byte[HeaderSize + body.Length];
            Encoding.UTF8.GetBytes(key, 0, 2, bytes, 0);
            BitConverter.GetBytes(body.Length).CopyTo(bytes, 2);
            BitConverter.GetBytes(totalBlockCount).CopyTo(bytes, 6);
            BitConverter.GetBytes(currentBlockNo).CopyTo(bytes, 10);
            body.CopyTo(bytes, HeaderSize);
            return bytes;
        }
    }
}
