using System.Threading.Tasks;

namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    /// <summary>
    /// 与教师端（主屏）的连接
    /// </summary>
    public class SessionManager
    {
        private static SessionManager _instance;

        public static SessionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SessionManager();
                }
                return _instance;
            }
        }

        public bool IsConnected { get; private set; }

        public async Task Connect(string ip, int port)
        {
            await Task.CompletedTask;
        }

        public void Disconnected()
        {
        }
    }
}
