/*
 * For a chosen water-to-water unit, runs the performance calculation over grids of water
 * temperatures and writes the results to an XML or XLSX file in a chosen folder. Picking a unit
 * type and code rebuilds the configurator, loads a calculator instance by reflection and sets up
 * up to four condition blocks: cooling, heating, and a linked pair used for heat recovery or mixed
 * mode. Calculate rebuilds sourceTable and starts a BackgroundWorker, which reads the controls
 * through Invoke, appends rows per computed point and reports progress to a modal bar. On
 * completion the table is exported, and the failures gathered in errorLog are shown to the user.
 */
using Aldenex;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.glycolData;
using Aldenex.Configurator;
using zentaVio;
using PageDocument;
using Selection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using static zentaVio.Generic;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Magellano.Tools
{
    /// <summary>
    /// State lives in fields shared by the UI-thread handlers and the worker's DoWork. UpdateModel
    /// sets the unit-type flags, UpdateCode sets config, uCalc and the mode blocks, and
    /// config_Changed sets visibility. DoWork then reads all of these and fills sourceTable and
    /// errorLog for RunWorkerCompleted.
    /// </summary>
    public class CapacityCycler_WW : BackPanel
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// When checked, the worker sets each unit's CalculationRule to the session's EN14511 rule;
        /// otherwise it uses CalculationRules.None. OnLoad hides and unchecks it in 60 Hz markets.
        /// </summary>
        private BasicToggleRow compliantWithEN14511;
        /// <summary>
        /// DoWork maps index 0 to GlycolType.Etilenico and any other index to Propilenico. The
        /// chosen type is applied to every exchanger of every computed point.
        /// </summary>
        private BasicComboRow Glycol;
        /// <summary>
        /// Runs bWorker_DoWork off the UI thread. Its handlers are attached once in OnLoad, and
        /// Calculate_Click starts it only when it is not already busy.
        /// </summary>
        private BackgroundWorker bWorker = new BackgroundWorker();
        /// <summary>
        /// Result table written by the worker and read by RunWorkerCompleted and the save methods.
        /// Calculate_Click replaces it on every run, with one column per table_data value plus a
        /// final string column for error text. Its TableName starts empty and is set from the first
        /// accepted configuration.
        /// </summary>
        private DataTable sourceTable = new DataTable();
        /// <summary>
        /// Messages for the user. DoWork appends one entry per rejected size, and a failed save
        /// appends the file name followed by the failure count as its last entry.
        /// RunWorkerCompleted pops that count to tell the two kinds of message apart. It is cleared
        /// on each Calculate click.
        /// </summary>
        private List<string> errorLog = new List<string>();
        /// <summary>
        /// Shared unit converter. loadSymbols sets its conversion system from the session and the
        /// save loops then reuse it, so each save must call loadSymbols before converting any row
        /// value.
        /// </summary>
        private FloatingDot fDot = new FloatingDot();

        /// <summary>
        /// Calculator for the current unit, created by reflection from the unit code. OnLoad sets a
        /// placeholder instance, UpdateCode replaces it for the selected code and reads the
        /// condition limits from it, and DoWork replaces it again for every accepted size.
        /// </summary>
        private Selection.water_to_water._Base uCalc;
        /// <summary>
        /// Configurator control for the selected unit code, rebuilt and re-added to
        /// panel_configurator by UpdateCode. Handlers that read it return early while it is still
        /// null.
        /// </summary>
        private ConfigBuilder config;
        private BasicComboRow calc_UnitModel;
        private BasicComboRow calc_UnitCode;
        /// <summary>
        /// Unit-type flags, assigned together by UpdateModel from the selected model value: at most
        /// one is true, and all four stay false for the water_chiller entry. They decide which mode
        /// blocks appear, how exchangers are mapped, where fouling goes and how exported rows are
        /// labelled.
        /// </summary>
        private bool isHeatPump; // Heat pump
        private bool isCoolingOnly; // Cooling-only
        private bool isHeatingOnly; // Heating-only
        private bool isPolyvalent; // Polyvalent
        /// <summary>
        /// Modal progress form, created per run in Calculate_Click. The worker updates it through
        /// Invoke and ProgressChanged, and both the cancel handler and the completion handler close
        /// it.
        /// </summary>
        private ProgressBarForm pBar;
        
        private System.Windows.Forms.Panel panel_configurator;
        private System.Windows.Forms.Label DescLabel;
        /// <summary>
        /// Its Text is the target folder. Calculate_Click refuses to start when that directory does
        /// not exist, and the save methods combine it with the generated file name.
        /// </summary>
        private BasicFolderBrowseRow folderBrowse;
        /// <summary>
        /// Holds mode1..mode4 in display order; the constructor fills it after InitializeComponent
        /// has created them. The loops over this array drive visibility, the error check before a
        /// run and the choice of blocks the worker computes.
        /// </summary>
        private CapacityCyclerMode[] modes;
        /// <summary>
        /// When checked, DoWork computes only the size currently chosen in config; otherwise it
        /// walks config.ReadSizeList(). Toggling it also switches the configurator between bound
        /// and free size selection.
        /// </summary>
        private BasicToggleRow searchOneSize;
        private MeasureSystem iSys = new MeasureSystem();
        private System.Windows.Forms.Label oneSizeDesc;
        private System.Windows.Forms.Panel panel_fileFormat;
        private System.Windows.Forms.RadioButton fileFormat2;
        /// <summary>
        /// Checked by default. RunWorkerCompleted saves XML when this button is checked and XLSX
        /// otherwise, so fileFormat2 is read only through this button's state.
        /// </summary>
        private System.Windows.Forms.RadioButton fileFormat1;
        private System.Windows.Forms.Label fileFormat_Caption;
        /// <summary>
        /// mode1 holds cooling conditions and mode2 heating. mode3 and mode4 are reused either for
        /// heat recovery or for polyvalent mixed mode, with mode3 linked to Recovery as the fixed
        /// cooling side of mode4.
        /// </summary>
        private CapacityCyclerMode mode1;
        private CapacityCyclerMode mode3;
        private CapacityCyclerMode mode2;
        private CapacityCyclerMode mode4;
        /// <summary>
        /// Gas selector, shown only for the unit codes listed in config_Changed. DoWork treats
        /// index 1 on a visible selector as the optional gas and passes it to the calculator as
        /// hasOptionalXP10.
        /// </summary>
        private BasicComboRow optionalGasChoose;
        /// <summary>
        /// Assembly searched by type name for calculator classes in UpdateCode and DoWork.
        /// </summary>
        private System.Reflection.Assembly assembly = typeof(Generic).Assembly;

        /// <summary>
        /// Number of table_data members, 22 for the enum below. It sizes the value and symbol
        /// arrays and also serves as the index of the extra error-text column that follows the last
        /// enum column.
        /// </summary>
        private static int enumCount = Enum.GetNames(typeof(table_data)).Length;

        /// <summary>
        /// Column layout shared by sourceTable, the XML attribute template and the XLSX table. Each
        /// value is a column index, and the member names, in declaration order, become the XML
        /// attribute names. Reordering members changes every output, and both the XLSX column list
        /// and the XML argument list must follow the same order.
        /// </summary>
        private enum table_data
        {
            /// <summary>
            /// comCode and mode are the only string columns. Every other column is created as
            /// double, and the save methods cast the measurement cells back with (double).
            /// </summary>
            comCode = 0,
            mode = 1,
            HotWaterOut = 2,
            HotWaterStep = 3,
            ColdWaterOut = 4,
            ColdWaterStep = 5,
            Capacity = 6,
            Power = 7,
            COP = 8,
            Current = 9,
            HotWaterFlow = 10,
            HotWaterPressureDrops = 11,
            HotWaterEffectivePressure = 12,
            HotGlycolType = 13,
            HotGlycolValue = 14,
            ColdWaterFlow = 15,
            ColdWaterPressureDrops = 16,
            ColdWaterEffectivePressure = 17,
            ColdGlycolType = 18,
            ColdGlycolValue = 19,
            /// <summary>
            /// Load and Cycling are written as the constants 100 and 0 in every row the worker
            /// produces.
            /// </summary>
            Load = 20,
            Cycling = 21,
        }

        /// <summary>
        /// Builds the designer controls first, because modes is filled from mode1..mode4 and would
        /// otherwise hold nulls. The Calculate button is always shown and the SuperUser button only
        /// for super users; both raise ClickedButton, which Calculate_Click handles.
        /// </summary>
        public CapacityCycler_WW()
        {
            InitializeComponent();
            modes = new CapacityCyclerMode[4] { mode1, mode2, mode3, mode4 };

            ShowButtons = BottomButtons.Calculate;
            if (Common.showSuperUser) ShowButtons |= BottomButtons.SuperUser;
            ClickedButton += Calculate_Click;
        }

        /// <summary>
        /// Fills the localized captions, prepares the unit model and glycol lists, and wires the
        /// worker. The calculator starts as the placeholder _Empty class, so an instance exists
        /// before any unit code is chosen.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Common.ApplyResourceToControl(ResourceManagers.Magellano, this.control_container);
            folderBrowse.Caption = valnoLio.LocMain.folderSelect_Desc;
            fileFormat_Caption.Text = valnoLio.LocMain.CapacityCycler_FileFormat;
            DescLabel.Text = valnoLio.LocMain.CapacityCycler_Desc;
            calc_UnitCode.Text = valnoLio.LocMain.UnitCode;
            searchOneSize.Text = valnoLio.LocMain.CapacityCycler_OneSize;
            oneSizeDesc.Text = Common.ResX(valnoLio.LocMain.CapacityCycler_OneSizeDesc);
            compliantWithEN14511.Caption = string.Format(valnoLio.Selection.DataDeclaredAs, Common.GetEN14511label(MySession.Current.whichEN14511));
            Glycol.Text = valnoLio.Selection.Glycol;
            // Two entries: index 0 is the standard gas version and index 1 the alternative gas
            // that DoWork passes as hasOptionalXP10.
            optionalGasChoose.Setup(valnoLio.GeneralData.GasType, new string[] { valnoLio.GeneralData.GasType_4 + " - " + valnoLio.Selection.Version_Standard, valnoLio.GeneralData.GasType_7 });
            #region Software Load
            Assembly assembly = typeof(Generic).Assembly;
            // Reflection by full type name. Assembly.CreateInstance returns null when no such type
            // exists, and the cast then leaves uCalc null.
            uCalc = (Selection.water_to_water._Base)assembly.CreateInstance("Selection.water_to_water._Empty");
            #endregion

            searchOneSize.ToggleChanged += searchOneSize_ToggleChanged;

            #region ComboBox preparations
            // The handlers are attached before Setup, so if filling the model list raises
            // ItemChanged, UpdateModel (and through it UpdateCode) runs for the initial model.
            calc_UnitModel.ItemChanged += UpdateModel;
            calc_UnitCode.ItemChanged += UpdateCode;
            optionalGasChoose.ItemChanged += optionalXP10_ItemChanged;  
            // Labels and values are paired by position. The second array holds the strings that
            // UpdateModel passes to the catalog query and compares against to set the unit-type
            // flags.
            calc_UnitModel.Setup(
                new string[] {
                    valnoLio.Selection.calc_UnitModel_WaterReversible,
                    valnoLio.Selection.calc_UnitModel_GasReversible,
                    valnoLio.Selection.calc_UnitModel_cool,
                    valnoLio.Selection.calc_UnitModel_heat,
                    valnoLio.Selection.calc_UnitModel_poly
              },
                new object[] {
                "water_chiller",
                "water_heatpump",
                "water_coolingonly",
                "water_heatingonly",
                "water_multifunction"
              }
              );
            #endregion
            // In 60 Hz markets the EN14511 toggle is hidden and forced off, so the worker uses
            // CalculationRules.None; everywhere else it starts checked.
            if (CountryInfo.Frequency == 60)
            {
                compliantWithEN14511.Checked = false;
                compliantWithEN14511.Visible = false;
            }
            else compliantWithEN14511.Checked = true;

            // Order matters: DoWork maps index 0 to ethylene and any other index to propylene, and
            // both export headers describe glycol types 0 and 1 in the same way.
            Glycol.Setup(
                new string[] {
                   valnoLio.Selection.Glycol_Ethylene,
                   valnoLio.Selection.Glycol_Propylene
              }
              );
            Glycol.SelectedIndex = 0;

            // Both options must be on before the worker runs. DoWork calls ReportProgress once per
            // point, which throws when reporting is disabled, and cancelAsyncButton_Click cancels
            // only when support is enabled.
            bWorker.WorkerReportsProgress = true;
            bWorker.WorkerSupportsCancellation = true;
            bWorker.DoWork += bWorker_DoWork;
            bWorker.ProgressChanged += bWorker_ProgressChanged;
            bWorker.RunWorkerCompleted += bWorker_RunWorkerCompleted;

            iSys.SetInternationalSystem();
            base.OnLoad(e);
        }

        /// <summary>
        /// Refills the unit code list from the catalog for the selected model type, keeps only the
        /// codes that Generic.IsSelectable accepts, and records which unit type is active. If the
        /// catalog returns null, it returns before touching the flags or the code list, so the
        /// previous state remains.
        /// </summary>
        private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
        {
            string selectedType = calc_UnitModel.SelectedValue.ToString();
            List<string> codes = new List<string>();
            List<string> values = new List<string>();

            DataTable dt = Generic.GetCatalogData("UNITLIST_NO-OOP", selectedType);
            if (dt == null) return;
            foreach (DataRow row in dt.Rows)
            {
                // FullName becomes the visible item and Code the value that UpdateCode later reads
                // back, paired by position in the two lists.
                if (Generic.IsSelectable(row["Code"].ToString()))
                {
                    codes.Add(row["FullName"].ToString());
                    values.Add(row["Code"].ToString());
                }
            }

            // At most one comparison can match. For water_chiller all four flags stay false, so
            // the worker takes its non-heat-pump branches and the XML export type becomes co.
            isHeatPump = (selectedType == "water_heatpump");
            isCoolingOnly = (selectedType == "water_coolingonly");
            isHeatingOnly = (selectedType == "water_heatingonly");
            isPolyvalent = (selectedType == "water_multifunction");

            // The flags are set before Setup, so if Setup raises ItemChanged, UpdateCode already
            // sees the new unit type.
            calc_UnitCode.Setup(codes.ToArray(), values.ToArray());
        }

        /// <summary>
        /// Rebuilds everything that depends on the unit code: a new ConfigBuilder in
        /// panel_configurator, a calculator for that code, and the condition blocks with ranges and
        /// defaults read from that calculator. Each block starts hidden and is re-enabled according
        /// to unit type. mode3 and mode4 are laid out for recovery or mixed mode but stay hidden
        /// until config_Changed, called at the end, decides from the configuration.
        /// </summary>
        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            string uValues = calc_UnitCode.SelectedValue.ToString();

            // configurator
            {
                // The previous configurator is disposed and the panel cleared before the new one
                // is docked, so the panel holds a single configurator raising config_Changed.
                if (config != null) config.Dispose();
                // set this.config
                config = new ConfigBuilder(uValues);
                config.Dock = DockStyle.Top;
                config.OptionChanged += config_Changed;
                panel_configurator.Controls.Clear();
                panel_configurator.Controls.Add(config);
                searchOneSize.Checked = true; // this because it usually can be unchecked after changing Unitcode
            }

            #region Software Load
            // The class name is built from the code with its twin suffix removed, so twin variants
            // use the class of their base code, while Init still receives the full code. If no
            // class has that name, CreateInstance returns null and the Init call fails.
            uCalc = (Selection.water_to_water._Base)assembly.CreateInstance("Selection.water_to_water." + Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(uValues));
            uCalc.Init(uValues, eSelectionType.Standard, config.CommercialCode);
            #endregion

            #region Condition rows setups
            // mode1 is reset just below; mode2..mode4 start hidden so that only the blocks that
            // apply to this unit type reappear.
            mode2.OperationMode = eCalcWhere.Hidden;
            mode3.OperationMode = eCalcWhere.Hidden;
            mode4.OperationMode = eCalcWhere.Hidden;

            // Heating-only units get no cooling block. Every other type gets mode1 as a cooling
            // block with source-side and system-side leaving temperatures.
            if (isHeatingOnly)
            {
                mode1.OperationMode = eCalcWhere.Hidden;
            }
            else
            {
                mode1.OperationMode = eCalcWhere.Cooling;
                #region Set row params
                mode1.Title = valnoLio.Selection.Cooling;
                // Row 1 is the source-side leaving water temperature. Its limits and default come
                // from the calculator's COOLING_GEO values, and the cycle list starts as that
                // single default value.
                mode1.SetupRow1(
                    valnoLio.Selection.tempWaterOut + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")"
                    , valnoLio.LocMain.CapacityCycler_InputValues_howto
                    , null
                    , valnoLio.LocMain.CapacityCycler_FixedValues_howto
                    , uCalc.COOLING_GEO_WATER_OUT_MIN
                    , uCalc.COOLING_GEO_WATER_OUT_MAX
                    , uCalc.COOLING_GEO_WATER_OUT
                    , new double[] { uCalc.COOLING_GEO_WATER_OUT }
                    , 5
                    , 2
                    , 20
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperature)
                    );
                // The second value of row 1 is the source-side temperature difference. DoWork
                // reads it as wGEOstep and uses it to derive the exchanger inlet temperature.
                mode1.SetupRow1SecondValue(
                    valnoLio.Selection.DeltaT + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")"
                    , uCalc.COOLING_GEO_WATER_DT
                    , uCalc.COOLING_GEO_WATER_DT_MIN
                    , uCalc.COOLING_GEO_WATER_DT_MAX
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff)
                    );
                mode1.SetupRow1GlycolCaption(
                    valnoLio.Selection.Glycol_minValue + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")");
                // ^^^^^^^^^^^^^^^^^^^^^^^^^^
                mode1.SetupRow2(
                    valnoLio.Selection.tempWaterOut + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")"
                    , valnoLio.LocMain.CapacityCycler_InputValues_howto
                    , null
                    , valnoLio.LocMain.CapacityCycler_FixedValues_howto
                    , uCalc.COOLING_USR_WATER_OUT_MIN
                    , uCalc.COOLING_USR_WATER_OUT_MAX
                    , uCalc.COOLING_USR_WATER_OUT
                    , new double[] { uCalc.COOLING_USR_WATER_OUT }
                    , 5
                    , 2
                    , 20
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperature)
                    );
                // The system-side difference, which DoWork reads as wUSRstep.
                mode1.SetupRow2SecondValue(
                    valnoLio.Selection.DeltaT + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")"
                    , uCalc.COOLING_USR_WATER_DT
                    , uCalc.COOLING_USR_WATER_DT_MIN
                    , uCalc.COOLING_USR_WATER_DT_MAX
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff)
                    );
                mode1.SetupRow2GlycolCaption(
                    valnoLio.Selection.Glycol_minValue + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")");
                #endregion

                // The ten flags choose which parts of CapacityCyclerMode are shown. The cooling
                // and heating blocks use the same pattern, while the recovery and mixed blocks use
                // different ones.
                mode1.UpdateVisibility(
                    false
                    , true
                    , true
                    , true
                    , true
                    , false
                    , true
                    , true
                    , true
                    , true
                    );
            }

            // Every type except cooling-only gets the heating block in mode2, with limits taken
            // from the calculator's HEATING values.
            if (!isCoolingOnly)
            {
                mode2.OperationMode = eCalcWhere.Heating;

                #region Set row params
                mode2.Title = valnoLio.Selection.Heating;
                mode2.SetupRow1(
                    valnoLio.Selection.tempWaterOut + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")"
                    , valnoLio.LocMain.CapacityCycler_InputValues_howto
                    , null
                    , valnoLio.LocMain.CapacityCycler_FixedValues_howto
                    , uCalc.HEATING_GEO_WATER_OUT_MIN
                    , uCalc.HEATING_GEO_WATER_OUT_MAX
                    , uCalc.HEATING_GEO_WATER_OUT
                    , new double[] { uCalc.HEATING_GEO_WATER_OUT }
                    , 5
                    , 2
                    , 20
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperature)
                    );
                mode2.SetupRow1SecondValue(
                    valnoLio.Selection.DeltaT + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")"
                    , uCalc.HEATING_GEO_WATER_DT
                    , uCalc.HEATING_GEO_WATER_DT_MIN
                    , uCalc.HEATING_GEO_WATER_DT_MAX
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff)
                    );
                mode2.SetupRow1GlycolCaption(valnoLio.Selection.Glycol_minValue + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")");
                // ^^^^^^^^^^^^^^^^^^^^^^^^^^
                mode2.SetupRow2(
                    valnoLio.Selection.tempWaterOut + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")"
                    , valnoLio.LocMain.CapacityCycler_InputValues_howto
                    , null
                    , valnoLio.LocMain.CapacityCycler_FixedValues_howto
                    , uCalc.HEATING_USR_WATER_OUT_MIN
                    , uCalc.HEATING_USR_WATER_OUT_MAX
                    , uCalc.HEATING_USR_WATER_OUT
                    , new double[] { uCalc.HEATING_USR_WATER_OUT }
                    , 5
                    , 2
                    , 15
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperature)
                    );
                mode2.SetupRow2SecondValue(
                    valnoLio.Selection.DeltaT + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")"
                    , uCalc.HEATING_USR_WATER_DT
                    , uCalc.HEATING_USR_WATER_DT_MIN
                    , uCalc.HEATING_USR_WATER_DT_MAX
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff)
                    );
                mode2.SetupRow2GlycolCaption(
                    valnoLio.Selection.Glycol_minValue + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")");
                #endregion

                mode2.UpdateVisibility(
                    false
                    , true
                    , true
                    , true
                    , true
                    , false
                    , true
                    , true
                    , true
                    , true
                    );
            }
            
            // Units whose configurator has a heat_recovery key get a recovery pair. mode3 repeats
            // the cooling limits as the fixed cooling condition and is linked to Recovery, while
            // mode4 cycles the recovery water. Both stay hidden here, and config_Changed shows
            // them when recovery is selected.
            if (config.ExistKey("heat_recovery"))
            {
                mode3.OperationMode = eCalcWhere.Hidden;
                // With LinkModeTo set, the worker skips mode3 as a block of its own and reads it
                // only as the fixed cooling side when it processes the Recovery block.
                mode3.LinkModeTo = eCalcWhere.Recovery;
                mode3.Title = valnoLio.Selection.GroupRec + " (" + valnoLio.Selection.Cooling + ")";
                mode3.SetupRow1(
                    valnoLio.Selection.tempWaterOut + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")"
                    , valnoLio.LocMain.CapacityCycler_InputValues_howto
                    , null
                    , valnoLio.LocMain.CapacityCycler_FixedValues_howto
                    , uCalc.COOLING_GEO_WATER_OUT_MIN
                    , uCalc.COOLING_GEO_WATER_OUT_MAX
                    , uCalc.COOLING_GEO_WATER_OUT
                    , new double[] { uCalc.COOLING_GEO_WATER_OUT }
                    , 5
                    , 2
                    , 20
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperature)
                    );
                mode3.SetupRow1SecondValue(
                    valnoLio.Selection.DeltaT + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")"
                    , uCalc.COOLING_GEO_WATER_DT
                    , uCalc.COOLING_GEO_WATER_DT_MIN
                    , uCalc.COOLING_GEO_WATER_DT_MAX
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff)
                    );
                mode3.SetupRow1GlycolCaption(valnoLio.Selection.Glycol_minValue + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")");
                // ^^^^^^^^^^^^^^^^^^^^^^^^^^
                mode3.SetupRow2(
                    valnoLio.Selection.tempWaterOut + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")"
                    , valnoLio.LocMain.CapacityCycler_InputValues_howto
                    , null
                    , valnoLio.LocMain.CapacityCycler_FixedValues_howto
                    , uCalc.COOLING_USR_WATER_OUT_MIN
                    , uCalc.COOLING_USR_WATER_OUT_MAX
                    , uCalc.COOLING_USR_WATER_OUT
                    , new double[] { uCalc.COOLING_USR_WATER_OUT }
                    , 5
                    , 2
                    , 20
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperature)
                    );
                mode3.SetupRow2SecondValue(
                    valnoLio.Selection.DeltaT + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")"
                    , uCalc.COOLING_USR_WATER_DT
                    , uCalc.COOLING_USR_WATER_DT_MIN
                    , uCalc.COOLING_USR_WATER_DT_MAX
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff)
                    );
                mode3.SetupRow2GlycolCaption(valnoLio.Selection.Glycol_minValue + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")");

                mode3.UpdateVisibility(
                    true
                    , false
                    , false
                    , true
                    , true
                    , true
                    , false
                    , false
                    , true
                    , true
                    );
                #region Setup Row 4
                // mode4 cycles only its first row, the recovery leaving water, using RECOVERY_
                // limits. DoWork reads its Row1CycleValues, Row1SecondValue and Row1MinGlycol for
                // the inner recovery exchanger.
                mode4.OperationMode = eCalcWhere.Hidden;
                mode4.Title = valnoLio.Selection.GroupRec + " (" + valnoLio.Selection.Heating + ")";
                mode4.SetupRow1(
                    valnoLio.Selection.tempWaterOut
                    , valnoLio.LocMain.CapacityCycler_InputValues_howto
                    , null
                    , valnoLio.LocMain.CapacityCycler_FixedValues_howto
                    , uCalc.RECOVERY_WATER_OUT_MIN
                    , uCalc.RECOVERY_WATER_OUT_MAX
                    , uCalc.RECOVERY_WATER_OUT
                    , new double[] { uCalc.RECOVERY_WATER_OUT }
                    , 5
                    , 1
                    , 15
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperature)
                    );
                mode4.SetupRow1SecondValue(
                    valnoLio.Selection.DeltaT
                    , uCalc.RECOVERY_WATER_DT
                    , uCalc.RECOVERY_WATER_DT_MIN
                    , uCalc.RECOVERY_WATER_DT_MAX
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff)
                    );
                mode4.SetupRow1GlycolCaption(valnoLio.Selection.Glycol_minValue + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")");

                mode4.UpdateVisibility(
                    false
                    , true
                    , true
                    , true
                    , true
                    , false
                    , false
                    , false
                    , false
                    , false
                    );
                #endregion
            }

            // Polyvalent units reuse mode3 and mode4 for mixed mode and override any recovery
            // setup made above. mode3 holds the cooling side, with system-side limits, and mode4
            // the heating side.
            if (isPolyvalent)
            {
                mode3.OperationMode = eCalcWhere.Hidden;
                mode3.LinkModeTo = eCalcWhere.Recovery;
                mode3.Title = valnoLio.Selection.MixedMode + " (" + valnoLio.Selection.Cooling + ")";
                // The help texts are null here and only row 1 is configured, so this block offers
                // a single system-side temperature and its difference.
                mode3.SetupRow1(valnoLio.Selection.tempWaterOut
                    , null, null, null
                    , uCalc.COOLING_USR_WATER_OUT_MIN
                    , uCalc.COOLING_USR_WATER_OUT_MAX
                    , uCalc.COOLING_USR_WATER_OUT
                    , new double[] { uCalc.COOLING_USR_WATER_OUT }
                    , 5
                    , 2
                    , 20
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperature)
                    );
                mode3.SetupRow1SecondValue(
                    valnoLio.Selection.DeltaT
                    , uCalc.COOLING_USR_WATER_DT
                    , uCalc.COOLING_USR_WATER_DT_MIN
                    , uCalc.COOLING_USR_WATER_DT_MAX
                    , Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff)
                    );
                mode3.SetupRow1GlycolCaption(valnoLio.Selection.Glycol_minValue + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")");

                mode3.UpdateVisibility(
                    true
                    , false
                    , false
                    , true
                    , true
                    , false
                    , false
                    , false
                    , false
                    , false
                    );
                #region Setup Row 4
                mode4.OperationMode = eCalcWhere.Hidden;
                if (isPolyvalent)
                {
                    // A plant_type value of 2 gives the heating side the RECOVERY_ limits and the
                    // DHWside title. Any other plant type uses the system-side HEATING limits.
                    if (config.IsValue("plant_type", "2".ToString()))
                    {
                        mode4.Title = valnoLio.Selection.MixedMode + " (" + valnoLio.Selection.Heating + " - " + valnoLio.Selection.DHWside + ")";
                        mode4.SetupRow1(
                            valnoLio.Selection.tempWaterOut
                            , valnoLio.LocMain.CapacityCycler_InputValues_howto
                            , null
                            , valnoLio.LocMain.CapacityCycler_FixedValues_howto
                            , uCalc.RECOVERY_WATER_OUT_MIN
                            , uCalc.RECOVERY_WATER_OUT_MAX
                            , uCalc.RECOVERY_WATER_OUT
                            , new double[] { uCalc.RECOVERY_WATER_OUT }
                            , 5
                            , 1
                            , 15
                            , Common.GetMemberName(() => AldenexSystem.WaterTemperature)
                            );
                        mode4.SetupRow1SecondValue(
                            valnoLio.Selection.DeltaT
                            , uCalc.RECOVERY_WATER_DT
                            , uCalc.RECOVERY_WATER_DT_MIN
                            , uCalc.RECOVERY_WATER_DT_MAX
                            , Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff)
                            );
                    }
                    else
                    {
                        mode4.Title = valnoLio.Selection.MixedMode + " (" + valnoLio.Selection.Heating + ")";
                        mode4.SetupRow1(valnoLio.Selection.tempWaterOut
                            , valnoLio.LocMain.CapacityCycler_InputValues_howto
                            , null
                            , valnoLio.LocMain.CapacityCycler_FixedValues_howto
                            , uCalc.HEATING_USR_WATER_OUT_MIN
                            , uCalc.HEATING_USR_WATER_OUT_MAX
                            , uCalc.HEATING_USR_WATER_OUT
                            , new double[] { uCalc.HEATING_USR_WATER_OUT }
                            , 5
                            , 1
                            , 15
                            , Common.GetMemberName(() => AldenexSystem.WaterTemperature)
                            );
                        mode4.SetupRow1SecondValue(
                            valnoLio.Selection.DeltaT
                            , uCalc.HEATING_USR_WATER_DT
                            , uCalc.HEATING_USR_WATER_DT_MIN
                            , uCalc.HEATING_USR_WATER_DT_MAX
                            , Common.GetMemberName(() => AldenexSystem.WaterTemperatureDiff)
                            );
                    }
                }
                mode4.SetupRow1GlycolCaption(valnoLio.Selection.Glycol_minValue + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")");

                mode4.UpdateVisibility(
                    false
                    , true
                    , true
                    , true
                    , true
                    , false
                    , false
                    , false
                    , false
                    , false
                    );
                #endregion
            }
            #endregion

            // to be sure that each mode is on top of the other
            for (int n = 0; n < modes.Length; n++)
            {
                // Hidden blocks are removed from view. Calling BringToFront in index order leaves
                // mode4 at the front of the z-order; because WinForms lays out top-docked controls
                // starting from the back of the z-order, the blocks end up stacked on screen in
                // the order mode1..mode4, below the other rows.
                modes[n].Visible = (modes[n].OperationMode != eCalcWhere.Hidden);
                modes[n].BringToFront(); // so we get mode1 under mode2...
            }

            // config_Changed otherwise runs only on option changes, so it is called once here to
            // apply the recovery and gas-selector rules to the new configuration.
            config_Changed(null, new ConfigBuilder.OptionArgs()); // to be sure to set the optional parameters
        }

        /// <summary>
        /// Applies the visibility that depends on the configuration: the recovery or mixed-mode
        /// pair (mode3 as Cooling, mode4 as Recovery) and the optional gas selector. It runs on
        /// every configurator option change, at the end of UpdateCode and after a gas choice.
        /// </summary>
        private void config_Changed(object sender, ConfigBuilder.OptionArgs e)
        {
            // get if there's optional XP10
            bool showXP10 = false;

            if (config == null) return;

            // For recovery-capable units the pair is shown unless heat_recovery holds the value
            // "°"; for polyvalent units it is always shown. Example: heat_recovery present with
            // another value makes mode3 Cooling and mode4 Recovery, both visible; the worker then
            // computes mode4 and reads mode3 as its fixed cooling side.
            if (config.ExistKey("heat_recovery") || isPolyvalent)
            {
                if (!config.IsValue("heat_recovery", "°") || isPolyvalent)
                {
                    mode3.OperationMode = eCalcWhere.Cooling;
                    mode4.OperationMode = eCalcWhere.Recovery;
                }
                else
                {
                    mode3.OperationMode = eCalcWhere.Hidden;
                    mode4.OperationMode = eCalcWhere.Hidden;
                }

                // Same visibility and stacking step as in UpdateCode, repeated because the pair's
                // OperationMode has just changed.
                for (int n = 0; n < modes.Length; n++)
                {
                    modes[n].Visible = (modes[n].OperationMode != eCalcWhere.Hidden);
                    modes[n].BringToFront();
                }
            }
            // The gas selector is offered only for the codes listed. The comparison is made after
            // the twin suffix is removed, so twin variants of a listed code match too.
            switch (Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(config.UnitCode))
            {
                case "BSA_1805_60HZ_CO":
                case "BWF_1709_60HZ_CO":
                case "HWF_CL":
                case "HWF_CO":
                case "WSH_HP":
                case "HWS_1603_CL":
                case "HWS_1603_CO":
                case "WF_1807_CL":
                case "WF_1605_CO":
                case "WS_1603_CL":
                case "WS_1603_CO":
                    showXP10 = true;
                    break;
            }

            // finally show panel
            optionalGasChoose.Visible = showXP10;
        }

        /// <summary>
        /// Re-runs config_Changed when the gas choice changes; nothing happens while the selector
        /// is hidden.
        /// </summary>
        private void optionalXP10_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            if (optionalGasChoose.Visible) config_Changed(null, new ConfigBuilder.OptionArgs());
        }

        /// <summary>
        /// Switches between computing only the chosen size and computing all sizes. When checked,
        /// the configurator is bound to matching options, shows sizes and is reset to its first
        /// size option. When unchecked, binding stops and sizes are hidden. The toggle is ignored
        /// until a configurator exists.
        /// </summary>
        private void searchOneSize_ToggleChanged(object sender, BasicToggleRow.ToggledItem e)
        {
            if (config == null) return;
            if (searchOneSize.Checked)
            {
                config.BindToMatches = true;
                config.ShowSizes = true;
                config.OptionIndex("size", 0);
            }
            else
            {
                config.BindToMatches = false;
                config.ShowSizes = false;
            }
        }

        /// <summary>
        /// Validates the inputs, resets the result table and error log, and starts the worker under
        /// a modal progress form. Pressing SuperUser does nothing here; its pressed state is read
        /// elsewhere through BottomButtonState, where it keeps failed points and adds an errors
        /// column.
        /// </summary>
        private void Calculate_Click(object sender, ButtonsArgs e)
        {
            e.handled = true;
            if (e.FiredButton == BottomButtons.SuperUser)
            {
                return;
            }

            // exit if the table had errors
            for (int i = 0; i < modes.Length; i++)
            {
                // Only visible blocks are checked, so hidden blocks with invalid values do not
                // stop the run.
                if (modes[i].Visible && modes[i].HasErrors) return;
            }

            // initialize our table and its columns
            sourceTable = new System.Data.DataTable();
            // An empty TableName marks the table as untitled; DoWork names it from the first
            // accepted configuration.
            sourceTable.TableName = string.Empty;
            // Columns are named col0..col21 in table_data order: comCode and mode hold strings,
            // the rest doubles. The extra string column at index enumCount (col22) holds the
            // joined error text.
            for (int i = 0; i < enumCount; i++)
            {
                if (i == (int)table_data.comCode || i == (int)table_data.mode) sourceTable.Columns.Add("col" + i.ToString(), typeof(string));
                else sourceTable.Columns.Add("col" + i.ToString(), typeof(double));
            }
            sourceTable.Columns.Add("col" + enumCount.ToString(), typeof(string));

            errorLog.Clear();

            // Checked before starting, so a missing folder stops the run before any calculation.
            if (!Directory.Exists(folderBrowse.Text))
            {
                MessageBox.Show(this, valnoLio.LocMain.folderSelect_Empty, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            // A click while the worker is running is ignored. RunWorkerAsync returns at once, and
            // ShowDialog then blocks this handler until the cancel or completion handler closes
            // pBar.
            if (!bWorker.IsBusy)
            {
                // set progressbar
                pBar = new ProgressBarForm();
                // Cancel on the progress form routes to cancelAsyncButton_Click. The worker later
                // replaces the message with a caption for each block.
                pBar.Canceled += cancelAsyncButton_Click;
                pBar.ShowIndexes = false;
                pBar.Message = valnoLio.LocMain.JS_PleaseWait;
                // start calculation
                bWorker.RunWorkerAsync();
                // show progressbarform
                pBar.ShowDialog(this);
            }
        }

        /// <summary>
        /// Requests cancellation and closes the progress form. The worker checks
        /// CancellationPending only before each point, so the point in progress finishes first.
        /// </summary>
        private void cancelAsyncButton_Click(object sender, EventArgs e)
        {
            if (bWorker.WorkerSupportsCancellation)
            {
                bWorker.CancelAsync();
                // RunWorkerCompleted calls Close on the form again once the worker stops, then
                // sees Cancelled and returns without saving.
                pBar.Close();
            }
        }

        /// <summary>
        /// Worker-thread body. For each visible block not linked to another, it reads the
        /// conditions from the UI through Invoke. Then, for every size that a fresh ConfigEngine
        /// accepts, it builds a calculator and crosses every source-side cycle value with every
        /// system-side one. Each point fills a sWWchiller, calls GetUnitData and appends one or two
        /// rows to sourceTable; rejected sizes go to errorLog.
        /// </summary>
        private void bWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Linked blocks (mode3 in recovery or mixed mode) are excluded here and read only as
            // the fixed side of the Recovery block.
            CapacityCyclerMode[] todoModes = modes.Where(o => o.OperationMode != eCalcWhere.Hidden && o.LinkModeTo == eCalcWhere.Unknown).ToArray();
            string[] sizes = null;
            double coolGEOwout = 0;
            double coolGEOstep = 0;
            int coolGEOglycol = 0;
            double coolUSRwout = 0;
            double coolUSRstep = 0;
            int coolUSRglycol = 0;
            // Single-element defaults; the Invoke below replaces both lists for every block.
            double[] outCycle = new double[1];
            double[] inCycle = new double[1];
            double wGEOstep = 0;
            double wUSRstep = 0;
            bool en14511 = false;
            bool oneSize = true;
            string uValues = null;
            GlycolType glycolType = GlycolType.Etilenico;
            bool hasXP10 = false;
            int min_GEOglycol = 0;
            int min_USRglycol = 0;

            for (int mi = 0; mi < todoModes.Length; mi++) // match each row of conditions
            {
                // retrieve useful parameters
                Invoke(new MethodInvoker(() =>
                {
                    // The controls belong to the UI thread, so they are read inside Invoke and
                    // copied into locals that the loops below use.
                    oneSize = searchOneSize.Checked;
                    // A Recovery block takes its cooling side from the linked block: both rows of
                    // mode3 give fixed source and system conditions. outCycle is reduced to a
                    // single value, so the outer point loop runs once and only the recovery water
                    // in inCycle is cycled.
                    if (todoModes[mi].OperationMode == eCalcWhere.Recovery)
                    {
                        // mode4 becomes Recovery only in the cases where UpdateCode linked mode3
                        // to Recovery, so this lookup finds mode3.
                        CapacityCyclerMode recRow1 = modes.Where(o => o.LinkModeTo == todoModes[mi].OperationMode).ToArray()[0];
                        coolGEOwout = recRow1.Row1Full;
                        coolGEOstep = recRow1.Row1SecondValue;
                        coolGEOglycol = recRow1.Row1MinGlycol;
                        coolUSRwout = recRow1.Row2Full;
                        coolUSRstep = recRow1.Row2SecondValue;
                        coolUSRglycol = recRow1.Row2MinGlycol;

                        outCycle = new double[] { coolGEOwout }; // yes! this is not an error
                        inCycle = todoModes[mi].Row1CycleValues; // recover row
                        wUSRstep = todoModes[mi].Row1SecondValue;
                        min_USRglycol = todoModes[mi].Row1MinGlycol;
                    }
                    else
                    {
                        // Cooling and heating blocks cycle both rows. Row 1 (source side) supplies
                        // outCycle, wGEOstep and the source glycol; row 2 (system side) supplies
                        // inCycle, wUSRstep and the system glycol.
                        outCycle = todoModes[mi].Row1CycleValues;
                        wGEOstep = todoModes[mi].Row1SecondValue;
                        min_GEOglycol = todoModes[mi].Row1MinGlycol;
                        inCycle = todoModes[mi].Row2CycleValues;
                        wUSRstep = todoModes[mi].Row2SecondValue;
                        min_USRglycol = todoModes[mi].Row2MinGlycol;
                    }

                    // The glycol type is read once per block and applied to every exchanger.
                    if (Glycol.SelectedIndex == 0) glycolType = GlycolType.Etilenico;
                    else glycolType = GlycolType.Propilenico;

                    en14511 = compliantWithEN14511.Checked;

                    // The optional gas counts only when the selector is visible, so a choice left
                    // on a hidden selector is ignored.
                    hasXP10 = optionalGasChoose.Visible && optionalGasChoose.SelectedIndex == 1;

                    uValues = calc_UnitCode.SelectedValue.ToString();
                }));

                // prepare generic configurator
                ConfigEngine thisConfig = new ConfigEngine(uValues);

                // how many sizes are we going to process?
                if (oneSize) sizes = new string[1] { config.GetKey("size") };
                else sizes = config.ReadSizeList();

                // initialize progress indicator
                Invoke(new MethodInvoker(() =>
                {
                    // The progress maximum is the number of points: sizes × source values × system
                    // values, with an empty list counted as 1. Example: 3 sizes, 4 source values
                    // and 2 system values give 24 steps, one per ReportProgress in the inner loop.
                    pBar.Value = 0;
                    pBar.Maximum = sizes.Length * (outCycle.Length == 0 ? 1 : outCycle.Length) * (inCycle.Length == 0 ? 1 : inCycle.Length);
                    // The block caption is the localized name of its OperationMode; a polyvalent
                    // Recovery block uses the MixedMode text instead.
                    string condName = Common.ResX(ResourceManagers.Magellano, Enum.GetName(typeof(eCalcWhere), todoModes[mi].OperationMode));
                    if (isPolyvalent && todoModes[mi].OperationMode == eCalcWhere.Recovery) condName = valnoLio.Selection.MixedMode;
                    pBar.Message = condName + ": " + valnoLio.LocMain.JS_PleaseWait;
                }));

                foreach (string size in sizes)
                {
                    // Each size reuses the options currently chosen in config and replaces only
                    // the size entry, at the index ConfigEngine reports for the size key.
                    List<string> values = config.GetChosenOptions();
                    values[thisConfig.GetKeyIndex("size")] = size;

                    // is the chosen size allowed?
                    if (thisConfig.SetConfiguration(values))
                    {
                        #region Software Load
                        // A fresh calculator for each size, built from the configured unit code as
                        // in UpdateCode. prefillPolyvalentStructures reads its default conditions,
                        // so it must be this size's instance.
                        uCalc = (Selection.water_to_water._Base)assembly.CreateInstance("Selection.water_to_water." + Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(thisConfig.UnitCode));
                        uCalc.Init(thisConfig.UnitCode, eSelectionType.Standard, thisConfig.CommercialCode);
                        #endregion
                        // Each new instance is switched to CapacityCycler mode and given the gas
                        // flag, and SkipStatusOnErrors follows the SuperUser button state.
                        uCalc.CalculationMode = Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.CapacityCycler;
                        uCalc.hasOptionalXP10 = hasXP10;
                        uCalc.SkipStatusOnErrors = BottomButtonState(BottomButtons.SuperUser);
                        // setting table title
                        if (string.IsNullOrEmpty(sourceTable.TableName))
                        {
                            // The title is set once, from the first accepted size. Multi-size runs
                            // replace the size inside the commercial code with the size range.
                            // Example: code "AB-020-X", size "020" and sizes 010..040 give
                            // "AB-[010-040]-X"; string.Replace changes every occurrence of the
                            // size text.
                            if (oneSize) sourceTable.TableName = thisConfig.CommercialCode;
                            else sourceTable.TableName = thisConfig.CommercialCode.Replace(thisConfig.GetKey("size"), string.Format("[{0}-{1}]", sizes[0], sizes[sizes.Length - 1]));
                        }

                        // match each row of conditions with each of ambient temperatures 
                        sWWchiller uDS = new sWWchiller();
                        uDS.UnitCode = thisConfig.UnitCode;
                        uDS.UnitSize = thisConfig.GetKey("size");
                        uDS.CommercialCode = thisConfig.CommercialCode;
                        // With the EN14511 toggle on, the session's EN14511 rule applies;
                        // otherwise no rule applies.
                        uDS.CalculationRule = en14511 ? MySession.Current.whichEN14511 : CalculationRules.None;

                        // Fouling defaults to zero and takes fixed values when the unit lists
                        // either certification key. The second check runs after the first, so a
                        // unit with both keys gets the second pair.
                        string[] certs = Generic.GetUnitCertifications(uDS.UnitCode);
                        double innerdirt = 0;
                        double outerdirt = 0;
                        uDS.Results.Cooling.OuterExchanger.Fouling = 0;
                        uDS.Results.Heating.OuterExchanger.Fouling = 0;
                        uDS.Results.Cooling.InnerExchanger.Fouling = 0;
                        uDS.Results.Heating.InnerExchanger.Fouling = 0;

                        if (Generic.CheckCertification(certs, "AHRI-water-550"))
                        {
                            innerdirt = 1.76110194E-05;
                            outerdirt = 4.4027549E-05;
                        }
                        if (Generic.CheckCertification(certs, "AHRI-water-551"))
                        {
                            innerdirt = 1.8E-05;
                            outerdirt = 4.4E-05;
                        }
                        // Heat pump, polyvalent and heating-only units put outerdirt on the outer
                        // exchangers and innerdirt on the inner ones; every other type swaps the
                        // two values.
                        if (isHeatPump || isPolyvalent || isHeatingOnly)
                        {
                            uDS.Results.Cooling.OuterExchanger.Fouling = outerdirt;
                            uDS.Results.Heating.OuterExchanger.Fouling = outerdirt;
                            uDS.Results.Cooling.InnerExchanger.Fouling = innerdirt;
                            uDS.Results.Heating.InnerExchanger.Fouling = innerdirt;
                        }
                        else
                        {
                            uDS.Results.Cooling.OuterExchanger.Fouling = innerdirt;
                            uDS.Results.Heating.OuterExchanger.Fouling = innerdirt;
                            uDS.Results.Cooling.InnerExchanger.Fouling = outerdirt;
                            uDS.Results.Heating.InnerExchanger.Fouling = outerdirt;
                        }
                        // All three result sections start disabled, and each point enables only
                        // the sections its block needs.
                        uDS.Results.Cooling.ToDo = false;
                        uDS.Results.Heating.ToDo = false;
                        uDS.Results.Recovery.ToDo = false;

                        for (int o = 0; o < outCycle.Length; o++)
                        {
                            for (int i = 0; i < inCycle.Length; i++)
                            {
                                // Cancellation is checked before each point. Returning with
                                // e.Cancel set makes RunWorkerCompleted see Cancelled and skip
                                // saving.
                                if (bWorker.CancellationPending) { e.Cancel = true; return; }
                                // For polyvalent units every section, JollyData included, is first
                                // filled with the calculator's default conditions; the branch
                                // below then overwrites the section being cycled.
                                if (isPolyvalent)
                                {
                                    prefillPolyvalentStructures(ref uDS);
                                }
                                // if scroller row is cooling (or heat recovery when in the very first row)
                                if (todoModes[mi].OperationMode == eCalcWhere.Cooling)
                                {
                                    // Cooling: the outer exchanger takes the source value with
                                    // inlet = outlet − step, and the inner exchanger takes the
                                    // system value with inlet = outlet + step. Example: source 30
                                    // with step 5 gives an outer inlet of 25; system 7 with step 5
                                    // gives an inner inlet of 12. Values are rounded to two
                                    // decimals before the inlet is derived.
                                    uDS.Results.Cooling.ToDo = true;
                                    uDS.Results.Cooling.OuterExchanger.OutletTemperature = Math.Round(outCycle[o], 2);
                                    uDS.Results.Cooling.OuterExchanger.ThermalStep = Math.Round(wGEOstep, 2);
                                    uDS.Results.Cooling.OuterExchanger.InletTemperature = uDS.Results.Cooling.OuterExchanger.OutletTemperature - uDS.Results.Cooling.OuterExchanger.ThermalStep;
                                    uDS.Results.Cooling.OuterExchanger.GlycolType = glycolType;
                                    uDS.Results.Cooling.OuterExchanger.Glycol = min_GEOglycol;

                                    uDS.Results.Cooling.InnerExchanger.OutletTemperature = Math.Round(inCycle[i], 2);
                                    uDS.Results.Cooling.InnerExchanger.ThermalStep = Math.Round(wUSRstep, 2);
                                    uDS.Results.Cooling.InnerExchanger.InletTemperature = uDS.Results.Cooling.InnerExchanger.OutletTemperature + uDS.Results.Cooling.InnerExchanger.ThermalStep;
                                    uDS.Results.Cooling.InnerExchanger.GlycolType = glycolType;
                                    uDS.Results.Cooling.InnerExchanger.Glycol = min_USRglycol;
                                }
                                // if scroller row is heating
                                if (todoModes[mi].OperationMode == eCalcWhere.Heating)
                                {
                                    // For heat pump, heating-only and polyvalent types, heating
                                    // mirrors cooling: the outer exchanger takes the source value
                                    // with inlet = outlet + step, and the inner exchanger the
                                    // system value with inlet = outlet − step. Example: system 45
                                    // with step 5 gives an inner inlet of 40.
                                    uDS.Results.Heating.ToDo = true;

                                    // if mode is scrolled by outdoor temperature
                                    if (isHeatPump || isHeatingOnly || isPolyvalent)
                                    {
                                        uDS.Results.Heating.OuterExchanger.OutletTemperature = Math.Round(outCycle[o], 2);
                                        uDS.Results.Heating.OuterExchanger.ThermalStep = Math.Round(wGEOstep, 2);
                                        uDS.Results.Heating.OuterExchanger.InletTemperature = uDS.Results.Heating.OuterExchanger.OutletTemperature + uDS.Results.Heating.OuterExchanger.ThermalStep;
                                        uDS.Results.Heating.OuterExchanger.GlycolType = glycolType;
                                        uDS.Results.Heating.OuterExchanger.Glycol = min_GEOglycol;

                                        uDS.Results.Heating.InnerExchanger.OutletTemperature = Math.Round(inCycle[i], 2);
                                        uDS.Results.Heating.InnerExchanger.ThermalStep = Math.Round(wUSRstep, 2);
                                        uDS.Results.Heating.InnerExchanger.InletTemperature = uDS.Results.Heating.InnerExchanger.OutletTemperature - uDS.Results.Heating.InnerExchanger.ThermalStep;
                                        uDS.Results.Heating.InnerExchanger.GlycolType = glycolType;
                                        uDS.Results.Heating.InnerExchanger.Glycol = min_USRglycol;
                                    }
                                    else
                                    {//heating only
                                        // The remaining type (the water_chiller entry) keeps the
                                        // same inlet rules but swaps exchangers: the outer
                                        // exchanger receives the system value, step and glycol,
                                        // and the inner exchanger the source ones.
                                        uDS.Results.Heating.OuterExchanger.OutletTemperature = Math.Round(inCycle[i], 2);
                                        uDS.Results.Heating.OuterExchanger.ThermalStep = Math.Round(wUSRstep, 2);
                                        uDS.Results.Heating.OuterExchanger.InletTemperature = uDS.Results.Heating.OuterExchanger.OutletTemperature - uDS.Results.Heating.OuterExchanger.ThermalStep;
                                        uDS.Results.Heating.OuterExchanger.GlycolType = glycolType;
                                        uDS.Results.Heating.OuterExchanger.Glycol = min_USRglycol;

                                        uDS.Results.Heating.InnerExchanger.OutletTemperature = Math.Round(outCycle[o], 2);
                                        uDS.Results.Heating.InnerExchanger.ThermalStep = Math.Round(wGEOstep, 2);
                                        uDS.Results.Heating.InnerExchanger.InletTemperature = uDS.Results.Heating.InnerExchanger.OutletTemperature + uDS.Results.Heating.InnerExchanger.ThermalStep;
                                        uDS.Results.Heating.InnerExchanger.GlycolType = glycolType;
                                        uDS.Results.Heating.InnerExchanger.Glycol = min_GEOglycol;
                                    }

                                    // With plant_type 2, a polyvalent heating point clears the
                                    // Cooling and Recovery flags so that only the heating section
                                    // is computed.
                                    if (isPolyvalent && config.IsValue("plant_type", "2".ToString()))
                                    {
                                        uDS.Results.Cooling.ToDo = false;
                                        uDS.Results.Recovery.ToDo = false;
                                    }
                                }
                                // if scroller row is heat recovery
                                if (todoModes[mi].OperationMode == eCalcWhere.Recovery)
                                {
                                    // Recovery: the cooling section runs at the fixed conditions
                                    // read from the linked block, and the recovery section cycles
                                    // the recovery water with inlet = outlet − step. The recovery
                                    // outer exchanger receives a DeepCopy of the cooling outer
                                    // exchanger, and Heating is switched off.
                                    uDS.Results.Cooling.ToDo = true;
                                    uDS.Results.Cooling.OuterExchanger.OutletTemperature = Math.Round(coolGEOwout, 2);
                                    uDS.Results.Cooling.OuterExchanger.ThermalStep = Math.Round(coolGEOstep, 2);
                                    uDS.Results.Cooling.OuterExchanger.InletTemperature = uDS.Results.Cooling.OuterExchanger.OutletTemperature - uDS.Results.Cooling.OuterExchanger.ThermalStep;
                                    uDS.Results.Cooling.OuterExchanger.GlycolType = glycolType;
                                    uDS.Results.Cooling.OuterExchanger.Glycol = coolGEOglycol;

                                    uDS.Results.Cooling.InnerExchanger.OutletTemperature = Math.Round(coolUSRwout, 2);
                                    uDS.Results.Cooling.InnerExchanger.ThermalStep = Math.Round(coolUSRstep, 2);
                                    uDS.Results.Cooling.InnerExchanger.InletTemperature = uDS.Results.Cooling.InnerExchanger.OutletTemperature + uDS.Results.Cooling.InnerExchanger.ThermalStep;
                                    uDS.Results.Cooling.InnerExchanger.GlycolType = glycolType;
                                    uDS.Results.Cooling.InnerExchanger.Glycol = coolUSRglycol;

                                    uDS.Results.Recovery.ToDo = true;
                                    uDS.Results.Recovery.InnerExchanger.OutletTemperature = Math.Round(inCycle[i], 2);
                                    uDS.Results.Recovery.InnerExchanger.ThermalStep = Math.Round(wUSRstep, 2);
                                    uDS.Results.Recovery.InnerExchanger.InletTemperature = uDS.Results.Recovery.InnerExchanger.OutletTemperature - uDS.Results.Recovery.InnerExchanger.ThermalStep;
                                    uDS.Results.Recovery.InnerExchanger.GlycolType = glycolType;
                                    uDS.Results.Recovery.InnerExchanger.Glycol = min_USRglycol;
                                    uDS.Results.Recovery.OuterExchanger = uDS.Results.Cooling.OuterExchanger.DeepCopy();

                                    uDS.Results.Heating.ToDo = false;
                                }

                                #region Calculation and output recording

                                // A point is recorded when GetUnitData succeeds, or whatever its
                                // result while SuperUser is pressed.
                                if (uCalc.GetUnitData(ref uDS, true) || BottomButtonState(BottomButtons.SuperUser))
                                {
                                    // results refers to the section of the current block; the
                                    // branches below choose which section feeds each column.
                                    Aldenex.ChillerSelector.Calculator.WaterToWaterResults.Data results = new Aldenex.ChillerSelector.Calculator.WaterToWaterResults.Data();
                                    if (todoModes[mi].OperationMode == eCalcWhere.Cooling) results = uDS.Results.Cooling;
                                    if (todoModes[mi].OperationMode == eCalcWhere.Heating) results = uDS.Results.Heating;
                                    if (todoModes[mi].OperationMode == eCalcWhere.Recovery) results = uDS.Results.Recovery;

                                    // Non-cooling blocks of heat pump, heating-only and polyvalent
                                    // units put inner exchanger data in the hot-water columns and
                                    // outer exchanger data in the cold ones, the reverse of the
                                    // layout used for cooling rows.
                                    if (todoModes[mi].OperationMode != eCalcWhere.Cooling && (isHeatPump || isHeatingOnly || isPolyvalent))
                                    {
                                        if (isPolyvalent)
                                        {
                                            // With plant_type 2, a polyvalent heating point first
                                            // adds a row from JollyData tagged "_poly-2pipes",
                                            // then the plain Heating row added further down. The
                                            // save methods export this pair as heating and dhw.
                                            if (config.IsValue("plant_type", "2".ToString()) && todoModes[mi].OperationMode == eCalcWhere.Heating)
                                            {
                                                // resulting table row production 
                                                DataRow row = sourceTable.NewRow();

                                                row[(int)table_data.comCode] = uDS.CommercialCode;
                                                row[(int)table_data.mode] = Enum.GetName(typeof(eCalcWhere), todoModes[mi].OperationMode) + "_poly-2pipes";

                                                // capacity
                                                row[(int)table_data.Capacity] = uDS.Results.JollyData.Capacity;
                                                row[(int)table_data.Power] = uDS.Results.JollyData.Power;
                                                row[(int)table_data.COP] = Math.Round(uDS.Results.JollyData.COP(), 2);
                                                row[(int)table_data.Current] = Math.Round(uDS.Results.JollyData.Current, 2);

                                                row[(int)table_data.ColdWaterFlow] = uDS.Results.JollyData.OuterExchanger.Flow;
                                                row[(int)table_data.ColdWaterOut] = uDS.Results.JollyData.OuterExchanger.OutletTemperature;
                                                row[(int)table_data.ColdWaterStep] = uDS.Results.JollyData.OuterExchanger.ThermalStep;
                                                row[(int)table_data.ColdWaterPressureDrops] = Math.Round(uDS.Results.JollyData.OuterExchanger.PressureDrops, 2);
                                                row[(int)table_data.ColdWaterEffectivePressure] = Math.Round(uDS.Results.JollyData.OuterExchanger.EffectivePressure, 2);
                                                row[(int)table_data.ColdGlycolType] = uDS.Results.JollyData.OuterExchanger.GlycolType;
                                                row[(int)table_data.ColdGlycolValue] = uDS.Results.JollyData.OuterExchanger.Glycol;

                                                row[(int)table_data.HotWaterFlow] = uDS.Results.JollyData.InnerExchanger.Flow;
                                                row[(int)table_data.HotWaterOut] = uDS.Results.JollyData.InnerExchanger.OutletTemperature;
                                                row[(int)table_data.HotWaterStep] = uDS.Results.JollyData.InnerExchanger.ThermalStep;
                                                row[(int)table_data.HotWaterPressureDrops] = Math.Round(uDS.Results.JollyData.InnerExchanger.PressureDrops, 2);
                                                row[(int)table_data.HotWaterEffectivePressure] = Math.Round(uDS.Results.JollyData.InnerExchanger.EffectivePressure, 2);
                                                row[(int)table_data.HotGlycolType] = uDS.Results.JollyData.InnerExchanger.GlycolType;
                                                row[(int)table_data.HotGlycolValue] = uDS.Results.JollyData.InnerExchanger.Glycol;

                                                row[(int)table_data.Load] = 100.00;
                                                row[(int)table_data.Cycling] = 0.0;
                                                // The error text joins every message from
                                                // uDS.Messages with new lines. It is exported only
                                                // while SuperUser is pressed.
                                                row[enumCount] = string.Join(Environment.NewLine, Common.GetErrorText(uDS.Messages.GetErrors()).ToArray());

                                                sourceTable.Rows.Add(row);
                                            }
                                            // A polyvalent Recovery point first adds a
                                            // "mixed-Cooling" row from Recovery_CoolData, with its
                                            // inner exchanger in the cold columns and the hot
                                            // columns set to zero. The Recovery row added next
                                            // completes the mixed-cooling and mixed-heating pair.
                                            if (todoModes[mi].OperationMode == eCalcWhere.Recovery)
                                            {
                                                // resulting table row production 
                                                DataRow row = sourceTable.NewRow();

                                                row[(int)table_data.comCode] = uDS.CommercialCode;
                                                row[(int)table_data.mode] = "mixed-Cooling";

                                                // capacity
                                                row[(int)table_data.Capacity] = uDS.Results.Recovery_CoolData.Capacity;
                                                row[(int)table_data.Power] = uDS.Results.Recovery_CoolData.Power;
                                                row[(int)table_data.COP] = Math.Round(uDS.Results.Recovery_CoolData.COP(), 2);
                                                row[(int)table_data.Current] = Math.Round(uDS.Results.Recovery_CoolData.Current, 2);

                                                row[(int)table_data.HotWaterFlow] = 0;
                                                row[(int)table_data.HotWaterOut] = 0;
                                                row[(int)table_data.HotWaterStep] = 0;
                                                row[(int)table_data.HotWaterPressureDrops] = 0;
                                                row[(int)table_data.HotWaterEffectivePressure] = 0;
                                                row[(int)table_data.HotGlycolType] = 0;
                                                row[(int)table_data.HotGlycolValue] = 0;

                                                row[(int)table_data.ColdWaterFlow] = uDS.Results.Recovery_CoolData.InnerExchanger.Flow;
                                                row[(int)table_data.ColdWaterOut] = uDS.Results.Recovery_CoolData.InnerExchanger.OutletTemperature;
                                                row[(int)table_data.ColdWaterStep] = uDS.Results.Recovery_CoolData.InnerExchanger.ThermalStep;
                                                row[(int)table_data.ColdWaterPressureDrops] = Math.Round(uDS.Results.Recovery_CoolData.InnerExchanger.PressureDrops, 2);
                                                row[(int)table_data.ColdWaterEffectivePressure] = Math.Round(uDS.Results.Recovery_CoolData.InnerExchanger.EffectivePressure, 2);
                                                row[(int)table_data.ColdGlycolType] = uDS.Results.Recovery_CoolData.InnerExchanger.GlycolType;
                                                row[(int)table_data.ColdGlycolValue] = uDS.Results.Recovery_CoolData.InnerExchanger.Glycol;

                                                row[(int)table_data.Load] = 100.00;
                                                row[(int)table_data.Cycling] = 0.0;
                                                row[enumCount] = string.Join(Environment.NewLine, Common.GetErrorText(uDS.Messages.GetErrors()).ToArray());

                                                sourceTable.Rows.Add(row);
                                            }
                                        }

                                        // Polyvalent Recovery row: capacity and hot-water data
                                        // come from the recovery section, power from
                                        // Recovery_CoolData, and efficiency is their ratio.
                                        // Example: capacity 50 and power 12.5 give 4.00; a power
                                        // of zero yields an infinite or NaN double rather than an
                                        // exception.
                                        if (todoModes[mi].OperationMode == eCalcWhere.Recovery && isPolyvalent)
                                        {
                                            // resulting table row production 
                                            DataRow row = sourceTable.NewRow();

                                            row[(int)table_data.comCode] = uDS.CommercialCode;
                                            row[(int)table_data.mode] = Enum.GetName(typeof(eCalcWhere), todoModes[mi].OperationMode);

                                            // capacity
                                            row[(int)table_data.Capacity] = results.Capacity;
                                            row[(int)table_data.Power] = uDS.Results.Recovery_CoolData.Power;
                                            row[(int)table_data.COP] = Math.Round((double)results.Capacity / (double)uDS.Results.Recovery_CoolData.Power, 2);
                                            row[(int)table_data.Current] = Math.Round(results.Current, 2);

                                            row[(int)table_data.ColdWaterFlow] = 0;
                                            row[(int)table_data.ColdWaterOut] = 0;
                                            row[(int)table_data.ColdWaterStep] = 0;
                                            row[(int)table_data.ColdWaterPressureDrops] = 0;
                                            row[(int)table_data.ColdWaterEffectivePressure] = 0;
                                            row[(int)table_data.ColdGlycolType] = 0;
                                            row[(int)table_data.ColdGlycolValue] = 0;

                                            row[(int)table_data.HotWaterFlow] = results.InnerExchanger.Flow;
                                            row[(int)table_data.HotWaterOut] = results.InnerExchanger.OutletTemperature;
                                            row[(int)table_data.HotWaterStep] = results.InnerExchanger.ThermalStep;
                                            row[(int)table_data.HotWaterPressureDrops] = Math.Round(results.InnerExchanger.PressureDrops, 2);
                                            row[(int)table_data.HotWaterEffectivePressure] = Math.Round(results.InnerExchanger.EffectivePressure, 2);
                                            row[(int)table_data.HotGlycolType] = results.InnerExchanger.GlycolType;
                                            row[(int)table_data.HotGlycolValue] = results.InnerExchanger.Glycol;

                                            row[(int)table_data.Load] = 100.00;
                                            row[(int)table_data.Cycling] = 0.0;
                                            row[enumCount] = string.Join(Environment.NewLine, Common.GetErrorText(uDS.Messages.GetErrors()).ToArray());

                                            sourceTable.Rows.Add(row);
                                        }
                                        else
                                        {
                                            // resulting table row production 
                                            DataRow row = sourceTable.NewRow();

                                            // Other non-cooling rows of these types (heating, or
                                            // recovery on non-polyvalent units) take power and COP
                                            // from their own section.
                                            row[(int)table_data.comCode] = uDS.CommercialCode;
                                            row[(int)table_data.mode] = Enum.GetName(typeof(eCalcWhere), todoModes[mi].OperationMode);

                                            // capacity
                                            row[(int)table_data.Capacity] = results.Capacity;
                                            row[(int)table_data.Power] = results.Power;
                                            row[(int)table_data.COP] = Math.Round(results.COP(), 2);
                                            row[(int)table_data.Current] = Math.Round(results.Current, 2);

                                            row[(int)table_data.ColdWaterFlow] = results.OuterExchanger.Flow;
                                            row[(int)table_data.ColdWaterOut] = results.OuterExchanger.OutletTemperature;
                                            row[(int)table_data.ColdWaterStep] = results.OuterExchanger.ThermalStep;
                                            row[(int)table_data.ColdWaterPressureDrops] = Math.Round(results.OuterExchanger.PressureDrops, 2);
                                            row[(int)table_data.ColdWaterEffectivePressure] = Math.Round(results.OuterExchanger.EffectivePressure, 2);
                                            row[(int)table_data.ColdGlycolType] = results.OuterExchanger.GlycolType;
                                            row[(int)table_data.ColdGlycolValue] = results.OuterExchanger.Glycol;

                                            row[(int)table_data.HotWaterFlow] = results.InnerExchanger.Flow;
                                            row[(int)table_data.HotWaterOut] = results.InnerExchanger.OutletTemperature;
                                            row[(int)table_data.HotWaterStep] = results.InnerExchanger.ThermalStep;
                                            row[(int)table_data.HotWaterPressureDrops] = Math.Round(results.InnerExchanger.PressureDrops, 2);
                                            row[(int)table_data.HotWaterEffectivePressure] = Math.Round(results.InnerExchanger.EffectivePressure, 2);
                                            row[(int)table_data.HotGlycolType] = results.InnerExchanger.GlycolType;
                                            row[(int)table_data.HotGlycolValue] = results.InnerExchanger.Glycol;

                                            row[(int)table_data.Load] = 100.00;
                                            row[(int)table_data.Cycling] = 0.0;
                                            row[enumCount] = string.Join(Environment.NewLine, Common.GetErrorText(uDS.Messages.GetErrors()).ToArray());

                                            sourceTable.Rows.Add(row);
                                        }
                                    }
                                    else if (todoModes[mi].OperationMode == eCalcWhere.Recovery && !isPolyvalent) // dirt and drops
                                    {
                                        // resulting table row production 
                                        DataRow row = sourceTable.NewRow();

                                        // Recovery on the remaining unit types writes two rows.
                                        // The first is the cooling section, with its outer
                                        // exchanger in the hot columns. The second holds the
                                        // recovery section's capacity and inner exchanger, with
                                        // power, efficiency, current and the cold columns set to
                                        // zero. The save methods rely on this pairing to label
                                        // rows _cooling and _heating alternately.
                                        row[(int)table_data.comCode] = uDS.CommercialCode;
                                        row[(int)table_data.mode] = Enum.GetName(typeof(eCalcWhere), eCalcWhere.Recovery);
                                        row[(int)table_data.Capacity] = uDS.Results.Cooling.Capacity;
                                        row[(int)table_data.Power] = uDS.Results.Cooling.Power;
                                        row[(int)table_data.COP] = Math.Round(uDS.Results.Cooling.COP(), 2);
                                        row[(int)table_data.Current] = Math.Round(uDS.Results.Cooling.Current, 2);

                                        row[(int)table_data.HotWaterFlow] = uDS.Results.Cooling.OuterExchanger.Flow;
                                        row[(int)table_data.HotWaterOut] = uDS.Results.Cooling.OuterExchanger.OutletTemperature;
                                        row[(int)table_data.HotWaterStep] = uDS.Results.Cooling.OuterExchanger.ThermalStep;
                                        row[(int)table_data.HotWaterPressureDrops] = Math.Round(uDS.Results.Cooling.OuterExchanger.PressureDrops, 2);
                                        row[(int)table_data.HotWaterEffectivePressure] = Math.Round(uDS.Results.Cooling.OuterExchanger.EffectivePressure, 2);
                                        row[(int)table_data.HotGlycolType] = uDS.Results.Cooling.OuterExchanger.GlycolType;
                                        row[(int)table_data.HotGlycolValue] = uDS.Results.Cooling.OuterExchanger.Glycol;

                                        row[(int)table_data.ColdWaterFlow] = uDS.Results.Cooling.InnerExchanger.Flow;
                                        row[(int)table_data.ColdWaterOut] = uDS.Results.Cooling.InnerExchanger.OutletTemperature;
                                        row[(int)table_data.ColdWaterStep] = uDS.Results.Cooling.InnerExchanger.ThermalStep;
                                        row[(int)table_data.ColdWaterPressureDrops] = Math.Round(uDS.Results.Cooling.InnerExchanger.PressureDrops, 2);
                                        row[(int)table_data.ColdWaterEffectivePressure] = Math.Round(uDS.Results.Cooling.InnerExchanger.EffectivePressure, 2);
                                        row[(int)table_data.ColdGlycolType] = uDS.Results.Cooling.InnerExchanger.GlycolType;
                                        row[(int)table_data.ColdGlycolValue] = uDS.Results.Cooling.InnerExchanger.Glycol;

                                        row[(int)table_data.Load] = 100.00;
                                        row[(int)table_data.Cycling] = 0.0;
                                        row[enumCount] = string.Join(Environment.NewLine, Common.GetErrorText(uDS.Messages.GetErrors()).ToArray());

                                        sourceTable.Rows.Add(row);

                                        //second row
                                        row = sourceTable.NewRow();
                                        row[(int)table_data.comCode] = uDS.CommercialCode;
                                        row[(int)table_data.mode] = Enum.GetName(typeof(eCalcWhere), eCalcWhere.Recovery);
                                        row[(int)table_data.Capacity] = results.Capacity;
                                        row[(int)table_data.Power] = 0;
                                        row[(int)table_data.COP] = 0;
                                        row[(int)table_data.Current] = 0;
                                        row[(int)table_data.ColdWaterFlow] = 0;
                                        row[(int)table_data.ColdWaterOut] = 0;
                                        row[(int)table_data.ColdWaterStep] = 0;
                                        row[(int)table_data.ColdWaterPressureDrops] = 0;
                                        row[(int)table_data.ColdWaterEffectivePressure] = 0;
                                        row[(int)table_data.ColdGlycolType] = 0;
                                        row[(int)table_data.ColdGlycolValue] = 0;

                                        row[(int)table_data.HotWaterFlow] = results.InnerExchanger.Flow;
                                        row[(int)table_data.HotWaterOut] = results.InnerExchanger.OutletTemperature;
                                        row[(int)table_data.HotWaterStep] = results.InnerExchanger.ThermalStep;
                                        row[(int)table_data.HotWaterPressureDrops] = Math.Round(results.InnerExchanger.PressureDrops, 2);
                                        row[(int)table_data.HotWaterEffectivePressure] = Math.Round(results.InnerExchanger.EffectivePressure, 2);
                                        row[(int)table_data.HotGlycolType] = results.InnerExchanger.GlycolType;
                                        row[(int)table_data.HotGlycolValue] = results.InnerExchanger.Glycol;

                                        row[(int)table_data.Load] = 100.00;
                                        row[(int)table_data.Cycling] = 0.0;
                                        row[enumCount] = string.Join(Environment.NewLine, Common.GetErrorText(uDS.Messages.GetErrors()).ToArray());

                                        sourceTable.Rows.Add(row);
                                    }
                                    else
                                    {
                                        // resulting table row production 
                                        DataRow row = sourceTable.NewRow();

                                        // Cooling rows, and the heating rows of the water_chiller
                                        // type, put the outer exchanger in the hot columns and the
                                        // inner one in the cold columns.
                                        row[(int)table_data.comCode] = uDS.CommercialCode;
                                        row[(int)table_data.mode] = Enum.GetName(typeof(eCalcWhere), todoModes[mi].OperationMode);

                                        // capacity
                                        row[(int)table_data.Capacity] = results.Capacity;
                                        row[(int)table_data.Power] = results.Power;
                                        row[(int)table_data.COP] = Math.Round(results.COP(), 2);
                                        row[(int)table_data.Current] = Math.Round(results.Current, 2);

                                        row[(int)table_data.HotWaterFlow] = results.OuterExchanger.Flow;
                                        row[(int)table_data.HotWaterOut] = results.OuterExchanger.OutletTemperature;
                                        row[(int)table_data.HotWaterStep] = results.OuterExchanger.ThermalStep;
                                        row[(int)table_data.HotWaterPressureDrops] = Math.Round(results.OuterExchanger.PressureDrops, 2);
                                        row[(int)table_data.HotWaterEffectivePressure] = Math.Round(results.OuterExchanger.EffectivePressure, 2);
                                        row[(int)table_data.HotGlycolType] = results.OuterExchanger.GlycolType;
                                        row[(int)table_data.HotGlycolValue] = results.OuterExchanger.Glycol;

                                        row[(int)table_data.ColdWaterFlow] = results.InnerExchanger.Flow;
                                        row[(int)table_data.ColdWaterOut] = results.InnerExchanger.OutletTemperature;
                                        row[(int)table_data.ColdWaterStep] = results.InnerExchanger.ThermalStep;
                                        row[(int)table_data.ColdWaterPressureDrops] = Math.Round(results.InnerExchanger.PressureDrops, 2);
                                        row[(int)table_data.ColdWaterEffectivePressure] = Math.Round(results.InnerExchanger.EffectivePressure, 2);
                                        row[(int)table_data.ColdGlycolType] = results.InnerExchanger.GlycolType;
                                        row[(int)table_data.ColdGlycolValue] = results.InnerExchanger.Glycol;

                                        row[(int)table_data.Load] = 100.00;
                                        row[(int)table_data.Cycling] = 0.0;
                                        row[enumCount] = string.Join(Environment.NewLine, Common.GetErrorText(uDS.Messages.GetErrors()).ToArray());

                                        sourceTable.Rows.Add(row);
                                    }
                                }
                                else // data results requested are empty by engine
                                {
                                    // A failed point without SuperUser is still written:
                                    // performance, flows and pressures are zero while the
                                    // requested conditions are kept, so the output lists every
                                    // point together with its error text.
                                    Aldenex.ChillerSelector.Calculator.WaterToWaterResults.Data results = new Aldenex.ChillerSelector.Calculator.WaterToWaterResults.Data();
                                    if (todoModes[mi].OperationMode == eCalcWhere.Cooling) results = uDS.Results.Cooling;
                                    if (todoModes[mi].OperationMode == eCalcWhere.Heating) results = uDS.Results.Heating;
                                    if (todoModes[mi].OperationMode == eCalcWhere.Recovery) results = uDS.Results.Recovery;

                                    // A failed Recovery point also adds a zeroed row that carries
                                    // the cooling conditions, keeping the two-row pairing the save
                                    // methods expect.
                                    if (todoModes[mi].OperationMode == eCalcWhere.Recovery) // dirt and drops
                                    {
                                        // resulting table row production 
                                        DataRow row = sourceTable.NewRow();

                                        row[(int)table_data.comCode] = uDS.CommercialCode;
                                        row[(int)table_data.mode] = Enum.GetName(typeof(eCalcWhere), todoModes[mi].OperationMode);
                                        // capacity
                                        row[(int)table_data.Capacity] = 0;
                                        row[(int)table_data.Power] = 0;
                                        row[(int)table_data.COP] = 0;
                                        row[(int)table_data.Current] = 0;

                                        row[(int)table_data.HotWaterOut] = uDS.Results.Cooling.OuterExchanger.OutletTemperature;
                                        row[(int)table_data.HotWaterStep] = uDS.Results.Cooling.OuterExchanger.ThermalStep;
                                        row[(int)table_data.HotWaterPressureDrops] = 0;
                                        row[(int)table_data.HotWaterEffectivePressure] = 0;
                                        row[(int)table_data.HotGlycolType] = uDS.Results.Cooling.OuterExchanger.GlycolType;
                                        row[(int)table_data.HotGlycolValue] = uDS.Results.Cooling.OuterExchanger.Glycol;

                                        row[(int)table_data.ColdWaterOut] = uDS.Results.Cooling.InnerExchanger.OutletTemperature;
                                        row[(int)table_data.ColdWaterStep] = uDS.Results.Cooling.InnerExchanger.ThermalStep;
                                        row[(int)table_data.ColdWaterPressureDrops] = 0;
                                        row[(int)table_data.ColdWaterEffectivePressure] = 0;
                                        row[(int)table_data.ColdGlycolType] = uDS.Results.Cooling.InnerExchanger.GlycolType;
                                        row[(int)table_data.ColdGlycolValue] = uDS.Results.Cooling.InnerExchanger.Glycol;

                                        row[(int)table_data.ColdWaterFlow] = 0;
                                        row[(int)table_data.HotWaterFlow] = 0;

                                        row[(int)table_data.Load] = 100.00;
                                        row[(int)table_data.Cycling] = 0.0;
                                        row[enumCount] = string.Join(Environment.NewLine, Common.GetErrorText(uDS.Messages.GetErrors()).ToArray());

                                        sourceTable.Rows.Add(row);
                                    }
                                    // resulting table row production 
                                    DataRow row2 = sourceTable.NewRow();

                                    // Gas-reversible units map the inner exchanger to the hot
                                    // columns and the outer exchanger to the cold ones; other
                                    // units use the reverse.
                                    row2[(int)table_data.comCode] = uDS.CommercialCode;
                                    row2[(int)table_data.mode] = Enum.GetName(typeof(eCalcWhere), todoModes[mi].OperationMode);
                                    // capacity
                                    row2[(int)table_data.Capacity] = 0;
                                    row2[(int)table_data.Power] = 0;
                                    row2[(int)table_data.COP] = 0;
                                    row2[(int)table_data.Current] = 0;

                                    if (uCalc.UnitInfo.IsGasReversible)
                                    {
                                        row2[(int)table_data.HotWaterOut] = results.InnerExchanger.OutletTemperature;
                                        row2[(int)table_data.HotWaterStep] = results.InnerExchanger.ThermalStep;
                                        row2[(int)table_data.HotGlycolType] = results.InnerExchanger.GlycolType;
                                        row2[(int)table_data.HotGlycolValue] = results.InnerExchanger.Glycol;

                                        row2[(int)table_data.ColdWaterOut] = results.OuterExchanger.OutletTemperature;
                                        row2[(int)table_data.ColdWaterStep] = results.OuterExchanger.ThermalStep;
                                        row2[(int)table_data.ColdGlycolType] = results.OuterExchanger.GlycolType;
                                        row2[(int)table_data.ColdGlycolValue] = results.OuterExchanger.Glycol;
                                    }
                                    else
                                    {
                                        row2[(int)table_data.HotWaterOut] = results.OuterExchanger.OutletTemperature;
                                        row2[(int)table_data.HotWaterStep] = results.OuterExchanger.ThermalStep;
                                        row2[(int)table_data.HotGlycolType] = results.OuterExchanger.GlycolType;
                                        row2[(int)table_data.HotGlycolValue] = results.OuterExchanger.Glycol;

                                        row2[(int)table_data.ColdWaterOut] = results.InnerExchanger.OutletTemperature;
                                        row2[(int)table_data.ColdWaterStep] = results.InnerExchanger.ThermalStep;
                                        row2[(int)table_data.ColdGlycolType] = results.InnerExchanger.GlycolType;
                                        row2[(int)table_data.ColdGlycolValue] = results.InnerExchanger.Glycol;
                                    }

                                    row2[(int)table_data.ColdWaterPressureDrops] = 0;
                                    row2[(int)table_data.ColdWaterEffectivePressure] = 0;
                                    row2[(int)table_data.HotWaterPressureDrops] = 0;
                                    row2[(int)table_data.HotWaterEffectivePressure] = 0;

                                    row2[(int)table_data.ColdWaterFlow] = 0;
                                    row2[(int)table_data.HotWaterFlow] = 0;

                                    row2[(int)table_data.Load] = 100.00;
                                    row2[(int)table_data.Cycling] = 0.0;
                                    row2[enumCount] = string.Join(Environment.NewLine, Common.GetErrorText(uDS.Messages.GetErrors()).ToArray());

                                    sourceTable.Rows.Add(row2);
                                }
                                #endregion
                                // One progress step per point, whether or not the point was
                                // recorded; sizes rejected by SetConfiguration add no steps.
                                bWorker.ReportProgress(1);
                            }
                        }
                    }
                    else
                    {
                        // A size rejected by SetConfiguration is skipped and later listed under
                        // the configuration error heading.
                        errorLog.Add(string.Format(valnoLio.Configurator.Error_ChosenOptionsWithSize, size));
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. Each report advances the bar one step, whatever percentage was
        /// reported.
        /// </summary>
        private void bWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pBar.PerformStep();
        }

        /// <summary>
        /// Closes the progress form, saves sourceTable in the chosen format and shows a single
        /// message box: either the save confirmation or a list of save and configuration errors.
        /// </summary>
        private void bWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            pBar.Close();
            // A cancelled run writes no file. Rows already added stay in sourceTable until the
            // next Calculate click replaces it.
            if (e.Cancelled) return;

            // abort if no data table or errors list are produced
            if (sourceTable.Rows.Count == 0)
            {
                // No rows means no point was computed, for example when every size was rejected.
                MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            int errCount = 0;
            List<string> messages = new List<string>();
            if (fileFormat1.Checked)
            {
                if (!saveToXML())
                {
                    messages.Add(valnoLio.LocMain.CapacityCycler_SaveError);
                    // A failed save leaves the file names followed by their count as the last
                    // entries. Example: [size error, "x.xml", "1"] gives errCount 1, moves "x.xml"
                    // into messages and leaves only the size error in errorLog.
                    errCount = int.Parse(errorLog.Last());
                    errorLog.RemoveAt(errorLog.Count - 1);
                    for (int i = errorLog.Count - errCount; i < errorLog.Count; i++)
                    {
                        messages.Add(errorLog[i]);
                    }
                    errorLog.RemoveRange(errorLog.Count - errCount, errCount);
                }
            }
            else
            {
                if (!saveToEXCEL())
                {
                    messages.Add(valnoLio.LocMain.CapacityCycler_SaveError);
                    // Same unpacking as the XML branch, for the XLSX save.
                    errCount = int.Parse(errorLog.Last());
                    errorLog.RemoveAt(errorLog.Count - 1);
                    for (int i = errorLog.Count - errCount; i < errorLog.Count; i++)
                    {
                        messages.Add(errorLog[i]);
                    }
                    errorLog.RemoveRange(errorLog.Count - errCount, errCount);
                }
            }

            // The entries still left are the sizes rejected during the run. When save errors are
            // already listed, they follow two blank lines.
            if (errorLog.Count > 0)
            {
                if (messages.Count > 0) { messages.Add(""); messages.Add(""); }
                messages.Add(valnoLio.LocMain.CapacityCycler_ConfigError);
                messages.AddRange(errorLog);
            }

            if (messages.Count > 0) MessageBox.Show(this, string.Join("\n", messages.ToArray()), valnoLio.LocMain.CapacityCycler, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else MessageBox.Show(this, valnoLio.LocMain.CapacityCycler_SaveCompleted, valnoLio.LocMain.CapacityCycler, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        #region Save Functions

        /// <summary>
        /// Fills Results in others structures
        /// </summary>
        private void prefillPolyvalentStructures(ref sWWchiller uDS)
        {
            /* COOLING */
            {
                // Cooling defaults come from the calculator's COOLING constants, with the same
                // inlet rules as the worker (outer inlet = outlet − step, inner inlet = outlet +
                // step); glycol is reset to ethylene at 0.
                uDS.Results.Cooling.OuterExchanger.OutletTemperature = uCalc.COOLING_GEO_WATER_OUT;
                uDS.Results.Cooling.OuterExchanger.ThermalStep = uCalc.COOLING_GEO_WATER_DT;
                uDS.Results.Cooling.OuterExchanger.InletTemperature = uDS.Results.Cooling.OuterExchanger.OutletTemperature - uDS.Results.Cooling.OuterExchanger.ThermalStep;
                uDS.Results.Cooling.OuterExchanger.GlycolType = GlycolType.Etilenico;
                uDS.Results.Cooling.OuterExchanger.Glycol = 0;

                uDS.Results.Cooling.InnerExchanger.OutletTemperature = uCalc.COOLING_USR_WATER_OUT;
                uDS.Results.Cooling.InnerExchanger.ThermalStep = uCalc.COOLING_USR_WATER_DT;
                uDS.Results.Cooling.InnerExchanger.InletTemperature = uDS.Results.Cooling.InnerExchanger.OutletTemperature + uDS.Results.Cooling.InnerExchanger.ThermalStep;
                uDS.Results.Cooling.InnerExchanger.GlycolType = GlycolType.Etilenico;
                uDS.Results.Cooling.InnerExchanger.Glycol = 0;
            }
            /* HEATING */
            {
                // JollyData receives the heating defaults. It is the section the worker exports
                // for polyvalent plant_type 2 heating rows.
                uDS.Results.JollyData.OuterExchanger.OutletTemperature = uCalc.HEATING_GEO_WATER_OUT;
                uDS.Results.JollyData.OuterExchanger.ThermalStep = uCalc.HEATING_GEO_WATER_DT;
                uDS.Results.JollyData.OuterExchanger.InletTemperature = uDS.Results.JollyData.OuterExchanger.OutletTemperature + uDS.Results.JollyData.OuterExchanger.ThermalStep;
                uDS.Results.JollyData.OuterExchanger.GlycolType = GlycolType.Etilenico;
                uDS.Results.JollyData.OuterExchanger.Glycol = 0;

                uDS.Results.JollyData.InnerExchanger.OutletTemperature = uCalc.HEATING_USR_WATER_OUT;
                uDS.Results.JollyData.InnerExchanger.ThermalStep = uCalc.HEATING_USR_WATER_DT;
                uDS.Results.JollyData.InnerExchanger.InletTemperature = uDS.Results.JollyData.InnerExchanger.OutletTemperature - uDS.Results.JollyData.InnerExchanger.ThermalStep;
                uDS.Results.JollyData.InnerExchanger.GlycolType = GlycolType.Etilenico;
                uDS.Results.JollyData.InnerExchanger.Glycol = 0;
            }

            {
                // Heating receives the same defaults as JollyData.
                uDS.Results.Heating.OuterExchanger.OutletTemperature = uCalc.HEATING_GEO_WATER_OUT;
                uDS.Results.Heating.OuterExchanger.ThermalStep = uCalc.HEATING_GEO_WATER_DT;
                uDS.Results.Heating.OuterExchanger.InletTemperature = uDS.Results.Heating.OuterExchanger.OutletTemperature + uDS.Results.Heating.OuterExchanger.ThermalStep;
                uDS.Results.Heating.OuterExchanger.GlycolType = GlycolType.Etilenico;
                uDS.Results.Heating.OuterExchanger.Glycol = 0;

                uDS.Results.Heating.InnerExchanger.OutletTemperature = uCalc.HEATING_USR_WATER_OUT;
                uDS.Results.Heating.InnerExchanger.ThermalStep = uCalc.HEATING_USR_WATER_DT;
                uDS.Results.Heating.InnerExchanger.InletTemperature = uDS.Results.Heating.InnerExchanger.OutletTemperature - uDS.Results.Heating.InnerExchanger.ThermalStep;
                uDS.Results.Heating.InnerExchanger.GlycolType = GlycolType.Etilenico;
                uDS.Results.Heating.InnerExchanger.Glycol = 0;
            }
            /* RECOVERY */
            {
                // Only the inner recovery exchanger is preset, from the RECOVERY constants; the
                // worker copies the outer one from cooling.
                uDS.Results.Recovery.InnerExchanger.OutletTemperature = uCalc.RECOVERY_WATER_OUT;
                uDS.Results.Recovery.InnerExchanger.ThermalStep = uCalc.RECOVERY_WATER_DT;
                uDS.Results.Recovery.InnerExchanger.InletTemperature = uDS.Results.Recovery.InnerExchanger.OutletTemperature - uDS.Results.Recovery.InnerExchanger.ThermalStep;
                uDS.Results.Recovery.InnerExchanger.GlycolType = GlycolType.Etilenico;
                uDS.Results.Recovery.InnerExchanger.Glycol = 0;
            }
        }

        /// <summary>
        /// Returns the unit symbol for each table_data column of one export header line, found by
        /// converting the value 1 and reading fDot.Symbol. It also sets fDot to the session's unit
        /// system, which the save loops depend on for their conversions.
        /// </summary>
        private string[] loadSymbols(eCalcWhere mode)
        {
            string[] symbols = new string[enumCount];
            // Every later fDot.Convert in this class relies on this call having run first.
            fDot.SetConversions(MySession.Current.AppSystem);

            symbols[(int)table_data.comCode] = "[text]";
            symbols[(int)table_data.mode] = "[text]";

            // Heating and Recovery use heating capacity, heating power and COP; every other mode
            // uses cooling capacity, cooling power and EER.
            if (mode == eCalcWhere.Heating || mode == eCalcWhere.Recovery)
            {
                fDot.Convert(1, FloatingDot.Units.HeatingCapacity);
                symbols[(int)table_data.Capacity] = fDot.Symbol;
                fDot.Convert(1, FloatingDot.Units.HeatingPower);
                symbols[(int)table_data.Power] = fDot.Symbol;
                fDot.Convert(1, FloatingDot.Units.COP);
                symbols[(int)table_data.COP] = fDot.Symbol;
            }
            else
            {
                fDot.Convert(1, FloatingDot.Units.CoolingCapacity);
                symbols[(int)table_data.Capacity] = fDot.Symbol;
                fDot.Convert(1, FloatingDot.Units.CoolingPower);
                symbols[(int)table_data.Power] = fDot.Symbol;
                fDot.Convert(1, FloatingDot.Units.EER);
                symbols[(int)table_data.COP] = fDot.Symbol;
            }

            fDot.Convert(1, FloatingDot.Units.Current);
            symbols[(int)table_data.Current] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.Flow);
            symbols[(int)table_data.HotWaterFlow] = fDot.Symbol;
            // Hot and cold columns share one symbol per quantity.
            symbols[(int)table_data.ColdWaterFlow] = fDot.Symbol;
            fDot.Convert(1, FloatingDot.Units.Temp);
            symbols[(int)table_data.HotWaterOut] = fDot.Symbol;
            symbols[(int)table_data.ColdWaterOut] = fDot.Symbol;
            fDot.Convert(1, FloatingDot.Units.TemperatureDiff);
            symbols[(int)table_data.HotWaterStep] = fDot.Symbol;
            symbols[(int)table_data.ColdWaterStep] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.DropPressure);
            symbols[(int)table_data.HotWaterPressureDrops] = fDot.Symbol;
            symbols[(int)table_data.ColdWaterPressureDrops] = fDot.Symbol;

            fDot.Convert(1, FloatingDot.Units.Pressure);
            symbols[(int)table_data.HotWaterEffectivePressure] = fDot.Symbol;
            symbols[(int)table_data.ColdWaterEffectivePressure] = fDot.Symbol;

            // glycol type
            symbols[(int)table_data.HotGlycolType] = string.Empty;
            symbols[(int)table_data.ColdGlycolType] = string.Empty;

            // glycol value
            symbols[(int)table_data.HotGlycolValue] = Common.Usymb[(int)Common.ForceUnits.Percentage];
            symbols[(int)table_data.ColdGlycolValue] = Common.Usymb[(int)Common.ForceUnits.Percentage];

            // load percent symbol
            symbols[(int)table_data.Load] = Common.Usymb[(int)Common.ForceUnits.Percentage];
            symbols[(int)table_data.Cycling] = string.Empty;

            return symbols;
        }
        
        /// <summary>
        /// Writes sourceTable as an XML file in the chosen folder. The file holds header comments
        /// with the unit symbols per mode, a Performances element, and one performance element per
        /// row with values converted and formatted with the invariant culture. On failure it
        /// returns false after appending the file name and error count to errorLog.
        /// </summary>
        private bool saveToXML()
        {
            string file = string.Empty, mode;
            eCalcWhere enumMode;

            int errors = 0;
            System.Text.StringBuilder MyXML;
            string columns = string.Empty;
            string[] values = new string[enumCount];

            string type = string.Empty;
            // The export type is hp for heat pump, heating-only and polyvalent units and co
            // otherwise.
            if (isHeatPump || isHeatingOnly) type = "hp";
            else if (isPolyvalent) type = "hp";
            else type = "co";

            #region header definition
            // Builds a template such as comCode="{0}" mode="{1}" … from the enum names in order.
            // It is used both for the symbol comments and for every row.
            string[] columnNames = Enum.GetNames(typeof(table_data));
            columns = string.Empty;
            for (int c = 0; c < columnNames.Length; c++)
            {
                columns += columnNames[c] + "=\"{" + c.ToString() + "}\" ";
            }
            columns = columns.Trim();

            MyXML = new System.Text.StringBuilder(string.Empty);
            MyXML.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            // The header lines are formatted with symbol arrays. The Cooling line is always
            // written, so fDot's conversion system is set before the row loop.
            MyXML.AppendLine(string.Format("<!-- [Cooling] " + columns + " -->", loadSymbols(eCalcWhere.Cooling)));
            if (isHeatPump || isPolyvalent) MyXML.AppendLine(string.Format("<!-- [Heating] " + columns + " -->", loadSymbols(eCalcWhere.Heating)));
            // With plant_type 2, polyvalent units get an extra DHW header line using the heating
            // symbols.
            if (isPolyvalent && config.IsValue("plant_type", "2")) MyXML.AppendLine(string.Format("<!-- [DHW] " + columns + " -->", loadSymbols(eCalcWhere.Heating)));
            MyXML.AppendLine("<!-- glycolType (type of glycol): 0 (ethylene), 1 (propylene) -->");
            MyXML.AppendLine("<!-- cycling (on-off cycle): 0 (no), 1 (yes) -->");
            // This note is written whenever the gas selector is visible, whichever gas was chosen.
            if (optionalGasChoose.Visible) MyXML.AppendLine("<!-- Unit with R513A -->");
            if (isPolyvalent) MyXML.AppendLine("<!-- *** WARNING *** mixed mode rows are matching couples: for each condition first row is cooling, the second one is heating and so on -->");
            if (config.ExistKey("heat_recovery") && !config.IsValue("heat_recovery", "°")) MyXML.AppendLine("<!-- *** WARNING *** recovery rows are matching couples: for each condition first row is cooling, the second one is heating and so on -->");
            // The size attribute records whether the run used one size or the whole size list.
            MyXML.AppendLine(string.Format("<Performances revision=\"2.2\" type=\"ww{0}\" size=\"{1}\" product=\"{2}\" version=\"{3}\" company=\"{4}\">",
                type, searchOneSize.Checked ? "single" : "multi", Common.ApplicationInfo.ProductName, Common.ApplicationInfo.ProductVersion, Common.ApplicationInfo.CompanyName));
            #endregion

            // save resulting table to disk
            file = string.Format("ALDENEX_{0}.xml", sourceTable.TableName.Replace('\\', '-').Replace('/', '-'));
            // For non-polyvalent units, alternateRow pairs consecutive Recovery rows: the first of
            // each pair is labelled _cooling and the second _heating.
            bool alternateRow = false;
            foreach (DataRowView rw in sourceTable.DefaultView)
            {
                mode = rw[(int)table_data.mode].ToString();
                // Polyvalent mode tags written by the worker are renamed. With plant_type 2,
                // "_poly-2pipes" rows become heating and plain Heating rows become dhw. Recovery
                // becomes mixed-heating and mixed-Cooling becomes mixed-cooling; any other tag is
                // parsed back to eCalcWhere.
                if (isPolyvalent)
                {
                    if (mode.EndsWith("_poly-2pipes") && config.IsValue("plant_type", "2".ToString()))
                    {
                        mode = "heating";
                        enumMode = eCalcWhere.Heating;
                    }
                    else if (mode == "Heating" && config.IsValue("plant_type", "2".ToString()))
                    {
                        mode = "dhw";
                        enumMode = eCalcWhere.Recovery;
                    }
                    else if (mode == "Recovery")
                    {
                        mode = "mixed-heating";
                        enumMode = eCalcWhere.Recovery; // cool_recovery_m1
                    }
                    else if (mode == "mixed-Cooling")
                    {
                        mode = "mixed-cooling";
                        enumMode = eCalcWhere.Cooling; // cool_m1
                    }
                    else enumMode = (eCalcWhere)Enum.Parse(typeof(eCalcWhere), mode);
                }
                else
                {
                    // Enum.Parse throws on a tag that is not an eCalcWhere name; non-polyvalent
                    // rows carry only names produced by Enum.GetName.
                    enumMode = (eCalcWhere)Enum.Parse(typeof(eCalcWhere), mode);

                    if (enumMode == eCalcWhere.Recovery)
                    {
                        alternateRow = !alternateRow;
                        // Example: rows tagged Cooling, Recovery, Recovery export as cooling,
                        // recovery_cooling and recovery_heating once lower-cased.
                        if (alternateRow) mode += "_cooling";
                        else mode += "_heating";
                    }
                }

                // record values and convert to database system
                values[(int)table_data.comCode] = (string)rw[(int)table_data.comCode];
                // The label is lower-cased only here, so the comparisons above use the worker's
                // original casing.
                values[(int)table_data.mode] = mode.ToLower();
                // Heating and Recovery rows are converted with heating units and COP, the rest
                // with cooling units and EER, matching the header lines.
                if (enumMode == eCalcWhere.Heating || enumMode == eCalcWhere.Recovery)
                {
                    fDot.Convert((double)rw[(int)table_data.Capacity], FloatingDot.Units.HeatingCapacity);
                    values[(int)table_data.Capacity] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                    fDot.Convert((double)rw[(int)table_data.Power], FloatingDot.Units.HeatingPower);
                    values[(int)table_data.Power] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                    fDot.Convert((double)rw[(int)table_data.COP], FloatingDot.Units.COP);
                    values[(int)table_data.COP] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                }
                else
                {
                    fDot.Convert((double)rw[(int)table_data.Capacity], FloatingDot.Units.CoolingCapacity);
                    values[(int)table_data.Capacity] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                    fDot.Convert((double)rw[(int)table_data.Power], FloatingDot.Units.CoolingPower);
                    values[(int)table_data.Power] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                    fDot.Convert((double)rw[(int)table_data.COP], FloatingDot.Units.EER);
                    values[(int)table_data.COP] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                }

                fDot.Convert((double)rw[(int)table_data.Current], FloatingDot.Units.Current);
                values[(int)table_data.Current] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);

                fDot.Convert((double)rw[(int)table_data.HotWaterFlow], FloatingDot.Units.Flow);
                values[(int)table_data.HotWaterFlow] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                fDot.Convert((double)rw[(int)table_data.HotWaterOut], FloatingDot.Units.Temp);
                values[(int)table_data.HotWaterOut] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                fDot.Convert((double)rw[(int)table_data.HotWaterStep], FloatingDot.Units.TemperatureDiff);
                values[(int)table_data.HotWaterStep] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                fDot.Convert((double)rw[(int)table_data.HotWaterPressureDrops], FloatingDot.Units.DropPressure);
                values[(int)table_data.HotWaterPressureDrops] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                fDot.Convert((double)rw[(int)table_data.HotWaterEffectivePressure], FloatingDot.Units.Pressure);
                values[(int)table_data.HotWaterEffectivePressure] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                // Glycol type and value are written as stored, without unit conversion.
                values[(int)table_data.HotGlycolType] = rw[(int)table_data.HotGlycolType].ToString();
                values[(int)table_data.HotGlycolValue] = rw[(int)table_data.HotGlycolValue].ToString();

                fDot.Convert((double)rw[(int)table_data.ColdWaterFlow], FloatingDot.Units.Flow);
                values[(int)table_data.ColdWaterFlow] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                fDot.Convert((double)rw[(int)table_data.ColdWaterOut], FloatingDot.Units.Temp);
                values[(int)table_data.ColdWaterOut] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                fDot.Convert((double)rw[(int)table_data.ColdWaterStep], FloatingDot.Units.TemperatureDiff);
                values[(int)table_data.ColdWaterStep] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                fDot.Convert((double)rw[(int)table_data.ColdWaterPressureDrops], FloatingDot.Units.DropPressure);
                values[(int)table_data.ColdWaterPressureDrops] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                fDot.Convert((double)rw[(int)table_data.ColdWaterEffectivePressure], FloatingDot.Units.Pressure);
                values[(int)table_data.ColdWaterEffectivePressure] = fDot.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                values[(int)table_data.ColdGlycolType] = rw[(int)table_data.ColdGlycolType].ToString();
                values[(int)table_data.ColdGlycolValue] = rw[(int)table_data.ColdGlycolValue].ToString();

                values[(int)table_data.Load] = rw[(int)table_data.Load].ToString();
                values[(int)table_data.Cycling] = rw[(int)table_data.Cycling].ToString();

                // The arguments must follow table_data order, because the template placeholders
                // are numbered by enum position. While SuperUser is pressed, the row's error text
                // is appended as an errors attribute.
                MyXML.AppendLine("	<performance " + string.Format(System.Globalization.NumberFormatInfo.InvariantInfo, columns,
                       values[(int)table_data.comCode],
                       values[(int)table_data.mode],
                       values[(int)table_data.HotWaterOut],
                       values[(int)table_data.HotWaterStep],
                       values[(int)table_data.ColdWaterOut],
                       values[(int)table_data.ColdWaterStep],
                       values[(int)table_data.Capacity],
                       values[(int)table_data.Power],
                       values[(int)table_data.COP],
                       values[(int)table_data.Current],
                       values[(int)table_data.HotWaterFlow],
                       values[(int)table_data.HotWaterPressureDrops],
                       values[(int)table_data.HotWaterEffectivePressure],
                       values[(int)table_data.HotGlycolType],
                       values[(int)table_data.HotGlycolValue],
                       values[(int)table_data.ColdWaterFlow],
                       values[(int)table_data.ColdWaterPressureDrops],
                       values[(int)table_data.ColdWaterEffectivePressure],
                       values[(int)table_data.ColdGlycolType],
                       values[(int)table_data.ColdGlycolValue],
                       values[(int)table_data.Load],
                       values[(int)table_data.Cycling]
                    ) +
                    (BottomButtonState(BottomButtons.SuperUser) ? " errors=\"" + rw[enumCount].ToString() + "\"" : "") +
                    " />");
            }
            MyXML.AppendLine("</Performances>");

            // A write failure is caught and logged, and the file name goes to errorLog for
            // RunWorkerCompleted.
            try { File.WriteAllText(Path.Combine(folderBrowse.Text, file), MyXML.ToString()); }
            catch (Exception ex) 
            { 
                errorLog.Add(file);
                errors++;
                Logger.WriteLine("CapacityCycler -> error saving file: " + ex.Message, true);
            }

            if (errors == 0) return true;

            // The count is appended last. RunWorkerCompleted parses it to know how many of the
            // entries before it are file names.
            errorLog.Add(errors.ToString());
            return false;
        }

        /// <summary>
        /// Builds a document with a title line, the same header notes as the XML export and a table
        /// of converted values, then writes it through Common.SaveXLS as an .xlsx file named from
        /// the table title. Failure is reported through errorLog in the same way as saveToXML.
        /// </summary>
        private bool saveToEXCEL()
        {
            string file, mode;
            eCalcWhere enumMode;
            int errors = 0;

            string columns = string.Empty;
            Color headerColor = Color.LightGray;

            Document doc = new Document();

            Document.Table table = new Document.Table();

            #region header definitions
            string[] columnNames = Enum.GetNames(typeof(table_data));
            columns = string.Empty;
            for (int c = 0; c < columnNames.Length; c++)
            {
                columns += columnNames[c] + "=\"{" + c.ToString() + "}\" ";
            }
            columns = columns.Trim();

            doc.Add(new Document.Paragraph(Common.ApplicationInfo.CompanyName + " " + Common.ApplicationInfo.ProductName + " v" + Common.ApplicationInfo.ProductVersion));
            doc.Add(new Document.NewLine());
            // The attribute template is reused here only to print the symbol lines; the table
            // below defines its own columns.
            doc.Add(new Document.Paragraph("[Cooling] " + string.Format(columns, loadSymbols(eCalcWhere.Cooling))));
            if (isHeatPump || isPolyvalent) doc.Add(new Document.Paragraph("[Heating] " + string.Format(columns, loadSymbols(eCalcWhere.Heating))));
            if (isPolyvalent && config.IsValue("plant_type", "2")) doc.Add(new Document.Paragraph("[DHW] " + string.Format(columns, loadSymbols(eCalcWhere.Heating))));

            doc.Add(new Document.Paragraph("glycolType (type of glycol): 0 (ethylene), 1 (propylene)"));
            doc.Add(new Document.Paragraph("cycling (on-off cycle): 0 (no), 1 (yes)"));
            if (optionalGasChoose.Visible) doc.Add(new Document.Paragraph("Unit with R513A"));
            doc.Add(new Document.Paragraph("size mode: " + (searchOneSize.Checked ? "single" : "multi")));
            if (isPolyvalent) doc.Add(new Document.Paragraph("*** WARNING *** rows are matching couples: for each condition first row is cooling, the second one is heating"));
            if (config.ExistKey("heat_recovery") && !config.IsValue("heat_recovery", "°")) doc.Add(new Document.Paragraph("*** WARNING *** recovery rows are matching couples: for each condition first row is cooling, the second one is heating"));
            doc.Add(new Document.NewLine());
            doc.Add(new Document.NewLine());

            table.ShowHeaderText = true;
            // Columns are added in table_data order, because each row cell is addressed by enum
            // index; the optional errors column lands at index enumCount.
            table.Columns.Add(new Document.TableTextColumn("code", 15, StringAlignment.Near) { HeaderBackgroundColor = headerColor, HeaderText = "code" });
            table.Columns.Add(new Document.TableTextColumn("mode", 5, StringAlignment.Near) { HeaderBackgroundColor = headerColor, HeaderText = "mode" });

            table.Columns.Add(new Document.TableTextColumn("hotWaterOut", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "hotWaterOut" });
            table.Columns.Add(new Document.TableTextColumn("hotWaterStep", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "hotWaterStep" });
            table.Columns.Add(new Document.TableTextColumn("coldWaterOut", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "coldWaterOut" });
            table.Columns.Add(new Document.TableTextColumn("coldWaterStep", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "coldWaterStep" });

            table.Columns.Add(new Document.TableTextColumn("capacity", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "capacity" });
            table.Columns.Add(new Document.TableTextColumn("power", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "power" });
            table.Columns.Add(new Document.TableTextColumn("efficiency", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "efficiency" });
            table.Columns.Add(new Document.TableTextColumn("current", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "current" });

            table.Columns.Add(new Document.TableTextColumn("hotWaterFlow", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "hotWaterFlow" });
            table.Columns.Add(new Document.TableTextColumn("hotWaterPressureDrops", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "hotWaterPressureDrops" });
            table.Columns.Add(new Document.TableTextColumn("hotWaterEffectivePressure", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "hotWaterEffectivePressure" });
            table.Columns.Add(new Document.TableTextColumn("hotGlycolType", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "hotGlycolType" });
            table.Columns.Add(new Document.TableTextColumn("hotGlycolValue", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "hotGlycolValue" });

            table.Columns.Add(new Document.TableTextColumn("coldWaterFlow", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "coldWaterFlow" });
            table.Columns.Add(new Document.TableTextColumn("coldWaterPressureDrops", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "coldWaterPressureDrops" });
            table.Columns.Add(new Document.TableTextColumn("coldWaterEffectivePressure", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "coldWaterEffectivePressure" });
            table.Columns.Add(new Document.TableTextColumn("coldGlycolType", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "coldGlycolType" });
            table.Columns.Add(new Document.TableTextColumn("coldGlycolValue", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "coldGlycolValue" });

            table.Columns.Add(new Document.TableTextColumn("load", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "load" });
            table.Columns.Add(new Document.TableTextColumn("cycling", 5, StringAlignment.Center) { HeaderBackgroundColor = headerColor, HeaderText = "cycling" });

            // While SuperUser is pressed, a yellow-headed errors column is added, and the row loop
            // fills it under the same condition so the cell counts match.
            if (BottomButtonState(BottomButtons.SuperUser))
                table.Columns.Add(new Document.TableTextColumn("errors", 5, StringAlignment.Near) { HeaderBackgroundColor = Color.Yellow, HeaderText = "errors " });
            #endregion

            // save resulting table to disk
            file = string.Format("ALDENEX_{0}.xlsx", sourceTable.TableName.Replace('\\', '-').Replace('/', '-'));
            bool alternateRow = false;
            foreach (DataRowView rw in sourceTable.DefaultView)
            {
                mode = rw[(int)table_data.mode].ToString();
                // Mode renaming and recovery alternation match saveToXML, so both formats label
                // rows the same way.
                if (isPolyvalent)
                {
                    if (mode.EndsWith("_poly-2pipes") && config.IsValue("plant_type", "2".ToString()))
                    {
                        mode = "heating";
                        enumMode = eCalcWhere.Heating;
                    }
                    else if (mode == "Heating" && config.IsValue("plant_type", "2".ToString()))
                    {
                        mode = "dhw";
                        enumMode = eCalcWhere.Recovery;
                    }
                    else if (mode == "Recovery")
                    {
                        mode = "mixed-heating";
                        enumMode = eCalcWhere.Recovery; // cool_recovery_m1
                    }
                    else if (mode == "mixed-Cooling")
                    {
                        mode = "mixed-cooling";
                        enumMode = eCalcWhere.Cooling; // cool_m1
                    }
                    else enumMode = (eCalcWhere)Enum.Parse(typeof(eCalcWhere), mode);
                }
                else
                {
                    enumMode = (eCalcWhere)Enum.Parse(typeof(eCalcWhere), mode);

                    if (enumMode == eCalcWhere.Recovery)
                    {
                        alternateRow = !alternateRow;
                        if (alternateRow) mode += "_cooling";
                        else mode += "_heating";
                    }
                }

                // record values and convert to database system
                Document.TableRow tblRow = table.NewRow();
                // rw[0] is the comCode column.
                tblRow[(int)table_data.comCode].Cell.Add((string)rw[0]);
                tblRow[(int)table_data.mode].Cell.Add(mode.ToLower());
                if (enumMode == eCalcWhere.Heating || enumMode == eCalcWhere.Recovery)
                {
                    fDot.Convert((double)rw[(int)table_data.Capacity], FloatingDot.Units.HeatingCapacity);
                    // Cells receive fDot.ToString(), whereas the XML export writes fDot.Value with
                    // invariant formatting.
                    tblRow[(int)table_data.Capacity].Cell.Add(fDot.ToString());
                    fDot.Convert((double)rw[(int)table_data.Power], FloatingDot.Units.HeatingPower);
                    tblRow[(int)table_data.Power].Cell.Add(fDot.ToString());
                    fDot.Convert((double)rw[(int)table_data.COP], FloatingDot.Units.COP);
                    tblRow[(int)table_data.COP].Cell.Add(fDot.ToString());
                }
                else
                {
                    fDot.Convert((double)rw[(int)table_data.Capacity], FloatingDot.Units.CoolingCapacity);
                    tblRow[(int)table_data.Capacity].Cell.Add(fDot.ToString());
                    fDot.Convert((double)rw[(int)table_data.Power], FloatingDot.Units.CoolingPower);
                    tblRow[(int)table_data.Power].Cell.Add(fDot.ToString());
                    fDot.Convert((double)rw[(int)table_data.COP], FloatingDot.Units.EER);
                    tblRow[(int)table_data.COP].Cell.Add(fDot.ToString());
                }

                fDot.Convert((double)rw[(int)table_data.Current], FloatingDot.Units.Current);
                tblRow[(int)table_data.Current].Cell.Add(fDot.ToString());

                fDot.Convert((double)rw[(int)table_data.HotWaterFlow], FloatingDot.Units.Flow);
                tblRow[(int)table_data.HotWaterFlow].Cell.Add(fDot.ToString());
                fDot.Convert((double)rw[(int)table_data.HotWaterOut], FloatingDot.Units.Temp);
                tblRow[(int)table_data.HotWaterOut].Cell.Add(fDot.ToString());
                fDot.Convert((double)rw[(int)table_data.HotWaterStep], FloatingDot.Units.TemperatureDiff);
                tblRow[(int)table_data.HotWaterStep].Cell.Add(fDot.ToString());
                fDot.Convert((double)rw[(int)table_data.HotWaterPressureDrops], FloatingDot.Units.DropPressure);
                tblRow[(int)table_data.HotWaterPressureDrops].Cell.Add(fDot.ToString());
                fDot.Convert((double)rw[(int)table_data.HotWaterEffectivePressure], FloatingDot.Units.Pressure);
                tblRow[(int)table_data.HotWaterEffectivePressure].Cell.Add(fDot.ToString());
                tblRow[(int)table_data.HotGlycolType].Cell.Add(rw[(int)table_data.HotGlycolType].ToString());
                tblRow[(int)table_data.HotGlycolValue].Cell.Add(rw[(int)table_data.HotGlycolValue].ToString());

                fDot.Convert((double)rw[(int)table_data.ColdWaterFlow], FloatingDot.Units.Flow);
                tblRow[(int)table_data.ColdWaterFlow].Cell.Add(fDot.ToString());
                fDot.Convert((double)rw[(int)table_data.ColdWaterOut], FloatingDot.Units.Temp);
                tblRow[(int)table_data.ColdWaterOut].Cell.Add(fDot.ToString());
                fDot.Convert((double)rw[(int)table_data.ColdWaterStep], FloatingDot.Units.TemperatureDiff);
                tblRow[(int)table_data.ColdWaterStep].Cell.Add(fDot.ToString());
                fDot.Convert((double)rw[(int)table_data.ColdWaterPressureDrops], FloatingDot.Units.DropPressure);
                tblRow[(int)table_data.ColdWaterPressureDrops].Cell.Add(fDot.ToString());
                fDot.Convert((double)rw[(int)table_data.ColdWaterEffectivePressure], FloatingDot.Units.Pressure);
                tblRow[(int)table_data.ColdWaterEffectivePressure].Cell.Add(fDot.ToString());
                tblRow[(int)table_data.ColdGlycolType].Cell.Add(rw[(int)table_data.ColdGlycolType].ToString());
                tblRow[(int)table_data.ColdGlycolValue].Cell.Add(rw[(int)table_data.ColdGlycolValue].ToString());

                tblRow[(int)table_data.Load].Cell.Add(rw[(int)table_data.Load].ToString());
                tblRow[(int)table_data.Cycling].Cell.Add(rw[(int)table_data.Cycling].ToString());

                if (BottomButtonState(BottomButtons.SuperUser)) tblRow[enumCount].Cell.Add(rw[enumCount].ToString());

                table.Rows.Add(tblRow);
            }

            doc.Add(table);
            // SaveXLS also receives the selected unit code; a false result marks the file as
            // failed.
            if (!Common.SaveXLS(Path.Combine(folderBrowse.Text, file), calc_UnitCode.SelectedValue.ToString(), doc))
            {
                errors++;
                errorLog.Add(file);
                Logger.WriteLine("CapacityCycler -> error saving file: " + file, true);
            }

            if (errors == 0) return true;

            errorLog.Add(errors.ToString());
            return false;
        }
        #endregion

        /// <summary>
        /// Disposes the component container when one exists, then defers to the base class.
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
        /// Designer layout. Every row is docked to the top of control_container, and the
        /// Controls.Add order, from mode4 first to DescLabel last, puts DescLabel at the top and
        /// mode4 at the bottom, since top docking is laid out from the back of the z-order. The
        /// captions set here are placeholders that OnLoad replaces.
        /// </summary>
        private void InitializeComponent()
        {
            this.compliantWithEN14511 = new BasicToggleRow();
            this.Glycol = new BasicComboRow();
            this.calc_UnitModel = new BasicComboRow();
            this.calc_UnitCode = new BasicComboRow();
            this.panel_configurator = new System.Windows.Forms.Panel();
            this.DescLabel = new System.Windows.Forms.Label();
            this.folderBrowse = new BasicFolderBrowseRow();
            this.searchOneSize = new BasicToggleRow();
            this.oneSizeDesc = new System.Windows.Forms.Label();
            this.panel_fileFormat = new System.Windows.Forms.Panel();
            this.fileFormat2 = new System.Windows.Forms.RadioButton();
            this.fileFormat1 = new System.Windows.Forms.RadioButton();
            this.fileFormat_Caption = new System.Windows.Forms.Label();
            this.mode1 = new CapacityCyclerMode();
            this.mode2 = new CapacityCyclerMode();
            this.mode3 = new CapacityCyclerMode();
            this.mode4 = new CapacityCyclerMode();
            this.optionalGasChoose = new BasicComboRow();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.panel_fileFormat.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Size = new System.Drawing.Size(333, 590);
            // 
            // control_container
            // 
            this.control_container.Controls.Add(this.mode4);
            this.control_container.Controls.Add(this.mode3);
            this.control_container.Controls.Add(this.mode2);
            this.control_container.Controls.Add(this.mode1);
            this.control_container.Controls.Add(this.optionalGasChoose);
            this.control_container.Controls.Add(this.Glycol);
            this.control_container.Controls.Add(this.compliantWithEN14511);
            this.control_container.Controls.Add(this.panel_configurator);
            this.control_container.Controls.Add(this.oneSizeDesc);
            this.control_container.Controls.Add(this.searchOneSize);
            this.control_container.Controls.Add(this.calc_UnitCode);
            this.control_container.Controls.Add(this.calc_UnitModel);
            this.control_container.Controls.Add(this.panel_fileFormat);
            this.control_container.Controls.Add(this.folderBrowse);
            this.control_container.Controls.Add(this.DescLabel);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 1199);
            // 
            // data_container
            // 
            this.data_container.Size = new System.Drawing.Size(528, 591);
            // 
            // compliantWithEN14511
            // 
            this.compliantWithEN14511.BackColor = System.Drawing.Color.White;
            this.compliantWithEN14511.Caption = "caption";
            this.compliantWithEN14511.Checked = false;
            this.compliantWithEN14511.Dock = System.Windows.Forms.DockStyle.Top;
            this.compliantWithEN14511.Location = new System.Drawing.Point(0, 425);
            this.compliantWithEN14511.MinimumSize = new System.Drawing.Size(430, 52);
            this.compliantWithEN14511.Name = "compliantWithEN14511";
            this.compliantWithEN14511.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.compliantWithEN14511.PullRight = false;
            this.compliantWithEN14511.Size = new System.Drawing.Size(512, 52);
            this.compliantWithEN14511.TabIndex = 8;
            // 
            // Glycol
            // 
            this.Glycol.BackColor = System.Drawing.Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.Glycol.Hidden = new bool[0];
            this.Glycol.Items = new string[0];
            this.Glycol.Location = new System.Drawing.Point(0, 477);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Glycol.SelectedIndex = -1;
            this.Glycol.Size = new System.Drawing.Size(512, 61);
            this.Glycol.TabIndex = 9;
            this.Glycol.TextNote = "";
            // 
            // calc_UnitModel
            // 
            this.calc_UnitModel.BackColor = System.Drawing.Color.White;
            this.calc_UnitModel.Caption = "caption";
            this.calc_UnitModel.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitModel.Hidden = new bool[0];
            this.calc_UnitModel.Items = new string[0];
            this.calc_UnitModel.Location = new System.Drawing.Point(0, 183);
            this.calc_UnitModel.Name = "calc_UnitModel";
            this.calc_UnitModel.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitModel.SelectedIndex = -1;
            this.calc_UnitModel.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitModel.TabIndex = 3;
            this.calc_UnitModel.TextNote = "";
            // 
            // calc_UnitCode
            // 
            this.calc_UnitCode.BackColor = System.Drawing.Color.White;
            this.calc_UnitCode.Caption = "caption";
            this.calc_UnitCode.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitCode.Hidden = new bool[0];
            this.calc_UnitCode.Items = new string[0];
            this.calc_UnitCode.Location = new System.Drawing.Point(0, 244);
            this.calc_UnitCode.Name = "calc_UnitCode";
            this.calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitCode.SelectedIndex = -1;
            this.calc_UnitCode.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitCode.TabIndex = 4;
            this.calc_UnitCode.TextNote = "";
            // 
            // panel_configurator
            // 
            this.panel_configurator.AutoSize = true;
            this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_configurator.BackColor = System.Drawing.Color.White;
            this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_configurator.Location = new System.Drawing.Point(0, 409);
            this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
            this.panel_configurator.Name = "panel_configurator";
            this.panel_configurator.Size = new System.Drawing.Size(512, 16);
            this.panel_configurator.TabIndex = 7;
            // 
            // DescLabel
            // 
            this.DescLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.DescLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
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
            // searchOneSize
            // 
            this.searchOneSize.BackColor = System.Drawing.Color.White;
            this.searchOneSize.Caption = "caption";
            this.searchOneSize.Checked = false;
            this.searchOneSize.Dock = System.Windows.Forms.DockStyle.Top;
            this.searchOneSize.Location = new System.Drawing.Point(0, 305);
            this.searchOneSize.MinimumSize = new System.Drawing.Size(430, 52);
            this.searchOneSize.Name = "searchOneSize";
            this.searchOneSize.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.searchOneSize.PullRight = false;
            this.searchOneSize.Size = new System.Drawing.Size(512, 52);
            this.searchOneSize.TabIndex = 5;
            // 
            // oneSizeDesc
            // 
            this.oneSizeDesc.Dock = System.Windows.Forms.DockStyle.Top;
            this.oneSizeDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
            this.oneSizeDesc.Location = new System.Drawing.Point(0, 357);
            this.oneSizeDesc.Name = "oneSizeDesc";
            this.oneSizeDesc.Padding = new System.Windows.Forms.Padding(66, 3, 0, 0);
            this.oneSizeDesc.Size = new System.Drawing.Size(512, 52);
            this.oneSizeDesc.TabIndex = 6;
            this.oneSizeDesc.Text = "label1";
            // 
            // panel_fileFormat
            // 
            this.panel_fileFormat.Controls.Add(this.fileFormat2);
            this.panel_fileFormat.Controls.Add(this.fileFormat1);
            this.panel_fileFormat.Controls.Add(this.fileFormat_Caption);
            this.panel_fileFormat.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_fileFormat.Location = new System.Drawing.Point(0, 131);
            this.panel_fileFormat.Name = "panel_fileFormat";
            this.panel_fileFormat.Size = new System.Drawing.Size(512, 52);
            this.panel_fileFormat.TabIndex = 2;
            // 
            // fileFormat2
            // 
            this.fileFormat2.AutoSize = true;
            this.fileFormat2.Location = new System.Drawing.Point(93, 26);
            this.fileFormat2.Name = "fileFormat2";
            this.fileFormat2.Size = new System.Drawing.Size(94, 17);
            this.fileFormat2.TabIndex = 2;
            this.fileFormat2.Text = "*.XLSX (Excel)";
            this.fileFormat2.UseVisualStyleBackColor = true;
            // 
            // fileFormat1
            // 
            this.fileFormat1.AutoSize = true;
            this.fileFormat1.Checked = true;
            this.fileFormat1.Location = new System.Drawing.Point(10, 26);
            this.fileFormat1.Name = "fileFormat1";
            this.fileFormat1.Size = new System.Drawing.Size(54, 17);
            this.fileFormat1.TabIndex = 1;
            this.fileFormat1.TabStop = true;
            this.fileFormat1.Text = "*.XML";
            this.fileFormat1.UseVisualStyleBackColor = true;
            // 
            // fileFormat_Caption
            // 
            this.fileFormat_Caption.AutoSize = true;
            this.fileFormat_Caption.BackColor = System.Drawing.Color.Transparent;
            this.fileFormat_Caption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.fileFormat_Caption.ForeColor = System.Drawing.Color.SteelBlue;
            this.fileFormat_Caption.Location = new System.Drawing.Point(7, 4);
            this.fileFormat_Caption.Name = "fileFormat_Caption";
            this.fileFormat_Caption.Size = new System.Drawing.Size(54, 17);
            this.fileFormat_Caption.TabIndex = 0;
            this.fileFormat_Caption.Text = "caption";
            // 
            // mode1
            // 
            this.mode1.AutoSize = true;
            this.mode1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mode1.BackColor = System.Drawing.Color.White;
            this.mode1.Dock = System.Windows.Forms.DockStyle.Top;
            this.mode1.Location = new System.Drawing.Point(0, 599);
            this.mode1.MinimumSize = new System.Drawing.Size(430, 20);
            this.mode1.Name = "mode1";
            this.mode1.Size = new System.Drawing.Size(512, 146);
            this.mode1.TabIndex = 11;
            this.mode1.Title = "title";
            // 
            // mode2
            // 
            this.mode2.AutoSize = true;
            this.mode2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mode2.BackColor = System.Drawing.Color.White;
            this.mode2.Dock = System.Windows.Forms.DockStyle.Top;
            this.mode2.Location = new System.Drawing.Point(0, 745);
            this.mode2.MinimumSize = new System.Drawing.Size(430, 20);
            this.mode2.Name = "mode2";
            this.mode2.Size = new System.Drawing.Size(512, 146);
            this.mode2.TabIndex = 12;
            this.mode2.Title = "title";
            // 
            // mode3
            // 
            this.mode3.AutoSize = true;
            this.mode3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mode3.BackColor = System.Drawing.Color.White;
            this.mode3.Dock = System.Windows.Forms.DockStyle.Top;
            this.mode3.Location = new System.Drawing.Point(0, 891);
            this.mode3.MinimumSize = new System.Drawing.Size(430, 20);
            this.mode3.Name = "mode3";
            this.mode3.Size = new System.Drawing.Size(512, 146);
            this.mode3.TabIndex = 13;
            this.mode3.Title = "title";
            // 
            // mode4
            // 
            this.mode4.AutoSize = true;
            this.mode4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mode4.BackColor = System.Drawing.Color.White;
            this.mode4.Dock = System.Windows.Forms.DockStyle.Top;
            this.mode4.Location = new System.Drawing.Point(0, 1037);
            this.mode4.MinimumSize = new System.Drawing.Size(430, 20);
            this.mode4.Name = "mode4";
            this.mode4.Size = new System.Drawing.Size(512, 146);
            this.mode4.TabIndex = 14;
            this.mode4.Title = "title";
            // 
            // optionalGasChoose
            // 
            this.optionalGasChoose.BackColor = System.Drawing.Color.White;
            this.optionalGasChoose.Caption = "caption";
            this.optionalGasChoose.Dock = System.Windows.Forms.DockStyle.Top;
            this.optionalGasChoose.Hidden = new bool[0];
            this.optionalGasChoose.Items = new string[0];
            this.optionalGasChoose.Location = new System.Drawing.Point(0, 538);
            this.optionalGasChoose.Name = "optionalGasChoose";
            this.optionalGasChoose.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.optionalGasChoose.SelectedIndex = -1;
            this.optionalGasChoose.Size = new System.Drawing.Size(512, 61);
            this.optionalGasChoose.TabIndex = 10;
            this.optionalGasChoose.TextNote = "";
            // 
            // CapacityCycler_WW
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "CapacityCycler_WW";
            this.Size = new System.Drawing.Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.control_container.PerformLayout();
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.panel_fileFormat.ResumeLayout(false);
            this.panel_fileFormat.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
