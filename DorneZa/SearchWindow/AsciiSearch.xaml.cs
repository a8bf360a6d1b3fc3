/*
 * Searches for an ASCII device by probing a channel over several baud rates, with and without CRC,
 * on a worker thread, then reprograms the found device's communication settings. The constructor
 * refuses to build when the main window's protocol is not ASCII. Edit supplies the bus and device
 * from the program data. Yes starts FindDevice, which reaches the controls only through the
 * Dispatcher because they belong to the UI thread. SearchChannel reports a hit by throwing
 * NewDeviceFoundException, so results flow through catch blocks. Every path through FindDevice
 * ends by closing the window with Result true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;

using Buses;
using Devices;

namespace DorneZa.SearchWindow
{
    /// <summary>
    /// Interaction logic for AsciiSearch.xaml
    /// </summary>
    public partial class AsciiSearch : Window, ISettingWindow<IProgramData>
    {
        private Buses.ASCIIbus bus;

        byte[] setOldAddressCmd = new byte[] { 0x00, 0x06, 0x10, 0x26, 0x00, 0x01 };
        byte[] setNewAddressCmd = new byte[] { 0x00, 0x06, 0x10, 0x32, 0x00, 0x01 };
        byte[] deviceTestCmd = new byte[] { 0x01, 0x11 };
        byte[] resetDeviceCmd = new byte[] { 0x00, 0x68, 0x00, 0x01, 0xFF, 0x00 };

        private bool result;

        private Devices.DeviceASCII device;

        private IProgramData data;
        

        private class OldDeviceFoundException : ApplicationException
        {
            public OldDeviceFoundException() { }
        }

        /// <summary>
        /// Carries no data. The answer text that came with the hit is passed back through
        /// SearchChannel's ref parameter.
        /// </summary>
        private class NewDeviceFoundException : ApplicationException
        {
            public NewDeviceFoundException() { }
        }

        public AsciiSearch()
        {
            InitializeComponent();
            // Building the window throws when the main window is not using the ASCII protocol, so
            // the caller's handler sees UnsupportedFunctionException.
            if (MainWindow.LastInstance.Protocol != Protocols.ASCII)
                throw new UnsupportedFunctionException();
        }

        #region ISettingWindow Members

        public void Edit(IProgramData element)
        {
            bus = element.bus as Buses.ASCIIbus;
            device = element.device as Devices.DeviceASCII;
            data = element;
        }

        public void New()
        {
            throw new NotSupportedException();
        }

        public IProgramData Value { get { return data; } }

        #endregion

        #region IFormWindow Members

        public bool Result { get { return result; } }

        public bool Dialog()
        {
            ShowDialog();
            return result;

        }

        #endregion

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // The serial probing blocks, so it runs off the UI thread to keep the dialog
            // responsive.
            Thread th = new Thread(FindDevice);
            th.Name = "Find device";
            th.Start();
        }

        private void FindDevice()
        {
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    pgValue.Visibility = Visibility.Visible;
                    // The maximum is four because SearchChannel advances the bar once for each of
                    // its four rates that gets no answer.
                    pgValue.Maximum = 4;
                    pgValue.Value = 0;
                    IsEnabled = false;
                })
            );

            string ret = "";
            try
            {
                // If this returns normally, no rate answered, and SearchChannel has left the bus
                // open at 19200.
                SearchChannel(ref ret, 'A');
                MessageBox.Show(Properties.Resources.dev_notfound,
                    Properties.Resources.search, MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
            }
            catch (NewDeviceFoundException)
            {
                try
                {
                    // The throw left the bus open at the rate and CRC mode that answered, so
                    // bus.BaudRate is the rate that worked.
                    char address = ParseAddress(ret);
                    int baud = bus.BaudRate;
                    // The parsed address is set first, so SetComm reaches the device where it
                    // currently answers and moves it to address 'A' at the same rate.
                    device.Address = address;
                    device.SetComm('A', baud, true);

                    // The local copy now matches the device's new address, so it can be restored
                    // if the channel B search finds nothing.
                    address = 'A';

                    MessageBoxResult answer = MessageBox.Show(Properties.Resources.dev_a_found_a,
                        Properties.Resources.search, MessageBoxButton.YesNo,
                        MessageBoxImage.Question);

                    if (answer == MessageBoxResult.Yes)
                    {
                        try
                        {
                            SearchChannel(ref ret, 'B');
                            MessageBox.Show(Properties.Resources.dev_a_notfound_b,
                                Properties.Resources.search, MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                            // With no second device found, SearchChannel left the bus at 19200.
                            // The bus is reopened at the saved rate, addressed at 'A', to talk to
                            // the first device again.
                            bus.Close();
                            device.Address = address;
                            bus.BaudRate = baud;
                            bus.Open();
                        }
                        catch (NewDeviceFoundException)
                        {
                            bus.Open();
                            // The second device answered at the current bus rate and is moved to
                            // address 'B' at that rate.
                            device.Address = ParseAddress(ret);
                            device.SetComm('B', bus.BaudRate, true);
                            MessageBox.Show(Properties.Resources.dev_a_found_b,
                                Properties.Resources.search, MessageBoxButton.OK,
                                MessageBoxImage.Information);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExHandler.Handle(ex);
                    this.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            pgValue.Visibility = Visibility.Hidden;
                            IsEnabled = true;
                        })
                    );
                }
                
                
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);

                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        pgValue.Visibility = Visibility.Hidden;
                        IsEnabled = true;
                    })
                );

                

            }
            // Both catch paths fall through to here, so Result is true even when nothing was found
            // or an error was reported.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    pgValue.Visibility = Visibility.Hidden;
                    IsEnabled = true;
                    result = true;
                    Close();
                })
            );


        }

        /// <summary>
        /// Takes the character five places from the end of a 5-, 6- or 7-character answer; for
        /// example, a 6-character answer gives answer[1]. Any other length shows a message and
        /// falls back to 'A'.
        /// </summary>
        private char ParseAddress(string answer)
        {
            if (answer.Length == 5)
            {
                return answer[0];
            }
            else if (answer.Length == 6)
            {
                return answer[1];
            }
            else if (answer.Length == 7)
            {
                return answer[2];
            }
            else
            {
                MessageBox.Show(string.Format("Address hasn't been parsed from string \"{0}\"", answer));
                return 'A';
            }
        }

        private void SearchChannel(ref string ret, char channel)
        {

            bus.Close();
            // Tries 19200, 9600, 4800 and 2400, each first without CRC and then with it, so at
            // most eight probes.
            for (int i = 19200; i >= 2400; i /= 2)
            {
                bus.BaudRate = i;
                bus.Open();
                bus.IsCRC = false;
                if (TryFound(out ret, channel))
                {
                    // Throws while the bus is still open at rate i in the CRC mode that answered;
                    // FindDevice relies on that state to go on talking to the device.
                    throw new NewDeviceFoundException();
                }
                bus.IsCRC = true;
                if (TryFound(out ret, channel))
                {
                    throw new NewDeviceFoundException();
                }

                // The increment is posted asynchronously to the UI thread, so the worker does not
                // wait for it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    pgValue.Value += 1;
                }));

                bus.Close();
            }
            // After a search with no answer, the bus is reopened at 19200 with CRC still on from
            // the last probe.
            bus.BaudRate = 19200;
            bus.Open();
        }

        /// <summary>
        /// Sends "TA@" plus the channel, for example "TA@A", and counts any reply as found. Only
        /// ReadException means no answer. Other exceptions propagate to FindDevice's handlers.
        /// </summary>
        private bool TryFound(out string ret, char channel)
        {

            ret = "";
            try
            {
                bus.Write(string.Format("TA@{0}", channel));
                ret = bus.Read();
                return true;
            }
            catch (ReadException)
            {
                return false;
            }
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
