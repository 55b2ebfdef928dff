using Caliburn.Micro;
using K12SmartLesson.Common.Helpers;
using K12SmartLessonForPad.ScreenDevice.Managers;
using K12SmartLessonForPad.ScreenDevice.Models;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using K12SmartLessonForPad.ScreenDevice.SuperSocket;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.CommandHandlers;
using K12SmartLessonForPad.ScreenDevice.SuperSocket.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.SocketBase.Protocol;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Xunit;

namespace K12SmartLessonForPad.ScreenDevice.Tests
{
    [CollectionDefinition("PadNetwork")]
    public class PadNetworkCollection : ICollectionFixture<PadNetworkFixture>
    {
    }

    /// <summary>
    /// The pad server as the program starts it (NetworkManager.Start) plus ExhibitionManager, on loopback and free
    /// ports; one aggregator, captured by the handlers' static constructors before anything else can swap IoC.
    /// </summary>
    public sealed class PadNetworkFixture : IDisposable
    {
        public const int Wait = 5000;

        public readonly EventAggregator Aggregator = new EventAggregator();

        public readonly EventLog Events = new EventLog();

        public PadNetworkFixture()
        {
            IoC.GetInstance = (type, key) => type == typeof(IEventAggregator) ? Aggregator : null;
            RuntimeHelpers.RunClassConstructor(typeof(MainCommandHandler).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(ScreenShotCommand).TypeHandle);
            Assert.NotNull(NetworkManager.Instance);
            Assert.NotNull(ExhibitionManager.Instance);
            Aggregator.Subscribe(Events);

            CacheData.CurrentNetwork = new NetworkInterfaceInfo { InterNetwork = "127.0.0.1" };
            GlobalConfigConstant.ExhibitionPort = FreePort(SocketType.Dgram, ProtocolType.Udp);
            NetworkManager.Instance.SocketPort = FreePort(SocketType.Stream, ProtocolType.Tcp);
            Assert.True(NetworkManager.Instance.Start());
        }

        public int Port => NetworkManager.Instance.SocketPort;

        public static int FreePort(SocketType socketType, ProtocolType protocol)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, socketType, protocol))
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }

        public static bool Until(Func<bool> condition)
        {
            return SpinWait.SpinUntil(condition, Wait);
        }

        public void Dispose()
        {
            NetworkManager.Instance.Stop();
        }
    }

    /// <summary>
    /// Every published message, in arrival order.
    /// </summary>
    public sealed class EventLog : IHandle<object>
    {
        private readonly ConcurrentQueue<object> _messages = new ConcurrentQueue<object>();

        public void Handle(object message)
        {
            _messages.Enqueue(message);
        }

        public int Count => _messages.Count;

        public T[] All<T>(Func<T, bool> match, int skip = 0)
        {
            return _messages.Skip(skip).OfType<T>().Where(match).ToArray();
        }

        public T WaitFor<T>(Func<T, bool> match, int skip = 0) where T : class
        {
            T found = null;
            PadNetworkFixture.Until(() => (found = All(match, skip).FirstOrDefault()) != null);
            Assert.True(found != null, "no " + typeof(T).Name + " within the wait");
            return found;
        }
    }

    /// <summary>
    /// A pad's TCP connection speaking the K12 frames.
    /// </summary>
    public sealed class Pad : IDisposable
    {
        private readonly TcpClient _client = new TcpClient { NoDelay = true };

        public Pad(int port)
        {
            _client.Connect(IPAddress.Loopback, port);
            _client.ReceiveTimeout = PadNetworkFixture.Wait;
            Stream = _client.GetStream();
        }

        public NetworkStream Stream { get; }

        public void Send(byte[] bytes)
        {
            Stream.Write(bytes, 0, bytes.Length);
        }

        public void Send81(int cmd, object data)
        {
            Send(JsonConvert.SerializeObject(new { cmd, data }).MessageToBytes("81"));
        }

        public void Login(string kid, string name)
        {
            Send81(1, new { Kid = kid, Name = name });
            Assert.True(PadNetworkFixture.Until(() => K12SessionFactory.ContainsSession(kid)), "login not kept");
        }

        /// <summary>
        /// Reads frames (skipping the server's heartbeats and others) until one with this cmd.
        /// </summary>
        public JObject ReadCommand(int cmd)
        {
            while (true)
            {
                var header = ReadExactly(PackageHelper.HeaderSize);
                var body = ReadExactly(BitConverter.ToInt32(header, 2));
                var json = JObject.Parse(Encoding.UTF8.GetString(body));
                if ((int)json["cmd"] == cmd)
                {
                    return json;
                }
            }
        }

        /// <summary>
        /// True when the server ends the connection within the wait.
        /// </summary>
        public bool IsClosedByServer()
        {
            try
            {
                var buffer = new byte[4096];
                while (Stream.Read(buffer, 0, buffer.Length) > 0)
                {
                }
                return true;
            }
            catch (IOException e)
            {
                var code = (e.InnerException as SocketException)?.SocketErrorCode;
                return code != SocketError.TimedOut && code != SocketError.WouldBlock;
            }
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = Stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
            }
            return buffer;
        }

        public void Dispose()
        {
            _client.Close();
        }
    }

    [Collection("PadNetwork")]
    public class PadServerTests
    {
        private readonly PadNetworkFixture _fixture;

        public PadServerTests(PadNetworkFixture fixture)
        {
            _fixture = fixture;
        }

        private static string NewKid() => "pad-" + Guid.NewGuid().ToString("N");

        // The login reply (LoginCallbackModel) reads WPF's SystemParameters and throws under Mono after the
        // session is kept; the reply and the StudentLoginStatusEventModel(true) are followed through the code.
        [Fact]
        public void Login_IsKeptBySessionFactory()
        {
            var kid = NewKid();
            using (var pad = new Pad(_fixture.Port))
            {
                pad.Login(kid, "小明");
                Assert.Equal("小明", K12SessionFactory.Sessions.Single(s => s.Kid == kid).Name);
            }
        }

        [Fact]
        public void SameKidAgain_SendsRepeatLoginToTheFirstAndClosesIt()
        {
            var kid = NewKid();
            using (var first = new Pad(_fixture.Port))
            using (var second = new Pad(_fixture.Port))
            {
                first.Login(kid, "小明");
                var firstSession = K12SessionFactory.Sessions.Single(s => s.Kid == kid);

                second.Send81(1, new { Kid = kid, Name = "小明" });

                var disconnect = first.ReadCommand(CommandNames.Disconnect);
                Assert.Equal(1, (int)disconnect["data"]["Type"]); // RepeatLogin
                Assert.True(first.IsClosedByServer());
                Assert.True(PadNetworkFixture.Until(() => K12SessionFactory.Sessions.Any(s => s.Kid == kid && s != firstSession)));
                Assert.Empty(_fixture.Events.All<StudentLoginStatusEventModel>(m => !m.IsLogin && m.Kid == kid));
            }
        }

        [Fact]
        public void Heartbeat_RenewsHeartBeatTime()
        {
            var kid = NewKid();
            using (var pad = new Pad(_fixture.Port))
            {
                pad.Login(kid, "小红");
                var session = K12SessionFactory.Sessions.Single(s => s.Kid == kid);
                var old = DateTime.Now.AddSeconds(-30);
                session.HeartBeatTime = old;

                pad.Send81(CommandNames.HeartBeat, new { });

                Assert.True(PadNetworkFixture.Until(() => session.HeartBeatTime > old.AddSeconds(20)));
            }
        }

        [Fact]
        public void SendAll_WhilePadsLogInAndOut_DoesNotThrow()
        {
            var bytes = "{}".MessageToBytes("81");
            var running = true;
            var churn = new Thread(() =>
            {
                for (int i = 0; running; i++)
                {
                    var session = new K12SocketSession();
                    K12SessionFactory.AddClient("churn-" + i % 4, session);
                    K12SessionFactory.RemoveClient("churn-" + i % 4, session);
                }
            });
            churn.Start();
            try
            {
                for (int i = 0; i < 200000; i++)
                {
                    K12SessionFactory.SendMessageWithoutKid("none", bytes);
                    K12SessionFactory.SendAllMessage(bytes);
                }
            }
            finally
            {
                running = false;
                churn.Join();
            }
        }

        private sealed class OffsetReceiveFilter : K12ReceiveFilter
        {
            public K12RequestInfo Resolve(ArraySegment<byte> header, byte[] body, int offset, int length)
            {
                return ResolveRequestInfo(header, body, offset, length);
            }
        }

        [Fact]
        public void ReceiveFilter_ReadsTheLengthFromAHeaderNotAtIndexZero()
        {
            var frame = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }
                .Concat(PackageHelper.MessageToBytes(new byte[] { 1, 2, 3 }, "82", 1, 0)).ToArray();
            var filter = new OffsetReceiveFilter();

            var request = filter.Resolve(new ArraySegment<byte>(frame, 8, PackageHelper.HeaderSize), frame, 8 + PackageHelper.HeaderSize, 3);

            Assert.Equal(3, request.ContentLength);
            Assert.Equal(FilterState.Normal, filter.State);
            Assert.Equal(new byte[] { 1, 2, 3 }, request.Body);
        }

        [Fact]
        public void ScreenShots_SplitOrCoalesced_ArePublishedWholeWithThePadsBytes()
        {
            var kid = NewKid();
            var images = new[] { new byte[3000], new byte[10], new byte[20000] };
            new Random(1).NextBytes(images[0]);
            new Random(2).NextBytes(images[1]);
            new Random(3).NextBytes(images[2]);
            var frames = images.Select(i => PackageHelper.MessageToBytes(i, "82", 1, 0)).ToArray();

            using (var pad = new Pad(_fixture.Port))
            {
                pad.Login(kid, "小刚");

                //一帧分三次写
                pad.Send(frames[0].Take(7).ToArray());
                Thread.Sleep(100);
                pad.Send(frames[0].Skip(7).Take(100).ToArray());
                Thread.Sleep(100);
                pad.Send(frames[0].Skip(107).ToArray());
                //两帧一次写
                pad.Send(frames[1].Concat(frames[2]).ToArray());

                Assert.True(PadNetworkFixture.Until(() => _fixture.Events.All<PadScreenShotRefreshEventModel>(m => m.Kid == kid).Length == 3));
                var received = _fixture.Events.All<PadScreenShotRefreshEventModel>(m => m.Kid == kid);
                foreach (var image in images)
                {
                    Assert.Single(received, m => m.Image.SequenceEqual(image) && m.Name == "小刚");
                }
            }
        }

        [Fact]
        public void ClosedPad_PublishesLogout()
        {
            var kid = NewKid();
            using (var pad = new Pad(_fixture.Port))
            {
                pad.Login(kid, "小丽");
            }

            var logout = _fixture.Events.WaitFor<StudentLoginStatusEventModel>(m => !m.IsLogin && m.Kid == kid);
            Assert.Equal("小丽", logout.Name);
            Assert.False(K12SessionFactory.ContainsSession(kid));
        }

        [Fact]
        public void NegativeBodyLength_ClosesTheSession()
        {
            using (var pad = new Pad(_fixture.Port))
            {
                var header = PackageHelper.MessageToBytes(new byte[0], "81", 1, 0);
                BitConverter.GetBytes(-1).CopyTo(header, 2);
                pad.Send(header);

                Assert.True(pad.IsClosedByServer());
            }
        }

        [Fact]
        public void Broadcast_CarriesIpPortAndGroupNumber()
        {
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                listener.Client.ReceiveTimeout = PadNetworkFixture.Wait;
                GlobalConfigConstant.UDPBroadcastSendPort = ((IPEndPoint)listener.Client.LocalEndPoint).Port;
                NetworkManager.Instance.BroadcastAddress = "127.0.0.1";
                CacheData.GroupNumber = 5;

                NetworkManager.Instance.StartBroadcast();

                var deadline = DateTime.Now.AddMilliseconds(PadNetworkFixture.Wait);
                BroadcastModel model;
                do
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    model = JsonConvert.DeserializeObject<BroadcastModel>(Encoding.UTF8.GetString(listener.Receive(ref remote)));
                }
                while (model.GroupNumber != 5 && DateTime.Now < deadline); // other tests may set the group meanwhile

                Assert.Equal("127.0.0.1", model.IP);
                Assert.Equal(_fixture.Port, model.Port);
                Assert.Equal(5, model.GroupNumber);
                Assert.Equal("第5组", model.HostName);
                Assert.Equal(0, model.Type);
            }
        }
    }
}
