/*
 * Interpolates over a table of samples in any number of dimensions. Each row is a set of key
 * values followed by the output in its last column. SetSamples loads and checks the table, and
 * SetInputs gives one value per key column in order. Calculate recursively groups rows by their
 * first key, interpolates each group over the remaining keys, then interpolates the group results
 * along the first key. The one-dimensional steps use NewtonInterpolator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Aldenex.Utilities
{
    public class SpatialInterpolator
    {
        /// <summary>
        /// Rows of key columns followed by one output column.
        /// </summary>
        private List<List<double>> matrix;
        private List<double> input;


        public SpatialInterpolator()
        {
            matrix = new List<List<double>>();
            input = new List<double>();
        }

        /// <summary>
        /// Clears first, so a rejected row leaves the rows before it loaded.
        /// </summary>
        public void SetSamples(double[,] m)
        {
            matrix.Clear();

            for (int r = 0; r < m.GetLength(0); r++)
            {
                for (int l = 0; l < matrix.Count; l++)
                {
                    bool dup = true;
                    // Compares every column but the last, so rows with the same keys count as
                    // duplicates even if their outputs differ.
                    for (int c = 0; c < matrix[l].Count - 1; c++)
                    {
                        if (matrix[l][c] != m[r, c])
                        {
                            dup = false;
                            break;
                        }
                    }
                    if (dup)
                        throw new SpatialInterpolatorException("Duplicate key in matrix");
                }

                List<double> row = new List<double>();
                for (int c = 0; c < m.GetLength(1); c++)
                    row.Add(m[r, c]);

                matrix.Add(row);
            }
        }


        /// <summary>
        /// Unlike the array overload, this checks that every row has the first row's length.
        /// </summary>
        public void SetSamples(List<List<double>> m)
        {
            matrix.Clear();

            for (int r = 0; r < m.Count; r++)
            {
                if (r > 0)
                {
                    if (m[0].Count != m[r].Count)
                        throw new SpatialInterpolatorException("Matrix must be rectangular");
                }

                for (int l = 0; l < matrix.Count; l++)
                {
                    bool dup = true;
                    for (int c = 0; c < matrix[l].Count - 1; c++)
                    {
                        if (matrix[l][c] != m[r][c])
                        {
                            dup = false;
                            break;
                        }
                    }
                    if (dup)
                        throw new SpatialInterpolatorException("Duplicate key in matrix");
                }

                // Stores the caller's row lists themselves, so later changes to them change the
                // samples.
                matrix.Add(m[r]);
            }
        }

        public void SetInputs(double[] ar)
        {
            input.Clear();
            for (int i = 0; i < ar.Length; i++)
                input.Add(ar[i]);
        }

        public void Clear()
        {
            matrix.Clear();
            input.Clear();
        }


        /// <summary>
        /// Fewer inputs than key columns make the recursion throw. Any extra inputs are ignored.
        /// </summary>
        public double Calculate()
        {
            if (matrix.Count == 0)
                throw new SpatialInterpolatorException("Matrix samples is not defined");

            if (input.Count == 0)
                throw new SpatialInterpolatorException("Input is not defined");


            List<double> res = n_dimensional_interpolation(matrix, input);
            // The recursion returns the inputs followed by the result, so the value is the last
            // element.
            return res[res.Count() - 1];
        }




        /// <summary>
        /// With more than two columns, the rows are split by their distinct first values, kept in
        /// order of first appearance. Example with rows (fan, temp, out): each fan value's (temp,
        /// out) rows are interpolated at the temp input, then the (fan, result) pairs are
        /// interpolated at the fan input.
        /// </summary>
        private List<double> n_dimensional_interpolation(List<List<double>> m, List<double> inp)
        {
            if (m.Count == 0)
                throw new SpatialInterpolatorException("Irregular sub-matrix m in algorythm");

            if (inp.Count == 0)
                throw new SpatialInterpolatorException("Irregular sub-input inp in algorythm");


            // Caso in cui le dimensioni delle sottomatrici superino la bidimensionalità.
            // Finchè non si arriva ad una dimensione si continua ad effettuare interpolazioni richiamando questa stessa funzione.,
            if (m[0].Count > 2)
            {
                // prendo la lista delle prime posizioni x dei sotto vettori di m
                List<double> vk = new List<double>();    // lista dei keys (es. vel. ventilatore, temperatura acqua, ...)
                for (int i = 0; i < m.Count; i++)
                {
                    bool found = false;
                    for (int z = 0; z < vk.Count; z++)
                    {
                        if (m[i][0] == vk[z])
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        vk.Add(m[i][0]);
                }

                List<List<double>> converted_matrix = new List<List<double>>();
                List<List<double>> converted_matrix_2 = new List<List<double>>();

                for (int k = 0; k < vk.Count; k++)
                {
                    List<List<double>> ml = new List<List<double>>();
                    for (int r = 0; r < m.Count; r++)  // righe della matrice Y
                    {
                        if (m[r][0] == vk[k])
                        {
                            // Drops the first column so the sub-table has one dimension fewer.
                            ml.Add(m[r].GetRange(1, m[r].Count - 1));
                        }
                    }

                    List<double> sub_col = new List<double>();
                    sub_col.Add(vk[k]);
                    // The sub-input drops inp[0]. If it becomes empty, the recursive call throws.
                    sub_col.AddRange(n_dimensional_interpolation(ml, inp.GetRange(1, inp.Count - 1)));
                    converted_matrix.Add(sub_col);

                    // Keeps only the key and the sub-result for the one-dimensional step along the
                    // first key.
                    converted_matrix_2.Add(new List<double>() { sub_col[0], sub_col[sub_col.Count - 1] });
                }


                List<double> sub_inp = new List<double>();
                sub_inp.Add(inp[0]);

              

                // calcolo il valore interpolato in funzione della prima dimensione
                List<double> y_interpolated = n_dimensional_interpolation(converted_matrix_2, sub_inp);
              

                // aggiungo la lista delle dimensioni appena calcolate
                List<double> result = new List<double>();
                // Rebuilds the list as inp[0], the inner inputs taken from the first group, then
                // the interpolated value.
                result.Add(y_interpolated[0]);
                result.AddRange(converted_matrix[0].GetRange(1, converted_matrix[0].Count() - 2));
                result.Add(y_interpolated[1]);


                return result;
            }
            else
            {
                // Interpolazione polinomio di Newton
                List<double> ar = new List<double>();
                ar.Add(inp[0]);
                // Base case of two columns: interpolates the (key, output) rows at inp[0].
                ar.Add(interpolate_newton(m, inp[0]));
                return ar;
            }

        }

        private double interpolate_newton(List<List<double>> m, double x)
        {
                    Aldenex.Utilities.NewtonInterpolator newton = new Aldenex.Utilities.NewtonInterpolator();
                    newton.setListSamples(m);
                    return newton.Calculate(x);


        }
    }
}
