using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Prism.PubSubEvents;
using Unity;
using Zallevia.Sequencer.Entities.ProgramElements;
using Zallevia.Sequencer.Errors;
using Zallevia.Sequencer.PlcCommunication.Communication;
using Zallevia.Sequencer.ServiceFilemanagement.Interface;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Sequencer.Shared.Events;
using Zallevia.Sequencer.UiLayoutSequenceContent.ViewModels;
using Zallevia.Sequencer.UiTest.ViewModels;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    /// <summary>
    /// The test tab runs the selected sequence of an uploaded project on the PLC stand-in through its
    /// commands: the PLC's program, step and status come back into the view model.
    /// </summary>
    [Collection(PlcCollection.Name)]
    public class TestRunTests
    {
        private const int Timeout = 3000;

        /// <summary>
        /// Lines of the sequence that is run: the second of its project, so program 2.
        /// </summary>
        private const int Steps = 4;

        /// <summary>
        /// Uploads a project whose second sequence has <see cref="Steps"/> lines, selects that
        /// sequence as the selection pane does, connects a new container's PLC service to the
        /// stand-in (a new connection: the PLC's state starts afresh), grants write access as the
        /// toolbar does, runs the test with the test tab's and the tab layout's view models, and
        /// disconnects.
        /// </summary>
        private static void OnPlc(Action<TestViewModel, LayoutSequenceContentViewModel, IPlcCommunicationService> test)
        {
            IUnityContainer services = Start.Services();
            var files = services.Resolve<IFilemanagementService>();
            var plc = services.Resolve<IPlcCommunicationService>();
            var vm = services.Resolve<TestViewModel>();
            var layout = services.Resolve<LayoutSequenceContentViewModel>();
            Project project = Start.NewProject(files, "Run");
            project.AddSequence();
            Sequence run = project.Sequences.Last();
            for (int step = 2; step <= Steps; step++)
            {
                run.AddSequence("Step " + step);
            }
            Assert.Equal(FileManagementErrors.Ok, files.SaveFile(Path.Combine(Start.TempFolder(), "Run.fcz"), project));
            Assert.Equal(FileManagementErrors.Ok, files.UploadFileToPlc(PlcStandInFixture.Address, project));

            Assert.False(vm.RunCommand.CanExecute(null));
            var events = services.Resolve<IEventAggregator>();
            events.GetEvent<SelectedProjectChangedEvent>().Publish(project);
            events.GetEvent<SelectedSequenceChangedEvent>().Publish(run);
            Assert.True(vm.RunCommand.CanExecute(null));
            PlcStandInFixture.Connect(plc);
            try
            {
                plc.SetSequencerControlWordState(SequencerControlWord.WriteAccess, true);
                test(vm, layout, plc);
            }
            finally
            {
                plc.Disconnect();
            }
        }

        [Fact]
        public void ContinuousRunLocksTabsUntilDoneAndRunsAgain()
        {
            OnPlc((vm, layout, plc) =>
            {
                Assert.True(vm.ControlWriteAccess);
                layout.IsTestTabSelected = true;

                vm.RunCommand.Execute(null);

                Assert.True(SpinWait.SpinUntil(() => vm.StatusBusy && vm.IsRunningSequence && !layout.EnableTabsAsideTest, Timeout));
                Assert.True(SpinWait.SpinUntil(() => vm.StatusDone, Timeout));
                Assert.False(vm.StatusBusy);
                Assert.Equal(Steps, vm.CurrentStepNum);
                Assert.Equal(2, vm.CurrentProgramNum);
                Assert.True(layout.EnableTabsAsideTest);
                Assert.False(vm.IsRunningSequence);

                // A second run on the same connection starts and finishes again.
                vm.RunCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => vm.StatusBusy, Timeout));
                Assert.True(SpinWait.SpinUntil(() => vm.StatusDone, Timeout));
                Assert.Equal(Steps, vm.CurrentStepNum);
                Assert.Equal(2, vm.CurrentProgramNum);
            });
        }

        [Fact]
        public void StepwiseStepsOnlyOnNextStepUntilAbort()
        {
            OnPlc((vm, layout, plc) =>
            {
                vm.SelectedRunMode = vm.RunModes.Single(m => m.Value == RunMode.Stepwise);
                vm.RunCommand.Execute(null);

                Assert.True(SpinWait.SpinUntil(() => vm.StatusBusy && vm.IsRunNextStepVisible && !vm.IsRunVisible, Timeout));
                Assert.Equal(1, vm.CurrentStepNum);
                Thread.Sleep(300);
                Assert.Equal(1, vm.CurrentStepNum);

                vm.RunStepCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => vm.CurrentStepNum == 2, Timeout));
                Assert.True(vm.IsRunNextStepVisible);

                vm.AbortCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => vm.StatusReady && !vm.StatusBusy, Timeout));
                Assert.False(vm.StatusDone);
                Assert.True(vm.IsRunVisible);
            });
        }

        [Fact]
        public void HaltHoldsTheRunUntilContinue()
        {
            OnPlc((vm, layout, plc) =>
            {
                vm.RunCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => vm.StatusBusy, Timeout));

                vm.HaltCommand.Execute(null);
                // The PLC reports the halt with the step it holds.
                Assert.True(SpinWait.SpinUntil(() => plc.PlcState.HaltActive, Timeout));
                int step = vm.CurrentStepNum;
                Thread.Sleep(300);
                Assert.Equal(step, vm.CurrentStepNum);
                Assert.True(vm.StatusBusy);

                vm.HaltContinueCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => vm.StatusDone, Timeout));
            });
        }
    }
}
