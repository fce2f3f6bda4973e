using System;
using System.Runtime.InteropServices;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// The Win32 POINT, as WINDOWPLACEMENT holds it.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;
    }
}
