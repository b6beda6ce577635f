using System;
using System.Collections.Generic;

namespace Aldenex.Utilities
{
    /// <summary>
    /// Converts a value between two units of the same MeasureUnit*Type enum.
    /// </summary>
    public class MeasureConverter
    {
        // Size of one unit, in enum order, in a common base: Pa, W, m, m³/h, dB.
        private static readonly Dictionary<Type, double[]> factors = new Dictionary<Type, double[]>
        {
            { typeof(MeasureUnitPressureType), new[] { 1, 1000, 6894.757, 2989.067, 100000, 101325, 9.80665 } },
            // MBH (thousand BTU/h) stands under MegaBTU
            { typeof(MeasureUnitPowerType), new[] { 1, 1000, 293.07107, 293.07107, 3516.8528, 0.29307107 } },
            { typeof(MeasureUnitSizeType), new[] { 1, 0.001, 0.0254, 0.3048 } },
            { typeof(MeasureUnitCapacityType), new[] { 0.001, 0.06, 3.6, 0.003785411784, 0.2271247, 1, 60, 3600, 1.699011 } },
            { typeof(MeasureUnitSoundPowerType), new double[] { 1 } },
        };

        /// <summary>
        /// Value times the size of the source unit over the size of the target: from an entry of
        /// 1000 to one of 1, 2 becomes 2000. Enum values must index the arrays, and an enum type
        /// without an entry throws KeyNotFoundException.
        /// </summary>
        public double convertMeasure<TEnum>(double value, TEnum from, TEnum to) where TEnum : struct
        {
            if (from.Equals(to))
                return value;
            // Temperature scales have offsets, so they go through Celsius instead of a factor: 68
            // °F gives 20 °C and 293.15 K.
            if (typeof(TEnum) == typeof(MeasureUnitTemperatureType))
                return FromCelsius(ToCelsius(value, (MeasureUnitTemperatureType)(object)from), (MeasureUnitTemperatureType)(object)to);

            double[] f = factors[typeof(TEnum)];
            return value * f[Convert.ToInt32(from)] / f[Convert.ToInt32(to)];
        }

        private static double ToCelsius(double value, MeasureUnitTemperatureType unit)
        {
            if (unit == MeasureUnitTemperatureType.Fahrenheit) return (value - 32) / 1.8;
            if (unit == MeasureUnitTemperatureType.Kelvin) return value - 273.15;
            return value;
        }

        private static double FromCelsius(double value, MeasureUnitTemperatureType unit)
        {
            if (unit == MeasureUnitTemperatureType.Fahrenheit) return value * 1.8 + 32;
            if (unit == MeasureUnitTemperatureType.Kelvin) return value + 273.15;
            return value;
        }
    }
}
