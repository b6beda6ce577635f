/*
 * A WinForms panel for checking an air-to-water unit across three working modes: cooling, total
 * recovery and high-temperature heating (the Booster box). Each constructor stores the unit code,
 * plus a saved capsule if one is given, then calls InitCheck to choose the bottom buttons. OnLoad
 * adds the three input boxes. It restores button states, measure system and prices from saved form
 * options, then calls Setup. Setup builds the configurator and the calculator and copies any saved
 * capsule into the inputs. Only after that are the value-change handlers attached. config_Changed
 * refreshes the title, the price grid and the documentation buttons whenever a configurator option
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using zentaVio;
using valnoLio;
using Aldenex.Configurator;
using PageDocument;
using Objects = System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Magellano.Tools
{
    public partial class Check_UP : Magellano.Tools.BackPanel
    {
        #region Properties
        /// <summary>
        /// Setup points UnitData at LoadData when reopening a selection. LoadData is set only by
        /// the capsule and JSON constructors. When the panel is opened from a unit code alone it
        /// stays null, and Setup then skips restoring inputs.
        /// </summary>
        public Aldenex.ChillerSelector.Calculator.sCapsule UnitData;
        public Aldenex.ChillerSelector.Calculator.sCapsule LoadData;

        /// <summary>
        /// One box per working mode. OnLoad docks and adds them; Setup applies their presets,
        /// titles and field visibility.
        /// </summary>
        public BasicAWbox Cooling = new BasicAWbox();
        public BasicAWbox Recovery = new BasicAWbox();
        public BasicAWbox Booster = new BasicAWbox();

        /// <summary>
        /// Created in Setup, so CommercialCode and config_Changed work only after OnLoad has run
        /// Setup. Before then, reading CommercialCode throws NullReferenceException.
        /// </summary>
        private ConfigBuilder config;

        /// <summary>
        /// Calculator found by reflection from the unit code in Setup, and initialised with the
        /// configurator's engine.
        /// </summary>
        private Selection.air_to_water._Base uCalc;

        private PageDocument.Document result_document;

        private BackPanel show_results;

        /// <summary>
        /// Filled by reference in config_Changed each time the chosen options change.
        /// </summary>
        private string[] anti_vibrations;
        private string[] wiring_diagrams;
        /// <summary>
        /// Cleared to null on every configurator option change.
        /// </summary>
        private BasicInputRow[] updateOnChange;

        private zentaVio.Generic.MeasureSystems mSystem;
        /// <summary>
        /// Taken from the session when the panel is constructed. Setup uses it to decide whether
        /// the saved sound pressure distance is shown in metres or in feet.
        /// </summary>
        private zentaVio.Generic.MeasureSystem mSystem_converter = zentaVio.MySession.Current.AppSystem;

        private string current_language;
        private string unit_code;
        private string unit_shortName;
        private string unit_fullName;
        private bool disableEN14511;
        private bool disableEurovent;
        private bool disableEnvelopeLegend;

        private bool WarningManualGlycol = false;
        private int WarningAirGlycolValue = 0;

        /// <summary>
        /// Used only to resize rendered results when the results panel is visible.
        /// </summary>
        private PageDocument.Renderers.WinFormRenderer2 winRender;
        /// <summary>
        /// Serialized form options from element 0 of the JSON selection, set only when that element
        /// has values. OnLoad takes saved button states, measure system and prices from it when it
        /// is not null, and otherwise takes the measure system from settings.
        /// </summary>
        private string jsonFormOptions;

        #endregion

        /// <summary>
        /// Opened from a unit code only: LoadData stays null, so the inputs keep their preset
        /// values.
        /// </summary>
        public Check_UP(string unitCode)
        {
            InitializeComponent();

            unit_code = unitCode;
            Title = zentaVio.Generic.GetUnitFullName(unit_code);

            InitCheck();
        }

        /// <summary>
        /// Keeps the DeepCopy result rather than the passed object. Setup later restores the inputs
        /// from it.
        /// </summary>
        public Check_UP(Aldenex.ChillerSelector.Calculator.sCapsule unitData)
        {
            InitializeComponent();

            LoadData = unitData.DeepCopy();
            unit_code = unitData.UnitCode;
            Title = zentaVio.Generic.GetUnitFullName(unit_code);

            InitCheck();
        }

        public Check_UP(List<JToken> selectionObject)
        {
            InitializeComponent();

            try
            {
                // Index 1 holds the saved capsule and index 0 the form options; a missing element
                // or a conversion failure is passed on to the caller.
                LoadData = selectionObject[1].ToObject<Aldenex.ChillerSelector.Calculator.sCapsule>();
                unit_code = LoadData.UnitCode;
                Title = zentaVio.Generic.GetUnitFullName(unit_code);

                // An empty options token leaves jsonFormOptions null, which sends OnLoad down the
                // settings-based branch.
                if (selectionObject[0].HasValues == true)
                {
                    jsonFormOptions = JsonConvert.SerializeObject(selectionObject[0]);
                }

                InitCheck();
            }
            catch
            {
                throw;
            }
        }

        public string UnitCode
        {
            get { return unit_code; }
        }

        public string UnitShortName
        {
            get { return unit_shortName; }
        }

        public string UnitFullName
        {
            get { return unit_fullName; }
        }

        /// <summary>
        /// The setter ignores null, empty or whitespace values and keeps the existing commercial
        /// code.
        /// </summary>
        public string CommercialCode
        {
            get
            {
                return config.CommercialCode;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value) == false)
                {
                    config.CommercialCode = value;
                }
            }
        }

        #region Initialzation and loading
        /// <summary>
        /// Called by every constructor, before OnLoad. The button flags therefore exist when OnLoad
        /// restores saved button states. It also clears the session's SuperUser flag. The base set
        /// of buttons is always shown; measure, documentation, EN14511 and super-user buttons are
        /// added according to features, mains frequency and Common.showSuperUser.
        /// </summary>
        private void InitCheck()
        {
            MySession.Current.SuperUser = false;

            ShowButtons = BottomButtons.Calculate | BottomButtons.EnterLCD | BottomButtons.ShowPrices | BottomButtons.CompactOutput | BottomButtons.TechnicalDoc;

            if (AppFeatures.ShowMeasures == true)
            {
                ShowButtons |= BottomButtons.ChangeMeasureSystem;
            }
            
            if (AppFeatures.ShowDocumentation == true)
            {
                ShowButtons |= BottomButtons.WiringDiagrams | BottomButtons.AntivibrationKits | BottomButtons.exportBIM | BottomButtons.exportDWG;
                // The documentation button is enabled only if documents exist for this unit code,
                // and only when the documentation feature is on.
                BottomButtonEnable(BottomButtons.ShowDocumentation, zentaVio.Generic.hasDocuments(unit_code));
            }

            // EN14511 is offered only at 50 Hz. config_Changed also strips the button at 60 Hz.
            if (zentaVio.Generic.CountryInfo.Frequency == 50)
            {
                ShowButtons |= BottomButtons.EN14511;
            }

            if (Common.showSuperUser == true)
            {
                ShowButtons |= BottomButtons.SuperUser;
            }

            ClickedButton += BottomButtons_Click;
            this.SizeChanged += Check_SizeChanged;
        }

        /// <summary>
        /// Order matters here. The configurator must exist before the calculator, because
        /// uCalc.Init takes config.engine. The default glycol index and EN14511 state are set
        /// before saved data may override them at the end.
        /// </summary>
        private void Setup()
        {
            Common.FindControl<TabPage>(this).Text = Title;
            zentaVio.Generic.GetUnitNames(unit_code, out unit_shortName, out unit_fullName);

            Cooling.Preset = BasicAWbox.Presets.Cooling;
            Cooling.HeightASL.Visible = false;
            Recovery.Preset = BasicAWbox.Presets.TotalRecovery;
            Recovery.AirTemperature.Visible = true;
            Recovery.AirTemperatureWB.Visible = true;
            Recovery.title.Text = Common.ResX(zentaVio.Generic.ResourceManagers.resm_p_generic_4, "CPS_MediumHeating");
            Booster.Preset = BasicAWbox.Presets.Heating;
            Booster.AirTemperature.Visible = false;
            Booster.AirTemperatureWB.Visible = false;
            Booster.title.Text = Common.ResX(zentaVio.Generic.ResourceManagers.resm_p_generic_4, "CPS_HighHeating");
            current_language = null;
            
            // Ethylene sits at index 0 and propylene at index 1. The restore step relies on that
            // order when it selects index 1 for propylene.
            Glycol.Setup(new[] { valnoLio.Selection.Glycol_Ethylene, valnoLio.Selection.Glycol_Propylene }, 0);

            config = new ConfigBuilder(unit_code);
            config.Dock = DockStyle.Top;
            config.OptionChanged += config_Changed;
            panel_configurator.Controls.Add(config);

            result_document = new PageDocument.Document();
            System.Reflection.Assembly assembly = typeof(Generic).Assembly;
            // The class name is built from the unit code without its twin suffix, for example
            // "Selection.air_to_water.CPS_2007_UP". Assembly.CreateInstance returns null when no
            // such type exists, and the Init call then throws.
            uCalc = (Selection.air_to_water._Base)assembly.CreateInstance("Selection.air_to_water." + ConfigHelpers.RemoveTwinSuffix(unit_code));
            uCalc.Init(config.engine);    

            FillUpData();

            // EN14511 starts switched on only when its button is offered and the country uses the
            // European catalog. A restored CalculationRule may change this further down.
            if (((ShowButtons & BottomButtons.EN14511) == BottomButtons.EN14511) && (zentaVio.Generic.CountryInfo.IsEuropeanCatalog() == true))
            {
                BottomButtonState(BottomButtons.EN14511, true);
            }
            Glycol.SelectedIndex = 0;

            config.ReCheck();

            // A per-unit note from resources, shown only when its text is non-empty. The maximum
            // width equals the container width, so AutoSize wraps the text instead of widening the
            // panel.
            string note = Common.ResX(zentaVio.Generic.ResourceManagers.resm_p_generic_4, "note_" + ConfigHelpers.RemoveTwinSuffix(unit_code));
            if (note.Length > 0)
            {
                Label lb = new Label();
                lb.Dock = DockStyle.Top;
                lb.Text = Common.ResX(zentaVio.Generic.ResourceManagers.resm_p_generic_4, "note_" + ConfigHelpers.RemoveTwinSuffix(unit_code));
                lb.MaximumSize = new Size(control_container.Width, 0);
                lb.Padding = new Padding(0, 16, 0, 16);
                lb.AutoSize = true;
                lb.Font = new Font(lb.Font, FontStyle.Italic);
                control_container.Controls.Add(lb);
                // With top docking, the control brought to front is laid out last. The note
                // therefore lands below the three boxes OnLoad already stacked.
                lb.BringToFront();
            }

            UpdateMeasureSystem();

            if (LoadData != null)
            {
                config.CommercialCode = LoadData.CommercialCode;
                UnitData = LoadData;

                // A rule of 0 leaves the EN14511 button as set above. A non-zero rule that differs
                // from the session's current one is reported to the user and replaced with the
                // session's rule before the button state is set.
                if (UnitData.CalculationRule != 0)
                {
                    if (UnitData.CalculationRule != MySession.Current.whichEN14511)
                    {
                        string whatUpgrade = string.Format(LocMain.VersionEN14511, Common.GetEN14511label(UnitData.CalculationRule), Common.GetEN14511label(MySession.Current.whichEN14511));
                        MessageBox.Show(this, whatUpgrade, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        UnitData.CalculationRule = MySession.Current.whichEN14511;
                    }
                    BottomButtonState(BottomButtons.EN14511, UnitData.CalculationRule != 0);
                }

                // Propylene in the saved cooling water exchanger selects index 1. Any other glycol
                // type keeps index 0, set earlier.
                if (UnitData.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.GlycolType == Aldenex.ChillerSelector.glycolData.GlycolType.Propylene)
                {
                    Glycol.SelectedIndex = 1;
                }

                // The saved distance is kept in metres and is converted for display when length is
                // not metric, e.g. 1 m shows as about 3.28 ft.
                BoxMethod.InputValue = mSystem_converter.IsMetricLength() ? UnitData.GeneralData.Cooling_Booster.SoundData.PressureDistance : zentaVio.Generic.ConvertTo((double)UnitData.GeneralData.Cooling_Booster.SoundData.PressureDistance, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot).FullValue;

                Description_Text.Text = UnitData.Description;

                Cooling.AirTemperature.InputValue = UnitData.Results.WorkingModes.CoolingOnly.Cooling.AirExchanger.DryTemperature;
                Cooling.WaterInTemperature.InputValue = UnitData.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.InletTemperature;
                Cooling.WaterOutTemperature.InputValue = UnitData.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.OutletTemperature;
                Cooling.WaterFlow.InputValue = UnitData.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Flow_no_glycol;
                Cooling.Glycol.InputValue = UnitData.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Glycol;
                Cooling.Fouling.InputValue = UnitData.Results.WorkingModes.CoolingOnly.Cooling.WaterExchanger.Fouling;
                Cooling.LowAirTemperature.InputValue = UnitData.Results.LowAirTemperature;
                // Part-load rows are restored only if some were saved and the box is not hiding
                // part load. Restoring them also switches the toggle on.
                if ((UnitData.Results.WorkingModes.CoolingOnly.Cooling.PartLoadData.Count > 0) && (Cooling.HidePartload == false))
                {
                    Cooling.PartloadBox.DataRow = UnitData.Results.WorkingModes.CoolingOnly.Cooling.PartLoadData;
                    Cooling.PartloadToggle.Checked = true;
                }

                Recovery.AirTemperature.InputValue = UnitData.Results.WorkingModes.RecoveryOnly.Recovery.AirExchanger.DryTemperature;
                Recovery.WaterInTemperature.InputValue = UnitData.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.InletTemperature;
                Recovery.WaterOutTemperature.InputValue = UnitData.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.OutletTemperature;
                Recovery.WaterFlow.InputValue = UnitData.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Flow_no_glycol;
                Recovery.Glycol.InputValue = UnitData.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Glycol;
                Recovery.Fouling.InputValue = UnitData.Results.WorkingModes.RecoveryOnly.Recovery.WaterExchanger.Fouling;
                if ((UnitData.Results.WorkingModes.RecoveryOnly.Recovery.PartLoadData.Count > 0) && (Recovery.HidePartload == false))
                {
                    Recovery.PartloadBox.DataRow = UnitData.Results.WorkingModes.RecoveryOnly.Recovery.PartLoadData;
                    Recovery.PartloadToggle.Checked = true;
                }

                // The Booster box is restored from the inner exchanger only. Its air temperature
                // fields were hidden earlier in Setup.
                Booster.WaterInTemperature.InputValue = UnitData.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.InletTemperature;
                Booster.WaterOutTemperature.InputValue = UnitData.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.OutletTemperature;
                Booster.WaterFlow.InputValue = UnitData.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Flow_no_glycol;
                Booster.Glycol.InputValue = UnitData.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Glycol;
                Booster.Fouling.InputValue = UnitData.Results.WorkingModes.BoosterOnly.Booster.InnerExchanger.Fouling;

                Description_Caption.Focus();
            }

        }

        /// <summary>
        /// The ValueChanged and toggle handlers are attached after Setup. Values written into the
        /// boxes during restore therefore do not reach BIR_ValueChanged or
        /// partloadToggle_CheckedChange.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Common.ApplyResourceToControl(zentaVio.Generic.ResourceManagers.resm_p_generic_4, control_container);

            Description_Caption.Text = LocMain.Cloud_Description_Watermark;

            Cooling.Dock = DockStyle.Top;
            Cooling.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
            Cooling.OutCapacity.Visible = false;
            control_container.Controls.Add(Cooling);

            Recovery.Dock = DockStyle.Top;
            Recovery.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
            Recovery.OutCapacity.Visible = false;
            control_container.Controls.Add(Recovery);

            Booster.Dock = DockStyle.Top;
            Booster.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
            Booster.OutCapacity.Visible = false;
            control_container.Controls.Add(Booster);

            // Bringing each box to front in turn stacks them top to bottom in call order: Cooling,
            // then Recovery, then Booster.
            Cooling.BringToFront();
            Recovery.BringToFront();
            Booster.BringToFront();

            // Prices are shown only to users with ShowIndexes and only for units that
            // zentaVio.Generic.IsOOP does not flag.
            UnitPriceGrid.ShowPrices = MySession.Current.User.ShowIndexes && !zentaVio.Generic.IsOOP(unit_code);
            UnitPriceGrid.Setup(Settings.Prices.Multiplier, Settings.Prices.PercentOff_AW, Settings.Prices.Currency);

            base.OnLoad(e);
            if (jsonFormOptions != null)
            {
                JObject json = JObject.Parse(jsonFormOptions);

                // Only option versions 1 and 2 are read. For any other version nothing is
                // restored, and mSystem keeps its default enum value. The casts throw if
                // "version", "button_techdoc", "button_compact" or "measure_system" are missing.
                if ((int)json["version"] == 1 || (int)json["version"] == 2)
                {
                    BottomButtonState(BottomButtons.TechnicalDoc, (bool)json["button_techdoc"]);

                    // Only the presence of "button_superuser" matters, not its value, and only
                    // when super-user mode can be shown.
                    if (json.ContainsKey("button_superuser") && Common.showSuperUser)
                    {
                        BottomButtonState(BackPanel.BottomButtons.SuperUser, true);
                    }

                    BottomButtonState(BottomButtons.CompactOutput, (bool)json["button_compact"]);
                    // The measure system is stored as an integer and cast straight back to the
                    // enum.
                    mSystem = (zentaVio.Generic.MeasureSystems)(int)json["measure_system"];

                    if (json.ContainsKey("prices") && MySession.Current.User.ShowIndexes)
                    {
                        UnitPriceGrid.IsPartial = (bool)json["prices"]["is_partial"];
                        UnitPriceGrid.UpdateInfo((double)json["prices"]["multiplier"], (string)json["prices"]["currency"]);

                        List<string> changed = new List<string>();
                        List<Tuple<string, string, double, int, int, double>> oldPrices = UnitPriceGrid.GetItems();
                        // Each saved row is an array of id, label, saved price and two integers;
                        // those integers are passed to UpdateRow with indexes 4 and 3 in that
                        // order. A row's label is reported when the grid holds the same id at a
                        // different price. Example: saved "unit" at 100 while the grid now has 120
                        // adds that row's label to the message.
                        foreach (JArray row in json["prices"]["rows"])
                        {
                            if (oldPrices.Any(o => o.Item1 == row[0].ToString() && o.Item3 != (double)row[2]))
                            {
                                changed.Add(row[1].ToString());
                            }

                            UnitPriceGrid.UpdateRow(row[0].ToString(), (int)row[4], (int)row[3]);
                        }

                        if (changed.Count > 0)
                        {
                            // Switches to the default cursor before the information dialog opens.
                            Cursor = Cursors.Default;
                            MessageBox.Show(Common.FindControl<MainForm>(this), LocMain.PricesChanged + string.Join("\n", changed.ToArray()), LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
            else
            {
                // Without saved options the default is ImperialMixed. A Metric or SI setting
                // replaces it.
                mSystem = zentaVio.Generic.MeasureSystems.ImperialMixed;
                if (Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.Metric)
                {
                    mSystem = zentaVio.Generic.MeasureSystems.Metric;
                }
                if (Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.SI)
                {
                    mSystem = zentaVio.Generic.MeasureSystems.International;
                }
            }

            Setup();

            Glycol.ItemChanged += Glycols_ItemChanged;

            Cooling.LowAirTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Cooling.AirTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Cooling.WaterInTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Cooling.WaterOutTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Cooling.Glycol.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Cooling.PartloadToggle.ToggleChanged += partloadToggle_CheckedChange;

            Recovery.AirTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Recovery.WaterInTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Recovery.WaterOutTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Recovery.Glycol.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Recovery.PartloadToggle.ToggleChanged += partloadToggle_CheckedChange;

            Booster.WaterInTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Booster.WaterOutTemperature.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Booster.Glycol.ValueChanged += new EventHandler<BasicInputRow.ValidatingErrors>(BIR_ValueChanged);
            Booster.PartloadToggle.ToggleChanged += partloadToggle_CheckedChange;
        }

        /// <summary>
        /// Rendered results are resized to the container width only while the results panel exists
        /// and is visible.
        /// </summary>
        private void Check_SizeChanged(object sender, EventArgs e)
        {
            if (show_results != null && winRender != null && show_results.Visible == true)
            {
                winRender.ResizeControls(control_container.Width);
            }
        }

        /// <summary>
        /// Both arrays hold exactly 12 slots. The chosen options fill them from the start and the
        /// remaining slots become empty strings. More than 12 chosen options would raise
        /// IndexOutOfRangeException.
        /// </summary>
        private void config_Changed(object sender, ConfigBuilder.OptionArgs e)
        {
            string[] kv = new string[12];
            string[] kx = new string[12];
            int c = 0;

            // The panel title follows the configurator's commercial code on every change.
            this.Title = config.CommercialCode;
            updateOnChange = null;
            // The 60 Hz check feeds the EN14511 button removal further down.
            disableEN14511 = (zentaVio.Generic.CountryInfo.Frequency == 60);
            disableEnvelopeLegend = true;

            UpdatePrices();

            foreach (string op in config.GetChosenOptions())
            {
                kv[c] = op;
                kx[c++] = op;
            }
            if (c < kv.Length)
            {
                for (; c < kv.Length; c++)
                {
                    kv[c] = string.Empty;
                    kx[c] = string.Empty;
                }
            }

            string sKV0 = config.GetKey("model");
            string sKV4 = config.GetKey("version");

            // For CPS_2007_UP, ignoring any twin suffix, part-load input is hidden in all three
            // boxes.
            if (ConfigHelpers.RemoveTwinSuffix(unit_code) == "CPS_2007_UP")
            {
                Cooling.HidePartload = true;
                Recovery.HidePartload = true;
                Booster.HidePartload = true;
            }

            // The anti-vibration kit lookup uses the full unit code and its result enables the
            // button. Wiring diagrams are always enabled and are looked up with the twin suffix
            // removed.
            BottomButtonEnable(BottomButtons.AntivibrationKits, zentaVio.Generic.GetAntiVibrationKit(unit_code, kv, ref anti_vibrations));
            BottomButtonEnable(BottomButtons.WiringDiagrams, true);
            zentaVio.Generic.GetWiringDiagrams(ConfigHelpers.RemoveTwinSuffix(unit_code), kx, ref wiring_diagrams);
            // Each CAD export button is enabled only when a BIM or DWG document exists for the
            // current option set.
            BottomButtonEnable(BottomButtons.exportBIM, (zentaVio.Generic.GetCadDocument(unit_code, "BIM", config.GetChosenOptions().ToArray()) != null));
            BottomButtonEnable(BottomButtons.exportDWG, (zentaVio.Generic.GetCadDocument(unit_code, "DWG", config.GetChosenOptions().ToArray()) != null));

            if (disableEN14511)
            {
                ShowButtons = ShowButtons & ~BottomButtons.EN14511;
            }
            BottomButtonEnable(BottomButtons.TechnicalDoc, zentaVio.Generic.hasTechnicalDocument(unit_code));
        }

        /// <summary>
        /// Rebuilds the single "unit" price row from the commercial code. The rate is taken from
        /// config.UnitRates at the index given by Settings.Prices.Which. CleanOrphans then runs on
        /// the grid.
        /// </summary>
        private void UpdatePrices()
        {
            UnitPriceGrid.IsPartial = config.UnitRatePartial;
            UnitPriceGrid.Row("unit", config.CommercialCode, 1, 1, false, false, config.UnitRates[(int)Settings.Prices.Which], 0.0, config.UnitRatePartial);
            UnitPriceGrid.CleanOrphans();
        }

        /// <summary>
        /// Ctrl+L opens the quick price dialog only while the price grid is visible. The key is
        /// consumed whether or not the dialog is confirmed, and the grid is updated only on OK.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (UnitPriceGrid.Visible == true && keyData == (Keys.L | Keys.Control))
            {
                FastPrice fastPrice = new FastPrice(UnitPriceGrid.Multiplier, UnitPriceGrid.Currency);
                if (fastPrice.ShowDialog(this) == DialogResult.OK)
                {
                    UnitPriceGrid.UpdateInfo(fastPrice.Multiplier, fastPrice.Currency);
                }
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion
    }
}
