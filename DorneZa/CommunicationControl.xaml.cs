/*
 * Lets the user pick baud rate, parity and stop bits from fixed lists, with the first entry of
 * each as the default, and exposes the choice as typed properties.
 */
using System.IO.Ports;
using System.Windows.Controls;

namespace DorneZa
{
    /// <summary>
    /// Interaction logic for CommunicationControl.xaml
    /// </summary>
    public partial class CommunicationControl : UserControl
    {
        public CommunicationControl()
        {
            InitializeComponent();
            // Halving from 19200 while the value is at least 600 lists 19200, 9600, 4800, 2400,
            // 1200 and 600; the next value, 300, ends the loop.
            for (int i = 19200; i >= 600; i /= 2)
                cBaud.Items.Add(i);
            cParity.Items.Add(Parity.Even);
            cParity.Items.Add(Parity.Odd);
            cParity.Items.Add(Parity.None);
            cStopBits.Items.Add(StopBits.One);
            cStopBits.Items.Add(StopBits.Two);
            cBaud.SelectedIndex = 0;
            cParity.SelectedIndex = 0;
            cStopBits.SelectedIndex = 0;
        }

        /// <summary>
        /// A value that is not among the choices selects the first one, so the getters always
        /// return a valid value.
        /// </summary>
        private static void Select(ComboBox box, object value)
        {
            box.SelectedItem = value;
            if (box.SelectedIndex < 0)
                box.SelectedIndex = 0;
        }

        public int BaudRate
        {
            // The cast holds because every item is a boxed int and Select always leaves an item
            // selected.
            get { return (int)cBaud.SelectedItem; }
            set { Select(cBaud, value); }
        }

        public Parity Parity
        {
            get { return (Parity)cParity.SelectedItem; }
            set { Select(cParity, value); }
        }

        public StopBits StopBits
        {
            get { return (StopBits)cStopBits.SelectedItem; }
            set { Select(cStopBits, value); }
        }
    }
}
