/*
 * Reads a screen's DPI through native calls. GetDpi takes a point one pixel inside the screen's
 * top-left corner and asks MonitorFromPoint for that monitor, falling back to the nearest one. It
 * then queries GetDpiForMonitor for the requested DPI kind and returns the horizontal value.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Quaretix.Installer.UI.Utils
{
    public static class InteropHelpersDpi
    {
        /// <summary>
        /// These values are passed straight to GetDpiForMonitor, so they follow its native
        /// MONITOR_DPI_TYPE numbering.
        /// </summary>
        public enum DpiType {
            Effective = 0,
            Angular = 1,
            Raw = 2,
        }

        private enum MonitorOptions : uint
        {
            MONITOR_DEFAULTTONULL = 0x00000000,
            MONITOR_DEFAULTTOPRIMARY = 0x00000001,
            MONITOR_DEFAULTTONEAREST = 0x00000002
        }

        [DllImport(InteropHelpers.Libraries.USER32)]
        private static extern IntPtr MonitorFromPoint([In] Point pt, [In] MonitorOptions dwFlags);
        [DllImport(InteropHelpers.Libraries.SHCORE)]
        private static extern int GetDpiForMonitor([In] IntPtr hmonitor, [In] DpiType dpiType, out uint dpiX, out uint dpiY);

        public static int GetDpi(this Screen screen, DpiType dpiType)
        {
            var pnt = new Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            var mon = MonitorFromPoint(pnt, MonitorOptions.MONITOR_DEFAULTTONEAREST);
            uint dpiX;
            uint dpiY;
            // GetDpiForMonitor exists only on Windows 8.1 and later. A failure throws, and only the
            // X value is returned.
            Marshal.ThrowExceptionForHR(GetDpiForMonitor(mon, dpiType, out dpiX, out dpiY));
            return (int) dpiX;
        }
    }
}
