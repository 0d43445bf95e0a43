using System.Windows.Data;

namespace Quaretix.Installer.UI.Utils
{
    /// <summary>
    ///     Interface for cache of 'long-running' <see cref="IValueConverter"/>s.
    /// </summary>
    internal interface ILongRunningConverter
    {
        /// <summary>
        ///     Cache 'long-running' value.
        /// </summary>
        void CacheValue(object value);
    }
}
