/*
 * Tests the timer and input resource lists through their view models. ListOfNewProject builds a
 * project from the shipped resource definition, marks it saved, resolves the list view model and
 * then publishes the project to it. Each test therefore starts with Saved set and can check that
 * an edit clears it. Additions and deletions reach the lists through aggregator events or
 * commands, and the tests check the resource table underneath as well as the rows.
 */
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Enums;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.UiResourcesInputs.ViewModels;
using Zallevia.Sequencer.UiResourcesTimers.ViewModels;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    public class ResourcesTests
    {
        /// <summary>
        /// The list view model <typeparamref name="T"/> from the start's container, shown a new
        /// project from the shipped resource definition that is marked saved.
        /// </summary>
        private static T ListOfNewProject<T>(out Project project, out IEventAggregator events)
        {
            IUnityContainer container = Start.Services();
            project = Start.NewProject(container.Resolve<IFilemanagementService>(), "Resources");
            project.ProjectSaved();
            events = container.Resolve<IEventAggregator>();
            // The view model is resolved before the publish, because it only receives events that
            // are published after it subscribes.
            var list = container.Resolve<T>();
            events.GetEvent<SelectedProjectChangedEvent>().Publish(project);
            return list;
        }

        [Fact]
        public void PanelEventsAddEditAndDeleteTimer()
        {
            var timers = ListOfNewProject<ResourcesTimersViewModel>(out Project project, out IEventAggregator events);
            Assert.Empty(timers.Timers);

            // Adding a timer through the panel event creates exactly one row, named "Timer 1", and
            // clears Saved.
            events.GetEvent<AddResourceEvent>().Publish(ArgumentTypes.Timer);
            TimerListElementViewModel row = Assert.Single(timers.Timers);
            Assert.Equal("Timer 1", row.Name);
            Assert.False(project.Saved);
            project.ResourceTable.GetArgumentList("Timer", out ResourceType timerList);
            // A timer's index cannot be changed, and with index 1 taken the lowest free index is
            // 2.
            Assert.Equal(EntitiesErrors.TypNichtVeraenderlich, timerList.SetNewIndex(row.Model, 3));
            Assert.Equal(2, timerList.GetListOfFreeIndex().First());

            project.ProjectSaved();
            // The text is parsed into Model.Value, which marks the project unsaved again; the row
            // object itself is kept, not rebuilt.
            row.DefaultValue = "250";
            Assert.Equal(250, row.Model.Value);
            Assert.False(project.Saved);
            Assert.Same(row, Assert.Single(timers.Timers));

            // DeleteResourceEvent removes the selected timer, so the selection has to be set
            // before the event is published.
            timers.SelectedTimer = row;
            events.GetEvent<DeleteResourceEvent>().Publish(ArgumentTypes.Timer);
            Assert.Empty(timers.Timers);
            Assert.Empty(timerList.ArgumentList);
        }

        [Fact]
        public void SlotChangeMarksProjectUnsaved()
        {
            var inputs = ListOfNewProject<ResourcesInputsViewModel>(out Project project, out _);
            inputs.SelectedInput = inputs.Inputs.Single(i => i.Name == "Input 5");
            inputs.DeleteCommand.Execute();
            // Deleting Input 5 leaves 21 inputs and frees slot 5.
            Assert.Equal(21, inputs.Inputs.Count);

            project.ProjectSaved();
            InputListElementViewModel sixth = inputs.Inputs.Single(i => i.Name == "Input 6");
            // Setting ValueIndex to 4 moves Input 6 into the freed slot 5, clears Saved, and
            // leaves no argument at index 6 to delete.
            sixth.ValueIndex = 4;

            Assert.Equal(5, sixth.Model.Index);
            Assert.False(project.Saved);
            project.ResourceTable.GetArgumentList("Input", out ResourceType inputList);
            Assert.False(inputList.DeleteArgument(6));
        }
    }
}
