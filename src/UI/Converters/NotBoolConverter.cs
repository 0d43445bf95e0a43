using System;
using System.Globalization;
using System.Windows.Data;

namespace Quaretix.Installer.UI.Converters {
    /// <summary>
    /// Inverts a bool both ways, for a box that is checked when its setting is false.
    /// </summary>
    public class NotBoolConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return value is bool && !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return value is bool && !(bool) value;
        }
    }
}
