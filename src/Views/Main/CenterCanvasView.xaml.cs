using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Main
{
    /// <summary>
    /// CenterCanvasView.xaml 的交互逻辑
    /// </summary>
    public partial class CenterCanvasView : Window
    {
        public CenterCanvasView()
        {
            InitializeComponent();
        }
    }
}
