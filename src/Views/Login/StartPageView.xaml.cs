using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Login
{
    /// <summary>
    /// StartPageView.xaml 的交互逻辑
    /// </summary>
    public partial class StartPageView : Window
    {
        public StartPageView()
        {
            InitializeComponent();
        }
    }
}
