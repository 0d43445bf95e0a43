// Replacement for the maker's error-reporting service: answers IErrorReporting (SOAP 1.1,
// basicHttpBinding) on the address of the program's IErrorReporting client endpoint and stores
// each sample with its files in a folder of its own.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Xml;
using CloudWeb.Reporting.v1.Services;

namespace ErrorReportingService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ReportingService : IErrorReporting
    {
        public const string SampleFileName = "ErrorSample.xml";

        private readonly string _store;

        public ReportingService(string store)
        {
            _store = store;
        }

        /// <summary>
        /// Listens on the address of the client endpoint named IErrorReporting in this process's
        /// configuration and stores under <paramref name="store"/>.
        /// </summary>
        public static ServiceHost Open(string store)
        {
            var client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            Uri address = client.Endpoints.Cast<ChannelEndpointElement>().First(e => e.Name == "IErrorReporting").Address;
            // The log and the files come as byte arrays, far larger than the default quotas.
            var binding = new BasicHttpBinding {MaxReceivedMessageSize = int.MaxValue, ReaderQuotas = XmlDictionaryReaderQuotas.Max};
            var host = new ServiceHost(new ReportingService(store));
            host.AddServiceEndpoint(typeof(IErrorReporting), binding, address);
            host.Open();
            return host;
        }

        public ReportErrorResponse ReportError(ErrorSample sample)
        {
            string id = Guid.NewGuid().ToString("N");
            string folder = Directory.CreateDirectory(Path.Combine(_store, id)).FullName;
            // Written aside and moved in, so a reader of the folder never sees half a sample.
            string written = Path.Combine(folder, SampleFileName + ".part");
            using (FileStream stream = File.Create(written))
            {
                new DataContractSerializer(typeof(ErrorSample)).WriteObject(stream, sample);
            }
            File.Move(written, Path.Combine(folder, SampleFileName));
            return new ReportErrorResponse {SampleId = id};
        }

        public AddFileResponse AddFile(string sampleId, string name, byte[] bytes)
        {
            string folder = Path.Combine(_store, Path.GetFileName(sampleId ?? ""));
            if (string.IsNullOrEmpty(sampleId) || !Directory.Exists(folder))
            {
                throw new FaultException("Unknown sample " + sampleId);
            }
            File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(name)), bytes ?? new byte[0]);
            return new AddFileResponse();
        }
    }
}
