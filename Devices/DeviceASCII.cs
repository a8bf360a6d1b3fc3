/*
 * Drives a device over an addressed ASCII protocol. Each command embeds the one-character Address,
 * and values travel as four hex digits. Read and Write first flush the bus, then strip leading
 * NUL, '?' and space characters before checking the echo. Identification is a read of register 51,
 * and Refresh, Reset and SetComm use it as a probe. SetComm changes address and baud rate through
 * a sequence of commands, each of which must be answered with "OK".
 */
using System;
using System.Collections.Generic;
using Buses;
using System.Threading;

namespace Devices
{
    public class DeviceASCII : IDevice, ISettingable, IIdentification
    {
        #region ISettingable Members

        public char Address { get; set; }

        private ASCIIbus bus;

        private static string getHex(ushort nmr)
        {
            return nmr.ToString("X").PadLeft(4, '0');
        }

        #endregion

        #region IDevice Members

        public void Refresh()
        {

            try
            {
                Identification();
            }
            catch (Exception)
            {
                // If identification fails, the bus's CRC setting is flipped, so repeated Refresh
                // calls alternate between the two modes until the device answers.
                bus.IsCRC = !bus.IsCRC;
            }
        }

        public void Write(ushort address, ushort data)
        {
            bus.Flush();
            bus.Write(String.Format("TZ{0}{1}{2}", Address, getHex(address), getHex(data)));
            String input = bus.Read().TrimStart(new char[] { '\0', '?', ' ' });
            // Only the last eight characters must match, and they must be the address and data
            // hex. This accepts any prefix the reply carries.
            if (input.Length < 8 || input.Substring(input.Length - 8) != String.Format("{0}{1}", getHex(address), getHex(data)))
            {
                throw new WriteException();
            }
        }


        public ushort Read(ushort address)
        {
            bus.Flush();
            bus.Write(String.Format("TM{0}{1}", Address, getHex(address)));
            String input = bus.Read().TrimStart(new char[] { '\0', '?', ' ' });
            // After trimming, a reply of 9–12 characters is accepted, and its last four hex digits
            // are the value.
            if (input.Length < 9 || input.Length > 12) { throw new ReadException(); }
            input = input.Substring(input.Length - 4);
            return Convert.ToUInt16(input, 16);
        }


        public void Reset()
        {
            bus.Write(String.Format("TR{0}1", Address));
            Thread.Sleep(2000);
            try { bus.Read(); }
            catch (Exception) { }
            // Both the reset reply and the identification afterwards only drain the line, so any
            // failures they raise are ignored.
            try { Identification(); }
            catch (Exception) { }
        }


        public ushort Identification()
        {
            return Read(51);
        }


        public void DataBlock(ushort start, ushort size, List<ushort> data)
        {
            for (ushort i = 0; i < size; i++)
            {
                if (DataBlockEvent != null)
                {
                    DataBlockEvent(i + 1, size);
                }
                Write((ushort)(start + i), data[i]);
            }

        }

        public event DataBlockDelegate DataBlockEvent;

        public string Specification
        {
            get { return Address.ToString(); }
        }

        public IBus Bus
        {
            get
            {
                return bus;
            }
            set
            {
                // The value must be an ASCIIbus. Otherwise the cast yields null and the next line
                // throws.
                bus = value as ASCIIbus;
                bus.isSettingable = true;
            }
        }

        public void NoteSet(string note)
        {
            bus.Write(String.Format("TZ{0}10{1}", Address, note));
            TestReplyOK();
        }

        public string NoteGet()
        {
            bus.Write(String.Format("TM{0}10", Address));
            string input = bus.Read();
            // Removes an optional leading '>', then either two characters (when the first is '1'
            // or '2') or one.
            if (input[0] == '>')
                input = input.Substring(1);
            if (input[0] == '1' || input[0] == '2')
                return input.Substring(2, input.Length - 2);
            return input.Substring(1, input.Length - 1);
        }


        public void ResetAddress()
        {
            Address = 'A';
        }

        #endregion

        #region IIdentification Members

        public ushort MemoryRead(ushort address)
        {
            return Read(address);
        }

        public Protocols Protocol
        {
            get { return Protocols.ASCII; }
        }

        public ushort ID
        {
            get { return Identification(); }
        }

        #endregion

        public object GetBaudRate()
        {
            return bus.BaudRate;
        }

        public void SetComm(char address, int baudrate, bool setBus)
        {
            char oldaddress = Address;
            if (address != Address)
            {
                Address = address;
                try
                {
                    // This probes the target address. An answer means another device holds it, so
                    // the ApplicationException is rethrown. Any other exception means the address
                    // is free. The finally block restores the old address in both cases.
                    Identification();
                    throw new ApplicationException(String.Format("Address {0:X} is in use", address));
                }
                catch (ApplicationException)
                {
                    throw;
                }
                catch (Exception)
                {
                }
                finally
                {
                    Address = oldaddress;
                }
            }
            if (Address != address)
            {
                // The address change is sent to the current address and must be confirmed with
                // "OK" before the device is reset.
                bus.Write(String.Format("TA{0}{1}", Address, address));
                TestReplyOK();
                Reset();
            }
            int baudIndex = GetBaudRateIndex(baudrate);
            // The baud-rate command goes to the new address. For example, 9600 is sent as index 2.
            bus.Write(String.Format("TV{0}{1}", address, baudIndex));
            TestReplyOK();
            Address = address;
            Reset();
            if (setBus)
            {
                bus.Close();
                bus.BaudRate = baudrate;
                bus.Open();
            }
            else
            {
                // When setBus is false, the bus keeps its old baud rate and the object goes back
                // to its old address.
                Address = oldaddress;
            }
        }

        private void TestReplyOK()
        {
            string input = bus.Read();
            // Only the last two characters of the reply are checked. A reply shorter than two
            // characters makes Substring throw.
            if (input.Substring(input.Length - 2) != "OK")
            {
                throw new ReadException();
            }
        }

        private static int GetBaudRateIndex(int baudrate)
        {
            switch (baudrate)
            {
                case 19200: return 1;
                case 9600: return 2;
                case 4800: return 3;
                case 2400: return 4;
                case 1200: return 5;
                case 600: return 6;
                // Any rate not listed maps to index 0.
                default: return 0;
            }
        }


        public string FullDescription
        {
            get { return "Devices.DeviceASCII"; }
        }

        public double ReadValue()
        {
            throw new NotImplementedException();
        }

        #region IDevice Members


        public void IdentificationDone(DeviceIdentificator deviceIdentificator)
        {

        }

        #endregion

        public float ReadFloat(ushort address)
        {
            throw new NotImplementedException();
        }

        public void WriteFloat(ushort address, float data)
        {
            throw new NotImplementedException();
        }

    }
}
