/*
 * Cycles through every valid configuration of a selected air-to-water unit, calculates its nominal
 * performance and writes the results to one Excel workbook. UpdateModel loads the unit codes for
 * the chosen model type. UpdateCode then builds the configurator, the calculator and the mode
 * flags, which later decide both what is calculated and which columns the sheet gets. Calculate
 * starts a background worker: ExplodeCombinations turns the nominal-data keys into commercial
 * codes, DoWork calculates each one into unitTable and LRcontmin_UnitList, and RunWorkerCompleted
 * calls saveToEXCEL and reports. All of these share the lists, the flags and the one configurator,
 * so a run relies on UpdateCode having already run.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using valnoLio;
using PageDocument;
using Selection.air_to_water;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Magellano.Tools 
{
    /// <summary>
    /// Panel built on BackPanel, which supplies the bottom buttons, ClickedButton,
    /// BottomButtonState and the control_container, data_container and panel_left used by the
    /// layout. One run spans a Calculate click through RunWorkerCompleted.
    /// </summary>
    public class NominalDataCycler_AW : BackPanel
    {
        private IContainer components;
        /// <summary>
        /// Model-type selector. Its values are the four catalog model keys set up in OnLoad.
        /// UpdateModel uses the value to load unit codes, and UpdateCode uses it to set the mode
        /// flags.
        /// </summary>
        private BasicComboRow calc_UnitModel;
        /// <summary>
        /// Unit-code selector filled by UpdateModel with catalog codes. Its selected value names
        /// the ConfigBuilder and the calculator class in UpdateCode, and it is also passed to
        /// Common.SaveXLS with the workbook.
        /// </summary>
        private BasicComboRow calc_UnitCode;
        /// <summary>
        /// The placeholder text is replaced in OnLoad with the localized NoD_Desc string.
        /// </summary>
        private Label DescLabel;
        /// <summary>
        /// Its Text is the output folder. The Calculate handler refuses to start unless
        /// Directory.Exists accepts it, and saveToEXCEL joins it with the generated file name.
        /// </summary>
        private BasicFolderBrowseRow folderBrowse;
        private Panel set_cooling;
        /// <summary>
        /// Rebuilt in UpdateCode to show the field text of every nominal-data key, one per line, so
        /// the user sees which keys the run will cycle.
        /// </summary>
        private Label config_reports;
        private Label Config_Summary;

        /// <summary>
        /// One worker serves every run. Its handlers are attached once in OnLoad, and the IsBusy
        /// check stops a second Calculate click from starting a parallel run over the same lists.
        /// </summary>
        private BackgroundWorker bWorker = new BackgroundWorker();
        /// <summary>
        /// Rows for the data sheet. Each calculated pass and each kept reheating result adds a deep
        /// copy. ExplodeCombinations clears it at the start of a run, and saveToEXCEL reads it
        /// after the worker ends.
        /// </summary>
        private List<sAWchiller> unitTable = new List<sAWchiller>();
        /// <summary>
        /// Commercial codes of the configurations that passed CheckConfiguration. Its count is both
        /// the progress maximum and the number of iterations in DoWork.
        /// </summary>
        private List<string> foundUnits = new List<string>();
        /// <summary>
        /// Cleared on every Calculate click. saveToEXCEL appends failed file names and then their
        /// count. RunWorkerCompleted splits that tail off and shows whatever remains as
        /// configuration errors.
        /// </summary>
        private List<string> errorLog = new List<string>();
        /// <summary>
        /// One entry for each failed GetUnitData call in a nominal pass, holding the commercial
        /// code and its message texts. A configuration that fails in both passes appears twice. The
        /// list feeds the error paragraph of the summary sheet.
        /// </summary>
        private List<Tuple<string, string[]>> calcErrors = new List<Tuple<string, string[]>>();
        /// <summary>
        /// Calculator for the current unit code. Its standard-condition properties feed pass 0, and
        /// its GetUnitData, diagram and part-load methods do the per-configuration work in DoWork.
        /// </summary>
        private _Base uCalc;
        /// <summary>
        /// Configurator for the current unit code. Its engine is the quickCalc that DoWork
        /// reconfigures for each commercial code, and ExplodeCombinations forces the size key
        /// through that same engine.
        /// </summary>
        private ConfigBuilder config;
        /// <summary>
        /// Each pair is {inlet, outlet} in the same temperature unit as the calculator's standard
        /// values. They are used only in the pass-1 national conditions.
        /// </summary>
        double[] COOLING_FLOOR = { 23.0, 18.0 };
        /// <summary>
        /// Unlike the cooling pair, the outlet here is the larger value, so pass 1 takes the
        /// heating step as element 1 minus element 0.
        /// </summary>
        double[] HEATING_FLOOR = { 30.0, 35.0 };
        /// <summary>
        /// One converter is shared by loadSymbols and saveToEXCEL. Each Convert call replaces the
        /// value that Symbol and ToString read, so every read must come right after its own
        /// Convert.
        /// </summary>
        private FloatingDot fDot = new FloatingDot();
        /// <summary>
        /// Sized to the enum, so every measureSymbols value has a slot. Indexed by casting the
        /// enum.
        /// </summary>
        private string[] tableSymbols = new string[Enum.GetNames(typeof(measureSymbols)).Length];
        /// <summary>
        /// UpdateCode sets the mode flags, DoWork sets hasMediumHeating on each calculated pass,
        /// and OnLoad and UpdateCode set compliantWithEN14511. saveToEXCEL reads the mode flags
        /// both to add column groups and to write cells, which keeps every row as wide as the
        /// header.
        /// </summary>
        bool hasCooling, hasFreeCooling, hasHeating, hasMediumHeating, hasRecovery, isPolyvalent, compliantWithEN14511;
        /// <summary>
        /// Part-load limits keyed by commercial code. DoWork writes one entry per configuration,
        /// and saveToEXCEL looks one up for every row. ExplodeCombinations does not clear it, so
        /// entries from earlier runs stay until the same code is calculated again.
        /// </summary>
        private Dictionary<string, LRcontmin> LRcontmin_UnitList = new Dictionary<string, LRcontmin>();
        /// <summary>
        /// Part-load limits for one commercial code. Fields stay 0 for modes without part load.
        /// </summary>
        private struct LRcontmin
        {
            /// <summary>
            /// First item of the cooling partLoad.LRcontmin result, written to the coolLRcontmin
            /// column.
            /// </summary>
            public double cool_LRcontmin;
            /// <summary>
            /// Second item of the cooling result, written to the coolCCPcontmin column.
            /// </summary>
            public double cool_CCPcontmin;
            /// <summary>
            /// First item of the heating result, written to the heatLRcontmin column.
            /// </summary>
            public double heat_LRcontmin;
            /// <summary>
            /// Second item of the heating result, written to the heatCCPcontmin column.
            /// </summary>
            public double heat_CCPcontmin;
            /// <summary>
            /// Third item of the part-load result. saveToEXCEL prints this single field under both
            /// the PSBc and the PSBh columns.
            /// </summary>
            public double PSB;
        }
        /// <summary>
        /// Each member indexes one slot of tableSymbols, which loadSymbols fills and the column
        /// headers read as their unit text. A new member also needs a matching fill in loadSymbols,
        /// or its slot stays null.
        /// </summary>
        private enum measureSymbols
        {
            coolCapacity,
            coolPower,
            coolEfficiency,
            heatCapacity,
            heatPower,
            heatEfficiency,
            current,
            airTemperature,
            airEffectivePressure,
            waterFlow,
            waterTemperature,
            waterPressureDrops,
            waterEffectivePressure
        };

        /// <summary>
        /// Calculator classes are created by full type name from this assembly.
        /// Assembly.CreateInstance returns null when no type has that name, and the cast then
        /// leaves uCalc null.
        /// </summary>
        Assembly assembly = typeof(Generic).Assembly;

        /// <summary>
        /// A new progress dialog is created for each run. Both the cancel handler and
        /// RunWorkerCompleted close it.
        /// </summary>
        private ProgressBarForm pBar;
        public NominalDataCycler_AW()
        {
            InitializeComponent();
            // Only Calculate and EN14511 are shown. Clicks on either go to BottomButtons_Click,
            // which starts a run only for Calculate.
            ShowButtons = BottomButtons.Calculate | BottomButtons.EN14511;
            ClickedButton += BottomButtons_Click;
        }

        /// <summary>
        /// Resources and unit conversions are set before the combo rows are set up. The handlers
        /// are attached first, so the initial selection fills the code list and the configuration.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Localized texts are applied to all child controls first. The lines after this then
            // overwrite the caption and text of specific rows.
            Common.ApplyResourceToControl(Generic.ResourceManagers.LocMain, control_container);
            folderBrowse.Caption = LocMain.folderSelect_Desc;
            DescLabel.Text = Common.ResX(Generic.ResourceManagers.LocSel, "NoD_Desc", "it");
            calc_UnitCode.Text = LocMain.UnitCode;
            // This placeholder calculator lets uCalc hold an instance before any unit code is
            // chosen.
            uCalc = (_Base)assembly.CreateInstance("Selection.air_to_water._Empty");
            // loadSymbols depends on these two calls, because each symbol is read from a
            // conversion in the session's unit system.
            fDot.SetConversions(MySession.Current.AppSystem);
            fDot.SetLocalization(MySession.Current.oLang.Application);

            calc_UnitModel.ItemChanged += UpdateModel;
            calc_UnitCode.ItemChanged += UpdateCode;

            loadSymbols();
            // The four display strings and the four model keys pair by position. Selecting index 0
            // picks the air_chiller entry and, through the handler already attached, loads its
            // unit codes.
            calc_UnitModel.Setup(new string[] { valnoLio.Selection.calc_UnitModel_cool, valnoLio.Selection.calc_UnitModel_HeatPump, valnoLio.Selection.calc_UnitModel_free, valnoLio.Selection.calc_UnitModel_poly },
                new object[] { "air_chiller", "air_heatpump", "air_freecooling", "air_multifunction" }, 0);

            // EN14511
            if (Generic.CountryInfo.IsEuropeanCatalog(null))
            {
                compliantWithEN14511 = true;
                BottomButtonState(BottomButtons.EN14511, true);
            }
            else
            {
                compliantWithEN14511 = false;
                BottomButtonState(BottomButtons.EN14511, false);
            }

            // Backgroundworker
            bWorker.WorkerReportsProgress = true;
            bWorker.WorkerSupportsCancellation = true;
            bWorker.DoWork += bWorker_DoWork;
            bWorker.ProgressChanged += bWorker_ProgressChanged;
            bWorker.RunWorkerCompleted += bWorker_RunWorkerCompleted;
            base.OnLoad(e);
        }

        /// <summary>
        /// Reloads the unit-code list for the selected model type. When the catalog table is
        /// missing, the previous codes, configurator and calculator stay as they were.
        /// </summary>
        void UpdateModel(object sender, BasicComboRow.SelectedItem e)
        {
            // The value is one of the four model keys passed to Setup in OnLoad, and it selects
            // the catalog rows to list.
            string seltyp = calc_UnitModel.SelectedValue.ToString();
            List<string> langvals = new List<string>();
            List<string> modelvals = new List<string>();
            

            // The table name and the model key select the catalog rows. Each row must supply a
            // Code and a FullName column.
            var unitList = Generic.GetCatalogData("UNITLIST_NO-OOP", seltyp);
            if (unitList == null) { return; }

            foreach (DataRow dr in unitList.Rows)
            {
                // Codes that are not selectable, or that contain "_UP", are left out of the list.
                if (Generic.IsSelectable(dr["Code"].ToString()) && dr["Code"].ToString().Contains("_UP") == false)
                {
                    // Display name and code are added together, so the two arrays stay
                    // index-aligned when they are passed to Setup.
                    langvals.Add(dr["FullName"].ToString());
                    modelvals.Add(dr["Code"].ToString());
                }
            }

            // Index 0 is preselected, which loads the first unit's configuration.
            calc_UnitCode.Setup(langvals.ToArray(), modelvals.ToArray(), 0);
        }

        /// <summary>
        /// Rebuilds everything that depends on the unit code: the configurator, the calculator
        /// instance, the mode flags and the list of cycled keys. A run uses these exactly as they
        /// are when Calculate is clicked.
        /// </summary>
        void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            string unitcode = calc_UnitCode.SelectedValue.ToString();
            // The wait cursor covers the slow builder and calculator creation, and the last line
            // of the method restores it.
            Cursor = Cursors.WaitCursor;
            // The previous builder is disposed before a new code replaces it.
            config?.Dispose();
            // Each builder is bound to one unit code. It supplies the option lists, the
            // quick-calculation engine and the size list that the run uses.
            config = new ConfigBuilder(unitcode);
            config.Dock = DockStyle.Top;

            // The calculator class is found by name in the Generic assembly. Twin codes lose their
            // suffix and share one class.
            uCalc = (_Base)assembly.CreateInstance("Selection.air_to_water." + ConfigHelpers.RemoveTwinSuffix(unitcode));
            // The calculator is initialized with the builder's current commercial code, so its
            // standard conditions and unit info belong to this unit before any configuration is
            // cycled.
            uCalc.Init(unitcode, Generic.eSelectionType.QuotationTable, config.CommercialCode);
            uCalc.CalculationMode = SelectionCalculationMode.Standard;

            // Only the multifunction case sets isPolyvalent, so it is cleared first. The other
            // three flags are assigned in every case.
            isPolyvalent = false;
            string seltyp = calc_UnitModel.SelectedValue.ToString();
            // Every model type has cooling. Free cooling and heating exclude each other here, and
            // multifunction adds heating plus the polyvalent columns. For example, air_heatpump
            // gives cooling and heating, so the sheet gets only the cooling and heating groups,
            // plus recovery when the key exists.
            switch (seltyp)
            {
                case "air_chiller":
                    hasCooling = true;
                    hasFreeCooling = false;
                    hasHeating = false;
                    break;

                case "air_freecooling":
                    hasCooling = true;
                    hasFreeCooling = true;
                    hasHeating = false;
                    // This stays false after the model changes, because only OnLoad sets it back
                    // to true.
                    compliantWithEN14511 = false;
                    break;

                case "air_heatpump":
                    hasCooling = true;
                    hasFreeCooling = false;
                    hasHeating = true;
                    break;

                case "air_multifunction":
                    hasCooling = true;
                    hasFreeCooling = false;
                    hasHeating = true;
                    isPolyvalent = true;
                    break;
            }

            // This only controls the recovery columns. Whether recovery is calculated for a unit
            // also needs its option to differ from "°".
            hasRecovery = config.ExistKey("heat_recovery");

            // The label is cleared first, so this unit's key list replaces the previous unit's
            // list rather than extending it.
            config_reports.Text = string.Empty;
            // NominalDataKeys are the same keys ExplodeCombinations crosses, so this list shows
            // exactly what the run will vary.
            foreach (var key in config.NominalDataKeys)
            {
                config_reports.Text += config.engine.GetFieldText(key) + Environment.NewLine;
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Handles both bottom buttons. For Calculate it checks the folder and starts the worker,
        /// then blocks on the modal progress dialog until the run completes or is cancelled.
        /// </summary>
        private void BottomButtons_Click(object sender, ButtonsArgs e)
        {
            // The event is marked handled for every button, including EN14511, whose state is read
            // later rather than acted on here.
            e.handled = true;
            // Only Calculate starts a run. The EN14511 button is read as a state during the run.
            if (e.FiredButton != BottomButtons.Calculate) return;

            // Old errors are dropped even when the folder check then stops the run.
            errorLog.Clear();
            
            // An empty or missing folder stops the run before any work or state change.
            if (!Directory.Exists(folderBrowse.Text))
            {
                MessageBox.Show(this, LocMain.folderSelect_Empty, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            
            // A second click while a run is active is ignored.
            if (!bWorker.IsBusy)
            {
                // SuperUser is on for the whole run and is switched off only in
                // RunWorkerCompleted.
                MySession.Current.SuperUser = true;

                // The dialog's Canceled event is wired to cancelAsyncButton_Click, which asks the
                // worker to stop.
                pBar = new ProgressBarForm();
                pBar.Canceled += cancelAsyncButton_Click;
                pBar.ShowIndexes = false;
                pBar.Message = LocMain.JS_PleaseWait;
                bWorker.RunWorkerAsync();
                // The dialog is modal and opens after the worker starts. Progress and completion
                // still arrive on the UI thread, and completion closes it.
                pBar.ShowDialog(this);
            }
        }

        /// <summary>
        /// Runs on the worker thread at the start of DoWork. It resets the per-run lists, then
        /// turns each combination of the nominal-data options into a commercial code. When size is
        /// among the keys, the builder's engine is left at the size forced by the last combination.
        /// </summary>
        private void ExplodeCombinations()
        {
            // These three lists are the only per-run state cleared here. errorLog is cleared by
            // the Calculate handler, and LRcontmin_UnitList is not cleared.
            unitTable.Clear();
            foundUnits.Clear();
            calcErrors.Clear();

            // With no nominal-data keys there are no combinations. The run then ends with the
            // no-selection warning.
            if (config.NominalDataKeys.Length == 0) return;

            // Each entry holds the option list of the key at the same index, so combination[i]
            // always belongs to NominalDataKeys[i].
            string[][] values = new string[config.NominalDataKeys.Length][];
            for (int i = 0; i < config.NominalDataKeys.Length; i++)
            {
                values[i] = config.GetKeyOptionList(config.NominalDataKeys[i]);
            }

            // Every option list is crossed with every other. For example, keys with 2, 3 and 4
            // options give 24 combinations. Only those that pass CheckConfiguration become
            // commercial codes.
            var cartesianIterable = values.CartesianProduct();
            foreach (var list in cartesianIterable)
            {
                var combination = list.ToArray();
                // The starting options come from the builder's current configuration, so keys that
                // are not cycled keep their present values in every code.
                var chosenvars = config.GetChosenOptions();

                for (int i = 0; i < combination.Length; i++)
                {
                    // Forcing "size" goes through the engine and the chosen options are re-read
                    // from it. Any value this pass already wrote for a key before "size" in
                    // NominalDataKeys is replaced by the refreshed list, so the position of "size"
                    // in the key order matters.
                    if (config.NominalDataKeys[i] == "size")
                    {
                        config.engine.ForceKey("size", combination[i]);
                        chosenvars = config.engine.GetChosenOptions();
                        continue;
                    }
                    // GetKeyIndex turns the key name into its position in the chosen-options
                    // array, so only that slot is overwritten.
                    chosenvars[config.GetKeyIndex(config.NominalDataKeys[i])] = combination[i];
                }

                // Combinations that break the configurator's rules are dropped here, and they are
                // never calculated or counted in the progress bar.
                if (config.CheckConfiguration(chosenvars))
                {
                    // The commercial code is the unit name followed by every chosen option with no
                    // separator. The worker later turns it back into option indexes with
                    // ParseCommercialCode.
                    var commercialcode = config.UnitName + string.Join("",chosenvars.ToArray());
                    foundUnits.Add(commercialcode);
                }
            }
        }

        /// <summary>
        /// Called from the dialog's Canceled event on the UI thread.
        /// </summary>
        private void cancelAsyncButton_Click(object sender, EventArgs e)
        {
            // The bar closes at once, but the worker stops only at its next cancellation check.
            if (bWorker.WorkerSupportsCancellation == true)
            {
                bWorker.CancelAsync();
                pBar.Close();
            }
        }

        /// <summary>
        /// Runs on the UI thread through Invoke from DoWork, after ExplodeCombinations has filled
        /// foundUnits.
        /// </summary>
        private void ResetProgressBar()
        {
            pBar.Value = 0;
            // For example, 10 valid codes give a maximum of 10. DoWork calls ReportProgress once
            // per code, and each call leads to one PerformStep.
            pBar.Maximum = foundUnits.Count;
            pBar.Message = LocMain.JS_PleaseWait;
        }

        /// <summary>
        /// Worker-thread body. For each commercial code it sets the engine to that configuration,
        /// builds a fresh unit, and calculates it under up to two nominal conditions and an
        /// optional reheating condition. It then records part-load limits. Results go only into
        /// unitTable, calcErrors and LRcontmin_UnitList, and saving happens later on the UI thread.
        /// </summary>
        private void bWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // quickCalc is the builder's engine. Setting its Indexes selects a configuration, and
            // UnitCode, CommercialCode and GetKey are then read from it.
            var quickCalc = config.engine;
            ExplodeCombinations();

            // The bar belongs to the UI thread, so it is reset through Invoke. Its maximum is the
            // number of valid configurations, matching one ReportProgress per configuration.
            Invoke(new MethodInvoker(ResetProgressBar));
            // i walks foundUnits in the order ExplodeCombinations produced them, and that order is
            // also the row order of the sheet.
            for (int i = 0; i < foundUnits.Count; i++)
            {
                // Each parsed option is mapped back to its position in the engine's option list.
                // Array.IndexOf gives -1 when an option is not in the list.
                var pars = quickCalc.ConfigData.ParseCommercialCode(foundUnits[i], true);
                for (int j = 0; j < pars.Count; j++)
                    quickCalc.Indexes[j] = Array.IndexOf(quickCalc.Options[j], pars[j]);

                // A new unit is created for each configuration. Within this iteration, though, the
                // same object carries over from pass 0 to pass 1 and into reheating, so any value
                // a later step does not set keeps the earlier one.
                sAWchiller unit = new sAWchiller();
                unit.UnitCode = quickCalc.UnitCode;
                unit.UnitSize = quickCalc.GetKey("size");
                unit.CommercialCode = quickCalc.CommercialCode;
                // The EN14511 rule is applied only when the catalog is European, no free-cooling
                // model has been picked since load, and the EN14511 button is on. Otherwise the
                // rule stays Undefined.
                unit.CalculationRule = (compliantWithEN14511 && BottomButtonState(BottomButtons.EN14511)) ? MySession.Current.whichEN14511 : CalculationRules.Undefined;
                // -1 is passed as the fan's requested available pressure.
                unit.Results.FanRequestedAvailablePressure = -1;

                // Certifications are looked up by unit code, so every configuration of one unit
                // gets the same fouling values.
                var cert = Generic.GetUnitCertifications(unit.UnitCode);

                unit.Results.Cooling.WaterExchanger.Fouling = 0;
                unit.Results.Heating.WaterExchanger.Fouling = 0;
                unit.Results.FreeCooling.WaterExchanger.Fouling = 0;
                // Fouling defaults to 0 for all three water exchangers. The AHRI-air-551 check
                // runs after AHRI-air-550, so a unit holding both certifications ends with the 551
                // value.
                if (Generic.CheckCertification(cert, "AHRI-air-550"))
                {
                    unit.Results.Cooling.WaterExchanger.Fouling = 0.0000176110194;
                    unit.Results.Heating.WaterExchanger.Fouling = 0.0000176110194;
                    unit.Results.FreeCooling.WaterExchanger.Fouling = 0.0000176110194;
                }
                if (Generic.CheckCertification(cert, "AHRI-air-551"))
                {
                    unit.Results.Cooling.WaterExchanger.Fouling = 0.000018;
                    unit.Results.Heating.WaterExchanger.Fouling = 0.000018;
                    unit.Results.FreeCooling.WaterExchanger.Fouling = 0.000018;
                }

                // Pass 0 uses the calculator's standard conditions. Pass 1 uses the fixed floors
                // and runs only when the grid frequency is not 60 and the model has no free
                // cooling. Each pass that calculates adds one row, so a configuration yields one
                // or two rows, plus a possible reheating row.
                for (int j = 0; j < 2; j++)
                {
                    // In pass 1 this stays false when the national condition fails, so that pass
                    // adds no row and no error entry.
                    bool performCalc = false;

                    // EUROVENT
                    if (j == 0)
                    {
                        unit.Results.Cooling.ToDo = hasCooling;
                        unit.Results.Cooling.AirExchanger.DryTemperature = uCalc.COOLING_AIR;
                        unit.Results.Cooling.WaterExchanger.ThermalStep = uCalc.COOLING_WATER_DT;
                        unit.Results.Cooling.WaterExchanger.OutletTemperature = uCalc.COOLING_WATER_OUT;
                        // Cooling water enters warmer than it leaves, so inlet = outlet + step.
                        // Heating and recovery below use outlet - step.
                        unit.Results.Cooling.WaterExchanger.InletTemperature = uCalc.COOLING_WATER_OUT + uCalc.COOLING_WATER_DT;

                        // Outside the polyvalent branch, only the free-cooling air temperature is
                        // set here. Its water temperatures and step are assigned only in the
                        // polyvalent branches.
                        unit.Results.FreeCooling.ToDo = hasFreeCooling;
                        unit.Results.FreeCooling.AirExchanger.DryTemperature = uCalc.FREECOOLING_AIR;
                        if (isPolyvalent) // Only for polyvalent
                        {
                            // IsValue reads the shared config, not the code being calculated.
                            // Application "2" turns the free-cooling block into a second heating
                            // case at heating conditions.
                            if (config.IsValue("application", "2")) // Hydronic Free Cooling
                            {
                                unit.Results.FreeCooling.ToDo = true;
                                unit.Results.FreeCooling.AirExchanger.DryTemperature = uCalc.HEATING_AIR;
                                unit.Results.FreeCooling.WaterExchanger.ThermalStep = uCalc.HEATING_WATER_DT;
                                unit.Results.FreeCooling.WaterExchanger.OutletTemperature = uCalc.HEATING_WATER_OUT;
                                unit.Results.FreeCooling.WaterExchanger.InletTemperature = uCalc.HEATING_WATER_OUT - uCalc.HEATING_WATER_DT;
                            }
                            else // No Hydronic Free Cooling
                            {
                                unit.Results.FreeCooling.ToDo = false;
                            }
                        }

                        unit.Results.Heating.ToDo = hasHeating;
                        unit.Results.Heating.AirExchanger.DryTemperature = uCalc.HEATING_AIR;
                        unit.Results.Heating.WaterExchanger.ThermalStep = uCalc.HEATING_WATER_DT;
                        unit.Results.Heating.WaterExchanger.OutletTemperature = uCalc.HEATING_WATER_OUT;
                        unit.Results.Heating.WaterExchanger.InletTemperature = uCalc.HEATING_WATER_OUT - uCalc.HEATING_WATER_DT;

                        // Recovery is calculated only when the key exists and its option is not
                        // "°".
                        unit.Results.Recovery.ToDo = (quickCalc.ExistKey("heat_recovery") && !(quickCalc.IsValue("heat_recovery", "°")));
                        if (isPolyvalent) // Only for polyvalent
                        {
                            // The recovery block is replaced by a deep copy of the heating block,
                            // taken after the heating conditions above are set. The next lines
                            // then overwrite the copy's water conditions with the recovery ones.
                            unit.Results.Recovery = unit.Results.Heating.DeepCopy();
                        }
                        unit.Results.Recovery.WaterExchanger.ThermalStep = uCalc.RECOVERY_WATER_DT;
                        unit.Results.Recovery.WaterExchanger.OutletTemperature = uCalc.RECOVERY_WATER_OUT;
                        unit.Results.Recovery.WaterExchanger.InletTemperature = uCalc.RECOVERY_WATER_OUT - uCalc.RECOVERY_WATER_DT;

                        performCalc = true;
                    }

                    // NATIONAL OVERRIDES
                    // HEATING
                    if (j == 1 && Generic.CountryInfo.Frequency != 60 && !hasFreeCooling)
                    {
                        // Pass 1 keeps the standard air temperatures and changes only the water
                        // side to the fixed floors.
                        unit.Results.Cooling.ToDo = hasCooling;
                        unit.Results.Cooling.AirExchanger.DryTemperature = uCalc.COOLING_AIR;
                        // Cooling floor {23, 18} gives inlet 23, outlet 18, step 23 - 18 = 5.
                        unit.Results.Cooling.WaterExchanger.ThermalStep = COOLING_FLOOR[0] - COOLING_FLOOR[1];
                        unit.Results.Cooling.WaterExchanger.OutletTemperature = COOLING_FLOOR[1];
                        unit.Results.Cooling.WaterExchanger.InletTemperature = COOLING_FLOOR[0];

                        if (isPolyvalent) // Only for polyvalent
                        {
                            if (config.IsValue("application", "2")) // Hydronic Free Cooling
                            {
                                unit.Results.FreeCooling.ToDo = true;
                                unit.Results.FreeCooling.AirExchanger.DryTemperature = uCalc.HEATING_AIR;
                                // In pass 1 the polyvalent free-cooling block takes the heating
                                // floor, just as pass 0 gave it the heating conditions.
                                unit.Results.FreeCooling.WaterExchanger.ThermalStep = HEATING_FLOOR[1] - HEATING_FLOOR[0];
                                unit.Results.FreeCooling.WaterExchanger.OutletTemperature = HEATING_FLOOR[1];
                                unit.Results.FreeCooling.WaterExchanger.InletTemperature = HEATING_FLOOR[0];
                            }
                            else // No Hydronic Free Cooling
                            {
                                unit.Results.FreeCooling.ToDo = false;
                            }
                        }

                        unit.Results.Heating.ToDo = hasHeating;
                        unit.Results.Heating.AirExchanger.DryTemperature = uCalc.HEATING_AIR;
                        // Heating floor {30, 35} gives inlet 30, outlet 35, step 35 - 30 = 5.
                        unit.Results.Heating.WaterExchanger.ThermalStep = HEATING_FLOOR[1] - HEATING_FLOOR[0];
                        unit.Results.Heating.WaterExchanger.OutletTemperature = HEATING_FLOOR[1];
                        unit.Results.Heating.WaterExchanger.InletTemperature = HEATING_FLOOR[0];

                        // For polyvalent units, the copy just below replaces this block with one
                        // taken from Heating after the heating floor is set.
                        unit.Results.Recovery.ToDo = false;
                        if (isPolyvalent) // Only for polyvalent
                        {
                            unit.Results.Recovery = unit.Results.Heating.DeepCopy();
                        }

                        performCalc = true;
                    }

                    // Cancellation is checked once per pass, before calculating. When cancelled,
                    // RunWorkerCompleted returns without saving, so partial results are never
                    // written.
                    if (bWorker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return;
                    }

                    if (performCalc)
                    {
                        // For TCW2 and TEV2 calculator types, glycol is forced to 0 on the cooling
                        // and free-cooling water sides before the calculation.
                        if (uCalc.UnitInfo.Type == UnitInfos.Types.TCW2 || uCalc.UnitInfo.Type == UnitInfos.Types.TEV2)
                        {
                            unit.Results.Cooling.WaterExchanger.Glycol = 0;
                            unit.Results.FreeCooling.WaterExchanger.Glycol = 0;
                        }

                        // A failed calculation is still added as a row. Its code and messages are
                        // also listed on the summary sheet.
                        if (!uCalc.GetUnitData(ref unit, true))
                        {
                            // The message texts are requested with the "it" language code.
                            calcErrors.Add(new Tuple<string, string[]>(unit.CommercialCode, Common.GetErrorText(unit.Messages, "it").ToArray()));
                        }

                        // PressureDrops_no_glycol comes from the calculator's diagram for the
                        // matching mode, read after GetUnitData. It fills the second drop column
                        // of the cooling and heating groups.
                        if (hasCooling) unit.Results.Cooling.WaterExchanger.PressureDrops_no_glycol = uCalc.GetGenericDiagramValue(mainTag: "1", mode: Generic.eCalcWhere.cool);
                        if (hasHeating)
                        {
                            unit.Results.Heating.WaterExchanger.PressureDrops_no_glycol = uCalc.GetGenericDiagramValue(mainTag: "1", mode: Generic.eCalcWhere.heat);
                            // hasMediumHeating keeps the value from the last pass that calculated.
                            // It decides whether the extra 55 °C reheating row is produced.
                            if (unit.EnergyData.MODENE == "H")
                            {
                                // For example, MODENE "H" with LABEL "B" and BASTEM 1 gives false,
                                // while LABEL "M" gives true whatever BASTEM is.
                                hasMediumHeating = unit.EnergyData.LABEL == "M" || unit.EnergyData.BASTEM != 1;
                            }
                            else
                            {
                                // Outside mode "H", a non-zero NSMA on its own triggers the
                                // reheating row.
                                hasMediumHeating = unit.EnergyData.NSMA != 0;
                            }
                        }
                        else
                        {
                            // Units without heating never produce a reheating row.
                            hasMediumHeating = false;
                        }

                        // The same unit object is reused across passes and for reheating, so each
                        // stored row must be a deep copy.
                        unitTable.Add(unit.DeepCopy());
                    }
                }

                // REHEATING
                if (hasMediumHeating)
                {
                    unit.Results.Cooling.ToDo = false;
                    unit.Results.FreeCooling.ToDo = false;
                    unit.Results.Recovery.ToDo = false;

                    unit.Results.Heating.ToDo = true;
                    unit.Results.Heating.AirExchanger.DryTemperature = uCalc.HEATING_AIR;
                    // Reheating runs at outlet 55 and inlet 47, so step = 55 - 47 = 8. Only
                    // heating is enabled for this calculation.
                    unit.Results.Heating.WaterExchanger.ThermalStep = 8;
                    unit.Results.Heating.WaterExchanger.OutletTemperature = 55;
                    unit.Results.Heating.WaterExchanger.InletTemperature = 47;

                    // Unlike the nominal passes, the reheating row is kept only when the
                    // calculation succeeds.
                    if (uCalc.GetUnitData(ref unit, true))
                    {
                        unitTable.Add(unit.DeepCopy());
                    }
                }

                // PARTLOAD
                LRcontmin unitLRcontmin = new LRcontmin();
                // Both part-load blocks call partLoad.LRcontmin with three values read from the
                // engine: unit code, size and commercial code. They also pass the two search keys
                // from PolynomialSearchKeys, plus the capacity and power in the unit's GeneralData
                // after the calculations above.
                if (hasCooling && uCalc.CanPartload())
                {
                    var partKeys_cool = uCalc.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, quickCalc.CommercialCode);
                    var commincp_cool = partLoad.LRcontmin(quickCalc.UnitCode, quickCalc.GetKey("size"), quickCalc.CommercialCode, partKeys_cool.Item1, partKeys_cool.Item2,
                    unit.GeneralData.Cooling.Capacity, unit.GeneralData.Cooling.Power, OperatingMode.Cooling);

                    unitLRcontmin.cool_LRcontmin = commincp_cool.Item1;
                    unitLRcontmin.cool_CCPcontmin = commincp_cool.Item2;
                    unitLRcontmin.PSB = commincp_cool.Item3;
                }
                if (hasHeating && uCalc.CanPartload())
                {
                    var partKeys_heat = uCalc.PolynomialSearchKeys(partLoad.OperatingMode.Heating, quickCalc.CommercialCode);
                    var commincp_heat = partLoad.LRcontmin(quickCalc.UnitCode, quickCalc.GetKey("size"), quickCalc.CommercialCode, partKeys_heat.Item1, partKeys_heat.Item2,
                    unit.GeneralData.Heating.Capacity, unit.GeneralData.Heating.Power, OperatingMode.Heating);

                    unitLRcontmin.heat_LRcontmin = commincp_heat.Item1;
                    unitLRcontmin.heat_CCPcontmin = commincp_heat.Item2;
                    // When a unit has both cooling and heating, PSB holds the heating result,
                    // because this assignment runs last.
                    unitLRcontmin.PSB = commincp_heat.Item3;
                }
                // The indexer overwrites any earlier entry, so a code seen twice keeps the latest
                // values.
                LRcontmin_UnitList[quickCalc.CommercialCode] = unitLRcontmin;

                // One report per configuration, whatever number of rows it produced, which matches
                // the bar maximum set in ResetProgressBar.
                bWorker.ReportProgress(1);
            }
        }
 
        /// <summary>
        /// Runs on the UI thread for each ReportProgress call and advances the dialog with one
        /// PerformStep.
        /// </summary>
        private void bWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pBar.PerformStep();
        }
 
        /// <summary>
        /// This runs on the UI thread after the worker ends, whether it finished, was cancelled or
        /// threw.
        /// </summary>
        private void bWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The dialog is closed and super-user mode is switched off before any early return, so
            // both happen on every outcome.
            pBar.Close();
            MySession.Current.SuperUser = false;
            // A cancelled run is neither saved nor reported.
            if (e.Cancelled) return;

            // A run that threw is not saved; its error is shown instead.
            if (e.Error != null)
            {
                MessageBox.Show(this, e.Error.Message, "NominalData", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // This covers an empty key list, no valid combination, and a model with no pass that
            // calculated.
            if (unitTable.Count == 0)
            {
                MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // i receives the failed-save count when the save fails, and stays 0 otherwise.
            int i = 0;
            var resultLog = new List<string>();

            if (!saveToEXCEL())
            {
                // The localized save-error heading goes first, before the failed file names moved
                // below it.
                resultLog.Add(LocMain.CapacityCycler_SaveError);
                // saveToEXCEL leaves a count as the last errorLog entry, with that many file names
                // just before it. This pops the count and moves those names into the result log.
                // For example, ["cfgA", "NoD_x.xlsx", "1"] becomes a count of 1, "NoD_x.xlsx"
                // moves, and "cfgA" stays as a configuration error.
                i = Convert.ToInt32(errorLog.Last());
                errorLog.RemoveAt(errorLog.Count - 1);
                for (int n = errorLog.Count - i; n < errorLog.Count; n++)
                {
                    resultLog.Add(errorLog[n]);
                }
                errorLog.RemoveRange(errorLog.Count - i, i);
            }

            // Entries left in errorLog are configuration errors. They follow the save errors after
            // two blank lines.
            if (errorLog.Count > 0)
            {
                if (resultLog.Count > 0) { resultLog.Add(""); resultLog.Add(""); }
                // The configuration-error heading comes before the remaining errorLog entries.
                resultLog.Add(LocMain.CapacityCycler_ConfigError);
                resultLog.AddRange(errorLog);
            }

            if (resultLog.Count > 0)
            {
                // All collected lines are shown together in one warning, and the success message
                // is skipped.
                MessageBox.Show(this, string.Join("\n", resultLog.ToArray()), "NominalData", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Reached only when the save succeeded and no errors were logged.
            MessageBox.Show(this, LocMain.CapacityCycler_SaveCompleted, "NominalData", MessageBoxButtons.OK, MessageBoxIcon.None);
        }
 
        /// <summary>
        /// Converting 1 only to read the unit symbol. The symbols follow the session's unit system
        /// set in OnLoad, which must run first.
        /// </summary>
        private void loadSymbols()
        {        
            // Symbol labels definition
            fDot.Convert(1, FloatingDot.Units.Power);
            // Each header slot is filled from a conversion in the FloatingDot unit that
            // saveToEXCEL later uses for that column's values.
            tableSymbols[(int)measureSymbols.coolCapacity] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.PowerInput);
            tableSymbols[(int)measureSymbols.coolPower] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.Efficiency);
            tableSymbols[(int)measureSymbols.coolEfficiency] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.HeatingCapacity_chiller);
            // Heating capacity has its own unit, which is also used to convert the heating,
            // polyvalent and recovery heat-capacity cells.
            tableSymbols[(int)measureSymbols.heatCapacity] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.HeatingPowerInput);
            tableSymbols[(int)measureSymbols.heatPower] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.HeatingEfficiency);
            tableSymbols[(int)measureSymbols.heatEfficiency] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.Current);
            tableSymbols[(int)measureSymbols.current] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.Temperature);
            // Air and water temperatures use separate FloatingDot units, so their symbols come
            // from separate conversions.
            tableSymbols[(int)measureSymbols.airTemperature] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.Prevalenza);
            // Air effective pressure takes the Prevalenza unit. The fan pressure cells in
            // saveToEXCEL are converted with the same unit, so header and values agree.
            tableSymbols[(int)measureSymbols.airEffectivePressure] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.FlowRate);
            tableSymbols[(int)measureSymbols.waterFlow] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.WaterTemperature);
            tableSymbols[(int)measureSymbols.waterTemperature] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.WaterDrops);
            tableSymbols[(int)measureSymbols.waterPressureDrops] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.Other);
            // Water effective pressure takes the Other unit, which saveToEXCEL also uses when
            // converting that value.
            tableSymbols[(int)measureSymbols.waterEffectivePressure] = fDot.Symbol;
        }
 
        /// <summary>
        /// Runs on the UI thread from RunWorkerCompleted. It builds a two-section document from
        /// unitTable, calcErrors and LRcontmin_UnitList and saves it once. It returns true on
        /// success, and otherwise leaves the failure details at the end of errorLog.
        /// </summary>
        private bool saveToEXCEL()
        {
            string fileName;
            // Only one file is saved, so this ends as 0 or 1.
            int failedSaves = 0;

            // Gray marks the two code columns. Sky blue marks the cooling group, yellow-green the
            // free-cooling and polyvalent groups, salmon the heating group and orange the recovery
            // group.
            Color _SGRAY = Color.LightGray, _CSKYBLUE = Color.LightSkyBlue, _CGREENYELLOW = Color.YellowGreen, _CSALMON = Color.Salmon, _CORANGE = Color.Orange;

            Document toDocument = new Document();

            // The size list comes from the current configurator, and its first and last entries go
            // into the file name.
            var sizeList = config.ReadSizeList();
            // The name holds the unit code and the first and last size, with slashes changed to
            // '-' so they do not act as path separators. For example, code "X" with sizes
            // "01".."12" gives "NoD_X_[01-12].xlsx".
            fileName = string.Format("NoD_{0}_[{1}-{2}].xlsx", config.UnitCode, sizeList[0], sizeList[sizeList.Length - 1]).Replace('\\', '-').Replace('/', '-');

            // The first sheet holds the run summary. The second sheet, "Dati", holds one row per
            // stored unit.
            toDocument.Add(new Document.Section("Riepilogo"));

            // First summary paragraph: company name, product name, version, and the local date and
            // time in the "G" general format.
            Document.Paragraph toParagraph = new Document.Paragraph();
            toParagraph.Value.Add(Common.ApplicationInfo.CompanyName);
            toParagraph.Value.Add(Common.ApplicationInfo.ProductName);
            toParagraph.Value.Add("v"+Common.ApplicationInfo.ProductVersion);
            toParagraph.Value.Add(DateTime.Now.ToString("G"));
            toDocument.Add(toParagraph);

            toDocument.Add(new Document.NewLine());

            // These labels describe the columns present. The polyvalent labels appear even when no
            // hydronic free cooling was calculated.
            var modeTypes = new List<string>();
            if (hasCooling) modeTypes.Add("cooling");
            if (hasFreeCooling) modeTypes.Add("freecooling");
            if (hasHeating) modeTypes.Add("heating");
            if (hasRecovery) modeTypes.Add("recovery");
            if (isPolyvalent)
            {
                modeTypes.Add("heating with cooling exchanger");
                modeTypes.Add("mixed mode");
            }

            // Lists the mode labels gathered above, one value per entry, after the heading text.
            toParagraph = new Document.Paragraph($"Modalità di calcolo:");
            for (int j = 0; j < modeTypes.Count; j++)
            {
                toParagraph.Value.Add(modeTypes[j]);
            }
            toDocument.Add(toParagraph);

            if (calcErrors.Count > 0)
            {
                // Each failed code is written as the code, a dash, and its messages joined by
                // commas.
                toParagraph = new Document.Paragraph($"Lista delle unità che sono andate in errore durante il calcolo:");
                for (int j = 0; j < calcErrors.Count; j++)
                {
                    toParagraph.Value.Add($"{calcErrors[j].Item1} - {string.Join(", ", calcErrors[j].Item2)}");
                }
                toDocument.Add(toParagraph);
            }

            toDocument.Add(new Document.Section("Dati"));

            Document.Table toTable;

            toTable = new Document.Table();

            toTable.ShowHeaderText = true;
            toTable.RawTable = true;
            // The two fixed leading columns hold the unit code and the commercial code, and every
            // row writes them first.
            toTable.Columns.Add(new Document.TableTextColumn("code", 14, StringAlignment.Near) { HeaderBackgroundColor = _SGRAY, HeaderText= "code" });
            toTable.Columns.Add(new Document.TableTextColumn("comCode", 14, StringAlignment.Near) { HeaderBackgroundColor = _SGRAY, HeaderText = "comCode" });

            #region COLUMNS
            // The cooling group has 25 columns: 12 measured, 8 seasonal, 2 sound and 3 part-load.
            // The row code for cooling must write exactly that many cells.
            if (hasCooling)
            {
                toTable.Columns.Add(new Document.TableTextColumn("coolCapacity", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "capacity", HeaderUnit = tableSymbols[(int)measureSymbols.coolCapacity] });
                toTable.Columns.Add(new Document.TableTextColumn("coolPower", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "power", HeaderUnit = tableSymbols[(int)measureSymbols.coolPower] });
                toTable.Columns.Add(new Document.TableTextColumn("coolEfficiency", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "efficiency", HeaderUnit = tableSymbols[(int)measureSymbols.coolEfficiency] });
                toTable.Columns.Add(new Document.TableTextColumn("coolCurrent", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "current", HeaderUnit = tableSymbols[(int)measureSymbols.current] });
                toTable.Columns.Add(new Document.TableTextColumn("coolAirTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "airTemp", HeaderUnit = tableSymbols[(int)measureSymbols.airTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("coolAirEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "airEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.airEffectivePressure] });
                toTable.Columns.Add(new Document.TableTextColumn("coolWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "waterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                toTable.Columns.Add(new Document.TableTextColumn("coolWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "waterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("coolWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "waterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("coolWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "waterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                toTable.Columns.Add(new Document.TableTextColumn("coolWaterPressureDrops2", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "waterPressureDrops2", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                toTable.Columns.Add(new Document.TableTextColumn("coolWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "waterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });

                toTable.Columns.Add(new Document.TableTextColumn("coolEtasLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "etasc Low", HeaderUnit = "12 / 7 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("coolSeerLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "SEER low", HeaderUnit = "12 / 7 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("coolSeerLowTempFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "SEER low flow", HeaderUnit = "12 / 7 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("coolEtasHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "etasc high", HeaderUnit = "23 / 18 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("coolSeerHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "SEER high", HeaderUnit = "23 / 18 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("coolSeerHighTempFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "SEER high flow", HeaderUnit = "23 / 18 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("coolSeprHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "SEPR high", HeaderUnit = "12 / 7 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("coolSeprHighTempFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "SEPR high flow", HeaderUnit = "12 / 7 °C" });

                toTable.Columns.Add(new Document.TableTextColumn("coolSoundPower", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "soundPower", HeaderUnit = Common.Usymb[(int)Common.measure.dBunits] });
                toTable.Columns.Add(new Document.TableTextColumn("coolSoundPressure_10m", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "soundPressure 10m", HeaderUnit = Common.Usymb[(int)Common.measure.dBunits] });

                toTable.Columns.Add(new Document.TableTextColumn("coolLRcontmin", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "LRcontmin", HeaderUnit = Common.Usymb[(int)Common.measure.LRunits] });
                toTable.Columns.Add(new Document.TableTextColumn("coolCCPcontmin", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "CCPcontmin", HeaderUnit = Common.Usymb[(int)Common.measure.Cu] });
                toTable.Columns.Add(new Document.TableTextColumn("coolPSB", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSKYBLUE, HeaderText = "PSBc", HeaderUnit = Common.Usymb[(int)Common.measure.Vu] });
            }

            // The free-cooling group has 11 columns, one drop column fewer than the cooling group.
            if (hasFreeCooling)
            {
                toTable.Columns.Add(new Document.TableTextColumn("freeCapacity", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "capacity", HeaderUnit = tableSymbols[(int)measureSymbols.coolCapacity] });
                toTable.Columns.Add(new Document.TableTextColumn("freePower", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "power", HeaderUnit = tableSymbols[(int)measureSymbols.coolPower] });
                toTable.Columns.Add(new Document.TableTextColumn("freeEfficiency", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "efficiency", HeaderUnit = tableSymbols[(int)measureSymbols.coolEfficiency] });
                toTable.Columns.Add(new Document.TableTextColumn("freeCurrent", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "current", HeaderUnit = tableSymbols[(int)measureSymbols.current] });
                toTable.Columns.Add(new Document.TableTextColumn("freeAirTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "airTemp", HeaderUnit = tableSymbols[(int)measureSymbols.airTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("freeAirEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "airEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.airEffectivePressure] });
                toTable.Columns.Add(new Document.TableTextColumn("freeWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "waterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                toTable.Columns.Add(new Document.TableTextColumn("freeWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "waterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("freeWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "waterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("freeWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "waterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                toTable.Columns.Add(new Document.TableTextColumn("freeWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "waterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });
            }

            // The polyvalent group has 12 columns with heating units, because its cells come from
            // the free-cooling block converted with heating units.
            if (isPolyvalent)
            {
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatCapacity", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "capacity", HeaderUnit = tableSymbols[(int)measureSymbols.heatCapacity] });
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatPower", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "power", HeaderUnit = tableSymbols[(int)measureSymbols.heatPower] });
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatEfficiency", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "efficiency", HeaderUnit = tableSymbols[(int)measureSymbols.heatEfficiency] });
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatCurrent", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "current", HeaderUnit = tableSymbols[(int)measureSymbols.current] });
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatAirTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "airTemp", HeaderUnit = tableSymbols[(int)measureSymbols.airTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatAirEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "airEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.airEffectivePressure] });
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "waterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "waterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "waterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "waterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatWaterPressureDrops2", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "waterPressureDrops2", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                toTable.Columns.Add(new Document.TableTextColumn("2p_heatWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = _CGREENYELLOW, HeaderText = "waterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });
            }

            // The heating group has 27 columns: 12 measured, two seasonal blocks of 5, 2 sound and
            // 3 part-load.
            if (hasHeating)
            {
                toTable.Columns.Add(new Document.TableTextColumn("heatCapacity", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "capacity", HeaderUnit = tableSymbols[(int)measureSymbols.heatCapacity] });
                toTable.Columns.Add(new Document.TableTextColumn("heatPower", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "power", HeaderUnit = tableSymbols[(int)measureSymbols.heatPower] });
                toTable.Columns.Add(new Document.TableTextColumn("heatEfficiency", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "efficiency", HeaderUnit = tableSymbols[(int)measureSymbols.heatEfficiency] });
                toTable.Columns.Add(new Document.TableTextColumn("heatCurrent", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "current", HeaderUnit = tableSymbols[(int)measureSymbols.current] });
                toTable.Columns.Add(new Document.TableTextColumn("heatAirTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "airTemp", HeaderUnit = tableSymbols[(int)measureSymbols.airTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("heatAirEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "airEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.airEffectivePressure] });
                toTable.Columns.Add(new Document.TableTextColumn("heatWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "waterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                toTable.Columns.Add(new Document.TableTextColumn("heatWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "waterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("heatWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "waterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("heatWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "waterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                toTable.Columns.Add(new Document.TableTextColumn("heatWaterPressureDrops2", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "waterPressureDrops2", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                toTable.Columns.Add(new Document.TableTextColumn("heatWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "waterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });

                toTable.Columns.Add(new Document.TableTextColumn("heatLabelHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "Label high", HeaderUnit = "55 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("heatPdesignHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "Pdesign high", HeaderUnit = "55 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("heatEtasHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "etas high", HeaderUnit = "55 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("heatScopHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "SCOP high", HeaderUnit = "55 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("heatScopHighTempFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "SCOP high flow", HeaderUnit = "55 °C" });

                toTable.Columns.Add(new Document.TableTextColumn("heatLabelLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "Label low", HeaderUnit = "35 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("heatPdesignLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "Pdesign low", HeaderUnit = "35 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("heatEtasLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "etas low", HeaderUnit = "35 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("heatScopLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "SCOP low", HeaderUnit = "35 °C" });
                toTable.Columns.Add(new Document.TableTextColumn("heatScopLowTempFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "SCOP low flow", HeaderUnit = "35 °C" });

                toTable.Columns.Add(new Document.TableTextColumn("heatSoundPower", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "soundPower", HeaderUnit = Common.Usymb[(int)Common.measure.dBunits] });
                toTable.Columns.Add(new Document.TableTextColumn("heatSoundPressure_10m", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "soundPressure 10m", HeaderUnit = Common.Usymb[(int)Common.measure.dBunits] });

                toTable.Columns.Add(new Document.TableTextColumn("heatLRcontmin", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "LRcontmin", HeaderUnit = Common.Usymb[(int)Common.measure.LRunits] });
                toTable.Columns.Add(new Document.TableTextColumn("heatCCPcontmin", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "CCPcontmin", HeaderUnit = Common.Usymb[(int)Common.measure.Cu] });
                toTable.Columns.Add(new Document.TableTextColumn("heatPSB", 7, StringAlignment.Center) { HeaderBackgroundColor = _CSALMON, HeaderText = "PSBh", HeaderUnit = Common.Usymb[(int)Common.measure.Vu] });
            }

            // The recovery group has 8 columns. It is added for polyvalent units even when the
            // recovery key is absent.
            if (hasRecovery || isPolyvalent)
            {
                toTable.Columns.Add(new Document.TableTextColumn("recCoolCapacity", 7, StringAlignment.Center) { HeaderBackgroundColor = _CORANGE, HeaderText = "coolCapacity", HeaderUnit = tableSymbols[(int)measureSymbols.coolCapacity] });
                toTable.Columns.Add(new Document.TableTextColumn("recHeatCapacity", 7, StringAlignment.Center) { HeaderBackgroundColor = _CORANGE, HeaderText = "heatCapacity", HeaderUnit = tableSymbols[(int)measureSymbols.heatCapacity] });
                toTable.Columns.Add(new Document.TableTextColumn("recPower", 7, StringAlignment.Center) { HeaderBackgroundColor = _CORANGE, HeaderText = "power", HeaderUnit = tableSymbols[(int)measureSymbols.coolPower] });
                toTable.Columns.Add(new Document.TableTextColumn("recWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = _CORANGE, HeaderText = "waterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                toTable.Columns.Add(new Document.TableTextColumn("recWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = _CORANGE, HeaderText = "waterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("recWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = _CORANGE, HeaderText = "waterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                toTable.Columns.Add(new Document.TableTextColumn("recWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = _CORANGE, HeaderText = "waterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                toTable.Columns.Add(new Document.TableTextColumn("recWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = _CORANGE, HeaderText = "waterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });
            }
            #endregion

            // Rows follow unitTable order. For each configuration that is pass 0, then pass 1 if
            // it ran, then a reheating row if one was kept.
            foreach (var unit in unitTable)
            {
                var row = toTable.NewRow();
                // Every row's code was stored in LRcontmin_UnitList during the same run. A code
                // missing from it would throw here.
                var lrcont = LRcontmin_UnitList[unit.CommercialCode];

                // k walks the columns in the exact order they were added above. Every branch below
                // must add as many cells as its section has headers, or all later columns shift.
                int k = 0;
                row[k++].Cell.Add(unit.UnitCode);
                row[k++].Cell.Add(unit.CommercialCode);

                if (hasCooling)
                {
                    // Cooling values are converted to the session's units before writing, using
                    // the same FloatingDot unit that supplied the matching header symbol.
                    fDot.Convert(unit.Results.Cooling.Capacity, FloatingDot.Units.Power);
                    row[k++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(unit.Results.Cooling.Power, FloatingDot.Units.PowerInput);
                    row[k++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(unit.Results.Cooling.COP(), FloatingDot.Units.Efficiency);
                    row[k++].Cell.Add(fDot.ToString());
                    fDot.Convert(unit.Results.Cooling.Current, FloatingDot.Units.Current);
                    row[k++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(unit.Results.Cooling.AirExchanger.DryTemperature, FloatingDot.Units.Temperature);
                    row[k++].Cell.Add(fDot.ToString(2));
                    fDot.Convert(unit.Results.Cooling.AirExchanger.FanUnit.EffectivePressure, FloatingDot.Units.Prevalenza);
                    row[k++].Cell.Add(fDot.ToString());
                    fDot.Convert(unit.Results.Cooling.WaterExchanger.Flow, FloatingDot.Units.FlowRate);
                    row[k++].Cell.Add(fDot.ToString());
                    fDot.Convert(unit.Results.Cooling.WaterExchanger.InletTemperature, FloatingDot.Units.WaterTemperature);
                    row[k++].Cell.Add(fDot.ToString(2));
                    fDot.Convert(unit.Results.Cooling.WaterExchanger.OutletTemperature, FloatingDot.Units.WaterTemperature);
                    row[k++].Cell.Add(fDot.ToString(2));

                    // Exactly one hydraulic figure is shown. With positive effective pressure,
                    // both drop columns are "0"; otherwise the effective pressure column is "0".
                    if (unit.Results.Cooling.WaterExchanger.EffectivePressure > 0)
                    {
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        fDot.Convert(unit.Results.Cooling.WaterExchanger.EffectivePressure, FloatingDot.Units.Other);
                        row[k++].Cell.Add(fDot.ToString());
                    } 
                    else
                    {
                        fDot.Convert(unit.Results.Cooling.WaterExchanger.PressureDrops, FloatingDot.Units.WaterDrops);
                        row[k++].Cell.Add(fDot.ToString());
                        fDot.Convert(unit.Results.Cooling.WaterExchanger.PressureDrops_no_glycol, FloatingDot.Units.WaterDrops);
                        row[k++].Cell.Add(fDot.ToString());
                        row[k++].Cell.Add("0");
                    }

                    // Seasonal cooling values default to 0 or empty when the energy data does not
                    // supply them. The pattern strings fill the "flow" columns next to each SEER.
                    double coolETAS_FCU_lowtemp = 0.0, coolSEER_FCU_lowtemp = 0.0;
                    double coolETAS_HTS_hightemp = 0.0, coolSEER_HTS_hightemp = 0.0;
                    double coolETAS_MED_hightemp = 0.0;
                    string coolPlantFlowPattern_lowtemp = string.Empty, coolPlantFlowPattern_hightemp = string.Empty, coolPlantFlowPattern_medtemp = string.Empty;
                    // "F" fills the 12/7 columns, "I" fills the 23/18 columns, and "G" fills the
                    // columns headed SEPR.
                    if (unit.EnergyData.ETAS > 0)
                    {
                        if (unit.EnergyData.MODENE == "F")
                        {
                            coolETAS_FCU_lowtemp = unit.EnergyData.ETAS;
                            coolSEER_FCU_lowtemp = Generic.CalculateSEER(unit.EnergyData.ETAS);
                            coolPlantFlowPattern_lowtemp = unit.EnergyData.GetTablePattern(unit.EnergyData.PlantFlowPattern);
                        }
                        else if (unit.EnergyData.MODENE == "I")
                        {
                            coolETAS_HTS_hightemp = unit.EnergyData.ETAS;
                            coolSEER_HTS_hightemp = Generic.CalculateSEER(unit.EnergyData.ETAS);
                            coolPlantFlowPattern_hightemp = unit.EnergyData.GetTablePattern(unit.EnergyData.PlantFlowPattern);
                        }

                        if (unit.EnergyData.MODENE == "G")
                        { 
                            coolETAS_MED_hightemp = unit.EnergyData.ETAS;
                            coolPlantFlowPattern_medtemp = unit.EnergyData.GetTablePattern(unit.EnergyData.PlantFlowPattern);
                        }
                    }
                    // Extra entries are applied after the main record and in list order, so a
                    // later entry with the same mode wins. Any mode other than "G" or "I" goes to
                    // the 12/7 columns.
                    for (int j = 0; j < unit.EnergyData.Extras.Count; j++)
                    {
                        if (unit.EnergyData.Extras[j].MODENE == "G") // GENERICO
                        {
                            coolETAS_MED_hightemp = unit.EnergyData.Extras[j].ETAS;
                            coolPlantFlowPattern_medtemp = unit.EnergyData.GetTablePattern(unit.EnergyData.Extras[j].PlantFlowPattern);
                        }
                        else if (unit.EnergyData.Extras[j].MODENE == "I") // HTS
                        {
                            coolETAS_HTS_hightemp = unit.EnergyData.Extras[j].ETAS;
                            coolSEER_HTS_hightemp = Generic.CalculateSEER(unit.EnergyData.Extras[j].ETAS);
                            coolPlantFlowPattern_hightemp = unit.EnergyData.GetTablePattern(unit.EnergyData.Extras[j].PlantFlowPattern);
                        }
                        else //FCU (7c)
                        {
                            coolETAS_FCU_lowtemp = unit.EnergyData.Extras[j].ETAS;
                            coolSEER_FCU_lowtemp = Generic.CalculateSEER(unit.EnergyData.Extras[j].ETAS);
                            coolPlantFlowPattern_lowtemp = unit.EnergyData.GetTablePattern(unit.EnergyData.Extras[j].PlantFlowPattern);
                        }
                    }

                    // Cell order: ETAS, SEER and pattern at 12/7; ETAS, SEER and pattern at 23/18;
                    // then ETAS and pattern for "G". This matches the eight seasonal headers.
                    row[k++].Cell.Add(Generic.Fmt_2d(coolETAS_FCU_lowtemp));
                    row[k++].Cell.Add(Generic.Fmt_2d(coolSEER_FCU_lowtemp));
                    row[k++].Cell.Add(coolPlantFlowPattern_lowtemp);
                    row[k++].Cell.Add(Generic.Fmt_2d(coolETAS_HTS_hightemp));
                    row[k++].Cell.Add(Generic.Fmt_2d(coolSEER_HTS_hightemp));
                    row[k++].Cell.Add(coolPlantFlowPattern_hightemp);
                    row[k++].Cell.Add(Generic.Fmt_2d(coolETAS_MED_hightemp));
                    row[k++].Cell.Add(coolPlantFlowPattern_medtemp);

                    // "-" marks a missing calculated dBA entry, so the column count stays fixed.
                    if (unit.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.TotalDependent_dBA_calculated) != null)
                    {
                        row[k++].Cell.Add(Generic.Fmt_2d(unit.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.TotalDependent_dBA_calculated).Power));
                    }
                    else
                    {
                        row[k++].Cell.Add("-");
                    }

                    if (unit.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.TotalDependent_dBA_calculated) != null)
                    {
                        row[k++].Cell.Add(Generic.Fmt_2d(unit.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.TotalDependent_dBA_calculated).Pressure));
                    }
                    else
                    {
                        row[k++].Cell.Add("-");
                    }

                    // Part-load cells come from this code's LRcontmin entry, and they are 0 when
                    // the calculator cannot run part load.
                    row[k++].Cell.Add(Generic.Fmt_2d(lrcont.cool_LRcontmin));
                    row[k++].Cell.Add(Generic.Fmt_2d(lrcont.cool_CCPcontmin));
                    row[k++].Cell.Add(Generic.Fmt_0d(lrcont.PSB));
                }

                if (hasFreeCooling)
                {
                    // Free-cooling results are converted with the cooling units, matching this
                    // group's headers.
                    fDot.Convert(unit.Results.FreeCooling.Capacity, FloatingDot.Units.Power);
                    row[k++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(unit.Results.FreeCooling.Power, FloatingDot.Units.PowerInput);
                    row[k++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(unit.Results.FreeCooling.COP(), FloatingDot.Units.Efficiency);
                    row[k++].Cell.Add(fDot.ToString());
                    fDot.Convert(unit.Results.FreeCooling.Current, FloatingDot.Units.Current);
                    row[k++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(unit.Results.FreeCooling.AirExchanger.DryTemperature, FloatingDot.Units.Temperature);
                    row[k++].Cell.Add(fDot.ToString(2));
                    fDot.Convert(unit.Results.FreeCooling.AirExchanger.FanUnit.EffectivePressure, FloatingDot.Units.Prevalenza);
                    row[k++].Cell.Add(fDot.ToString());
                    fDot.Convert(unit.Results.FreeCooling.WaterExchanger.Flow, FloatingDot.Units.FlowRate);
                    row[k++].Cell.Add(fDot.ToString());
                    fDot.Convert(unit.Results.FreeCooling.WaterExchanger.InletTemperature, FloatingDot.Units.WaterTemperature);
                    row[k++].Cell.Add(fDot.ToString(2));
                    fDot.Convert(unit.Results.FreeCooling.WaterExchanger.OutletTemperature, FloatingDot.Units.WaterTemperature);
                    row[k++].Cell.Add(fDot.ToString(2));

                    // This section has a single drop column, so each branch adds two cells, not
                    // three.
                    if (unit.Results.FreeCooling.WaterExchanger.EffectivePressure > 0)
                    {
                        row[k++].Cell.Add("0");
                        fDot.Convert(unit.Results.FreeCooling.WaterExchanger.EffectivePressure, FloatingDot.Units.Other);
                        row[k++].Cell.Add(fDot.ToString());
                    }
                    else
                    {
                        fDot.Convert(unit.Results.FreeCooling.WaterExchanger.PressureDrops, FloatingDot.Units.WaterDrops);
                        row[k++].Cell.Add(fDot.ToString());
                        row[k++].Cell.Add("0");
                    }
                }

                if (isPolyvalent)
                {
                    // This sets the shared config to this row's code, so the application check
                    // below reads this unit's options. The config keeps the last row's code
                    // afterwards.
                    config.CommercialCode = unit.CommercialCode;
                    if (config.IsValue("application", "2")) // 2P Hydro Heat
                    {
                        // Here the free-cooling results are converted with heating units, matching
                        // this group's heating headers.
                        fDot.Convert(unit.Results.FreeCooling.Capacity, FloatingDot.Units.HeatingCapacity_chiller);
                        row[k++].Cell.Add(fDot.ToString(3));
                        fDot.Convert(unit.Results.FreeCooling.Power, FloatingDot.Units.HeatingPowerInput);
                        row[k++].Cell.Add(fDot.ToString(3));
                        fDot.Convert(unit.Results.FreeCooling.COP(), FloatingDot.Units.HeatingEfficiency);
                        row[k++].Cell.Add(fDot.ToString());
                        fDot.Convert(unit.Results.FreeCooling.Current, FloatingDot.Units.Current);
                        row[k++].Cell.Add(fDot.ToString(3));
                        fDot.Convert(unit.Results.FreeCooling.AirExchanger.DryTemperature, FloatingDot.Units.Temperature);
                        row[k++].Cell.Add(fDot.ToString(2));
                        fDot.Convert(unit.Results.FreeCooling.AirExchanger.FanUnit.EffectivePressure, FloatingDot.Units.Prevalenza);
                        row[k++].Cell.Add(fDot.ToString());
                        fDot.Convert(unit.Results.FreeCooling.WaterExchanger.Flow, FloatingDot.Units.FlowRate);
                        row[k++].Cell.Add(fDot.ToString());
                        fDot.Convert(unit.Results.FreeCooling.WaterExchanger.InletTemperature, FloatingDot.Units.WaterTemperature);
                        row[k++].Cell.Add(fDot.ToString(2));
                        fDot.Convert(unit.Results.FreeCooling.WaterExchanger.OutletTemperature, FloatingDot.Units.WaterTemperature);
                        row[k++].Cell.Add(fDot.ToString(2));

                        if (unit.Results.FreeCooling.WaterExchanger.EffectivePressure > 0)
                        {
                            row[k++].Cell.Add("0");
                            row[k++].Cell.Add("0");
                            fDot.Convert(unit.Results.FreeCooling.WaterExchanger.EffectivePressure, FloatingDot.Units.Other);
                            row[k++].Cell.Add(fDot.ToString());
                        }
                        else
                        {
                            fDot.Convert(unit.Results.FreeCooling.WaterExchanger.PressureDrops, FloatingDot.Units.WaterDrops);
                            row[k++].Cell.Add(fDot.ToString());
                            fDot.Convert(unit.Results.FreeCooling.WaterExchanger.PressureDrops_no_glycol, FloatingDot.Units.WaterDrops);
                            row[k++].Cell.Add(fDot.ToString());
                            row[k++].Cell.Add("0");
                        }
                    }
                    else
                    {
                        // Twelve zeros match the twelve polyvalent headers when the unit has no
                        // hydronic free cooling.
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                    }
                }

                if (hasHeating)
                {
                    fDot.Convert(unit.Results.Heating.Capacity, FloatingDot.Units.HeatingCapacity_chiller);
                    row[k++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(unit.Results.Heating.Power, FloatingDot.Units.HeatingPowerInput);
                    row[k++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(unit.Results.Heating.COP(), FloatingDot.Units.HeatingEfficiency);
                    row[k++].Cell.Add(fDot.ToString());
                    fDot.Convert(unit.Results.Heating.Current, FloatingDot.Units.Current);
                    row[k++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(unit.Results.Heating.AirExchanger.DryTemperature, FloatingDot.Units.Temperature);
                    row[k++].Cell.Add(fDot.ToString(2));
                    fDot.Convert(unit.Results.Heating.AirExchanger.FanUnit.EffectivePressure, FloatingDot.Units.Prevalenza);
                    row[k++].Cell.Add(fDot.ToString());
                    fDot.Convert(unit.Results.Heating.WaterExchanger.Flow, FloatingDot.Units.FlowRate);
                    row[k++].Cell.Add(fDot.ToString());
                    fDot.Convert(unit.Results.Heating.WaterExchanger.InletTemperature, FloatingDot.Units.WaterTemperature);
                    row[k++].Cell.Add(fDot.ToString(2));
                    fDot.Convert(unit.Results.Heating.WaterExchanger.OutletTemperature, FloatingDot.Units.WaterTemperature);
                    row[k++].Cell.Add(fDot.ToString(2));

                    if (unit.Results.Heating.WaterExchanger.EffectivePressure > 0)
                    {
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        fDot.Convert(unit.Results.Heating.WaterExchanger.EffectivePressure, FloatingDot.Units.Other);
                        row[k++].Cell.Add(fDot.ToString());
                    }
                    else
                    {
                        fDot.Convert(unit.Results.Heating.WaterExchanger.PressureDrops, FloatingDot.Units.WaterDrops);
                        row[k++].Cell.Add(fDot.ToString());
                        fDot.Convert(unit.Results.Heating.WaterExchanger.PressureDrops_no_glycol, FloatingDot.Units.WaterDrops);
                        row[k++].Cell.Add(fDot.ToString());
                        row[k++].Cell.Add("0");
                    }

                    // The ten seasonal heating values start empty or 0, so any value that no
                    // branch below fills is written as a blank or a zero.
                    string heatLabelHighTemp_b = string.Empty;
                    double heatPdesignHighTemp_b = 0.0, heatEtasHighTemp_b = 0.0, heatScopHighTemp_b = 0.0;
                    string heatPlantFlowPattern_hightemp_b = string.Empty;
                    string heatLabelLowTemp_m = string.Empty;
                    double heatPdesignLowTemp_m = 0.0, heatEtasLowTemp_m = 0.0, heatScopLowTemp_m = 0.0;
                    string heatPlantFlowPattern_lowtemp_m = string.Empty;
                    // With mode "H", label "M" fills both the 35 °C and 55 °C columns, and label
                    // "B" fills only 55 °C. Otherwise BASTEM picks which one gets the nominal
                    // ETAS.
                    if (unit.EnergyData.MODENE == "H")
                    {
                        if (unit.EnergyData.LABEL == "M")
                        {
                            heatLabelLowTemp_m = unit.EnergyData.CLASSEM;
                            heatPdesignLowTemp_m = unit.EnergyData.PRATMA;
                            heatEtasLowTemp_m = unit.EnergyData.NSMA;
                            heatScopLowTemp_m = Generic.CalculateSCOP(unit.EnergyData.NSMA);
                            heatPlantFlowPattern_lowtemp_m = unit.EnergyData.GetTablePattern(unit.EnergyData.PlantFlowPattern);
                        }

                        if (unit.EnergyData.LABEL == "B" || unit.EnergyData.LABEL == "M")
                        {
                            heatLabelHighTemp_b = unit.EnergyData.CLASSEB;
                            heatPdesignHighTemp_b = unit.EnergyData.PRATBA;
                            heatEtasHighTemp_b = unit.EnergyData.NSBA;
                            heatScopHighTemp_b = Generic.CalculateSCOP(unit.EnergyData.NSBA);
                            heatPlantFlowPattern_hightemp_b = unit.EnergyData.GetTablePattern(unit.EnergyData.PlantFlowPattern);
                        }

                        // Without a B or M label, BASTEM chooses the group that receives the
                        // nominal PNOMIN and ETAS. For example, BASTEM 2 with PRATBA 10 and NSBA
                        // 120 fills the _m group from PNOMIN and ETAS, and the _b group from
                        // PRATBA and NSBA.
                        if (unit.EnergyData.LABEL != "B" && unit.EnergyData.LABEL != "M")
                        {
                            if(unit.EnergyData.BASTEM == 1)
                            {
                                heatLabelHighTemp_b = string.Empty;
                                heatPdesignHighTemp_b = unit.EnergyData.PNOMIN;
                                heatEtasHighTemp_b = unit.EnergyData.ETAS;
                                heatScopHighTemp_b = Generic.CalculateSCOP(unit.EnergyData.ETAS);
                                heatPlantFlowPattern_hightemp_b = unit.EnergyData.GetTablePattern(unit.EnergyData.PlantFlowPattern);
                            } 
                            else
                            {
                                heatLabelLowTemp_m = string.Empty;
                                heatPdesignLowTemp_m = unit.EnergyData.PNOMIN;
                                heatEtasLowTemp_m = unit.EnergyData.ETAS;
                                heatScopLowTemp_m = Generic.CalculateSCOP(unit.EnergyData.ETAS);
                                heatPlantFlowPattern_lowtemp_m = unit.EnergyData.GetTablePattern(unit.EnergyData.PlantFlowPattern);
                            }

                            // With BASTEM not 1, the 55 °C columns can still be filled from PRATBA
                            // and NSBA, but only when both are non-zero.
                            if(unit.EnergyData.BASTEM != 1 && unit.EnergyData.PRATBA != 0 && unit.EnergyData.NSBA != 0)
                            {
                                heatLabelHighTemp_b = string.Empty;
                                heatPdesignHighTemp_b = unit.EnergyData.PRATBA;
                                heatEtasHighTemp_b = unit.EnergyData.NSBA;
                                heatScopHighTemp_b = Generic.CalculateSCOP(unit.EnergyData.NSBA);
                                heatPlantFlowPattern_hightemp_b = unit.EnergyData.GetTablePattern(unit.EnergyData.PlantFlowPattern);
                            }                            
                        }
                    }
                    else
                    {
                        if (unit.EnergyData.NSMA != 0)
                        {
                            // The energy class is shown only when the design power is below 400;
                            // above that, the label cell is left empty.
                            heatLabelLowTemp_m = unit.EnergyData.PRATMA < 400 ? unit.EnergyData.CLASSEM : string.Empty;
                            heatPdesignLowTemp_m = unit.EnergyData.PRATMA;
                            heatEtasLowTemp_m = unit.EnergyData.NSMA;
                            heatScopLowTemp_m = Generic.CalculateSCOP(unit.EnergyData.NSMA);
                            heatPlantFlowPattern_lowtemp_m = unit.EnergyData.GetTablePattern(unit.EnergyData.PlantFlowPattern);
                        }

                        // The same rule applies to the _b group with PRATBA and CLASSEB. Each
                        // group is filled only when its own seasonal efficiency is non-zero.
                        if (unit.EnergyData.NSBA != 0)
                        {
                            heatLabelHighTemp_b = unit.EnergyData.PRATBA < 400 ? unit.EnergyData.CLASSEB : string.Empty;
                            heatPdesignHighTemp_b = unit.EnergyData.PRATBA;
                            heatEtasHighTemp_b = unit.EnergyData.NSBA;
                            heatScopHighTemp_b = Generic.CalculateSCOP(unit.EnergyData.NSBA);
                            heatPlantFlowPattern_hightemp_b = unit.EnergyData.GetTablePattern(unit.EnergyData.PlantFlowPattern);
                        }
                    }

                    // Ten seasonal cells in two blocks of five, each block in the order label,
                    // Pdesign, ETAS, SCOP and flow pattern. Labels and patterns are written as
                    // text, and numbers through Fmt_2d.
                    row[k++].Cell.Add(heatLabelLowTemp_m);
                    row[k++].Cell.Add(Generic.Fmt_2d(heatPdesignLowTemp_m));
                    row[k++].Cell.Add(Generic.Fmt_2d(heatEtasLowTemp_m));
                    row[k++].Cell.Add(Generic.Fmt_2d(heatScopLowTemp_m));
                    row[k++].Cell.Add(heatPlantFlowPattern_lowtemp_m);

                    row[k++].Cell.Add(heatLabelHighTemp_b);
                    row[k++].Cell.Add(Generic.Fmt_2d(heatPdesignHighTemp_b));
                    row[k++].Cell.Add(Generic.Fmt_2d(heatEtasHighTemp_b));
                    row[k++].Cell.Add(Generic.Fmt_2d(heatScopHighTemp_b));
                    row[k++].Cell.Add(heatPlantFlowPattern_hightemp_b);

                    // Heating sound reads the same calculated dBA entry type as cooling, but from
                    // the heating data.
                    if (unit.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.TotalDependent_dBA_calculated) != null)
                    {
                        row[k++].Cell.Add(Generic.Fmt_2d(unit.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.TotalDependent_dBA_calculated).Power));
                    }
                    else
                    {
                        row[k++].Cell.Add("-");
                    }

                    if (unit.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.TotalDependent_dBA_calculated) != null)
                    {
                        row[k++].Cell.Add(Generic.Fmt_2d(unit.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.TotalDependent_dBA_calculated).Pressure));
                    }
                    else
                    {
                        row[k++].Cell.Add("-");
                    }

                    // Part-load cells for heating. The last one prints the shared PSB field, the
                    // same field printed under PSBc.
                    row[k++].Cell.Add(Generic.Fmt_2d(lrcont.heat_LRcontmin));
                    row[k++].Cell.Add(Generic.Fmt_2d(lrcont.heat_CCPcontmin));
                    row[k++].Cell.Add(Generic.Fmt_0d(lrcont.PSB));
                }

                if (hasRecovery || isPolyvalent)
                {
                    // Zero recovery capacity writes eight zeros, matching the eight recovery
                    // headers.
                    if (unit.Results.Recovery.Capacity > 0)
                    {
                        // The cooling capacity of recovery comes from Recovery_CoolData, while
                        // heat capacity, flow and temperatures come from Recovery.
                        fDot.Convert(unit.Results.Recovery_CoolData.Capacity, FloatingDot.Units.Power);
                        row[k++].Cell.Add(fDot.ToString(3));
                        fDot.Convert(unit.Results.Recovery.Capacity, FloatingDot.Units.HeatingCapacity_chiller);
                        row[k++].Cell.Add(fDot.ToString(3));
                        // Polyvalent units report the recovery power input; other units report the
                        // power of the cooling side of recovery.
                        fDot.Convert((double)(isPolyvalent ? unit.Results.Recovery.Power : unit.Results.Recovery_CoolData.Power), FloatingDot.Units.PowerInput);
                        row[k++].Cell.Add(fDot.ToString(3));
                        fDot.Convert(unit.Results.Recovery.WaterExchanger.Flow, FloatingDot.Units.FlowRate);
                        row[k++].Cell.Add(fDot.ToString());
                        fDot.Convert(unit.Results.Recovery.WaterExchanger.InletTemperature, FloatingDot.Units.WaterTemperature);
                        row[k++].Cell.Add(fDot.ToString(2));
                        fDot.Convert(unit.Results.Recovery.WaterExchanger.OutletTemperature, FloatingDot.Units.WaterTemperature);
                        row[k++].Cell.Add(fDot.ToString(2));
                        // Unlike the other groups, both the drop and the effective pressure are
                        // written as converted values, with neither one replaced by "0".
                        fDot.Convert(unit.Results.Recovery.WaterExchanger.PressureDrops, FloatingDot.Units.WaterDrops);
                        row[k++].Cell.Add(fDot.ToString());
                        fDot.Convert(unit.Results.Recovery.WaterExchanger.EffectivePressure, FloatingDot.Units.Other);
                        row[k++].Cell.Add(fDot.ToString());
                    }
                    else
                    {
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                        row[k++].Cell.Add("0");
                    }
                }

                // The row is added only after every group has written its cells.
                toTable.Rows.Add(row);
            }
            // The table goes into the document after all rows, under the Dati section added
            // earlier.
            toDocument.Add(toTable);

            // A failed save adds the file name to errorLog. The count is appended afterwards, as
            // RunWorkerCompleted expects.
            if (!Common.SaveXLS(System.IO.Path.Combine(folderBrowse.Text, fileName), calc_UnitCode.SelectedValue.ToString(), toDocument))
            {
                failedSaves++;
                errorLog.Add(fileName);
                // The failure is also written to the program log, with the file name.
                Logger.WriteLine($"NominalDataCycler -> error saving file: {fileName}", true);
            }

            // On success errorLog gets nothing, so RunWorkerCompleted has no count to parse.
            if (failedSaves == 0)
                return true;

            // Callers depend on this order: the failed file names first, then the count as the
            // very last entry. RunWorkerCompleted parses that last entry with Convert.ToInt32, so
            // nothing may be appended after it.
            errorLog.Add(failedSaves.ToString());
            return false;
        }

        /// <summary>
        /// Disposes the designer container when present, then lets BackPanel release the rest.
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
        /// Designer layout. Controls docked to the top stack in reverse order of adding, so
        /// DescLabel comes first, then the folder row, the model row, the code row and the summary
        /// panel. The placeholder texts of DescLabel and config_reports are replaced in OnLoad and
        /// UpdateCode.
        /// </summary>
        private void InitializeComponent()
        {
            calc_UnitModel = new BasicComboRow();
            calc_UnitCode = new BasicComboRow();
            DescLabel = new Label();
            folderBrowse = new BasicFolderBrowseRow();
            set_cooling = new Panel();
            Config_Summary = new Label();
            config_reports = new Label();
            control_container.SuspendLayout();
            data_container.SuspendLayout();
            set_cooling.SuspendLayout();
            SuspendLayout();
            // 
            // panel_left
            // 
            panel_left.Size = new Size(333, 590);
            // 
            // control_container
            // 
            control_container.Controls.Add(set_cooling);
            control_container.Controls.Add(calc_UnitCode);
            control_container.Controls.Add(calc_UnitModel);
            control_container.Controls.Add(folderBrowse);
            control_container.Controls.Add(DescLabel);
            control_container.MaximumSize = new Size(512, 0);
            control_container.MinimumSize = new Size(512, 0);
            control_container.Size = new Size(512, 507);
            // 
            // data_container
            // 
            data_container.Size = new Size(528, 591);
            data_container.Controls.SetChildIndex(control_container, 0);
            // 
            // calc_UnitModel
            // 
            calc_UnitModel.BackColor = Color.White;
            calc_UnitModel.Caption = "caption";
            calc_UnitModel.Dock = DockStyle.Top;
            calc_UnitModel.Hidden = new bool[0];
            calc_UnitModel.Items = new string[0];
            calc_UnitModel.Location = new Point(0, 131);
            calc_UnitModel.Name = "calc_UnitModel";
            calc_UnitModel.Padding = new Padding(7, 16, 7, 7);
            calc_UnitModel.SelectedIndex = -1;
            calc_UnitModel.Size = new Size(512, 61);
            calc_UnitModel.TabIndex = 2;
            calc_UnitModel.TextNote = "";
            // 
            // calc_UnitCode
            // 
            calc_UnitCode.BackColor = Color.White;
            calc_UnitCode.Caption = "caption";
            calc_UnitCode.Dock = DockStyle.Top;
            calc_UnitCode.Hidden = new bool[0];
            calc_UnitCode.Items = new string[0];
            calc_UnitCode.Location = new Point(0, 192);
            calc_UnitCode.Name = "calc_UnitCode";
            calc_UnitCode.Padding = new Padding(7, 16, 7, 7);
            calc_UnitCode.SelectedIndex = -1;
            calc_UnitCode.Size = new Size(512, 61);
            calc_UnitCode.TabIndex = 3;
            calc_UnitCode.TextNote = "";
            // 
            // DescLabel
            // 
            DescLabel.Dock = DockStyle.Top;
            DescLabel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            DescLabel.Location = new Point(0, 25);
            DescLabel.Name = "DescLabel";
            DescLabel.Size = new Size(512, 45);
            DescLabel.TabIndex = 0;
            DescLabel.Text = "label1";
            // 
            // folderBrowse
            // 
            folderBrowse.BackColor = Color.White;
            folderBrowse.Caption = "Choose the folder where save documents";
            folderBrowse.Dock = DockStyle.Top;
            folderBrowse.Location = new Point(0, 70);
            folderBrowse.Name = "folderBrowse";
            folderBrowse.Padding = new Padding(7, 16, 7, 7);
            folderBrowse.ShowCaption = true;
            folderBrowse.Size = new Size(512, 61);
            folderBrowse.TabIndex = 1;
            // 
            // set_cooling
            // 
            set_cooling.Controls.Add(Config_Summary);
            set_cooling.Controls.Add(config_reports);
            set_cooling.Dock = DockStyle.Top;
            set_cooling.Location = new Point(0, 253);
            set_cooling.Name = "set_cooling";
            set_cooling.Size = new Size(512, 238);
            set_cooling.TabIndex = 8;
            // 
            // Config_Summary
            // 
            Config_Summary.AutoSize = true;
            Config_Summary.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Config_Summary.ForeColor = Color.SteelBlue;
            Config_Summary.Location = new Point(14, 13);
            Config_Summary.Name = "Config_Summary";
            Config_Summary.Size = new Size(225, 17);
            Config_Summary.TabIndex = 2;
            Config_Summary.Text = "Campi del configuratore per il ciclo";
            // 
            // config_reports
            // 
            config_reports.AutoSize = true;
            config_reports.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            config_reports.Location = new Point(32, 40);
            config_reports.Name = "config_reports";
            config_reports.Size = new Size(48, 75);
            config_reports.TabIndex = 1;
            config_reports.Text = "Field_1\r\nField_2\r\nField_3\r\nField_4\r\nField_5";
            // 
            // NominalDataCycler_AW
            // 
            AutoScaleMode = AutoScaleMode.None;
            Name = "NominalDataCycler_AW";
            Size = new Size(890, 590);
            control_container.ResumeLayout(false);
            data_container.ResumeLayout(false);
            data_container.PerformLayout();
            set_cooling.ResumeLayout(false);
            set_cooling.PerformLayout();
            ResumeLayout(false);
        }

    }
}
