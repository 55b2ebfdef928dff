using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Whiteboard
{
    /// <summary>
    /// WhiteboardControlView.xaml 的交互逻辑
    /// </summary>
    public partial class WhiteboardControlView : UserControl
    {
        public WhiteboardControlView()
        {
            InitializeComponent();
        }
    }
}
