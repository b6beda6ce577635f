namespace PageDocument.Charting
{
  /// <summary>
  /// Defines all the different types of charts.
  /// </summary>
  public enum SeriesChartType
  {
    /// <summary>
    /// Point is value 0, so default(SeriesChartType) is Point.
    /// </summary>
    Point,
    Bubble,
    Line,
    Spline,
    Bar,
    Area,
    SplineArea,
    Doughnut,
    Pie,
    Radar,
    PolarArea,
    Column = Bar
  }
}
