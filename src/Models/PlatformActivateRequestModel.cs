/*
 * Request body for platform activation, carrying activation, machine and school codes together
 * with Code and Secret.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class PlatformActivateRequestModel
    {
        public string ActiveCode { set; get; }

        public string MachineCode { set; get; }

        public string SchoolCode { set; get; }

        public string Code { set; get; }

        public string Secret { set; get; }
    }
}
