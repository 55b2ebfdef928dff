/*
 * Name and Kid values carried by a login command.
 */
namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels
{
    public class LoginModel
    {
        public string Name { set; get; }

        public string Kid { set; get; }

    }
}
