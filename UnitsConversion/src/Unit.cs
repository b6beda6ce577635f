using System;
namespace UnitsConversion {
	/// <summary>
	/// Class for unit manipulating.
	/// </summary>
	public class Unit {
		/// <summary>
		/// Overrided Object.ToString.
		/// </summary>
		/// <returns>Formated string of the value.</returns>
		public override string ToString() {
			// This formats the rounded Value, not FullValue. The table lookup throws
			// UnknownUnitException if the code is not in the table.
			return Value.ToString(UnitFormat);
		}

		/// <summary>
		/// Overrided Object.ToString.
		/// </summary>
		/// <param name="format">String value format used to convert the value. (See <see cref="double.ToString(string)"/>)</param>
		/// <returns>Formated string of the value.</returns>
		public virtual string ToString(string format) {
			return Value.ToString(format);
		}

		/// <summary>
		/// Overrided Object.ToString. Makes output string format with unit symbol.
		/// </summary>
		/// <param name="printSymbol">Whether unit string with unit postfix or not.</param>
		/// <returns>Formated string of the value.</returns>
		public virtual string ToString(bool printSymbol) {
			// The symbol is added after one space only when printSymbol is true. With false, the
			// result is the same as ToString().
			return Value.ToString(UnitFormat) + (printSymbol ? " " + UnitSymbol : "");
		}

		/// <summary>
		/// Converts the value of the current <see cref="Unit"/> object to its equivalent string representation using the specified format.
		/// </summary>
		/// <param name="format">A numeric format string (See <see cref="double.ToString(string)"/>). </param>
		/// <param name="printSymbol"> A bool variable indicates whether unit string with unit postfix or not.</param>
		/// <returns>A string containig numeric format.</returns>
		public virtual string ToString(string format, bool printSymbol) {
			return Value.ToString(format) + (printSymbol ? " " + UnitSymbol : "");
		}

		/// <summary>
		/// Converts the value of the current <see cref="Unit"/> object to its equivalent string representation using the specified culture-specific format information.
		/// </summary>
		/// <param name="provider">An object that supplies culture-specific formatting information. (See <see cref="double.ToString(System.IFormatProvider)"/>)</param>
		/// <param name="printSymbol">A bool variable indicates whether unit string with unit postfix or not.</param>
		/// <returns>A string containig numeric format.</returns>
		public virtual string ToString(IFormatProvider provider, bool printSymbol) {
			// With a provider but no format, the unit's own format string is not applied. Only the
			// culture changes.
			return Value.ToString(provider) + (printSymbol ? " " + UnitSymbol : "");
		}

		/// <summary>
		/// Converts the value of the current <see cref="Unit"/> value to its equivalent string representation using the specified format and culture-specific format information.
		/// </summary>
		/// <param name="format">A numeric format string. (See <see cref="double.ToString(string,IFormatProvider)"/>)</param>
		/// <param name="provider">An object that supplies culture-specific formatting information. (See <see cref="double.ToString(string,IFormatProvider)"/>)</param>
		/// <param name="printSymbol">A bool variable indicates whether unit string with unit postfix or not.</param>
		/// <returns>A string containig numeric format.</returns>
		public virtual string ToString(string format, IFormatProvider provider, bool printSymbol) {
			return Value.ToString(format, provider) + (printSymbol ? " " + UnitSymbol : "");
		}

		/// <summary>
		/// Overrided System.Object.Equals.
		/// </summary>
		/// <param name="obj"><see cref="Unit"/> type object.</param>
		/// <returns>Returns true if <paramref name="obj"/> is <see cref="Unit"/> type and has equalent value.</returns>
		public override bool Equals(object obj) {
			if (!(obj is Unit))
				return false;
			// Equality looks at code and stored value only. The unit table is ignored, so units
			// from two different tables with the same code and value are equal.
			return unt_Value.Equals(((Unit)obj).unt_Value);
		}

		/// <summary>
		/// Overrided System.Object.GetHashCode.
		/// </summary>
		/// <returns>Hash code that implement System.Object.GetHashCode feature.</returns>
		public override int GetHashCode() {
			// This is consistent with Equals because both use the same UnitValue fields.
			return unt_Value.GetHashCode();
		}

		#region Public Subtypes
		/// <summary>
		/// Represents efficiency measure.
		/// </summary>
		public enum Efficiency {
			/// <summary>
			/// Watt per watt.
			/// </summary>
			WattPerWatt = 1,

			/// <summary>
			/// Kilowatt per kilowatt.
			/// </summary>
			KiloWattPerKiloWatt = 2,

			/// <summary>
			/// British thermal unit per watt.
			/// </summary>
			BtuPerWatt = 3,

			/// <summary>
			/// Kilowatt per ton of refrigeration.
			/// </summary>
			KiloWattPerTonOfRefrigeration = 4
		}

		/// <summary>
		/// Represents mass flow.
		/// </summary>
		public enum FlowMass {
			/// <summary>
			/// Mass flow kilogram and per second.
			/// </summary>
			KilogramPerSecond = 1,

			/// <summary>
			/// Mass flow pound and per second.
			/// </summary>
			PoundPerSecond = 2
		}

		/// <summary>
		/// Represents volumetric flow.
		/// </summary>
		public enum FlowRate {
			/// <summary>
			/// Flow rate cubic meter and per hour.
			/// </summary>
			CubicMeterPerHour = 1,

			/// <summary>
			/// Flow rate cubic meter and per minute.
			/// </summary>
			CubicMeterPerMinute = 2,

			/// <summary>
			/// Flow rate cubic meter and per second.
			/// </summary>
			CubicMeterPerSecond = 3,

			/// <summary>
			/// Flow rate liter and per hour.
			/// </summary>
			LiterPerHour = 4,

			/// <summary>
			/// Flow rate liter and per minute.
			/// </summary>
			LiterPerMinute = 5,

			/// <summary>
			/// Flow rate liter and per second.
			/// </summary>
			LiterPerSecond = 6,

			/// <summary>
			/// Flow rate US gallon and per hour.
			/// </summary>
			USGallonPerHour = 7,

			/// <summary>
			/// Flow rate US gallon and per minute.
			/// </summary>
			USGallonPerMinute = 8,

			/// <summary>
			/// Flow rate US gallon and per second.
			/// </summary>
			USGallonPerSecond = 9,

			/// <summary>
			/// Flow rate cubic foot and per hour.
			/// </summary>
			CubicFootPerHour = 10,

			/// <summary>
			/// Flow rate cubic foot and per minute.
			/// </summary>
			CubicFootPerMinute = 11,

			/// <summary>
			/// Flow rate cubic foot and per second.
			/// </summary>
			CubicFootPerSecond = 12
		}

		/// <summary>
		/// Represents the fouling factor.
		/// </summary>
		public enum Fouling {
			/// <summary>
			/// Fouling factor meter squared and degree Kelvin per watt.
			/// </summary>
			SquareMetersForKelvinPerWatt = 1,

			/// <summary>
			/// Fouling factor meter squared and degree Kelvin per kilowatt.
			/// </summary>
			SquareMetersForKelvinPerKiloWatt = 2,

			/// <summary>
			/// Fouling factor squared feet, degree Fahrenheit and hour per British thermal unit.
			/// </summary>
			HoursForSquareFeetForFahrenheitPerBtu = 3
		}

		/// <summary>
		/// Represents length.
		/// </summary>
		public enum Length {
			/// <summary>
			/// Length in meters.
			/// </summary>
			Meter = 1,

			/// <summary>
			/// Length in kilometers.
			/// </summary>
			Kilometer = 2,

			/// <summary>
			/// Length in centimeters.
			/// </summary>
			Centimeter = 3,

			/// <summary>
			/// Length in millimeters.
			/// </summary>
			Millimeter = 4,

			/// <summary>
			/// Length in miles.
			/// </summary>
			Mile = 5,

			/// <summary>
			/// Length in yards.
			/// </summary>
			Yards = 6,

			/// <summary>
			/// Length in feet.
			/// </summary>
			Foot = 7,

			/// <summary>
			/// Length in inches.
			/// </summary>
			Inch = 8
		}

		/// <summary>
		/// Represents power.
		/// </summary>
		public enum Power {
			/// <summary>
			/// Power in watts.
			/// </summary>
			Watt = 1,

			/// <summary>
			/// Power in kilowatts.
			/// </summary>
			KiloWatt = 2,

			/// <summary>
			/// Power in megawatts.
			/// </summary>
			MegaWatt = 3,

			/// <summary>
			/// Power in Tons of refrigerations.
			/// </summary>
			TonOfRefrigeration = 4,

			/// <summary>
			/// Power in British thermal unit per hour.
			/// </summary>
			BtuPerHour = 5,

			/// <summary>
			/// Power in kilocalories per hour.
			/// </summary>
			KilocaloriePerHour = 6,

			/// <summary>
			/// Power in megacalories per hour.
			/// </summary>
			MegacaloriePerHour = 7
		}

		/// <summary>
		/// Represents pressure.
		/// </summary>
		public enum Pressure {
			/// <summary>
			/// Pressure in pascals.
			/// </summary>
			Pascal = 1,

			/// <summary>
			/// Pressure in kilopascals.
			/// </summary>
			KiloPascal = 2,

			/// <summary>
			/// Pressure of meter of water column. This is roughly 9.8 Kilopascals.
			/// </summary>
			MeterOfWaterColumn = 3,
			
			/// <summary>
			/// Pressure of millimeter of water column.
			/// </summary>
			MillimeterOfWaterColumn = 4,

			/// <summary>
			/// Pressure in pounds-force per square inch.
			/// </summary>
			PoundPerSquareInch = 5,

			/// <summary>
			/// Pressure in unit of bar.
			/// </summary>
			Bar = 6,

			/// <summary>
			/// Pressure in unit of atmosphere.
			/// </summary>
			Atmosphere = 7,

			/// <summary>
			/// Pressure of inch of water column.
			/// </summary>
			InchOfWaterColumn = 8,

			/// <summary>
			/// Pressure of feet of water.
			/// </summary>
			FeetOfWater = 9
		}

		/// <summary>
		/// Represents number of revolutions per unit time.
		/// </summary>
		public enum Revolution {
			/// <summary>
			/// Number of revolutions (cycles) per second.
			/// </summary>
			RevolutionPerSecond = 1,

			/// <summary>
			/// Number of revolutions (cycles) per minute.
			/// </summary>
			RevolutionPerMinute = 2
		}

		/// <summary>
		/// Represents speed.
		/// </summary>
		public enum Speed {
			/// <summary>
			/// Speed in meters per second.
			/// </summary>
			MeterPerSecond = 1,

			/// <summary>
			/// Speed in kilometers per hour.
			/// </summary>
			KilometerPerHour = 2,

			/// <summary>
			/// Speed in knos.
			/// </summary>
			Knot = 3,

			/// <summary>
			/// Speed in miles per hours.
			/// </summary>
			MilePerHour = 4
		}

		/// <summary>
		/// Represents temperature.
		/// </summary>
		public enum Temperature {
			/// <summary>
			/// Degree Celsius.
			/// </summary>
			Celsius = 1,

			/// <summary>
			/// Degree Kelvin. (0 Degree Celsius = 273.15 Degree Kelvin)
			/// </summary>
			Kelvin = 2,

			/// <summary>
			/// Degree Fahrenheit. (0 Degree Celsius = 32.0 Degree Fahrenheit)
			/// </summary>
			Fahrenheit = 3,

			/// <summary>
			/// A difference of temperature in degrees Celsius (kelvin): it converts to the other units without their offsets.
			/// </summary>
			DeltaTemperature = 4
		}

		/// <summary>
		/// Represents a temperature difference.
		/// </summary>
		public enum TemperatureDiff {
			/// <summary>
			/// Degree Celsius.
			/// </summary>
			Celsius = 1,

			/// <summary>
			/// Degree Kelvin.
			/// </summary>
			Kelvin = 2,

			/// <summary>
			/// Degree Fahrenheit.
			/// </summary>
			Fahrenheit = 3
		}

		/// <summary>
		/// Represents volume.
		/// </summary>
		public enum Volume {
			/// <summary>
			/// Volume in liters.
			/// </summary>
			Liter = 1,

			/// <summary>
			/// Volume in cubic meters.
			/// </summary>
			CubicMeter = 2,

			/// <summary>
			/// Volume in US gallons.
			/// </summary>
			USGallon = 3,

			/// <summary>
			/// Volume in cubic feet.
			/// </summary>
			CubicFoot = 4
		}

		/// <summary>
		/// Represents weight/mass.
		/// </summary>
		public enum Weight {
			/// <summary>
			/// Weight in kilograms.
			/// </summary>
			Kilogram = 1,

			/// <summary>
			/// Weight in grams.
			/// </summary>
			Gram = 2,

			/// <summary>
			/// Weight in milligrams.
			/// </summary>
			Miligram = 3,

			/// <summary>
			/// Weight in pounds.
			/// </summary>
			Pound = 4,

			/// <summary>
			/// Weight in ounces.
			/// </summary>
			Ounce = 5
		}
		#endregion

		#region Private Fields
		/// <summary>
		/// Table of units that is used for unit manipulating.
		/// </summary>
		UnitTable tbl_UnitTable;

		/// <summary>
		/// Modifiable Unit Value.
		/// </summary>
		UnitValue unt_Value;
		#endregion

		#region Public Properties
		/// <summary>
		/// Table of units <see cref="UnitTable"/> that is used for unit manipulating. See derivaed classes for more information.
		/// </summary>
		public UnitTable UnitTable { get { return tbl_UnitTable; } }

		/// <summary>
		/// Gets the name of value unit.
		/// Value is taken from the unit table.
		/// </summary>
		public string UnitName { get { return tbl_UnitTable.GetUnitName(unt_Value.Code); } }

		/// <summary>
		/// Gets the symbol (acronym) of value unit.
		/// Value is taken from the unit table.
		/// </summary>
		public string UnitSymbol { get { return tbl_UnitTable.GetUnitSymbol(unt_Value.Code); } }

		/// <summary>
		/// Gets the plural name of value unit.
		/// Value is taken from the unit table.
		/// </summary>
		public string UnitPlural { get { return tbl_UnitTable.GetUnitPlural(unt_Value.Code); } }

		/// <summary>
		/// Gets the format type of value unit.
		/// Value is taken from the unit table.
		/// </summary>
		public string UnitFormat { get { return tbl_UnitTable.GetUnitFormat(unt_Value.Code); } }

		/// <summary>
		/// Gets the full value of unit without any round.
		/// Value is taken from <see cref="UnitValue"/> class.
		/// </summary>
		public double FullValue {
			// This reads and writes the stored double as it is. Use it when the rounding done by
			// Value must not lose precision.
			get {return unt_Value.Value; }
			set {unt_Value.Value = value; }
		}

		/// <summary>
		/// Gets the value of unit.
		/// </summary>
		/// <remarks>Value is taken from <see cref="UnitValue"/> class.</remarks>
		public double Value {
			// The rounding depends on the table format. Every read looks up the unit in the table
			// again.
			get { // Round Value with Format
				int digit = 0;
				try {
					// This counts the characters after the first '.' in the format. Example:
					// "##0.000" gives 3, so 12.34567 reads back as 12.346. An unknown code or a
					// null format throws here, and the catch below turns that into 0 digits.
					digit = UnitFormat.IndexOf(".") < 0 ? 0 : UnitFormat.Substring(UnitFormat.IndexOf(".") + 1).Length;
				} catch {
					digit = 0;
				}
				// Math.Round sends midpoints to the even digit. It throws
				// ArgumentOutOfRangeException for more than 15 digits, and that call is outside
				// the try.
				return Math.Round(unt_Value.Value, digit);
			}
			// The setter stores the value unrounded, so reading it back can return a different
			// number than was written.
			set {unt_Value.Value = value; }
		}

		/// <summary>
		/// Returns the value of unit.
		/// </summary>
		/// <remarks>Value is taken from <see cref="UnitValue"/> class.</remarks>
		public long Int64Value {
			get {
				// These are the raw bytes of the code and value, produced by the UnitValue cast,
				// not a numeric value.
				return (long)unt_Value;
			}
			set {
				// The new value is decoded into a local and its code is checked first. An unknown
				// code then throws before this unit changes.
				UnitValue newValue = (UnitValue)value;
				if (!tbl_UnitTable.IsKnownUnit(newValue.Code))
					throw (new UnknownUnitException());
				unt_Value = newValue;
			}
		}

		/// <summary>
		/// Gets or sets the unit code that identifies the unit (<see cref="BasicUnitTable"/> class).
		/// </summary>
		public int UnitCode { get { return unt_Value.Code; } set { if (!tbl_UnitTable.IsKnownUnit(value)) throw (new UnknownUnitException()); unt_Value.Code = value; } }
		#endregion

		#region Public Methods
		/// <summary>
		/// Converts the value using unit type identifier.
		/// </summary>
		/// <param name="destCode">Unit code that is used for conversion. (See <see cref="BasicUnitTable"/>)</param>
		/// <returns>New unit is the result of conversion.</returns>
		public Unit Convert(int destCode) {
			// The result comes from the table. This instance is passed as the source and keeps its
			// own code and value.
			return (tbl_UnitTable.Convert(this, destCode));
		}

		/// <summary>
		/// Converts the value using unit type identifier.
		/// </summary>
		/// <param name="unitValue">Unit value, that is used for conversion.</param>
		/// <param name="destCode">Unit code that is used for conversion. (See <see cref="BasicUnitTable"/>)</param>
		/// <returns>New unit is the result of conversion.</returns>
		public Unit Convert(double unitValue, int destCode) {
			// The stored value is overwritten before the table is asked, so this unit stays
			// changed even if the conversion throws.
			unt_Value.Value = unitValue;
			return (tbl_UnitTable.Convert(this, destCode));
		}

		/// <summary>
		/// Converts the value using unit type identifier.
		/// </summary>
		/// <param name="unitValue">Unit value, that is used for conversion.</param>
		/// <param name="srcCode">Source unit code that is used for conversion. (See <see cref="BasicUnitTable"/>)</param>
		/// <param name="destCode">Unit code that is used for conversion. (See <see cref="BasicUnitTable"/>)</param>
		/// <returns>New unit is the result of conversion.</returns>
		public Unit Convert(double unitValue, int srcCode, int destCode) {
			// Both fields are overwritten without the IsKnownUnit check that the UnitCode setter
			// does. The unit changes before the conversion runs.
			unt_Value.Code = srcCode;
			unt_Value.Value = unitValue;
			return (tbl_UnitTable.Convert(this, destCode));
		}
		#endregion

		#region Private, Internal, Protected Methods
		/// <summary>
		/// Initializes a new instance of the <see cref="Unit"/> class.
		/// </summary>
		/// <param name="table">Table of units <see cref="UnitTable"/>.</param>
		public Unit(UnitTable table) {
			// Code 1 matches the first member of every enum above. It is not checked against the
			// table, which may not define it.
			unt_Value.Code = 1; // default unit code
			unt_Value.Value = 0.0;
			tbl_UnitTable = table;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Unit"/> class.
		/// </summary>
		/// <param name="unitCode">Unit code that identifies the unit (<see cref="BasicUnitTable"/> class).</param>
		/// <param name="table">Table of units <see cref="UnitTable"/>.</param>
		public Unit(int unitCode, UnitTable table) {
			// Neither the code nor the table is checked here. An unknown code shows up later, when
			// a name, symbol or format is looked up.
			unt_Value.Code = unitCode;
			unt_Value.Value = 0.0;
			tbl_UnitTable = table;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Unit"/> class.
		/// </summary>
		/// <param name="unitCode">Unit code that identifies the unit (<see cref="BasicUnitTable"/> class).</param>
		/// <param name="unitValue">Unit value.</param>
		/// <param name="table">Table of units <see cref="UnitTable"/>.</param>
		public Unit(int unitCode, double unitValue, UnitTable table) {
			unt_Value.Code = unitCode;
			unt_Value.Value = unitValue;
			tbl_UnitTable = table;
		}
		#endregion
	}
}
