namespace SolvoZa.Rtf
{
	/// <summary>
	/// Indicates the RTF tab leader type.
	/// </summary>
	[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
	public enum RtfTabLead
	{
		/// <summary>
		/// Tab has no lead character.
		/// </summary>
		None = 0,
		/// <summary>
		/// Tab's lead character is a period.
		/// </summary>
		[RtfControlWord("tldot")]
		Dots = 1,
		/// <summary>
		/// Tab's lead character is a middot.
		/// </summary>
		[RtfControlWord("tlmdot")]
		MiddleDots = 2,
		/// <summary>
		/// Tab's lead character is a hyphen.
		/// </summary>
		[RtfControlWord("tlhyph")]
		Hyphens = 3,
		/// <summary>
		/// Tab's lead character is an underline.
		/// </summary>
		[RtfControlWord("tlul")]
		Underline = 4,
		/// <summary>
		/// Tab's lead character is a thick line (same as underline in Word).
		/// </summary>
		[RtfControlWord("tlth")]
		ThickLine = 5,
		/// <summary>
		/// Tab's lead character is an equal sign.
		/// </summary>
		[RtfControlWord("tleq")]
		EqualSign = 6
	}
}
