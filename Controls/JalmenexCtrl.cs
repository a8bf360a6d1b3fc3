/*
 * Declares what a device-bound control must offer: taking a device and its identificator,
 * reloading, and saving; plus the HistMode values.
 */
namespace Controls
{
    public interface IDeviceControl
    {
        void SetDevice(Devices.IDevice device);
        void SetIdentificator(Devices.DeviceIdentificator identificator);
        void Reload();
        void Save();
    }

    /// <summary>
    /// Each member has an explicit number from 0 to 4, so reordering members leaves its integer
    /// unchanged.
    /// </summary>
    public enum HistMode
    {
        ModeWindow = 0,
        ModeLowValueEE = 1,
        ModeHighValueEE = 2,
        ModeLowValueTrim = 3,
        ModeHighValueTrim = 4
    }
}
