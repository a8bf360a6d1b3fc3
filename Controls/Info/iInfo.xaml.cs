/*
 * Shows a connected device's identity in a user control: name, bus, accepted linearizations,
 * calibration date and serial number. SetDevice and SetIdentificator must both be called before
 * Reload, because Reload reads from both stored references. Save has an empty body.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Devices;
using Buses;
using Controls.Properties;

namespace Controls.Info {
    /// <summary>
    /// Interaction logic for iInfo.xaml
    /// </summary>
    public partial class iInfo : UserControl , IDeviceControl {
        IDevice Device;
        DeviceIdentificator Identificator;

        public iInfo() {
            InitializeComponent();
        }

        public void SetDevice(IDevice device) {
            Device = device;
        }

        public void SetIdentificator(DeviceIdentificator identificator) {
            Identificator = identificator;
        }

        public void Reload() {
            lName.Content = Identificator.GetParameter("Name");
            lProtocol.Content = Device.Bus.ToString();
            StringBuilder str = new StringBuilder();
            bool addOR = false;
            // The first name is written plainly and each later name is preceded by a space, the
            // "or" resource text and a line break, so two entries A and B show as "A or" then "B"
            // on the next line.
            foreach (var val in Identificator.Linearizations) {
                if (addOR == true) {
                    str.Append(" ");
                    str.AppendLine(Properties.Resources.or_linear);
                }
                str.Append(val.Name);
                addOR = true;
            }
            // addOR stays false only when the identificator lists no linearizations, and then the
            // own-linearization resource text is shown instead.
            if (addOR != false) lLinear.Content = str.ToString();
            else lLinear.Content = Properties.Resources.own_linear;
            // Calibrace
            UInt16 calibration = Device.Read(45);
            // Both bytes are printed in hex unless the device reports Modbus, where the empty
            // format prints them in decimal; e.g. the word 0x0315 shows as 03/2015 in hex but
            // 03/2021 under Modbus.
            string format = "X";
            if (((IIdentification)Device).Protocol == Protocols.Modbus) format = "";
            // The high byte of register 45 is the month and the low byte is the two-digit year;
            // PadLeft keeps single digits two characters wide.
            byte month = (byte)(0x00FF & (calibration >> 8));
            byte year = (byte)(0x00FF & calibration);
            lCalib.Content = month.ToString(format).PadLeft(2, '0') + @"/20" + year.ToString(format).PadLeft(2, '0');
            // Register 52 supplies the upper 16 bits and register 53 the lower 16 bits of the
            // serial number.
            int serial = ((int)Device.Read(52) << 16) | (int)Device.Read(53);
            lSerial.Content = serial.ToString();
        }

        public void Save() {
            
        }

    }
}
