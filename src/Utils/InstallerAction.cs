using JetBrains.Annotations;

namespace Quaretix.Installer.Utils
{
    /// <summary>
    ///     Enumeration of executable action.
    /// </summary>
    [PublicAPI]
    internal enum InstallerAction
    {
        /// <summary>
        /// Explicit numbers keep each action's value stable if members are reordered.
        /// </summary>
        Install = 0,
        Uninstall = 1,
        Update = 2
    }
}
