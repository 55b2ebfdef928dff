using System;
using System.Diagnostics;
using System.Threading;

namespace K12SmartLessonForPad.ScreenDevice.Utilities
{
    /// <summary>
    /// 高精度定时器：后台线程按 Stopwatch 计时，每 Interval 毫秒触发一次 tick
    /// </summary>
    public class UltraHighAccurateTimer
    {
        private Thread _thread;

        /// <summary>
        /// 间隔（毫秒）
        /// </summary>
        public int Interval { get; set; }

        public bool Enable { get; set; }

        public event Action tick;

        public void Start()
        {
            Enable = true;
            _thread = new Thread(() =>
            {
                var watch = Stopwatch.StartNew();
                long next = Interval;
                while (Enable)
                {
                    var wait = next - watch.ElapsedMilliseconds;
                    if (wait > 0)
                    {
                        Thread.Sleep((int)Math.Min(wait, 10));
                        continue;
                    }
                    next += Interval;
                    if (Enable)
                    {
                        tick?.Invoke();
                    }
                }
            }) { IsBackground = true };
            _thread.Start();
        }

        public void Stop()
        {
            Enable = false;
        }
    }
}
