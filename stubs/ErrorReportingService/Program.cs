// Console host of the error-reporting service replacement (see ReportingService.cs).
using System;
using System.IO;
using System.ServiceModel;

namespace ErrorReportingService
{
    internal static class Program
    {
        /// <summary>
        /// Arguments: [--store folder]; the default folder is ErrorReports under the temp folder.
        /// Enter stops the service.
        /// </summary>
        private static void Main(string[] args)
        {
            string store = args.Length == 2 && args[0] == "--store" ? args[1] : Path.Combine(Path.GetTempPath(), "ErrorReports");
            using (ServiceHost host = ReportingService.Open(store))
            {
                Console.WriteLine("Listening on {0}, storing samples in {1}. Enter stops.",
                                  host.Description.Endpoints[0].Address, Path.GetFullPath(store));
                Console.ReadLine();
            }
        }
    }
}
