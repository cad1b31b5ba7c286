/*
 * Contract for a connection: ConnectAsync takes a configuration and reports success through a
 * ConnectionCallback instead of a return value. Send and Read move raw bytes. State changes and
 * errors arrive through the two events, and the current state can also be read from
 * ConnectionState.
 */
namespace Zallevia.Sequencer.PlcCommunication.Communication
{
    using System;

    public interface ITcpConnection
    {
        #region Events

        event EventHandler<ConnectionErrorType> ConnectionError;
        event EventHandler ConnectionStateChanged;

        #endregion

        #region Properties

        ConnectionState ConnectionState { get; }
        ConnectionConfiguration CurrentConnectionConfiguration { get; }

        #endregion

        #region Methods

        void ConnectAsync(
            ConnectionConfiguration connectionConfiguration,
            ConnectionCallback callback);
        void AbortConnect();
        void Disconnect();
        void Send(byte[] bytes);
        byte[] Read(int size);

        #endregion
    }
}
