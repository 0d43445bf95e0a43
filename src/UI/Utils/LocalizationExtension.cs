/*
 * A XAML markup extension that binds a target property to the Value of a new LocalizationResolver
 * for the given resource, so the text refreshes when the UI culture changes.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using JetBrains.Annotations;
using Quaretix.Installer.Localization;

namespace Quaretix.Installer.UI.Utils
{
    [UsedImplicitly]
    public class LocalizationExtension : MarkupExtension
    {
        public LocalizationExtension(IResource resource)
        {
            Resource = resource;
        }

        public IResource Resource { get; set; }
        public IValueConverter Converter { get; set; }

        [NotNull]
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var binding = new Binding("Value")
            {
                Source = new LocalizationResolver(Resource, Converter),
                Converter = Converter
            };

            // The converter goes both to the resolver, which may pre-cache through it, and to the
            // binding, which applies it.
            return binding.ProvideValue(serviceProvider);
        }
    }
}
