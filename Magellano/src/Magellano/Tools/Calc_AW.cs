/*
 * Lets the user describe an air-to-water duty (cooling, free cooling and heating), filter
 * catalogue families by model, compressor, refrigerant, exchanger, fan and energy rating, and then
 * lists the models whose calculated capacity falls inside the requested band. OnLoad builds the
 * input boxes and their defaults, and the Calculate button starts a BackgroundWorker behind a
 * modal progress dialog. The worker asks CheckUnitFeature for matching families through an SQL
 * filter, has GetUnitList load each family's models into foundUnits, searches for one model inside
 * the band and walks outward from it, collecting accepted results in UnitList. Control reads and
 * database calls are sent to the UI thread with Invoke, and SetOperatingData copies the current
 * inputs into each result object before it is calculated. On completion FillResultsGrid turns
 * UnitList into a sorted grid whose hidden first column maps each row back to its UnitList entry
 * for the detail dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Aldenex.RalvaNo;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.glycolData;

using MetroFramework.Controls;
using GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType;
using Calculator = Aldenex.ChillerSelector.Calculator;

namespace Magellano.Tools
{
    /// <summary>
    /// Relies on members of BackPanel: control_container and data_container hold the controls,
    /// ShowButtons picks the bottom buttons, ClickedButton reports their clicks, and Title is
    /// copied to the results frame.
    /// </summary>
    public class Calc_AW : BackPanel
    {
        /// <summary>
        /// Generic calculator created in OnLoad. FillUpData reads its default values and ranges
        /// from it. The per-model calculators used by the search are separate objects built in
        /// bWorker_DoWork.
        /// </summary>
        private Selection.air_to_water._Base uCalc;
        /// <summary>
        /// Measure system currently shown. OnLoad takes it from the settings, the measure button
        /// changes it, and UpdateMeasureSystem pushes it to every unit-bearing input row.
        /// </summary>
        private zentaVio.Generic.MeasureSystems mSystem;
        /// <summary>
        /// Converter used for unit symbols and conversions in the results grid, and for deciding
        /// whether lengths are metric. UpdateMeasureSystem reconfigures or replaces it so that it
        /// follows mSystem.
        /// </summary>
        private zentaVio.Generic.MeasureSystem mSystem_converter;
        /// <summary>
        /// Set by UpdateConfiguration from the model combo. FillResultsGrid uses these flags to add
        /// the free-cooling and heating column groups, while SetOperatingData uses the box
        /// visibility that UpdateConfiguration derives from the same flags.
        /// </summary>
        private bool isFreeCooling = false;
        private bool isHeatPump = false;
        /// <summary>
        /// Progress dialog for one search, created on each Calculate. It may be closed by the
        /// cancel handler, by the worker when nothing matches, and by the completion handler.
        /// GetUnitList resets its range for each family.
        /// </summary>
        private ProgressBarForm pBar;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Decides the calculation rule in SetOperatingData. Checked uses the session's standard,
        /// and unchecked uses the unit's specific data.
        /// </summary>
        private BasicToggleRow compliantWithEN14511;
        /// <summary>
        /// Glycol type selector. Its index, not its text, is what UpdateGlycolCombos and
        /// SetOperatingData read.
        /// </summary>
        private BasicComboRow Glycol;
        private BasicComboRow calc_UnitFan;
        private BasicComboRow calc_UnitExchanger;
        private BasicComboRow calc_UnitCompressor;
        private Panel panel_Version;
        private Label calc_UnitVersion;
        /// <summary>
        /// Model type selector. Its value drives the visible boxes, the mode symbol and SubType in
        /// the family query, and the first option sent to GetAvailableUnits.
        /// </summary>
        private BasicComboRow calc_UnitModel;
        private Label Calc_Alert;
        /// <summary>
        /// Sound limit slider. Its value is compared with the calculated A-weighted sound power in
        /// both walks of the search.
        /// </summary>
        private BasicSlider SoundCheck;
        private BasicComboRow calc_UnitGas;
        /// <summary>
        /// Length limit slider. Its value is passed to IsTooLong for every model in both walks, and
        /// FillUpData gives it a metric or imperial range.
        /// </summary>
        private BasicSlider LengthCheck;
        private BasicComboRow calc_eApp;
        /// <summary>
        /// Version toggles. GetUnitList turns each checked one into a version option for
        /// GetAvailableUnits.
        /// </summary>
        private BasicToggle toggle_highEfficiencyLownoise;
        private BasicToggle toggle_standardLownoise;
        private BasicToggle toggle_highEfficiency;
        private BasicToggle toggle_standard;
        private Label calc_UnitVersion_HighEfficiencyLowNoise;
        private Label calc_UnitVersion_StandardLowNoise;
        private Label calc_UnitVersion_HighEfficiency;
        private Label calc_UnitVersion_Standard;

        /// <summary>
        /// The three operating boxes exist from construction but are placed and configured only in
        /// OnLoad. Their Visible state decides which modes SetOperatingData marks for calculation
        /// and which capacities Calculate requires.
        /// </summary>
        private BasicAWbox Cooling = new BasicAWbox();
        private BasicAWbox FreeCooling = new BasicAWbox();
        private BasicAWbox Heating = new BasicAWbox();

        /// <summary>
        /// Models accepted by the search, in the order they were accepted. Calculate clears it, the
        /// worker fills it, and the hidden first grid column stores positions in this list for the
        /// double-click handler.
        /// </summary>
        private List<sAWchiller> UnitList = new List<sAWchiller>();
        /// <summary>
        /// Candidate models of the family being searched, as unit code and commercial code.
        /// GetUnitList replaces the contents for each family, and the search treats positions as
        /// growing capacity.
        /// </summary>
        private List<Tuple<string, string>> foundUnits = new List<Tuple<string, string>>();
        /// <summary>
        /// Runs bWorker_DoWork off the UI thread. Its handlers, progress and cancellation are set
        /// up in OnLoad, so a search can only start after the panel has loaded.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bWorker = new System.ComponentModel.BackgroundWorker();

        /// <summary>
        /// Only the Calculate button is offered unless the application shows measures, in which
        /// case the measure-system button is added with a bitwise OR. Both buttons are routed to
        /// BottomButtons_Click.
        /// </summary>
        public Calc_AW()
        {
            InitializeComponent();

            ShowButtons = BottomButtons.Calculate;
            if (zentaVio.AppFeatures.ShowMeasures) ShowButtons |= BottomButtons.ChangeMeasureSystem;
            ClickedButton += BottomButtons_Click;
        }

        /// <summary>
        /// Builds the three operating boxes, default values and event wiring. The boxes are docked
        /// Top, so the last one brought to front sits lowest. The order on screen is cooling, free
        /// cooling, heating.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            //-----
            Cooling.Preset = BasicAWbox.Presets.Cooling;
            Cooling.Dock = DockStyle.Top;
            Cooling.HidePartload = true;
            control_container.Controls.Add(Cooling);

            FreeCooling.Preset = BasicAWbox.Presets.FreeCooling;
            FreeCooling.Dock = DockStyle.Top;
            FreeCooling.HidePartload = true;
            control_container.Controls.Add(FreeCooling);

            Heating.Preset = BasicAWbox.Presets.Heating;
            Heating.Dock = DockStyle.Top;
            Heating.HidePartload = true;
            Heating.AddFlowAsCooling();    // if unit cannot heating, add two flow in one box (header and sintitle). This put down data in one row
            control_container.Controls.Add(Heating);

            Cooling.BringToFront();
            FreeCooling.BringToFront();
            Heating.BringToFront();
            //-----

            mSystem = zentaVio.Generic.MeasureSystems.International;
            // The default is international. Imperial or user settings override it, and the
            // converter is taken from the session.
            if (Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.Imperial) mSystem = zentaVio.Generic.MeasureSystems.Imperial;
            if (Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.User) mSystem = zentaVio.Generic.MeasureSystems.UserDefined;
            // The starting converter comes from the session. Later system changes go through
            // UpdateMeasureSystem.
            mSystem_converter = zentaVio.MySession.Current.AppSystem;

            // The item order fixes the mapping used elsewhere: UpdateGlycolCombos and
            // SetOperatingData treat index 1 as propylene and any other index as ethylene. The
            // second argument selects the first item.
            Glycol.Setup(new string[] { valnoLio.Selection.Glycol_Ethylene, valnoLio.Selection.Glycol_Propylene }, 0);
            // Hidden outside the European catalogue. FillUpData still selects its empty first
            // entry and the worker still reads its value, so a hidden combo applies no energy
            // filter.
            calc_eApp.Visible = zentaVio.Generic.CountryInfo.IsEuropeanCatalog();

            // Localised captions are applied to the whole container first. The gas text and the
            // toggle caption are set after it, so those two assignments are the final values for
            // their controls.
            Common.ApplyResourceToControl(zentaVio.Generic.ResourceManagers.LocMain, control_container);
            calc_UnitGas.Text = valnoLio.GeneralData.GasType;
            compliantWithEN14511.Caption = string.Format(valnoLio.Selection.DataDeclaredAs, Common.GetEN14511label(zentaVio.MySession.Current.whichEN14511));

            //---- as Events Listener
            Glycol.ItemChanged += Glycols_ItemChanged;

            // Every watched input goes through BIR_ValueChanged, which recomputes the minimum
            // glycol from the cooling water outlet and lowest air temperature and checks the water
            // in/out pairs. Fields not listed here, such as flows and capacities, trigger none of
            // this.
            Cooling.LowAirTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.AirTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.WaterInTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.WaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.Glycol.ValueChanged += BIR_ValueChanged;

            // For free cooling only air and water-in are watched. Neither takes part in the pair
            // checks in BIR_ValueChanged, so a change there only refreshes the glycol minimum.
            FreeCooling.AirTemperature.ValueChanged += BIR_ValueChanged;
            FreeCooling.WaterInTemperature.ValueChanged += BIR_ValueChanged;

            // Heating air temperature also drives the wet-bulb field in BIR_ValueChanged, and the
            // heating water pair is checked the opposite way round from cooling.
            Heating.AirTemperature.ValueChanged += BIR_ValueChanged;
            Heating.WaterInTemperature.ValueChanged += BIR_ValueChanged;
            Heating.WaterOutTemperature.ValueChanged += BIR_ValueChanged;
            //----

            var selectionAssembly = typeof(zentaVio.Generic).Assembly;
            // A generic calculator supplies the default limits used by FillUpData, before any real
            // unit is chosen.
            uCalc = (Selection.air_to_water._Base)selectionAssembly.CreateInstance("Selection.air_to_water._Empty");

            // Must run after uCalc is created, since every temperature default and range in
            // FillUpData comes from it.
            FillUpData();

            // Wired after FillUpData, so setting the first model there does not fire
            // UpdateConfiguration.
            calc_UnitModel.ItemChanged += UpdateConfiguration;

            // Both flags must be set before the worker starts: ReportProgress and CancelAsync
            // throw InvalidOperationException when the matching flag is off.
            bWorker.WorkerReportsProgress = true;
            bWorker.WorkerSupportsCancellation = true;
            // Handlers are attached once per load. DoWork runs on a pool thread, while
            // ProgressChanged and RunWorkerCompleted are raised back on the UI thread that started
            // the worker.
            bWorker.DoWork += bWorker_DoWork;
            bWorker.ProgressChanged += bWorker_ProgressChanged;
            bWorker.RunWorkerCompleted += bWorker_RunWorkerCompleted;

            // The base OnLoad raises the Load event, so handlers of that event see the boxes and
            // defaults already in place.
            base.OnLoad(e);
        }

        /// <summary>
        /// Fills every combo with its label and the symbol value used by CheckUnitFeature. The
        /// labels and values arrays must keep the same order.
        /// </summary>
        private void FillUpData()
        {
            // The values are used in three ways. CheckUnitFeature maps them to mode symbols and
            // also uses the value as SubType in the SQL filter. GetUnitList sends the value as the
            // first requested option. UpdateConfiguration compares it to choose the visible boxes.
            calc_UnitModel.Setup(new string[]
                                    {
                                        valnoLio.Selection.calc_UnitModel_cool,
                                        valnoLio.Selection.calc_UnitModel_HeatPump,
                                        valnoLio.Selection.calc_UnitModel_free
                                    },
                                    new object[] { "air_chiller", "air_heatpump", "air_freecooling" },
                                    0
                                );  // first selected

            // These visibilities match the first model, cooling only. UpdateConfiguration is not
            // wired yet, so it does not run for this initial selection.
            Cooling.Visible = true;
            FreeCooling.Visible = false;
            Heating.Visible = false;

            // Only the standard version is requested at start. GetUnitList turns standard back on
            // if the user clears all four toggles.
            toggle_standard.Checked = true;
            toggle_highEfficiency.Checked = false;
            toggle_standardLownoise.Checked = false;
            toggle_highEfficiencyLownoise.Checked = false;

            // The empty first value is the "all" entry. CheckUnitFeature skips empty values, so
            // that filter adds no symbol and does not raise the required match count.
            calc_UnitCompressor.Setup(new string[]
                                        {
                                            valnoLio.Selection.cbo_all,
                                            valnoLio.Selection.calc_UnitCompressor_scroll,
                                            valnoLio.Selection.calc_UnitCompressor_screw,
                                            valnoLio.Selection.calc_UnitCompressor_rotary,
                                            valnoLio.Selection.calc_UnitCompressor_inverter
                                        },
                                        new object[] 
                                        { 
                                            string.Empty,
                                            "scroll-compressor",
                                            "screw-compressor",
                                            "rotary-compressor",
                                            "inverter-compressor"
                                        },
                                        0
                                    );  

            // Each label sits at the same index as its value, so label GasType_7 at index 7 maps
            // to "gas-R513A". That value also sets hasXP10 in the worker, and each non-empty value
            // must appear among the gas cases in CheckUnitFeature.
            calc_UnitGas.Setup(new string[]
                                {
                                    valnoLio.Selection.cbo_all,
                                    valnoLio.GeneralData.GasType_1,
                                    valnoLio.GeneralData.GasType_2,
                                    valnoLio.GeneralData.GasType_3,
                                    valnoLio.GeneralData.GasType_4,
                                    valnoLio.GeneralData.GasType_5,
                                    valnoLio.GeneralData.GasType_6,
                                    valnoLio.GeneralData.GasType_7,
                                    valnoLio.GeneralData.GasType_8,
                                    valnoLio.GeneralData.GasType_9,
                                    valnoLio.GeneralData.GasType_10
                                },
                                new object[] { string.Empty, "gas-R22", "gas-R407C", "gas-R410A", "gas-R134a", "gas-R1234ze", "gas-R32", "gas-R513A", "gas-R515B", "gas-R454B", "gas-R290" },
                                0
                            );

            // "plate-exchanger" and "shell-and-tube-exchanger" are translated to exchanger symbols
            // in CheckUnitFeature. The empty entry leaves the exchanger unfiltered.
            calc_UnitExchanger.Setup(new string[]
                                        {
                                            valnoLio.Selection.cbo_all,
                                            valnoLio.Selection.calc_UnitExchanger_plate,
                                            valnoLio.Selection.calc_UnitExchanger_shelltube
                                        },
                                        new object[] 
                                        { 
                                            string.Empty,
                                            "plate-exchanger",
                                            "shell-and-tube-exchanger"
                                        },
                                        0
                                     );

            // Each fan value maps to a group of symbols in CheckUnitFeature, for example
            // "axial-fan" to four axial and EC variants. The group still counts as a single
            // requested feature.
            calc_UnitFan.Setup(new string[]
                                {
                                    valnoLio.Selection.cbo_all,
                                    valnoLio.Selection.calc_UnitFan_axial,
                                    valnoLio.Selection.calc_UnitFan_centrifugal,
                                    valnoLio.Selection.calc_UnitFan_plug
                                },
                                new object[] 
                                { 
                                    string.Empty,
                                    "axial-fan",
                                    "centrifugal-fan",
                                    "plug-fan"
                                },
                                0
                            );

            // These values are not part of the SQL filter. The worker compares them as literal
            // strings and rejects models lacking the matching energy-application bit.
            calc_eApp.Setup(new string[]
                                {
                                    valnoLio.Selection.cbo_all,
                                    valnoLio.GeneralData.EnergyApplications_SEERlow,
                                    valnoLio.GeneralData.EnergyApplications_SEERhigh,
                                    valnoLio.GeneralData.EnergyApplications_SEPRhigh
                                },
                                new object[] 
                                { 
                                    string.Empty,
                                    "seer-low",
                                    "seer-high",
                                    "sepr-high"
                                },
                                0
                            );

            // The standard-compliance toggle is on and shown only for the European catalogue, and
            // hidden otherwise.
            if (zentaVio.Generic.CountryInfo.IsEuropeanCatalog()) compliantWithEN14511.Checked = true;
            else { compliantWithEN14511.Checked = false; compliantWithEN14511.Visible = false; }

            Glycol.SelectedIndex = 0;

            // Sound limit slider spans 50 to 120 and starts at the maximum, so it filters nothing
            // by default.
            SoundCheck.Setup(120, 50, 120, Common.Usymb[(int)Common.ForceUnits.dBA]);

            // Length limit starts at its maximum, 30 metres or 100 feet.
            if (zentaVio.MySession.Current.AppSystem.IsMetricLength())
                LengthCheck.Setup(30, 1, 30, Common.Usymb[(int)Common.ForceUnits.m]);
            else
                LengthCheck.Setup(100, 3, 100, Common.Usymb[(int)Common.ForceUnits.foot]);

            //---
            Cooling.AirTemperature.Setup(uCalc.COOLING_AIR,
                                        uCalc.COOLING_AIR_MIN,
                                        uCalc.COOLING_AIR_MAX,
                                        Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));

            // Default inlet is outlet plus thermal step. Its range takes the smallest and largest
            // sums, so every allowed outlet and step pair fits.
            Cooling.WaterInTemperature.Setup(uCalc.COOLING_WATER_OUT + uCalc.COOLING_WATER_DT,
                                            uCalc.COOLING_WATER_OUT_MIN + uCalc.COOLING_WATER_DT_MIN,
                                            uCalc.COOLING_WATER_OUT_MAX + uCalc.COOLING_WATER_DT_MAX,
                                            Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));

            // Flow starts at 0 with no upper limit. SetOperatingData casts it to int, so a flow of
            // 12.7 is passed as 12.
            Cooling.WaterFlow.Setup(0, 0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterFlow));
            Cooling.WaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;

            // Outlet default and range come straight from the generic calculator. The inlet setup
            // above is derived from the same values plus the thermal step.
            Cooling.WaterOutTemperature.Setup(uCalc.COOLING_WATER_OUT,
                                            uCalc.COOLING_WATER_OUT_MIN,
                                            uCalc.COOLING_WATER_OUT_MAX,
                                            Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));

            // Glycol percentage ranges from 0 to 55.
            Cooling.Glycol.Setup(0, 0, 55, Common.Usymb[(int)Common.ForceUnits.Percentage]);

            Cooling.Fouling.Setup(0, 0.00005, 0.0002, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.Fouling));

            // 6561 feet matches the 2000 metre limit.
            if (zentaVio.MySession.Current.AppSystem.IsMetricLength())
                Cooling.HeightASL.Setup(0, 0, 2000, Common.Usymb[(int)Common.ForceUnits.m]);
            else
                Cooling.HeightASL.Setup(0, 0, 6561, Common.Usymb[(int)Common.ForceUnits.foot]);

            // Lowest air temperature ranges from -40 to 5 and defaults to 5.
            Cooling.LowAirTemperature.Setup(5, -40, 5, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));

            // Capacity starts empty (null) with no upper limit. Calculate rejects a run whose
            // required capacities are empty or zero. An empty value also leaves Capacity_Asked
            // unset in SetOperatingData and turns off the band test for that mode in the worker.
            Cooling.OutCapacity.Setup(null, 0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.CoolingCapacity_Chiller));
            // Tolerance entry at index 1 is selected by default for every capacity.
            Cooling.OutCapacity.Percentage.SelectedIndex = 1;

            //-------- FreeCooling
            FreeCooling.AirTemperature.Setup(uCalc.FREECOOLING_AIR,
                                        uCalc.FREECOOLING_AIR_MIN,
                                        uCalc.FREECOOLING_AIR_MAX,
                                        Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));

            FreeCooling.Glycol.Setup(0, 0, 55, Common.Usymb[(int)Common.ForceUnits.Percentage]);

            FreeCooling.OutCapacity.Setup(null, 0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.CoolingCapacity_Chiller));
            // Same default tolerance entry as cooling. The selected item is read as a percentage
            // by the band tests and stored as Capacity_Asked_Tolerance.
            FreeCooling.OutCapacity.Percentage.SelectedIndex = 1;

            //--------- Heating
            Heating.AirTemperature.Setup(uCalc.HEATING_AIR,
                                        uCalc.HEATING_AIR_MIN,
                                        uCalc.HEATING_AIR_MAX,
                                        Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));

            // The wet-bulb default and range are derived point by point from the dry-bulb default,
            // minimum and maximum. Afterwards BIR_ValueChanged keeps the wet-bulb value following
            // the dry-bulb entry while heating is visible.
            Heating.AirTemperatureWB.Setup(zentaVio.Generic.CalculateWetAirTemperature(uCalc.HEATING_AIR),
                                        zentaVio.Generic.CalculateWetAirTemperature(uCalc.HEATING_AIR_MIN),
                                        zentaVio.Generic.CalculateWetAirTemperature(uCalc.HEATING_AIR_MAX),
                                        Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));

            // Heating inlet is outlet minus step. The minimum pairs the lowest outlet with the
            // largest step, and the maximum pairs the highest outlet with the smallest step.
            Heating.WaterInTemperature.Setup(uCalc.HEATING_WATER_OUT - uCalc.HEATING_WATER_DT,
                                            uCalc.HEATING_WATER_OUT_MIN - uCalc.HEATING_WATER_DT_MAX,
                                            uCalc.HEATING_WATER_OUT_MAX - uCalc.HEATING_WATER_DT_MIN,
                                            Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));

            // Heating flow is set up like cooling flow, starting at 0 with no upper bound, and is
            // cast to int in SetOperatingData.
            Heating.WaterFlow.Setup(0, 0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterFlow));
            Heating.WaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;

            Heating.WaterOutTemperature.Setup(uCalc.HEATING_WATER_OUT,
                                            uCalc.HEATING_WATER_OUT_MIN,
                                            uCalc.HEATING_WATER_OUT_MAX,
                                            Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));

            // Heating glycol has the same 0 to 55 range, and UpdateGlycolCombos writes one value
            // to both the cooling and heating fields.
            Heating.Glycol.Setup(0, 0, 55, Common.Usymb[(int)Common.ForceUnits.Percentage]);

            Heating.Fouling.Setup(0, 0.00005, 0.0002, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.Fouling));

            // Heating capacity uses its own capacity measure, so its unit follows the heating
            // capacity setting rather than the cooling one.
            Heating.OutCapacity.Setup(null, 0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.HeatingCapacity_Chiller));
            Heating.OutCapacity.Percentage.SelectedIndex = 1;
        }


        /// <summary>
        /// Model type decides which operating boxes are visible. Free cooling also disables the
        /// standard-compliance toggle.
        /// </summary>
        private void UpdateConfiguration(object sender, BasicComboRow.SelectedItem e)
        {
            // verify profile below this combo...
            isFreeCooling = calc_UnitModel.SelectedValue.ToString() == "air_freecooling";
            // Both flags are false for the plain chiller, which leaves only the cooling box
            // visible.
            isHeatPump = calc_UnitModel.SelectedValue.ToString() == "air_heatpump"; // could be: air_multifunction_2pipes, air_multifunction_4pipes

            Common.EnableToggle(compliantWithEN14511, !isFreeCooling);

            // Cooling stays visible for every model. The other two boxes cannot both show, because
            // the combo holds one value at a time.
            Cooling.Visible = true;
            FreeCooling.Visible = isFreeCooling;
            Heating.Visible = isHeatPump;
        }

        //----------------------------------------------------
        private void BottomButtons_Click(object sender, BackPanel.ButtonsArgs e)
        {
            switch (e.FiredButton)
            {
                case BackPanel.BottomButtons.ChangeMeasureSystem:
                    e.handled = true;

                    // A measure click without a chosen system (null Data) leaves everything as it
                    // is.
                    if (e.Data != null)
                    {
                        // Choosing the system already in use, among these three, ends here without
                        // touching the fields. Any other value is stored and then applied to every
                        // input row.
                        if (mSystem == zentaVio.Generic.MeasureSystems.International && (zentaVio.Generic.MeasureSystems)e.Data == zentaVio.Generic.MeasureSystems.International) return;
                        if (mSystem == zentaVio.Generic.MeasureSystems.Imperial && (zentaVio.Generic.MeasureSystems)e.Data == zentaVio.Generic.MeasureSystems.Imperial) return;
                        if (mSystem == zentaVio.Generic.MeasureSystems.UserDefined && (zentaVio.Generic.MeasureSystems)e.Data == zentaVio.Generic.MeasureSystems.UserDefined) return;

                        mSystem = (zentaVio.Generic.MeasureSystems)e.Data;
                        UpdateMeasureSystem();
                    }

                    break;

                // Calculate validates the capacities, then runs the search in the background
                // behind a modal progress dialog. The results are shown later by
                // bWorker_RunWorkerCompleted.
                case BackPanel.BottomButtons.Calculate:
                    e.handled = true;

                    // Both lists are emptied before validation, so a rejected or cancelled run
                    // keeps no models from a previous search.
                    UnitList.Clear();
                    foundUnits.Clear();
                    bool zeroData = false;
                    // The search needs a non-zero capacity. With two visible modes, one non-zero
                    // capacity is enough. With one mode, that mode's capacity must be set.
                    if (Cooling.Visible && FreeCooling.Visible) zeroData = (Cooling.OutCapacity.InputValue == null || Cooling.OutCapacity.InputValue == 0) && (FreeCooling.OutCapacity.InputValue == null || FreeCooling.OutCapacity.InputValue == 0);
                    else if (Cooling.Visible && Heating.Visible) zeroData = (Cooling.OutCapacity.InputValue == null || Cooling.OutCapacity.InputValue == 0) && (Heating.OutCapacity.InputValue == null || Heating.OutCapacity.InputValue == 0);
                    else
                    {
                        // When a single box is visible, each line tests its own box, so the last
                        // visible one decides zeroData.
                        if (Cooling.Visible) zeroData = Cooling.OutCapacity.InputValue == null || Cooling.OutCapacity.InputValue == 0;
                        if (FreeCooling.Visible) zeroData = FreeCooling.OutCapacity.InputValue == null || FreeCooling.OutCapacity.InputValue == 0;
                        if (Heating.Visible) zeroData = Heating.OutCapacity.InputValue == null || Heating.OutCapacity.InputValue == 0;
                    }

                    if (zeroData)
                    {
                        MessageBox.Show(this, valnoLio.Selection.CapacityPower_NotZero, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    // ShowDialog blocks here until the worker's completion or a cancel closes the
                    // bar. The worker is started first, so its first Invoke can run while the
                    // dialog pumps messages.
                    if (!bWorker.IsBusy)
                    {
                        // A new dialog is built for each run. Its Canceled event routes to
                        // cancelAsyncButton_Click, which stops the worker and closes the dialog.
                        pBar = new ProgressBarForm();
                        pBar.Canceled += cancelAsyncButton_Click;
                        pBar.ShowIndexes = true;

                        bWorker.RunWorkerAsync();

                        pBar.ShowDialog(this);
                    }
                    break;
            }
        }
        /// <summary>
        /// Requests cancellation and closes the dialog at once. The worker notices
        /// CancellationPending only between models.
        /// </summary>
        private void cancelAsyncButton_Click(object sender, EventArgs e)
        {
            // WorkerSupportsCancellation is set in OnLoad, so this branch runs. CancelAsync only
            // raises CancellationPending. The worker stops at its next check and ends with
            // e.Cancel set, which RunWorkerCompleted sees as Cancelled.
            if (bWorker.WorkerSupportsCancellation)
            {
                bWorker.CancelAsync();
                // Closing the dialog ends ShowDialog in BottomButtons_Click at once, while the
                // worker may still be calculating the current model.
                pBar.Close();
            }
        }

        /// <summary>
        /// Background search. For each catalogue family found, it lists the candidate models
        /// (foundUnits). A binary-style search then finds one model whose capacity falls inside the
        /// tolerance band. From that index it walks down and then up, adding every neighbour that
        /// still fits, and stops at the first model outside the band. This relies on foundUnits
        /// being ordered by growing capacity.
        /// </summary>
        private void bWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Used only to OR into passFlag. A capacity out of band sets it, and the loop then
            // stops walking in that direction.
            const bool TOBEFIND = true;

            // Progress counter reported to the UI. It restarts for each family and grows by one
            // per finished search and per accepted model.
            int pBarIndex = 0;
            // Captured on the UI thread below, so the loops never read the gas combo directly.
            bool hasXP10 = false;

            //----- run unCondition methods in gui102 thread, to grant database access
            string whichUnit = string.Empty;
            // Holds the energy combo value, which is empty for "all". It is read once here and
            // compared as a literal in both walks.
            string energyWhat = string.Empty;
            Selection.air_to_water._Base thisUnit;
            // Per-model calculator classes are looked up by name in the assembly that defines the
            // Generic helpers. The class name is built from the unit code.
            var selectionAssembly = typeof(zentaVio.Generic).Assembly;
            DataTable availableUnits = null;

            // Every read of controls and every database call goes through Invoke so it runs on the
            // UI thread. If availableUnits is empty, e.Cancel is set inside the delegate. The
            // foreach below then still runs over null, so the early return relies on
            // availableUnits being non-null whenever rows exist.
            this.Invoke((MethodInvoker)(() =>
            {
                // Invoke runs the delegate synchronously on the UI thread, so every value set here
                // is ready when Invoke returns and the family loop starts.
                hasXP10 = calc_UnitGas.SelectedValue.ToString() == "gas-R513A";
                whichUnit = calc_UnitModel.SelectedValue.ToString();
                energyWhat = calc_eApp.SelectedValue.ToString();

                // CheckUnitFeature builds and runs the family query. It must run inside this
                // delegate because it reads combos and box values.
                availableUnits = CheckUnitFeature();

                if (availableUnits == null || availableUnits.Rows.Count == 0)
                {
                    pBar.Close();

                    e.Cancel = true;
                    return;
                }

                pBar.Value = 1;
                // foundUnits is still empty at this point. The real maximum is set again in
                // GetUnitList for each family.
                pBar.Maximum = foundUnits.Count;
                pBar.ShowIndexes = true;
                pBar.IsMarquee = true;
                pBar.Message = valnoLio.LocMain.SelectionCalc_phase2;
            }));

            // Each row is one family. Its first column is the unit code handed to GetUnitList.
            foreach (DataRow dRow in availableUnits.Rows)
            {
                // Cancellation is checked before each family, before each search step and before
                // each model of both walks, so a cancel takes effect only after the current
                // model's calculation.
                if (bWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // GetUnitList clears and refills foundUnits for this family. Everything below
                // works on this family's list only.
                this.Invoke((MethodInvoker)(() => { GetUnitList(dRow[0].ToString()); }));

                // One family with no models means nothing can be found, so the run ends early.
                // With several families, an empty list just skips the search because Sfrom > Sto.
                if (foundUnits.Count == 0 && availableUnits.Rows.Count == 1)
                {
                    // The dialog is closed through Invoke because the worker thread must not touch
                    // the form. The run then completes as cancelled.
                    this.Invoke((MethodInvoker)(() => { pBar.Close(); }));

                    e.Cancel = true;
                    return;
                }

                // Holds the result object for the model under test. A new one is created before
                // every calculation, so results never mix between models.
                sAWchiller DS;

                // Index of the model found inside the band. -1 means no hit yet, and if the whole
                // search misses it stays -1, which skips both walks.
                int _found = -1;
                thisUnit = null;
                // Unit code of the calculator currently held in thisUnit. An empty string forces a
                // new calculator on the next model.
                var _thisUnit = string.Empty;
                bool passFlag = false;
                // The progress index restarts for each family, which matches pBar.Value being
                // reset in GetUnitList.
                pBarIndex = 0;

                // With an empty foundUnits, Sto is -1, the loop below never runs, _found stays -1
                // and the family contributes nothing.
                int Sfrom = 0;
                int Sto = foundUnits.Count - 1;
                // Direction of the search: 1 moves Sfrom up on each miss, -1 moves Sto down. It
                // flips once when the midpoint reaches Sto without a hit.
                int Sfoot = 1;

                //--- rebuild dichotomic
                while (Sfrom <= Sto)
                {
                    if (bWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // Both outcomes of a miss move the range the same way: the forward phase
                    // raises Sfrom and the reverse phase lowers Sto, so each miss moves the
                    // midpoint about half a step. Example with 10 models where model 6 is in band:
                    // midpoints 4, 5 and 5 miss, Sfrom reaches 3, midpoint 6 hits, and _found
                    // becomes 6.
                    passFlag = false;
                    // Example: Sfrom 0, Sto 9 gives midpoint 4. After Sfrom grows to 9, the
                    // midpoint equals Sto.
                    int SmedIndex = (Sfrom + Sto) / 2;

                    // When the midpoint first reaches the top bound without any hit, the range is
                    // reset to the whole list once and searching restarts from the top downwards.
                    // Reversed, the search ends when Sto passes Sfrom.
                    if (SmedIndex == Sto && _found == -1 && Sfoot == 1) // realize elementAt is beyond half
                    {
                        Sfrom = 0;
                        Sto = foundUnits.Count - 1;
                        SmedIndex = (Sfrom + Sto) / 2;
                        Sfoot = -1;
                    }

                    DS = new sAWchiller();
                    // Item1 is the unit code used to pick and initialise the calculator. Item2 is
                    // the commercial code passed to Init and later shown in the grid.
                    DS.UnitCode = foundUnits[SmedIndex].Item1;
                    DS.CommercialCode = foundUnits[SmedIndex].Item2;

                    // SetOperatingData reads controls, so it must run on the UI thread. DS is a
                    // fresh object each time, so every model is calculated from the current
                    // inputs.
                    this.Invoke((MethodInvoker)(() => { SetOperatingData(DS); }));    // UI thread safe !

                    // Consecutive models of the same family share a UnitCode. The calculator
                    // object is built and initialised only when the code changes, which avoids
                    // repeating the reflection and Init per model.
                    if (DS.UnitCode != _thisUnit)
                    {
                        // The class name is derived from the unit code without its twin suffix.
                        // Twin versions therefore reuse the single-unit calculator, while Init
                        // still gets the full code.
                        thisUnit = (Selection.air_to_water._Base)selectionAssembly.CreateInstance("Selection.air_to_water." + ConfigHelpers.RemoveTwinSuffix(DS.UnitCode));
                        thisUnit.Init(DS.UnitCode, zentaVio.Generic.eSelectionType.AerBase, DS.CommercialCode);
                        // Full calculation mode is set on each new calculator before any
                        // GetUnitData call on it.
                        thisUnit.CalculationMode = SelectionCalculationMode.Full;
                        // The R513A refrigerant choice is passed to the calculator as an optional
                        // flag rather than as a filter.
                        if (hasXP10) thisUnit.hasOptionalXP10 = true;

                        _thisUnit = DS.UnitCode;
                    }

                    // A model whose data cannot be computed is treated as a miss, and the search
                    // moves on in the current direction.
                    if (thisUnit.GetUnitData(ref DS, true))
                    {
                        // CheckCapacity runs on the calculated result before the band tests below
                        // read its capacities.
                        zentaVio.Generic.CheckCapacity(DS);

                        // Too small in any requested mode, where the mode has a capacity asked and
                        // is being calculated. The lower band is asked times (1 - tolerance/100),
                        // truncated to int.
                        if (
                            (Cooling.OutCapacity.InputValue != null &&
                             DS.Results.Cooling.ToDo &&
                             DS.Results.Cooling.Capacity < (int)(Cooling.OutCapacity.InputValue.Value * (1.0 - Cooling.OutCapacity.Percentage.SelectedItem / 100.0)))

                            ||

                            (FreeCooling.OutCapacity.InputValue != null &&
                             DS.Results.FreeCooling.ToDo &&
                             DS.Results.FreeCooling.Capacity < (int)(FreeCooling.OutCapacity.InputValue.Value * (1.0 - FreeCooling.OutCapacity.Percentage.SelectedItem / 100.0)))

                            ||

                            (Heating.OutCapacity.InputValue != null &&
                             DS.Results.Heating.ToDo &&
                             DS.Results.Heating.Capacity < (int)(Heating.OutCapacity.InputValue.Value * (1.0 - Heating.OutCapacity.Percentage.SelectedItem / 100.0)))
                           )
                        {
                            // Too small: move towards larger models. In the reversed direction,
                            // shrink the range from the top instead.
                            if (Sfoot == 1) Sfrom++; else Sto--;
                        }
                        else if (
                          (Cooling.OutCapacity.InputValue != null &&
                           DS.Results.Cooling.ToDo &&
                           DS.Results.Cooling.Capacity > (int)(Cooling.OutCapacity.InputValue.Value * (1.0 + Cooling.OutCapacity.Percentage.SelectedItem / 100.0)))

                          ||

                          (FreeCooling.OutCapacity.InputValue != null &&
                           DS.Results.FreeCooling.ToDo &&
                           DS.Results.FreeCooling.Capacity > (int)(FreeCooling.OutCapacity.InputValue.Value * (1.0 + FreeCooling.OutCapacity.Percentage.SelectedItem / 100.0)))

                          ||

                          (Heating.OutCapacity.InputValue != null &&
                           DS.Results.Heating.ToDo &&
                           DS.Results.Heating.Capacity > (int)(Heating.OutCapacity.InputValue.Value * (1.0 + Heating.OutCapacity.Percentage.SelectedItem / 100.0)))
                           )
                        {
                            // Too large: shrink from the top when reversed, else keep advancing
                            // Sfrom.
                            if (Sfoot == -1) Sto--; else Sfrom++;
                        }
                        else
                        {
                            // Inside the band for every requested mode. Remember the index and end
                            // the loop by making Sfrom pass Sto.
                            _found = SmedIndex;
                            Sfrom = Sto + 1;
                        }
                    }
                    else
                        if (Sfoot == 1) Sfrom++; else Sto--;
                }
                //---

                bWorker.ReportProgress(++pBarIndex);

                // Both walks run only after a hit. The down walk starts at the hit itself, so the
                // found model is calculated again and filtered like its neighbours.
                if (_found != -1)
                {
                    // Resetting the cached code forces a fresh calculator for the first model of
                    // the walk. This matters because thisUnit may still hold a different family
                    // from the search.
                    _thisUnit = string.Empty;

                    //***--- UnitList[_found] and all other 'fatherly' are allowed
                    for (int i = _found; i >= 0; i--)
                    {
                        if (bWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        // Reset for each model, so a length, sound or energy rejection of one
                        // model does not carry over to the next.
                        passFlag = false;

                        DS = new sAWchiller();
                        DS.UnitCode = foundUnits[i].Item1;
                        DS.CommercialCode = foundUnits[i].Item2;

                        // Inputs are copied again for each model, so the walk uses the control
                        // values current at that moment.
                        this.Invoke((MethodInvoker)(() => { SetOperatingData(DS); }));    // UI thread safe !

                        if (DS.UnitCode != _thisUnit)
                        {
                            thisUnit = (Selection.air_to_water._Base)selectionAssembly.CreateInstance("Selection.air_to_water." + ConfigHelpers.RemoveTwinSuffix(DS.UnitCode));
                            thisUnit.Init(DS.UnitCode, zentaVio.Generic.eSelectionType.AerBase, DS.CommercialCode);
                            thisUnit.CalculationMode = SelectionCalculationMode.Full;
                            if (hasXP10) thisUnit.hasOptionalXP10 = true;

                            _thisUnit = DS.UnitCode;
                        }

                        // A model whose data cannot be computed is skipped. Unlike a capacity
                        // miss, it does not end the walk.
                        if (thisUnit.GetUnitData(ref DS, true))
                        {
                            zentaVio.Generic.CheckCapacity(DS);

                            // Example: asked 100 with a tolerance item of 10 gives a lower bound
                            // of (int)(100 * 0.9) = 90. A model of 89 sets passFlag and the down
                            // walk stops there.
                            if (
                                Cooling.OutCapacity.InputValue != null && DS.Results.Cooling.ToDo &&
                                DS.Results.Cooling.Capacity < (int)(Cooling.OutCapacity.InputValue.Value * (1.0 - Cooling.OutCapacity.Percentage.SelectedItem / 100.0))
                               )
                                passFlag |= TOBEFIND;

                            if (
                                FreeCooling.OutCapacity.InputValue != null && DS.Results.FreeCooling.ToDo &&
                                DS.Results.FreeCooling.Capacity < (int)(FreeCooling.OutCapacity.InputValue.Value * (1.0 - FreeCooling.OutCapacity.Percentage.SelectedItem / 100.0))
                               )
                                passFlag |= TOBEFIND;

                            if (
                                Heating.OutCapacity.InputValue != null && DS.Results.Heating.ToDo &&
                                DS.Results.Heating.Capacity < (int)(Heating.OutCapacity.InputValue.Value * (1.0 - Heating.OutCapacity.Percentage.SelectedItem / 100.0))
                               )
                                passFlag |= TOBEFIND;

                            // The capacity check comes first and breaks out of the walk. The later
                            // filters only drop this model and do not stop the walk.
                            if (passFlag) break;

                            // Length and sound limits come from the sliders and are read directly
                            // here off the UI thread.
                            if (thisUnit.IsTooLong(LengthCheck.Value)) passFlag = true;

                            // The sound limit applies only to modes that are calculated, and only
                            // when the model has a calculated A-weighted value.
                            if (DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.A_Calculated) != null &&
                                DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.A_Calculated).Power > SoundCheck.Value &&
                                DS.Results.Cooling.ToDo)
                                passFlag = true;

                            // Heating sound is judged separately against the same slider value,
                            // and only when heating is calculated.
                            if (DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.A_Calculated) != null &&
                                DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.A_Calculated).Power > SoundCheck.Value &&
                                DS.Results.Heating.ToDo)
                                passFlag = true;

                            // An empty energy filter means "all". Otherwise the model must carry
                            // the requested seasonal-efficiency flag bit.
                            if (!string.IsNullOrEmpty(energyWhat))
                            {
                                // Example: with "seer-high" requested, a model whose flags carry
                                // only Comfort_LowTemp gives a zero AND with Comfort_HighTemp, so
                                // it is rejected. Models carrying extra flags besides the
                                // requested one still pass.
                                if (energyWhat == "seer-low" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) passFlag = true;
                                if (energyWhat == "seer-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) passFlag = true;
                                if (energyWhat == "sepr-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) passFlag = true;
                            }

                            // A model passing every filter is kept. The down walk appends in
                            // descending order from the hit and the up walk then appends in
                            // ascending order. The grid sorts by code, so this order is not what
                            // the user sees.
                            if (!passFlag)
                            {
                                UnitList.Add(DS);

                                // One progress step per accepted model, on top of the step for the
                                // finished search.
                                bWorker.ReportProgress(++pBarIndex);
                            }
                        }
                    }

                    //***--- 'son' unit, the remained
                    _thisUnit = string.Empty;

                    // Walk towards larger models, starting just after the hit. A model above the
                    // band ends the walk.
                    for (int i = _found + 1; i < foundUnits.Count; i++)
                    {
                        if (bWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }

                        // Same per-model reset as in the down walk.
                        passFlag = false;

                        DS = new sAWchiller();
                        DS.UnitCode = foundUnits[i].Item1;
                        DS.CommercialCode = foundUnits[i].Item2;

                        this.Invoke((MethodInvoker)(() => { SetOperatingData(DS); }));    // UI thread safe !

                        if (DS.UnitCode != _thisUnit)
                        {
                            thisUnit = (Selection.air_to_water._Base)selectionAssembly.CreateInstance("Selection.air_to_water." + ConfigHelpers.RemoveTwinSuffix(DS.UnitCode));
                            thisUnit.Init(DS.UnitCode, zentaVio.Generic.eSelectionType.AerBase, DS.CommercialCode);
                            thisUnit.CalculationMode = SelectionCalculationMode.Full;
                            if (hasXP10) thisUnit.hasOptionalXP10 = true;

                            _thisUnit = DS.UnitCode;
                        }

                        // As in the down walk, a model whose data cannot be computed is skipped
                        // without ending the walk.
                        if (thisUnit.GetUnitData(ref DS, true))
                        {
                            zentaVio.Generic.CheckCapacity(DS);

                            // Example: asked 100 with a tolerance item of 10 gives an upper bound
                            // of (int)(100 * 1.1) = 110, so a model of 111 ends the up walk. Only
                            // the upper bound is tested here, since models above the hit are taken
                            // to be no smaller than it.
                            if (
                                Cooling.OutCapacity.InputValue != null && DS.Results.Cooling.ToDo &&
                                DS.Results.Cooling.Capacity > (int)(Cooling.OutCapacity.InputValue.Value * (1.0 + Cooling.OutCapacity.Percentage.SelectedItem / 100.0))
                               )
                                passFlag |= TOBEFIND;

                            if (
                                FreeCooling.OutCapacity.InputValue != null && DS.Results.FreeCooling.ToDo &&
                                DS.Results.FreeCooling.Capacity > (int)(FreeCooling.OutCapacity.InputValue.Value * (1.0 + FreeCooling.OutCapacity.Percentage.SelectedItem / 100.0))
                               )
                                passFlag |= TOBEFIND;

                            if (
                                Heating.OutCapacity.InputValue != null && DS.Results.Heating.ToDo &&
                                DS.Results.Heating.Capacity > (int)(Heating.OutCapacity.InputValue.Value * (1.0 + Heating.OutCapacity.Percentage.SelectedItem / 100.0))
                               )
                                passFlag |= TOBEFIND;

                            // The first model above the band stops the walk. Because capacities
                            // grow along the list, the later models are not calculated.
                            if (passFlag) break;

                            if (thisUnit.IsTooLong(LengthCheck.Value)) passFlag = true;

                            // These are the same length, sound and energy filters as in the down
                            // walk. They drop the model but let the walk continue.
                            if (DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.A_Calculated) != null &&
                                DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.A_Calculated).Power > SoundCheck.Value &&
                                DS.Results.Cooling.ToDo)
                                passFlag = true;

                            if (DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.A_Calculated) != null &&
                                DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.A_Calculated).Power > SoundCheck.Value &&
                                DS.Results.Heating.ToDo)
                                passFlag = true;

                            if (!string.IsNullOrEmpty(energyWhat))
                            {
                                if (energyWhat == "seer-low" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) passFlag = true;
                                if (energyWhat == "seer-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) passFlag = true;
                                if (energyWhat == "sepr-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) passFlag = true;
                            }

                            if (!passFlag)
                            {
                                UnitList.Add(DS);

                                bWorker.ReportProgress(++pBarIndex);
                            }
                        }
                    }
                }
            }   // End availableUnits
        }
        /// <summary>
        /// Ignores the reported percentage. Every ReportProgress call advances the bar by one
        /// PerformStep.
        /// </summary>
        private void bWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Runs on the UI thread through BackgroundWorker, one step per reported model.
            pBar.PerformStep();
        }
        /// <summary>
        /// The progress dialog is closed in all cases. After a cancel, models already found are
        /// dropped silently, and only an empty list is reported to the user.
        /// </summary>
        private void bWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Both objects are created up front, even though the cancel and empty paths return
            // without showing them.
            var backFrame = new BackPanel();
            var resultsGrid = new BasicGrid();

            // Closing here covers the normal end. After a cancel, the dialog was already closed by
            // cancelAsyncButton_Click or by the worker.
            pBar.Close();

            // Cancelled is true when DoWork set e.Cancel and returned normally, as on a user
            // cancel or when a lone family has no models.
            if (e.Cancelled)
            {
                if (UnitList.Count == 0)
                    MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                // A finished run with nothing accepted ends with a message and no results frame.
                if (UnitList.Count == 0)
                {
                    MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                resultsGrid.Dock = DockStyle.Fill;
                resultsGrid.ScrollBars = ScrollBars.Both;
                resultsGrid.FullRowSelect = true;
                // A double-click opens the detail dialog for the row's model, found through the
                // hidden index column.
                resultsGrid.CellDoubleClick += GridItem_CellDoubleClick;

                // The results frame takes this panel's title and offers only the save button. Its
                // own input container is hidden, since the grid goes into data_container.
                backFrame.Title = Title;
                backFrame.Name = "calc_results";
                backFrame.ShowButtons = BottomButtons.SaveToDisk;
                backFrame.control_container.Visible = false;

                //---
                FillResultsGrid(resultsGrid);

                // A grid that ends up empty is reported with the hand icon, not the exclamation
                // used above.
                if (resultsGrid.Rows.Count == 0)
                {
                    MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                //---
                backFrame.Show(Parent);

                // The grid is added only after the frame is shown. Its selection is then cleared,
                // so no row starts highlighted, and it takes the focus.
                backFrame.data_container.Controls.Add(resultsGrid);
                resultsGrid.ResizeWidth();
                resultsGrid.ClearSelection();
                resultsGrid.Focus();
            }
        }

        //--
        private void GridItem_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks arrive with RowIndex -1 and are ignored.
            if (e.RowIndex < 0) return;
            // Column 0 holds the model's index in UnitList. The grid is sorted by code, so the row
            // index cannot be used to find the model.
            int Uindex = Int32.Parse(((BasicGrid)sender).Rows[e.RowIndex].Cells[0].Value.ToString());

            // The model's own result object from UnitList is handed to the dialog; no copy is made
            // here.
            var openWith = new Calc_OpenWith() { UnitData = UnitList[Uindex] };
            openWith.ShowDialog(this);
        }
        //----------------------------------------------------

        private void Glycols_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // Passing 0 sets both glycol fields to the minimum needed for the new glycol type, and
            // the previous percentage is discarded.
            UpdateGlycolCombos(0);
        }
        /// <summary>
        /// Any watched input re-checks glycol first, using the heating value when the heating
        /// glycol changed and the cooling value otherwise.
        /// </summary>
        private void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
        {
            // A change on any field other than the heating glycol re-applies the cooling glycol
            // percentage, raised if needed to the new minimum. Example: cooling glycol 10 and a
            // minimum of 20 after lowering the outlet temperature set both fields to 20.
            if ((BasicInputRow)sender == Heating.Glycol) UpdateGlycolCombos(Heating.Glycol.InputValue.Value);
            else UpdateGlycolCombos(Cooling.Glycol.InputValue.Value);

            // Wet bulb is recalculated only while heating is visible. With the box hidden, its
            // value is left as it was.
            if (Heating.Visible)
            {
                // The wet-bulb field follows the heating dry-bulb air temperature.
                if (sender == Heating.AirTemperature) Heating.AirTemperatureWB.InputValue = Calculator.CalculateWetBulbAirTemperature((double)Heating.AirTemperature.InputValue);
            }

            // Cooling needs water in above water out. The error is raised on the edited field if
            // it already shows one, else on its partner. This way the pair clears together once it
            // is consistent again.
            if ((BasicInputRow)sender == Cooling.WaterInTemperature)
            {
                // Cooling example: in 10 and out 12 gives SwitchError true. When the inlet is
                // edited and shows no error, the outlet gets InputError. Setting the inlet to 14
                // later clears that outlet error the same way.
                bool SwitchError = Cooling.WaterInTemperature.InputValue <= Cooling.WaterOutTemperature.InputValue;

                if (Cooling.WaterInTemperature.HasError)
                    Cooling.WaterInTemperature.RaiseError(SwitchError ? BasicInputRow.Errors.InputError : BasicInputRow.Errors.NoError);
                else
                    Cooling.WaterOutTemperature.RaiseError(SwitchError ? BasicInputRow.Errors.InputError : BasicInputRow.Errors.NoError);
            }

            if ((BasicInputRow)sender == Cooling.WaterOutTemperature)
            {
                bool SwitchError = Cooling.WaterInTemperature.InputValue <= Cooling.WaterOutTemperature.InputValue;

                if (Cooling.WaterOutTemperature.HasError)
                    Cooling.WaterOutTemperature.RaiseError(SwitchError ? BasicInputRow.Errors.InputError : BasicInputRow.Errors.NoError);
                else
                    Cooling.WaterInTemperature.RaiseError(SwitchError ? BasicInputRow.Errors.InputError : BasicInputRow.Errors.NoError);
            }

            // Heating needs water in below water out, with the same error hand-off between the
            // pair.
            if ((BasicInputRow)sender == Heating.WaterInTemperature)
            {
                // Heating example: in 45 and out 40 gives SwitchError true. Equal values also
                // count as an error, as they do for cooling.
                bool SwitchError = Heating.WaterInTemperature.InputValue >= Heating.WaterOutTemperature.InputValue;

                if (Heating.WaterInTemperature.HasError)
                    Heating.WaterInTemperature.RaiseError(SwitchError ? BasicInputRow.Errors.InputError : BasicInputRow.Errors.NoError);
                else
                    Heating.WaterOutTemperature.RaiseError(SwitchError ? BasicInputRow.Errors.InputError : BasicInputRow.Errors.NoError);
            }

            if ((BasicInputRow)sender == Heating.WaterOutTemperature)
            {
                bool SwitchError = Heating.WaterInTemperature.InputValue >= Heating.WaterOutTemperature.InputValue;

                if (Heating.WaterOutTemperature.HasError)
                    Heating.WaterOutTemperature.RaiseError(SwitchError ? BasicInputRow.Errors.InputError : BasicInputRow.Errors.NoError);
                else
                    Heating.WaterInTemperature.RaiseError(SwitchError ? BasicInputRow.Errors.InputError : BasicInputRow.Errors.NoError);
            }
        }

        //--
        private void UpdateGlycolCombos(double newValue)
        {
            double MinimumGlycolByWater = 0, MinimumGlycolByAir = 0;

            var gType = GlycolType.EthilenicGlycol;
            if (Glycol.SelectedIndex == 1) gType = GlycolType.PropilenicGlycol;

            // Both minimums come from cooling inputs only, even when the heating glycol changed:
            // the cooling water outlet and the lowest air temperature.
            MinimumGlycolByWater = glycolData.GetMinimumGlycolByWater((double)Cooling.WaterOutTemperature.InputValue, gType);
            MinimumGlycolByAir = glycolData.GetMinimumGlycolByAir((double)Cooling.LowAirTemperature.InputValue, gType);

            // The value is raised to the larger of the two minimums and never lowered. Example:
            // asking 10 with minimums of 20 by water and 25 by air gives 25.
            if (newValue < MinimumGlycolByWater) newValue = MinimumGlycolByWater;
            if (newValue < MinimumGlycolByAir) newValue = MinimumGlycolByAir;

            // Both boxes receive the same percentage, which is why SetOperatingData can fall back
            // to the cooling value for heating.
            Cooling.Glycol.InputValue = newValue;
            Heating.Glycol.InputValue = newValue;
        }
        /// <summary>
        /// Switches units for every input field. An unknown system returns before any field is
        /// touched. HeightASL is set up again with its range in the new length unit and keeps the
        /// value it holds.
        /// </summary>
        private void UpdateMeasureSystem()
        {
            switch (mSystem)
            {
                case zentaVio.Generic.MeasureSystems.International:
                    mSystem_converter.SetInternationalSystem();
                    break;

                case zentaVio.Generic.MeasureSystems.UserDefined:
                    // The user system replaces the converter with a copy of the user's (a value),
                    // while the other systems reconfigure the screen's own converter.
                    mSystem_converter = zentaVio.MySession.Current.UserSystem;
                    break;

                case zentaVio.Generic.MeasureSystems.Imperial:
                    mSystem_converter.SetImperialSystem();
                    break;

                case zentaVio.Generic.MeasureSystems.AldenexSystem:
                    mSystem_converter.SetAldenexSystem();
                    break;

                default:
                    return;

            }

            // Every unit-bearing field gets the new system. Glycol fields are percentages and are
            // not switched, and neither are the sliders.
            Cooling.AirTemperature.MeasureSystem = mSystem;

            Cooling.WaterInTemperature.MeasureSystem = mSystem;
            Cooling.WaterOutTemperature.MeasureSystem = mSystem;
            Cooling.WaterFlow.MeasureSystem = mSystem;
            Cooling.Fouling.MeasureSystem = mSystem;

            // The length test uses the converter as just updated by the switch, so it must follow
            // the switch.
            if (mSystem_converter.IsMetricLength())
                Cooling.HeightASL.Setup(Cooling.HeightASL.InputValue, 0, 2000, Common.Usymb[(int)Common.ForceUnits.m]);
            else
                Cooling.HeightASL.Setup(Cooling.HeightASL.InputValue, 0, 6561, Common.Usymb[(int)Common.ForceUnits.foot]);

            Cooling.LowAirTemperature.MeasureSystem = mSystem;
            Cooling.OutCapacity.MeasureSystem = mSystem;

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
        }
        /// <summary>
        /// Copies the current inputs into a result object. Cooling is always marked to calculate.
        /// Free cooling and heating are marked only while their boxes are visible, so box
        /// visibility decides which modes are checked in the search.
        /// </summary>
        private void SetOperatingData(sAWchiller unitDS)
        {
            GlycolType gType = GlycolType.EthilenicGlycol;
            if (Glycol.SelectedIndex == 1) gType = GlycolType.PropilenicGlycol;

            // Without the standard-compliance toggle, results use the unit's specific data rule.
            if (compliantWithEN14511.Checked)
                unitDS.CalculationRule = zentaVio.MySession.Current.whichEN14511;
            else
                unitDS.CalculationRule = Aldenex.ChillerSelector.Calculator.CalculationRules.SpecificData;

            unitDS.Results.SoundPressureDistance = 0;   // do not give this on DS

            unitDS.Results.FanRequestedAvailablePressure = 0;

            // Each mode gets a new results data object, so nothing from a previous model or run
            // remains in it.
            unitDS.Results.Cooling = new AirToWaterResults.Data();
            unitDS.Results.Cooling.ToDo = true;
            if (Cooling.Visible)
            {
                // The nullable inputs are cast to double. The water-in and water-out pair read
                // here is the one that BIR_ValueChanged validates.
                unitDS.Results.Cooling.AirExchanger.DryTemperature = (double)Cooling.AirTemperature.InputValue;
                unitDS.Results.Cooling.WaterExchanger.InletTemperature = (double)Cooling.WaterInTemperature.InputValue;
                unitDS.Results.Cooling.WaterExchanger.OutletTemperature = (double)Cooling.WaterOutTemperature.InputValue;
                // The cooling thermal step is inlet minus outlet. Example: 12 in and 7 out gives
                // 5. The validation in BIR_ValueChanged keeps inlet above outlet.
                unitDS.Results.Cooling.WaterExchanger.ThermalStep = (double)Cooling.WaterInTemperature.InputValue - (double)Cooling.WaterOutTemperature.InputValue;
                unitDS.Results.Cooling.WaterExchanger.Flow_no_glycol = (int)Cooling.WaterFlow.InputValue;
                unitDS.Results.Cooling.WaterExchanger.GlycolType = gType;
                // The glycol percentage is truncated to int, so 22.8 becomes 22.
                unitDS.Results.Cooling.WaterExchanger.Glycol = (int)Cooling.Glycol.InputValue;
                unitDS.Results.Cooling.WaterExchanger.Fouling = (double)Cooling.Fouling.InputValue;
                // The calculation works in metres, so a height typed in feet is converted first.
                if (mSystem_converter.IsMetricLength())
                    unitDS.Results.HeightASL = (double)Cooling.HeightASL.InputValue;
                else
                    unitDS.Results.HeightASL = zentaVio.Generic.ConvertTo((double)Cooling.HeightASL.InputValue, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter).FullValue;
                unitDS.Results.LowAirTemperature = (double)Cooling.LowAirTemperature.InputValue;

                // For cooling, only index 1 selects the pressure-drop method. Any other index,
                // including 2, leaves it unused, while heating below also maps index 2.
                if (Cooling.CalculationMethod.SelectedIndex == 1)
                    unitDS.Results.Cooling.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.PressureDrops;
                else
                    unitDS.Results.Cooling.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.NotUsed;

                // Capacity_Asked stays at its default when no capacity was typed. The tolerance is
                // copied in any case.
                if (Cooling.OutCapacity.InputValue != null)
                    unitDS.Results.Cooling.Capacity_Asked = (int)Cooling.OutCapacity.InputValue;

                unitDS.Results.Cooling.Capacity_Asked_Tolerance = Cooling.OutCapacity.Percentage.SelectedItem;
            }

            unitDS.Results.FreeCooling = new AirToWaterResults.Data();
            unitDS.Results.FreeCooling.ToDo = FreeCooling.Visible;
            if (unitDS.Results.FreeCooling.ToDo)
            {
                unitDS.Results.FreeCooling.AirExchanger.DryTemperature = (double)FreeCooling.AirTemperature.InputValue;
                unitDS.Results.FreeCooling.WaterExchanger.GlycolType = gType;
                // Free cooling has no glycol input of its own and reuses the cooling glycol.
                unitDS.Results.FreeCooling.WaterExchanger.Glycol = unitDS.Results.Cooling.WaterExchanger.Glycol;

                if (FreeCooling.OutCapacity.InputValue != null)
                    unitDS.Results.FreeCooling.Capacity_Asked = (int)FreeCooling.OutCapacity.InputValue;

                unitDS.Results.FreeCooling.Capacity_Asked_Tolerance = FreeCooling.OutCapacity.Percentage.SelectedItem;
            }

            unitDS.Results.Heating = new AirToWaterResults.Data();
            unitDS.Results.Heating.ToDo = Heating.Visible;
            if (unitDS.Results.Heating.ToDo)
            {
                unitDS.Results.Heating.AirExchanger.DryTemperature = (double)Heating.AirTemperature.InputValue;
                // The heating wet-bulb temperature goes to the air exchanger together with the
                // dry-bulb value.
                unitDS.Results.Heating.AirExchanger.WetTemperature = (double)Heating.AirTemperatureWB.InputValue;
                unitDS.Results.Heating.WaterExchanger.InletTemperature = (double)Heating.WaterInTemperature.InputValue;
                unitDS.Results.Heating.WaterExchanger.OutletTemperature = (double)Heating.WaterOutTemperature.InputValue;
                // Heating step is outlet minus inlet, the opposite of cooling. Example: 40 in and
                // 45 out gives 5.
                unitDS.Results.Heating.WaterExchanger.ThermalStep = (double)Heating.WaterOutTemperature.InputValue - (double)Heating.WaterInTemperature.InputValue;
                unitDS.Results.Heating.WaterExchanger.Flow_no_glycol = (int)Heating.WaterFlow.InputValue;
                unitDS.Results.Heating.WaterExchanger.GlycolType = gType;
                // While the heating glycol field is disabled, the cooling value is used.
                if (Heating.Glycol.Enabled)
                    unitDS.Results.Heating.WaterExchanger.Glycol = (int)Heating.Glycol.InputValue;
                else unitDS.Results.Heating.WaterExchanger.Glycol = (int)Cooling.Glycol.InputValue;
                unitDS.Results.Heating.WaterExchanger.Fouling = (double)Heating.Fouling.InputValue;

                // Heating offers three methods: index 1 gives pressure drops, index 2 gives plate
                // exchanger, and anything else gives not used.
                if (Heating.CalculationMethod.SelectedIndex == 1)
                    unitDS.Results.Heating.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.PressureDrops;
                else if (Heating.CalculationMethod.SelectedIndex == 2)
                    unitDS.Results.Heating.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.PlateExchanger;
                else
                    unitDS.Results.Heating.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.NotUsed;

                if (Heating.OutCapacity.InputValue != null)
                    unitDS.Results.Heating.Capacity_Asked = (int)Heating.OutCapacity.InputValue;

                unitDS.Results.Heating.Capacity_Asked_Tolerance = Heating.OutCapacity.Percentage.SelectedItem;
            }
        }
        /// <summary>
        /// Runs on the UI thread. Replaces foundUnits with the models of one family that match the
        /// requested version toggles and operating data, and resets the progress bar for that
        /// family.
        /// </summary>
        private void GetUnitList(string unit_code)
        {
            // A throwaway result object carries the current inputs to GetAvailableUnits, which
            // receives it together with the requested options.
            var unitDS = new sAWchiller();

            SetOperatingData(unitDS);
            // Cleared before the selectability check, so an unselectable family leaves the list
            // empty.
            foundUnits.Clear();

            // At least one version must be requested, so with every toggle off, standard is
            // switched back on before searching.
            if (!toggle_standard.Checked & !toggle_highEfficiency.Checked & !toggle_standardLownoise.Checked & !toggle_highEfficiencyLownoise.Checked)
                toggle_standard.Checked = true;

            // Example: a heat pump with standard and high efficiency on gives air_heatpump,
            // version-standard and version-highefficiency.
            var reqOpts = new List<string>();
            reqOpts.Add(calc_UnitModel.SelectedValue.ToString());

            if (toggle_standard.Checked) reqOpts.Add("version-standard");
            if (toggle_highEfficiency.Checked) reqOpts.Add("version-highefficiency");
            if (toggle_standardLownoise.Checked) reqOpts.Add("version-lownoise-standard");
            if (toggle_highEfficiencyLownoise.Checked) reqOpts.Add("version-lownoise-highefficiency");

            // Families that are not selectable are skipped and leave foundUnits empty.
            if (zentaVio.Generic.IsSelectable(unit_code))
            {
                var unit = (Selection.air_to_water._Base)typeof(zentaVio.Generic).Assembly.CreateInstance("Selection.air_to_water." + ConfigHelpers.RemoveTwinSuffix(unit_code));
                // The family calculator is initialised with the unit code as given, twin suffix
                // included, and with no commercial code.
                unit.Init(unit_code, zentaVio.Generic.eSelectionType.AerBase, null);

                if (unit != null) foundUnits.AddRange(unit.GetAvailableUnits(reqOpts, unitDS));
            }

            // Runs through Invoke on the UI thread, so the dialog can be updated directly. The
            // maximum becomes the number of models in this family.
            pBar.Value = 1;
            pBar.Maximum = foundUnits.Count;
            pBar.ShowIndexes = true;
            pBar.IsMarquee = true;
            pBar.Message = zentaVio.Generic.GetUnitFullName(unit_code) + ": " + valnoLio.LocMain.SelectionCalc_phase2;
        }
        /// <summary>
        /// Runs on the UI thread, called through Invoke from the worker. It reads combo values and
        /// calls SetOperatingData, which reads controls. Returns the catalogue rows matching the
        /// filters, or null/empty when nothing matches.
        /// </summary>
        private DataTable CheckUnitFeature()
        {
            var unitDS = new sAWchiller();
            var featureChecked = new List<string>();

            // Number of filters that contribute symbols. The SQL requires a unit to match exactly
            // this many symbol rows.
            int nchecked = 0;
            // capAsk is the upper end of the capacity band and capAskTo the lower end.
            int capAsk = 0, capAskTo = 0;
            string firstPath = string.Empty;
            // Holds the capacity clause, which is appended after the base filter.
            string searchFilter = string.Empty;

            // Operating data is filled first because the capacity band below is taken from unitDS
            // rather than straight from the controls.
            SetOperatingData(unitDS);

            // The five combo values are checked in order. The energy combo is not part of the
            // query.
            foreach (string opt in new string[] 
                                    { 
                                        calc_UnitModel.SelectedValue.ToString(),
                                        calc_UnitCompressor.SelectedValue.ToString(),
                                        calc_UnitGas.SelectedValue.ToString(),
                                        calc_UnitExchanger.SelectedValue.ToString(),
                                        calc_UnitFan.SelectedValue.ToString()
                                    })
            {
                // An empty value is the "all" entry of a combo. It adds no symbol and does not
                // raise nchecked, so that filter is not applied.
                if (string.IsNullOrEmpty(opt)) continue;

                // Example: a cooling chiller with a scroll compressor and every other combo on all
                // gives mode-cooling-only and compressor-scroll, with nchecked 2.
                switch (opt)
                {
                    case "air_chiller":
                        featureChecked.Add("mode-cooling-only"); nchecked++;
                        break;

                    case "air_heatpump":
                        featureChecked.Add("mode-cooling-and-heating"); nchecked++;
                        break;

                    case "air_freecooling":
                        featureChecked.Add("mode-free-cooling"); nchecked++;
                        break;

                    case "air_multifunction_2pipes":
                    case "air_multifunction_4pipes":
                        featureChecked.Add("mode-polyvalent"); nchecked++;
                        break;

                    case "plate-exchanger":
                        featureChecked.Add("exchanger-plate"); nchecked++;
                        break;

                    case "shell-and-tube-exchanger":
                        featureChecked.Add("exchanger-shell-and-tube"); nchecked++;
                        break;

                    case "partial-recovery":
                    case "total-recovery":
                        featureChecked.Add("exchanger-heat-recovery"); nchecked++;
                        break;

                    case "axial-fan":
                        // All four axial variants are accepted here. The finer split is not done
                        // in the query but left to the foundUnits list.
                        featureChecked.AddRange(new string[] { "fan-axial", "fan-axial-inverter", "fan-ecfan", "fan-ecfan-inverter" }); nchecked++;   // do not judge in query, within foundUnits list
                        break;

                    case "centrifugal-fan":
                        featureChecked.AddRange(new string[] { "fan-centrifugal", "fan-centrifugal-inverter" }); nchecked++;
                        break;

                    case "plug-fan":
                        featureChecked.AddRange(new string[] { "fan-plugfan", "fan-plugfan-inverter" }); nchecked++;
                        break;

                    case "scroll-compressor":
                        featureChecked.Add("compressor-scroll"); nchecked++;
                        break;

                    case "screw-compressor":
                        // Screw accepts both single and twin screw symbols, but it still counts as
                        // one requested feature.
                        featureChecked.AddRange(new string[] { "compressor-screw", "compressor-twin-screw" }); nchecked++;
                        break;

                    case "rotary-compressor":
                        featureChecked.Add("compressor-rotary"); nchecked++;
                        break;

                    case "inverter-compressor":
                        // The inverter filter accepts every inverter compressor family, plus plain
                        // centrifugal.
                        featureChecked.AddRange(new string[] { "compressor-centrifugal-inverter", "compressor-rotary-inverter", "compressor-screw-inverter", "compressor-scroll-inverter", "compressor-twin-screw-inverter", "compressor-centrifugal" });
                        nchecked++;
                        break;

                    case "gas-R1234ze":
                    case "gas-R407C":
                    case "gas-R410A":
                    case "gas-R134a":
                    case "gas-R454B":
                    case "gas-R513A":
                    case "gas-R515B":
                    case "gas-R290":
                    case "gas-R22":
                    case "gas-R32":
                        // Refrigerant values are stored under the same symbol code that the combo
                        // uses, so they pass through unchanged.
                        featureChecked.Add(opt); nchecked++;
                        break;

                    case "water-pump":
                        featureChecked.Add("exchanger-pump"); nchecked++;
                        break;

                    case "water-tank":
                        featureChecked.Add("exchanger-tank"); nchecked++;
                        break;
                }
            }

            // Only a cooling request with a positive asked capacity adds a band clause, so an
            // empty capacity leaves families unfiltered by size. The + 0 in the clause makes
            // SQLite compare the catalogue limit as a number.
            if (unitDS.Results.Cooling.ToDo && unitDS.Results.Cooling.Capacity_Asked > 0)
            {
                // Example: asked 100 with a tolerance of 10 gives capAsk 110 and capAskTo 90. With
                // a leaving water of 3, the upper end becomes 220.
                capAsk = (int)(unitDS.Results.Cooling.Capacity_Asked * (1 + unitDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0));

                capAskTo = (int)(unitDS.Results.Cooling.Capacity_Asked * (1 - unitDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0));
                // Below 4 degrees leaving water, the upper bound is doubled before the query runs.
                // This keeps units whose catalogue range would otherwise exclude them at these
                // conditions. The band is widened only upwards.
                if (unitDS.Results.Cooling.WaterExchanger.OutletTemperature < 4) capAsk *= 2; // see requisite in read-me

                // Build the capacity band as SQL. The upper bound (asked plus tolerance) must
                // reach at least a unit's lower catalogue limit, and the lower bound (asked minus
                // tolerance) must not pass its upper limit. A NULL upper limit means the unit
                // range is open-ended, so that side always passes.
                searchFilter += string.Format(
@" AND ({0} >= Unit1_from + 0 AND CASE WHEN Unit1_to IS NULL THEN 1 = 1 ELSE {1} <= Unit1_to + 0 END)",
                    capAsk,
                    capAskTo);
            }
            if (unitDS.Results.Heating.ToDo && unitDS.Results.Heating.Capacity_Asked > 0)
            {
                // Heating uses the Unit2 limits and the same tolerance formula, with no widening
                // for cold water.
                capAsk = (int)(unitDS.Results.Heating.Capacity_Asked * (1 + unitDS.Results.Heating.Capacity_Asked_Tolerance / 100.0));

                capAskTo = (int)(unitDS.Results.Heating.Capacity_Asked * (1 - unitDS.Results.Heating.Capacity_Asked_Tolerance / 100.0));

                searchFilter = string.Format(
@" AND ({0} >= Unit2_from + 0 AND CASE WHEN Unit2_to IS NULL THEN 1 = 1 ELSE {1} <= Unit2_to + 0 END)",
                    capAsk,
                    capAskTo);
            }

            // Assemble the full search filter. A unit must be in the current catalogue, not
            // obsolete, of the selected sub type, and own exactly nchecked rows among the
            // requested symbols. Every quoted value has single quotes doubled so it stays inside
            // its SQL literal. The capacity clause built above is appended at the end, so it must
            // start with " AND ".
            searchFilter = string.Format(
@"Code IN (SELECT Code FROM CatalogsUnits WHERE Catalog = '{0}') AND isObsolete = 0 AND SubType = '{1}' AND " +
            "Code IN " +
            "(SELECT unitCode FROM SymbolsXRef WHERE symbolCode in ({2}) " +
            "GROUP BY unitCode " +
            "HAVING count(*) = {3}) ",
                (zentaVio.Generic.CountryInfo.Catalog ?? string.Empty).Replace("'", "''"),
                calc_UnitModel.SelectedValue.ToString().Replace("'", "''"),
                string.Join(", ", featureChecked.Select(e => "'" + e.Replace("'", "''") + "'").ToArray()),
                nchecked) +
                searchFilter;

            // GetCatalogData runs the named search with the filter, and the table is returned
            // unchanged to the worker.
            return zentaVio.Generic.GetCatalogData("SEARCH_UNITS", searchFilter);
        }
        /// <summary>
        /// Builds columns and then rows. For every cell, one value, one colour and one tooltip
        /// message are pushed onto three parallel lists. The three lists must stay the same length
        /// and follow column order, including the "-" placeholders for modes that are not
        /// calculated.
        /// </summary>
        private void FillResultsGrid(BasicGrid rGrid)
        {
            string strIndex;

            List<string> strValues = new List<string>();
            List<Color> fColor = new List<Color>();
            List<string> nwsMsg = new List<string>();
            // Layout is suspended while columns and rows are added, and it is resumed at the end
            // after the sort.
            rGrid.SuspendLayout();

            //-----
            rGrid.AddTextColumn("index", "", "", StringAlignment.Near, Color.White, Color.Black);
            // Hidden index column, read back by the double-click handler.
            rGrid.Columns[0].Visible = false;

            // The code column stays frozen, so it remains visible while scrolling sideways. It is
            // also the column the grid is sorted on.
            rGrid.AddTextColumn("Code", valnoLio.Selection.calc_UnitModel, null, StringAlignment.Near, Color.White, Color.Black, true);  // Also "index" column is there
            rGrid.Columns[1].Frozen = true;

            // The price-index column exists for every user but shows only when the user's
            // ShowIndexes is on. Otherwise its cells are filled empty.
            rGrid.AddTextColumn("Nindex", valnoLio.Selection.IndexNumber, "#", Color.White, Color.Black, true);
            rGrid.Columns[2].Visible = zentaVio.MySession.Current.User.ShowIndexes;

            // The unit symbol is taken by converting 1.0 from the base length to the current
            // length, and only its UnitSymbol is used.
            rGrid.AddTextColumn("dim_A", valnoLio.GeneralData.Dimension_A, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
            rGrid.AddTextColumn("dim_B", valnoLio.GeneralData.Dimension_B, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
            rGrid.AddTextColumn("dim_C", valnoLio.GeneralData.Dimension_C, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);

            // The three yes/no energy columns exist only for the European catalogue, and each row
            // adds matching cells under the same test.
            if (zentaVio.Generic.CountryInfo.IsEuropeanCatalog())
            {
                rGrid.AddTextColumn("seer_low", "SEER 12/7", string.Empty, Color.White, Color.Black, true);
                rGrid.AddTextColumn("seer_high", "SEER 23/18", string.Empty, Color.White, Color.Black, true);
                rGrid.AddTextColumn("sepr_high", "SEPR 12/7", string.Empty, Color.White, Color.Black, true);
            }

            //-----
            Color fixColor = rGrid.PresetColor(BasicGrid.ColorPresets.Green);

            // Cooling columns are green, and the free-cooling and heating groups below switch
            // fixColor to blue and red. fixColor is then reused for the row colour.
            rGrid.AddTextColumn("coolingSoundPower", valnoLio.Selection.SoundPower, Common.Usymb[(int)Common.ForceUnits.dBA], fixColor, Color.Black, true);
            rGrid.AddTextColumn("coolingPt", valnoLio.Selection.CapacityPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).UnitSymbol, fixColor, Color.Black, true);
            rGrid.AddTextColumn("coolingPtDiff", valnoLio.Selection.ValueDeviation, Common.Usymb[(int)Common.ForceUnits.Percentage], fixColor, Color.Black, true);  // % symbol
            rGrid.AddTextColumn("coolingPa", valnoLio.Selection.AbsorbedPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).UnitSymbol, fixColor, Color.Black, true);
            rGrid.AddTextColumn("coolingEf", valnoLio.Selection.EER, Common.Usymb[(int)Common.ForceUnits.W_W], fixColor, Color.Black, true);
            rGrid.AddTextColumn("coolingWi", valnoLio.Selection.tempWaterIn, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, fixColor, Color.Black);
            rGrid.AddTextColumn("coolingWo", valnoLio.Selection.tempWaterOut, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, fixColor, Color.Black);
            rGrid.AddTextColumn("coolingQw", valnoLio.Selection.WaterFlow, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, fixColor, Color.Black);
            rGrid.AddTextColumn("coolingDp", valnoLio.Selection.WaterPressureDrops, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, fixColor, Color.Black);

            // Column groups follow isFreeCooling and isHeatPump, the same flags used when filling
            // rows, so headers and cells stay aligned.
            if (isFreeCooling)
            {
                fixColor = rGrid.PresetColor(BasicGrid.ColorPresets.Blue);

                rGrid.AddTextColumn("freecoolingPt", valnoLio.Selection.CapacityPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).UnitSymbol, fixColor, Color.Black, true);
                rGrid.AddTextColumn("freecoolingPtDiff", valnoLio.Selection.ValueDeviation, Common.Usymb[(int)Common.ForceUnits.Percentage], fixColor, Color.Black, true);  // % symbol
                rGrid.AddTextColumn("freecoolingPa", valnoLio.Selection.AbsorbedPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).UnitSymbol, fixColor, Color.Black, true);
                rGrid.AddTextColumn("freecoolingEf", valnoLio.Selection.EER, Common.Usymb[(int)Common.ForceUnits.W_W], fixColor, Color.Black, true);
                rGrid.AddTextColumn("freecoolingWi", valnoLio.Selection.tempWaterIn, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, fixColor, Color.Black);
                rGrid.AddTextColumn("freecoolingWo", valnoLio.Selection.tempWaterOut, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, fixColor, Color.Black);
                rGrid.AddTextColumn("freecoolingQw", valnoLio.Selection.WaterFlow, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, fixColor, Color.Black);
                rGrid.AddTextColumn("freecoolingDp", valnoLio.Selection.WaterPressureDrops, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, fixColor, Color.Black);
            }

            if (isHeatPump)
            {
                fixColor = rGrid.PresetColor(BasicGrid.ColorPresets.Red);

                rGrid.AddTextColumn("heatingSoundPower", valnoLio.Selection.SoundPower, Common.Usymb[(int)Common.ForceUnits.dBA], fixColor, Color.Black, true);
                rGrid.AddTextColumn("heatingPt", valnoLio.Selection.CapacityPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).UnitSymbol, fixColor, Color.Black, true);
                rGrid.AddTextColumn("heatingPtDiff", valnoLio.Selection.ValueDeviation, Common.Usymb[(int)Common.ForceUnits.Percentage], fixColor, Color.Black, true);  // % symbol
                rGrid.AddTextColumn("heatingPa", valnoLio.Selection.AbsorbedPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).UnitSymbol, fixColor, Color.Black, true);
                rGrid.AddTextColumn("heatingEf", valnoLio.Selection.COP, Common.Usymb[(int)Common.ForceUnits.W_W], fixColor, Color.Black, true);
                rGrid.AddTextColumn("heatingWi", valnoLio.Selection.tempWaterIn, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, fixColor, Color.Black);
                rGrid.AddTextColumn("heatingWo", valnoLio.Selection.tempWaterOut, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, fixColor, Color.Black);
                rGrid.AddTextColumn("heatingQw", valnoLio.Selection.WaterFlow, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, fixColor, Color.Black);
                rGrid.AddTextColumn("heatingDp", valnoLio.Selection.WaterPressureDrops, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, fixColor, Color.Black);
            }

            //----- fill rows
            foreach (sAWchiller thisUnit in UnitList)
            {
                strValues.Clear();
                fColor.Clear();
                nwsMsg.Clear();

                // A model with messages gets the error colour on all its plain cells, and capacity
                // statuses are not shown for it.
                fixColor = thisUnit.Messages.Count == 0 ? Color.White : Common.GetResultColor(AttributeResult.Error);

                // IndexOf finds the first equal entry. Each entry is a separate object added once,
                // so this returns the model's own position.
                strValues.Add((UnitList.IndexOf(thisUnit)).ToString());
                fColor.Add(fixColor);
                nwsMsg.Add(string.Empty);

                // Commercial code. For models with messages, the error texts go into this cell's
                // tooltip.
                strValues.Add(thisUnit.CommercialCode);
                fColor.Add(fixColor);
                if (thisUnit.Messages.Count == 0)
                    nwsMsg.Add(string.Empty);
                else
                    nwsMsg.AddRange(Common.GetErrorText(thisUnit.Messages, null, true, true));

                strIndex = string.Empty;
                if (zentaVio.MySession.Current.User.ShowIndexes)
                {
                    // The price setting picks the Italian or the foreign index. A zero index is
                    // shown as "-".
                    if (Settings.Prices.Which == zentaVio.Generic.IndexNumbers.Italy)
                        strIndex = thisUnit.rateItaly == 0 ? "-" : thisUnit.rateItaly.ToString();
                    else
                        strIndex = thisUnit.rateForeign == 0 ? "-" : thisUnit.rateForeign.ToString();
                }

                strValues.Add(strIndex);

                // For models with messages, the index cell keeps the error colour. Otherwise a
                // missing index gets the error colour and the partial-index alert, while a present
                // or hidden index stays white.
                if (thisUnit.Messages.Count > 0)
                {
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);
                }
                else
                {
                    if (strIndex == "-")
                    {
                        fColor.Add(Common.GetResultColor(AttributeResult.Error));
                        nwsMsg.Add(valnoLio.Selection.alert_PartialRateIndex);
                    }
                    else
                    {
                        fColor.Add(Color.White);
                        nwsMsg.Add(string.Empty);
                    }
                }

                // Dimensions are converted from the base length, and a zero or negative value
                // shows as "-". B and C below follow the same rule.
                if (thisUnit.GeneralData.Dimensions.A > 0)
                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.GeneralData.Dimensions.A, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
                else
                    strValues.Add("-");
                fColor.Add(fixColor);
                nwsMsg.Add(string.Empty);

                if (thisUnit.GeneralData.Dimensions.B > 0)
                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.GeneralData.Dimensions.B, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
                else
                    strValues.Add("-");
                fColor.Add(fixColor);
                nwsMsg.Add(string.Empty);

                if (thisUnit.GeneralData.Dimensions.C > 0)
                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.GeneralData.Dimensions.C, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
                else
                    strValues.Add("-");
                fColor.Add(fixColor);
                nwsMsg.Add(string.Empty);

                if (zentaVio.Generic.CountryInfo.IsEuropeanCatalog())
                {
                    // Each flag is tested by masking. Example: flags holding both comfort bits
                    // give Yes, Yes and No for the three columns, coloured OK, OK and Error.
                    bool comfortLowTemp = ((thisUnit.EnergyData.EnergyApplications &
                                   Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp);

                    strValues.Add(comfortLowTemp ? valnoLio.LocMain.button_Yes : valnoLio.LocMain.button_No);
                    fColor.Add(Common.GetResultColor(comfortLowTemp ? AttributeResult.OK : AttributeResult.Error));
                    nwsMsg.Add(string.Empty);

                    bool comfortHighTemp = ((thisUnit.EnergyData.EnergyApplications &
                                   Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp);

                    strValues.Add(comfortHighTemp ? valnoLio.LocMain.button_Yes : valnoLio.LocMain.button_No);
                    fColor.Add(Common.GetResultColor(comfortHighTemp ? AttributeResult.OK : AttributeResult.Error));
                    nwsMsg.Add(string.Empty);

                    bool processHighTemp = ((thisUnit.EnergyData.EnergyApplications &
                                   Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp);

                    strValues.Add(processHighTemp ? valnoLio.LocMain.button_Yes : valnoLio.LocMain.button_No);
                    fColor.Add(Common.GetResultColor(processHighTemp ? AttributeResult.OK : AttributeResult.Error));
                    nwsMsg.Add(string.Empty);
                }

                if (thisUnit.Results.Cooling.ToDo)
                {
                    // Sound power shows with two decimals. It shows "-" when there is no
                    // calculated A-weighted value or the value is not above zero.
                    if (thisUnit.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.A_Calculated) != null &&
                        thisUnit.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.A_Calculated).Power > 0)
                        strValues.Add(thisUnit.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.A_Calculated).Power.ToString("0.00"));
                    else
                        strValues.Add("-");

                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    // Capacity status colour is skipped when the asked capacity is exactly zero.
                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.Cooling.Capacity, zentaVio.Generic.AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).ToString());

                    // An empty capacity compares false against 0 under lifted nullable comparison,
                    // so it takes the status branch. Only an explicit 0 uses the plain colour.
                    if (Cooling.OutCapacity.InputValue == 0)
                    {
                        fColor.Add(fixColor);
                        nwsMsg.Add(string.Empty);
                    }
                    else
                    {
                        fColor.Add(thisUnit.Messages.Count == 0 ? Common.GetResultColor(thisUnit.Results.Cooling.Capacity_Status) : fixColor);
                        nwsMsg.Add(thisUnit.Messages.Count == 0 ? Common.GetResultName(thisUnit.Results.Cooling.Capacity_Status) : string.Empty);
                    }

                    // The deviation needs an asked capacity. Without one, the cell shows "-".
                    if (Cooling.OutCapacity.InputValue == null)
                    {
                        strValues.Add("-");
                        fColor.Add(fixColor);
                        nwsMsg.Add(string.Empty);
                    }
                    else
                    {
                        // Deviation from the asked capacity in whole percent, with negative
                        // meaning short. Example: 95 against 100 asked gives -5, and 112 against
                        // 100 gives 12.
                        int Spercent = -1 * (100 - (int)Math.Round((double)thisUnit.Results.Cooling.Capacity * 100 / thisUnit.Results.Cooling.Capacity_Asked, 0));

                        strValues.Add(Spercent.ToString());
                        fColor.Add(thisUnit.Messages.Count == 0 ? Common.GetResultColor(thisUnit.Results.Cooling.Capacity_Status) : fixColor);
                        nwsMsg.Add(thisUnit.Messages.Count == 0 ? Common.GetResultName(thisUnit.Results.Cooling.Capacity_Status) : string.Empty);
                    }

                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.Cooling.Power, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    // The efficiency column converts COP() with the cooling COP measure.
                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.Cooling.COP(), zentaVio.Generic.AldenexSystem.CoolingCOP_Chiller, mSystem_converter.CoolingCOP_Chiller).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    // Inlet water temperature is rebuilt as outlet plus thermal step, which
                    // mirrors how SetOperatingData split it. Example: outlet 7 with step 5 gives
                    // 12.
                    strValues.Add(zentaVio.Generic.ConvertTo(thisUnit.Results.Cooling.WaterExchanger.OutletTemperature + thisUnit.Results.Cooling.WaterExchanger.ThermalStep, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo(thisUnit.Results.Cooling.WaterExchanger.OutletTemperature, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.Cooling.WaterExchanger.Flow, zentaVio.Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo(thisUnit.Results.Cooling.WaterExchanger.PressureDrops, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);
                }
                else
                {
                    strValues.Add("-");
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add("-");
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add("-");
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add("-");
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add("-");
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add("-");
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add("-");
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add("-");
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);
                }

                if (isFreeCooling)
                {
                    // Free-cooling cells follow the cooling pattern without a sound value. The
                    // eight cells match the eight free-cooling columns.
                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.FreeCooling.Capacity, zentaVio.Generic.AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).ToString());

                    if (FreeCooling.OutCapacity.InputValue == 0)
                    {
                        fColor.Add(fixColor);
                        nwsMsg.Add(string.Empty);
                    }
                    else
                    {
                        fColor.Add(thisUnit.Messages.Count == 0 ? Common.GetResultColor(thisUnit.Results.FreeCooling.Capacity_Status) : fixColor);
                        nwsMsg.Add(thisUnit.Messages.Count == 0 ? Common.GetResultName(thisUnit.Results.FreeCooling.Capacity_Status) : string.Empty);
                    }

                    if (FreeCooling.OutCapacity.InputValue == null)
                    {
                        strValues.Add("-");
                        fColor.Add(fixColor);
                        nwsMsg.Add(string.Empty);
                    }
                    else
                    {
                        int Spercent = -1 * (100 - (int)Math.Round((double)thisUnit.Results.FreeCooling.Capacity * 100 / thisUnit.Results.FreeCooling.Capacity_Asked, 0));

                        strValues.Add(Spercent.ToString());
                        fColor.Add(thisUnit.Messages.Count == 0 ? Common.GetResultColor(thisUnit.Results.FreeCooling.Capacity_Status) : fixColor);
                        nwsMsg.Add(thisUnit.Messages.Count == 0 ? Common.GetResultName(thisUnit.Results.FreeCooling.Capacity_Status) : string.Empty);
                    }

                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.FreeCooling.Power, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.FreeCooling.COP(), zentaVio.Generic.AldenexSystem.CoolingCOP_Chiller, mSystem_converter.CoolingCOP_Chiller).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    // The free-cooling inlet uses the cooling thermal step, because free cooling
                    // carries no step of its own.
                    strValues.Add(zentaVio.Generic.ConvertTo(thisUnit.Results.FreeCooling.WaterExchanger.InletTemperature + thisUnit.Results.Cooling.WaterExchanger.ThermalStep, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo(thisUnit.Results.FreeCooling.WaterExchanger.InletTemperature, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.FreeCooling.WaterExchanger.Flow, zentaVio.Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo(thisUnit.Results.FreeCooling.WaterExchanger.PressureDrops, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);
                }

                // Heating cells mirror the cooling ones, nine in all, in the order of the heating
                // columns.
                if (isHeatPump)
                {
                    if (thisUnit.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.A_Calculated) != null &&
                        thisUnit.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.A_Calculated).Power > 0)
                        strValues.Add(thisUnit.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.A_Calculated).Power.ToString("0.00"));
                    else
                        strValues.Add("-");

                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.Heating.Capacity, zentaVio.Generic.AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).ToString());

                    if (Heating.OutCapacity.InputValue == 0)
                    {
                        fColor.Add(fixColor);
                        nwsMsg.Add(string.Empty);
                    }
                    else
                    {
                        fColor.Add(thisUnit.Messages.Count == 0 ? Common.GetResultColor(thisUnit.Results.Heating.Capacity_Status) : fixColor);
                        nwsMsg.Add(thisUnit.Messages.Count == 0 ? Common.GetResultName(thisUnit.Results.Heating.Capacity_Status) : string.Empty);
                    }

                    if (Heating.OutCapacity.InputValue == null)
                    {
                        strValues.Add("-");
                        fColor.Add(fixColor);
                        nwsMsg.Add(string.Empty);
                    }
                    else
                    {
                        // Math.Round rounds to whole percent with halves going to even. Example:
                        // 104.6 percent of the asked value shows as 5, while 102.5 rounds to 102
                        // and shows as 2.
                        int Spercent = -1 * (100 - (int)Math.Round((double)thisUnit.Results.Heating.Capacity * 100 / thisUnit.Results.Heating.Capacity_Asked, 0));

                        strValues.Add(Spercent.ToString());
                        fColor.Add(thisUnit.Messages.Count == 0 ? Common.GetResultColor(thisUnit.Results.Heating.Capacity_Status) : fixColor);
                        nwsMsg.Add(thisUnit.Messages.Count == 0 ? Common.GetResultName(thisUnit.Results.Heating.Capacity_Status) : string.Empty);
                    }

                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.Heating.Power, zentaVio.Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.Heating.COP(), zentaVio.Generic.AldenexSystem.HeatingCOP_Chiller, mSystem_converter.HeatingCOP_Chiller).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    // For heating, inlet is outlet minus thermal step, since the water is warmed.
                    strValues.Add(zentaVio.Generic.ConvertTo(thisUnit.Results.Heating.WaterExchanger.OutletTemperature - thisUnit.Results.Heating.WaterExchanger.ThermalStep, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo(thisUnit.Results.Heating.WaterExchanger.OutletTemperature, zentaVio.Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo((double)thisUnit.Results.Heating.WaterExchanger.Flow, zentaVio.Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);

                    strValues.Add(zentaVio.Generic.ConvertTo(thisUnit.Results.Heating.WaterExchanger.PressureDrops, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                    fColor.Add(fixColor);
                    nwsMsg.Add(string.Empty);
                }

                // One row per model. The three arrays must hold one entry per column, in column
                // order.
                rGrid.AddRow(strValues.ToArray(), fColor.ToArray(), nwsMsg.ToArray());
            }

            // Starts sorted by code
            rGrid.Sort(rGrid.Columns["Code"], System.ComponentModel.ListSortDirection.Ascending);

            rGrid.ResumeLayout();
        }

        /// <summary>
        /// Standard designer disposal. The background worker is not in components.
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
        /// Controls docked Top are laid out from the last added to the first, so calc_UnitModel,
        /// added last, sits at the top and Calc_Alert, added first, at the bottom, as the Location
        /// values show. The boxes added in OnLoad are brought to front afterwards, which places
        /// them below these controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.compliantWithEN14511 = new BasicToggleRow();
            this.Glycol = new BasicComboRow();
            this.calc_UnitFan = new BasicComboRow();
            this.calc_UnitExchanger = new BasicComboRow();
            this.calc_UnitCompressor = new BasicComboRow();
            this.panel_Version = new System.Windows.Forms.Panel();
            this.calc_UnitVersion = new System.Windows.Forms.Label();
            this.calc_UnitModel = new BasicComboRow();
            this.Calc_Alert = new System.Windows.Forms.Label();
            this.SoundCheck = new BasicSlider();
            this.calc_UnitGas = new BasicComboRow();
            this.LengthCheck = new BasicSlider();
            this.calc_eApp = new BasicComboRow();
            this.toggle_standard = new BasicToggle();
            this.toggle_highEfficiency = new BasicToggle();
            this.toggle_standardLownoise = new BasicToggle();
            this.toggle_highEfficiencyLownoise = new BasicToggle();
            this.calc_UnitVersion_Standard = new System.Windows.Forms.Label();
            this.calc_UnitVersion_HighEfficiency = new System.Windows.Forms.Label();
            this.calc_UnitVersion_StandardLowNoise = new System.Windows.Forms.Label();
            this.calc_UnitVersion_HighEfficiencyLowNoise = new System.Windows.Forms.Label();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.panel_Version.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Size = new System.Drawing.Size(333, 590);
            // 
            // control_container
            // 
            this.control_container.Controls.Add(this.Calc_Alert);
            this.control_container.Controls.Add(this.compliantWithEN14511);
            this.control_container.Controls.Add(this.LengthCheck);
            this.control_container.Controls.Add(this.SoundCheck);
            this.control_container.Controls.Add(this.Glycol);
            this.control_container.Controls.Add(this.calc_eApp);
            this.control_container.Controls.Add(this.calc_UnitFan);
            this.control_container.Controls.Add(this.calc_UnitExchanger);
            this.control_container.Controls.Add(this.calc_UnitGas);
            this.control_container.Controls.Add(this.calc_UnitCompressor);
            this.control_container.Controls.Add(this.panel_Version);
            this.control_container.Controls.Add(this.calc_UnitModel);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 826);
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
            this.compliantWithEN14511.Location = new System.Drawing.Point(0, 712);
            this.compliantWithEN14511.MinimumSize = new System.Drawing.Size(430, 52);
            this.compliantWithEN14511.Name = "compliantWithEN14511";
            this.compliantWithEN14511.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.compliantWithEN14511.PullRight = false;
            this.compliantWithEN14511.Size = new System.Drawing.Size(512, 52);
            this.compliantWithEN14511.TabIndex = 10;
            // 
            // Glycol
            // 
            this.Glycol.BackColor = System.Drawing.Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.Glycol.Hidden = new bool[0];
            this.Glycol.Items = new string[0];
            this.Glycol.Location = new System.Drawing.Point(0, 529);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Glycol.SelectedIndex = -1;
            this.Glycol.Size = new System.Drawing.Size(512, 61);
            this.Glycol.TabIndex = 7;
            this.Glycol.TextNote = "";
            // 
            // calc_UnitFan
            // 
            this.calc_UnitFan.BackColor = System.Drawing.Color.White;
            this.calc_UnitFan.Caption = "caption";
            this.calc_UnitFan.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitFan.Hidden = new bool[0];
            this.calc_UnitFan.Items = new string[0];
            this.calc_UnitFan.Location = new System.Drawing.Point(0, 407);
            this.calc_UnitFan.Name = "calc_UnitFan";
            this.calc_UnitFan.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitFan.SelectedIndex = -1;
            this.calc_UnitFan.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitFan.TabIndex = 5;
            this.calc_UnitFan.TextNote = "";
            // 
            // calc_UnitExchanger
            // 
            this.calc_UnitExchanger.BackColor = System.Drawing.Color.White;
            this.calc_UnitExchanger.Caption = "caption";
            this.calc_UnitExchanger.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitExchanger.Hidden = new bool[0];
            this.calc_UnitExchanger.Items = new string[0];
            this.calc_UnitExchanger.Location = new System.Drawing.Point(0, 346);
            this.calc_UnitExchanger.Name = "calc_UnitExchanger";
            this.calc_UnitExchanger.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitExchanger.SelectedIndex = -1;
            this.calc_UnitExchanger.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitExchanger.TabIndex = 4;
            this.calc_UnitExchanger.TextNote = "";
            // 
            // calc_UnitCompressor
            // 
            this.calc_UnitCompressor.BackColor = System.Drawing.Color.White;
            this.calc_UnitCompressor.Caption = "caption";
            this.calc_UnitCompressor.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitCompressor.Hidden = new bool[0];
            this.calc_UnitCompressor.Items = new string[0];
            this.calc_UnitCompressor.Location = new System.Drawing.Point(0, 224);
            this.calc_UnitCompressor.Name = "calc_UnitCompressor";
            this.calc_UnitCompressor.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitCompressor.SelectedIndex = -1;
            this.calc_UnitCompressor.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitCompressor.TabIndex = 2;
            this.calc_UnitCompressor.TextNote = "";
            // 
            // panel_Version
            // 
            this.panel_Version.Controls.Add(this.calc_UnitVersion_HighEfficiencyLowNoise);
            this.panel_Version.Controls.Add(this.calc_UnitVersion_StandardLowNoise);
            this.panel_Version.Controls.Add(this.calc_UnitVersion_HighEfficiency);
            this.panel_Version.Controls.Add(this.calc_UnitVersion_Standard);
            this.panel_Version.Controls.Add(this.toggle_highEfficiencyLownoise);
            this.panel_Version.Controls.Add(this.toggle_standardLownoise);
            this.panel_Version.Controls.Add(this.toggle_highEfficiency);
            this.panel_Version.Controls.Add(this.toggle_standard);
            this.panel_Version.Controls.Add(this.calc_UnitVersion);
            this.panel_Version.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_Version.Location = new System.Drawing.Point(0, 86);
            this.panel_Version.Name = "panel_Version";
            this.panel_Version.Padding = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.panel_Version.Size = new System.Drawing.Size(512, 138);
            this.panel_Version.TabIndex = 1;
            // 
            // calc_UnitVersion
            // 
            this.calc_UnitVersion.AutoSize = true;
            this.calc_UnitVersion.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.calc_UnitVersion.ForeColor = System.Drawing.Color.SteelBlue;
            this.calc_UnitVersion.Location = new System.Drawing.Point(7, 7);
            this.calc_UnitVersion.Name = "calc_UnitVersion";
            this.calc_UnitVersion.Size = new System.Drawing.Size(54, 17);
            this.calc_UnitVersion.TabIndex = 0;
            this.calc_UnitVersion.Text = "caption";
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
            // Calc_Alert
            // 
            this.Calc_Alert.Dock = System.Windows.Forms.DockStyle.Top;
            this.Calc_Alert.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Calc_Alert.Location = new System.Drawing.Point(0, 764);
            this.Calc_Alert.Name = "Calc_Alert";
            this.Calc_Alert.Size = new System.Drawing.Size(512, 46);
            this.Calc_Alert.TabIndex = 11;
            this.Calc_Alert.Text = "metroLabel2";
            this.Calc_Alert.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SoundCheck
            // 
            this.SoundCheck.BackColor = System.Drawing.Color.White;
            this.SoundCheck.Caption = "caption";
            this.SoundCheck.Dock = System.Windows.Forms.DockStyle.Top;
            this.SoundCheck.Location = new System.Drawing.Point(0, 590);
            this.SoundCheck.MinimumSize = new System.Drawing.Size(430, 61);
            this.SoundCheck.Name = "SoundCheck";
            this.SoundCheck.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.SoundCheck.ShowCaption = true;
            this.SoundCheck.Size = new System.Drawing.Size(512, 61);
            this.SoundCheck.TabIndex = 8;
            this.SoundCheck.Value = 50;
            // 
            // calc_UnitGas
            // 
            this.calc_UnitGas.BackColor = System.Drawing.Color.White;
            this.calc_UnitGas.Caption = "caption";
            this.calc_UnitGas.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_UnitGas.Hidden = new bool[0];
            this.calc_UnitGas.Items = new string[0];
            this.calc_UnitGas.Location = new System.Drawing.Point(0, 285);
            this.calc_UnitGas.Name = "calc_UnitGas";
            this.calc_UnitGas.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_UnitGas.SelectedIndex = -1;
            this.calc_UnitGas.Size = new System.Drawing.Size(512, 61);
            this.calc_UnitGas.TabIndex = 3;
            this.calc_UnitGas.TextNote = "";
            // 
            // LengthCheck
            // 
            this.LengthCheck.BackColor = System.Drawing.Color.White;
            this.LengthCheck.Caption = "caption";
            this.LengthCheck.Dock = System.Windows.Forms.DockStyle.Top;
            this.LengthCheck.Location = new System.Drawing.Point(0, 651);
            this.LengthCheck.MinimumSize = new System.Drawing.Size(430, 61);
            this.LengthCheck.Name = "LengthCheck";
            this.LengthCheck.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.LengthCheck.ShowCaption = true;
            this.LengthCheck.Size = new System.Drawing.Size(512, 61);
            this.LengthCheck.TabIndex = 9;
            this.LengthCheck.Value = 50;
            // 
            // calc_eApp
            // 
            this.calc_eApp.BackColor = System.Drawing.Color.White;
            this.calc_eApp.Caption = "caption";
            this.calc_eApp.Dock = System.Windows.Forms.DockStyle.Top;
            this.calc_eApp.Hidden = new bool[0];
            this.calc_eApp.Items = new string[0];
            this.calc_eApp.Location = new System.Drawing.Point(0, 468);
            this.calc_eApp.Name = "calc_eApp";
            this.calc_eApp.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.calc_eApp.SelectedIndex = -1;
            this.calc_eApp.Size = new System.Drawing.Size(512, 61);
            this.calc_eApp.TabIndex = 6;
            this.calc_eApp.TextNote = "";
            // 
            // toggle_standard
            // 
            this.toggle_standard.AutoSize = true;
            this.toggle_standard.HideText = true;
            this.toggle_standard.Location = new System.Drawing.Point(10, 29);
            this.toggle_standard.Name = "toggle_standard";
            this.toggle_standard.Size = new System.Drawing.Size(45, 20);
            this.toggle_standard.TabIndex = 3;
            this.toggle_standard.Text = "Off";
            this.toggle_standard.UseVisualStyleBackColor = true;
            // 
            // toggle_highEfficiency
            // 
            this.toggle_highEfficiency.AutoSize = true;
            this.toggle_highEfficiency.HideText = true;
            this.toggle_highEfficiency.Location = new System.Drawing.Point(10, 55);
            this.toggle_highEfficiency.Name = "toggle_highEfficiency";
            this.toggle_highEfficiency.Size = new System.Drawing.Size(45, 20);
            this.toggle_highEfficiency.TabIndex = 4;
            this.toggle_highEfficiency.Text = "Off";
            this.toggle_highEfficiency.UseVisualStyleBackColor = true;
            // 
            // toggle_standardLownoise
            // 
            this.toggle_standardLownoise.AutoSize = true;
            this.toggle_standardLownoise.HideText = true;
            this.toggle_standardLownoise.Location = new System.Drawing.Point(10, 81);
            this.toggle_standardLownoise.Name = "toggle_standardLownoise";
            this.toggle_standardLownoise.Size = new System.Drawing.Size(45, 20);
            this.toggle_standardLownoise.TabIndex = 5;
            this.toggle_standardLownoise.Text = "Off";
            this.toggle_standardLownoise.UseVisualStyleBackColor = true;
            // 
            // toggle_highEfficiencyLownoise
            // 
            this.toggle_highEfficiencyLownoise.AutoSize = true;
            this.toggle_highEfficiencyLownoise.HideText = true;
            this.toggle_highEfficiencyLownoise.Location = new System.Drawing.Point(10, 107);
            this.toggle_highEfficiencyLownoise.Name = "toggle_highEfficiencyLownoise";
            this.toggle_highEfficiencyLownoise.Size = new System.Drawing.Size(45, 20);
            this.toggle_highEfficiencyLownoise.TabIndex = 6;
            this.toggle_highEfficiencyLownoise.Text = "Off";
            this.toggle_highEfficiencyLownoise.UseVisualStyleBackColor = true;
            // 
            // calc_UnitVersion_Standard
            // 
            this.calc_UnitVersion_Standard.AutoSize = true;
            this.calc_UnitVersion_Standard.Location = new System.Drawing.Point(61, 32);
            this.calc_UnitVersion_Standard.Name = "calc_UnitVersion_Standard";
            this.calc_UnitVersion_Standard.Size = new System.Drawing.Size(48, 13);
            this.calc_UnitVersion_Standard.TabIndex = 7;
            this.calc_UnitVersion_Standard.Text = "standard";
            // 
            // calc_UnitVersion_HighEfficiency
            // 
            this.calc_UnitVersion_HighEfficiency.AutoSize = true;
            this.calc_UnitVersion_HighEfficiency.Location = new System.Drawing.Point(61, 58);
            this.calc_UnitVersion_HighEfficiency.Name = "calc_UnitVersion_HighEfficiency";
            this.calc_UnitVersion_HighEfficiency.Size = new System.Drawing.Size(72, 13);
            this.calc_UnitVersion_HighEfficiency.TabIndex = 8;
            this.calc_UnitVersion_HighEfficiency.Text = "alta efficienza";
            // 
            // calc_UnitVersion_StandardLowNoise
            // 
            this.calc_UnitVersion_StandardLowNoise.AutoSize = true;
            this.calc_UnitVersion_StandardLowNoise.Location = new System.Drawing.Point(61, 84);
            this.calc_UnitVersion_StandardLowNoise.Name = "calc_UnitVersion_StandardLowNoise";
            this.calc_UnitVersion_StandardLowNoise.Size = new System.Drawing.Size(94, 13);
            this.calc_UnitVersion_StandardLowNoise.TabIndex = 9;
            this.calc_UnitVersion_StandardLowNoise.Text = "standard silenziata";
            // 
            // calc_UnitVersion_HighEfficiencyLowNoise
            // 
            this.calc_UnitVersion_HighEfficiencyLowNoise.AutoSize = true;
            this.calc_UnitVersion_HighEfficiencyLowNoise.Location = new System.Drawing.Point(61, 110);
            this.calc_UnitVersion_HighEfficiencyLowNoise.Name = "calc_UnitVersion_HighEfficiencyLowNoise";
            this.calc_UnitVersion_HighEfficiencyLowNoise.Size = new System.Drawing.Size(118, 13);
            this.calc_UnitVersion_HighEfficiencyLowNoise.TabIndex = 10;
            this.calc_UnitVersion_HighEfficiencyLowNoise.Text = "alta efficienza silenziata";
            // 
            // Calc_AW
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "Calc_AW";
            this.Size = new System.Drawing.Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.panel_Version.ResumeLayout(false);
            this.panel_Version.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
