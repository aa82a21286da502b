using System;

namespace IxraVan
{
    /// <summary>
    /// A screen or a top-level window that can be shared, with its native handle.
    /// </summary>
    public class ShareableWindow
    {
        public ShareableWindowType Type { get; set; }
        public string Name { get; set; }
        public IntPtr Handle { get; set; }
    }
}
