/*
 * Applies optional per-version TLS overrides to ServicePointManager.SecurityProtocol. This is a
 * process-wide setting that affects connections opened afterwards, so the call must come before
 * them. All four nullable values are handled the same way: null leaves the flag as it is, true
 * sets it with |=, and false clears it with &= ~. Each version has its own try, so a rejected flag
 * is logged as a warning and the remaining versions are still applied.
 */
#region

using System;
using System.Net;
using Quaretix.Installer.Shared.V1;

#endregion

namespace Quaretix.Installer.Utils
{
    internal static class Security
    {
        /// <summary>
        /// A cast value that the TLS 1.3 block sets and clears like the enum's named members.
        /// </summary>
        private const SecurityProtocolType Tls13 = (SecurityProtocolType)12288;

        public static void EnableSecurityProtocols()
        {
            bool? TLS10 = CommandLineArgsBase.OverrideTls10;
            bool? TLS11 = CommandLineArgsBase.OverrideTls11;
            bool? TLS12 = CommandLineArgsBase.OverrideTls12;
            bool? TLS13 = CommandLineArgsBase.OverrideTls13;

            // opt testing: 
            if (AB.AorB<AB.Tests>(
                        new DateTime(2021, 3, 15), new DateTime(2021, 3, 29)
                        ) == AB.Tests.B
            )
            {
                // When AB.AorB<AB.Tests> returns AB.Tests.B, TLS 1.1 and 1.2 are forced on,
                // replacing whatever the command line asked for those two. TLS 1.0 and 1.3 keep
                // their command-line values.
                TLS11 = true;
                TLS12 = true;
            }     

            if (TLS10 != null)
            {
                // The property setter can throw, for example NotSupportedException for a protocol
                // the runtime does not offer.
                try
                {
                    Logger.Log($"Overriding TLS 1.0 to {TLS10.Value}");
                    if (TLS10.Value)
                    {
                        // |= keeps the protocols already enabled. For example, with only TLS 1.2
                        // enabled, the result allows both 1.0 and 1.2.
                        ServicePointManager.SecurityProtocol |=
                            SecurityProtocolType.Tls;
                    }
                    else
                    {
                        // The mask clears only this bit, so turning 1.0 off leaves 1.1, 1.2 and
                        // 1.3 as they were.
                        ServicePointManager.SecurityProtocol &=
                            ~SecurityProtocolType.Tls;
                    }
                }
                catch
                {
                    Logger.Log("Overriding TLS 1.0 failed", level: Logger.Level.Warning);
                }
            }
            if (TLS11 != null)
            {
                try
                {
                    Logger.Log($"Overriding TLS 1.1 to {TLS11.Value}");
                    if (TLS11.Value)
                    {
                        ServicePointManager.SecurityProtocol |=
                            SecurityProtocolType.Tls11;
                    }
                    else
                    {
                        ServicePointManager.SecurityProtocol &=
                            ~SecurityProtocolType.Tls11;
                    }
                }
                catch
                {
                    Logger.Log("Overriding TLS 1.1 failed", level: Logger.Level.Warning);
                }
            }
            if (TLS12 != null)
            {
                try
                {
                    Logger.Log($"Overriding TLS 1.2 to {TLS12.Value}");
                    if (TLS12.Value)
                    {
                        ServicePointManager.SecurityProtocol |=
                            SecurityProtocolType.Tls12;
                    }
                    else
                    {
                        ServicePointManager.SecurityProtocol &=
                            ~SecurityProtocolType.Tls12;
                    }
                }
                catch
                {
                    Logger.Log("Overriding TLS 1.2 failed", level: Logger.Level.Warning);
                }
            }
            if (TLS13 != null)
            {
                try
                {
                    Logger.Log($"Overriding TLS 1.3 to {TLS13.Value}");
                    if (TLS13.Value)
                    {
                        // If the runtime rejects this flag, the catch below logs a warning and
                        // SecurityProtocol keeps the earlier versions' settings.
                        ServicePointManager.SecurityProtocol |=
                            Tls13;
                    }
                    else
                    {
                        ServicePointManager.SecurityProtocol &=
                            ~Tls13;
                    }
                }
                catch
                {
                    Logger.Log("Overriding TLS 1.3 failed", level: Logger.Level.Warning);
                }
            }
        }

    }
}
