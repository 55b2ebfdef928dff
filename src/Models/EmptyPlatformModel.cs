namespace K12SmartLessonForPad.ScreenDevice.Models
{
    /// <summary>
    /// 当收到空data的时候用此Model作为Type
    /// </summary>
    public class EmptyPlatformModel
    {
    }
}
