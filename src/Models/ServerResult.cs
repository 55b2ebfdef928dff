namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class ServerResult
    {
        /// <summary>
        /// 服务端验证没有发生错误
        /// </summary>
        public const ServerVerifyResult.ErrorType SUCCESS = ServerVerifyResult.ErrorType.None;
    }
}
