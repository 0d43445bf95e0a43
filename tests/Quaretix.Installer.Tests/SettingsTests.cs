using System;
using Quaretix.Installer.Models;
using Quaretix.Installer.Shared.V1;
using Xunit;
using CoreLoader = Quaretix.Installer.Utils.Core;

namespace Quaretix.Installer.Tests
{
    /// <summary>
    /// Job 2: the install start page's Continue follows Settings.CanContinue, which the settings
    /// read from the loaded core.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly ICore _core;

        public SettingsTests()
        {
            Environment.SetEnvironmentVariable("Quaretix.Installer.Core.Configuration", "--beta true");
            _core = new Quaretix.Installer.Core.Core(Mode.Interactive);
            // Core.Init would raise Core.Loaded, whose Settings handler runs WPF code; the loaded
            // state is set as Init leaves it.
            typeof(CoreLoader).GetProperty(nameof(CoreLoader.Instance)).SetValue(null, _core);
            Globals.CoreLoaded = true;
        }

        public void Dispose()
        {
            Globals.CoreLoaded = false;
            typeof(CoreLoader).GetProperty(nameof(CoreLoader.Instance)).SetValue(null, null);
            _core.Unload();
            Environment.SetEnvironmentVariable("Quaretix.Installer.Core.Configuration", null);
        }

        [Fact]
        public void ContinueNeedsTheLicenceAndTheBetaConsentTheCoreAsksFor()
        {
            var settings = new Settings();
            Assert.Equal(Errors.OK, _core.InitResult);
            Assert.Contains(settings.Language, settings.AvailableLanguages);

            Assert.False(settings.CanContinue);
            settings.LicenseConsentGiven = true;
            Assert.False(settings.CanContinue);
            settings.BetaConsentGiven = true;
            Assert.True(settings.CanContinue);
        }
    }
}
