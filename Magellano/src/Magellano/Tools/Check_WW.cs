/*
 * Builds and drives the input panel for checking a single water-to-water unit, starting either
 * empty from a unit code or from saved unit data with an optional JSON form cache and accessory
 * list. The constructors store the unit code and saved data, and InitCheck picks the bottom
 * buttons. OnLoad places the five collapsible boxes, chooses the measure system and calls Setup.
 * Setup creates the configurator and a calculation class looked up by name, sets
 * certification-driven fouling values, fills defaults and then copies any saved results and cached
 * options into the inputs. OnLoad then checks cached prices and attaches the change handlers last,
 * so the values written during setup reach none of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using static Aldenex.Configurator.ConfigHelpers;
using PageDocument.Renderers;
using PageDocument;
using TradeWright.UI.Forms;
using valnoLio;
using Selection;
using zentaVio;
using System.Reflection;
using MetroFramework;

namespace Magellano.Tools {
    public partial class Check_WW : BackPanel {

        /// <summary>
        /// LoadData is set only by the constructors that take saved data; Setup copies it into
        /// UnitData, and when it is null Setup stops before any restore step.
        /// </summary>
        public sWWchiller UnitData, LoadData;
        /// <summary>
        /// Every successful constructor path starts this list empty; Setup fills it from the cached
        /// accessory JSON only when form options are also cached.
        /// </summary>
        public List<Accessory> UnitAccessories;

        /// <summary>
        /// Created in Setup, so CommercialCode and the other uses of config work only after OnLoad
        /// has run Setup.
        /// </summary>
        private ConfigBuilder config;
        /// <summary>
        /// Its concrete class is chosen at run time from the unit code; see Setup.
        /// </summary>
        private Selection.water_to_water._Base uCalc;
        private Document result_document;
        private BackPanel show_results;
        private string[] anti_vibrations;
        private string[] wiring_diagrams;
        private BasicInputRow[] updateOnChange;
        /// <summary>
        /// Chosen in OnLoad, before Setup runs, from the cached "measure_system" value or from the
        /// user settings.
        /// </summary>
        private Generic.MeasureSystems mSystem;
        /// <summary>
        /// Read from the session when the object is built; Setup uses it to decide whether the
        /// sound distance is shown in meters or feet.
        /// </summary>
        private Generic.MeasureSystem mSystem_converter = MySession.Current.AppSystem;
        private string current_language;
        // the items of operationMode, in the order FillUpData (Check_WW.Inputs.cs) gives them
        private enum OperationModesIndex { Cooling, Heating, Both }

        // unit data
        private string unit_code;
        /// <summary>
        /// Filled in Setup by GetUnitNames; empty until then.
        /// </summary>
        private string unit_shortName;
        private string unit_fullName;
        /// <summary>
        /// isAHRI is set in Setup; isGasReversible and isHeatingOnly decide the default operation
        /// mode and how saved heating data is mapped onto the Heating box.
        /// </summary>
        private bool
            isCondenserLess,
            isGasReversible,
            isHeatingOnly,
            isPolyvalent,
            isWaterReversible,
            disableEN14511,
            disableEurovent,
            hideCooling,
            hideHeating,
            isAHRI,
            hasPartialRecovery,
            hasTotalRecovery,
            disableEnvelopeLegend,
            syncGlycols;
        /// <summary>
        /// fouling_max starts at 0.0002 and the other two at 0. Setup overwrites all three for
        /// AHRI-certified units; the 551 check runs second, so a unit holding both certifications
        /// ends with fouling_max 0.000017611, while one holding only 550 ends with 0.00017611.
        /// </summary>
        private double
            fouling_user,
            fouling_source,
            fouling_max = 0.0002;

        /// <summary>
        /// Used only by Check_SizeChanged to lay the rendered results out again at the container
        /// width.
        /// </summary>
        WinFormRenderer2 winRender;

        private System.ComponentModel.IContainer components;
        private BasicInputRow BoxMethod;
        private BasicComboRow Glycol;
        private Panel panel_configurator;
        private Panel panelWaterStation;
        private BasicComboRow WST_usrPump;
        private BasicComboRow WST_dryPump;
        private BasicToggleRow WST_title;
        private CheckBox withBackupPump;
        private Panel Description_box;
        private Label Description_Caption;
        private Panel Description_innerBox;
        private TextBox Description_Text;
        private BasicComboRow operationMode;
        private BasicComboRow optionalGasChoose;
        private BasicPriceGrid UnitPriceGrid;
        private BasicComboRow EGR;

        /// <summary>
        /// The boxes exist from construction; OnLoad docks them into the container, and Setup gives
        /// each its preset.
        /// </summary>
        public BasicWWbox Cooling = new BasicWWbox();
        public BasicWWbox Heating = new BasicWWbox();
        public BasicWWbox CondenserLess = new BasicWWbox();
        public BasicWWbox WaterStation = new BasicWWbox();
        public BasicWWbox Recovery = new BasicWWbox();
        
        /// <summary>
        /// New-unit path: LoadData stays null, so Setup fills defaults only.
        /// </summary>
        public Check_WW(string unitCode) {
            InitializeComponent();
            unit_code = unitCode;
            Title = zentaVio.Generic.GetUnitFullName(unit_code);
            UnitAccessories = new List<Accessory>();
            InitCheck();
        }

        /// <summary>
        /// LoadData holds what DeepCopy returns rather than the caller's reference, and UnitData
        /// later points at that same object.
        /// </summary>
        public Check_WW(sWWchiller unitData) {
            InitializeComponent();
            LoadData = unitData.DeepCopy();
            unit_code = unitData.UnitCode;
            Title = zentaVio.Generic.GetUnitFullName(unit_code);
            UnitAccessories = new List<Accessory>();
            InitCheck();
        }

        /// <summary>
        /// isLoaded becomes true only at the very end of OnLoad, after every handler is attached.
        /// </summary>
        bool isLoaded;
        /// <summary>
        /// Both hold raw JSON text; jsonFormOptions is parsed again in Setup and twice in OnLoad.
        /// </summary>
        string jsonFormOptions, jsonAccessoriesList;
        /// <summary>
        /// Expects element 0 to be form options, element 1 the unit data and an optional element 2
        /// the accessories. Any exception in the block is caught and dropped; if it happens before
        /// InitCheck, no buttons or handlers are set up.
        /// </summary>
        public Check_WW(List<JToken> jsonObject) {
            InitializeComponent();
            try {
                LoadData = jsonObject[1].ToObject<sWWchiller>();
                unit_code = LoadData.UnitCode;
                Title = zentaVio.Generic.GetUnitFullName(unit_code);

                // An element 0 with no values leaves jsonFormOptions null, so OnLoad uses the
                // settings for the measure system and Setup skips the whole cache branch.
                if (jsonObject[0].HasValues)
                    jsonFormOptions = JsonConvert.SerializeObject(jsonObject[0]);
                // The accessory text is kept here, but Setup reads it only inside the form-options
                // branch.
                if (jsonObject.Count > 2)
                    jsonAccessoriesList = JsonConvert.SerializeObject(jsonObject[2]);

                UnitAccessories = new List<Accessory>();
                InitCheck();
            } catch {
            }
        }

        #region Propožerties

        public string UnitCode { get { return unit_code; } }
        public string UnitShortName { get { return unit_shortName; } }
        public string UnitFullName { get { return unit_fullName; } }
        /// <summary>
        /// Passes straight through to the configurator; a null, empty or whitespace value is not
        /// written.
        /// </summary>
        public string CommercialCode {
            get {
                return config.CommercialCode;
            }
            set {
                if (!string.IsNullOrWhiteSpace(value))
                    config.CommercialCode = value;
            }
        }

        #endregion

        #region Funzioni: base

        /// <summary>
        /// Resets the session super-user flag on every new panel, then builds the bottom button
        /// mask. EN14511 appears only for 50 Hz countries, and the measure-system, documentation
        /// and super-user buttons depend on feature flags.
        /// </summary>
        private void InitCheck() {
            /* 
             * bottom buttons
             */
            MySession.Current.SuperUser = false;
            ShowButtons = BottomButtons.Calculate | BottomButtons.PrintButton | BottomButtons.SendButton | BottomButtons.BackButton | BottomButtons.NextButton;
            if (AppFeatures.ShowMeasures)
                ShowButtons |= BottomButtons.ChangeMeasureSystem;
            if (AppFeatures.ShowDocumentation) {
                ShowButtons |= BottomButtons.TechnicalDoc | BottomButtons.CompactOutput ;
                BottomButtonEnable(BottomButtons.ShowDocumentation, Generic.hasDocuments(unit_code));
            }
            if (Generic.CountryInfo.Frequency == 50)
                ShowButtons |= BottomButtons.EN14511;
            if (Common.showSuperUser)
                ShowButtons |= BottomButtons.SuperUser;

            // Both handlers are attached once here, so the constructor that catches an exception
            // before InitCheck has none.
            ClickedButton += BottomButtons_Click;
            SizeChanged += Check_SizeChanged;
        }

        /// <summary>
        /// Runs from OnLoad after mSystem is known. Order matters: the configurator must exist
        /// before the calculation class is initialised with its engine, and FillUpData must run
        /// before the default and saved selections are applied to its combos.
        /// </summary>
        private void Setup() {

            Common.FindControl<TabPage>(this).Text = Title;
            Generic.GetUnitNames(unit_code, out unit_shortName, out unit_fullName);

            // Collapsible boxes
            Cooling.Preset = BasicWWbox.Presets.Cooling;
            // Only Cooling, CondenserLess and Heating show an envelope check, and all three share
            // one click handler.
            Cooling.EnvelopeCheck.Visible = true;
            Cooling.EnvelopeCheck.ButtonClick += EnvelopeCheck_Click;
            CondenserLess.Preset = BasicWWbox.Presets.CondenserLess;
            CondenserLess.EnvelopeCheck.Visible = true;
            CondenserLess.EnvelopeCheck.ButtonClick += EnvelopeCheck_Click;
            WaterStation.Preset = BasicWWbox.Presets.WaterStation;
            Heating.Preset = BasicWWbox.Presets.Heating;
            Heating.EnvelopeCheck.Visible = true;
            Heating.EnvelopeCheck.ButtonClick += EnvelopeCheck_Click;
            Recovery.Preset = BasicWWbox.Presets.PartialRecovery;

            // Special limitations
            current_language = null;

            // Glicols
            Glycol.Setup(new string[] {
                valnoLio.Selection.Glycol_Ethylene, // 1
                valnoLio.Selection.Glycol_Propylene // 2
            }, 0);
                                        
            EGR.TextNote = valnoLio.Selection.EGRnote;                                              
            // Values are the EGR codes and names are their localised labels with every "#"
            // removed. "none" paired with the localised No is put at index 0 of both lists, so
            // with codes {a, b} the values become {none, a, b} and the names stay aligned.
            var list = GetAvailableEGRs(unit_code, Settings.Prices.Which);
            var names = new List<string>();
            foreach (string s in list)
                names.Add(Common.ResX(Generic.ResourceManagers.Bookmarks, s).Replace("#", string.Empty));
            list.Insert(0, "none");
            names.Insert(0, LocMain.button_No);
            EGR.Setup(names.ToArray(), list.ToArray());
                                        
            // Shown only for the China price list and only to users in one of the three roles
            // checked.
            EGR.Visible = Settings.Prices.Which == Generic.IndexNumbers.China && (MySession.Current.User.IsFunzionario() || MySession.Current.User.IsAgente() || MySession.Current.User.IsSat());

            // Water station
            WST_dryPump.Setup(new string[] { valnoLio.Selection.WST_LHpump, valnoLio.Selection.WST_HHpump }, 0);
            WST_usrPump.Setup(new string[] { valnoLio.Selection.WST_LHpump, valnoLio.Selection.WST_HHpump }, 0);

            // Configurator
            config = new ConfigBuilder(unit_code);
            config.Dock = DockStyle.Top;
            config.OptionChanged += config_Changed;
            panel_configurator.Controls.Add(config);

            // create a new document
            result_document = new Document();

            // selection class
            uCalc = (Selection.water_to_water._Base)Assembly.GetAssembly(typeof(Generic)).CreateInstance("Selection.water_to_water." + Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unit_code));
            uCalc.Init(config.engine);

            // True for units flagged AHRI and for every unit in a 60 Hz catalog; the flag goes to
            // every box but WaterStation.
            isAHRI = Generic.isAHRI(unit_code) || Generic.CountryInfo.Is60HzCatalog();
            Cooling.IsAHRI = CondenserLess.IsAHRI = Heating.IsAHRI = Recovery.IsAHRI = isAHRI;

            var cert = Generic.GetUnitCertifications(UnitCode);
            if (Generic.CheckCertification(cert, "AHRI-water-550")) {
                fouling_user = 0.000017611;
                fouling_source = 0.000044;
                fouling_max = 0.00017611;

            }
            if (Generic.CheckCertification(cert, "AHRI-water-551")) {
                fouling_user = 0.000017611;
                fouling_source = 0.000044;
                fouling_max = 0.000017611;
            }

            // operationMode, Glycol and the other combos get their items here, so the indexes set
            // below must come after it.
            FillUpData();

            // EN14511 starts switched on only when its button is shown and the catalog is
            // European.
            if (ShowButtons.HasFlag(BottomButtons.EN14511) && Generic.CountryInfo.IsEuropeanCatalog())
                BottomButtonState(BottomButtons.EN14511, true);

            WST_title.Checked = false;
            Glycol.SelectedIndex = 0;
            config.ReCheck();

            // change default operating mode
            if (isGasReversible) {
                operationMode.SelectedIndex = (int)OperationModesIndex.Both;
                operationMode_ItemChanged(operationMode, new BasicComboRow.SelectedItem());
            }

            // Specific unit notes
            if (Common.ResX(Generic.ResourceManagers.Bookmarks, "note_" + Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unit_code)).Length > 0) {
                var label = new Label();
                label.Dock = DockStyle.Top;
                label.Text = Common.ResX(Generic.ResourceManagers.Bookmarks, "note_" + Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unit_code));
                label.MaximumSize = new System.Drawing.Size(control_container.Width, 0);
                label.Padding = new Padding(0, 16, 0, 16);

                label.AutoSize = true;
                label.Font = new System.Drawing.Font(label.Font, System.Drawing.FontStyle.Italic);

                control_container.Controls.Add(label);
                label.BringToFront();
            }

            // Both paths get this call; new units then stop, while saved data continues below.
            UpdateMeasureSystem();

            if (LoadData == null)
                return;

            config.CommercialCode = LoadData.CommercialCode;
            UnitData = LoadData;

            // A saved rule other than Automatic that differs from the session rule is reported and
            // replaced by the session rule before the EN14511 button state is set from it.
            if (UnitData.CalculationRule != CalculationRules.Automatic) {
                if (UnitData.CalculationRule != MySession.Current.whichEN14511) {
                    var message = string.Format(LocMain.VersionEN14511, Common.GetEN14511label(UnitData.CalculationRule, null), Common.GetEN14511label(MySession.Current.whichEN14511, null));
                    MessageBox.Show(this, message, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    UnitData.CalculationRule = MySession.Current.whichEN14511;
                }
                BottomButtonState(BottomButtons.EN14511, UnitData.CalculationRule != CalculationRules.Automatic);
            }
                

            // Gas
            if (optionalGasChoose.Visible && UnitData.GeneralData.CoolingCircuit.GasType == CoolingCircuitType.GasTypes.R134A_P) {
                optionalGasChoose.SelectedIndex = 1;
            }
            // Glycol
            if (UnitData.Results.Cooling.InnerExchanger.GlycolType == Aldenex.ChillerSelector.glycolData.GlycolType.Glycol)
                Glycol.SelectedIndex = 1;

            // Set Data                        
            BoxMethod.InputValue = mSystem_converter.IsMetricLength() ? (double)UnitData.Results.SoundPressureDistance : zentaVio.Generic.ConvertTo((double)UnitData.Results.SoundPressureDistance, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot).FullValue;
            Description_Text.Text = UnitData.Description;

            // Cooling inputs map one to one from the saved cooling results, flows without glycol.
            Cooling.OuterWaterInTemperature.InputValue = UnitData.Results.Cooling.OuterExchanger.InletTemperature;
            Cooling.OuterWaterOutTemperature.InputValue = UnitData.Results.Cooling.OuterExchanger.OutletTemperature;
            Cooling.OuterWaterFlow.InputValue = (double)UnitData.Results.Cooling.OuterExchanger.Flow_no_glycol;
            Cooling.OuterGlycol.InputValue = (double)UnitData.Results.Cooling.OuterExchanger.Glycol;
            Cooling.InnerWaterInTemperature.InputValue = UnitData.Results.Cooling.InnerExchanger.InletTemperature;
            Cooling.InnerWaterOutTemperature.InputValue = UnitData.Results.Cooling.InnerExchanger.OutletTemperature;
            Cooling.InnerWaterFlow.InputValue = (double)UnitData.Results.Cooling.InnerExchanger.Flow_no_glycol;
            Cooling.InnerGlycol.InputValue = (double)UnitData.Results.Cooling.InnerExchanger.Glycol;
            // Saved part-load rows go to the AHRI box or the standard box, depending on isAHRI,
            // and the toggle is switched on; nothing happens if the box hides part load or no rows
            // exist.
            if (UnitData.Results.Cooling.PartLoadData.Count > 0 && !Cooling.HidePartload) {
                if (isAHRI)
                    Cooling.PartloadBox4AHRI.DataRow = UnitData.Results.Cooling.PartLoadData;
                else
                    Cooling.PartloadBox.DataRow = UnitData.Results.Cooling.PartLoadData;

                Cooling.PartloadToggle.Checked = true;
            }

            // Gas-reversible and heating-only units map saved heating data directly; every other
            // unit fills the outer fields from the inner exchanger and the inner fields from the
            // outer one.
            if (isGasReversible || isHeatingOnly) {
                Heating.OuterWaterInTemperature.InputValue = UnitData.Results.Heating.OuterExchanger.InletTemperature;
                Heating.OuterWaterOutTemperature.InputValue = UnitData.Results.Heating.OuterExchanger.OutletTemperature;
                Heating.OuterWaterFlow.InputValue = (double)UnitData.Results.Heating.OuterExchanger.Flow_no_glycol;
                Heating.OuterGlycol.InputValue = (double)UnitData.Results.Heating.OuterExchanger.Glycol;
                Heating.InnerWaterInTemperature.InputValue = UnitData.Results.Heating.InnerExchanger.InletTemperature;
                Heating.InnerWaterOutTemperature.InputValue = UnitData.Results.Heating.InnerExchanger.OutletTemperature;
                Heating.InnerWaterFlow.InputValue = (double)UnitData.Results.Heating.InnerExchanger.Flow_no_glycol;
                Heating.InnerGlycol.InputValue = (double)UnitData.Results.Heating.InnerExchanger.Glycol;
            } else {
                Heating.OuterWaterInTemperature.InputValue = UnitData.Results.Heating.InnerExchanger.InletTemperature;
                Heating.OuterWaterOutTemperature.InputValue = UnitData.Results.Heating.InnerExchanger.OutletTemperature;
                Heating.OuterWaterFlow.InputValue = (double)UnitData.Results.Heating.InnerExchanger.Flow_no_glycol;
                Heating.OuterGlycol.InputValue = (double)UnitData.Results.Heating.InnerExchanger.Glycol;
                Heating.InnerWaterInTemperature.InputValue = UnitData.Results.Heating.OuterExchanger.InletTemperature;
                Heating.InnerWaterOutTemperature.InputValue = UnitData.Results.Heating.OuterExchanger.OutletTemperature;
                Heating.InnerWaterFlow.InputValue = (double)UnitData.Results.Heating.OuterExchanger.Flow_no_glycol;
                Heating.InnerGlycol.InputValue = (double)UnitData.Results.Heating.OuterExchanger.Glycol;
            }
            if (UnitData.Results.Heating.PartLoadData.Count > 0 && !Heating.HidePartload) {
                if (isAHRI)
                    Heating.PartloadBox4AHRI.DataRow = UnitData.Results.Heating.PartLoadData;
                else
                    Heating.PartloadBox.DataRow = UnitData.Results.Heating.PartLoadData;
                Heating.PartloadToggle.Checked = true;
            }

            // Recovery inputs are always restored, whether or not the unit has recovery.
            Recovery.OuterWaterInTemperature.InputValue = UnitData.Results.Recovery.OuterExchanger.InletTemperature;
            Recovery.OuterWaterOutTemperature.InputValue = UnitData.Results.Recovery.OuterExchanger.OutletTemperature;
            Recovery.OuterWaterFlow.InputValue = (double)UnitData.Results.Recovery.OuterExchanger.Flow_no_glycol;
            Recovery.OuterGlycol.InputValue = (double)UnitData.Results.Recovery.OuterExchanger.Glycol;
            Recovery.InnerWaterInTemperature.InputValue = UnitData.Results.Recovery.InnerExchanger.InletTemperature;
            Recovery.InnerWaterOutTemperature.InputValue = UnitData.Results.Recovery.InnerExchanger.OutletTemperature;
            Recovery.InnerWaterFlow.InputValue = (double)UnitData.Results.Recovery.InnerExchanger.Flow_no_glycol;
            Recovery.InnerGlycol.InputValue = (double)UnitData.Results.Recovery.InnerExchanger.Glycol;

            /* 
             * FROM FORM CACHE
             */
            if (jsonFormOptions != null) {
                JObject f = JObject.Parse(jsonFormOptions);
                var version = (int)f["version"];
                if (version >= 2) {
                    operationMode.SelectedIndex = (int)f["op_visibility"][0];
                    Cooling.Visible = (bool)f["op_visibility"][1];
                    CondenserLess.Visible = (bool)f["op_visibility"][2];
                    WaterStation.Visible = (bool)f["op_visibility"][3];
                    Heating.Visible = (bool)f["op_visibility"][4];
                    Recovery.Visible = (bool)f["op_visibility"][5];
                }
                if (version >= 3) {
                    EGR.SetByValue((string)f["EGRtype"]);
                }
                if (jsonAccessoriesList != null) {
                    Accessory.ParseAccessoriesList(jsonAccessoriesList, version, ref UnitAccessories);
                    UpdatePrices();
                }
            }

            Description_Caption.Focus();
        }

        /// <summary>
        /// Docks the boxes and sets up the price grid, runs the base OnLoad, picks the measure
        /// system, then calls Setup, restores cached prices and finally attaches the change
        /// handlers.
        /// </summary>
        protected override void OnLoad(EventArgs e) {

            #region Controlli grafici

            // apply resources
            Common.ApplyResourceToControl(Generic.ResourceManagers.Bookmarks, control_container);
            Description_Caption.Text = LocMain.Cloud_Description_Watermark;

            // Each box is docked to the top with its width capped at MAX_PANEL_WIDTH, and its
            // capacity output is hidden.
            Cooling.Dock = DockStyle.Top;
            Cooling.MaximumSize = new System.Drawing.Size(MAX_PANEL_WIDTH, 0);
            Cooling.OutCapacity.Visible = false;
            control_container.Controls.Add(Cooling);

            CondenserLess.Dock = DockStyle.Top;
            CondenserLess.MaximumSize = new System.Drawing.Size(MAX_PANEL_WIDTH, 0);
            CondenserLess.OutCapacity.Visible = false;
            control_container.Controls.Add(CondenserLess);

            WaterStation.Dock = DockStyle.Top;
            WaterStation.MaximumSize = new System.Drawing.Size(MAX_PANEL_WIDTH, 0);
            WaterStation.OutCapacity.Visible = false;
            control_container.Controls.Add(WaterStation);

            Heating.Dock = DockStyle.Top;
            Heating.MaximumSize = new System.Drawing.Size(MAX_PANEL_WIDTH, 0);
            Heating.OutCapacity.Visible = false;
            // Only Heating gets the extra flow-as-cooling row.
            Heating.AddFlowAsCooling();
            control_container.Controls.Add(Heating);

            Recovery.Dock = DockStyle.Top;
            Recovery.MaximumSize = new System.Drawing.Size(MAX_PANEL_WIDTH, 0);
            Recovery.OutCapacity.Visible = false;
            control_container.Controls.Add(Recovery);

            // Top-docked controls stack in reverse z-order, so bringing them forward in this
            // sequence lists Cooling first and Recovery last; the note label brought forward later
            // in Setup lands below Recovery.
            Cooling.BringToFront();
            CondenserLess.BringToFront();
            WaterStation.BringToFront();
            Heating.BringToFront();
            Recovery.BringToFront();

            // model price grid
            UnitPriceGrid.ShowPrices = MySession.Current.User.ShowIndexes && !Generic.IsOOP(unit_code);
            UnitPriceGrid.Setup(Settings.Prices.Multiplier, Settings.Prices.PercentOff_WW, Settings.Prices.Currency);
            UnitPriceGrid.ItemChanged += UnitPriceGrid_ItemChanged;
            
            #endregion

            base.OnLoad(e);

            // The cached file restores the technical-doc and compact states and the measure system
            // as an integer cast; super user is switched on only when its key exists and the
            // super-user button is allowed.
            if (jsonFormOptions != null) {
                JObject f = JObject.Parse(jsonFormOptions);
                BottomButtonState(BottomButtons.TechnicalDoc, (bool)f["button_techdoc"]);
                if (f.ContainsKey("button_superuser") && Common.showSuperUser)
                BottomButtonState(BottomButtons.SuperUser, true);
                BottomButtonState(BottomButtons.CompactOutput, (bool)f["button_compact"]);
                mSystem = (Generic.MeasureSystems)(int)f["measure_system"];
            } else {
                // Without a cache, Load is the default and is replaced by Metric or Imperial when
                // the settings name either.
                mSystem = Generic.MeasureSystems.Load;
                if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Metric)
                    mSystem = Generic.MeasureSystems.Metric;
                if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Imperial)
                    mSystem = Generic.MeasureSystems.Imperial;

            }

            #region Setup funzioni

            // Runs only after mSystem is set, since Setup ends its common path with
            // UpdateMeasureSystem.
            Setup();


            if (jsonFormOptions != null) {
                JObject f = JObject.Parse(jsonFormOptions);
                // part price grid
                if (f.ContainsKey("prices") && MySession.Current.User.ShowIndexes) {
                    UnitPriceGrid.IsPartial = (bool)f["prices"]["is_partial"];
                    UnitPriceGrid.UpdateInfo((double)f["prices"]["multiplier"], (string)f["prices"]["currency"]);
                    var errors = new List<string>();
                    var items = UnitPriceGrid.GetItems();
                    foreach (var row in f["prices"]["rows"]) {
                        var row_array = (JArray)row;
                        if (row_array[0].ToString() == "unit") {
                            if (items[0].Item2 != row_array[1].ToString() || items[0].Item3 != (double)row_array[2]) {
                                errors.Add(row_array[1].ToString());
                            }
                        } else {
                            var acc = UnitAccessories.Find(o => o.Name == row_array[0].ToString() && o.Selected);
                            if (acc == null)
                                errors.Add(row_array[1].ToString());
                            else if (acc.Rate != (double)row_array[2]) {
                                errors.Add(row_array[1].ToString());
                            }
                        }                        
                        UnitPriceGrid.UpdateRow((string)row_array[0], (int)row_array[4], (int)row_array[3]);
                    }
                    // All changed labels are shown in a single message, one per line, after the
                    // cursor is reset.
                    if (errors.Count > 0) {
                        Cursor = Cursors.Default;
                        MessageBox.Show(Common.FindControl<MainForm>(this), LocMain.PricesChanged + string.Join("\n", errors.ToArray()), LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }


            // Attached only now, so values written during Setup trigger no recalculation.
            // CondenserLess watches just two inputs and Recovery no glycol.
            Glycol.ItemChanged += Glycols_ItemChanged;

            Cooling.OuterWaterInTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.OuterWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.OuterGlycol.ValueChanged += BIR_ValueChanged;
            Cooling.InnerWaterInTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.InnerWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Cooling.InnerGlycol.ValueChanged += BIR_ValueChanged;

            // Part-load row changes are watched on the standard box only, not on the AHRI box.
            Cooling.PartloadToggle.ToggleChanged += partloadToggle_CheckedChange;
            Cooling.PartloadBox.RowChanged += partload_RowChanged;

            CondenserLess.InnerWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            CondenserLess.InnerGlycol.ValueChanged += BIR_ValueChanged;

            Heating.OuterWaterInTemperature.ValueChanged += BIR_ValueChanged;
            Heating.OuterWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Heating.OuterGlycol.ValueChanged += BIR_ValueChanged;
            Heating.InnerWaterInTemperature.ValueChanged += BIR_ValueChanged;
            Heating.InnerWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Heating.InnerGlycol.ValueChanged += BIR_ValueChanged;

            Heating.PartloadToggle.ToggleChanged += partloadToggle_CheckedChange;
            Heating.PartloadBox.RowChanged += partload_RowChanged;

            Recovery.OuterWaterInTemperature.ValueChanged += BIR_ValueChanged;
            Recovery.OuterWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            Recovery.InnerWaterInTemperature.ValueChanged += BIR_ValueChanged;
            Recovery.InnerWaterOutTemperature.ValueChanged += BIR_ValueChanged;

            operationMode.ItemChanged += operationMode_ItemChanged;
            optionalGasChoose.ItemChanged += optionalXP10_ItemChanged;

            // Applied once with Checked false before subscribing, so the water-station section
            // starts in its off state.
            WST_title_Toggle(null, new BasicToggleRow.ToggledItem() { Checked = false });
            WST_title.ToggleChanged += WST_title_Toggle;

            isLoaded = true;
            #endregion
        }

        /// <summary>
        /// Lays out again only when a results panel exists, is visible and has a renderer.
        /// </summary>
        private void Check_SizeChanged(object sender, EventArgs e) {
            if (show_results != null && winRender != null && show_results.Visible) {
                winRender.ResizeControls(control_container.Width);
            }
        }

        #endregion

    }
}
