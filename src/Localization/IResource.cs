/*
 * Exposes a language-dependent value as a plain object, with IResourceReferenceConverter attached
 * as its type converter.
 */
using System.ComponentModel;

namespace Quaretix.Installer.Localization
{
    /// <summary>
    ///     Language dependent resource.
    /// </summary>
    [TypeConverter(typeof(IResourceReferenceConverter))]
    public interface IResource
    {
        object GetValue();
    }
}
