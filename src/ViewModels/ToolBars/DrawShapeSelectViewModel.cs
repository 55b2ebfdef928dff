/*
 * Lets the user pick a drawing shape. Each of the ten actions publishes a
 * ShapeSelectionChangedEventModel with its ShapeType and the canvas and canvas type given to the
 * constructor. Subscribers can therefore tell which canvas the choice belongs to. The class keeps
 * no selection state of its own and handles no events. It only publishes.
 */
using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar;
using K12SmartLessonForPad.ScreenDevice.Utilities.Extensions;
using K12SmartLessonForPad.WPF.Controls.DrawControls;
using K12SmartLessonForPad.WPF.Controls.DrawControls.DrawModels;

namespace K12SmartLessonForPad.ScreenDevice.ViewModels.ToolBars
{
    public class DrawShapeSelectViewModel : ViewAware
    {
        private readonly IEventAggregator _event;
        /// <summary>
        /// Assigned only in the constructor. The same canvas reference goes into every published
        /// event.
        /// </summary>
        private DrawingCanvas _drawingCanvas;
        /// <summary>
        /// Passed through unchanged in each event and not interpreted here.
        /// </summary>
        private readonly int _canvasType;

        public DrawShapeSelectViewModel(DrawingCanvas drawingCanvas, int canvasType)
        {
            // Unlike the other view models, this one does not subscribe, because it only
            // publishes.
            _event = IoC.Get<IEventAggregator>();
            _drawingCanvas = drawingCanvas;
            // Neither argument is checked, so a null canvas would be carried as is into every
            // event.
            _canvasType = canvasType;
        }

        public void Circle()
        {
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.Circle, _drawingCanvas, _canvasType));
        }

        public void Triangle()
        {
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.Triangle, _drawingCanvas, _canvasType));
        }

        public void RightTriangle()
        {
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.RightTriangle, _drawingCanvas, _canvasType));
        }

        public void Square()
        {
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.Square, _drawingCanvas, _canvasType));
        }

        public void Trapezoid()
        {
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.Trapezoid, _drawingCanvas, _canvasType));
        }

        public void Parallelogram()
        {
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.Parallelogram, _drawingCanvas, _canvasType));
        }

        public void Line()
        {
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.Line, _drawingCanvas, _canvasType));
        }
        public void Arrow()
        {
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.Arrow, _drawingCanvas, _canvasType));
        }
        public void DottedLine()
        {
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.DottedLine, _drawingCanvas, _canvasType));
        }
        public void CurveLine()
        {
            _event.Publish(new ShapeSelectionChangedEventModel(ShapeType.CurveLine, _drawingCanvas, _canvasType));
        }
    }

}
