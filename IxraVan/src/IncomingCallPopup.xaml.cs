/*
 * Incoming-call popup that reports two things to its owner through public delegate fields: a
 * left-button release on the window, and the window closing. Each is invoked only if assigned.
 * Destroy is just Close, so closes from code and closes by the user end the window the same way.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace IxraVan
{
    public partial class IncomingCallPopup : Window
    {
        public delegate void IncomingCallWindowClicked(object sender, EventArgs e);
        public delegate void IncomingCallWindowClosed(object sender, EventArgs e);

        public IncomingCallWindowClicked OnIncomingCallWindowClicked;
        public IncomingCallWindowClosed OnIncomingCallWindowClosed;

        public IncomingCallPopup()
        {
            InitializeComponent();
        }

        public void Destroy()
        {
            Close();
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnIncomingCallWindowClicked?.Invoke(this, EventArgs.Empty);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            OnIncomingCallWindowClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
