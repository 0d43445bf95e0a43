using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using CloudWeb.Reporting.v1.Services;
using Quaretix.Installer.Extensions;

namespace Quaretix.Installer.Utils
{
    /// <summary>
    /// Sends errors and exceptions, with the current log and the caller's files, to the reporting
    /// service at the client endpoint named IErrorReporting in the program's configuration.
    /// </summary>
    internal static class ErrorReporting
    {
        private const string EndpointName = "IErrorReporting";
        private const string LogFileName = "Quaretix.Installer.Log.txt";

        private static readonly Dictionary<string, int> MessageCounters = new Dictionary<string, int>();
        private static readonly Dictionary<int, int> ExceptionCounters = new Dictionary<int, int>();

        /// <summary>
        /// How often this message was seen in this process before this sighting.
        /// </summary>
        public static int CheckCacheCounter(string message)
        {
            return Count(MessageCounters, message ?? "");
        }

        /// <summary>
        /// How often this exception, by its unique identifier, was seen before this sighting.
        /// </summary>
        public static int CheckCacheCounter(Exception ex)
        {
            return Count(ExceptionCounters, ex.GetUniqueIdentifier());
        }

        private static int Count<TKey>(Dictionary<TKey, int> counters, TKey key)
        {
            lock (counters)
            {
                counters.TryGetValue(key, out int count);
                counters[key] = count + 1;
                return count;
            }
        }

        public static void ReportError(string message, string source, Dictionary<string, byte[]> files)
        {
            Report(message, source, files);
        }

        public static void ReportException(Exception ex, string source, Dictionary<string, byte[]> files)
        {
            Report(ex.ToString(), source, files);
        }

        /// <summary>
        /// The sample is built on the caller's thread and sent from the thread pool; a failure to
        /// send is logged and never reported.
        /// </summary>
        private static void Report(string text, string source, Dictionary<string, byte[]> files)
        {
            AssemblyName program = Assembly.GetExecutingAssembly().GetName();
            var sample = new ErrorSample
            {
                Message = text,
                Source = source,
                Program = program.Name,
                Version = program.Version.ToString(),
                Breadcrumbs = Logger.GetBreadcrumbs(),
                Time = DateTime.UtcNow
            };

            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    using (var factory = new ChannelFactory<IErrorReporting>(EndpointName))
                    {
                        IErrorReporting client = factory.CreateChannel();
                        string sampleId = client.ReportError(sample).SampleId;
                        client.AddFile(sampleId, LogFileName, Encoding.UTF8.GetBytes(Logger.GetCurrentLog()));
                        foreach (KeyValuePair<string, byte[]> file in files ?? new Dictionary<string, byte[]>())
                        {
                            client.AddFile(sampleId, file.Key, file.Value);
                        }

                        ((IClientChannel)client).Close();
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(e, doNotReportError: true);
                }
            });
        }
    }
}
