/*
 * Tests the position, offset and pallet tabs. Each test edits through a view model and then checks
 * that the change reached the project's tables, cleared Saved where asserted, and survived
 * SaveAndOpen with exact values. The pallet view model also has to follow whichever project
 * SelectedProjectChangedEvent last published, including null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using Zallevia.Sequencer.Entities.Logic;
using Zallevia.Sequencer.Entities.Logic.Type;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.UiOffsetTable.ViewModels;
using Zallevia.Sequencer.UiPallete.ViewModels;
using Zallevia.Sequencer.UiPositionTable.ViewModels;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    /// <summary>
    /// The position, offset and pallet tabs (the position table's view model needs WPF: its rows are
    /// made as it makes them).
    /// </summary>
    public class TablesTests
    {
        private static Pallete Pallet(Project project)
        {
            project.ResourceTable.GetArgumentList("Pallete", out ResourceType pallets);
            // The cast throws if the first entry of the list is not a Pallete.
            return (Pallete)pallets.ArgumentList.First();
        }

        [Fact]
        public void OffsetEditLandsInProjectAndFile()
        {
            IUnityContainer container = Start.Services();
            var files = container.Resolve<IFilemanagementService>();
            var vm = container.Resolve<OffsetTableViewModel>();
            Project project = Start.NewProject(files, "Offset");
            // The reopened copy is discarded; the test goes on editing the original project.
            Start.SaveAndOpen(files, project);
            var changed = new List<string>();
            vm.CoordinateTableViewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            container.Resolve<IEventAggregator>().GetEvent<SelectedProjectChangedEvent>().Publish(project);
            // The text is parsed into the offset's X value, which raises PropertyChanged for
            // "Model".
            vm.CoordinateTableViewModel.OffsetX = "12.5";

            Assert.Contains("Model", changed);
            project.CoordinateTable.GetArguments("Offset", out CoordinateType offset);
            Assert.Equal(12.5, offset.X);
            Assert.False(project.Saved);
            Start.SaveAndOpen(files, project).CoordinateTable.GetArguments("Offset", out CoordinateType read);
            Assert.Equal(12.5, read.X);

            var limits = new CoordinateType("SoftwareLimits", 1, 2, 3);
            project.CoordinateTable.SetArgument(limits);
            Assert.Equal(EntitiesErrors.NoErrors, project.CoordinateTable.GetArguments("SoftwareLimits", out CoordinateType kept));
            // SetArgument stores the object it is given; GetArguments returns that same instance.
            Assert.Same(limits, kept);
        }

        [Fact]
        public void PositionAndOffsetValuesAreExactAfterSaveAndReopen()
        {
            IUnityContainer container = Start.Services();
            var files = container.Resolve<IFilemanagementService>();
            var offsets = container.Resolve<OffsetTableViewModel>();
            Project project = Start.NewProject(files, "Exact");
            project.ResourceTable.GetArgumentList("Position", out ResourceType positions);
            positions.AddArgument(1, "Pick");
            // The row view model is built directly on the model position, so no WPF is needed.
            var row = new PositionTableListElementViewModel((Position)positions.Argument(1));
            row.PositionX = "12.3";
            row.PositionY = "-45.6";
            row.PositionZ = "7.7";
            container.Resolve<IEventAggregator>().GetEvent<SelectedProjectChangedEvent>().Publish(project);
            offsets.CoordinateTableViewModel.OffsetZ = "0.3";
            // Text that is not a number is refused and the last valid text, "0.3", stays.
            offsets.CoordinateTableViewModel.OffsetZ = "0.3x";
            Assert.Equal("0.3", offsets.CoordinateTableViewModel.OffsetZ);

            Project reopened = Start.SaveAndOpen(files, project);
            reopened.ResourceTable.GetArgumentList("Position", out ResourceType read);
            var pick = (Position)read.Argument(1);
            // The values are compared as exact doubles, so saving and loading must not change
            // them.
            Assert.Equal((12.3, -45.6, 7.7), (pick.X, pick.Y, pick.Z));
            reopened.CoordinateTable.GetArguments("Offset", out CoordinateType offset);
            Assert.Equal(0.3, offset.Z);
        }

        [Fact]
        public void PalletShowsAndEditsThePalletOfTheSelectedProject()
        {
            IUnityContainer container = Start.Services();
            var files = container.Resolve<IFilemanagementService>();
            var selected = container.Resolve<IEventAggregator>().GetEvent<SelectedProjectChangedEvent>();
            var vm = container.Resolve<PalleteViewModel>();
            Project a = Start.NewProject(files, "A");
            Project b = Start.NewProject(files, "B");
            var changed = new List<string>();
            vm.PalleteTableViewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // The pallet view model shows no pallet until a project has been published.
            Assert.Null(vm.PalleteTableViewModel.Model);

            selected.Publish(a);
            // A new project's pallet shows Row as "0".
            Assert.Equal("0", vm.Row);
            Assert.Same(Pallet(a), vm.PalleteTableViewModel.Model);
            Assert.Contains("Model", changed);
            vm.Row = "2";
            vm.Column = "3";
            vm.AxisX = "0.1";
            vm.DeltaX = "0.2";
            // Row and Column are stored as shorts.
            Assert.Equal(((short)2, (short)3), (Pallet(a).Row, Pallet(a).Column));

            selected.Publish(b);
            Assert.Equal("0", vm.Row);
            vm.Row = "5";
            Assert.Equal(5, Pallet(b).Row);
            // Editing after the switch changes only B's pallet; A keeps its Row of 2.
            Assert.Equal(2, Pallet(a).Row);

            selected.Publish(null);
            vm.Row = "";
            // With no project published, an empty Row is reported as a validation error.
            Assert.True(((INotifyDataErrorInfo)vm).HasErrors);

            selected.Publish(Start.SaveAndOpen(files, a));
            // The reloaded A shows the values saved earlier; AxisX is not checked here.
            Assert.Equal(("2", "3", "0.2"), (vm.Row, vm.Column, vm.DeltaX));
        }
    }
}
