/*
 * Runs a Windows Forms screen that selects fan-coil units by performance. The user picks a series
 * and a unit code, and that choice cascades through UpdateModel and UpdateCode. Those fill the
 * power supply, plant, version and application rows from catalog queries and push nominal
 * temperatures into a cooling box and a heating box. On Calculate, SetOperatingData validates the
 * inputs into room and unitSelection, the database returns candidate performances, and a
 * PerformanceSelector evaluates them with the conversion tables that CoefficientsLoader loads. The
 * usable results fill a grid in a new result panel, where a row can change fan speed, open a
 * detail tab, or be exported to a spreadsheet and PDFs. The grid handlers reach performanceResults
 * through a hidden index column, not through the row position.
 */
using Aldenex.RalvaNo;
using Aldenex.Configurator;
using Aldenex.Utilities;
using PageDocument.Renderers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TradeWright.UI.Forms;
using UnitsConversion;

namespace Magellano.Tools
{
    /// <summary>
    /// Derives from BackPanel and uses its control_container, data_container, bottom buttons and
    /// ClickedButton event. Calculate builds a second BackPanel for the results, and that panel
    /// routes its button clicks back into this class.
    /// </summary>
    public class CalcByUnit_FC : BackPanel
    {
        /// <summary>
        /// Cooling and Heating are created here but are docked into control_container, given their
        /// presets and sized only in OnLoad. SetOperatingData and FillUnitRow read their inputs
        /// directly.
        /// </summary>
        public BasicFCbox Cooling = new BasicFCbox();
        public BasicFCbox Heating = new BasicFCbox();

        /// <summary>
        /// Largest allowed rise of water temperature across the coil in cooling, in the temperature
        /// unit the inputs use.
        /// </summary>
        private const double MAX_COOL_DT = 9;
        /// <summary>
        /// Largest allowed drop of water temperature in heating.
        /// </summary>
        private const double MAX_HEAT_DT = 20;

        /// <summary>
        /// Psychrometric helper shared by SetOperatingData. It derives the wet bulb from dry bulb
        /// and humidity, or the humidity from dry and wet bulb. The SetTempDB, SetTempWB and GetRH
        /// calls are kept together because the calculator holds the two temperatures between them.
        /// </summary>
        private Aldenex.Utilities.RelativeHumidityCalculator wbAirCalculator = new Aldenex.Utilities.RelativeHumidityCalculator();

        /// <summary>
        /// Default design conditions: cooling 27/19 °C air with 7/12 °C water, heating 20 °C air
        /// with 45/40 °C water.
        /// </summary>
        private struct NominalDatas
        {
            public bool coolEnabled;
            public double coolAirTempDB;
            public double coolAirTempWB;
            public double coolWaterIn;
            public double coolWaterOut;

            public bool heatEnabled;
            public double heatAirTemp;
            public double heatWaterIn;
            public double heatWaterOut;
            /// <summary>
            /// Cleared by SetupUnit when the plant type is 4T, together with the 65/55 heating
            /// water values.
            /// </summary>
            public bool showHeat70;

            /// <summary>
            /// Overwrites every field, so each SetupUnit call starts from the same defaults before
            /// the per-code overrides are applied. Because nominal_data is a struct field and not
            /// readonly, the call changes that field in place.
            /// </summary>
            public void loadDefaults()
            {
                coolEnabled = true;
                coolAirTempDB = 27;
                coolAirTempWB = 19;
                coolWaterIn = 7;
                coolWaterOut = 12;

                heatEnabled = true;
                heatAirTemp = 20;
                heatWaterIn = 45;
                heatWaterOut = 40;
                showHeat70 = true;
            }
        }

        /// <summary>
        /// Created in CoefficientsLoader the first time OnLoad runs, then reused by Calculate for
        /// GetUnitPerformances. Calculate therefore depends on OnLoad having already run.
        /// </summary>
        private Aldenex.RalvaNo.DBManager dbManager;
        /// <summary>
        /// Rebuilt on each Calculate. It is set to null when SetOperatingData rejects the inputs,
        /// and the later no-selection check tests for that null.
        /// </summary>
        private Aldenex.RalvaNo.PerformanceSelector selector;

        /// <summary>
        /// room and unitSelection hold the last validated inputs. SetOperatingData replaces both
        /// together, and only when it succeeds. FillUpData and LoadPlantTypes read them back as the
        /// starting values for the input rows and the preselected plant type.
        /// </summary>
        private EnvironmentSet room = new EnvironmentSet();
        private UnitSelection unitSelection;
        /// <summary>
        /// Holds the results of the last calculation after the unusable ones are removed. The
        /// hidden index column of the result grid stores positions in this list, so its order has
        /// to stay stable while a result grid is open.
        /// </summary>
        private List<PerformanceResults> performanceResults;
        private List<UnitPerformance> unitPerformances;

        /// <summary>
        /// mSystem is the system the input rows display. mSystem_converter is the conversion target
        /// for result columns, dialogs and exported documents.
        /// </summary>
        private zentaVio.Generic.MeasureSystems mSystem;
        private zentaVio.Generic.MeasureSystem mSystem_converter;
        /// <summary>
        /// Set by UpdateCode from the (Code, ShortName) tuple of the selected calc_UnitCode item.
        /// unit_code drives nearly every catalog query, and unit_shortName is used only in
        /// BuildSearchableItem.
        /// </summary>
        private string unit_code;
        private string unit_shortName;
        /// <summary>
        /// False while a unit code is being loaded. SetupUnit copies nominal temperatures into the
        /// inputs only in that state, and UpdateCode sets it back to true at its end.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// True when the catalog reports a configuration for unit_code. A ConfigBuilder then
        /// supplies the options, and the power supply, version and application rows are hidden.
        /// </summary>
        private bool hasConfig;
        private ConfigBuilder config;
        /// <summary>
        /// Set by config_Changed for FCY and FCYI. Plant types then come from the commercial code,
        /// and PlantType may be hidden depending on the coil options.
        /// </summary>
        private bool isPlantManaged = false;

        /// <summary>
        /// Filled from the fan-coil database each time OnLoad runs CoefficientsLoader.
        /// </summary>
        private double[,] dbCool;
        private double[,] dbHeat;
        private SortedDictionary<double, Dictionary<double, double>> nrPoints;

        /// <summary>
        /// Filters every plant, version and application query. FillUpData sets it from the combo
        /// after setup, and PowerSupplyType_Changed updates it when the user picks another supply.
        /// </summary>
        private UnitPowerSupply powerSupply = UnitPowerSupply.Standard;
        /// <summary>
        /// Set from the configuration's H option in plant-managed mode, or from an _RX plant type
        /// when PlantType changes. In plant-managed mode, LoadPlantTypes keeps 2T_RX only while
        /// this is true.
        /// </summary>
        private bool hasElectricHeater = false;

        private NominalDatas nominal_data;
        private System.Windows.Forms.Panel panel_configurator;
        private BasicComboRow calc_UnitCode;
        private BasicComboRow calc_UnitModel;
        private BasicComboRow Glycol;
        private BasicInputRow FanData_Heads;
        private BasicInputRow FanData_AirFlow;
        private BasicComboRow GroupVentilation;
        private BasicComboRow VersionLabel;
        private BasicComboRow PlantType;
        private BasicComboRow PowerSupplyType;
        private BasicComboRow ApplicationLabel;
        private System.ComponentModel.IContainer components;
        private BasicComboRow FanSpeed;
        private enum ReynoldsIcon
        {
            high,   // R > 1000 (MOLTO ELEVATE)
            average,    // 300 < R < 1000 (ABBASTANZA ELEVATE)
            low         // R < 300 (ELEVATE)
        }

        /// <summary>
        /// Builds only the designer controls and the button wiring. Catalog queries, coefficient
        /// loading and the unit cascade all happen later, in OnLoad.
        /// </summary>
        public CalcByUnit_FC()
        {
            InitializeComponent();

            room = new EnvironmentSet();
            unitSelection = new UnitSelection();
            performanceResults = new List<PerformanceResults>();

            // Calculate is shown on every panel of this type. The measure-system switch is added
            // only when the application feature flag enables it.
            ShowButtons = BottomButtons.Calculate;
            if (zentaVio.AppFeatures.ShowMeasures)
            {
                ShowButtons |= BottomButtons.ChangeMeasureSystem;
            }

            // The same handler later serves every result panel too. It tells the two apart only by
            // which button fired.
            ClickedButton += BottomButtons_Click;
        }

        protected override void OnLoad(EventArgs e)
        {
            // The wait cursor is set on the parent form, so OnLoad needs the control to already
            // sit in a form.
            this.FindForm().Cursor = Cursors.WaitCursor;

            // ---------- Cerco di sistemare l'aspetto delle tre righe relativamente complesse
            Cooling.Dock = DockStyle.Top;
            // The preset selects the box layout. Both boxes are capped at MAX_PANEL_WIDTH from the
            // base panel, and a height of 0 sets no height limit. The capacity row is hidden in
            // both boxes.
            Cooling.Preset = BasicFCbox.Presets.Cooling;
            Cooling.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
            Cooling.ShowCapacityRow = false;

            control_container.Controls.Add(Cooling);

            Heating.Dock = DockStyle.Top;
            Heating.Preset = BasicFCbox.Presets.Heating;
            Heating.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
            Heating.ShowCapacityRow = false;
            control_container.Controls.Add(Heating);

            // With DockStyle.Top, the control brought to front last docks first, so Heating ends
            // up above Cooling.
            Cooling.BringToFront();
            Heating.BringToFront();

            // International is the fallback when the saved setting is neither Imperial nor User.
            mSystem = zentaVio.Generic.MeasureSystems.International;
            if (Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.Imperial)
            {
                mSystem = zentaVio.Generic.MeasureSystems.Imperial;
            }
            if (Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.User)
            {
                mSystem = zentaVio.Generic.MeasureSystems.UserDefined;
            }

            // The session AppSystem becomes the conversion target for result columns and exports
            // until UpdateMeasureSystem changes it.
            mSystem_converter = zentaVio.MySession.Current.AppSystem;

            ////FineTune Language
            Common.ApplyResourceToControl(zentaVio.Generic.ResourceManagers.System, control_container);

            // Index 2, maximum speed, is the default.
            FanSpeed.Setup(new string[] { valnoLio.Selection.FanSpeed_min, valnoLio.Selection.FanSpeed_med, valnoLio.Selection.FanSpeed_max }, 2);
            // The ventilation mode defaults to flow only (index 0). GroupVentilation_ValueChanged
            // maps the three indexes to the air inputs that are shown.
            GroupVentilation.Setup(new string[] { valnoLio.Selection.fanCalc_Flow, valnoLio.Selection.fanCalc_Pressure, valnoLio.Selection.fanCalc_Flow_Pressure }, 0);
            FanData_AirFlow.Text = valnoLio.Selection.AirFlow;
            FanData_Heads.Text = valnoLio.Selection.EffectivePressure_air;

            PowerSupplyType.Text = valnoLio.GeneralData.PowerSupply;

            // Coefficienti per conversione dati
            CoefficientsLoader();

            //Settaggio delle funzioni
            GroupVentilation.ItemChanged += GroupVentilation_ValueChanged;

            // UpdateModel repopulates calc_UnitCode, and that Setup raises
            // calc_UnitCode.ItemChanged. This is how UpdateCode runs after every series change,
            // not only on the first load.
            calc_UnitModel.ItemChanged += UpdateModel;
            calc_UnitCode.ItemChanged += UpdateCode;

            // Carica i fancoil
            calc_UnitModel.Setup(new[] { zentaVio.Generic.GetSubTypeDescription("fancoil") }, new object[] { "fancoil" });

            // Populating calc_UnitModel before base.OnLoad fires UpdateModel and then UpdateCode
            // through the handlers attached just above.
            base.OnLoad(e);

            this.FindForm().Cursor = Cursors.Default;
        }

        /// <summary>
        /// Creates the DBManager on the fan-coil database on the first call and reuses it
        /// afterwards. Both coefficient tables and the NR points are reloaded on every call.
        /// </summary>
        private void CoefficientsLoader()
        {
            if (dbManager == null)
            {
                dbManager = new DBManager( zentaVio.Generic.DB_FANCOIL);
            }

            // Conversion coefficient tables and NR points are passed to every PerformanceSelector
            // run.
            dbCool = dbManager.GetCoefficientsConversion(EnvironmentType.Cool);
            dbHeat = dbManager.GetCoefficientsConversion(EnvironmentType.Heat);
            nrPoints = dbManager.GetNRPoints();
        }

        /// <summary>
        /// Lists the units of the chosen series from the catalog and loads them into calc_UnitCode.
        /// Each item shows the full name and carries a (Code, ShortName) tuple as its value, which
        /// UpdateCode unpacks. A null catalog table returns early and leaves calc_UnitCode and
        /// isLoaded unchanged.
        /// </summary>
        private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
        {
            string series_code = calc_UnitModel.SelectedValue.ToString();
            List<string> names = new List<string>();
            List<Tuple<string, string>> values = new List<Tuple<string, string>>();

            DataTable tbl = zentaVio.Generic.GetCatalogData("UNITLIST_NO-OOP", series_code);
            if (tbl == null)
            {
                return;
            }

            foreach (DataRow r in tbl.Rows)
            {
                // Codes containing "_UP" are excluded, along with codes not reported as
                // selectable.
                if (zentaVio.Generic.IsSelectable($"{r["Code"].ToString()}") && !r["Code"].ToString().Contains("_UP"))
                {
                    // names and values are appended from the same row in the same step, so their
                    // positions match when they are passed to Setup as parallel arrays.
                    names.Add($"{r["FullName"].ToString()}");
                    values.Add(Tuple.Create(r["Code"].ToString(), r["ShortName"].ToString()));
                }
            }

            // isLoaded false makes the next SetupUnit reload the nominal temperatures for the new
            // unit list.
            isLoaded = false;
            calc_UnitCode.Setup(names.ToArray(), values.ToArray());
        }

        /// <summary>
        /// Handlers are detached while the combos are repopulated, so Setup calls do not fire
        /// cascading reloads. They are reattached at the end. PowerSupplyType is never detached
        /// here, so each call for an unconfigured unit adds one more subscription.
        /// </summary>
        private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
        {
            // The cast assumes that calc_UnitCode was filled by UpdateModel with Tuple<string,
            // string> values.
            Tuple<string, string> codes = (Tuple<string, string>)calc_UnitCode.SelectedValue;

            // pulisco prima di tutto il pannello che contiene 'config'
            panel_configurator.Controls.Clear();

            unit_code = codes.Item1;
            unit_shortName = codes.Item2;
            // hasConfig decides the path below. Configured units build a ConfigBuilder and hide
            // the manual rows. Other units load the plant, version and application lists directly.
            hasConfig = zentaVio.Generic.HasConfiguration(unit_code);

            // cancello eventi da eliminare temporaneamente
            PlantType.ItemChanged -= PlantType_Changed;
            VersionLabel.ItemChanged -= Version_Changed;
            ApplicationLabel.ItemChanged -= Application_Changed;

            if (hasConfig)
            {
                // config_Changed is attached before the manual call below, so later option edits
                // in the builder rerun the same plant and application refresh.
                config = new ConfigBuilder(unit_code);
                config.Dock = DockStyle.Top;
                config.BindToMatches = false;
                config.ShowSizes = false;
                config.OptionChanged += config_Changed;
                panel_configurator.Controls.Add(config);
                panel_configurator.Visible = true;

                // Runs the configuration handler once by hand so the plant and application lists
                // reflect the initial options before FillUpData.
                config_Changed(null, new ConfigBuilder.OptionArgs());
            }

            // Carica dati specifici e generici
            FillUpData();

            // Configured units take power supply, version and application from the ConfigBuilder,
            // so those rows are hidden.
            if (hasConfig)
            {
                PowerSupplyType.Visible = false;
                VersionLabel.Visible = false;
                ApplicationLabel.Visible = false;
            }
            else
            {
                // ricarica i piping e le versioni
                LoadPlantTypes();
                // LoadVersions reads PlantType.SelectedValue, and LoadApplication reads both
                // VersionLabel and PlantType, so these calls must stay in this order after
                // LoadPlantTypes.
                LoadVersions();
                LoadApplication();
            }

            // SetupUnit reads the freshly loaded PlantType for its 4T check. UpdateOptions reads
            // the freshly loaded application to choose between ducted and speed-based layouts.
            SetupUnit();
            UpdateOptions();

            // ricontrolla gli eventi, per delegare l'aggiornamento dalla config, oppure gestire la configurazione manuale
            PlantType.ItemChanged += PlantType_Changed;
            // For configured units only PlantType_Changed is reattached here. Their version and
            // application lists are refreshed through config_Changed.
            if (!hasConfig)
            {
                panel_configurator.Visible = false;
                PowerSupplyType.ItemChanged += PowerSupplyType_Changed;
                VersionLabel.ItemChanged += Version_Changed;
                ApplicationLabel.ItemChanged += Application_Changed;
            }

            // From here on, SetupUnit keeps the temperatures the user typed instead of resetting
            // them to nominal values.
            isLoaded = true;
        }

        /// <summary>
        /// Resets nominal_data, applies the per-code overrides and the cooling box visibility, then
        /// copies the nominal values into the inputs during a fresh load. It is called on unit,
        /// version and application changes.
        /// </summary>
        private void SetupUnit()
        {
            nominal_data.loadDefaults();
            // Matching is exact, so any code not listed keeps the 7/12 °C cooling defaults and
            // shows the cooling box.
            switch (unit_code)
            {
                // These codes use a 13/18 °C cooling water default instead of 7/12.
                case "FCS":
                case "FCZS":
                case "FCZSI":
                    nominal_data.coolWaterIn = 13;
                    nominal_data.coolWaterOut = 18;
                    Cooling.Visible = true;
                    break;

                // This unit has no cooling, so the cooling box is hidden. The calculation still
                // sets cool.enabled to true.
                case "VEC":
                    // Unità vent. convettiva
                    Cooling.Visible = false;
                    break;

                default:
                    Cooling.Visible = true;
                    break;
            }

            // Nominal values are pushed into the inputs only while a unit code is being loaded. On
            // version or application changes, isLoaded is true and the user's values are kept.
            if (!isLoaded)
            {
                Cooling.AirTemperature.InputValue = nominal_data.coolAirTempDB;
                Cooling.WetAirTemperature.InputValue = nominal_data.coolAirTempWB;
                Cooling.WaterInTemperature.InputValue = nominal_data.coolWaterIn;
                Cooling.WaterOutTemperature.InputValue = nominal_data.coolWaterOut;

                Heating.AirTemperature.InputValue = nominal_data.heatAirTemp;
                Heating.WaterInTemperature.InputValue = nominal_data.heatWaterIn;
                Heating.WaterOutTemperature.InputValue = nominal_data.heatWaterOut;
            }

            // The 4T override runs after the input fields were filled above, so it changes only
            // nominal_data and not what the fields show.
            if (PlantType.Visible && PlantType.SelectedValue.ToString() == "4T")
            {
                // The condition needs PlantType to be visible. A plant-managed configuration with
                // a coil option hides PlantType and so never gets the 65/55 values.
                nominal_data.showHeat70 = false; // manuale: "Per 45/40 usare caldaia a effetto collettivo, resistenza elettrica o pompa di calore".
                nominal_data.heatWaterIn = 65;
                nominal_data.heatWaterOut = 55;
            }
        }

        /// <summary>
        /// Runs on each ConfigBuilder option change, and once by hand from UpdateCode with a null
        /// sender. FCY and FCYI switch to plant-managed mode, read the H heater option and replace
        /// the application and version lists. Any other code clears plant management. Plant types
        /// are reloaded before applications because LoadApplication can read PlantType.
        /// </summary>
        private void config_Changed(object sender, ConfigBuilder.OptionArgs e)
        {
            string uc = config.UnitCode;
            if (uc == "FCY" || uc == "FCYI")
            {
                // gestione di impianto forzata
                isPlantManaged = true;
                hasElectricHeater = config.IsValue("option", "H");

                ApplicationLabel.Setup(new[] { valnoLio.Selection.UnitInstallationType_Ducted }, new[] { "DUCT" });
                // FCY and FCYI get versions from the commercial code and a forced ducted
                // application.
                VersionLabel.Setup(UnitVersion.GetVersionListByCommercialCode(config.CommercialCode, powerSupply).ToArray());
            }
            else
            {
                isPlantManaged = false;
            }

            LoadPlantTypes();
            LoadApplication();
        }

        /// <summary>
        /// Configures every input row from the last validated room and unitSelection, so values
        /// from a successful calculation carry over to a new unit, and takes the limits from
        /// room.limits. It also fills the power supply combo and sets powerSupply, which the plant
        /// and version loads after it depend on.
        /// </summary>
        private void FillUpData()
        {
            // Default data
            FanData_AirFlow.Setup(null, 0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirFlow));
            // The air-flow row is shown only when the last selection had an air flow.
            // UpdateOptions later decides its visibility again from the chosen application.
            if (unitSelection.airFlow != null)
            {
                FanData_AirFlow.Visible = true;

                FanData_AirFlow.InputValue = unitSelection.airFlow.Value;
                // The tolerance is a double in UnitSelection but an int item in the percentage
                // combo. SetOperatingData casts it back to double.
                FanData_AirFlow.Percentage.SelectedItem = (int)unitSelection.airFlowTolerance;
            }
            else
            {
                FanData_AirFlow.Visible = false;
            }

            // Setup takes value, minimum, maximum and unit name, as the Cooling rows below show.
            // The pressure starts empty with a lower limit of 5.0 and no upper limit.
            FanData_Heads.Setup(null, 5.0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirEffectivePressure));
            // Only a forced pressure from the last selection is shown again. A plain prevalence
            // saved together with an air flow is not restored.
            if (unitSelection.prevalenceForced != null)
            {
                FanData_Heads.Visible = true;

                FanData_Heads.InputValue = unitSelection.prevalenceForced.Value;
                FanData_Heads.Percentage.SelectedItem = (int)unitSelection.prevalenceTolerance;
            }
            else
            {
                FanData_Heads.Visible = false;
            }

            // Ethylene is the only glycol choice, and SetOperatingData maps index 0 to
            // GlycolType.Ethylene.
            Glycol.Setup(new[] { valnoLio.Selection.Glycol_Ethylene });

            //Setup Power Supply Item
            List<Tuple<string, UnitPowerSupply>> powerSupplies = UnitVersion.GetPowerSupplies(unit_code);
            // A unit with no power supply list hides the row and keeps the previous powerSupply
            // value for the queries that follow.
            if (powerSupplies.Count == 0)
            {
                PowerSupplyType.Visible = false;
            }
            else
            {
                string[] names = new string[powerSupplies.Count];
                object[] items = new object[powerSupplies.Count];
                for (int i = 0; i < powerSupplies.Count; i++)
                {
                    names[i] = powerSupplies[i].Item1;
                    items[i] = powerSupplies[i].Item2;
                }

                PowerSupplyType.Setup(names, items);
                // The power supply row is shown only when there is a real choice, but the first
                // supply is still applied.
                PowerSupplyType.Visible = names.Length > 1;
                powerSupply = (UnitPowerSupply)PowerSupplyType.SelectedValue;
            }

            Cooling.AirTemperature.Setup(room.cool.temperatureAirDryBulb, room.limits.cool.temperatureAirDryBulb.min, room.limits.cool.temperatureAirDryBulb.max, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            // Setting index 1 here on every unit change discards an earlier switch to humidity
            // input.
            Cooling.AirCalculationMethod.SelectedIndex = 1;
            Cooling.RelativeHumidity.Setup(room.cool.relativeHumidity, room.limits.cool.relativeHumidity.min, room.limits.cool.relativeHumidity.max, Common.Usymb[(int)Common.ForceUnits.Percentage]);
            Cooling.WetAirTemperature.Setup(room.cool.temperatureAirWetBulb, room.limits.cool.temperatureAirWetBulb.min, room.limits.cool.temperatureAirWetBulb.max, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            Cooling.WaterInTemperature.Setup(room.cool.temperatureWaterIn, room.limits.cool.temperatureWaterIn.min, room.limits.cool.temperatureWaterIn.max, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Cooling.WaterOutTemperature.Setup(room.cool.temperatureWaterOut, room.limits.cool.temperatureWaterOut.min, room.limits.cool.temperatureWaterOut.max, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            // The water flow starts at 0 with a minimum of 0 and no maximum. It is read only when
            // the water calculation method is set to flow.
            Cooling.WaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterFlow));
            // Glycol percentage is limited to 0–35.
            Cooling.Glycol.Setup((int)room.cool.glycol.Percentage, 0, 35, Common.Usymb[(int)Common.ForceUnits.Percentage]);

            // Heating has no wet-bulb row. SetOperatingData always derives the heating wet bulb
            // from dry bulb and humidity.
            Heating.AirTemperature.Setup(room.heat.temperatureAirDryBulb, room.limits.heat.temperatureAirDryBulb.min, room.limits.heat.temperatureAirDryBulb.max, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
            Heating.RelativeHumidity.Setup(room.heat.relativeHumidity, room.limits.heat.relativeHumidity.min, room.limits.heat.relativeHumidity.max, Common.Usymb[(int)Common.ForceUnits.Percentage]);
            Heating.WaterInTemperature.Setup(room.heat.temperatureWaterIn, room.limits.heat.temperatureWaterIn.min, room.limits.heat.temperatureWaterIn.max, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Heating.WaterOutTemperature.Setup(room.heat.temperatureWaterOut, room.limits.heat.temperatureWaterOut.min, room.limits.heat.temperatureWaterOut.max, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
            Heating.WaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterFlow));
            Heating.Glycol.Setup((int)room.heat.glycol.Percentage, 0, 35, Common.Usymb[(int)Common.ForceUnits.Percentage]);
        }

        /// <summary>
        /// The list is rebuilt on every call, so a unit code or power supply change refreshes it;
        /// without plant management the chosen plant type stays when the new list has it.
        /// </summary>
        private void LoadPlantTypes()
        {
            List<string> displayItems = new List<string>();
            List<string> dataItems = new List<string>();
            List<string> configs;

            int selected = 0;

            if (isPlantManaged)
            {
                configs = UnitVersion.GetPlantListByCommercialCode(config.CommercialCode, powerSupply);

                // With both coil options "0", the resistance variants are pruned: 2T_RX stays only
                // when the configuration has the "H" heater option, and 4T_RX is always removed.
                if (config.IsValue("coil", "0") && config.IsValue("extra_coil", "0"))
                {
                    if (!hasElectricHeater)
                    {
                        configs.Remove("2T_RX");
                    }
                    configs.Remove("4T_RX");

                    PlantType.Visible = true;
                }
                else
                {
                    // PlantType is hidden but still filled, because SetOperatingData and
                    // FillUnitRow read PlantType.SelectedValue whether it is visible or not.
                    PlantType.Visible = false;
                }
            }
            else
            {
                configs = UnitVersion.GetPlantListByUnitCode(unit_code, powerSupply);
            }

            // dataItems keeps the raw codes (2T, 2T_RX, 4T, 4T_RX) that the rest of the class
            // compares against. displayItems holds the matching localized names.
            foreach (string item in configs)
            {
                dataItems.Add(item);

                if (item == "2T")
                {
                    displayItems.Add(valnoLio.Selection.PlantType_2pipes);
                }
                else if (item == "2T_RX")
                {
                    displayItems.Add(valnoLio.Selection.PlantType_2pipesAndRX);
                }
                else if (item == "4T")
                {
                    displayItems.Add(valnoLio.Selection.PlantType_4pipes);
                }
                else if (item == "4T_RX")
                {
                    displayItems.Add(valnoLio.Selection.PlantType_4pipesAndRX);
                }
            }

            {
                // The preselected index assumes the list order 2T, 2T_RX, 4T, 4T_RX. When 2T_RX is
                // absent, the four-pipe entries shift down by one.
                switch (room.systemPipesType)
                {
                    case UnitSystemPipesType.TwoPipe:
                        selected = 0;
                        break;
                    case UnitSystemPipesType.TwoPipeResistance:
                        selected = 1;
                        break;
                    case UnitSystemPipesType.FourPipe:
                        // Example: a list of 2T, 4T with no 2T_RX and a FourPipe room gives
                        // selected 1, which points at 4T. With all four codes present it gives 2.
                        selected = configs.Contains("2T_RX") ? 2 : 1;
                        break;
                    case UnitSystemPipesType.FourPipeResistance:
                        selected = configs.Contains("2T_RX") ? 3 : 2;
                        break;
                }
                // Outside plant management the user's pick stays where the new list still has it.
                if (!isPlantManaged && PlantType.Count > 0 && dataItems.Contains(PlantType.SelectedValue.ToString())) selected = dataItems.IndexOf(PlantType.SelectedValue.ToString());

                PlantType.Setup(displayItems.ToArray(), dataItems.ToArray(), selected);
            }
        }

        /// <summary>
        /// Lists the versions for the unit, plant type and power supply. Each entry shows a
        /// description built from configurator feature labels, while its value is the raw version
        /// string that LoadApplication and GetUnitPerformances use. The first version is
        /// preselected.
        /// </summary>
        private void LoadVersions()
        {
            List<string> displayItems = new List<string>();
            List<object> dataItems = new List<object>();

            int selected = 0;

            List<string> versions = UnitVersion.GetVersionList(unit_code, null, PlantType.SelectedValue.ToString(), powerSupply);

            // An empty list hides the row, but Setup still runs with empty arrays.
            if (versions.Count == 0)
            {
                VersionLabel.Visible = false;
            }
            else
            {
                VersionLabel.Visible = true;
            }

            foreach (string item in versions)
            {
                // An empty version is looked up under the suffix "°".
                displayItems.Add(BuildDescVersionItem(unit_code + "_" + (item == "" ? "°" : item), item, language: null));
                dataItems.Add(item);
            }

            VersionLabel.Setup(displayItems.ToArray(), dataItems.ToArray(), selected);
        }

        /// <summary>
        /// Configured units look up applications by the pattern from BuildSearchableItem and the
        /// option string from GetShortVersion. Other units look them up by the selected version and
        /// plant type. Each entry's VersionInfo is the combo value that UpdateOptions and
        /// SetOperatingData read back.
        /// </summary>
        private void LoadApplication(int sizeMoving = -1)
        {
            List<UnitVersion.VersionInfo> versions;
            List<string> displayItems = new List<string>();

            int selected = 0;

            if (hasConfig)
            {
                versions = UnitVersion.GetApplicationList(unit_code, BuildSearchableItem(), GetShortVersion(),
                    isPlantManaged ? null : PlantType.SelectedValue.ToString(), powerSupply);
            }
            else
            {
                versions = UnitVersion.GetApplicationListForNonConfigured(unit_code, null, VersionLabel.SelectedValue.ToString(), PlantType.SelectedValue.ToString(), powerSupply);
            }

            foreach (UnitVersion.VersionInfo item in versions)
            {
                string displayText;
                // The display text is only Ducted or Standard, so two non-ducted entries in the
                // list look the same.
                if (item.IsDucted)
                {
                    displayText = valnoLio.Selection.UnitInstallationType_Ducted;
                }
                else
                {
                    displayText = valnoLio.Selection.Version_Standard;
                }
                displayItems.Add(displayText);
            }

            // selected stays 0, so the first application is preselected on every reload.
            ApplicationLabel.Setup(displayItems.ToArray(), versions.ToArray(), selected);
        }

        /// <summary>
        /// For unconfigured units, returns the version of the selected application. For configured
        /// units, returns the chosen options joined without separators, with the positions marked
        /// "#" dropped. It returns empty when neither case applies. Config must yield at least as
        /// many options, after the first, as it has Finders.
        /// </summary>
        private string GetShortVersion()
        {
            if (ApplicationLabel.Items.Length != 0 && !hasConfig)
            {
                return ((UnitVersion.VersionInfo)ApplicationLabel.SelectedValue).version;
            }
            else if (hasConfig)
            {
                // The first chosen option is skipped, so options[i] lines up with Finders[i].
                // Positions whose finder is "#" are dropped from the version string.
                string[] options = config.GetChosenOptions().Skip(1).ToArray();

                // aggiungo i trattini mancanti
                string[] finders = config.Finders;
                for (int i = 0; i < finders.Length; i++)
                {
                    if (finders[i] == "#")
                    {
                        options[i] = "";
                    }
                }

                // Example: chosen options X, A, B, C become A, B, C after the skip. With finders
                // a, #, c the middle option is cleared, and the result is AC.
                return string.Join("", options.Where(o => !string.IsNullOrEmpty(o)).ToArray());
            }

            return string.Empty;
        }

        /// <summary>
        /// Ducted units pick a ventilation mode (flow, pressure or both) and hide the fixed fan
        /// speed. Other units use the min/med/max speed combo and hide the air inputs.
        /// </summary>
        private void UpdateOptions()
        {
            //Update Ventilation layout
            if (ApplicationLabel.Visible && ApplicationLabel.SelectedValue != null &&
                ((UnitVersion.VersionInfo)ApplicationLabel.SelectedValue).IsDucted)
            {
                GroupVentilation.Visible = true;
                GroupVentilation.SelectedIndex = 0;
                // Called by hand because setting SelectedIndex may not raise ItemChanged when the
                // index is already 0.
                GroupVentilation_ValueChanged(null, null);

                FanSpeed.Visible = false;
            }
            else
            {
                // Non-ducted units use the FanSpeed combo, which FillUnitRow maps to the lowest,
                // middle or highest usable runset.
                FanSpeed.Visible = true;

                GroupVentilation.Visible = false;

                FanData_AirFlow.Visible = false;
                FanData_Heads.Visible = false;
            }
        }

        private string BuildSearchableItem()
        {
            if (!hasConfig) return null;

            // Without a "_" finder, the commercial code itself is the search key. Otherwise "_"
            // placeholders and a trailing % build a pattern such as shortName + size + options +
            // "%".
            if (!config.Finders.Contains("_")) return config.CommercialCode;

            string[] options = config.GetChosenOptions().Skip(1).ToArray();

            // aggiungo i trattini mancanti
            string[] finders = config.Finders;
            for (int i = 0; i < finders.Length; i++)
            {
                if (finders[i] == "_")
                {
                    options[i] = "_";
                }
            }

            // Example: short name S, size 2 and options A, B, C after the skip with finders x, _,
            // y give S2A_C%. The "_" position replaces B, and empty options are left out.
            return string.Format("{0}{1}{2}%", unit_shortName, config.GetKey("size"), string.Join("", options.Where(o => !string.IsNullOrEmpty(o)).ToArray()));
        }

        // provide formatted description of a specified module
        string BuildDescVersionItem(string reference_name, string version_name, string language = null)
        {
            // Looks up the FEATURE_DEFINITION row for reference_name, splits its Text on spaces
            // and maps each token to its FEATURE_LABEL text. Any exception during the lookups
            // empties the list, so the result falls back to the bare version name instead of a
            // partial set. Example: version B with tokens x y labeled L1 and L2 gives "B - L1,
            // L2".
            List<string> opts = new List<string>();

            if (reference_name == string.Empty)
                return string.Empty;

            if (version_name == string.Empty) version_name = valnoLio.Selection.Version_Standard;

            try
            {
                DataTable tbl_opt = ConfigHelpers.GetConfiguratorTable("FEATURE_DEFINITION", reference_name);
                if (tbl_opt.Rows.Count > 0)
                {
                    string[] sels = tbl_opt.Rows[0]["Text"].ToString().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string sel in sels)
                    {
                        opts.Add(ConfigHelpers.GetConfiguratorTable("FEATURE_LABEL", sel, language).Rows[0]["Text"].ToString());
                    }
                }
            }
            catch
            {
                opts.Clear();
            }

            if (opts.Count == 0)
                return version_name;

            return version_name + " - " + string.Join(", ", opts.ToArray());
        }

        string BuildDescAccessory(string accessory_name)
        {
            // Returns the first column of the first FEATURE_LABEL row for the accessory. Any
            // failure, including a table with no rows, yields an empty string.
            try
            {
                return ConfigHelpers.GetConfiguratorTable("FEATURE_LABEL", accessory_name).Rows[0][0].ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        // conversione dato in formato 'main + (elettr., opt, ...)' monoriga
        string BuildCommercialCode(Aldenex.RalvaNo.Unit unit)
        {
            // Joins the non-blank trimmed item_2 to item_5 in brackets after the trimmed main
            // item. Example: main M, item_2 E, blank item_3 and item_4, item_5 O give "M (E, O)",
            // and a unit with no extras gives just "M". The FCY test reads this screen's
            // unit_code, not the unit passed in.
            List<string> rows = new List<string>();

            if (unit.item_2.Trim().Length > 0) rows.Add(unit.item_2.Trim());
            if (unit.item_3.Trim().Length > 0) rows.Add(unit.item_3.Trim());
            // For FCY codes item_4 is left out of the commercial description.
            if (unit.item_4.Trim().Length > 0 && !unit_code.StartsWith("FCY")) rows.Add(unit.item_4.Trim());
            if (unit.item_5.Trim().Length > 0) rows.Add(unit.item_5.Trim());

            return unit.item.Trim() + (rows.Count == 0 ? "" : " (" + string.Join(", ", rows.ToArray()) + ")");
        }

        /// <summary>
        /// Stores the new supply and, outside plant management, reloads plant types for it.
        /// Versions and applications are not reloaded here.
        /// </summary>
        private void PowerSupplyType_Changed(object sender, BasicComboRow.SelectedItem e)
        {
            powerSupply = (UnitPowerSupply)e.NewValue;

            if (!isPlantManaged)
            {
                LoadPlantTypes();
            }
        }

        private void PlantType_Changed(object sender, BasicComboRow.SelectedItem e)
        {
            // Any resistance variant turns on hasElectricHeater, even outside plant-managed mode.
            hasElectricHeater = PlantType.SelectedValue.ToString() == "2T_RX" || PlantType.SelectedValue.ToString() == "4T_RX";
            // Applications are reloaded before UpdateOptions, which reads the new application to
            // choose between ventilation modes and the fan-speed combo.
            LoadApplication();
            // Update Low sType options
            UpdateOptions();
        }

        private void Version_Changed(object sender, BasicComboRow.SelectedItem e)
        {
            // Changes fired while the combo is suspended are ignored.
            if (((BasicComboRow)sender).IsLayoutSuspended) return;

            // The air-flow and pressure rows are reset to empty before the new application loads,
            // so the next calculation does not reuse values entered for the old version.
            FanData_AirFlow.Setup(null, 0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirFlow));
            FanData_Heads.Setup(null, 5.0, null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirEffectivePressure));

            LoadApplication();
            SetupUnit();
            UpdateOptions();
        }

        private void Application_Changed(object sender, BasicComboRow.SelectedItem e)
        {
            // Unlike Version_Changed, this keeps the air inputs and refreshes only the nominal
            // data and the ventilation layout.
            SetupUnit();
            UpdateOptions();
        }

        /// <summary>
        /// Index 0 means flow only, 1 means pressure only, anything else means both. The hidden
        /// input is cleared so SetOperatingData does not pick up a stale value.
        /// </summary>
        private void GroupVentilation_ValueChanged(object sender, BasicComboRow.SelectedItem e)
        {
            if (GroupVentilation.SelectedIndex == 0)
            {

                // ventilazione via portata
                FanData_AirFlow.ShowCaption = false;
                FanData_AirFlow.Visible = true;
                FanData_Heads.Visible = false;
                FanData_Heads.InputValue = null;
            }
            else if (GroupVentilation.SelectedIndex == 1)
            {
                // ventilazione via prevalenza
                FanData_AirFlow.Visible = false;
                FanData_AirFlow.InputValue = null;
                FanData_Heads.ShowCaption = false;
                FanData_Heads.Visible = true;
            }
            else
            {
                FanData_AirFlow.ShowCaption = true;
                FanData_AirFlow.Visible = true;
                FanData_Heads.ShowCaption = true;
                FanData_Heads.Visible = true;
            }
        }

        /// <summary>
        /// Dispatches on the fired button. ChangeMeasureSystem and Calculate come from this panel,
        /// and SaveToDisk comes from a result panel that Calculate wired to this same handler. Each
        /// branch that acts sets e.handled.
        /// </summary>
        private void BottomButtons_Click(object sender, ButtonsArgs e)
        {
            if (e.FiredButton == BottomButtons.ChangeMeasureSystem)
            {
                e.handled = true;

                // e.Data carries the chosen measure system. A null value leaves everything
                // unchanged.
                if (e.Data != null)
                {
                    // Choosing the system already in use does nothing.
                    if ((mSystem == zentaVio.Generic.MeasureSystems.International) && ((zentaVio.Generic.MeasureSystems)e.Data == zentaVio.Generic.MeasureSystems.International)) return;
                    if ((mSystem == zentaVio.Generic.MeasureSystems.Imperial) && ((zentaVio.Generic.MeasureSystems)e.Data == zentaVio.Generic.MeasureSystems.Imperial)) return;
                    if ((mSystem == zentaVio.Generic.MeasureSystems.UserDefined) && ((zentaVio.Generic.MeasureSystems)e.Data == zentaVio.Generic.MeasureSystems.UserDefined)) return;
                    // The conversion target is switched inside UpdateMeasureSystem before the
                    // input rows receive the new system.
                    mSystem = (zentaVio.Generic.MeasureSystems)e.Data;
                    UpdateMeasureSystem();
                }
            }
            else if (e.FiredButton == BottomButtons.SaveToDisk)
            {
                e.handled = true;

                PageDocument.Document.Table table = null;
                PageDocument.Document doc = new PageDocument.Document();

                // Finds the result panel that owns sender and then its grid. Without a panel or a
                // grid nothing is saved and no message appears.
                BackPanel bp = Common.FindControl<BackPanel>(sender);
                if (bp == null) return;

                BasicGrid result_grid = bp.data_container.Controls.OfType<BasicGrid>().FirstOrDefault();
                if (result_grid != null)
                {
                    int c = 1;
                    table = result_grid.ToTable();
                    // Only checked rows are exported. Cell 0 of each exported row holds a list
                    // whose first item is the checkbox state. After filtering, the first column
                    // (the hidden index) and the last column (the speed image) are removed from
                    // the table.
                    foreach (PageDocument.Document.TableRow r in
                        table.Rows.Cast<PageDocument.Document.TableRow>().Where(o => !(bool)((List<object>)o[0].Cell.Get())[0]).ToList<PageDocument.Document.TableRow>())
                    {
                        table.Rows.Remove(r);
                    }
                    table.Columns.RemoveAt(0);
                    table.Columns.RemoveAt(table.Columns.Count - 1);

                    // The empty check runs after filtering, so it fires when no row is checked.
                    if (table.Rows.Count == 0)
                    {
                        MessageBox.Show(FindForm(), valnoLio.LocMain.Cloud_EmptyList, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // c counts the expected successful saves: one spreadsheet plus one PDF per
                    // checked row. Each successful save decrements it, so 0 at the end means every
                    // file was written. Example: 3 checked rows gives c = 4.
                    c += table.Rows.Count;

                    FolderBrowserDialog fbd = new FolderBrowserDialog();
                    if (fbd.ShowDialog() == DialogResult.OK)
                    {
                        // The spreadsheet name comes from the selected unit-code text and the
                        // extension is replaced with xlsx.
                        string filename = Path.Combine(fbd.SelectedPath, calc_UnitCode.SelectItem);
                        Cursor = Cursors.WaitCursor;
                        doc.Add(table);

                        // Export XLS
                        if (Common.SaveXLS(Path.ChangeExtension(filename, "xlsx"), Title, doc)) c--;

                        // The PDF loop walks the live grid rather than the filtered table and
                        // reuses doc for each Check_FC document after the spreadsheet has been
                        // written.
                        foreach (DataGridViewRow r in result_grid.Rows)
                        {
                            // Cells[1] is the checkbox and Cells[0] the performanceResults
                            // position. The PDF name is built from the unit item, so two results
                            // with the same item overwrite each other's file.
                            if ((bool)r.Cells[1].Value)
                            {
                                int index = int.Parse(r.Cells[0].Value.ToString());

                                // Each checked result is rendered through Check_FC using the
                                // current conversion system and the application language.
                                Check_FC fc = new Check_FC(performanceResults[index]);
                                doc = fc.DirectSave(mSystem_converter, zentaVio.MySession.Current.oLang.Application);

                                WinFormRenderer2 output = new WinFormRenderer2();
                                output.Render(doc, null);

                                // Export PDF
                                if (Common.SavePDF(Path.ChangeExtension(Path.Combine(fbd.SelectedPath, performanceResults[index].unitSetPerformance.unit.item.Trim()), "pdf"), Title, doc)) c--;
                            }
                        }

                        Cursor = Cursors.Default;
                        // c reaches 0 only when the spreadsheet and every PDF report success. A
                        // cancelled folder dialog shows neither message.
                        if (c == 0)
                        {
                            MessageBox.Show(FindForm(), valnoLio.LocMain.CapacityCycler_SaveCompleted, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.None);
                        }
                        else
                        {
                            MessageBox.Show(FindForm(), valnoLio.LocMain.CapacityCycler_SaveError, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            else if (e.FiredButton == BottomButtons.Calculate)
            {
                // The super-user state skips the mask validation and lets a calculation run with
                // fields that are in error.
                if (!BottomButtonState(BottomButtons.SuperUser))
                {
                    // Only visible boxes and rows count, so errors in hidden fields, such as the
                    // cooling box of a VEC unit, do not block a calculation.
                    if (control_container.Controls.OfType<BasicFCbox>().Count(o => o.HasError() && o.Visible) > 0 || control_container.Controls.OfType<BasicInputRow>().Count(o => o.HasError && o.Visible) > 0)
                    {
                        MessageBox.Show(FindForm(), valnoLio.LocMain.Selection_MaskErrors, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                Control b = (Control)sender;
                // The button is disabled while the calculation runs so a second click is ignored.
                // Every early return below re-enables it.
                if (!b.Enabled) return;
                b.Enabled = false;

                BackPanel res = new BackPanel();
                BasicGrid result_grid = new BasicGrid();

                e.handled = true;
                Cursor = Cursors.WaitCursor;

                // SetOperatingData commits room and unitSelection only when it returns true. After
                // a rejection, the delta checks below still read the previously committed room.
                if (SetOperatingData())
                {
                    // Candidates come from the database for the selected unit code and version
                    // string, filtered by the validated room and unit selection.
                    unitPerformances = dbManager.GetUnitPerformances(unitSelection, room, unit_code, VersionLabel.SelectedValue.ToString());
                    if (unit_code.StartsWith("FCY"))
                    {
                        // For unit codes starting with FCY, only performances with the "open_all"
                        // valve kit are kept.
                        unitPerformances = unitPerformances.Where(m => m.accessoryKitValve == "open_all").ToList();
                    }
                    // A fresh Aldenex MeasureSystem is passed. FillUnitRow and the dialogs later
                    // convert from Aldenex units to mSystem_converter for display.
                    selector = new PerformanceSelector(unitSelection, room, unitPerformances, dbCool, dbHeat, nrPoints, new Aldenex.RalvaNo.MeasureSystem(), false);

                    selector.Run();

                    // performanceResults now refers to the selector's own list, so the removals
                    // below also change selector.results.
                    performanceResults = selector.results;

                    // The loop runs backwards so RemoveAt does not shift entries that are still to
                    // be checked.
                    for (int i = performanceResults.Count - 1; i >= 0; i--)
                    {
                        // usable is a flag on each result's runsets. Results without it are
                        // dropped before the grid is built.
                        if (!performanceResults[i].runsets.usable)
                        {
                            performanceResults.RemoveAt(i);
                        }
                    }
                }
                else
                {
                    selector = null;
                }

                Cursor = Cursors.Default;

                //Error on overhead with dt (9°C)
                if (room.cool.enabled && room.cool.temperatureWaterOut > room.cool.temperatureWaterIn + MAX_COOL_DT)
                {
                    // The limit is converted as a temperature difference into the water
                    // temperature unit. A 9 °C limit therefore shows as 16.2 °F, not as an
                    // absolute temperature.
                    UnitsConversion.Unit t = zentaVio.Generic.ConvertTo(MAX_COOL_DT, UnitsConversion.Unit.Temperature.DeltaTemperature, mSystem_converter.WaterTemperature);
                    MessageBox.Show(this, Common.ResX(string.Format(valnoLio.Selection.noSelection_highDT, valnoLio.Selection.Cooling, t.Value, t.UnitSymbol)), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    b.Enabled = true;
                    return;
                }
                else
                if (room.heat.enabled && !room.heat.waterFlowSelected && room.heat.temperatureWaterOut < room.heat.temperatureWaterIn - MAX_HEAT_DT)
                {
                    UnitsConversion.Unit t = zentaVio.Generic.ConvertTo(MAX_HEAT_DT, UnitsConversion.Unit.Temperature.DeltaTemperature, mSystem_converter.WaterTemperature);
                    MessageBox.Show(this, Common.ResX(string.Format(valnoLio.Selection.noSelection_highDT, valnoLio.Selection.Heating, t.Value, t.UnitSymbol)), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    b.Enabled = true;
                    return;
                }

                // SetOperatingData returning false leaves selector null, which ends here with the
                // generic no-selection message.
                if (selector == null || selector.error)
                {
                    MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    b.Enabled = true;
                    return;
                }
                // From here the result panel is assembled. Its Save button and its two menu
                // entries route back into handlers of this class.
                result_grid.Dock = DockStyle.Fill;
                result_grid.ScrollBars = ScrollBars.Both;
                result_grid.FullRowSelect = true;
                result_grid.CellClick += GridCell_CellClick;
                result_grid.CellDoubleClick += GridCell_CellDoubleClick;

                res.Title = Title;
                res.Name = "calc_results";
                res.control_container.Visible = false;
                res.ClickedButton += BottomButtons_Click;
                res.ShowButtons = BottomButtons.SaveToDisk;

                // Both menu entries share SelectDeselectAll, which tells them apart by the entry
                // name given here.
                res.MenuAdd("selectall", valnoLio.LocMain.Cloud_SelectAll, SelectDeselectAll);
                res.MenuAdd("deselectall", valnoLio.LocMain.Cloud_DeselectAll, SelectDeselectAll);

                // Filling the grid also applies the FanSpeed choice to each result's indexSet,
                // which changes performanceResults in place.
                FillResultsGrid(result_grid);

                Cursor = Cursors.Default;

                // FillResultsGrid adds no columns or rows when performanceResults is empty, and
                // that case is caught here.
                if (result_grid.Rows.Count == 0)
                {
                    MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    b.Enabled = true;
                    return;
                }

                res.data_container.Controls.Add(result_grid);
                res.Show(Parent);
                // Column widths are fitted only after the panel is shown.
                result_grid.ResizeWidth();

                result_grid.ClearSelection();
                result_grid.Focus();

                b.Enabled = true;
            }
        }

        /// <summary>
        /// Sets the checkbox cell (Cells[1]) of every row to true for the selectall entry and to
        /// false for the other. The export then takes all rows or none.
        /// </summary>
        private void SelectDeselectAll(object sender, EventArgs e)
        {
            bool val = false;

            if (((Control)sender).Name == "selectall")
            {
                val = true;
            }

            BackPanel bp = Common.FindControl<BackPanel>(sender);
            if (bp == null) return;

            BasicGrid rGrid = bp.data_container.Controls.OfType<BasicGrid>().FirstOrDefault();
            if (rGrid != null)
            {
                for (int i = 0; i < rGrid.Rows.Count; i++)
                {
                    rGrid.Rows[i].Cells[1].Value = val;
                }
            }
        }

        /// <summary>
        /// Opens a modal speed dialog for the clicked result, listing each usable runset with its
        /// capacities, pressure, sound and absorbed power. On OK it stores the chosen runset in
        /// indexSet and redraws that grid row. Header clicks return at once.
        /// </summary>
        private void GridCell_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;

            BasicGrid result_grid = (BasicGrid)sender;
            int index = int.Parse(result_grid.Rows[e.RowIndex].Cells[0].Value.ToString());

            BasicForm buffer = new BasicForm();
            BasicGrid buffer_grid = new BasicGrid();

            int radioIndex = 0;
            List<object> c = new List<object>();

            // Only the last column, the speed image, opens a dialog. Any other cell click returns
            // before the form is built.
            if (e.ColumnIndex < result_grid.Columns.Count - 1)
            {
                return;
            }

            buffer.ShowControls = BasicForm.ControlsBox.CloseOnly;
            buffer.ShowButtons = BasicForm.Buttons.OkCancel;
            buffer.MaximumSize = new Size(999, 555);

            buffer_grid.Dock = DockStyle.Fill;
            buffer_grid.AlternateRows = true;
            buffer_grid.ScrollBars = ScrollBars.Vertical;

            buffer.Controls.Add(buffer_grid);
            // The dialog is sized to 70% of this panel's width and height, within the 999 by 555
            // maximum set above.
            buffer.Size = new Size((int)(Width * 0.7), (int)(Height * 0.7));


            // Always true at this point, because clicks on other columns returned earlier.
            if (e.ColumnIndex == result_grid.Columns.Count - 1) // editing speed
            {
                buffer.Text = valnoLio.Selection.AvailableFanSpeed;

                buffer_grid.AddRadioColumn("radio");
                if (performanceResults[index].unitPerformance.engineType == UnitEngineType.Inverter)
                {
                    buffer_grid.AddTextColumn("speed", valnoLio.Selection.InverterFanSupplyControl, string.Empty);
                }
                else
                {
                    buffer_grid.AddTextColumn("speed", valnoLio.Selection.FanSpeed, string.Empty);
                }
                buffer_grid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                buffer_grid.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
                // ConvertTo on 1.0 is used only to get the unit symbol for each column header. The
                // values in the rows are converted separately.
                buffer_grid.AddTextColumn("pftot", valnoLio.Selection.CoolingPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, zentaVio.MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).UnitSymbol);
                buffer_grid.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;
                buffer_grid.AddTextColumn("pfsens", valnoLio.Selection.CoolingSensiblePower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, zentaVio.MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).UnitSymbol);
                buffer_grid.Columns[3].SortMode = DataGridViewColumnSortMode.NotSortable;
                buffer_grid.AddTextColumn("pttot", valnoLio.Selection.HeatingPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.HeatingAbsorbedPower_Terminal, zentaVio.MySession.Current.AppSystem.HeatingAbsorbedPower_Terminal).UnitSymbol);
                buffer_grid.Columns[4].SortMode = DataGridViewColumnSortMode.NotSortable;
                buffer_grid.AddTextColumn("heads", valnoLio.Selection.EffectivePressure_air, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.AirEffectivePressure, zentaVio.MySession.Current.AppSystem.AirEffectivePressure).UnitSymbol);
                buffer_grid.Columns[5].SortMode = DataGridViewColumnSortMode.NotSortable;
                buffer_grid.AddTextColumn("sound", valnoLio.Selection.SoundPower, Common.Usymb[(int)Common.ForceUnits.dBA]);
                buffer_grid.Columns[6].SortMode = DataGridViewColumnSortMode.NotSortable;
                buffer_grid.AddTextColumn("power", valnoLio.Selection.AbsorbedPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, zentaVio.MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).UnitSymbol);
                buffer_grid.Columns[7].SortMode = DataGridViewColumnSortMode.NotSortable;
                // The dialog rows cover indexUsableMin through indexUsableMax inclusive. The radio
                // that starts checked is the current indexSet.
                for (int idx = performanceResults[index].runsets.indexUsableMin; idx <= performanceResults[index].runsets.indexUsableMax; idx++)
                {
                    c.Clear();
                    // The first cell of each row pairs the checked flag with the name "speed" for
                    // the radio column.
                    c.Add(new object[] { idx == performanceResults[index].runsets.indexSet, "speed" });
                    if (performanceResults[index].unitPerformance.engineType == UnitEngineType.Multispeed)
                    {
                        // RPM engines show steps as V1, V2 and so on, using the 0-based index plus
                        // one. Other engine types show the runset attribute value with one
                        // decimal.
                        c.Add("V" + (idx + 1));
                    }
                    else
                    {
                        c.Add(zentaVio.Generic.Fmt_1d(performanceResults[index].runsets[idx].attributes.value));
                    }

                    // Unusable values show "-". Electrical consumption below is converted whether
                    // it is usable or not.
                    if (performanceResults[index].runsets[idx].cool.powerTotal.usable)
                    {
                        c.Add(zentaVio.Generic.ConvertTo(performanceResults[index].runsets[idx].cool.powerTotal.value, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, zentaVio.MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).ToString());
                    }
                    else
                    {
                        c.Add("-");
                    }
                    if (performanceResults[index].runsets[idx].cool.powerSensible.usable)
                    {
                        c.Add(zentaVio.Generic.ConvertTo(performanceResults[index].runsets[idx].cool.powerSensible.value, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, zentaVio.MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).ToString());
                    }
                    else
                    {
                        c.Add("-");
                    }
                    if (performanceResults[index].runsets[idx].heat.power.usable)
                    {
                        c.Add(zentaVio.Generic.ConvertTo(performanceResults[index].runsets[idx].heat.power.value, zentaVio.Generic.AldenexSystem.HeatingAbsorbedPower_Terminal, zentaVio.MySession.Current.AppSystem.HeatingAbsorbedPower_Terminal).ToString());
                    }
                    else
                    {
                        c.Add("-");
                    }
                    if (performanceResults[index].runsets[idx].prevalence.usable)
                    {
                        c.Add(zentaVio.Generic.ConvertTo(performanceResults[index].runsets[idx].prevalence.value, zentaVio.Generic.AldenexSystem.AirEffectivePressure, zentaVio.MySession.Current.AppSystem.AirEffectivePressure).ToString());
                    }
                    else
                    {
                        c.Add("-");
                    }
                    if (performanceResults[index].runsets[idx].soundPower.usable)
                    {
                        c.Add(zentaVio.Generic.Fmt_1d(performanceResults[index].runsets[idx].soundPower.value));
                    }
                    else
                    {
                        c.Add("-");
                    }

                    c.Add(zentaVio.Generic.ConvertTo(performanceResults[index].runsets[idx].electricalConsuption.value, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, zentaVio.MySession.Current.AppSystem.CoolingAbsorbedPower_Terminal).ToString());

                    buffer_grid.AddRow(c.ToArray());
                }
            }

            // Cancel discards any radio change, and the result row is redrawn only on OK.
            if (buffer.ShowDialog(this) == DialogResult.OK)
            {
                if (e.ColumnIndex == result_grid.Columns.Count - 1)
                {
                    // Example: usable runsets 2 to 4 give three rows. Checking the second row
                    // stops the scan with radioIndex 1, so indexSet becomes 3.
                    for (radioIndex = 0; radioIndex < buffer_grid.Rows.Count; radioIndex++)
                    {
                        if ((bool)buffer_grid.Rows[radioIndex].Cells[0].Value)
                        {
                            break;
                        }
                    }
                    // The dialog lists only the usable runsets, starting at indexUsableMin, so the
                    // radio row position is offset by that minimum to get the runset index. If no
                    // radio is checked, radioIndex ends equal to the row count and points one past
                    // indexUsableMax.
                    performanceResults[index].runsets.indexSet = performanceResults[index].runsets.indexUsableMin + radioIndex;
                }

                // The first argument is the position in performanceResults and the second is the
                // visible grid row. Swapping them would update the wrong row after a sort.
                UpdateResultsGrid(result_grid, index, e.RowIndex, true);
            }

        }

        /// <summary>
        /// Opens a detail view of the double-clicked result in a new tab of the enclosing tab
        /// control. Header double-clicks are ignored.
        /// </summary>
        private void GridCell_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0) return;

            int index = int.Parse(((BasicGrid)sender).Rows[e.RowIndex].Cells[0].Value.ToString());
            Check_FC buffer = new Check_FC(performanceResults[index]);

            Cursor = Cursors.WaitCursor;

            // The result panel has to sit inside a TabControlExtra, because the cast result is
            // used without a null check.
            TradeWright.UI.Forms.TabControlExtra tc = (TradeWright.UI.Forms.TabControlExtra)Common.FindControl<TradeWright.UI.Forms.TabControlExtra>(sender);

            // Tab di passaggio
            TabPage tab = new TabPage();
            tab.Text = valnoLio.LocMain.SelLabel;
            tab.Tag = "selection";
            tab.BackColor = Color.White;
            tab.AutoScroll = true;
            tab.AutoScrollMargin = new Size(20, 20);
            tab.Padding = new Padding(20);

            // The tab is selected right after it is added, so the detail view opens in front.
            tc.TabPages.Add(tab);
            tc.SelectedTab = tab;

            // The tab title comes from the first unit in the performance's units list.
            buffer.Title = zentaVio.Generic.GetUnitFullName(UnitVersion.GetUnitCode(performanceResults[index].unitPerformance.units[0].item));
            buffer.Show(tab);

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Reconfigures mSystem_converter for the new system and then sets every listed input row
        /// to mSystem. An unknown system returns before any row changes.
        /// </summary>
        private void UpdateMeasureSystem()
        {
            switch (mSystem)
            {
                case zentaVio.Generic.MeasureSystems.International:
                    mSystem_converter.SetInternationalSystem();
                    break;
                // The Aldenex system is handled here, but OnLoad never selects it.
                case zentaVio.Generic.MeasureSystems.Aldenex:
                    mSystem_converter.SetAldenexSystem();
                    break;
                case zentaVio.Generic.MeasureSystems.UserDefined:
                    // The User system replaces the converter with a copy of the user's (a value); the
                    // other cases reconfigure the screen's own copy of the session AppSystem.
                    mSystem_converter = zentaVio.MySession.Current.UserSystem;
                    break;
                case zentaVio.Generic.MeasureSystems.Imperial:
                    mSystem_converter.SetImperialSystem();
                    break;
                default:
                    return;
            }

            FanData_AirFlow.MeasureSystem = mSystem;
            FanData_Heads.MeasureSystem = mSystem;
            Cooling.AirTemperature.MeasureSystem = mSystem;
            Cooling.RelativeHumidity.MeasureSystem = mSystem;
            Cooling.WetAirTemperature.MeasureSystem = mSystem;
            Cooling.WaterInTemperature.MeasureSystem = mSystem;
            Cooling.WaterOutTemperature.MeasureSystem = mSystem;
            Cooling.WaterFlow.MeasureSystem = mSystem;

            Heating.AirTemperature.MeasureSystem = mSystem;
            Heating.RelativeHumidity.MeasureSystem = mSystem;
            Heating.WaterInTemperature.MeasureSystem = mSystem;
            Heating.WaterOutTemperature.MeasureSystem = mSystem;
            Heating.WaterFlow.MeasureSystem = mSystem;
        }

        /// <summary>
        /// Builds the room and unit inputs in temporary objects and commits them to room and
        /// unitSelection only if every limit and delta check passes. On false the previous state is
        /// untouched.
        /// </summary>
        private bool SetOperatingData()
        {
            // Temporary containers
            EnvironmentSet buffer_room = new EnvironmentSet();
            UnitSelection buffer_unit = new UnitSelection();

            // Glycol
            Aldenex.RalvaNo.Glycol buffer_glycol = new Aldenex.RalvaNo.Glycol();
            // This Glycol object is used for cooling. Heating gets its own instance of the same
            // type, so each side keeps its own percentage.
            if (Glycol.SelectedIndex == 0) buffer_glycol.Type = GlycolType.Ethylene;

            // Piping
            if (PlantType.SelectedValue.ToString() == "2T")
            {
                buffer_room.systemPipesType = UnitSystemPipesType.TwoPipe;
            }
            else if (PlantType.SelectedValue.ToString() == "2T_RX")
            {
                buffer_room.systemPipesType = UnitSystemPipesType.TwoPipeResistance;
            }
            else if (PlantType.SelectedValue.ToString() == "4T_RX")
            {
                buffer_room.systemPipesType = UnitSystemPipesType.FourPipeResistance;
            }
            else
            {
                // Any plant code other than 2T, 2T_RX and 4T_RX lands here as FourPipe, 4T
                // included.
                buffer_room.systemPipesType = UnitSystemPipesType.FourPipe;
            }

            buffer_room.powerSupply = powerSupply;

            // Cooling - Air
            buffer_room.cool.enabled = true;

            buffer_room.cool.temperatureAirDryBulb = Cooling.AirTemperature.InputValue.Value;
            // Index 0 means the user entered relative humidity, and the wet bulb is derived from
            // it. Otherwise the wet bulb is entered and the relative humidity derived. FillUpData
            // preselects index 1.
            if (Cooling.AirCalculationMethod.SelectedIndex == 0)
            {
                buffer_room.cool.relativeHumidity = Cooling.RelativeHumidity.InputValue.Value;
                buffer_room.cool.temperatureAirWetBulb = wbAirCalculator.CalculateTemperatureWB(buffer_room.cool.temperatureAirDryBulb, buffer_room.cool.relativeHumidity);
            }
            else
            {
                buffer_room.cool.temperatureAirWetBulb = Cooling.WetAirTemperature.InputValue.Value;

                // SetTempDB and SetTempWB must both run before GetRH, because the calculator keeps
                // both temperatures as state.
                wbAirCalculator.SetTempDB(buffer_room.cool.temperatureAirDryBulb);
                wbAirCalculator.SetTempWB(buffer_room.cool.temperatureAirWetBulb);
                buffer_room.cool.relativeHumidity = wbAirCalculator.GetRH();
            }

            // Cooling - Water
            buffer_room.cool.temperatureWaterIn = Cooling.WaterInTemperature.InputValue.Value;
            // With index 1 the water flow is given and the outlet temperature is left at 0 for the
            // selector to compute. The delta checks below skip this case through
            // waterFlowSelected.
            if (Cooling.WaterCalculationMethod.SelectedIndex == 1)
            {
                buffer_room.cool.temperatureWaterOut = 0;

                buffer_room.cool.waterFlow = Cooling.WaterFlow.InputValue.Value;
                buffer_room.cool.waterFlowSelected = true;
                buffer_unit.cool.waterFlow = Cooling.WaterFlow.InputValue.Value;
            }
            else
            {
                buffer_room.cool.waterFlow = 0;
                buffer_room.cool.waterFlowSelected = false;
                buffer_unit.cool.waterFlow = null;

                buffer_room.cool.temperatureWaterOut = Cooling.WaterOutTemperature.InputValue.Value;
            }

            // A percentage of 0 disables glycol, and cool.glycol is then left as the new
            // EnvironmentSet created it.
            buffer_room.cool.glycolEnabled = Cooling.Glycol.InputValue != 0;
            if (buffer_room.cool.glycolEnabled)
            {
                buffer_glycol.Percentage = Cooling.Glycol.InputValue.Value;

                buffer_room.cool.glycol = buffer_glycol;
            }

            // Heating - Air
            buffer_room.heat.enabled = true;

            buffer_room.heat.temperatureAirDryBulb = Heating.AirTemperature.InputValue.Value;
            buffer_room.heat.relativeHumidity = Heating.RelativeHumidity.InputValue.Value;
            buffer_room.heat.temperatureAirWetBulb = wbAirCalculator.CalculateTemperatureWB(buffer_room.heat.temperatureAirDryBulb, buffer_room.heat.relativeHumidity);

            // Heating - Water
            if (buffer_room.systemPipesType != UnitSystemPipesType.TwoPipeResistance)
            {
                // With 2T_RX the heating water fields are not read at all. heat.temperatureWaterIn
                // and heat.temperatureWaterOut keep whatever a new EnvironmentSet holds.
                buffer_room.heat.temperatureWaterIn = Heating.WaterInTemperature.InputValue.Value;
                if (Heating.WaterCalculationMethod.SelectedIndex == 1)
                {
                    buffer_room.heat.temperatureWaterOut = 0;

                    buffer_room.heat.waterFlow = Heating.WaterFlow.InputValue.Value;
                    buffer_room.heat.waterFlowSelected = true;
                    buffer_unit.heat.waterFlow = Heating.WaterFlow.InputValue.Value;
                }
                else
                {
                    buffer_room.heat.waterFlow = 0;
                    buffer_room.heat.waterFlowSelected = false;
                    buffer_unit.heat.waterFlow = null;

                    buffer_room.heat.temperatureWaterOut = Heating.WaterOutTemperature.InputValue.Value;
                }

                buffer_room.heat.glycolEnabled = Heating.Glycol.InputValue != 0;
                if (buffer_room.heat.glycolEnabled)
                {
                    Aldenex.RalvaNo.Glycol heat_glycol = new Aldenex.RalvaNo.Glycol();
                    heat_glycol.Type = buffer_glycol.Type;
                    heat_glycol.Percentage = Heating.Glycol.InputValue.Value;

                    buffer_room.heat.glycol = heat_glycol;
                }
            }

            // Installation type
            switch (ApplicationLabel.SelectedValue.ToString())
            {
                // The switch matches the ToString text of the selected value: either the plain
                // "DUCT" string set by config_Changed, or the text a VersionInfo returns. Text
                // outside these six cases leaves installationType at its default.
                case "CASSETT":
                    buffer_unit.installationType = UnitInstallationType.Cassette;
                    break;
                case "WALL":
                    buffer_unit.installationType = UnitInstallationType.Wall;
                    break;
                case "DUCT":
                    buffer_unit.installationType = UnitInstallationType.Ducted;
                    break;
                case "CONC":
                    buffer_unit.installationType = UnitInstallationType.Concealed;
                    break;
                case "FLSTAN":
                    buffer_unit.installationType = UnitInstallationType.FloorStanding;
                    break;
                case "FLCEIL":
                    buffer_unit.installationType = UnitInstallationType.FloorCeiling;
                    break;
            }

            // Unit

            buffer_unit.airFlow = FanData_AirFlow.InputValue;
            // A hidden air-flow row still passes its value. Only a null input means no flow
            // constraint, and GroupVentilation_ValueChanged produces that by clearing the row.
            if (buffer_unit.airFlow != null)
            {
                buffer_unit.airFlowTolerance = (double)FanData_AirFlow.Percentage.SelectedItem;
            }
            else
            {
                buffer_unit.airFlow = null;
            }

            // A pressure given without an air flow becomes a forced pressure. Given together with
            // a flow, it is a plain pressure constraint.
            if (FanData_Heads.InputValue != null)
            {
                if (buffer_unit.airFlow == null)
                {
                    buffer_unit.prevalenceForced = FanData_Heads.InputValue;
                }
                else
                {
                    buffer_unit.prevalence = FanData_Heads.InputValue;
                }
                // The same tolerance applies to either kind of pressure.
                buffer_unit.prevalenceTolerance = (double)FanData_Heads.Percentage.SelectedItem;
            }
            else
            {
                buffer_unit.prevalence = null;
                buffer_unit.prevalenceForced = null;
            }

            // The non-short-circuit | runs both CheckLimits calls even when the first one fails.
            if (!buffer_room.CheckLimits() | !buffer_unit.CheckLimits())
            {
                return false;
            }

            // cool.enabled is set to true above, so this block always runs. Example: 7 °C in with
            // 7 °C out fails the rise check, because the outlet must be strictly warmer.
            if (buffer_room.cool.enabled)
            {
                // This test is fully repeated inside the next block.
                if (!buffer_room.cool.waterFlowSelected & buffer_room.cool.temperatureWaterOut <= buffer_room.cool.temperatureWaterIn)
                {
                    return false;
                }
                if (!buffer_room.cool.waterFlowSelected)
                {
                    if (buffer_room.cool.temperatureWaterOut <= buffer_room.cool.temperatureWaterIn)
                    {
                        return false;
                    }

                    // Cooling rise is limited to MAX_COOL_DT. For example, 7 °C in and 17 °C out
                    // is a 10 °C rise and is rejected.
                    if (buffer_room.cool.temperatureWaterOut - buffer_room.cool.temperatureWaterIn > MAX_COOL_DT)
                    {
                        return false;
                    }
                }
            }

            // heat.enabled is also always true here. Example: 45 °C in and 20 °C out is a 25 °C
            // drop, above MAX_HEAT_DT, and is rejected. For 2T_RX the temperatures were never read
            // from the inputs, so only that drop check applies, to the unset values.
            if (buffer_room.heat.enabled)
            {
                if (buffer_room.systemPipesType != UnitSystemPipesType.TwoPipeResistance)
                {
                    // Heating water must cool down across the coil. An outlet equal to or above
                    // the inlet fails, for example 40 °C in with 45 °C out.
                    if (!buffer_room.heat.waterFlowSelected & buffer_room.heat.temperatureWaterOut >= buffer_room.heat.temperatureWaterIn)
                    {
                        return false;
                    }
                }
                // This heating drop check is skipped with waterFlowSelected, where the outlet is 0.
                if (!buffer_room.heat.waterFlowSelected && buffer_room.heat.temperatureWaterIn - buffer_room.heat.temperatureWaterOut > MAX_HEAT_DT)
                {
                    return false;
                }
            }

            room = buffer_room;
            unitSelection = buffer_unit;

            return true;
        }

        /// <summary>
        /// Builds the column set for the current ventilation mode and engine type, then adds one
        /// row per result from FillUnitRow. The column order here must match the order in which
        /// FillUnitRow appends cells. An empty result list leaves the grid with no columns.
        /// </summary>
        private void FillResultsGrid(BasicGrid rGrid)
        {
            if (performanceResults.Count == 0)
            {
                return;
            }

            rGrid.SuspendLayout();

            // Column 0 carries the position in performanceResults and column 1 the export
            // checkbox. The save, select-all and click handlers read both by index.
            rGrid.AddTextColumn("index", "", "", StringAlignment.Near, Color.White, Color.Black);
            rGrid.Columns[0].Visible = false;
            rGrid.AddCheckColumn("checkboxes", Color.White, Color.Black);
            rGrid.Columns[1].Frozen = true;

            rGrid.AddTextColumn("Code", valnoLio.Selection.calc_UnitModel, null, StringAlignment.Near, Color.White, Color.Black, true);
            rGrid.Columns[2].Frozen = true;

            rGrid.AddTextColumn("Nindex", valnoLio.Selection.IndexNumber, "#", Color.White, Color.Black, true);
            rGrid.Columns[3].Visible = zentaVio.MySession.Current.User.ShowIndexes;

            rGrid.AddTextColumn("sizeH", valnoLio.Selection.SizeHeight, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
            rGrid.AddTextColumn("sizeL", valnoLio.Selection.SizeWidth, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
            rGrid.AddTextColumn("sizeD", valnoLio.Selection.SizeLength, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
            // The two air columns change meaning with the mode. Flow mode shows the pressure range
            // and then the flow. Pressure mode shows the flow range and then the pressure.
            // Combined mode shows flow and then pressure. Non-ducted units show the flow range and
            // the flow.
            if (GroupVentilation.Visible)
            {

                if (GroupVentilation.SelectedIndex == 0) // Flow
                {
                    rGrid.AddTextColumn("airRange", valnoLio.Selection.EffectivePressure_air + Environment.NewLine + valnoLio.Selection.MinMaxRange, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure).UnitSymbol, Color.White, Color.Black);
                    rGrid.AddTextColumn("airFlow", valnoLio.Selection.AirFlow, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow).UnitSymbol, Color.White, Color.Black);
                }
                else if (GroupVentilation.SelectedIndex == 1) // Prevalence
                {
                    rGrid.AddTextColumn("airRange", valnoLio.Selection.AirFlow + Environment.NewLine + valnoLio.Selection.MinMaxRange, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow).UnitSymbol, Color.White, Color.Black);
                    rGrid.AddTextColumn("airFlow", valnoLio.Selection.EffectivePressure_air, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure).UnitSymbol, Color.White, Color.Black);
                }
                else
                {
                    rGrid.AddTextColumn("airRange", valnoLio.Selection.AirFlow, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow).UnitSymbol, Color.White, Color.Black);
                    rGrid.AddTextColumn("airFlow", valnoLio.Selection.EffectivePressure_air, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure).UnitSymbol, Color.White, Color.Black);
                }
            }
            else
            {
                rGrid.AddTextColumn("airRange", valnoLio.Selection.AirFlow + Environment.NewLine + valnoLio.Selection.MinMaxRange, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow).UnitSymbol, Color.White, Color.Black);
                rGrid.AddTextColumn("airFlow", valnoLio.Selection.AirFlow, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow).UnitSymbol, Color.White, Color.Black);
            }
            // The speed column header is taken from the first result, on the assumption that every
            // result shares its engine type.
            if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Inverter)
            {
                rGrid.AddTextColumn("speed", valnoLio.Selection.InverterFanSupplyControl, string.Empty, Color.White, Color.Black, true);
            }
            else
            {
                rGrid.AddTextColumn("speed", valnoLio.Selection.FanSpeed, string.Empty, Color.White, Color.Black, true);
            }
            // Cooling columns get the green preset colour and heating columns the red one. The
            // other columns stay white.
            Color c = rGrid.PresetColor(BasicGrid.ColorPresets.Green);
            rGrid.AddTextColumn("coolingPt", valnoLio.Selection.CoolingPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.CoolingCapacity_Terminal, mSystem_converter.CoolingCapacity_Terminal).UnitSymbol, c, Color.Black, true);
            rGrid.AddTextColumn("coolingPs", valnoLio.Selection.CoolingSensiblePower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.CoolingCapacity_Terminal, mSystem_converter.CoolingCapacity_Terminal).UnitSymbol, c, Color.Black, true);
            rGrid.AddTextColumn("coolingDp", valnoLio.Selection.WaterPressureDrops, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, c, Color.Black);
            c = rGrid.PresetColor(BasicGrid.ColorPresets.Red);
            rGrid.AddTextColumn("heatingPt", valnoLio.Selection.HeatingPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.HeatingCapacity_Terminal, mSystem_converter.HeatingCapacity_Terminal).UnitSymbol, c, Color.Black, true);
            rGrid.AddTextColumn("heatingDp", valnoLio.Selection.WaterPressureDrops, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, c, Color.Black);
            rGrid.AddTextColumn("heads", valnoLio.Selection.EffectivePressure_air, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure).UnitSymbol, Color.White, Color.Black, true);
            rGrid.AddTextColumn("soundPower", valnoLio.Selection.SoundPower, Common.Usymb[(int)Common.ForceUnits.dBA], Color.White, Color.Black, true);
            rGrid.AddTextColumn("absPower", valnoLio.Selection.AbsorbedPower, zentaVio.Generic.ConvertTo(1.0, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, mSystem_converter.CoolingAbsorbedPower_Terminal).UnitSymbol, Color.White, Color.Black);
            // The image column is added last, and GridCell_CellClick relies on that to detect a
            // speed click.
            rGrid.AddImageColumn("speeds", valnoLio.Selection.AvailableFanSpeed, StringAlignment.Center, Color.White, Color.Black);

            List<object> values;
            List<Color> colors;
            List<string> tooltips;
            foreach (PerformanceResults unit_performance in performanceResults)
            {
                FillUnitRow(unit_performance, out values, out colors, out tooltips);
                rGrid.AddRow(values.ToArray(), colors.ToArray(), tooltips.ToArray());
            }

            // Sorting by the hidden index keeps grid rows in performanceResults order. The sort is
            // by string, so "10" comes before "2" once there are more than ten results.
            rGrid.Sort(rGrid.Columns["index"], ListSortDirection.Ascending);
            rGrid.ResumeLayout();
        }

        /// <summary>
        /// Recomputes one result's cells with FillUnitRow and writes them over grid row gridIndex,
        /// column by column. speedChange keeps the runset picked in the dialog.
        /// </summary>
        private void UpdateResultsGrid(BasicGrid rGrid, int rowIndex, int gridIndex, bool speedChange)
        {
            List<object> values;
            List<Color> colors;
            List<string> tooltips;

            PerformanceResults unit_performance;

            // The upper bound lets rowIndex equal the row count, which is out of range.
            if (rowIndex < 0 | rowIndex > rGrid.Rows.Count) return;

            // The performanceResults index comes from the hidden "index" column, not from the grid
            // row position. The grid row to overwrite is passed separately as gridIndex, because
            // the grid can be sorted.
            unit_performance = performanceResults[rowIndex];

            FillUnitRow(unit_performance, out values, out colors, out tooltips, speedChange);

            // Column i takes values[i], colors[i] and tooltips[i], so the three lists run parallel
            // to the grid columns.
            for (int i = 0; i < rGrid.Columns.Count; i++)
            {
                rGrid.CellValue(values[i], i, gridIndex);
                rGrid.CellColor(colors[i], i, gridIndex);
                rGrid.CellToolTip(tooltips[i], i, gridIndex);
            }
        }

        /// <summary>
        /// Builds the value, background colour and tooltip lists for one grid row. Speed-dependent
        /// cells use the result's indexSet runset. Each section appends to the three lists in step,
        /// so they stay the same length.
        /// </summary>
        private void FillUnitRow(PerformanceResults unit_performance, out List<object> values, out List<Color> colors, out List<string> tooltips, bool speedChange = false)
        {
            // The FanSpeed combo picks the runset only for non-ducted units and only on a full
            // refill. A manual choice from the speed dialog (speedChange) is kept, not reset to
            // min, med or max.
            if (!GroupVentilation.Visible && !speedChange)
            {
                if (FanSpeed.SelectedIndex == 0)
                {
                    unit_performance.runsets.indexSet = unit_performance.runsets.indexUsableMin;
                }

                else if (FanSpeed.SelectedIndex == 1)
                {
                    // Medium speed is the midpoint of the usable range with integer division, so
                    // it rounds down. Example: usable min 1 and max 4 gives (4-1)/2+1 = 2.
                    unit_performance.runsets.indexSet = (unit_performance.runsets.indexUsableMax - unit_performance.runsets.indexUsableMin) / 2 + unit_performance.runsets.indexUsableMin;
                }
                else
                {
                    unit_performance.runsets.indexSet = unit_performance.runsets.indexUsableMax;
                }
            }

            // index is the runset used for every speed-dependent cell below.
            int index = unit_performance.runsets.indexSet;

            values = new List<object>();
            colors = new List<Color>();
            tooltips = new List<string>();

            // INDEX
            values.Add(performanceResults.IndexOf(unit_performance).ToString());
            colors.Add(Color.White);
            tooltips.Add(string.Empty);

            // CHECKBOX
            values.Add(false);
            colors.Add(Color.White);
            tooltips.Add(string.Empty);


            values.Add(BuildCommercialCode(unit_performance.unitSetPerformance.unit));
            colors.Add(Color.White);
            tooltips.Add(string.Empty);

            // Index
            if (zentaVio.MySession.Current.User.ShowIndexes)
            {
                // Italy uses rateItaly, and any other price setting uses rateForeign. A missing
                // rate shows "-" with the in-tolerance colour and a partial-rate tooltip.
                if (Settings.Prices.Which == zentaVio.Generic.IndexNumbers.Italy)
                {
                    if (unit_performance.unitSetPerformance.unit.rateItaly.HasValue)
                    {
                        values.Add(unit_performance.unitSetPerformance.unit.rateItaly.Value.ToString());
                        colors.Add(Color.White);
                        tooltips.Add(string.Empty);
                    }
                    else
                    {
                        values.Add("-");
                        colors.Add(Common.GetResultColor(AttributeResult.InTolerance));
                        tooltips.Add(valnoLio.Selection.alert_PartialRateIndex);
                    }
                }
                else
                {
                    if (unit_performance.unitSetPerformance.unit.rateForeign.HasValue)
                    {
                        values.Add(unit_performance.unitSetPerformance.unit.rateForeign.Value.ToString());
                        colors.Add(Color.White);
                        tooltips.Add(string.Empty);
                    }
                    else
                    {
                        values.Add("-");
                        colors.Add(Common.GetResultColor(AttributeResult.InTolerance));
                        tooltips.Add(valnoLio.Selection.alert_PartialRateIndex);
                    }
                }
            }
            else
            {
                // When indexes are hidden, a placeholder still fills the hidden column so the
                // cells stay aligned.
                values.Add("-");
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
            }

            // Dimensions
            values.Add(zentaVio.Generic.ConvertTo(unit_performance.unitSetPerformance.dimensions.height.value, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
            colors.Add(Common.GetResultColor(unit_performance.unitSetPerformance.dimensions.height.verify));
            tooltips.Add(Common.GetResultName(unit_performance.unitSetPerformance.dimensions.height.verify));

            values.Add(zentaVio.Generic.ConvertTo(unit_performance.unitSetPerformance.dimensions.length.value, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
            colors.Add(Common.GetResultColor(unit_performance.unitSetPerformance.dimensions.length.verify));
            tooltips.Add(Common.GetResultName(unit_performance.unitSetPerformance.dimensions.length.verify));

            values.Add(zentaVio.Generic.ConvertTo(unit_performance.unitSetPerformance.dimensions.depth.value, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
            colors.Add(Common.GetResultColor(unit_performance.unitSetPerformance.dimensions.depth.verify));
            tooltips.Add(Common.GetResultName(unit_performance.unitSetPerformance.dimensions.depth.verify));

            if (GroupVentilation.Visible)
            {
                if (GroupVentilation.SelectedIndex == 0) // Flow
                {
                    // The range runs from the lowest to the highest usable runset and is formatted
                    // as min-max, for example 20-60. The second cell uses the chosen runset.
                    values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[unit_performance.runsets.indexUsableMin].prevalence.value, zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure) + "-" + zentaVio.Generic.ConvertTo(unit_performance.runsets[unit_performance.runsets.indexUsableMax].prevalence.value, zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure).ToString());
                    colors.Add(Color.White);
                    tooltips.Add(string.Empty);

                    values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].airFlow.value, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow).ToString());
                    colors.Add(Common.GetResultColor(unit_performance.runsets[index].airFlow.verify));
                    tooltips.Add(Common.GetResultName(unit_performance.runsets[index].airFlow.verify));
                }
                else if (GroupVentilation.SelectedIndex == 1) // Prevalence
                {
                    values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[unit_performance.runsets.indexUsableMin].airFlowMin, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow) + "-" + zentaVio.Generic.ConvertTo(unit_performance.runsets[unit_performance.runsets.indexUsableMax].airFlowMax, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow).ToString());
                    colors.Add(Color.White);
                    tooltips.Add(string.Empty);

                    values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].prevalence.value, zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure).ToString());
                    colors.Add(Common.GetResultColor(unit_performance.runsets[index].prevalence.verify));
                    tooltips.Add(Common.GetResultName(unit_performance.runsets[index].prevalence.verify));
                }
                else
                {
                    values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].airFlow.value, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow).ToString());
                    colors.Add(Common.GetResultColor(unit_performance.runsets[index].airFlow.verify));
                    tooltips.Add(Common.GetResultName(unit_performance.runsets[index].airFlow.verify));

                    values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].prevalence.value, zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure).ToString());
                    colors.Add(Common.GetResultColor(unit_performance.runsets[index].prevalence.verify));
                    tooltips.Add(Common.GetResultName(unit_performance.runsets[index].prevalence.verify));
                }
            }
            else
            {
                // Unlike the ducted modes, this range comes from the chosen runset alone.
                values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].airFlowMin, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow) + "-" + zentaVio.Generic.ConvertTo(unit_performance.runsets[index].airFlowMax, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow).ToString());
                colors.Add(Color.White);
                tooltips.Add(string.Empty);

                values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].airFlow.value, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow).ToString());
                colors.Add(Common.GetResultColor(unit_performance.runsets[index].airFlow.verify));
                tooltips.Add(Common.GetResultName(unit_performance.runsets[index].airFlow.verify));
            }


            // Speed
            if (unit_performance.unitPerformance.engineType == UnitEngineType.Multispeed)
            {
                values.Add("V" + (index + 1));
                colors.Add(Color.White);
            }
            else
            {
                values.Add(zentaVio.Generic.Fmt_1d((unit_performance.runsets[index].attributes.value)));
                colors.Add(Color.White);
            }
            tooltips.Add(string.Empty);

            // Cooling

            if (unit_performance.room.cool.enabled)
            {
                values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].cool.powerTotal.value, zentaVio.Generic.AldenexSystem.CoolingCapacity_Terminal, mSystem_converter.CoolingCapacity_Terminal).ToString());
                // Without a requested total (0), the cell stays white and gets no verify colour or
                // tooltip.
                if (Cooling.OutTotalCapacity.InputValue == 0)
                {
                    colors.Add(Color.White);
                    tooltips.Add(string.Empty);
                }
                else
                {
                    colors.Add(Common.GetResultColor(unit_performance.runsets[index].cool.powerTotal.verify));
                    tooltips.Add(Common.GetResultName(unit_performance.runsets[index].cool.powerTotal.verify));
                }

                values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].cool.powerSensible.value, zentaVio.Generic.AldenexSystem.CoolingCapacity_Terminal, mSystem_converter.CoolingCapacity_Terminal).ToString());
                if (Cooling.OutSensibleCapacity.InputValue == 0)
                {
                    colors.Add(Color.White);
                    tooltips.Add(string.Empty);
                }
                else
                {
                    colors.Add(Common.GetResultColor(unit_performance.runsets[index].cool.powerSensible.verify));
                    tooltips.Add(Common.GetResultName(unit_performance.runsets[index].cool.powerSensible.verify));
                }

                // The water pressure drop is shown converted but is never coloured.
                values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].cool.pressureDrop, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                colors.Add(Color.White);
                tooltips.Add(string.Empty);
            }
            else
            {
                // The cooling branch adds five placeholder cells, but only three cooling columns
                // exist (coolingPt, coolingPs, coolingDp). The counts here must line up with the
                // columns added in FillResultsGrid, because UpdateResultsGrid writes values[i]
                // into column i.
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
                values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].heat.power.value, zentaVio.Generic.AldenexSystem.HeatingCapacity_Terminal, mSystem_converter.HeatingCapacity_Terminal).ToString());
                if (Heating.OutTotalCapacity.InputValue == 0)
                {
                    colors.Add(Color.White);
                    tooltips.Add(string.Empty);
                }
                else
                {
                    colors.Add(Common.GetResultColor(unit_performance.runsets[index].heat.power.verify));
                    tooltips.Add(Common.GetResultName(unit_performance.runsets[index].heat.power.verify));
                }

                // With an electric resistance there is no water side in heating, so the
                // pressure-drop cell shows "-" even though a heating power is shown.
                if (PlantType.SelectedValue.ToString() == "2T_RX" || PlantType.SelectedValue.ToString() == "4T_RX")
                {
                    values.Add("-");
                }
                else
                {
                    values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].heat.pressureDrop, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
                }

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

            // Prevalence
            if (unit_performance.runsets[index].prevalence.usable && unit_performance.runsets[index].prevalence.value > 0)
            {
                values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].prevalence.value, zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure).ToString());
            }
            else
            {
                values.Add("-");
            }
            // A zero or unusable pressure shows "-" but still takes the colour and tooltip of its
            // verify result.
            colors.Add(Common.GetResultColor(unit_performance.runsets[index].prevalence.verify));
            tooltips.Add(Common.GetResultName(unit_performance.runsets[index].prevalence.verify));

            // Potenza sonora
            if (unit_performance.runsets[index].soundPower.usable)
            {
                values.Add(zentaVio.Generic.Fmt_1d(unit_performance.runsets[index].soundPower.value));
            }
            else
            {
                values.Add("-");
            }
            colors.Add(Common.GetResultColor(unit_performance.runsets[index].soundPower.verify));
            tooltips.Add(Common.GetResultName(unit_performance.runsets[index].soundPower.verify));

            // Absorbed power is converted with the cooling absorbed-power unit in every case.
            values.Add(zentaVio.Generic.ConvertTo(unit_performance.runsets[index].electricalConsuption.value, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Terminal, mSystem_converter.CoolingAbsorbedPower_Terminal).ToString());
            colors.Add(Common.GetResultColor(unit_performance.runsets[index].electricalConsuption.verify));
            tooltips.Add(Common.GetResultName(unit_performance.runsets[index].electricalConsuption.verify));

            // Speed Selection

            if (unit_performance.runsets.Count == 0)
            {
                // The last value goes into the image column "speeds". Clicking that column opens
                // the speed dialog in GridCell_CellClick.
                values.Add(null);
            }
            else
            {
                // A 16 by 16 icon marks the clickable speed cell, and a result with no runsets
                // gets an empty cell instead.
                values.Add(zentaVio.Generic.ScaleImage(Properties.Resources.redo, 16, 16));
            }
            colors.Add(Color.White);
            tooltips.Add(valnoLio.Selection.AvailableFanSpeed);
        }

        /// <summary>
        /// Disposes the designer components container when disposing, then lets BackPanel release
        /// its own resources.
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
        /// Designer layout. Every row docks to the top of control_container at a fixed 512 width,
        /// with locations running from calc_UnitModel at the top down to FanSpeed. Cooling and
        /// Heating are not created here; OnLoad docks them.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel_configurator = new System.Windows.Forms.Panel();
            this.calc_UnitCode = new BasicComboRow();
            this.calc_UnitModel = new BasicComboRow();
            this.Glycol = new BasicComboRow();
            this.FanData_Heads = new BasicInputRow();
            this.FanData_AirFlow = new BasicInputRow();
            this.GroupVentilation = new BasicComboRow();
            this.VersionLabel = new BasicComboRow();
            this.PlantType = new BasicComboRow();
            this.PowerSupplyType = new BasicComboRow();
            this.ApplicationLabel = new BasicComboRow();
            this.FanSpeed = new BasicComboRow();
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
            this.control_container.Controls.Add(this.FanSpeed);
            this.control_container.Controls.Add(this.Glycol);
            this.control_container.Controls.Add(this.FanData_Heads);
            this.control_container.Controls.Add(this.FanData_AirFlow);
            this.control_container.Controls.Add(this.GroupVentilation);
            this.control_container.Controls.Add(this.ApplicationLabel);
            this.control_container.Controls.Add(this.VersionLabel);
            this.control_container.Controls.Add(this.PlantType);
            this.control_container.Controls.Add(this.PowerSupplyType);
            this.control_container.Controls.Add(this.panel_configurator);
            this.control_container.Controls.Add(this.calc_UnitCode);
            this.control_container.Controls.Add(this.calc_UnitModel);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 728);
            // 
            // data_container
            // 
            this.data_container.Size = new System.Drawing.Size(528, 591);
            // 
            // pagination
            // 
            this.pagination.Size = new System.Drawing.Size(528, 120);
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
            this.panel_configurator.TabIndex = 5;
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
            this.calc_UnitCode.TabIndex = 4;
            this.calc_UnitCode.TextNote = "";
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
            this.calc_UnitModel.TabIndex = 3;
            this.calc_UnitModel.TextNote = "";
            // 
            // Glycol
            // 
            this.Glycol.BackColor = System.Drawing.Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.Glycol.Hidden = new bool[0];
            this.Glycol.Items = new string[0];
            this.Glycol.Location = new System.Drawing.Point(0, 590);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Glycol.SelectedIndex = -1;
            this.Glycol.Size = new System.Drawing.Size(512, 61);
            this.Glycol.TabIndex = 24;
            this.Glycol.TextNote = "";
            // 
            // FanData_Heads
            // 
            this.FanData_Heads.BackColor = System.Drawing.Color.White;
            this.FanData_Heads.Caption = "caption";
            this.FanData_Heads.Dock = System.Windows.Forms.DockStyle.Top;
            this.FanData_Heads.ForceDecimals = -1;
            this.FanData_Heads.InputValue = 0D;
            this.FanData_Heads.Location = new System.Drawing.Point(0, 529);
            this.FanData_Heads.Name = "FanData_Heads";
            this.FanData_Heads.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.FanData_Heads.ShowCaption = true;
            this.FanData_Heads.ShowPercentage = false;
            this.FanData_Heads.ShowSymbolPane = true;
            this.FanData_Heads.Size = new System.Drawing.Size(512, 61);
            this.FanData_Heads.TabIndex = 23;
            this.FanData_Heads.TextNote = "";
            // 
            // FanData_AirFlow
            // 
            this.FanData_AirFlow.BackColor = System.Drawing.Color.White;
            this.FanData_AirFlow.Caption = "caption";
            this.FanData_AirFlow.Dock = System.Windows.Forms.DockStyle.Top;
            this.FanData_AirFlow.ForceDecimals = -1;
            this.FanData_AirFlow.InputValue = 0D;
            this.FanData_AirFlow.Location = new System.Drawing.Point(0, 468);
            this.FanData_AirFlow.Name = "FanData_AirFlow";
            this.FanData_AirFlow.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.FanData_AirFlow.ShowCaption = true;
            this.FanData_AirFlow.ShowPercentage = false;
            this.FanData_AirFlow.ShowSymbolPane = true;
            this.FanData_AirFlow.Size = new System.Drawing.Size(512, 61);
            this.FanData_AirFlow.TabIndex = 22;
            this.FanData_AirFlow.TextNote = "";
            // 
            // GroupVentilation
            // 
            this.GroupVentilation.BackColor = System.Drawing.Color.White;
            this.GroupVentilation.Caption = "caption";
            this.GroupVentilation.Dock = System.Windows.Forms.DockStyle.Top;
            this.GroupVentilation.Hidden = new bool[0];
            this.GroupVentilation.Items = new string[0];
            this.GroupVentilation.Location = new System.Drawing.Point(0, 407);
            this.GroupVentilation.Name = "GroupVentilation";
            this.GroupVentilation.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.GroupVentilation.SelectedIndex = -1;
            this.GroupVentilation.Size = new System.Drawing.Size(512, 61);
            this.GroupVentilation.TabIndex = 21;
            this.GroupVentilation.TextNote = "";
            // 
            // VersionLabel
            // 
            this.VersionLabel.BackColor = System.Drawing.Color.White;
            this.VersionLabel.Caption = "caption";
            this.VersionLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.VersionLabel.Hidden = new bool[0];
            this.VersionLabel.Items = new string[0];
            this.VersionLabel.Location = new System.Drawing.Point(0, 285);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.VersionLabel.SelectedIndex = -1;
            this.VersionLabel.Size = new System.Drawing.Size(512, 61);
            this.VersionLabel.TabIndex = 17;
            this.VersionLabel.TextNote = "";
            // 
            // PlantType
            // 
            this.PlantType.BackColor = System.Drawing.Color.White;
            this.PlantType.Caption = "caption";
            this.PlantType.Dock = System.Windows.Forms.DockStyle.Top;
            this.PlantType.Hidden = new bool[0];
            this.PlantType.Items = new string[0];
            this.PlantType.Location = new System.Drawing.Point(0, 224);
            this.PlantType.Name = "PlantType";
            this.PlantType.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.PlantType.SelectedIndex = -1;
            this.PlantType.Size = new System.Drawing.Size(512, 61);
            this.PlantType.TabIndex = 15;
            this.PlantType.TextNote = "";
            // 
            // PowerSupplyType
            // 
            this.PowerSupplyType.BackColor = System.Drawing.Color.White;
            this.PowerSupplyType.Caption = "caption";
            this.PowerSupplyType.Dock = System.Windows.Forms.DockStyle.Top;
            this.PowerSupplyType.Hidden = new bool[0];
            this.PowerSupplyType.Items = new string[0];
            this.PowerSupplyType.Location = new System.Drawing.Point(0, 163);
            this.PowerSupplyType.Name = "PowerSupplyType";
            this.PowerSupplyType.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.PowerSupplyType.SelectedIndex = -1;
            this.PowerSupplyType.Size = new System.Drawing.Size(512, 61);
            this.PowerSupplyType.TabIndex = 14;
            this.PowerSupplyType.TextNote = "";
            // 
            // ApplicationLabel
            // 
            this.ApplicationLabel.BackColor = System.Drawing.Color.White;
            this.ApplicationLabel.Caption = "caption";
            this.ApplicationLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ApplicationLabel.Hidden = new bool[0];
            this.ApplicationLabel.Items = new string[0];
            this.ApplicationLabel.Location = new System.Drawing.Point(0, 346);
            this.ApplicationLabel.Name = "ApplicationLabel";
            this.ApplicationLabel.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.ApplicationLabel.SelectedIndex = -1;
            this.ApplicationLabel.Size = new System.Drawing.Size(512, 61);
            this.ApplicationLabel.TabIndex = 25;
            this.ApplicationLabel.TextNote = "";
            // 
            // FanSpeed
            // 
            this.FanSpeed.BackColor = System.Drawing.Color.White;
            this.FanSpeed.Caption = "caption";
            this.FanSpeed.Dock = System.Windows.Forms.DockStyle.Top;
            this.FanSpeed.Hidden = new bool[0];
            this.FanSpeed.Items = new string[0];
            this.FanSpeed.Location = new System.Drawing.Point(0, 651);
            this.FanSpeed.Name = "FanSpeed";
            this.FanSpeed.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.FanSpeed.SelectedIndex = -1;
            this.FanSpeed.Size = new System.Drawing.Size(512, 61);
            this.FanSpeed.TabIndex = 26;
            this.FanSpeed.TextNote = "";
            // 
            // CalcByUnit_FC
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "CalcByUnit_FC";
            this.Size = new System.Drawing.Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.control_container.PerformLayout();
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
