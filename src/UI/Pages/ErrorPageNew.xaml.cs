/*
 * Implements the error screen that ShowErrorPage fills through SetError. SetError sets FatalError
 * first and then Error, whose setter derives the visibility of the manual, details, reboot,
 * continue and standard buttons from the error and that fatal flag. The button handlers report the
 * choice through the stored callback and, depending on fatality, reboot handling and the
 * callback's Handled answer, close the main window. In debug mode, extra buttons step through
 * Errors.GetAllErrors to preview each error.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using Quaretix.Installer.UI.Components;
using Quaretix.Installer.Localization;
using Quaretix.Installer.UI.Utils;
using Quaretix.Installer.UI.Utils.DotNet35;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.UI.Pages
{
    /// <summary>
    /// Interakční logika pro ErrorPageNew.xaml
    /// </summary>
    public partial class ErrorPageNew
    {
        public static readonly DependencyProperty DetailsVisibilityProperty = DependencyProperty.Register(
            nameof(DetailsVisibility), typeof(Visibility), typeof(ErrorPageNew),
            new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty ManualVisibilityProperty = DependencyProperty.Register(
            nameof(ManualVisibility), typeof(Visibility), typeof(ErrorPageNew),
            new PropertyMetadata(Visibility.Collapsed));

        private static readonly DependencyProperty RebootVisibilityProperty = DependencyProperty.Register(
            nameof(RebootVisibility), typeof(Visibility), typeof(ErrorPageNew),
            new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty ContinueVisibilityProperty = DependencyProperty.Register(
            nameof(ContinueVisibility), typeof(Visibility), typeof(ErrorPageNew),
            new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty StandardButtonsVisibilityProperty =
            DependencyProperty.Register(nameof(StandardButtonsVisibility), typeof(Visibility), typeof(ErrorPageNew),
                new PropertyMetadata(Visibility.Visible));


        private Action<ErrorPageResult> _callback;


        private Shared.V1.Error _error;


        public ErrorPageNew() : base(PageNavigationPage.ErrorNew)
        {
            InitializeComponent();

            // Debug mode reveals the buttons that cycle through errors.
            if (CommandLineArgsBase.Debug)
            {
                DebugButtons.Visibility = Visibility.Visible;
            }
        }

        public override Shared.V1.Error Error
        {
            get => _error;
            protected set
            {
                _error = value;
                var localized = Errors.HasOnlineManual(_error, Globals.InstallerSettings.Language);
                // The manual button needs a manual in the installer's language and a non-reboot
                // error. The non-short-circuit & evaluates both checks either way.
                ManualVisibility = !Errors.IsReboot(_error) & localized ? Visibility.Visible : Visibility.Collapsed;
                DetailsVisibility = Errors.HasDetails(_error) ? Visibility.Visible : Visibility.Collapsed;
                RebootVisibility = Errors.IsReboot(_error) ? Visibility.Visible : Visibility.Collapsed;
                // Reads FatalError, so FatalError must be assigned before Error, as SetError does.
                ContinueVisibility = !FatalError ? Visibility.Visible : Visibility.Collapsed;
                // Reboot errors replace the standard buttons with the reboot button.
                StandardButtonsVisibility = !Errors.IsReboot(_error) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public override bool FatalError { get; protected set; }


        public Visibility ManualVisibility
        {
            get => (Visibility) GetValue(ManualVisibilityProperty);
            set => SetValue(ManualVisibilityProperty, value);
        }

        public Visibility DetailsVisibility
        {
            get => (Visibility) GetValue(DetailsVisibilityProperty);
            set => SetValue(DetailsVisibilityProperty, value);
        }

        public Visibility RebootVisibility
        {
            get => (Visibility) GetValue(RebootVisibilityProperty);
            set => SetValue(RebootVisibilityProperty, value);
        }

        public Visibility ContinueVisibility
        {
            get => (Visibility) GetValue(ContinueVisibilityProperty);
            set => SetValue(ContinueVisibilityProperty, value);
        }

        public Visibility StandardButtonsVisibility
        {
            get => (Visibility) GetValue(StandardButtonsVisibilityProperty);
            set => SetValue(StandardButtonsVisibilityProperty, value);
        }

        #region private functions

        public override void SetError(Shared.V1.Error error, bool? overrideFatal,
            [CanBeNull] Action<ErrorPageResult> callback = null)
        {
            // An explicit overrideFatal wins. Null falls back to the error's own fatality.
            FatalError = overrideFatal ?? Errors.IsFatal(error);
            Error = error;
            _callback = callback;
            // Shows the error's numeric value through the explicit int conversion.
            ErrorNumber.Text = string.Format(Localization.Resources.ErrorHeaderString, (int) error);
            // Resource keys are built from the error's string form, as Err_<error>String and
            // Err_<error>_DetailsString.
            ErrorDescription.Text = Localization.Resources.Get<string>($"Err_{error}String");
            ErrorDetails.Text = Localization.Resources.Get<string>($"Err_{error}_DetailsString");
            // For reboot errors, the generic reboot text replaces the per-error description.
            if(Errors.IsReboot(Error)) ErrorDescription.Text = Localization.Resources.ErrorPageRebootRequiredString;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            var result = new ErrorPageResult {Button = ErrorPageButtons.Close};
            if (!FatalError)
            {
                _callback?.Invoke(result);
            }

            // Reduces to FatalError || !result.Handled. A fatal error always closes without
            // calling the callback. A non-fatal one closes unless the callback set Handled.
            if (FatalError || (!FatalError && !result.Handled)) Close();
        }

        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // Only reports the choice. Any page change is left to the callback.
            _callback?.Invoke(new ErrorPageResult {Button = ErrorPageButtons.Continue});
        }

        private void RebootButton_Click(object sender, RoutedEventArgs e)
        {
            _callback?.Invoke(new ErrorPageResult {Button = ErrorPageButtons.Reboot});
            // The restart request needs the core to be loaded, but the window closes in either
            // case.
            if(Globals.CoreLoaded)
                Quaretix.Installer.Utils.Core.Instance.RestartAfterReboot(null);
            Close();
        }

        #endregion


        #region debug

        private void PreviousError_OnClick(object sender, RoutedEventArgs e)
        {
            var errors = Errors.GetAllErrors();
            var index = 0;
            // With no current error, index 0 is used. From the first error, index becomes -1 and
            // nothing happens.
            if (Error != null) index = errors.IndexOf(Error) - 1;
            if (index >= 0 && index < errors.Count)
                SetError(errors.ElementAt(index), null, result => { });
        }

        private void NextError_OnClick(object sender, RoutedEventArgs e)
        {
            var errors = Errors.GetAllErrors();
            var index = 0;
            // With no current error, or one missing from the list (IndexOf returns -1), the first
            // error is shown. Past the last error, nothing happens.
            if (Error != null) index = errors.IndexOf(Error) + 1;
            if (index >= 0 && index < errors.Count)
                SetError(errors.ElementAt(index), null, result => { });
        }

        #endregion

        private void OnlineManualButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Analytics is recorded only after the manual opens without throwing. Any
                // exception from either step is logged instead of propagating.
                Process.Start(Errors.GetManualUrl(Error, Globals.InstallerSettings.Language));
                if (Globals.CoreLoaded)
                    CoreHelpers.Analytics("OnlineManual"
                        , false
                        , new Shared.V1.AnalyticsDimensions()
                        {
                            Error = Error?.Name
                        });
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }
    }
}
