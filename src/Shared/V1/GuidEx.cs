/*
 * Passes GUID parsing to Guid.TryParse; bad input gives false and Guid.Empty.
 */
using System;

namespace Quaretix.Installer.Shared.V1
{
    public static class GuidEx
    {
        public static bool TryParse(string s, out Guid guid)
        {
            return Guid.TryParse(s, out guid);
        }
    }
}
