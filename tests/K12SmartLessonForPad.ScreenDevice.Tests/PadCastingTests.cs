using K12SmartLesson.Common.Helpers;
using K12SmartLessonForPad.ScreenDevice.Models.Constants;
using K12SmartLessonForPad.ScreenDevice.Models.EventModels;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace K12SmartLessonForPad.ScreenDevice.Tests
{
    /// <summary>
    /// A pad casting over UDP, from its cmd 2 through MainCommandHandler to ExhibitionManager (BroadcastManager's
    /// ExhibitionSwitch uses WPF and is skipped under Mono; followed through the code).
    /// </summary>
    [Collection("PadNetwork")]
    public class PadCastingTests
    {
        private const int BlockSize = 1000;

        private readonly PadNetworkFixture _fixture;

        public PadCastingTests(PadNetworkFixture fixture)
        {
            _fixture = fixture;
        }

        private static string NewKid() => "pad-" + Guid.NewGuid().ToString("N");

        private Pad StartCasting(string kid)
        {
            var pad = new Pad(_fixture.Port);
            pad.Login(kid, "小华");
            pad.Send81(CommandNames.UdpPadControl, new { IsStart = true });
            _fixture.Events.WaitFor<UdpExhibitionEventModel>(m => m.IsStart && m.Kid == kid && m.Name == "小华");
            return pad;
        }

        private static byte[] NewFrame(int seed)
        {
            var frame = new byte[BlockSize * 2 + 500];
            new Random(seed).NextBytes(frame);
            return frame;
        }

        /// <summary>
        /// The frame's blocks in the K12 layout, sent in the given block order.
        /// </summary>
        private static void SendBlocks(byte[] frame, params int[] order)
        {
            var total = (frame.Length + BlockSize - 1) / BlockSize;
            using (var udp = new UdpClient())
            {
                foreach (var no in order)
                {
                    var body = frame.Skip(no * BlockSize).Take(BlockSize).ToArray();
                    var datagram = PackageHelper.MessageToBytes(body, "81", total, no);
                    udp.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, GlobalConfigConstant.ExhibitionPort));
                }
            }
        }

        [Fact]
        public void StartThenBlocks_PublishesOneWholeFrame()
        {
            var start = _fixture.Events.Count;
            var frame = NewFrame(1);
            using (StartCasting(NewKid()))
            {
                SendBlocks(frame, 0, 1, 2);

                _fixture.Events.WaitFor<ExhibitionFrameReceiveEventModel>(m => true, start);
                Thread.Sleep(200);
                var received = Assert.Single(_fixture.Events.All<ExhibitionFrameReceiveEventModel>(m => true, start));
                Assert.Equal(frame, received.Image);
            }
        }

        [Fact]
        public void OutOfOrderOrLostBlocks_GiveNoWrongFrame()
        {
            var start = _fixture.Events.Count;
            var good = NewFrame(4);
            using (StartCasting(NewKid()))
            {
                SendBlocks(NewFrame(2), 1, 0, 2);
                SendBlocks(NewFrame(3), 0, 2);
                SendBlocks(good, 0, 1, 2);

                _fixture.Events.WaitFor<ExhibitionFrameReceiveEventModel>(m => true, start);
                Thread.Sleep(200);
                var received = Assert.Single(_fixture.Events.All<ExhibitionFrameReceiveEventModel>(m => true, start));
                Assert.Equal(good, received.Image);
            }
        }

        [Fact]
        public void Stop_PublishesStopAndEndsReceiving()
        {
            var kid = NewKid();
            using (var pad = StartCasting(kid))
            {
                pad.Send81(CommandNames.UdpPadControl, new { IsStart = false });

                _fixture.Events.WaitFor<UdpExhibitionEventModel>(m => !m.IsStart && m.Kid == kid);
                // the port is free again
                using (new UdpClient(new IPEndPoint(IPAddress.Any, GlobalConfigConstant.ExhibitionPort)))
                {
                }
            }
        }

        [Fact]
        public void StatusRequest_IsAnsweredOnThePadsConnection()
        {
            var kid = NewKid();
            using (var casting = StartCasting(kid))
            using (var other = new Pad(_fixture.Port))
            {
                other.Login(NewKid(), "小军");

                casting.Send81(CommandNames.UdpRequestExhibitionStatus, new { });
                other.Send81(CommandNames.UdpRequestExhibitionStatus, new { });

                var reply = casting.ReadCommand(CommandNames.UdpRequestExhibitionStatus);
                Assert.True((bool)reply["data"]["IsStart"]);
                Assert.Equal(kid, (string)reply["data"]["Kid"]);
                Assert.False((bool)other.ReadCommand(CommandNames.UdpRequestExhibitionStatus)["data"]["IsStart"]);
            }
        }
    }
}
