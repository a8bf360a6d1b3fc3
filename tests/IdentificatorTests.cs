/*
 * Runs DeviceIdentificator.GetDevice through Line.Identify against real buses and checks what it
 * decides. The analog test first fills the device's memory with the Pt100 table from the
 * linearization files, so the matching step has something to find. It also drops an extra table
 * file beside them to see that file skipped. The Modbus tests show the result depending on
 * protocol, memory contents and the reported identification, and which exception each refusal
 * raises.
 */
using System;
using System.IO;
using System.Linq;
using Buses;
using Devices;
using Xunit;

namespace Tests
{
    public class IdentificatorTests
    {
        [Fact]
        public void GetDevice_AppliesTheEntryAndFindsTheLinearization()
        {
            using var line = new Line("analog", 0x2203);
            var bus = new ASCIIbus(line.App);
            var device = new DeviceAnalog { Bus = bus };
            bus.Open();
            // A table without a class attribute, with Pt100's a00 and a20, is passed over.
            string noClass = Path.Combine(DeviceIdentificator.StartupPath(), "NoClass.lin.xml");
            File.WriteAllText(noClass, "<Linears><Linear Name=\"Plain\" a00=\"FF38\" a20=\"0352\" /></Linears>");
            try
            {
                LinIdentificator pt100 = LinIdentificator.GetAllIdentificator("pt100").Single();
                // The table's text is hex words separated by spaces, and they become the 35 words
                // written from address 0.
                device.DataBlock(0, 35, pt100.elem.Value.Split(' ').Select(w => Convert.ToUInt16(w, 16)).ToList());

                DeviceIdentificator ident = line.Identify(device);
                Assert.Equal("Analog transmitter", ident.GetParameter("Name"));
                Assert.Equal("Analog", ident.GetParameter("Output"));
                Assert.Equal("ASCII", ident.GetParameter("Parameters"));
                // Single fails if the class-less table had also matched, so this proves it was
                // passed over.
                Assert.Equal("Pt100", ident.Linearizations.Single().Name);
                Assert.False(ident.GetParameterBool("DisableCon"));
            }
            finally
            {
                // Deleting in finally keeps the extra file in the startup directory from reaching
                // later tests.
                File.Delete(noClass);
            }
        }

        [Fact]
        public void GetDevice_FollowsProtocolAndMemoryConditions()
        {
            using var line = new Line("modbus", 0x1303);
            var bus = new Modbus(line.App);
            var device = new DeviceModbus { Address = 1, Bus = bus };
            bus.Open();
            // With 0x0100 at memory 0x29 the identificator sets Second, so its conditions read
            // device memory and not only the identification.
            device.Write(0x29, 0x0100);
            DeviceIdentificator ident = line.Identify(device);
            Assert.Equal("Digital", ident.GetParameter("Output"));
            // Over Modbus, Parameters comes back empty, unlike "ASCII" in the analog test.
            Assert.Equal("", ident.GetParameter("Parameters"));
            Assert.True(ident.GetParameterBool("Second"));
            Assert.False(ident.GetParameterBool("Thermo"));
            Assert.Empty(ident.Linearizations);
        }

        [Theory]
        [InlineData(0x1234, typeof(DeviceNotFoundException))]
        [InlineData(0x7708, typeof(DeviceUnsupportedException))]
        [InlineData(0x2203, typeof(ProcolUnsupportedException))]
        public void GetDevice_RefusesUnknownAndUnsupportedDevices(int id, Type exception)
        {
            using var line = new Line("modbus", (ushort)id);
            var bus = new Modbus(line.App);
            var device = new DeviceModbus { Address = 1, Bus = bus };
            bus.Open();
            // 0x1234 matches no entry, and 0x7708 is known but refused. 0x2203, the analog
            // device's identification, is not accepted over Modbus.
            Assert.Throws(exception, () => line.Identify(device));
        }
    }
}
