using log4net;
using log4net.Config;

namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    /// <summary>
    /// 日志管理，log4net 的配置在 App.config 的 log4net 节
    /// </summary>
    public class LoggerManager
    {
        private static ILog _logInstance;

        public static ILog LogInstance
        {
            get
            {
                if (_logInstance == null)
                {
                    XmlConfigurator.Configure();
                    _logInstance = LogManager.GetLogger(typeof(LoggerManager));
                }
                return _logInstance;
            }
        }
    }
}
