/*
 * Drives ASCIIbus and Modbus directly over a Line by sending raw command strings to the device on
 * the far end, then checks the reply text or the exception type. Each test opens its bus before
 * the first command and closes it at the end, and the Line's using scope tears the cable down.
 */
using System;
using Buses;
using Xunit;

namespace Tests
{
    public class BusTests
    {
        [Fact]
        public void AsciiBus_SendCommand_ReturnsTheDevicesReply()
        {
            using var line = new Line("ascii", 0x1303);
            var bus = new ASCIIbus(line.App);
            bus.Open();
            // The reply to a read of register 0033 ends with 1303, the identification the Line was
            // created with.
            Assert.Equal("A00331303", bus.SendCommand("TMA0033"));
            // Nothing answers at address B: the read times out.
            Assert.Throws<ReadException>(() => bus.SendCommand("TMB0033"));
            // Changing the baud rate on an open bus is refused, so callers set BaudRate before
            // Open, as the device tests' helpers do.
            Assert.Throws<OpenBusException>(() => bus.BaudRate = 9600);
            bus.Close();
        }

        [Fact]
        public void AsciiBus_Checksum_IsSentAndChecked()
        {
            using (var line = new Line("ascii", 0x1303, checksum: true))
            {
                // With IsCRC set, the bus adds a checksum to each command and checks and strips
                // the one in the reply, so the reply text matches the plain case.
                var bus = new ASCIIbus(line.App) { IsCRC = true };
                bus.Open();
                Assert.Equal("A00331303", bus.SendCommand("TMA0033"));
                bus.Close();
            }
            // A device without checksum mode answers "AOK", which fails the check.
            using (var line = new Line("ascii", 0x1303))
            {
                var bus = new ASCIIbus(line.App) { IsCRC = true };
                bus.Open();
                Assert.Throws<CRCException>(() => bus.SendCommand("TZA10note"));
                bus.Close();
            }
        }

        [Fact]
        public void Modbus_SendCommand_TakesHexWithSeparators()
        {
            using var line = new Line("modbus", 0x1303);
            var bus = new Modbus(line.App);
            bus.Open();
            Assert.Equal("01 06 10 05 00 FF ", bus.SendCommand("01 06 10 05 00 FF"));
            // Colon and hyphen separate bytes just as spaces do. This reads one register at 1005,
            // which the previous command set to 00FF, so the reply ends with its decimal value
            // 255.
            Assert.Equal("01 03 02 00 FF  = 255", bus.SendCommand("01:03-10 05 00 01"));
            // An odd number of hex digits cannot form whole bytes.
            Assert.Throws<FormatException>(() => bus.SendCommand("01 03 1"));
            Assert.Throws<UnknownFunctionException>(() => bus.SendCommand("01 04 00 00 00 01"));
            // Function 03 is known, but a read at address 2000 is refused with this exception.
            Assert.Throws<BadRegisterCountException>(() => bus.SendCommand("01 03 20 00 00 01"));
            bus.Close();
        }
    }
}
