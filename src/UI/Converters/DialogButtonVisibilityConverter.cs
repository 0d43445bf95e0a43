/*
 * Shows a dialog button only when the bound set of buttons contains the one named by the converter
 * parameter. For example, with the value Yes combined with No, parameter No gives Visible and
 * parameter Ok gives Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using JetBrains.Annotations;
using Quaretix.Installer.UI.Components;
using Quaretix.Installer.UI.Utils.DotNet35;

namespace Quaretix.Installer.UI.Converters {
    public class DialogButtonVisibilityConverter : IValueConverter {
        [NotNull]
        public object Convert(object value, [NotNull] Type targetType, object parameter, CultureInfo culture) {
            // Any other value or parameter type, or a target type other than Visibility, throws
            // instead of falling back to a default.
            if (!(value is DialogButton) || targetType != typeof(Visibility) ||
                !(parameter is DialogButton)) {
                throw new ArgumentException();
            }
            var cause = (DialogButton) parameter;
            var v = (DialogButton) value;

            bool useVisibility = false;
            switch (cause) {
                case DialogButton.Ok:
                    useVisibility = v.HasFlag(DialogButton.Ok);
                    break;
                case DialogButton.Yes:
                    useVisibility = v.HasFlag(DialogButton.Yes);
                    break;
                case DialogButton.No:
                    useVisibility = v.HasFlag(DialogButton.No);
                    break;
                case DialogButton.Cancel:
                    useVisibility = v.HasFlag(DialogButton.Cancel);
                    break;
                // A parameter outside the four listed buttons leaves the button collapsed.
                default:
                    break;
            }
            return useVisibility ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
