using System.Windows;

namespace K12SmartLessonForPad.ScreenDevice
{
    /// <summary>
    /// App.xaml 的交互逻辑；启动由资源中的 AppBootstrapper 完成
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // 编译后的资源字典按需创建其中的对象（App.baml 里启动器在延迟加载段），
            // 这里先取一次，保证启动器在 Startup 事件之前已创建并挂上 OnStartup
            FindResource("bootstrapper");
            base.OnStartup(e);
        }
    }
}
