namespace SolvoZa.Rtf
{
	/// <summary>
	/// Indicates units of padding.
	/// </summary>
	[RtfEnumAsControlWord(RtfEnumConversion.UseValue)]
	public enum RtfPaddingUnits
	{
		/// <summary>
		/// Value is null and padding defines the margin.
		/// </summary>
		Null = 0,
		/// <summary>
		/// Value unit is 1/1440 an inch.
		/// </summary>
		Twips = 3
	}
}
