using System;
using System.Linq;
using System.Threading;
using Unity;
using Zallevia.Sequencer.PlcCommunication.Communication;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Zallevia.Sequencer.UiLayoutSequenceContent.ViewModels;
using Zallevia.Sequencer.UiTest.ViewModels;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    /// <summary>
    /// The test tab runs the sequencer of the PLC stand-in: its toggles reach the sequencer
    /// control word, the PLC's program, step and status come back into the view model.
    /// </summary>
    [Collection(PlcCollection.Name)]
    public class TestRunTests
    {
        private const int Timeout = 3000;

        /// <summary>
        /// Connects a new container's PLC service to the stand-in (a new connection: the PLC's
        /// state starts afresh), grants write access as the toolbar does, runs the test with the
        /// test tab's and the tab layout's view models, and disconnects.
        /// </summary>
        private static void OnPlc(Action<TestViewModel, LayoutSequenceContentViewModel, IPlcCommunicationService> test)
        {
            IUnityContainer services = Start.Services();
            var plc = services.Resolve<IPlcCommunicationService>();
            var vm = services.Resolve<TestViewModel>();
            var layout = services.Resolve<LayoutSequenceContentViewModel>();
            PlcStandInFixture.Connect(plc);
            try
            {
                plc.SetSequencerControlWordState(SequencerControlWord.WriteAccess, true);
                test(vm, layout, plc);
            }
            finally
            {
                // Disconnecting sets the toggles back to false.
                plc.Disconnect();
            }
        }

        [Fact]
        public void ContinuousRunLocksTabsUntilDone()
        {
            OnPlc((vm, layout, plc) =>
            {
                Assert.True(vm.ControlWriteAccess);
                layout.IsTestTabSelected = true;

                vm.ControlRunActive = true;

                Assert.True(SpinWait.SpinUntil(() => vm.StatusBusy && !layout.EnableTabsAsideTest, Timeout));
                Assert.True(SpinWait.SpinUntil(() => vm.StatusDone, Timeout));
                Assert.False(vm.StatusBusy);
                Assert.Equal(3, vm.CurrentStepNum);
                Assert.Equal(1, vm.CurrentProgramNum);
                Assert.True(layout.EnableTabsAsideTest);
            });
        }

        [Fact]
        public void StepwiseStepsOnlyOnNextStepUntilAbort()
        {
            OnPlc((vm, layout, plc) =>
            {
                vm.SelectedRunMode = vm.RunModes.Single(m => m.Value == RunMode.Stepwise);
                vm.ControlRunActive = true;

                Assert.True(SpinWait.SpinUntil(() => vm.StatusBusy, Timeout));
                Assert.Equal(1, vm.CurrentStepNum);
                Thread.Sleep(300);
                Assert.Equal(1, vm.CurrentStepNum);

                vm.ControlNextStepActive = true;
                Assert.True(SpinWait.SpinUntil(() => vm.CurrentStepNum == 2, Timeout));

                vm.ControlAbortActive = true;
                Assert.True(SpinWait.SpinUntil(() => vm.StatusReady && !vm.StatusBusy, Timeout));
                Assert.False(vm.StatusDone);
            });
        }

        [Fact]
        public void HaltHoldsTheRunUntilContinue()
        {
            OnPlc((vm, layout, plc) =>
            {
                vm.ControlRunActive = true;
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
