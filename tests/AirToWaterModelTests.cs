/*
 * These tests create air-to-water and capsule models by type name, initialise them with a family,
 * commercial code and selection type, then feed them sAWchiller or sCapsule data sets. They check
 * rated capacities and powers, listed units, envelopes, option limits, and the failures that must
 * repeat on a second call. The static constructor runs the DataTests and ConfigTests class
 * constructors first, so their setup is in place before any model is built. Each test builds its
 * own model through Model, and most cooling data sets come from Point.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;
using zentaVio;
using static Aldenex.ChillerSelector.Calculator;

/// <summary>An air-to-water model (BSM_1501_60HZ_CO, two sizes in the sample data) created by name as the program does.</summary>
public class AirToWaterModelTests
{
    /// <summary>
    /// RunClassConstructor runs a type's static constructor at most once, so other test classes can
    /// also force these without repeating the setup; the order is DataTests, then ConfigTests.
    /// </summary>
    static AirToWaterModelTests()
    {
        RuntimeHelpers.RunClassConstructor(typeof(DataTests).TypeHandle);
        RuntimeHelpers.RunClassConstructor(typeof(ConfigTests).TypeHandle);
    }

    const string Code = "BSM1500A°00°°";

    /// <summary>
    /// The type is looked up by name in the assembly that holds Generic, so the family must match a
    /// class under Selection.air_to_water. The model comes back already initialised, and callers
    /// may pass a null code, as the listing tests do.
    /// </summary>
    static Selection.air_to_water._Base Model(string family = "BSM_1501_60HZ_CO", string code = Code, Generic.eSelectionType type = Generic.eSelectionType.Checking)
    {
        var model = (Selection.air_to_water._Base)typeof(Generic).Assembly.CreateInstance("Selection.air_to_water." + family);
        model.Init(family, type, code);
        return model;
    }

    static sAWchiller Point(double air, double waterOut, int asked = 0)
    {
        var ds = new sAWchiller { UnitCode = "BSM_1501_60HZ_CO", CommercialCode = Code };
        var c = ds.Results.Cooling;
        c.ToDo = true;
        c.AirExchanger.DryTemperature = air;
        c.WaterExchanger.OutletTemperature = waterOut;
        c.Capacity_Asked = asked;
        c.Capacity_Asked_Tolerance = 10;
        return ds;
    }

    [Fact]
    public void RatedAtOperatingPoints()
    {
        var model = Model();
        var ds = Point(35, 7);
        Assert.True(model.GetUnitData(ref ds));
        Assert.Equal(41500, ds.Results.Cooling.Capacity);                   // the size 150 of the data at its rating point
        Assert.Equal(13800, ds.Results.Cooling.Power);
        // Point sets no water step, so an inlet of 12 on a 7 °C outlet means the model supplies a
        // 5 K step itself.
        Assert.Equal(12, ds.Results.Cooling.WaterExchanger.InletTemperature, 3);

        ds = Point(43, 12);                                                  // 1 + 0.03 * 5 - 0.01 * 8, 1 - 0.01 * 5 + 0.015 * 8
        Assert.True(model.GetUnitData(ref ds));
        // Both factors come to 1.07: 41500 × 1.07 = 44405 W and 13800 × 1.07 = 14766 W.
        Assert.Equal(44405, ds.Results.Cooling.Capacity);
        Assert.Equal(14766, ds.Results.Cooling.Power);

        ds = Point(35, 16);                                                  // beyond 15 °C, where the valve of application ° cuts the envelope
        // A failed rating returns false and leaves the reason among the data set's messages.
        Assert.False(model.GetUnitData(ref ds));
        Assert.Contains(ds.Messages, m => m.message == Generic.eCalcMessages.OutOfLimits);
    }

    [Fact]
    public void UnitsListedEnvelopesAndOptions()
    {
        var model = Model();
        var keys = new List<string> { "air_chiller", "version-highefficiency" };
        // Item2 of each listed tuple is the commercial code. Both sizes appear in both codes when
        // no capacity is asked.
        Assert.Equal(new[] { "BSM1500A°00°°", "BSM1500AJ00°°", "BSM2000A°00°°", "BSM2000AJ00°°" }, model.GetAvailableUnits(keys, Point(35, 7)).Select(u => u.Item2));
        // Size 1500 gives 41500 W, below 52300 less 10 % (47070), so only the 2000 codes stay.
        Assert.Equal(new[] { "BSM2000A°00°°", "BSM2000AJ00°°" }, model.GetAvailableUnits(keys, Point(35, 7, 52300)).Select(u => u.Item2));
        // The heat-pump key lists nothing for this chiller family.
        Assert.Empty(model.GetAvailableUnits(new List<string> { "air_heatpump", "version-highefficiency" }, Point(35, 7)));

        var envelope = Assert.Single(model.GetEnvelopes(Code, Generic.eCalcWhere.Cooling));
        // The x range of 4 to 15 is the water outlet range that the 16 °C point falls beyond.
        Assert.Equal(new double[] { 4, 15, -20, 50 }, new double[] { envelope.MinX(), envelope.MaxX(), envelope.MinY(), envelope.MaxY() });

        var ctrls = new List<control_item> { new control_item { value = 60 }, new control_item { value = 7 } };
        model.UpdateOptions(Code, ctrls);
        // The first control's 60 lies outside −20 to 50 and comes back as 35, not clamped to 50.
        // The in-range 7 keeps its value and gets the 4 to 15 limits.
        Assert.Equal(new double?[] { 35, -20, 50, 7, 4, 15 }, ctrls.SelectMany(c => new double?[] { c.value, c.minimum_value, c.maximum_value }));
    }

    [Fact]
    public void HeatPumpRatedInBothModes()
    {
        var model = Model("NRGI_2002_HP", "NRGH0800HA000°");
        var ds = new sAWchiller { UnitCode = "NRGI_2002_HP", CommercialCode = "NRGH0800HA000°" };
        ds.Results.Cooling.ToDo = ds.Results.Heating.ToDo = true;
        ds.Results.Cooling.AirExchanger.DryTemperature = 35;
        ds.Results.Cooling.WaterExchanger.OutletTemperature = 7;
        ds.Results.Heating.AirExchanger.DryTemperature = 7;
        ds.Results.Heating.WaterExchanger.OutletTemperature = 45;
        Assert.True(model.GetUnitData(ref ds));
        Assert.Equal(195000, ds.Results.Cooling.Capacity);                  // the size 0800 of the data at its rating points
        Assert.Equal(210000, ds.Results.Heating.Capacity);
        Assert.Equal(64000, ds.Results.Heating.Power);
    }

    [Fact]
    public void HeatPumpListedAtTheDefaultHeatingOutlet()
    {
        // Neither a unit nor a commercial code is set, so the listing goes only by the keys and
        // the two outlet temperatures.
        var ds = new sAWchiller();
        ds.Results.Cooling.WaterExchanger.OutletTemperature = 7;
        ds.Results.Heating.WaterExchanger.OutletTemperature = 45;             // on the water axis (y) of the heating envelope, 25 to 60 °C
        Assert.Equal(new[] { "CL100°00°" }, Model("CL_HP", null, Generic.eSelectionType.AerBase).GetAvailableUnits(new List<string> { "air_heatpump", "version-standard" }, ds).Select(u => u.Item2));
    }

    [Fact]
    public void ChillerListedWithinTolerance()
    {
        // With no code and AerBase, the model lists sizes instead of checking one unit.
        var model = Model("NRGI_2002_CO", null, Generic.eSelectionType.AerBase);
        var ds = new sAWchiller();
        ds.Results.Cooling.Capacity_Asked = 200000;                          // 201500 W of size 0800, within 10 %
        ds.Results.Cooling.Capacity_Asked_Tolerance = 10;
        Assert.Equal(new[] { "NRGI08000A000°" }, model.GetAvailableUnits(new List<string> { "air_chiller", "version-highefficiency" }, ds).Select(u => u.Item2));
    }

    [Fact]
    public void HeatPumpSpecialPointLeavesTheDataAlone()
    {
        var model = Model("NRB_1412_HP", "NRB2600HE000°");
        // ds is declared outside the loop, so the final assertion reads the 45 °C data set, rated
        // after the 35 °C one on the same model.
        sAWchiller ds = null;
        foreach (var water in new[] { 35, 45 })                              // size 2600 E at 7 °C air / 35 °C water, step 5, has a fixed heating power
        {
            ds = new sAWchiller { UnitCode = "NRB_1412_HP", CommercialCode = "NRB2600HE000°" };
            var h = ds.Results.Heating;
            h.ToDo = true;
            h.AirExchanger.DryTemperature = 7;
            h.WaterExchanger.OutletTemperature = water;
            h.WaterExchanger.ThermalStep = 5;
            Assert.True(model.GetUnitData(ref ds));
        }
        Assert.Equal(64000, ds.Results.Heating.Power);                       // the data's, at its rating point
    }

    [Fact]
    public void CapsuleWeighsTheSameWhenCalculatedAgain()
    {
        var model = Model("CPS_2007_UP", "CPS0150°00R1°");
        // Two separate calculations run on one model. Equal weight pairs show that nothing from
        // the first call is added into the second.
        var weights = Enumerable.Range(0, 2).Select(i =>
        {
            var ds = new sCapsule { UnitCode = "CPS_2007_UP", CommercialCode = "CPS0150°00R1°" };   // a new one for each Calculate, as its screen does
            model.GetUnitData(ref ds);
            return (ds.GeneralData.Weight_empty, ds.GeneralData.Weight_working);
        }).ToList();
        Assert.True(weights[0].Weight_empty > 1650);                         // the size 0150 with its R1 pump
        Assert.Equal(weights[0], weights[1]);
    }

    [Fact]
    public void CapsuleCodeNotParsedFailsEachTime()
    {
        var model = Model("CPS_2007_UP", "CPS0150°00R1°");
        // The failure must repeat, so a failed parse on the first call must not leave a state that
        // lets the second succeed.
        for (int i = 0; i < 2; i++)
        {
            var ds = new sCapsule { UnitCode = "CPS_2007_UP", CommercialCode = "CPS0300°00R1°" };   // no size 0300
            Assert.False(model.GetUnitData(ref ds));
        }
    }

    [Fact]
    public void UnparsableCodeFailsAgainOnTheSameCode()
    {
        var model = Model("NRGI_2002_CO", "NRGI08000A000°");
        for (int call = 0; call < 2; call++)                                 // version X is not in the data: no call loads or rates it
        {
            var ds = new sAWchiller { UnitCode = "NRGI_2002_CO", CommercialCode = "NRGI08000X000°" };
            ds.Results.Cooling.ToDo = true;
            ds.Results.Cooling.AirExchanger.DryTemperature = 35;
            ds.Results.Cooling.WaterExchanger.OutletTemperature = 7;
            // The call number in the message tells which of the two calls passed.
            Assert.False(model.GetUnitData(ref ds), $"call {call + 1}");
        }
    }

    [Fact]
    public void DataNotLoadedFailsAgainOnTheSameObject()
    {
        var model = Model();
        var ds = Point(35, 7);
        ds.CommercialCode = "BSM1500E°00°°";                                // version E parses but has no performances in the data
        Assert.False(model.GetUnitData(ref ds));
        Assert.False(model.GetUnitData(ref ds));                            // the same object again, as the check screen passes it
    }

    [Fact]
    public void PumpMismatchFailsAgainOnTheSameObject()
    {
        var model = Model();
        var ds = Point(35, 7);
        ds.CommercialCode = "BSM1500A°P1°°";                                // plumbing P1 has no pump in the data
        Assert.False(model.GetUnitData(ref ds));
        Assert.False(model.GetUnitData(ref ds));                            // the same object again: the mismatch is kept, not cleared with it
        // The pump mismatch also leaves its message in the data set.
        Assert.Contains(ds.Messages, m => m.message == Generic.eCalcMessages.PumpMissedMatch);
    }

    [Fact]
    public void CapsuleBoosterInletFollowsItsOutlet()
    {
        // No code is given, since only the booster temperature default is read.
        var model = Model("CPS_2007_UP", null);
        Assert.Equal(55 - 10, model.BOOSTER_WATER_IN);                      // the booster outlet less its difference, the check screen's default
    }
}
