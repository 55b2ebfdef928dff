namespace K12SmartLessonForPad.ScreenDevice.DataTemplateSelectors
{
    /// <summary>
    /// 按 Type 选择数据模板的项
    /// </summary>
    public interface ITypeSelector
    {
        int Type { get; }
    }
}
