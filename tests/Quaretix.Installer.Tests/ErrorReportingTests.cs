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
            string store = Path.Combine(Path.GetTempPath(), "ErrorReportingTests-" + Guid.NewGuid());
            string message = "Reporting test " + Guid.NewGuid();
            try
            {
                using (ReportingService.Open(store))
                {
                    for (var i = 0; i < 12; i++)
                    {
                        Logger.Log(message, "TST", Logger.Level.Error);
                    }

                    // Reports are sent from the thread pool; the limit lets the first ten through.
                    string[] logs = null;
                    for (var waited = 0; waited < 30000 && logs?.Length != 10; waited += 100)
                    {
                        Thread.Sleep(100);
                        logs = Directory.Exists(store) ? Directory.GetFiles(store, "Quaretix.Installer.Log.txt", SearchOption.AllDirectories) : null;
                    }
                    // Time for a report past the limit to arrive, were one sent.
                    Thread.Sleep(1000);

                    Assert.Equal(10, Directory.GetDirectories(store).Length);
                    Assert.Contains(message, File.ReadAllText(logs[0]));
                    string sample = File.ReadAllText(Path.Combine(Path.GetDirectoryName(logs[0]), ReportingService.SampleFileName));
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
