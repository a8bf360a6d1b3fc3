using System;
using Buses;
using Devices;

namespace DorneZa.SearchWindow
{
    class SearchIdentificator : Identificator<IProgramData>
    {
        /// <summary>
        /// The bus and device that a search works on.
        /// </summary>
        private class ProgramData : IProgramData
        {
            public IBus bus { get; set; }
            public IDevice device { get; set; }
        }

        public static IProgramData GenerateProgramData(IBus bus, IDevice device)
        {
            return new ProgramData { bus = bus, device = device };
        }

        protected override ISettingWindow<IProgramData> GetEditWindow(Type TypeOfElement)
        {
            return new AsciiSearch();
        }

        /// <summary>
        /// Only the ASCII protocol, whose device is a DeviceASCII, has a search window.
        /// </summary>
        public static bool IsEditable(IProgramData data)
        {
            return data.device is DeviceASCII;
        }
    }
}
