using System.ComponentModel;

namespace Quaretix.Installer.Localization
{
    /// <summary>
    ///     <see cref="IResource"/> type converter.
    /// </summary>
    public class IResourceReferenceConverter : ReferenceConverter
    {
        /// <inheritdoc cref="IResourceReferenceConverter"/>
        public IResourceReferenceConverter() : base(typeof(IResource))
        {
        }
    }
}
