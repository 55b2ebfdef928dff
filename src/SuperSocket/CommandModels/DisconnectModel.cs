/*
 * Payload of a Disconnect command that gives the reason. K12SessionFactory sends ServerClosed on
 * shutdown and RepeatLogin when a Kid logs in again.
 */
using System;

namespace K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandModels
{
    public class DisconnectModel
    {
        public enum DisconnectType
        {
            ServerClosed,
            RepeatLogin,
            ToManyStudent
        }

        public DisconnectModel(DisconnectType type)
        {
            Type = type;
        }

        /// <summary>
        /// 断开原因，RepeatLogin:顶号
        /// </summary>
        public DisconnectType Type
        {
            set;
            get;
        }
    }
}
