namespace SolvoZa.Rtf
{
	/// <summary>
	/// Indicates the font pitch.
	/// </summary>
	[RtfEnumAsControlWord(RtfEnumConversion.UseValue, Prefix = "fprq")]
	public enum RtfFontPitch
	{
		/// <summary>
		/// Written by numeric value after the fprq prefix, so renumbering changes the output.
		/// </summary>
		Default = 0,
		Fixed = 1,
		Variable = 2
	}
}
