/*
 * Checks end to end that errors logged through Logger reach a reporting service opened on a fresh
 * temporary store, and that repeats of one message stop being reported after ten. The test logs
 * twelve identical errors, then polls the store's subfolders until ten of them hold both a sample
 * naming this message and the log file. It then waits one more second before counting. The store
 * is deleted in finally whether or not the assertions pass.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ErrorReportingService;
using Quaretix.Installer.Utils;
using Xunit;

namespace Quaretix.Installer.Tests
{
    public class ErrorReportingTests
    {
        [Fact]
        public void ALoggedErrorReachesTheServiceWithTheLogUntilItsRepeatLimit()
        {
            // A GUID in the folder name and in the message keeps this run's store and reports
            // apart from any other run's.
            string store = Path.Combine(Path.GetTempPath(), "ErrorReportingTests-" + Guid.NewGuid());
            string message = "Reporting test " + Guid.NewGuid();
            try
            {
                using (ReportingService.Open(store))
                {
                    // Twelve errors, two past the expected ten, so a missing limit would show up
                    // as eleven or twelve folders.
                    for (var i = 0; i < 12; i++)
                    {
                        Logger.Log(message, "TST", Logger.Level.Error);
                    }

                    // Reports are sent from the thread pool (reports of earlier tests may arrive
                    // too); the limit lets the first ten of this one through.
                    string SampleOf(string folder) => Path.Combine(folder, ReportingService.SampleFileName);
                    // A report folder counts only if its sample file contains this test's message.
                    // The array is empty until the service has created the store.
                    string[] Reported() => Directory.Exists(store)
                        ? Directory.GetDirectories(store).Where(folder => File.Exists(SampleOf(folder)) && File.ReadAllText(SampleOf(folder)).Contains(message)).ToArray()
                        : new string[0];
                    // Polls every 100 ms for up to 30 s (300 rounds) until ten matching folders
                    // also hold the log file. On timeout the loop just ends, and the count
                    // assertion below fails.
                    for (var waited = 0; waited < 30000 && Reported().Count(folder => File.Exists(Path.Combine(folder, "Quaretix.Installer.Log.txt"))) < 10; waited += 100)
                    {
                        Thread.Sleep(100);
                    }
                    // Time for a report past the limit to arrive, were one sent.
                    Thread.Sleep(1000);

                    string[] reported = Reported();
                    Assert.Equal(10, reported.Length);
                    Assert.Contains(message, File.ReadAllText(Path.Combine(reported[0], "Quaretix.Installer.Log.txt")));
                    string sample = File.ReadAllText(SampleOf(reported[0]));
                    // The sample carries the logged message, the program name and the source "TST"
                    // passed to Logger.Log, as XML elements.
                    Assert.Contains($"<Message>{message}</Message>", sample);
                    Assert.Contains("<Program>Quaretix.Installer</Program>", sample);
                    Assert.Contains("<Source>TST</Source>", sample);
                }
            }
            finally
            {
                if (Directory.Exists(store)) Directory.Delete(store, true);
            }
        }
    }
}
