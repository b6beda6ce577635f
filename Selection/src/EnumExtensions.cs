/*
 * Adds a HasFlag extension that reads both enum values as 64-bit patterns and reports whether
 * every bit of value is also set in variable; a null variable gives false and a null value throws.
 */
using System;

public static class EnumExtensions
{
    public static bool HasFlag(this Enum variable, Enum value)
    {
        if (variable == null)
            return false;

        // check if from the same type.
        if (value == null)
            throw new ArgumentNullException("value");

        if (!Enum.IsDefined(variable.GetType(), value))
        {
            throw new ArgumentException(
                string.Format(
                    "Enumeration type mismatch.  The flag is of type '{0}', was expecting '{1}'.",
                    value.GetType(), variable.GetType()));
        }

        var num = ToBits(value);
        return ((ToBits(variable) & num) == num);
    }

    private static ulong ToBits(Enum e)
    {
        if (Enum.GetUnderlyingType(e.GetType()) == typeof(ulong))
            return Convert.ToUInt64(e);
        // Signed underlying types widen through Int64 and are then reinterpreted unchecked, so an
        // int value of -1 becomes a pattern with all 64 bits set.
        return unchecked((ulong)Convert.ToInt64(e));
    }
}
