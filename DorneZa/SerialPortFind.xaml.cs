/*
 * Shows the serial ports the system reports, sorted with BusesWindow.PortComparer, and a label
 * with their count, or a not-found message when there are none; no port is opened.
 */
using System;
using System.IO.Ports;
using System.Windows;

namespace DorneZa
{
    /// <summary>
    /// Interaction logic for SerialPortFind.xaml
    /// </summary>
    public partial class SerialPortFind : Window
    {
        public SerialPortFind()
        {
            InitializeComponent();
            string[] ports = SerialPort.GetPortNames();
            Array.Sort(ports, new BusesWindow.PortComparer());
            foreach (string port in ports)
                lPorts.Items.Add(port);
            lblResult.Content = ports.Length > 0
                ? string.Format(Properties.Resources.findser_yes, ports.Length)
                : Properties.Resources.findser_not;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
