/*
 * Compresses and decompresses whole byte arrays in the gzip format entirely in memory, with each
 * method building its own streams for one call. Both methods turn any exception into a null
 * result, so callers must check for null rather than catch.
 */
using ICSharpCode.SharpZipLib.GZip;
using System;
using System.IO;

namespace K12SmartLessonForPad.ScreenDevice.Utilities
{
    public class GZipHelper
    {
        /// <summary>
        /// 压缩字节数组
        /// </summary>
        /// <param name="inBytes"></param>
        /// <returns></returns>
        public static byte[] CompressByte(byte[] inBytes)
        {
            // A null inBytes throws at inBytes.Length and lands in the catch, so null input yields
            // null.
            try
            { 
                MemoryStream str = new MemoryStream();
                Stream objSt = new GZipOutputStream(str);
                objSt.Write(inBytes, 0, inBytes.Length);
                // Closing the gzip stream before ToArray writes the remaining compressed data and
                // the trailer; reading earlier would give incomplete output. ToArray still works
                // after the MemoryStream has been closed.
                objSt.Close();
                byte[] byteA = str.ToArray();
                str.Close();
                // 得到压缩后的字节数组
                return byteA;
            }
            catch(Exception ex)
            {
                return null;
            }
        }



        /// <summary>
        /// 解压缩字节数组
        /// </summary>
        /// <param name="inBytes"></param>
        public static byte[] DecompressByte(byte[] inBytes)
        {
            try
            {
                if (inBytes == null)
                {
                    return null;
                }
                //解压缩缓冲区
                byte[] resultBytes = new byte[2048];
                MemoryStream tempStream = new MemoryStream(inBytes);
                Stream objSt = new GZipInputStream(tempStream);
                MemoryStream str = new MemoryStream();
                // Copies the decompressed data in chunks of up to 2048 bytes until Read returns
                // zero at the end of the gzip data; corrupt input throws and ends in the catch,
                // giving null.
                while (true)
                {
                    int iBytesRead = objSt.Read(resultBytes, 0, resultBytes.Length);
                    if (iBytesRead <= 0)
                    {
                        break;
                    }
                    str.Write(resultBytes, 0, iBytesRead);
                }
                // 得到解压缩后的字节数组
                byte[] resByte = str.ToArray();
                objSt.Close();
                tempStream.Close();
                str.Close();
                return resByte;
            }
            catch
            {
                return null;
            }
        }
    }
}
