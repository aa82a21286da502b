/*
 * Holds the sender, message text, icon path, tag, asset URL and video-call flag that a chat or
 * call popup binds to. A setter stores its value before raising the event, so a handler that reads
 * the property sees the new value. Setters do not compare with the old value, so assigning an
 * equal value still sends a notification.
 */
using System.ComponentModel;

namespace IxraVan
{
    /// <summary>
    /// What a chat or call popup shows. Every setter raises PropertyChanged, like Preferences.
    /// </summary>
    public class ChatNotifyViewModel : INotifyPropertyChanged
    {
        private string _from;
        private string _message;
        private string _iconPath;
        private string _tag;
        private string _assetURL;
        private bool _isVideoCall;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // instance, even if a handler unsubscribes on another thread between them.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public string From
        {
            get { return _from; }
            set { _from = value; OnPropertyChanged("From"); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("Message"); }
        }

        public string IconPath
        {
            get { return _iconPath; }
            set { _iconPath = value; OnPropertyChanged("IconPath"); }
        }

        public string Tag
        {
            get { return _tag; }
            set { _tag = value; OnPropertyChanged("Tag"); }
        }

        public string AssetURL
        {
            get { return _assetURL; }
            set { _assetURL = value; OnPropertyChanged("AssetURL"); }
        }

        public bool IsVideoCall
        {
            get { return _isVideoCall; }
            set { _isVideoCall = value; OnPropertyChanged("IsVideoCall"); }
        }
    }
}
