using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Login
{
    /// <summary>
    /// GroupSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class GroupSettingView : UserControl
    {
        public GroupSettingView()
        {
            InitializeComponent();
        }
    }
}
