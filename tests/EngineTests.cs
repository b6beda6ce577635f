using System.Linq;
using Aldenex.ChillerSelector;
using Xunit;
using static Aldenex.ChillerSelector.Calculator;
using static zentaVio.Generic;

public class EngineTests
{
    // Ratios 1 at the nominal point: capacity 1 + 0.03 (x - xn) - 0.01 (y - yn), power 1 - 0.01 (x - xn) + 0.015 (y - yn).
    internal static double[] Cap(double xn, double yn) => new[] { 1 - 0.03 * xn + 0.01 * yn, 0.03, -0.01, 0, 0, 0, 0, 0, 0, 0 };
    /// <summary>
    /// For (7, 35): 1 + 0.07 − 0.525 = 0.545, which returns to 1 at the nominal point.
    /// </summary>
    internal static double[] Pow(double xn, double yn) => new[] { 1 + 0.01 * xn - 0.015 * yn, -0.01, 0.015, 0, 0, 0, 0, 0, 0, 0 };

    /// <summary>
    /// The first corner is repeated at the end to close the polygon. x is the water outlet and y is
    /// the air temperature.
    /// </summary>
    static Envelope Box(float x0, float x1, float y0, float y1)
    {
        var e = new Envelope();
        e.AddRange(new[] { new System.Drawing.PointF(x0, y0), new System.Drawing.PointF(x1, y0), new System.Drawing.PointF(x1, y1), new System.Drawing.PointF(x0, y1), new System.Drawing.PointF(x0, y0) });
        return e;
    }

    /// <summary>
    /// The unit is rated 100 kW / 30 kW at air 35 °C and water out 7 °C with ΔT 5 K. Only cooling
    /// is given.
    /// </summary>
    static sAWchiller RunAW(double air, double waterOut, int glycol = 0)
    {
        var cooling = new AirToWater.UnitInfo { Capacity = 100000, Power = 30000, Current = 50, Air_temperature = 35, WaterOut_temperature = 7, DT = 5, DT_min = 3, DT_max = 8,
            Kcoefficient = 1.5e-7, Qmin = 5000, Qmax = 40000, coeff_capacity = Cap(7, 35), coeff_power = Pow(7, 35) };
        // Water out −5…20 °C, air 10…46 °C.
        cooling.envelopes.Add(Box(-5, 20, 10, 46));
        var ds = new sAWchiller();
        ds.Results.Cooling.ToDo = true;
        ds.Results.Cooling.AirExchanger.DryTemperature = air;
        ds.Results.Cooling.WaterExchanger.OutletTemperature = waterOut;
        ds.Results.Cooling.WaterExchanger.Glycol = glycol;
        var engine = new AirToWater(cooling, null, null, null, 400, 400, CalculationRules.none);
        engine.Run(ds);
        // Engine messages are copied into ds so callers read one list.
        ds.Messages.AddRange(engine.Messages);
        return ds;
    }

    [Fact]
    public void AirToWater_RatesCapacityPowerAndFlowAtTwoPoints()
    {
        var nominal = RunAW(35, 7).Results.Cooling;
        Assert.True(nominal.Status);
        Assert.Equal(100000, nominal.Capacity);
        Assert.Equal(30000, nominal.Power);
        // The last argument is the mean water temperature: (12 + 7) / 2 = 9.5.
        Assert.Equal(CalcQx(100000, 5, 9.5), nominal.WaterExchanger.Flow);
        // The inlet is the outlet plus ΔT: 7 + 5 = 12.
        Assert.Equal(12, nominal.WaterExchanger.InletTemperature, 3);

        var mild = RunAW(25, 10).Results.Cooling;   // 1 + 0.09 + 0.10 and 1 - 0.03 - 0.15
        // 100000 × 1.19 = 119000 and 30000 × 0.82 = 24600. The mean water is (15 + 10) / 2 = 12.5.
        Assert.Equal(119000, mild.Capacity);
        Assert.Equal(24600, mild.Power);
        Assert.Equal(CalcQx(119000, 5, 12.5), mild.WaterExchanger.Flow);
        Assert.Equal(CalcDPx(mild.WaterExchanger.Flow, 1.5e-7, 12.5, OperatingMode.Cooling), mild.WaterExchanger.PressureDrops, 2);
    }

    [Fact]
    public void AirToWater_OutsideEnvelopeAndGlycol()
    {
        // Air at 48 °C is above the envelope's 46 °C top.
        var hot = RunAW(48, 7);
        Assert.Contains(hot.Messages, m => m.message == eCalcMessages.OutOfLimits && m.where == eCalcWhere.Cooling);
        Assert.False(hot.Results.Cooling.Status);

        var glycol = RunAW(35, 7, 30).Results.Cooling;
        Assert.True(glycol.Capacity < 100000);
        // The _no_glycol fields keep the plain-water values beside the derated ones.
        Assert.Equal(100000, glycol.Capacity_no_glycol);
        Assert.True(glycol.WaterExchanger.Flow > glycol.WaterExchanger.Flow_no_glycol);
    }

    [Fact]
    public void WaterToWater_RatesBothExchangersAtTwoPoints()
    {
        var info = new WaterToWater.UnitInfo { Capacity = 50000, Power = 10000, Current = 20, coeff_capacity = Cap(7, 35), coeff_power = Pow(7, 35),
            inner_exchanger = { WaterOut_temperature = 7, DT = 5, Kcoefficient = 1.5e-7 }, outer_exchanger = { WaterOut_temperature = 35, DT = 5, Kcoefficient = 1.5e-7 } };
        info.envelopes.Add(Box(-5, 20, 20, 50));
        // At inner 12 and outer 30: capacity 1 + 0.15 + 0.05 = 1.2, giving 60000; power 1 − 0.05 −
        // 0.075 = 0.875, giving 8750.
        foreach (var p in new[] { new { inner = 7.0, outer = 35.0, cap = 50000, pow = 10000 }, new { inner = 12.0, outer = 30.0, cap = 60000, pow = 8750 } })
        {
            var DS = new sWWchiller();
            var d = DS.Results.Cooling;
            d.ToDo = true;
            d.InnerExchanger.OutletTemperature = p.inner;
            d.OuterExchanger.OutletTemperature = p.outer;
            var engine = new WaterToWater(info, null, null, null, null, 400, 400, CalculationRules.none);
            engine.Run(DS);
            Assert.Empty(engine.Messages);
            Assert.Equal(p.cap, d.Capacity);
            Assert.Equal(p.pow, d.Power);
            // The inner water enters warmer, so its mean is outlet + 2.5. The outer water carries
            // capacity plus power and enters cooler, so its mean is outlet − 2.5.
            Assert.Equal(CalcQx(p.cap, 5, p.inner + 2.5), d.InnerExchanger.Flow);
            Assert.Equal(CalcQx(p.cap + p.pow, 5, p.outer - 2.5), d.OuterExchanger.Flow);
        }
        var outside = new sWWchiller();
        outside.Results.Cooling.ToDo = true;
        outside.Results.Cooling.InnerExchanger.OutletTemperature = 7;
        // An outer outlet of 60 °C is above the envelope's 50 °C top.
        outside.Results.Cooling.OuterExchanger.OutletTemperature = 60;
        var w = new WaterToWater(info, null, null, null, null, 400, 400, CalculationRules.none);
        w.Run(outside);
        Assert.Contains(w.Messages, m => m.message == eCalcMessages.OutOfLimits);
    }
}
