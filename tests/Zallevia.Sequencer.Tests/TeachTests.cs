using System;
using System.Threading;
using Unity;
using Zallevia.Sequencer.PlcCommunication.Communication;
using Zallevia.Sequencer.ServicePlcCommunication.Interface;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    /// <summary>
    /// The calls the teach tab's view model makes (it needs Application.Current and Point3D, so it is
    /// followed by reading), made on the PLC service of the start's container against the stand-in.
    /// </summary>
    [Collection(PlcCollection.Name)]
    public class TeachTests : IDisposable
    {
        private readonly IPlcCommunicationService _plc = Start.Services().Resolve<IPlcCommunicationService>();

        public void Dispose()
        {
            _plc.Disconnect();
        }

        private static bool Until(Func<bool> condition)
        {
            return SpinWait.SpinUntil(condition, 2000);
        }

        private void Connect()
        {
            PlcStandInFixture.Connect(_plc);
        }

        private void ConnectEnableAndHome()
        {
            Connect();
            _plc.SetPlcEnabled(true);
            Assert.True(Until(() => _plc.PlcState.IsEnabled));
            _plc.StartHoming();
            Assert.True(Until(() => _plc.PlcState.Homed && !_plc.PlcState.IsHoming));
        }

        [Fact]
        public void TeachMovesTheMachine()
        {
            ConnectEnableAndHome();
            double startX = _plc.PlcState.PositionX;

            _plc.Inch(PlcAxis.X, 2.5, 10, 10, 10, true);
            Assert.True(Until(() => _plc.PlcState.PositionX == startX + 2.5 && !_plc.PlcState.IsInching));

            _plc.Jog(PlcAxis.Y, 10, 10, 10, true);
            Assert.True(Until(() => _plc.PlcState.IsMoving));
            _plc.EndJog();
            Assert.True(Until(() => !_plc.PlcState.IsMoving));
            double y = _plc.PlcState.PositionY;
            Thread.Sleep(100);
            Assert.True(y > 0);
            Assert.Equal(y, _plc.PlcState.PositionY);
        }

        [Fact]
        public void InchAfterAHeldInchRunsItsWholeStep()
        {
            ConnectEnableAndHome();
            double y = _plc.PlcState.PositionY;
            double z = _plc.PlcState.PositionZ;

            // The key is held until the step has ended, then released, and the next key pressed.
            _plc.Inch(PlcAxis.Y, 2, 10, 10, 10, true);
            Assert.True(Until(() => _plc.PlcState.PositionY == y + 2 && !_plc.PlcState.IsBusy && !_plc.PlcState.IsMoving));
            _plc.AbortInch();
            _plc.Inch(PlcAxis.Z, 1, 10, 10, 10, true);

            Assert.True(Until(() => _plc.PlcState.PositionZ == z + 1 && !_plc.PlcState.IsInching));
        }

        [Fact]
        public void TaughtPositionIsDrivenExactly()
        {
            ConnectEnableAndHome();

            _plc.DriveToPosition(1.005, 2.25, 0.5, 10, 10, 10);

            Assert.True(Until(() => _plc.PlcState.PositionY == 2.25 && !_plc.PlcState.IsAdjustingPosition));
            Assert.Equal(1.005, _plc.PlcState.PositionX);
            Assert.Equal(0.5, _plc.PlcState.PositionZ);
        }

        [Fact]
        public void EnabledStateNotifiesOnReconnect()
        {
            Connect();
            _plc.SetPlcEnabled(true);
            // Once the PLC reports enabled, the enable request is withdrawn.
            Assert.True(Until(() => _plc.PlcState.IsEnabled && !_plc.PlcState.Enabled));
            _plc.Disconnect();
            // The old message loop ends on its next turn; the new connection must not meet it.
            Thread.Sleep(100);
            var enabledChanged = new ManualResetEventSlim();
            _plc.PlcState.DataChangedEvent += (sender, type) =>
            {
                if (type == PlcState.DataChangeType.PropertyEnabled)
                    enabledChanged.Set();
            };

            // The stand-in starts each connection disabled.
            Connect();

            Assert.True(enabledChanged.Wait(2000));
            Assert.False(_plc.PlcState.IsEnabled);
        }
    }
}
