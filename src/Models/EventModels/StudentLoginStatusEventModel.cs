/*
 * Event payload reporting a login state as a flag together with a Kid and Name, all set by the
 * constructor.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class StudentLoginStatusEventModel
    {
        public StudentLoginStatusEventModel(bool isLogin, string kid, string name)
        {
            IsLogin = isLogin;
            Kid = kid;
            Name = name;
        }

        public bool IsLogin { get; set; }

        public string Kid { get; set; }

        public string Name { get; set; }
    }
}
