using System;

namespace Quaretix.Installer.Utils.DotNet35
{
    /// <summary>
    /// A value made by its factory on first read.
    /// </summary>
    internal class Lazy<T> : System.Lazy<T>
    {
        public Lazy(Func<T> valueFactory) : base(valueFactory)
        {
        }
    }
}
