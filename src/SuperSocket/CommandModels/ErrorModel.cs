/*
 * Error payload whose Msg is the text given to the constructor.
 */
namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels
{
    public class ErrorModel
    {
        public ErrorModel(string errorMsg)
        {
            Msg = errorMsg;
        }

        public string Msg { get; set; }
    }
}
