/*
 * Event payload for a drawing color change: the chosen color, with the canvas and canvas type
 * stored by the base class.
 */
using K12SmartLessonForPad.WPF.Controls.DrawControls;
using System.Windows.Media;

namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar
{
    public class ColorSelectionChangedEventModel : DrawOpertionEventModel
    {
        public ColorSelectionChangedEventModel(Color color, DrawingCanvas canvas, int type) : base(canvas, type)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }
}
