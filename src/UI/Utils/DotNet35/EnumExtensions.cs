/*
 * An enum HasFlag that first checks the type. It throws ArgumentException unless T is an enum
 * marked [Flags], then compares both values as 64-bit integers.
 */
using System;

namespace Quaretix.Installer.UI.Utils.DotNet35
{
    internal static class EnumExtensions
    {
        private static void CheckIsEnum<T>(bool withFlags)
        {
            if (!typeof(T).IsEnum)
                throw new ArgumentException(
                    $"Type '{typeof(T).FullName}' is not an enum");
            if (withFlags && !Attribute.IsDefined(typeof(T), typeof(FlagsAttribute)))
                throw new ArgumentException(
                    $"Type '{typeof(T).FullName}' doesn't have the 'Flags' attribute");
        }

        public static bool HasFlag<T>(this T source, Enum flag)
        {
            CheckIsEnum<T>(true);
            // Converting to long covers any underlying integer type; source 0b0110 with flag
            // 0b0100 masks to 0b0100, so the result is true.
            long value = Convert.ToInt64(source);
            long check = Convert.ToInt64(flag);
            // True when every bit of the flag is set, so a zero flag always gives true.
            return (value & check) == check;
        }
    }
}
