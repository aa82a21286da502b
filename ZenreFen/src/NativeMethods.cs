/*
 * Declares native entry points as extern members of the partial Module1 class, which is marked
 * unsafe because many signatures take raw pointers. The user32, kernel32, gdi32, wtsapi32, gdiplus
 * and atlthunk imports use the default Winapi convention, while the msvcrt, libcef and WinSparkle
 * imports set Cdecl. Each import that marshals a string or StringBuilder names its CharSet.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

// The host entry points the client module calls: Windows, the C runtime, CEF, GDI+ and WinSparkle.
internal unsafe partial class Module1
{
    /// <summary>
    /// EnumDisplayMonitors calls this once per monitor with its handle, a device context, a pointer
    /// to the monitor's RECT and the dwData value given; returning false ends the enumeration
    /// early.
    /// </summary>
    internal delegate bool MonitorEnumProc(IntPtr monitor, IntPtr hdc, IntPtr rect, IntPtr data);
    /// <summary>
    /// EnumWindows calls this for each top-level window with the lParam passed to it. Returning
    /// false stops the walk, and EnumWindows then returns false too.
    /// </summary>
    internal delegate bool WindowEnumProc(IntPtr hwnd, IntPtr data);

    /// <summary>
    /// Both overloads bind the same export, so callers can pass the handle as an int or as a typed
    /// HWND__ pointer. The result is nonzero if the window was visible before the call.
    /// </summary>
    [DllImport("user32.dll")]
    internal static extern int ShowWindow(int hWnd, int nCmdShow);
    [DllImport("user32.dll")]
    internal static extern int ShowWindow(HWND__* hWnd, int nCmdShow);
    [DllImport("user32.dll")]
    internal static extern int IsIconic(HWND__* hWnd);
    [DllImport("user32.dll")]
    internal static extern int SetForegroundWindow(HWND__* hWnd);
    /// <summary>
    /// With a null lpTimerFunc, each expiry posts WM_TIMER to hWnd. Calling again with the same
    /// hWnd and nIDEvent replaces that timer, and KillTimer needs the same pair to stop it.
    /// </summary>
    [DllImport("user32.dll")]
    internal static extern uint SetTimer(HWND__* hWnd, uint nIDEvent, uint uElapse, void* lpTimerFunc);
    [DllImport("user32.dll")]
    internal static extern int KillTimer(HWND__* hWnd, uint uIDEvent);
    [DllImport("user32.dll")]
    internal static extern HMENU__* GetSystemMenu(HWND__* hWnd, int bRevert);
    [DllImport("user32.dll")]
    internal static extern int EnableMenuItem(HMENU__* hMenu, uint uIDEnableItem, uint uEnable);
    [DllImport("user32.dll")]
    internal static extern int CheckMenuRadioItem(uint hmenu, uint first, uint last, uint check, uint flags);
    [DllImport("user32.dll")]
    internal static extern int SetMenuItemInfoW(uint hmenu, uint item, int fByPositon, int* lpmii);
    [DllImport("user32.dll")]
    internal static extern int DestroyMenu(HMENU__* hMenu);
    [DllImport("user32.dll")]
    internal static extern int GetWindowPlacement(int hWnd, tagWINDOWPLACEMENT* lpwndpl);
    [DllImport("user32.dll")]
    internal static extern int SetWindowPlacement(int hWnd, tagWINDOWPLACEMENT* lpwndpl);
    [DllImport("user32.dll")]
    internal static extern int SetWindowTextW(int hWnd, int lpString);
    [DllImport("user32.dll")]
    internal static extern int SendMessageW(int hWnd, uint Msg, uint wParam, int lParam);
    [DllImport("user32.dll")]
    internal static extern int PostThreadMessageW(uint idThread, uint Msg, uint wParam, int lParam);
    /// <summary>
    /// When cchBufferMax is zero, lpBuffer receives a read-only pointer into the resource itself
    /// rather than a copy, and the return value is the string's length in characters; hence the
    /// char** parameter.
    /// </summary>
    [DllImport("user32.dll")]
    internal static extern int LoadStringW(HINSTANCE__* hInstance, uint uID, char** lpBuffer, int cchBufferMax);
    [DllImport("user32.dll")]
    internal static extern int FlashWindowEx(int* pfwi);
    [DllImport("user32.dll")]
    internal static extern int DestroyIcon(HICON__* hIcon);
    [DllImport("user32.dll")]
    internal static extern ushort RegisterClassExW(int* lpwcx);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    internal static extern HWND__* CreateWindowExW(uint dwExStyle, string lpClassName, string lpWindowName, uint dwStyle, int x, int y, int nWidth, int nHeight, HWND__* hWndParent, HMENU__* hMenu, HINSTANCE__* hInstance, void* lpParam);
    [DllImport("user32.dll")]
    internal static extern int DefWindowProcW(HWND__* hWnd, uint Msg, uint wParam, int lParam);
    [DllImport("user32.dll")]
    internal static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);
    /// <summary>
    /// Both enumerations run synchronously, so the delegate passed in only has to stay reachable
    /// until the call returns.
    /// </summary>
    [DllImport("user32.dll")]
    internal static extern bool EnumWindows(WindowEnumProc lpEnumFunc, IntPtr lParam);
    [DllImport("user32.dll")]
    internal static extern bool IsWindowVisible(IntPtr hWnd);
    /// <summary>
    /// The length excludes the terminating null, so GetWindowTextW needs an nMaxCount one larger: a
    /// 5-character title needs 6, and passing 5 returns only 4 characters.
    /// </summary>
    [DllImport("user32.dll")]
    internal static extern int GetWindowTextLengthW(IntPtr hWnd);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    internal static extern int GetWindowTextW(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

    /// <summary>
    /// Each Enter must be matched by a Leave on the same thread for the same section. The overloads
    /// take either a typed pointer or the section's address as an int.
    /// </summary>
    [DllImport("kernel32.dll")]
    internal static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);
    [DllImport("kernel32.dll")]
    internal static extern void EnterCriticalSection(int lpCriticalSection);
    [DllImport("kernel32.dll")]
    internal static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);
    [DllImport("kernel32.dll")]
    internal static extern void LeaveCriticalSection(int lpCriticalSection);
    /// <summary>
    /// Must succeed, returning nonzero, before the first Enter on that section; dwSpinCount sets
    /// how long a waiting thread spins before it blocks.
    /// </summary>
    [DllImport("kernel32.dll")]
    internal static extern int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* lpCriticalSection, uint dwSpinCount, uint Flags);
    [DllImport("kernel32.dll")]
    internal static extern uint GetLastError();
    /// <summary>
    /// Returns milliseconds since boot in 32 bits and wraps to zero after about 49.7 days. Unsigned
    /// subtraction still gives the right interval across one wrap: 5 minus 4294967290 gives 11.
    /// </summary>
    [DllImport("kernel32.dll")]
    internal static extern uint GetTickCount();
    [DllImport("kernel32.dll")]
    internal static extern int CloseHandle(uint hObject);
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    internal static extern uint LoadLibraryW(string lpLibFileName);
    /// <summary>
    /// Export names are ANSI, hence CharSet.Ansi. ExactSpelling stops the marshaler from also
    /// trying a GetProcAddressA entry. Zero means the export was not found.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
    internal static extern uint GetProcAddress(uint hModule, string lpProcName);
    [DllImport("kernel32.dll")]
    internal static extern int FreeLibrary(uint hLibModule);
    [DllImport("kernel32.dll")]
    internal static extern int InterlockedDecrement(uint Addend);
    /// <summary>
    /// Called first with cbMultiByte zero, it returns the number of bytes required. Passing -1 as
    /// cchWideChar counts the terminating null in that total.
    /// </summary>
    [DllImport("kernel32.dll")]
    internal static extern int WideCharToMultiByte(uint CodePage, uint dwFlags, char* lpWideCharStr, int cchWideChar, sbyte* lpMultiByteStr, int cbMultiByte, sbyte* lpDefaultChar, int* lpUsedDefaultChar);
    [DllImport("kernel32.dll")]
    internal static extern HINSTANCE__* GetModuleHandleW(char* lpModuleName);
    [DllImport("kernel32.dll")]
    internal static extern void* FindResourceExW(HINSTANCE__* hModule, char* lpType, char* lpName, ushort wLanguage);

    [DllImport("gdi32.dll")]
    internal static extern int DeleteObject(void* ho);

    [DllImport("wtsapi32.dll")]
    internal static extern int WTSUnRegisterSessionNotification(HWND__* hWnd);

    [DllImport("gdiplus.dll")]
    internal static extern void GdipFree(void* ptr);
    /// <summary>
    /// Each Gdip creator writes the new object through its double-pointer argument and returns Ok
    /// on success. The object then needs its matching Delete or Dispose call, here
    /// GdipDeleteStringFormat.
    /// </summary>
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipCreateStringFormat(int formatAttributes, ushort language, Gdiplus.GpStringFormat** format);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipDeleteStringFormat(Gdiplus.GpStringFormat* format);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipSetStringFormatAlign(Gdiplus.GpStringFormat* format, Gdiplus.StringAlignment align);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipSetStringFormatLineAlign(Gdiplus.GpStringFormat* format, Gdiplus.StringAlignment align);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipSetInterpolationMode(Gdiplus.GpGraphics* graphics, Gdiplus.InterpolationMode interpolationMode);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipSetSmoothingMode(Gdiplus.GpGraphics* graphics, Gdiplus.SmoothingMode smoothingMode);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipFillEllipseI(Gdiplus.GpGraphics* graphics, Gdiplus.GpBrush* brush, int x, int y, int width, int height);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipDrawImageRectI(Gdiplus.GpGraphics* graphics, Gdiplus.GpImage* image, int x, int y, int width, int height);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipDeleteFontFamily(Gdiplus.GpFontFamily* fontFamily);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipDeleteFont(Gdiplus.GpFont* font);
    /// <summary>
    /// On success the caller owns the icon and must release it with DestroyIcon.
    /// </summary>
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipCreateHICONFromBitmap(Gdiplus.GpBitmap* bitmap, HICON__** hbmReturn);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipDeleteGraphics(Gdiplus.GpGraphics* graphics);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdiplusStartup(uint* token, int* input, void* output);
    /// <summary>
    /// stride is the byte distance between rows: at 4 bytes per pixel, a 16-pixel-wide bitmap needs
    /// 64. A null scan0 lets GDI+ allocate the pixels itself.
    /// </summary>
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipCreateBitmapFromScan0(int width, int height, int stride, int format, byte* scan0, Gdiplus.GpBitmap** bitmap);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipGetImageGraphicsContext(Gdiplus.GpImage* image, Gdiplus.GpGraphics** graphics);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipDisposeImage(Gdiplus.GpImage* image);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipCreateSolidFill(uint color, Gdiplus.GpBrush** brush);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipDeleteBrush(Gdiplus.GpBrush* brush);
    [DllImport("gdiplus.dll", CharSet = CharSet.Unicode)]
    internal static extern Gdiplus.Status GdipCreateFontFamilyFromName(string name, void* fontCollection, Gdiplus.GpFontFamily** fontFamily);
    [DllImport("gdiplus.dll")]
    internal static extern Gdiplus.Status GdipCreateFont(Gdiplus.GpFontFamily* fontFamily, float emSize, int style, int unit, Gdiplus.GpFont** font);
    /// <summary>
    /// A length of -1 draws up to the terminating null. layoutRect points to four floats (x, y,
    /// width and height), and the string format aligns the text inside that box.
    /// </summary>
    [DllImport("gdiplus.dll", CharSet = CharSet.Unicode)]
    internal static extern Gdiplus.Status GdipDrawString(Gdiplus.GpGraphics* graphics, string text, int length, Gdiplus.GpFont* font, float* layoutRect, Gdiplus.GpStringFormat* stringFormat, Gdiplus.GpBrush* brush);

    /// <summary>
    /// Memory from malloc, calloc and _recalloc here must go back through this same free. calloc
    /// zeroes num times size bytes.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void* malloc(uint size);
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void free(void* memblock);
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void* calloc(uint num, uint size);
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void* _recalloc(void* memblock, uint num, uint size);
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void* memmove(void* dest, void* src, uint count);
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int vswprintf_s(char* buffer, uint numberOfElements, char* format, sbyte* argptr);
    /// <summary>
    /// Returns 0 both for a zero and for text that does not start with a number, so a zero result
    /// alone cannot tell them apart.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int _wtoi(char* str);
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int iswdigit(char c);
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    /// <summary>
    /// A nonzero copy makes CEF allocate its own copy of src. With zero, output points at src,
    /// which must then outlive it. cef_string_utf16_clear releases whatever output holds.
    /// </summary>
    [DllImport("libcef.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int cef_string_utf16_set(char* src, uint src_len, _cef_string_utf16_t* output, int copy);
    [DllImport("libcef.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void cef_string_utf16_clear(_cef_string_utf16_t* str);

    [DllImport("WinSparkle.dll", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void win_sparkle_cleanup();

    [DllImport("atlthunk.dll")]
    internal static extern void AtlThunk_FreeData(void* pThunkData);
}
