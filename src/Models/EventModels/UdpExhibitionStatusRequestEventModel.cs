/*
 * Event payload carrying only a Kid, set through the constructor.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class UdpExhibitionStatusRequestEventModel
    {
        public UdpExhibitionStatusRequestEventModel(string kid)
        {
            Kid = kid;
        }
        public string Kid { get; set; }
    }
}
