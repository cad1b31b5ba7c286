/*
 * Drives the cyclic PLC protocol object without a network. Each cycle feeds an 80-byte reply to
 * ReadCyclicMessage and then builds the next 85-byte telegram with CreateCyclicMessage, so queued
 * tasks move on only as the replies report the mode they are waiting for.
 */
using System;
using Zallevia.Sequencer.PlcCommunication.Communication;
using Xunit;

namespace Zallevia.Sequencer.Tests
{
    public class PlcProtocolTests
    {
        /// <summary>
        /// All bytes are zero except index 3, which carries the mode that the reply reports.
        /// </summary>
        private static byte[] Reply(byte opMode)
        {
            var body = new byte[80];
            body[3] = opMode;
            return body;
        }

        /// <summary>
        /// Reads the two bytes at offset 5 in the machine's byte order.
        /// </summary>
        private static ushort ControlWord(byte[] telegram) => BitConverter.ToUInt16(telegram, 5);

        [Fact]
        public void JogRequestReachesTelegram()
        {
            var protocol = new PlcCommunicationProtocoll();
            protocol.AddJogTask(PlcAxis.Y, 12.5, 100, 200, false);

            // While the reply reports 50, the telegram asks for mode 30 in byte 8 and sets only
            // the bit 0x2000. The jog values appear only after a reply reports 30.
            protocol.ReadCyclicMessage(Reply(50));
            byte[] telegram = protocol.CreateCyclicMessage();
            Assert.Equal(85, telegram.Length);
            Assert.Equal(30, telegram[8]);
            Assert.Equal(0x2000, ControlWord(telegram));

            protocol.ReadCyclicMessage(Reply(30));
            telegram = protocol.CreateCyclicMessage();
            Assert.Equal(0x0008, ControlWord(telegram));
            Assert.Equal(2, telegram[9]);
            foreach (int offset in new[] { 14, 38 })
            {
                // The inputs are scaled by 1000, and the false argument turns the last value
                // negative: 12.5 becomes 12500, 100 becomes 100000 and 200 becomes -200000.
                // Offsets 14 and 38 carry the same three values.
                Assert.Equal(12500, BitConverter.ToInt32(telegram, offset));
                Assert.Equal(100000, BitConverter.ToInt32(telegram, offset + 4));
                Assert.Equal(-200000, BitConverter.ToInt32(telegram, offset + 8));
            }

            protocol.AddEndJogTask();
            protocol.ReadCyclicMessage(Reply(30));
            // Ending the jog takes two cycles; only the second telegram has its control word back
            // at 0.
            protocol.CreateCyclicMessage();
            protocol.ReadCyclicMessage(Reply(30));
            Assert.Equal(0, ControlWord(protocol.CreateCyclicMessage()));
        }

        [Fact]
        public void HomingWaitsForItsModeBeforeTheNextTask()
        {
            var protocol = new PlcCommunicationProtocoll();
            protocol.AddHomeTask();
            protocol.AddJogTask(PlcAxis.X, 1, 1, 1, true);

            // The home task is queued first. As long as the replies keep reporting 50, every
            // telegram requests 20 and the jog task queued after it never starts.
            for (int telegram = 0; telegram < 3; telegram++)
            {
                protocol.ReadCyclicMessage(Reply(50));
                Assert.Equal(20, protocol.CreateCyclicMessage()[8]);
            }
            Assert.True(protocol.PlcState.IsHoming);
        }
    }
}
