/*
 * Distinguishes plain text, hyperlink and raw text data.
 */
namespace SolvoZa.Rtf
{
	internal enum RtfTextDataType
	{
		Text,
		HyperLink,
		Raw
	}
}
