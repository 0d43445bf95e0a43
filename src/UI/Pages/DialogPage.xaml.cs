/*
 * Code-behind for a navigation page that shows a header, arbitrary content and a configurable set
 * of buttons. It reports which button the user pressed through the DialogHaveResult event. The
 * page binds to its own dependency properties by using itself as DataContext. Each click handler
 * raises the event with the matching DialogButton value, and nothing is raised if no handler is
 * subscribed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Quaretix.Installer.UI.Components;
using static Quaretix.Installer.UI.Components.Dialog;
using Quaretix.Installer.UI.Utils;

namespace Quaretix.Installer.UI.Pages
{
	/// <inheritdoc />
	/// <summary>
	///   Interaction logic for Dialog.xaml
	/// </summary>
	public partial class DialogPage : BasePage
	{
		/// <summary>
		/// Raised once per button click; subscribers receive the clicked button in the event args.
		/// </summary>
		public event EventHandler<DialogHaveResultEventArgs> DialogHaveResult;
		public Action<DialogHaveResultEventArgs> UserCallback;

		public DialogButton Buttons
		{
			get => (DialogButton)GetValue(ButtonsProperty);
			set => SetValue(ButtonsProperty, value);
		}

		public DialogButton EnabledButtons
		{
			get => (DialogButton)GetValue(EnabledButtonsProperty);
			set => SetValue(EnabledButtonsProperty, value);
		}

		public string Header
		{
			get => (string)GetValue(HeaderProperty);
			set => SetValue(HeaderProperty, value);
		}

		public object DialogContent
		{
			get => GetValue(DialogContentProperty);
			set => SetValue(DialogContentProperty, value);
		}


		/// <summary>
		/// Defaults: only Ok is shown, while EnabledButtons starts as YesNoOkCancel. Placeholder
		/// header and content text appear until callers set their own.
		/// </summary>
		private static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register(nameof(Buttons),
			typeof(DialogButton), typeof(DialogPage), new FrameworkPropertyMetadata(DialogButton.Ok));

		private static readonly DependencyProperty EnabledButtonsProperty = DependencyProperty.Register(nameof(EnabledButtons),
			typeof(DialogButton), typeof(DialogPage), new FrameworkPropertyMetadata(DialogButton.YesNoOkCancel));

		private static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header),
			typeof(string), typeof(DialogPage), new FrameworkPropertyMetadata("Header"));

		private static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(nameof(DialogContent),
			typeof(object), typeof(DialogPage), new FrameworkPropertyMetadata("Text"));

		public DialogPage() : base(PageNavigationPage.Dialog, false, false)
		{
			InitializeComponent();
			// Lets the XAML bind directly to Buttons, EnabledButtons, Header and DialogContent on
			// this instance.
			DataContext = this;
		}

		private void Ok_Click(object sender, RoutedEventArgs e)
		{
			DialogHaveResult?.Invoke(this, new DialogHaveResultEventArgs(DialogButton.Ok));
		}

		private void Yes_Click(object sender, RoutedEventArgs e)
		{
			DialogHaveResult?.Invoke(this, new DialogHaveResultEventArgs(DialogButton.Yes));
		}

		private void No_Click(object sender, RoutedEventArgs e)
		{
			DialogHaveResult?.Invoke(this, new DialogHaveResultEventArgs(DialogButton.No));
		}
		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			DialogHaveResult?.Invoke(this, new DialogHaveResultEventArgs(DialogButton.Cancel));
		}
	}
}
