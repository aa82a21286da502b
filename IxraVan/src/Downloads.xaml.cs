/*
 * Window that lists downloads: a caller assigns an ObservableCollection of DownloadItem as the
 * list's source. A double-click while an item is selected hands that item to whoever set
 * OnDownloadEvent.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace IxraVan
{
    public partial class Downloads : Window
    {
        /// <summary>
        /// Raised when an item is opened; the sender is the DownloadItem.
        /// </summary>
        public delegate void DownloadEvent(object sender, EventArgs e);

        public DownloadEvent OnDownloadEvent;

        public Downloads()
        {
            InitializeComponent();
        }

        public ObservableCollection<DownloadItem> DownloadItems
        {
            // Yields null if no source was set or the source is another collection type, because
            // as returns null on a mismatch.
            get { return downloadList.ItemsSource as ObservableCollection<DownloadItem>; }
            set { downloadList.ItemsSource = value; }
        }

        private void DownloadList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = downloadList.SelectedItem as DownloadItem;
            if (item != null)
            {
                OnDownloadEvent?.Invoke(item, EventArgs.Empty);
            }
        }
    }
}
