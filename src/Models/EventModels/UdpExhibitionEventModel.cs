/*
 * Event payload with a Kid, a Name and an IsStart flag, each given to the constructor and writable
 * later.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class UdpExhibitionEventModel
    {
        public UdpExhibitionEventModel(string kid, string name, bool isStart)
        {
            Kid = kid;
            Name = name;
            IsStart = isStart;
        }
        public string Kid { get; set; }

        public string Name { get; set; }
        public bool IsStart { get; set; }
    }
}
