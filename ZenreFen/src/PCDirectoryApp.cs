using IxraVan;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

internal partial struct PCDirectoryApp
{
    /// <summary>
    /// Bound to the owner, 16 bytes before the PCDirectoryApp* that the handlers get.
    /// </summary>
    internal unsafe class delegate_proxy_type
    {
        private readonly PCDirectoryApp* m_p_native_target;

        public delegate_proxy_type(PCDirectoryApp* pNativeTarget)
        {
            m_p_native_target = pNativeTarget;
        }

        private PCDirectoryApp* Self
        {
            get { return (PCDirectoryApp*)((byte*)m_p_native_target + 16); }
        }

        public void onDownloadEvent(object sender, EventArgs e)
        {
            Module1.OnDownloadEvent(Self, sender, e);
        }

        public void onIncomingCallClicked(object sender, EventArgs e)
        {
            Module1.OnIncomingCallClicked(Self, sender, e);
        }

        public void onIncomingCallClosed(object sender, EventArgs e)
        {
            Module1.OnIncomingCallClosed(Self, sender, e);
        }

        public void onNotificationClicked(object sender, EventArgs e)
        {
            Module1.OnNotificationClicked(Self, sender, e);
        }

        public void onNotificationClosed(object sender, EventArgs e)
        {
            Module1.OnNotificationClosed(Self, sender, e);
        }
    }
}

internal partial struct CMainFrame
{
    internal unsafe class delegate_proxy_type
    {
        private readonly CMainFrame* m_p_native_target;

        public delegate_proxy_type(CMainFrame* pNativeTarget)
        {
            m_p_native_target = pNativeTarget;
        }
    }
}

internal partial class Module1
{
    internal static unsafe PCDirectoryApp* g_pcDirectoryApp;

    /// <summary>
    /// The object starts 16 bytes before the PCDirectoryApp* that is returned: the delegate owner is
    /// at -16 and the ref count at -8. Every root is made before its first use.
    /// </summary>
    internal static unsafe PCDirectoryApp* ConstructPCDirectoryApp()
    {
        uint size = (uint)(16 + sizeof(PCDirectoryApp));
        byte* block = (byte*)@new(size);
        for (uint i = 0u; i < size; i++)
        {
            block[i] = 0;
        }
        PCDirectoryApp* app = (PCDirectoryApp*)(block + 16);
        InitDelegateProxyRoot((ml*)((byte*)app + 8));
        InitStringRoot((pu*)((byte*)app + 16));
        InitWaitingForConnectionWindowRoot((ps*)((byte*)app + 20));
        InitNewChatMessagePopupRoot((pr*)((byte*)app + 24));
        InitIncomingCallPopupRoot((pq*)((byte*)app + 28));
        InitAdvancedPreferencesWindowRoot((po*)((byte*)app + 36));
        SetPreferences(InitPreferencesRoot((ex*)((byte*)app + 40)), new Preferences());
        InitDownloadsRoot((pl*)((byte*)app + 52));
        InitSelectShareRoot((pk*)((byte*)app + 56));
        InitGeolocationPermissionWindowRoot((pj*)((byte*)app + 60));
        SetDownloadItems(InitDownloadItemsRoot((ph*)((byte*)app + 104)), new ObservableCollection<DownloadItem>());
        *((BrowserProcessHandler**)((byte*)app + 120)) = (BrowserProcessHandler*)@new((uint)sizeof(BrowserProcessHandler));
        return app;
    }

    /// <summary>
    /// A chat popup click brings the main window back and hands the message's tag to the page.
    /// </summary>
    internal static unsafe void OnNotificationClicked(PCDirectoryApp* app, object sender, EventArgs e)
    {
        ActivateMainFrame(app);
        int tag = NewCString(((ChatNotifyViewModel)((NewChatMessagePopup)sender).DataContext).Tag ?? "");
        cxe(app, (WTL.CString*)&tag);
        ReleaseStringData((WTL.CString*)&tag);
    }

    /// <summary>
    /// A WTL CString holding a copy of the text; the caller releases it with ReleaseStringData.
    /// </summary>
    internal static unsafe int NewCString(string text)
    {
        int str = EmptyStringData;
        fixed (char* chars = text)
        {
            ConcatCopy((WTL.CString*)&str, 0, null, text.Length, chars);
        }
        return str;
    }

    internal static unsafe void OnNotificationClosed(PCDirectoryApp* app, object sender, EventArgs e)
    {
        SetNewChatMessagePopup((pr*)((byte*)app + 24), null);
    }

    /// <summary>
    /// The root is cleared before EndIncomingCall, so it only ends the ring of the popup that closed.
    /// </summary>
    internal static unsafe void OnIncomingCallClosed(PCDirectoryApp* app, object sender, EventArgs e)
    {
        SetIncomingCallPopup((pq*)((byte*)app + 28), null);
        EndIncomingCall(app, 0);
    }

    /// <summary>
    /// Opens the file through the shell. A file that is not there yet, or that no program opens,
    /// is skipped, so the double-click does not end the client.
    /// </summary>
    internal static unsafe void OnDownloadEvent(PCDirectoryApp* app, object sender, EventArgs e)
    {
        try
        {
            Process.Start(((DownloadItem)sender).FullPath);
        }
        catch (Win32Exception)
        {
        }
    }

    internal static unsafe void ShowFrame(CMainFrame* frame, [MarshalAs(UnmanagedType.U1)] bool show)
    {
        if (show)
        {
            RestoreAndActivate(frame);
        }
        else
        {
            ShowWindow(*((HWND__**)((byte*)frame + 4)), 0); // SW_HIDE
        }
    }

    /// <summary>
    /// Draws the count on a red disc, sized by GetScalePercent, and sets it as the window's small
    /// icon. The icon is kept at offset 112 until DestroyBadge frees it.
    /// </summary>
    internal static unsafe void SetBadge(CMainFrame* frame, int count)
    {
        DestroyBadge(frame);
        int size = 16 * GetScalePercent() / 100;
        Gdiplus.Bitmap bitmap;
        Gdiplus.Graphics graphics;
        Gdiplus.Brush disc;
        Gdiplus.Brush text;
        Gdiplus.FontFamily family;
        Gdiplus.Font font;
        Gdiplus.StringFormat format;
        GdipCreateBitmapFromScan0(size, size, 0, 2498570, null, (Gdiplus.GpBitmap**)((byte*)&bitmap + 4)); // PixelFormat32bppARGB
        Gdiplus.GpImage* image = *(Gdiplus.GpImage**)((byte*)&bitmap + 4);
        ((int*)&graphics)[1] = (int)GdipGetImageGraphicsContext(image, (Gdiplus.GpGraphics**)&graphics);
        SetSmoothingMode(&graphics, Gdiplus.SmoothingMode.SmoothingModeAntiAlias);
        SetInterpolationMode(&graphics, Gdiplus.InterpolationMode.InterpolationModeHighQualityBicubic);
        GdipCreateSolidFill(0xFFD32F2Fu, (Gdiplus.GpBrush**)((byte*)&disc + 4));
        GdipCreateSolidFill(0xFFFFFFFFu, (Gdiplus.GpBrush**)((byte*)&text + 4));
        FillEllipse(&graphics, &disc, 0, 0, size, size);
        GdipCreateFontFamilyFromName("Segoe UI", null, (Gdiplus.GpFontFamily**)&family);
        GdipCreateFont(*(Gdiplus.GpFontFamily**)&family, size * 0.6f, 1, 2, (Gdiplus.GpFont**)&font); // bold, pixels
        CreateStringFormat(&format, 0, 0);
        SetStringFormatAlignment(&format, Gdiplus.StringAlignment.StringAlignmentCenter);
        SetStringFormatLineAlignment(&format, Gdiplus.StringAlignment.StringAlignmentCenter);
        float* layout = stackalloc float[4] { 0f, 0f, size, size };
        GdipDrawString(*(Gdiplus.GpGraphics**)&graphics, count > 99 ? "99+" : count.ToString(), -1, *(Gdiplus.GpFont**)&font, layout, *(Gdiplus.GpStringFormat**)&format, *(Gdiplus.GpBrush**)((byte*)&text + 4));
        HICON__* icon = null;
        if (GetHicon(&bitmap, &icon) == Gdiplus.Status.Ok)
        {
            *((int*)((byte*)frame + 112)) = (int)icon;
            SendMessageW(*((int*)((byte*)frame + 4)), 128u, 0u, (int)icon); // WM_SETICON, ICON_SMALL
        }
        DeleteStringFormat(&format);
        DeleteFont(&font);
        DeleteFontFamily(&family);
        GdipDeleteBrush(*(Gdiplus.GpBrush**)((byte*)&text + 4));
        GdipDeleteBrush(*(Gdiplus.GpBrush**)((byte*)&disc + 4));
        DeleteGraphics(&graphics, 0u);
        GdipDisposeImage(image);
    }

    internal static unsafe void ClearBadge(CMainFrame* frame)
    {
        SendMessageW(*((int*)((byte*)frame + 4)), 128u, 0u, 0); // WM_SETICON, ICON_SMALL
        DestroyBadge(frame);
    }

    internal static unsafe void DestroyBadge(CMainFrame* frame)
    {
        int icon = *((int*)((byte*)frame + 112));
        if (icon != 0)
        {
            DestroyIcon((HICON__*)icon);
            *((int*)((byte*)frame + 112)) = 0;
        }
    }

    /// <summary>
    /// Flashes the taskbar button until the window comes to the foreground.
    /// </summary>
    internal static unsafe void FlashTaskbar(CMainFrame* frame)
    {
        int* info = stackalloc int[5] { 20, *((int*)((byte*)frame + 4)), 14, 0, 0 }; // FLASHW_TRAY | FLASHW_TIMERNOFG
        FlashWindowEx(info);
    }

    internal static unsafe void SendHeadsetInput(PCDirectoryApp* app, ushort deviceID, Jabra_HidInput translatedData, [MarshalAs(UnmanagedType.U1)] bool buttonInData)
    {
        SendHeadsetEvent(GetBrowserProcessHandler((lz*)((byte*)app + 120)), deviceID, translatedData.ToString(), buttonInData);
    }

    internal static unsafe void SendHeadsetDevice(PCDirectoryApp* app, ushort deviceId)
    {
        SendHeadsetEvent(GetBrowserProcessHandler((lz*)((byte*)app + 120)), deviceId, "DeviceAttached", true);
    }

    internal static List<ShareableWindow> ListShareableScreens()
    {
        var screens = new List<ShareableWindow>();
        EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (monitor, hdc, rect, data) =>
        {
            screens.Add(new ShareableWindow { Type = ShareableWindowType.Screen, Name = "Screen " + (screens.Count + 1), Handle = monitor });
            return true;
        }, IntPtr.Zero);
        return screens;
    }

    /// <summary>
    /// The visible top-level windows that have a title.
    /// </summary>
    internal static List<ShareableWindow> ListShareableTopLevelWindows()
    {
        var windows = new List<ShareableWindow>();
        EnumWindows((hwnd, data) =>
        {
            int length = GetWindowTextLengthW(hwnd);
            if (length > 0 && IsWindowVisible(hwnd))
            {
                var title = new StringBuilder(length + 1);
                GetWindowTextW(hwnd, title, title.Capacity);
                windows.Add(new ShareableWindow { Type = ShareableWindowType.Window, Name = title.ToString(), Handle = hwnd });
            }
            return true;
        }, IntPtr.Zero);
        return windows;
    }

    /// <summary>
    /// Loads wlanapi.dll into offset 0 and the WLAN functions into 4 to 20; without the library
    /// every slot stays 0.
    /// </summary>
    internal static unsafe void LoadWlanApi(WifiDetector* detector)
    {
        uint library = LoadLibraryW("wlanapi.dll");
        *((int*)detector) = (int)library;
        if (library != 0u)
        {
            *((int*)((byte*)detector + 4)) = (int)GetProcAddress(library, "WlanOpenHandle");
            *((int*)((byte*)detector + 8)) = (int)GetProcAddress(library, "WlanCloseHandle");
            *((int*)((byte*)detector + 12)) = (int)GetProcAddress(library, "WlanEnumInterfaces");
            *((int*)((byte*)detector + 16)) = (int)GetProcAddress(library, "WlanQueryInterface");
            *((int*)((byte*)detector + 20)) = (int)GetProcAddress(library, "WlanFreeMemory");
        }
    }
}
