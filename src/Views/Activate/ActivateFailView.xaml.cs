using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Activate
{
    /// <summary>
    /// ActivateFailView.xaml 的交互逻辑
    /// </summary>
    public partial class ActivateFailView : UserControl
    {
        public ActivateFailView()
        {
            InitializeComponent();
        }
    }
}
