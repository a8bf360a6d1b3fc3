/*
 * Presents an analog device whose firmware may speak either of two protocols. Both protocol
 * objects share one bus, and `protocol` points at the active one. Every device call is delegated
 * to that active protocol. Refresh switches between the protocols, and sometimes the baud rate,
 * until identification succeeds. The constructor forwards both protocols' progress events to this
 * object's DataBlockEvent, so listeners need not track the switch.
 */
using System;
using System.Collections.Generic;
using Buses;
using Devices.AnalogProtocols;
using System.Threading;


namespace Devices
{
    /// <summary>
    /// Class DeviceAnalog
    /// </summary>
    public class DeviceAnalog : IDevice, ISettingable, IIdentification
    {

        #region properites
        private ASCIIbus bus;

        private IAnalogProtocol protocol;


        private AnalogNew protocolNew = new AnalogNew();
        private AnalogOld protocolOld = new AnalogOld();

        #endregion

        public DeviceAnalog() : base() 
        {
            protocolNew.DataBlockEvent += new DataBlockDelegate(protocol_DataBlockEvent);
            protocolOld.DataBlockEvent += new DataBlockDelegate(protocol_DataBlockEvent);
            // New protocol is the default until Refresh proves otherwise.
            protocol = protocolNew; 
        }

        void protocol_DataBlockEvent(int pos, int max)
        {
            if (DataBlockEvent != null)
            {
                DataBlockEvent(pos, max);
            }
        }

        private void TestError(string data)
        {
        }

        #region DeviceSettings
        /// <summary>
        /// Tries every device protocol and setting
        /// </summary>
        public void Refresh()
        {
            // The currently active protocol is tried first and the other one second. If the old
            // protocol is picked in the first check, the second check probes it again.
            if (protocol.IsNew && !TestNewProtocol() && !TestOldProtocol())
            {
                throw new DeviceUnidentifieException();
            }
            if (!protocol.IsNew && !TestOldProtocol() && !TestNewProtocol())
            {
                throw new DeviceUnidentifieException();
            }
        }

        /// <summary>
        /// Test device with old protocol
        /// </summary>
        /// <returns></returns>
        private bool TestOldProtocol()
        {
            // The old protocol is always probed at 19200 baud. Only ReadException counts as
            // failure, and any other exception leaves Refresh.
            if (bus.BaudRate != 19200)
            {
                bus.Close();
                bus.BaudRate = 19200;
                bus.Open();
            }
            protocol = protocolOld;
            try
            {
                Identification();
                return true;
            }
            catch (ReadException) { return false; }
        }

        /// <summary>
        /// Test device with new protocol
        /// </summary>
        /// <returns></returns>
        private bool TestNewProtocol()
        {
            protocol = protocolNew;
            try { Read(0x33); return true; }

            catch (ReadException)
            {
                // If the first attempt fails, it retries once at the other rate. 19200 becomes
                // 9600, and any other rate becomes 19200.
                bus.Close(); if (bus.BaudRate == 19200) { bus.BaudRate = 9600; } else { bus.BaudRate = 19200; }
                bus.Open();
                try { Read(0x33); return true; }
                catch (ReadException) { return false; }
            }
        }
        #endregion

        #region iDevice Members
        public void Write(ushort address, ushort data)
        {
            bus.Flush();
            protocol.Write(address, data);
        }


        public ushort Read(ushort address)
        {
            bus.Flush();
            return protocol.Read(address);
        }


        public void Reset()
        {
            protocol.Reset();
        }


        public ushort Identification()
        {
            return protocol.Identification();
        }


        public void DataBlock(ushort start, ushort size, List<ushort> data)
        {
            protocol.DataBlock(start, size, data);
        }

        public event DataBlockDelegate DataBlockEvent;

        public string Specification
        {
            get { return "A"; }
        }

        public IBus Bus
        {
            get
            {
                return bus;
            }
            set
            {
                bus = value as ASCIIbus;
                // Both protocols receive the same bus, so switching protocols needs no
                // reassignment.
                protocolNew.Bus = bus;
                protocolOld.Bus = bus;
                bus.isSettingable = false;
            }
        }

        public void ResetAddress()
        {

        }

        ushort IIdentification.MemoryRead(ushort address)
        {
            return protocol.MemoryRead(address);
        }

        Protocols IIdentification.Protocol
        {
            get { return Protocols.Analog; }
        }

        ushort IIdentification.ID
        {
            get { return Identification(); }
        }

        public void NoteSet(string note)
        {
            protocol.NoteSet(note);
        }

        public string NoteGet()
        {
            return protocol.NoteGet();
        }

        public string FullDescription
        {
            get { return "Devices.Analog." + (protocol.IsNew ? "new" : "old"); }
        }

        public double ReadValue()
        {
            bus.Write("TDA1");
            string temp = bus.Read();
            // The first character is dropped, and '.' is replaced with the current culture's
            // separator before parsing. For example, a reply of "A23.5" in a comma culture becomes
            // "23,5", which parses to 23.5.
            temp = temp.Substring(1).Replace(".", Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
            double result;
            if (double.TryParse(temp, out result))
            {
                return result;
            }
            throw new ReadException("Read value: " + temp);
        }

        #endregion

        public void IdentificationDone(DeviceIdentificator deviceIdentificator)
        {

        }

        public float ReadFloat(ushort address)
        {
            return protocol.ReadFloat(address);
        }

        public void WriteFloat(ushort address, float data)
        {
            protocol.WriteFloat(address, data);
        }
    }
}
