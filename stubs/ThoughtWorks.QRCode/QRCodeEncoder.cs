// Replacement for ThoughtWorks.QRCode's QRCodeEncoder, written for this project.
// It hands the encoding on to QRCoder (QRCodeGenerator) and draws the resulting module matrix into a Bitmap
// itself. Only the members this project's code uses are present.
using System;
using System.Drawing;
using System.Text;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    /// <summary>
    /// Encodes text as a QR code image.
    /// </summary>
    public class QRCodeEncoder
    {
        public enum ERROR_CORRECTION
        {
            L,
            M,
            Q,
            H,
        }

        public enum ENCODE_MODE
        {
            ALPHA_NUMERIC,
            NUMERIC,
            BYTE,
        }

        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;

        /// <summary>
        /// Colour of the dark modules.
        /// </summary>
        public Color QRCodeForegroundColor { get; set; } = Color.Black;

        /// <summary>
        /// Colour of the light modules and the quiet zone.
        /// </summary>
        public Color QRCodeBackgroundColor { get; set; } = Color.White;

        /// <summary>
        /// Only BYTE changes anything: with a UTF-8 encoding the text is then always written as UTF-8 bytes.
        /// Otherwise QRCoder picks the mode from the text.
        /// </summary>
        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;

        /// <summary>
        /// Symbol version 1..40; 0 lets QRCoder pick the smallest that fits. The text must fit the version asked for.
        /// </summary>
        public int QRCodeVersion { get; set; }

        /// <summary>
        /// Pixels per module.
        /// </summary>
        public int QRCodeScale { get; set; } = 4;

        /// <summary>
        /// Encodes the text. The image includes QRCoder's quiet zone of four modules on each side.
        /// </summary>
        public Bitmap Encode(string content, Encoding encoding)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }
            if (QRCodeScale < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(QRCodeScale));
            }

            // UTF-8 bytes without an ECI header, as a plain byte-mode encoder writes them; scanners read them as UTF-8.
            bool forceUtf8 = QRCodeEncodeMode == ENCODE_MODE.BYTE && encoding is UTF8Encoding;
            int requestedVersion = QRCodeVersion > 0 ? QRCodeVersion : -1;

            QRCodeData data;
            using (var generator = new QRCodeGenerator())
            {
                data = generator.CreateQrCode(content, ToEccLevel(QRCodeErrorCorrect), forceUtf8, false,
                    QRCodeGenerator.EciMode.Default, requestedVersion);
            }

            using (data)
            {
                var matrix = data.ModuleMatrix;
                int modules = matrix.Count;
                int scale = QRCodeScale;
                var bitmap = new Bitmap(modules * scale, modules * scale);
                using (var graphics = Graphics.FromImage(bitmap))
                using (var dark = new SolidBrush(QRCodeForegroundColor))
                {
                    graphics.Clear(QRCodeBackgroundColor);
                    for (int y = 0; y < modules; y++)
                    {
                        var row = matrix[y];
                        for (int x = 0; x < modules; x++)
                        {
                            if (row[x])
                            {
                                graphics.FillRectangle(dark, x * scale, y * scale, scale, scale);
                            }
                        }
                    }
                }
                return bitmap;
            }
        }

        private static QRCodeGenerator.ECCLevel ToEccLevel(ERROR_CORRECTION level)
        {
            switch (level)
            {
                case ERROR_CORRECTION.L:
                    return QRCodeGenerator.ECCLevel.L;
                case ERROR_CORRECTION.Q:
                    return QRCodeGenerator.ECCLevel.Q;
                case ERROR_CORRECTION.H:
                    return QRCodeGenerator.ECCLevel.H;
                default:
                    return QRCodeGenerator.ECCLevel.M;
            }
        }
    }
}
