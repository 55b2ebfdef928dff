namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    /// <summary>
    /// 本机网络：PAD 的 Socket 服务和向 PAD 的广播
    /// </summary>
    public class NetworkManager
    {
        private static NetworkManager _instance;

        public static NetworkManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NetworkManager();
                }
                return _instance;
            }
        }

        public int SocketPort { get; private set; }

        public void StartBroadcast()
        {
        }
    }
}
