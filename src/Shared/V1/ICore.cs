using System;
using System.Collections.Generic;
using Quaretix.Installer.Shared.V1.EventHandlers;

namespace Quaretix.Installer.Shared.V1
{
    /// <summary>
    /// The installer core, loaded at run time from Quaretix.Installer.Core.dll
    /// (Quaretix.Installer.Core.Core, created with a Mode).
    /// </summary>
    public interface ICore
    {
        Error InitResult { get; }

        /// <summary>
        /// The path of a newer core when InitResult is NewCoreAvailable.
        /// </summary>
        string GetNewCorePath();

        void Unload();

        void Log(string message);
        void Log(Exception exception);
        void Analytics(string screen, bool last, AnalyticsDimensions dimensions);
        void SetBreadcrumb(string breadcrumb);

        /// <param name="refresh">Reads the installation again instead of the last answer.</param>
        ExistingVersion CheckExistingVersion(bool refresh = false);

        Guid GetCurrentGuid();
        string GetDisplayName();
        SlidesDefinition GetSlides();

        Language GetLanguage();
        void SetLanguage(Language language);
        IEnumerable<Language> GetAvailableLanguages();
        bool GetBetaConsentRequired();
        bool GetDeleteRegistry();
        void SetDeleteRegistry(bool value);
        bool GetDeleteCatalog();
        void SetDeleteCatalog(bool value);
        bool GetImportSettings();
        void SetImportSettings(bool value);
        bool GetSetAsDefault();
        void SetSetAsDefault(bool value);
        bool GetUninstallOld();
        void SetUninstallOld(bool value);
        bool GetOtherUsersHaveOldProduct();

        void BeginInstall();
        void BeginUninstall();

        /// <summary>
        /// Starts the installed product.
        /// </summary>
        void Run();

        /// <summary>
        /// Closes the running product.
        /// </summary>
        void Stop();

        /// <summary>
        /// Kills the running product.
        /// </summary>
        void Terminate();

        void ShowInstallUrl();
        void ShowUninstallUrl();
        void ShowBetaConsentUrl();

        /// <summary>
        /// Starts the installer again, with these arguments, once Windows has restarted.
        /// </summary>
        void RestartAfterReboot(string arguments = null);

        Error SendEmailToSupport(Error error, bool fatal, string description, string email);

        event NotificationEventHandler NotificationCloseProductEvent;
        event NotificationEventHandler NotificationTerminateProductEvent;
        event NotificationEventHandler NotificationHideEvent;
        event EventHandler ShowWindowEvent;
        event EventHandler ShutdownEvent;
        event ConfirmEventHandler ConfirmMeteredConnectionEvent;
        event EventHandler<ProgressChangedEventArgs> DownloadProgressChangedEvent;
        event EventHandler<ProgressChangedEventArgs> InstallProgressChangedEvent;
        event EventHandler<OperationEventArgs> OnInstallCompletedEvent;
        event EventHandler<OperationEventArgs> OnUninstallCompletedEvent;
    }
}
