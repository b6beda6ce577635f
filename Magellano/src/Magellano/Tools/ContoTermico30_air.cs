/*
 * Lets the user pick an air-source heat-pump unit, configure it, choose low (BA) or medium (MA)
 * temperature use, and check it against minimum seasonal-efficiency thresholds, producing a report
 * shown in a separate results panel. OnLoad fills the unit, usage and province lists and wires
 * events. Picking a unit rebuilds the configurator and calculator, and each option change reloads
 * UnitData and adjusts the usage combo. Calculate validates the choice, builds result_document and
 * shows it. The results panel's save, mail and print buttons come back to the same click handler,
 * which works on the shared UnitData and result_document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using zentaVio;
using PageDocument;
using PageDocument.Renderers;
using MagellanoResources = valnoLio;

namespace Magellano.Tools
{
	[ToolboxItem(false)]
	public partial class ContoTermico30_air : BackPanel
	{
		/// <summary>
		/// Current configurator; replaced, with its handler unhooked and the old instance disposed,
		/// on every unit selection. Its engine is what uCalc is bound to.
		/// </summary>
		private ConfigBuilder config;
		/// <summary>
		/// Calculator created by reflection from the unit code; it fills UnitData in
		/// Config_OptionChanged.
		/// </summary>
		private Selection.air_to_water._Base uCalc;
		/// <summary>
		/// Rebuilt on every configurator option change; until the first unit is picked it is null,
		/// and GetPDESIGN and GetETAS then return 0.
		/// </summary>
		private Aldenex.ChillerSelector.Calculator.sAWchiller UnitData;
		/// <summary>
		/// Last report built by Calculate; save, mail and print all read it, so they depend on a
		/// Calculate having run first.
		/// </summary>
		private Document result_document = null;
		/// <summary>
		/// New results panel created on each successful Calculate; its buttons are routed back into
		/// BottomButtons_Click.
		/// </summary>
		private BackPanel show_results = null;

		/// <summary>
		/// True when usage index 1 (BA) is chosen. It decides which energy fields GetPDESIGN and
		/// GetETAS read, and it is set both in Calculate and in GetMinimumValues.
		/// </summary>
		private bool IsLowTemperature = false;

		#region *** INIT ***
		public ContoTermico30_air()
		{
			InitializeComponent();

			// Only Calculate is shown here; the same click handler also serves the results panel's
			// buttons.
			ShowButtons = BottomButtons.Calculate;
			ClickedButton += BottomButtons_Click;
		}

		protected override void OnLoad(EventArgs e)
		{
			Common.ApplyResourceToControl(Generic.ResourceManagers.MagSettings, control_container);

			DescLabel.Text = Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico30_desc");
			toggle_simulator.Caption = Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico_simulator");
			caption_province.Text = Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico_province");
			caption_comuni.Text = Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico_comuni");

			calc_UnitCode.Text = MagellanoResources.LocMain.UnitCode;
			cbo_UseFor.Text = MagellanoResources.LocMain.ContoTermico30_UseFor;
			// Entry positions matter: index 0 is the blank "nothing chosen" entry that blocks
			// Calculate, 1 is BA (low temperature) and 2 is MA; Config_OptionChanged and Calculate
			// rely on this order.
			cbo_UseFor.Setup(new string[]
			{
				"",
				MagellanoResources.LocMain.ContoTermico30_UseFor_BA,
				MagellanoResources.LocMain.ContoTermico30_UseFor_MA
			}, new object[]
			{
				"",
				"BA",
				"MA"
			});

			BottomButtonTextChange(BottomButtons.Calculate, MagellanoResources.LocMain.SelLabel_Check);

			calc_UnitCode.ItemChanged += UpdateCode;
			combo_province.SelectedIndexChanged += Combo_province_SelectedIndexChanged;
			combo_province.DropDown += combo_DropDown;
			combo_province.DropDownClosed += combo_DropDownClosed;
			combo_comuni.DropDown += combo_DropDown;
			combo_comuni.DropDownClosed += combo_DropDownClosed;

			#region Caricamento elenco unità
			// Multifunction rows are appended to the heat-pump table via ItemArray, so both tables
			// need the same column layout. If the heat-pump table is null, nothing is loaded even
			// when the multifunction table exists.
			DataTable dtAir = Generic.GetCatalogData("UNITLIST_NO-OOP", "air_heatpump");
			DataTable dtMulti = Generic.GetCatalogData("UNITLIST_NO-OOP", "air_multifunction");
			if (dtAir != null)
			{
				List<string> display_members = new List<string>();
				List<object> value_members = new List<object>();

				if (dtMulti != null)
				{
					// Carico anche le CF
					foreach (DataRow dr in dtMulti.Rows)
					{
						// Multifunction codes containing "_UP" are left out of the merged list.
						if (!dr["Code"].ToString().Contains("_UP"))
							dtAir.Rows.Add(dr.ItemArray);
					}

					// The sort is set only when the multifunction rows were merged; otherwise the
					// heat-pump table keeps its own order.
					dtAir.DefaultView.Sort = "ShortName";
				}

				// Walking DefaultView honours the sort; codes rejected by Generic.IsSelectable are
				// dropped, FullName is shown and Code is the value.
				foreach (DataRowView drv in dtAir.DefaultView)
				{
					if (Generic.IsSelectable(drv["Code"].ToString()))
					{
						display_members.Add(drv["FullName"].ToString());
						value_members.Add(drv["Code"].ToString());
					}
				}

				calc_UnitCode.Setup(display_members.ToArray(), value_members.ToArray());
			}
			#endregion

			#region Caricamento elenco province e comuni
			// No ValueMember is set, so SelectedValue yields the whole DataRowView; the province
			// handler and BuildDocument both cast to it.
			combo_province.DataSource = Generic.GetContoTermicoData(Generic.ContoTermico.Province);
			combo_province.DisplayMember = "nome";
			#endregion

			// Base load runs last, after every list and handler is in place.
			base.OnLoad(e);
		}
		#endregion

		#region *** UNIT INFORMATION ***
		/// <summary>
		/// Runs when a unit is picked: replaces the configurator, creates and binds the matching
		/// calculator, then loads the unit data once through Config_OptionChanged.
		/// </summary>
		private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
		{
			string unit_code = calc_UnitCode.SelectedValue.ToString();

			#region *** CONFIGURATOR ***
			// Unhooking before Dispose keeps the discarded configurator from calling back into
			// Config_OptionChanged.
			if (config != null)
			{
				// gestione configuratore
				config.OptionChanged -= Config_OptionChanged;

				// gestione memoria
				config.Dispose();
			}
			config = new ConfigBuilder(unit_code);
			config.Dock = DockStyle.Top;
			config.OptionChanged += Config_OptionChanged;

			// Clearing first ensures the panel holds only the new configurator.
			panel_configurator.Controls.Clear();
			panel_configurator.Controls.Add(config);
			#endregion

			#region *** CALCULATOR ***
			Assembly assembly = typeof(Generic).Assembly;

			// gestione calcolo/dati unità
			uCalc = (Selection.air_to_water._Base)assembly.CreateInstance("Selection.air_to_water." + unit_code.Replace(".UE", string.Empty));
			// Must follow the configurator's creation, since the calculator is bound to that
			// configurator's engine.
			uCalc.Init(config.engine);
			#endregion

			// The arguments are unused by the handler, so nulls are passed.
			Config_OptionChanged(null, null);
		}

		/// <summary>
		/// Each call starts a fresh record seeded with the configurator's unit and commercial
		/// codes, which GetUnitData fills by ref. On success Calculate is enabled and the usage
		/// combo is set; on failure an error is shown and Calculate is disabled.
		/// </summary>
		private void Config_OptionChanged(object sender, ConfigBuilder.OptionArgs e)
		{
			UnitData = new Aldenex.ChillerSelector.Calculator.sAWchiller();
			UnitData.UnitCode = config.UnitCode;
			UnitData.CommercialCode = config.CommercialCode;

			if (uCalc.GetUnitData(ref UnitData))
			{
				BottomButtonEnable(BottomButtons.Calculate, true);

				// When only one application is possible, the usage combo is locked on it; for Both
				// it is reset to the blank entry, so the user must choose again after every option
				// change.
				switch (GetAvailableApplications())
				{
					case AvailableApplications.LowTemperatureOnly:
						cbo_UseFor.SelectedIndex = 1;
						cbo_UseFor.Enabled = false;
						break;

					case AvailableApplications.MediumTemperatureOnly:
						cbo_UseFor.SelectedIndex = 2;
						cbo_UseFor.Enabled = false;
						break;

					default:
						cbo_UseFor.SelectedIndex = 0;
						cbo_UseFor.Enabled = true;
						break;
				}
			}
			else
			{
				MessageBox.Show(FindForm(), MagellanoResources.Selection.calcErr_dataLoading, MagellanoResources.LocMain.SelLabel_ContoTermico30, MessageBoxButtons.OK, MessageBoxIcon.Error);
				BottomButtonEnable(BottomButtons.Calculate, false);
			}
		}
		#endregion

		#region *** OPEN REPORT ***
		/// <summary>
		/// The first two columns of the chosen province row are read as region and province ids.
		/// Only the province id is used, with -1 in the region slot, and the result replaces the
		/// comuni list.
		/// </summary>
		private void Combo_province_SelectedIndexChanged(object sender, EventArgs e)
		{
			DataRowView drv_value = (DataRowView)combo_province.SelectedValue;
			DataRow dr_value = drv_value.Row;
			int id_regione = Convert.ToInt32(dr_value.ItemArray[0]);
			int id_provincia = Convert.ToInt32(dr_value.ItemArray[1]);

			combo_comuni.DataSource = Generic.GetContoTermicoData(Generic.ContoTermico.Comuni, -1, id_provincia);
			combo_comuni.DisplayMember = "nome";
		}

		/// <summary>
		/// Shared by this panel and every results panel; sender is the clicked button control. A
		/// disabled control returns at once, which also swallows clicks made while a Calculate is
		/// being built.
		/// </summary>
		private void BottomButtons_Click(object sender, BackPanel.ButtonsArgs e)
		{
			Control control = (Control)sender;
			if (!control.Enabled) return;

			switch (e.FiredButton)
			{
				case BottomButtons.SaveToDisk:
					{
						e.handled = true;

						SaveFileDialog saveFileDialog = new SaveFileDialog();
						// Slashes are swapped for dashes; for example, commercial code "AB/12"
						// gives "ContoTermico30 AB-12".
						saveFileDialog.FileName = "ContoTermico30 " + UnitData.CommercialCode.Replace("/", "-");
						saveFileDialog.DefaultExt = "pdf";
						saveFileDialog.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf";
						if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
						{
							Cursor = Cursors.WaitCursor;
							// FilterIndex is 1-based and follows the filter order: 1 is PDF, 2 is
							// RTF.
							switch (saveFileDialog.FilterIndex)
							{
								case 1: Common.SavePDF(saveFileDialog.FileName, UnitData.CommercialCode, result_document); break;
								case 2: Common.SaveRTF(saveFileDialog.FileName, UnitData.CommercialCode, result_document); break;
								case 3: Common.SaveXLS(saveFileDialog.FileName, UnitData.CommercialCode, result_document); break;
							}
							Cursor = Cursors.Default;
						}
					}
					break;

				case BottomButtons.SendViaMail:
					{
						e.handled = true;
						Common.SendViaMail(UnitData.CommercialCode, result_document);
					}
					break;

				case BottomButtons.Print:
					// The PDF is written to memory and handed back through e.Data only when
					// SavePDF reports success; e.handled is not set in this branch.
					MemoryStream msPrint = new MemoryStream();
					if (Common.SavePDF(msPrint, false, UnitData.CommercialCode, result_document))
					{
						e.Data = msPrint;
					}
					break;

				case BottomButtons.Calculate:
					// Index 0 is the blank usage entry, so nothing is calculated until BA or MA is
					// chosen.
					if (cbo_UseFor.SelectedIndex == 0)
					{
						MessageBox.Show(FindForm(), MagellanoResources.LocMain.ContoTermico30_UseFor_Error, MagellanoResources.LocMain.SelLabel_ContoTermico30, MessageBoxButtons.OK, MessageBoxIcon.Error);
						break;
					}
					// Must be set before GetPDESIGN and GetETAS, which branch on it.
					IsLowTemperature = cbo_UseFor.SelectedIndex == 1;
					// Checks run in order: a reference power above 2000 gives the "NO" warning, a
					// zero efficiency gives a loading error, and only otherwise is the report
					// built.
					if (GetPDESIGN() > 2000)
					{
						MessageBox.Show(FindForm(),
							string.Format(Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico30_NO"), UnitData.CommercialCode),
							MagellanoResources.LocMain.SelLabel_ContoTermico30, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else if (GetETAS() == 0)
					{
						MessageBox.Show(FindForm(),
							Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico30_LoadingError"),
							MagellanoResources.LocMain.SelLabel_ContoTermico30, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else
					{
						// The button stays disabled during the build, so a repeat click hits the
						// early return at the top.
						control.Enabled = false;
						e.handled = true;

						Cursor = Cursors.WaitCursor;

						// Tag points back to this panel, and the results panel's buttons are
						// routed here so save, mail and print use this panel's UnitData and
						// result_document.
						show_results = new BackPanel();
						show_results.Title = UnitData.CommercialCode;
						show_results.ShowButtons = BottomButtons.SaveToDisk | BottomButtons.SendViaMail | BottomButtons.Print;
						show_results.ClickedButton += BottomButtons_Click;
						show_results.Tag = this;

						buildResults();

						Cursor = Cursors.Default;

						show_results.Show(Parent);

						control.Enabled = true;
					}
					break;
			}
		}
		#endregion

		#region *** REPORTs ***
		/// <summary>
		/// Does nothing without a results panel. Otherwise it builds a new document, renders it
		/// into one docked control, replaces the panel's contents and then repositions the rendered
		/// controls.
		/// </summary>
		private void buildResults()
		{
			if (show_results == null) return;

			result_document = new Document();
			BuildDocument(result_document);

			// creazione finestra device grafico, renderer di default wincontrols
			WinFormRenderer2 rend = new WinFormRenderer2();

			Control ctrl = rend.Render(result_document);
			ctrl.Dock = DockStyle.Fill;

			// visualizza risultati
			show_results.Clear();
			show_results.Add(ctrl);

			// riposiziona controlli
			rend.ResizeControls();
		}

		/// <summary>
		/// Writes, in order, the manufacturer declaration, the configuration table, the efficiency
		/// table with its EN 14825 note, and, if the simulator toggle is on, a simulator page after
		/// a page break.
		/// </summary>
		private void BuildDocument(Document document)
		{
			#region *** Definizione rapporto ***
			Document.Table tbl;
			Document.Paragraph para;
			int margin = 20;
			float footerFont = .90f;
			bool reportResult;

			// specifiche del rapporto
			document.Language = null;
			document.Title = UnitData.CommercialCode;
			document.PrintHeaderAndFooter = true;
			document.PrintPageNumbers = false;
			#endregion

			FloatingDot dot = new FloatingDot();
			dot.SetConversions(MySession.Current.AppSystem);
			dot.SetLocalization();
			dot.ParseCertifications(UnitData.Certifications);

			// Item1 is the minimum ETAS and Item2 the minimum SCOP; the call also resets
			// IsLowTemperature from the usage combo.
			Tuple<double, double> MinimumValues = GetMinimumValues();
			// Passing either threshold is enough. For example, at low temperature an ETAS of 120
			// is below 125, but the unit still passes if the SCOP derived from 120 reaches 3.20.
			if (GetETAS() >= MinimumValues.Item1 || Generic.CalculateSCOP(GetETAS()) >= MinimumValues.Item2)
				reportResult = true;
			else
				reportResult = false;

			#region *** DICHIARAZIONE DEL COSTRUTTORE ***
			document.Add(new Document.Section(Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ManufacturerDeclaration")));

			para = new Document.Paragraph();
			para.Margin = new Padding(0, 0, 0, margin);
			// The BA_OK, MA_OK or NO resource text is formatted with the commercial code as its
			// first argument.
			if (reportResult)
			{
				if (IsLowTemperature)
					para.Value.Add(string.Format(Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico30_BA_OK"), UnitData.CommercialCode));
				else
					para.Value.Add(string.Format(Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico30_MA_OK"), UnitData.CommercialCode));
			}
			else
				para.Value.Add(string.Format(Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico30_NO"), UnitData.CommercialCode));
			document.Add(para);
			#endregion

			#region *** RIASSUNTO PARAMETRI *** 
			tbl = new Document.Table();
			tbl.Margin = new Padding(0, 0, 0, margin);
			tbl.AlternateRows = true;
			tbl.Columns.Add(new Document.TableTextColumn("caption", 30, StringAlignment.Near));
			tbl.Columns.Add(new Document.TableTextColumn("label", 70, StringAlignment.Near));
			// The first row is the unit's short name, followed by one row per field reported by
			// the configurator.
			tbl.NewRow(MagellanoResources.LocMain.UnitCode, Generic.GetUnitShortName(config.UnitCode));

			#region creazione elenco caratteristiche
			List<Tuple<string, string>> labels = config.GetFields();
			for (int i = 0; i < labels.Count; i++)
			{
				Tuple<string, string> field = labels[i];
				tbl.NewRow(field.Item1, string.Concat("<!>", field.Item2));
			}
			#endregion

			document.Add(tbl);
			document.Add(new Document.NewLine());
			#endregion

			#region *** SEZIONE CONTO TERMICO ***
			para = new Document.Paragraph();
			para.Margin = new Padding(0, 0, 0, margin);
			para.Value.Add(Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico30_details"));
			document.Add(para);

			#region calcolo condizioni
			tbl = new Document.Table(MagellanoResources.Selection.Heating);
			tbl.Margin = new Padding(0, 0, 0, margin);
			tbl.AlternateRows = true;
			// Column widths add up to 100 here, as do the 30 and 70 of the previous table.
			tbl.Columns.Add(new Document.TableTextColumn("caption", 65, StringAlignment.Near));
			tbl.Columns.Add(new Document.TableTextColumn("label", 20, StringAlignment.Near));
			tbl.Columns.Add(new Document.TableTextColumn("value", 15, StringAlignment.Far));
			tbl.NewRow("Potenza termica di riferimento, P<sub>rated</sub>", "kW", GetPDESIGN().ToString("F2"));
			tbl.NewRow("ƞ<sub>S H</sub>", "%", GetETAS().ToString("F2"));
			tbl.NewRow("ƞ<sub>S H</sub> minimo", "%", MinimumValues.Item1.ToString("F2"));
			tbl.NewRow("SCOP", "W/W", Generic.CalculateSCOP(GetETAS()).ToString("F2"));
			tbl.NewRow("SCOP minimo", "W/W", MinimumValues.Item2.ToString("F2"));
			tbl.NewRow(MagellanoResources.LocMain.ContoTermico30_UseFor, string.Empty, cbo_UseFor.SelectItem);
			document.Add(tbl);

			para = new Document.Paragraph();
			para.FontSize = footerFont;
			para.Format = Document.TextFormat.Italic;
			para.Margin = new Padding(0, 0, 0, margin);
			para.Value.Add("Applica la normativa EN 14825");
			document.Add(para);
			#endregion
			#endregion

			#region *** SIMULATORE CONTO TERMICO ***
			if (toggle_simulator.Checked)
			{
				// Ids are read by column name ("id_prov", "id_com"), whereas the province handler
				// reads by position; a province and a comune must both be selected.
				int id_provincia = Convert.ToInt32((combo_province.SelectedValue as DataRowView).Row["id_prov"]);
				int id_comune = Convert.ToInt32((combo_comuni.SelectedValue as DataRowView).Row["id_com"]);
				DataTable dt_zona = Generic.GetContoTermicoData(Generic.ContoTermico.ZonaClimatica, -1, id_provincia, id_comune);
				// The climate-zone lookup must return exactly one row; otherwise the simulator
				// page is left out without any message.
				if (dt_zona != null && dt_zona.Rows.Count == 1)
				{
					Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30 simulation = new Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30();
					simulation.Prated = GetPDESIGN();
					simulation.ETAS = GetETAS();
					simulation.ETAS_min = MinimumValues.Item1;
					simulation.SCOP = Generic.CalculateSCOP(GetETAS());
					simulation.SCOP_min = MinimumValues.Item2;
					simulation.UnitType = Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30.HeatPumpTypes.AirToWater;
					simulation.IdProvincia = id_provincia;
					simulation.IdComune = id_comune;
					simulation.ZonaClimatica = dt_zona.Rows[0]["zona_cli"].ToString();

					// The call fills the output fields read below (Quf, Qu, kp, Ei, Ci, IaTot,
					// Years, Itot); the page is added only when it returns true.
					if (Aldenex.ChillerSelector.Calculator.SimulateContoTermico30(simulation))
					{
						document.Add(new Document.PageBreak());

						tbl = new Document.Table(Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico20_simulator"));
						tbl.Margin = new Padding(0, 0, 0, margin);
						tbl.AlternateRows = true;
						tbl.Columns.Add(new Document.TableTextColumn("caption", 65, StringAlignment.Near));
						tbl.Columns.Add(new Document.TableTextColumn("label", 20, StringAlignment.Near));
						tbl.Columns.Add(new Document.TableTextColumn("value", 15, StringAlignment.Far));
						tbl.NewRow("Sigla commerciale", string.Empty, UnitData.CommercialCode);
						tbl.NewRow("Potenza termica di riferimento, P<sub>rated</sub>", "kW", GetPDESIGN().ToString("F2"));
						tbl.NewRow("ƞ<sub>S H</sub>", "%", simulation.ETAS.ToString("F2"));
						tbl.NewRow("SCOP", "W/W", Generic.CalculateSCOP(simulation.ETAS).ToString("F2"));

						string unit_type = string.Empty;
						// UnitType is set to AirToWater above, so this always yields "aria/acqua"
						// here.
						switch (simulation.UnitType)
						{
							case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30.HeatPumpTypes.AirToAir:
							case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30.HeatPumpTypes.AirToAirMulti:
								unit_type = "aria/aria";
								break;

							case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30.HeatPumpTypes.AirToWater:
								unit_type = "aria/acqua";
								break;

							case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30.HeatPumpTypes.WaterToWater:
								unit_type = "acqua/acqua";
								break;
						}
						tbl.NewRow("Tipo di pompa di calore", string.Empty, unit_type);
						tbl.NewRow("Comune", string.Empty, (combo_comuni.SelectedValue as DataRowView).Row["nome"].ToString());
						tbl.NewRow("Zona climatica", string.Empty, simulation.ZonaClimatica);
						tbl.NewRow("Coefficiente di utilizzo per la pompa di calore, Q<sub>uf</sub>", string.Empty, simulation.Quf.ToString());
						tbl.NewRow("Calore totale prodotto dall'impianto, Q<sub>u</sub>", "kWh", simulation.Qu.ToString("F0"));
						tbl.NewRow("Coefficiente di premialità dell'efficienza energetica, kp", string.Empty, simulation.kp.ToString("F5"));
						tbl.NewRow("Energia termica incentivata, E<sub>i</sub> ", "kWh", simulation.Ei.ToString("F0"));
						tbl.NewRow("Coefficiente di valorizzazione, C<sub>i</sub>", "€/kWh", simulation.Ci.ToString("F3"));
						tbl.NewRow("Incentivo annuo, I<sub>a tot</sub>", "€", simulation.IaTot.ToString("F0"));
						tbl.NewRow("Anni erogazione", "n.", simulation.Years.ToString());
						// The "#,##0.##" format groups thousands and keeps up to two decimals; for
						// example, 12345.6 prints as 12,345.6 under an English culture.
						tbl.NewRow("Incentivo totale, I<sub>tot</sub>", "€", simulation.Itot.ToString("#,##0.##"));
						document.Add(tbl);

						para = new Document.Paragraph();
						para.FontSize = footerFont;
						para.Margin = new Padding(0, 0, 0, margin);
						para.Value.Add(Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico_simulator_note1", null));
						document.Add(para);

						para = new Document.Paragraph();
						para.FontSize = footerFont;
						para.Format = Document.TextFormat.Bold;
						para.Margin = new Padding(0, 0, 0, margin);
						para.Value.Add(Common.ResX(Generic.ResourceManagers.ExtendedResXRM, "ContoTermico_simulator_note2", null));
						document.Add(para);
					}
				}
			}
			#endregion
		}
		#endregion

		/// <summary>
		/// Returns 0 without unit data. At low temperature it returns PRATBA when NSBA is non-zero
		/// and PNOMIN otherwise; at medium temperature it returns PRATMA when non-zero and PNOMIN
		/// otherwise.
		/// </summary>
		private double GetPDESIGN()
		{
			if (UnitData == null) return 0;

			if (IsLowTemperature)
			{
				if ((UnitData.EnergyData.BASTEM == 1 && UnitData.EnergyData.NSBA != 0f) || UnitData.EnergyData.NSBA != 0f) return UnitData.EnergyData.PRATBA;
				else return UnitData.EnergyData.PNOMIN;
			}
			else
			{
				if (UnitData.EnergyData.PRATMA != 0) return UnitData.EnergyData.PRATMA;
				else return UnitData.EnergyData.PNOMIN;
			}
		}

		/// <summary>
		/// Same pattern as GetPDESIGN: low temperature gives NSBA when non-zero, else ETAS; medium
		/// gives NSMA when non-zero, else ETAS. For example, medium use with NSMA 0 and ETAS 130
		/// gives 130, and a zero result blocks Calculate.
		/// </summary>
		private double GetETAS()
		{
			if (UnitData == null) return 0;

			if (IsLowTemperature)
			{
				if ((UnitData.EnergyData.BASTEM == 1 && UnitData.EnergyData.NSBA != 0f) || UnitData.EnergyData.NSBA != 0f) return UnitData.EnergyData.NSBA;
				else return UnitData.EnergyData.ETAS;
			}
			else
			{
				if (UnitData.EnergyData.NSMA != 0f) return UnitData.EnergyData.NSMA;
				else return UnitData.EnergyData.ETAS;
			}
		}

		/// <summary>
		/// Returns (0, 0) without unit data; otherwise (125, 3.20) for low temperature and (110,
		/// 2.825) for medium. It also rewrites IsLowTemperature from the usage combo.
		/// </summary>
		private Tuple<double, double> GetMinimumValues()
		{
			double ETAS_min = 0;
			double SCOP_min = 0;

			if (UnitData != null)
			{
				IsLowTemperature = cbo_UseFor.SelectedIndex == 1;

				if (IsLowTemperature)
				{
					ETAS_min = 125;
					SCOP_min = 3.20;
				}
				else
				{
					ETAS_min = 110;
					SCOP_min = 2.825;
				}
			}
			return new Tuple<double, double>(ETAS_min, SCOP_min);
		}


		private enum AvailableApplications
		{
			LowTemperatureOnly,
			MediumTemperatureOnly,
			Both
		}

		/// <summary>
		/// Defaults to LowTemperatureOnly, including when there is no unit data. With MODENE "H":
		/// BASTEM 1 means low only, NSBA 0 means medium only, and anything else means Both. For
		/// other modes, NSMA 0 means low only, NSBA 0 means medium only, and anything else means
		/// Both. For example, "H" with BASTEM 0 and NSBA 0 gives MediumTemperatureOnly.
		/// </summary>
		private AvailableApplications GetAvailableApplications()
		{
			AvailableApplications result = AvailableApplications.LowTemperatureOnly;
			if (UnitData != null)
			{
				if (UnitData.EnergyData.MODENE == "H")
				{
					if (UnitData.EnergyData.BASTEM == 1) result = AvailableApplications.LowTemperatureOnly;
					else if (UnitData.EnergyData.NSBA == 0) result = AvailableApplications.MediumTemperatureOnly;
					else result = AvailableApplications.Both;
				}
				else
				{
					if (UnitData.EnergyData.NSMA == 0) result = AvailableApplications.LowTemperatureOnly;
					else if (UnitData.EnergyData.NSBA == 0) result = AvailableApplications.MediumTemperatureOnly;
					else result = AvailableApplications.Both;
				}
			}
			return result;
		}

		#region *** EVENTI ***
		/// <summary>
		/// Both location combos share this handler: while a list is open, MainForm is given the
		/// open combo, and the value is cleared when the list closes.
		/// </summary>
		private void combo_DropDown(object sender, EventArgs e)
		{
			MainForm.disableMouseWheelScroller = new Tuple<bool, Control>(true, (Control)sender);
		}

		private void combo_DropDownClosed(object sender, EventArgs e)
		{
			MainForm.disableMouseWheelScroller = null;
		}
		#endregion
	}
}
