/*
 * Edits one digital input channel of a device through register 42 (flag bits) and registers 43 and
 * 44 (signed correction values), with register 41 supplying a scale divisor. The host passes in
 * the device and identificator, then calls Reload to fill the controls and Save to write them
 * back. Identificator parameters decide which groups are shown or enabled, whether the input is a
 * thermo input, and whether a second channel exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Devices;
using UpDownCtrls;

namespace Controls.Input
{
    /// <summary>
    /// Interaction logic for iDigital.xaml
    /// </summary>
    public partial class iDigital : UserControl, IDeviceControl
    {
        IDevice device;
        DeviceIdentificator identificator;
        bool _isThermo;

        public iDigital()
        {
            InitializeComponent();
        }


        #region IDigital

        /// <summary>
        /// Swaps the visible group: the connection group for non-thermo inputs and the compensation
        /// group for thermo ones.
        /// </summary>
        bool IsThermo
        {
            get { return _isThermo; }
            set
            {
                _isThermo = value;
                grpCon.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                grpTcComp.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        

        #endregion
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            NumericUpDown num = new NumericUpDown();
        }

        /// <summary>
        /// Устанавливает устройство, с которым будет работать контрол.
        /// </summary>
        public void SetDevice(IDevice device)
        {
            this.device = device;
        }

        public void SetIdentificator(DeviceIdentificator identificator)
        {
            this.identificator = identificator;
        }

        /// <summary>
        /// SetDevice and SetIdentificator must have been called first, since both fields are used
        /// without checks.
        /// </summary>
        public void Reload()
        {
            IsThermo = identificator.GetParameterBool("Thermo");
            // Recomputed after the IsThermo setter so that HideCon can also hide the connection
            // group on non-thermo inputs.
            grpCon.Visibility = (!IsThermo && !identificator.GetParameterBool("HideCon"))
                ? Visibility.Visible
                : Visibility.Collapsed;
            grpCon.IsEnabled = !identificator.GetParameterBool("DisableCon");
            c2W.IsEnabled = !identificator.GetParameterBool("Disable2W");
            c3W.IsEnabled = !identificator.GetParameterBool("Disable3W");
            ushort ic_0 = device.Read(42);
            // Bit 0 drives a pair of complementary radio buttons, so exactly one of them ends up
            // checked.
            i14b.IsChecked = (ic_0 & 1) != 0;
            i15b.IsChecked = (ic_0 & 1) == 0;
            // The same bit 1 means no compensation on thermo inputs and 2-wire connection on the
            // others.
            if (IsThermo)
            {
                comNo.IsChecked = (ic_0 & 2) != 0;
                comYes.IsChecked = (ic_0 & 2) == 0;
            }
            else
            {
                c2W.IsChecked = (ic_0 & 2) != 0;
                c3W.IsChecked = (ic_0 & 2) == 0;
            }
            chkFiltr.IsChecked = (ic_0 & 16) != 0;

            //Диапазон полей задания коррекций
            int mlt = ((device.Read(41) & 16) >> 4);
            // Bit 4 of register 41 gives 1 when set; when it is clear the divisor becomes 2, so
            // mlt is always 1 or 2.
            if (mlt == 0)
                mlt = 2;
            // The limits are the signed 16-bit range in hundredths; with mlt 2 this spans -163.84
            // to 163.835.
            cor1.Minimum = cor2.Minimum = -327.68 / mlt;
            cor1.Maximum = cor2.Maximum = 327.67 / mlt;

            // The raw word is reinterpreted as signed: 0xFF38 becomes -200, and with mlt 2 this
            // gives -200 / 100 / 2 = -1.00.
            short cor1_band = (short)device.Read(43);

            decimal cor1_val = (Convert.ToDecimal(cor1_band) / 100) / mlt;
            cor1.Value = (double)cor1_val;

            // Register 44 is read only when the Second flag is set; otherwise the panel is hidden
            // and cor2 keeps its old value.
            if (identificator.GetParameterBool("Second"))
            {
                input2.Visibility = Visibility.Visible;
                short cor2_band = (short)device.Read(44);
                decimal cor2_val = (Convert.ToDecimal(cor2_band) / 100) / mlt;
                cor2.Value = (double)cor2_val;
            }
            else
                input2.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Read-modify-write of register 42: mask 0x0044 keeps only bits 2 and 6 from the device,
        /// bits 0, 1 and 4 are rebuilt from the controls, and every other bit ends up cleared.
        /// </summary>
        public void Save()
        {
            ushort temp = device.Read(42);
            temp &= 0x0044;
            if (i14b.IsChecked == true)
                temp |= 0x0001;
            if (IsThermo)
            {
                if (comNo.IsChecked == true)
                    temp |= 0x0002;
            }
            else
                {
                    if(c2W.IsChecked == true)
                        temp |= 0x0002;
                }
            if (chkFiltr.IsChecked == true)
            {
                temp |= (0x0010);
            }


            device.Write(42, temp);


            // Uses the same 1-or-2 divisor as Reload so that values make the round trip.
            int mlt = ((device.Read(41) & 16) >> 4);
            if (mlt == 0)
                mlt = 2;

            // Inverse of Reload's scaling: -1.00 with mlt 2 rounds to -200, which is written as
            // 0xFF38.
            short cor1_band = (short)Math.Round(cor1.Value * 100 * mlt);
            device.Write(43, (ushort)cor1_band);

            // Register 44 is written only for devices with a second input, matching Reload.
            if (identificator.GetParameterBool("Second"))
            {
                short cor2_band = (short)Math.Round(cor2.Value * 100 * mlt);
                device.Write(44, (ushort)cor2_band);
            }
        }
    }
}
