using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Unity;
using Zallevia.Scan;
using Zallevia.Scan.GenericMulticast;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.PlcCommunication.Communication;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Sequencer.ServiceScanNetwork.Interface;
using Zallevia.Sequencer.UiStatusBar.ViewModels;
using Zallevia.Sys.Persistance;
using Zallevia.Windows.Ftp;
using Zallevia.Windows.Tcp.Communication;
using Xunit;
using Zallevia.Stubs;

namespace Zallevia.Sequencer.Tests
{
    /// <summary>
    /// Every class in this collection shares one fixture instance, and xUnit does not run tests of
    /// one collection in parallel, so the fixture's PLC is never driven by two tests at once.
    /// </summary>
    [Collection(PlcCollection.Name)]
    public class ConnectTests
    {
        /// <summary>
        /// Only the last test reads this field, to find the resource folder the fixture serves.
        /// </summary>
        private readonly PlcStandInFixture _plc;

        public ConnectTests(PlcStandInFixture plc)
        {
            _plc = plc;
        }

        /// <summary>
        /// Only the address changes between tests; every connection uses port 4444.
        /// </summary>
        private static ConnectionConfiguration Configuration(string address)
        {
            return new ConnectionConfiguration { ConnectionAddress = address, ConnectionPort = 4444 };
        }

        [Fact]
        public void ScanFindsThePlc()
        {
            // The service sets the storage; the scan itself runs as NetworkScanService.ScanTask does
            // (its events go through the WPF dispatcher).
            Start.Services().Resolve<INetworkScanService>();
            // Written after the service has been resolved, so the scan is pointed at the fixture's
            // address.
            StorageManager.Storage.SetValue("ScanTarget", PlcStandInFixture.Address);
            var devices = new List<ScanInformationVar>();
            var scanning = new List<bool>();

            using (var container = new ScanHandlerContainer(true, false))
            {
                var multicast = new ScanHandler { EnableFirmwareDownload = false };
                multicast.DeviceScanned += (sender, args) => devices.Add(args.Device);
                container.AddControl(multicast);
                // Records the value of Scanning at each change, so the expected list { true, false
                // } means exactly one start and one end.
                container.ScanningChanged += (sender, args) => scanning.Add(container.Scanning);
                // Scan has to finish before the block ends, because the assertions after it read
                // the collected lists directly.
                container.Scan();
            }

            // Assert.Single fails if no device or more than one device answered.
            ScanInformationVar device = Assert.Single(devices);
            Assert.Equal(IPAddress.Parse(PlcStandInFixture.Address), device.IPAddress);
            Assert.Equal("PlcStandIn", device.DeviceName);
            Assert.Equal(new[] { true, false }, scanning);
        }

        [Fact]
        public void ConnectShowsPlcStartsFtpAndDisconnects()
        {
            // A PLC of its own, whose FTP server nobody has started yet.
            const string address = "127.0.0.4";
            using var fresh = new PlcStandIn();
            fresh.Start(IPAddress.Parse(address), Start.TempFolder());
            IUnityContainer services = Start.Services();
            var plc = services.Resolve<IPlcCommunicationService>();
            var files = services.Resolve<IFilemanagementService>();
            var statusBar = services.Resolve<StatusBarViewModel>();
            // The handler is attached before Connect, so a Connected state raised early is not
            // lost.
            var connected = new ManualResetEventSlim();
            plc.ConnectionStateChanged += (sender, state) =>
            {
                if (state == ConnectionState.Connected)
                    connected.Set();
            };
            // A listing fails with Error while this PLC's FTP server is down, so the Ok at the end
            // can only come from the server that the test starts.
            Assert.Equal(FileManagementErrors.Error, files.GetPlcProjectList(address, out _));

            plc.Connect(Configuration(address));

            // Wait returns false after 2000 ms, which fails the test instead of leaving it
            // hanging.
            Assert.True(connected.Wait(2000));
            Assert.Equal("Connected to " + address, statusBar.PlcConnectionStateText);
            // The loop asks for the point-to-point mode and reads it back from the PLC.
            Assert.True(SpinWait.SpinUntil(() => plc.PlcState.CurrentOpMode == OpMode.ModeAdjustPosition, 2000));
            // The toolbar starts the PLC's FTP server once connected.
            Assert.Equal(FileManagementErrors.Success, FTP_Manager.StartFTP_Server(plc.CurrentConnectionConfiguration.ConnectionAddress));
            // Listing reports Ok, while starting the server reports Success; they are different
            // values of the same enum.
            Assert.Equal(FileManagementErrors.Ok, files.GetPlcProjectList(address, out _));

            plc.Disconnect();
            // Asserted right after Disconnect, so the status text has to be updated before
            // Disconnect returns.
            Assert.Equal("Disconnected", statusBar.PlcConnectionStateText);
        }

        [Fact]
        public void RefusedConnectReportsError()
        {
            var plc = Start.Services().Resolve<IPlcCommunicationService>();
            var error = new ManualResetEventSlim();
            plc.ConnectionError += (sender, type) => error.Set();

            plc.Connect(Configuration("127.0.0.3"));

            Assert.True(error.Wait(2000));
            Assert.Equal(ConnectionState.Disconnected, plc.ConnectionState);

            // An address that is no IP address is refused the same way.
            error.Reset();
            // Without the Reset above, the event would still be set from the first attempt and
            // this wait would pass at once.
            plc.Connect(Configuration("plc"));
            Assert.True(error.Wait(2000));
            Assert.Equal(ConnectionState.Disconnected, plc.ConnectionState);
        }

        [Fact]
        public void ReplyCutShortIsNoResponse()
        {
            // Port 0 lets the operating system pick a free port, which is read back from
            // LocalEndpoint for the connect.
            var listener = new TcpListener(IPAddress.Parse("127.0.0.6"), 0);
            listener.Start();
            var connection = new WindowsSocketConnection();
            var connected = new ManualResetEventSlim();
            connection.ConnectAsync(new ConnectionConfiguration { ConnectionAddress = "127.0.0.6", ConnectionPort = ((IPEndPoint)listener.LocalEndpoint).Port },
                success => connected.Set());
            // AcceptTcpClient blocks until ConnectAsync reaches the listener; disposing the peer
            // after writing closes the connection with only two bytes sent.
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                Assert.True(connected.Wait(2000));
                peer.GetStream().Write(new byte[] { 1, 2 }, 0, 2);
            }
            listener.Stop();

            // Five bytes are asked for but only two arrive before the close, so Read has to return
            // null and leave the connection Disconnected.
            Assert.Null(connection.Read(5));
            Assert.Equal(ConnectionState.Disconnected, connection.ConnectionState);
        }

        [Fact]
        public void NewProjectReadsResourcesFromPlc()
        {
            var files = Start.Services().Resolve<IFilemanagementService>();

            // The project's resource table is filled from the definitions that the fixture's PLC
            // serves over FTP.
            Assert.Equal(FileManagementErrors.Ok, files.CreateNewFileFtp(PlcStandInFixture.Address, "Remote1", out Project project));

            Assert.Equal("Remote1", project.Name);
            project.ResourceTable.GetArgumentList("Input", out ResourceType inputs);
            // MaxIndex must be one less than the line count of Input.csv; for example, a file of
            // 23 lines gives 22.
            Assert.Equal(File.ReadAllLines(Path.Combine(_plc.ResFolder, "Input.csv")).Length - 1, inputs.MaxIndex);
        }
    }
}
