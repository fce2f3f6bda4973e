using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Xml.Serialization;
using SyriRio.ExportPlayer.Properties;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// Keeps the window's size, position and state between runs in the WindowPlacement user
    /// setting, as the XML of a WINDOWPLACEMENT.
    /// </summary>
    public static class WindowPlacement
    {
        const int SW_SHOWNORMAL = 1;
        const int SW_SHOWMINIMIZED = 2;

        static readonly XmlSerializer Serializer = new XmlSerializer(typeof(WINDOWPLACEMENT));

        [DllImport("user32.dll")]
        static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// Needs the window handle, so it is called once the source is initialized. An empty or
        /// unreadable setting leaves the window where it is, and a minimised window comes back
        /// normal.
        /// </summary>
        public static void RestorePlacement(Window window)
        {
            var xml = Settings.Default.WindowPlacement;
            if (string.IsNullOrWhiteSpace(xml))
            {
                return;
            }

            try
            {
                WINDOWPLACEMENT placement;
                using (var reader = new StringReader(xml))
                {
                    placement = (WINDOWPLACEMENT)Serializer.Deserialize(reader);
                }

                placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
                placement.flags = 0;
                placement.showCmd = placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd;

                SetWindowPlacement(new WindowInteropHelper(window).Handle, ref placement);
            }
            catch (InvalidOperationException exception)
            {
                typeof(WindowPlacement).Log().Warn(exception, "The saved window placement could not be read.");
            }
        }

        public static void SavePlacement(Window window)
        {
            // Windows wants the length filled in before it fills the rest.
            var placement = new WINDOWPLACEMENT { length = Marshal.SizeOf(typeof(WINDOWPLACEMENT)) };
            GetWindowPlacement(new WindowInteropHelper(window).Handle, ref placement);

            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, placement);
                Settings.Default.WindowPlacement = writer.ToString();
            }

            Settings.Default.Save();
        }
    }
}
