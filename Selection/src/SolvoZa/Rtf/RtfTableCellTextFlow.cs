using System.Linq;

namespace SolvoZa.Rtf
{
	/// <summary>
	/// Indicates the text flow inside the cell.
	/// </summary>
	[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
	public enum RtfTableCellTextFlow
	{
		/// <summary>
		/// Text flows from left to right, and top to bottom (default).
		/// </summary>
		[RtfControlWord("cltxlrtb")]
		LeftToRightTopToBottom = 0,
		/// <summary>
		/// Text flows from top to bottom, and right to left.
		/// </summary>
		[RtfControlWord("cltxtbrl")]
		TopToBottomRightToLeft = 1,
		/// <summary>
		/// Text flows from bottom to top, and left to right.
		/// </summary>
		[RtfControlWord("cltxbtlr")]
		BottomToTopLeftToRight = 2,
		/// <summary>
		/// Text flows from left to right, and top to bottom vertically.
		/// </summary>
		[RtfControlWord("cltxlrtbv")]
		LeftToRightTopToBottomVertical = 3,
		/// <summary>
		/// Text flows from top to bottom, and right to left vertically.
		/// </summary>
		[RtfControlWord("cltxtbrlv")]
		TopToBottomRightToLeftVertical = 4,
	}
}
