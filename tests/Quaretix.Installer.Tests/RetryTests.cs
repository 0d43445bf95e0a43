/*
 * Checks Retry.Do: with N attempts the work runs up to N+1 times, and it stops as soon as the work
 * returns OK (or true). A thrown exception ends in a given error value, or FatalError when none is
 * given, and the last exception is handed back by ref. When the last flag is true, a returned
 * error is not retried, and zero attempts is rejected.
 */
using System;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.Utils;
using Xunit;

namespace Quaretix.Installer.Tests
{
    public class RetryTests
    {
        [Fact]
        public void RetriesUntilTheWorkSucceeds()
        {
            int calls = 0;

            // Calls 1 and 2 fail and call 3 returns OK, so three runs fit within 3 attempts.
            Error result = Retry.Do(() => ++calls < 3 ? Errors.DownloadingFileFailed : Errors.OK, 3, 1);

            Assert.Equal(Errors.OK, result);
            Assert.Equal(3, calls);
        }

        [Fact]
        public void GivesUpAfterOneMoreRunThanAttempts()
        {
            int calls = 0;

            // Two attempts mean three runs: the first plus two retries. The bool overload likewise
            // ends false.
            Error result = Retry.Do(() => { calls++; return Errors.DownloadingFileFailed; }, 2, 1);

            Assert.Equal(Errors.DownloadingFileFailed, result);
            Assert.Equal(3, calls);
            Assert.False(Retry.Do(() => false, 1, 1));
        }

        [Fact]
        public void RetryOnlyOnExceptionStopsAtTheFirstReturnedError()
        {
            int calls = 0;

            Error result = Retry.Do(() => { calls++; return Errors.LowFreeSpace; }, 3, 1, null, true);

            Assert.Equal(Errors.LowFreeSpace, result);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void AThrowingWorkEndsInTheErrorValueAndHandsBackTheLastException()
        {
            Exception latest = null;
            int calls = 0;

            // One attempt gives two throwing runs, so latest holds "attempt 2" and the result is
            // the given ServerError.
            Error withValue = Retry.Do(() => { throw new InvalidOperationException("attempt " + ++calls); }, ref latest, 1, 1, Errors.ServerError);
            Error withoutValue = Retry.Do(new Func<Error>(() => throw new InvalidOperationException()), 1, 1);

            Assert.Equal(Errors.ServerError, withValue);
            Assert.Equal("attempt 2", latest.Message);
            Assert.Equal(Errors.FatalError, withoutValue);
            Assert.Throws<ArgumentOutOfRangeException>(() => Retry.Do(() => Errors.OK, 0, 1));
        }
    }
}
