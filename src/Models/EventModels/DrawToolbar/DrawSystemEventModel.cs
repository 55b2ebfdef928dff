/*
 * Defines three drawing-operation events for clear, restore and revoke. Each passes its canvas and
 * integer type straight to the base class, and being separate types lets a handler tell the
 * operations apart by type alone.
 */
namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar
{
    using K12SmartLessonForPad.WPF.Controls.DrawControls;

    public class DrawClearEventModel : DrawOpertionEventModel
    {
        public DrawClearEventModel(DrawingCanvas canvas, int type)
            : base(canvas, type)
        {
        }
    }

    public class DrawRestoreEventModel : DrawOpertionEventModel
    {
        public DrawRestoreEventModel(DrawingCanvas canvas, int type)
            : base(canvas, type)
        {
        }
    }

    public class DrawRevokeEventModel : DrawOpertionEventModel
    {
        public DrawRevokeEventModel(DrawingCanvas canvas, int type)
            : base(canvas, type)
        {
        }
    }
}
