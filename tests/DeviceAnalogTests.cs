/*
 * Checks DeviceAnalog over an ASCII bus against two device kinds: "analog" answers the newer
 * protocol and "analog-old" answers only the older one. Open sets the baud rate and attaches the
 * bus before opening it, because the bus refuses baud changes once open. The old-protocol tests
 * call Refresh first, so the device has switched protocol before any register access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Buses;
using Devices;
using Xunit;

namespace Tests
{
    public class DeviceAnalogTests
    {
        private static DeviceAnalog Open(Line line)
        {
            var bus = new ASCIIbus(line.App) { BaudRate = 19200 };
            var device = new DeviceAnalog { Bus = bus };
            bus.Open();
            return device;
        }

        [Fact]
        public void NewProtocol_ReadWriteAndFloats()
        {
            using var line = new Line("analog", 0x2203);
            var device = Open(line);
            device.Write(0x2A, 0x0013);
            Assert.Equal(0x0013, device.Read(0x2A));
            device.WriteFloat(4, 12.5f);
            Assert.Equal(12.5f, device.ReadFloat(4));
        }

        [Fact]
        public void NewProtocol_NoteAndMeasuredValue()
        {
            using var line = new Line("analog", 0x2203, value: 21.25);
            var device = Open(line);
            device.NoteSet("tank");
            Assert.Equal("tank", device.NoteGet());
            Assert.Equal(21.25, device.ReadValue());
        }

        [Fact]
        public void Refresh_FallsBackToTheOldProtocol()
        {
            using var line = new Line("analog-old", 0xC806);
            var device = Open(line);
            device.Refresh();
            // The device gives no answer in the new protocol, so Refresh settles on the old one,
            // and FullDescription shows it.
            Assert.Equal("Devices.Analog.old", device.FullDescription);
            Assert.Equal(0xC806, device.Identification());
        }

        [Fact]
        public void OldProtocol_RegistersRoundTripThroughTheirScaling()
        {
            using var line = new Line("analog-old", 0xC806);
            var device = Open(line);
            device.Refresh();
            device.Write(43, unchecked((ushort)-5));
            Assert.Equal(unchecked((ushort)-5), device.Read(43));
            // Register 43 is 0x2B on the device, and 0xFFCE is -50 as a signed word, so the -5
            // written is stored ten times larger and Read scales it back.
            Assert.Equal(0xFFCE, line.Device.Devices[0].Reg(0x2B));
            device.Write(46, 100);
            Assert.Equal(100, device.Read(46));
            // The old protocol offers no write for register 45.
            Assert.Throws<UnsupportedFunctionException>(() => device.Write(45, 1));
        }

        [Fact]
        public void OldProtocol_DataBlockTakesOnlyWholeTables()
        {
            using var line = new Line("analog-old", 0xC806);
            var device = Open(line);
            device.Refresh();
            var words = Enumerable.Range(0, 35).Select(i => (ushort)(0x088F + i)).ToList();
            int events = 0;
            device.DataBlockEvent += (pos, max) => events++;
            device.DataBlock(0, 35, words);
            // Besides one event per word, eight more are raised, so 35 words give 43.
            Assert.Equal(35 + 8, events);
            // The first word of the table, 0x088F, lands at memory address 0x20.
            Assert.Equal(0x088F, ((IIdentification)device).MemoryRead(0x20));
            // Assert.Throws needs the exact type, so this expects a plain Exception for a table
            // one word short.
            Assert.Throws<Exception>(() => device.DataBlock(0, 34, words));
        }
    }
}
