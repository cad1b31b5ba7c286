/*
 * Tests the sequence editor and the model underneath it. EditorWithGoto builds the common start: a
 * project registered with the project service, its first sequence published to the editor, and a
 * second line whose operation jumps to the first line's label. Show flattens everything a row
 * displays into one string, so that rows can be compared before and after Reopen. Reopen saves and
 * reloads the project and publishes the reloaded first sequence to the same editor, which rebuilds
 * its lines. Goto targets are checked by reference against the target line's Tag, because two
 * labels can share a name.
 */
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServiceProjects.Interface;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.UiSequence.ViewModels;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    public class SequenceTests
    {
        /// <summary>
        /// A new project as the start opens it, and the sequence editor showing its first sequence
        /// with a second line whose operation is "Goto Step 1".
        /// </summary>
        private static (IUnityContainer container, Project project, SequenceViewModel editor) EditorWithGoto()
        {
            IUnityContainer container = Start.Services();
            container.Resolve<IFilemanagementService>().CreateNewFileLocal(Start.ResourceDefinitionFile(), "Edit", out Project project);
            container.Resolve<IProjectService>().AddProject(project);
            var editor = container.Resolve<SequenceViewModel>();
            container.Resolve<IEventAggregator>().GetEvent<SelectedSequenceChangedEvent>().Publish(project.Sequences.First());
            // A new sequence holds exactly one line, labelled "Step 1".
            Assert.Equal("Step 1", editor.SequenceLines.Single().Label);

            // Marked saved first, so the Assert.False below proves that AddCommand cleared Saved.
            project.ProjectSaved();
            editor.AddCommand.Execute();
            Assert.Equal(2, editor.SequenceLines.Count);
            SequenceLineViewModel row = editor.SequenceLines[1];
            Assert.Equal("Step 2", row.Label);
            Assert.Same(row, editor.SelectedSequenceLine);
            Assert.False(project.Saved);

            // Some entries in the list have a null Model, and the ?. skips them. In other tests
            // the list's first entry is used to clear the operation.
            row.SelectedOperationType = row.OperationTypes.Single(t => t.Model?.Name == "Goto");
            row.SelectedOperationResourceType = row.OperationResourceTypes.Single(r => r.Model.Name == "Step 1");
            Assert.Equal("Goto", row.Model.Operation.CommandType.Name);
            // The operation's argument is the first line's own Tag object, not a copy.
            Assert.Same(editor.SequenceLines[0].Model.Tag, row.Model.Operation.ArgumentType);
            return (container, project, editor);
        }

        private static string Show(SequenceLineViewModel row)
        {
            // Gives "label|operation|resource|conditions", where each condition is shown as "logic
            // resource comparator value" and conditions are joined by commas. Missing selections
            // show as empty text.
            return string.Join("|", row.Label, row.SelectedOperationType.DisplayString, row.SelectedOperationResourceType?.DisplayString,
                string.Join(",", row.Conditions.Select(c => $"{c.SelectedLogicConnection?.DisplayString} {c.SelectedConditionResource?.DisplayString} {c.SelectedComparator?.DisplayString} {c.Value}")));
        }

        /// <summary>
        /// Saves the project, opens it again and shows its first sequence in the editor, as Save As
        /// and Open do.
        /// </summary>
        private static Project Reopen(IUnityContainer container, Project project)
        {
            // SaveAndOpen returns a different Project object; the project passed in is not reused.
            Project reopened = Start.SaveAndOpen(container.Resolve<IFilemanagementService>(), project);
            // Published on the same container, so the editor from EditorWithGoto shows the
            // reloaded lines.
            container.Resolve<IEventAggregator>().GetEvent<SelectedSequenceChangedEvent>().Publish(reopened.Sequences.First());
            return reopened;
        }

        [Fact]
        public void EditedSequenceIsSavedAndReopenedUnchanged()
        {
            var (container, project, editor) = EditorWithGoto();
            SequenceLineViewModel row = editor.SequenceLines[1];
            ConditionListItemViewModel first = row.Conditions.Single();
            project.ResourceTable.GetArgumentList("Real", out ResourceType reals);
            // Adds a Real resource so that the condition lists offer one.
            reals.AddArgument("Speed", out int _);
            first.SelectedConditionResource = first.ConditionResources.First(r => r.Model?.ArgumentTypes == ArgumentTypes.Real);
            first.SelectedComparator = first.Comparators.Single(c => c.Model.Name == "Lower Than");
            // Choosing the entry with a null Model clears the comparator and the condition's
            // command type as well.
            first.SelectedConditionResource = first.ConditionResources.Single(r => r.Model == null);
            Assert.Null(first.SelectedComparator);
            Assert.Null(row.Model.FirstCondition.CommandType);
            first.SelectedConditionResource = first.ConditionResources.First(r => r.Model?.ArgumentTypes == ArgumentTypes.Input);
            first.SelectedComparator = first.Comparators.Single(c => c.Model.Name == "Equal");
            // "1" passes the value check; the test then switches the value to "false", which is
            // what gets saved.
            first.Value = "1";
            Assert.True(row.Model.FirstCondition.ValueIsOk);
            first.Value = "false";
            row.AddConditionCommand.Execute();
            ConditionListItemViewModel second = row.Conditions[1];
            // A condition after the first one needs a logic connection to join it to the one
            // before.
            second.SelectedLogicConnection = row.LogicConnectionTypes.Single(l => l.Model.Name == "And");
            second.SelectedConditionResource = second.ConditionResources.First(r => r.Model?.ArgumentTypes == ArgumentTypes.Output);
            second.SelectedComparator = second.Comparators.Single(c => c.Model.Name == "Unequal");
            // Captured before Reopen, to be compared with what the rebuilt rows show.
            string[] shown = editor.SequenceLines.Select(Show).ToArray();

            Reopen(container, project);

            // The return value of Reopen is not needed, because the editor itself now shows the
            // reloaded project.
            Assert.Equal(shown, editor.SequenceLines.Select(Show));
            Assert.Same(editor.SequenceLines[0].Model.Tag, editor.SequenceLines[1].Model.Operation.ArgumentType);
            // Removes the Goto line, which leaves only "Step 1".
            editor.DeleteCommand.Execute();
            Assert.Equal("Step 1", editor.SequenceLines.Single().Label);
        }

        [Fact]
        public void RowAndColumnAreKeptWithAndWithoutOperation()
        {
            var (container, project, editor) = EditorWithGoto();
            project.ProjectSaved();
            SequenceLineViewModel plain = editor.SequenceLines[0];
            SequenceLineViewModel withGoto = editor.SequenceLines[1];

            // Even on a line with no operation, editing Row clears Saved on both the project and
            // its sequence.
            plain.Row = "7";
            Assert.False(project.Saved);
            Assert.False(project.Sequences.First().Saved);
            withGoto.Row = "2";
            withGoto.RowNo = "3";
            withGoto.Column = "4";
            withGoto.ColumnNo = "5";

            Reopen(container, project);
            // The line without an operation keeps its Row of 7 while its other fields stay "0";
            // the Goto line keeps all four values.
            Assert.Equal(new[] { "7", "0", "0", "0" }, new[] { editor.SequenceLines[0].Row, editor.SequenceLines[0].RowNo, editor.SequenceLines[0].Column, editor.SequenceLines[0].ColumnNo });
            Assert.Equal(new[] { "2", "3", "4", "5" }, new[] { editor.SequenceLines[1].Row, editor.SequenceLines[1].RowNo, editor.SequenceLines[1].Column, editor.SequenceLines[1].ColumnNo });
        }

        [Fact]
        public void DeletingTheMiddleConditionKeepsTheShownConnections()
        {
            var (container, project, editor) = EditorWithGoto();
            project.ResourceTable.GetArgumentList("Real", out ResourceType reals);
            reals.AddArgument("Speed", out int _);
            SequenceLineViewModel row = editor.SequenceLines[1];
            row.Conditions[0].SelectedConditionResource = row.Conditions[0].ConditionResources.First(r => r.Model?.ArgumentTypes == ArgumentTypes.Input);
            row.Conditions[0].SelectedComparator = row.Conditions[0].Comparators.Single(c => c.Model.Name == "Equal");
            row.Conditions[0].Value = "false";
            // Appends two conditions: "And" on an output with "Equal", then "Or" on the Real
            // resource Speed with "Lower Than".
            foreach (var (logic, type, comparator) in new[] { ("And", ArgumentTypes.Output, "Equal"), ("Or", ArgumentTypes.Real, "Lower Than") })
            {
                row.AddConditionCommand.Execute();
                ConditionListItemViewModel added = row.Conditions.Last();
                added.SelectedLogicConnection = row.LogicConnectionTypes.Single(l => l.Model.Name == logic);
                added.SelectedConditionResource = added.ConditionResources.First(r => r.Model?.ArgumentTypes == type);
                added.SelectedComparator = added.Comparators.Single(c => c.Model.Name == comparator);
            }
            row.Conditions[2].Value = "2.5";

            row.SelectedCondition = row.Conditions[1];
            // After the middle condition is deleted, the last one moves up and keeps its "Or".
            // With two conditions left, Logic2 becomes null.
            row.DeleteConditionCommand.Execute();
            string shown = Show(row);
            Assert.Contains(",Or Speed Lower Than 2.5", shown);
            Assert.Null(row.Model.Logic2);

            Reopen(container, project);
            Assert.Equal(shown, Show(editor.SequenceLines[1]));
        }

        [Fact]
        public void DeletingTheFirstRowKeepsTheLabelsAndTheGotoTarget()
        {
            var (container, project, editor) = EditorWithGoto();
            // The second line's Goto to Step 1 is cleared before Step 1 is deleted.
            editor.SequenceLines[1].SelectedOperationType = editor.SequenceLines[1].OperationTypes.First();
            editor.SequenceLines[1].SelectedOperationResourceType = null;
            editor.AddCommand.Execute();
            SequenceLineViewModel third = editor.SequenceLines[2];
            third.SelectedOperationType = third.OperationTypes.Single(t => t.Model?.Name == "Goto");
            third.SelectedOperationResourceType = third.OperationResourceTypes.Single(r => r.Model.Name == "Step 2");
            editor.SelectedSequenceLine = editor.SequenceLines[0];
            editor.DeleteCommand.Execute();
            string[] shown = editor.SequenceLines.Select(Show).ToArray();
            // The remaining labels are not renumbered after the delete.
            Assert.Equal(new[] { "Step 2", "Step 3" }, editor.SequenceLines.Select(l => l.Label));

            Project reopened = Reopen(container, project);
            Assert.Equal(shown, editor.SequenceLines.Select(Show));
            Assert.Same(editor.SequenceLines[0].Model.Tag, editor.SequenceLines[1].Model.Operation.ArgumentType);
            // A second save and reopen of the already reloaded project has to succeed as well.
            Reopen(container, reopened);
        }

        [Fact]
        public void GotoKeepsTheChosenOfTwoLabelsWithOneName()
        {
            var (container, project, editor) = EditorWithGoto();
            editor.AddCommand.Execute();
            editor.SelectedSequenceLine = editor.SequenceLines[1];
            editor.DeleteCommand.Execute();
            editor.AddCommand.Execute();
            // After "Step 2" is deleted, the next line added is labelled "Step 3" again, so two
            // lines share that label.
            Assert.Equal(new[] { "Step 1", "Step 3", "Step 3" }, editor.SequenceLines.Select(l => l.Label));
            SequenceLineViewModel row = editor.SequenceLines[0];
            row.SelectedOperationType = row.OperationTypes.Single(t => t.Model?.Name == "Goto");
            // The other line is chosen first and then replaced, so the test shows that the choice
            // follows the object and not the name.
            row.SelectedOperationResourceType = row.OperationResourceTypes.Single(r => r.Model == editor.SequenceLines[2].Model.Tag);
            row.SelectedOperationResourceType = row.OperationResourceTypes.Single(r => r.Model == editor.SequenceLines[1].Model.Tag);
            Assert.Same(editor.SequenceLines[1].Model.Tag, row.Model.Operation.ArgumentType);

            Reopen(container, project);
            // After the reload, the Goto still points at the second line and not at the third,
            // which has the same label.
            Assert.Same(editor.SequenceLines[1].Model.Tag, editor.SequenceLines[0].Model.Operation.ArgumentType);
            Assert.Same(editor.SequenceLines[1].Model.Tag, editor.SequenceLines[0].SelectedOperationResourceType.Model);
        }

        [Fact]
        public void AddAfterMiddleDeleteAndDeleteUnlabelledKeepOtherLines()
        {
            // Works directly on the model, without the editor.
            Project project = Start.NewProject(Start.Services().Resolve<IFilemanagementService>(), "Lines");
            Sequence sequence = project.Sequences.First();
            sequence.AddSequence("Step 2");
            sequence.AddSequence("Step 3");
            SequenceLine[] lines = sequence.SequenceLines.ToArray();

            sequence.DeleteModule(lines[1]);
            sequence.AddSequence("x");
            Assert.Equal(3, sequence.SequenceLines.Count());
            // Adding a line after a middle delete keeps three lines and leaves the former third
            // line in place.
            Assert.Contains(lines[2], sequence.SequenceLines);

            // Called without a label, AddSequence gives a line whose Tag is null, and DeleteModule
            // still removes it.
            sequence.AddSequence();
            SequenceLine unlabelled = sequence.SequenceLines.Last();
            Assert.Null(unlabelled.Tag);
            sequence.DeleteModule(unlabelled);
            Assert.DoesNotContain(unlabelled, sequence.SequenceLines);
        }

        [Fact]
        public void ClearingTheOperationTypeDropsTheOperation()
        {
            var (_, project, editor) = EditorWithGoto();
            SequenceLineViewModel row = editor.SequenceLines[1];

            // Choosing the first entry with no resource removes the operation altogether instead
            // of leaving an empty one.
            row.SelectedOperationType = row.OperationTypes.First();
            row.SelectedOperationResourceType = null;

            Assert.Null(row.Model.Operation);

            project.ResourceTable.GetArgumentList("Real", out ResourceType reals);
            reals.AddArgument("Speed", out int _);
            row.SelectedAfterOperationType = row.AfterOperationTypes.Single(t => t.Model?.Name == "Let");
            row.SelectedAfterOperationResourceType = row.AfterOperationResourceTypes.First(r => r.Model?.ArgumentTypes == ArgumentTypes.Real);
            // Switching back to the first entry drops the Let after-operation, and the number flag
            // for its resource goes false.
            row.SelectedAfterOperationType = row.AfterOperationTypes.First();
            Assert.Null(row.Model.AfterOperation);
            Assert.False(row.SelectedAfterOperationResourceHasValueIsNumber);
        }
    }
}
