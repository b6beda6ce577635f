/*
 * Abstract converter base: Convert maps a value forward, and AddConversion registers Inverse for
 * the reverse direction when AllowInverse is true.
 */
namespace UnitsConversion {
		public abstract class Converter : IConverter {
			#region Abstract Prototype		
				public abstract double Convert(double source);			

				public abstract bool AllowInverse {get;}
				public abstract IConverter Inverse {get;}
			#endregion
		}		
}
