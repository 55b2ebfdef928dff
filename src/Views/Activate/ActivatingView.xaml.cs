using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Activate
{
    /// <summary>
    /// ActivatingView.xaml 的交互逻辑
    /// </summary>
    public partial class ActivatingView : UserControl
    {
        public ActivatingView()
        {
            InitializeComponent();
        }
    }
}
