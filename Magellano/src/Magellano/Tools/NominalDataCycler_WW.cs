/*
 * For a chosen water-to-water unit family and unit code, this panel tries every configurator
 * combination of the nominal-data keys, calculates each valid unit at fixed rating regimes, and
 * saves the results as a spreadsheet in a chosen folder. Picking a family fills the unit-code
 * list. Picking a code builds the ConfigBuilder, creates the matching calculator in uCalc and sets
 * the mode flags. Calculate starts a BackgroundWorker whose DoWork expands the combinations, fills
 * unitTable and LRcontmin_UnitList, and reports one progress step per unit while a modal progress
 * form waits. On completion saveToEXCEL builds both the headers and the row cells from the same
 * flags, so the two stay aligned. Any save or calculation problems then appear in one message box.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.SoundData;
using static Aldenex.ChillerSelector.Calculator.EnergyData;
using Selection;
using Selection.water_to_water;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Magellano.Tools
{
    public class NominalDataCycler_WW : BackPanel
    {
        /// <summary>
        /// Calculator for the selected unit, created by reflection from the Selection assembly.
        /// OnLoad seeds it with the _Empty type so it is not null before a unit code is chosen, and
        /// UpdateCode replaces it whenever the code changes. DoWork reads its nominal temperature
        /// and thermal-step constants and calls GetUnitData on it.
        /// </summary>
        private _Base uCalc;
        /// <summary>
        /// Configurator for the selected unit code, rebuilt by UpdateCode. It is null until a code
        /// is picked, and ExplodeCombinations, DoWork and saveToEXCEL all read it, so Calculate
        /// depends on UpdateCode having run. For polyvalent units, saveToEXCEL also moves it to
        /// each row's commercial code.
        /// </summary>
        private ConfigBuilder config;

        private System.ComponentModel.IContainer components;
        private BasicComboRow calc_UnitModel;
        private BasicComboRow calc_UnitCode;
        private System.Windows.Forms.Label DescLabel;
        private BasicFolderBrowseRow folderBrowse;
        private System.Windows.Forms.Panel set_cooling;
        /// <summary>
        /// Lists the field text of each nominal-data key, one per line. UpdateCode rewrites it,
        /// replacing the designer placeholder text.
        /// </summary>
        private System.Windows.Forms.Label config_reports;
        private System.Windows.Forms.Label Config_Summary;

        /// <summary>
        /// Runs the calculation off the UI thread. OnLoad enables progress reporting and
        /// cancellation and attaches the DoWork, ProgressChanged and RunWorkerCompleted handlers.
        /// BottomButtons_Click starts it only when it is not already busy.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bWorker = new System.ComponentModel.BackgroundWorker();

        /// <summary>
        /// Calculated rows: one for each calculated regime of each unit, plus an optional
        /// medium-heating row. Each entry is a deep copy because DoWork keeps changing the same row
        /// object between regimes. saveToEXCEL writes one spreadsheet row per entry, in insertion
        /// order.
        /// </summary>
        private List<sWWchiller> unitTable = new List<sWWchiller>();
        /// <summary>
        /// Commercial code of every accepted combination, built by ExplodeCombinations as the unit
        /// name followed by the concatenated option values. DoWork parses each code back into
        /// engine indexes.
        /// </summary>
        private List<string> foundUnits = new List<string>();
        /// <summary>
        /// Messages for the completion dialog, cleared at each Calculate. On failure, saveToEXCEL
        /// appends each file it could not save and then the failure count as the last entry.
        /// RunWorkerCompleted relies on that layout to separate save errors from everything else.
        /// </summary>
        private List<string> errorLog = new List<string>();

        /// <summary>
        /// Commercial code and error texts of each GetUnitData call that returned false in the
        /// regime loop. These are listed on the cover section of the spreadsheet.
        /// </summary>
        private List<Tuple<string, string[]>> calcErrors = new List<Tuple<string, string[]>>();
        /// <summary>
        /// Mode flags set by UpdateCode from the selected family. DoWork reads them to choose which
        /// results to calculate, and saveToEXCEL reads them to choose which column groups to emit.
        /// </summary>
        private bool hasCooling;
        private bool hasHeating;
        /// <summary>
        /// Recomputed for each unit after every calculated regime. The value left by the last
        /// calculated regime decides whether DoWork adds the extra 47/55 heating row for that unit.
        /// </summary>
        private bool hasMediumHeating;
        private bool hasRecovery;
        private bool isPolyvalent;
        /// <summary>
        /// True only when the catalog is European. It is combined with the EN14511 button state to
        /// choose the calculation rule of each row.
        /// </summary>
        private bool compliantWithEN14511;
        /// <summary>
        /// True only for the water_chiller family. In DoWork it swaps which exchanger receives the
        /// user-side and which the source-side heating temperatures. saveToEXCEL uses the same flag
        /// to choose which exchanger fills the source-water and the user-water columns.
        /// </summary>
        private bool isWaterReversible;

        /// <summary>
        /// Floor-regime cooling temperatures as {inlet, outlet}. DoWork gives the inner exchanger
        /// 23 in and 18 out, a thermal step of 23 - 18 = 5.
        /// </summary>
        double[] COOLING_FLOOR = { 23, 18 };
        /// <summary>
        /// Floor-regime heating temperatures as {inlet, outlet}: 30 in and 35 out, a thermal step
        /// of 35 - 30 = 5. They go on the exchanger chosen by isWaterReversible.
        /// </summary>
        double[] HEATING_FLOOR = { 30, 35 };

        /// <summary>
        /// Modal progress form, created anew for each run in BottomButtons_Click. DoWork sets its
        /// range through Invoke and each ProgressChanged advances it one step. Both the cancel
        /// handler and RunWorkerCompleted close it.
        /// </summary>
        private ProgressBarForm pBar;

        /// <summary>
        /// Shared converter and formatter. Each Convert call loads a value into the session's unit
        /// system, and Symbol or ToString then reads that last value. Because this state is shared,
        /// each conversion must be read before the next Convert call.
        /// </summary>
        FloatingDot fDot = new FloatingDot();
        /// <summary>
        /// Unit symbols for the column headers. The array is sized to the number of measureSymbols
        /// members and indexed by casting a member to int; loadSymbols fills it.
        /// </summary>
        string[] tableSymbols = new string[Enum.GetNames(typeof(measureSymbols)).Length];

        /// <summary>
        /// Part-load results keyed by commercial code. DoWork stores one entry for every unit it
        /// finishes, overwriting any earlier entry with the same code. saveToEXCEL looks up every
        /// unitTable row by its code, so each row needs an entry.
        /// </summary>
        private Dictionary<string, LRcontmin> LRcontmin_UnitList = new Dictionary<string, LRcontmin>();

        /// <summary>
        /// Indexes into tableSymbols. The member order only has to match the slots loadSymbols
        /// writes, since both sides use the int cast.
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
            waterFlow,
            waterTemperature,
            waterPressureDrops,
            waterEffectivePressure
        }

        /// <summary>
        /// Assembly holding the Selection.water_to_water calculator types. UpdateCode creates uCalc
        /// from it by type name.
        /// </summary>
        System.Reflection.Assembly assembly = typeof(zentaVio.Generic).Assembly;

        /// <summary>
        /// Shows the Calculate and EN14511 buttons and sends every bottom-button click to
        /// BottomButtons_Click. All setup that reads the session, resources or catalog happens in
        /// OnLoad.
        /// </summary>
        public NominalDataCycler_WW()
        {
            this.InitializeComponent();
            this.ShowButtons = BottomButtons.Calculate | BottomButtons.EN14511;
            this.ClickedButton += BottomButtons_Click;
        }
        /// <summary>
        /// Localizes the controls, seeds uCalc with the empty calculator, sets fDot up for the
        /// session, fills the family combo, sets the EN14511 state from the catalog region and
        /// wires the worker events. The combo handlers are attached before calc_UnitModel.Setup, so
        /// any ItemChanged raised while Setup selects index 0 reaches UpdateModel.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Applies localized resources to the whole control container before the individual
            // captions below are set.
            Common.ApplyResourceToControl(Generic.ResourceManagers.selection, control_container);

            folderBrowse.Caption = valnoLio.LocMain.folderSelect_Desc;
            DescLabel.Text = Common.ResX(Generic.ResourceManagers.keywords, "NoD_Desc", "it");
            calc_UnitCode.Text = valnoLio.LocMain.UnitCode;

            // This local refers to the same assembly as the field. It is used only to create the
            // _Empty instance that keeps uCalc usable before any unit code is selected.
            Assembly assembly = typeof(Generic).Assembly;
            uCalc = (_Base)assembly.CreateInstance("Selection.water_to_water._Empty");

            // fDot needs the session's unit system and language before loadSymbols reads symbols
            // and before saveToEXCEL formats any value.
            fDot.SetConversions(MySession.Current.AppSystem);
            fDot.SetLocalization(MySession.Current.oLang.Application);

            calc_UnitModel.ItemChanged += UpdateModel;
            calc_UnitCode.ItemChanged += UpdateCode;

            // Symbols are read only after SetConversions, because loadSymbols asks fDot for each
            // unit's symbol in the session's unit system.
            loadSymbols();

            // Display texts and values are paired by position. The values are the catalog family
            // keys that UpdateModel passes to GetCatalogData and that UpdateCode switches on.
            // Index 0 preselects the first pair, the water-reversible family.
            calc_UnitModel.Setup(new string[] { valnoLio.Selection.calc_UnitModel_WaterReversible,
                                                valnoLio.Selection.calc_UnitModel_cool,
                                                valnoLio.Selection.calc_UnitModel_GasReversible,
                                                valnoLio.Selection.calc_UnitModel_heat,
                                                valnoLio.Selection.calc_UnitModel_poly },
                                 new object[]  { "water_chiller",
                                                 "water_coolingonly",
                                                 "water_heatpump",
                                                 "water_heatingonly",
                                                 "water_multifunction" },
                                 0);

            // The EN14511 button is enabled only for a European catalog. DoWork also checks
            // compliantWithEN14511, so a non-European catalog always gets the UserDefined rule,
            // whatever the button state.
            if (Generic.CountryInfo.IsEuropeanCatalog(null))
            {
                compliantWithEN14511 = true;
                this.BottomButtonState(BottomButtons.EN14511, true);
            }
            else
            {
                compliantWithEN14511 = false;
                this.BottomButtonState(BottomButtons.EN14511, false);
            }

            // Cancellation support is required for cancelAsyncButton_Click to call CancelAsync,
            // and progress support for DoWork to call ReportProgress.
            bWorker.WorkerReportsProgress = true;
            bWorker.WorkerSupportsCancellation = true;
            bWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(bWorker_DoWork);
            bWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bWorker_ProgressChanged);
            bWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bWorker_RunWorkerCompleted);

            base.OnLoad(e);
        }
        /// <summary>
        /// Refills the unit-code combo from the catalog list of the selected family. If the catalog
        /// returns no table, the code list is left unchanged. If no rows match, the combo is set up
        /// with empty arrays.
        /// </summary>
        private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
        {
            string model = calc_UnitModel.SelectedValue.ToString();

            List<string> foundDescriptions = new List<string>();
            List<string> foundCodes = new List<string>();

            DataTable dataTable = Generic.GetCatalogData("UNITLIST_NO-OOP", model);
            // A missing catalog table keeps the previous family's codes in calc_UnitCode.
            if (dataTable == null) { return; }
            foreach (DataRow row in dataTable.Rows)
            {
                // A row is kept only if Generic.IsSelectable accepts its code and the code does
                // not contain _UP.
                if (Generic.IsSelectable(row["Code"].ToString()) && !row["Code"].ToString().Contains("_UP"))
                {
                    foundDescriptions.Add(row["FullName"].ToString());
                    foundCodes.Add(row["Code"].ToString());
                }
            }
            // Descriptions and codes are added together, so index i of both arrays refers to the
            // same catalog row. Index 0 preselects the first one.
            calc_UnitCode.Setup(foundDescriptions.ToArray(), foundCodes.ToArray(), 0);
        }
        /// <summary>
        /// Rebuilds all per-unit state for the selected code: a new ConfigBuilder, a new calculator
        /// set up for fixed-speed calculation, the mode flags from the selected family, and the
        /// list of nominal-data keys shown to the user. Calculate depends on everything set here.
        /// </summary>
        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            string model = calc_UnitCode.SelectedValue.ToString();
            this.Cursor = Cursors.WaitCursor;

            // The previous builder is disposed before it is replaced. The null-conditional covers
            // the first selection, when no builder exists yet.
            config?.Dispose();
            config = new ConfigBuilder(model);
            config.Dock = DockStyle.Top;

            // The calculator type is looked up by name: Selection.water_to_water. followed by the
            // code with any twin suffix removed, so twin codes use the calculator of their base
            // code. If no type matches, CreateInstance returns null and the Init call below
            // throws.
            uCalc = (_Base)assembly.CreateInstance("Selection.water_to_water." + ConfigHelpers.RemoveTwinSuffix(model));
            // Init receives the code, the Speed selection type and the builder's commercial code.
            // The mode is then fixed to FixedSpeed_LowTonnes for every unit this panel calculates.
            uCalc.Init(model, Generic.eSelectionType.Speed, config.CommercialCode);
            uCalc.CalculationMode = SelectionCalculationMode.FixedSpeed_LowTonnes;

            // isPolyvalent is reset here because only the multifunction case sets it; each case
            // sets the other three flags. A family value outside the five cases keeps the cooling,
            // heating and reversible flags from the previous selection.
            isPolyvalent = false;

            // Only water_chiller is water reversible. water_coolingonly has no heating,
            // water_heatingonly has no cooling, and only water_multifunction is polyvalent.
            switch (calc_UnitModel.SelectedValue.ToString())
            {
                case "water_chiller":
                    hasCooling = true;
                    hasHeating = true;
                    isWaterReversible = true;
                    break;
                case "water_heatpump":
                    hasCooling = true;
                    hasHeating = true;
                    isWaterReversible = false;
                    break;
                case "water_coolingonly":
                    hasCooling = true;
                    hasHeating = false;
                    isWaterReversible = false;
                    break;
                case "water_heatingonly":
                    hasCooling = false;
                    hasHeating = true;
                    isWaterReversible = false;
                    break;
                case "water_multifunction":
                    hasCooling = true;
                    hasHeating = true;
                    isPolyvalent = true;
                    isWaterReversible = false;
                    break;
            }
            // The recovery columns in the spreadsheet depend only on the heat_recovery key
            // existing, whatever its value. The per-unit recovery calculation in DoWork also
            // checks the value.
            hasRecovery = config.ExistKey("heat_recovery");

            config_reports.Text = string.Empty;
            // Each nominal-data key gets one line, so the panel shows which fields the cycle will
            // iterate over.
            foreach (var key in config.NominalDataKeys)
            {
                config_reports.Text += config.engine.GetFieldText(key) + Environment.NewLine;
            }

            this.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Marks every click as handled but acts only on Calculate. It clears errorLog and refuses
        /// to start when the output folder does not exist. Otherwise it raises SuperUser, opens the
        /// progress form and starts the worker. ShowDialog blocks until the cancel handler or
        /// RunWorkerCompleted closes the form, so the worker must be started before it.
        /// </summary>
        private void BottomButtons_Click(object sender, ButtonsArgs e)
        {
            e.handled = true;

            // Every other button, EN14511 included, stops here. The EN14511 on/off state is only
            // read later, by DoWork.
            if (e.FiredButton != BottomButtons.Calculate) { return; }

            errorLog.Clear();

            //Check selected directory
            if (!Directory.Exists(folderBrowse.Text))
            {
                MessageBox.Show(this, valnoLio.LocMain.folderSelect_Empty, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A second Calculate during a run does nothing, so two runs never fill the shared
            // lists at the same time.
            if (!bWorker.IsBusy)
            {
                // SuperUser stays raised for the whole run. It is lowered only in
                // RunWorkerCompleted, which runs on every outcome, including cancel and error.
                MySession.Current.SuperUser = true;
                // A new form is created for each run, and its Canceled event goes to the cancel
                // handler.
                pBar = new ProgressBarForm();
                pBar.Canceled += cancelAsyncButton_Click;
                pBar.ShowIndexes = false;
                pBar.Message = valnoLio.LocMain.JS_PleaseWait;
                bWorker.RunWorkerAsync();
                pBar.ShowDialog(this);
            }
        }

        /// <summary>
        /// Builds foundUnits from every combination of the nominal-data keys' option lists. Each
        /// combination starts from the builder's chosen options, substitutes one value per key, and
        /// is kept only if CheckConfiguration accepts it. For example, two keys with options {a,b}
        /// and {x,y} give four combinations, and up to four codes are added.
        /// </summary>
        private void ExplodeCombinations()
        {
            // DoWork calls this at the start of each run. Clearing unitTable and calcErrors here
            // means nothing from an earlier run is saved or listed again.
            unitTable.Clear();
            foundUnits.Clear();
            calcErrors.Clear();

            // With no nominal-data keys, nothing is checked and foundUnits stays empty. No rows
            // are calculated, so RunWorkerCompleted shows the no-selection warning.
            if (config.NominalDataKeys.Length == 0) { return; }

            // Jagged array with one option list per key, in NominalDataKeys order. Column col of
            // each combination therefore belongs to NominalDataKeys[col].
            string[][] chosenOptions = new string[config.NominalDataKeys.Length][];

            for (int i = 0; i < config.NominalDataKeys.Length; i++)
            {
                chosenOptions[i] = config.GetKeyOptionList(config.NominalDataKeys[i]);
            }

            foreach (IEnumerable<string> row in chosenOptions.CartesianProduct())
            {
                // Each combination is read by column index, and column col is taken as the option
                // for NominalDataKeys[col].
                string[] selectedOptions = row.ToArray();

                // The chosen options are read again for every combination and serve as the
                // starting list that the columns below patch.
                List<string> sel_options = config.GetChosenOptions();
                for (int col = 0; col < selectedOptions.Length; col++)
                {
                    // Size is forced through the engine rather than patched, and the whole list is
                    // then re-read, replacing sel_options. Substitutions made for keys that come
                    // before size in NominalDataKeys are replaced as well, so key order matters
                    // here.
                    if (config.NominalDataKeys[col] == "size")
                    {
                        config.engine.ForceKey("size", selectedOptions[col]);
                        sel_options = config.engine.GetChosenOptions();
                    }
                    else
                    {
                        // Any other key is written into the slot that GetKeyIndex reports for it.
                        sel_options[config.GetKeyIndex(config.NominalDataKeys[col])] = selectedOptions[col];
                    }
                }
                // Only accepted combinations produce a code: the unit name followed by every
                // option value, joined with no separator. DoWork later splits it again with
                // ParseCommercialCode.
                if (config.CheckConfiguration(sel_options))
                {
                    foundUnits.Add(config.UnitName + string.Join("", sel_options.ToArray()));
                }
            }
        }

        /// <summary>
        /// Requests cancellation and closes the progress form immediately. DoWork only sees the
        /// request at its CancellationPending check before each regime calculation, so the
        /// calculation in progress finishes first. If DoWork reaches that check, RunWorkerCompleted
        /// sees Cancelled and skips saving.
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
        /// Runs on the worker thread. For each code in foundUnits it restores the engine to that
        /// configuration and prepares a sWWchiller row. It calculates the row at the nominal regime
        /// and, where the country frequency is not 60, at the floor regime, adding a medium-heating
        /// row when the energy data calls for one. It then computes part-load values and stores
        /// them by commercial code. One row object is reused across regimes, so fields set in
        /// regime 0 and not reassigned in regime 1 carry over.
        /// </summary>
        private void bWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // This local hides the config field behind its engine. this.config is used below
            // wherever the builder itself is needed.
            ConfigEngine config = this.config.engine;

            //Build all possible units
            ExplodeCombinations();

            //Initialize Progress Bar
            this.Invoke((MethodInvoker)delegate
            {
                // The maximum equals the number of units, and DoWork reports exactly one step per
                // unit.
                pBar.Value = 0;
                pBar.Maximum = foundUnits.Count();
                pBar.Message = valnoLio.LocMain.JS_PleaseWait;
            });

            //For each possible unit code
            for (int i = 0; i < foundUnits.Count; i++)
            {
                // The code is split back into option names, and each name's position in its key's
                // option list becomes the engine index; a name missing from the list gives -1. The
                // engine reads below (UnitCode, size, CommercialCode) then reflect this unit.
                List<string> names = config.ConfigData.ParseCommercialCode(foundUnits[i], true);
                for (int j = 0; j < names.Count; j++) { config.Indexes[j] = Array.IndexOf(config.Options[j], names[j]); }

                // A new row for each unit; its identity fields come from the engine state just
                // restored.
                sWWchiller row = new sWWchiller();
                row.UnitCode = config.UnitCode;
                row.UnitSize = config.GetKey("size");
                row.CommercialCode = config.CommercialCode;
                // The session's EN14511 rule applies only when the catalog is European and the
                // EN14511 button is on. Otherwise the rule is UserDefined.
                row.CalculationRule = (compliantWithEN14511 && BottomButtonState(BottomButtons.EN14511)) ? MySession.Current.whichEN14511 : CalculationRules.UserDefined;

                // Fouling starts at zero on all four exchangers, and each matching certification
                // sets all four. The 551 check runs after the 550 check, so a unit holding both
                // certifications ends with the 551 value.
                string[] certifs = Generic.GetUnitCertifications(row.UnitCode);
                row.Results.Cooling.OuterExchanger.Fouling = 0;
                row.Results.Cooling.InnerExchanger.Fouling = 0;
                row.Results.Heating.OuterExchanger.Fouling = 0;
                row.Results.Heating.InnerExchanger.Fouling = 0;
                if (Generic.CheckCertification(certifs, "AHRI-air-550"))
                {
                    row.Results.Cooling.OuterExchanger.Fouling = 17.6110194e-6;
                    row.Results.Cooling.InnerExchanger.Fouling = 17.6110194e-6;
                    row.Results.Heating.OuterExchanger.Fouling = 17.6110194e-6;
                    row.Results.Heating.InnerExchanger.Fouling = 17.6110194e-6;
                }
                if (Generic.CheckCertification(certifs, "AHRI-air-551"))
                {
                    row.Results.Cooling.OuterExchanger.Fouling = 18.0e-6;
                    row.Results.Cooling.InnerExchanger.Fouling = 18.0e-6;
                    row.Results.Heating.OuterExchanger.Fouling = 18.0e-6;
                    row.Results.Heating.InnerExchanger.Fouling = 18.0e-6;
                }

                // Regime 0 uses the calculator's nominal constants and always calculates. Regime 1
                // uses the floor temperatures and calculates only when the country frequency is
                // not 60. Each calculated regime adds its own row to unitTable.
                for (int regime = 0; regime < 2; regime++)
                {
                    // In 60 Hz countries calculate stays false for regime 1, so that regime does
                    // no calculation and adds no row.
                    bool calculate = false;

                    //If regime is Eurovent
                    if (regime == 0)
                    {
                        row.Results.Cooling.ToDo = hasCooling;

                        // Cooling source side: the outlet is the nominal value and the inlet is
                        // the outlet minus the step. For example, outlet 35 with step 5 gives
                        // inlet 30.
                        row.Results.Cooling.OuterExchanger.ThermalStep = uCalc.COOLING_GEO_WATER_DT;
                        row.Results.Cooling.OuterExchanger.OutletTemperature = uCalc.COOLING_GEO_WATER_OUT;
                        row.Results.Cooling.OuterExchanger.InletTemperature = uCalc.COOLING_GEO_WATER_OUT - uCalc.COOLING_GEO_WATER_DT;
                        // The cooling user side runs the other way: the inlet is the outlet plus
                        // the step. For example, outlet 7 with step 5 gives inlet 12.
                        row.Results.Cooling.InnerExchanger.ThermalStep = uCalc.COOLING_USR_WATER_DT;
                        row.Results.Cooling.InnerExchanger.OutletTemperature = uCalc.COOLING_USR_WATER_OUT;
                        row.Results.Cooling.InnerExchanger.InletTemperature = uCalc.COOLING_USR_WATER_OUT + uCalc.COOLING_USR_WATER_DT;

                        // For multifunction units, JollyData is calculated only when the builder's
                        // plant_type is 2, using the heating nominal values. Regime 1 never
                        // touches JollyData, so this setting carries into that regime too.
                        if (isPolyvalent)
                        {
                            if (this.config.IsValue("plant_type", "2"))
                            {
                                row.Results.JollyData.ToDo = true;

                                row.Results.JollyData.OuterExchanger.ThermalStep = uCalc.HEATING_GEO_WATER_DT;
                                row.Results.JollyData.OuterExchanger.OutletTemperature = uCalc.HEATING_GEO_WATER_OUT;
                                row.Results.JollyData.OuterExchanger.InletTemperature = uCalc.HEATING_GEO_WATER_OUT + uCalc.HEATING_GEO_WATER_DT;
                                row.Results.JollyData.InnerExchanger.ThermalStep = uCalc.HEATING_USR_WATER_DT;
                                row.Results.JollyData.InnerExchanger.OutletTemperature = uCalc.HEATING_USR_WATER_OUT;
                                row.Results.JollyData.InnerExchanger.InletTemperature = uCalc.HEATING_USR_WATER_OUT - uCalc.HEATING_USR_WATER_DT;
                            }
                            else
                            {
                                row.Results.JollyData.ToDo = false;
                            }
                        }

                        row.Results.Heating.ToDo = hasHeating;
                        // Water-reversible units swap the heating exchangers: the outer one gets
                        // the HEATING_USR values and the inner one the HEATING_GEO values. The
                        // else branch assigns them the other way round.
                        if (isWaterReversible)
                        {
                            // On the user side the inlet is the outlet minus the step. For
                            // example, outlet 45 with step 5 gives inlet 40.
                            row.Results.Heating.OuterExchanger.ThermalStep = uCalc.HEATING_USR_WATER_DT;
                            row.Results.Heating.OuterExchanger.OutletTemperature = uCalc.HEATING_USR_WATER_OUT;
                            row.Results.Heating.OuterExchanger.InletTemperature = uCalc.HEATING_USR_WATER_OUT - uCalc.HEATING_USR_WATER_DT;
                            row.Results.Heating.InnerExchanger.ThermalStep = uCalc.HEATING_GEO_WATER_DT;
                            row.Results.Heating.InnerExchanger.OutletTemperature = uCalc.HEATING_GEO_WATER_OUT;
                            row.Results.Heating.InnerExchanger.InletTemperature = uCalc.HEATING_GEO_WATER_OUT + uCalc.HEATING_GEO_WATER_DT;
                        }
                        else
                        {
                            row.Results.Heating.OuterExchanger.ThermalStep = uCalc.HEATING_GEO_WATER_DT;
                            row.Results.Heating.OuterExchanger.OutletTemperature = uCalc.HEATING_GEO_WATER_OUT;
                            row.Results.Heating.OuterExchanger.InletTemperature = uCalc.HEATING_GEO_WATER_OUT + uCalc.HEATING_GEO_WATER_DT;
                            row.Results.Heating.InnerExchanger.ThermalStep = uCalc.HEATING_USR_WATER_DT;
                            row.Results.Heating.InnerExchanger.OutletTemperature = uCalc.HEATING_USR_WATER_OUT;
                            row.Results.Heating.InnerExchanger.InletTemperature = uCalc.HEATING_USR_WATER_OUT - uCalc.HEATING_USR_WATER_DT;
                        }

                        // Multifunction units always calculate recovery, with HEATING_GEO values
                        // on the outer exchanger and RECOVERY values on the inner one.
                        if (isPolyvalent)
                        {
                            row.Results.Recovery.ToDo = true;

                            row.Results.Recovery.OuterExchanger.ThermalStep = uCalc.HEATING_GEO_WATER_DT;
                            row.Results.Recovery.OuterExchanger.OutletTemperature = uCalc.HEATING_GEO_WATER_OUT;
                            row.Results.Recovery.OuterExchanger.InletTemperature = uCalc.HEATING_GEO_WATER_OUT + uCalc.HEATING_GEO_WATER_DT;
                            row.Results.Recovery.InnerExchanger.ThermalStep = uCalc.RECOVERY_WATER_DT;
                            row.Results.Recovery.InnerExchanger.OutletTemperature = uCalc.RECOVERY_WATER_OUT;
                            row.Results.Recovery.InnerExchanger.InletTemperature = uCalc.RECOVERY_WATER_OUT - uCalc.RECOVERY_WATER_DT;
                        }
                        else
                        {
                            // Other units calculate recovery only when a heat_recovery key exists
                            // and its value is not °. Only the inner exchanger is set; the outer
                            // one keeps whatever the row already holds.
                            row.Results.Recovery.ToDo = config.ExistKey("heat_recovery") && !config.IsValue("heat_recovery", "°");

                            row.Results.Recovery.InnerExchanger.ThermalStep = uCalc.RECOVERY_WATER_DT;
                            row.Results.Recovery.InnerExchanger.OutletTemperature = uCalc.RECOVERY_WATER_OUT;
                            row.Results.Recovery.InnerExchanger.InletTemperature = uCalc.RECOVERY_WATER_OUT - uCalc.RECOVERY_WATER_DT;
                        }

                        calculate = true;
                    }

                    //If regime is floor
                    if (regime == 1 && Generic.CountryInfo.Frequency != 60)
                    {
                        row.Results.Cooling.ToDo = hasCooling;
                        // Inlet 23 and outlet 18 give a step of 23 - 18 = 5.
                        row.Results.Cooling.InnerExchanger.ThermalStep = COOLING_FLOOR[0] - COOLING_FLOOR[1];
                        row.Results.Cooling.InnerExchanger.OutletTemperature = COOLING_FLOOR[1];
                        row.Results.Cooling.InnerExchanger.InletTemperature = COOLING_FLOOR[0];
                        row.Results.Heating.ToDo = hasHeating;
                        if (isWaterReversible)
                        {
                            // Inlet 30 and outlet 35 give a step of 35 - 30 = 5. The values go on
                            // the outer exchanger because water-reversible units heat on the
                            // swapped side.
                            row.Results.Heating.OuterExchanger.ThermalStep = HEATING_FLOOR[1] - HEATING_FLOOR[0];
                            row.Results.Heating.OuterExchanger.OutletTemperature = HEATING_FLOOR[1];
                            row.Results.Heating.OuterExchanger.InletTemperature = HEATING_FLOOR[0];
                        }
                        else
                        {
                            row.Results.Heating.InnerExchanger.ThermalStep = HEATING_FLOOR[1] - HEATING_FLOOR[0];
                            row.Results.Heating.InnerExchanger.OutletTemperature = HEATING_FLOOR[1];
                            row.Results.Heating.InnerExchanger.InletTemperature = HEATING_FLOOR[0];
                        }
                        // Recovery is off in this regime for non-polyvalent units. For
                        // multifunction units it becomes a deep copy of the heating setup just
                        // written, so recovery uses the floor temperatures too.
                        row.Results.Recovery.ToDo = false;
                        if (isPolyvalent) { row.Results.Recovery = row.Results.Heating.DeepCopy(); }

                        calculate = true;
                    }
                    // Cancellation is checked once per regime, before the calculation. Returning
                    // with Cancel set makes RunWorkerCompleted see Cancelled and skip saving.
                    if (bWorker.CancellationPending) { e.Cancel = true; return; }

                    if (calculate)
                    {
                        // A failed calculation is recorded with its error texts for the it
                        // language. The row is still classified and added to unitTable, so it also
                        // appears in the spreadsheet.
                        if (!uCalc.GetUnitData(ref row, true))
                        {
                            calcErrors.Add(new Tuple<string, string[]>(row.CommercialCode, Common.GetErrorText(row.Messages, "it", false).ToArray()));
                        }

                        //Find out if unit has medium heating
                        if (hasHeating)
                        {
                            if (row.EnergyData.MODENE == "H")
                            {
                                hasMediumHeating = (row.EnergyData.LABEL == "M" ||
                                                    row.EnergyData.BASTEM != 1);
                            }
                            else
                            {
                                hasMediumHeating = row.EnergyData.NSMA != 0;
                            }
                        }
                        else { hasMediumHeating = false; }

                        // A deep copy is stored because the next regime and the medium-heating
                        // block keep changing row.
                        unitTable.Add(row.DeepCopy());
                    }
                }

                //If medium heating is present add a row
                if (hasMediumHeating)
                {
                    // Exchanger settings not reassigned here keep the values left by the last
                    // regime on the reused row.
                    row.Results.Cooling.ToDo = false;
                    row.Results.JollyData.ToDo = false;
                    row.Results.Recovery.ToDo = false;
                    row.Results.Heating.ToDo = true;

                    // As in the regimes, water-reversible units take the 47/55 pair on the outer
                    // exchanger and the others on the inner one.
                    if (isWaterReversible)
                    {
                        row.Results.Heating.OuterExchanger.ThermalStep = 55 - 47;
                        row.Results.Heating.OuterExchanger.OutletTemperature = 55;
                        row.Results.Heating.OuterExchanger.InletTemperature = 47;
                        row.Results.Heating.InnerExchanger.ThermalStep = uCalc.HEATING_GEO_WATER_DT;
                        row.Results.Heating.InnerExchanger.OutletTemperature = uCalc.HEATING_GEO_WATER_OUT;
                        row.Results.Heating.InnerExchanger.InletTemperature = uCalc.HEATING_GEO_WATER_OUT + uCalc.HEATING_GEO_WATER_DT;
                    }
                    else
                    {
                        row.Results.Heating.OuterExchanger.ThermalStep = uCalc.HEATING_GEO_WATER_DT;
                        row.Results.Heating.OuterExchanger.OutletTemperature = uCalc.HEATING_GEO_WATER_OUT;
                        row.Results.Heating.OuterExchanger.InletTemperature = uCalc.HEATING_GEO_WATER_OUT + uCalc.HEATING_GEO_WATER_DT;
                        row.Results.Heating.InnerExchanger.ThermalStep = 55 - 47;
                        row.Results.Heating.InnerExchanger.OutletTemperature = 55;
                        row.Results.Heating.InnerExchanger.InletTemperature = 47;
                    }

                    if (uCalc.GetUnitData(ref row, true)) { unitTable.Add(row.DeepCopy()); }
                }

                //Find LRcontmin
                LRcontmin newLRcontmin = new LRcontmin();
                // Cooling part load uses row.GeneralData as left by the last GetUnitData call for
                // this unit. The final argument is true for units that are not gas reversible.
                if (hasCooling && uCalc.CanPartload())
                {
                    // PolynomialSearchKeys returns the two lookup keys for the mode and the
                    // engine's commercial code; they are passed as Item1, then Item2.
                    Tuple<string, string> keys = uCalc.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, config.CommercialCode);
                    Tuple<double, double, double> partLoadResults = partLoad.LRcontmin(config.UnitCode, config.GetKey("size"),
                                                                                                        config.CommercialCode,
                                                                                                        keys.Item1,
                                                                                                        keys.Item2,
                                                                                                        row.GeneralData.Cooling.Capacity,
                                                                                                        row.GeneralData.Cooling.Power,
                                                                                                        row.GeneralData.CoolingCircuit.ThermalDispersion,
                                                                                                        OperatingMode.Cooling,
                                                                                                        !uCalc.UnitInfo.IsGasReversible);
                    // Item1, Item2 and Item3 map to LRcontmin, CCPcontmin and PSB.
                    newLRcontmin.cool_LRcontmin = partLoadResults.Item1;
                    newLRcontmin.cool_CCPcontmin = partLoadResults.Item2;
                    newLRcontmin.PSB = partLoadResults.Item3;
                }

                // For gas-reversible units, heating part load uses the heating capacity and power
                // with false as the final argument. Other units pass the cooling capacity and
                // power with true. PSB is shared, so when both sections run the heating value
                // replaces the cooling one.
                if (hasHeating && uCalc.CanPartload())
                {
                    Tuple<string, string> keys = uCalc.PolynomialSearchKeys(partLoad.OperatingMode.Heating, config.CommercialCode);
                    Tuple<double, double, double> partLoadResults;
                    if (uCalc.UnitInfo.IsGasReversible)
                    {
                        partLoadResults = partLoad.LRcontmin(config.UnitCode, config.GetKey("size"),
                                                             config.CommercialCode,
                                                             keys.Item1,
                                                             keys.Item2,
                                                             row.GeneralData.Heating.Capacity,
                                                             row.GeneralData.Heating.Power,
                                                             row.GeneralData.CoolingCircuit.ThermalDispersion,
                                                             OperatingMode.Heating,
                                                             false);
                    }
                    else
                    {
                        partLoadResults = partLoad.LRcontmin(config.UnitCode, config.GetKey("size"),
                                                             config.CommercialCode,
                                                             keys.Item1,
                                                             keys.Item2,
                                                             row.GeneralData.Cooling.Capacity,
                                                             row.GeneralData.Cooling.Power,
                                                             row.GeneralData.CoolingCircuit.ThermalDispersion,
                                                             OperatingMode.Heating,
                                                             true);
                    }
                    newLRcontmin.heat_LRcontmin = partLoadResults.Item1;
                    newLRcontmin.heat_CCPcontmin = partLoadResults.Item2;
                    newLRcontmin.PSB = partLoadResults.Item3;
                }
                // The key is the engine's commercial code, which equals row.CommercialCode for
                // every row added for this unit, so saveToEXCEL can find the record.
                LRcontmin_UnitList[config.CommercialCode] = newLRcontmin;

                // One step per unit, matching the progress maximum of foundUnits.Count.
                // ProgressChanged ignores the value 1 itself.
                bWorker.ReportProgress(1);
            }
        }
        /// <summary>
        /// Runs on the UI thread and advances the progress form by one step for each finished unit.
        /// </summary>
        private void bWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            pBar.PerformStep();
        }
        /// <summary>
        /// Closes the progress form and lowers SuperUser. It then stops on cancel, on a worker
        /// error, or when no rows were calculated. Otherwise it saves the spreadsheet and builds
        /// one message from the save failures and any other errorLog entries. If there are no
        /// messages, it reports success.
        /// </summary>
        private void bWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // This close covers the normal end; after a cancel, the cancel handler has already
            // closed the form.
            pBar.Close();

            MySession.Current.SuperUser = false;

            if (e.Cancelled) { return; }

            if (e.Error != null)
            {
                MessageBox.Show(this, e.Error.Message, Common.ResX(Generic.ResourceManagers.keywords, "NoD_Title", "it"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // With no calculated rows, no file is written and only a warning is shown.
            if (unitTable.Count == 0)
            {
                MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Save failures and any remaining errorLog entries go into one list, so a single
            // dialog reports both.
            int saveErrors = 0;
            List<string> messages = new List<string>();
            if (!saveToEXCEL())
            {
                messages.Add(valnoLio.LocMain.CapacityCycler_SaveError);
                // saveToEXCEL appended the failure count last, so it is parsed and removed, and
                // the entries just before it are the failed file names. Example: errorLog [a.xlsx,
                // 1] gives saveErrors 1, a.xlsx goes to messages, and RemoveRange(0, 1) leaves
                // errorLog empty.
                saveErrors = int.Parse(errorLog.Last());
                errorLog.RemoveAt(errorLog.Count - 1);  //Remove errors count
                for (int i = errorLog.Count - saveErrors; i < errorLog.Count; i++)
                {
                    messages.Add(errorLog[i]);
                }
                errorLog.RemoveRange(errorLog.Count - saveErrors, saveErrors);  //Remove from errorLog saveErrors
            }

            // Whatever remains in errorLog after the save entries are removed is listed under the
            // configuration-error heading. Two blank lines separate it from any save messages.
            if (errorLog.Count > 0)
            {
                if (messages.Count > 0)
                {
                    messages.Add("");
                    messages.Add("");
                }
                messages.Add(valnoLio.LocMain.CapacityCycler_ConfigError);
                messages.AddRange(errorLog);
            }

            // Any message turns the outcome into a warning and replaces the success dialog.
            if (messages.Count > 0)
            {
                MessageBox.Show(this, string.Join("\n", messages.ToArray()), Common.ResX(Generic.ResourceManagers.keywords, "NoD_Title", "it"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            MessageBox.Show(this, valnoLio.LocMain.CapacityCycler_SaveCompleted, Common.ResX(Generic.ResourceManagers.keywords, "NoD_Title", "it"), MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// Part-load results for one unit. PSB holds a single value for both modes: DoWork writes
        /// the heating value over the cooling one when both are computed, and saveToEXCEL prints
        /// the same value in both sections.
        /// </summary>
        private struct LRcontmin
        {
            public double cool_LRcontmin;
            public double cool_CCPcontmin;
            public double heat_LRcontmin;
            public double heat_CCPcontmin;
            public double PSB;
        }

        /// <summary>
        /// Converts the value 1 into each unit only to read back fDot's symbol in the session's
        /// unit system. The pressure-drop slot takes the Temperature_DT symbol, the same unit
        /// saveToEXCEL uses to convert pressure drops, so each header matches its values.
        /// </summary>
        private void loadSymbols()
        {
            fDot.Convert(1, FloatingDot.Units.Capacity);
            tableSymbols[(int)measureSymbols.coolCapacity] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.CoolingPower_chiller);
            tableSymbols[(int)measureSymbols.coolPower] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.COP);
            tableSymbols[(int)measureSymbols.coolEfficiency] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.HeatingCapacity);
            tableSymbols[(int)measureSymbols.heatCapacity] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.HeatingPower);
            tableSymbols[(int)measureSymbols.heatPower] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.HeatingCOP);
            tableSymbols[(int)measureSymbols.heatEfficiency] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.Current);
            tableSymbols[(int)measureSymbols.current] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.WaterFlow);
            tableSymbols[(int)measureSymbols.waterFlow] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.Temperature);
            tableSymbols[(int)measureSymbols.waterTemperature] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.Temperature_DT);
            tableSymbols[(int)measureSymbols.waterPressureDrops] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.Pressure);
            tableSymbols[(int)measureSymbols.waterEffectivePressure] = fDot.Symbol;
        }
        /// <summary>
        /// Builds a two-section document and saves it as an xlsx file in the chosen folder. The
        /// cover holds product, time, calculation modes and calculation errors; the data section
        /// holds the table. Headers and row cells are emitted in the same group order (cooling,
        /// polyvalent, heating, recovery), each guarded by the same flag, so the running colId puts
        /// each cell under its header. On failure it returns false after appending the file name
        /// and the failure count to errorLog.
        /// </summary>
        private bool saveToEXCEL()
        {
            string filename;
            int saveErrors = 0;

            // Header colours mark the column groups: grey for identification, blue for cooling,
            // salmon for heating, orange for recovery and yellow-green for polyvalent.
            Color INFO_HEADER_COLOR = Color.LightGray;
            Color COOL_HEADER_COLOR = Color.LightSkyBlue;
            Color HEAT_HEADER_COLOR = Color.Salmon;
            Color REC_HEADER_COLOR = Color.Orange;
            Color POL_HEADER_COLOR = Color.YellowGreen;

            PageDocument.Document pdxDoc = new PageDocument.Document();

            PageDocument.Document.Paragraph coverParagraph;
            PageDocument.Document.Table table;
            // sizes must hold at least one entry, since its first and last sizes frame the file
            // name. Slashes and backslashes become dashes so the name cannot form a path. Example:
            // unit code A/B with sizes 10 to 90 gives NoD_A-B_[10-90].xlsx.
            string[] sizes = config.ReadSizeList();
            filename = string.Format("NoD_{0}_[{1}-{2}].xlsx", config.UnitCode, sizes[0], sizes[sizes.Length - 1]).Replace('\\', '-').Replace('/', '-');

            #region Generate Cover
            pdxDoc.Add(new PageDocument.Document.Section("Riepilogo"));

            coverParagraph = new PageDocument.Document.Paragraph();
            coverParagraph.Value.Add(Common.ApplicationInfo.CompanyName);
            coverParagraph.Value.Add(Common.ApplicationInfo.ProductName);
            coverParagraph.Value.Add("v" + Common.ApplicationInfo.ProductVersion);
            // The cover lists company, product, version and the generation time in the current
            // culture's general date-time format.
            coverParagraph.Value.Add(DateTime.Now.ToString("G"));
            pdxDoc.Add(coverParagraph);

            //Descrizione selezione
            pdxDoc.Add(new PageDocument.Document.NewLine());
            List<string> calcModes = new List<string>();
            if (hasCooling) { calcModes.Add("cooling"); }
            if (hasHeating) { calcModes.Add("heating"); }
            if (hasRecovery) { calcModes.Add("recovery"); }
            // Multifunction units add two modes to the cover list; the order here only affects the
            // cover text.
            if (isPolyvalent) { calcModes.Add("heating with cooling exchanger"); calcModes.Add("mixed mode"); }

            coverParagraph = new PageDocument.Document.Paragraph("Modalità di calcolo:");
            for (int i = 0; i < calcModes.Count; i++)
            {
                coverParagraph.Value.Add(calcModes[i]);
            }
            pdxDoc.Add(coverParagraph);

            //Descrizione errori se presenti
            if (calcErrors.Count > 0)
            {
                coverParagraph = new PageDocument.Document.Paragraph("Lista delle unità che sono andate in errore durante il calcolo:");
                for (int i = 0; i < calcErrors.Count; i++)
                {
                    coverParagraph.Value.Add(calcErrors[i].Item1 + " - " + string.Join(", ", calcErrors[i].Item2));
                }
                pdxDoc.Add(coverParagraph);
            }
            #endregion

            // The second section holds the data table. Each column gets a width, alignment, header
            // colour and, for measured values, a unit symbol.
            pdxDoc.Add(new PageDocument.Document.Section("Dati"));
            table = new PageDocument.Document.Table();
            // Header text is shown. The two code columns always come first, so every row must
            // start with the unit code and the commercial code.
            table.ShowHeaderText = true;
            table.RawTable = true;
            table.Columns.Add(new PageDocument.Document.TableTextColumn("code", 14, StringAlignment.Near) { HeaderBackgroundColor = INFO_HEADER_COLOR, HeaderText = "code" });
            table.Columns.Add(new PageDocument.Document.TableTextColumn("comCode", 14, StringAlignment.Near) { HeaderBackgroundColor = INFO_HEADER_COLOR, HeaderText = "comCode" });


            // PERFORMANCE HEADER with FIXED COLUMNS ORDER

            // HEADER PERFORMANCE COOLING
            if (hasCooling)
            {
                // Cooling Capacity
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolCapacity", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "capacity", HeaderUnit = tableSymbols[(int)measureSymbols.coolCapacity] });
                // Cooling Power
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolPower", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "power", HeaderUnit = tableSymbols[(int)measureSymbols.coolPower] });
                // Cooling Efficiency
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolEfficiency", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "efficiency", HeaderUnit = tableSymbols[(int)measureSymbols.coolEfficiency] });
                // Cooling Current
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolCurrent", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "current", HeaderUnit = tableSymbols[(int)measureSymbols.current] });
                // Cooling Source Water Flow
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSourceWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "sourceWaterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                // Cooling Source Water In
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSourceWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "sourceWaterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Cooling Source Water Out
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSourceWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "sourceWaterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Cooling Source Water Pressure Drops
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSourceWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "sourceWaterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                // Cooling Source Water Effective Pressure
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSourceWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "sourceWaterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });
                // Cooling User Water Flow
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolUserWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "userWaterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                // Cooling User Water In
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolUserWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "userWaterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Cooling User Water Out
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolUserWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "userWaterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Cooling User Water Pressure Drops
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolUserWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "userWaterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                // Cooling User Water Effective Pressure
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolUserWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "userWaterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });

                // Low Temp
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolEtasLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "etasc Low", HeaderUnit = "12 / 7 °C" });
                // The cooling group has 27 columns: 14 performance columns, three each for the low
                // and high temperature points, two SEPR, two sound and three part-load columns.
                // The cooling section of each row writes exactly 27 cells in this order.
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSeerLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "SEER low", HeaderUnit = "12 / 7 °C" });
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSeerLowTempFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "SEER low flow (source/plant)", HeaderUnit = "12 / 7 °C" });

                // High Temp
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolEtasHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "etasc high", HeaderUnit = "23 / 18 °C" });
                // When rows are filled, the high-temperature columns take ETAS from energy mode I,
                // the low-temperature ones from mode F, and the SEPR columns from mode G.
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSeerHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "SEER high", HeaderUnit = "23 / 18 °C" });
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSeerHighTempFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "SEER high flow (source/plant)", HeaderUnit = "23 / 18 °C" });

                // SEPR Temp
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSeprHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "SEPR high", HeaderUnit = "12 / 7 °C" });
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSeprHighTempFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "SEPR high flow (source/plant)", HeaderUnit = "12 / 7 °C" });

                // Sound
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSoundPower", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "soundPower", HeaderUnit = Common.Usymb[(int)Common.eUsymb.dB] });
                // Sound
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolSoundPressure_10m", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "soundPressure 10m", HeaderUnit = Common.Usymb[(int)Common.eUsymb.dB] });

                // LRcontmin
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolLRcontmin", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "LRcontmin", HeaderUnit = Common.Usymb[(int)Common.eUsymb.temperature_DT] });
                // CCPcontmin
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolCCPcontmin", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "CCPcontmin", HeaderUnit = Common.Usymb[(int)Common.eUsymb.kw] });
                // PSB
                table.Columns.Add(new PageDocument.Document.TableTextColumn("coolPSB", 7, StringAlignment.Center) { HeaderBackgroundColor = COOL_HEADER_COLOR,
                    HeaderText = "PSBc", HeaderUnit = Common.Usymb[(int)Common.eUsymb.watts] });
            }

            //HEADER PERFORMANCE POLYVALENT
            if (isPolyvalent)
            {
                // Heat Capacity
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatCapacity", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "capacity", HeaderUnit = tableSymbols[(int)measureSymbols.heatCapacity] });
                // Heat Power
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatPower", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "power", HeaderUnit = tableSymbols[(int)measureSymbols.heatPower] });
                // Heat Efficiency
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatEfficiency", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "efficiency", HeaderUnit = tableSymbols[(int)measureSymbols.heatEfficiency] });
                // Heat Current
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatCurrent", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "current", HeaderUnit = tableSymbols[(int)measureSymbols.current] });
                // Heat Source Water Flow
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatSourceWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "sourceWaterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                // Heat Source Water In
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatSourceWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "sourceWaterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Heat Source Water Out
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatSourceWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "sourceWaterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Heat Source Water Pressure Drops
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatSourceWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "sourceWaterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                // Heat Source Water Effective Pressure
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatSourceWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "sourceWaterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });
                // Heat User Water Flow
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatUserWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "userWaterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                // Heat User Water In
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatUserWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "userWaterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Heat User Water Out
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatUserWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "userWaterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Heat User Water Pressure Drops
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatUserWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "userWaterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                // Heat User Water Effective Pressure
                table.Columns.Add(new PageDocument.Document.TableTextColumn("2p_heatUserWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = POL_HEADER_COLOR,
                    HeaderText = "userWaterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });
            }

            // HEADER PERFORMANCE HEATING
            if (hasHeating)
            {
                // Heat Capacity
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatCapacity", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "capacity", HeaderUnit = tableSymbols[(int)measureSymbols.heatCapacity] });
                // Heat Power
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatPower", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "power", HeaderUnit = tableSymbols[(int)measureSymbols.heatPower] });
                // Heat Efficiency
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatEfficiency", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "efficiency", HeaderUnit = tableSymbols[(int)measureSymbols.heatEfficiency] });
                // Heat Current
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatCurrent", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "current", HeaderUnit = tableSymbols[(int)measureSymbols.current] });
                // Heat Source Water Flow
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatSourceWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "sourceWaterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                // Heat Source Water In
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatSourceWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "sourceWaterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Heat Source Water Out
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatSourceWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "sourceWaterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Heat Source Water Pressure Drops
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatSourceWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "sourceWaterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                // Heat Source Water Effective Pressure
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatSourceWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "sourceWaterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });
                // Heat User Water Flow
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatUserWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "userWaterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                // Heat User Water In
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatUserWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "userWaterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Heat User Water Out
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatUserWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "userWaterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Heat User Water Pressure Drops
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatUserWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "userWaterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                // Heat User Water Effective Pressure
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatUserWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "userWaterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });

                // High Temp
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatLabelHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "Label high", HeaderUnit = "55 °C" });
                // The heating group has 29 columns: 14 performance columns, five for the high
                // point, five for the low point, two sound and three part-load columns. The
                // heating section of each row writes 29 cells.
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatPdesignHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "Pdesign high", HeaderUnit = "55 °C" });
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatEtasHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "etas high", HeaderUnit = "55 °C" });
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatScopHighTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "SCOP high", HeaderUnit = "55 °C" });
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatScopHighTempFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "SCOP high flow (source/plant)", HeaderUnit = "55 °C" });

                // Low Temp
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatLabelLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "Label low", HeaderUnit = "35 °C" });
                // The low and high points share one layout (label, Pdesign, etas, SCOP, flow
                // pattern), and rows fill the high point first, as these headers do.
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatPdesignLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "Pdesign low", HeaderUnit = "35 °C" });
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatEtasLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "etas low", HeaderUnit = "35 °C" });
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatScopLowTemp", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "SCOP low", HeaderUnit = "35 °C" });
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatScopLowTempFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "SCOP low flow (source/plant)", HeaderUnit = "35 °C" });
                // Sound
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatSoundPower", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "soundPower", HeaderUnit = Common.Usymb[(int)Common.eUsymb.dB] });
                // Sound
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatSoundPressure_10m", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "soundPressure 10m", HeaderUnit = Common.Usymb[(int)Common.eUsymb.dB] });

                // LRcontmin
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatLRcontmin", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "LRcontmin", HeaderUnit = Common.Usymb[(int)Common.eUsymb.temperature_DT] });
                // CCPcontmin
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatCCPcontmin", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "CCPcontmin", HeaderUnit = Common.Usymb[(int)Common.eUsymb.kw] });
                // PSB
                table.Columns.Add(new PageDocument.Document.TableTextColumn("heatPSB", 7, StringAlignment.Center) { HeaderBackgroundColor = HEAT_HEADER_COLOR,
                    HeaderText = "PSBh", HeaderUnit = Common.Usymb[(int)Common.eUsymb.watts] });
            }

            // HEADER PERFORMANCE RECOVERY
            if (hasRecovery || isPolyvalent)
            {
                // Recovery Cooling Capacity
                table.Columns.Add(new PageDocument.Document.TableTextColumn("recCoolCapacity", 7, StringAlignment.Center) { HeaderBackgroundColor = REC_HEADER_COLOR,
                    HeaderText = "coolCapacity", HeaderUnit = tableSymbols[(int)measureSymbols.coolCapacity] });
                // Recovery Cooling Power
                table.Columns.Add(new PageDocument.Document.TableTextColumn("recCoolPower", 7, StringAlignment.Center) { HeaderBackgroundColor = REC_HEADER_COLOR,
                    HeaderText = "coolPower", HeaderUnit = tableSymbols[(int)measureSymbols.coolPower] });
                // Recovery Capacity
                table.Columns.Add(new PageDocument.Document.TableTextColumn("recCapacity", 7, StringAlignment.Center) { HeaderBackgroundColor = REC_HEADER_COLOR,
                    HeaderText = "capacity", HeaderUnit = tableSymbols[(int)measureSymbols.heatCapacity] });
                // Recovery Water Flow
                table.Columns.Add(new PageDocument.Document.TableTextColumn("recWaterFlow", 7, StringAlignment.Center) { HeaderBackgroundColor = REC_HEADER_COLOR,
                    HeaderText = "waterFlow", HeaderUnit = tableSymbols[(int)measureSymbols.waterFlow] });
                // Recovery Water In
                table.Columns.Add(new PageDocument.Document.TableTextColumn("recWaterIn", 7, StringAlignment.Center) { HeaderBackgroundColor = REC_HEADER_COLOR,
                    HeaderText = "waterIn", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Recovery Water Out
                table.Columns.Add(new PageDocument.Document.TableTextColumn("recWaterOut", 7, StringAlignment.Center) { HeaderBackgroundColor = REC_HEADER_COLOR,
                    HeaderText = "waterOut", HeaderUnit = tableSymbols[(int)measureSymbols.waterTemperature] });
                // Recovery Water Pressure Drops
                table.Columns.Add(new PageDocument.Document.TableTextColumn("recWaterPressureDrops", 7, StringAlignment.Center) { HeaderBackgroundColor = REC_HEADER_COLOR,
                    HeaderText = "waterPressureDrops", HeaderUnit = tableSymbols[(int)measureSymbols.waterPressureDrops] });
                // Recovery Water Effective Pressure
                table.Columns.Add(new PageDocument.Document.TableTextColumn("recWaterEffectivePressure", 7, StringAlignment.Center) { HeaderBackgroundColor = REC_HEADER_COLOR,
                    HeaderText = "waterEffectivePressure", HeaderUnit = tableSymbols[(int)measureSymbols.waterEffectivePressure] });
            }

            //Rows add
            foreach (sWWchiller selection in unitTable)
            {
                // One row per unitTable entry. The part-load record is fetched by commercial code,
                // and the dictionary indexer throws if the key is missing; DoWork stores a record
                // for each unit whose rows it adds.
                PageDocument.Document.TableRow row = table.NewRow();
                LRcontmin tmpLR = LRcontmin_UnitList[selection.CommercialCode];

                //Generic Data
                int colId = 0;
                row[colId++].Cell.Add(selection.UnitCode);
                row[colId++].Cell.Add(selection.CommercialCode);

                //Cooling Performances
                if (hasCooling)
                {
                    // Capacity, power and current keep three decimals through ToString(3).
                    // Temperatures use two decimals, and efficiency and flows use fDot's default
                    // formatting.
                    fDot.Convert(selection.Results.Cooling.Capacity, FloatingDot.Units.Capacity);
                    row[colId++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(selection.Results.Cooling.Power, FloatingDot.Units.CoolingPower_chiller);
                    row[colId++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(selection.Results.Cooling.COP(), FloatingDot.Units.COP);
                    row[colId++].Cell.Add(fDot.ToString());
                    fDot.Convert(selection.Results.Cooling.Current, FloatingDot.Units.Current);
                    row[colId++].Cell.Add(fDot.ToString(3));

                    fDot.Convert(selection.Results.Cooling.OuterExchanger.Flow, FloatingDot.Units.WaterFlow);
                    row[colId++].Cell.Add(fDot.ToString());
                    fDot.Convert(selection.Results.Cooling.OuterExchanger.InletTemperature, FloatingDot.Units.Temperature);
                    row[colId++].Cell.Add(fDot.ToString(2));
                    fDot.Convert(selection.Results.Cooling.OuterExchanger.OutletTemperature, FloatingDot.Units.Temperature);
                    row[colId++].Cell.Add(fDot.ToString(2));
                    // Only one of the two pressure columns carries a value. When effective
                    // pressure is positive, the drop column gets 0 and the effective pressure is
                    // shown; otherwise the drop is shown and the effective column gets 0. Both
                    // branches write two cells.
                    if (selection.Results.Cooling.OuterExchanger.EffectivePressure > 0) {
                        row[colId++].Cell.Add("0");
                        fDot.Convert(selection.Results.Cooling.OuterExchanger.EffectivePressure, FloatingDot.Units.Pressure);
                        row[colId++].Cell.Add(fDot.ToString());
                    }
                    else {
                        fDot.Convert(selection.Results.Cooling.OuterExchanger.PressureDrops, FloatingDot.Units.Temperature_DT);
                        row[colId++].Cell.Add(fDot.ToString());
                        row[colId++].Cell.Add("0");
                    }

                    fDot.Convert(selection.Results.Cooling.InnerExchanger.Flow, FloatingDot.Units.WaterFlow);
                    row[colId++].Cell.Add(fDot.ToString());
                    fDot.Convert(selection.Results.Cooling.InnerExchanger.InletTemperature, FloatingDot.Units.Temperature);
                    row[colId++].Cell.Add(fDot.ToString(2));
                    fDot.Convert(selection.Results.Cooling.InnerExchanger.OutletTemperature, FloatingDot.Units.Temperature);
                    row[colId++].Cell.Add(fDot.ToString(2));
                    if (selection.Results.Cooling.InnerExchanger.EffectivePressure > 0) {
                        row[colId++].Cell.Add("0");
                        fDot.Convert(selection.Results.Cooling.InnerExchanger.EffectivePressure, FloatingDot.Units.Pressure);
                        row[colId++].Cell.Add(fDot.ToString());
                    }
                    else {
                        fDot.Convert(selection.Results.Cooling.InnerExchanger.PressureDrops, FloatingDot.Units.Temperature_DT);
                        row[colId++].Cell.Add(fDot.ToString());
                        row[colId++].Cell.Add("0");
                    }

                    //cooling table columns
                    double seerLowTemp = 0d,
                            seerLowTempIndex = 0d,
                            seerHighTemp = 0d,
                            seerHighTempIndex = 0d,
                            seprHighTemp = 0d;
                    // Points without an energy entry keep zero or empty values and print as zero
                    // or blank cells.
                    string seerLowTempFlow = string.Empty,
                              seerHighTempFlow = string.Empty,
                              seprHighTempFlow = string.Empty;

                    if (selection.EnergyData.ETAS > 0)
                    {
                        if (selection.EnergyData.MODENE == "F") {
                            seerLowTemp = selection.EnergyData.ETAS;
                            seerLowTempIndex = Generic.CalculateSEER(selection.EnergyData.ETAS);
                            seerLowTempFlow = selection.EnergyData.GetTablePattern(selection.EnergyData.SourceFlowPattern, selection.EnergyData.PlantFlowPattern);
                        }
                        else if (selection.EnergyData.MODENE == "I") {
                            seerHighTemp = selection.EnergyData.ETAS;
                            seerHighTempIndex = Generic.CalculateSEER(selection.EnergyData.ETAS);
                            seerHighTempFlow = selection.EnergyData.GetTablePattern(selection.EnergyData.SourceFlowPattern, selection.EnergyData.PlantFlowPattern);
                        }
                        if (selection.EnergyData.MODENE == "G") {
                            seprHighTemp = selection.EnergyData.ETAS;
                            seprHighTempFlow = selection.EnergyData.GetTablePattern(selection.EnergyData.SourceFlowPattern, selection.EnergyData.PlantFlowPattern);
                        }
                    }

                    foreach (ExtraData extra in selection.EnergyData.Extras.Where(e => e.MODENE != "H").ToList())
                    {
                        if (extra.MODENE == "G") {
                            seprHighTemp = extra.ETAS;
                            seprHighTempFlow = selection.EnergyData.GetTablePattern(extra.SourceFlowPattern, extra.PlantFlowPattern);
                        }
                        else if (extra.MODENE == "I") {
                            seerHighTemp = extra.ETAS;
                            seerHighTempIndex = Generic.CalculateSEER(extra.ETAS);
                            seerHighTempFlow = selection.EnergyData.GetTablePattern(extra.SourceFlowPattern, extra.PlantFlowPattern);
                        }
                        else {
                            seerLowTemp = extra.ETAS;
                            seerLowTempIndex = Generic.CalculateSEER(extra.ETAS);
                            seerLowTempFlow = selection.EnergyData.GetTablePattern(extra.SourceFlowPattern, extra.PlantFlowPattern);
                        }
                    }

                    // Each temperature point writes ETAS, the SEER derived from it by
                    // Generic.CalculateSEER, and the flow-pattern text. SEPR writes no derived
                    // index, matching its two headers.
                    row[colId++].Cell.Add(Generic.Fmt_2d(seerLowTemp));
                    row[colId++].Cell.Add(Generic.Fmt_2d(seerLowTempIndex));
                    row[colId++].Cell.Add(seerLowTempFlow);

                    row[colId++].Cell.Add(Generic.Fmt_2d(seerHighTemp));
                    row[colId++].Cell.Add(Generic.Fmt_2d(seerHighTempIndex));
                    row[colId++].Cell.Add(seerHighTempFlow);

                    row[colId++].Cell.Add(Generic.Fmt_2d(seprHighTemp));
                    row[colId++].Cell.Add(seprHighTempFlow);

                    // When no A-type sound data exists, both sound cells get a dash instead of a
                    // number.
                    if (selection.GeneralData.Cooling.SoundData.Get(SoundTypes.A) != null) { row[colId++].Cell.Add(Generic.Fmt_2d(selection.GeneralData.Cooling.SoundData.Get(SoundTypes.A).Power)); }
                    else { row[colId++].Cell.Add("-"); }
                    if (selection.GeneralData.Cooling.SoundData.Get(SoundTypes.A) != null) { row[colId++].Cell.Add(Generic.Fmt_2d(selection.GeneralData.Cooling.SoundData.Get(SoundTypes.A).Pressure)); }
                    else { row[colId++].Cell.Add("-"); }

                    // Part-load values come from the LRcontmin record; PSB is printed with no
                    // decimals.
                    row[colId++].Cell.Add(Generic.Fmt_2d(tmpLR.cool_LRcontmin));
                    row[colId++].Cell.Add(Generic.Fmt_2d(tmpLR.cool_CCPcontmin));
                    row[colId++].Cell.Add(Generic.Fmt_0d(tmpLR.PSB));
                }

                //Polyvalent Heat Performances
                if (isPolyvalent)
                {
                    // Moves the shared builder to this row's commercial code so that IsValue reads
                    // this unit's plant_type. After saving ends, the builder keeps the last row's
                    // code.
                    config.CommercialCode = selection.CommercialCode;
                    // With plant_type 2, the 14 JollyData cells are written in the same order as
                    // the cooling performance cells. Otherwise 14 zeros keep the polyvalent group
                    // aligned with its 14 headers.
                    if (config.IsValue("plant_type", "2"))
                    {
                        fDot.Convert(selection.Results.JollyData.Capacity, FloatingDot.Units.HeatingCapacity);
                        row[colId++].Cell.Add(fDot.ToString(3));
                        fDot.Convert(selection.Results.JollyData.Power, FloatingDot.Units.HeatingPower);
                        row[colId++].Cell.Add(fDot.ToString(3));
                        fDot.Convert(selection.Results.JollyData.COP(), FloatingDot.Units.HeatingCOP);
                        row[colId++].Cell.Add(fDot.ToString());
                        fDot.Convert(selection.Results.JollyData.Current, FloatingDot.Units.Current);
                        row[colId++].Cell.Add(fDot.ToString(3));

                        fDot.Convert(selection.Results.JollyData.OuterExchanger.Flow, FloatingDot.Units.WaterFlow);
                        row[colId++].Cell.Add(fDot.ToString());
                        fDot.Convert(selection.Results.JollyData.OuterExchanger.InletTemperature, FloatingDot.Units.Temperature);
                        row[colId++].Cell.Add(fDot.ToString(2));
                        fDot.Convert(selection.Results.JollyData.OuterExchanger.OutletTemperature, FloatingDot.Units.Temperature);
                        row[colId++].Cell.Add(fDot.ToString(2));
                        if (selection.Results.JollyData.OuterExchanger.EffectivePressure > 0) {
                            row[colId++].Cell.Add("0");
                            fDot.Convert(selection.Results.JollyData.OuterExchanger.EffectivePressure, FloatingDot.Units.Pressure);
                            row[colId++].Cell.Add(fDot.ToString());
                        }
                        else {
                            fDot.Convert(selection.Results.JollyData.OuterExchanger.PressureDrops, FloatingDot.Units.Temperature_DT);
                            row[colId++].Cell.Add(fDot.ToString());
                            row[colId++].Cell.Add("0");
                        }

                        fDot.Convert(selection.Results.JollyData.InnerExchanger.Flow, FloatingDot.Units.WaterFlow);
                        row[colId++].Cell.Add(fDot.ToString());
                        fDot.Convert(selection.Results.JollyData.InnerExchanger.InletTemperature, FloatingDot.Units.Temperature);
                        row[colId++].Cell.Add(fDot.ToString(2));
                        fDot.Convert(selection.Results.JollyData.InnerExchanger.OutletTemperature, FloatingDot.Units.Temperature);
                        row[colId++].Cell.Add(fDot.ToString(2));
                        if (selection.Results.JollyData.InnerExchanger.EffectivePressure > 0) {
                            row[colId++].Cell.Add("0");
                            fDot.Convert(selection.Results.JollyData.InnerExchanger.EffectivePressure, FloatingDot.Units.Pressure);
                            row[colId++].Cell.Add(fDot.ToString());
                        }
                        else {
                            fDot.Convert(selection.Results.JollyData.InnerExchanger.PressureDrops, FloatingDot.Units.Temperature_DT);
                            row[colId++].Cell.Add(fDot.ToString());
                            row[colId++].Cell.Add("0");
                        }
                    }
                    else
                    {
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                    }
                }

                //Heating Performances
                if (hasHeating)
                {
                    // Heating performance follows the cooling layout: four values, then five cells
                    // per exchanger.
                    fDot.Convert(selection.Results.Heating.Capacity, FloatingDot.Units.HeatingCapacity);
                    row[colId++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(selection.Results.Heating.Power, FloatingDot.Units.HeatingPower);
                    row[colId++].Cell.Add(fDot.ToString(3));
                    fDot.Convert(selection.Results.Heating.COP(), FloatingDot.Units.HeatingCOP);
                    row[colId++].Cell.Add(fDot.ToString());
                    fDot.Convert(selection.Results.Heating.Current, FloatingDot.Units.Current);
                    row[colId++].Cell.Add(fDot.ToString(3));

                    //Find out if heating unit is water reversible or gas reversible
                    WaterExchangerResultsData heusr, hegeo;
                    // For water-reversible units heusr is the inner exchanger and hegeo the outer
                    // one; otherwise the roles are reversed. In both cases heusr is the exchanger
                    // DoWork gave the HEATING_GEO values and hegeo the one given the HEATING_USR
                    // values.
                    if (isWaterReversible)
                    {
                        heusr = selection.Results.Heating.InnerExchanger;
                        hegeo = selection.Results.Heating.OuterExchanger;
                    }
                    else
                    {
                        heusr = selection.Results.Heating.OuterExchanger;
                        hegeo = selection.Results.Heating.InnerExchanger;
                    }

                    // heusr's five cells fill the source-water columns, and hegeo's five then fill
                    // the user-water columns.
                    fDot.Convert(heusr.Flow, FloatingDot.Units.WaterFlow);
                    row[colId++].Cell.Add(fDot.ToString());
                    fDot.Convert(heusr.InletTemperature, FloatingDot.Units.Temperature);
                    row[colId++].Cell.Add(fDot.ToString(2));
                    fDot.Convert(heusr.OutletTemperature, FloatingDot.Units.Temperature);
                    row[colId++].Cell.Add(fDot.ToString(2));
                    if (heusr.EffectivePressure > 0) {
                        row[colId++].Cell.Add("0");
                        fDot.Convert(heusr.EffectivePressure, FloatingDot.Units.Pressure);
                        row[colId++].Cell.Add(fDot.ToString());
                    }
                    else {
                        fDot.Convert(heusr.PressureDrops, FloatingDot.Units.Temperature_DT);
                        row[colId++].Cell.Add(fDot.ToString());
                        row[colId++].Cell.Add("0");
                    }

                    fDot.Convert(hegeo.Flow, FloatingDot.Units.WaterFlow);
                    row[colId++].Cell.Add(fDot.ToString());
                    fDot.Convert(hegeo.InletTemperature, FloatingDot.Units.Temperature);
                    row[colId++].Cell.Add(fDot.ToString(2));
                    fDot.Convert(hegeo.OutletTemperature, FloatingDot.Units.Temperature);
                    row[colId++].Cell.Add(fDot.ToString(2));
                    if (hegeo.EffectivePressure > 0) {
                        row[colId++].Cell.Add("0");
                        fDot.Convert(hegeo.EffectivePressure, FloatingDot.Units.Pressure);
                        row[colId++].Cell.Add(fDot.ToString());
                    }
                    else {
                        fDot.Convert(hegeo.PressureDrops, FloatingDot.Units.Temperature_DT);
                        row[colId++].Cell.Add(fDot.ToString());
                        row[colId++].Cell.Add("0");
                    }

                    // The high point (55 °C header) and low point (35 °C header) start empty or
                    // zero and are filled from the energy data below.
                    string heatLabelLowTemp = string.Empty,
                               heatLabelHighTemp = string.Empty;
                    double heatPdesignLowTemp = 0d,
                            heatPdesignHighTemp = 0d,
                            heatEtasLowTemp = 0d,
                            heatEtasHighTemp = 0d,
                            heatScopLowTemp = 0d,
                            heatScopHighTemp = 0d;
                    string heatScopLowTempFlow = string.Empty,
                              heatScopHighTempFlow = string.Empty;

                    // For main energy mode H, label M fills the high point from the M fields.
                    // Labels M and B both fill the low point from the B fields.
                    if (selection.EnergyData.MODENE == "H")
                    {
                        if (selection.EnergyData.LABEL == "M")
                        {
                            heatLabelHighTemp = selection.EnergyData.CLASSEM;
                            heatPdesignHighTemp = selection.EnergyData.PRATMA;
                            heatEtasHighTemp = selection.EnergyData.NSMA;
                            heatScopHighTemp = Generic.CalculateSCOP(selection.EnergyData.NSMA, true);
                            heatScopHighTempFlow = selection.EnergyData.GetTablePattern(selection.EnergyData.SourceFlowPattern, selection.EnergyData.PlantFlowPattern);
                        }
                        if (selection.EnergyData.LABEL == "B" ||
                            selection.EnergyData.LABEL == "M")
                        {
                            heatLabelLowTemp = selection.EnergyData.CLASSEB;
                            heatPdesignLowTemp = selection.EnergyData.PRATBA;
                            heatEtasLowTemp = selection.EnergyData.NSBA;
                            heatScopLowTemp = Generic.CalculateSCOP(selection.EnergyData.NSBA, true);
                            heatScopLowTempFlow = selection.EnergyData.GetTablePattern(selection.EnergyData.SourceFlowPattern, selection.EnergyData.PlantFlowPattern);
                        }
                        // For any other label, BASTEM 1 puts the nominal PNOMIN and ETAS into the
                        // low point, and any other BASTEM puts them into the high point. In that
                        // second case, non-zero PRATBA and NSBA also fill the low point. The flow
                        // patterns set from PNOMIN use only the plant pattern.
                        if (selection.EnergyData.LABEL != "B" && selection.EnergyData.LABEL != "M")
                        {
                            if (selection.EnergyData.BASTEM == 1)
                            {
                                heatLabelLowTemp = string.Empty;
                                heatPdesignLowTemp = selection.EnergyData.PNOMIN;
                                heatEtasLowTemp = selection.EnergyData.ETAS;
                                heatScopLowTemp = Generic.CalculateSCOP(selection.EnergyData.ETAS, true);
                                heatScopLowTempFlow = selection.EnergyData.GetTablePattern(selection.EnergyData.PlantFlowPattern);
                            }
                            else
                            {
                                heatLabelHighTemp = string.Empty;
                                heatPdesignHighTemp = selection.EnergyData.PNOMIN;
                                heatEtasHighTemp = selection.EnergyData.ETAS;
                                heatScopHighTemp = Generic.CalculateSCOP(selection.EnergyData.ETAS, true);
                                heatScopHighTempFlow = selection.EnergyData.GetTablePattern(selection.EnergyData.PlantFlowPattern);
                            }
                            if (selection.EnergyData.BASTEM != 1 &&
                                selection.EnergyData.PRATBA != 0 &&
                                selection.EnergyData.NSBA != 0)
                            {
                                heatLabelLowTemp = string.Empty;
                                heatPdesignLowTemp = selection.EnergyData.PRATBA;
                                heatEtasLowTemp = selection.EnergyData.NSBA;
                                heatScopLowTemp = Generic.CalculateSCOP(selection.EnergyData.NSBA, true);
                                heatScopLowTempFlow = selection.EnergyData.GetTablePattern(selection.EnergyData.SourceFlowPattern, selection.EnergyData.PlantFlowPattern);
                            }
                        }
                    }
                    else if (selection.EnergyData.Extras.Where(e => e.MODENE == "H").Count() > 0)
                    {
                        ExtraData extra = selection.EnergyData.Extras.Where(e => (e.MODENE == "H")).FirstOrDefault();
                        heatLabelHighTemp = string.Empty;
                        heatPdesignHighTemp = extra.PNOMIN;
                        heatEtasHighTemp = extra.ETAS;
                        heatScopHighTemp = Generic.CalculateSCOP(extra.ETAS, true);
                        heatScopHighTempFlow = selection.EnergyData.GetTablePattern(extra.SourceFlowPattern, extra.PlantFlowPattern);
                    }
                    else
                    {
                        // Otherwise each point is filled when its seasonal value is non-zero. The
                        // energy label is shown only when the matching Pdesign is below 400;
                        // otherwise it is left blank.
                        if (selection.EnergyData.NSMA != 0)
                        {
                            heatLabelHighTemp = selection.EnergyData.PRATMA < 400 ? selection.EnergyData.CLASSEM : string.Empty;
                            heatPdesignHighTemp = selection.EnergyData.PRATMA;
                            heatEtasHighTemp = selection.EnergyData.NSMA;
                            heatScopHighTemp = Generic.CalculateSCOP(selection.EnergyData.NSMA, true);
                            heatScopHighTempFlow = selection.EnergyData.GetTablePattern(selection.EnergyData.SourceFlowPattern, selection.EnergyData.PlantFlowPattern);
                        }
                        if (selection.EnergyData.NSBA != 0)
                        {
                            heatLabelLowTemp = selection.EnergyData.PRATBA < 400 ? selection.EnergyData.CLASSEB : string.Empty;
                            heatPdesignLowTemp = selection.EnergyData.PRATBA;
                            heatEtasLowTemp = selection.EnergyData.NSBA;
                            heatScopLowTemp = Generic.CalculateSCOP(selection.EnergyData.NSBA, true);
                            heatScopLowTempFlow = selection.EnergyData.GetTablePattern(selection.EnergyData.SourceFlowPattern, selection.EnergyData.PlantFlowPattern);
                        }
                    }

                    // High-point cells come before low-point cells, matching the header order.
                    row[colId++].Cell.Add(heatLabelHighTemp);
                    row[colId++].Cell.Add(Generic.Fmt_2d(heatPdesignHighTemp));
                    row[colId++].Cell.Add(Generic.Fmt_2d(heatEtasHighTemp));
                    row[colId++].Cell.Add(Generic.Fmt_2d(heatScopHighTemp));
                    row[colId++].Cell.Add(heatScopHighTempFlow);

                    row[colId++].Cell.Add(heatLabelLowTemp);
                    row[colId++].Cell.Add(Generic.Fmt_2d(heatPdesignLowTemp));
                    row[colId++].Cell.Add(Generic.Fmt_2d(heatEtasLowTemp));
                    row[colId++].Cell.Add(Generic.Fmt_2d(heatScopLowTemp));
                    row[colId++].Cell.Add(heatScopLowTempFlow);

                    if (selection.GeneralData.Heating.SoundData.Get(SoundTypes.A) != null) { row[colId++].Cell.Add(Generic.Fmt_2d(selection.GeneralData.Heating.SoundData.Get(SoundTypes.A).Power)); }
                    else { row[colId++].Cell.Add("-"); }
                    if (selection.GeneralData.Heating.SoundData.Get(SoundTypes.A) != null) { row[colId++].Cell.Add(Generic.Fmt_2d(selection.GeneralData.Heating.SoundData.Get(SoundTypes.A).Pressure)); }
                    else { row[colId++].Cell.Add("-"); }

                    // Heating part-load cells; PSB here is the same shared value printed in the
                    // cooling section.
                    row[colId++].Cell.Add(Generic.Fmt_2d(tmpLR.heat_LRcontmin));
                    row[colId++].Cell.Add(Generic.Fmt_2d(tmpLR.heat_CCPcontmin));
                    row[colId++].Cell.Add(Generic.Fmt_0d(tmpLR.PSB));
                }

                //Recovery Performances
                if (hasRecovery || isPolyvalent)
                {
                    // The recovery group has eight columns. When the recovery capacity is
                    // positive, the row gets recovery cooling capacity and power, recovery
                    // capacity, and the inner exchanger's flow, inlet, outlet, pressure drop and
                    // effective pressure. Otherwise it gets eight zeros. Unlike other groups, both
                    // pressure values are written here as they are.
                    if (selection.Results.Recovery.Capacity > 0)
                    {
                        fDot.Convert(selection.Results.Recovery_CoolData.Capacity, FloatingDot.Units.Capacity);
                        row[colId++].Cell.Add(fDot.ToString(3));
                        fDot.Convert(selection.Results.Recovery_CoolData.Power, FloatingDot.Units.CoolingPower_chiller);
                        row[colId++].Cell.Add(fDot.ToString(3));
                        fDot.Convert(selection.Results.Recovery.Capacity, FloatingDot.Units.HeatingCapacity);
                        row[colId++].Cell.Add(fDot.ToString(3));

                        fDot.Convert(selection.Results.Recovery.InnerExchanger.Flow, FloatingDot.Units.WaterFlow);
                        row[colId++].Cell.Add(fDot.ToString());
                        fDot.Convert(selection.Results.Recovery.InnerExchanger.InletTemperature, FloatingDot.Units.Temperature);
                        row[colId++].Cell.Add(fDot.ToString(2));
                        fDot.Convert(selection.Results.Recovery.InnerExchanger.OutletTemperature, FloatingDot.Units.Temperature);
                        row[colId++].Cell.Add(fDot.ToString(2));
                        fDot.Convert(selection.Results.Recovery.InnerExchanger.PressureDrops, FloatingDot.Units.Temperature_DT);
                        row[colId++].Cell.Add(fDot.ToString());
                        fDot.Convert(selection.Results.Recovery.InnerExchanger.EffectivePressure, FloatingDot.Units.Pressure);
                        row[colId++].Cell.Add(fDot.ToString());
                    }
                    else
                    {
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                        row[colId++].Cell.Add("0");
                    }
                }

                // The row is added only after all groups are written, so its cell count equals the
                // header count built above.
                table.Rows.Add(row);
            }

            // The table goes into the document only after every row is built.
            pdxDoc.Add(table);

            //Save EXCEL
            if (!Common.SaveXLS(Path.Combine(folderBrowse.Text, filename), calc_UnitCode.SelectedValue.ToString(), pdxDoc))
            {
                saveErrors += 1;
                errorLog.Add(filename);
                Logger.WriteLine("NominalDataCycler -> error saving file: " + filename, true);
            }

            // On failure the count goes last in errorLog, the layout that RunWorkerCompleted
            // parses. With a single save attempt the count is at most 1.
            if (saveErrors == 0) { return true; }

            errorLog.Add(saveErrors.ToString());
            return false;
        }

        /// <summary>
        /// Disposes the designer container when it exists, then lets the base panel dispose
        /// everything else.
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
        /// Builds the left-hand controls, each docked to the top of control_container. Docking
        /// places the last-added control topmost, so the visible order is DescLabel, folderBrowse,
        /// calc_UnitModel, calc_UnitCode, set_cooling, as their Y locations 25, 70, 131, 192 and
        /// 253 show. OnLoad and UpdateCode replace the placeholder texts of DescLabel,
        /// folderBrowse, calc_UnitCode and config_reports.
        /// </summary>
        private void InitializeComponent()
        {
            this.calc_UnitModel = new BasicComboRow();
            this.calc_UnitCode = new BasicComboRow();
            this.DescLabel = new System.Windows.Forms.Label();
            this.folderBrowse = new BasicFolderBrowseRow();
            this.set_cooling = new System.Windows.Forms.Panel();
            this.Config_Summary = new System.Windows.Forms.Label();
            this.config_reports = new System.Windows.Forms.Label();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.set_cooling.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Size = new System.Drawing.Size(333, 590);
            // 
            // control_container
            // 
            this.control_container.Controls.Add(this.set_cooling);
            this.control_container.Controls.Add(this.calc_UnitCode);
            this.control_container.Controls.Add(this.calc_UnitModel);
            this.control_container.Controls.Add(this.folderBrowse);
            this.control_container.Controls.Add(this.DescLabel);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 507);
            // 
            // data_container
            // 
            this.data_container.Size = new System.Drawing.Size(528, 591);
            this.data_container.Controls.SetChildIndex(this.control_container, 0);
            // 
            // calc_UnitModel
            // 
            this.calc_UnitModel.BackColor = System.Drawing.Color.White;
            this.calc_UnitModel.Caption = "caption";
            this.calc_UnitModel.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitModel.Hidden = new bool[0];
            this.calc_UnitModel.Items = new string[0];
            this.calc_UnitModel.Location = new System.Drawing.Point(0, 131);
            this.calc_UnitModel.Name = "calc_UnitModel";
            this.calc_UnitModel.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitModel.SelectedIndex = -1;
            this.calc_UnitModel.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitModel.TabIndex = 2;
            this.calc_UnitModel.TextNote = "";
            // 
            // calc_UnitCode
            // 
            this.calc_UnitCode.BackColor = System.Drawing.Color.White;
            this.calc_UnitCode.Caption = "caption";
            this.calc_UnitCode.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitCode.Hidden = new bool[0];
            this.calc_UnitCode.Items = new string[0];
            this.calc_UnitCode.Location = new System.Drawing.Point(0, 192);
            this.calc_UnitCode.Name = "calc_UnitCode";
            this.calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitCode.SelectedIndex = -1;
            this.calc_UnitCode.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitCode.TabIndex = 3;
            this.calc_UnitCode.TextNote = "";
            // 
            // DescLabel
            // 
            this.DescLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.DescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DescLabel.Location = new System.Drawing.Point(0, 25);
            this.DescLabel.Name = "DescLabel";
            this.DescLabel.Size = new System.Drawing.Size(512, 45);
            this.DescLabel.TabIndex = 0;
            this.DescLabel.Text = "label1";
            // 
            // folderBrowse
            // 
            this.folderBrowse.BackColor = System.Drawing.Color.White;
            this.folderBrowse.Caption = "Choose the folder where save documents";
            this.folderBrowse.Dock = System.Windows.Forms.DockStyle.Top;
            this.folderBrowse.Location = new System.Drawing.Point(0, 70);
            this.folderBrowse.Name = "folderBrowse";
            this.folderBrowse.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.folderBrowse.ShowCaption = true;
            this.folderBrowse.Size = new System.Drawing.Size(512, 61);
            this.folderBrowse.TabIndex = 1;
            // 
            // set_cooling
            // 
            this.set_cooling.Controls.Add(this.Config_Summary);
            this.set_cooling.Controls.Add(this.config_reports);
            this.set_cooling.Dock = System.Windows.Forms.DockStyle.Top;
            this.set_cooling.Location = new System.Drawing.Point(0, 253);
            this.set_cooling.Name = "set_cooling";
            this.set_cooling.Size = new System.Drawing.Size(512, 238);
            this.set_cooling.TabIndex = 8;
            // 
            // Config_Summary
            // 
            this.Config_Summary.AutoSize = true;
            this.Config_Summary.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Config_Summary.ForeColor = System.Drawing.Color.SteelBlue;
            this.Config_Summary.Location = new System.Drawing.Point(14, 13);
            this.Config_Summary.Name = "Config_Summary";
            this.Config_Summary.Size = new System.Drawing.Size(225, 17);
            this.Config_Summary.TabIndex = 2;
            this.Config_Summary.Text = "Campi del configuratore per il ciclo";
            // 
            // config_reports
            // 
            this.config_reports.AutoSize = true;
            this.config_reports.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.config_reports.Location = new System.Drawing.Point(32, 40);
            this.config_reports.Name = "config_reports";
            this.config_reports.Size = new System.Drawing.Size(48, 75);
            this.config_reports.TabIndex = 1;
            this.config_reports.Text = "Field_1\r\nField_2\r\nField_3\r\nField_4\r\nField_5";
            // 
            // NominalDataCycler_WW
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "NominalDataCycler_AW";
            this.Size = new System.Drawing.Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.set_cooling.ResumeLayout(false);
            this.set_cooling.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
