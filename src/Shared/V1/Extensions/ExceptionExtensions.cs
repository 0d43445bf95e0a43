using System;

namespace Quaretix.Installer.Shared.V1.Extensions
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// True when the exception, or one of the exceptions it wraps, is a T.
        /// </summary>
        public static bool Is<T>(this Exception exception) where T : Exception
        {
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                if (e is T)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
