/*
 * Runs the uninstall and shows its progress. Showing the page resets the bar, subscribes to Core's
 * progress and completion events and to the bar's ValueChanged, then calls BeginUninstall. Hiding
 * it removes all three handlers and resets again, so repeated visits do not stack handlers.
 * Progress events reach the controls through Dispatcher.BeginInvoke. Completion leads to
 * UninstallDone on OK, or otherwise to an error page whose Continue button returns to
 * UninstallSettings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Quaretix.Installer.Localization;
using Quaretix.Installer.Shared.V1.EventHandlers;
using Quaretix.Installer.UI.Components;
using Quaretix.Installer.UI.Pages;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Pages
{
    /// <summary>
    /// Interaction logic for UninstallPage.xaml
    /// </summary>
    public partial class UninstallPage
    {

        public UninstallPage() :
            base(PageNavigationPage.Uninstall, true, false)
        {
            InitializeComponent();

            Show += Uninstall_Show;
            Hide += Uninstall_Hide;
        }

        /// <summary>
        /// The bar starts indeterminate with empty text and a zero value; percentage text appears
        /// only once determinate progress animates.
        /// </summary>
        private void ResetProgressBar()
        {
            UninstallProgressText.Text = string.Empty;
            UninstallProgress.Value = 0;
            UninstallProgress.IsIndeterminate = true;
        }

        private void Uninstall_Hide(object sender, RoutedEventArgs e)
        {
            Core.Instance.InstallProgressChangedEvent -= InstanceOnInstallProgressChangedEvent;
            UninstallProgress.ValueChanged -= UninstallProgressOnValueChanged;
            Core.Instance.OnUninstallCompletedEvent -= InstanceOnOnUninstallCompletedEvent;
            this.ResetProgressBar();
        }

        private void Uninstall_Show(object sender, RoutedEventArgs e)
        {
            ResetProgressBar();

            // Handlers are attached before BeginUninstall, so progress or completion raised during
            // that call is not missed.
            Core.Instance.InstallProgressChangedEvent += InstanceOnInstallProgressChangedEvent;
            UninstallProgress.ValueChanged += UninstallProgressOnValueChanged;
            Core.Instance.OnUninstallCompletedEvent += InstanceOnOnUninstallCompletedEvent;

            Core.Instance.BeginUninstall();
        }

        private void InstanceOnOnUninstallCompletedEvent(object sender, OperationEventArgs e)
        {
            // On failure, pressing Continue returns to the uninstall settings page; other buttons leave
            // navigation to the error page.
            if (e.Result != Errors.OK)
            {
                ShowErrorPage(e.Result, null, null, args =>
                {
                    if (args.Button == ErrorPageBase.ErrorPageButtons.Continue)
                    {
                        Navigate(PageNavigationPage.UninstallSettings);
                    }
                });
            }
            else
            {
                Navigate(PageNavigationPage.UninstallDone);
            }
        }

        private void UninstallProgressOnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Text changes only while the animated bar moves gradually; an immediate value change
            // leaves the text as it was.
            if ((sender as ProgressBarAnimated)?.IsAnimating == true && !((ProgressBarAnimated)sender).ChangeValueImmediately)
            {
                // The format string is fetched once and kept in Tag. A null resource becomes an
                // empty format, which always formats to empty text.
                if (UninstallProgressText.Tag == null)
                {
                    UninstallProgressText.Tag = Localization.Resources.UninstallProgressString.GetValue() ?? "";
                }

                // NewValue is truncated, so 42.7 shows as 42.
                UninstallProgressText.Text = string.Format((string) UninstallProgressText.Tag, (int) e.NewValue);
            }
        }

        private void InstanceOnInstallProgressChangedEvent(object sender, ProgressChangedEventArgs e)
        {
            // Updates go through the page's dispatcher, so control changes run on its UI thread
            // whichever thread raises the event.
            Dispatcher.BeginInvoke((Action) (() =>
            {
                UninstallProgress.IsIndeterminate = e.IsIndeterminate;

                if (!e.IsIndeterminate)
                {
                    UninstallProgress.SetValue(e.Percent);
                }
                else
                {
                    // Switching to indeterminate clears the percentage text, which would otherwise
                    // keep showing the last value.
                    UninstallProgressText.Text = string.Empty;
                }
            }));
        }
    }
}
