/*
 * Event payload whose IsStart flag is false unless set.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class GroupBroadcastEventModel
    {
        public bool IsStart { get; set; }
    }
}
