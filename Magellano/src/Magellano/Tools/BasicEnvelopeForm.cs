/*
 * A dialog that shows a copy of a page chart with its operating envelopes and lets the user click
 * a working point on it. The constructor builds the chart. FillChart then loads settings and
 * series and looks up a series named working_point, and ChartClick picks points only once that
 * series is found. A click is snapped to half units and optionally converted through convertArray
 * with the two converter names and MeasureSystem. It is refused unless it lies inside an envelope
 * or the session is a super user. SetWorkingPoint keeps the labels and the working_point series in
 * step with WorkingPoint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using zentaVio;
using static zentaVio.Generic;
using static PageDocument.Document;
using Envelope = Aldenex.ChillerSelector.Calculator.Envelope;

namespace Magellano.Tools
{
    public partial class BasicEnvelopeForm : Form
    {
        /// <summary>
        /// The point as shown on the chart, in chart axis units.
        /// </summary>
        public PointF WorkingPoint { get; internal set; }

        public MeasureSystem MeasureSystem { get; set; }
        public string yConverter { get; set; }
        public string xConverter { get; set; }
        /// <summary>
        /// The same point after unit conversion, which is what the envelopes are tested against; it
        /// equals WorkingPoint when either converter name is empty.
        /// </summary>
        public PointF AldenexSystemWorkingPoint { get; internal set; }

        /// <summary>
        /// Stays null when the chart cannot be built, which FillChart checks.
        /// </summary>
        private BasicChart chart = null;
        /// <summary>
        /// Set by FillChart before wpoint in the same call, so a non-null wpoint implies envelopes
        /// is set too.
        /// </summary>
        List<Envelope> envelopes = null;

        public BasicEnvelopeForm()
        {
            InitializeComponent();

            button_accept.Text = Common.ResX(ResourceManagers.Localization, "button_OK");
            button_cancel.Text = Common.ResX(ResourceManagers.Localization, "button_Cancel");
            // Mono's chart control adds no element to a chart (NotImplementedException): there the
            // window opens without its chart, as WinFormRenderer drops it, and offers no point to accept.
            try { this.chart = new BasicChart(); } catch (Exception) { button_accept.Enabled = false; return; }
            this.chart.ChartClick += ChartClick;

            chartContainer.Controls.Add(this.chart);
            this.chart.ShowCursors = PageDocument.Document.GridCursors.use_vertical; ;

            this.chart.ShowCursorsEverywhere = true;
            this.chart.Dock = DockStyle.Fill;
        }

        private zentaVio.Generic.ChartSerie wpoint;

        private void ChartClick(object sender, MouseEventArgs e)
        {
            if (wpoint != null)
            {
                // Snaps each coordinate to the nearest 0.5. For example, X 23.26 doubles to 46.52,
                // rounds to 47 and halves to 23.5; X 23.25 doubles to 46.5, which AwayFromZero
                // rounds to 47, so it also gives 23.5.
                PointF aPoint = new PointF((float)(Math.Round((double)chart.ClickedPoint.X * 2, MidpointRounding.AwayFromZero) / 2),
                        (float)(Math.Round((double)chart.ClickedPoint.Y * 2, MidpointRounding.AwayFromZero) / 2));
                var sink = aPoint;
                // Both converter names are needed; with either one empty, the snapped point is
                // used unconverted.
                if (!String.IsNullOrEmpty(yConverter) && !String.IsNullOrEmpty(xConverter))
                {
                    sink = convertArray(
                    new[] { aPoint },
                    xConverter,
                    yConverter,
                    MeasureSystem,
                    true)[0];
                }

                // Non-super users can only pick points inside at least one envelope; a refused
                // click changes neither point nor the labels.
                if (!(zentaVio.MySession.Current.SuperUser) && envelopes.Count(o => o.Contains(sink)) == 0)
                {
                    return;
                }

                // Stored only once the point is accepted, so a refused click leaves it in step
                // with WorkingPoint.
                AldenexSystemWorkingPoint = sink;
                
                // The unconverted point is what gets shown and plotted.
                SetWorkingPoint(aPoint);
                
            }
        }

        private void SetWorkingPoint(PointF point)
        {

            
            WorkingPoint = point;
            // One decimal, so 23.5 with axis title T shows as "23.5: T".
            this.YposLabel.Text = String.Format("{0:0.0}: {1}", WorkingPoint.Y, chart.TitleAxisY);
            this.XposLabel.Text = String.Format("{0:0.0}: {1}", WorkingPoint.X, chart.TitleAxisX);
            if (wpoint != null)
            {
                // Replaces whatever points the series had with this single point before
                // replotting.
                wpoint.xyValues = new[] { WorkingPoint };
                chart.Plot();
            }
        }

        /// <summary>
        /// Loads the page chart's settings, series and envelopes into the dialog. An empty envelope
        /// list, or no chart (under Mono), returns early and leaves the chart unconfigured and envelopes null.
        /// </summary>
        public void FillChart(Chart pageChart, List<Envelope> envelopeList)
        {
            // An empty list leaves wpoint null, so clicks pick nothing; envelopeList must not be
            // null.
            if (envelopeList.Count == 0 || this.chart == null)
            {
                return;
            }

            // A new list, so later changes to the caller's list do not affect the containment
            // test.
            this.envelopes = new List<Envelope>(envelopeList);
            this.chart.Name = pageChart.Name;
            this.chart.Margin = pageChart.Margin;

            // Maps the page's docking onto the chart legend; bottom and any other value dock at
            // the bottom.
            switch (pageChart.LegendDocking)
            {
                case PageDocument.Charting.Docking.left:
                    this.chart.Legends[0].Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Left;
                    break;
                case PageDocument.Charting.Docking.right:
                    this.chart.Legends[0].Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Right;
                    break;
                case PageDocument.Charting.Docking.top:
                    this.chart.Legends[0].Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Top;
                    break;
                case PageDocument.Charting.Docking.bottom:
                default:
                    this.chart.Legends[0].Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Bottom;
                    break;
            }

            this.chart.Legends[0].Alignment = pageChart.LegendAlignment;
            // Overrides the vertical cursors set in the constructor.
            this.chart.ShowCursors = pageChart.ShowCursors;
            this.chart.Enabled = true;


            // Each axis setting below applies only when the page chart gives one; otherwise the
            // chart's own value stays.
            if (pageChart.AxisXMajorGridInterval != null)
            {
                this.chart.ChartAreas[0].AxisX.MajorGrid.Interval = (double)pageChart.AxisXMajorGridInterval;
            }

            if (pageChart.AxisYMajorGridInterval != null)
            {
                this.chart.ChartAreas[0].AxisY.MajorGrid.Interval = (double)pageChart.AxisYMajorGridInterval;
            }


            if (pageChart.AxisXMajorTickMarkInterval != null)
            {
                this.chart.ChartAreas[0].AxisX.MajorTickMark.Interval = (double)pageChart.AxisXMajorTickMarkInterval;
            }

            if (pageChart.AxisYMajorTickMarkInterval != null)
            {
                this.chart.ChartAreas[0].AxisY.MajorTickMark.Interval = (double)pageChart.AxisYMajorTickMarkInterval;
            }

            if (pageChart.AxisXLabelStyleInterval != null)
            {
                this.chart.ChartAreas[0].AxisX.LabelStyle.Interval = (double)pageChart.AxisXLabelStyleInterval;
            }

            if (pageChart.AxisYLabelStyleInterval != null)
            {
                this.chart.ChartAreas[0].AxisY.LabelStyle.Interval = (double)pageChart.AxisYLabelStyleInterval;
            }

            if (pageChart.AxisXMinimum != null)
            {
                this.chart.ChartAreas[0].AxisX.Minimum = pageChart.AxisXMinimum.Value;
            }

            if (pageChart.AxisYMinimum != null)
            {
                this.chart.ChartAreas[0].AxisY.Minimum = pageChart.AxisYMinimum.Value;
            }


            if (pageChart.AxisXMaximum != null)
            {
                this.chart.ChartAreas[0].AxisX.Maximum = pageChart.AxisXMaximum.Value;
            }

            if (pageChart.AxisYMaximum != null)
            {
                this.chart.ChartAreas[0].AxisY.Maximum = pageChart.AxisYMaximum.Value;
            }

            this.chart.SeriesCollection.AddRange(pageChart.Series.ToArray());
            this.Text = pageChart.Title;

            this.chart.TitleFontSize = pageChart.TitleFontSize;
            this.chart.TitleAxisX = pageChart.AxisXTitle;
            this.chart.TitleAxisY = pageChart.AxisYTitle;
            this.chart.TitleAxisFontSize = pageChart.AxisFontSize;
            // Tag carries the page's width and height percentages as a two-element array.
            this.chart.Tag = new int[] { pageChart.PercentageWidth, pageChart.PercentageHeight };

            // Without a series of this exact name, clicks are ignored and no working point is set.
            wpoint = this.chart.SeriesCollection.FirstOrDefault(g => g.Name == "working_point");

            if (wpoint != null)
            {
                // Seeds both points from the series' first X and Y, which must be double arrays;
                // the same unconverted value serves as both.
                AldenexSystemWorkingPoint = new PointF((float)((double[])wpoint.xValue)[0], (float)((double[])wpoint.yValue)[0]);
                SetWorkingPoint(AldenexSystemWorkingPoint);
            }
            
            // Plots once more so the chart shows even when there is no working_point series.
            this.chart.Plot();
        }
    }
}
