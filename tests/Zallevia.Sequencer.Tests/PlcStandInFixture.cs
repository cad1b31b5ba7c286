using System;
using System.IO;
using System.Net;
using System.Threading;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.PlcCommunication.Communication;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Xunit;
using Zallevia.Stubs;
using Zallevia.Windows.Ftp;

namespace Zallevia.Sequencer.Tests
{
    /// <summary>
    /// One PLC stand-in (stubs/PlcStandIn) on 127.0.0.2 for every test class of the "PLC"
    /// collection; its FTP root is a new temp folder, and its FTP server is started as the program
    /// starts it once connected. Test classes join with <c>[Collection(PlcCollection.Name)]</c>
    /// and take the fixture in their constructor.
    /// </summary>
    public sealed class PlcStandInFixture : IDisposable
    {
        /// <summary>
        /// The stand-in's address: scan reply, TCP 4444, telnet 23 and FTP 21.
        /// </summary>
        public const string Address = "127.0.0.2";

        private readonly PlcStandIn _plc = new PlcStandIn();

        public PlcStandInFixture()
        {
            Root = Start.TempFolder();
            _plc.Start(IPAddress.Parse(Address), Root);
            Assert.Equal(FileManagementErrors.Success, FTP_Manager.StartFTP_Server(Address));
        }

        /// <summary>
        /// The FTP root folder (the PLC's "/").
        /// </summary>
        public string Root { get; }

        /// <summary>
        /// ffx/codesys/prj/sequencer/app: the project on the PLC, empty at start.
        /// </summary>
        public string AppFolder => Path.Combine(Root, "ffx", "codesys", "prj", "sequencer", "app");

        /// <summary>
        /// ffx/codesys/prj/sequencer/res: the 13 resource CSVs that ship with the program.
        /// </summary>
        public string ResFolder => Path.Combine(Root, "ffx", "codesys", "prj", "sequencer", "res");

        /// <summary>
        /// Connects the service to the stand-in (TCP 4444) and waits until the connection stands.
        /// </summary>
        public static void Connect(IPlcCommunicationService plc)
        {
            plc.Connect(new ConnectionConfiguration { ConnectionAddress = Address, ConnectionPort = 4444 });
            Assert.True(SpinWait.SpinUntil(() => plc.ConnectionState == ConnectionState.Connected, 2000));
        }

        public void Dispose()
        {
            _plc.Dispose();
        }
    }

    /// <summary>
    /// The tests that talk to the PLC stand-in; they share its ports, so they run one after another.
    /// </summary>
    [CollectionDefinition(Name)]
    public sealed class PlcCollection : ICollectionFixture<PlcStandInFixture>
    {
        public const string Name = "PLC";
    }
}
