using System;
using System.Runtime.InteropServices;
using System.Text;

namespace K12SmartLessonForPad.ScreenDevice.Utilities.Vlc
{
    /// <summary>
    /// libvlc 的 P/Invoke 封装（libvlc.dll 需与程序放在一起）
    /// </summary>
    public class VLCMediaPlayerClass
    {
        private const string LibVlc = "libvlc";

        private static IntPtr _currentPlayer = IntPtr.Zero;

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libvlc_new(int argc, IntPtr argv);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_release(IntPtr instance);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libvlc_media_new_path(IntPtr instance, byte[] path);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libvlc_media_new_location(IntPtr instance, byte[] url);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_release(IntPtr media);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr libvlc_media_player_new(IntPtr instance);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_release(IntPtr player);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_set_hwnd(IntPtr player, IntPtr hwnd);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_set_media(IntPtr player, IntPtr media);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern int libvlc_media_player_play(IntPtr player);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_set_pause(IntPtr player, int doPause);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_stop(IntPtr player);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern long libvlc_media_player_get_length(IntPtr player);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern void libvlc_media_player_set_time(IntPtr player, long time);

        [DllImport(LibVlc, CallingConvention = CallingConvention.Cdecl)]
        private static extern int libvlc_audio_set_volume(IntPtr player, int volume);

        private static byte[] ToUtf8(string text)
        {
            return Encoding.UTF8.GetBytes(text + "\0");
        }

        public static IntPtr Create_Media_Instance()
        {
            return libvlc_new(0, IntPtr.Zero);
        }

        public static void Release_Media_Instance(IntPtr instance)
        {
            if (instance != IntPtr.Zero)
            {
                libvlc_release(instance);
            }
        }

        public static IntPtr Create_MediaPlayer(IntPtr instance, IntPtr hwnd)
        {
            var player = libvlc_media_player_new(instance);
            libvlc_media_player_set_hwnd(player, hwnd);
            return player;
        }

        public static void Release_MediaPlayer(IntPtr player)
        {
            if (player != IntPtr.Zero)
            {
                libvlc_media_player_release(player);
            }
            if (player == _currentPlayer)
            {
                _currentPlayer = IntPtr.Zero;
            }
        }

        public static bool Local_Media_Play(IntPtr instance, IntPtr player, string path)
        {
            return instance != IntPtr.Zero && Play(player, libvlc_media_new_path(instance, ToUtf8(path)));
        }

        public static bool NetWork_Media_Play(IntPtr instance, IntPtr player, string url)
        {
            return instance != IntPtr.Zero && Play(player, libvlc_media_new_location(instance, ToUtf8(url)));
        }

        private static bool Play(IntPtr player, IntPtr media)
        {
            if (player == IntPtr.Zero || media == IntPtr.Zero)
            {
                return false;
            }
            libvlc_media_player_set_media(player, media);
            libvlc_media_release(media);
            _currentPlayer = player;
            return libvlc_media_player_play(player) == 0;
        }

        public static void MediaPlayer_Pause(IntPtr player)
        {
            if (player == IntPtr.Zero) return;
            libvlc_media_player_set_pause(player, 1);
        }

        public static void MediaPlayer_Restore(IntPtr player)
        {
            if (player == IntPtr.Zero) return;
            libvlc_media_player_set_pause(player, 0);
        }

        public static bool MediaPlayer_Stop(IntPtr player)
        {
            if (player == IntPtr.Zero)
            {
                return false;
            }
            libvlc_media_player_stop(player);
            return true;
        }

        /// <summary>
        /// 当前播放媒体的时长（秒）
        /// </summary>
        public static double Duration()
        {
            return _currentPlayer == IntPtr.Zero ? 0 : libvlc_media_player_get_length(_currentPlayer) / 1000.0;
        }

        public static void MediaPlayer_Volume(IntPtr player, int volume)
        {
            if (player == IntPtr.Zero) return;
            libvlc_audio_set_volume(player, volume);
        }

        /// <summary>
        /// 跳到指定位置（毫秒）
        /// </summary>
        public static void MediaPlayer_Locate(IntPtr player, long location)
        {
            if (player == IntPtr.Zero) return;
            libvlc_media_player_set_time(player, location);
        }
    }
}
