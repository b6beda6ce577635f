using System;

namespace UnitsConversion
{	
	/// <summary>
	/// Converts source value into destination value according decibel equation y = 10*Log10(x/Reference).
	/// </summary>
	/// <remarks>This formula is used to convert power in decibel.</remarks>
	public class DecibelConverter : Converter {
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
		/// Initializes a new instance of the <see cref="DecibelConverter"/> class.
		/// </summary>
		/// <param name="reference">Reference value of the equation.</param>
		public DecibelConverter(double reference) {
			// Unlike the Reference setter, this accepts zero. The XML loader calls this
			// constructor.
			dbl_Reference = reference;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DecibelConverter"/> class. Initial values: Reference=1.
		/// </summary>
		public DecibelConverter() {
			dbl_Reference = 1.0;
		}

		public override double Convert(double source) {	
			// Example: with Reference 1, source 100 gives 20. A zero source gives negative
			// infinity and a negative source gives NaN. A zero Reference turns every positive
			// source into positive infinity.
			return (10*Math.Log10(source/this.dbl_Reference));
		}

		public override bool AllowInverse {
			get {return true; }
		}	

		public override IConverter Inverse {
			// Reference is shared with the inverse, so converting and then inverting returns the
			// source for positive inputs.
			get {return new InverseDecibelConverter(this.dbl_Reference); }
		}
	}
}
