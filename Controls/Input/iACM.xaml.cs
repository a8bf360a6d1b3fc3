/*
 * Lets a user edit a device's current, voltage, power and primary/secondary ratio settings through
 * a WPF form that binds to this control's own properties, using registers 0x258 and 0x2C0–0x2C7.
 * Reload decodes the device type, the wiring and the ratio flags, scales register counts into the
 * backing fields and raises change notifications. The string properties parse and clamp typed
 * input and keep line-to-line and line-to-neutral values tied by √3. They then recompute either
 * power from current or current from power. Save writes the fields back as rounded register
 * counts. SetDevice and SetIdentificator must be called before Reload or Save, since both use them
 * without checks.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controls.Properties;
using Devices;

namespace Controls.Input
{
    /// <summary>
    /// Interaction logic for iACM.xaml
    /// </summary>
    public partial class iACM : UserControl, IDeviceControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Each member is a single bit that Reload matches against the low seven bits of register
        /// 0x258. The S1P4 setter swaps S1 and S14, and the power formulas in RecountUI and
        /// RecountPU branch on these members.
        /// </summary>
        private enum ACMDeviceType
        {
            U = 0x01,
            I = 0x02,
            S1 = 0x04,
            S14 = 0x08,
            S13 = 0x10,
            S2 = 0x20,
            S3 = 0x40

        }
        ;

        /// <summary>
        /// Chosen from bit 8 of register 0x258. With P2P the stored voltages are line-to-line and
        /// the line-to-neutral ones are derived by dividing by √3; with P2N it is the reverse.
        /// </summary>
        private enum InputVoltageType
        {
            P2P,
            P2N
        }
        ;

        private DeviceIdentificator Identificator;
        private IDevice Device;
        /// <summary>
        /// Starts as U, and Reload falls back to U when the register holds no single recognised
        /// bit.
        /// </summary>
        private ACMDeviceType ACMType = ACMDeviceType.U;
        private InputVoltageType VoltageType;
        /// <summary>
        /// Primary values are held as whole register counts (scale 1), _dSecondarIn and _dCurrent
        /// in steps of 0.0001, and the two voltages in steps of 0.01, matching how Reload scales
        /// them and Save converts them.
        /// </summary>
        private double _dPrimarIr = 0;
        private double _dSecondarIn = 0;
        private double _dPrimarUrf = 0;
        private double _dPrimarUrs = 0;
        private double _dCurrent = 0;
        private double _dPower = 0;
        /// <summary>
        /// These three flags mirror bits 0–2 of register 0x2C0. _dIpred and _dUpred decide whether
        /// the primary ratio values take part in the current and power formulas.
        /// </summary>
        private bool _dIpred = false;
        private bool _dUpred = false;
        private bool _s1P4 = false;
        private double _dVoltageLN = 0;
        private double _dVoltageLL = 0;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Two decimals for voltage and four for current match the 0.01 and 0.0001 register steps;
        /// dPower reuses the current format.
        /// </summary>
        private const string VoltageFormat = "#0.00";
        private const string CurrentFormat = "#0.0000";

        private void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(property)); }
        }

        public iACM()
        {
            InitializeComponent();

            // XAML bindings resolve against this control's own properties, so every name passed to
            // RaisePropertyChanged must match a bound property name exactly.
            DataContext = this;
            RaisePropertyChanged("dVoltageLL");
        }

        public void SetDevice(IDevice device)
        {
            Device = device;
        }

        public void SetIdentificator(DeviceIdentificator identificator)
        {
            Identificator = identificator;
        }

        /// <summary>
        /// Example: data 0x0104 with bit 8 gives true, and with bit 0 gives false.
        /// </summary>
        private static bool TestBit(ushort data, int bit)
        {
            return ((data & (1 << bit)) != 0) ? true : false;
        }

        /// <summary>
        /// This only ever sets the bit and never clears it, so a caller must clear the bits first,
        /// as Save does with the 0xFFF8 mask.
        /// </summary>
        private static void SetBit(ref ushort data, bool value, int bit)
        {
            if (value)
            {
                data |= (ushort)(1 << bit);
            }
        }

        /// <summary>
        /// This converts to register units by rounding. For example, 230.00 V at 0.01 gives 23000,
        /// and 5.5 A at 0.0001 gives 55000.
        /// </summary>
        private static ushort GetConfig(double data, double units)
        {
            return (ushort)Math.Round(data / units);
        }

        /// <summary>
        /// Splits a rounded 32-bit count across two registers. 100000 at units 1 is 0x000186A0, so
        /// the low word is 0x86A0 and GetConfigHigh gives 0x0001.
        /// </summary>
        private static ushort GetConfigLow(double data, double units)
        {
            uint datav = (uint)Math.Round(data / units);
            return (ushort)(datav & 0xFFFF);
        }

        private static ushort GetConfigHigh(double data, double units)
        {
            uint datav = (uint)Math.Round(data / units);
            return (ushort)((datav >> 16) & 0xFFFF);
        }

        /// <summary>
        /// These are plain auto-properties with no notification of their own; Reload raises
        /// PropertyChanged after assigning each of the four.
        /// </summary>
        public Visibility PowerVisibility
        {
            get;
            set;
        }

        public Visibility VoltageVisibility
        {
            get;
            set;
        }

        public Visibility CurrentVisibility
        {
            get;
            set;
        }

        public Visibility HiddenVoltageVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// Needs Identificator and Device already set. It applies the parameter-driven visibilities
        /// first, then reads the registers into the fields, and ends with RecountUI so the shown
        /// power matches the loaded current.
        /// </summary>
        public void Reload()
        {
            g1P4.Visibility = Identificator.GetParameterBool("Show1P4") ? Visibility.Visible : Visibility.Collapsed;

            // With power hidden, the current radio is forced on, so every later recount derives
            // power from current and never takes power as input.
            if(Identificator.GetParameterBool("HidePower"))
            {
                rSetCurrent.IsChecked = true;
                PowerVisibility = Visibility.Collapsed;
            }
            else
            {
                PowerVisibility = Visibility.Visible;
            }
            RaisePropertyChanged("PowerVisibility");

            VoltageVisibility = Identificator.GetParameterBool("HideVoltage") ? Visibility.Collapsed : Visibility.Visible;
            RaisePropertyChanged("VoltageVisibility");

            CurrentVisibility = Identificator.GetParameterBool("HideCurrent") ? Visibility.Collapsed : Visibility.Visible;
            RaisePropertyChanged("CurrentVisibility");

            HiddenVoltageVisibility = Identificator.GetParameterBool("OneVoltage") ? Visibility.Collapsed : Visibility.Visible;
            RaisePropertyChanged("HiddenVoltageVisibility");

            UInt16 w0 = Device.Read(0x258);
            // Only a single recognised bit selects a type. 0x0110 gives S13, with bit 8 read below
            // as the wiring flag, while zero or two type bits such as 0x03 fall back to U.
            switch (w0 & 0x7FU)
            {
                case 0x01: ACMType = ACMDeviceType.U; break;
                case 0x02: ACMType = ACMDeviceType.I; break;
                case 0x04: ACMType = ACMDeviceType.S1; break;
                case 0x08: ACMType = ACMDeviceType.S14; break;
                case 0x10: ACMType = ACMDeviceType.S13; break;
                case 0x20: ACMType = ACMDeviceType.S2; break;
                case 0x40: ACMType = ACMDeviceType.S3; break;
                default: ACMType = ACMDeviceType.U; break;
            }

            if (TestBit(w0, 8))
                VoltageType = InputVoltageType.P2N;
            else
                VoltageType = InputVoltageType.P2P;

            // The type must be decoded before S1P4 is assigned here, because the S1P4 setter turns
            // S1 into S14 or back. Each of these setters also runs RecountCurrentPower, but
            // _dCurrent is loaded afterwards and RecountUI runs last.
            UInt16 w1 = Device.Read(0x2C0);
            dIpred = TestBit(w1, 0);
            dUpred = TestBit(w1, 1);
            S1P4 = TestBit(w1, 2);

            RaisePropertyChanged("dIpred");
            RaisePropertyChanged("dUpred");
            RaisePropertyChanged("S1P4");

            // A count of 5000 in 0x2C1 becomes 0.5000.
            _dCurrent = Device.Read(0x2C1) * 0.0001;
            RaisePropertyChanged("dCurrent");

            _dSecondarIn = Device.Read(0x2C2) * 0.0001;
            // The primary value spans two registers, low word first: 0x86A0 in 0x2C3 and 0x0001 in
            // 0x2C4 give 100000.
            _dPrimarIr = Device.Read(0x2C3) | (Device.Read(0x2C4) << 16);
            RaisePropertyChanged("dSecondarIn");
            RaisePropertyChanged("dPrimarIr");

            // Register 0x2C5 holds the voltage that matches the wiring, and the other is derived
            // by √3. A P2P count of 40000 gives 400.00 line-to-line and about 230.94
            // line-to-neutral.
            if (VoltageType == InputVoltageType.P2P)
            {
                _dVoltageLL = Device.Read(0x2C5) * 0.01;
                _dPrimarUrs = Device.Read(0x2C6) | (Device.Read(0x2C7) << 16);
                _dVoltageLN = _dVoltageLL / Math.Sqrt(3);
                _dPrimarUrf = _dPrimarUrs / Math.Sqrt(3);
                RaisePropertyChanged("dVoltageLL");
                RaisePropertyChanged("dPrimarUrs");
                RaisePropertyChanged("dVoltageLN");
                RaisePropertyChanged("dPrimarUrf");
            }
            else
            {
                _dVoltageLN = Device.Read(0x2C5) * 0.01;
                _dPrimarUrf = Device.Read(0x2C6) | (Device.Read(0x2C7) << 16);
                _dVoltageLL = Math.Sqrt(3) * _dVoltageLN;
                _dPrimarUrs = Math.Sqrt(3) * _dPrimarUrf;
                RaisePropertyChanged("dVoltageLL");
                RaisePropertyChanged("dPrimarUrs");
                RaisePropertyChanged("dVoltageLN");
                RaisePropertyChanged("dPrimarUrf");
            }

            // These getters read Identificator parameters on every call, so they are refreshed
            // here rather than stored.
            RaisePropertyChanged("ShowP2P");
            RaisePropertyChanged("ShowP2N");
            RaisePropertyChanged("ShowP2PL");
            RaisePropertyChanged("ShowP2NL");

            RecountUI();
        }

        /// <summary>
        /// Read-modify-write of 0x2C0: bits 3–15 keep what the device reports, and bits 0–2 are
        /// rebuilt from the flags.
        /// </summary>
        public void Save()
        {
            ushort w1 = Device.Read(0x2C0);
            w1 &= 0xFFF8;
            SetBit(ref w1, dIpred == true, 0);
            SetBit(ref w1, dUpred == true, 1);
            SetBit(ref w1, S1P4 == true, 2);
            Device.Write(0x2C0, w1);
            
            //Focus Present Values
            tVoltageLL.Focus();
            // Moving focus between boxes makes any box whose binding updates on focus loss push
            // its pending text into the fields before the registers below are written.
            tCurrent.Focus();

            // Values go out as rounded register counts, so 0.4 at 0.0001 becomes 4000. The ratio
            // registers are written only while the matching flag is set, so clearing a flag leaves
            // their earlier contents in the device.
            Device.Write(0x2C1, GetConfig(_dCurrent, 0.0001));
            if (_dIpred)
            {
                Device.Write(0x2C2, GetConfig(_dSecondarIn, 0.0001));
                Device.Write(0x2C3, GetConfigLow(_dPrimarIr, 1));
                Device.Write(0x2C4, GetConfigHigh(_dPrimarIr, 1));
            }
            // The voltage written to 0x2C5 is the side that matches the wiring read in Reload, the
            // mirror of its read path.
            if (VoltageType == InputVoltageType.P2P)
            {
                Device.Write(0x2C5, GetConfig(_dVoltageLL, 0.01));
                if (_dUpred)
                {
                    Device.Write(0x2C6, GetConfigLow(_dPrimarUrs, 1));
                    Device.Write(0x2C7, GetConfigHigh(_dPrimarUrs, 1));
                }
            }
            else
            {
                Device.Write(0x2C5, GetConfig(_dVoltageLN, 0.01));
                if (_dUpred)
                {
                    Device.Write(0x2C6, GetConfigLow(_dPrimarUrf, 1));
                    Device.Write(0x2C7, GetConfigHigh(_dPrimarUrf, 1));
                }
            }
        }

        /// <summary>
        /// The rSetCurrent radio decides which value is the input. When it is checked, power is
        /// derived from current; otherwise current is derived from power.
        /// </summary>
        private void RecountCurrentPower()
        {
            if (rSetCurrent.IsChecked == true)
            {
                RecountUI();
            }
            else
            {
                RecountPU();
            }
        }

        /// <summary>
        /// Derives the current from _dPower, the inverse of RecountUI. Primary voltages are used
        /// when _dUpred is set and the secondary ones otherwise. The primary current is scaled back
        /// to the secondary side by In/Ir when _dIpred is set.
        /// </summary>
        private void RecountPU()
        {
            double _dUprimar;

            if (_dUpred)
            {
                _dUprimar = _dPrimarUrs;
            }
            else
            {
                _dUprimar = _dVoltageLL;
            }

            double _dUfase;

            if (_dUpred)
            {
                _dUfase = _dPrimarUrf;
            }
            else
            {
                _dUfase = _dVoltageLN;
            }

            double _dI = 0;

            switch (ACMType)
            {
                case ACMDeviceType.S1: _dI = _dPower / _dUfase; break;
                case ACMDeviceType.S14: _dI = _dPower / (_dUfase * 3); break;
                case ACMDeviceType.S13: _dI = _dPower / (_dUprimar * Math.Sqrt(3.0)); break;
                case ACMDeviceType.S2: _dI = _dPower / (_dUprimar * Math.Sqrt(3.0)); break;
                case ACMDeviceType.S3: _dI = _dPower / (_dUfase * 3); break;
            }
            // Example: a primary current of 100 with In 5 and Ir 100 gives 5.0.
            if (_dIpred)
            {
                _dCurrent = _dI * _dSecondarIn / _dPrimarIr;
            }
            else
            {
                _dCurrent = _dI;
            }
            
            // Results outside 0.4–5.5 are clamped, and power is recomputed from the clamped value
            // so the two fields agree. Example: S1 without ratios, Uf 230 and power 10 gives
            // 0.0435, which is clamped to 0.4, and power becomes 92.
            bool outOfRange = false;

            if (_dCurrent < 0.4)
            {
                _dCurrent = 0.4;
                outOfRange = true;
            }
            else if (_dCurrent > 5.5)
            {
                _dCurrent = 5.5;
                outOfRange = true;
            }

            if (outOfRange)
            {
                MessageBox.Show(Properties.Resources.current_out_of_range, Properties.Resources.current, MessageBoxButton.OK, MessageBoxImage.Hand);
                RecountUI();
            }

            // Only the current is refreshed here; dPower is refreshed by RecountUI when clamping
            // occurred.
            RaisePropertyChanged("dCurrent");
        }

        /// <summary>
        /// Computes _dPower from _dCurrent using the same voltage choice as RecountPU. With _dIpred
        /// set, the current is first scaled up by Ir/In, so 5 with Ir 100 and In 5 gives 100.
        /// </summary>
        private void RecountUI()
        {
            double _dI = 0;

            if (_dIpred)
            {
                _dI = _dCurrent * _dPrimarIr / _dSecondarIn;
            }
            else
            {
                _dI = _dCurrent;
            }

            double _dUprimar;

            if (_dUpred)
            {
                _dUprimar = _dPrimarUrs;
            }
            else
            {
                _dUprimar = _dVoltageLL;
            }

            double _dUfase;

            if (_dUpred)
            {
                _dUfase = _dPrimarUrf;
            }
            else
            {
                _dUfase = _dVoltageLN;
            }

            switch (ACMType)
            {
                case ACMDeviceType.S1: _dPower = _dUfase * _dI; break;
                case ACMDeviceType.S14: _dPower = _dUfase * _dI * 3; break;
                case ACMDeviceType.S13: _dPower = _dUprimar * _dI * Math.Sqrt(3.0); break;
                case ACMDeviceType.S2: _dPower = _dUprimar * _dI * Math.Sqrt(3.0); break;
                case ACMDeviceType.S3: _dPower = _dUfase * _dI * 3; break;
            }

            RaisePropertyChanged("dPower");
        }

        private void AcceptValue(ref double dblvalue, string value, double min, double max, string property)
        {
            try
            {
                dblvalue = Convert.ToDouble(value);
                if (dblvalue < min)
                {
                    dblvalue = min;
                    RaisePropertyChanged(property);
                }
                if (dblvalue > max)
                {
                    dblvalue = max;
                    RaisePropertyChanged(property);
                }
            }
            catch (FormatException) { RaisePropertyChanged(property); }
        }

        /// <summary>
        /// Shown as a whole number. It accepts 0–200000 and recounts on every set, even when the
        /// value is unchanged.
        /// </summary>
        public string dPrimarIr
        {
            get { return _dPrimarIr.ToString("#0"); }
            set 
            { 
                AcceptValue(ref _dPrimarIr, value, 0, 200000, "dPrimarIr");
                RecountCurrentPower();
            }
        }

        public string dSecondarIn
        {
            get { return _dSecondarIn.ToString(CurrentFormat); }
            set 
            {
                AcceptValue(ref _dSecondarIn, value, 0.4, 5.5, "dSecondarIn");
                RecountCurrentPower();
            }
        }

        /// <summary>
        /// The limit depends on which side the device stores. With P2P the line-to-line value is
        /// capped at 2000000, so this one is capped at 2000000/√3 ≈ 1154700. Edits go through a
        /// copy, so re-entering the stored value triggers no recount, and a change sets dPrimarUrs
        /// to the new value × √3.
        /// </summary>
        public string dPrimarUrf
        {
            get { return _dPrimarUrf.ToString("#0"); }
            set 
            {
                try
                {
                    double dUrfNew = _dPrimarUrf;
                    if (VoltageType == InputVoltageType.P2N)
                    {
                        AcceptValue(ref dUrfNew, value, 0, 2000000.0, "dPrimarUrf");
                    }
                    else
                    {
                        AcceptValue(ref dUrfNew, value, 0, 2000000.0 / Math.Sqrt(3), "dPrimarUrf");
                    }

                    if (dUrfNew != _dPrimarUrf)
                    {
                        _dPrimarUrf = dUrfNew;
                        _dPrimarUrs = Math.Sqrt(3) * dUrfNew;
                        RaisePropertyChanged("dPrimarUrs");

                        RecountCurrentPower();
                    }
                }
                catch (FormatException) { RaisePropertyChanged("dPrimarUrf"); }
             }
        }

        /// <summary>
        /// Mirror of dPrimarUrf. With P2N the cap is 2000000 × √3 ≈ 3464102, and a change sets the
        /// line-to-neutral value to this one divided by √3.
        /// </summary>
        public string dPrimarUrs
        {
            get { return _dPrimarUrs.ToString("#0"); }
            set 
            {
                try
                {
                    double dUrsNew = _dPrimarUrs;
                    if (VoltageType == InputVoltageType.P2P)
                    {
                        AcceptValue(ref dUrsNew, value, 0, 2000000.0, "dPrimarUrs");
                    }
                    else
                    {
                        AcceptValue(ref dUrsNew, value, 0, 2000000.0 * Math.Sqrt(3), "dPrimarUrs");
                    }

                    if (dUrsNew != _dPrimarUrs)
                    {
                        _dPrimarUrs = dUrsNew;
                        _dPrimarUrf = dUrsNew / Math.Sqrt(3);
                        RaisePropertyChanged("dPrimarUrf");

                        RecountCurrentPower();
                    }
                }
                catch (FormatException) { RaisePropertyChanged("dPrimarUrs"); }
            }
        }

        /// <summary>
        /// Bound as bool? for a check box, so null and false both clear the flag. The recount runs
        /// with the new ratio setting, and the paired Set/Clr visibilities are refreshed.
        /// </summary>
        public bool? dIpred
        {
            get { return _dIpred; }
            set 
            { 
                _dIpred = value == true; 
                RecountCurrentPower(); 
                RaisePropertyChanged("IpredSet");
                RaisePropertyChanged("IpredClr");
            }
        }

        public bool? dUpred
        {
            get { return _dUpred; }
            set 
            { 
                _dUpred = value == true; 
                RecountCurrentPower(); 
                RaisePropertyChanged("UpredSet");
                RaisePropertyChanged("UpredClr");
            }
        }

        /// <summary>
        /// Only swaps S1 and S14; for any other type the flag is stored and the type is left
        /// unchanged. Save writes the flag to bit 2.
        /// </summary>
        public bool? S1P4
        {
            get { return _s1P4; }
            set 
            {
                _s1P4 = value == true;
                if (_s1P4 && ACMType == ACMDeviceType.S1)
                {
                    ACMType = ACMDeviceType.S14;
                }
                else if (!_s1P4 && ACMType == ACMDeviceType.S14)
                {
                    ACMType = ACMDeviceType.S1;
                }
                
                RecountCurrentPower(); 
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the element's layout space while it is not shown; the
        /// Clr property is the exact opposite.
        /// </summary>
        public Visibility UpredSet
        {
            get { return _dUpred ? Visibility.Visible : Visibility.Hidden; }
        }

        public Visibility UpredClr
        {
            get { return _dUpred ? Visibility.Hidden : Visibility.Visible; }
        }

        public Visibility IpredSet
        {
            get { return _dIpred ? Visibility.Visible : Visibility.Hidden; }
        }

        public Visibility IpredClr
        {
            get { return _dIpred ? Visibility.Hidden : Visibility.Visible; }
        }

        /// <summary>
        /// Evaluated on every read, so a parameter change shows only after a PropertyChanged for
        /// this name, as Reload raises.
        /// </summary>
        public Visibility ShowP2P
        {
            get { return Identificator.GetParameterBool("HideP2P") ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility ShowP2N
        {
            get { return Identificator.GetParameterBool("HideP2N") ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility ShowP2PL
        {
            get { return Identificator.GetParameterBool("HideP2PL") ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility ShowP2NL
        {
            get { return Identificator.GetParameterBool("HideP2NL") ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Accepts 0.4–5.5, the same range RecountPU enforces on derived currents.
        /// </summary>
        public string dCurrent
        {
            get { return _dCurrent.ToString(CurrentFormat); }
            set
            {
                AcceptValue(ref _dCurrent, value, 0.4, 5.5, "dCurrent");
                RecountCurrentPower();
            }
        }

        /// <summary>
        /// The power is not clamped. In power-input mode, RecountPU derives and clamps the current.
        /// With the current radio checked, RecountUI recomputes power from the current, replacing
        /// the typed value for every type except U and I.
        /// </summary>
        public string dPower
        {
            get { return _dPower.ToString(CurrentFormat); }
            set
            {
                try
                {
                    _dPower = Convert.ToDouble(value);
                    RecountCurrentPower();
                }
                catch (FormatException) { RaisePropertyChanged("dPower"); }
            }
        }

        /// <summary>
        /// With P2N this is the stored side and is limited to 40–550. With P2P the limits are 40/√3
        /// to 550/√3, about 23.09–317.54, so the derived line-to-line value stays within 40–550.
        /// </summary>
        public string dVoltageLN
        {
            get { return _dVoltageLN.ToString(VoltageFormat); }
            set
            {
                try
                {
                    double dUlnew = _dVoltageLN;
                    if (VoltageType == InputVoltageType.P2N)
                    {
                        AcceptValue(ref dUlnew, value, 40.0, 550.0, "dVoltageLN");
                    }
                    else
                    {
                        AcceptValue(ref dUlnew, value, (40.0 / Math.Sqrt(3)), (550.0 / Math.Sqrt(3)), "dVoltageLN");
                    }

                    if (dUlnew != _dVoltageLN)
                    {
                        _dVoltageLN = dUlnew;
                        _dVoltageLL = Math.Sqrt(3) * dUlnew;
                        RaisePropertyChanged("dVoltageLL");

                        RecountCurrentPower();
                    }
                }
                catch (FormatException) { RaisePropertyChanged("dVoltageLN"); }
            }
        }

        public string dVoltageLL
        {
            get { return _dVoltageLL.ToString(VoltageFormat); }
            set
            {
                try
                {
                    double dUllNew = Convert.ToDouble(value);
                    if (VoltageType == InputVoltageType.P2P)
                    {
                        AcceptValue(ref dUllNew, value, 40.0, 550.0, "dVoltageLL");
                    }
                    else
                    {
                        AcceptValue(ref dUllNew, value, (40.0 * Math.Sqrt(3)), (550.0 * Math.Sqrt(3)), "dVoltageLL");
                    }

                    if (dUllNew != _dVoltageLL)
                    {
                        _dVoltageLL = dUllNew;
                        _dVoltageLN = dUllNew / Math.Sqrt(3);
                        RaisePropertyChanged("dVoltageLN");

                        RecountCurrentPower();
                    }
                }
                catch (FormatException) { RaisePropertyChanged("dVoltageLL"); }
            }
        }

        /// <summary>
        /// Enter commits the box's text to its bound property at once, without waiting for the
        /// binding's normal update trigger.
        /// </summary>
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var bindingExpression = (sender as TextBox).GetBindingExpression(TextBox.TextProperty);
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();
            }
        }
    }
}
