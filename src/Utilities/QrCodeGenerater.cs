/*
 * Renders the selected network address, port and current group number as a QR code bitmap by
 * building a small JSON text and encoding it with fixed settings.
 */
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using System;
using System.Drawing;
using System.Linq;
using System.Text;

namespace K12SmartLessonForPad.ScreenDevice.Utilities
{
    public class QrCodeGenerater
    {
        public static Bitmap Generate(NetworkInterfaceInfo networkInterfaceInfo)
        {
            string dataString = GetDataString(networkInterfaceInfo);
            var qRCodeEncoder = new ThoughtWorks.QRCode.Codec.QRCodeEncoder();
            qRCodeEncoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.L;
            qRCodeEncoder.QRCodeForegroundColor = Color.Black;
            qRCodeEncoder.QRCodeBackgroundColor = Color.White;
            qRCodeEncoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
            // A fixed version 9 gives a 53-by-53 module symbol whatever the payload length, used
            // with low error correction, byte mode and a scale of 8.
            qRCodeEncoder.QRCodeVersion = 9;
            qRCodeEncoder.QRCodeScale = 8;
            return qRCodeEncoder.Encode(dataString, System.Text.Encoding.UTF8);
        }

        private static string GetDataString(NetworkInterfaceInfo networkInterfaceInfo)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            // Values are inserted with no escaping; Ip and HostName are quoted, Port and
            // GroupNumber written as bare numbers. With Port 8000 and group 3 the tail reads
            // "Port":8000,"GroupNumber":3,"HostName":"第3组","Type":1}.
            sb.Append($"\"Ip\":\"{networkInterfaceInfo.InterNetwork}\",");
            sb.Append($"\"Port\":{networkInterfaceInfo.Port},");
            sb.Append($"\"GroupNumber\":{CacheData.GroupNumber},");
            sb.Append("\"HostName\":\"" + $"第{CacheData.GroupNumber}组" + "\",");
            sb.Append("\"Type\":1");
            sb.Append("}");
            return sb.ToString();
        }
    }
}
