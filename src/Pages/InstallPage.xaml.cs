/*
 * Drives the install progress page. Each time it is shown, it resets the bars, subscribes to the
 * core's download, install-progress and completion events, and starts the installation. On hide it
 * unsubscribes and resets again, so the handlers are attached only while the page is visible. Core
 * progress events are marshalled through the dispatcher. The install percentage sets the bar, and
 * the bar's animated value changes then drive the slide animation and the percentage text. On
 * completion the page returns to the start, shows an error page, or moves to the done page.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.Shared.V1.EventHandlers;
using Quaretix.Installer.UI.Components;
using Quaretix.Installer.UI.Pages;
using Quaretix.Installer.Utils;

// ReSharper disable HeapView.DelegateAllocation

namespace Quaretix.Installer.Pages
{
	/// <summary>
	/// Interaction logic for InstallPage.xaml
	/// </summary>
	public partial class InstallPage : BasePage
	{
		public InstallPage() : base(PageNavigationPage.Install, true, false)
		{
			this.InitializeComponent();
			this.Show += this.InstallPage_Show;
			this.Hide += this.InstallPage_Hide;
			// The animation pulls its slides from the core on demand, and gets null while no core
			// instance exists.
			this.Animation.GetSlidesFunc = () => Core.Instance?.GetSlides();
		}

		private void ResetProgressBars()
		{
			this.InstallProgressText.Text = string.Empty;
			this.DownloadProgressText.Text = string.Empty;
			this.InstallProgress.Value = 0;
			this.DownloadProgress.Value = 0;
			this.InstallProgress.IsIndeterminate = true;
			this.Animation.ResetProgress();
		}

		private void InstallPage_Hide(object sender, RoutedEventArgs e)
		{
			Core.Instance.DownloadProgressChangedEvent -= this.InstanceOnDownloadProgressChangedEvent;
			Core.Instance.InstallProgressChangedEvent -= this.InstanceOnInstallProgressChangedEvent;
			this.InstallProgress.ValueChanged -= this.InstallProgressOnValueChanged;
			Core.Instance.OnInstallCompletedEvent -= this.InstanceOnOnInstallCompletedEvent;
			this.ResetProgressBars();
		}

		private void InstallPage_Show(object sender, RoutedEventArgs e)
		{
			this.ResetProgressBars();
			this.Animation.SetProgress(0);
			Core.Instance.DownloadProgressChangedEvent += this.InstanceOnDownloadProgressChangedEvent;
			Core.Instance.InstallProgressChangedEvent += this.InstanceOnInstallProgressChangedEvent;
			this.InstallProgress.ValueChanged += this.InstallProgressOnValueChanged;
			Core.Instance.OnInstallCompletedEvent += this.InstanceOnOnInstallCompletedEvent;
			// BeginInstall comes last so every handler is attached before the core can raise
			// progress or completion.
			Core.Instance.BeginInstall();
		}

		private void InstanceOnOnInstallCompletedEvent(object sender, [CanBeNull] OperationEventArgs e)
		{
			// A missing event or result is ignored, and the page stays where it is.
			if (e?.Result == null)
			{
				return;
			}
			if (e.Result != Errors.CanceledByUser)
			{
				// Any outcome other than user cancellation waits one second before leaving the
				// page.
				Thread.Sleep(1000);
			}

			if (e.Result == Errors.CanceledByUser)
			{
				NavigateToStart();
				return;
			}
			else if (e.Result != Errors.OK)
			{
				ShowErrorPage(e.Result, null, null, args =>
				{
					if (args.Button == ErrorPageBase.ErrorPageButtons.Continue)
					{
						// Continue on the error page skips two pages of history, falling back to the
						// start page when there is none.
						PageNavigationPage? previousPage = PreviousPage(2);
						if (previousPage != null)
						{
							Navigate(previousPage.Value);
						}
						else
						{
							NavigateToStart();
						}
					}
				});
				return;
			}

			Navigate(PageNavigationPage.InstallDone);
		}

		private void InstallProgressOnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Only values reached while the bar is animating, and not applied immediately, update
			// the slide progress and the text.
			if (((sender as ProgressBarAnimated)?.IsAnimating).GetValueOrDefault() && !((ProgressBarAnimated)sender).ChangeValueImmediately)
			{
				this.Animation.SetProgress((int)e.NewValue);
				if (this.InstallProgressText.Tag == null)
				{
					// The localized format string is looked up once and cached in the text block's
					// Tag, and a missing resource becomes an empty format.
					this.InstallProgressText.Tag =
							Localization.Resources.InstallProgressString.GetValue() ?? string.Empty;
				}

				this.InstallProgressText.Text = string.Format((string)this.InstallProgressText.Tag, (int)e.NewValue);
			}
		}

		private void InstanceOnInstallProgressChangedEvent(object sender, ProgressChangedEventArgs e)
		{
			this.Dispatcher?.BeginInvoke((Action)(() =>
			{
				this.InstallProgress.IsIndeterminate = e.IsIndeterminate;

				if (!e.IsIndeterminate)
				{
					this.InstallProgress.SetValue(e.Percent);
				}
				else
				{
					// In indeterminate mode no value is set, so the stale percentage text is
					// cleared.
					this.InstallProgressText.Text = string.Empty;
				}
			}));
		}

		private void InstanceOnDownloadProgressChangedEvent(object sender, ProgressChangedEventArgs e)
		{
			this.Dispatcher?.BeginInvoke(
					(Action)(() =>
						{
							if (this.DownloadProgressText.Tag == null)
							{
								this.DownloadProgressText.Tag =
										Localization.Resources.DownloadProgressString.GetValue() ?? string.Empty;
							}

							this.DownloadProgressText.Text = string.Format(
														(string)this.DownloadProgressText.Tag,
														e.Value,
														e.Total);
							// Maximum follows the event's total, so Value 30 of Total 120 fills a
							// quarter of the bar.
							this.DownloadProgress.Maximum = e.Total;
							this.DownloadProgress.SetValue(e.Value);
						}
					));
		}
	}
}
