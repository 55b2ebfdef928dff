// Stand-in for the teacher's computer, written for this project: the console front end of TeacherServer.
// Commands are typed one per line (see Help); everything stays on 127.0.0.1 unless other addresses are given.
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TeacherComputer
{
    public static class Program
    {
        private const string Help =
@"usage: TeacherComputer.exe [--ip 127.0.0.1] [--port 8899] [--broadcast 127.0.0.1:8090] [--group 239.0.0.222:8092]
commands:
  shot on | shot off        start/stop the screens' screenshots every few seconds (cmd 1)
  shot                      ask for one screenshot (cmd 2)
  frame on <udp port> | frame off   screen frames to this computer; received frames are counted (cmd 3)
  subject [url]             subject picture; without url it is cleared (cmd 4)
  group on | group off      group broadcast shown / closed (cmd 5)
  closed                    teacher program closed (cmd 6)
  time S|P|C [min] [sec]    count-down start / pause / close (cmd 7)
  groupframe <jpeg file>    send the file GZip-compressed in blocks to the group address
  quit";

        public static void Main(string[] args)
        {
            var ip = IPAddress.Loopback;
            int port = 8899;
            var broadcast = new IPEndPoint(IPAddress.Loopback, 8090);
            var group = new IPEndPoint(IPAddress.Parse("239.0.0.222"), 8092);
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--ip": ip = IPAddress.Parse(args[i + 1]); break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--broadcast": broadcast = ParseEndPoint(args[i + 1]); break;
                    case "--group": group = ParseEndPoint(args[i + 1]); break;
                }
            }

            var server = new TeacherServer(ip, port, broadcast);
            server.OnReceived += (key, json) =>
            {
                var cmd = key == TeacherServer.MultiScreenKey ? (int?)JObject.Parse(json)["cmd"] : null;
                if (cmd == 0)
                {
                    return; //heartbeat answer
                }
                var image = cmd == 2 ? (string)JObject.Parse(json)["data"]?["ImageString"] : null;
                Console.WriteLine(image != null ? $"screenshot: {image.Length} base64 chars" : $"received {key}: {json}");
            };
            server.Start();
            Console.WriteLine($"teacher listening on {ip}:{server.Port}, announcing to {broadcast}");
            Console.WriteLine(Help);

            UdpClient frameReceiver = null;
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var p = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0)
                {
                    continue;
                }
                try
                {
                    switch (p[0])
                    {
                        case "shot" when p.Length > 1: server.Send(1, new { IsStart = p[1] == "on" }); break;
                        case "shot": server.Send(2, null); break;
                        case "frame" when p.Length > 2 && p[1] == "on":
                            frameReceiver?.Close();
                            frameReceiver = StartFrameReceiver(new IPEndPoint(ip, int.Parse(p[2])));
                            server.Send(3, new { IsStart = true, Port = int.Parse(p[2]) });
                            break;
                        case "frame":
                            server.Send(3, new { IsStart = false, Port = 0 });
                            frameReceiver?.Close();
                            frameReceiver = null;
                            break;
                        case "subject": server.Send(4, new { FileName = p.Length > 1 ? p[1] : string.Empty }); break;
                        case "group": server.Send(5, new { IsStart = p.Length > 1 && p[1] == "on" }); break;
                        case "closed": server.Send(6, null); break;
                        case "time":
                            server.Send(7, new { minute = p.Length > 2 ? int.Parse(p[2]) : 0, status = p.Length > 1 ? p[1] : "S", second = p.Length > 3 ? int.Parse(p[3]) : 0 });
                            break;
                        case "groupframe":
                            server.SendGroupFrame(Gzip(File.ReadAllBytes(p[1])), group);
                            break;
                        default: Console.WriteLine(Help); break;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error: " + ex.Message);
                }
            }
            frameReceiver?.Close();
            server.Stop();
        }

        private static IPEndPoint ParseEndPoint(string text)
        {
            var parts = text.Split(':');
            return new IPEndPoint(IPAddress.Parse(parts[0]), int.Parse(parts[1]));
        }

        private static byte[] Gzip(byte[] bytes)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// Counts the screen frames arriving in K12 blocks on the given UDP end point.
        /// </summary>
        private static UdpClient StartFrameReceiver(IPEndPoint endPoint)
        {
            var receiver = new UdpClient(endPoint);
            new Thread(() =>
            {
                int frames = 0;
                try
                {
                    while (true)
                    {
                        var remote = new IPEndPoint(IPAddress.Any, 0);
                        var data = receiver.Receive(ref remote);
                        if (data.Length >= TeacherServer.HeaderSize && BitConverter.ToInt32(data, 10) == BitConverter.ToInt32(data, 6) - 1 && ++frames % 50 == 1)
                        {
                            Console.WriteLine($"screen frames received from {remote.Address}: {frames}");
                        }
                    }
                }
                catch (Exception)
                {
                    //closed
                }
            }) { IsBackground = true }.Start();
            return receiver;
        }
    }
}
