/*
 * Defines a whiteboard variant of the shape-selection view model that keeps all base behavior
 * unchanged.
 */
namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    public class WhiteboardDrawShapeSelectViewModel : DrawShapeSelectViewModel
    {
        /// <summary>
        /// Passes both arguments to the base constructor and does nothing else.
        /// </summary>
        public WhiteboardDrawShapeSelectViewModel(WPF.Controls.DrawControls.DrawingCanvas drawingCanvas, int canvasType)
            : base(drawingCanvas, canvasType)
        {

        }
    }
}
