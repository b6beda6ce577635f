using System;
using System.Collections.Generic;

namespace Selection
{
    /// <summary>
    /// Regression of the points of a curve (a pump's available pressure against its flow) by least squares, of the
    /// second degree (lower with fewer points): Init clears the points, XYAdd adds one, RegVal gives the curve at x.
    /// </summary>
    public class PolyCalc
    {
        private readonly List<double> xs = new List<double>(), ys = new List<double>();

        public void Init() { xs.Clear(); ys.Clear(); }

        public void XYAdd(double x, double y) { xs.Add(x); ys.Add(y); }

        public double RegVal(double x)
        {
            int n = Math.Min(3, xs.Count);
            double[,] a = new double[n, n], b = new double[n, 1];
            for (int k = 0; k < xs.Count; k++)
                for (int i = 0; i < n; i++)
                {
                    b[i, 0] += ys[k] * Math.Pow(xs[k], i);
                    for (int j = 0; j < n; j++) a[i, j] += Math.Pow(xs[k], i + j);
                }
            double[,] c = Utilities.Matrix.SolveLinear(a, b);
            double y = 0;
            for (int i = n - 1; i >= 0; i--) y = y * x + c[i, 0];
            return y;
        }
    }
}
