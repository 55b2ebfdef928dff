using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Notifications
{
    /// <summary>
    /// TipNotificationContentView.xaml 的交互逻辑
    /// </summary>
    public partial class TipNotificationContentView : Window
    {
        public TipNotificationContentView()
        {
            InitializeComponent();
        }
    }
}
