/*
 * A warning dialog about the main window's current bus and device, offering ways to restore the
 * connection. DialogResult true tells the caller to try again; false means cancel. ReloadInfo
 * shows the bus and device text. It shows the search and address buttons only when their editors
 * report the data as editable. A successful search or address edit sets DialogResult true, which
 * closes the window. A bus settings edit does so only if the bus was open beforehand. Otherwise
 * the info is reloaded to show any changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorneZa
{
    /// <summary>
    /// Interaction logic for DeviceNFwarning.xaml
    /// </summary>
    public partial class DeviceNFwarning : Window
    {
        private MainWindow mainWindow;

        public DeviceNFwarning(MainWindow mainWindow)
        {
            InitializeComponent();
            this.mainWindow = mainWindow;
            ReloadInfo();
        }

        private void ReloadInfo()
        {
            lblCom.Content = mainWindow.Bus.ToString() + ", " + mainWindow.Device.Specification;
            lblDescription.Content = mainWindow.Bus.Description;
            // The search editor works on a combined bus-and-device object, so visibility is
            // checked on that same combination.
            btnSearch.Visibility = MainWindow.BoolToVisibility(SearchWindow.SearchIdentificator.IsEditable(
                SearchWindow.SearchIdentificator.GenerateProgramData(mainWindow.Bus, mainWindow.Device)));
            btnAddress.Visibility = MainWindow.BoolToVisibility(AddrWindow.AddrIdentificator.IsEditable(mainWindow.Device));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnTry_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SearchWindow.SearchIdentificator found = new SearchWindow.SearchIdentificator();
                if (found.EditElement(SearchWindow.SearchIdentificator.GenerateProgramData(mainWindow.Bus, mainWindow.Device)))
                    DialogResult = true;

            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }

        private void btnSet_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The bus is closed so its port settings can be edited. It is reopened only if it
                // was open before, and only in that case does a successful edit end the dialog
                // with true. With a closed bus, a successful edit only refreshes the labels.
                bool op = mainWindow.Bus.isOpen;
                mainWindow.Bus.Close();
                bool result = new BusesWindow.BusIdentificator().EditElement(mainWindow.Bus);
                if (op)
                {
                    mainWindow.Bus.Open();
                    if (result)
                        DialogResult = true;
                }
                ReloadInfo();
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }

        private void btnAddress_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool result = new AddrWindow.AddrIdentificator().EditElement(mainWindow.Device);
                if (result)
                    DialogResult = true;
                // Refreshes the labels so they show any new address even when the dialog stays
                // open.
                ReloadInfo();
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }
    }
}
