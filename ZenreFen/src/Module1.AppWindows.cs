/*
 * Connects a native application object, reached through raw pointers and fixed byte offsets, to
 * managed window objects and collections. Each managed object sits behind a GCHandle whose IntPtr
 * is stored in the first pointer-sized slot of a native field. Init methods allocate a handle with
 * a null target. Set replaces the target in place, Get and Access return it cast to the expected
 * type, and Free releases the handle and nulls the slot. The Show methods use these accessors to
 * create a window when none is usable, then show and activate it, while the download methods find
 * items by ID in the collection held at offset 104. Init has to run on a slot before any Get, Set
 * or Free on it, because GCHandle.FromIntPtr throws on a zero value.
 */
using IxraVan;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;


internal partial class Module1
{
    /// <summary>
    /// Reads the single byte at offset 12 of the native object, and any nonzero value counts as
    /// true: 0x01 gives true, 0x00 gives false. The return attribute marshals the result to native
    /// callers as a one-byte value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsRegistered(PCDirectoryApp* app)
    {
        return *((byte*)app + 12) != 0;
    }

    internal static unsafe void ShowAdvancedPreferences(PCDirectoryApp* app)
    {
        // The window's handle slot is at offset 36 of the app object, and the object used as
        // DataContext is read through the field at offset 40.
        var windowRoot = (po*)((byte*)app + 36);
        // A new window is built when none was ever stored or when the stored one is not visible,
        // so a hidden window is replaced rather than shown again. The (object) cast makes this a
        // plain reference null test that no overloaded operator can change.
        if ((object)GetAdvancedPreferencesWindow(windowRoot) == null || !AccessAdvancedPreferencesWindow(windowRoot).IsVisible)
        {
            // Storing changes the target of the handle already in the slot. That handle must come
            // from InitAdvancedPreferencesWindowRoot, or FromIntPtr throws.
            SetAdvancedPreferencesWindow(windowRoot, new AdvancedPreferencesWindow());
            // The DataContext is assigned only to a freshly created window, so a window that is
            // already visible keeps the DataContext it was given.
            AccessAdvancedPreferencesWindow(windowRoot).DataContext = GetPreferences((ex*)((byte*)app + 40));
        }

        // Show and Activate run on every call, for a new window and for one that was already
        // visible.
        AccessAdvancedPreferencesWindow(windowRoot).Show();
        AccessAdvancedPreferencesWindow(windowRoot).Activate();
    }

    /// <summary>
    /// The count is stored at offset 108 first. Only then is UpdateCount called with the frame at
    /// offset 124.
    /// </summary>
    internal static unsafe void SetCount(PCDirectoryApp* app, int count)
    {
        *((int*)((byte*)app + 108)) = count;
        // The count is not range-checked, so zero or a negative value is stored and passed on
        // exactly as given.
        UpdateCount((CMainFrame*)((byte*)app + 124), count);
    }

    internal static unsafe void NotifyBrowserProcessHandler(PCDirectoryApp* app)
    {
        // The pointer is read from the first slot of the field at offset 120 and handed to buy
        // unchanged. No null test is made here.
        buy(GetBrowserProcessHandler((lz*)((byte*)app + 120)));
    }

    internal static unsafe void ShowDownloads(PCDirectoryApp* app)
    {
        // The Downloads window handle is kept at offset 52. Its item collection is at offset 104,
        // the same field that AddDownload and the update methods use.
        var windowRoot = (pl*)((byte*)app + 52);
        // Same rule as the advanced preferences window: a missing or hidden window is replaced by
        // a new instance.
        if ((object)GetDownloads(windowRoot) == null || !AccessDownloads(windowRoot).IsVisible)
        {
            SetDownloads(windowRoot, new Downloads());
            // The new window receives the collection instance held at offset 104, so it and the
            // add and update methods work on one shared collection.
            AccessDownloads(windowRoot).DownloadItems = GetDownloadItems((ph*)((byte*)app + 104));
            Downloads downloads = AccessDownloads(windowRoot);
            // Delegate.Combine appends the proxy's onDownloadEvent to whatever handlers the new
            // window already has. The proxy comes from the map at offset 4 through
            // GetOrCreateDelegateProxy, and the native target given to it is the app pointer moved
            // back by 16 bytes. A fresh window is built each time, so each window instance gets
            // the handler added once.
            downloads.OnDownloadEvent = (Downloads.DownloadEvent)Delegate.Combine(downloads.OnDownloadEvent, new Downloads.DownloadEvent(GetOrCreateDelegateProxy((msclr.delegate_map.@internal.ma*)((byte*)app + 4), (PCDirectoryApp*)((byte*)app - 16)).onDownloadEvent));
        }
        // The window is read again after the branch, so both a new window and a visible one reach
        // Show and Activate.
        Downloads shownDownloads = AccessDownloads(windowRoot);
        shownDownloads.Show();
        shownDownloads.Activate();
    }

    internal static unsafe void AddDownload(PCDirectoryApp* app, int downloadID, WTL.CString* fullPath)
    {
        // FullPath is copied from the first pointer slot of the CString. new string(char*) reads
        // UTF-16 characters up to the first null, so a buffer holding "C:\a.txt" followed by a
        // null char yields an 8-character string.
        var item = new DownloadItem(downloadID);
        item.FullPath = new string(*((char**)((void*)fullPath)));
        // Inserting at index 0 puts the newest download first. Nothing checks for duplicates, so
        // adding ID 5 twice leaves two items with ID 5.
        AccessDownloadItems((ph*)((byte*)app + 104)).Insert(0, item);
    }

    internal static unsafe void UpdateDownloadPath(PCDirectoryApp* app, int downloadID, WTL.CString* fullPath)
    {
        // Every item is visited. Unlike UpdateDownloadPercentage, the loop does not stop at the
        // first match, so every item with this ID gets the new path.
        IEnumerator<DownloadItem> enumerator = GetDownloadItems((ph*)((byte*)app + 104)).GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                DownloadItem current = enumerator.Current;
                if (current.DownloadID == downloadID)
                {
                    // Each match gets its own string copied from the native buffer, so no two
                    // items share one instance.
                    current.FullPath = new string(*((char**)((void*)fullPath)));
                }
            }
        }
        finally
        {
            // The try/finally matches what a foreach would produce: the enumerator is disposed
            // even if a FullPath setter throws.
            if (enumerator != null)
            {
                enumerator.Dispose();
            }
        }
    }

    internal static unsafe void UpdateDownloadPercentage(PCDirectoryApp* app, int downloadID, int percentage)
    {
        // This is a linear search by ID. If no item has the ID, nothing changes and no error is
        // raised.
        IEnumerator<DownloadItem> enumerator = GetDownloadItems((ph*)((byte*)app + 104)).GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                DownloadItem current = enumerator.Current;
                if (current.DownloadID == downloadID)
                {
                    // The percentage is not range-checked, so values such as 150 or -1 are stored
                    // as given.
                    current.Percentage = percentage;
                    // Stopping at the first match means that when IDs repeat, only the item
                    // nearest index 0, the most recently added, gets the new percentage.
                    break;
                }
            }
        }
        finally
        {
            if (enumerator != null)
            {
                enumerator.Dispose();
            }
        }
    }

    /// <summary>
    /// The frame at offset 124 and the flag are passed to ShowFrame. The flag arrives from native code as
    /// a single byte.
    /// </summary>
    internal static unsafe void ShowMainFrame(PCDirectoryApp* app, [MarshalAs(UnmanagedType.U1)] bool show)
    {
        ShowFrame((CMainFrame*)((byte*)app + 124), show);
    }

    /// <summary>
    /// Input is forwarded only while the global g_pcDirectoryApp pointer is non-null. Events that
    /// arrive while it is null are dropped without any signal.
    /// </summary>
    internal static unsafe void OnHeadsetInput(ushort deviceID, Jabra_HidInput translatedData, [MarshalAs(UnmanagedType.U1)] bool buttonInData)
    {
        if (g_pcDirectoryApp != null)
        {
            SendHeadsetInput(g_pcDirectoryApp, deviceID, translatedData, buttonInData);
        }
    }

    /// <summary>
    /// Device notifications pass through the same null guard on g_pcDirectoryApp as headset input.
    /// </summary>
    internal static unsafe void OnHeadsetDevice(ushort deviceId)
    {
        if (g_pcDirectoryApp != null)
        {
            SendHeadsetDevice(g_pcDirectoryApp, deviceId);
        }
    }

    /// <summary>
    /// The CString at offset 4 inside the entry is passed to ReleaseStringData.
    /// </summary>
    internal static unsafe void DestroyEntry(std.pc* entry)
    {
        ReleaseStringData((WTL.CString*)((byte*)entry + 4));
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe List<ShareableWindow> GetShareableWindows(pg* root)
    {
        // A handle whose target is still null, because Set has not run since Init, returns null. A
        // target of any other type makes the cast throw InvalidCastException.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (List<ShareableWindow>)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe pg* SetShareableWindows(pg* root, List<ShareableWindow> t)
    {
        // Only the target changes; the IntPtr in the slot stays the same. Every holder of that
        // IntPtr therefore sees the new object. Returning root lets calls be chained.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeShareableWindowsRoot(pg* root)
    {
        // Once the handle is freed the slot is set to null. A second Free, or any later Get or
        // Set, then fails inside FromIntPtr on the zero value rather than resolving a released
        // handle.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    internal static unsafe BrowserProcessHandler* GetBrowserProcessHandler(lz* holder)
    {
        // Returns the raw pointer from the first slot without following it, so a null slot gives a
        // null result.
        return *((BrowserProcessHandler**)((void*)holder));
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe ObservableCollection<DownloadItem> AccessDownloadItems(ph* root)
    {
        // AccessDownloadItems and GetDownloadItems do the same work: each reads the handle and
        // casts its target. ShowDownloads and AddDownload call them in turn against the same slot.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (ObservableCollection<DownloadItem>)gchandle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe ObservableCollection<DownloadItem> GetDownloadItems(ph* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        // Returns null until SetDownloadItems has stored a collection. The enumeration in
        // UpdateDownloadPath and UpdateDownloadPercentage would then fail on the null result.
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (ObservableCollection<DownloadItem>)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ph* SetDownloadItems(ph* root, ObservableCollection<DownloadItem> t)
    {
        // Replaces the collection for every later reader of this slot. A Downloads window that was
        // already given the old collection keeps that old instance.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeDownloadItemsRoot(ph* root)
    {
        // Release has to come after the last access through this slot, because the slot is cleared
        // right after Free.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe ph* InitDownloadItemsRoot(ph* root)
    {
        // GCHandle.Alloc(null) creates a normal handle with no target. Its IntPtr is written over
        // whatever the slot held before, which is what lets Get return null and lets the Show
        // methods treat the window as absent.
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe Geolocation GetGeolocation(pi* root)
    {
        // Same handle pattern for the geolocation slot. Before SetGeolocation runs, the result is
        // null.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (Geolocation)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe pi* SetGeolocation(pi* root, Geolocation t)
    {
        // Takes effect for any later GetGeolocation call on this slot, since only the target
        // changes.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeGeolocationRoot(pi* root)
    {
        // Frees the geolocation handle and zeroes the slot. InitGeolocationRoot has to run again
        // before the slot can be reused.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe pi* InitGeolocationRoot(pi* root)
    {
        // The slot starts with a handle whose target is null.
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe GeolocationPermissionWindow AccessGeolocationPermissionWindow(pj* root)
    {
        // The Access and Get variants for the permission window behave the same way, and each
        // returns null before a window is stored.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (GeolocationPermissionWindow)gchandle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe GeolocationPermissionWindow GetGeolocationPermissionWindow(pj* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (GeolocationPermissionWindow)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe pj* SetGeolocationPermissionWindow(pj* root, GeolocationPermissionWindow t)
    {
        // Stores the permission window in the existing handle, which must have been created by
        // InitGeolocationPermissionWindowRoot.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeGeolocationPermissionWindowRoot(pj* root)
    {
        // After this call the slot is null and any access through it throws in FromIntPtr.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe pj* InitGeolocationPermissionWindowRoot(pj* root)
    {
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe SelectShare AccessSelectShare(pk* root)
    {
        // Reading the SelectShare slot follows the same path: read the IntPtr, recover the handle,
        // cast its target.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (SelectShare)gchandle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe SelectShare GetSelectShare(pk* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (SelectShare)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe pk* SetSelectShare(pk* root, SelectShare t)
    {
        // Setting null here brings the slot back to the state right after Init.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeSelectShareRoot(pk* root)
    {
        // Frees the SelectShare handle and clears the slot.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe pk* InitSelectShareRoot(pk* root)
    {
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe Downloads AccessDownloads(pl* root)
    {
        // ShowDownloads calls this and GetDownloads on the slot at offset 52.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (Downloads)gchandle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe Downloads GetDownloads(pl* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (Downloads)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe pl* SetDownloads(pl* root, Downloads t)
    {
        // ShowDownloads calls this before touching DownloadItems or OnDownloadEvent, so those
        // assignments land on the stored instance.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeDownloadsRoot(pl* root)
    {
        // Freeing this slot while ShowDownloads may still run would make its GetDownloads call
        // throw.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe pl* InitDownloadsRoot(pl* root)
    {
        // After Init, GetDownloads returns null, which makes ShowDownloads build its first window.
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeRoot(pm* root)
    {
        // FreeRoot and InitRoot only manage the handle's lifetime for this slot type. Neither of
        // them sets a target.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe pm* InitRoot(pm* root)
    {
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe About AccessAbout(pn* root)
    {
        // The About slot follows the same read-and-cast path as the other window slots.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (About)gchandle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe About GetAbout(pn* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (About)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe pn* SetAbout(pn* root, About t)
    {
        // Stores the About window in the handle already present in the slot.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeAboutRoot(pn* root)
    {
        // Frees the About handle and clears the slot.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe pn* InitAboutRoot(pn* root)
    {
        // The About slot starts with a handle whose target is null.
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe AdvancedPreferencesWindow AccessAdvancedPreferencesWindow(po* root)
    {
        // ShowAdvancedPreferences reads this slot at offset 36 through both the Get and the Access
        // variants.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (AdvancedPreferencesWindow)gchandle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe AdvancedPreferencesWindow GetAdvancedPreferencesWindow(po* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (AdvancedPreferencesWindow)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe po* SetAdvancedPreferencesWindow(po* root, AdvancedPreferencesWindow t)
    {
        // Called from ShowAdvancedPreferences just before the DataContext is assigned.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeAdvancedPreferencesWindowRoot(po* root)
    {
        // Frees the advanced preferences handle and clears the slot.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe po* InitAdvancedPreferencesWindowRoot(po* root)
    {
        // GetAdvancedPreferencesWindow returns null after this, so the first
        // ShowAdvancedPreferences call creates the window.
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe PreferencesWindow AccessPreferencesWindow(pp* root)
    {
        // The preferences window slot uses the same pattern as the other window slots.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (PreferencesWindow)gchandle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe PreferencesWindow GetPreferencesWindow(pp* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (PreferencesWindow)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe pp* SetPreferencesWindow(pp* root, PreferencesWindow t)
    {
        // Replaces the preferences window target in place.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreePreferencesWindowRoot(pp* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe pp* InitPreferencesWindowRoot(pp* root)
    {
        // Initializes the preferences window slot with a handle whose target is null.
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe IncomingCallPopup AccessIncomingCallPopup(pq* root)
    {
        // Returns null for the incoming call popup slot until a popup has been stored.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (IncomingCallPopup)gchandle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe IncomingCallPopup GetIncomingCallPopup(pq* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (IncomingCallPopup)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe pq* SetIncomingCallPopup(pq* root, IncomingCallPopup t)
    {
        // Stores the incoming call popup in the existing handle.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeIncomingCallPopupRoot(pq* root)
    {
        // Frees the popup handle and zeroes the slot.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe pq* InitIncomingCallPopupRoot(pq* root)
    {
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe NewChatMessagePopup AccessNewChatMessagePopup(pr* root)
    {
        // The chat message popup slot follows the same read-and-cast path.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (NewChatMessagePopup)gchandle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe NewChatMessagePopup GetNewChatMessagePopup(pr* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (NewChatMessagePopup)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe pr* SetNewChatMessagePopup(pr* root, NewChatMessagePopup t)
    {
        // Replaces the chat popup target in place.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeNewChatMessagePopupRoot(pr* root)
    {
        // Frees the chat popup handle and clears the slot.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe pr* InitNewChatMessagePopupRoot(pr* root)
    {
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe WaitingForConnectionWindow AccessWaitingForConnectionWindow(ps* root)
    {
        // Returns null for the waiting-for-connection slot until a window has been stored.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (WaitingForConnectionWindow)gchandle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe WaitingForConnectionWindow GetWaitingForConnectionWindow(ps* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (WaitingForConnectionWindow)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ps* SetWaitingForConnectionWindow(ps* root, WaitingForConnectionWindow t)
    {
        // Stores the waiting window in the existing handle.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeWaitingForConnectionWindowRoot(ps* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe ps* InitWaitingForConnectionWindowRoot(ps* root)
    {
        // Initializes the waiting window slot with a handle whose target is null.
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe string GetRootString(pu* root)
    {
        // Returns the string held in the slot, or null before SetRootString runs. Any non-string
        // target makes the cast throw.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (string)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe pu* SetRootString(pu* root, string t)
    {
        // Setting a new string changes only the handle's target. The IntPtr in the slot stays the
        // same.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeStringRoot(pu* root)
    {
        // Frees the string handle and clears the slot.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe pu* InitStringRoot(pu* root)
    {
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    /// <summary>
    /// The handle slot sits 4 bytes into the map. A proxy is created only while that slot's target
    /// is null, so later calls return the stored proxy and ignore a different pNativeTarget. The
    /// slot has to be initialized by InitDelegateProxyRoot first.
    /// </summary>
    internal static unsafe PCDirectoryApp.delegate_proxy_type GetOrCreateDelegateProxy(msclr.delegate_map.@internal.ma* map, PCDirectoryApp* pNativeTarget)
    {
        var proxyRoot = (ml*)((byte*)map + 4);
        if (GetDelegateProxy(proxyRoot) == null)
        {
            SetDelegateProxy(proxyRoot, new PCDirectoryApp.delegate_proxy_type(pNativeTarget));
        }
        return GetDelegateProxy(proxyRoot);
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ex* SetPreferences(ex* root, Preferences t)
    {
        // ShowAdvancedPreferences reads an object of this slot type from offset 40 of the app
        // object and uses it as the DataContext.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe ex* InitPreferencesRoot(ex* root)
    {
        // The preferences slot starts with a handle whose target is null.
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    internal static unsafe void DeleteGdiObject(WTL.ez* gdiObject)
    {
        // A null handle is skipped. The slot is cleared only when DeleteObject returns nonzero; a
        // zero result leaves the handle stored, so another call will try again.
        void* handle = *((void**)((void*)gdiObject));
        if (handle != null && DeleteObject(handle) != 0)
        {
            *((void**)((void*)gdiObject)) = null;
        }
    }

    internal static unsafe void DeallocateElement(std.py* allocator)
    {
        // The pointer in the first slot is passed to Deallocate together with the constants 1 and
        // 24.
        Deallocate(*((void**)((void*)allocator)), 1U, 24U);
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe PCDirectoryApp.delegate_proxy_type AccessDelegateProxy(ml* root)
    {
        // GetOrCreateDelegateProxy relies on the null result that the Get variant gives before a
        // proxy exists.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (PCDirectoryApp.delegate_proxy_type)gchandle.Target;
    }

    [System.Security.SecuritySafeCritical]
    internal static unsafe PCDirectoryApp.delegate_proxy_type GetDelegateProxy(ml* root)
    {
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        return (PCDirectoryApp.delegate_proxy_type)gchandle.Target;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe ml* SetDelegateProxy(ml* root, PCDirectoryApp.delegate_proxy_type t)
    {
        // GetOrCreateDelegateProxy calls this once, the first time it finds the slot's target
        // null.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Target = t;
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeDelegateProxyRoot(ml* root)
    {
        // Freeing the proxy handle clears the slot, and a later GetOrCreateDelegateProxy call
        // would then throw in FromIntPtr.
        IntPtr intPtr = new IntPtr(*((void**)((void*)root)));
        GCHandle gchandle = GCHandle.FromIntPtr(intPtr);
        gchandle.Free();
        *((void**)((void*)root)) = null;
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe ml* InitDelegateProxyRoot(ml* root)
    {
        // Initialization must run before the first GetOrCreateDelegateProxy call on the map.
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc((object)null));
        *((void**)((void*)root)) = intPtr.ToPointer();
        return root;
    }

    /// <summary>
    /// Both the pointer and the count at offset 4 are zeroed before CreateTreeHeadNode runs, so it
    /// is passed a container with a null pointer and a zero count. Its result then overwrites the
    /// pointer slot.
    /// </summary>
    internal static unsafe std.py* InitializeContainer(std.py* container, std.pz* _Parg)
    {
        *((void**)((void*)container)) = null;
        *((uint*)((byte*)container + 4)) = 0U;
        *((void**)((void*)container)) = CreateTreeHeadNode(container);
        // Returns the pointer it was given so calls can be chained, matching the Init methods
        // above.
        return container;
    }
}
