using System;

namespace SolvoZa
{
    /// <summary>
    /// Converts lengths to twips (1/1440 of an inch).
    /// </summary>
    public static class TwipConverter
    {
        public static int ToTwip(float value, MetricUnit unit)
        {
            switch (unit)
            {
                case MetricUnit.Point: return (int)Math.Round(value * 20f);
                // 1440 twips per 25.4 mm: 10 mm give 566.93, rounded to 567.
                case MetricUnit.Millimeter: return (int)Math.Round(value * 1440f / 25.4f);
                case MetricUnit.Centimeter: return (int)Math.Round(value * 1440f / 2.54f);
                // Any other unit counts as inches: 1.5 gives 2160.
                default: return (int)Math.Round(value * 1440f);
            }
        }
    }
}
