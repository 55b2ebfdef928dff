/*
 * Session list user control whose only code-behind work is attaching a ListboxTouchHelper to its
 * scroll viewer and list box.
 */
using K12SmartLessonForPad.ScreenDevice.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace K12SmartLessonForPad.ScreenDevice.Views.Main
{
    /// <summary>
    /// SessionListView.xaml 的交互逻辑
    /// </summary>
    public partial class SessionListView : UserControl
    {
        private ListboxTouchHelper helper;
        public SessionListView()
        {
            InitializeComponent();
            Loaded += SessionListView_Loaded;
        }

        private void SessionListView_Loaded(object sender, RoutedEventArgs e)
        {
            // The helper is created on Loaded rather than in the constructor, and the field holds
            // it for as long as the control lives.
            helper = new ListboxTouchHelper(scrollViewer, lb);
        }
    }
}
