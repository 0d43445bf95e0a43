using System.Globalization;
using System.Linq;

namespace Quaretix.Installer.Shared.V1
{
    /// <summary>
    /// A language of the installer and of the product; one instance exists per language, so they
    /// compare by reference.
    /// </summary>
    public class Language
    {
        public static readonly Language CS = new Language("cs-CZ");
        public static readonly Language DE = new Language("de-DE");
        public static readonly Language EN = new Language("en-US");
        public static readonly Language ES = new Language("es-ES");
        public static readonly Language JA = new Language("ja-JP");
        public static readonly Language RU = new Language("ru-RU");
        public static readonly Language SK = new Language("sk-SK");
        public static readonly Language ZH = new Language("zh-CN");

        private static readonly Language[] All = { CS, DE, EN, ES, JA, RU, SK, ZH };

        private Language(string cultureName)
        {
            CultureInfo = new CultureInfo(cultureName);
        }

        public CultureInfo CultureInfo { get; }

        /// <summary>
        /// Throws for a code that names no culture; null for a culture that is no installer
        /// language.
        /// </summary>
        public static Language FromCultureInfoCode(string code)
        {
            return FromCultureInfo(new CultureInfo(code));
        }

        public static Language FromCultureInfo(CultureInfo cultureInfo)
        {
            return All.FirstOrDefault(l => l.CultureInfo.TwoLetterISOLanguageName == cultureInfo?.TwoLetterISOLanguageName);
        }
    }
}
