/*
 * Picks test variant A or B for the current Windows user and returns it as the caller's enum,
 * using ordinal 0 for A and 1 for B. Before the window the result is A and after it B. Inside the
 * window, a hash of the user name picks the day on which that user moves from A to B, so the share
 * of B users grows each day. Names with the QUARETIX\ prefix always get B, and an exception is
 * logged and leaves A. The month overload builds a window from the first of that month to the
 * first of the next.
 */
using System;
using JetBrains.Annotations;
using Quaretix.Installer.Extensions;
using Quaretix.Installer.Utils;

namespace Quaretix.Installer
{
    /// <summary>
    /// Class to perform A/B testing using specific conditions
    /// </summary>
    class AB
    {
        public enum Tests {
            A,
            B
        }

        [NotNull]
        public static T AorB<T>(DateTime from, DateTime to) where T : Enum
        {
            var rnd = Tests.A;

            if (from < to)
            {
                try
                {
                    var today = DateTime.UtcNow.Date;
                    //Today is in range, adjust A/B test by hash frequently
                    var start = from;
                    var end = to;
                    var username = Account.WindowsUserFullName;
                    if (today < start) //before start - A
                    {
                        rnd = Tests.A;
                    }
                    else if (today >= start && today <= end) //in running window
                    {
                        // Example: a 1 March to 1 April window gives totalDays 31. A hash of 10
                        // yields A on days 0 to 10 and B from day 11, because current must reach
                        // the hash before B is chosen. The end day itself is inside the window
                        // (today <= end), and its current equals totalDays, which is always above
                        // the hash, so that day gives B.
                        var totalDays = (int)(end - start).TotalDays;
                        var hash = Math.Abs(username.GetHashCode()) % totalDays;
                        var current = (int)(today - start).TotalDays;

                        rnd = hash > current ? Tests.A : Tests.B;
                    }
                    else //after end - B
                    {
                        rnd = Tests.B;
                    }

                    //Finally, overwrite for quaretix domain user, to check one installation when debugging
                    if (username.StartsWith(@"QUARETIX\", StringComparison.InvariantCultureIgnoreCase))
                    {
                        rnd = Tests.B;
                    }
                }
                catch (Exception e)
                {
                    e.Log();
                }
            }

            // Enum.ToObject yields the numeric value even if T defines no member for it.
            return (T)Enum.ToObject(typeof(T), rnd == Tests.A ? 0 : 1);
        }

        [NotNull]
        public static T AorB<T>(int year, int month) where T : Enum
        {
            // Year 9999 is excluded so that AddMonths(1) cannot pass DateTime.MaxValue; any
            // out-of-range input falls back to A.
            if (year >= 1 && year < 9999 && month >= 1 && month <= 12)
            {
                var from = new DateTime(year, month, 1);
                var to = from.AddMonths(1);

                return AorB<T>(from, to);
            }

            return (T)Enum.ToObject(typeof(T), (int)Tests.A);
        }
    }
}
