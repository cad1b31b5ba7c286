/*
 * Drives a dialog that lists network devices found by a scan service and lets the user choose one
 * to connect to. The constructor subscribes to the service's result and finished events and then
 * starts a scan at once. Each reported device is appended to DeviceEntries, and the finished event
 * clears Scanning. The Connect command is enabled only while an entry is selected. Within this
 * class only that command sets DialogResult to Connect; every other way of closing leaves the
 * initial Cancel.
 */
namespace Zallevia.Sequencer.UiToolBar.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Net;

    using Zallevia.CustomWindow;
    using Zallevia.Scan;
    using Zallevia.Sequencer.ServiceScanNetwork.Interface;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Mvvm;

    public class ConnectDialogViewModel : BindableBase
    {
        private bool _scanning;

        public DelegateCommand<ZalleviaMainWindow> CancelCommand { get; set; }

        public DelegateCommand<ZalleviaMainWindow> ConnectCommand { get; set; }

        public ConnectDialogResult DialogResult
        {
            get;
            set;
        }

        /// <summary>
        /// SetProperty returns true only when the value really changes, so NotScanning is announced
        /// only then and bindings to the inverse stay in step.
        /// </summary>
        public bool Scanning
        {
            get
            {
                return _scanning;
            }

            set
            {
                if (this.SetProperty(ref _scanning, value))
                {
                    this.OnPropertyChanged(nameof(NotScanning));
                }
            }
        }

        /// <summary>
        /// Has no storage of its own; its change notice comes from the Scanning setter.
        /// </summary>
        public bool NotScanning => !_scanning;

        #region IP Address

        /// <summary>
        /// Null while no entry is selected.
        /// </summary>
        public IPAddress IpAddress => SelectedDeviceEntry?.DeviceIPObject;

        #endregion

        #region DeviceEntries

        public ObservableCollection<NetworkDeviceEntry> DeviceEntries { get; set; }

        #endregion

        #region SelectedDeviceEntry

        private NetworkDeviceEntry _selectedNetworkEntry;

        public NetworkDeviceEntry SelectedDeviceEntry
        {
            get
            {
                return _selectedNetworkEntry;
            }

            set
            {
                _selectedNetworkEntry = value;
                // Makes the Connect command re-run CanDoConnectCommand, so setting null here
                // disables Connect and picking an entry enables it.
                this.ConnectCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region ScanNetworkCommand

        public DelegateCommand ScanNetworkCommand
        {
            get; set;
        }

        #endregion

        #region Initializer

        private INetworkScanService _networkScanService;

        /// <summary>
        /// Initializes a new instance of the ConnectDialogViewModel class.
        /// </summary>
        public ConnectDialogViewModel(INetworkScanService networkScanService)
        {
            _networkScanService = networkScanService;
            // Handlers are attached before Scan() below, so events from the first scan are not
            // missed.
            _networkScanService.ScanFinished += NetworkScanServiceOnScanFinished;
            _networkScanService.ScanResultsChanged += NetworkScanServiceOnScanResultsChanged;

            DialogResult = ConnectDialogResult.Cancel;
            this.CancelCommand = new DelegateCommand<ZalleviaMainWindow>(this.DoCancelCommand);
            // The commands and DeviceEntries must exist before Scan() runs, because the scan
            // clears the list and the selection setter calls ConnectCommand.
            this.ConnectCommand = new DelegateCommand<ZalleviaMainWindow>(this.DoConnectCommand, this.CanDoConnectCommand);
            this.ScanNetworkCommand = new DelegateCommand(this.DoScanNetworkCommand);

            this.DeviceEntries = new ObservableCollection<NetworkDeviceEntry>();

            Scan();
        }

        public void Scan()
        {
            DoScanNetworkCommand();
        }

        #region do commands

        private void DoCancelCommand(ZalleviaMainWindow dialogWindow)
        {
            dialogWindow.Close();
        }

        private void DoConnectCommand(ZalleviaMainWindow dialogWindow)
        {
            DialogResult = ConnectDialogResult.Connect;
            dialogWindow.Close();
        }

        private bool CanDoConnectCommand(ZalleviaMainWindow dialogWindow)
        {
            return SelectedDeviceEntry != null;
        }



        #endregion

        #endregion


        #region events

        private void NetworkScanServiceOnScanResultsChanged(object sender, ScanInformationVar device)
        {
            // Entries are appended in arrival order; the list is emptied only when a new scan
            // starts.
            this.DeviceEntries.Add(new NetworkDeviceEntry(device));
        }

        private void NetworkScanServiceOnScanFinished(object sender, EventArgs eventArgs)
        {
            this.Scanning = false;
        }

        #endregion

        private void DoScanNetworkCommand()
        {
            // Old results and the old selection are dropped first, so a new scan never mixes with
            // stale rows, and Connect is disabled until something new is picked.
            this.DeviceEntries.Clear();
            this.SelectedDeviceEntry = null;

            // Set before starting the scan, so a finish event raised during ScanNetwork is not
            // overwritten back to true.
            Scanning = true;
            
            _networkScanService.ScanNetwork();
        }
    }
}
