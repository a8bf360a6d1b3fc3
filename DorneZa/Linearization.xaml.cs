/*
 * Lets the user choose a linearization table for the device's identification class and writes it
 * to the device. The constructor lists every table of that class and marks the ones the
 * identificator reports. OK parses the chosen table and its a00 and a20 values on the UI thread. A
 * worker thread then sends the words with DataBlock, resets the device and reads two memory words
 * back to check them. Success sets DialogResult, and any failure is reported and re-enables the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using Buses;
using Devices;

namespace DorneZa
{
    /// <summary>
    /// Interaction logic for Linearization.xaml
    /// </summary>
    public partial class Linearization : Window
    {
        private const ushort TableSize = 35;

        private IDevice device;

        /// <summary>
        /// Lists the tables of the device's classes; the one the device holds now is shown in bold
        /// and selected.
        /// </summary>
        public Linearization(IDevice device, DeviceIdentificator ident)
        {
            InitializeComponent();
            this.device = device;
            // A null list marks nothing, and tables are matched by Name only.
            List<LinIdentificator> present = ident.Linearizations ?? new List<LinIdentificator>();
            foreach (LinIdentificator lin in LinIdentificator.GetAllIdentificator(ident.IdentificationClass))
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = (lin.Description == "") ? lin.Name : lin.Name + " - " + lin.Description;
                item.Tag = lin;
                if (present.Any(x => x.Name == lin.Name))
                {
                    item.FontWeight = FontWeights.Bold;
                    item.IsSelected = true;
                }
                lLinear.Items.Add(item);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ListBoxItem item = lLinear.SelectedItem as ListBoxItem;
                if (item == null)
                    return;
                LinIdentificator lin = (LinIdentificator)item.Tag;
                // The text of the Linear element is the table: 35 hex words; words 0 and 32 are
                // the a00 and a20 that identification reads back.
                List<ushort> words = lin.elem.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => Convert.ToUInt16(x, 16)).ToList();
                // A table of, say, 34 words throws FormatException before the device is touched,
                // and ExHandler reports it.
                if (words.Count != TableSize)
                    throw new FormatException();
                ushort a00 = Convert.ToUInt16(lin.elem.Attribute("a00").Value, 16);
                ushort a20 = Convert.ToUInt16(lin.elem.Attribute("a20").Value, 16);

                // A disabled window cannot start a second writing thread while this one runs; only
                // the failure path enables it again.
                IsEnabled = false;
                pgStatus.Visibility = Visibility.Visible;
                new Thread(() => WriteTable(words, a00, a20)) { Name = "Linearization thread" }.Start();
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }

        /// <summary>
        /// Runs on its own thread, so every change to the window goes through the Dispatcher.
        /// </summary>
        private void WriteTable(List<ushort> words, ushort a00, ushort a20)
        {
            try
            {
                ShowStatus(Properties.Resources.lin_write);
                // The handler is attached only around DataBlock and removed in finally, so
                // progress stops reaching the window even when the block write throws.
                device.DataBlockEvent += device_DataBlockEvent;
                try
                {
                    device.DataBlock(0, TableSize, words);
                }
                finally
                {
                    device.DataBlockEvent -= device_DataBlockEvent;
                }

                ShowStatus(Properties.Resources.lin_reset);
                device.Reset();

                ShowStatus(Properties.Resources.lin_testing);
                // A mismatch in either word throws WriteException, which takes the same failure
                // path as any other error below.
                if (device.MemoryRead(0) != a00 || device.MemoryRead(32) != a20)
                    throw new WriteException("The table read back differs from the one written");

                // Setting DialogResult closes the window and returns true from ShowDialog; WPF
                // allows it only for a window opened with ShowDialog.
                Dispatcher.BeginInvoke(new Action(() => { DialogResult = true; }));
            }
            catch (Exception ex)
            {
                // The handler is called on the worker thread itself; only the window changes go
                // through the Dispatcher.
                ExHandler.Handle(ex);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    pgStatus.Visibility = Visibility.Hidden;
                    lblStatus.Content = "";
                    IsEnabled = true;
                }));
            }
        }

        private void ShowStatus(string status)
        {
            Dispatcher.BeginInvoke(new Action(() => { lblStatus.Content = status; }));
        }

        /// <summary>
        /// Called by the device on the worker thread while DataBlock runs, so the label and
        /// progress bar are updated through the Dispatcher.
        /// </summary>
        private void device_DataBlockEvent(int position, int max)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                lblStatus.Content = string.Format("{0} {1}/{2}", Properties.Resources.lin_datablock, position, max);
                pgStatus.Maximum = max;
                pgStatus.Value = position;
            }));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
