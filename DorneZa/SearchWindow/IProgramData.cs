/*
 * ISettingable type pairing a read-write IBus with a read-write Devices.IDevice.
 */
using Buses;

namespace DorneZa.SearchWindow {
    public interface IProgramData : ISettingable {
        IBus bus {
            get;
            set;
        }
        Devices.IDevice device {
            get;
            set;
        }
    }
}
