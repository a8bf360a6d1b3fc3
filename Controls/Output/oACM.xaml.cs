/*
 * Shows and edits two flags of register 0x02C0: bit 13 (8192) drives lFilter and bit 15 (32768)
 * drives lSwap. Save reads the register, clears both bits, sets them again from the check boxes
 * and writes the word back.
 */
using System.Windows;
using System.Windows.Controls;
using Devices;

namespace Controls.Output
{
    /// <summary>
    /// Interaction logic for oACM.xaml
    /// </summary>
    public partial class oACM : UserControl, IDeviceControl
    {
        IDevice Device;
        DeviceIdentificator Identificator;

        public oACM()
        {
            InitializeComponent();
        }


        public void SetDevice(IDevice device)
        {
            Device = device;
        }

        public void SetIdentificator(DeviceIdentificator identificator)
        {
            Identificator = identificator;
        }

        public void Reload()
        {
            ushort ic_0 = Device.Read(0x02C0);
            lFilter.IsChecked = (ic_0 & 8192) != 0;
            lSwap.IsChecked = (ic_0 & 32768) != 0;
        }

        public void Save()
        {
            ushort ic_0 = Device.Read(0x02C0);
            // 0x5FFF keeps bit 14 and every lower bit except bit 13.
            ic_0 &= 0x5FFF;

            if (lFilter.IsChecked == true)
            {
                ic_0 |= 8192;
            }
            if (lSwap.IsChecked == true)
            {
                ic_0 |= 32768;
            }
            Device.Write(0x02C0, ic_0);
        }
    }
}
