/*
 * Event payload holding one FrameworkElement Source, null until set.
 */
using System.Windows;

namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class TranferFrameChangedEventModel
    {
        public FrameworkElement Source { get; set; }
    }
}
