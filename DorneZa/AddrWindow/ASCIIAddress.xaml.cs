/*
 * A modal dialog that edits the one-character address of an ASCII device. Edit must run before
 * Dialog, because it sets the device and fills the text box. OK writes the first character back
 * onto that same device object and sets the result flag. Cancel, or closing the window, leaves the
 * flag false, so Dialog returns false. Pressing Enter in the text box runs the OK handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace DorneZa.AddrWindow
{
    /// <summary>
    /// Interaction logic for ASCIIAddress.xaml
    /// </summary>
    public partial class ASCIIAddress : Window, ISettingWindow<Devices.IDevice>
    {
        private bool result;
        private Devices.DeviceASCII device;

        public ASCIIAddress()
        {
            InitializeComponent();
        }

        #region IWorkingWindow Members

        public void Edit(Devices.IDevice element)
        {
            device = element as Devices.DeviceASCII;
            txtAddress.Text = device.Address.ToString();
        }

        public void New()
        {
            throw new NotSupportedException();
        }

        public Devices.IDevice Value { get { return device; } }

        #endregion

        #region ISettingWindow Members

        public bool Result { get { return result; } }

        public bool Dialog()
        {
            ShowDialog();
            return Result;
        }

        #endregion

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only a single character is accepted. Empty or longer input throws
                // FormatException, which ExHandler reports, and the window stays open so the user
                // can correct it.
                if (txtAddress.Text.Length != 1)
                    throw new FormatException();

                device.Address = txtAddress.Text[0];
                result = true;
                Close();
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
            
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtAddress.SelectAll();
            txtAddress.Focus();
        }

        private void txtAddress_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key==Key.Return)
                bOK_Click(sender,null);
        }
    }
}
