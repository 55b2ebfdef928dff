using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.ToolBars
{
    /// <summary>
    /// ComputerNameSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class ComputerNameSettingView : UserControl
    {
        public ComputerNameSettingView()
        {
            InitializeComponent();
        }
    }
}
