/*
 * Defines a TextMargin attached property of type Thickness, zero on every side by default, that
 * XAML can set on any element and code can read or write through the static accessors.
 */
using System.Windows;

namespace Quaretix.Installer.UI.Components
{
    public class CheckBoxAttachedProperties
    {
        public static readonly DependencyProperty TextMarginProperty
            = DependencyProperty.RegisterAttached("TextMargin", typeof(Thickness), typeof(CheckBoxAttachedProperties), new FrameworkPropertyMetadata(new Thickness(0)));

        public static void SetTextMargin([JetBrains.Annotations.NotNull] DependencyObject element, Thickness value)
        {
            element.SetValue(TextMarginProperty, value);
        }

        public static Thickness GetTextMargin([JetBrains.Annotations.NotNull] DependencyObject element)
        {
            return (Thickness) element.GetValue(TextMarginProperty);
        }
    }
}
