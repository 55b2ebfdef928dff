/*
 * Event payload holding one integer Type, which is 0 unless set.
 */
using System;

namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class ExhibitionChangedEventModel
    {
        public int Type { get; set; }
    }
}
