/*
 * These methods operate on native structures through raw pointers, reading and writing fields as
 * 32-bit ints at fixed byte offsets. One group keeps a managed delegate proxy reachable from
 * native memory through a GCHandle slot. InitDelegateProxyRoot must run first, SetDelegateProxy
 * and the two getters work on the live slot, and FreeDelegateProxyRoot ends it. Other groups
 * manage malloc/free buffers, list nodes, map nodes and a vector of 4-byte reference-counted
 * elements (first, last and capacity-end pointers at offsets 0, 4 and 8), plus window placement,
 * QoS, Wi-Fi and critical-section setup and teardown. The PCDirectoryApp methods forward to a
 * browser process handler at offset 120 and a frame at offset 124, and open or close popup windows
 * held in handle slots. They share a call-in-progress byte at 113 and a sound timestamp at 264.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Returns the object held by the slot's handle, cast to the proxy type. The result is null
    /// until SetDelegateProxy stores a target, and the cast throws if the target has some other
    /// type.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe CMainFrame.delegate_proxy_type AccessDelegateProxy(mm* self)
    {
        // The slot holds a GCHandle as a 32-bit int, so this layout assumes 32-bit pointers. The
        // slot must not be 0, which FreeDelegateProxyRoot leaves behind.
        IntPtr value = (IntPtr)(*(int*)self);
        GCHandle handle = (GCHandle)value;
        return (CMainFrame.delegate_proxy_type)handle.Target;
    }

    /// <summary>
    /// Reads the slot exactly as AccessDelegateProxy does, so the two give the same result for the
    /// same slot.
    /// </summary>
    [SecuritySafeCritical]
    internal static unsafe CMainFrame.delegate_proxy_type GetDelegateProxy(mm* self)
    {
        IntPtr value = (IntPtr)(*(int*)self);
        GCHandle handle = (GCHandle)value;
        return (CMainFrame.delegate_proxy_type)handle.Target;
    }

    /// <summary>
    /// Replaces the target of the existing handle in place, so the handle value in the slot does
    /// not change and nothing is written back. Passing null clears the target without freeing the
    /// handle. Returns self.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe mm* SetDelegateProxy(mm* self, CMainFrame.delegate_proxy_type t)
    {
        IntPtr value = (IntPtr)(*(int*)self);
        GCHandle handle = (GCHandle)value;
        handle.Target = t;
        return self;
    }

    /// <summary>
    /// Releases the handle, so this slot no longer keeps the proxy object alive for the garbage
    /// collector.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeDelegateProxyRoot(mm* self)
    {
        IntPtr value = (IntPtr)(*(int*)self);
        GCHandle handle = (GCHandle)value;
        // The handle is freed once and the slot zeroed. After this, AccessDelegateProxy,
        // GetDelegateProxy and SetDelegateProxy must not be called on the slot until
        // InitDelegateProxyRoot runs again.
        handle.Free();
        *(int*)self = 0;
    }

    /// <summary>
    /// Allocates a normal (strong) handle, so any object SetDelegateProxy stores stays reachable
    /// until FreeDelegateProxyRoot frees the handle.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe mm* InitDelegateProxyRoot(mm* self)
    {
        // The handle starts with a null target. SetDelegateProxy sets the target later, and
        // AccessDelegateProxy or GetDelegateProxy read it back.
        IntPtr value = (IntPtr)GCHandle.Alloc(null);
        *(int*)self = (int)value.ToPointer();
        return self;
    }

    /// <summary>
    /// The body is empty, so a call has no effect.
    /// </summary>
    internal static unsafe void cqg(WTL.mn* self)
    {
    }

    /// <summary>
    /// Passes the address stored in the first 4 bytes to free. Because free accepts null, a slot
    /// holding 0 does nothing.
    /// </summary>
    internal static unsafe void FreeHeap(ATL.mk* self)
    {
        free((void*)(*(int*)self));
    }

    /// <summary>
    /// Requests nBytes from malloc and stores the resulting address in the first 4 bytes of self.
    /// The _TBBUTTON* cast only changes the pointer type.
    /// </summary>
    internal static unsafe void AllocateHeap(ATL.mk* self, uint nBytes)
    {
        _TBBUTTON* ptr = (_TBBUTTON*)malloc(nBytes);
        bool flag = ptr == null;
        if (flag)
        {
            // On allocation failure, AtlThrow gets this error code before the slot is written. The slot
            // then receives null if AtlThrow returns.
            AtlThrow(HResultOutOfMemory);
        }
        *(int*)self = (int)ptr;
    }

    internal static unsafe void cqs(WTL.mp* self)
    {
    }

    /// <summary>
    /// Destruction consists entirely of ClearArray.
    /// </summary>
    internal static unsafe void DestroyArray(ATL.md* self)
    {
        ClearArray(self);
    }

    /// <summary>
    /// Frees the buffer at offset 0 only when it is non-null, then always zeroes the fields at 4
    /// and 8. A second call on an already cleared array therefore leaves the same all-zero state.
    /// </summary>
    internal static unsafe void ClearArray(ATL.md* self)
    {
        uint num = (uint)(*(int*)self);
        bool flag = num != 0u;
        if (flag)
        {
            free((void*)num);
            *(int*)self = 0;
        }
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
    }

    /// <summary>
    /// Inserts each 8-byte source element from _First up to, but not including, _Last at _Where,
    /// one InsertListValue call per element. Equal pointers insert nothing. Pointers 24 bytes apart
    /// give three calls.
    /// </summary>
    internal static unsafe void InsertListRange(std.ni* self, std.nf _Where, std.nh* _First, std.nh* _Last, std.forward_iterator_tag category)
    {
        bool flag = (long)_First != (long)_Last;
        if (flag)
        {
            do
            {
                InsertListValue(self, _Where, _First);
                _First = (std.nh*)((byte*)_First + 8);
            }
            while ((long)_First != (long)_Last);
        }
    }

    /// <summary>
    /// Allocates one 16-byte node, writes the next link at offset 0 and the previous link at offset
    /// 4, and leaves the remaining bytes untouched.
    /// </summary>
    internal static unsafe std.np* CreateListNode(std.nq* self, std.np* _Next, std.np* _Prev)
    {
        std.np* ptr = (std.np*)Allocate(1u, 16u, true);
        // With no _Next, both links point at the new node itself, so the node forms a ring on its
        // own.
        bool flag = _Next == null;
        if (flag)
        {
            _Next = ptr;
            _Prev = ptr;
        }
        bool flag2 = ptr != null;
        if (flag2)
        {
            *(int*)ptr = (int)_Next;
        }
        std.np* prevSlot = (std.np*)((byte*)ptr + 4);
        bool flag3 = prevSlot != null;
        if (flag3)
        {
            *(int*)prevSlot = (int)_Prev;
        }
        return ptr;
    }

    /// <summary>
    /// Treats the settings block as a WINDOWPLACEMENT and fills it from the window handle stored in
    /// the first 4 bytes of Wnd.
    /// </summary>
    internal static unsafe void GetWindowSettings(CWindowSettings* self, ATL.CWindow* Wnd)
    {
        GetWindowPlacement(*(int*)Wnd, (tagWINDOWPLACEMENT*)self);
    }

    /// <summary>
    /// Restores the saved placement, then shows the window with nCmdShow. When the caller asks for
    /// 1 (SW_SHOWNORMAL), ShowWindow is called only if the saved showCmd is minimized.
    /// </summary>
    internal static unsafe void ApplyWindowSettings(CWindowSettings* self, ATL.CWindow* Wnd, int nCmdShow)
    {
        SetWindowPlacement(*(int*)Wnd, (tagWINDOWPLACEMENT*)self);
        bool flag = nCmdShow != 1;
        if (flag)
        {
            ShowWindow(*(int*)Wnd, nCmdShow);
        }
        else
        {
            // Offset 8 of WINDOWPLACEMENT is showCmd. A saved value of 2 or 6 (the minimized
            // states) is shown with 1 here. Any other saved value, such as 3, relies on
            // SetWindowPlacement alone.
            uint num = (uint)(*(int*)((byte*)self + 8));
            bool flag2 = num == 6u || num == 2u;
            if (flag2)
            {
                ShowWindow(*(int*)Wnd, 1);
            }
        }
    }

    /// <summary>
    /// The handler receives one reference to extra_info and releases it, doing nothing else.
    /// OnBrowserCreated and OnBrowserDestroyed follow the same pattern.
    /// </summary>
    internal static unsafe void OnRenderThreadCreated(CefRenderProcessHandler* self, eb* extra_info)
    {
        ReleaseRefPtr(extra_info);
    }

    internal static unsafe void OnWebKitInitialized(CefRenderProcessHandler* self)
    {
    }

    internal static unsafe void OnBrowserCreated(CefRenderProcessHandler* self, cn* browser)
    {
        ReleaseRefPtr(browser);
    }

    internal static unsafe void OnBrowserDestroyed(CefRenderProcessHandler* self, cn* browser)
    {
        ReleaseRefPtr(browser);
    }

    /// <summary>
    /// Compares all eight 16-bit words. Returns 1 only when all 16 address bytes are zero (the ::
    /// address) and 0 otherwise.
    /// </summary>
    internal static unsafe byte IN6_IS_ADDR_UNSPECIFIED(in6_addr* self)
    {
        bool flag = *(ushort*)self == 0 && *(ushort*)((byte*)self + 2) == 0 && *(ushort*)((byte*)self + 4) == 0 && *(ushort*)((byte*)self + 6) == 0 && *(ushort*)((byte*)self + 8) == 0 && *(ushort*)((byte*)self + 10) == 0 && *(ushort*)((byte*)self + 12) == 0 && *(ushort*)((byte*)self + 14) == 0;
        byte result;
        if (flag)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Reads the address family at offset 0. For 2 (AF_INET), the 4-byte address at offset 4 must
    /// be 0. For 23 (AF_INET6 on Windows), the 16 bytes at offset 4 are checked by
    /// IN6_IS_ADDR_UNSPECIFIED. Any other family returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsUnspecified(i3qos.IpAddress* self)
    {
        ushort num = *(ushort*)self;
        bool flag = num == 2;
        bool result;
        if (flag)
        {
            result = (*(int*)((byte*)self + 4) == 0);
        }
        else
        {
            bool flag2 = num == 23;
            if (flag2)
            {
                int num2;
                if (IN6_IS_ADDR_UNSPECIFIED((in6_addr*)((byte*)self + 4)) == 0)
                {
                    num2 = 0;
                }
                else
                {
                    num2 = 1;
                }
                result = (num2 != 0);
            }
            else
            {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Zeroes seven 16-bit fields, at offsets 0, 4, 24, 26, 28, 48 and 50. All other bytes of the
    /// filter keep whatever they held.
    /// </summary>
    internal static unsafe i3qos.QosDriver.QosFlowFilter* ConstructQosFlowFilter(i3qos.QosDriver.QosFlowFilter* self)
    {
        *(short*)self = 0;
        *(short*)((byte*)self + 4) = 0;
        *(short*)((byte*)self + 24) = 0;
        *(short*)((byte*)self + 26) = 0;
        *(short*)((byte*)self + 28) = 0;
        *(short*)((byte*)self + 48) = 0;
        *(short*)((byte*)self + 50) = 0;
        return self;
    }

    /// <summary>
    /// Clears the byte at 0, which DestroyQosDriver tests before doing any work. Sets the handle at
    /// 20 to -1, the value DestroyQosDriver treats as holding no handle. Also sets the 8-byte field
    /// at 8 to -1.
    /// </summary>
    internal static unsafe i3qos.QosDriver* ConstructQosDriver(i3qos.QosDriver* self)
    {
        *(sbyte*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(long*)((byte*)self + 8) = -1L;
        *(sbyte*)((byte*)self + 16) = 0;
        *(sbyte*)((byte*)self + 17) = 0;
        *(sbyte*)((byte*)self + 18) = 0;
        *(int*)((byte*)self + 20) = -1;
        return self;
    }

    /// <summary>
    /// Acts only when the byte at 0 is non-zero. It closes the handle at 20 unless that is -1
    /// (uint.MaxValue), resets it to -1 and clears the byte, so repeated calls close the handle at
    /// most once. The field at 8 is not touched.
    /// </summary>
    internal static unsafe void DestroyQosDriver(i3qos.QosDriver* self)
    {
        bool flag = *(byte*)self != 0;
        if (flag)
        {
            uint num = (uint)(*(int*)((byte*)self + 20));
            bool flag2 = num != uint.MaxValue;
            if (flag2)
            {
                CloseHandle(num);
                *(int*)((byte*)self + 20) = -1;
            }
            *(sbyte*)self = 0;
        }
    }

    internal static unsafe void AddRef(RenderProcessHandler* self)
    {
        // self points 92 bytes into the object that AtomicAdd receives. That offset must match the
        // object layout.
        AtomicAdd((int*)((byte*)self - 92), 1);
    }

    internal static unsafe void DestroyHandler(CefRenderProcessHandler* self)
    {
    }

    internal static unsafe void DestroyHandler(CefV8Handler* self)
    {
    }

    /// <summary>
    /// Returns the stored pointer as it is, without adding a reference.
    /// </summary>
    internal static unsafe CefMessageRouterRendererSide* GetMessageRouter(ol* self)
    {
        return (CefMessageRouterRendererSide*)(*(int*)self);
    }

    /// <summary>
    /// When the stored pointer is non-zero, ReleaseRefCounted receives the address 4 bytes past it.
    /// The slot itself is not changed here.
    /// </summary>
    internal static unsafe void ReleaseMessageRouter(ol* self)
    {
        uint num = (uint)(*(int*)self);
        bool flag = num != 0u;
        if (flag)
        {
            ReleaseRefCounted(num + 4u);
        }
    }

    /// <summary>
    /// Appends one 4-byte element: offset 0 is the first element, 4 is one past the last, and 8 is
    /// the end of capacity. When _Val lies inside the vector, the element at the same index is
    /// copied after any growth. Otherwise _Val is moved into the new slot. In both paths the last
    /// pointer then advances by 4.
    /// </summary>
    internal static unsafe void PushBackMoved(std.oe* self, od* _Val)
    {
        int last = *(int*)((byte*)self + 4);
        od* end = (od*)last;
        // True exactly when first <= _Val < last, that is, when _Val is one of this vector's own
        // elements.
        bool flag = (ulong)(long)_Val < (ulong)(long)end && !((uint)(*(int*)self) > (ulong)(long)_Val);
        if (flag)
        {
            od* first = (od*)(*(int*)self);
            // The index is taken before any growth because ReserveVector may move the storage, which would
            // leave _Val pointing into the released block. Elements are 4 bytes, so a byte offset
            // of 12 from the first element gives index 3.
            long index = ((long)_Val - (long)first) >> 2;
            // The vector is full when last equals capacity end, and ReserveVector is asked for
            // room for one more element.
            bool flag2 = last == *(int*)((byte*)self + 8);
            if (flag2)
            {
                ReserveVector(self, 1u);
            }
            od* dest = (od*)(*(int*)((byte*)self + 4));
            // The source is rebuilt from the index against the current first pointer, which may
            // have changed during ReserveVector.
            od* source = (od*)(index * 4L + (long)(*(int*)self));
            od* placement = dest;
            bool constructed = false;
            // If CopyRefPtr throws, constructed stays false and the finally block passes the
            // destination slot to delete. The increment of last that follows is then skipped,
            // because the exception propagates. On this path the element is copied, not moved, so
            // the source keeps its reference.
            try
            {
                bool flag3 = dest == null;
                if (!flag3)
                {
                    CopyRefPtr(dest, source);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)placement, (void*)dest);
                }
            }
            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        }
        else
        {
            // The full test uses the last value read before any growth, which matches the current
            // capacity end only when no growth has happened yet.
            bool flag4 = last == *(int*)((byte*)self + 8);
            if (flag4)
            {
                ReserveVector(self, 1u);
            }
            // The move target is the last pointer re-read after ReserveVector, so it lies in the
            // current storage.
            MoveConstructRefPtr((std.os*)self, *(int*)((byte*)self + 4), _Val);
            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        }
    }

    /// <summary>
    /// Destruction consists entirely of TidyVector, which releases the elements and frees the
    /// storage.
    /// </summary>
    internal static unsafe void DestroyVector(std.oe* self)
    {
        TidyVector(self);
    }

    /// <summary>
    /// Same layout and steps as PushBackMoved. The one difference is the outside path, which copies
    /// _Val with ConstructRefPtr instead of moving it, so the caller's reference stays intact.
    /// </summary>
    internal static unsafe void PushBack(std.oe* self, od* _Val)
    {
        int last = *(int*)((byte*)self + 4);
        od* end = (od*)last;
        // This is true only when _Val lies inside this vector's own elements. The other branch
        // hands _Val to ConstructRefPtr unchanged, after any growth.
        bool flag = (ulong)(long)_Val < (ulong)(long)end && !((uint)(*(int*)self) > (ulong)(long)_Val);
        if (flag)
        {
            od* first = (od*)(*(int*)self);
            // As in PushBackMoved, the index is taken before ReserveVector can move the storage,
            // and it is computed as the byte offset divided by 4.
            long index = ((long)_Val - (long)first) >> 2;
            bool flag2 = last == *(int*)((byte*)self + 8);
            if (flag2)
            {
                ReserveVector(self, 1u);
            }
            // Here the source is rebuilt before dest is read. Both are taken after ReserveVector,
            // so this order gives the same result as in PushBackMoved.
            od* source = (od*)(index * 4L + (long)(*(int*)self));
            od* dest = (od*)(*(int*)((byte*)self + 4));
            od* placement = dest;
            bool constructed = false;
            try
            {
                bool flag3 = dest == null;
                if (!flag3)
                {
                    CopyRefPtr(dest, source);
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)placement, (void*)dest);
                }
            }
            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        }
        else
        {
            bool flag4 = last == *(int*)((byte*)self + 8);
            if (flag4)
            {
                ReserveVector(self, 1u);
            }
            ConstructRefPtr((std.os*)self, *(int*)((byte*)self + 4), _Val);
            *(int*)((byte*)self + 4) = *(int*)((byte*)self + 4) + 4;
        }
    }

    /// <summary>
    /// Returns the raw stored pointer with no change to its reference count. GetV8Context does the
    /// same.
    /// </summary>
    internal static unsafe CefV8Value* GetV8Value(od* self)
    {
        return (CefV8Value*)(*(int*)self);
    }

    internal static unsafe CefV8Context* GetV8Context(fu* self)
    {
        return (CefV8Context*)(*(int*)self);
    }

    /// <summary>
    /// Frees the single 40-byte node at offset 0, the size both CreateMapHeadNode and
    /// AllocateMapNode allocate.
    /// </summary>
    internal static unsafe void FreeMapHead(std.oq* self)
    {
        Deallocate((void*)*(int*)self, 1u, 40u);
    }

    /// <summary>
    /// Does nothing when the first pointer is null. Otherwise it releases each element from first
    /// to last, frees the block by its capacity, and zeroes all three pointers. For first 0x1000
    /// and capacity end 0x1010, four 4-byte elements are deallocated.
    /// </summary>
    internal static unsafe void TidyVector(std.oe* self)
    {
        uint first = (uint)(*(int*)self);
        bool flag = first != 0u;
        if (flag)
        {
            od* end = (od*)(*(int*)((byte*)self + 4));
            od* current = (od*)first;
            bool flag2 = current != end;
            if (flag2)
            {
                do
                {
                    ReleaseRefPtr(current);
                    current = (od*)((byte*)current + 4);
                }
                while (current != end);
            }
            // First is read again before deallocation, after the release loop over the elements
            // has run.
            first = (uint)(*(int*)self);
            Deallocate((void*)first, (uint)((int)((uint)(*(int*)((byte*)self + 8)) - first) >> 2), 4u);
            *(int*)self = 0;
            *(int*)((byte*)self + 4) = 0;
            *(int*)((byte*)self + 8) = 0;
        }
    }

    /// <summary>
    /// Frees one 40-byte node. The self argument is not used.
    /// </summary>
    internal static unsafe void FreeMapNode(std.oq* self, std.oo* _Pnode)
    {
        Deallocate((void*)_Pnode, 1u, 40u);
    }

    /// <summary>
    /// Allocates _Count slots and copy-constructs the current elements into them. It then releases
    /// the old elements, frees the old block and points first, last and capacity end into the new
    /// block. _Count must be at least the current element count, because every element is copied.
    /// </summary>
    internal static unsafe void ReallocateVector(std.oe* self, uint _Count)
    {
        od* ptr = (od*)Allocate(_Count, 4u, true);
        UninitializedCopy((od*)(*(int*)self), (od*)(*(int*)((byte*)self + 4)), ptr, (std.op*)self);
        int num = *(int*)((byte*)self + 4);
        int num2 = *(int*)self;
        // The size is taken before the old block is released. With 3 elements and _Count 6 at new
        // block P, last becomes P+12 and capacity end becomes P+24.
        uint num3 = (uint)(num - num2 >> 2);
        bool flag = num2 != 0;
        if (flag)
        {
            od* end = (od*)num;
            od* current = (od*)num2;
            bool flag2 = current != end;
            if (flag2)
            {
                do
                {
                    ReleaseRefPtr(current);
                    current = (od*)((byte*)current + 4);
                }
                while (current != end);
            }
            num2 = *(int*)self;
            Deallocate((void*)num2, (uint)(*(int*)((byte*)self + 8) - num2 >> 2), 4u);
        }
        *(int*)((byte*)self + 8) = (int)ptr + (int)_Count * 4;
        *(int*)((byte*)self + 4) = (int)ptr + (int)num3 * 4;
        *(int*)self = (int)ptr;
    }

    internal static unsafe std.oo* CreateMapHeadNode(std.oq* self)
    {
        // This builds a 40-byte node whose three links all refer to the node itself. The flag
        // bytes at 12 and 13 are set to 1, which AllocateMapNode never does for its nodes.
        std.oo* ptr = (std.oo*)Allocate(1u, 40u, true);
        bool flag = ptr != null;
        if (flag)
        {
            *(int*)ptr = (int)ptr;
        }
        std.oo* ptr2 = (std.oo*)((byte*)ptr + 4);
        bool flag2 = ptr2 != null;
        if (flag2)
        {
            *(int*)ptr2 = (int)ptr;
        }
        std.oo* ptr3 = (std.oo*)((byte*)ptr + 8);
        bool flag3 = ptr3 != null;
        if (flag3)
        {
            *(int*)ptr3 = (int)ptr;
        }
        *(sbyte*)((byte*)ptr + 12) = 1;
        *(sbyte*)((byte*)ptr + 13) = 1;
        return ptr;
    }

    /// <summary>
    /// Copy-constructs each 4-byte element from _First up to _Last into consecutive slots starting
    /// at _Dest. Returns one past the last slot written, which is _Dest itself for an empty range.
    /// </summary>
    internal static unsafe od* UninitializedCopy(od* _First, od* _Last, od* _Dest, std.op* _Al)
    {
        od* ptr = _Dest;
        od* ptr2 = _First;
        while (ptr2 != _Last)
        {
            ConstructRefPtr((std.os*)_Al, ptr, ptr2);
            ptr = (od*)((byte*)ptr + 4);
            ptr2 = (od*)((byte*)ptr2 + 4);
        }
        return ptr;
    }

    /// <summary>
    /// Allocates a 40-byte node and sets its three links at 0, 4 and 8 to the node pointer stored
    /// at self's offset 0. The flag bytes at 12 and 13 are left as allocated.
    /// </summary>
    internal static unsafe std.oo* AllocateMapNode(std.oq* self)
    {
        std.oo* ptr = (std.oo*)Allocate(1u, 40u, true);
        bool flag = ptr != null;
        if (flag)
        {
            *(int*)ptr = *(int*)self;
        }
        std.oo* ptr2 = (std.oo*)((byte*)ptr + 4);
        bool flag2 = ptr2 != null;
        if (flag2)
        {
            *(int*)ptr2 = *(int*)self;
        }
        std.oo* ptr3 = (std.oo*)((byte*)ptr + 8);
        bool flag3 = ptr3 != null;
        if (flag3)
        {
            *(int*)ptr3 = *(int*)self;
        }
        return ptr;
    }

    internal static unsafe void OnContextInitialized(CefBrowserProcessHandler* self)
    {
    }

    /// <summary>
    /// Releases the command_line reference it is handed, and does nothing else.
    /// OnRenderProcessThreadCreated does the same with extra_info.
    /// </summary>
    internal static unsafe void OnBeforeChildProcessLaunch(CefBrowserProcessHandler* self, eu* command_line)
    {
        ReleaseRefPtr(command_line);
    }

    internal static unsafe void OnRenderProcessThreadCreated(CefBrowserProcessHandler* self, eb* extra_info)
    {
        ReleaseRefPtr(extra_info);
    }

    internal static unsafe void OnScheduleMessagePumpWork(CefBrowserProcessHandler* self, long delay_ms)
    {
    }

    /// <summary>
    /// Blocks until the critical section stored at offset 0 is entered. It then sets the byte at 4,
    /// which UnlockWindowCreate checks before leaving. The result is always 0.
    /// </summary>
    internal static unsafe int LockWindowCreate(WTL.CWindowCreateCriticalSectionLock* self)
    {
        EnterCriticalSection(*(int*)self);
        *(sbyte*)((byte*)self + 4) = 1;
        return 0;
    }

    /// <summary>
    /// This method and the following cv methods up to cvq have empty bodies. Each accepts its
    /// arguments and returns without touching self.
    /// </summary>
    internal static unsafe void cuz(IPCDirectoryApplicationMethods* self)
    {
    }

    internal static unsafe void cva(IPCDirectoryApplicationMethods* self, WTL.CString* tag)
    {
    }

    internal static unsafe void cvb(IPCDirectoryApplicationMethods* self, int count)
    {
    }

    internal static unsafe void cvc(IPCDirectoryApplicationMethods* self)
    {
    }

    internal static unsafe void cvd(IPCDirectoryApplicationMethods* self)
    {
    }

    internal static unsafe void cve(IPCDirectoryApplicationMethods* self)
    {
    }

    internal static unsafe void cvf(IPCDirectoryApplicationMethods* self, [MarshalAs(UnmanagedType.U1)] bool mode)
    {
    }

    internal static unsafe void cvg(IPCDirectoryApplicationMethods* self)
    {
    }

    internal static unsafe void cvh(IPCDirectoryApplicationMethods* self, int downloadID, WTL.CString* fullPath)
    {
    }

    internal static unsafe void cvi(IPCDirectoryApplicationMethods* self, int downloadID, int percentage)
    {
    }

    internal static unsafe void cvj(IPCDirectoryApplicationMethods* self, int downloadID, WTL.CString* fullPath)
    {
    }

    internal static unsafe void cvk(IPCDirectoryApplicationMethods* self)
    {
    }

    internal static unsafe void cvl(IPCDirectoryApplicationMethods* self)
    {
    }

    internal static unsafe void cvm(IPCDirectoryApplicationMethods* self, [MarshalAs(UnmanagedType.U1)] bool show)
    {
    }

    internal static unsafe void cvn(IPCDirectoryApplicationMethods* self, int command)
    {
    }

    internal static unsafe void cvo(IPCDirectoryApplicationMethods* self, WTL.CString* uri)
    {
    }

    internal static unsafe void cvp(IPCDirectoryApplicationMethods* self)
    {
    }

    internal static unsafe void cvq(IPCDirectoryApplicationMethods* self, int deviceID, WTL.CString* jabraEvent, [MarshalAs(UnmanagedType.U1)] bool value)
    {
    }

    internal static unsafe void UnlockWindowCreate(WTL.CWindowCreateCriticalSectionLock* self)
    {
        WTL.CWindowCreateCriticalSectionLock* ptr = (WTL.CWindowCreateCriticalSectionLock*)((byte*)self + 4);
        // The lock is left only if LockWindowCreate entered it, and the byte is cleared, so a second release
        // does nothing.
        bool flag = *(byte*)ptr != 0;
        if (flag)
        {
            LeaveCriticalSection(*(int*)self);
            *(sbyte*)ptr = 0;
        }
    }

    /// <summary>
    /// Frees the library at offset 0 only when one is loaded. It always zeroes the five fields from
    /// 4 to 20, leaving the all-zero state that ConstructWifiDetector starts from.
    /// </summary>
    internal static unsafe void UnloadWlanApi(WifiDetector* self)
    {
        uint num = (uint)(*(int*)self);
        bool flag = num != 0u;
        if (flag)
        {
            FreeLibrary(num);
            *(int*)self = 0;
        }
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        *(int*)((byte*)self + 12) = 0;
        *(int*)((byte*)self + 16) = 0;
        *(int*)((byte*)self + 20) = 0;
    }

    /// <summary>
    /// All six fields are zeroed before LoadWlanApi runs, so UnloadWlanApi sees zeros in any field
    /// loading leaves unset.
    /// </summary>
    internal static unsafe WifiDetector* ConstructWifiDetector(WifiDetector* self)
    {
        *(int*)self = 0;
        *(int*)((byte*)self + 4) = 0;
        *(int*)((byte*)self + 8) = 0;
        *(int*)((byte*)self + 12) = 0;
        *(int*)((byte*)self + 16) = 0;
        *(int*)((byte*)self + 20) = 0;
        LoadWlanApi(self);
        return self;
    }

    /// <summary>
    /// Destruction consists entirely of UnloadWlanApi.
    /// </summary>
    internal static unsafe void DestroyWifiDetector(WifiDetector* self)
    {
        UnloadWlanApi(self);
    }

    internal static unsafe void AddRef(PCDirectoryApp* self)
    {
        // self points 8 bytes into the object that AtomicAdd receives. That offset must match the object
        // layout.
        AtomicAdd((int*)((byte*)self - 8), 1);
    }

    internal static List<IxraVan.ShareableWindow> ListShareableWindows()
    {
        // The list from ListShareableScreens is extended in place with the
        // ListShareableTopLevelWindows results and returned, so its entries come first.
        List<IxraVan.ShareableWindow> windows = ListShareableScreens();
        List<IxraVan.ShareableWindow> collection = ListShareableTopLevelWindows();
        windows.AddRange(collection);
        return windows;
    }

    internal static unsafe void DestroyHandler(CefBrowserProcessHandler* self)
    {
    }

    internal static unsafe void OnIncomingCallClicked(PCDirectoryApp* self, object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Keeps at most one waiting window in the slot at offset 20. A show request while a window
    /// already exists does nothing, not even re-activation. Hiding closes the window and clears the
    /// slot, so the next show creates a fresh window.
    /// </summary>
    internal static unsafe void ShowWaitingForConnection(PCDirectoryApp* self, [MarshalAs(UnmanagedType.U1)] bool show)
    {
        ps* waitingWindow = (ps*)((byte*)self + 20);
        bool flag = show;
        if (flag)
        {
            bool flag2 = object.ReferenceEquals((object)GetWaitingForConnectionWindow(waitingWindow), (object)null);
            if (flag2)
            {
                SetWaitingForConnectionWindow(waitingWindow, new IxraVan.WaitingForConnectionWindow());
                AccessWaitingForConnectionWindow(waitingWindow).Show();
                AccessWaitingForConnectionWindow(waitingWindow).Activate();
            }
        }
        else
        {
            bool flag3 = !object.ReferenceEquals((object)GetWaitingForConnectionWindow(waitingWindow), (object)null);
            if (flag3)
            {
                AccessWaitingForConnectionWindow(waitingWindow).Close();
                SetWaitingForConnectionWindow(waitingWindow, (IxraVan.WaitingForConnectionWindow)null);
            }
        }
    }

    /// <summary>
    /// An afterTime of exactly 0 calls buh on the browser process handler at once. Any other value,
    /// including a negative one, goes to StartTimerAfter on the frame at offset 124.
    /// </summary>
    internal static unsafe void cxc(PCDirectoryApp* self, double afterTime)
    {
        bool flag = afterTime == 0.0;
        if (flag)
        {
            buh(GetBrowserProcessHandler((lz*)((byte*)self + 120)));
        }
        else
        {
            StartTimerAfter((CMainFrame*)((byte*)self + 124), afterTime);
        }
    }

    internal static unsafe void ActivateMainFrame(PCDirectoryApp* self)
    {
        RestoreAndActivate((CMainFrame*)((byte*)self + 124));
    }

    internal static unsafe void cxe(PCDirectoryApp* self, WTL.CString* tag)
    {
        btq(GetBrowserProcessHandler((lz*)((byte*)self + 120)), tag);
    }

    /// <summary>
    /// Marks the browser process handler active, then activates each open popup in turn:
    /// select-share at 56, geolocation permission at 60 and waiting-for-connection at 20. Slots
    /// that hold null are skipped.
    /// </summary>
    internal static unsafe void OnActivate(PCDirectoryApp* self)
    {
        SetActive(GetBrowserProcessHandler((lz*)((byte*)self + 120)), true);
        bool flag = !object.ReferenceEquals((object)GetSelectShare((pk*)((byte*)self + 56)), (object)null);
        if (flag)
        {
            AccessSelectShare((pk*)((byte*)self + 56)).Activate();
        }
        bool flag2 = !object.ReferenceEquals((object)GetGeolocationPermissionWindow((pj*)((byte*)self + 60)), (object)null);
        if (flag2)
        {
            AccessGeolocationPermissionWindow((pj*)((byte*)self + 60)).Activate();
        }
        bool flag3 = !object.ReferenceEquals((object)GetWaitingForConnectionWindow((ps*)((byte*)self + 20)), (object)null);
        if (flag3)
        {
            AccessWaitingForConnectionWindow((ps*)((byte*)self + 20)).Activate();
        }
    }

    internal static unsafe void OnDeactivate(PCDirectoryApp* self)
    {
        SetActive(GetBrowserProcessHandler((lz*)((byte*)self + 120)), false);
    }

    internal static unsafe void cxj(PCDirectoryApp* self)
    {
        bts(GetBrowserProcessHandler((lz*)((byte*)self + 120)));
    }

    /// <summary>
    /// The window handle is stored at offset 128, and the title's first 4 bytes hold the address of
    /// its text.
    /// </summary>
    internal static unsafe void SetTitle(PCDirectoryApp* self, WTL.CString* title)
    {
        SetWindowTextW(*(int*)((byte*)self + 128), *(int*)title);
    }

    internal static unsafe void cxl(PCDirectoryApp* self)
    {
        btj(GetBrowserProcessHandler((lz*)((byte*)self + 120)));
    }

    /// <summary>
    /// Only stores mode in the byte at offset 112.
    /// </summary>
    internal static unsafe void cxm(PCDirectoryApp* self, [MarshalAs(UnmanagedType.U1)] bool mode)
    {
        *(bool*)((byte*)self + 112) = mode;
    }

    internal static unsafe void cxn(PCDirectoryApp* self)
    {
        btt(GetBrowserProcessHandler((lz*)((byte*)self + 120)));
    }

    /// <summary>
    /// Message 273 is WM_COMMAND, with command as wParam and 0 as lParam. SendMessageW returns only
    /// after the window procedure has handled the message.
    /// </summary>
    internal static unsafe void SendCommand(PCDirectoryApp* self, int command)
    {
        SendMessageW(*(int*)((byte*)self + 128), 273u, (uint)command, 0);
    }

    /// <summary>
    /// Forwards to the LoadURI overload of the browser process handler at offset 120.
    /// </summary>
    internal static unsafe void LoadURI(PCDirectoryApp* self, WTL.CString* uri)
    {
        LoadURI(GetBrowserProcessHandler((lz*)((byte*)self + 120)), uri);
    }

    /// <summary>
    /// A chat popup that is showing is destroyed and its slot cleared first, so a chat popup and a
    /// call popup are never shown together.
    /// </summary>
    internal static unsafe void ShowIncomingCall(PCDirectoryApp* self, WTL.CString* from, WTL.CString* icon)
    {
        pr* chatPopup = (pr*)((byte*)self + 24);
        bool flag = !object.ReferenceEquals((object)GetNewChatMessagePopup(chatPopup), (object)null);
        if (flag)
        {
            AccessNewChatMessagePopup(chatPopup).Destroy();
            SetNewChatMessagePopup(chatPopup, (IxraVan.NewChatMessagePopup)null);
        }
        pq* callPopup = (pq*)((byte*)self + 28);
        // A call popup is created only when none exists and notifications are on. This path plays
        // no sound, unlike ShowIncomingVideoCall.
        bool flag2 = object.ReferenceEquals((object)GetIncomingCallPopup(callPopup), (object)null) && GetPreferences((ex*)((byte*)self + 40)).ShowNotifications;
        if (flag2)
        {
            *(sbyte*)((byte*)self + 113) = 1;
            SetIncomingCallPopup(callPopup, new IxraVan.IncomingCallPopup());
            IxraVan.ChatNotifyViewModel chatNotifyViewModel = new IxraVan.ChatNotifyViewModel();
            // Each CString's first 4 bytes point to zero-terminated UTF-16 text, and new string
            // reads up to that terminator.
            char* ptr = (char*)(*(int*)from);
            chatNotifyViewModel.From = new string(ptr);
            ptr = (char*)(*(int*)icon);
            chatNotifyViewModel.IconPath = new string(ptr);
            chatNotifyViewModel.AssetURL = GetRootString((pu*)((byte*)self + 16));
            AccessIncomingCallPopup(callPopup).ShowActivated = false;
            AccessIncomingCallPopup(callPopup).DataContext = chatNotifyViewModel;
            // The delegate map lies 4 bytes in and the owner 16 bytes before self.
            // Delegate.Combine adds these handlers to any already attached, so the proxy callbacks
            // run alongside them.
            msclr.delegate_map.@internal.ma* delegateMap = (msclr.delegate_map.@internal.ma*)((byte*)self + 4);
            PCDirectoryApp* owner = (PCDirectoryApp*)((byte*)self - 16);
            IxraVan.IncomingCallPopup incomingCallPopup2 = AccessIncomingCallPopup(callPopup);
            incomingCallPopup2.OnIncomingCallWindowClicked = (IxraVan.IncomingCallPopup.IncomingCallWindowClicked)Delegate.Combine(incomingCallPopup2.OnIncomingCallWindowClicked, new IxraVan.IncomingCallPopup.IncomingCallWindowClicked(GetOrCreateDelegateProxy(delegateMap, owner).onIncomingCallClicked));
            IxraVan.IncomingCallPopup incomingCallPopup3 = AccessIncomingCallPopup(callPopup);
            incomingCallPopup3.OnIncomingCallWindowClosed = (IxraVan.IncomingCallPopup.IncomingCallWindowClosed)Delegate.Combine(incomingCallPopup3.OnIncomingCallWindowClosed, new IxraVan.IncomingCallPopup.IncomingCallWindowClosed(GetOrCreateDelegateProxy(delegateMap, owner).onIncomingCallClosed));
            AccessIncomingCallPopup(callPopup).Show();
        }
    }

    /// <summary>
    /// The popup is destroyed and the call sound stopped only when callsLeft is 0, but the byte at
    /// 113 is cleared in every case. With callsLeft 1, the popup stays open while chat
    /// notifications become possible again.
    /// </summary>
    internal static unsafe void EndIncomingCall(PCDirectoryApp* self, int callsLeft)
    {
        bool flag = callsLeft == 0;
        if (flag)
        {
            pq* callPopup = (pq*)((byte*)self + 28);
            bool flag2 = !object.ReferenceEquals((object)GetIncomingCallPopup(callPopup), (object)null);
            if (flag2)
            {
                AccessIncomingCallPopup(callPopup).Destroy();
                SetIncomingCallPopup(callPopup, (IxraVan.IncomingCallPopup)null);
            }
            GetPreferences((ex*)((byte*)self + 40)).stopIncomingCallNotificationSound();
        }
        *(sbyte*)((byte*)self + 113) = 0;
    }

    /// <summary>
    /// When no call popup exists, the call sound plays even if notifications are off. The popup
    /// itself, marked as a video call, and the byte at 113 depend on ShowNotifications.
    /// </summary>
    internal static unsafe void ShowIncomingVideoCall(PCDirectoryApp* self, WTL.CString* from, WTL.CString* icon)
    {
        pr* chatPopup = (pr*)((byte*)self + 24);
        bool flag = !object.ReferenceEquals((object)GetNewChatMessagePopup(chatPopup), (object)null);
        if (flag)
        {
            AccessNewChatMessagePopup(chatPopup).Destroy();
            SetNewChatMessagePopup(chatPopup, (IxraVan.NewChatMessagePopup)null);
        }
        pq* callPopup = (pq*)((byte*)self + 28);
        bool flag2 = object.ReferenceEquals((object)GetIncomingCallPopup(callPopup), (object)null);
        if (flag2)
        {
            ex* settings = (ex*)((byte*)self + 40);
            GetPreferences(settings).playIncomingCallNotificationSound();
            bool showNotifications = GetPreferences(settings).ShowNotifications;
            if (showNotifications)
            {
                *(sbyte*)((byte*)self + 113) = 1;
                SetIncomingCallPopup(callPopup, new IxraVan.IncomingCallPopup());
                IxraVan.ChatNotifyViewModel chatNotifyViewModel = new IxraVan.ChatNotifyViewModel();
                char* ptr = (char*)(*(int*)from);
                chatNotifyViewModel.From = new string(ptr);
                ptr = (char*)(*(int*)icon);
                chatNotifyViewModel.IconPath = new string(ptr);
                chatNotifyViewModel.AssetURL = GetRootString((pu*)((byte*)self + 16));
                chatNotifyViewModel.IsVideoCall = true;
                AccessIncomingCallPopup(callPopup).ShowActivated = false;
                AccessIncomingCallPopup(callPopup).DataContext = chatNotifyViewModel;
                msclr.delegate_map.@internal.ma* delegateMap = (msclr.delegate_map.@internal.ma*)((byte*)self + 4);
                PCDirectoryApp* owner = (PCDirectoryApp*)((byte*)self - 16);
                IxraVan.IncomingCallPopup incomingCallPopup2 = AccessIncomingCallPopup(callPopup);
                incomingCallPopup2.OnIncomingCallWindowClicked = (IxraVan.IncomingCallPopup.IncomingCallWindowClicked)Delegate.Combine(incomingCallPopup2.OnIncomingCallWindowClicked, new IxraVan.IncomingCallPopup.IncomingCallWindowClicked(GetOrCreateDelegateProxy(delegateMap, owner).onIncomingCallClicked));
                IxraVan.IncomingCallPopup incomingCallPopup3 = AccessIncomingCallPopup(callPopup);
                incomingCallPopup3.OnIncomingCallWindowClosed = (IxraVan.IncomingCallPopup.IncomingCallWindowClosed)Delegate.Combine(incomingCallPopup3.OnIncomingCallWindowClosed, new IxraVan.IncomingCallPopup.IncomingCallWindowClosed(GetOrCreateDelegateProxy(delegateMap, owner).onIncomingCallClosed));
                AccessIncomingCallPopup(callPopup).Show();
            }
        }
    }

    /// <summary>
    /// Does nothing while the call byte at 113 is set. An existing chat popup is destroyed and then
    /// replaced in the same slot when notifications are on.
    /// </summary>
    internal static unsafe void ShowNewChatMessage(PCDirectoryApp* self, WTL.CString* from, WTL.CString* msg, WTL.CString* icon, WTL.CString* tag, [MarshalAs(UnmanagedType.U1)] bool mute)
    {
        bool flag = *((byte*)self + 113) == 0;
        if (flag)
        {
            pr* chatPopup = (pr*)((byte*)self + 24);
            bool flag2 = !object.ReferenceEquals((object)GetNewChatMessagePopup(chatPopup), (object)null);
            if (flag2)
            {
                AccessNewChatMessagePopup(chatPopup).Destroy();
            }
            // Sound is throttled to once per 2000 ms, using the tick stored at offset 264. With a
            // stored tick of 10000, a call at 11500 plays nothing and keeps the timestamp. A call
            // at 12500 plays the sound unless mute is set and stores 12500, and the timestamp is
            // stored even when muted.
            uint tickCount = GetTickCount();
            bool flag3 = tickCount > (uint)(*(int*)((byte*)self + 264) + 2000);
            if (flag3)
            {
                bool flag4 = !mute;
                if (flag4)
                {
                    GetPreferences((ex*)((byte*)self + 40)).playNotificationSound();
                }
                *(int*)((byte*)self + 264) = (int)tickCount;
            }
            bool showNotifications = GetPreferences((ex*)((byte*)self + 40)).ShowNotifications;
            if (showNotifications)
            {
                SetNewChatMessagePopup(chatPopup, new IxraVan.NewChatMessagePopup());
                IxraVan.ChatNotifyViewModel chatNotifyViewModel = new IxraVan.ChatNotifyViewModel();
                char* ptr = (char*)(*(int*)from);
                chatNotifyViewModel.From = new string(ptr);
                ptr = (char*)(*(int*)msg);
                chatNotifyViewModel.Message = new string(ptr);
                ptr = (char*)(*(int*)icon);
                chatNotifyViewModel.IconPath = new string(ptr);
                ptr = (char*)(*(int*)tag);
                chatNotifyViewModel.Tag = new string(ptr);
                chatNotifyViewModel.AssetURL = GetRootString((pu*)((byte*)self + 16));
                AccessNewChatMessagePopup(chatPopup).ShowActivated = false;
                AccessNewChatMessagePopup(chatPopup).DataContext = chatNotifyViewModel;
                msclr.delegate_map.@internal.ma* delegateMap = (msclr.delegate_map.@internal.ma*)((byte*)self + 4);
                PCDirectoryApp* owner = (PCDirectoryApp*)((byte*)self - 16);
                IxraVan.NewChatMessagePopup newChatMessagePopup2 = AccessNewChatMessagePopup(chatPopup);
                newChatMessagePopup2.OnNotificationWindowClicked = (IxraVan.NewChatMessagePopup.NotificationWindowClicked)Delegate.Combine(newChatMessagePopup2.OnNotificationWindowClicked, new IxraVan.NewChatMessagePopup.NotificationWindowClicked(GetOrCreateDelegateProxy(delegateMap, owner).onNotificationClicked));
                IxraVan.NewChatMessagePopup newChatMessagePopup3 = AccessNewChatMessagePopup(chatPopup);
                newChatMessagePopup3.OnNotificationWindowClosed = (IxraVan.NewChatMessagePopup.NotificationWindowClosed)Delegate.Combine(newChatMessagePopup3.OnNotificationWindowClosed, new IxraVan.NewChatMessagePopup.NotificationWindowClosed(GetOrCreateDelegateProxy(delegateMap, owner).onNotificationClosed));
                AccessNewChatMessagePopup(chatPopup).Show();
            }
            // Taskbar flashing depends only on FlashTaskBar, so it can happen even when no popup
            // is shown.
            bool flashTaskBar = GetPreferences((ex*)((byte*)self + 40)).FlashTaskBar;
            if (flashTaskBar)
            {
                FlashTaskbar((CMainFrame*)((byte*)self + 124));
            }
        }
    }

    /// <summary>
    /// Sets the byte at 12 and stores the asset URL at 16, which later becomes each popup's
    /// AssetURL. The unified-preferences flag goes to byte 114, and the frame is marked registered.
    /// </summary>
    internal static unsafe void Register(PCDirectoryApp* self, WTL.CString* assetURL, [MarshalAs(UnmanagedType.U1)] bool supportsUnifiedPreferences)
    {
        *(sbyte*)((byte*)self + 12) = 1;
        char* ptr = (char*)(*(int*)assetURL);
        SetRootString((pu*)((byte*)self + 16), new string(ptr));
        *(bool*)((byte*)self + 114) = supportsUnifiedPreferences;
        SetRegistered((CMainFrame*)((byte*)self + 124), true);
    }

    /// <summary>
    /// Clears the frame's registration and the byte at 12. The asset URL and byte 114 keep their
    /// values.
    /// </summary>
    internal static unsafe void Unregister(PCDirectoryApp* self)
    {
        SetRegistered((CMainFrame*)((byte*)self + 124), false);
        *(sbyte*)((byte*)self + 12) = 0;
    }
}
