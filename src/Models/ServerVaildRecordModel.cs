namespace K12SmartLessonForPad.ScreenDevice.Models
{
    /// <summary>
    /// 验证服务端返回给客户端的描述类
    /// </summary>
    public class ServerVaildRecordModel
    {
        /// <summary>
        /// 是否验证通过
        /// </summary>
        public bool IsVaild { set; get; }

        /// <summary>
        /// 错误信息，如果验证通过此项一般为空
        /// </summary>
        public string ErrorMsg { set; get; }
    }
}
