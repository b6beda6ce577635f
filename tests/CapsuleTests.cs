using Aldenex.ChillerSelector;
using Xunit;
using static Aldenex.ChillerSelector.Calculator;
using static zentaVio.Generic;

public class CapsuleTests
{
    [Fact]
    public void CoolingOnlyAndBoosterOnlyRated()
    {
        var cooling = new Capsule.UnitInfo { CoolingCapacity = 100000, CoolingPower = 30000, Current = 50, coeff_cooling_capacity = EngineTests.Cap(7, 35), coeff_cooling_power = EngineTests.Pow(7, 35) };
        cooling.air_exchanger.Temperature = 35;
        cooling.cooling_exchanger.WaterOut_temperature = 7;
        var booster = new Capsule.UnitInfo { RecoveryCapacity = 80000, RecoveryPower = 20000, BoosterCapacity = 30000, BoosterPower = 10000, Current = 60,
            coeff_booster_capacity = EngineTests.Cap(55, 45), coeff_booster_power = EngineTests.Pow(55, 45) };
        booster.air_exchanger.Temperature = 7;
        booster.recovery_exchanger.WaterOut_temperature = 45;
        booster.booster_exchanger.WaterOut_temperature = 55;
        booster.booster_exchanger.WaterStep = 10;
        var DS = new sCapsule();
        var m = DS.Results.WorkingModes;
        m.CoolingOnly.Cooling.ToDo = m.BoosterOnly.Recovery.ToDo = m.BoosterOnly.Booster.ToDo = true;
        m.CoolingOnly.Cooling.AirExchanger.DryTemperature = 25;
        m.CoolingOnly.Cooling.WaterExchanger.OutletTemperature = 10;
        m.BoosterOnly.Recovery.AirExchanger.DryTemperature = 7;
        m.BoosterOnly.Recovery.WaterExchanger.OutletTemperature = m.BoosterOnly.Booster.OuterExchanger.OutletTemperature = 45;
        m.BoosterOnly.Booster.InnerExchanger.OutletTemperature = 60;
        var capsule = new Capsule(cooling, null, booster, null, null, null, null, 400, 400, CalculationRules.none) { TappingPump = 100, LoopPump_Fmin = 150, LoopPump_Fduty = 300 };
        capsule.Run(DS);

        Assert.Empty(capsule.Messages);
        Assert.Equal(119000, m.CoolingOnly.Cooling.Capacity);                 // 1 + 0.09 + 0.10 and 1 - 0.03 - 0.15
        Assert.Equal(24600, m.CoolingOnly.TotalAbsorbedPower);
        Assert.Equal(CalcQx(119000, 5, 12.5), m.CoolingOnly.Cooling.WaterExchanger.Flow);
        Assert.Equal(80000, m.BoosterOnly.Recovery.Capacity);                 // the main unit at its nominal point
        var b = m.BoosterOnly.Booster;
        Assert.Equal(34500, b.Capacity);                                      // 1 + 0.15 and 1 - 0.05
        Assert.Equal(9500, b.Power_no_pumps);
        Assert.Equal(20000 + 9500 + 100 + 300, m.BoosterOnly.TotalAbsorbedPower); // the loop pump at its duty flow, the tapping pump
        Assert.Equal(50, b.InnerExchanger.InletTemperature, 3);
        Assert.Equal(CalcQx(34500, 10, 55), b.InnerExchanger.Flow);
        Assert.Equal(CalcQx(25000, 5, 42.5), b.OuterExchanger.Flow);          // the loop gives the capacity less the power
        Assert.True(b.Status);
    }
}
