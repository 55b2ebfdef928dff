using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Login
{
    /// <summary>
    /// NetworkSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkSelectView : Window
    {
        public NetworkSelectView()
        {
            InitializeComponent();
        }
    }
}
