/*
 * Round-trips projects through the file service of the start's container. Each test makes a
 * project from the shipped resource definition, fills in resources and sequence lines, saves it as
 * .fcz, opens it again and compares. The Parameter helper builds each sequence-line instruction by
 * looking up a command by name in the line's table. Together the tests cover argument values, Goto
 * targets across lines, default names and counts, CNC files carried inside the archive, pallet
 * fields, and a save that is refused for an argument error.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Unity;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    public class ProjectFileTests
    {
        /// <summary>
        /// Picks the command of the given group whose name matches exactly; Single throws, and so
        /// fails the test, if the table has none or more than one. Value is set only when one is
        /// passed, so instructions such as Goto keep the parameter's own default.
        /// </summary>
        private static SequenceParameter Parameter(SequenceLine line, InstructionTypes group, string command, Entities.Interface.IArgumentType argument, string value = null)
        {
            var parameter = new SequenceParameter(null)
            {
                CommandType = line.Table.GetCommands(group).Single(c => c.Name == command),
                ArgumentType = argument
            };
            if (value != null)
            {
                parameter.Value = value;
            }
            return parameter;
        }

        [Fact]
        public void SaveAndOpenKeepProject()
        {
            var files = Start.Services().Resolve<IFilemanagementService>();
            Assert.Equal(FileManagementErrors.Ok, files.CreateNewFileLocal(Start.ResourceDefinitionFile(), "Keep", out Project project));
            ResourceTable resources = project.ResourceTable;
            resources.GetArgumentList("Flag", out ResourceType flags);
            resources.GetArgumentList("Integer", out ResourceType integers);
            resources.GetArgumentList("Position", out ResourceType positions);
            // Arguments are added by index and name. Argument(index), from Start, finds them again
            // by index and throws if the index is absent.
            flags.AddArgument(3, "Door closed");
            integers.AddArgument(2, "Count");
            ((Integer)integers.Argument(2)).Value = 42;
            positions.AddArgument(1, "Pick");
            var pick = (Position)positions.Argument(1);
            pick.X = 1.5;
            pick.Y = 2.25;
            pick.Z = -3;

            project.AddSequence();
            // A new project holds one sequence, so index 1 is the one just added. The two
            // AddSequence calls on it give it the lines Step 2 and Step 3 after its Step 1.
            Sequence second = project.Sequences.ElementAt(1);
            second.AddSequence("Step 2");
            second.AddSequence("Step 3");
            SequenceLine[] lines = second.SequenceLines.ToArray();
            lines[0].FirstCondition = Parameter(lines[0], InstructionTypes.Compare, "Equal", flags.Argument(3), "true");
            // The Goto's argument is the third line's tag itself. After reopening, Assert.Same
            // checks that this reference was rebuilt to point at the reopened line's own tag
            // object.
            lines[0].Operation = Parameter(lines[0], InstructionTypes.Operation, "Goto", lines[2].Tag);
            lines[1].Operation = Parameter(lines[1], InstructionTypes.Operation, "Move to Position", pick);
            lines[2].AfterOperation = Parameter(lines[2], InstructionTypes.AfterOperation, "Let", integers.Argument(2), "7");

            string path = Path.Combine(Start.TempFolder(), "Keep.fcz");
            Assert.Equal(FileManagementErrors.Ok, files.SaveFile(path, project));
            Assert.Equal(FileManagementErrors.Ok, files.OpenFile(path, out Project reopened));

            // Sequence names are compared in order, so the file must also keep the order of the
            // sequences.
            Assert.Equal(project.Sequences.Select(s => s.VisibleName), reopened.Sequences.Select(s => s.VisibleName));
            SequenceLine[] read = reopened.Sequences.ElementAt(1).SequenceLines.ToArray();
            Assert.Equal(3, read.Length);
            Assert.Equal(new[] { "Step 1", "Step 2", "Step 3" }, read.Select(l => l.Tag.Name));
            Assert.Equal("Door closed", read[0].FirstCondition.ArgumentType.Name);
            // The condition keeps its command's sub-index and value flag as well as its name.
            Assert.Equal(1, read[0].FirstCondition.CommandType.SubIndex);
            Assert.True(read[0].FirstCondition.CommandType.HasValue);
            Assert.Equal("true", read[0].FirstCondition.Value);
            Assert.Equal("Goto", read[0].Operation.CommandType.Name);
            Assert.Same(read[2].Tag, read[0].Operation.ArgumentType);
            Assert.Equal("Pick", read[1].Operation.ArgumentType.Name);
            Assert.Equal("Let", read[2].AfterOperation.CommandType.Name);
            Assert.Equal("Count", read[2].AfterOperation.ArgumentType.Name);
            Assert.Equal("7", read[2].AfterOperation.Value);

            reopened.ResourceTable.GetArgumentList("Integer", out ResourceType readIntegers);
            reopened.ResourceTable.GetArgumentList("Position", out ResourceType readPositions);
            Assert.Equal(42, ((Integer)readIntegers.Argument(2)).Value);
            var readPick = (Position)readPositions.Argument(1);
            // One tuple compares the position's name and all three coordinates, including the
            // negative Z.
            Assert.Equal(("Pick", 1.5, 2.25, -3.0), (readPick.Name, readPick.X, readPick.Y, readPick.Z));
        }

        [Fact]
        public void NewSaveAsOpen()
        {
            IUnityContainer container = Start.Services();
            var files = container.Resolve<IFilemanagementService>();
            // Checks the defaults of a fresh project: one sequence SubSeq_001 with one line Step
            // 1, inputs named Input 1 to Input 22, twelve outputs, and the Integer list with id 5
            // and 256 as its highest index.
            Assert.Equal(FileManagementErrors.Success, files.CreateNewFileLocal(Start.ResourceDefinitionFile(), "Demo", out Project project));
            Sequence sequence = project.Sequences.Single();
            Assert.Equal("SubSeq_001", sequence.VisibleName);
            Assert.Equal("Step 1", sequence.SequenceLines.Single().Tag.Name);
            project.ResourceTable.GetArgumentList("Input", out ResourceType inputs);
            project.ResourceTable.GetArgumentList("Output", out ResourceType outputs);
            project.ResourceTable.GetArgumentList("Integer", out ResourceType integers);
            Assert.Equal(Enumerable.Range(1, 22).Select(i => "Input " + i), inputs.ArgumentList.Select(a => a.Name));
            Assert.Equal(12, outputs.ArgumentList.Count());
            Assert.Equal((5, 256), (integers.Id, integers.MaxIndex));
            // Resolving the project service a second time shows that it holds the project added
            // through the first resolve.
            container.Resolve<IProjectService>().AddProject(project);
            Assert.Contains(project, container.Resolve<IProjectService>().ProjectList.Projects);

            string path = Path.Combine(Start.TempFolder(), "Demo2.fcz");
            // Saving under a new path renames the project after the file (Demo2), moves its save
            // location there and marks it saved.
            Assert.Equal(FileManagementErrors.Success, files.SaveFile(path, project, false));
            Assert.Equal(("Demo2", path, true), (project.Name, project.SaveLocation, project.Saved));

            Assert.Equal(FileManagementErrors.Success, files.OpenFile(path, out Project reopened));
            Assert.Equal("SubSeq_001", reopened.Sequences.Single().VisibleName);
            Assert.Equal("Step 1", reopened.Sequences.Single().SequenceLines.Single().Tag.Name);
            // A freshly opened project and its sequence both count as saved.
            Assert.True(reopened.Saved);
            Assert.True(reopened.Sequences.Single().Saved);
        }

        [Fact]
        public void ReopenKeepsWhatWasWritten()
        {
            var files = Start.Services().Resolve<IFilemanagementService>();
            Project project = Start.NewProject(files, "Round");
            ResourceTable resources = project.ResourceTable;
            resources.GetArgumentList("Timer", out ResourceType timers);
            resources.GetArgumentList("Cnc", out ResourceType cncs);
            resources.GetArgumentList("Flag", out ResourceType flags);
            resources.GetArgumentList("Pallete", out ResourceType pallets);
            // Every timer index from 1 to MaxIndex gets an argument, and the reopened list is
            // expected to hold 32.
            for (int i = 1; i <= timers.MaxIndex; i++)
            {
                timers.AddArgument(i, "Timer " + i);
            }
            string folder = Start.TempFolder();
            // Each of the three CNC arguments points to a file whose text is its own letter.
            // Deleting index 2 leaves A at index 1 and C at index 3.
            foreach (var (index, text) in new[] { (1, "A"), (2, "B"), (3, "C") })
            {
                cncs.AddArgument(index, text);
                File.WriteAllText(Path.Combine(folder, text + ".cnc"), text);
                ((Cnc)cncs.Argument(index)).Path = Path.Combine(folder, text + ".cnc");
            }
            cncs.DeleteArgument(2);
            flags.AddArgument(1, "Flag 1");
            pallets.AddArgument(1, "Tray");
            var tray = (Pallete)pallets.Argument(1);
            (tray.Row, tray.Column, tray.X, tray.Y, tray.DeltaX, tray.DeltaY) = (2, 3, 1, 2, 10, 5);
            (tray.Z, tray.Vel, tray.Acc, tray.Dec, tray.ZClearance, tray.R) = (3, 4, 5, 6, 7, 8);
            SequenceLine line = project.Sequences.Single().SequenceLines.Single();
            // The line's operation runs CNC argument 1. After the round trip its command has
            // sub-index 57, and its argument reports type Cnc and index 1.
            line.Operation = Parameter(line, InstructionTypes.Operation, "CNC Programm", cncs.Argument(1));
            line.FirstCondition = Parameter(line, InstructionTypes.Compare, "Equal", flags.Argument(1), "x");

            string path = Path.Combine(folder, "Round.fcz");
            Assert.Equal(FileManagementErrors.Success, files.SaveFile(path, project));
            Assert.Equal(FileManagementErrors.Success, files.OpenFile(path, out Project reopened));
            string copy = Path.Combine(folder, "Copy.fcz");
            // The reopened project is saved again to Copy.fcz, so the CNC checks below cover a
            // file written from a project that was itself read from disk.
            Assert.Equal(FileManagementErrors.Success, files.SaveFile(copy, reopened));

            reopened.ResourceTable.GetArgumentList("Timer", out ResourceType readTimers);
            Assert.Equal(32, readTimers.ArgumentList.Count());
            SequenceLine read = reopened.Sequences.Single().SequenceLines.Single();
            Assert.Equal(57, read.Operation.CommandType.SubIndex);
            Assert.Equal(("Cnc", 1), (read.Operation.ArgumentType.ArgumentTypes.ToString(), read.Operation.ArgumentType.Index));
            Assert.Equal("Flag 1", read.FirstCondition.ArgumentType.Name);
            // The copy is a zip archive. CNC argument 3's file is stored in it as Cnc_3.cnc with
            // its content C unchanged.
            using (ZipArchive archive = ZipFile.OpenRead(copy))
            using (var reader = new StreamReader(archive.GetEntry("Cnc_3.cnc").Open()))
            {
                Assert.Equal("C", reader.ReadToEnd());
            }
            reopened.ResourceTable.GetArgumentList("Pallete", out ResourceType readPallets);
            var readTray = (Pallete)readPallets.Argument(1);
            // Row and Column are cast to int so the tuple matches the expected integers; all
            // twelve pallet fields set above must come back.
            Assert.Equal(("Tray", 2, 3, 1.0, 2.0, 10.0, 5.0), (readTray.Name, (int)readTray.Row, (int)readTray.Column, readTray.X, readTray.Y, readTray.DeltaX, readTray.DeltaY));
            Assert.Equal((3.0, 4.0, 5.0, 6.0, 7.0, 8.0), (readTray.Z, readTray.Vel, readTray.Acc, readTray.Dec, readTray.ZClearance, readTray.R));
        }

        [Fact]
        public void RejectedSaveKeepsFile()
        {
            var files = Start.Services().Resolve<IFilemanagementService>();
            Project project = Start.NewProject(files, "Keep");
            project.ResourceTable.GetArgumentList("Position", out ResourceType positions);
            positions.AddArgument(1, "P1");
            string path = Path.Combine(Start.TempFolder(), "Keep.fcz");
            // The first save's result is not checked; it only puts a file at the path.
            files.SaveFile(path, project);

            // With an error hint on the position argument, the save is refused with
            // ArgPositionError, and the file from the first save is still there.
            positions.Argument(1).HasErrorHint = true;

            Assert.Equal(FileManagementErrors.ArgPositionError, files.SaveFile(path, project));
            Assert.True(File.Exists(path));
        }
    }
}
