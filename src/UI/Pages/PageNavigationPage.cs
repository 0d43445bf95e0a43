/*
 * Lists the installer's pages as consecutive values from 0 to 14, with Invalid set to -1 so it
 * sits outside that range.
 */
namespace Quaretix.Installer.UI.Pages
{
    /// <summary>
    ///     Enumeration of all available pages.
    /// </summary>
    public enum PageNavigationPage
    {
        Invalid = -1,
        InstallStart = 0,
        Eula = 1,
        InstallSettings = 2,
        Install = 3,
        InstallDone = 4,
        ExistingInstallation = 5,
        ChangeLocalization = 6,
        UninstallStart = 7,
        UninstallSettings = 8,
        Uninstall = 9,
        UninstallDone = 10,
        Error = 11,
        ErrorNew = 12,
        Dialog = 13,
        Initialization = 14,
    }
}
