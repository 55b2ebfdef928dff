/*
 * Screenshot tagged with a Kid, with the image held as a string.
 */
namespace K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models
{
    public class ScreenShotModel
    {
        public string Kid { set; get; }

        public string ImageString { set; get; }
    }
}
