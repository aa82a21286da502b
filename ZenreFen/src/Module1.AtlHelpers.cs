/*
 * Helpers that work on native ATL, WTL, GDI+ and standard-library objects through their raw memory
 * layouts, reading fields at fixed byte offsets instead of through typed members. They cover
 * shrinking a parallel key/value array, converting wide strings into a buffer that is inline or on
 * the heap, growing a shared string buffer, scoped critical-section locks, and thin GDI+ calls
 * that record any failing status in the wrapper. They also hold the update-UI menu handlers and
 * main-frame window chores. A set of GCHandle slots keeps managed objects reachable from native
 * structs; each slot must be initialised before it is read or set, and freed last.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Interop;
using IxraVan;

internal partial class Module1
{
    private const int HResultArithmeticOverflow = -2147024362; // HRESULT_FROM_WIN32(ERROR_ARITHMETIC_OVERFLOW)

    /// <summary>
    /// Maps an errno-style result from memmove_s to an ATL throw. Zero and ErrnoTruncate both count
    /// as success and return quietly. ErrnoNoMemory becomes out-of-memory, ErrnoInvalid and
    /// ErrnoRange become invalid-argument, and any other code becomes a generic failure.
    /// </summary>
    private static void ThrowOnMemmoveError(int errorCode)
    {
        switch (errorCode)
        {
            case 0:
            case ErrnoTruncate:
                return;
            case ErrnoNoMemory:
                AtlThrow(HResultOutOfMemory);
                break;
            case ErrnoInvalid:
            case ErrnoRange:
                AtlThrow(HResultInvalidArgument);
                break;
            default:
                AtlThrow(HResultFail);
                break;
        }
    }

    /// <summary>
    /// Removes entry index from a map that keeps keys and values in two parallel 4-byte arrays. It
    /// returns 0 without changes when index is out of range, and 1 after removing. Both arrays are
    /// shifted down and then shrunk by one slot each.
    /// </summary>
    internal static unsafe int SimpleMapRemoveAt(ATL.dx* map, int index)
    {
        int* fields = (int*)map; // keys, values, size
        if (index < 0 || index >= fields[2])
        {
            return 0;
        }

        int size = fields[2];
        // Removing the last entry needs no shift. Otherwise the tail moves down one slot. For
        // example, with size 5 and index 1, keyBytes is 16, and the 12 bytes of entries 2 to 4
        // move into slots 1 to 3.
        if (index != size - 1)
        {
            uint keyBytes = (uint)((size - index) * 4);
            byte* keySlot = (byte*)fields[0] + index * 4;
            ThrowOnMemmoveError(memmove_s(keySlot, keyBytes, keySlot + 4, keyBytes - 4u));

            uint valueBytes = (uint)((fields[2] - index) * 4);
            byte* valueSlot = (byte*)fields[1] + index * 4;
            ThrowOnMemmoveError(memmove_s(valueSlot, valueBytes, valueSlot + 4, valueBytes - 4u));
        }

        // The arrays are shrunk to size-1 elements while fields[2] still holds the old size. If
        // the shrink fails, the larger old block is kept, which still holds every remaining entry.
        // When size was 1 a null result is expected and is stored, leaving an empty array.
        uint* keys = (uint*)_recalloc((void*)fields[0], (uint)(fields[2] - 1), 4u);
        if (keys != null || fields[2] == 1)
        {
            fields[0] = (int)keys;
        }
        WTL.CMessageLoop** values = (WTL.CMessageLoop**)_recalloc((void*)fields[1], (uint)(fields[2] - 1), 4u);
        if (values != null || fields[2] == 1)
        {
            fields[1] = (int)values;
        }
        // The size is lowered only after both arrays have been reshaped, because every step above
        // reads fields[2] as the old count.
        fields[2] = fields[2] - 1;
        return 1;
    }

    /// <summary>
    /// Frees the heap block whose pointer is the first field of the wrapper. The three overloads
    /// differ only in the wrapper type.
    /// </summary>
    internal static unsafe void FreeHeapPtr(ATL.fe* ptr)
    {
        free(*(void**)ptr);
    }

    internal static unsafe void FreeHeapPtr(ATL.ff* ptr)
    {
        free(*(void**)ptr);
    }

    internal static unsafe void FreeHeapPtr(ATL.fg* ptr)
    {
        free(*(void**)ptr);
    }

    /// <summary>
    /// Fills converter with the conversion of psz to codePage. The result pointer sits at offset 0,
    /// and an inline 128-byte buffer starts at offset 4. A null psz yields a null result with no
    /// allocation.
    /// </summary>
    internal static unsafe void ConvertWideToAnsi(ATL.mj* converter, char* psz, uint codePage)
    {
        sbyte** buffer = (sbyte**)converter;
        if (psz == null)
        {
            *buffer = null;
            return;
        }

        char* end = psz;
        while (*end != '\0')
        {
            end++;
        }
        // The count includes the terminator, so the output is also terminated. Four bytes are
        // reserved per character as a first guess. "abc" gives 4 characters and 16 bytes, which
        // fits in the inline buffer.
        int charCount = (int)(end - psz) + 1;
        int byteCount = charCount * 4;
        sbyte* fixedBuffer = (sbyte*)((byte*)converter + 4);

        AllocConversionBuffer(buffer, byteCount, fixedBuffer, 128);
        if (WideCharToMultiByte(codePage, 0u, psz, charCount, *buffer, byteCount, null, null) != 0)
        {
            return;
        }
        // On ERROR_INSUFFICIENT_BUFFER the first call with a null output asks for the exact byte
        // count, then the conversion runs again into a buffer of that size. Any other error, or a
        // second failure, falls through to the cleanup below.
        if (GetLastError() == 122u) // ERROR_INSUFFICIENT_BUFFER
        {
            byteCount = WideCharToMultiByte(codePage, 0u, psz, charCount, null, 0, null, null);
            AllocConversionBuffer(buffer, byteCount, fixedBuffer, 128);
            if (WideCharToMultiByte(codePage, 0u, psz, charCount, *buffer, byteCount, null, null) != 0)
            {
                return;
            }
        }
        // A heap buffer is released before throwing, and the inline buffer is left alone, so the
        // converter is not left holding a failed allocation.
        if (*buffer != fixedBuffer)
        {
            free(*buffer);
        }
        AtlThrowLastWin32();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CheckImplicitLoad(ATL.mi* str, void* pv)
    {
        bool loaded = false;
        if (pv != null && ((uint)pv & 0xFFFF0000u) == 0u)
        {
            uint id = (ushort)(uint)pv;
            HINSTANCE__* instance = AtlFindStringResourceInstance(id, 0);
            if (instance != null)
            {
                LoadString(str, instance, id);
            }
            loaded = true;
        }
        return loaded;
    }

    /// <summary>
    /// Makes sure the string buffer can take length characters before a write. The requested length
    /// is first raised to at least the current data length.
    /// </summary>
    internal static unsafe void PrepareWrite(ATL.fb* str, int length)
    {
        int* header = (int*)(*(byte**)str - 16); // string manager, data length, alloc length, refs
        int dataLength = header[1];
        if (dataLength > length)
        {
            length = dataLength;
        }

        // A buffer shared by more than one reference goes to Fork instead of being grown in place,
        // so the other holders never see this write.
        if (header[3] > 1)
        {
            Fork(str, length);
            return;
        }

        // Growth is 1.5 times the current allocation up to 1 GiB, and 1 MiB per step beyond that,
        // but never less than the request. With allocLength 100 and length 120 the new size is
        // 150; with allocLength 100 and length 200 it is 200.
        int allocLength = header[2];
        if (allocLength < length)
        {
            int newLength;
            if (allocLength > 1073741824)
            {
                newLength = allocLength + 1048576;
            }
            else
            {
                newLength = allocLength / 2 + allocLength;
            }
            if (newLength < length)
            {
                newLength = length;
            }
            Reallocate(str, newLength);
        }
    }

    /// <summary>
    /// Allocates byteCount bytes with malloc and stores the pointer in the wrapper's first field. A
    /// null result reaches AtlThrow before any store is made.
    /// </summary>
    internal static unsafe void AllocateBytes(ATL.fe* ptr, uint byteCount)
    {
        byte* memory = (byte*)malloc(byteCount);
        if (memory == null)
        {
            AtlThrow(HResultOutOfMemory);
        }
        *(byte**)ptr = memory;
    }

    internal static unsafe void AllocateBytes(ATL.ff* ptr, uint byteCount)
    {
        char* memory = (char*)malloc(byteCount);
        if (memory == null)
        {
            AtlThrow(HResultOutOfMemory);
        }
        *(char**)ptr = memory;
    }

    internal static unsafe void AllocateBytes(ATL.fg* ptr, uint byteCount)
    {
        char* memory = (char*)malloc(byteCount);
        if (memory == null)
        {
            AtlThrow(HResultOutOfMemory);
        }
        *(char**)ptr = memory;
    }

    internal static void ThrowOutOfMemory()
    {
        AtlThrow(HResultOutOfMemory);
    }

    /// <summary>
    /// Builds a lock object that holds the section pointer at offset 0 and a locked flag at offset
    /// 4. The flag starts false and becomes true only when initialLock enters the section.
    /// </summary>
    internal static unsafe ATL.hc* InitCritSecLock(ATL.hc* lockObject, ATL.CComCriticalSection* section, [MarshalAs(UnmanagedType.U1)] bool initialLock)
    {
        *(ATL.CComCriticalSection**)lockObject = section;
        bool* locked = (bool*)((byte*)lockObject + 4);
        *locked = false;
        if (initialLock)
        {
            EnterCriticalSection((_RTL_CRITICAL_SECTION*)section);
            *locked = true;
        }
        return lockObject;
    }

    /// <summary>
    /// Leaves the section only while the flag is set, then clears the flag. A second call therefore
    /// does not leave the section again.
    /// </summary>
    internal static unsafe void UnlockCritSecLock(ATL.hc* lockObject)
    {
        bool* locked = (bool*)((byte*)lockObject + 4);
        if (*locked)
        {
            LeaveCriticalSection(*(_RTL_CRITICAL_SECTION**)lockObject);
            *locked = false;
        }
    }

    internal static unsafe void DestroyArray(ATL.fd* array)
    {
        ClearArray(array);
    }

    /// <summary>
    /// Multiplies in 64 bits so an overflow can be detected rather than wrapped. For example, 65536
    /// × 65536 is 2^32, which exceeds uint.MaxValue and throws the arithmetic-overflow HRESULT.
    /// </summary>
    internal static uint MultiplyChecked(uint left, uint right)
    {
        ulong product = (ulong)left * right;
        uint result = 0u;
        if (product <= uint.MaxValue)
        {
            result = (uint)product;
        }
        else
        {
            AtlThrow(HResultArithmeticOverflow);
        }
        return result;
    }

    internal static unsafe void DestroyElement(void* element, uint* value)
    {
    }

    internal static unsafe void DestroyElement(void* element, WTL.CMessageLoop** value)
    {
    }

    internal static unsafe void DestroyElement(void* element, char** value)
    {
    }

    /// <summary>
    /// Makes *buffer point at storage for length bytes. The inline fixedBuffer is used when length
    /// is at most fixedLength, and the heap otherwise. A heap buffer is resized in place or freed
    /// when the data fits inline again. Null arguments and negative lengths throw invalid-argument.
    /// </summary>
    internal static unsafe void AllocConversionBuffer(sbyte** buffer, int length, sbyte* fixedBuffer, int fixedLength)
    {
        if (buffer == null)
        {
            AtlThrow(HResultInvalidArgument);
        }
        if (length < 0)
        {
            AtlThrow(HResultInvalidArgument);
        }
        if (fixedBuffer == null)
        {
            AtlThrow(HResultInvalidArgument);
        }

        sbyte* current = *buffer;
        if (current != fixedBuffer)
        {
            if (length > fixedLength)
            {
                sbyte* resized = (sbyte*)_recalloc(current, (uint)length, 1u);
                if (resized == null)
                {
                    AtlThrow(HResultOutOfMemory);
                }
                *buffer = resized;
            }
            else
            {
                free(current);
                *buffer = fixedBuffer;
            }
        }
        else if (length > fixedLength)
        {
            *buffer = (sbyte*)calloc((uint)length, 1u);
        }
        else
        {
            *buffer = fixedBuffer;
        }

        // Covers the calloc branch, whose null result is not checked where it is made.
        if (*buffer == null)
        {
            AtlThrow(HResultOutOfMemory);
        }
    }

    /// <summary>
    /// Frees the element block in field 0, if any, and zeroes fields 1 and 2, leaving an empty
    /// array that can be reused.
    /// </summary>
    internal static unsafe void ClearArray(ATL.fc* array)
    {
        int* fields = (int*)array;
        if (fields[0] != 0)
        {
            free((void*)fields[0]);
            fields[0] = 0;
        }
        fields[1] = 0;
        fields[2] = 0;
    }

    internal static unsafe void ClearArray(ATL.fd* array)
    {
        int* fields = (int*)array;
        if (fields[0] != 0)
        {
            free((void*)fields[0]);
            fields[0] = 0;
        }
        fields[1] = 0;
        fields[2] = 0;
    }

    /// <summary>
    /// Allocates room for last-first elements. When that succeeds, it copy-constructs the range
    /// into the new storage and stores the returned end pointer in the vector's second field.
    /// </summary>
    internal static unsafe void ConstructVectorRange(std.ld* vector, cl* first, cl* last, std.forward_iterator_tag tag)
    {
        if (BuyVector(vector, (uint)(last - first)))
        {
            cl** fields = (cl**)vector;
            fields[1] = UninitializedCopy(first, last, fields[0], (std.mo*)vector);
        }
    }

    /// <summary>
    /// Copy-constructs each element of [first, last) into consecutive slots from destination and
    /// returns one past the last slot written. If CopyCefString throws, done stays false, and the
    /// finally block passes the current slot to delete before the exception continues.
    /// </summary>
    internal static unsafe cl* UninitializedCopy(cl* first, cl* last, cl* destination, std.mo* allocator)
    {
        cl* target = destination;
        for (cl* source = first; source != last; source++, target++)
        {
            cl* constructed = target;
            bool done = false;
            try
            {
                if (target != null)
                {
                    CopyCefString(target, source);
                }
                done = true;
            }
            finally
            {
                if (!done)
                {
                    delete(constructed, target);
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Returns 100 on Windows 7 or later and 80 on anything older.
    /// </summary>
    internal static int GetScalePercent()
    {
        int percent = 100;
        if (!IsWindowsVistaOrGreater() || !IsWindows7OrGreater())
        {
            percent = 80;
        }
        return percent;
    }

    internal static unsafe void GdiplusFree(void* memory)
    {
        GdipFree(memory);
    }

    /// <summary>
    /// Zeroes the native handle in field 0 first. GdipCreateStringFormat then writes the new handle
    /// there through the cast pointer, and its status is kept in field 1.
    /// </summary>
    internal static unsafe Gdiplus.StringFormat* CreateStringFormat(Gdiplus.StringFormat* format, int formatFlags, ushort language)
    {
        int* fields = (int*)format;
        fields[0] = 0;
        fields[1] = (int)GdipCreateStringFormat(formatFlags, language, (Gdiplus.GpStringFormat**)format);
        return format;
    }

    internal static unsafe void DeleteStringFormat(Gdiplus.StringFormat* format)
    {
        GdipDeleteStringFormat(*(Gdiplus.GpStringFormat**)format);
    }

    /// <summary>
    /// Like the other GDI+ setters here, a failing status is stored in the wrapper's status field
    /// and returned. A success leaves any earlier stored status as it was.
    /// </summary>
    internal static unsafe Gdiplus.Status SetStringFormatAlignment(Gdiplus.StringFormat* format, Gdiplus.StringAlignment align)
    {
        Gdiplus.Status status = GdipSetStringFormatAlign(*(Gdiplus.GpStringFormat**)format, align);
        if (status != Gdiplus.Status.Ok)
        {
            ((int*)format)[1] = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static unsafe Gdiplus.Status SetStringFormatLineAlignment(Gdiplus.StringFormat* format, Gdiplus.StringAlignment align)
    {
        Gdiplus.Status status = GdipSetStringFormatLineAlign(*(Gdiplus.GpStringFormat**)format, align);
        if (status != Gdiplus.Status.Ok)
        {
            ((int*)format)[1] = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static unsafe Gdiplus.Status SetInterpolationMode(Gdiplus.Graphics* graphics, Gdiplus.InterpolationMode interpolationMode)
    {
        Gdiplus.Status status = GdipSetInterpolationMode(*(Gdiplus.GpGraphics**)graphics, interpolationMode);
        if (status != Gdiplus.Status.Ok)
        {
            ((int*)graphics)[1] = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static unsafe Gdiplus.Status SetSmoothingMode(Gdiplus.Graphics* graphics, Gdiplus.SmoothingMode smoothingMode)
    {
        Gdiplus.Status status = GdipSetSmoothingMode(*(Gdiplus.GpGraphics**)graphics, smoothingMode);
        if (status != Gdiplus.Status.Ok)
        {
            ((int*)graphics)[1] = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static unsafe Gdiplus.Status FillEllipse(Gdiplus.Graphics* graphics, Gdiplus.Brush* brush, int x, int y, int width, int height)
    {
        // The brush wrapper keeps its native handle at offset 4, after its first field.
        Gdiplus.Status status = GdipFillEllipseI(*(Gdiplus.GpGraphics**)graphics, *(Gdiplus.GpBrush**)((byte*)brush + 4), x, y, width, height);
        if (status != Gdiplus.Status.Ok)
        {
            ((int*)graphics)[1] = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static unsafe Gdiplus.Status DrawImage(Gdiplus.Graphics* graphics, Gdiplus.Image* image, int x, int y, int width, int height)
    {
        Gdiplus.GpImage* nativeImage;
        // A null image wrapper is passed to GDI+ as a null native image, and GDI+ reports the
        // resulting error status.
        if (image != null)
        {
            nativeImage = *(Gdiplus.GpImage**)((byte*)image + 4);
        }
        else
        {
            nativeImage = null;
        }
        Gdiplus.Status status = GdipDrawImageRectI(*(Gdiplus.GpGraphics**)graphics, nativeImage, x, y, width, height);
        if (status != Gdiplus.Status.Ok)
        {
            ((int*)graphics)[1] = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static unsafe void DeleteFontFamily(Gdiplus.FontFamily* family)
    {
        GdipDeleteFontFamily(*(Gdiplus.GpFontFamily**)family);
    }

    internal static unsafe void DeleteFont(Gdiplus.Font* font)
    {
        GdipDeleteFont(*(Gdiplus.GpFont**)font);
    }

    internal static unsafe Gdiplus.Status GetHicon(Gdiplus.Bitmap* bitmap, HICON__** hicon)
    {
        // The bitmap keeps its native handle at offset 4, and its status field sits at offset 8
        // rather than 4.
        Gdiplus.Status status = GdipCreateHICONFromBitmap(*(Gdiplus.GpBitmap**)((byte*)bitmap + 4), hicon);
        if (status != Gdiplus.Status.Ok)
        {
            *(int*)((byte*)bitmap + 8) = (int)status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    /// <summary>
    /// Handles a menu popup being shown by updating every update-UI entry marked as a menu popup
    /// element. handled is set to 0 so other handlers still see the message. A zero menu handle, or
    /// missing state data, returns 1 at once.
    /// </summary>
    internal static unsafe int UpdateUIOnInitMenuPopup(WTL.CUpdateUIBase* updateUI, uint message, uint wParam, int lParam, int* handled)
    {
        *handled = 0;
        if (wParam == 0u)
        {
            return 1;
        }
        WTL.CUpdateUIBase._AtlUpdateUIData* data = *(WTL.CUpdateUIBase._AtlUpdateUIData**)((byte*)updateUI + 16);
        if (data == null)
        {
            return 1;
        }
        WTL.CUpdateUIBase._AtlUpdateUIMap* map = *(WTL.CUpdateUIBase._AtlUpdateUIMap**)((byte*)updateUI + 12);
        // The map and data arrays are walked in step, and an ID of 0xFFFF ends the map.
        for (; *(ushort*)map != 65535; map++, data++)
        {
            ushort* mapEntry = (ushort*)map;
            if ((mapEntry[1] & 1) != 0) // menu popup element
            {
                UIUpdateMenuBarElement(mapEntry[0], data, wParam);
                ushort* dataEntry = (ushort*)data;
                if ((dataEntry[0] & 2048) != 0) // radio state
                {
                    // For radio entries, data words 2 and 3 give the ID range within which this
                    // item becomes the checked one.
                    CheckMenuRadioItem(wParam, dataEntry[2], dataEntry[3], mapEntry[0], 0u);
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Marks a menu selection as handled when the selected item's update-UI state has the disabled
    /// bit. This only happens while the byte at offset 22 is set and the high word of wParam equals
    /// 1. An ID not found in the map keeps state 0, so it is never treated as disabled.
    /// </summary>
    internal static unsafe int UpdateUIOnMenuSelect(WTL.CUpdateUIBase* updateUI, uint message, uint wParam, int lParam, int* handled)
    {
        *handled = 0;
        if (*((byte*)updateUI + 22) != 0 && (ushort)(wParam >> 16) == 1)
        {
            int id = (ushort)wParam;
            uint state = 0u;
            WTL.CUpdateUIBase._AtlUpdateUIMap* map = *(WTL.CUpdateUIBase._AtlUpdateUIMap**)((byte*)updateUI + 12);
            WTL.CUpdateUIBase._AtlUpdateUIData* data = *(WTL.CUpdateUIBase._AtlUpdateUIData**)((byte*)updateUI + 16);
            if (data != null)
            {
                for (; *(ushort*)map != 65535; map++, data++)
                {
                    if (id == *(ushort*)map)
                    {
                        state = *(ushort*)data;
                        break;
                    }
                }
            }
            if ((state & 256u) != 0u) // disabled
            {
                *handled = 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Frees the thunk data of the window-procedure thunk that sits at offset 8 in the window
    /// object.
    /// </summary>
    internal static unsafe void FreeWindowThunk(WTL.mc* window)
    {
        FreeWindowThunk((ATL.CWndProcThunk*)((byte*)window + 8));
    }

    internal static unsafe void DestroyUpdateUI(WTL.ng* updateUI)
    {
        DestroyUpdateUI((WTL.CUpdateUIBase*)updateUI);
    }

    internal static unsafe void FreeWindowThunk(ATL.me* window)
    {
        FreeWindowThunk((ATL.CWndProcThunk*)((byte*)window + 8));
    }

    /// <summary>
    /// Restores the frame window if it is minimised, and otherwise just shows it, before bringing
    /// it to the foreground.
    /// </summary>
    internal static unsafe void RestoreAndActivate(CMainFrame* frame)
    {
        HWND__* hwnd = *(HWND__**)((byte*)frame + 4);
        if (IsIconic(hwnd) != 0)
        {
            ShowWindow(hwnd, 9); // SW_RESTORE
        }
        else
        {
            ShowWindow(hwnd, 5); // SW_SHOW
        }
        SetForegroundWindow(hwnd);
    }

    /// <summary>
    /// A count of zero removes the badge, and any other count, including a negative one, is shown
    /// as a badge.
    /// </summary>
    internal static unsafe void UpdateCount(CMainFrame* frame, int count)
    {
        if (count == 0)
        {
            ClearBadge(frame);
        }
        else
        {
            SetBadge(frame, count);
        }
    }

    internal static unsafe void StartTimerAfter(CMainFrame* frame, double afterTime)
    {
        // Converts seconds to milliseconds, so 2.5 becomes 2500. Calling this again with timer ID
        // 101 on the same window replaces the pending timer instead of adding a second one.
        SetTimer(*(HWND__**)((byte*)frame + 4), 101u, (uint)(afterTime * 1000d), null);
    }

    /// <summary>
    /// Stores the flag at offset 85, then enables or grays two system-menu items to match it.
    /// </summary>
    internal static unsafe void SetRegistered(CMainFrame* frame, [MarshalAs(UnmanagedType.U1)] bool registered)
    {
        *(bool*)((byte*)frame + 85) = registered;
        HMENU__* systemMenu = GetSystemMenu(*(HWND__**)((byte*)frame + 4), 0);
        uint enableFlags = registered ? 0u : 1u; // MF_ENABLED : MF_GRAYED
        EnableMenuItem(systemMenu, 1236u, enableFlags);
        EnableMenuItem(systemMenu, 1241u, enableFlags);
    }

    /// <summary>
    /// Tears down the frame's services on destroy. It unregisters session notifications, releases
    /// the reference at offset 108, runs the updater cleanup, destroys the badge and kills four
    /// timers. handled is set to 0 so default destroy processing still runs.
    /// </summary>
    internal static unsafe int OnDestroy(CMainFrame* frame, uint message, uint wParam, int lParam, int* handled)
    {
        HWND__* hwnd = *(HWND__**)((byte*)frame + 4);
        WTSUnRegisterSessionNotification(hwnd);
        AssignRefPtr((cn*)((byte*)frame + 108), 0);
        win_sparkle_cleanup();
        DestroyBadge(frame);
        KillTimer(hwnd, 103u);
        KillTimer(hwnd, 101u);
        KillTimer(hwnd, 104u);
        KillTimer(hwnd, 106u);
        *handled = 0;
        return 1;
    }

    /// <summary>
    /// Deletes the native graphics object. When flag bit 1 is set, it also frees the wrapper's
    /// memory: with GdipFree normally, or with delete of 8 bytes when bit 4 is set. The pointer is
    /// returned either way.
    /// </summary>
    internal static unsafe void* DeleteGraphics(Gdiplus.Graphics* graphics, uint flags)
    {
        GdipDeleteGraphics(*(Gdiplus.GpGraphics**)graphics);
        if ((flags & 1u) != 0u)
        {
            if ((flags & 4u) == 0u)
            {
                GdipFree(graphics);
            }
            else
            {
                delete(graphics, 8u);
            }
        }
        return graphics;
    }

    [SecuritySafeCritical]
    internal static unsafe ZenrefenHome GetHome(nk* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (ZenrefenHome)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe ZenrefenHome GetHomeValue(nk* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (ZenrefenHome)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe nk* SetHome(nk* root, ZenrefenHome home)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Target = home;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeHome(nk* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Free();
        *(int*)root = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe nk* InitHome(nk* root)
    {
        *(int*)root = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe HwndSource GetHwndSource(nl* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (HwndSource)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe nl* SetHwndSource(nl* root, HwndSource source)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Target = source;
        return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void FreeHwndSource(nl* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Free();
        *(int*)root = 0;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal static unsafe nl* InitHwndSource(nl* root)
    {
        *(int*)root = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
        return root;
    }

    [SecuritySafeCritical]
    internal static unsafe FindOnPageControl GetFindControl(nm* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (FindOnPageControl)handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe FindOnPageControl GetFindControlValue(nm* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        return (FindOnPageControl)handle.Target;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe nm* SetFindControl(nm* root, FindOnPageControl control)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Target = control;
        return root;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeFindControl(nm* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*(int*)root));
        handle.Free();
        *(int*)root = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe nm* InitFindControl(nm* root)
    {
        *(int*)root = GCHandle.ToIntPtr(GCHandle.Alloc(null)).ToInt32();
        return root;
    }

    /// <summary>
    /// Lazily creates one delegate proxy for the native frame in the slot at offset 4 of the map.
    /// Later calls return that same proxy and ignore nativeTarget.
    /// </summary>
    internal static unsafe CMainFrame.delegate_proxy_type GetDelegateProxy(msclr.delegate_map.@internal.mb* map, CMainFrame* nativeTarget)
    {
        mm* proxyRoot = (mm*)((byte*)map + 4);
        if (GetDelegateProxy(proxyRoot) == null)
        {
            SetDelegateProxy(proxyRoot, new CMainFrame.delegate_proxy_type(nativeTarget));
        }
        return GetDelegateProxy(proxyRoot);
    }

    internal static unsafe void OnFinalMessage(ATL.me* window, HWND__* hwnd)
    {
    }

    /// <summary>
    /// Clears the stored handle only when DestroyMenu succeeds. A failed destroy leaves the handle
    /// in place.
    /// </summary>
    internal static unsafe void DestroyMenuHandle(WTL.nn* menu)
    {
        HMENU__** handle = (HMENU__**)menu;
        if (*handle != null && DestroyMenu(*handle) != 0)
        {
            *handle = null;
        }
    }

    internal static unsafe void FreeWindowThunk(ATL.fa* window)
    {
        FreeWindowThunk((ATL.CWndProcThunk*)((byte*)window + 8));
    }

    internal static unsafe void DeallocateNode(std.no* node)
    {
        // Hands the node pointer back to Deallocate with a count of 1 and a size of 16.
        Deallocate(*(void**)node, 1u, 16u);
    }

    /// <summary>
    /// The thunk keeps its allocated data at offset 12, and nothing is freed when that pointer is
    /// null.
    /// </summary>
    internal static unsafe void FreeWindowThunk(ATL.CWndProcThunk* thunk)
    {
        void* thunkData = *(void**)((byte*)thunk + 12);
        if (thunkData != null)
        {
            AtlThunk_FreeData(thunkData);
        }
    }

    internal static unsafe void DestroyConversionBuffer(ATL.mk* converter)
    {
        // Only a buffer other than the inline one at offset 4 is passed to FreeHeap.
        if (*(byte**)converter != (byte*)converter + 4)
        {
            FreeHeap(converter);
        }
    }
}
