/*
 * Connection states, readable through ITcpConnection.ConnectionState and announced by its change
 * event.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    public enum ConnectionState
    {
        Connected,
        Connecting,
        Disconnected,
        Reconnecting,
    }
}
