/*
 * A single IsStart flag to start or stop screenshots.
 */
namespace K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models
{
   public class ScreenShotControlModel
    {
        public bool IsStart { set; get; }
    }
}
