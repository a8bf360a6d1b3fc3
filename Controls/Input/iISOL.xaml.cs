/*
 * Edits an isolated input's settings held in register 42: a filter code plus bits for wiring or
 * compensation. Reload picks a filter implementation from the identificator's Filter parameter.
 * That filter supplies the combo box values, the bit mask in register 42, and the conversions
 * between raw bits and decimal values. Save reuses the same filter instance to encode the
 * selection, so Reload must run before Save.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Devices;

namespace Controls.Input
{
    /// <summary>
    /// Interaction logic for iISOL.xaml
    /// </summary>
    /// 
    public partial class iISOL : UserControl, IDeviceControl
    {
        IDevice device;
        DeviceIdentificator identificator;
        bool _isThermo;
        bool _is4W;
        /// <summary>
        /// Defaults to the ISOL variant, but Reload replaces it according to the identificator.
        /// </summary>
        private FilterAbstract filter = new FilterISOL();


        public iISOL()
        {
            InitializeComponent();
        }

        bool IsThermo
        {
            get { return _isThermo; }
            set
            {
                _isThermo = value;
                headCon.Visibility = value ?  Visibility.Collapsed : Visibility.Visible;
                headTcComp.Visibility = value ?  Visibility.Visible : Visibility.Collapsed;
            }
        }

        bool Is4W
        {
            get { return _is4W; }
            set
            {
                _is4W = value;
                con4W.Visibility = value ? Visibility.Visible: Visibility.Collapsed;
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
            string str_f;
            // A missing or unrecognised Filter value throws an ApplicationException before any
            // register is read.
            if ((str_f = identificator.GetParameter("Filter")) != null)
            {
                switch (str_f)
                {
                    case "Analog":
                        filter = new Filter();
                        break;
                    case "ISOL":
                        filter = new FilterISOL();
                        break;
                    default:
                        throw new ApplicationException("Unknown Filter parameter (accept Analog or ISOL)");
                };
            }
            else throw new ApplicationException("Unknown Filter parameter (accept Analog or ISOL)");


            cmbFilter.ItemsSource = filter.GetValues();


            IsThermo = identificator.GetParameterBool("Thermo");
            // Recomputed after the IsThermo setter so that HideCon can also hide the connection
            // header on non-thermo inputs.
            headCon.Visibility = (!IsThermo && !identificator.GetParameterBool("HideCon")) 
                ? Visibility.Visible 
                : Visibility.Collapsed;
            headCon.IsEnabled = !identificator.GetParameterBool("DisableCon");
            con2W.IsEnabled = !identificator.GetParameterBool("Disable2W");
            con3W.IsEnabled = !identificator.GetParameterBool("Disable3W");
            con4W.IsEnabled = !identificator.GetParameterBool("Disable4W");
            headTcComp.IsEnabled = !identificator.GetParameterBool("DisableTc");
            // Is4W is only updated for non-thermo inputs.
            if (!IsThermo)
            {
                Is4W = identificator.GetParameterBool("Is4W");
            }

            ushort ic_0 = device.Read(42);
            // Only the filter's own bits are passed to hex2filter, so wiring bits do not affect
            // the chosen filter value.
            cmbFilter.SelectedItem = filter.hex2filter((ushort)(ic_0 & filter.filterMask));
            if (IsThermo)
            {
                comN.IsChecked = (ic_0 & 2) != 0;
                comY.IsChecked = (ic_0 & 2) == 0;
            }
            else
            {
                // Bit 1 means 2-wire and bit 2 means 4-wire; with both clear the input is 3-wire.
                // For example, 0x0004 checks only con4W.
                con2W.IsChecked = (ic_0 & 2) != 0;
                con3W.IsChecked = (ic_0 & 6) == 0;
                con4W.IsChecked = (ic_0 & 4) != 0;
            }
        }

        /// <summary>
        /// A filter item must be selected, because the selection is unboxed as a decimal.
        /// </summary>
        public void Save()
        {
            ushort ic_0 = device.Read(42);
            // Keeps the high byte and bits 2-3; for non-thermo inputs bit 2 is cleared below and
            // re-set from con4W.
            ic_0 &= 0xff0c;
            // Clears any filter bits that survived the previous mask so the new code replaces the
            // old one instead of merging with it.
            ic_0 &= (ushort)~(filter.filterMask);
            ic_0 |= filter.filtr2hex((decimal)cmbFilter.SelectedItem);

            if (IsThermo)
            {
                if (comN.IsChecked == true)
                    ic_0 |= 2;
            }
            else
            {
                // With 2-wire and 4-wire both checked, the result carries 0x0006; a 3-wire choice
                // leaves bits 1 and 2 clear.
                ic_0 &= 0xfffb;
                if (con2W.IsChecked == true)
                    ic_0 |= 2;
                if (con4W.IsChecked == true)
                    ic_0 |= 4;
            }
            device.Write(42, ic_0);
        }
    }
}
