/*
 * Kinds of failure carried by the ConnectionError event of ITcpConnection.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    public enum ConnectionErrorType
    {
        NoResponseFromPlc,
        ConnectionDenied,
        ConnectionBroken,
    }
}
