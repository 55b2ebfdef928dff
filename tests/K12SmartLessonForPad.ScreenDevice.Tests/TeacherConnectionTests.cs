using Caliburn.Micro;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models;
using K12SmartLessonForPad.ScreenDevice.SuperSocketScreen.Models.SessionModels;
using K12SmartLessonForPad.Utility.Protocols.Broadcast;
using K12SmartLessonForPad.Utility.Protocols.Udp;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TeacherComputer;
using Xunit;

namespace K12SmartLessonForPad.ScreenDevice.Tests
{
    /// <summary>
    /// The screen against the teacher stand-in on 127.0.0.1. In the PadNetwork collection: one aggregator
    /// for every singleton (they keep the one IoC gave them first), and the pad tests do not set the group meanwhile.
    /// </summary>
    [Collection("PadNetwork")]
    public class TeacherConnectionTests : IDisposable
    {
        private const int Wait = PadNetworkFixture.Wait;

        private readonly Recorder _events = new Recorder();
        private readonly BlockingCollection<Tuple<string, string>> _teacherReceived = new BlockingCollection<Tuple<string, string>>();
        private readonly int _broadcastPort = PadNetworkFixture.FreePort(SocketType.Dgram, ProtocolType.Udp);
        private readonly TeacherServer _teacher;

        public TeacherConnectionTests(PadNetworkFixture fixture)
        {
            fixture.Aggregator.Subscribe(_events);
            Assert.NotNull(MultiScreenManager.Instance);
            _teacher = new TeacherServer(IPAddress.Loopback, 0, new IPEndPoint(IPAddress.Loopback, _broadcastPort));
            _teacher.OnReceived += (key, json) => _teacherReceived.Add(Tuple.Create(key, json));
            _teacher.Start();
        }

        public void Dispose()
        {
            SessionManager.Instance.Disconnected();
            _teacher.Stop();
        }

        [Fact]
        public void TeacherBroadcastReachesListenerWithSenderAddress()
        {
            var received = new BlockingCollection<Tuple<string, IPEndPoint>>();
            var listener = new BroadcastListener(_broadcastPort);
            listener.OnReceived += (text, sender) => received.Add(Tuple.Create(text, sender));
            listener.Start();
            try
            {
                Assert.True(received.TryTake(out var datagram, Wait));
                var model = JsonConvert.DeserializeObject<BroadcastModel>(datagram.Item1);
                Assert.Equal(_teacher.Port, model.Port);
                Assert.Equal(IPAddress.Loopback, datagram.Item2.Address);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public async Task ConnectSendsLoginWithGroupNameAndPublishesConnected()
        {
            CacheData.GroupNumber = 4;
            await ConnectAsync();

            Assert.True(_teacherReceived.TryTake(out var login, Wait));
            Assert.Equal("01", login.Item1);
            var model = JsonConvert.DeserializeObject<ScreenLoginModel>(login.Item2);
            Assert.Equal("第4组", model.Name);
            Assert.Equal("127.0.0.1", CacheData.MainScreenIP);
        }

        [Fact]
        public async Task TeacherCommandsPublishTheirEvents()
        {
            await ConnectAsync();

            _teacher.Send(4, new { FileName = "http://127.0.0.1/subject.jpg" });
            Assert.Equal("http://127.0.0.1/subject.jpg", _events.WaitFor<DistributeSubjectEventModel>().FileName);

            _teacher.Send(5, new { IsStart = true });
            Assert.True(_events.WaitFor<GroupBroadcastEventModel>().IsStart);

            _teacher.Send(7, new { minute = 5, status = "S", second = 30 });
            var time = _events.WaitFor<ScreenSyncTimeModel>();
            Assert.Equal(new object[] { 5, "S", 30 }, new object[] { time.minute, time.status, time.second });
        }

        [Fact]
        public async Task ClosingTeacherSidePublishesDisconnected()
        {
            await ConnectAsync();

            _teacher.Stop();

            _events.WaitFor<SessionDisconnectedEventModel>();
            Assert.False(SessionManager.Instance.IsConnected);
        }

        [Fact]
        public void GroupPackageListenerReassemblesFrameSentInBlocks()
        {
            int port = PadNetworkFixture.FreePort(SocketType.Dgram, ProtocolType.Udp);
            var frames = new BlockingCollection<byte[]>();
            var listener = new UdpGroupPackageListener("239.0.0.222", port);
            listener.OnDataReceviced += frames.Add;
            listener.Start("127.0.0.1");
            try
            {
                var frame = Enumerable.Range(0, 20000).Select(i => (byte)(i * 7)).ToArray();
                _teacher.SendGroupFrame(frame, new IPEndPoint(IPAddress.Parse("239.0.0.222"), port), 8192);

                Assert.True(frames.TryTake(out var received, Wait));
                Assert.Equal(frame, received);
            }
            finally
            {
                listener.Close();
            }
        }

        private async Task ConnectAsync()
        {
            await SessionManager.Instance.Connect("127.0.0.1", _teacher.Port);
            Assert.True(SessionManager.Instance.IsConnected);
            _events.WaitFor<SessionConnectedEventModel>();
        }

        public class Recorder :
            IHandle<SessionConnectedEventModel>, IHandle<SessionDisconnectedEventModel>, IHandle<DistributeSubjectEventModel>,
            IHandle<GroupBroadcastEventModel>, IHandle<ScreenSyncTimeModel>
        {
            private readonly BlockingCollection<object> _messages = new BlockingCollection<object>();

            public void Handle(SessionConnectedEventModel message) => _messages.Add(message);
            public void Handle(SessionDisconnectedEventModel message) => _messages.Add(message);
            public void Handle(DistributeSubjectEventModel message) => _messages.Add(message);
            public void Handle(GroupBroadcastEventModel message) => _messages.Add(message);
            public void Handle(ScreenSyncTimeModel message) => _messages.Add(message);

            /// <summary>
            /// The next message of type T published within 5 s; other messages are skipped.
            /// </summary>
            public T WaitFor<T>()
            {
                var deadline = DateTime.Now.AddMilliseconds(Wait);
                while (_messages.TryTake(out var message, Math.Max(0, (int)(deadline - DateTime.Now).TotalMilliseconds)))
                {
                    if (message is T found)
                    {
                        return found;
                    }
                }
                throw new TimeoutException(typeof(T).Name + " not published");
            }
        }
    }
}
