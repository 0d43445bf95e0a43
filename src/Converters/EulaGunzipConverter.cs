/*
 * Turns gzip-compressed Markdown bytes into a styled FlowDocument for display. Convert returns
 * null for null input, and returns Cache when the input's hash code equals CacheHash and a
 * document exists. Otherwise it calls CacheValue, which moves itself onto the main window's
 * dispatcher, decompresses the text, converts it through TextToFlowDocumentConverter with styles
 * from MarkdownStyles.xaml, and stores the result in Cache.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Threading;
using Quaretix.Installer.Markdown;
using Quaretix.Installer.UI.Utils;

namespace Quaretix.Installer.Converters
{
    class EulaGunzipConverter : IValueConverter, ILongRunningConverter
    {
        private int CacheHash = -1;
        private FlowDocument Cache;

        public void CacheValue(object value)
        {
            // The document and its styles belong to the thread that builds them, so a call from a
            // worker is handed to the main window's dispatcher.
            var uiDispatcher = MainWindow.GetInstance().Dispatcher;
            if (!uiDispatcher.CheckAccess())
            {
                // From another thread, the whole method reruns synchronously on the UI thread, and
                // this call returns once that run finishes.
                uiDispatcher.Invoke(() => CacheValue(value));
                return;
            }

            var stylesVal = new ResourceDictionary { Source = new Uri("/Markdown/MarkdownStyles.xaml", UriKind.RelativeOrAbsolute) };

            if (!(value is Byte[]))
                return;

            // The bytes are read as a gzip stream, and StreamReader decodes the output as UTF-8
            // unless a byte order mark says otherwise; data that is not valid gzip throws here.
            using (var stream = new MemoryStream(value as Byte[]))
            using (var decompressionStream = new GZipStream(stream, CompressionMode.Decompress))
            using (var streadRead = new StreamReader(decompressionStream))
            {
                // Each style is read by key from the dictionary, and a cast throws if an entry is
                // not a Style.
                var markDown = new Markdown.Markdown()
                {
                    DocumentStyle = (Style)stylesVal["DocumentStyle"],
                    Heading1Style = (Style)stylesVal["H1Style"],
                    Heading2Style = (Style)stylesVal["H2Style"],
                    Heading3Style = (Style)stylesVal["H3Style"],
                    Heading4Style = (Style)stylesVal["H4Style"],
                    LinkStyle = (Style)stylesVal["LinkStyle"],
                    ImageStyle = (Style)stylesVal["ImageStyle"],
                    SeparatorStyle = (Style)stylesVal["SeparatorStyle"],
                };
                var converter = new TextToFlowDocumentConverter() {Markdown = markDown};

                var tmpCache = (FlowDocument) converter.Convert(streadRead.ReadToEnd(), typeof (FlowDocument), null, Thread.CurrentThread.CurrentUICulture);

                // The cache is assigned on the main window's dispatcher.
                var dispatcher = MainWindow.GetInstance().Dispatcher;
                if (dispatcher == null)
                    return;

                // This code already runs on the dispatcher thread, so Invoke assigns at once and
                // Convert can return Cache right after CacheValue.
                dispatcher.Invoke(() =>
                                             {
                                                 Cache = tmpCache;
                                             });
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            if(value.GetHashCode() == CacheHash && Cache != null)
            {
                return Cache;
            }
            else
            {
                CacheValue(value);
                return Cache;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
