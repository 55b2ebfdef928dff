/*
 * Success-or-failure tip that sizes itself to its message and closes itself. After the view loads
 * it narrows short messages, waits two seconds off the UI thread, then closes and raises OnClosed
 * on the UI thread.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Views.Notifications;
using System.Threading.Tasks;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Notifications
{
    public class TipNotificationViewModel : Screen
    {
        private string message;
        private bool isSuccess;

        public event System.Action OnClosed;

        public TipNotificationViewModel(bool isSuccess, string message)
        {
            Message = message;
            IsSuccess = isSuccess;
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            var tipView = view as TipNotificationView;
            // Messages of six characters or fewer get a fixed width of 198; a four-character
            // message such as 保存成功 takes this branch, while longer ones keep the view's own width.
            if (message.Length <= 6)
            {
                tipView.Width = 198;
            }
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(2000);

                Execute.OnUIThread(() =>
                {
                    // Closing happens before OnClosed, so a handler sees the tip already closed.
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

        public bool IsSuccess
        {
            get { return isSuccess; }
            set
            {
                isSuccess = value;
                NotifyOfPropertyChange(() => IsSuccess);
            }
        }
    }
}
