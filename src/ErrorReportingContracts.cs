using System;
using System.Runtime.Serialization;

namespace CloudWeb.Reporting.v1.Services
{
    /// <summary>
    /// One error or exception, as the reporting service stores it.
    /// </summary>
    [DataContract(Namespace = "http://reporting-api.example/ErrorReport/v1")]
    public class ErrorSample
    {
        [DataMember] public string Message { get; set; }
        [DataMember] public string Source { get; set; }
        [DataMember] public string Program { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public string Breadcrumbs { get; set; }
        [DataMember] public DateTime Time { get; set; }
    }

    [DataContract(Namespace = "http://reporting-api.example/ErrorReport/v1")]
    public class ReportErrorResponse
    {
        /// <summary>
        /// Names the stored sample in the AddFile calls that follow.
        /// </summary>
        [DataMember] public string SampleId { get; set; }
    }

    [DataContract(Namespace = "http://reporting-api.example/ErrorReport/v1")]
    public class AddFileResponse
    {
    }
}
