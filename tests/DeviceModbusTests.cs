/*
 * Tests DeviceModbus at address 1 on a Modbus bus, where the device's register layout follows its
 * identification. Most devices here see register numbers shifted by 0x1000, while the 0x6A07
 * device, once identified, is addressed directly. Refresh picks a new or an old layout from the
 * identification. SetComm writes the serial settings differently in each layout, and the tests
 * then confirm the device still answers.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using Buses;
using Devices;
using Xunit;

namespace Tests
{
    public class DeviceModbusTests
    {
        private static DeviceModbus Open(Line line)
        {
            var bus = new Modbus(line.App) { BaudRate = 19200 };
            var device = new DeviceModbus { Address = 1, Bus = bus };
            bus.Open();
            return device;
        }

        [Fact]
        public void ReadWrite_UseTheOffsetUnlessTheDeviceIsACM()
        {
            using (var line = new Line("modbus", 0x1303))
            {
                var device = Open(line);
                device.Write(5, 0xABCD);
                Assert.Equal(0xABCD, device.Read(5));
                // Register 5 lands at 0x1005 on the device, 0x1000 above the number passed in.
                Assert.Equal(0xABCD, line.Device.Devices[0].Reg(0x1005));
                Assert.Equal(0x1303, device.Identification());
            }
            using (var line = new Line("modbus", 0x6A07))
            {
                var device = Open(line);
                // Identifying the device first lets the write below skip the 0x1000 offset, so
                // 0x2C0 is stored at 0x2C0.
                line.Identify(device);
                device.Write(0x2C0, 7);
                Assert.Equal(7, line.Device.Devices[0].Reg(0x2C0));
            }
        }

        [Theory]
        [InlineData(0x1303, "Devices.Modbus.new")]
        [InlineData(0x1301, "Devices.Modbus.old")]
        public void Refresh_ChoosesTheLayoutFromTheIdentity(int id, string description)
        {
            using var line = new Line("modbus", (ushort)id);
            var device = Open(line);
            device.Refresh();
            Assert.Equal(description, device.FullDescription);
        }

        [Fact]
        public void SetComm_NewLayout_DeviceAnswersAtTheNewAddress()
        {
            using var line = new Line("modbus", 0x1303);
            var device = Open(line);
            device.Refresh();
            device.SetComm(5, 9600, StopBits.One, Parity.Odd, true);
            Assert.Equal(5, device.Address);
            // In the new layout a single word at 0x1032 holds the settings, with the new address 5
            // in its low byte.
            Assert.Equal(0x0905, line.Device.Devices[0].Reg(0x1032));
            // Identification succeeds only if the device answers at address 5, since the object
            // now uses it.
            Assert.Equal(0x1303, device.Identification());
        }

        [Fact]
        public void SetComm_OldLayout_WritesSettingsAndAddressApart()
        {
            using var line = new Line("modbus", 0x1301);
            var device = Open(line);
            device.Refresh();
            device.Write(35, 0x0042);
            device.SetComm(7, 4800, StopBits.Two, Parity.None, true);
            // Register 35 is 0x1023. The low byte 0x42 written above survives while SetComm
            // replaces the high byte, giving 0x1242.
            Assert.Equal(0x1242, line.Device.Devices[0].Reg(0x1023));
            // The old layout keeps the address in a separate register, 0x1026, which is 0x1000
            // plus 38.
            Assert.Equal(7, line.Device.Devices[0].Reg(0x1026));
            Assert.Equal(0x1301, device.Identification());
        }

        [Fact]
        public void DataBlock_WritesTheTable()
        {
            using var line = new Line("modbus", 0x1303);
            var device = Open(line);
            var words = Enumerable.Range(0, 35).Select(i => (ushort)(i * 3)).ToList();
            device.DataBlock(0, 35, words);
            // Word 34 of the table is 34 * 3 = 102, read back from register 34.
            Assert.Equal(34 * 3, device.Read(34));
        }
    }
}
