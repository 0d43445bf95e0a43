/*
 * Checks how Resource and LazyResource choose a value for the language given by the shared UI
 * resolver. It also covers lookup in the generated resource table by name and the finding of
 * Language values from culture codes. xUnit builds and disposes a fresh instance for each test, so
 * Dispose clears the resolver after every test.
 */
using System;
using System.Globalization;
using Quaretix.Installer.Localization;
using LocalizedResources = Quaretix.Installer.Localization.Resources;
using Quaretix.Installer.Shared.V1;
using Xunit;
using UiLocalization = Quaretix.Installer.UI.Utils.Localization;

namespace Quaretix.Installer.Tests
{
    /// <summary>
    /// The localized resources' fallback chain and the languages they are keyed by.
    /// </summary>
    public class LocalizationTests : IDisposable
    {
        public void Dispose()
        {
            UiLocalization.SetLanguageResolver(null);
        }

        /// <summary>
        /// Sets the resolver first, so the read that follows sees exactly this language.
        /// </summary>
        private static T In<T>(Language language, Resource<T> resource) where T : class
        {
            UiLocalization.SetLanguageResolver(() => language);
            return resource.GetValue();
        }

        [Fact]
        public void ValueFallsBackToEnglishThenToTheKey()
        {
            // Worked chain: CS gives "cs", while DE and ZH, having no value, get "en". A string
            // resource with no values gives its key, and a byte[] resource gives null.
            var resource = new Resource<string>("KeyString", cs: "cs", en: "en");

            Assert.Equal("cs", In(Language.CS, resource));
            Assert.Equal("en", In(Language.DE, resource));
            Assert.Equal("en", In(Language.ZH, resource));
            Assert.Equal("KeyString", In(Language.EN, new Resource<string>("KeyString")));
            Assert.Null(In(Language.EN, new Resource<byte[]>("KeyBytes")));
        }

        [Fact]
        public void SlovakPrefersCzechToEnglish()
        {
            // Without an sk value, Slovak takes the Czech one ahead of English. Once sk is given,
            // it wins.
            Assert.Equal("cs", In(Language.SK, new Resource<string>("KeyString", cs: "cs", en: "en")));
            Assert.Equal("sk", In(Language.SK, new Resource<string>("KeyString", cs: "cs", en: "en", sk: "sk")));
        }

        [Fact]
        public void NoLanguageMeansEnglish()
        {
            // A null language is read like English.
            Assert.Equal("en", In(null, new Resource<string>("KeyString", cs: "cs", en: "en")));
        }

        [Fact]
        public void LazyResourceRunsEachFactoryOnceEvenWhenItGivesNothing()
        {
            int czechCalls = 0;
            // The Czech factory returns null. The SK read runs it and falls through to "en". The
            // CS read does not run it again, so a factory's result, null included, is kept after
            // its first run.
            var resource = new LazyResource<string>("KeyString", cs: () => { czechCalls++; return null; }, en: () => "en");

            Assert.Equal("en", In(Language.SK, resource));
            Assert.Equal("en", In(Language.CS, resource));
            Assert.Equal(1, czechCalls);
        }

        [Fact]
        public void GeneratedResourcesAreFoundByName()
        {
            // Get<string> returns the very instance behind the static field, and null for a name
            // with no entry. The SK read of ErrorHeaderString shows the Czech text through the
            // Slovak-to-Czech step.
            Assert.Same(LocalizedResources.ErrorHeaderString, LocalizedResources.Get<string>("ErrorHeaderString"));
            Assert.Null(LocalizedResources.Get<string>("Err_OKString"));
            Assert.Equal("Chyba {0}", In(Language.SK, LocalizedResources.ErrorHeaderString));
        }

        [Fact]
        public void LanguagesAreFoundByTheirTwoLetterCode()
        {
            // Only the two-letter part counts, so de-AT gives DE and zh-TW gives ZH. fr-FR has no
            // Language and gives null. A string that is no culture name throws, and ThrowsAny also
            // accepts subclasses of ArgumentException.
            Assert.Same(Language.DE, Language.FromCultureInfoCode("de-AT"));
            Assert.Same(Language.ZH, Language.FromCultureInfoCode("zh-TW"));
            Assert.Same(Language.JA, Language.FromCultureInfo(new CultureInfo("ja-JP")));
            Assert.Null(Language.FromCultureInfoCode("fr-FR"));
            Assert.ThrowsAny<ArgumentException>(() => Language.FromCultureInfoCode("not a culture"));
        }
    }
}
