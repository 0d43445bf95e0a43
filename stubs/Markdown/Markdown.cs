// Replacement for the Markdown.Xaml converter that the installer compiled in: Markdig.Wpf turns the
// text into a FlowDocument, and the styles set here are handed to it under Markdig.Wpf's keys.
using System.Windows;
using System.Windows.Documents;
using Markdig.Wpf;

namespace Quaretix.Installer.Markdown
{
    public class Markdown
    {
        public Style DocumentStyle { get; set; }
        public Style Heading1Style { get; set; }
        public Style Heading2Style { get; set; }
        public Style Heading3Style { get; set; }
        public Style Heading4Style { get; set; }
        public Style LinkStyle { get; set; }
        public Style ImageStyle { get; set; }
        public Style SeparatorStyle { get; set; }

        /// <summary>
        /// Markdig.Wpf gives each element a resource reference to its style key, so the styles are
        /// put into the document's resources; a null style leaves Markdig.Wpf's own.
        /// </summary>
        public FlowDocument Transform(string text)
        {
            FlowDocument document = Markdig.Wpf.Markdown.ToFlowDocument(text);
            SetStyle(document, Styles.DocumentStyleKey, DocumentStyle);
            SetStyle(document, Styles.Heading1StyleKey, Heading1Style);
            SetStyle(document, Styles.Heading2StyleKey, Heading2Style);
            SetStyle(document, Styles.Heading3StyleKey, Heading3Style);
            SetStyle(document, Styles.Heading4StyleKey, Heading4Style);
            SetStyle(document, Styles.HyperlinkStyleKey, LinkStyle);
            SetStyle(document, Styles.ImageStyleKey, ImageStyle);
            SetStyle(document, Styles.ThematicBreakStyleKey, SeparatorStyle);
            return document;
        }

        private static void SetStyle(FlowDocument document, object key, Style style)
        {
            if (style != null)
            {
                document.Resources[key] = style;
            }
        }
    }
}
