using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.SingleView
{
    /// <summary>
    /// GroupBoardcastView.xaml 的交互逻辑
    /// </summary>
    public partial class GroupBoardcastView : Window
    {
        public GroupBoardcastView()
        {
            InitializeComponent();
        }
    }
}
