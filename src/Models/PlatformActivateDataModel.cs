namespace K12SmartLessonForPad.ScreenDevice.Models
{
    /// <summary>
    /// Decrypted activation data. ExpiredDate is kept as text, and Mode uses the 0–2 codes listed
    /// below.
    /// </summary>
    public class PlatformActivateDataModel
    {
        public string SchoolCode { set; get; }

        /// <summary>
        /// 使用模式
        /// 0 = 听课（学生端）
        /// 1 = 教学管理（教师端）
        /// 2 = 听课和教学管理
        /// </summary>
        public int Mode { set; get; }

        /// <summary>
        /// 到期日期
        /// </summary>
        public string ExpiredDate { set; get; }
    }
}
