namespace PageDocument.Renderers
{
	/// <summary>
	/// Provides margins for PDF renderer.
	/// </summary>
	public struct PageMargins
	{
    /// <summary>
    /// All margins default to zero, and no unit is fixed here.
    /// </summary>
    public int Bottom;
    public int Left;
    public int Right;
    public int Top;
	}
}
