/*
 * Edits two output-mode bits of register 0x2A: bit 2 drives the swap checkbox and bit 6 chooses
 * between the two radio buttons. Save rewrites only those two bits and keeps the rest as read.
 */
using System.Windows;
using System.Windows.Controls;
using Devices;

namespace Controls.Output
{
    /// <summary>
    /// Логика взаимодействия для oDigital.xaml
    /// </summary>
    public partial class oDigital : UserControl, IDeviceControl
    {
        private IDevice device;
        private DeviceIdentificator identificator;

        public oDigital()
        {
            InitializeComponent();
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
            ushort con = device.Read(0x2A);
            chkSwap.IsChecked = (con & 0x4) != 0x0;
            rbOutExc.IsChecked = (con & 0x40) == 0x0;
            rbOutValue.IsChecked = (con & 0x40) != 0;
        }

        public void Save()
        {
            ushort con = device.Read(0x2A);
            // XOR with 0x0044 gives the mask 0xFFBB. Leaving bit 6 clear is how the rbOutExc
            // choice is stored.
            con &= 0xFFFF ^0x0044;
            if (chkSwap.IsChecked == true)
                con |= 0x4;
            if (rbOutValue.IsChecked == true)
                con |= 0x40;

            device.Write(0x2A, con);
        }
    }
}
