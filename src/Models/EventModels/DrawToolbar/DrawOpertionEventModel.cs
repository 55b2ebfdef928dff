/*
 * Abstract base for drawing-toolbar events that fixes the target canvas and an integer canvas type
 * at construction; neither can be changed afterward.
 */
using K12SmartLessonForPad.WPF.Controls.DrawControls;

namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar
{
    public abstract class DrawOpertionEventModel
    {
        public DrawOpertionEventModel(DrawingCanvas canvas, int type)
        {
            Canvas = canvas;
            CanvasType = type;
        }
        public DrawingCanvas Canvas { get; private set; }

        public int CanvasType { get; private set; }
    }
}
