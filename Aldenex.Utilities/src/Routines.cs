/*
 * Static helpers for a program's numeric and string work. The string helpers find markers by first
 * occurrence with IndexOf and return the input unchanged when a marker is missing. The curve
 * helpers evaluate polynomials packed into one array and, in GetYCurveCalculated, interpolate
 * across them with NewtonInterpolator. GetXIntersectionTwoFunctions finds where two functions meet
 * by repeatedly intersecting their chords, using the straight-line helpers for the slope,
 * intercept and crossing. It also has MD5 hex hashing and decibel summation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Aldenex.Utilities
{
    public static class Routines
    {
        /// <summary>
        /// Inserts after the first occurrence of strBegin. Example: "ab[]c" with "X" and "[" gives
        /// "ab[X]c".
        /// </summary>
        public static string InsertStringBetween(string strSource, string stringToInsert, string strBegin)
        {
            int startIndex = strSource.IndexOf(strBegin);

            if (startIndex != -1)
            {
                startIndex += strBegin.Length;
                return strSource.Insert(startIndex, stringToInsert);
            }
            else
                return strSource;
        }

        /// <summary>
        /// Removes the text between the first strBegin and the first strEnd after it, keeping both
        /// markers. Example: "a&lt;x&gt;b" with "&lt;" and "&gt;" gives "a&lt;&gt;b".
        /// </summary>
        public static string RemoveStringBetween(string strSource, string strBegin, string strEnd)
        {
            int startIndex = strSource.IndexOf(strBegin);

            if (startIndex != -1)
            {
                startIndex += strBegin.Length;
                int endIndex = strSource.IndexOf(strEnd, startIndex);

                if (endIndex != -1)
                {
                    string begin = strSource.Substring(0, startIndex);
                    string end = strSource.Substring(endIndex);
                    return begin + end;
                }
                else
                    return strSource;
            }
            else
                return strSource;
        }

        /// <summary>
        /// Returns the text between the first strBegin and the first strEnd after it, or an empty
        /// string when either is missing. Example: "k=[v];" with "[" and "]" gives "v", or "v]"
        /// with includeEnd.
        /// </summary>
        public static string GetStringBetween(string strSource, string strBegin, string strEnd,
            bool includeBegin = false, bool includeEnd = false)
        {
            string[] ar = { string.Empty, string.Empty };

            int startIndex = strSource.IndexOf(strBegin);

            if (startIndex != -1)
            {
                if (includeBegin)
                    startIndex -= strBegin.Length;

                strSource = strSource.Substring(startIndex + strBegin.Length);
                int start = strSource.IndexOf(strEnd);
                if (start != -1)
                {
                    if (includeEnd)
                        start += strEnd.Length;

                    ar[0] = strSource.Substring(0, start);

                    if (start + strEnd.Length < strSource.Length)
                        ar[1] = strSource.Substring(start + strEnd.Length);
                }
            }
            else
                ar[1] = strSource;

            return ar[0];
        }


        /// <summary>
        /// Copies length elements starting at startIndex. Array.Copy throws if that range runs past
        /// the end of data.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int startIndex, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, startIndex, result, 0, length);
            return result;
        }


        /// <summary>
        /// Copies row rowIndex across every column, GetLength(1) wide.
        /// </summary>
        public static T[] GetRowMatrix<T>(T[,] matrix, int rowIndex)
        {
            int length = matrix.GetLength(1);
            T[] ar = new T[length];

            for (int i = 0; i < length; i++)
                ar[i] = matrix[rowIndex, i];

            return ar;
        }

        /// <summary>
        /// The last element is x; the others are polynomial coefficients, highest power first.
        /// Example: {2,3,5,4} gives 2·4² + 3·4 + 5 = 49. A single element is returned as a
        /// constant.
        /// </summary>
        public static double GetYCurve(double[] parameters)
        {
            double result = 0;
            if (parameters.Length == 0)
                return 0;
            else if (parameters.Length == 1)
                return parameters[0];
            else
            {
                for (int i = 0; i < (parameters.Length - 1); i++)
                {
                    result += parameters[i] * Math.Pow(parameters[parameters.Length - 1], parameters.Length - 2 - i);
                }
                return result;
            }
        }

        /// <summary>
        /// Layout: [0] is the curve count, [1] is the coefficients per curve, [2] is the input to
        /// interpolate at, then one block per curve of a key followed by its coefficients, and
        /// finally x. Example with two curves of two coefficients: {2,2,1.5, 1,a,b, 2,c,d, x}.
        /// </summary>
        public static double GetYCurveCalculated(double[] parameters)
        {
            double result = 0;
            if (parameters.Length == 0)
                return 0;
            else if (parameters.Length == 1)
                return parameters[0];
            else
            {
                List<double[]> m = new List<double[]>();
                int qtaSamples = (int)parameters[0];
                int qtaParams = (int)parameters[1];
                double input = parameters[2];

                for (int i = 0; i < qtaSamples; i++)
                {
                    // Evaluates curve i at the final x by appending x to its coefficients.
                    double y = GetYCurve(SubArray<double>(parameters, 4 + i * (qtaParams + 1), qtaParams).Concat<double>(new double[] { parameters[parameters.Length - 1] }).ToArray<double>());
                    m.Add(new double[2] { parameters[3 + i * (qtaParams + 1)], y });
                }

                // The pairs (key, y) become the samples, and the result is their interpolation at
                // the input.
                NewtonInterpolator newton = new NewtonInterpolator();
                newton.setListSamples(m);
                result = newton.Calculate(input);

                return result;
            }
        }


        /// <summary>
        /// It returns a random number between the minimum and the maximum.
        /// </summary>        
        public static double GetRandomDouble(double minimum, double maximum, Random random = null)
        {
            // A new Random is made only when none is passed. NextDouble lies in [0,1), so the
            // result lies in [minimum, maximum).
            if (random == null)
                random = new Random();

            return random.NextDouble() * (maximum - minimum) + minimum;
        }


        /// <summary>
        /// Evaluates at minimum, then at maximum, then at the crossing of the two chords through
        /// the last two samples of each function. Each function receives its parameters with x
        /// appended. Returns x once the two values are within tolerance and, unless valueOuterRange
        /// is set, x lies inside the range. Returns null after 30 evaluations or when the chords
        /// are vertical or parallel.
        /// </summary>
        public static double? GetXIntersectionTwoFunctions(double xRangeMin, double xRangeMax,
                                                           Func<double[], double> Funct1, double[] Funct1Params,
                                                           Func<double[], double> Funct2, double[] Funct2Params,
                                                           double tolerance = 0.1,
                                                           bool valueOuterRange = false)
        {
            double? result = null;
            List<double[]> m = new List<double[]>();
            double x = 0;
            int it = 30;
            double minimum = xRangeMin;
            double maximum = xRangeMax;

            // A zero tolerance is rejected because no value could ever match.
            if (tolerance == 0)
                throw new ArgumentException("Tolerance cannot be 0");


            while (it > 0)
            {
                if (m.Count() == 0)
                    x = minimum;

                if (m.Count() == 1)
                    x = maximum;

                if (m.Count() >= 2)
                {
                    double? xIntersection = GetXIntersectionTwoStraightLines(m[m.Count() - 1][0], m[m.Count() - 1][1], m[m.Count() - 2][0], m[m.Count() - 2][1],
                                                                   m[m.Count() - 1][0], m[m.Count() - 1][2], m[m.Count() - 2][0], m[m.Count() - 2][2]);
                    if (xIntersection == null)
                        break;
                    x = xIntersection.Value;
                }

                double y1 = Funct1(Funct1Params.Concat(new double[] { x }).ToArray());
                double y2 = Funct2(Funct2Params.Concat(new double[] { x }).ToArray());

                if (((y1 - tolerance) <= y2) && ((y1 + tolerance) >= y2))
                {
                    if (valueOuterRange || ((x >= xRangeMin) && (x <= xRangeMax)))
                    {
                        result = x;
                        break;
                    }
                    else
                    {
                        // A match outside the range clears the samples and picks new bounds. After
                        // the current point is added below, the next trial uses the new maximum.
                        m = new List<double[]>();
                        Random rnd = new Random();
                        minimum = Utilities.Routines.GetRandomDouble(xRangeMin, xRangeMax - (xRangeMax - xRangeMin), rnd);
                        maximum = Utilities.Routines.GetRandomDouble(minimum, xRangeMax, rnd);
                    }
                }

                // Samples are kept as {x, y1, y2}.
                m.Add(new double[3] { x, y1, y2 });

                it--;
            }

            return result;
        }







        /// <summary>
        /// Ritorna l'intersezione tra due rette nel piano cartesiano.
        /// </summary>
        public static double? GetXIntersectionTwoStraightLines(double line1_p1_x, double line1_p1_y, double line1_p2_x, double line1_p2_y,
                                                               double line2_p1_x, double line2_p1_y, double line2_p2_x, double line2_p2_y)
        {
            // Works from the slope-intercept forms y = m·x + q and returns x = (q2−q1)/(m1−m2).
            // Example: (0,0)-(2,2) gives m 1 and q 0; (0,4)-(2,0) gives m −2 and q 4; x = 4/3.
            double? line1_M = GetCoeff_M_StraightLine(line1_p1_x, line1_p1_y, line1_p2_x, line1_p2_y);
            double? line1_Q = GetCoeff_Q_StraightLine(line1_p1_x, line1_p1_y, line1_p2_x, line1_p2_y);

            double? line2_M = GetCoeff_M_StraightLine(line2_p1_x, line2_p1_y, line2_p2_x, line2_p2_y);
            double? line2_Q = GetCoeff_Q_StraightLine(line2_p1_x, line2_p1_y, line2_p2_x, line2_p2_y);

            // A null slope means that line is vertical.
            if (line1_M == null)
                return null;

            if (line2_M == null)
                return null;

            // Equal slopes mean parallel lines with no single crossing.
            if (line1_M == line2_M)
                return null;

            return ((line2_Q - line1_Q) / (line1_M - line2_M));
        }


        /// <summary>
        /// Ritorna il coefficiente 'm' relativo all'equazione di una retta nel piano cartesiano.
        /// </summary>       
        public static double? GetCoeff_M_StraightLine(double line_p1_x, double line_p1_y, double line_p2_x, double line_p2_y)
        {
            // Identical x coordinates would divide by zero, so null is returned.
            if (line_p2_x == line_p1_x)
                return null;

            return ((line_p2_y - line_p1_y) / (line_p2_x - line_p1_x));
        }


        /// <summary>
        /// Ritorna il coefficiente 'q' relativo all'equazione di una retta nel piano cartesiano.
        /// </summary>       
        public static double? GetCoeff_Q_StraightLine(double line_p1_x, double line_p1_y, double line_p2_x, double line_p2_y)
        {
            if (line_p2_x == line_p1_x)
                return null;

            // Gives the y at x = 0 of the line through both points; the equal-x case again returns
            // null.
            return ((line_p2_x * line_p1_y - line_p1_x * line_p2_y) / (line_p2_x - line_p1_x));
        }



        /// <summary>
        /// Returns 32 uppercase hex characters.
        /// </summary>
        public static string CalculateMD5Hash(string input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding turns each non-ASCII character into '?', so such inputs can hash
            // alike.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }


        /// <summary>
        /// It converts the dBs in a logarithmic sum.
        /// </summary>      
        public static double CalculateLogarithmicSum(double[] values)
        {
            // Converts each decibel value to linear power, sums them, and converts back. Example:
            // {90, 90} gives about 93.01. An empty array gives log10(0), which is negative
            // infinity.
            double logSum = 0.0;

            for (int i = 0; i < values.Count<double>(); i++)
                logSum += Math.Pow(10.0, values[i] / 10.0);

            logSum = 10.0 * Math.Log10(logSum);

            return logSum;
        }


    }
}
