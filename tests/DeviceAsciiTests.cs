/*
 * Exercises DeviceASCII at address 'A' over an ASCII bus: register access, notes, block writes,
 * moving to a new address and baud rate, and checksum detection in Refresh. Open attaches the bus
 * before opening it. It can also start a test with the checksum off, so Refresh can be seen to
 * change it. The SetComm tests check both the object's state and the StandIn's own record of its
 * address and baud option.
 */
using System;
using System.Collections.Generic;
using Buses;
using Devices;
using Xunit;

namespace Tests
{
    public class DeviceAsciiTests
    {
        private static DeviceASCII Open(Line line, bool checksum = false)
        {
            var bus = new ASCIIbus(line.App) { IsCRC = checksum };
            var device = new DeviceASCII { Address = 'A', Bus = bus };
            bus.Open();
            return device;
        }

        [Fact]
        public void ReadWriteIdentification()
        {
            using var line = new Line("ascii", 0x1303);
            var device = Open(line);
            device.Write(5, 0x1234);
            Assert.Equal(0x1234, device.Read(5));
            Assert.Equal(0x1303, device.Identification());
        }

        [Fact]
        public void NoteSet_ThenNoteGet()
        {
            using var line = new Line("ascii", 0x1303);
            var device = Open(line);
            device.NoteSet("boiler 2");
            Assert.Equal("boiler 2", device.NoteGet());
        }

        [Fact]
        public void DataBlock_WritesEveryWordAndReportsProgress()
        {
            using var line = new Line("ascii", 0x1303);
            var device = Open(line);
            var progress = new List<string>();
            device.DataBlockEvent += (pos, max) => progress.Add(pos + "/" + max);
            device.DataBlock(0x10, 3, new List<ushort> { 7, 8, 9 });
            // DataBlockEvent reports a 1-based position and the total after each word.
            Assert.Equal(new[] { "1/3", "2/3", "3/3" }, progress);
            // Three words written from 0x10 put the last one, 9, at 0x12.
            Assert.Equal(9, device.Read(0x12));
        }

        [Fact]
        public void SetComm_MovesTheDeviceToAFreeAddress()
        {
            using var line = new Line("ascii", 0x1303);
            var device = Open(line);
            device.SetComm('B', 9600, true);
            // After the move the object talks to 'B', so the later Identification only succeeds if
            // the device really answers there.
            Assert.Equal('B', device.Address);
            Assert.Equal(9600, device.GetBaudRate());
            Assert.Equal(2, line.Device.Devices[0].BaudOption);
            Assert.Equal(0x1303, device.Identification());
        }

        [Fact]
        public void SetComm_RefusesAnAddressInUse()
        {
            using var line = new Line("ascii", 0x1303, addresses: new int[] { 'A', 'B' });
            var device = Open(line);
            // A second device already answers at 'B', so the move is refused and neither the
            // object nor the device changes address.
            Assert.Throws<ApplicationException>(() => device.SetComm('B', 19200, true));
            Assert.Equal('A', device.Address);
            Assert.Equal('A', line.Device.Devices[0].Address);
        }

        [Fact]
        public void Refresh_SwitchesTheChecksumModeUntilTheDeviceAnswers()
        {
            using var line = new Line("ascii", 0x1303, checksum: true);
            var device = Open(line);
            device.Refresh();
            // Open left IsCRC false, so Refresh is what put the bus into checksum mode to match
            // the device.
            Assert.True(((ASCIIbus)device.Bus).IsCRC);
            Assert.Equal(0x1303, device.Identification());
        }
    }
}
