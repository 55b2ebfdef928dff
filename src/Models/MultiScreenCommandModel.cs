/*
 * Carries one command's payload as a raw JSON string.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class MultiScreenCommandModel
    {
        public string Json { set; get; }
    }
}
