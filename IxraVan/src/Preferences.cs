/*
 * Keeps the user's per-user settings for the app in one HKEY_CURRENT_USER registry key. The
 * constructor loads every value once, and each property setter writes its value back straight
 * away, so the fields and the registry stay in step with no separate save step. Some setters do
 * more: auto-start creates or deletes a Startup-folder shortcut, developer mode broadcasts a
 * registered window message, and the sound settings drop the cached SoundPlayer so the next play
 * rebuilds it. handleExternalRequest maps command dictionaries that use the external key names
 * onto these properties and onto the sound and folder pickers. GetInitialURL and GetAppcastURL
 * build server addresses from the stored environments and region, and playNotificationSound
 * chooses a sound from PlaySounds and SoundType.
 */
using IWshRuntimeLibrary;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;

namespace IxraVan
{
    /// <summary>
    /// Stored in the registry as its integer value, so Unknown is 0, Allowed is 1 and Forbidden is
    /// 2. Externally it is reported as a bool, so Unknown and Forbidden both read as false.
    /// </summary>
    public enum GeolocationPermission
    {
        Unknown,
        Allowed,
        Forbidden
    }

    public enum ShareableWindowType
    {
        Screen,
        Window
    }

    /// <summary>
    /// Persisted as the member's integer position, from Production as 0 to LocalStaging as 6, so
    /// reordering these members changes what the stored registry values mean.
    /// </summary>
    public enum ZenreFenEnvironment
    {
        [Description("Production")]
        Production,
        [Description("Dev")]
        Dev,
        [Description("Test")]
        Test,
        [Description("Staging")]
        Staging,
        [Description("DevBeta")]
        DevBeta,
        [Description("LocalDev")]
        LocalDev,
        [Description("LocalStaging")]
        LocalStaging
    }

    /// <summary>
    /// Raises PropertyChanged only for FlashTaskBar, SoundType with IsCustomSound, PlaySounds and
    /// CustomSoundDisplayName. The other setters persist their value without notifying, so a bound
    /// control does not refresh for them.
    /// </summary>
    public class Preferences : INotifyPropertyChanged
    {
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that holds every value read or written here. The registry
        /// helpers prefix it with the hive name to form the full path that Registry.GetValue and
        /// SetValue take.
        /// </summary>
        private static readonly string REGISTRY_KEY = "Software\\Interactive Intelligence\\Zenrefen\\Directory";
        /// <summary>
        /// The KEY_ names are registry value names under REGISTRY_KEY.
        /// </summary>
        private static readonly string KEY_PLAYSOUNDS = "PlaySounds";
        private static readonly string KEY_SHOWNOTIFICATIONS = "ShowNotifications";
        private static readonly string KEY_AUTOSTART = "AutoStartOnLogin";
        private static readonly string APPLICATION_NAME = "ZenreFen";
        private static readonly string KEY_IS_CUSTOM_SOUND = "IsCustomSound";
        private static readonly string KEY_CUSTOM_SOUND_NAME = "CustomSoundName";
        private static readonly string KEY_SOUND_TYPE = "SoundType";
        private static readonly string KEY_FLASH_TASK_BAR = "FlashTaskBar";
        private static readonly string KEY_HAS_SHOWN_HIDDEN_MESSAGE = "HiddenMsgShown";
        private static readonly string KEY_REGION = "Region";
        private static readonly string KEY_REGION_URL = "RegionURL";
        private static readonly string KEY_DEVELOPERMODE = "DeveloperMode";
        private static readonly string KEY_DISABLEUPDATES = "DisableUpdates";
        private static readonly string KEY_GEOLOCATION_PERMISSION = "GeolocationPermission";
        private static readonly string KEY_USE_WINHTTP_PROXY = "UseWinHTTPProxy";
        private static readonly string KEY_DOWNLOAD_DIRECTORY = "DownloadDirectory";
        /// <summary>
        /// The EXTERNAL_ names are the keys used in command dictionaries by handleExternalRequest,
        /// and they differ from the registry names.
        /// </summary>
        private static readonly string EXTERNAL_CHAT_NOTIFICATION_PLAY_SOUNDS = "notification_playSound";
        private static readonly string EXTERNAL_NOTIFICATION_SOUND_NAME = "notification_soundName";
        private static readonly string EXTERNAL_FLASH_TASKBAR = "notification_flashTaskbar";
        private static readonly string EXTERNAL_SHOW_TOAST = "notification_showToast";
        private static readonly string EXTERNAL_CHECK_FOR_UPDATES = "notification_checkForUpdates";
        private static readonly string EXTERNAL_CUSTOM_SOUND_NAME = "notification_customSoundName";
        private static readonly string EXTERNAL_AUTO_START_ON_LOGIN = "notification_autoStartOnLogin";
        private static readonly string EXTERNAL_GEOLOCATION_PERMISSION = "permission_geolocation";
        private static readonly string EXTERNAL_DOWNLOAD_DIRECTORY = "download_directory";
        /// <summary>
        /// The runtime and update environments are stored separately: the first picks the server
        /// that GetInitialURL targets, the second the host used by GetAppcastURL.
        /// </summary>
        private static readonly string KEY_RUNTIME_ENVIRONMENT = "RuntimeEnvironment";
        private static readonly string KEY_UPDATE_ENVIRONMENT = "UpdateEnvironment";

        private bool _playSounds;
        private bool _showNotifications;

        private bool _autoStartOnLogin;
        private bool _isCustomSound;
        private string _customSoundName;
        private string _soundType;
        private bool _developerMode;
        private bool _flashTaskBar;
        private bool _hasShowHiddenMessage;
        private string _region;
        private string _regionURL;
        private bool _disableUpdates;
        private GeolocationPermission _geolocationPermission;
        private bool _useWinHTTPProxy;
        private string _downloadDirectory;
        private ZenreFenEnvironment _runtimeEnvironment;
        private ZenreFenEnvironment _updateEnvironment;
        /// <summary>
        /// Cached player for notification sounds. The SoundType and CustomSoundName setters set it
        /// to null so that makeSoundPlayer rebuilds it with the current choice. The incoming-call
        /// player below is built once and then kept.
        /// </summary>
        private SoundPlayer _soundPlayer;
        private SoundPlayer _incomingCallSoundPlayer;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed between
        /// the check and the call cannot leave a null delegate to invoke.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Booleans are stored as 1 or 0, and only exactly 1 counts as true, so a stored 2 reads as
        /// false. Sounds, notifications, taskbar flashing and the WinHTTP proxy default to on;
        /// developer mode, disabled updates, auto-start and custom sound default to off.
        /// </summary>
        public Preferences()
        {
            int playSounds = getRegistryInt(KEY_PLAYSOUNDS, 1);
            _playSounds = playSounds == 1;

            int showNotifications = getRegistryInt(KEY_SHOWNOTIFICATIONS, 1);
            _showNotifications = showNotifications == 1;

            int developerMode = getRegistryInt(KEY_DEVELOPERMODE, 0);
            _developerMode = developerMode == 1;
            int disableUpdates = getRegistryInt(KEY_DISABLEUPDATES, 0);
            _disableUpdates = disableUpdates == 1;

            int autoStart = getRegistryInt(KEY_AUTOSTART, 0);
            _autoStartOnLogin = autoStart == 1;

            int isCustomSound = getRegistryInt(KEY_IS_CUSTOM_SOUND, 0);
            _isCustomSound = isCustomSound == 1;

            string customSoundName = getRegistryString(KEY_CUSTOM_SOUND_NAME, "");
            _customSoundName = customSoundName;

            // The default "Default" makes IsDefaultSound true, so with no stored value the bundled
            // chat sound plays.
            string soundType = getRegistryString(KEY_SOUND_TYPE, "Default");
            _soundType = soundType;

            int flashTaskBar = getRegistryInt(KEY_FLASH_TASK_BAR, 1);
            _flashTaskBar = flashTaskBar == 1;

            int hasShownHiddenMessage = getRegistryInt(KEY_HAS_SHOWN_HIDDEN_MESSAGE, 0);
            _hasShowHiddenMessage = hasShownHiddenMessage == 1;

            // Region alone defaults to null rather than an empty string. GetInitialURL treats null
            // and empty the same way.
            string region = getRegistryString(KEY_REGION, null);
            _region = region;

            string regionURL = getRegistryString(KEY_REGION_URL, "");
            _regionURL = regionURL;

            string downloadDirectory = getRegistryString(KEY_DOWNLOAD_DIRECTORY, "");
            _downloadDirectory = downloadDirectory;

            ZenreFenEnvironment defaultRuntime = ZenreFenEnvironment.Production;
            ZenreFenEnvironment defaultUpdate = ZenreFenEnvironment.Production;
            // The stored integer is cast without a range check, so a value such as 9 becomes an
            // unnamed enum value, which getHostForEnvironment maps to prodhost.
            _runtimeEnvironment = (ZenreFenEnvironment)getRegistryInt(KEY_RUNTIME_ENVIRONMENT, (int)defaultRuntime);
            _updateEnvironment = (ZenreFenEnvironment)getRegistryInt(KEY_UPDATE_ENVIRONMENT, (int)defaultUpdate);

            int geolocationPermission = getRegistryInt(KEY_GEOLOCATION_PERMISSION, (int)GeolocationPermission.Unknown);
            _geolocationPermission = (GeolocationPermission)geolocationPermission;

            int useWin = getRegistryInt(KEY_USE_WINHTTP_PROXY, 1);
            _useWinHTTPProxy = useWin == 1;
        }

        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string in every process of the
        /// session, so any window that registered this name recognises the message.
        /// SendNotifyMessage to HWND_BROADCAST reaches all top-level windows and does not wait for
        /// windows on other threads.
        /// </summary>
        private static void sendBroadcastMessage(string msgName, int wParam = 0, int lParam = 0)
        {
            uint notifyId = Win32.RegisterWindowMessage(msgName);
            Win32.SendNotifyMessage(Win32.HWND_BROADCAST, notifyId, new IntPtr(wParam), new IntPtr(lParam));
        }

        #region Public Methods

        /// <summary>
        /// Persists the flag and syncs the Startup shortcut on every set, even when the value is
        /// unchanged, so setting true again re-saves the shortcut. No change notification is
        /// raised.
        /// </summary>
        public bool AutoStartOnLogin
        {
            get { return _autoStartOnLogin; }
            set
            {
                _autoStartOnLogin = value;
                setRegistryInt(KEY_AUTOSTART, _autoStartOnLogin ? 1 : 0);

                if (_autoStartOnLogin)
                {
                    CreateStartupFolderShortcut();
                }
                else
                {
                    DeleteStartupFolderShortcuts();
                }
            }
        }

        public bool FlashTaskBar
        {
            get { return _flashTaskBar; }
            set
            {
                _flashTaskBar = value;
                setRegistryInt(KEY_FLASH_TASK_BAR, _flashTaskBar ? 1 : 0);

                OnPropertyChanged("FlashTaskBar");
            }
        }

        /// <summary>
        /// IsCustomSound is notified as well because it is derived from _soundType. Clearing the
        /// player means that switching from Custom to Default makes the next play load the bundled
        /// sound rather than reuse the cached custom file.
        /// </summary>
        public string SoundType
        {
            get { return _soundType; }
            set
            {
                _soundType = value;
                setRegistryString(KEY_SOUND_TYPE, _soundType);
                OnPropertyChanged("SoundType");
                OnPropertyChanged("IsCustomSound");

                _soundPlayer = null;
            }
        }

        /// <summary>
        /// Example: "C:\Windows\Media\ding.wav" gives "ding.wav". A null or empty name gives the
        /// localized NoSoundSelected text.
        /// </summary>
        public string CustomSoundDisplayName
        {
            get
            {
                if (String.IsNullOrEmpty(CustomSoundName))
                {
                    return pc_notification.Properties.Resources.NoSoundSelected;
                }
                return Path.GetFileName(CustomSoundName);
            }
        }

        /// <summary>
        /// Notifies CustomSoundDisplayName, the value derived from this one, and not its own name.
        /// Resetting the player makes the next play load the new file.
        /// </summary>
        public string CustomSoundName
        {
            get { return _customSoundName; }
            set
            {
                _customSoundName = value;
                setRegistryString(KEY_CUSTOM_SOUND_NAME, _customSoundName);
                OnPropertyChanged("CustomSoundDisplayName");

                _soundPlayer = null;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match. Any other string, such as "Beep", makes both this and
        /// IsCustomSound false, and playNotificationSound then falls through to the system sounds.
        /// </summary>
        public bool IsDefaultSound
        {
            get { return _soundType == "Default"; }
        }

        public bool IsCustomSound
        {
            get { return _soundType == "Custom"; }
        }

        /// <summary>
        /// When false, playNotificationSound returns before building or playing anything. The
        /// incoming-call sound does not check this flag.
        /// </summary>
        public bool PlaySounds
        {
            get { return _playSounds; }
            set
            {
                _playSounds = value;
                setRegistryInt(KEY_PLAYSOUNDS, _playSounds ? 1 : 0);
                OnPropertyChanged("PlaySounds");
            }
        }

        public bool ShowNotifications
        {
            get { return _showNotifications; }
            set
            {
                _showNotifications = value;
                setRegistryInt(KEY_SHOWNOTIFICATIONS, _showNotifications ? 1 : 0);
            }
        }

        public bool HasShownHiddenMessage
        {
            get { return _hasShowHiddenMessage; }
            set
            {
                _hasShowHiddenMessage = value;
                setRegistryInt(KEY_HAS_SHOWN_HIDDEN_MESSAGE, _hasShowHiddenMessage ? 1 : 0);
            }
        }

        // Bindings for XAML
        public int RuntimeEnvironmentAsInt
        {
            // The setter goes through RuntimeEnvironment, so the value is persisted. Any int is
            // accepted and cast.
            get { return (int)_runtimeEnvironment; }
            set { RuntimeEnvironment = (ZenreFenEnvironment)value; }
        }

        public int UpdateEnvironmentAsInt
        {
            // Like RuntimeEnvironmentAsInt, this persists through UpdateEnvironment and casts any
            // int.
            get { return (int)_updateEnvironment; }
            set { UpdateEnvironment = (ZenreFenEnvironment)value; }
        }

        // End Bindings

        public GeolocationPermission AllowGeolocation
        {
            // Set to Allowed or Forbidden by setPreferences. It stays Unknown until then, which
            // isSpecialGeolocationOnlyRequestAndUnknown checks for.
            get { return _geolocationPermission; }
            set
            {
                _geolocationPermission = value;
                setRegistryInt(KEY_GEOLOCATION_PERMISSION, (int)_geolocationPermission);
            }
        }

        public ZenreFenEnvironment RuntimeEnvironment
        {
            get { return _runtimeEnvironment; }
            set
            {
                _runtimeEnvironment = value;
                setRegistryInt(KEY_RUNTIME_ENVIRONMENT, (int)_runtimeEnvironment);
            }
        }

        /// <summary>
        /// A null value is turned into "" before it is stored, so after any set the getter never
        /// returns null, and GetInitialURL treats "" as having no region override.
        /// </summary>
        public string RegionURL
        {
            get { return _regionURL; }
            set
            {
                _regionURL = value;
                if (_regionURL == null)
                    _regionURL = "";
                setRegistryString(KEY_REGION_URL, _regionURL);
            }
        }

        public string Region
        {
            get { return _region; }
            set
            {
                _region = value;
                // Stored as given, null included. GetInitialURL may later clear it to "".
                setRegistryString(KEY_REGION, _region);
            }
        }

        public string DownloadDirectory
        {
            get { return _downloadDirectory; }
            set
            {
                _downloadDirectory = value;
                setRegistryString(KEY_DOWNLOAD_DIRECTORY, _downloadDirectory);
            }
        }

        public ZenreFenEnvironment UpdateEnvironment
        {
            get { return _updateEnvironment; }
            set
            {
                _updateEnvironment = value;
                setRegistryInt(KEY_UPDATE_ENVIRONMENT, (int)_updateEnvironment);
            }
        }

        /// <summary>
        /// The broadcast is sent after the registry write, so a window that reacts by reading the
        /// registry sees the new value.
        /// </summary>
        public bool DeveloperMode
        {
            get { return _developerMode; }
            set
            {
                _developerMode = value;
                setRegistryInt(KEY_DEVELOPERMODE, _developerMode ? 1 : 0);

                // Tell the main window that dev mode has changed.
                sendBroadcastMessage("ZenreFen Changed Developer Mode");
            }
        }

        public bool UseWinHTTPProxy
        {
            get { return _useWinHTTPProxy; }
            set
            {
                _useWinHTTPProxy = value;
                setRegistryInt(KEY_USE_WINHTTP_PROXY, _useWinHTTPProxy ? 1 : 0);
            }
        }

        /// <summary>
        /// Read-only here. Its value comes only from the registry at construction.
        /// </summary>
        public bool DisableUpdates
        {
            get { return _disableUpdates; }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Dev and DevBeta share devhost, and GetInitialURL tells them apart only by the "-beta"
        /// path suffix. LocalDev, LocalStaging and unnamed values match no case and reach the null
        /// check, which gives prodhost.
        /// </summary>
        protected string getHostForEnvironment(ZenreFenEnvironment env)
        {
            //LocalDev and LocalStaging are handled in GetInitialURL
            string envName = null;
            switch (env)
            {
                case ZenreFenEnvironment.Dev:
                    envName = "devhost";
                    break;
                case ZenreFenEnvironment.DevBeta:
                    envName = "devhost";
                    break;
                case ZenreFenEnvironment.Staging:
                    envName = "staginghost";
                    break;
                case ZenreFenEnvironment.Test:
                    envName = "testhost";
                    break;
                case ZenreFenEnvironment.Production:
                    envName = "prodhost";
                    break;
            }

            if (envName == null)
                envName = "prodhost";

            return envName;
        }

        public string GetAppcastURL()
        {
            string host = getHostForEnvironment(this.UpdateEnvironment);
            string betaPath = "";
            string retVal = String.Format("https://apps.{0}.example/directory-windows/{1}appcast.xml", host, betaPath);
            return retVal;
        }

        /// <summary>
        /// Precedence runs as follows: a non-empty DevURL registry value replaces any result;
        /// otherwise the local environments use localhost; Production with a region URL uses that
        /// URL; and every other case builds the address from host, region and beta suffix. Calling
        /// this can clear the stored Region.
        /// </summary>
        public string GetInitialURL()
        {
            string region = this.Region;
            string regionURL = this.RegionURL;

            // A region other than "global" or "au" that has no region URL is reset to "" both
            // locally and in the registry. For example, Region "eu" with an empty RegionURL is
            // cleared, and the address is built with no region segment.
            if (!String.IsNullOrEmpty(region) && String.IsNullOrEmpty(regionURL) && region != "global" && region != "au")
            {
                region = "";
                this.Region = "";
            }

            string retVal = "";

            if (this.RuntimeEnvironment == ZenreFenEnvironment.LocalDev || this.RuntimeEnvironment == ZenreFenEnvironment.LocalStaging)
            {
                string envName = this.RuntimeEnvironment == ZenreFenEnvironment.LocalDev ? "dca" : "sca";
                retVal = String.Format("https://localhost:4300/{0}", envName);
            }
            else if (this.RuntimeEnvironment == ZenreFenEnvironment.Production && !String.IsNullOrEmpty(_regionURL))
            {
                // Reads the field directly. It holds the same value as the local regionURL.
                retVal = _regionURL;
            }
            else
            {
                string envName = getHostForEnvironment(this.RuntimeEnvironment);
                string betaPath = this.RuntimeEnvironment == ZenreFenEnvironment.DevBeta ? "-beta" : "";
                string regionName = "";
                if (this.RuntimeEnvironment == ZenreFenEnvironment.Production && Region != null && Region.Length > 0 && Region != "global")
                {
                    regionName = "." + Region;
                }

                retVal = String.Format("https://apps.{0}{1}.example/directory{2}", envName, regionName, betaPath);
            }

            // Change URL if dev URL is specified
            string devURL = getRegistryString("DevURL", "");
            // DevURL is read from the registry on every call and has no property, so it can only
            // be set in the registry.
            if (!String.IsNullOrEmpty(devURL))
            {
                retVal = devURL;
            }

            return retVal;
        }

        /// <summary>
        /// Registry.GetValue returns null when the key itself is missing and the given default when
        /// only the value is missing. The "as string" turns a non-string value such as a DWORD into
        /// null, which then also gives the default.
        /// </summary>
        private string getRegistryString(string keyName, string defaultValue)
        {
            string settingValue = Registry.GetValue(Registry.CurrentUser + "\\" + REGISTRY_KEY, keyName, defaultValue) as string; // null if not there or invalid
            if (settingValue == null) return defaultValue;
            return settingValue;
        }

        private int getRegistryInt(string keyName, int defaultValue)
        {
            // Returns the default only when the key is missing. A stored DWORD arrives boxed as an
            // int, and the cast unboxes it.
            object valueAsObject = Registry.GetValue(Registry.CurrentUser + "\\" + REGISTRY_KEY, keyName, defaultValue);
            if (valueAsObject == null) return defaultValue;
            return (int)valueAsObject;
        }

        private void setRegistryString(string keyName, string value)
        {
            // Registry.SetValue creates the key if it does not exist. A string is stored as
            // REG_SZ, and the int in setRegistryInt as REG_DWORD.
            Registry.SetValue(Registry.CurrentUser + "\\" + REGISTRY_KEY, keyName, value);
        }

        private void setRegistryInt(string keyName, int value)
        {
            Registry.SetValue(Registry.CurrentUser + "\\" + REGISTRY_KEY, keyName, value);
        }

        /// <summary>
        /// Removes the .lnk files in the user's Startup folder named exactly "ZenreFen.lnk" or
        /// "ZenreFen Directory.lnk". The match is case-sensitive, and a longer name such as
        /// "MyZenreFen.lnk" is kept.
        /// </summary>
        private void DeleteStartupFolderShortcuts()
        {
            var exeName = Path.GetFileName(System.Windows.Forms.Application.ExecutablePath);

            DirectoryInfo di = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Startup));
            // Only the top level of the per-user Startup folder is scanned.
            FileInfo[] linkfiles = di.GetFiles("*.lnk");
            var pat = APPLICATION_NAME + ".lnk";
            string l = "ZenreFen Directory.lnk";
            foreach (var x in linkfiles)
            {
                if (x.Name == pat || x.Name == l)
                {
                    System.IO.File.Delete(x.FullName);
                }
            }
        }

        /// <summary>
        /// Uses the per-user Startup folder, so the app launches only at this user's login. Save
        /// overwrites an existing ZenreFen.lnk.
        /// </summary>
        private void CreateStartupFolderShortcut()
        {
            // CreateShortcut on the shell object returns a shortcut for the path whether or not
            // the file exists. Nothing reaches the disk until Save.
            WshShellClass shell = new WshShellClass();
            string startupFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            string shortcutPath = startupFolder + @"\" + APPLICATION_NAME + ".lnk";
            IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
            // Points at the executable's current location, so if the install moves, the shortcut
            // keeps the old path until auto-start is set again.
            shortcut.TargetPath = System.Windows.Forms.Application.ExecutablePath;
            shortcut.WorkingDirectory = System.Windows.Forms.Application.StartupPath;
            shortcut.Description = "Launch ZenreFen";
            shortcut.Save();
        }

        #endregion

        #region playSound

        /// <summary>
        /// Built on first use from the embedded phone-ringtone.wav resource, then reused, so
        /// repeated rings share one player that stopIncomingCallNotificationSound can stop.
        /// </summary>
        protected void makeIncomingCallSoundPlayer()
        {
            if (_incomingCallSoundPlayer == null)
            {
                var incomingCallResourceStream = System.Windows.Application.GetResourceStream(new Uri("pc-notification;component/Resources/phone-ringtone.wav", UriKind.Relative));
                var stream = incomingCallResourceStream.Stream;
                _incomingCallSoundPlayer = new SoundPlayer(stream);
            }
        }

        /// <summary>
        /// Custom with a non-empty file name builds a player on that path. Custom with no name and
        /// every other sound type use the bundled chat-msg2.wav. If the constructor throws,
        /// _soundPlayer stays null and the next call tries again.
        /// </summary>
        protected void makeSoundPlayer()
        {
            if (_soundPlayer == null)
            {
                if (this.IsCustomSound && !String.IsNullOrEmpty(this.CustomSoundName))
                {
                    try
                    {
                        // A SoundPlayer given a path loads the file when it plays rather than
                        // here, so a bad file mostly fails in playNotificationSound, where the
                        // error is caught.
                        _soundPlayer = new SoundPlayer(this.CustomSoundName);
                    }
                    catch (Exception)
                    {
                        // Ignore
                    }
                }
                else
                {
                    var defaultResourceStream = System.Windows.Application.GetResourceStream(new Uri("pc-notification;component/Resources/chat-msg2.wav", UriKind.Relative));
                    var stream = defaultResourceStream.Stream;
                    _soundPlayer = new SoundPlayer(stream);
                }
            }
        }

        /// <summary>
        /// Does nothing if the ringtone player was never built.
        /// </summary>
        public void stopIncomingCallNotificationSound()
        {
            if (_incomingCallSoundPlayer != null)
            {
                _incomingCallSoundPlayer.Stop();
            }
        }

        /// <summary>
        /// PlayLooping repeats the ringtone until stopIncomingCallNotificationSound is called.
        /// PlaySounds does not gate it.
        /// </summary>
        public void playIncomingCallNotificationSound()
        {
            makeIncomingCallSoundPlayer();
            _incomingCallSoundPlayer.PlayLooping();
        }

        /// <summary>
        /// Failures in this overload stay silent, with no message box.
        /// </summary>
        public void playNotificationSound()
        {
            playNotificationSound(false);
        }

        #endregion

        /// <summary>
        /// Example: the localized "Custom" text, then " - ", then "ding.wav", or the no-sound text
        /// when no file is set.
        /// </summary>
        private string CustomLabel
        {
            get { return pc_notification.Properties.Resources.SoundCustom + " - " + CustomSoundDisplayName; }
        }

        protected string lastSelectedFile;

        /// <summary>
        /// The dialog opens in the Windows Media folder when no file has been picked on this
        /// instance. Cancelling leaves the setting unchanged. A pick goes through CustomSoundName,
        /// so it is persisted and the player is reset.
        /// </summary>
        private void browseForCustomSound()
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
                CustomSoundName = lastSelectedFile;
            }
        }

        /// <summary>
        /// The using block disposes the dialog. A cancel returns "".
        /// </summary>
        private string browseForFolder()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return dialog.SelectedPath;
                }
            }
            return "";
        }

        /// <summary>
        /// True only for a getPreferences request that asks for just the geolocation key while the
        /// permission is still Unknown. This lets a caller tell that case apart, because
        /// handleExternalRequest would answer false for Unknown.
        /// </summary>
        public bool isSpecialGeolocationOnlyRequestAndUnknown(IDictionary<string, object> msg)
        {
            if ((msg["cmd"] as string) == "getPreferences")
            {
                object[] prefs = msg["prefs"] as object[];
                if (prefs.Length == 1 && (string)prefs.First() == EXTERNAL_GEOLOCATION_PERMISSION && this.AllowGeolocation == GeolocationPermission.Unknown)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same shape as a getPreferences answer for that single key.
        /// </summary>
        public object getGeolocationPermissionOnly()
        {
            var retVal = new Dictionary<string, object>();
            retVal[EXTERNAL_GEOLOCATION_PERMISSION] = (this.AllowGeolocation == GeolocationPermission.Allowed);
            return retVal;
        }

        /// <summary>
        /// getSoundList, getPreferences, browseForSound and browseForDownloadDirectory return a
        /// result. setPreferences, playSound and any unknown command return null. Values are cast
        /// directly, so flags must arrive as bool and names as string.
        /// </summary>
        public object handleExternalRequest(IDictionary<string, object> msg)
        {
            string cmd = msg["cmd"] as string;
            if (cmd == "getSoundList")
            {
                // The list order sets the order of the choices, and each "value" string matches a
                // SoundType name that playNotificationSound compares against.
                var retVal = new List<Dictionary<string, string>>();

                var defaultSoundRecord = new Dictionary<string, string>();
                defaultSoundRecord["value"] = "Default";
                defaultSoundRecord["label"] = pc_notification.Properties.Resources.SoundDefault;

                var asteriskSoundRecord = new Dictionary<string, string>();
                asteriskSoundRecord["value"] = "Asterisk";
                asteriskSoundRecord["label"] = pc_notification.Properties.Resources.SoundAsterisk;

                var beepSoundRecord = new Dictionary<string, string>();
                beepSoundRecord["value"] = "Beep";
                beepSoundRecord["label"] = pc_notification.Properties.Resources.SoundBeep;

                var exclamationSoundRecord = new Dictionary<string, string>();
                exclamationSoundRecord["value"] = "Exclamation";
                exclamationSoundRecord["label"] = pc_notification.Properties.Resources.SoundExclamation;

                var handSoundRecord = new Dictionary<string, string>();
                handSoundRecord["value"] = "Hand";
                handSoundRecord["label"] = pc_notification.Properties.Resources.SoundHand;

                var questionSoundRecord = new Dictionary<string, string>();
                questionSoundRecord["value"] = "Question";
                questionSoundRecord["label"] = pc_notification.Properties.Resources.SoundQuestion;

                var customSoundRecord = new Dictionary<string, string>();
                customSoundRecord["value"] = "Custom";
                // The Custom entry's label includes the current file name, so it changes after
                // browseForSound.
                customSoundRecord["label"] = CustomLabel;

                retVal.Add(defaultSoundRecord);
                retVal.Add(asteriskSoundRecord);
                retVal.Add(beepSoundRecord);
                retVal.Add(exclamationSoundRecord);
                retVal.Add(handSoundRecord);
                retVal.Add(questionSoundRecord);
                retVal.Add(customSoundRecord);
                return retVal;
            }
            else if (cmd == "getPreferences")
            {
                var retVal = new Dictionary<string, object>();
                var prefs = msg["prefs"] as object[];
                // Unrecognised keys are skipped, so the answer holds only the known keys. A
                // repeated key overwrites the same entry.
                foreach (string key in prefs)
                {
                    if (key == EXTERNAL_CHAT_NOTIFICATION_PLAY_SOUNDS)
                    {
                        retVal[key] = PlaySounds;
                    }
                    else if (key == EXTERNAL_FLASH_TASKBAR)
                    {
                        retVal[key] = FlashTaskBar;
                    }
                    else if (key == EXTERNAL_NOTIFICATION_SOUND_NAME)
                    {
                        retVal[key] = SoundType;
                    }
                    else if (key == EXTERNAL_SHOW_TOAST)
                    {
                        retVal[key] = ShowNotifications;
                    }
                    else if (key == EXTERNAL_AUTO_START_ON_LOGIN)
                    {
                        retVal[key] = AutoStartOnLogin;
                    }
                    else if (key == EXTERNAL_CHECK_FOR_UPDATES)
                    {
                        retVal[key] = true; // Left here for backwards compatablity reasons
                    }
                    else if (key == EXTERNAL_CUSTOM_SOUND_NAME)
                    {
                        retVal[key] = CustomSoundName;
                    }
                    else if (key == EXTERNAL_GEOLOCATION_PERMISSION)
                    {
                        // Unknown and Forbidden both report false.
                        retVal[key] = (this.AllowGeolocation == GeolocationPermission.Allowed);
                    }
                    else if (key == EXTERNAL_DOWNLOAD_DIRECTORY)
                    {
                        retVal[key] = this.DownloadDirectory;
                    }
                }

                return retVal;
            }
            else if (cmd == "setPreferences")
            {
                IDictionary<string, object> prefs = msg["prefs"] as IDictionary<string, object>;
                // Values go through the property setters in dictionary order, so each one is
                // persisted and its side effects run, such as syncing the auto-start shortcut or
                // resetting the player. The custom sound name has no branch here, so it is changed
                // only through browseForSound.
                foreach (KeyValuePair<string, object> prefPair in prefs)
                {
                    if (prefPair.Key == EXTERNAL_CHAT_NOTIFICATION_PLAY_SOUNDS)
                    {
                        PlaySounds = (bool)prefPair.Value;
                    }
                    else if (prefPair.Key == EXTERNAL_FLASH_TASKBAR)
                    {
                        FlashTaskBar = (bool)prefPair.Value;
                    }
                    else if (prefPair.Key == EXTERNAL_NOTIFICATION_SOUND_NAME)
                    {
                        SoundType = (string)prefPair.Value;
                    }
                    else if (prefPair.Key == EXTERNAL_SHOW_TOAST)
                    {
                        ShowNotifications = (bool)prefPair.Value;
                    }
                    else if (prefPair.Key == EXTERNAL_AUTO_START_ON_LOGIN)
                    {
                        AutoStartOnLogin = (bool)prefPair.Value;
                    }
                    else if (prefPair.Key == EXTERNAL_CHECK_FOR_UPDATES)
                    {
                        // Left here for backwards compatablity reasons
                    }
                    else if (prefPair.Key == EXTERNAL_GEOLOCATION_PERMISSION)
                    {
                        // true maps to Allowed and false to Forbidden. This command never sets the
                        // value back to Unknown.
                        this.AllowGeolocation = (bool)prefPair.Value ? GeolocationPermission.Allowed : GeolocationPermission.Forbidden;
                    }
                    else if (prefPair.Key == EXTERNAL_DOWNLOAD_DIRECTORY)
                    {
                        this.DownloadDirectory = (string)prefPair.Value;
                    }
                }
            }
            else if (cmd == "browseForSound")
            {
                // The dialog is modal, so the returned label already shows the new file, or the
                // old one if the user cancelled.
                browseForCustomSound();
                var retVal = new Dictionary<string, object>();
                retVal["newCustomLabel"] = CustomLabel;
                return retVal;
            }
            else if (cmd == "playSound")
            {
                // Passing true shows a message box when the file cannot be played.
                playNotificationSound(true);
            }
            else if (cmd == "browseForDownloadDirectory")
            {
                // Returns "" on cancel. This command does not change the stored DownloadDirectory.
                string newDir = browseForFolder();
                var retVal = new Dictionary<string, object>();
                retVal["newDirectory"] = newDir;
                return retVal;
            }
            return null;
        }

        /// <summary>
        /// Returns early when sounds are off. Otherwise it builds the player if needed, then plays
        /// the bundled or custom file for Default and Custom, or the matching system sound for the
        /// other names. A SoundType that matches nothing plays no sound.
        /// </summary>
        public void playNotificationSound(bool showErrorIfFails)
        {
            if (!this.PlaySounds)
                return;

            makeSoundPlayer();
            // Default and Custom both play through _soundPlayer. Exceptions from Play, such as for
            // a missing or unreadable file, are caught here.
            if (this.IsCustomSound || this.IsDefaultSound)
            {
                try
                {
                    // Null when the custom player could not be built. Nothing plays in that case
                    // and no message is shown.
                    if (_soundPlayer != null)
                    {
                        _soundPlayer.Play();
                    }
                }
                catch (Exception)
                {
                    if (showErrorIfFails)
                    {
                        System.Windows.Forms.MessageBox.Show(pc_notification.Properties.Resources.InvalidSoundFile);
                    }
                }
            }
            else if (this.SoundType == "Asterisk")
            {
                System.Media.SystemSounds.Asterisk.Play();
            }
            else if (this.SoundType == "Beep")
            {
                System.Media.SystemSounds.Beep.Play();
            }
            else if (this.SoundType == "Exclamation")
            {
                System.Media.SystemSounds.Exclamation.Play();
            }
            else if (this.SoundType == "Hand")
            {
                System.Media.SystemSounds.Hand.Play();
            }
            else if (this.SoundType == "Question")
            {
                System.Media.SystemSounds.Question.Play();
            }
        }

        /// <summary>
        /// Declarations for the two user32 functions used by sendBroadcastMessage.
        /// </summary>
        private class Win32
        {
            /// <summary>
            /// 0xffff is the Win32 HWND_BROADCAST value, which sends a message to every top-level
            /// window.
            /// </summary>
            public static IntPtr HWND_BROADCAST = new IntPtr(0xffff);

            [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            public static extern uint RegisterWindowMessage(string lpString);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SendNotifyMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        }
    }
}
