/*
 * Computes performance points for a water-to-water unit chosen in this WinForms panel and saves
 * them to a chosen folder as XML, Excel or PDF. Choosing a family in calc_UnitModel fills
 * calc_UnitCode from the catalog and sets the static hasCooling, hasHeating and isWaterReversible
 * flags; choosing a code builds a ConfigBuilder in panel_configurator. Calculate_Click checks the
 * folder and starts bWorker, whose DoWork reads the configuration through Invoke, runs a
 * calculator found by reflection over fixed grids of source and plant water temperatures, and
 * fills coolingData and heatingData. RunWorkerCompleted filters the calculation messages, writes
 * the file with saveToXML or saveToOTHER and reports failures collected in errorLog, while
 * calculateCOP estimates part-load efficiency when the calculator cannot compute part load itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;

namespace Magellano.Tools
{
    /// <summary>
    /// The panel shows only the Calculate button. Its state is shared between the UI thread and the
    /// worker thread in a fixed order: UpdateModel sets the mode flags, UpdateCode builds config,
    /// Calculate_Click clears the result lists, DoWork fills them, and RunWorkerCompleted saves
    /// them.
    /// </summary>
    public class TS11300_water : BackPanel
    {
        /// <summary>
        /// Configurator for the selected unit code. UpdateCode disposes and replaces it on every
        /// code change. DoWork reads it only inside Invoke, and both save methods read its
        /// CommercialCode for the file name. It stays null until a code has been chosen.
        /// </summary>
        private ConfigBuilder config;

        /// <summary>
        /// Designer container. Dispose disposes it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private BasicComboRow calc_UnitModel;
        private BasicComboRow calc_UnitCode;
        private System.Windows.Forms.Panel panel_configurator;
        private System.Windows.Forms.Label DescLabel;
        private BasicFolderBrowseRow folderBrowse;
        private BasicRadioRow fileFormat;

        /// <summary>
        /// Output points. Calculate_Click clears both lists on the UI thread, DoWork fills them on
        /// the worker thread, and the save methods read them after RunWorkerCompleted. coolingData
        /// gets one entry per cooling source inlet. heatingData mixes full-load and part-load
        /// entries in the order DoWork creates them, so readers pick entries by their Load, CR and
        /// temperature fields.
        /// </summary>
        private List<OutputData> coolingData = new List<OutputData>();
        private List<OutputData> heatingData = new List<OutputData>();
        private partLoad part_load = new partLoad();
        /// <summary>
        /// Non-warning calculator messages gathered across every GetUnitData call of a run. DoWork
        /// clears the list at its start. RunWorkerCompleted keeps one message per where/message
        /// pair and then either stops the save or only warns, depending on the user.
        /// </summary>
        private List<CalculationMessage> calculationMessages = new List<CalculationMessage>();
        private BackgroundWorker bWorker = new BackgroundWorker();
        /// <summary>
        /// UpdateModel sets these three flags together from the selected family, and DoWork and
        /// saveToOTHER read them. They are static, so every instance of the panel shares them.
        /// water_chiller, water_heatpump and water_multifunction set both hasHeating and
        /// hasCooling; water_coolingonly sets only hasCooling, and water_heatingonly sets only
        /// hasHeating.
        /// </summary>
        private static bool hasHeating;
        private static bool hasCooling;
        /// <summary>
        /// True only for water_chiller. In the heating section of DoWork it swaps the exchanger
        /// roles: the outer exchanger faces the plant and the inner exchanger faces the source, the
        /// reverse of every other family.
        /// </summary>
        private static bool isWaterReversible;
        /// <summary>
        /// Names of files that failed to save. saveToXML also appends its failure count as a final
        /// string entry, which RunWorkerCompleted parses and removes before showing the names.
        /// </summary>
        private List<string> errorLog = new List<string>();
        /// <summary>
        /// Modal progress dialog. Calculate_Click creates a new one for each run, and either
        /// cancelAsyncButton_Click or RunWorkerCompleted closes it.
        /// </summary>
        private ProgressBarForm pBar;
        /// <summary>
        /// Unit converter shared by the save methods. Each Convert call overwrites Value, so every
        /// converted value has to be read before the next conversion on the same object.
        /// </summary>
        private FloatingDot fDot = new FloatingDot();
        /// <summary>
        /// OnLoad sets this measure system to the international system, and every FloatingDot
        /// converter in this panel takes its conversions from it.
        /// </summary>
        private MeasureSystem iSys = new MeasureSystem();
        /// <summary>
        /// Exchanger inlet/outlet differences. The standard step of 5 is used on every side in
        /// cooling and on the plant side in heating. The low step of 3 is used on the source side
        /// in heating.
        /// </summary>
        private static readonly double NominalLowThermalStep = 3;
        private static readonly double NominalStandardThermalStep = 5;
        /// <summary>
        /// Cooling grid: index i is paired with loadPercentages[i], so the rows run 30 at 100%, 26
        /// at 75%, 22 at 50% and 18 at 25%. Both arrays must keep the same length, and saveToOTHER
        /// reads exactly entries 0 to 3 of the resulting coolingData.
        /// </summary>
        private static readonly double[] coolingFixedSourceInletValues = { 30, 26, 22, 18 };
        /// <summary>
        /// Cooling plant water: index 0 is the inlet (12) and index 1 is the outlet (7), a
        /// difference equal to the standard step of 5.
        /// </summary>
        private static readonly double[] coolingWaterValues = { 12, 7 };
        /// <summary>
        /// Heating grid: each of the three source inlets is run against each of the three plant
        /// outlets in heatingFixedPlantWaterValues, which gives nine full-load points.
        /// </summary>
        private static readonly double[] heatingFixedSourceInValues = { 5, 10, 15 };
        /// <summary>
        /// Index into heatingFixedSourceInValues of the only source inlet (10) for which DoWork
        /// computes heating part-load points and saveToOTHER prints part-load tables.
        /// </summary>
        private static readonly int heatingSourceIndexForPartLoad = 1;
        private static readonly double[] heatingFixedPlantWaterValues = { 35, 45, 55 };
        /// <summary>
        /// Load percentages of the four cooling rows. Dividing by 100 gives the OutputData.Load
        /// values 1, 0.75, 0.5 and 0.25.
        /// </summary>
        private static readonly int[] loadPercentages = { 100, 75, 50, 25 };
        /// <summary>
        /// Element 0 becomes the PLR of every full-load heating entry. Elements 1 to 3 become the
        /// PLR of the part-load entries and, after scaling in DoWork, their CR and the load passed
        /// to the calculator.
        /// </summary>
        private static readonly double[] CRcoeff = { 0.88, 0.54, 0.35, 0.15 };
        /// <summary>
        /// Assembly holding the Generic type. DoWork looks up the calculator class by name in it.
        /// </summary>
        private Assembly assembly = typeof(Generic).Assembly;

        /// <summary>
        /// One performance point as written to the output. Load, CR, PLR and fcop default to 1, so
        /// a newly built full-load entry already has Load == 1 and CR == 1. Those are exactly the
        /// values that the full-load lookups in DoWork and saveToOTHER filter on.
        /// </summary>
        private class OutputData
        {
            public double SourceWaterInTemperature;
            /// <summary>
            /// In cooling, only the first point sets SourceWaterOutTemperature and
            /// PlantWaterInTemperature. For the other points they stay 0, and the Excel/PDF table
            /// prints an asterisk in their place.
            /// </summary>
            public double SourceWaterOutTemperature;
            public double PlantWaterInTemperature;
            public double PlantWaterOutTemperature;
            /// <summary>
            /// A whole number: the calculator's value, or in cooling the full-load capacity times
            /// Load, truncated by the int cast.
            /// </summary>
            public int Capacity;
            public double COP_full;
            /// <summary>
            /// Efficiency at this point's load. It equals COP_full for full-load entries and is the
            /// basis of fcop for the heating part-load entries.
            /// </summary>
            public double COP_partial;
            public double Load = 1;
            public double CR = 1;
            public double PLR = 1;
            public double fcop = 1;
        }

        /// <summary>
        /// Shows only the Calculate button and routes its clicks to Calculate_Click. Control texts
        /// and choice lists are filled later in OnLoad.
        /// </summary>
        public TS11300_water()
        {
            InitializeComponent();

            ShowButtons = BottomButtons.Calculate;
            ClickedButton += Calculate_Click;
        }

        /// <summary>
        /// Fills texts, converters, choice lists and worker handlers, then calls base.OnLoad. The
        /// worker handlers must be attached before the first Calculate click, otherwise
        /// RunWorkerAsync would start with no DoWork and nothing would be computed.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Common.ApplyResourceToControl(ResourceManagers.UI, control_container);
            folderBrowse.Caption = LocMain.folderSelect_Desc;
            DescLabel.Text = Common.ResX(ResourceManagers.explainerTxt, "TS11300_desc", "it");
            calc_UnitCode.Text = LocMain.UnitCode;
            fileFormat.Caption = LocMain.CapacityCycler_FileFormat;

            calc_UnitModel.ItemChanged += UpdateModel;
            calc_UnitCode.ItemChanged += UpdateCode;

            // imposto il sistema di misura
            iSys.SetInternationalSystem();
            // Must come after SetInternationalSystem so that fDot picks up the international
            // settings. saveToOTHER does the same for its second converter.
            fDot.SetConversions(iSys);

            // file format
            fileFormat.Setup(new string[] { "*.XML", "*.XLSX (Excel)", "*.PDF (Acrobat)" }, new object[] { ".xml", ".xlsx", ".pdf" });

            // carico il catalogo per pompe di calore e refrigeratori
            calc_UnitModel.Setup(new string[] { valnoLio.Selection.calc_UnitModel_WaterReversible, valnoLio.Selection.calc_UnitModel_GasReversible, valnoLio.Selection.calc_UnitModel_cool, valnoLio.Selection.calc_UnitModel_heat, valnoLio.Selection.calc_UnitModel_poly },
                new object[] { "water_chiller", "water_heatpump", "water_coolingonly", "water_heatingonly", "water_multifunction" });

            // imposto il backgroundworker
            bWorker.WorkerReportsProgress = true;
            // Cancellation is enabled so that cancelAsyncButton_Click can call CancelAsync. DoWork
            // polls CancellationPending to honour the request.
            bWorker.WorkerSupportsCancellation = true;
            // DoWork runs on a thread-pool thread. ProgressChanged and RunWorkerCompleted are
            // raised on the UI thread, which is why those two handlers may touch pBar and show
            // message boxes.
            bWorker.DoWork += bWorker_DoWork;
            bWorker.ProgressChanged += bWorker_ProgressChanged;
            bWorker.RunWorkerCompleted += bWorker_RunWorkerCompleted;

            // Called last, so that the controls are fully set up before the base panel finishes
            // loading.
            base.OnLoad(e);
        }

        /// <summary>
        /// Runs when the family changes. It loads the catalog list for that family, keeps only the
        /// codes that IsSelectable accepts, sets the three mode flags and refills calc_UnitCode.
        /// The list name depends on IsFunzionario and is either UNITLIST_WITH-OOP or
        /// UNITLIST_NO-OOP.
        /// </summary>
        private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
        {
            string type = calc_UnitModel.SelectedValue.ToString();
            List<string> texts = new List<string>();
            List<string> values = new List<string>();
            DataTable dt = GetCatalogData("UNITLIST_" + (MySession.Current.User.IsFunzionario() ? "WITH" : "NO") + "-OOP", type);

            // When no table comes back, the method returns before touching the flags. hasCooling,
            // hasHeating and isWaterReversible then keep the previous family's values, and
            // calc_UnitCode keeps its old list.
            if (dt == null)
                return;

            foreach (DataRow dr in dt.Rows)
            {
                // Texts and values are added in pairs, so index k in both lists refers to the same
                // catalog row when calc_UnitCode maps its selection back to a code.
                if (IsSelectable(dr["Code"].ToString()))
                {
                    texts.Add(dr["FullName"].ToString());
                    values.Add(dr["Code"].ToString());
                }
            }

            // The flags are computed from the family value (the first column of the choice list
            // set up in OnLoad), not from the unit code. Adding a family therefore also means
            // adding it to these comparisons.
            hasHeating = (type == "water_chiller" || type == "water_heatpump" || type == "water_heatingonly" || type == "water_multifunction");
            hasCooling = (type == "water_chiller" || type == "water_heatpump" || type == "water_coolingonly" || type == "water_multifunction");
            isWaterReversible = type == "water_chiller";

            calc_UnitCode.Setup(texts.ToArray(), values.ToArray());
        }

        /// <summary>
        /// Replaces the configurator for the newly selected code. The previous one is disposed and
        /// the panel is cleared, so the panel hosts only one ConfigBuilder at a time.
        /// </summary>
        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            if (config != null)
                config.Dispose();

            config = new ConfigBuilder(calc_UnitCode.SelectedValue.ToString());
            // Users for whom IsFunzionario is true also see the hidden sizes of the unit in the
            // configurator.
            config.ShowHiddenSizes = MySession.Current.User.IsFunzionario();
            config.Dock = DockStyle.Top;

            panel_configurator.Controls.Clear();
            panel_configurator.Controls.Add(config);
        }

        /// <summary>
        /// Starts one calculation run. It marks the click as handled, ignores the SuperUser button,
        /// resets the log and result lists, checks the target folder and starts bWorker only when
        /// no run is in progress.
        /// </summary>
        private void Calculate_Click(object sender, ButtonsArgs e)
        {
            // il pulsante di calcola non funge da pulsante di salvataggio.
            e.handled = true;

            // The SuperUser button also arrives here, but it does not start a calculation.
            if (e.FiredButton == BottomButtons.SuperUser)
                return;

            // pulisco il log degli errori
            errorLog.Clear();
            // Cleared on the UI thread before the worker starts, so a new run never mixes its
            // points with those of a previous run.
            coolingData.Clear();
            heatingData.Clear();

            // controllo che la cartella
            if (!System.IO.Directory.Exists(folderBrowse.Text))
            {
                // Nothing is computed unless folderBrowse names an existing folder. The save
                // methods later combine this folder with the file name.
                MessageBox.Show(this, LocMain.folderSelect_Empty, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // faccio partire il background worker, ma solo se non ci sono altri processi attivi
            if (!bWorker.IsBusy)
            {
                // A new dialog is built for each run because the previous one was closed. It runs
                // in marquee mode; Maximum 10 only bounds the steps taken by ProgressChanged.
                pBar = new ProgressBarForm();
                pBar.Canceled += cancelAsyncButton_Click;
                pBar.ShowIndexes = false;
                pBar.IsMarquee = true;
                pBar.Value = 0;
                pBar.Maximum = 10;
                pBar.Message = LocMain.JS_PleaseWait;

                // The worker is started before ShowDialog. ShowDialog blocks this handler until
                // RunWorkerCompleted or the cancel handler closes the dialog, so any code placed
                // after it would run only once the dialog has closed.
                bWorker.RunWorkerAsync();

                pBar.ShowDialog(this);
            }
        }

        /// <summary>
        /// Requests cancellation and closes the dialog at once. DoWork honours the request only at
        /// its CancellationPending check; if it stops there it sets e.Cancel, and
        /// RunWorkerCompleted returns without saving.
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
        /// Worker-thread calculation. It copies the configuration through Invoke, creates the
        /// calculator, runs the cooling region and then the heating region on one shared
        /// sWWchiller, and appends OutputData entries to coolingData and heatingData. Any exception
        /// thrown here reaches RunWorkerCompleted as e.Error instead of ending the application.
        /// </summary>
        private void bWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            OutputData output_data;
            // Set from CanPartload after a calculator call. When it is true, part-load points are
            // derived with calculateCOP instead of being read from the calculator's part-load
            // rows.
            bool cannot_partload = false;

            bool isPolyvalent2plants = false;
            string unitCode = null;
            string unitSize = null;
            string unitCCode = null;

            // Controls and config belong to the UI thread, so their values are copied into locals
            // through a synchronous Invoke. Everything below works only on these copies.
            Invoke(new MethodInvoker(() => {
                unitCode = config.UnitCode;
                unitSize = config.GetKey("size");
                unitCCode = config.CommercialCode;

                // controllo se sto lavorando in modalità polivalente con 2 impianti
                isPolyvalent2plants = calc_UnitModel.SelectedValue.ToString() == "water_multifunction" && config.IsValue("plant_type", "2");
            }));

            // Cleared here rather than in Calculate_Click, so that each run starts its message
            // list inside the worker.
            calculationMessages.Clear();

            partLoad.WaterToWaterGridRow row;
            sWWchiller calc_data = new sWWchiller();
            // The class name is the unit code with every ".UE" removed, prefixed by
            // Selection.water_to_water. The object is dynamic, so Init, GetUnitData, CanPartload
            // and COOLING_GEO_WATER_OUT_MIN are bound at run time. A missing class or member
            // throws, and the run ends with e.Error.
            dynamic testCalculator = assembly.CreateInstance("Selection.water_to_water." + unitCode.Replace(".UE", ""));
            testCalculator.Init(unitCode, eSelectionType.normal_catalog, unitCCode);
            // For users for whom IsFunzionario is true, the calculator flag SkipStatusOnErrors is
            // set to true.
            testCalculator.SkipStatusOnErrors = MySession.Current.User.IsFunzionario();

            calc_data.UnitCode = unitCode;
            calc_data.UnitSize = unitSize;
            calc_data.CommercialCode = unitCCode;
            // The calculation rule comes from the session's whichEN14511 setting and travels with
            // calc_data into every GetUnitData call.
            calc_data.CalculationRule = MySession.Current.whichEN14511;

            #region 4.3.a
            // Cooling run. It sets the nominal point, builds four part-load rows, calls the
            // calculator once (plus once per row when part load is not supported) and turns each
            // row into a coolingData entry.
            if (hasCooling)
            {
                calc_data.Results.Cooling.ToDo = hasCooling;
                calc_data.Results.Cooling.OuterExchanger.InletTemperature = coolingFixedSourceInletValues[0];
                calc_data.Results.Cooling.OuterExchanger.ThermalStep = NominalStandardThermalStep;
                // The source side warms up in cooling: an inlet of 30 plus a step of 5 gives an
                // outlet of 35.
                calc_data.Results.Cooling.OuterExchanger.OutletTemperature = calc_data.Results.Cooling.OuterExchanger.InletTemperature + calc_data.Results.Cooling.OuterExchanger.ThermalStep;

                calc_data.Results.Cooling.InnerExchanger.InletTemperature = coolingWaterValues[0];
                calc_data.Results.Cooling.InnerExchanger.OutletTemperature = coolingWaterValues[1];
                calc_data.Results.Cooling.InnerExchanger.ThermalStep = NominalStandardThermalStep;

                // For every family except water_chiller, the heating exchangers also get a nominal
                // point here: plant 30 in and 35 out, source 5 in and 0 out. The same sWWchiller
                // therefore carries both modes into GetUnitData.
                if (!isWaterReversible)
                {
                    calc_data.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.ByTin;
                    calc_data.Results.Heating.InnerExchanger.OutletTemperature = heatingFixedPlantWaterValues[0];
                    calc_data.Results.Heating.InnerExchanger.ThermalStep = NominalStandardThermalStep;
                    calc_data.Results.Heating.InnerExchanger.InletTemperature = heatingFixedPlantWaterValues[0] - calc_data.Results.Heating.InnerExchanger.ThermalStep;

                    calc_data.Results.Heating.OuterExchanger.InletTemperature = heatingFixedSourceInValues[0];
                    calc_data.Results.Heating.OuterExchanger.ThermalStep = NominalStandardThermalStep;
                    calc_data.Results.Heating.OuterExchanger.OutletTemperature = heatingFixedSourceInValues[0] - calc_data.Results.Heating.OuterExchanger.ThermalStep;
                }

                // The only cancellation check in DoWork. A cancel request made after this point
                // does not stop the worker.
                if (bWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // creo le condizioni per il calcolo con HT fisso e parzializzazioni
                for (int i = 0; i < coolingFixedSourceInletValues.Length; i++)
                {
                    // Row i pairs source inlet coolingFixedSourceInletValues[i] with load
                    // loadPercentages[i], at the fixed plant outlet of 7 and step of 5, with
                    // weight 100.
                    row = new partLoad.WaterToWaterGridRow();
                    row.Weight = 100;
                    row.InnerWaterOut = coolingWaterValues[1];
                    row.InnerWaterDt = NominalStandardThermalStep;
                    row.Load = loadPercentages[i];

                    // The row inlet is raised when it would fall below the calculator's minimum.
                    // For example, with a minimum of 20 the inlet 18 fails the test (18+1 < 20)
                    // and the row gets 19; with a minimum of 19 it stays at 18.
                    if (coolingFixedSourceInletValues[i] + 1 < testCalculator.COOLING_GEO_WATER_OUT_MIN)
                        row.OuterWaterIn = testCalculator.COOLING_GEO_WATER_OUT_MIN - 1;
                    else
                        row.OuterWaterIn = coolingFixedSourceInletValues[i];

                    // Only the first row fixes a source-side step of 5; rows 1 to 3 get a step of
                    // 0. In the cannot_partload branch below, the outlet of those rows therefore
                    // equals their inlet.
                    row.OuterWaterDt = (i == 0) ? NominalStandardThermalStep : 0;

                    calc_data.Results.Cooling.PartLoadData.Add(row);
                }

                // For two-plant multifunction units, Recovery is set from Heating.DeepCopy()
                // before every calculator call, here and in the heating region.
                if (isPolyvalent2plants) // caso polivalente a 2 impianti
                    calc_data.Results.Recovery = calc_data.Results.Heating.DeepCopy();

                // invoco il calcolo
                testCalculator.GetUnitData(ref calc_data, true);

                // definisco se procedere con il calcolo parzializzato
                cannot_partload = !testCalculator.CanPartload();

                // prelevo i messaggi di calcolo per condizioni non standard
                if (calc_data.Messages.Count > 0)
                    calculationMessages.AddRange(calc_data.Messages.Where(m => !m.IsWarning && m.where == eCalcWhere.Cooling && m.message != eCalcMessages.CannotHandleLowVoltages).ToList());

                // elaboro i risultati
                for (int i = 0; i < calc_data.Results.Cooling.PartLoadData.Count; i++)
                {
                    // One entry per part-load row, in row order, so coolingData[i] matches
                    // loadPercentages[i].
                    output_data = new OutputData();
                    // The entry reports the grid inlet from the array, not the row's OuterWaterIn,
                    // which may have been raised to the calculator minimum.
                    output_data.SourceWaterInTemperature = coolingFixedSourceInletValues[i];

                    // Only the 100% point records the nominal source outlet and plant inlet. The
                    // table prints them as "30/35" and "12/7", and prints "*" for the missing
                    // values of the other points.
                    if (i == 0)
                    {
                        output_data.SourceWaterOutTemperature = calc_data.Results.Cooling.OuterExchanger.OutletTemperature;
                        output_data.PlantWaterInTemperature = calc_data.Results.Cooling.InnerExchanger.InletTemperature;
                    }

                    output_data.PlantWaterOutTemperature = calc_data.Results.Cooling.PartLoadData[i].InnerWaterOut;
                    // Integer load over 100: 75 becomes 0.75. Capacity and the inverter rule below
                    // both use this fraction.
                    output_data.Load = ((double)calc_data.Results.Cooling.PartLoadData[i].Load / 100);

                    // When the calculator cannot do part load, each point is recalculated at full
                    // load with that row's source outlet and then scaled: capacity by Load, and
                    // efficiency through calculateCOP with the row's integer load and the
                    // compressor count.
                    if (cannot_partload)
                    {
                        sWWchiller temp = calc_data.DeepCopy();
                        // A copy is used so that re-running at a single point does not alter
                        // calc_data's part-load rows, which the loop is still reading. The outlet
                        // is set from this row's own inlet plus this row's step.
                        temp.Results.Cooling.OuterExchanger.OutletTemperature = calc_data.Results.Cooling.PartLoadData[i].OuterWaterIn + calc_data.Results.Cooling.PartLoadData[i].OuterWaterDt;
                        testCalculator.GetUnitData(ref temp, true);

                        // Example: a full-load capacity of 100 at Load 0.75 gives (int)75.0 = 75.
                        // The cast drops any fraction, so 100.9 × 0.75 = 75.675 becomes 75.
                        output_data.Capacity = (int)(temp.Results.Cooling.Capacity * output_data.Load);
                        output_data.COP_full = temp.Results.Cooling.COP();
                        output_data.COP_partial = calculateCOP(temp.Results.Cooling.Capacity, temp.Results.Cooling.Power, calc_data.Results.Cooling.PartLoadData[i].Load, temp.GeneralData.CoolingCircuit.CompressorNumber, OperatingMode.Cooling);

                        // With an inverter driver, points at half load or more keep the full-load
                        // COP instead of the calculateCOP estimate. Of the four cooling points,
                        // only the 25% point keeps the estimate.
                        if (calc_data.GeneralData.CoolingCircuit.Driver == MotorDrivers.Inverter && output_data.Load >= 0.5)
                            output_data.COP_partial = output_data.COP_full;
                    }
                    else
                    {
                        // When part load is supported, capacity and EER come directly from the
                        // rows filled by the single GetUnitData call. Row 0 gives the full-load
                        // reference for every point.
                        output_data.Capacity = calc_data.Results.Cooling.PartLoadData[i].Capacity;
                        output_data.COP_full = calc_data.Results.Cooling.PartLoadData[0].EER;
                        output_data.COP_partial = calc_data.Results.Cooling.PartLoadData[i].EER;
                    }

                    // Cooling entries carry no CR or fcop values. saveToXML writes 0 for these
                    // attributes in part 3 regardless.
                    output_data.CR = 0;
                    output_data.fcop = 0;

                    coolingData.Add(output_data);
                }
            }
            #endregion

            #region 4.3.b
            // Heating run. It reuses calc_data with cooling switched off, runs the nine
            // source/plant combinations at full load and, for source index 1 only, makes one more
            // part-load call with four rows for each plant temperature.
            if (hasHeating)
            {
                // Holds the CR of the four heating part-load rows, recomputed for each plant
                // temperature from CRcoeff. Index 0 is always 1.
                double[] CROpVal = new double[CRcoeff.Length];

                // disattivo il calcolo in raffrescamento
                calc_data.Results.Cooling.ToDo = false;
                // Cooling is switched off and its rows are removed, so the heating calls below do
                // not recompute the cooling points.
                calc_data.Results.Cooling.PartLoadData.Clear();

                // attivo il calcolo in riscaldamento
                calc_data.Results.Heating.ToDo = true;

                // ciclo su tutte le temperature lato sorgente
                for (int i = 0; i < heatingFixedSourceInValues.Length; i++)
                {
                    // ciclo su tutte le temperature lato utenza
                    for (int j2 = 0; j2 < heatingFixedPlantWaterValues.Length; j2++)
                    {
                        // aggiorno il delta per la modalità richiesta
                        if (isWaterReversible)
                        {
                            // For water_chiller the roles are swapped. The outer exchanger is on
                            // the plant side (outlet fixed, for example 45 out and 40 in), and the
                            // inner exchanger is on the source side with the low step (for example
                            // 10 in and 7 out).
                            calc_data.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.ByTin;
                            calc_data.Results.Heating.OuterExchanger.OutletTemperature = heatingFixedPlantWaterValues[j2];
                            calc_data.Results.Heating.OuterExchanger.ThermalStep = NominalStandardThermalStep;
                            calc_data.Results.Heating.OuterExchanger.InletTemperature = heatingFixedPlantWaterValues[j2] - calc_data.Results.Heating.OuterExchanger.ThermalStep;

                            calc_data.Results.Heating.InnerExchanger.InletTemperature = heatingFixedSourceInValues[i];
                            calc_data.Results.Heating.InnerExchanger.ThermalStep = NominalLowThermalStep;
                            calc_data.Results.Heating.InnerExchanger.OutletTemperature = heatingFixedSourceInValues[i] - calc_data.Results.Heating.InnerExchanger.ThermalStep;
                        }
                        else
                        {
                            // override per modelli acqua-acqua con una sola temperatura fissa
                            // in questo caso la configurazione è sempre la seguente:
                            // - lato polo freddo: T_in, DT (nominale del catalogo)
                            // - lato polo caldo: T_out, DT (nominale del catalogo)

                            // potenza termica erogata
                            calc_data.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.ByTin;
                            // For the other families the inner exchanger is on the plant side (for
                            // example 45 out and 40 in, computed by inlet) and the outer exchanger
                            // is on the source side (for example 10 in and 7 out).
                            calc_data.Results.Heating.InnerExchanger.OutletTemperature = heatingFixedPlantWaterValues[j2];
                            calc_data.Results.Heating.InnerExchanger.ThermalStep = NominalStandardThermalStep;
                            calc_data.Results.Heating.InnerExchanger.InletTemperature = heatingFixedPlantWaterValues[j2] - calc_data.Results.Heating.InnerExchanger.ThermalStep;

                            calc_data.Results.Heating.OuterExchanger.InletTemperature = heatingFixedSourceInValues[i];
                            calc_data.Results.Heating.OuterExchanger.ThermalStep = NominalLowThermalStep;
                            calc_data.Results.Heating.OuterExchanger.OutletTemperature = heatingFixedSourceInValues[i] - calc_data.Results.Heating.OuterExchanger.ThermalStep;
                        }

                        // invalido i dati PLR e li azzero
                        calc_data.Results.Heating.PartLoadData.Clear();

                        // preparo l'oggetto contenente i dati da restituire
                        output_data = new OutputData();

                        // For water_chiller the source inlet is rebuilt as the inner outlet plus
                        // the step (7 + 3 = 10). This equals the grid value, so later lookups by
                        // heatingFixedSourceInValues still match.
                        if (isWaterReversible)
                        {
                            output_data.SourceWaterInTemperature = calc_data.Results.Heating.InnerExchanger.OutletTemperature + calc_data.Results.Heating.InnerExchanger.ThermalStep;
                            output_data.PlantWaterOutTemperature = calc_data.Results.Heating.OuterExchanger.OutletTemperature;
                        }
                        else
                        {
                            output_data.SourceWaterInTemperature = calc_data.Results.Heating.OuterExchanger.InletTemperature;
                            output_data.PlantWaterOutTemperature = calc_data.Results.Heating.InnerExchanger.OutletTemperature;
                        }
                        // The full-load entry keeps Load 1 and the default CR 1. These are the
                        // keys that the full-load lookup below and the first table in saveToOTHER
                        // search for.
                        output_data.Load = 1;

                        if (isPolyvalent2plants) // caso polivalente a 2 impianti
                            calc_data.Results.Recovery = calc_data.Results.Heating.DeepCopy();

                        // invoco il calcolo
                        testCalculator.GetUnitData(ref calc_data, true);

                        // prelevo i messaggi di calcolo per condizioni non standard
                        if (calc_data.Messages.Count > 0)
                            calculationMessages.AddRange(calc_data.Messages.Where(m => !m.IsWarning && m.where == eCalcWhere.Heating && m.message != eCalcMessages.CannotHandleLowVoltages).ToList());

                        // calcolo il valore a pieno carico
                        if (!calc_data.Messages.Any(m => m.where == eCalcWhere.Heating && m.message == eCalcMessages.CannotHandleLowVoltages))
                        {
                            // For two-plant multifunction units, capacity and COP are read from
                            // JollyData instead of Heating.
                            if (isPolyvalent2plants)
                            {
                                output_data.Capacity = calc_data.Results.JollyData.Capacity;
                                output_data.COP_full = calc_data.Results.JollyData.COP();
                            }
                            else
                            {
                                output_data.Capacity = calc_data.Results.Heating.Capacity;
                                output_data.COP_full = calc_data.Results.Heating.COP();
                            }

                            // At full load the partial COP equals the full COP, and the PLR is
                            // CRcoeff[0], 0.88.
                            output_data.COP_partial = output_data.COP_full;
                            output_data.PLR = CRcoeff[0];

                            // assegno il valore a pieno carico alla lista di uscita
                            heatingData.Add(output_data);

                            // definisco se procedere con il calcolo parzializzato
                            if (i == heatingSourceIndexForPartLoad)
                            {
                                // calcolo l'opvalues
                                for (int j = 0; j < CRcoeff.Length; j++)
                                {
                                    // Example: 0.54 × 1.130434783 ≈ 0.6104, rounded to 0.61; 0.35
                                    // gives 0.40 and 0.15 gives 0.17. CROpVal is therefore 1,
                                    // 0.61, 0.40, 0.17.
                                    CROpVal[j] = (j == 0) ? 1 : Math.Round(CRcoeff[j] * 1.130434783, 2);
                                }

                                // The part-load rows are rebuilt from scratch for each plant
                                // temperature, so rows from the previous j2 never reach the
                                // calculator.
                                calc_data.Results.Heating.PartLoadData.Clear();

                                for (int j = 0; j < CRcoeff.Length; j++)
                                {
                                    // Four rows, one for each CRcoeff element. Row 0 is the 100%
                                    // reference, and the loop that reads the results below skips
                                    // it.
                                    row = new partLoad.WaterToWaterGridRow();
                                    row.Weight = 100;

                                    if (isWaterReversible)
                                    {
                                        row.InnerWaterIn = heatingFixedSourceInValues[heatingSourceIndexForPartLoad];
                                        row.InnerWaterDt = NominalLowThermalStep;
                                        // For water_chiller, only row 0 fixes the source outlet
                                        // (10 − 3 = 7); the other rows get NaN there. OuterWaterIn
                                        // is set to 0 on every row, as the inline note says it has
                                        // to be computed.
                                        row.InnerWaterOut = (j == 0) ? heatingFixedSourceInValues[heatingSourceIndexForPartLoad] - row.InnerWaterDt : double.NaN;

                                        row.OuterWaterOut = heatingFixedPlantWaterValues[j2];
                                        row.OuterWaterDt = NominalStandardThermalStep;
                                        row.OuterWaterIn = 0;   // deve venir calcolata!
                                    }
                                    else
                                    {
                                        // For the other families, every row fixes the plant outlet
                                        // at the current plant temperature and the source at 10 in
                                        // and 7 out.
                                        row.InnerWaterOut = heatingFixedPlantWaterValues[j2];
                                        row.InnerWaterDt = NominalStandardThermalStep;
                                        row.OuterWaterIn = heatingFixedSourceInValues[heatingSourceIndexForPartLoad];
                                        row.OuterWaterDt = NominalLowThermalStep;
                                        row.OuterWaterOut = row.OuterWaterIn - row.OuterWaterDt;
                                    }

                                    // Loads of 100, then (int)(0.61 × 100) = 61, then 40 and 17
                                    // percent.
                                    row.Load = (j == 0) ? 100 : (int)(CROpVal[j] * 100);

                                    calc_data.Results.Heating.PartLoadData.Add(row);
                                }

                                // Before the part-load call, the exchangers are set again to
                                // source index 1 and the current plant temperature j2, with ByTin
                                // on both sides.
                                if (isWaterReversible)
                                {
                                    calc_data.Results.Heating.OuterExchanger.OutletTemperature = heatingFixedPlantWaterValues[j2];
                                    calc_data.Results.Heating.OuterExchanger.ThermalStep = NominalStandardThermalStep;
                                    calc_data.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.ByTin;

                                    calc_data.Results.Heating.InnerExchanger.OutletTemperature = heatingFixedSourceInValues[heatingSourceIndexForPartLoad] - NominalLowThermalStep;
                                    calc_data.Results.Heating.InnerExchanger.ThermalStep = NominalLowThermalStep;

                                    calc_data.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.ByTin;
                                }
                                else
                                {
                                    calc_data.Results.Heating.OuterExchanger.OutletTemperature = heatingFixedSourceInValues[heatingSourceIndexForPartLoad] - NominalLowThermalStep;
                                    calc_data.Results.Heating.OuterExchanger.ThermalStep = NominalLowThermalStep;
                                    calc_data.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.ByTin;

                                    calc_data.Results.Heating.InnerExchanger.OutletTemperature = heatingFixedPlantWaterValues[j2];
                                    calc_data.Results.Heating.InnerExchanger.ThermalStep = NominalStandardThermalStep;
                                    calc_data.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.ByTin;
                                }

                                if (isPolyvalent2plants) // caso polivalente a 2 impianti
                                    calc_data.Results.Recovery = calc_data.Results.Heating.DeepCopy();

                                // invoco il calcolo
                                testCalculator.GetUnitData(ref calc_data, true);

                                // verifico che non siano apparse condizioni non gestite
                                if (!calc_data.Messages.Any(m => m.where == eCalcWhere.Heating && m.message == eCalcMessages.CannotHandleLowVoltages))
                                {
                                    // definisco se procedere con il calcolo parzializzato
                                    cannot_partload = !testCalculator.CanPartload();

                                    // Starts at 1 because the 100% point of this plant temperature
                                    // was already added as the full-load entry above.
                                    for (int j = 1; j < calc_data.Results.Heating.PartLoadData.Count; j++)
                                    {
                                        output_data = new OutputData();
                                        // Integer row load over 100: 61 becomes 0.61.
                                        output_data.Load = ((double)calc_data.Results.Heating.PartLoadData[j].Load / 100);

                                        if (isWaterReversible)
                                        {
                                            // For water_chiller the temperatures come from the
                                            // rows' inner inlet and outer outlet, which are the
                                            // source and plant sides in this mode.
                                            output_data.SourceWaterInTemperature = calc_data.Results.Heating.PartLoadData[j].InnerWaterIn;
                                            output_data.PlantWaterOutTemperature = calc_data.Results.Heating.PartLoadData[j].OuterWaterOut;

                                        }
                                        else if (isPolyvalent2plants) // caso polivalente a 2 impianti
                                        {
                                            // Two-plant multifunction units take Load and
                                            // temperatures from the JollyData rows, overwriting
                                            // the Load read from Heating just above.
                                            output_data.Load = ((double)calc_data.Results.JollyData.PartLoadData[j].Load / 100);
                                            output_data.SourceWaterInTemperature = calc_data.Results.JollyData.PartLoadData[j].OuterWaterIn;
                                            output_data.PlantWaterOutTemperature = calc_data.Results.JollyData.PartLoadData[j].InnerWaterOut;
                                        }
                                        else
                                        {
                                            output_data.SourceWaterInTemperature = calc_data.Results.Heating.PartLoadData[j].OuterWaterIn;
                                            output_data.PlantWaterOutTemperature = calc_data.Results.Heating.PartLoadData[j].InnerWaterOut;

                                        }

                                        if (isPolyvalent2plants)
                                        {
                                            if (cannot_partload)
                                            {
                                                // assegno ora le capacità (sulla base dei dati a pieno carico e al reale COP)
                                                output_data.Capacity = calc_data.Results.JollyData.Capacity;
                                                output_data.COP_full = calc_data.Results.JollyData.COP();
                                                // The part-load COP is estimated from JollyData
                                                // full-load capacity and power in HeatPump mode. In
                                                // this branch no inverter rule is applied.
                                                output_data.COP_partial = calculateCOP(calc_data.Results.JollyData.Capacity, calc_data.Results.JollyData.Power, calc_data.Results.JollyData.PartLoadData[j].Load, calc_data.GeneralData.CoolingCircuit.CompressorNumber, OperatingMode.HeatPump);
                                            }
                                            else
                                            {
                                                // cerco l'indice della prestazione a pieno carico
                                                OutputData fullLoadPoint = heatingData.Where(o => o.SourceWaterInTemperature == heatingFixedSourceInValues[heatingSourceIndexForPartLoad] && o.PlantWaterOutTemperature == heatingFixedPlantWaterValues[j2] && o.Load == 1).ToArray()[0];

                                                // assegno ora le capacità (sulla base dei dati a pieno carico e al reale COP)
                                                output_data.Capacity = fullLoadPoint.Capacity;
                                                // fullLoadPoint is the entry added above for source
                                                // 10 and this plant temperature. If no entry
                                                // matched, ToArray()[0] would throw and the run
                                                // would end with e.Error.
                                                output_data.COP_full = fullLoadPoint.COP_full;
                                                output_data.COP_partial = calc_data.Results.JollyData.PartLoadData[j].EER;
                                            }
                                        }
                                        else
                                        {
                                            if (cannot_partload)
                                            {
                                                // assegno ora le capacità (sulla base dei dati a pieno carico e al reale COP)
                                                output_data.Capacity = calc_data.Results.Heating.Capacity;
                                                output_data.COP_full = calc_data.Results.Heating.COP();
                                                // The same estimate as in cooling, but using the
                                                // heating tables of calculateCOP and the Heating
                                                // full-load capacity and power.
                                                output_data.COP_partial = calculateCOP(calc_data.Results.Heating.Capacity, calc_data.Results.Heating.Power, calc_data.Results.Heating.PartLoadData[j].Load, calc_data.GeneralData.CoolingCircuit.CompressorNumber, OperatingMode.HeatPump);

                                                // With an inverter driver, the 61% point keeps the
                                                // full-load COP; the 40% and 17% points keep the
                                                // estimate.
                                                if (calc_data.GeneralData.CoolingCircuit.Driver == MotorDrivers.Inverter && output_data.Load >= 0.5)
                                                    output_data.COP_partial = output_data.COP_full;
                                            }
                                            else
                                            {
                                                // cerco l'indice della prestazione a pieno carico
                                                OutputData fullLoadPoint = heatingData.Where(o => o.SourceWaterInTemperature == heatingFixedSourceInValues[heatingSourceIndexForPartLoad] && o.PlantWaterOutTemperature == heatingFixedPlantWaterValues[j2] && o.Load == 1).ToArray()[0];

                                                // assegno ora le capacità (sulla base dei dati a pieno carico e al reale COP)
                                                output_data.Capacity = fullLoadPoint.Capacity;
                                                output_data.COP_full = fullLoadPoint.COP_full;
                                                output_data.COP_partial = calc_data.Results.Heating.PartLoadData[j].EER;
                                            }
                                        }

                                        // Example: a partial COP of 4.2 over a full COP of 4.0
                                        // gives an fcop of 1.05. CR is 0.61, 0.40 or 0.17, and PLR
                                        // is 0.54, 0.35 or 0.15.
                                        output_data.CR = CROpVal[j];
                                        output_data.PLR = CRcoeff[j];
                                        output_data.fcop = Math.Round(output_data.COP_partial / output_data.COP_full, 2);

                                        // assegno il valore parzializzato alla lista di uscita
                                        heatingData.Add(output_data);
                                    }
                                }
                                else
                                {
                                    // When the part-load call reports CannotHandleLowVoltages, one
                                    // entry with CR 0.1, zero capacity and default temperatures is
                                    // added. Its zero capacity makes every writer print 0 for plr,
                                    // cr and fcop, and saveToOTHER's full-load and part-load
                                    // filters exclude it.
                                    heatingData.Add(new OutputData { CR = .1 });
                                }
                            }
                        }
                        else
                        {
                            // When the full-load call reports CannotHandleLowVoltages, the entry
                            // keeps only its temperatures, Load 1 and CR 1, with zero capacity and
                            // COP. It still fills its cell in the full-load table, showing 0.00.
                            heatingData.Add(output_data);
                        }
                    }
                }
            }
            #endregion

            // controllo se ci sono degli errori generici
            if (calc_data.Messages.Count > 0)
            {
                // Only general errors (neither cooling nor heating), excluding warnings and the
                // low-voltage message, are added here.
                calculationMessages.AddRange(calc_data.Messages.Where(m => !m.IsWarning && m.where != eCalcWhere.Cooling && m.where != eCalcWhere.Heating && m.message != eCalcMessages.CannotHandleLowVoltages).ToList());
            }
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call and advances the dialog by one step.
        /// </summary>
        private void bWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pBar.PerformStep();
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends. It closes the dialog, stops on an error, a
        /// cancellation, no data or (for most users) calculation messages, and otherwise saves the
        /// file and reports the outcome.
        /// </summary>
        private void bWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The dialog is closed first so that the message boxes below are not covered by it.
            pBar.Close();

            // An exception thrown in DoWork arrives here. Its message is appended to the
            // no-selection text, and no file is written.
            if (e.Error != null)
            {
                MessageBox.Show(this, valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine + e.Error.Message, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Set only when DoWork stopped at its CancellationPending check. Nothing is written in
            // that case.
            if (e.Cancelled)
                return;

            // elimino eventuali doppioni
            calculationMessages = calculationMessages.GroupBy(m => new { m.where, m.message }).Select(o => o.First()).ToList();

            // Both lists empty means neither section produced an entry, for example when no mode
            // flag was set.
            if (coolingData.Count == 0 && heatingData.Count == 0)
            {
                MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            else
            {
                // For users for whom IsFunzionario is false, any remaining calculation message
                // stops the save. The other users continue, and the messages are shown with the
                // completion notice at the end.
                if (calculationMessages.Count > 0 && !MySession.Current.User.IsFunzionario())
                {
                    MessageBox.Show(this, valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine +
                            String.Join(Environment.NewLine, Common.GetErrorText(calculationMessages).ToArray()), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }

            // Number of file names that saveToXML logged, read back from the last errorLog entry.
            int wrongCount = 0;
            List<string> filesWithErrors = new List<string>();

            // The fileFormat items are ordered XML, Excel, PDF, so index 0 goes to saveToXML and 1
            // or 2 go to saveToOTHER.
            if (fileFormat.SelectedIndex == 0)
            {
                if (!saveToXML())
                {
                    filesWithErrors.Add(LocMain.CapacityCycler_SaveError);

                    // Example: errorLog ["a.xml", "1"] gives wrongCount 1. The "1" is removed,
                    // "a.xml" is copied into filesWithErrors, and then it too is removed, leaving
                    // only the entries that were there before the save.
                    wrongCount = Int32.Parse(errorLog.Last());

                    // tolgo l'elemento fittizio aggiunto per il calcolo del count
                    errorLog.RemoveAt(errorLog.Count - 1);

                    for (int i = errorLog.Count - wrongCount; i < errorLog.Count; i++)
                        filesWithErrors.Add(errorLog[i]);

                    errorLog.RemoveRange(errorLog.Count - wrongCount, wrongCount);
                }
            }
            else
            {
                // saveToOTHER logs only the file name, so on failure the last entry is that name
                // and is moved into the message.
                if (!saveToOTHER())
                {
                    filesWithErrors.Add(LocMain.CapacityCycler_SaveError);
                    filesWithErrors.Add(errorLog.Last());

                    errorLog.RemoveAt(errorLog.Count - 1);
                }
            }

            // Entries still in errorLog after the save entries were removed are listed under the
            // configuration-error heading.
            if (errorLog.Count > 0)
            {
                if (filesWithErrors.Count > 0)
                {
                    // Two empty lines separate the save failures from the configuration errors
                    // when both are present.
                    filesWithErrors.Add("");
                    filesWithErrors.Add("");
                }

                filesWithErrors.Add(LocMain.CapacityCycler_ConfigError);
                filesWithErrors.AddRange(errorLog);
            }

            // Any failure shows the combined list and skips the completion message.
            if (filesWithErrors.Count > 0)
            {
                MessageBox.Show(this, String.Join("\n", filesWithErrors.ToArray()), LocMain.CapacityCycler, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Only users for whom IsFunzionario is true can reach here with messages still
            // present. They get the completion notice followed by the message texts.
            if (MySession.Current.User.IsFunzionario() && calculationMessages.Count > 0)
            {
                string errors = String.Join(Environment.NewLine, Common.GetErrorText(calculationMessages).ToArray());
                MessageBox.Show(this, LocMain.CapacityCycler_SaveCompleted + "\n\nAttenzione! I seguenti errori sono occorsi nel calcolo:\n\n" + errors, LocMain.CapacityCycler, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                MessageBox.Show(this, LocMain.CapacityCycler_SaveCompleted, LocMain.CapacityCycler);
            }
        }

        #region Funzioni Private di Calcolo
        /// <summary>
        /// Estimates part-load COP from full-load capacity and power. It picks a line segment by
        /// mode, compressor count and integer load percent, interpolates the divisor percent on it,
        /// and on the lowest segment multiplies by rp. It returns 0 when capacity or power is 0,
        /// when load is outside 0 to 100, or when the compressor count is outside 1 to 4.
        /// </summary>
        private double calculateCOP(int capacity, int power, int load, int compressorNumber, OperatingMode mode)
        {
            if (capacity == 0 || power == 0 || load < 0 || load > 100 || compressorNumber < 1 || compressorNumber > 4)
                return 0;

            // valuto la quantità di acqua di ricircolo
            double rp = (load / 100d) / (0.9 * (load / 100d) + (1 - 0.9));

            // inizializzo il valore delle variabili da ricercare
            bool use_OneMinus;
            // rp above is L / (0.9·L + 0.1) with L the load fraction. Load 100 gives 1, load 50
            // gives 0.5 / 0.55 ≈ 0.909, and load 25 gives 0.25 / 0.325 ≈ 0.769. It only affects
            // the result when use_OneMinus is true.
            int x1, x2;
            int yX1, yX2;
            int dX, dY;
            double IIxDx;
            double load_Diff;
            double II;
            double valI;
            double valII;

            // calcolo il COP
            if (mode == OperatingMode.Cooling)
            {
                // Each case picks the segment from (x1, yX1) to (x2, yX2) that contains load. x is
                // the load percent and y the percent used in the divisor. Upper segments leave
                // use_OneMinus false; the lowest, ending at (0, 0), turns on the rp factor.
                switch (compressorNumber)
                {
                    case 4:
                        if (load >= 75)
                        {
                            x1 = 100; x2 = 75;
                            yX1 = 100; yX2 = 70;
                            use_OneMinus = false;
                        }
                        else if (load >= 50)
                        {
                            x1 = 75; x2 = 50;
                            yX1 = 70; yX2 = 45;
                            use_OneMinus = false;
                        }
                        else if (load >= 25)
                        {
                            x1 = 50; x2 = 25;
                            yX1 = 45; yX2 = 20;
                            use_OneMinus = false;
                        }
                        else
                        {
                            x1 = 25; x2 = 0;
                            yX1 = 20; yX2 = 0;
                            use_OneMinus = true;
                        }
                        break;
                    case 3:
                        if (load >= 75)
                        {
                            x1 = 100; x2 = 75;
                            yX1 = 100; yX2 = 65;
                            use_OneMinus = false;
                        }
                        else if (load >= 40)
                        {
                            x1 = 75; x2 = 40;
                            yX1 = 65; yX2 = 30;
                            use_OneMinus = false;
                        }
                        else
                        {
                            x1 = 40; x2 = 0;
                            yX1 = 30; yX2 = 0;
                            use_OneMinus = true;
                        }
                        break;
                    case 2:
                        if (load >= 55)
                        {
                            x1 = 100; x2 = 55;
                            yX1 = 100; yX2 = 45;
                            use_OneMinus = false;
                        }
                        else
                        {
                            x1 = 55; x2 = 0;
                            yX1 = 45; yX2 = 0;
                            use_OneMinus = true;
                        }
                        break;
                    // A single compressor (the guard only lets 1 through to here) uses the line
                    // from (100, 100) to (0, 0). valII then equals valI, and only rp changes the
                    // ratio.
                    default:
                        x1 = 100; x2 = 0;
                        yX1 = 100; yX2 = 0;
                        use_OneMinus = true;
                        break;
                }
            }
            else
            {
                // The heating table has the same shape as the cooling one, but with lower
                // breakpoints: 73, 48 and 23 for four compressors, 70 and 35 for three, and 50 for
                // two.
                switch (compressorNumber)
                {
                    case 4:
                        if (load >= 73)
                        {
                            x1 = 100; x2 = 73;
                            yX1 = 100; yX2 = 70;
                            use_OneMinus = false;
                        }
                        else if (load >= 48)
                        {
                            // Example with four compressors and load 60: dX = 48 − 75 = −27, dY =
                            // −25, slope ≈ 0.926, load_Diff = −15, II ≈ −13.9, so valII ≈ 0.561.
                            x1 = 75; x2 = 48;
                            yX1 = 70; yX2 = 45;
                            use_OneMinus = false;
                        }
                        else if (load >= 23)
                        {
                            x1 = 50; x2 = 23;
                            yX1 = 45; yX2 = 20;
                            use_OneMinus = false;
                        }
                        else
                        {
                            x1 = 23; x2 = 0;
                            yX1 = 20; yX2 = 0;
                            use_OneMinus = true;
                        }
                        break;
                    case 3:
                        if (load >= 70)
                        {
                            x1 = 100; x2 = 70;
                            yX1 = 100; yX2 = 65;
                            use_OneMinus = false;
                        }
                        else if (load >= 35)
                        {
                            x1 = 75; x2 = 35;
                            yX1 = 65; yX2 = 30;
                            use_OneMinus = false;
                        }
                        else
                        {
                            x1 = 35; x2 = 0;
                            yX1 = 30; yX2 = 0;
                            use_OneMinus = true;
                        }
                        break;
                    case 2:
                        if (load >= 50)
                        {
                            x1 = 100; x2 = 50;
                            yX1 = 100; yX2 = 45;
                            use_OneMinus = false;
                        }
                        else
                        {
                            x1 = 50; x2 = 0;
                            yX1 = 45; yX2 = 0;
                            use_OneMinus = true;
                        }
                        break;
                    default:
                        x1 = 100; x2 = 0;
                        yX1 = 100; yX2 = 0;
                        use_OneMinus = true;
                        break;
                }
            }

            // Linear interpolation. Cooling, four compressors, load 60: x1 = 75, x2 = 50, yX1 =
            // 70, yX2 = 45, so the slope is 1, load_Diff is −15, II is −15, valI is 0.6 and valII
            // is 0.55.
            dX = x2 - x1;
            dY = yX2 - yX1;
            IIxDx = (double)dY / (double)dX;
            load_Diff = load - x1;
            II = IIxDx * load_Diff;

            valI = load / 100d;
            valII = (yX1 + II) / 100;

            // Capacity 100, power 25, cooling, four compressors, load 60 gives 60 / 13.75 ≈ 4.36.
            // With one compressor at load 25 it gives 25 / 6.25 × 0.769 ≈ 3.08.
            return capacity * valI / (power * valII) * ((use_OneMinus) ? rp : 1);
        }
        #endregion

        #region Funzioni private di salvataggio
        /// <summary>
        /// Writes one XML file named from a fixed prefix and the commercial code, with '\' and '/'
        /// replaced by '-' so the code cannot add folders to the path. Cooling entries become
        /// performance elements with part 3 and heating entries with part 4, in list order. It
        /// returns true on success; on failure it logs the file name and then the count.
        /// </summary>
        private bool saveToXML()
        {
            string file_name;

            int error_Count = 0;
            System.Text.StringBuilder sb;
            // InvariantInfo makes every {0:0.00} use a dot as decimal separator, whatever the
            // machine culture.
            System.IFormatProvider format_provider = System.Globalization.NumberFormatInfo.InvariantInfo;

            // CASO TS11300_water
            file_name = "ALDENEX_" + config.CommercialCode.Replace('\\', '-').Replace('/', '-') + "_UNI-TS11300.xml";

            sb = new System.Text.StringBuilder(string.Empty);

            sb.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.AppendLine(string.Format("<TS11300 revision=\"1.0\" commercialCode=\"{0}\" product=\"{1}\" version=\"{2}\" company=\"{3}\">", config.CommercialCode, Common.ApplicationInfo.ProductName, Common.ApplicationInfo.ProductVersion, Common.ApplicationInfo.CompanyName));

            // riporto i dati di raffreddamento
            foreach (OutputData data in coolingData)
            {
                sb.Append("\t<performance part=\"3\" ");

                // Each value passes through fDot so the file uses the measure system set in
                // OnLoad. Value is read immediately, before the next Convert.
                fDot.Convert(data.SourceWaterInTemperature, FloatingDot.Units.Temperature);
                sb.Append(string.Format(format_provider, "sourceInTemperature=\"{0:0.00}\" ", fDot.Value));

                // caso water-water
                fDot.Convert(data.PlantWaterOutTemperature, FloatingDot.Units.Temperature);
                sb.Append(string.Format(format_provider, "plantOutTemperature=\"{0:0.00}\" ", fDot.Value));

                // Cooling entries always get plr, cr and fcop of 0, whatever their fields hold.
                sb.Append(string.Format(format_provider, "plr=\"{0:0.00}\" ", 0));

                // Capacity is an int and is converted as a power. Efficiencies use Units.None.
                fDot.Convert(data.Capacity, FloatingDot.Units.Power);
                sb.Append(string.Format(format_provider, "capacity=\"{0:0.00}\" ", fDot.Value));

                fDot.Convert(data.COP_full, FloatingDot.Units.None);
                sb.Append(string.Format(format_provider, "efficiency_full=\"{0:0.00}\" ", fDot.Value));

                fDot.Convert(data.COP_partial, FloatingDot.Units.None);
                sb.Append(string.Format(format_provider, "efficiency_partial=\"{0:0.00}\" ", fDot.Value));

                sb.Append(string.Format(format_provider, "cr=\"{0:0.00}\" ", 0));
                sb.Append(string.Format(format_provider, "fcop=\"{0:0.00}\" ", 0));
                sb.AppendLine(" />");
            }

            // riporto i dati di riscaldamento
            foreach (OutputData data in heatingData)
            {
                sb.Append("\t<performance part=\"4\" ");

                fDot.Convert(data.SourceWaterInTemperature, FloatingDot.Units.Temperature);
                sb.Append(string.Format(format_provider, "sourceInTemperature=\"{0:0.00}\" ", fDot.Value));

                // caso water-water
                fDot.Convert(data.PlantWaterOutTemperature, FloatingDot.Units.Temperature);
                sb.Append(string.Format(format_provider, "plantOutTemperature=\"{0:0.00}\" ", fDot.Value));

                // A zero capacity forces plr, cr and fcop to 0. This covers the entries added for
                // CannotHandleLowVoltages in DoWork.
                sb.Append(string.Format(format_provider, "plr=\"{0:0.00}\" ", (data.Capacity == 0) ? 0 : data.PLR));

                fDot.Convert(data.Capacity, FloatingDot.Units.Power);
                sb.Append(string.Format(format_provider, "capacity=\"{0:0.00}\" ", fDot.Value));

                fDot.Convert(data.COP_full, FloatingDot.Units.None);
                sb.Append(string.Format(format_provider, "efficiency_full=\"{0:0.00}\" ", fDot.Value));

                fDot.Convert(data.COP_partial, FloatingDot.Units.None);
                sb.Append(string.Format(format_provider, "efficiency_partial=\"{0:0.00}\" ", fDot.Value));

                sb.Append(string.Format(format_provider, "cr=\"{0:0.00}\" ", (data.Capacity == 0) ? 0 : data.CR));
                sb.Append(string.Format(format_provider, "fcop=\"{0:0.00}\" ", (data.Capacity == 0) ? 0 : data.fcop));
                sb.AppendLine(" />");
            }

            sb.AppendLine("</TS11300>");

            // scrivo il testo in formato XML
            try
            {
                // Any exception from writing, such as a missing folder or a denied write, is
                // caught. The name is logged and the failure is counted.
                System.IO.File.WriteAllText(System.IO.Path.Combine(folderBrowse.Text, file_name), sb.ToString());
            }
            catch (Exception err)
            {
                // The name goes into errorLog, which RunWorkerCompleted later reads.
                errorLog.Add(file_name); error_Count++;

                Logger.WriteLine("TS11300 -> error saving file: " + err.Message, true);
            }

            if (error_Count == 0)
                return true;

            // The count is appended as the last entry. RunWorkerCompleted parses it with
            // Int32.Parse, so it must be the final entry written before returning.
            errorLog.Add(error_Count.ToString());
            return false;
        }

        /// <summary>
        /// Builds a PageDocument with a heading, a cooling table, a full-load heating table and one
        /// part-load table per plant temperature, then saves it as Excel (index 1) or PDF (index
        /// 2). The tables read coolingData and heatingData by position and by their Load, CR and
        /// temperature fields, so they depend on the order and keys produced by DoWork. It returns
        /// false and logs the file name when saving fails.
        /// </summary>
        private bool saveToOTHER()
        {
            bool res = false;

            string file_name;
            List<Color> rowsColor = new List<Color> { Color.White, Color.WhiteSmoke };
            int currentColor = 0;
            PageDocument.Document doc = new PageDocument.Document();
            PageDocument.Document.Table tab;
            PageDocument.Document.TableRow row;
            // A second converter, so that two converted values can share one cell ("in/out")
            // without one overwriting the other's Value.
            FloatingDot fDot2 = new FloatingDot();

            fDot2.SetConversions(iSys);

            // imposto la pagina
            doc.PrintHeaderAndFooter = true;
            doc.PrintPageNumbers = true;

            // imposto il nome del file
            file_name = "ALDENEX_" + config.CommercialCode.Replace('\\', '-').Replace('/', '-') + "_UNI-TS11300";
            // The extension comes from the selected item's value, ".xlsx" or ".pdf".
            file_name += fileFormat.ItemState(fileFormat.SelectedIndex).Item2.ToString();

            // imposto le proprietà del foglio EXCEL file
            doc.Add(new PageDocument.Document.Paragraph(Common.ApplicationInfo.CompanyName + " " + Common.ApplicationInfo.ProductName, PageDocument.Document.TextFormat.Bold, 1.4f));
            doc.Add(new PageDocument.Document.NewLine());
            doc.Add(new PageDocument.Document.Paragraph(Common.ResX(ResourceManagers.explainerTxt, "TS11300_desc", "it")));
            doc.Add(new PageDocument.Document.NewLine());
            doc.Add(new PageDocument.Document.NewLine());
            doc.Add(new PageDocument.Document.Paragraph("Modello: " + config.CommercialCode, PageDocument.Document.TextFormat.Bold, 1.2f));
            doc.Add(new PageDocument.Document.NewLine());
            doc.Add(new PageDocument.Document.NewLine());
            // Columns data1 to data4 follow coolingData[0] to [3], which are the 100, 75, 50 and
            // 25 percent points built in DoWork.
            if (hasCooling)
            {
                doc.Add(new PageDocument.Document.Paragraph("Parte 3 (raffreddamento)", PageDocument.Document.TextFormat.Bold, 1.2f));

                // imposto le proprietà della tabella
                tab = new PageDocument.Document.Table();
                tab.AlternateRows = true;
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 12, StringAlignment.Near));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("symbol", 5, StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("data1", 10, StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("data2", 10, StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("data3", 10, StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("data4", 10, StringAlignment.Center));

                // temperatura acqua in ingresso
                row = tab.NewRow();
                row[0].Cell.Add("Temperatura dell'acqua in ingresso lato sorgente");
                row[1].Cell.Add("°C");
                fDot.Convert(coolingData[0].SourceWaterInTemperature, FloatingDot.Units.Temperature);
                fDot2.Convert(coolingData[0].SourceWaterOutTemperature, FloatingDot.Units.Temperature);
                row[2].Cell.Add(string.Format("{0:0}/{1:0}", fDot.Value, fDot2.Value));
                fDot.Convert(coolingData[1].SourceWaterInTemperature, FloatingDot.Units.Temperature);
                row[3].Cell.Add(string.Format("{0:0}/*", fDot.Value));
                fDot.Convert(coolingData[2].SourceWaterInTemperature, FloatingDot.Units.Temperature);
                row[4].Cell.Add(string.Format("{0:0}/*", fDot.Value));
                fDot.Convert(coolingData[3].SourceWaterInTemperature, FloatingDot.Units.Temperature);
                row[5].Cell.Add(string.Format("{0:0}/*", fDot.Value));
                tab.Rows.Add(row);

                // temperatura acqua in uscita
                row = tab.NewRow();               
                row[0].Cell.Add("Temperatura dell'acqua in uscita lato impianto");
                row[1].Cell.Add("°C");
                fDot2.Convert(coolingData[0].PlantWaterInTemperature, FloatingDot.Units.Temperature);
                fDot.Convert(coolingData[0].PlantWaterOutTemperature, FloatingDot.Units.Temperature);
                row[2].Cell.Add(string.Format("{0:0}/{1:0}", fDot2.Value, fDot.Value));
                fDot.Convert(coolingData[1].PlantWaterOutTemperature, FloatingDot.Units.Temperature);
                row[3].Cell.Add(string.Format("*/{0:0}", fDot.Value));
                fDot.Convert(coolingData[2].PlantWaterOutTemperature, FloatingDot.Units.Temperature);
                row[4].Cell.Add(string.Format("*/{0:0}", fDot.Value));
                fDot.Convert(coolingData[3].PlantWaterOutTemperature, FloatingDot.Units.Temperature);
                row[5].Cell.Add(string.Format("*/{0:0}", fDot.Value));
                tab.Rows.Add(row);

                // capacità offerta
                row = tab.NewRow();
                row[0].Cell.Add("Potenza resa");
                row[1].Cell.Add("kW");
                fDot.Convert(coolingData[0].Capacity, FloatingDot.Units.Power);
                row[2].Cell.Add(string.Format("{0:0.00}", (fDot.Value)));
                fDot.Convert(coolingData[1].Capacity, FloatingDot.Units.Power);
                row[3].Cell.Add(string.Format("{0:0.00}", (fDot.Value)));
                fDot.Convert(coolingData[2].Capacity, FloatingDot.Units.Power);
                row[4].Cell.Add(string.Format("{0:0.00}", (fDot.Value)));
                fDot.Convert(coolingData[3].Capacity, FloatingDot.Units.Power);
                row[5].Cell.Add(string.Format("{0:0.00}", (fDot.Value)));
                tab.Rows.Add(row);

                // percentuale carico
                row = tab.NewRow();
                row[0].Cell.Add("Percentuale di carico");
                row[1].Cell.Add("%");
                // Load × 100 with the #00 format prints 100, 75, 50 and 25.
                row[2].Cell.Add(string.Format("{0:#00}", coolingData[0].Load * 100));
                row[3].Cell.Add(string.Format("{0:#00}", coolingData[1].Load * 100));
                row[4].Cell.Add(string.Format("{0:#00}", coolingData[2].Load * 100));
                row[5].Cell.Add(string.Format("{0:#00}", coolingData[3].Load * 100));
                tab.Rows.Add(row);

                // dataCOP
                row = tab.NewRow();
                // This row prints COP_partial. For the 100% point, COP_partial is the same value
                // as COP_full in both DoWork branches except the cannot_partload one.
                row[0].Cell.Add("E.E.R.");
                row[1].Cell.Add("W/W");
                fDot.Convert(coolingData[0].COP_partial, FloatingDot.Units.None);
                row[2].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                fDot.Convert(coolingData[1].COP_partial, FloatingDot.Units.None);
                row[3].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                fDot.Convert(coolingData[2].COP_partial, FloatingDot.Units.None);
                row[4].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                fDot.Convert(coolingData[3].COP_partial, FloatingDot.Units.None);
                row[5].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                tab.Rows.Add(row);

                doc.Add(tab);
            }
            // First heating table: one row per source inlet and, for each plant temperature, a
            // capacity column and a COP column.
            if (hasHeating)
            {
                doc.Add(new PageDocument.Document.NewLine());
                doc.Add(new PageDocument.Document.NewLine());
                doc.Add(new PageDocument.Document.NewLine());
                doc.Add(new PageDocument.Document.Paragraph("Parte 4 (riscaldamento)", PageDocument.Document.TextFormat.Bold, 1.2f));

                // prima tabella (prestazioni a 100% carico)
                tab = new PageDocument.Document.Table();
                tab.Caption = "Prestazioni a pieno carico";
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("c1", 22, StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("c2", 15, StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("c3", 11, StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("c4", 15, StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("c5", 11, StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("c6", 15, StringAlignment.Center));
                tab.Columns.Add(new PageDocument.Document.TableTextColumn("c7", 11, StringAlignment.Center));

                // prima riga
                currentColor = 1;
                row = tab.NewRow();
                row[0].Cell.Add("Temperatura dell'acqua in uscita lato impianto [°C]");
                row[0].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[0].Cell.BackgroundColor = rowsColor[currentColor];
                fDot.Convert(heatingFixedPlantWaterValues[0], FloatingDot.Units.Temperature);
                row[1].Cell.Add(string.Format("{0:0}", fDot.Value));
                row[1].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[1].Cell.BackgroundColor = rowsColor[currentColor];
                // ColSpan 2 lets each plant temperature head its capacity and COP columns.
                row[1].ColSpan = 2;
                fDot.Convert(heatingFixedPlantWaterValues[1], FloatingDot.Units.Temperature);
                row[3].Cell.Add(string.Format("{0:0}", fDot.Value));
                row[3].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[3].Cell.BackgroundColor = rowsColor[currentColor];
                row[3].ColSpan = 2;
                fDot.Convert(heatingFixedPlantWaterValues[2], FloatingDot.Units.Temperature);
                row[5].Cell.Add(string.Format("{0:0}", fDot.Value));
                row[5].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[5].Cell.BackgroundColor = rowsColor[currentColor];
                row[5].ColSpan = 2;
                tab.Rows.Add(row);

                // seconda riga
                row = tab.NewRow();
                row[0].Cell.Add("Temperatura dell'acqua in ingresso lato sorgente [°C]");
                row[0].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[0].Cell.BackgroundColor = rowsColor[currentColor];
                row[1].Cell.Add("Potenza termica [kW]");
                row[1].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[1].Cell.BackgroundColor = rowsColor[currentColor];
                row[2].Cell.Add("C.O.P.\n[W/W]");
                row[2].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[2].Cell.BackgroundColor = rowsColor[currentColor];
                row[3].Cell.Add("Potenza termica [kW]");
                row[3].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[3].Cell.BackgroundColor = rowsColor[currentColor];
                row[4].Cell.Add("C.O.P.\n[W/W]");
                row[4].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[4].Cell.BackgroundColor = rowsColor[currentColor];
                row[5].Cell.Add("Potenza termica [kW]");
                row[5].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[5].Cell.BackgroundColor = rowsColor[currentColor];
                row[6].Cell.Add("C.O.P.\n[W/W]");
                row[6].Cell.Format = PageDocument.Document.TextFormat.Bold;
                row[6].Cell.BackgroundColor = rowsColor[currentColor];
                tab.Rows.Add(row);

                // acquisisco la lista a pieno carico ordinata in base alla temperatura dell'utenza
                List<OutputData> two_X_three = heatingData.Where(o => o.Load == 1 && o.CR == 1).OrderBy(x => x.PlantWaterOutTemperature).ToList();

                // in modalità acqua-acqua, aggiungo le righe vuote
                int rowCount = heatingFixedSourceInValues.Length;
                // two_X_three holds the entries with Load 1 and CR 1, sorted by plant temperature.
                // OrderBy keeps creation order for ties, so the nine entries run source 5, 10, 15
                // at 35, then at 45, then at 55. One empty row is added for each source inlet.
                for (int i = 0; i < rowCount; i++)
                {
                    tab.Rows.Add(tab.NewRow());
                }

                int k = 0;
                // Row k is source index k. Entry k + j × rowCount is that source at plant index j;
                // for example k = 1 and j = 2 gives entry 7, source 10 at 55.
                for (int i = tab.Rows.Count - rowCount; i < tab.Rows.Count; i++)
                {
                    // The colour alternates per data row, starting from White after the WhiteSmoke
                    // headers.
                    currentColor ^= 1;
                    fDot.Convert(two_X_three[k].SourceWaterInTemperature, FloatingDot.Units.Temperature);
                    tab.Rows[i][0].Cell.Add(string.Format("{0:0}", fDot.Value));
                    tab.Rows[i][0].Cell.BackgroundColor = rowsColor[currentColor];

                    for (int j = 0; j < heatingFixedPlantWaterValues.Length; j++)
                    {
                        // Capacity goes to column 1 + 2j and COP to column 2 + 2j, under the plant
                        // temperature heading of index j.
                        fDot.Convert(two_X_three[k + j * rowCount].Capacity, FloatingDot.Units.float3Decimal);
                        tab.Rows[i][1 + j * 2].Cell.Add(string.Format("{0:0.00}", (fDot.Value)));
                        tab.Rows[i][1 + j * 2].Cell.BackgroundColor = rowsColor[currentColor];

                        fDot.Convert(two_X_three[k + j * rowCount].COP_full, FloatingDot.Units.float5Decimal);
                        tab.Rows[i][2 + j * 2].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                        tab.Rows[i][2 + j * 2].Cell.BackgroundColor = rowsColor[currentColor];
                    }

                    k++;
                }

                doc.Add(tab);
            }
            if (hasHeating)
            {
                // True when any entry at source 10 has a positive capacity and CR ≤ 1, meaning at
                // least one part-load table may follow.
                bool containSourcePartLoad = heatingData.FindAll(o => o.SourceWaterInTemperature == heatingFixedSourceInValues[heatingSourceIndexForPartLoad] && o.CR <= 1 && o.Capacity > 0).Count > 0;

                // Only the PDF format (index 2) gets a page break before the part-load tables.
                if (fileFormat.SelectedIndex == 2 & containSourcePartLoad)
                    doc.Add(new PageDocument.Document.PageBreak());

                // seconda tabella (prestazioni parzializzate)
                for (int j2 = 0; j2 < heatingFixedPlantWaterValues.Length; j2++)
                {
                    // A table is printed only when exactly four entries match: the full-load entry
                    // (CR 1) and three part-load entries. Missing or extra entries skip this plant
                    // temperature.
                    containSourcePartLoad = heatingData.FindAll(o => o.PlantWaterOutTemperature == heatingFixedPlantWaterValues[j2] && o.SourceWaterInTemperature == heatingFixedSourceInValues[heatingSourceIndexForPartLoad] && o.CR <= 1 && o.Capacity > 0).Count == CRcoeff.Length;

                    if (containSourcePartLoad)
                    {
                        doc.Add(new PageDocument.Document.NewLine());
                        doc.Add(new PageDocument.Document.NewLine());

                        tab = new PageDocument.Document.Table();
                        // The caption uses the grid plant temperature directly, without
                        // conversion.
                        tab.Caption = string.Format("Dati per il calcolo del fattore correttivo a {0:0} °C lato utenza", heatingFixedPlantWaterValues[j2]);

                        tab.Columns.Add(new PageDocument.Document.TableTextColumn("c1", 52, StringAlignment.Center));
                        tab.Columns.Add(new PageDocument.Document.TableTextColumn("c2", 12, StringAlignment.Center));
                        tab.Columns.Add(new PageDocument.Document.TableTextColumn("c3", 12, StringAlignment.Center));
                        tab.Columns.Add(new PageDocument.Document.TableTextColumn("c4", 12, StringAlignment.Center));
                        tab.Columns.Add(new PageDocument.Document.TableTextColumn("c5", 12, StringAlignment.Center));

                        // prima riga
                        currentColor = 1;
                        row = tab.NewRow();
                        row[0].Cell.Add(string.Empty);
                        row[0].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[0].Cell.BackgroundColor = rowsColor[currentColor];
                        row[1].Cell.Add("A");
                        row[1].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[1].Cell.BackgroundColor = rowsColor[currentColor];
                        row[2].Cell.Add("B");
                        row[2].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[2].Cell.BackgroundColor = rowsColor[currentColor];
                        row[3].Cell.Add("C");
                        row[3].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[3].Cell.BackgroundColor = rowsColor[currentColor];
                        row[4].Cell.Add("D");
                        row[4].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[4].Cell.BackgroundColor = rowsColor[currentColor];
                        tab.Rows.Add(row);

                        // seconda riga
                        row = tab.NewRow();
                        row[0].Cell.Add("Temperatura dell'acqua in uscita lato utenza [°C]");
                        row[0].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[0].Cell.BackgroundColor = rowsColor[currentColor];

                        row[1].Cell.Add(string.Format("{0:0}", heatingFixedPlantWaterValues[j2]));
                        row[1].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[1].Cell.BackgroundColor = rowsColor[currentColor];
                        row[2].Cell.Add(string.Format("{0:0}", heatingFixedPlantWaterValues[j2]));
                        row[2].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[2].Cell.BackgroundColor = rowsColor[currentColor];
                        row[3].Cell.Add(string.Format("{0:0}", heatingFixedPlantWaterValues[j2]));
                        row[3].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[3].Cell.BackgroundColor = rowsColor[currentColor];
                        row[4].Cell.Add(string.Format("{0:0}", heatingFixedPlantWaterValues[j2]));
                        row[4].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[4].Cell.BackgroundColor = rowsColor[currentColor];
                        tab.Rows.Add(row);

                        // terza riga
                        row = tab.NewRow();
                        row[0].Cell.Add("Temperatura dell'acqua in ingresso lato sorgente [°C]");
                        row[0].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[0].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(heatingFixedSourceInValues[heatingSourceIndexForPartLoad], FloatingDot.Units.Temperature);
                        row[1].Cell.Add(string.Format("{0:0}", fDot.Value));
                        row[1].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[1].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(heatingFixedSourceInValues[heatingSourceIndexForPartLoad], FloatingDot.Units.Temperature);
                        row[2].Cell.Add(string.Format("{0:0}", fDot.Value));
                        row[2].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[2].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(heatingFixedSourceInValues[heatingSourceIndexForPartLoad], FloatingDot.Units.Temperature);
                        row[3].Cell.Add(string.Format("{0:0}", fDot.Value));
                        row[3].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[3].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(heatingFixedSourceInValues[heatingSourceIndexForPartLoad], FloatingDot.Units.Temperature);
                        row[4].Cell.Add(string.Format("{0:0}", fDot.Value));
                        row[4].Cell.Format = PageDocument.Document.TextFormat.Bold;
                        row[4].Cell.BackgroundColor = rowsColor[currentColor];
                        tab.Rows.Add(row);

                        List<OutputData> selected_data = heatingData.Where(o => o.PlantWaterOutTemperature == heatingFixedPlantWaterValues[j2] && o.SourceWaterInTemperature == heatingFixedSourceInValues[heatingSourceIndexForPartLoad]).OrderByDescending(x => x.CR).ToList();

                        // quarta riga
                        row = tab.NewRow();
                        currentColor ^= 1;
                        row[0].Cell.Add("PLR");
                        row[0].Cell.BackgroundColor = rowsColor[currentColor];
                        // selected_data is sorted by CR descending, so column A is the full-load
                        // entry (CR 1) and columns B to D hold CR 0.61, 0.40 and 0.17.
                        row[1].Cell.Add(string.Format("{0:0.00}", ((selected_data[0].Capacity == 0) ? 0 : selected_data[0].PLR)));
                        row[1].Cell.BackgroundColor = rowsColor[currentColor];
                        row[2].Cell.Add(string.Format("{0:0.00}", ((selected_data[1].Capacity == 0) ? 0 : selected_data[1].PLR)));
                        row[2].Cell.BackgroundColor = rowsColor[currentColor];
                        row[3].Cell.Add(string.Format("{0:0.00}", ((selected_data[2].Capacity == 0) ? 0 : selected_data[2].PLR)));
                        row[3].Cell.BackgroundColor = rowsColor[currentColor];
                        row[4].Cell.Add(string.Format("{0:0.00}", ((selected_data[3].Capacity == 0) ? 0 : selected_data[3].PLR)));
                        row[4].Cell.BackgroundColor = rowsColor[currentColor];
                        tab.Rows.Add(row);

                        // quinta riga
                        row = tab.NewRow();
                        currentColor ^= 1;
                        row[0].Cell.Add("DC [kW]");
                        row[0].Cell.BackgroundColor = rowsColor[currentColor];

                        // Capacities use float3Decimal and COPs use float5Decimal, and all are
                        // printed with two decimals.
                        fDot.Convert(selected_data[0].Capacity, FloatingDot.Units.float3Decimal);
                        row[1].Cell.Add(string.Format("{0:0.00}", (fDot.Value)));
                        row[1].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(selected_data[1].Capacity, FloatingDot.Units.float3Decimal);
                        row[2].Cell.Add(string.Format("{0:0.00}", (fDot.Value)));
                        row[2].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(selected_data[2].Capacity, FloatingDot.Units.float3Decimal);
                        row[3].Cell.Add(string.Format("{0:0.00}", (fDot.Value)));
                        row[3].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(selected_data[3].Capacity, FloatingDot.Units.float3Decimal);
                        row[4].Cell.Add(string.Format("{0:0.00}", (fDot.Value)));
                        row[4].Cell.BackgroundColor = rowsColor[currentColor];
                        tab.Rows.Add(row);

                        // sesta riga
                        row = tab.NewRow();
                        currentColor ^= 1;
                        row[0].Cell.Add("C.O.P. a pieno carico [W/W]");
                        row[0].Cell.BackgroundColor = rowsColor[currentColor];
                        // All four columns show the full-load COP. The part-load entries copied it
                        // from the full-load entry in DoWork.
                        fDot.Convert(selected_data[0].COP_full, FloatingDot.Units.float5Decimal);
                        row[1].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                        row[1].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(selected_data[1].COP_full, FloatingDot.Units.float5Decimal);
                        row[2].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                        row[2].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(selected_data[2].COP_full, FloatingDot.Units.float5Decimal);
                        row[3].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                        row[3].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(selected_data[3].COP_full, FloatingDot.Units.float5Decimal);
                        row[4].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                        row[4].Cell.BackgroundColor = rowsColor[currentColor];
                        tab.Rows.Add(row);

                        // settima riga
                        row = tab.NewRow();
                        currentColor ^= 1;
                        row[0].Cell.Add("C.O.P. a carico parziale [W/W]");
                        row[0].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(selected_data[0].COP_partial, FloatingDot.Units.float5Decimal);
                        row[1].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                        row[1].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(selected_data[1].COP_partial, FloatingDot.Units.float5Decimal);
                        row[2].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                        row[2].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(selected_data[2].COP_partial, FloatingDot.Units.float5Decimal);
                        row[3].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                        row[3].Cell.BackgroundColor = rowsColor[currentColor];
                        fDot.Convert(selected_data[3].COP_partial, FloatingDot.Units.float5Decimal);
                        row[4].Cell.Add(string.Format("{0:0.00}", fDot.Value));
                        row[4].Cell.BackgroundColor = rowsColor[currentColor];
                        tab.Rows.Add(row);

                        // ottava riga
                        row = tab.NewRow();
                        currentColor ^= 1;
                        row[0].Cell.Add("CR");
                        row[0].Cell.BackgroundColor = rowsColor[currentColor];
                        // A zero capacity prints CR as 0, as in saveToXML.
                        row[1].Cell.Add(string.Format("{0:0.00}", ((selected_data[0].Capacity == 0) ? 0 : selected_data[0].CR)));
                        row[1].Cell.BackgroundColor = rowsColor[currentColor];
                        row[2].Cell.Add(string.Format("{0:0.00}", ((selected_data[1].Capacity == 0) ? 0 : selected_data[1].CR)));
                        row[2].Cell.BackgroundColor = rowsColor[currentColor];
                        row[3].Cell.Add(string.Format("{0:0.00}", ((selected_data[2].Capacity == 0) ? 0 : selected_data[2].CR)));
                        row[3].Cell.BackgroundColor = rowsColor[currentColor];
                        row[4].Cell.Add(string.Format("{0:0.00}", ((selected_data[3].Capacity == 0) ? 0 : selected_data[3].CR)));
                        row[4].Cell.BackgroundColor = rowsColor[currentColor];
                        tab.Rows.Add(row);

                        // nona riga
                        row = tab.NewRow();
                        currentColor ^= 1;
                        row[0].Cell.Add("fcop");
                        row[0].Cell.BackgroundColor = rowsColor[currentColor];
                        // fcop was already rounded to two decimals in DoWork; full-load entries
                        // keep their default fcop of 1.
                        row[1].Cell.Add(string.Format("{0:0.00}", ((selected_data[0].Capacity == 0) ? 0 : selected_data[0].fcop)));
                        row[1].Cell.BackgroundColor = rowsColor[currentColor];
                        row[2].Cell.Add(string.Format("{0:0.00}", ((selected_data[1].Capacity == 0) ? 0 : selected_data[1].fcop)));
                        row[2].Cell.BackgroundColor = rowsColor[currentColor];
                        row[3].Cell.Add(string.Format("{0:0.00}", ((selected_data[2].Capacity == 0) ? 0 : selected_data[2].fcop)));
                        row[3].Cell.BackgroundColor = rowsColor[currentColor];
                        row[4].Cell.Add(string.Format("{0:0.00}", ((selected_data[3].Capacity == 0) ? 0 : selected_data[3].fcop)));
                        row[4].Cell.BackgroundColor = rowsColor[currentColor];
                        tab.Rows.Add(row);

                        doc.Add(tab);
                    }
                }
            }

            // Index 1 saves as Excel; any other index that reaches this method saves as PDF. The
            // unit code is passed along with the path and document.
            if (fileFormat.SelectedIndex == 1)
                res = Common.SaveXLS(System.IO.Path.Combine(folderBrowse.Text, file_name), calc_UnitCode.SelectedValue.ToString(), doc);
            else
                res = Common.SavePDF(System.IO.Path.Combine(folderBrowse.Text, file_name), calc_UnitCode.SelectedValue.ToString(), doc);

            // On failure the file name becomes the last errorLog entry, which RunWorkerCompleted
            // moves into its message.
            if (!res)
            {
                errorLog.Add(file_name);
                Logger.WriteLine("TS11300 -> error saving file: " + file_name, true);
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Disposes the designer container when disposing, then lets the base panel release its own
        /// resources.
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
        /// Creates the six controls and docks them at the top of control_container. Controls docked
        /// Top are laid out in reverse order of Controls.Add, so DescLabel, added last, sits at the
        /// top, followed by folderBrowse, fileFormat, calc_UnitModel, calc_UnitCode and
        /// panel_configurator, matching their Location values.
        /// </summary>
        private void InitializeComponent()
        {
            this.calc_UnitModel = new BasicComboRow();
            this.calc_UnitCode = new BasicComboRow();
            this.panel_configurator = new System.Windows.Forms.Panel();
            this.DescLabel = new System.Windows.Forms.Label();
            this.folderBrowse = new BasicFolderBrowseRow();
            this.fileFormat = new BasicRadioRow();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Size = new System.Drawing.Size(333, 590);
            // 
            // control_container
            // 
            this.control_container.Controls.Add(this.panel_configurator);
            this.control_container.Controls.Add(this.calc_UnitCode);
            this.control_container.Controls.Add(this.calc_UnitModel);
            this.control_container.Controls.Add(this.fileFormat);
            this.control_container.Controls.Add(this.folderBrowse);
            this.control_container.Controls.Add(this.DescLabel);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 408);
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
            this.calc_UnitModel.Items = new string[0];
            this.calc_UnitModel.Location = new System.Drawing.Point(0, 254);
            this.calc_UnitModel.Name = "calc_UnitModel";
            this.calc_UnitModel.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitModel.SelectedIndex = -1;
            this.calc_UnitModel.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitModel.TabIndex = 3;
            // 
            // calc_UnitCode
            // 
            this.calc_UnitCode.BackColor = System.Drawing.Color.White;
            this.calc_UnitCode.Caption = "caption";
            this.calc_UnitCode.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitCode.Items = new string[0];
            this.calc_UnitCode.Location = new System.Drawing.Point(0, 315);
            this.calc_UnitCode.Name = "calc_UnitCode";
            this.calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitCode.SelectedIndex = -1;
            this.calc_UnitCode.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitCode.TabIndex = 4;
            // 
            // panel_configurator
            // 
            this.panel_configurator.AutoSize = true;
            this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_configurator.BackColor = System.Drawing.Color.White;
            this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_configurator.Location = new System.Drawing.Point(0, 376);
            this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
            this.panel_configurator.Name = "panel_configurator";
            this.panel_configurator.Size = new System.Drawing.Size(512, 16);
            this.panel_configurator.TabIndex = 5;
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
            // folderBrowse
            // 
            this.folderBrowse.BackColor = System.Drawing.Color.White;
            this.folderBrowse.Caption = "Choose the folder where save documents";
            this.folderBrowse.Dock = System.Windows.Forms.DockStyle.Top;
            this.folderBrowse.Location = new System.Drawing.Point(0, 128);
            this.folderBrowse.Name = "folderBrowse";
            this.folderBrowse.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.folderBrowse.ShowCaption = true;
            this.folderBrowse.Size = new System.Drawing.Size(512, 61);
            this.folderBrowse.TabIndex = 1;
            // 
            // fileFormat
            // 
            this.fileFormat.AutoSize = true;
            this.fileFormat.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.fileFormat.BackColor = System.Drawing.Color.White;
            this.fileFormat.Caption = "caption";
            this.fileFormat.Dock = System.Windows.Forms.DockStyle.Top;
            this.fileFormat.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.fileFormat.Location = new System.Drawing.Point(0, 189);
            this.fileFormat.MinimumSize = new System.Drawing.Size(430, 61);
            this.fileFormat.Name = "fileFormat";
            this.fileFormat.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.fileFormat.SelectedIndex = 0;
            this.fileFormat.Size = new System.Drawing.Size(512, 65);
            this.fileFormat.TabIndex = 2;
            // 
            // TS11300_water
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "TS11300_water";
            this.Size = new System.Drawing.Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.control_container.PerformLayout();
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
