/*
 * Event payload wrapping received frame bytes; the same array reference is kept, not a copy.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class ExhibitionFrameReceiveEventModel
    {
        public ExhibitionFrameReceiveEventModel(byte[] buffer)
        {
            Image = buffer;
        }

        public byte[] Image { get; private set; }
    }
}
