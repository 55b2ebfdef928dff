namespace K12SmartLessonForPad.ScreenDevice.Models.DrawModel
{
    /// <summary>
    /// SessionCanvasRecord 的类型
    /// </summary>
    public enum SessionCanvasRecordType
    {
        Subject = 0,
        PadScreen = 1,
    }
}
