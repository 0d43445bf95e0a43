/*
 * Extension methods that pass an exception to Logger and derive an integer key from its type name
 * and property values.
 */
using System;
using JetBrains.Annotations;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer.Extensions
{
  static class ExceptionExtensions
  {
    /// <param name="doNotReportError">If <see cref="ErrorReporting.ReportException"/> should not be called</param>
    public static void Log([NotNull] this Exception exception,
                           bool doNotReportError = false, bool reportOnly = false)
    {
      Logger.Log(exception, doNotReportError: doNotReportError,
        reportOnly: reportOnly);
    }

    public static int GetUniqueIdentifier([NotNull] this Exception exception)
    {
      // Two exceptions of the same type with equal property text give the same number within one
      // process; string hash codes are not meant to persist across runs.
      return (exception.GetType().FullName + "\n" + exception.PropertiesToString()).GetHashCode();
    }
  }
}
