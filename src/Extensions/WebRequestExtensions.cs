/*
 * Gives a request's proxy the credentials stored for the proxy host, but only when the request
 * would actually go through that proxy.
 */
using System;
using System.Net;
using JetBrains.Annotations;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Extensions
{
  static class WebRequestExtensions
  {
    /// <summary>
    /// Sets credentials to proxy based on address from request property
    /// </summary>
    public static void SetProxyCredentials([CanBeNull] this WebRequest request, Uri address)
    {
      if (request?.Proxy != null)
      {
        Uri proxyUri = request.Proxy.GetProxy(address);

        // GetProxy returns the address itself when the proxy is bypassed, so no credentials are
        // set then; lookup failures are logged and ignored.
        if (proxyUri != null && proxyUri != address)
        {
          try
          {
            request.Proxy.Credentials = CredentialManager.GetNetworkCredential(proxyUri.DnsSafeHost);
          }
          catch (Exception exception)
          {
            exception.Log();
          }
        }
      }
    }
  }
}
