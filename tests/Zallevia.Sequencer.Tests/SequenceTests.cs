using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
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
            Assert.Equal("Step 1", editor.SequenceLines.Single().Label);

            project.ProjectSaved();
            editor.AddCommand.Execute();
            Assert.Equal(2, editor.SequenceLines.Count);
            SequenceLineViewModel row = editor.SequenceLines[1];
            Assert.Equal("Step 2", row.Label);
            Assert.Same(row, editor.SelectedSequenceLine);
            Assert.False(project.Saved);

            row.SelectedOperationType = row.OperationTypes.Single(t => t.Model?.Name == "Goto");
            row.SelectedOperationResourceType = row.OperationResourceTypes.Single(r => r.Model.Name == "Step 1");
            Assert.Equal("Goto", row.Model.Operation.CommandType.Name);
            Assert.Same(editor.SequenceLines[0].Model.Tag, row.Model.Operation.ArgumentType);
            return (container, project, editor);
        }

        private static string Show(SequenceLineViewModel row)
        {
            return string.Join("|", row.Label, row.SelectedOperationType.DisplayString, row.SelectedOperationResourceType?.DisplayString,
                string.Join(",", row.Conditions.Select(c => $"{c.SelectedLogicConnection?.DisplayString} {c.SelectedConditionResource?.DisplayString} {c.SelectedComparator?.DisplayString} {c.Value}")));
        }

        [Fact]
        public void EditedSequenceIsSavedAndReopenedUnchanged()
        {
            var (container, project, editor) = EditorWithGoto();
            SequenceLineViewModel row = editor.SequenceLines[1];
            ConditionListItemViewModel first = row.Conditions.Single();
            first.SelectedConditionResource = first.ConditionResources.First(r => r.Model?.ArgumentTypes == ArgumentTypes.Input);
            first.SelectedComparator = first.Comparators.Single(c => c.Model.Name == "Equal");
            first.Value = "false";
            row.AddConditionCommand.Execute();
            ConditionListItemViewModel second = row.Conditions[1];
            second.SelectedLogicConnection = row.LogicConnectionTypes.Single(l => l.Model.Name == "And");
            second.SelectedConditionResource = second.ConditionResources.First(r => r.Model?.ArgumentTypes == ArgumentTypes.Output);
            second.SelectedComparator = second.Comparators.Single(c => c.Model.Name == "Unequal");
            string[] shown = editor.SequenceLines.Select(Show).ToArray();

            Project reopened = Start.SaveAndOpen(container.Resolve<IFilemanagementService>(), project);
            container.Resolve<IEventAggregator>().GetEvent<SelectedSequenceChangedEvent>().Publish(reopened.Sequences.First());

            Assert.Equal(shown, editor.SequenceLines.Select(Show));
            Assert.Same(editor.SequenceLines[0].Model.Tag, editor.SequenceLines[1].Model.Operation.ArgumentType);
            editor.DeleteCommand.Execute();
            Assert.Equal("Step 1", editor.SequenceLines.Single().Label);
        }

        [Fact]
        public void AddAfterMiddleDeleteAndDeleteUnlabelledKeepOtherLines()
        {
            Project project = Start.NewProject(Start.Services().Resolve<IFilemanagementService>(), "Lines");
            Sequence sequence = project.Sequences.First();
            sequence.AddSequence("Step 2");
            sequence.AddSequence("Step 3");
            SequenceLine[] lines = sequence.SequenceLines.ToArray();

            sequence.DeleteModule(lines[1]);
            sequence.AddSequence("x");
            Assert.Equal(3, sequence.SequenceLines.Count());
            Assert.Contains(lines[2], sequence.SequenceLines);

            sequence.AddSequence();
            SequenceLine unlabelled = sequence.SequenceLines.Last();
            Assert.Null(unlabelled.Tag);
            sequence.DeleteModule(unlabelled);
            Assert.DoesNotContain(unlabelled, sequence.SequenceLines);
        }

        [Fact]
        public void ClearingTheOperationTypeDropsTheOperation()
        {
            SequenceLineViewModel row = EditorWithGoto().editor.SequenceLines[1];

            row.SelectedOperationType = row.OperationTypes.First();
            row.SelectedOperationResourceType = null;

            Assert.Null(row.Model.Operation);
        }
    }
}
