/*
 * Generic reply envelope: a status code, a msg text and a data payload typed as T.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models
{
    public class BasePlatformModel<T>
    {
        public T data
        {
            set;
            get;
        }

        public string msg
        {
            set;
            get;
        }

        public int status
        {
            set;
            get;
        }
    }
}
