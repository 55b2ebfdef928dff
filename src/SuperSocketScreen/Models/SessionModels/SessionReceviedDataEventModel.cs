/*
 * Event payload carrying a received command name in Cmd and its JSON text in Json, both supplied
 * through the constructor.
 */
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models.SessionModels
{
    public class SessionReceviedDataEventModel
    {
        public SessionReceviedDataEventModel(string cmd, string json)
        {
            Cmd = cmd;
            Json = json;
        }

        public string Cmd { set; get; }

        public string Json { set; get; }
    }
}
