/*
 * Keeps a status-bar text in step with the PLC connection state. The constructor subscribes to the
 * service's ConnectionStateChanged event and starts the text at "Disconnected". Each event then
 * maps the new state to a display string, which reaches bound controls as a property change.
 */
namespace Zallevia.Sequencer.UiStatusBar.ViewModels
{
    using Zallevia.Sequencer.PlcCommunication.Communication;
    using Zallevia.Sequencer.ServicePlcCommunication.Interface;

    using Microsoft.Practices.Prism.Mvvm;

    public class StatusBarViewModel : BindableBase
    {
        private string _sequencerVersion;
        private string _plcVersion;
        private string _connectionStateText;
        private IPlcCommunicationService _plcCommunicationService;

        public string PlcConnectionStateText
        {
            get
            {
                return this._connectionStateText;
            }

            set
            {
                // SetProperty raises PropertyChanged only when the value differs, so a repeated
                // identical state causes no UI update.
                this.SetProperty(ref this._connectionStateText, value);
            }
        }

        public StatusBarViewModel(IPlcCommunicationService plcCommunicationService)
        {
            this._plcCommunicationService = plcCommunicationService;
            this._plcCommunicationService.ConnectionStateChanged += this.PlcCommunicationServiceOnConnectionStateChanged;
            // Gives the binding a text before the first state event arrives.
            this.PlcConnectionStateText = "Disconnected";
        }

        private void PlcCommunicationServiceOnConnectionStateChanged(object sender, ConnectionState connectionState)
        {
            switch (connectionState)
            {
                case ConnectionState.Reconnecting:
                    this.PlcConnectionStateText = "Reconnecting";
                    break;
                case ConnectionState.Connected:
                    // The address is read from the service's current configuration when the event
                    // is handled, giving "Connected to " followed by that address.
                    this.PlcConnectionStateText = string.Format("Connected to {0}", this._plcCommunicationService.CurrentConnectionConfiguration.ConnectionAddress);
                    break;
                case ConnectionState.Connecting:
                    this.PlcConnectionStateText = "Connecting";
                    break;
                case ConnectionState.Disconnected:
                    this.PlcConnectionStateText = "Disconnected";
                    break;
                // Any other state value leaves the previous text unchanged.
                default:
                    break;
            }
        }
    }
}
