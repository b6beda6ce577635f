using System;
using System.Collections.Generic;

namespace UnitsConversion
{
	/// <summary>
	/// Universal unit conversion table. Provides all basic class inheritients.
	/// </summary>
	/// <remarks><para>This class provides all base functional. This class is used for creation of tables of conversion the all own units. To add conversion to your own class the <see cref="AddConversion(int, int, Converter)"/> method is used. It is also necessary to use <see cref="AddUnit(int, string, string, string, string)"/>method to add own unit representation in your own class.</para></remarks>
	public abstract class BasicUnitTable : UnitTable {
		#region Private and Protected Fields

		/// <summary>
		/// <para>The field stores a table of units where it is possible to find name, symbol, plural name, code identifier (representation of int) and output format.</para>
		/// </summary>
		protected Dictionary<int, UnitSpec> dic_Units = new Dictionary<int, UnitSpec>();

		/// <summary>
		/// <para>The field stores a table of conversion elements. The key is built from the source and destination unit codes (see <see cref="FormatKey"/>).</para>
		/// </summary>
		protected Dictionary<string, IConverter> dic_ConversionTable = new Dictionary<string, IConverter>();

		/// <summary>
		/// Initializes a new instance of the <see cref="BasicUnitTable"/> class.
		/// </summary>
		protected BasicUnitTable() {
		}
		#endregion

		#region Protected Methods

		/// <summary>
		/// Adds new unit to the table.
		/// </summary>
		/// <remarks>
		/// <para>The methoid adds new unit to the common list of units, used during conversion.</para>
		/// <para>To add new units have to create new class that inherits this abstract class.</para>
		/// </remarks>
		/// <param name="unitCode">unit id number.</param>
		/// <param name="Name">Unit name.</param>
		/// <param name="Symbol">unit symbol (acronym).</param>
		/// <param name="Plural">Unit plural name.</param>
		/// <param name="Format">Unit output format.</param>
		protected void AddUnit(int unitCode, string Name, string Symbol, string Plural, string Format) {
			// A duplicate code is rejected, so a table can define each unit only once. The first
			// definition is never replaced.
			if (dic_Units.ContainsKey(unitCode))
				throw (new DuplicatedUnitException());
			UnitSpec unitSpec;
			unitSpec.Code = unitCode;
			unitSpec.Name = Name;
			unitSpec.Symbol = Symbol;
			unitSpec.Plural = Plural;
			unitSpec.Format = Format;
			// The code is stored both as the key and inside the spec. Keep both in step if this is
			// changed.
			dic_Units[unitCode] = unitSpec;
		}

		/// <summary>
		/// Adds new conversion equation to the common conversion table.
		/// </summary>
		/// <remarks>When you inherit from this class to create unit tables, you are only should to create new units and conversion equations used to convert units. If the converter allows inversion and no reverse conversion is present yet, the inverse conversion is added too.</remarks>
		/// <param name="srcCode">Source unit id value.</param>
		/// <param name="destCode">Destination unit id value.</param>
		/// <param name="Converter">Converter equation that is used for conversion.</param>
		protected void AddConversion(int srcCode, int destCode, Converter Converter) {
			// An existing converter for this direction is replaced. The unit codes are not checked
			// against dic_Units, so a conversion can be added before its units or without them.
			dic_ConversionTable[FormatKey(srcCode, destCode)]=Converter;
			// The derived inverse goes in only when the reverse key is still empty. An explicit
			// reverse added earlier is kept, while one added later replaces the derived inverse.
			if ((!dic_ConversionTable.ContainsKey(FormatKey(destCode, srcCode))) && (Converter.AllowInverse == true)) {
				// Each read of Inverse creates a new converter, and that instance is the one
				// stored here.
				dic_ConversionTable[FormatKey(destCode, srcCode)]=Converter.Inverse;
			}
		}
		#endregion

		#region Private, Internal Methods
		/// <summary>
		/// Converts indicies of source unit and destination unit into conversion table key.	
		/// </summary>
		/// <param name="srcCode">Source unit id value.</param>
		/// <param name="destCode">Destination unit id value.</param>
		/// <returns>Returns a string with unit id pair, suitable for conversion table key.</returns>
		protected static string FormatKey(int srcCode, int destCode) {
			// Example: codes 3 and 12 give "3:12". The separator keeps pairs 1,23 and 12,3 apart.
			return (srcCode.ToString() + ":" + destCode.ToString());
		}

		/// <summary>
		/// Returns conversion equation (<see cref="Converter"/> object) that is used to convert value from source unit to destination unit.
		/// </summary>
		/// <param name="srcCode">Source unit id value.</param>
		/// <param name="destCode">Destination unit id value.</param>
		/// <returns>Returns conversion equation (<see cref="Converter"/> object) that is used to convert value from source unit to destination unit.</returns>
		public override IConverter GetConversion(int srcCode, int destCode) {
			// Only direct pairs are looked up, with no chaining through other units. Even a
			// conversion from a unit to itself throws unless a key such as "5:5" was added.
			if (!dic_ConversionTable.ContainsKey(FormatKey(srcCode, destCode)))
				throw(new NoAvailableConversionException());
			return dic_ConversionTable[FormatKey(srcCode, destCode)];
		}

		/// <summary>
		/// Returns name of unit <paramref name="unitCode"/>.
		/// </summary>
		/// <param name="unitCode">Unit code id.</param>
		/// <returns>Returns name of unit <paramref name="unitCode"/>.</returns>
		public override string GetUnitName(int unitCode){
			// Every lookup by code throws UnknownUnitException for a code that was never added.
			// None of them returns null.
			if (!dic_Units.ContainsKey(unitCode))
				throw(new UnknownUnitException());
			return dic_Units[unitCode].Name;
		}

		/// <summary>
		/// Returns symbol of unit <paramref name="unitCode"/>.
		/// </summary>
		/// <param name="unitCode">Unit code id.</param>	
		/// <returns>Returns symbol of unit <paramref name="unitCode"/>.</returns>
		public override string GetUnitSymbol(int unitCode){
			if (!dic_Units.ContainsKey(unitCode))
				throw(new UnknownUnitException());
			return dic_Units[unitCode].Symbol;
		}

		/// <summary>
		/// Returns plural name of unit <paramref name="unitCode"/>.
		/// </summary>
		/// <param name="unitCode">Unit code id.</param>
		/// <returns>Returns plural name of unit <paramref name="unitCode"/>.</returns>
		public override string GetUnitPlural(int unitCode) {
			if (!dic_Units.ContainsKey(unitCode))
				throw(new UnknownUnitException());
			return dic_Units[unitCode].Plural;
		}

		/// <summary>
		/// Returns output format of unit <paramref name="unitCode"/>.
		/// </summary>
		/// <param name="unitCode">Unit code id.</param>
		/// <returns>Returns output format of unit <paramref name="unitCode"/>.</returns>
		public override string GetUnitFormat(int unitCode) {
			if (!dic_Units.ContainsKey(unitCode))
				throw(new UnknownUnitException());
			return dic_Units[unitCode].Format;
		}

		/// <summary>
		/// Returns <see langword="true"/> if unit with unit code <paramref name="unitCode"/> is exists in <see cref="BasicUnitTable"/>, otherwise return <see langword="false"/>.
		/// </summary>
		/// <param name="unitCode">Unit code for searching.</param>
		/// <returns>Returns <see langword="true"/> if unit with unit code <paramref name="unitCode"/> is exists in <see cref="BasicUnitTable"/>, otherwise return <see langword="false"/>.</returns>
		public override bool IsKnownUnit(int unitCode) {
			// This is the only query that does not throw for an unknown code, so callers can check
			// first.
			return dic_Units.ContainsKey(unitCode);
		}
		#endregion

		#region protected struct UnitSpec
		/// <summary>
		/// Storing unit information.
		/// </summary>
		protected struct UnitSpec {
			/// <summary>
			///  Unit code identifier of this unit.
			/// </summary>
			public int Code;

			/// <summary>
			/// Unit name.
			/// </summary>
			public string Name;

			/// <summary>
			/// Unit symbol (acronym).
			/// </summary>
			public string Symbol;

			/// <summary>
			/// Unit plural name.
			/// </summary>
			public string Plural;

			/// <summary>
			/// Unit output format.
			/// </summary>
			public string Format;
		}
		#endregion
	}
}
