using System;
using System.IO;
using Aldenex.Configurator;
using Aldenex.RalvaNo;
using Xunit;
using zentaVio;
using zentaVio.TridentGoalSeek;

/// <summary>Configurator, prices, dry coolers and remote condensers, fan-coil data and goal seek, on the built databases.</summary>
public class ConfigTests
{
    static ConfigTests()
    {
        string db = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(ConfigTests).Assembly.CodeBase).LocalPath), "..", "..", "bin", "DBdata"));
        string Db(int n) => "Data Source = " + Path.Combine(db, "magData." + n + ".edb") + "; Password = " + Generic.Fmt_3d(n);
        Generic.DB_FANCOIL = Db(1); Generic.DB_GULLIVER = Db(7); ConfigHelpers.DB_CONFIG = Db(3); ConfigHelpers.DB_RATES = Db(8);
    }

    [Fact]
    public void CommercialCodeDecodedPricedAndRebuilt()
    {
        var cfg = new ConfigEngine("EHT_2003") { CommercialCode = "eht2012A" };
        Assert.Equal(new[] { "20", "12", "A" }, cfg.GetChosenOptions());
        Assert.Equal(1150, cfg.UnitRateIta);                       // unit 1000 + rod A 150
        Assert.Equal("EHT_SHORT", cfg.GenericModel);
        Assert.True(cfg.SetKey("rod_size", "B"));
        Assert.True(cfg.SetKey("length", "24"));
        Assert.Equal("EHT2024B", cfg.CommercialCode);
        Assert.Equal(1000, cfg.UnitRateIta);
        Assert.Equal("EHT_LONG", cfg.GenericModel);                 // rule "length >= 21"
    }

    [Fact]
    public void InvalidCodeAndForbiddenOptionRefused()
    {
        var cfg = new ConfigEngine("EHT_2003") { CommercialCode = "EHT2009A" };
        Assert.False(cfg.ConfigData.ValidateCommercialCode("EHT2099A", out _));
        cfg.CommercialCode = "EHT2099A";
        Assert.Equal(ConfigEngine.MessageTypes.ParsingCodeError, cfg.Message.Item3);
        Assert.False(cfg.SetKey("rod_size", "D"));                  // "length:09 -rod_size:D"
        Assert.Equal("EHT2009A", cfg.CommercialCode);
        Assert.True(ConfigHelpers.GetDecodeComCode("EHT2030D", "EHT_2003", out var codes));
        Assert.Equal(new[] { "EHT_2003" }, codes);
    }

    [Fact]
    public void FanCoilPerformancesRead()
    {
        var perf = new DBManager(Generic.DB_FANCOIL).GetUnitPerformance("FCZ200", "VCZ", "", "", "", false)[0];
        Assert.Equal(1.9, perf.cool.nominalPowerTotal);
        Assert.Equal(UnitPowerSupply.PS230V50Hz, perf.powerSupply);
        Assert.Equal(476, perf.unitSet.rateItaly);                  // FCZ200 412 + VCZ 64
        Assert.Empty(new DBManager(Generic.DB_FANCOIL).GetUnitPerformance("FCZ200", "", "", "", "", true));
    }

    class Root : IGoalSeekAlgorithm
    {
        public decimal Calculate(decimal x) => (decimal)Math.Sqrt((double)x) * x; // none below 0
    }

    [Fact]
    public void GoalSeekFindsRootAndSolveLinear()
    {
        Assert.Equal(Math.Pow(15, 2 / 3.0), (double)new GoalSeek(new Root()).SeekResult(15m, 5).InputVariable.Value, 4);
        var x = Utilities.Matrix.SolveLinear(new double[,] { { 0, 2, 1 }, { 1, 1, 1 }, { 2, 1, 0 } }, new double[,] { { 7 }, { 6 }, { 4 } });
        Assert.Equal(new[] { 1.0, 2, 3 }, new[] { x[0, 0], x[1, 0], x[2, 0] }, new Cmp());
        Assert.ThrowsAny<ApplicationException>(() => Utilities.Matrix.SolveLinear(new double[,] { { 1, 2 }, { 2, 4 } }, new double[,] { { 1 }, { 2 } }));
    }
    class Cmp : System.Collections.Generic.IEqualityComparer<double> { public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-9; public int GetHashCode(double d) => 0; }
}
