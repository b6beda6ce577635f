/*
 * Handles three actions of the air-to-water unit check panel: stepping the unit to the next or
 * previous size the calculator accepts, opening a copy of the current selection in a new tab, and
 * showing the operating envelope chart for one input box. All three build an sAWchiller from
 * unit_code, config.CommercialCode and SetOperatingData, so they work from whatever the panel
 * inputs hold at that moment. The envelope handler asks uCalc for the envelopes and converts their
 * bounds and the working point into the user's measure system through a FloatingDot. It then hands
 * the chart to a modal BasicEnvelopeForm. When that dialog returns OK, the point picked there is
 * written back into the box inputs, and the water temperature difference is kept where the
 * calculation method is the first one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Magellano.Tools
{
    public partial class Check_AW : BackPanel
    {
        /// <summary>
        /// Steps config to the next size when next is true, else to the previous one, and stops at
        /// the first size for which uCalc.GetUnitData returns true. While the SuperUser bottom
        /// button is on, the first size reached is taken whatever that result is. On success the
        /// results panel is rebuilt for the new size. If the end of the size list is reached
        /// without a hit, the previous commercial code is restored and an error box lists the
        /// calculator messages.
        /// </summary>
        public void SizeMove(bool next)
        {
            Cursor = Cursors.WaitCursor;
            bool trovato = false;
            // Kept so that the starting size can be restored if no size in the chosen direction
            // passes.
            string oldsize = config.CommercialCode;
            Aldenex.ChillerSelector.Calculator.sAWchiller newData = new Aldenex.ChillerSelector.Calculator.sAWchiller();
            newData.UnitCode = unit_code;
            newData.CommercialCode = config.CommercialCode;
            // The inputs are read once here, and every size tried in the loops below reuses these
            // operating data; only CommercialCode changes between attempts.
            SetOperatingData(newData);

            // Without a results panel attached to a parent there is nothing to update, so the
            // search is not run.
            if (show_results == null || show_results.Parent == null)
                return;

            if (next)
            {
                // SizeNext moves config and its CommercialCode one step and returns false once no
                // further size exists, which ends the search with trovato still false.
                while (config.SizeNext(true))
                {
                    newData.CommercialCode = config.CommercialCode;
                    // GetUnitData fills newData by reference. After a break, newData holds the
                    // data of the accepted size; after a full failed search, it holds the messages
                    // of the last size tried, which the error box shows.
                    if (uCalc.GetUnitData(ref newData, true) || BottomButtonState(BottomButtons.SuperUser))
                    {
                        trovato = true;
                        break;
                    }
                }
            }
            else
            {
                while (config.SizePrevious(true))
                {
                    newData.CommercialCode = config.CommercialCode;
                    if (uCalc.GetUnitData(ref newData, true) || BottomButtonState(BottomButtons.SuperUser))
                    {
                        trovato = true;
                        break;
                    }
                }
            }

            if (!trovato)
            {
                // Moves config back to the size that was active before the search began.
                config.CommercialCode = oldsize;
                Cursor = Cursors.Default;
                System.Windows.Forms.MessageBox.Show(this, valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine +
                string.Join(Environment.NewLine, Common.GetErrorText(newData.Messages, null, false).ToArray()), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // A copy is stored, so later changes to newData do not reach UnitData.
            UnitData = newData.DeepCopy();
            // Menu item 0 steps back and item 1 steps forward. With SizesNumber 5 and SizeIndex 4,
            // item 0 is enabled and item 1 is disabled because the last size is shown.
            show_results.MenuEnabled(0, config.SizeIndex != 0);
            show_results.MenuEnabled(1, config.SizeIndex != config.SizesNumber - 1);
            // Runs after the size change and before buildResults, so the rebuilt results see
            // config for the new commercial code.
            config.ReCheck();
            show_results.Title = UnitData.CommercialCode;
            buildResults();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Opens the current inputs as a new Check_AW in a fresh tab of the hosting form and
        /// selects that tab; this panel itself is left unchanged.
        /// </summary>
        public void Clone()
        {
            Aldenex.ChillerSelector.Calculator.sAWchiller newData = new Aldenex.ChillerSelector.Calculator.sAWchiller();
            TabPage page = new TabPage();
            TradeWright.UI.Forms.TabControlExtra tabControl = null;

            // Only the form's direct child controls are scanned, and the first TabControlExtra
            // found is the one used.
            foreach (Control control in FindForm().Controls)
            {
                if (control is TradeWright.UI.Forms.TabControlExtra)
                {
                    tabControl = (TradeWright.UI.Forms.TabControlExtra)control;
                    break;
                }
            }

            newData.UnitCode = unit_code;
            newData.CommercialCode = config.CommercialCode;
            // The clone starts from the operating data currently typed into this panel, not from
            // the last calculated UnitData.
            SetOperatingData(newData);

            page.Text = valnoLio.LocMain.SelLabel;
            page.Tag = "selection";
            page.BackColor = Color.White;
            page.AutoScroll = true;
            page.AutoScrollMargin = new Size(20, 20);
            page.Padding = new Padding(20);
            // The page is added and selected before the new panel is shown on it.
            tabControl.TabPages.Add(page);
            tabControl.SelectedTab = page;

            // The new panel gets its own sAWchiller and the same full unit name as its title.
            new Check_AW(newData) { Title = UnitFullName }.Show(page);
        }

        /// <summary>
        /// Click handler shared by the envelope buttons of all boxes. The box is found from the
        /// clicked control, and a sender outside the five known boxes returns without doing
        /// anything.
        /// </summary>
        private void EnvelopeCheck_Click(object sender, EventArgs e)
        {
            BasicAWbox box = Common.FindControl<BasicAWbox>(sender);
            PageDocument.Document.Chart chart = null;
            zentaVio.Generic.eCalcWhere calcWhere;
            double[] values;
            Color pointColor;
            string chartName;
            string xConverter = string.Empty;
            string yConverter = string.Empty;

            // Each branch picks the chart name, the working point colour, where to calculate and
            // the input values sent to the calculator. Color.Empty for FreeCooling means that no
            // working point series is added later.
            if (box == Cooling)
            {
                chartName = "cooling_envelope";
                pointColor = Color.Red;
                calcWhere = zentaVio.Generic.eCalcWhere.Cooling;
                // The water inlet value becomes NaN when its field is hidden, so the array keeps
                // three entries either way.
                values = new double[] { Cooling.AirTemperature.InputValue.Value, Cooling.WaterOutTemperature.InputValue.Value, Cooling.WaterInTemperature.Visible ? Cooling.WaterInTemperature.InputValue.Value : double.NaN };
            }
            else if (box == EvaporatorLess)
            {
                chartName = "cooling_envelope";
                pointColor = Color.Red;
                calcWhere = zentaVio.Generic.eCalcWhere.Cooling;
                values = new double[] { EvaporatorLess.AirTemperature.InputValue.Value, EvaporatorLess.CondensingTemperature.InputValue.Value };
            }
            else if (box == FreeCooling)
            {
                chartName = "freecooling_envelope";
                pointColor = Color.Empty;
                calcWhere = zentaVio.Generic.eCalcWhere.FreeCooling;
                values = new double[] { FreeCooling.AirTemperature.InputValue.Value };
            }
            else if (box == Heating)
            {
                chartName = "heating_envelope";
                pointColor = Color.MediumBlue;
                calcWhere = zentaVio.Generic.eCalcWhere.Heating;
                values = new double[] { Heating.AirTemperature.InputValue.Value, Heating.WaterOutTemperature.InputValue.Value, Heating.WaterInTemperature.Visible ? Heating.WaterInTemperature.InputValue.Value : double.NaN };
            }
            else if (box == Recovery)
            {
                chartName = "heating_envelope";
                pointColor = Color.MediumBlue;
                calcWhere = zentaVio.Generic.eCalcWhere.Recovery;
                values = new double[] { Recovery.WaterOutTemperature.InputValue.Value, Recovery.WaterInTemperature.Visible ? Recovery.WaterInTemperature.InputValue.Value : double.NaN };
            }
            else
                return;

            // Envelopes are looked up for the current commercial code; an empty list leaves chart
            // null and leads to the error box at the end.
            List<Aldenex.ChillerSelector.Calculator.Envelope> envelopes = uCalc.GetEnvelopes(config.CommercialCode, calcWhere, values);
            zentaVio.FloatingDot dot = new zentaVio.FloatingDot();
            // The FloatingDot converts each value from calculator units into the user's measure
            // system and supplies the unit symbol for the axis titles.
            dot.SetConversions(mSystem_converter);
            dot.SetLocalization(current_language);

            if (envelopes.Count != 0)
            {
                double pointX = 0d;
                double pointY = 0d;
                double xMin = 0d;
                double xMax = 0d;
                double yMin = 0d;
                double yMax = 0d;
                string xTitle = string.Empty;
                string yTitle = string.Empty;

                // Runs before the series are built, so the legend texts come from the localized
                // list.
                ListExtensions.Localize(envelopes, current_language);

                // For each box, the working point and axis limits are computed in calculator units
                // and then converted. The strings "air" or "water" record which conversion was
                // used, so the envelope points and the dialog can apply the same one. Here the
                // condensing temperature goes on X and outdoor air on Y, and both use air
                // temperature conversion.
                if (box == EvaporatorLess)
                {
                    dot.Convert(EvaporatorLess.AirTemperature.InputValue.Value, zentaVio.FloatingDot.Units.AirTemperature);
                    yTitle = Common.ResX(zentaVio.Generic.ResourceManagers.Selection, "tempAirbsExt", current_language) + " [" + dot.Symbol + "]";
                    pointY = dot.Value;
                    // Limits are padded by 5 and truncated to a multiple of 5 toward zero. A
                    // minimum Y of -12 gives Truncate(-17 / 5) * 5 = -15, a maximum of 43 gives
                    // Truncate(48 / 5) * 5 = 45, and a minimum of 7 gives Truncate(2 / 5) * 5 = 0.
                    dot.Convert(Math.Truncate((envelopes.Min(envelope => envelope.MinY()) - 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.AirTemperature);
                    yMin = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Max(envelope => envelope.MaxY()) + 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.AirTemperature);
                    yMax = dot.Value;
                    yConverter = "air";

                    dot.Convert(EvaporatorLess.CondensingTemperature.InputValue.Value, zentaVio.FloatingDot.Units.AirTemperature);
                    xTitle = Common.ResX(zentaVio.Generic.ResourceManagers.Selection, "tempEvap", current_language) + " [" + dot.Symbol + "]";
                    pointX = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Min(envelope => envelope.MinX()) - 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.AirTemperature);
                    xMin = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Max(envelope => envelope.MaxX()) + 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.AirTemperature);
                    xMax = dot.Value;
                    xConverter = "air";
                }

                if (box == Cooling)
                {
                    // In the cooling chart outdoor air is on Y and leaving water is on X, each
                    // with its own conversion.
                    dot.Convert(Cooling.AirTemperature.InputValue.Value, zentaVio.FloatingDot.Units.AirTemperature);
                    yTitle = Common.ResX(zentaVio.Generic.ResourceManagers.Selection, "tempAirbsExt", current_language) + " [" + dot.Symbol + "]";
                    pointY = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Min(envelope => envelope.MinY()) - 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.AirTemperature);
                    yMin = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Max(envelope => envelope.MaxY()) + 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.AirTemperature);
                    yMax = dot.Value;
                    yConverter = "air";

                    dot.Convert(Cooling.WaterOutTemperature.InputValue.Value, zentaVio.FloatingDot.Units.WaterTemperature);
                    xTitle = Common.ResX(zentaVio.Generic.ResourceManagers.Selection, "tempWaterOut", current_language) + " [" + dot.Symbol + "]";
                    pointX = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Min(envelope => envelope.MinX()) - 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.WaterTemperature);
                    xMin = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Max(envelope => envelope.MaxX()) + 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.WaterTemperature);
                    xMax = dot.Value;
                    xConverter = "water";
                }

                if (box == FreeCooling)
                {
                    dot.Convert(Cooling.AirTemperature.InputValue.Value, zentaVio.FloatingDot.Units.AirTemperature);
                    yTitle = Common.ResX(zentaVio.Generic.ResourceManagers.Selection, "tempAirbsExt", current_language) + " [" + dot.Symbol + "]";
                    pointY = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Min(envelope => envelope.MinY()) - 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.AirTemperature);
                    yMin = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Max(envelope => envelope.MaxY()) + 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.AirTemperature);
                    yMax = dot.Value;
                    yConverter = "air";

                    dot.Convert(Cooling.WaterOutTemperature.InputValue.Value, zentaVio.FloatingDot.Units.WaterTemperature);
                    xTitle = Common.ResX(zentaVio.Generic.ResourceManagers.Selection, "tempWaterIn", current_language) + " [" + dot.Symbol + "]";
                    pointX = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Min(envelope => envelope.MinX()) - 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.WaterTemperature);
                    xMin = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Max(envelope => envelope.MaxX()) + 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.WaterTemperature);
                    xMax = dot.Value;
                    xConverter = "water";
                }

                if (box == Heating)
                {
                    // The heating chart swaps the axes of cooling: leaving water is on Y and
                    // outdoor air is on X.
                    dot.Convert(Heating.WaterOutTemperature.InputValue.Value, zentaVio.FloatingDot.Units.WaterTemperature);
                    yTitle = Common.ResX(zentaVio.Generic.ResourceManagers.Selection, "tempWaterOut", current_language) + " [" + dot.Symbol + "]";
                    pointY = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Min(envelope => envelope.MinY()) - 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.WaterTemperature);
                    yMin = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Max(envelope => envelope.MaxY()) + 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.WaterTemperature);
                    yMax = dot.Value;
                    yConverter = "water";

                    dot.Convert(Heating.AirTemperature.InputValue.Value, zentaVio.FloatingDot.Units.AirTemperature);
                    xTitle = Common.ResX(zentaVio.Generic.ResourceManagers.Selection, "tempAirbsExt", current_language) + " [" + dot.Symbol + "]";
                    pointX = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Min(envelope => envelope.MinX()) - 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.AirTemperature);
                    xMin = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Max(envelope => envelope.MaxX()) + 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.AirTemperature);
                    xMax = dot.Value;
                    xConverter = "air";
                }

                if (box == Recovery)
                {
                    // Recovery plots its own leaving water on Y against the Cooling leaving water
                    // on X. This matches the write-back below, where X goes to the Cooling box.
                    dot.Convert(Recovery.WaterOutTemperature.InputValue.Value, zentaVio.FloatingDot.Units.WaterTemperature);
                    yTitle = Common.ResX(zentaVio.Generic.ResourceManagers.Selection, "tempWaterOut", current_language) + " - " + Common.ResX(zentaVio.Generic.ResourceManagers.Selection, "Recovery", current_language) + " [" + dot.Symbol + "]";
                    pointY = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Min(envelope => envelope.MinY()) - 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.WaterTemperature);
                    yMin = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Max(envelope => envelope.MaxY()) + 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.WaterTemperature);
                    yMax = dot.Value;
                    yConverter = "water";

                    dot.Convert(Cooling.WaterOutTemperature.InputValue.Value, zentaVio.FloatingDot.Units.WaterTemperature);
                    xTitle = Common.ResX(zentaVio.Generic.ResourceManagers.Selection, "tempWaterOut", current_language) + " [" + dot.Symbol + "]";
                    pointX = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Min(envelope => envelope.MinX()) - 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.WaterTemperature);
                    xMin = dot.Value;
                    dot.Convert(Math.Truncate((envelopes.Max(envelope => envelope.MaxX()) + 5d) / 5d) * 5d, zentaVio.FloatingDot.Units.WaterTemperature);
                    xMax = dot.Value;
                    xConverter = "water";
                }

                // The chart is sized in percent of its host, with the legend centred below the
                // plot.
                chart = new PageDocument.Document.Chart(Common.ResX(zentaVio.Generic.ResourceManagers.LocMain, "Envelope_Title", current_language), xTitle, yTitle, false, false, false);
                chart.Name = chartName;
                chart.PercentageWidth = 90;
                chart.PercentageHeight = 70;
                chart.LegendDocking = PageDocument.Charting.Docking.Bottom;
                chart.LegendAlignment = StringAlignment.Center;

                if (box == Heating)
                {
                    // Each grid step is 10 or 5 Celsius degrees of difference, converted into the
                    // display difference unit and truncated to int. For example, 10 becomes 18 and
                    // 5 becomes 9 when the difference unit is Fahrenheit.
                    chart.AxisXMajorGridInterval = (int)zentaVio.Generic.ConvertTo(10d, UnitsConversion.Unit.TemperatureDiff.Celsius, mSystem_converter.AirTemperatureDiff).Value;
                    chart.AxisYMajorGridInterval = (int)zentaVio.Generic.ConvertTo(5d, UnitsConversion.Unit.TemperatureDiff.Celsius, mSystem_converter.WaterTemperatureDiff).Value;
                }
                else if (box == EvaporatorLess)
                {
                    chart.AxisXMajorGridInterval = (int)zentaVio.Generic.ConvertTo(5d, UnitsConversion.Unit.TemperatureDiff.Celsius, mSystem_converter.AirTemperatureDiff).Value;
                    chart.AxisYMajorGridInterval = (int)zentaVio.Generic.ConvertTo(10d, UnitsConversion.Unit.TemperatureDiff.Celsius, mSystem_converter.AirTemperatureDiff).Value;
                }
                else if (box == Recovery)
                {
                    chart.AxisXMajorGridInterval = (int)zentaVio.Generic.ConvertTo(5d, UnitsConversion.Unit.TemperatureDiff.Celsius, mSystem_converter.WaterTemperatureDiff).Value;
                    chart.AxisYMajorGridInterval = (int)zentaVio.Generic.ConvertTo(5d, UnitsConversion.Unit.TemperatureDiff.Celsius, mSystem_converter.WaterTemperatureDiff).Value;
                }
                else
                {
                    chart.AxisXMajorGridInterval = (int)zentaVio.Generic.ConvertTo(5d, UnitsConversion.Unit.TemperatureDiff.Celsius, mSystem_converter.WaterTemperatureDiff).Value;
                    chart.AxisYMajorGridInterval = (int)zentaVio.Generic.ConvertTo(10d, UnitsConversion.Unit.TemperatureDiff.Celsius, mSystem_converter.AirTemperatureDiff).Value;
                }

                // Tick marks and labels reuse the grid steps, and the converted limits fix both
                // axis ranges.
                chart.AxisXMajorTickMarkInterval = chart.AxisXMajorGridInterval;
                chart.AxisXLabelStyleInterval = chart.AxisXMajorGridInterval;
                chart.AxisYMajorTickMarkInterval = chart.AxisYMajorGridInterval;
                chart.AxisYLabelStyleInterval = chart.AxisYMajorGridInterval;
                chart.AxisXMinimum = xMin;
                chart.AxisXMaximum = xMax;
                chart.AxisYMinimum = yMin;
                chart.AxisYMaximum = yMax;

                // One line series is added per envelope, with points converted through the same
                // xConverter and yConverter as the axes so that they line up with the limits.
                foreach (Aldenex.ChillerSelector.Calculator.Envelope envelope in envelopes)
                {
                    chart.Series.Add(new zentaVio.Generic.ChartSerie()
                    {
                        xyValues = zentaVio.Generic.convertArray(envelope.Points.ToArray(), xConverter, yConverter, mSystem_converter, false),
                        Legend = envelope.Description,
                        ShowToolTip = true,
                        ChartType = PageDocument.Charting.SeriesChartType.Line,
                        Color = envelope.FillColor,
                        BorderColor = envelope.BorderColor,
                        BorderStyle = envelope.BorderDashStyle,
                        BorderWidth = envelope.BorderWidth,
                        MarkerSize = envelope.MarkerSize,
                        MarkerStyle = envelope.MarkerStyle,
                        DisableLegendBehavior = disableEnvelopeLegend,
                        FillLines = envelope.Fill
                    });
                }

                // The working point is a one-point series drawn as a fixed cross at index 0. It is
                // added only when at least one envelope series exists and the box has a point
                // colour.
                if (chart.Series.Count != 0 && pointColor != Color.Empty)
                {
                    zentaVio.Generic.ChartSerie workingPoint = new zentaVio.Generic.ChartSerie();
                    workingPoint.xValue = new double[] { pointX };
                    workingPoint.yValue = new double[] { pointY };
                    workingPoint.Legend = Common.ResX(zentaVio.Generic.ResourceManagers.LocMain, "Envelope_work", current_language);
                    workingPoint.Color = pointColor;
                    workingPoint.Name = "working_point";
                    workingPoint.ShowToolTip = false;
                    workingPoint.ChartType = PageDocument.Charting.SeriesChartType.Line;
                    workingPoint.MarkerSize = 20;
                    workingPoint.DisableLegendBehavior = true;
                    workingPoint.FixedMarkerStyle = PageDocument.Charting.MarkerStyle.Cross;
                    workingPoint.FixedMarkerAt = 0;
                    chart.Series.Add(workingPoint);
                }
            }

            if (chart != null)
            {
                BasicEnvelopeForm form = new BasicEnvelopeForm();
                form.MeasureSystem = mSystem_converter;
                form.yConverter = yConverter;
                form.xConverter = xConverter;
                // The form receives the measure system and the converters, so that a point picked
                // on the chart can be returned in the units the inputs use.
                form.FillChart(chart, envelopes);

                // Inputs change only when the dialog closes with OK, and FreeCooling has no
                // write-back branch.
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    if (box == EvaporatorLess)
                    {
                        // AldenexSystemWorkingPoint is read into the inputs directly, with no
                        // conversion step here.
                        EvaporatorLess.AirTemperature.InputValue = (double)form.AldenexSystemWorkingPoint.Y;
                        EvaporatorLess.CondensingTemperature.InputValue = (double)form.AldenexSystemWorkingPoint.X;
                        // Validation runs only after every input of the box has been set.
                        EvaporatorLess.ValidateChildren();
                    }

                    // With calculation method 0, the difference between inlet and outlet water is
                    // kept. For example, inlet 12 and outlet 7 give deltaT 5, and a picked X of 9
                    // sets the outlet to 9 and the inlet to 14.
                    if (box == Cooling)
                    {
                        Cooling.AirTemperature.InputValue = (double)form.AldenexSystemWorkingPoint.Y;
                        double deltaT = 0d;
                        if (Cooling.CalculationMethod.SelectedIndex == 0)
                            deltaT = Cooling.WaterInTemperature.InputValue.Value - Cooling.WaterOutTemperature.InputValue.Value;
                        Cooling.WaterOutTemperature.InputValue = (double)form.AldenexSystemWorkingPoint.X;
                        // A zero deltaT, from another calculation method or from equal
                        // temperatures, leaves the inlet untouched.
                        if (deltaT != 0d)
                        {
                            Cooling.WaterInTemperature.InputValue = Cooling.WaterOutTemperature.InputValue.Value + deltaT;
                            // Called directly with null event args, so the inlet change goes
                            // through the same handling as a user edit.
                            BIR_ValueChanged(Cooling.WaterInTemperature, null);
                        }
                        Cooling.ValidateChildren();
                    }

                    // Heating reads X as air and Y as leaving water, the reverse of cooling, and
                    // keeps outlet minus inlet. For example, outlet 45 and inlet 40 give 5, so a
                    // picked Y of 50 sets the inlet to 45.
                    if (box == Heating)
                    {
                        Heating.AirTemperature.InputValue = (double)form.AldenexSystemWorkingPoint.X;
                        double deltaT = 0d;
                        if (Heating.CalculationMethod.SelectedIndex == 0)
                            deltaT = Heating.WaterOutTemperature.InputValue.Value - Heating.WaterInTemperature.InputValue.Value;
                        Heating.WaterOutTemperature.InputValue = (double)form.AldenexSystemWorkingPoint.Y;
                        if (deltaT != 0d)
                        {
                            Heating.WaterInTemperature.InputValue = Heating.WaterOutTemperature.InputValue.Value - deltaT;
                            BIR_ValueChanged(Heating.WaterInTemperature, null);
                        }
                        Heating.ValidateChildren();
                    }

                    // Recovery writes Y to its own leaving water and X to the Cooling leaving
                    // water, each with its own deltaT rule. It then validates both boxes.
                    if (box == Recovery)
                    {
                        double deltaT = 0d;
                        if (Recovery.CalculationMethod.SelectedIndex == 0)
                            deltaT = Recovery.WaterOutTemperature.InputValue.Value - Recovery.WaterInTemperature.InputValue.Value;
                        Recovery.WaterOutTemperature.InputValue = (double)form.AldenexSystemWorkingPoint.Y;
                        if (deltaT != 0d)
                        {
                            Recovery.WaterInTemperature.InputValue = Recovery.WaterOutTemperature.InputValue.Value - deltaT;
                            BIR_ValueChanged(Recovery.WaterInTemperature, null);
                        }

                        // deltaT is reset so that the recovery difference cannot carry over into
                        // the cooling step.
                        deltaT = 0d;
                        if (Cooling.CalculationMethod.SelectedIndex == 0)
                            deltaT = Cooling.WaterInTemperature.InputValue.Value - Cooling.WaterOutTemperature.InputValue.Value;
                        Cooling.WaterOutTemperature.InputValue = (double)form.AldenexSystemWorkingPoint.X;
                        if (deltaT != 0d)
                        {
                            Cooling.WaterInTemperature.InputValue = Cooling.WaterOutTemperature.InputValue.Value + deltaT;
                            BIR_ValueChanged(Cooling.WaterInTemperature, null);
                        }
                        Recovery.ValidateChildren();
                        Cooling.ValidateChildren();
                    }
                }
            }
            else
            {
                // Reached when no envelope came back, so no chart was built.
                System.Windows.Forms.MessageBox.Show(FindForm(), valnoLio.LocMain.Envelope_ShowError, valnoLio.LocMain.Envelope_Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
