/*
 * Marker event with no fields, signalling a change by its type alone.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class NetworkChangedEventModel
    {
        public NetworkChangedEventModel() { }
    }
}
