/*
 * Runs selection models for water-to-water chillers and heat pumps, a chilled beam, dry coolers
 * and a heat recovery unit against the built databases. The checks cover rated points, the
 * direction results move when temperatures change, which sizes are listed for an asked capacity,
 * and how invalid requests are refused. The static constructor points every database setting at
 * the bin folder before any test runs, and Model creates each model by type name from the assembly
 * that holds Generic. Most tests call Init with a unit code, a selection type and, when checking,
 * a commercial code. They then fill a data structure, pass it to GetUnitData, CalculateUnit or
 * VerifyUnit, and read the results back from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aldenex.Configurator;
using Xunit;
using zentaVio;
using static Aldenex.ChillerSelector.Calculator;

/// <summary>Water-to-water, heat recovery, chilled beam and dry cooler models, created by name as the program does, on the built databases.</summary>
public class WaterToWaterModelTests
{
    /// <summary>
    /// Runs once, before the first test in this class; the database folder is two levels up from
    /// the test assembly's folder, under bin/DBdata.
    /// </summary>
    static WaterToWaterModelTests()
    {
        string db = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(WaterToWaterModelTests).Assembly.CodeBase).LocalPath), "..", "..", "bin", "DBdata"));
        // Each connection string names the file magData.n.edb and a password derived from the same
        // number n.
        string Db(int n) => "Data Source = " + Path.Combine(db, "magData." + n + ".edb") + "; Password = " + Generic.Fmt_3d(n);
        Generic.DB_CATALOG = Db(0); Generic.DB_FANCOIL = Db(1); Generic.DB_ENERGY = Db(2); Generic.DB_CHILLER = Db(4);
        Generic.DB_GULLIVER = Db(7); ConfigHelpers.DB_CONFIG = Db(3); ConfigHelpers.DB_RATES = Db(8);
    }

    /// <summary>
    /// Builds the full type name Selection.family.code; Assembly.CreateInstance returns null for an
    /// unknown name, so a misspelled code shows up as a NullReferenceException at the first call on
    /// the model.
    /// </summary>
    static T Model<T>(string family, string code) => (T)typeof(Generic).Assembly.CreateInstance("Selection." + family + "." + code);

    [Fact]
    public void WaterToWaterRatedAndListedForCapacity()
    {
        // a 60 Hz family: the energy data of the others is read with SQL the SQLite here lacks (window functions)
        var unit = Model<Selection.water_to_water._Base>("water_to_water", "WWM_1709_60HZ_CO");
        unit.Init("WWM_1709_60HZ_CO", Generic.eSelectionType.Checking, "WWM00501°°°");
        var DS = new sWWchiller { UnitCode = "WWM_1709_60HZ_CO", CommercialCode = "WWM00501°°°" };
        DS.Results.Cooling.ToDo = true;
        DS.Results.Cooling.InnerExchanger.OutletTemperature = 6.67;
        DS.Results.Cooling.OuterExchanger.OutletTemperature = 34.61;
        // Outlet temperatures of 6.67 °C for the user water and 34.61 °C for the source are the
        // conditions at which the rated capacity comes back unchanged.
        Assert.True(unit.GetUnitData(ref DS));
        var c = DS.Results.Cooling;
        Assert.Equal(50300, c.Capacity);                                     // the rated point
        var warm = new sWWchiller { UnitCode = "WWM_1709_60HZ_CO", CommercialCode = "WWM00501°°°" };
        warm.Results.Cooling.ToDo = true;
        warm.Results.Cooling.InnerExchanger.OutletTemperature = 12;
        warm.Results.Cooling.OuterExchanger.OutletTemperature = 30;
        Assert.True(unit.GetUnitData(ref warm));
        Assert.InRange(warm.Results.Cooling.Capacity, 50301, 70000);          // warmer user water, cooler source: more
        var asked = new sWWchiller();
        // 61000 ± 10 % is the range 54900 to 67100; the checked code's rated 50300 lies below it,
        // so that code is not expected in the list.
        asked.Results.Cooling.Capacity_Asked = 61000; asked.Results.Cooling.Capacity_Asked_Tolerance = 10;
        Assert.Equal(new[] { "WWM00601°°°" }, unit.GetAvailableUnits(new List<string> { "water_chiller", "version-standard" }, asked).Select(u => u.Item2));
        for (int i = 0; i < 2; i++)                                           // a code of no size, asked again: still refused, not taken from a load that never was
        {
            var none = new sWWchiller { UnitCode = "WWM_1709_60HZ_CO", CommercialCode = "WWM00701°°°" };
            none.Results.Cooling.ToDo = true;
            Assert.False(unit.GetUnitData(ref none));
        }
    }

    [Fact]
    public void ChilledBeamWaterStepSoughtForAMassFlow()
    {
        var beam = Model<Selection.chilled_beam._Base>("chilled_beam", "EHT_2003");
        beam.Init("EHT_2003", Generic.eSelectionType.Checking, "EHT2012A");
        // DS is declared outside the local function so Dimensions can still be read from the last
        // calculated structure after Cool returns only its cooling data.
        Generic.sChilledBeam DS = null;
        Generic.sChilledBeam.UnitResults.Data Cool(Generic.sChilledBeam.UnitResults.Data.CalcWith how, double step, double mass)
        {
            DS = new Generic.sChilledBeam { UnitCode = "EHT_2003", CommercialCode = "EHT2012A" };
            var d = DS.Results.Cooling;
            // Room at 26 °C and 50 %, fresh air at 16 °C and flow 10, water entering at 16 °C;
            // CalcMethod decides whether ThermalStep or MassFlow is the input and which one is
            // solved for.
            d.ToDo = true; d.CalcMethod = how; d.RoomTemperature = 26; d.RoomHumidity = 50; d.FreshAirTemperature = 16; d.FreshAirFlow = 10;
            d.WaterInletTemperature = 16; d.ThermalStep = step; d.MassFlow = mass;
            // On failure, the model's messages are joined into the assertion text.
            Assert.True(beam.CalculateUnit(ref DS), string.Join(",", DS.Messages.Select(m => m.message)));
            return DS.Results.Cooling;
        }
        var byMass = Cool(Generic.sChilledBeam.UnitResults.Data.CalcWith.MassFlow, 0, 0.04);
        Assert.InRange(byMass.ThermalStep, 0.1, 10);
        // The water leaves at its 16 °C inlet plus the step found.
        Assert.Equal(16 + byMass.ThermalStep, byMass.WaterOutletTemperature, 6);
        Assert.Equal(1200, DS.Dimensions.A);
        var byStep = Cool(Generic.sChilledBeam.UnitResults.Data.CalcWith.ThermalStep, byMass.ThermalStep, 0);   // the same point the other way
        Assert.InRange(byStep.CapacityWater, byMass.CapacityWater - 2, byMass.CapacityWater + 2);
        // Giving back the step found for 0.04 must yield 0.04 again to three decimals, with the
        // water capacity within 2 either way.
        Assert.Equal(0.04, byStep.MassFlow, 3);
    }

    [Fact]
    public void HeatPumpRatedAndListedForAnAskedCapacity()
    {
        var unit = Model<Selection.water_to_water._Base>("water_to_water", "NGW_2410_HP");
        unit.Init("NGW_2410_HP", Generic.eSelectionType.OnlyCoolingHeatingCapacity, null);
        var asked = new sWWchiller();                                   // as Calc_WW asks a heat pump: 45 kW ± 15 %, 12/7 °C user water, 10/5 °C source and 40/45 °C user water in heating
        asked.Results.Cooling.Capacity_Asked = 45000; asked.Results.Cooling.Capacity_Asked_Tolerance = 15;
        asked.Results.Cooling.InnerExchanger.OutletTemperature = 7;
        asked.Results.Heating.OuterExchanger.OutletTemperature = 5; asked.Results.Heating.InnerExchanger.OutletTemperature = 45;
        // With 15 % the window is 38250 to 51750, and only one code falls in it.
        Assert.Equal(new[] { "NGW0150S0000°°" }, unit.GetAvailableUnits(new List<string> { "water_heatpump", "version-standard" }, asked).Select(u => u.Item2));
        asked.Results.Cooling.Capacity_Asked_Tolerance = 30;                // 31.5..58.5 kW: two sizes, each listed
        Assert.Equal(new[] { "NGW0150S0000°°", "NGW0200S0000°°" }, unit.GetAvailableUnits(new List<string> { "water_heatpump", "version-standard" }, asked).Select(u => u.Item2));
        // Init runs again in checking mode with the larger code; the earlier Init was in
        // capacity-only mode with no code.
        unit.Init("NGW_2410_HP", Generic.eSelectionType.Checking, "NGW0200S0000°°");
        WaterToWaterResults Rate(double source, double heatSource)   // 7 °C user water in cooling, 45 °C in heating
        {
            var DS = new sWWchiller { UnitCode = "NGW_2410_HP", CommercialCode = "NGW0200S0000°°" };
            // Both modes are asked at once, so one GetUnitData call fills the cooling and the
            // heating results.
            DS.Results.Cooling.ToDo = DS.Results.Heating.ToDo = true;
            DS.Results.Cooling.InnerExchanger.OutletTemperature = 7; DS.Results.Cooling.OuterExchanger.OutletTemperature = source;
            DS.Results.Heating.InnerExchanger.OutletTemperature = 45; DS.Results.Heating.OuterExchanger.OutletTemperature = heatSource;
            Assert.True(unit.GetUnitData(ref DS));
            return DS.Results;
        }
        // Source water at 35 °C in cooling and 7 °C in heating gives the rated values: 55700
        // capacity and 11800 power in cooling, 65400 and 15100 in heating.
        var rated = Rate(35, 7);
        Assert.Equal(new[] { 55700, 11800, 65400, 15100 }, new[] { rated.Cooling.Capacity, rated.Cooling.Power, rated.Heating.Capacity, rated.Heating.Power });
        var off = Rate(30, 5);
        Assert.InRange(off.Cooling.Capacity, 55701, 60000);             // cooler source water: more cooling
        Assert.InRange(off.Heating.Capacity, 60000, 65399);             // colder source water: less heating
    }

    [Fact]
    public void HeatPumpHeatingPartLoadStartsFromTheHeatingRating()
    {
        var unit = Model<Selection.water_to_water._Base>("water_to_water", "WWMG_2510_60HZ_HP");
        unit.Init("WWMG_2510_60HZ_HP", Generic.eSelectionType.Checking, "WWMG00501°°°");
        var DS = new sWWchiller { UnitCode = "WWMG_2510_60HZ_HP", CommercialCode = "WWMG00501°°°" };
        DS.Results.Heating.ToDo = true;                                   // 12.22/6.67 °C source water, 35/40.56 °C user water
        DS.Results.Heating.OuterExchanger.OutletTemperature = 6.67; DS.Results.Heating.InnerExchanger.OutletTemperature = 40.56;
        // The 100 % row gives outlet temperatures and differences; the 50 % row gives inlet
        // temperatures instead, 12.22 °C and 35 °C, with differences of 2.8.
        DS.Results.Heating.PartLoadData.Add(new Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow { Load = 100, OuterWaterOut = 6.67, OuterWaterDt = 5.55, InnerWaterOut = 40.56, InnerWaterDt = 5.56 });
        DS.Results.Heating.PartLoadData.Add(new Aldenex.ChillerSelector.partLoad.WaterToWaterGridRow { Load = 50, OuterWaterIn = 12.22, OuterWaterDt = 2.8, InnerWaterIn = 35, InnerWaterDt = 2.8 });
        // GetUnitData fills Capacity and Power into each part-load row in place, in the order the
        // rows were added.
        Assert.True(unit.GetUnitData(ref DS), string.Join(",", DS.Messages.Select(m => m.message)));
        Assert.Equal(60000, DS.GeneralData.Heating.Capacity);
        var steps = DS.Results.Heating.PartLoadData;
        Assert.Equal(new[] { 60000, 14000 }, new[] { steps[0].Capacity, steps[0].Power });   // the heating rating, not the cooling one (50300, 11200)
        Assert.InRange(steps[1].Capacity, 29000, 31000);                 // half of it
    }

    [Fact]
    public void HeatPumpListedOnlyInTheAskedVersion()
    {
        var unit = Model<Selection.water_to_water._Base>("water_to_water", "WSH_HP");
        unit.Init("WSH_HP", Generic.eSelectionType.OnlyCoolingHeatingCapacity, null);
        var asked = new sWWchiller();
        asked.Results.Cooling.InnerExchanger.OutletTemperature = 7;
        asked.Results.Heating.OuterExchanger.OutletTemperature = 5; asked.Results.Heating.InnerExchanger.OutletTemperature = 45;
        // Only the lownoise-standard version filter is passed and no capacity is set on the
        // request, yet exactly one code comes back.
        Assert.Equal(new[] { "WSH0500L°" }, unit.GetAvailableUnits(new List<string> { "water_heatpump", "version-lownoise-standard" }, asked).Select(u => u.Item2));
    }

    [Fact]
    public void ChillerWithoutValveForItsApplicationKeepsTheWholeEnvelope()
    {
        var unit = Model<Selection.water_to_water._Base>("water_to_water", "WRL_1_CL");
        unit.Init("WRL_1_CL", Generic.eSelectionType.Checking, "WRL0200Z°");
        // Assert.Single requires exactly one cooling envelope for this code before its x range is
        // checked.
        var envelope = Assert.Single(unit.GetEnvelopes("WRL0200Z°", Generic.eCalcWhere.Cooling));
        Assert.Equal(new[] { -8.0, 18.0 }, new[] { envelope.MinX(), envelope.MaxX() });   // application "Z": neither side of 4 °C cut away
    }

    [Fact]
    public void DryCoolerVerifiedByItsFamily()
    {
        // The dry cooler is set up directly, without Init: fan code, diameter, count and coil
        // rows, then LoadValues must succeed before the model is asked to verify it.
        var unit = new Aldenex.RCDCSelector.Calculator.sRCDC { UnitFamily = "WDR" };
        unit.Fans.FanCode = "AX800"; unit.Fans.Diameter = 800; unit.Fans.Number = 3; unit.Exchangers.CoilRows = 4;
        Assert.True(unit.LoadValues());
        // Air enters at 35 °C and 50 %, and water enters at 45 °C and must leave at 40 °C.
        unit.Results.Fans.InletTemperature = 35; unit.Results.Fans.Humidity = 50;
        unit.Results.Exchangers.InletTemperature = 45; unit.Results.Exchangers.OutletTemperature = 40;
        var model = Model<Selection.dry_cooler._Base>("dry_cooler", unit.UnitFamily);
        Assert.True(model.VerifyUnit(ref unit), string.Join(",", unit.Messages.Select(m => m.message)));
        // Verification writes the commercial code into the structure it was given.
        Assert.Equal("WDR0831", unit.CommercialCode);
        Assert.InRange(unit.Results.Capacity, 90000, 130000);
        Assert.True(unit.Results.Exchangers.Flow > 0);                  // solved for the outlet asked
        unit.Results.OxyVap.isOnBoard = true;                             // WMV has no adiabatic option
        Assert.False(Model<Selection.dry_cooler._Base>("dry_cooler", "WMV").VerifyUnit(ref unit));
    }

    [Fact]
    public void HeatRecoveredBetweenExhaustAndFreshAir()
    {
        var unit = Model<Selection.heat_recovery._Base>("heat_recovery", "REPURO");
        unit.Init("REPURO", Generic.eSelectionType.Heat_Recovery, "REP100");
        unit.FreshSideFilter = "G4";
        // Four option boxes: boxes 0 and 2 start at 100 and 300, and the others at zero.
        var boxes = new[] { 100, 0, 300, 0 }.Select(v => new control_item { value = v }).ToList();
        unit.UpdateOptions("REP100", boxes);                                   // the flow and pressure boxes, as the check screen asks
        Assert.Equal(new double?[] { 200, 450, 450, 300 }, new[] { boxes[0].minimum_value, boxes[0].maximum_value, boxes[0].value, boxes[2].value });   // the fan curve's range: 100 below it goes to its top, 300 stays
        var DS = new Generic.sAirRecovery { UnitCode = "REPURO", CommercialCode = "REP100" };
        DS.RoomSide.Flow = 350; DS.RoomSide.DryTemperature = 20; DS.RoomSide.RelativeHumidity = 50;
        DS.AmbientSide.Flow = 350; DS.AmbientSide.DryTemperature = 0; DS.AmbientSide.RelativeHumidity = 80;
        Assert.True(unit.CalculateUnit(DS), string.Join(",", DS.Messages.Select(m => m.message)));
        Assert.InRange(DS.AmbientSide.OutletDryTemperature, 15, 17);          // the fresh air warmed by the exhaust
        Assert.InRange(DS.RoomSide.OutletDryTemperature, 5, 10);
        // The bounds are the flow in m3/s × 1.2 kg/m3 × 1005 J/kgK × the fresh air's rise:
        // 350/3600 × 1.2 × 1005 × 16 ≈ 1876, up to × 16.5 ≈ 1935.
        Assert.InRange(DS.Capacity, 350 / 3600.0 * 1.2 * 1005 * 16, 350 / 3600.0 * 1.2 * 1005 * 16.5);
        Assert.Equal(new[] { 20, 19, 18 }, DS.RoomSide.OutletFanData.Take(3).Select(f => f.FanSpeed));   // fastest first
        Assert.Equal(131, DS.RoomSide.OutletFanData[0].EffectivePressure);     // the curve at 350 m3/h
        DS.RoomSide.Flow = 1500;                                                // beyond the fan curve
        Assert.False(unit.CalculateUnit(DS));
        // The refusal is reported through the AirFlow message, which the calculation adds to the
        // same DS.
        Assert.Contains(DS.Messages, m => m.message == Generic.eCalcMessages.AirFlow);
    }
}
