/*
 * Lets the user pick an air-to-water unit family and unit code, set options and operating
 * conditions, and then search that unit's configurations for those that meet the requested
 * capacity, length, sound and energy-class limits. OnLoad builds the duty boxes and fills the
 * family combo, which cascades through UpdateModel and UpdateCode into config_Changed, where
 * per-code rules adjust rows, flags and loop keys. Input rows report to BIR_ValueChanged, which
 * keeps glycol at its minimum and checks water temperature pairs. Calculate starts a
 * BackgroundWorker that captures the screen state on the UI thread, builds candidate codes in
 * foundUnits, bisects them for a first match, and then widens outward into UnitList. On
 * completion, the results are shown in a new grid panel whose rows open a detail screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aldenex.RalvaNo;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using valnoLio;

using PageDocument;
using static zentaVio.Generic;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    using static Common;
    using MeasureSystem = zentaVio.Generic.MeasureSystem;

    /// <summary>
    /// A screen that selects air-to-water units by fixed size. Its state is shared between the UI
    /// thread and one BackgroundWorker, and the worker reads controls only inside Invoke.
    /// </summary>
    public class CalcByUnit_AW : BackPanel
    {
        #region "Declarations"
        /// <summary>
        /// The calculator for the code chosen in the combo. It supplies default values, ranges and
        /// temperature differences to the rows, and it adjusts them through UpdateOptions.
        /// UpdateCode replaces it. The search creates its own instances and does not use this one.
        /// </summary>
        private global::Selection.air_to_water._Base uCalc;
        /// <summary>
        /// The configurator for the current unit code. It is read for UnitCode, CommercialCode,
        /// UnitName, options and sizes. It stays null until UpdateCode first runs, so
        /// config_Changed, UpdateBasicInputRows and GetUnitList all depend on a unit code having
        /// been chosen.
        /// </summary>
        private ConfigBuilder config;
        /// <summary>
        /// Rows that BIR_ValueChanged sends back through UpdateBasicInputRows on every hooked input
        /// change. When it is null, no row is refreshed. config_Changed resets it for each unit
        /// code, and only a few codes set it.
        /// </summary>
        private BasicInputRow[] updateOnChange;
        /// <summary>
        /// The measure system the rows currently display. It starts from the settings in OnLoad and
        /// changes only through the ChangeMeasureSystem button. A request for the system already in
        /// use is ignored.
        /// </summary>
        private MeasureSystems mSystem;
        /// <summary>
        /// The converter that turns internal values into display units and supplies unit symbols
        /// for grid headers and cells. It also decides whether height and length use meters or
        /// feet.
        /// </summary>
        private MeasureSystem mSystem_converter;
        /// <summary>
        /// These family flags are set from the family key in UpdateModel. They decide which duty
        /// boxes are visible and which column groups FillResultsGrid adds.
        /// </summary>
        private bool isEvaporatorLess;
        private bool isFreeCooling;
        private bool isHeatPump;
        /// <summary>
        /// Set by UpdateModel, but config_Changed resets it to false on every run, and only its
        /// polyvalent cases set it again. When true, it turns the recovery box into the domestic
        /// hot water side.
        /// </summary>
        private bool isPolyvalent;
        /// <summary>
        /// Decides whether the required pressure row is shown. A hidden row sends 0 as the
        /// requested fan pressure.
        /// </summary>
        private bool showRequiredPressure;
        /// <summary>
        /// When true, the EN 14511 toggle is disabled after config_Changed. It starts true for the
        /// evaporatorless and free-cooling families.
        /// </summary>
        private bool disableEN14511;
        private bool hasAHRIHeatingValues;
        /// <summary>
        /// The two recovery flags come from the heat_recovery option, or from application option
        /// "2" on polyvalent codes. Together they decide whether the recovery box is visible.
        /// </summary>
        private bool hasElectronicValve, hasPartialRecovery, hasTotalRecovery;
        /// <summary>
        /// The duty boxes are public and created with the screen. OnLoad gives them presets and
        /// docks them in the control container, and UpdateModel and config_Changed switch their
        /// visibility.
        /// </summary>
        public BasicAWbox Cooling = new BasicAWbox();
        public BasicAWbox EvaporatorLess = new BasicAWbox();
        public BasicAWbox FreeCooling = new BasicAWbox();
        public BasicAWbox Heating = new BasicAWbox();
        public BasicAWbox Recovery = new BasicAWbox();
        /// <summary>
        /// Results accepted by the last search, in the order they were found. The grid's hidden
        /// index column and the double-click handler both address entries by their position in this
        /// list.
        /// </summary>
        public List<sAWchiller> UnitList = new List<sAWchiller>();
        /// <summary>
        /// Configurator keys whose every option GetUnitList tries for each size. UpdateCode empties
        /// it, and config_Changed replaces it for the codes that loop over keys.
        /// </summary>
        private List<string> loopIn = new List<string>();
        /// <summary>
        /// Candidate commercial codes built by GetUnitList. The search treats their order as the
        /// order of growing capacity.
        /// </summary>
        private List<string> foundUnits = new List<string>();
        /// <summary>
        /// Runs the search so the progress dialog stays responsive. OnLoad wires its handlers once,
        /// and Calculate starts it only when it is not busy.
        /// </summary>
        private BackgroundWorker bWorker = new BackgroundWorker();
        /// <summary>
        /// The modal progress form for the current search. A new one is created on each Calculate,
        /// and it is closed by the cancel handler or by RunWorkerCompleted.
        /// </summary>
        private ProgressBarForm pBar;
        private System.ComponentModel.IContainer components;
        private BasicToggleRow compliantWithEN14511;
        private BasicComboRow Glycol;
        private BasicComboRow calc_UnitModel;
        private BasicComboRow calc_UnitCode;
        private System.Windows.Forms.Panel panel_configurator;
        private BasicInputRow RequiredPressure;
        /// <summary>
        /// Maximum length passed to the calculator's IsTooLong check for each candidate.
        /// </summary>
        private BasicSlider LengthCheck;
        /// <summary>
        /// Maximum A-weighted sound power. A candidate whose cooling or heating sound power exceeds
        /// it is not accepted.
        /// </summary>
        private BasicSlider SoundCheck;
        /// <summary>
        /// Energy application filter. Its values are empty for all units, or seer-low, seer-high or
        /// sepr-high, which the worker compares against each unit's energy application flags.
        /// </summary>
        private BasicComboRow calc_eApp;

        #endregion
        public CalcByUnit_AW()
        {
            // Creates the designer rows. Everything below and in OnLoad assumes they exist.
            InitializeComponent();
            // The assignment replaces any buttons the base class set, leaving only Calculate. The
            // measure system button is then added when the feature is on.
            ShowButtons = BottomButtons.Calculate;
            if (AppFeatures.ShowMeasures)
                ShowButtons |= BottomButtons.ChangeMeasureSystem;

            // The same handler also serves the results panel created in RunWorkerCompleted, which
            // raises SaveToDisk with that panel as sender.
            ClickedButton += BottomButtons_Click;
        }

        /// <summary>
        /// The boxes and handlers are built here rather than in the constructor, so the session,
        /// settings and resources are available.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            #region "Control Panel"

            // Cooling and Heating hide their part-load rows. The other boxes keep their defaults.
            Cooling.Preset = BasicAWbox.Presets.Cooling;
            Cooling.Dock = DockStyle.Top;
            Cooling.HidePartload = true;
            control_container.Controls.Add(Cooling);

            EvaporatorLess.Preset = BasicAWbox.Presets.EvaporatorLess;
            EvaporatorLess.Dock = DockStyle.Top;
            control_container.Controls.Add(EvaporatorLess);


            FreeCooling.Preset = BasicAWbox.Presets.FreeCooling;
            FreeCooling.Dock = DockStyle.Top;
            control_container.Controls.Add(FreeCooling);

            Heating.Preset = BasicAWbox.Presets.Heating;
            Heating.Dock = DockStyle.Top;
            Heating.HidePartload = true;
            // Heating can take its flow from the cooling side. config_Changed removes this again
            // when the cooling box is hidden or the unit is polyvalent.
            Heating.AddFlowAsCooling();
            control_container.Controls.Add(Heating);

            // Recovery starts with the partial preset. config_Changed switches it to total
            // recovery when heat_recovery is T, and always for one code.
            Recovery.Preset = BasicAWbox.Presets.PartialRecovery;
            Recovery.Dock = DockStyle.Top;
            control_container.Controls.Add(Recovery);

            // Each BringToFront moves a box to the front of the z-order. With top docking, the
            // last box brought to front docks last, so the boxes stack in this order under the
            // designer rows.
            Cooling.BringToFront();
            EvaporatorLess.BringToFront();
            FreeCooling.BringToFront();
            Heating.BringToFront();
            Recovery.BringToFront();

            // International is the fallback. Only an Imperial or User setting changes it, so any
            // other system index keeps International.
            mSystem = MeasureSystems.International;
            if (Settings.MeasureSystem.SystemIndex == MeasureSystem.Systems.Imperial)
                mSystem = MeasureSystems.Imperial;
            if (Settings.MeasureSystem.SystemIndex == MeasureSystem.Systems.User)
                mSystem = MeasureSystems.User;
            // The converter starts as the session's application system. UpdateMeasureSystem later
            // reconfigures it or replaces it with the user system.
            mSystem_converter = MySession.Current.AppSystem;


            #endregion

            // Index 0 is ethylene and index 1 propylene. UpdateGlycolCombos and SetOperatingData
            // both test SelectedIndex == 1 for propylene, so this order must be kept.
            Glycol.Setup(new[] { Selection.Glycol_Ethylene, Selection.Glycol_Propylene }, 0);

            // The energy-class filter is offered only in the European catalog. FillResultsGrid
            // adds the SEER and SEPR columns under the same test. When the filter is hidden, it
            // still sits on its empty first value, so no filter applies.
            calc_eApp.Visible = CountryInfo.IsEuropeanCatalog();

            // Localized text is applied to the whole control container first. The unit code
            // caption and the EN 14511 caption are then set explicitly.
            ApplyResourceToControl(ResourceManagers.Home, control_container);
            calc_UnitCode.Text = LocMain.UnitCode;
            // The caption names the EN 14511 rule held by the session. SetOperatingData uses that
            // same rule when the toggle is checked.
            compliantWithEN14511.Caption = string.Format(Selection.DataDeclaredAs, GetEN14511label(MySession.Current.whichEN14511));

            // A glycol type change restarts glycol from 0, so UpdateGlycolCombos sets it to the
            // minimum for the new type.
            Glycol.ItemChanged += Glycols_ItemChanged;
            // Every row hooked here goes to BIR_ValueChanged. The cooling outlet and the lowest
            // air temperature also feed the glycol minimum, so changing them can raise the glycol
            // percentage.
            Cooling.LowAirTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.AirTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.WaterInTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.WaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.Glycol.ValueChanged += BIR_ValueChanged;
            FreeCooling.AirTemperature.ValueChanged += BIR_ValueChanged;
            FreeCooling.WaterInTemperature.ValueChanged += BIR_ValueChanged;

            Heating.AirTemperature.ValueChanged += BIR_ValueChanged;
            Heating.WaterInTemperature.ValueChanged += BIR_ValueChanged;
            Heating.WaterOutTemperature.ValueChanged += BIR_ValueChanged;

            Recovery.WaterInTemperature.ValueChanged += BIR_ValueChanged;
            Recovery.WaterOutTemperature.ValueChanged += BIR_ValueChanged;

            // An empty calculator supplies default limits until a real unit code is chosen.
            var returnedUnit = typeof(Generic).Assembly;
            uCalc = (global::Selection.air_to_water._Base)returnedUnit.CreateInstance("Selection.air_to_water._Empty");

            // The handlers are attached before the model combo is filled, so the initial selection
            // can cascade to the code list and the configurator.
            calc_UnitModel.ItemChanged += UpdateModel;
            calc_UnitCode.ItemChanged += UpdateCode;
            // The second array holds the family keys that UpdateModel compares against and passes
            // to the catalog.
            calc_UnitModel.Setup(new[] { Selection.calc_UnitModel_cool, Selection.calc_UnitModel_HeatPump, Selection.calc_UnitModel_free, Selection.calc_UnitModel_poly, Selection.calc_UnitModel_evLess }, new[] { "air_chiller", "air_heatpump", "air_freecooling", "air_multifunction", "air_evaporatorless" }, 0);

            // These assignments run after the family combo has been filled, so they override any
            // visibility set while the selection cascaded. The screen starts with only the cooling
            // box shown.
            Cooling.Visible = true;
            EvaporatorLess.Visible = false;
            FreeCooling.Visible = false;
            Heating.Visible = false;
            Recovery.Visible = false;

            // Checked by default, so the session's EN 14511 rule is the calculation rule.
            // Unchecking it sends the HTM rule instead.
            compliantWithEN14511.Checked = true;
            Glycol.SelectedIndex = 0;

            // Cancellation support is required by cancelAsyncButton_Click, and progress reporting
            // is required by ReportProgress in DoWork.
            bWorker.WorkerReportsProgress = true;
            bWorker.WorkerSupportsCancellation = true;
            bWorker.DoWork += bWorker_DoWork;
            bWorker.ProgressChanged += bWorker_ProgressChanged;
            bWorker.RunWorkerCompleted += bWorker_RunWorkerCompleted;

            base.OnLoad(e);
        }

        #region "Programs"

        /// <summary>
        /// This sets the default, minimum and maximum of every input from the current calculator.
        /// It must run after uCalc is created for the chosen unit.
        /// </summary>
        private void FillUpData(string unitCode)
        {
            // The certification list of the chosen unit is searched by name for each certification
            // tested below.
            string[] unitCert = GetUnitCertifications(unitCode);
            // Uncertified units may use fouling from 0 to 0.0002.
            double foulingMin = 0d;
            double foulingMax = 0.0002;

            // Certified units narrow the fouling range. If a unit holds both certifications, the
            // second check wins because it runs last.
            if (CheckCertification(unitCert, "AHRI-air-550"))
            {
                foulingMin = 1.76110194e-05;
                foulingMax = 0.00017611;
            }

            if (CheckCertification(unitCert, "AHRI-air-551"))
            {
                foulingMin = 1.8e-05;
                foulingMax = 0.00018;
            }

            // The energy filter is rebuilt for every unit code, so choosing a code resets it to
            // the empty "all" value. The value array must stay in step with the strings compared
            // in bWorker_DoWork.
            calc_eApp.Setup(new[] { Selection.cbo_all, GeneralData.EnergyApplications_SEERlow, GeneralData.EnergyApplications_SEERhigh, GeneralData.EnergyApplications_SEPRhigh }, new[] { string.Empty, "seer-low", "seer-high", "sepr-high" }, 0);

            // The sound limit starts at 120 within 50 to 120, and the length limit starts at its
            // maximum. By default, then, neither limit rejects any unit.
            SoundCheck.Setup(120, 50, 120, Usymb[(int)ForceUnits.dBA]);
            // This range follows the session's application system, while UpdateMeasureSystem later
            // uses the screen's converter for height.
            if (MySession.Current.AppSystem.IsMetricLength())
                LengthCheck.Setup(30, 1, 30, Usymb[(int)ForceUnits.m]);
            else
                LengthCheck.Setup(100, 3, 100, Usymb[(int)ForceUnits.foot]);

            // Pressure restarts at 0 with no limits. Codes with a pressure row get their range
            // from the calculator through UpdateBasicInputRows in config_Changed.
            RequiredPressure.Setup(0, null, null, GetMemberName(() => AldenexSystem.AirEffectivePressure));

            // Each Setup takes the default value, then the minimum, then the maximum. FillUpData
            // runs only from UpdateCode, so these values always come from the calculator built for
            // the selected code.
            Cooling.AirTemperature.Setup(uCalc.COOLING_AIR, uCalc.COOLING_AIR_MIN, uCalc.COOLING_AIR_MAX, GetMemberName(() => AldenexSystem.AirTemperature));
            Cooling.WaterInTemperature.Setup(uCalc.COOLING_WATER_IN, uCalc.COOLING_WATER_IN_MIN, uCalc.COOLING_WATER_IN_MAX, GetMemberName(() => AldenexSystem.WaterTemperature));
            Cooling.WaterOutTemperature.Setup(uCalc.COOLING_WATER_OUT, uCalc.COOLING_WATER_OUT_MIN, uCalc.COOLING_WATER_OUT_MAX, GetMemberName(() => AldenexSystem.WaterTemperature));
            // Water flow defaults to 0 with no upper limit. SetOperatingData truncates it to an
            // int, so 12.7 is sent as 12.
            Cooling.WaterFlow.Setup(0, 0, null, GetMemberName(() => AldenexSystem.WaterFlow));
            Cooling.WaterFlow.TextNote = Selection.GlycoledWaterFlow;
            // Glycol is a percentage from 0 to 55, and UpdateGlycolCombos may raise it to the
            // minimum for the temperatures.
            Cooling.Glycol.Setup(0, 0, 55, Usymb[(int)ForceUnits.Percentage]);
            // Fouling defaults to foulingMin, not to 0, while its minimum stays 0. For example, an
            // AHRI-air-551 unit starts at 1.8e-05, within 0 to 0.00018.
            Cooling.Fouling.Setup(foulingMin, 0, foulingMax, GetMemberName(() => AldenexSystem.Fouling));
            // 6561 ft corresponds to the 2000 m metric limit.
            if (MySession.Current.AppSystem.IsMetricLength())
                Cooling.HeightASL.Setup(0, 0, 2000, Usymb[(int)ForceUnits.m]);
            else
                Cooling.HeightASL.Setup(0, 0, 6561, Usymb[(int)ForceUnits.foot]);
            // The lowest air temperature defaults to 5 and may go down to -40. It feeds the glycol
            // minimum in UpdateGlycolCombos.
            Cooling.LowAirTemperature.Setup(5, -40, 5, GetMemberName(() => AldenexSystem.AirTemperature));
            // With no default, the requested capacity is empty, and the search applies no capacity
            // limit for cooling until the user enters one.
            Cooling.OutCapacity.Setup(null, 0, null, GetMemberName(() => AldenexSystem.CoolingCapacity_Chiller));

            // The evaporatorless box has no water rows. Its second row takes the evaporating
            // limits, and SetOperatingData sends it as the evaporating temperature.
            EvaporatorLess.AirTemperature.Setup(uCalc.COOLING_AIR, uCalc.COOLING_AIR_MIN, uCalc.COOLING_AIR_MAX, GetMemberName(() => AldenexSystem.AirTemperature));
            EvaporatorLess.CondensingTemperature.Setup(uCalc.COOLING_EVAPORATING, uCalc.COOLING_EVAPORATING_MIN, uCalc.COOLING_EVAPORATING_MAX, GetMemberName(() => AldenexSystem.AirTemperature));
            EvaporatorLess.OutCapacity.Setup(null, 0, null, GetMemberName(() => AldenexSystem.CoolingCapacity_Chiller));

            // Free cooling gets only an air temperature and a capacity range here.
            FreeCooling.AirTemperature.Setup(uCalc.FREECOOLING_AIR, uCalc.FREECOOLING_AIR_MIN, uCalc.FREECOOLING_AIR_MAX, GetMemberName(() => AldenexSystem.AirTemperature));
            FreeCooling.OutCapacity.Setup(null, 0, null, GetMemberName(() => AldenexSystem.CoolingCapacity_Chiller));

            Heating.AirTemperature.Setup(uCalc.HEATING_AIR, uCalc.HEATING_AIR_MIN, uCalc.HEATING_AIR_MAX, GetMemberName(() => AldenexSystem.AirTemperature));
            // The wet-bulb limits are derived from the dry-bulb heating limits.
            Heating.AirTemperatureWB.Setup(CalculateWetAirTemperature(uCalc.HEATING_AIR), CalculateWetAirTemperature(uCalc.HEATING_AIR_MIN), CalculateWetAirTemperature(uCalc.HEATING_AIR_MAX), GetMemberName(() => AldenexSystem.AirTemperature));
            Heating.WaterInTemperature.Setup(uCalc.HEATING_WATER_IN, uCalc.HEATING_WATER_IN_MIN, uCalc.HEATING_WATER_IN_MAX, GetMemberName(() => AldenexSystem.WaterTemperature));
            Heating.WaterOutTemperature.Setup(uCalc.HEATING_WATER_OUT, uCalc.HEATING_WATER_OUT_MIN, uCalc.HEATING_WATER_OUT_MAX, GetMemberName(() => AldenexSystem.WaterTemperature));
            Heating.WaterFlow.Setup(0, 0, null, GetMemberName(() => AldenexSystem.WaterFlow));
            Heating.WaterFlow.TextNote = Selection.GlycoledWaterFlow;
            Heating.Glycol.Setup(0, 0, 55, Usymb[(int)ForceUnits.Percentage]);
            Heating.Fouling.Setup(foulingMin, 0, foulingMax, GetMemberName(() => AldenexSystem.Fouling));
            Heating.OutCapacity.Setup(null, 0, null, GetMemberName(() => AldenexSystem.HeatingCapacity_Chiller));

            // The recovery air temperature shares the heating air limits. It is made visible only
            // for polyvalent units in config_Changed.
            Recovery.AirTemperature.Setup(uCalc.HEATING_AIR, uCalc.HEATING_AIR_MIN, uCalc.HEATING_AIR_MAX, GetMemberName(() => AldenexSystem.AirTemperature));
            // Recovery inlet and outlet use their own limits. BIR_ValueChanged keeps the inlet
            // below the outlet by a RECOVERY temperature difference.
            Recovery.WaterInTemperature.Setup(uCalc.RECOVERY_WATER_IN, uCalc.RECOVERY_WATER_IN_MIN, uCalc.RECOVERY_WATER_IN_MAX, GetMemberName(() => AldenexSystem.WaterTemperature));
            Recovery.WaterOutTemperature.Setup(uCalc.RECOVERY_WATER_OUT, uCalc.RECOVERY_WATER_OUT_MIN, uCalc.RECOVERY_WATER_OUT_MAX, GetMemberName(() => AldenexSystem.WaterTemperature));
            Recovery.WaterFlow.Setup(0, 0, null, GetMemberName(() => AldenexSystem.WaterFlow));
            Recovery.WaterFlow.TextNote = Selection.GlycoledWaterFlow;
            Recovery.Glycol.Setup(0, 0, 55, Usymb[(int)ForceUnits.Percentage]);
            Recovery.Fouling.Setup(foulingMin, 0, foulingMax, GetMemberName(() => AldenexSystem.Fouling));
        }

        /// <summary>
        /// This refills the unit code list for the chosen family and sets the family flags that
        /// control which boxes are shown. A family with no catalog data leaves everything as it
        /// was.
        /// </summary>
        private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
        {
            // The selected value is a family key from the second array given in OnLoad, such as
            // "air_heatpump".
            string unit = calc_UnitModel.SelectedValue.ToString();
            List<string> displayNames = new List<string>();
            List<string> modelCode = new List<string>();
            // The catalog table for the family supplies Code and FullName columns for each unit.
            var src = GetCatalogData("UNITLIST_NO-OOP", unit);
            if (src == null)
                return;
            // displayNames and modelCode are filled in step, so a combo position maps to the same
            // code that UpdateCode later reads as SelectedValue.
            foreach (DataRow r in src.Rows)
            {
                // Codes that are not selectable, and codes containing "_UP", never appear in the
                // list.
                if (IsSelectable(r["Code"].ToString()) && !r["Code"].ToString().Contains("_UP"))
                {
                    displayNames.Add(r["FullName"].ToString());
                    modelCode.Add(r["Code"].ToString());
                }
            }

            // At most one flag can be true for a given key. "air_chiller" leaves all four false,
            // so only the cooling box is shown. "air_multifunction" also shows only the cooling
            // box here, because isHeatPump stays false.
            isFreeCooling = unit == "air_freecooling";
            isHeatPump = unit == "air_heatpump";
            isPolyvalent = unit == "air_multifunction";
            isEvaporatorLess = unit == "air_evaporatorless";

            // Recovery visibility is not decided here. config_Changed sets it from the recovery
            // options of the chosen code.
            Cooling.Visible = !isEvaporatorLess;
            EvaporatorLess.Visible = isEvaporatorLess;
            FreeCooling.Visible = isFreeCooling;
            Heating.Visible = isHeatPump;
            // Filling the code combo comes last, after the family flags are set, so that the code
            // handler sees the new family.
            calc_UnitCode.Setup(displayNames.ToArray(), modelCode.ToArray(), 0);
        }

        /// <summary>
        /// Changing the unit code rebuilds the configurator and the calculator, then reapplies
        /// limits and unit rules. The order matters: FillUpData reads limits from the new uCalc,
        /// and config_Changed reads the new config.
        /// </summary>
        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            // The selected value is one of the catalog codes collected in UpdateModel.
            string unitCode = calc_UnitCode.SelectedValue.ToString();

            // The previous configurator control is removed from the panel before the new one is
            // added.
            panel_configurator.Controls.Clear();
            // loopIn is emptied here, and config_Changed fills it only for the units that loop
            // over keys.
            loopIn.Clear();

            // The old builder is disposed before it is replaced, so its OptionChanged handler
            // stops firing into this screen.
            config?.Dispose();
            config = new ConfigBuilder(unitCode);
            config.Dock = DockStyle.Top;
            config.BindToMatches = false;
            config.ShowSizes = false;
            // The handler is attached before the control is added, so an option change in the new
            // configurator reaches config_Changed.
            config.OptionChanged += config_Changed;

            panel_configurator.Controls.Add(config);

            var returnedUnit = typeof(Generic).Assembly;
            // The calculator type is looked up by name in the assembly that holds Generic, with
            // the twin suffix removed. CreateInstance returns null when no such type exists, and
            // the Init call that follows would then throw.
            uCalc = (global::Selection.air_to_water._Base)returnedUnit.CreateInstance($"Selection.air_to_water.{ConfigHelpers.RemoveTwinSuffix(unitCode)}");
            // This instance is initialised for capacity selection. It feeds limits and options to
            // the rows, while the search builds separate instances initialised for by-unit
            // selection.
            uCalc.Init(unitCode, eSelectionType.ByCapacity, config.CommercialCode);

            // Brine-to-brine units hide the glycol type choice.
            Glycol.Visible = (uCalc.UnitInfo.Type != UnitInfos.Types.Brine_to_brine);

            // FillUpData resets every row to the new unit's defaults, so values typed for the
            // previous unit are lost.
            FillUpData(unitCode);
            // config_Changed is called directly so the code's rules are applied once even before
            // any option changes.
            config_Changed(null, new ConfigBuilder.OptionArgs());

            // Units with AHRI heating values switch heating to the method at index 2. They set the
            // inlet temperature to the outlet temperature less the unit's heating temperature
            // difference.
            if (hasAHRIHeatingValues)
            {
                Heating.CalculationMethod.SelectedIndex = 2;
                // For example, an outlet of 45 and a unit heating difference of 5 set the inlet to
                // 40.
                Heating.WaterInTemperature.InputValue = Heating.WaterOutTemperature.InputValue - uCalc.HEATING_WATER_DT;
            }
        }

        /// <summary>
        /// This runs after any configurator option changes, and once directly from UpdateCode.
        /// Every flag is reset first, so a flag set for one unit never leaks into the next. The
        /// switch then applies the rules of each unit code.
        /// </summary>
        private void config_Changed(object sender, ConfigBuilder.OptionArgs e)
        {
            hasElectronicValve = (config.IsValue("application", "X") | config.IsValue("application", "Z"));
            // heat_recovery D means partial recovery and T total recovery. The preset is chosen
            // below from these flags.
            hasPartialRecovery = config.IsValue("heat_recovery", "D");
            hasTotalRecovery = config.IsValue("heat_recovery", "T");
            showRequiredPressure = false;
            // This overrides the value UpdateModel set from the family. Only the polyvalent cases
            // below set it true again.
            isPolyvalent = false;
            // The toggle starts disabled for the evaporatorless and free-cooling families and
            // enabled for the others.
            disableEN14511 = (isEvaporatorLess | isFreeCooling);
            hasAHRIHeatingValues = false;

            // The presets are applied before the switch, so a case can still override them.
            if (hasPartialRecovery)
                Recovery.Preset = BasicAWbox.Presets.PartialRecovery;
            if (hasTotalRecovery)
                Recovery.Preset = BasicAWbox.Presets.TotalRecovery;

            // updateOnChange is cleared here and set again only by the units that need their rows
            // refreshed on every input change through BIR_ValueChanged.
            updateOnChange = null;
            // The twin suffix is removed first, so twin variants share the case of their base
            // code. Codes not listed keep the reset defaults and an unchanged loopIn.
            switch (ConfigHelpers.RemoveTwinSuffix(config.UnitCode))
            {
                case "ANK_1812_HP":
                case "ANL_1811_CO":
                case "ANL_1811_HP":
                case "ANL_1903_CO":
                case "ANL_1903_HP":
                    // loopIn names the configurator keys whose options GetUnitList iterates, in
                    // addition to the sizes.
                    loopIn = new List<string> { "plumbing" };
                    // Only the rows passed are sent to the calculator. Every other row keeps the
                    // range FillUpData gave it.
                    UpdateBasicInputRows(Cooling.WaterOutTemperature);

                    break;

                case "ANKI_1603_HP":
                    loopIn = new List<string> { "plumbing" };
                    // For this code, the heating air and outlet rows are adjusted instead of the
                    // cooling rows.
                    UpdateBasicInputRows(Heating.AirTemperature, Heating.WaterOutTemperature);

                    break;

                case "ANKI_1903_60HZ_HP":
                    loopIn = new List<string> { "plumbing" };

                    // Only a size change refreshes this value. The control_item is passed in
                    // empty, and UpdateOptions fills in c.value. That value is used as the heating
                    // water temperature difference, unless the calculation method at index 1 is
                    // selected.
                    if (e.FiredKey == "size")
                    {
                        control_item c = new control_item();

                        uCalc.UpdateOptions(config.CommercialCode, new List<control_item> { c });

                        if (Heating.CalculationMethod.SelectedIndex != 1)
                            Heating.WaterInTemperature.InputValue = Heating.WaterOutTemperature.InputValue - c.value;
                    }

                    break;

                case "ANL_1812_CO":
                case "ANL_2205_CO":
                case "ANL_1812_HP":
                case "ANL_1910_HP":
                    // With two loop keys, GetUnitList tries every version with every fan group for
                    // each size. For example, 3 versions and 2 fan groups give 6 options per size.
                    loopIn = new List<string> { "version", "fan_group" };
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "ANLI_HP":
                    loopIn = new List<string> { "plumbing" };
                    UpdateBasicInputRows(Cooling.WaterOutTemperature, Heating.AirTemperature, Heating.WaterOutTemperature);

                    break;

                case "BNS_60HZ_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "BRB_1504_60HZ_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "BRB_1504_60HZ_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);

                    break;

                case "BRL_60HZ_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "BRL_60HZ_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);

                    break;

                case "BRP_60HZ_PO":
                    // Marking the unit polyvalent makes the code after the switch treat the
                    // recovery box as the hot water side.
                    isPolyvalent = true;

                    // For polyvalent units, partial recovery comes from application option "2"
                    // rather than from the heat_recovery key read above.
                    hasPartialRecovery = config.IsValue("application", "2");

                    break;

                case "BSG_2012_60HZ_CO":
                case "BSM_1501_60HZ_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "BSM_2607_60HZ_CO":
                    // This preset is applied for this unit whatever the heat_recovery option is
                    // set to.
                    Recovery.Preset = BasicAWbox.Presets.TotalRecovery;

                    break;

                case "BSM_2607_60HZ_FC":
                    UpdateBasicInputRows(Cooling.AirTemperature);

                    break;

                case "BSMI_1707_60HZ_CO":
                case "BSMI_1707_60HZ_FC":
                    UpdateBasicInputRows(Cooling.AirTemperature);

                    break;

                case "CL_CO":
                case "CL_HP":
                    loopIn = new List<string> { "plumbing" };

                    // The pressure row is shown, and SetOperatingData then sends its value as the
                    // fan's requested available pressure.
                    showRequiredPressure = true;

                    // The pressure row is sent with the cooling outlet, so the calculator can set
                    // the pressure range for this unit.
                    UpdateBasicInputRows(RequiredPressure, Cooling.WaterOutTemperature);

                    break;

                case "CL_EL":
                    showRequiredPressure = true;

                    UpdateBasicInputRows(RequiredPressure);

                    break;

                case "NLC_1508_CO":
                case "NLC_1707_60HZ_CO":
                    loopIn = new List<string> { "version" };

                    showRequiredPressure = true;

                    UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    // The same rows are refreshed now and again on every hooked change, so the
                    // calculator sees each later input.
                    updateOnChange = new[] { RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature };

                    break;

                case "NLC_1503_HP":
                case "NLC_1707_60HZ_HP":
                    loopIn = new List<string> { "version" };

                    showRequiredPressure = true;

                    UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);

                    updateOnChange = new[] { RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature };

                    break;

                case "NRB_1803_CO":
                case "NRB_2205S_CO":
                case "NRB_2502S_60HZ_CO":
                case "NRG_2002_CO":
                case "NRG_2205S_CO":
                case "NRGI_2002_CO":
                case "NRGI_2205_CO":
                case "NRB_1411_CO":
                case "NRB_2205L_CO":
                case "NRB_1704_ST_CO":
                case "NRB_2205_ST_CO":
                case "NRB_1811_60HZ_CO":
                case "NRG_2106_CO":
                case "NRG_2205L_CO":
                    loopIn = new List<string> { "version", "fan_group" };

                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Recovery.WaterOutTemperature);

                    break;

                case "NRG_2101_FC":
                    loopIn = new List<string> { "version", "fan_group" };

                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "NRB_1910_EL":
                case "NRB_2205S_EL":
                case "NRB_1411_EL":
                case "NRB_2205L_EL":
                    UpdateBasicInputRows(EvaporatorLess.AirTemperature, EvaporatorLess.CondensingTemperature);

                    break;

                case "NRB_1704_FC":
                case "NRB_1705_GF":
                case "NRB_1811_60HZ_FC":
                case "NRG_2307_FC":
                case "NRG_2307_GF":
                    loopIn = new List<string> { "version", "fan_group" };

                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "NRB_1809_HP":
                case "NRB_2412S_60HZ_HP":
                case "NRB_1412_HP":
                case "NRB_1704_ST_HP":
                case "NRB_1811_60HZ_HP":
                case "NRG_2002_HP":
                case "NRG_2109_HP":
                case "NRG_2607_HP":
                case "NRGI_2002_HP":
                    loopIn = new List<string> { "version", "fan_group" };

                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);

                    break;

                case "NRC_CO":
                case "NRC_HP":
                    showRequiredPressure = true;

                    UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "NRK_1507_HP":
                case "NRK_1706_60HZ_HP":
                    // Nothing is adjusted when the option changes. These two rows are sent again
                    // only on later input changes.
                    updateOnChange = new[] { Recovery.WaterOutTemperature, Cooling.AirTemperature };

                    break;

                case "NRL_CO":
                case "NRL_60HZ_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Recovery.WaterOutTemperature);

                    break;

                case "NRL_EL":
                    UpdateBasicInputRows(EvaporatorLess.AirTemperature);

                    break;

                case "NRL_HP":
                case "NRL_60HZ_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);

                    break;

                case "NRL_FC":
                case "NRL_GF":
                case "NRL_60HZ_FC":
                    UpdateBasicInputRows(Cooling.WaterOutTemperature);

                    break;

                case "NRP_PO":
                case "NRP_60HZ_PO":
                    isPolyvalent = true;

                    hasPartialRecovery = config.IsValue("application", "2");

                    break;

                case "NPG_2303_PO":
                case "NRP_1907_PO":
                case "NRP_1907_ST_PO":
                    isPolyvalent = true;

                    hasPartialRecovery = config.IsValue("application", "2");

                    UpdateBasicInputRows(Cooling.AirTemperature);

                    break;

                case "NRV_1605_CO":
                case "NRV_2205_CO":
                case "NRV_1605_FC":
                    loopIn = new List<string> { "version", "fan_group" };

                    UpdateBasicInputRows(Cooling.AirTemperature);

                    break;

                case "NS_CO":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "NS_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Heating.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "NS_FC":
                case "NS_GF":
                    UpdateBasicInputRows(Cooling.AirTemperature, FreeCooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "NSG_1609_CO":
                case "NSG_2205_CO":
                    loopIn = new List<string> { "version", "fan_group" };

                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Recovery.WaterOutTemperature);

                    break;

                case "NSM_1407_CO":
                case "NSM_2205_CO":
                case "NSM_2610_CO":
                case "NSM_1505_FC":
                case "NSM_1505_GF":
                    loopIn = new List<string> { "version", "fan_group" };

                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "NSMI_1603_CO":
                case "NSMI_2610_CO":
                case "NSMI_1603_FC":
                    loopIn = new List<string> { "version", "fan_group" };

                    UpdateBasicInputRows(Cooling.AirTemperature);

                    break;

                case "NSMJ_2506_CO":
                case "NSMJ_2506_FC":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "NYB_1511_60HZ_CO":
                    // When the fan group changes, the required pressure resets to 0 with no limits
                    // before the calculator supplies new ones. The pressure row is shown only with
                    // fan group M.
                    if (e.FiredKey == "fan_group")
                        RequiredPressure.Setup(0, null, null);

                    UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    showRequiredPressure = config.IsValue("fan_group", "M");

                    break;

                case "NYB_1511_60HZ_FC":
                    if (e.FiredKey == "fan_group")
                        RequiredPressure.Setup(0, null, null);

                    UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature);

                    showRequiredPressure = config.IsValue("fan_group", "M");

                    break;

                case "NYBI_2104_60HZ_CO":
                case "NYBI_2104_60HZ_FC":
                    if (e.FiredKey == "fan_group")
                        RequiredPressure.Setup(0, null, null);

                    UpdateBasicInputRows(RequiredPressure);

                    showRequiredPressure = config.IsValue("fan_group", "M");
                    break;

                case "NYG_2308_60HZ_CO":
                case "NYG_2308_60HZ_FC":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "NYG_2307_60HZ_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.AirTemperature);

                    break;

                case "NYGM_2310_60HZ_CO":
                case "NYGM_2310_60HZ_FC":
                    UpdateBasicInputRows(Cooling.WaterOutTemperature);

                    break;

                case "NYGM_2310_60HZ_HP":
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.AirTemperature, Heating.WaterOutTemperature);

                    break;

                case "NYP_2307_60HZ_PO":
                    isPolyvalent = true;
                    UpdateBasicInputRows(Cooling.AirTemperature, Heating.AirTemperature);

                    break;

                case "PRG_2406_HP":
                    UpdateBasicInputRows(Cooling.WaterOutTemperature, Heating.AirTemperature);

                    break;

                case "PRGI_2605_HP":
                    UpdateBasicInputRows(Cooling.WaterOutTemperature);

                    break;

                case "PRM_2402_HP":
                    UpdateBasicInputRows(Cooling.WaterOutTemperature);

                    break;

                case "SRA_HP":
                case "SRP_HP":
                    // These units never allow the EN 14511 toggle, whatever the unit family.
                    disableEN14511 = true;
                    UpdateBasicInputRows(Heating.WaterInTemperature);

                    // Both heating water temperatures are sent again on every hooked change,
                    // although only the inlet is adjusted here.
                    updateOnChange = new[] { Heating.WaterInTemperature, Heating.WaterOutTemperature };

                    break;

                case "TBA_1903_CO":
                case "TBA_1904_FC":
                case "TBG_1904_CO":
                case "TBG_1904_FC":
                case "TBA_2507_CO":
                case "TBA_2507_FC":
                case "TBG_2507_CO":
                case "TBG_2507_FC":
                case "TBA_2412_60HZ_CO":
                case "TBA_2501_60HZ_FC":
                    loopIn = new List<string> { "version" };
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;

                case "TXA_2608_CO":
                    loopIn = new List<string> { "version" };
                    UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);

                    break;
            }

            // The toggle is set after the switch, so a case that disables EN 14511 takes effect.
            EnableToggle(compliantWithEN14511, !disableEN14511);
            // Recovery is shown when either recovery flag is set. For polyvalent codes, partial
            // recovery comes from application option "2".
            Recovery.Visible = (hasPartialRecovery | hasTotalRecovery);
            // When the row is hidden, SetOperatingData sends 0 instead of its value.
            RequiredPressure.Visible = showRequiredPressure;

            // A heat pump box shown without the cooling box cannot take its flow from the cooling
            // side.
            if (Heating.Visible && !Cooling.Visible)
                Heating.RemoveFlowAsCooling();

            // On polyvalent units, the recovery box is the domestic hot water side. It shows an
            // air temperature, and heating glycol can be edited only with partial recovery.
            // Otherwise heating glycol follows the cooling value.
            if (isPolyvalent)
            {
                // Polyvalent units always lose the flow-as-cooling option, whatever the box
                // visibility.
                Heating.RemoveFlowAsCooling();
                // The recovery box is titled as the domestic hot water side.
                Recovery.title.Text = Selection.DHWside;
                Recovery.AirTemperature.Visible = true;
                Heating.Glycol.Enabled = hasPartialRecovery;
                if (!hasPartialRecovery)
                    Heating.Glycol.InputValue = Cooling.Glycol.InputValue;
            }
        }

        /// <summary>
        /// This sends each row's value and range to the calculator, which may adjust them for the
        /// current commercial code. The adjusted values are then written back to the rows. Items
        /// keeps the order of args, so the index in the write-back matches the row it came from.
        /// </summary>
        private void UpdateBasicInputRows(params BasicInputRow[] args)
        {
            // Every row passed must hold a value, because InputValue.Value throws on an empty
            // nullable.
            List<control_item> Items = new List<control_item>();
            foreach (var item in args)
            {
                Items.Add(new control_item()
                {
                    value = item.InputValue.Value,
                    minimum_value = item.MinimumValue,
                    maximum_value = item.MaximumValue
                });
            }

            // The calculator works on the commercial code currently chosen in the configurator, so
            // option changes can alter the values returned.
            uCalc.UpdateOptions(config.CommercialCode, Items);

            for (int i = 0; i < Items.Count; i++)
            {
                // For example, a row at 35 within 20 to 46 for which the calculator returns 35
                // within 20 to 43 is set up again with the narrower range.
                args[i].Setup(Items[i].value, Items[i].minimum_value, Items[i].maximum_value);
            }
        }

        /// <summary>
        /// Handles this screen's buttons and the SaveToDisk button of the results panel. The sender
        /// decides which panel's grid is saved.
        /// </summary>
        private void BottomButtons_Click(object sender, ButtonsArgs e)
        {
            switch (e.FiredButton)
            {
                case BottomButtons.ChangeMeasureSystem:
                    {
                        e.handled = true;

                        // Choosing the measure system already in use returns without converting
                        // anything.
                        if (e.Data != null)
                        {
                            // Together the three checks skip a change to the system already in use
                            // for International, Imperial and User. Any other value falls through
                            // and is applied.
                            if ((mSystem == MeasureSystems.International) & ((MeasureSystems)e.Data == MeasureSystems.International))
                                return;
                            if ((mSystem == MeasureSystems.Imperial) & ((MeasureSystems)e.Data == MeasureSystems.Imperial))
                                return;
                            if ((mSystem == MeasureSystems.User) & ((MeasureSystems)e.Data == MeasureSystems.User))
                                return;

                            // mSystem is set first, because UpdateMeasureSystem switches on it.
                            mSystem = (MeasureSystems)e.Data;
                            UpdateMeasureSystem();
                        }

                        break;
                    }

                case BottomButtons.SaveToDisk:
                    {
                        e.handled = true;
                        // When the sender panel has no grid, nothing is saved and no message is
                        // shown.
                        Document.Table dGrid = null;
                        var doc = new Document();

                        // The grid is looked up on the results panel that raised the event, not on
                        // this screen.
                        var backPanel = FindControl<BackPanel>(sender);
                        if (backPanel == null)
                            break;

                        var grid = backPanel.data_container.Controls.OfType<BasicGrid>().FirstOrDefault();
                        if (grid != null)
                        {
                            // The grid is converted to a document table, and an empty table stops
                            // the save with a warning.
                            dGrid = grid.ToTable();

                            if (dGrid.Rows.Count == 0)
                            {
                                MessageBox.Show(FindForm(), LocMain.Cloud_EmptyList, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                break;
                            }

                            // Cancelling the folder dialog saves nothing and shows no message.
                            var folderDialog = new FolderBrowserDialog();
                            if (folderDialog.ShowDialog() == DialogResult.OK)
                            {
                                // The model value's text after the first underscore names the
                                // file. For example, "air_chiller" gives "chiller".
                                string fileName = $"ALDENEX_BySize_{config.UnitName}_{calc_UnitModel.SelectedValue.ToString().Split('_')[1]}.xlsx";
                                // config and calc_UnitModel are read now, so the name follows the
                                // screen's current selection, which can differ from the one the
                                // results came from.
                                string filePath = System.IO.Path.Combine(folderDialog.SelectedPath, fileName);
                                doc.Add(dGrid);
                                // The message depends only on the value returned by SaveXLS.
                                bool result = Common.SaveXLS(System.IO.Path.ChangeExtension(filePath, "xlsx"), Title, doc);
                                if (result == true)
                                {
                                    MessageBox.Show(FindForm(), LocMain.CapacityCycler_SaveCompleted, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.None);
                                }
                                else
                                {
                                    MessageBox.Show(FindForm(), LocMain.CapacityCycler_SaveError, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }

                        break;
                    }
                // Input errors in visible boxes block the calculation unless the super user button
                // state is set.
                case BottomButtons.Calculate:
                    {
                        if (!BottomButtonState(BottomButtons.SuperUser))
                        {
                            // Only the duty boxes are checked, and hidden boxes are ignored. The
                            // designer rows, such as the pressure row, do not block the
                            // calculation.
                            if (control_container.Controls.OfType<BasicAWbox>().Where(o => o.HasError() & o.Visible).Count() > 0)
                            {
                                MessageBox.Show(FindForm(), LocMain.Selection_MaskErrors, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                break;
                            }
                        }

                        // handled is set only after validation has passed. An error therefore
                        // leaves the event unhandled.
                        e.handled = true;

                        // A second click while the worker is busy does nothing. ShowDialog blocks
                        // here until RunWorkerCompleted or the cancel handler closes the bar.
                        if (!bWorker.IsBusy)
                        {
                            // A fresh progress form is made for each search, with the cancel
                            // handler attached.
                            pBar = new ProgressBarForm();
                            pBar.Canceled += cancelAsyncButton_Click;
                            pBar.ShowIndexes = true;
                            // The worker starts before the modal dialog opens. Its first step
                            // calls Invoke, which the UI thread serves from inside the dialog's
                            // message loop.
                            bWorker.RunWorkerAsync();
                            pBar.ShowDialog(this);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// The bar is closed right away on cancel, and the worker stops at its next cancellation
        /// check.
        /// </summary>
        private void cancelAsyncButton_Click(object sender, EventArgs e)
        {
            // OnLoad always enables cancellation, so this branch always runs.
            if (bWorker.WorkerSupportsCancellation)
            {
                bWorker.CancelAsync();
                // Closing the form makes ShowDialog return at once. RunWorkerCompleted later sees
                // the cancelled state and shows no results.
                pBar.Close();
            }
        }

        private void bWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            #region "Declarations"

            bool isNotOK = true;
            int foundIndex = 0;
            string unitCode = string.Empty;
            string energyWhat = string.Empty;
            // The operating data is filled once on the UI thread. Every candidate then starts from
            // a deep copy of it.
            sAWchiller tempDS = new sAWchiller();
            global::Selection.air_to_water._Base returnedUnit;
            Assembly returnedAssembly;
            returnedAssembly = typeof(Generic).Assembly;
            // Results of the previous search are dropped before a new one starts.
            UnitList.Clear();
            #endregion

            // Controls may be read only on the UI thread, so the unit list, operating data, unit
            // code and energy filter are all captured through Invoke before the worker uses them.
            Invoke((MethodInvoker)(() =>
            {
                System.Windows.Forms.Application.DoEvents();
                // GetUnitList reads the configurator, so it runs inside Invoke like the other
                // reads.
                GetUnitList();

                SetOperatingData(tempDS);

                unitCode = config.UnitCode;
                // The selected value is one of the strings set in FillUpData. The empty string
                // means no energy filter.
                energyWhat = calc_eApp.SelectedValue.ToString();

                pBar.Value = 0;
                // The progress maximum is the number of candidate configurations. Progress steps
                // only on accepted units.
                pBar.Maximum = foundUnits.Count;
                pBar.ShowIndexes = true;
                pBar.Message = LocMain.SelectionCalc_phase2;
            }));

            // With no candidates, nothing is calculated, UnitList stays empty, and the completion
            // handler warns that nothing was found.
            if (foundUnits.Count > 0)
            {
                #region "Binary logic"

                // tmpIndex stays -1 until a candidate passes every check.
                int tmpIndex = -1;
                returnedUnit = null;
                string tmpModel = string.Empty;
                bool isTooFar = false;
                foundIndex = 0;
                sAWchiller tmpUnitDS;

                // This loop is a bisection over foundUnits, and it assumes capacity grows with the
                // index. A unit below the lower capacity limit moves the lower bound B up, and a
                // unit above the upper limit moves UpB down. The first unit that passes every
                // check becomes the anchor at tmpIndex, and the loop stops there. The sections
                // that follow widen the result outward from that anchor.
                for (int B = 0, UpB = foundUnits.Count - 1, direction = 1; B <= UpB; )
                {
                    if (bWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }

                    isTooFar = false;
                    // The midpoint rounds down. For example, B 0 and UpB 9 try index 4.
                    int i = (B + UpB) / 2;

                    // If the window has shrunk to its last two slots and nothing has been accepted
                    // yet, the search restarts over the full list with direction set to -1. From
                    // then on, a unit that fails on length, sound or energy class shrinks the
                    // window from the top instead of the bottom. This gives a second pass that
                    // approaches from the large end.
                    if (i == UpB - 1 && tmpIndex == -1 && direction == 1)
                    {
                        // For example, B 7 and UpB 9 give index 8, which is UpB - 1, so the
                        // restart fires. With two candidates, B 0 and UpB 1 give index 0 and
                        // restart at once. With one candidate, UpB - 1 is -1, so the restart never
                        // fires.
                        B = 0; UpB = foundUnits.Count - 1;
                        i = (B + UpB) / 2;
                        direction = -1;
                    }

                    // Each candidate starts from a deep copy of the operating data. Without the
                    // copy, results written by GetUnitData would carry over into the next
                    // candidate.
                    tmpUnitDS = tempDS.DeepCopy();
                    // Every candidate carries the same unit code and differs only in its
                    // commercial code.
                    tmpUnitDS.UnitCode = unitCode;
                    tmpUnitDS.CommercialCode = foundUnits[i];

                    // tmpModel caches the calculator instance. All entries share the same
                    // unitCode, so a single instance is created by reflection and reused for every
                    // commercial code. Init receives the first commercial code that is tried.
                    if (tmpUnitDS.UnitCode != tmpModel)
                    {
                        returnedUnit = (global::Selection.air_to_water._Base)returnedAssembly.CreateInstance($"Selection.air_to_water.{ConfigHelpers.RemoveTwinSuffix(tmpUnitDS.UnitCode)}");
                        returnedUnit.Init(tmpUnitDS.UnitCode, eSelectionType.ByUnit, tmpUnitDS.CommercialCode);
                        returnedUnit.CalculationMode = SelectionCalculationMode.SoundCheck;
                        tmpModel = tmpUnitDS.UnitCode;
                    }

                    // GetUnitData fills the copy with results for this commercial code, and its
                    // return value says whether the calculation succeeded.
                    if (returnedUnit.GetUnitData(ref tmpUnitDS, true))
                    {
                        // CheckCapacity runs on the result before its capacities are compared with
                        // the limits below.
                        CheckCapacity(tmpUnitDS);

                        if (Cooling.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.Cooling.ToDo)
                        {
                            // The lower limit is the requested capacity less the tolerance
                            // percentage, truncated to an int. For example, 100 requested at 10%
                            // gives 90, and 95.5 requested at 5% gives 90.725, which truncates to
                            // 90. isNotOK is always true here, so the OR just sets isTooFar.
                            if (tmpUnitDS.Results.Cooling.Capacity < ((int)(Cooling.OutCapacity.InputValue.Value * (1 - Cooling.OutCapacity.Percentage.SelectedItem / 100d))))
                                isTooFar |= isNotOK;
                        }

                        if (FreeCooling.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.FreeCooling.ToDo)
                        {
                            if (tmpUnitDS.Results.FreeCooling.Capacity < ((int)(FreeCooling.OutCapacity.InputValue.Value * (1 - FreeCooling.OutCapacity.Percentage.SelectedItem / 100d))))
                                isTooFar |= isNotOK;
                        }

                        if (Heating.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.Heating.ToDo)
                        {
                            if (tmpUnitDS.Results.Heating.Capacity < ((int)(Heating.OutCapacity.InputValue.Value * (1 - Heating.OutCapacity.Percentage.SelectedItem / 100d))))
                                isTooFar |= isNotOK;
                        }

                        // A unit that is too small on any active duty sends the search above it.
                        // The upper limit is tested only when no lower limit failed.
                        if (isTooFar)
                        {
                            // For example, with 10 candidates, a too-small unit at index 4 moves B
                            // to 5, and the next try is index 7.
                            B = i + 1;
                        }
                        else
                        {
                            if (Cooling.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.Cooling.ToDo)
                            {
                                // The upper limit is the requested capacity plus the tolerance,
                                // truncated. For example, 100 requested at 10% gives 110. A unit
                                // above it on any active duty sends the search below it.
                                if (tmpUnitDS.Results.Cooling.Capacity > ((int)(Cooling.OutCapacity.InputValue.Value * (1 + Cooling.OutCapacity.Percentage.SelectedItem / 100d))))
                                    isTooFar |= isNotOK;
                            }

                            if (FreeCooling.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.FreeCooling.ToDo)
                            {
                                if (tmpUnitDS.Results.FreeCooling.Capacity > ((int)(FreeCooling.OutCapacity.InputValue.Value * (1 + FreeCooling.OutCapacity.Percentage.SelectedItem / 100d))))
                                    isTooFar |= isNotOK;
                            }

                            if (Heating.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.Heating.ToDo)
                            {
                                if (tmpUnitDS.Results.Heating.Capacity > ((int)(Heating.OutCapacity.InputValue.Value * (1 + Heating.OutCapacity.Percentage.SelectedItem / 100d))))
                                    isTooFar |= isNotOK;
                            }

                            if (isTooFar)
                                UpB = i - 1;
                        }

                        // Length, sound and energy class are tested after the bounds have moved.
                        // They decide only whether this unit is accepted, never which side of the
                        // window it eliminates.
                        if (returnedUnit.IsTooLong(LengthCheck.Value))
                            isTooFar = true;

                        // Sound power is compared only when the unit has an A-weighted power value
                        // and that duty is being calculated. A missing value never rejects a unit.
                        if (tmpUnitDS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.PowerDb_a) != null && tmpUnitDS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.PowerDb_a).Power > SoundCheck.Value && tmpUnitDS.Results.Cooling.ToDo)
                            isTooFar = true;

                        if (tmpUnitDS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.PowerDb_a) != null && tmpUnitDS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.PowerDb_a).Power > SoundCheck.Value && tmpUnitDS.Results.Heating.ToDo)
                            isTooFar = true;

                        // An empty energyWhat is the "all" entry of calc_eApp and applies no
                        // energy-class filter. Any other value requires the matching flag to be
                        // set in the unit's EnergyApplications.
                        if (!string.IsNullOrEmpty(energyWhat))
                        {
                            if (energyWhat == "seer-low" && (tmpUnitDS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp)
                                isTooFar = true;
                            if (energyWhat == "seer-high" && (tmpUnitDS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp)
                                isTooFar = true;
                            if (energyWhat == "sepr-high" && (tmpUnitDS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp)
                                isTooFar = true;
                        }

                        if (!isTooFar)
                        {
                            // The first accepted unit is stored at tmpIndex as the anchor, and the
                            // bisection ends. Progress is reported only for accepted units, so the
                            // bar may stop short of its maximum.
                            UnitList.Add(tmpUnitDS);
                            // The value passed is the count of accepted units, but the progress
                            // handler ignores it and advances one step.
                            bWorker.ReportProgress(foundIndex += 1);
                            tmpIndex = i;
                            break;
                        }
                        else
                        {
                            // A unit that meets capacity but fails length, sound or energy class
                            // cannot guide the bisection. The window therefore shrinks by one
                            // slot, from the bottom on the first pass and from the top after the
                            // restart.
                            if (direction == 1)
                                B += 1;
                            else
                                UpB -= 1;
                        }
                    }
                    else
                    {
                        // When GetUnitData fails, the unit gives no capacity to compare, so the
                        // window shrinks by one slot in the current direction.
                        if (direction == 1)
                            B += 1;
                        else
                            UpB -= 1;
                    }
                }

                #region "Too small units"

                // With no anchor, no unit in the list met every limit, and UnitList stays empty.
                if (tmpIndex != -1)
                {
                    // Clearing tmpModel makes each walk create a fresh calculator, initialised
                    // with the first commercial code that walk tries.
                    tmpModel = string.Empty;
                    // This walks down from the anchor toward smaller units. The walk stops at the
                    // first unit below the lower capacity limit, because every unit before it is
                    // assumed to be smaller still. Units that fail on length, sound or energy
                    // class are skipped without stopping the walk.
                    for (int i = tmpIndex - 1; i >= 0; i -= 1)
                    {
                        if (bWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }

                        isTooFar = false;
                        tmpUnitDS = tempDS.DeepCopy();
                        tmpUnitDS.UnitCode = unitCode;
                        tmpUnitDS.CommercialCode = foundUnits[i];

                        // Cancellation is checked twice before the calculation, so a cancel
                        // request is honoured before the possibly slow GetUnitData call.
                        if (bWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }

                        if (tmpUnitDS.UnitCode != tmpModel)
                        {
                            returnedUnit = (global::Selection.air_to_water._Base)returnedAssembly.CreateInstance($"Selection.air_to_water.{ConfigHelpers.RemoveTwinSuffix(tmpUnitDS.UnitCode)}");
                            returnedUnit.Init(tmpUnitDS.UnitCode, eSelectionType.ByUnit, tmpUnitDS.CommercialCode);
                            returnedUnit.CalculationMode = SelectionCalculationMode.SoundCheck;
                            tmpModel = tmpUnitDS.UnitCode;
                        }

                        if (returnedUnit.GetUnitData(ref tmpUnitDS, true))
                        {
                            CheckCapacity(tmpUnitDS);

                            if (Cooling.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.Cooling.ToDo)
                            {
                                if (tmpUnitDS.Results.Cooling.Capacity < ((int)(Cooling.OutCapacity.InputValue.Value * (1 - Cooling.OutCapacity.Percentage.SelectedItem / 100d))))
                                    isTooFar |= isNotOK;
                            }

                            if (FreeCooling.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.FreeCooling.ToDo)
                            {
                                if (tmpUnitDS.Results.FreeCooling.Capacity < ((int)(FreeCooling.OutCapacity.InputValue.Value * (1 - FreeCooling.OutCapacity.Percentage.SelectedItem / 100d))))
                                    isTooFar |= isNotOK;
                            }

                            if (Heating.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.Heating.ToDo)
                            {
                                if (tmpUnitDS.Results.Heating.Capacity < ((int)(Heating.OutCapacity.InputValue.Value * (1 - Heating.OutCapacity.Percentage.SelectedItem / 100d))))
                                    isTooFar |= isNotOK;
                            }

                            // This break ends the downward walk, not just the current unit. It
                            // relies on the list being ordered by capacity.
                            if (isTooFar)
                                break;

                            // IsTooLong is asked of the calculator instance after GetUnitData has
                            // run for this candidate.
                            if (returnedUnit.IsTooLong(LengthCheck.Value))
                                isTooFar = true;

                            if (tmpUnitDS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.PowerDb_a) != null && tmpUnitDS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.PowerDb_a).Power > SoundCheck.Value && tmpUnitDS.Results.Cooling.ToDo)
                                isTooFar = true;

                            if (tmpUnitDS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.PowerDb_a) != null && tmpUnitDS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.PowerDb_a).Power > SoundCheck.Value && tmpUnitDS.Results.Heating.ToDo)
                                isTooFar = true;

                            if (!string.IsNullOrEmpty(energyWhat))
                            {
                                if (energyWhat == "seer-low" && (tmpUnitDS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp)
                                    isTooFar = true;
                                if (energyWhat == "seer-high" && (tmpUnitDS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp)
                                    isTooFar = true;
                                if (energyWhat == "sepr-high" && (tmpUnitDS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp)
                                    isTooFar = true;
                            }

                            if (!isTooFar)
                            {
                                // Smaller units follow the anchor in the order they are met, which
                                // is by falling index.
                                UnitList.Add(tmpUnitDS);
                                bWorker.ReportProgress(foundIndex += 1);
                            }
                        }
                    }
                    #endregion

                    #region "Too big units"
                    tmpModel = string.Empty;
                    // This walks up from the anchor toward larger units. The walk stops at the
                    // first unit above the upper capacity limit. Units failing on length, sound or
                    // energy class are skipped.
                    for (int i = tmpIndex + 1; i < foundUnits.Count; i += 1)
                    {
                        if (bWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }

                        isTooFar = false;
                        tmpUnitDS = tempDS.DeepCopy();
                        tmpUnitDS.UnitCode = unitCode;
                        tmpUnitDS.CommercialCode = foundUnits[i];

                        if (bWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }

                        if (tmpUnitDS.UnitCode != tmpModel)
                        {
                            returnedUnit = (global::Selection.air_to_water._Base)returnedAssembly.CreateInstance($"Selection.air_to_water.{ConfigHelpers.RemoveTwinSuffix(tmpUnitDS.UnitCode)}");
                            returnedUnit.Init(tmpUnitDS.UnitCode, eSelectionType.ByUnit, tmpUnitDS.CommercialCode);
                            returnedUnit.CalculationMode = SelectionCalculationMode.SoundCheck;
                            tmpModel = tmpUnitDS.UnitCode;
                        }

                        if (returnedUnit.GetUnitData(ref tmpUnitDS, true))
                        {
                            CheckCapacity(tmpUnitDS);

                            if (Cooling.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.Cooling.ToDo)
                            {
                                if (tmpUnitDS.Results.Cooling.Capacity > ((int)(Cooling.OutCapacity.InputValue.Value * (1 + Cooling.OutCapacity.Percentage.SelectedItem / 100d))))
                                    isTooFar |= isNotOK;
                            }

                            if (FreeCooling.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.FreeCooling.ToDo)
                            {
                                if (tmpUnitDS.Results.FreeCooling.Capacity > ((int)(FreeCooling.OutCapacity.InputValue.Value * (1 + FreeCooling.OutCapacity.Percentage.SelectedItem / 100d))))
                                    isTooFar |= isNotOK;
                            }

                            if (Heating.OutCapacity.InputValue.HasValue && tmpUnitDS.Results.Heating.ToDo)
                            {
                                if (tmpUnitDS.Results.Heating.Capacity > ((int)(Heating.OutCapacity.InputValue.Value * (1 + Heating.OutCapacity.Percentage.SelectedItem / 100d))))
                                    isTooFar |= isNotOK;
                            }

                            // This break ends the upward walk at the first unit that is too big.
                            if (isTooFar)
                                break;

                            // Length, sound and energy checks only skip a unit here. They never
                            // end the walk.
                            if (returnedUnit.IsTooLong(LengthCheck.Value))
                                isTooFar = true;

                            if (tmpUnitDS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.PowerDb_a) != null && tmpUnitDS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.PowerDb_a).Power > SoundCheck.Value && tmpUnitDS.Results.Cooling.ToDo)
                                isTooFar = true;

                            if (tmpUnitDS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.PowerDb_a) != null && tmpUnitDS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.PowerDb_a).Power > SoundCheck.Value && tmpUnitDS.Results.Heating.ToDo)
                                isTooFar = true;

                            if (!string.IsNullOrEmpty(energyWhat))
                            {
                                if (energyWhat == "seer-low" && (tmpUnitDS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp)
                                    isTooFar = true;
                                if (energyWhat == "seer-high" && (tmpUnitDS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp)
                                    isTooFar = true;
                                if (energyWhat == "sepr-high" && (tmpUnitDS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp)
                                    isTooFar = true;
                            }

                            if (!isTooFar)
                            {
                                // Larger units are appended after all the smaller ones, so
                                // UnitList is not in index order.
                                UnitList.Add(tmpUnitDS);
                                bWorker.ReportProgress(foundIndex += 1);
                            }
                        }
                    }
                    #endregion
                }
                #endregion
            }
        }

        private void bWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread. Each report advances the bar by one step, whatever value was
            // reported.
            pBar.PerformStep();
        }

        /// <summary>
        /// The progress form is closed before anything else so the modal dialog returns, even after
        /// a cancel.
        /// </summary>
        private void bWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackPanel bPanel = new BackPanel();
            BasicGrid optionsGrid = new BasicGrid();


            // The dialog's ShowDialog in the Calculate branch returns once the form closes.
            pBar.Close();

            // A cancelled search shows nothing, not even a message.
            if (e.Cancelled)
                return;

            // No accepted unit means the panel is never created on screen.
            if (UnitList.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(this, Selection.noSelection, Selection.Calculate, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            optionsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            optionsGrid.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            optionsGrid.FullRowSelect = true;
            // A double click opens the detail screen of the clicked row.
            optionsGrid.CellDoubleClick += GridItem_CellDoubleClick;

            bPanel.Title = Title;
            bPanel.control_container.Visible = false;
            // The results panel reuses this screen's handler, so its SaveToDisk click is handled
            // by BottomButtons_Click with the panel as sender.
            bPanel.ClickedButton += BottomButtons_Click;
            // The results panel shows only the save button.
            bPanel.ShowButtons = BottomButtons.SaveToDisk;

            // UnitList holds at least one entry here, which FillResultsGrid needs because it reads
            // the first result to choose column headers.
            FillResultsGrid(optionsGrid);

            // A grid can be empty even with results if no row was added, and that case is reported
            // as an error.
            if (optionsGrid.Rows.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(this, Selection.noSelection, Selection.Calculate, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // The panel is shown before the grid is added, so ResizeWidth measures the grid inside
            // its final container.
            bPanel.Show(Parent);
            // After this step, the save button finds the grid in the panel's data container.
            bPanel.data_container.Controls.Add(optionsGrid);
            optionsGrid.ResizeWidth();
            optionsGrid.ClearSelection();
            optionsGrid.Focus();
        }

        /// <summary>
        /// The row's first cell holds its position in UnitList, which survives the sort by code.
        /// </summary>
        private void GridItem_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // A negative row index means the header was clicked, which has no result behind it.
            if (e.RowIndex < 0)
                return;
            // The hidden first cell holds the UnitList position as text, written by
            // FillResultsGrid.
            int index = int.Parse(((BasicGrid)sender).Rows[e.RowIndex].Cells[0].Value.ToString());
            Check_AW check = new Check_AW(UnitList[index]);
            // The wait cursor covers the building and showing of the detail screen.
            Cursor = System.Windows.Forms.Cursors.WaitCursor;

            check.Title = GetUnitFullName(UnitList[index].UnitCode);

            // The detail screen opens on the tab page that holds this screen.
            check.Show(FindControl<System.Windows.Forms.TabPage>(this));
            Cursor = System.Windows.Forms.Cursors.Default;
        }

        private void Glycols_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // Passing 0 discards the old percentage. For example, switching to propylene sets
            // glycol to the higher of the two minimums for propylene.
            UpdateGlycolCombos(0);
        }

        /// <summary>
        /// This shared handler runs on every hooked input change. It keeps glycol at its minimum,
        /// refreshes calculator-adjusted rows, recalculates the wet bulb, and checks that the water
        /// inlet and outlet temperatures are consistent.
        /// </summary>
        private void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
        {
            double? value;

            if (sender == Heating.Glycol)
            {
                // Heating.Glycol is not hooked to this handler in OnLoad, so this branch runs only
                // if another caller passes it as sender.
                value = Heating.Glycol.InputValue;
                // Heating glycol drives the glycol value only when it is the sender. Every other
                // sender uses the cooling glycol value.
                UpdateGlycolCombos(value.Value);
            }
            else
            {
                value = Cooling.Glycol.InputValue;
                // Every other sender rewrites both glycol rows from the cooling value. A change in
                // the cooling outlet can therefore raise glycol, for example when a lower outlet
                // needs more glycol. The cooling glycol row must hold a value.
                UpdateGlycolCombos(value.Value);
            }

            // These rows go to the calculator on every hooked change, including changes to rows
            // that are not in the list.
            if (updateOnChange != null)
                UpdateBasicInputRows(updateOnChange);

            // The wet bulb follows the heating dry bulb only while the heating box is shown.
            if (Heating.Visible && sender == Heating.AirTemperature)
                Heating.AirTemperatureWB.InputValue = CalculateWetBulbAirTemperature(Heating.AirTemperature.InputValue.Value);

            bool withErrors;
            // Each block below compares the sender with a different row, so at most one block runs
            // per call.
            if (sender == Cooling.WaterInTemperature)
            {
                value = Cooling.WaterInTemperature.InputValue;
                // Cooling inlet must lie between outlet plus the minimum and outlet plus the
                // maximum temperature difference. For example, outlet 7 with differences 3 and 8
                // allows an inlet of 10 to 15.
                if (value < (Cooling.WaterOutTemperature.InputValue + uCalc.COOLING_WATER_DT_MIN) | value > (Cooling.WaterOutTemperature.InputValue + uCalc.COOLING_WATER_DT_MAX))
                    withErrors = true;
                else
                    withErrors = false;

                // The error is shown on the sender when it already has one. Otherwise it goes on
                // the paired row, so a range fault is cleared or raised where the user already
                // sees it.
                if (Cooling.WaterInTemperature.HasError)
                    Cooling.WaterInTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
                else
                    Cooling.WaterOutTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
            }

            if (sender == Cooling.WaterOutTemperature)
            {
                // When the outlet changes, the inlet is tested again against the moved range. For
                // example, with an inlet of 12 and differences of 3 and 8, moving the outlet from
                // 7 to 10 shifts the allowed inlet to 13 to 18, which raises an error.
                value = Cooling.WaterInTemperature.InputValue;
                if (value < (Cooling.WaterOutTemperature.InputValue + uCalc.COOLING_WATER_DT_MIN) | value > (Cooling.WaterOutTemperature.InputValue + uCalc.COOLING_WATER_DT_MAX))
                    withErrors = true;
                else
                    withErrors = false;

                if (Cooling.WaterOutTemperature.HasError)
                    Cooling.WaterOutTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
                else
                    Cooling.WaterInTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
            }

            if (sender == Heating.WaterInTemperature)
            {
                value = Heating.WaterInTemperature.InputValue;
                // Heating and recovery inlets sit below the outlet. With outlet 45 and differences
                // 3 and 8, the allowed inlet is 37 to 42.
                if (value < (Heating.WaterOutTemperature.InputValue - uCalc.HEATING_WATER_DT_MAX) | value > (Heating.WaterOutTemperature.InputValue - uCalc.HEATING_WATER_DT_MIN))
                    withErrors = true;
                else
                    withErrors = false;

                if (Heating.WaterInTemperature.HasError)
                    Heating.WaterInTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
                else
                    Heating.WaterOutTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
            }

            if (sender == Heating.WaterOutTemperature)
            {
                value = Heating.WaterInTemperature.InputValue;
                if (value < (Heating.WaterOutTemperature.InputValue - uCalc.HEATING_WATER_DT_MAX) | value > (Heating.WaterOutTemperature.InputValue - uCalc.HEATING_WATER_DT_MIN))
                    withErrors = true;
                else
                    withErrors = false;

                if (Heating.WaterOutTemperature.HasError)
                    Heating.WaterOutTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
                else
                    Heating.WaterInTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
            }

            if (sender == Recovery.WaterInTemperature)
            {
                value = Recovery.WaterInTemperature.InputValue;
                // For example, an outlet of 50 with recovery differences of 2 and 10 allows an
                // inlet of 40 to 48.
                if (value < (Recovery.WaterOutTemperature.InputValue - uCalc.RECOVERY_WATER_DT_MAX) | value > (Recovery.WaterOutTemperature.InputValue - uCalc.RECOVERY_WATER_DT_MIN))
                    withErrors = true;
                else
                    withErrors = false;

                if (Recovery.WaterInTemperature.HasError)
                    Recovery.WaterInTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
                else
                    Recovery.WaterOutTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
            }

            if (sender == Recovery.WaterOutTemperature)
            {
                value = Recovery.WaterInTemperature.InputValue;
                if (value < (Recovery.WaterOutTemperature.InputValue - uCalc.RECOVERY_WATER_DT_MAX) | value > (Recovery.WaterOutTemperature.InputValue - uCalc.RECOVERY_WATER_DT_MIN))
                    withErrors = true;
                else
                    withErrors = false;

                if (Recovery.WaterOutTemperature.HasError)
                    Recovery.WaterOutTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
                else
                    Recovery.WaterInTemperature.RaiseError(withErrors ? BasicInputRow.Errors.OutOfTheRange : BasicInputRow.Errors.OK);
            }
        }

        /// <summary>
        /// This sets both the cooling and heating glycol to the requested value, raised to the
        /// minimum needed for the cooling outlet water temperature and the lowest air temperature,
        /// whichever is higher.
        /// </summary>
        private void UpdateGlycolCombos(double newValue)
        {
            double minimumWater;
            double minimumAir;

            // The glycol type follows the combo. Index 1 is propylene, and anything else is
            // ethylene.
            glycolData.GlycolType type = glycolData.GlycolType.Ethylene;
            if (Glycol.SelectedIndex == 1)
                type = glycolData.GlycolType.Propylene;

            // Both minimums read InputValue.Value, so the cooling outlet and the low air rows must
            // hold values.
            minimumWater = glycolData.GetMinimumGlycolByWater(Cooling.WaterOutTemperature.InputValue.Value, type);
            minimumAir = glycolData.GetMinimumGlycolByAir(Cooling.LowAirTemperature.InputValue.Value, type);

            // For example, a request of 0, a water minimum of 10 and an air minimum of 20 give 20.
            // A request of 30 with the same minimums stays 30.
            if (newValue < minimumWater)
                newValue = minimumWater;
            if (newValue < minimumAir)
                newValue = minimumAir;

            // Both rows get the same value whether or not their boxes are visible.
            Cooling.Glycol.InputValue = newValue;
            Heating.Glycol.InputValue = newValue;
        }

        /// <summary>
        /// The converter is switched or replaced first, then each row is given the new system.
        /// Height is set up again because its range and unit symbol depend on metric length.
        /// </summary>
        private void UpdateMeasureSystem()
        {
            switch (mSystem)
            {
                case MeasureSystems.Aldenex:
                    {
                        // The named systems reconfigure the current converter in place.
                        mSystem_converter.SetAldenexSystem();
                        break;
                    }
                case MeasureSystems.User:
                    {
                        // The user system replaces the converter with a copy of the user's (a value),
                        // while the other systems reconfigure the screen's own copy.
                        mSystem_converter = MySession.Current.UserSystem;
                        break;
                    }
                case MeasureSystems.Imperial:
                    {
                        mSystem_converter.SetImperialSystem();
                        break;
                    }
                case MeasureSystems.International:
                    {
                        mSystem_converter.SetInternationalSystem();
                        break;
                    }
                // Any other value changes nothing, and the rows keep their current system.
                default:
                    // Leaving here skips the row updates below, so the display keeps its old
                    // system.
                    return;
            }
            
            // Each row is told the new system. The glycol rows are not listed, because they hold
            // percentages.
            RequiredPressure.MeasureSystem = mSystem;
            Cooling.AirTemperature.MeasureSystem = mSystem;
            Cooling.WaterInTemperature.MeasureSystem = mSystem;
            Cooling.WaterOutTemperature.MeasureSystem = mSystem;
            Cooling.WaterFlow.MeasureSystem = mSystem;
            Cooling.Fouling.MeasureSystem = mSystem;
            // Height is set up again with its current number. Only the range and the unit symbol
            // follow the new converter.
            if (mSystem_converter.IsMetricLength())
                Cooling.HeightASL.Setup(Cooling.HeightASL.InputValue, 0, 2000, Usymb[(int)ForceUnits.m]);
            else
                Cooling.HeightASL.Setup(Cooling.HeightASL.InputValue, 0, 6561, Usymb[(int)ForceUnits.foot]);
            Cooling.LowAirTemperature.MeasureSystem = mSystem;
            Cooling.OutCapacity.MeasureSystem = mSystem;

            EvaporatorLess.AirTemperature.MeasureSystem = mSystem;
            EvaporatorLess.CondensingTemperature.MeasureSystem = mSystem;
            EvaporatorLess.OutCapacity.MeasureSystem = mSystem;

            FreeCooling.AirTemperature.MeasureSystem = mSystem;
            FreeCooling.WaterInTemperature.MeasureSystem = mSystem;
            FreeCooling.OutCapacity.MeasureSystem = mSystem;

            Heating.AirTemperature.MeasureSystem = mSystem;
            Heating.AirTemperatureWB.MeasureSystem = mSystem;
            Heating.WaterInTemperature.MeasureSystem = mSystem;
            Heating.WaterOutTemperature.MeasureSystem = mSystem;
            Heating.WaterFlow.MeasureSystem = mSystem;
            Heating.Fouling.MeasureSystem = mSystem;
            Heating.OutCapacity.MeasureSystem = mSystem;

            // Recovery rows are updated even when the recovery box is hidden, so they are ready if
            // it is shown later.
            Recovery.AirTemperature.MeasureSystem = mSystem;
            Recovery.WaterInTemperature.MeasureSystem = mSystem;
            Recovery.WaterOutTemperature.MeasureSystem = mSystem;
            Recovery.WaterFlow.MeasureSystem = mSystem;
            Recovery.Fouling.MeasureSystem = mSystem;
        }

        /// <summary>
        /// Runs inside Invoke on the UI thread and writes every input into the given data set. It
        /// reads InputValue.Value, so every visible row must hold a value.
        /// </summary>
        private void SetOperatingData(sAWchiller unitDS)
        {
            glycolData.GlycolType isGlycol;

            if (Glycol.SelectedIndex == 1)
                isGlycol = glycolData.GlycolType.Propylene;
            else
                isGlycol = glycolData.GlycolType.Ethylene;

            // A checked toggle sends the session's EN 14511 rule, and an unchecked toggle sends
            // HTM.
            if (compliantWithEN14511.Checked)
                unitDS.CalculationRule = MySession.Current.whichEN14511;
            else
                unitDS.CalculationRule = CalculationRules.HTM;


            // Sound pressure distance is set to 0 here, and the search filters only on sound
            // power.
            unitDS.Results.SoundPressureDistance = 0;

            // A hidden pressure row sends 0, so a value left over from an earlier unit is never
            // used.
            if (RequiredPressure.Visible)
                unitDS.Results.FanRequestedAvailablePressure = RequiredPressure.InputValue.Value;
            else
                unitDS.Results.FanRequestedAvailablePressure = 0;

            // Each duty gets a new result object, so no value from an earlier calculation stays in
            // it.
            unitDS.Results.Cooling = new AirToWaterResults.Data();
            // Cooling is always marked to calculate, even when the evaporatorless box supplies its
            // air data instead.
            unitDS.Results.Cooling.ToDo = true;
            // After UpdateModel, the cooling box and the evaporatorless box are never visible
            // together, so only one of the two blocks below fills the cooling data.
            if (Cooling.Visible)
            {
                unitDS.Results.Cooling.AirExchanger.DryTemperature = Cooling.AirTemperature.InputValue.Value;
                // Inlet temperatures are rounded to 5 decimals, likely to strip float noise left
                // by unit conversion.
                unitDS.Results.Cooling.WaterExchanger.InletTemperature = Math.Round(Cooling.WaterInTemperature.InputValue.Value, 5);
                unitDS.Results.Cooling.WaterExchanger.OutletTemperature = Cooling.WaterOutTemperature.InputValue.Value;
                // The cooling step is inlet minus outlet, and the heating and recovery steps are
                // outlet minus inlet. The grid rebuilds the inlets from these steps.
                unitDS.Results.Cooling.WaterExchanger.ThermalStep = unitDS.Results.Cooling.WaterExchanger.InletTemperature - unitDS.Results.Cooling.WaterExchanger.OutletTemperature;
                // Flow and glycol are truncated to int. For example, a glycol of 25.8 is sent as
                // 25.
                unitDS.Results.Cooling.WaterExchanger.Flow_no_glycol = (int)Cooling.WaterFlow.InputValue.Value;
                unitDS.Results.Cooling.WaterExchanger.GlycolType = isGlycol;
                unitDS.Results.Cooling.WaterExchanger.Glycol = (int)Cooling.Glycol.InputValue.Value;
                unitDS.Results.Cooling.WaterExchanger.Fouling = Cooling.Fouling.InputValue.Value;
                // Height is stored in meters. In imperial, feet are converted first.
                if (mSystem_converter.IsMetricLength())
                    unitDS.Results.HeightASL = Cooling.HeightASL.InputValue.Value;
                else
                    unitDS.Results.HeightASL = ConvertTo(Cooling.HeightASL.InputValue.Value, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter).FullValue;

                // Method index 1 is flow-based. Every other index uses the temperature difference.
                // Heating also has index 2 for AHRI.
                if (Cooling.CalculationMethod.SelectedIndex == 1)
                    unitDS.Results.Cooling.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.By_GPM;
                else
                    unitDS.Results.Cooling.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.By_deltaT;

                // Without a requested capacity, Capacity_Asked keeps its default, and the grid
                // shows "-" for the deviation when it is 0.
                if (Cooling.OutCapacity.InputValue.HasValue)
                    unitDS.Results.Cooling.Capacity_Asked = (int)Cooling.OutCapacity.InputValue.Value;
                // The tolerance is sent even when no capacity was requested.
                unitDS.Results.Cooling.Capacity_Asked_Tolerance = Cooling.OutCapacity.Percentage.SelectedItem;
            }

            if (EvaporatorLess.Visible)
            {
                unitDS.Results.Cooling.AirExchanger.DryTemperature = EvaporatorLess.AirTemperature.InputValue.Value;
                // The evaporatorless box's second row becomes the evaporating temperature of the
                // cooling air exchanger.
                unitDS.Results.Cooling.AirExchanger.EvaporatingTemperature = EvaporatorLess.CondensingTemperature.InputValue.Value;

                if (EvaporatorLess.OutCapacity.InputValue.HasValue)
                    unitDS.Results.Cooling.Capacity_Asked = (int)EvaporatorLess.OutCapacity.InputValue.Value;
                unitDS.Results.Cooling.Capacity_Asked_Tolerance = EvaporatorLess.OutCapacity.Percentage.SelectedItem;
            }

            unitDS.Results.FreeCooling = new AirToWaterResults.Data();
            // Free cooling is calculated only when its box is shown, which happens only for the
            // free-cooling family.
            unitDS.Results.FreeCooling.ToDo = FreeCooling.Visible;
            if (unitDS.Results.FreeCooling.ToDo)
            {
                unitDS.Results.FreeCooling.AirExchanger.DryTemperature = FreeCooling.AirTemperature.InputValue.Value;
                if (FreeCooling.OutCapacity.InputValue.HasValue)
                    unitDS.Results.FreeCooling.Capacity_Asked = (int)FreeCooling.OutCapacity.InputValue.Value;
                unitDS.Results.FreeCooling.Capacity_Asked_Tolerance = FreeCooling.OutCapacity.Percentage.SelectedItem;
            }

            unitDS.Results.Heating = new AirToWaterResults.Data();
            // Heating is calculated only when its box is shown, which happens only for the heat
            // pump family.
            unitDS.Results.Heating.ToDo = Heating.Visible;
            if (unitDS.Results.Heating.ToDo)
            {
                unitDS.Results.Heating.AirExchanger.DryTemperature = Heating.AirTemperature.InputValue.Value;
                unitDS.Results.Heating.AirExchanger.WetTemperature = Heating.AirTemperatureWB.InputValue.Value;
                unitDS.Results.Heating.WaterExchanger.InletTemperature = Math.Round(Heating.WaterInTemperature.InputValue.Value, 5);
                unitDS.Results.Heating.WaterExchanger.OutletTemperature = Math.Round(Heating.WaterOutTemperature.InputValue.Value, 5);
                // For example, an outlet of 45 and an inlet of 40 give a step of 5. The grid later
                // shows the inlet as 45 minus 5.
                unitDS.Results.Heating.WaterExchanger.ThermalStep = unitDS.Results.Heating.WaterExchanger.OutletTemperature - unitDS.Results.Heating.WaterExchanger.InletTemperature;
                unitDS.Results.Heating.WaterExchanger.Flow_no_glycol = (int)Heating.WaterFlow.InputValue.Value;
                unitDS.Results.Heating.WaterExchanger.GlycolType = isGlycol;
                unitDS.Results.Heating.WaterExchanger.Glycol = (int)Heating.Glycol.InputValue.Value;
                unitDS.Results.Heating.WaterExchanger.Fouling = Heating.Fouling.InputValue.Value;

                if (Heating.CalculationMethod.SelectedIndex == 1)
                    unitDS.Results.Heating.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.By_GPM;
                else if (Heating.CalculationMethod.SelectedIndex == 2)
                    unitDS.Results.Heating.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.By_AHRI;
                else
                    unitDS.Results.Heating.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.By_deltaT;

                if (Heating.OutCapacity.InputValue.HasValue)
                    unitDS.Results.Heating.Capacity_Asked = (int)Heating.OutCapacity.InputValue.Value;
                unitDS.Results.Heating.Capacity_Asked_Tolerance = Heating.OutCapacity.Percentage.SelectedItem;
            }

            unitDS.Results.Recovery = new AirToWaterResults.Data();
            // Recovery follows the box's visibility and sends only water data.
            unitDS.Results.Recovery.ToDo = Recovery.Visible;
            if (unitDS.Results.Recovery.ToDo)
            {
                unitDS.Results.Recovery.WaterExchanger.InletTemperature = Math.Round(Recovery.WaterInTemperature.InputValue.Value, 5);
                unitDS.Results.Recovery.WaterExchanger.OutletTemperature = Math.Round(Recovery.WaterOutTemperature.InputValue.Value, 5);
                unitDS.Results.Recovery.WaterExchanger.ThermalStep = unitDS.Results.Recovery.WaterExchanger.OutletTemperature - unitDS.Results.Recovery.WaterExchanger.InletTemperature;
                unitDS.Results.Recovery.WaterExchanger.Flow_no_glycol = (int)Recovery.WaterFlow.InputValue.Value;
                unitDS.Results.Recovery.WaterExchanger.GlycolType = isGlycol;
                unitDS.Results.Recovery.WaterExchanger.Glycol = (int)Recovery.Glycol.InputValue.Value;
                unitDS.Results.Recovery.WaterExchanger.Fouling = Recovery.Fouling.InputValue.Value;

                if (Recovery.CalculationMethod.SelectedIndex == 1)
                    unitDS.Results.Recovery.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.By_GPM;
                else
                    unitDS.Results.Recovery.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.By_deltaT;
            }
        }

        private void GetUnitList()
        {
            #region "Declarations"
            // The candidates are rebuilt from the current configurator on every search.
            foundUnits.Clear();
            // Three empty entries are appended so that loopIn always has at least three items,
            // even when the unit defines fewer loop keys. The loops below use only indices 0, 1
            // and 2.
            loopIn.AddRange(new[] { "", "", "" }); // 3 placeholders for $loopIn list 
            // loopList holds, for each entry of loopIn, the options to try, in the same order as
            // loopIn.
            List<string[]> loopList = new List<string[]>();
            #endregion

            #region "Loop"
            // loopIn is not cleared here, so each search appends three more empty entries. For a
            // unit looping over "version" and "fan_group", the first search uses version,
            // fan_group and one empty slot.
            foreach (string item in loopIn)
            {
                string[] options = config.GetKeyOptionList(item);
                // A key with no option list contributes a single empty entry. Its loop then runs
                // once, and the option keeps the value chosen in the configurator.
                loopList.Add(options == null ? new[] { "" } : options);
            }
            // Candidates are the product of every size with every option of the three loop keys.
            // For example, 10 sizes with 2 versions and 3 fan groups give up to 60 configurations
            // before CheckConfiguration filters them.
            foreach (string size in config.ReadSizeList())
            {
                // tmpOptions is reused through the nested loops for one size, so each combination
                // overwrites only the loop slots it sets.
                List<string> tmpOptions = config.GetChosenOptions();
                // Slot 0 of the chosen options holds the size. The loop keys overwrite their own
                // slots, and every other option stays as the user chose it.
                tmpOptions[0] = size;
                for (int a = 0; a < loopList[0].Length; a++)
                {
                    for (int b = 0; b < loopList[1].Length; b++)
                    {
                        for (int c = 0; c < loopList[2].Length; c++)
                        {
                            #region "Check Configuration"
                            // An empty loop value leaves that slot untouched, so the placeholder
                            // keys never change the configuration.
                            if (!string.IsNullOrEmpty(loopList[0][a]))
                                tmpOptions[config.GetKeyIndex(loopIn[0])] = loopList[0][a];
                            if (!string.IsNullOrEmpty(loopList[1][b]))
                                tmpOptions[config.GetKeyIndex(loopIn[1])] = loopList[1][b];
                            if (!string.IsNullOrEmpty(loopList[2][c]))
                                tmpOptions[config.GetKeyIndex(loopIn[2])] = loopList[2][c];

                            if (config.CheckConfiguration(tmpOptions))
                                foundUnits.Add($"{config.UnitName}{string.Join("", tmpOptions)}");
                            #endregion
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// This builds the columns, then one row per result. Each row adds exactly one value, one
        /// colour and one tooltip per column, in column order, so any change to a column must be
        /// mirrored in the population code.
        /// </summary>
        private void FillResultsGrid(BasicGrid rGrid)
        {
            #region "Declarations"
            // These three lists are cleared and refilled for each row, then copied to arrays when
            // the row is added.
            List<string> tRow = new List<string>();
            List<System.Drawing.Color> tColor = new List<System.Drawing.Color>();
            List<string> tInfo = new List<string>();
            string cCode;
            int capDiff;
            #endregion

            #region "Grid"
            rGrid.SuspendLayout();

            rGrid.AddTextColumn("index", "", "", StringAlignment.Near, System.Drawing.Color.White, System.Drawing.Color.Black);
            // The hidden first column holds the position in UnitList. The grid is sorted by code
            // later, so the double-click handler must use this value and not the row index.
            rGrid.Columns[0].Visible = false;

            // The code column stays visible while scrolling sideways, and the final sort uses it.
            rGrid.AddTextColumn("Code", Selection.calc_UnitModel, null, StringAlignment.Near, System.Drawing.Color.White, System.Drawing.Color.Black, true);
            rGrid.Columns[1].Frozen = true;

            rGrid.AddTextColumn("Nindex", Selection.IndexNumber, "#", System.Drawing.Color.White, System.Drawing.Color.Black, true);
            // Column 2 holds the index numbers; when indexes are hidden, ToTable leaves it out of the
            // saved list.
            rGrid.Columns[2].Visible = MySession.Current.User.ShowIndexes;

            // The unit symbol is taken by converting 1 from the internal length unit to the
            // display length unit.
            rGrid.AddTextColumn("dim_A", GeneralData.Dimension_A, ConvertTo(1, AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, System.Drawing.Color.White, System.Drawing.Color.Black, true);
            rGrid.AddTextColumn("dim_B", GeneralData.Dimension_B, ConvertTo(1, AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, System.Drawing.Color.White, System.Drawing.Color.Black, true);
            rGrid.AddTextColumn("dim_C", GeneralData.Dimension_C, ConvertTo(1, AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, System.Drawing.Color.White, System.Drawing.Color.Black, true);

            // The three energy columns appear only in the European catalog. The row code tests the
            // same condition, so the cells stay aligned.
            if (CountryInfo.IsEuropeanCatalog())
            {
                rGrid.AddTextColumn("seer_low", "SEER 12/7", string.Empty, System.Drawing.Color.White, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("seer_high", "SEER 23/18", string.Empty, System.Drawing.Color.White, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("sepr_high", "SEPR 12/7", string.Empty, System.Drawing.Color.White, System.Drawing.Color.Black, true);
            }

            // Cooling columns use the green preset. Free cooling, heating and recovery use blue,
            // red and orange.
            var color = rGrid.PresetColor(BasicGrid.ColorPresets.Green);
            rGrid.AddTextColumn("coolingSoundPower", Selection.SoundPower, Usymb[(int)ForceUnits.dBA], color, System.Drawing.Color.Black, true);
            rGrid.AddTextColumn("coolingPt", Selection.CapacityPower, ConvertTo(1, AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).UnitSymbol, color, System.Drawing.Color.Black, true);
            rGrid.AddTextColumn("coolingPtDiff", Selection.ValueDeviation, Usymb[(int)ForceUnits.Percentage], color, System.Drawing.Color.Black, true);
            rGrid.AddTextColumn("coolingPa", Selection.AbsorbedPower, ConvertTo(1, AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).UnitSymbol, color, System.Drawing.Color.Black, true);
            rGrid.AddTextColumn("coolingEf", Selection.EER, Usymb[(int)ForceUnits.W_W], color, System.Drawing.Color.Black, true);
            // The water columns are left out for evaporatorless units, and the row code skips them
            // under the same test.
            if (!EvaporatorLess.Visible)
            {
                rGrid.AddTextColumn("coolingWi", Selection.tempWaterIn, ConvertTo(1, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, color, System.Drawing.Color.Black);
                rGrid.AddTextColumn("coolingWo", Selection.tempWaterOut, ConvertTo(1, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, color, System.Drawing.Color.Black);
                rGrid.AddTextColumn("coolingQw", Selection.WaterFlow, ConvertTo(1, AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, color, System.Drawing.Color.Black);
                // The first result decides the header for the pressure column of every row:
                // pressure drop when it has no pumps, effective pressure otherwise.
                // FillResultsGrid runs only after a non-empty UnitList has been checked.
                if (UnitList[0].Results.Cooling.Pumps.Count == 0)
                    rGrid.AddTextColumn("coolingDp", Selection.WaterPressureDrops, ConvertTo(1, AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, color, System.Drawing.Color.Black);
                else
                    rGrid.AddTextColumn("coolingDp", Selection.EffectivePressure_water, ConvertTo(1, AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).UnitSymbol, color, System.Drawing.Color.Black);
            }

            // Free-cooling columns follow the family flag, not the box's visibility.
            if (isFreeCooling)
            {
                color = rGrid.PresetColor(BasicGrid.ColorPresets.Blue);
                rGrid.AddTextColumn("freecoolingPt", Selection.CapacityPower, ConvertTo(1, AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).UnitSymbol, color, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("freecoolingPtDiff", Selection.ValueDeviation, Usymb[(int)ForceUnits.Percentage], color, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("freecoolingPa", Selection.AbsorbedPower, ConvertTo(1, AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).UnitSymbol, color, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("freecoolingEf", Selection.EER, Usymb[(int)ForceUnits.W_W], color, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("freecoolingWi", Selection.tempWaterIn, ConvertTo(1, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, color, System.Drawing.Color.Black);
                rGrid.AddTextColumn("freecoolingWo", Selection.tempWaterOut, ConvertTo(1, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, color, System.Drawing.Color.Black);
                rGrid.AddTextColumn("freecoolingQw", Selection.WaterFlow, ConvertTo(1, AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, color, System.Drawing.Color.Black);
                if (UnitList[0].Results.FreeCooling.Pumps.Count == 0)
                    rGrid.AddTextColumn("freecoolingDp", Selection.WaterPressureDrops, ConvertTo(1, AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, color, System.Drawing.Color.Black);
                else
                    rGrid.AddTextColumn("freecoolingDp", Selection.EffectivePressure_water, ConvertTo(1, AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).UnitSymbol, color, System.Drawing.Color.Black);
            }

            // Heating columns appear only for the heat pump family, so polyvalent units show none.
            if (isHeatPump)
            {
                color = rGrid.PresetColor(BasicGrid.ColorPresets.Red);
                rGrid.AddTextColumn("heatingSoundPower", Selection.SoundPower, Usymb[(int)ForceUnits.dBA], color, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("heatingPt", Selection.CapacityPower, ConvertTo(1, AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).UnitSymbol, color, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("heatingPtDiff", Selection.ValueDeviation, Usymb[(int)ForceUnits.Percentage], color, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("heatingPa", Selection.AbsorbedPower, ConvertTo(1, AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).UnitSymbol, color, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("heatingEf", Selection.COP, Usymb[(int)ForceUnits.W_W], color, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("heatingWi", Selection.tempWaterIn, ConvertTo(1, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, color, System.Drawing.Color.Black);
                rGrid.AddTextColumn("heatingWo", Selection.tempWaterOut, ConvertTo(1, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, color, System.Drawing.Color.Black);
                rGrid.AddTextColumn("heatingQw", Selection.WaterFlow, ConvertTo(1, AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, color, System.Drawing.Color.Black);
                if (UnitList[0].Results.Heating.Pumps.Count == 0)
                    rGrid.AddTextColumn("heatingDp", Selection.WaterPressureDrops, ConvertTo(1, AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, color, System.Drawing.Color.Black);
                else
                    rGrid.AddTextColumn("heatingDp", Selection.EffectivePressure_water, ConvertTo(1, AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).UnitSymbol, color, System.Drawing.Color.Black);
            }

            // Recovery columns follow the box's visibility, as set by config_Changed.
            if (Recovery.Visible)
            {
                color = rGrid.PresetColor(BasicGrid.ColorPresets.Orange);
                rGrid.AddTextColumn("recoveryPt", Selection.CapacityPower, ConvertTo(1, AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).UnitSymbol, color, System.Drawing.Color.Black, true);
                // The absorbed power column exists only for total recovery, and the row code tests
                // the same option so the cells stay aligned.
                if (config.IsValue("heat_recovery", "T"))
                    rGrid.AddTextColumn("recoveryPa", Selection.AbsorbedPower, ConvertTo(1, AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).UnitSymbol, color, System.Drawing.Color.Black, true);
                rGrid.AddTextColumn("recoveryWi", Selection.tempWaterIn, ConvertTo(1, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, color, System.Drawing.Color.Black);
                rGrid.AddTextColumn("recoveryWo", Selection.tempWaterOut, ConvertTo(1, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, color, System.Drawing.Color.Black);
                rGrid.AddTextColumn("recoveryQw", Selection.WaterFlow, ConvertTo(1, AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, color, System.Drawing.Color.Black);
                rGrid.AddTextColumn("recoveryDp", Selection.WaterPressureDrops, ConvertTo(1, AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, color, System.Drawing.Color.Black);
            }
            #endregion

            #region "Populate"
            // Each row adds one value, colour and tooltip per column, in column order.
            foreach (var unitDs in UnitList)
            {
                tRow.Clear();
                tColor.Clear();
                tInfo.Clear();

                // A row with messages is coloured as excluded throughout and shows no status
                // colours.
                if (unitDs.Messages.Count == 0)
                    color = System.Drawing.Color.White;
                else
                    color = GetResultColor(AttributeResult.Excluded);

                // IndexOf searches the list for every row, which is quadratic in the number of
                // results, but it matches the position the double-click handler uses.
                tRow.Add(UnitList.IndexOf(unitDs).ToString());
                tColor.Add(color);
                tInfo.Add(string.Empty);

                // The code cell carries the result's error text as its tooltip.
                cCode = unitDs.CommercialCode;
                tRow.Add(cCode);
                tColor.Add(color);
                if (unitDs.Messages.Count() == 0)
                    tInfo.Add(string.Empty);
                else
                    tInfo.AddRange(GetErrorText(unitDs.Messages, null, true, true));

                string idx;
                if (MySession.Current.User.ShowIndexes)
                {
                    // A rate of 0 shows "-" and marks the cell as a partial rate index.
                    if (Settings.Prices.Which == IndexNumbers.Italy)
                        idx = unitDs.rateItaly == 0 ? "-" : unitDs.rateItaly.ToString();
                    else
                        idx = unitDs.rateForeign == 0 ? "-" : unitDs.rateForeign.ToString();
                }
                else
                {
                    idx = "";
                }
                tRow.Add(idx);
                // The index cell keeps the excluded colour on error rows, and it is marked as a
                // partial rate index when it shows "-". In every other case it is white. When
                // indexes are hidden, it is blank and white.
                if (unitDs.Messages.Count > 0)
                {
                    tColor.Add(color);
                    tInfo.Add(string.Empty);
                }
                else if (idx == "-")
                {
                    tColor.Add(GetResultColor(AttributeResult.Excluded));
                    tInfo.Add(Selection.alert_PartialRateIndex);
                }
                else
                {
                    tColor.Add(System.Drawing.Color.White);
                    tInfo.Add(string.Empty);
                }

                #region "GeneralData"
                // A dimension of zero or less is shown as "-" instead of a converted value.
                if (unitDs.GeneralData.Dimensions.A > 0)
                    tRow.Add(ConvertTo(unitDs.GeneralData.Dimensions.A, AldenexSystem.Length, mSystem_converter.Length).ToString());
                else
                    tRow.Add("-");
                tColor.Add(color);
                tInfo.Add(string.Empty);

                if (unitDs.GeneralData.Dimensions.B > 0)
                    tRow.Add(ConvertTo(unitDs.GeneralData.Dimensions.B, AldenexSystem.Length, mSystem_converter.Length).ToString());
                else
                    tRow.Add("-");
                tColor.Add(color);
                tInfo.Add(string.Empty);

                if (unitDs.GeneralData.Dimensions.C > 0)
                    tRow.Add(ConvertTo(unitDs.GeneralData.Dimensions.C, AldenexSystem.Length, mSystem_converter.Length).ToString());
                else
                    tRow.Add("-");
                tColor.Add(color);
                tInfo.Add(string.Empty);

                bool isIt;
                if (CountryInfo.IsEuropeanCatalog())
                {
                    // Each energy cell says yes or no, coloured selected or excluded, according to
                    // whether the unit's flags include that application.
                    isIt = (unitDs.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp;
                    tRow.Add(isIt ? LocMain.button_Yes : LocMain.button_No);
                    tColor.Add(GetResultColor(isIt ? AttributeResult.Selected : AttributeResult.Excluded));
                    tInfo.Add(string.Empty);
                    isIt = (unitDs.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp;
                    tRow.Add(isIt ? LocMain.button_Yes : LocMain.button_No);
                    tColor.Add(GetResultColor(isIt ? AttributeResult.Selected : AttributeResult.Excluded));
                    tInfo.Add(string.Empty);
                    isIt = (unitDs.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp;
                    tRow.Add(isIt ? LocMain.button_Yes : LocMain.button_No);
                    tColor.Add(GetResultColor(isIt ? AttributeResult.Selected : AttributeResult.Excluded));
                    tInfo.Add(string.Empty);
                }
                #endregion

                #region "Cooling"
                if (unitDs.Results.Cooling.ToDo)
                {
                    // Sound power is shown with two decimals only when present and positive.
                    // Otherwise it shows "-".
                    if (unitDs.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.PowerDb_a) != null && unitDs.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.PowerDb_a).Power > 0)
                        tRow.Add(unitDs.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.PowerDb_a).Power.ToString("0.00"));
                    else
                        tRow.Add("-");
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add(ConvertTo(unitDs.Results.Cooling.Capacity, AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).ToString());
                    // InputValue is nullable, so an empty request does not equal 0. It takes the
                    // status-colour branch, while an explicit 0 keeps the row colour.
                    if (Cooling.OutCapacity.InputValue == 0)
                    {
                        tColor.Add(color);
                        tInfo.Add(string.Empty);
                    }
                    else
                    {
                        tColor.Add(unitDs.Messages.Count == 0 ? GetResultColor(unitDs.Results.Cooling.Capacity_Status) : color);
                        tInfo.Add(unitDs.Messages.Count == 0 ? GetResultName(unitDs.Results.Cooling.Capacity_Status) : string.Empty);
                    }

                    if (unitDs.Results.Cooling.Capacity_Asked == 0)
                    {
                        tRow.Add("-");
                        tColor.Add(color);
                        tInfo.Add(string.Empty);
                    }
                    else
                    {
                        // The deviation is the result as a rounded percentage of the request,
                        // minus 100. For example, 105 against 100 gives 5, and 92.4 against 100
                        // gives -8.
                        capDiff = -1 * (100 - (int)Math.Round(unitDs.Results.Cooling.Capacity * 100d / unitDs.Results.Cooling.Capacity_Asked));
                        tRow.Add(capDiff.ToString());
                        tColor.Add(unitDs.Messages.Count == 0 ? GetResultColor(unitDs.Results.Cooling.Capacity_Status) : color);
                        tInfo.Add(unitDs.Messages.Count == 0 ? GetResultName(unitDs.Results.Cooling.Capacity_Status) : string.Empty);
                    }

                    tRow.Add(ConvertTo(unitDs.Results.Cooling.Power, AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    // The EER column is filled from COP() and converted with the cooling COP
                    // measure.
                    tRow.Add(ConvertTo(unitDs.Results.Cooling.COP(), AldenexSystem.CoolingCOP_Chiller, mSystem_converter.CoolingCOP_Chiller).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    if (!EvaporatorLess.Visible)
                    {
                        // Cooling inlet is rebuilt as outlet plus the thermal step.
                        tRow.Add(ConvertTo(unitDs.Results.Cooling.WaterExchanger.OutletTemperature + unitDs.Results.Cooling.WaterExchanger.ThermalStep, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                        tColor.Add(color);
                        tInfo.Add(string.Empty);

                        tRow.Add(ConvertTo(unitDs.Results.Cooling.WaterExchanger.OutletTemperature, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                        tColor.Add(color);
                        tInfo.Add(string.Empty);

                        tRow.Add(ConvertTo(unitDs.Results.Cooling.WaterExchanger.Flow, AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                        tColor.Add(color);
                        tInfo.Add(string.Empty);

                        // Each row picks pressure drop or effective pressure from its own pump
                        // count. Only the effective pressure carries a status colour.
                        if (unitDs.Results.Cooling.Pumps.Count == 0)
                        {
                            tRow.Add(ConvertTo(unitDs.Results.Cooling.WaterExchanger.PressureDrops, AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                            tColor.Add(color);
                            tInfo.Add(string.Empty);
                        }
                        else
                        {
                            tRow.Add(ConvertTo(unitDs.Results.Cooling.WaterExchanger.EffectivePressure, AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).ToString());
                            tColor.Add(unitDs.Messages.Count == 0 ? GetResultColor(unitDs.Results.Cooling.WaterExchanger.EffectivePressure_Status) : color);
                            tInfo.Add(unitDs.Messages.Count == 0 ? GetResultName(unitDs.Results.Cooling.WaterExchanger.EffectivePressure_Status) : string.Empty);
                        }
                    }
                }
                else
                {
                    tRow.Add("-");
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add("-");
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add("-");
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add("-");
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    if (!EvaporatorLess.Visible)
                    {
                        tRow.Add("-");
                        tColor.Add(color);
                        tInfo.Add(string.Empty);

                        tRow.Add("-");
                        tColor.Add(color);
                        tInfo.Add(string.Empty);

                        tRow.Add("-");
                        tColor.Add(color);
                        tInfo.Add(string.Empty);

                        tRow.Add("-");
                        tColor.Add(color);
                        tInfo.Add(string.Empty);
                    }
                }
                #endregion

                #region "FreeCooling"
                if (isFreeCooling)
                {
                    // The free-cooling capacity cell follows the same colour rules as cooling.
                    tRow.Add(ConvertTo(unitDs.Results.FreeCooling.Capacity, AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).ToString());
                    if (FreeCooling.OutCapacity.InputValue == 0)
                    {
                        tColor.Add(color);
                        tInfo.Add(string.Empty);
                    }
                    else
                    {
                        tColor.Add(unitDs.Messages.Count == 0 ? GetResultColor(unitDs.Results.FreeCooling.Capacity_Status) : color);
                        tInfo.Add(unitDs.Messages.Count == 0 ? GetResultName(unitDs.Results.FreeCooling.Capacity_Status) : string.Empty);
                    }

                    if (unitDs.Results.FreeCooling.Capacity_Asked == 0)
                    {
                        tRow.Add("-");
                        tColor.Add(color);
                        tInfo.Add(string.Empty);
                    }
                    else
                    {
                        capDiff = -1 * (100 - (int)Math.Round(unitDs.Results.FreeCooling.Capacity * 100d / unitDs.Results.FreeCooling.Capacity_Asked));
                        tRow.Add(capDiff.ToString());
                        tColor.Add(unitDs.Messages.Count == 0 ? GetResultColor(unitDs.Results.FreeCooling.Capacity_Status) : color);
                        tInfo.Add(unitDs.Messages.Count == 0 ? GetResultName(unitDs.Results.FreeCooling.Capacity_Status) : string.Empty);
                    }

                    tRow.Add(ConvertTo(unitDs.Results.FreeCooling.Power, AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add(ConvertTo(unitDs.Results.FreeCooling.COP(), AldenexSystem.CoolingCOP_Chiller, mSystem_converter.CoolingCOP_Chiller).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    // The free cooling inlet column adds the cooling thermal step to the free
                    // cooling inlet temperature.
                    tRow.Add(ConvertTo(unitDs.Results.FreeCooling.WaterExchanger.InletTemperature + unitDs.Results.Cooling.WaterExchanger.ThermalStep, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    // The outlet column is filled from the free-cooling InletTemperature value.
                    tRow.Add(ConvertTo(unitDs.Results.FreeCooling.WaterExchanger.InletTemperature, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add(ConvertTo(unitDs.Results.FreeCooling.WaterExchanger.Flow, AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    if (unitDs.Results.FreeCooling.Pumps.Count == 0)
                    {
                        tRow.Add(ConvertTo(unitDs.Results.FreeCooling.WaterExchanger.PressureDrops, AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                        tColor.Add(color);
                        tInfo.Add(string.Empty);
                    }
                    else
                    {
                        tRow.Add(ConvertTo(unitDs.Results.FreeCooling.WaterExchanger.EffectivePressure, AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).ToString());
                        tColor.Add(unitDs.Messages.Count == 0 ? GetResultColor(unitDs.Results.FreeCooling.WaterExchanger.EffectivePressure_Status) : color);
                        tInfo.Add(unitDs.Messages.Count == 0 ? GetResultName(unitDs.Results.FreeCooling.WaterExchanger.EffectivePressure_Status) : string.Empty);
                    }
                }
                #endregion

                #region "Heating"
                if (isHeatPump)
                {
                    if (unitDs.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.PowerDb_a) != null && unitDs.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.PowerDb_a).Power > 0)
                        tRow.Add(unitDs.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.PowerDb_a).Power.ToString("0.00"));
                    else
                        tRow.Add("-");
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    // The heating capacity cell follows the same colour rules as cooling.
                    tRow.Add(ConvertTo(unitDs.Results.Heating.Capacity, AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).ToString());
                    if (Heating.OutCapacity.InputValue == 0)
                    {
                        tColor.Add(color);
                        tInfo.Add(string.Empty);
                    }
                    else
                    {
                        tColor.Add(unitDs.Messages.Count == 0 ? GetResultColor(unitDs.Results.Heating.Capacity_Status) : color);
                        tInfo.Add(unitDs.Messages.Count == 0 ? GetResultName(unitDs.Results.Heating.Capacity_Status) : string.Empty);
                    }

                    if (unitDs.Results.Heating.Capacity_Asked == 0)
                    {
                        tRow.Add("-");
                        tColor.Add(color);
                        tInfo.Add(string.Empty);
                    }
                    else
                    {
                        capDiff = -1 * (100 - (int)Math.Round(unitDs.Results.Heating.Capacity * 100d / unitDs.Results.Heating.Capacity_Asked));
                        tRow.Add(capDiff.ToString());
                        tColor.Add(unitDs.Messages.Count == 0 ? GetResultColor(unitDs.Results.Heating.Capacity_Status) : color);
                        tInfo.Add(unitDs.Messages.Count == 0 ? GetResultName(unitDs.Results.Heating.Capacity_Status) : string.Empty);
                    }

                    tRow.Add(ConvertTo(unitDs.Results.Heating.Power, AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add(ConvertTo(unitDs.Results.Heating.COP(), AldenexSystem.HeatingCOP_Chiller, mSystem_converter.HeatingCOP_Chiller).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    // Heating inlet is rebuilt as outlet minus the thermal step.
                    tRow.Add(ConvertTo(unitDs.Results.Heating.WaterExchanger.OutletTemperature - unitDs.Results.Heating.WaterExchanger.ThermalStep, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add(ConvertTo(unitDs.Results.Heating.WaterExchanger.OutletTemperature, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add(ConvertTo(unitDs.Results.Heating.WaterExchanger.Flow, AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    if (unitDs.Results.Heating.Pumps.Count == 0)
                    {
                        tRow.Add(ConvertTo(unitDs.Results.Heating.WaterExchanger.PressureDrops, AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                        tColor.Add(color);
                        tInfo.Add(string.Empty);
                    }
                    else
                    {
                        tRow.Add(ConvertTo(unitDs.Results.Heating.WaterExchanger.EffectivePressure, AldenexSystem.WaterEffectivePressure, mSystem_converter.WaterEffectivePressure).ToString());
                        tColor.Add(unitDs.Messages.Count == 0 ? GetResultColor(unitDs.Results.Heating.WaterExchanger.EffectivePressure_Status) : color);
                        tInfo.Add(unitDs.Messages.Count == 0 ? GetResultName(unitDs.Results.Heating.WaterExchanger.EffectivePressure_Status) : string.Empty);
                    }
                }
                #endregion

                #region "Recovery"
                if (Recovery.Visible)
                {
                    // The recovery capacity is always coloured by its status on rows without
                    // messages, because recovery has no requested capacity.
                    tRow.Add(ConvertTo(unitDs.Results.Recovery.Capacity, AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).ToString());
                    tColor.Add(unitDs.Messages.Count == 0 ? GetResultColor(unitDs.Results.Recovery.Capacity_Status) : color);
                    tInfo.Add(unitDs.Messages.Count == 0 ? GetResultName(unitDs.Results.Recovery.Capacity_Status) : string.Empty);

                    if (config.IsValue("heat_recovery", "T"))
                    {
                        tRow.Add(ConvertTo(unitDs.Results.Recovery.Power, AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).ToString());
                        tColor.Add(color);
                        tInfo.Add(string.Empty);
                    }

                    // For example, a recovery outlet of 50 and a step of 5 show an inlet of 45.
                    tRow.Add(ConvertTo(unitDs.Results.Recovery.WaterExchanger.OutletTemperature - unitDs.Results.Recovery.WaterExchanger.ThermalStep, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add(ConvertTo(unitDs.Results.Recovery.WaterExchanger.OutletTemperature, AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add(ConvertTo(unitDs.Results.Recovery.WaterExchanger.Flow, AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);

                    tRow.Add(ConvertTo(unitDs.Results.Recovery.WaterExchanger.PressureDrops, AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                    tColor.Add(color);
                    tInfo.Add(string.Empty);
                }
                #endregion

                // The value, colour and tooltip arrays are passed together, and the grid pairs
                // them by position.
                rGrid.AddRow(tRow.ToArray(), tColor.ToArray(), tInfo.ToArray());
            }
            #endregion

            // The rows are sorted by commercial code after they are added. That is why the hidden
            // index column is needed to find a row's result.
            rGrid.Sort(rGrid.Columns["Code"], System.ComponentModel.ListSortDirection.Ascending);

            // Resuming layout ends the SuspendLayout started before the columns were built.
            rGrid.ResumeLayout();
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, when disposing is
            // true.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.compliantWithEN14511 = new Magellano.Tools.BasicToggleRow();
            this.Glycol = new Magellano.Tools.BasicComboRow();
            this.calc_UnitModel = new Magellano.Tools.BasicComboRow();
            this.calc_UnitCode = new Magellano.Tools.BasicComboRow();
            this.panel_configurator = new System.Windows.Forms.Panel();
            this.RequiredPressure = new Magellano.Tools.BasicInputRow();
            this.SoundCheck = new Magellano.Tools.BasicSlider();
            this.LengthCheck = new Magellano.Tools.BasicSlider();
            this.calc_eApp = new Magellano.Tools.BasicComboRow();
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
            this.control_container.Controls.Add(this.RequiredPressure);
            this.control_container.Controls.Add(this.Glycol);
            this.control_container.Controls.Add(this.compliantWithEN14511);
            this.control_container.Controls.Add(this.LengthCheck);
            this.control_container.Controls.Add(this.SoundCheck);
            this.control_container.Controls.Add(this.calc_eApp);
            this.control_container.Controls.Add(this.panel_configurator);
            this.control_container.Controls.Add(this.calc_UnitCode);
            this.control_container.Controls.Add(this.calc_UnitModel);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 536);
            // 
            // data_container
            // 
            this.data_container.Size = new System.Drawing.Size(528, 591);
            this.data_container.Controls.SetChildIndex(this.control_container, 0);
            // 
            // compliantWithEN14511
            // 
            this.compliantWithEN14511.BackColor = System.Drawing.Color.White;
            this.compliantWithEN14511.Caption = "caption";
            this.compliantWithEN14511.Checked = false;
            this.compliantWithEN14511.Dock = System.Windows.Forms.DockStyle.Top;
            this.compliantWithEN14511.Location = new System.Drawing.Point(0, 346);
            this.compliantWithEN14511.MinimumSize = new System.Drawing.Size(430, 52);
            this.compliantWithEN14511.Name = "compliantWithEN14511";
            this.compliantWithEN14511.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.compliantWithEN14511.PullRight = false;
            this.compliantWithEN14511.Size = new System.Drawing.Size(512, 52);
            this.compliantWithEN14511.TabIndex = 6;
            // 
            // Glycol
            // 
            this.Glycol.BackColor = System.Drawing.Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.Glycol.Hidden = new bool[0];
            this.Glycol.Items = new string[0];
            this.Glycol.Location = new System.Drawing.Point(0, 398);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Glycol.SelectedIndex = -1;
            this.Glycol.Size = new System.Drawing.Size(512, 61);
            this.Glycol.TabIndex = 7;
            this.Glycol.TextNote = "";
            // 
            // calc_UnitModel
            // 
            this.calc_UnitModel.BackColor = System.Drawing.Color.White;
            this.calc_UnitModel.Caption = "caption";
            this.calc_UnitModel.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitModel.Hidden = new bool[0];
            this.calc_UnitModel.Items = new string[0];
            this.calc_UnitModel.Location = new System.Drawing.Point(0, 25);
            this.calc_UnitModel.Name = "calc_UnitModel";
            this.calc_UnitModel.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitModel.SelectedIndex = -1;
            this.calc_UnitModel.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitModel.TabIndex = 0;
            this.calc_UnitModel.TextNote = "";
            // 
            // calc_UnitCode
            // 
            this.calc_UnitCode.BackColor = System.Drawing.Color.White;
            this.calc_UnitCode.Caption = "caption";
            this.calc_UnitCode.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitCode.Hidden = new bool[0];
            this.calc_UnitCode.Items = new string[0];
            this.calc_UnitCode.Location = new System.Drawing.Point(0, 86);
            this.calc_UnitCode.Name = "calc_UnitCode";
            this.calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitCode.SelectedIndex = -1;
            this.calc_UnitCode.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitCode.TabIndex = 1;
            this.calc_UnitCode.TextNote = "";
            // 
            // panel_configurator
            // 
            this.panel_configurator.AutoSize = true;
            this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_configurator.BackColor = System.Drawing.Color.White;
            this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_configurator.Location = new System.Drawing.Point(0, 147);
            this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
            this.panel_configurator.Name = "panel_configurator";
            this.panel_configurator.Size = new System.Drawing.Size(512, 16);
            this.panel_configurator.TabIndex = 2;
            // 
            // RequiredPressure
            // 
            this.RequiredPressure.BackColor = System.Drawing.Color.White;
            this.RequiredPressure.Caption = "caption";
            this.RequiredPressure.Dock = System.Windows.Forms.DockStyle.Top;
            this.RequiredPressure.InputValue = new double?(0D);
            this.RequiredPressure.Location = new System.Drawing.Point(0, 459);
            this.RequiredPressure.Name = "RequiredPressure";
            this.RequiredPressure.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.RequiredPressure.ShowCaption = true;
            this.RequiredPressure.ShowPercentage = false;
            this.RequiredPressure.ShowSymbolPane = true;
            this.RequiredPressure.Size = new System.Drawing.Size(512, 61);
            this.RequiredPressure.TabIndex = 8;
            this.RequiredPressure.TextNote = "";
            // 
            // SoundCheck
            // 
            this.SoundCheck.BackColor = System.Drawing.Color.White;
            this.SoundCheck.Caption = "caption";
            this.SoundCheck.Dock = System.Windows.Forms.DockStyle.Top;
            this.SoundCheck.Location = new System.Drawing.Point(0, 224);
            this.SoundCheck.MinimumSize = new System.Drawing.Size(430, 61);
            this.SoundCheck.Name = "SoundCheck";
            this.SoundCheck.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.SoundCheck.ShowCaption = true;
            this.SoundCheck.Size = new System.Drawing.Size(512, 61);
            this.SoundCheck.TabIndex = 4;
            this.SoundCheck.Value = 50;
            // 
            // LengthCheck
            // 
            this.LengthCheck.BackColor = System.Drawing.Color.White;
            this.LengthCheck.Caption = "caption";
            this.LengthCheck.Dock = System.Windows.Forms.DockStyle.Top;
            this.LengthCheck.Location = new System.Drawing.Point(0, 285);
            this.LengthCheck.MinimumSize = new System.Drawing.Size(430, 61);
            this.LengthCheck.Name = "LengthCheck";
            this.LengthCheck.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.LengthCheck.ShowCaption = true;
            this.LengthCheck.Size = new System.Drawing.Size(512, 61);
            this.LengthCheck.TabIndex = 5;
            this.LengthCheck.Value = 50;
            // 
            // calc_eApp
            // 
            this.calc_eApp.BackColor = System.Drawing.Color.White;
            this.calc_eApp.Caption = "caption";
            this.calc_eApp.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_eApp.Hidden = new bool[0];
            this.calc_eApp.Items = new string[0];
            this.calc_eApp.Location = new System.Drawing.Point(0, 163);
            this.calc_eApp.Name = "calc_eApp";
            this.calc_eApp.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_eApp.SelectedIndex = -1;
            this.calc_eApp.Size = new System.Drawing.Size(512, 61);
            this.calc_eApp.TabIndex = 3;
            this.calc_eApp.TextNote = "";
            // 
            // CalcByUnit_AW
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "CalcByUnit_AW";
            this.Size = new System.Drawing.Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.control_container.PerformLayout();
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
