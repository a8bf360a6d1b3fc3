/*
 * Shows the running version at once. A background thread then reads the published version and,
 * through the Dispatcher, shows it and enables the download button only when it is newer.
 * Downloading saves the installer in the temp folder under a fixed name, starts it and closes the
 * window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;

namespace DorneZa
{
    /// <summary>
    /// The window of the "update" start: shows the current and the newest version and downloads
    /// and starts the installer.
    /// </summary>
    public partial class UpdateFinder : Window
    {
        public UpdateFinder()
        {
            InitializeComponent();
            lblCurrent.Content = Properties.Resources.new_version + " " + UpdateChecker.CurrentVersion.ToString();
            // IsBackground lets the program exit while the request to the site is still pending.
            new Thread(FindVersion) { Name = "Update finder", IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs on its own thread, so the window is changed through the Dispatcher.
        /// </summary>
        private void FindVersion()
        {
            try
            {
                Version internet = UpdateChecker.GetInternetVersion();
                bool newer = internet > UpdateChecker.CurrentVersion;
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lblInternet.Content = newer
                            ? Properties.Resources.newversionexists + " " + internet.ToString()
                            : Properties.Resources.newer_version;
                        btnDownload.IsEnabled = newer;
                    }));
            }
            catch (Exception ex)
            {
                // The error is reported on the UI thread, and the download button is left as it
                // was.
                Dispatcher.BeginInvoke(new Action(() => ExHandler.Handle(ex)));
            }
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string file = Path.Combine(Path.GetTempPath(), UpdateChecker.Installer);
                using (WebClient client = new WebClient())
                {
                    // DownloadFile blocks the UI thread until the file is saved and replaces an
                    // earlier copy of the same name.
                    client.DownloadFile(UpdateChecker.Site + UpdateChecker.Installer, file);
                }
                // Close follows only a successful start; a failed download or start leaves the
                // window open and reports the error.
                Process.Start(file);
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
