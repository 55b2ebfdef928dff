using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.ToolBars
{
    /// <summary>
    /// WhiteboardBgSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class WhiteboardBgSelectView : UserControl
    {
        public WhiteboardBgSelectView()
        {
            InitializeComponent();
        }
    }
}
