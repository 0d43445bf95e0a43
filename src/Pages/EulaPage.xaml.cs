using System.Windows;
using System.Windows.Controls;
using Quaretix.Installer.UI.Pages;

// ReSharper disable HeapView.DelegateAllocation

namespace Quaretix.Installer.Pages
{
	/// <summary>
	/// Interaction logic for EulaPage.xaml
	/// </summary>
	public partial class EulaPage : BasePage
	{
		public EulaPage() : base(PageNavigationPage.Eula, false, false)
		{
			this.InitializeComponent();
		}

		// ReSharper disable once RedundantHandlesArgument
		private void ButtonBack_Click(object sender, RoutedEventArgs e)
		{
			// Back always leads to the install start page, whichever page opened this one.
			Navigate(PageNavigationPage.InstallStart);
		}
	}
}
