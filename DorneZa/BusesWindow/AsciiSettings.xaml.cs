/*
 * A dialog for choosing the serial port and baud rate of an ASCII bus. The constructor fills the
 * port list with the system's port names, sorted by number, and fills the baud list with rates
 * halving downward. Edit or New sets the bus, and LoadBus then preselects its current values. When
 * the bus does not allow rate changes, LoadBus hides the baud controls. OK writes the selections
 * back onto the same bus object and makes Result true. Cancel leaves Result false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;

namespace DorneZa.BusesWindow
{
    /// <summary>
    /// Interaction logic for AsciiSettings.xaml
    /// </summary>
    public partial class AsciiSettings : Window, ISettingWindow<Buses.IBus>
    {
        private bool result;
        private Buses.ASCIIbus bus;

        /// <summary>
        /// Replaces the whole list with the given items, kept in the order they are enumerated.
        /// </summary>
        private void SetItems(ItemCollection collection, IEnumerable<object> data)
        {
            collection.Clear();
            foreach (object o in data)
                collection.Add(o);
        }
        
        public AsciiSettings()
        {
            InitializeComponent();
            string[] ports = SerialPort.GetPortNames();
            Array.Sort<string>(ports, new PortComparer());
            SetItems(lPortName.Items, ports);
            lBaud.Items.Clear();
            // This yields six rates: 19200, 9600, 4800, 2400, 1200 and 600. Halving 600 gives 300,
            // which ends the loop.
            for (int i = 19200; i >= 600; i /= 2)
                lBaud.Items.Add(i);
        }

        #region IWorkingWindow Members

        private void LoadBus()
        {
            // A port name that is not among the listed names leaves the port list with no
            // selection.
            lPortName.SelectedItem = bus.PortName;
            if (bus.isSettingable)
                 lBaud.SelectedItem = bus.BaudRate;
            else
            {
                lBaud.Visibility = Visibility.Collapsed;
                lblBaud.Visibility = Visibility.Collapsed;
            }
        }

        public void Edit(Buses.IBus element)
        {
            bus = element as Buses.ASCIIbus;
            LoadBus();
        }

        public void New()
        {
            bus = new Buses.ASCIIbus();
            LoadBus();
        }

        public Buses.IBus Value { get { return bus; } }

        #endregion

        #region ISettingWindow Members

        public bool Result { get { return result; } }

        public bool Dialog()
        {
            ShowDialog();
            return result;
        }

        #endregion

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            bus.PortName = (string)lPortName.SelectedItem;
            // Must match the check in LoadBus, because the baud list is hidden when this is false.
            // A rate that is not in the list leaves nothing selected and BaudRate as it was.
            if (bus.isSettingable && lBaud.SelectedItem != null)
                bus.BaudRate = (int)lBaud.SelectedItem;
            result = true;
            Close();
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void bFind_Click(object sender, RoutedEventArgs e)
        {
            // Opens the port finder modally. Its outcome is not read here, and the port list is
            // not rebuilt afterwards.
            SerialPortFind finder = new SerialPortFind();
            finder.ShowDialog();
        }
    }

    /// <summary>
    /// Orders port names by the integer after their first three characters, so "COM2" sorts before
    /// "COM10" (10 - 2 = 8 &gt; 0). A plain string comparison would put "COM10" first. If either
    /// name is three characters or shorter, or either suffix is not an integer, the names are
    /// compared with string.Compare instead.
    /// </summary>
    class PortComparer : IComparer<string>
    {
        #region IComparer<string> Members

        public int Compare(string x, string y)
        {
            int xi, yi;
            if (x.Length > 3 && y.Length > 3
                && int.TryParse(x.Substring(3), out xi)
                && int.TryParse(y.Substring(3), out yi))
                return xi - yi;
            else
                return string.Compare(x, y);
        }

        #endregion
    }
}
