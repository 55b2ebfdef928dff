/*
 * Single-button notice model holding a message. Ok closes it with a true dialog result, and
 * Content raises change notification so the view updates when it is reassigned.
 */
using Caliburn.Micro;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Notifications
{
    public class NotifyViewModel : Screen
    {
        private string content;

        public NotifyViewModel(string content)
        {
            Content = content;
        }

        public string Content
        {
            get { return content; }
            set
            {
                content = value;
                NotifyOfPropertyChange(() => Content);
            }
        }

        public void Ok()
        {
            TryClose(true);
        }
    }
}
