using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Activate
{
    /// <summary>
    /// ActivateContainerScreenView.xaml 的交互逻辑
    /// </summary>
    public partial class ActivateContainerScreenView : Window
    {
        public ActivateContainerScreenView()
        {
            InitializeComponent();
        }
    }
}
