namespace PageDocument.Charting
{
    /// <summary>
    /// Marker of a chart series point; the members up to Star10 keep the order of the Windows Forms chart's MarkerStyle.
    /// </summary>
    public enum MarkerStyle
    {
        None,
        Square,
        Circle,
        Diamond,
        Triangle,
        Cross,
        Star4,
        Star5,
        Star6,
        Star10,
        Bullet
    }
}
