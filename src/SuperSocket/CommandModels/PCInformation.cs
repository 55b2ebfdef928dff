/*
 * Network endpoint description: an IP address with UDP and broadcast port numbers.
 */
namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels
{
    public class PCInformation
    {
        public string IP { set; get; }
        public int UdpPort { set; get; }
        public int BroadcastPort { set; get; }
    }
}
