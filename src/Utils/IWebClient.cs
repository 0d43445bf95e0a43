using System;
using System.ComponentModel;
using System.Net;

namespace Quaretix.Installer.Utils
{
    /// <summary>
    ///     Provides methods for sending data to and receiving data from a resource identified by a URI.
    /// </summary>
    internal interface IWebClient : IDisposable
    {
        /// <summary>
        /// Synchronous members block the caller until the transfer finishes.
        /// </summary>
        string UploadString(string address, string data);
        /// <summary>
        /// Returns the response body as a string.
        /// </summary>
        string DownloadString(string address);
        /// <summary>
        /// Writes the downloaded content to the given local file path.
        /// </summary>
        void DownloadFile(string address, string fileName);

        /// <summary>
        ///     Gets or sets a collection of header name/value pairs associated with the request.
        /// </summary>
        /// <returns>
        ///     A <see cref="T:System.Net.WebHeaderCollection"/> containing header name/value pairs associated with this request.
        /// </returns>
        /// <exception cref="T:System.ArgumentNullException">
        ///     The value specified for a set operation is null.
        /// </exception>
        /// <exception cref="T:System.InvalidOperationException">
        ///     The headers cannot be changed because the request has been sent.
        /// </exception>
        WebHeaderCollection Headers { get; set; }

        /// <summary>
        ///     Occurs when an asynchronous download of a resource progresses.
        /// </summary>
        event DownloadProgressChangedEventHandler DownloadProgressChanged;

        /// <summary>
        ///     Occurs when an asynchronous file download operation completes.
        /// </summary>
        event AsyncCompletedEventHandler DownloadFileCompleted;

        /// <summary>
        ///     Downloads the resource to asynchronously to a local file path.
        /// </summary>
        void DownloadFileAsync(Uri address, string fileName);
    }
}
