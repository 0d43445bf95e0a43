/*
 * Turns a dialog icon choice into a new icon element for display. None yields null, each known
 * kind yields a fresh instance on every call, and an unlisted value yields an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Quaretix.Installer.UI.Components;
using Quaretix.Installer.UI.Icons;

namespace Quaretix.Installer.UI.Converters {
    public class DialogIconConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A null or non-DialogIcon value throws ArgumentException, so bindings must supply a
            // DialogIcon.
            if (!(value is DialogIcon)) {
                throw new ArgumentException();
            }

            var icon = (DialogIcon) value;

            switch (icon) {
                case DialogIcon.None:
                    // Returning null leaves the icon slot with no content.
                    return null;
                case DialogIcon.Information:
                    return new Info();
                case DialogIcon.Question:
                    return new Question();
                case DialogIcon.Warning:
                    return new Warning();
                case DialogIcon.Error:
                    return new Error();
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
