// Stand-in for the CEF browser process and its web page, which are not rebuilt here: each command
// the module hands to the page (through the BrowserProcessHandler* at PCDirectoryApp +120) is
// written to Trace with its argument.
using System.Diagnostics;

internal unsafe partial class Module1
{
    private static void SendToPage(BrowserProcessHandler* handler, string command, object argument = null)
    {
        Trace.WriteLine(string.Format("browser {0:X}: {1} {2}", (long)handler, command, argument));
    }

    internal static void buh(BrowserProcessHandler* handler)
    {
        SendToPage(handler, "buh");
    }

    internal static void SetActive(BrowserProcessHandler* handler, bool active)
    {
        SendToPage(handler, "SetActive", active);
    }

    internal static void btq(BrowserProcessHandler* handler, WTL.CString* tag)
    {
        SendToPage(handler, "btq", new string((char*)(*(int*)tag)));
    }

    internal static void bts(BrowserProcessHandler* handler)
    {
        SendToPage(handler, "bts");
    }

    internal static void btj(BrowserProcessHandler* handler)
    {
        SendToPage(handler, "btj");
    }

    internal static void LoadURI(BrowserProcessHandler* handler, WTL.CString* uri)
    {
        SendToPage(handler, "LoadURI", new string((char*)(*(int*)uri)));
    }

    internal static void btt(BrowserProcessHandler* handler)
    {
        SendToPage(handler, "btt");
    }

    internal static void buy(BrowserProcessHandler* handler)
    {
        SendToPage(handler, "buy");
    }

    internal static void SendHeadsetEvent(BrowserProcessHandler* handler, int deviceID, string headsetEvent, bool value)
    {
        SendToPage(handler, "headset " + deviceID + " " + headsetEvent, value);
    }
}
