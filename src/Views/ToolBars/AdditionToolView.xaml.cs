using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.ToolBars
{
    /// <summary>
    /// AdditionToolView.xaml 的交互逻辑
    /// </summary>
    public partial class AdditionToolView : UserControl
    {
        public AdditionToolView()
        {
            InitializeComponent();
        }
    }
}
