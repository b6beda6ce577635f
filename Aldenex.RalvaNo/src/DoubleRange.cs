/*
 * Plain min/max pair, read inclusively by EnvironmentSet; the parameterless form spans 0 to
 * 9999999.
 */
using System;

namespace Aldenex.RalvaNo
{
    [Serializable]
    public class DoubleRange
    {
        public double min;
        public double max;
        public DoubleRange(double minLocal, double maxLocal)
        {
            min = minLocal;
            max = maxLocal;
        }
        public DoubleRange()
        {
            min = 0.0;
            max = 9999999.0; // unlimited range
        }
    }
}
