/*
 * Marker event with no fields; raising it is the whole message.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar
{
    public class AdditionMinEventModel
    {
        public AdditionMinEventModel()
        {

        }
    }
}
