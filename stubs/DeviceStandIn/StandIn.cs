// Stand-in for the device: a sensor on the serial line. This is not the real device; it answers the
// commands of the text protocols (ascii, analog, analog-old) and of Modbus RTU from its own state,
// on the device end of a virtual null-modem cable made by socat. Baud rate and parity are not emulated.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    /// <summary>
    /// One device on the line and everything it remembers.
    /// </summary>
    public class Device
    {
        public int Address;
        public ushort Id;
        public readonly Dictionary<int, ushort> Registers = new Dictionary<int, ushort>();
        public readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
        public readonly List<ushort> Table = new List<ushort>();
        public int TablePos;
        public int? PendingAddress;
        public int BaudOption;
        public string Note = "";
        public double Value;

        public ushort Reg(int address)
        {
            return Registers.TryGetValue(address, out ushort value) ? value : (ushort)0;
        }
    }

    public class StandIn
    {
        public readonly string Kind;
        public readonly bool Checksum;
        public readonly List<Device> Devices = new List<Device>();
        private readonly FileStream port;
        private readonly BlockingCollection<byte> input = new BlockingCollection<byte>();

        public StandIn(string portPath, string kind, IEnumerable<int> addresses, ushort id, bool checksum, double value)
        {
            if (kind != "ascii" && kind != "analog" && kind != "analog-old" && kind != "modbus")
                throw new ArgumentException("Unknown kind " + kind);
            Kind = kind;
            Checksum = checksum && kind == "ascii";
            foreach (int address in addresses)
            {
                var device = new Device { Address = kind.StartsWith("analog") ? 'A' : address, Id = id, Value = value };
                if (kind != "modbus")
                    device.Registers[0x33] = id;
                Devices.Add(device);
            }
            port = new FileStream(portPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
        }

        /// <summary>
        /// Serves the line on background threads until the cable goes away.
        /// </summary>
        public void Start()
        {
            new Thread(ReadPort) { IsBackground = true, Name = "stand-in reader" }.Start();
            new Thread(Kind == "modbus" ? (ThreadStart)ServeModbus : ServeText) { IsBackground = true, Name = "stand-in" }.Start();
        }

        private void ReadPort()
        {
            var buffer = new byte[256];
            try
            {
                int n;
                while ((n = port.Read(buffer, 0, buffer.Length)) > 0)
                    for (int i = 0; i < n; i++)
                        input.Add(buffer[i]);
            }
            catch (IOException) { }
            input.CompleteAdding();
        }

        private void Send(byte[] data)
        {
            port.Write(data, 0, data.Length);
            port.Flush();
        }

        #region Text protocols

        private void ServeText()
        {
            var line = new StringBuilder();
            foreach (byte b in input.GetConsumingEnumerable())
            {
                if (b != '\r')
                {
                    line.Append((char)b);
                    continue;
                }
                string command = line.ToString();
                line.Clear();
                if (Checksum)
                {
                    if (command.Length < 2 || command.Substring(command.Length - 2) != Sum(command.Substring(0, command.Length - 2)))
                        continue;
                    command = command.Substring(0, command.Length - 2);
                }
                string reply = Kind == "analog-old" ? AnswerOld(Devices[0], command) : Answer(command);
                if (reply == null)
                    continue;
                if (Checksum)
                    reply += Sum(reply);
                Send(Encoding.ASCII.GetBytes(reply + "\r"));
            }
        }

        private static string Sum(string data)
        {
            return (data.Sum(c => c) & 0xFF).ToString("X2");
        }

        private static string Hex(int value, int digits)
        {
            return value.ToString("X" + digits);
        }

        private static bool IsHex(string text, int digits)
        {
            return text.Length == digits && text.All(Uri.IsHexDigit);
        }

        /// <summary>
        /// The ascii and analog (new) protocols: a two-letter command, the address letter, then
        /// the arguments. Returns null where the device stays silent.
        /// </summary>
        private string Answer(string command)
        {
            if (command.Length < 3)
                return null;
            if (Kind == "ascii" && command.StartsWith("TA@") && command.Length == 4)
                return (char)Devices[0].Address + "@" + command[3] + "OK";
            Device device = Devices.FirstOrDefault(d => d.Address == command[2]);
            if (device == null)
                return null;
            string a = ((char)device.Address).ToString();
            string rest = command.Substring(3);
            switch (command.Substring(0, 2))
            {
                case "TM":
                    if (rest == "10")
                        return a + device.Note;
                    if (IsHex(rest, 4))
                        return a + rest + Hex(device.Reg(Convert.ToInt32(rest, 16)), 4);
                    return null;
                case "TZ":
                    if (IsHex(rest, 8))
                    {
                        device.Registers[Convert.ToInt32(rest.Substring(0, 4), 16)] = Convert.ToUInt16(rest.Substring(4), 16);
                        return a + rest;
                    }
                    if (!rest.StartsWith("10"))
                        return null;
                    device.Note = rest.Substring(2);
                    return a + "OK";
                case "TR":
                    return rest == "1" ? a + "OK" : null;
            }
            if (Kind == "ascii")
            {
                switch (command.Substring(0, 2))
                {
                    case "TA":
                        if (rest.Length != 1)
                            return null;
                        device.Address = rest[0];
                        return a + "OK";
                    case "TV":
                        if (!int.TryParse(rest, out device.BaudOption))
                            return null;
                        return a + "OK";
                }
                return null;
            }
            switch (command.Substring(0, 2))
            {
                case "TC":
                    if (!IsHex(rest, 4))
                        return null;
                    return a + rest + FloatHex(device, Convert.ToInt32(rest, 16));
                case "TS":
                    if (!IsHex(rest, 8))
                        return null;
                    device.Floats[Convert.ToInt32(rest.Substring(0, 2), 16)] =
                        BitConverter.Int32BitsToSingle(Convert.ToInt32(rest.Substring(2), 16) << 8);
                    return a + rest;
                case "TF":
                    return rest == "2" ? a + FloatHex(device, 0xFFFF) : null;
                case "TD":
                    return rest == "1" ? a + device.Value.ToString(CultureInfo.InvariantCulture) : null;
            }
            return null;
        }

        private static string FloatHex(Device device, int address)
        {
            device.Floats.TryGetValue(address, out float value);
            return Hex(BitConverter.SingleToInt32Bits(value), 8);
        }

        /// <summary>
        /// The old analog protocol: address A, fixed commands, a linearization table sent word by
        /// word. The parameters written with TPA0/2/3/4 are read back with TIA4/6/7/8.
        /// </summary>
        private static string AnswerOld(Device device, string command)
        {
            var stored = new Dictionary<string, int> { { "0", 0x2A }, { "2", 0x2B }, { "3", 0x2E }, { "4", 0x2F } };
            var read = new Dictionary<string, int> { { "4", 0x2A }, { "6", 0x2B }, { "7", 0x2E }, { "8", 0x2F }, { "3", 0x2D } };
            if (IsHex(command, 4))
            {
                if (device.Table.Count == 0 || device.Table.Count >= 35)
                    return null;
                device.Table.Add(Convert.ToUInt16(command, 16));
                return "<";
            }
            if (command.Length < 4 || command[0] != 'T' || command[2] != 'A')
                return null;
            string code = command.Substring(0, 2) + command.Substring(3, 1);
            string rest = command.Substring(4);
            switch (code)
            {
                case "TI1":
                    return rest == "" ? "APP200/ 6" : null;
                case "TI0":
                    return rest == "" ? "A" + device.Note : null;
                case "TI2":
                    return rest == "" ? "A" + Hex(device.Reg(52), 4) + Hex(device.Reg(53), 4) : null;
                case "TW0":
                    device.Note = rest;
                    return "AOK";
                case "TR1":
                    return rest == "" ? "AOK" : null;
                case "TL2":
                    if (!IsHex(rest, 4))
                        return null;
                    device.Table.Clear();
                    device.Table.Add(Convert.ToUInt16(rest, 16));
                    device.TablePos = 0;
                    return "AOK";
                case "TL1":
                    if (device.Table.Count < 4 || rest != "")
                        return null;
                    if (device.TablePos + 4 > device.Table.Count)
                        device.TablePos = 0;
                    string group = string.Concat(device.Table.Skip(device.TablePos).Take(4).Select(w => Hex(w, 4)));
                    device.TablePos += 4;
                    return group;
                case "TL4":
                    return rest == "" ? "ALIN" + Hex(device.Table.Count > 0 ? device.Table[0] : 0, 4) : null;
            }
            if (code.StartsWith("TI") && rest == "" && read.ContainsKey(code.Substring(2)))
                return "A" + Hex(device.Reg(read[code.Substring(2)]), 4);
            if (code.StartsWith("TP") && IsHex(rest, 4) && stored.ContainsKey(code.Substring(2)))
            {
                device.Registers[stored[code.Substring(2)]] = Convert.ToUInt16(rest, 16);
                return "AOK";
            }
            return null;
        }

        #endregion

        #region Modbus RTU

        /// <summary>
        /// A frame ends where the line stays silent, as in Modbus RTU.
        /// </summary>
        private void ServeModbus()
        {
            while (!input.IsCompleted)
            {
                var frame = new List<byte>();
                try
                {
                    frame.Add(input.Take());
                }
                catch (InvalidOperationException)
                {
                    return;
                }
                // A frame ends after a fixed 20 ms without a byte at any baud rate, whereas Modbus
                // RTU defines the gap as 3.5 character times.
                while (input.TryTake(out byte b, 20))
                    frame.Add(b);
                byte[] reply = AnswerModbus(frame.ToArray());
                if (reply != null)
                    Send(WithCrc(reply));
            }
        }

        public static ushort Crc(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        private static byte[] WithCrc(byte[] data)
        {
            ushort crc = Crc(data, data.Length);
            return data.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
        }

        private byte[] AnswerModbus(byte[] frame)
        {
            int n = frame.Length;
            if (n < 4 || Crc(frame, n - 2) != (frame[n - 2] | frame[n - 1] << 8))
                return null;
            Device device = Devices.FirstOrDefault(d => d.Address == frame[0]);
            if (device == null)
                return null;
            byte function = frame[1];
            int first = n >= 6 ? frame[2] << 8 | frame[3] : 0;
            int second = n >= 8 ? frame[4] << 8 | frame[5] : 0;
            byte[] request = frame.Take(n - 2).ToArray();
            switch (function)
            {
                case 3:
                    if (n != 8)
                        break;
                    // This stub checks only the register range; the Modbus standard also answers a
                    // read of zero or of more than 125 registers with exception code 3.
                    if (first + second - 1 > 0x1FFF)
                        return Error(device, function, 2);
                    var data = new List<byte> { frame[0], 3, (byte)(2 * second) };
                    for (int r = first; r < first + second; r++)
                        data.AddRange(new[] { (byte)(device.Reg(r) >> 8), (byte)device.Reg(r) });
                    return data.ToArray();
                case 6:
                    if (n != 8)
                        break;
                    if (first > 0x1FFF)
                        return Error(device, function, 2);
                    device.Registers[first] = (ushort)second;
                    if (first == 0x1032 || first == 0x1026 || first == 714)
                        device.PendingAddress = second & 0xFF;
                    return request;
                case 8:
                    if (n != 8 || first != 1)
                        break;
                    Send(WithCrc(request));
                    if (device.PendingAddress.HasValue)
                        device.Address = device.PendingAddress.Value;
                    device.PendingAddress = null;
                    return null;
                case 17:
                    return new byte[] { frame[0], 17, 3, (byte)(device.Id >> 8), (byte)device.Id, 0xFF };
            }
            return Error(device, function, 1);
        }

        private static byte[] Error(Device device, byte function, byte code)
        {
            return new byte[] { (byte)device.Address, (byte)(function | 0x80), code };
        }

        #endregion
    }

    public static class Program
    {
        /// <summary>
        /// DeviceStandIn PORT KIND ADDRESSES ID [crc] [value=N]; e.g. /tmp/ttyDEV modbus 1,2 1303.
        /// ADDRESSES are letters for ascii, numbers for modbus, and ignored for the analog kinds;
        /// ID is hex.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: DeviceStandIn PORT ascii|analog|analog-old|modbus ADDRESSES ID [crc] [value=N]");
                Environment.Exit(2);
            }
            var addresses = args[2].Split(',').Select(a => args[1] == "modbus" ? int.Parse(a) : a[0]);
            string value = args.Skip(4).FirstOrDefault(a => a.StartsWith("value="));
            var standIn = new StandIn(args[0], args[1], addresses, Convert.ToUInt16(args[3], 16), args.Contains("crc"),
                value == null ? 0 : double.Parse(value.Substring(6), CultureInfo.InvariantCulture));
            standIn.Start();
            Console.WriteLine("Serving {0} on {1}; Ctrl+C ends.", args[1], args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
