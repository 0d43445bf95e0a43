using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using JetBrains.Annotations;
using Quaretix.Installer.UI.Utils;

namespace Quaretix.Installer.UI.Pages
{
	public partial class PageSelectorPage : BasePage
	{
		public PageSelectorPage() : base(PageNavigationPage.Invalid, false, false)
		{
			InitializeComponent();

			// ReSharper disable once PossibleMultipleEnumeration
			IEnumerable pages = BasePage.GaNavigationPageMap.Select(m => new
			{
				Key = m.Value,
				Value = m.Key
			}).ToList();

			// Items are anonymous objects with the page name as Key for display and the page as
			// Value. The handler reads Value by reflection because the type cannot be named.
			PagesCombo.ItemsSource = pages;
		}

		[UsedImplicitly][SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		private void PagesCombo_OnSelectionChanged(object sender, [NotNull] SelectionChangedEventArgs e)
		{
			// Handle this event only if at least one row was added.
			if (e.AddedItems.Count <= 0)
				return;

			// Find out selected row and it's content.
			object item = e.AddedItems[0]?.GetType().GetProperty("Value")?.GetValue(e.AddedItems[0]);

			if (item is PageNavigationPage p)
			{
				BasePage.Navigate(p);
				// Clearing the selection lets the same page be picked again. The SelectionChanged
				// this raises has no added items and returns early.
				PagesCombo.SelectedIndex = -1;
			}
		}
	}
}
