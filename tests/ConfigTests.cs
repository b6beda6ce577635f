using System;
using Xunit;
using zentaVio.TridentGoalSeek;

public class ConfigTests
{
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
