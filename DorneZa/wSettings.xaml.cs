/*
 * Edits the single CheckUpdates user setting: the check box starts from the saved value, OK stores
 * it and saves the settings, and Cancel closes without saving.
 */
using System.Windows;

namespace DorneZa
{
    /// <summary>
    /// Interaction logic for wSettings.xaml
    /// </summary>
    public partial class wSettings : Window
    {
        public wSettings()
        {
            InitializeComponent();
            chkUpdates.Content = Properties.Resources.check_updates;
            chkUpdates.IsChecked = Properties.Settings.Default.CheckUpdates;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so the comparison turns an undetermined state into
            // false.
            Properties.Settings.Default.CheckUpdates = chkUpdates.IsChecked == true;
            Properties.Settings.Default.Save();
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
