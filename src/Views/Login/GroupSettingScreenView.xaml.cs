using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Login
{
    /// <summary>
    /// GroupSettingScreenView.xaml 的交互逻辑
    /// </summary>
    public partial class GroupSettingScreenView : Window
    {
        public GroupSettingScreenView()
        {
            InitializeComponent();
        }
    }
}
