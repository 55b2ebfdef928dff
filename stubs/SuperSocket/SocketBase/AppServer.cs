// Replacement for SuperSocket 1.6 (SuperSocket.SocketBase), written for this project from its callers.
// Not the original library: only the members the screen device uses.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using SuperSocket.SocketBase.Command;
using SuperSocket.SocketBase.Protocol;

namespace SuperSocket.SocketBase
{
    /// <summary>
    /// TCP server: one TSession per client, requests parsed by a receive filter from the factory and run by the
    /// command (CommandBase subclass in the concrete server's assembly) whose Name equals the request's Key.
    /// Use: Setup(port), Start(), Stop(); SessionClosed tells of every closed session.
    /// </summary>
    public abstract class AppServer<TAppSession, TRequestInfo>
        where TAppSession : AppSession<TAppSession, TRequestInfo>, new()
        where TRequestInfo : class, IRequestInfo
    {
        private readonly IReceiveFilterFactory<TRequestInfo> _receiveFilterFactory;
        private readonly object _lock = new object();
        private readonly HashSet<TAppSession> _sessions = new HashSet<TAppSession>();

        private IPEndPoint _endPoint;
        private Dictionary<string, CommandBase<TAppSession, TRequestInfo>> _commands;
        private TcpListener _listener;
        private bool _running;

        protected AppServer(IReceiveFilterFactory<TRequestInfo> receiveFilterFactory)
        {
            if (receiveFilterFactory == null)
                throw new ArgumentNullException(nameof(receiveFilterFactory));

            _receiveFilterFactory = receiveFilterFactory;
        }

        /// <summary>
        /// Raised when a client has connected and its session started.
        /// </summary>
        public event SessionHandler<TAppSession> NewSessionConnected;

        /// <summary>
        /// Raised once for every closed session, with the reason, on the thread that closed it.
        /// </summary>
        public event SessionHandler<TAppSession, CloseReason> SessionClosed;

        /// <summary>
        /// Prepares the server to listen on all addresses (IPAddress.Any) at port.
        /// </summary>
        public bool Setup(int port)
        {
            return Setup(IPAddress.Any, port);
        }

        /// <summary>
        /// Prepares the server to listen on ip ("Any" or empty for all addresses) at port.
        /// </summary>
        public bool Setup(string ip, int port)
        {
            IPAddress address;
            if (string.IsNullOrWhiteSpace(ip) || string.Equals(ip, "Any", StringComparison.OrdinalIgnoreCase))
                address = IPAddress.Any;
            else if (!IPAddress.TryParse(ip, out address))
                return false;

            return Setup(address, port);
        }

        private bool Setup(IPAddress address, int port)
        {
            if (port < IPEndPoint.MinPort || port > IPEndPoint.MaxPort)
                return false;

            lock (_lock)
            {
                if (_running)
                    return false;

                try
                {
                    _commands = LoadCommands();
                }
                catch (Exception e)
                {
                    Trace.WriteLine("SuperSocket command loading failed: " + e);
                    return false;
                }

                _endPoint = new IPEndPoint(address, port);
                return true;
            }
        }

        /// <summary>
        /// Starts listening; false when not set up, already running, or the port cannot be bound.
        /// </summary>
        public bool Start()
        {
            TcpListener listener;
            lock (_lock)
            {
                if (_endPoint == null || _running)
                    return false;

                listener = new TcpListener(_endPoint);
                try
                {
                    listener.Start();
                }
                catch (SocketException e)
                {
                    Trace.WriteLine("SuperSocket listen failed: " + e.Message);
                    return false;
                }

                _listener = listener;
                _running = true;
            }

            // Off the caller's synchronization context (the UI thread), so sessions run on the thread pool.
            Task.Run(() => AcceptLoopAsync(listener));
            return true;
        }

        /// <summary>
        /// Stops listening, closes every session (CloseReason.ServerShutdown), then calls OnStopped.
        /// </summary>
        public virtual void Stop()
        {
            TAppSession[] sessions;
            lock (_lock)
            {
                if (!_running)
                    return;

                _running = false;
                try
                {
                    _listener.Stop();
                }
                catch (SocketException)
                {
                }
                _listener = null;

                sessions = _sessions.ToArray();
            }

            foreach (var session in sessions)
                session.Close(CloseReason.ServerShutdown);

            OnStopped();
        }

        /// <summary>
        /// Called at the end of Stop.
        /// </summary>
        protected virtual void OnStopped()
        {
        }

        /// <summary>
        /// Runs the command whose Name equals the request's Key, or the session's HandleUnknownRequest.
        /// An exception goes to the session's HandleException.
        /// </summary>
        protected virtual void ExecuteCommand(TAppSession session, TRequestInfo requestInfo)
        {
            var commands = _commands;
            CommandBase<TAppSession, TRequestInfo> command;
            if (commands != null && requestInfo.Key != null && commands.TryGetValue(requestInfo.Key, out command))
                command.ExecuteCommand(session, requestInfo);
            else
                session.InternalHandleUnknownRequest(requestInfo);
        }

        internal void ExecuteRequest(TAppSession session, TRequestInfo requestInfo)
        {
            ExecuteCommand(session, requestInfo);
        }

        internal void OnSessionClosed(TAppSession session, CloseReason reason)
        {
            lock (_lock)
            {
                _sessions.Remove(session);
            }

            var handler = SessionClosed;
            if (handler == null)
                return;

            try
            {
                handler(session, reason);
            }
            catch (Exception e)
            {
                Trace.WriteLine("SuperSocket SessionClosed handler failed: " + e);
            }
        }

        private async Task AcceptLoopAsync(TcpListener listener)
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = await listener.AcceptSocketAsync().ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    lock (_lock)
                    {
                        if (!_running || _listener != listener)
                            return;
                    }
                    continue;
                }
                catch (InvalidOperationException)
                {
                    // listener stopped
                    return;
                }

                StartSession(socket);
            }
        }

        private void StartSession(Socket socket)
        {
            TAppSession session;
            try
            {
                socket.NoDelay = true;
                session = new TAppSession();
                session.Initialize(this, socket, _receiveFilterFactory.CreateFilter());
            }
            catch (Exception e)
            {
                Trace.WriteLine("SuperSocket session creation failed: " + e);
                socket.Close();
                return;
            }

            lock (_lock)
            {
                if (!_running)
                {
                    socket.Close();
                    return;
                }
                _sessions.Add(session);
            }

            try
            {
                session.Start();

                var handler = NewSessionConnected;
                if (handler != null)
                    handler(session);
            }
            catch (Exception e)
            {
                Trace.WriteLine("SuperSocket session start failed: " + e);
                session.Close(CloseReason.ApplicationError);
                return;
            }

            // Own task, so a client that keeps sending cannot hold up the accept loop.
            Task.Run(() => session.ReceiveLoopAsync());
        }

        // One instance of each non-abstract CommandBase<TAppSession, TRequestInfo> subclass of the concrete
        // server type's assembly, by Name.
        private Dictionary<string, CommandBase<TAppSession, TRequestInfo>> LoadCommands()
        {
            Type[] types;
            try
            {
                types = GetType().Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Some types (e.g. UI ones) may not load here; the commands are among those that do.
                types = e.Types.Where(t => t != null).ToArray();
            }

            var baseType = typeof(CommandBase<TAppSession, TRequestInfo>);
            var commands = new Dictionary<string, CommandBase<TAppSession, TRequestInfo>>(StringComparer.Ordinal);

            foreach (var type in types)
            {
                if (type.IsAbstract || type.IsGenericTypeDefinition || !IsCommandType(baseType, type))
                    continue;
                if (type.GetConstructor(Type.EmptyTypes) == null)
                    continue;

                var command = (CommandBase<TAppSession, TRequestInfo>)Activator.CreateInstance(type);
                if (commands.ContainsKey(command.Name))
                    throw new InvalidOperationException("Duplicate command name: " + command.Name);

                commands.Add(command.Name, command);
            }

            return commands;
        }

        // A type whose base or fields come from an assembly that is not there (WPF under Mono) is not a command.
        private static bool IsCommandType(Type baseType, Type type)
        {
            try
            {
                return baseType.IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
            catch (System.IO.FileNotFoundException)
            {
                return false;
            }
        }
    }
}
