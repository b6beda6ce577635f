namespace SolvoZa.Rtf
{
	/// <summary>
	/// Indicates a table cell's vertical alignment.
	/// </summary>
	[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
	public enum RtfTableCellVerticalAlign
	{
		/// <summary>
		/// Text alignment is at the top of the cell (default).
		/// </summary>
		[RtfControlWord("clvertalt")]
		Top = 0,
		/// <summary>
		/// Text alignment is in the center of the cell.
		/// </summary>
		[RtfControlWord("clvertalc")]
		Center = 1,
		/// <summary>
		/// Text alignment is at the bottom of the cell.
		/// </summary>
		[RtfControlWord("clvertalb")]
		Bottom = 2
	}
}
