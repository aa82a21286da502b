using System;
using System.Runtime.InteropServices;
using System.Windows;

internal partial class Module1
{
    internal unsafe delegate int WindowProc(HWND__* hwnd, uint message, uint wParam, int lParam);

    // Kept here so the window procedure outlives the main frame window.
    private static WindowProc mainFrameProc;

    /// <summary>
    /// Starts the client: the WPF application for the popups and windows, the PCDirectoryApp, the
    /// main frame window at +124, and the page at the initial URL.
    /// </summary>
    [STAThread]
    internal static unsafe void Main()
    {
        var application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
        g_pcDirectoryApp = ConstructPCDirectoryApp();
        uint gdiplusToken;
        int* gdiplusInput = stackalloc int[4] { 1, 0, 0, 0 };
        GdiplusStartup(&gdiplusToken, gdiplusInput, null);

        mainFrameProc = MainFrameProc;
        HINSTANCE__* instance = GetModuleHandleW(null);
        fixed (char* className = "ZenreFenMainFrame")
        {
            // WNDCLASSEXW: size, window procedure, instance, background (COLOR_WINDOW + 1), class name.
            int* windowClass = stackalloc int[12];
            windowClass[0] = 48;
            windowClass[2] = (int)Marshal.GetFunctionPointerForDelegate(mainFrameProc);
            windowClass[5] = (int)instance;
            windowClass[8] = 6;
            windowClass[10] = (int)className;
            RegisterClassExW(windowClass);
        }
        CMainFrame* frame = (CMainFrame*)((byte*)g_pcDirectoryApp + 124);
        *((int*)((byte*)frame + 4)) = (int)CreateWindowExW(0u, "ZenreFenMainFrame", "ZenreFen Directory", 0x00CF0000u, int.MinValue, int.MinValue, int.MinValue, int.MinValue, null, null, instance, null); // WS_OVERLAPPEDWINDOW, CW_USEDEFAULT

        int uri = NewCString(GetPreferences((ex*)((byte*)g_pcDirectoryApp + 40)).GetInitialURL());
        LoadURI(g_pcDirectoryApp, (WTL.CString*)&uri);
        ReleaseStringData((WTL.CString*)&uri);

        ShowMainFrame(g_pcDirectoryApp, true);
        application.Run();
    }

    private static unsafe int MainFrameProc(HWND__* hwnd, uint message, uint wParam, int lParam)
    {
        if (message == 2u) // WM_DESTROY
        {
            int handled;
            OnDestroy((CMainFrame*)((byte*)g_pcDirectoryApp + 124), message, wParam, lParam, &handled);
            Application.Current.Shutdown();
            return 0;
        }
        if (message == 275u && wParam == 101u) // WM_TIMER set by StartTimerAfter
        {
            KillTimer(hwnd, 101u);
            cxc(g_pcDirectoryApp, 0.0);
            return 0;
        }
        return DefWindowProcW(hwnd, message, wParam, lParam);
    }
}
