using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Activate
{
    /// <summary>
    /// ActivateSuccessView.xaml 的交互逻辑
    /// </summary>
    public partial class ActivateSuccessView : UserControl
    {
        public ActivateSuccessView()
        {
            InitializeComponent();
        }
    }
}
