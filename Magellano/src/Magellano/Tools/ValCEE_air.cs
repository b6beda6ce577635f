/*
 * Lets the user pick an air-to-water unit family and model, configure the unit, run its
 * calculation, and then view, print, save or mail a French-language result document. OnLoad fills
 * the family combo. A family change runs UpdateModel, which fills the model combo. A model change
 * runs UpdateCode, which builds a fresh ConfigBuilder and a calculator chosen by reflection. The
 * Calculate button fills UnitData, opens a results panel and builds result_document, and that
 * panel's buttons route back to the same handler for export. Calls must come in that order,
 * because each step reads state that the step before it set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using MetroFramework.Components;
using PageDocument;
using PageDocument.Renderers;
using valnoLio;

using System.Linq;
using System.Text;
using zentaVio;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.Calculator;
using System.Drawing;
using Selection;

namespace Magellano.Tools
{
	/// <summary>
	/// Panel whose state lives in the fields below and is replaced step by step as the user moves
	/// from family to model to calculation.
	/// </summary>
	public class ValCEE_air : BackPanel
	{
		/// <summary>
		/// Rebuilt on every model change; supplies the calculator engine, the unit and commercial
		/// codes, and the configured fields shown in the document.
		/// </summary>
		private ConfigBuilder config;

		/// <summary>
		/// Created anew on each calculation and read only by BuildDocument.
		/// </summary>
		private sAWchiller UnitData;

		/// <summary>
		/// Calculator instance created by reflection in UpdateCode and bound to the current
		/// config's engine.
		/// </summary>
		private Selection.air_to_water._Base uCalc;

		/// <summary>
		/// Last built document; the print, save and mail branches export this object.
		/// </summary>
		private PageDocument.Document result_document;

		/// <summary>
		/// Results panel created on each calculation; buildResults does nothing while this is null.
		/// </summary>
		private BackPanel show_results;

		private IContainer components;

		private BasicComboRow calc_UnitCode;

		private Panel panel_configurator;

		private Label DescLabel;

		private BasicComboRow calc_UnitModel;

		/// <summary>
		/// Short names accepted when the first family (index 0) is selected; rows with any other
		/// short name are dropped.
		/// </summary>
		private string[] restrictTo = new string[] { "ANL", "NLC", "NRB", "NRG", "NRGI", "NSG", "NSM", "NSMI" };

		/// <summary>
		/// Short names excluded for the second family (index 1); the array is empty, so none are
		/// excluded.
		/// </summary>
		private string[] skipIf = new string[0];
		public ValCEE_air()
		{
			InitializeComponent();
			ShowButtons = BackPanel.BottomButtons.Calculate;
			// The same handler also serves the results panel's buttons, which are wired up after
			// each calculation.
			ClickedButton += BottomButtons_Click;
		}

		protected override void OnLoad(EventArgs e)
		{
			Common.ApplyResourceToControl(Generic.ResourceManagers.calc_form, control_container);
			// The description is always loaded in French, whatever the UI language is.
			DescLabel.Text = Common.ResX(Generic.ResourceManagers.magellano, "ValCEE_Description", "fr");
			calc_UnitCode.Text = LocMain.UnitCode;
			BottomButtonTextChange(BackPanel.BottomButtons.Calculate, LocMain.SelLabel_Check);
			// The handlers are attached before Setup, so any change event that Setup raises
			// reaches UpdateModel.
			calc_UnitModel.ItemChanged += UpdateModel;
			calc_UnitCode.ItemChanged += UpdateCode;
			// The value order matters: index 0 is chiller, 1 is heat pump and 2 is multifunction,
			// and UpdateModel and BuildDocument test SelectedIndex against 0 and 1.
			calc_UnitModel.Setup(new string[3] { valnoLio.Selection.calc_UnitModel_cool, valnoLio.Selection.calc_UnitModel_HeatPump, valnoLio.Selection.calc_UnitModel_poly }, new string[3] { "air_chiller", "air_heatpump", "air_multifunction" });
			base.OnLoad(e);
		}

		/// <summary>
		/// Builds the model list for the selected family. A catalog row is kept only if its code is
		/// selectable and has no "_UP", and it also passes the family filters. For example, with
		/// family 0 a row with short name "NRB" is kept and one with "XYZ" is skipped. If the
		/// catalog returns null, the model combo keeps its old items.
		/// </summary>
		private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
		{
			List<string> names = new List<string>();
			List<string> codes = new List<string>();
			DataTable catalogData = GetCatalogData("UNITLIST_NO-OOP", (string)calc_UnitModel.SelectedValue);
			if (catalogData != null)
			{
				foreach (DataRow row in catalogData.Rows)
				{
					if (IsSelectable(row["Code"].ToString()) && !row["Code"].ToString().Contains("_UP"))
					{
						if (calc_UnitModel.SelectedIndex != 0 || restrictTo.Contains(row["ShortName"].ToString()))
						{
							if (calc_UnitModel.SelectedIndex != 1 || !skipIf.Contains(row["ShortName"].ToString()))
							{
								names.Add(row["FullName"].ToString());
								codes.Add(row["Code"].ToString());
							}
						}
					}
				}
				calc_UnitCode.Setup(names.ToArray(), codes.ToArray());
			}
		}

		/// <summary>
		/// Replaces the configurator and calculator for the chosen model code. The calculator type
		/// name is the code with ".UE" removed, so code "ABC.UE" yields
		/// "Selection.air_to_water.ABC". A type with that name must exist in the assembly that
		/// defines Generic.
		/// </summary>
		private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
		{
			string text = calc_UnitCode.SelectedValue.ToString();
			// The previous configurator is disposed before it is replaced, so only one lives in
			// panel_configurator at a time.
			config?.Dispose();
			config = new ConfigBuilder(text);
			config.Dock = DockStyle.Top;
			panel_configurator.Controls.Clear();
			panel_configurator.Controls.Add(config);
			Assembly assembly = typeof(Generic).Assembly;
			uCalc = (Selection.air_to_water._Base)assembly.CreateInstance("Selection.air_to_water." + text.Replace(".UE", ""));
			// The calculator reads its inputs from this config's engine, so it must be re-created
			// whenever config is.
			uCalc.Init(config.engine);
		}

		/// <summary>
		/// Shared handler for this panel and for each results panel. The sender must be a Control,
		/// and a disabled sender is ignored, which blocks a second Calculate while one is running.
		/// </summary>
		private void BottomButtons_Click(object sender, BackPanel.ButtonsArgs e)
		{
			Control control = (Control)sender;
			if (!control.Enabled)
			{
				return;
			}
			if (e.FiredButton == BackPanel.BottomButtons.SaveToDisk)
			{
				e.handled = true;
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				// The default file name comes from the commercial code, with "/" replaced because
				// it cannot appear in a file name.
				saveFileDialog.FileName = config.CommercialCode.Replace("/", "-") + "_CEE";
				saveFileDialog.DefaultExt = "pdf";
				saveFileDialog.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf";
				if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					base.Cursor = Cursors.WaitCursor;
					// FilterIndex is 1-based and follows the filter string: 1 is PDF and 2 is RTF.
					switch (saveFileDialog.FilterIndex)
					{
						case 1:
							Common.SavePDF(saveFileDialog.FileName, config.CommercialCode, result_document);
							break;
						case 2:
							Common.SaveRTF(saveFileDialog.FileName, config.CommercialCode, result_document);
							break;
						case 3:
							Common.SaveXLS(saveFileDialog.FileName, config.CommercialCode, result_document);
							break;
					}
					base.Cursor = Cursors.Default;
				}
			}
			else if (e.FiredButton == BackPanel.BottomButtons.SendViaMail)
			{
				e.handled = true;
				Common.SendViaMail(config.CommercialCode, result_document);
			}
			else if (e.FiredButton == BackPanel.BottomButtons.Print)
			{
				// The PDF is written to memory with the stream left open, and it is passed out
				// through e.Data; this branch does not set e.handled.
				MemoryStream memoryStream = new MemoryStream();
				if (Common.SavePDF(memoryStream, closeStream: false, config.CommercialCode, result_document))
				{
					e.Data = memoryStream;
				}
			}
			else
			{
				if (e.FiredButton != BackPanel.BottomButtons.Calculate)
				{
					return;
				}
				// The button stays disabled until the results panel is shown.
				control.Enabled = false;
				e.handled = true;
				base.Cursor = Cursors.WaitCursor;
				UnitData = new sAWchiller();
				UnitData.UnitCode = config.UnitCode;
				UnitData.CommercialCode = config.CommercialCode;
				// The recovery inlet temperature is derived before the calculation runs: for
				// example, an outlet of 45 and a difference of 5 give an inlet of 40.
				UnitData.Results.Recovery.WaterExchanger.InletTemperature = uCalc.RECOVERY_WATER_OUT - uCalc.RECOVERY_WATER_DT;
				// Fills the remaining fields of UnitData in place and runs the calculation as
				// well.
				uCalc.GetUnitData(ref UnitData, CalculateToo: true);
				show_results = new BackPanel();
				show_results.Title = config.CommercialCode;
				show_results.ShowButtons = BackPanel.BottomButtons.Close | BackPanel.BottomButtons.Print | BackPanel.BottomButtons.SaveToDisk | BackPanel.BottomButtons.SendViaMail;
				// The results panel's buttons call back into this handler, so its export branches
				// act on the result_document built here.
				show_results.ClickedButton += BottomButtons_Click;
				show_results.Tag = this;
				// Must run after show_results is assigned, because buildResults returns early when
				// it is null.
				buildResults();
				base.Cursor = Cursors.Default;
				show_results.Show(base.Parent);
				control.Enabled = true;
			}
		}

		/// <summary>
		/// Rebuilds result_document, renders it into one control, and replaces the results panel's
		/// content with it. Sizes are adjusted only after the control has been added.
		/// </summary>
		private void buildResults()
		{
			if (show_results != null)
			{
				result_document = new PageDocument.Document();
				BuildDocument(result_document);
				WinFormRenderer2 winFormRenderer = new WinFormRenderer2();
				Control control = winFormRenderer.Render(result_document);
				control.Dock = DockStyle.Fill;
				show_results.Clear();
				show_results.Add(control);
				winFormRenderer.ResizeControls();
			}
		}

		/// <summary>
		/// Builds the French document in this order: title section, description, a configuration
		/// table, then a technical table. The heat-pump family (index 1) gets seasonal energy rows,
		/// and the other families get power, speed-control and capacity rows. Footnote paragraphs
		/// are added last, and they depend on the same conditions that added the markers.
		/// </summary>
		private void BuildDocument(PageDocument.Document document)
		{
			// Stays empty in the heat-pump branch, which suppresses the capacity footnotes at the
			// end.
			double[] array = new double[0];
			int spacing = 20;
			FloatingDot floatingDot = new FloatingDot();
			// Values are converted to the session's unit system, and Symbol and ToString follow
			// the last Convert call.
			floatingDot.SetConversions(MySession.Current.AppSystem);
			floatingDot.SetLocalization(null);
			floatingDot.ParseCertifications(UnitData.Certifications);
			document.Language = "fr";
			document.Title = UnitData.CommercialCode;
			document.PrintPageNumbers = false;
			document.Add(new PageDocument.Document.Section(Common.ResX(Generic.ResourceManagers.magellano, "ValCEE_Title", document.Language)));
			PageDocument.Document.Paragraph norm = new PageDocument.Document.Paragraph(Common.ResX(Generic.ResourceManagers.magellano, "ValCEE_Description", document.Language));
			norm.Margin = new System.Windows.Forms.Padding(0, 0, 0, spacing);
			document.Add(norm);
			PageDocument.Document.Table table = new PageDocument.Document.Table(Common.ResX(Generic.ResourceManagers.magellano_desc, "Title", document.Language));
			table.Margin = new System.Windows.Forms.Padding(0, 0, 0, spacing * 2);
			table.AlternateRows = true;
			table.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 30, StringAlignment.Near));
			table.Columns.Add(new PageDocument.Document.TableTextColumn("label", 70, StringAlignment.Near));
			// The first row shows the unit's short name; the configured fields follow, one row
			// each.
			table.NewRow(Common.ResX(Generic.ResourceManagers.magellano, "UnitCode", document.Language), Generic.GetUnitShortName(config.UnitCode));
			foreach (Tuple<string, string> field in config.GetFields(document.Language))
			{
				table.NewRow(field.Item1, "<!>" + field.Item2);
			}
			document.Add(table);
			document.Add(new PageDocument.Document.NewLine());
			table = new PageDocument.Document.Table(Common.ResX(Generic.ResourceManagers.calc_form, "prw_TechData", document.Language));
			table.Margin = new System.Windows.Forms.Padding(0, 0, 0, spacing);
			table.AlternateRows = true;
			table.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 45, StringAlignment.Near));
			table.Columns.Add(new PageDocument.Document.TableTextColumn("temp", 15, StringAlignment.Far));
			table.Columns.Add(new PageDocument.Document.TableTextColumn("label", 20, StringAlignment.Far));
			table.Columns.Add(new PageDocument.Document.TableTextColumn("value", 20, StringAlignment.Far));
			if (calc_UnitModel.SelectedIndex == 1)
			{
				if (UnitData.EnergyData.MODENE == "H")
				{
					// The label is "35 °C" only when BASTEM is exactly 1.0 and "55 °C" otherwise.
					string text = ((!(UnitData.EnergyData.BASTEM == 1.0)) ? "55 °C" : "35 °C");
					table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_Pdesignh", document.Language), text, Common.Usymb[(int)Common.ForceUnits.kW], Fmt_2d(UnitData.EnergyData.PNOMIN));
					table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_eta", document.Language), text, Common.Usymb[(int)Common.ForceUnits.Percentage], Fmt_2d(UnitData.EnergyData.ETAS));
					table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_Scop", document.Language), text, Common.Usymb[(int)Common.ForceUnits.W_W], Fmt_2d(CalculateSCOP(UnitData.EnergyData.ETAS)));
					// A second block at 35 °C is added only when the first block was at 55 °C and
					// both PRATBA and NSBA are non-zero. For example, BASTEM 2.0, PRATBA 10 and
					// NSBA 150 give a 55 °C block, a blank row, then a 35 °C block.
					if (UnitData.EnergyData.BASTEM != 1.0 && UnitData.EnergyData.PRATBA != 0.0 && UnitData.EnergyData.NSBA != 0.0)
					{
						table.NewRow(string.Empty, string.Empty, string.Empty, string.Empty);
						text = "35 °C";
						table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_Pdesignh", document.Language), text, Common.Usymb[(int)Common.ForceUnits.kW], Fmt_2d(UnitData.EnergyData.PRATBA));
						table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_eta", document.Language), text, Common.Usymb[(int)Common.ForceUnits.Percentage], Fmt_2d(UnitData.EnergyData.NSBA));
						table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_Scop", document.Language), text, Common.Usymb[(int)Common.ForceUnits.W_W], Fmt_2d(CalculateSCOP(UnitData.EnergyData.NSBA)));
					}
				}
				else
				{
					if (UnitData.EnergyData.NSMA != 0.0)
					{
						table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_Pdesignh", document.Language), "55 °C", Common.Usymb[(int)Common.ForceUnits.kW], Fmt_2d(UnitData.EnergyData.PRATMA));
						table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_eta", document.Language), "55 °C", Common.Usymb[(int)Common.ForceUnits.Percentage], Fmt_2d(UnitData.EnergyData.NSMA));
						table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_Scop", document.Language), "55 °C", Common.Usymb[(int)Common.ForceUnits.W_W], Fmt_2d(CalculateSCOP(UnitData.EnergyData.NSMA)));
					}
					// The 55 °C and 35 °C blocks are shown independently, based on NSMA and NSBA
					// being non-zero.
					if (UnitData.EnergyData.NSBA != 0.0)
					{
						// The blank separator row is added only if the 55 °C block already wrote
						// rows.
						if (table.Rows.Count > 0)
						{
							table.NewRow(string.Empty, string.Empty, string.Empty, string.Empty);
						}
						table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_Pdesignh", document.Language), "35 °C", Common.Usymb[(int)Common.ForceUnits.kW], Fmt_2d(UnitData.EnergyData.PRATBA));
						table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_eta", document.Language), "35 °C", Common.Usymb[(int)Common.ForceUnits.Percentage], Fmt_2d(UnitData.EnergyData.NSBA));
						table.NewRow(Common.ResX(Generic.ResourceManagers.calc_details, "Energy_Scop", document.Language), "35 °C", Common.Usymb[(int)Common.ForceUnits.W_W], Fmt_2d(CalculateSCOP(UnitData.EnergyData.NSBA)));
					}
				}
			}
			else
			{
				// Power rows appear only for positive values; the speed-control and floating rows
				// are always added.
				if (UnitData.GeneralData.CoolingCircuit.OnOffMaximumPower > 0)
				{
					floatingDot.Convert(UnitData.GeneralData.CoolingCircuit.OnOffMaximumPower);
					table.NewRow(Common.ResX(Generic.ResourceManagers.calc_form, "CompressorsMaximumAbsorbedPower", document.Language) + " (" + Common.ResX(Generic.ResourceManagers.calc_details, "MotorDriver_1", document.Language) + ")", null, floatingDot.Symbol, floatingDot.ToString());
				}
				if (UnitData.GeneralData.CoolingCircuit.InverterMaximumPower > 0)
				{
					floatingDot.Convert(UnitData.GeneralData.CoolingCircuit.InverterMaximumPower);
					table.NewRow(Common.ResX(Generic.ResourceManagers.calc_form, "CompressorsMaximumAbsorbedPower", document.Language) + " (" + Common.ResX(Generic.ResourceManagers.calc_form, "calc_UnitCompressor_inverter", document.Language) + ")", null, floatingDot.Symbol, floatingDot.ToString());
				}
				// Compressor speed control is reported "yes" only for the Inverter, Hybrid and IES
				// drivers.
				table.NewRow(Common.ResX(Generic.ResourceManagers.magellano, "ValCEE_SpeedControl", document.Language) + " (" + Common.ResX(Generic.ResourceManagers.calc_form, "calc_UnitCompressor", document.Language) + ")", null, string.Empty, Common.ResX(Generic.ResourceManagers.calc_form, (UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.Inverter || UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.Hybrid || UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.IES) ? "OptionYes" : "OptionNo", document.Language));
				if (UnitData.GeneralData.Cooling.AirExchanger.PlatePower > 0)
				{
					floatingDot.Convert(UnitData.GeneralData.Cooling.AirExchanger.PlatePower, FloatingDot.Units.W);
					table.NewRow(Common.ResX(Generic.ResourceManagers.calc_form, "TotalAbsorbedPower", document.Language) + " (" + Common.ResX(Generic.ResourceManagers.calc_form, "calc_UnitFan", document.Language) + ")", null, floatingDot.Symbol, floatingDot.ToString());
				}
				// Always "yes", but an asterisk is added when the calculator lacks fan speed
				// control, which matches the ValCEE_FanOption paragraph added after the table.
				table.NewRow(Common.ResX(Generic.ResourceManagers.magellano, "ValCEE_SpeedControl", document.Language) + " (" + Common.ResX(Generic.ResourceManagers.calc_form, "calc_UnitFan", document.Language) + ")", null, string.Empty, Common.ResX(Generic.ResourceManagers.calc_form, "OptionYes", document.Language) + ((!uCalc.hasFanSpeedControl()) ? "*" : string.Empty));
				if (UnitData.Results.hasPumps())
				{
					// The maximum absorbed power of all cooling pumps is summed.
					floatingDot.Convert(UnitData.Results.Cooling.Pumps.Select((Aldenex.ChillerSelector.pumpData x) => x.MaximumAbsorbedPower).Sum(), FloatingDot.Units.PowerW);
					table.NewRow(Common.ResX(Generic.ResourceManagers.calc_form, "TotalAbsorbedPower", document.Language) + " (" + Common.ResX(Generic.ResourceManagers.calc_form, "PumpKit", document.Language) + ")", null, floatingDot.Symbol, floatingDot.ToString());
					// The plumbing field is read in Italian, whatever the document language, and
					// is searched for "inverter".
					table.NewRow(Common.ResX(Generic.ResourceManagers.magellano, "ValCEE_SpeedControl", document.Language) + " (" + Common.ResX(Generic.ResourceManagers.calc_form, "PumpKit", document.Language) + ")", null, string.Empty, config.GetField("plumbing", "it").ToLower().Contains("inverter") ? Common.ResX(Generic.ResourceManagers.calc_form, "OptionYes", document.Language) : Common.ResX(Generic.ResourceManagers.calc_form, "OptionNo", document.Language));
				}
				// A non-empty result is read as at least three capacities, for air at 0, -4 and -8
				// °C; a value of zero or less is shown as "-".
				array = uCalc.GetGenericDiagram("10");
				if (array.Length != 0)
				{
					floatingDot.Convert(array[0], FloatingDot.Units.kW);
					string capacity = ((array[0] > 0.0) ? floatingDot.ToString(1) : "-");
					string symbol = floatingDot.Symbol;
					floatingDot.Convert(0.0, FloatingDot.Units.Celsius);
					// "**" points to the conditions paragraph, and "***" is added only for fan
					// group J, which points to the fans-at-max-speed paragraph.
					table.NewRow(Common.ResX(Generic.ResourceManagers.calc_form, "tempCondens", document.Language) + " - " + Common.ResX(Generic.ResourceManagers.calc_form, "tempAir", document.Language), floatingDot.ToString(real: true) + "**", symbol, capacity + ((!config.IsValue("fan_group", "J")) ? string.Empty : "***"));
					floatingDot.Convert(array[1], FloatingDot.Units.kW);
					capacity = ((array[1] > 0.0) ? floatingDot.ToString(1) : "-");
					symbol = floatingDot.Symbol;
					floatingDot.Convert(-4.0, FloatingDot.Units.Celsius);
					table.NewRow(Common.ResX(Generic.ResourceManagers.calc_form, "tempCondens", document.Language) + " - " + Common.ResX(Generic.ResourceManagers.calc_form, "tempAir", document.Language), floatingDot.ToString(real: true) + "**", symbol, capacity + ((!config.IsValue("fan_group", "J")) ? string.Empty : "***"));
					floatingDot.Convert(array[2], FloatingDot.Units.kW);
					capacity = ((array[2] > 0.0) ? floatingDot.ToString(1) : "-");
					symbol = floatingDot.Symbol;
					floatingDot.Convert(-8.0, FloatingDot.Units.Celsius);
					table.NewRow(Common.ResX(Generic.ResourceManagers.calc_form, "tempCondens", document.Language) + " - " + Common.ResX(Generic.ResourceManagers.calc_form, "tempAir", document.Language), floatingDot.ToString(real: true) + "**", symbol, capacity + ((!config.IsValue("fan_group", "J")) ? string.Empty : "***"));
				}
				table.NewRow(Common.ResX(Generic.ResourceManagers.calc_form, "HPfloating", document.Language), null, string.Empty, Common.ResX(Generic.ResourceManagers.calc_form, "OptionYes", document.Language));
				table.NewRow(Common.ResX(Generic.ResourceManagers.calc_form, "LPfloating", document.Language), null, string.Empty, Common.ResX(Generic.ResourceManagers.calc_form, "OptionYes", document.Language));
			}
			document.Add(table);
			// Footnote for the asterisk added to the fan speed-control row.
			if (!uCalc.hasFanSpeedControl())
			{
				PageDocument.Document.Paragraph norm2 = new PageDocument.Document.Paragraph(Common.ResX(Generic.ResourceManagers.magellano, "ValCEE_FanOption", document.Language));
				document.Add(norm2);
			}
			// Added only when the capacity rows were written, so these footnotes always match
			// their markers.
			if (array.Length != 0)
			{
				floatingDot.Convert(35.0, FloatingDot.Units.Fahrenheit);
				string arg2 = floatingDot.ToString(real: true);
				floatingDot.Convert(5.0, FloatingDot.Units.NA);
				string arg3 = floatingDot.ToString(real: true);
				// The NA-formatted value fills the first placeholder of the localized text, and
				// the Fahrenheit-formatted value fills the second.
				PageDocument.Document.Paragraph norm3 = new PageDocument.Document.Paragraph(string.Format(Common.ResX(Generic.ResourceManagers.magellano, "ValCEE_AWconditions", document.Language), arg3, arg2));
				document.Add(norm3);
				if (config.IsValue("fan_group", "J"))
				{
					norm3 = new PageDocument.Document.Paragraph(Common.ResX(Generic.ResourceManagers.magellano, "ValCEE_fansAtMaxSpeed", document.Language));
					document.Add(norm3);
				}
			}
		}

		/// <summary>
		/// Disposes the designer component container before the base panel.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout; by Location, the controls stack from top to bottom as description
		/// label, family combo, model combo, then configurator panel.
		/// </summary>
		private void InitializeComponent()
		{
			calc_UnitCode = new BasicComboRow();
			panel_configurator = new Panel();
			DescLabel = new Label();
			calc_UnitModel = new BasicComboRow();
			control_container.SuspendLayout();
			data_container.SuspendLayout();
			SuspendLayout();
			panel_left.Size = new Size(333, 590);
			control_container.Controls.Add(panel_configurator);
			control_container.Controls.Add(calc_UnitCode);
			control_container.Controls.Add(calc_UnitModel);
			control_container.Controls.Add(DescLabel);
			control_container.MaximumSize = new Size(512, 0);
			control_container.MinimumSize = new Size(512, 0);
			control_container.Size = new Size(512, 229);
			data_container.Size = new Size(528, 591);
			data_container.Controls.SetChildIndex(control_container, 0);
			calc_UnitCode.BackColor = Color.White;
			calc_UnitCode.Caption = "caption";
			calc_UnitCode.Dock = DockStyle.Top;
			calc_UnitCode.Items = new string[0];
			calc_UnitCode.Location = new Point(0, 136);
			calc_UnitCode.Name = "calc_UnitCode";
			calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			calc_UnitCode.SelectedIndex = -1;
			calc_UnitCode.Size = new Size(512, 61);
			calc_UnitCode.TabIndex = 2;
			calc_UnitCode.TextNote = "";
			panel_configurator.AutoSize = true;
			panel_configurator.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			panel_configurator.BackColor = Color.White;
			panel_configurator.Dock = DockStyle.Top;
			panel_configurator.Location = new Point(0, 197);
			panel_configurator.MinimumSize = new Size(0, 16);
			panel_configurator.Name = "panel_configurator";
			panel_configurator.Size = new Size(512, 16);
			panel_configurator.TabIndex = 3;
			DescLabel.Dock = DockStyle.Top;
			DescLabel.Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
			DescLabel.Location = new Point(0, 25);
			DescLabel.Name = "DescLabel";
			DescLabel.Size = new Size(512, 50);
			DescLabel.TabIndex = 0;
			DescLabel.Text = "label1";
			calc_UnitModel.BackColor = Color.White;
			calc_UnitModel.Caption = "caption";
			calc_UnitModel.Dock = DockStyle.Top;
			calc_UnitModel.Items = new string[0];
			calc_UnitModel.Location = new Point(0, 75);
			calc_UnitModel.Name = "calc_UnitModel";
			calc_UnitModel.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			calc_UnitModel.SelectedIndex = -1;
			calc_UnitModel.Size = new Size(512, 61);
			calc_UnitModel.TabIndex = 1;
			calc_UnitModel.TextNote = "";
			AutoScaleMode = AutoScaleMode.None;
			Name = "ValCEE_air";
			Size = new Size(890, 590);
			control_container.ResumeLayout(false);
			control_container.PerformLayout();
			data_container.ResumeLayout(false);
			data_container.PerformLayout();
			ResumeLayout(false);
		}
	}
}
