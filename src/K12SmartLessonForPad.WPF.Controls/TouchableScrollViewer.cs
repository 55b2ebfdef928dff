using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace K12SmartLessonForPad.WPF.Controls
{
    /// <summary>
    /// 可触摸滑动的 ScrollViewer。A finger on its content arrives as a mouse left-button drag, which
    /// ListboxTouchHelper turns into ScrollToVerticalOffset on this viewer, the same way a mouse or a
    /// touch frame that reports as a mouse does. For that, a touch manipulation that starts inside
    /// (the ListBox theme gives the list's own ScrollViewer PanningMode Both, which would take the
    /// finger and scroll nothing, since the list is given its full height here) is cancelled, and
    /// WPF then promotes the touch to mouse events. Taps still select, as with the mouse.
    /// </summary>
    public class TouchableScrollViewer : ScrollViewer
    {
        public TouchableScrollViewer()
        {
            // 内部控件已处理的事件也要收到
            AddHandler(ManipulationStartingEvent, new EventHandler<ManipulationStartingEventArgs>(Content_ManipulationStarting), true);
        }

        private void Content_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            //取消触摸操作，触摸提升为鼠标事件
            e.Cancel();
        }
    }
}
