/*
 * Event payload with no data; publishing an instance alone signals that a session disconnected.
 */
using K12SmartLessonForPad.ScreenDevice.Models;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models.SessionModels
{
    public class SessionDisconnectedEventModel
    {
        public SessionDisconnectedEventModel()
        {

        }
    }
}
