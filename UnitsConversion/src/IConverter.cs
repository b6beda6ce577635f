/*
 * Contract for a numeric conversion that may offer its reverse.
 */
using System;

namespace UnitsConversion
{
    public interface IConverter
    {
        double Convert(double source);
        bool AllowInverse { get; }
        IConverter Inverse { get; }
    }
}
