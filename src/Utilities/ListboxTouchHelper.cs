/*
 * Turns left-button drags on a ListBox into vertical scrolling of a separate ScrollViewer. The
 * constructor subscribes three preview handlers: button down records the anchor point and sets the
 * pressed flag, move scrolls, and button up clears the flag. Dispose removes the same three
 * handlers; until then the ListBox's events keep this helper reachable.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace K12SmartLessonForPad.ScreenDevice.Utilities
{
    public class ListboxTouchHelper : IDisposable
    {
        private ScrollViewer _scrollViewer;
        private ListBox _listBox;

        /// <summary>
        /// Move also checks that the left button is still down, so a release that happens outside
        /// the list, which never reaches the up handler, stops the scrolling anyway.
        /// </summary>
        private bool isPress = false;

        //按下的坐标
        private System.Windows.Point currentPoint;

        public ListboxTouchHelper(ScrollViewer scrollViewer, ListBox listBox )
        {
            _scrollViewer = scrollViewer;
            _listBox = listBox;
            _listBox.PreviewMouseLeftButtonUp += lbImages_PreviewMouseLeftButtonUp;
            _listBox.PreviewMouseLeftButtonDown += lbImages_PreviewMouseLeftButtonDown;
            _listBox.PreviewMouseMove += lbImages_PreviewMouseMove;
        }

        private void lbImages_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            currentPoint = e.GetPosition(_listBox);
            isPress = true;
        }

        private void lbImages_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isPress = false;
            Console.WriteLine("over");
        }

        private void lbImages_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (isPress && e.LeftButton == MouseButtonState.Pressed)
            {
                var p = e.GetPosition(_listBox);
                var offset_Y = p.Y - currentPoint.Y;
                // Moves of 3 units or less are ignored without moving the anchor, so a slow drag
                // builds up until it passes the threshold.
                if (Math.Abs(offset_Y) <= 3)
                {
                    return;
                }
                // The step is a fixed 5, opposite in sign to the drag. Dragging down by 10 gives
                // -5, which lowers VerticalOffset by 5 so the content follows the pointer.
                offset_Y = offset_Y > 0 ? -5 : 5;
                currentPoint = p;
                var offset = _scrollViewer.VerticalOffset + offset_Y;
                _scrollViewer.ScrollToVerticalOffset(offset);
            }
        }

        public void Dispose()
        {
            _listBox.PreviewMouseLeftButtonUp -= lbImages_PreviewMouseLeftButtonUp;
            _listBox.PreviewMouseLeftButtonDown -= lbImages_PreviewMouseLeftButtonDown;
            _listBox.PreviewMouseMove -= lbImages_PreviewMouseMove;
        }
    }
}
