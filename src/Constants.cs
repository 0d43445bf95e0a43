/*
 * Resolves the all-users application data folder with a Quaretix subfolder, recomputed on every
 * read.
 */
using System;
using System.IO;
using JetBrains.Annotations;

namespace Quaretix.Installer
{
    internal static class Constants
    {
        [NotNull]
        public static string CommonQuaretixAppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Quaretix");
    }
}
