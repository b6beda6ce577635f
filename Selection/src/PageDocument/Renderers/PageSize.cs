namespace PageDocument.Renderers
{
	/// <summary>
	/// Provides predefined page sizes for PDF renderer.
	/// </summary>
	public enum PageSize
	{
		/// <summary>
		/// A3 is value 0, so default(PageSize) is A3.
		/// </summary>
		A3,
		A4,
		Letter,
		Tabloid
	}
}
