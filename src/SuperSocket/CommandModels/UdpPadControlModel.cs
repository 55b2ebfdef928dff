/*
 * Start or stop flag for a pad identified by Kid and Name.
 */
namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels
{
    public class UdpPadControlModel
    {
        public string Kid { get; set; }

        public string Name { get; set; }

        public bool IsStart { get; set; }
    }
}
