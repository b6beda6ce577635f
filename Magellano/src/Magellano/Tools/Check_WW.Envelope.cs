/*
 * Part of the Check_WW panel: it opens a copy of the current selection in a new tab, checks the
 * working point of the cooling, condenser-less or heating box against the unit's operating
 * envelopes, and renders the results document into the results area. EnvelopeCheck_Click reads the
 * box's temperatures and asks uCalc for envelopes. It converts the envelope points and the current
 * point into the active measure system, builds a chart, and shows it in a BasicEnvelopeForm. If
 * the user confirms, it writes the chosen point back into the same box. buildResults replaces
 * whatever control show_results held with a freshly rendered Document.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using PageDocument;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using TradeWright.UI.Forms;
using UnitsConversion;

namespace Magellano.Tools
{
	public partial class Check_WW : BackPanel
	{
		/// <summary>
		/// Opens a second Check_WW for the same unit in a new tab. The new product gets the unit
		/// code, the commercial code and the operating data from SetOperatingData. Only the form's
		/// direct child controls are searched, and the first TabControlExtra found is used. A form
		/// without one leaves page_tabcontrol null before the Add call.
		/// </summary>
		public void Clone() {
			sWWchiller product = new sWWchiller();
			TabPage tab_container = new TabPage();
			TabControlExtra page_tabcontrol = null;
			foreach (Control item in this.FindForm().Controls) {
				if (item is TabControlExtra) { page_tabcontrol = (TabControlExtra)item; break; }
			}

			product.UnitCode = unit_code;
			product.CommercialCode = config.CommercialCode;

			SetOperatingData(product);

			tab_container.Text = LocMain.SelLabel;
			tab_container.Tag = "selection";
			tab_container.BackColor = Color.White;
			tab_container.AutoScroll = true;
			tab_container.AutoScrollMargin = new System.Drawing.Size(20, 20);
			tab_container.Padding = new Padding(20);
			page_tabcontrol.TabPages.Add(tab_container);
			page_tabcontrol.SelectedTab = tab_container;

			// The tab is added and selected before the new panel is shown into it.
			new Check_WW(product) { Title = UnitFullName }.Show(tab_container);
		}

		/// <summary>
		/// Works out which box raised the click from the sender and does nothing for any other box.
		/// On success it replaces that box's outlet temperatures with the point picked in the
		/// envelope dialog.
		/// </summary>
		private void EnvelopeCheck_Click(object sender, EventArgs e) {
			BasicWWbox boxControl = Common.FindControl<BasicWWbox>(sender);
			Document.Chart chart = null;
			Generic.eCalcWhere calcWhere;
			double[] values;
			Color ptColor;
			string envelopeName;

			// These strings pick the conversion for the envelope points: Input for the X axis and
			// Output for the Y axis. They stay empty when no envelope is found.
			string converterInput = string.Empty;
			string converterOutput = string.Empty;
			if (boxControl == Cooling) {
				envelopeName = "cooling_envelope";
				ptColor = Color.Red;
				calcWhere = Generic.eCalcWhere.COOLING;
				// The array sent to uCalc holds the system outlet, the system spread (inlet minus
				// outlet), the source outlet and the source spread (outlet minus inlet). A spread
				// is NaN when its inlet field is hidden. For example, a system side at 12 in and 7
				// out sends 7 and 5.
				values = new[] {
					Cooling.InnerWaterOutTemperature.InputValue.Value,
					Cooling.InnerWaterInTemperature.Visible ? Cooling.InnerWaterInTemperature.InputValue.Value - Cooling.InnerWaterOutTemperature.InputValue.Value : Double.NaN,
					Cooling.OuterWaterOutTemperature.InputValue.Value,
					Cooling.OuterWaterInTemperature.Visible ? Cooling.OuterWaterOutTemperature.InputValue.Value - Cooling.OuterWaterInTemperature.InputValue.Value : Double.NaN
				};
			} else if (boxControl==CondenserLess) {
				envelopeName = "cooling_envelope";
				ptColor = Color.Red;
				calcWhere = Generic.eCalcWhere.COOLING;
				// Sends only three values: the system outlet, its spread, and the evaporating
				// temperature.
				values = new[] {
					CondenserLess.InnerWaterOutTemperature.InputValue.Value,
					CondenserLess.InnerWaterInTemperature.Visible ? CondenserLess.InnerWaterInTemperature.InputValue.Value - CondenserLess.InnerWaterOutTemperature.InputValue.Value : Double.NaN,
					CondenserLess.OuterEvaporatingTemperature.InputValue.Value
				};
			} else if (boxControl == Heating) {
				envelopeName = "heating_envelope";
				ptColor = Color.MediumBlue;
				calcWhere = Generic.eCalcWhere.HEATING;
				// For heating the spreads are taken the other way round, outlet minus inlet on the
				// system side and inlet minus outlet on the source side, so a normal heating
				// spread comes out positive.
				values = new[] {
					Heating.InnerWaterOutTemperature.InputValue.Value,
					Heating.InnerWaterInTemperature.Visible ? Heating.InnerWaterOutTemperature.InputValue.Value - Heating.InnerWaterInTemperature.InputValue.Value : Double.NaN,
					Heating.OuterWaterOutTemperature.InputValue.Value,
					Heating.OuterWaterInTemperature.Visible ? Heating.OuterWaterInTemperature.InputValue.Value - Heating.OuterWaterOutTemperature.InputValue.Value : Double.NaN
				};
			} else { return; }

			List<Envelope> envelopes = uCalc.GetEnvelopes(config.CommercialCode, calcWhere, values);
			FloatingDot fd = new FloatingDot();
			fd.SetConversions(mSystem_converter);
			fd.SetLocalization(current_language);
			// An empty envelope list leaves chart null, and the error message below is shown
			// instead of a dialog.
			if (envelopes.Count != 0) {
				double serie_curX = 0;
				double serie_curY = 0;
				double envelopeMinX = 0;
				double envelopeMinY = 0;
				double envelopeMaxX = 0;
				double envelopeMaxY = 0;
				string outX = string.Empty;
				string outY = string.Empty;
				envelopes.Localize(current_language);
				// For the condenser-less box, Y is the evaporating temperature, converted with the
				// TEMP unit and labelled "tempCondens", while X is the system water outlet. The Y
				// points are later converted with "air" and the X points with "water".
				if (boxControl == CondenserLess) {
					fd.Convert(CondenserLess.OuterEvaporatingTemperature.InputValue.Value, FloatingDot.Units.TEMP);

					outY = Common.ResX(ResourceManagers.Point, "tempCondens", current_language) + " [" + fd.Symbol + "]";
					serie_curY = fd.Value;  

					// Axis bounds are snapped to multiples of 5 in the source unit before
					// conversion, and the sign flips cancel out. For the minimum, a lowest MinY of
					// -3 gives (-3-5)/5 = -1.6, which truncates to -1, times 5 gives -5. A value
					// of 7 gives 0.4, truncated to 0. For the maximum, 38 gives 43/5 = 8.6,
					// truncated to 8, giving 40. An exact 40 gives 45.
					fd.Convert((-(Math.Truncate((envelopes.Min(envelope => envelope.MinY()) - 5) / 5) * -5)), FloatingDot.Units.TEMP);
					envelopeMinY = fd.Value;

					fd.Convert((Math.Truncate((envelopes.Max(envelope => envelope.MaxY()) + 5) / 5) * 5), FloatingDot.Units.TEMP);
					envelopeMaxY = fd.Value;

					converterOutput = "air";
					fd.Convert(CondenserLess.InnerWaterOutTemperature.InputValue.Value, FloatingDot.Units.WATER);
					outX = Common.ResX(ResourceManagers.Point, "tempWaterOut", current_language) + Common.ResX(ResourceManagers.Side, "Side_System", current_language) + " [" + fd.Symbol + "]";
					serie_curX = fd.Value;

					fd.Convert(-(Math.Truncate((envelopes.Min(envelope => envelope.MinX()) - 5) / 5) * -5), FloatingDot.Units.WATER);
					envelopeMinX = fd.Value;

					fd.Convert((Math.Truncate((envelopes.Max(envelope => envelope.MaxX()) + 5) / 5) * 5), FloatingDot.Units.WATER);
					envelopeMaxX = fd.Value;

					converterInput = "water";
				}

				// Cooling puts the source outlet on Y and the system outlet on X.
				if (boxControl == Cooling) {
					fd.Convert(Cooling.OuterWaterOutTemperature.InputValue.Value, FloatingDot.Units.WATER);
					outY = Common.ResX(ResourceManagers.Point, "tempWaterOut", current_language) + Common.ResX(ResourceManagers.Side, "Side_Source", current_language) + " [" + fd.Symbol + "]";
					serie_curY = fd.Value;

					fd.Convert(-(Math.Truncate((envelopes.Min(envelope => envelope.MinY()) - 5) / 5) * -5), FloatingDot.Units.WATER);
					envelopeMinY = fd.Value;

					fd.Convert((Math.Truncate((envelopes.Max(envelope => envelope.MaxY()) + 5) / 5) * 5), FloatingDot.Units.WATER);
					envelopeMaxY = fd.Value;                  
					
					converterOutput = "water";
					fd.Convert(Cooling.InnerWaterOutTemperature.InputValue.Value, FloatingDot.Units.WATER);
					outX = Common.ResX(ResourceManagers.Point, "tempWaterOut", current_language) + Common.ResX(ResourceManagers.Side, "Side_System", current_language) + " [" + fd.Symbol + "]";
					serie_curX = fd.Value;

					fd.Convert(-(Math.Truncate((envelopes.Min(envelope => envelope.MinX()) - 5) / 5) * -5), FloatingDot.Units.WATER);
					envelopeMinX = fd.Value;

					fd.Convert((Math.Truncate((envelopes.Max(envelope => envelope.MaxX()) + 5) / 5) * 5), FloatingDot.Units.WATER);
					envelopeMaxX = fd.Value;
					converterInput = "water";
				}

				// Heating swaps the axes used for cooling: the system outlet is on Y and the
				// source outlet is on X.
				if (boxControl == Heating) {
					fd.Convert(Heating.InnerWaterOutTemperature.InputValue.Value, FloatingDot.Units.WATER);
					outY = Common.ResX(ResourceManagers.Point, "tempWaterOut", current_language) + Common.ResX(ResourceManagers.Side, "Side_System", current_language) + " [" + fd.Symbol + "]";
					serie_curY = fd.Value;

					fd.Convert(-(Math.Truncate((envelopes.Min(envelope => envelope.MinY()) - 5) / 5) * -5), FloatingDot.Units.WATER);
					envelopeMinY = fd.Value;

					fd.Convert((Math.Truncate((envelopes.Max(envelope => envelope.MaxY()) + 5) / 5) * 5), FloatingDot.Units.WATER);
					envelopeMaxY = fd.Value;

					converterOutput = "water";
					fd.Convert(Heating.OuterWaterOutTemperature.InputValue.Value, FloatingDot.Units.WATER);
					outX = Common.ResX(ResourceManagers.Point, "tempWaterOut", current_language) + Common.ResX(ResourceManagers.Side, "Side_Source", current_language) + " [" + fd.Symbol + "]";
					serie_curX = fd.Value;

					fd.Convert(-(Math.Truncate((envelopes.Min(envelope => envelope.MinX()) - 5) / 5) * -5), FloatingDot.Units.WATER);
					envelopeMinX = fd.Value;

					fd.Convert((Math.Truncate((envelopes.Max(envelope => envelope.MaxX()) + 5) / 5) * 5), FloatingDot.Units.WATER);
					envelopeMaxX = fd.Value;
					converterInput = "water";
				}

				// The grid steps are 5 K on X and 10 K on Y, converted into the water
				// temperature-difference unit of the active measure system. The cast to int drops
				// any fraction of the converted step.
				chart = new Document.Chart(
						Common.ResX(Generic.ResourceManagers.Envelope, "Envelope_Title", current_language),
						outX,
						outY,
						false,
						false,
						false
						) {
					Name = envelopeName,
					PercentageWidth = 90,
					PercentageHeight = 70,
					LegendDocking = PageDocument.Charting.Docking.Bottom,
					LegendAlignment = StringAlignment.Center,
					AxisXMajorGridInterval = (int)Generic.ConvertTo(5, UnitsConversion.Unit.TemperatureDiff.Kelvin, mSystem_converter.WaterTemperatureDiff).Value,
					AxisYMajorGridInterval = (int)Generic.ConvertTo(10, UnitsConversion.Unit.TemperatureDiff.Kelvin, mSystem_converter.WaterTemperatureDiff).Value
				};
				// Tick marks and labels follow the same step as the grid.
				chart.AxisXMajorTickMarkInterval = chart.AxisXMajorGridInterval;
				chart.AxisXLabelStyleInterval = chart.AxisXMajorGridInterval;
				chart.AxisYMajorTickMarkInterval = chart.AxisYMajorGridInterval;
				chart.AxisYLabelStyleInterval = chart.AxisYMajorGridInterval;
				chart.AxisXMinimum = envelopeMinX;
				chart.AxisXMaximum = envelopeMaxX;
				chart.AxisYMinimum = envelopeMinY;
				chart.AxisYMaximum = envelopeMaxY;

				// Each envelope becomes one line series, styled from its own fill, border and
				// marker settings. Its points are converted with the same X and Y converters that
				// the dialog receives below.
				foreach (Envelope envelope in envelopes) {
					chart.Series.Add(new ChartSerie() {
						xyValues = Generic.convertArray(envelope.Points.ToArray(), converterInput, converterOutput, mSystem_converter),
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
				// The working point is appended after all envelope series as a single-point series
				// with a fixed star marker. It is excluded from the legend behaviour that the
				// envelope series may allow.
				if (chart.Series.Count != 0) {
					chart.Series.Add(new ChartSerie() {
						xValue = new double[] { serie_curX },
						yValue = new double[] { serie_curY },
						Legend = Common.ResX(ResourceManagers.Envelope, "Envelope_work", current_language),
						Color = ptColor,
						Name = "working_point",
						ShowToolTip = false,
						ChartType = PageDocument.Charting.SeriesChartType.Line,
						MarkerSize = 20,
						DisableLegendBehavior = true,
						FixedMarkerStyle = PageDocument.Charting.MarkerStyle.Star4,
						FixedMarkerAt = 0
					});
				} 
			}

			if (chart != null) {
				BasicEnvelopeForm envelopeEditor = new BasicEnvelopeForm();
				envelopeEditor.MeasureSystem = mSystem_converter;
				envelopeEditor.yConverter = converterOutput;
				envelopeEditor.xConverter = converterInput;
				// The dialog gets the chart, the raw envelope list and the axis converters, so it
				// can map a picked point back into Aldenex system units through
				// AldenexSystemWorkingPoint.
				envelopeEditor.FillChart(chart, envelopes);
				if (envelopeEditor.ShowDialog(this) == DialogResult.OK) {
					if (boxControl ==CondenserLess) {
						// In the condenser-less box, the point's Y goes back into the evaporating
						// temperature.
						CondenserLess.OuterEvaporatingTemperature.InputValue = envelopeEditor.AldenexSystemWorkingPoint.Y;
						// When the calculation method at index 0 is selected, the inlet-outlet
						// spread is captured before the outlet is overwritten. The inlet is then
						// moved by the same amount, so the spread survives the change. A spread of
						// zero leaves the inlet untouched. For example, 12 in and 7 out gives a
						// delta of 5, and a new outlet of 9 sets the inlet to 14.
						double delta = 0;
						if (CondenserLess.InnerCalculationMethod.SelectedIndex == 0) { 
							delta = CondenserLess.InnerWaterInTemperature.InputValue.Value - CondenserLess.InnerWaterOutTemperature.InputValue.Value;
						}

						CondenserLess.InnerWaterOutTemperature.InputValue = envelopeEditor.AldenexSystemWorkingPoint.X;
						if (delta != 0) {
							CondenserLess.InnerWaterInTemperature.InputValue = CondenserLess.InnerWaterOutTemperature.InputValue.Value + delta;
							// The changed inlet is passed to BIR_ValueChanged directly, with null
							// event arguments.
							BIR_ValueChanged(CondenserLess.InnerWaterInTemperature, null);
						}
						// Validation runs after both outlets and inlets are set, so the box checks
						// the final combination.
						CondenserLess.ValidateChildren();
					}

					if (boxControl == Cooling) {
						// The source side is written before the system side. Each delta is read
						// before its own outlet changes and is reset to 0 between the two sides.
						double delta = 0;
						if (Cooling.OuterCalculationMethod.SelectedIndex == 0) {
							// On the source side the spread is outlet minus inlet, so the inlet is
							// rebuilt by subtracting it from the new outlet.
							delta = Cooling.OuterWaterOutTemperature.InputValue.Value - Cooling.OuterWaterInTemperature.InputValue.Value;
						}
						Cooling.OuterWaterOutTemperature.InputValue = envelopeEditor.AldenexSystemWorkingPoint.Y;
						if (delta != 0) {
							Cooling.OuterWaterInTemperature.InputValue = Cooling.OuterWaterOutTemperature.InputValue.Value - delta;
							BIR_ValueChanged(Cooling.OuterWaterInTemperature, null);
						}
						delta = 0;
						if (Cooling.InnerCalculationMethod.SelectedIndex == 0) {
							delta = Cooling.InnerWaterInTemperature.InputValue.Value-Cooling.InnerWaterOutTemperature.InputValue.Value;
						}
						Cooling.InnerWaterOutTemperature.InputValue = envelopeEditor.AldenexSystemWorkingPoint.X;
						if (delta != 0) {
							Cooling.InnerWaterInTemperature.InputValue = Cooling.InnerWaterOutTemperature.InputValue.Value + delta;
							BIR_ValueChanged(Cooling.InnerWaterInTemperature, null);
						}
						Cooling.ValidateChildren();
					}

					if (boxControl == Heating) {
						double delta = 0;
						if (Heating.InnerCalculationMethod.SelectedIndex == 0) {
							// Heating writes Y to the system outlet and X to the source outlet,
							// matching the axis choice above, with the signs of the spreads
							// reversed.
							delta = Heating.InnerWaterOutTemperature.InputValue.Value- Heating.InnerWaterInTemperature.InputValue.Value;
						}
						Heating.InnerWaterOutTemperature.InputValue = envelopeEditor.AldenexSystemWorkingPoint.Y;
						if (delta != 0) {
							Heating.InnerWaterInTemperature.InputValue = Heating.InnerWaterOutTemperature.InputValue.Value - delta;
							BIR_ValueChanged(Heating.InnerWaterInTemperature, null);
						}
						delta = 0;
						if (Heating.OuterCalculationMethod.SelectedIndex == 0) {
							delta = Heating.OuterWaterInTemperature.InputValue.Value-Heating.OuterWaterOutTemperature.InputValue.Value;
						}
						Heating.OuterWaterOutTemperature.InputValue = envelopeEditor.AldenexSystemWorkingPoint.X;
						if (delta != 0) {
							Heating.OuterWaterInTemperature.InputValue = Heating.OuterWaterOutTemperature.InputValue.Value + delta;
							BIR_ValueChanged(Heating.OuterWaterInTemperature, null);
						}
						Heating.ValidateChildren();
					}
				} 
			} else {
				MessageBox.Show(this.FindForm(), LocMain.Envelope_ShowError, LocMain.Envelope_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Rebuilds and redisplays the results document. It returns at once when there is no
		/// show_results area.
		/// </summary>
		private void buildResults() {
			if (show_results == null) return;

			result_document = new Document();
			// The compact layout follows the current state of the CompactOutput bottom button.
			BuildDocument(result_document, BottomButtonState(BottomButtons.CompactOutput));

			winRender = new PageDocument.Renderers.WinFormRenderer2();
			Control rendered = winRender.Render(result_document);
			rendered.Dock = DockStyle.Fill;
			WebBrowser oldControl = null;
			// The existing first child is cast to WebBrowser. It is cleared out of the container
			// first and disposed afterwards, and then the new rendering is added.
			if (show_results.control_container.Controls.Count > 0) oldControl = (WebBrowser)show_results.control_container.Controls[0];
			show_results.Clear();
			if (oldControl != null) oldControl.Dispose();
			show_results.Add(rendered);
			// ResizeControls runs only after the rendered control has been placed in the
			// container.
			winRender.ResizeControls();

			// With forceHTML set, the rendered page's outer HTML is written to the desktop as
			// "goofy.html", using the page's own encoding. This step reads Controls[0] of the
			// container as a WebBrowser.
			if (MySession.Current.forceHTML) {
				WebBrowser b = (WebBrowser)show_results.control_container.Controls[0];
				System.IO.File.WriteAllText(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "goofy.html"), b.Document.Body.Parent.OuterHtml, System.Text.Encoding.GetEncoding(b.Document.Encoding));
			}
		}
	}
}
