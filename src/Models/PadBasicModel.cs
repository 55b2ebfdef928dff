/*
 * Message envelope: cmd is -100 after the parameterless constructor, and the generic form adds a
 * data payload that its constructor sets along with cmd.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class PadBasicModel
    {
        public PadBasicModel()
        {
            cmd = -100;
        }
        public int cmd { get; set; }
    }

    public class PadBasicModel<T> : PadBasicModel where T : class
    {
        public PadBasicModel(int cmd, T data) : base()
        {
            this.cmd = cmd;
            this.data = data;
        }

        public T data { get; set; }

    }
}
