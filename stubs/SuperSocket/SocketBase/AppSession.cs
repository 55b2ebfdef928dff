// Replacement for SuperSocket 1.6 (SuperSocket.SocketBase), written for this project from its callers.
// Not the original library: only the members the screen device uses.
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SuperSocket.SocketBase.Protocol;

namespace SuperSocket.SocketBase
{
    /// <summary>
    /// One connected TCP client of an AppServer. The server makes it (new()), starts it, and reads from it;
    /// requests go through the session's receive filter to the server's ExecuteCommand.
    /// </summary>
    public abstract class AppSession<TAppSession, TRequestInfo>
        where TAppSession : AppSession<TAppSession, TRequestInfo>, new()
        where TRequestInfo : class, IRequestInfo
    {
        private const int ReceiveBufferSize = 16 * 1024;

        private Socket _socket;
        private IReceiveFilter<TRequestInfo> _filter;
        private int _closed;
        private volatile bool _connected;

        /// <summary>
        /// The server this session belongs to.
        /// </summary>
        public AppServer<TAppSession, TRequestInfo> AppServer { get; private set; }

        /// <summary>
        /// The client's address and port.
        /// </summary>
        public IPEndPoint RemoteEndPoint { get; private set; }

        /// <summary>
        /// True from the start of the session until it is closed.
        /// </summary>
        public bool Connected
        {
            get { return _connected; }
        }

        internal void Initialize(AppServer<TAppSession, TRequestInfo> appServer, Socket socket, IReceiveFilter<TRequestInfo> filter)
        {
            AppServer = appServer;
            _socket = socket;
            _filter = filter;
            RemoteEndPoint = socket.RemoteEndPoint as IPEndPoint;
            _connected = true;
        }

        /// <summary>
        /// Called once the session is set up, before its first request.
        /// </summary>
        protected virtual void OnSessionStarted()
        {
        }

        /// <summary>
        /// Called when a command throws; closes the session with CloseReason.ApplicationError.
        /// </summary>
        protected virtual void HandleException(Exception e)
        {
            Close(CloseReason.ApplicationError);
        }

        /// <summary>
        /// Called for a request whose key no command handles.
        /// </summary>
        protected virtual void HandleUnknownRequest(TRequestInfo requestInfo)
        {
        }

        /// <summary>
        /// Sends data[offset .. offset + length) whole. Does nothing when the session is not connected;
        /// a socket failure closes the session (CloseReason.SocketError).
        /// </summary>
        public virtual void Send(byte[] data, int offset, int length)
        {
            TrySend(data, offset, length);
        }

        /// <summary>
        /// Sends data[offset .. offset + length) whole; false when the session is not connected or the send failed.
        /// </summary>
        public virtual bool TrySend(byte[] data, int offset, int length)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (offset < 0 || length < 0 || offset + length > data.Length)
                throw new ArgumentOutOfRangeException(nameof(length));

            var socket = _socket;
            if (!_connected || socket == null)
                return false;

            try
            {
                lock (socket)
                {
                    var sent = 0;
                    while (sent < length)
                        sent += socket.Send(data, offset + sent, length - sent, SocketFlags.None);
                }
                return true;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
            catch (SocketException)
            {
                Close(CloseReason.SocketError);
                return false;
            }
        }

        /// <summary>
        /// Closes the connection. Only the first call counts: it raises the server's SessionClosed with its reason.
        /// </summary>
        public virtual void Close(CloseReason reason)
        {
            if (Interlocked.Exchange(ref _closed, 1) != 0)
                return;

            _connected = false;

            var socket = _socket;
            if (socket != null)
            {
                try
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                    // already gone
                }

                try
                {
                    socket.Close();
                }
                catch (Exception)
                {
                    // already gone
                }
            }

            var server = AppServer;
            if (server != null)
                server.OnSessionClosed((TAppSession)this, reason);
        }

        internal void Start()
        {
            OnSessionStarted();
        }

        /// <summary>
        /// Reads until the connection ends, feeding the filter and handing complete requests to the server.
        /// </summary>
        internal async Task ReceiveLoopAsync()
        {
            var buffer = new byte[ReceiveBufferSize];
            var socket = _socket;

            try
            {
                while (_connected)
                {
                    int read;
                    try
                    {
                        read = await Task.Factory.FromAsync(
                            (callback, state) => socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, callback, state),
                            socket.EndReceive, null).ConfigureAwait(false);
                    }
                    catch (ObjectDisposedException)
                    {
                        Close(CloseReason.ClientClosing);
                        return;
                    }
                    catch (SocketException e)
                    {
                        Close(IsClientClosing(e.SocketErrorCode) ? CloseReason.ClientClosing : CloseReason.SocketError);
                        return;
                    }

                    if (read <= 0)
                    {
                        Close(CloseReason.ClientClosing);
                        return;
                    }

                    if (!ProcessReceived(buffer, read))
                        return;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("SuperSocket session receive failed: " + e);
                Close(CloseReason.Unknown);
            }
        }

        private static bool IsClientClosing(SocketError error)
        {
            return error == SocketError.ConnectionReset
                || error == SocketError.ConnectionAborted
                || error == SocketError.Shutdown
                || error == SocketError.OperationAborted
                || error == SocketError.Interrupted;
        }

        // Returns false when the session was closed while processing.
        private bool ProcessReceived(byte[] buffer, int count)
        {
            var offset = 0;
            var length = count;

            while (length > 0)
            {
                TRequestInfo request;
                int rest;
                try
                {
                    request = _filter.Filter(buffer, offset, length, out rest);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("SuperSocket receive filter failed: " + e);
                    Close(CloseReason.ProtocolError);
                    return false;
                }

                if (_filter.State == FilterState.Error)
                {
                    Close(CloseReason.ProtocolError);
                    return false;
                }

                if (request != null)
                    ExecuteRequest(request);

                if (!_connected)
                    return false;

                offset += length - rest;
                length = rest;
            }

            return true;
        }

        private void ExecuteRequest(TRequestInfo request)
        {
            try
            {
                AppServer.ExecuteRequest((TAppSession)this, request);
            }
            catch (Exception e)
            {
                try
                {
                    HandleException(e);
                }
                catch (Exception inner)
                {
                    Trace.WriteLine("SuperSocket HandleException failed: " + inner);
                    Close(CloseReason.ApplicationError);
                }
            }
        }

        internal void InternalHandleUnknownRequest(TRequestInfo requestInfo)
        {
            HandleUnknownRequest(requestInfo);
        }
    }
}
