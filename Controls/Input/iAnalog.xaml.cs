/*
 * Shows and edits the bit fields of device register 0x2A as paired radio buttons, plus a filter
 * combo box filled from Filter.GetValues. Reload turns the register into control states, and Save
 * rebuilds it by read-modify-write. SetDevice and SetIdentificator must be called first.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Devices;

namespace Controls.Input
{
    /// <summary>
    /// Interaction logic for iAnalog.xaml
    /// </summary>
    public partial class iAnalog : UserControl, IDeviceControl
    {
        IDevice device;
        DeviceIdentificator identificator;
        Filter filter = new Filter();
            
        public iAnalog()
        {
            InitializeComponent();
            cmbFilter.Items.Clear();
            foreach (decimal filterValue in filter.GetValues())
            {
                cmbFilter.Items.Add(filterValue);
            }
        }

        public void SetDevice(IDevice device)
        {
            this.device = device;
        }

        public void SetIdentificator(DeviceIdentificator identificator)
        {
            this.identificator = identificator;
        }

        public void Reload()
        {
            // Identificator parameters only enable or disable the choices; the register still
            // decides which one is checked.
            optCon2W.IsEnabled = !identificator.GetParameterBool("Disable2W");
            optCon3W.IsEnabled = !identificator.GetParameterBool("Disable3W");
            spCon.IsEnabled = !identificator.GetParameterBool("DisableCon");
            UInt16 r42 = device.Read(0x2A);
            i14b.IsChecked = (r42 & 0x01) != 0;
            i15b.IsChecked = !((r42 & 0x01) != 0);
            optCon2W.IsChecked = (r42 & 0x02) != 0;
            optCon3W.IsChecked = !((r42 & 0x02) != 0);
            optCurrentY.IsChecked = (r42 & 0x10) != 0;
            optCurrentN.IsChecked = !((r42 & 0x10) != 0);
            // Filter.hex2filter turns the masked bits into a decimal, and SelectedItem matches it
            // against the decimal items added in the constructor.
            decimal filterSelected = filter.hex2filter((ushort)((r42 & filter.filterMask)));
            cmbFilter.SelectedItem = filterSelected;
        }

        public void Save()
        {
            UInt16 r42 = device.Read(0x2A);
            // 0xFF0C keeps bits 2, 3 and 8–15 and clears bits 0, 1 and 4–7. The filter mask is
            // then cleared too, so only the bits set below and the filter code change.
            r42 &= 0xFF0C;
            r42 &= (ushort)~filter.filterMask;
            if (i14b.IsChecked == true) { r42 |= 0x01; }
            if (optCon2W.IsChecked == true) { r42 |= 0x02; }
            if (optCurrentY.IsChecked == true) { r42 |= 0x10; }
            r42 |= filter.filtr2hex((decimal)cmbFilter.SelectedItem);
            device.Write(0x2A, r42);
        }
    }
}
