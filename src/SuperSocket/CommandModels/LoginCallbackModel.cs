/*
 * Login reply that describes the teacher machine, with every field filled in the constructor. The
 * UDP port comes from GlobalConfigConstant.ExhibitionPort and the IP from CacheData's current
 * network.
 */
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using System.Windows;


namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels
{
    public class LoginCallbackModel
    {  
        public LoginCallbackModel()
        {
            UDPPort = GlobalConfigConstant.ExhibitionPort;
            // WorkArea is the desktop area minus taskbars, in WPF device-independent units. The
            // cast drops any fraction, so 1919.5 becomes 1919.
            ScreenWidth = (int)SystemParameters.WorkArea.Width;
            ScreenHeight = (int)SystemParameters.WorkArea.Height;
            // Fixed at 192×108, a 16:9 size that does not depend on the real screen size.
            ScreenShotWidth = 192;
            ScreenShotHeight = 108;
            IP = CacheData.CurrentNetwork.InterNetwork;
        }

        /// <summary>
        /// 老师的IP，主要用于UDP的接受地址
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// Udp通讯端口
        /// </summary>
        public int UDPPort { get; set; }

        /// <summary>
        /// 老师的屏幕宽度
        /// </summary>
        public int ScreenWidth { set; get; }

        /// <summary>
        /// 老师的屏幕高度
        /// </summary>
        public int ScreenHeight { set; get; }

        /// <summary>
        /// 截图宽度
        /// </summary>
        public int ScreenShotWidth { get; set; }

        /// <summary>
        /// 截图高度
        /// </summary>
        public int ScreenShotHeight { get; set; }
    }
}
