/*
 * Event payload pairing screenshot bytes with the Kid and Name they belong to, all three taken
 * from the constructor.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class PadScreenShotRefreshEventModel
    {
        public PadScreenShotRefreshEventModel(string kid, string name, byte[] image)
        {
            Kid = kid;
            Name = name;
            Image = image;
        }
        public string Kid { get; set; }

        public string Name { get; set; }

        public byte[] Image { get; set; }
    }
}
