namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    /// <summary>
    /// Carries no data, so the event type itself is the message.
    /// </summary>
    public class ShowShellViewEventModel
    {
        public ShowShellViewEventModel() { }
    }
}
