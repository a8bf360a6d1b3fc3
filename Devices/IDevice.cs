/*
 * Defines the device contract. IIdentification holds the protocol, ID and memory reads, and
 * IDevice extends it with bus-bound register, float and block access, notes, reset, refresh and
 * descriptions. MessageDelegate carries a single string.
 */
using System.Collections.Generic;
using Buses;
using Devices.AnalogProtocols;
namespace Devices
{
    public delegate void MessageDelegate(string s);
    /// <summary>
    /// The Protocol property reports one of these three values.
    /// </summary>
    public enum Protocols { ASCII, Analog ,Modbus};
    public interface IIdentification
    {
        ushort MemoryRead(ushort address);

        Protocols Protocol { get; }
        
        ushort ID { get; }
    }
    /// <summary>
    /// Combines Buses.ISettingable with the identification members, so one reference both
    /// configures and identifies a device.
    /// </summary>
    public interface IDevice : Buses.ISettingable, IIdentification
    {
        void Refresh();
        void Write(ushort address, ushort data);
        ushort Read(ushort address);
        void Reset();
        ushort Identification();
        void DataBlock(ushort start, ushort size, List<ushort> data);
        double ReadValue();
        event DataBlockDelegate DataBlockEvent;
        string Specification { get; }

        IBus Bus { get; set; }
        void NoteSet(string note);
        string NoteGet();
        void ResetAddress();
        string FullDescription { get; }
        void IdentificationDone(DeviceIdentificator deviceIdentificator);
        float ReadFloat(ushort address);
        void WriteFloat(ushort address, float data);
    }
   
}
