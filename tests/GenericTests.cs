using System;
using System.Collections.Generic;
using System.Drawing;
using UnitsConversion;
using Xunit;
using zentaVio;
using static zentaVio.Generic;

public class GenericTests
{
    static GenericTests() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DataTests).TypeHandle);

    // A temperature, a flow and a capacity from the International to the Imperial system and back.
    [Fact]
    public void ConvertsBetweenInternationalAndImperial()
    {
        var si = new MeasureSystem();
        var ip = new MeasureSystem(MeasureSystems.Imperial);
        Assert.Equal(68, ConvertTo(20, si.WaterTemperature, ip.WaterTemperature).FullValue, 6);
        Assert.Equal("°F", ConvertTo(20, si.AirTemperature, ip.AirTemperature).UnitSymbol);
        Assert.Equal(4.4029, ConvertTo(1, si.WaterFlow, ip.WaterFlow).FullValue, 4);
        Assert.Equal(1, ConvertTo(3.5168528421, si.CoolingCapacity_Chiller, ip.CoolingCapacity_Chiller).FullValue, 6);
        Assert.Equal(3.6, ConvertTo(3600, AldenexSystem.WaterFlow, si.WaterFlow).FullValue, 6);
        Assert.False(ip.IsMetricLength());
        // Envelope points go to the shown system and back to the data's.
        PointF[] shown = convertArray(new[] { new PointF(35, 7) }, "air", "water", ip);
        Assert.Equal(new PointF(95, 44.6f), shown[0]);
        Assert.Equal(35, convertArray(shown, "air", "water", ip, true)[0].X, 4);
    }

    // The user's system is kept in the settings as text and read back; a damaged text changes nothing.
    [Fact]
    public void UserSystemCustomizationRoundTrips()
    {
        var user = new MeasureSystem(MeasureSystems.Imperial);
        string saved = user.SaveCustomization();
        var other = new MeasureSystem();
        Assert.True(other.LoadCustomization(saved));
        Assert.Equal(Unit.Power.TonOfRefrigeration, other.CoolingCapacity_Chiller);
        Assert.Equal(MeasureSystems.UserDefined, other.UsedMeasureSystem);
        var untouched = new MeasureSystem();
        Assert.False(untouched.LoadCustomization(saved.Replace("WaterFlow=8", "WaterFlow=99")));
        Assert.False(untouched.LoadCustomization(""));
        Assert.Equal(Unit.FlowRate.CubicMeterPerHour, untouched.WaterFlow);
        // Customized makes the user's system the application's; a screen that switches its own to SI leaves the user's as saved.
        var session = new MySession();
        session.UserSystem.LoadCustomization(saved);
        session.AppSystem = session.UserSystem;
        MeasureSystem screen = session.AppSystem;
        screen.SetInternationalSystem();
        Assert.Equal(Unit.Power.TonOfRefrigeration, session.UserSystem.CoolingCapacity_Chiller);
    }

    // The selection screens' documents: a height above sea level (metres) shows in feet in the Imperial system, and
    // real: prints a condition's temperature as it is, without the unit's decimals.
    [Fact]
    public void FloatingDotConvertsMetresAndPrintsRealValues()
    {
        var dot = new FloatingDot();
        dot.SetConversions(new MeasureSystem(MeasureSystems.Imperial));
        dot.Convert(1000, FloatingDot.Units.Length_m);
        Assert.Equal("3280.8 ft", dot.ToString(true, System.Globalization.CultureInfo.InvariantCulture));
        dot.Convert(-4, FloatingDot.Units.Celsius);
        Assert.Equal("24.8", dot.ToString(real: true).Replace(',', '.'));
        dot.SetConversions(new MeasureSystem());
        dot.Convert(0, FloatingDot.Units.Celsius);
        Assert.Equal(("0", "0.0"), (dot.ToString(real: true), dot.ToString(System.Globalization.CultureInfo.InvariantCulture)));
    }

    [Fact]
    public void FormatsNumbersAndTexts()
    {
        Assert.Equal("3.14", Fmt_2d(3.14159));
        Assert.Equal("0.500", Fmt_3d(0.5));
        Assert.Equal(Fmt_3d(-1), Fmt_3d());
        Assert.Equal("Water flow" + Environment.NewLine + "rate" + Environment.NewLine + "evaporator", WrapText("Water flow rate evaporator", 10));
        Assert.True(ParseSqlBool("1") && ParseSqlBool(true) && ParseSqlBool("True"));
        Assert.False(ParseSqlBool(DBNull.Value) || ParseSqlBool(0L) || ParseSqlBool("no"));
    }

    // Tip reads valnoLio's GeneralData; a key only Selection holds is not found there.
    [Fact]
    public void ReadsLocalizedStrings()
    {
        Assert.Equal("Dimension A", GetLocalizedString(ResourceManagers.Tip, "Dimension_A", "it"));
        Assert.Null(GetLocalizedString(ResourceManagers.Tip, "AbsorbedPower"));
        Assert.Equal("Absorbed Power", GetLocalizedString(ResourceManagers.MagellanoGlobalResources, "AbsorbedPower"));
    }

    [Fact]
    public void DeepCopyDoesNotShareState()
    {
        var original = new List<CalculationMessage> { new CalculationMessage { message = eCalcMessages.DataLoading, AdditionalInfo = new[] { "x" } } };
        var copy = original.DeepCopy();
        copy[0].AdditionalInfo[0] = "y";
        Assert.Equal("x", original[0].AdditionalInfo[0]);
        Assert.Equal(new CalculationMessage { message = eCalcMessages.DataLoading, AdditionalInfo = new[] { "x" } }, original[0]);
    }

    [Fact]
    public void CataloguesAndTheirDescriptions()
    {
        Assert.True(CountryInfo.IsNordAmericanCatalog("CAT_60HZ_NA") && CountryInfo.Is60HzCatalog("CAT_60HZ_SA") && CountryInfo.IsEuropeanCatalog("CAT_50HZ_UE"));
        Assert.False(CountryInfo.Is60HzCatalog("CAT_50HZ") || CountryInfo.SetCatalog("CAT_XX"));
        Assert.Equal("European Union", CountryInfo.GetCatalogDescriptionByValue("CAT_50HZ_UE"));
    }
}
