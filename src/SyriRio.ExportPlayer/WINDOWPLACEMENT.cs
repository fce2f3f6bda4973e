/*
 * Matches the Win32 WINDOWPLACEMENT layout for interop; sequential layout keeps the native field
 * order.
 */
using System;
using System.Runtime.InteropServices;

namespace SyriRio.ExportPlayer
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        /// <summary>
        /// Win32 expects this field to be set to the structure's size before the call.
        /// </summary>
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }
}
