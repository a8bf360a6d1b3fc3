/*
 * Shows and edits the serial-protocol options in device register 0x2A: a CRC flag, an answer flag
 * and a three-bit reply setting. Reload copies the register bits into the controls. Save merges
 * them back by reading the register, changing only those bits and writing it again, so SetDevice
 * must run before either call.
 */
using System.Windows;
using System.Windows.Controls;
using Devices;

namespace Controls.Output
{
    /// <summary>
    /// Interaction logic for oASCII.xaml
    /// </summary>
    public partial class oASCII : UserControl, IDeviceControl
    {
        private IDevice device;
        private DeviceIdentificator identificator;

        public oASCII()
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
            ushort regValue = device.Read(0x2A);
            chkCRC.IsChecked = (regValue & 0x8) == 0x8;
            chkAnswer.IsChecked = (regValue & 0x20) == 0x20;
            // Bits 12-14 give a reply index from 0 to 7; for example, 0x3000 selects index 3.
            int num = regValue & 0x7000;
            num >>= 12;
            nmrReply.SelectedIndex = num;
        }

        public void Save()
        {
            ushort regValue = device.Read(0x2A);
            // 0x8FD7 clears bits 3, 5 and 12-14, so the write keeps every other bit as read.
            regValue &= 0x8FD7;
            if (chkCRC.IsChecked == true)
                regValue |= 0x8;
            if (chkAnswer.IsChecked == true)
                regValue |= 0x20;
            int num = nmrReply.SelectedIndex;
            num <<= 12;
            num &= 0x7000;
            regValue |= (ushort)num;
            device.Write(0x2A, regValue);
            // The bus also gets the CRC flag, so its traffic matches the saved register.
            Buses.ASCIIbus buss = device.Bus as Buses.ASCIIbus;
            if (buss != null)
            {
                buss.IsCRC = chkCRC.IsChecked == true;
            }
        }
    }
}
