/*
 * Event payload carrying only a file name, which is null until set.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class DistributeSubjectEventModel
    {
        public DistributeSubjectEventModel()
        {
        }

        public string FileName { get; set; }
    }
}
