/*
 * Window that plays a local file or a network stream through a VLC wrapper, handing it this
 * window's native handle. On load it creates a VLC instance and a player bound to that handle, and
 * every playback, volume and seek method reuses those two pointers. Wrapper exceptions are
 * swallowed; the play methods return the reported duration and set half volume on success, and
 * Stop releases both pointers.
 */
using K12SmartLessonForPad.ScreenDevice.Utilities.Vlc;
using System;
using System.Windows;

namespace K12SmartLessonForPad.ScreenDevice.Views.SingleView
{
    /// <summary>
    /// Interaction logic for MediaPlayView.xaml
    /// </summary>
    public partial class MediaPlayView : Window
    {
        /// <summary>
        /// Both stay zero until Loaded has run, so playback methods called earlier pass zero
        /// pointers to the wrapper.
        /// </summary>
        private IntPtr libvlc_instance = IntPtr.Zero;       //实例指针
        private IntPtr libvlc_media_player = IntPtr.Zero;   //媒体播放器指针
        public MediaPlayView()
        {
            InitializeComponent();
            Loaded += MediaPlayView_Loaded;
        }

        private void MediaPlayView_Loaded(object sender, RoutedEventArgs e)
        {
            // The presentation source of content is the HwndSource hosting this window, so hWnd is
            // the whole window's native handle, not one for the element alone.
            var hWnd = (PresentationSource.FromVisual(content) as System.Windows.Interop.HwndSource).Handle;
            //创建实例和播放器
            this.libvlc_instance = VLCMediaPlayerClass.Create_Media_Instance();
            this.libvlc_media_player = VLCMediaPlayerClass.Create_MediaPlayer(this.libvlc_instance, hWnd);
        }

        /// <summary>
        /// 播放本地视频
        /// </summary>
        /// <param name="path">本地视频地址</param>
        /// <returns></returns>
        public double PlayLocalMedia(string path)
        {
            try
            {
                bool played = VLCMediaPlayerClass.Local_Media_Play(this.libvlc_instance, this.libvlc_media_player, path);
                // The duration is read right after the play call and before the volume change,
                // whether or not play reported success, and it is returned either way.
                var length = VLCMediaPlayerClass.Duration();
                if (played == true)
                {
                    VLCMediaPlayerClass.MediaPlayer_Volume(this.libvlc_media_player, 50);//50%
                }
                return length;
            }
            catch (Exception ex)
            {
            }
            // Any exception is reported as a length of -1, which no duration takes.
            return -1;
        }

        /// <summary>
        /// 播放网路视频
        /// </summary>
        /// <param name="url">视频地址</param>
        /// <returns></returns>
        public double PlayNetworkMedia(string url)
        {
            try
            {
                bool played = VLCMediaPlayerClass.NetWork_Media_Play(this.libvlc_instance, this.libvlc_media_player, url);
                var length = VLCMediaPlayerClass.Duration();
                if (played == true)
                {
                    VLCMediaPlayerClass.MediaPlayer_Volume(this.libvlc_media_player, 50);//50%
                }
                return length;
            }
            catch (Exception ex)
            {
            }
            // Same -1 result as PlayLocalMedia when any wrapper call throws.
            return -1;
        }


        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // If the stop call throws or returns false, both pointers are kept unreleased; this
            // class creates them only in the Loaded handler.
            try
            {
                //1、停止播放
                bool stopped = VLCMediaPlayerClass.MediaPlayer_Stop(this.libvlc_media_player);
                // Pointers are released only when stop succeeds, then reset to zero, so later calls
                // pass zero pointers, which the player calls ignore.
                if (stopped == true)
                {
                    //2、释放所有资源
                    VLCMediaPlayerClass.Release_MediaPlayer(this.libvlc_media_player);
                    // The player is released before the instance it was created from.
                    VLCMediaPlayerClass.Release_Media_Instance(this.libvlc_instance);
                    this.libvlc_media_player = IntPtr.Zero;
                    this.libvlc_instance = IntPtr.Zero;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            try
            {
                // Pause and Restore swallow errors, so callers get no signal when the call fails.
                VLCMediaPlayerClass.MediaPlayer_Pause(this.libvlc_media_player);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 继续播放
        /// </summary>
        public void Restore()
        {
            try
            {
                VLCMediaPlayerClass.MediaPlayer_Restore(this.libvlc_media_player);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 设置音量
        /// </summary>
        /// <param name="volume">值是0-100</param>
        /// <returns>false when setting the volume throws</returns>
        public bool SetVolume(int volume)
        {
            try
            {
                // The volume is passed on unchecked; true only means nothing threw, not that the
                // player accepted the value.
                VLCMediaPlayerClass.MediaPlayer_Volume(this.libvlc_media_player, volume);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 设置播放位置
        /// </summary>
        /// <param name="location"></param>
        public void SetLocation(long location)
        {
            try
            {
                // The location is forwarded as given, in whatever unit MediaPlayer_Locate expects,
                // and failures are silently ignored.
                VLCMediaPlayerClass.MediaPlayer_Locate(this.libvlc_media_player, location);
            }
            catch (Exception ex)
            {

            }
        }
    }
}
