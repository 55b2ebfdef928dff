/*
 * Event payload holding a group number, given to the constructor and writable later.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class GroupNumberEventModel
    {
        public GroupNumberEventModel(int number)
        {
            Number = number;
        }

        public int Number { get; set; }
    }
}
