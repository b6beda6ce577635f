using System;
using System.Collections.Generic;
using R = UnitsConversion.Resources.Units;

namespace UnitsConversion
{
	/// <summary>
	/// Table of units and of the conversions between them, used by <see cref="Unit"/>.
	/// </summary>
	public abstract class UnitTable {
		public abstract IConverter GetConversion(int srcCode, int destCode);
		public abstract string GetUnitName(int unitCode);
		public abstract string GetUnitSymbol(int unitCode);
		public abstract string GetUnitPlural(int unitCode);
		public abstract string GetUnitFormat(int unitCode);
		public abstract bool IsKnownUnit(int unitCode);

		/// <summary>
		/// Converts <paramref name="unit"/> into a new unit of code <paramref name="destCode"/>.
		/// </summary>
		public Unit Convert(Unit unit, int destCode) {
			return new Unit(destCode, GetConversion(unit.UnitCode, destCode).Convert(unit.FullValue), this);
		}

		#region Tables of the Unit quantities (codes of the Unit enums)
		public static readonly UnitTable EfficiencyTable = new QuantityTable()
			.Add(1, "Watt per watt", "W/W", "Watts per watt", "0.00", 1)
			.Add(2, "Kilowatt per kilowatt", "kW/kW", "Kilowatts per kilowatt", "0.00", 1)
			.Add(3, "Btu per watt hour", "Btu/Wh", "Btu per watt hour", "0.00", 0.29307107)
			.Add(4, "Kilowatt per ton of refrigeration", "kW/TR", "Kilowatts per ton of refrigeration", "0.00", 3.51685284, 0, -1);

		public static readonly UnitTable FlowMassTable = new QuantityTable()
			.Add(1, "Kilogram per second", "kg/s", "Kilograms per second", "0.00", 1)
			.Add(2, "Pound per second", "lb/s", "Pounds per second", "0.00", 0.45359237);

		public static readonly UnitTable FlowRateTable = new QuantityTable()
			.Add(1, "Cubic meter per hour", "m³/h", "Cubic meters per hour", "0.00", 1)
			.Add(2, "Cubic meter per minute", "m³/min", "Cubic meters per minute", "0.00", 60)
			.Add(3, "Cubic meter per second", "m³/s", "Cubic meters per second", "0.000", 3600)
			.Add(4, "Liter per hour", "l/h", "Liters per hour", "0", 0.001)
			.Add(5, "Liter per minute", "l/min", "Liters per minute", "0.0", 0.06)
			.Add(6, "Liter per second", "l/s", "Liters per second", "0.00", 3.6)
			.Add(7, "US gallon per hour", "gph", "US gallons per hour", "0", 0.003785411784)
			.Add(8, "US gallon per minute", "gpm", "US gallons per minute", "0.0", 0.22712470704)
			.Add(9, "US gallon per second", "gps", "US gallons per second", "0.00", 13.6274824224)
			.Add(10, "Cubic foot per hour", "cfh", "Cubic feet per hour", "0", 0.028316846592)
			.Add(11, "Cubic foot per minute", "cfm", "Cubic feet per minute", "0", 1.69901079552)
			.Add(12, "Cubic foot per second", "cfs", "Cubic feet per second", "0.00", 101.9406477312);

		public static readonly UnitTable FoulingTable = new QuantityTable()
			.Add(1, "Square meter kelvin per watt", "m²K/W", "Square meters kelvin per watt", "0.000000", 1)
			.Add(2, "Square meter kelvin per kilowatt", "m²K/kW", "Square meters kelvin per kilowatt", "0.000", 0.001)
			.Add(3, "Hour square foot fahrenheit per Btu", "h·ft²·°F/Btu", "Hours square feet fahrenheit per Btu", "0.00000", 0.1761101838);

		public static readonly UnitTable LengthTable = new QuantityTable()
			.Add(1, R.Meter, "m", R.Meters, "0.00", 1)
			.Add(2, R.Kilometer, "km", R.Kilometers, "0.000", 1000)
			.Add(3, R.Centimeter, "cm", R.Centimeters, "0.0", 0.01)
			.Add(4, R.Milimeter, "mm", R.Milimeters, "0", 0.001)
			.Add(5, R.Mile, "mi", R.Miles, "0.000", 1609.344)
			.Add(6, R.Yard, "yd", R.Yards, "0.00", 0.9144)
			.Add(7, R.Foot, "ft", R.Feet, "0.0", 0.3048)
			.Add(8, R.Inch, "in", R.Inches, "0.00", 0.0254);

		public static readonly UnitTable PowerTable = new QuantityTable()
			.Add(1, "Watt", "W", "Watts", "0", 1)
			.Add(2, "Kilowatt", "kW", "Kilowatts", "0.00", 1000)
			.Add(3, "Megawatt", "MW", "Megawatts", "0.000", 1e6)
			.Add(4, "Ton of refrigeration", "TR", "Tons of refrigeration", "0.00", 3516.8528421)
			.Add(5, "Btu per hour", "Btu/h", "Btu per hour", "0", 0.29307107)
			.Add(6, "Kilocalorie per hour", "kcal/h", "Kilocalories per hour", "0", 1.163)
			.Add(7, "Megacalorie per hour", "Mcal/h", "Megacalories per hour", "0.000", 1163);

		public static readonly UnitTable PressureTable = new QuantityTable()
			.Add(1, "Pascal", "Pa", "Pascals", "0", 1)
			.Add(2, "Kilopascal", "kPa", "Kilopascals", "0.0", 1000)
			.Add(3, "Meter of water column", "mWC", "Meters of water column", "0.00", 9806.65)
			.Add(4, "Millimeter of water column", "mmWC", "Millimeters of water column", "0", 9.80665)
			.Add(5, "Pound per square inch", "psi", "Pounds per square inch", "0.0", 6894.757293168)
			.Add(6, "Bar", "bar", "Bars", "0.00", 100000)
			.Add(7, "Atmosphere", "atm", "Atmospheres", "0.00", 101325)
			.Add(8, "Inch of water column", "inWC", "Inches of water column", "0.00", 249.08891)
			.Add(9, "Foot of water", "ftWC", "Feet of water", "0.00", 2989.06692);

		public static readonly UnitTable RevolutionTable = new QuantityTable()
			.Add(1, "Revolution per second", "rps", "Revolutions per second", "0.0", 1)
			.Add(2, "Revolution per minute", "rpm", "Revolutions per minute", "0", 1.0 / 60);

		public static readonly UnitTable SpeedTable = new QuantityTable()
			.Add(1, "Meter per second", "m/s", "Meters per second", "0.00", 1)
			.Add(2, "Kilometer per hour", "km/h", "Kilometers per hour", "0.0", 1 / 3.6)
			.Add(3, "Knot", "kn", "Knots", "0.0", 1852.0 / 3600)
			.Add(4, "Mile per hour", "mph", "Miles per hour", "0.0", 0.44704);

		/// <summary>Temperatures in Celsius: C = Factor*x + Deltha. Code 4 is a difference of temperature in kelvin.</summary>
		public static readonly UnitTable TemperatureTable = new QuantityTable()
			.Add(1, R.Celcius, "°C", R.PCelsius, "0.0", 1)
			.Add(2, R.Kelvin, "K", R.PKlevin, "0.0", 1, -273.15)
			.Add(3, R.Fahrenheit, "°F", R.PFahrenheit, "0.0", 5.0 / 9, -160.0 / 9)
			.AddDifference(4, "Delta temperature", "K", "Delta temperatures", "0.0");

		public static readonly UnitTable TemperatureDiffTable = new QuantityTable()
			.Add(1, R.Celcius, "°C", R.PCelsius, "0.0", 1)
			.Add(2, R.Kelvin, "K", R.PKlevin, "0.0", 1)
			.Add(3, R.Fahrenheit, "°F", R.PFahrenheit, "0.0", 5.0 / 9);

		public static readonly UnitTable VolumeTable = new QuantityTable()
			.Add(1, R.Liter, "l", R.Liters, "0.0", 0.001)
			.Add(2, "Cubic meter", "m³", "Cubic meters", "0.000", 1)
			.Add(3, R.USGallon, "gal", R.PUSGallon, "0.0", 0.003785411784)
			.Add(4, "Cubic foot", "ft³", "Cubic feet", "0.00", 0.028316846592);

		public static readonly UnitTable WeightTable = new QuantityTable()
			.Add(1, R.Kilogram, "kg", R.Kilograms, "0.0", 1)
			.Add(2, R.Gram, "g", R.Grams, "0", 0.001)
			.Add(3, R.Miligram, "mg", R.Miligrams, "0", 1e-6)
			.Add(4, R.Pound, "lb", R.Pounds, "0.0", 0.45359237)
			.Add(5, R.Ounce, "oz", R.Ounces, "0.0", 0.028349523125);
		#endregion

		/// <summary>
		/// Units of one quantity, each given by its value in the table's reference unit: Factor*x^Pow + Deltha.
		/// Every pair of units, a unit with itself included, gets its conversion.
		/// </summary>
		private class QuantityTable : BasicUnitTable {
			private readonly Dictionary<int, double[]> dic_Reference = new Dictionary<int, double[]>();

			internal QuantityTable Add(int code, string name, string symbol, string plural, string format, double factor, double deltha = 0, double pow = 1) {
				AddUnit(code, name, symbol, plural, format);
				dic_Reference[code] = new[] { factor, deltha, pow };
				foreach (KeyValuePair<int, double[]> other in dic_Reference) {
					AddConversion(code, other.Key, Between(dic_Reference[code], other.Value));
					AddConversion(other.Key, code, Between(other.Value, dic_Reference[code]));
				}
				return this;
			}

			/// <summary>
			/// Adds a difference of temperature: it converts to every unit by that unit's factor, with no offset.
			/// </summary>
			internal QuantityTable AddDifference(int code, string name, string symbol, string plural, string format) {
				AddUnit(code, name, symbol, plural, format);
				AddConversion(code, code, new LinearConverter(1, 0));
				foreach (KeyValuePair<int, double[]> other in dic_Reference)
					AddConversion(code, other.Key, new LinearConverter(1 / other.Value[0], 0));
				return this;
			}

			private static Converter Between(double[] src, double[] dest) {
				// dest = ((Fs*x^Ps + Ds - Dd)/Fd)^Pd; offsets only stand with Pow 1.
				double factor = Math.Pow(src[0] / dest[0], dest[2]);
				if (src[2] * dest[2] < 0)
					return new PowLinearConverter(factor, -1);
				return new LinearConverter(factor, (src[1] - dest[1]) / dest[0]);
			}
		}
	}
}
