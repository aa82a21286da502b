/*
 * Window whose code only loads its markup; it has no handlers.
 */
using System.Windows;

namespace IxraVan
{
    public partial class WaitingForConnectionWindow : Window
    {
        public WaitingForConnectionWindow()
        {
            InitializeComponent();
        }
    }
}
