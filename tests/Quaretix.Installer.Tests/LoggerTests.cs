/*
 * Checks Logger's writes to the shared log file in the common app data folder. It covers the line
 * format (thread id, level, source, indent), the cap on repeated exceptions, and the archiving of
 * a big log with pruning of old and surplus archives. The size check and the pruning run once per
 * process, so the archive test clears two private static flags by reflection to run them again,
 * then sets them back in finally. The tests write to the real log, so each finds its own lines by
 * a GUID in the message.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using Quaretix.Installer.Utils;
using Xunit;

namespace Quaretix.Installer.Tests
{
    public class LoggerTests
    {
        private static readonly string Folder = Constants.CommonQuaretixAppDataPath;
        private static readonly string LogPath = Path.Combine(Folder, "Quaretix.Installer.Log.txt");

        [Fact]
        public void AnEntryIsWrittenWithItsLevelSourceAndTheThreadsIndent()
        {
            string message = "Logger test " + Guid.NewGuid();
            // A thread indent of 2 plus an entry indentLevel of 1 yields the four tabs before the
            // message. The thread id is padded to three digits and "TST" to four characters.
            using (new Logger.Indent(2))
            {
                Logger.Log(message, "TST", Logger.Level.Warning, indentLevel: 1);
            }

            string line = File.ReadAllLines(LogPath).Single(l => l.Contains(message));
            Assert.EndsWith($"[{Thread.CurrentThread.ManagedThreadId:D3}] [Warning] [TST ]:\t\t\t\t{message}", line);
        }

        [Fact]
        public void RepeatsOfOneExceptionStopBeingWrittenPastTheLimit()
        {
            string message = "Logger test " + Guid.NewGuid();
            // Twenty-five logs of one exception leave 21 lines containing its message, so writes
            // past the limit are dropped.
            for (var i = 0; i < 25; i++)
            {
                Logger.Log(new InvalidOperationException(message), doNotReportError: true);
            }

            Assert.Equal(21, File.ReadAllLines(LogPath).Count(l => l.Contains(message)));
        }

        [Fact]
        public void ABigLogIsArchivedOnTheFirstWriteAndAtMostFiveRecentArchivesAreKept()
        {
            string Archive(string name) => Path.Combine(Folder, $"Quaretix.Installer.Log.test-{name}.gz");
            string[] Archives() => Directory.GetFiles(Folder, "Quaretix.Installer.Log.*.gz");
            // Makes sure the folder and log exist before archives are listed and the log is
            // appended to.
            Logger.Log("Logger test: the folder and the log exist");
            // Archives of earlier runs would count towards the five.
            foreach (string file in Archives()) File.Delete(file);
            // Six recent archives. With the one the first write creates, that makes seven recent
            // archives for the second round.
            string[] recent = Enumerable.Range(1, 6).Select(i => Archive("recent" + i)).ToArray();
            string[] old = {Archive("old1"), Archive("old2")};
            // Empty archives with creation, write and access times two months back. They are
            // rewritten before each round because the first round's pruning deletes them.
            void WriteOld()
            {
                foreach (string file in old)
                {
                    // Mono on Linux gives the oldest of these times as the creation time.
                    DateTime twoMonthsAgo = DateTime.UtcNow.AddMonths(-2);
                    File.WriteAllText(file, "");
                    File.SetCreationTimeUtc(file, twoMonthsAgo);
                    File.SetLastWriteTimeUtc(file, twoMonthsAgo);
                    File.SetLastAccessTimeUtc(file, twoMonthsAgo);
                }
            }
            try
            {
                WriteOld();
                // Appends 2 MiB (2,097,152 bytes) to push the log over the size check, then
                // snapshots it to compare with the archive.
                File.AppendAllText(LogPath, new string('x', 2 * 1024 * 1024));
                byte[] bigLog = File.ReadAllBytes(LogPath);
                SetOncePerProcessFlags(false);

                Logger.Log("Logger test: first write");

                // The old archives were pruned on this write, leaving just the new one.
                string archive = Archives().Single();
                using (var gzip = new GZipStream(File.OpenRead(archive), CompressionMode.Decompress))
                using (var unpacked = new MemoryStream())
                {
                    gzip.CopyTo(unpacked);
                    // Reports of earlier tests may still log from the thread pool meanwhile.
                    Assert.Equal(bigLog, unpacked.ToArray().Take(bigLog.Length));
                }
                // The fresh log's first line names the archive it was saved to.
                Assert.EndsWith("Big log file has been compressed and saved to " + archive, File.ReadAllLines(LogPath)[0]);

                // Old archives deleted on the way do not count against the five recent ones.
                WriteOld();
                foreach (string file in recent) File.WriteAllText(file, "");
                SetOncePerProcessFlags(false);
                Logger.Log("Logger test: first write with two old and seven recent archives");
                // Two old plus seven recent archives before the write leave five, and none of them
                // is old.
                Assert.Equal(5, Archives().Length);
                Assert.DoesNotContain(Archives(), old.Contains);
            }
            finally
            {
                foreach (string file in Archives()) File.Delete(file);
                // Back to true, so later writes in this process skip the size check and the
                // pruning.
                SetOncePerProcessFlags(true);
            }
        }

        /// <summary>
        /// The size check and the pruning run on the first write of a process only.
        /// </summary>
        private static void SetOncePerProcessFlags(bool value)
        {
            foreach (string name in new[] {"SizeAlreadyChecked", "OldLogsDeleted"})
            {
                // The names must match private static fields of Logger. If a field is renamed,
                // GetField returns null and the SetValue call throws.
                typeof(Logger).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
            }
        }
    }
}
