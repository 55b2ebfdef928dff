/*
 * Self-closing tip model: once its view loads, a background task waits two seconds, then on the UI
 * thread closes the screen and raises OnClosed, so callers learn when the tip is gone.
 */
using Caliburn.Micro;
using System.Threading.Tasks;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Notifications
{
    public class TipNotificationContentViewModel : Screen
    {
        private string message;

        public event System.Action OnClosed;

        public TipNotificationContentViewModel(string message)
        {
            Message = message;
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Sleeping on a pool thread keeps the UI responsive, and the close is marshalled back
            // to the UI thread.
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(2000);

                Execute.OnUIThread(() =>
                {
                    this.TryClose();
                    if (this.OnClosed != null)
                    {
                        this.OnClosed();
                    }
                });

            });
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                NotifyOfPropertyChange(() => Message);
            }
        }
    }
}
