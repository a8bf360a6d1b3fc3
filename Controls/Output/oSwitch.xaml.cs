/*
 * Edits a switch output's thresholds. Normally these are a low/high pair; where the IsPot
 * parameter allows, potentiometer mode instead uses a band width between a minimum and maximum.
 * Reload reads the code limits from registers 0 and 0x20, converts codes through GetDivideCoef and
 * fills the controls of whichever mode the registers encode; Save writes that mode back. The sign
 * of register 0x2F carries the invert flag and its magnitude the width. The ValueChanged handlers
 * keep each pair at least one unit apart and no wider than MaxHisterezion.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Controls.Input;
using Devices;

namespace Controls.Output
{
    /// <summary>
    /// Логика взаимодействия для oSwitch.xaml
    /// </summary>
    public partial class oSwitch : UserControl, IDeviceControl
    {
        private IDevice device;
        private DeviceIdentificator identificator;

        public oSwitch()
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
            ushort hightestCode = device.Read(0x00);
            ushort lowestCode = device.Read(0x20);
            short width = (short)device.Read(0x2F);
            int leftLimit = hightestCode;
            // A lower limit that is not below the upper one is read as signed 16-bit, so the range
            // can start below zero.
            if (hightestCode >= lowestCode)
                leftLimit = unchecked((short)hightestCode);
            ushort conf = device.Read(0x29);
            decimal div = GetDivideCoef(conf);
            // The width cap is lifted while values load so the range handlers cannot clamp them
            // against the previous cap. It is restored once the values are set.
            this.MaxHisterezion = double.PositiveInfinity;
            decimal lowest =(decimal)leftLimit / div;
            decimal hightest = (decimal)lowestCode / div;

            SetMinimum(lowest);
            SetMaximum(hightest);

            ushort zeroCode = device.Read(0x2E);
            bool isPotSupproted = identificator.GetParameterBool("IsPot");
            // Potentiometer mode is encoded by register 0x2E holding the upper limit code, which
            // Save writes in that mode. Without IsPot support, value mode is always shown.
            bool isPot = (lowestCode == zeroCode) && isPotSupproted;
            rbPot.Visibility = isPotSupproted ? Visibility.Visible : Visibility.Collapsed;
            if (!isPot)
            {
                // In value mode, 0x2E is the signed low threshold code and high is low plus the
                // width magnitude. High goes to the maximum first so the low value is not clamped
                // against a stale high.
                decimal hightVal = (short)(zeroCode) / div;
                nmrHight.Value = (double)hightest;
                nmrLow.Value = (double)hightVal;
                nmrHight.Value = (double)hightVal + (double)(Math.Abs(width / div));
            }
            else
            {
                // Register 0x30 holds the minimum code and 0x31 the maximum minus the width. With
                // divisor 10, 0x31 = 65 and width 15 show a maximum of 8.0. Max is first set to
                // the limit so the minimum is not clamped.
                decimal minimum = (short)device.Read(0x30) / div;
                decimal widthDecimal = Math.Abs(width / div);
                nmrMax.Value = (double)hightest;
                nmrMin.Value = (double)minimum;
                decimal maximum = (short)device.Read(0x31)/div + widthDecimal;
                nmrMax.Value = (double)maximum;
                nmrWidth.Value = (double)widthDecimal;
            }
            // A negative width register marks an inverted output.
            chkInvert.IsChecked = (width < 0);
            rbPot.IsChecked = isPot;
            rbValue.IsChecked = !isPot;

            // Width is capped at 32767 codes in display units, e.g. 327.67 with a divisor of 100.
            MaxHisterezion = (double)(32767 / div);
        }

        private double MaxHisterezion = double.PositiveInfinity;

        private void SetMaximum(decimal hightest)
        {
            nmrLow.Maximum = (double)hightest;
            nmrHight.Maximum = (double)hightest;
            nmrMin.Maximum = (double)hightest;
            nmrMax.Maximum = (double)hightest;
        }

        private void SetMinimum(decimal lowest)
        {
            nmrLow.Minimum = (double)lowest;
            nmrHight.Minimum = (double)lowest;
            nmrMin.Minimum = (double)lowest;
            nmrMax.Minimum = (double)lowest;
        }

        public void Save()
        {
            ushort con = device.Read(0x29);
            decimal div = GetDivideCoef(con);

            if (rbPot.IsChecked==true)
            {
                ushort hightestCode = device.Read(0x20);
                device.Write(0x2E, hightestCode);
                device.Write(0x30, (ushort)(int)Math.Round(nmrMin.Value * (double)div));
                // Inverse of Reload. With divisor 10, minimum 2.0, maximum 8.0 and width 1.5, this
                // writes 20, 65 and 15, or 0xFFF1 for -15 when inverted.
                device.Write(0x31, (ushort)(int)Math.Round((nmrMax.Value - nmrWidth.Value) * (double)div));
                int width = (int)Math.Round(nmrWidth.Value * (double)div);
                if (chkInvert.IsChecked == true)
                    width *= -1;
                device.Write(0x2F, unchecked((ushort)width));
            }
            else
            {
                device.Write(0x2E, (ushort)(int)Math.Round(nmrLow.Value * (double)div));
                int width = (int)Math.Round((nmrHight.Value - nmrLow.Value) * (double)div);
                if (chkInvert.IsChecked == true)
                    width *= -1;
                device.Write(0x2F, unchecked((ushort)(width)));
            }
        }

        /// <summary>
        /// The divisor comes from bits 14-15 (1, 10, 100 or 1000), is doubled when bit 4 is clear
        /// and is scaled by ACoef, with 0 read as 1; e.g. conf 0x4010 and ACoef 1 give 10. It also
        /// sets Places on all five numeric controls.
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
            nmrMin.Places = places;
            nmrMax.Places = places;
            nmrWidth.Places = places;
            if ((conf & 0x10) == 0)
            {
                coef = 2;
            }
            return coef * div * at;
        }

        /// <summary>
        /// Keeps low at least one unit below high and no more than MaxHisterezion below it, moving
        /// the low value itself.
        /// </summary>
        private void nmrLow_ValueChanged(object sender, EventArgs e)
        {
            if (nmrLow.Value > nmrHight.Value - 1)
                nmrLow.Value = nmrHight.Value - 1;
            if (nmrLow.Value + MaxHisterezion < nmrHight.Value)
                nmrLow.Value = nmrHight.Value - MaxHisterezion;
        }

        /// <summary>
        /// Same rules as the low handler, but the high value is moved instead.
        /// </summary>
        private void nmrHight_ValueChanged(object sender, EventArgs e)
        {
            if (nmrLow.Value > nmrHight.Value - 1)
                nmrHight.Value = nmrLow.Value + 1;
            if (nmrLow.Value + MaxHisterezion < nmrHight.Value)
                nmrHight.Value = nmrLow.Value + MaxHisterezion;
        }

        private void chkInvert_CheckedChange(object sender, RoutedEventArgs e)
        {
            canImage.IsInverted = chkInvert.IsChecked == true;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (rbPot.IsChecked == true)
            {
                canImage.IsPotentiometer = true;
                spPotentiometer.Visibility = Visibility.Visible;
                spValue.Visibility = Visibility.Collapsed;
            }
            else
            {
                canImage.IsPotentiometer = false; 
                spPotentiometer.Visibility = Visibility.Collapsed;
                spValue.Visibility = Visibility.Visible;
            }
        }

        private void nmrMin_ValueChanged(object sender, EventArgs e)
        {
            if (nmrMin.Value > nmrMax.Value - 1)
                nmrMin.Value = nmrMax.Value - 1;
            if (nmrMin.Value + MaxHisterezion < nmrMax.Value)
                nmrMin.Value = nmrMax.Value - MaxHisterezion;
            // The width may not exceed the span between minimum and maximum; a range of 2.0 to 8.0
            // caps it at 6.0.
            nmrWidth.Maximum = nmrMax.Value - nmrMin.Value;
        }

        private void nmrMax_ValueChanged(object sender, EventArgs e)
        {
            if (nmrMin.Value > nmrMax.Value - 1)
                nmrMax.Value = nmrMin.Value + 1;
            if (nmrMin.Value + MaxHisterezion < nmrMax.Value)
                nmrMax.Value = nmrMin.Value + MaxHisterezion;
            nmrWidth.Maximum = nmrMax.Value - nmrMin.Value;
        }
    }
}
