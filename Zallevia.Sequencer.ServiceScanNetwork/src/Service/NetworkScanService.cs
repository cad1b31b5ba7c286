/*
 * Runs a multicast device scan on a background STA thread and relays its findings to the UI
 * thread. ScanNetwork starts ScanTask, which builds a fresh ScanHandlerContainer with one
 * multicast handler and starts it. Each scanned device is appended to ScanResult and announced
 * through ScanResultsChanged, and ScanFinished follows once the container stops scanning, both
 * through the application dispatcher.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Zallevia.Scan;
using Zallevia.Scan.GenericMulticast;
using Zallevia.Sequencer.ServiceScanNetwork.Interface;
using Zallevia.Sys.Persistance;

namespace Zallevia.Sequencer.ServiceScanNetwork.Service
{
    public class NetworkScanService : INetworkScanService
    {
        #region Fields

        private ScanHandlerContainer _scanControlContainer;

        #endregion

        #region Properties

        public List<ScanInformationVar> ScanResult { get; set; }

        #endregion

        #region Events

        public event System.EventHandler<ScanInformationVar> ScanResultsChanged;
        public event System.EventHandler ScanFinished;

        #endregion

        #region Constructors

        public NetworkScanService()
        {
            // StorageManager.Storage is static, so constructing this service replaces whatever
            // storage the process held before.
            StorageManager.Storage = new StorageRegistry(@"SOFTWARE\Zallevia\ZalleviaFieldDeviceTool");
            ScanResult = new List<ScanInformationVar>();
        }

        #endregion

        #region Methods

        public void ScanNetwork()
        {
            var baseThread = new Thread(ScanTask) { IsBackground = true };
            // The apartment state must be set before Start; the caller returns at once, and being
            // a background thread it does not keep the process alive.
            baseThread.SetApartmentState(ApartmentState.STA);

            baseThread.Start();
        }

        private void ScanTask()
        {
            // On a repeated scan, the previous container is disposed before being replaced.
            if (_scanControlContainer != null)
                _scanControlContainer.Dispose();

            _scanControlContainer = new ScanHandlerContainer(true, false);

            var multicast = new ScanHandler { EnableFirmwareDownload = false };
            multicast.DeviceScanned += MulticastDeviceScannedHandler;
            _scanControlContainer.AddControl(multicast);

            _scanControlContainer.ScanningChanged += ScanControlContainerOnScanningChanged;

            _scanControlContainer.Scan();
        }

        private void ScanControlContainerOnScanningChanged(object sender, System.EventArgs eventArgs)
        {
            // Only a change to the not-scanning state is reported as finished.
            if (!_scanControlContainer.Scanning)
            {
                // switch to UI thread
                Application.Current.Dispatcher.Invoke(
                    () => { ScanFinished?.Invoke(this, new System.EventArgs()); });
            }
        }

        private void MulticastDeviceScannedHandler(object sender, ScannedDeviceEventArgs args)
        {
            // switch to UI thread
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Dispatcher.Invoke is synchronous, so the scan thread waits while the list is
                // updated and subscribers run on the UI thread.
                ScanResult.Add(args.Device);
                ScanResultsChanged?.Invoke(this, args.Device);
            });
        }

        #endregion
    }
}
