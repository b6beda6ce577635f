/*
 * Lets the user pick an air-source heat pump or polyvalent unit, configure it, rate it at fixed
 * cooling and heating conditions, and produce a declaration of whether its EER and COP meet set
 * thresholds. OnLoad fills the unit combo from two catalog tables. Each selection runs UpdateCode,
 * which replaces the configurator and creates the matching calculator by reflection. The Calculate
 * button fills operating data, runs the calculator, handles failure, then opens a results panel
 * whose document comes from buildResults and BuildDocument. Save, mail and print read UnitData and
 * result_document, so they depend on a successful Calculate having run first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using PageDocument;
using PageDocument.Renderers;
using Selection.air_to_water;

namespace Magellano.Tools
{
    public partial class DetFisc_air : BackPanel
    {
        /// <summary>
        /// Configurator for the selected unit. It supplies UnitCode, CommercialCode, the
        /// calculation engine and the field list printed in the document; UpdateCode disposes and
        /// replaces it on every selection change.
        /// </summary>
        private ConfigBuilder config;

        /// <summary>
        /// Filled by the latest Calculate and read by BuildDocument and by the save, mail and print
        /// branches; it stays null until Calculate has run.
        /// </summary>
        private sAWchiller UnitData;
        /// <summary>
        /// Calculator instance matching the selected code, recreated in UpdateCode and bound to the
        /// current configurator's engine.
        /// </summary>
        private _Base uCalc;
        /// <summary>
        /// Replaced on every buildResults call; the save, mail and print branches export whichever
        /// document was built last.
        /// </summary>
        private PageDocument.Document result_document;
        /// <summary>
        /// Panel opened after a successful calculation. Its buttons are routed back into
        /// BottomButtons_Click.
        /// </summary>
        private BackPanel show_results;
        
        public DetFisc_air()
        {
            InitializeComponent();

            // Only Calculate appears on this panel; the same handler also serves the results
            // panel's buttons.
            this.ShowButtons = BottomButtons.Calculate;
            ClickedButton += new EventHandler<ButtonsArgs>(BottomButtons_Click);
        }

        protected override void OnLoad(EventArgs e)
        {
            Common.ApplyResourceToControl(ResourceManagers.messages, this.control_container);
            this.DescLabel.Text = Common.ResX(ResourceManagers.infotexts, "DetFisc_desc", "it");

            this.calc_UnitCode.Text = LocMain.UnitCode;

            this.BottomButtonTextChange(BottomButtons.Calculate, LocMain.SelLabel_Check, null);

            // Attached before Setup, so if Setup raises ItemChanged for the initial index,
            // UpdateCode already builds config and uCalc.
            this.calc_UnitCode.ItemChanged += new EventHandler<BasicComboRow.SelectedItem>(this.UpdateCode);

            // Either lookup can return null. Without heat pumps the combo is left unfilled, and
            // without polyvalent units only heat pumps are listed.
            System.Data.DataTable heatpumps = Generic.GetCatalogData("UNITLIST_NO-OOP", "air_heatpump");
            System.Data.DataTable polyvalent = Generic.GetCatalogData("UNITLIST_NO-OOP", "air_multifunction");

            if (heatpumps != null)
            {
                List<string> fulls = new List<string>();
                List<string> codes = new List<string>();

                if (polyvalent != null)
                {
                    // quelli senza recupero, se sono in elenco metto solo quelli
                    foreach (DataRow polyvalent_row in polyvalent.Rows)
                    {
                        // Rows are copied by ItemArray, so the polyvalent table's columns must
                        // line up with the heat pump table's. Codes containing "_UP" are skipped:
                        // a code "X_UP" is not listed, while "X" is.
                        if (!polyvalent_row["Code"].ToString().Contains("_UP"))
                            heatpumps.Rows.Add(polyvalent_row.ItemArray);
                    }

                    // The sort is applied only when polyvalent rows were merged; otherwise the
                    // view keeps the catalog order.
                    heatpumps.DefaultView.Sort = "ShortName";
                }

                foreach (DataRowView heatpump in heatpumps.DefaultView)
                {
                    // Only codes accepted by IsSelectable are listed. fulls and codes grow
                    // together, so the same index gives the display name and the code.
                    if (Generic.IsSelectable(heatpump["Code"].ToString()))
                    {
                        fulls.Add(heatpump["FullName"].ToString());
                        codes.Add(heatpump["Code"].ToString());
                    }
                }

                // The display names and codes are passed as parallel arrays, with index 0 as the
                // starting selection.
                this.calc_UnitCode.Setup(fulls.ToArray(), codes.ToArray(), 0);
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Reads the subtype of the currently configured unit. SetOperatingData uses it to enable
        /// recovery, and Calculate uses it to swap in the free-cooling results.
        /// </summary>
        bool isPolyvalent { get { return Generic.GetSubType(config.UnitCode) == "air_multifunction"; } }
        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            string code = this.calc_UnitCode.SelectedValue.ToString();

            // The previous configurator is disposed before it is replaced, so a selection change
            // leaves only one live instance.
            if (config != null)
                config.Dispose();

            config = new ConfigBuilder(code);
            config.Dock = DockStyle.Top;

            // The panel is cleared first, so it always holds just the current configurator.
            panel_configurator.Controls.Clear();
            panel_configurator.Controls.Add(config);

            System.Reflection.Assembly assembly = typeof(Generic).Assembly;
            // The calculator type name is built from the code with ".UE" removed and is looked up
            // in the assembly that contains Generic. For example, code "ABC.UE" gives
            // "Selection.air_to_water.ABC".
            uCalc = (_Base)assembly.CreateInstance("Selection.air_to_water." + code.Replace(".UE", ""));
            // Binding the calculator to the configurator's engine lets the options chosen there
            // reach the calculation.
            uCalc.Init(config.engine);
            uCalc.SkipStatusOnErrors = MySession.Current.User.IsFunzionario();
        }

        private void BottomButtons_Click(object sender, ButtonsArgs e)
        {
            Control button = (Control)sender;
            // Calculate disables its button while it works, so a click that arrives during a
            // calculation is ignored here.
            if (!button.Enabled)
                return;

            if (e.FiredButton == BottomButtons.SaveToDisk)
            {
                e.handled = true;

                SaveFileDialog sfd = new SaveFileDialog();
                // "/" is replaced because it cannot appear in a file name. Commercial code "AB/12"
                // gives a default name of "AB-12_DetFisc".
                sfd.FileName = UnitData.CommercialCode.Replace("/", "-") + "_DetFisc";
                sfd.DefaultExt = "pdf";
                sfd.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf";

                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    this.Cursor = Cursors.WaitCursor;
                    // FilterIndex is 1-based and follows the order of Filter: 1 is PDF and 2 is
                    // RTF.
                    switch (sfd.FilterIndex)
                    {
                        case 1:
                            Common.SavePDF(sfd.FileName, UnitData.CommercialCode, result_document);
                            break;
                        case 2:
                            Common.SaveRTF(sfd.FileName, UnitData.CommercialCode, result_document);
                            break;
                        case 3:
                            Common.SaveXLS(sfd.FileName, UnitData.CommercialCode, result_document);
                            break;
                    }
                    // The cursor is reset only after the dialog returned OK. A cancelled dialog
                    // never changed it.
                    this.Cursor = Cursors.Default;
                }
            }
            else if (e.FiredButton == BottomButtons.SendViaMail)
            {
                e.handled = true;
                // Sends the document built by the last successful Calculate.
                Common.SendViaMail(UnitData.CommercialCode, result_document);
            }
            else if (e.FiredButton == BottomButtons.Print)
            {
                // Unlike the other branches, this one leaves e.handled false. The PDF stream is
                // handed back through e.Data only when SavePDF returns true.
                MemoryStream pdfData = new MemoryStream();
                if (Common.SavePDF(pdfData, false, UnitData.CommercialCode, result_document))
                    e.Data = pdfData;
            }
            else if (e.FiredButton == BottomButtons.Calculate)
            {
                // The button is disabled so repeated clicks are ignored. It is re-enabled on every
                // path below that returns or finishes.
                button.Enabled = false;
                e.handled = true;
                this.Cursor = Cursors.WaitCursor;

                // A fresh result object is made for each calculation. Only the unit and commercial
                // codes come from the configurator; every rating condition comes from
                // SetOperatingData.
                UnitData = new sAWchiller();
                UnitData.UnitCode = config.UnitCode;
                UnitData.CommercialCode = config.CommercialCode;

                // This must run after UnitCode is set, because SetOperatingData reads the unit
                // code to choose the fan pressure.
                SetOperatingData(UnitData);

                // The calculator fills UnitData through the ref argument and reports whether it
                // produced a result.
                bool calculated = uCalc.GetUnitData(ref UnitData, true);

                // non ci sono risultati il motivo potrebbe essere acqua trppa o lato aria
                if (calculated == false && MySession.Current.User.IsFunzionario())
                {
                    // verifico se il problema è l'acqua
                    CalculationMessage[] w = UnitData.Messages.Where(o => o.message == eCalcMessages.calcMethodNotRespected || o.message == eCalcMessages.WaterFlowOutOfRange || o.message == eCalcMessages.WaterFlowTooHigh || o.message == eCalcMessages.WaterPressureDropTooHigh).ToArray();
                    // For IsFunzionario users, a failure is downgraded to a warning only when
                    // every message is one of the four water-side kinds; any other message keeps
                    // it a failure. An empty message list also counts as equal, since 0 equals 0.
                    if (w.Length == UnitData.Messages.Count)
                    {
                        calculated = true;
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(this.FindForm(), "Attenzione! La portata dell'acqua è fuori dai limiti dello scambiatore e/o della pompa.", valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        button.Enabled = true;
                    }
                }

                // On failure, IsFunzionario users see the detailed error texts and others see a
                // generic resource text. The method then returns with the button re-enabled,
                // leaving any earlier results panel and document untouched.
                if (!calculated)
                {
                    this.Cursor = Cursors.Default;

                    string message = null;
                    if (MySession.Current.User.IsFunzionario())
                    {
                        message = valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, Common.GetErrorText(UnitData.Messages, null, false).ToArray());
                    }
                    else
                    {
                        message = Common.ResX(ResourceManagers.infotexts, "DetFisc_NoResults", "it");
                    }

                    MessageBox.Show(this.FindForm(), message, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    button.Enabled = true;
                    return;
                }

                // For a polyvalent unit configured with application "2", the heating results are
                // replaced by the free-cooling results before the document is built.
                if (isPolyvalent && config.IsValue("application", "2"))
                    UnitData.Results.Heating = UnitData.Results.FreeCooling;

                // Each calculation opens a new panel. Its Tag points back here, and its buttons
                // reach the SaveToDisk, SendViaMail and Print branches of this handler.
                show_results = new BackPanel();
                show_results.Title = UnitData.CommercialCode;
                show_results.ShowButtons = BottomButtons.SaveToDisk | BottomButtons.SendViaMail | BottomButtons.Print;
                show_results.ClickedButton += new EventHandler<ButtonsArgs>(BottomButtons_Click);
                show_results.Tag = this;

                // show_results must be assigned first, because buildResults returns without doing
                // anything when it is null.
                buildResults();
                this.Cursor = Cursors.Default;
                show_results.Show(this.Parent);
                button.Enabled = true;
            }
        }

        private void buildResults()
        {
            // Nothing is rendered unless a results panel exists to hold the output.
            if (show_results == null)
                return;

            // Assigning here updates the document that the later save, mail and print actions
            // export.
            result_document = new PageDocument.Document();

            BuildDocument(result_document);
            PageDocument.Renderers.WinFormRenderer2 r = new PageDocument.Renderers.WinFormRenderer2();

            // The rendered control fills the panel. The panel is cleared first so that only this
            // result is shown, and the renderer resizes its controls after they are added.
            Control c = r.Render(result_document, null);
            c.Dock = DockStyle.Fill;

            show_results.Clear();
            show_results.Add(c);
            r.ResizeControls(0);
        }
        private void SetOperatingData(sAWchiller unitDS)
        {
            // Sets the fixed rating conditions used for the declaration. The sound pressure
            // distance and fouling are zero, and glycol is ethylene at 0.
            unitDS.Description = string.Empty;
            unitDS.CalculationRule = CalculationRules.UNI_CEI;
            unitDS.Results.SoundPressureDistance = 0;

            // The checks read the field UnitData rather than unitDS; they are the same object when
            // called from Calculate. A ductable fan is asked for 300 available pressure, or 200
            // for codes starting with "CL_". Without a ductable fan it is 0.
            if (Generic.HasFanDuctable(UnitData.UnitCode))
            {
                unitDS.Results.FanRequestedAvailablePressure = 300;
                if (this.UnitData.UnitCode.StartsWith("CL_"))
                    unitDS.Results.FanRequestedAvailablePressure = 200;
            }
            else
                unitDS.Results.FanRequestedAvailablePressure = 0;

            uCalc.hasOptionalXP10 = false;

            // raffreddamento
            unitDS.Results.Cooling = new AirToWaterResults.Data();
            unitDS.Results.Cooling.ToDo = true;
            // Cooling is rated at 35 outside dry-bulb with water entering at 23 and leaving at 18,
            // so ThermalStep is 23 - 18 = 5. The water exchanger is calculated from flow.
            unitDS.Results.Cooling.AirExchanger.DryTemperature = 35;
            unitDS.Results.Cooling.WaterExchanger.InletTemperature = 23;
            unitDS.Results.Cooling.WaterExchanger.OutletTemperature = 18;
            unitDS.Results.Cooling.WaterExchanger.ThermalStep = 5;
            unitDS.Results.Cooling.WaterExchanger.Flow_no_glycol = 0;
            unitDS.Results.Cooling.WaterExchanger.GlycolType = glycolData.GlycolType.ETHYLENE;
            unitDS.Results.Cooling.WaterExchanger.Glycol = 0;
            unitDS.Results.Cooling.WaterExchanger.Fouling = 0;

            unitDS.Results.HeightASL = 0;
            unitDS.Results.LowAirTemperature = 5;
            unitDS.Results.Cooling.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;

            // Part-load points are cleared so that only the single full-load rating is calculated.
            unitDS.Results.Cooling.PartLoadData.Clear();

            // freecooling
            unitDS.Results.FreeCooling = new AirToWaterResults.Data();
            // Free cooling is not requested. After a calculation, its results are copied into
            // heating only in the polyvalent case handled in Calculate.
            unitDS.Results.FreeCooling.ToDo = false;

            // riscaldamento
            unitDS.Results.Heating = new AirToWaterResults.Data();
            unitDS.Results.Heating.ToDo = true;
            // Heating is rated at 7 dry-bulb and 6 wet-bulb outside air, with water going from 30
            // to 35, a step of 5.
            unitDS.Results.Heating.AirExchanger.DryTemperature = 7;
            unitDS.Results.Heating.AirExchanger.WetTemperature = 6;
            unitDS.Results.Heating.WaterExchanger.InletTemperature = 30;
            unitDS.Results.Heating.WaterExchanger.OutletTemperature = 35;
            unitDS.Results.Heating.WaterExchanger.ThermalStep = 5;
            unitDS.Results.Heating.WaterExchanger.Flow_no_glycol = 0;
            unitDS.Results.Heating.WaterExchanger.GlycolType = glycolData.GlycolType.ETHYLENE;
            unitDS.Results.Heating.WaterExchanger.Glycol = 0;
            unitDS.Results.Heating.WaterExchanger.Fouling = 0;
            unitDS.Results.Heating.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;

            unitDS.Results.Heating.PartLoadData.Clear();

            // recupero
            unitDS.Results.Recovery = new AirToWaterResults.Data();
            // Recovery is requested only for polyvalent units. Those units get 30/35 water from
            // the override below, so the 40/45 values stand only when recovery is off.
            unitDS.Results.Recovery.ToDo = isPolyvalent;
            unitDS.Results.Recovery.AirExchanger.DryTemperature = 7; // stesso C
            unitDS.Results.Recovery.AirExchanger.WetTemperature = 6;
            unitDS.Results.Recovery.WaterExchanger.InletTemperature = 40;
            unitDS.Results.Recovery.WaterExchanger.OutletTemperature = 45;
            unitDS.Results.Recovery.WaterExchanger.ThermalStep = 5;
            unitDS.Results.Recovery.WaterExchanger.Flow_no_glycol = 0;
            unitDS.Results.Recovery.WaterExchanger.GlycolType = glycolData.GlycolType.ETHYLENE;
            unitDS.Results.Recovery.WaterExchanger.Glycol = 0;
            unitDS.Results.Recovery.WaterExchanger.Fouling = 0;
            unitDS.Results.Recovery.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
            if (isPolyvalent)
            {
                unitDS.Results.Recovery.WaterExchanger.InletTemperature = 30;
                unitDS.Results.Recovery.WaterExchanger.OutletTemperature = 35;
            }
        }

        void BuildDocument(PageDocument.Document document)
        {
            // Base spacing unit for the document. The machine data table uses twice this value as
            // its bottom margin.
            int extraspace = 20;

            // determino conformità a D.M. 26/06/2015 - Linee guida applicative
            bool idoneo;

            // The converter is reused for every value below. Each Convert call overwrites the
            // previous value, Symbol and RoundedValue.
            FloatingDot dot = new FloatingDot();
            dot.SetConversions(MySession.Current.AppSystem);
            dot.SetLocalization(null);
            dot.ParseCertifications(UnitData.Certifications);

            // EER and COP are compared after conversion and rounding, so the test uses the same
            // values the document prints.
            dot.Convert(UnitData.Results.Cooling.COP(), FloatingDot.Units.EER);
            double eer = dot.RoundedValue;

            dot.Convert(UnitData.Results.Heating.COP(), FloatingDot.Units.COPw);
            double cop = dot.RoundedValue;

            // Both EER and COP must reach their thresholds, and the tier is chosen by heating
            // capacity above 35000. Brushness, IE4 and Inverter drivers need 3.33/3.61 above that
            // capacity or 3.61/3.89 below it; other drivers need 3.5/3.8 or 3.8/4.1. For example,
            // capacity 40000 with another driver, EER 3.6 and COP 3.7 fails because 3.7 < 3.8.
            if (UnitData.GeneralData.CoolingCircuit.Driver == MotorDrivers.Brushness || UnitData.GeneralData.CoolingCircuit.Driver == MotorDrivers.IE4 || UnitData.GeneralData.CoolingCircuit.Driver == MotorDrivers.Inverter)
                idoneo = !(eer < (UnitData.Results.Heating.Capacity > 35000 ? 3.33 : 3.61) || cop < (UnitData.Results.Heating.Capacity > 35000 ? 3.61 : 3.89));
            else
                idoneo = !(eer < (UnitData.Results.Heating.Capacity > 35000 ? 3.5 : 3.8) || cop < (UnitData.Results.Heating.Capacity > 35000 ? 3.8 : 4.1));

            document.Language = null;
            document.Title = UnitData.CommercialCode;
            document.PrintHeaderAndFooter = true;
            document.PrintPageNumbers = false;

            document.Add(new Document.Section(Common.ResX(ResourceManagers.infotexts, "ManufacturerDeclaration", "it")));

            Document.Paragraph pag = new Document.Paragraph();
            pag.Margin = new Padding(0, 0, 0, extraspace);

            // The OK and NO texts receive the commercial code as their first format argument.
            if (idoneo)
                pag.Value.Add(string.Format(Common.ResX(ResourceManagers.infotexts, "DetFisc_OK", "it"), UnitData.CommercialCode));
            else
                pag.Value.Add(string.Format(Common.ResX(ResourceManagers.infotexts, "DetFisc_NO", "it"), UnitData.CommercialCode));

            document.Add(pag);


            // dati macchina
            Document.Table tab = new Document.Table();
            tab.Margin = new Padding(0, 0, 0, extraspace * 2);
            tab.AlternateRows = true;
            tab.Columns.Add(new Document.TableTextColumn("caption", 30, StringAlignment.Near));
            tab.Columns.Add(new Document.TableTextColumn("label", 70, StringAlignment.Near));

            // The first row holds the unit's short name, followed by one row for each configurator
            // field.
            tab.NewRow(LocMain.UnitCode, Generic.GetUnitShortName(config.UnitCode));

            foreach (var param in config.GetFields())
                tab.NewRow(param.Item1, "<!>" + param.Item2);

            document.Add(tab);

            document.Add(new Document.NewLine());


            // The cooling section appears only when cooling was requested and its Status is true.
            if (UnitData.Results.Cooling.ToDo && UnitData.Results.Cooling.Status)
            {
                tab = new Document.Table(valnoLio.Selection.Cooling);
                tab.Margin = new Padding(0, 0, 0, extraspace);
                tab.AlternateRows = true;
                tab.Columns.Add(new Document.TableTextColumn("caption", 65, StringAlignment.Near));
                tab.Columns.Add(new Document.TableTextColumn("label", 20, StringAlignment.Near));
                tab.Columns.Add(new Document.TableTextColumn("value", 15, StringAlignment.Far));

                // Cooling capacity is shown in KW, while the heating section below uses Kcal_H.
                dot.Convert(UnitData.Results.Cooling.Capacity, FloatingDot.Units.KW);
                tab.NewRow(valnoLio.Selection.CapacityPower, dot.Symbol, dot.ToString());

                dot.Convert(UnitData.Results.Cooling.COP(), FloatingDot.Units.EER);
                tab.NewRow(valnoLio.Selection.EER, dot.Symbol, dot.ToString());

                if (Generic.HasFanDuctable(UnitData.UnitCode))
                {
                    dot.Convert(UnitData.Results.Cooling.AirExchanger.FanUnit.Flow, FloatingDot.Units.m3H);
                    tab.NewRow(valnoLio.Selection.AirFlow, dot.Symbol, dot.ToString());

                    dot.Convert(UnitData.Results.Cooling.AirExchanger.FanUnit.EffectivePressure, FloatingDot.Units.Pa);
                    tab.NewRow(valnoLio.Selection.EffectivePressure_air, dot.Symbol, dot.ToString());
                }

                document.Add(tab);

                pag = new Document.Paragraph();
                pag.FontSize = document.FontSize_Notes;
                pag.Format = Document.TextFormat.Italic;
                pag.Margin = new Padding(0, 0, 0, extraspace);

                // The note under the table states the declared calculation rule and the rating
                // temperatures actually stored in the results. Air temperatures use degC and water
                // temperatures use degC_delta.
                pag.Value.Add(string.Format(Common.ResX(ResourceManagers.messages, "DataDeclaredAs"), Common.GetEN14511label(UnitData.CalculationRule)));
                pag.Value.Add(new Document.NewLine());

                dot.Convert(UnitData.Results.Cooling.AirExchanger.DryTemperature, FloatingDot.Units.degC);
                pag.Value.Add(string.Format("{0} {1} {2}; ", valnoLio.Selection.tempAirbsExt, dot.ToString(), dot.Symbol));
                dot.Convert(UnitData.Results.Cooling.WaterExchanger.InletTemperature, FloatingDot.Units.degC_delta);
                pag.Value.Add(string.Format("{0} {1} {2}; ", valnoLio.Selection.tempWaterIn, dot.ToString(), dot.Symbol));
                dot.Convert(UnitData.Results.Cooling.WaterExchanger.OutletTemperature, FloatingDot.Units.degC_delta);
                pag.Value.Add(string.Format("{0} {1} {2}.", valnoLio.Selection.tempWaterOut, dot.ToString(), dot.Symbol));

                document.Add(pag);
            }


            // The heating section follows the cooling pattern, appearing only when requested and
            // successful. Its note adds the outside wet-bulb temperature.
            if (UnitData.Results.Heating.ToDo && UnitData.Results.Heating.Status)
            {
                tab = new Document.Table(valnoLio.Selection.Heating);
                tab.Margin = new Padding(0, 0, 0, extraspace);
                tab.AlternateRows = true;
                tab.Columns.Add(new Document.TableTextColumn("caption", 65, StringAlignment.Near));
                tab.Columns.Add(new Document.TableTextColumn("label", 20, StringAlignment.Near));
                tab.Columns.Add(new Document.TableTextColumn("value", 15, StringAlignment.Far));

                dot.Convert(UnitData.Results.Heating.Capacity, FloatingDot.Units.Kcal_H);
                tab.NewRow(valnoLio.Selection.CapacityPower, dot.Symbol, dot.ToString());

                dot.Convert(UnitData.Results.Heating.COP(), FloatingDot.Units.COPw);
                tab.NewRow(valnoLio.Selection.COP, dot.Symbol, dot.ToString());

                if (Generic.HasFanDuctable(UnitData.UnitCode))
                {
                    dot.Convert(UnitData.Results.Heating.AirExchanger.FanUnit.Flow, FloatingDot.Units.m3H);
                    tab.NewRow(valnoLio.Selection.AirFlow, dot.Symbol, dot.ToString());

                    dot.Convert(UnitData.Results.Heating.AirExchanger.FanUnit.EffectivePressure, FloatingDot.Units.Pa);
                    tab.NewRow(valnoLio.Selection.EffectivePressure_air, dot.Symbol, dot.ToString());
                }

                document.Add(tab);

                pag = new Document.Paragraph();
                pag.FontSize = document.FontSize_Notes;
                pag.Format = Document.TextFormat.Italic;
                pag.Margin = new Padding(0, 0, 0, extraspace);

                pag.Value.Add(string.Format(Common.ResX(ResourceManagers.messages, "DataDeclaredAs"), Common.GetEN14511label(UnitData.CalculationRule)));
                pag.Value.Add(new Document.NewLine());

                dot.Convert(UnitData.Results.Heating.AirExchanger.DryTemperature, FloatingDot.Units.degC);
                pag.Value.Add(string.Format("{0} {1} {2}; ", valnoLio.Selection.tempAirbsExt, dot.ToString(), dot.Symbol));
                dot.Convert(UnitData.Results.Heating.AirExchanger.WetTemperature, FloatingDot.Units.degC);
                pag.Value.Add(string.Format("{0} {1} {2}; ", valnoLio.Selection.tempAirbuExt, dot.ToString(), dot.Symbol));
                dot.Convert(UnitData.Results.Heating.WaterExchanger.InletTemperature, FloatingDot.Units.degC_delta);
                pag.Value.Add(string.Format("{0} {1} {2}; ", valnoLio.Selection.tempWaterIn, dot.ToString(), dot.Symbol));
                dot.Convert(UnitData.Results.Heating.WaterExchanger.OutletTemperature, FloatingDot.Units.degC_delta);
                pag.Value.Add(string.Format("{0} {1} {2}.", valnoLio.Selection.tempWaterOut, dot.ToString(), dot.Symbol));

                document.Add(pag);
            }
        }
    }
}
