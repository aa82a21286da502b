// Small working replacements for the outside code that the native client compiles into the module:
// the ATL/WTL string, array and UI-update helpers, the MSVC STL containers and iostream pieces, and
// the CEF C++ wrapper's reference counting and strings. Written from their callers in Module1, on
// the same 32-bit layouts.
using System;
using System.Runtime.InteropServices;
using System.Threading;

internal unsafe partial class Module1
{
    // The shared empty WTL CString: a 12-byte header (refs -1, length 0, alloc 0) and its data.
    internal static readonly int EmptyStringHeader = NewEmptyStringHeader();
    internal static readonly int EmptyStringData = EmptyStringHeader + 12;

    private static int NewEmptyStringHeader()
    {
        int* header = (int*)Marshal.AllocHGlobal(16);
        header[0] = -1;
        header[1] = 0;
        header[2] = 0;
        header[3] = 0;
        return (int)header;
    }

    internal static void AtlThrow(int hr)
    {
        throw new COMException("AtlThrow", hr);
    }

    internal static void AtlThrowLastWin32()
    {
        uint error = GetLastError();
        AtlThrow((int)error <= 0 ? (int)error : (int)(error & 65535u | 2147942400u));
    }

    // WTL CString::AllocBuffer
    internal static int AllocBuffer(WTL.CString* str, int length)
    {
        if (length == 0)
        {
            *(int*)str = EmptyStringData;
            return 1;
        }
        int* header = (int*)malloc((uint)(12 + (length + 1) * 2));
        if (header == null)
        {
            return 0;
        }
        header[0] = 1;
        header[1] = length;
        header[2] = length;
        *(char*)((byte*)header + 12 + length * 2) = '\0';
        *(int*)str = (int)header + 12;
        return 1;
    }

    // WTL CString block free
    internal static void FreeStringBlock(int block)
    {
        free((void*)block);
    }

    internal static int memcpy_s(void* destination, uint destinationSize, void* source, uint count)
    {
        if (count == 0u)
        {
            return 0;
        }
        if (destination == null)
        {
            return ErrnoInvalid;
        }
        if (source == null || destinationSize < count)
        {
            for (uint i = 0u; i < destinationSize; i++)
            {
                ((byte*)destination)[i] = 0;
            }
            return source == null ? ErrnoInvalid : ErrnoRange;
        }
        memmove(destination, source, count);
        return 0;
    }

    internal static int memmove_s(void* destination, uint destinationSize, void* source, uint count)
    {
        if (count == 0u)
        {
            return 0;
        }
        if (destination == null || source == null)
        {
            return ErrnoInvalid;
        }
        if (destinationSize < count)
        {
            return ErrnoRange;
        }
        memmove(destination, source, count);
        return 0;
    }

    // CSimpleStringT::Reallocate: the 16-byte header (manager, length, alloc, refs) moves with its data.
    internal static void Reallocate(ATL.fb* str, int length)
    {
        int* header = (int*)_recalloc((void*)(*(int*)str - 16), 1u, (uint)(16 + (length + 1) * 2));
        if (header == null)
        {
            AtlThrow(HResultOutOfMemory);
        }
        header[2] = length;
        *(int*)str = (int)header + 16;
    }

    // CSimpleStringT::Fork: an unshared copy of the data, the old block released.
    internal static void Fork(ATL.fb* str, int length)
    {
        int* oldHeader = (int*)(*(int*)str - 16);
        int* header = (int*)malloc((uint)(16 + (length + 1) * 2));
        if (header == null)
        {
            AtlThrow(HResultOutOfMemory);
        }
        header[0] = oldHeader[0];
        header[1] = oldHeader[1];
        header[2] = length;
        header[3] = 1;
        memmove(header + 4, oldHeader + 4, (uint)((Math.Min(oldHeader[1], length) + 1) * 2));
        if (InterlockedDecrement((uint)(oldHeader + 3)) <= 0)
        {
            free(oldHeader);
        }
        *(int*)str = (int)header + 16;
    }

    // CStringT::LoadString
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool LoadString(ATL.mi* str, HINSTANCE__* instance, uint id)
    {
        char* resource;
        int length = LoadStringW(instance, id, &resource, 0);
        if (length == 0)
        {
            return false;
        }
        PrepareWrite((ATL.fb*)str, length);
        memmove((void*)*(int*)str, resource, (uint)(length * 2));
        *(int*)(*(int*)str - 12) = length;
        *(char*)(*(int*)str + length * 2) = '\0';
        return true;
    }

    // AtlFindStringResourceInstance: the module's string table block that holds the id.
    internal static HINSTANCE__* AtlFindStringResourceInstance(uint id, int language)
    {
        HINSTANCE__* instance = GetModuleHandleW(null);
        return FindResourceExW(instance, (char*)6, (char*)((id >> 4) + 1u), (ushort)language) != null ? instance : null;
    }

    // CUpdateUIBase::UIUpdateMenuBarElement: a MENUITEMINFOW with the element's state and text.
    internal static void UIUpdateMenuBarElement(int id, WTL.CUpdateUIBase._AtlUpdateUIData* data, uint menu)
    {
        int* info = stackalloc int[12];
        ushort state = *(ushort*)data;
        info[0] = 48;
        info[1] = 1; // MIIM_STATE
        info[4] = id;
        info[3] = ((state & 256) != 0 ? 3 : 0) | ((state & 512) != 0 ? 8 : 0) | ((state & 4096) != 0 ? 4096 : 0);
        if ((state & 8192) != 0) // text
        {
            info[1] |= 16; // MIIM_TYPE, MFT_STRING
            info[9] = *(int*)((byte*)data + 4);
        }
        SetMenuItemInfoW(menu, (uint)id, 0, info);
    }

    // CUpdateUIBase destructor
    internal static void DestroyUpdateUI(WTL.CUpdateUIBase* updateUI)
    {
        WTL.CUpdateUIBase._AtlUpdateUIMap* map = *(WTL.CUpdateUIBase._AtlUpdateUIMap**)((byte*)updateUI + 12);
        WTL.CUpdateUIBase._AtlUpdateUIData* data = *(WTL.CUpdateUIBase._AtlUpdateUIData**)((byte*)updateUI + 16);
        if (map != null && data != null)
        {
            for (WTL.CUpdateUIBase._AtlUpdateUIData* entry = data; *(ushort*)map != 65535; map++, entry++)
            {
                if ((*(ushort*)entry & 8192) != 0)
                {
                    delete(*(void**)((byte*)entry + 4));
                }
            }
            delete(data);
        }
        ClearArray((ATL.fc*)updateUI);
    }

    // IsWindowsVistaOrGreater and IsWindows7OrGreater
    internal static bool IsWindowsVistaOrGreater()
    {
        return Environment.OSVersion.Version >= new Version(6, 0);
    }

    internal static bool IsWindows7OrGreater()
    {
        return Environment.OSVersion.Version >= new Version(6, 1);
    }

    // operator new and delete; placement delete does nothing.
    internal static void* @new(uint size)
    {
        void* block = malloc(size == 0u ? 1u : size);
        if (block == null)
        {
            throw new OutOfMemoryException();
        }
        return block;
    }

    internal static void delete(void* block)
    {
        free(block);
    }

    internal static void delete(void* block, uint size)
    {
        free(block);
    }

    internal static void delete(void* block, void* place)
    {
    }

    // std::_Throw_bad_array_new_length
    internal static void ThrowBadArrayNewLength()
    {
        throw new OverflowException("bad array new length");
    }

    // vector<CefRefPtr>::_Reserve: room for count more, growing by half.
    internal static void ReserveVector(std.oe* vector, uint count)
    {
        int first = *(int*)vector;
        uint size = (uint)(*(int*)((byte*)vector + 4) - first) >> 2;
        uint capacity = (uint)(*(int*)((byte*)vector + 8) - first) >> 2;
        if (1073741823u - size < count)
        {
            ThrowBadArrayNewLength();
        }
        if (capacity < size + count)
        {
            uint newCapacity = 1073741823u - capacity / 2u < capacity ? 0u : capacity + capacity / 2u;
            ReallocateVector(vector, Math.Max(newCapacity, size + count));
        }
    }

    // CefRefPtr copy- and move-construct in place
    internal static void ConstructRefPtr(std.os* allocator, int where, od* value)
    {
        CopyRefPtr((od*)where, value);
    }

    internal static void ConstructRefPtr(std.os* allocator, od* where, od* value)
    {
        CopyRefPtr(where, value);
    }

    internal static void MoveConstructRefPtr(std.os* allocator, int where, od* value)
    {
        *(int*)where = *(int*)value;
        *(int*)value = 0;
    }

    // vector::_Buy for CefString (12 bytes) and pointer elements
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool BuyVector(std.ld* vector, uint count)
    {
        return BuyVector((int*)vector, count, 12u);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool BuyVector(std.eo* vector, uint count)
    {
        return BuyVector((int*)vector, count, 4u);
    }

    private static bool BuyVector(int* fields, uint count, uint size)
    {
        fields[0] = 0;
        fields[1] = 0;
        fields[2] = 0;
        if (count == 0u)
        {
            return false;
        }
        fields[0] = (int)Allocate(count, size, true);
        fields[1] = fields[0];
        fields[2] = fields[0] + (int)(count * size);
        return true;
    }

    // set<int>::_Buynode0: a 20-byte node whose links point at the head.
    internal static std.gw* AllocateSetNode(std.gy* set)
    {
        int* node = (int*)Allocate(1u, 20u, true);
        node[0] = *(int*)set;
        node[1] = *(int*)set;
        node[2] = *(int*)set;
        return (std.gw*)node;
    }

    // A 24-byte tree head node linked to itself.
    internal static void* CreateTreeHeadNode(std.py* container)
    {
        int* head = (int*)Allocate(1u, 24u, true);
        head[0] = (int)head;
        head[1] = (int)head;
        head[2] = (int)head;
        *((byte*)head + 12) = 1;
        *((byte*)head + 13) = 1;
        return head;
    }

    // The map node's value: a std::string.
    internal static void DestroyMapValue(std.el* value, uint flags)
    {
        TidyString((std.ci*)value, true, 0u);
    }

    // list::_Insert of one 8-byte value before where.
    internal static void InsertListValue(std.ni* list, std.nf where, std.nh* value)
    {
        std.np* next = (std.np*)(*(int*)&where);
        std.np* node = CreateListNode((std.nq*)list, next, (std.np*)(*(int*)((byte*)next + 4)));
        *(long*)((byte*)node + 8) = *(long*)value;
        *(int*)((byte*)list + 4) = *(int*)((byte*)list + 4) + 1;
        *(int*)((byte*)next + 4) = (int)node;
        *(int*)(*(int*)((byte*)node + 4)) = (int)node;
    }

    // basic_string::_Tidy: frees a heap buffer when built, back to the 16-byte inline buffer.
    internal static void TidyString(std.ci* str, [MarshalAs(UnmanagedType.U1)] bool built, uint newSize)
    {
        uint capacity = (uint)(*(int*)((byte*)str + 20));
        if (built && capacity >= 16u)
        {
            sbyte* heap = (sbyte*)(*(int*)str);
            if (newSize != 0u)
            {
                memmove(str, heap, newSize);
            }
            Deallocate(heap, capacity + 1u, 1u);
        }
        *(int*)((byte*)str + 20) = 15;
        *(int*)((byte*)str + 16) = (int)newSize;
        *((sbyte*)str + newSize) = 0;
    }

    // basic_streambuf eback, pptr, egptr, epptr, setg and setp: the get and put areas are reached
    // through the pointers at 12 (first), 16, 28 (next), 32, 44 (count) and 48.
    internal static sbyte* eback(std.gh* buffer)
    {
        return (sbyte*)(*(int*)(*(int*)((byte*)buffer + 12)));
    }

    internal static sbyte* pptr(std.gh* buffer)
    {
        return (sbyte*)(*(int*)(*(int*)((byte*)buffer + 32)));
    }

    internal static sbyte* egptr(std.gh* buffer)
    {
        return (sbyte*)(*(int*)(*(int*)((byte*)buffer + 28)) + *(int*)(*(int*)((byte*)buffer + 44)));
    }

    internal static sbyte* epptr(std.gh* buffer)
    {
        return (sbyte*)(*(int*)(*(int*)((byte*)buffer + 32)) + *(int*)(*(int*)((byte*)buffer + 48)));
    }

    internal static void setg(std.gh* buffer, int first, int next, int last)
    {
        *(int*)(*(int*)((byte*)buffer + 12)) = first;
        *(int*)(*(int*)((byte*)buffer + 28)) = next;
        *(int*)(*(int*)((byte*)buffer + 44)) = last - next;
    }

    internal static void setp(std.gh* buffer, int first, int last)
    {
        *(int*)(*(int*)((byte*)buffer + 16)) = first;
        *(int*)(*(int*)((byte*)buffer + 32)) = first;
        *(int*)(*(int*)((byte*)buffer + 48)) = last - first;
    }

    // basic_ios destruction: lets go of its stream buffer and tied stream.
    internal static void DestroyBasicIos(std.ee* ios)
    {
        *(int*)((byte*)ios + 40) = 0;
        *(int*)((byte*)ios + 44) = 0;
    }

    // ios_base destruction: frees the word array (16-byte nodes), the callbacks (12-byte nodes)
    // and the locale.
    internal static void DestroyIosBase(std.gi* ios)
    {
        for (int node = *(int*)((byte*)ios + 28), next; node != 0; node = next)
        {
            next = *(int*)node;
            delete((void*)node, 16u);
        }
        for (int node = *(int*)((byte*)ios + 32), next; node != 0; node = next)
        {
            next = *(int*)node;
            delete((void*)node, 12u);
        }
        delete((void*)*(int*)((byte*)ios + 36));
        *(int*)((byte*)ios + 28) = 0;
        *(int*)((byte*)ios + 32) = 0;
        *(int*)((byte*)ios + 36) = 0;
    }

    // _atexit_m: runs the function at process exit.
    internal static int _atexit_m(delegate*<void> function)
    {
        IntPtr address = (IntPtr)function;
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => ((delegate*<void>)address)();
        return 0;
    }

    // The exit-time destructor: headset callbacks after it are dropped.
    internal static void OnExit()
    {
        g_pcDirectoryApp = null;
    }

    // CefRefCount: an atomic add that returns the new count.
    internal static int AtomicAdd(int* count, int delta)
    {
        return Interlocked.Add(ref *count, delta);
    }

    // CefBaseRefCounted::AddRef and Release, slots 0 and 1 of the object's vtable.
    private static void CefAddRef(int pointer)
    {
        ((delegate* unmanaged[Thiscall]<int, void>)(*(int*)*(int*)pointer))(pointer);
    }

    private static void CefRelease(int pointer)
    {
        ((delegate* unmanaged[Thiscall]<int, byte>)(*(int*)(*(int*)pointer + 4)))(pointer);
    }

    // CefRefPtr destructors
    internal static void ReleaseRefPtr(cn* reference)
    {
        if (*(int*)reference != 0)
        {
            CefRelease(*(int*)reference);
        }
    }

    internal static void ReleaseRefPtr(eb* reference)
    {
        ReleaseRefPtr((cn*)reference);
    }

    internal static void ReleaseRefPtr(eu* reference)
    {
        ReleaseRefPtr((cn*)reference);
    }

    internal static void ReleaseRefPtr(od* reference)
    {
        ReleaseRefPtr((cn*)reference);
    }

    // CefRefPtr copy
    internal static void CopyRefPtr(od* destination, od* source)
    {
        *(int*)destination = *(int*)source;
        if (*(int*)source != 0)
        {
            CefAddRef(*(int*)source);
        }
    }

    // CefRefPtr assignment from a raw pointer
    internal static void AssignRefPtr(cn* reference, int pointer)
    {
        if (pointer != 0)
        {
            CefAddRef(pointer);
        }
        int old = *(int*)reference;
        *(int*)reference = pointer;
        if (old != 0)
        {
            CefRelease(old);
        }
    }

    // Release on the reference-counted base at this address
    internal static void ReleaseRefCounted(uint address)
    {
        CefRelease((int)address);
    }

    // CefString copy constructor
    internal static void CopyCefString(cl* target, cl* source)
    {
        *(int*)target = *(int*)source;
        *(int*)((byte*)target + 4) = 0;
        *((byte*)target + 8) = 0;
        _cef_string_utf16_t* data = *(_cef_string_utf16_t**)((byte*)source + 4);
        if (data != null)
        {
            SetCefString(target, *(char**)data, *(uint*)((byte*)data + 4), true);
        }
    }

    // CefString::AllocIfNeeded: an owned 12-byte cef_string_utf16_t.
    internal static void AllocCefStringIfNeeded(cl* str)
    {
        if (*(int*)((byte*)str + 4) == 0)
        {
            int* data = (int*)@new(12u);
            data[0] = 0;
            data[1] = 0;
            data[2] = 0;
            *(int*)((byte*)str + 4) = (int)data;
            *((byte*)str + 8) = 1;
        }
    }
}
