using System;

namespace UnitsConversion
{	
	/// <summary>
	/// Converts source value into destination value according to equation y = Factor*x + Deltha.
	/// </summary>
	public class LinearConverter : Converter {
		private double dbl_Factor;
		private double dbl_Deltha;

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearConverter"/> class.
		/// </summary>
		/// <param name="factor">Factor of the equation. Value can't be zero.</param>
		/// <param name="deltha">Offset added after the factor.</param>
		public LinearConverter(double factor, double deltha) {
			if (factor==0)
				throw(new ArgumentException(Resources.Errors.FactorZeroError));
			dbl_Factor = factor;
			dbl_Deltha = deltha;
		}

		public override double Convert(double source) {
			return (source*this.dbl_Factor + this.dbl_Deltha);
		}

		public override bool AllowInverse {
			get {return true; }
		}	

		public override IConverter Inverse {
			// x = (y - Deltha)/Factor
			get {return new LinearConverter(1.0/this.dbl_Factor, -this.dbl_Deltha/this.dbl_Factor); }
		}
	}
}
