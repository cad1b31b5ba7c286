using System.IO;
using System.Linq;
using Unity;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    public class ProjectFileTests
    {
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
            flags.AddArgument(3, "Door closed");
            integers.AddArgument(2, "Count");
            ((Integer)integers.Argument(2)).Value = 42;
            positions.AddArgument(1, "Pick");
            var pick = (Position)positions.Argument(1);
            pick.X = 1.5;
            pick.Y = 2.25;
            pick.Z = -3;

            project.AddSequence();
            Sequence second = project.Sequences.ElementAt(1);
            second.AddSequence("Step 2");
            second.AddSequence("Step 3");
            SequenceLine[] lines = second.SequenceLines.ToArray();
            lines[0].FirstCondition = Parameter(lines[0], InstructionTypes.Compare, "Equal", flags.Argument(3), "true");
            lines[0].Operation = Parameter(lines[0], InstructionTypes.Operation, "Goto", lines[2].Tag);
            lines[1].Operation = Parameter(lines[1], InstructionTypes.Operation, "Move to Position", pick);
            lines[2].AfterOperation = Parameter(lines[2], InstructionTypes.AfterOperation, "Let", integers.Argument(2), "7");

            string path = Path.Combine(Start.TempFolder(), "Keep.fcz");
            Assert.Equal(FileManagementErrors.Ok, files.SaveFile(path, project));
            Assert.Equal(FileManagementErrors.Ok, files.OpenFile(path, out Project reopened));

            Assert.Equal(project.Sequences.Select(s => s.VisibleName), reopened.Sequences.Select(s => s.VisibleName));
            SequenceLine[] read = reopened.Sequences.ElementAt(1).SequenceLines.ToArray();
            Assert.Equal(3, read.Length);
            Assert.Equal(new[] { "Step 1", "Step 2", "Step 3" }, read.Select(l => l.Tag.Name));
            Assert.Equal("Door closed", read[0].FirstCondition.ArgumentType.Name);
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
            Assert.Equal(("Pick", 1.5, 2.25, -3.0), (readPick.Name, readPick.X, readPick.Y, readPick.Z));
        }
    }
}
