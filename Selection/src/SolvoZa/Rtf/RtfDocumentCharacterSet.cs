namespace SolvoZa.Rtf
{
	/// <summary>
	/// Indicates the character set of an RTF document.
	/// </summary>
	[RtfEnumAsControlWord(RtfEnumConversion.UseName)]
	public enum RtfDocumentCharacterSet
	{
		/// <summary>
		/// Written by member name, so renaming a member changes the RTF output.
		/// </summary>
		ANSI = 0,
		Mac = 1,
		PC = 2,
		PCa = 3
	}
}
