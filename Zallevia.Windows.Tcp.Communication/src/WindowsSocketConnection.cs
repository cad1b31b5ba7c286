/*
 * Opens, uses and closes one TCP client socket to a PLC endpoint, and reports its status through
 * ConnectionState, ConnectionStateChanged and ConnectionError. ConnectAsync stores the
 * configuration and sets Connecting. ConnectInternal then builds the socket and starts
 * BeginConnect, and ConnectCallback finishes the attempt and passes the result to the caller's
 * callback. Send and Read share the _client field and lock on the socket object. When they hit a
 * not-connected or lost-connection error they close the socket through Disconnect, which also
 * clears the field. AbortConnect sets a flag that ConnectCallback checks, so a pending connect
 * ends without an error event.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Zallevia.Sequencer.PlcCommunication.Communication;


namespace Zallevia.Windows.Tcp.Communication
{
    /// <summary>
    /// Travels through BeginConnect as its async state, so ConnectCallback knows which socket and
    /// which callback the result belongs to.
    /// </summary>
    public class ConnectAsyncState
    {
        /// <summary>
        /// The socket this attempt was started on; ConnectCallback compares it with _client to see
        /// whether that field has since been replaced or cleared.
        /// </summary>
        public Socket                     Client;

        public ConnectionCallback ConnectionCallBack;

    }

    public class WindowsSocketConnection : ITcpConnection
    {
        private Socket _client;
        /// <summary>
        /// Set by AbortConnect and cleared by ConnectAsync; when set, ConnectCallback skips
        /// EndConnect and raises no ConnectionDenied event.
        /// </summary>
        private bool _connectAborted;
        private bool _connectionActive;
        private int _reconnectCount;

        public event EventHandler<ConnectionErrorType> ConnectionError;
        public event EventHandler                      ConnectionStateChanged;

        public ConnectionState ConnectionState { get; set; }

        public ConnectionConfiguration CurrentConnectionConfiguration { get; set; }

        public WindowsSocketConnection()
        {
            this.ConnectionState = ConnectionState.Disconnected;
        }

        /// <summary>
        /// The state becomes Connecting and the event fires before any socket exists; the callback
        /// later gets true or false, either from ConnectCallback or from ConnectInternal if setup
        /// throws.
        /// </summary>
        public void ConnectAsync(ConnectionConfiguration connectionConfig,
                                 ConnectionCallback      callback)
        {
            this.CurrentConnectionConfiguration =  connectionConfig;

            _connectAborted    = false;
            this.ConnectionState = ConnectionState.Connecting;
            this.ConnectionStateChanged?.Invoke(this, new EventArgs());
            ConnectInternal(callback);
        }
        
        /// <summary>
        /// The flag is set before the socket is closed, so when the pending BeginConnect completes,
        /// ConnectCallback takes the aborted path and only calls back with false.
        /// </summary>
        public void AbortConnect()
        {
            _connectionActive = false;
            _connectAborted   = true;
            this.Disconnect();
        }

        public void Disconnect()
        {
            if (_client != null)
            {
                // Locking on the socket object lets a Send or Read already holding this socket
                // finish before it is closed and the field is set to null.
                lock (_client)
                {
                    Disconnect(_client);
                    _client = null;
                }
            }
        }

        /// <summary>
        /// Each step is wrapped on its own, so a failure such as Shutdown on a socket that never
        /// connected still lets Close, the state change and the event run; with a null socket only
        /// the state change and the event happen.
        /// </summary>
        public void Disconnect(Socket client)
        {
            _connectionActive = false;
            
            try
            {
                client?.Shutdown(SocketShutdown.Send);
            }
            catch (Exception)
            {
            }

            try
            {
                client?.Disconnect(false);
            }
            catch (Exception)
            {
            }

            try
            {
                client?.Close();
            }
            catch (Exception)
            {
            }

            this.ConnectionState = ConnectionState.Disconnected;
            this.ConnectionStateChanged?.Invoke(this, new EventArgs());
        }

        public void Send(byte[] bytes)
        {
            // When there is no socket, errorState stays NotConnected, so the call ends in
            // Disconnect and raises ConnectionStateChanged without a ConnectionError.
            var errorState = SocketError.NotConnected;

            if (_client != null)
            {
                lock (_client)
                {
                    // Checked again inside the lock because Disconnect on another thread may have
                    // cleared the field after the outer check.
                    if (_client != null)
                        _client.Send(bytes, 0, bytes.Length, SocketFlags.None, out errorState);
                }
            }

            // A plain not-connected result closes quietly, while the lost-link errors below also
            // raise NoResponseFromPlc before closing.
            if (errorState.HasFlag(SocketError.NotConnected))
            {
                this.ConnectionState = ConnectionState.Disconnected;
                Disconnect();
            }
            else if (errorState.HasFlag(SocketError.ConnectionReset) ||
                     errorState.HasFlag(SocketError.HostDown)        ||
                     errorState.HasFlag(SocketError.HostUnreachable) ||
                     errorState.HasFlag(SocketError.NetworkDown)     ||
                     errorState.HasFlag(SocketError.NetworkUnreachable) ||
                     errorState.HasFlag(SocketError.Disconnecting)      ||
                     errorState.HasFlag(SocketError.Shutdown))
            {
                this.ConnectionState = ConnectionState.Disconnected;
                this.ConnectionError?.Invoke(this, ConnectionErrorType.NoResponseFromPlc);
                Disconnect();
            }
        }
        
        /// <summary>
        /// Returns exactly size bytes or null. For example, with size 8, parts of 5 and 3 bytes add
        /// up to 8 and the buffer is returned; if the peer closes after the 5, the next Receive
        /// gives 0, received stays at 5, and the short-read branch closes the socket and returns
        /// null.
        /// </summary>
        public byte[] Read(int size)
        {
            var buffer = new byte[size];
            var received = 0;
            var errorState = SocketError.NotConnected;
            if (_client == null)
            {
                return null;
            }

            lock (_client)
            {
                if (_client != null)
                {
                    // This branch returns null without closing the socket, unlike the error
                    // branches below.
                    if (!_client.Connected)
                    {
                        this.ConnectionState = ConnectionState.Disconnected;
                        this.ConnectionStateChanged?.Invoke(this, new EventArgs());
                        return null;
                    }

                    // A stream may deliver the bytes in parts. A part of 0 bytes means the peer
                    // closed, and a timeout ends the reading too.
                    int count;
                    do
                    {
                        count = _client.Receive(buffer, received, size - received, SocketFlags.None, out errorState);
                        received += count;
                    } while (count > 0 && received < size && errorState == SocketError.Success);
                }
            }

            if (errorState.HasFlag(SocketError.NotConnected))
            {
                this.ConnectionState = ConnectionState.Disconnected;
                Disconnect();
                return null;
            }
            else if (received < size ||
                     errorState.HasFlag(SocketError.ConnectionReset) ||
                     errorState.HasFlag(SocketError.HostDown)        ||
                     errorState.HasFlag(SocketError.HostUnreachable) ||
                     errorState.HasFlag(SocketError.NetworkDown)     ||
                     errorState.HasFlag(SocketError.NetworkUnreachable) ||
                     errorState.HasFlag(SocketError.Disconnecting)      ||
                     errorState.HasFlag(SocketError.Shutdown))
            {
                // Too few bytes count as no response, like a lost connection.
                this.ConnectionState = ConnectionState.Disconnected;
                this.ConnectionError?.Invoke(this, ConnectionErrorType.NoResponseFromPlc);
                Disconnect();
                return null;
            }

            return buffer;
        }

        /// <summary>
        /// IPAddress.Parse needs a literal address, and IPEndPoint rejects an out-of-range port;
        /// either failure ends in the catch. The 1500 ms timeouts limit each single Send or Receive
        /// call, and that limit is what ends a Read loop when the PLC stops answering.
        /// </summary>
        private void ConnectInternal(ConnectionCallback callback)
        {
            try
            {
                var endpoint = new IPEndPoint(IPAddress.Parse(this.CurrentConnectionConfiguration.ConnectionAddress),
                                              this.CurrentConnectionConfiguration.ConnectionPort);
                // create a TCP/IP socket
                _client = new Socket
                (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                {
                    ReceiveTimeout = 1500,
                    SendTimeout    = 1500,
                };
                var connectionState = new ConnectAsyncState()
                                      {
                                          Client = _client, ConnectionCallBack = callback
                                      };

                // ConnectInternal returns right away; the outcome is handled in ConnectCallback
                // once the attempt completes.
                _client.BeginConnect(endpoint, ConnectCallback, connectionState);
            
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                // Reported like a refused connect, so the state leaves Connecting.
                Disconnect(_client);
                this.ConnectionError?.Invoke(this, ConnectionErrorType.ConnectionDenied);
                callback.Invoke(false);
            }
        }

        /// <summary>
        /// Runs when the attempt finishes, including when AbortConnect or Disconnect closed the
        /// socket while it was pending.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            var connectionState = (ConnectAsyncState)ar.AsyncState;
            try 
            { 
                var client = connectionState.Client; 
                if (!_connectAborted)
                {
                    try
                    {
                        client.EndConnect(ar);
                    }
                    catch (Exception)
                    {
                    }
                }

                // A different or null _client means a later ConnectAsync or a Disconnect took
                // over, so this older socket is closed and its callback is not invoked.
                if (_client != client)
                {
                    this.Disconnect(client);
                    return;
                }
                if (_connectAborted || !client.Connected)
                {
                    Disconnect(client);
                    _connectionActive = false;
                    // A refused or failed connect is reported; an aborted one stays silent.
                    if (!_connectAborted)
                        this.ConnectionError?.Invoke(this, ConnectionErrorType.ConnectionDenied);
                    connectionState.ConnectionCallBack.Invoke(false);
                    return;
                }
                Console.WriteLine("Socket connected to {0}", client.RemoteEndPoint);
                _connectionActive      = true;
                this.ConnectionState = ConnectionState.Connected;
                // The callback learns of the connection before the ConnectionStateChanged event is
                // raised.
                connectionState.ConnectionCallBack.Invoke(_client.Connected);
                this.ConnectionStateChanged?.Invoke(this, new EventArgs());
            } 
            catch (Exception e) 
            { 
                // Any other exception, for example one from reading RemoteEndPoint, is reported as
                // a denied connect and the callback gets false.
                this.ConnectionError?.Invoke(this,ConnectionErrorType.ConnectionDenied);
                connectionState.ConnectionCallBack.Invoke(false);
                Console.WriteLine(e.ToString()); 
            }
        }
    }
}
