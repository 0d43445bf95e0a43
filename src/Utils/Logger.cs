/*
 * Writes one shared text log that all processes using the same named mutex append to, and passes
 * errors on to ErrorReporting. Each Log call builds a LogEntry or ExceptionEntry. LogInternal
 * formats that entry and appends it to LogPath while Lock holds the system-wide LogMutex. The tab
 * count is the per-thread level in IndentLevels, raised by Indent objects, plus the entry's own
 * indentLevel argument. A process's first write may gzip an oversized log and prune old archives.
 * Breadcrumbs are a separate in-memory list that GetBreadcrumbs reads back.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using JetBrains.Annotations;
using Quaretix.Installer.Shared.V1;

#endregion

namespace Quaretix.Installer.Utils
{
    internal static class Logger
    {
        #region Nested type: Indent

        /// <summary>
        /// Meant for a using block. The constructor adds tabs to the creating thread's level, and
        /// Dispose takes the same amount off that thread's entry, even when called from another
        /// thread. Nesting adds up: Indent(2) inside Indent(1) gives 3 tabs. An entry is removed
        /// when it falls back to 0.
        /// </summary>
        public class Indent : IDisposable
        {
            private readonly int _threadId;
            private readonly uint _tabs;

            public Indent(uint tabs = 1)
            {
                lock (IndentLevels)
                {
                    _threadId = Thread.CurrentThread.ManagedThreadId;
                    if (!Logger.IndentLevels.ContainsKey(_threadId)) Logger.IndentLevels.Add(_threadId, 0);
                    _tabs = tabs;
                    Logger.IndentLevels[_threadId] += _tabs;
                }
            }

            public void Dispose()
            {
                lock (IndentLevels)
                {
                    Logger.IndentLevels[_threadId] -= _tabs;
                    if (Logger.IndentLevels[_threadId] == 0) Logger.IndentLevels.Remove(_threadId);
                }
            }
        }

        #endregion

        #region Nested type: LogEntry

        /// <summary>
        /// One unformatted log line. Timestamp is taken in UTC when the entry is built, so it shows
        /// creation time, not the moment the mutex was acquired.
        /// </summary>
        private class LogEntry
        {
            private string _source;

            public virtual string Message { get; set; }

            public string Source
            {
                get { return _source; }
                // Pads the source to four characters so the bracketed column lines up, e.g. "UI"
                // becomes "UI  ". Longer names stay whole, and a null source throws here.
                set { _source = value.PadRight(4); }
            }

            public Level Level { get; set; }

            public uint EntryIndentLevel { get; set; }

            [NotNull]
            public string ToString(bool debugOutput)
            {
                var message = "";

                if (!debugOutput)
                {
                    message += string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}\\{2}] [{3:D6}] ",
                                             Timestamp, Environment.UserDomainName, Environment.UserName,
                                             Process.GetCurrentProcess().Id);
                }
                else
                {
                    message += string.Format("{0:HH:mm:ss.fff}", Timestamp);
                }
                message += string.Format("[{0:D3}] [{1}] [{2}]:\t", Thread.CurrentThread.ManagedThreadId,
                                            Level.ToString(), Source);

                // For example, level 2 from Indent blocks plus indentLevel 1 gives three tabs
                // after the header.
                for (uint tab = 0; tab < GetIndentLevel() + EntryIndentLevel; tab++) message += "\t";
                message += Message;


                return message;
            }

            public override string ToString()
            {
                return ToString(false);
            }

            private DateTime Timestamp { get; } = DateTime.UtcNow;
        }

        #endregion

        #region Nested type: ExceptionEntry

        /// <summary>
        /// The message is rebuilt from Exception.ToString() on every read, so it includes the stack
        /// trace, and any Message set through the base class is ignored. A null Exception gives a
        /// null message.
        /// </summary>
        private class ExceptionEntry : LogEntry
        {
            public Exception Exception { get; set; }

            [CanBeNull]
            public override string Message => Exception?.ToString();
        }

        #endregion

        #region Nested type: Level

        public enum Level
        {
            Info = 0,
            Warning = 10,
            Error = 20
        }

        #endregion

        #region Constants

        /// <summary>
        /// These are compared with the counter that ErrorReporting.CheckCacheCounter returns. An
        /// exception is written while the counter is at most LogCacheLimit. Reporting stops once
        /// the counter reaches ReportCacheLimit for messages, or exceeds it for exceptions.
        /// </summary>
        private static readonly int LogCacheLimit;
        private static readonly int ReportCacheLimit;

        private static readonly Dictionary<int, uint> IndentLevels;
        private const string DefaultSource = "GUII";
        /// <summary>
        /// The Global\ prefix makes the mutex visible in every session, so installers running at
        /// the same time take turns writing the one file.
        /// </summary>
        private static readonly Mutex LogMutex;
        private const string LOG_MUTEX_NAME = AVastLikeGlobalIdentifier + "Quaretix.Installer.Log";
        private const string AVastLikeGlobalIdentifier = @"Global\";

        private static readonly string LogPath;
        private const string LOG_FILE_NAME = "Quaretix.Installer.Log.txt";

        private const string COMPRESSED_LOG_FILE_NAME = "Quaretix.Installer.Log.{0}.gz";

        private const long MAX_LOG_FILE_SIZE = 2 * 1024 * 1024; //2 MB
        private const uint MAX_LOG_FILE_BACKUPS = 5;

        #endregion

        /// <summary>
        /// Per-process flags, so rotation and pruning happen only on the first pass that gets
        /// through them. They are read and written only inside Lock.
        /// </summary>
        private static bool OldLogsDeleted;
        private static bool SizeAlreadyChecked;

        static Logger()
        {
            LogCacheLimit = 20;
            ReportCacheLimit = 10;
            IndentLevels = new Dictionary<int, uint>();
            LogMutex = MutexEx.CreateSystemWideNamedMutex(LOG_MUTEX_NAME, false);
            LogPath = Path.Combine(Constants.CommonQuaretixAppDataPath, LOG_FILE_NAME);
            Breadcrumbs = new List<string>();
        }

        private static uint GetIndentLevel()
        {
            lock (IndentLevels)
            {
                var id = Thread.CurrentThread.ManagedThreadId;
                if (IndentLevels.ContainsKey(id)) return IndentLevels[id];
            }
            return 0;
        }

        public static void Log([NotNull] string message, string source = DefaultSource,
                                    Level level = Level.Info, bool doNotReportError = false, bool reportOnly = false,
                                    [CanBeNull] Dictionary<string, byte[]> files = null, uint indentLevel = 0)
        {
            var cacheCount = ErrorReporting.CheckCacheCounter(message);
            if (!reportOnly)
                LogInternal(new LogEntry {Message = message, Source = source, Level = level, EntryIndentLevel = indentLevel});
            // A report goes out for an Error that is not suppressed, or whenever reportOnly is
            // set. For example, a Warning with reportOnly false is only written to the file.
            if (((level == Level.Error && !doNotReportError) || reportOnly) && cacheCount < ReportCacheLimit)
                ErrorReporting.ReportError(message, source, files);
        }

        public static void Log([NotNull] Exception exception, string source = DefaultSource, bool doNotReportError = false,
                                    bool reportOnly = false, [CanBeNull] Dictionary<string, byte[]> files = null, uint indentLevel = 0)
        {
            var cacheCount = ErrorReporting.CheckCacheCounter(exception);
            // Exception entries are always Level.Error. With a counter of 15, the exception is
            // still written (15 is at most 20) but not reported (15 is above 10).
            if (!reportOnly)
                if (cacheCount <= LogCacheLimit)
                    LogInternal(new ExceptionEntry
                        {Exception = exception, Source = source, Level = Level.Error, EntryIndentLevel = indentLevel});

            if (!doNotReportError || reportOnly)
                if (cacheCount <= ReportCacheLimit)
                    ErrorReporting.ReportException(exception, source, files);
        }

        public static void SetBreadcrumb(string category)
        {
            lock (Breadcrumbs) Breadcrumbs.Add(category);
        }

        [NotNull]
        public static string GetCurrentLog()
        {
            // A missing file returns empty without taking the mutex. Otherwise the read runs under
            // LogMutex, so it does not overlap a write done through Lock.
            if (!File.Exists(LogPath)) return string.Empty;
            var CurrentLog = "";
            try
            {
                Lock(() => { CurrentLog = File.ReadAllText(LogPath); });
            }
            catch (Exception ex)
            {
                CurrentLog = ex.ToString();
            }
            return CurrentLog ?? "";
        }

        [NotNull]
        public static string GetBreadcrumbs()
        {
            var BreadcrumbsBuilder = new StringBuilder();
            lock (Breadcrumbs) Breadcrumbs.ForEach((b) => BreadcrumbsBuilder.AppendLine(b));
            return BreadcrumbsBuilder.ToString();
        }


        /// <summary>
        /// Runs action while holding LogMutex. An exception from WaitOne or from action is dropped,
        /// and release is still attempted. If the mutex is not held, that release fails and is
        /// dropped too, so logging errors do not reach the caller.
        /// </summary>
        private static void Lock(Action action)
        {
            try
            {
                LogMutex.WaitOne();
                action();
            }
            catch
            {
            }
            finally
            {
                try
                {
                    LogMutex.ReleaseMutex();
                }
                catch
                {
                }
            }
        }

        private static void LogInternal(LogEntry entry)
        {
            Lock(() =>
            {
                try
                {
                    var isDebugging = Debugger.IsAttached;

                    var logDir = Path.GetDirectoryName(LogPath);

                    if (logDir != null) DirectoryEx.CreateDirectoryWithAcl(logDir);

                    if (File.Exists(LogPath))
                    {
                        try
                        {
                            //čištění logů
                            if (!SizeAlreadyChecked && new FileInfo(LogPath).Length > MAX_LOG_FILE_SIZE //2 MB            
                            )
                            {
                                // The archive name holds the UTC time to the second. Because of
                                // FileMode.Create, a second rotation within the same second
                                // replaces the earlier archive.
                                var CompressedFileName = Path.Combine(Constants.CommonQuaretixAppDataPath,
                                                                      string.Format(
                                                                          COMPRESSED_LOG_FILE_NAME,
                                                                          DateTime.UtcNow.ToString("yy-MM-ddTHH-mm-ss")));

                                using (var ts = new FileStream(
                                    CompressedFileName,
                                    FileMode.Create))
                                using (var ds = new GZipStream(
                                    ts,
                                    CompressionMode.Compress))
                                {
                                    // The whole log is read into memory and compressed in one
                                    // write. The using blocks close the gzip stream before the
                                    // source file is deleted, so the next append starts a fresh
                                    // file.
                                    var bytes = File.ReadAllBytes(LogPath);
                                    ds.Write(bytes, 0, bytes.Length);
                                }
                                File.Delete(LogPath);

                                // This nested Log call waits on LogMutex again on the thread that
                                // already owns it, which a mutex allows its owner to do. Since
                                // LogPath was just deleted, the nested call skips rotation and
                                // writes this line as the first entry of the new file.
                                Log(
                                    "Big log file has been compressed and saved to " +
                                    CompressedFileName);
                            }
                            // This is set even when the file was small. If anything above threw,
                            // the catch leaves it false and the check runs again on the next
                            // write.
                            SizeAlreadyChecked = true;

                            if (!OldLogsDeleted)
                            {
                                // Putting * in the {0} slot turns the archive name into a search
                                // pattern that matches every archive.
                                var files = Directory.GetFiles(Constants.CommonQuaretixAppDataPath,
                                                               string.Format(COMPRESSED_LOG_FILE_NAME, "*"));

                                var comressedCount = files.Count(f => new FileInfo(f).CreationTimeUtc.AddMonths(1) >= DateTime.UtcNow);

                                // Files older than one month are deleted and not counted. Among the
                                // rest, the count drops on each visit, so the first files in directory order
                                // go first, until at most MAX_LOG_FILE_BACKUPS stay. For example,
                                // with 8 recent archives the first 3 are deleted.
                                foreach (var f in files)
                                {
                                    if (
                                        new FileInfo(f).CreationTimeUtc.AddMonths(1) <
                                        DateTime.UtcNow
                                    )
                                    {
                                        File.Delete(f);
                                    }
                                    else if (comressedCount-- > MAX_LOG_FILE_BACKUPS)// max files exceeded
                                        File.Delete(f); // delete
                                }

                                OldLogsDeleted = true;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }


                    // Tries the append up to three times, 50 ms apart, when another handle briefly
                    // holds the file (IOException). Any other error reaches the outer catch and
                    // the entry is lost.
                    for (var i = 0; i < 3; ++i)
                    {
                        try
                        {
                            using (var fs = new FileStream(LogPath, FileMode.Append))
                            {
                                using (var sw = new StreamWriter(fs))
                                {
                                    sw.WriteLine(entry.ToString(isDebugging));
                                }
                            }
                            break;
                        }
                        catch (IOException)
                        {
                            Thread.Sleep(50);
                        }
                    }
                }
                catch
                {
                }
            });
        }

        private static readonly List<string> Breadcrumbs;
    }
}
