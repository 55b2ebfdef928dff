using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.ToolBars
{
    /// <summary>
    /// ColorSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class ColorSelectView : UserControl
    {
        public ColorSelectView()
        {
            InitializeComponent();
        }
    }
}
