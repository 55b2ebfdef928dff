/*
 * Event payload that switches drawing on or off, while the base class holds the target canvas and
 * canvas type.
 */
using K12SmartLessonForPad.WPF.Controls.DrawControls;

namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar
{
    public class DrawCanDrawEventModel : DrawOpertionEventModel
    {
        public DrawCanDrawEventModel(DrawingCanvas canvas, bool canDraw, int type) : base(canvas, type)
        {
            CanDraw = canDraw;
        }

        public bool CanDraw { get; set; }
    }
}
