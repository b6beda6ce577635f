using System.Collections.Generic;
using Aldenex.Utilities;
using Xunit;

public class UtilitiesTests
{
    [Fact]
    public void RelativeHumidityAndWetBulb()
    {
        var c = new RelativeHumidityCalculator();
        c.SetTempDB(27);
        c.SetTempWB(19);
        Assert.InRange(c.GetRH(), 46, 49);                        // psychrometric chart: 27 °C / 19 °C wb ≈ 47 %
        Assert.InRange(c.CalculateTemperatureWB(20, 50), 13.5, 14); // 20 °C / 50 % ≈ 13.7 °C wb
    }

    [Fact]
    public void SpatialInterpolatorFollowsNewtonPolynomials()
    {
        // f(a, b) = a² + b, sampled on a 3 x 2 grid: quadratic in a through three points, linear in b
        var ip = new SpatialInterpolator();
        // Each row is (a, b, f).
        ip.SetSamples(new double[,] { { 0, 0, 0 }, { 0, 1, 1 }, { 1, 0, 1 }, { 1, 1, 2 }, { 2, 0, 4 }, { 2, 1, 5 } });
        ip.SetInputs(new double[] { 1.5, 0.5 });
        // Three points in a fix a² exactly and b is linear, so the result is exact: 1.5² + 0.5 =
        // 2.75.
        Assert.Equal(2.75, ip.Calculate(), 9);
    }

    [Fact]
    public void SpatialInterpolatorRejectsDuplicateKeysAndMissingInput()
    {
        var ip = new SpatialInterpolator();
        // Both samples have the key 1, so they clash.
        Assert.Throws<SpatialInterpolatorException>(() => ip.SetSamples(new List<List<double>> { new List<double> { 1, 2 }, new List<double> { 1, 3 } }));
        ip.SetSamples(new double[,] { { 1, 2 }, { 2, 3 } });
        // Samples are set but no inputs are, so Calculate throws.
        Assert.Throws<SpatialInterpolatorException>(() => ip.Calculate());
    }

    [Fact]
    public void MeasureConverterUsesRealFactors()
    {
        var mc = new MeasureConverter();
        // 1000 l/h is 1 m³/h; 20 °C is 68 °F; 3000 Pa is 3 kPa.
        Assert.Equal(1.0, mc.convertMeasure(1000, MeasureUnitCapacityType.LitersHour, MeasureUnitCapacityType.CubicMetersHour), 9);
        Assert.Equal(68.0, mc.convertMeasure(20, MeasureUnitTemperatureType.Celcius, MeasureUnitTemperatureType.Fahrenheit), 9);
        Assert.Equal(3.0, mc.convertMeasure(3000, MeasureUnitPressureType.Pascal, MeasureUnitPressureType.kPa), 9);
    }
}
