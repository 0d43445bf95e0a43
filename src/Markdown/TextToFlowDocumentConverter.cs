/*
 * Converts Markdown text into a FlowDocument for data binding. It uses the Markdown instance set
 * on the converter, or a parameterless default when none is set.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Quaretix.Installer.Markdown
{
    public class TextToFlowDocumentConverter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// Backed by MarkdownProperty, so it can be set from XAML or in code, as
        /// EulaGunzipConverter does.
        /// </summary>
        public Markdown Markdown
        {
            get { return (Markdown)GetValue(MarkdownProperty); }
            set { SetValue(MarkdownProperty, value); }
        }

        /// <summary>
        /// The Markdown property defines a Markdown object that will be used
        /// in the converter to transform the input text into a FlowDocument.
        /// </summary>
        public static readonly DependencyProperty MarkdownProperty =
            DependencyProperty.Register("Markdown", typeof(Markdown), typeof(TextToFlowDocumentConverter));


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Non-string input throws InvalidCastException here; null input has already returned
            // null.
            var text = (string)value;

            return (Markdown ?? mMarkdown.Value).Transform(text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #region Private fields

        /// <summary>
        /// Fallback used by Convert when Markdown is null; its factory creates a Markdown with the
        /// parameterless constructor.
        /// </summary>
        private Utils.DotNet35.Lazy<Markdown> mMarkdown = new Utils.DotNet35.Lazy<Markdown>(() => new Markdown());

        #endregion
    }
}
