using System.Windows;
using Quaretix.Installer.UI.Pages;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Pages
{
    /// <summary>
    /// Interaction logic for UninstallSettingsPage.xaml
    /// </summary>
    public partial class UninstallSettingsPage
    {
        public UninstallSettingsPage() :
            base(PageNavigationPage.UninstallSettings, false, false)
        {
            InitializeComponent();
            DataContext = Globals.InstallerSettings;
        }

        /// <summary>
        /// The page's Back button: returns to the existing-installation choices.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Navigate(PageNavigationPage.ExistingInstallation);
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            Navigate(PageNavigationPage.Uninstall);
        }
    }
}
