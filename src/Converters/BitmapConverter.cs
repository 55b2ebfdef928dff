using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace K12SmartLessonForPad.ScreenDevice.Converters
{
    /// <summary>
    /// 图片格式转换
    /// </summary>
    public class BitmapConverter
    {
        /// <summary>
        /// 字节数组转成 BitmapImage，已冻结，可跨线程使用
        /// </summary>
        public static BitmapImage ByteArrayToBitmapImage(byte[] bytes)
        {
            var image = new BitmapImage();
            using (var stream = new MemoryStream(bytes))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// System.Drawing.Bitmap 转成 BitmapSource
        /// </summary>
        public static BitmapSource ConvertToBitmapSource(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return ByteArrayToBitmapImage(stream.ToArray());
            }
        }
    }
}
