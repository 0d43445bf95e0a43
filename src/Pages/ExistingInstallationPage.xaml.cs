/*
 * Offers three actions for an already installed product. Changing localization and fixing the
 * installation both set the action to Update, while uninstalling sets it to Uninstall. Each action
 * clears the import-settings, uninstall-old and set-as-default options on the shared core before
 * navigating to its page.
 */
using System.Windows;
using System.Windows.Controls;
using Quaretix.Installer.UI.Pages;
using Quaretix.Installer.Utils;

// ReSharper disable HeapView.DelegateAllocation; reason: published at the beginning

namespace Quaretix.Installer.Pages
{
	public partial class ExistingInstallationPage : BasePage
	{
		public ExistingInstallationPage() : base(PageNavigationPage.ExistingInstallation, false, false)
		{
			this.InitializeComponent();
		}

		// ReSharper disable once RedundantHandlesArgument
		private void ChangeLocalizationButton_Click(object sender, RoutedEventArgs e)
		{
			Globals.InstallerAction = InstallerAction.Update;
			Core.Instance.SetImportSettings(false);
			Core.Instance.SetUninstallOld(false);
			Core.Instance.SetSetAsDefault(false);
			Navigate(PageNavigationPage.ChangeLocalization);
		}

		/// <summary>
		/// Fix uses the same Update settings as changing localization, but goes straight to the
		/// install page and skips the language choice.
		/// </summary>
		private void FixInstallationButton_Click(object sender, RoutedEventArgs e)
		{
			Globals.InstallerAction = InstallerAction.Update;
			Core.Instance.SetImportSettings(false);
			Core.Instance.SetUninstallOld(false);
			Core.Instance.SetSetAsDefault(false);
			Navigate(PageNavigationPage.Install);
		}

		// ReSharper disable once RedundantHandlesArgument
		private void UninstallButton_Click(object sender, RoutedEventArgs e)
		{
			Globals.InstallerAction = InstallerAction.Uninstall;
			Core.Instance.SetImportSettings(false);
			Core.Instance.SetUninstallOld(false);
			Core.Instance.SetSetAsDefault(false);
			Navigate(PageNavigationPage.UninstallSettings);
		}
	}
}
