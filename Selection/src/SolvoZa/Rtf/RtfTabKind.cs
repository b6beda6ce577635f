using System;

namespace SolvoZa.Rtf
{
	/// <summary>
	/// Indicates the RTF tab stop type.
	/// </summary>
	[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
	public enum RtfTabKind
	{
		/// <summary>
		/// Tab is a standard tab stop.
		/// </summary>
		Normal = 0,
		/// <summary>
		/// Tab is a flush right tab stop.
		/// </summary>
		[RtfControlWord("tqr")]
		FlushRight = 1,
		/// <summary>
		/// Tab is a center tab stop.
		/// </summary>
		[RtfControlWord("tqc")]
		Centered = 2,
		/// <summary>
		/// Tab is a decimal tab stop.
		/// </summary>
		[RtfControlWord("tqdec")]
		Decimal = 3
	}
}
