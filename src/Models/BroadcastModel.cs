using System;

namespace K12SmartLessonForPad.ScreenDevice.Models
{
    /// <summary>
    /// Host announcement for a group broadcast. Type 0 is a general broadcast and 1 is reserved.
    /// </summary>
    public class BroadcastModel
    {
        /// <summary>
        /// 主机IP
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// 主机Port
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// 主机名称
        /// </summary>
        public string HostName { get; set; }
        /// <summary>
        /// 广播组号
        /// </summary>
        public int GroupNumber { get; set; }
        /// <summary>
        /// 广播类型
        /// 0-广播
        /// 1-选定广播(预留)
        /// </summary>
        public int Type { get; set; }
    }
}
