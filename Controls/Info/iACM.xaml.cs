/*
 * Shows and edits device identification. Reload fills the form with the name from the
 * identificator and, from device registers, the serial number, a six-character note, a calibration
 * date and a firmware value. Save writes the note and date back. SetDevice and SetIdentificator
 * must be called first, since both methods use those fields unchecked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Devices;

namespace Controls.Info
{
    /// <summary>
    /// Interaction logic for iACM.xaml
    /// </summary>
    public partial class iACM : UserControl, IDeviceControl
    {
        public iACM()
        {
            InitializeComponent();
        }

        private IDevice Device;
        private DeviceIdentificator Identificator;

        public void SetDevice( IDevice device )
        {
            Device = device;
        }

        public void SetIdentificator( DeviceIdentificator identificator )
        {
            Identificator = identificator;
        }

        public void Reload()
        {
            ushort read;

            lName.Content = Identificator.GetParameter("Name");
            lProtocol.Content = Device.Bus.ToString();

            //Sériové číslo
            uint sn = Device.Read(601) | (uint) (Device.Read(602) << 16);
            // Register 601 gives the low word and 602 the high word: values 1 and 2 give
            // 0x00020001, shown as 131073.
            lSerial.Content = sn.ToString();

            //Poznámka
            char[] note = new char[6];
            // Each register holds two characters, high byte first. The note ends at the first zero
            // byte or after six characters.
            read = Device.Read(700);
            note[0] = (char) ((read >> 8) & 0xFF);
            note[1] = (char) (read & 0xFF);
            read = Device.Read(701);
            note[2] = (char) ((read >> 8) & 0xFF);
            note[3] = (char) (read & 0xFF);
            read = Device.Read(702);
            note[4] = (char) ((read >> 8) & 0xFF);
            note[5] = (char) (read & 0xFF);
            int i = 0;
            for (i = 0; i < 6; i++)
            {
                if (note[i] == 0)
                    break;
            }

            tNote.Text = new string(note).Substring(0, i);

            //Datum kalibrace
            read = Device.Read(703);
            // Packed date: the low 7 bits are years after 2000, bits 7–10 the month and bits 11 up
            // the day. For example offset 5, month 3 and day 9 give 5 + 384 + 18432 = 18821.
            tDate.SelectedDate = new DateTime((read & 0x7F) + 2000, (read >> 7) & 0x0F, (read >> 11));

            //Verze firmware
            lFirmware.Content = Device.Read(603);
        }

        public void Save()
        {
            char[] chars = tNote.Text.ToCharArray();
            byte[] note = new byte[6];
            int i;
            // Pads the note with zero bytes to six, so shorter text clears the rest; characters
            // beyond six are dropped.
            for (i = 0; i < 6; i++)
            {
                if (i < chars.Length)
                    note[i] = (byte) chars[i];
                else
                    note[i] = 0;
            }
            Device.Write(700, (ushort)((note[0] << 8) | note[1]));
            Device.Write(701, (ushort)((note[2] << 8) | note[3]));
            Device.Write(702, (ushort)((note[4] << 8) | note[5]));

            // datum kalibrace
            DateTime Temp = tDate.SelectedDate.Value;
            // Packs the date the same way Reload unpacks it. A date must be selected, since Value
            // on an empty nullable throws.
            Device.Write(703, (ushort) (((Temp.Year - 2000)) | (Temp.Month << 7) | (Temp.Day << 11)));
        }

        private void bToday_Click(object sender, RoutedEventArgs e)
        {
            tDate.SelectedDate = DateTime.Now;
        }
    }
}
