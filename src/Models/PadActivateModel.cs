/*
 * Holds a Unix timestamp. ExpiredTime turns it into a DateTime on every read by passing its
 * decimal string to ConvertUnixToDataTime.
 */
using K12SmartLessonForPad.Utility;
using System;

namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class PadActivateModel
    {
        /// <summary>
        /// 时间戳，unix时间戳
        /// </summary>
        public long Timestamp { set; get; }

        /// <summary>
        /// 实际时间
        /// </summary>
        public DateTime ExpiredTime
        {
            get
            {
                return Timestamp.ToString().ConvertUnixToDataTime();
            }
        }

    }
}
