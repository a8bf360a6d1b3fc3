/*
 * Maps a device to its address-editing window for the base class's EditElement: the runtime type
 * is compared exactly, picking ModbusAddress or ASCIIAddress, and IsEditable answers beforehand
 * whether the device is one of those two types.
 */
using System;
using Devices;

namespace DorneZa.AddrWindow
{
    class AddrIdentificator : Identificator<IDevice>
    {
        /// <summary>
        /// DeviceModbus gets ModbusAddress, DeviceASCII gets ASCIIAddress; any other type throws.
        /// </summary>
        protected override ISettingWindow<IDevice> GetEditWindow(Type TypeOfElement)
        {
            if (TypeOfElement == typeof(DeviceModbus))
                return new ModbusAddress();

            if (TypeOfElement == typeof(DeviceASCII))
                return new ASCIIAddress();

            throw new Exception("Unknown type of device to edit");
        }

        public static bool IsEditable(IDevice device)
        {
            return device is DeviceModbus || device is DeviceASCII;
        }
    }
}
