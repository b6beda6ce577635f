/*
 * Selects one of three conversion modes passed to RtfEnumAsControlWord.
 */
namespace SolvoZa.Rtf
{
	internal enum RtfEnumConversion
	{
		UseName,
		UseValue,
		UseAttribute
	}
}
