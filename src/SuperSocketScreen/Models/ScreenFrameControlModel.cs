/*
 * Start or stop switch for screen frames, paired with a port number.
 */
namespace K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models
{
  public  class ScreenFrameControlModel
    {
        public bool IsStart { set; get; }

        public int Port { set; get; }
    }
}
