using System.Runtime.CompilerServices;
using Aldenex.ChillerSelector;
using Xunit;
using static Aldenex.ChillerSelector.Calculator;

/// <summary>The ChillerSelector pieces the engines rest on: glycol, polynomials, envelopes, part load.</summary>
public class CalculatorTests
{
    static CalculatorTests() => RuntimeHelpers.RunClassConstructor(typeof(DataTests).TypeHandle);

    [Fact]
    public void GlycolCorrectsCapacityAndDrops()
    {
        var glycol = new glycolData { Glycol = glycolData.GlycolType.Ethylene, GlycolPercentage = 30 };
        Assert.InRange(glycol.GetCapacityCoefficient(), 0.9, 0.999);
        Assert.True(glycol.GetDropsCoefficient(10) > 1);
        glycol.OperatingMode = OperatingMode.Heating;
        Assert.Equal(1, glycol.GetCapacityCoefficient());
        glycol.GlycolPercentage = 70;
        Assert.Equal(glycolData.GLYCOL_VALUE_MAX, glycol.GlycolPercentage);
    }

    [Fact]
    public void PolynomialAndEnvelope()
    {
        var pd = new double[] { 1, 0.01, 0.02, 0, 0, 0, 0, 0, 0, 0 };
        Assert.Equal(1 + 0.35 + 0.14, CalculatePolynomial(35, 7, pd), 9);
        Assert.Equal(1, CalculatePolynomial(35, 7, 35, 7, pd));
        var bounds = new double[,] { { -10, 46, 46, double.NaN, -10 }, { 5, 5, 15, 0, 15 } };
        Assert.True(CheckEnvelope(30, 10, bounds));
        Assert.False(CheckEnvelope(50, 10, bounds));
    }

    // The ESEER of a unit with part-load steps follows its declared value through Z; one without steps has none.
    [Fact]
    public void PartLoadEseer()
    {
        var load = new partLoad();
        double eseer = load.ESEER("NRGI_2002_CO", "0800", "0", "A", 80000, 25000, 5, 50, 0, false, out double z, null, CalculationRules.EN14511_2013);
        Assert.True(eseer > 0 && z == 1, "ESEER " + eseer);
        Assert.Equal(4.2, load.ESEER("NRGI_2002_CO", "0800", "0", "A", 80000, 25000, 5, 50, 4.2, false, out z, null, CalculationRules.EN14511_2013), 6);
        Assert.NotEqual(1, z);
        Assert.Equal(0, load.ESEER("NGW_2410_HP", "0150", "S", "", 80000, 25000, 5, 50, 0, false, out z, null, CalculationRules.EN14511_2013));
    }
}
