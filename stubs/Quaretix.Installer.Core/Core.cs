// Replacement for the installer core (Quaretix.Installer.Core.dll) that Utils/Utils.cs loads from
// beside the exe and drives through ICore. It installs the payload shipped beside it (Product/) on
// this machine:
// - settings: the words of the command line and of the environment variable
//   Quaretix.Installer.Core.Configuration: --target <folder> (else --app <folder>, else Quaretix
//   under the user's local application data), --metered true, --beta true, --guid <guid>,
//   --uninstaller;
// - the product: Quaretix.cmd, started by Run through the shell; its settings file is settings.ini
//   and its catalog folder is Catalog, both in the installation folder (the script says so);
//   product.pid there names the process Run started, which counts as the running product;
// - the version it installs is this assembly's version; install.json in the installation folder
//   is the installation info; the uninstaller is the installer exe with its dlls and this core,
//   copied into the installation folder and started with --uninstaller, and registered in the
//   user's list of installed apps (HKCU\Software\Microsoft\Windows\CurrentVersion\Uninstall);
// - Quaretix.Installer.Ver.json under %ProgramData%\Quaretix names the installed core (CorePath),
//   so that a copy of the exe with no core beside it takes that one;
// - its own log is Quaretix.Installer.Core.log under %ProgramData%\Quaretix.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.Shared.V1.EventHandlers;

namespace Quaretix.Installer.Core
{
    /// <summary>
    /// The installer core: install, uninstall and the product's state, on this machine.
    /// </summary>
    public class Core : ICore
    {
        // The program's codes (src/Errors.cs) that this core returns.
        private static readonly Error OK = new Error(0, "OK", false);
        private static readonly Error NewCoreAvailable = new Error(2, "NewCoreAvailable", false);
        private static readonly Error FatalError = new Error(4, "FatalError", true);
        private static readonly Error AnotherInstallerRunning = new Error(6, "AnotherInstallerRunning", true);
        private static readonly Error InstallationNotFound = new Error(18, "InstallationNotFound", true);
        private static readonly Error CanceledByUser = new Error(20, "CanceledByUser", false);
        private static readonly Error ServerError = new Error(21, "ServerError", false);
        private static readonly Error DownloadingFileFailed = new Error(1000, "DownloadingFileFailed", false);
        private static readonly Error FilesInUse = new Error(1002, "FilesInUse", false);
        private static readonly Error LowFreeSpace = new Error(1003, "LowFreeSpace", false);
        private static readonly Error UnpackingFileFailed = new Error(1008, "UnpackingFileFailed", false);
        private static readonly Error CannotRegisterUninstaller = new Error(1012, "CannotRegisterUninstaller", false);
        private static readonly Error CannotWriteInstallInfo = new Error(1016, "CannotWriteInstallInfo", false);

        private static readonly Language[] Languages =
            { Language.CS, Language.DE, Language.EN, Language.ES, Language.JA, Language.RU, Language.SK, Language.ZH };

        private const string ProductFile = "Quaretix.cmd";
        private const string SettingsFile = "settings.ini";
        private const string CatalogFolder = "Catalog";
        private const string InfoFile = "install.json";
        private const string PidFile = "product.pid";
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\Quaretix";

        private static readonly string CommonPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Quaretix");

        private static readonly string VerFile = Path.Combine(CommonPath, "Quaretix.Installer.Ver.json");

        private static readonly object LogLock = new object();

        // CodeBase: where the file is, also when the host shadow-copies it.
        private readonly string _coreFile = new Uri(typeof(Core).Assembly.CodeBase).LocalPath;
        private readonly Version _version = typeof(Core).Assembly.GetName().Version;
        private readonly List<string> _words;
        private readonly string _target;
        private readonly bool _metered;
        private readonly bool _beta;
        private readonly Guid _guid;
        private readonly AutoResetEvent _stopped = new AutoResetEvent(false);
        private readonly AutoResetEvent _terminated = new AutoResetEvent(false);
        private Mutex _mutex;
        private string _newCorePath;
        private Thread _worker;
        private volatile bool _unloading;
        private ExistingVersion _existing;
        private Language _language;
        private bool _deleteRegistry, _deleteCatalog, _importSettings, _setAsDefault, _uninstallOld;

        public Core(Mode mode)
        {
            _words = Environment.GetCommandLineArgs().Skip(1)
                .Concat(Regex.Matches(Environment.GetEnvironmentVariable("Quaretix.Installer.Core.Configuration") ?? "", "\"([^\"]*)\"|(\\S+)")
                    .Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value))
                .ToList();
            _target = Path.GetFullPath(Word("target") ?? Word("app")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quaretix"));
            _metered = bool.TryParse(Word("metered"), out bool metered) && metered;
            _beta = bool.TryParse(Word("beta"), out bool beta) && beta;
            _guid = Guid.TryParse(Word("guid"), out Guid guid) ? guid : Guid.NewGuid();
            Log($"Core {_version} ({mode}): target {_target}, words: {string.Join(" ", _words)}");
            InitResult = Init();
            Log($"Init: {InitResult}");
        }

        public Error InitResult { get; }

        public event NotificationEventHandler NotificationCloseProductEvent;
        public event NotificationEventHandler NotificationTerminateProductEvent;
        public event NotificationEventHandler NotificationHideEvent;
#pragma warning disable CS0067 // Not raised: this core has no second instance that shows the window, and asks for no shutdown.
        public event EventHandler ShowWindowEvent;
        public event EventHandler ShutdownEvent;
#pragma warning restore CS0067
        public event ConfirmEventHandler ConfirmMeteredConnectionEvent;
        public event EventHandler<ProgressChangedEventArgs> DownloadProgressChangedEvent;
        public event EventHandler<ProgressChangedEventArgs> InstallProgressChangedEvent;
        public event EventHandler<OperationEventArgs> OnInstallCompletedEvent;
        public event EventHandler<OperationEventArgs> OnUninstallCompletedEvent;

        private string PayloadFolder => Path.Combine(Path.GetDirectoryName(_coreFile), "Product");

        // The copy of this core that an install leaves in the installation folder; Ver.json names it.
        private string InstalledCoreFile => Path.Combine(_target, Path.GetFileName(_coreFile));

        private Error Init()
        {
            // The named mutex exists while a core holds a handle to it, so no thread owns it.
            _mutex = new Mutex(false, @"Global\Quaretix.Installer.Core", out bool createdNew);
            if (!createdNew)
            {
                _mutex.Dispose();
                _mutex = null;
                return AnotherInstallerRunning;
            }

            try
            {
                string corePath = ReadCorePath();
                if (!string.IsNullOrEmpty(corePath) && File.Exists(corePath) && !SamePath(corePath, _coreFile)
                    && AssemblyName.GetAssemblyName(corePath).Version > _version)
                {
                    _newCorePath = corePath;
                    return NewCoreAvailable;
                }
            }
            catch (Exception e)
            {
                Log(e);
            }

            if (_words.Contains("--uninstaller", StringComparer.OrdinalIgnoreCase) && ReadInfo(_target) == null)
            {
                return InstallationNotFound;
            }

            return OK;
        }

        public string GetNewCorePath() => _newCorePath;

        public void Unload()
        {
            _unloading = true;
            _worker?.Join(10000);
            _mutex?.Dispose();
            _mutex = null;
            Log("Unloaded");
        }

        public void Log(string message)
        {
            lock (LogLock)
            {
                try
                {
                    Directory.CreateDirectory(CommonPath);
                    File.AppendAllText(Path.Combine(CommonPath, "Quaretix.Installer.Core.log"),
                        $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{Thread.CurrentThread.ManagedThreadId}] {message}{Environment.NewLine}");
                }
                catch
                {
                    // The log never breaks the caller.
                }
            }
        }

        public void Log(Exception exception) => Log(exception.ToString());

        public void Analytics(string screen, bool last, AnalyticsDimensions dimensions) =>
            Log($"Analytics: {screen}{(last ? " (last)" : "")}{(dimensions?.Error != null ? ", error " + dimensions.Error : "")}");

        public void SetBreadcrumb(string breadcrumb) => Log($"Breadcrumb: {breadcrumb}");

        public ExistingVersion CheckExistingVersion(bool refresh = false)
        {
            if (_existing == null || refresh)
            {
                Version installed = ReadInfo(_target)?.GetVersion();
                _existing = installed == null ? ExistingVersion.NotInstalled
                    : installed.Major < _version.Major ? ExistingVersion.OldInstalled
                    : installed.Major == _version.Major && installed < _version ? ExistingVersion.UpdateAvailable
                    : ExistingVersion.Installed;
            }

            return _existing;
        }

        public Guid GetCurrentGuid() => _guid;

        public string GetDisplayName() => "Quaretix";

        public SlidesDefinition GetSlides()
        {
            string slides = Path.Combine(PayloadFolder, "slides");
            return new SlidesDefinition
            {
                Slides = (Directory.Exists(slides) ? Directory.GetFiles(slides, "*.png").OrderBy(f => f) : Enumerable.Empty<string>())
                    .Select(f => new Slide { Path = f }).ToList()
            };
        }

        public Language GetLanguage()
        {
            return _language ?? ReadInfo(_target)?.GetLanguage() ?? Language.FromCultureInfo(CultureInfo.CurrentUICulture) ?? Language.EN;
        }

        public void SetLanguage(Language language) => _language = language;
        public IEnumerable<Language> GetAvailableLanguages() => Languages;
        public bool GetBetaConsentRequired() => _beta;
        public bool GetDeleteRegistry() => _deleteRegistry;
        public void SetDeleteRegistry(bool value) => _deleteRegistry = value;
        public bool GetDeleteCatalog() => _deleteCatalog;
        public void SetDeleteCatalog(bool value) => _deleteCatalog = value;
        public bool GetImportSettings() => _importSettings;
        public void SetImportSettings(bool value) => _importSettings = value;
        public bool GetSetAsDefault() => _setAsDefault;
        public void SetSetAsDefault(bool value) => _setAsDefault = value;
        public bool GetUninstallOld() => _uninstallOld;
        public void SetUninstallOld(bool value) => _uninstallOld = value;

        /// <summary>
        /// An older major version in another user's profile, at the same place as the default
        /// installation folder.
        /// </summary>
        public bool GetOtherUsersHaveOldProduct()
        {
            try
            {
                string profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string local = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quaretix")
                    .Substring(profile.Length).TrimStart(Path.DirectorySeparatorChar);
                return Directory.GetDirectories(Path.GetDirectoryName(profile))
                    .Where(d => !SamePath(d, profile))
                    .Any(d => ReadInfo(Path.Combine(d, local))?.GetVersion()?.Major < _version.Major);
            }
            catch (Exception e)
            {
                Log(e);
                return false;
            }
        }

        public void BeginInstall() => StartWorker(() => OnInstallCompletedEvent?.Invoke(this, new OperationEventArgs(Guarded("Install", Install))));

        public void BeginUninstall() => StartWorker(() => OnUninstallCompletedEvent?.Invoke(this, new OperationEventArgs(Guarded("Uninstall", Uninstall))));

        public void Run()
        {
            Log("Run");
            Process product = Process.Start(new ProcessStartInfo(Path.Combine(_target, ProductFile)) { UseShellExecute = true, WorkingDirectory = _target });
            if (product != null)
            {
                File.WriteAllText(Path.Combine(_target, PidFile), $"{product.Id} {product.StartTime.ToUniversalTime().Ticks}");
            }
        }

        public void Stop()
        {
            Log("Stop");
            FindProduct()?.CloseMainWindow();
            _stopped.Set();
        }

        public void Terminate()
        {
            Log("Terminate");
            FindProduct()?.Kill();
            _terminated.Set();
        }

        public void ShowInstallUrl() => Open("installed");
        public void ShowUninstallUrl() => Open("uninstalled");
        public void ShowBetaConsentUrl() => Open("beta");

        public void RestartAfterReboot(string arguments = null)
        {
            string exe = Assembly.GetEntryAssembly()?.Location ?? Environment.GetCommandLineArgs()[0];
            string words = arguments ?? string.Join(" ", Environment.GetCommandLineArgs().Skip(1).Select(a => a.Contains(" ") ? $"\"{a}\"" : a));
            string command = $"\"{exe}\" {words} --onreboot";
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\RunOnce"))
            {
                key.SetValue("Quaretix.Installer", command);
            }

            Log($"RunOnce: {command}");
        }

        public Error SendEmailToSupport(Error error, bool fatal, string description, string email)
        {
            try
            {
                string folder = Path.Combine(CommonPath, "Support");
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, $"{DateTime.Now:yyyyMMdd-HHmmss}-{Guid.NewGuid():N}.json");
                File.WriteAllText(file, JsonConvert.SerializeObject(new
                {
                    InstallerGuid = _guid,
                    Language = GetLanguage().CultureInfo.TwoLetterISOLanguageName,
                    ErrorNumber = error?.Id,
                    ErrorName = error?.Name,
                    Fatal = fatal,
                    ErrorDescription = description,
                    Email = email
                }, Formatting.Indented));
                Log($"Support request: {file}");
                return OK;
            }
            catch (Exception e)
            {
                Log(e);
                return ServerError;
            }
        }

        private string Word(string name)
        {
            int i = _words.FindIndex(w => string.Equals(w, "--" + name, StringComparison.OrdinalIgnoreCase));
            return i >= 0 && i + 1 < _words.Count ? _words[i + 1] : null;
        }

        private void StartWorker(Action work)
        {
            _worker = new Thread(() => work()) { IsBackground = true, Name = "Quaretix.Installer.Core" };
            _worker.Start();
        }

        private Error Guarded(string name, Func<Error> operation)
        {
            Log($"{name}: {_target}");
            Error result;
            try
            {
                result = operation();
            }
            catch (Exception e)
            {
                Log(e);
                result = FatalError;
            }

            _existing = null;
            Log($"{name}: {result}");
            return result;
        }

        private Error Install()
        {
            if (_metered && ConfirmMeteredConnectionEvent?.Invoke(this, EventArgs.Empty) != true)
            {
                return CanceledByUser;
            }

            Error closed = CloseProduct();
            if (closed != null)
            {
                return closed;
            }

            if (_uninstallOld && ReadInfo(_target) != null)
            {
                Log("Removing the old version");
                Remove(!_importSettings, false, false);
            }

            string[] files = Directory.Exists(PayloadFolder) ? Directory.GetFiles(PayloadFolder, "*", SearchOption.AllDirectories) : new string[0];
            if (files.Length == 0)
            {
                return DownloadingFileFailed;
            }

            long total = files.Sum(f => new FileInfo(f).Length);
            if (new DriveInfo(Path.GetPathRoot(_target)).AvailableFreeSpace < total)
            {
                return LowFreeSpace;
            }

            string temp = Path.Combine(Path.GetTempPath(), "Quaretix.Download." + Guid.NewGuid().ToString("N"));
            try
            {
                return Step(DownloadingFileFailed, () => Download(files, temp, total))
                       ?? (_unloading ? CanceledByUser : null)
                       ?? Step(UnpackingFileFailed, () => Unpack(temp))
                       ?? Step(CannotRegisterUninstaller, RegisterUninstaller)
                       ?? Step(CannotWriteInstallInfo, WriteInfo)
                       ?? OK;
            }
            finally
            {
                try
                {
                    Directory.Delete(temp, true);
                }
                catch (Exception e)
                {
                    Log(e);
                }
            }
        }

        private Error Uninstall()
        {
            InstallProgressChangedEvent?.Invoke(this, new ProgressChangedEventArgs(true, 0));
            return Step(FilesInUse, () => Remove(_deleteRegistry, _deleteCatalog, true))
                   ?? Step(FilesInUse, Unregister)
                   ?? OK;
        }

        /// <summary>
        /// Deletes the uninstaller's entry, and Ver.json when it names the core that was removed.
        /// </summary>
        private void Unregister()
        {
            Registry.CurrentUser.DeleteSubKeyTree(UninstallKey, false);
            string corePath = ReadCorePath();
            if (!string.IsNullOrEmpty(corePath) && SamePath(corePath, InstalledCoreFile))
            {
                File.Delete(VerFile);
            }
        }

        private static string ReadCorePath() =>
            File.Exists(VerFile) ? (string)JObject.Parse(File.ReadAllText(VerFile))["CorePath"] : null;

        /// <summary>
        /// Null when the action went through, else the failure, logged.
        /// </summary>
        private Error Step(Error failure, Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception e)
            {
                Log(e);
                return failure;
            }
        }

        /// <summary>
        /// Asks the front end to close the running product, then to terminate it; null when it no
        /// longer runs.
        /// </summary>
        private Error CloseProduct()
        {
            Process product = FindProduct();
            if (product == null)
            {
                return null;
            }

            _stopped.Reset();
            Guid shown = NotificationCloseProductEvent?.Invoke(this, new NotificationEventArgs(Guid.Empty)) ?? Guid.Empty;
            if (!WaitFor(_stopped, product))
            {
                return CanceledByUser;
            }

            if (!product.WaitForExit(5000))
            {
                _terminated.Reset();
                shown = NotificationTerminateProductEvent?.Invoke(this, new NotificationEventArgs(shown)) ?? shown;
                if (!WaitFor(_terminated, product))
                {
                    return CanceledByUser;
                }

                product.WaitForExit(5000);
            }

            NotificationHideEvent?.Invoke(this, new NotificationEventArgs(shown));
            return product.HasExited ? null : FilesInUse;
        }

        /// <summary>
        /// False when the core unloads first.
        /// </summary>
        private bool WaitFor(WaitHandle handle, Process product)
        {
            while (!handle.WaitOne(200) && !product.HasExited)
            {
                if (_unloading)
                {
                    return false;
                }
            }

            return true;
        }

        private Process FindProduct()
        {
            try
            {
                string[] pid = File.ReadAllText(Path.Combine(_target, PidFile)).Split(' ');
                Process process = Process.GetProcessById(int.Parse(pid[0]));
                return !process.HasExited && process.StartTime.ToUniversalTime().Ticks.ToString() == pid[1] ? process : null;
            }
            catch
            {
                // No pid file, or that process is gone.
                return null;
            }
        }

        private void Download(string[] files, string temp, long total)
        {
            // The front end shows whole megabytes; a small payload reads as 1 MB.
            const long megabyte = 1024 * 1024;
            long megabytes = (total + megabyte - 1) / megabyte;
            long done = 0;
            var buffer = new byte[4096];
            foreach (string file in files)
            {
                string destination = Path.Combine(temp, file.Substring(PayloadFolder.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                using (FileStream from = File.OpenRead(file))
                using (FileStream to = File.Create(destination))
                {
                    for (int read; !_unloading && (read = from.Read(buffer, 0, buffer.Length)) > 0;)
                    {
                        to.Write(buffer, 0, read);
                        done += read;
                        DownloadProgressChangedEvent?.Invoke(this, new ProgressChangedEventArgs(false, done * 100.0 / total, done * megabytes / total, megabytes));
                    }
                }
            }
        }

        /// <summary>
        /// Copies the downloaded payload into the installation folder; an existing settings file
        /// is the user's and stays.
        /// </summary>
        private void Unpack(string temp)
        {
            InstallProgressChangedEvent?.Invoke(this, new ProgressChangedEventArgs(true, 0));
            string[] files = Directory.GetFiles(temp, "*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                string destination = Path.Combine(_target, files[i].Substring(temp.Length + 1));
                if (!SamePath(destination, Path.Combine(_target, SettingsFile)) || !File.Exists(destination))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(files[i], destination, true);
                }

                InstallProgressChangedEvent?.Invoke(this, new ProgressChangedEventArgs(false, (i + 1) * 100.0 / files.Length));
            }
        }

        /// <summary>
        /// The running installer exe with the dlls beside it, and this core, registered where
        /// Windows' list of installed apps reads it.
        /// </summary>
        private void RegisterUninstaller()
        {
            string exe = Assembly.GetEntryAssembly()?.Location;
            IEnumerable<string> files = string.IsNullOrEmpty(exe)
                ? new string[0]
                : Directory.GetFiles(Path.GetDirectoryName(exe), "*.dll").Concat(new[] { exe, exe + ".config" });
            files = files.Concat(new[] { _coreFile });

            foreach (string file in files.Where(File.Exists).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                string destination = Path.Combine(_target, Path.GetFileName(file));
                if (!SamePath(file, destination))
                {
                    File.Copy(file, destination, true);
                }
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(UninstallKey))
            {
                key.SetValue("DisplayName", GetDisplayName());
                key.SetValue("DisplayVersion", _version.ToString());
                key.SetValue("InstallLocation", _target);
                key.SetValue("UninstallString", $"\"{Path.Combine(_target, "Quaretix.Installer.exe")}\" --uninstaller");
            }
        }

        private void WriteInfo()
        {
            Directory.CreateDirectory(CommonPath);
            File.WriteAllText(VerFile, JsonConvert.SerializeObject(new { CorePath = InstalledCoreFile }));
            File.WriteAllText(Path.Combine(_target, InfoFile), JsonConvert.SerializeObject(new InstallInfo
            {
                Version = _version.ToString(),
                Language = GetLanguage().CultureInfo.Name,
                Guid = _guid,
                ImportSettings = _importSettings,
                SetAsDefault = _setAsDefault,
                UninstallOld = _uninstallOld,
                Beta = _beta,
                Installed = DateTime.Now
            }, Formatting.Indented));
        }

        /// <summary>
        /// Deletes the installation with its info, keeping the settings file and the catalog folder
        /// unless told otherwise, and then the folders left empty.
        /// </summary>
        private void Remove(bool deleteSettings, bool deleteCatalog, bool progress)
        {
            if (!Directory.Exists(_target))
            {
                return;
            }

            string settings = Path.Combine(_target, SettingsFile);
            string catalog = Path.Combine(_target, CatalogFolder);
            List<string> files = Directory.GetFiles(_target, "*", SearchOption.AllDirectories)
                .Where(f => (deleteSettings || !SamePath(f, settings))
                            && (deleteCatalog || !f.StartsWith(catalog + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
                .ToList();
            for (int i = 0; i < files.Count; i++)
            {
                File.SetAttributes(files[i], FileAttributes.Normal);
                File.Delete(files[i]);
                if (progress)
                {
                    InstallProgressChangedEvent?.Invoke(this, new ProgressChangedEventArgs(false, (i + 1) * 100.0 / files.Count));
                }
            }

            foreach (string folder in Directory.GetDirectories(_target, "*", SearchOption.AllDirectories)
                         .OrderByDescending(d => d.Length).Concat(new[] { _target })
                         .Where(d => deleteCatalog || !SamePath(d, catalog)))
            {
                if (!Directory.EnumerateFileSystemEntries(folder).Any())
                {
                    Directory.Delete(folder);
                }
            }
        }

        private void Open(string page)
        {
            string url = $"https://www.vendor.example/{GetLanguage().CultureInfo.TwoLetterISOLanguageName}/quaretix/{page}";
            Log($"Opening {url}");
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        private InstallInfo ReadInfo(string folder)
        {
            try
            {
                string file = Path.Combine(folder, InfoFile);
                return File.Exists(file) ? JsonConvert.DeserializeObject<InstallInfo>(File.ReadAllText(file)) : null;
            }
            catch (Exception e)
            {
                Log(e);
                return null;
            }
        }

        private static bool SamePath(string a, string b) =>
            string.Equals(Path.GetFullPath(a).TrimEnd(Path.DirectorySeparatorChar), Path.GetFullPath(b).TrimEnd(Path.DirectorySeparatorChar),
                StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// install.json: what was installed, and the settings it was installed with.
        /// </summary>
        private class InstallInfo
        {
            public string Version { get; set; }
            public string Language { get; set; }
            public Guid Guid { get; set; }
            public bool ImportSettings { get; set; }
            public bool SetAsDefault { get; set; }
            public bool UninstallOld { get; set; }
            public bool Beta { get; set; }
            public DateTime Installed { get; set; }

            public Version GetVersion() => System.Version.TryParse(Version, out Version version) ? version : null;

            public Language GetLanguage()
            {
                try
                {
                    return Shared.V1.Language.FromCultureInfoCode(Language);
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
