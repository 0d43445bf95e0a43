/*
 * Hides the element for null or the empty string and shows it for anything else, using Hidden
 * instead of Collapsed when the parameter is a boxed Visibility.Hidden.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using JetBrains.Annotations;

namespace Quaretix.Installer.UI.Converters {
    public class NullToVisibilityConverter : IValueConverter {
        [NotNull]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var noVisibility = Visibility.Collapsed;
            if (parameter as Visibility? == Visibility.Hidden) {
                noVisibility = Visibility.Hidden;
            }

            // Non-string objects only need to be non-null, and a string of spaces counts as
            // non-empty, so it is Visible.
            var v = value as string;
            return (value != null && (v == null || !string.IsNullOrEmpty(v))) ? Visibility.Visible : noVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
