/*
 * Event payload with no data; its instance alone signals a connected session.
 */
namespace K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models.SessionModels
{
    public class SessionConnectedEventModel
    {
        public SessionConnectedEventModel()
        {
        }
    }
}
