using System;

namespace UnitsConversion
{	
	/// <summary>
	/// Stores unit type id and value.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The Structure consists of two pars - unit type code (see <see cref="BasicUnitTable"/>) and some value that is a number of units.
	/// </para>
	/// <para>
	/// UnilValue structure casts into long type and long type casts into UnitValue. Conversion is simple bits by bits structure and long value copy.
	/// </para>
	/// </remarks>
	internal struct UnitValue
	{
		/// <summary>
		/// Converts the UnitValue into long value byte by byte.
		/// </summary>
		/// <param name="x">Value that is casted.</param>
		/// <returns>Long value</returns>
		public static unsafe implicit operator long (UnitValue x)
		{
			// This reinterprets the struct's raw bytes. It does not convert Value numerically, so
			// the resulting long depends on field layout and byte order, not on the magnitude of
			// Value. Only the first sizeof(long) bytes (the code) fit into the long.
			long ret = 0;
			byte* pSource = (byte*)&x;
			byte* pDestination = (byte*)&ret;
			CopyBytes(pSource, pDestination, sizeof(long));
			return ret;
		}

		/// <summary>
		/// Converts the long value into UnitValue value byte by byte.
		/// </summary>
		/// <param name="x">Value that is casted.</param>
		/// <returns>UnitValue structure.</returns>
		public static unsafe explicit operator UnitValue (long x)
		{
			// The long's bytes fill the first sizeof(long) bytes of ret (the code); Value stays 0.
			UnitValue ret = new UnitValue();
			byte* pSource = (byte*)&x;
			byte* pDestination = (byte*)&ret;
			CopyBytes(pSource, pDestination, sizeof(long));
			return ret;
		}

		/// <summary>
		/// See <see cref="Object.ToString"/>.
		/// </summary>
		/// <returns>See <see cref="Object.ToString"/>.</returns>
		public override string ToString()
		{
			// X8 prints the code as eight hex digits, for example code 10 as 0000000A.
			return "Unit Code: " + Code.ToString("X8")+"; Unit Value: " + Value.ToString();
		}


		/// <summary>
		///	See <see cref="Object.Equals(object)"/>.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns>See <see cref="Object.Equals(object)"/>.</returns>
		public override bool Equals(object obj)
		{
			if (!(obj is UnitValue))
				return false;
			UnitValue value = (UnitValue)obj;
			// This uses ==, so a NaN Value never equals anything, itself included, while 0.0 and
			// -0.0 compare equal.
			return ((value.Code == Code) && (value.Value == Value));
		}

		/// <summary>
		/// See <see cref="Object.GetHashCode"/>.
		/// </summary>
		/// <returns>See <see cref="Object.GetHashCode"/>.</returns>
		public override int GetHashCode()
		{
			// The hash is the sum of both field hashes. Values that match on both fields give the
			// same hash, as Equals needs.
			return Code.GetHashCode() + Value.GetHashCode();
		}

		/// <summary>
		/// Unit type code.
		/// </summary>
		/// <remarks>See <see cref="BasicUnitTable"/> for more information about unit codes.</remarks>	
		public int Code;

		/// <summary>
		/// Number of units.
		/// </summary>
		public double Value;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="UnitValue"/> structure.
		/// </summary>
		/// <param name="code">Unit code id.</param>
		/// <param name="value">Number of units.</param>
		public UnitValue(int code, double value)
		{
			Code = code;
			Value = value;
		}

		/// <summary>
		/// Copies memory from one place to another.
		/// </summary>
		/// <param name="src">Source.</param>
		/// <param name="dest">Destination.</param>
		/// <param name="count">Count of bytes to copy.</param>
		private static unsafe void CopyBytes(byte* src, byte* dest, int count)
		{
			// This is a plain byte loop. count comes from the caller, and no bounds are checked
			// against either buffer.
			for (int i = 0; i < count; ++i)
				dest[i] = src[i];
		}
	}
}
