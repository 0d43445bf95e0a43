/*
 * Maps true to Visible. False, null or any non-bool value gives Collapsed, or Hidden when the
 * parameter is a boxed Visibility.Hidden.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using JetBrains.Annotations;

namespace Quaretix.Installer.UI.Converters {
    public class BoolToVisibleConverter : IValueConverter {
        [NotNull]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var noVisibility = Visibility.Collapsed;
            // A string parameter such as "Hidden" does not match this check; only an actual
            // Visibility value does.
            if (parameter as Visibility? == Visibility.Hidden) {
                noVisibility = Visibility.Hidden;
            }

            return value is bool && (bool) value ? Visibility.Visible : noVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
