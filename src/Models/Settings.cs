/*
 * Exposes installer options to data binding. Most options are read from and written to the Core
 * instance. Until Core reports it is loaded, getters return defaults: false, the system UI
 * language, or an empty language list. Setters used before that point are queued as Core.Loaded
 * handlers. The constructor also hooks Core.Loaded so that, once Core is ready, every property is
 * re-announced and the UI culture follows the loaded language. The consent flags are kept in this
 * model, and CanContinue is computed from them plus the language settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.UI;
using Quaretix.Installer.UI.Utils;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Models
{
	/// <inheritdoc />
	/// <summary>
	/// Model implementation which holds and provides important <see cref="InstallerSettings" />
	/// </summary>
	internal class Settings : INotifyPropertyChanged
	{
		/// <summary>
		/// Consent flags are held only in this model, not in Core, so they start false for each new
		/// instance.
		/// </summary>
		private bool _licenseConsentGiven;
		private bool _betaConsentGiven;

		/// <summary>
		/// Each Core-backed option follows the same pattern. The getter returns false until Core is
		/// loaded. The setter either forwards at once or, before loading, subscribes a handler to
		/// Core.Loaded that applies the value later. Several early assignments add several
		/// handlers, each applying its own value.
		/// </summary>
		public bool DeleteRegistry
		{
			get => Globals.CoreLoaded ? Core.Instance?.GetDeleteRegistry() ?? false : false;
			set
			{
				if (!Globals.CoreLoaded)
				{
					Core.Loaded += (sender, args) =>
					{
						SetDeleteRegistry(value);
					};
				}
				else
				{
					SetDeleteRegistry(value);
				}
			}
		}

		/// <summary>
		/// Writes through to Core and then raises PropertyChanged so bindings re-read the getter.
		/// If Core.Instance is null, the write is skipped but the notification still fires.
		/// </summary>
		private void SetDeleteRegistry(bool value)
		{
			Core.Instance?.SetDeleteRegistry(value);
			OnPropertyChanged(nameof(DeleteRegistry));
		}

		public bool DeleteCatalog
		{
			get => Globals.CoreLoaded ? Core.Instance?.GetDeleteCatalog() ?? false : false;
			set
			{
				if (!Globals.CoreLoaded)
				{
					Core.Loaded += (sender, args) =>
					{
						SetDeleteCatalog(value);
					};
				}
				else
				{
					SetDeleteCatalog(value);
				}
			}
		}

		private void SetDeleteCatalog(bool value)
		{
			Core.Instance?.SetDeleteCatalog(value);
			OnPropertyChanged(nameof(DeleteCatalog));
		}

		public bool ImportSettings
		{
			get => Globals.CoreLoaded ? Core.Instance?.GetImportSettings() ?? false : false;
			set
			{
				if (!Globals.CoreLoaded)
				{
					Core.Loaded += (sender, args) =>
					{
						SetImportSettings(value);
					};
				}
				else
				{
					SetImportSettings(value);
				}
			}
		}

		private void SetImportSettings(bool value)
		{
			Core.Instance?.SetImportSettings(value);
			OnPropertyChanged(nameof(ImportSettings));
		}

		public bool SetAsDefault
		{
			get => Globals.CoreLoaded ? Core.Instance?.GetSetAsDefault() ?? false : false;
			set
			{
				if (!Globals.CoreLoaded)
				{
					Core.Loaded += (sender, args) =>
					{
						SetSetAsDefault(value);
					};
				}
				else
				{
					SetSetAsDefault(value);
				}
			}
		}

		private void SetSetAsDefault(bool value)
		{
			Core.Instance?.SetSetAsDefault(value);
			OnPropertyChanged(nameof(SetAsDefault));
		}

		public bool UninstallOld
		{
			// Reports the stored choice only when Core detects an older installed version. In any
			// other case, or before loading, it reads false even if true was set.
			get => Globals.CoreLoaded && Core.Instance?.CheckExistingVersion() == ExistingVersion.OldInstalled
				? Core.Instance?.GetUninstallOld() ?? false
				: false;

			set
			{
				if (!Globals.CoreLoaded)
				{
					Core.Loaded += (sender, args) =>
					{
						SetUninstallOld(value);
					};
				}
				else
				{
					SetUninstallOld(value);
				}
			}
		}

		public bool OtherUsersHaveOldProduct
		{
			get => Globals.CoreLoaded ? Core.Instance?.GetOtherUsersHaveOldProduct() ?? false : false;
		}

		private void SetUninstallOld(bool value)
		{
			Core.Instance?.SetUninstallOld(value);
			OnPropertyChanged(nameof(UninstallOld));
		}

		public Settings()
		{
			// When Core finishes loading, PropertyChanged is raised for every public property
			// found by reflection, because every Core-backed getter may change from its default at
			// that moment. The UI culture is then switched to the loaded language.
			Core.Loaded += (sender, args) =>
			{
				IEnumerable<string> properties = typeof(Settings).GetProperties().Select(p => p.Name);

				foreach (string property in properties)
				{
					OnPropertyChanged(property);
				}

				UI.Utils.Localization.ChangeUiCulture(this.Language.CultureInfo);
			};
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private static Language GetSystemLanguage()
		{
			return Language.FromCultureInfo(Thread.CurrentThread.CurrentUICulture);
		}

		/// <summary>
		/// Notifies Language and switches the UI culture to it. It then raises CanContinue, because
		/// that value depends on whether the language is in AvailableLanguages.
		/// </summary>
		public void UpdateLanguage()
		{
			OnPropertyChanged(nameof(Language));
			UI.Utils.Localization.ChangeUiCulture(this.Language.CultureInfo);
			this.CanContinue = false;
		}

		public Language Language
		{
			// Falls back to the current thread's UI culture when Core is not loaded or returns no
			// language.
			get => Globals.CoreLoaded ? Core.Instance?.GetLanguage() ?? GetSystemLanguage() : GetSystemLanguage();
			set
			{
				if (!Globals.CoreLoaded)
				{
					Core.Loaded += (sender, args) =>
					{
						SetLanguage(value);
					};
				}
				else
				{
					SetLanguage(value);
				}
			}
		}

		private void SetLanguage(Language value)
		{
			Core.Instance?.SetLanguage(value);
			UpdateLanguage();
		}

		public Language[] AvailableLanguages
		{
			// Before Core loads this is an empty array, which keeps CanContinue false.
			get => Globals.CoreLoaded ? Core.Instance?.GetAvailableLanguages().ToArray() : new Language[] { };
			// The setter ignores its value; assigning anything only raises PropertyChanged.
			// BetaConsentRequired and CanContinue work the same way.
			set => OnPropertyChanged(nameof(AvailableLanguages));
		}

		public bool BetaConsentRequired
		{
			get => Globals.CoreLoaded ? Core.Instance?.GetBetaConsentRequired()??false : false;
			set => OnPropertyChanged(nameof(BetaConsentRequired));
		}

		public bool LicenseConsentGiven
		{
			get => _licenseConsentGiven;
			set
			{
				_licenseConsentGiven = value;
				OnPropertyChanged(nameof(LicenseConsentGiven));
				// Assigning CanContinue only sends a notification, so bindings recompute it after
				// the consent change.
				this.CanContinue = false;
			}
		}

		public bool BetaConsentGiven
		{
			get => _betaConsentGiven;
			set
			{
				_betaConsentGiven = value;
				OnPropertyChanged(nameof(BetaConsentGiven));
				this.CanContinue = false;
			}
		}

		public bool CanContinue
		{
			// Example: if the language is in the available list, the license is accepted and
			// BetaConsentRequired is false, the result is true. If BetaConsentRequired is true,
			// BetaConsentGiven must also be true.
			get => this.AvailableLanguages.Contains(this.Language) && 
				this.LicenseConsentGiven && ((this.BetaConsentRequired && this.BetaConsentGiven) || !this.BetaConsentRequired);
			set => OnPropertyChanged(nameof(CanContinue));
		}
	}
}
