/*
 * Declares the operations an analog protocol offers over an ASCIIbus: word and float register
 * access, memory reads, block transfers with a block event, notes, identification and reset.
 */
using System.Collections.Generic;
using Buses;
namespace Devices.AnalogProtocols
{
    interface IAnalogProtocol
    {
        /// <summary>
        /// Typed as the concrete ASCIIbus, whereas IDevice.Bus accepts any IBus.
        /// </summary>
        ASCIIbus Bus { get; set; }
        void DataBlock(ushort start, ushort size, List<ushort> data);
        ushort Identification();
        bool IsNew { get; }
        ushort MemoryRead(ushort address);
        event DataBlockDelegate DataBlockEvent;
        string NoteGet();
        void NoteSet(string note);
        ushort Read(ushort address);
        float ReadFloat(ushort address);
        void WriteFloat(ushort address, float data);
        void Reset();
        void Write(ushort address, ushort data);
    }
}
