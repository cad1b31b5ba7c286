using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Unity;
using Zallevia.Sequencer.Entities.Interface;
using Zallevia.Sequencer.Entities.Logic;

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

        public static IArgumentType Argument(this ResourceType list, int index)
        {
            return list.ArgumentList.Single(a => a.Index == index);
        }
    }
}
