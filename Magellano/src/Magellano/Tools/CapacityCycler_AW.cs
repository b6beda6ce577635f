using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.glycolData;
using Aldenex.Configurator;
using PageDocument;
using zentaVio;
using static Aldenex.ChillerSelector.Calculator;
using static zentaVio.Generic;

namespace Magellano.Tools
{
    /// <summary>
    /// Performance tables of an air-to-water unit (the counterpart of CapacityCycler_WW): for each size
    /// (or the chosen one) and each pair of outdoor air and water outlet temperatures of the cooling
    /// and heating rows, the unit's model is run and the results are saved as XML or Excel in a folder.
    /// </summary>
    public class CapacityCycler_AW : BackPanel
    {
        /// <summary>
        /// Runs the calculation loop; the form is touched from it only through Invoke.
        /// </summary>
        private BackgroundWorker bWorker = new BackgroundWorker();
        private DataTable sourceTable = new DataTable();
        /// <summary>
        /// Filled on the worker thread and read in RunWorkerCompleted, after the worker has ended.
        /// </summary>
        private List<string> errorLog = new List<string>();
        private FloatingDot fDot = new FloatingDot();
        /// <summary>
        /// Replaced for every size inside the worker loop.
        /// </summary>
        private Selection.air_to_water._Base uCalc;
        private ConfigBuilder config;
        private bool isHeatPump, isPolyvalent;
        private ProgressBarForm pBar;
        /// <summary>
        /// Calculator classes are created by name from this assembly: "Selection.air_to_water."
        /// plus the unit code without its twin suffix.
        /// </summary>
        private System.Reflection.Assembly assembly = typeof(Generic).Assembly;

        private BasicComboRow calc_UnitModel = new BasicComboRow { Dock = DockStyle.Top };
        private BasicComboRow calc_UnitCode = new BasicComboRow { Dock = DockStyle.Top };
        private Panel panel_configurator = new Panel { Dock = DockStyle.Top, AutoSize = true };
        private BasicToggleRow searchOneSize = new BasicToggleRow { Dock = DockStyle.Top };
        private CapacityCyclerMode mode1 = new CapacityCyclerMode { Dock = DockStyle.Top };
        private CapacityCyclerMode mode2 = new CapacityCyclerMode { Dock = DockStyle.Top };
        private CapacityCyclerMode[] modes;
        private BasicComboRow Glycol = new BasicComboRow { Dock = DockStyle.Top };
        private BasicToggleRow compliantWithEN14511 = new BasicToggleRow { Dock = DockStyle.Top };
        private BasicFolderBrowseRow folderBrowse = new BasicFolderBrowseRow { Dock = DockStyle.Top };
        private RadioButton fileFormat1 = new RadioButton { Dock = DockStyle.Top, Text = "XML", Checked = true };
        private RadioButton fileFormat2 = new RadioButton { Dock = DockStyle.Top, Text = "Excel" };
        private Label DescLabel = new Label { Dock = DockStyle.Top, AutoSize = true };

        /// <summary>
        /// The data columns, in the order of the table and of the {n} placeholders of the XML rows;
        /// the error text column comes after them.
        /// </summary>
        private enum table_data { comCode, mode, AirTemperature, WaterOut, WaterStep, Capacity, Power, COP, Current, WaterFlow, WaterPressureDrops, WaterEffectivePressure, GlycolType, GlycolValue, Load, Cycling }
        /// <summary>
        /// 16 data columns. This is also the index of the error text column, which follows them.
        /// </summary>
        private static int enumCount = Enum.GetNames(typeof(table_data)).Length;

        public CapacityCycler_AW()
        {
            modes = new[] { mode1, mode2 };
            // docked at the top in reverse order
            control_container.Controls.AddRange(new Control[] { fileFormat2, fileFormat1, folderBrowse, compliantWithEN14511, Glycol, mode2, mode1, searchOneSize, panel_configurator, calc_UnitCode, calc_UnitModel, DescLabel });
            ShowButtons = BottomButtons.Calculate;
            // The SuperUser button only switches a state that is read through BottomButtonState.
            if (Common.showSuperUser) ShowButtons |= BottomButtons.SuperUser;
            ClickedButton += Calculate_Click;
        }

        /// <summary>
        /// The handlers are hooked before the combos are set up, so the initial selection can flow
        /// into UpdateModel and then UpdateCode.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            folderBrowse.Caption = valnoLio.LocMain.folderSelect_Desc;
            DescLabel.Text = valnoLio.LocMain.CapacityCycler_Desc;
            calc_UnitCode.Text = valnoLio.LocMain.UnitCode;
            searchOneSize.Text = valnoLio.LocMain.CapacityCycler_OneSize;
            compliantWithEN14511.Caption = string.Format(valnoLio.Selection.DataDeclaredAs, Common.GetEN14511label(MySession.Current.whichEN14511));
            Glycol.Text = valnoLio.Selection.Glycol;
            // A placeholder calculator, used until a unit code is chosen.
            uCalc = (Selection.air_to_water._Base)assembly.CreateInstance("Selection.air_to_water._Empty");
            searchOneSize.ToggleChanged += searchOneSize_ToggleChanged;
            calc_UnitModel.ItemChanged += UpdateModel;
            calc_UnitCode.ItemChanged += UpdateCode;
            calc_UnitModel.Setup(new string[] { valnoLio.Selection.calc_UnitModel_cool, valnoLio.Selection.calc_UnitModel_HeatPump, valnoLio.Selection.calc_UnitModel_free, valnoLio.Selection.calc_UnitModel_poly },
                new object[] { "air_chiller", "air_heatpump", "air_freecooling", "air_multifunction" }, 0);
            // On 60 Hz markets no calculation rule is applied.
            compliantWithEN14511.Checked = CountryInfo.Frequency != 60;
            // Hidden and unchecked on 60 Hz, so the calculation rule there is always none.
            compliantWithEN14511.Visible = CountryInfo.Frequency != 60;
            Glycol.Setup(new string[] { valnoLio.Selection.Glycol_Ethylene, valnoLio.Selection.Glycol_Propylene }, 0);

            bWorker.WorkerReportsProgress = true;
            bWorker.WorkerSupportsCancellation = true;
            bWorker.DoWork += bWorker_DoWork;
            // Each ReportProgress moves the bar one step; the step count is set per mode in
            // DoWork.
            bWorker.ProgressChanged += (s, a) => pBar.PerformStep();
            bWorker.RunWorkerCompleted += bWorker_RunWorkerCompleted;
            base.OnLoad(e);
        }

        private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
        {
            string selectedType = calc_UnitModel.SelectedValue.ToString();
            DataTable dt = Generic.GetCatalogData("UNITLIST_NO-OOP", selectedType);
            // If there is no catalog data, the list of codes keeps its previous contents.
            if (dt == null) return;
            var rows = dt.Rows.Cast<DataRow>().Where(row => Generic.IsSelectable(row["Code"].ToString())).ToArray();
            // Both flags must be set before calc_UnitCode.Setup, because UpdateCode reads them to
            // show or hide the heating row.
            isHeatPump = selectedType == "air_heatpump";
            isPolyvalent = selectedType == "air_multifunction";
            calc_UnitCode.Setup(rows.Select(r => r["FullName"].ToString()).ToArray(), rows.Select(r => (object)r["Code"].ToString()).ToArray(), 0);
        }

        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            string uValues = calc_UnitCode.SelectedValue.ToString();
            // The previous configurator is disposed before it is replaced.
            if (config != null) config.Dispose();
            config = new ConfigBuilder(uValues) { Dock = DockStyle.Top };
            panel_configurator.Controls.Clear();
            panel_configurator.Controls.Add(config);
            // Every newly chosen code starts in single-size mode.
            searchOneSize.Checked = true;

            // Twin units use the calculator class of their base code.
            uCalc = (Selection.air_to_water._Base)assembly.CreateInstance("Selection.air_to_water." + ConfigHelpers.RemoveTwinSuffix(uValues));
            uCalc.Init(uValues, eSelectionType.Standard, config.CommercialCode);

            // Row 1 scans the outdoor air, row 2 the water outlet with its step and glycol.
            mode1.OperationMode = eCalcWhere.Cooling;
            mode1.Title = valnoLio.Selection.Cooling;
            SetupRows(mode1, uCalc.COOLING_AIR_MIN, uCalc.COOLING_AIR_MAX, uCalc.COOLING_AIR, uCalc.COOLING_WATER_OUT_MIN, uCalc.COOLING_WATER_OUT_MAX, uCalc.COOLING_WATER_OUT, uCalc.COOLING_WATER_DT, uCalc.COOLING_WATER_DT_MIN, uCalc.COOLING_WATER_DT_MAX);
            // Chillers and free-cooling units have no heating row; the loop below hides it.
            mode2.OperationMode = (isHeatPump || isPolyvalent) ? eCalcWhere.Heating : eCalcWhere.Hidden;
            mode2.Title = valnoLio.Selection.Heating;
            SetupRows(mode2, uCalc.HEATING_AIR_MIN, uCalc.HEATING_AIR_MAX, uCalc.HEATING_AIR, uCalc.HEATING_WATER_OUT_MIN, uCalc.HEATING_WATER_OUT_MAX, uCalc.HEATING_WATER_OUT, uCalc.HEATING_WATER_DT, uCalc.HEATING_WATER_DT_MIN, uCalc.HEATING_WATER_DT_MAX);
            foreach (var m in modes)
                m.Visible = m.OperationMode != eCalcWhere.Hidden;
        }

        private static void SetupRows(CapacityCyclerMode mode, double airMin, double airMax, double air, double outMin, double outMax, double wout, double dt, double dtMin, double dtMax)
        {
            mode.SetupRow1(valnoLio.Selection.tempAir, valnoLio.LocMain.CapacityCycler_InputValues_howto, null, valnoLio.LocMain.CapacityCycler_FixedValues_howto,
                airMin, airMax, air, new double[] { air }, 5, 1, 20, Common.GetMemberName(() => AldenexSystem.AirTemperature));
            mode.SetupRow2(valnoLio.Selection.tempWaterOut, valnoLio.LocMain.CapacityCycler_InputValues_howto, null, valnoLio.LocMain.CapacityCycler_FixedValues_howto,
                outMin, outMax, wout, new double[] { wout }, 5, 1, 20, Common.GetMemberName(() => AldenexSystem.WaterTemperature));
            mode.SetupRow2SecondValue(valnoLio.Selection.DeltaT, dt, dtMin, dtMax, Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff));
            mode.SetupRow2GlycolCaption(valnoLio.Selection.Glycol_minValue);
            mode.UpdateVisibility(false, true, true, false, false, false, true, true, true, true);
        }

        private void searchOneSize_ToggleChanged(object sender, BasicToggleRow.ToggledItem e)
        {
            // Nothing to bind until a unit code has built a configurator.
            if (config == null) return;
            config.BindToMatches = searchOneSize.Checked;
            config.ShowSizes = searchOneSize.Checked;
            // Switching to single size resets the size to the first option.
            if (searchOneSize.Checked) config.OptionIndex("size", 0);
        }

        private void Calculate_Click(object sender, ButtonsArgs e)
        {
            e.handled = true;
            // The SuperUser button only toggles its state and never starts a run.
            if (e.FiredButton == BottomButtons.SuperUser || config == null) return;
            // Errors in hidden rows are ignored.
            if (modes.Any(m => m.Visible && m.HasErrors)) return;

            // An empty table name means "not named yet"; the first size that configures
            // successfully names it in DoWork.
            sourceTable = new DataTable { TableName = string.Empty };
            // The two text columns are strings and the rest are doubles. RowValues depends on this
            // when it casts a column to double.
            for (int i = 0; i < enumCount; i++)
                sourceTable.Columns.Add("col" + i, i == (int)table_data.comCode || i == (int)table_data.mode ? typeof(string) : typeof(double));
            sourceTable.Columns.Add("col" + enumCount, typeof(string));
            errorLog.Clear();

            // This is checked after the table is reset, so a refused run also discards the
            // previous results.
            if (!Directory.Exists(folderBrowse.Text))
            {
                MessageBox.Show(this, valnoLio.LocMain.folderSelect_Empty, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            if (!bWorker.IsBusy)
            {
                pBar = new ProgressBarForm();
                pBar.Canceled += (s, a) => { bWorker.CancelAsync(); pBar.Close(); };
                pBar.ShowIndexes = false;
                pBar.Message = valnoLio.LocMain.JS_PleaseWait;
                bWorker.RunWorkerAsync();
                // The modal dialog pumps messages, which the worker's Invoke calls rely on. It
                // returns when a Cancel or completion closes it.
                pBar.ShowDialog(this);
            }
        }

        private void bWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Modes are taken one at a time, each with its own progress range and size loop.
            foreach (var mode in modes.Where(o => o.OperationMode != eCalcWhere.Hidden).ToArray())
            {
                double[] airCycle = null, outCycle = null;
                double wStep = 0;
                int minGlycol = 0;
                bool oneSize = true, en14511 = false;
                string uValues = null;
                GlycolType glycolType = GlycolType.Ethylene;
                // The control values are read on the UI thread; the worker must not touch the
                // controls directly.
                Invoke(new MethodInvoker(() =>
                {
                    oneSize = searchOneSize.Checked;
                    airCycle = mode.Row1CycleValues;
                    outCycle = mode.Row2CycleValues;
                    wStep = mode.Row2SecondValue;
                    minGlycol = mode.Row2MinGlycol;
                    glycolType = Glycol.SelectedIndex == 0 ? GlycolType.Ethylene : GlycolType.Propylene;
                    en14511 = compliantWithEN14511.Checked;
                    uValues = calc_UnitCode.SelectedValue.ToString();
                }));

                // A separate engine per mode, so trying each size leaves the on-screen
                // configurator unchanged.
                var thisConfig = new Aldenex.Configurator.ConfigEngine(uValues);
                string[] sizes = oneSize ? new[] { config.GetKey("size") } : config.ReadSizeList();
                Invoke(new MethodInvoker(() =>
                {
                    pBar.Value = 0;
                    // One step per calculated point: 3 sizes × 4 air × 5 water temperatures gives
                    // 60.
                    pBar.Maximum = sizes.Length * Math.Max(airCycle.Length, 1) * Math.Max(outCycle.Length, 1);
                    pBar.Message = Common.ResX(ResourceManagers.Magellano, Enum.GetName(typeof(eCalcWhere), mode.OperationMode)) + ": " + valnoLio.LocMain.JS_PleaseWait;
                }));

                foreach (string size in sizes)
                {
                    List<string> values = config.GetChosenOptions();
                    // These are the user's options with only the size replaced.
                    values[thisConfig.GetKeyIndex("size")] = size;
                    if (!thisConfig.SetConfiguration(values))
                    {
                        // A size whose options cannot be combined is logged and skipped; the user
                        // sees these when the run ends.
                        errorLog.Add(string.Format(valnoLio.Configurator.Error_ChosenOptionsWithSize, size));
                        continue;
                    }
                    uCalc = (Selection.air_to_water._Base)assembly.CreateInstance("Selection.air_to_water." + ConfigHelpers.RemoveTwinSuffix(thisConfig.UnitCode));
                    uCalc.Init(thisConfig.UnitCode, eSelectionType.Standard, thisConfig.CommercialCode);
                    uCalc.SkipStatusOnErrors = BottomButtonState(BottomButtons.SuperUser);
                    // With several sizes, the size part of the name becomes a range, for example
                    // "[10-90]" for sizes 10 to 90.
                    if (string.IsNullOrEmpty(sourceTable.TableName))
                        sourceTable.TableName = oneSize ? thisConfig.CommercialCode : thisConfig.CommercialCode.Replace(thisConfig.GetKey("size"), string.Format("[{0}-{1}]", sizes[0], sizes[sizes.Length - 1]));

                    foreach (double air in airCycle)
                        foreach (double wout in outCycle)
                        {
                            // Checked at every point. Setting e.Cancel makes RunWorkerCompleted
                            // see Cancelled, so nothing is saved.
                            if (bWorker.CancellationPending) { e.Cancel = true; return; }
                            sAWchiller uDS = new sAWchiller { UnitCode = thisConfig.UnitCode, UnitSize = thisConfig.GetKey("size"), CommercialCode = thisConfig.CommercialCode };
                            uDS.CalculationRule = en14511 ? MySession.Current.whichEN14511 : CalculationRules.none;
                            uDS.Results.FanRequestedAvailablePressure = -1;
                            // All sections are switched off, then only the scanned mode is
                            // switched on, so each run computes a single mode.
                            uDS.Results.Cooling.ToDo = uDS.Results.Heating.ToDo = uDS.Results.FreeCooling.ToDo = uDS.Results.Recovery.ToDo = false;
                            var data = mode.OperationMode == eCalcWhere.Heating ? uDS.Results.Heating : uDS.Results.Cooling;
                            data.ToDo = true;
                            // Rounding to 2 decimals drops the residue of stepped values, such as
                            // 6.9999999 becoming 7.
                            data.AirExchanger.DryTemperature = Math.Round(air, 2);
                            data.WaterExchanger.OutletTemperature = Math.Round(wout, 2);
                            data.WaterExchanger.ThermalStep = Math.Round(wStep, 2);
                            // cooling water enters warmer than it leaves, heating water colder
                            data.WaterExchanger.InletTemperature = mode.OperationMode == eCalcWhere.Heating ? data.WaterExchanger.OutletTemperature - data.WaterExchanger.ThermalStep : data.WaterExchanger.OutletTemperature + data.WaterExchanger.ThermalStep;
                            data.WaterExchanger.GlycolType = glycolType;
                            data.WaterExchanger.Glycol = minGlycol;

                            // A failed point is kept only in superuser mode, with its errors in
                            // the error column.
                            if (uCalc.GetUnitData(ref uDS, true) || BottomButtonState(BottomButtons.SuperUser))
                            {
                                var r = mode.OperationMode == eCalcWhere.Heating ? uDS.Results.Heating : uDS.Results.Cooling;
                                DataRow row = sourceTable.NewRow();
                                row[(int)table_data.comCode] = uDS.CommercialCode;
                                row[(int)table_data.mode] = Enum.GetName(typeof(eCalcWhere), mode.OperationMode);
                                row[(int)table_data.AirTemperature] = r.AirExchanger.DryTemperature;
                                row[(int)table_data.WaterOut] = r.WaterExchanger.OutletTemperature;
                                row[(int)table_data.WaterStep] = r.WaterExchanger.ThermalStep;
                                row[(int)table_data.Capacity] = r.Capacity;
                                row[(int)table_data.Power] = r.Power;
                                row[(int)table_data.COP] = Math.Round(r.COP(), 2);
                                row[(int)table_data.Current] = Math.Round(r.Current, 2);
                                row[(int)table_data.WaterFlow] = r.WaterExchanger.Flow;
                                row[(int)table_data.WaterPressureDrops] = Math.Round(r.WaterExchanger.PressureDrops, 2);
                                row[(int)table_data.WaterEffectivePressure] = Math.Round(r.WaterExchanger.EffectivePressure, 2);
                                row[(int)table_data.GlycolType] = (int)r.WaterExchanger.GlycolType;
                                row[(int)table_data.GlycolValue] = r.WaterExchanger.Glycol;
                                // Load and Cycling are fixed at full load and no on-off cycling.
                                row[(int)table_data.Load] = 100.00;
                                row[(int)table_data.Cycling] = 0.0;
                                row[enumCount] = string.Join(Environment.NewLine, Common.GetErrorText(uDS.Messages.GetErrors()).ToArray());
                                sourceTable.Rows.Add(row);
                            }
                            // Reported for every point, kept or not, so the bar reaches its
                            // maximum.
                            bWorker.ReportProgress(1);
                        }
                }
            }
        }

        private void bWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On cancel, the bar is closed and nothing is saved or shown.
            pBar.Close();
            if (e.Cancelled) return;
            if (sourceTable.Rows.Count == 0)
            {
                MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            List<string> messages = new List<string>();
            // Slashes in the table name, which comes from the commercial code, would otherwise
            // split the path.
            string file = Path.Combine(folderBrowse.Text, string.Format("ALDENEX_{0}.{1}", sourceTable.TableName.Replace('\\', '-').Replace('/', '-'), fileFormat1.Checked ? "xml" : "xlsx"));
            if (!(fileFormat1.Checked ? saveToXML(file) : saveToEXCEL(file)))
            {
                messages.Add(valnoLio.LocMain.CapacityCycler_SaveError);
                messages.Add(Path.GetFileName(file));
            }
            if (errorLog.Count > 0)
            {
                // Two blank lines separate the save error from the configuration errors.
                if (messages.Count > 0) { messages.Add(""); messages.Add(""); }
                messages.Add(valnoLio.LocMain.CapacityCycler_ConfigError);
                messages.AddRange(errorLog);
            }
            if (messages.Count > 0) MessageBox.Show(this, string.Join("\n", messages.ToArray()), valnoLio.LocMain.CapacityCycler, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else MessageBox.Show(this, valnoLio.LocMain.CapacityCycler_SaveCompleted, valnoLio.LocMain.CapacityCycler, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        #region Save Functions

        /// <summary>
        /// The unit of each data column (null: written as it is); heating rows take the heating units and COP.
        /// </summary>
        private static FloatingDot.Units?[] ColumnUnits(bool heating) => new FloatingDot.Units?[] { null, null, FloatingDot.Units.AirTemperature, FloatingDot.Units.WaterTemperature, FloatingDot.Units.WaterTemperatureDiff,
            heating ? FloatingDot.Units.HeatingCapacity_chiller : FloatingDot.Units.CoolingCapacity_chiller, heating ? FloatingDot.Units.HeatingPower_chiller : FloatingDot.Units.CoolingPower_chiller,
            heating ? FloatingDot.Units.HeatingCOP_chiller : FloatingDot.Units.CoolingCOP_chiller, FloatingDot.Units.Current, FloatingDot.Units.WaterFlow, FloatingDot.Units.WaterPressureDrops,
            FloatingDot.Units.WaterEffectivePressure, null, null, null, null };

        /// <summary>
        /// The symbols of the columns for the header lines.
        /// </summary>
        private string[] loadSymbols(bool heating)
        {
            fDot.SetConversions(MySession.Current.AppSystem);
            // The two text columns get "[text]", glycol and load get the percent symbol, and
            // glycol type and cycling get no symbol. Symbols follow the order of ColumnUnits,
            // which must match table_data.
            return ColumnUnits(heating).Select((u, i) => u == null ? (i < 2 ? "[text]" : i == (int)table_data.GlycolValue || i == (int)table_data.Load ? Common.Usymb[(int)Common.ForceUnits.Percentage] : string.Empty) : Symbol(u.Value)).ToArray();
        }

        private string Symbol(FloatingDot.Units u)
        {
            // Converting 1 only loads the symbol for the session's measure system; the value is
            // not used.
            fDot.Convert(1, u);
            return fDot.Symbol;
        }

        /// <summary>
        /// The values of a row in the session's measure system.
        /// </summary>
        private string[] RowValues(DataRowView rw, Func<FloatingDot, string> text)
        {
            // Rows are recognised as heating by the mode name written in DoWork ("Heating").
            var units = ColumnUnits(rw[(int)table_data.mode].ToString() == "Heating");
            return units.Select((u, i) =>
            {
                // The mode is written in lower case, for example "heating".
                if (i == (int)table_data.mode) return rw[i].ToString().ToLower();
                // Invariant format keeps a decimal point whatever the culture.
                if (u == null) return Convert.ToString(rw[i], System.Globalization.NumberFormatInfo.InvariantInfo);
                fDot.Convert((double)rw[i], u.Value);
                return text(fDot);
            }).ToArray();
        }

        /// <summary>
        /// Yields comCode="{0}" mode="{1}" … Cycling="{15}". It is filled with symbols for the
        /// header lines and with values for the rows.
        /// </summary>
        private string HeaderColumns() => string.Join(" ", Enum.GetNames(typeof(table_data)).Select((n, c) => n + "=\"{" + c + "}\""));

        private bool saveToXML(string file)
        {
            string columns = HeaderColumns();
            var MyXML = new System.Text.StringBuilder();
            MyXML.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            // The string[] is passed as the params array itself, so element i fills {i}.
            MyXML.AppendLine(string.Format("<!-- [Cooling] " + columns + " -->", loadSymbols(false)));
            if (isHeatPump || isPolyvalent) MyXML.AppendLine(string.Format("<!-- [Heating] " + columns + " -->", loadSymbols(true)));
            MyXML.AppendLine("<!-- glycolType (type of glycol): 0 (ethylene), 1 (propylene) -->");
            MyXML.AppendLine("<!-- cycling (on-off cycle): 0 (no), 1 (yes) -->");
            // The type is "awhp" when a heating row exists and "awco" otherwise.
            MyXML.AppendLine(string.Format("<Performances revision=\"2.2\" type=\"aw{0}\" size=\"{1}\" product=\"{2}\" version=\"{3}\" company=\"{4}\">",
                isHeatPump || isPolyvalent ? "hp" : "co", searchOneSize.Checked ? "single" : "multi", Common.ApplicationInfo.ProductName, Common.ApplicationInfo.ProductVersion, Common.ApplicationInfo.CompanyName));
            fDot.SetConversions(MySession.Current.AppSystem);
            foreach (DataRowView rw in sourceTable.DefaultView)
                MyXML.AppendLine("\t<performance " + string.Format(System.Globalization.NumberFormatInfo.InvariantInfo, columns, RowValues(rw, f => f.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)))
                    + (BottomButtonState(BottomButtons.SuperUser) ? " errors=\"" + rw[enumCount] + "\"" : "") + " />");
            MyXML.AppendLine("</Performances>");
            // A write failure is logged and returned as false; the caller reports it.
            try { File.WriteAllText(file, MyXML.ToString()); }
            catch (Exception ex)
            {
                Logger.WriteLine("CapacityCycler -> error saving file: " + ex.Message, true);
                return false;
            }
            return true;
        }

        private bool saveToEXCEL(string file)
        {
            string columns = HeaderColumns();
            Document doc = new Document();
            Document.Table table = new Document.Table { ShowHeaderText = true };
            doc.Add(new Document.Paragraph(Common.ApplicationInfo.CompanyName + " " + Common.ApplicationInfo.ProductName + " v" + Common.ApplicationInfo.ProductVersion));
            doc.Add(new Document.NewLine());
            doc.Add(new Document.Paragraph("[Cooling] " + string.Format(columns, loadSymbols(false))));
            if (isHeatPump || isPolyvalent) doc.Add(new Document.Paragraph("[Heating] " + string.Format(columns, loadSymbols(true))));
            doc.Add(new Document.Paragraph("glycolType (type of glycol): 0 (ethylene), 1 (propylene)"));
            doc.Add(new Document.Paragraph("cycling (on-off cycle): 0 (no), 1 (yes)"));
            doc.Add(new Document.Paragraph("size mode: " + (searchOneSize.Checked ? "single" : "multi")));
            doc.Add(new Document.NewLine());
            foreach (var name in Enum.GetNames(typeof(table_data)))
                table.Columns.Add(new Document.TableTextColumn(name, name == "comCode" ? 15 : 5, name == "comCode" || name == "mode" ? StringAlignment.Near : StringAlignment.Center) { HeaderBackgroundColor = Color.LightGray, HeaderText = name });
            // The errors column sits at index enumCount, which is where each row's error text is
            // placed.
            if (BottomButtonState(BottomButtons.SuperUser))
                table.Columns.Add(new Document.TableTextColumn("errors", 5, StringAlignment.Near) { HeaderBackgroundColor = Color.Yellow, HeaderText = "errors " });
            fDot.SetConversions(MySession.Current.AppSystem);
            foreach (DataRowView rw in sourceTable.DefaultView)
            {
                Document.TableRow tblRow = table.NewRow();
                // Unlike the XML, the cells take the formatted display text of each converted
                // value.
                var values = RowValues(rw, f => f.ToString());
                for (int i = 0; i < values.Length; i++)
                    tblRow[i].Cell.Add(values[i]);
                if (BottomButtonState(BottomButtons.SuperUser)) tblRow[enumCount].Cell.Add(rw[enumCount].ToString());
                table.Rows.Add(tblRow);
            }
            doc.Add(table);
            if (Common.SaveXLS(file, calc_UnitCode.SelectedValue.ToString(), doc)) return true;
            Logger.WriteLine("CapacityCycler -> error saving file: " + file, true);
            return false;
        }
        #endregion
    }
}
