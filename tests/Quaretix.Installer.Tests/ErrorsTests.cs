/*
 * Pins down the Errors catalogue: equality of errors built outside it, each per-rule list, the
 * list of all errors, and how manual links are chosen by language. The last test swaps the shared
 * UI language resolver and resets it in finally, so later tests do not see the swapped language.
 */
using Quaretix.Installer.Shared.V1;
using Xunit;
using UiLocalization = Quaretix.Installer.UI.Utils.Localization;

namespace Quaretix.Installer.Tests
{
    /// <summary>
    /// The error catalogue that the error pages read: which errors are fatal, need a reboot, show
    /// details, offer e-mail support, and where their online manual is.
    /// </summary>
    public class ErrorsTests
    {
        [Fact]
        public void ErrorsFromTheCoreMatchTheCatalogueById()
        {
            // An Error built apart from the catalogue, with id 1, equals CannotLoadCore and counts
            // as fatal, so neither == nor IsFatal depends on the instance.
            var fromCore = new Error(1, "CannotLoadCore", true);

            Assert.True(fromCore == Errors.CannotLoadCore);
            Assert.True(Errors.IsFatal(fromCore));
            // CannotSwitchFolders2 shares its name with CannotSwitchFolders but has id 1025, and
            // the two are not equal. ToString gives the name and the int cast gives the id.
            Assert.False(Errors.CannotSwitchFolders == Errors.CannotSwitchFolders2);
            Assert.Equal("CannotSwitchFolders", Errors.CannotSwitchFolders2.ToString());
            Assert.Equal(1025, (int)Errors.CannotSwitchFolders2);
        }

        [Fact]
        public void EachListDecidesItsOwnRule()
        {
            // Each predicate reads its own list. For example, InternetNotAvailable has no details
            // and no e-mail support, while DownloadingFileFailed is neither fatal nor barred from
            // e-mail.
            Assert.False(Errors.IsFatal(Errors.DownloadingFileFailed));
            Assert.True(Errors.IsReboot(Errors.CannotSwitchFoldersBeforeReboot));
            Assert.False(Errors.IsReboot(Errors.CannotSwitchFolders2));
            Assert.True(Errors.HasDetails(Errors.LowFreeSpace));
            Assert.False(Errors.HasDetails(Errors.InternetNotAvailable));
            Assert.True(Errors.NoEmailSupport(Errors.InternetNotAvailable));
            Assert.False(Errors.NoEmailSupport(Errors.DownloadingFileFailed));
            Assert.True(Errors.DoNotReportOnInstallationFail(Errors.CanceledByUser));
        }

        [Fact]
        public void AllErrorsLeaveOutTheObsoleteOnes()
        {
            // GetAllErrors includes OK but leaves out ids 1013, 1014 and 1024.
            var all = Errors.GetAllErrors();

            Assert.Contains(Errors.OK, all);
            Assert.Contains(Errors.HelloDllMethodInvokeFailure, all);
            Assert.DoesNotContain(all, e => e.Id == 1013 || e.Id == 1014 || e.Id == 1024);
        }

        [Fact]
        public void ManualUrlIsTheLanguagePageWithTheErrorAnchor()
        {
            // The English page prefix. The anchor after "#chyba-" is per error: "1-12" for
            // CannotLoadCore and "1002-xx15-25" for CannotSwitchFolders2.
            const string en = "https://manual.vendor.example/incomplete-installation-youll-find-the-solution-here/#chyba-";

            // RU has its own page. JA and a null language both get the English page. ZH gets no
            // link and HasOnlineManual is false for it. OK has no manual even in English.
            Assert.Equal("https://manual.vendor.example/nezakonchennaya-ustanovka/#chyba-1-12", Errors.GetManualUrl(Errors.CannotLoadCore, Language.RU));
            Assert.Equal(en + "1002-xx15-25", Errors.GetManualUrl(Errors.CannotSwitchFolders2, Language.JA));
            Assert.Equal(en + "1-12", Errors.GetManualUrl(Errors.CannotLoadCore, null));
            Assert.False(Errors.HasOnlineManual(Errors.CannotLoadCore, Language.ZH));
            Assert.Null(Errors.GetManualUrl(Errors.CannotLoadCore, Language.ZH));
            Assert.False(Errors.HasOnlineManual(Errors.OK, Language.EN));
            Assert.Null(Errors.GetManualUrl(Errors.OK, Language.EN));
        }

        [Fact]
        public void ManualUrlResourceOverridesInTheUiLanguageWithEnglishFallback()
        {
            try
            {
                // For LowFreeSpace the link comes from the UI language, not the argument. With a
                // DE resolver and CS passed, the German page is returned. With a ZH resolver, the
                // English page is returned and HasOnlineManual is true.
                UiLocalization.SetLanguageResolver(() => Language.DE);
                Assert.Equal("https://www.vendor.example/de/systemvoraussetzungen", Errors.GetManualUrl(Errors.LowFreeSpace, Language.CS));

                UiLocalization.SetLanguageResolver(() => Language.ZH);
                Assert.True(Errors.HasOnlineManual(Errors.LowFreeSpace, Language.ZH));
                Assert.Equal("https://www.vendor.example/en/system-requirements", Errors.GetManualUrl(Errors.LowFreeSpace, Language.ZH));
            }
            finally
            {
                UiLocalization.SetLanguageResolver(null);
            }
        }
    }
}
