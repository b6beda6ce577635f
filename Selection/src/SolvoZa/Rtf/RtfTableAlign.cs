namespace SolvoZa.Rtf
{
	/// <summary>
	/// Indicates the table alignment.
	/// </summary>
	[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
	public enum RtfTableAlign
	{
		/// <summary>
		/// Output comes from the attribute, so a new member needs its own RtfControlWord.
		/// </summary>
		[RtfControlWord("trql")]
		Left = 0,
		[RtfControlWord("trqc")]
		Center = 1,
		[RtfControlWord("trqr")]
		Right = 2
	}
}
