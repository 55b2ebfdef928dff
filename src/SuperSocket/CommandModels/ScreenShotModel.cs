/*
 * Holds one screenshot as raw image bytes in Image.
 */
namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels
{
    public class ScreenShotModel
    {
        public byte[] Image { set; get; }
    }
}
