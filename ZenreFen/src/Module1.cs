/*
 * Supplies low-level helpers that work on raw memory, treating every pointer as a 32-bit integer
 * and reaching fields by fixed byte offsets. Allocate and Deallocate form a matched pair that the
 * list, map and set node helpers use for their nodes. The WTL string helpers share a
 * reference-counted block and a shared empty string, so releasing and emptying must go through the
 * same header check. The browser callbacks only release the browser reference they receive, and
 * the handle helpers keep GCHandles stored as integers inside native slots.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal unsafe partial class Module1
{
    /// <summary>
    /// HRESULT codes passed to AtlThrow when memcpy_s reports an error in AllocCopy or ConcatCopy.
    /// </summary>
    private const int HResultOutOfMemory = -2147024882;
    private const int HResultInvalidArgument = -2147024809;
    private const int HResultFail = -2147467259;
    /// <summary>
    /// errno values compared with memcpy_s results; ErrnoTruncate is accepted as success alongside
    /// zero.
    /// </summary>
    private const int ErrnoNoMemory = 12;
    private const int ErrnoInvalid = 22;
    private const int ErrnoRange = 34;
    private const int ErrnoTruncate = 80;
    /// <summary>
    /// Posted by OnCookieFlushComplete so that the target thread's message loop ends.
    /// </summary>
    private const uint WindowMessageQuit = 18u;

    internal static void* Allocate(uint count, uint size, [MarshalAs(UnmanagedType.U1)] bool tryAlignedAllocation)
    {
        // A zero count yields null without allocating, and Deallocate passes that null straight to
        // delete.
        if (count == 0u)
        {
            return null;
        }
        // Rejects count * size products that would wrap past uint.MaxValue, for example count
        // 0x10000 with size 0x10000.
        if (uint.MaxValue / size < count)
        {
            ThrowBadArrayNewLength();
        }
        void* block;
        uint byteCount = count * size;
        // Only blocks of 4096 bytes or more are aligned, and Deallocate uses the same 4096-byte
        // test to pick its path. A large block must therefore come from here with
        // tryAlignedAllocation true.
        if (tryAlignedAllocation && 4096u <= byteCount)
        {
            uint rawBlock;
            // The 35 extra bytes give up to 31 bytes of alignment slack plus 4 bytes to store the
            // raw pointer; the next check catches a wrap of the addition.
            uint paddedCount = byteCount + 35u;
            if (paddedCount <= byteCount)
            {
                ThrowBadArrayNewLength();
            }
            rawBlock = (uint)@new(paddedCount);
            if (rawBlock == 0u)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            // Rounds up to a 32-byte boundary that leaves at least 4 bytes below it. For raw
            // 0x1000 the block is 0x1020 (offset 32); for raw 0x101C it is 0x1040 (offset 36 minus
            // 4, so 36 is impossible); offsets always fall between 4 and 35.
            block = (void*)((rawBlock + 35u) & 0xFFFFFFE0u);
            *(int*)((byte*)block - 4) = (int)rawBlock;
        }
        else
        {
            block = @new(byteCount);
            if (block == null)
            {
                _invalid_parameter_noinfo_noreturn();
            }
        }
        return block;
    }

    /// <summary>
    /// Must receive the same count and size that were given to Allocate, because the product alone
    /// decides whether the stored raw pointer is read.
    /// </summary>
    internal static void Deallocate(void* pointer, uint count, uint size)
    {
        if (count > uint.MaxValue / size)
        {
            _invalid_parameter_noinfo_noreturn();
        }
        // Undoes the aligned layout: the pointer must be 32-byte aligned, and the raw pointer
        // stored 4 bytes below it must lie 4 to 35 bytes lower, the range Allocate can produce.
        // Only then is the raw block deleted.
        if (4096u <= count * size)
        {
            if (((uint)pointer & 31u) != 0u)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            uint rawBlock = (uint)(*(int*)((byte*)pointer - 4));
            if (!(rawBlock < (uint)pointer))
            {
                _invalid_parameter_noinfo_noreturn();
            }
            uint offset = (uint)pointer - rawBlock;
            if (4u > offset)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            if (offset > 35u)
            {
                _invalid_parameter_noinfo_noreturn();
            }
            pointer = (void*)rawBlock;
        }
        delete(pointer);
    }

    /// <summary>
    /// Clears the eight string fields of the settings block at these fixed byte offsets; the other
    /// fields are left as they are.
    /// </summary>
    internal static void ClearBrowserSettings(_cef_browser_settings_t* settings)
    {
        cef_string_utf16_clear((_cef_string_utf16_t*)((byte*)settings + 8));
        cef_string_utf16_clear((_cef_string_utf16_t*)((byte*)settings + 20));
        cef_string_utf16_clear((_cef_string_utf16_t*)((byte*)settings + 32));
        cef_string_utf16_clear((_cef_string_utf16_t*)((byte*)settings + 44));
        cef_string_utf16_clear((_cef_string_utf16_t*)((byte*)settings + 56));
        cef_string_utf16_clear((_cef_string_utf16_t*)((byte*)settings + 68));
        cef_string_utf16_clear((_cef_string_utf16_t*)((byte*)settings + 96));
        cef_string_utf16_clear((_cef_string_utf16_t*)((byte*)settings + 180));
    }

    /// <summary>
    /// Adds -1 through AtomicAdd and reports true when the result is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ReleaseRefCount(CefRefCount* refCount)
    {
        return AtomicAdd((int*)refCount, -1) == 0;
    }

    /// <summary>
    /// Each handler callback from here on does nothing but release the browser reference it was
    /// handed. Any that return bool return false, which leaves the event to CEF's default handling.
    /// </summary>
    internal static void OnTitleChange(CefDisplayHandler* handler, cn* browser, cl* title)
    {
        ReleaseRefPtr(browser);
    }

    internal static void OnFaviconUrlChange(CefDisplayHandler* handler, cn* browser, std.ld* iconUrls)
    {
        ReleaseRefPtr(browser);
    }

    internal static void OnFullscreenModeChange(CefDisplayHandler* handler, cn* browser, [MarshalAs(UnmanagedType.U1)] bool fullscreen)
    {
        ReleaseRefPtr(browser);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool OnTooltip(CefDisplayHandler* handler, cn* browser, cl* text)
    {
        ReleaseRefPtr(browser);
        return false;
    }

    internal static void OnStatusMessage(CefDisplayHandler* handler, cn* browser, cl* value)
    {
        ReleaseRefPtr(browser);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool OnConsoleMessage(CefDisplayHandler* handler, cn* browser, cef_log_severity_t level, cl* message, cl* source, int line)
    {
        ReleaseRefPtr(browser);
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool OnAutoResize(CefDisplayHandler* handler, cn* browser, CefSize* newSize)
    {
        ReleaseRefPtr(browser);
        return false;
    }

    internal static void OnLoadingProgressChange(CefDisplayHandler* handler, cn* browser, double progress)
    {
        ReleaseRefPtr(browser);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool OnPreKeyEvent(CefKeyboardHandler* handler, cn* browser, cv* keyEvent, tagMSG* osEvent, bool* isKeyboardShortcut)
    {
        ReleaseRefPtr(browser);
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool OnKeyEvent(CefKeyboardHandler* handler, cn* browser, cv* keyEvent, tagMSG* osEvent)
    {
        ReleaseRefPtr(browser);
        return false;
    }

    internal static void OnAfterCreated(CefLifeSpanHandler* handler, cn* browser)
    {
        ReleaseRefPtr(browser);
    }

    /// <summary>
    /// Returning false does not block the close.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool DoClose(CefLifeSpanHandler* handler, cn* browser)
    {
        ReleaseRefPtr(browser);
        return false;
    }

    internal static void OnBeforeClose(CefLifeSpanHandler* handler, cn* browser)
    {
        ReleaseRefPtr(browser);
    }

    internal static void OnLoadingStateChange(CefLoadHandler* handler, cn* browser, [MarshalAs(UnmanagedType.U1)] bool isLoading, [MarshalAs(UnmanagedType.U1)] bool canGoBack, [MarshalAs(UnmanagedType.U1)] bool canGoForward)
    {
        ReleaseRefPtr(browser);
    }

    internal static void OnProtocolExecution(CefRequestHandler* handler, cn* browser, cl* url, bool* allowOsExecution)
    {
        ReleaseRefPtr(browser);
    }

    internal static void OnPluginCrashed(CefRequestHandler* handler, cn* browser, cl* pluginPath)
    {
        ReleaseRefPtr(browser);
    }

    internal static void OnRenderViewReady(CefRequestHandler* handler, cn* browser)
    {
        ReleaseRefPtr(browser);
    }

    internal static void OnRenderProcessTerminated(CefRequestHandler* handler, cn* browser, cef_termination_status_t status)
    {
        ReleaseRefPtr(browser);
    }

    /// <summary>
    /// Does nothing; InitCriticalSection performs the actual initialization.
    /// </summary>
    internal static void ConstructCriticalSection(ATL.CComCriticalSection* section)
    {
    }

    internal static int InitCriticalSection(ATL.CComCriticalSection* section)
    {
        uint error;
        int result = 0;
        // InitializeCriticalSectionEx returning zero signals failure; on success the method returns 0.
        if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)section, 0u, 0u) == 0)
        {
            error = GetLastError();
            uint hresult;
            if ((int)error <= 0)
            {
                hresult = error;
            }
            else
            {
                // Converts a positive Win32 error into an HRESULT by keeping its low 16 bits under
                // 0x80070000, so error 8 becomes 0x80070008; zero or negative values pass through
                // unchanged.
                hresult = error & 65535u | 2147942400u;
            }
            result = (int)hresult;
        }
        return result;
    }

    /// <summary>
    /// Registers OnExit with _atexit_m so that it runs when the module exits.
    /// </summary>
    internal static void RegisterAtExit()
    {
        _atexit_m((delegate*<void>)&OnExit);
    }

    internal static int FormatString(char* buffer, uint bufferLength, char* format, sbyte* args)
    {
        return vswprintf_s(buffer, bufferLength, format, args);
    }

    /// <summary>
    /// Offsets 4 and 12 are the top and bottom of the rectangle. Bottom is shifted by the same
    /// amount before top is overwritten, which keeps the height: top 10 and bottom 50 moved to y 30
    /// become top 30 and bottom 70.
    /// </summary>
    internal static void MoveRectToY(WTL.CRect* rect, int y)
    {
        *(int*)((byte*)rect + 12) = *(int*)((byte*)rect + 12) + (y - *(int*)((byte*)rect + 4));
        *(int*)((byte*)rect + 4) = y;
    }

    /// <summary>
    /// Unlike EmptyString, leaves the object pointing at the possibly freed data, so it suits
    /// destruction rather than reuse.
    /// </summary>
    internal static void ReleaseStringData(WTL.CString* str)
    {
        uint data = (uint)(*(int*)str);
        // The data pointer sits 12 bytes past its header, and the reference count is at the start
        // of that header. A header at EmptyStringHeader is never counted down. Any other header is
        // freed through FreeStringBlock once its count drops to zero or below.
        if (!((int)(data - 12u) == (nint)EmptyStringHeader) && InterlockedDecrement(data - 12u) <= 0)
        {
            FreeStringBlock(*(int*)str - 12);
        }
    }

    /// <summary>
    /// Builds dest with copyLength characters taken from str starting at copyIndex, plus room for
    /// extraLength more. It returns 1 on success and 0 when the length check or AllocBuffer fails.
    /// </summary>
    internal static int AllocCopy(WTL.CString* str, WTL.CString* dest, int copyLength, int copyIndex, int extraLength)
    {
        int newLength;
        int result = 0;
        newLength = copyLength + extraLength;
        // A total of zero shares the empty string data instead of allocating.
        if (newLength == 0)
        {
            *(int*)dest = EmptyStringData;
            result = 1;
        }
        else if (newLength >= copyLength && AllocBuffer(dest, newLength) != 0)
        {
            void* source = (void*)(copyIndex * 2 + *(int*)str);
            // Capacity is newLength * 2 + 2 bytes, room for a terminator. With copyLength 5 and
            // extraLength 3 it is 18 bytes, and 10 bytes are copied from index copyIndex * 2 bytes
            // into str.
            int error = memcpy_s((void*)*(int*)dest, (uint)(newLength * 2 + 2), source, (uint)(copyLength << 1));
            if (error == ErrnoNoMemory)
            {
                AtlThrow(HResultOutOfMemory);
            }
            // Out-of-memory also reaches this branch, so AtlThrow is called first with the
            // out-of-memory code and then with the invalid-argument code.
            if (error == ErrnoNoMemory || error == ErrnoInvalid || error == ErrnoRange)
            {
                AtlThrow(HResultInvalidArgument);
                result = 1;
            }
            else if (error == 0 || error == ErrnoTruncate)
            {
                result = 1;
            }
            else
            {
                AtlThrow(HResultFail);
            }
        }
        return result;
    }

    /// <summary>
    /// Fills str with the first string followed by the second. It returns 1 on success or an empty
    /// result, and 0 when the lengths overflow or AllocBuffer fails.
    /// </summary>
    internal static int ConcatCopy(WTL.CString* str, int firstLength, char* firstData, int secondLength, char* secondData)
    {
        int newLength;
        int result = 1;
        newLength = firstLength + secondLength;
        // Both comparisons must hold to rule out overflow; a zero total leaves str untouched and
        // still reports success.
        if (newLength >= firstLength && newLength >= secondLength)
        {
            if (newLength == 0)
            {
                return result;
            }
            result = AllocBuffer(str, newLength);
            if (result == 0)
            {
                return result;
            }
            int error = memcpy_s((void*)*(int*)str, (uint)(newLength * 2 + 2), (void*)firstData, (uint)(firstLength * 2));
            if (error == ErrnoNoMemory)
            {
                AtlThrow(HResultOutOfMemory);
            }
            if (error == ErrnoNoMemory || error == ErrnoInvalid || error == ErrnoRange)
            {
                AtlThrow(HResultInvalidArgument);
            }
            else if (error != 0 && error != ErrnoTruncate)
            {
                AtlThrow(HResultFail);
                return 0;
            }
            // The second part starts firstLength characters in, with the remaining capacity. For 3
            // and 4 characters it writes 8 bytes at byte offset 6 into a 10-byte window.
            error = memcpy_s((void*)(firstLength * 2 + *(int*)str), (uint)((newLength - firstLength) * 2 + 2), (void*)secondData, (uint)(secondLength << 1));
            if (error == 0 || error == ErrnoTruncate)
            {
                return result;
            }
            if (error == ErrnoNoMemory)
            {
                AtlThrow(HResultOutOfMemory);
            }
            if (error == ErrnoNoMemory || error == ErrnoInvalid || error == ErrnoRange)
            {
                AtlThrow(HResultInvalidArgument);
            }
            AtlThrow(HResultFail);
            AtlThrow(HResultFail);
        }
        result = 0;
        return result;
    }

    /// <summary>
    /// Drops this object's reference and points it at the shared empty data. An object already on
    /// the empty header is left as it is.
    /// </summary>
    internal static void EmptyString(WTL.CString* str)
    {
        uint data = (uint)(*(int*)str);
        if (!((int)(data - 12u) == (nint)EmptyStringHeader))
        {
            if (InterlockedDecrement(data - 12u) <= 0)
            {
                FreeStringBlock(*(int*)str - 12);
            }
            *(int*)str = EmptyStringData;
        }
    }

    /// <summary>
    /// Returns iswdigit's result, where nonzero means a decimal digit.
    /// </summary>
    internal static int IsDigit([MarshalAs(UnmanagedType.U2)] char ch)
    {
        return iswdigit(ch);
    }

    /// <summary>
    /// Returns _wtoi's result, which is 0 when the text starts with no digits.
    /// </summary>
    internal static int ParseInt(char* text)
    {
        return _wtoi(text);
    }

    /// <summary>
    /// The reference count sits 4 bytes before this object, and 8 bytes before the objects of the
    /// two later AddRef overloads.
    /// </summary>
    internal static void AddRef(DumbClient* client)
    {
        AtomicAdd((int*)((byte*)client - 4), 1);
    }

    internal static void AddRef(BrowserProcessHandler* handler)
    {
        AtomicAdd((int*)((byte*)handler - 8), 1);
    }

    internal static void DestroyHandler(CefClient* handler)
    {
    }

    internal static void DestroyHandler(CefDisplayHandler* handler)
    {
    }

    internal static void DestroyHandler(CefLifeSpanHandler* handler)
    {
    }

    internal static void DestroyHandler(CefLoadHandler* handler)
    {
    }

    internal static void DestroyHandler(CefRequestHandler* handler)
    {
    }

    internal static void DestroyHandler(CefContextMenuHandler* handler)
    {
    }

    internal static void DestroyHandler(CefKeyboardHandler* handler)
    {
    }

    internal static void DestroyHandler(CefDownloadHandler* handler)
    {
    }

    /// <summary>
    /// Ends the message loop of the thread whose id is stored at offset 8 by posting the quit
    /// message to it.
    /// </summary>
    internal static void OnCookieFlushComplete(CookieFlushCompletion* completion)
    {
        PostThreadMessageW((uint)(*(int*)((byte*)completion + 8)), WindowMessageQuit, 0u, 0);
    }

    internal static void AddRef(CookieFlushCompletion* completion)
    {
        AtomicAdd((int*)((byte*)completion - 8), 1);
    }

    internal static void DestroyHandler(CefCompletionCallback* callback)
    {
    }

    internal static void DestroyStream(std.ee* stream)
    {
        std.ee* ios = (std.ee*)((byte*)stream + 104);
        // Works on the subobject at offset 104, calling DestroyBasicIos before DestroyIosBase.
        DestroyBasicIos(ios);
        DestroyIosBase((std.gi*)ios);
    }

    /// <summary>
    /// The slot holds a GCHandle as a 32-bit integer. A target that is not a Preferences makes the
    /// cast throw InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal static IxraVan.Preferences GetPreferences(ex* root)
    {
        IntPtr pointer = new IntPtr(*(int*)root);
        GCHandle handle = (GCHandle)pointer;
        return (IxraVan.Preferences)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeHandle(ex* root)
    {
        // Frees the handle and zeroes the slot, so the slot must not be read through
        // GetPreferences again until it is reassigned.
        IntPtr pointer = new IntPtr(*(int*)root);
        GCHandle handle = (GCHandle)pointer;
        handle.Free();
        *(int*)root = 0;
    }

    /// <summary>
    /// Allocates a new handle to the same target, so root and source each own a handle and each
    /// needs its own FreeHandle.
    /// </summary>
    internal static ex* AssignHandle(ex* root, ex* source)
    {
        IntPtr pointer = new IntPtr(*(int*)source);
        IntPtr copy;
        GCHandle handle = (GCHandle)pointer;
        copy = (IntPtr)GCHandle.Alloc(handle.Target);
        *(int*)root = (int)copy.ToPointer();
        return root;
    }

    /// <summary>
    /// Same handle layout as the ex slot, but returns the target uncast.
    /// </summary>
    [SecuritySafeCritical]
    internal static object GetTarget(ec* root)
    {
        IntPtr pointer = new IntPtr(*(int*)root);
        GCHandle handle = (GCHandle)pointer;
        return handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeHandle(ec* root)
    {
        IntPtr pointer = new IntPtr(*(int*)root);
        GCHandle handle = (GCHandle)pointer;
        handle.Free();
        *(int*)root = 0;
    }

    internal static ec* AssignHandle(ec* root, ec* source)
    {
        IntPtr pointer = new IntPtr(*(int*)source);
        IntPtr copy;
        GCHandle handle = (GCHandle)pointer;
        copy = (IntPtr)GCHandle.Alloc(handle.Target);
        *(int*)root = (int)copy.ToPointer();
        return root;
    }

    /// <summary>
    /// Frees the data block when there is one, and always zeroes the two fields at offsets 4 and 8
    /// that accompany it.
    /// </summary>
    internal static void ClearBuffer(ATL.fk* buffer)
    {
        uint data = (uint)(*(int*)buffer);
        if (data != 0u)
        {
            free((void*)data);
            *(int*)buffer = 0;
        }
        *(int*)((byte*)buffer + 4) = 0;
        *(int*)((byte*)buffer + 8) = 0;
    }

    /// <summary>
    /// Like the getters below it, returns the pointer stored in the reference's first field without
    /// touching any reference count.
    /// </summary>
    internal static CefMessageRouterBrowserSide* GetMessageRouter(fn* reference)
    {
        return *(CefMessageRouterBrowserSide**)reference;
    }

    /// <summary>
    /// A null router is skipped; otherwise the count at router + 4 is released, and the slot keeps
    /// its old value.
    /// </summary>
    internal static void ReleaseMessageRouter(fn* reference)
    {
        uint router = (uint)(*(int*)reference);
        if (router != 0u)
        {
            ReleaseRefCounted(router + 4u);
        }
    }

    internal static CefMessageRouterBrowserSide.Callback* GetRouterCallback(dv* reference)
    {
        return *(CefMessageRouterBrowserSide.Callback**)reference;
    }

    internal static CefDownloadItemCallback* GetDownloadItemCallback(cu* reference)
    {
        return *(CefDownloadItemCallback**)reference;
    }

    internal static CefBeforeDownloadCallback* GetBeforeDownloadCallback(eh* reference)
    {
        return *(CefBeforeDownloadCallback**)reference;
    }

    internal static CefDownloadItem* GetDownloadItem(ct* reference)
    {
        return *(CefDownloadItem**)reference;
    }

    internal static CefMenuModel* GetMenuModel(cq* reference)
    {
        return *(CefMenuModel**)reference;
    }

    internal static CefBrowserHost* GetBrowserHost(fr* reference)
    {
        return *(CefBrowserHost**)reference;
    }

    internal static CefCookieManager* GetCookieManager(ft* reference)
    {
        return *(CefCookieManager**)reference;
    }

    internal static CefProcessMessage* GetProcessMessage(du* reference)
    {
        return *(CefProcessMessage**)reference;
    }

    internal static CefBrowser* GetBrowser(cn* reference)
    {
        return *(CefBrowser**)reference;
    }

    internal static CefFrame* GetFrame(co* reference)
    {
        return *(CefFrame**)reference;
    }

    internal static CefRequest* GetRequest(cy* reference)
    {
        return *(CefRequest**)reference;
    }

    internal static CefListValue* GetListValue(eb* reference)
    {
        return *(CefListValue**)reference;
    }

    /// <summary>
    /// Skips self-assignment, which would tidy away the very data about to be moved; otherwise it
    /// releases str's storage before taking right's.
    /// </summary>
    internal static std.ci* MoveAssignString(std.ci* str, std.ci* right)
    {
        if (str != right)
        {
            TidyString(str, true, 0u);
            MoveString(str, right);
        }
        return str;
    }

    /// <summary>
    /// These three frees use the node sizes given to Allocate by CreateListNode (12),
    /// CreateMapHeadNode (40) and CreateSetHeadNode (20), all below 4096, so Deallocate takes the
    /// plain delete path.
    /// </summary>
    internal static void FreeListHead(std.gj* list)
    {
        Deallocate(*(void**)list, 1u, 12u);
    }

    internal static void ReleaseStorage(std.gk* storage)
    {
    }

    internal static void ReleaseStorage(std.gl* storage)
    {
    }

    internal static void FreeMapHead(std.gt* map)
    {
        Deallocate(*(void**)map, 1u, 40u);
    }

    internal static void FreeSetHead(std.gy* set)
    {
        Deallocate(*(void**)set, 1u, 20u);
    }

    /// <summary>
    /// Returns the result of cef_string_utf16_set when there is text to store; copy decides whether
    /// CEF copies it or refers to the caller's buffer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool SetCefString(cl* str, char* source, uint sourceLength, [MarshalAs(UnmanagedType.U1)] bool copy)
    {
        _cef_string_utf16_t* existing;
        if (source != null && sourceLength != 0u)
        {
            AllocCefStringIfNeeded(str);
            _cef_string_utf16_t* target = *(_cef_string_utf16_t**)((byte*)str + 4);
            return cef_string_utf16_set(source, sourceLength, target, copy ? 1 : 0) != 0;
        }
        // Null or empty input clears any existing value and counts as success.
        existing = *(_cef_string_utf16_t**)((byte*)str + 4);
        if (existing != null)
        {
            cef_string_utf16_clear(existing);
        }
        return true;
    }

    /// <summary>
    /// The byte at offset 8 marks whether this object owns the string block. Only an owned block is
    /// cleared and deleted, but the pointer and flag are reset either way.
    /// </summary>
    internal static void ClearCefString(cl* str)
    {
        _cef_string_utf16_t* data = *(_cef_string_utf16_t**)((byte*)str + 4);
        if (data != null)
        {
            if (*((byte*)str + 8) != 0)
            {
                cef_string_utf16_clear(data);
                delete(data, 12u);
            }
            *(int*)((byte*)str + 4) = 0;
            *((sbyte*)str + 8) = 0;
        }
    }

    internal static void ReleaseStorage(std.gm._Bxty* storage)
    {
    }

    internal static void ReleaseStorage(std.gn._Bxty* storage)
    {
    }

    /// <summary>
    /// A capacity (offset 20) under 16 means the data lives inline, so size + 1 bytes are copied,
    /// terminator included: size 5 copies 6 bytes. A larger capacity hands over right's heap
    /// pointer and zeroes it in right.
    /// </summary>
    internal static void MoveString(std.ci* str, std.ci* right)
    {
        if ((uint)(*(int*)((byte*)right + 20)) < 16u)
        {
            uint count = (uint)(*(int*)((byte*)right + 16) + 1);
            if (count != 0u)
            {
                memmove((void*)str, (void*)right, count);
            }
        }
        else
        {
            if (str != null)
            {
                *(int*)str = *(int*)right;
            }
            *(int*)right = 0;
        }
        *(int*)((byte*)str + 16) = *(int*)((byte*)right + 16);
        *(int*)((byte*)str + 20) = *(int*)((byte*)right + 20);
        // Resets right through TidyString after its contents have moved; the moved-from string stays
        // usable.
        TidyString(right, false, 0u);
    }

    /// <summary>
    /// Bit 1 of the flags at offset 60 marks buffer memory owned here. Its length runs from eback
    /// to epptr when a put area exists, otherwise to egptr, and must match the count used to
    /// allocate it.
    /// </summary>
    internal static void TidyBuffer(std.gf* buffer)
    {
        if ((*(int*)((byte*)buffer + 60) & 1) != 0)
        {
            sbyte* end;
            if (pptr((std.gh*)buffer) != null)
            {
                end = epptr((std.gh*)buffer);
            }
            else
            {
                end = egptr((std.gh*)buffer);
            }
            uint length = (uint)end - (uint)eback((std.gh*)buffer);
            Deallocate((void*)eback((std.gh*)buffer), length, 1u);
        }
        // Resets the get and put areas and clears the ownership bit so that a second call frees
        // nothing.
        setg((std.gh*)buffer, 0, 0, 0);
        setp((std.gh*)buffer, 0, 0);
        *(int*)((byte*)buffer + 56) = 0;
        *(int*)((byte*)buffer + 60) = *(int*)((byte*)buffer + 60) & -2;
    }

    internal static void ReleaseStorage(std.gq* storage)
    {
    }

    internal static void DestroyRange(std.ej* vector, int* first, int* last)
    {
    }

    /// <summary>
    /// Zeroes both fields before creating the head node, which is then stored in the first field.
    /// </summary>
    internal static std.gt* ConstructMap(std.gt* map, std.gu* allocator)
    {
        *(int*)map = 0;
        *(int*)((byte*)map + 4) = 0;
        *(std.gs**)map = CreateMapHeadNode(map);
        return map;
    }

    internal static void ReleaseStorage(std.gx* storage)
    {
    }

    internal static void DestroyRange(std.eo* vector, char** first, char** last)
    {
    }

    internal static void FreeSetNode(std.gy* set, std.gw* node)
    {
        Deallocate((void*)node, 1u, 20u);
    }

    /// <summary>
    /// Translates mode bits into state bits while ignoring the buffer. Mode 0 gives 6 (4 | 2), mode
    /// 1 gives 2, and mode 6 gives 20 (4 | 16).
    /// </summary>
    internal static int GetBufferState(std.gf* buffer, int mode)
    {
        int state = 0;
        int initial;
        if ((mode & 1) != 0)
        {
            initial = state;
        }
        else
        {
            initial = 4;
        }
        state = initial;
        if ((mode & 2) == 0)
        {
            state = state | 2;
        }
        if ((mode & 8) != 0)
        {
            state = state | 8;
        }
        if ((mode & 4) != 0)
        {
            state = state | 16;
        }
        return state;
    }

    /// <summary>
    /// A node with byte 13 set is a head node and stops the walk. The function recurses into the
    /// link at offset 8 and loops along the link at offset 0, freeing each node as it passes, so
    /// recursion depth follows only the offset-8 chains.
    /// </summary>
    internal static void EraseSetTree(std.ew* tree, std.gw* rootNode)
    {
        std.gw* node = rootNode;
        if (*((sbyte*)rootNode + 13) == 0)
        {
            do
            {
                EraseSetTree(tree, *(std.gw**)((byte*)node + 8));
                node = *(std.gw**)node;
                Deallocate((void*)rootNode, 1u, 20u);
                rootNode = node;
            } while (*((sbyte*)node + 13) == 0);
        }
    }

    /// <summary>
    /// With no next node, the new node links to itself both ways, which forms an empty ring. Only
    /// the two link fields are set, and the third 4-byte field is left as allocated.
    /// </summary>
    internal static std.go* CreateListNode(std.gp* list, std.go* next, std.go* previous)
    {
        std.go* node = (std.go*)Allocate(1u, 12u, true);
        if (next == null)
        {
            next = node;
            previous = node;
        }
        if (node != null)
        {
            *(std.go**)node = next;
        }
        std.go* previousSlot = (std.go*)((byte*)node + 4);
        if (previousSlot != null)
        {
            *(std.go**)previousSlot = previous;
        }
        return node;
    }

    /// <summary>
    /// The head's three links point to itself and both flag bytes are set to 1. Byte 13 being 1 is
    /// what makes EraseMapTree stop at the head.
    /// </summary>
    internal static std.gs* CreateMapHeadNode(std.gt* map)
    {
        std.gs* head = (std.gs*)Allocate(1u, 40u, true);
        if (head != null)
        {
            *(std.gs**)head = head;
        }
        std.gs* rightSlot;
        std.gs* parentSlot = (std.gs*)((byte*)head + 4);
        if (parentSlot != null)
        {
            *(std.gs**)parentSlot = head;
        }
        rightSlot = (std.gs*)((byte*)head + 8);
        if (rightSlot != null)
        {
            *(std.gs**)rightSlot = head;
        }
        *((sbyte*)head + 12) = 1;
        *((sbyte*)head + 13) = 1;
        return head;
    }

    /// <summary>
    /// Same walk as EraseSetTree, but destroys the value at offset 16 of each 40-byte node before
    /// freeing it.
    /// </summary>
    internal static void EraseMapTree(std.em* tree, std.gs* rootNode)
    {
        std.gs* node = rootNode;
        if (*((sbyte*)rootNode + 13) == 0)
        {
            do
            {
                EraseMapTree(tree, *(std.gs**)((byte*)node + 8));
                node = *(std.gs**)node;
                DestroyMapValue((std.el*)((byte*)rootNode + 16), 0u);
                Deallocate((void*)rootNode, 1u, 40u);
                rootNode = node;
            } while (*((sbyte*)node + 13) == 0);
        }
    }

    /// <summary>
    /// Builds the 20-byte set counterpart of CreateMapHeadNode, with self links and both flags set
    /// to 1.
    /// </summary>
    internal static std.gw* CreateSetHeadNode(std.gy* set)
    {
        std.gw* head = (std.gw*)Allocate(1u, 20u, true);
        if (head != null)
        {
            *(std.gw**)head = head;
        }
        std.gw* rightSlot;
        std.gw* parentSlot = (std.gw*)((byte*)head + 4);
        if (parentSlot != null)
        {
            *(std.gw**)parentSlot = head;
        }
        rightSlot = (std.gw*)((byte*)head + 8);
        if (rightSlot != null)
        {
            *(std.gw**)rightSlot = head;
        }
        *((sbyte*)head + 12) = 1;
        *((sbyte*)head + 13) = 1;
        return head;
    }

    internal static void NoOperation()
    {
    }

    internal static void DestroyElement(std.ha* allocator, std.go** pointer)
    {
    }

    internal static void DestroyElement(std.ha* allocator, int* pointer)
    {
    }

    /// <summary>
    /// Copies the raw bytes from first to last and sets the end pointer at offset 4. For three
    /// elements that is 12 bytes, with BuyVector asked for 3.
    /// </summary>
    internal static void AssignRange(std.eo* vector, char** first, char** last, std.forward_iterator_tag tag)
    {
        uint length;
        sbyte* buffer;
        int byteCount = (int)((byte*)last - (byte*)first);
        // Element count is bytes / 4, one 32-bit pointer per element. If BuyVector fails, the vector is
        // left unchanged.
        if (BuyVector(vector, (uint)(byteCount >> 2)))
        {
            buffer = *(sbyte**)vector;
            length = (uint)byteCount;
            memmove((void*)buffer, (void*)first, length);
            *(sbyte**)((byte*)vector + 4) = buffer + length;
        }
    }

    /// <summary>
    /// Zeroing bytes 12 and 13 marks a regular node rather than a head. The links are not set here,
    /// and the value is copied into offset 16.
    /// </summary>
    internal static std.gw* CreateSetNode(std.gy* set, int* value)
    {
        std.gw* node = AllocateSetNode(set);
        *((sbyte*)node + 12) = 0;
        *((sbyte*)node + 13) = 0;
        int* valueSlot = (int*)((byte*)node + 16);
        if (valueSlot != null)
        {
            *valueSlot = *value;
        }
        return node;
    }

    internal static void ConstructInt(std.hb* allocator, int* pointer, int* value)
    {
        if (pointer != null)
        {
            *pointer = *value;
        }
    }
}
