using System.IO;
using System.Linq;
using Unity;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    /// <summary>
    /// UploadHandler's service calls (its constructor needs the WPF main window): a saved project
    /// sent to the PLC stand-in's app folder.
    /// </summary>
    [Collection(PlcCollection.Name)]
    public class UploadTests
    {
        private readonly PlcStandInFixture _plc;

        public UploadTests(PlcStandInFixture plc)
        {
            _plc = plc;
        }

        /// <summary>
        /// A new project from the shipped resource definition, saved as name.fcz in a new folder.
        /// </summary>
        internal static Project SavedProject(IFilemanagementService files, string name)
        {
            Project project = Start.NewProject(files, name);
            Assert.Equal(FileManagementErrors.Ok, files.SaveFile(Path.Combine(Start.TempFolder(), name + ".fcz"), project));
            return project;
        }

        private string[] AppFiles()
        {
            return Directory.GetFiles(_plc.AppFolder).Select(Path.GetFileName).ToArray();
        }

        [Fact]
        public void UploadReplacesPlcProject()
        {
            var files = Start.Services().Resolve<IFilemanagementService>();
            Project up1 = SavedProject(files, "Up1");

            Assert.Equal(FileManagementErrors.NoFileManagementErrors, files.UploadFileToPlc(PlcStandInFixture.Address, up1));
            Assert.Subset(AppFiles().ToHashSet(), new[] { "Up1.fcz", "PRG_0001.CSV", "VARIABLE.CSV", "Input.csv" }.ToHashSet());
            Assert.Equal(FileManagementErrors.Ok, files.GetPlcProjectList(PlcStandInFixture.Address, out var projects));
            Assert.Equal("Up1", Assert.Single(projects).Name);

            // The deletes of the old project log in with their own password literal.
            Assert.Equal(FileManagementErrors.Ok, files.UploadFileToPlc(PlcStandInFixture.Address, SavedProject(files, "Up2")));
            Assert.Contains("Up2.fcz", AppFiles());
            Assert.DoesNotContain("Up1.fcz", AppFiles());
        }

        [Fact]
        public void UploadUsesChosenNameAndClosesProjectFile()
        {
            var files = Start.Services().Resolve<IFilemanagementService>();
            Project project = SavedProject(files, "Up3");

            Assert.Equal(FileManagementErrors.Ok, files.UploadFileToPlc(PlcStandInFixture.Address, project, "Other"));

            Assert.Contains("Other.fcz", AppFiles());
            Assert.Equal(FileManagementErrors.Ok, files.SaveFile(project.SaveLocation, project));
        }
    }
}
