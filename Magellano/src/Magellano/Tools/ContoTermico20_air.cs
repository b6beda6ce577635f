/*
 * Builds a manufacturer declaration for an air-to-water heat pump, checking its heating COP
 * against a minimum, with an optional incentive simulation. The user picks a catalog unit,
 * configures it, and presses Calculate. Calculate fills fixed operating conditions, runs a
 * calculator created by reflection, and rejects failed or oversized results. It then renders a
 * document in a new results panel whose save, mail and print buttons call back into the same
 * handler. UpdateCode must run before Calculate, because it creates config and uCalc. UnitData and
 * result_document are replaced on each Calculate and read by every later step and export.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using static Aldenex.ChillerSelector.glycolData;
using Selection.air_to_water;

namespace Magellano.Tools
{
    /// <summary>
    /// The same BottomButtons_Click handler is attached to this panel and to every results panel it
    /// opens. One switch therefore serves Calculate here and save, mail and print there.
    /// </summary>
    public class ContoTermico20_air : BackPanel
    {
        /// <summary>
        /// Recreated on every unit-code change. Its UnitCode, CommercialCode, fields and engine
        /// feed both the calculation and the unit table of the report.
        /// </summary>
        private ConfigBuilder config;
        /// <summary>
        /// Replaced by a new instance on each Calculate. It carries the inputs from
        /// SetOperatingData and the results from uCalc, and those results are read by
        /// BuildDocument, IsInverter, GetMinimumCOP and the export branches.
        /// </summary>
        private Aldenex.ChillerSelector.Calculator.sAWchiller UnitData;
        /// <summary>
        /// Created by reflection from the selected unit code and initialised with config.engine in
        /// UpdateCode, which must happen before GetUnitData is called.
        /// </summary>
        private _Base uCalc;
        /// <summary>
        /// The document last built by buildResults. The save, mail and print branches all export
        /// this instance, so they reflect the most recent Calculate.
        /// </summary>
        private PageDocument.Document result_document;
        /// <summary>
        /// Results panel opened by Calculate. buildResults does nothing while it is null, so it has
        /// to be assigned first.
        /// </summary>
        private BackPanel show_results;

        private System.ComponentModel.IContainer components = null;
        private BasicComboRow calc_UnitCode;
        private System.Windows.Forms.Panel panel_configurator;
        private System.Windows.Forms.Label DescLabel;
        private System.Windows.Forms.Panel panel_simulator;
        private BasicToggleRow toggle_simulator;
        /// <summary>
        /// The province and municipality combos are bound to DataTables without a ValueMember, so
        /// SelectedValue returns the whole DataRowView. The casts in the province handler and in
        /// BuildDocument depend on this.
        /// </summary>
        private System.Windows.Forms.ComboBox combo_province;
        private System.Windows.Forms.Label caption_province;
        private System.Windows.Forms.ComboBox combo_comuni;
        private System.Windows.Forms.Label caption_comuni;

        /// <summary>
        /// Only the Calculate button is shown until a results panel is opened. Clicks arrive
        /// through the ClickedButton event rather than through a direct override.
        /// </summary>
        public ContoTermico20_air()
        {
            this.InitializeComponent();
            this.ShowButtons = BackPanel.BottomButtons.Calculate;

            this.ClickedButton += this.BottomButtons_Click;
        }

        protected override void OnLoad(EventArgs e)
        {
            Common.ApplyResourceToControl(zentaVio.Generic.ResourceManagers.UserInterface, this.control_container);

            this.DescLabel.Text = Common.ResX(zentaVio.Generic.ResourceManagers.Messages, "ContoTermico20_desc", "it");
            this.toggle_simulator.Caption = Common.ResX(zentaVio.Generic.ResourceManagers.Messages, "ContoTermico_simulator", "it");
            this.caption_province.Text = Common.ResX(zentaVio.Generic.ResourceManagers.Messages, "ContoTermico_province", "it");
            this.caption_comuni.Text = Common.ResX(zentaVio.Generic.ResourceManagers.Messages, "ContoTermico_comuni", "it");

            this.calc_UnitCode.Text = valnoLio.LocMain.UnitCode;
            this.BottomButtonTextChange(BackPanel.BottomButtons.Calculate, valnoLio.LocMain.SelLabel_Check, null);

            // Handlers are attached before the unit list is set up and before the province
            // DataSource is bound. Any selection change raised while those lists fill can
            // therefore already reach UpdateCode and Combo_province_SelectedIndexChanged.
            this.calc_UnitCode.ItemChanged += this.UpdateCode;
            this.combo_province.SelectedIndexChanged += this.Combo_province_SelectedIndexChanged;
            this.combo_province.DropDown += this.combo_DropDown;
            this.combo_province.DropDownClosed += this.combo_DropDownClosed;
            this.combo_comuni.DropDown += this.combo_DropDown;
            this.combo_comuni.DropDownClosed += this.combo_DropDownClosed;

            /// Setup Unit
            DataTable dtAir = zentaVio.Generic.GetCatalogData("UNITLIST_NO-OOP", "air_heatpump");
            // Multifunction units are merged into the heat-pump table so both kinds appear in one
            // list. When the heat-pump table is null, the unit combo stays empty and no
            // configuration is ever built.
            DataTable dtMulti = zentaVio.Generic.GetCatalogData("UNITLIST_NO-OOP", "air_multifunction");
            if (dtAir != null)
            {
                List<string> labels = new List<string>();
                List<object> values = new List<object>();

                if (dtMulti != null)
                {
                    // Rows are copied through ItemArray, which assigns values by column position.
                    // The multifunction table must therefore share the column order of the
                    // heat-pump table.
                    foreach (DataRow row in dtMulti.Rows)
                        // Escludo _UP perchè non ha curve e risultati separati rispetto alla versione _LT
                        if (!row["Code"].ToString().Contains("_UP"))
                            dtAir.Rows.Add(row.ItemArray);

                    // The sort is applied to the default view only when rows were merged. It
                    // affects the enumeration below but not the underlying row order.
                    dtAir.DefaultView.Sort = "ShortName";
                }

                // Escludo NLC fin quando non scopro cos' è!!
                dtAir.DefaultView.RowFilter = "Code NOT LIKE 'NLC%'";

                // Enumerating DefaultView applies both the sort and the code filter. IsSelectable
                // drops further codes, and labels and values are appended together so their
                // indexes stay paired.
                foreach (DataRowView row in dtAir.DefaultView)
                    if (zentaVio.Generic.IsSelectable(row["Code"].ToString()))
                    {
                        labels.Add(row["FullName"].ToString());
                        values.Add(row["Code"].ToString());
                    }

                // Setup is given index 0, so the first listed unit is selected initially.
                this.calc_UnitCode.Setup(labels.ToArray(), values.ToArray(), 0);
            }

            // Combo Province Italiane
            this.combo_province.DataSource = zentaVio.Generic.GetContoTermicoData(zentaVio.Generic.ContoTermico.checkProvince);
            // Only the name column is displayed. The row ids are still read from the selected
            // DataRowView.
            this.combo_province.DisplayMember = "nome";

            base.OnLoad(e);
        }

        /// <summary>
        /// Reads config, so it is only valid after UpdateCode has run at least once.
        /// </summary>
        private bool isPolyvalent { get { return zentaVio.Generic.GetSubType(this.config.UnitCode) == "air_multifunction"; } }

        /// <summary>
        /// Rebuilds the configurator and the calculator for the newly selected code. Any earlier
        /// results panel keeps its own document.
        /// </summary>
        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            string code = this.calc_UnitCode.SelectedValue.ToString();

            // The previous configurator is disposed before its replacement is docked into the
            // emptied panel.
            if (this.config != null)
                this.config.Dispose();

            this.config = new ConfigBuilder(code);
            this.config.Dock = DockStyle.Top;

            this.panel_configurator.Controls.Clear();
            this.panel_configurator.Controls.Add(this.config);

            // The calculator type name is the namespace prefix plus the code with ".UE" removed.
            // For example, a code "ABC_10.UE" resolves to Selection.air_to_water.ABC_10, which
            // must exist in the same assembly as the catalog helper class.
            Assembly assembly = typeof(zentaVio.Generic).Assembly;
            this.uCalc = (_Base)assembly.CreateInstance(string.Concat("Selection.air_to_water.", code.Replace(".UE", "")));

            // Binds the calculator to the configurator's engine, so later calculations use the
            // options chosen there.
            this.uCalc.Init(this.config.engine);
        }

        /// <summary>
        /// Reads the province id positionally from the second column of the selected row. It then
        /// rebinds the municipality combo to that province's cities, so combo_comuni always follows
        /// the current province.
        /// </summary>
        private void Combo_province_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataRowView dataRowView = this.combo_province.SelectedValue as DataRowView;
            int id_regione = Convert.ToInt32(dataRowView.Row.ItemArray[0]);
            int id_provincia = Convert.ToInt32(dataRowView.Row.ItemArray[1]);

            this.combo_comuni.DataSource = zentaVio.Generic.GetContoTermicoData(zentaVio.Generic.ContoTermico.listCities,
    -1, id_provincia, -1);
            this.combo_comuni.DisplayMember = "nome";
        }

        /// <summary>
        /// A disabled sender returns at once. Because Calculate disables its button until it
        /// finishes or fails, repeated clicks cannot start a second run.
        /// </summary>
        private void BottomButtons_Click(object sender, BackPanel.ButtonsArgs e)
        {
            Control ThisControl = (Control)sender;
            if (!ThisControl.Enabled)
                return;

            switch (e.FiredButton)
            {
                case BackPanel.BottomButtons.SaveToDisk:
                    e.handled = true;

                    SaveFileDialog SaveDialog = new SaveFileDialog();
                    // Slashes in the commercial code become hyphens for the default file name. For
                    // example, "X/Y" gives "ContoTermico20 X-Y".
                    SaveDialog.FileName = "ContoTermico20 " + this.UnitData.CommercialCode.Replace("/", "-");
                    SaveDialog.DefaultExt = "pdf";
                    SaveDialog.Filter = "Adobe PDF (*.pdf)|*.pdf" + "|" +
                        "Rich Text Format (*.rtf)|*.rtf";
                    // Show save file dialog box
                    if (SaveDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        Cursor = Cursors.WaitCursor;
                        // FilterIndex is one-based and follows the order of the Filter entries: 1
                        // is PDF and 2 is RTF.
                        switch (SaveDialog.FilterIndex)
                        {
                            // Save   
                            case 1: Common.SavePDF(SaveDialog.FileName, UnitData.CommercialCode, this.result_document); break;
                            // Export 
                            case 2: Common.SaveRTF(SaveDialog.FileName, UnitData.CommercialCode, this.result_document); break;
                            // Export 
                            case 3: Common.SaveXLS(SaveDialog.FileName, UnitData.CommercialCode, this.result_document); break;
                        }
                        Cursor = Cursors.Default;
                    }

                    break;

                case BackPanel.BottomButtons.SendViaMail:
                    e.handled = true;
                    // Sends the current result_document. Nothing is recalculated.
                    Common.SendViaMail(UnitData.CommercialCode, this.result_document, null);
                    break;

                // Renders a PDF into memory and passes the stream back through e.Data only when
                // rendering succeeds. e.handled is left unset here.
                case BackPanel.BottomButtons.Print:

                    System.IO.MemoryStream _memStream = new System.IO.MemoryStream();
                    if (Common.SavePDF(_memStream, false, UnitData.CommercialCode, this.result_document))
                        e.Data = _memStream;
                    break;

                // Every exit path below restores the default cursor and re-enables the button that
                // started the run.
                case BackPanel.BottomButtons.Calculate:
                    ThisControl.Enabled = false;
                    e.handled = true;
                    this.Cursor = Cursors.WaitCursor;

                    // UnitCode must be set on the new UnitData before SetOperatingData runs,
                    // because that method checks the fan-duct option on this.UnitData.UnitCode.
                    this.UnitData = new Aldenex.ChillerSelector.Calculator.sAWchiller();
                    this.UnitData.UnitCode = this.config.UnitCode;
                    this.UnitData.CommercialCode = this.config.CommercialCode;
                    this.SetOperatingData(this.UnitData);

                    bool check;
                    // The data is passed by ref, so the calculator may replace the instance this
                    // panel keeps. The boolean result says whether a valid selection was produced.
                    check = this.uCalc.GetUnitData(ref this.UnitData, true);

                    // Se non ha selezionato nulla inoltre c'è un errore di tipo portata fuori dai limiti, 
                    // ritento al calcolo disabilitando il controllo sulla portate in quanto potremmo avere
                    // la necessità di verificare l'effettivo output in termini di merito energetico.
                    if (!check && zentaVio.MySession.Current.User.IsFunzionario())
                    {
                        // The failed result is accepted as it is, without recalculating, only when
                        // every message code is in this set. For example, messages [6, 12] give 2
                        // of 2 and pass with a warning, while [6, 3] give 1 of 2 and stay
                        // rejected. An empty message list also passes, since 0 equals 0.
                        int[] codici = { 6, 12, 10, 16 };
                        if (this.UnitData.Messages.Where(o => codici.Contains((int)o.message)).ToArray().Length == this.UnitData.Messages.Count)
                        {
                            check = true;
                            this.Cursor = Cursors.Default;
                            MessageBox.Show(this.FindForm(), "Attenzione! La portata dell'acqua è fuori dai limiti dello scambiatore e/o della pompa.",
                                valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            ThisControl.Enabled = true;
                        }
                    }

                    // Lists the translated error text for every message under the no-selection
                    // notice and stops without opening a results panel.
                    if (!check)
                    {
                        this.Cursor = Cursors.Default;

                        MessageBox.Show(this.FindForm(), valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine + String.Join(Environment.NewLine, Common.GetErrorText(this.UnitData.Messages).ToArray()),
                            valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        ThisControl.Enabled = true;
                        return;
                    }

                    // Units whose heating capacity is above 2,000,000 get the negative declaration
                    // text as a warning and no document. Exactly 2,000,000 still passes.
                    if (this.UnitData.Results.Heating.Capacity > 2000000)
                    {
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(this.FindForm(), string.Format(
                            Common.ResX(zentaVio.Generic.ResourceManagers.Messages, "ContoTermico20_NO", "it"), UnitData.CommercialCode),
                            valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        ThisControl.Enabled = true;
                        return;
                    }

                    // For multifunction units with application value "2", the Heating slot is
                    // pointed at the FreeCooling results. The COP check, the heating table and the
                    // simulation then all read the free-cooling data.
                    if (this.isPolyvalent && this.config.IsValue("application", "2"))
                        this.UnitData.Results.Heating = this.UnitData.Results.FreeCooling;

                    // Mostro pannello dei risultati
                    this.show_results = new BackPanel();
                    this.show_results.Title = this.UnitData.CommercialCode;
                    this.show_results.ShowButtons = BottomButtons.SaveToDisk | BottomButtons.SendViaMail | BackPanel.BottomButtons.Print;
                    this.show_results.ClickedButton += this.BottomButtons_Click;
                    this.show_results.Tag = this;

                    // Must follow the show_results assignment, because buildResults returns early
                    // when it is null.
                    this.buildResults();

                    this.Cursor = Cursors.Default;
                    this.show_results.Show(this.Parent);
                    ThisControl.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Builds a fresh document and replaces the results panel contents with a renderer filling
        /// the panel. The document is kept in result_document for the export buttons.
        /// </summary>
        private void buildResults()
        {
            if (this.show_results == null)
                return;

            this.result_document = new PageDocument.Document();
            this.BuildDocument(this.result_document);

            PageDocument.Renderers.WinFormRenderer2 Visual = new PageDocument.Renderers.WinFormRenderer2();
            Control Renderer = Visual.Render(this.result_document, null);
            Renderer.Dock = DockStyle.Fill;

            this.show_results.Clear();
            this.show_results.Add(Renderer);
            // Resizing is done after the renderer has been added to the results panel.
            Visual.ResizeControls();
        }

        /// <summary>
        /// Sets fixed rating conditions for every mode before calculation. It reads the unit code
        /// from this.UnitData, so callers must pass that same instance after its UnitCode has been
        /// set.
        /// </summary>
        private void SetOperatingData(Aldenex.ChillerSelector.Calculator.sAWchiller unitDS)
        {
            unitDS.Description = String.Empty;
            unitDS.CalculationRule = zentaVio.MySession.Current.whichEN14511;
            unitDS.Results.SoundPressureDistance = 0;

            // Setting Pressione Statica (solo per i condensati ad aria)
            if (zentaVio.Generic.HasFanDuctable(this.UnitData.UnitCode))
            {
                // Ductable fan units request 250 of available pressure, or 120 for codes starting
                // with "CL_". All other units request 0.
                unitDS.Results.FanRequestedAvailablePressure = 250;
                if (this.UnitData.UnitCode.StartsWith("CL_"))
                    unitDS.Results.FanRequestedAvailablePressure = 120;
            }
            else
                unitDS.Results.FanRequestedAvailablePressure = 0;

            this.uCalc.hasOptionalXP10 = false;

            /// RAFFRESCAMENTO CLIENTE 
            unitDS.Results.Cooling = new Aldenex.ChillerSelector.Calculator.AirToWaterResults.Data();
            // Cooling and partial recovery are calculated only for multifunction units, while
            // heating is always calculated. Each mode's ThermalStep equals outlet minus inlet: 12
            // to 7 is 5, 30 to 35 is 5, and 40 to 45 is 5.
            unitDS.Results.Cooling.ToDo = this.isPolyvalent; // Per non unità polivalenti, rifiutiamo l'analisi del condizionamento
            unitDS.Results.Cooling.AirExchanger.DryTemperature = 35;
            unitDS.Results.Cooling.WaterExchanger.InletTemperature = 12;
            unitDS.Results.Cooling.WaterExchanger.OutletTemperature = 7;
            unitDS.Results.Cooling.WaterExchanger.ThermalStep = 5;
            unitDS.Results.Cooling.WaterExchanger.Flow_no_glycol = 0;
            unitDS.Results.Cooling.WaterExchanger.GlycolType = GlycolType.Water;
            unitDS.Results.Cooling.WaterExchanger.Glycol = 0;
            unitDS.Results.Cooling.WaterExchanger.Fouling = 0;
            unitDS.Results.HeightASL = 0;
            unitDS.Results.LowAirTemperature = 5;
            unitDS.Results.Cooling.WaterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.ForceFlow;
            unitDS.Results.Cooling.PartLoadData.Clear();

            /// FREECOOLING 
            unitDS.Results.FreeCooling = new Aldenex.ChillerSelector.Calculator.AirToWaterResults.Data();
            unitDS.Results.FreeCooling.ToDo = false;

            /// RISCALDAMENTO
            unitDS.Results.Heating = new Aldenex.ChillerSelector.Calculator.AirToWaterResults.Data();
            unitDS.Results.Heating.ToDo = true;
            unitDS.Results.Heating.AirExchanger.DryTemperature = 7;
            unitDS.Results.Heating.AirExchanger.WetTemperature = 6;
            unitDS.Results.Heating.WaterExchanger.InletTemperature = 30;
            unitDS.Results.Heating.WaterExchanger.OutletTemperature = 35;
            unitDS.Results.Heating.WaterExchanger.ThermalStep = 5;
            unitDS.Results.Heating.WaterExchanger.Flow_no_glycol = 0;
            unitDS.Results.Heating.WaterExchanger.GlycolType = GlycolType.Water;
            unitDS.Results.Heating.WaterExchanger.Glycol = 0;
            unitDS.Results.Heating.WaterExchanger.Fouling = 0;
            unitDS.Results.Heating.WaterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.ForceFlow;
            unitDS.Results.Heating.PartLoadData.Clear();

            /// RECUPERO PARZIALE 
            unitDS.Results.Recovery = new Aldenex.ChillerSelector.Calculator.AirToWaterResults.Data();
            unitDS.Results.Recovery.ToDo = this.isPolyvalent; // Per non unità polivalenti, rifiutiamo l'analisi del condizionamento
            unitDS.Results.Recovery.AirExchanger.DryTemperature = 7;
            unitDS.Results.Recovery.AirExchanger.WetTemperature = 6;
            unitDS.Results.Recovery.WaterExchanger.InletTemperature = 40;
            unitDS.Results.Recovery.WaterExchanger.OutletTemperature = 45;
            unitDS.Results.Recovery.WaterExchanger.ThermalStep = 5;
            unitDS.Results.Recovery.WaterExchanger.Flow_no_glycol = 0;
            unitDS.Results.Recovery.WaterExchanger.GlycolType = GlycolType.Water;
            unitDS.Results.Recovery.WaterExchanger.Glycol = 0;
            unitDS.Results.Recovery.WaterExchanger.Fouling = 0;
            unitDS.Results.Recovery.WaterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.ForceFlow;
        }

        /// <summary>
        /// Sections are added in this order: declaration header and verdict, unit and option table,
        /// heating results with a conditions note, and an optional simulation on a new page.
        /// </summary>
        private void BuildDocument(PageDocument.Document document)
        {
            int spaceBtwnTables = 20;
            float mainFontSize = 0.9f;

            // One formatter instance is reused for every value. Each row reads Symbol and ToString
            // right after its own Convert call.
            zentaVio.FloatingDot _FloatingDot = new zentaVio.FloatingDot();
            _FloatingDot.SetConversions(zentaVio.MySession.Current.AppSystem);
            _FloatingDot.SetLocalization(null);
            _FloatingDot.ParseCertifications(this.UnitData.Certifications);

            _FloatingDot.Convert(this.UnitData.Results.Heating.COP(), zentaVio.FloatingDot.Units.C);
            // The rounded COP is compared with the minimum, and equality counts as passing. For
            // example, a non-inverter unit at 30,000 capacity needs 4.100: a rounded 4.1 gives the
            // OK text and 4.05 gives the NO text.
            bool isOK = _FloatingDot.RoundedValue < this.GetMinimumCOP() ? false : true;
            document.Language = null;
            document.Title = this.UnitData.CommercialCode;
            document.PrintHeaderAndFooter = true;
            document.PrintPageNumbers = false;
            /// ~~~~~~~~~~~~~~~~~~~~~~~~ Intestazione ~~~~~~~~~~~~~~~~~~~~~~~~~
            document.Add(new PageDocument.Document.Section(Common.ResX(
                zentaVio.Generic.ResourceManagers.Messages, "ManufacturerDeclaration", "it")));

            PageDocument.Document.Paragraph paragraph = new PageDocument.Document.Paragraph();
            paragraph.Margin = new Padding(0, 0, 0, spaceBtwnTables);

            if (isOK)
                paragraph.Value.Add(string.Format(Common.ResX(zentaVio.Generic.ResourceManagers.Messages,
                    "ContoTermico20_OK", "it"), UnitData.CommercialCode));
            else
                paragraph.Value.Add(string.Format(Common.ResX(zentaVio.Generic.ResourceManagers.Messages,
                    "ContoTermico20_NO", "it"), UnitData.CommercialCode));
            document.Add(paragraph);

            /// ~~~~~~~~~~~~~~~~~~~~~~~~~~ Sigla ~~~~~~~~~~~~~~~~~~~~~~~~~~~~
            PageDocument.Document.Table table_siglaUnit = new PageDocument.Document.Table();
            table_siglaUnit.Margin = new Padding(0, 0, 0, spaceBtwnTables * 2);
            table_siglaUnit.AlternateRows = true;
            table_siglaUnit.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 30, StringAlignment.Near));
            table_siglaUnit.Columns.Add(new PageDocument.Document.TableTextColumn("label", 70, StringAlignment.Near));

            // The first row shows the unit short name. Each configurator field follows as a
            // caption and value pair, with the value prefixed by the "<!>" marker.
            table_siglaUnit.NewRow(new object[] { valnoLio.LocMain.UnitCode, zentaVio.Generic.GetUnitShortName(config.UnitCode) });
            foreach (var item in this.config.GetFields())
                table_siglaUnit.NewRow(new object[] { item.Item1, "<!>" + item.Item2 });

            document.Add(table_siglaUnit);

            /// ~~~~~~~~~~~~~~~~~~~~~~~~ RISCALDAMENTO ~~~~~~~~~~~~~~~~~~~~~~~~
            document.Add(new PageDocument.Document.NewLine());
            // The heating table is written only when heating was requested and its Status flag is
            // set. Otherwise the document goes straight to the optional simulation.
            if (this.UnitData.Results.Heating.ToDo && this.UnitData.Results.Heating.Status)
            {
                PageDocument.Document.Table resultTable = new PageDocument.Document.Table(valnoLio.Selection.Heating);
                resultTable.Margin = new Padding(0, 0, 0, spaceBtwnTables);
                resultTable.AlternateRows = true;
                resultTable.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 65, StringAlignment.Near));
                resultTable.Columns.Add(new PageDocument.Document.TableTextColumn("label", 20, StringAlignment.Near));
                resultTable.Columns.Add(new PageDocument.Document.TableTextColumn("value", 15, StringAlignment.Far));

                _FloatingDot.Convert(this.UnitData.Results.Heating.Capacity, zentaVio.FloatingDot.Units.E);
                resultTable.NewRow(new[] { "Potenza termica utile, Pn", _FloatingDot.Symbol, _FloatingDot.ToString() });

                _FloatingDot.Convert(UnitData.Results.Heating.COP(), zentaVio.FloatingDot.Units.C);
                resultTable.NewRow(new[] { valnoLio.Selection.COP, _FloatingDot.Symbol, _FloatingDot.ToString() });

                _FloatingDot.Convert(this.GetMinimumCOP(), zentaVio.FloatingDot.Units.C);
                resultTable.NewRow(new[] { "COP minimo", _FloatingDot.Symbol, _FloatingDot.ToString() });

                resultTable.NewRow(new object[] { "Tecnologia Inverter", string.Empty, this.IsInverter() ? "Sì" : "No" });

                // Uses the same ductable-fan test as SetOperatingData, so air flow and pressure
                // rows appear only for units that were given a requested pressure.
                if (zentaVio.Generic.HasFanDuctable(this.UnitData.UnitCode))
                {
                    _FloatingDot.Convert(this.UnitData.Results.Heating.AirExchanger.FanUnit.Flow, zentaVio.FloatingDot.Units.H);
                    resultTable.NewRow(new[] { valnoLio.Selection.AirFlow, _FloatingDot.Symbol, _FloatingDot.ToString() });
                    _FloatingDot.Convert(this.UnitData.Results.Heating.AirExchanger.FanUnit.EffectivePressure, zentaVio.FloatingDot.Units.K);
                    resultTable.NewRow(new[] { valnoLio.Selection.EffectivePressure_air, _FloatingDot.Symbol, _FloatingDot.ToString() });
                }

                document.Add(resultTable);

                /// Info aggiuntive sulle temperature utilizzate
                paragraph = new PageDocument.Document.Paragraph();
                paragraph.FontSize = mainFontSize;
                paragraph.Format = PageDocument.Document.TextFormat.Italic;
                paragraph.Margin = new Padding(0, 0, 0, spaceBtwnTables);
                paragraph.Value.Add(string.Format(
                    Common.ResX(zentaVio.Generic.ResourceManagers.UserInterface, "DataDeclaredAs", null),
                    Common.GetEN14511label(UnitData.CalculationRule)));

                paragraph.Value.Add(new PageDocument.Document.NewLine());
                _FloatingDot.Convert(this.UnitData.Results.Heating.AirExchanger.DryTemperature, zentaVio.FloatingDot.Units.F);
                paragraph.Value.Add(string.Format("{0} {1} {2}; ", valnoLio.Selection.tempAirbsExt, _FloatingDot.ToString(), _FloatingDot.Symbol));
                _FloatingDot.Convert(this.UnitData.Results.Heating.AirExchanger.WetTemperature, zentaVio.FloatingDot.Units.F);
                paragraph.Value.Add(string.Format("{0} {1} {2}; ", valnoLio.Selection.tempAirbuExt, _FloatingDot.ToString(), _FloatingDot.Symbol));
                _FloatingDot.Convert(this.UnitData.Results.Heating.WaterExchanger.InletTemperature, zentaVio.FloatingDot.Units.D);
                paragraph.Value.Add(string.Format("{0} {1} {2}; ", valnoLio.Selection.tempWaterIn, _FloatingDot.ToString(), _FloatingDot.Symbol));
                _FloatingDot.Convert(this.UnitData.Results.Heating.WaterExchanger.OutletTemperature, zentaVio.FloatingDot.Units.D);
                paragraph.Value.Add(string.Format("{0} {1} {2}.", valnoLio.Selection.tempWaterOut, _FloatingDot.ToString(), _FloatingDot.Symbol));

                document.Add(paragraph);
            }

            /// ~~~~~~~~~~~~~ Conto Termico 2.0 (SIMULAZIONE) ~~~~~~~~~~~~~
            if (this.toggle_simulator.Checked)
            {
                int id_provincia = Convert.ToInt32((this.combo_province.SelectedValue as DataRowView).Row["id_prov"]);
                int id_comune = Convert.ToInt32((this.combo_comuni.SelectedValue as DataRowView).Row["id_com"]);

                DataTable dtComune = zentaVio.Generic.GetContoTermicoData(zentaVio.Generic.ContoTermico.findCity, -1, id_provincia, id_comune);
                // The section is written only when exactly one city row matches. Zero or several
                // matches leave the document without a simulation.
                if (dtComune != null && dtComune.Rows.Count == 1)
                {
                    Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20 s20 = new Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20();
                    // Capacity is divided by 1000 before simulating. For example, 35000 becomes
                    // 35.
                    s20.Pn = this.UnitData.Results.Heating.Capacity / 1000d;
                    s20.COP = this.UnitData.Results.Heating.COP();
                    s20.UnitType = Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20.HeatPumpTypes.AirWater;
                    s20.IdProvincia = id_provincia;
                    s20.IdComune = id_comune;
                    s20.ZonaClimatica = dtComune.Rows[0]["zona_cli"].ToString();

                    // When the simulation returns false, nothing further is added to the document.
                    if (Aldenex.ChillerSelector.Calculator.SimulateContoTermico20(s20))
                    {
                        document.Add(new PageDocument.Document.PageBreak());

                        PageDocument.Document.Table resultTable = new PageDocument.Document.Table(Common.ResX(
                            zentaVio.Generic.ResourceManagers.Messages, "ContoTermico20_simulator", "it"));
                        resultTable.Margin = new Padding(0, 0, 0, spaceBtwnTables);
                        resultTable.AlternateRows = true;
                        resultTable.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 65, StringAlignment.Near));
                        resultTable.Columns.Add(new PageDocument.Document.TableTextColumn("label", 20, StringAlignment.Near));
                        resultTable.Columns.Add(new PageDocument.Document.TableTextColumn("value", 15, StringAlignment.Far));

                        resultTable.NewRow(new object[] { "Sigla commerciale", string.Empty, this.UnitData.CommercialCode });

                        _FloatingDot.Convert(this.UnitData.Results.Heating.Capacity, zentaVio.FloatingDot.Units.E);
                        resultTable.NewRow(new[] { "Potenza termica utile, Pn", _FloatingDot.Symbol, _FloatingDot.ToString() });

                        _FloatingDot.Convert(this.UnitData.Results.Heating.COP(), zentaVio.FloatingDot.Units.C);
                        resultTable.NewRow(new[] { valnoLio.Selection.COP, _FloatingDot.Symbol, _FloatingDot.ToString() });

                        resultTable.NewRow(new object[] { "Tecnologia Inverter", string.Empty, this.IsInverter() ? "Sì" : "No" });

                        // UnitType is always set to AirWater above, so this switch yields
                        // "aria/acqua" in this panel.
                        string hptype = string.Empty;
                        switch (s20.UnitType)
                        {
                            case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20.HeatPumpTypes.AirAir:
                            case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20.HeatPumpTypes.Inverter:
                                hptype = "aria/aria"; break;
                            case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20.HeatPumpTypes.AirWater:
                                hptype = "aria/acqua"; break;
                            case Aldenex.ChillerSelector.Calculator.SimulazioneContoTermico20.HeatPumpTypes.WaterWater:
                                hptype = "acqua/acqua"; break;
                        }
                        resultTable.NewRow(new object[] { "Tipo di pompa di calore", string.Empty, hptype });
                        resultTable.NewRow(new object[] { "Comune", string.Empty, (this.combo_comuni.SelectedValue as DataRowView).Row["nome"].ToString() });
                        resultTable.NewRow(new object[] { "Zona climatica", string.Empty, s20.ZonaClimatica });
                        // Monetary and energy results are printed with no decimals, the
                        // valorisation coefficient with three decimals, and Quf and Years in their
                        // default format.
                        resultTable.NewRow(new object[] { "Coefficiente di utilizzo per la pompa di calore, Quf", string.Empty, s20.Quf.ToString() });
                        resultTable.NewRow(new object[] { "Calore totale prodotto dall'impianto, Qu", "kWh", s20.Qu.ToString("F0") });
                        resultTable.NewRow(new object[] { "Energia termica incentivata, Ei ", "kWh", s20.Ei.ToString("F0") });
                        resultTable.NewRow(new object[] { "Coefficiente di valorizzazione, Ci", "€/kWh", s20.Ci.ToString("F3") });
                        resultTable.NewRow(new object[] { "Incentivo annuo, Ia tot", "€", s20.IaTot.ToString("F0") });
                        resultTable.NewRow(new object[] { "Anni erogazione", "n.", s20.Years.ToString() });
                        resultTable.NewRow(new object[] { "Incentivo totale, I tot", "€", s20.Itot.ToString("F0") });

                        document.Add(resultTable);

                        paragraph = new PageDocument.Document.Paragraph();
                        paragraph.FontSize = mainFontSize;
                        paragraph.Margin = new Padding(0, 0, 0, spaceBtwnTables);
                        // Both notes come from resources that are looked up with a null culture.
                        // The second note is right-aligned.
                        paragraph.Value.Add(
                            Common.ResX(zentaVio.Generic.ResourceManagers.Messages, "ContoTermico_simulator_note1", null));
                        document.Add(paragraph);

                        paragraph = new PageDocument.Document.Paragraph();
                        paragraph.FontSize = mainFontSize;
                        paragraph.Align = StringAlignment.Far;
                        paragraph.Margin = new Padding(0, 0, 0, spaceBtwnTables);
                        paragraph.Value.Add(
                            Common.ResX(zentaVio.Generic.ResourceManagers.Messages, "ContoTermico_simulator_note2", null));
                        document.Add(paragraph);
                    }
                }
            }
        }

        /// <summary>
        /// Counts three motor drivers as inverter technology: Inverter, MagInverter and
        /// Transinverter. Any other driver is treated as non-inverter.
        /// </summary>
        private bool IsInverter()
        {
            return (this.UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.Inverter ||
                this.UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.MagInverter ||
                this.UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.Transinverter) ? true : false;
        }

 
        /// <summary>
        /// Picks one of four thresholds from drive type and heating capacity. For example, an
        /// inverter at 35000 needs 3.895, an inverter at 35001 needs 3.610, and a non-inverter at
        /// 20000 needs 4.100.
        /// </summary>
        private double GetMinimumCOP()
        {
            if (IsInverter())
                return this.UnitData.Results.Heating.Capacity <= 35000 ? 3.895 : 3.610;
            else
                return this.UnitData.Results.Heating.Capacity <= 35000 ? 4.100 : 3.800;
        }

        /// <summary>
        /// Both combos share this handler. It stores the open combo in a static field on MainForm,
        /// so the mouse wheel is not used for scrolling while the list is open.
        /// </summary>
        private void combo_DropDown(object sender, EventArgs e)
        {
            MainForm.disableMouseWheelScroller = new Tuple<bool, Control>(true, (Control)sender);
        }

        /// <summary>
        /// Clears the shared flag. This relies on DropDownClosed following every DropDown.
        /// </summary>
        private void combo_DropDownClosed(object sender, EventArgs e)
        {
            MainForm.disableMouseWheelScroller = null;
        }

        /// <summary>
        /// Disposes the component container when one exists, then lets the base panel release its
        /// own controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docked controls are stacked in reverse order of addition. DescLabel is added last and
        /// docks first at the top (y 25), followed by the unit combo (128), the configurator (189)
        /// and the simulator panel (205).
        /// </summary>
        private void InitializeComponent()
        {
            this.calc_UnitCode = new BasicComboRow();
            this.panel_configurator = new System.Windows.Forms.Panel();
            this.DescLabel = new System.Windows.Forms.Label();
            this.panel_simulator = new System.Windows.Forms.Panel();
            this.combo_comuni = new System.Windows.Forms.ComboBox();
            this.caption_comuni = new System.Windows.Forms.Label();
            this.combo_province = new System.Windows.Forms.ComboBox();
            this.caption_province = new System.Windows.Forms.Label();
            this.toggle_simulator = new BasicToggleRow();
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
            this.control_container.Controls.Add(this.panel_configurator);
            this.control_container.Controls.Add(this.calc_UnitCode);
            this.control_container.Controls.Add(this.DescLabel);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 374);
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
            this.calc_UnitCode.Location = new System.Drawing.Point(0, 128);
            this.calc_UnitCode.Name = "calc_UnitCode";
            this.calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitCode.SelectedIndex = -1;
            this.calc_UnitCode.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitCode.TabIndex = 1;
            this.calc_UnitCode.TextNote = "";
            // 
            // panel_configurator
            // 
            this.panel_configurator.AutoSize = true;
            this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_configurator.BackColor = System.Drawing.Color.White;
            this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_configurator.Location = new System.Drawing.Point(0, 189);
            this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
            this.panel_configurator.Name = "panel_configurator";
            this.panel_configurator.Size = new System.Drawing.Size(512, 16);
            this.panel_configurator.TabIndex = 2;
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
            this.panel_simulator.Location = new System.Drawing.Point(0, 205);
            this.panel_simulator.MinimumSize = new System.Drawing.Size(0, 16);
            this.panel_simulator.Name = "panel_simulator";
            this.panel_simulator.Padding = new System.Windows.Forms.Padding(0, 25, 0, 16);
            this.panel_simulator.Size = new System.Drawing.Size(512, 153);
            this.panel_simulator.TabIndex = 3;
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
            this.combo_comuni.TabIndex = 7;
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
            this.caption_comuni.TabIndex = 6;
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
            this.combo_province.TabIndex = 5;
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
            this.caption_province.TabIndex = 4;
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
            // ContoTermico20_air
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "ContoTermico20_air";
            this.Size = new System.Drawing.Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.control_container.PerformLayout();
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.panel_simulator.ResumeLayout(false);
            this.panel_simulator.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
