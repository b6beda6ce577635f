/*
 * Tests the configurators, accessory prices and multipliers, dry-cooler and remote-condenser
 * sizing, fan-coil data, goal seek and the linear solver against the built databases. The static
 * constructor points the shared static connection strings of Generic and ConfigHelpers at the
 * DBdata folder before any test runs, and every test reads the data through those fields. Each
 * test builds its own engines and units, so the tests need no set order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Aldenex.Configurator;
using Aldenex.RCDCSelector;
using Calculator = Aldenex.RCDCSelector.Calculator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Aldenex.RalvaNo;
using Xunit;
using zentaVio;
using zentaVio.TridentGoalSeek;

/// <summary>Configurator, prices, dry coolers and remote condensers, fan-coil data and goal seek, on the built databases.</summary>
public class ConfigTests
{
    static ConfigTests()
    {
        // The folder is found from the test assembly's own directory, two levels up and then into
        // bin/DBdata, so the tests depend on where the assembly is built.
        string db = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(ConfigTests).Assembly.CodeBase).LocalPath), "..", "..", "bin", "DBdata"));
        // Each database's connection string is built from its number n, which also names its file,
        // for example magData.3.edb for n = 3.
        string Db(int n) => "Data Source = " + Path.Combine(db, "magData." + n + ".edb") + "; Password = " + Generic.Fmt_3d(n);
        Generic.DB_CATALOG = Db(0); Generic.DB_FANCOIL = Db(1); Generic.DB_GULLIVER = Db(7); ConfigHelpers.DB_CONFIG = Db(3); ConfigHelpers.DB_RATES = Db(8);
        // The rates database is given a second time, as a file path paired with a second value,
        // separate from its connection string.
        ConfigHelpers.DB_ATTACHED_RATES = Tuple.Create(Path.Combine(db, "magData.8.edb"), Generic.Fmt_3d(8));
    }

    [Fact]
    public void CommercialCodeDecodedPricedAndRebuilt()
    {
        // A lower-case code is accepted; it is decoded into the options 20, 12 and A, and written
        // back upper-case once a key changes.
        var cfg = new ConfigEngine("EHT_2003") { CommercialCode = "eht2012A" };
        Assert.Equal(new[] { "20", "12", "A" }, cfg.GetChosenOptions());
        Assert.Equal(1150, cfg.UnitRateIta);                       // unit 1000 + rod A 150
        Assert.Equal("EHT_SHORT", cfg.GenericModel);
        Assert.True(cfg.SetKey("rod_size", "B"));
        // Changing two keys rebuilds the code from the new options and picks the generic model
        // again.
        Assert.True(cfg.SetKey("length", "24"));
        Assert.Equal("EHT2024B", cfg.CommercialCode);
        Assert.Equal(1000, cfg.UnitRateIta);
        Assert.Equal("EHT_LONG", cfg.GenericModel);                 // rule "length >= 21"
    }

    [Fact]
    public void AccessoriesAndMultipliersRead()
    {
        // Exactly one accessory is expected for that model and code in Italian.
        var accessory = Assert.Single(ConfigHelpers.Accessory.LoadAccessories("NRGI_2002_CO", "NRGI08000A000°", "it"));
        Assert.Equal("Antivibranti a molla", accessory.Description);
        Assert.Equal("Anti-vibration", accessory.FamilyDescription);   // no Italian header label: English one
        Assert.True(Assert.Single(ConfigHelpers.Accessory.LoadAccessories("NGW_2410_HP", "NGW0150S", "en")).RateMissing);   // no price
        // The multipliers come back as an object that holds three doubles; EGRunit also takes the
        // model.
        Assert.Equal(new[] { 0.02, 0.005, 0.01 }, (double[])ConfigHelpers.GetPriceMultiplier(ConfigHelpers.PriceType.EGRvisit));
        Assert.Equal(new[] { 0.021, 0.35, 2 }, (double[])ConfigHelpers.GetPriceMultiplier(ConfigHelpers.PriceType.EGRunit, "NRGI_2002_CO"));
    }

    [Fact]
    public void InvalidCodeAndForbiddenOptionRefused()
    {
        var cfg = new ConfigEngine("EHT_2003") { CommercialCode = "EHT2009A" };
        // Validating a code on its own leaves cfg unchanged.
        Assert.False(cfg.ConfigData.ValidateCommercialCode("EHT2099A", out _));
        cfg.CommercialCode = "EHT2099A";
        // A refused code is reported in the third item of Message, and the earlier code is kept,
        // as the check after the refused option also shows.
        Assert.Equal(ConfigEngine.MessageTypes.ParsingCodeError, cfg.Message.Item3);
        Assert.False(cfg.SetKey("rod_size", "D"));                  // "length:09 -rod_size:D"
        Assert.Equal("EHT2009A", cfg.CommercialCode);
        // Decoding returns the models the code can belong to, here only EHT_2003.
        Assert.True(ConfigHelpers.GetDecodeComCode("EHT2030D", "EHT_2003", out var codes));
        Assert.Equal(new[] { "EHT_2003" }, codes);
    }

    // "Next size" without forcing steps to the adjacent size (the heat recovery check's menu).
    [Fact]
    public void NextSizeStepsToTheAdjacentSize()
    {
        var cfg = new ConfigEngine("REPURO") { CommercialCode = "REP100" };
        Assert.True(cfg.SizeNext(false));
        Assert.Equal("REP170", cfg.CommercialCode);
        Assert.False(cfg.SizeNext(false));                          // already the last size
    }

    [Fact]
    public void OlderConfiguratorDecodesItsCodes()
    {
        // The older engine writes ° for each field left at its default, seven fields here.
        var cfg = new zentaVio.ConfigEngine("ANL_1_CO", "ANL") { CommercialCode = "ANL025°D°°M°" };
        Assert.Equal(new[] { "025", "°", "D", "°", "°", "M", "°" }, cfg.GetChosenOptions());
        Assert.False(cfg.SetKey("plumbing", "Q"));                  // "heat_recovery:D -plumbing:Q"
        Assert.True(cfg.SetKey("plumbing", "N"));
        cfg.CommercialCode = "ANL030°D°°M°";                        // no such size: ignored
        // The code is not replaced, and the plumbing N set above is kept in it.
        Assert.Equal("ANL025°D°NM°", cfg.CommercialCode);
        cfg.CommercialCode = "ANL025X°°°M°";                        // no model X: refused
        Assert.Equal(zentaVio.ConfigEngine.MessageTypes.ParsingCode, cfg.Message.Item3);
        cfg.CommercialCode = "ANL 020°D°°M°";                       // a space before the size
        Assert.Equal("ANL020°D°°M°", cfg.CommercialCode);
        // The version text changes only once plumbing N is also chosen.
        Assert.Equal("Standard", cfg.GetFieldText("version", "°"));   // "#.D.N.." wants plumbing N too
        Assert.True(cfg.SetKey("plumbing", "N"));
        Assert.Equal("Recovery, plumbing N", cfg.GetFieldText("version", "°"));
    }

    [Fact]
    public void FanCoilPerformancesRead()
    {
        // The first performance row returned for FCZ200 with its VCZ accessory is checked.
        var perf = new DBManager(Generic.DB_FANCOIL).GetUnitPerformance("FCZ200", "VCZ", "", "", "", false)[0];
        Assert.Equal(1.9, perf.cool.nominalPowerTotal);
        Assert.Equal("open_all", perf.accessoryKitValve);          // acc_kit_valvola (acc_filtro empty)
        Assert.Equal(UnitPowerSupply.PS230V50Hz, perf.powerSupply);
        Assert.Equal(476, perf.unitSet.rateItaly);                  // FCZ200 412 + VCZ 64
        // The same unit with no accessory and the last flag set returns no rows.
        Assert.Empty(new DBManager(Generic.DB_FANCOIL).GetUnitPerformance("FCZ200", "", "", "", "", true));
        Assert.Equal(UnitPowerSupply.PS230V50Hz, Assert.Single(Aldenex.Utilities.UnitVersion.GetPowerSupplies("FCZ")).Item2);
    }

    /// <summary>
    /// Builds a unit that carries only the operating conditions: the air inlet at 50 % humidity and
    /// the water inlet and outlet.
    /// </summary>
    static Calculator.sRCDC Operating(double air, double waterIn, double waterOut)
    {
        var op = new Calculator.sRCDC();
        op.Results.Fans.InletTemperature = air; op.Results.Fans.Humidity = 50;
        op.Results.Exchangers.InletTemperature = waterIn; op.Results.Exchangers.OutletTemperature = waterOut;
        return op;
    }

    [Fact]
    public void DryCoolerSizedForCapacity()
    {
        // The list starts as null and is handed over by ref; the test expects sizeUnit to fill it
        // with the chosen unit.
        List<Calculator.sRCDC> units = null;
        var sizing = new dry_coolers(ref units);
        Assert.True(sizing.sizeUnit(Operating(35, 45, 40), 100000, 1, 0, 100, 1, 0, 0, 100, 10000, 10000, 10000));
        var unit = Assert.Single(units);                           // WDR0821 falls short of 90 kW
        Assert.Equal("WDR0831", unit.CommercialCode);
        // 100000 W is asked for, and the chosen size must give between 90 and 115 kW.
        Assert.InRange(unit.Results.Capacity, 90000, 115000);
        Assert.Equal(13200, unit.Rate);
        var hot = Operating(45, 42, 38);                            // air between the water temperatures
        // Air at 45 °C cannot cool water from 42 to 38 °C, so sizing fails and the reason is left
        // on the conditions passed in.
        Assert.False(sizing.sizeUnit(hot, 100000, 1, 0, 100, 1, 0, 0, 100, 10000, 10000, 10000));
        Assert.Equal(Generic.eCalcMessages.OutOfLimits, hot.Messages[0].message);
    }

    [Fact]
    public void DryCoolerConnectionKitOneSizeUp()
    {
        Assert.Equal("3/4\"", Common.DiametroAttacchiDryCoolers(2000));   // a small coil flow
        // The connection kit is one pipe size above the coil's connection: 3/4" gives 1", and
        // 2"1/2 gives 3".
        Assert.Equal("1\"", Common.DiametroKitConnessione("3/4\""));
        Assert.Equal("3\"", Common.DiametroKitConnessione("2\"1/2"));
    }

    [Fact]
    public void RemoteCondenserChecked()
    {
        var unit = new Calculator.sRCDC { UnitFamily = "CDR", Refrigerant = Calculator.RefrigerantTypes.R410A };
        unit.Fans.FanCode = "AX800"; unit.Fans.Diameter = 800; unit.Fans.Number = 2; unit.Exchangers.CoilRows = 3;
        // LoadValues finds the commercial code from the family, refrigerant, fans and coil rows.
        Assert.True(unit.LoadValues());
        Assert.Equal("CDR0821", unit.CommercialCode);
        unit.Results.Fans.InletTemperature = 35; unit.Results.Exchangers.CondensingTemperature = 50;
        // The CDR model is created by its type name through reflection, from the assembly that
        // holds its base class.
        var model = (Selection.remote_condenser._Base)typeof(Selection.remote_condenser._Base).Assembly.CreateInstance("Selection.remote_condenser.CDR");
        Assert.True(model.VerifyUnit(ref unit));
        Assert.InRange(unit.Results.Capacity, 100000, 140000);
        Assert.Equal(26000, unit.Results.Fans.Flow);
        unit.Results.Exchangers.CondensingTemperature = 40;         // less than 8 K above the air
        Assert.False(model.VerifyUnit(ref unit));
        Assert.Equal(Generic.eCalcMessages.OutOfLimits, unit.Messages[0].message);
    }

    /// <summary>
    /// f(x) = x·√x = x^1.5.
    /// </summary>
    class Root : IGoalSeekAlgorithm
    {
        public decimal Calculate(decimal x) => (decimal)Math.Sqrt((double)x) * x; // none below 0
    }

    [Fact]
    public void GoalSeekFindsRootAndSolveLinear()
    {
        // Solving x^1.5 = 15 gives x = 15^(2/3) ≈ 6.08, checked to 4 decimals.
        Assert.Equal(Math.Pow(15, 2 / 3.0), (double)new GoalSeek(new Root()).SeekResult(15m, 5).InputVariable.Value, 4);
        // 2y+z=7, x+y+z=6 and 2x+y=4 give x=1, y=2, z=3; the first pivot is 0, so rows must be
        // exchanged to solve it.
        var x = Utilities.Matrix.SolveLinear(new double[,] { { 0, 2, 1 }, { 1, 1, 1 }, { 2, 1, 0 } }, new double[,] { { 7 }, { 6 }, { 4 } });
        Assert.Equal(new[] { 1.0, 2, 3 }, new[] { x[0, 0], x[1, 0], x[2, 0] }, new Cmp());
        // The second row is twice the first, so the matrix is singular and an
        // ApplicationException, or one derived from it, is expected.
        Assert.ThrowsAny<ApplicationException>(() => Utilities.Matrix.SolveLinear(new double[,] { { 1, 2 }, { 2, 4 } }, new double[,] { { 1 }, { 2 } }));
    }
    /// <summary>
    /// Compares doubles within 1e-9; every hash is 0, so values counted as equal always share a
    /// hash.
    /// </summary>
    class Cmp : System.Collections.Generic.IEqualityComparer<double> { public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-9; public int GetHashCode(double d) => 0; }
}
