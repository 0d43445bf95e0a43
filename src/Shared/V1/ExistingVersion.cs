namespace Quaretix.Installer.Shared.V1
{
    /// <summary>
    /// What the core finds installed, compared with the version it installs.
    /// </summary>
    public class ExistingVersion
    {
        public static readonly ExistingVersion NotInstalled = new ExistingVersion(false);
        public static readonly ExistingVersion Installed = new ExistingVersion(false);
        public static readonly ExistingVersion OldInstalled = new ExistingVersion(false);
        /// <summary>
        /// An older build of this version, which the install updates.
        /// </summary>
        public static readonly ExistingVersion UpdateAvailable = new ExistingVersion(true);

        private ExistingVersion(bool canInstallUpdate)
        {
            CanInstallUpdate = canInstallUpdate;
        }

        public bool CanInstallUpdate { get; }
    }
}
