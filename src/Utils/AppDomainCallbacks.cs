/*
 * Resolves assemblies the runtime cannot find by loading a DLL of the same simple name from the
 * core assembly's directory, retrying the load a few times before giving up.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Quaretix.Installer.Extensions;
using JetBrains.Annotations;

namespace Quaretix.Installer.Utils
{
  static class AppDomainCallbacks
  {
    /// <summary>
    /// Assembly resolve. Inspired by
    /// https://support.microsoft.com/cs-cz/help/837908/how-to-debug-a-.net-framework-assemblyresolve-event-handler
    /// </summary>
    [CanBeNull]
    public static Assembly CurrentDomainOnAssemblyResolve(object sender, [NotNull] ResolveEventArgs args)
    {
      String assemblyFilename = args.Name.Split(',')[0] + ".dll";

      // do not load it again
      if (assemblyFilename.EndsWith(".resources.dll", StringComparison.InvariantCultureIgnoreCase) ||
          assemblyFilename.Equals("PresentationUI.Aero2.dll", StringComparison.InvariantCultureIgnoreCase) ||
          assemblyFilename.Equals("Quaretix.Installer.Core.XmlSerializers.dll", StringComparison.InvariantCultureIgnoreCase))
      {
        return null;
      }

      // Null is returned, so resolution fails as normal, when no core path is known, its directory
      // is empty or the file is not there.
      String coreAssemblyPath = CoreHelpers.GetCoreAssemblyPath();
      if (String.IsNullOrEmpty(coreAssemblyPath))
      {
        Logger.Log($"Assembly resolve {assemblyFilename}: SKIP", indentLevel: 1);
        return null;
      }

      String targetDirectoryName = Path.GetDirectoryName(coreAssemblyPath);
      if (String.IsNullOrEmpty(targetDirectoryName))
      {
        Logger.Log($"Assembly resolve {assemblyFilename}: Core directory is null", indentLevel: 1);
        return null;
      }

      string foundAssemblyFileName = Path.Combine(targetDirectoryName, assemblyFilename);
      if (!File.Exists(foundAssemblyFileName))
      {
        Logger.Log($"Assembly resolve {assemblyFilename}: NOT FOUND {foundAssemblyFileName}", level: Logger.Level.Error, doNotReportError: true, indentLevel: 1);
        return null;
      }

      // A load that still fails after all retries is logged and turned into null.
      try
      {
        Logger.Log($"Assembly resolve {assemblyFilename}: {foundAssemblyFileName}", indentLevel: 1);
        return RetryLoad(foundAssemblyFileName);
      }
      catch (Exception exception)
      {
        Logger.Log(new Exception($"Assembly resolve {assemblyFilename}: {exception}"), indentLevel: 1);
        return null;
      }
    }

    [CanBeNull]
    private static Assembly RetryLoad(string assemblyPath)
    {
      Exception exception = null;

      // Makes up to three LoadFrom attempts with a one-second pause between them, so at most two
      // pauses. After the third failure the last exception is rethrown to the caller.
      const uint RetryCount = 3;

      for (int i = 0; i < RetryCount; i++)
      {
        try
        {
          return Assembly.LoadFrom(assemblyPath);
        }
        catch (Exception ex)
        {
          exception = ex;
        }

        if (i + 1 < RetryCount)
        {
          Thread.Sleep(1000);
        }
      }

      if (exception != null)
      {
        throw exception;
      }

      return null;
    }
  }
}
