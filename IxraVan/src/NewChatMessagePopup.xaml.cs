/*
 * Chat-message popup that tells its owner about a click (a left-button release) and about being
 * closed, through two public delegate fields, and skips either one left null. The window itself is
 * the sender and the event args are empty. Destroy simply calls Close.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace IxraVan
{
    public partial class NewChatMessagePopup : Window
    {
        public delegate void NotificationWindowClicked(object sender, EventArgs e);
        public delegate void NotificationWindowClosed(object sender, EventArgs e);

        public NotificationWindowClicked OnNotificationWindowClicked;
        public NotificationWindowClosed OnNotificationWindowClosed;

        public NewChatMessagePopup()
        {
            InitializeComponent();
        }

        public void Destroy()
        {
            Close();
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnNotificationWindowClicked?.Invoke(this, EventArgs.Empty);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            OnNotificationWindowClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
