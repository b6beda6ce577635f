/*
 * Implements a WinForms selection panel that searches the catalogue sizes of one water-to-water
 * unit for those that meet user-entered circuit conditions, and lists the sizes that pass.
 * Choosing a family in calc_UnitModel refills calc_UnitCode. A change there builds a new
 * ConfigBuilder and calculator, loads default limits in FillUpData, and then applies per-unit
 * limits and flags in config_Changed. Later row edits go through BIR_ValueChanged, which re-clamps
 * glycol and checks the inlet/outlet temperature differences. Calculate starts a BackgroundWorker
 * that gathers commercial codes and an operating-data template through Invoke, bisects the size
 * list for one fitting size, scans its neighbours outward, and collects the accepted sizes in
 * UnitList. RunWorkerCompleted then shows UnitList through FillResultsGrid in a new panel, and the
 * box visibilities and flags set in config_Changed decide which result blocks are requested and
 * which grid columns exist.
 */
using Aldenex.RalvaNo;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    using LocMain = valnoLio.LocMain;
    using GeneralData = valnoLio.GeneralData;

    public class CalcByUnit_WW : BackPanel
    {
        /// <summary>
        /// Calculator for the unit code currently chosen in calc_UnitCode. Its constants (defaults,
        /// minimums, maximums and the DT_MIN/DT_MAX pairs) feed FillUpData and BIR_ValueChanged,
        /// and UpdateBasicInputRows sends rows through it. UpdateCode replaces it on every code
        /// change. The background search never touches it and builds its own instance, uCalc2, so
        /// worker-thread rating does not share state with the UI calculator.
        /// </summary>
        private global::Selection.water_to_water._Base uCalc;

        /// <summary>
        /// Configurator for the chosen unit code, hosted in panel_configurator. This panel owns it:
        /// UpdateCode disposes the previous instance before building the next one. Its UnitCode,
        /// UnitName, CommercialCode, option checks (IsValue) and option lists are read by
        /// config_Changed, GetUnitList, the worker and the save handler, so it must exist before
        /// any of them run. OnLoad guarantees this through the UpdateModel → UpdateCode cascade.
        /// </summary>
        private ConfigBuilder config;

        /// <summary>
        /// Cooling-mode input box. Its visibility is the switch that makes SetOperatingData request
        /// cooling results, makes the worker apply the cooling capacity and sound filters, and
        /// makes FillResultsGrid add the green cooling columns.
        /// </summary>
        public BasicWWbox Cooling = new BasicWWbox();

        /// <summary>
        /// Input box shown instead of Cooling for the condenserless family. SetOperatingData writes
        /// its values into the cooling result block, and it gives a condensing temperature for the
        /// outer side instead of a water circuit.
        /// </summary>
        public BasicWWbox CondenserLess = new BasicWWbox();

        public BasicWWbox Heating = new BasicWWbox();

        /// <summary>
        /// Recovery input box. config_Changed switches its preset between partial and total
        /// recovery and shows it only when a recovery option is active. For polyvalent units its
        /// outer side is also filled and its title is changed.
        /// </summary>
        public BasicWWbox Recovery = new BasicWWbox();

        /// <summary>
        /// Accepted sizes of the last run, each a fully rated sWWchiller. The worker clears and
        /// fills it off the UI thread, and FillResultsGrid, the double-click detail window and the
        /// hidden grid column 0 all index into it afterwards. A new run therefore invalidates any
        /// grid still open from the previous one.
        /// </summary>
        public List<sWWchiller> UnitList = new List<sWWchiller>();

        /// <summary>
        /// Rows that must be re-sent to the calculator on every value change. It is null for most
        /// unit codes. config_Changed clears it on each pass and sets it only for the WWB/WWBG heat
        /// pumps.
        /// </summary>
        private BasicInputRow[] updateOnChange;

        /// <summary>
        /// Option keys whose alternatives GetUnitList enumerates. UpdateCode clears it for each new
        /// unit. Each GetUnitList call appends three more entries, while the nested loops there
        /// read only the first three.
        /// </summary>
        private List<string> loopIn = new List<string>();

        /// <summary>
        /// Commercial codes built by GetUnitList for the current configuration. The worker reads it
        /// by position, and both the bisection and the outward scans treat its order as the order
        /// of rising capacity.
        /// </summary>
        private List<string> foundUnits = new List<string>();

        /// <summary>
        /// Measure system currently applied to the input rows. BottomButtons_Click compares against
        /// it to ignore a switch to the system already in use, and UpdateMeasureSystem pushes it to
        /// every row.
        /// </summary>
        private Generic.MeasureSystems mSystem;

        /// <summary>
        /// Unit converter used to turn stored values and unit symbols into display units in the
        /// result grid. It starts as the session's AppSystem in OnLoad and is reconfigured or
        /// replaced by UpdateMeasureSystem.
        /// </summary>
        private Generic.MeasureSystem mSystem_converter;

        /// <summary>
        /// True only for the condenserless family. It is set in UpdateModel and then copied into
        /// disableEN14511 at the start of every config_Changed pass.
        /// </summary>
        private bool isCondenserLess;

        /// <summary>
        /// Set from the family in UpdateModel, where it decides whether the Heating box is shown.
        /// config_Changed also forces it true for polyvalent and WSH unit codes.
        /// </summary>
        private bool isGasReversible;

        /// <summary>
        /// Marks a polyvalent unit. config_Changed resets it on each pass and sets it only for the
        /// NXP codes. SetOperatingData then fills the outer recovery circuit, and FillResultsGrid
        /// adds the extra recovery columns.
        /// </summary>
        private bool isPolyvalent;

        /// <summary>
        /// When true, the EN14511 toggle is disabled at the end of config_Changed. It starts each
        /// pass equal to isCondenserLess and is forced true for VXT_HP.
        /// </summary>
        private bool disableEN14511;

        /// <summary>
        /// Derived from the application option being X or Z, and forced true for several unit codes
        /// in the switch of config_Changed.
        /// </summary>
        private bool hasElectronicValve;

        /// <summary>
        /// Partial recovery flag, read from the heat_recovery option D. For the polyvalent codes it
        /// is instead taken from plant_type 2. It decides, with hasTotalRecovery, whether Recovery
        /// is shown.
        /// </summary>
        private bool hasPartialRecovery;

        /// <summary>
        /// Total recovery flag, read from the heat_recovery option T. When set, it wins over
        /// partial recovery for the Recovery preset.
        /// </summary>
        private bool hasTotalRecovery;

        /// <summary>
        /// Worker that runs the size search off the UI thread. Its events are wired once in OnLoad.
        /// ReportProgress and CancelAsync depend on the two Worker* flags set there.
        /// </summary>
        private BackgroundWorker bWorker = new BackgroundWorker();

        /// <summary>
        /// Progress dialog for the current run. A new one is created for each Calculate. The worker
        /// sets its maximum and message through Invoke, and completion or cancel closes it.
        /// </summary>
        private ProgressBarForm pBar;

        /// <summary>
        /// Designer component container, released in Dispose.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// EN14511 declaration toggle. When checked, SetOperatingData uses the session's EN14511
        /// rule, and when unchecked it uses EN14511_OLD. config_Changed disables it for units
        /// flagged by disableEN14511.
        /// </summary>
        private BasicToggleRow compliantWithEN14511;

        /// <summary>
        /// Glycol type selector. Index 1 means propylene, and any other index means ethylene, both
        /// in SetOperatingData and in UpdateGlycolCombos.
        /// </summary>
        private BasicComboRow Glycol;

        /// <summary>
        /// Family selector. Its item values are the family keys passed to the catalogue query in
        /// UpdateModel. The text after the first underscore is also reused in the saved file name.
        /// </summary>
        private BasicComboRow calc_UnitModel;

        /// <summary>
        /// Unit-code selector filled by UpdateModel from the catalogue. Its selected value is the
        /// unit code used to build the configurator and the calculator.
        /// </summary>
        private BasicComboRow calc_UnitCode;

        /// <summary>
        /// Container for the ConfigBuilder. UpdateCode clears it and adds the new configurator on
        /// every unit-code change.
        /// </summary>
        private Panel panel_configurator;

        /// <summary>
        /// Maximum unit length slider. Its value is passed to the calculator's IsTooLong during the
        /// search, in metres or feet depending on the session system.
        /// </summary>
        private BasicSlider LengthCheck;

        /// <summary>
        /// Maximum sound power slider in dBA. The worker rejects a size whose reported cooling or
        /// heating sound power exceeds it.
        /// </summary>
        private BasicSlider SoundCheck;

        /// <summary>
        /// Energy-application filter. Its value is empty for "all" or one of the SEER/SEPR keys
        /// tested in the worker. It is visible only for the European catalogue.
        /// </summary>
        private BasicComboRow calc_eApp;

        /// <summary>
        /// The ClickedButton handler attached here is the same one later attached to each result
        /// panel, so BottomButtons_Click must work out which panel fired from its sender.
        /// </summary>
        public CalcByUnit_WW()
        {
            InitializeComponent();
            // Calculate is always offered. The measure-system button is added by OR-ing the flag
            // when the feature is enabled.
            ShowButtons = BackPanel.BottomButtons.Calculate;
            if (AppFeatures.ShowMeasures)
            {
                ShowButtons |= BackPanel.BottomButtons.ChangeMeasureSystem;
            }
            // Button clicks from the base panel arrive here as ButtonsArgs. The handler sets
            // e.handled for the buttons it processes.
            base.ClickedButton += new EventHandler<ButtonsArgs>(BottomButtons_Click);
        }

        /// <summary>
        /// The boxes are added docked to the top and then brought to the front in order. This
        /// leaves Recovery at the top of the panel, with Cooling, CondenserLess and Heating below
        /// it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Each box gets a preset that picks which rows it shows. Partload rows are hidden for
            // cooling and heating, while CondenserLess and Recovery keep the preset's default.
            Cooling.Preset = BasicWWbox.Presets.Cooling;
            Cooling.Dock = DockStyle.Top;
            Cooling.HidePartload = true;
            control_container.Controls.Add(Cooling);
            CondenserLess.Preset = BasicWWbox.Presets.CondenserLess;
            CondenserLess.Dock = DockStyle.Top;
            control_container.Controls.Add(CondenserLess);
            Heating.Preset = BasicWWbox.Presets.Heating;
            Heating.Dock = DockStyle.Top;
            Heating.HidePartload = true;
            // Links the heating flow to the cooling flow. config_Changed removes this link again
            // for heating-only selections and for polyvalent units.
            Heating.AddFlowAsCooling();
            control_container.Controls.Add(Heating);
            Recovery.Preset = BasicWWbox.Presets.PartialRecovery;
            Recovery.Dock = DockStyle.Top;
            control_container.Controls.Add(Recovery);
            // Bringing each box to the front in this order fixes the final stacking, as described
            // in the summary above.
            Cooling.BringToFront();
            CondenserLess.BringToFront();
            Heating.BringToFront();
            Recovery.BringToFront();
            // The measure system starts as SI and is switched only for the Imperial and User
            // settings. Any other setting keeps SI.
            mSystem = Generic.MeasureSystems.SI;
            if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Imperial)
            {
                mSystem = Generic.MeasureSystems.Imperial;
            }
            if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.User)
            {
                mSystem = Generic.MeasureSystems.User;
            }
            // The grid converts values with this converter, so its initial units match the
            // application's session system until the user switches systems.
            mSystem_converter = MySession.Current.AppSystem;
            // Items map to index 0 for ethylene and 1 for propylene. The ItemChanged handler is
            // attached only after this Setup, so this call does not reach UpdateGlycolCombos
            // before the temperature rows have values.
            Glycol.Setup(new string[2]
            {
                Selection.Glycol_Ethylene,
                Selection.Glycol_Propylene
            }, 0);
            // The same European-catalogue test decides whether FillResultsGrid adds the three
            // SEER/SEPR columns, so the filter and those columns appear together.
            calc_eApp.Visible = Generic.CountryInfo.IsEuropeanCatalog();
            Common.ApplyResourceToControl(Generic.ResourceManagers.Selection, control_container);
            // These two captions are assigned after ApplyResourceToControl, so they are the values
            // that remain after the resource pass.
            calc_UnitCode.Text = LocMain.UnitCode;
            // The caption embeds the label of the session's EN14511 rule, the same rule that
            // SetOperatingData applies when the toggle is checked.
            compliantWithEN14511.Caption = string.Format(Selection.DataDeclaredAs, Common.GetEN14511label(MySession.Current.whichEN14511));
            // A glycol type change resets both glycol percentages to the minimum for the new type
            // through UpdateGlycolCombos(0, 0).
            Glycol.ItemChanged += Glycols_ItemChanged;
            // Every row listed here routes its edits through BIR_ValueChanged. Rows not in this
            // list get no glycol clamp or temperature-difference check when edited.
            Cooling.OuterWaterInTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.OuterWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.OuterGlycol.ValueChanged += BIR_ValueChanged;
            Cooling.InnerWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.InnerGlycol.ValueChanged += BIR_ValueChanged;
            Heating.OuterWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Heating.InnerWaterInTemperature.ValueChanged += BIR_ValueChanged;
            Heating.InnerWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Recovery.OuterWaterInTemperature.ValueChanged += BIR_ValueChanged;
            Recovery.OuterWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Recovery.InnerWaterInTemperature.ValueChanged += BIR_ValueChanged;
            Recovery.InnerWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            // The calculators live in the same assembly as Generic and are created by class name,
            // both here and in UpdateCode and the worker.
            Assembly catalogInterface = typeof(Generic).Assembly;
            // A placeholder calculator is installed so that uCalc is never null before the first
            // unit code is chosen.
            uCalc = (global::Selection.water_to_water._Base)catalogInterface.CreateInstance("Selection.water_to_water._Empty");
            // UpdateModel and UpdateCode chain. A family change refills the unit-code list, which
            // in turn rebuilds the configurator and calculator.
            calc_UnitModel.ItemChanged += UpdateModel;
            calc_UnitCode.ItemChanged += UpdateCode;
            // Setup with index 0 raises UpdateModel, so the handlers must be attached before this
            // call, as they are just above.
            calc_UnitModel.Setup(new string[6]
            {
                Selection.calc_UnitModel_WaterReversible,
                Selection.calc_UnitModel_GasReversible,
                Selection.calc_UnitModel_poly,
                Selection.calc_UnitModel_cool,
                Selection.calc_UnitModel_heat,
                Selection.calc_UnitModel_cnLess
            }, new object[6]
            {
                "water_chiller",
                "water_heatpump",
                "water_multifunction",
                "water_coolingonly",
                "water_heatingonly",
                "water_condenserless"
            }, 0);
            // These force the starting layout after the Setup cascade above, whatever it set: only
            // Cooling is shown, and Recovery stays hidden until the next config_Changed pass shows
            // it again.
            Cooling.Visible = true;
            CondenserLess.Visible = false;
            Heating.Visible = false;
            Recovery.Visible = false;
            // Starts with the session EN14511 rule selected. config_Changed may later disable the
            // toggle, but its Checked state is still read when the operating data is built.
            compliantWithEN14511.Checked = true;
            // Index 0 keeps ethylene as the starting glycol type.
            Glycol.SelectedIndex = 0;
            // Progress reports drive PerformStep on the dialog, one step for each accepted size.
            bWorker.WorkerReportsProgress = true;
            // Required for CancelAsync. cancelAsyncButton_Click checks this flag before requesting
            // cancellation.
            bWorker.WorkerSupportsCancellation = true;
            // DoWork runs on a pool thread. ProgressChanged and RunWorkerCompleted are raised back
            // on the UI thread, because RunWorkerAsync is called from it.
            bWorker.DoWork += bWorker_DoWork;
            bWorker.ProgressChanged += bWorker_ProgressChanged;
            bWorker.RunWorkerCompleted += bWorker_RunWorkerCompleted;
            // The worker events are wired once, here. Calculate checks IsBusy, so a run is never
            // started twice.
            base.OnLoad(e);
        }

        /// <summary>
        /// Sets every input row to the calculator defaults and limits for this unit. It also picks
        /// the fouling defaults by certification. When a unit holds both AHRI certifications, the
        /// 551 values win, because they are applied last. The source-side rows start from
        /// _MeasuredDrop, and the system-side rows start from _MeasuredFouling.
        /// </summary>
        private void FillUpData(string unitCode)
        {
            // The certification list of the unit code decides the fouling defaults below. Without
            // either AHRI certification, both defaults stay 0 and the maximum stays 0.0002.
            string[] certifications = Generic.GetUnitCertifications(unitCode);
            double _MeasuredFouling = 0.0;
            double _MeasuredDrop = 0.0;
            double _MaximalFouling = 0.0002;
            // AHRI 550 values are set first. A unit that also carries 551 has them overwritten by
            // the next block.
            if (Generic.CheckCertification(certifications, "AHRI-water-550"))
            {
                _MeasuredFouling = 1.76110194E-05;
                _MeasuredDrop = 4.4027549E-05;
                _MaximalFouling = 0.00017611;
            }
            if (Generic.CheckCertification(certifications, "AHRI-water-551"))
            {
                _MeasuredFouling = 1.8E-05;
                _MeasuredDrop = 4.4E-05;
                _MaximalFouling = 0.00018;
            }
            // Value order matters: index 0 carries an empty value, which the worker treats as "no
            // energy filter", and the other three values are the exact strings it compares.
            calc_eApp.Setup(new string[4]
            {
                Selection.cbo_all,
                GeneralData.EnergyApplications_SEERlow,
                GeneralData.EnergyApplications_SEERhigh,
                GeneralData.EnergyApplications_SEPRhigh
            }, new string[4]
            {
                string.Empty,
                "seer-low",
                "seer-high",
                "sepr-high"
            }, 0);
            // The sound limit starts at its maximum of 120, so by default no unit is filtered out
            // by sound.
            SoundCheck.Setup(120, 50, 120, Common.Usymb[(int)Common.ForceUnits.dBA]);
            // The length limit starts at its maximum in either unit system, which also means no
            // unit is filtered by default.
            if (MySession.Current.AppSystem.IsMetricLength())
            {
                // Metric sessions allow 1 to 30 metres, starting at 30.
                LengthCheck.Setup(30, 1, 30, Common.Usymb[(int)Common.ForceUnits.m]);
            }
            else
            {
                // Non-metric sessions allow 3 to 100 feet, starting at 100.
                LengthCheck.Setup(100, 3, 100, Common.Usymb[(int)Common.ForceUnits.foot]);
            }
            // Setup takes the default, minimum, maximum and a quantity name that GetMemberName
            // reads from the AldenexSystem member in the lambda. Defaults and limits come from the
            // uCalc just initialised in UpdateCode.
            Cooling.OuterWaterInTemperature.Setup(uCalc.COOLING_GEO_WATER_IN, uCalc.COOLING_GEO_WATER_IN_MIN, uCalc.COOLING_GEO_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            Cooling.OuterWaterOutTemperature.Setup(uCalc.COOLING_GEO_WATER_OUT, uCalc.COOLING_GEO_WATER_OUT_MIN, uCalc.COOLING_GEO_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            // Flow starts at 0 with a minimum of 0 and no maximum. SetOperatingData reads
            // InputValue.Value, so a visible flow row left empty would throw there.
            Cooling.OuterWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
            Cooling.OuterWaterFlow.TextNote = Selection.GlycoledWaterFlow;
            // Glycol percentage from 0 to 55. UpdateGlycolCombos later raises it to the minimum
            // that the outlet temperature requires.
            Cooling.OuterGlycol.Setup(0, 0, 55, "%");
            // Source-side fouling starts from the certification's drop value and is capped by the
            // certification maximum.
            Cooling.OuterFouling.Setup(_MeasuredDrop, 0.0, _MaximalFouling, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
            Cooling.InnerWaterInTemperature.Setup(uCalc.COOLING_USR_WATER_IN, uCalc.COOLING_USR_WATER_IN_MIN, uCalc.COOLING_USR_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            Cooling.InnerWaterOutTemperature.Setup(uCalc.COOLING_USR_WATER_OUT, uCalc.COOLING_USR_WATER_OUT_MIN, uCalc.COOLING_USR_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            Cooling.InnerWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
            Cooling.InnerWaterFlow.TextNote = Selection.GlycoledWaterFlow;
            Cooling.InnerGlycol.Setup(0, 0, 55, "%");
            Cooling.InnerFouling.Setup(_MeasuredFouling, 0.0, _MaximalFouling, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
            // Requested capacity starts empty, with no maximum. With no value, the worker skips
            // the capacity window, and SetOperatingData leaves Capacity_Asked at its default, so
            // the grid shows "-" for the deviation.
            Cooling.OutCapacity.Setup(null, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.CoolingCapacity_Chiller));
            // The condenserless outer row is a condensing temperature, not a water circuit. It
            // takes the COOLING_CONDENSING limits and an air-temperature quantity.
            CondenserLess.OuterEvaporatingTemperature.Setup(uCalc.COOLING_CONDENSING, uCalc.COOLING_CONDENSING_MIN, uCalc.COOLING_CONDENSING_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
            // The condenserless system side uses the same cooling user-side limits as the Cooling
            // box.
            CondenserLess.InnerWaterInTemperature.Setup(uCalc.COOLING_USR_WATER_IN, uCalc.COOLING_USR_WATER_IN_MIN, uCalc.COOLING_USR_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            CondenserLess.InnerWaterOutTemperature.Setup(uCalc.COOLING_USR_WATER_OUT, uCalc.COOLING_USR_WATER_OUT_MIN, uCalc.COOLING_USR_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            CondenserLess.InnerWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
            CondenserLess.InnerWaterFlow.TextNote = Selection.GlycoledWaterFlow;
            CondenserLess.InnerGlycol.Setup(0, 0, 55, "%");
            CondenserLess.InnerFouling.Setup(_MeasuredFouling, 0.0, _MaximalFouling, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
            CondenserLess.OutCapacity.Setup(null, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.CoolingCapacity_Chiller));
            // Heating source-side temperatures take the HEATING_GEO constants, and the system side
            // below takes HEATING_USR.
            Heating.OuterWaterInTemperature.Setup(uCalc.HEATING_GEO_WATER_IN, uCalc.HEATING_GEO_WATER_IN_MIN, uCalc.HEATING_GEO_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            Heating.OuterWaterOutTemperature.Setup(uCalc.HEATING_GEO_WATER_OUT, uCalc.HEATING_GEO_WATER_OUT_MIN, uCalc.HEATING_GEO_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            Heating.OuterWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
            Heating.OuterWaterFlow.TextNote = Selection.GlycoledWaterFlow;
            Heating.OuterGlycol.Setup(0, 0, 55, "%");
            Heating.OuterFouling.Setup(_MeasuredDrop, 0.0, _MaximalFouling, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
            Heating.InnerWaterInTemperature.Setup(uCalc.HEATING_USR_WATER_IN, uCalc.HEATING_USR_WATER_IN_MIN, uCalc.HEATING_USR_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            Heating.InnerWaterOutTemperature.Setup(uCalc.HEATING_USR_WATER_OUT, uCalc.HEATING_USR_WATER_OUT_MIN, uCalc.HEATING_USR_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            Heating.InnerWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
            Heating.InnerWaterFlow.TextNote = Selection.GlycoledWaterFlow;
            Heating.InnerGlycol.Setup(0, 0, 55, "%");
            Heating.InnerFouling.Setup(_MeasuredFouling, 0.0, _MaximalFouling, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
            // Heating capacity uses the heating-capacity quantity, so it converts separately from
            // the cooling capacity rows.
            Heating.OutCapacity.Setup(null, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.HeatingCapacity_Chiller));
            // The recovery outer rows reuse the heating limits. Only the inner recovery rows have
            // their own RECOVERY_ constants.
            Recovery.OuterWaterInTemperature.Setup(uCalc.HEATING_USR_WATER_IN, uCalc.HEATING_USR_WATER_IN_MIN, uCalc.HEATING_USR_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            // The recovery outer outlet takes the heating source-side outlet limits, while its
            // inlet above takes the heating user-side inlet limits.
            Recovery.OuterWaterOutTemperature.Setup(uCalc.HEATING_GEO_WATER_OUT, uCalc.HEATING_GEO_WATER_OUT_MIN, uCalc.HEATING_GEO_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            Recovery.OuterWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
            Recovery.OuterWaterFlow.TextNote = Selection.GlycoledWaterFlow;
            // No outer fouling row is set up for Recovery. SetOperatingData reads no fouling for
            // the outer recovery circuit either.
            Recovery.OuterGlycol.Setup(0, 0, 55, "%");
            Recovery.InnerWaterInTemperature.Setup(uCalc.RECOVERY_WATER_IN, uCalc.RECOVERY_WATER_IN_MIN, uCalc.RECOVERY_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            Recovery.InnerWaterOutTemperature.Setup(uCalc.RECOVERY_WATER_OUT, uCalc.RECOVERY_WATER_OUT_MIN, uCalc.RECOVERY_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            Recovery.InnerWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
            Recovery.InnerWaterFlow.TextNote = Selection.GlycoledWaterFlow;
            Recovery.InnerGlycol.Setup(0, 0, 55, "%");
            // Recovery system-side fouling starts from the same certification default as the other
            // system-side rows.
            Recovery.InnerFouling.Setup(_MeasuredFouling, 0.0, _MaximalFouling, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
        }

        /// <summary>
        /// Refills the unit-code combo from the catalogue for the chosen family and sets which
        /// boxes are visible. Setting up calc_UnitCode raises UpdateCode, which builds the
        /// configurator. Codes that are not selectable are left out. A null catalogue table leaves
        /// the current list and boxes as they are.
        /// </summary>
        private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
        {
            // SelectedValue is one of the family keys given as item values in OnLoad, for example
            // "water_chiller".
            string model = calc_UnitModel.SelectedValue.ToString();
            List<string> units = new List<string>();
            List<string> unitCodes = new List<string>();
            // Catalogue rows for the family. Each row supplies a display FullName and a Code,
            // which become the text and value of calc_UnitCode.
            DataTable dt2 = Generic.GetCatalogData("UNITLIST_NO-OOP", model);
            if (dt2 == null)
            {
                return;
            }
            foreach (DataRow dr in dt2.Rows)
            {
                // Rows whose code is not selectable are dropped. The names and codes lists
                // therefore stay aligned index by index.
                if (Generic.IsSelectable(dr["Code"].ToString()))
                {
                    units.Add(dr["FullName"].ToString());
                    unitCodes.Add(dr["Code"].ToString());
                }
            }
            // These three flags come only from the family key. config_Changed can later override
            // isGasReversible and isPolyvalent for specific unit codes.
            isGasReversible = model == "water_heatpump";
            isPolyvalent = model == "water_multifunction";
            isCondenserLess = model == "water_condenserless";
            // Condenserless replaces Cooling with the CondenserLess box. Every other family shows
            // Cooling here.
            Cooling.Visible = !isCondenserLess;
            CondenserLess.Visible = isCondenserLess;
            // Heating is shown only for the gas-reversible family at this point. The
            // water-reversible family therefore starts with cooling only.
            Heating.Visible = isGasReversible;
            // The two single-mode families override the visibility derived above, so exactly one
            // of Cooling and Heating is shown.
            if (model == "water_coolingonly")
            {
                // Cooling-only forces Cooling on and Heating off, whatever the lines above set.
                Cooling.Visible = true;
                Heating.Visible = false;
            }
            if (model == "water_heatingonly")
            {
                // Heating-only hides Cooling. config_Changed then removes the cooling-flow link
                // from Heating for this case.
                Cooling.Visible = false;
                Heating.Visible = true;
            }
            // Selecting index 0 makes the first selectable unit current and triggers UpdateCode
            // for it.
            calc_UnitCode.Setup(units.ToArray(), (object[])unitCodes.ToArray(), 0);
        }

        /// <summary>
        /// Replaces the configurator and the calculator with ones for the new unit code. FillUpData
        /// must run after uCalc.Init, because it reads the new calculator's limits. config_Changed
        /// runs last so that the per-family limits override those defaults.
        /// </summary>
        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            // The value is the catalogue Code for the chosen row, as set up by UpdateModel.
            string UnitCode = calc_UnitCode.SelectedValue.ToString();
            // The old configurator control is removed from the panel before it is disposed and
            // replaced below.
            panel_configurator.Controls.Clear();
            // loopIn must start empty for each unit, because GetUnitList appends keys to it and
            // reads only the first three.
            loopIn.Clear();
            // The previous configurator is disposed before it is replaced. loopIn is cleared for
            // the same reason, so GetUnitList starts fresh for the new unit.
            config?.Dispose();
            config = new ConfigBuilder(UnitCode);
            // The configurator stacks at the top of its auto-sizing panel, so the panel grows with
            // the number of options.
            config.Dock = DockStyle.Top;
            // Sizes are not picked in the configurator. GetUnitList tries every size from
            // ReadSizeList instead.
            config.BindToMatches = false;
            config.ShowSizes = false;
            // Every option change re-runs config_Changed, which re-derives the flags and reapplies
            // the per-unit limits.
            config.OptionChanged += config_Changed;
            panel_configurator.Controls.Add(config);
            Assembly catalogInterface = typeof(Generic).Assembly;
            // The calculator class name is the unit code with its twin suffix removed, inside the
            // Selection.water_to_water namespace.
            uCalc = (global::Selection.water_to_water._Base)catalogInterface.CreateInstance("Selection.water_to_water." + ConfigHelpers.RemoveTwinSuffix(UnitCode));
            // The calculator is initialised for AHRI rating with the configurator's current
            // commercial code. FillUpData below reads limits that depend on this initialisation.
            uCalc.Init(UnitCode, Generic.eSelectionType.RatingAHRI, config.CommercialCode);
            FillUpData(UnitCode);
            // Called directly with a null sender and empty arguments. config_Changed reads only
            // the configurator and the rows, so it does not depend on either argument.
            config_Changed(null, new ConfigBuilder.OptionArgs());
        }

        /// <summary>
        /// Derives the unit flags from the configurator options and then applies the per-family
        /// input limits. It runs again whenever an option changes, after a unit code change, and
        /// when the outer inlet temperature changes on cooling or the inner inlet temperature
        /// changes on heating.
        /// </summary>
        private void config_Changed(object sender, ConfigBuilder.OptionArgs e)
        {
            // The non-short-circuit | evaluates both checks. The result is true when the
            // application option is X or Z.
            hasElectronicValve = config.IsValue("application", "X") | config.IsValue("application", "Z");
            hasPartialRecovery = config.IsValue("heat_recovery", "D");
            // Both recovery flags can be true at once if the configurator allows it. The preset
            // order below settles that case.
            hasTotalRecovery = config.IsValue("heat_recovery", "T");
            // Both flags are reset before the switch, because only the polyvalent families set
            // isPolyvalent and only the condenserless model sets disableEN14511. Without the
            // reset, a previous unit's state would stick.
            isPolyvalent = false;
            // A condenserless unit always starts with EN14511 disabled, and VXT_HP also sets it
            // inside the switch.
            disableEN14511 = isCondenserLess;
            // When both recovery options are set, total recovery wins, because its preset is
            // applied last.
            if (hasPartialRecovery)
            {
                // The preset decides which recovery rows are shown. Setting it again on every pass
                // keeps Recovery in step with the current option.
                Recovery.Preset = BasicWWbox.Presets.PartialRecovery;
            }
            if (hasTotalRecovery)
            {
                Recovery.Preset = BasicWWbox.Presets.TotalRecovery;
            }
            // updateOnChange is cleared, so only the families that need live recalculation of
            // their rows (the WWB/WWBG heat pumps) re-arm it. BIR_ValueChanged then pushes those
            // rows to the calculator on every edit.
            updateOnChange = null;
            // Each case pulls unit-specific limits for a chosen set of rows from the calculator,
            // then mirrors some of them onto the heating rows. Unit codes with no case keep the
            // FillUpData defaults, and the flags keep the values derived above.
            switch (config.UnitCode)
            {
                case "BSA_1805_60HZ_CO":
                    // Cooling system-side outlet and recovery outlet are refreshed together.
                    // UpdateBasicInputRows matches results by position, so the order of the
                    // arguments is the order the calculator must answer in.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Recovery.InnerWaterOutTemperature);
                    // The heating rows copy their limits, and in these cases also their values,
                    // from the crossed cooling rows. The inner side in heating takes the outer
                    // cooling side, and the reverse, which matches the way the circuits swap roles
                    // in heat mode.
                    Heating.InnerWaterOutTemperature.Setup(Cooling.OuterWaterOutTemperature.InputValue, Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                    Heating.OuterWaterOutTemperature.Setup(Cooling.InnerWaterOutTemperature.InputValue, Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    break;
                // This unit always counts as having an electronic valve, whatever the application
                // option.
                case "BWF_1709_60HZ_CO":
                    hasElectronicValve = true;
                    // Only the recovery outlet is refreshed from the calculator. The heating
                    // source-side outlet then copies the cooling system-side outlet's value and
                    // limits.
                    UpdateBasicInputRows(Recovery.InnerWaterOutTemperature);
                    Heating.OuterWaterOutTemperature.Setup(Cooling.InnerWaterOutTemperature.InputValue, Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    break;
                case "BXW_1804_60HZ_CO":
                    // Same pattern as BSA: cooling system-side and recovery outlets are refreshed,
                    // and the heating source side copies the cooling system side.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Recovery.InnerWaterOutTemperature);
                    Heating.OuterWaterOutTemperature.Setup(Cooling.InnerWaterOutTemperature.InputValue, Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    break;
                case "HWF_CL":
                    // This condenserless code only forces the valve flag and keeps the FillUpData
                    // limits.
                    hasElectronicValve = true;
                    break;
                case "HWF_CO":
                    // This code forces the valve flag, refreshes only the recovery outlet, and
                    // mirrors the cooling system-side outlet onto the heating source side.
                    hasElectronicValve = true;
                    UpdateBasicInputRows(Recovery.InnerWaterOutTemperature);
                    Heating.OuterWaterOutTemperature.Setup(Cooling.InnerWaterOutTemperature.InputValue, Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    break;
                case "HWFG_1807_CO":
                    // Same handling as HWF_CO: forced valve flag, recovery outlet from the
                    // calculator, heating source side copied from cooling.
                    hasElectronicValve = true;
                    UpdateBasicInputRows(Recovery.InnerWaterOutTemperature);
                    Heating.OuterWaterOutTemperature.Setup(Cooling.InnerWaterOutTemperature.InputValue, Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    break;
                case "HWS_1603_CL":
                    // Only the cooling system-side outlet is refreshed. A condenserless code has
                    // no heating rows to mirror.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature);
                    break;
                case "HWS_1603_CO":
                    // Three rows are refreshed in one call. Both heating outlets then copy value
                    // and limits from the crossed cooling outlets.
                    UpdateBasicInputRows(Cooling.OuterWaterOutTemperature, Cooling.InnerWaterOutTemperature, Recovery.InnerWaterOutTemperature);
                    Heating.InnerWaterOutTemperature.Setup(Cooling.OuterWaterOutTemperature.InputValue, Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                    Heating.OuterWaterOutTemperature.Setup(Cooling.InnerWaterOutTemperature.InputValue, Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    break;
                case "HWS_2610_CO":
                    // Only the source-side cooling outlet and the recovery outlet are refreshed.
                    // The heating system-side outlet mirrors that cooling source side.
                    UpdateBasicInputRows(Cooling.OuterWaterOutTemperature, Recovery.InnerWaterOutTemperature);
                    Heating.InnerWaterOutTemperature.Setup(Cooling.OuterWaterOutTemperature.InputValue, Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                    break;
                case "HWSG_1809_CO":
                    // The cooling system-side outlet is refreshed and copied, with its value, onto
                    // the heating source-side outlet.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature);
                    Heating.OuterWaterOutTemperature.Setup(Cooling.InnerWaterOutTemperature.InputValue, Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    break;
                case "NGW_2411_CL":
                    // Condenserless variant: only the cooling system-side outlet limits are
                    // refreshed.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature);
                    break;
                case "NGW_2410_CO":
                    // The cooling system-side outlet is refreshed first, so the bounds copied to
                    // the heating source side below are the calculator's values.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature);
                    // UpdateBounds changes only the min and max. The value the user typed is kept,
                    // unlike Setup, which also replaces the value.
                    Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    // The heating source inlet takes the cooling system-side inlet bounds. That
                    // row was not refreshed here, so its bounds are the FillUpData defaults.
                    Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                    break;
                case "NGW_2410_HP":
                    // The heat-pump variant refreshes the cooling system-side outlet and the
                    // heating source-side outlet together, without mirroring.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Heating.OuterWaterOutTemperature);
                    break;
                case "NXP_PO":
                    // Polyvalent codes also count as gas-reversible, whatever the family set in
                    // UpdateModel.
                    isPolyvalent = true;
                    isGasReversible = true;
                    // For polyvalent units, partial recovery depends on the plant type rather than
                    // on the heat_recovery option read above.
                    hasPartialRecovery = config.IsValue("plant_type", "2");
                    break;
                case "NXP_1701_60HZ_PO":
                    // Same flags as NXP_PO, plus four heating and recovery outlet rows refreshed
                    // from the calculator in a single call.
                    isPolyvalent = true;
                    isGasReversible = true;
                    hasPartialRecovery = config.IsValue("plant_type", "2");
                    UpdateBasicInputRows(Heating.OuterWaterOutTemperature, Heating.InnerWaterOutTemperature, Recovery.OuterWaterOutTemperature, Recovery.InnerWaterOutTemperature);
                    // Reapplies to these rows the bounds the calculator has just returned, using
                    // UpdateBounds, which keeps the current value.
                    Heating.OuterWaterOutTemperature.UpdateBounds(Heating.OuterWaterOutTemperature.MinimumValue, Heating.OuterWaterOutTemperature.MaximumValue);
                    Recovery.OuterWaterOutTemperature.UpdateBounds(Recovery.OuterWaterOutTemperature.MinimumValue, Recovery.OuterWaterOutTemperature.MaximumValue);
                    break;
                case "NXW_1707_CL":
                case "NXW_1904_CL":
                    // Condenserless variants refresh only the CondenserLess system-side outlet.
                    UpdateBasicInputRows(CondenserLess.InnerWaterOutTemperature);
                    break;
                case "NXW_1707_CO":
                case "NXW_1904_CO":
                    // The cooling system-side and recovery outlets are refreshed, and the heating
                    // source-side outlet copies the cooling system-side outlet, value included.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Recovery.InnerWaterOutTemperature);
                    Heating.OuterWaterOutTemperature.Setup(Cooling.InnerWaterOutTemperature.InputValue, Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    break;
                case "NXW_1611_60HZ_CO":
                    // Same handling as the NXW _CO codes above, for the 60 Hz unit.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Recovery.InnerWaterOutTemperature);
                    Heating.OuterWaterOutTemperature.Setup(Cooling.InnerWaterOutTemperature.InputValue, Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    break;
                case "NXW_1707_HP":
                case "NXW_1904_HP":
                case "NXW_1611_60HZ_HP":
                    // The heat-pump variants refresh one cooling and one heating outlet and copy
                    // nothing across.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Heating.OuterWaterOutTemperature);
                    break;
                case "VNC_CO":
                    // Only the cooling source-side inlet is refreshed. Changing that row by hand
                    // re-runs this whole method through BIR_ValueChanged, so these limits track
                    // the latest input.
                    UpdateBasicInputRows(Cooling.OuterWaterInTemperature);
                    // The heating system-side inlet takes the refreshed cooling source-side inlet
                    // bounds and keeps its own value.
                    Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                    break;
                case "VNC_HP":
                    UpdateBasicInputRows(Cooling.OuterWaterInTemperature);
                    break;
                case "VXT_HP":
                    // EN14511 data cannot be declared for this unit, so the toggle is disabled at
                    // the end of this pass.
                    disableEN14511 = true;
                    UpdateBasicInputRows(Cooling.OuterWaterInTemperature, Cooling.OuterWaterOutTemperature);
                    break;
                case "WF_1807_CL":
                    // Condenserless WF code: forced valve flag only.
                    hasElectronicValve = true;
                    break;
                case "WF_1605_CO":
                    hasElectronicValve = true;
                    break;
                case "WFG_1703_CO":
                    hasElectronicValve = true;
                    break;
                case "WFGI_2011_CO":
                    // Cooling source-side temperatures and both recovery temperatures are
                    // refreshed. The heating system side then takes the cooling source-side
                    // bounds.
                    UpdateBasicInputRows(Cooling.OuterWaterInTemperature, Cooling.OuterWaterOutTemperature, Recovery.InnerWaterInTemperature, Recovery.InnerWaterOutTemperature);
                    Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                    Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                    // Recovery rows get their just-returned bounds reapplied through UpdateBounds,
                    // which keeps their values.
                    Recovery.InnerWaterOutTemperature.UpdateBounds(Recovery.InnerWaterOutTemperature.MinimumValue, Recovery.InnerWaterOutTemperature.MaximumValue);
                    Recovery.InnerWaterInTemperature.UpdateBounds(Recovery.InnerWaterInTemperature.MinimumValue, Recovery.InnerWaterInTemperature.MaximumValue);
                    break;
                case "WFGI_2501_60HZ_CO":
                    // Same refresh set as WFGI_2011_CO for the 60 Hz unit.
                    UpdateBasicInputRows(Cooling.OuterWaterInTemperature, Cooling.OuterWaterOutTemperature, Recovery.InnerWaterInTemperature, Recovery.InnerWaterOutTemperature);

                    Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                    Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);

                    Recovery.InnerWaterOutTemperature.UpdateBounds(Recovery.InnerWaterOutTemperature.MinimumValue, Recovery.InnerWaterOutTemperature.MaximumValue);
                    Recovery.InnerWaterInTemperature.UpdateBounds(Recovery.InnerWaterInTemperature.MinimumValue, Recovery.InnerWaterInTemperature.MaximumValue);
                    break;
                case "WFN_2007_CO":
                case "WFGN_2011_CO":
                    // Only the two recovery system-side rows are refreshed, and their returned
                    // bounds are reapplied.
                    UpdateBasicInputRows(Recovery.InnerWaterInTemperature, Recovery.InnerWaterOutTemperature);
                    Recovery.InnerWaterOutTemperature.UpdateBounds(Recovery.InnerWaterOutTemperature.MinimumValue, Recovery.InnerWaterOutTemperature.MaximumValue);
                    Recovery.InnerWaterInTemperature.UpdateBounds(Recovery.InnerWaterInTemperature.MinimumValue, Recovery.InnerWaterInTemperature.MaximumValue);
                    break;
                case "WFI_2011_CO":
                    // All four cooling temperatures and both recovery temperatures are refreshed.
                    // Each heating temperature then takes the bounds of its crossed cooling
                    // counterpart: system-side heating from source-side cooling, and the reverse.
                    UpdateBasicInputRows(Cooling.OuterWaterInTemperature, Cooling.OuterWaterOutTemperature, Cooling.InnerWaterInTemperature, Cooling.InnerWaterOutTemperature, Recovery.InnerWaterInTemperature, Recovery.InnerWaterOutTemperature);
                    Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                    Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                    Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                    Recovery.InnerWaterOutTemperature.UpdateBounds(Recovery.InnerWaterOutTemperature.MinimumValue, Recovery.InnerWaterOutTemperature.MaximumValue);
                    Recovery.InnerWaterInTemperature.UpdateBounds(Recovery.InnerWaterInTemperature.MinimumValue, Recovery.InnerWaterInTemperature.MaximumValue);
                    break;
                case "WFI_2106_CL":
                case "WFGI_2106_CL":
                    // These condenserless codes refresh only the condensing-temperature row.
                    UpdateBasicInputRows(CondenserLess.OuterEvaporatingTemperature);
                    break;
                case "WMG_1603_CO":
                    // Only the cooling source-side outlet is refreshed, and no heating row is
                    // mirrored.
                    UpdateBasicInputRows(Cooling.OuterWaterOutTemperature);
                    break;
                case "WRK_1709_HP":
                case "WRK_2102_60HZ_HP":
                    // Only the heating system-side inlet and outlet are refreshed. These are the
                    // rows a heat pump of this type is rated on.
                    UpdateBasicInputRows(Heating.InnerWaterInTemperature, Heating.InnerWaterOutTemperature);
                    break;
                case "WRL_1_CO":
                    // Cooling system-side outlet and source-side inlet are refreshed. Changes to
                    // the source-side inlet re-run this pass through BIR_ValueChanged.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Cooling.OuterWaterInTemperature);
                    // The heating source outlet and heating system inlet take the crossed cooling
                    // bounds and keep their values.
                    Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                    break;
                case "WRL_2_CO":
                case "WRL_1804_60HZ_CO":
                    // Same handling as WRL_1_CO for these two codes.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Cooling.OuterWaterInTemperature);
                    Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                    break;
                case "WRL_1_CL":
                case "WRL_2_CL":
                    // Condenserless WRL variants refresh only the CondenserLess system-side
                    // outlet.
                    UpdateBasicInputRows(CondenserLess.InnerWaterOutTemperature);
                    break;
                case "WRL_1_HP":
                case "WRL_2_HP":
                case "WRL_1804_60HZ_HP":
                    // Five rows in one call, covering both cooling and three heating temperatures.
                    // The calculator must return them in this order.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Cooling.OuterWaterInTemperature, Heating.OuterWaterOutTemperature, Heating.OuterWaterInTemperature, Heating.InnerWaterInTemperature);
                    break;
                case "WS_1603_CO":
                    // The cooling system-side outlet is refreshed and copied, with its value, onto
                    // the heating source-side outlet.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature);
                    Heating.OuterWaterOutTemperature.Setup(Cooling.InnerWaterOutTemperature.InputValue, Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    break;
                case "WS_2610_CO":
                    // All four cooling temperatures are refreshed, then each heating temperature
                    // takes the crossed cooling bounds, as for WFI_2011_CO without the recovery
                    // rows.
                    UpdateBasicInputRows(Cooling.OuterWaterInTemperature, Cooling.OuterWaterOutTemperature, Cooling.InnerWaterInTemperature, Cooling.InnerWaterOutTemperature);
                    Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                    Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                    Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                    break;
                case "WSA_CO":
                case "WSB_CO":
                    // Both cooling outlets and the recovery outlet are refreshed. Both heating
                    // outlets then copy value and limits from the crossed cooling outlets.
                    UpdateBasicInputRows(Cooling.OuterWaterOutTemperature, Cooling.InnerWaterOutTemperature, Recovery.InnerWaterOutTemperature);
                    Heating.InnerWaterOutTemperature.Setup(Cooling.OuterWaterOutTemperature.InputValue, Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                    Heating.OuterWaterOutTemperature.Setup(Cooling.InnerWaterOutTemperature.InputValue, Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    break;
                case "WSA_CL":
                case "WSB_CL":
                    // Condenserless WSA/WSB codes refresh only the CondenserLess system-side
                    // outlet.
                    UpdateBasicInputRows(CondenserLess.InnerWaterOutTemperature);
                    break;
                case "WSH_HP":
                    // Forces the gas-reversible flag. Heating visibility was already set in
                    // UpdateModel and is not changed here.
                    isGasReversible = true;
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Heating.OuterWaterOutTemperature);
                    break;
                case "WSH_2610_HP":
                    isGasReversible = true;
                    // The 2610 variant also refreshes the recovery outlet along with the two mode
                    // outlets.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Heating.OuterWaterOutTemperature, Recovery.InnerWaterOutTemperature);
                    break;
                case "WWB_1801_HP":
                case "WWB_2102_60HZ_HP":
                case "WWBG_2406_HP":
                case "WWBG_2505_60HZ_HP":
                    // The two heating system-side rows are refreshed now and, through
                    // updateOnChange, again on every later row edit.
                    UpdateBasicInputRows(Heating.InnerWaterInTemperature, Heating.InnerWaterOutTemperature);
                    updateOnChange = new BasicInputRow[2]
                    {
                        Heating.InnerWaterInTemperature,
                        Heating.InnerWaterOutTemperature
                    };
                    break;
                case "WWMG_2510_60HZ_CO":
                    // Both cooling outlets are refreshed. The four heating temperatures then take
                    // the crossed cooling bounds, the inlets taking the FillUpData defaults of the
                    // cooling inlets.
                    UpdateBasicInputRows(Cooling.OuterWaterOutTemperature, Cooling.InnerWaterOutTemperature);

                    Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                    Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);

                    Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                    Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                    break;
                case "WWMG_2510_60HZ_HP":
                    // Heat-pump variant: one cooling and one heating outlet refreshed, with no
                    // mirroring.
                    UpdateBasicInputRows(Cooling.InnerWaterOutTemperature, Heating.OuterWaterOutTemperature);
                    break;
            }
            // Units that cannot declare EN14511 data have the toggle disabled. SetOperatingData
            // still reads its Checked state.
            Common.EnableToggle(compliantWithEN14511, !disableEN14511);
            // Recovery is shown only when one of the recovery options is active. SetOperatingData
            // and FillResultsGrid both key off this visibility.
            Recovery.Visible = hasPartialRecovery | hasTotalRecovery;
            // A heating-only selection has no cooling flow to mirror, so the "flow as cooling"
            // link added in OnLoad is removed.
            if (Heating.Visible && !Cooling.Visible)
            {
                Heating.RemoveFlowAsCooling();
            }
            if (isPolyvalent)
            {
                // Polyvalent units never keep the heating flow tied to cooling, even when Cooling
                // is shown.
                Heating.RemoveFlowAsCooling();
                // The recovery box is relabelled as the domestic hot water side for polyvalent
                // units.
                Recovery.title.Text = Selection.DHWside;
                // With partial recovery on a polyvalent unit, the heating glycol is locked to the
                // cooling glycol values copied below.
                Heating.OuterGlycol.Enabled = !hasPartialRecovery;
                // The two heating glycol rows are enabled or disabled together, and both are
                // disabled only while partial recovery is active.
                Heating.InnerGlycol.Enabled = !hasPartialRecovery;
                // Partial recovery on a polyvalent unit exposes the outer recovery circuit.
                // SetOperatingData then fills Results.Recovery.OuterExchanger from these rows.
                if (hasPartialRecovery)
                {
                    Heating.OuterGlycol.InputValue = Cooling.OuterGlycol.InputValue;
                    Heating.InnerGlycol.InputValue = Cooling.InnerGlycol.InputValue;
                    // These rows are shown here whatever the preset chose, because the outer
                    // recovery circuit is used only in this case.
                    Recovery.OuterWaterOutTemperature.Visible = true;
                    Recovery.OuterCalculationMethod.Visible = true;
                    // The outer recovery inlet row and the flow row are alternatives. Calculation
                    // method 0 uses the inlet temperature, and method 1 uses the flow.
                    Recovery.OuterWaterInTemperature.Visible = Recovery.OuterCalculationMethod.SelectedIndex == 0;
                    // Re-evaluated on every pass, so switching the calculation method and then
                    // changing an option updates which of the two rows is visible.
                    Recovery.OuterWaterFlow.Visible = Recovery.OuterCalculationMethod.SelectedIndex == 1;
                    Recovery.OuterGlycol.Visible = true;
                }
            }
        }

        /// <summary>
        /// Sends the current value and bounds of each row to the calculator for the current
        /// commercial code, then writes back whatever the calculator returned. This lets
        /// unit-specific limits override the defaults set in FillUpData. The rows are matched to
        /// the results by position, so the calculator must return them in the order given.
        /// </summary>
        private void UpdateBasicInputRows(params BasicInputRow[] args)
        {
            // Snapshot of each row's value and bounds in argument order. The double cast throws if
            // a row has no value.
            List<control_item> bir = new List<control_item>();
            foreach (BasicInputRow row in args)
            {
                bir.Add(new control_item
                {
                    value = (double)row.InputValue,
                    minimum_value = row.MinimumValue,
                    maximum_value = row.MaximumValue
                });
            }
            // The calculator receives the commercial code and the list. The results are read back
            // from bir after the call, so UpdateOptions must leave its answers in those entries.
            uCalc.UpdateOptions(config.CommercialCode, bir);
            // Writes back by position. For instance, a row holding 7 with bounds 4 to 15 whose
            // entry returns 7, 5, 15 is set up again with a minimum of 5 and keeps 7.
            int i = 0;
            while (i < bir.Count)
            {
                // This three-argument Setup replaces the value as well as the bounds, so a
                // calculator answer can move a typed value.
                args[i].Setup(bir[i].value, bir[i].minimum_value, bir[i].maximum_value);
                i++;
            }
        }

        /// <summary>
        /// The same handler serves this panel and the result panels created in RunWorkerCompleted.
        /// On a result panel, sender is that panel, which is why the grid is looked up from sender
        /// rather than from this control.
        /// </summary>
        private void BottomButtons_Click(object sender, ButtonsArgs e)
        {
            // Measure-system changes come only from this input panel. e.Data carries the requested
            // system.
            if (e.FiredButton == BackPanel.BottomButtons.ChangeMeasureSystem)
            {
                e.handled = true;
                // A click without a requested system is marked handled but changes nothing.
                if (e.Data != null)
                {
                    // Choosing the system that is already active does nothing, so the rows are not
                    // converted twice.
                    if (mSystem == Generic.MeasureSystems.SI && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.SI)
                    {
                        return;
                    }
                    if (mSystem == Generic.MeasureSystems.Imperial && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.Imperial)
                    {
                        return;
                    }
                    if (mSystem == Generic.MeasureSystems.User && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.User)
                    {
                        return;
                    }
                    // The new system is stored before the conversion, because UpdateMeasureSystem
                    // reads mSystem.
                    mSystem = (Generic.MeasureSystems)e.Data;
                    UpdateMeasureSystem();
                }
                return;
            }
            // SaveToDisk is the only button shown on result panels. It exports the grid of
            // whichever panel fired the click.
            if (e.FiredButton == BackPanel.BottomButtons.SaveToDisk)
            {
                e.handled = true;
                PageDocument.Document.Table t = null;
                PageDocument.Document doc = new PageDocument.Document();
                // The owning BackPanel is found from the sender, so the export reads the clicked
                // result panel and not this input panel.
                BackPanel panel = Common.FindControl<BackPanel>(sender);
                if (panel == null)
                {
                    return;
                }
                // Each result panel holds one grid in its data container. A panel with no grid
                // exports nothing and returns silently.
                BasicGrid grid = panel.data_container.Controls.OfType<BasicGrid>().FirstOrDefault();
                if (grid != null)
                {
                    // An empty table shows a warning, and no folder dialog is opened.
                    t = grid.ToTable();
                    if (t.Rows.Count == 0)
                    {
                        MessageBox.Show(FindForm(), LocMain.Cloud_EmptyList, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                    // Only the folder is chosen by the user. The file name is built from the
                    // configurator's unit name and the family.
                    FolderBrowserDialog dialog = new FolderBrowserDialog();
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // The family part of the file name is the text after the first underscore
                        // of the model value. For example, "water_chiller" gives "chiller".
                        string fileName = $"ALDENEX_BySize_{config.UnitName}_{calc_UnitModel.SelectedValue.ToString().Split('_')[1]}.xlsx";
                        // Path.Combine joins the folder with the generated name, which already
                        // ends in .xlsx.
                        string filePath = System.IO.Path.Combine(dialog.SelectedPath, fileName);
                        doc.Add(t);
                        // SaveXLS returns whether the file was written, and a success or error
                        // message is shown to match. The panel title is passed along with the
                        // document.
                        if (Common.SaveXLS(System.IO.Path.ChangeExtension(filePath, "xlsx"), Title, doc))
                        {
                            MessageBox.Show(FindForm(), LocMain.CapacityCycler_SaveCompleted, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.None);
                            return;
                        }
                        MessageBox.Show(FindForm(), LocMain.CapacityCycler_SaveError, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                return;
            }
            // Any other button is left unhandled, so the base panel can process it.
            if (e.FiredButton != BackPanel.BottomButtons.Calculate)
            {
                return;
            }
            // Visible boxes with errors block the calculation unless the super-user button is
            // active. Hidden boxes are never checked.
            if (!BottomButtonState(BackPanel.BottomButtons.SuperUser) && control_container.Controls.OfType<BasicWWbox>().Count((BasicWWbox o) => o.HasError() && o.Visible) > 0)
            {
                MessageBox.Show(FindForm(), LocMain.Selection_MaskErrors, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // From here on the click is consumed, even if a run is already in progress and nothing
            // new starts.
            e.handled = true;
            if (!bWorker.IsBusy)
            {
                // ShowDialog blocks until the progress form closes. Both completion and cancel
                // close it.
                pBar = new ProgressBarForm();
                pBar.Canceled += cancelAsyncButton_Click;
                pBar.ShowIndexes = true;
                // The worker starts before the modal dialog opens. While ShowDialog blocks this
                // handler, its message loop services the Invoke calls made from DoWork.
                bWorker.RunWorkerAsync();
                pBar.ShowDialog(this);
            }
        }

        /// <summary>
        /// Raised by the progress form's cancel action.
        /// </summary>
        private void cancelAsyncButton_Click(object sender, EventArgs e)
        {
            // Cancellation is only requested here. DoWork checks CancellationPending at the top of
            // each iteration, so the size currently being rated finishes first.
            if (bWorker.WorkerSupportsCancellation)
            {
                bWorker.CancelAsync();
                // The dialog closes right away, while the worker may still be rating the current
                // size. RunWorkerCompleted runs later with e.Cancelled set.
                pBar.Close();
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread. Every read of form state (unit list, operating
        /// data, combo values) goes through Invoke so it happens on the UI thread. Only the slider
        /// values and capacity boxes are read directly here. Finished rows are appended to
        /// UnitList, which is cleared first so a new run never mixes with the previous grid.
        /// </summary>
        private void bWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Counts accepted sizes. Each increment is reported as progress, so the bar advances
            // per accepted size rather than per rated size.
            int index = 0;
            // Both strings are filled inside the Invoke block below, so the worker never reads the
            // configurator or combo directly.
            string unitCode = string.Empty;
            string energyWhat = string.Empty;
            // Template filled once from the rows. Every candidate starts from a deep copy of it.
            sWWchiller tempDS = new sWWchiller();
            // Worker-only calculator, separate from the UI's uCalc.
            global::Selection.water_to_water._Base uCalc2 = null;
            Assembly catalogInterface = typeof(Generic).Assembly;
            // UnitList is cleared here on the worker thread, before any UI read of the new run.
            UnitList.Clear();
            // This block runs synchronously on the UI thread. foundUnits, tempDS, unitCode and
            // energyWhat are all filled before the search below starts, so the worker reads a
            // fixed snapshot of them.
            Invoke(new MethodInvoker(delegate
            {
                // Lets pending UI messages run before the snapshot is taken.
                Application.DoEvents();
                // Builds foundUnits from the current configurator and options, on the UI thread.
                GetUnitList();
                SetOperatingData(tempDS);
                unitCode = config.UnitCode;
                energyWhat = calc_eApp.SelectedValue.ToString();
                pBar.Value = 0;
                // The bar's maximum is the number of candidate codes, but it advances only for
                // accepted sizes, so it is usually not filled when the run ends.
                pBar.Maximum = foundUnits.Count;
                pBar.ShowIndexes = true;
                pBar.Message = LocMain.SelectionCalc_phase2;
            }));
            // With no valid configuration, UnitList stays empty and RunWorkerCompleted shows the
            // "no selection" message.
            if (foundUnits.Count > 0)
            {
                // Rated copy for the current candidate. It is reassigned for each mid and each
                // neighbour.
                sWWchiller DS = null;
                // Index in foundUnits of the first accepted size, or -1 while none has been found.
                // It is both the stop condition of the restart test and the seed of the outward
                // scans.
                int bestIndex = -1;
                uCalc2 = null;
                // Empty start, so the first candidate always builds the calculator.
                string oldUnitCode = string.Empty;
                // True once the current candidate fails any filter. The capacity checks use it to
                // steer the bisection.
                bool isOverBorder = false;
                index = 0;
                // Inclusive search window over foundUnits.
                int low = 0;
                int high = foundUnits.Count - 1;
                // countOn marks the search pass. 1 is the first pass, where a rejected size moves
                // low up. -1 is the restarted pass, where a rejected size moves high down.
                int countOn = 1;
                // The search treats foundUnits as ordered by rising capacity. Undersized
                // candidates push the window right and oversized ones push it left, until one size
                // passes every filter. That size becomes bestIndex and seeds the two linear scans
                // below.
                while (low <= high)
                {
                    // Cancellation is checked once per candidate, before any rating starts.
                    if (bWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Reset per candidate, so one size's rejection never carries over to the next.
                    isOverBorder = false;
                    // Example: with 11 sizes, low 0 and high 10 give mid 5. If size 5 is too
                    // small, low becomes 6, the next mid is 8, and so on.
                    int mid = (low + high) / 2;
                    // When the window has narrowed to its last two slots on the first pass with no
                    // hit yet, the search starts again over the whole list with countOn = -1.
                    // Rejections then shrink the window from the top instead, so sizes skipped
                    // while stepping upward get another chance.
                    if (mid == high - 1 && bestIndex == -1 && countOn == 1)
                    {
                        // The window is reset to the whole list, and the pass direction flips for
                        // the rest of the search. The condition also requires countOn == 1, so
                        // this restart happens at most once.
                        low = 0;
                        high = foundUnits.Count - 1;
                        mid = (low + high) / 2;
                        countOn = -1;
                    }
                    // Each candidate starts from a deep copy of the template, so results written
                    // by GetUnitData for one size never leak into the next.
                    DS = tempDS.DeepCopy();
                    // The unit code is the same for every candidate of a run. Only the commercial
                    // code changes per size.
                    DS.UnitCode = unitCode;
                    DS.CommercialCode = foundUnits[mid];
                    Invoke(new MethodInvoker(delegate
                    {
                        // Runs on the UI thread and rebuilds the copy's three result blocks from
                        // the current rows, so each candidate is rated with the same inputs.
                        SetOperatingData(DS);
                    }));
                    // The calculator is rebuilt only when the unit code changes. Within one run
                    // the code is always the same, so this happens once per loop.
                    if (DS.UnitCode != oldUnitCode)
                    {
                        // Created by class name as in UpdateCode, and initialised with the first
                        // candidate's commercial code.
                        uCalc2 = (global::Selection.water_to_water._Base)catalogInterface.CreateInstance("Selection.water_to_water." + ConfigHelpers.RemoveTwinSuffix(DS.UnitCode));
                        uCalc2.Init(DS.UnitCode, Generic.eSelectionType.RatingAHRI, DS.CommercialCode);
                        // Simple-selection mode is set on this worker calculator only. The UI
                        // calculator keeps its own mode.
                        uCalc2.CalculationMode = SelectionCalculationMode.SimpleSelection;
                        oldUnitCode = DS.UnitCode;
                    }
                    // A false return means the size could not be rated. It is stepped over like a
                    // rejection, without touching bestIndex.
                    if (uCalc2.GetUnitData(ref DS, CalculateToo: true))
                    {
                        // Generic.CheckCapacity is applied to the rated copy before any of the
                        // window or filter checks below.
                        Generic.CheckCapacity(DS);
                        // The lower-bound check applies only when a capacity was entered and
                        // cooling results were requested.
                        if (Cooling.OutCapacity.InputValue.HasValue && DS.Results.Cooling.ToDo)
                        {
                            // Lower bound of the capacity window. Example: asked 100 with a 10%
                            // tolerance gives (int)(100 * 0.9) = 90, so 89 is too small. The int
                            // cast truncates, so asked 95.5 at 10% gives 85.95, which becomes 85.
                            if (DS.Results.Cooling.Capacity < (int)(Cooling.OutCapacity.InputValue.Value * (1.0 - Cooling.OutCapacity.Percentage.SelectedItem / 100.0)))
                            {
                                // |= keeps a rejection from an earlier check in the same pass.
                                isOverBorder |= true;
                            }
                        }
                        // Heating uses its own requested capacity and tolerance. A size must
                        // satisfy every requested mode.
                        if (Heating.OutCapacity.InputValue.HasValue && DS.Results.Heating.ToDo)
                        {
                            // Same truncated lower bound as for cooling. Example: asked 50 at 5%
                            // gives (int)(47.5) = 47.
                            if (DS.Results.Heating.Capacity < (int)(Heating.OutCapacity.InputValue.Value * (1.0 - Heating.OutCapacity.Percentage.SelectedItem / 100.0)))
                            {
                                isOverBorder |= true;
                            }
                        }
                        // Too small means only larger sizes can fit, so the left half is
                        // discarded. The upper bound is checked only when the lower bound passed.
                        if (isOverBorder)
                        {
                            // Discards mid and everything below it.
                            low = mid + 1;
                        }
                        else
                        {
                            // Upper-bound checks apply under the same conditions as the lower
                            // ones.
                            if (Cooling.OutCapacity.InputValue.HasValue && DS.Results.Cooling.ToDo)
                            {
                                // Upper bound of the window. Example: asked 100 at 10% gives
                                // (int)(100 * 1.1) = 110, so 111 is too large.
                                if (DS.Results.Cooling.Capacity > (int)(Cooling.OutCapacity.InputValue.Value * (1.0 + Cooling.OutCapacity.Percentage.SelectedItem / 100.0)))
                                {
                                    isOverBorder |= true;
                                }
                            }
                            // Heating upper bound. Example: asked 50 at 5% gives (int)(52.5) = 52.
                            if (Heating.OutCapacity.InputValue.HasValue && DS.Results.Heating.ToDo)
                            {
                                if (DS.Results.Heating.Capacity > (int)(Heating.OutCapacity.InputValue.Value * (1.0 + Heating.OutCapacity.Percentage.SelectedItem / 100.0)))
                                {
                                    isOverBorder |= true;
                                }
                            }
                            if (isOverBorder)
                            {
                                // Too large means only smaller sizes can fit, so the right half is
                                // discarded.
                                high = mid - 1;
                            }
                        }
                        // The length, sound and energy filters do not steer the bisection. A
                        // failure here only marks the size as rejected, and the window is then
                        // nudged by one step below.
                        if (uCalc2.IsTooLong(LengthCheck.Value))
                        {
                            // IsTooLong is asked on the calculator with the slider value, in the
                            // unit the slider was set up with.
                            isOverBorder = true;
                        }
                        // Sound power is compared only when the unit reports it. A missing sound
                        // entry never rejects a size.
                        if (DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Power) != null && DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Power).Power > SoundCheck.Value && DS.Results.Cooling.ToDo)
                        {
                            // Cooling sound is checked only when cooling results were requested.
                            isOverBorder = true;
                        }
                        if (DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Power) != null && DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Power).Power > SoundCheck.Value && DS.Results.Heating.ToDo)
                        {
                            // Heating sound is checked only when heating results were requested.
                            isOverBorder = true;
                        }
                        // An empty energyWhat is the "all" entry of calc_eApp, so no energy-class
                        // filter applies. Otherwise the chosen class bit must be set in
                        // EnergyApplications.
                        if (!string.IsNullOrEmpty(energyWhat))
                        {
                            // The bitmask test passes only when the chosen application bit is set.
                            // Example: with EnergyApplications holding Comfort_HighTemp alone,
                            // "seer-low" rejects the size and "seer-high" accepts it.
                            if (energyWhat == "seer-low" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp)
                            {
                                isOverBorder = true;
                            }
                            if (energyWhat == "seer-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp)
                            {
                                isOverBorder = true;
                            }
                            if (energyWhat == "sepr-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp)
                            {
                                isOverBorder = true;
                            }
                        }
                        // This is the first accepted size. It anchors the neighbour scans, and the
                        // loop ends right away.
                        if (!isOverBorder)
                        {
                            // The first accepted size is stored before the neighbour scans add
                            // theirs, so UnitList starts with the bisection hit.
                            UnitList.Add(DS);
                            // ++index makes the first report 1. ProgressChanged advances the bar
                            // one step per report.
                            bWorker.ReportProgress(++index);
                            bestIndex = mid;
                            break;
                        }
                        // A rejected size also shifts the window by one in the direction of the
                        // current pass. This step comes on top of any halving done above.
                        if (countOn == 1)
                        {
                            // On the first pass, a rejected size also raises low by one. Example:
                            // a too-small mid 5 sets low to 6 and then to 7.
                            low++;
                        }
                        else
                        {
                            // On the restarted pass, a rejected size lowers high by one instead.
                            high--;
                        }
                    }
                    else if (countOn == 1)
                    {
                        // A size that could not be rated moves the window by one in the pass
                        // direction and leaves bestIndex unchanged.
                        low++;
                    }
                    else
                    {
                        high--;
                    }
                }
                // Runs only when the search found a size. It walks outward from bestIndex in both
                // directions, and each walk stops at the first size outside the capacity window.
                if (bestIndex != -1)
                {
                    // Cleared so the first neighbour rebuilds uCalc2 with its own commercial code.
                    oldUnitCode = string.Empty;
                    // The downward scan only needs the lower capacity bound. Smaller sizes cannot
                    // exceed the upper bound when the list is ordered by capacity.
                    for (int i = bestIndex - 1; i >= 0; i--)
                    {
                        // Each neighbour is also a cancellation point, so a long scan can be
                        // stopped between sizes.
                        if (bWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        isOverBorder = false;
                        // Each neighbour gets a fresh copy of the template, as in the bisection.
                        DS = tempDS.DeepCopy();
                        DS.UnitCode = unitCode;
                        DS.CommercialCode = foundUnits[i];
                        Invoke(new MethodInvoker(delegate
                        {
                            SetOperatingData(DS);
                        }));
                        if (DS.UnitCode != oldUnitCode)
                        {
                            uCalc2 = (global::Selection.water_to_water._Base)catalogInterface.CreateInstance("Selection.water_to_water." + ConfigHelpers.RemoveTwinSuffix(DS.UnitCode));
                            uCalc2.Init(DS.UnitCode, Generic.eSelectionType.RatingAHRI, DS.CommercialCode);
                            uCalc2.CalculationMode = SelectionCalculationMode.SimpleSelection;
                            oldUnitCode = DS.UnitCode;
                        }
                        // Sizes that cannot be rated are skipped, and the scan goes on past them.
                        if (!uCalc2.GetUnitData(ref DS, CalculateToo: true))
                        {
                            continue;
                        }
                        // Same CheckCapacity step as in the bisection, applied before the
                        // lower-bound test.
                        Generic.CheckCapacity(DS);
                        // Only undersize is tested on the way down. Example: asked 100 at 10%
                        // stops the scan at the first size below 90.
                        if (Cooling.OutCapacity.InputValue.HasValue && DS.Results.Cooling.ToDo)
                        {
                            if (DS.Results.Cooling.Capacity < (int)(Cooling.OutCapacity.InputValue.Value * (1.0 - Cooling.OutCapacity.Percentage.SelectedItem / 100.0)))
                            {
                                isOverBorder |= true;
                            }
                        }
                        // Heating lower bound, same rule as for cooling.
                        if (Heating.OutCapacity.InputValue.HasValue && DS.Results.Heating.ToDo)
                        {
                            if (DS.Results.Heating.Capacity < (int)(Heating.OutCapacity.InputValue.Value * (1.0 - Heating.OutCapacity.Percentage.SelectedItem / 100.0)))
                            {
                                isOverBorder |= true;
                            }
                        }
                        // The first undersized neighbour ends the downward scan. All smaller sizes
                        // are assumed to be undersized too.
                        if (isOverBorder)
                        {
                            break;
                        }
                        // A size that fails the length, sound or energy filters is left out, but
                        // the scan goes on past it, because a smaller size may still pass.
                        if (uCalc2.IsTooLong(LengthCheck.Value))
                        {
                            // Length, sound and energy failures reject only this size and do not
                            // end the scan.
                            isOverBorder = true;
                        }
                        if (DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Power) != null && DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Power).Power > SoundCheck.Value && DS.Results.Cooling.ToDo)
                        {
                            isOverBorder = true;
                        }
                        if (DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Power) != null && DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Power).Power > SoundCheck.Value && DS.Results.Heating.ToDo)
                        {
                            isOverBorder = true;
                        }
                        if (!string.IsNullOrEmpty(energyWhat))
                        {
                            if (energyWhat == "seer-low" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp)
                            {
                                isOverBorder = true;
                            }
                            if (energyWhat == "seer-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp)
                            {
                                isOverBorder = true;
                            }
                            if (energyWhat == "sepr-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp)
                            {
                                isOverBorder = true;
                            }
                        }
                        // Accepted neighbours are appended, so UnitList holds the hit, then the
                        // smaller sizes in descending order, then the larger ones.
                        if (!isOverBorder)
                        {
                            UnitList.Add(DS);
                            bWorker.ReportProgress(++index);
                        }
                    }
                    // Reset again, so the upward scan also builds a fresh calculator for its first
                    // size.
                    oldUnitCode = string.Empty;
                    // The upward scan mirrors the downward one. Only the upper capacity bound can
                    // end it.
                    for (int i = bestIndex + 1; i < foundUnits.Count; i++)
                    {
                        // Cancellation check for the upward scan.
                        if (bWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        isOverBorder = false;
                        // Fresh copy per size, as in the other two loops.
                        DS = tempDS.DeepCopy();
                        DS.UnitCode = unitCode;
                        DS.CommercialCode = foundUnits[i];
                        Invoke(new MethodInvoker(delegate
                        {
                            SetOperatingData(DS);
                        }));
                        if (DS.UnitCode != oldUnitCode)
                        {
                            uCalc2 = (global::Selection.water_to_water._Base)catalogInterface.CreateInstance("Selection.water_to_water." + ConfigHelpers.RemoveTwinSuffix(DS.UnitCode));
                            uCalc2.Init(DS.UnitCode, Generic.eSelectionType.RatingAHRI, DS.CommercialCode);
                            uCalc2.CalculationMode = SelectionCalculationMode.SimpleSelection;
                            oldUnitCode = DS.UnitCode;
                        }
                        // Unrated sizes are skipped, and the scan continues upward past them.
                        if (!uCalc2.GetUnitData(ref DS, CalculateToo: true))
                        {
                            continue;
                        }
                        Generic.CheckCapacity(DS);
                        // Only oversize is tested on the way up. Example: asked 100 at 10% stops
                        // the scan at the first size above 110.
                        if (Cooling.OutCapacity.InputValue.HasValue && DS.Results.Cooling.ToDo)
                        {
                            if (DS.Results.Cooling.Capacity > (int)(Cooling.OutCapacity.InputValue.Value * (1.0 + Cooling.OutCapacity.Percentage.SelectedItem / 100.0)))
                            {
                                isOverBorder |= true;
                            }
                        }
                        // Heating upper bound, same rule as for cooling.
                        if (Heating.OutCapacity.InputValue.HasValue && DS.Results.Heating.ToDo)
                        {
                            if (DS.Results.Heating.Capacity > (int)(Heating.OutCapacity.InputValue.Value * (1.0 + Heating.OutCapacity.Percentage.SelectedItem / 100.0)))
                            {
                                isOverBorder |= true;
                            }
                        }
                        // The first oversized neighbour ends the upward scan.
                        if (isOverBorder)
                        {
                            break;
                        }
                        // Same non-capacity filters as in the downward scan. A failing size is
                        // dropped and the scan continues.
                        if (uCalc2.IsTooLong(LengthCheck.Value))
                        {
                            isOverBorder = true;
                        }
                        if (DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Power) != null && DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Power).Power > SoundCheck.Value && DS.Results.Cooling.ToDo)
                        {
                            isOverBorder = true;
                        }
                        if (DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Power) != null && DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Power).Power > SoundCheck.Value && DS.Results.Heating.ToDo)
                        {
                            isOverBorder = true;
                        }
                        if (!string.IsNullOrEmpty(energyWhat))
                        {
                            if (energyWhat == "seer-low" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp)
                            {
                                isOverBorder = true;
                            }
                            if (energyWhat == "seer-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp)
                            {
                                isOverBorder = true;
                            }
                            if (energyWhat == "sepr-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp)
                            {
                                isOverBorder = true;
                            }
                        }
                        // Accepted larger sizes are appended after all the smaller ones.
                        if (!isOverBorder)
                        {
                            UnitList.Add(DS);
                            bWorker.ReportProgress(++index);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread, once per ReportProgress call, that is once per accepted size.
        /// </summary>
        private void bWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The dialog advances by its step. Its maximum was set to the number of candidates.
            pBar.PerformStep();
        }

        /// <summary>
        /// The progress form is closed first in every case. A cancelled run shows nothing, and a
        /// completed run opens a new result panel holding a grid built from UnitList.
        /// </summary>
        private void bWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Both objects are created up front. On the early returns below they are never shown.
            BackPanel panel = new BackPanel();
            BasicGrid grid = new BasicGrid();
            // Closing first covers both outcomes. The cancel path has already closed the same
            // form.
            pBar.Close();
            if (e.Cancelled)
            {
                // A cancelled run shows nothing, even though UnitList may already hold sizes
                // accepted before the cancel.
                return;
            }
            // No accepted size means a warning and no result panel.
            if (UnitList.Count == 0)
            {
                MessageBox.Show(this, Selection.noSelection, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            grid.Dock = DockStyle.Fill;
            grid.ScrollBars = ScrollBars.Both;
            grid.FullRowSelect = true;
            // Double-clicking a row opens the detail window for the UnitList entry named in hidden
            // column 0.
            grid.CellDoubleClick += GridItem_CellDoubleClick;
            panel.Title = Title;
            // The result panel shows only data. Its input area is hidden.
            panel.control_container.Visible = false;
            // The same click handler as the input panel. Only SaveToDisk is offered on this panel,
            // so only the export branch applies.
            panel.ClickedButton += BottomButtons_Click;
            panel.ShowButtons = BackPanel.BottomButtons.SaveToDisk;
            // Columns and rows depend on box visibility and flags as they are now, not as they
            // were when the run started.
            FillResultsGrid(grid);
            // The grid can still come out empty even though UnitList had entries, and that case
            // shows the same message.
            if (grid.Rows.Count == 0)
            {
                MessageBox.Show(this, Selection.noSelection, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // The panel is shown in this control's parent before the grid is added to it.
            panel.Show(Parent);
            panel.data_container.Controls.Add(grid);
            // Sizes the columns after the grid is in place, then clears the default selection and
            // gives the grid focus.
            grid.ResizeWidth();
            grid.ClearSelection();
            grid.Focus();
        }

        /// <summary>
        /// Hidden column 0 holds the position of the row in UnitList. Looking up by that value
        /// keeps the detail window correct after the user sorts the grid.
        /// </summary>
        private void GridItem_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index is a header click and opens nothing.
            if (e.RowIndex < 0)
            {
                return;
            }
            // Column 0 holds the UnitList position as text, so the entry is found even after
            // sorting.
            int index = int.Parse(((BasicGrid)sender).Rows[e.RowIndex].Cells[0].Value.ToString());
            // The detail window receives the stored sWWchiller of that row.
            Check_WW win = new Check_WW(UnitList[index]);
            // A wait cursor is shown while the detail window is created and shown.
            Cursor = Cursors.WaitCursor;
            win.Title = Generic.GetUnitFullName(UnitList[index].UnitCode);
            // The window is shown in the tab page that contains this panel.
            win.Show(Common.FindControl<TabPage>(this));
            Cursor = Cursors.Default;
        }

        private void Glycols_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // Passing 0, 0 resets both glycol percentages to the minimum for the newly chosen
            // glycol type.
            UpdateGlycolCombos(0.0, 0.0);
        }

        /// <summary>
        /// Shared handler for all the temperature and glycol rows. It refreshes the
        /// calculator-bound rows first, then re-clamps glycol, then checks that each circuit's
        /// inlet and outlet pair keeps a temperature difference the calculator allows.
        /// </summary>
        private void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
        {
            // For WWB/WWBG heat pumps, the two heating system-side rows are sent to the calculator
            // on every edit, before anything else.
            if (updateOnChange != null)
            {
                UpdateBasicInputRows(updateOnChange);
            }
            // These two inputs can change which limits apply, so the whole configuration pass is
            // repeated. The handler then returns without the pair checks below.
            if (sender == Cooling.OuterWaterInTemperature || sender == Heating.InnerWaterInTemperature)
            {
                // Re-derives flags and limits, since these two inlets are the inputs some unit
                // codes refresh from the calculator.
                config_Changed(null, new ConfigBuilder.OptionArgs());
                return;
            }
            else if (sender == Heating.OuterGlycol || sender == Heating.InnerGlycol)
            {
                // A heating glycol edit is clamped and copied to the cooling rows as well.
                // UpdateGlycolCombos always writes both sides.
                UpdateGlycolCombos((double)Heating.OuterGlycol.InputValue, (double)Heating.InnerGlycol.InputValue);
            }
            else
            {
                // Every other sender clamps using the current cooling glycol values. Because
                // UpdateGlycolCombos writes both sides, heating glycol always ends equal to
                // cooling glycol.
                UpdateGlycolCombos((double)Cooling.OuterGlycol.InputValue, (double)Cooling.InnerGlycol.InputValue);
            }
            // In each block below, an error is raised on the row that already shows one. Otherwise
            // it goes on the paired row, so only one row of a pair carries the
            // temperature-difference error.
            bool hasError;
            // Each sender block re-checks only its own circuit pair. Edits to other rows leave
            // this pair's error untouched.
            if (sender == Cooling.OuterWaterInTemperature)
            {
                double? inletValue = Cooling.OuterWaterInTemperature.InputValue;
                double? outletValue = Cooling.OuterWaterOutTemperature.InputValue;
                // On the cooling source side, the inlet must lie between outlet − DT_MAX and
                // outlet − DT_MIN. Example: with outlet 35, DT_MIN 3 and DT_MAX 10, the inlet must
                // be 25 to 32. A null on either side makes the comparison false, so no error is
                // raised.
                hasError = inletValue < outletValue - uCalc.COOLING_GEO_WATER_DT_MAX || inletValue > outletValue - uCalc.COOLING_GEO_WATER_DT_MIN;
                if (Cooling.OuterWaterInTemperature.HasError)
                {
                    Cooling.OuterWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Cooling.OuterWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
            // The same rule as for the inlet edit, with the roles swapped: the error stays on the
            // outlet if it already shows one, and otherwise goes on the inlet.
            if (sender == Cooling.OuterWaterOutTemperature)
            {
                double? inletValue = Cooling.OuterWaterInTemperature.InputValue;
                double? outletValue = Cooling.OuterWaterOutTemperature.InputValue;
                hasError = inletValue < outletValue - uCalc.COOLING_GEO_WATER_DT_MAX || inletValue > outletValue - uCalc.COOLING_GEO_WATER_DT_MIN;
                if (Cooling.OuterWaterOutTemperature.HasError)
                {
                    Cooling.OuterWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Cooling.OuterWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
            // Cooling system-side inlet edit, checked against the system-side rule given below.
            if (sender == Cooling.InnerWaterInTemperature)
            {
                double? inletValue = Cooling.InnerWaterInTemperature.InputValue;
                double? outletValue = Cooling.InnerWaterOutTemperature.InputValue;
                // On the cooling system side, the inlet must lie between outlet + DT_MIN and
                // outlet + DT_MAX. Example: with outlet 7, DT_MIN 3 and DT_MAX 8, the inlet must
                // be 10 to 15.
                hasError = inletValue < outletValue + uCalc.COOLING_USR_WATER_DT_MIN || inletValue > outletValue + uCalc.COOLING_USR_WATER_DT_MAX;
                if (Cooling.InnerWaterInTemperature.HasError)
                {
                    Cooling.InnerWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Cooling.InnerWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
            // Outlet edit on the cooling system side. The range is the same, and the error goes on
            // the outlet if it already shows one, otherwise on the inlet.
            if (sender == Cooling.InnerWaterOutTemperature)
            {
                double? inletValue = Cooling.InnerWaterInTemperature.InputValue;
                double? outletValue = Cooling.InnerWaterOutTemperature.InputValue;
                hasError = inletValue < outletValue + uCalc.COOLING_USR_WATER_DT_MIN || inletValue > outletValue + uCalc.COOLING_USR_WATER_DT_MAX;
                if (Cooling.InnerWaterOutTemperature.HasError)
                {
                    Cooling.InnerWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Cooling.InnerWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
            // On the heating source side, the inlet must lie between outlet + DT_MIN and outlet +
            // DT_MAX. Example: with outlet 40, DT_MIN 3 and DT_MAX 10, the inlet must be 43 to 50.
            if (sender == Heating.OuterWaterInTemperature)
            {
                double? inletValue = Heating.OuterWaterInTemperature.InputValue;
                double? outletValue = Heating.OuterWaterOutTemperature.InputValue;
                hasError = inletValue < outletValue + uCalc.HEATING_GEO_WATER_DT_MIN || inletValue > outletValue + uCalc.HEATING_GEO_WATER_DT_MAX;
                if (Heating.OuterWaterInTemperature.HasError)
                {
                    Heating.OuterWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Heating.OuterWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
            // Outlet edit on the heating source side, with the same range.
            if (sender == Heating.OuterWaterOutTemperature)
            {
                double? inletValue = Heating.OuterWaterInTemperature.InputValue;
                double? outletValue = Heating.OuterWaterOutTemperature.InputValue;
                hasError = inletValue < outletValue + uCalc.HEATING_GEO_WATER_DT_MIN || inletValue > outletValue + uCalc.HEATING_GEO_WATER_DT_MAX;
                if (Heating.OuterWaterOutTemperature.HasError)
                {
                    Heating.OuterWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Heating.OuterWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
            // Heating system-side inlet edit, checked against the rule given below.
            if (sender == Heating.InnerWaterInTemperature)
            {
                double? inletValue = Heating.InnerWaterInTemperature.InputValue;
                double? outletValue = Heating.InnerWaterOutTemperature.InputValue;
                // On the heating system side, the inlet must lie between outlet − DT_MAX and
                // outlet − DT_MIN, as on the cooling source side.
                hasError = inletValue < outletValue - uCalc.HEATING_USR_WATER_DT_MAX || inletValue > outletValue - uCalc.HEATING_USR_WATER_DT_MIN;
                if (Heating.InnerWaterInTemperature.HasError)
                {
                    Heating.InnerWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Heating.InnerWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
            // Outlet edit on the heating system side, with the same range. Example: outlet 45,
            // DT_MIN 5 and DT_MAX 10 allow an inlet of 35 to 40.
            if (sender == Heating.InnerWaterOutTemperature)
            {
                double? inletValue = Heating.InnerWaterInTemperature.InputValue;
                double? outletValue = Heating.InnerWaterOutTemperature.InputValue;
                hasError = inletValue < outletValue - uCalc.HEATING_USR_WATER_DT_MAX || inletValue > outletValue - uCalc.HEATING_USR_WATER_DT_MIN;
                if (Heating.InnerWaterOutTemperature.HasError)
                {
                    Heating.InnerWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Heating.InnerWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
            // Outer recovery inlet edit. Example: outlet 30, DT_MIN 5 and DT_MAX 10 allow an inlet
            // of 35 to 40.
            if (sender == Recovery.OuterWaterInTemperature)
            {
                double? inletValue = Recovery.OuterWaterInTemperature.InputValue;
                double? outletValue = Recovery.OuterWaterOutTemperature.InputValue;
                // On the outer recovery side, the inlet sits above the outlet by DT_MIN to DT_MAX.
                // On the inner side (below), the inlet sits below the outlet by the same range.
                hasError = inletValue < outletValue + uCalc.RECOVERY_WATER_DT_MIN || inletValue > outletValue + uCalc.RECOVERY_WATER_DT_MAX;
                if (Recovery.OuterWaterInTemperature.HasError)
                {
                    Recovery.OuterWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Recovery.OuterWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
            // Outlet edit on the outer recovery side, with the same range.
            if (sender == Recovery.OuterWaterOutTemperature)
            {
                double? inletValue = Recovery.OuterWaterInTemperature.InputValue;
                double? outletValue = Recovery.OuterWaterOutTemperature.InputValue;
                hasError = inletValue < outletValue + uCalc.RECOVERY_WATER_DT_MIN || inletValue > outletValue + uCalc.RECOVERY_WATER_DT_MAX;
                if (Recovery.OuterWaterOutTemperature.HasError)
                {
                    Recovery.OuterWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Recovery.OuterWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
            // Inner recovery inlet. Example: outlet 50, DT_MIN 5 and DT_MAX 10 allow an inlet of
            // 40 to 45. Both recovery sides share the RECOVERY_WATER_DT constants.
            if (sender == Recovery.InnerWaterInTemperature)
            {
                double? inletValue = Recovery.InnerWaterInTemperature.InputValue;
                double? outletValue = Recovery.InnerWaterOutTemperature.InputValue;
                hasError = inletValue < outletValue - uCalc.RECOVERY_WATER_DT_MAX || inletValue > outletValue - uCalc.RECOVERY_WATER_DT_MIN;
                if (Recovery.InnerWaterInTemperature.HasError)
                {
                    Recovery.InnerWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Recovery.InnerWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
            // Outlet edit on the inner recovery side, with the same range.
            if (sender == Recovery.InnerWaterOutTemperature)
            {
                double? inletValue = Recovery.InnerWaterInTemperature.InputValue;
                double? outletValue = Recovery.InnerWaterOutTemperature.InputValue;
                hasError = inletValue < outletValue - uCalc.RECOVERY_WATER_DT_MAX || inletValue > outletValue - uCalc.RECOVERY_WATER_DT_MIN;
                if (Recovery.InnerWaterOutTemperature.HasError)
                {
                    Recovery.InnerWaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
                else
                {
                    Recovery.InnerWaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.LargerThanMinimum : BasicInputRow.Errors.None);
                }
            }
        }

        /// <summary>
        /// Raises each glycol percentage to at least the minimum needed for the matching cooling
        /// outlet temperature, then writes the same value to both the cooling and heating rows. The
        /// caller's value is kept only when it is above that minimum. Passing 0, 0 simply resets
        /// both sides to the minimum.
        /// </summary>
        private void UpdateGlycolCombos(double newGeoValue, double newUsrValue)
        {
            // Overwritten below by the calculated minimum for each side.
            double minValue = 0.0;
            glycolData.GlycolType glycolType = glycolData.GlycolType.Ethylene;
            // Index 1 picks propylene, and any other index keeps ethylene, matching
            // SetOperatingData.
            if (Glycol.SelectedIndex == 1)
            {
                glycolType = glycolData.GlycolType.Propylene;
            }
            // The source-side minimum depends on the cooling outer outlet temperature and the
            // glycol type. The cast throws if that row is empty.
            minValue = glycolData.GetMinimumGlycolByWater((double)Cooling.OuterWaterOutTemperature.InputValue, glycolType);
            // Clamp example: with a minimum of 20, a requested 10 becomes 20 and a requested 30
            // stays 30.
            if (newGeoValue < minValue)
            {
                newGeoValue = minValue;
            }
            // Cooling and heating source sides always end with the same glycol percentage.
            Cooling.OuterGlycol.InputValue = newGeoValue;
            Heating.OuterGlycol.InputValue = newGeoValue;
            // The system-side minimum comes from the cooling system-side outlet temperature. The
            // heating outlets do not affect either minimum.
            minValue = glycolData.GetMinimumGlycolByWater((double)Cooling.InnerWaterOutTemperature.InputValue, glycolType);
            if (newUsrValue < minValue)
            {
                newUsrValue = minValue;
            }
            // Cooling and heating system sides always end with the same glycol percentage.
            Cooling.InnerGlycol.InputValue = newUsrValue;
            Heating.InnerGlycol.InputValue = newUsrValue;
        }

        /// <summary>
        /// Only known systems switch the rows. For any other value the method returns early, so the
        /// converter and the rows are left unchanged. User takes a copy of the session's user
        /// system (a value), while the other systems reconfigure the screen's own one.
        /// </summary>
        private void UpdateMeasureSystem()
        {
            // The converter is adjusted first, and the rows are switched only if the system is one
            // of the four handled cases.
            switch (mSystem)
            {
                // This case is reached only when the button passes the Aldenex system, since
                // OnLoad never selects it from the settings.
                case Generic.MeasureSystems.Aldenex:
                    mSystem_converter.SetAldenexSystem();
                    break;
                case Generic.MeasureSystems.User:
                    // The converter is replaced by the session's user system instead of being
                    // reconfigured.
                    mSystem_converter = MySession.Current.UserSystem;
                    break;
                case Generic.MeasureSystems.Imperial:
                    mSystem_converter.SetImperialSystem();
                    break;
                case Generic.MeasureSystems.SI:
                    mSystem_converter.SetInternationalSystem();
                    break;
                default:
                    return;
            }
            // Each temperature, flow, fouling and capacity row gets the new system. Glycol rows
            // are percentages and are not listed.
            Cooling.OuterWaterInTemperature.MeasureSystem = mSystem;
            Cooling.OuterWaterOutTemperature.MeasureSystem = mSystem;
            Cooling.OuterWaterFlow.MeasureSystem = mSystem;
            Cooling.OuterFouling.MeasureSystem = mSystem;
            Cooling.InnerWaterInTemperature.MeasureSystem = mSystem;
            Cooling.InnerWaterOutTemperature.MeasureSystem = mSystem;
            Cooling.InnerWaterFlow.MeasureSystem = mSystem;
            Cooling.InnerFouling.MeasureSystem = mSystem;
            Cooling.OutCapacity.MeasureSystem = mSystem;
            // CondenserLess has no outer water rows, so only its condensing temperature is
            // switched on that side.
            CondenserLess.OuterEvaporatingTemperature.MeasureSystem = mSystem;
            CondenserLess.InnerWaterInTemperature.MeasureSystem = mSystem;
            CondenserLess.InnerWaterOutTemperature.MeasureSystem = mSystem;
            CondenserLess.InnerWaterFlow.MeasureSystem = mSystem;
            CondenserLess.InnerFouling.MeasureSystem = mSystem;
            CondenserLess.OutCapacity.MeasureSystem = mSystem;
            Heating.OuterWaterInTemperature.MeasureSystem = mSystem;
            Heating.OuterWaterOutTemperature.MeasureSystem = mSystem;
            Heating.OuterWaterFlow.MeasureSystem = mSystem;
            Heating.OuterFouling.MeasureSystem = mSystem;
            Heating.InnerWaterInTemperature.MeasureSystem = mSystem;
            Heating.InnerWaterOutTemperature.MeasureSystem = mSystem;
            Heating.InnerWaterFlow.MeasureSystem = mSystem;
            Heating.InnerFouling.MeasureSystem = mSystem;
            Heating.OutCapacity.MeasureSystem = mSystem;
            // Recovery has no outer fouling row, so only its inner fouling is switched.
            Recovery.OuterWaterInTemperature.MeasureSystem = mSystem;
            Recovery.OuterWaterOutTemperature.MeasureSystem = mSystem;
            Recovery.OuterWaterFlow.MeasureSystem = mSystem;
            Recovery.InnerWaterInTemperature.MeasureSystem = mSystem;
            Recovery.InnerWaterOutTemperature.MeasureSystem = mSystem;
            Recovery.InnerWaterFlow.MeasureSystem = mSystem;
            Recovery.InnerFouling.MeasureSystem = mSystem;
        }

        /// <summary>
        /// Copies the visible input rows into unitDS so a calculator can rate it. Called on the UI
        /// thread, once for the template and again for every candidate copy. Each of the three
        /// result blocks is replaced with a new Data object, so any earlier results in unitDS are
        /// discarded. Rows of a visible box must hold values, because the nullable casts and .Value
        /// reads throw otherwise.
        /// </summary>
        private void SetOperatingData(sWWchiller unitDS)
        {
            // Same index-to-type mapping as UpdateGlycolCombos.
            glycolData.GlycolType glycolType;
            if (Glycol.SelectedIndex == 1)
            {
                glycolType = glycolData.GlycolType.Propylene;
            }
            else
            {
                glycolType = glycolData.GlycolType.Ethylene;
            }
            // Unchecked compliance falls back to the old EN14511 rule, and the session rule
            // applies otherwise.
            if (compliantWithEN14511.Checked)
            {
                unitDS.CalculationRule = MySession.Current.whichEN14511;
            }
            else
            {
                unitDS.CalculationRule = CalculationRules.EN14511_OLD;
            }
            // A fresh block means exchanger fields not set below keep the Data defaults.
            unitDS.Results.Cooling = new WaterToWaterResults.Data();
            // Condenserless selections request cooling results too, since CondenserLess writes
            // into this block.
            unitDS.Results.Cooling.ToDo = Cooling.Visible || CondenserLess.Visible;
            if (Cooling.Visible)
            {
                unitDS.Results.Cooling.OuterExchanger.InletTemperature = (double)Cooling.OuterWaterInTemperature.InputValue;
                unitDS.Results.Cooling.OuterExchanger.OutletTemperature = (double)Cooling.OuterWaterOutTemperature.InputValue;
                // Flows and glycol are truncated to whole numbers here, so 12.7 becomes 12.
                unitDS.Results.Cooling.OuterExchanger.Flow_no_glycol = (int)Cooling.OuterWaterFlow.InputValue.Value;
                unitDS.Results.Cooling.OuterExchanger.GlycolType = glycolType;
                unitDS.Results.Cooling.OuterExchanger.Glycol = (int)Cooling.OuterGlycol.InputValue.Value;
                unitDS.Results.Cooling.OuterExchanger.Fouling = (double)Cooling.OuterFouling.InputValue;
                // Method index 1 selects Method2, and any other index selects Method1.
                if (Cooling.OuterCalculationMethod.SelectedIndex == 1)
                {
                    unitDS.Results.Cooling.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method2;
                }
                else
                {
                    unitDS.Results.Cooling.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method1;
                }
                unitDS.Results.Cooling.InnerExchanger.InletTemperature = (double)Cooling.InnerWaterInTemperature.InputValue;
                unitDS.Results.Cooling.InnerExchanger.OutletTemperature = (double)Cooling.InnerWaterOutTemperature.InputValue;
                unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol = (int)Cooling.InnerWaterFlow.InputValue.Value;
                unitDS.Results.Cooling.InnerExchanger.GlycolType = glycolType;
                unitDS.Results.Cooling.InnerExchanger.Glycol = (int)Cooling.InnerGlycol.InputValue.Value;
                unitDS.Results.Cooling.InnerExchanger.Fouling = (double)Cooling.InnerFouling.InputValue;
                if (Cooling.InnerCalculationMethod.SelectedIndex == 1)
                {
                    unitDS.Results.Cooling.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method2;
                }
                else
                {
                    unitDS.Results.Cooling.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method1;
                }
                // Capacity_Asked is left at its default when no capacity is given. The grid then
                // shows "-" for the deviation.
                if (Cooling.OutCapacity.InputValue.HasValue)
                {
                    // The requested capacity is truncated, so 95.8 is stored as 95. The worker's
                    // window check reads the row directly and not this field.
                    unitDS.Results.Cooling.Capacity_Asked = (int)Cooling.OutCapacity.InputValue.Value;
                }
                // The tolerance is stored even when no capacity was asked.
                unitDS.Results.Cooling.Capacity_Asked_Tolerance = Cooling.OutCapacity.Percentage.SelectedItem;
            }
            if (CondenserLess.Visible)
            {
                // The outer side of a condenserless unit gets only a condensing temperature, with
                // no water values.
                unitDS.Results.Cooling.OuterExchanger.CondensingTemperature = (double)CondenserLess.OuterEvaporatingTemperature.InputValue;
                unitDS.Results.Cooling.InnerExchanger.InletTemperature = (double)CondenserLess.InnerWaterInTemperature.InputValue;
                unitDS.Results.Cooling.InnerExchanger.OutletTemperature = (double)CondenserLess.InnerWaterOutTemperature.InputValue;
                unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol = (int)CondenserLess.InnerWaterFlow.InputValue.Value;
                unitDS.Results.Cooling.InnerExchanger.GlycolType = glycolType;
                unitDS.Results.Cooling.InnerExchanger.Glycol = (int)CondenserLess.InnerGlycol.InputValue.Value;
                unitDS.Results.Cooling.InnerExchanger.Fouling = (double)CondenserLess.InnerFouling.InputValue;
                if (CondenserLess.InnerCalculationMethod.SelectedIndex == 1)
                {
                    unitDS.Results.Cooling.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method2;
                }
                else
                {
                    unitDS.Results.Cooling.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method1;
                }
                if (CondenserLess.OutCapacity.InputValue.HasValue)
                {
                    // The condenserless requested capacity goes into the cooling block, like the
                    // Cooling box's.
                    unitDS.Results.Cooling.Capacity_Asked = (int)CondenserLess.OutCapacity.InputValue.Value;
                }
                unitDS.Results.Cooling.Capacity_Asked_Tolerance = CondenserLess.OutCapacity.Percentage.SelectedItem;
            }
            unitDS.Results.Heating = new WaterToWaterResults.Data();
            // The heating block is requested exactly when the Heating box is shown.
            unitDS.Results.Heating.ToDo = Heating.Visible;
            if (unitDS.Results.Heating.ToDo)
            {
                unitDS.Results.Heating.OuterExchanger.InletTemperature = (double)Heating.OuterWaterInTemperature.InputValue;
                unitDS.Results.Heating.OuterExchanger.OutletTemperature = (double)Heating.OuterWaterOutTemperature.InputValue;
                unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = (int)Heating.OuterWaterFlow.InputValue.Value;
                unitDS.Results.Heating.OuterExchanger.GlycolType = glycolType;
                unitDS.Results.Heating.OuterExchanger.Glycol = (int)Heating.OuterGlycol.InputValue.Value;
                unitDS.Results.Heating.OuterExchanger.Fouling = (double)Heating.OuterFouling.InputValue;
                // Only the heating side offers the third method index, which maps to the AHRI
                // correction.
                if (Heating.OuterCalculationMethod.SelectedIndex == 1)
                {
                    unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method2;
                }
                else if (Heating.OuterCalculationMethod.SelectedIndex == 2)
                {
                    // Index 2 selects the AHRI correction, index 1 Method2, and anything else
                    // Method1.
                    unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.AHRICorrection;
                }
                else
                {
                    unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method1;
                }
                unitDS.Results.Heating.InnerExchanger.InletTemperature = (double)Heating.InnerWaterInTemperature.InputValue;
                unitDS.Results.Heating.InnerExchanger.OutletTemperature = (double)Heating.InnerWaterOutTemperature.InputValue;
                unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = (int)Heating.InnerWaterFlow.InputValue.Value;
                unitDS.Results.Heating.InnerExchanger.GlycolType = glycolType;
                unitDS.Results.Heating.InnerExchanger.Glycol = (int)Heating.InnerGlycol.InputValue.Value;
                unitDS.Results.Heating.InnerExchanger.Fouling = (double)Heating.InnerFouling.InputValue;
                if (Heating.InnerCalculationMethod.SelectedIndex == 1)
                {
                    unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method2;
                }
                else if (Heating.InnerCalculationMethod.SelectedIndex == 2)
                {
                    unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.AHRICorrection;
                }
                else
                {
                    unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method1;
                }
                if (Heating.OutCapacity.InputValue.HasValue)
                {
                    // Heating requested capacity, truncated to an integer like the cooling one.
                    unitDS.Results.Heating.Capacity_Asked = (int)Heating.OutCapacity.InputValue.Value;
                }
                unitDS.Results.Heating.Capacity_Asked_Tolerance = Heating.OutCapacity.Percentage.SelectedItem;
            }
            unitDS.Results.Recovery = new WaterToWaterResults.Data();
            // The recovery block is requested exactly when the Recovery box is shown, which
            // config_Changed ties to the recovery options.
            unitDS.Results.Recovery.ToDo = Recovery.Visible;
            if (unitDS.Results.Recovery.ToDo)
            {
                // The outer recovery circuit is filled only for polyvalent units. Other recovery
                // types use only the inner side.
                if (isPolyvalent)
                {
                    // The outer recovery circuit has no fouling field set, matching the missing
                    // outer fouling row.
                    unitDS.Results.Recovery.OuterExchanger.InletTemperature = (double)Recovery.OuterWaterInTemperature.InputValue;
                    unitDS.Results.Recovery.OuterExchanger.OutletTemperature = (double)Recovery.OuterWaterOutTemperature.InputValue;
                    unitDS.Results.Recovery.OuterExchanger.Flow_no_glycol = (int)Recovery.OuterWaterFlow.InputValue.Value;
                    unitDS.Results.Recovery.OuterExchanger.GlycolType = glycolType;
                    unitDS.Results.Recovery.OuterExchanger.Glycol = (int)Recovery.OuterGlycol.InputValue.Value;
                    if (Recovery.OuterCalculationMethod.SelectedIndex == 1)
                    {
                        unitDS.Results.Recovery.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method2;
                    }
                    else
                    {
                        unitDS.Results.Recovery.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method1;
                    }
                }
                // The inner recovery circuit is always filled when recovery is requested.
                unitDS.Results.Recovery.InnerExchanger.InletTemperature = (double)Recovery.InnerWaterInTemperature.InputValue;
                unitDS.Results.Recovery.InnerExchanger.OutletTemperature = (double)Recovery.InnerWaterOutTemperature.InputValue;
                unitDS.Results.Recovery.InnerExchanger.Flow_no_glycol = (int)Recovery.InnerWaterFlow.InputValue.Value;
                unitDS.Results.Recovery.InnerExchanger.GlycolType = glycolType;
                unitDS.Results.Recovery.InnerExchanger.Glycol = (int)Recovery.InnerGlycol.InputValue.Value;
                unitDS.Results.Recovery.InnerExchanger.Fouling = (double)Recovery.InnerFouling.InputValue;
                if (Recovery.InnerCalculationMethod.SelectedIndex == 1)
                {
                    unitDS.Results.Recovery.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method2;
                }
                else
                {
                    unitDS.Results.Recovery.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Method1;
                }
            }
        }

        /// <summary>
        /// Builds foundUnits, the commercial codes for every catalogue size combined with the
        /// currently chosen options. Only combinations that CheckConfiguration accepts are kept.
        /// Each call adds three keys to loopIn, and the loops below read only the first three
        /// entries.
        /// </summary>
        private void GetUnitList()
        {
            // Rebuilt on every run from the current configurator state.
            foundUnits.Clear();
            // Three empty keys are appended. Only the first three entries of loopIn are read by
            // the loops below.
            loopIn.AddRange(new string[3]
            {
                "",
                "",
                ""
            });
            // One option array per key in loopIn, indexed in the same order.
            List<string[]> options = new List<string[]>();
            // A key with no option list contributes a single empty entry, so its nested loop still
            // runs exactly once and leaves the chosen option unchanged.
            foreach (string key in loopIn)
            {
                // A null option list is replaced by a single empty entry.
                string[] tmp = config.GetKeyOptionList(key);
                options.Add((tmp == null) ? new string[1]
                {
                    ""
                } : tmp);
            }
            // One pass per catalogue size. Sizes that fail every combination add nothing.
            foreach (string size in config.ReadSizeList())
            {
                // A fresh copy of the user's chosen options per size, so replacements for one size
                // do not carry into the next.
                List<string> tmpOptions = config.GetChosenOptions();
                // Slot 0 of the chosen-option list holds the size. It is overwritten here, and
                // every other option keeps the user's choice unless a loopIn key replaces it.
                tmpOptions[0] = size;
                // The three nested loops try every combination. Example: option counts 2, 1 and 1
                // give two configuration checks per size, and four sizes give eight checks.
                for (int ii = 0; ii < options[0].Length; ii++)
                {
                    for (int jj = 0; jj < options[1].Length; jj++)
                    {
                        for (int kk = 0; kk < options[2].Length; kk++)
                        {
                            // Empty option values are skipped, so a key without alternatives never
                            // overwrites the user's choice.
                            if (!string.IsNullOrEmpty(options[0][ii]))
                            {
                                // GetKeyIndex finds where that key's value sits in the
                                // chosen-option list.
                                tmpOptions[config.GetKeyIndex(loopIn[0])] = options[0][ii];
                            }
                            if (!string.IsNullOrEmpty(options[1][jj]))
                            {
                                tmpOptions[config.GetKeyIndex(loopIn[1])] = options[1][jj];
                            }
                            if (!string.IsNullOrEmpty(options[2][kk]))
                            {
                                tmpOptions[config.GetKeyIndex(loopIn[2])] = options[2][kk];
                            }
                            // Only configurations the configurator accepts produce a commercial
                            // code.
                            if (config.CheckConfiguration(tmpOptions))
                            {
                                // The commercial code is the unit name followed by the option
                                // values joined with no separator. The order of foundUnits follows
                                // ReadSizeList, and the bisection in bWorker_DoWork relies on that
                                // order.
                                foundUnits.Add(config.UnitName + string.Join("", tmpOptions.ToArray()));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one column per shown value, then one row per unit. The row, colour and tooltip
        /// lists must stay the same length as the columns, so every branch below adds exactly one
        /// entry to each list per column.
        /// </summary>
        private void FillResultsGrid(BasicGrid rGrid)
        {
            // Index text for the current row. It is reset for each row by the branches below.
            string sIndex = "";
            // Row values, colours and tooltips are built in parallel lists, cleared for each unit.
            List<string> row = new List<string>();
            List<Color> rCol = new List<Color>();
            List<string> tiMessages = new List<string>();
            rGrid.SuspendLayout();
            // Hidden column holding the UnitList position. It is written first in every row.
            rGrid.AddTextColumn("index", "", "", StringAlignment.Near, Color.White, Color.Black);
            rGrid.Columns[0].Visible = false;
            // The commercial-code column is frozen, so it stays visible while the user scrolls
            // horizontally, and the final sort uses it.
            rGrid.AddTextColumn("Code", Selection.calc_UnitModel, null, StringAlignment.Near, Color.White, Color.Black, enableSort: true);
            rGrid.Columns[1].Frozen = true;
            // The price index column exists in every grid, but it is visible only for users who
            // are allowed to see indexes.
            rGrid.AddTextColumn("Nindex", Selection.IndexNumber, "#", Color.White, Color.Black, enableSort: true);
            rGrid.Columns[2].Visible = MySession.Current.User.ShowIndexes;
            // Converting 1.0 is used only to get the unit symbol of the target length unit for the
            // header.
            rGrid.AddTextColumn("dim_A", GeneralData.Dimension_A, Generic.ConvertTo(1.0, Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, enableSort: true);
            rGrid.AddTextColumn("dim_B", GeneralData.Dimension_B, Generic.ConvertTo(1.0, Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, enableSort: true);
            rGrid.AddTextColumn("dim_C", GeneralData.Dimension_C, Generic.ConvertTo(1.0, Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, enableSort: true);
            // Added under the same condition as the three energy cells in each row.
            if (Generic.CountryInfo.IsEuropeanCatalog())
            {
                rGrid.AddTextColumn("seer_low", "SEER 12/7", string.Empty, Color.White, Color.Black, enableSort: true);
                rGrid.AddTextColumn("seer_high", "SEER 23/18", string.Empty, Color.White, Color.Black, enableSort: true);
                rGrid.AddTextColumn("sepr_high", "SEPR 12/7", string.Empty, Color.White, Color.Black, enableSort: true);
            }
            // Cooling columns are green. They are added only when the Cooling box is shown,
            // matching the cooling cells added per row.
            if (Cooling.Visible)
            {
                Color UnitColor3 = rGrid.PresetColor(BasicGrid.ColorPresets.Green);
                rGrid.AddTextColumn("coolingSoundPower", Selection.SoundPower, Common.Usymb[(int)Common.ForceUnits.dBA], UnitColor3, Color.Black, enableSort: true);
                // Capacity, deviation, absorbed power and EER headers use the converter's cooling
                // units.
                rGrid.AddTextColumn("coolingPt", Selection.CapacityPower, Generic.ConvertTo(1.0, Generic.AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).UnitSymbol, UnitColor3, Color.Black, enableSort: true);
                rGrid.AddTextColumn("coolingPtDiff", Selection.ValueDeviation, Common.Usymb[(int)Common.ForceUnits.Percentage], UnitColor3, Color.Black, enableSort: true);
                rGrid.AddTextColumn("coolingPa", Selection.AbsorbedPower, Generic.ConvertTo(1.0, Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).UnitSymbol, UnitColor3, Color.Black, enableSort: true);
                rGrid.AddTextColumn("coolingEf", Selection.EER, Common.Usymb[(int)Common.ForceUnits.W_W], UnitColor3, Color.Black, enableSort: true);
                rGrid.AddTextColumn("coolingOWi", Selection.tempWaterIn + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                rGrid.AddTextColumn("coolingOWo", Selection.tempWaterOut + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                rGrid.AddTextColumn("coolingOQw", Selection.WaterFlow + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, UnitColor3, Color.Black);
                // Columns are decided from the first unit's pump list. Every row is assumed to
                // have the same pump layout, because each row adds a pressure-drop cell or an
                // effective-pressure cell to match.
                if (UnitList[0].Results.Cooling.OuterPumps.Count == 0)
                {
                    // Without outer pumps, one pressure-drop column is added.
                    rGrid.AddTextColumn("coolingODp", Selection.WaterPressureDrops + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, UnitColor3, Color.Black);
                }
                else
                {
                    // With outer pumps, the column shows effective pressure and is followed by a
                    // deviation column. Each row then adds two cells here.
                    rGrid.AddTextColumn("coolingODp", Selection.EffectivePressure_water + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).UnitSymbol, UnitColor3, Color.Black);
                    rGrid.AddTextColumn("coolingODpDiff", Selection.ValueDeviation, Common.Usymb[(int)Common.ForceUnits.Percentage], UnitColor3, Color.Black);
                }
                rGrid.AddTextColumn("coolingIWi", Selection.tempWaterIn + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                rGrid.AddTextColumn("coolingIWo", Selection.tempWaterOut + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                rGrid.AddTextColumn("coolingIQw", Selection.WaterFlow + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, UnitColor3, Color.Black);
                // The system side adds one column in either case, without a deviation column.
                if (UnitList[0].Results.Cooling.InnerPumps.Count == 0)
                {
                    rGrid.AddTextColumn("coolingIDp", Selection.WaterPressureDrops + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, UnitColor3, Color.Black);
                }
                else
                {
                    rGrid.AddTextColumn("coolingIDp", Selection.EffectivePressure_water + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).UnitSymbol, UnitColor3, Color.Black);
                }
            }
            // Heating columns are red and mirror the cooling set, labelled COP instead of EER.
            if (Heating.Visible)
            {
                Color UnitColor3 = rGrid.PresetColor(BasicGrid.ColorPresets.Red);
                rGrid.AddTextColumn("heatingSoundPower", Selection.SoundPower, Common.Usymb[(int)Common.ForceUnits.dBA], UnitColor3, Color.Black, enableSort: true);
                rGrid.AddTextColumn("heatingPt", Selection.CapacityPower, Generic.ConvertTo(1.0, Generic.AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).UnitSymbol, UnitColor3, Color.Black, enableSort: true);
                rGrid.AddTextColumn("heatingPtDiff", Selection.ValueDeviation, Common.Usymb[(int)Common.ForceUnits.Percentage], UnitColor3, Color.Black, enableSort: true);
                rGrid.AddTextColumn("heatingPa", Selection.AbsorbedPower, Generic.ConvertTo(1.0, Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).UnitSymbol, UnitColor3, Color.Black, enableSort: true);
                rGrid.AddTextColumn("heatingEf", Selection.COP, Common.Usymb[(int)Common.ForceUnits.W_W], UnitColor3, Color.Black, enableSort: true);
                rGrid.AddTextColumn("heatingOWi", Selection.tempWaterIn + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                rGrid.AddTextColumn("heatingOWo", Selection.tempWaterOut + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                rGrid.AddTextColumn("heatingOQw", Selection.WaterFlow + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, UnitColor3, Color.Black);
                // The heating source side adds a single pressure column whether or not pumps
                // exist.
                if (UnitList[0].Results.Heating.OuterPumps.Count == 0)
                {
                    rGrid.AddTextColumn("heatingODp", Selection.WaterPressureDrops + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, UnitColor3, Color.Black);
                }
                else
                {
                    rGrid.AddTextColumn("heatingODp", Selection.EffectivePressure_water + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).UnitSymbol, UnitColor3, Color.Black);
                }
                rGrid.AddTextColumn("heatingIWi", Selection.tempWaterIn + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                rGrid.AddTextColumn("heatingIWo", Selection.tempWaterOut + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                rGrid.AddTextColumn("heatingIQw", Selection.WaterFlow + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, UnitColor3, Color.Black);
                if (UnitList[0].Results.Heating.InnerPumps.Count == 0)
                {
                    rGrid.AddTextColumn("heatingIDp", Selection.WaterPressureDrops + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, UnitColor3, Color.Black);
                }
                else
                {
                    rGrid.AddTextColumn("heatingIDp", Selection.EffectivePressure_water + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).UnitSymbol, UnitColor3, Color.Black);
                }
            }
            // Recovery columns are orange. Total recovery and polyvalent units add absorbed power,
            // and polyvalent units add eight circuit columns instead of four.
            if (Recovery.Visible)
            {
                Color UnitColor3 = rGrid.PresetColor(BasicGrid.ColorPresets.Orange);
                rGrid.AddTextColumn("recoveryPt", Selection.CapacityPower, Generic.ConvertTo(1.0, Generic.AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).UnitSymbol, UnitColor3, Color.Black, enableSort: true);
                // The same condition appears in the row loop, which keeps header and cells
                // aligned.
                if (config.IsValue("heat_recovery", "T") || isPolyvalent)
                {
                    rGrid.AddTextColumn("recoveryPa", Selection.AbsorbedPower, Generic.ConvertTo(1.0, Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).UnitSymbol, UnitColor3, Color.Black, enableSort: true);
                }
                if (isPolyvalent)
                {
                    rGrid.AddTextColumn("recoveryOWi", Selection.tempWaterIn + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                    rGrid.AddTextColumn("recoveryOWo", Selection.tempWaterOut + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                    rGrid.AddTextColumn("recoveryOQw", Selection.WaterFlow + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, UnitColor3, Color.Black);
                    rGrid.AddTextColumn("recoveryODp", Selection.WaterPressureDrops + " (" + Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, UnitColor3, Color.Black);
                    rGrid.AddTextColumn("recoveryIWi", Selection.tempWaterIn + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                    rGrid.AddTextColumn("recoveryIWo", Selection.tempWaterOut + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                    rGrid.AddTextColumn("recoveryIQw", Selection.WaterFlow + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, UnitColor3, Color.Black);
                    rGrid.AddTextColumn("recoveryIDp", Selection.WaterPressureDrops + " (" + Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, UnitColor3, Color.Black);
                }
                else
                {
                    rGrid.AddTextColumn("recoveryWi", Selection.tempWaterIn, Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                    rGrid.AddTextColumn("recoveryWo", Selection.tempWaterOut, Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, UnitColor3, Color.Black);
                    rGrid.AddTextColumn("recoveryQw", Selection.WaterFlow, Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, UnitColor3, Color.Black);
                    rGrid.AddTextColumn("recoveryDp", Selection.WaterPressureDrops, Generic.ConvertTo(1.0, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, UnitColor3, Color.Black);
                }
            }
            // UnitList order is hit, smaller sizes, then larger ones. The final sort reorders the
            // rows.
            foreach (sWWchiller ds in UnitList)
            {
                row.Clear();
                rCol.Clear();
                tiMessages.Clear();
                Color UnitColor;
                // Rows with any calculation message are coloured as not listed, and the other rows
                // stay white.
                if (ds.Messages.Count == 0)
                {
                    UnitColor = Color.White;
                }
                else
                {
                    UnitColor = Common.GetResultColor(AttributeResult.NotListed);
                }
                // The stored index survives the sort at the end and is used by
                // GridItem_CellDoubleClick.
                row.Add(UnitList.IndexOf(ds).ToString());
                rCol.Add(UnitColor);
                tiMessages.Add(string.Empty);
                // The code cell shares the row colour. Its tooltip carries the message text when
                // there is any.
                row.Add(ds.CommercialCode);
                rCol.Add(UnitColor);
                if (ds.Messages.Count == 0)
                {
                    tiMessages.Add(string.Empty);
                }
                else
                {
                    // Warnings about flow outside the AHRI or simulated bounds are combined into
                    // one tooltip and removed from ds.Messages. A unit with only those warnings
                    // then counts as having no messages for the colouring below.
                    List<Generic.CalculationMessage> tmMes = ds.Messages.FindAll((Generic.CalculationMessage o) => o.IsWarning && (o.message == Generic.eCalcMessages.outOfAHRIBoundaries || o.message == Generic.eCalcMessages.cooling_outOfAHRIBoundaries || o.message == Generic.eCalcMessages.heating_outOfAHRIBoundaries || o.message == Generic.eCalcMessages.generic_outOfAHRIBoundaries || o.message == Generic.eCalcMessages.OutMinBoundariesFlow || o.message == Generic.eCalcMessages.InMinBoundariesFlow || o.message == Generic.eCalcMessages.OutMaxBoundariesFlow || o.message == Generic.eCalcMessages.InMaxBoundariesFlow));
                    // Notes shown in the code cell's tooltip, one per line.
                    List<string> modelNotes = new List<string>();
                    if (tmMes.Count > 0)
                    {
                        // One generic flow-boundary note replaces all the individual boundary
                        // warnings.
                        modelNotes.Add(Common.ResX(Generic.ResourceManagers.Selection, "alert_waterFlowOutOfSimulatedBoundaries"));
                        foreach (Generic.CalculationMessage m in tmMes)
                        {
                            ds.Messages.Remove(m);
                        }
                    }
                    // The remaining messages are turned into text and follow the boundary note.
                    modelNotes.AddRange(Common.GetErrorText(ds.Messages));
                    tiMessages.Add(string.Join(Environment.NewLine, modelNotes));
                }
                // The index is filled only for users shown indexes. Otherwise the cell is empty
                // and coloured white, unless messages colour it.
                if (MySession.Current.User.ShowIndexes)
                {
                    if (Settings.Prices.Which == Generic.IndexNumbers.PriceList)
                    {
                        // A zero rate shows "-" and gets a partial-index warning, unless the row
                        // is already coloured by messages.
                        sIndex = ((!(ds.rateItaly == 0.0)) ? ds.rateItaly.ToString() : "-");
                    }
                    else
                    {
                        // The foreign rate is used for every price source other than the price
                        // list.
                        sIndex = ((!(ds.rateForeign == 0.0)) ? ds.rateForeign.ToString() : "-");
                    }
                }
                else
                {
                    sIndex = "";
                }
                row.Add(sIndex);
                // Colour priority for the index cell: messages first, then a missing rate, then
                // white.
                if (ds.Messages.Count > 0)
                {
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                }
                else if (sIndex == "-")
                {
                    rCol.Add(Common.GetResultColor(AttributeResult.NotListed));
                    tiMessages.Add(Selection.alert_PartialRateIndex);
                }
                else
                {
                    rCol.Add(Color.White);
                    tiMessages.Add(string.Empty);
                }
                // A dimension of zero or less shows "-" instead of a converted value.
                if (ds.GeneralData.Dimensions.A > 0.0)
                {
                    row.Add(Generic.ConvertTo(ds.GeneralData.Dimensions.A, Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
                }
                else
                {
                    row.Add("-");
                }
                rCol.Add(UnitColor);
                tiMessages.Add(string.Empty);
                if (ds.GeneralData.Dimensions.B > 0.0)
                {
                    row.Add(Generic.ConvertTo(ds.GeneralData.Dimensions.B, Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
                }
                else
                {
                    row.Add("-");
                }
                rCol.Add(UnitColor);
                tiMessages.Add(string.Empty);
                if (ds.GeneralData.Dimensions.C > 0.0)
                {
                    row.Add(Generic.ConvertTo(ds.GeneralData.Dimensions.C, Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
                }
                else
                {
                    row.Add("-");
                }
                rCol.Add(UnitColor);
                tiMessages.Add(string.Empty);
                if (Generic.CountryInfo.IsEuropeanCatalog())
                {
                    // Each energy application shows Yes or No, coloured as OK or not listed,
                    // whatever the row's message colour.
                    bool is_on = (ds.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp;
                    row.Add((is_on ? LocMain.button_Yes : LocMain.button_No));
                    rCol.Add(Common.GetResultColor(is_on ? AttributeResult.Ok : AttributeResult.NotListed));
                    tiMessages.Add(string.Empty);
                    is_on = (ds.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp;
                    row.Add((is_on ? LocMain.button_Yes : LocMain.button_No));
                    rCol.Add(Common.GetResultColor(is_on ? AttributeResult.Ok : AttributeResult.NotListed));
                    tiMessages.Add(string.Empty);
                    is_on = (ds.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp;
                    row.Add((is_on ? LocMain.button_Yes : LocMain.button_No));
                    rCol.Add(Common.GetResultColor(is_on ? AttributeResult.Ok : AttributeResult.NotListed));
                    tiMessages.Add(string.Empty);
                }
                if (Cooling.Visible)
                {
                    // Sound power is shown with two decimals. A missing or zero entry shows "-".
                    if (ds.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Power) != null && ds.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Power).Power > 0.0)
                    {
                        row.Add(ds.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Power).Power.ToString("0.00"));
                    }
                    else
                    {
                        row.Add("-");
                    }
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    // Capacity converted to the grid's cooling capacity unit.
                    row.Add(Generic.ConvertTo(ds.Results.Cooling.Capacity, Generic.AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).ToString());
                    // With no capacity entered, the lifted comparison against 0.0 is false, so
                    // status colouring applies. It is skipped only when 0 was typed explicitly.
                    if (Cooling.OutCapacity.InputValue == 0.0)
                    {
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                    }
                    else
                    {
                        // With no messages, the cell takes the colour and name of the capacity
                        // status. Otherwise it keeps the row colour and no tooltip.
                        rCol.Add((!(ds.Messages.Count == 0)) ? UnitColor : Common.GetResultColor(ds.Results.Cooling.Capacity_Status));
                        tiMessages.Add((ds.Messages.Count == 0) ? Common.GetResultName(ds.Results.Cooling.Capacity_Status) : string.Empty);
                    }
                    // Capacity_Asked is 0 when no capacity was entered, so the deviation shows
                    // "-".
                    if (ds.Results.Cooling.Capacity_Asked == 0)
                    {
                        row.Add("-");
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                    }
                    else
                    {
                        // Deviation from the asked capacity in whole percent. Example: capacity
                        // 110 with asked 100 gives −1 × (100 − 110) = +10, and 93.4 with asked 100
                        // rounds to 93 and gives −7.
                        int gap = -1 * (100 - (int)Math.Round(ds.Results.Cooling.Capacity * 100.0 / ds.Results.Cooling.Capacity_Asked, 0));
                        row.Add(gap.ToString());
                        rCol.Add((!(ds.Messages.Count == 0)) ? UnitColor : Common.GetResultColor(ds.Results.Cooling.Capacity_Status));
                        tiMessages.Add((ds.Messages.Count == 0) ? Common.GetResultName(ds.Results.Cooling.Capacity_Status) : string.Empty);
                    }
                    // Absorbed power and the COP value converted to the grid's units, both
                    // coloured like the row.
                    row.Add(Generic.ConvertTo(ds.Results.Cooling.Power, Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Cooling.COP(), Generic.AldenexSystem.CoolingCOP_Chiller, mSystem_converter.CoolingCOP_Chiller).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    // The inlet temperature is derived from the outlet and the thermal step. On
                    // the source side of cooling the water warms up, so the inlet is the outlet
                    // minus the step.
                    row.Add(Generic.ConvertTo(ds.Results.Cooling.OuterExchanger.OutletTemperature - ds.Results.Cooling.OuterExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Cooling.OuterExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Cooling.OuterExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    // These branches decide pumps per row. The header was decided from the first
                    // unit, and each branch adds as many cells as the matching header branch added
                    // columns.
                    if (ds.Results.Cooling.OuterPumps.Count == 0)
                    {
                        row.Add(Generic.ConvertTo(ds.Results.Cooling.OuterExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                    }
                    else
                    {
                        // Effective pressure is coloured by its own status when the row has no
                        // messages.
                        row.Add(Generic.ConvertTo(ds.Results.Cooling.OuterExchanger.EffectivePressure, Generic.AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).ToString());
                        rCol.Add((!(ds.Messages.Count == 0)) ? UnitColor : Common.GetResultColor(ds.Results.Cooling.OuterExchanger.EffectivePressure_Status));
                        tiMessages.Add((ds.Messages.Count == 0) ? Common.GetResultName(ds.Results.Cooling.OuterExchanger.EffectivePressure_Status) : string.Empty);
                        // Filler cell for the deviation column that follows the effective-pressure
                        // column.
                        row.Add("-");
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                    }
                    // On the system side of cooling the water is chilled, so the inlet is the
                    // outlet plus the step. The heating columns below reverse both signs.
                    row.Add(Generic.ConvertTo(ds.Results.Cooling.InnerExchanger.OutletTemperature + ds.Results.Cooling.InnerExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Cooling.InnerExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Cooling.InnerExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    // System-side pressure cell: one cell in either case, matching the single
                    // header column.
                    if (ds.Results.Cooling.InnerPumps.Count == 0)
                    {
                        row.Add(Generic.ConvertTo(ds.Results.Cooling.InnerExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                    }
                    else
                    {
                        row.Add(Generic.ConvertTo(ds.Results.Cooling.InnerExchanger.EffectivePressure, Generic.AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).ToString());
                        rCol.Add((!(ds.Messages.Count == 0)) ? UnitColor : Common.GetResultColor(ds.Results.Cooling.InnerExchanger.EffectivePressure_Status));
                        tiMessages.Add((ds.Messages.Count == 0) ? Common.GetResultName(ds.Results.Cooling.InnerExchanger.EffectivePressure_Status) : string.Empty);
                    }
                }
                // Heating cells mirror the cooling ones, in the same order as the red header
                // columns.
                if (Heating.Visible)
                {
                    if (ds.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Power) != null && ds.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Power).Power > 0.0)
                    {
                        row.Add(ds.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Power).Power.ToString("0.00"));
                    }
                    else
                    {
                        row.Add("-");
                    }
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Heating.Capacity, Generic.AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).ToString());
                    // Status colouring is skipped only when 0 was typed explicitly, as on the
                    // cooling side.
                    if (Heating.OutCapacity.InputValue == 0.0)
                    {
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                    }
                    else
                    {
                        rCol.Add((!(ds.Messages.Count == 0)) ? UnitColor : Common.GetResultColor(ds.Results.Heating.Capacity_Status));
                        tiMessages.Add((ds.Messages.Count == 0) ? Common.GetResultName(ds.Results.Heating.Capacity_Status) : string.Empty);
                    }
                    if (ds.Results.Heating.Capacity_Asked == 0)
                    {
                        row.Add("-");
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                    }
                    else
                    {
                        // Example: capacity 45 with asked 50 gives 90%, which shows −10.
                        int gap = -1 * (100 - (int)Math.Round(ds.Results.Heating.Capacity * 100.0 / ds.Results.Heating.Capacity_Asked, 0));
                        row.Add(gap.ToString());
                        rCol.Add((!(ds.Messages.Count == 0)) ? UnitColor : Common.GetResultColor(ds.Results.Heating.Capacity_Status));
                        tiMessages.Add((ds.Messages.Count == 0) ? Common.GetResultName(ds.Results.Heating.Capacity_Status) : string.Empty);
                    }
                    row.Add(Generic.ConvertTo(ds.Results.Heating.Power, Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Heating.COP(), Generic.AldenexSystem.HeatingCOP_Chiller, mSystem_converter.HeatingCOP_Chiller).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    // On the heating source side the water cools down, so the inlet is the outlet
                    // plus the step.
                    row.Add(Generic.ConvertTo(ds.Results.Heating.OuterExchanger.OutletTemperature + ds.Results.Heating.OuterExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Heating.OuterExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Heating.OuterExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    if (ds.Results.Heating.OuterPumps.Count == 0)
                    {
                        row.Add(Generic.ConvertTo(ds.Results.Heating.OuterExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                    }
                    else
                    {
                        row.Add(Generic.ConvertTo(ds.Results.Heating.OuterExchanger.EffectivePressure, Generic.AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).ToString());
                        rCol.Add((!(ds.Messages.Count == 0)) ? UnitColor : Common.GetResultColor(ds.Results.Heating.OuterExchanger.EffectivePressure_Status));
                        tiMessages.Add((ds.Messages.Count == 0) ? Common.GetResultName(ds.Results.Heating.OuterExchanger.EffectivePressure_Status) : string.Empty);
                    }
                    // On the heating system side the water warms up, so the inlet is the outlet
                    // minus the step.
                    row.Add(Generic.ConvertTo(ds.Results.Heating.InnerExchanger.OutletTemperature - ds.Results.Heating.InnerExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Heating.InnerExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Heating.InnerExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    // One heating system-side pressure cell in either case, matching the header.
                    if (ds.Results.Heating.InnerPumps.Count == 0)
                    {
                        row.Add(Generic.ConvertTo(ds.Results.Heating.InnerExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                    }
                    else
                    {
                        row.Add(Generic.ConvertTo(ds.Results.Heating.InnerExchanger.EffectivePressure, Generic.AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).ToString());
                        rCol.Add((!(ds.Messages.Count == 0)) ? UnitColor : Common.GetResultColor(ds.Results.Heating.InnerExchanger.EffectivePressure_Status));
                        tiMessages.Add((ds.Messages.Count == 0) ? Common.GetResultName(ds.Results.Heating.InnerExchanger.EffectivePressure_Status) : string.Empty);
                    }
                }
                if (Recovery.Visible)
                {
                    // The recovery capacity cell is always coloured by its status when the row has
                    // no messages. There is no asked-capacity check here.
                    row.Add(Generic.ConvertTo(ds.Results.Recovery.Capacity, Generic.AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).ToString());
                    rCol.Add((!(ds.Messages.Count == 0)) ? UnitColor : Common.GetResultColor(ds.Results.Recovery.Capacity_Status));
                    tiMessages.Add((ds.Messages.Count == 0) ? Common.GetResultName(ds.Results.Recovery.Capacity_Status) : string.Empty);
                    // Same condition as the header, so the absorbed-power cell exists exactly when
                    // its column does.
                    if (config.IsValue("heat_recovery", "T") || isPolyvalent)
                    {
                        row.Add(Generic.ConvertTo(ds.Results.Recovery.Power, Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).ToString());
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                    }
                    // For polyvalent units, the outer recovery columns show the cooling
                    // system-side circuit, matching the extra columns added in the header.
                    if (isPolyvalent)
                    {
                        row.Add(Generic.ConvertTo(ds.Results.Cooling.InnerExchanger.OutletTemperature + ds.Results.Cooling.InnerExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                        row.Add(Generic.ConvertTo(ds.Results.Cooling.InnerExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                        row.Add(Generic.ConvertTo(ds.Results.Cooling.InnerExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                        row.Add(Generic.ConvertTo(ds.Results.Cooling.InnerExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                        rCol.Add(UnitColor);
                        tiMessages.Add(string.Empty);
                    }
                    // The recovery inlet is derived as outlet minus the thermal step, as on the
                    // heating system side.
                    row.Add(Generic.ConvertTo(ds.Results.Recovery.InnerExchanger.OutletTemperature - ds.Results.Recovery.InnerExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Recovery.InnerExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Recovery.InnerExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                    row.Add(Generic.ConvertTo(ds.Results.Recovery.InnerExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                    rCol.Add(UnitColor);
                    tiMessages.Add(string.Empty);
                }
                // The three arrays have one entry per column, in the order the columns were added.
                rGrid.AddRow(row.ToArray(), rCol.ToArray(), tiMessages.ToArray());
            }
            // The grid is sorted by commercial code. Row order does not follow UnitList, and
            // column 0 keeps the link between them.
            rGrid.Sort(rGrid.Columns["Code"], ListSortDirection.Ascending);
            // Layout resumes after all rows are added and sorted.
            rGrid.ResumeLayout();
        }

        /// <summary>
        /// Releases the designer components, then lets the base panel dispose its controls.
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
        /// Creates and lays out the designer controls. Top-docked controls added later sit higher,
        /// so calc_UnitModel, added last, appears first and Glycol, added first, appears lowest, as
        /// their locations show. The slider values and combo items set here are placeholders that
        /// FillUpData and OnLoad replace through Setup.
        /// </summary>
        private void InitializeComponent()
        {
            compliantWithEN14511 = new BasicToggleRow();
            Glycol = new BasicComboRow();
            calc_UnitModel = new BasicComboRow();
            calc_UnitCode = new BasicComboRow();
            panel_configurator = new Panel();
            SoundCheck = new BasicSlider();
            LengthCheck = new BasicSlider();
            calc_eApp = new BasicComboRow();
            control_container.SuspendLayout();
            data_container.SuspendLayout();
            SuspendLayout();
            panel_left.Size = new Size(333, 590);
            control_container.Controls.Add(Glycol);
            control_container.Controls.Add(compliantWithEN14511);
            control_container.Controls.Add(LengthCheck);
            control_container.Controls.Add(SoundCheck);
            control_container.Controls.Add(calc_eApp);
            control_container.Controls.Add(panel_configurator);
            control_container.Controls.Add(calc_UnitCode);
            control_container.Controls.Add(calc_UnitModel);
            control_container.MaximumSize = new Size(512, 0);
            control_container.MinimumSize = new Size(512, 0);
            control_container.Size = new Size(512, 475);
            data_container.Size = new Size(528, 591);
            data_container.Controls.SetChildIndex(control_container, 0);
            compliantWithEN14511.BackColor = Color.White;
            compliantWithEN14511.Caption = "caption";
            compliantWithEN14511.Checked = false;
            compliantWithEN14511.Dock = DockStyle.Top;
            compliantWithEN14511.Location = new Point(0, 346);
            compliantWithEN14511.MinimumSize = new Size(430, 52);
            compliantWithEN14511.Name = "compliantWithEN14511";
            compliantWithEN14511.Padding = new Padding(7, 16, 7, 7);
            compliantWithEN14511.PullRight = false;
            compliantWithEN14511.Size = new Size(512, 52);
            compliantWithEN14511.TabIndex = 6;
            Glycol.BackColor = Color.White;
            Glycol.Caption = "caption";
            Glycol.Dock = DockStyle.Top;
            Glycol.Hidden = new bool[0];
            Glycol.Items = new string[0];
            Glycol.Location = new Point(0, 398);
            Glycol.Name = "Glycol";
            Glycol.Padding = new Padding(7, 16, 7, 7);
            Glycol.SelectedIndex = -1;
            Glycol.Size = new Size(512, 61);
            Glycol.TabIndex = 7;
            Glycol.TextNote = "";
            calc_UnitModel.BackColor = Color.White;
            calc_UnitModel.Caption = "caption";
            calc_UnitModel.Dock = DockStyle.Top;
            calc_UnitModel.Hidden = new bool[0];
            calc_UnitModel.Items = new string[0];
            calc_UnitModel.Location = new Point(0, 25);
            calc_UnitModel.Name = "calc_UnitModel";
            calc_UnitModel.Padding = new Padding(7, 16, 7, 7);
            calc_UnitModel.SelectedIndex = -1;
            calc_UnitModel.Size = new Size(512, 61);
            calc_UnitModel.TabIndex = 0;
            calc_UnitModel.TextNote = "";
            calc_UnitCode.BackColor = Color.White;
            calc_UnitCode.Caption = "caption";
            calc_UnitCode.Dock = DockStyle.Top;
            calc_UnitCode.Hidden = new bool[0];
            calc_UnitCode.Items = new string[0];
            calc_UnitCode.Location = new Point(0, 86);
            calc_UnitCode.Name = "calc_UnitCode";
            calc_UnitCode.Padding = new Padding(7, 16, 7, 7);
            calc_UnitCode.SelectedIndex = -1;
            calc_UnitCode.Size = new Size(512, 61);
            calc_UnitCode.TabIndex = 1;
            calc_UnitCode.TextNote = "";
            panel_configurator.AutoSize = true;
            panel_configurator.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel_configurator.BackColor = Color.White;
            panel_configurator.Dock = DockStyle.Top;
            panel_configurator.Location = new Point(0, 147);
            panel_configurator.MinimumSize = new Size(0, 16);
            panel_configurator.Name = "panel_configurator";
            panel_configurator.Size = new Size(512, 16);
            panel_configurator.TabIndex = 2;
            SoundCheck.BackColor = Color.White;
            SoundCheck.Caption = "caption";
            SoundCheck.Dock = DockStyle.Top;
            SoundCheck.Location = new Point(0, 224);
            SoundCheck.MinimumSize = new Size(430, 61);
            SoundCheck.Name = "SoundCheck";
            SoundCheck.Padding = new Padding(7, 16, 7, 7);
            SoundCheck.ShowCaption = true;
            SoundCheck.Size = new Size(512, 61);
            SoundCheck.TabIndex = 4;
            SoundCheck.Value = 50;
            LengthCheck.BackColor = Color.White;
            LengthCheck.Caption = "caption";
            LengthCheck.Dock = DockStyle.Top;
            LengthCheck.Location = new Point(0, 285);
            LengthCheck.MinimumSize = new Size(430, 61);
            LengthCheck.Name = "LengthCheck";
            LengthCheck.Padding = new Padding(7, 16, 7, 7);
            LengthCheck.ShowCaption = true;
            LengthCheck.Size = new Size(512, 61);
            LengthCheck.TabIndex = 5;
            LengthCheck.Value = 50;
            calc_eApp.BackColor = Color.White;
            calc_eApp.Caption = "caption";
            calc_eApp.Dock = DockStyle.Top;
            calc_eApp.Hidden = new bool[0];
            calc_eApp.Items = new string[0];
            calc_eApp.Location = new Point(0, 163);
            calc_eApp.Name = "calc_eApp";
            calc_eApp.Padding = new Padding(7, 16, 7, 7);
            calc_eApp.SelectedIndex = -1;
            calc_eApp.Size = new Size(512, 61);
            calc_eApp.TabIndex = 3;
            calc_eApp.TextNote = "";
            AutoScaleMode = AutoScaleMode.None;
            Name = "CalcByUnit_WW";
            Size = new Size(890, 590);
            control_container.ResumeLayout(false);
            control_container.PerformLayout();
            data_container.ResumeLayout(false);
            data_container.PerformLayout();
            ResumeLayout(false);
        }
    }
}
