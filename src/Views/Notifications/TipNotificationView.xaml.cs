using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Notifications
{
    /// <summary>
    /// TipNotificationView.xaml 的交互逻辑
    /// </summary>
    public partial class TipNotificationView : Window
    {
        public TipNotificationView()
        {
            InitializeComponent();
        }
    }
}
