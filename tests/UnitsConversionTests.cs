/*
 * Checks the unit converter against known values: the built-in temperature, pressure, flow rate,
 * efficiency and length tables, rounding of Value to a unit's format, errors for unknown codes,
 * and a table read from XML. A Unit is bound to one table and either converts a given number
 * between two codes or converts its own stored value to a target code.
 */
using System.IO;
using System.Text;
using UnitsConversion;
using Xunit;

public class UnitsConversionTests
{
    [Fact]
    public void ConvertsTemperatureWithOffsetAndPressure()
    {
        var t = new Unit(UnitTable.TemperatureTable);
        // 100 °C gives 212 °F; ToString(true) yields the value with its symbol.
        Assert.Equal("212.0 °F", t.Convert(100, (byte)Units.TemperatureCelsius, (byte)Units.TemperatureFahrenheit).ToString(true));
        Assert.Equal(-273.15, t.Convert(0, (int)Unit.Temperature.Kelvin, (int)Unit.Temperature.Celsius).FullValue, 9);
        // Converting from DeltaTemperature takes only the scale factor, no offset: 9 × 1.8 = 16.2.
        Assert.Equal(16.2, t.Convert(9, (int)Unit.Temperature.DeltaTemperature, (int)Unit.Temperature.Fahrenheit).FullValue, 9);
        var p = new Unit(UnitTable.PressureTable);
        Assert.Equal(14.5038, p.Convert(1, (byte)Units.PressureBar, (byte)Units.PressurePsi).FullValue, 4);
        Assert.Equal(0.22712, new Unit((int)Unit.FlowRate.USGallonPerMinute, 1, UnitTable.FlowRateTable).Convert((int)Unit.FlowRate.CubicMeterPerHour).FullValue, 5);
        // COP against kW per ton of refrigeration is an inverse relation.
        Assert.Equal(0.5, new Unit(UnitTable.EfficiencyTable).Convert(2 * 3.51685284, (int)Unit.Efficiency.WattPerWatt, (int)Unit.Efficiency.KiloWattPerTonOfRefrigeration).FullValue, 9);
        Assert.Equal("Feet", UnitTable.LengthTable.GetUnitPlural((int)Unit.Length.Foot));
    }

    [Fact]
    public void ValueRoundsToTheDecimalsOfItsFormat()
    {
        // Pa has the format "0" (no decimals), bar "0.00".
        Assert.Equal(12.0, new Unit((int)Unit.Pressure.Pascal, 12.34, UnitTable.PressureTable).Value);
        Assert.Equal(1.23, new Unit((int)Unit.Pressure.Bar, 1.2345, UnitTable.PressureTable).Value);
    }

    [Fact]
    public void RejectsUnknownUnitsAndConversions()
    {
        var t = new Unit(UnitTable.TemperatureTable);
        // 99 is not a code in the temperature table: setting it throws, and so does converting
        // from code 1 to it.
        Assert.Throws<UnknownUnitException>(() => t.UnitCode = 99);
        Assert.Throws<NoAvailableConversionException>(() => t.Convert(1, 1, 99));
    }

    [Fact]
    public void XmlTableReadsLinearConversionsAndRejectsBadTags()
    {
        var xml = "<UnitTable><Units><Unit name='Meter' symbol='m' format='0' code='0'/><Unit name='Kilometer' symbol='km' format='0.000' code='1'/><Unit name='Area' symbol='m2' format='0' code='2'/></Units>"
            + "<Conversions><Linear srcCode='0' destCode='1' factor='0.001' deltha='2'/><PowLinear srcCode='0' destCode='2' factor='2' pow='2'/></Conversions></UnitTable>";
        var table = new XmlUnitTable(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        // The conversion from code 0 to code 1 is value × 0.001 + 2, so going from 2.5 at code 1
        // back to code 0 uses its inverse: (2.5 − 2) / 0.001 = 500.
        Assert.Equal(500.0, new Unit(1, 2.5, table).Convert(0).FullValue, 9);
        Assert.Equal(3.0, new Unit(2, 18, table).Convert(0).FullValue, 9);       // the inverse of 2 * 3^2 takes the square root
        // Renaming destCode to dest leaves both conversion tags without a destination attribute,
        // and the constructor throws ConversionCreationException with the message "Conversion tag
        // error".
        var e = Assert.Throws<ConversionCreationException>(() => new XmlUnitTable(new MemoryStream(Encoding.UTF8.GetBytes(xml.Replace("destCode", "dest")))));
        Assert.Equal("Conversion tag error", e.Message);
    }
}
