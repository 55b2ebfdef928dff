using System;

namespace K12SmartLessonForPad.Utility.Protocols.Udp
{
    /// <summary>
    /// 分组广播的UDP包监听，按块号重组一帧
    /// </summary>
    public class UdpGroupPackageListener
    {
        public event Action<byte[]> OnDataReceviced;

        public void Start(string localIP)
        {
        }

        public void Close()
        {
        }
    }
}
