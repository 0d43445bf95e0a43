using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Quaretix.Installer.UI.Pages;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Pages
{
	/// <summary>
	/// Interaction logic for InstallDonePage.xaml
	/// </summary>
	public partial class InstallDonePage : BasePage
	{
		public override bool LastPage => true;

		public InstallDonePage() : base(PageNavigationPage.InstallDone, false, true)
		{
			this.InitializeComponent();
		}

		// ReSharper disable once RedundantHandlesArgument - ReSharper can't handle sender when using events in xaml
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			// An unset checkbox state counts as unchecked.
			if (this.StartProductCheckbox.IsChecked.GetValueOrDefault())
			{
				Core.Instance.Run();
			}
			Close();
		}

		public override void OnWindowClose()
		{
			// The install link is shown only after a fresh install and never while a debugger is
			// attached.
			if (Globals.InstallerAction == InstallerAction.Install && !Debugger.IsAttached)
			{
				Core.Instance.ShowInstallUrl();
			}
		}
	}
}
