namespace K12SmartLessonForPad.ScreenDevice.Models
{
    /// <summary>
    /// 激活成功后，序列化的本地文件信息
    /// </summary>
    public class SchoolNameRecord
    {
        /// <summary>
        /// 激活学校名称
        /// </summary>
        public string SchoolName { set; get; }
    }
}
