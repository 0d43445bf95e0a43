/*
 * Creates named mutexes that the built-in Users group may open with full control, and checks
 * whether named mutexes exist. The shorter overload discards createdNew.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using JetBrains.Annotations;

#endregion

namespace Quaretix.Installer.Utils
{
    internal class MutexEx
    {
        [NotNull]
        public static Mutex CreateSystemWideNamedMutex(string name, bool initialyOwned)
        {
            bool createdNew;
            return CreateSystemWideNamedMutex(name, initialyOwned, out createdNew);
        }

        [NotNull]
        public static Mutex CreateSystemWideNamedMutex(string name, bool initialyOwned, out bool createdNew)
        {
            // This rule lets a process running as a standard user open a mutex that an elevated
            // process created under the same name.
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(new MutexAccessRule(
                                            new SecurityIdentifier(
                                                WellKnownSidType.BuiltinUsersSid, null),
                                            MutexRights.FullControl,
                                            AccessControlType.Allow));
            return new Mutex(initialyOwned, name, out createdNew, mutexSecurity);
        }


        public static bool MutexExists([CanBeNull] string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            try
            {
                // Existence is tested by opening the mutex and disposing it at once. Any failure,
                // including access denied, counts as absent.
                using (Mutex.OpenExisting(name))
                    return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool AnyMutexExists([CanBeNull] List<string> names)
        {
            if (names == null) return false;
            return names.Any(MutexExists);
        }
    }
}
