/*
 * Event payload naming a single Kid, which is null until set.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar
{
    public class DrawClearKidEventModel
    {
        public string Kid { get; set; }

        public DrawClearKidEventModel() { }
    }
}
