/*
 * Holds up to four device panels, each as the content of one of the main window's expanders, so
 * the expander itself is the only storage. Each getter reads the content back, and setting null
 * empties and collapses the expander. SetDevice, SetIdentificator, Reload and Save go to every
 * present panel in the order info, parameters, input, output.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Controls;
using Devices;

namespace DorneZa.Controls
{
    /// <summary>
    /// Puts the device's panels into the main window's expanders and passes every call on to each
    /// panel present. A missing panel (null) hides its expander.
    /// </summary>
    public class ControlPanel
    {
        private readonly Expander info;
        private readonly Expander input;
        private readonly Expander output;
        private readonly Expander parameters;

        public ControlPanel(Expander info, Expander input, Expander output, Expander parameters)
        {
            this.info = info;
            this.input = input;
            this.output = output;
            this.parameters = parameters;
            // Going through the properties starts every expander empty and collapsed until a panel
            // is assigned.
            Info = null;
            Input = null;
            Output = null;
            Parameters = null;
        }

        private static void SetPanel(Expander expander, IDeviceControl panel)
        {
            expander.Content = panel;
            expander.Visibility = (panel == null) ? Visibility.Collapsed : Visibility.Visible;
        }

        public IDeviceControl Info
        {
            // Content that is not an IDeviceControl reads as null here, so the broadcasts skip it.
            get { return info.Content as IDeviceControl; }
            set { SetPanel(info, value); }
        }

        public IDeviceControl Input
        {
            get { return input.Content as IDeviceControl; }
            set { SetPanel(input, value); }
        }

        public IDeviceControl Output
        {
            get { return output.Content as IDeviceControl; }
            set { SetPanel(output, value); }
        }

        public IDeviceControl Parameters
        {
            get { return parameters.Content as IDeviceControl; }
            set { SetPanel(parameters, value); }
        }

        /// <summary>
        /// The panels in the order the window shows them; missing ones are left out.
        /// </summary>
        private IDeviceControl[] Panels
        {
            get
            {
                // Built anew on each use, so a panel set or cleared between calls is seen by the
                // next broadcast; with only Input and Info set, for example, the array is {Info,
                // Input}.
                return new[] { Info, Parameters, Input, Output }.Where(p => p != null).ToArray();
            }
        }

        public void SetDevice(IDevice device)
        {
            foreach (IDeviceControl panel in Panels)
                panel.SetDevice(device);
        }

        public void SetIdentificator(DeviceIdentificator identificator)
        {
            foreach (IDeviceControl panel in Panels)
                panel.SetIdentificator(identificator);
        }

        public void Reload()
        {
            foreach (IDeviceControl panel in Panels)
                panel.Reload();
        }

        /// <summary>
        /// An exception from one panel propagates at once, so the panels after it in the order are
        /// not saved.
        /// </summary>
        public void Save()
        {
            foreach (IDeviceControl panel in Panels)
                panel.Save();
        }
    }
}
