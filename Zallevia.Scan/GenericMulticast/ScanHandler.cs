using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Zallevia.Sys.Persistance;

namespace Zallevia.Scan.GenericMulticast
{
    /// <summary>
    /// Finds devices with one UDP probe: sends <c>ZSCAN;1</c> to the target and collects the
    /// answers <c>ZSCAN;1;&lt;DeviceName&gt;;&lt;MAC&gt;</c> for one second. The target is the setting
    /// <c>ScanTarget</c> (<c>address[:port]</c>), read at each scan; without it, the multicast group
    /// 239.255.42.42:4445 with a time to live of 1.
    /// </summary>
    public class ScanHandler
    {
        #region Fields

        private const string DefaultTarget = "239.255.42.42:4445";
        private const int DefaultPort = 4445;
        private const int AnswerTime = 1000;

        private Socket _socket;
        private volatile bool _closed;

        #endregion

        #region Events

        public event EventHandler<ScannedDeviceEventArgs> DeviceScanned;

        #endregion

        #region Properties

        /// <summary>
        /// Stored only; the scan does not use it.
        /// </summary>
        public bool EnableFirmwareDownload { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Sends the probe and raises <see cref="DeviceScanned"/> once for each address that
        /// answers. A socket error or <see cref="Close"/> ends the scan.
        /// </summary>
        internal void Scan()
        {
            IPEndPoint target = IPEndPoint.Parse(StorageManager.Storage.GetValue("ScanTarget", DefaultTarget));
            if (target.Port == 0)
                target.Port = DefaultPort;

            try
            {
                using (_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    // Keeps a multicast probe in the local network; no effect on a unicast target.
                    _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 1);

                    _socket.SendTo(Encoding.ASCII.GetBytes("ZSCAN;1"), target);

                    var answered = new HashSet<IPAddress>();
                    var buffer = new byte[512];
                    DateTime end = DateTime.UtcNow.AddMilliseconds(AnswerTime);
                    for (TimeSpan left = end - DateTime.UtcNow; left > TimeSpan.Zero && !_closed; left = end - DateTime.UtcNow)
                    {
                        _socket.ReceiveTimeout = Math.Max(1, (int)left.TotalMilliseconds);
                        EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                        int length = _socket.ReceiveFrom(buffer, ref sender);

                        string[] parts = Encoding.UTF8.GetString(buffer, 0, length).Split(';');
                        IPAddress source = ((IPEndPoint)sender).Address;
                        if (parts.Length == 4 && parts[0] == "ZSCAN" && parts[1] == "1" && !_closed && answered.Add(source))
                        {
                            DeviceScanned?.Invoke(this, new ScannedDeviceEventArgs(new ScanInformationVar
                            {
                                DeviceName = parts[2],
                                MAC = parts[3],
                                IPAddress = source,
                                Address = source.ToString()
                            }));
                        }
                    }
                }
            }
            catch (SocketException)
            {
                // The answer time is over (TimedOut), the socket was closed or the probe could not
                // be sent: the scan ends with what it found.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Closes the socket of a running scan.
        /// </summary>
        internal void Close()
        {
            _closed = true;
            _socket?.Close();
        }

        #endregion
    }
}
