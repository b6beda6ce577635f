namespace SolvoZa.Rtf
{
	/// <summary>
	/// Indicates the format of an image.
	/// </summary>
	[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
	public enum RtfImageFormat
	{
		/// <summary>
		/// PNG image format.
		/// </summary>
		[RtfControlWord("pngblip")]
		Png,
		/// <summary>
		/// JPEG image format.
		/// </summary>
		[RtfControlWord("jpegblip")]
		Jpeg,
		/// <summary>
		/// Windows metafile image format.
		/// </summary>
		[RtfControlWord("wmetafile8")]
		Wmf
	}
}
