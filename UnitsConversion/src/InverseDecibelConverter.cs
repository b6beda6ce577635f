using System;

namespace UnitsConversion
{	
	/// <summary>
	/// Converts source value into destination value according equation y = 10^(x/10)*Reference.
	/// </summary>
	/// <remarks>This formula is used to convert power in decibel. This is an inverted version of <see cref="DecibelConverter" />.</remarks>
	internal class InverseDecibelConverter : Converter {
		private double dbl_Reference;

		/// <summary>
		/// Reference value of the equation. Value can't be zero.
		/// </summary>
		public double Reference {get {return dbl_Reference;}
			set 
			{
				if (value==0)
					throw(new ArgumentException());

				this.dbl_Reference=value;
			}
		}	

		/// <summary>
		/// Initializes a new instance of the <see cref="InverseDecibelConverter"/> class.
		/// </summary>
		/// <param name="reference">Reference value of the equation.</param>
		public InverseDecibelConverter(double reference) {
			// No zero check here, only in the Reference setter. A zero Reference makes every
			// result 0.
			dbl_Reference = reference;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InverseDecibelConverter"/> class. Initial values: Reference=1.
		/// </summary>
		public InverseDecibelConverter() {
			dbl_Reference = 1.0;
		}

		public override double Convert(double source) {
			// Example: with Reference 1, source 20 gives 100. This undoes DecibelConverter for the
			// same Reference.
			return (Math.Pow(10.0, source/10.0)*this.dbl_Reference);
		}

		public override bool AllowInverse {
			get {return true; }
		}	

		public override IConverter Inverse {
			// A new object is built on every read. The same Reference is passed back.
			get {return new DecibelConverter(this.dbl_Reference); }
		}
	}
}
