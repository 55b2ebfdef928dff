/*
 * Full-screen drawing toolbar that reuses the base drawing toolbar setup and adds only a request
 * to hide itself, sent as an event message instead of being handled here.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.WPF.Controls.DrawControls;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    /// <summary>
    /// 全屏下的全屏画图工具栏
    /// </summary>
    public class DrawFullScreenToolBarExtensionViewModel : DrawToolBarViewModel
    {
        /// <summary>
        /// Passes the canvas and canvas type unchanged to the base toolbar.
        /// </summary>
        public DrawFullScreenToolBarExtensionViewModel(DrawingCanvas drawingCanvas, int canvasType)
            : base(drawingCanvas, canvasType)
        {
        }


        public void HiddenToolBar()
        {
            // The false flag asks listeners to hide the toolbar for this canvas and canvas type.
            _event.Publish(new DrawToolbarDisplayChangedEventModel(_drawingCanvas, false, _canvasType));
        }
    }
}
