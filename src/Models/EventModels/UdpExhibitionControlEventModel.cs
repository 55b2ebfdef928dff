/*
 * Event payload pairing a Kid and Name with an IsStart flag, all taken from the constructor and
 * writable afterward.
 */
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;

namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class UdpExhibitionControlEventModel
    {
        public UdpExhibitionControlEventModel(string kid, string name, bool isStart)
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
