/*
 * Tests the command line readers, the TLS protocol overrides and AB.AorB's date window by
 * rewriting the program's shared static argument list through the nested TestArgs subclass. Each
 * test fills that list, reads values through CommandLineArgs properties or the protected readers,
 * and Dispose puts back the list copied when the test class was constructed. This keeps one test's
 * arguments from reaching the next.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Quaretix.Installer.Shared.V1;
using Quaretix.Installer.Utils;
using Xunit;

namespace Quaretix.Installer.Tests
{
    /// <summary>
    /// The command line readers, the TLS overrides and their A/B window.
    /// </summary>
    public class CommandLineTests : IDisposable
    {
        /// <summary>
        /// This is a copy from Get, not a reference, because Set clears and refills the same static
        /// list.
        /// </summary>
        private readonly List<string> _savedArgs = TestArgs.Get();

        public CommandLineTests()
        {
            // Mono has no WindowsIdentity.User: the first read of the user name throws (AB.AorB then
            // falls back to A), later reads give an empty name.
            try
            {
                // Taking the throwing first read here means the reads inside AB.AorB during the
                // tests are the later ones.
                string unused = Account.WindowsUserFullName;
            }
            catch (NotImplementedException)
            {
            }
        }

        public void Dispose()
        {
            TestArgs.Set(_savedArgs.ToArray());
        }

        [Fact]
        public void ReadersFindTheirValues()
        {
            var id = Guid.NewGuid();
            // A switch with no value after it, such as --debug, reads as true. The tests also
            // expect "de-AT" to map to Language.DE.
            TestArgs.Set("--debug", "--UNINSTALLER", "--RunningFromTemp", "True", "--id", id.ToString(), "--lang", "de-AT");

            Assert.True(CommandLineArgs.Debug);
            Assert.True(CommandLineArgs.Uninstaller);
            Assert.True(CommandLineArgs.RunningFromTemp);
            Assert.Equal(id, TestArgs.GetGuid("id"));
            Assert.Same(Language.DE, TestArgs.GetLanguage("lang"));
        }

        [Fact]
        public void MissingOrUnreadableValuesReadAsNone()
        {
            // The test expects upper-case --DEBUG to leave Debug false, "yes" not to read as a
            // bool, and a braced non-GUID to fail parsing.
            TestArgs.Set("--DEBUG", "--runningfromtemp", "yes", "--id", "{not-a-guid}");
            Assert.False(CommandLineArgs.Debug);
            Assert.Null(TestArgs.GetBool("runningfromtemp"));
            Assert.Null(TestArgs.GetGuid("id"));
            Assert.Null(TestArgs.GetBool("overrideTls10"));

            // A name at the end of the list, with no value after it, reads as null rather than
            // failing.
            TestArgs.Set("--runningfromtemp");
            Assert.Null(TestArgs.GetBool("runningfromtemp"));
            TestArgs.Set("--id");
            Assert.Null(TestArgs.GetGuid("id"));
            TestArgs.Set("--lang");
            Assert.Null(TestArgs.GetLanguage("lang"));
        }

        [Fact]
        public void EachTlsOverrideTurnsItsProtocolOnOrOffAndTheEndedWindowTurnsOnTls11And12()
        {
            const SecurityProtocolType tls13 = (SecurityProtocolType)12288;
            SecurityProtocolType saved = ServicePointManager.SecurityProtocol;
            try
            {
                TestArgs.Set("--overrideTls10", "true", "--overrideTls11", "false", "--overrideTls12", "false", "--overrideTls13", "false");
                ServicePointManager.SecurityProtocol = tls13;
                Security.EnableSecurityProtocols();
                // Starting from 1.3 alone, the true 1.0 override adds Tls and the false 1.3
                // override removes 1.3. Tls11 and Tls12 still end up on despite their false
                // overrides.
                Assert.Equal(SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12,
                             ServicePointManager.SecurityProtocol);

                TestArgs.Set("--overrideTls10", "false", "--overrideTls13", "true");
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
                // Starting from Tls alone, with only the 1.0 and 1.3 overrides given, Tls is
                // dropped and 1.3 is added, with 1.1 and 1.2 on again.
                Security.EnableSecurityProtocols();
                Assert.Equal(SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | tls13,
                             ServicePointManager.SecurityProtocol);
            }
            finally
            {
                // SecurityProtocol is process-wide, so the test restores it whether or not the
                // asserts pass.
                ServicePointManager.SecurityProtocol = saved;
            }
        }

        [Fact]
        public void AorBIsABeforeItsWindowAndBAfterIt()
        {
            DateTime today = DateTime.UtcNow.Date;
            // A window that starts tomorrow has not begun, so the result is A.
            Assert.Equal(AB.Tests.A, AB.AorB<AB.Tests>(today.AddDays(1), today.AddDays(10)));
            // Inside a one-day window that starts today any user's hash is 0 days: B.
            Assert.Equal(AB.Tests.B, AB.AorB<AB.Tests>(today, today.AddDays(1)));
            // A window shorter than a day divides by zero days and falls back to A.
            Assert.Equal(AB.Tests.A, AB.AorB<AB.Tests>(today, today.AddHours(12)));
            // A window that ended yesterday yields B.
            Assert.Equal(AB.Tests.B, AB.AorB<AB.Tests>(today.AddDays(-10), today.AddDays(-1)));
        }

        /// <summary>
        /// Sets the program's argument list and reads it through the protected readers.
        /// </summary>
        private class TestArgs : CommandLineArgs
        {
            public static List<string> Get() => new List<string>(Args);

            public static void Set(params string[] args)
            {
                // Clearing first keeps arguments from an earlier Set out of the list.
                Args.Clear();
                Args.AddRange(args);
            }

            /// <summary>
            /// The new static members make the base class's readers callable from the tests.
            /// </summary>
            public new static bool? GetBool(string parameter) => CommandLineArgsBase.GetBool(parameter);

            public new static Guid? GetGuid(string parameter) => CommandLineArgsBase.GetGuid(parameter);

            public new static Language GetLanguage(string parameter) => CommandLineArgsBase.GetLanguage(parameter);
        }
    }
}
