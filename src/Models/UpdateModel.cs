/*
 * Reply to an update check: code and msg, with the release details in data. UpdateResultInfo lists
 * app_id, the type names, version text and number, the mandatory value, thum and download.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class UpdateModel
    {
        public UpdateResultInfo data { set; get; }

        public int code { set; get; }

        public string msg { set; get; }
    }

    public class UpdateResultInfo
    {
        public int app_id { set; get; }

        public string type_name { set; get; }

        public string sub_type_name { set; get; }

        public string version { set; get; }

        public int number { set; get; }

        public int mandatory { set; get; }

        public string thum { set; get; }

        public string download { set; get; }
    }
}
