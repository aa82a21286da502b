/*
 * Drives native-style entry points on Module1 through raw pointers. Each test builds or fills a
 * memory block, calls one routine, and checks exact field values or return codes afterwards. Stack
 * buffers are first filled with a marker value, so any byte a constructor leaves alone still shows
 * that marker. The download test chains calls on one app object, so its adds must come before the
 * updates and the proxy lookup.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace Security.Tests
{
    // Module1 is 32-bit code: these tests reach only what does not depend on the pointer width.
    public unsafe class ModuleTests
    {
        /// <summary>
        /// Pins the string while the action runs and hands over the address of a local that holds
        /// the character pointer, so the callee gets a pointer to a pointer to the characters. That
        /// address is valid only inside the action, because data is a plain local of this method
        /// and the pin ends with the fixed block.
        /// </summary>
        private static void WithPath(string path, Action<IntPtr> action)
        {
            fixed (char* chars = path)
            {
                char* data = chars;
                action((IntPtr)(&data));
            }
        }

        [Fact]
        public void DownloadsPutTheNewestFirstAndUpdateByID()
        {
            PCDirectoryApp* app = Module1.ConstructPCDirectoryApp();
            // The three adds use IDs 1, 2 and 1. The expected order /c, /b, /a shows that each add
            // goes to the front and that a repeated ID adds a new entry instead of replacing the
            // old one.
            WithPath("/a", p => Module1.AddDownload(app, 1, (WTL.CString*)p));
            WithPath("/b", p => Module1.AddDownload(app, 2, (WTL.CString*)p));
            WithPath("/c", p => Module1.AddDownload(app, 1, (WTL.CString*)p));
            var items = Module1.GetDownloadItems((ph*)((long)app + 104L));
            Assert.Equal(new[] { "/c", "/b", "/a" }, items.Select(i => i.FullPath));

            WithPath("/d", p => Module1.UpdateDownloadPath(app, 1, (WTL.CString*)p));
            Module1.UpdateDownloadPercentage(app, 1, 50);
            WithPath("/e", p => Module1.UpdateDownloadPath(app, 3, (WTL.CString*)p));
            Module1.UpdateDownloadPercentage(app, 3, 10);

            // The path update for ID 1 reaches both ID 1 entries, giving /d at positions 0 and 2,
            // while the percentage update reaches only the first. ID 3 was never added and changes
            // nothing. The same items object is read again here, so it reflects the updates.
            Assert.Equal(new[] { "/d", "/b", "/d" }, items.Select(i => i.FullPath));
            Assert.Equal(new[] { 50, 0, 0 }, items.Select(i => i.Percentage));

            // Opening a download whose file is not there yet leaves the client running.
            var proxy = Module1.GetOrCreateDelegateProxy((msclr.delegate_map.@internal.ma*)((long)app + 4L), (PCDirectoryApp*)((long)app - 16L));
            // items[0] is now the /d entry at 50 percent, and the test only requires that this
            // call returns without throwing.
            proxy.onDownloadEvent(items[0], EventArgs.Empty);
        }

        [Fact]
        public void EachMapHasOneDelegateProxy()
        {
            PCDirectoryApp* app = Module1.ConstructPCDirectoryApp();
            PCDirectoryApp* other = Module1.ConstructPCDirectoryApp();
            var map = (msclr.delegate_map.@internal.ma*)((long)app + 4L);

            // A second call with the same map must give back the same proxy instance, while the
            // map of a second app gives a distinct one.
            var proxy = Module1.GetOrCreateDelegateProxy(map, (PCDirectoryApp*)((long)app - 16L));

            Assert.NotNull(proxy);
            Assert.Same(proxy, Module1.GetOrCreateDelegateProxy(map, (PCDirectoryApp*)((long)app - 16L)));
            Assert.NotSame(proxy, Module1.GetOrCreateDelegateProxy((msclr.delegate_map.@internal.ma*)((long)other + 4L), (PCDirectoryApp*)((long)other - 16L)));
        }

        [Fact]
        public void TheQosDriverStartsClosedAndClosesOnce()
        {
            // Filling all 24 bytes with 0xAA first makes any byte the constructor skips stand out;
            // byte 19 is not checked.
            byte* driver = stackalloc byte[24];
            for (int i = 0; i < 24; i++) driver[i] = 0xAA;

            Module1.ConstructQosDriver((i3qos.QosDriver*)driver);
            Assert.Equal(0, driver[0]);
            Assert.Equal(0, *(int*)(driver + 4));
            Assert.Equal(-1L, *(long*)(driver + 8));
            Assert.Equal(new byte[3], new[] { driver[16], driver[17], driver[18] });
            Assert.Equal(-1, *(int*)(driver + 20));

            // Byte 0 is set by hand so the destroy call has something to reset: it must come back
            // as 0 while the int at offset 20 stays -1.
            driver[0] = 1;
            Module1.DestroyQosDriver((i3qos.QosDriver*)driver);
            Assert.Equal(0, driver[0]);
            Assert.Equal(-1, *(int*)(driver + 20));
        }

        [Fact]
        public void TheFlowFilterClearsOnlyItsSevenFields()
        {
            short* filter = stackalloc short[28];
            // Every short starts at -1, so after construction exactly the seven indexes in cleared
            // read zero and every other 16-bit slot must still read -1.
            for (int i = 0; i < 28; i++) filter[i] = -1;

            Module1.ConstructQosFlowFilter((i3qos.QosDriver.QosFlowFilter*)filter);

            int[] cleared = { 0, 2, 12, 13, 14, 24, 25 };
            for (int i = 0; i < 28; i++) Assert.Equal(cleared.Contains(i) ? 0 : -1, filter[i]);
        }

        [Fact]
        public void OnlyAZeroIPv4OrIPv6AddressIsUnspecified()
        {
            // The first two bytes hold the family value and the rest start zeroed; families 2 and
            // 23 count as unspecified while all other bytes are zero, but family 0 does not.
            byte* address = stackalloc byte[20];
            for (int i = 0; i < 20; i++) address[i] = 0;

            *(ushort*)address = 2;
            Assert.True(Module1.IsUnspecified((i3qos.IpAddress*)address));
            *(ushort*)address = 23;
            Assert.True(Module1.IsUnspecified((i3qos.IpAddress*)address));
            *(ushort*)address = 0;
            Assert.False(Module1.IsUnspecified((i3qos.IpAddress*)address));

            // A nonzero byte 19 makes the family 23 address specified, and then setting byte 4
            // makes the family 2 address specified.
            address[19] = 1;
            *(ushort*)address = 23;
            Assert.False(Module1.IsUnspecified((i3qos.IpAddress*)address));
            address[4] = 127;
            *(ushort*)address = 2;
            Assert.False(Module1.IsUnspecified((i3qos.IpAddress*)address));
        }

        [Fact]
        public void MultiplyCheckedThrowsOnOverflow()
        {
            // 65535 × 65537 is exactly 4294967295, the largest uint, so it must return. 65536 ×
            // 65536 is 2^32, one past the largest, and must throw a COMException with the given
            // code instead of wrapping to 0.
            Assert.Equal(uint.MaxValue, Module1.MultiplyChecked(65535u, 65537u));

            var error = Assert.Throws<COMException>(() => Module1.MultiplyChecked(65536u, 65536u));
            Assert.Equal(-2147024362, error.ErrorCode);
        }

        [Fact]
        public void BufferStateMapsTheModeBits()
        {
            // With a null first argument, each mode maps to one state: 0 gives 6, 1 gives 2, 3
            // gives 0, 8 gives 14 and 4 gives 22.
            Assert.Equal(new[] { 6, 2, 0, 14, 22 }, new[] { 0, 1, 3, 8, 4 }.Select(mode => Module1.GetBufferState(null, mode)));
        }

        [Fact]
        public void TheConversionBufferIsInlineUpToItsFixedLength()
        {
            sbyte* fixedBuffer = stackalloc sbyte[16];
            sbyte* buffer = fixedBuffer;

            // A request equal to the fixed length of 16 keeps the inline buffer. A request of 17
            // replaces it with a separate non-null block, and a later request of 8 switches back
            // to the inline buffer.
            Module1.AllocConversionBuffer(&buffer, 16, fixedBuffer, 16);
            Assert.True(buffer == fixedBuffer);
            Module1.AllocConversionBuffer(&buffer, 17, fixedBuffer, 16);
            Assert.True(buffer != fixedBuffer && buffer != null);
            Module1.AllocConversionBuffer(&buffer, 8, fixedBuffer, 16);
            Assert.True(buffer == fixedBuffer);
        }

        [Fact]
        public void TheConversionBufferRejectsInvalidArguments()
        {
            sbyte* fixedBuffer = stackalloc sbyte[16];
            sbyte* buffer = fixedBuffer;
            // The addresses become IntPtr outside the lambdas so that buffer itself is never
            // captured, because C# does not allow taking the address of a captured local inside a
            // lambda.
            IntPtr fixedAddress = (IntPtr)fixedBuffer, bufferAddress = (IntPtr)(&buffer);

            foreach (Action call in new Action[]
            {
                () => Module1.AllocConversionBuffer(null, 4, (sbyte*)fixedAddress, 16),
                () => Module1.AllocConversionBuffer((sbyte**)bufferAddress, -1, (sbyte*)fixedAddress, 16),
                () => Module1.AllocConversionBuffer((sbyte**)bufferAddress, 4, null, 16),
            })
            {
                // Each case breaks one argument: a null destination, a negative length or a null
                // fixed buffer. All three must throw a COMException with the same error code.
                Assert.Equal(-2147024809, Assert.Throws<COMException>(call).ErrorCode);
            }
        }

        [Fact]
        public void SmallBlocksAreAllocatedAndFreedPlainly()
        {
            // A count of 0 yields null. Ten items of 4 bytes give a 40-byte block, so writing
            // index 39 touches its last byte, and Deallocate gets the same count and size as the
            // allocation.
            Assert.True(Module1.Allocate(0u, 4u, true) == null);

            byte* block = (byte*)Module1.Allocate(10u, 4u, true);
            Assert.True(block != null);
            block[39] = 1;
            Module1.Deallocate(block, 10u, 4u);
        }
    }
}
