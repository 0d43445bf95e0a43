using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace Quaretix.Installer.UI.Converters {
    public class ValidEmailConverter : IValueConverter {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// True for a string that is an e-mail address; anything else gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return value is string email && EmailRegex.IsMatch(email);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
