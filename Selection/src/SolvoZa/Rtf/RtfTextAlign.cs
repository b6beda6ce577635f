namespace SolvoZa.Rtf
{
	/// <summary>
	/// Defines RTF text align options.
	/// </summary>
	[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
	public enum RtfTextAlign
	{
		/// <summary>
		/// Left-aligned.
		/// </summary>
		[RtfControlWord("ql")]
		Left = 0,
		/// <summary>
		/// Centered.
		/// </summary>
		[RtfControlWord("qc")]
		Center = 1,
		/// <summary>
		/// Right-aligned.
		/// </summary>
		[RtfControlWord("qr")]
		Right = 2,
		/// <summary>
		/// Justified.
		/// </summary>
		[RtfControlWord("qj")]
		Justified = 3
	}
}
