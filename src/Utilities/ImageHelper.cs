/*
 * Renders WPF elements to images and encodes them as JPEG or PNG, saving them to a file, returning
 * them as an in-memory image or as bytes, and also loads image files back. Each canvas method
 * follows the same path: a RenderTargetBitmap sized to the element's RenderSize at 96 DPI in
 * Pbgra32, a single-frame encoder, then the encoded bytes go to a file or to BitmapConverter.
 * CanvasToBytes also decodes that JPEG into a GDI+ Bitmap and re-encodes it through Compress at
 * quality 85. Failures are caught and reported as false or null instead of being thrown, and no
 * state is kept between calls.
 */
using K12SmartLessonForPad.ScreenDevice.Converters;
using K12SmartLessonForPad.WPF.Controls.DrawControls;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace K12SmartLessonForPad.ScreenDevice.Utilities
{
    public class ImageHelper
    {
        /// <summary>
        /// 获取图片编码信息
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            // Scans the installed encoders in order and returns the first whose MimeType equals
            // the argument exactly, or null when none matches.
            var encoders = ImageCodecInfo.GetImageEncoders();
            //获得包含有关内置图像编码解码器的信息的ImageCodecInfo 对象。
            for (int i = 0; i < encoders.Length; i++)
            {
                if (encoders[i].MimeType == mimeType)
                {
                    return encoders[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 压缩图片质量
        /// </summary>
        /// <param name="srcBitmap">传入Bitmap对象</param>
        /// <param name="destStream">压缩后的Stream对象</param>
        /// <param name="level">压缩等级，0到100，0 最差质量，100 最佳 </param>
        public static void Compress(Bitmap srcBitmap, Stream destStream, long level)
        {
            // The JPEG codec is looked up again on every call, and quality is the only encoder
            // parameter passed.
            ImageCodecInfo myImageCodecInfo = GetEncoderInfo("image/jpeg");
            System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
            EncoderParameters myEncoderParameters = new EncoderParameters(1);
            // Because level is typed long, the long-valued constructor is chosen, which matches
            // the single long value that the JPEG quality parameter takes.
            EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, level);
            myEncoderParameters.Param[0] = myEncoderParameter;
            // Writes from the stream's current position and leaves the stream open for the caller.
            srcBitmap.Save(destStream, myImageCodecInfo, myEncoderParameters);
        }

        /// <summary>
        /// 压缩图片质量
        /// </summary>
        /// <param name="srcBitMap">传入Bitmap对象</param>
        /// <param name="destFile">压缩后的图片保存路径</param>
        /// <param name="level">压缩等级，0到100，0 最差质量，100 最佳</param>
        public static void Compress(Bitmap srcBitMap, string destFile, long level)
        {
            // FileMode.Create overwrites any existing file, and the stream is closed only after
            // Compress returns.
            Stream s = new FileStream(destFile, FileMode.Create);
            Compress(srcBitMap, s, level);
            s.Close();
        }

        /// <summary>
        /// 保存画布内容为位图
        /// </summary>
        public static bool CanvasToImage(FrameworkElement drawingCanvas, string fullName)
        {
            try
            {
                var path = Path.GetDirectoryName(fullName);
                // A bare file name has no directory part and is saved in the current directory.
                if (path != string.Empty && !Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // The size is truncated by the int cast, so a width of 300.7 gives 300 pixels. An
                // element that has not been laid out has size zero, and RenderTargetBitmap rejects
                // that size, so the exception lands in the catch below.
                RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)drawingCanvas.RenderSize.Width, (int)drawingCanvas.RenderSize.Height, 96d, 96d, PixelFormats.Pbgra32);
                renderBitmap.Render(drawingCanvas);
                // JPEG keeps no alpha channel, so the transparency in the Pbgra32 render is not
                // kept in the saved file.
                BitmapEncoder jpegEncoder = new JpegBitmapEncoder();
                jpegEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));

                // File.Create replaces an existing file of the same name.
                using (var ff = File.Create(fullName))
                {
                    jpegEncoder.Save(ff);
                }
                return true;
            }
            catch (System.Exception)
            {
                // Any failure while creating the directory, rendering or writing ends up here as
                // false.
                return false;
            }
        }

        /// <summary>
        /// Renders the element and encodes it as JPEG in memory. ToArray copies the written bytes,
        /// so the image built from them does not depend on the stream after the using ends. Returns
        /// null on any failure.
        /// </summary>
        public static BitmapImage CanvasToImage(FrameworkElement drawingCanvas)
        {
            try
            {
                var renderBitmap = new RenderTargetBitmap((int)drawingCanvas.RenderSize.Width, (int)drawingCanvas.RenderSize.Height, 96d, 96d, PixelFormats.Pbgra32);
                renderBitmap.Render(drawingCanvas);

                BitmapEncoder bitmapEncoder = new JpegBitmapEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmapEncoder.Save(stream);
                    return BitmapConverter.ByteArrayToBitmapImage(stream.ToArray());
                }
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same path as the JPEG version but with a PNG encoder, so the alpha channel of the
        /// Pbgra32 render is kept. It takes a DrawingCanvas rather than any FrameworkElement.
        /// </summary>
        public static BitmapImage CanvasToPngImage(DrawingCanvas drawingCanvas)
        {
            try
            {
                RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)drawingCanvas.RenderSize.Width, (int)drawingCanvas.RenderSize.Height, 96d, 96d, PixelFormats.Pbgra32);
                renderBitmap.Render(drawingCanvas);

                BitmapEncoder bitmapEncoder = new PngBitmapEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmapEncoder.Save(stream);
                    return BitmapConverter.ByteArrayToBitmapImage(stream.ToArray());
                }
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Encodes twice: first as JPEG at the encoder's default quality, then that JPEG is decoded
        /// into a GDI+ Bitmap and encoded again through Compress at quality 85. Returns the final
        /// bytes, or null on any failure.
        /// </summary>
        public static byte[] CanvasToBytes(FrameworkElement drawingCanvas)
        {
            try
            {
                RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)drawingCanvas.RenderSize.Width, (int)drawingCanvas.RenderSize.Height, 96d, 96d, PixelFormats.Pbgra32);
                renderBitmap.Render(drawingCanvas);

                BitmapEncoder bitmapEncoder = new JpegBitmapEncoder();
                bitmapEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmapEncoder.Save(stream);
                    // Save leaves the position at the end, and the Bitmap constructor reads from
                    // the current position, so without this rewind it would find no image data.
                    stream.Seek(0, SeekOrigin.Begin);
                    using (MemoryStream outStream = new MemoryStream())
                    {
                        // A GDI+ Bitmap reads from its source stream while in use, so it runs
                        // inside the using that keeps the stream open, and is released after it.
                        using (var bitmap = new Bitmap(stream))
                            Compress(bitmap, outStream, 85);
                        return outStream.ToArray();
                    }
                }
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// The whole file is read into memory before decoding, so the file is not held open
        /// afterwards. Returns null when the file does not exist or when reading or decoding
        /// throws.
        /// </summary>
        public static BitmapSource GetBitmap(string fileName)
        {
            try
            {
                //加载图片信息
                if (File.Exists(fileName))
                {
                    return BitmapConverter.ByteArrayToBitmapImage(File.ReadAllBytes(fileName));
                }
            }
            catch (System.Exception ex)
            { 
            }
            return null;
        }
    }
}
