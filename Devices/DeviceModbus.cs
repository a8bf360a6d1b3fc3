/*
 * Drives one device on a Modbus bus by building raw request frames (device address, function code,
 * big-endian fields) and reading the replies through the shared Modbus bus field. Every request
 * first sleeps WaitTime. Register reads and writes shift the register into a second range unless
 * the device is marked ACM, which IdentificationDone decides. Refresh or IdentificationDone choose
 * the new or old layout, and SetComm relies on that choice when it writes the port settings into
 * the device and can then reopen the local bus with the same values.
 */
using System;
using System.Collections.Generic;
using Buses;

namespace Devices
{
    /// <summary>
    /// Not thrown anywhere in this file.
    /// </summary>
    [Serializable()]
    public class ProcolUnsupportedException : Exception
    {
        public ProcolUnsupportedException()
        { }

        public ProcolUnsupportedException(string message)
            : base(message)
        { }

        public ProcolUnsupportedException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ProcolUnsupportedException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
    /// <summary>
    /// Talks to one device on a Modbus bus using function codes 3, 6, 8 and 17; every member needs
    /// the Modbus bus that Bus holds.
    /// </summary>
    public class DeviceModbus : IDevice, ISettingable, IIdentification
    {
        /// <summary>
        /// Set only through Bus; stays null when the assigned bus is not a Modbus, and every
        /// request then fails.
        /// </summary>
        private Modbus bus;

        /// <summary>
        /// Defaults to 1, the same value ResetAddress restores.
        /// </summary>
        private byte address = 0x01;
        /// <summary>
        /// Starts as MBnew, the enum's first value, until Refresh or IdentificationDone runs.
        /// </summary>
        private ModbusTypes Type;

        /// <summary>
        /// False until IdentificationDone reports IsACM.
        /// </summary>
        private bool ACM;

        private int WaitTime
        {
            get
            {
                // Integer milliseconds that shrink as speed rises: 9600 baud gives 14 ms, 19200
                // gives 7 ms.
                return 140000 / bus.BaudRate;
            }
        }

        private enum ModbusTypes
        {
            MBnew,
            MBold
        }
        #region Flash operations
        public void Write(UInt16 address, UInt16 data)
        {
            bus.Flush();
            // For non-ACM devices the register moves into the 0x1000 range, so register 50 becomes
            // 0x1032; the echo check below compares against this shifted value.
            if (!ACM)
                address |= 0x1000;
            System.Threading.Thread.Sleep(WaitTime);
            bus.SendBytes(new byte[]{this.address, 
                6,
                (byte) ((address & 0xFF00) >> 8), 
                (byte)address, (byte) ((data & 0xFF00) >> 8), (byte)data});

            byte[] ans;
            ans = bus.RecieveBytes();
            // A function 6 reply echoes the register in bytes 2–3 and the value in bytes 4–5; any
            // mismatch is reported as WriteException.
            if (((ans[4] << 8 | ans[5]) != data) || ((ans[2] << 8 | ans[3]) != address))
                throw new WriteException();
        }

        public UInt16 Read(UInt16 address)
        {
            byte[] send;
            UInt16 result;

            try
            {
                bus.Flush();
                if(!ACM)
                    address |= 0x1000;
                System.Threading.Thread.Sleep(WaitTime);
                // Function 3 request for exactly one register (quantity 0x0001).
                bus.SendBytes(new byte[]{this.address, 
                        0x03,
                        (byte)((address & 0xFF00) >> 8), 
                        (byte)(address & 0x00FF), 
                        0x00, 0x01});

                send = bus.RecieveBytes();

                // Byte 2 of the reply is the byte count, so the single register value sits in
                // bytes 3 and 4.
                result = Convert.ToUInt16((send[3] << 8) | (send[4]));
            }
            catch (Exception)
            {
                throw;
            }

            return result;
        }
        #endregion

        #region IIdentification Members

        public UInt16 Identification()
        {
            System.Threading.Thread.Sleep(WaitTime);

            // Function 17 request with no data field; unlike Read and Write it does not flush the
            // bus first.
            bus.SendBytes(new byte[] { address,
                    17 
                });

            byte[] res = bus.RecieveBytes();

            // Takes the two bytes after the byte count; Refresh reads the low nibble of this
            // value.
            return Convert.ToUInt16((res[3] << 8) | res[4]);
        }

        #endregion

        #region IDevice Members


        public void Reset()
        {
            System.Threading.Thread.Sleep(WaitTime);
            // Function 8 with sub-function 0x0001 and data 0xFF00; the reply is read but not
            // checked.
            bus.SendBytes(new byte[] { address, 
                    8, 
                    0x0, 0x01,
                    0xFF, 0x00 });
            bus.RecieveBytes();
            // Fixed two-second pause after the reply, before the caller sends anything else.
            System.Threading.Thread.Sleep(2000);
        }
        public string NoteGet()
        {
            throw new NotSupportedException();
        }
        public void NoteSet(string note)
        {
            throw new NotSupportedException();
        }
        public string Specification
        {
            // Two uppercase hex digits, e.g. address 5 gives "0x05".
            get { return "0x" + address.ToString("X").PadLeft(2, '0'); }
        }

        public byte Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }
        public Buses.IBus Bus
        {
            get
            {
                return bus;
            }
            set
            {
                // The as cast stores null for any bus that is not a Modbus.
                bus = value as Modbus;
            }
        }
        #endregion


        #region DataBlock

        /// <summary>
        /// Writes data[0..size-1] one register at a time, starting at start; data needs at least
        /// size items.
        /// </summary>
        public void DataBlock(UInt16 start, UInt16 size, List<ushort> data)
        {
            for (ushort i = 0; i < size; i++)
            {
                if (DataBlockEvent != null)
                    DataBlockEvent(i + 1, size);
                Write((ushort)(start + i), data[i]);
            }
        }

        public event DataBlockDelegate DataBlockEvent;
        #endregion

        #region IIdentification Members


        ushort IIdentification.MemoryRead(ushort address)
        {
            return Read(address);
        }

        ushort IIdentification.ID
        {
            get { return Identification(); }
        }

        Protocols IIdentification.Protocol
        {
            get
            {
                return Protocols.Modbus;
            }
        }

        #endregion

        #region IDevice Members

        public void Refresh()
        {
            ushort ID = Identification();
            // Low nibble 3 or more selects the new layout: ID 0x0123 gives new, 0x0122 gives old.
            if ((ID & 0xF) >= 3)
                Type = ModbusTypes.MBnew;
            else
                Type = ModbusTypes.MBold;
        }

        #endregion

        #region ISettingable Members

        public void GetComm(out int baudRate, out System.IO.Ports.StopBits stop, out System.IO.Ports.Parity parity)
        {
            baudRate = bus.BaudRate;
            stop = bus.StopBits;
            parity = bus.Parity;
        }

        public void SetComm(Byte address, int baudRate, System.IO.Ports.StopBits stop, System.IO.Ports.Parity parity, bool setBus)
        {
            // Probes the target address first: a reply from Identification means another device
            // holds it, while a timeout or other failure is taken as free.
            if (address != Address)
            {
                byte prevA = Address;
                Address = address;
                try
                {
                    Identification();
                    throw new ApplicationException(String.Format("Address {0:X} is in use", address));

                }
                catch (ApplicationException)
                {
                    // Passes on the "in use" error; any other exception is swallowed and the
                    // change goes ahead.
                    throw;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Restores the old address whether or not the probe answered, so the settings
                    // below still go to the current device.
                    Address = prevA;
                }
            }
            if (Type == ModbusTypes.MBnew)
                SetCommNew(address, baudRate, stop, parity);
            else
                SetCommOld(address, baudRate, stop, parity);

            // Only with setBus does the local port switch to the new address and line settings, so
            // the program can keep talking to the device after it changes.
            if (setBus)
            {
                this.Address = address;
                bus.Close();
                bus.BaudRate = baudRate;
                bus.StopBits = stop;
                bus.Parity = parity;
                bus.Open();
            }
        }

        private void SetCommNew(Byte address, int baudRate, System.IO.Ports.StopBits stop, System.IO.Ports.Parity parity)
        {
            byte temp = 0;

            // Speed code 0–3: 19200→0, 9600→1, 4800→2, any other speed→3.
            switch (baudRate)
            {
                case 9600:
                    temp = 1;
                    break;
                case 4800:
                    temp = 2;
                    break;
                case 19200:
                    temp = 0;
                    break;
                default:
                    temp = 3;
                    break;
            }
            // The speed code occupies bits 3 and up; the parity/stop code goes in the low bits.
            temp <<= 3;

            switch (parity)
            {
                case System.IO.Ports.Parity.Even:
                    temp += 0;
                    break;
                case System.IO.Ports.Parity.Odd:
                    temp += 1;
                    break;
                // Parities other than Even or Odd use the stop bits instead: two stop bits give 2,
                // anything else gives 4.
                default:
                    if (stop == System.IO.Ports.StopBits.Two)
                        temp += 2;
                    else
                        temp += 4;
                    break;
            }
            // The code goes in the high byte and the new address in the low byte: 9600, Odd,
            // address 5 gives 9<<8|5 = 0x0905.
            if (ACM)
                this.Write(714, (UInt16)((temp << 8) | address));
            else
                this.Write(50, (UInt16)((temp << 8) | address));
            // Reset is sent to the device at the address it had before the change.
            this.Reset();
        }

        private void SetCommOld(Byte address, int baudRate, System.IO.Ports.StopBits stop, System.IO.Ports.Parity parity)
        {
            byte temp = 0;
            byte low;

            switch (baudRate)
            {
                case 9600:
                    temp = 1;
                    break;
                case 4800:
                    temp = 2;
                    break;
                case 19200:
                    temp = 0;
                    break;
                default:
                    temp = 3;
                    break;
            }
            temp <<= 3;

            switch (parity)
            {
                case System.IO.Ports.Parity.Even:
                    temp += 0;
                    break;
                case System.IO.Ports.Parity.Odd:
                    temp += 1;
                    break;
                default:
                    if (stop == System.IO.Ports.StopBits.Two)
                        temp += 2;
                    else
                        temp += 4;
                    break;
            }

            // Keeps the current low byte of register 35 so only the high byte changes.
            low = (byte)(this.Read(35) & 0xFF);

            this.Write(35, (UInt16)((temp << 8) | low));
            // The old layout stores the address in a separate register, 38.
            this.Write(38, address);
            this.Reset();
        }

        public void ResetAddress()
        {
            // Changes only the local field; nothing is sent to the device.
            Address = 1;
        }

        public string FullDescription
        {
            get { return "Devices.Modbus." + ((Type == ModbusTypes.MBnew) ? "new" : "old"); }
        }

        #endregion

        #region IDevice Members


        public double ReadValue()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IIdentification Members


        public void IdentificationDone(DeviceIdentificator deviceIdentificator)
        {
            if (deviceIdentificator.GetParameterBool("IsACM"))
            {
                ACM = true;
                // ACM devices always use the new layout; for non-ACM devices Type is left as it
                // was.
                Type = ModbusTypes.MBnew;                
            }
            else
            {
                ACM = false;
            }
        }

        #endregion

        #region IDevice Members

        public float ReadFloat(UInt16 address)
        {
            throw new NotSupportedException();
        }

        public void WriteFloat(UInt16 address, float data)
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// position runs from 1 to max, as raised by DataBlock.
    /// </summary>
    public delegate void DataBlockDelegate(int position, int max);
}
