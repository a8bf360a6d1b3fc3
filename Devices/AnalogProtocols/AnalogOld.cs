/*
 * Implements the analog protocol through fixed per-quantity commands instead of numbered
 * registers. Read and Write translate register numbers into those commands and scale values on the
 * way. Unknown read addresses return constants or 0, and unknown write addresses throw. Most
 * replies pass through GetAnswer or ReadBin, which parse the hex text that follows the reply's
 * first character. Bus must be set before any call.
 */
using System;
using System.Collections.Generic;
using Buses;
using System.Threading;

namespace Devices.AnalogProtocols
{
    class AnalogOld : IAnalogProtocol
    {
        #region ctor, busProperties

        private ASCIIbus bus;

        #endregion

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
        private string GetAnswer(string command)
        {
            bus.Write(command);
            // Drops the first character of the reply. ReadBin and Identification parse only the
            // text after it.
            return bus.Read().Substring(1);
        }

        #region datablock
        public event DataBlockDelegate DataBlockEvent;

        public void DataBlock(ushort start, ushort size, List<ushort> data)
        {
            // Only blocks of exactly 35 words are accepted.
            if (size != 35) { throw new Exception("Bad linearization file (size is not 34)"); }
            for (int i = 0; i < size; i++)
            {
                if (DataBlockEvent != null) { DataBlockEvent(i + 1, size); }
                if (i == 0)
                {
                    // The first word carries the "TLA2" prefix. Each later word is sent bare and
                    // must be acknowledged with "<".
                    bus.Write("TLA2" + GetHex(data[i]));
                    bus.Read();
                }
                else
                {
                    bus.Write(GetHex(data[i]));
                    string answ = bus.Read();
                    if (answ != "<") { throw new WriteException(); }
                }
            }

            // Reads the block back in groups of four at i = 0, 4, …, 28, so words 0–31 are
            // compared. The group at i = 0 is never rejected, and a reply of "K" is accepted as
            // well. When the first reply is "AOK", the read-back command is sent a second time.
            for (int i = 0; i <= 35 - 4; i += 4)
            {
                if (DataBlockEvent != null) { DataBlockEvent(i + 1, size); }
                bus.Write("TLA1");
                string input = bus.Read();
                if (input == "AOK")
                {
                    bus.Write("TLA1");
                    input = bus.Read();
                }
                if (input != GetHex(data[i]) + GetHex(data[i + 1]) + GetHex(data[i + 2]) + GetHex(data[i + 3]) && input != "K" && i != 0) { throw new ReadException(); }
            }
        }
        #endregion

        public ushort Identification()
        {
            string input = GetAnswer("TIA1");
            switch (input)
            {
                case "PP200/ 6": return 0xC806;
                default: throw new DeviceUnidentifieException();
            }
        }

        public bool IsNew
        {
            get { return false; }
        }

        public ushort MemoryRead(ushort address)
        {
            if (address == 0x0000 || address == 0x0020)
            {
                string input=GetAnswer("TLA4");
                // For addresses 0 and 0x20, characters 3–6 of the "TLA4" answer are returned as
                // raw hex. Read would instead return mapped values for these addresses.
                return Convert.ToUInt16(input.Substring(3, 4),16);
            }
            else return Read(address);
        }

        public string NoteGet()
        {
            return GetAnswer("TIA0");
        }

        public void NoteSet(string note)
        {
            bus.Write("TWA0" + note);
            string input = bus.Read();
            if (input != "AOK") { throw new ReadException(); }
        }

        public ushort Read(ushort address)
        {
            switch (address)
            {
                case 52:
                    // Addresses 52 and 53 are the high and low 16 bits of the same 32-bit "TIA2"
                    // value. For example, "0001ABCD" gives 0x0001 and 0xABCD.
                    return (ushort)(ReadBin("TIA2") >> 16);
                case 53:
                    return (ushort)(ReadBin("TIA2") & 0xffff);
                case 42:
                    return (ushort)ReadBin("TIA4");
                case 43:
                    // The low 16 bits are reinterpreted as signed before dividing by 10. For
                    // example, "FF9C" is −100, which becomes −10 and is returned as 65526.
                    return (ushort)((short)ReadBin("TIA6") / 10);
                case 45:
                    return (ushort)ReadBin("TIA3");
                case 46:
                    return (ushort)(ReadBin("TIA7") / 5);
                case 47:
                    return (ushort)(ReadBin("TIA8") / 5);
                // Address 0 and address 41 answer with constants and send nothing on the bus. Any
                // address without a case returns 0.
                case 0: return 0xFDDA;
                case 32:
                    switch (GetAnswer("TLA4").Substring(3, 4))
                    {
                        case "088F":
                        case "08FC":
                            return 6450;
                        case "6180":
                        case "5000":
                            return 2000;
                    }
                    return 0;
                case 41: return 0x4010;
            }
            return 0;
        }
        private uint ReadBin(string cmd)
        {
            string input = GetAnswer(cmd);
            return Convert.ToUInt32(input, 16);
        }

        public void Reset()
        {
            bus.Write("TRA1");
            Thread.Sleep(2000);
            try { bus.Read(); }
            catch (Exception) { }
        }

        public void Write(ushort address, ushort data)
        {
            switch (address)
            {
                case 42:
                    WriteBin("TPA0", data);
                    return;
                case 43:
                    // Write applies the inverse of Read's scaling: ×10 for 43 and ×5 for 46 and
                    // 47. The product is truncated to 16 bits.
                    data = (ushort)(data * 10);
                    WriteBin("TPA2", data);
                    return;
                case 46:
                    data = (ushort)(data * 5);
                    WriteBin("TPA3", data);
                    return;
                case 47:
                    data = (ushort)(data * 5);
                    WriteBin("TPA4", data);
                    return;
                default:
                    throw new UnsupportedFunctionException();
            }
        }
        private void WriteBin(string cmd, ushort data)
        {
            string arg = GetHex(data);
            bus.Write(cmd + arg);
            // The reply is read to keep commands and replies paired, but its content is not
            // checked.
            bus.Read();
        }

        private static string GetHex(ushort data)
        {
            return data.ToString("X").PadLeft(4, '0');
        }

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
