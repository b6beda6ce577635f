using System;

namespace UnitsConversion
{	
	/// <summary>
	/// Converts source value into destination value according to equation y = (x/Factor)^(1/Pow). This is an inverted version of <see cref="PowLinearConverter"/>.
	/// </summary>
	internal class InversePowLinearConverter : Converter {
		/// <summary>
		/// Internal: these objects are only made through PowLinearConverter.Inverse or directly
		/// inside the library.
		/// </summary>
		private double dbl_Factor;
		private double dbl_Pow;

		/// <summary>
		/// Factor of the equation. Value can't be zero.
		/// </summary>
		public double Factor
		{
			get {return this.dbl_Factor;}
			set 
			{
				// The zero checks live only in the setters. The constructors take their values as
				// given.
				if (value==0)
				{
					throw(new ArgumentException());
				}

				dbl_Factor = value;
			}
		}

		/// <summary>
		/// Exponent of the forward equation, whose root this one takes. Value can't be zero.
		/// </summary>
		/// <remarks>Contructors don't check for value correctness.</remarks>
		public double Pow
		{
			get {return this.dbl_Pow;}
			set 
			{
				if (value==0)
					throw(new ArgumentException());

				this.dbl_Pow=value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InversePowLinearConverter"/> class.
		/// </summary>
		/// <param name="factor">Factor of the equation.</param>
		/// <param name="pow">Exponent of the forward equation.</param>
		public InversePowLinearConverter(double factor, double pow) {
			// Not validated, so a zero Factor coming from a PowLinearConverter built with its
			// default constructor and setter reaches Convert unchanged.
			dbl_Factor = factor;
			dbl_Pow = pow;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InversePowLinearConverter"/> class. Initial values: Factor=1, Pow=1.
		/// </summary>
		public InversePowLinearConverter() {
			dbl_Factor = 1.0;
			dbl_Pow = 1.0;
		}

		public override double Convert(double source) {
			// Divides first, then takes the Pow-th root. Example: Factor 2 and Pow 2 map 18 to 3. A
			// Factor of 0 gives infinity or NaN.
			return (Math.Pow(source/this.dbl_Factor, 1/this.dbl_Pow));
		}

		public override bool AllowInverse {
			get {return true; }
		}	

		public override IConverter Inverse {
			// The same Factor and Pow are passed back, and the PowLinearConverter constructor
			// throws ArgumentException if Factor is 0.
			get {return new PowLinearConverter(this.dbl_Factor, this.dbl_Pow); }
		}
	}
}
