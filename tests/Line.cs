/*
 * Each Line starts socat to join two pseudo-terminals. It hands one to a StandIn that answers in
 * the chosen protocol and exposes the other's path as App for the code under test. Tests run one
 * at a time because of the assembly attribute.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A socat null-modem cable with the device stand-in on one end; the project's code opens App.
    /// </summary>
    public sealed class Line : IDisposable
    {
        public readonly string App;
        public readonly StandIn Device;
        private readonly Process socat;

        public Line(string kind, ushort id, bool checksum = false, double value = 0, params int[] addresses)
        {
            // Eight hex characters of a new GUID give each Line its own /tmp links.
            string name = Guid.NewGuid().ToString("N").Substring(0, 8);
            string dev = "/tmp/ttyDEV" + name;
            App = "/tmp/ttyAPP" + name;
            socat = Process.Start("socat", $"pty,raw,echo=0,link={dev} pty,raw,echo=0,link={App}");
            // socat creates the links asynchronously, so this polls up to 100 times at 20 ms,
            // about two seconds, before going on.
            for (int i = 0; i < 100 && !(File.Exists(dev) && File.Exists(App)); i++)
                Thread.Sleep(20);
            // Without explicit addresses the device answers at 1 for Modbus and at 'A' (65)
            // otherwise.
            Device = new StandIn(dev, kind, addresses.Length == 0 ? new[] { kind == "modbus" ? 1 : 'A' } : addresses, id, checksum, value);
            Device.Start();
        }

        public Devices.DeviceIdentificator Identify(Devices.IDevice device)
        {
            var ident = new Devices.DeviceIdentificator();
            // The same object is passed as both arguments.
            ident.GetDevice(device, device);
            return ident;
        }

        public void Dispose()
        {
            socat.Kill();
            // Waiting ensures this socat has ended before the next test creates its own line.
            socat.WaitForExit();
        }
    }
}
