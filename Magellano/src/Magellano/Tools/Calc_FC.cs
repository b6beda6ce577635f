/*
 * Lets the user pick units by entering optional unit filters and cooling and heating operating
 * conditions, then running a calculation and browsing the matches. OnLoad has to run first. It
 * adds the Cooling and Heating boxes, loads the coefficient tables and fills the combos and input
 * rows that SetOperatingData later reads. On Calculate, SetOperatingData turns the form into an
 * EnvironmentSet and a UnitSelection, and PerformanceSelector scores the units read from the
 * database. The filtered results go into a grid on a new panel. The grid, its two popups and the
 * row refresh all share performanceResults, and they find an entry by the list position stored in
 * a hidden first column.
 */
using Aldenex;
using Aldenex.RalvaNo;
using Aldenex.Utilities;
using Magellano.Properties;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UnitsConversion;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    /// <summary>
    /// Designer-built panel. Its lifecycle is: constructor, then OnLoad (adds boxes and fills
    /// data), then any number of Calculate clicks. Each click replaces room, unitSelection and
    /// performanceResults.
    /// </summary>
    public class Calc_FC : BackPanel
    {
        #region UI Variables
        /// <summary>
        /// The first item means "all" and has a null value. A null value leaves the
        /// filter-efficiency filter off in the UnitSelection.
        /// </summary>
        private BasicComboRow FilterEfficiency;
        /// <summary>
        /// The first item is a prompt with a null value. Calculate refuses to run while index 0 is
        /// selected, so a fan motor type is always set on the UnitSelection.
        /// </summary>
        private BasicComboRow FanMotorType;
        /// <summary>
        /// A null value ("all") or any non-Ducted choice keeps EffectivePressure_air hidden (see
        /// UpdateConfiguration).
        /// </summary>
        private BasicComboRow InstallationType;
        /// <summary>
        /// This row and the other optional BasicInputRows below act as filters only when they hold
        /// a value. SetOperatingData copies the value and the selected tolerance percentage, or
        /// sets the field to null.
        /// </summary>
        private BasicInputRow AirFlow;
        /// <summary>
        /// Holds a single entry. Index 0 sets the glycol type to Ethylene for both the cooling and
        /// the heating glycol objects.
        /// </summary>
        private BasicComboRow Glycol;
        /// <summary>
        /// The item values are the string tags "2T", "2T_RX", "4T" and "4T_RX". SetOperatingData,
        /// BIR_ValueChanged and FillUnitRow compare against these exact strings.
        /// </summary>
        private BasicComboRow PlantType;
        private BasicInputRow SizeDepth;
        private BasicInputRow SizeLength;
        private BasicInputRow SizeHeight;
        /// <summary>
        /// Sound power in dBA. The value is not converted between measure systems.
        /// </summary>
        private BasicInputRow SoundPower;
        private BasicInputRow AbsorbedPower;
        private BasicInputRow EffectivePressure_air;
        private BasicComboRow PowerSupplyType;
        /// <summary>
        /// When unchecked, the Calculate loop also drops results whose capacity falls outside the
        /// requested tolerance window. When checked, only out-of-production and unusable results
        /// are removed.
        /// </summary>
        private BasicToggleRow ShowAllResults;
        /// <summary>
        /// Created here and added to control_container in OnLoad rather than by the designer. Its
        /// child rows are read directly by SetOperatingData and FillUnitRow.
        /// </summary>
        public BasicFCbox Cooling = new BasicFCbox();
        public BasicFCbox Heating = new BasicFCbox();
        #endregion

        #region General Variables
        /// <summary>
        /// The measure system currently shown by the input rows. OnLoad sets it from the settings,
        /// and BottomButtons_Click changes it through the ChangeMeasureSystem button.
        /// </summary>
        MeasureSystems mSystem;
        /// <summary>
        /// Supplies the display units for the results grid columns and the ΔT alert. It starts as a
        /// reference to the session's AppSystem, so in-place changes made by UpdateMeasureSystem
        /// reach that shared object until the User case swaps in another one.
        /// </summary>
        Generic.MeasureSystem mSystem_converter;
        /// <summary>
        /// Largest allowed cooling water ΔT, WaterOut − WaterIn, in the internal system units. For
        /// example, water in 7 and out 12 gives 5, which is accepted. Out 17 gives 10, which
        /// SetOperatingData rejects.
        /// </summary>
        const double MAX_COOL_DT = 9.0;
        /// <summary>
        /// Largest allowed heating water ΔT, WaterIn − WaterOut. For example, in 45 and out 40
        /// gives 5, which is accepted. In 70 and out 45 gives 25, which exceeds 20 and is rejected.
        /// </summary>
        const double MAX_HEAT_DT = 20.0;

        /// <summary>
        /// One shared instance. The wet-bulb path of SetOperatingData calls SetTempDB and SetTempWB
        /// before GetRH, so GetRH sees the values of that call.
        /// </summary>
        RelativeHumidityCalculator wbAirCalculator = new RelativeHumidityCalculator();
        DBManager dbManager;
        /// <summary>
        /// Holds the last operating conditions accepted by SetOperatingData, or the defaults of a
        /// new EnvironmentSet before any successful calculation. FillUpData reads its defaults and
        /// limits to set up the input rows.
        /// </summary>
        EnvironmentSet room = new EnvironmentSet();
        /// <summary>
        /// Rebuilt on every calculation. It is set to null when SetOperatingData rejects the input,
        /// which makes the final checks show the no-selection message.
        /// </summary>
        PerformanceSelector selector;
        /// <summary>
        /// Unit filters from the last successful SetOperatingData call. Passed to both the database
        /// query and PerformanceSelector.
        /// </summary>
        UnitSelection unitSelection;
        List<UnitPerformance> unitPerformances;
        /// <summary>
        /// The results shown in the grid, in list order. Every grid row stores its position here in
        /// the hidden column 0, and the click, double-click and refresh handlers read this field.
        /// Those handlers therefore always use the list from the latest calculation.
        /// </summary>
        List<PerformanceResults> performanceResults;
        /// <summary>
        /// Coefficient tables for cooling and heating, loaded once by CoefficientsLoader and passed
        /// unchanged to each PerformanceSelector.
        /// </summary>
        double[,] dbCool, dbHeat;
        /// <summary>
        /// Also loaded in CoefficientsLoader and handed straight to PerformanceSelector. This class
        /// does not read it.
        /// </summary>
        SortedDictionary<double, Dictionary<double, double>> nrPoints;
        /// <summary>
        /// Starts as Frequency_50. Only PowerSupplyType_IndexChanged changes it, and
        /// SetOperatingData copies it into the EnvironmentSet.
        /// </summary>
        UnitPowerSupply powerSupply = UnitPowerSupply.Frequency_50;
        #endregion

        /// <summary>
        /// Builds the designer controls and empty working state. Data-dependent setup is left to
        /// OnLoad, where the combos and limits are filled.
        /// </summary>
        public Calc_FC()
        {
            // Must run before the field use below, because it creates the rows that the later
            // setup and handlers refer to.
            InitializeComponent();
            
            // Init system parameters
            this.room = new EnvironmentSet();
            this.unitSelection = new UnitSelection();
            this.performanceResults = new List<PerformanceResults>();

            // Config Bottom Buttons
            this.ShowButtons = BottomButtons.Calculate;
            // The measure-system button is added only when the app feature flag allows it. Without
            // it, BottomButtons_Click never receives ChangeMeasureSystem.
            if (AppFeatures.ShowMeasures) this.ShowButtons |= BottomButtons.ChangeMeasureSystem;
            // One handler serves every bottom button. It tells the buttons apart by e.FiredButton.
            this.ClickedButton += new EventHandler<ButtonsArgs>(this.BottomButtons_Click);
        }

        #region Windows Event(s)
        /// <summary>
        /// Load order matters. The boxes are added before translation so they are translated too.
        /// Glycol and power-supply handlers are attached before FillUpData. The PlantType and
        /// InstallationType handlers are attached after it, so they do not fire for the initial
        /// selections.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Add custom controls
            Cooling.Preset = BasicFCbox.Presets.Cooling;
            Cooling.Dock = DockStyle.Top;
            Cooling.ShowCapacityRow = true;
            // With DockStyle.Top, controls nearer the front of the z-order dock last. Bringing
            // Cooling and then Heating to the front places both boxes below the designer rows,
            // with Cooling above Heating.
            control_container.Controls.Add(Cooling);
            Heating.Preset = BasicFCbox.Presets.Heating;
            Heating.Dock = DockStyle.Top;
            Heating.ShowCapacityRow = true;
            control_container.Controls.Add(Heating);
            Cooling.BringToFront();
            Heating.BringToFront();

            // Setup Measure System
            this.mSystem = MeasureSystems.International;
            // Any setting other than Imperial or User keeps International. The Aldenex system is
            // never chosen here.
            if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Imperial) this.mSystem = MeasureSystems.Imperial;
            if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.User) this.mSystem = MeasureSystems.UserDefined;
            // This is a reference to the session object, not a copy (see the mSystem_converter
            // field).
            this.mSystem_converter = MySession.Current.AppSystem;

            // Translate interface
            Common.ApplyResourceToControl(ResourceManagers.Selection, this.control_container);
            this.PowerSupplyType.Text = GeneralData.PowerSupply;

            // Suscribe events linked to measure system
            this.Cooling.Glycol.ValueChanged += BIR_ValueChanged;
            this.Heating.Glycol.ValueChanged += BIR_ValueChanged;
            // Attached before FillUpData, so the default index picked for the power supply combo
            // can reach powerSupply if Setup raises ItemChanged.
            this.PowerSupplyType.ItemChanged += PowerSupplyType_IndexChanged;

            // Load coefficients intro memory
            CoefficientsLoader();
            // Hidden by hand because UpdateConfiguration is not attached yet when FillUpData sets
            // the initial installation type.
            this.EffectivePressure_air.Visible = false;

            // Fill available data
            FillUpData();
            // Attached after FillUpData so that filling the combos does not call
            // UpdateConfiguration.
            this.PlantType.ItemChanged += UpdateConfiguration;
            this.InstallationType.ItemChanged += UpdateConfiguration;

            // Done!
            base.OnLoad(e);
        }
        #endregion

        #region General Methods
        /// <summary>
        /// Creates the database manager on first use and then reloads the cooling table, the
        /// heating table and the NR points from it. The data stays in memory for every later
        /// calculation.
        /// </summary>
        private void CoefficientsLoader()
        {
            // The null check reuses one manager if this method runs again. Calculate depends on
            // dbManager being set here.
            if (this.dbManager == null) this.dbManager = new DBManager(Generic.DB_FANCOIL);

            this.dbCool = this.dbManager.GetCoefficientsConversion(Aldenex.RalvaNo.EnvironmentType.Cool);
            this.dbHeat = this.dbManager.GetCoefficientsConversion(Aldenex.RalvaNo.EnvironmentType.Heat);
            this.nrPoints = this.dbManager.GetNRPoints();
        }

        /// <summary>
        /// Fills every combo and sets default, minimum, maximum and unit for every input row. The
        /// room-based calls show the Setup argument order as (value, min, max, unit), so
        /// Setup(null, 100, null, …) means empty, minimum 100 and no maximum. Cooling and heating
        /// defaults and limits come from the default EnvironmentSet in room.
        /// </summary>
        private void FillUpData()
        {
            List<string> texts = new List<string>();
            List<object> values = new List<object>();

            #region InstallationType
            texts.Clear();
            values.Clear();

            // The leading null entry is the "all" choice, which SetOperatingData turns into a null
            // filter.
            texts.Add(Selection.cbo_all);
            values.Add(null);

            foreach (string name in Enum.GetNames(typeof(UnitInstallationType)))
            {
                // NotDucted is skipped, so the list holds "all" plus the other installation types.
                if (name == UnitInstallationType.NotDucted.ToString()) continue; // by pass not ducted option
                texts.Add(Common.ResX(ResourceManagers.Selection, "UnitInstallationType_" + name, null));
                // The value is stored as a boxed int. Later casts to UnitInstallationType still
                // work, because unboxing allows an enum with the same underlying type.
                values.Add((int)Enum.Parse(typeof(UnitInstallationType), name));
            }

            InstallationType.Setup(texts.ToArray(), values.ToArray());
            #endregion

            #region FanMotorType
            texts.Clear();
            values.Clear();

            // A null-valued prompt, not "all". Calculate rejects index 0 and SetOperatingData
            // rejects a null value.
            texts.Add(Selection.cbo_select);
            values.Add(null);

            foreach (string name in Enum.GetNames(typeof(UnitEngineType)))
            {
                texts.Add(Common.ResX(ResourceManagers.Selection, "UnitEngineType_" + name, null));
                values.Add((int)Enum.Parse(typeof(UnitEngineType), name));
            }

            FanMotorType.Setup(texts.ToArray(), values.ToArray());
            #endregion

            #region FilterEfficiency
            texts.Clear();
            values.Clear();

            texts.Add(Selection.cbo_all);
            values.Add(null);

            foreach (string name in Enum.GetNames(typeof(UnitFilterEfficiency)))
            {
                texts.Add(Common.ResX(ResourceManagers.Selection, "UnitFilterEfficiency_" + name, null));
                values.Add((int)Enum.Parse(typeof(UnitFilterEfficiency), name));
            }

            FilterEfficiency.Setup(texts.ToArray(), values.ToArray());
            #endregion

            #region Airflow
            // Air flow starts empty with a minimum of 100 in the AirFlow unit. Left empty, it does
            // not filter, and the effective pressure becomes a forced value instead of a tolerance
            // match.
            AirFlow.Setup(null, 100, null, Common.GetMemberName(() => AldenexSystem.AirFlow));
            #endregion

            #region EffectivePressure_air
            // Effective pressure starts empty with a minimum of 5. It is only shown for Ducted
            // installations, but SetOperatingData reads its value whether it is visible or not.
            EffectivePressure_air.Setup(null, 5, null, Common.GetMemberName(() => AldenexSystem.AirEffectivePressure));
            #endregion

            #region AbsorbedPower
            AbsorbedPower.Setup(null, 0, null, Common.GetMemberName(() => AldenexSystem.CoolingAbsorbedPower_Terminal));
            #endregion

            #region SoundPower
            // Sound power uses the fixed dBA symbol rather than a measure-system member, so
            // changing the system does not convert it.
            SoundPower.Setup(null, 0, null, Common.Usymb[(int)Common.ForceUnits.dBA]);
            #endregion

            #region SizeHeight
            SizeHeight.Setup(null, 0, null, Common.GetMemberName(() => AldenexSystem.Length));
            #endregion

            #region SizeLength
            SizeLength.Setup(null, 0, null, Common.GetMemberName(() => AldenexSystem.Length));
            #endregion

            #region SizeDepth
            SizeDepth.Setup(null, 0, null, Common.GetMemberName(() => AldenexSystem.Length));
            #endregion

            #region PlantType
            // The default selection is the numeric value of the default room's pipe type. That
            // number has to line up with the position of the matching tag in this four-entry list.
            PlantType.Setup(new string[] { Selection.PlantType_2pipes, Selection.PlantType_2pipesAndRX, Selection.PlantType_4pipes, Selection.PlantType_4pipesAndRX },
                new object[] { "2T", "2T_RX", "4T", "4T_RX" }, (int)this.room.systemPipesType);
            #endregion

            #region PowerSupplyType
            // Catalog power supplies as (text, value) pairs. The combo's index runs parallel to
            // this list.
            var responseSPS = Aldenex.Utilities.UnitVersion.GetPowerSuppliesByCatalog();
            string[] textSPS = new string[responseSPS.Count];
            object[] valueSPS = new object[responseSPS.Count];

            int defaultIndexSPS = 0;
            for (int i = 0; i < responseSPS.Count; i++)
            {
                textSPS[i] = responseSPS[i].Item1;
                valueSPS[i] = responseSPS[i].Item2;
                // When the country frequency is 50, the last Frequency_50 entry becomes the
                // default. In any other case index 0 stays the default.
                if (CountryInfo.Frequency == 50 & responseSPS[i].Item2 == UnitPowerSupply.Frequency_50) defaultIndexSPS = i;
            }

            PowerSupplyType.Setup(textSPS, valueSPS, defaultIndexSPS);
            #endregion

            #region Glycol
            // Only one glycol choice exists, so SelectedIndex 0 is the only path that sets a
            // glycol type.
            Glycol.Setup(new string[] { Selection.Glycol_Ethylene });
            #endregion

            #region Cooling.AirTemperature
            Cooling.AirTemperature.Setup(room.cool.temperatureAirDryBulb, room.limits.cool.temperatureAirDryBulb.min, room.limits.cool.temperatureAirDryBulb.max, Common.GetMemberName(() => AldenexSystem.AirTemperature));
            #endregion

            #region Cooling.AirCalculationMethod
            // Index 1 starts the cooling box in wet-bulb mode. SetOperatingData reads
            // RelativeHumidity only when index 0 is selected.
            Cooling.AirCalculationMethod.SelectedIndex = 1;
            #endregion

            #region Cooling.RelativeHumidity
            Cooling.RelativeHumidity.Setup(room.limits.cool.relativeHumidity.min, room.limits.cool.relativeHumidity.min, room.limits.cool.relativeHumidity.max, Common.Usymb[(int)Common.ForceUnits.Percentage]);
            #endregion

            #region Cooling.WetAirTemperature
            Cooling.WetAirTemperature.Setup(room.cool.temperatureAirWetBulb, room.limits.cool.temperatureAirWetBulb.min, room.limits.cool.temperatureAirWetBulb.max, Common.GetMemberName(() => AldenexSystem.AirTemperature));
            #endregion

            #region Cooling.WaterInTemperature
            Cooling.WaterInTemperature.Setup(room.cool.temperatureWaterIn, room.limits.cool.temperatureWaterIn.min, room.limits.cool.temperatureWaterIn.max, Common.GetMemberName(() => AldenexSystem.WaterTemperature));
            #endregion

            #region Cooling.WaterOutTemperature
            Cooling.WaterOutTemperature.Setup(room.cool.temperatureWaterOut, room.limits.cool.temperatureWaterOut.min, room.limits.cool.temperatureWaterOut.max, Common.GetMemberName(() => AldenexSystem.WaterTemperature));
            #endregion

            #region Cooling.WaterFlow
            // Water flow starts at 0 with a minimum of 0. It is read only when
            // WaterCalculationMethod index 1 is selected.
            Cooling.WaterFlow.Setup(0, 0, null, Common.GetMemberName(() => AldenexSystem.WaterFlow));
            #endregion

            #region Cooling.Glycol
            Cooling.Glycol.Setup(room.cool.glycol.Percentage, room.limits.cool.glycolPercent.min, room.limits.cool.glycolPercent.max, Common.Usymb[(int)Common.ForceUnits.Percentage]);
            #endregion

            #region Cooling.OutTotalCapacity
            Cooling.OutTotalCapacity.Setup(null, 0, null, Common.GetMemberName(() => AldenexSystem.CoolingCapacity_Terminal));
            // Starts the tolerance combo at item 4. SetOperatingData reads the selected item as a
            // double percentage for the capacity window.
            Cooling.OutTotalCapacity.Percentage.SelectedIndex = 4;
            #endregion

            #region Cooling.OutSensibleCapacity
            Cooling.OutSensibleCapacity.Setup(null, 0, null, Common.GetMemberName(() => AldenexSystem.CoolingCapacity_Terminal));
            Cooling.OutSensibleCapacity.Percentage.SelectedIndex = 4;
            #endregion

            #region Heating.AirTemperature
            Heating.AirTemperature.Setup(room.heat.temperatureAirDryBulb, room.limits.heat.temperatureAirDryBulb.min, room.limits.heat.temperatureAirDryBulb.max, Common.GetMemberName(() => AldenexSystem.AirTemperature));
            #endregion

            #region Heating.RelativeHumidity
            Heating.RelativeHumidity.Setup(room.heat.relativeHumidity, room.limits.heat.relativeHumidity.min, room.limits.heat.relativeHumidity.max, Common.Usymb[(int)Common.ForceUnits.Percentage]);
            #endregion

            #region Heating.WaterInTemperature
            Heating.WaterInTemperature.Setup(room.heat.temperatureWaterIn, room.limits.heat.temperatureWaterIn.min, room.limits.heat.temperatureWaterIn.max, Common.GetMemberName(() => AldenexSystem.WaterTemperature));
            #endregion

            #region Heating.WaterOutTemperature
            Heating.WaterOutTemperature.Setup(room.heat.temperatureWaterOut, room.limits.heat.temperatureWaterOut.min, room.limits.heat.temperatureWaterOut.max, Common.GetMemberName(() => AldenexSystem.WaterTemperature));
            #endregion

            #region Heating.WaterFlow
            Heating.WaterFlow.Setup(0, 0, null, Common.GetMemberName(() => AldenexSystem.WaterFlow));
            #endregion

            #region Heating.Glycol
            Heating.Glycol.Setup(room.heat.glycol.Percentage, room.limits.heat.glycolPercent.min, room.limits.heat.glycolPercent.max, Common.Usymb[(int)Common.ForceUnits.Percentage]);
            #endregion

            #region Heating.OutTotalCapacity
            Heating.OutTotalCapacity.Setup(null, 0, null, Common.GetMemberName(() => AldenexSystem.HeatingCapacity_Terminal));
            Heating.OutTotalCapacity.Percentage.SelectedIndex = 4;
            #endregion
        }

        /// <summary>
        /// Shows the effective pressure row only for the Ducted installation type. The "all"
        /// choice, whose value is null, and every other type hide it.
        /// </summary>
        private void UpdateConfiguration(object sender, BasicComboRow.SelectedItem e)
        {
            if (this.InstallationType.SelectedValue == null)
            {
                this.EffectivePressure_air.Visible = false;
            }
            else this.EffectivePressure_air.Visible = (UnitInstallationType)this.InstallationType.SelectedValue == UnitInstallationType.Ducted;
        }

        /// <summary>
        /// Handles both bottom buttons. ChangeMeasureSystem re-unitizes the input rows. Calculate
        /// validates the form, builds the conditions, runs the selector, filters the results and
        /// opens a results panel.
        /// </summary>
        private void BottomButtons_Click(object sender, BackPanel.ButtonsArgs e)
        {
            #region ChangeMeasureSystem
            if (e.FiredButton == BackPanel.BottomButtons.ChangeMeasureSystem)
            {
                e.handled = true;
                if (e.Data != null)
                {
                    // Choosing the system already in use does nothing. Aldenex is not listed among
                    // these checks, so choosing it again still reaches UpdateMeasureSystem.
                    if (this.mSystem == MeasureSystems.International && (MeasureSystems)e.Data == MeasureSystems.International) return;
                    if (this.mSystem == MeasureSystems.Imperial && (MeasureSystems)e.Data == MeasureSystems.Imperial) return;
                    if (this.mSystem == MeasureSystems.UserDefined && (MeasureSystems)e.Data == MeasureSystems.UserDefined) return;

                    this.mSystem = (MeasureSystems)e.Data;
                    UpdateMeasureSystem();
                }
                return;
            }
            #endregion

            // Buttons other than these two are left unhandled.
            if (e.FiredButton != BackPanel.BottomButtons.Calculate) return;

            #region Calculate

            #region Validations
            // In SuperUser mode the error-mask check is skipped, and Calculate continues with
            // inputs that are flagged as errors.
            if (!this.BottomButtonState(BottomButtons.SuperUser))
            {
                // Only visible boxes and rows count, so errors in hidden fields such as
                // EffectivePressure_air do not block the calculation.
                if (this.control_container.Controls.OfType<BasicFCbox>().Count(o => o.HasError() && o.Visible) > 0 || this.control_container.Controls.OfType<BasicInputRow>().Count(o => o.HasError && o.Visible) > 0)
                {
                    MessageBox.Show(this.FindForm(), LocMain.Selection_MaskErrors, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // The clicked button serves as a re-entry guard. A second click while it is disabled
            // returns at once. Every return after it is disabled re-enables it first.
            Control wButton = (Control)sender;
            if (!wButton.Enabled) return;
            wButton.Enabled = false;
            
            // Created before the checks but shown only at the end. Any earlier return discards
            // them.
            BackPanel results_panel = new BackPanel();
            BasicGrid results_grid = new BasicGrid();

            e.handled = true;
            // Index 0 is the prompt entry, which has no motor type.
            if (this.FanMotorType.SelectedIndex == 0)
            {
                MessageBox.Show(this, Selection.FanMotorType_Alert, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                wButton.Enabled = true;
                return;
            }

            // Compares the inputs with 0. A nullable int that is null is not equal to 0, so an
            // empty capacity row does not trigger the alert.
            bool capacityRequired = false;

            // With both boxes visible, the alert needs both totals at 0. For example, cooling 0
            // and heating 2000 passes.
            if (this.Cooling.Visible & this.Heating.Visible)
            {
                capacityRequired = this.Cooling.OutTotalCapacity.InputValue == 0 & this.Heating.OutTotalCapacity.InputValue == 0;
            }
            else
            {
                // With only one box visible, that box's total alone decides. With neither box
                // visible, the flag stays false.
                if (this.Cooling.Visible) capacityRequired = this.Cooling.OutTotalCapacity.InputValue == 0;
                if (this.Heating.Visible) capacityRequired = this.Heating.OutTotalCapacity.InputValue == 0;
            }

            if (capacityRequired)
            {
                MessageBox.Show(this, Selection.CapacityPower_NotZero, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                wButton.Enabled = true;
                return;
            }

            #endregion

            this.Cursor = Cursors.WaitCursor;

            #region Starting computation
            // Runs only with conditions that SetOperatingData accepted and stored in room and
            // unitSelection. Otherwise the selector is cleared and the final checks report no
            // selection.
            if (SetOperatingData())
            {
                this.unitPerformances = this.dbManager.GetUnitPerformances(this.unitSelection, this.room);
                // Gets a fresh internal measure system, so results stay in internal units.
                // FillUnitRow and the popups convert them for display.
                this.selector = new PerformanceSelector(this.unitSelection, this.room, this.unitPerformances, this.dbCool, this.dbHeat, this.nrPoints, new Aldenex.RalvaNo.MeasureSystem(), false);
                selector.Run();

                this.performanceResults = selector.results;
                // Iterates backwards so that RemoveAt(i) does not shift entries that are still to
                // be checked. Entries are dropped if the unit code is out of production, if the
                // runsets are not usable, or, unless ShowAllResults is checked, if the capacity at
                // the selected runset is out of tolerance.
                for (int i = this.performanceResults.Count - 1; i >= 0; i--)
                {
                    // Check OOP
                    if (Generic.IsOOP(Aldenex.Utilities.UnitVersion.GetUnitCode(this.performanceResults[i].unitPerformance.unitSet.item)))
                    {
                        this.performanceResults.RemoveAt(i);
                        continue;
                    }

                    // Remove in case of non-usable evaluation
                    if (!this.performanceResults[i].runsets.usable)
                    {
                        // Unusable runsets are removed even when ShowAllResults is checked.
                        this.performanceResults.RemoveAt(i);
                        continue;
                    }

                    // Check all results
                    if (!this.ShowAllResults.Checked)
                    {
                        // SetOperatingData sets both the cool and the heat enabled flags to true,
                        // so both capacity filters apply after a successful call.
                        if (room.cool.enabled)
                        {
                            // Cooling Capacity Total Check
                            if (this.Cooling.OutTotalCapacity.InputValue != null)
                            {
                                // Tolerance window around the requested total. For example, 2000
                                // with 10% gives 1800..2200, and a result whose selected runset
                                // (indexSet) falls outside is removed.
                                double lowerBound = room.cool.powerTotal - room.cool.powerTotal * room.cool.powerTotalTolerance / 100;
                                double upperBound = room.cool.powerTotal + room.cool.powerTotal * room.cool.powerTotalTolerance / 100;
                                if (this.performanceResults[i].runsets[this.performanceResults[i].runsets.indexSet].cool.powerTotal.value < lowerBound || this.performanceResults[i].runsets[this.performanceResults[i].runsets.indexSet].cool.powerTotal.value > upperBound)
                                {
                                    this.performanceResults.RemoveAt(i);
                                    continue;
                                }
                            }

                            // Cooling Capacity Sensible Check
                            if (this.Cooling.OutSensibleCapacity.InputValue != null)
                            {
                                // The sensible tolerance is set only when a sensible value was
                                // entered, which matches this guard on the same input.
                                double lowerBound = room.cool.powerSensible.Value - room.cool.powerSensible.Value * room.cool.powerSensibleTolerance / 100;
                                double upperBound = room.cool.powerSensible.Value + room.cool.powerSensible.Value * room.cool.powerSensibleTolerance / 100;
                                if (this.performanceResults[i].runsets[this.performanceResults[i].runsets.indexSet].cool.powerSensible.value < lowerBound || this.performanceResults[i].runsets[this.performanceResults[i].runsets.indexSet].cool.powerSensible.value > upperBound)
                                {
                                    this.performanceResults.RemoveAt(i);
                                    continue;
                                }
                            }
                        }

                        if (room.heat.enabled)
                        {
                            // Heating Capacity Total Check
                            if (this.Heating.OutTotalCapacity.InputValue != null)
                            {
                                // Same window rule for heating. For example, 3000 with 5% keeps
                                // results between 2850 and 3150.
                                double lowerBound = room.heat.power - room.heat.power * room.heat.powerTolerance / 100;
                                double upperBound = room.heat.power + room.heat.power * room.heat.powerTolerance / 100;
                                if (this.performanceResults[i].runsets[this.performanceResults[i].runsets.indexSet].heat.power.value < lowerBound || this.performanceResults[i].runsets[this.performanceResults[i].runsets.indexSet].heat.power.value > upperBound)
                                {
                                    this.performanceResults.RemoveAt(i);
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A null selector makes the no-selection message fire after the ΔT checks.
                this.selector = null;
            }
            // Restored before the message boxes below. FillResultsGrid's path resets it again
            // later.
            this.Cursor = Cursors.Default;
            #endregion

            #region Final checks
            // Reads this.room, which holds the last accepted set, or the default set if
            // SetOperatingData has never succeeded.
            if (room.cool.enabled && room.cool.temperatureWaterOut > room.cool.temperatureWaterIn + MAX_COOL_DT)
            {
                // The limit is converted as a temperature difference, not an absolute temperature,
                // into the water temperature unit, so the message shows the span in the user's
                // units.
                UnitsConversion.Unit uT = Generic.ConvertTo(MAX_COOL_DT, UnitsConversion.Unit.Temperature.DeltaTemperature, this.mSystem_converter.WaterTemperature);
                MessageBox.Show(this, Common.ResX(string.Format(Selection.noSelection_highDT, Selection.Cooling, uT.Value, uT.UnitSymbol)), Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                wButton.Enabled = true;
                return;
            }

            // Skipped when a heating water flow was given, because the outlet temperature then
            // comes from the flow.
            if (room.heat.enabled && !room.heat.waterFlowSelected && room.heat.temperatureWaterOut < room.heat.temperatureWaterIn - MAX_HEAT_DT)
            {
                UnitsConversion.Unit uT = Generic.ConvertTo(MAX_HEAT_DT, UnitsConversion.Unit.Temperature.DeltaTemperature, this.mSystem_converter.WaterTemperature);
                MessageBox.Show(this, Common.ResX(string.Format(Selection.noSelection_highDT, Selection.Heating, uT.Value, uT.UnitSymbol)), Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                wButton.Enabled = true;
                return;
            }

            // Reached when SetOperatingData failed or when the selector reported an error. Either
            // way no grid is built.
            if (this.selector == null || this.selector.error)
            {
                MessageBox.Show(this, Selection.noSelection, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                wButton.Enabled = true;
                return;
            }
            #endregion

            #region Filling & Displaying results
            // The grid's click handlers are attached before rows exist. They find results through
            // the hidden index column.
            results_grid.Dock = DockStyle.Fill;
            results_grid.ScrollBars = ScrollBars.Both;
            results_grid.FullRowSelect = true;
            results_grid.CellClick += GridCell_CellClick;
            results_grid.CellDoubleClick += GridCell_CellDoubleClick;

            // The results panel reuses this panel's title and offers only SaveToDisk. Its input
            // area is hidden.
            results_panel.Title = this.Title;
            results_panel.Name = "calc_results";
            results_panel.ShowButtons = BackPanel.BottomButtons.SaveToDisk;
            results_panel.control_container.Visible = false;

            // Results that survived the filter loop can still leave the grid empty, which is
            // checked next.
            this.FillResultsGrid(results_grid);
            this.Cursor = Cursors.Default;
            if (results_grid.Rows.Count == 0)
            {
                MessageBox.Show(this, Selection.noSelection, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                wButton.Enabled = true;
                return;
            }

            results_panel.data_container.Controls.Add(results_grid);
            // The owner is the parent control, so the results panel opens over the same host.
            results_panel.Show((IWin32Window)this.Parent);
            results_grid.ResizeWidth();
            results_grid.ClearSelection();
            results_grid.Focus();
            // Re-enabled only after the panel is shown, so the user can run another calculation
            // with different inputs.
            wButton.Enabled = true;
            #endregion

            #endregion
        }
        #endregion

        #region Grid Event(s)
        /// <summary>
        /// Opens a modal popup for a row's last two cells. Column Count−2 lists the unit versions
        /// and Count−1 lists the usable fan speeds. On OK, the chosen version or speed is written
        /// into the result and the row is rebuilt in place.
        /// </summary>
        private void GridCell_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            #region Filling up subgrid with values
            BasicGrid mainGrid = (BasicGrid)sender;
            if (e.RowIndex < 0) return;
            // The hidden column 0 holds the list index. The grid is sorted by Code, so the grid
            // row number and the list index can differ.
            int rowCode = int.Parse(mainGrid.Rows[e.RowIndex].Cells[0].Value.ToString());

            BasicForm wForm = new BasicForm();
            BasicGrid wGrid = new BasicGrid();
            int wSelectedRow = 0;
            List<object> row = new List<object>();

            // Only the last two columns (versions and speeds) open a popup. Clicks elsewhere
            // return before any dialog is built. Header clicks with RowIndex -1 return before the
            // parse above.
            if (e.ColumnIndex < mainGrid.Columns.Count - 2) return;
            // The versions cell has a null image when there are no versions (see FillUnitRow).
            // Clicking it then opens nothing. The same holds for speeds with no runsets.
            if ((e.ColumnIndex == mainGrid.Columns.Count - 2) & this.performanceResults[rowCode].units.Count == 0) return;
            if ((e.ColumnIndex == mainGrid.Columns.Count - 1) & this.performanceResults[rowCode].runsets.Count == 0) return;
            #endregion

            #region Setup sub-grid windows properties
            wForm.ShowControls = BasicForm.ControlsBox.CloseOnly;
            wForm.ShowButtons = BasicForm.Buttons.OkCancel;
            // The popup is capped in size and otherwise sized to 70% of this panel. For example,
            // an 890×590 panel gives 623×413.
            wForm.MaximumSize = new Size(999, 555);

            wGrid.Dock = DockStyle.Fill;
            wGrid.AlternateRows = true;
            wGrid.ScrollBars = ScrollBars.Vertical;

            wForm.Controls.Add(wGrid);
            wForm.Size = new Size((int)(this.Width * 0.7), (int)(this.Height * 0.7));
            #endregion

            #region Adding Options
            if (e.ColumnIndex == mainGrid.Columns.Count - 2)
            {
                // available-versions

                            #region Setting title
                wForm.Text = Selection.AvailableVersions; // title
                #endregion

                #region Adding columns
                // The radio column's cell value is an object[] of {checked, group}. The OK path
                // reads cell 0 as a bool to find the chosen row.
                wGrid.AddRadioColumn("radio");

                wGrid.AddTextColumn("name", string.Empty, string.Empty, StringAlignment.Near);
                wGrid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                wGrid.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;

                wGrid.AddTextColumn("comp", Selection.AdditionalComponents, string.Empty, StringAlignment.Near);
                wGrid.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;

                wGrid.AddTextColumn("nIndex", Selection.IndexNumber, string.Empty);
                wGrid.Columns[3].Visible = zentaVio.MySession.Current.User.ShowIndexes;
                wGrid.Columns[3].SortMode = DataGridViewColumnSortMode.NotSortable;

                wGrid.AddTextColumn("diff", Selection.Differences, string.Empty, StringAlignment.Near);
                wGrid.Columns[4].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                wGrid.Columns[4].SortMode = DataGridViewColumnSortMode.NotSortable;
                #endregion

                #region Filling with values
                foreach (UnitPerformanceResult vUnit in this.performanceResults[rowCode].units)
                {
                    row.Clear();
                    // The row holding the currently set version starts checked.
                    row.Add(new Object[] { vUnit == this.performanceResults[rowCode].unitSetPerformance, "versions" });
                    row.Add(vUnit.unit.item.Trim());
                    row.Add(vUnit.unit.item_2.Trim() + " " + vUnit.unit.item_3.Trim() + " " + vUnit.unit.item_4.Trim() + " " + vUnit.unit.item_5.Trim());
                    // The popup picks the rate by the user's country, while FillUnitRow picks it
                    // by the price setting. Each row shows the currently set unit's rate, or a
                    // dash when it is missing or the row's unit code is out of production.
                    if (MySession.Current.User.Country == "it")
                    {
                        if (this.performanceResults[rowCode].unitSetPerformance.unit.rateItaly != null & !IsOOP(Aldenex.Utilities.UnitVersion.GetUnitCode(vUnit.unit.item)))
                        {
                            row.Add(this.performanceResults[rowCode].unitSetPerformance.unit.rateItaly.Value.ToString());
                        }
                        else
                        {
                            row.Add("-");
                        }
                    }
                    else
                    {
                        if (this.performanceResults[rowCode].unitSetPerformance.unit.rateForeign != null & !IsOOP(Aldenex.Utilities.UnitVersion.GetUnitCode(vUnit.unit.item)))
                        {
                            row.Add(this.performanceResults[rowCode].unitSetPerformance.unit.rateForeign.Value.ToString());
                        }
                        else
                        {
                            row.Add("-");
                        }
                    }
                    // Lists only the dimensions that differ from the currently set version, in app
                    // length units. Height is labelled SizeHeight, length SizeWidth and depth
                    // SizeLength, matching the main grid headers.
                    string vDifferences = string.Empty;
                    if (vUnit.dimensions.height.value != this.performanceResults[rowCode].unitSetPerformance.dimensions.height.value)
                    {
                        vDifferences += Selection.SizeHeight + ": " + Generic.ConvertTo(vUnit.dimensions.height.value, Generic.AldenexSystem.Length, MySession.Current.AppSystem.Length).ToString(true) + " ";
                    }
                    if (vUnit.dimensions.length.value != this.performanceResults[rowCode].unitSetPerformance.dimensions.length.value)
                    {
                        vDifferences += Selection.SizeWidth + ": " + Generic.ConvertTo(vUnit.dimensions.length.value, Generic.AldenexSystem.Length, MySession.Current.AppSystem.Length).ToString(true) + " ";
                    }
                    if (vUnit.dimensions.depth.value != this.performanceResults[rowCode].unitSetPerformance.dimensions.depth.value)
                    {
                        vDifferences += Selection.SizeLength + ": " + Generic.ConvertTo(vUnit.dimensions.depth.value, Generic.AldenexSystem.Length, MySession.Current.AppSystem.Length).ToString(true);
                    }
                    row.Add(vDifferences);
                    wGrid.AddRow(row.ToArray());
                }
                #endregion
            }
            else if (e.ColumnIndex == mainGrid.Columns.Count - 1)
            {
                // available-fanspeed

                #region Setting title
                wForm.Text = Selection.AvailableFanSpeed; // title
                #endregion

                #region Adding columns
                wGrid.AddRadioColumn("radio");

                wGrid.AddTextColumn("speed", Selection.FanSpeed, string.Empty);
                wGrid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                wGrid.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;

                wGrid.AddTextColumn("pftot", Selection.CoolingPower, Generic.ConvertTo(1, Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).UnitSymbol);
                wGrid.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;

                wGrid.AddTextColumn("pfsens", Selection.CoolingSensiblePower, Generic.ConvertTo(1, Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).UnitSymbol);
                wGrid.Columns[3].SortMode = DataGridViewColumnSortMode.NotSortable;

                wGrid.AddTextColumn("pttot", Selection.HeatingPower, Generic.ConvertTo(1, Generic.AldenexSystem.HeatingAbsorbedPower_Terminal, MySession.Current.AppSystem.HeatingAbsorbedPower_Terminal).UnitSymbol);
                wGrid.Columns[4].SortMode = DataGridViewColumnSortMode.NotSortable;

                wGrid.AddTextColumn("heads", Selection.EffectivePressure_air, Generic.ConvertTo(1, Generic.AldenexSystem.AirEffectivePressure, MySession.Current.AppSystem.AirEffectivePressure).UnitSymbol);
                wGrid.Columns[5].SortMode = DataGridViewColumnSortMode.NotSortable;

                wGrid.AddTextColumn("sound", Selection.SoundPower, Common.Usymb[(int)Common.ForceUnits.dBA]);
                wGrid.Columns[6].SortMode = DataGridViewColumnSortMode.NotSortable;

                wGrid.AddTextColumn("power", Selection.AbsorbedPower, Generic.ConvertTo(1, Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).UnitSymbol);
                wGrid.Columns[7].SortMode = DataGridViewColumnSortMode.NotSortable;
                #endregion

                #region Filling with values
                // Lists only the usable runset span. For example, indexUsableMin 1 and
                // indexUsableMax 3 give three rows, shown as V2, V3 and V4 for multispeed motors.
                for (int i = this.performanceResults[rowCode].runsets.indexUsableMin; i <= this.performanceResults[rowCode].runsets.indexUsableMax; i++)
                {
                    row.Clear();
                    row.Add(new Object[] { i == this.performanceResults[rowCode].runsets.indexSet, "speed" });

                    // Multispeed runsets are labelled V1, V2 and so on from the zero-based index.
                    // Other motors show the runset's attribute value with one decimal.
                    if (this.performanceResults[rowCode].unitPerformance.engineType == UnitEngineType.Multispeed)
                    {
                        row.Add("V" + (i + 1));
                    }
                    else
                    {
                        row.Add(Generic.Fmt_1d(this.performanceResults[rowCode].runsets[i].attributes.value, null));
                    }

                    if (this.performanceResults[rowCode].runsets[i].cool.powerTotal.usable)
                    {
                        row.Add(Generic.ConvertTo(this.performanceResults[rowCode].runsets[i].cool.powerTotal.value, Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).ToString());
                    }
                    else
                    {
                        row.Add("-");
                    }

                    if (this.performanceResults[rowCode].runsets[i].cool.powerSensible.usable)
                    {
                        row.Add(Generic.ConvertTo(this.performanceResults[rowCode].runsets[i].cool.powerSensible.value, Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).ToString());
                    }
                    else
                    {
                        row.Add("-");
                    }

                    if (this.performanceResults[rowCode].runsets[i].heat.power.usable)
                    {
                        row.Add(Generic.ConvertTo(this.performanceResults[rowCode].runsets[i].heat.power.value, Generic.AldenexSystem.HeatingAbsorbedPower_Terminal, MySession.Current.AppSystem.HeatingAbsorbedPower_Terminal).ToString());
                    }
                    else
                    {
                        row.Add("-");
                    }

                    if (this.performanceResults[rowCode].runsets[i].prevalence.usable)
                    {
                        row.Add(Generic.ConvertTo(this.performanceResults[rowCode].runsets[i].prevalence.value, Generic.AldenexSystem.AirEffectivePressure, MySession.Current.AppSystem.AirEffectivePressure).ToString());
                    }
                    else
                    {
                        row.Add("-");
                    }

                    if (this.performanceResults[rowCode].runsets[i].soundPower.usable)
                    {
                        row.Add(Generic.Fmt_1d(this.performanceResults[rowCode].runsets[i].soundPower.value, null));
                    }
                    else
                    {
                        row.Add("-");
                    }

                    row.Add(Generic.ConvertTo(this.performanceResults[rowCode].runsets[i].electricalConsuption.value, Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).ToString());

                    wGrid.AddRow(row.ToArray());
                }
                #endregion
            }
            #endregion

            #region Configuration Options Window
            // Changes are applied only on OK. Cancel leaves the result and the grid row untouched.
            if (wForm.ShowDialog(this) == DialogResult.OK)
            {
                if (e.ColumnIndex == mainGrid.Columns.Count - 2)
                {
                    // config-unit
                    wSelectedRow = 0;
                    while (wSelectedRow < wGrid.Rows.Count)
                    {
                        // Stops at the first row whose radio cell is true. That row's position is
                        // the chosen entry.
                        if ((bool)wGrid.Rows[wSelectedRow].Cells[0].Value) break;
                        wSelectedRow++;
                    }
                    // Popup rows come straight from units, so the row position indexes units
                    // directly.
                    this.performanceResults[rowCode].unitSetPerformance = this.performanceResults[rowCode].units[wSelectedRow];
                }
                else if (e.ColumnIndex == mainGrid.Columns.Count - 1)
                {
                    // config-fan
                    wSelectedRow = 0;
                    while (wSelectedRow < wGrid.Rows.Count)
                    {
                        if ((bool)wGrid.Rows[wSelectedRow].Cells[0].Value) break;
                        wSelectedRow++;
                    }
                    // Rows were generated from indexUsableMin upward, so the row number is
                    // offset by indexUsableMin to get the runset.
                    this.performanceResults[rowCode].runsets.indexSet = this.performanceResults[rowCode].runsets.indexUsableMin + wSelectedRow;
                }
                // Rebuilds the row from the changed result and writes it into the clicked grid
                // row, leaving the sort order as it is.
                this.UpdateResultsGrid(mainGrid, rowCode, e.RowIndex);
            }
            #endregion
        }

        /// <summary>
        /// Opens a detail tab for the double-clicked result. The header row (RowIndex −1) is
        /// ignored.
        /// </summary>
        private void GridCell_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;

            BasicGrid mainGrid = (BasicGrid)sender;
            // Uses the hidden list index, not the grid row, because the grid is sorted.
            int rowCode = int.Parse(mainGrid.Rows[e.RowIndex].Cells[0].Value.ToString());

            // The result object itself is passed, including any version or speed chosen in the
            // popups.
            Check_FC newTab = new Check_FC(this.performanceResults[rowCode]);
            this.Cursor = Cursors.WaitCursor;
            // The title comes from the first unit of the result's unitPerformance, not from the
            // currently set version.
            newTab.Title = Generic.GetUnitFullName(Aldenex.Utilities.UnitVersion.GetUnitCode(this.performanceResults[rowCode].unitPerformance.units[0].item));
            newTab.Show(Common.FindControl<TabPage>(this));
            this.Cursor = Cursors.Default;
        }
        #endregion

        #region Auxiliary Methods
        /// <summary>
        /// Builds the code shown in the main grid: the trimmed item, then the non-blank trimmed
        /// item_2..item_5 in parentheses. For example, "U1" with item_2 "A" and item_4 "B" gives
        /// "U1 (A, B)". With no extras it gives just "U1".
        /// </summary>
        string BuildCommercialCode(Aldenex.RalvaNo.Unit unit)
        {
            List<string> item_additives = new List<string>();

            if (unit.item_2.Trim().Length > 0) item_additives.Add(unit.item_2.Trim());
            if (unit.item_3.Trim().Length > 0) item_additives.Add(unit.item_3.Trim());
            if (unit.item_4.Trim().Length > 0) item_additives.Add(unit.item_4.Trim());
            if (unit.item_5.Trim().Length > 0) item_additives.Add(unit.item_5.Trim());

            return unit.item.Trim() + (item_additives.Count == 0 ? "" : " (" + string.Join(", ", item_additives.ToArray()) + ")");
        }
        #endregion

        #region Data Graphic Methods
        private enum ReynoldsIcon { high, average, low };

        /// <summary>
        /// Good and InTolerance both map to the OK icon and anything else to the alert icon. The
        /// image is scaled to 16×16 for grid cells.
        /// </summary>
        private Image GetReynoldsImage(AttributeResult reynolds)
        {
            Image resultImage;

            if (reynolds == AttributeResult.Good)
                resultImage = Resources.icoOK;
            else if (reynolds == AttributeResult.InTolerance)
                resultImage = Resources.icoOK;
            else
                resultImage = Resources.icoALERT;

            return Generic.ScaleImage(resultImage, 16, 16);
        }

        /// <summary>
        /// Maps Good to the high label, InTolerance to the average label and any other result to
        /// the low label.
        /// </summary>
        private string GetReynoldsTag(AttributeResult reynolds)
        {
            string reynoldsTag;

            if (reynolds == AttributeResult.Good)
                reynoldsTag = Selection.Reynolds_score_high;
            else if (reynolds == AttributeResult.InTolerance)
                reynoldsTag = Selection.Reynolds_score_avg;
            else
                reynoldsTag = Selection.Reynolds_score_low;

            return reynoldsTag;
        }
        #endregion

        #region Additional Events
        /// <summary>
        /// With a two-pipe plant, heating shares cooling's glycol percentage. Any glycol edit
        /// copies the cooling value over heating, so the heating row cannot hold a different value
        /// while "2T" is selected.
        /// </summary>
        void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
        {
            // Needs a PlantType selection, because ToString is called on SelectedValue.
            if (this.PlantType.SelectedValue.ToString() == "2T")
            {
                this.Heating.Glycol.InputValue = this.Cooling.Glycol.InputValue;
            }
        }

        /// <summary>
        /// Keeps powerSupply in step with the combo. SetOperatingData reads the field, not the
        /// combo.
        /// </summary>
        void PowerSupplyType_IndexChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // An index of −1 (no selection) leaves the previous power supply in place.
            if (e.NewIndex != -1) this.powerSupply = (UnitPowerSupply)e.NewValue;
        }
        #endregion

        #region Measure Systems
        /// <summary>
        /// The Aldenex, Imperial and International cases change the shared converter object in
        /// place. The User case swaps in the session's user system. Any other value leaves every
        /// control as it was.
        /// </summary>
        private void UpdateMeasureSystem()
        {
            // The converter is updated first. A value outside the four cases returns before any
            // control is touched.
            switch (this.mSystem)
            {
                case MeasureSystems.Aldenex: this.mSystem_converter.SetAldenexSystem(); break;
                case MeasureSystems.UserDefined: this.mSystem_converter = MySession.Current.UserSystem; break;
                case MeasureSystems.Imperial: this.mSystem_converter.SetImperialSystem(); break;
                case MeasureSystems.International: this.mSystem_converter.SetInternationalSystem(); break;
                default: return;
            }

            // Every unit-bearing row is switched to the new system. SoundPower, Glycol and the
            // combos are not listed here, so their display stays as it was.
            this.AirFlow.MeasureSystem = mSystem;
            this.EffectivePressure_air.MeasureSystem = mSystem;
            this.AbsorbedPower.MeasureSystem = mSystem;

            this.SizeHeight.MeasureSystem = mSystem;
            this.SizeLength.MeasureSystem = mSystem;
            this.SizeDepth.MeasureSystem = mSystem;

            this.Cooling.AirTemperature.MeasureSystem = mSystem;
            this.Cooling.RelativeHumidity.MeasureSystem = mSystem;
            this.Cooling.WetAirTemperature.MeasureSystem = mSystem;
            this.Cooling.WaterInTemperature.MeasureSystem = mSystem;
            this.Cooling.WaterOutTemperature.MeasureSystem = mSystem;
            this.Cooling.WaterFlow.MeasureSystem = mSystem;
            this.Cooling.OutTotalCapacity.MeasureSystem = mSystem;
            this.Cooling.OutSensibleCapacity.MeasureSystem = mSystem;

            this.Heating.AirTemperature.MeasureSystem = mSystem;
            this.Heating.RelativeHumidity.MeasureSystem = mSystem;
            this.Heating.WaterInTemperature.MeasureSystem = mSystem;
            this.Heating.WaterOutTemperature.MeasureSystem = mSystem;
            this.Heating.WaterFlow.MeasureSystem = mSystem;
            this.Heating.OutTotalCapacity.MeasureSystem = mSystem;
        }
        #endregion

        #region Additional Methods

        /// <summary>
        /// Reads the whole form into new EnvironmentSet and UnitSelection objects and checks them.
        /// Only when every check passes does it replace room and unitSelection. A false return
        /// leaves both fields holding the previously accepted state.
        /// </summary>
        private bool SetOperatingData()
        {
            // Working copies. An early return discards them, so a partial set never reaches room
            // or unitSelection.
            EnvironmentSet tempEnvSet = new EnvironmentSet();
            UnitSelection tempUnit = new UnitSelection();
            Aldenex.RalvaNo.Glycol tempGlycol = new Aldenex.RalvaNo.Glycol();

            #region Determine all provided initial values for EnvironmentSet and UnitSelection

            #region Global properties
            // A fan motor type is required. Calculate's index check normally stops this case
            // earlier.
            if (this.FanMotorType.SelectedValue == null) return false;
            // With any other glycol index, the Type is left at the default of a new Glycol.
            if (this.Glycol.SelectedIndex == 0) tempGlycol.Type = GlycolType.Ethylene;
            // Maps the plant combo's string tags to pipe systems. "2T" → TwoPipe,
            // "2T_RX" → TwoPipeResistance, "4T_RX" → FourPipeResistance, and anything else →
            // FourPipe. The tags must match those set in FillUpData.
            if (this.PlantType.SelectedValue.ToString() == "2T") tempEnvSet.systemPipesType = UnitSystemPipesType.TwoPipe;
            else if (this.PlantType.SelectedValue.ToString() == "2T_RX") tempEnvSet.systemPipesType = UnitSystemPipesType.TwoPipeResistance;
            else if (this.PlantType.SelectedValue.ToString() == "4T_RX") tempEnvSet.systemPipesType = UnitSystemPipesType.FourPipeResistance;
            else tempEnvSet.systemPipesType = UnitSystemPipesType.FourPipe;
            // Comes from the field updated by PowerSupplyType_IndexChanged.
            tempEnvSet.powerSupply = this.powerSupply;
            #endregion

            #region Cooling
            // Both modes are enabled on every call, whatever the boxes' visibility.
            tempEnvSet.cool.enabled = true;
            tempEnvSet.cool.temperatureAirDryBulb = this.Cooling.AirTemperature.InputValue.Value;
            // Index 0 means relative humidity was entered and wet bulb is derived. Otherwise wet
            // bulb was entered and humidity is derived.
            if (this.Cooling.AirCalculationMethod.SelectedIndex == 0)
            {
                tempEnvSet.cool.relativeHumidity = this.Cooling.RelativeHumidity.InputValue.Value;
                tempEnvSet.cool.temperatureAirWetBulb = wbAirCalculator.CalculateTemperatureWB(tempEnvSet.cool.temperatureAirDryBulb, tempEnvSet.cool.relativeHumidity);
            }
            else
            {
                tempEnvSet.cool.temperatureAirWetBulb = this.Cooling.WetAirTemperature.InputValue.Value;
                // The calculator is stateful. Dry bulb and wet bulb must be set before GetRH reads
                // them.
                wbAirCalculator.SetTempDB(tempEnvSet.cool.temperatureAirDryBulb);
                wbAirCalculator.SetTempWB(tempEnvSet.cool.temperatureAirWetBulb);
                tempEnvSet.cool.relativeHumidity = wbAirCalculator.GetRH();
            }
            tempEnvSet.cool.temperatureWaterIn = this.Cooling.WaterInTemperature.InputValue.Value;
            // Index 1 means water flow was entered. The outlet temperature is then set to 0 and
            // the flag tells the later checks to skip the outlet tests.
            if (this.Cooling.WaterCalculationMethod.SelectedIndex == 1)
            {
                // The 0 here is a marker for flow mode. The ΔT checks below and in Calculate skip
                // it because waterFlowSelected is true.
                tempEnvSet.cool.temperatureWaterOut = 0;
                tempEnvSet.cool.waterFlow = this.Cooling.WaterFlow.InputValue.Value;
                tempEnvSet.cool.waterFlowSelected = true;
                tempUnit.cool.waterFlow = this.Cooling.WaterFlow.InputValue.Value;
            }
            else
            {
                tempEnvSet.cool.waterFlow = 0;
                tempEnvSet.cool.waterFlowSelected = false;
                tempUnit.cool.waterFlow = null;
                tempEnvSet.cool.temperatureWaterOut = this.Cooling.WaterOutTemperature.InputValue.Value;
            }
            // A 0% input leaves glycol disabled and the glycol object unassigned.
            tempEnvSet.cool.glycolEnabled = !(this.Cooling.Glycol.InputValue == 0);
            if (tempEnvSet.cool.glycolEnabled)
            {
                tempGlycol.Percentage = this.Cooling.Glycol.InputValue.Value;
                // Heating gets its own glycol object, so its percentage does not change this one.
                tempEnvSet.cool.glycol = tempGlycol;
            }
            if (this.Cooling.OutTotalCapacity.InputValue != null)
            {
                tempEnvSet.cool.powerTotal = this.Cooling.OutTotalCapacity.InputValue.Value;
            }
            // The total tolerance is read even when no total was entered. The filter in Calculate
            // uses it only when a total is present.
            tempEnvSet.cool.powerTotalTolerance = (double)Cooling.OutTotalCapacity.Percentage.SelectedItem;
            // Sensible capacity and its tolerance are optional together. Without a value neither
            // is set.
            if (this.Cooling.OutSensibleCapacity.InputValue != null)
            {
                tempEnvSet.cool.powerSensible = this.Cooling.OutSensibleCapacity.InputValue.Value;
                tempEnvSet.cool.powerSensibleTolerance = (double)Cooling.OutSensibleCapacity.Percentage.SelectedItem;
            }
            #endregion

            #region Heating
            // Heating humidity is always entered directly, so wet bulb is always derived here. The
            // box has no wet-bulb path.
            tempEnvSet.heat.enabled = true;
            tempEnvSet.heat.temperatureAirDryBulb = this.Heating.AirTemperature.InputValue.Value;
            tempEnvSet.heat.relativeHumidity = this.Heating.RelativeHumidity.InputValue.Value;
            tempEnvSet.heat.temperatureAirWetBulb = wbAirCalculator.CalculateTemperatureWB(tempEnvSet.heat.temperatureAirDryBulb, tempEnvSet.heat.relativeHumidity);
            // With TwoPipeResistance ("2T_RX"), heating water inputs are not read at all. The heat water
            // fields keep the defaults of a new EnvironmentSet.
            if (tempEnvSet.systemPipesType != UnitSystemPipesType.TwoPipeResistance)
            {
                tempEnvSet.heat.temperatureWaterIn = this.Heating.WaterInTemperature.InputValue.Value;
                if (this.Heating.WaterCalculationMethod.SelectedIndex == 1)
                {
                    tempEnvSet.heat.temperatureWaterOut = 0;
                    tempEnvSet.heat.waterFlow = this.Heating.WaterFlow.InputValue.Value;
                    tempEnvSet.heat.waterFlowSelected = true;
                    tempUnit.heat.waterFlow = this.Heating.WaterFlow.InputValue.Value;
                }
                else
                {
                    tempEnvSet.heat.waterFlow = 0;
                    tempEnvSet.heat.waterFlowSelected = false;
                    tempUnit.heat.waterFlow = null;
                    tempEnvSet.heat.temperatureWaterOut = this.Heating.WaterOutTemperature.InputValue.Value;
                }
                tempEnvSet.heat.glycolEnabled = !(this.Heating.Glycol.InputValue == 0);
                if (tempEnvSet.heat.glycolEnabled)
                {
                    Aldenex.RalvaNo.Glycol heatGlycol = new Aldenex.RalvaNo.Glycol();
                    // Copies the cooling glycol type into a separate object, so heating keeps its
                    // own percentage.
                    heatGlycol.Type = tempGlycol.Type;
                    heatGlycol.Percentage = this.Heating.Glycol.InputValue.Value;
                    tempEnvSet.heat.glycol = heatGlycol;
                }
            }
            // Heating power and its tolerance are set together, and only when a value is entered.
            if (this.Heating.OutTotalCapacity.InputValue != null)
            {
                tempEnvSet.heat.power = this.Heating.OutTotalCapacity.InputValue.Value;
                tempEnvSet.heat.powerTolerance = (double)Heating.OutTotalCapacity.Percentage.SelectedItem;
            }
            #endregion

            #region UnitSelection
            // The null "all" entries become null filters. Other values are boxed ints cast back to
            // their enums.
            if (this.InstallationType.SelectedValue == null) tempUnit.installationType = null;
            else tempUnit.installationType = (UnitInstallationType)this.InstallationType.SelectedValue;
            tempUnit.engineType = (UnitEngineType)this.FanMotorType.SelectedValue;
            if (this.FilterEfficiency.SelectedValue == null) tempUnit.filterEfficiency = null;
            else tempUnit.filterEfficiency = (UnitFilterEfficiency)this.FilterEfficiency.SelectedValue;
            // A null air flow disables the air-flow filter and switches effective pressure to the
            // forced field below.
            if (this.AirFlow.InputValue != null)
            {
                tempUnit.airFlow = this.AirFlow.InputValue;
                tempUnit.airFlowTolerance = (double)this.AirFlow.Percentage.SelectedItem;
            }
            else tempUnit.airFlow = null;
            // Without an air flow, the pressure is forced as a fixed value. With one, it becomes a
            // tolerance match. Both share the tolerance read here.
            if (this.EffectivePressure_air.InputValue != null)
            {
                if (tempUnit.airFlow == null)
                    tempUnit.prevalenceForced = this.EffectivePressure_air.InputValue.Value;
                else tempUnit.prevalence = this.EffectivePressure_air.InputValue;
                tempUnit.prevalenceTolerance = (double)this.EffectivePressure_air.Percentage.SelectedItem;
            }
            else
            {
                tempUnit.prevalence = null;
                tempUnit.prevalenceForced = null;
            }
            // Absorbed power, sound power and the three sizes follow one pattern: value plus
            // tolerance when entered, null otherwise.
            if (this.AbsorbedPower.InputValue != null)
            {
                tempUnit.electricalPowerConsumption = this.AbsorbedPower.InputValue;
                tempUnit.electricalPowerConsumptionTolerance = (double)this.AbsorbedPower.Percentage.SelectedItem;
            }
            else tempUnit.electricalPowerConsumption = null;
            if (this.SoundPower.InputValue != null)
            {
                tempUnit.soundPowerGlobal = this.SoundPower.InputValue;
                tempUnit.soundPowerGlobalTolerance = (double)this.SoundPower.Percentage.SelectedItem;
            }
            else tempUnit.soundPowerGlobal = null;
            if (this.SizeHeight.InputValue != null)
            {
                tempUnit.height = this.SizeHeight.InputValue;
                tempUnit.heightTolerance = (double)this.SizeHeight.Percentage.SelectedItem;
            }
            else tempUnit.height = null;
            if (this.SizeLength.InputValue != null)
            {
                tempUnit.length = this.SizeLength.InputValue;
                tempUnit.lengthTolerance = (double)this.SizeLength.Percentage.SelectedItem;
            }
            else tempUnit.length = null;
            if (this.SizeDepth.InputValue != null)
            {
                tempUnit.depth = this.SizeDepth.InputValue;
                tempUnit.depthTolerance = (double)this.SizeDepth.Percentage.SelectedItem;
            }
            else tempUnit.depth = null;
            #endregion

            #endregion

            #region Check data accordingly to deifned limits
            // The single | runs both CheckLimits calls even when the first fails, so both objects
            // are always checked.
            if (!tempEnvSet.CheckLimits() | !tempUnit.CheckLimits()) return false;
            #endregion

            #region Check some additional data
            // Cooling needs an outlet warmer than the inlet by at most MAX_COOL_DT unless flow was
            // given. For example, in 7 and out 7 fails, and in 7 and out 16 passes at exactly 9.
            if (tempEnvSet.cool.enabled)
            {
                if (!tempEnvSet.cool.waterFlowSelected & tempEnvSet.cool.temperatureWaterOut <= tempEnvSet.cool.temperatureWaterIn) return false;
                if (!tempEnvSet.cool.waterFlowSelected)
                {
                    if (tempEnvSet.cool.temperatureWaterOut <= tempEnvSet.cool.temperatureWaterIn) return false;
                    if (tempEnvSet.cool.temperatureWaterOut - tempEnvSet.cool.temperatureWaterIn > MAX_COOL_DT) return false;
                }
            }
            if (tempEnvSet.heat.enabled)
            {
                if (tempEnvSet.systemPipesType != UnitSystemPipesType.TwoPipeResistance)
                {
                    if (!tempEnvSet.heat.waterFlowSelected & tempEnvSet.heat.temperatureWaterOut >= tempEnvSet.heat.temperatureWaterIn) return false;
                }
                // This heating ΔT limit is applied for every plant type unless water flow was
                // given, including TwoPipeResistance where the water fields were not read.
                if (!tempEnvSet.heat.waterFlowSelected && tempEnvSet.heat.temperatureWaterIn - tempEnvSet.heat.temperatureWaterOut > MAX_HEAT_DT) return false;
            }
            #endregion

            #region Switch to real selection and return true
            // Reached only when every check passed. From here on, Calculate and the final checks
            // use these objects.
            this.room = tempEnvSet;
            this.unitSelection = tempUnit;
            return true;
            #endregion
        }

        #region Buid Results UI
        /// <summary>
        /// Adds the 22 columns in a fixed order and then one row per result. FillUnitRow has to
        /// produce values, colors and tooltips in that same order and count. The grid is sorted by
        /// Code, so row positions stop matching list indexes.
        /// </summary>
        private void FillResultsGrid(BasicGrid rGrid)
        {
            #region Fill columns
            // Layout is suspended while the columns and rows are added and resumed at the end.
            rGrid.SuspendLayout();

            // Hidden column 0 holds each row's index into performanceResults. Every grid handler
            // depends on it after sorting.
            rGrid.AddTextColumn("index", "", "", StringAlignment.Near, Color.White, Color.Black);
            rGrid.Columns[0].Visible = false;
            rGrid.AddTextColumn("Code", Selection.calc_UnitModel, null, StringAlignment.Near, Color.White, Color.Black, true); // Titolo Modello
            rGrid.Columns[1].Frozen = true;
            // Visible only when the user may see indexes. FillUnitRow still fills it, with a dash
            // when hidden.
            rGrid.AddTextColumn("Nindex", Selection.IndexNumber, "#", Color.White, Color.Black, true); // indice di fornitura
            rGrid.Columns[2].Visible = zentaVio.MySession.Current.User.ShowIndexes;
            rGrid.AddTextColumn("sizeH", Selection.SizeHeight, Generic.ConvertTo(1, Generic.AldenexSystem.Length, this.mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true); // Altezza
            rGrid.AddTextColumn("sizeL", Selection.SizeWidth, Generic.ConvertTo(1, Generic.AldenexSystem.Length, this.mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true); // Larghezza
            rGrid.AddTextColumn("sizeD", Selection.SizeLength, Generic.ConvertTo(1, Generic.AldenexSystem.Length, this.mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true); // Profondita'

            // The speed column header changes with the motor type. Each row's cell comes from the
            // result's own engine type.
            if ((UnitEngineType)this.FanMotorType.SelectedValue == UnitEngineType.Inverter)
                rGrid.AddTextColumn("speed", Selection.InverterFanSupplyControl, string.Empty, Color.White, Color.Black, true);
            else
                rGrid.AddTextColumn("speed", Selection.FanSpeed, string.Empty, Color.White, Color.Black, true);

            rGrid.AddTextColumn("airRange", Selection.AirFlow + Environment.NewLine + Selection.MinMaxRange, Generic.ConvertTo(1, Generic.AldenexSystem.AirFlow, this.mSystem_converter.AirFlow).UnitSymbol, Color.White, Color.Black);
            rGrid.AddTextColumn("airFlow", Selection.AirFlow, Generic.ConvertTo(1, Generic.AldenexSystem.AirFlow, this.mSystem_converter.AirFlow).UnitSymbol, Color.White, Color.Black);
            // Green groups the five cooling columns and red the three heating columns. FillUnitRow
            // fills each group with dashes when that mode is disabled.
            Color cColor = rGrid.PresetColor(BasicGrid.ColorPresets.Green);
            rGrid.AddTextColumn("coolingPtRange", Selection.CoolingPower + Environment.NewLine + Selection.MinMaxRange, Generic.ConvertTo(1, Generic.AldenexSystem.CoolingCapacity_Terminal, this.mSystem_converter.CoolingCapacity_Terminal).UnitSymbol, cColor, Color.Black);
            rGrid.AddTextColumn("coolingPt", Selection.CoolingPower, Generic.ConvertTo(1, Generic.AldenexSystem.CoolingCapacity_Terminal, this.mSystem_converter.CoolingCapacity_Terminal).UnitSymbol, cColor, Color.Black, true);
            rGrid.AddTextColumn("coolingPsRange", Selection.CoolingSensiblePower + Environment.NewLine + Selection.MinMaxRange, Generic.ConvertTo(1, Generic.AldenexSystem.CoolingCapacity_Terminal, this.mSystem_converter.CoolingCapacity_Terminal).UnitSymbol, cColor, Color.Black);
            rGrid.AddTextColumn("coolingPs", Selection.CoolingSensiblePower, Generic.ConvertTo(1, Generic.AldenexSystem.CoolingCapacity_Terminal, this.mSystem_converter.CoolingCapacity_Terminal).UnitSymbol, cColor, Color.Black, true);
            rGrid.AddTextColumn("coolingDp", Selection.WaterPressureDrops, Generic.ConvertTo(1, Generic.AldenexSystem.WaterPressureDrops, this.mSystem_converter.WaterPressureDrops).UnitSymbol, cColor, Color.Black);
            Color hColor = rGrid.PresetColor(BasicGrid.ColorPresets.Red);
            rGrid.AddTextColumn("heatingPtRange", Selection.HeatingPower + Environment.NewLine + Selection.MinMaxRange, Generic.ConvertTo(1, Generic.AldenexSystem.HeatingCapacity_Terminal, this.mSystem_converter.HeatingCapacity_Terminal).UnitSymbol, hColor, Color.Black);
            rGrid.AddTextColumn("heatingPt", Selection.HeatingPower, Generic.ConvertTo(1, Generic.AldenexSystem.HeatingCapacity_Terminal, this.mSystem_converter.HeatingCapacity_Terminal).UnitSymbol, hColor, Color.Black, true);
            rGrid.AddTextColumn("heatingDp", Selection.WaterPressureDrops, Generic.ConvertTo(1, Generic.AldenexSystem.WaterPressureDrops, this.mSystem_converter.WaterPressureDrops).UnitSymbol, hColor, Color.Black);
            rGrid.AddTextColumn("heads", Selection.EffectivePressure_air, Generic.ConvertTo(1, Generic.AldenexSystem.AirEffectivePressure, this.mSystem_converter.AirEffectivePressure).UnitSymbol, Color.White, Color.Black, true);
            rGrid.AddTextColumn("soundPower", Selection.SoundPower, Common.Usymb[(int)Common.ForceUnits.dBA], Color.White, Color.Black, true);
            rGrid.AddTextColumn("absPower", Selection.AbsorbedPower, Generic.ConvertTo(1, Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, this.mSystem_converter.CoolingAbsorbedPower_Terminal).UnitSymbol, Color.White, Color.Black);
            
            // These two image columns must stay last. GridCell_CellClick identifies them as
            // Count−2 and Count−1.
            rGrid.AddImageColumn("versions", Selection.AvailableVersions, StringAlignment.Center, Color.White, Color.Black);
            rGrid.AddImageColumn("speeds", Selection.AvailableFanSpeed, StringAlignment.Center, Color.White, Color.Black);
            #endregion

            #region Fill rows
            List<object> values;
            List<Color> colors;
            List<string> tooltips;

            // Rows follow list order here. The hidden index records that order before the sort
            // reorders the rows.
            foreach (PerformanceResults resultPerformance in this.performanceResults)
            {
                FillUnitRow(resultPerformance, out values, out colors, out tooltips);
                rGrid.AddRow(values.ToArray(), colors.ToArray(), tooltips.ToArray());
            }

            // Sorting by Code is why rows are matched to results through column 0 and not by
            // position.
            rGrid.Sort(rGrid.Columns["Code"], ListSortDirection.Ascending);

            rGrid.ResumeLayout();
            #endregion
        }

        /// <summary>
        /// Rewrites one grid row. rowIndex is the index into performanceResults and gridIndex is
        /// the visible row that shows it. The two differ after sorting.
        /// </summary>
        private void UpdateResultsGrid(BasicGrid rGrid, int rowIndex, int gridIndex)
        {
            // Sanity Checking
            if (rowIndex < 0 | rowIndex > rGrid.Rows.Count) return;

            List<object> row;
            List<Color> colors;
            List<string> tooltips;
            // Builds the full row exactly as FillResultsGrid does, so the column count matches.
            FillUnitRow(this.performanceResults[rowIndex], out row, out colors, out tooltips);

            // Update grid
            for (int curCol = 0; curCol < rGrid.Columns.Count; curCol++)
            {
                // Writes value, color and tooltip for each column, including the hidden index and
                // the icons.
                rGrid.CellValue(row[curCol], curCol, gridIndex);
                rGrid.CellColor(colors[curCol], curCol, gridIndex);
                rGrid.CellToolTip(tooltips[curCol], curCol, gridIndex);
            }
        }

        /// <summary>
        /// Produces one entry per grid column, in column order. For example, 6 leading columns,
        /// then speed, 2 air flow, 5 cooling, 3 heating, pressure, sound, power and 2 icons, giving
        /// 22. Cooling and heating add their full counts even when disabled, so alignment holds.
        /// Values are converted from internal units with mSystem_converter. The runset shown is
        /// indexSet, and the code and dimensions come from the currently set version.
        /// </summary>
        private void FillUnitRow(PerformanceResults unit_performance, out List<object> values, out List<Color> colors, out List<string> tooltips)
        {
            values = new List<object>();
            colors = new List<Color>();
            tooltips = new List<string>();

            // The first value is the result's position in the list (IndexOf), which must stay
            // stable while the grid is shown. The second is BuildCommercialCode of the currently
            // set version.
            int curRunset = unit_performance.runsets.indexSet;

            // Add index
            values.Add(this.performanceResults.IndexOf(unit_performance).ToString());
            colors.Add(Color.White);
            tooltips.Add(string.Empty);

            // Add commercial code
            values.Add(BuildCommercialCode(unit_performance.unitSetPerformance.unit));
            colors.Add(Color.White);
            tooltips.Add(string.Empty);

            // With indexes shown, the price setting picks the Italian or the foreign rate. A
            // missing rate shows a dash.
            if (zentaVio.MySession.Current.User.ShowIndexes)
            {
                if (Settings.Prices.Which == IndexNumbers.Italy)
                {
                    if (unit_performance.unitSetPerformance.unit.rateItaly != null)
                    {
                        values.Add(unit_performance.unitSetPerformance.unit.rateItaly.Value.ToString());
                        colors.Add(Color.White);
                        tooltips.Add(string.Empty);
                    }
                    else
                    {
                        values.Add("-");
                        // A missing index is flagged with the InTolerance colour and a
                        // partial-index tooltip.
                        colors.Add(Common.GetResultColor(AttributeResult.InTolerance));
                        tooltips.Add(Selection.alert_PartialRateIndex);
                    }
                }
                else
                {
                    if (unit_performance.unitSetPerformance.unit.rateForeign != null)
                    {
                        values.Add(unit_performance.unitSetPerformance.unit.rateForeign.Value.ToString());
                        colors.Add(Color.White);
                        tooltips.Add(string.Empty);
                    }
                    else
                    {
                        values.Add("-");
                        colors.Add(Common.GetResultColor(AttributeResult.InTolerance));
                        tooltips.Add(Selection.alert_PartialRateIndex);
                    }
                }
            }
            else
            {
                values.Add("-");
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
            }

            // Add dimensions
            values.Add(Generic.ConvertTo(unit_performance.unitSetPerformance.dimensions.height.value, Generic.AldenexSystem.Length, this.mSystem_converter.Length).ToString());
            // Each dimension cell is colored and given a tooltip from its verify result against
            // the requested size filter.
            colors.Add(Common.GetResultColor(unit_performance.unitSetPerformance.dimensions.height.verify));
            tooltips.Add(Common.GetResultName(unit_performance.unitSetPerformance.dimensions.height.verify));
            values.Add(Generic.ConvertTo(unit_performance.unitSetPerformance.dimensions.length.value, Generic.AldenexSystem.Length, this.mSystem_converter.Length).ToString());
            colors.Add(Common.GetResultColor(unit_performance.unitSetPerformance.dimensions.length.verify));
            tooltips.Add(Common.GetResultName(unit_performance.unitSetPerformance.dimensions.length.verify));
            values.Add(Generic.ConvertTo(unit_performance.unitSetPerformance.dimensions.depth.value, Generic.AldenexSystem.Length, this.mSystem_converter.Length).ToString());
            colors.Add(Common.GetResultColor(unit_performance.unitSetPerformance.dimensions.depth.verify));
            tooltips.Add(Common.GetResultName(unit_performance.unitSetPerformance.dimensions.depth.verify));

            // Add speed/score
            if (unit_performance.unitPerformance.engineType == UnitEngineType.Multispeed)
            {
                // Matches the popup labelling: runset index 0 shows as V1.
                values.Add("V" + (curRunset + 1));
                colors.Add(Color.White);
            }
            else
            {
                values.Add(Generic.Fmt_1d(unit_performance.runsets[curRunset].attributes.value, null));
                colors.Add(Color.White);
            }
            tooltips.Add(string.Empty);

            // Add airflow
            values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].airFlowMin, Generic.AldenexSystem.AirFlow, this.mSystem_converter.AirFlow) + "-" + Generic.ConvertTo(unit_performance.runsets[curRunset].airFlowMax, Generic.AldenexSystem.AirFlow, this.mSystem_converter.AirFlow));
            // The air-flow range cell joins the converted min and max with a hyphen and is not
            // colored.
            colors.Add(Color.White);
            tooltips.Add(string.Empty);
            values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].airFlow.value, Generic.AldenexSystem.AirFlow, this.mSystem_converter.AirFlow).ToString());
            colors.Add(Common.GetResultColor(unit_performance.runsets[curRunset].airFlow.verify));
            tooltips.Add(Common.GetResultName(unit_performance.runsets[curRunset].airFlow.verify));

            // Cooling
            if (unit_performance.room.cool.enabled)
            {
                // Cooling - Power Total Range
                values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].cool.powerTotalRangeMin, Generic.AldenexSystem.CoolingCapacity_Terminal, this.mSystem_converter.CoolingCapacity_Terminal) + "-" + Generic.ConvertTo(unit_performance.runsets[curRunset].cool.powerTotalRangeMax, Generic.AldenexSystem.CoolingCapacity_Terminal, this.mSystem_converter.CoolingCapacity_Terminal));
                // The range cell is not colored. The value cell next to it is colored from verify
                // unless the requested total was 0.
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
                // Cooling - Power Total Value
                values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].cool.powerTotal.value, Generic.AldenexSystem.CoolingCapacity_Terminal, this.mSystem_converter.CoolingCapacity_Terminal).ToString());
                // Only an input of exactly 0 forces white. A null input is not equal to 0, so it
                // still gets the verify color.
                if (this.Cooling.OutTotalCapacity.InputValue == 0)
                {
                    colors.Add(Color.White);
                    tooltips.Add(string.Empty);
                }
                else
                {
                    colors.Add(Common.GetResultColor(unit_performance.runsets[curRunset].cool.powerTotal.verify));
                    tooltips.Add(Common.GetResultName(unit_performance.runsets[curRunset].cool.powerTotal.verify));
                }

                // Cooling - Power Total Sensible
                values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].cool.powerSensibleRangeMin, Generic.AldenexSystem.CoolingCapacity_Terminal, this.mSystem_converter.CoolingCapacity_Terminal) + "-" + Generic.ConvertTo(unit_performance.runsets[curRunset].cool.powerSensibleRangeMax, Generic.AldenexSystem.CoolingCapacity_Terminal, this.mSystem_converter.CoolingCapacity_Terminal));
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
                values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].cool.powerSensible.value, Generic.AldenexSystem.CoolingCapacity_Terminal, this.mSystem_converter.CoolingCapacity_Terminal).ToString());
                if (this.Cooling.OutSensibleCapacity.InputValue == 0)
                {
                    colors.Add(Color.White);
                    tooltips.Add(string.Empty);
                }
                else
                {
                    colors.Add(Common.GetResultColor(unit_performance.runsets[curRunset].cool.powerSensible.verify));
                    tooltips.Add(Common.GetResultName(unit_performance.runsets[curRunset].cool.powerSensible.verify));
                }

                // Cooling - Pressure Drops
                values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].cool.pressureDrop, Generic.AldenexSystem.WaterPressureDrops, this.mSystem_converter.WaterPressureDrops).ToString());
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
            }
            else
            {
                // Five dashes keep the cooling group's five columns aligned when cooling is
                // disabled.
                values.Add("-");
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
                values.Add("-");
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
                values.Add("-");
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
                values.Add("-");
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
                values.Add("-");
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
            }

            // Heating
            if (unit_performance.room.heat.enabled)
            {
                // Heating - Power Total
                values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].heat.powerRangeMin, Generic.AldenexSystem.HeatingCapacity_Terminal, this.mSystem_converter.HeatingCapacity_Terminal) + "-" + Generic.ConvertTo(unit_performance.runsets[curRunset].heat.powerRangeMax, Generic.AldenexSystem.HeatingCapacity_Terminal, this.mSystem_converter.HeatingCapacity_Terminal));
                // Heating adds range, value and pressure drop, three columns, matching the three
                // dashes of the disabled branch.
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
                values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].heat.power.value, Generic.AldenexSystem.HeatingCapacity_Terminal, this.mSystem_converter.HeatingCapacity_Terminal).ToString());
                if (this.Heating.OutTotalCapacity.InputValue == 0)
                {
                    colors.Add(Color.White);
                    tooltips.Add(string.Empty);
                }
                else
                {
                    colors.Add(Common.GetResultColor(unit_performance.runsets[curRunset].heat.power.verify));
                    tooltips.Add(Common.GetResultName(unit_performance.runsets[curRunset].heat.power.verify));
                }

                // Heating - Pressure Drops
                if (this.PlantType.SelectedValue.ToString() == "2T_RX" || this.PlantType.SelectedValue.ToString() == "4T_RX")
                    values.Add("-");
                else
                    values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].heat.pressureDrop, Generic.AldenexSystem.WaterPressureDrops, this.mSystem_converter.WaterPressureDrops).ToString());
                // The pressure-drop value added just above is a dash for the "2T_RX" and "4T_RX"
                // plant types. That test reads the PlantType combo at the time the row is built.
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
            }
            else
            {
                values.Add("-");
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
                values.Add("-");
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
                values.Add("-");
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
            }

            // Effective Pressure
            if (unit_performance.runsets[curRunset].prevalence.usable && unit_performance.runsets[curRunset].prevalence.value > 0)
                values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].prevalence.value, Generic.AldenexSystem.AirEffectivePressure, this.mSystem_converter.AirEffectivePressure).ToString());
            else
                values.Add("-");
            // Effective pressure shows a dash when unusable or not above 0. The cell is still
            // colored from verify.
            colors.Add(Common.GetResultColor(unit_performance.runsets[curRunset].prevalence.verify));
            tooltips.Add(Common.GetResultName(unit_performance.runsets[curRunset].prevalence.verify));

            // Sound Pressure Global
            if (unit_performance.runsets[curRunset].soundPower.usable)
                values.Add(Generic.Fmt_1d(unit_performance.runsets[curRunset].soundPower.value, null));
            else
                values.Add("-");
            // Sound power is shown with one decimal and is not converted.
            colors.Add(Common.GetResultColor(unit_performance.runsets[curRunset].soundPower.verify));
            tooltips.Add(Common.GetResultName(unit_performance.runsets[curRunset].soundPower.verify));

            // Absorbed Power
            values.Add(Generic.ConvertTo(unit_performance.runsets[curRunset].electricalConsuption.value, Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, this.mSystem_converter.CoolingAbsorbedPower_Terminal).ToString());
            colors.Add(Common.GetResultColor(unit_performance.runsets[curRunset].electricalConsuption.verify));
            tooltips.Add(Common.GetResultName(unit_performance.runsets[curRunset].electricalConsuption.verify));

            // Two Icons							
            if (unit_performance.units.Count == 0)
            {
                // A null image leaves the versions cell empty. GridCell_CellClick likewise ignores
                // this cell when units is empty.
                values.Add(null);
            }
            else
            {
                values.Add(Generic.ScaleImage(Resources.barcode, 16, 16));
            }
            colors.Add(Color.White);
            tooltips.Add(Selection.AvailableVersions);

            // Same for speeds: no runsets gives no icon, and the click handler returns early.
            if (unit_performance.runsets.Count == 0)
            {
                values.Add(null);
            }
            else
            {
                values.Add(Generic.ScaleImage(Resources.redo, 16, 16));
            }
            colors.Add(Color.White);
            tooltips.Add(Selection.AvailableFanSpeed);
        }
        #endregion

        #endregion

        #region Component Designer
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer component container when disposing managed resources, and then
        /// lets BackPanel release its own resources.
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
        /// Designer layout. The rows are added to control_container in reverse of their on-screen
        /// order, because top-docked controls added first dock last. InstallationType ends up at y
        /// 25 and ShowAllResults at y 818, and the tab indexes 0..13 follow that top-to-bottom
        /// order.
        /// </summary>
        private void InitializeComponent()
        {
            this.FilterEfficiency = new BasicComboRow();
            this.FanMotorType = new BasicComboRow();
            this.InstallationType = new BasicComboRow();
            this.AirFlow = new BasicInputRow();
            this.EffectivePressure_air = new BasicInputRow();
            this.AbsorbedPower = new BasicInputRow();
            this.SoundPower = new BasicInputRow();
            this.SizeHeight = new BasicInputRow();
            this.SizeLength = new BasicInputRow();
            this.SizeDepth = new BasicInputRow();
            this.PlantType = new BasicComboRow();
            this.Glycol = new BasicComboRow();
            this.PowerSupplyType = new BasicComboRow();
            this.ShowAllResults = new BasicToggleRow();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Size = new Size(333, 590);
            // 
            // control_container
            // 
            this.control_container.Controls.Add(this.ShowAllResults);
            this.control_container.Controls.Add(this.Glycol);
            this.control_container.Controls.Add(this.PowerSupplyType);
            this.control_container.Controls.Add(this.PlantType);
            this.control_container.Controls.Add(this.SizeDepth);
            this.control_container.Controls.Add(this.SizeLength);
            this.control_container.Controls.Add(this.SizeHeight);
            this.control_container.Controls.Add(this.SoundPower);
            this.control_container.Controls.Add(this.AbsorbedPower);
            this.control_container.Controls.Add(this.EffectivePressure_air);
            this.control_container.Controls.Add(this.AirFlow);
            this.control_container.Controls.Add(this.FilterEfficiency);
            this.control_container.Controls.Add(this.FanMotorType);
            this.control_container.Controls.Add(this.InstallationType);
            this.control_container.MaximumSize = new Size(511, 0);
            this.control_container.MinimumSize = new Size(511, 0);
            this.control_container.Size = new Size(511, 886);
            // 
            // data_container
            // 
            this.data_container.Size = new Size(527, 590);
            this.data_container.Controls.SetChildIndex(this.control_container, 0);
            // 
            // FilterEfficiency
            // 
            this.FilterEfficiency.BackColor = Color.White;
            this.FilterEfficiency.Caption = "caption";
            this.FilterEfficiency.Dock = DockStyle.Top;
            this.FilterEfficiency.Items = new string[0];
            this.FilterEfficiency.Location = new Point(0, 147);
            this.FilterEfficiency.Name = "FilterEfficiency";
            this.FilterEfficiency.Padding = new Padding(7, 16, 7, 7);
            this.FilterEfficiency.SelectedIndex = -1;
            this.FilterEfficiency.Size = new Size(511, 61);
            this.FilterEfficiency.TabIndex = 2;
            // 
            // FanMotorType
            // 
            this.FanMotorType.BackColor = Color.White;
            this.FanMotorType.Caption = "caption";
            this.FanMotorType.Dock = DockStyle.Top;
            this.FanMotorType.Items = new string[0];
            this.FanMotorType.Location = new Point(0, 86);
            this.FanMotorType.Name = "FanMotorType";
            this.FanMotorType.Padding = new Padding(7, 16, 7, 7);
            this.FanMotorType.SelectedIndex = -1;
            this.FanMotorType.Size = new Size(511, 61);
            this.FanMotorType.TabIndex = 1;
            // 
            // InstallationType
            // 
            this.InstallationType.BackColor = Color.White;
            this.InstallationType.Caption = "caption";
            this.InstallationType.Dock = DockStyle.Top;
            this.InstallationType.Items = new string[0];
            this.InstallationType.Location = new Point(0, 25);
            this.InstallationType.Name = "InstallationType";
            this.InstallationType.Padding = new Padding(7, 16, 7, 7);
            this.InstallationType.SelectedIndex = -1;
            this.InstallationType.Size = new Size(511, 61);
            this.InstallationType.TabIndex = 0;
            // 
            // AirFlow
            // 
            this.AirFlow.BackColor = Color.White;
            this.AirFlow.Caption = "caption";
            this.AirFlow.Dock = DockStyle.Top;
            this.AirFlow.InputValue = 0;
            this.AirFlow.Location = new Point(0, 208);
            this.AirFlow.Name = "AirFlow";
            this.AirFlow.Padding = new Padding(7, 16, 7, 7);
            this.AirFlow.ShowCaption = true;
            this.AirFlow.ShowPercentage = true;
            this.AirFlow.Size = new Size(511, 61);
            this.AirFlow.TabIndex = 3;
            // 
            // EffectivePressure_air
            // 
            this.EffectivePressure_air.BackColor = Color.White;
            this.EffectivePressure_air.Caption = "caption";
            this.EffectivePressure_air.Dock = DockStyle.Top;
            this.EffectivePressure_air.InputValue = 0;
            this.EffectivePressure_air.Location = new Point(0, 269);
            this.EffectivePressure_air.Name = "EffectivePressure_air";
            this.EffectivePressure_air.Padding = new Padding(7, 16, 7, 7);
            this.EffectivePressure_air.ShowCaption = true;
            this.EffectivePressure_air.ShowPercentage = true;
            this.EffectivePressure_air.Size = new Size(511, 61);
            this.EffectivePressure_air.TabIndex = 4;
            // 
            // AbsorbedPower
            // 
            this.AbsorbedPower.BackColor = Color.White;
            this.AbsorbedPower.Caption = "caption";
            this.AbsorbedPower.Dock = DockStyle.Top;
            this.AbsorbedPower.InputValue = 0;
            this.AbsorbedPower.Location = new Point(0, 330);
            this.AbsorbedPower.Name = "AbsorbedPower";
            this.AbsorbedPower.Padding = new Padding(7, 16, 7, 7);
            this.AbsorbedPower.ShowCaption = true;
            this.AbsorbedPower.ShowPercentage = true;
            this.AbsorbedPower.Size = new Size(511, 61);
            this.AbsorbedPower.TabIndex = 5;
            // 
            // SoundPower
            // 
            this.SoundPower.BackColor = Color.White;
            this.SoundPower.Caption = "caption";
            this.SoundPower.Dock = DockStyle.Top;
            this.SoundPower.InputValue = 0;
            this.SoundPower.Location = new Point(0, 391);
            this.SoundPower.Name = "SoundPower";
            this.SoundPower.Padding = new Padding(7, 16, 7, 7);
            this.SoundPower.ShowCaption = true;
            this.SoundPower.ShowPercentage = true;
            this.SoundPower.Size = new Size(511, 61);
            this.SoundPower.TabIndex = 6;
            // 
            // SizeHeight
            // 
            this.SizeHeight.BackColor = Color.White;
            this.SizeHeight.Caption = "caption";
            this.SizeHeight.Dock = DockStyle.Top;
            this.SizeHeight.InputValue = 0;
            this.SizeHeight.Location = new Point(0, 452);
            this.SizeHeight.Name = "SizeHeight";
            this.SizeHeight.Padding = new Padding(7, 16, 7, 7);
            this.SizeHeight.ShowCaption = true;
            this.SizeHeight.ShowPercentage = true;
            this.SizeHeight.Size = new Size(511, 61);
            this.SizeHeight.TabIndex = 7;
            // 
            // SizeLength
            // 
            this.SizeLength.BackColor = Color.White;
            this.SizeLength.Caption = "caption";
            this.SizeLength.Dock = DockStyle.Top;
            this.SizeLength.InputValue = 0;
            this.SizeLength.Location = new Point(0, 513);
            this.SizeLength.Name = "SizeLength";
            this.SizeLength.Padding = new Padding(7, 16, 7, 7);
            this.SizeLength.ShowCaption = true;
            this.SizeLength.ShowPercentage = true;
            this.SizeLength.Size = new Size(511, 61);
            this.SizeLength.TabIndex = 8;
            // 
            // SizeDepth
            // 
            this.SizeDepth.BackColor = Color.White;
            this.SizeDepth.Caption = "caption";
            this.SizeDepth.Dock = DockStyle.Top;
            this.SizeDepth.InputValue = 0;
            this.SizeDepth.Location = new Point(0, 574);
            this.SizeDepth.Name = "SizeDepth";
            this.SizeDepth.Padding = new Padding(7, 16, 7, 7);
            this.SizeDepth.ShowCaption = true;
            this.SizeDepth.ShowPercentage = true;
            this.SizeDepth.Size = new Size(511, 61);
            this.SizeDepth.TabIndex = 9;
            // 
            // PlantType
            // 
            this.PlantType.BackColor = Color.White;
            this.PlantType.Caption = "caption";
            this.PlantType.Dock = DockStyle.Top;
            this.PlantType.Items = new string[0];
            this.PlantType.Location = new Point(0, 635);
            this.PlantType.Name = "PlantType";
            this.PlantType.Padding = new Padding(7, 16, 7, 7);
            this.PlantType.SelectedIndex = -1;
            this.PlantType.Size = new Size(511, 61);
            this.PlantType.TabIndex = 10;
            // 
            // Glycol
            // 
            this.Glycol.BackColor = Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.Dock = DockStyle.Top;
            this.Glycol.Items = new string[0];
            this.Glycol.Location = new Point(0, 757);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new Padding(7, 16, 7, 7);
            this.Glycol.SelectedIndex = -1;
            this.Glycol.Size = new Size(511, 61);
            this.Glycol.TabIndex = 12;
            // 
            // PowerSupplyType
            // 
            this.PowerSupplyType.BackColor = Color.White;
            this.PowerSupplyType.Caption = "caption";
            this.PowerSupplyType.Dock = DockStyle.Top;
            this.PowerSupplyType.Items = new string[0];
            this.PowerSupplyType.Location = new Point(0, 696);
            this.PowerSupplyType.Name = "PowerSupplyType";
            this.PowerSupplyType.Padding = new Padding(7, 16, 7, 7);
            this.PowerSupplyType.SelectedIndex = -1;
            this.PowerSupplyType.Size = new Size(511, 61);
            this.PowerSupplyType.TabIndex = 11;
            // 
            // ShowAllResults
            // 
            this.ShowAllResults.BackColor = Color.White;
            this.ShowAllResults.Caption = "caption";
            this.ShowAllResults.Checked = false;
            this.ShowAllResults.Dock = DockStyle.Top;
            this.ShowAllResults.Location = new Point(0, 818);
            this.ShowAllResults.MinimumSize = new Size(430, 52);
            this.ShowAllResults.Name = "ShowAllResults";
            this.ShowAllResults.Padding = new Padding(7, 16, 7, 7);
            this.ShowAllResults.PullRight = false;
            this.ShowAllResults.Size = new Size(511, 52);
            this.ShowAllResults.TabIndex = 13;
            // 
            // Calc_FC
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Name = "Calc_FC";
            this.Size = new Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
