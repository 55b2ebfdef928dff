/*
 * Command identifiers: one string main command code and integer sub-command codes for heartbeat,
 * login, pad control, exhibition status, exhibition confirm, disconnect and error.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.Constants
{
    //命令名称
    public class CommandNames
    {

        public const string MainCommand = "81";

        public const int HeartBeat = 0;
        public const int Login = 1;
        public const int UdpPadControl = 2;

        /// <summary>
        /// 向PAD（或WEB端）请求屏幕状态
        /// </summary>
        public const int UdpRequestExhibitionStatus = 3;

        /// <summary>
        /// 设置开始/停止投屏
        /// </summary>
        public const int UdpExhibitionComfirm = 4;

        /// <summary>
        /// Disconnect and Error stand apart from the consecutive codes 0 to 4.
        /// </summary>
        public const int Disconnect = 90;
        public const int Error = 99;
    }
}
