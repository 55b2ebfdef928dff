/*
 * Confirm-or-cancel dialog model holding a message. Ok closes with a true dialog result and Cancel
 * closes with false, which the caller reads after showing it as a dialog.
 */
using Caliburn.Micro;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Notifications
{
    public class ComfirmCancelViewModel : Screen
    {
        private string content;

        public ComfirmCancelViewModel(string content)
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

        public void Cancel()
        {
            TryClose(false);
        }

        public void Ok()
        {
            TryClose(true);
        }
    }
}
