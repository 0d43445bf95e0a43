/*
 * Defines the installer's catalogue of error values and the rules that classify them. Each error
 * is a static Error built from a numeric code, a name string and a flag. Fixed arrays decide which
 * errors count as fatal, need a reboot, show details, get no e-mail support or are left out of
 * reports on a failed installation. GetAllErrors uses reflection to list the active errors.
 * HasOnlineManual and GetManualUrl resolve a help link: first from a localized resource override,
 * otherwise by joining a per-language base URL with a per-error anchor code.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.Localization;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.Utils;

#endregion

namespace Quaretix.Installer
{
    internal class Errors
    {

        /// <summary>
        /// The errors built with true as the third argument are exactly the ones listed in
        /// FatalErrors, but IsFatal reads only that array, so when adding an error keep the flag
        /// and the array in step.
        /// </summary>
        public static Error OK { get; } = new Error(0, "OK", false);
        public static Error CannotLoadCore { get; } = new Error(1, "CannotLoadCore", true);
        public static Error NewCoreAvailable { get; } = new Error(2, "NewCoreAvailable", false);
        public static Error UnhandledException { get; } = new Error(3, "UnhandledException", true);
        public static Error FatalError { get; } = new Error(4, "FatalError", true);
        public static Error GuidNotSet { get; } = new Error(5, "GuidNotSet", true);
        public static Error AnotherInstallerRunning { get; } = new Error(6, "AnotherInstallerRunning", true);
        public static Error SystemRequirementsNotMet { get; } = new Error(7, "SystemRequirementsNotMet", true);
        public static Error OldWindowsVersion { get; } = new Error(8, "OldWindowsVersion", true);
        public static Error WindowsUpdatesMissing { get; } = new Error(9, "WindowsUpdatesMissing", true);
        public static Error UnknownProduct { get; } = new Error(10, "UnknownProduct", true);
        public static Error MissingCoreDependencies { get; } = new Error(12, "MissingCoreDependencies", true);
        public static Error NoUpdateAvailable { get; } = new Error(13, "NoUpdateAvailable", false);
        public static Error NoAction { get; } = new Error(14, "NoAction", true);
        public static Error UnknownCommand { get; } = new Error(15, "UnknownCommand", true);
        public static Error UnknownRequirementCheck { get; } = new Error(16, "UnknownRequirementCheck", true);
        public static Error CannotCreateHardlink { get; } = new Error(17, "CannotCreateHardlink", false);
        public static Error InstallationNotFound { get; } = new Error(18, "InstallationNotFound", true);
        public static Error CoreNotLoaded { get; } = new Error(19, "CoreNotLoaded", true);
        public static Error CanceledByUser { get; } = new Error(20, "CanceledByUser", false);
        public static Error ServerError { get; } = new Error(21, "ServerError", false);
        /// <summary>
        /// Codes from 1000 upward form a second numbering block, and neither block is contiguous;
        /// the code, not the property's position, identifies an error.
        /// </summary>
        public static Error DownloadingFileFailed { get; } = new Error(1000, "DownloadingFileFailed", false);
        public static Error CannotCreateDeviceId { get; } = new Error(1001, "CannotCreateDeviceId", false);
        public static Error FilesInUse { get; } = new Error(1002, "FilesInUse", false);
        public static Error LowFreeSpace { get; } = new Error(1003, "LowFreeSpace", false);
        public static Error InvalidFileChecksum { get; } = new Error(1005, "InvalidFileChecksum", false);
        public static Error InternetNotAvailable { get; } = new Error(1006, "InternetNotAvailable", false);
        public static Error DownloadServerNotAvailable { get; } = new Error(1007, "DownloadServerNotAvailable", false);
        public static Error UnpackingFileFailed { get; } = new Error(1008, "UnpackingFileFailed", false);
        public static Error CannotGetInstallConfig { get; } = new Error(1009, "CannotGetInstallConfig", true);
        public static Error UnsupportedConfigVersion { get; } = new Error(1010, "UnsupportedConfigVersion", false);
        public static Error ExistingMsiInstallation { get; } = new Error(1011, "ExistingMsiInstallation", true);
        public static Error CannotRegisterUninstaller { get; } = new Error(1012, "CannotRegisterUninstaller", false);
        /// <summary>
        /// Properties marked [Obsolete] stay defined, but GetAllErrors leaves them out.
        /// </summary>
        [Obsolete]
        public static Error CannotWriteRegistrySettings { get; } = new Error(1013, "CannotWriteRegistrySettings", false);
        [Obsolete]
        public static Error CannotUninstallOldVersion { get; } = new Error(1014, "CannotUninstallOldVersion", false);
        public static Error CannotSwitchFolders { get; } = new Error(1015, "CannotSwitchFolders", false);
        public static Error CannotWriteInstallInfo { get; } = new Error(1016, "CannotWriteInstallInfo", false);
        public static Error ErrorCommand { get; } = new Error(1019, "ErrorCommand", false);
        public static Error WindowsIsShuttingDown { get; } = new Error(1020, "WindowsIsShuttingDown", false);
        public static Error CannotRegisterUpdater { get; } = new Error(1021, "CannotRegisterUpdater", false);
        public static Error CannotUnregisterUpdater { get; } = new Error(1022, "CannotUnregisterUpdater", false);
        public static Error CannotProcessAdminTasks { get; } = new Error(1023, "CannotProcessAdminTasks", false);
        [Obsolete]
        public static Error HelloDllOperationFailure { get; } = new Error(1024, "HelloDllOperationFailure", false);
        /// <summary>
        /// This property and the two reboot variants below pass the same name string as
        /// CannotSwitchFolders, so only their codes (1025, 1026, 1027 versus 1015) tell the four
        /// apart.
        /// </summary>
        public static Error CannotSwitchFolders2 { get; } = new Error(1025, "CannotSwitchFolders", false);
        public static Error CannotSwitchFoldersBeforeReboot { get; } = new Error(1026, "CannotSwitchFolders", false);
        public static Error CannotSwitchFoldersBeforeReboot2 { get; } = new Error(1027, "CannotSwitchFolders", false);
        public static Error HelloDllLoadLibraryFailure { get; } = new Error(1028, "HelloDllLoadLibraryFailure", false);
        public static Error HelloDllImportOldSettingsFailure { get; } = new Error(1029, "HelloDllImportOldSettingsFailure", false);
        public static Error HelloDllMethodInvokeFailure { get; } = new Error(1030, "HelloDllMethodInvokeFailure", false);


        /// <summary>
        /// IsFatal checks membership here; these seventeen are the same errors constructed with the
        /// flag set to true.
        /// </summary>
        private static readonly Error[] FatalErrors = {
            CannotLoadCore,
            UnhandledException,
            FatalError,
            GuidNotSet,
            AnotherInstallerRunning,
            SystemRequirementsNotMet,
            OldWindowsVersion,
            WindowsUpdatesMissing,
            UnknownProduct,
            MissingCoreDependencies,
            NoAction,
            UnknownCommand,
            UnknownRequirementCheck,
            InstallationNotFound,
            CoreNotLoaded,
            CannotGetInstallConfig,
            ExistingMsiInstallation,
        };

        /// <summary>
        /// Only the two before-reboot folder-switch errors count as reboot errors;
        /// CannotSwitchFolders and CannotSwitchFolders2 do not.
        /// </summary>
        private static readonly Error[] RebootErrors = new[] {
            CannotSwitchFoldersBeforeReboot,
            CannotSwitchFoldersBeforeReboot2,
        };

        private static readonly Error[] DetailsErrors = new[]
        {
            ExistingMsiInstallation,
            SystemRequirementsNotMet,
            OldWindowsVersion,
            WindowsUpdatesMissing,
            LowFreeSpace,
        };

        /// <summary>
        /// Holds every error in DetailsErrors plus InternetNotAvailable and the two before-reboot
        /// folder-switch errors.
        /// </summary>
        private static readonly Error[] NoEmailSupportErrors = new[]
        {
            InternetNotAvailable,
            CannotSwitchFoldersBeforeReboot,
            CannotSwitchFoldersBeforeReboot2,
            ExistingMsiInstallation,
            SystemRequirementsNotMet,
            OldWindowsVersion,
            WindowsUpdatesMissing,
            LowFreeSpace,
        };

        /// <summary>
        /// Low disk space and a user cancel are the only outcomes that
        /// DoNotReportOnInstallationFail excludes.
        /// </summary>
        private static readonly Error[] DoNotReportOnInstallationFailErrors = new[]
        {
            LowFreeSpace,
            CanceledByUser,
        };

        /// <summary>
        /// Each predicate is a linear Contains over its small array, so an error counts only if
        /// that exact entry was placed in the list.
        /// </summary>
        public static bool IsFatal(Error error) => FatalErrors.Contains(error);
        public static bool IsReboot(Error error) => RebootErrors.Contains(error);
        public static bool HasDetails(Error error) => DetailsErrors.Contains(error);
        public static bool NoEmailSupport(Error error) => NoEmailSupportErrors.Contains(error);
        public static bool DoNotReportOnInstallationFail(Error error) => DoNotReportOnInstallationFailErrors.Contains(error);

        /// <summary> Vrací všechny registrované chyby. </summary>
        [NotNull]
        public static List<Error> GetAllErrors()
        {
            List<Error> result = new List<Error>();
            // Picks up every public static property of type Error, including OK. The result
            // follows reflection's property order, which the runtime does not promise to match
            // declaration order.
            foreach (PropertyInfo prop in typeof(Errors).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(Error)))
            {
                // Checks inherited attributes too, and drops the obsolete codes 1013, 1014 and
                // 1024 from the result.
                if(!prop.GetCustomAttributes(true).Any(attr => attr is ObsoleteAttribute))
                    result.Add((Error)prop.GetValue(null, null));
            }

            return result;
        }

        /// <summary>
        /// Maps an error to the anchor text appended to the manual's base URL. Errors that share a
        /// string lead to the same manual section; an error missing here has no link unless a
        /// resource override exists.
        /// </summary>
        private static readonly Dictionary<Error, string> OnlineManualErrors = new Dictionary<Error, string>
        {
            {CannotLoadCore, "1-12"},
            {MissingCoreDependencies, "1-12"},
            {UnpackingFileFailed, "1008"},
            {FatalError, "4-14-1001-xx12-16-21-22-28-30"},
            {NoAction, "4-14-1001-xx12-16-21-22-28-30"},
            {CannotCreateDeviceId, "4-14-1001-xx12-16-21-22-28-30"},
            {CannotRegisterUninstaller, "4-14-1001-xx12-16-21-22-28-30"},
            {CannotWriteInstallInfo, "4-14-1001-xx12-16-21-22-28-30"},
            {CannotRegisterUpdater, "4-14-1001-xx12-16-21-22-28-30"},
            {CannotUnregisterUpdater, "4-14-1001-xx12-16-21-22-28-30"},
            {HelloDllLoadLibraryFailure, "4-14-1001-xx12-16-21-22-28-30"},
            {HelloDllMethodInvokeFailure, "4-14-1001-xx12-16-21-22-28-30"},
            {UnhandledException, "3-5-10-15-16-18-19-1010"},
            {GuidNotSet, "3-5-10-15-16-18-19-1010"},
            {UnknownProduct, "3-5-10-15-16-18-19-1010"},
            {UnknownCommand, "3-5-10-15-16-18-19-1010"},
            {UnknownRequirementCheck, "3-5-10-15-16-18-19-1010"},
            {InstallationNotFound, "3-5-10-15-16-18-19-1010"},
            {CoreNotLoaded, "3-5-10-15-16-18-19-1010"},
            {UnsupportedConfigVersion, "3-5-10-15-16-18-19-1010"},
            {SystemRequirementsNotMet, "7-8-9-1003"},
            {OldWindowsVersion, "7-8-9-1003"},
            {WindowsUpdatesMissing, "7-8-9-1003"},
            {LowFreeSpace, "7-8-9-1003"},
            {CannotCreateHardlink, "17"},
            {ServerError, "21-1000-xxx5-6-7-9"},
            {DownloadingFileFailed, "21-1000-xxx5-6-7-9"},
            {InvalidFileChecksum, "21-1000-xxx5-6-7-9"},
            {InternetNotAvailable, "21-1000-xxx5-6-7-9"},
            {DownloadServerNotAvailable, "21-1000-xxx5-6-7-9"},
            {CannotGetInstallConfig, "21-1000-xxx5-6-7-9"},
            {FilesInUse, "1002-xx15-25"},
            {CannotSwitchFolders, "1002-xx15-25"},
            {CannotSwitchFolders2, "1002-xx15-25"},
            {HelloDllImportOldSettingsFailure, "1029"},
        };

        /// <summary>
        /// Each base URL ends in an anchor prefix, so the error's code string is concatenated
        /// directly with no separator; only these seven languages get a built link.
        /// </summary>
        private static readonly Dictionary<Language, string> OnlineManualBaseUrl = new Dictionary<Language, string>
        {
            {Language.CS, "https://manual.vendor.example/cs/nedokoncena-instalace-zde-naleznete-reseni/#chyba-"},
            {Language.EN, "https://manual.vendor.example/incomplete-installation-youll-find-the-solution-here/#chyba-"},
            {Language.DE, "https://manual.vendor.example/de/die-installation-wurde-nicht-abgeschlossen-hier-finden-sie-die-loesung/#chyba-"},
            {Language.ES, "https://manual.vendor.example/instalacion-sin-finalizar-la-solucion-esta-aqui/#chyba-"},
            {Language.JA, "https://manual.vendor.example/incomplete-installation-youll-find-the-solution-here/#chyba-"},
            {Language.RU, "https://manual.vendor.example/nezakonchennaya-ustanovka/#chyba-"},
            {Language.SK, "https://manual.vendor.example/sk/nedokoncena-instalacia-tu-najdete-riesenie/#chyba-"},
        };


        public static bool HasOnlineManual(Error error, Language language)
        {
            // A null language falls back to English, so a caller can pass null and still get the
            // English manual.
            language = language ?? Language.EN;
            // A localized Err_<error>_UrlString resource wins on its own; otherwise both maps must
            // hold a non-null entry. Example: LowFreeSpace with Language.DE is true through the
            // second branch, while OK is false unless such a resource exists.
            return Localization.Resources.Get<string>($"Err_{error}_UrlString") != null || (OnlineManualBaseUrl.ContainsKey(language) && OnlineManualErrors.ContainsKey(error) && OnlineManualBaseUrl[language] != null && OnlineManualErrors[error] != null);
        }

        [CanBeNull]
        public static string GetManualUrl(Error error, Language language)
        {
            string errorCode = null;
            string baseUrl = null;
            // This fallback duplicates the one in HasOnlineManual so that the dictionary lookups
            // below index with the same non-null key that was checked.
            language = language ?? Language.EN;
            if (HasOnlineManual(error, language))
            {
                // The override is returned as a complete URL and is not joined with any base URL.
                Resource<string> numberOverride = Localization.Resources.Get<string>($"Err_{error}_UrlString");
                if (numberOverride != null)
                    return numberOverride.GetValue();

                // Both indexers are reached only after HasOnlineManual confirmed both keys without
                // an override, so they cannot throw here.
                baseUrl = OnlineManualBaseUrl[language];
                errorCode = OnlineManualErrors[error];
            }

            // Both stay null when no manual exists, and the method then returns null instead of a
            // partial URL; for example, LowFreeSpace in DE yields the DE base followed by
            // "7-8-9-1003".
            if (errorCode == null || baseUrl == null)
                return null;
            return baseUrl + errorCode;
        }
    }
}
