using System;
using System.IO;
using System.Xml;

namespace UnitsConversion
{
	/// <summary>
	/// Unit conversion table prepared from externally stored in an XML file data.
	/// </summary>
	/// <remarks>Class supports following features:
	/// <list type="bullet">
	///		<item>
	///			<description>units storing</description>
	///		</item>
	///		<item>
	///			<description>conversions between units</description>
	///		</item>
	///		<item>
	///			<description>applying derived from <see cref="CustomConverter"/> class custom conversions</description>
	///		</item>
	/// </list>
	/// Here is a sample of units definition and conversions:
	/// <example>
	///		<![CDATA[
	///		<UnitTable>
	///			<Units>
	///				<Unit name="Meter" symbol="m" plural="Meters" format="##0" code="0" />
	///				<Unit name="Kilometer" symbol="km" plural="Kilometers" format="##0.000" code="1" />
	///			</Units>
	///			<Conversions>
	///				<Linear srcCode="0" destCode="1" factor="0.001" deltha="20.0" />
	///				<PowLinear srcCode="0" destCode="2" factor="0.001" pow="1.1" />
	///				<Decibel srcCode="0" destCode="3" reference="0.001" />
	///				<Custom srcCode="3" destCode="1" typeName="Custom.CustomConverter">
	///					<Steps>
	///						<Step upValue="10.0" k1="1.25" k2="1.5" />
	///						<Step upValue="20.0" k1="2.25" k2="3.5" />
	///					</Steps>
	///				</Custom>
	/// </Conversions>
	///		</UnitTable>
	///		]]>
	/// </example>
	/// Class reads information from XML file on its initial loading.
	/// External data format is flexible enough to update units and conversions on demand, what doesn't need any
	/// code recompiling. This is the main goal (feature) of this class - to split data from engine to get the way of runtime modification without changing originally compiled code.
	/// This class also support custom conversions, which can be defined via user derived from <see cref="CustomConverter"/> class.
	/// </remarks>
	public class XmlUnitTable : BasicUnitTable {
		#region Toolbox
		/// <summary>
		/// IFormatProvider used during Convert initialization.
		/// </summary>
		private static System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("");

		/// <summary>
		/// Default "UnitTable" element name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ELEMENT_UNITTABLE = "UnitTable";

		/// <summary>
		/// Default "Units" element name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ELEMENT_UNITS = "Units";

		/// <summary>
		/// Default "Unit" element name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ELEMENT_UNIT = "Unit";

		/// <summary>
		/// Default "Conversions" element name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ELEMENT_CONVERSIONS = "Conversions";

		/// <summary>
		/// Default "Converter" element name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ELEMENT_CONVERSION = "Converter";

		/// <summary>
		/// Default "Linear" element name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ELEMENT_LINEAR = "Linear";

		/// <summary>
		/// Default "PowLinear" element name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ELEMENT_POWLINEAR = "PowLinear";

		/// <summary>
		/// Default "Decibel" element name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ELEMENT_DECIBEL = "Decibel";

		/// <summary>
		/// Default "Custom" element name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ELEMENT_CUSTOM = "Custom";

		/// <summary>
		/// Default "name" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_NAME = "name";

		/// <summary>
		/// Default "symbol" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_SYMBOL = "symbol";

		/// <summary>
		/// Default "plural" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_PLURAL = "plural";

		/// <summary>
		/// Default "format" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_FORMAT = "format";

		/// <summary>
		/// Default "code" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_CODE = "code";

		/// <summary>
		/// Default "factor" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_FACTOR = "factor";

		/// <summary>
		/// Default "pow" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_POW = "pow";

		/// <summary>
		/// Default "deltha" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_DELTHA = "deltha";

		/// <summary>
		/// Default "typeName" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_TYPENAME = "typeName";

		/// <summary>
		/// Default "srcCode" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_SRCCODE = "srcCode";

		/// <summary>
		/// Default "destCode" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_DESTCODE = "destCode";

		/// <summary>
		/// Default "reference" atribute name, used by this class for initialization from an XML file.
		/// </summary>
		public const string ATTRIBUTE_REFERENCE = "reference";
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlUnitTable"/> class.
		/// </summary>
		/// <param name="stream">The stream of XML file.</param>
		public XmlUnitTable(Stream stream) {
			// Loading errors from XmlDocument, such as malformed XML or a missing file, are passed
			// to the caller unwrapped.
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the file are not fetched
			// during loading.
			doc.XmlResolver = null;
			doc.Load(stream);
			// If the root element is not named UnitTable, the indexer returns null and Initialize
			// fails on it.
			Initialize(doc[ELEMENT_UNITTABLE]);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlUnitTable"/> class.
		/// </summary>
		/// <param name="fileName">Filename of XML file.</param>
		public XmlUnitTable(string fileName) {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(fileName);
			Initialize(doc[ELEMENT_UNITTABLE]);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlUnitTable"/> class.
		/// </summary>
		/// <param name="units"><see cref="XmlElement"/> object of document loaded explicitly.</param>
		public XmlUnitTable(XmlDocument units) {
			// This document was loaded by the caller, so its resolver settings are the caller's.
			Initialize(units[ELEMENT_UNITTABLE]);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlUnitTable"/> class.
		/// </summary>
		/// <param name="unitTableElement">Unit table <see cref="XmlElement"/> object.</param>
		private void Initialize(XmlElement unitTableElement) {
			//Loading units
			foreach (XmlElement element in (unitTableElement[ELEMENT_UNITS]).ChildNodes) {
				// Units are loaded before conversions. A missing Units or Conversions element
				// gives null here and the loop throws. Every child must be an element, so an XML
				// comment inside either list makes the cast fail.
				int unitCode;
				string unitName, unitSymbol, unitPlural, unitFormat;
				CreateUnit(element, out unitCode, out unitName, out unitSymbol, out unitPlural, out unitFormat);
				// A repeated code in the file throws DuplicatedUnitException unwrapped. Loading
				// stops there, with earlier units already added.
				AddUnit(unitCode, unitName, unitSymbol, unitPlural, unitFormat);
			}
			//Loading conversions
			foreach (XmlElement element in (unitTableElement[ELEMENT_CONVERSIONS]).ChildNodes) {
				int srcCode, destCode;
				// This throws ConversionCreationException for a bad or unknown element.
				// Conversions read before it stay in the table.
				Converter con = CreateConversion(element, out srcCode, out destCode);
				// File order matters. A later element for the same pair overwrites the earlier
				// one, and an explicit reverse listed after its forward element replaces the
				// derived inverse.
				AddConversion(srcCode, destCode, con);
			}
		}
		#endregion

		#region XmlInitialization methods
		/// <summary>
		/// Static function that gets unit table descripion element <paramref name="unitElement"/> and returns value of kind of data type.
		/// </summary>
		/// <param name="unitElement"><see cref="XmlElement"/> object used during initialization process.</param>
		/// <param name="unitCode">Representative unit value of unitCode.</param>
		/// <param name="unitName">Representative unit value of unitName.</param>
		/// <param name="unitSymbol">Representative unit value of unitSymbol.</param>
		/// <param name="unitPlural">Representative unit value of unitPlural.</param>
		/// <param name="unitFormat">Representative unit value of unitFormat.</param>
		protected static void CreateUnit(XmlElement unitElement, out int unitCode, out string unitName, out string unitSymbol, out string unitPlural, out string unitFormat) {
			try {
				// plural is optional and falls back to name. If both are missing, the null access
				// is wrapped below like any other missing attribute.
				unitPlural = unitElement.Attributes[ATTRIBUTE_PLURAL] != null ? unitElement.Attributes[ATTRIBUTE_PLURAL].Value : unitElement.Attributes[ATTRIBUTE_NAME].Value;
				// This is parsed with the current culture and must be an integer. name, symbol and
				// format are required, and code is parsed before they are read.
				unitCode = Int32.Parse(unitElement.Attributes[ATTRIBUTE_CODE].Value);
				unitName = unitElement.Attributes[ATTRIBUTE_NAME].Value;
				unitSymbol = unitElement.Attributes[ATTRIBUTE_SYMBOL].Value;
				unitFormat = unitElement.Attributes[ATTRIBUTE_FORMAT].Value;
			} catch (Exception exc) {
				throw new UnitCreationException(Resources.Errors.UnitTagError, exc);
			}
		}

		/// <summary>
		/// Conversion function that gets unit table descripion element <paramref name="ConversionElement"/> and returns value of kind of data type.
		/// </summary>
		/// <param name="ConversionElement"><see cref="XmlElement"/> object used during initialization process/</param>
		/// <param name="srcCode">Source unit code used to returning int value of element.</param>
		/// <param name="destCode">Destination unit code used to returning int value of element.</param>
		/// <returns>Returns a conversion tag.</returns>
		protected static Converter CreateConversion(XmlElement ConversionElement, out int srcCode, out int destCode) {
			Converter converter = null;
			try {
				// Both codes are parsed before the element name is examined, so every conversion
				// element needs them, whatever its kind.
				srcCode = Int32.Parse(ConversionElement.Attributes[ATTRIBUTE_SRCCODE].Value);
				destCode = Int32.Parse(ConversionElement.Attributes[ATTRIBUTE_DESTCODE].Value);
			} catch (Exception exc) {
				throw new ConversionCreationException(Resources.Errors.ConversionTagError, exc);
			}
			//Linear Unit
			if (ConversionElement.Name == ELEMENT_LINEAR) {
				try {
					// ci is built from the empty culture name, which is the invariant culture, so
					// "0.001" parses the same on every machine. A missing factor means 1 and a
					// missing deltha means 0.
					double factor = (ConversionElement.Attributes[ATTRIBUTE_FACTOR] == null ? 1.0 : Double.Parse(ConversionElement.Attributes[ATTRIBUTE_FACTOR].Value, ci));
					double deltha = (ConversionElement.Attributes[ATTRIBUTE_DELTHA] == null ? 0.0 : Double.Parse(ConversionElement.Attributes[ATTRIBUTE_DELTHA].Value, ci));
					converter = new LinearConverter(factor, deltha);
				} catch (Exception exc) {
					throw new ConversionCreationException(Resources.Errors.ConversionTagError, exc);
				}
			}
			//PowLinear Unit
			if (ConversionElement.Name == ELEMENT_POWLINEAR) {
				try {
					double factor = (ConversionElement.Attributes[ATTRIBUTE_FACTOR] == null ? 1.0 : Double.Parse(ConversionElement.Attributes[ATTRIBUTE_FACTOR].Value, ci));
					double pow = (ConversionElement.Attributes[ATTRIBUTE_POW] == null ? 1.0 : Double.Parse(ConversionElement.Attributes[ATTRIBUTE_POW].Value, ci));
					// A zero factor throws ArgumentException in the constructor, and it is wrapped
					// here. A missing pow means 1.
					converter = new PowLinearConverter(factor, pow);
				} catch (Exception exc) {
					throw new ConversionCreationException(Resources.Errors.ConversionTagError, exc);
				}
			}
			//Decibel Unit
			if (ConversionElement.Name == ELEMENT_DECIBEL) {
				try {
					// reference has no default and must be present. Zero is accepted, because this
					// constructor does not check it.
					converter = new DecibelConverter(Double.Parse(ConversionElement.Attributes[ATTRIBUTE_REFERENCE].Value, ci));
				} catch (Exception exc) {
					throw new ConversionCreationException(Resources.Errors.ConversionTagError, exc);
				}
			}
			//Custom Unit
			if (ConversionElement.Name == ELEMENT_CUSTOM) {
				try {
					// Use the utilities shared class to instantate an instance from a string type name.
					converter = (Converter)Utilities.CreateInstance(ConversionElement.Attributes[ATTRIBUTE_TYPENAME].Value);
					// Only CustomConverter types read their settings from the element. Other
					// converter types are used in their default state.
					if (converter is CustomConverter) {
						((CustomConverter)converter).XmlInitialize(ConversionElement);
					}
				} catch (Exception exc) {
					throw new ConversionCreationException(Resources.Errors.ConversionTagError, exc);
				}
			}
			// An unrecognised element name leaves converter null. The exception thrown then has no
			// message and no inner exception.
			if (converter == null)
				throw new ConversionCreationException();
			return converter;
		}
		#endregion
	}
}
