using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.ToolBars
{
    /// <summary>
    /// DrawFullScreenToolBarExtensionView.xaml 的交互逻辑
    /// </summary>
    public partial class DrawFullScreenToolBarExtensionView : UserControl
    {
        public DrawFullScreenToolBarExtensionView()
        {
            InitializeComponent();
        }
    }
}
