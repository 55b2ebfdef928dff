using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.ToolBars
{
    /// <summary>
    /// DrawToolBarView.xaml 的交互逻辑
    /// </summary>
    public partial class DrawToolBarView : UserControl
    {
        public DrawToolBarView()
        {
            InitializeComponent();
        }
    }
}
