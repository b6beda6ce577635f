using System.Collections.Generic;
using Aldenex.RalvaNo;
using Xunit;

public class RalvaNoTests
{
    // One coefficient row: power and RST (sensible/total) coefficients 1 for every condition.
    static readonly double[,] Coefficients = { { 7, 5, 19, 27, 1, 1 } };

    static UnitPerformance FanCoil(params double[][] speeds)
    {
        var up = new UnitPerformance() { engineType = UnitEngineType.Multispeed, installationType = UnitInstallationType.Wall, airFlowMin = 100, airFlowMax = 500 };
        // Each speed row takes four curve coefficients. The fourth is the constant term, and the
        // second multiplies Q².
        for (int i = 0; i < speeds.Length; i++)
            for (int j = 0; j < 4; j++)
                up.coeffCurveAFP[i, j] = speeds[i][j];
        // At 300 m³/h this gives 1500 W total and 1050 W sensible.
        up.cool.coeffCorrPowerTotal = new double[] { 0, 0, 0, 5, 0 };     // 5 W per m³/h
        up.cool.coeffCorrPowerSensible = new double[] { 0, 0, 0, 3.5, 0 };
        up.cool.nominalPressureDrop = 20;
        up.cool.nominalWaterFlow = 300;
        return up;
    }

    static EnvironmentSet CoolRoom(double powerTotal)
    {
        var room = new EnvironmentSet();
        room.cool.enabled = true;
        room.cool.powerTotal = powerTotal;
        return room;
    }

    static PerformanceSelector Run(UnitSelection us, EnvironmentSet room, UnitPerformance up, double[,] cool)
    {
        var s = new PerformanceSelector(us, room, new List<UnitPerformance> { up }, cool, Coefficients, new SortedDictionary<double, Dictionary<double, double>>(), new MeasureSystem());
        s.Run();
        return s;
    }

    [Fact]
    public void FanCoilPerformanceThroughSelector()
    {
        // Three speeds of a non-ducted unit: 200, 300 and 400 m³/h; 1400 W requested ±10 %.
        var s = Run(new UnitSelection(), CoolRoom(1400), FanCoil(new double[] { 0, 0, 0, 200 }, new double[] { 0, 0, 0, 300 }, new double[] { 0, 0, 0, 400 }), Coefficients);
        var runsets = s.results[0].runsets;

        Assert.False(s.error);
        Assert.True(runsets.usable);
        // 1400 W ± 10 % spans 1260–1540 W. 200 m³/h gives 1000 W (Bad), 300 gives 1500 W (Good)
        // and 400 gives 2000 W (Oversized), so speed 1 is set.
        Assert.Equal(new[] { 0, 2, 1 }, new[] { runsets.indexUsableMin, runsets.indexUsableMax, runsets.indexSet });
        // Rows past the supplied speeds keep zero coefficients.
        Assert.False(runsets[3].attributes.usable);     // speeds without coefficients
        var v2 = runsets[1];
        Assert.Equal(1500, v2.cool.powerTotal.value, 6);
        Assert.Equal(1050, v2.cool.powerSensible.value, 6);
        Assert.Equal(AttributeResult.Bad, runsets[0].cool.powerTotal.verify);
        Assert.Equal(AttributeResult.Good, v2.cool.powerTotal.verify);
        Assert.Equal(AttributeResult.Oversized, runsets[2].cool.powerTotal.verify);
        // 1500 W / (4186 J/kg·K × 5 K) ≈ 0.0717 kg/s, about 258 l/h.
        Assert.InRange(v2.cool.waterFlow, 255, 260);     // 1500 W over 5 K
        Assert.InRange(v2.cool.outletTemperatureAirDB, 15, 18);
    }

    [Fact]
    public void DuctedFanRunsAtForcedPrevalence()
    {
        // Fan curve P = 100 - 0.001·Q², forced to 60 Pa: Q = 200 m³/h.
        var up = FanCoil(new double[] { 0, -0.001, 0, 100 });
        up.installationType = UnitInstallationType.Ducted;
        var s = Run(new UnitSelection() { prevalenceForced = 60 }, CoolRoom(0), up, Coefficients);
        var v1 = s.results[0].runsets[0];

        Assert.InRange(v1.airFlow.value, 199, 201);
        Assert.InRange(v1.prevalence.value, 59.5, 60.5);
    }

    [Fact]
    public void DuctedInverterStaysOnTheWorkingLine()
    {
        // Rows P = 20 + 10·i - 0.0005·Q²; the ducts give P = 30·(Q/400)². Each speed must sit on both curves.
        var up = FanCoil();
        up.engineType = UnitEngineType.Inverter;
        up.installationType = UnitInstallationType.Ducted;
        // Nine rows. The ducts give 30 Pa at 400 m³/h.
        for (int i = 0; i < 9; i++) { up.coeffCurveAFP[i, 1] = -0.0005; up.coeffCurveAFP[i, 3] = 20 + 10 * i; }
        var s = Run(new UnitSelection() { airFlow = 400, prevalenceForced = 30 }, CoolRoom(0), up, Coefficients);

        foreach (var r in s.results[0].runsets)
            Assert.InRange(r.prevalence.value - 30 * System.Math.Pow(r.airFlow.value / 400, 2), -0.2, 0.2);
    }

    [Fact]
    public void MissingCoefficientsAreAnError()
    {
        // Without cooling coefficients the selector flags an error and returns no results.
        var s = Run(new UnitSelection(), CoolRoom(0), FanCoil(new double[] { 0, 0, 0, 200 }), null);
        Assert.True(s.error);
        Assert.Empty(s.results);
    }

    // A given water flow (1900 W over 330 l/h: about 5 K) leaves the water warmer when cooling, cooler when heating.
    [Fact]
    public void GivenWaterFlowPutsTheOutletOnItsSide()
    {
        // 1900 W × 3600 / (4186 × 330 l/h) ≈ 4.95 K. Index 2 is the outlet: about 12 °C from 7,
        // about 40 °C from 45.
        Assert.InRange(Calculator.CalculateCoefficientConversion(EnvironmentType.Cooling, Coefficients, 7, 19, 27, 1900, 330)[2], 11.5, 12.5);
        Assert.InRange(Calculator.CalculateCoefficientConversion(EnvironmentType.Heating, new double[,] { { 45, 5, 13.8, 20, 1, 0 } }, 45, 13.8, 20, 1900, 330)[2], 39.5, 40.5);
    }
}
