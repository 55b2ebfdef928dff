/*
 * Process-wide static state that every caller shares: the main screen IP, broadcast port, current
 * network, group number, a per-run Id and the known students. All members are static and publicly
 * settable except Id.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace K12SmartLessonForPad.ScreenDevice.Models.Constants
{
    public class CacheData
    {
        /// <summary>
        /// 带屏IP
        /// </summary>
        public static string MainScreenIP { get; set; }

        /// <summary>
        /// 广播监听端口
        /// </summary>
        public static int BroadcastPort { get; set; }

        /// <summary>
        /// 当前网络连接
        /// </summary>
        public static NetworkInterfaceInfo CurrentNetwork { get; set; }

        /// <summary>
        /// 学生KID及姓名
        /// </summary>
        public static List<Student> Students = new List<Student>();
        /// <summary>
        /// 当前软件的ID（每次软件的启动时，需要重新生成）
        /// </summary>
        public static string Id { get; private set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// 组号
        /// </summary>
        public static int GroupNumber { get; set; }

        /// <summary>
        /// Upserts by Kid: a matching student has its Name overwritten, otherwise a new Student is
        /// appended, so Kid stays unique while additions go through here.
        /// </summary>
        public static void AddStudent(string kid, string name)
        {
            var student = Students.FirstOrDefault(p => p.Kid == kid);
            if (student == null)
            {
                student = new Student(kid, name);
                Students.Add(student);
            }
            else
            {
                student.Name = name;
            }
        }
    }
}
