using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Whiteboard
{
    /// <summary>
    /// WhiteboardListView.xaml 的交互逻辑
    /// </summary>
    public partial class WhiteboardListView : UserControl
    {
        public WhiteboardListView()
        {
            InitializeComponent();
        }
    }
}
