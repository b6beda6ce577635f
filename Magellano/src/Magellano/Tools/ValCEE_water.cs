/*
 * Presents a form that turns a chosen water unit into a French-language report of its energy and
 * technical data. The user picks a model family, which fills the unit list from the catalog.
 * Picking a unit builds a configurator and creates a calculator type by name. Calculate then fills
 * a fresh sWWchiller from both, builds a document and shows it in a separate results panel. That
 * panel's save, mail and print buttons go through the same click handler and read the shared
 * UnitData and result_document fields, so a unit must be chosen before Calculate has a
 * configurator and a calculator to use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Magellano.Tools
{
    /// <summary>
    /// Holds the input controls, while results go to a second BackPanel created on demand. Both
    /// panels raise ClickedButton into BottomButtons_Click, which tells the buttons apart by
    /// FiredButton.
    /// </summary>
    public class ValCEE_water : BackPanel
    {
        /// <summary>
        /// Stays null until the first unit code is picked, and is replaced (the old one disposed)
        /// on every later pick.
        /// </summary>
        ConfigBuilder config = null;
        /// <summary>
        /// Replaced on each Calculate. Its CommercialCode also names the saved file and heads the
        /// mailed or printed output.
        /// </summary>
        Aldenex.ChillerSelector.Calculator.sWWchiller UnitData;
        /// <summary>
        /// Created from the unit code in UpdateCode and initialised with that configurator's
        /// engine, so calculator and configurator always belong to the same unit.
        /// </summary>
        Selection.water_to_water._Base uCalc = null;
        /// <summary>
        /// Rebuilt by buildResults on every Calculate, so the export buttons always act on the
        /// latest calculation.
        /// </summary>
        PageDocument.Document result_document;
        /// <summary>
        /// Created on the first Calculate and reused afterwards. Its Title and handlers are set
        /// only at creation, so later calculations keep the first title.
        /// </summary>
        BackPanel show_results;
        private IContainer components;
        private BasicComboRow calc_UnitCode;
        private Panel panel_configurator;
        private Label DescLabel;
        private BasicComboRow calc_UnitModel;
        /// <summary>
        /// Whitelist of ShortName values, applied only when the first model entry (index 0) is
        /// selected.
        /// </summary>
        string[] restrictTo = new string[]{ "NXW", "WS", "HWS", "HWSG", "WFN", "WFI", "WFGN", "WFGI" };
        /// <summary>
        /// Blacklist of ShortName values, applied only for the second model entry (index 1). With
        /// no entries it lets every row through.
        /// </summary>
        string[] skipIf = new string[0];

        /// <summary>
        /// At start only the Calculate button is offered. Every button click is routed to the
        /// shared dispatcher.
        /// </summary>
        public ValCEE_water()
        {
            InitializeComponent();
            ShowButtons = BottomButtons.Calculate;
            ClickedButton += BottomButtons_Click;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Applica lingua
            Common.ApplyResourceToControl(zentaVio.Generic.ResourceManagers.CALCULUS, control_container);
            // Applica testo
            DescLabel.Text = Common.ResX(zentaVio.Generic.ResourceManagers.LOCAL, "ValCEE_Description", "fr");
            // The unit-code caption is taken from the localized texts rather than the resource
            // pass above.
            calc_UnitCode.Text = valnoLio.LocMain.UnitCode;
            BottomButtonTextChange(BottomButtons.Calculate, valnoLio.LocMain.SelLabel_Check);
            // Eventi
            calc_UnitModel.ItemChanged += UpdateModel;
            // Both handlers are hooked before calc_UnitModel.Setup below, so any ItemChanged
            // raised during Setup already reaches UpdateModel. In Setup the texts and values are
            // parallel arrays, and the indexes 0, 1 and 2 ("water_chiller", "water_heatpump",
            // "water_heatingonly") are what UpdateModel and BuildDocument branch on.
            calc_UnitCode.ItemChanged += UpdateCode;
            // Inizializza
            calc_UnitModel.Setup(new string[] { valnoLio.Selection.calc_UnitModel_WaterReversible, valnoLio.Selection.calc_UnitModel_GasReversible, valnoLio.Selection.calc_UnitModel_heat }, new object[] { "water_chiller", "water_heatpump", "water_heatingonly" });
            //
            base.OnLoad(e);
        }
        /// <summary>
        /// Fills the unit-code list from catalog rows for the selected model value, showing
        /// FullName and storing Code at the same index. For example, with model index 0 a row whose
        /// ShortName is "WS" is kept, while a row with a ShortName outside restrictTo is dropped.
        /// </summary>
        private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
        {
            List<string> l = new List<string>();
            List<string> d = new List<string>();
            // When the catalog returns null, the unit-code list keeps its previous items.
            DataTable dt = zentaVio.Generic.GetCatalogData("UNITLIST_NO-OOP", (string)calc_UnitModel.SelectedValue);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Rows the generic layer marks as not selectable are dropped before any model
                    // filter is applied.
                    if (!zentaVio.Generic.IsSelectable(dr["Code"].ToString()))
                        continue;
                    if ((calc_UnitModel.SelectedIndex == 0) && (Array.IndexOf(restrictTo, dr["ShortName"].ToString()) < 0))
                        continue;
                    if ((calc_UnitModel.SelectedIndex == 1) && (Array.IndexOf(skipIf, dr["ShortName"].ToString()) >= 0))
                        continue;
                    l.Add(dr["FullName"].ToString());
                    d.Add(dr["Code"].ToString());
                }
                // l and d grow together, so each display name stays aligned with its code.
                calc_UnitCode.Setup(l.ToArray(), d.ToArray());
            }
        }
        /// <summary>
        /// Swaps in a configurator for the selected code, then creates the matching calculator. The
        /// type name is "Selection.water_to_water." plus the code with every ".UE" removed, so a
        /// code ending in ".UE" shares its calculator with the plain code.
        /// </summary>
        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            String s = calc_UnitCode.SelectedValue.ToString();
            // The previous configurator is disposed before the panel is cleared, so only the new
            // one stays hosted.
            config?.Dispose();
            config = new ConfigBuilder(s);
            config.Dock = DockStyle.Top;
            panel_configurator.Controls.Clear();
            panel_configurator.Controls.Add(config);
            // The calculator type is looked up in the assembly that defines zentaVio.Generic.
            var assembly = typeof(zentaVio.Generic).Assembly;
            uCalc = (Selection.water_to_water._Base)assembly.CreateInstance(@"Selection.water_to_water." + s.Replace(".UE", ""));
            // Calculate reads both config and uCalc, so binding the engine here keeps their data
            // consistent.
            uCalc.Init(config.engine);
        }
        /// <summary>
        /// Handles this panel's Calculate and the results panel's SaveToDisk, SendViaMail and
        /// Print. A disabled sender is ignored, which drops clicks that arrive while a calculation
        /// has the button disabled.
        /// </summary>
        private void BottomButtons_Click(Object sender, ButtonsArgs e)
        {
            Control lThis = (Control)sender;
            if (!lThis.Enabled) return;
            if (e.FiredButton == BottomButtons.SaveToDisk)
            {
                e.handled = true;
                // Genera files
                SaveFileDialog dlg = new SaveFileDialog();
                // Slashes in the commercial code become dashes so it can be used as a file name.
                // For example, "A/B" gives "A-B_CEE".
                dlg.FileName = UnitData.CommercialCode.Replace(@"/", @"-") + @"_CEE";
                dlg.DefaultExt = "pdf";
                dlg.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    this.Cursor = Cursors.WaitCursor;
                    // FilterIndex is 1-based and follows the order of the Filter string: 1 is PDF,
                    // 2 is RTF.
                    switch (dlg.FilterIndex)
                    {
                        case 1:
                            Common.SavePDF(dlg.FileName, UnitData.CommercialCode, result_document);
                            break;
                        case 2:
                            Common.SaveRTF(dlg.FileName, UnitData.CommercialCode, result_document);
                            break;
                        case 3:
                            Common.SaveXLS(dlg.FileName, UnitData.CommercialCode, result_document);
                            break;
                    }
                    // The cursor is restored only after the chosen export finishes.
                    this.Cursor = Cursors.Default;
                }

                return;
            }
            if (e.FiredButton == BottomButtons.SendViaMail)
            {
                e.handled = true;
                Common.SendViaMail(UnitData.CommercialCode, result_document);
                return;
            }
            // Renders a PDF into memory and hands it back through e.Data only when SavePDF reports
            // success. Unlike the other branches, e.handled is left unset here.
            if (e.FiredButton == BottomButtons.Print)
            {
                // PAGE 1 - PREPARA DATI
                MemoryStream result = new MemoryStream();
                if (Common.SavePDF(result, false, UnitData.CommercialCode, result_document))
                    e.Data = result;
                return;
            }
            // Any other button is ignored from here on.
            if (e.FiredButton != BottomButtons.Calculate) return;
            // Lancia calcolo
            lThis.Enabled = false;
            e.handled = true;
            this.Cursor = Cursors.WaitCursor;

            // Calcola
            UnitData = new Aldenex.ChillerSelector.Calculator.sWWchiller();
            UnitData.UnitCode = config.UnitCode;
            UnitData.CommercialCode = config.CommercialCode;
            // The recovery inlet temperature is seeded as outlet minus delta before GetUnitData
            // runs. For example, an outlet of 45 with a delta of 5 gives 40.
            UnitData.Results.Recovery.InnerExchanger.InletTemperature = uCalc.RECOVERY_WATER_OUT - uCalc.RECOVERY_WATER_DT;
            // Passed by ref, so the calculator may fill this object or replace it.
            uCalc.GetUnitData(ref UnitData);

            // Crea pagina risultati
            if (show_results == null)
            {
                show_results = new BackPanel();
                show_results.Title = UnitData.CommercialCode;
                show_results.ShowButtons = BottomButtons.SaveToDisk | BottomButtons.Print | BottomButtons.SendViaMail;
                // The results panel reuses this dispatcher, and its Tag points back here.
                show_results.ClickedButton += BottomButtons_Click;
                show_results.Tag = this;
            }

            // Mostra risultati
            buildResults();

            this.Cursor = Cursors.Default;

            // The results panel is shown against this panel's Parent.
            show_results.Show(Parent);
            lThis.Enabled = true;
        }
        /// <summary>
        /// Does nothing until the results panel exists. Otherwise it builds a new document, renders
        /// it into a WinForms control that replaces the panel's previous content, and resizes after
        /// the control is added.
        /// </summary>
        private void buildResults()
        {
            if (show_results == null) return;
            // Crea documento
            result_document = new PageDocument.Document();

            BuildDocument(result_document);

            // Crea renderizzazione
            PageDocument.Renderers.WinFormRenderer2 ren = new PageDocument.Renderers.WinFormRenderer2();
            Control result = ren.Render(result_document);
            result.Dock = DockStyle.Fill;

            show_results.Clear();
            show_results.Add(result);

            // Called only after the rendered control has been placed in the results panel.
            ren.ResizeControls();
        }
        /// <summary>
        /// Writes a header section, a description paragraph, a table of configurator fields and a
        /// technical data table. The layout depends on the model index and on which energy values
        /// are nonzero. The language is fixed to "fr".
        /// </summary>
        private void BuildDocument(PageDocument.Document document)
        {
            PageDocument.Document.Table table;
            PageDocument.Document.Paragraph paragraph;
            // Leaves 20 below the description and the technical table, and 40 below the
            // configuration table.
            int Elem_Margin = 20;

            // Formatter
            zentaVio.FloatingDot ff = new zentaVio.FloatingDot();
            ff.SetConversions(zentaVio.MySession.Current.AppSystem);
            ff.SetLocalization();
            ff.ParseCertifications(UnitData.Certifications);

            document.Language = "fr";
            document.Title = UnitData.CommercialCode;
            document.PrintPageNumbers = false;

            // Costruisce documento
            document.Add(new PageDocument.Document.Section(Common.ResX(zentaVio.Generic.ResourceManagers.LOCAL, "ValCEE_Title", document.Language)));
            document.Add(paragraph = new PageDocument.Document.Paragraph(Common.ResX(zentaVio.Generic.ResourceManagers.LOCAL, "ValCEE_Description", document.Language)) { Margin = new Padding(0, 0, 0, Elem_Margin) });

            // Rows
            table = new PageDocument.Document.Table(Common.ResX(zentaVio.Generic.ResourceManagers.TITLES, "Title", document.Language));
            // The two column widths (30 and 70) add up to 100, as do the four widths of the next
            // table (45, 15, 20 and 20).
            table.Margin = new Padding(0, 0, 0, Elem_Margin * 2);
            table.AlternateRows = true;
            table.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 30));
            table.Columns.Add(new PageDocument.Document.TableTextColumn("label", 70));
            table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.LOCAL, "UnitCode", document.Language), zentaVio.Generic.GetUnitShortName(config.UnitCode));
            // One row per configurator field, with each value prefixed by "<!>".
            foreach (Tuple<string, string> f in config.GetFields(document.Language))
                table.NewRow(f.Item1, "<!>" + f.Item2);
            document.Add(table);
            document.Add(new PageDocument.Document.NewLine());

            // Credenziali unitarie
            table = new PageDocument.Document.Table(Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "prw_TechData", document.Language));
            table.Margin = new Padding(0, 0, 0, Elem_Margin);
            table.AlternateRows = true;
            table.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 45));
            table.Columns.Add(new PageDocument.Document.TableTextColumn("temp", 15));
            table.Columns.Add(new PageDocument.Document.TableTextColumn("label", 20));
            table.Columns.Add(new PageDocument.Document.TableTextColumn("value", 20, StringAlignment.Far));
            //
            if (calc_UnitModel.SelectedIndex == 1 || calc_UnitModel.SelectedIndex == 2)
            {
                // POMPA DI CALORE
                if (UnitData.EnergyData.MODENE == "H")
                {
                    // This is the MODENE "H" case. A BASTEM of 1 labels the rows 35 °C and any
                    // other value labels them 55 °C. Each SCOP row is derived from the eta value
                    // through CalculateSCOP.
                    String ft = UnitData.EnergyData.BASTEM == 1 ? "35 °C" : "55 °C";
                    table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_Pdesignh", document.Language), ft, Common.Usymb[(int)Common.ForceUnits.kW], zentaVio.Generic.Fmt_2d(UnitData.EnergyData.PNOMIN));
                    table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_eta", document.Language), ft, Common.Usymb[(int)Common.ForceUnits.Percentage], zentaVio.Generic.Fmt_2d(UnitData.EnergyData.ETAS));
                    table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_Scop", document.Language), ft, Common.Usymb[(int)Common.ForceUnits.W_W], zentaVio.Generic.Fmt_2d(zentaVio.Generic.CalculateSCOP(UnitData.EnergyData.ETAS, true)));
                    // An extra 35 °C block follows a blank row only when BASTEM is not 1 and both
                    // PRATBA and NSBA are nonzero. For example, BASTEM 2, PRATBA 10 and NSBA 120
                    // give a 55 °C block, a blank row, then a 35 °C block.
                    if (UnitData.EnergyData.BASTEM != 1 && UnitData.EnergyData.PRATBA != 0 && UnitData.EnergyData.NSBA != 0)
                    {
                        table.NewRow(string.Empty, string.Empty, string.Empty, string.Empty);
                        ft = "35 °C";
                        table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_Pdesignh", document.Language), ft, Common.Usymb[(int)Common.ForceUnits.kW], zentaVio.Generic.Fmt_2d(UnitData.EnergyData.PRATBA));
                        table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_eta", document.Language), ft, Common.Usymb[(int)Common.ForceUnits.Percentage], zentaVio.Generic.Fmt_2d(UnitData.EnergyData.NSBA));
                        table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_Scop", document.Language), ft, Common.Usymb[(int)Common.ForceUnits.W_W], zentaVio.Generic.Fmt_2d(zentaVio.Generic.CalculateSCOP(UnitData.EnergyData.NSBA, true)));
                    }
                }
                else
                {
                    // MEDIA
                    if (UnitData.EnergyData.NSMA != 0)
                    {
                        // In the other case, each block appears only when its NS value is nonzero:
                        // the 55 °C block uses NSMA and PRATMA.
                        table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_Pdesignh", document.Language), "55 °C", Common.Usymb[(int)Common.ForceUnits.kW], zentaVio.Generic.Fmt_2d(UnitData.EnergyData.PRATMA));
                        table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_eta", document.Language), "55 °C", Common.Usymb[(int)Common.ForceUnits.Percentage], zentaVio.Generic.Fmt_2d(UnitData.EnergyData.NSMA));
                        table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_Scop", document.Language), "55 °C", Common.Usymb[(int)Common.ForceUnits.W_W], zentaVio.Generic.Fmt_2d(zentaVio.Generic.CalculateSCOP(UnitData.EnergyData.NSMA, true)));
                    }
                    // BASSA
                    if (UnitData.EnergyData.NSBA != 0)
                    {
                        // The blank separator is added only when the 55 °C block already wrote
                        // rows. So NSMA 0 with a nonzero NSBA gives a lone 35 °C block with no
                        // leading blank.
                        if (table.Rows.Count > 0)
                            table.NewRow(string.Empty, string.Empty, string.Empty, string.Empty);
                        table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_Pdesignh", document.Language), "35 °C", Common.Usymb[(int)Common.ForceUnits.kW], zentaVio.Generic.Fmt_2d(UnitData.EnergyData.PRATBA));
                        table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_eta", document.Language), "35 °C", Common.Usymb[(int)Common.ForceUnits.Percentage], zentaVio.Generic.Fmt_2d(UnitData.EnergyData.NSBA));
                        table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "Energy_Scop", document.Language), "35 °C", Common.Usymb[(int)Common.ForceUnits.W_W], zentaVio.Generic.Fmt_2d(zentaVio.Generic.CalculateSCOP(UnitData.EnergyData.NSBA, true)));
                    }
                }
            }
            else
            {
                // --- Chiller ---
                if (UnitData.GeneralData.CoolingCircuit.OnOffMaximumPower > 0)
                {
                    // A maximum power row appears only for a positive value. Convert stores the
                    // value, and Symbol and ToString then render it in the session's units.
                    ff.Convert(UnitData.GeneralData.CoolingCircuit.OnOffMaximumPower, zentaVio.FloatingDot.Units.kW);
                    table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "CompressorsMaximumAbsorbedPower", document.Language) + " (" + Common.ResX(zentaVio.Generic.ResourceManagers.VARIE4, "MotorDriver_1", document.Language) + ")", null, ff.Symbol, ff.ToString());
                }
                if (UnitData.GeneralData.CoolingCircuit.InverterMaximumPower > 0)
                {
                    ff.Convert(UnitData.GeneralData.CoolingCircuit.InverterMaximumPower, zentaVio.FloatingDot.Units.kW);
                    table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "CompressorsMaximumAbsorbedPower", document.Language) + " (" + Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "calc_UnitCompressor_inverter", document.Language) + ")", null, ff.Symbol, ff.ToString());
                }
                // The answer is "OptionYes" only for the onSeries, TW_QDIRECT and NN_QDIRECT
                // drivers. The label's text uses "fr" directly, which matches document.Language
                // here.
                table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.LOCAL, "ValCEE_SpeedControl", "fr") + " (" + Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "calc_UnitCompressor", document.Language) + ")", null, string.Empty, Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.onSeries || UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.TW_QDIRECT || UnitData.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.NN_QDIRECT ? "OptionYes" : "OptionNo", document.Language));
                //
                if (UnitData.Results.hasOuterPumps())
                {
                    // Sums MaximumAbsorbedPower over every outer pump and converts the total from
                    // W. Speed control counts as "yes" when the "pump_geo" field text contains
                    // "inverter" in any letter case.
                    ff.Convert((double)UnitData.Results.Cooling.OuterPumps.Select(x => x.MaximumAbsorbedPower).Sum(), zentaVio.FloatingDot.Units.W);
                    table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "TotalAbsorbedPower", document.Language) + " (" + Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "PumpKit", document.Language) + " - " + Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "GEOside", document.Language) + ")", null, ff.Symbol, ff.ToString());
                    table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.LOCAL, "ValCEE_SpeedControl", "fr") + " (" + Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "PumpKit", document.Language) + " - " + Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "GEOside", document.Language) + ")", null, string.Empty, Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, config.GetField("pump_geo", "it").ToLower().Contains("inverter") ? "OptionYes" : "OptionNo", document.Language));
                }

                if (UnitData.Results.hasInnerPumps())
                {
                    // Same as the outer pumps, but over the inner pumps and the "pump_user" field.
                    ff.Convert((double)UnitData.Results.Cooling.InnerPumps.Select(x => x.MaximumAbsorbedPower).Sum(), zentaVio.FloatingDot.Units.W);
                    table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "TotalAbsorbedPower", document.Language) + " (" + Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "PumpKit", document.Language) + " - " + Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "SYSside", document.Language) + ")", null, ff.Symbol, ff.ToString());
                    table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.LOCAL, "ValCEE_SpeedControl", "fr") + " (" + Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "PumpKit", document.Language) + " - " + Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "SYSside", document.Language) + ")", null, string.Empty, Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, config.GetField("pump_user", "it").ToLower().Contains("inverter") ? "OptionYes" : "OptionNo", document.Language));
                }

                // Both floating rows are always written as "OptionYes" in the chiller branch.
                table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "HPfloating", document.Language), null, string.Empty, Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "OptionYes", document.Language));
                table.NewRow(Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "LPfloating", document.Language), null, string.Empty, Common.ResX(zentaVio.Generic.ResourceManagers.CALCULUS, "OptionYes", document.Language));
            }
            // The technical table is added even when no rows were written into it.
            document.Add(table);
        }
        /// <summary>
        /// The designer container is disposed only on an explicit dispose, and base.Dispose runs
        /// last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }
        /// <summary>
        /// Every input control docks to the top. With Dock Top the last control added sits highest,
        /// so this adding order stacks the description, model list, unit list and configurator from
        /// the top down, matching their Location values.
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
            // 
            // panel_left
            // 
            panel_left.Size = new System.Drawing.Size(333, 590);
            // 
            // control_container
            // 
            control_container.Controls.Add(panel_configurator);
            control_container.Controls.Add(calc_UnitCode);
            control_container.Controls.Add(calc_UnitModel);
            control_container.Controls.Add(DescLabel);
            control_container.MaximumSize = new System.Drawing.Size(512, 0);
            control_container.MinimumSize = new System.Drawing.Size(512, 0);
            control_container.Size = new System.Drawing.Size(512, 229);
            // 
            // data_container
            // 
            data_container.Size = new System.Drawing.Size(528, 591);
            data_container.Controls.SetChildIndex(control_container, 0);
            // 
            // calc_UnitCode
            // 
            calc_UnitCode.BackColor = Color.White;
            calc_UnitCode.Caption = "caption";
            calc_UnitCode.Dock = DockStyle.Top;
            calc_UnitCode.Items = new string[0];
            calc_UnitCode.Location = new Point(0, 136);
            calc_UnitCode.Name = "calc_UnitCode";
            calc_UnitCode.Padding = new Padding(7, 16, 7, 7);
            calc_UnitCode.SelectedIndex = -1;
            calc_UnitCode.Size = new System.Drawing.Size(512, 61);
            calc_UnitCode.TabIndex = 2;
            calc_UnitCode.TextNote = "";
            // 
            // panel_configurator
            // 
            panel_configurator.AutoSize = true;
            panel_configurator.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel_configurator.BackColor = Color.White;
            panel_configurator.Dock = DockStyle.Top;
            panel_configurator.Location = new Point(0, 197);
            panel_configurator.MinimumSize = new Size(0, 16);
            panel_configurator.Name = "panel_configurator";
            panel_configurator.Size = new System.Drawing.Size(512, 16);
            panel_configurator.TabIndex = 3;
            // 
            // DescLabel
            // 
            DescLabel.Dock = DockStyle.Top;
            DescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            DescLabel.Location = new Point(0, 25);
            DescLabel.Name = "DescLabel";
            DescLabel.Size = new System.Drawing.Size(512, 50);
            DescLabel.TabIndex = 0;
            DescLabel.Text = "label1";
            // 
            // calc_UnitModel
            // 
            calc_UnitModel.BackColor = Color.White;
            calc_UnitModel.Caption = "caption";
            calc_UnitModel.Dock = DockStyle.Top;
            calc_UnitModel.Items = new string[0];
            calc_UnitModel.Location = new Point(0, 75);
            calc_UnitModel.Name = "calc_UnitModel";
            calc_UnitModel.Padding = new Padding(7, 16, 7, 7);
            calc_UnitModel.SelectedIndex = -1;
            calc_UnitModel.Size = new System.Drawing.Size(512, 61);
            calc_UnitModel.TabIndex = 1;
            calc_UnitModel.TextNote = "";
            // 
            // ValCEE_air
            // 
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
