/*
 * Edits a Modbus device's address and serial settings. Edit copies the device's address, as hex,
 * and the baud rate, stop bits and parity from GetComm into the window, and Dialog shows it
 * modally and returns whether OK completed. On OK the user answers a Yes/No/Cancel question. The
 * answer, the parsed address and the chosen line settings then go to SetComm inside MainWindow's
 * loading wait, and that step sets the result and closes the window. New is not supported.
 */
using System;
using System.IO.Ports;
using System.Windows;

namespace DorneZa.CommWindow
{
    /// <summary>
    /// Interaction logic for ModbusCom.xaml
    /// </summary>
    public partial class ModbusCom : Window, ISettingWindow<Devices.IDevice>
    {
        private bool result;
        private Devices.DeviceModbus device;

        public ModbusCom()
        {
            InitializeComponent();
            txtAddress.Focus();
        }

        #region ISettingWindow Members

        public void Edit(Devices.IDevice element)
        {
            try
            {
                // Any other device type gives null here, so the next line throws and ExHandler
                // reports it, leaving the fields unfilled.
                device = element as Devices.DeviceModbus;
                // The address is shown and parsed as hexadecimal, as in ModbusAddress.
                txtAddress.Text = device.Address.ToString("X");
                int baudRate;
                StopBits stop;
                Parity parity;
                device.GetComm(out baudRate, out stop, out parity);
                tComm.BaudRate = baudRate;
                tComm.StopBits = stop;
                tComm.Parity = parity;
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }

        public void New()
        {
            throw new NotSupportedException();
        }

        public Devices.IDevice Value { get { return device; } }

        /// <summary>
        /// Stays false unless the SetComm action finishes, so leaving by Cancel or the title bar
        /// makes Dialog return false.
        /// </summary>
        public bool Result { get { return result; } }

        public bool Dialog()
        {
            ShowDialog();
            return Result;
        }

        #endregion

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageBoxResult msg = MessageBox.Show(Properties.Resources.bus_as_dev, Properties.Resources.comm, MessageBoxButton.YesNoCancel,
                                                       MessageBoxImage.Question);
                if (msg == MessageBoxResult.Cancel)
                    return;

                // Parsed before the wait starts, so text that is not hex, or a value above FF such
                // as "100", throws into ExHandler without touching the device.
                byte address = Convert.ToByte(txtAddress.Text, 16);
                MainWindow.LastInstance.DoWithLoading(Properties.Resources.savedata, () =>
                    {
                        // Yes passes true and No passes false; Cancel has already returned above.
                        device.SetComm(address, tComm.BaudRate, tComm.StopBits, tComm.Parity, msg == MessageBoxResult.Yes);
                        result = true;
                        Close();
                    });
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }

        private void btnFactory_Click(object sender, RoutedEventArgs e)
        {
            // Only fills in the factory settings. Nothing is written to the device until OK.
            txtAddress.Text = "1";
            tComm.BaudRate = 19200;
            tComm.Parity = Parity.Even;
            tComm.StopBits = StopBits.One;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtAddress.SelectAll();
            txtAddress.Focus();
        }
    }
}
