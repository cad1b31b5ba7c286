using System.IO;
using System.Linq;
using System.Threading;
using Unity;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.PlcCommunication.Communication;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Sequencer.UiDialogDownload.ViewModels;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    /// <summary>
    /// The download's handler, store and rename step from the start's container (the dialog's view
    /// model takes the WPF window), against the PLC stand-in holding an uploaded project "Down1".
    /// </summary>
    [Collection(PlcCollection.Name)]
    public class DownloadTests
    {
        private readonly IUnityContainer _services = Start.Services();
        private readonly IFilemanagementService _files;
        private readonly DownloadSettingsStore _store;
        private readonly Project _uploaded;

        public DownloadTests(PlcStandInFixture plc)
        {
            _files = _services.Resolve<IFilemanagementService>();
            _uploaded = UploadTests.SavedProject(_files, "Down1");
            _uploaded.AddSequence();
            _files.SaveFile(_uploaded.SaveLocation, _uploaded);
            Assert.Equal(FileManagementErrors.Ok, _files.UploadFileToPlc(PlcStandInFixture.Address, _uploaded));
            _store = _services.Resolve<DownloadSettingsStore>();
            _store.DestinationPath = Start.TempFolder();
        }

        private string Destination(string name)
        {
            return Path.Combine(_store.DestinationPath, name + ".fcz");
        }

        /// <summary>
        /// The sequence names of the project stored at name.fcz in the destination, or of the
        /// uploaded project.
        /// </summary>
        private string[] Sequences(string name = null)
        {
            Project project = _uploaded;
            if (name != null)
                Assert.Equal(FileManagementErrors.Ok, _files.OpenFile(Destination(name), out project));
            return project.Sequences.Select(s => s.VisibleName).ToArray();
        }

        /// <summary>
        /// The projects on the PLC as the dialog's selection step gets them, while connected.
        /// </summary>
        private Project PlcProject()
        {
            var plc = _services.Resolve<IPlcCommunicationService>();
            PlcStandInFixture.Connect(plc);
            try
            {
                return Assert.Single(_services.Resolve<DownloadHandler>().GetPlcContent());
            }
            finally
            {
                plc.Disconnect();
            }
        }

        [Fact]
        public void DownloadStoresPlcProject()
        {
            Project project = PlcProject();
            Assert.Equal("Down1", project.Name);
            _store.SelectedProjects.Add(project);
            var handler = _services.Resolve<DownloadHandler>();

            Assert.Equal(FileManagementErrors.Ok, handler.SaveToDestination(project, _store));
            Assert.Equal(Sequences(), Sequences("Down1"));

            // Rename all keeps the file already there.
            _store.OverrideSettings.OverrideType = OverrideType.RenameAll;
            Assert.Equal(FileManagementErrors.Ok, handler.SaveToDestination(project, _store));
            Assert.Equal(Sequences(), Sequences("Down1"));
            Assert.Equal(Sequences(), Sequences("Down1_1"));
        }

        /// <summary>
        /// The rename step on a clash with an empty Down1.fcz in the destination.
        /// </summary>
        private RenameSettingsViewModel ClashStep()
        {
            _store.SelectedProjects.Add(PlcProject());
            File.WriteAllText(Destination("Down1"), "");
            var rename = _services.Resolve<RenameSettingsViewModel>();
            rename.InitViewModel(_store);
            Assert.True(rename.HasNext());
            rename.InitNext();
            return rename;
        }

        [Fact]
        public void ClashOverrideWritesFile()
        {
            RenameSettingsViewModel rename = ClashStep();

            rename.OverrideChoice = true;
            rename.PersistSettings();

            Assert.Equal(Sequences(), Sequences("Down1"));
        }

        [Fact]
        public void ClashRenameWritesNewName()
        {
            RenameSettingsViewModel rename = ClashStep();

            rename.RenameChoice = true;
            rename.NewName = "Down1b";
            rename.PersistSettings();

            Assert.Equal(Sequences(), Sequences("Down1b"));
            Assert.Equal(0, new FileInfo(Destination("Down1")).Length);
        }
    }
}
