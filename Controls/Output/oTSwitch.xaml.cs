/*
 * Loads a switching output's settings from a device into the editors of this control and writes
 * them back. Raw limits are scaled into display units and used as the bounds of every value
 * editor. A flags word at 0x14 is read and written as the bit pattern of a float, and its bytes
 * pick the control mode and output state. SetDevice and SetIdentificator must be called before
 * Reload or Save, which use both fields without checks. The HistogramMode setter keeps the radio
 * buttons, the visible groups and the graph in step, and disable_hist stops the Checked handlers
 * from reacting while it runs.
 */
namespace Controls.Output {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    
    /// <summary>
    /// Interakční logika pro oTSwitch.xaml
    /// </summary>
    public partial class oTSwitch : UserControl, Controls.IDeviceControl {
        
        /// <summary>
        /// Device read by Reload and written by Save.
        /// </summary>
        private Devices.IDevice device;
        
        /// <summary>
        /// Supplies the "IsPot" and "ACoef" parameters used by Reload and GetDivideCoef.
        /// </summary>
        private Devices.DeviceIdentificator identificator;
        
        /// <summary>
        /// True only while the HistogramMode setter changes radio buttons, so rbControl_Checked
        /// returns early instead of re-entering the setter.
        /// </summary>
        private bool disable_hist = false;
        
        /// <summary>
        /// Konstruktor oTSwitch
        /// </summary>
        public oTSwitch() {
            this.InitializeComponent();
            // The graph starts non-inverted in low trim mode until Reload applies the device
            // state.
            this.histereze.IsInverted = false;
            this.histereze.HistogramMode = HistMode.ModeLowValueTrim;
        }
        
        private void timer_handler(object sender, EventArgs e) {
        }

        /// <summary>
        /// Metoda SetDevice
        /// </summary>
        public void SetDevice(Devices.IDevice device) {
            this.device = device;
        }
        
        /// <summary>
        /// Metoda SetIdentificator
        /// </summary>
        public void SetIdentificator(Devices.DeviceIdentificator identificator) {
            this.identificator = identificator;
        }
        
        /// <summary>
        /// Metoda Reload
        /// </summary>
        public void Reload() {
            ushort lowestCode = this.device.Read(0);
            ushort vmax = this.device.Read(0x20);
            ushort vmin = this.device.Read(47);
            int intvmin;
            // When the raw lower bound is not below the upper bound it is taken as signed 16-bit,
            // so 0xFFF6 with an upper bound of 1000 becomes -10.
            if (lowestCode >= vmax)
                intvmin = (short)lowestCode;
            else
                intvmin = lowestCode;
            ushort cfg = this.device.Read(0x29);

            // Besides returning the divisor, this sets the decimal places of all editors; with a
            // divisor of 20, -10 becomes -0.5 and 1000 becomes 50.
            decimal coef = this.GetDivideCoef(cfg);
            decimal dvmin, dvmax;

            dvmin = (decimal)intvmin / coef;
            dvmax = (decimal)vmax / coef;

            // Bounds are set before any value is assigned so the loaded values fall inside the
            // editors' ranges.
            this.SetMinMax(dvmin, dvmax);

            float hys = this.device.ReadFloat(0x14);

            // The float's bytes are reinterpreted as a uint of flags, not converted numerically;
            // each byte is tested separately below.
            byte[] btHyst = BitConverter.GetBytes(hys);
            uint hyst = BitConverter.ToUInt32(btHyst, 0);

            float hy = this.device.ReadFloat(0);

            // A clear top byte means no trim flag; Save sets 0x01000000 only for the two trim
            // modes.
            bool nt = (hyst & 0xFF000000) == 0;

            // Only devices with IsPot get the trim label filled in and can be loaded into a trim
            // mode.
            bool pot = this.identificator.GetParameterBool("IsPot");
            if (pot)
            {
                float ctrim = this.device.ReadFloat(0xFFFF);
                this.rbValuesTrim.Content = string.Format(Controls.Properties.Resources.values_trim, ctrim.ToString("0.00"));
            }

            // The editor shows the magnitude of the hysteresis; its sign is used below to choose
            // between high and low control.
            this.numHistereze.Value = Math.Abs(hy);
            // Devices without IsPot always take this branch, even when the trim flag is set.
            if (nt || !pot)
            {
                // A clear second byte means window mode, with low and high thresholds at 4 and 8;
                // Save sets 0x0100 for the single-threshold modes.
                if ((hyst & 0xFF00) == 0) {
                    this.HistogramMode = HistMode.ModeWindow;
                    this.numValHigh.Value = (double)dvmax;
                    this.numValLow.Value = this.device.ReadFloat(4);
                    this.numValHigh.Value = this.device.ReadFloat(8);
                } else {
                    // Single threshold at 8; a negative hysteresis selects low control, matching
                    // the negated value Save writes.
                    this.numVal.Value = this.device.ReadFloat(8);
                    if (hy >= 0)
                        this.HistogramMode = HistMode.ModeHighValueEE;
                    else
                        this.HistogramMode = HistMode.ModeLowValueEE;
                }
            }
            else
            {
                // Trim values are stored as a low value at 0x0C and a width at 0x10, so low 2.0
                // and width 1.5 show a high of 3.5; Save writes the difference back.
                this.numPotHigh.Value = (double)dvmax;
                this.numPotLow.Value = this.device.ReadFloat(0x0C);
                this.numPotHigh.Value = this.device.ReadFloat(0x10) + this.numPotLow.Value;
                if (hy >= 0)
                    this.HistogramMode = HistMode.ModeHighValueTrim;
                else
                    this.HistogramMode = HistMode.ModeLowValueTrim;
            }

            // A clear third byte means open output; Save sets 0x00010000 when the output is
            // closed.
            this.ModeOpen = (hyst & 0xFF0000) == 0;
        }
        
        private void SetMinMax(decimal lowest, decimal highest) {
            // The hysteresis may span at most the whole range, and every value editor is clamped
            // to lowest..highest.
            this.numHistereze.Maximum = (double)(highest - lowest);
            this.numVal.Minimum = (double)lowest;
            this.numValLow.Minimum = (double)lowest;
            this.numValHigh.Minimum = (double)lowest;
            this.numPotLow.Minimum = (double)lowest;
            this.numPotHigh.Minimum = (double)lowest;
            this.numVal.Maximum = (double)highest;
            this.numValLow.Maximum = (double)highest;
            this.numValHigh.Maximum = (double)highest;
            this.numPotLow.Maximum = (double)highest;
            this.numPotHigh.Maximum = (double)highest;
        }
        
        /// <summary>
        /// Bits 14-15 of conf choose a factor of 1, 10, 100 or 1000 with matching decimal places; a
        /// clear bit 4 doubles it, and the result is multiplied by ACoef, where 0 counts as 1. For
        /// conf 0x8000 and ACoef 0 this gives 100 * 2 * 1 = 200.
        /// </summary>
        private decimal GetDivideCoef(ushort conf) {
            int ten = 1;
            int half = 1;
            decimal adk = (decimal)identificator.GetParameterDouble("ACoef");
            if (adk == 0)
                adk = 1;
            numericChange.DecimalPlaces dc = numericChange.DecimalPlaces.Place0;
            switch ((conf >> 14) & 3) {
                case 1: ten = 10; dc = numericChange.DecimalPlaces.Place0_0; break;
                case 2: ten = 100; dc = numericChange.DecimalPlaces.Place0_00; break;
                case 3: ten = 1000; dc = numericChange.DecimalPlaces.Place0_000; break;
            }
            this.numHistereze.Places = dc;
            // The smallest hysteresis is one display step, such as 0.01 for factor 100; the pot
            // handlers also use this value as their minimum gap.
            this.numHistereze.Minimum = (double)1 / ten;
            this.numVal.Places = dc;
            this.numValLow.Places = dc;
            this.numValHigh.Places = dc;
            this.numPotLow.Places = dc;
            this.numPotHigh.Places = dc;
            if ((conf & 0x0010) == 0)
                half = 2;
            return ten * half * adk;
        }

        /// <summary>
        /// Metoda Save
        /// </summary>
        public void Save() {
            float hys = this.device.ReadFloat(0x14);

            byte[] btHyst = BitConverter.GetBytes(hys);
            // The flags word is built from zero, so bits Reload does not test are not carried over
            // from the device.
            uint hyst = 0;

            if (!this.ModeOpen)
                hyst |= 0x00010000;

            // Each mode writes its values to the addresses Reload reads and sets the flag Reload
            // tests; window mode sets no mode flag, and the low modes store the hysteresis
            // negated.
            switch (this.HistogramMode) {
                case HistMode.ModeWindow:
                    this.device.WriteFloat(4, (float)this.numValLow.Value);
                    this.device.WriteFloat(8, (float)this.numValHigh.Value);
                    this.device.WriteFloat(0, (float)this.numHistereze.Value);
                    break;
                case HistMode.ModeHighValueEE:
                    this.device.WriteFloat(8, (float)this.numVal.Value);
                    this.device.WriteFloat(0, (float)this.numHistereze.Value);
                    hyst |= 0x0100;
                    break;
                case HistMode.ModeLowValueEE:
                    this.device.WriteFloat(8, (float)this.numVal.Value);
                    this.device.WriteFloat(0, (float)-this.numHistereze.Value);
                    hyst |= 0x0100;
                    break;
                case HistMode.ModeHighValueTrim:
                    this.device.WriteFloat(0x0C, (float)this.numPotLow.Value);
                    this.device.WriteFloat(0x10, (float)(this.numPotHigh.Value - this.numPotLow.Value));
                    this.device.WriteFloat(0, (float)this.numHistereze.Value);
                    hyst |= 0x01000000;
                    break;
                case HistMode.ModeLowValueTrim:
                    this.device.WriteFloat(0x0C, (float)this.numPotLow.Value);
                    this.device.WriteFloat(0x10, (float)(this.numPotHigh.Value - this.numPotLow.Value));
                    this.device.WriteFloat(0, (float)-this.numHistereze.Value);
                    hyst |= 0x01000000;
                    break;
            }

            // The flags are stored back as the bit pattern of a float, the reverse of the
            // conversion in Reload.
            btHyst = BitConverter.GetBytes(hyst);

            this.device.WriteFloat(0x14, BitConverter.ToSingle(btHyst, 0));
        }
        
        private void rbOutput_Checked(object sender, RoutedEventArgs e) {
            // A closed output draws the graph inverted.
            this.histereze.IsInverted = (this.rbOutputClosed.IsChecked == true);
        }

        /// <summary>
        /// Režim histogramu
        /// </summary>
        public HistMode HistogramMode {
            get {
                // The mode is derived from the radio buttons: high or low control combined with
                // the EEPROM or trim value source, and window when neither high nor low is
                // checked.
                if (this.rbControlHigh.IsChecked == true)
                    if (this.rbValuesEEprom.IsChecked == true)
                        return HistMode.ModeHighValueEE;
                    else
                        return HistMode.ModeHighValueTrim;
                if (this.rbControlLow.IsChecked == true)
                    if (this.rbValuesEEprom.IsChecked == true)
                        return HistMode.ModeLowValueEE;
                    else
                        return HistMode.ModeLowValueTrim;
                return HistMode.ModeWindow;
            }
            set {
                // Setting IsChecked below raises Checked events; this flag makes rbControl_Checked
                // ignore them.
                this.disable_hist = true;
                this.histereze.HistogramMode = value;
                // The first switch chooses the value source and the visible editor groups; the
                // second checks the matching control button.
                switch (value)
                {
                    case HistMode.ModeWindow:
                        this.rbValuesTrim.IsEnabled = false;
                        this.gValHigh.Visibility = System.Windows.Visibility.Visible;
                        this.gValLow.Visibility = System.Windows.Visibility.Visible;
                        this.gVal.Visibility = System.Windows.Visibility.Hidden;
                        this.gPotLow.Visibility = System.Windows.Visibility.Hidden;
                        this.gPotHigh.Visibility = System.Windows.Visibility.Hidden;
                        break;
                    case HistMode.ModeHighValueEE:
                    case HistMode.ModeLowValueEE:
                        this.rbValuesEEprom.IsChecked = true;
                        this.rbValuesTrim.IsEnabled = true;
                        this.gValHigh.Visibility = System.Windows.Visibility.Hidden;
                        this.gValLow.Visibility = System.Windows.Visibility.Hidden;
                        this.gVal.Visibility = System.Windows.Visibility.Visible;
                        this.gPotLow.Visibility = System.Windows.Visibility.Hidden;
                        this.gPotHigh.Visibility = System.Windows.Visibility.Hidden;
                        break;
                    case HistMode.ModeHighValueTrim:
                    case HistMode.ModeLowValueTrim:
                        this.rbValuesTrim.IsChecked = true;
                        this.rbValuesTrim.IsEnabled = true;
                        this.gValHigh.Visibility = System.Windows.Visibility.Hidden;
                        this.gValLow.Visibility = System.Windows.Visibility.Hidden;
                        this.gVal.Visibility = System.Windows.Visibility.Hidden;
                        this.gPotLow.Visibility = System.Windows.Visibility.Visible;
                        this.gPotHigh.Visibility = System.Windows.Visibility.Visible;
                        break;
                }
                switch (value) {
                    // Window mode has no trim form, so the EEPROM source is forced, matching the
                    // disabled trim button.
                    case HistMode.ModeWindow: this.rbControlWindow.IsChecked = true;this.rbValuesEEprom.IsChecked = true; break;
                    case HistMode.ModeHighValueEE:
                    case HistMode.ModeHighValueTrim: this.rbControlHigh.IsChecked = true; break;
                    case HistMode.ModeLowValueEE:
                    case HistMode.ModeLowValueTrim: this.rbControlLow.IsChecked = true; break;
                }
                this.disable_hist = false;
            }
        }
        
        private void rbControl_Checked(object sender, RoutedEventArgs e) {
            // Ignores changes made by the HistogramMode setter itself.
            if(disable_hist) return;
            // Choosing window disables the trim source and forces EEPROM before the mode is read
            // back.
            if (this.rbControlWindow.IsChecked == true) {
                this.rbValuesTrim.IsEnabled = false;
                if (this.rbValuesEEprom.IsChecked == false)
                    this.rbValuesEEprom.IsChecked = true;
                this.histereze.HistogramMode = HistMode.ModeWindow;
            } else
                this.rbValuesTrim.IsEnabled = true;
            // Reads the mode the user picked from the buttons and runs the setter with it, which
            // updates the visible groups and the graph.
            HistogramMode = HistogramMode;
        }
        
        /// <summary>
        /// Režim otevřený
        /// </summary>
        public bool ModeOpen {
            get {
                return (this.rbOutputOpen.IsChecked == true);
            }
            set {
                if (value)
                    this.rbOutputOpen.IsChecked = true;
                else
                    this.rbOutputClosed.IsChecked = true;
            }
        }

        private void CheckValueHist(bool changeHigh)
        {
            // The thresholds must differ by at least twice the hysteresis plus one step. With
            // hysteresis 0.5 and step 0.1 the gap is 1.1, so low 3 and high 3.5 becomes high 4.1
            // when high was edited, or low 2.4 when low was edited.
            double ehist = this.numHistereze.Value*2 + numHistereze.Minimum;
            if (this.numValLow.Value + ehist > this.numValHigh.Value)
            {
                // The edited value stays and the other one is moved, so the user's input is kept.
                if (changeHigh)
                    this.numValHigh.Value = this.numValLow.Value + ehist;
                else
                    this.numValLow.Value = this.numValHigh.Value - ehist;
            }
        }

        private void numValLow_ValueChanged(object sender, EventArgs e)
        {
            CheckValueHist(false);
        }

        private void numValHigh_ValueChanged(object sender, EventArgs e)
        {
            CheckValueHist(true);
        }

        private void numPotLow_ValueChanged(object sender, EventArgs e) {
            // Keeps the trim low value at least one step below the high value by lowering the low
            // value.
            if (this.numPotLow.Value + this.numHistereze.Minimum > this.numPotHigh.Value)
                this.numPotLow.Value = this.numPotHigh.Value - this.numHistereze.Minimum;
        }

        private void numPotHigh_ValueChanged(object sender, EventArgs e) {
            // Keeps the trim high value at least one step above the low value by raising the high
            // value.
            if (this.numPotLow.Value + this.numHistereze.Minimum > this.numPotHigh.Value)
                this.numPotHigh.Value = this.numPotLow.Value + this.numHistereze.Minimum;
        }
    }
}
