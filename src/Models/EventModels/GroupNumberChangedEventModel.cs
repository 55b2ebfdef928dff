/*
 * Event payload carrying a group number, set by the constructor and writable afterward.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class GroupNumberChangedEventModel
    {
        public GroupNumberChangedEventModel(int number)
        {
            Number = number;
        }

        public int Number { get; set; }
    }
}
