/*
 * A panel checks a selected water-to-water unit against fixed minimum seasonal efficiency (ηs) and
 * SCOP values for low- or medium-temperature use, then renders a declaration document that can be
 * printed, mailed or saved. Choosing a family in UpdateModel fills the unit codes, and choosing a
 * code in UpdateCode builds a ConfigBuilder plus a reflected calculator. Each option change then
 * reloads UnitData and presets the use-for combo. On Calculate, GetMinimumValues must run first
 * because it sets IsLowTemperature, which GetPDESIGN, GetETAS and BuildDocument all read. The
 * optional simulator section adds an incentive estimate for the province and municipality picked
 * in the two combos.
 */
#region Using directives

using zentaVio;
using valnoLio;
using PageDocument;
using Selection;
using Selection.water_to_water;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace Magellano.Tools
{
	/// <summary>
	/// The Calculate button on this panel and the buttons of the results panel it opens are all
	/// routed to the same BottomButtons_Click handler.
	/// </summary>
	public class ContoTermico30_water : BackPanel
	{
		/// <summary>
		/// Holds which temperature applications a unit supports. GetAvailableApplications computes
		/// it, and Config_OptionChanged uses it to preset and lock cbo_UseFor.
		/// </summary>
		enum AvailableApplications
		{
			LowTemperatureOnly,
			MediumTemperatureOnly,
			Both
		}

		/// <summary>
		/// The configurator for the current unit code. It is replaced on every code change, and its
		/// engine initialises uCalc.
		/// </summary>
		ConfigBuilder config;
		/// <summary>
		/// Created once, on first use, then refilled by uCalc.GetUnitData on every option change.
		/// </summary>
		Aldenex.ChillerSelector.Calculator.sWWchiller UnitData;
		/// <summary>
		/// A calculator created by reflection from the unit code in UpdateCode.
		/// </summary>
		_Base uCalc;
		/// <summary>
		/// The last document built by buildResults, which Save, Mail and Print on the results panel
		/// all use.
		/// </summary>
		Document result_document;
		BackPanel show_results;
		/// <summary>
		/// Set only by GetMinimumValues (true when cbo_UseFor is at index 1) and read by the
		/// PDESIGN, ETAS and document code.
		/// </summary>
		bool IsLowTemperature;

		public ContoTermico30_water()
		{
			InitializeComponent();

			this.ShowButtons = BackPanel.BottomButtons.Calculate;
			// The same handler is attached later to each results panel, so it must tell apart
			// buttons from both panels.
			this.ClickedButton += new EventHandler<ButtonsArgs>(BottomButtons_Click);
		}

		protected override void OnLoad(EventArgs e)
		{
			Common.ApplyResourceToControl(Common.CatalogResources, this.control_container);

			this.DescLabel.Text = Common.ResX(Common.ToolsResources, "ContoTermico30_desc", "it");
			this.toggle_simulator.Caption = Common.ResX(Common.ToolsResources, "ContoTermico_simulator", "it");
			this.caption_province.Text = Common.ResX(Common.ToolsResources, "ContoTermico_province", "it");
			this.caption_comuni.Text = Common.ResX(Common.ToolsResources, "ContoTermico_comuni", "it");

			this.calc_UnitCode.Text = LocMain.UnitCode;
			// Index 0 is a blank entry with an empty value, so Calculate refuses to run until BA
			// or MA is chosen.
			cbo_UseFor.Setup(new string[] { "", LocMain.ContoTermico30_UseFor_BA, LocMain.ContoTermico30_UseFor_MA }, new object[] { "", "BA", "MA" }, 0);
			BottomButtonTextChange(BottomButtons.Calculate, LocMain.SelLabel_Check);

			this.calc_UnitModel.ItemChanged += UpdateModel;
			this.calc_UnitCode.ItemChanged += UpdateCode;
			combo_province.SelectedIndexChanged += Combo_province_SelectedIndexChanged;

			// Both combos share these handlers, which register the open combo in
			// MainForm.disableMouseWheelScroller and clear it again on close.
			this.combo_province.DropDown += combo_DropDown;
			this.combo_province.DropDownClosed += combo_DropDownClosed;

			this.combo_comuni.DropDown += combo_DropDown;
			this.combo_comuni.DropDownClosed += combo_DropDownClosed;

			// These values are the family keys passed to the catalog lookup in UpdateModel.
			calc_UnitModel.Setup(new string[] { valnoLio.Selection.calc_UnitModel_WaterReversible, valnoLio.Selection.calc_UnitModel_GasReversible, valnoLio.Selection.calc_UnitModel_heat, valnoLio.Selection.calc_UnitModel_poly },
				new object[] { "water_chiller", "water_heatpump", "water_heatingonly", "water_multifunction" }, 0);

			// No ValueMember is set, so SelectedValue returns the whole DataRowView, which the
			// province handler and the simulator code cast to.
			combo_province.DataSource = Generic.GetContoTermicoData(Generic.ContoTermico.PROVINCE);
			combo_province.DisplayMember = "nome";

			base.OnLoad(e);
		}

		/// <summary>
		/// Rebuilds the unit-code combo for the selected family, keeping only codes for which
		/// Generic.IsSelectable is true. If the catalog table is null, the combo is left unchanged.
		/// </summary>
		void UpdateModel(object sender, BasicComboRow.SelectedItem e)
		{
			string family = calc_UnitModel.SelectedValue.ToString();
			List<string> _itemList = new List<string>();
			List<string> _valueList = new List<string>();

			DataTable tbl;
			DataTable list = Generic.GetCatalogData("UNITLIST_NO-OOP", family);

			if (calc_UnitModel.SelectedValue.ToString() == "water_chiller")
			{
				tbl = Generic.GetCatalogData("UNITLIST_NO-OOP", "water_chiller");
				if (tbl != null)
				{
					// Only the chiller family is sorted by ShortName; the other families keep the
					// table's default row order.
					tbl.DefaultView.Sort = "ShortName";
					foreach (DataRowView row in tbl.DefaultView)
					{
						if (Generic.IsSelectable(row["Code"].ToString()) == true)
						{
							_itemList.Add(row["FullName"].ToString());
							_valueList.Add(row["Code"].ToString());
						}
					}
					calc_UnitCode.Setup(_itemList.ToArray(), _valueList.ToArray(), 0);
				}
			}
			else if (calc_UnitModel.SelectedValue.ToString() == "water_multifunction")
			{
				tbl = Generic.GetCatalogData("UNITLIST_NO-OOP", "water_multifunction");
				if (tbl != null)
				{
					foreach (DataRowView row in tbl.DefaultView)
					{
						if (Generic.IsSelectable(row["Code"].ToString()) == true)
						{
							_itemList.Add(row["FullName"].ToString());
							_valueList.Add(row["Code"].ToString());
						}
					}
					calc_UnitCode.Setup(_itemList.ToArray(), _valueList.ToArray(), 0);
				}
			}
			else if (calc_UnitModel.SelectedValue.ToString() == "water_heatingonly")
			{
				tbl = Generic.GetCatalogData("UNITLIST_NO-OOP", "water_heatingonly");
				if (tbl != null)
				{
					foreach (DataRowView row in tbl.DefaultView)
					{
						if (Generic.IsSelectable(row["Code"].ToString()) == true)
						{
							_itemList.Add(row["FullName"].ToString());
							_valueList.Add(row["Code"].ToString());
						}
					}
					calc_UnitCode.Setup(_itemList.ToArray(), _valueList.ToArray(), 0);
				}
			}
			else
			{
				tbl = Generic.GetCatalogData("UNITLIST_NO-OOP", "water_heatpump");
				if (tbl != null)
				{
					foreach (DataRowView row in tbl.DefaultView)
					{
						if (Generic.IsSelectable(row["Code"].ToString()) == true)
						{
							_itemList.Add(row["FullName"].ToString());
							_valueList.Add(row["Code"].ToString());
						}
					}
					calc_UnitCode.Setup(_itemList.ToArray(), _valueList.ToArray(), 0);
				}
			}
		}

		void UpdateCode(object sender, BasicComboRow.SelectedItem e)
		{
			// The code selected here keys both the configurator and the reflected calculator
			// class.
			string gamma = calc_UnitCode.SelectedValue.ToString();

			if (config != null)
			{
				// The handler is detached before Dispose so the old configurator can no longer
				// call back into this panel.
				config.OptionChanged -= Config_OptionChanged;
				config.Dispose();
			}

			config = new ConfigBuilder(gamma);
			config.Dock = DockStyle.Top;
			config.OptionChanged += Config_OptionChanged;

			panel_configurator.Controls.Clear();
			panel_configurator.Controls.Add(config);


			Assembly selectionAssembly = typeof(zentaVio.Generic).Assembly;
			// The type name is the code with ".UE" removed, so a code such as "ABC.UE" resolves to
			// "Selection.water_to_water.ABC" in the assembly that holds zentaVio.Generic.
			uCalc = (_Base)selectionAssembly.CreateInstance("Selection.water_to_water." + gamma.Replace(".UE", ""));
			uCalc.Init(config.engine);

			// Called directly with null arguments to load data for the default configuration; the
			// handler never reads its arguments.
			Config_OptionChanged(null, null);
		}

		/// <summary>
		/// Reloads unit data for the current configuration and sets the Calculate button and the
		/// use-for combo from the result.
		/// </summary>
		void Config_OptionChanged(object sender, ConfigBuilder.OptionArgs e)
		{
			if (UnitData == null)
			{
				UnitData = new Aldenex.ChillerSelector.Calculator.sWWchiller();
			}

			UnitData.UnitCode = config.UnitCode;
			UnitData.CommercialCode = config.CommercialCode;
			if (uCalc.GetUnitData(ref UnitData) == true)
			{
				BottomButtonEnable(BottomButtons.Calculate, true);

				// Example: a unit that supports only low temperature forces index 1 and locks the
				// combo. A unit that supports both resets the combo to the blank index 0, so the
				// user must choose.
				switch(GetAvailableApplications())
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
				// When loading fails, Calculate stays disabled until an option change loads data
				// successfully.
				MessageBox.Show(this.FindForm(), valnoLio.Selection.calcErr_dataLoading, LocMain.SelLabel_ContoTermico30, MessageBoxButtons.OK, MessageBoxIcon.Error);
				BottomButtonEnable(BottomButtons.Calculate, false);
			}
		}

		void Combo_province_SelectedIndexChanged(object sender, EventArgs e)
		{
			DataRowView drv = combo_province.SelectedValue as DataRowView;
			// Columns are read by position here; the second column is the province id that filters
			// the municipality query.
			int id_reg = Convert.ToInt32(drv.Row.ItemArray[0]);
			int id_prov = Convert.ToInt32(drv.Row.ItemArray[1]);

			combo_comuni.DataSource = Generic.GetContoTermicoData(Generic.ContoTermico.COMUNI, -1, id_prov);
			combo_comuni.DisplayMember = "nome";
		}

		/// <summary>
		/// The sender is the button's control. Calculate disables it while building, so a second
		/// click during that time returns at the guard below.
		/// </summary>
		void BottomButtons_Click(object sender, ButtonsArgs e)
		{
			Control c = (Control)sender;
			if (c.Enabled == false)
			{
				return;
			}

			if (e.FiredButton == BottomButtons.SaveToDisk)
			{
				e.handled = true;
				SaveFileDialog dialog = new SaveFileDialog();
				// "/" in the commercial code is replaced with "-" because "/" cannot appear in a
				// Windows file name; "_CT30" is appended.
				dialog.FileName = UnitData.CommercialCode.Replace("/", "-") + "_CT30";
				dialog.DefaultExt = "pdf";
				dialog.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf";

				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					this.Cursor = Cursors.WaitCursor;

					// FilterIndex is 1-based and follows the Filter order, so 1 is PDF and 2 is
					// RTF.
					switch (dialog.FilterIndex)
					{
						case 1:
							Common.SavePDF(dialog.FileName, UnitData.CommercialCode, result_document);
							break;
						case 2:
							Common.SaveRTF(dialog.FileName, UnitData.CommercialCode, result_document);
							break;
						case 3:
							Common.SaveXLS(dialog.FileName, UnitData.CommercialCode, result_document);
							break;
					}

					this.Cursor = Cursors.Default;
				}
			}
			else if (e.FiredButton == BottomButtons.SendViaMail)
			{
				e.handled = true;

				Common.SendViaMail(UnitData.CommercialCode, result_document);
			}
			else if (e.FiredButton == BottomButtons.Print)
			{
				// The PDF is written to memory and handed back through e.Data only if SavePDF
				// reports success.
				MemoryStream ms = new MemoryStream();
				if (Common.SavePDF(ms, false, UnitData.CommercialCode, result_document))
				{
					e.Data = ms;
				}
			}
			else if (e.FiredButton == BottomButtons.Calculate)
			{
				if (cbo_UseFor.SelectedIndex == 0)
				{
					MessageBox.Show(FindForm(), LocMain.ContoTermico30_UseFor_Error, LocMain.SelLabel_ContoTermico30, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				// The returned tuple is discarded. The call is made here only to set
				// IsLowTemperature before GetPDESIGN and GetETAS read it.
				this.GetMinimumValues();

				// A reference power above 2000 kW is rejected with the same not-compliant message
				// the document uses.
				if (this.GetPDESIGN() > 2000)
				{
					MessageBox.Show(FindForm(), string.Format(Common.ResX(Common.ToolsResources, "ContoTermico30_NO", "it"), UnitData.CommercialCode), LocMain.SelLabel_ContoTermico30, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				// A zero ηs is treated as missing efficiency data for the chosen temperature.
				if (this.GetETAS() == 0)
				{
					MessageBox.Show(FindForm(), Common.ResX(Common.ToolsResources, "ContoTermico30_LoadingError", "it"), LocMain.SelLabel_ContoTermico30, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				c.Enabled = false;
				e.handled = true;
				this.Cursor = Cursors.WaitCursor;

				// A new results panel is created on every Calculate. Its buttons come back to this
				// handler, which then works on result_document.
				show_results = new BackPanel();
				show_results.Title = UnitData.CommercialCode;
				show_results.ShowButtons = BottomButtons.ZoomIn | BottomButtons.Print | BottomButtons.SendViaMail | BottomButtons.SaveToDisk;
				show_results.ClickedButton += BottomButtons_Click;
				show_results.Tag = this;

				buildResults();

				this.Cursor = Cursors.Default;
				show_results.Show(this.Parent);
				c.Enabled = true;
			}
		}
		/// <summary>
		/// Does nothing unless a results panel exists. Otherwise it rebuilds result_document and
		/// replaces the panel's content with a fresh render.
		/// </summary>
		void buildResults()
		{
			if (show_results == null)
			{
				return;
			}

			result_document = new Document();
			BuildDocument(result_document);

			PageDocument.Renderers.WinFormRenderer2 renderer = new PageDocument.Renderers.WinFormRenderer2();
			Control ctrl = renderer.Render(result_document, null);
			ctrl.Dock = DockStyle.Fill;

			show_results.Clear();
			show_results.Add(ctrl);
			// Called after the rendered control is added to the panel.
			renderer.ResizeControls();
		}

		void BuildDocument(Document document)
		{
			// space is the bottom margin for every block, and font is the relative size used for
			// the notes.
			int space = 20;
			float font = 0.9f;

			FloatingDot CertificationParser = new FloatingDot();
			CertificationParser.SetConversions(MySession.Current.AppSystem);
			CertificationParser.SetLocalization(null);
			CertificationParser.ParseCertifications(UnitData.Certifications);

			Tuple<double, double> minValues = GetMinimumValues();
			// isCompliant is 0 only when both ηs and SCOP are below their minimums. For low
			// temperature, ηs 120 (below 125) with SCOP 3.4 (at least 3.325) still counts as
			// compliant.
			int isCompliant = ((GetETAS() < minValues.Item1) && (Generic.CalculateSCOP(GetETAS(), true) < minValues.Item2) ? 0 : 1);

			document.Language = null;
			document.Title = UnitData.CommercialCode;
			document.PrintHeaderAndFooter = true;
			document.PrintPageNumbers = false;

			document.Add(new Document.Section(Common.ResX(Common.ToolsResources, "ManufacturerDeclaration", "it")));

			Document.Paragraph p = new Document.Paragraph();
			p.Margin = new Padding(0, 0, 0, space);
			if (isCompliant != 0)
			{
				// The OK wording depends on the low or medium choice made through cbo_UseFor.
				if (this.IsLowTemperature == true)
				{
					p.Value.Add(String.Format(Common.ResX(Common.ToolsResources, "ContoTermico30_BA_OK", "it"), UnitData.CommercialCode));
				}
				else
				{
					p.Value.Add(String.Format(Common.ResX(Common.ToolsResources, "ContoTermico30_MA_OK", "it"), UnitData.CommercialCode));
				}
			}
			else
			{
				p.Value.Add(String.Format(Common.ResX(Common.ToolsResources, "ContoTermico30_NO", "it"), UnitData.CommercialCode));
			}
			document.Add(p);

			Document.Table table = new Document.Table();
			table.Margin = new Padding(0, 0, 0, space);
			table.AlternateRows = true;
			table.Columns.Add(new Document.TableTextColumn("caption", 30, StringAlignment.Near));
			table.Columns.Add(new Document.TableTextColumn("label", 70, StringAlignment.Near));

			// The first row shows the unit's short name; the configurator's fields follow, one row
			// each.
			table.NewRow(LocMain.UnitCode, Generic.GetUnitShortName(config.UnitCode));

			foreach (Tuple<string, string> row in config.GetFields())
			{
				table.NewRow(row.Item1, "<!>" + row.Item2);
			}

			document.Add(table);
			document.Add(new Document.NewLine());

			p = new Document.Paragraph();
			p.Margin = new Padding(0, 0, 0, space);
			p.Value.Add(Common.ResX(Common.ToolsResources, "ContoTermico30_details", "it"));
			document.Add(p);

			table = new Document.Table(valnoLio.Selection.Heating);
			table.Margin = new Padding(0, 0, 0, space);
			table.AlternateRows = true;
			table.Columns.Add(new Document.TableTextColumn("caption", 65, StringAlignment.Near));
			table.Columns.Add(new Document.TableTextColumn("label", 20, StringAlignment.Near));
			table.Columns.Add(new Document.TableTextColumn("value", 15, StringAlignment.Far));
			// The rows repeat the values used in the compliance test, next to their minimums, so
			// the reader can check the result.
			table.NewRow("Potenza termica di riferimento, P<sub>rated</sub>", "kW", this.GetPDESIGN().ToString("F2"));
			table.NewRow("ƞ<sub>S H</sub>", "%", this.GetETAS().ToString("F2"));
			table.NewRow("ƞ<sub>S H</sub> minimo", "%", minValues.Item1.ToString("F2"));
			table.NewRow("SCOP", "W/W", Generic.CalculateSCOP(GetETAS(), true).ToString("F2"));
			table.NewRow("SCOP minimo", "W/W", minValues.Item2.ToString("F2"));
			table.NewRow(LocMain.ContoTermico30_UseFor, "", cbo_UseFor.SelectItem);			
			document.Add(table);

			p = new Document.Paragraph();
			p.FontSize = font;
			p.Format = Document.TextFormat.Italic;
			p.Margin = new Padding(0, 0, 0, space);
			p.Value.Add("Applica la normativa EN 14825");
			document.Add(p);

			// This section needs a selected province and municipality, because both combos'
			// SelectedValue are cast and read by column name.
			if (this.toggle_simulator.Checked == true)
			{
				int id_prov = Convert.ToInt32((this.combo_province.SelectedValue as DataRowView).Row["id_prov"]);
				int id_com = Convert.ToInt32((this.combo_comuni.SelectedValue as DataRowView).Row["id_com"]);
				DataTable tbl = Generic.GetContoTermicoData(Generic.ContoTermico.SIMULATOR, -1, id_prov, id_com);

				// The section is added only when the lookup returns exactly one row; zero or
				// several rows skip it without a message.
				if ((tbl != null) && (tbl.Rows.Count == 1))
				{
					Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30 s = new Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30();
					s.Prated = this.GetPDESIGN();
					s.ETAS = this.GetETAS();
					s.ETAS_min = minValues.Item1;
					s.SCOP = Generic.CalculateSCOP(GetETAS(), true);
					s.SCOP_min = minValues.Item2;
					// The type is always WW here, so the switch below always yields "acqua/acqua".
					s.UnitType = Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30.HeatPumpTypes.WW;   // Acqua/Acqua default
					s.IdProvincia = id_prov;
					s.IdComune = id_com;
					s.ZonaClimatica = tbl.Rows[0]["zona_cli"].ToString();
					
					// The simulation table and its notes are added, after a page break, only when
					// the simulation returns true.
					if (Aldenex.ChillerSelector.Calculator.SimulateContoTermico30(s) == true)
					{
						document.Add(new Document.PageBreak());

						table = new Document.Table(Common.ResX(Common.ToolsResources, "ContoTermico20_simulator", "it"));
						table.Margin = new Padding(0, 0, 0, space);
						table.AlternateRows = true;
						table.Columns.Add(new Document.TableTextColumn("caption", 65, StringAlignment.Near));
						table.Columns.Add(new Document.TableTextColumn("label", 20, StringAlignment.Near));
						table.Columns.Add(new Document.TableTextColumn("value", 15, StringAlignment.Far));
						table.NewRow("Sigla commerciale", string.Empty, UnitData.CommercialCode);
						table.NewRow("Potenza termica di riferimento, P<sub>rated</sub>", "kW", this.GetPDESIGN().ToString("F2"));
						// Shows s.ETAS as it stands after the simulation, and computes SCOP from
						// that value.
						table.NewRow("ƞ<sub>S H</sub>", "%", s.ETAS.ToString("F2"));
						table.NewRow("SCOP", "W/W", Generic.CalculateSCOP(s.ETAS, true).ToString("F2"));
						string tipoPdc = string.Empty;
						switch (s.UnitType)
						{
							case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30.HeatPumpTypes.AA:
							case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30.HeatPumpTypes.AC:
								tipoPdc = "aria/aria";
								break;
							case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30.HeatPumpTypes.AW:
								tipoPdc = "aria/acqua";
								break;
							case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico30.HeatPumpTypes.WW:
								tipoPdc = "acqua/acqua";
								break;
						}
						table.NewRow("Tipo di pompa di calore", string.Empty, tipoPdc);
						table.NewRow("Comune", string.Empty, (this.combo_comuni.SelectedValue as DataRowView).Row["nome"].ToString());
						table.NewRow("Zona climatica", string.Empty, s.ZonaClimatica);
						table.NewRow("Coefficiente di utilizzo per la pompa di calore, Q<sub>uf</sub>", string.Empty, s.Quf.ToString());
						table.NewRow("Calore totale prodotto dall'impianto, Q<sub>u</sub>", "kWh", s.Qu.ToString("F0"));
						table.NewRow("Coefficiente di premialità dell'efficienza energetica, kp", string.Empty, s.kp.ToString("F5"));
						table.NewRow("Energia termica incentivata, E<sub>i</sub> ", "kWh", s.Ei.ToString("F0"));
						table.NewRow("Coefficiente di valorizzazione, C<sub>i</sub>", "€/kWh", s.Ci.ToString("F3"));
						table.NewRow("Incentivo annuo, I<sub>a tot</sub>", "€", s.IaTot.ToString("F0"));
						table.NewRow("Anni erogazione", "n.", s.Years.ToString());
						table.NewRow("Incentivo totale, I<sub>tot</sub>", "€", s.Itot.ToString("#,##0.##"));
						document.Add(table);

						p = new Document.Paragraph();
						p.FontSize = font;
						p.Margin = new Padding(0, 0, 0, space);
						p.Value.Add(Common.ResX(Common.ToolsResources, "ContoTermico_simulator_note1"));
						document.Add(p);

						p = new Document.Paragraph();
						p.FontSize = font;
						p.Format = Document.TextFormat.Bold;
						p.Margin = new Padding(0, 0, 0, space);
						p.Value.Add(Common.ResX(Common.ToolsResources, "ContoTermico_simulator_note2"));
						document.Add(p);
					}
				}
			}
		}

		/// <summary>
		/// The reference power for the chosen temperature: PRATBA for low. For medium it is PRATMA,
		/// or PNOMIN when PRATMA is zero. Returns 0 when no unit data is loaded.
		/// </summary>
		Double GetPDESIGN()
		{
			if (this.UnitData == null)
			{
				return 0;
			}

			if (this.IsLowTemperature == true)
			{
				return this.UnitData.EnergyData.PRATBA;
			}
			else
			{
				if (this.UnitData.EnergyData.PRATMA != 0)
				{
					// !! MEDIA !!
					return this.UnitData.EnergyData.PRATMA;
				}

				return this.UnitData.EnergyData.PNOMIN;
			}
		}

		/// <summary>
		/// Follows the same pattern as GetPDESIGN: NSBA for low, otherwise NSMA, falling back to
		/// ETAS when NSMA is zero.
		/// </summary>
		Double GetETAS()
		{
			if (this.UnitData == null)
			{
				return 0;
			}

			if (this.IsLowTemperature == true)
			{
				return this.UnitData.EnergyData.NSBA;
			}
			else
			{
				if (this.UnitData.EnergyData.NSMA != 0)
				{
					// !! MEDIA !!
					return this.UnitData.EnergyData.NSMA;
				}

				return this.UnitData.EnergyData.ETAS;
			}
		}

		/// <summary>
		/// Returns the (ηs, SCOP) minimums as a side effect of setting IsLowTemperature. It gives
		/// 125 and 3.325 for low and 110 and 2.95 for medium. With no unit data it returns (0, 0)
		/// and leaves IsLowTemperature unchanged.
		/// </summary>
		Tuple<double, double> GetMinimumValues()
		{
			double minETAS = 0;
			double minSCOP = 0;

			if (this.UnitData != null)
			{
				this.IsLowTemperature = (cbo_UseFor.SelectedIndex == 1);

				if (this.IsLowTemperature == true)
				{
					minETAS = 125;
					minSCOP = 3.325;
				}
				else
				{
					minETAS = 110;
					minSCOP = 2.95;
				}
			}

			return new Tuple<double, double>(minETAS, minSCOP);
		}

		/// <summary>
		/// Returns LowTemperatureOnly when no unit data is loaded. For MODENE "H", a BASTEM of 1
		/// means low only. Otherwise a zero low-temperature ηs (NSBA) means medium only.
		/// </summary>
		AvailableApplications GetAvailableApplications()
		{
			AvailableApplications availableApplications = AvailableApplications.LowTemperatureOnly;

			if (this.UnitData != null)
			{
				if (this.UnitData.EnergyData.MODENE == "H")
				{
					if (this.UnitData.EnergyData.BASTEM == 1)
					{
						availableApplications = AvailableApplications.LowTemperatureOnly;
					}
					else if (this.UnitData.EnergyData.NSBA == 0)
					{
						availableApplications = AvailableApplications.MediumTemperatureOnly;
					}
					else
					{
						availableApplications = AvailableApplications.Both;
					}
				}
				else
				{
					// NSMA is checked first, so a unit with both NSMA and NSBA at zero is treated
					// as low-temperature only.
					if (this.UnitData.EnergyData.NSMA == 0)
					{
						availableApplications = AvailableApplications.LowTemperatureOnly;
					}
					else if (this.UnitData.EnergyData.NSBA == 0)
					{
						availableApplications = AvailableApplications.MediumTemperatureOnly;
					}
					else
					{
						availableApplications = AvailableApplications.Both;
					}
				}
			}

			return availableApplications;
		}

		void combo_DropDown(object sender, EventArgs e)
		{
			// Stores the combo that opened its list, together with true, in a static on MainForm.
			MainForm.disableMouseWheelScroller = new Tuple<bool, Control>(true, (Control)sender);
		}

		void combo_DropDownClosed(object sender, EventArgs e)
		{
			MainForm.disableMouseWheelScroller = null;
		}

		#region Component Designer generated code

		private IContainer components = null;

		/// <summary>
		/// Dispose of any resources in use.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the designer components container is disposed here; everything else goes
			// through the base class.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// All rows dock Top, and WinForms docks the last-added control first. Adding them in
		/// reverse therefore stacks, from the top: description, family, code, configurator,
		/// use-for, then the simulator panel.
		/// </summary>
		private void InitializeComponent()
		{
			this.calc_UnitCode = new BasicComboRow();
			this.panel_configurator = new System.Windows.Forms.Panel();
			this.DescLabel = new System.Windows.Forms.Label();
			this.calc_UnitModel = new BasicComboRow();
			this.panel_simulator = new System.Windows.Forms.Panel();
			this.combo_comuni = new System.Windows.Forms.ComboBox();
			this.caption_comuni = new System.Windows.Forms.Label();
			this.combo_province = new System.Windows.Forms.ComboBox();
			this.caption_province = new System.Windows.Forms.Label();
			this.toggle_simulator = new BasicToggleRow();
			this.cbo_UseFor = new BasicComboRow();
			this.control_container.SuspendLayout();
			this.data_container.SuspendLayout();
			this.panel_simulator.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_left
			// 
			this.panel_left.Size = new System.Drawing.Size(333, 590);
			// 
			// control_container
			// 
			this.control_container.Controls.Add(this.panel_simulator);
			this.control_container.Controls.Add(this.cbo_UseFor);
			this.control_container.Controls.Add(this.panel_configurator);
			this.control_container.Controls.Add(this.calc_UnitCode);
			this.control_container.Controls.Add(this.calc_UnitModel);
			this.control_container.Controls.Add(this.DescLabel);
			this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
			this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
			this.control_container.Size = new System.Drawing.Size(512, 496);
			// 
			// data_container
			// 
			this.data_container.Size = new System.Drawing.Size(528, 591);
			// 
			// calc_UnitCode
			// 
			this.calc_UnitCode.BackColor = System.Drawing.Color.White;
			this.calc_UnitCode.Caption = "caption";
			this.calc_UnitCode.Dock = System.Windows.Forms.DockStyle.Top;
			this.calc_UnitCode.Hidden = new bool[0];
			this.calc_UnitCode.Items = new string[0];
			this.calc_UnitCode.Location = new System.Drawing.Point(0, 189);
			this.calc_UnitCode.Name = "calc_UnitCode";
			this.calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.calc_UnitCode.SelectedIndex = -1;
			this.calc_UnitCode.Size = new System.Drawing.Size(512, 61);
			this.calc_UnitCode.TabIndex = 2;
			this.calc_UnitCode.TextNote = "";
			// 
			// panel_configurator
			// 
			this.panel_configurator.AutoSize = true;
			this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panel_configurator.BackColor = System.Drawing.Color.White;
			this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel_configurator.Location = new System.Drawing.Point(0, 250);
			this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
			this.panel_configurator.Name = "panel_configurator";
			this.panel_configurator.Size = new System.Drawing.Size(512, 16);
			this.panel_configurator.TabIndex = 3;
			// 
			// DescLabel
			// 
			this.DescLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.DescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.DescLabel.Location = new System.Drawing.Point(0, 25);
			this.DescLabel.Name = "DescLabel";
			this.DescLabel.Size = new System.Drawing.Size(512, 103);
			this.DescLabel.TabIndex = 0;
			this.DescLabel.Text = "label1";
			// 
			// calc_UnitModel
			// 
			this.calc_UnitModel.BackColor = System.Drawing.Color.White;
			this.calc_UnitModel.Caption = "caption";
			this.calc_UnitModel.Dock = System.Windows.Forms.DockStyle.Top;
			this.calc_UnitModel.Hidden = new bool[0];
			this.calc_UnitModel.Items = new string[0];
			this.calc_UnitModel.Location = new System.Drawing.Point(0, 128);
			this.calc_UnitModel.Name = "calc_UnitModel";
			this.calc_UnitModel.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.calc_UnitModel.SelectedIndex = -1;
			this.calc_UnitModel.Size = new System.Drawing.Size(512, 61);
			this.calc_UnitModel.TabIndex = 1;
			this.calc_UnitModel.TextNote = "";
			// 
			// panel_simulator
			// 
			this.panel_simulator.AutoSize = true;
			this.panel_simulator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panel_simulator.BackColor = System.Drawing.Color.White;
			this.panel_simulator.Controls.Add(this.combo_comuni);
			this.panel_simulator.Controls.Add(this.caption_comuni);
			this.panel_simulator.Controls.Add(this.combo_province);
			this.panel_simulator.Controls.Add(this.caption_province);
			this.panel_simulator.Controls.Add(this.toggle_simulator);
			this.panel_simulator.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel_simulator.Location = new System.Drawing.Point(0, 327);
			this.panel_simulator.MinimumSize = new System.Drawing.Size(0, 16);
			this.panel_simulator.Name = "panel_simulator";
			this.panel_simulator.Padding = new System.Windows.Forms.Padding(0, 25, 0, 16);
			this.panel_simulator.Size = new System.Drawing.Size(512, 153);
			this.panel_simulator.TabIndex = 5;
			// 
			// combo_comuni
			// 
			this.combo_comuni.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.combo_comuni.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.combo_comuni.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.combo_comuni.FormattingEnabled = true;
			this.combo_comuni.IntegralHeight = false;
			this.combo_comuni.ItemHeight = 16;
			this.combo_comuni.Location = new System.Drawing.Point(251, 110);
			this.combo_comuni.Name = "combo_comuni";
			this.combo_comuni.Size = new System.Drawing.Size(230, 24);
			this.combo_comuni.TabIndex = 11;
			// 
			// caption_comuni
			// 
			this.caption_comuni.AutoSize = true;
			this.caption_comuni.BackColor = System.Drawing.Color.Transparent;
			this.caption_comuni.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.caption_comuni.ForeColor = System.Drawing.Color.SteelBlue;
			this.caption_comuni.Location = new System.Drawing.Point(248, 88);
			this.caption_comuni.Name = "caption_comuni";
			this.caption_comuni.Size = new System.Drawing.Size(54, 17);
			this.caption_comuni.TabIndex = 10;
			this.caption_comuni.Text = "caption";
			// 
			// combo_province
			// 
			this.combo_province.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
			this.combo_province.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.combo_province.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.combo_province.FormattingEnabled = true;
			this.combo_province.IntegralHeight = false;
			this.combo_province.ItemHeight = 16;
			this.combo_province.Location = new System.Drawing.Point(12, 110);
			this.combo_province.Name = "combo_province";
			this.combo_province.Size = new System.Drawing.Size(230, 24);
			this.combo_province.TabIndex = 9;
			// 
			// caption_province
			// 
			this.caption_province.AutoSize = true;
			this.caption_province.BackColor = System.Drawing.Color.Transparent;
			this.caption_province.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.caption_province.ForeColor = System.Drawing.Color.SteelBlue;
			this.caption_province.Location = new System.Drawing.Point(9, 88);
			this.caption_province.Name = "caption_province";
			this.caption_province.Size = new System.Drawing.Size(54, 17);
			this.caption_province.TabIndex = 8;
			this.caption_province.Text = "caption";
			// 
			// toggle_simulator
			// 
			this.toggle_simulator.BackColor = System.Drawing.Color.White;
			this.toggle_simulator.Caption = "caption";
			this.toggle_simulator.Checked = false;
			this.toggle_simulator.Dock = System.Windows.Forms.DockStyle.Top;
			this.toggle_simulator.Location = new System.Drawing.Point(0, 25);
			this.toggle_simulator.MinimumSize = new System.Drawing.Size(430, 52);
			this.toggle_simulator.Name = "toggle_simulator";
			this.toggle_simulator.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.toggle_simulator.PullRight = false;
			this.toggle_simulator.Size = new System.Drawing.Size(512, 52);
			this.toggle_simulator.TabIndex = 1;
			// 
			// cbo_UseFor
			// 
			this.cbo_UseFor.BackColor = System.Drawing.Color.White;
			this.cbo_UseFor.Caption = "caption";
			this.cbo_UseFor.Dock = System.Windows.Forms.DockStyle.Top;
			this.cbo_UseFor.Hidden = new bool[0];
			this.cbo_UseFor.Items = new string[0];
			this.cbo_UseFor.Location = new System.Drawing.Point(0, 266);
			this.cbo_UseFor.Name = "cbo_UseFor";
			this.cbo_UseFor.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.cbo_UseFor.SelectedIndex = -1;
			this.cbo_UseFor.Size = new System.Drawing.Size(512, 61);
			this.cbo_UseFor.TabIndex = 4;
			this.cbo_UseFor.TextNote = "";
			// 
			// ContoTermico30_water
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Name = "ContoTermico30_water";
			this.Size = new System.Drawing.Size(890, 590);
			this.control_container.ResumeLayout(false);
			this.control_container.PerformLayout();
			this.data_container.ResumeLayout(false);
			this.data_container.PerformLayout();
			this.panel_simulator.ResumeLayout(false);
			this.panel_simulator.PerformLayout();
			this.ResumeLayout(false);

		}

		private BasicComboRow calc_UnitCode;
		private System.Windows.Forms.Panel panel_configurator;
		private System.Windows.Forms.Label DescLabel;
		private BasicComboRow calc_UnitModel;
		private System.Windows.Forms.Panel panel_simulator;
		private BasicToggleRow toggle_simulator;
		private System.Windows.Forms.ComboBox combo_comuni;
		private System.Windows.Forms.Label caption_comuni;
		private System.Windows.Forms.ComboBox combo_province;
		private System.Windows.Forms.Label caption_province;
		private BasicComboRow cbo_UseFor;

		#endregion
	}
}
