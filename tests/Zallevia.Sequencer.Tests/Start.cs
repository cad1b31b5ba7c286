using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Unity;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    /// <summary>
    /// Builds what the tests use the way the start does.
    /// </summary>
    internal static class Start
    {
        /// <summary>
        /// The start's container with its service modules initialized.
        /// </summary>
        public static IUnityContainer Services()
        {
            IUnityContainer container = Bootstrapper.CreateContainer();
            Bootstrapper.InitializeModules(container, Bootstrapper.ServiceModules);
            return container;
        }

        /// <summary>
        /// A new empty folder for the files of one test.
        /// </summary>
        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "zseq-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The resource definition file (.frz) zipped from the CSVs that ship with the program.
        /// </summary>
        public static string ResourceDefinitionFile()
        {
            string path = Path.Combine(TempFolder(), "CECC-X-M1.frz");
            ZipFile.CreateFromDirectory(Path.Combine(AppContext.BaseDirectory, "ResourceDefinition"), path);
            return path;
        }

        /// <summary>
        /// A new project made from the shipped resource definition, as New (local) makes it.
        /// </summary>
        public static Project NewProject(IFilemanagementService files, string name)
        {
            Assert.Equal(FileManagementErrors.Ok, files.CreateNewFileLocal(ResourceDefinitionFile(), name, out Project project));
            return project;
        }

        /// <summary>
        /// Saves the project to a new folder and opens the saved file again.
        /// </summary>
        public static Project SaveAndOpen(IFilemanagementService files, Project project)
        {
            string path = Path.Combine(TempFolder(), project.Name + ".fcz");
            Assert.Equal(FileManagementErrors.Ok, files.SaveFile(path, project));
            Assert.Equal(FileManagementErrors.Ok, files.OpenFile(path, out Project reopened));
            return reopened;
        }

        public static IArgumentType Argument(this ResourceType list, int index)
        {
            return list.ArgumentList.Single(a => a.Index == index);
        }
    }
}
