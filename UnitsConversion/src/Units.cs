namespace UnitsConversion
{
	/// <summary>
	/// Unit codes named with their quantity, as used with the tables of <see cref="UnitTable"/>.
	/// </summary>
	public enum Units
	{
		TemperatureCelsius = (int)Unit.Temperature.Celsius,
		TemperatureFahrenheit = (int)Unit.Temperature.Fahrenheit,
		PressurePsi = (int)Unit.Pressure.PoundPerSquareInch,
		PressureBar = (int)Unit.Pressure.Bar
	}
}
