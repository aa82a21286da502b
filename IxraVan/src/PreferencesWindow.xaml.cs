/*
 * Code-behind for the preferences dialog. It reads the Preferences instance from DataContext,
 * which must be set before any handler runs, and sends sound previews and custom-file picks to it.
 */
using Microsoft.Win32;
using System;
using System.Windows;

namespace IxraVan
{
    public partial class PreferencesWindow : Window
    {
        public PreferencesWindow()
        {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Null when DataContext is not a Preferences instance.
        /// </summary>
        private Preferences Preferences
        {
            get { return DataContext as Preferences; }
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            Preferences.playNotificationSound(true);
        }

        protected string lastSelectedFile;

        /// <summary>
        /// Setting CustomSoundName persists the file and notifies CustomSoundDisplayName, so the
        /// bound label updates.
        /// </summary>
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".wav";
            dlg.Filter = pc_notification.Properties.Resources.WindowsSoundFiles + " (*.wav)|*.wav|" + pc_notification.Properties.Resources.AllFiles + " (*.*)|*.*";
            if (lastSelectedFile == null)
            {
                dlg.InitialDirectory = @"C:\Windows\Media";
            }
            Nullable<bool> result = dlg.ShowDialog();
            if (result == true)
            {
                var fileName = dlg.FileName;
                lastSelectedFile = fileName;
                Preferences.CustomSoundName = lastSelectedFile;
            }
        }

        /// <summary>
        /// With no custom file it opens the picker. If the user cancels, the switch back to Default
        /// is queued on the dispatcher, so it runs after this selection handler returns.
        /// </summary>
        private void CustomSound_Selected(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(Preferences.CustomSoundName))
            {
                Browse_Click(null, null);

                if (String.IsNullOrEmpty(Preferences.CustomSoundName))
                {
                    // this need to be done sometime later...
                    this.Dispatcher.BeginInvoke((System.Action)(() =>
                    {
                        Preferences.SoundType = "Default";
                    }));
                }
            }
        }
    }
}
