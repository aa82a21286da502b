// Native types of the client module, declared only by the size the managed code needs.
using System.Runtime.InteropServices;

/// <summary>
/// Has no fields, so sizeof gives 1 byte whatever the native object's size. Pointers to it can be
/// passed along, but stepping or indexing them would move one byte at a time.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct BrowserProcessHandler
{
}

[StructLayout(LayoutKind.Sequential, Size = 140)]
internal partial struct CMainFrame
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CWindowSettings
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefBeforeDownloadCallback
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefBrowser
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefBrowserHost
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefBrowserProcessHandler
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefClient
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefCompletionCallback
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefContextMenuHandler
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefCookieManager
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefDisplayHandler
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefDownloadHandler
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefDownloadItem
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefDownloadItemCallback
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefFrame
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefKeyboardHandler
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefLifeSpanHandler
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefListValue
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefLoadHandler
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefMenuModel
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefMessageRouterRendererSide
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefProcessMessage
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefRefCount
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefRenderProcessHandler
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefRequest
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefRequestHandler
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefSize
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefV8Context
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefV8Handler
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CefV8Value
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct CookieFlushCompletion
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct DumbClient
{
}

/// <summary>
/// HICON__, HINSTANCE__, HMENU__ and HWND__ give each handle kind its own pointer type, so the
/// Module1 imports reject, for example, an HMENU__* where an HWND__* is expected.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct HICON__
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct HINSTANCE__
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct HMENU__
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct HWND__
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct IPCDirectoryApplicationMethods
{
}

[StructLayout(LayoutKind.Sequential, Size = 268)]
internal partial struct PCDirectoryApp
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct RenderProcessHandler
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct WifiDetector
{
}

/// <summary>
/// EnterCriticalSection, LeaveCriticalSection and InitializeCriticalSectionEx take pointers to this
/// type. Since it has no fields, memory for a section has to be reserved at the native structure's
/// size, not at sizeof(_RTL_CRITICAL_SECTION).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct _RTL_CRITICAL_SECTION
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct _TBBUTTON
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct _cef_browser_settings_t
{
}

/// <summary>
/// Target of cef_string_utf16_set and cef_string_utf16_clear. With no fields declared, its contents
/// cannot be read through this type.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct _cef_string_utf16_t
{
}

/// <summary>
/// Size = 12 makes sizeof(cl) 12 even with no fields, so a cl embedded in another struct or
/// allocated by value takes 12 bytes. Changing the number shifts every layout that contains one.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct cl
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct cn
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct co
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct cq
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct ct
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct cu
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct cv
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct cy
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct du
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct dv
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct eb
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct ec
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct eh
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct eu
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct ex
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct fn
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct fr
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct ft
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct fu
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct in6_addr
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct lz
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct ml
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct mm
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct nk
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct nl
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct nm
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct od
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct ol
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct pg
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct ph
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct pi
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct pj
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct pk
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct pl
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct pm
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct pn
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct po
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct pp
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct pq
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct pr
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct ps
{
}

[StructLayout(LayoutKind.Sequential)]
internal struct pu
{
}

/// <summary>
/// A tagMSG pointer can be handed to native code, but none of its fields can be read here since
/// none are declared.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct tagMSG
{
}

/// <summary>
/// Passed by pointer to GetWindowPlacement and SetWindowPlacement, which read or fill the native
/// structure at that address.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct tagWINDOWPLACEMENT
{
}

/// <summary>
/// Callback is nested, so code names it CefMessageRouterBrowserSide.Callback; the outer struct has
/// no fields of its own.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct CefMessageRouterBrowserSide
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct Callback
    {
    }
}

/// <summary>
/// Implicit numbering gives LOGSEVERITY_DEFAULT 0 through LOGSEVERITY_FATAL 5, and
/// LOGSEVERITY_DISABLE is pinned at 99. Inserting a member before FATAL would renumber the members
/// after it, while DISABLE would keep 99.
/// </summary>
internal enum cef_log_severity_t
{
    LOGSEVERITY_DEFAULT,
    LOGSEVERITY_VERBOSE,
    LOGSEVERITY_INFO,
    LOGSEVERITY_WARNING,
    LOGSEVERITY_ERROR,
    LOGSEVERITY_FATAL,
    LOGSEVERITY_DISABLE = 99
}

/// <summary>
/// Implicit values run in declaration order, from 0 for TS_ABNORMAL_TERMINATION to 3 for
/// TS_PROCESS_OOM.
/// </summary>
internal enum cef_termination_status_t
{
    TS_ABNORMAL_TERMINATION,
    TS_PROCESS_WAS_KILLED,
    TS_PROCESS_CRASHED,
    TS_PROCESS_OOM
}

/// <summary>
/// Every value is implicit and sequential, from Undefined at 0 to HeadsetConnection at 33, so
/// inserting or reordering members renumbers all later inputs.
/// </summary>
internal enum Jabra_HidInput
{
    Undefined,
    OffHook,
    Mute,
    Flash,
    Redial,
    /// <summary>
    /// Key0 is 5, so digit n maps to 5 + n: Key7 is 12 and Key9 is 14, and KeyStar follows at 15.
    /// </summary>
    Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
    KeyStar,
    KeyPound,
    KeyClear,
    Online,
    SpeedDial,
    VoiceMail,
    LineBusy,
    RejectCall,
    OutOfRange,
    PseudoOffHook,
    Button1,
    Button2,
    Button3,
    VolumeUp,
    VolumeDown,
    FireAlarm,
    JackConnection,
    QDConnection,
    HeadsetConnection
}

namespace std
{
    /// <summary>
    /// The std namespace here is an ordinary C# namespace. Its types are reached as std.ci and so
    /// on, and stay separate from any global type with the same name.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ci
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ee
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ej
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct el
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct em
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct eo
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ew
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct forward_iterator_tag
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gf
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gh
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gi
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gj
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gk
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gl
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct go
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gp
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gq
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gs
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gt
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gu
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gw
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gx
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gy
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ha
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct hb
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ld
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct mo
    {
    }

    /// <summary>
    /// Size = 4 fixes sizeof(std.nf) at 4 bytes despite the empty body.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct nf
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct nh
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ni
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct no
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct np
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct nq
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct oe
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct oo
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct op
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct oq
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct os
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct pc
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct py
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct pz
    {
    }

    /// <summary>
    /// gm and gn each declare their own nested _Bxty. The two are distinct types, written
    /// std.gm._Bxty and std.gn._Bxty.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct gm
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct _Bxty
        {
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct gn
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct _Bxty
        {
        }
    }
}

namespace WTL
{
    /// <summary>
    /// Like the other WTL types here, it declares no fields, so sizeof is 1 and nothing about it
    /// can be read from managed code except its type identity.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CMessageLoop
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CRect
    {
    }

    /// <summary>
    /// Despite the name, this is a one-byte struct with no fields; it does not marshal as text and
    /// cannot be passed where a string is expected.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CString
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CWindowCreateCriticalSectionLock
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ez
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct mc
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct mn
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct mp
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ng
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct nn
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CUpdateUIBase
    {
        /// <summary>
        /// Size = 8 and Size = 4 give these nested types fixed footprints, so an array of n
        /// _AtlUpdateUIData entries spans 8n bytes: 3 entries take 24.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct _AtlUpdateUIData
        {
        }

        [StructLayout(LayoutKind.Sequential, Size = 4)]
        internal struct _AtlUpdateUIMap
        {
        }
    }
}

namespace ATL
{
    /// <summary>
    /// Named ATL.CComCriticalSection from other code; with no fields, sizeof gives 1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CComCriticalSection
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CWindow
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct CWndProcThunk
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct dx
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct fa
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct fb
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct fc
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct fd
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct fe
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ff
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct fg
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct fk
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct hc
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct md
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct me
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct mi
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct mj
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct mk
    {
    }
}

namespace Gdiplus
{
    /// <summary>
    /// Size = 12 gives Bitmap and Brush a 12-byte footprint, while Graphics, Font, FontFamily and
    /// StringFormat below are 8 bytes. These sizes set how much space a value of each type takes in
    /// any containing struct or stackalloc.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct Bitmap
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct Brush
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct Graphics
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct Font
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct FontFamily
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct StringFormat
    {
    }

    /// <summary>
    /// GpBitmap through GpStringFormat are the pointer types that the flat GDI+ imports in Module1
    /// create, use and delete; GDI+ allocates the objects they point to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct GpBitmap
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GpBrush
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GpFont
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GpFontFamily
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GpGraphics
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GpImage
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GpStringFormat
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct Image
    {
    }

    /// <summary>
    /// Only Ok is named. Any other status a GDI+ call returns still converts to this enum as its
    /// raw number, so success checks must compare with Ok rather than match named failures.
    /// </summary>
    internal enum Status
    {
        Ok = 0
    }

    /// <summary>
    /// Values follow declaration order (Near 0, Center 1, Far 2) and are passed straight to
    /// GdipSetStringFormatAlign and GdipSetStringFormatLineAlign, so the order must stay.
    /// </summary>
    internal enum StringAlignment
    {
        StringAlignmentNear,
        StringAlignmentCenter,
        StringAlignmentFar
    }

    /// <summary>
    /// Only two modes are named. The explicit 7 keeps HighQualityBicubic at the number GDI+ uses,
    /// even though the values in between are left out.
    /// </summary>
    internal enum InterpolationMode
    {
        InterpolationModeDefault,
        InterpolationModeHighQualityBicubic = 7
    }

    /// <summary>
    /// As above, the explicit 4 for SmoothingModeAntiAlias keeps the GDI+ number while skipping the
    /// unnamed modes.
    /// </summary>
    internal enum SmoothingMode
    {
        SmoothingModeDefault,
        SmoothingModeAntiAlias = 4
    }
}

namespace i3qos
{
    /// <summary>
    /// Reached as i3qos.IpAddress; like its neighbour QosDriver, it declares no fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct IpAddress
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct QosDriver
    {
        /// <summary>
        /// Nested in QosDriver, so it is written i3qos.QosDriver.QosFlowFilter.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct QosFlowFilter
        {
        }
    }
}

namespace msclr.delegate_map.@internal
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct ma
    {
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct mb
    {
    }
}
