using System.IO;
using System.IO.Compression;
using Quaretix.Installer.Shared.V1;
using Xunit;

namespace Quaretix.Installer.Tests
{
    public class EulaTests
    {
        /// <summary>
        /// The bytes the Eula page hands to EulaGunzipConverter: English is gzipped Markdown, and a
        /// language without its own file gets the English bytes.
        /// </summary>
        [Fact]
        public void EulaIsGzippedMarkdownWithEnglishFallback()
        {
            try
            {
                UI.Utils.Localization.SetLanguageResolver(() => Language.EN);
                byte[] english = Localization.Resources.Eula.GetValue();
                UI.Utils.Localization.SetLanguageResolver(() => Language.DE);
                byte[] german = Localization.Resources.Eula.GetValue();

                using (var stream = new MemoryStream(english))
                using (var decompressionStream = new GZipStream(stream, CompressionMode.Decompress))
                using (var reader = new StreamReader(decompressionStream))
                {
                    Assert.StartsWith("# Licence Agreement", reader.ReadToEnd());
                }
                Assert.Equal(english, german);
            }
            finally
            {
                UI.Utils.Localization.SetLanguageResolver(null);
            }
        }
    }
}
