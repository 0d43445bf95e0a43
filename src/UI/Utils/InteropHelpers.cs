/*
 * Splits a pointer-sized value into 16-bit words, e.g. 0x00200010 gives HIWORD 0x20 and LOWORD
 * 0x10. It also names the native libraries that DllImport uses.
 */
namespace Quaretix.Installer.UI.Utils
{
    public static class InteropHelpers
    {
        public static int HIWORD(System.IntPtr ptr)
        {
            return (ptr.ToInt32() >> 16) & 0xffff;
        }

        public static int LOWORD(System.IntPtr ptr)
        {
            return ptr.ToInt32() & 0xffff;
        }

        public static class Libraries
        {
            public const string USER32 = "user32.dll";
            public const string SHCORE = "shcore.dll";
        }
    }
}
