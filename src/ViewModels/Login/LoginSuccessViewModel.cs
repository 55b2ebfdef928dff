/*
 * Holds the host name shown after a connection succeeds, and lets the view end the session through
 * SessionManager's shared instance.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.Login
{
    public class LoginSuccessViewModel : ViewAware
    {
        private string hostName;
        public string HostName
        {
            get
            {
                return hostName;
            }
            set
            {
                hostName = value;
                NotifyOfPropertyChange(() => HostName);
            }
        }

        /// <summary>
        /// Setting the value through the property raises the change notification that updates the
        /// bound view.
        /// </summary>
        public void SetHostName(string name)
        {
            HostName = name;
        }

        public void Disconnect()
        {
            SessionManager.Instance.Disconnected();
        }
    }
}
