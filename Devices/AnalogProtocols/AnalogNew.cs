/*
 * Implements an analog device protocol that addresses registers by number. Each call sends one
 * ASCII command on the stored bus, reads one reply, and then checks it or parses it. Addresses and
 * values are sent as four uppercase hex digits from getHex, so 51 becomes "0033". Bus must be
 * assigned before any other call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Buses;
using System.Threading;

namespace Devices.AnalogProtocols
{
    class AnalogNew : IAnalogProtocol
    {
        private ASCIIbus bus;

        private string getHex(ushort nmr)
        {
            return nmr.ToString("X").PadLeft(4, '0');
        }

        public void Write(ushort address, ushort data)
        {
            bus.Write(String.Format("TZA{0}{1}", getHex(address), getHex(data)));
            String input = bus.Read();
            // The reply must echo the address and data exactly, so writing 18 to 51 expects
            // "A00330012". Any other reply throws WriteException.
            if (input != String.Format("A{0}{1}", getHex(address), getHex(data)))
            {
                throw new WriteException();
            }
        }
        public ushort Read(ushort address)
        {
            bus.Write(String.Format("TMA{0}", getHex(address)));
            String input = bus.Read();
            // After leading NUL, '?' and space characters are removed, the reply must be nine
            // characters long. The value is its last four hex digits, so "A00330012" gives 18.
            String value = input.TrimStart(new char[] { '\0', '?', ' ' });
            if (value.Length != 9) { throw new ReadException(); }
            value = value.Substring(5);
            return Convert.ToUInt16(value, 16);
        }

        public void Reset()
        {
            bus.Write("TRA1");
            Thread.Sleep(2000);
            // The reset reply and the follow-up read of register 0x33 only drain the line, and any
            // errors they raise are ignored.
            try { bus.Read(); }
            catch (Exception) { }

            try
            { 
            bus.Write("TMA0033");
            bus.Read(); 
            }
            catch (Exception) { }
        }

        public ushort Identification()
        {
            return Read(51);
        }

        public event DataBlockDelegate DataBlockEvent;

        public void DataBlock(ushort start, ushort size, List<ushort> data)
        {
            for (ushort i = 0; i < size; i++)
            {
                if (DataBlockEvent != null)
                {
                    // Progress is reported 1-based before each word is written. The list must hold
                    // at least size items.
                    DataBlockEvent(i + 1, size);
                }
                Write((ushort)(start + i), data[i]);
            }
        }

        public ASCIIbus Bus
        {
            get
            {
                return bus;
            }
            set
            {
                bus = value;
                bus.isSettingable = false;
            }
        }


        public ushort MemoryRead(ushort address)
        {
            return Read(address);
        }

        public void NoteSet(string note)
        {
            bus.Write("TZA10" + note);
            string input = bus.Read();
            // A reply that starts with '1' or '2' loses two leading characters, and any other
            // reply loses one. An empty reply makes input[0] throw.
            if (input[0] == '1' || input[0] == '2')
                input = input.Substring(2, input.Length - 2);
            else
                input = input.Substring(1, input.Length - 1);

            if (input != "OK")
                throw new WriteException();
        }

        public string NoteGet()
        {
            bus.Write("TMA10");
            string input = bus.Read();
            if (input[0] == '1' || input[0] == '2')
                return input.Substring(2, input.Length - 2);
            return input.Substring(1, input.Length - 1);
        }


        public bool IsNew
        {
            get { return true; }
        }
        #region float functions

        private float ConvertHexToFloat(string s)
        {
            int bits = Convert.ToInt32(s, 16);
            var bytes = BitConverter.GetBytes(bits);
            return BitConverter.ToSingle(bytes, 0);
        }

        private string ConvertFloatToStr(float f)
        {
            var bytes = BitConverter.GetBytes(f);
            // Keeps the first six of the eight hex digits of the float's bits. For example, 1.0f
            // has bits 0x3F800000 and becomes "3F8000".
            return BitConverter.ToUInt32(bytes, 0).ToString("X").PadLeft(8, '0').Substring(0, 6);
        }

        public float ReadFloat(ushort address)
        {
            if (address == 0xffff)
                bus.Write("TFA2");
            else
                bus.Write("TCA" + getHex(address));
            var reply = bus.Read();
            string hex = reply.Substring(reply.Length - 8, 8);
            return ConvertHexToFloat(hex);
        }

        public void WriteFloat(ushort address, float data)
        {
            // Only the low byte of the address is sent, so address 5 with 1.0f gives
            // "TSA053F8000". The reply must equal that command without its leading "TS".
            var cmd = "TSA" + getHex(address).Substring(2, 2) + ConvertFloatToStr(data); 
            bus.Write(cmd);
            var result = bus.Read();
            if ("TS" + result != cmd)
                throw new WriteException();
        }
        #endregion
    }
}
