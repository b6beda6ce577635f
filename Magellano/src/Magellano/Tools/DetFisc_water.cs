/*
 * Lets the user pick a water-to-water unit family and then a unit code, runs the selected unit's
 * calculator at fixed operating temperatures, and renders a declaration document that reports the
 * cooling EER and heating COP against a 5.1 threshold. OnLoad fills the model combo. UpdateModel
 * fills the code combo from the catalog. UpdateCode then builds the configurator (config) and the
 * calculator (uCalc) for that code, so both must exist before Calculate is pressed.
 * BottomButtons_Click runs the calculation into UnitData, and buildResults and BuildDocument turn
 * UnitData into result_document. The same handler also serves the results panel's save, mail and
 * print buttons, all of which read UnitData and result_document from the last successful run.
 */
using zentaVio;
using static zentaVio.Generic;
using PageDocument;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.glycolData;
using valnoLio;
using System.Drawing;
using System.Reflection;
using System.IO;
using Selection.water_to_water;

namespace Magellano.Tools
{
    public partial class DetFisc_water : BackPanel
    {
        /// <summary>
        /// Only the Calculate button is shown on this panel, and its clicks go to
        /// BottomButtons_Click, the same handler later attached to the results panel.
        /// </summary>
        public DetFisc_water()
        {
            InitializeComponent();

            this.ShowButtons = BottomButtons.Calculate;
            this.ClickedButton += BottomButtons_Click;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Localizes the controls inside control_container from the Tools resources, and loads
            // the description text from the Help resources with the "it" culture argument.
            Common.ApplyResourceToControl(ResourceManagers.Tools, control_container);
            DescLabel.Text = Common.ResX(ResourceManagers.Help, "DetFisc_desc", "it");

            calc_UnitCode.Text = LocMain.UnitCode;
            this.BottomButtonTextChange(BottomButtons.Calculate, LocMain.SelLabel_Check, null);


            // The handlers are attached before Setup so that any ItemChanged raised by the initial
            // selection reaches UpdateModel and, through it, UpdateCode.
            calc_UnitModel.ItemChanged += UpdateModel;
            calc_UnitCode.ItemChanged += UpdateCode;


            // Two entries with values "water_chiller" and "water_heatpump", starting at index 0.
            // Index 1 is the entry labelled gas-reversible, which isGasReversible tests.
            calc_UnitModel.Setup(
                new string[] { valnoLio.Selection.calc_UnitModel_WaterReversible, valnoLio.Selection.calc_UnitModel_GasReversible },
                new object[]
                {
                    "water_chiller", "water_heatpump"
                }, 0);

            base.OnLoad(e);
        }

        /// <summary>
        /// True only when the second model entry is selected. It decides which exchanger gets which
        /// heating temperatures in SetOperatingData, and how the sides are labelled in
        /// BuildDocument.
        /// </summary>
        bool isGasReversible
        {
            get { return calc_UnitModel.SelectedIndex == 1; }
        }

        /// <summary>
        /// Reads config, so it is valid only after UpdateCode has built a configurator. Codes of
        /// this subtype come only from the heat-pump branch of UpdateModel.
        /// </summary>
        bool isPolyvalent
        {
            get { return config.UnitCode.GetSubType() == "water_multifunction"; }
        }

        /// <summary>
        /// Configurator for the current unit code. It lives inside panel_configurator and is
        /// disposed and replaced on every code change.
        /// </summary>
        private ConfigBuilder config;
        /// <summary>
        /// Input conditions and results of the last calculation. Save, mail and print read its
        /// CommercialCode, so they depend on a Calculate run having happened first.
        /// </summary>
        private Aldenex.ChillerSelector.Calculator.sWWchiller UnitData;
        /// <summary>
        /// Calculator instance created by reflection in UpdateCode and bound to the current
        /// config's engine.
        /// </summary>
        private _Base uCalc;

        /// <summary>
        /// Document rebuilt by buildResults after each successful calculation, and exported by the
        /// save, mail and print buttons.
        /// </summary>
        private PageDocument.Document result_document;

        /// <summary>
        /// Separate panel that shows the rendered results. Its buttons call back into
        /// BottomButtons_Click.
        /// </summary>
        private BackPanel show_results;

        /// <summary>
        /// Refills the code combo from the catalog for the chosen model value. It keeps only rows
        /// whose Code passes IsSelectable, shows FullName as the text, stores Code as the value,
        /// and selects the first entry.
        /// </summary>
        private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
        {
            string type = calc_UnitModel.SelectedValue.ToString();

            List<string> names = new List<string>();
            List<string> codes = new List<string>();

            DataTable unit_list = Generic.GetCatalogData("UNITLIST_NO-OOP", type);

            switch (calc_UnitModel.SelectedValue.ToString())
            {
                // Chiller family: rows are taken in the catalog table's own order, with no
                // sorting.
                case "water_chiller":

                    DataTable chillers = Generic.GetCatalogData("UNITLIST_NO-OOP", "water_chiller");
                    if (chillers != null)
                    {
                        foreach (DataRow row in chillers.Rows)
                        {
                            if (row["Code"].ToString().IsSelectable())
                            {
                                names.Add(row["FullName"].ToString());
                                codes.Add(row["Code"].ToString());
                            }
                        }

                        // If the catalog returns null, the code combo keeps its previous items.
                        calc_UnitCode.Setup(names.ToArray(), codes.ToArray(), 0);
                    }
                    break;

                // Any other value, which in practice is "water_heatpump", lists heat pumps
                // together with multifunction units.
                default:

                    DataTable heatpumps = Generic.GetCatalogData("UNITLIST_NO-OOP", "water_heatpump");
                    DataTable multis = Generic.GetCatalogData("UNITLIST_NO-OOP", "water_multifunction");
                    if (heatpumps != null)
                    {
                        // Multifunction rows are copied by position through ItemArray, so both
                        // catalog tables must share the same column layout. Sorting by ShortName
                        // is applied only when such rows were merged in.
                        if (multis != null)
                        {
                            foreach (DataRow row in multis.Rows)
                                heatpumps.Rows.Add(row.ItemArray);
                            heatpumps.DefaultView.Sort = "ShortName";
                        }

                        // Iterating DefaultView rather than Rows makes the ShortName sort take
                        // effect.
                        foreach (DataRowView c in heatpumps.DefaultView)
                        {
                            if (c["Code"].ToString().IsSelectable())
                            {
                                names.Add(c["FullName"].ToString());
                                codes.Add(c["Code"].ToString());
                            }
                        }

                        calc_UnitCode.Setup(names.ToArray(), codes.ToArray(), 0);
                    }
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the configurator and the calculator whenever the unit code changes, so the two
        /// always refer to the same code.
        /// </summary>
        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            string code = calc_UnitCode.SelectedValue.ToString();

            // Controls.Clear only detaches the old configurator and does not dispose it, so it is
            // disposed explicitly first.
            if (config != null)
                config.Dispose();
            config = new ConfigBuilder(code);
            config.Dock = DockStyle.Top;
            panel_configurator.Controls.Clear();
            panel_configurator.Controls.Add(config);

            // The calculator class name is the code with ".UE" removed. For example, "X.UE"
            // becomes Selection.water_to_water.X. Every selectable code therefore needs a matching
            // _Base type in the assembly that defines Generic, or the cast result cannot be
            // initialised.
            Assembly assembly = typeof(Generic).Assembly;
            uCalc = (_Base)assembly.CreateInstance("Selection.water_to_water." + code.Replace(".UE", ""));
            // The calculator is bound to this configurator's engine, which is why it is recreated
            // together with config.
            uCalc.Init(config.engine);
            // Whether the calculator skips status on errors follows the current user's
            // IsFunzionario flag.
            uCalc.SkipStatusOnErrors = MySession.Current.User.IsFunzionario();
        }

        /// <summary>
        /// Handles this panel's Calculate button and the results panel's SaveToDisk, SendViaMail
        /// and Print buttons. A disabled sender is ignored, which blocks a second Calculate while
        /// one is running.
        /// </summary>
        private void BottomButtons_Click(object sender, ButtonsArgs e)
        {
            Control ctrl = (Control)sender;
            if (!ctrl.Enabled)
                return;

            switch (e.FiredButton)
            {
                case BackPanel.BottomButtons.SaveToDisk:

                    e.handled = true;

                    SaveFileDialog save = new SaveFileDialog();
                    // Slashes in the commercial code are replaced so the name is usable as a file
                    // name. For example, "AB/12" gives "AB-12_DetFisc".
                    save.FileName = UnitData.CommercialCode.Replace("/", "-") + "_DetFisc";
                    save.DefaultExt = "pdf";
                    save.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf";
                    if (save.ShowDialog(this) == DialogResult.OK)
                    {
                        this.Cursor = Cursors.WaitCursor;
                        // FilterIndex is 1-based and follows the filter string's order: 1 is PDF,
                        // 2 is RTF.
                        switch (save.FilterIndex)
                        {
                            case 1: Common.SavePDF(save.FileName, UnitData.CommercialCode, result_document); break;
                            case 2: Common.SaveRTF(save.FileName, UnitData.CommercialCode, result_document); break;
                            case 3: Common.SaveXLS(save.FileName, UnitData.CommercialCode, result_document); break;
                        }
                        this.Cursor = Cursors.Default;
                    }

                    break;

                case BackPanel.BottomButtons.SendViaMail:

                    // Marks the click as handled and mails the last result document under the
                    // commercial code.
                    e.handled = true;

                    Common.SendViaMail(UnitData.CommercialCode, result_document, null);

                    break;

                case BackPanel.BottomButtons.Print:

                    // Renders the PDF into memory and passes the stream back through e.Data only
                    // when SavePDF reports success. e.handled is left unchanged here.
                    MemoryStream memory = new MemoryStream();

                    if (Common.SavePDF(memory, false, UnitData.CommercialCode, result_document))
                        e.Data = memory;

                    break;

                case BackPanel.BottomButtons.Calculate:

                    // The button stays disabled for the whole calculation and is re-enabled on
                    // both the error return and the success path.
                    ctrl.Enabled = false;

                    e.handled = true;

                    this.Cursor = Cursors.WaitCursor;

                    // A fresh record each run keeps results from an earlier unit or run from
                    // leaking into this one.
                    UnitData = new Aldenex.ChillerSelector.Calculator.sWWchiller();
                    UnitData.UnitCode = config.UnitCode;
                    UnitData.CommercialCode = config.CommercialCode;

                    // Operating conditions must be in place before GetUnitData. SetOperatingData
                    // also writes to uCalc, so a unit code must already be selected.
                    SetOperatingData(UnitData);

                    // calcoli su unità

                    bool result = uCalc.GetUnitData(ref UnitData, true);

                    // fallback per eventuale errore per funzionario
                    if (!result && MySession.Current.User.IsFunzionario())
                    {
                        // For IsFunzionario users, a failed calculation is accepted when every
                        // message is one of these six flow, count or delta-T codes. For example,
                        // with 3 messages that are all flow-range codes, 3 == 3 holds, so a
                        // warning is shown and the results are still displayed. One message of any
                        // other kind makes the counts differ and the error path runs. With no
                        // messages at all, 0 == 0 also counts as accepted.
                        var stopErrors = UnitData.Messages
                            .Where(o => o.message == eCalcMessages.B_FlwWt_IsOutOfTheRangeOfExchanger ||
                                    o.message == eCalcMessages.B_FlwWt_IsOutOfTheRangeOfPump ||
                                    o.message == eCalcMessages.B_FlwWt_BelowMinimumPermittedForExchanger ||
                                    o.message == eCalcMessages.B_FlwWt_BelowMinimumPermittedForPump ||
                                    o.message == eCalcMessages.B_TooFewChts ||
                                    o.message == eCalcMessages.B_TooLowDeltaT)
                            .ToArray();

                        if (stopErrors.Length == UnitData.Messages.Count)
                        {
                            result = true;

                            this.Cursor = Cursors.Default;
                            MessageBox.Show(
                                this.FindForm(),
                                "Attenzione! La portata dell'acqua è fuori dai limiti dello scambiatore e/o della pompa.",
                                valnoLio.Selection.Calculate,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);

                            ctrl.Enabled = true;
                        }
                    }

                    // IsFunzionario users see the calculator's message list under the no-selection
                    // text. Other users see only the generic DetFisc_NoResults resource text.
                    if (!result)
                    {
                        this.Cursor = Cursors.Default;
                        string text_message = null;
                        if (MySession.Current.User.IsFunzionario())
                        {
                            text_message = valnoLio.Selection.noSelection + "\r\n\r\n" + string.Join("\r\n", Common.GetErrorText(UnitData.Messages).ToArray());
                        }
                        else
                        {
                            text_message = Common.ResX(ResourceManagers.Help, "DetFisc_NoResults", "it");
                        }
                        MessageBox.Show(
                            this.FindForm(),
                            text_message,
                            valnoLio.Selection.Calculate,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);

                        ctrl.Enabled = true;
                        return;
                    }

                    // For multifunction units whose configurator field "application" equals "2",
                    // the JollyData block replaces the heating results. BuildDocument then reports
                    // and threshold-checks that data as the heating section.
                    if (isPolyvalent && config.IsValue("application", "2"))
                        UnitData.Results.Heating = UnitData.Results.JollyData;

                    // visualizzazione risultati

                    show_results = new BackPanel();
                    // The results panel is titled with the commercial code and offers only export
                    // buttons. Calculate stays on this panel.
                    show_results.Title = UnitData.CommercialCode;
                    show_results.ShowButtons =
                        BackPanel.BottomButtons.SaveToDisk |
                        BackPanel.BottomButtons.SendViaMail |
                        BackPanel.BottomButtons.Print;

                    // Tag points back to this panel, and the results panel's clicks come back to
                    // this handler, where they read UnitData and result_document.
                    show_results.ClickedButton += BottomButtons_Click;
                    show_results.Tag = this;

                    // Must follow the assignment of show_results, because buildResults returns
                    // early when it is null.
                    buildResults();

                    this.Cursor = Cursors.Default;
                    show_results.Show(this.Parent);

                    ctrl.Enabled = true;

                    break;
            }
        }

        /// <summary>
        /// Builds a new document from UnitData, renders it into a WinForms control, and replaces
        /// the results panel's content with it. ResizeControls runs after the control has been
        /// added.
        /// </summary>
        private void buildResults()
        {
            if (show_results == null)
                return;

            result_document = new PageDocument.Document();

            BuildDocument(result_document);


            PageDocument.Renderers.WinFormRenderer2 renderer = new PageDocument.Renderers.WinFormRenderer2();
            Control panel = renderer.Render(result_document, null);
            panel.Dock = DockStyle.Fill;

            show_results.Clear();
            show_results.Add(panel);

            renderer.ResizeControls(0);
        }

        /// <summary>
        /// Fills the calculation input with fixed conditions: no glycol, zero fouling, flows at 0,
        /// and the calculation method set to Temperature. In each circuit ThermalStep equals the
        /// in-to-out difference, for example 30 to 35 gives 5 and 10 to 7 gives 3.
        /// </summary>
        private void SetOperatingData(sWWchiller unitDS)
        {
            unitDS.Description = string.Empty;
            unitDS.CalculationRule = CalculationRules.EN_14511_2013;
            unitDS.Results.SoundPressureDistance = 0;

            // Reset on every run so an earlier value on the shared calculator does not carry over.
            uCalc.hasOptionalXP10 = false;


            // raffrescamento

            unitDS.Results.Cooling = new WaterToWaterResults.Data();
            unitDS.Results.Cooling.ToDo = true;

            // Cooling source side: water enters at 30 and leaves at 35.
            unitDS.Results.Cooling.OuterExchanger.InletTemperature = 30;
            unitDS.Results.Cooling.OuterExchanger.OutletTemperature = 35;
            unitDS.Results.Cooling.OuterExchanger.ThermalStep = 5;
            unitDS.Results.Cooling.OuterExchanger.Flow_no_glycol = 0;
            unitDS.Results.Cooling.OuterExchanger.GlycolType = GlycolType.None;
            unitDS.Results.Cooling.OuterExchanger.Glycol = 0;
            unitDS.Results.Cooling.OuterExchanger.Fouling = 0;
            unitDS.Results.Cooling.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Temperature;

            // Cooling system side: water enters at 23 and leaves at 18.
            unitDS.Results.Cooling.InnerExchanger.InletTemperature = 23;
            unitDS.Results.Cooling.InnerExchanger.OutletTemperature = 18;
            unitDS.Results.Cooling.InnerExchanger.ThermalStep = 5;
            unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol = 0;
            unitDS.Results.Cooling.InnerExchanger.GlycolType = GlycolType.None;
            unitDS.Results.Cooling.InnerExchanger.Glycol = 0;
            unitDS.Results.Cooling.InnerExchanger.Fouling = 0;
            unitDS.Results.Cooling.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Temperature;

            unitDS.Results.Cooling.PartLoadData.Clear();


            // riscaldamento

            unitDS.Results.Heating = new WaterToWaterResults.Data();
            unitDS.Results.Heating.ToDo = true;

            // The heating temperatures sit on opposite exchangers depending on the model.
            // Gas-reversible uses outer 10 to 7 and inner 30 to 35; otherwise the pairs are
            // swapped. BuildDocument swaps the side labels the same way, so the printed source
            // side always reads 10/7 and the system side 30/35.
            if (isGasReversible)
            {
                unitDS.Results.Heating.OuterExchanger.InletTemperature = 10;
                unitDS.Results.Heating.OuterExchanger.OutletTemperature = 7;
                unitDS.Results.Heating.OuterExchanger.ThermalStep = 3;
                unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = 0;
                unitDS.Results.Heating.OuterExchanger.GlycolType = GlycolType.None;
                unitDS.Results.Heating.OuterExchanger.Glycol = 0;
                unitDS.Results.Heating.OuterExchanger.Fouling = 0;
                unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Temperature;

                unitDS.Results.Heating.InnerExchanger.InletTemperature = 30;
                unitDS.Results.Heating.InnerExchanger.OutletTemperature = 35;
                unitDS.Results.Heating.InnerExchanger.ThermalStep = 5;
                unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = 0;
                unitDS.Results.Heating.InnerExchanger.GlycolType = GlycolType.None;
                unitDS.Results.Heating.InnerExchanger.Glycol = 0;
                unitDS.Results.Heating.InnerExchanger.Fouling = 0;
                unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Temperature;

                unitDS.Results.Heating.PartLoadData.Clear();
            }
            else
            {
                unitDS.Results.Heating.OuterExchanger.InletTemperature = 30;
                unitDS.Results.Heating.OuterExchanger.OutletTemperature = 35;
                unitDS.Results.Heating.OuterExchanger.ThermalStep = 5;
                unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = 0;
                unitDS.Results.Heating.OuterExchanger.GlycolType = GlycolType.None;
                unitDS.Results.Heating.OuterExchanger.Glycol = 0;
                unitDS.Results.Heating.OuterExchanger.Fouling = 0;
                unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Temperature;

                unitDS.Results.Heating.InnerExchanger.InletTemperature = 10;
                unitDS.Results.Heating.InnerExchanger.OutletTemperature = 7;
                unitDS.Results.Heating.InnerExchanger.ThermalStep = 3;
                unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = 0;
                unitDS.Results.Heating.InnerExchanger.GlycolType = GlycolType.None;
                unitDS.Results.Heating.InnerExchanger.Glycol = 0;
                unitDS.Results.Heating.InnerExchanger.Fouling = 0;
                unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Temperature;

                unitDS.Results.Heating.PartLoadData.Clear();
            }


            // recupero calore

            unitDS.Results.Recovery = new WaterToWaterResults.Data();
            // Recovery is calculated only for multifunction units, although its temperatures are
            // always filled in.
            unitDS.Results.Recovery.ToDo = isPolyvalent;

            unitDS.Results.Recovery.OuterExchanger.InletTemperature = 10;
            unitDS.Results.Recovery.OuterExchanger.OutletTemperature = 7;
            unitDS.Results.Recovery.OuterExchanger.ThermalStep = 3;
            unitDS.Results.Recovery.OuterExchanger.Flow_no_glycol = 0;
            unitDS.Results.Recovery.OuterExchanger.GlycolType = GlycolType.None;
            unitDS.Results.Recovery.OuterExchanger.Glycol = 0;
            unitDS.Results.Recovery.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Temperature;

            unitDS.Results.Recovery.InnerExchanger.InletTemperature = 30;
            unitDS.Results.Recovery.InnerExchanger.OutletTemperature = 35;
            unitDS.Results.Recovery.InnerExchanger.ThermalStep = 5;
            unitDS.Results.Recovery.InnerExchanger.Flow_no_glycol = 0;
            unitDS.Results.Recovery.InnerExchanger.GlycolType = GlycolType.None;
            unitDS.Results.Recovery.InnerExchanger.Glycol = 0;
            unitDS.Results.Recovery.InnerExchanger.Fouling = 0;
            unitDS.Results.Recovery.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Temperature;
        }

        /// <summary>
        /// Writes the declaration document from UnitData and config. All numbers go through one
        /// FloatingDot set to the session's unit system, and each Convert call overwrites its
        /// Symbol, RoundedValue and text.
        /// </summary>
        private void BuildDocument(PageDocument.Document document)
        {
            int margin = 20;
            float fontsize = 0.9f;
            PageDocument.Document.Table table;
            PageDocument.Document.Paragraph paragraph;
            FloatingDot fd = new FloatingDot();
            fd.SetConversions(MySession.Current.AppSystem);
            fd.SetLocalization();

            fd.ParseCertifications(UnitData.Certifications);

            // The cooling COP() value is the figure reported as EER. It and the heating COP are
            // converted and rounded with the same units used in their tables, C2 and C5.
            fd.Convert(UnitData.Results.Cooling.COP(), FloatingDot.Units.C2);
            double eerCert = fd.RoundedValue;
            fd.Convert(UnitData.Results.Heating.COP(), FloatingDot.Units.C5);
            double copCert = fd.RoundedValue;

            // Passes only when both rounded values are at least 5.1, so exactly 5.1 passes. For
            // example, an EER of 5.3 with a COP of 4.9 fails and selects the DetFisc_NO text.
            bool EerCopOk = !(eerCert < 5.1) && !(copCert < 5.1);


            document.Language = null;
            document.Title = UnitData.CommercialCode;
            document.PrintHeaderAndFooter = true;
            document.PrintPageNumbers = false;

            document.Add(new PageDocument.Document.Section(
                Common.ResX(ResourceManagers.Help, "ManufacturerDeclaration", "it")));

            paragraph = new PageDocument.Document.Paragraph();
            paragraph.Margin = new Padding(0, 0, 0, margin);
            // The chosen resource string receives the commercial code as its {0} argument.
            if (EerCopOk)
            {
                paragraph.Value.Add(
                    string.Format(Common.ResX(ResourceManagers.Help, "DetFisc_OK", "it"), UnitData.CommercialCode));
            }
            else
            {
                paragraph.Value.Add(
                    string.Format(Common.ResX(ResourceManagers.Help, "DetFisc_NO", "it"), UnitData.CommercialCode));
            }

            document.Add(paragraph);


            // Identification table with columns at 30 and 70 width: the unit's short name, then
            // one row per configurator field with its value prefixed by "<!>".
            table = new PageDocument.Document.Table();
            table.Margin = new Padding(0, 0, 0, margin * 2);
            table.AlternateRows = true;
            table.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 30, StringAlignment.Near));
            table.Columns.Add(new PageDocument.Document.TableTextColumn("label", 70, StringAlignment.Near));
            table.NewRow(LocMain.UnitCode, config.UnitCode.GetUnitShortName());

            foreach (Tuple<string, string> c in config.GetFields(null))
            {
                table.NewRow(c.Item1, "<!>" + c.Item2);
            }

            document.Add(table);
            document.Add(new PageDocument.Document.NewLine());


            // The cooling block appears only when cooling was requested and its Status is set.
            // Capacity uses unit C0 and EER uses C2, in columns of 65, 20 and 15 width.
            if (UnitData.Results.Cooling.ToDo && UnitData.Results.Cooling.Status)
            {
                table = new PageDocument.Document.Table(valnoLio.Selection.Cooling);
                table.Margin = new Padding(0, 0, 0, margin);
                table.AlternateRows = true;
                table.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 65, StringAlignment.Near));
                table.Columns.Add(new PageDocument.Document.TableTextColumn("label", 20, StringAlignment.Near));
                table.Columns.Add(new PageDocument.Document.TableTextColumn("value", 15, StringAlignment.Far));

                fd.Convert(UnitData.Results.Cooling.Capacity, FloatingDot.Units.C0);
                table.NewRow(valnoLio.Selection.CapacityPower, fd.Symbol, fd.ToString());

                fd.Convert(UnitData.Results.Cooling.COP(), FloatingDot.Units.C2);
                table.NewRow(valnoLio.Selection.EER, fd.Symbol, fd.ToString());

                document.Add(table);

                // Small-print note naming the calculation rule, followed by the source-side and
                // system-side inlet and outlet temperatures converted with unit D3.
                paragraph = new PageDocument.Document.Paragraph();
                paragraph.FontSize = fontsize;
                paragraph.Format = PageDocument.Document.TextFormat.Small;
                paragraph.Margin = new Padding(0, 0, 0, margin);

                paragraph.Value.Add(
                    string.Format(
                        Common.ResX(ResourceManagers.Tools, "DataDeclaredAs"),
                        Common.GetEN14511label(UnitData.CalculationRule)));

                paragraph.Value.Add(new PageDocument.Document.NewLine());

                paragraph.Value.Add(valnoLio.Selection.WaterCircuit_sourceSide + ": ");
                fd.Convert(UnitData.Results.Cooling.OuterExchanger.InletTemperature, FloatingDot.Units.D3);
                paragraph.Value.Add(
                    string.Format("{0} {1} {2}; ", valnoLio.Selection.tempWaterIn, fd.ToString(), fd.Symbol));
                fd.Convert(UnitData.Results.Cooling.OuterExchanger.OutletTemperature, FloatingDot.Units.D3);
                paragraph.Value.Add(
                    string.Format("{0} {1} {2}.", valnoLio.Selection.tempWaterOut, fd.ToString(), fd.Symbol));

                paragraph.Value.Add(new PageDocument.Document.NewLine());

                paragraph.Value.Add(valnoLio.Selection.WaterCircuit_systemSide + ": ");
                fd.Convert(UnitData.Results.Cooling.InnerExchanger.InletTemperature, FloatingDot.Units.D3);
                paragraph.Value.Add(
                    string.Format("{0} {1} {2}; ", valnoLio.Selection.tempWaterIn, fd.ToString(), fd.Symbol));
                fd.Convert(UnitData.Results.Cooling.InnerExchanger.OutletTemperature, FloatingDot.Units.D3);
                paragraph.Value.Add(
                    string.Format("{0} {1} {2}.", valnoLio.Selection.tempWaterOut, fd.ToString(), fd.Symbol));

                document.Add(paragraph);
            }


            // Same layout as cooling, with capacity in unit C3 and COP in unit C5. This section
            // can show JollyData when the multifunction override ran.
            if (UnitData.Results.Heating.ToDo && UnitData.Results.Heating.Status)
            {
                table = new PageDocument.Document.Table(valnoLio.Selection.Heating);
                table.Margin = new Padding(0, 0, 0, margin);
                table.AlternateRows = true;
                table.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 65, StringAlignment.Near));
                table.Columns.Add(new PageDocument.Document.TableTextColumn("label", 20, StringAlignment.Near));
                table.Columns.Add(new PageDocument.Document.TableTextColumn("value", 15, StringAlignment.Far));

                fd.Convert(UnitData.Results.Heating.Capacity, FloatingDot.Units.C3);
                table.NewRow(valnoLio.Selection.CapacityPower, fd.Symbol, fd.ToString());

                fd.Convert(UnitData.Results.Heating.COP(), FloatingDot.Units.C5);
                table.NewRow(valnoLio.Selection.COP, fd.Symbol, fd.ToString());

                document.Add(table);

                paragraph = new PageDocument.Document.Paragraph();
                paragraph.FontSize = fontsize;
                paragraph.Format = PageDocument.Document.TextFormat.Small;
                paragraph.Margin = new Padding(0, 0, 0, margin);
                paragraph.Value.Add(
                    string.Format(
                        Common.ResX(ResourceManagers.Tools, "DataDeclaredAs"),
                        Common.GetEN14511label(UnitData.CalculationRule)));

                paragraph.Value.Add(new PageDocument.Document.NewLine());

                // The outer and inner exchangers are read in the order that matches their
                // assignment in SetOperatingData, so each side gets the right label.
                if (isGasReversible)
                {
                    paragraph.Value.Add(valnoLio.Selection.WaterCircuit_sourceSide + ": ");
                    fd.Convert(UnitData.Results.Heating.OuterExchanger.InletTemperature, FloatingDot.Units.D3);
                    paragraph.Value.Add(
                        string.Format("{0} {1} {2}; ", valnoLio.Selection.tempWaterIn, fd.ToString(), fd.Symbol));
                    fd.Convert(UnitData.Results.Heating.OuterExchanger.OutletTemperature, FloatingDot.Units.D3);
                    paragraph.Value.Add(
                        string.Format("{0} {1} {2}.", valnoLio.Selection.tempWaterOut, fd.ToString(), fd.Symbol));

                    paragraph.Value.Add(new PageDocument.Document.NewLine());

                    paragraph.Value.Add(valnoLio.Selection.WaterCircuit_systemSide + ": ");
                    fd.Convert(UnitData.Results.Heating.InnerExchanger.InletTemperature, FloatingDot.Units.D3);
                    paragraph.Value.Add(
                        string.Format("{0} {1} {2}; ", valnoLio.Selection.tempWaterIn, fd.ToString(), fd.Symbol));
                    fd.Convert(UnitData.Results.Heating.InnerExchanger.OutletTemperature, FloatingDot.Units.D3);
                    paragraph.Value.Add(
                        string.Format("{0} {1} {2}.", valnoLio.Selection.tempWaterOut, fd.ToString(), fd.Symbol));
                }
                else
                {
                    paragraph.Value.Add(valnoLio.Selection.WaterCircuit_sourceSide + ": ");
                    fd.Convert(UnitData.Results.Heating.InnerExchanger.InletTemperature, FloatingDot.Units.D3);
                    paragraph.Value.Add(
                        string.Format("{0} {1} {2}; ", valnoLio.Selection.tempWaterIn, fd.ToString(), fd.Symbol));
                    fd.Convert(UnitData.Results.Heating.InnerExchanger.OutletTemperature, FloatingDot.Units.D3);
                    paragraph.Value.Add(
                        string.Format("{0} {1} {2}.", valnoLio.Selection.tempWaterOut, fd.ToString(), fd.Symbol));

                    paragraph.Value.Add(new PageDocument.Document.NewLine());

                    paragraph.Value.Add(valnoLio.Selection.WaterCircuit_systemSide + ": ");
                    fd.Convert(UnitData.Results.Heating.OuterExchanger.InletTemperature, FloatingDot.Units.D3);
                    paragraph.Value.Add(
                        string.Format("{0} {1} {2}; ", valnoLio.Selection.tempWaterIn, fd.ToString(), fd.Symbol));
                    fd.Convert(UnitData.Results.Heating.OuterExchanger.OutletTemperature, FloatingDot.Units.D3);
                    paragraph.Value.Add(
                        string.Format("{0} {1} {2}.", valnoLio.Selection.tempWaterOut, fd.ToString(), fd.Symbol));
                }

                document.Add(paragraph);
            }
        }
    }
}
