using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Login
{
    /// <summary>
    /// LoginSuccessView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginSuccessView : UserControl
    {
        public LoginSuccessView()
        {
            InitializeComponent();
        }
    }
}
