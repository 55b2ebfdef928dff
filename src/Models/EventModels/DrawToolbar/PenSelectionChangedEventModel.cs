/*
 * Event payload for a pen width change given as an integer, with the canvas and canvas type passed
 * to the base class.
 */
using K12SmartLessonForPad.WPF.Controls.DrawControls;

namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar
{
    public class PenSelectionChangedEventModel : DrawOpertionEventModel
    {
        public PenSelectionChangedEventModel(int width, DrawingCanvas canvas, int type) : base(canvas, type)
        {
            Width = width;
        }
        public int Width { get; set; }
    }
}
