/*
 * Event payload for a session choice: the parameterless constructor sets Type 0 and leaves Kid and
 * Name null, while the two-argument constructor sets Type 1 with the given Kid and Name.
 */
using System;

namespace K12SmartLessonForPad.ScreenDevice.Models.EventModels
{
    public class SessionSelectedEventModel
    {
        /// <summary>
        /// 会话类型
        /// 0-广播全体
        /// 1-选定学生
        /// </summary>
        public int Type { get; set; }

        public string Kid { get; set; }
        public string Name { get; set; }

        public SessionSelectedEventModel()
        {
            Type = 0;
        }

        public SessionSelectedEventModel(string kid, string name)
        {
            Kid = kid;
            Name = name;
            Type = 1;
        }
    }
}
