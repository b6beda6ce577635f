/*
 * Exception type thrown by SpatialInterpolator when samples, inputs or the table's shape make
 * interpolation impossible.
 */
using System;

namespace Aldenex.Utilities
{
    public class SpatialInterpolatorException : Exception
    {
        public SpatialInterpolatorException()
        {
        }

        public SpatialInterpolatorException(string message)
            : base(message)
        {
        }

        public SpatialInterpolatorException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
