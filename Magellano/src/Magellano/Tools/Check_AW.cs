/*
 * Builds a panel for checking one air-to-water chiller unit, with five condition boxes (cooling,
 * evaporator-less, free cooling, heating, recovery), a configurator and glycol, EGR and gas
 * choices. Each constructor records the unit code and title and then calls InitCheck, which picks
 * the bottom buttons and wires the click and resize handlers. Setup builds the controls, creates
 * the unit's calculator by reflection and initializes it with the configurator's engine. When a
 * saved selection was passed in, Setup copies its stored results back into the boxes and restores
 * the options saved as JSON. It then checks each visible box's glycol against the minimum its air
 * temperatures require and records the outcome in WarningManualGlycol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MetroFramework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PageDocument;
using static Aldenex.Configurator.ConfigHelpers;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.glycolData;
using zentaVio;
using static zentaVio.Generic;
using valnoLio;
using Selection;

namespace Magellano.Tools
{
	/// <summary>
	/// Check Box
	/// </summary>
	public partial class Check_AW : BackPanel
    {
        #region ================================= MEMBER DATA ================================== 
		/// <summary>
		/// Selection being edited; during a restore Setup assigns LoadData to it and reads all
		/// saved values through it.
		/// </summary>
		public Aldenex.ChillerSelector.Calculator.sAWchiller UnitData;
        /// <summary>
        /// Saved selection to restore. It stays null for the constructor that takes only a unit
        /// code, and Setup then returns before any restore step.
        /// </summary>
        public Aldenex.ChillerSelector.Calculator.sAWchiller LoadData;
        public List<Aldenex.Configurator.ConfigHelpers.Accessory> UnitAccessories;
		
		/// <summary>
		/// Configurator created in Setup; its engine initializes uCalc, and its options drive the
		/// polyvalent application checks during restore.
		/// </summary>
		private ConfigBuilder config;
        /// <summary>
        /// Unit-specific calculator created by reflection in Setup from the unit code; its
        /// HEATING_WATER_DT is used to derive the heating inlet temperature.
        /// </summary>
        private Selection.air_to_water._Base uCalc;
        private PageDocument.Document result_document;
        private BackPanel show_results;   // pannello per visualizzare risultati
        private string[] anti_vibrations;
        private string[] wiring_diagrams;
        private BasicInputRow[] updateOnChange;// che variano al variare delle condizioni
		
		private MeasureSystems mSystem;
		/// <summary>
		/// Captured from the session when the panel is constructed. Length values (sound distance,
		/// height above sea level) are converted from meters to feet when this system is not
		/// metric.
		/// </summary>
		private MeasureSystem mSystem_converter = MySession.Current.AppSystem;
        private string current_language;
        private string unit_code, unit_shortName, unit_fullName;

		private bool isEvaporatorLess, isFreeCooling, isGlycolFree, isHeatPump, isPolyvalent, isDucted, 
			showRequiredPressure, disableEN14511, disableEurovent, hideCooling, hideHeating, 
			hasAHRIHeatingValues, isAHRI, hasDoubleRing, hasPartialRecovery, hasTotalRecovery, 
			hasElectricHeater, disableEnvelopeLegend, syncGlycols;

        /// <summary>
        /// Default upper fouling limit; Setup overrides it, together with fouling_value, for units
        /// carrying either of the AHRI air certifications it checks.
        /// </summary>
        private double fouling_max = 0.0002;
        private double fouling_value;
        private PageDocument.Renderers.WinFormRenderer2 winRender;

        private bool isLoaded;
        private string jsonFormOptions;
        private string jsonAccessoriesList;

        private System.ComponentModel.IContainer components;
        private BasicInputRow RequiredPressure;
        private Panel panel_configurator;
        private BasicInputRow BoxMethod;
        private BasicComboRow Glycol;
        private Panel Description_box;
        private Label Description_Caption;
        private Panel Description_innerBox;
        private TextBox Description_Text;
        private BasicComboRow operationMode;
        private BasicComboRow optionalGasChoose;
        private BasicPriceGrid UnitPriceGrid;
        private BasicComboRow EGR;
		
		public BasicAWbox Cooling = new BasicAWbox();
        public BasicAWbox EvaporatorLess = new BasicAWbox();
        public BasicAWbox FreeCooling = new BasicAWbox();
        public BasicAWbox Heating = new BasicAWbox();
        public BasicAWbox Recovery = new BasicAWbox();

        /// <summary>
        /// Set during restore when any checked visible box holds less glycol than the minimum its
        /// air temperatures require.
        /// </summary>
        private bool WarningManualGlycol = false;
        private int WarningAirGlycolValue;
		#endregion

		#region ================================== PROPERTIES ================================== 
		public string UnitCode {
			get { return unit_code; } 
		}
		public string UnitShortName {
			get { return unit_shortName; } 
		}
		public string UnitFullName {
			get { return unit_fullName; } 
		}

        public string CommercialCode
        {
            // config is assigned only in Setup, so both accessors need Setup to have run first;
            // the setter ignores null or blank codes and keeps the current one.
            get { return config.CommercialCode; }
            set { if (!string.IsNullOrWhiteSpace(value)) config.CommercialCode = value; }
        }

        #endregion

        #region ================================== CONSTRUCTORS ================================= 
        /// <summary>
        /// Starts a new selection: LoadData stays null, so Setup stops after the shared
        /// preparation.
        /// </summary>
        public Check_AW(string unitCode)
		{
			InitializeComponent();
			unit_code = unitCode;
			Title = zentaVio.Generic.GetUnitFullName(unit_code);
			UnitAccessories = new List<Aldenex.Configurator.ConfigHelpers.Accessory>();
						
			InitCheck();
		}

		/// <summary>
		/// create a tab page para particular (custom) design configuration
		/// </summary>
		/// <param name="unitData">data of this chiller</param>
		public Check_AW(Aldenex.ChillerSelector.Calculator.sAWchiller unitData)
        {
            InitializeComponent();
            LoadData = unitData.DeepCopy();

            unit_code = unitData.UnitCode;
            Title = zentaVio.Generic.GetUnitFullName(unit_code);
            UnitAccessories = new List<Aldenex.Configurator.ConfigHelpers.Accessory>();

            InitCheck();
        }

		public Check_AW(List<JToken> jsonObject)
		{
			InitializeComponent();
			try
			{
				// The saved selection is a JSON array: element 0 holds the form options, element 1
				// the unit data, and an optional element 2 the accessories list. Any failure here
				// is passed on to the caller, so no half-built panel is returned.
				LoadData = jsonObject[1].ToObject<Aldenex.ChillerSelector.Calculator.sAWchiller>();

				unit_code = LoadData.UnitCode;
				Title = zentaVio.Generic.GetUnitFullName(unit_code);

				var formOptions = jsonObject[0];
				// An element 0 with no values leaves jsonFormOptions null, which later skips
				// restoring the operation mode, box visibility, EGR type and accessories.
				if (formOptions.HasValues) jsonFormOptions = JsonConvert.SerializeObject(formOptions);

				// The accessories element is optional; its JSON is kept as text and parsed in
				// Setup only when form options exist as well.
				if (jsonObject.Count > 2)
                {
					jsonAccessoriesList = JsonConvert.SerializeObject(jsonObject[2]);
				}

				UnitAccessories = new List<Aldenex.Configurator.ConfigHelpers.Accessory>();

				InitCheck();
			}
			catch { throw; }
		}
		
		/// <summary>
		/// Shared by all constructors: resets the session super-user flag, builds the bottom button
		/// set from application features, mains frequency and the super-user setting, then wires
		/// the handlers.
		/// </summary>
		private void InitCheck() {
			
			zentaVio.MySession.Current.SuperUser = false;
			
			this.ShowButtons = 
				BottomButtons.Calculate | BottomButtons.PrintPreview |
				BottomButtons.DataSheet |
				BottomButtons.Exit |
				BottomButtons.OK;
				
			if(AppFeatures.ShowMeasures) {
				this.ShowButtons |= BottomButtons.ChangeMeasureSystem;
			}
			if(AppFeatures.ShowDocumentation) {
				this.ShowButtons |= BottomButtons.ShowDocumentation | BottomButtons.Accessories | BottomButtons.Anteprima;
				// The documentation button is shown whenever documentation is enabled, but it is
				// enabled only when the unit has documents.
				BottomButtonEnable(BottomButtons.ShowDocumentation, zentaVio.Generic.hasDocuments(unit_code));
			}


			// The EN14511 button is offered only on 50 Hz catalogs; Setup later switches it on by
			// default for European catalogs.
			if (zentaVio.Generic.CountryInfo.Frequency == 50) {
				this.ShowButtons |= BottomButtons.EN14511;
            }

			if(Common.showSuperUser) {
				this.ShowButtons |= BottomButtons.SuperUser;
			}

			// Handlers are attached here once per instance, since each constructor calls InitCheck
			// exactly once.
			this.ClickedButton += this.BottomButtons_Click;
            this.SizeChanged += Check_SizeChanged;
        }

		/// <summary>
		/// Builds the controls and restores saved data. Order matters: the calculator needs the
		/// configurator's engine, FillUpData runs before the glycol and configurator defaults are
		/// applied, and the restore begins only after UpdateMeasureSystem has run.
		/// </summary>
		private void Setup() {
			// Renames the hosting tab page, so Common.FindControl must find a TabPage for this
			// panel when Setup runs.
			Common.FindControl<TabPage>(this).Text = Title;
			
			// titoli 
			zentaVio.Generic.GetUnitNames(unit_code, out unit_shortName, out unit_fullName);

				// Cooling
			Cooling.Preset = BasicAWbox.Presets.Cooling;
            // Four boxes share EnvelopeCheck_Click for their envelope buttons; the recovery box
            // gets no envelope button.
            Cooling.EnvelopeCheck.Visible = true;
            Cooling.EnvelopeCheck.ButtonClick += EnvelopeCheck_Click;

            // Evaporator less
            EvaporatorLess.Preset = BasicAWbox.Presets.EvaporatorLess;
            EvaporatorLess.EnvelopeCheck.Visible = true;
            EvaporatorLess.EnvelopeCheck.ButtonClick += EnvelopeCheck_Click;

            // FreeCooling
            FreeCooling.Preset = BasicAWbox.Presets.FreeCooling;
            FreeCooling.EnvelopeCheck.Visible = true;
            FreeCooling.EnvelopeCheck.ButtonClick += EnvelopeCheck_Click;

			// Heating
			Heating.Preset = BasicAWbox.Presets.Heating;
            Heating.EnvelopeCheck.Visible = true;
            Heating.EnvelopeCheck.ButtonClick += EnvelopeCheck_Click;

			// Recovery
			Recovery.Preset = BasicAWbox.Presets.PartialRecovery;

			current_language = null;


            // Glycole
            Glycol.Setup(new string[] { valnoLio.Selection.Glycol_Ethylene, valnoLio.Selection.Glycol_Propylene });

            // EGR

            EGR.TextNote = valnoLio.Selection.EGRnote;
            // Codes and display names are built as parallel lists so that EGR.Setup can match each
            // shown name to its code by position.
            List<string> egrs = Aldenex.ChillerSelector.Calculator.GetAvailableEGRs(unit_code, Settings.Prices.Which);
            List<string> egrs_names = new List<string>();
            foreach (string egr_code in egrs) {
                egrs_names.Add(Common.ResX(ResourceManagers.CatalogData, egr_code, null).Replace("#", string.Empty));
            }
            // Inserting at index 0 in both lists keeps them aligned: with two available codes,
            // each list ends with three entries, the first pairing "none" with the localized No
            // label.
            egrs.Insert(0, "none");
            egrs_names.Insert(0, LocMain.button_No);

            EGR.Setup(egrs_names.ToArray(), egrs.ToArray());
            // Shown only with the Italian price list and only for the three user roles checked
            // here.
            EGR.Visible = (Settings.Prices.Which == IndexNumbers.Italia) && (MySession.Current.User.IsFunzionario() || MySession.Current.User.IsAgente() || MySession.Current.User.IsSat());


            // Configurator checkboxes
            config = new ConfigBuilder(unit_code);
            config.Dock = DockStyle.Top;
			config.OptionChanged += config_Changed;
			panel_configurator.Controls.Add(config);

            // preparo il documento
            result_document = new PageDocument.Document();


			// classe calcolatrice chiller
            var asm = typeof(Generic).Assembly;
            // The type name is the unit code without its twin suffix, appended to the
            // Selection.air_to_water namespace. A class with that exact name must exist in the
            // assembly that defines Generic, otherwise CreateInstance returns null and the Init
            // call fails.
            string selName = "Selection.air_to_water." + Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unit_code);
            uCalc = (Selection.air_to_water._Base)asm.CreateInstance(selName);

            uCalc.Init(config.engine);

			
			// AHRI mode applies to AHRI units and to every unit on a 60 Hz catalog, and it is
			// pushed to all five boxes.
			isAHRI = zentaVio.Generic.isAHRI(unit_code) || zentaVio.Generic.CountryInfo.Is60HzCatalog();

			Cooling.IsAHRI = EvaporatorLess.IsAHRI = FreeCooling.IsAHRI = Heating.IsAHRI = Recovery.IsAHRI = isAHRI;


			string[] certifications = zentaVio.Generic.GetUnitCertifications(unit_code);
			// fouling
			if (zentaVio.Generic.CheckCertification(certifications, "AHRI-air-550"))
			{
				fouling_value = 0.000017611;
                fouling_max =   0.00017611;
            }
			// Checked after AHRI-air-550, so a unit carrying both certifications ends with the
			// AHRI-air-551 values, where the maximum equals the value.
			if (zentaVio.Generic.CheckCertification(certifications, "AHRI-air-551"))
			{
				fouling_value = 0.000017611;
				fouling_max = 0.000017611;
			}
			// end fouling

			// popolo i dati
            FillUpData();


            // The EN14511 state is switched on only if InitCheck showed the button (50 Hz catalog)
            // and the catalog is also European.
            if ((ShowButtons & BottomButtons.EN14511) == BottomButtons.EN14511)
            {
                if (Generic.CountryInfo.IsEuropeanCatalog())
                {
                    BottomButtonState(BottomButtons.EN14511, true);
                }
            }


			// Defaults to ethylene before any saved glycol type is applied, then asks the
			// configurator to re-evaluate its options.
			Glycol.SelectedIndex = 0;
            config.ReCheck();

            // Calcola dati di HEAT (se it's AHRI on recall AHRI values)
            if (hasAHRIHeatingValues)
            {
                // Heating uses the third calculation method, and the inlet is derived from the
                // outlet: with an outlet of 45 and a HEATING_WATER_DT of 5, the inlet becomes 40.
                Heating.CalculationMethod.SelectedIndex = 2;
                Heating.WaterInTemperature.InputValue = Heating.WaterOutTemperature.InputValue - uCalc.HEATING_WATER_DT;
            }

            // Per freecooling
            if (isFreeCooling)
            {
                // The free cooling air temperature seeds the cooling low air temperature; the
                // glycol combos are then refreshed with NaN in place of a user glycol value.
                Cooling.LowAirTemperature.InputValue = FreeCooling.AirTemperature.InputValue;

                // Update Glycol level
                UpdateGlycolCombos(eCalcWhere.Cooling, double.NaN);
            }

            // An optional per-unit note from the catalog resources is shown as an italic label. A
            // MaximumSize height of 0 leaves the height unbounded, so AutoSize can wrap the text
            // to the container width.
            if (Common.ResX(ResourceManagers.CatalogData, "note_" + unit_code.RemoveTwinSuffix(), null).Length != 0)
            {
                Label unitNote = new Label();
                unitNote.Dock = DockStyle.Top;
                unitNote.Text =  Common.ResX(ResourceManagers.CatalogData, "note_" + unit_code.RemoveTwinSuffix(), null);
                unitNote.MaximumSize = new System.Drawing.Size(this.control_container.Width, 0);
                unitNote.Padding = new Padding(0, 16, 0, 16);
                unitNote.AutoSize = true;
                unitNote.Font = new System.Drawing.Font(unitNote.Font, System.Drawing.FontStyle.Italic);
                this.control_container.Controls.Add(unitNote);
                unitNote.BringToFront();
            }


            UpdateMeasureSystem();
			
			
			// controllo se c'è una selezione precedente da caricare
			// ========================================================
			if (LoadData == null) return;

            
            // codice comerciale da caricare!
            config.CommercialCode = LoadData.CommercialCode;


            UnitData = LoadData;

            // A saved rule that differs from the session's EN14511 setting is reported to the user
            // and replaced by the session setting. A rule of None leaves the EN14511 button as
            // Setup set it earlier.
            if (UnitData.CalculationRule != Aldenex.ChillerSelector.Calculator.CalculationRules.None)
            {
                // Visualizza il warning della discordanza delle EN14511 se presenti.
                //
                if (UnitData.CalculationRule != MySession.Current.whichEN14511)
                {
                    string versionEN14511 = string.Format(LocMain.VersionEN14511, Common.GetEN14511label(UnitData.CalculationRule), Common.GetEN14511label(MySession.Current.whichEN14511));
                    MessageBox.Show(this, versionEN14511, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    // Viene forzata la versione all'attuale impostazione di sessione.
                    //
                    UnitData.CalculationRule = MySession.Current.whichEN14511;
                }

                BottomButtonState(BottomButtons.EN14511, UnitData.CalculationRule != Aldenex.ChillerSelector.Calculator.CalculationRules.None);
            }

            // Index 1 selects R1234ze, and it is applied only when the gas choice is visible.
            if (optionalGasChoose.Visible && UnitData.GeneralData.CoolingCircuit.GasType == Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes.R1234ze)
            {
                optionalGasChoose.SelectedIndex = 1;
            }

            if (UnitData.Results.Cooling.WaterExchanger.GlycolType == GlycolType.Propylene)
            {
                Glycol.SelectedIndex = 1;
            }

            // Sound pressure distance and height above sea level are stored in meters and
            // converted to feet for non-metric length systems.
            BoxMethod.InputValue = mSystem_converter.IsMetricLength() ? (double)UnitData.Results.SoundPressureDistance : zentaVio.Generic.ConvertTo((double)UnitData.Results.SoundPressureDistance, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot).FullValue;

            RequiredPressure.InputValue = UnitData.Results.FanRequestedAvailablePressure;

            Description_Text.Text = UnitData.Description;

            Cooling.AirTemperature.InputValue = UnitData.Results.Cooling.AirExchanger.DryTemperature;
            Cooling.WaterInTemperature.InputValue = UnitData.Results.Cooling.WaterExchanger.InletTemperature;
            Cooling.WaterOutTemperature.InputValue = UnitData.Results.Cooling.WaterExchanger.OutletTemperature;
            Cooling.WaterFlow.InputValue = UnitData.Results.Cooling.WaterExchanger.Flow_no_glycol;
            Cooling.Glycol.InputValue = UnitData.Results.Cooling.WaterExchanger.Glycol;
            Cooling.Fouling.InputValue = UnitData.Results.Cooling.WaterExchanger.Fouling;

            if (mSystem_converter.IsMetricLength())
            {
                Cooling.HeightASL.InputValue = UnitData.Results.HeightASL;
            }
            else
            {
                Cooling.HeightASL.InputValue = Generic.ConvertTo(UnitData.Results.HeightASL, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot).FullValue;
            }

            Cooling.LowAirTemperature.InputValue = UnitData.Results.LowAirTemperature;


            // Saved part-load rows are reloaded only when some are present and the box shows part
            // load; AHRI units use their own part-load grid.
            if (UnitData.Results.Cooling.PartLoadData.Count > 0 && !Cooling.HidePartload)
            {
                if (isAHRI)
                {
                    Cooling.PartloadBox4AHRI.DataRow = UnitData.Results.Cooling.PartLoadData;
                }
                else
                {
                    Cooling.PartloadBox.DataRow = UnitData.Results.Cooling.PartLoadData;
                }
                Cooling.PartloadToggle.Checked = true;
            }

            EvaporatorLess.AirTemperature.InputValue = UnitData.Results.Cooling.AirExchanger.DryTemperature;
            EvaporatorLess.CondensingTemperature.InputValue = UnitData.Results.Cooling.AirExchanger.EvaporatingTemperature;

            // For polyvalent units with application 2 the saved slots are shifted: the heating box
            // reads the FreeCooling results and the recovery box reads the Heating results. The
            // else branch maps each box to its own slot.
            if (isPolyvalent && config.IsValue("application", "2"))
            {
                Heating.AirTemperature.InputValue = UnitData.Results.FreeCooling.AirExchanger.DryTemperature;
                // The wet-bulb temperature is not read from the saved data but recomputed from the
                // dry-bulb temperature.
                Heating.AirTemperatureWB.InputValue = Aldenex.ChillerSelector.Calculator.CalculateWetBulbAirTemperature(UnitData.Results.FreeCooling.AirExchanger.DryTemperature);
                Heating.WaterInTemperature.InputValue = UnitData.Results.FreeCooling.WaterExchanger.InletTemperature;
                Heating.WaterOutTemperature.InputValue = UnitData.Results.FreeCooling.WaterExchanger.OutletTemperature;
                Heating.WaterFlow.InputValue = UnitData.Results.FreeCooling.WaterExchanger.Flow_no_glycol;
                Heating.Glycol.InputValue = UnitData.Results.FreeCooling.WaterExchanger.Glycol;
                Heating.Fouling.InputValue = UnitData.Results.FreeCooling.WaterExchanger.Fouling;

                if (UnitData.Results.FreeCooling.PartLoadData.Count > 0 && !FreeCooling.HidePartload)
                {
                    if (isAHRI)
                    {
                        Heating.PartloadBox4AHRI.DataRow = UnitData.Results.FreeCooling.PartLoadData;
                    }
                    else
                    {
                        Heating.PartloadBox.DataRow = UnitData.Results.FreeCooling.PartLoadData;
                    }
                    Heating.PartloadToggle.Checked = true;
                }

                Recovery.AirTemperature.InputValue = UnitData.Results.Heating.AirExchanger.DryTemperature;
                Recovery.WaterInTemperature.InputValue = UnitData.Results.Heating.WaterExchanger.InletTemperature;
                Recovery.WaterOutTemperature.InputValue = UnitData.Results.Heating.WaterExchanger.OutletTemperature;
                Recovery.WaterFlow.InputValue = UnitData.Results.Heating.WaterExchanger.Flow_no_glycol;
                Recovery.Glycol.InputValue = UnitData.Results.Heating.WaterExchanger.Glycol;
            }
            else
            {
                FreeCooling.AirTemperature.InputValue = UnitData.Results.FreeCooling.AirExchanger.DryTemperature;
                Heating.AirTemperature.InputValue = UnitData.Results.Heating.AirExchanger.DryTemperature;
                Heating.AirTemperatureWB.InputValue = Aldenex.ChillerSelector.Calculator.CalculateWetBulbAirTemperature(UnitData.Results.Heating.AirExchanger.DryTemperature);
                Heating.WaterInTemperature.InputValue = UnitData.Results.Heating.WaterExchanger.InletTemperature;
                Heating.WaterOutTemperature.InputValue = UnitData.Results.Heating.WaterExchanger.OutletTemperature;
                Heating.WaterFlow.InputValue = UnitData.Results.Heating.WaterExchanger.Flow_no_glycol;
                Heating.Glycol.InputValue = UnitData.Results.Heating.WaterExchanger.Glycol;
                Heating.Fouling.InputValue = UnitData.Results.Heating.WaterExchanger.Fouling;

                if (UnitData.Results.Heating.PartLoadData.Count > 0 && !Heating.HidePartload)
                {
                    if (isAHRI)
                    {
                        Heating.PartloadBox4AHRI.DataRow = UnitData.Results.Heating.PartLoadData;
                    }
                    else
                    {
                        Heating.PartloadBox.DataRow = UnitData.Results.Heating.PartLoadData;
                    }
                    Heating.PartloadToggle.Checked = true;
                }

                Recovery.AirTemperature.InputValue = UnitData.Results.Recovery.AirExchanger.DryTemperature;
                Recovery.WaterInTemperature.InputValue = UnitData.Results.Recovery.WaterExchanger.InletTemperature;
                Recovery.WaterOutTemperature.InputValue = UnitData.Results.Recovery.WaterExchanger.OutletTemperature;
                Recovery.WaterFlow.InputValue = UnitData.Results.Recovery.WaterExchanger.Flow_no_glycol;
                Recovery.Glycol.InputValue = UnitData.Results.Recovery.WaterExchanger.Glycol;
            }


            // Form options carry a version. Version 2 and later restore the operation mode and the
            // visibility of the five boxes from op_visibility (index 0 the mode, 1 to 5 the
            // boxes), and version 3 and later also restore the EGR type.
            if (jsonFormOptions != null)
            {
                var json = JObject.Parse(jsonFormOptions);
                int version = (int) json["version"];

                if (version >= 2)
                {
                    // operation mode
                    operationMode.SelectedIndex = (int)json["op_visibility"][0];

                    // (de)activating the capabilities
                    Cooling.Visible = (bool) json["op_visibility"][1];
                    EvaporatorLess.Visible = (bool)json["op_visibility"][2];
                    FreeCooling.Visible = (bool)json["op_visibility"][3];
                    Heating.Visible = (bool)json["op_visibility"][4];
                    Recovery.Visible = (bool)json["op_visibility"][5];
                }

                if (version >= 3)
                {
                    EGR.SetByValue((string)json["EGRtype"]);
                }

                // Saved accessories are parsed with the form options version and the prices are
                // refreshed; without form options they are not loaded at all.
                if (jsonAccessoriesList != null)
                {
					Accessory.ParseAccessoriesList(jsonAccessoriesList, version, ref UnitAccessories);
                    UpdatePrices();
                }
            }

            // The glycol type follows the combo, which the restore above may have set to
            // propylene.
            GlycolType glyco_type = GlycolType.Ethylene;
            if (Glycol.SelectedIndex == 1)
            {
                glyco_type = GlycolType.Propylene;
            }

            // Azzero le condizioni di pericolo presenti
            // questi flag verranno valorizzati nel momento in cui verranno valorizzati i
            // glicoli corretti.
            //
            WarningManualGlycol = false;


            if (Cooling.Visible)
            {
                int min_request = Aldenex.ChillerSelector.glycolData.GetMinimumGlycolByAir(Cooling.AirTemperature.InputValue.Value, glyco_type);
                // Cooling's minimum is the larger of the minima for its air and low air
                // temperatures: minima of 10 and 20 give 20, so a saved glycol of 15 raises the
                // warning.
                int min_required = Math.Max(min_request, Aldenex.ChillerSelector.glycolData.GetMinimumGlycolByAir(Cooling.LowAirTemperature.InputValue.Value, glyco_type));

                // The non-short-circuit | keeps any earlier true value, so one low box is enough
                // to set the flag. Each InputValue read here must hold a value, or .Value throws.
                WarningManualGlycol = WarningManualGlycol | Cooling.Glycol.InputValue.Value < min_required;
                UpdateGlycolCombos(eCalcWhere.Cooling, Cooling.Glycol.InputValue.Value);
            }
            if (Heating.Visible)
            {
                int min_required = Aldenex.ChillerSelector.glycolData.GetMinimumGlycolByAir(Heating.AirTemperature.InputValue.Value, glyco_type);

                WarningManualGlycol = WarningManualGlycol | Heating.Glycol.InputValue.Value < min_required;
                UpdateGlycolCombos(eCalcWhere.Heating, Heating.Glycol.InputValue.Value);
            }
            // Recovery is checked only under the same polyvalent, application 2 condition that
            // filled it from the saved Heating results.
            if (Recovery.Visible && isPolyvalent && config.IsValue("application", "2"))
            {
                int min_required = Aldenex.ChillerSelector.glycolData.GetMinimumGlycolByAir(Recovery.AirTemperature.InputValue.Value, glyco_type);

                WarningManualGlycol = WarningManualGlycol | Recovery.Glycol.InputValue.Value < min_required;
                UpdateGlycolCombos(eCalcWhere.Recovery, Recovery.Glycol.InputValue.Value);
            }
			#endregion
			
            // Give focus to the control because mouse wheel conflict with the dataDrid.
            //
            Description_Caption.Focus();
        }
    }
}
