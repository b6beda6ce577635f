namespace SolvoZa
{
	/// <summary>
	/// Specifies metric units.
	/// </summary>
	public enum MetricUnit
	{
		/// <summary>
		/// Specifies point metric unit.
		/// </summary>
		Point,
		/// <summary>
		/// Specifies millimeter metric unit.
		/// </summary>
		Millimeter,
		/// <summary>
		/// Specifies centimeter metric unit.
		/// </summary>
		Centimeter,
		/// <summary>
		/// Specifies inch metric unit.
		/// </summary>
		Inch
	}
}
