using System;
using System.Security.Cryptography;
using System.Text;

namespace K12SmartLessonForPad.Utility.Tools
{
    /// <summary>
    /// 本地记录文件的AES加解密，结果为Base64
    /// </summary>
    public class AESHelper
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("K12SmartLesson.ScreenDevice.Rec!");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("K12SmartLessonIV");

        public static string EncryptAes(string text)
        {
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(Key, IV))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string DecryptAes(string text)
        {
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(Key, IV))
            {
                var bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }
}
