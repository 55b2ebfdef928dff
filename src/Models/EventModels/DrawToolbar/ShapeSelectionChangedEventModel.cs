/*
 * Event payload for a shape choice; note that Type here is the ShapeType, while the constructor's
 * canvasType goes to the base CanvasType.
 */
using System;
using K12SmartLessonForPad.WPF.Controls.DrawControls;
using K12SmartLessonForPad.WPF.Controls.DrawControls.DrawModels;

namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar
{
    public class ShapeSelectionChangedEventModel : DrawOpertionEventModel
    {
        public ShapeType Type { get; set; }
        public ShapeSelectionChangedEventModel(ShapeType type, DrawingCanvas canvas, int canvasType) : base(canvas, canvasType)
        {
            Type = type;
        }
    }
}
