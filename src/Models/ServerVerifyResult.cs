/*
 * Outcome of a verification: a pass flag, an error message and a Type that tells what kind of
 * failure it was.
 */
using System;

namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class ServerVerifyResult
    {
        /// <summary>
        /// Type is None, Local or Network. The constructor sets Type, IsVaild and ErrorMsg
        /// together.
        /// </summary>
        public enum ErrorType
        {
            None,
            Local,
            Network,
        }

        public ServerVerifyResult(ErrorType type, bool isVaild, string errorMsg)
        {
            Type = type;
            IsVaild = isVaild;
            ErrorMsg = errorMsg;
        }

        public ErrorType Type { set; get; }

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
