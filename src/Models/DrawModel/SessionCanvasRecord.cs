/*
 * Drawing state for one session key: a Kid, an integer type defaulting to 0, records keyed by
 * integer and a stack for revoked records.
 */
using K12SmartLessonForPad.WPF.Controls.DrawControls.DrawModels;
using System;
using System.Collections.Generic;

namespace K12SmartLessonForPad.ScreenDevice.Models.DrawModel
{
    public class SessionCanvasRecord
    {
        public SessionCanvasRecord(string kid, int type = 0)
        {
            Kid = kid;
            Type = type;
            // Both collections start empty here, so they are non-null unless replaced through the
            // public setters.
            Records = new Dictionary<int, CanvasRecord>();
            RevokeStack = new Stack<CanvasRecord>();
        }
        public string Kid { get; private set; }

        public int Type { get; private set; }

        public Dictionary<int, CanvasRecord> Records { get; set; }

        public Stack<CanvasRecord> RevokeStack { get; set; }
    }
}
