/*
 * Whiteboard pen picker that inherits the base's five widths and default unchanged.
 */
using Caliburn.Micro;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    public class WhiteboardPenSelectViewModel : PenSelectViewModel
    {
        public WhiteboardPenSelectViewModel()
          : base()
        {
        }
    }
}
