using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorneZa
{
    /// <summary>
    /// Interaction logic for Language.xaml
    /// </summary>
    public partial class Language : Window
    {
        public Language()
        {
            InitializeComponent();

            // The setting is 1-based and the list is 0-based: setting 1 selects English and 2
            // selects Czech, as App.IdentifyLanguage reads them. A setting of 0 gives -1, which
            // means no selection.
            int index = Properties.Settings.Default.Language - 1;
            lLanguage.SelectedIndex = index;
        }

        private void lLanguage_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TrySelect();
        }

        private void TrySelect()
        {
            // With nothing selected, the window stays open.
            if (lLanguage.SelectedIndex < 0)
                return;

            int index = lLanguage.SelectedIndex + 1;
            // Only the two listed languages are stored. The window closes either way.
            if (index >= 1 && index <= 2)
            {
                Properties.Settings.Default.Language = index;
                Properties.Settings.Default.Save();
            }

            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            TrySelect();
        }
    }
}
