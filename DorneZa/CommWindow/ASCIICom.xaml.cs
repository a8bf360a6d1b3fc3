/*
 * A dialog that changes the address and baud rate stored in an ASCII device itself, through
 * device.SetComm. Edit shows the device's current address and the rate returned by GetBaudRate. OK
 * first asks a yes/no/cancel question, then checks the address. It then runs SetComm inside the
 * main window's loading wrapper, passing whether the answer was Yes. The factory button only fills
 * in "A" and 19200; nothing is sent until OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DorneZa.Properties;

namespace DorneZa.CommWindow
{
    /// <summary>
    /// Interaction logic for ASCIICom.xaml
    /// </summary>
    public partial class ASCIICom : Window, ISettingWindow<Devices.IDevice>
    {
        private bool result;
        private Devices.DeviceASCII device;

        public ASCIICom()
        {
            InitializeComponent();
            lBaud.Items.Clear();
            // Offers the same six rates as the bus settings dialog, from 19200 down to 600.
            for (int i = 19200; i >= 600; i /= 2)
                lBaud.Items.Add(i);
            txtAddress.Focus();
        }

        #region ISettingWindow Members

        public void Edit(Devices.IDevice element)
        {
            // Any exception from the cast or from reading the rate goes to ExHandler, and the
            // window still opens with whatever fields were already filled.
            try
            {
                device = element as Devices.DeviceASCII;
                txtAddress.Text = device.Address.ToString();
                lBaud.SelectedItem = device.GetBaudRate();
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

        #endregion

        #region IFormWindow Members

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
                // Cancel returns and leaves the dialog open. Yes and No both continue, and the
                // answer is passed on as the last SetComm argument.
                if (msg == MessageBoxResult.Cancel)
                {
                    return;
                }
                else
                {
                    if (txtAddress.Text.Length != 1)
                        throw new FormatException();

                    // The result flag is set and the window closes only after SetComm returns
                    // inside this action.
                    MainWindow.LastInstance.DoWithLoading(Properties.Resources.savedata, () =>
                        {
                            // If no baud rate is selected, unboxing the null selection to int
                            // throws NullReferenceException.
                            device.SetComm(txtAddress.Text[0], (int)lBaud.SelectedItem, msg == MessageBoxResult.Yes);
                            result = true;
                            Close();
                        });
                }
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }

        private void btnFactory_Click(object sender, RoutedEventArgs e)
        {
            txtAddress.Text = "A";
            // A boxed 19200 selects the matching list item, because boxed ints compare by value.
            lBaud.SelectedItem = 19200;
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
