/*
 * Screen command codes: two-character string codes for top-level commands and integer sub-commands
 * for the multi-screen channel.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.Constants
{
    //命令名称
    public class ScreenCommandNames
    {
        public const string Login = "01";
        public const string MultiScreen = "ab";
    }

    /// <summary>
    /// Multi-screen sub-commands are numbered consecutively from 0 to 7.
    /// </summary>
    public class SubScreenMultiCommandNames
    {
        public const int HeartBeat = 0;
        public const int SendScreenShotControl = 1;
        public const int SendScreenShot = 2;
        public const int SendScreenFrame = 3;
        public const int DistributeSubject = 4;
        public const int GroupBroadcast = 5;
        public const int ScrennAppClosed = 6;
        /// <summary>
        /// 老师iPad下发时间同步
        /// </summary>
        public const int SyncTime = 7;
    }
}
