/*
 * Drives the advanced install settings page, bound to the shared installer settings. On Windows 8
 * and later the constructor forces SetAsDefault off and hides the file-association control. The
 * uninstall-old checkbox is re-evaluated on every settings property change and each time the page
 * is shown. The UpdatingUI flag keeps the handler from re-entering while that evaluation writes
 * UninstallOld back into the settings.
 */
using System;
using System.Windows;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.UI.Pages;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Pages
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage
    {
        public SettingsPage() :
            base(PageNavigationPage.InstallSettings, false, false)
        {
            InitializeComponent();
            DataContext = Globals.InstallerSettings;

            if (Environment.OSVersion.Version >= WindowsVersion.Windows8_0.Version)
            {
                Globals.InstallerSettings.SetAsDefault = false;
                SetFileAssociations.Visibility = Visibility.Collapsed;
            }

            Globals.InstallerSettings.PropertyChanged += (sender, args) =>
            {

                if (!UpdatingUI)
                {
                    UpdatingUI = true;

                    UpdateUninstallOldProductVisibillity();

                    UpdatingUI = false;
                }
            };

            Show += (sender, args) =>
            {
                UpdateUninstallOldProductVisibillity();
            };
        }

        private bool UpdatingUI;

        private void UpdateUninstallOldProductVisibillity()
        {
            // Returns early unless ActivePage is set; the Show handler runs this again when the
            // page appears.
            if (!ActivePage)
                return;

            // Importing settings forces removal of the old product, and the check below then
            // disables the box so it cannot be unticked.
            if (Globals.InstallerSettings.ImportSettings)
                Globals.InstallerSettings.UninstallOld = true;

            // For example, an old version found with ImportSettings false enables the box;
            // ImportSettings true or any other version result disables it.
            if(Core.Instance.CheckExistingVersion(true) == ExistingVersion.OldInstalled && !Globals.InstallerSettings.ImportSettings)
            {
                UninstallOldProduct.IsEnabled = true;
            }
            else
            {
                UninstallOldProduct.IsEnabled = false;
            }
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            Navigate(PageNavigationPage.InstallStart);
        }
    }
}
