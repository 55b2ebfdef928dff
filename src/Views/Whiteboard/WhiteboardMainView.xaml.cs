using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Whiteboard
{
    /// <summary>
    /// WhiteboardMainView.xaml 的交互逻辑
    /// </summary>
    public partial class WhiteboardMainView : Window
    {
        public WhiteboardMainView()
        {
            InitializeComponent();
        }
    }
}
