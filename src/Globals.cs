/*
 * Holds process-wide installer state: data and assembly paths, the chosen installer action,
 * settings, a core-loaded flag and the user agent string, all shared through static members.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using JetBrains.Annotations;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.Models;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer
{
    internal static class Globals
    {
        [NotNull]
        public static string CommonQuaretixAppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Quaretix");

        /// <summary>
        /// Falls back to the first command-line argument when shadow copying is on or the assembly
        /// reports no location, as happens for assemblies loaded from bytes.
        /// </summary>
        public static string AssemblyLocation => AppDomain.CurrentDomain.ShadowCopyFiles || string.IsNullOrEmpty(Assembly.GetExecutingAssembly().Location) ? Environment.GetCommandLineArgs()[0] : Assembly.GetExecutingAssembly().Location;
        /// <summary>
        /// Unlike the properties, this field is computed once, when the type is initialized, and it
        /// stays null if no location was found.
        /// </summary>
        public static string? AssemblyFolder = string.IsNullOrEmpty(AssemblyLocation) ? null : Path.GetDirectoryName(AssemblyLocation);

        public static InstallerAction InstallerAction;

        public static Settings InstallerSettings = new Settings();

        public static bool CoreLoaded = false;
                
        [NotNull]
        public static string UserAgent => Assembly.GetExecutingAssembly().GetUserAgent();
    }
}
