// Stand-in for the teacher's computer (the classroom program that commands the group screens), written for
// this project. It announces itself by UDP (a BroadcastModel), accepts the group screens' TCP connections
// (K12 framing), reports what they send, sends them the multi-screen commands ("ab", {cmd, data}), sends a
// heartbeat every 10 s, and can send a group broadcast frame in numbered UDP blocks. Self-contained: it does
// not use the screen program's assembly. Tests start it in-process; Program runs it from typed lines.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TeacherComputer
{
    /// <summary>
    /// The teacher computer: TCP server for group screens plus its UDP announcement.
    /// </summary>
    public class TeacherServer
    {
        public const string LoginKey = "01";
        public const string MultiScreenKey = "ab";
        public const int HeaderSize = 14;

        private readonly IPAddress _address;
        private readonly int _requestedPort;
        private readonly IPEndPoint _broadcastTarget;
        private readonly string _hostName;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private TcpListener _listener;
        private Timer _broadcastTimer;
        private Timer _heartBeatTimer;

        /// <param name="address">address to listen on (and the IP announced)</param>
        /// <param name="port">TCP port; 0 picks a free one (see <see cref="Port"/>)</param>
        /// <param name="broadcastTarget">where the announcement goes once a second; null for none</param>
        public TeacherServer(IPAddress address, int port, IPEndPoint broadcastTarget, string hostName = "教师机")
        {
            _address = address;
            _requestedPort = port;
            _broadcastTarget = broadcastTarget;
            _hostName = hostName;
        }

        /// <summary>
        /// A frame from a group screen: key, body text.
        /// </summary>
        public event Action<string, string> OnReceived;

        /// <summary>
        /// The TCP port listened on, known after Start.
        /// </summary>
        public int Port { get; private set; }

        public void Start()
        {
            _listener = new TcpListener(_address, _requestedPort);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start(_listener);
            if (_broadcastTarget != null)
            {
                _broadcastTimer = new Timer(state => Broadcast(), null, 0, 1000);
            }
            _heartBeatTimer = new Timer(state => Send(0, null), null, 10000, 10000);
        }

        /// <summary>
        /// Stops listening and announcing and closes every screen connection.
        /// </summary>
        public void Stop()
        {
            _broadcastTimer?.Dispose();
            _heartBeatTimer?.Dispose();
            _listener?.Stop();
            lock (_clients)
            {
                _clients.ForEach(c => c.Close());
                _clients.Clear();
            }
        }

        /// <summary>
        /// Sends a multi-screen command ("ab", {"cmd":cmd,"data":data}) to every connected screen.
        /// </summary>
        public void Send(int cmd, object data)
        {
            var package = Pack(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { cmd, data })), MultiScreenKey, 1, 0);
            lock (_clients)
            {
                foreach (var client in _clients.ToArray())
                {
                    try
                    {
                        client.GetStream().Write(package, 0, package.Length);
                    }
                    catch (Exception)
                    {
                        client.Close();
                        _clients.Remove(client);
                    }
                }
            }
        }

        /// <summary>
        /// Sends one group broadcast frame over UDP in numbered blocks of at most blockSize bytes, from this
        /// server's address (the multicast interface when the target is a group).
        /// </summary>
        public void SendGroupFrame(byte[] frame, IPEndPoint target, int blockSize = 8192)
        {
            using (var client = new UdpClient(new IPEndPoint(_address, 0)))
            {
                client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, _address.GetAddressBytes());
                int total = Math.Max(1, (frame.Length + blockSize - 1) / blockSize);
                for (int i = 0; i < total; i++)
                {
                    var body = new byte[Math.Min(blockSize, frame.Length - i * blockSize)];
                    Buffer.BlockCopy(frame, i * blockSize, body, 0, body.Length);
                    var package = Pack(body, MultiScreenKey, total, i);
                    client.Send(package, package.Length, target);
                }
            }
        }

        /// <summary>
        /// K12 frame: 2-byte key, int32 body length, int32 block count, int32 block number (0-based), body.
        /// </summary>
        public static byte[] Pack(byte[] body, string key, int totalBlockCount, int currentBlockNo)
        {
            var bytes = new byte[HeaderSize + body.Length];
            Encoding.UTF8.GetBytes(key, 0, 2, bytes, 0);
            BitConverter.GetBytes(body.Length).CopyTo(bytes, 2);
            BitConverter.GetBytes(totalBlockCount).CopyTo(bytes, 6);
            BitConverter.GetBytes(currentBlockNo).CopyTo(bytes, 10);
            body.CopyTo(bytes, HeaderSize);
            return bytes;
        }

        private void Broadcast()
        {
            try
            {
                var json = JsonConvert.SerializeObject(new { IP = _address.ToString(), Port, HostName = _hostName, GroupNumber = 0, Type = 0 });
                var bytes = Encoding.UTF8.GetBytes(json);
                using (var client = new UdpClient())
                {
                    client.EnableBroadcast = true;
                    client.Send(bytes, bytes.Length, _broadcastTarget);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("broadcast failed: " + ex.Message);
            }
        }

        private void AcceptLoop(object state)
        {
            var listener = (TcpListener)state;
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (_clients)
                    {
                        _clients.Add(client);
                    }
                    new Thread(ReceiveLoop) { IsBackground = true }.Start(client);
                }
            }
            catch (Exception)
            {
                //listener stopped
            }
        }

        private void ReceiveLoop(object state)
        {
            var client = (TcpClient)state;
            try
            {
                var stream = client.GetStream();
                var header = new byte[HeaderSize];
                while (ReadFully(stream, header))
                {
                    var body = new byte[BitConverter.ToInt32(header, 2)];
                    if (!ReadFully(stream, body))
                    {
                        break;
                    }
                    OnReceived?.Invoke(Encoding.UTF8.GetString(header, 0, 2), Encoding.UTF8.GetString(body));
                }
            }
            catch (Exception)
            {
                //connection closed
            }
            lock (_clients)
            {
                _clients.Remove(client);
            }
            client.Close();
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read <= 0)
                {
                    return false;
                }
                offset += read;
            }
            return true;
        }
    }
}
