/*
 * Activation data for the app: machine code, activation code, school code, product level and an
 * optional expiry date. ExpirationDate is nullable, so it may hold no date at all. Level is a
 * ProductLevel value.
 */
using System;
using System.ComponentModel;

namespace K12SmartLessonForPad.ScreenDevice.Models
{
    /// <summary>
    /// 激活应用的所需Model
    /// </summary>
    public class ActivateModel
    {
        /// <summary>
        /// Each level carries a Description attribute with its display text, which
        /// System.ComponentModel can read back.
        /// </summary>
        public enum ProductLevel
        {
            [Description("不限制")]
            All,
            [Description("Pad版本")]
            Pad,
            [Description("答题器版本")]
            Adapter,
            [Description("移动版本")]
            Basic
        }

        /// <summary>
        /// 设备码
        /// </summary>
        public string MachineCode { set; get; }

        /// <summary>
        /// 激活码
        /// </summary>
        public string ActiveCode { set; get; }

        /// <summary>
        /// 学校码，对应服务端的学校
        /// </summary>
        public string SchoolCode { set; get; }

        /// <summary>
        /// 产品等级，服务器需要给出答案
        /// </summary>
        public ProductLevel Level { get; set; }

        /// <summary>
        /// 授权到期日
        /// </summary>
        public DateTime? ExpirationDate { set; get; }
    }
}
