/*
 * Builds performance tables for an air-to-water unit at a fixed set of cooling and heating
 * conditions and saves them as XML, Excel or PDF. Choosing a unit family and code rebuilds the
 * ConfigBuilder panel and creates the matching calculator in airCalc. Calculate_Click then runs
 * bWorker_DoWork on a BackgroundWorker while a modal progress form is shown. DoWork fills
 * coolingData and heatingData, either from the calculator's tabulated "11300" diagram or from
 * repeated GetUnitData runs, and uses calculateCOP when the unit cannot compute part load itself.
 * bWorker_RunWorkerCompleted filters the collected calculation messages and calls saveToXML or
 * saveToOTHER, which report failures through errorLog. The static hasHeating, hasCooling and
 * airCalc are set by the selection handlers and must be in place before a calculation starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Text;
using zentaVio;
using static zentaVio.Generic;
using Selection.air_to_water;
using UnitsConversion;

namespace Magellano.Tools
{
    public partial class TS11300_air : BackPanel
    {
        #region "Fields"

        /// <summary>
        /// Water-side temperature step in K, used as ThermalStep; for heating it also gives the
        /// inlet temperature, so 35 °C out gives 30 °C in.
        /// </summary>
        private readonly static double NominalThermalStep = 5d;

        /// <summary>
        /// Cooling air temperatures in °C, paired by index with loadPercentages: 35 °C is the 100 %
        /// point and 20 °C the 25 % point.
        /// </summary>
        private readonly static double[] coolingFixedAirValues = new double[] { 35d, 30d, 25d, 20d };
        /// <summary>
        /// Cooling water temperatures in °C: index 0 is the inlet (12) and index 1 the outlet (7).
        /// </summary>
        private readonly static double[] coolingWaterValues = new double[] { 12d, 7d };

        /// <summary>
        /// Fixed heating air temperatures in °C, paired by index with CRcoeff; they also become
        /// columns A to D of the part-5 tables.
        /// </summary>
        private readonly static double[] heatingFixedAirValues = new double[] { -7d, 2d, 7d, 12d };
        /// <summary>
        /// Index into heatingFixedAirValues (7 °C). The nominal heating water flow is computed
        /// there for each outlet temperature.
        /// </summary>
        private readonly static int heatingAirIndexForWaterFlow = 2;
        /// <summary>
        /// Extra heating air temperatures. They are added only as full-load rows, and only when
        /// extended range is checked.
        /// </summary>
        private readonly static double[] heatingExtendedRangeAirValues = new double[] { -20d, -15d, -10d, 15d, 20d, 25d, 30d, 35d };
        /// <summary>
        /// Heating outlet water temperatures in °C. Each one gets its own nominal flow, its own
        /// full-load and partial-load rows and possibly its own part-5 table.
        /// </summary>
        private readonly static double[] heatingFixedWaterValues = new double[] { 35d, 45d, 55d };

        /// <summary>
        /// Cooling compressor loads in percent, one per cooling air temperature.
        /// </summary>
        private readonly static int[] loadPercentages = new int[] { 100, 75, 50, 25 };
        /// <summary>
        /// One coefficient per fixed heating air temperature. It is stored as the PLR of heating
        /// rows and is the factor in the CR formula of the computed path.
        /// </summary>
        private readonly static double[] CRcoeff = new double[] { 0.88, 0.54, 0.35, 0.15 };

        /// <summary>
        /// Filled by DoWork and read by the save methods after the worker completes; both lists are
        /// cleared on every Calculate click.
        /// </summary>
        private List<OutputData> coolingData = new List<OutputData>();
        private List<OutputData> heatingData = new List<OutputData>();

        /// <summary>
        /// Current unit configurator. UpdateCode disposes and replaces it; DoWork and the writers
        /// read its unit and commercial codes.
        /// </summary>
        private ConfigBuilder config;

        /// <summary>
        /// Static, so every instance of this panel shares the flags. UpdateModel sets them from the
        /// chosen unit family.
        /// </summary>
        private static bool hasHeating, hasCooling;

        private Aldenex.ChillerSelector.partLoad part_load = new Aldenex.ChillerSelector.partLoad();

        /// <summary>
        /// Progress form of the running calculation, recreated for each run and closed by the
        /// completion or cancel handler.
        /// </summary>
        private ProgressBarForm pBar;
        /// <summary>
        /// Calculation errors collected by DoWork. RunWorkerCompleted removes duplicates and shows
        /// them.
        /// </summary>
        private List<CalculationMessage> calculationMessages = new List<CalculationMessage>();

        /// <summary>
        /// Unit system used by fDot and fDotIn; OnLoad switches it to the international system.
        /// </summary>
        private MeasureSystem iSys = new MeasureSystem();

        /// <summary>
        /// Runs DoWork off the UI thread; OnLoad wires its events once.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bWorker = new System.ComponentModel.BackgroundWorker();

        /// <summary>
        /// Save failures. For XML it holds the failed file names followed by a count entry;
        /// RunWorkerCompleted takes these back off the end of the list.
        /// </summary>
        private List<String> errorLog = new List<string>();

        /// <summary>
        /// Static calculator that UpdateCode creates by reflection and DoWork queries; every
        /// instance of this panel shares it.
        /// </summary>
        private static _Base airCalc;

        /// <summary>
        /// Converts a value into the units of iSys before it is formatted; Value holds the result
        /// of the last Convert call.
        /// </summary>
        private FloatingDot fDot = new FloatingDot();

        /// <summary>
        /// Assembly that UpdateCode searches for the calculator class, by name.
        /// </summary>
        private System.Reflection.Assembly assembly = typeof(Generic).Assembly;

        /// <summary>
        /// One output row: air and water conditions, capacity, full and partial efficiency, load
        /// fraction and the part-5 coefficients. Load, CR, PLR and fcop default to 1.0, the values
        /// of a full-load row. Rows the calculation could not fill keep Capacity 0, and the writers
        /// print their PLR, CR and fcop as 0.
        /// </summary>
        private class OutputData
        {
            public double AirTemperature;
            public double WaterInTemperature;
            public double WaterOutTemperature;
            /// <summary>
            /// Integer capacity. Tabulated values are rounded by Convert.ToInt32, while capacities
            /// scaled by load in the cooling path are truncated by the int cast.
            /// </summary>
            public int Capacity;
            public double COP_full;
            public double COP_partial;
            /// <summary>
            /// Stored as a fraction, e.g. 75 % becomes 0.75. Full-load heating rows keep 1.0, which
            /// saveToOTHER uses to select them.
            /// </summary>
            public double Load = 1.0d;          // percentuale di carico compressore
            /// <summary>
            /// Only partial-load heating rows get a CR below 1.0. That value decides which rows and
            /// outlet temperatures appear in the part-5 tables.
            /// </summary>
            public double CR = 1.0d;
            /// <summary>
            /// Set from CRcoeff for heating rows; cooling rows keep the default.
            /// </summary>
            public double PLR = 1.0d;
            /// <summary>
            /// Ratio of partial to full COP, rounded to two decimals in the computed heating path;
            /// cooling rows set it to 0.
            /// </summary>
            public double fcop = 1.0d;
            /// <summary>
            /// Fan speed regulator flag. It is written as fSpeed in the XML and colors cells orange
            /// in the full-load heating table.
            /// </summary>
            public bool dcpx;
        }

        #endregion

        #region "Constructors"

        /// <summary>
        /// Shows only the Calculate button and routes every ClickedButton event to Calculate_Click,
        /// which ignores the SuperUser button.
        /// </summary>
        public TS11300_air()
        {
            InitializeComponent();

            // Calculate is the only bottom button shown.
            ShowButtons = BottomButtons.Calculate;
            ClickedButton += Calculate_Click;
        }

        #endregion

        /// <summary>
        /// Localizes captions, wires the selection handlers, fills the selectors, switches
        /// conversions to metric and hooks the worker events, all before the base load runs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Common.ApplyResourceToControl(ResourceManagers.valnoLio, this.control_container);

            folderBrowse.Caption = valnoLio.LocMain.folderSelect_Desc;
            DescLabel.Text = Common.ResX(ResourceManagers.zentaVio, "TS11300_desc", "it");
            calc_UnitCode.Text = valnoLio.LocMain.UnitCode;
            fileFormat.Caption = valnoLio.LocMain.CapacityCycler_FileFormat;
            extendedRange.Caption = Common.ResX(ResourceManagers.zentaVio, "TS11300_fullRange", "it");

            // Wired before the Setup calls below, so any ItemChanged those calls raise already
            // reaches UpdateModel and UpdateCode, which build the configurator and airCalc that a
            // calculation needs.
            calc_UnitModel.ItemChanged += UpdateModel;
            calc_UnitCode.ItemChanged += UpdateCode;

            // sistema metrico
            iSys.SetInternationalSystem();
            // SetConversions receives iSys after it is switched to the international system, so
            // every fDot.Convert in the save methods gives values matching the °C, kW and W/W
            // labels.
            fDot.SetConversions(iSys);

            // The second array holds file extensions. saveToOTHER appends the selected one to the
            // file name, and index 0 (XML) makes RunWorkerCompleted call saveToXML.
            fileFormat.Setup(new string[] { "*.XML", "*.XLSX (Excel)", "*.PDF (Acrobat)" },
                             new object[] { ".xml", ".xlsx", ".pdf" }, 0);

            // The values are the catalog filters that UpdateModel reads back and that DoWork
            // compares against. "air_multifunction" also makes the two-plant heating path
            // possible.
            calc_UnitModel.Setup(new string[] { valnoLio.Selection.calc_UnitModel_cool, valnoLio.Selection.calc_UnitModel_HeatPump, valnoLio.Selection.calc_UnitModel_poly },
                                 new object[] { "air_chiller", "air_heatpump", "air_multifunction" }, 0);

            RequiredPressure.Setup(0, null, null, Common.GetMemberName(() => AldenexSystem.AirEffectivePressure));

            // worker async
            bWorker.WorkerReportsProgress = true;
            // Cancellation is enabled so the progress form's cancel button can call CancelAsync.
            bWorker.WorkerSupportsCancellation = true;
            bWorker.DoWork += bWorker_DoWork;
            bWorker.ProgressChanged += bWorker_ProgressChanged;
            bWorker.RunWorkerCompleted += bWorker_RunWorkerCompleted;

            // The base load runs last, after all handlers and selectors are in place.
            base.OnLoad(e);
        }

        /// <summary>
        /// Reloads the unit code list for the chosen family and sets the static heating and cooling
        /// flags. IsFunzionario picks the catalog: "UNITLIST_WITH-OOP" when true, "UNITLIST_NO-OOP"
        /// otherwise. A null table returns early and leaves the flags and the code list unchanged.
        /// </summary>
        private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
        {
            string filter = calc_UnitModel.SelectedValue.ToString();
            List<String> values = new List<string>(), texts = new List<string>();

            var udTable = GetCatalogData("UNITLIST_" + (MySession.Current.User.IsFunzionario() ? "WITH" : "NO") + "-OOP", filter);
            if (udTable == null)
                return;

            // Rows whose code is not selectable, or whose code contains "_UP", are skipped. texts
            // and values stay index-aligned for calc_UnitCode.Setup.
            foreach (DataRow row in udTable.Rows)
                if (IsSelectable(row["Code"].ToString()) && !row["Code"].ToString().Contains("_UP"))
                {
                    texts.Add(row["FullName"].ToString());
                    values.Add(row["Code"].ToString());
                }

            // "air_chiller" sets only hasCooling; "air_heatpump" and "air_multifunction" set both
            // flags.
            hasHeating = filter == "air_heatpump" || filter == "air_multifunction";
            hasCooling = filter == "air_chiller" || filter == "air_heatpump" || filter == "air_multifunction";

            calc_UnitCode.Setup(texts.ToArray(), values.ToArray(), 0);

            // Extended range concerns heating only, so chiller families disable it and clear the
            // check; DoWork reads that check to decide whether to add the extended air
            // temperatures.
            extendedRange.Enabled = hasHeating;
            if (!hasHeating)
                extendedRange.Checked = false;
        }

        /// <summary>
        /// Replaces the configurator for the chosen unit code and creates the calculator that
        /// DoWork uses. It also decides whether the fan pressure input and the extended-range
        /// toggle are available.
        /// </summary>
        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            string code = calc_UnitCode.SelectedValue.ToString();

            // The previous configurator is disposed before a new one replaces it, and the panel is
            // cleared so only the new one is shown.
            if (config != null)
                config.Dispose();

            config = new ConfigBuilder(code);
            config.ShowHiddenSizes = MySession.Current.User.IsFunzionario();
            config.Dock = DockStyle.Top;

            panel_configurator.Controls.Clear();
            panel_configurator.Controls.Add(config);

            // Available fan pressure is asked only for codes starting with "CL_" or "NLC_". For
            // other codes the input is hidden and set to 0, so InputValue.Value in DoWork reads 0.
            if (code.StartsWith("CL_") || code.StartsWith("NLC_"))
                RequiredPressure.Visible = true;
            else
            {
                RequiredPressure.Visible = false;
                RequiredPressure.InputValue = 0;
            }

            // The calculator class is looked up by name in the assembly of Generic: UnitCode with
            // ".UE" removed is appended to "Selection.air_to_water.". The instance is then
            // initialized as a normal catalog selection, and SkipStatusOnErrors follows
            // IsFunzionario for the current user.
            airCalc = (_Base)assembly.CreateInstance("Selection.air_to_water." + config.UnitCode.Replace(".UE", ""));
            airCalc.Init(config.UnitCode, eSelectionType.normal_catalog, config.CommercialCode);
            airCalc.SkipStatusOnErrors = MySession.Current.User.IsFunzionario();
            // A value of 1 for diagram "11300" means the calculator serves tabulated data. DoWork
            // then reads GetGenericDiagram rows instead of running GetUnitData, and extended range
            // is switched off and disabled.
            if (airCalc.GetGenericDiagramValue("11300") == 1d)
            {
                extendedRange.Checked = false;
                extendedRange.Enabled = false;
            }
            else
                extendedRange.Enabled = true;
        }

        #region "Eventi di controllo"

        /// <summary>
        /// Marks the click handled and returns on the SuperUser button. Otherwise it checks the
        /// output folder, then starts a background run with a modal progress form.
        /// </summary>
        private void Calculate_Click(object sender, BackPanel.ButtonsArgs e)
        {
            e.handled = true;

            if (e.FiredButton == BackPanel.BottomButtons.SuperUser)
                return;

            // Results and save errors of the previous run are cleared, so the writers and the
            // error report see only this run.
            errorLog.Clear();
            coolingData.Clear();
            heatingData.Clear();

            // The output folder must exist before any calculation; if it does not, an error box is
            // shown and nothing runs.
            if (!Directory.Exists(folderBrowse.Text))
            {
                MessageBox.Show(this, valnoLio.LocMain.folderSelect_Empty, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            else if (!bWorker.IsBusy)
            {

                // A click while the worker is busy does nothing. airCalc is re-initialized from
                // the current configuration before each run, so changes made in the configurator
                // after UpdateCode are used.
                airCalc.Init(config.UnitCode, eSelectionType.normal_catalog, config.CommercialCode);

                // A marquee progress form is created for each run; its Canceled event goes to
                // cancelAsyncButton_Click.
                pBar = new ProgressBarForm();
                pBar.Canceled += cancelAsyncButton_Click;
                pBar.ShowIndexes = false;
                pBar.IsMarquee = true;
                pBar.Value = 0;
                pBar.Maximum = 10;
                pBar.Message = valnoLio.LocMain.JS_PleaseWait;

                // The worker starts before ShowDialog, because ShowDialog blocks here until
                // RunWorkerCompleted or the cancel handler closes the form.
                bWorker.RunWorkerAsync();
                pBar.ShowDialog(this);
            }
        }

        /// <summary>
        /// Requests cancellation and closes the progress form at once. DoWork checks
        /// CancellationPending only once, before it builds the cooling rows.
        /// </summary>
        private void cancelAsyncButton_Click(object sender, EventArgs e)
        {
            if (bWorker.WorkerSupportsCancellation)
            {
                bWorker.CancelAsync();
                pBar.Close();
            }
        }

        /// <summary>
        /// Runs on the worker thread and fills coolingData (part 3) and heatingData (part 4) from
        /// one sAWchiller input object, uDS, which is reconfigured and recalculated many times.
        /// Cooling always yields four rows, one per air temperature and load. With hasHeating set,
        /// each of the three outlet temperatures adds four full-load rows, eight extended-range
        /// rows when chosen, and three partial-load rows.
        /// </summary>
        private void bWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            double reqPressure = 0d;
            bool extRange = false;
            string unitCode = null, unitSize = null, unitCCode = null;
            bool isPolyvalent2plants = false;
            double[] output;
            bool epfc = false;

            // Control values are read through Invoke because WinForms controls must be accessed on
            // the thread that created them; the lambda fills the locals declared above.
            Invoke(new MethodInvoker(() =>
            {
                reqPressure = Math.Round(RequiredPressure.InputValue.Value, 2);
                extRange = extendedRange.Checked;
                unitCode = config.UnitCode;
                unitSize = config.GetKey("size");
                unitCCode = config.CommercialCode;
                // Two-plant mode means the multifunction family with the configurator key
                // "application" equal to "2". In this mode heating settings are copied into
                // Recovery and heating figures are read from the FreeCooling results.
                isPolyvalent2plants = calc_UnitModel.SelectedValue.ToString() == "air_multifunction" && config.IsValue("application", "2"); // impianto_unico
            }));

            // parte 3
            calculationMessages.Clear();
            // The same uDS carries both the cooling and the heating requests. GetUnitData takes it
            // by ref and writes results and Messages back into it.
            var uDS = new Aldenex.ChillerSelector.Calculator.sAWchiller();
            uDS.UnitCode = unitCode;
            uDS.UnitSize = unitSize;
            uDS.CommercialCode = unitCCode;
            uDS.CalculationRule = MySession.Current.whichEN14511;

            // Rounded to two decimals; when the pressure row is hidden, UpdateCode has set it to
            // 0.
            uDS.Results.FanRequestedAvailablePressure = reqPressure;
            uDS.Results.Recovery.WaterExchanger.InletTemperature = 40;              //  0, 30, 40   pompa cappotto macchina, campo valori LowThenStandard

            // Nominal cooling point: air 35 °C, water 12 °C in and 7 °C out, 5 K step.
            uDS.Results.Cooling.ToDo = hasCooling;
            uDS.Results.Cooling.AirExchanger.DryTemperature = coolingFixedAirValues[0];
            uDS.Results.Cooling.WaterExchanger.InletTemperature = coolingWaterValues[0];
            uDS.Results.Cooling.WaterExchanger.OutletTemperature = coolingWaterValues[1];
            uDS.Results.Cooling.WaterExchanger.ThermalStep = NominalThermalStep;

            // The only cancellation check of the run. Setting e.Cancel makes RunWorkerCompleted
            // return without saving.
            if (bWorker.CancellationPending) { e.Cancel = true; return; }

            // Builds one part-load row per cooling air temperature, paired by index with
            // loadPercentages: 35 °C at 100 %, 30 °C at 75 %, 25 °C at 50 %, 20 °C at 25 %. Every
            // row has a 7 °C outlet, a 5 K step, no glycol, no fouling and sea level.
            for (int idx = 0; idx < coolingFixedAirValues.Length; idx++)
            {
                var loadData = new Aldenex.ChillerSelector.partLoad.AirToWaterGridRow();
                loadData.Weight = 100;
                loadData.WaterFlow = 0;
                loadData.Fouling = 0;
                loadData.HeightASL = 0;
                loadData.Glycol = 0;
                loadData.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Monopropylene;
                loadData.WaterOut = coolingWaterValues[1];
                loadData.WaterDT = NominalThermalStep;
                loadData.Load = loadPercentages[idx];
                loadData.AirTemperature = coolingFixedAirValues[idx];
                uDS.Results.Cooling.PartLoadData.Add(loadData);
            }

            // For two-plant multifunction units the heating exchanger is set to the 35 °C outlet
            // and 30 °C inlet at 7 °C air, and Recovery receives a deep copy of these settings.
            if (isPolyvalent2plants)
            {
                uDS.Results.Heating.WaterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.InletTemperature;
                uDS.Results.Heating.WaterExchanger.OutletTemperature = heatingFixedWaterValues[0];
                uDS.Results.Heating.WaterExchanger.ThermalStep = NominalThermalStep;
                uDS.Results.Heating.WaterExchanger.InletTemperature = heatingFixedWaterValues[0] - uDS.Results.Heating.WaterExchanger.ThermalStep;
                uDS.Results.Heating.AirExchanger.DryTemperature = heatingFixedAirValues[heatingAirIndexForWaterFlow];
                uDS.Results.Recovery = uDS.Results.Heating.DeepCopy();        // due copie identiche, due scambiatori acqua su cappotto ma non in funzionamento contemporaneo
            }

            // Tabulated path: cooling row idx comes from diagram "11300" key "0" to "3". output[0]
            // is the capacity, output[1] the efficiency used as both full and partial COP, and
            // output[2] the fan-speed flag.
            if (airCalc.GetGenericDiagramValue("11300") == 1d)
            {
                OutputData coolOutput;
                for (int idx = 0; idx < uDS.Results.Cooling.PartLoadData.Count; idx++)
                {
                    output = airCalc.GetGenericDiagram("11300", idx.ToString());
                    coolOutput = new OutputData();
                    coolOutput.AirTemperature = uDS.Results.Cooling.PartLoadData[idx].AirTemperature;
                    // Only the first row keeps the inlet temperature. saveToOTHER prints it as
                    // "12/7" in the first column and "*" in the others.
                    if (idx == 0)
                        coolOutput.WaterInTemperature = uDS.Results.Cooling.WaterExchanger.InletTemperature;
                    coolOutput.WaterOutTemperature = uDS.Results.Cooling.PartLoadData[idx].WaterOut;
                    coolOutput.Load = uDS.Results.Cooling.PartLoadData[idx].Load / 100d;
                    coolOutput.Capacity = Convert.ToInt32(output[0]);
                    coolOutput.COP_full = output[1];
                    coolOutput.COP_partial = output[1];
                    coolOutput.CR = 0;
                    coolOutput.fcop = 0;
                    coolOutput.dcpx = Convert.ToBoolean(output[2]);
                    coolingData.Add(coolOutput);
                }
            }
            else
            {
                // Computed path: one GetUnitData call fills the four cooling part-load rows. Only
                // non-warning cooling messages other than DefaultNoError are kept.
                airCalc.GetUnitData(ref uDS, true);
                // epfc is true when the calculator cannot produce part-load data itself; the rows
                // are then derived from full-load runs and calculateCOP.
                epfc = !airCalc.CanPartload();
                if (uDS.Messages.Count > 0)
                    calculationMessages.AddRange(uDS.Messages.Where(m => !m.IsWarning && m.where == eCalcWhere.Cooling && m.message != eCalcMessages.DefaultNoError).ToList());

                OutputData coolOutput;
                for (int idx = 0; idx < uDS.Results.Cooling.PartLoadData.Count; idx++)
                {
                    coolOutput = new OutputData();
                    coolOutput.AirTemperature = uDS.Results.Cooling.PartLoadData[idx].AirTemperature;
                    if (idx == 0)
                        coolOutput.WaterInTemperature = uDS.Results.Cooling.WaterExchanger.InletTemperature;
                    coolOutput.WaterOutTemperature = uDS.Results.Cooling.PartLoadData[idx].WaterOut;
                    coolOutput.Load = uDS.Results.Cooling.PartLoadData[idx].Load / 100d;
                    // Each row recalculates a deep copy at that row's air temperature, so uDS and
                    // its part-load list stay unchanged for the rows that follow.
                    if (epfc)
                    {
                        var parent = uDS.DeepCopy();
                        parent.Results.Cooling.AirExchanger.DryTemperature = uDS.Results.Cooling.PartLoadData[idx].AirTemperature;
                        airCalc.GetUnitData(ref parent, true);

                        // Full-load capacity is scaled by the load fraction and truncated to int:
                        // 50000 at load 0.75 gives 37500.
                        coolOutput.Capacity = (int)(parent.Results.Cooling.Capacity * coolOutput.Load);
                        coolOutput.COP_full = parent.Results.Cooling.COP();
                        // Partial COP comes from the full-load capacity and power of the copy, the
                        // row load in percent and the compressor count.
                        coolOutput.COP_partial = calculateCOP(parent.Results.Cooling.Capacity, parent.Results.Cooling.Power, uDS.Results.Cooling.PartLoadData[idx].Load, parent.GeneralData.CoolingCircuit.CompressorNumber, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                        // With an inverter driver at 50 % load or more, the partial COP is set to
                        // the full COP. Given loads of 100/75/50/25, only the 25 % row keeps the
                        // calculateCOP value.
                        if (uDS.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.Inverter && coolOutput.Load >= 0.5d)
                            coolOutput.COP_partial = coolOutput.COP_full;
                    }
                    else
                    {
                        // When the calculator handles part load itself, capacity and EER come from
                        // its own part-load rows.
                        coolOutput.Capacity = uDS.Results.Cooling.PartLoadData[idx].Capacity;
                        // COP_full of every cooling row is the EER of row 0, the 35 °C, 100 %
                        // point.
                        coolOutput.COP_full = uDS.Results.Cooling.PartLoadData[0].EER;
                        coolOutput.COP_partial = uDS.Results.Cooling.PartLoadData[idx].EER;
                    }
                    coolOutput.CR = 0;
                    coolOutput.fcop = 0;
                    // dcpx takes the calculator's DCPXon flag as left by the latest GetUnitData
                    // run.
                    coolOutput.dcpx = airCalc.DCPXon;
                    coolingData.Add(coolOutput);
                }
            }

            // parte 4
            if (hasHeating)
            {
                // Set from the -7 °C full-load result of the current outlet temperature; it is
                // used for the CR of the warmer air temperatures.
                double baseCapacity = 0d;
                // One CR per fixed heating air temperature. Index 0 is 1.0, and indexes 1 to 3
                // drive the partial-load rows built after the full-load loop.
                double[] crvalues = new double[heatingFixedAirValues.Length];

                // Cooling is switched off and its part-load rows are cleared, so the following
                // GetUnitData runs compute heating only.
                uDS.Results.Cooling.ToDo = false;
                uDS.Results.Cooling.PartLoadData.Clear();
                uDS.Results.Heating.ToDo = true;

                // One pass per outlet water temperature: 35, 45 and 55 °C.
                for (int idx = 0; idx < heatingFixedWaterValues.Length; idx++)
                {
                    // Nominal heating point for this outlet: inlet 5 K lower (35 → 30 °C), air at
                    // 7 °C, and the flow computed from the temperatures.
                    uDS.Results.Heating.WaterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.InletTemperature;
                    uDS.Results.Heating.WaterExchanger.OutletTemperature = heatingFixedWaterValues[idx];
                    uDS.Results.Heating.WaterExchanger.ThermalStep = NominalThermalStep;
                    uDS.Results.Heating.WaterExchanger.InletTemperature = heatingFixedWaterValues[idx] - uDS.Results.Heating.WaterExchanger.ThermalStep;
                    uDS.Results.Heating.AirExchanger.DryTemperature = heatingFixedAirValues[heatingAirIndexForWaterFlow];
                    if (isPolyvalent2plants)
                        uDS.Results.Recovery = uDS.Results.Heating.DeepCopy();        // due copie identiche, due scambiatori acqua su cappotto ma non in funzionamento contemporaneo; deepcopy perchè quelle a pieno carico lo modificano

                    // This run gives the nominal water flow, which is then held fixed for every
                    // other air temperature at this outlet.
                    airCalc.GetUnitData(ref uDS, true);

                    // Flow without glycol at the nominal point. It is reused for the full-load,
                    // extended-range and partial-load runs of this outlet.
                    var flowNominal = uDS.Results.Heating.WaterExchanger.Flow_no_glycol;

                    // dati pieno carico
                    for (int idxA = 0; idxA < heatingFixedAirValues.Length; idxA++)
                    {
                        // Full-load rows at -7, 2, 7 and 12 °C air. CalcMethod switches to
                        // FlowRate with flowNominal, so these runs hold the water flow rather than
                        // the temperature step.
                        uDS.Results.Heating.AirExchanger.DryTemperature = heatingFixedAirValues[idxA];
                        uDS.Results.Heating.WaterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.FlowRate;
                        uDS.Results.Heating.WaterExchanger.Flow_no_glycol = flowNominal;
                        if (isPolyvalent2plants)
                            uDS.Results.Recovery = uDS.Results.Heating.DeepCopy();        // due copie identiche, due scambiatori acqua su cappotto ma non in funzionamento contemporaneo; deepcopy perchè quelle a pieno carico lo modificano

                        OutputData hotOutput = new OutputData();
                        // Tabulated path. output[0] to output[5] are capacity, full COP, partial
                        // COP, CR, fcop and fan-speed flag; full-load rows use output[1] for both
                        // COPs.
                        if (airCalc.GetGenericDiagramValue("11300") == 1d)
                        {
                            uDS.Messages.Clear();
                            // The diagram key is idxA + 4 + idx * 4, following the four cooling
                            // keys 0 to 3: outlet 35 °C uses keys 4 to 7, 45 °C keys 8 to 11 and
                            // 55 °C keys 12 to 15.
                            output = airCalc.GetGenericDiagram("11300", (idxA + 4 + idx * 4).ToString());
                            hotOutput.AirTemperature = uDS.Results.Heating.AirExchanger.DryTemperature;
                            hotOutput.WaterOutTemperature = uDS.Results.Heating.WaterExchanger.OutletTemperature;
                            hotOutput.Load = 1d;
                            // PLR is the fixed coefficient for this air temperature, e.g. 0.54 at
                            // 2 °C.
                            hotOutput.PLR = CRcoeff[idxA];

                            hotOutput.Capacity = Convert.ToInt32(output[0]);
                            hotOutput.COP_full = output[1];
                            hotOutput.COP_partial = output[1];
                            hotOutput.dcpx = Convert.ToBoolean(output[5]);

                            // The tabulated CR is stored for the partial-load rows built after
                            // this loop.
                            crvalues[idxA] = output[3];
                        }

                        else if (isPolyvalent2plants)
                        {
                            hotOutput.AirTemperature = uDS.Results.Heating.AirExchanger.DryTemperature;
                            hotOutput.WaterOutTemperature = uDS.Results.Heating.WaterExchanger.OutletTemperature;
                            hotOutput.Load = 1d;
                            hotOutput.PLR = CRcoeff[idxA];
                            // Two-plant path: after GetUnitData, capacity and COP are read from
                            // the FreeCooling results.
                            airCalc.GetUnitData(ref uDS, true);
                            if (!uDS.Messages.Any(m => m.where == eCalcWhere.Heating && m.message == eCalcMessages.DefaultNoError))
                            {
                                hotOutput.Capacity = uDS.Results.FreeCooling.Capacity;
                                hotOutput.COP_full = uDS.Results.FreeCooling.COP();
                                hotOutput.COP_partial = hotOutput.COP_full;
                                hotOutput.dcpx = airCalc.DCPXon;
                                // At -7 °C (idxA 0) CR is 1.0 and baseCapacity is the capacity
                                // times 1.130434783. Later air temperatures get CR = round(CRcoeff
                                // × baseCapacity / capacity, 2). Example: 10000 at -7 °C and 12000
                                // at 2 °C give base 11304.35 and CR = round(0.54 × 11304.35 /
                                // 12000, 2) = 0.51.
                                if (idxA == 0)
                                {
                                    baseCapacity = uDS.Results.FreeCooling.Capacity * 1.130434783;  // 12 / 10.62 --> fattore di potenza del compressore (esprime la portata d'acqua)
                                    crvalues[0] = 1.0;
                                }
                                else
                                    crvalues[idxA] = Math.Round(CRcoeff[idxA] * baseCapacity / uDS.Results.FreeCooling.Capacity, 2);
                            }
                        }

                        else
                        {
                            // Standard path: the same steps as the two-plant path, reading the
                            // Heating results instead of FreeCooling.
                            hotOutput.AirTemperature = uDS.Results.Heating.AirExchanger.DryTemperature;
                            hotOutput.WaterOutTemperature = uDS.Results.Heating.WaterExchanger.OutletTemperature;
                            hotOutput.Load = 1d;
                            hotOutput.PLR = CRcoeff[idxA];
                            airCalc.GetUnitData(ref uDS, true);
                            if (!uDS.Messages.Any(m => m.where == eCalcWhere.Heating && m.message == eCalcMessages.DefaultNoError))
                            {
                                hotOutput.Capacity = uDS.Results.Heating.Capacity;
                                hotOutput.COP_full = uDS.Results.Heating.COP();
                                hotOutput.COP_partial = hotOutput.COP_full;
                                hotOutput.dcpx = airCalc.DCPXon;
                                if (idxA == 0)
                                {
                                    baseCapacity = uDS.Results.Heating.Capacity * 1.130434783;  // 12 / 10.62 --> fattore di potenza del compressore (esprime la portata d'acqua)
                                    crvalues[0] = 1.0;
                                }
                                else
                                    crvalues[idxA] = Math.Round(CRcoeff[idxA] * baseCapacity / uDS.Results.Heating.Capacity, 2);
                            }
                        }
                        // The full-load row is added even when no results were copied into it; its
                        // Capacity then stays 0.
                        heatingData.Add(hotOutput);
                    }

                    // Extended range adds full-load rows at eight more air temperatures, -20 to 35
                    // °C, with the same nominal flow and outlet temperature.
                    if (extRange)
                    {
                        // Part-load rows left from earlier runs are cleared before these runs.
                        uDS.Results.Heating.PartLoadData.Clear();
                        for (int idxA = 0; idxA < heatingExtendedRangeAirValues.Length; idxA++)
                        {
                            uDS.Results.Heating.AirExchanger.DryTemperature = heatingExtendedRangeAirValues[idxA];
                            uDS.Results.Heating.WaterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.FlowRate;
                            uDS.Results.Heating.WaterExchanger.Flow_no_glycol = flowNominal;

                            OutputData hotOutput = new OutputData();
                            hotOutput.AirTemperature = uDS.Results.Heating.AirExchanger.DryTemperature;
                            hotOutput.WaterOutTemperature = uDS.Results.Heating.WaterExchanger.OutletTemperature;
                            hotOutput.Load = 1d;

                            if (isPolyvalent2plants)
                                uDS.Results.Recovery = uDS.Results.Heating.DeepCopy();        // due copie identiche, due scambiatori acqua su cappotto ma non in funzionamento contemporaneo; deepcopy perchè quelle a pieno carico lo modificano

                            // The return value of GetUnitData decides whether results are copied.
                            // On false the row keeps Capacity 0 and is still added.
                            if (airCalc.GetUnitData(ref uDS, true))
                            {
                                if (isPolyvalent2plants)
                                {
                                    hotOutput.Capacity = uDS.Results.FreeCooling.Capacity;
                                    hotOutput.COP_full = uDS.Results.FreeCooling.COP();
                                    hotOutput.COP_partial = hotOutput.COP_full;
                                    hotOutput.dcpx = airCalc.DCPXon;
                                }
                                else
                                {
                                    hotOutput.Capacity = uDS.Results.Heating.Capacity;
                                    hotOutput.COP_full = uDS.Results.Heating.COP();
                                    hotOutput.COP_partial = hotOutput.COP_full;
                                    hotOutput.dcpx = airCalc.DCPXon;
                                }
                            }
                            heatingData.Add(hotOutput);
                        }
                    }

                    // Non-warning heating messages other than DefaultNoError are collected once
                    // per outlet temperature, after its full-load and extended-range runs.
                    if (uDS.Messages.Count > 0)
                        calculationMessages.AddRange(uDS.Messages.Where(m => !m.IsWarning && m.where == eCalcWhere.Heating && m.message != eCalcMessages.DefaultNoError).ToList());

                    // PLR e CR
                    uDS.Results.Heating.PartLoadData.Clear();
                    // Two identical part-load rows are built: -7 °C, 100 % load, nominal flow and
                    // this outlet temperature. Row 0 stays at 100 %, while row 1 is moved to each
                    // partial point below.
                    for (int i = 0; i < 2; i++)
                    {
                        var partLoad = new Aldenex.ChillerSelector.partLoad.AirToWaterGridRow();
                        partLoad.Weight = 100;
                        partLoad.WaterFlow = flowNominal;
                        partLoad.Fouling = 0;
                        partLoad.HeightASL = 0;
                        partLoad.Glycol = 0;
                        partLoad.GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType.Monopropylene;
                        partLoad.WaterOut = heatingFixedWaterValues[idx];
                        partLoad.WaterDT = 0d;
                        partLoad.Load = 100;
                        partLoad.AirTemperature = heatingFixedAirValues[0];
                        uDS.Results.Heating.PartLoadData.Add(partLoad);
                    }

                    uDS.Results.Heating.WaterExchanger.CalcMethod = Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.FlowRate;
                    uDS.Results.Heating.WaterExchanger.Flow_no_glycol = flowNominal;
                    // Partial-load rows start at index 1 (2, 7, 12 °C); -7 °C has CR 1.0 and no
                    // partial-load row.
                    for (int idxA = 1; idxA < heatingFixedAirValues.Length; idxA++)
                    {
                        uDS.Results.Heating.AirExchanger.DryTemperature = heatingFixedAirValues[idxA];
                        // Row 1's load is the CR in percent, truncated to int: a CR of 0.5 gives
                        // 50 %.
                        uDS.Results.Heating.PartLoadData[1].Load = (int)(crvalues[idxA] * 100.0);
                        uDS.Results.Heating.PartLoadData[0].AirTemperature = heatingFixedAirValues[idxA];
                        uDS.Results.Heating.PartLoadData[1].AirTemperature = heatingFixedAirValues[idxA];
                        // Inlet temperature and step are set to zero in both rows, so the flow and
                        // the outlet temperature define the water side.
                        uDS.Results.Heating.PartLoadData[0].WaterIn = 0;
                        uDS.Results.Heating.PartLoadData[1].WaterIn = 0;
                        uDS.Results.Heating.PartLoadData[0].WaterDT = 0;
                        uDS.Results.Heating.PartLoadData[1].WaterDT = 0;

                        if (isPolyvalent2plants)
                            uDS.Results.Recovery = uDS.Results.Heating.DeepCopy();        // due copie identiche, due scambiatori acqua su cappotto ma non in funzionamento contemporaneo; deepcopy perchè quelle a pieno carico lo modificano

                        // CR and PLR come from crvalues and CRcoeff. Load is stored as a fraction,
                        // so it is below 1.0 whenever CR is below 1, and the row stays out of the
                        // full-load table selection.
                        OutputData hotOutput = new OutputData();
                        hotOutput.CR = crvalues[idxA];
                        hotOutput.PLR = CRcoeff[idxA];
                        hotOutput.AirTemperature = uDS.Results.Heating.PartLoadData[1].AirTemperature;
                        hotOutput.WaterOutTemperature = uDS.Results.Heating.PartLoadData[1].WaterOut;
                        hotOutput.Load = uDS.Results.Heating.PartLoadData[1].Load / 100d;

                        // Tabulated path: the same diagram key as the full-load entry for this air
                        // and outlet temperature, now also using output[2] as partial COP and
                        // output[4] as fcop.
                        if (airCalc.GetGenericDiagramValue("11300") == 1d)
                        {
                            output = airCalc.GetGenericDiagram("11300", (idxA + 4 + idx * 4).ToString());
                            hotOutput.Capacity = Convert.ToInt32(output[0]);
                            hotOutput.COP_full = output[1];
                            hotOutput.COP_partial = output[2];
                            hotOutput.fcop = output[4];
                            hotOutput.dcpx = Convert.ToBoolean(output[5]);
                        }
                        else
                        {
                            airCalc.GetUnitData(ref uDS, true);
                            if (!uDS.Messages.Any(m => m.where == eCalcWhere.Heating && m.message == eCalcMessages.DefaultNoError))
                            {
                                // epfc is evaluated again after this heating run.
                                epfc = !airCalc.CanPartload();

                                if (isPolyvalent2plants)
                                {
                                    if (epfc)
                                    {
                                        // A deep copy is rerun at the row's air temperature to get
                                        // full-load capacity and power. calculateCOP then combines
                                        // them with row 1's load and the compressor count.
                                        var parent = uDS.DeepCopy();
                                        parent.Results.Heating.AirExchanger.DryTemperature = uDS.Results.FreeCooling.PartLoadData[1].AirTemperature;
                                        uDS.Results.Recovery = uDS.Results.Heating.DeepCopy();        // due copie identiche, due scambiatori acqua su cappotto ma non in funzionamento contemporaneo; deepcopy perchè quelle a pieno carico lo modificano
                                        airCalc.GetUnitData(ref parent, true);

                                        hotOutput.Capacity = parent.Results.FreeCooling.Capacity;
                                        hotOutput.COP_full = parent.Results.FreeCooling.COP();
                                        hotOutput.COP_partial = calculateCOP(parent.Results.FreeCooling.Capacity, parent.Results.FreeCooling.Power, uDS.Results.FreeCooling.PartLoadData[1].Load, parent.GeneralData.CoolingCircuit.CompressorNumber, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                                    }
                                    else
                                    {
                                        // Without epfc, capacity and full COP come from the first
                                        // full-load entry in heatingData with the same air and
                                        // outlet temperature, and the partial COP is row 1's EER.
                                        var pieno_carico = heatingData.Where(o => o.AirTemperature == uDS.Results.FreeCooling.PartLoadData[1].AirTemperature && o.WaterOutTemperature == heatingFixedWaterValues[idx] && o.Load == 1.0d).ToArray()[0];
                                        hotOutput.Capacity = pieno_carico.Capacity;
                                        hotOutput.COP_full = pieno_carico.COP_full;
                                        hotOutput.COP_partial = uDS.Results.FreeCooling.PartLoadData[1].EER;
                                    }
                                    // fcop is partial COP divided by full COP, rounded to two
                                    // decimals: 3.1 / 3.5 gives 0.89.
                                    hotOutput.fcop = Math.Round(hotOutput.COP_partial / hotOutput.COP_full, 2);
                                    hotOutput.dcpx = airCalc.DCPXon;
                                }
                                else
                                {
                                    // Same as the two-plant branch, but based on the Heating
                                    // results.
                                    if (epfc)
                                    {
                                        var parent = uDS.DeepCopy();
                                        parent.Results.Heating.AirExchanger.DryTemperature = uDS.Results.Heating.PartLoadData[1].AirTemperature;
                                        airCalc.GetUnitData(ref parent, true);

                                        hotOutput.Capacity = parent.Results.Heating.Capacity;
                                        hotOutput.COP_full = parent.Results.Heating.COP();
                                        hotOutput.COP_partial = calculateCOP(parent.Results.Heating.Capacity, parent.Results.Heating.Power, uDS.Results.Heating.PartLoadData[1].Load, parent.GeneralData.CoolingCircuit.CompressorNumber, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                                        // As in cooling, an inverter at 50 % load or more uses the
                                        // full COP as the partial COP.
                                        if (uDS.GeneralData.CoolingCircuit.Driver == Aldenex.ChillerSelector.Calculator.MotorDrivers.Inverter && hotOutput.Load >= 0.5d)
                                            hotOutput.COP_partial = hotOutput.COP_full;
                                    }
                                    else
                                    {
                                        var pieno_carico = heatingData.Where(o => o.AirTemperature == uDS.Results.Heating.PartLoadData[1].AirTemperature && o.WaterOutTemperature == heatingFixedWaterValues[idx] && o.Load == 1.0d).ToArray()[0];
                                        hotOutput.Capacity = pieno_carico.Capacity;
                                        hotOutput.COP_full = pieno_carico.COP_full;
                                        hotOutput.COP_partial = uDS.Results.Heating.PartLoadData[1].EER;
                                    }
                                    hotOutput.fcop = Math.Round(hotOutput.COP_partial / hotOutput.COP_full, 2);
                                    hotOutput.dcpx = airCalc.DCPXon;
                                }
                            }
                        }
                        // The partial-load row is added in every branch; rows without results keep
                        // Capacity 0.
                        heatingData.Add(hotOutput);
                    }
                }
            }

            // Finally, non-warning messages from sections other than Cooling and Heating are
            // added; RunWorkerCompleted removes duplicates.
            if (uDS.Messages.Count > 0)
                calculationMessages.AddRange(uDS.Messages.Where(m => !m.IsWarning && m.where != eCalcWhere.Cooling && m.where != eCalcWhere.Heating && m.message != eCalcMessages.DefaultNoError).ToList());

        }

        /// <summary>
        /// Advances the progress form by one step for each progress report.
        /// </summary>
        private void bWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pBar.PerformStep();
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends. It closes the progress form and reports errors
        /// or empty results; otherwise it saves in the chosen format and shows one summary box.
        /// </summary>
        private void bWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            pBar.Close();

            // An exception thrown in DoWork arrives here as e.Error; its message is shown and
            // nothing is saved.
            if (e.Error != null)
            {
                MessageBox.Show(this, valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine + e.Error.Message, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A cancelled run returns without a message; the cancel handler has already closed the
            // progress form.
            if (e.Cancelled)
                return;

            // Keeps the first message of each where/message pair, so a failure repeated across
            // many runs is shown once.
            calculationMessages = calculationMessages.GroupBy(m => new { m.where, m.message }).Select(o => o.First()).ToList();

            // Nothing is saved when both result lists are empty.
            if (coolingData.Count == 0 && heatingData.Count == 0)
            {
                MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Users for whom IsFunzionario is false cannot save while any calculation message
            // remains; they see the message list instead.
            if (!MySession.Current.User.IsFunzionario() && calculationMessages.Count > 0)
            {
                MessageBox.Show(this, valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine +
                    string.Join(Environment.NewLine, Common.GetErrorText(calculationMessages).ToArray()), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            int errorCounter = 0;
            List<string> errorArray = new List<string>();

            // Index 0 is XML; indexes 1 and 2 go through saveToOTHER.
            if (fileFormat.SelectedIndex == 0)
            {
                if (!saveToXML())
                {
                    errorArray.Add(valnoLio.LocMain.CapacityCycler_SaveError);
                    // saveToXML leaves the failed file names and then their count as the last
                    // entry. With errorLog ending in "a.xml", "1", the count 1 is parsed and
                    // removed, then the one name before it is copied into errorArray and removed.
                    errorCounter = int.Parse(errorLog.Last());
                    errorLog.RemoveAt(errorLog.Count - 1);
                    for (int i = errorLog.Count - errorCounter; i < errorLog.Count; i++)
                        errorArray.Add(errorLog[i]);
                    errorLog.RemoveRange(errorLog.Count - errorCounter, errorCounter);
                }
            }
            else if (!saveToOTHER())
            {
                // saveToOTHER adds only the file name, so the last entry is taken as it is.
                errorArray.Add(valnoLio.LocMain.CapacityCycler_SaveError);
                errorArray.Add(errorLog.Last());
                errorLog.RemoveAt(errorLog.Count - 1);
            }

            // Entries still in errorLog are listed under the configuration-error heading,
            // separated from any save error by two empty lines.
            if (errorLog.Count > 0)
            {
                if (errorArray.Count > 0)
                {
                    errorArray.Add("");
                    errorArray.Add("");
                }
                errorArray.Add(valnoLio.LocMain.CapacityCycler_ConfigError);
                errorArray.AddRange(errorLog);
            }

            // Any collected error produces one warning box. Otherwise a completion box is shown,
            // and for IsFunzionario users it also lists the remaining calculation messages.
            if (errorArray.Count > 0)
                MessageBox.Show(this, string.Join("\n", errorArray.ToArray()), valnoLio.LocMain.CapacityCycler, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else if (MySession.Current.User.IsFunzionario() && calculationMessages.Count > 0)
            {
                var errText = string.Join(Environment.NewLine, Common.GetErrorText(calculationMessages).ToArray());
                MessageBox.Show(
                    this,
                    valnoLio.LocMain.CapacityCycler_SaveCompleted + "\n\nAttenzione! I seguenti errori sono occorsi nel calcolo:\n\n" + errText,
                    valnoLio.LocMain.CapacityCycler,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
                MessageBox.Show(this, valnoLio.LocMain.CapacityCycler_SaveCompleted, valnoLio.LocMain.CapacityCycler, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        #endregion

        #region "Calcolo COP carico parziale"

        /// <summary>
        /// Estimates part-load efficiency from full-load capacity and power. Power is interpolated
        /// linearly within a load band chosen by compressor count and mode. Each band has load
        /// bounds loadStart to loadEnd and power percentages Epsilon2 to Epsilon1, and COP =
        /// (capacity × load/100) / (power × interpolated power fraction). In the lowest band the
        /// COP is also multiplied by loadA3T.
        /// </summary>
        private double calculateCOP(int capacity, int power, int load, int compressorNumber, Aldenex.ChillerSelector.Calculator.OperatingMode mode)
        {
            // Returns 0 for zero capacity or power, a load outside 0–100 % or a compressor count
            // outside 1–4.
            if (capacity == 0 || power == 0 || load < 0 || load > 100 || compressorNumber < 1 || compressorNumber > 4)
                return 0;

            int loadEnd, loadStart, Epsilon1, Epsilon2;
            double LoadSlope, DeltaLoad, IncrementLoad, CapacityPercentage, IncPower, PowerPercentage, COP;
            bool isModeDiscrete, ASCC = false;

            // loadA3T = L / (0.9 L + 0.1) with L = load / 100; at 25 % load it is 0.25 / 0.325 =
            // 0.769.
            var loadA3T = load / 100.0 / (0.9 * (load / 100.0) + (1 - 0.9));

            // Cooling bands: four compressors split at 75, 50 and 25 %, three at 75 and 40 %, two
            // at 55 %. One compressor uses a single band from 0 to 100 %.
            if (mode == Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling)
            {
                switch (compressorNumber)
                {
                    // Example: load 80 falls in the 75–100 band, where the power percentage goes
                    // from 70 to 100.
                    case 4:
                        if (load >= 75)
                        {
                            loadEnd = 100;
                            loadStart = 75;
                            Epsilon1 = 100;
                            Epsilon2 = 70;
                            isModeDiscrete = false;
                        }
                        else if (load >= 50)
                        {
                            loadEnd = 75;
                            loadStart = 50;
                            Epsilon1 = 70;
                            Epsilon2 = 45;
                            isModeDiscrete = false;
                        }
                        else if (load >= 25)
                        {
                            loadEnd = 50;
                            loadStart = 25;
                            Epsilon1 = 45;
                            Epsilon2 = 20;
                            isModeDiscrete = false;
                        }
                        else
                        {
                            loadEnd = 25;
                            loadStart = 0;
                            Epsilon1 = 20;
                            Epsilon2 = 0;
                            isModeDiscrete = true;
                        }
                        break;
                    // Three compressors: power percentages 100/65, 65/30 and 30/0 across the
                    // bands.
                    case 3:
                        if (load >= 75)
                        {
                            loadEnd = 100;
                            loadStart = 75;
                            Epsilon1 = 100;
                            Epsilon2 = 65;
                            isModeDiscrete = false;
                        }
                        else if (load >= 40)
                        {
                            loadEnd = 75;
                            loadStart = 40;
                            Epsilon1 = 65;
                            Epsilon2 = 30;
                            isModeDiscrete = false;
                        }
                        else
                        {
                            loadEnd = 40;
                            loadStart = 0;
                            Epsilon1 = 30;
                            Epsilon2 = 0;
                            isModeDiscrete = true;
                        }
                        break;
                    // Two compressors: 100/45 above 55 % load, 45/0 below.
                    case 2:
                        if (load >= 55)
                        {
                            loadEnd = 100;
                            loadStart = 55;
                            Epsilon1 = 100;
                            Epsilon2 = 45;
                            isModeDiscrete = false;
                        }
                        else
                        {
                            loadEnd = 55;
                            loadStart = 0;
                            Epsilon1 = 45;
                            Epsilon2 = 0;
                            isModeDiscrete = true;
                        }
                        break;
                    // A single compressor maps the whole range, 0–100 % load, to 0–100 % power.
                    default:
                        loadEnd = 100;
                        loadStart = 0;
                        Epsilon1 = 100;
                        Epsilon2 = 0;
                        isModeDiscrete = true;
                        break;
                }
            }
            else
            {
                // Heating uses slightly lower split points (73/48/23 for four compressors, 70/35
                // for three, 50 for two) with the same power percentages as cooling.
                switch (compressorNumber)
                {
                    case 4:
                        if (load >= 73)
                        {
                            loadEnd = 100;
                            loadStart = 73;
                            Epsilon1 = 100;
                            Epsilon2 = 70;
                            isModeDiscrete = false;
                        }
                        else if (load >= 48)
                        {
                            loadEnd = 75;
                            loadStart = 48;
                            Epsilon1 = 70;
                            Epsilon2 = 45;
                            isModeDiscrete = false;
                        }
                        else if (load >= 23)
                        {
                            loadEnd = 50;
                            loadStart = 23;
                            Epsilon1 = 45;
                            Epsilon2 = 20;
                            isModeDiscrete = false;
                        }
                        else
                        {
                            loadEnd = 23;
                            loadStart = 0;
                            Epsilon1 = 20;
                            Epsilon2 = 0;
                            isModeDiscrete = true;
                        }
                        break;
                    case 3:
                        if (load >= 70)
                        {
                            loadEnd = 100;
                            loadStart = 70;
                            Epsilon1 = 100;
                            Epsilon2 = 65;
                            isModeDiscrete = false;
                        }
                        else if (load >= 35)
                        {
                            loadEnd = 75;
                            loadStart = 35;
                            Epsilon1 = 65;
                            Epsilon2 = 30;
                            isModeDiscrete = false;
                        }
                        else
                        {
                            loadEnd = 35;
                            loadStart = 0;
                            Epsilon1 = 30;
                            Epsilon2 = 0;
                            isModeDiscrete = true;
                        }
                        break;
                    case 2:
                        if (load >= 50)
                        {
                            loadEnd = 100;
                            loadStart = 50;
                            Epsilon1 = 100;
                            Epsilon2 = 45;
                            isModeDiscrete = false;
                        }
                        else
                        {
                            loadEnd = 50;
                            loadStart = 0;
                            Epsilon1 = 45;
                            Epsilon2 = 0;
                            isModeDiscrete = true;
                        }
                        break;
                    default:
                        loadEnd = 100;
                        loadStart = 0;
                        Epsilon1 = 100;
                        Epsilon2 = 0;
                        isModeDiscrete = true;
                        break;
                }
            }

            // Worked example, cooling, two compressors, load 50 %: the band is 0–55 with Epsilon
            // 45/0. DeltaLoad = -55, LoadSlope = -45 / -55 = 0.818, IncrementLoad = -5,
            // PowerPercentage = -4.09, IncPower = 0.409.
            DeltaLoad = loadStart - loadEnd;
            LoadSlope = (Epsilon2 - Epsilon1) / DeltaLoad;
            IncrementLoad = load - loadEnd;
            PowerPercentage = LoadSlope * IncrementLoad;
            CapacityPercentage = load / 100.0;
            IncPower = (Epsilon1 + PowerPercentage) / 100.0;
            // Continuing with capacity 100 and power 40: COP = 50 / (40 × 0.409) = 3.06. The band
            // is the lowest one, so the result is 3.06 × loadA3T 0.909 = 2.78. At loadEnd the
            // increment is 0, so IncPower equals Epsilon1 / 100.
            COP = (capacity * CapacityPercentage) / (power * IncPower);

            // Only the lowest band of each compressor count, and the single-compressor case, gets
            // the loadA3T factor.
            if (isModeDiscrete)
                ASCC = true;

            if (ASCC)
                return COP * loadA3T;
            else
                return COP;
        }

        #endregion

        #region "Salvataggio file"

        /// <summary>
        /// Writes one XML file with a performance element per output row: cooling rows as part 3,
        /// heating rows as part 4, values converted by fDot and written with two decimals. On a
        /// write error it appends the file name and then the error count to errorLog and returns
        /// false; RunWorkerCompleted unpacks that layout.
        /// </summary>
        private bool saveToXML()
        {
            string fileName;
            int errorCounter = 0;
            StringBuilder sb;
            // Invariant formatting keeps a dot as the decimal separator regardless of the current
            // culture.
            IFormatProvider format = System.Globalization.NumberFormatInfo.InvariantInfo;

            // modello
            fileName = "ALDENEX_" + config.CommercialCode.Replace('\\', '-').Replace('/', '-') + "_UNI-TS11300.xml";

            // The file name built above turns \ and / in the commercial code into '-', so
            // Path.Combine gets no extra subfolders from it.
            sb = new StringBuilder(String.Empty);
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.AppendLine("<!-- fSpeed (fan speed regulator): 0 (not used), 1 (required) -->");
            // The root element carries the commercial code and the application's product name,
            // version and company; the comment line before it explains fSpeed.
            sb.AppendLine(String.Format("<TS11300 revision=\"1.0\" commercialCode=\"{0}\" product=\"{1}\" version=\"{2}\" company=\"{3}\">", config.CommercialCode, Common.ApplicationInfo.ProductName, Common.ApplicationInfo.ProductVersion, Common.ApplicationInfo.CompanyName));

            foreach (OutputData o in coolingData)
            {
                sb.Append("\t<performance part=\"3\" ");
                fDot.Convert(o.AirTemperature, FloatingDot.Units.Temperature); sb.Append(String.Format(format, "sourceInTemperature=\"{0:0.00}\" ", fDot.Value));
                fDot.Convert(o.WaterOutTemperature, FloatingDot.Units.Temperature2); sb.Append(String.Format(format, "plantOutTemperature=\"{0:0.00}\" ", fDot.Value));
                // plr is the load fraction, e.g. 0.75 for the 75 % row.
                sb.Append(String.Format(format, "plr=\"{0:0.00}\" ", o.Load));
                fDot.Convert(o.Capacity, FloatingDot.Units.Capacity); sb.Append(String.Format(format, "capacity=\"{0:0.00}\" ", fDot.Value));
                fDot.Convert(o.COP_full, FloatingDot.Units.Efficiency); sb.Append(String.Format(format, "efficiency_full=\"{0:0.00}\" ", fDot.Value));
                fDot.Convert(o.COP_partial, FloatingDot.Units.Efficiency); sb.Append(String.Format(format, "efficiency_partial=\"{0:0.00}\" ", fDot.Value));
                // Cooling rows always write cr and fcop as 0.
                sb.Append(String.Format(format, "cr=\"{0:0.00}\" ", 0d));
                sb.Append(String.Format(format, "fcop=\"{0:0.00}\" ", 0d));
                // fSpeed is 1 when dcpx is set, else 0.
                sb.Append(String.Format(format, "fSpeed=\"{0}\" ", o.dcpx == true ? 1 : 0));
                sb.AppendLine(" />");
            }

            foreach (OutputData o in heatingData)
            {
                sb.Append("\t<performance part=\"4\" ");
                fDot.Convert(o.AirTemperature, FloatingDot.Units.Temperature); sb.Append(String.Format(format, "sourceInTemperature=\"{0:0.00}\" ", fDot.Value));
                fDot.Convert(o.WaterOutTemperature, FloatingDot.Units.Temperature2); sb.Append(String.Format(format, "plantOutTemperature=\"{0:0.00}\" ", fDot.Value));
                // For heating rows with Capacity 0, plr, cr and fcop are written as 0; capacity
                // and efficiencies are written as converted.
                sb.Append(String.Format(format, "plr=\"{0:0.00}\" ", o.Capacity == 0 ? 0 : o.PLR));
                fDot.Convert(o.Capacity, FloatingDot.Units.Capacity); sb.Append(String.Format(format, "capacity=\"{0:0.00}\" ", fDot.Value));
                fDot.Convert(o.COP_full, FloatingDot.Units.Efficiency); sb.Append(String.Format(format, "efficiency_full=\"{0:0.00}\" ", fDot.Value));
                fDot.Convert(o.COP_partial, FloatingDot.Units.Efficiency); sb.Append(String.Format(format, "efficiency_partial=\"{0:0.00}\" ", fDot.Value));
                sb.Append(String.Format(format, "cr=\"{0:0.00}\" ", o.Capacity == 0 ? 0 : o.CR));
                sb.Append(String.Format(format, "fcop=\"{0:0.00}\" ", o.Capacity == 0 ? 0 : o.fcop));
                sb.Append(String.Format(format, "fSpeed=\"{0}\" ", o.dcpx == true ? 1 : 0));
                sb.AppendLine(" />");
            }

            sb.AppendLine("</TS11300>");

            // Only the file write is guarded; a failure is logged and counted instead of rethrown.
            try
            {
                File.WriteAllText(Path.Combine(folderBrowse.Text, fileName), sb.ToString());
            }
            catch (Exception ex)
            {
                errorLog.Add(fileName);
                errorCounter++;

                Logger.WriteLine("TS11300 -> error saving file: " + ex.Message, true);
            }

            if (errorCounter == 0)
                return true;
            else
            {
                // The count goes after the failed names, so RunWorkerCompleted reads it first from
                // the end.
                errorLog.Add(errorCounter.ToString());
                return false;
            }
        }

        /// <summary>
        /// Builds a PageDocument with a cooling table (part 3), a full-load heating table (part 4)
        /// and, per outlet temperature, a part-5 table of partial-load data. It saves the document
        /// as XLSX for format index 1 and as PDF otherwise. On failure the file name is added to
        /// errorLog and false is returned.
        /// </summary>
        private bool saveToOTHER()
        {
            bool success = false;

            string fileName;

            // Indexes 0 and 1 alternate row backgrounds; index 2 marks cells whose entry needs a
            // fan speed regulator.
            Color[] BackColors = new Color[] { Color.White, Color.WhiteSmoke, Color.Orange };
            int BackColorIndex = 0;

            PageDocument.Document.TableRow row;

            // doc inizializza
            PageDocument.Document doc = new PageDocument.Document();
            PageDocument.Document.Table table;

            // A second converter holds the inlet temperature while fDot holds the outlet, so both
            // can be formatted into one cell.
            FloatingDot fDotIn = new FloatingDot();
            fDotIn.SetConversions(iSys);

            // setting
            doc.PrintHeaderAndFooter = true;
            doc.PrintPageNumbers = true;

            // modello
            fileName = "ALDENEX_" + config.CommercialCode.Replace('\\', '-').Replace('/', '-') + "_UNI-TS11300";

            // The extension is the value paired with the selected item in OnLoad, e.g. ".pdf" for
            // index 2.
            fileName += fileFormat.ItemState(fileFormat.SelectedIndex).Item2.ToString();

            // doc adesso carica
            doc.Add(new PageDocument.Document.Paragraph(Common.ApplicationInfo.CompanyName + " " + Common.ApplicationInfo.ProductName, PageDocument.Document.TextFormat.Bold, 1.4f));
            doc.Add(new PageDocument.Document.NewLine());
            // The description comes from the "TS11300_desc" resource, the same one shown in
            // DescLabel.
            doc.Add(new PageDocument.Document.Paragraph(Common.ResX(ResourceManagers.zentaVio, "TS11300_desc", "it")));
            doc.Add(new PageDocument.Document.NewLine());
            doc.Add(new PageDocument.Document.NewLine());
            doc.Add(new PageDocument.Document.Paragraph("Modello: " + config.CommercialCode, PageDocument.Document.TextFormat.Bold, 1.2f));
            doc.Add(new PageDocument.Document.NewLine());
            doc.Add(new PageDocument.Document.NewLine());

            doc.Add(new PageDocument.Document.Paragraph("Parte 3 (raffreddamento)", PageDocument.Document.TextFormat.Bold, 1.2f));

            // table
            table = new PageDocument.Document.Table();
            // Six columns: caption, unit symbol, then one column per cooling load point.
            table.AlternateRows = true;
            table.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 12, StringAlignment.Near));
            table.Columns.Add(new PageDocument.Document.TableTextColumn("symbol", 5, StringAlignment.Center));
            table.Columns.Add(new PageDocument.Document.TableTextColumn("data1", 10, StringAlignment.Center));
            table.Columns.Add(new PageDocument.Document.TableTextColumn("data2", 10, StringAlignment.Center));
            table.Columns.Add(new PageDocument.Document.TableTextColumn("data3", 10, StringAlignment.Center));
            table.Columns.Add(new PageDocument.Document.TableTextColumn("data4", 10, StringAlignment.Center));

            row = table.NewRow();
            row[0].Cell.Add("Temperatura dell'aria");
            row[1].Cell.Add("°C");
            // The four data columns are coolingData rows 0 to 3, the 35, 30, 25 and 20 °C points
            // in the order DoWork added them.
            fDot.Convert(coolingData[0].AirTemperature, FloatingDot.Units.Temperature); row[2].Cell.Add(string.Format("{0:0}", fDot.Value));
            fDot.Convert(coolingData[1].AirTemperature, FloatingDot.Units.Temperature); row[3].Cell.Add(string.Format("{0:0}", fDot.Value));
            fDot.Convert(coolingData[2].AirTemperature, FloatingDot.Units.Temperature); row[4].Cell.Add(string.Format("{0:0}", fDot.Value));
            fDot.Convert(coolingData[3].AirTemperature, FloatingDot.Units.Temperature); row[5].Cell.Add(string.Format("{0:0}", fDot.Value));
            table.Rows.Add(row);

            row = table.NewRow();
            row[0].Cell.Add("Temperatura dell'acqua");
            row[1].Cell.Add("°C");
            fDotIn.Convert(coolingData[0].WaterInTemperature, FloatingDot.Units.Temperature2); fDot.Convert(coolingData[0].WaterOutTemperature, FloatingDot.Units.Temperature2); row[2].Cell.Add(string.Format("{0:0}/{1:0}", fDotIn.Value, fDot.Value));
            fDot.Convert(coolingData[1].WaterOutTemperature, FloatingDot.Units.Temperature2); row[3].Cell.Add(string.Format("*/{0:0}", fDot.Value));
            fDot.Convert(coolingData[2].WaterOutTemperature, FloatingDot.Units.Temperature2); row[4].Cell.Add(string.Format("*/{0:0}", fDot.Value));
            fDot.Convert(coolingData[3].WaterOutTemperature, FloatingDot.Units.Temperature2); row[5].Cell.Add(string.Format("*/{0:0}", fDot.Value));
            table.Rows.Add(row);

            row = table.NewRow();
            row[0].Cell.Add("Potenza resa");
            row[1].Cell.Add("kW");
            fDot.Convert(coolingData[0].Capacity, FloatingDot.Units.Capacity); row[2].Cell.Add(string.Format("{0:0.00}", fDot.Value));
            fDot.Convert(coolingData[1].Capacity, FloatingDot.Units.Capacity); row[3].Cell.Add(string.Format("{0:0.00}", fDot.Value));
            fDot.Convert(coolingData[2].Capacity, FloatingDot.Units.Capacity); row[4].Cell.Add(string.Format("{0:0.00}", fDot.Value));
            fDot.Convert(coolingData[3].Capacity, FloatingDot.Units.Capacity); row[5].Cell.Add(string.Format("{0:0.00}", fDot.Value));
            table.Rows.Add(row);

            row = table.NewRow();
            row[0].Cell.Add("Percentuale di carico");
            row[1].Cell.Add("%");
            // Converts the load fraction back to percent: 0.75 prints as 75.
            row[2].Cell.Add(string.Format("{0:#00}", coolingData[0].Load * 100));
            row[3].Cell.Add(string.Format("{0:#00}", coolingData[1].Load * 100));
            row[4].Cell.Add(string.Format("{0:#00}", coolingData[2].Load * 100));
            row[5].Cell.Add(string.Format("{0:#00}", coolingData[3].Load * 100));
            table.Rows.Add(row);

            row = table.NewRow();
            row[0].Cell.Add("E.E.R.");
            row[1].Cell.Add("W/W");
            // The EER row shows the COP_partial of each load point.
            fDot.Convert(coolingData[0].COP_partial, FloatingDot.Units.Efficiency); row[2].Cell.Add(string.Format("{0:0.00}", fDot.Value));
            fDot.Convert(coolingData[1].COP_partial, FloatingDot.Units.Efficiency); row[3].Cell.Add(string.Format("{0:0.00}", fDot.Value));
            fDot.Convert(coolingData[2].COP_partial, FloatingDot.Units.Efficiency); row[4].Cell.Add(string.Format("{0:0.00}", fDot.Value));
            fDot.Convert(coolingData[3].COP_partial, FloatingDot.Units.Efficiency); row[5].Cell.Add(string.Format("{0:0.00}", fDot.Value));
            table.Rows.Add(row);

            // fine
            doc.Add(table);

            // parte 4
            if (hasHeating)
            {
                // Set when any full-load cell needs a fan speed regulator; it adds the note row at
                // the end of this table.
                bool dcpx = false;
                doc.Add(new PageDocument.Document.NewLine());
                doc.Add(new PageDocument.Document.NewLine());
                doc.Add(new PageDocument.Document.NewLine());

                doc.Add(new PageDocument.Document.Paragraph("Parte 4 (riscaldamento)", PageDocument.Document.TextFormat.Bold, 1.2f));

                // pieno carico
                table = new PageDocument.Document.Table();
                // Seven columns: air temperature, then capacity and COP for each of the three
                // outlet temperatures.
                table.Caption = "Prestazioni a pieno carico";
                table.Columns.Add(new PageDocument.Document.TableTextColumn("c1", 22, StringAlignment.Center));
                table.Columns.Add(new PageDocument.Document.TableTextColumn("c2", 15, StringAlignment.Center));
                table.Columns.Add(new PageDocument.Document.TableTextColumn("c3", 11, StringAlignment.Center));
                table.Columns.Add(new PageDocument.Document.TableTextColumn("c4", 15, StringAlignment.Center));
                table.Columns.Add(new PageDocument.Document.TableTextColumn("c5", 11, StringAlignment.Center));
                table.Columns.Add(new PageDocument.Document.TableTextColumn("c6", 15, StringAlignment.Center));
                table.Columns.Add(new PageDocument.Document.TableTextColumn("c7", 11, StringAlignment.Center));

                // Riga per l'acqua alle Tin Fisse
                BackColorIndex = 1;
                // BackColorIndex 1 gives both header rows the light grey background.
                row = table.NewRow();
                row[0].Cell.Add("Temperatura dell'acqua [°C]");
                row[0].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[0].Cell.BackgroundColor = BackColors[BackColorIndex];
                fDot.Convert(heatingFixedWaterValues[0], FloatingDot.Units.Temperature2); row[1].Cell.Add(string.Format("{0:0}", fDot.Value));
                row[1].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[1].Cell.BackgroundColor = BackColors[BackColorIndex];
                // Each outlet temperature header spans its capacity and COP columns.
                row[1].ColSpan = 2;
                fDot.Convert(heatingFixedWaterValues[1], FloatingDot.Units.Temperature2); row[3].Cell.Add(string.Format("{0:0}", fDot.Value));
                row[3].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[3].Cell.BackgroundColor = BackColors[BackColorIndex];
                row[3].ColSpan = 2;
                fDot.Convert(heatingFixedWaterValues[2], FloatingDot.Units.Temperature2); row[5].Cell.Add(string.Format("{0:0}", fDot.Value));
                row[5].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[5].Cell.BackgroundColor = BackColors[BackColorIndex];
                row[5].ColSpan = 2;
                table.Rows.Add(row);

                // Riga per l'aria alle temperature dei sorgenti
                row = table.NewRow();
                row[0].Cell.Add("Temperatura dell'aria [°C]");
                row[0].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[0].Cell.BackgroundColor = BackColors[BackColorIndex];

                row[1].Cell.Add("Potenza termica [kW]");
                row[1].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[1].Cell.BackgroundColor = BackColors[BackColorIndex];

                row[2].Cell.Add("C.O.P.\n[W/W]");
                row[2].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[2].Cell.BackgroundColor = BackColors[BackColorIndex];

                row[3].Cell.Add("Potenza termica [kW]");
                row[3].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[3].Cell.BackgroundColor = BackColors[BackColorIndex];

                row[4].Cell.Add("C.O.P.\n[W/W]");
                row[4].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[4].Cell.BackgroundColor = BackColors[BackColorIndex];

                row[5].Cell.Add("Potenza termica [kW]");
                row[5].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[5].Cell.BackgroundColor = BackColors[BackColorIndex];

                row[6].Cell.Add("C.O.P.\n[W/W]");
                row[6].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[6].Cell.BackgroundColor = BackColors[BackColorIndex];

                table.Rows.Add(row);

                // Full-load rows (Load 1.0), sorted by outlet and then air temperature, so each
                // outlet forms a contiguous block of nRows entries with ascending air
                // temperatures. Extended-range temperatures fall between the fixed ones, e.g. -10
                // before -7 and 15 after 12.
                List<OutputData> toSave = heatingData.Where(o => o.Load == 1.0d).OrderBy(x => x.WaterOutTemperature).ThenBy(x => x.AirTemperature).ToList();
                // 4 rows, or 12 with extended range; this reads the checkbox at save time.
                var nRows = heatingFixedAirValues.Length + (extendedRange.Checked ? heatingExtendedRangeAirValues.Length : 0);

                // Empty rows are appended first and filled in by the loop below.
                for (int idx = 0; idx < nRows; idx++)
                    table.Rows.Add(table.NewRow());

                int save = 0;
                // save is the position inside the first outlet block; toggling BackColorIndex
                // alternates white and light grey rows.
                for (int idx = table.Rows.Count - nRows; idx < table.Rows.Count; idx++)
                {
                    BackColorIndex ^= 1;
                    fDot.Convert(toSave[save].AirTemperature, FloatingDot.Units.Temperature); table.Rows[idx][0].Cell.Add(string.Format("{0:0}", fDot.Value));
                    table.Rows[idx][0].Cell.BackgroundColor = BackColors[BackColorIndex];

                    for (int i = 0; i < heatingFixedWaterValues.Length; i++)
                    {
                        // The entry for air row save and outlet i is toSave[save + i × nRows].
                        // Without extended range, the 2 °C row (save 1) at 45 °C (i 1) is entry 5.
                        fDot.Convert(toSave[save + i * nRows].Capacity, FloatingDot.Units.Power); table.Rows[idx][1 + i * 2].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                        // Cells of entries with dcpx set are colored orange instead of the row
                        // color.
                        table.Rows[idx][1 + i * 2].Cell.BackgroundColor = BackColors[toSave[save + i * nRows].dcpx ? 2 : BackColorIndex];
                        fDot.Convert(toSave[save + i * nRows].COP_full, FloatingDot.Units.Efficiency2); table.Rows[idx][2 + i * 2].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                        table.Rows[idx][2 + i * 2].Cell.BackgroundColor = BackColors[toSave[save + i * nRows].dcpx ? 2 : BackColorIndex];
                        dcpx |= toSave[save + i * nRows].dcpx;
                    }
                    save++;
                }

                // Adds one empty row, then a note row spanning all seven columns, left aligned on
                // orange.
                if (dcpx)
                {
                    table.Rows.Add(table.NewRow());
                    table.Rows.Add(table.NewRow());
                    table.Rows[table.Rows.Count - 1][0].Cell.Add("Necessario regolatore di giri del ventilatore");
                    table.Rows[table.Rows.Count - 1][0].ColSpan = 7;
                    table.Rows[table.Rows.Count - 1][0].Align = StringAlignment.Near;
                    table.Rows[table.Rows.Count - 1][0].Cell.BackgroundColor = BackColors[2];
                }

                doc.Add(table);
            }

            // For PDF only, a page break comes before the part-5 tables when the 35 °C outlet has
            // any row with CR below 1.
            if (fileFormat.SelectedIndex == 2 && hasHeating)
            {
                if (heatingData.FindIndex(o => o.CR < 1.0 && o.WaterOutTemperature == heatingFixedWaterValues[0]) != -1)
                    doc.Add(new PageDocument.Document.PageBreak());
            }

            // parte 5 (per convenzione EN777-4:2011)
            for (int i = 0; i < heatingFixedWaterValues.Length; i++)
            {
                // One part-5 table per outlet temperature that has at least one heating row with
                // CR below 1.0; full-load rows keep CR 1.0 and do not count.
                if (hasHeating && heatingData.FindIndex(o => o.CR < 1.0 && o.WaterOutTemperature == heatingFixedWaterValues[i]) != -1)
                {
                    doc.Add(new PageDocument.Document.NewLine());
                    doc.Add(new PageDocument.Document.NewLine());
                    table = new PageDocument.Document.Table();

                    // The caption prints the outlet temperature in °C as stored, without fDot
                    // conversion.
                    table.Caption = string.Format("Dati per il calcolo del fattore correttivo a {0:0} °C", heatingFixedWaterValues[i]);
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("c1", 28, StringAlignment.Center));
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("c2", 18, StringAlignment.Center));
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("c3", 18, StringAlignment.Center));
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("c4", 18, StringAlignment.Center));
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("c5", 18, StringAlignment.Center));

                    // Titoli, Tbiv
                    BackColorIndex = 1;
                    // Header row: Tbiv, then columns A to D.
                    row = table.NewRow();
                    row[0].Cell.Add("Tbiv");
                    row[0].Cell.Format = PageDocument.Document.TextFormat.Bold;
                    row[0].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[1].Cell.Add("A");
                    row[1].Cell.Format = PageDocument.Document.TextFormat.Bold;
                    row[1].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[2].Cell.Add("B");
                    row[2].Cell.Format = PageDocument.Document.TextFormat.Bold;
                    row[2].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[3].Cell.Add("C");
                    row[3].Cell.Format = PageDocument.Document.TextFormat.Bold;
                    row[3].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[4].Cell.Add("D");
                    row[4].Cell.Format = PageDocument.Document.TextFormat.Bold;
                    row[4].Cell.BackgroundColor = BackColors[BackColorIndex];
                    table.Rows.Add(row);

                    // Temp Aria
                    row = table.NewRow();
                    row[0].Cell.Add("Temperatura dell'aria [°C]");
                    row[0].Cell.Format = PageDocument.Document.TextFormat.Bold;
                    row[0].Cell.BackgroundColor = BackColors[BackColorIndex];
                    // Columns A to D are the four fixed air temperatures, -7, 2, 7 and 12 °C.
                    fDot.Convert(heatingFixedAirValues[0], FloatingDot.Units.Temperature); row[1].Cell.Add(string.Format("{0:0}", fDot.Value));
                    row[1].Cell.Format = PageDocument.Document.TextFormat.Bold;
                    row[1].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(heatingFixedAirValues[1], FloatingDot.Units.Temperature); row[2].Cell.Add(string.Format("{0:0}", fDot.Value));
                    row[2].Cell.Format = PageDocument.Document.TextFormat.Bold;
                    row[2].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(heatingFixedAirValues[2], FloatingDot.Units.Temperature); row[3].Cell.Add(string.Format("{0:0}", fDot.Value));
                    row[3].Cell.Format = PageDocument.Document.TextFormat.Bold;
                    row[3].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(heatingFixedAirValues[3], FloatingDot.Units.Temperature); row[4].Cell.Add(string.Format("{0:0}", fDot.Value));
                    row[4].Cell.Format = PageDocument.Document.TextFormat.Bold;
                    row[4].Cell.BackgroundColor = BackColors[BackColorIndex];
                    table.Rows.Add(row);

                    // Le quattro partialize
                    var partialLoad = heatingData.Where(o => o.AirTemperature <= 12.0d && o.WaterOutTemperature == heatingFixedWaterValues[i] && (o.AirTemperature == heatingFixedAirValues[0] || (o.AirTemperature > heatingFixedAirValues[0] && o.CR < 1.0))).OrderBy<OutputData, double>(x => x.WaterOutTemperature).ThenBy<OutputData, double>(x => x.AirTemperature).ToList();

                    // PLR
                    row = table.NewRow();
                    // partialLoad holds rows of this outlet at 12 °C or below that are either at
                    // -7 °C (the full-load entry) or warmer with CR below 1 (the partial-load
                    // rows), sorted by air temperature; entries 0 to 3 fill columns A to D.
                    // Extended-range rows fall outside: those below -7 °C fail the second test and
                    // those above 12 °C fail the first.
                    BackColorIndex ^= 1;
                    row[0].Cell.Add("PLR");
                    row[0].Cell.BackgroundColor = BackColors[BackColorIndex];
                    // PLR, CR and fcop print as 0 for entries with Capacity 0.
                    row[1].Cell.Add(string.Format("{0:0.00}", (partialLoad[0].Capacity == 0 ? 0 : partialLoad[0].PLR)));
                    row[1].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[2].Cell.Add(string.Format("{0:0.00}", (partialLoad[1].Capacity == 0 ? 0 : partialLoad[1].PLR)));
                    row[2].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[3].Cell.Add(string.Format("{0:0.00}", (partialLoad[2].Capacity == 0 ? 0 : partialLoad[2].PLR)));
                    row[3].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[4].Cell.Add(string.Format("{0:0.00}", (partialLoad[3].Capacity == 0 ? 0 : partialLoad[3].PLR)));
                    row[4].Cell.BackgroundColor = BackColors[BackColorIndex];
                    table.Rows.Add(row);

                    // DC
                    row = table.NewRow();
                    BackColorIndex ^= 1;
                    row[0].Cell.Add("DC [kW]");
                    row[0].Cell.BackgroundColor = BackColors[BackColorIndex];
                    // DC is each entry's capacity, converted as power in kW.
                    fDot.Convert(partialLoad[0].Capacity, FloatingDot.Units.Power); row[1].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[1].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(partialLoad[1].Capacity, FloatingDot.Units.Power); row[2].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[2].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(partialLoad[2].Capacity, FloatingDot.Units.Power); row[3].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[3].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(partialLoad[3].Capacity, FloatingDot.Units.Power); row[4].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[4].Cell.BackgroundColor = BackColors[BackColorIndex];
                    table.Rows.Add(row);

                    // COP_full
                    row = table.NewRow();
                    BackColorIndex ^= 1;
                    row[0].Cell.Add("C.O.P. a pieno carico [W/W]");
                    row[0].Cell.BackgroundColor = BackColors[BackColorIndex];
                    // Column A is the -7 °C full-load entry, whose partial COP equals its full
                    // COP.
                    fDot.Convert(partialLoad[0].COP_full, FloatingDot.Units.Efficiency2); row[1].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[1].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(partialLoad[1].COP_full, FloatingDot.Units.Efficiency2); row[2].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[2].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(partialLoad[2].COP_full, FloatingDot.Units.Efficiency2); row[3].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[3].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(partialLoad[3].COP_full, FloatingDot.Units.Efficiency2); row[4].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[4].Cell.BackgroundColor = BackColors[BackColorIndex];
                    table.Rows.Add(row);

                    // COP_partial
                    row = table.NewRow();
                    BackColorIndex ^= 1;
                    row[0].Cell.Add("C.O.P. a carico parziale [W/W]");
                    row[0].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(partialLoad[0].COP_partial, FloatingDot.Units.Efficiency2); row[1].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[1].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(partialLoad[1].COP_partial, FloatingDot.Units.Efficiency2); row[2].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[2].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(partialLoad[2].COP_partial, FloatingDot.Units.Efficiency2); row[3].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[3].Cell.BackgroundColor = BackColors[BackColorIndex];
                    fDot.Convert(partialLoad[3].COP_partial, FloatingDot.Units.Efficiency2); row[4].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                    row[4].Cell.BackgroundColor = BackColors[BackColorIndex];
                    table.Rows.Add(row);

                    // CR
                    row = table.NewRow();
                    BackColorIndex ^= 1;
                    row[0].Cell.Add("CR");
                    row[0].Cell.BackgroundColor = BackColors[BackColorIndex];
                    // Column A shows CR 1.0, the default kept by the full-load entry.
                    row[1].Cell.Add(string.Format("{0:0.00}", (partialLoad[0].Capacity == 0 ? 0 : partialLoad[0].CR)));
                    row[1].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[2].Cell.Add(string.Format("{0:0.00}", (partialLoad[1].Capacity == 0 ? 0 : partialLoad[1].CR)));
                    row[2].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[3].Cell.Add(string.Format("{0:0.00}", (partialLoad[2].Capacity == 0 ? 0 : partialLoad[2].CR)));
                    row[3].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[4].Cell.Add(string.Format("{0:0.00}", (partialLoad[3].Capacity == 0 ? 0 : partialLoad[3].CR)));
                    row[4].Cell.BackgroundColor = BackColors[BackColorIndex];
                    table.Rows.Add(row);

                    // fcop
                    row = table.NewRow();
                    BackColorIndex ^= 1;
                    row[0].Cell.Add("fcop");
                    row[0].Cell.BackgroundColor = BackColors[BackColorIndex];
                    // Column A shows the default fcop of 1.0 of the full-load entry, unless its
                    // Capacity is 0.
                    row[1].Cell.Add(string.Format("{0:0.00}", (partialLoad[0].Capacity == 0 ? 0 : partialLoad[0].fcop)));
                    row[1].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[2].Cell.Add(string.Format("{0:0.00}", (partialLoad[1].Capacity == 0 ? 0 : partialLoad[1].fcop)));
                    row[2].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[3].Cell.Add(string.Format("{0:0.00}", (partialLoad[2].Capacity == 0 ? 0 : partialLoad[2].fcop)));
                    row[3].Cell.BackgroundColor = BackColors[BackColorIndex];
                    row[4].Cell.Add(string.Format("{0:0.00}", (partialLoad[3].Capacity == 0 ? 0 : partialLoad[3].fcop)));
                    row[4].Cell.BackgroundColor = BackColors[BackColorIndex];
                    table.Rows.Add(row);

                    doc.Add(table);
                }
            }

            // salva
            if (fileFormat.SelectedIndex == 1)
                success = Common.SaveXLS(Path.Combine(folderBrowse.Text, fileName), calc_UnitCode.SelectedValue.ToString(), doc);
            else
                success = Common.SavePDF(Path.Combine(folderBrowse.Text, fileName), calc_UnitCode.SelectedValue.ToString(), doc);

            // SaveXLS and SavePDF take the unit code as their second argument and report success
            // as a bool.
            if (!success)
            {
                // Only the file name is logged; it is the single entry RunWorkerCompleted takes
                // for this path.
                errorLog.Add(fileName);

                Logger.WriteLine("TS11300 -> error saving file: " + fileName, true);

                return false;
            }

            // Success leaves errorLog unchanged.
            return true;
        }

        #endregion

    }
}
