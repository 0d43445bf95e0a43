/*
 * Final page after a successful uninstall. LastPage is true and Close closes the window. When the
 * window closes, Core shows the uninstall URL, except when a debugger is attached.
 */
using System.Diagnostics;
using System.Windows;
using Quaretix.Installer.Localization;
using Quaretix.Installer.UI.Pages;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Pages
{
    /// <summary>
    /// Interaction logic for UninstallDonePage.xaml
    /// </summary>
    public partial class UninstallDonePage
    {
        public override bool LastPage => true;

        public UninstallDonePage() :
            base(PageNavigationPage.UninstallDone, false, true)
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public override void OnWindowClose()
        {
            if (!Debugger.IsAttached)
            {
                Core.Instance.ShowUninstallUrl();
            }
        }
    }
}
