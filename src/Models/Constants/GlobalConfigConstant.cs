/*
 * Settings read from the application's appSettings when the class is initialized, each falling
 * back to a built-in default when its key is missing.
 */
using System.Configuration;

namespace K12SmartLessonForPad.ScreenDevice.Models.Constants
{
    public class GlobalConfigConstant
    {
        /// <summary>
        /// UDP监听广播的本地端口
        /// </summary>
        public static int UDPBroadcastListenerPort { get; set; } = int.Parse(ConfigurationManager.AppSettings["UDP-BroadcastListener-Port"] ?? "8090");
        
        /// <summary>
        /// UDP发送广播的本地端口
        /// </summary>
        public static int UDPBroadcastSendPort { get; set; } = int.Parse(ConfigurationManager.AppSettings["UDP-BroadcastSend-Port"] ?? "8082");

        /// <summary>
        /// 投屏端口
        /// </summary>
        public static int ExhibitionPort { get; set; } = int.Parse(ConfigurationManager.AppSettings["UDP-Exhibition-Port"] ?? "8091");

        /// <summary>
        /// 平台激活绑定地址
        /// </summary>
        public static string SoftwareBindUrl { get; set; } = ConfigurationManager.AppSettings["Platform-BindUrl"] ?? "http://api.classroom.example/v1/group/binding";
    }
}
