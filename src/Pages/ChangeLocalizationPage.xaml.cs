/*
 * Page for changing the installer language on an existing installation, bound to the shared
 * installer settings. The first time it is shown it saves the current language. Back restores that
 * language and returns to the existing-installation page. Continue goes to installation with
 * whatever language is selected at that point.
 */
using System.Windows;
using System.Windows.Controls;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.UI.Pages;
using Quaretix.Installer.Utils;

// ReSharper disable HeapView.DelegateAllocation

namespace Quaretix.Installer.Pages
{
	/// <summary>
	/// Interaction logic for ChangeLocalizationPage.xaml
	/// </summary>
	public partial class ChangeLocalizationPage : BasePage
	{
		private Language LanguageBackup;

		public ChangeLocalizationPage() : base(PageNavigationPage.ChangeLocalization, false, false)
		{
			this.InitializeComponent();
			this.DataContext = Globals.InstallerSettings;
		}

		// ReSharper disable once RedundantHandlesArgument
		private void ContinueButton_Click(object sender, RoutedEventArgs e)
		{
			Navigate(PageNavigationPage.Install);
		}

		private void BackButton_Click(object sender, RoutedEventArgs e)
		{
			// Back does nothing until the page has been shown and a backup has been taken.
			if (this.LanguageBackup == null)
			{
				return;
			}

			Globals.InstallerSettings.Language = this.LanguageBackup;

			Navigate(PageNavigationPage.ExistingInstallation);
		}

		private void ChangeLocalizationPage_OnShow(object sender, RoutedEventArgs e)
		{
			// The ?? keeps the first saved language, so showing the page again after a change does
			// not overwrite the backup.
			this.LanguageBackup = this.LanguageBackup ?? Globals.InstallerSettings.Language;
		}
	}
}
