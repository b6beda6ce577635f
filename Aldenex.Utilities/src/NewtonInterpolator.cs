using System.Collections.Generic;

namespace Aldenex.Utilities
{
    /// <summary>
    /// Newton divided-difference polynomial through the samples {x, y}.
    /// </summary>
    public class NewtonInterpolator
    {
        private List<double[]> samples = new List<double[]>();

        /// <summary>
        /// Copies the list but shares the sample arrays.
        /// </summary>
        public void setListSamples(List<double[]> m)
        {
            samples = new List<double[]>(m);
        }

        public void setListSamples(List<List<double>> m)
        {
            samples.Clear();
            foreach (List<double> row in m)
                samples.Add(row.ToArray());
        }

        /// <summary>
        /// Appends to the samples already set.
        /// </summary>
        public void setSample(double[] sample)
        {
            samples.Add(sample);
        }

        /// <summary>
        /// Needs at least one sample and distinct x values; a repeated x divides by zero.
        /// </summary>
        public double Calculate(double x)
        {
            int n = samples.Count;
            double[] c = new double[n];
            for (int i = 0; i < n; i++)
                c[i] = samples[i][1];

            // c[i] becomes the divided difference f[x0..xi]
            for (int j = 1; j < n; j++)
                for (int i = n - 1; i >= j; i--)
                    c[i] = (c[i] - c[i - 1]) / (samples[i][0] - samples[i - j][0]);

            // Horner evaluation of the Newton form.
            double result = c[n - 1];
            for (int i = n - 2; i >= 0; i--)
                result = result * (x - samples[i][0]) + c[i];
            return result;
        }
    }
}
