/*
 * Exception types for matrix and vector operations, all deriving from ApplicationException and
 * internal to the assembly. Only MatrixLibraryExceptions takes a caller's message; each of the
 * others carries a fixed message naming the failed precondition.
 */
using System;

namespace Utilities {
	class MatrixLibraryExceptions : ApplicationException {
		public MatrixLibraryExceptions(string message): base(message) {}
	}

	class MatrixNullException : ApplicationException {
		public MatrixNullException() : base("To do this operation, matrix can not be null") {}
	}

	class MatrixDimensionException : ApplicationException  {
		public MatrixDimensionException() : base("Dimension of the two matrices not suitable for this operation !") {}
	}

	class MatrixNotSquare : ApplicationException {
		public MatrixNotSquare() : base("To do this operation, matrix must be a square matrix !") {}
	}

	class MatrixDeterminentZero : ApplicationException {
		public MatrixDeterminentZero() : base("Determinent of matrix equals zero, inverse can't be found !") {}
	}

	class VectorDimensionException : ApplicationException {
		/// <summary>
		/// The required shape is fixed at 3 rows by 1 column, a three-component column vector.
		/// </summary>
		public VectorDimensionException() : base("Dimension of matrix must be [3 , 1] to do this operation !") {}
	}

	class MatrixSingularException : ApplicationException {
		public MatrixSingularException() : base("Matrix is singular this operation cannot continue !") {}
	}
}
