using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.ToolBars
{
    /// <summary>
    /// PenSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class PenSelectView : UserControl
    {
        public PenSelectView()
        {
            InitializeComponent();
        }
    }
}
