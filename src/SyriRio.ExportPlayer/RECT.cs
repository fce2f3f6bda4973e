using System;
using System.Runtime.InteropServices;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// The Win32 RECT, as WINDOWPLACEMENT holds it.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
