using System;

namespace Quaretix.Installer.Shared.V1
{
    /// <summary>
    /// Windows releases by the version that Environment.OSVersion reports.
    /// </summary>
    public class WindowsVersion
    {
        public static readonly WindowsVersion Windows8_0 = new WindowsVersion(new Version(6, 2));
        public static readonly WindowsVersion Windows8_1 = new WindowsVersion(new Version(6, 3));

        private WindowsVersion(Version version)
        {
            Version = version;
        }

        public Version Version { get; }
    }
}
