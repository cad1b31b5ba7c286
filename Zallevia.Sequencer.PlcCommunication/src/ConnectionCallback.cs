/*
 * Callback passed to ConnectAsync, which reports the outcome through this single flag.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    public delegate void ConnectionCallback(
        bool success);
}
