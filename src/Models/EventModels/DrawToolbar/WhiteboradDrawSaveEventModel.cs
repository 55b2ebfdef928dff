/*
 * Marker event with no fields, meaningful only by its type.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar
{
    public class WhiteboradDrawSaveEventModel
    {
        public WhiteboradDrawSaveEventModel() { }
    }
}
