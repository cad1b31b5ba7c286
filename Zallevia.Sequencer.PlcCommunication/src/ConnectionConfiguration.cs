namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    /// <summary>
    /// Configuration for the connection configuraton
    /// </summary>
    public class ConnectionConfiguration
    {
        /// <summary>
        /// Get and set the IP address of the Zallevia Advanced Motion Controller
        /// </summary>
        public string ConnectionAddress { get; set; }

        /// <summary>
        /// Get and set the port used to establish the EtherCAT connection
        /// </summary>
        public int ConnectionPort { get; set; }
    }
}
