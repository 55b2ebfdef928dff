using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Activate
{
    /// <summary>
    /// ActivatedView.xaml 的交互逻辑
    /// </summary>
    public partial class ActivatedView : UserControl
    {
        public ActivatedView()
        {
            InitializeComponent();
        }
    }
}
