/*
 * Builds a page for checking one unit's selection: it gathers cooling and heating air and water
 * conditions, fan data, power supply, configurator options, accessories and prices. Each
 * constructor fills the shared state (room, unitSelection, performanceResults and, for a saved
 * selection, the JSON option strings) and then calls InitCheck, which only wires buttons and
 * handlers. OnLoad then builds the cooling and heating boxes and loads coefficients. It restores
 * saved button states, runs Setup to fill the controls, and finally restores and compares saved
 * prices. DirectSave skips the UI path and fills just enough data to build a Document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Web;
using Aldenex.RalvaNo;
using static Aldenex.Configurator.ConfigHelpers;
using Aldenex.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using zentaVio;
using valnoLio;
using PageDocument;
using TradeWright.UI.Forms;
using UnitsConversion;
using Accessory = Aldenex.Configurator.ConfigHelpers.Accessory;

namespace Magellano.Tools
{
    using Selection = valnoLio.Selection;
    public partial class Check_FC : BackPanel
    {
        // Config and basic data

        string unit_code;
        string unit_shortName, unit_fullName;

        /// <summary>
        /// Set in Setup; when true the ConfigBuilder drives size and version, otherwise the size
        /// and version combos do, and OnLoad removes the SuperUser button.
        /// </summary>
        bool hasConfig;
        /// <summary>
        /// Exists only when hasConfig is true; config_Changed reads it and is wired only after it
        /// is created.
        /// </summary>
        ConfigBuilder config;

        // Selectors

        DBManager dbManager;
        PerformanceSelector selector;
        UnitSelection unitSelection;
        List<UnitPerformance> unitPerformances;

        /// <summary>
        /// Empty for a new unit, one entry when copied from a result, or the saved list when
        /// reopened from JSON; DirectSave returns null while it is empty.
        /// </summary>
        List<PerformanceResults> performanceResults;
        /// <summary>
        /// Replaced wholesale by config_Changed and by the saved accessory list in Setup; OnLoad
        /// looks up selected entries here by name to compare saved rates.
        /// </summary>
        public List<Accessory> UnitAccessories;

        /// <summary>
        /// Coefficient tables for cool and heat, read by CoefficientsLoader from the database
        /// manager.
        /// </summary>
        double[,] dbCool, dbHeat;
        SortedDictionary<double, Dictionary<double, double>> nrPoints;

        const double MAX_COOL_DT = 9.0;
        const double MAX_HEAT_DT = 20.0;

        string[] Certifications;

        // Data about unit

        string unitDrawing;
        string selectionNote;
        bool isPlantManaged;
        bool hasElectricHeater;
        /// <summary>
        /// Comes from saved JSON item 3; config_Changed may drop its first entry on a size or
        /// version change.
        /// </summary>
        List<object> unitExtras;
        int[] perfGridIndexes;

        // Results

        Document result_document;
        BackPanel show_results;

        // Public properties

        public string UnitCode { get { return unit_code; } }
        public string UnitShortName { get { return unit_shortName; } }
        public string UnitFullName { get { return unit_fullName; } }

        // Internals

        EnvironmentSet room = new EnvironmentSet();
        /// <summary>
        /// True only for a new unit; both constructors that start from existing results set it
        /// false.
        /// </summary>
        bool resetAirData;

        // Interface

        bool isLoaded, isCalculating;
        /// <summary>
        /// Taken from settings in Setup for a new unit, or from the saved options in OnLoad for a
        /// reopened one.
        /// </summary>
        Generic.MeasureSystems mSystem;
        /// <summary>
        /// Set from the session in Setup, or from the caller in DirectSave.
        /// </summary>
        Generic.MeasureSystem mSystem_converter;
        string current_language;
        /// <summary>
        /// Three saved combo indexes in size, version, application order; stays null unless saved
        /// form fields have values.
        /// </summary>
        int[] comboIndexes;
        string UnitTitle;

        /// <summary>
        /// Docked into control_container in OnLoad; FillUpData sets their values and ranges from
        /// the room conditions and limits.
        /// </summary>
        public BasicFCbox Cooling = new BasicFCbox();
        public BasicFCbox Heating = new BasicFCbox();

        RelativeHumidityCalculator wbAirCalculator = new RelativeHumidityCalculator();
        Aldenex.RalvaNo.Extensions.SoundPressureParameters soundParams = new Aldenex.RalvaNo.Extensions.SoundPressureParameters();

        /// <summary>
        /// Overwritten by FillUpData with the selected power supply combo value.
        /// </summary>
        UnitPowerSupply powerSupply = UnitPowerSupply.ThreePhase;

        NominalDatas nominal_data;

        PageDocument.Renderers.WinFormRenderer2 winRender;

        // JSON Deserialization

        string jsonFormOptions, jsonAccessoriesList;

        /// <summary>
        /// Starts a new selection for the given unit code, with a fresh room, empty result,
        /// accessory and extra lists, and no saved options.
        /// </summary>
        public Check_FC(string unitCode)
        {
            InitializeComponent();

            isLoaded = false;
            resetAirData = true;

            room = new EnvironmentSet();

            unitSelection = new UnitSelection();
            performanceResults = new List<PerformanceResults>();
            UnitAccessories = new List<Accessory>();
            unitExtras = new List<object>();

            this.unit_code = unitCode;
            this.comboIndexes = null;

            // Nome della pagina, in esecuzione prima di InitCheck, viene copiato nel Tab via Setup
            this.Title = Generic.GetUnitFullName(unit_code);               

            InitCheck();
        }

        /// <summary>
        /// Reopens a single result: room and selection come from unitData, which becomes the only
        /// performance result, so Setup can copy its unit item into the configurator's commercial
        /// code.
        /// </summary>
        public Check_FC(PerformanceResults unitData)
        {
            InitializeComponent();

            isLoaded = false;
            resetAirData = false;

            // Copy selections

            room = unitData.room;
            unitSelection = unitData.unitSelection;
            performanceResults = new List<PerformanceResults> { unitData };
            UnitAccessories = new List<Accessory>();
            comboIndexes = null;
            unitExtras = new List<object>();

            // Setup sound pressure params

            soundParams.RoomVolume = room.roomDetails.volume;
            soundParams.RoomHeight = room.roomDetails.height;
            soundParams.ReverberationTime = room.roomDetails.reverberTime;
            soundParams.DirectionFactor = unitSelection.directionFactor;
            soundParams.DistanceFrom = unitSelection.distanceMeasure;
            soundParams.DischargeSilencer = unitSelection.soundSilencerDischarge;
            soundParams.TotalSilencer = unitSelection.soundSilencerTotal;

            // Check Unit Version

            this.unit_code = UnitVersion.GetUnitCode(unitData.unitPerformance.units[0].item);

            // Nome della pagina, in esecuzione prima di InitCheck, viene copiato nel Tab via Setup
            this.Title = Generic.GetUnitFullName(unit_code);               

            // Title is already set, so Setup can copy it into the tab.
            InitCheck();
        }

        /// <summary>
        /// Expects at least five tokens: 0 options holding unitCode, 1 the performance results, 2
        /// the accessories, 3 the extras and 4 the form fields; a missing index throws, except item
        /// 2, whose failure is caught below.
        /// </summary>
        public Check_FC(List<JToken> jsonObject)
        {
            InitializeComponent();

            isLoaded = false;
            resetAirData = false;

            // Any failure while reading the saved JSON is passed on to the caller, so no page
            // without bottom buttons or size handlers is handed back silently.
            try
            {
                // Results 1, PerformanceResults and UnitAccessories as JSON    [required]

                performanceResults = jsonObject[1].ToObject<List<PerformanceResults>>();

                // If item 2 cannot be read or serialized, jsonAccessoriesList stays null and Setup
                // skips parsing accessories and updating prices.
                try
                {
                    jsonAccessoriesList = JsonConvert.SerializeObject(jsonObject[2]);
                }
                catch
                {
                    jsonAccessoriesList = null;
                }

                UnitAccessories = new List<Accessory>();

                // Results 3, UnitExtras									    [required]				            

                unitExtras = jsonObject[3].ToObject<List<object>>();

                // Results 4, FormFields as JSON			                      [optional, check HasValues]

                if (jsonObject[4].HasValues)
                {
                    // Saved form fields restore the size, version and application combo selections
                    // in this order; the keys must be present when the object has values, or the
                    // cast throws and the outer catch passes the error on.
                    comboIndexes = new int[] { (int)jsonObject[4]["UnitSizeLabel"], (int)jsonObject[4]["VersionLabel"], (int)jsonObject[4]["ApplicationLabel"] };
                    // InitializeComponent already ran at the top, so the description control
                    // exists here.
                    Description_Text.Text = (string)jsonObject[4]["Description_Text"];
                }

                // Setup Room details

                room = performanceResults[0].room;
                // Like room, the selection comes from the first saved result; an empty results
                // list throws at these lookups.
                unitSelection = performanceResults[0].unitSelection;

                // Setup sound pressure params

                soundParams.RoomVolume = room.roomDetails.volume;
                soundParams.RoomHeight = room.roomDetails.height;
                soundParams.ReverberationTime = room.roomDetails.reverberTime;
                soundParams.DirectionFactor = unitSelection.directionFactor;
                soundParams.DistanceFrom = unitSelection.distanceMeasure;
                soundParams.DischargeSilencer = unitSelection.soundSilencerDischarge;
                soundParams.TotalSilencer = unitSelection.soundSilencerTotal;

                // From Options json To Setup()

                // Results 0, UnitCode					[required] (pick only once)
                unit_code = (string)jsonObject[0]["unitCode"];

                // Nome della pagina, in esecuzione prima di InitCheck, viene copiato nel Tab via Setup
                this.Title = Generic.GetUnitFullName(unit_code);

                // When item 0 has no values, jsonFormOptions stays null, so OnLoad skips the saved
                // button states and Setup picks the measure system from settings as for a new
                // unit.
                if (jsonObject[0].HasValues)
                {
                    jsonFormOptions = JsonConvert.SerializeObject(jsonObject[0]);
                }

                InitCheck();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Produces a document for the current selection without loading the page: it sets
        /// converter and language from the arguments, loads certifications, takes the title from
        /// the first result's unit item and refills form values. It then builds into a new
        /// Document, which is returned without being stored in result_document.
        /// </summary>
        public Document DirectSave(Generic.MeasureSystem msystem, string language)
        {
            // Se il pannello portaformulario (check) non ha ancora ottenuto le prestazioni del prodotto esce.

            if (performanceResults.Count == 0) { return null; }

            mSystem_converter = msystem;
            current_language = language;

            this.Certifications = Generic.GetUnitCertifications(unit_code);
            UnitTitle = performanceResults[0].unitSetPerformance.unit.item.Trim();
            FillUpData();   // the form's values that the saved selection's header reads, as Setup fills them

            Document result_document = new Document();
            BuildDocument(result_document);

            return result_document;
        }

        #region Setup

        /// <summary>
        /// Adds the bottom buttons, the documentation buttons only behind their feature flags, and
        /// enables ShowDocumentation only when the unit has documents. It also subscribes the click
        /// and resize handlers, so it must run once per instance; each constructor calls it exactly
        /// once.
        /// </summary>
        void InitCheck()
        {        
            ShowButtons = BottomButtons.Calculate | BottomButtons.TechnicalDoc | BottomButtons.SuperUser;
            if (AppFeatures.ShowMeasures) { ShowButtons |= BottomButtons.ChangeMeasureSystem; }
            if (AppFeatures.ShowDocumentation)
            {
                ShowButtons |= BottomButtons.ShowDocumentation | BottomButtons.ShowDrawing | BottomButtons.SoundPressure;
                BottomButtonEnable(BottomButtons.ShowDocumentation, Generic.hasDocuments(unit_code));
            }

            ClickedButton += BottomButtons_Click;

            SizeChanged += Check_SizeChanged;
        }

        /// <summary>
        /// Order matters: boxes and handlers come first, then coefficients and base.OnLoad, then
        /// saved button states, the measure system and the noise value, which must be set before
        /// Setup. Prices are restored after Setup, because the accessory list and price rows exist
        /// only after Setup.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            FindForm().Cursor = Cursors.WaitCursor;

            flangeConfig.Visible = false;

            Cooling.Dock = DockStyle.Top;
            Cooling.MaximumSize = new System.Drawing.Size(MAX_PANEL_WIDTH, 0);
            Cooling.ShowCapacityRow = false;
            control_container.Controls.Add(Cooling);

            Heating.Dock = DockStyle.Top;
            Heating.MaximumSize = new System.Drawing.Size(MAX_PANEL_WIDTH, 0);
            Heating.ShowCapacityRow = false;
            control_container.Controls.Add(Heating);

            // With Top docking, controls nearer the front of the z-order are placed lower, so
            // Heating sits just below Cooling and both sit below controls already docked at the
            // top.
            Cooling.BringToFront();
            Heating.BringToFront();

            // Prices show only for users with ShowIndexes and only when Generic.IsOOP is false for
            // this unit.
            UnitPriceGrid.ShowPrices = MySession.Current.User.ShowIndexes && !Generic.IsOOP(unit_code);
            UnitPriceGrid.Setup(Settings.Prices.Multiplier, Settings.Prices.PercentOff_FC, Settings.Prices.Currency);
            UnitPriceGrid.ItemChanged += UnitPriceGrid_ItemChanged;

            // Resources are applied first so that the captions set explicitly below replace them.
            Common.ApplyResourceToControl(Generic.ResourceManagers.UI, control_container);

            GroupVentilation.Setup(new string[] { Selection.fanCalc_Flow, Selection.fanCalc_Pressure, Selection.fanCalc_Flow_Pressure }, 0);
            FanData_AirFlow.Text = Selection.AirFlow;
            FanData_Heads.Text = Selection.EffectivePressure_air;
            Description_Caption.Text = LocMain.Cloud_Description_Watermark;
            PowerSupplyType.Text = GeneralData.PowerSupply;
            flangeConfig.Caption = Configurator.Flanges;

            GroupVentilation.ItemChanged += GroupVentilation_ValueChanged;

            // One handler serves the cooling water inlet temperature and both glycol fields.
            Cooling.WaterInTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.Glycol.ValueChanged += BIR_ValueChanged;
            Heating.Glycol.ValueChanged += BIR_ValueChanged;
            operationMode.ItemChanged += operationMode_ItemChanged;
            flangeConfig.ItemChanged += flangeConfig_ItemChanged;

            // The DBManager is created once and reused if OnLoad runs again.
            CoefficientsLoader();

            base.OnLoad(e);

            // Set stored values before loading options

            if (jsonFormOptions != null)
            {
                // button_techdoc, measure_system, sound_pressure, noise_reduction and
                // fangroup_index are read without a presence check, unlike button_superuser, which
                // also needs Common.showSuperUser.
                var jsonFormData = JObject.Parse(jsonFormOptions);

                BottomButtonState(BottomButtons.TechnicalDoc, (bool)jsonFormData["button_techdoc"]);
                if (jsonFormData.ContainsKey("button_superuser") && Common.showSuperUser)
                {
                    BottomButtonState(BottomButtons.SuperUser, true);
                }

                // The measure system is saved as an int and cast back to the enum.
                mSystem = (Generic.MeasureSystems)(int)jsonFormData["measure_system"];
                BottomButtonState(BottomButtons.SoundPressure, (bool)jsonFormData["sound_pressure"]);
                soundFucker.InputValue = (double)jsonFormData["noise_reduction"];
                if (soundFucker.Visible) { soundFucker.Enabled = BottomButtonState(BottomButtons.SoundPressure); }
                // The saved fan group index is applied only when the group is visible.
                if (GroupVentilation.Visible) { GroupVentilation.SelectedIndex = (int)jsonFormData["fangroup_index"]; }
            }

            // Setup

            Setup();

            // Disable config (only for srd) if no config is available

            if (!hasConfig)
                ShowButtons &= ~BottomButtons.SuperUser;

            // Each saved price row is compared with the current state and its name (row[1]) is
            // collected when it differs. For example, if the saved unit row has rate 100 but the
            // first grid item has 110, that name goes into the message.
            if (jsonFormOptions != null)
            {
                var jdata = JObject.Parse(jsonFormOptions);
                if (jdata.ContainsKey("prices") && MySession.Current.User.ShowIndexes)
                {
                    UnitPriceGrid.IsPartial = (bool)jdata["prices"]["is_partial"];
                    UnitPriceGrid.UpdateInfo((double)jdata["prices"]["multiplier"], (string)jdata["prices"]["currency"]);

                    List<string> priceRowsChanged = new List<string>();
                    List<Tuple<string, string, double, int, int, double>> myrows = UnitPriceGrid.GetItems();

                    foreach (JArray row in jdata["prices"]["rows"])
                    {
                        // The "unit" row is compared with the first grid item by Item2 and Item3;
                        // any other row must match a selected accessory with the same name and
                        // rate.
                        if (row[0].ToString() == "unit")
                        {
                            if (myrows[0].Item2 != row[1].ToString() || myrows[0].Item3 != (double)row[2])
                            {
                                priceRowsChanged.Add(row[1].ToString());
                            }
                        }
                        else
                        {
                            var thisitem = UnitAccessories.Find(o => o.Name == row[0].ToString() && o.Selected == true);
                            if (thisitem == null)
                            {
                                priceRowsChanged.Add(row[1].ToString());
                            }
                            else
                            {
                                if (thisitem.Rate != (double)row[2])
                                {
                                    priceRowsChanged.Add(row[1].ToString());
                                }
                            }
                        }
                        // Saved grid values from row[4] and row[3] are applied to every row,
                        // whether or not the row was flagged as changed.
                        UnitPriceGrid.UpdateRow(row[0].ToString(), (int)row[4], (int)row[3]);
                    }

                    if (priceRowsChanged.Count > 0)
                    {
                        // OnLoad set a wait cursor on the form, so this resets the cursor before
                        // the modal message.
                        Cursor = Cursors.Default;
                        MessageBox.Show(Common.FindControl<MainForm>(this), Common.ResX(LocMain.PricesChanged + string.Join("\n", priceRowsChanged.ToArray())), LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }

            // Set only after Setup and price restore, which enables flangeConfig_ItemChanged.
            isLoaded = true;

            FindForm().Cursor = Cursors.Default;
        }

        /// <summary>
        /// Resizes the rendered results only when the results panel exists and is visible.
        /// </summary>
        void Check_SizeChanged(object sender, EventArgs e)
        {
            // La tabella si stringeva con la chiusura della left vbar ma non si allargava 
            // senza questo check specifico
            if (show_results != null && winRender != null && show_results.Visible) { winRender.ResizeControls(control_container.Width); }
        }

        /// <summary>
        /// Fills the page for the current unit: names, certifications, measure system, the
        /// configurator or the plain combos, form data, application, options and an optional unit
        /// note. It then reapplies saved visibility and accessories for a reopened selection.
        /// </summary>
        void Setup()
        {
            // Assumes the page sits inside a TabPage; Title was set in the constructor.
            Common.FindControl<TabPage>(this).Text = Title;
            Generic.GetUnitNames(unit_code, out unit_shortName, out unit_fullName);
            this.Certifications = Generic.GetUnitCertifications(unit_code);
            Cooling.Preset = BasicFCbox.Presets.Cooling;
            Heating.Preset = BasicFCbox.Presets.Heating;

            current_language = null;
            // A reopened selection keeps the system OnLoad restored from its options.
            if (jsonFormOptions == null)
            {
                mSystem = Generic.MeasureSystems.UserDefined;
                if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Inch) { mSystem = Generic.MeasureSystems.Imperial; }
                else if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.SI) { mSystem = Generic.MeasureSystems.International; }
            }
            mSystem_converter = MySession.Current.AppSystem;
            result_document = new Document();

            hasConfig = Generic.HasConfiguration(unit_code);

            // Change handlers are detached while the combos are filled in code, so loading does
            // not fire them, and they are attached again below.
            PlantType.ItemChanged -= PlantType_Changed;
            UnitSizeLabel.ItemChanged -= Size_Changed;
            VersionLabel.ItemChanged -= Version_Changed;
            ApplicationLabel.ItemChanged -= Application_Changed;

            if (hasConfig)
            {
                config = new ConfigBuilder(unit_code);
                config.Dock = DockStyle.Top;
                config.OptionChanged += config_Changed;
                panel_configurator.Controls.Add(config);
                // The commercial code comes from the saved result only when there is exactly one.
                if (performanceResults.Count == 1) { config.CommercialCode = performanceResults[0].unitSetPerformance.unit.item.Trim(); }
                // Called directly with empty args so accessories, plant flags, plant types,
                // application and prices load for the initial configuration; with no FiredKey,
                // unitExtras is left untouched.
                config_Changed(null, new ConfigBuilder.OptionArgs());
            }

            FillUpData();

            // Only youngsters need this

            if (!hasConfig)
            {
                // Without a configurator, plant types, sizes and versions come from this page's
                // own loaders.
                LoadPlantTypes();
                LoadSizes();
                LoadVersions();
            }

            LoadApplication();
            SetupUnit();

            UpdateOptions();

            PowerSupplyType.ItemChanged += PowerSupplyType_Changed;
            PlantType.ItemChanged += PlantType_Changed;

            // Only one of the two input paths stays visible, and only the visible size and version
            // combos get change handlers.
            if (hasConfig)
            {
                UnitSizeLabel.Visible = false;
                VersionLabel.Visible = false;
            }
            else
            {
                panel_configurator.Visible = false;
                UnitSizeLabel.ItemChanged += Size_Changed;
                VersionLabel.ItemChanged += Version_Changed;
            }

            ApplicationLabel.ItemChanged += Application_Changed;

            // The note text comes from the UI resources under "note_" plus the unit code; the
            // label is added only when that text is non-empty.
            if (Common.ResX(Generic.ResourceManagers.UI, "note_" + unit_code, null).Length > 0)
            {
                Label note = new Label
                {
                    Dock = DockStyle.Top,
                    Text = Common.ResX(Generic.ResourceManagers.UI, "note_" + unit_code, null),
                    MaximumSize = new System.Drawing.Size(control_container.Width, 0),
                    Padding = new Padding(0, 16, 0, 16),
                    AutoSize = true
                };
                note.Font = new System.Drawing.Font(note.Font, System.Drawing.FontStyle.Italic);
                control_container.Controls.Add(note);
                // Brought to the front after the cooling and heating boxes, so with Top docking it
                // appears below them.
                note.BringToFront();
            }

            UpdateMeasureSystem();

            // Only version 2 options carry op_visibility as [operation mode index, cooling
            // visible, heating visible]; other versions keep the defaults from FillUpData.
            if (jsonFormOptions != null)
            {
                var jsonFormData = JObject.Parse(jsonFormOptions);
                int jsonVersion = (int)jsonFormData["version"];

                if (jsonVersion == 2)
                {
                    operationMode.SelectedIndex = (int)jsonFormData["op_visibility"][0];
                    Cooling.Visible = (bool)jsonFormData["op_visibility"][1];
                    Heating.Visible = (bool)jsonFormData["op_visibility"][2];
                }

                if (jsonAccessoriesList != null)
                {
                    // This runs after config_Changed loaded the default accessories, so the saved
                    // list replaces them through ref before prices are recomputed.
                    Accessory.ParseAccessoriesList(jsonAccessoriesList, jsonVersion, ref UnitAccessories);
                    UpdatePrices();
                }
            }

            Description_Caption.Focus();
        }

        /// <summary>
        /// Loads the cool and heat coefficient tables and the nrPoints map, creating the DBManager
        /// only on the first call.
        /// </summary>
        void CoefficientsLoader()
        {
            if (dbManager == null) { dbManager = new DBManager(Generic.DB_FANCOIL); }

            dbCool = dbManager.GetCoefficientsConversion(EnvironmentType.Cool);
            dbHeat = dbManager.GetCoefficientsConversion(EnvironmentType.Heat);

            nrPoints = dbManager.GetNRPoints();
        }
        #endregion

        #region Events

        /// <summary>
        /// Runs on every configurator option change and once from Setup. It enables Accessories
        /// only when the unit and commercial code have any, reloads UnitAccessories, discarding
        /// earlier selections, and sets the plant and electric heater flags for each unit code.
        /// </summary>
        void config_Changed(object sender, ConfigBuilder.OptionArgs e)
        {
            BottomButtonEnable(BottomButtons.Accessories, Accessory.HasAccessories(config.UnitCode, config.CommercialCode));
            UnitAccessories = Accessory.LoadAccessories(config.UnitCode, config.CommercialCode);

            switch (config.UnitCode)
            {
                case "FCY":
                case "FCYI":

                    flangeConfig.UpdateUnit(config.engine);

                    if (e.FiredKey == "size" || e.FiredKey == "version")
                    {
                        // For these codes, a size or version change removes the first extra, but
                        // only when it is an int[]; any other change leaves unitExtras as it is.
                        if (unitExtras.Count() > 0 && unitExtras[0] is int[]) { unitExtras.RemoveAt(0); }
                    }

                    isPlantManaged = true;
                    // FCY and FCYI have the electric heater unless option X or P is set; VDCA and
                    // VDCB have it only with option H.
                    hasElectricHeater = !config.IsValue("option", "X") && !config.IsValue("option", "P");
                    break;
                case "VDCA":
                case "VDCB":

                    isPlantManaged = true;
                    hasElectricHeater = config.IsValue("option", "H");
                    break;
                default:

                    // hasElectricHeater keeps its previous value for other unit codes.
                    isPlantManaged = false;
                    break;
            }

            // Plant types, application and prices are reloaded after every option change, since
            // they depend on the new configuration.
            LoadPlantTypes();
            LoadApplication();
            UpdatePrices();
        }

        /// <summary>
        /// Reacts only after loading finishes and never during a calculation, then refreshes
        /// accessories and prices.
        /// </summary>
        void flangeConfig_ItemChanged(object sender, EventArgs e)
        {
            if (this.isLoaded && !this.isCalculating)
            {
                UpdateAccessories();
                UpdatePrices();
            }
        }
        #endregion

        #region Page-Setup

        /// <summary>
        /// Writes room conditions, limits and selection values into the controls; shared by Setup
        /// and DirectSave, so it must not depend on the page being loaded.
        /// </summary>
        void FillUpData()
        {
            soundFucker.Caption = LocMain.soundFucker;
            soundFucker.TextNote = LocMain.soundFucker_desc;
            soundFucker.Setup(0.0, 0.0, 21.0, "");
            soundFucker.Visible = false;

            // Defaults to index 2, cooling plus heating.
            operationMode.Setup(Selection.GroupOperation, new string[] { Selection.Cooling, Selection.Heating, Selection.Cooling + " + " + Selection.Heating }, 2);

            FanData_AirFlow.Setup(null, null, null, Common.GetMemberName(() => Generic.AldenexSystem.AirFlow));

            // Air flow is nullable; the field is hidden when no flow was selected, and otherwise
            // shows the value with its tolerance.
            if (unitSelection.airFlow == null)
            {
                FanData_AirFlow.Visible = false;
            }
            else
            {
                FanData_AirFlow.Visible = true;
                FanData_AirFlow.InputValue = (double)unitSelection.airFlow;
                FanData_AirFlow.Percentage.SelectedItem = (int)unitSelection.airFlowTolerance;
            }

            FanData_Heads.Setup(null, 5.0, null, Common.GetMemberName(() => Generic.AldenexSystem.AirEffectivePressure));

            // Forced pressure follows the same rule: hidden when null, otherwise it shows the
            // value and its tolerance.
            if (unitSelection.prevalenceForced == null)
            {
                FanData_Heads.Visible = false;
            }
            else
            {
                FanData_Heads.Visible = true;
                FanData_Heads.InputValue = (double)unitSelection.prevalenceForced;
                FanData_Heads.Percentage.SelectedItem = (int)unitSelection.prevalenceTolerance;
            }

            Glycol.Setup(new string[] { Selection.Glycol_Ethylene }, 0);

            // The selected supply is index 0 unless a reopened selection has results; then it is
            // the index whose supply equals the saved one, and the last match wins. With supplies
            // [single, three] and a saved three, index 1 is chosen.
            List<Tuple<string, UnitPowerSupply>> psupplies = UnitVersion.GetPowerSupplies(unit_code);
            string[] _powerSupplies = new string[psupplies.Count];
            object[] _psuppliesObject = new object[psupplies.Count];
            int selectedSupply = 0;
            for (int i = 0; i < psupplies.Count; i++)
            {
                _powerSupplies[i] = psupplies[i].Item1;
                _psuppliesObject[i] = psupplies[i].Item2;

                if (jsonFormOptions != null && performanceResults.Count > 0)
                {
                    if (performanceResults[0].unitPerformance.powerSupply == psupplies[i].Item2)
                    {
                        selectedSupply = i;
                    }
                }
            }
            PowerSupplyType.Setup(_powerSupplies, _psuppliesObject, selectedSupply);
            // The combo shows only when there is more than one supply to choose from.
            PowerSupplyType.Visible = (_powerSupplies.Length > 1);
            powerSupply = (UnitPowerSupply)PowerSupplyType.SelectedValue;

            // Recupero dei dati in ingresso per il raffreddamento

            this.Cooling.AirTemperature.Setup(room.cool.temperatureAirDryBulb,
                                              room.limits.cool.temperatureAirDryBulb.min,
                                              room.limits.cool.temperatureAirDryBulb.max,
                                              Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));

            this.Cooling.AirCalculationMethod.SelectedIndex = 1;
            this.Cooling.RelativeHumidity.Setup(room.cool.relativeHumidity,
                                                room.limits.cool.relativeHumidity.min,
                                                room.limits.cool.relativeHumidity.max,
                                                Common.Usymb[(int)Common.ForceUnits.Percentage]);

            this.Cooling.WetAirTemperature.Setup(room.cool.temperatureAirWetBulb,
                                                 room.limits.cool.temperatureAirWetBulb.min,
                                                 room.limits.cool.temperatureAirWetBulb.max,
                                                 Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));

            this.Cooling.WaterInTemperature.Setup(room.cool.temperatureWaterIn,
                                                  room.limits.cool.temperatureWaterIn.min,
                                                  room.limits.cool.temperatureWaterIn.max,
                                                  Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));

            this.Cooling.WaterOutTemperature.Setup(room.cool.temperatureWaterOut,
                                                   room.limits.cool.temperatureWaterOut.min,
                                                   room.limits.cool.temperatureWaterOut.max,
                                                   Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));

            this.Cooling.WaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));

            // The glycol percentage is truncated to an int, within 0 to 35.
            this.Cooling.Glycol.Setup((int)room.cool.glycol.Percentage, 0, 35,
                                      Common.Usymb[(int)Common.ForceUnits.Percentage]);

            // Recupero dei dati in ingresso per il riscaldamento

            this.Heating.AirTemperature.Setup(room.heat.temperatureAirDryBulb,
                                              room.limits.heat.temperatureAirDryBulb.min,
                                              room.limits.heat.temperatureAirDryBulb.max,
                                              Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));

            this.Heating.RelativeHumidity.Setup(room.heat.relativeHumidity,
                                                room.limits.heat.relativeHumidity.min,
                                                room.limits.heat.relativeHumidity.max,
                                                Common.Usymb[(int)Common.ForceUnits.Percentage]);

            this.Heating.WaterInTemperature.Setup(room.heat.temperatureWaterIn,
                                                  room.limits.heat.temperatureWaterIn.min,
                                                  room.limits.heat.temperatureWaterIn.max,
                                                  Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));

            this.Heating.WaterOutTemperature.Setup(room.heat.temperatureWaterOut,
                                                   room.limits.heat.temperatureWaterOut.min,
                                                   room.limits.heat.temperatureWaterOut.max,
                                                   Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));

            this.Heating.WaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));

            this.Heating.Glycol.Setup((int)room.heat.glycol.Percentage, 0, 35,
                                      Common.Usymb[(int)Common.ForceUnits.Percentage]);
        }
        #endregion
    }
}
