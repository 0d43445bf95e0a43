/*
 * Runs a piece of work over and over, with a linearly growing wait, until it succeeds or runs out
 * of tries. Every public overload wraps its work as a Func<Error> and ends in DoInternal. The bool
 * and Action forms map success to Errors.OK and failure to Errors.FatalError, then compare the
 * result with Errors.OK. Overloads without a ref parameter pass a NoException sentinel, which
 * tells DoInternal to log the final exception itself because the caller will not see it.
 */
#region

using System;
using System.Diagnostics;
using System.Threading;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.Shared.V1.Extensions;
using JetBrains.Annotations;
using ExceptionExtensions = Quaretix.Installer.Extensions.ExceptionExtensions;

#endregion

namespace Quaretix.Installer.Utils
{
    internal static class Retry
    {
        private class NoException : Exception
        {
        }

        public static bool Do(Action work, int attempts = 3, int interval = 500, bool retryOnlyOnException = false)
        {
            return Do(() =>
                           {
                               work();
                               return Errors.OK;
                           }, attempts, interval, null, retryOnlyOnException) == Errors.OK;
        }

        public static bool Do(Action work, [CanBeNull] ref Exception latestException,
                             int attempts = 3, int interval = 500, bool retryOnlyOnException = false)
        {
            return Do(() =>
            {
                work();
                return Errors.OK;
            }, ref latestException, attempts, interval, null, retryOnlyOnException) == Errors.OK;
        }


        public static bool Do(Func<bool> work, int attempts = 3, int interval = 500, bool retryOnlyOnException = false)
        {
            return Do(() => work() ? Errors.OK : Errors.FatalError, attempts, interval, null, retryOnlyOnException) ==
                   Errors.OK;
        }

        public static bool Do(Func<bool> work, [CanBeNull] ref Exception latestException, int attempts = 3, int interval = 500,
                                    bool retryOnlyOnException = false)
        {
            return Do(() => work() ? Errors.OK : Errors.FatalError, ref latestException, attempts, interval, null, retryOnlyOnException) ==
                   Errors.OK;
        }

        public static Error Do(Func<Error> work, int attempts = 3, int interval = 500, [CanBeNull] Error errorValue = null,
                                    bool retryOnlyOnException = false)
        {
            Exception latestException = new NoException();
            return DoInternal(work, ref latestException, attempts, interval, errorValue, retryOnlyOnException);
        }

        public static Error Do(Func<Error> work, [CanBeNull] ref Exception latestException, int attempts = 3, int interval = 500,
                                    [CanBeNull] Error errorValue = null,
                                    bool retryOnlyOnException = false)
        {
            return DoInternal(work, ref latestException, attempts, interval, errorValue, retryOnlyOnException);
        }

        private static Error DoInternal(Func<Error> work, [CanBeNull] ref Exception latestException, int attempts,
                                             int interval,
                                             [CanBeNull] Error errorValue, bool retryOnlyOnException)
        {
            // True only for callers without a ref parameter, whose final exception is logged
            // below.
            var emptyException = latestException is NoException;
            // A try that throws leaves result unchanged. So a failure by exception returns
            // errorValue, FatalError, or the error an earlier try returned.
            var result = errorValue ?? Errors.FatalError;
            latestException = null;
            var prevExceptionHash = 0;
            if (attempts < 1)
                throw new ArgumentOutOfRangeException("attempts");

            var i = attempts;
            // i counts down from attempts to 0 inclusive, so work runs up to attempts + 1 times.
            // With attempts 3 and interval 500, the waits are 500, 1000 and 1500 ms, with none
            // after the last run.
            while (i >= 0)
            {
                var stopWatch = Stopwatch.StartNew();
                try
                {
                    result = work();

                    // With retryOnlyOnException, any returned value ends the loop, and only a
                    // thrown exception leads to another try.
                    if (retryOnlyOnException || result == Errors.OK)
                    {
                        latestException = null;
                        break;
                    }
                }
                catch (ThreadAbortException)
                {
                    throw; //standard rethrow
                }
                catch (Exception ex)
                {
                    stopWatch.Stop();
                    if (ex.Is<ThreadAbortException>()) throw;
                    Logger.Log($"Exception raised in {stopWatch.Elapsed}");

                    var uniqueId = ExceptionExtensions.GetUniqueIdentifier(ex);
                    latestException = ex;
                    // The identifier is compared with the previous try's. A repeated failure is
                    // logged in full once, then as a short warning whose stated delay matches the
                    // sleep below.
                    if (uniqueId != prevExceptionHash)
                    {
                        ExceptionExtensions.Log(ex, true, false);
                    }
                    else
                    {
                        Logger.Log
                            ("Same exception thrown. " + ((i - 1) >= 0
                                                              ? $"Next atempt in {(attempts - (i - 1)) * interval} ms"
                                                              : "")
                                , level: Logger.Level.Warning);
                    }
                    prevExceptionHash = uniqueId;
                }
                i--;
                if (i >= 0)
                {
                    Thread.Sleep((attempts - i)*interval);
                }
            }
            if (result != Errors.OK)
            {
                // A sentinel caller gets the last exception logged here. Otherwise, unless
                // retryOnlyOnException is set, only a count is logged. With no early exit i ends
                // at -1, so for attempts 3 it reads 4.
                if (latestException != null && emptyException)
                {
                    ExceptionExtensions.Log(latestException, false, true);
                }
                else if (!retryOnlyOnException)
                {
                    Logger.Log($"Retry.Do() failed after {attempts - i} attempts");
                }
            }
            return result;
        }
    }
}
