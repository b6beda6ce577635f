/*
 * Builds a panel that checks a water-to-water unit against a minimum COP and, if the user asks,
 * simulates the incentive for a chosen province and municipality. Choosing a unit family fills the
 * unit-code list, and choosing a code replaces the ConfigBuilder and creates a matching
 * calculation engine by reflection. The Calculate button fills a sWWchiller with fixed rating
 * temperatures and runs the engine, retrying once with a wider source-side step. It then builds a
 * Document and shows it rendered in a new BackPanel. That panel's save, mail and print buttons
 * reuse the same click handler, which reads the UnitData and result_document fields left by the
 * last calculation.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using PageDocument;

using zentaVio;
using valnoLio;
using System.Reflection;

using static zentaVio.Generic;
using LocSel = valnoLio.Selection;

namespace Magellano.Tools
{
	/// <summary>
	/// Entry panel for the check; inherits the bottom-button bar and the
	/// control_container/data_container layout from BackPanel.
	/// </summary>
	public class ContoTermico20_water : BackPanel
	{
		/// <summary>
		/// Configurator for the selected unit code; disposed and recreated by UpdateCode, and read
		/// by isPolyvalent, the calculation and the report, so a code must have been chosen before
		/// Calculate.
		/// </summary>
		private ConfigBuilder config = null;
		/// <summary>
		/// Input and result set of the most recent calculation; the save, mail and print branches
		/// take the commercial code from it.
		/// </summary>
		private Aldenex.ChillerSelector.Calculator.sWWchiller UnitData;
		/// <summary>
		/// Calculation engine for the selected code, created by reflection in UpdateCode and bound
		/// to config.engine.
		/// </summary>
		private Selection.water_to_water._Base uCalc;
		/// <summary>
		/// Document built by the last buildResults call, kept so the results panel can save, mail
		/// or print it later.
		/// </summary>
		private Document result_document;
		/// <summary>
		/// Results panel opened by the last successful calculation; buildResults does nothing while
		/// this is null.
		/// </summary>
		private BackPanel show_results = null;

		private System.ComponentModel.IContainer components = null;
		private BasicComboRow calc_UnitCode;
		private Panel panel_configurator;
		private Label DescLabel;
		private BasicComboRow calc_UnitModel;
		private Panel panel_simulator;
		private BasicToggleRow toggle_simulator;
		private ComboBox combo_comuni;
		private Label caption_comuni;
		private ComboBox combo_province;
		private Label caption_province;

		public ContoTermico20_water()
		{
			InitializeComponent();

			// Only the Calculate button is shown on the entry panel; the results panel sets its
			// own buttons.
			ShowButtons = BottomButtons.Calculate;

			// The same handler serves this panel and every results panel, telling them apart by
			// BackPanel.ButtonsArgs.FiredButton.
			ClickedButton += BottomButtons_Click;
		}

		protected override void OnLoad(EventArgs e)
		{
			Common.ApplyResourceToControl(ResourceManagers.LocSys, control_container);
			DescLabel.Text = Common.ResX(ResourceManagers.LocMag, "ContoTermico20_desc");

			toggle_simulator.Caption = Common.ResX(ResourceManagers.LocMag, "ContoTermico_simulator");
			caption_province.Text = Common.ResX(ResourceManagers.LocMag, "ContoTermico_province");
			caption_comuni.Text = Common.ResX(ResourceManagers.LocMag, "ContoTermico_comuni");

			calc_UnitCode.Text = LocMain.UnitCode;

			BottomButtonTextChange(BottomButtons.Calculate, LocMain.SelLabel_Check);

			// Handlers are attached before calc_UnitModel.Setup below, so any selection change
			// that Setup raises reaches UpdateModel, which fills calc_UnitCode and thereby
			// UpdateCode.
			calc_UnitModel.ItemChanged += UpdateModel;
			calc_UnitCode.ItemChanged += UpdateCode;

			// Attached before the DataSource is bound, so the selection made by binding also loads
			// the municipalities for the first province.
			combo_province.SelectedIndexChanged += Combo_province_SelectedIndexChanged;

			// disable scroll on mouse wheel for controls
			combo_province.DropDown += combo_DropDown;
			combo_province.DropDownClosed += combo_DropDownClosed;
			combo_comuni.DropDown += combo_DropDown;
			combo_comuni.DropDownClosed += combo_DropDownClosed;

			// populate
			calc_UnitModel.Setup(new string[] { LocSel.calc_UnitModel_WaterReversible, LocSel.calc_UnitModel_GasReversible },
			  new object[] { "water_chiller", "water_heatpump" },
			  0);

			// Called with no arguments it returns the province table; its rows feed
			// Combo_province_SelectedIndexChanged and BuildDocument.
			combo_province.DataSource = Generic.GetContoTermicoData();
			combo_province.DisplayMember = "nome";

			base.OnLoad(e);
		}
		
		#region GESTIONE CONTROLLI

		/// <summary>
		/// Index 1 is the second entry passed to calc_UnitModel.Setup, the "water_heatpump" family;
		/// it decides which exchanger is the source side in SetOperatingData.
		/// </summary>
		private bool isGasReversible
		{
			get
			{
				return (calc_UnitModel.SelectedIndex == 1);
			}
		}

		/// <summary>
		/// Reads config, so it throws if no unit code has been selected yet.
		/// </summary>
		private bool isPolyvalent
		{
			get
			{
				return (Generic.GetSubType(config.UnitCode) == "water_multifunction");
			}
		}

		/// <summary>
		/// Refills calc_UnitCode with the selectable codes of the chosen family, listed by FullName
		/// and sorted by ShortName, and selects the first one.
		/// </summary>
		private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
		{
			var curr_unit = calc_UnitModel.SelectedValue.ToString();

			var name = new List<string>();
			var code = new List<string>();

			var list = Generic.GetCatalogData("UNITLIST_NO-OOP", curr_unit);

			// The chiller family uses a single catalogue list; the other family merges two.
			if (calc_UnitModel.SelectedValue.ToString() == "water_chiller")
			{
				var dt = Generic.GetCatalogData("UNITLIST_NO-OOP", "water_chiller");
				if (dt != null)
				{
					dt.DefaultView.Sort = "ShortName";

					foreach (DataRowView dr in dt.DefaultView)
					{
						if (Generic.IsSelectable(dr["Code"].ToString()))
						{
							name.Add(dr["FullName"].ToString());
							code.Add(dr["Code"].ToString());
						}
					}

					calc_UnitCode.Setup(name.ToArray(), code.ToArray(), 0);
				}
			}
			else
			{
				// Multifunction units are offered together with ordinary heat pumps, so their rows
				// are copied into the heat-pump table before listing.
				var ordinario = Generic.GetCatalogData("UNITLIST_NO-OOP", "water_heatpump");
				var polyvalent = Generic.GetCatalogData("UNITLIST_NO-OOP", "water_multifunction");
				if (ordinario != null)
				{
					if (polyvalent != null)
					{
						// Rows are added by ItemArray, which assumes both catalogue tables share
						// the same column order.
						foreach (DataRow dr in polyvalent.Rows)
						{
							ordinario.Rows.Add(dr.ItemArray);
						}

						// Re-sorted after the merge so the multifunction codes are mixed into the
						// list by ShortName instead of trailing it.
						ordinario.DefaultView.Sort = "ShortName";
					}

					foreach (DataRowView dr in ordinario.DefaultView)
					{
						if (Generic.IsSelectable(dr["Code"].ToString()))
						{
							name.Add(dr["FullName"].ToString());
							code.Add(dr["Code"].ToString());
						}
					}

					calc_UnitCode.Setup(name.ToArray(), code.ToArray(), 0);
				}
			}
		}

		/// <summary>
		/// Replaces the configurator and engine for the new code; the engine is initialised from
		/// the new configurator, so the two stay paired.
		/// </summary>
		private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
		{
			var sel_code = calc_UnitCode.SelectedValue.ToString();

			// The previous configurator is disposed before being replaced, because only one is
			// kept in panel_configurator.
			if (config != null)
			{
				config.Dispose();
			}

			// controllo configuratore
			config = new ConfigBuilder(sel_code);
			// Docked to the top of panel_configurator, which auto-sizes to the configurator's
			// height.
			config.Dock = DockStyle.Top;
			panel_configurator.Controls.Clear();
			panel_configurator.Controls.Add(config);

			// caricamento motore di calcolo
			var catalog = typeof(Generic).Assembly;
			// The engine class is looked up by name in the assembly that defines Generic, with
			// ".UE" removed; for example the code "ABC.UE" yields "Selection.water_to_water.ABC".
			uCalc = (Selection.water_to_water._Base)catalog.CreateInstance(string.Concat("Selection.water_to_water.", sel_code.Replace(".UE", "")));
			uCalc.Init(config.engine);
		}

		/// <summary>
		/// Reloads the municipality list for the selected province from the first two columns of
		/// the province row.
		/// </summary>
		private void Combo_province_SelectedIndexChanged(object sender, EventArgs e)
		{
			var row = (combo_province.SelectedValue as DataRowView);
			// The region id is read here, but the query below passes -1 for the region and filters
			// only by province.
			var id_regione = Convert.ToInt32(row.Row.ItemArray[0]);
			var id_provincia = Convert.ToInt32(row.Row.ItemArray[1]);

			// carico i comuni
			combo_comuni.DataSource = Generic.GetContoTermicoData(Generic.ContoTermico.Comuni, id_regione: -1, id_provincia: id_provincia);
			combo_comuni.DisplayMember = "nome";
        }

        #endregion
        #region BUTTONS

        /// <summary>
        /// Save and mail come from a results panel, Print returns a PDF stream to the caller, and
        /// Calculate runs the selection and opens a results panel.
        /// </summary>
        private void BottomButtons_Click(object sender, BackPanel.ButtonsArgs e)
		{
			var SourceControl = (Control)sender;
			// A disabled source means a calculation is still running on it, so repeated clicks are
			// ignored.
			if (!SourceControl.Enabled) return;

			// Inside a form whose type name starts with "Miniselector", save and mail are left
			// unhandled here, with e.handled still false.
			if (e.FiredButton == BackPanel.BottomButtons.SaveToDisk && !FindForm().GetType().Name.StartsWith("Miniselector"))
			{
				e.handled = true;

				var save_file = new SaveFileDialog();
				// Slashes in the commercial code would be read as path separators, so they become
				// dashes; "AB/12" gives the default name "AB-12_CT20".
				save_file.FileName = UnitData.CommercialCode.Replace("/", "-") + "_CT20";
				save_file.DefaultExt = "pdf";
				save_file.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf";

				if (save_file.ShowDialog(this) == DialogResult.OK)
				{
					Cursor = Cursors.WaitCursor;

					// FilterIndex is 1-based and follows the order of the Filter string: 1 is PDF,
					// 2 is RTF.
					switch (save_file.FilterIndex)
					{
						#region Adobe PDF

						case 1:
							Common.SavePDF(save_file.FileName, UnitData.CommercialCode, result_document);
							break;

						#endregion
						#region Rich Text Format

						case 2:
							Common.SaveRTF(save_file.FileName, UnitData.CommercialCode, result_document);
							break;
						    
						#endregion
						#region Excel

						case 3:
							Common.SaveXLS(save_file.FileName, UnitData.CommercialCode, result_document);
							break;

							#endregion
					}

					Cursor = Cursors.Default;
				}
			}
			else if (e.FiredButton == BackPanel.BottomButtons.SendViaMail && !FindForm().GetType().Name.StartsWith("Miniselector"))
			{
				// Marked handled so BackPanel does not process the mail button again.
				e.handled = true;

				Common.SendViaMail(UnitData.CommercialCode, result_document);
			}
			else if (e.FiredButton == BackPanel.BottomButtons.Print)
			{
				// Print writes the PDF into memory and hands the stream back through e.Data;
				// e.handled is not set, so the caller performs the printing.
				var file = new MemoryStream();

				// The stream is returned only when SavePDF reports success; otherwise e.Data is
				// left untouched.
				if (Common.SavePDF(file, false, UnitData.CommercialCode, result_document))
				{
					e.Data = file;
				}
			}
			else if (e.FiredButton == BackPanel.BottomButtons.Calculate)
			{
				// Disabled for the whole run; every exit path below sets it back to enabled.
				SourceControl.Enabled = false;
				e.handled = true;

				Cursor = Cursors.WaitCursor;

				// Calcolo
				UnitData = new Aldenex.ChillerSelector.Calculator.sWWchiller();
				// A fresh sWWchiller is built for each run, so nothing carries over from the
				// previous calculation.
				UnitData.UnitCode = config.UnitCode;
				UnitData.CommercialCode = config.CommercialCode;
				SetOperatingData(UnitData);
				// Multifunction units are also calculated in cooling and recovery; Heating may
				// later be replaced by JollyData.
				if (isPolyvalent)
				{
					UnitData.Results.Cooling.ToDo = true;
					UnitData.Results.Recovery.ToDo = true;
				}

				// The second argument is passed as true both here and in the retry below.
				var res = uCalc.GetUnitData(ref UnitData, true);

				// Eccezione per portate fuori dai limiti degli scambiatori
				if (!res && MySession.Current.User.IsFunzionario())
				{
					// Controllo
					var result = UnitData.Messages.Where(o =>
					{
						// Only exchanger flow and water-limit messages qualify; any other message
						// keeps the failure.
						return o.message == eCalcMessages.heatingExchangerMinFlow ||
							   o.message == eCalcMessages.heatingExchangerMaxFlow ||
							   o.message == eCalcMessages.heatingExchangerMinWater ||
							   o.message == eCalcMessages.heatingExchangerMaxWater ||
							   o.message == eCalcMessages.coolingExchangerMinWater ||
							   o.message == eCalcMessages.coolingExchangerMaxWater;
					}).ToArray();

					// The failure is accepted only when every message is one of these six; with no
					// messages at all both counts are zero and it is accepted too.
					if (result.Length == UnitData.Messages.Count)
					{
						res = true;

						Cursor = Cursors.Default;
						MessageBox.Show(FindForm(), LocSel.noSelection_silent, LocSel.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

						SourceControl.Enabled = true;
					}
				}

				// Retry once with a wider source-side step: source water entering at 10 and
				// leaving at 5 instead of 7 gives a step of 5 instead of 3.
				if (!res)
				{
					// Follows the same side choice as SetOperatingData, where the gas-reversible
					// family uses the outer exchanger as the source.
					if (isGasReversible)
					{
						UnitData.Results.Heating.OuterExchanger.ThermalStep = 5;
						UnitData.Results.Heating.OuterExchanger.OutletTemperature = 5;
					}
					else
					{
						UnitData.Results.Heating.InnerExchanger.ThermalStep = 5;
						UnitData.Results.Heating.InnerExchanger.OutletTemperature = 5;
					}

					if (!uCalc.GetUnitData(ref UnitData, true))
					{
						Cursor = Cursors.Default;
						MessageBox.Show(FindForm(), LocSel.noSelection + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, Common.GetErrorText(UnitData.Messages).ToArray()), LocSel.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
						SourceControl.Enabled = true;
						return;
					}
				}

				// Units whose heating capacity exceeds 2000000 are refused with the
				// ContoTermico20_NO message and no results panel is opened.
				if (UnitData.Results.Heating.Capacity > 2000000)
				{
					Cursor = Cursors.Default;
					MessageBox.Show(FindForm(), string.Format(Common.ResX(ResourceManagers.LocMag, "ContoTermico20_NO"), UnitData.CommercialCode), LocSel.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					SourceControl.Enabled = true;
					return;
				}

				// For multifunction units with plant_type "2" the JollyData result replaces
				// Heating, so the report and the COP check use it.
				if (isPolyvalent && config.IsValue("plant_type", "2"))
				{
					UnitData.Results.Heating = UnitData.Results.JollyData;
				}

				// Opens a new results panel on each run; its buttons call BottomButtons_Click, and
				// Tag points back to this panel.
				show_results = new BackPanel();
				show_results.Title = UnitData.CommercialCode;
				show_results.ShowButtons
					= BackPanel.BottomButtons.SaveToDisk
					| BackPanel.BottomButtons.SendViaMail
					| BackPanel.BottomButtons.Reset;

				show_results.ClickedButton += BottomButtons_Click;
				show_results.Tag = this;
				buildResults();
				Cursor = Cursors.Default;

				show_results.Show(Parent);

				SourceControl.Enabled = true;
			}
		}

		/// <summary>
		/// Rebuilds result_document from UnitData and replaces the results panel's content with its
		/// rendered controls.
		/// </summary>
		private void buildResults()
		{
			// Nothing is rendered until a calculation has created the results panel.
			if (show_results == null) return;

			result_document = new Document();
			// The document is filled before rendering; the renderer works on the finished
			// document.
			BuildDocument(result_document);

			var renderer = new PageDocument.Renderers.WinFormRenderer2() { };
			var d = renderer.Render(result_document);

			d.Dock = DockStyle.Fill;

			show_results.Clear();
			show_results.Add(d);

			// Called after the rendered control is added and docked, so sizes are computed within
			// the results panel.
			renderer.ResizeControls();
		}
		#endregion
		#region COMPUTO E DOCUMENTO

		/// <summary>
		/// Writes fixed rating conditions into every section; cooling and recovery are calculated
		/// only for multifunction units, while heating is always calculated.
		/// </summary>
		private void SetOperatingData(Aldenex.ChillerSelector.Calculator.sWWchiller unitDS)
		{
			unitDS.Description = string.Empty;
			unitDS.CalculationRule = MySession.Current.whichEN14511;
			unitDS.Results.SoundPressureDistance = 0;
			// Touches uCalc, so UpdateCode must have created the engine before the first
			// calculation.
			uCalc.hasOptionalXP10 = false;

			// Cooling
			unitDS.Results.Cooling = new Aldenex.ChillerSelector.Calculator.WaterToWaterResults.Data();
			// Cooling conditions: condenser side 30→35 and evaporator side 12→7, each a step of 5.
			unitDS.Results.Cooling.ToDo = isPolyvalent;
			unitDS.Results.Cooling.OuterExchanger.InletTemperature = 30;
			unitDS.Results.Cooling.OuterExchanger.OutletTemperature = 35;
			unitDS.Results.Cooling.OuterExchanger.ThermalStep = 5;
			unitDS.Results.Cooling.OuterExchanger.Flow_no_glycol = 0;
			unitDS.Results.Cooling.OuterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
			unitDS.Results.Cooling.OuterExchanger.Glycol = 0;
			unitDS.Results.Cooling.OuterExchanger.Fouling = 0;
			unitDS.Results.Cooling.OuterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.Flow;
			unitDS.Results.Cooling.InnerExchanger.InletTemperature = 12;
			unitDS.Results.Cooling.InnerExchanger.OutletTemperature = 7;
			unitDS.Results.Cooling.InnerExchanger.ThermalStep = 5;
			unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol = 0;
			unitDS.Results.Cooling.InnerExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
			unitDS.Results.Cooling.InnerExchanger.Glycol = 0;
			unitDS.Results.Cooling.InnerExchanger.Fouling = 0;
			unitDS.Results.Cooling.InnerExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.Flow;
			unitDS.Results.Cooling.PartLoadData.Clear();

			// Heating
			unitDS.Results.Heating = new Aldenex.ChillerSelector.Calculator.WaterToWaterResults.Data();
			unitDS.Results.Heating.ToDo = true;

			// The two families swap exchanger roles: here the outer exchanger is the source (10→7,
			// step 3) and the inner one delivers 30→35.
			if (isGasReversible)
			{
				unitDS.Results.Heating.OuterExchanger.InletTemperature = 10;
				unitDS.Results.Heating.OuterExchanger.OutletTemperature = 7;
				unitDS.Results.Heating.OuterExchanger.ThermalStep = 3;
				unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = 0;
				unitDS.Results.Heating.OuterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
				unitDS.Results.Heating.OuterExchanger.Glycol = 0;
				unitDS.Results.Heating.OuterExchanger.Fouling = 0;
				unitDS.Results.Heating.OuterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.Flow;
				unitDS.Results.Heating.InnerExchanger.InletTemperature = 30;
				unitDS.Results.Heating.InnerExchanger.OutletTemperature = 35;
				unitDS.Results.Heating.InnerExchanger.ThermalStep = 5;
				unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = 0;
				unitDS.Results.Heating.InnerExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
				unitDS.Results.Heating.InnerExchanger.Glycol = 0;
				unitDS.Results.Heating.InnerExchanger.Fouling = 0;
				unitDS.Results.Heating.InnerExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.Flow;
				unitDS.Results.Heating.PartLoadData.Clear();
			}
			else
			{
				// Other families use the outer exchanger for delivery at 30→35 and the inner one
				// as the source at 10→7.
				unitDS.Results.Heating.OuterExchanger.InletTemperature = 30;
				unitDS.Results.Heating.OuterExchanger.OutletTemperature = 35;
				unitDS.Results.Heating.OuterExchanger.ThermalStep = 5;
				unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = 0;
				unitDS.Results.Heating.OuterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
				unitDS.Results.Heating.OuterExchanger.Glycol = 0;
				unitDS.Results.Heating.OuterExchanger.Fouling = 0;
				unitDS.Results.Heating.OuterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.Flow;
				unitDS.Results.Heating.InnerExchanger.InletTemperature = 10;
				unitDS.Results.Heating.InnerExchanger.OutletTemperature = 7;
				unitDS.Results.Heating.InnerExchanger.ThermalStep = 3;
				unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = 0;
				unitDS.Results.Heating.InnerExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
				unitDS.Results.Heating.InnerExchanger.Glycol = 0;
				unitDS.Results.Heating.InnerExchanger.Fouling = 0;
				unitDS.Results.Heating.InnerExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.Flow;
				unitDS.Results.Heating.PartLoadData.Clear();
			}

			// Recovery
			unitDS.Results.Recovery = new Aldenex.ChillerSelector.Calculator.WaterToWaterResults.Data();
			// Recovery repeats the gas-reversible heating layout: outer 10→7 and inner 30→35.
			unitDS.Results.Recovery.ToDo = isPolyvalent;
			unitDS.Results.Recovery.OuterExchanger.InletTemperature = 10;
			unitDS.Results.Recovery.OuterExchanger.OutletTemperature = 7;
			unitDS.Results.Recovery.OuterExchanger.ThermalStep = 3;
			unitDS.Results.Recovery.OuterExchanger.Flow_no_glycol = 0;
			unitDS.Results.Recovery.OuterExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
			unitDS.Results.Recovery.OuterExchanger.Glycol = 0;
			unitDS.Results.Recovery.OuterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.Flow;
			unitDS.Results.Recovery.InnerExchanger.InletTemperature = 30;
			unitDS.Results.Recovery.InnerExchanger.OutletTemperature = 35;
			unitDS.Results.Recovery.InnerExchanger.ThermalStep = 5;
			unitDS.Results.Recovery.InnerExchanger.Flow_no_glycol = 0;
			unitDS.Results.Recovery.InnerExchanger.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
			unitDS.Results.Recovery.InnerExchanger.Glycol = 0;
			unitDS.Results.Recovery.InnerExchanger.Fouling = 0;
			unitDS.Results.Recovery.InnerExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.Flow;
		}

		/// <summary>
		/// Fills the document with the declaration, the configuration table, the heating results
		/// and, when the simulator is on and succeeds, the incentive table after a page break.
		/// </summary>
		private void BuildDocument(Document document)
		{
			#region init
			Document.Table table;
			Document.TableRow row;
			Document.Paragraph title;

			int paragraph_space = 20;
			float default_ft_size = .9f;

			// A single FloatingDot is reused for every value: each Convert call overwrites it, so
			// each value must be printed before the next conversion.
			var val = new FloatingDot();
			val.SetConversions(MySession.Current.AppSystem);
			val.SetLocalization(null);
			val.ParseCertifications(UnitData.Certifications);

			val.Convert(UnitData.Results.Heating.COP(), FloatingDot.Units.COP);
			// The rounded COP is compared, not the raw one, so a COP just under the minimum that
			// rounds up to it is declared compliant.
			var conforme = (val.RoundedValue >= GetMinimumCOP());
			#endregion
			#region testo

			document.Language = null;
			document.Title = UnitData.CommercialCode;
			document.PrintHeaderAndFooter = true;
			document.PrintPageNumbers = false;

			document.Add(new Document.Section(Common.ResX(ResourceManagers.LocMag, "ManufacturerDeclaration")));

			#region Dichiarazione
			title = new Document.Paragraph();
			title.Margin = new Padding(0, 0, 0, paragraph_space);

			// Chooses between the ContoTermico20_OK and ContoTermico20_NO wording, both formatted
			// with the commercial code.
			if (conforme)
			{
				title.Value.Add(string.Format(Common.ResX(ResourceManagers.LocMag, "ContoTermico20_OK"), UnitData.CommercialCode));
			}
			else
			{
				title.Value.Add(string.Format(Common.ResX(ResourceManagers.LocMag, "ContoTermico20_NO"), UnitData.CommercialCode));
			}
			
			document.Add(title);
			#endregion
			#region Configurazione
			table = new Document.Table();
			table.Margin = new Padding(0, 0, 0, paragraph_space * 2);
			table.AlternateRows = true;
			table.Columns.Add(new Document.TableTextColumn("caption", 30, StringAlignment.Near));
			table.Columns.Add(new Document.TableTextColumn("label", 70, StringAlignment.Near));

			// First row is the unit's short name, followed by one row for each configurator field.
			table.NewRow(LocMain.UnitCode, Generic.GetUnitShortName(config.UnitCode));

			var result = config.GetFields();
			foreach (var item in result)
			{
				row = table.NewRow(item.Item1, "<!>" + item.Item2);
			}

			document.Add(table);
			#endregion
			#region Risultato di selezione pompa di calore
			document.Add(new Document.NewLine());

			// The heating table and conditions appear only if heating was requested and its result
			// Status is true.
			if (UnitData.Results.Heating.ToDo && UnitData.Results.Heating.Status)
			{
				table = new Document.Table(LocSel.Heating);
				table.Margin = new Padding(0, 0, 0, paragraph_space);
				table.AlternateRows = true;
				table.Columns.Add(new Document.TableTextColumn("caption", 65, StringAlignment.Near));
				table.Columns.Add(new Document.TableTextColumn("label", 20, StringAlignment.Near));
				table.Columns.Add(new Document.TableTextColumn("value", 15, StringAlignment.Far));

				val.Convert(UnitData.Results.Heating.Capacity, FloatingDot.Units.kW);
				table.NewRow("Potenza termica utile, Pn", val.Symbol, val.ToString());
				val.Convert(UnitData.Results.Heating.COP(), FloatingDot.Units.COP);
				table.NewRow(LocSel.COP, val.Symbol, val.ToString());
				val.Convert(GetMinimumCOP(), FloatingDot.Units.COP);
				table.NewRow("COP minimo", val.Symbol, val.ToString());
				table.NewRow("Tecnologia Inverter", string.Empty, IsInverter() ? "Sì" : "No");

				document.Add(table);

				var paragraph = new Document.Paragraph();
				paragraph.FontSize = default_ft_size;
				paragraph.Format = Document.TextFormat.Bold;
				paragraph.Margin = new Padding(0, 0, 0, paragraph_space);

				paragraph.Value.Add(string.Format(Common.ResX(ResourceManagers.LocSys, "DataDeclaredAs", null), Common.GetEN14511label(UnitData.CalculationRule, null)));
				paragraph.Value.Add(new Document.NewLine());

				// The side labels mirror the exchanger roles set in SetOperatingData, so the
				// printed temperatures match the conditions used.
				if (isGasReversible)
				{
					paragraph.Value.Add(LocSel.WaterCircuit_sourceSide + ": ");
					val.Convert(UnitData.Results.Heating.OuterExchanger.InletTemperature, FloatingDot.Units.Temperature);
					paragraph.Value.Add(string.Format("{0} {1} {2}; ", LocSel.tempWaterIn, val.ToString(), val.Symbol));
					val.Convert(UnitData.Results.Heating.OuterExchanger.OutletTemperature, FloatingDot.Units.Temperature);
					paragraph.Value.Add(string.Format("{0} {1} {2}.", LocSel.tempWaterOut, val.ToString(), val.Symbol));

					paragraph.Value.Add(new Document.NewLine());
					paragraph.Value.Add(LocSel.WaterCircuit_systemSide + ": ");
					val.Convert(UnitData.Results.Heating.InnerExchanger.InletTemperature, FloatingDot.Units.Temperature);
					paragraph.Value.Add(string.Format("{0} {1} {2}; ", LocSel.tempWaterIn, val.ToString(), val.Symbol));
					val.Convert(UnitData.Results.Heating.InnerExchanger.OutletTemperature, FloatingDot.Units.Temperature);
					paragraph.Value.Add(string.Format("{0} {1} {2}.", LocSel.tempWaterOut, val.ToString(), val.Symbol));
				}
				else
				{
					paragraph.Value.Add(LocSel.WaterCircuit_sourceSide + ": ");
					val.Convert(UnitData.Results.Heating.InnerExchanger.InletTemperature, FloatingDot.Units.Temperature);
					paragraph.Value.Add(string.Format("{0} {1} {2}; ", LocSel.tempWaterIn, val.ToString(), val.Symbol));
					val.Convert(UnitData.Results.Heating.InnerExchanger.OutletTemperature, FloatingDot.Units.Temperature);
					paragraph.Value.Add(string.Format("{0} {1} {2}.", LocSel.tempWaterOut, val.ToString(), val.Symbol));

					paragraph.Value.Add(new Document.NewLine());
					paragraph.Value.Add(LocSel.WaterCircuit_systemSide + ": ");
					val.Convert(UnitData.Results.Heating.OuterExchanger.InletTemperature, FloatingDot.Units.Temperature);
					paragraph.Value.Add(string.Format("{0} {1} {2}; ", LocSel.tempWaterIn, val.ToString(), val.Symbol));
					val.Convert(UnitData.Results.Heating.OuterExchanger.OutletTemperature, FloatingDot.Units.Temperature);
					paragraph.Value.Add(string.Format("{0} {1} {2}.", LocSel.tempWaterOut, val.ToString(), val.Symbol));
				}

				document.Add(paragraph);
			}
			#endregion
			#region Calcolo simulatore
			// The simulator section reads both combos and assumes a province and a municipality
			// are selected.
			if (toggle_simulator.Checked)
			{
				// Rows are read by column name here, unlike the positional columns used in
				// Combo_province_SelectedIndexChanged.
				var id_province = Convert.ToInt32((combo_province.SelectedValue as DataRowView).Row["id_prov"]);
				var id_comune = Convert.ToInt32((combo_comuni.SelectedValue as DataRowView).Row["id_com"]);

				var res = Generic.GetContoTermicoData(Generic.ContoTermico.Provincie, id_provincia: id_province, id_comune: id_comune);
				// The simulation runs only when the lookup returns exactly one row, the one that
				// supplies the climate zone.
				if (res != null && res.Rows.Count == 1)
				{
					// Capacity is divided by 1000 to give Pn in kW, as the simulation expects.
					var data = new Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20()
					{
						Pn = UnitData.Results.Heating.Capacity / 1000.00,       // Potenza utile in kW
						COP = UnitData.Results.Heating.COP(),                   // COP
						UnitType = Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20.HeatPumpTypes.WaterWater, // Pompa di calore acqua - acqua
						IdProvincia = id_province,                              // Id provincia                       
						IdComune = id_comune,                                   // Id comune
						ZonaClimatica = res.Rows[0]["zona_cli"].ToString(),     // Zona climatica (Estrapolato da GetContoTermicoData)
					};

					// Returns whether the simulation succeeded; the table then reads Quf, Qu, Ei,
					// Ci, IaTot, Years and Itot from data.
					var simulated = Aldenex.ChillerSelector.Calculator.SimulateContoTermico20(data);
					if (simulated)
					{
						document.Add(new Document.PageBreak());

						table = new Document.Table(Common.ResX(ResourceManagers.LocMag, "ContoTermico20_simulator"));
						table.Margin = new Padding(0, 0, 0, paragraph_space);
						table.AlternateRows = true;
						table.Columns.Add(new Document.TableTextColumn("caption", 65, StringAlignment.Near));
						table.Columns.Add(new Document.TableTextColumn("label", 20, StringAlignment.Near));
						table.Columns.Add(new Document.TableTextColumn("value", 15, StringAlignment.Far));

						table.NewRow("Sigla commerciale", string.Empty, UnitData.CommercialCode);
						val.Convert(UnitData.Results.Heating.Capacity, FloatingDot.Units.kW);
						table.NewRow("Potenza termica utile, Pn", val.Symbol, val.ToString());
						val.Convert(UnitData.Results.Heating.COP(), FloatingDot.Units.COP);
						table.NewRow(LocSel.COP, val.Symbol, val.ToString());
						table.NewRow("Tecnologia Inverter", string.Empty, IsInverter() ? "Sì" : "No");

						string pdc_type = string.Empty;
						// UnitType is always set to WaterWater above, so this chain yields
						// "acqua/acqua" here.
						if (data.UnitType == Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20.HeatPumpTypes.AirAir
							|| data.UnitType == Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20.HeatPumpTypes.AirAir_VRF)
						{
							pdc_type = "aria/aria";
						}
						else if (data.UnitType == Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20.HeatPumpTypes.AirWater)
						{
							pdc_type = "aria/acqua";
						}
						else if (data.UnitType == Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20.HeatPumpTypes.WaterWater)
						{
							pdc_type = "acqua/acqua";
						}

						table.NewRow("Tipo di pompa di calore", string.Empty, pdc_type);
						table.NewRow("Comune", string.Empty, (combo_comuni.SelectedValue as DataRowView).Row["nome"].ToString());
						table.NewRow("Zona climatica", string.Empty, data.ZonaClimatica);
						table.NewRow("Coefficiente di utilizzo per la pompa di calore, Quf", string.Empty, data.Quf.ToString());
						table.NewRow("Calore totale prodotto dall'impianto, Qu", "kWh", data.Qu.ToString("F0"));
						table.NewRow("Energia termica incentivata, Ei ", "kWh", data.Ei.ToString("F0"));
						table.NewRow("Coefficiente di valorizzazione, Ci", "€/kWh", data.Ci.ToString("F3"));
						table.NewRow("Incentivo annuo, Ia tot", "€", data.IaTot.ToString("F0"));
						table.NewRow("Anni erogazione", "n.", data.Years.ToString());
						table.NewRow("Incentivo totale, I tot", "€", data.Itot.ToString("F0"));

						document.Add(table);

						var paragraph = new Document.Paragraph();
						paragraph.FontSize = default_ft_size;
						paragraph.Margin = new Padding(0, 0, 0, paragraph_space);
						paragraph.Value.Add(Common.ResX(ResourceManagers.LocMag, "ContoTermico_simulator_note1", null));
						document.Add(paragraph);

						paragraph = new Document.Paragraph();
						paragraph.FontSize = default_ft_size;
						paragraph.Format = Document.TextFormat.Italic;
						paragraph.Margin = new Padding(0, 0, 0, paragraph_space);
						paragraph.Value.Add(Common.ResX(ResourceManagers.LocMag, "ContoTermico_simulator_note2", null));
						document.Add(paragraph);
					}
				}
			}
			#endregion
			#endregion
		}

		/// <summary>
		/// The unit counts as inverter-driven when its cooling-circuit driver is one of three DC/EC
		/// types.
		/// </summary>
		private bool IsInverter()
		{
			if (UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.DCBrushLess
				|| UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.ECDCBrushLess
				|| UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.ECConstant)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Inverter units are held to the lower threshold of 4.845; all others need 5.1.
		/// </summary>
		private double GetMinimumCOP()
		{
			if (IsInverter())
			{
				return 4.845;
			}

			return 5.1;
		}
		#endregion
		#region SUPPORTO GRAFICO

		/// <summary>
		/// While a list is open, MainForm.disableMouseWheelScroller holds the combo that owns the
		/// wheel; closing it clears the value.
		/// </summary>
		private void combo_DropDown(object sender, EventArgs e)
		{
			MainForm.disableMouseWheelScroller = new Tuple<bool, Control>(true, sender as Control);
		}

		private void combo_DropDownClosed(object sender, EventArgs e)
		{
			MainForm.disableMouseWheelScroller = null;
		}
		#endregion
		#region Component Designer generated code

		/// <summary>
		/// Disposes designer components; the configurator added at run time is released through the
		/// Controls collection of panel_configurator.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Top-docked controls stack in reverse order of adding, so DescLabel (added last) sits at
		/// the top, followed by the model row, code row, configurator and simulator panel at y 25,
		/// 128, 189, 250 and 266.
		/// </summary>
		private void InitializeComponent()
		{
			this.calc_UnitCode = new BasicComboRow();
			this.panel_configurator = new Panel();
			this.DescLabel = new Label();
			this.calc_UnitModel = new BasicComboRow();
			this.panel_simulator = new Panel();
			this.toggle_simulator = new BasicToggleRow();
			this.combo_comuni = new ComboBox();
			this.caption_comuni = new Label();
			this.combo_province = new ComboBox();
			this.caption_province = new Label();
			this.control_container.SuspendLayout();
			this.data_container.SuspendLayout();
			this.panel_simulator.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_left
			// 
			this.panel_left.Size = new Size(333, 590);
			// 
			// control_container
			// 
			this.control_container.Controls.Add(this.panel_simulator);
			this.control_container.Controls.Add(this.panel_configurator);
			this.control_container.Controls.Add(this.calc_UnitCode);
			this.control_container.Controls.Add(this.calc_UnitModel);
			this.control_container.Controls.Add(this.DescLabel);
			this.control_container.MaximumSize = new Size(512, 0);
			this.control_container.MinimumSize = new Size(512, 0);
			this.control_container.Size = new Size(512, 435);
			// 
			// data_container
			// 
			this.data_container.Size = new Size(528, 591);
			// 
			// calc_UnitCode
			// 
			this.calc_UnitCode.BackColor = Color.White;
			this.calc_UnitCode.Caption = "caption";
			this.calc_UnitCode.Dock = DockStyle.Top;
			this.calc_UnitCode.Hidden = new bool[0];
			this.calc_UnitCode.Items = new string[0];
			this.calc_UnitCode.Location = new Point(0, 189);
			this.calc_UnitCode.Name = "calc_UnitCode";
			this.calc_UnitCode.Padding = new Padding(7, 16, 7, 7);
			this.calc_UnitCode.SelectedIndex = -1;
			this.calc_UnitCode.Size = new Size(512, 61);
			this.calc_UnitCode.TabIndex = 2;
			this.calc_UnitCode.TextNote = "";
			// 
			// panel_configurator
			// 
			this.panel_configurator.AutoSize = true;
			this.panel_configurator.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.panel_configurator.BackColor = Color.White;
			this.panel_configurator.Dock = DockStyle.Top;
			this.panel_configurator.Location = new Point(0, 250);
			this.panel_configurator.MinimumSize = new Size(0, 16);
			this.panel_configurator.Name = "panel_configurator";
			this.panel_configurator.Size = new Size(512, 16);
			this.panel_configurator.TabIndex = 3;
			// 
			// DescLabel
			// 
			this.DescLabel.Dock = DockStyle.Top;
			this.DescLabel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.DescLabel.Location = new Point(0, 25);
			this.DescLabel.Name = "DescLabel";
			this.DescLabel.Size = new Size(512, 103);
			this.DescLabel.TabIndex = 0;
			this.DescLabel.Text = "label1";
			// 
			// calc_UnitModel
			// 
			this.calc_UnitModel.BackColor = Color.White;
			this.calc_UnitModel.Caption = "caption";
			this.calc_UnitModel.Dock = DockStyle.Top;
			this.calc_UnitModel.Hidden = new bool[0];
			this.calc_UnitModel.Items = new string[0];
			this.calc_UnitModel.Location = new Point(0, 128);
			this.calc_UnitModel.Name = "calc_UnitModel";
			this.calc_UnitModel.Padding = new Padding(7, 16, 7, 7);
			this.calc_UnitModel.SelectedIndex = -1;
			this.calc_UnitModel.Size = new Size(512, 61);
			this.calc_UnitModel.TabIndex = 1;
			this.calc_UnitModel.TextNote = "";
			// 
			// panel_simulator
			// 
			this.panel_simulator.AutoSize = true;
			this.panel_simulator.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.panel_simulator.BackColor = Color.White;
			this.panel_simulator.Controls.Add(this.combo_comuni);
			this.panel_simulator.Controls.Add(this.caption_comuni);
			this.panel_simulator.Controls.Add(this.combo_province);
			this.panel_simulator.Controls.Add(this.caption_province);
			this.panel_simulator.Controls.Add(this.toggle_simulator);
			this.panel_simulator.Dock = DockStyle.Top;
			this.panel_simulator.Location = new Point(0, 266);
			this.panel_simulator.MinimumSize = new Size(0, 16);
			this.panel_simulator.Name = "panel_simulator";
			this.panel_simulator.Padding = new Padding(0, 25, 0, 16);
			this.panel_simulator.Size = new Size(512, 153);
			this.panel_simulator.TabIndex = 4;
			// 
			// toggle_simulator
			// 
			this.toggle_simulator.BackColor = Color.White;
			this.toggle_simulator.Caption = "caption";
			this.toggle_simulator.Checked = false;
			this.toggle_simulator.Dock = DockStyle.Top;
			this.toggle_simulator.Location = new Point(0, 25);
			this.toggle_simulator.MinimumSize = new Size(430, 52);
			this.toggle_simulator.Name = "toggle_simulator";
			this.toggle_simulator.Padding = new Padding(7, 16, 7, 7);
			this.toggle_simulator.PullRight = false;
			this.toggle_simulator.Size = new Size(512, 52);
			this.toggle_simulator.TabIndex = 1;
			// 
			// combo_comuni
			// 
			this.combo_comuni.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			this.combo_comuni.AutoCompleteSource = AutoCompleteSource.ListItems;
			this.combo_comuni.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.combo_comuni.FormattingEnabled = true;
			this.combo_comuni.IntegralHeight = false;
			this.combo_comuni.ItemHeight = 16;
			this.combo_comuni.Location = new Point(251, 110);
			this.combo_comuni.Name = "combo_comuni";
			this.combo_comuni.Size = new Size(230, 24);
			this.combo_comuni.TabIndex = 11;
			// 
			// caption_comuni
			// 
			this.caption_comuni.AutoSize = true;
			this.caption_comuni.BackColor = Color.Transparent;
			this.caption_comuni.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.caption_comuni.ForeColor = Color.SteelBlue;
			this.caption_comuni.Location = new Point(248, 88);
			this.caption_comuni.Name = "caption_comuni";
			this.caption_comuni.Size = new Size(54, 17);
			this.caption_comuni.TabIndex = 10;
			this.caption_comuni.Text = "caption";
			// 
			// combo_province
			// 
			this.combo_province.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			this.combo_province.AutoCompleteSource = AutoCompleteSource.ListItems;
			this.combo_province.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.combo_province.FormattingEnabled = true;
			this.combo_province.IntegralHeight = false;
			this.combo_province.ItemHeight = 16;
			this.combo_province.Location = new Point(12, 110);
			this.combo_province.Name = "combo_province";
			this.combo_province.Size = new Size(230, 24);
			this.combo_province.TabIndex = 9;
			// 
			// caption_province
			// 
			this.caption_province.AutoSize = true;
			this.caption_province.BackColor = Color.Transparent;
			this.caption_province.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.caption_province.ForeColor = Color.SteelBlue;
			this.caption_province.Location = new Point(9, 88);
			this.caption_province.Name = "caption_province";
			this.caption_province.Size = new Size(54, 17);
			this.caption_province.TabIndex = 8;
			this.caption_province.Text = "caption";
			// 
			// ContoTermico20_water
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.Name = "ContoTermico20_water";
			this.Size = new Size(890, 590);
			this.control_container.ResumeLayout(false);
			this.control_container.PerformLayout();
			this.data_container.ResumeLayout(false);
			this.data_container.PerformLayout();
			this.panel_simulator.ResumeLayout(false);
			this.panel_simulator.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
