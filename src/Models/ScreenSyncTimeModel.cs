/*
 * Playback sync point split into whole minutes and seconds, alongside a play-state string.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class ScreenSyncTimeModel
    {
        public int minute { set; get; }

        /// <summary>
        /// 0暂停，1播放
        /// </summary>
        public string status { set; get; }

        public int second { set; get; }
    }
}
