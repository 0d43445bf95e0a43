/*
 * Drives the first install screen, whose controls bind to the shared installer settings. Its
 * buttons move the wizard to the licence, advanced settings or install pages, or open the beta
 * consent link. Continue records Install in Globals.InstallerAction and then navigates. If other
 * users still have the old product and removing it is selected, a Yes/No dialog must be
 * acknowledged first.
 */
using System.Windows;
using Quaretix.Installer.UI.Components;
using Quaretix.Installer.UI.Pages;
using Quaretix.Installer.Utils;
using Resources = Quaretix.Installer.Localization.Resources;

namespace Quaretix.Installer.Pages
{
    /// <summary>
    /// Interaction logic for InstallStartPage.xaml
    /// </summary>
    public partial class InstallStartPage
    {
        public InstallStartPage()  :
            base(PageNavigationPage.InstallStart, false, false)
        {
            InitializeComponent();
            DataContext = Globals.InstallerSettings;
        }

        private void ShowEulaButton_Click(object sender, RoutedEventArgs e)
        {
            Navigate(PageNavigationPage.Eula);
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // The warning needs both flags. Answering No (captioned Back) leaves the page as it
            // is, since the callback acts only on Yes.
            if (Globals.InstallerSettings.OtherUsersHaveOldProduct && Globals.InstallerSettings.UninstallOld)
            {
                Dialog.Show(
                    eventArgs =>
                    {
                        if (eventArgs.Result == DialogButton.Yes)
                        {
                            Globals.InstallerAction = InstallerAction.Install;
                            Navigate(PageNavigationPage.Install);
                        }
                    }, Localization.Resources.ReinstallForOtherUsersTitleString, Localization.Resources.ReinstallForOtherUsersString,
                    DialogIcon.Information, DialogButton.YesNo, new Dialog.Captions()
                    {
                        Yes = Localization.Resources.IAcknowledgeString,
                        No = Localization.Resources.BackString
                    });
            }
            else
            {
                // These are the same two steps as the Yes branch, in the same order: record the
                // action, then open the install page.
                Globals.InstallerAction = InstallerAction.Install;
                Navigate(PageNavigationPage.Install);
            }
        }

        private void AdvancedSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            Navigate(PageNavigationPage.InstallSettings);
        }

        private void ShowBetaConsentButton_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional call does nothing when no Core instance exists.
            Core.Instance?.ShowBetaConsentUrl();
        }
    }

}
