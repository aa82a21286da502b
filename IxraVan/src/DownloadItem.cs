/*
 * Tracks one download's file path and progress for the list view. DownloadID is set once in the
 * constructor, has a private setter and raises no notification, while FullPath and Percentage
 * notify on every assignment.
 */
using System.ComponentModel;

namespace IxraVan
{
    /// <summary>
    /// One download in the Downloads window, known by the id the browser gave it.
    /// </summary>
    public class DownloadItem : INotifyPropertyChanged
    {
        private string _fullPath;
        private int _percentage;

        public event PropertyChangedEventHandler PropertyChanged;

        public DownloadItem(int downloadID)
        {
            DownloadID = downloadID;
        }

        public void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public int DownloadID { get; private set; }

        public string FullPath
        {
            get { return _fullPath; }
            set { _fullPath = value; OnPropertyChanged("FullPath"); }
        }

        public int Percentage
        {
            get { return _percentage; }
            // Stored as given; nothing here clamps it to a 0 to 100 range.
            set { _percentage = value; OnPropertyChanged("Percentage"); }
        }
    }
}
