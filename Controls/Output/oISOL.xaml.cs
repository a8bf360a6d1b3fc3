/*
 * Edits an analog output channel: the low and high ends of its scaled value range, the signal type
 * (4-20 mA, 0-20 mA or 0-10 V) and inversion. Reload reads the code limits from registers 0 and
 * 0x20 and turns register codes into display values through GetDivideCoef. It then loads the range
 * from registers 0x2E and 0x2F. Save converts the displayed values back with the same divisor. The
 * two ValueChanged handlers keep the high value at least Histeresion above the low one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Devices;

namespace Controls.Output
{
    /// <summary>
    /// Логика взаимодействия для oISOL.xaml
    /// </summary>
    public partial class oISOL : UserControl, IDeviceControl
    {
        private IDevice device;
        private DeviceIdentificator identificator;
        Input.FilterAbstract filter = new Input.FilterISOL();

        public oISOL()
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

        /// <summary>
        /// Builds the codes-per-unit divisor. Bits 14-15 of conf pick 1, 10, 100 or 1000 and the
        /// matching decimal places, a clear bit 4 doubles the result, and the ACoef parameter
        /// scales it, with 0 read as 1. For example, conf 0x8000 with ACoef 0 gives 2 * 100 * 1 =
        /// 200. It also sets Places on both numeric controls.
        /// </summary>
        private decimal GetDivideCoef(ushort conf)
        {
            int div = 1, coef = 1;
            decimal at = (decimal)(identificator.GetParameterDouble("ACoef"));
            if (at == 0)
                at = 1;
            numericChange.DecimalPlaces places = numericChange.DecimalPlaces.Place0;
            switch ((conf & 0xC000) >> 14)
            {
                case 1:
                    div = 10;
                    places = numericChange.DecimalPlaces.Place0_0;
                    break;
                case 2:
                    div = 100;
                    places = numericChange.DecimalPlaces.Place0_00;
                    break;
                case 3:
                    div = 1000;
                    places = numericChange.DecimalPlaces.Place0_000;
                    break;
            }
            nmrLow.Places = places;
            nmrHight.Places = places;
            if ((conf & 0x10) == 0)
            {
                coef = 2;
            }
            return coef * div * at;
        }

        /// <summary>
        /// Minimum gap between the low and high values. Reload replaces the default with 2.5 % of
        /// the range, e.g. 2.5 for a 0-100 range.
        /// </summary>
        private double Histeresion = 10.0;

        private void nmrLow_ValueChanged(object sender, EventArgs e)
        {
            if (nmrLow.Value + Histeresion > nmrHight.Value)
                nmrLow.Value = nmrHight.Value - Histeresion;
        }

        private void nmrHight_ValueChanged(object sender, EventArgs e)
        {
            if (nmrLow.Value + Histeresion > nmrHight.Value)
                nmrHight.Value = nmrLow.Value + Histeresion;
        }

        private void chkInvert_Checked(object sender, RoutedEventArgs e)
        {
            RefreshTextFields();
        }

        private void RefreshTextFields()
        {
            if (chkInvert.IsChecked == true)
            {
                out0_10V.Content = "10 .. 0 V";
                out0_20mA.Content = "20 .. 0 mA";
                out4_20mA.Content = "20 .. 4 mA";
            }
            else
            {
                out0_10V.Content = "0 .. 10 V";
                out0_20mA.Content = "0 .. 20 mA";
                out4_20mA.Content = "4 .. 20 mA";
            }
        }

        public void Reload()
        {
            switch (identificator.GetParameter("Filter"))
            {
                case "Analog":
                    filter = new Input.Filter();
                    break;
                case "ISOL":
                    filter = new Input.FilterISOL();
                    break;
                default:
                    filter = new Input.FilterISOL();
                    break;
            }

            ushort lowestCode = device.Read(0);
            ushort hightestCode = device.Read(0x20);
            int leftLimit = lowestCode;

            // When the lower code is not below the upper one, it is read as signed, so 0xFC18
            // becomes -1000 and the range crosses zero.
            if (lowestCode >= hightestCode)
                leftLimit = unchecked((short)lowestCode);

            ushort conf = device.Read(0x29);
            decimal div = GetDivideCoef(conf);
            decimal lowest = leftLimit / div;
            decimal hightest = hightestCode / div;

            Histeresion = (double)(hightest - lowest) * 0.025;
            nmrLow.Minimum = (double)lowest;
            nmrHight.Minimum = (double)lowest;
            nmrLow.Maximum = (double)hightest;
            nmrHight.Maximum = (double)hightest;

            // Register 0x2E stores the low value as an offset from the lower limit code and
            // register 0x2F stores the span, so the high value is low plus span.
            decimal lowVal = ((leftLimit + device.Read(0x2E)) / div);
            decimal hightVal = (device.Read(0x2F) / div);

            // High is first set to the maximum so that the gap check against the previous high
            // does not push the new low value down.
            nmrHight.Value = (double)hightest;
            nmrLow.Value = (double)lowVal;

            nmrHight.Value = (double)(hightVal + lowVal);

            ushort type = device.Read(0x2A);
            // Bits 3-4 select the signal type: 00 for 4-20 mA, 01 for 0-20 mA and 10 for 0-10 V.
            out4_20mA.IsChecked = ((type & 0x18) == 0x0);
            out0_20mA.IsChecked = ((type & 0x18) == 0x8);
            out0_10V.IsChecked = ((type & 0x18) == 0x10);
            chkInvert.IsChecked = ((type & 0x20) != 0x00);
            RefreshTextFields();
        }

        public void Save()
        {
            short lowestCode = unchecked((short)device.Read(0));
            ushort hightestCode = device.Read(0x20);
            ushort conf = device.Read(0x29);
            decimal div = GetDivideCoef(conf);
            decimal valLowVal = (decimal)nmrLow.Value;
            // Reverses Reload. With divisor 10, a lower code of 0 and a low value of 4.0, register
            // 0x2E gets 40.
            int lowVal = (int)(valLowVal * div) - lowestCode;
            int hightVal = (int)(((decimal)nmrHight.Value - valLowVal) * div);
            device.Write(0x2E, unchecked((ushort)lowVal));
            device.Write(0x2F, unchecked((ushort)hightVal));
            
            ushort type = device.Read(0x2A);
            // Clears the output range bits (3-4) and the invert bit (5) while keeping the rest; 4..20
            // mA is the state where both range bits stay clear.
            type &= 0xFFC7;
            if (chkInvert.IsChecked == true)
                type |= 0x20;
            if (out0_20mA.IsChecked == true)
                type |= 0x8;
            if (out0_10V.IsChecked == true)
                type |= 0x10;
            device.Write(0x2A, type);
        }
    }
}
