/*
 * Finds a core assembly on disk, loads it through reflection and keeps the created ICore as a
 * shared static instance. It also reads Windows identity details, command-line and environment
 * options, and stored Windows credentials. CoreHelpers.GetCoreAssemblyPath picks and caches the
 * path, which Core.InitInternal loads; if the new core reports a newer version, the path is
 * replaced, everything is unloaded and loading repeats. CommandLineArgsBase.Init has to fill Args
 * before InitInternal reads the Uninstaller flag, or that flag reads as false. All of this state
 * is held in static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.Shared.V1;

#pragma warning disable 8073

namespace Quaretix.Installer.Utils
{
    internal static class Core
    {
        /// <summary>
        /// Set together with Instance; InitInternal treats a non-null pair as already loaded and
        /// returns OK at once.
        /// </summary>
        private static System.Reflection.Assembly CoreAssembly;
        private static ICore CoreInstance;

        [PublicAPI]
        public static event EventHandler Loaded;

        [PublicAPI]
        public static event EventHandler Unloaded;

        public static ICore Instance
        {
            get => CoreInstance;
            private set => CoreInstance = value;
        }

        /// <summary>
        /// Holds a new core only while its InitResult is checked, so Instance is never set to a
        /// core that answered NewCoreAvailable.
        /// </summary>
        private static ICore TmpInstance { get; set; }


        /// <summary>
        /// Loaded fires only on OK, with the instance as sender; any other Error is returned
        /// without raising it.
        /// </summary>
        public static Error Init(Guid? guid = null, [CanBeNull] string config = null)
        {
            Error result = InitInternal(guid, config);
            if (result == Errors.OK)
            {
                Loaded?.Invoke(Instance, null);
            }

            return result;
        }


        /// <summary>
        /// Resets every piece of core state and raises Unloaded even if nothing was loaded. The
        /// cached path in CoreHelpers is left as it is, so a later init loads the same file again.
        /// </summary>
        public static void Unload()
        {
            Instance?.Unload();
            TmpInstance?.Unload();
            CoreAssembly = null;
            Instance = null;
            TmpInstance = null;
            Globals.CoreLoaded = false;
            Unloaded?.Invoke(null, null);
        }


        /// <summary>
        /// Does nothing until a core is loaded, so messages logged before Init succeeds are
        /// dropped.
        /// </summary>
        public static void Log(string message)
        {
            Instance?.Log(message);
        }


        public static void Log(Exception exception)
        {
            Instance?.Log(exception);
        }

        public static void Analytics(string screen, bool last, AnalyticsDimensions dimensions)
        {
            Instance?.Analytics(screen, last, dimensions);
        }


        /// <summary>
        /// A second call after a successful load is a no-op returning OK. Any exception unloads the
        /// partial state and is reported as CannotLoadCore.
        /// </summary>
        public static Error InitInternal(Guid? guid, string config)
        {
            if (CoreAssembly != null && Instance != null)
            {
                return Errors.OK;
            }

            try
            {
                string path = CoreHelpers.GetCoreAssemblyPath();
                if (string.IsNullOrEmpty(path))
                {
                    return Errors.CannotLoadCore;
                }

                Logger.Log($"Core assembly: Loading {path}");
                CoreAssembly = System.Reflection.Assembly.LoadFile(path);
                if (CoreAssembly == null)
                {
                    return Errors.CannotLoadCore;
                }

                Logger.Log($"Core assembly: Loading type");
                Type type = CoreAssembly.GetType("Quaretix.Installer.Core.Core");
                if (type == null)
                {
                    return Errors.CannotLoadCore;
                }

                // Set before the instance is created, so the value is already in the environment
                // while the core's constructor runs; a missing CLRHostConfig becomes an empty
                // string.
                Environment.SetEnvironmentVariable("Quaretix.Installer.Core.Configuration", Environment.GetEnvironmentVariable("CLRHostConfig") ?? "");

                Logger.Log($"Core assembly: Creating instance");
                TmpInstance = (ICore)Activator.CreateInstance(type, Mode.Interactive);

                if (TmpInstance == null)
                {
                    Logger.Log($"Core assembly: Creating instance returns NULL", level: Logger.Level.Error);
                    return Errors.CannotLoadCore;
                }

                if (TmpInstance.InitResult == Errors.NewCoreAvailable)
                {
                    Logger.Log($"Core assembly: New version available");
                    // The new path is cached before Unload, so the call below loads it through
                    // GetCoreAssemblyPath's cached branch. A null or empty path clears the cache,
                    // and the search starts over.
                    CoreHelpers.UpdateCoreAssemblyPath(TmpInstance?.GetNewCorePath());
                    Unload();

                    if (CommandLineArgsBase.Uninstaller)
                    {
                        // When the uninstaller restarts, NewCoreAvailable goes back to the caller
                        // instead of loading the new core in this process; if the restart fails,
                        // control falls through to the reload.
                        var restarted = (Application.Current as App)?.RestartUninstaller(true);
                        if (restarted == true)
                        {
                            return Errors.NewCoreAvailable;
                        }
                    }

                    return InitInternal(guid, config);
                }

                Instance = TmpInstance;
                TmpInstance = null;
                // Instance is kept even for a non-OK result, so callers can still log through it;
                // only OK marks the core as loaded in Globals.
                if (Instance.InitResult == Errors.OK)
                {
                    Globals.CoreLoaded = true;
                }

                return Instance.InitResult;
            }
            catch (Exception exc)
            {
                exc.Log();
                Unload();
                return Errors.CannotLoadCore;
            }
        }
    }


    internal static class CoreHelpers
    {
        private static readonly string CoreAssemblyName = "Quaretix.Installer.Core.dll";

        private static readonly string CommonAssemblyVersionFile =
            System.IO.Path.Combine(Globals.CommonQuaretixAppDataPath, "Quaretix.Installer.Ver.json");

        /// <summary>
        /// Caches only a path that was found; a failed search returns null without caching, so the
        /// next call searches again.
        /// </summary>
        private static string CoreAssemblyPath = null;

        /// <summary>
        /// Shape of the JSON version file; only CorePath is read here.
        /// </summary>
        private class InstallerVer
        {
            public string UpdaterPath { get; set; }
            public string CorePath { get; set; }
        }

        public static string GetCoreAssemblyPath()
        {
            if (!string.IsNullOrEmpty(CoreAssemblyPath))
            {
                return CoreAssemblyPath;
            }

            // Null when no assembly folder is known; File.Exists(null) returns false, so the side
            // check below simply fails.
            string sidePath = string.IsNullOrEmpty(Globals.AssemblyFolder)
                ? null
                : System.IO.Path.Combine(Globals.AssemblyFolder, CoreAssemblyName);
            if (!string.IsNullOrEmpty(sidePath) && System.IO.File.Exists(sidePath))
            {
                Logger.Log($"Side core assembly: {sidePath}");
            }
            else
            {
                Logger.Log($"Side core assembly: Not found");
            }

            string commonPath = null;
            try
            {
                if (System.IO.File.Exists(CommonAssemblyVersionFile))
                {
                    InstallerVer installerVersion = null;
                    Exception ex = null;
                    // A read or parse failure is tried three times, 50 ms apart. ex is cleared on
                    // success, so only a third failure gets logged, and installerVersion is then
                    // null.
                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            installerVersion =
                                System.IO.File.ReadAllText(CommonAssemblyVersionFile, System.Text.Encoding.UTF8)
                                    .FromJson<InstallerVer>();
                            ex = null;
                            break;
                        }
                        catch (Exception e)
                        {
                            ex = e;
                            System.Threading.Thread.Sleep(50);
                        }
                    }

                    if (ex != null)
                    {
                        ex.Log();
                    }

                    commonPath = installerVersion?.CorePath;
                    if (!string.IsNullOrEmpty(commonPath) && System.IO.File.Exists(commonPath))
                    {
                        Logger.Log($"Common core assembly: {commonPath}");
                    }
                    else
                    {
                        Logger.Log($"Common core assembly: Not found");
                    }
                }
            }
            catch (Exception exc)
            {
                exc.Log();
            }

            try
            {
                // The copy beside the running assembly wins over the path named in the version
                // file, even when both exist.
                if (System.IO.File.Exists(sidePath))
                {
                    Logger.Log($"Using side core assembly");
                    return CoreAssemblyPath = sidePath;
                }

                if (System.IO.File.Exists(commonPath))
                {
                    Logger.Log($"Using common core assembly");
                    return CoreAssemblyPath = commonPath;
                }

                Logger.Log(new Exception("Core assembly: Not found"));
                return null;
            }
            finally
            {
                // Runs on every return path and lists the files in the common core's folder. An
                // empty folder makes Aggregate throw, and that throw is swallowed with any other
                // error here.
                try
                {
                    if (!string.IsNullOrEmpty(commonPath))
                    {
                        string assemblyDir = System.IO.Path.GetDirectoryName(commonPath);
                        if (!string.IsNullOrEmpty(assemblyDir))
                        {
                            Logger.Log("Files in dir: " + (new System.IO.DirectoryInfo(assemblyDir)).GetFiles()
                                                              .Select(f => f.Name)
                                                              .Aggregate((f, s) => f + ", " + s), indentLevel: 1);
                        }
                    }
                }
                catch
                {
                    // ignored
                }
            }
        }


        /// <summary>
        /// Overrides the cached path; passing null or empty makes the next GetCoreAssemblyPath
        /// search disk again.
        /// </summary>
        public static void UpdateCoreAssemblyPath(string path)
        {
            CoreAssemblyPath = path;
        }


        /// <summary>
        /// Goes through Core, so nothing is written until the core has loaded.
        /// </summary>
        public static void LogUsingCore(string message)
        {
            Core.Log(message);
        }


        public static void LogUsingCore(Exception exception)
        {
            Core.Log(exception);
        }

        public static void Analytics(string screen, bool last, AnalyticsDimensions dimensions)
        {
            Core.Analytics(screen, last, dimensions);
        }
    }

    internal static class Account
    {
        /// <summary>
        /// Monitor locks can be re-entered on the same thread, which lets the property getters
        /// called inside InitWindowsIdentity take this lock again.
        /// </summary>
        private static readonly object InitLocker = new object();

        private static System.Security.Principal.SecurityIdentifier ProcessUser;
        private static System.Security.Principal.SecurityIdentifier OwnerUser;
        private static bool Initialized;

        /// <summary>
        /// Native call that reports the current user's profile type; its success flag is the bool
        /// result.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("userenv.dll", SetLastError = true)]
        private static extern bool GetProfileType(out ProfileType flags);

        /// <summary>
        /// Flags enum, so ToString can show combinations, e.g. 0x03 prints as "PT_TEMPORARY,
        /// PT_ROAMING" and 0 as "PT_STANDARD".
        /// </summary>
        [Flags]
        private enum ProfileType
        {
            PT_STANDARD = 0,
            PT_TEMPORARY = 0x01,
            PT_ROAMING = 0x02,
            PT_MANDATORY = 0x04,
            PT_ROAMING_PREEXISTING = 0x08
        }


        /// <summary>
        /// Lazily captures the process token's user and owner SIDs once per process and logs them.
        /// </summary>
        private static void InitWindowsIdentity()
        {
            lock (InitLocker)
            {
                if (Initialized)
                {
                    return;
                }

                // Set before the work begins, so the getters used in the log lines below return at
                // the check above instead of recursing. If GetCurrent throws, the flag stays set
                // and both SIDs stay null.
                Initialized = true;
                Logger.Log($"Getting windows identity information");
                using (new Logger.Indent())
                {
                    var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
                    ProcessUser = identity.User;
                    OwnerUser = identity.Owner;

                    Logger.Log($"User name: {WindowsUserFullName}");
                    Logger.Log($"User SID: {WindowsUserSid}");
                    Logger.Log($"Owner name: {OwnerUser?.ToNtAccountName()}");
                    Logger.Log($"Owner SID: {OwnerUser?.Value}");

                    var groups = identity?.Groups?.Select(ToNtAccountName)?.ToList();
                    if (groups != null && groups.Any())
                    {
                        Logger.Log("Groups: " + groups.Aggregate((f, s) => f + ", " + s));
                    }

                    Logger.Log($"UAC: {(UacElevated ? "Elevated" : "Not elevated")}",
                        level: UacElevated ? Logger.Level.Warning : Logger.Level.Info);

                    // A failing native call is logged as "Failed"; an exception from the call
                    // itself is dropped, so only this log line is lost.
                    try
                    {
                        ProfileType result;
                        Logger.Log($"ProfileType: {(GetProfileType(out result) ? result.ToString() : "Failed")}");
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
        }

        [CanBeNull]
        public static string WindowsUserSid
        {
            get
            {
                InitWindowsIdentity();
                return ProcessUser?.Value;
            }
        }

        /// <summary>
        /// Falls back to an empty string when no user SID was captured.
        /// </summary>
        [NotNull]
        public static string WindowsUserFullName
        {
            get
            {
                InitWindowsIdentity();
                return ProcessUser?.ToNtAccountName() ?? "";
            }
        }


        /// <summary>
        /// True when the token's owner SID differs from its user SID; SecurityIdentifier's !=
        /// compares SID values.
        /// </summary>
        public static bool UacElevated
        {
            get
            {
                InitWindowsIdentity();
                return ProcessUser != OwnerUser;
            }
        }

        /// <summary>
        /// Translates a SID into a DOMAIN\name account; when translation throws, e.g. for a SID
        /// that maps to no account, the raw SID string is returned.
        /// </summary>
        private static string ToNtAccountName(
            [CanBeNull] this System.Security.Principal.IdentityReference identifier)
        {
            if (identifier == null)
            {
                return null;
            }
            try
            {
                return identifier.Translate(typeof(System.Security.Principal.NTAccount)).Value;
            }
            catch
            {
                return identifier.Value;
            }
        }
    }


    /// <summary>
    /// Option lookups that the static properties and derived classes build on. All of them read
    /// Args, which stays empty until Init runs.
    /// </summary>
    internal class CommandLineArgsBase
    {
        protected static readonly List<string> Args = new List<string>();

        [System.Runtime.InteropServices.DllImport("shell32.dll", SetLastError = true)]
        private static extern IntPtr CommandLineToArgvW(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string
                lpCmdLine, out int pNumArgs);

        [UsedImplicitly]
        public static string ExecutablePath => Environment.GetCommandLineArgs()[0];

        /// <summary>
        /// Unlike the other flags this match is case-sensitive, so "--DEBUG" does not count.
        /// </summary>
        public static bool Debug => Args.Contains("--debug");

        public static bool Uninstaller =>
            Args.Contains("--uninstaller", StringComparer.InvariantCultureIgnoreCase);

        public static bool OnReboot =>
            Args.Contains("--onreboot", StringComparer.InvariantCultureIgnoreCase);

        public static bool? OverrideTls10 =>
            GetBool("overrideTls10");

        public static bool? OverrideTls11 =>
            GetBool("overrideTls11");

        public static bool? OverrideTls12 =>
            GetBool("overrideTls12");

        public static bool? OverrideTls13 =>
            GetBool("overrideTls13");

        /// <summary>
        /// Gathers arguments in this order: the process arguments, then the Quaretix.Installer
        /// variable, then the named variable. Lookups take the first match, so with
        /// "--overrideTls12 true" on the command line and "--overrideTls12 false" in the variable,
        /// the result is true.
        /// </summary>
        public static void Init(string environmentVariable)
        {
            Args.Clear();
            Args.AddRange(Environment.GetCommandLineArgs().Skip(1));
            string quaretix = Environment.GetEnvironmentVariable("Quaretix.Installer");
            if (!string.IsNullOrEmpty(quaretix))
            {
                Args.AddRange(CommandLineToArgs(quaretix));
            }
            string core = null;
            if (!string.IsNullOrEmpty(environmentVariable?.Trim()))
            {
                core = Environment.GetEnvironmentVariable(environmentVariable);
                if (!string.IsNullOrEmpty(core))
                {
                    Args.AddRange(CommandLineToArgs(core));
                }
            }

            Logger.Log($"Command line: {Environment.CommandLine}");
            if (!string.IsNullOrEmpty(quaretix))
            {
                Logger.Log($"Quaretix.Installer: {quaretix}");
            }

            if (!string.IsNullOrEmpty(environmentVariable?.Trim()))
            {
                Logger.Log($"{environmentVariable}: {core}");
            }
        }


        /// <summary>
        /// Splits a string with the Windows shell's command-line rules. argv points to one block
        /// holding the pointer array and the strings, read one pointer every IntPtr.Size bytes and
        /// then freed. A null result gives an empty array.
        /// </summary>
        protected static string[] CommandLineToArgs(string commandLine)
        {
            IntPtr argv = CommandLineToArgvW(commandLine, out int argc);
            if (argv == IntPtr.Zero)
            {
                return new string[0];
            }

            try
            {
                var args = new string[argc];
                for (var i = 0; i < args.Length; i++)
                {
                    IntPtr p = System.Runtime.InteropServices.Marshal.ReadIntPtr(argv, i * IntPtr.Size);
                    args[i] = System.Runtime.InteropServices.Marshal.PtrToStringUni(p);
                }

                return args;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(argv);
            }
        }

        /// <summary>
        /// Reads the token after "--name", case-insensitively. A missing flag, a flag with no
        /// following token, or an unparsable value all give null.
        /// </summary>
        protected static Guid? GetGuid(string parameter)
        {
            int idx = Args.FindIndex(a => a.Equals($"--{parameter}", StringComparison.InvariantCultureIgnoreCase));
            if (idx == -1 || Args.Count <= idx + 1)
            {
                return null;
            }

            if ((Args[idx + 1] == null) || !GuidEx.TryParse(Args[idx + 1], out Guid guid))
            {
                return null;
            }

            return guid;
        }

        /// <summary>
        /// When the flag is the last argument, Args[idx + 1] throws, and the catch returns null, as
        /// it does for an unknown culture code.
        /// </summary>
        protected static Language GetLanguage(string parameter)
        {
            int idx = Args.FindIndex(a => a.Equals($"--{parameter}", StringComparison.InvariantCultureIgnoreCase));
            if (idx == -1 || Args.Count <= idx)
            {
                return null;
            }

            try
            {
                return Language.FromCultureInfoCode(Args[idx + 1]);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// bool.TryParse accepts only true or false, in any case, so "--overrideTls13 yes" or a
        /// missing value gives null.
        /// </summary>
        protected static bool? GetBool(string parameter)
        {
            int idx = Args.FindIndex(a => a.Equals($"--{parameter}", StringComparison.InvariantCultureIgnoreCase));
            if (idx == -1 || Args.Count <= idx + 1)
            {
                return null;
            }

            bool result;
            if (!bool.TryParse(Args[idx + 1], out result))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Values outside 0–255, e.g. "300", fail TryParse and give null.
        /// </summary>
        protected static byte? GetByte(string parameter)
        {
            int idx = Args.FindIndex(a => a.Equals($"--{parameter}", StringComparison.InvariantCultureIgnoreCase));
            if (idx == -1 || Args.Count <= idx + 1)
            {
                return null;
            }

            byte result;
            if (!byte.TryParse(Args[idx + 1], out result))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Returns the next token as it is, even when it is another option such as "--debug".
        /// </summary>
        protected static string GetString(string parameter)
        {
            int idx = Args.FindIndex(a => a.Equals($"--{parameter}", StringComparison.InvariantCultureIgnoreCase));
            if (idx == -1 || Args.Count <= idx + 1)
            {
                return null;
            }

            return Args[idx + 1];
        }

        /// <summary>
        /// Enum names are matched case-insensitively. When the flag is last, the index read throws
        /// and is caught, and an unknown name also gives null.
        /// </summary>
        protected static Enum GetEnum(Type type, string parameter)
        {
            int idx = Args.FindIndex(a => a.Equals($"--{parameter}", StringComparison.InvariantCultureIgnoreCase));
            if (idx == -1 || Args.Count <= idx)
            {
                return null;
            }

            try
            {
                return (Enum)Enum.Parse(type, Args[idx + 1], true);
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// The value splits on commas, e.g. "a,b" gives two values. An unknown name makes
        /// Enum.Parse throw to the caller, since nothing here catches it.
        /// </summary>
        protected static List<T> GetEnums<T>(string parameter) where T : Enum
        {
            int idx = Args.FindIndex(a => a.Equals($"--{parameter}", StringComparison.InvariantCultureIgnoreCase));
            if (idx == -1 || Args.Count <= idx + 1)
            {
                return null;
            }

            return (Args[idx + 1]).Split(',').Select(e => (T)Enum.Parse(typeof(T), e, true)).ToList();
        }
    }


    internal class CredentialManager
    {
        public class UnsupportedCredentialType : Exception
        {
        }


        /// <summary>
        /// Reads a stored credential by target name. On success credentialPtr owns native memory,
        /// which must be released with CredFree.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode,
            SetLastError = true)]
        private static extern bool CredRead(
            string target, CredentialType type, int reserved, out IntPtr credentialPtr);

        [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode,
            SetLastError = true)]
        private static extern bool CredFree([System.Runtime.InteropServices.In] IntPtr credentialPtr);

        /// <summary>
        /// Sequential Unicode layout matching the native credential record, so PtrToStructure can
        /// copy it out of the CredRead buffer.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private struct Credential
        {
            public int Flags;
            public CredentialType Type;
            public IntPtr TargetName;
            public IntPtr Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public int CredentialBlobSize;
            public IntPtr CredentialBlob;
            public int Persist;
            public int AttributeCount;
            public IntPtr Attributes;
            public IntPtr TargetAlias;
            public IntPtr UserName;
        }

        private enum CredentialType : uint
        {
            Generic = 0x0001,
            DomainPassword = 0x0002,
            DomainCertificate = 0x0003,
            DomainVisiblePassword = 0x0004,
            Maximum = 0x0005
        }


        /// <summary>
        /// Returns null when no generic credential exists for the target or when marshaling fails.
        /// The native buffer is freed in the finally block on every path after a successful read.
        /// </summary>
        public static System.Net.NetworkCredential GetNetworkCredential(string target)
        {
            if (!CredRead(target, CredentialType.Generic, 0, out IntPtr credPtr))
            {
                return null;
            }

            try
            {
                var credential = (Credential)System.Runtime.InteropServices.Marshal.PtrToStructure(credPtr, typeof(Credential));

                // The blob size is in bytes and the password is read as UTF-16, so a 16-byte blob
                // gives an 8-character string.
                int size = credential.CredentialBlobSize;
                if (size > 2)
                {
                    size = size / 2;
                }

                return new System.Net.NetworkCredential()
                {
                    UserName = credential.UserName == IntPtr.Zero
                        ? null
                        : System.Runtime.InteropServices.Marshal.PtrToStringUni(credential.UserName),
                    Password = credential.CredentialBlob == IntPtr.Zero
                        ? null
                        : System.Runtime.InteropServices.Marshal.PtrToStringUni(credential.CredentialBlob, size)
                };
            }
            catch (Exception exc)
            {
                Logger.Log(exc);
                return null;
            }
            finally
            {
                if (credPtr != IntPtr.Zero)
                {
                    CredFree(credPtr);
                    credPtr = IntPtr.Zero;
                }
            }
        }
    }
}
