/*
 * Runs diagnostic experiments at most once per process, each one gated by a lazily evaluated and
 * cached enable check. IsEnabled asks an experiment's definition for its Enabler once and stores
 * the answer, EnabledExperiments filters the enum through it, and Run executes the definition's
 * Action, logging and swallowing any exception. Two diagnostic routines log facts about selected
 * system DLLs, loaded process modules and DNS resolution of a download host, both through the
 * framework resolver and through the external nslookup tool.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.Utils;
using File = System.IO.File;
using Logger = Quaretix.Installer.Utils.Logger;

#endregion

namespace Quaretix.Installer
{
    /// <summary>
    /// Zde se nachází kód, u kterého se provadějí pokusy a experimenty v živém prostředí
    /// (to bylo udělano z důvodu, že limitovaný/omezený pocet pocitačových testu nebyl dostatecný, aby zvalidoval daný experiment/požadavek/situaci)
    /// </summary>
    public static class Experiments
    {
        /// <summary>
        /// EnabledExperiments enumerates these values, so a new member is considered automatically
        /// once it has a definition.
        /// </summary>
        public enum Experiment
        {
            /// <summary> Logování loadovaných dll end exceution. </summary>
            LogLoadedDlls,
            /// <summary> Logování DNS konfigurace systému. </summary>
            CheckDnsResolution,
        }

        /// <summary>
        /// Records experiments whose action has been invoked, so that Run does nothing on repeat
        /// calls.
        /// </summary>
        private static readonly List<Experiment> RunnedExperiments = new List<Experiment>();
        /// <summary>
        /// Caches each experiment's enable decision after its first query, so later changes to a
        /// definition or to what its Enabler reads are not seen.
        /// </summary>
        private static readonly Dictionary<Experiment, bool> ExperimentsEnabled = new Dictionary<Experiment, bool>();
        private static readonly Dictionary<Experiment, ExperimentDefinition> ExperimentDefinitions = new Dictionary<Experiment, ExperimentDefinition>();

        public static bool IsEnabled(Experiment experiment)
        {
            // A cached answer returns at once, so each Enabler runs at most once.
            if (ExperimentsEnabled.ContainsKey(experiment))
                return ExperimentsEnabled[experiment];

            // An experiment without a definition or without an Enabler counts as disabled, and
            // that false is cached as well.
            bool val = ExperimentDefinitions.ContainsKey(experiment) && (ExperimentDefinitions[experiment].Enabler?.Invoke() ?? false);
            ExperimentsEnabled.Add(experiment, val);

            return val;
        }

        public static IEnumerable<Experiment> EnabledExperiments()
        {
            // The iterator is lazy: IsEnabled, and therefore any Enabler, runs only as the caller
            // enumerates.
            foreach (Experiment experiment in Enum.GetValues(typeof(Experiment)))
            {
                if (!IsEnabled(experiment))
                    continue;
                yield return experiment;
            }
        }

        public static void Run(Experiment experiment)
        {
            // A disabled experiment or one that has already run is skipped without logging.
            if (!IsEnabled(experiment) || RunnedExperiments.Contains(experiment))
                return;

            Logger.Log($"Running experiment {experiment}");
            using (new Logger.Indent())
            {
                // The indexer is safe here because IsEnabled returns true only when a definition
                // exists.
                Action action = ExperimentDefinitions[experiment].Action;

                // Returns before the experiment is recorded, so each later Run call logs this
                // message again.
                if (action == null)
                {
                    Logger.Log($"Experiment {experiment} has no action defined");
                    return;
                }

                try
                {
                    action();
                }
                catch (Exception e)
                {
                    e.Log();
                }

                // Reached even when the action threw, so a failing experiment is still counted as
                // run and is not retried.
                RunnedExperiments.Add(experiment);
            }
        }

        private class ExperimentDefinition
        {
            [CanBeNull] public Func<bool> Enabler { get; set; }
            [CanBeNull] public Action Action { get; set; }
        }


        private static void LogLoadedModules()
        {
            using (new Logger.Indent())
            {
                // These DLLs are checked in the Windows system directory by path, whether or not
                // the process has loaded them.
                string[] dlls = {"kernel32.dll", "user32.dll", "advapi32.dll", "shell32.dll", "ole32.dll", "version.dll", "ktmw32.dll"};
                ProcessModule[] modules = null;
                // If module enumeration fails, an empty array is used below, so the DLL checks
                // still run and the module listing prints only its header.
                try { modules = Process.GetCurrentProcess()?.Modules?.Cast<ProcessModule>().ToArray(); }
                catch (Exception e) { e.Log(); }

                if (modules == null)
                    modules = new ProcessModule[0];

                foreach (string dll in dlls)
                {
                    // Each DLL has its own try block, so a failure reading one file's size or
                    // version does not stop the rest.
                    try
                    {
                        string sysdir = System.Environment.SystemDirectory;
                        string path = Path.Combine(sysdir, dll);

                        bool exists = File.Exists(path);

                        // A missing DLL is logged at Error level, and its size and version lines
                        // are skipped.
                        Logger.Log($"{dll} exists: {exists}", level: exists ? Logger.Level.Info : Logger.Level.Error);
                        if (exists)
                        {
                            Logger.Log("Length: " + new FileInfo(path).Length, indentLevel: 1);
                            Logger.Log("Version " + FileVersionInfo.GetVersionInfo(path).FileVersion, indentLevel: 1);
                        }
                    }
                    catch (Exception e2)
                    {
                        e2.Log(true);
                    }
                }

                try
                {
                    Logger.Log("Loaded modules: ");

                    // Each line is the module path in lower case followed by its file version; a
                    // null part produces an empty piece rather than an exception.
                    foreach (string mod in modules.Select(pm => pm?.FileName?.ToLowerInvariant() + " - " + pm?.FileVersionInfo?.FileVersion))
                    {
                        Logger.Log(mod);
                    }
                }
                catch (Exception e)
                {
                    e.Log();
                }
            }
        }

        private static void CheckDnsResolution()
        {
            string host = "download1.vendor.example";
            try
            {
                // Aggregate throws on an empty sequence, which is why the join runs only when
                // addresses exist; otherwise the log line ends with nothing after the colon.
                IPHostEntry entry = Dns.GetHostEntry(host);
                string addresses = null;
                if (entry.AddressList.Any())
                    addresses = entry.AddressList.Select(address => address.ToString()).Aggregate((f, s) => f + ", " + s);

                Logger.Log("Dns.GetHostEntry(" + host + "): " + addresses);
            }
            catch (Exception e)
            {
                Logger.Log($"Dns.GetHostEntry({host}): {e}");
            }

            // The first lookup passes an explicit DNS server as nslookup's second argument, and
            // the second uses the system's default resolver, so the two results can be compared.
            NSLookUp(host+" 8.8.8.8");
            NSLookUp(host ?? "");
        }

        internal static void NSLookUp(string arguments)
        {
            try
            {
                string addresses = null;
                // Runs nslookup without a window and with its output redirected, so it can be read
                // here.
                Process p = Process.Start(new ProcessStartInfo("nslookup", arguments)
                {
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                });

                // Standard output is read only after the process exits, and the process is
                // disposed before its text is parsed.
                p?.WaitForExit();
                string output = p?.StandardOutput?.ReadToEnd();
                p?.Dispose();
                // Only the case-insensitive "Addresses:" label is looked for; without it,
                // addresses stays null and the log shows nothing after the colon.
                int idx = output?.IndexOf("Addresses:", StringComparison.InvariantCultureIgnoreCase) ?? -1;
                if (idx >= 0)
                {
                    // The character class is case-sensitive, so the replace keeps only lowercase
                    // hex letters, digits, dots, colons and newlines. Spaces, tabs, carriage
                    // returns and uppercase letters are all removed.
                    Regex rx = new Regex("[^a-f.:0-9\n]");
                    // Skips the 10 characters of "Addresses:". After trimming, each remaining
                    // newline separates two addresses and becomes ", ", giving one comma-separated
                    // line.
                    output = output.Substring(idx + 10);
                    output = rx.Replace(output, "").Trim();
                    output = output.Replace("\n", ", ");
                    addresses = output;
                }

                Logger.Log("nslookup " + arguments + ": " + addresses);
            }
            catch (Exception e)
            {
                Logger.Log($"nslookup {arguments}: {e}");
            }
        }
    }
}
