/*
 * Publishes a SystemAccentColor resource, starting from a fixed default and replacing it with the
 * user's DWM accent color from the registry. The result is cached in a static field, so only the
 * first instance reads the registry.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace Quaretix.Installer.UI.Components
{
    internal partial class Colors
    {
        private static Color? AccentColor;

        public Colors()
        {
            Add("SystemAccentColor", Color.FromRgb(0x89, 0xBA, 0x17));
            if (!AccentColor.HasValue)
            {
                try
                {
                    using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\DWM"))
                    {
                        if (key != null)
                        {
                            long value = (int) key.GetValue("AccentColor");

                            // The stored value holds alpha in its top byte and red, green and blue
                            // in its lowest, second and third bytes, so each shift picks out one
                            // byte.
                            AccentColor = Color.FromArgb((byte) (value >> 24), (byte) value, (byte) (value >> 8), (byte) (value >> 16));
                        }
                    }
                }
                catch {}
                if (!AccentColor.HasValue)
                {
                    // A missing key, a missing value or any exception while reading leaves the
                    // cache empty, so the default added above is cached instead.
                    AccentColor = (Color) this["SystemAccentColor"];
                }
            }

            this["SystemAccentColor"] = AccentColor.Value;
        }
    }
}
