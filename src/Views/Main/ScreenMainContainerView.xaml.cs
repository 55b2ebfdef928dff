using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Main
{
    /// <summary>
    /// ScreenMainContainerView.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenMainContainerView : Window
    {
        public ScreenMainContainerView()
        {
            InitializeComponent();
        }
    }
}
