/*
 * Copies the primary screen's current image into a Bitmap through GDI calls: it takes the desktop
 * window's device context, draws it into an off-screen bitmap of the same size, and wraps that
 * bitmap as a managed image. The GDI handles are released in reverse order of creation, and any
 * exception yields null.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace K12SmartLessonForPad.ScreenDevice.Utilities
{
    public class ScreenCaptureHelper
    {
        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSource, int xSrc, int ySrc, CopyPixelOperation rop);


        [DllImport("user32.dll")]
        private static extern bool ReleaseDC(IntPtr hWnd, IntPtr hDc);

        [DllImport("gdi32.dll")]
        private static extern IntPtr DeleteDC(IntPtr hDc);

        [DllImport("gdi32.dll")]
        private static extern IntPtr DeleteObject(IntPtr hDc);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr ptr);

        public static Bitmap Capture()
        {
            try
            {
                // Only the primary screen's size is used as the capture size.
                Size s = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
                IntPtr hwnd = GetDesktopWindow();
                //创建DC
                IntPtr hdc = GetWindowDC(hwnd);
                //创建兼容DC
                IntPtr dc = CreateCompatibleDC(hdc);
                //创建BMP
                IntPtr bmp = CreateCompatibleBitmap(hdc, s.Width, s.Height);
                //选择BMP
                IntPtr oldbmp = SelectObject(dc, bmp);
                //把屏幕当前画面绘制在BMP上面
                BitBlt(dc, 0, 0, s.Width, s.Height, hdc, 0, 0, CopyPixelOperation.SourceCopy | CopyPixelOperation.CaptureBlt);
                //获取截取的图片
                Bitmap result = Image.FromHbitmap(bmp);
                //选择屏幕
                SelectObject(dc, oldbmp);
                //删除BMP
                DeleteObject(bmp);
                //删除DC
                DeleteDC(dc);
                //释放资源
                ReleaseDC(hwnd, hdc);
                return result;
            }catch(Exception ex)
            {
                return null;
            }
        }
    }
}
