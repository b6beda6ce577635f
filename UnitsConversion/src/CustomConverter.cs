using System;
using System.Xml;
namespace UnitsConversion
{
	/// <summary>
	/// Custom converter class.
	/// </summary>
	public abstract class CustomConverter : Converter {
		/// <summary>
		/// Xml initialization implementation.
		/// </summary>
		/// <param name="element">Xml element of <see cref="XmlUnitTable"/> custom section.</param>
		public abstract void XmlInitialize(XmlElement element);
	}
}
