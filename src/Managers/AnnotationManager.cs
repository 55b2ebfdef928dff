/*
 * Holds canvas records per key in memory so they can be stored, looked up and dropped by key
 * through one shared instance. The dictionary is static, so its contents outlive any single
 * caller.
 */
using K12SmartLessonForPad.ScreenDevice.Models.DrawModel;
using K12SmartLessonForPad.WPF.Controls.DrawControls;
using System.Collections.Generic;

namespace K12SmartLessonForPad.ScreenDevice.Managers
{
    public class AnnotationManager
    {
        public const string SubjectKid = "Subject";

        private static AnnotationManager _instance;
        private AnnotationManager()
        {

        }
        public static AnnotationManager Instance
        {
            get
            {
                if(_instance == null)
                {
                    _instance = new AnnotationManager();
                }
                return _instance;
            }
        }

        private static Dictionary<string, SessionCanvasRecord> _records = new Dictionary<string, SessionCanvasRecord>();

        /// <summary>
        /// Replaces an existing entry for the same key instead of throwing on a duplicate.
        /// </summary>
        public void AddOrUpdate(string kid,SessionCanvasRecord record)
        {
            if (!_records.ContainsKey(kid))
            {
                _records.Add(kid, record);
            }
            else
            {
                _records[kid] = record;
            }
        }

        /// <summary>
        /// Returns null for an unknown key rather than throwing.
        /// </summary>
        public SessionCanvasRecord GetRecord(string kid)
        {
            if (_records.ContainsKey(kid))
            {
                return _records[kid];
            }

            return null;
        }

        /// <summary>
        /// Does nothing when the key is absent.
        /// </summary>
        public void Clear(string kid)
        {
            if (_records.ContainsKey(kid))
            {
                _records.Remove(kid);
            }
        }
    }
}
