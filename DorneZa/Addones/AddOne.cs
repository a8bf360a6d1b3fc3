using Buses;
using Devices;

namespace DorneZa.Addones
{
    /// <summary>
    /// Base of an add-on: a class in an assembly of the Addones folder beside the program. The
    /// loader hands it the current protocol, identificator, bus and device; its button shows Label
    /// and calls OnClick.
    /// </summary>
    public abstract class AddOne
    {
        public Protocols Protocol { get; internal set; }
        public DeviceIdentificator Identificator { get; internal set; }
        public IBus Bus { get; internal set; }
        public IDevice Device { get; internal set; }

        public abstract string Label { get; }

        public abstract void OnClick();
    }
}
