/*
 * Maps a device to its communication-settings window for the base class's EditElement: an exact
 * runtime-type match picks ASCIICom or ModbusCom, any other type throws, and IsEditable answers
 * beforehand whether the device has such a window.
 */
using System;
using Devices;

namespace DorneZa.CommWindow
{
    class CommIdentificator : Identificator<IDevice>
    {
        /// <summary>
        /// DeviceASCII gets ASCIICom, DeviceModbus gets ModbusCom; any other type throws.
        /// </summary>
        protected override ISettingWindow<IDevice> GetEditWindow(Type TypeOfElement)
        {
            if (TypeOfElement == typeof(DeviceASCII))
                return new ASCIICom();

            if (TypeOfElement == typeof(DeviceModbus))
                return new ModbusCom();

            throw new Exception("Unknown type of device to edit");
        }

        public static bool IsEditable(IDevice device)
        {
            return device is DeviceASCII || device is DeviceModbus;
        }
    }
}
