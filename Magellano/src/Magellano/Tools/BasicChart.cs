/*
 * Wraps the WinForms DataVisualization Chart so callers describe their data as a list of
 * ChartSerie entries and then call Plot, which rebuilds the real chart series from that list.
 * Title, axis titles and the multiline tooltip choice are only stored until Plot copies them onto
 * the chart, while the font-size setters take effect at once. The constructor hooks mouse-move and
 * post-paint handling, and Plot hooks the legend, tooltip and click handlers. Most handlers look
 * up collection by the position of a chart series in Series, so the two lists must stay in step,
 * which Plot ensures by clearing Series and adding one series per entry.
 */
using zentaVio;
using static zentaVio.Generic;
using MetroFramework;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Document = PageDocument.Document;
using SeriesChartType = PageDocument.Charting.SeriesChartType;
using TextRenderingHint = System.Drawing.Text.TextRenderingHint;

namespace Magellano.Tools
{
	/// <summary>
	/// Only the first title, chart area and legend are configured here, which is why the
	/// constructor creates exactly one of each and the members index them with [0].
	/// </summary>
	public class BasicChart : Chart
	{
		/// <summary>
		/// Copy of multilineTooltip taken by Plot; the mouse and tooltip handlers read this copy,
		/// so changing MultilineToolTip has no effect until the next Plot.
		/// </summary>
		private bool multilineTT;
		/// <summary>
		/// Chooses which crosshair follows the mouse in chart1_MouseMove: Vertical moves CursorX,
		/// Horizontal moves CursorY, and Both moves the two.
		/// </summary>
		private Document.GridCursors cursors;
		/// <summary>
		/// Series descriptors; after Plot, entry i describes Series[i], and the handlers rely on
		/// that matching order.
		/// </summary>
		private List<ChartSerie> collection;
		private BasicToolTip basicToolTip1;

		/// <summary>
		/// Default palette given to series whose Color is empty; Plot only uses it for the first
		/// seven entries, indexes 0 to 6.
		/// </summary>
		static Color[] customColors = new Color[7]
		{
			Color.FromArgb(79, 129, 189), 
			Color.FromArgb(192, 80, 77), 
			Color.FromArgb(155, 187, 89), 
			Color.FromArgb(110, 84, 141), 
			Color.FromArgb(61, 150, 174), 
			Color.FromArgb(219, 132, 61), 
			Color.FromArgb(142, 165, 203)
		};

		/// <summary>
		/// Last mouse location handled by chart1_MouseMove, used to skip a repeated event at the
		/// same pixel.
		/// </summary>
		private Point? prevPosition;
		private bool restrictXAxisMargins;
		private bool autoXCustomLabels;
		private bool multilineTooltip;

		private string title;
		private string axisXTitle;
		private string axisYTitle;
		/// <summary>
		/// Font sizes are multipliers of defaultFontSize, so axis text is 10 * 0.9 = 9 points and
		/// the title is 10 * 1.1 = 11 points.
		/// </summary>
		private float axisFontSize;
		private float defaultFontSize = 10f;
		private float titleFontSize;

		public event MouseEventHandler ChartClick;

		public BasicChart()
		{
			restrictXAxisMargins = false;
			autoXCustomLabels = false;
			multilineTooltip = false;
			title = string.Empty;
			axisXTitle = string.Empty;
			axisYTitle = string.Empty;
			axisFontSize = 9f / 10f * 1f;
			titleFontSize = 11f / 10f * 1f;
			basicToolTip1 = new BasicToolTip();
			collection = new List<ChartSerie>();
			Titles.Add(new Title());
			ChartAreas.Add(new ChartArea());
			Legends.Add(new Legend());
			ShowCursorsEverywhere = false;
			// The Font setter takes a family name, so only the Name of the Metro label font is
			// passed on, and every title, axis and legend font is built from it.
			Font = new Font(MetroFonts.Label(MetroLabelSize.Medium, MetroLabelWeight.Regular).FontFamily, 10f).Name;
			ChartAreas[0].CursorX.LineColor = Color.Red;
			ChartAreas[0].CursorX.LineWidth = 1;
			ChartAreas[0].CursorX.LineDashStyle = ChartDashStyle.Dot;
			// A zero interval keeps the cursor from snapping to an interval grid; the same setting
			// is made for CursorY below.
			ChartAreas[0].CursorX.Interval = 0.0;
			ChartAreas[0].CursorY.LineColor = Color.Red;
			ChartAreas[0].CursorY.LineWidth = 1;
			ChartAreas[0].CursorY.LineDashStyle = ChartDashStyle.Dot;
			ChartAreas[0].CursorY.Interval = 0.0;
			// Removing before adding keeps a single subscription; Plot uses the same pattern so
			// that repeated calls do not stack handlers.
			MouseMove -= chart1_MouseMove;
			MouseMove += chart1_MouseMove;
			PostPaint += BasicChart_PostPaint;
		}

		/// <summary>
		/// Write-only family-name setter; each element gets a new Font at defaultFontSize times its
		/// stored multiplier, for example the title at 10 * 1.1 = 11 points.
		/// </summary>
		public string Font
		{
			set
			{
				Titles[0].Font = new Font(value, defaultFontSize * titleFontSize);
				ChartAreas[0].AxisX.TitleFont = new Font(value, defaultFontSize * axisFontSize);
				ChartAreas[0].AxisY.TitleFont = new Font(value, defaultFontSize * axisFontSize);
				ChartAreas[0].AxisX.LabelStyle.Font = new Font(value, defaultFontSize * axisFontSize);
				ChartAreas[0].AxisY.LabelStyle.Font = new Font(value, defaultFontSize * axisFontSize);
				Legends[0].Font = new Font(value, defaultFontSize * axisFontSize);
			}
		}

		public List<ChartSerie> SeriesCollection => collection;
		public Document.GridCursors ShowCursors { get => cursors; set => cursors = value; }
		public bool ShowCursorsEverywhere { get; set; }
		/// <summary>
		/// Set by chart1_MouseClick in axis value units, not pixels.
		/// </summary>
		public PointF ClickedPoint { get; internal set; }

		/// <summary>
		/// Stored only; the chart title shows it after the next Plot.
		/// </summary>
		public string Title
		{
			get => title;
			set => title = value;
		}

		/// <summary>
		/// Takes effect at once and keeps the current title family; a value of 1.5 gives 10 * 1.5 =
		/// 15 points.
		/// </summary>
		public float TitleFontSize
		{
			get => titleFontSize;
			set
			{
				titleFontSize = value;
				Titles[0].Font = new Font(Titles[0].Font.Name, defaultFontSize * value);
			}
		}

		public string TitleAxisX
		{
			get => axisXTitle;
			set => axisXTitle = value;
		}

		public string TitleAxisY
		{
			get => axisYTitle;
			set => axisYTitle = value;
		}

		/// <summary>
		/// Multiplier applied at once to the axis titles, the axis labels and the legend; 1.2 gives
		/// 12 points.
		/// </summary>
		public float TitleAxisFontSize
		{
			get => axisFontSize;
			set
			{
				axisFontSize = value;
				ChartAreas[0].AxisX.TitleFont = new Font(ChartAreas[0].AxisX.TitleFont.Name, defaultFontSize * value);
				ChartAreas[0].AxisY.TitleFont = new Font(ChartAreas[0].AxisX.TitleFont.Name, defaultFontSize * value);
				ChartAreas[0].AxisX.LabelStyle.Font = new Font(ChartAreas[0].AxisX.LabelStyle.Font.Name, defaultFontSize * value);
				ChartAreas[0].AxisY.LabelStyle.Font = new Font(ChartAreas[0].AxisX.LabelStyle.Font.Name, defaultFontSize * value);
				Legends[0].Font = new Font(Legends[0].Font.Name, defaultFontSize * value);
			}
		}

		/// <summary>
		/// When true, Plot pins the X axis minimum and maximum to the lowest and highest numeric X
		/// value across all series.
		/// </summary>
		public bool RestrictAxisXMargins
		{
			get => restrictXAxisMargins;
			set => restrictXAxisMargins = value;
		}

		/// <summary>
		/// When true, Plot replaces the X axis labels with one label per distinct numeric X value,
		/// thinned to every second value when there are more than 12.
		/// </summary>
		public bool AutoLabelsAxisX
		{
			get => autoXCustomLabels;
			set => autoXCustomLabels = value;
		}

		/// <summary>
		/// Applied to the X axis labels by Plot.
		/// </summary>
		public int AxisXLabelsAngle { get; set; }

		public bool MultilineToolTip
		{
			get => multilineTooltip;
			set => multilineTooltip = value;
		}

		/// <summary>
		/// Renders the chart off screen at 800 by 600, optionally scaled by percentages held in Tag
		/// as an int[], then restores the size and visibility; any exception yields null.
		/// </summary>
		public Bitmap SaveImage(ChartImageFormat format)
		{
			Stream stream = new MemoryStream();
			Image image;
			try
			{
				Size size = Size;
				Hide();
				stream = new MemoryStream();
				Size = new Size(800, 600);
				if (Tag is int[])
				{
					// With Tag {50, 75} the width becomes 800 * 0.5 = 400 and the height is then
					// taken from that new width, 400 * 0.75 = 300.
					Width = (int)((float)Width * ((float)((int[])Tag)[0] / 100f));
					Height = (int)((float)Width * ((float)((int[])Tag)[1] / 100f));
				}
				// Sized to ClientSize after the resize, so the picture matches the scaled
				// dimensions.
				Bitmap bitmap = new Bitmap(ClientSize.Width, ClientSize.Height);
				try
				{
					bitmap.SetResolution(300f, 300f);
					using (Graphics graphics = Graphics.FromImage(bitmap))
					{
						graphics.SmoothingMode = SmoothingMode.HighQuality;
						graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
						DrawToBitmap(bitmap, ClientRectangle);
						// The PNG is written into the stream before the bitmap is disposed in the
						// finally block, so the stream keeps the picture.
						bitmap.Save(stream, ImageFormat.Png);
					}
				}
				finally
				{
					if (bitmap != null)
					{
						bitmap.Dispose();
					}
				}
				Size = size;
				Show();
				// The stream is rewound so Image.FromStream reads from the start, and the returned
				// Bitmap is a new copy built from the decoded image.
				stream.Position = 0;
				image = Image.FromStream(stream);
			}
			catch
			{
				return null;
			}
			Bitmap result = new Bitmap(image);
			return result;
		}

		/// <summary>
		/// Precondition: at least one entry in SeriesCollection, otherwise an exception is thrown.
		/// Each call clears and rebuilds every chart series.
		/// </summary>
		public void Plot()
		{
			if (collection.Count == 0)
			{
				throw new Exception("Chart collection is empty");
			}
			multilineTT = multilineTooltip;
			Titles[0].Text = title;
			// Axis titles go through WrapText, with width 52 for the X axis and 16 for the Y axis.
			ChartAreas[0].AxisX.Title = WrapText(axisXTitle, 52);
			ChartAreas[0].AxisY.Title = WrapText(axisYTitle, 16);
			CustomizeLegend -= chart1_CustomizeLegend;
			CustomizeLegend += chart1_CustomizeLegend;
			GetToolTipText -= XYlines_SetToolTipText;
			GetToolTipText += XYlines_SetToolTipText;
			MouseClick -= chart1_MouseClick;
			MouseClick += chart1_MouseClick;
			// Only entries 0 to 6 can get a palette color; later entries with an empty Color keep
			// it.
			for (int i = 0; i < collection.Count; i++)
			{
				if (i > 6)
				{
					break;
				}
				if (collection[i].Color == Color.Empty)
				{
					collection[i].Color = customColors[i];
				}
			}
			Series.Clear();
			List<double> list = new List<double>();
			// Gathers every numeric X value; if any series has string X values the list is cleared
			// and the loop stops, so neither the margin pinning nor the auto labels get numbers.
			// Other X values are cast to double[].
			foreach (ChartSerie item in collection)
			{
				if (item.XValueType == typeof(string))
				{
					list.Clear();
					break;
				}
				list.AddRange((double[])item.xValue);
			}
			if (restrictXAxisMargins && list.Count > 0)
			{
				ChartAreas[0].AxisX.Minimum = list.Min();
				ChartAreas[0].AxisX.Maximum = list.Max();
			}
			// Labels use the distinct sorted X values; with 20 distinct values the step is 2, so
			// labels go at indexes 0, 2, ... 18, ten in all.
			if (autoXCustomLabels)
			{
				ChartAreas[0].AxisX.CustomLabels.Clear();
				double[] array = list.Distinct().ToArray();
				Array.Sort(array);
				int labelStep = (array.Length <= 12) ? 1 : 2;
				int labelIndex = 0;
				while (labelIndex < array.Length)
				{
					CustomLabel customLabel = new CustomLabel();
					// Each label spans one unit on each side of its value; on a logarithmic axis
					// that span is in log units, so value 100 with base 10 covers positions 1 to
					// 3.
					if (ChartAreas[0].AxisX.IsLogarithmic)
					{
						customLabel.FromPosition = Math.Log(array[labelIndex], ChartAreas[0].AxisX.LogarithmBase) - 1.0;
						customLabel.ToPosition = Math.Log(array[labelIndex], ChartAreas[0].AxisX.LogarithmBase) + 1.0;
					}
					else
					{
						customLabel.FromPosition = array[labelIndex] - 1.0;
						customLabel.ToPosition = array[labelIndex] + 1.0;
					}
					customLabel.Text = array[labelIndex].ToString();
					customLabel.GridTicks = GridTickTypes.All;
					ChartAreas[0].AxisX.CustomLabels.Add(customLabel);
					labelIndex += labelStep;
				}
			}
			ChartAreas[0].AxisX.LabelStyle.Angle = AxisXLabelsAngle;
			// Builds one chart series per entry in order, so Series[j] matches collection[j]; an
			// entry with no name gets "Series j" written back into it.
			for (int j = 0; j < collection.Count; j++)
			{
				ChartSerie chartSerie = collection[j];
				if (string.IsNullOrEmpty(chartSerie.Name))
				{
					chartSerie.Name = "Series " + j;
				}
				Series.Add(chartSerie.Name);
				Series[j].Points.DataBindXY(chartSerie.xValue, chartSerie.yValue);
				// A series appears in the legend only if its entry has Legend text.
				Series[j].IsVisibleInLegend = !string.IsNullOrEmpty(chartSerie.Legend);
				Series[j].ChartType = convertChartType(chartSerie.ChartType);
				Series[j].Color = chartSerie.Color;
				// Border and marker styles are converted to the charting enums by their numeric
				// value.
				Series[j].BorderDashStyle = (ChartDashStyle)chartSerie.BorderStyle;
				Series[j].BorderWidth = chartSerie.BorderWidth;
				Series[j].BorderColor = chartSerie.BorderColor;
				Series[j].MarkerSize = chartSerie.MarkerSize;
				Series[j].MarkerStyle = (System.Windows.Forms.DataVisualization.Charting.MarkerStyle)chartSerie.MarkerStyle;
				// The fixed marker is applied only when its index falls inside the bound points; a
				// negative index turns it off.
				if (collection[j].FixedMarkerAt >= 0 && collection[j].FixedMarkerAt < Series[j].Points.Count)
				{
					Series[j].Points[collection[j].FixedMarkerAt].MarkerSize = collection[j].MarkerSize;
					Series[j].Points[collection[j].FixedMarkerAt].MarkerStyle = (System.Windows.Forms.DataVisualization.Charting.MarkerStyle)collection[j].FixedMarkerStyle;
				}
			}
		}

		/// <summary>
		/// Maps the document chart types to charting types: Bar becomes Column, PolarArea becomes
		/// Polar, and any other value falls back to Line.
		/// </summary>
		private System.Windows.Forms.DataVisualization.Charting.SeriesChartType convertChartType(SeriesChartType chartType)
		{
			switch (chartType)
			{
				case SeriesChartType.Area:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Area;
				case SeriesChartType.Bar:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column;
				case SeriesChartType.Bubble:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bubble;
				case SeriesChartType.Doughnut:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Doughnut;
				case SeriesChartType.Line:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
				case SeriesChartType.Pie:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie;
				case SeriesChartType.Point:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point;
				case SeriesChartType.PolarArea:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Polar;
				case SeriesChartType.Radar:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Radar;
				case SeriesChartType.Spline:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline;
				case SeriesChartType.SplineArea:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.SplineArea;
				default:
					return System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
			}
		}

		/// <summary>
		/// Replaces the default legend items with one per series flagged for the legend, showing
		/// the entry's Legend text or else the series name. Legends docked left or right wrap text
		/// at 16, others at 52; disabled series get a faded color (alpha 100) and light gray text.
		/// </summary>
		private void chart1_CustomizeLegend(object sender, CustomizeLegendEventArgs e)
		{
			if (DesignMode)
			{
				return;
			}
			e.LegendItems.Clear();
			foreach (System.Windows.Forms.DataVisualization.Charting.Series series in Series)
			{
				if (!series.IsVisibleInLegend)
				{
					continue;
				}
				LegendItem legendItem = new LegendItem();
				legendItem.ImageStyle = LegendImageStyle.Rectangle;
				legendItem.SeriesName = series.Name;
				legendItem.BorderColor = Color.Transparent;
				legendItem.Name = series.Name + "_legend_item";
				legendItem.Cells.Add(LegendCellType.SeriesSymbol, string.Empty, ContentAlignment.TopLeft);
				string text = ((!string.IsNullOrEmpty(collection[Series.IndexOf(series)].Legend)) ? collection[Series.IndexOf(series)].Legend : series.Name);
				int wrapWidth = 52;
				// Single throws unless exactly one legend carries the series' legend name.
				Legend legend = Legends.Single((Legend o) => o.Name == series.Legend);
				if (legend.Docking == Docking.Left || legend.Docking == Docking.Right)
				{
					wrapWidth = 16;
				}
				legendItem.Cells.Add(LegendCellType.Text, WrapText(text, wrapWidth), ContentAlignment.TopLeft);
				if (series.Enabled)
				{
					legendItem.Color = series.Color;
					legendItem.Cells[1].ForeColor = Color.Black;
				}
				else
				{
					legendItem.Color = Color.FromArgb(100, series.Color);
					legendItem.Cells[1].ForeColor = Color.LightGray;
				}
				e.LegendItems.Add(legendItem);
			}
		}

		/// <summary>
		/// After a Line series is drawn, fills the polygon through its points' pixel positions when
		/// its entry sets FillLines; FillPolygon closes the shape from the last point back to the
		/// first.
		/// </summary>
		private void BasicChart_PostPaint(object sender, ChartPaintEventArgs e)
		{
			if (e.ChartElement is System.Windows.Forms.DataVisualization.Charting.Series && collection.Count > 0)
			{
				System.Windows.Forms.DataVisualization.Charting.Series series = (System.Windows.Forms.DataVisualization.Charting.Series)e.ChartElement;
				if (series.ChartType == System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line && collection[Series.IndexOf(series)].FillLines)
				{
					Graphics graphics = e.ChartGraphics.Graphics;
					Point[] array = new Point[series.Points.Count];
					System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea = base.ChartAreas[series.ChartArea];
					for (int i = 0; i < series.Points.Count; i++)
					{
						array[i].X = (int)chartArea.AxisX.ValueToPixelPosition(series.Points[i].XValue);
						array[i].Y = (int)chartArea.AxisY.ValueToPixelPosition(series.Points[i].YValues[0]);
					}
					graphics.FillPolygon(new SolidBrush(series.Color), array);
				}
			}
		}

		/// <summary>
		/// A legend hit toggles that series on or off unless its entry sets DisableLegendBehavior;
		/// then any plotting-area hit records the clicked axis values in ClickedPoint, and
		/// ChartClick is raised after both steps.
		/// </summary>
		private void chart1_MouseClick(object sender, MouseEventArgs e)
		{
			HitTestResult[] array = HitTest(e.X, e.Y, false, ChartElementType.LegendItem);
			if (array != null && array[0].Series != null && collection.Count > 0 && !collection[Series.IndexOf(array[0].Series)].DisableLegendBehavior)
			{
				array[0].Series.Enabled = !array[0].Series.Enabled;
			}
			array = HitTest(e.X, e.Y, false, ChartElementType.PlottingArea);
			foreach (HitTestResult hitTestResult in array)
			{
				if (hitTestResult.ChartElementType == ChartElementType.PlottingArea)
				{
					double xValue = hitTestResult.ChartArea.AxisX.PixelPositionToValue(e.X);
					double yValue = hitTestResult.ChartArea.AxisY.PixelPositionToValue(e.Y);
					ClickedPoint = new PointF((float)xValue, (float)yValue);
				}
			}
			if (ChartClick != null)
			{
				ChartClick(sender, e);
			}
		}

		/// <summary>
		/// Moves the crosshair cursors, then, unless multiline mode is on, shows a single-value
		/// tooltip for the point or position under the mouse.
		/// </summary>
		private void chart1_MouseMove(object sender, MouseEventArgs e)
		{
			Point point = new Point(e.X, e.Y);
			if (cursors == Document.GridCursors.Vertical || cursors == Document.GridCursors.Both)
			{
				ChartAreas[0].CursorX.SetCursorPixelPosition(point, true);
			}
			if (cursors == Document.GridCursors.Horizontal || cursors == Document.GridCursors.Both)
			{
				ChartAreas[0].CursorY.SetCursorPixelPosition(point, true);
			}
			// In multiline mode tooltips come from XYlines_SetToolTipText instead.
			if (multilineTT)
			{
				return;
			}
			Point location = e.Location;
			if (prevPosition.HasValue && location == prevPosition.Value)
			{
				return;
			}
			// Circle markers added on an earlier hover are set back to the series marker style
			// before the new hit test.
			if (collection.Count > 0)
			{
				for (int i = 0; i < Series.Count; i++)
				{
					foreach (System.Windows.Forms.DataVisualization.Charting.DataPoint point2 in Series[i].Points)
					{
						if (point2.MarkerStyle == System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle)
						{
							point2.MarkerStyle = Series[i].MarkerStyle;
						}
					}
				}
			}
			basicToolTip1.RemoveAll();
			prevPosition = location;
			// With ShowCursorsEverywhere the test targets the plotting area and shows coordinates;
			// otherwise it targets data points.
			HitTestResult[] array = HitTest(location.X, location.Y, false, ShowCursorsEverywhere ? ChartElementType.PlottingArea : ChartElementType.DataPoint);
			foreach (HitTestResult hitTestResult in array)
			{
				if (hitTestResult.ChartElementType == ChartElementType.DataPoint)
				{
					System.Windows.Forms.DataVisualization.Charting.DataPoint dataPoint = hitTestResult.Object as System.Windows.Forms.DataVisualization.Charting.DataPoint;
					if (dataPoint != null)
					{
						string text = string.Empty;
						double pointX = hitTestResult.ChartArea.AxisX.ValueToPixelPosition(dataPoint.XValue);
						double pointY = hitTestResult.ChartArea.AxisY.ValueToPixelPosition(dataPoint.YValues[0]);
						if (collection.Count > 0 && !collection[Series.IndexOf(hitTestResult.Series)].ShowToolTip)
						{
							continue;
						}
						// A column shows its value anywhere on the bar; other types need the mouse
						// within 10 pixels on both axes, so a mouse at X 105 and a point at X 98
						// (7 pixels) qualifies.
						if (hitTestResult.Series.ChartType == System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column)
						{
							text = dataPoint.YValues.First().ToString("0.##");
						}
						else if (Math.Abs(location.X - pointX) < 10.0 && Math.Abs(location.Y - pointY) < 10.0)
						{
							// A point with no marker gets a temporary circle at the series marker
							// size, which the loop above removes on a later move.
							if (collection.Count > 0 && dataPoint.MarkerStyle == System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None)
							{
								dataPoint.MarkerSize = collection[Series.IndexOf(hitTestResult.Series)].MarkerSize;
								dataPoint.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Circle;
							}
							text = $"{dataPoint.XValue:0.##} : {dataPoint.YValues.First():0.##}";
						}
						if (!string.IsNullOrEmpty(text))
						{
							basicToolTip1.Show(text, this, location.X + 7, location.Y + 12);
						}
					}
				}
				if (hitTestResult.ChartElementType == ChartElementType.PlottingArea)
				{
					// Values are rounded to the nearest half: 3.26 doubles to 6.52, rounds to 7
					// and halves to 3.5.
					double xPosition = Math.Round(hitTestResult.ChartArea.AxisX.PixelPositionToValue(location.X) * 2.0, MidpointRounding.AwayFromZero) / 2.0;
					double yPosition = Math.Round(hitTestResult.ChartArea.AxisY.PixelPositionToValue(location.Y) * 2.0, MidpointRounding.AwayFromZero) / 2.0;
					basicToolTip1.Show($"{xPosition:0.0} : {yPosition:0.0}", this, location.X + 7, location.Y + 12);
				}
			}
		}

		/// <summary>
		/// Builds a tooltip listing every qualifying series' Y value at the X under the mouse. It
		/// first resets all markers to none, restoring only fixed markers, then marks each point it
		/// reports.
		/// </summary>
		private void XYlines_SetToolTipText(object sender, ToolTipEventArgs e)
		{
			double cursorX = 0.0;
			string text = string.Empty;
			List<string> list = new List<string>();
			HitTestResult[] array = HitTest(e.X, e.Y, false, ChartElementType.PlottingArea);
			if (!multilineTT)
			{
				return;
			}
			if (collection.Count > 0)
			{
				for (int i = 0; i < Series.Count; i++)
				{
					foreach (System.Windows.Forms.DataVisualization.Charting.DataPoint point in Series[i].Points)
					{
						point.MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.None;
					}
					if (collection[i].FixedMarkerAt >= 0 && collection[i].FixedMarkerAt < Series[i].Points.Count)
					{
						Series[i].Points[collection[i].FixedMarkerAt].MarkerSize = collection[i].MarkerSize;
						Series[i].Points[collection[i].FixedMarkerAt].MarkerStyle = (System.Windows.Forms.DataVisualization.Charting.MarkerStyle)collection[i].FixedMarkerStyle;
					}
				}
			}
			foreach (HitTestResult hitTestResult in array)
			{
				if (hitTestResult.ChartElementType != ChartElementType.PlottingArea)
				{
					continue;
				}
				cursorX = ChartAreas[0].AxisX.PixelPositionToValue(e.X);
				if (ChartAreas[0].AxisX.IsLogarithmic)
				{
					// On a logarithmic axis the pixel value is treated as an exponent and raised
					// to LogarithmBase to get the X value.
					cursorX = Math.Pow(ChartAreas[0].AxisX.LogarithmBase, cursorX);
				}
				for (int l = 0; l < Series.Count; l++)
				{
					int pointIndex = 0;
					double tolerance = 10.0;
					bool found = false;
					// Skips a series that has no points, ends more than 25 X units before the
					// cursor, is disabled, is hidden from the legend, or has tooltips turned off.
					if (Series[l].Points.Count == 0 || cursorX > Series[l].Points[Series[l].Points.Count - 1].XValue + 25.0 || !Series[l].Enabled || !Series[l].IsVisibleInLegend || !collection[l].ShowToolTip)
					{
						continue;
					}
					// The match window is 10 X units, narrowed to 0.001 when the first two points
					// are closer than 0.1; spacing 0.05 gives 0.001.
					if (Series[l].Points.Count > 1 && Series[l].Points[1].XValue - Series[l].Points[0].XValue < 0.1)
					{
						tolerance = 0.001;
					}
					for (int m = 0; m < Series[l].Points.Count; m++)
					{
						if (Series[l].Points[m].XValue > cursorX - tolerance && Series[l].Points[m].XValue < cursorX + tolerance)
						{
							found = true;
							pointIndex = m;
							// The first point in the window wins, and cursorX snaps to its X. That
							// snapped X is then used to match the next series and is shown as the
							// tooltip header.
							cursorX = Series[l].Points[m].XValue;
							break;
						}
					}
					if (!found)
					{
						continue;
					}
					System.Windows.Forms.DataVisualization.Charting.DataPoint dataPoint = Series[l].Points[pointIndex];
					// Points with a Y of exactly zero are left out of the list and get no marker.
					if (dataPoint.YValues.First() != 0.0)
					{
						string seriesLabel;
						if (!string.IsNullOrEmpty(collection[l].Legend))
						{
							seriesLabel = collection[l].Legend;
						}
						else
						{
							seriesLabel = Series[l].Name;
						}
						if (collection[l].ShowToolTip)
						{
							// Each line is indented by two spaces with two decimals, such as "
							// Series 0: 3.14".
							list.Add(string.Format("  " + seriesLabel + ": {0:F2}", dataPoint.YValues.First()));
						}
						dataPoint.MarkerSize = collection[l].MarkerSize;
						dataPoint.MarkerStyle = (System.Windows.Forms.DataVisualization.Charting.MarkerStyle)collection[l].MarkerStyle;
					}
				}
			}
			if (list.Count > 0)
			{
				// The header is the snapped X value, such as "12.5", followed by one line per
				// series; with no lines the tooltip is removed.
				text = $"{cursorX:0.##}" + Environment.NewLine + string.Join(Environment.NewLine, list.ToArray());
				basicToolTip1.Show(text, this, e.X + 20, e.Y + 20);
			}
			else
			{
				basicToolTip1.RemoveAll();
			}
		}

		/// <summary>
		/// Unhooks every handler hooked by the constructor or Plot and disposes the tooltip before
		/// the base chart is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			MouseMove -= chart1_MouseMove;
			PostPaint -= BasicChart_PostPaint;
			CustomizeLegend -= chart1_CustomizeLegend;
			GetToolTipText -= XYlines_SetToolTipText;
			MouseClick -= chart1_MouseClick;
			basicToolTip1.RemoveAll();
			basicToolTip1.Dispose();
			base.Dispose(disposing);
		}
	}
}
