using System;
using System.Security.Cryptography;
using System.Text;

namespace K12SmartLessonForPad.Utility.Tools
{
    public class RASHelper
    {
        /// <summary>
        /// 用XML格式的公钥做RSA加密，结果为Base64
        /// </summary>
        public static string RASEncryption(string text, string publicKeyXml)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKeyXml);
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), false));
            }
        }
    }
}
