    /*
     * Event payload telling whether the drawing toolbar is shown, with the canvas and canvas type
     * kept in the base class.
     */
    using K12SmartLessonForPad.WPF.Controls.DrawControls;

namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels.DrawToolbar
{
    public class DrawToolbarDisplayChangedEventModel : DrawOpertionEventModel
    {
        public DrawToolbarDisplayChangedEventModel(DrawingCanvas canvas, bool isShow, int type) : base(canvas, type)
        {
            IsShow = isShow;
        }

        public bool IsShow { get; set; }
    }
}
