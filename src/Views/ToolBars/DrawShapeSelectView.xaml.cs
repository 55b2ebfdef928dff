using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.ToolBars
{
    /// <summary>
    /// DrawShapeSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class DrawShapeSelectView : UserControl
    {
        public DrawShapeSelectView()
        {
            InitializeComponent();
        }
    }
}
