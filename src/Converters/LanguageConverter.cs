/*
 * Converts a Language to true when it equals the binding parameter, and converts true back to that
 * parameter.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Quaretix.Installer.Shared.V1;

namespace Quaretix.Installer.Converters
{
    public class LanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Language && parameter is Language && (Language)value == (Language)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = value as bool?;

            if(val == true && targetType == typeof(Language) && parameter is Language)
            {
                return (Language)parameter;
            }
            // Any other case, such as false, another target type or a non-Language parameter,
            // yields the currently configured language.
            return Globals.InstallerSettings.Language;
        }
    }
}
