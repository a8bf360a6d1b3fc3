using System;
using System.Net;
using System.Reflection;
using System.Threading;

namespace DorneZa
{
    /// <summary>
    /// Compares the program's version with the newest one published on the vendor's site.
    /// </summary>
    static class UpdateChecker
    {
        /// <summary>
        /// The vendor's site, the address MainWindow.xaml links.
        /// </summary>
        public const string Site = "https://vendor.example/";
        /// <summary>
        /// A text file on the site holding only the newest version number, e.g. "2.1.0.0".
        /// </summary>
        private const string VersionFile = "version.txt";
        public const string Installer = "setup.exe";

        public static Version CurrentVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        /// <summary>
        /// Throws WebException when the site cannot be read and FormatException when the text is
        /// not a version number.
        /// </summary>
        public static Version GetInternetVersion()
        {
            using (WebClient client = new WebClient())
            {
                return new Version(client.DownloadString(Site + VersionFile).Trim());
            }
        }

        /// <summary>
        /// Runs on a background thread and calls back, on that thread, only when the site has a
        /// newer version. Any failure ends the check quietly.
        /// </summary>
        public static void CheckVersion(NewVersionFoundDelegate found)
        {
            Thread thr = new Thread(() =>
                {
                    try
                    {
                        Version internet = GetInternetVersion();
                        if (internet > CurrentVersion)
                            found(CurrentVersion, internet);
                    }
                    catch (Exception)
                    {
                    }
                });
            thr.IsBackground = true;
            thr.Name = "Update check";
            thr.Start();
        }
    }
}
