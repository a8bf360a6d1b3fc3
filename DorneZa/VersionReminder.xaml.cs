using System;
using System.Windows;

namespace DorneZa
{
    /// <summary>
    /// Tells that a newer version is published and offers to install it.
    /// </summary>
    public partial class VersionReminder : Window
    {
        public VersionReminder(Version current, Version internet)
        {
            InitializeComponent();
            lblCurrent.Content = Properties.Resources.current_version + " " + current.ToString();
            lblInternet.Content = Properties.Resources.newversionexists + " " + internet.ToString();
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The update runs in an elevated copy of the program, as the Update menu item does.
                MainWindow.RunAsAdmin("update");
                Close();
            }
            catch (Exception ex)
            {
                ExHandler.Handle(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
