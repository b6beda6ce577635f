using System;

namespace SolvoZa.Rtf
{
	/// <summary>
	/// Indicates setting of RTF borders.
	/// </summary>
	[Flags]
	public enum RtfBorderSetting
	{
		/// <summary>
		/// None is zero so it can stand for no flags. All combines to 0x000F, which is 15.
		/// </summary>
		None = 0,
		/// <summary>
		/// Defines a top RTF border.
		/// </summary>
		Top = 0x0001,
		/// <summary>
		/// Defines a left RTF border.
		/// </summary>
		Left = 0x0002,
		/// <summary>
		/// Defines a bottom RTF border.
		/// </summary>
		Bottom = 0x0004,
		/// <summary>
		/// Defines a right RTF border.
		/// </summary>
		Right = 0x0008,
		/// <summary>
		/// Defines all four borders.
		/// </summary>
		All = Top | Left | Bottom | Right
	}
}
