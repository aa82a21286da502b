/*
 * Dialog code-behind that loads its markup and closes the window when its button is clicked.
 */
using System.Windows;

namespace IxraVan
{
    public partial class AdvancedPreferencesWindow : Window
    {
        public AdvancedPreferencesWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
