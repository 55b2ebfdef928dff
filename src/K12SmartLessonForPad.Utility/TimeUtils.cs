using System;

namespace K12SmartLessonForPad.Utility
{
    public static class TimeUtils
    {
        /// <summary>
        /// unix时间戳（秒）转成本地时间
        /// </summary>
        public static DateTime ConvertUnixToDataTime(this string timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(long.Parse(timestamp)).LocalDateTime;
        }
    }
}
