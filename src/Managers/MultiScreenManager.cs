namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    /// <summary>
    /// 处理教师端下发的多屏命令
    /// </summary>
    public class MultiScreenManager
    {
        private static MultiScreenManager _instance;

        public static MultiScreenManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MultiScreenManager();
                }
                return _instance;
            }
        }

        public bool IsSendFraming { get; private set; }
    }
}
