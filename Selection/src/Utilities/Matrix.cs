using System;

namespace Utilities {
	public class Matrix {
		/// <summary>
		/// Solves MatrixA · X = MatrixB by Gaussian elimination with partial pivoting; MatrixB
		/// may hold several columns, X has the same shape.
		/// </summary>
		public static double[,] SolveLinear(double[,] MatrixA, double[,] MatrixB) {
			if (MatrixA == null || MatrixB == null) throw new MatrixNullException();
			int n = MatrixA.GetLength(0), m = MatrixB.GetLength(1);
			if (n != MatrixA.GetLength(1)) throw new MatrixNotSquare();
			if (n != MatrixB.GetLength(0)) throw new MatrixDimensionException();

			// Works on copies, so the caller's arrays stay unchanged.
			double[,] a = (double[,])MatrixA.Clone(), x = (double[,])MatrixB.Clone();
			for (int c = 0; c < n; c++) {
				int p = c;
				for (int r = c + 1; r < n; r++)
					if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
				// The largest entry is zero only when the column is zero from row c down, so no
				// pivot exists.
				if (a[p, c] == 0) throw new MatrixSingularException();
				// Rows of a and x are swapped together so each equation keeps its right side.
				for (int j = 0; j < n; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
				for (int j = 0; j < m; j++) { double t = x[c, j]; x[c, j] = x[p, j]; x[p, j] = t; }
				for (int r = 0; r < n; r++) {
					if (r == c) continue;
					double f = a[r, c] / a[c, c];
					// Columns before c are already zero off the diagonal, so the update can start
					// at c.
					for (int j = c; j < n; j++) a[r, j] -= f * a[c, j];
					for (int j = 0; j < m; j++) x[r, j] -= f * x[c, j];
				}
			}
			// Elimination leaves a diagonal; dividing each row by it gives X.
			for (int r = 0; r < n; r++)
				for (int j = 0; j < m; j++) x[r, j] /= a[r, r];
			return x;
		}
	}
}
