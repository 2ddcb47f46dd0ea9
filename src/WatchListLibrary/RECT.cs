/*
 * Four edge coordinates laid out in sequence for native rectangle interop.
 */
using System.Runtime.InteropServices;

namespace EllaRel.WatchListLibrary
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
