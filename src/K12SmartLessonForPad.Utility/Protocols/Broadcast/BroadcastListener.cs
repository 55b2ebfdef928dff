using System;
using System.Net;

namespace K12SmartLessonForPad.Utility.Protocols.Broadcast
{
    /// <summary>
    /// UDP广播监听
    /// </summary>
    public class BroadcastListener
    {
        public event Action<string, IPEndPoint> OnReceived;

        public BroadcastListener(int port)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
