using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Activate
{
    /// <summary>
    /// ActivateContainerView.xaml 的交互逻辑
    /// </summary>
    public partial class ActivateContainerView : UserControl
    {
        public ActivateContainerView()
        {
            InitializeComponent();
        }
    }
}
