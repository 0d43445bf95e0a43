using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Quaretix.Installer.Utils
{
    internal static class DirectoryEx
    {
        /// <summary>
        /// Creates the folder so that all members of the built-in Users group have full control of
        /// it and of what it holds, as MutexEx does for the log mutex.
        /// </summary>
        public static void CreateDirectoryWithAcl(string path)
        {
            var security = new DirectorySecurity();
            security.AddAccessRule(new FileSystemAccessRule(
                                       new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                                       FileSystemRights.FullControl,
                                       InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                       PropagationFlags.None,
                                       AccessControlType.Allow));
            Directory.CreateDirectory(path, security);
        }
    }
}
