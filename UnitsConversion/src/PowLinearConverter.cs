using System;

namespace UnitsConversion
{	
	/// <summary>
	/// Converts source value into destination value according to equation y = Factor*x^Pow.
	/// </summary>
	public class PowLinearConverter : Converter {
		/// <summary>
		/// Factor of the equation.
		/// </summary>
		public double Factor {
			get {return this.dbl_Factor;}
			set {this.dbl_Factor = value;}
		}

		/// <summary>
		/// Exponent of the equation.
		/// </summary>
		public double Pow {
			get {return this.dbl_Pow;}
			set {this.dbl_Pow = value;}
		}

		private double dbl_Factor = 1.0;
		private double dbl_Pow = 1.0;

		/// <summary>
		/// Initializes a new instance of the <see cref="PowLinearConverter"/> class. Initial values: Factor=1, Pow=1.
		/// </summary>
		public PowLinearConverter() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PowLinearConverter"/> class.
		/// </summary>
		/// <param name="Factor">Factor of the equation. Value can't be zero.</param>
		/// <param name="Pow">Exponent of the equation.</param>
		public PowLinearConverter(double Factor, double Pow) {
			// Only this constructor rejects zero. The Factor setter and the default constructor do
			// not check it, and the inverse divides by Factor, so a zero there gives infinity or
			// NaN.
			if (Factor==0)
			{				
				throw(new ArgumentException(Resources.Errors.FactorZeroError));
			}

			this.dbl_Factor = Factor;
			this.dbl_Pow = Pow;
		}

		public override double Convert(double source) {
			// Example: Factor 0.001 and Pow 1 turn 1500 into 1.5. A negative source with a
			// fractional Pow gives NaN from Math.Pow.
			return (Math.Pow(source, this.dbl_Pow)*this.dbl_Factor);
		}

		public override bool AllowInverse {
			get {return true; }
		}	

		public override IConverter Inverse {
			// A new object is built on every read. Example: with Factor 2 and Pow 1, 3 maps to 6
			// here and the inverse maps 6 back to 3.
			get {return new InversePowLinearConverter(this.dbl_Factor, this.dbl_Pow); }
		}
	}
}
