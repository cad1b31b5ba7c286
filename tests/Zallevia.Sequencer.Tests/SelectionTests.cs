/*
 * Exercises the project and project-list calls behind the selection pane, on projects built with
 * the start's services. Events are collected into lists so each test can check which change was
 * reported, in which order, and for which sequence or project.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity;
using Zallevia.Sequencer.Entities.Events;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    /// <summary>
    /// The calls the selection pane's commands make (039's view models read Application.Current,
    /// so they are not built here), with the services as the start registers them.
    /// </summary>
    public class SelectionTests
    {
        [Fact]
        public void AddAndDeleteSequence()
        {
            Project project = Start.NewProject(Start.Services().Resolve<IFilemanagementService>(), "Add");
            var changes = new List<ProjectChangeEventArgs>();
            project.ProjectChange += (sender, e) => changes.Add(e);

            // AddSequence raises one ProjectChange of type Added. A project that starts with
            // SubSeq_001 names the new sequence SubSeq_002.
            Assert.Equal(EntitiesErrors.NoErrors, project.AddSequence());
            Sequence added = changes.Single().Sequence;
            Assert.Equal((ListChangeType.Added, "SubSeq_002"), (changes[0].ChangeType, added.VisibleName));

            // Deleting raises Deleted with the very instance that was added, and leaves one
            // sequence.
            project.DeleteModule(added);
            Assert.Equal(ListChangeType.Deleted, changes[1].ChangeType);
            Assert.Same(added, changes[1].Sequence);
            Assert.Single(project.Sequences);

            project.AddSequence();
            // Once SubSeq_002 has been deleted, the next added sequence takes the name SubSeq_002
            // again.
            Assert.Equal("SubSeq_002", changes[2].Sequence.VisibleName);
        }

        [Fact]
        public void DeleteAndUnloadProject()
        {
            IUnityContainer container = Start.Services();
            var files = container.Resolve<IFilemanagementService>();
            var projects = container.Resolve<IProjectService>();
            Project project = Start.NewProject(files, "Gone");
            projects.AddProject(project);
            string path = Path.Combine(Start.TempFolder(), "Gone.fcz");
            Assert.Equal(FileManagementErrors.Ok, files.SaveFile(path, project));

            // DeleteFile removes the saved file from disk and reports None.
            Assert.Equal(FileManagementErrors.None, files.DeleteFile(project.SaveLocation));
            Assert.False(File.Exists(path));

            // The handler is attached only after the file is deleted, so Single checks that
            // DeleteProject alone raises exactly one Deleted change.
            var changes = new List<ProjectListChangeEventArgs>();
            projects.ProjectList.ProjectListChanged += (sender, e) => changes.Add(e);
            projects.DeleteProject(project);
            Assert.Equal(ListChangeType.Deleted, changes.Single().ChangeType);
            Assert.Empty(projects.ProjectList.Projects);
        }

        [Fact]
        public void SequenceRenameIsKept()
        {
            var files = Start.Services().Resolve<IFilemanagementService>();
            Project project = Start.NewProject(files, "Rename");
            project.AddSequence();
            string path = Path.Combine(Start.TempFolder(), "Rename.fcz");
            Assert.Equal(FileManagementErrors.Ok, files.SaveFile(path, project));

            // Renaming a sequence marks the project unsaved. Saving to the same path then writes
            // the new name, which the reopened file shows.
            project.Sequences.ElementAt(1).VisibleName = "Pick";
            Assert.False(project.Saved);

            Assert.Equal(FileManagementErrors.Ok, files.SaveFile(path, project));
            Assert.Equal(FileManagementErrors.Ok, files.OpenFile(path, out Project reopened));
            Assert.Equal("Pick", reopened.Sequences.ElementAt(1).VisibleName);
        }
    }
}
