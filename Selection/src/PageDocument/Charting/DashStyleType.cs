namespace PageDocument.Charting
{
	/// <summary>
	/// Specifies line chart style.
	/// </summary>
    public enum DashStyleType
    {
        /// <summary>
        /// NotSet comes first, so an unassigned value means NotSet.
        /// </summary>
        NotSet,
        Dash,
        DashDot,
        DashDotDot,
        Dot,
        Solid
    }
}
