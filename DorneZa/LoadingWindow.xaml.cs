using System;
using System.Windows;

namespace DorneZa
{
    /// <summary>
    /// The wait window of MainWindow.DoWithLoading. It runs on its own thread, so it touches no
    /// property of its owner; it only listens to the owner's ClosePercent event.
    /// </summary>
    public partial class LoadingWindow : Window
    {
        private readonly MainWindow owner;

        public LoadingWindow(MainWindow owner, string message)
        {
            // Subscribed first: DoWithLoading waits for a subscriber before it raises the event.
            this.owner = owner;
            owner.ClosePercent += Owner_ClosePercent;
            InitializeComponent();
            lblMessage.Content = message;
        }

        /// <summary>
        /// Raised on the owner's thread, so the window is closed through its own Dispatcher.
        /// </summary>
        private void Owner_ClosePercent(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(Close));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            owner.ClosePercent -= Owner_ClosePercent;
        }
    }
}
