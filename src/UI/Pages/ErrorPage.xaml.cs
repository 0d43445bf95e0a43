/*
 * Code-behind for the page shown when the installer hits an error. It works out which panels and
 * buttons are visible from the error's category and fills in the localized error number,
 * description and details text. Close, Continue and Reboot clicks are passed back to the caller
 * through a result callback. The page also lets the user send a support request with their email
 * address, through Core when it is loaded or by posting JSON directly to the web service. SetError
 * supplies the error, the fatal flag and the callback, so the visibilities and button behaviour
 * come from it.
 */
using System;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.UI.Components;
using Quaretix.Installer.UI.Utils;
using Quaretix.Installer.Utils;
using Language = Quaretix.Installer.Shared.V1.Language;
using Error = Quaretix.Installer.Shared.V1.Error;
using Resources = Quaretix.Installer.Localization.Resources;

// ReSharper disable ExplicitCallerInfoArgument

namespace Quaretix.Installer.UI.Pages
{
	/// <inheritdoc />
	/// <summary>
	///   Interaction logic for ErrorPage.xaml
	/// </summary>
	public partial class ErrorPage : ErrorPageBase
	{
		/// <summary>
		/// These defaults hold only until Error is assigned, which recomputes every visibility
		/// below.
		/// </summary>
		public static readonly DependencyProperty EmailBoxVisibilityProperty =
			DependencyProperty.Register(nameof(EmailBoxVisibility), typeof(Visibility), typeof(ErrorPage), new PropertyMetadata(Visibility.Visible));

		public static readonly DependencyProperty DetailsVisibilityProperty =
			DependencyProperty.Register(nameof(DetailsVisibility), typeof(Visibility), typeof(ErrorPage), new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty RebootVisibilityProperty =
			DependencyProperty.Register(nameof(RebootVisibility), typeof(Visibility), typeof(ErrorPage), new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty ContinueVisibilityProperty =
			DependencyProperty.Register(nameof(ContinueVisibility), typeof(Visibility), typeof(ErrorPage), new PropertyMetadata(Visibility.Collapsed));

		public static readonly DependencyProperty StandardButtonsVisibilityProperty =
			DependencyProperty.Register(nameof(StandardButtonsVisibility), typeof(Visibility), typeof(ErrorPage), new PropertyMetadata(Visibility.Visible));

		private const string ServiceEndpoint = "https://account.vendor.example/webapi2/InstallerService/v1/";
		/// <summary>
		/// Set once a send returns OK. After that, further send attempts from Enter, the Send event
		/// or Continue are ignored.
		/// </summary>
		private bool _reportSent;
		private Action<ErrorPageResult> _callback;
		private Error _error;

		public override Error Error
		{
			get => _error;

			protected set
			{
				_error = value;

				// The email box appears only for errors that allow email support, have no details
				// and do not require a reboot. Example: a reboot error hides the email box and the
				// standard buttons and shows the reboot panel.
				this.EmailBoxVisibility = !Errors.NoEmailSupport(_error) && !Errors.HasDetails(_error) && !Errors.IsReboot(_error)
					? Visibility.Visible
					: Visibility.Collapsed;

				this.DetailsVisibility = Errors.HasDetails(_error) ? Visibility.Visible : Visibility.Collapsed;
				this.RebootVisibility = Errors.IsReboot(_error) ? Visibility.Visible : Visibility.Collapsed;
				// Continue depends on Errors.IsFatal for the error itself, not on any
				// overrideFatal passed to SetError, so the two can differ.
				this.ContinueVisibility = !Errors.IsFatal(_error) ? Visibility.Visible : Visibility.Collapsed;
				this.StandardButtonsVisibility = !Errors.IsReboot(_error) ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public override bool FatalError
		{
			get;
			protected set;
		}

		public Visibility EmailBoxVisibility
		{
			get => (Visibility)GetValue(EmailBoxVisibilityProperty);
			set => SetValue(EmailBoxVisibilityProperty, value);
		}

		public Visibility DetailsVisibility
		{
			get => (Visibility)GetValue(DetailsVisibilityProperty);
			set => SetValue(DetailsVisibilityProperty, value);
		}

		public Visibility RebootVisibility
		{
			get => (Visibility)GetValue(RebootVisibilityProperty);
			set => SetValue(RebootVisibilityProperty, value);
		}

		public Visibility ContinueVisibility
		{
			get => (Visibility)GetValue(ContinueVisibilityProperty);
			set => SetValue(ContinueVisibilityProperty, value);
		}

		public Visibility StandardButtonsVisibility
		{
			get => (Visibility)GetValue(StandardButtonsVisibilityProperty);
			set => SetValue(StandardButtonsVisibilityProperty, value);
		}

		public ErrorPage() : base(PageNavigationPage.Error, false, false)
		{
			InitializeComponent();
		}

		public override void SetError(Error error, bool? overrideFatal, Action<ErrorPageResult> callback = null)
		{
			this.Error = error;
			_callback = callback;
			// A null override falls back to the error's own fatal flag.
			FatalError = overrideFatal ?? Errors.IsFatal(error);

			ErrorNumber.Text = string.Format(Localization.Resources.ErrorHeaderString, (int)error);
			// Resource keys are built from the error's string form, as Err_{error}String and
			// Err_{error}_DetailsString.
			ErrorDescription.Text = Localization.Resources.Get<string>($"Err_{error}String");
			ErrorDetails.Text = Localization.Resources.Get<string>($"Err_{error}_DetailsString");

			// Reboot errors replace the looked-up description with the generic reboot text.
			if (Errors.IsReboot(this.Error))
				ErrorDescription.Text = Localization.Resources.ErrorPageRebootRequiredString;
		}

		[UsedImplicitly]
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			ErrorPageResult args = new ErrorPageResult { Button = ErrorPageButtons.Close };

			// For a non-fatal error, the callback can set Handled to keep the page open. For a
			// fatal error the callback is not called and the page always closes.
			if (!FatalError)
				_callback?.Invoke(args);

			if (FatalError || (!FatalError && !args.Handled))
				Close();
		}

		[UsedImplicitly]
		private void ContinueButton_Click(object sender, RoutedEventArgs e)
		{
			// Continuing also tries to send the report. The guard in SendEmailToSupport skips it
			// if the email is invalid or a report was already sent.
			SendEmailToSupport(EmailBox);

			_callback?.Invoke(new ErrorPageResult { Button = ErrorPageButtons.Continue });
		}

		[UsedImplicitly]
		private void RebootButton_Click(object sender, RoutedEventArgs e)
		{
			// The callback runs before the restart request and Close, whether or not Core is
			// loaded.
			_callback?.Invoke(new ErrorPageResult { Button = ErrorPageButtons.Reboot });

			if (Globals.CoreLoaded)
				Installer.Utils.Core.Instance.RestartAfterReboot();

			Close();
		}

		[UsedImplicitly]
		private void EmailBox_OnSend(object sender, RoutedEventArgs e)
		{
			SendEmailToSupport(sender as EmailBox);
		}

		[UsedImplicitly]
		private void EmailBox_OnKeyDown(object sender, [CanBeNull] KeyEventArgs e)
		{
			// Ignores missing args; both the Enter and Return key values trigger a send.
			if (e == null)
				return;

			if (e.Key == Key.Enter || e.Key == Key.Return)
			{
				SendEmailToSupport(sender as EmailBox);
			}
		}

		private void SendEmailToSupport([CanBeNull] EmailBox box)
		{
			if (box == null || !box.IsEmailValid() || _reportSent)
				return;

			// The box is dimmed and disabled before the blocking send and stays that way
			// afterwards, whatever the result.
			box.IsEnabled = false;
			box.Opacity = 0.5;

			// With Core loaded, Core sends the report; otherwise the static fallback uses the
			// language from the installer settings.
			Error result = Globals.CoreLoaded ? Installer.Utils.Core.Instance.SendEmailToSupport(this.Error, this.FatalError, ErrorDescription.Text, box.Email)
												: SendEmailToSupport(default(Guid), Globals.InstallerSettings.Language, this.Error, this.FatalError, ErrorDescription.Text, box.Email);

			_reportSent = result == Errors.OK;
		}

		private static Error SendEmailToSupport(Guid guid, Language language, Error error, bool fatal, string description, string email)
		{
			try
			{
				// Posts the request as UTF-8 JSON to the SendEmailToSupport action under
				// ServiceEndpoint. An exception from serialization or the upload is logged and
				// turned into ServerError instead of propagating.
				using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
				{
					SupportRequest req = new SupportRequest
					{
						InstallerGuid = guid.ToString(),
						SystemBits = "",
						Language = language.CultureInfo.TwoLetterISOLanguageName,
						ErrorDescription = description,
						Email = email,
						ErrorName = error.Name,
						ErrorNumber = error.Id
					};

					string data = JSONWriter.ToJson(req);
					client.UploadString(ServiceEndpoint + "SendEmailToSupport", data);
				}

				return Errors.OK;
			}
			catch (Exception e)
			{
				e.Log();
			}

			return Errors.ServerError;
		}
	}
}
