/*
 * Drives a Windows Forms panel that configures, calculates and reports one dry-cooler unit family.
 * Each of the three constructors (new, a copy of an sRCDC, or a saved JSON pair) prepares the
 * buttons. OnLoad then localizes the controls, applies any saved form options, runs Setup to fill
 * the cascading fan and coil combos and the input ranges, and only afterwards attaches the change
 * handlers. Each configuration change flows through UpdateTopCombos and config_Changed. These copy
 * the controls into the shared UnitData with SetOperatingData and let the family calculator uCalc
 * load values, limits and prices. Calculate verifies the unit, opens a second BackPanel that
 * shares BottomButtons_Click, and renders the report from BuildDocument; SaveSelectionData
 * serializes the same state for the report and the cloud upload.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Linq.Expressions;
using Patagames.Pdf.Net;
using PageDocument;
using static Aldenex.RCDCSelector.Calculator;
using Aldenex.ChillerSelector;
using Magellano.CloudingService;
using zentaVio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selection;
using TradeWright.UI.Forms;
using UnitsConversion;

namespace Magellano.Tools
{
    /// <summary>
    /// Selection panel for one dry-cooler unit family: it builds the fan, coil and option choices,
    /// collects air, water and glycol conditions, verifies and prices the unit, and builds the
    /// printable report.
    /// </summary>
    public class Check_DC : BackPanel
    {

        #region " Constructors "
        /// <summary>
        /// Catalogue rows for this unit family only. UpdateTopCombos filters and re-sorts its
        /// DefaultView, so any code reading the view must reset RowFilter first.
        /// </summary>
        private DataTable units;
        /// <summary>
        /// Re-entrancy guard. Filling one cascading combo raises ItemChanged, which would call
        /// UpdateTopCombos again partway through.
        /// </summary>
        private bool isUpdatingTopCombox = false;
        /// <summary>
        /// Family-specific calculator created by name in Setup. It stays null if no type matches
        /// "Selection.dry_cooler." + unit_code.
        /// </summary>
        private Selection.dry_cooler._Base uCalc;
        /// <summary>
        /// The selection being edited. The controls are copied into it by SetOperatingData before
        /// every calculation, save or clone.
        /// </summary>
        private sRCDC UnitData;
        /// <summary>
        /// Report shown in the results panel. Setup starts it empty and buildResults replaces it on
        /// every recalculation, language change or measure change. The save, mail, print and
        /// clipboard branches all read this field, so they export whatever was rendered last.
        /// </summary>
        private PageDocument.Document result_document;
        /// <summary>
        /// Results panel opened by Calculate. It stays null until the first calculation, which is
        /// how buildResults and Check_SizeChanged know there is nothing to render yet. Each
        /// Calculate assigns a new panel here.
        /// </summary>
        private BackPanel show_results;
        /// <summary>
        /// Display measure system. It comes from settings in Setup, from saved options in OnLoad,
        /// or from the ChangeMeasureSystem button, and UpdateMeasureSystem pushes it to the
        /// converter, the calculator and the temperature and flow inputs.
        /// </summary>
        private Generic.MeasureSystems mSystem;
        /// <summary>
        /// Converter whose IsMetricLength decides whether distance and altitude are shown in meters
        /// or feet, while UnitData keeps them in meters. UpdateMeasureSystem either calls a
        /// Set...System method on it or, for UserDefined, replaces it with the session's user
        /// system.
        /// </summary>
        private Generic.MeasureSystem mSystem_converter;
        /// <summary>
        /// Report language. Null means the application language, and the value is passed to every
        /// ResX lookup in BuildDocument and to the FloatingDot localization.
        /// </summary>
        private string current_language;
        /// <summary>
        /// Family code from the constructor or the saved data. It names the calculator type,
        /// filters the catalogue rows, and selects the picture, note, subtype and documentation.
        /// </summary>
        private string unit_code;
        /// <summary>
        /// Filled by Generic.GetUnitNames in Setup, so both names are null until OnLoad has run.
        /// Clone reads the full name through UnitFullName to title the new tab.
        /// </summary>
        private string unit_shortName;
        private string unit_fullName;
        /// <summary>
        /// Set when the user edits the glycol percentage. UpdateGlycolCombos reads it once and
        /// clears it.
        /// </summary>
        private bool WarningManualGlycol;
        /// <summary>
        /// Minimum glycol percentage, from the air temperature, that the user's manual value fell
        /// below. It is printed as a warning. 0 means no warning.
        /// </summary>
        private int WarningAirGlycolValue;
        /// <summary>
        /// Renderer of the current report. It is kept so Check_SizeChanged can refit the rendered
        /// controls when the panel is resized.
        /// </summary>
        private PageDocument.Renderers.WinFormRenderer2 winRender;
        /// <summary>
        /// Form options (version, buttons, measure system, prices) from a saved selection. They are
        /// applied in OnLoad and stay null for a new selection.
        /// </summary>
        private string jsonFormOptions;
        /// <summary>
        /// Fan speed bounds for the chosen fan family and diameter: Item1 is the slider minimum,
        /// Item2 the low-modulation threshold and Item3 the medium-modulation threshold. The
        /// default (100, 0, 0) marks no speed as low or medium.
        /// </summary>
        private Tuple<int, int, int> FanBounds = new Tuple<int, int, int>(100, 0, 0);


        /// <summary>
        /// New selection. UnitData stays null until config_Changed creates it, so Setup skips the
        /// restore block and the defaults from FillUpData apply.
        /// </summary>
        public Check_DC(string unitCode)
        {
            // Controls are created before InitCheck, which configures buttons and events on the
            // base panel and reads unit_code for the documentation check.
            InitializeComponent();
            unit_code = unitCode;
            Title = Generic.GetUnitFullName(unit_code);
            InitCheck();
        }

        /// <summary>
        /// Opens a copy of an existing selection. The data is cloned, so edits here do not change
        /// the caller's object.
        /// </summary>
        public Check_DC(sRCDC unitData)
        {
            InitializeComponent();
            UnitData = Aldenex.RCDCSelector.Calculator.Clone(unitData);
            unit_code = unitData.UnitFamily;
            Title = Generic.GetUnitFullName(unit_code);
            InitCheck();
        }

        /// <summary>
        /// Opens a saved selection: element 0 holds the form options and element 1 the serialized
        /// sRCDC. Any parse failure is passed on to the caller, so no empty panel is handed back.
        /// </summary>
        public Check_DC(List<JToken> selectionObject)
        {
            InitializeComponent();

            try
            {
                // Element 1 is read before unit_code is set, because the family code comes from
                // the saved unit data itself.
                UnitData = selectionObject[1].ToObject<sRCDC>();
                unit_code = UnitData.UnitFamily;
                Title = Generic.GetUnitFullName(unit_code);
                // An empty options object leaves jsonFormOptions null. Setup then picks the
                // measure system from settings as for a new panel, though the unit data is still
                // restored.
                if (selectionObject[0].HasValues)
                {
                    // Kept as text and parsed again in OnLoad, after the base panel has created
                    // its buttons.
                    jsonFormOptions = JsonConvert.SerializeObject(selectionObject[0]);
                }
                InitCheck();
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region " Properties "
        public string UnitCode { get => unit_code; }
        /// <summary>
        /// UnitCode is set by every constructor. The two names stay null until Setup runs during
        /// OnLoad.
        /// </summary>
        public string UnitShortName { get => unit_shortName; }
        public string UnitFullName { get => unit_fullName; }
        #endregion
        #region " Check "
        /// <summary>
        /// Chooses the bottom buttons and wires the panel events. It does not touch the data
        /// controls, which are filled later by Setup.
        /// </summary>
        private void InitCheck()
        {
            // Opening any panel clears the session-wide SuperUser flag. This panel's own
            // super-user mode is read from the SuperUser button state throughout the class.
            MySession.Current.SuperUser = false;

            // Calculate, Accessories and CompactOutput are always present. The measure,
            // documentation and super-user buttons depend on application features.
            this.ShowButtons = BottomButtons.Calculate | BottomButtons.Accessories | BottomButtons.CompactOutput;
            if (AppFeatures.ShowMeasures)
            {
                this.ShowButtons = this.ShowButtons | BottomButtons.ChangeMeasureSystem;
            }
            if (AppFeatures.ShowDocumentation)
            {
                this.ShowButtons = this.ShowButtons | BottomButtons.ShowPrintOptions | BottomButtons.ShowDocumentation;
                // The documentation button is disabled when the family has no documents. Calculate
                // later reads this enabled state before adding the same button to the results
                // panel.
                this.BottomButtonEnable(BottomButtons.ShowDocumentation, Generic.hasDocuments(unit_code));
            }
            if (Common.showSuperUser)
            {
                this.ShowButtons = this.ShowButtons | BottomButtons.SuperUser;
            }

            // The exportDWG button is captioned as "sizes".
            this.BottomButtonTextChange(BottomButtons.exportDWG, valnoLio.Selection.Sizes);

            // One handler serves every button of this panel. Calculate attaches the same handler
            // to the results panel, so the branches below run for clicks from either.
            this.ClickedButton += this.BottomButtons_Click;
            this.SizeChanged += this.Check_SizeChanged;
        }

        /// <summary>
        /// Fills every control, in order: measure system, fixed combos, calculator, cascading
        /// combos, input ranges, then the values of an existing selection. It runs from OnLoad
        /// after the saved form options are applied.
        /// </summary>
        private void Setup()
        {
            // initialize multilanguage form
            Common.FindControl<TabPage>(this).Text = Title;
            Generic.GetUnitNames(unit_code, out unit_shortName, out unit_fullName);
            // Each setup starts the report in the application language.
            current_language = null;
            // A reopened selection keeps the system OnLoad restored from its options.
            if (jsonFormOptions == null)
            {
                // Default system from settings: International, unless the settings index says
                // Imperial or Personalized, which map to Imperial and UserDefined.
                mSystem = Generic.MeasureSystems.International;
                if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Imperial)
                {
                    mSystem = Generic.MeasureSystems.Imperial;
                }
                if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Personalized)
                {
                    mSystem = Generic.MeasureSystems.UserDefined;
                }
            }
            // The converter is the session's application system object. UpdateMeasureSystem,
            // called later in Setup, switches it to match mSystem.
            mSystem_converter = MySession.Current.AppSystem;

            // set special controls values
            cbo_FinsType.Setup(new string[] { valnoLio.GeneralData.FinsType_1, valnoLio.GeneralData.FinsType_2 }, new int[] { 0, 1 }.Cast<object>().ToArray(), 0);
            // Each fixed combo maps its two items to values 0 and 1 and selects index 0.
            // SetOperatingData casts the selected index of fins and installation straight to their
            // enums, so the item order must match those enums.
            cbo_InstallationType.Setup(new string[] { valnoLio.Selection.InstallationType_1, valnoLio.Selection.InstallationType_2 }, new int[] { 0, 1 }.Cast<object>().ToArray(), 0);
            // Index 0 is outlet temperature and index 1 is water flow. The visibility toggles in
            // OnLoad, CalculationMethod_ItemChanged and SetOperatingData all rely on that order.
            CalculationMethod.Setup(new string[] { valnoLio.Selection.tempWaterOut, valnoLio.Selection.WaterFlow }, new int[] { 0, 1 }.Cast<object>().ToArray(), 0);
            // Index 1 is treated as propylene everywhere in this class, and any other index as
            // ethylene.
            Glycol.Setup(new string[] { valnoLio.Selection.Glycol_Ethylene, valnoLio.Selection.Glycol_Propylene }, new int[] { 0, 1 }.Cast<object>().ToArray(), 0);

            // Starts with an empty report. buildResults replaces it after the first calculation.
            result_document = new PageDocument.Document();

            // The calculator types are looked up in the assembly that defines Generic.
            Assembly _selAssembly = Assembly.GetAssembly(typeof(Generic));
            // The calculator type name is built from the unit code. A missing type gives null, and
            // config_Changed then clears UnitData.
            uCalc = (Selection.dry_cooler._Base)_selAssembly.CreateInstance("Selection.dry_cooler." + unit_code);

            // Loads only this family's catalogue rows. With a null table UpdateTopCombos leaves
            // every combo empty, and config_Changed then returns at its first check.
            units = Aldenex.RCDCSelector.Loaders.LoadFamilies(FamilyTypes.ONLY_UNIT, unit_code);
            // Level 0 rebuilds the whole cascade from the fan diameters down.
            UpdateTopCombos(0);

            // Accessory descriptions are loaded in the application language for the price grid.
            // BuildDocument reloads them in the report language and resets them with null when it
            // is done.
            Aldenex.RCDCSelector.Calculator.LoadLocalizationsForAccessories(MySession.Current.oLang.Application);

            // Must run after uCalc exists, because the air and water ranges come from the
            // calculator's limits.
            FillUpData();

            // set default values
            CalculationMethod.SelectedIndex = 0;
            Glycol.SelectedIndex = 0;

            // An optional per-family note from the resources is shown at the top of the panel. An
            // empty text means no note.
            if (Common.ResX(Generic.ResourceManagers.Page, $"note_{unit_code}").Length > 0)
            {
                // MaximumSize with height 0 lets the label wrap at the container width while
                // AutoSize grows its height to fit the text.
                var label = new Label
                {
                    Dock = DockStyle.Top,
                    Text = Common.ResX(Generic.ResourceManagers.Page, $"note_{unit_code}"),
                    MaximumSize = new Size(this.control_container.Width, 0),
                    Padding = new Padding(0, 16, 0, 16),
                    AutoSize = true
                };
                label.Font = new Font(label.Font, FontStyle.Italic);
                this.control_container.Controls.Add(label);
                label.BringToFront();
            }

            // update controls visibility and values
            this.UpdateMeasureSystem();
            // The feeder choice is applied after config_Changed, because config_Changed rebuilds
            // the feeder list.
            int selectedFeeder = 0;
            // The restore block runs only when UnitData came from a copy or a saved selection.
            if (UnitData != null)
            {
                // default values
                Description_Text.Text = UnitData.Description;

                // Each combo is set and then the cascade is refreshed from the next level, so each
                // combo's list matches the value chosen above it.
                cbo_FanDiameters.SetByValue(UnitData.Fans.Diameter);
                UpdateTopCombos(1);
                cbo_FanNumbers.SetByValue(UnitData.Fans.Number);
                UpdateTopCombos(2);
                cbo_FanFamilies.SetByValue(UnitData.Fans.FanCode);
                UpdateTopCombos(3);
                // The slider value is set after level 3 has loaded the fan bounds and the slider
                // minimum for the restored fan family and diameter.
                SpeedBar.Value = UnitData.Fans.WorkPercentage;
                SpeedBar.Visible = UnitData.Fans.isInverter;

                cbo_CoilRows.SetByValue(UnitData.Exchangers.CoilRows);
                UpdateTopCombos(4);
                // Fins and installation combos hold 0 and 1 as values, so the stored enums are
                // cast to int to match them.
                cbo_FinsType.SetByValue((int)UnitData.Exchangers.FinsType);

                cbo_InstallationType.SetByValue((int)UnitData.Installation);

                cb_AxiTop.Checked = UnitData.Results.AxiTop.isOnBoard;
                cb_SpraySystem.Checked = UnitData.Results.SpraySystem.isOnBoard;
                cb_OxyVap.Checked = UnitData.Results.OxyVap.isOnBoard;

                // PressureDistance is stored in meters. Example: 10 m is shown as about 32.8 ft
                // when the display uses feet.
                if (mSystem_converter.IsMetricLength())
                {
                    BoxMethod.InputValue = UnitData.Sounds.PressureDistance;
                }
                else
                {
                    BoxMethod.InputValue = Generic.ConvertTo((double)UnitData.Sounds.PressureDistance, Unit.Length.Meter, Unit.Length.Foot).FullValue;
                }
                // Temperatures, humidity and flow are put back as stored, without the length
                // conversion used for distance and altitude.
                AirTemperature.InputValue = UnitData.Results.Fans.InletTemperature;
                LowAirTemperature.InputValue = UnitData.Results.Fans.LowTemperature;
                // HeightASL is stored in meters, so it is converted when the display uses feet.
                if (mSystem_converter.IsMetricLength())
                {
                    HeightASL.InputValue = UnitData.Results.Fans.HeightASL;
                }
                else
                {
                    HeightASL.InputValue = Generic.ConvertTo((double)UnitData.Results.Fans.HeightASL, Unit.Length.Meter, Unit.Length.Foot).FullValue;
                }
                RelativeHumidity.InputValue = UnitData.Results.Fans.Humidity;
                WaterInTemperature.InputValue = UnitData.Results.Exchangers.InletTemperature;
                // The method is restored first, but both the outlet temperature and the flow are
                // restored whatever the method.
                CalculationMethod.SetByValue((int)UnitData.Results.Exchangers.CalculationMethod);
                WaterOutTemperature.InputValue = UnitData.Results.Exchangers.OutletTemperature;
                WaterFlow.InputValue = UnitData.Results.Exchangers.Flow;
                if (UnitData.Results.Exchangers.GlycolType == Aldenex.ChillerSelector.glycolData.GlycolType.Propylene)
                {
                    Glycol.SelectedIndex = 1;
                }
                // Set before OnLoad attaches the GlycolValue handler, so the saved percentage is
                // not reworked by UpdateGlycolCombos at this point.
                GlycolValue.InputValue = UnitData.Results.Exchangers.Glycol;
                // The saved feeder count is held until config_Changed has rebuilt the feeder list.
                selectedFeeder = UnitData.Results.Exchangers.Feeders;

                Description_Caption.Focus();
            }

            // Rebuilds UnitData from the restored controls and refreshes prices, options and
            // limits.
            this.config_Changed();

            // A saved count of 0 keeps whatever feeder config_Changed selected.
            if (selectedFeeder > 0)
            {
                cbo_CircuitFeeders.SetByValue(selectedFeeder);
            }
        }
        #endregion
        #region " Events "
        /// <summary>
        /// Order matters: localize, apply the saved options, run Setup, and only then attach the
        /// change handlers, so that filling the controls does not trigger recalculations.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // apply resources using reflection
            Common.ApplyResourceToControl(Generic.ResourceManagers.Page, this.control_container);

            // localize form
            Description_Caption.Text = valnoLio.LocMain.Cloud_Description_Watermark;
            // Captions are set in the application language. The report uses
            // GetConfigCaptionLocalization with current_language instead.
            cbo_FanDiameters.Caption = valnoLio.Selection.Diameter;
            cbo_FanNumbers.Caption = valnoLio.GeneralData.FanNumber;
            cbo_FanFamilies.Caption = valnoLio.GeneralData.FanType;
            cbo_CoilRows.Caption = valnoLio.GeneralData.CoilRows;
            cbo_FinsType.Caption = valnoLio.GeneralData.FinsType;
            cbo_FinsType.TextNote = valnoLio.Selection.RCDC_PaintedFinsWithAdiabaticCooling;
            cbo_InstallationType.Caption = valnoLio.Selection.InstallationType;
            cb_AxiTop.Caption = valnoLio.GeneralData.RCDC_AxiTop;
            cb_SpraySystem.Caption = valnoLio.GeneralData.RCDC_SpraySystem;
            cb_OxyVap.Caption = valnoLio.GeneralData.RCDC_OxyVap;

            AirTemperature.Caption = valnoLio.Selection.tempAirbsExt;
            LowAirTemperature.Caption = valnoLio.Selection.tempAirMinExt;
            HeightASL.Caption = valnoLio.Selection.HeightASL;
            RelativeHumidity.Caption = valnoLio.Selection.relHumidityIn;
            WaterInTemperature.Caption = valnoLio.Selection.tempWaterIn;
            CalculationMethod.Caption = valnoLio.Selection.Use4Calc;
            WaterOutTemperature.Caption = valnoLio.Selection.tempWaterOut;
            WaterFlow.Caption = valnoLio.Selection.WaterFlow;
            cbo_CircuitFeeders.Caption = valnoLio.Selection.FeedersNumber;

            // Super-user fields have fixed English captions and start hidden. The SuperUser button
            // or the saved options show them.
            SU_FinsSpacing.Caption = "Fins spacing";
            SU_FinsSpacing.Visible = false;
            SU_Kair.Caption = "K Air";
            SU_Kair.Visible = false;
            SU_Feeders.Caption = "Coil feeders";
            SU_Feeders.Visible = false;

            // Price Grid
            UnitPriceGrid.ShowPrices = zentaVio.MySession.Current.User.ShowIndexes && !zentaVio.Generic.IsOOP(unit_code);
            // The grid starts from the prices in settings. Saved options further down may override
            // the multiplier, currency, partial flag and rows.
            UnitPriceGrid.Setup(Settings.Prices.Multiplier, Settings.Prices.PercentOff_WW, Settings.Prices.Currency);

            // set aux feature visibility
            SpeedBar.ValueChanged += SpeedBar_ValueChanged;
            // Slider from 30 to 100 %, default 100. The real minimum is replaced by
            // FanBounds.Item1 in UpdateTopCombos.
            SpeedBar.Setup(valnoLio.Selection.FansModulation, 100, 30, 100, "%");
            // Hidden until config_Changed finds an inverter fan.
            SpeedBar.Visible = false;

            base.OnLoad(e);

            // work on form JSON options
            if (jsonFormOptions != null)
            {
                // The version field must exist and hold an integer, because it is cast directly on
                // the next line.
                JObject options = JObject.Parse(jsonFormOptions);
                // Only option versions 1 and 2 are read. Any other version keeps the defaults.
                int version = (int)options["version"];
                if (version == 1 || version == 2)
                {
                    // The super-user fields are restored only if the current installation also
                    // allows super users.
                    if (options.ContainsKey("button_superuser") && Common.showSuperUser)
                    {
                        this.BottomButtonState(BottomButtons.SuperUser, true);
                        SU_FinsSpacing.Visible = true;
                        // UnitData is read directly. jsonFormOptions is only set by the
                        // saved-selection constructor, which always fills UnitData first.
                        SU_FinsSpacing.InputValue = UnitData.Results.Exchangers.customFinsSpacing;
                        SU_Feeders.Visible = true;
                        SU_Feeders.InputValue = UnitData.Results.Exchangers.customFeeders;
                        SU_Kair.Visible = true;
                        SU_Kair.InputValue = UnitData.Results.Fans.customKair;
                    }
                    // button_compact is cast directly, so both option versions must carry it.
                    this.BottomButtonState(BottomButtons.CompactOutput, (bool)options["button_compact"]);
                    // The saved measure system is applied here, before Setup runs.
                    this.mSystem = (Generic.MeasureSystems)(int)options["measure_system"];
                    // Saved prices are restored only for users who see price indexes, whatever the
                    // current grid visibility.
                    if (options.ContainsKey("prices") && MySession.Current.User.ShowIndexes)
                    {
                        this.UnitPriceGrid.IsPartial = (bool)options["prices"]["is_partial"];
                        this.UnitPriceGrid.UpdateInfo((double)options["prices"]["multiplier"], (string)options["prices"]["currency"]);
                        var changedRows = new List<string>();
                        var rows = UnitPriceGrid.GetItems();
                        // Saved row layout: [0] code, [1] description, [2] price when saved, [3]
                        // and [4] values passed back to the grid. A code whose current price
                        // differs from the saved one is listed to the user.
                        foreach (JArray row in options["prices"]["rows"])
                        {
                            // Example: a saved row with price 1000 and a grid row with the same
                            // code at 1050 adds the saved description to the list.
                            if (rows.Any(o => o.Item1 == (string)row[0] && o.Item3 != (double)row[2]))
                                changedRows.Add((string)row[1]);
                            // Every saved row is passed back to the grid, whether or not its price
                            // changed.
                            UnitPriceGrid.UpdateRow((string)row[0], (int)row[4], (int)row[3]);
                        }
                        if (changedRows.Count > 0)
                        {
                            // The cursor is reset so the message box does not appear under a wait
                            // cursor.
                            Cursor = Cursors.Default;
                            MessageBox.Show(Common.FindControl<MainForm>(this),
                                valnoLio.LocMain.PricesChanged + string.Join("\n", changedRows.ToArray()),
                                valnoLio.LocMain.Cloud_Title,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                        }
                    }

                }
            }

            // Setup sees the restored mSystem, because jsonFormOptions is no longer null when a
            // saved selection carried options.
            this.Setup();

            // add change events
            cbo_FanDiameters.ItemChanged += this.configCombos_ItemChanged;
            cbo_FanNumbers.ItemChanged += this.configCombos_ItemChanged;
            cbo_FanFamilies.ItemChanged += this.configCombos_ItemChanged;
            cbo_CoilRows.ItemChanged += this.configCombos_ItemChanged;
            cbo_FinsType.ItemChanged += this.cbo_FinsType_ItemChanged;
            cbo_InstallationType.ItemChanged += this.cbo_InstallationType_ItemChanged;
            cb_AxiTop.ToggleChanged += this.cb_AxiTop_ItemChanged;
            cb_SpraySystem.ToggleChanged += this.cb_SpraySystem_ItemChanged;
            cb_OxyVap.ToggleChanged += this.cb_OxyVap_ItemChanged;
            // HeightASL, BoxMethod, WaterOutTemperature and WaterFlow get no handler. Their edits
            // are only picked up when SetOperatingData runs, for example at Calculate.
            AirTemperature.ValueChanged += this.BIR_ValueChanged;
            LowAirTemperature.ValueChanged += this.BIR_ValueChanged;
            RelativeHumidity.ValueChanged += this.BIR_ValueChanged;
            WaterInTemperature.ValueChanged += this.BIR_ValueChanged;
            CalculationMethod.ItemChanged += this.CalculationMethod_ItemChanged;
            // A glycol type change goes through UpdateGlycolCombos(true), which clears the
            // percentage before applying the minimums.
            Glycol.ItemChanged += this.Glycols_ItemChanged;
            GlycolValue.ValueChanged += this.BIR_ValueChanged;

            // Set after Setup, because the humidity and water-mode visibility depend on the
            // restored options and method.
            RelativeHumidity.Visible = cb_SpraySystem.Checked || cb_OxyVap.Checked;
            WaterOutTemperature.Visible = CalculationMethod.SelectedIndex == 0;
            WaterFlow.Visible = CalculationMethod.SelectedIndex == 1;
        }

        /// <summary>
        /// Colours the speed slider by modulation band and shows the resulting rpm. This applies
        /// only to inverter fans.
        /// </summary>
        private void SpeedBar_ValueChanged(object sender, EventArgs e)
        {
            // The handler is also called directly by config_Changed, with SpeedBar as the sender
            // and empty arguments.
            var slider = sender as BasicSlider;
            // Without UnitData, or for a fixed-speed fan, the colour and note are left as they
            // were.
            if (UnitData != null && UnitData.Fans.isInverter)
            {
                Color barColor;
                string modulationNote;
                // Bands: below Item2 is low, below Item3 is medium, otherwise high.
                if (slider.Value < FanBounds.Item2)
                {
                    barColor = Color.OrangeRed;
                    modulationNote = valnoLio.Selection.Fans_LowModulation;
                }
                else if (slider.Value < FanBounds.Item3)
                {
                    barColor = Color.Gold;
                    modulationNote = valnoLio.Selection.Fans_MediumModulation;
                }
                else
                {
                    barColor = Color.LimeGreen;
                    modulationNote = valnoLio.Selection.Fans_HighModulation;
                }
                slider.BarColor = barColor;
                slider.NoteText = modulationNote;
                if (UnitData != null)
                {
                    // The rpm is scaled from allSpeeds[0] and never drops below the last entry.
                    // Example: 900 rpm at 50 % gives 450; with a last entry of 500 it shows 500.
                    var rpm = (int)(UnitData.Fans.allSpeeds[0].Speed * (slider.Value / 100d));
                    if (rpm < UnitData.Fans.allSpeeds[UnitData.Fans.allSpeeds.Length - 1].Speed)
                    {
                        rpm = UnitData.Fans.allSpeeds[UnitData.Fans.allSpeeds.Length - 1].Speed;
                    }
                    // The rpm is put in front of the band note, so the note reads the speed, a
                    // dash, then the band text.
                    slider.NoteText = $"{rpm} rpm - {slider.NoteText}";
                }

            }
        }

        /// <summary>
        /// Maps the changed combo to its cascade level, so that only the combos below it are
        /// rebuilt.
        /// </summary>
        private void configCombos_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // Example: changing the fan count gives level 2, which rebuilds fan families, speed
            // bounds and coil rows but keeps the diameter and count lists.
            int Level = 0;
            if (sender == cbo_FanDiameters) Level = 1;
            if (sender == cbo_FanNumbers) Level = 2;
            if (sender == cbo_FanFamilies) Level = 3;
            if (sender == cbo_CoilRows) Level = 4;
            // Level stays 0 only for an unknown sender, in which case no combo is rebuilt.
            if (Level > 0) this.UpdateTopCombos(Level);
            // config_Changed runs after the rebuild, so it reads the new first items of the lower
            // combos.
            config_Changed();
        }

        private void cbo_FinsType_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // Painted fins (index 1) are required with a spray system or OxyVap, so any other fin
            // choice is reverted while either option is on.
            if (cbo_FinsType.SelectedIndex != 1)
            {
                // config_Changed applies the same rule again whenever either option is on.
                if (cb_SpraySystem.Checked || cb_OxyVap.Checked)
                {
                    cbo_FinsType.SelectedIndex = 1;
                }
            }
            this.config_Changed();
        }

        private void cbo_InstallationType_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // Installation and AxiTop changes need no cascade rebuild, only a new UnitData and
            // fresh limits and prices.
            this.config_Changed();
        }

        private void cb_AxiTop_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
        {
            this.config_Changed();
        }

        /// <summary>
        /// Spray system and OxyVap are mutually exclusive. Turning one on clears the other.
        /// </summary>
        private void cb_SpraySystem_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
        {
            // Turning the spray system off leaves OxyVap as it is.
            if (cb_SpraySystem.Checked)
            {
                cb_OxyVap.Checked = false;
            }
            this.config_Changed();
        }

        private void cb_OxyVap_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
        {
            if (cb_OxyVap.Checked)
            {
                cb_SpraySystem.Checked = false;
            }
            this.config_Changed();
        }

        /// <summary>
        /// Keeps the rendered report at the panel width while the results are shown.
        /// </summary>
        private void Check_SizeChanged(object sender, EventArgs e)
        {
            // Both are null before the first calculation.
            if (show_results != null && winRender != null)
            {
                if (show_results.Visible)
                {
                    // Passes the container width so the rendered controls fit it.
                    winRender.ResizeControls(control_container.Width);
                }
            }
        }
        #endregion

        #region " Selection functions "
        /// <summary>
        /// Rebuilds the cascading combos below the given level: 0 for diameters, 1 for fan counts,
        /// 2 for fan families, 3 for speed bounds and coil rows, 4 for none. Each list holds only
        /// the catalogue rows that match the choices above it, and selects its first item.
        /// </summary>
        private void UpdateTopCombos(int level)
        {
            // cv holds the distinct integer values of one column for the current filter.
            int[] cv = null;

            // A nested call made while combos are being filled returns at once, leaving the outer
            // call to finish every level.
            if (isUpdatingTopCombox) return;
            isUpdatingTopCombox = true;

            if (units != null)
            {
                // Level 0 is only used by Setup. configCombos_ItemChanged passes levels 1 to 4.
                if (level < 1)
                {
                    // diametri
                    units.DefaultView.Sort = "FanSize ASC";
                    // Each filter repeats the family and every choice above it, and ToTable(true,
                    // column) keeps the distinct values in the view's sort order. Example: rows
                    // with FanSize 800, 630 and 800 give [630, 800].
                    units.DefaultView.RowFilter = "UnitFamily = '" + unit_code + "'";
                    cv = units.DefaultView.ToTable(true, new string[] { "FanSize" }).Rows.OfType<DataRow>().Select(k => Convert.ToInt32(k[0])).ToArray();
                    cbo_FanDiameters.Setup(cv.Select(i => i.ToString()).ToArray(), cv.Cast<object>().ToArray(), 0);
                }
                if (level < 2)
                {
                    // numero ventilatori
                    units.DefaultView.Sort = "FanNumber ASC";
                    units.DefaultView.RowFilter = "UnitFamily = '" + unit_code + "' AND FanSize = " + cbo_FanDiameters.SelectedValue?.ToString();
                    cv = units.DefaultView.ToTable(true, new string[] { "FanNumber" }).Rows.OfType<DataRow>().Select(k => Convert.ToInt32(k[0])).ToArray();
                    cbo_FanNumbers.Setup(cv.Select(i => i.ToString()).ToArray(), cv.Cast<object>().ToArray(), 0);
                }
                if (level < 3)
                {
                    // tipo ventilatori
                    units.DefaultView.Sort = "FanFamily ASC";
                    units.DefaultView.RowFilter = "UnitFamily = '" + unit_code + "' AND FanSize = " + cbo_FanDiameters.SelectedValue?.ToString() + " AND FanNumber = " + cbo_FanNumbers.SelectedValue?.ToString();
                    // Fan families are text and are read back as (string)SelectedValue, so they
                    // are not converted to int like the other columns.
                    cbo_FanFamilies.Setup(units.DefaultView.ToTable(true, new string[] { "FanFamily" }).Rows.OfType<DataRow>().Select(k => k[0].ToString()).ToArray(), 0);
                }
                // Speed bounds depend on fan family and diameter, so they are reloaded whenever
                // either can have changed.
                if(level < 4)
                {
                    // Item1 becomes the slider minimum. Item2 and Item3 are read later, by the
                    // slider bands and by the low-modulation alert in the report.
                    FanBounds = Aldenex.RCDCSelector.Loaders.LoadFanSpeeds((string)cbo_FanFamilies.SelectedValue, (int)cbo_FanDiameters.SelectedValue);
                    this.SpeedBar.MinimumValue = FanBounds.Item1;
                }
                if (level < 4)
                {
                    // Serie scambiante
                    units.DefaultView.Sort = "CoilRows ASC";
                    units.DefaultView.RowFilter = "UnitFamily = '" + unit_code + "' AND FanSize = " + cbo_FanDiameters.SelectedValue?.ToString() + " AND FanNumber = " + cbo_FanNumbers.SelectedValue?.ToString() + " AND FanFamily = '" + cbo_FanFamilies.SelectedValue?.ToString() + "'";
                    cv = units.DefaultView.ToTable(true, new string[] { "CoilRows" }).Rows.OfType<DataRow>().Select(k => Convert.ToInt32(k[0])).ToArray();
                    // Each lower combo selects its first item, so a change higher up always resets
                    // the choices beneath it to the first, smallest value.
                    cbo_CoilRows.Setup(cv.Select(i => i.ToString()).ToArray(), cv.Cast<object>().ToArray(), 0);
                }
                // Meccanica
                units.DefaultView.RowFilter = "UnitFamily = '" + unit_code + "' AND FanSize = " + cbo_FanDiameters.SelectedValue?.ToString() + " AND FanNumber = " + cbo_FanNumbers.SelectedValue?.ToString() + " AND FanFamily = '" + cbo_FanFamilies.SelectedValue?.ToString() + "' AND CoilRows = " + cbo_CoilRows.SelectedValue?.ToString() + " AND installation = 1";
                // Disables installation when no catalogue row for the chosen configuration has
                // installation = 1. config_Changed sets Enabled again from the calculator
                // afterwards.
                cbo_InstallationType.Enabled = units.DefaultView.Count > 0;
            }
            isUpdatingTopCombox = false;
        }

        /// <summary>
        /// Rebuilds UnitData from the current configuration and refreshes the feeders, speed bar,
        /// prices and option availability. It returns silently until every configuration combo has
        /// a value.
        /// </summary>
        private void config_Changed()
        {
            // The three values are parsed from the diameter, fan-count and coil-row combos. Any
            // missing or non-numeric selection returns before UnitData is touched.
            int Dim = 0, Ventilatori = 0, Rango = 0;

            // Dim
            if (cbo_FanDiameters.SelectedValue == null || !int.TryParse(cbo_FanDiameters.SelectedValue.ToString(), out Dim)) return;
            // Ventilatori
            if (cbo_FanNumbers.SelectedValue == null || !int.TryParse(cbo_FanNumbers.SelectedValue.ToString(), out Ventilatori)) return;
            // Serpentino RC
            if (cbo_CoilRows.SelectedValue == null || !int.TryParse(cbo_CoilRows.SelectedValue.ToString(), out Rango)) return;
            // Meccanica
            if (cbo_InstallationType.SelectedIndex == -1) return;

            // Without a calculator UnitData is cleared, so the slider handler and later steps find
            // no data.
            if (uCalc == null)
            {
                this.UnitData = null;
                return;
            }

            int feeder_save = 0;
            // Keeps the previous feeder choice when it is still among the feeders available for
            // the new configuration.
            if (cbo_CircuitFeeders.SelectedIndex != -1) feeder_save = int.Parse(cbo_CircuitFeeders.SelectedValue.ToString());
            int[] feeder = uCalc.AvailableFeeders(Dim, Ventilatori, Rango);
            cbo_CircuitFeeders.Setup(feeder.Select(o => o.ToString()).ToArray(), feeder.Cast<object>().ToArray(), feeder_save);

            // A new selection gets its UnitData only once every configuration combo has a value.
            if (UnitData == null) UnitData = new sRCDC();
            // Controls are copied into UnitData before LoadValues, because LoadValues works from
            // those values.
            SetOperatingData();
            UnitData.LoadValues();

            // Visibility follows the fan data just loaded. The handler is then run by hand to
            // refresh the colour and rpm for the new fan.
            SpeedBar.Visible = UnitData.Fans.isInverter;
            if (UnitData.Fans.isInverter)
            {
                this.SpeedBar_ValueChanged(SpeedBar, EventArgs.Empty);
            }

            // The panel title shows the commercial code computed by LoadValues.
            Title = UnitData.CommercialCode;

            UpdatePrices();

            // Option availability depends only on the diameter. A disabled toggle keeps its
            // checked state, which SetOperatingData still copies.
            cb_AxiTop.Enabled = uCalc.HasAxiTop(Dim);
            cb_SpraySystem.Enabled = uCalc.HasSpraySystem(Dim);
            cb_OxyVap.Enabled = uCalc.HasOxyVap(Dim);
            cbo_InstallationType.Enabled = uCalc != null && uCalc.IsVerticallyInstallable(Dim, Ventilatori); // Si può installare verticalmente?
            // When vertical installation is not possible, the installation type is reset to the
            // first option.
            if (!cbo_InstallationType.Enabled) cbo_InstallationType.SelectedIndex = 0; // Se no, reset a CAVA

            // The calculator may raise the minimum air temperatures stored in UnitData for this
            // unit.
            uCalc.SetMinimumAirTemperature(ref UnitData);
            uCalc.SetMinimumLowAirTemperature(ref UnitData);

            // Painted fins are forced here as well as in the fins handler, so turning either
            // option on also switches the fins.
            if (cb_SpraySystem.Checked || cb_OxyVap.Checked)
            {
                cbo_FinsType.SelectedIndex = 1;
                // Humidity is only asked for with a spray system or OxyVap.
                RelativeHumidity.Visible = true;
            }
            else
            {
                RelativeHumidity.Visible = false;
            }
        }

        /// <summary>
        /// Rewrites the price grid: one "unit" row and one row per accessory with a non-zero
        /// quantity. CleanOrphans removes rows for accessories that are no longer selected.
        /// </summary>
        private void UpdatePrices()
        {
            UnitPriceGrid.IsPartial = false;
            // A zero rate marks the unit row through the last argument.
            UnitPriceGrid.Row("unit", UnitData.CommercialCode, 1, 1, false, false, UnitData.Rate, 0d, UnitData.Rate == 0d);
            // Only accessories with a non-zero quantity get a row. CleanOrphans receives the same
            // set of codes below.
            foreach (var el in UnitData.Accessories.Where(o => o.quantity != 0))
            {
                // The accessory name comes from AccexDescriptions, which Setup loaded in the
                // application language.
                UnitPriceGrid.Row(el.code, Aldenex.RCDCSelector.Calculator.AccexDescriptions[el.code], el.quantity, el.quantity, false, false, el.rate, 0d);
            }
            UnitPriceGrid.CleanOrphans(UnitData.Accessories.Where(o => o.quantity != 0).Select(x => x.code).ToArray());
        }

        /// <summary>
        /// Ctrl+L opens the quick price dialog while the price grid is visible. The key is consumed
        /// even if the dialog is cancelled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Example: Ctrl+L while the price grid is hidden falls through to the base class.
            if (UnitPriceGrid.Visible && keyData == (Keys.L | Keys.Control))
            {
                // The dialog starts from the grid's current multiplier and currency, and only OK
                // applies its result.
                var fp = new FastPrice(UnitPriceGrid.Multiplier, UnitPriceGrid.Currency);
                if (fp.ShowDialog(this) == DialogResult.OK)
                {
                    this.UnitPriceGrid.UpdateInfo(fp.Multiplier, fp.Currency);
                }
                return true;
            }
            else
            {
                return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        /// <summary>
        /// Shared handler for this panel's buttons and the results panel's buttons. Every button
        /// except Calculate returns before the calculation part.
        /// </summary>
        private void BottomButtons_Click(object sender, ButtonsArgs e)
        {
            // sender is the panel that raised the click, this one or the results panel.
            Control CtRaise = (Control)sender;

            // Ignores clicks on disabled buttons, such as a second Calculate click while one is
            // still running.
            if (!CtRaise.Enabled)
            {
                return;
            }

            // Branches that act fully here set e.handled. ShowDocumentation and Print only fill
            // e.Data, and SuperUser sets nothing.
            if (e.FiredButton == BottomButtons.SaveToDisk)
            {
                e.handled = true;
                SaveFileDialog SD = new SaveFileDialog();
                // "/" is not allowed in file names, so it is replaced with "-".
                SD.FileName = UnitData.CommercialCode.Replace("/", "-");
                SD.DefaultExt = "pdf";
                SD.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf|Microsoft Excel (*.xlsx)|*.xlsx";

                if (SD.ShowDialog(this) == DialogResult.OK)
                {
                    // The wait cursor covers the export, which writes the last rendered
                    // result_document in the format chosen by FilterIndex.
                    this.Cursor = Cursors.WaitCursor;
                    // FilterIndex is 1-based and follows the order of the Filter string above.
                    switch (SD.FilterIndex)
                    {
                        case 1: Common.SavePDF(SD.FileName, UnitData.CommercialCode, result_document); break;
                        case 2: Common.SaveRTF(SD.FileName, UnitData.CommercialCode, result_document); break;
                        case 3: Common.SaveXLS(SD.FileName, UnitData.CommercialCode, result_document); break;
                    }
                    this.Cursor = Cursors.Default;
                }
            }
            else if (e.FiredButton == BottomButtons.exportDWG)
            {
                e.handled = true;
                // The drawing image is saved under the drawing's file name in the temp folder and
                // then opened with Process.Start.
                string p = Path.Combine(Path.GetTempPath(), UnitData.Dimensions.DrawingName);
                Generic.GetImage(Generic.ImageSource.DrawingPath, Path.GetFileNameWithoutExtension(UnitData.Dimensions.DrawingName)).Save(p);
                Process.Start(p);
            }
            else if (e.FiredButton == BottomButtons.SendViaMail)
            {
                e.handled = true;
                Common.SendViaMail(UnitData.CommercialCode, result_document);
            }
            else if (e.FiredButton == BottomButtons.CloudUpload)
            {
                e.handled = true;

                // Login is checked before the confirmation question, and either refusal returns
                // without uploading.
                if (!MySession.Current.User.isLogged)
                {
                    MessageBox.Show(this, valnoLio.LocMain.Cloud_NotLogged, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                if (MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveTo, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }

                int ris = UploadToCloud();
                // UploadToCloud returns -1 on any failure.
                if (ris != -1)
                {
                    MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveOk, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Question);
                }
                else
                {
                    MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveError, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (e.FiredButton == BottomButtons.SuperUser)
            {
                // The three super-user fields follow the SuperUser button state.
                SU_FinsSpacing.Visible = this.BottomButtonState(BottomButtons.SuperUser);
                SU_Kair.Visible = this.BottomButtonState(BottomButtons.SuperUser);
                SU_Feeders.Visible = this.BottomButtonState(BottomButtons.SuperUser);

                // Super-user mode shows the calculated fin spacing and Kair as the starting values
                // for overriding them.
                if (SU_FinsSpacing.Visible && SU_Kair.Visible)
                {
                    // The values come from the last LoadValues, so they reflect the configuration
                    // at that time.
                    SU_FinsSpacing.InputValue = UnitData.Exchangers.finsSpacing;
                    SU_Kair.InputValue = UnitData.Fans.Kair;
                }
            }
            else if (e.FiredButton == BottomButtons.CopyToClipboard)
            {
                e.handled = true;
                // SaveRTF called without a file name returns the RTF text, which is used directly
                // for the clipboard.
                string fileData = Common.SaveRTF(UnitData.CommercialCode, result_document);

                // A RichTextBox turns the RTF into plain text, so the clipboard holds both formats
                // for paste targets that do not accept RTF.
                RichTextBox txt = new RichTextBox();
                txt.Rtf = fileData;

                DataObject CBObject = new DataObject();
                CBObject.SetText(fileData, TextDataFormat.Rtf);
                CBObject.SetText(txt.Text, TextDataFormat.Text);

                Clipboard.SetDataObject(CBObject);
            }
            else if (e.FiredButton == BottomButtons.ShowDocumentation)
            {
                // e.Data carries the unit code and the tab caption for whoever handles the
                // documentation request.
                e.Data = new string[] { unit_code, Common.FindControl<TabPage>(this).Text };
            }
            else if (e.FiredButton == BottomButtons.Print)
            {
                // The PDF is written to memory and handed back through e.Data only when SavePDF
                // succeeds. Otherwise e.Data is left unchanged.
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                if (Common.SavePDF(ms, false, UnitData.CommercialCode, result_document))
                {
                    e.Data = ms;
                }
            }
            else if (e.FiredButton == BottomButtons.ChangeMeasureSystem)
            {
                e.handled = true;
                // A null e.Data is ignored; otherwise it carries the chosen MeasureSystems value.
                if (e.Data != null)
                {
                    // Choosing the system already in use does nothing, which avoids converting
                    // lengths twice.
                    if (mSystem == Generic.MeasureSystems.International && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.International)
                    {
                        return;
                    }
                    if (mSystem == Generic.MeasureSystems.Imperial && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.Imperial)
                    {
                        return;
                    }
                    if (mSystem == Generic.MeasureSystems.UserDefined && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.UserDefined)
                    {
                        return;
                    }
                    // Example: International to Imperial passes the three checks, and
                    // UpdateMeasureSystem converts the lengths. Aldenex is not among the checks,
                    // so it is applied even when already in use.
                    mSystem = (Generic.MeasureSystems)e.Data;
                    UpdateMeasureSystem();
                }
            }
            else if (e.FiredButton == BottomButtons.Accessories)
            {
                e.handled = true;
                // The dialog is modal, so the prices are refreshed only after it closes.
                var f2 = new Accessories_RCDC();
                // The dialog edits the accessory quantities in UnitData, and the prices are
                // refreshed afterwards.
                f2.FillList(ref UnitData);
                f2.ShowDialog(this);
                this.UpdatePrices();
            }
            else if (e.FiredButton == BottomButtons.ChangeApplicationLanguage)
            {
                e.handled = true;
                if (e.Data != null)
                {
                    // Choosing the application's own language resets current_language to null, the
                    // default for the report.
                    if (e.Data.ToString() == (string)MySession.Current.oLang.Application)
                    {
                        current_language = null;
                    }
                    else
                    {
                        current_language = (string)e.Data;
                    }

                    // The report is rebuilt in the new language. Before the first calculation
                    // buildResults returns without doing anything.
                    buildResults();
                }
            }

            if (e.FiredButton != BottomButtons.Calculate)
            {
                return;
            }

            // check for errors
            if (!BottomButtonState(BottomButtons.SuperUser))
            {
                // Only visible inputs count, so an error in a hidden field, such as WaterFlow in
                // outlet mode, does not block the calculation.
                if (control_container.Controls.OfType<BasicInputRow>().Where(o => o.HasError && o.Visible).Count() > 0)
                {
                    MessageBox.Show(this.FindForm(), valnoLio.LocMain.Selection_MaskErrors, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // The clicked button stays disabled while the calculation runs and is enabled again on
            // both exits below.
            CtRaise.Enabled = false;
            e.handled = true;

            this.Cursor = Cursors.WaitCursor;
            // Controls are copied and values reloaded before the check, so VerifyUnit sees the
            // current inputs.
            SetOperatingData();
            UnitData.LoadValues();

            // A failed check stops the calculation, except in super-user mode, where the report is
            // built anyway and its errors are listed in it.
            if (!uCalc.VerifyUnit(ref UnitData))
            {
                if (!BottomButtonState(BottomButtons.SuperUser))
                {
                    this.Cursor = Cursors.Default;
                    MessageBox.Show(this.FindForm(), valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, Common.GetErrorText(UnitData.Messages, null, false).ToArray()), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    CtRaise.Enabled = true;
                    return;
                }
            }

            // show the window and let the user know the calculation is complete
            this.show_results = new BackPanel();
            this.show_results.Title = UnitData.CommercialCode;
            // The results panel always offers print, save, drawing, clipboard and fullscreen.
            // Cloud, measure and documentation depend on features.
            this.show_results.ShowButtons = BottomButtons.Print | BottomButtons.SaveToDisk | BottomButtons.exportDWG | BottomButtons.CopyToClipboard | BottomButtons.Fullscreen;
            if (AppFeatures.ShowCloud)
            {
                this.show_results.ShowButtons = this.show_results.ShowButtons | BottomButtons.CloudUpload;
            }
            if (AppFeatures.ShowMeasures)
            {
                this.show_results.ShowButtons = this.show_results.ShowButtons | BottomButtons.ChangeMeasureSystem;
            }
            // Documentation is offered only if this panel's button is enabled, which InitCheck
            // ties to the family having documents.
            if (BottomButtonEnable(BottomButtons.ShowDocumentation) && AppFeatures.ShowDocumentation)
            {
                this.show_results.ShowButtons = this.show_results.ShowButtons | BottomButtons.ShowDocumentation;
            }
            // Because the same handler serves the results panel, its save and print buttons act on
            // this panel's UnitData and report.
            this.show_results.ClickedButton += this.BottomButtons_Click;
            this.show_results.ClosingPanel += this.ClosingResults;
            this.show_results.Tag = this;

            // Each new result starts in the application language.
            this.current_language = null;

            buildResults();

            this.Cursor = Cursors.Default;
            // The results panel is shown in this panel's parent container.
            this.show_results.Show(this.Parent);

            CtRaise.Enabled = true;
        }

        /// <summary>
        /// Disposes the report's browser control when the results panel closes. A missing or
        /// different control is ignored.
        /// </summary>
        private void ClosingResults(object sender, EventArgs e)
        {
            try
            {
                ((WebBrowser)this.show_results.control_container.Controls[0]).Dispose();
            }
            catch
            {
                // just don't care
            }
        }

        /// <summary>
        /// Serializes the selection as [form options, unit data], the same pair the
        /// List&lt;JToken&gt; constructor reads back. The option fields must stay in step with the
        /// parser in OnLoad.
        /// </summary>
        private string SaveSelectionData()
        {
            // Version 2 matches the versions OnLoad accepts. measure_system is an enum, which JSON
            // writes as its number, and OnLoad casts it back with (int).
            JObject main = new JObject(
                new JProperty("version", 2),
                new JProperty("selName", this.Name),
                new JProperty("unitCode", unit_code),                                       // Aldenex unit code
                new JProperty("comCode", UnitData.CommercialCode),                          // Aldenex commercial code
                new JProperty("unitCatalog", Generic.CountryInfo.Catalog),                  // catalogo cui appartiene
                new JProperty("unitType", Generic.GetSubType(unit_code)),                   // tipo di unità rif. Aggiornamento prezzi
                new JProperty("button_compact", this.BottomButtonState(BottomButtons.CompactOutput)),
                new JProperty("measure_system", this.mSystem)
            );
            // button_superuser is written only when true, and OnLoad checks only that it is
            // present.
            if (this.BottomButtonState(BottomButtons.SuperUser))
            {
                main.Add(new JProperty("button_superuser", true));
            }
            // Prices are saved only while the grid is visible. Each row keeps all six grid fields,
            // and OnLoad reads elements 0 to 4.
            if (UnitPriceGrid.Visible)
            {
                JProperty jp_prices = new JProperty(
                    "prices",
                    new JObject(
                    new JProperty("multiplier", UnitPriceGrid.Multiplier),
                    new JProperty("currency", UnitPriceGrid.Currency),
                    new JProperty("is_partial", UnitPriceGrid.IsPartial),
                    new JProperty("rows", new JArray(UnitPriceGrid.GetItems().Select(c => new JArray(new JValue(c.Item1), new JValue(c.Item2), new JValue(c.Item3), new JValue(c.Item4), new JValue(c.Item5), new JValue(c.Item6)))))));
                main.Add(jp_prices);
            }

            // Goes through JObject so the unit data is stored as a JSON object rather than an
            // escaped string.
            JObject jd = JObject.Parse(JsonConvert.SerializeObject(UnitData));
            return JsonConvert.SerializeObject(new List<JToken> { main, jd });
        }

        /// <summary>
        /// Uploads the selection to the user's cloud account. It returns the service result, or -1
        /// on any exception.
        /// </summary>
        private int UploadToCloud()
        {
            // uploads the current selection to the user magellano cloud account
            int result = -1;
            try
            {
                // Arguments are, in order: credentials, product version, subtype, unit code,
                // catalogue, commercial code, description and the serialized selection.
                magCloud CS = new magCloud();
                result = CS.AddSelection(
                    MySession.Current.User.Email,
                    Generic.EncryptString(MySession.Current.User.Password, Generic.Fmt_3d(-1.0, null)),
                    Common.ApplicationInfo.ProductFullVersion,
                    Generic.GetSubType(unit_code),
                    unit_code,
                    Generic.CountryInfo.Catalog,
                    UnitData.CommercialCode, 
                    UnitData.Description,
                    SaveSelectionData()
                );
            }
            catch (Exception ex)
            {
                // Only the message is logged. The caller shows its generic error for the -1
                // result.
                Logger.WriteLine($"Check_DC -> Saving to Cloud: {ex.Message}", true);
                return -1;
            }
            return result;
        }


        /// <summary>
        /// Opens a copy of this selection in a new tab of the first TabControlExtra on the form.
        /// </summary>
        public void Clone()
        {
            TabPage myPage = new TabPage();
            TradeWright.UI.Forms.TabControlExtra threeSection = null;

            // Only the form's direct children are searched, and the first TabControlExtra found is
            // used.
            foreach (Control c in this.FindForm().Controls) if (c is TradeWright.UI.Forms.TabControlExtra) { threeSection = (TradeWright.UI.Forms.TabControlExtra)c; break; }

            // The current control values are copied into UnitData before it is cloned.
            this.SetOperatingData();
            // The constructor given oldData clones it, so the two tabs edit separate data.
            sRCDC oldData = this.UnitData;

            myPage.Text = valnoLio.LocMain.SelLabel;
            myPage.Tag = "selection";
            myPage.BackColor = Color.White;
            myPage.AutoScroll = true;
            myPage.AutoScrollMargin = new Size(20, 20);
            myPage.Padding = new Padding(20);
            // The tab is added and selected before the new panel is shown in it.
            threeSection.TabPages.Add(myPage);
            threeSection.SelectedTab = myPage;

            Check_DC CDC = new Check_DC(oldData);
            // config_Changed in the new panel later sets Title to the commercial code once its
            // configuration is complete.
            CDC.Title = this.UnitFullName;

            CDC.Show(myPage);
        }
        #endregion

        #region " Valori "
        /// <summary>
        /// Sets the value, minimum, maximum and unit of each input. Lengths follow the current
        /// length system, and air and water limits come from the calculator.
        /// </summary>
        private void FillUpData()
        {
            // In the imperial branch MIN carries the default, MED the minimum and MAX the maximum,
            // matching the metric call (10, 1, 99).
            double MIN, MED, MAX;
            // profondità metodo rumorosità
            if (mSystem_converter.IsMetricLength())
            {
                BoxMethod.Setup(10, 1, 99, Common.Usymb[(int)Generic.Units.Type.Distance]);
            }
            else
            {
                // Imperial setup converts the 10 m default, and the 1 and 99 bounds, to feet.
                Unit U_Meter = Generic.ConvertTo(10, Unit.Length.Meter, Unit.Length.Foot);
                MIN = U_Meter.Value;
                MED = U_Meter.Convert(1.0, (int)Unit.Length.Foot).Value;
                MAX = U_Meter.Convert(99.0, (int)Unit.Length.Foot).Value;
                BoxMethod.Setup(MIN, MED, MAX, U_Meter.UnitSymbol);
            }
            // temperatura esterna
            AirTemperature.Setup(uCalc.AIR, uCalc.AIR_MIN, uCalc.AIR_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
            // Low air temperature uses the same temperature unit as the design air temperature,
            // with its own calculator default and limits.
            LowAirTemperature.Setup(uCalc.LOWAIR, uCalc.LOWAIR_MIN, uCalc.LOWAIR_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
            // altitudine positiva
            if (mSystem_converter.IsMetricLength())
            {
                HeightASL.Setup(0, 0, 3000, Common.Usymb[(int)Generic.Units.Type.Distance]);
            }
            else
            {
                // Roughly the same altitude limit in feet as the 3000 m metric limit.
                HeightASL.Setup(0, 0, 9900, Common.Usymb[(int)Generic.Units.Type.Distance_FT]);
            }
            // umidità interna
            RelativeHumidity.Setup(uCalc.HUMIDITY, uCalc.HUMIDITY_MIN, uCalc.HUMIDITY_MAX, Common.Usymb[(int)Generic.Units.Type.RelativeHumidity]);
            // temperatura entrata acqua
            WaterInTemperature.Setup(uCalc.WATER_IN, uCalc.WATER_IN_MIN, uCalc.WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            // temperatura uscita acqua
            WaterOutTemperature.Setup(uCalc.WATER_OUT, uCalc.WATER_OUT_MIN, uCalc.WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
            // portata acqua
            WaterFlow.Setup(0, 0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
            // Glicole
            GlycolValue.Tag = false;
            // Tag false marks the glycol value as automatic, and UpdateGlycolCombos flips it when
            // the user types a value. The default is 30 %, within 0 to 55 %.
            GlycolValue.Setup(30, 0, 55, "%");

            // Super User
            SU_FinsSpacing.ForceDecimals = 1;
            // Fin spacing defaults to 2.1 mm within 1.6 to 4.2, shown with one decimal.
            // SetOperatingData reads its RoundedValue.
            SU_FinsSpacing.Setup(2.1, 1.6, 4.2, Common.Usymb[(int)Generic.Units.Type.Distance_mm]);

            SU_Kair.ForceDecimals = 2;
            // Kair defaults to 1.00 within 0.5 to 2, shown with two decimals.
            SU_Kair.Setup(1d, 0.5, 2, Common.Usymb[(int)Generic.Units.Type.Adimensional]);

            // Feeder override from 0 to 300. 0 is also the value written when super-user mode is
            // off.
            SU_Feeders.Setup(0, 0, 300, Common.Usymb[(int)Generic.Units.Type.Adimensional]);
        }

        /// <summary>
        /// Applies mSystem to the converter and the inputs. Length inputs are converted only when
        /// metric and imperial length actually switch. The report is then rebuilt.
        /// </summary>
        private void UpdateMeasureSystem()
        {
            bool wasMetric = mSystem_converter.IsMetricLength();
            Unit uconv;
            switch (mSystem)
            {
                // Aldenex, Imperial and International change the converter object itself, while
                // UserDefined swaps in the session's user system.
                case Generic.MeasureSystems.Aldenex:
                    mSystem_converter.SetAldenexSystem();
                    break;
                case Generic.MeasureSystems.UserDefined:
                    mSystem_converter = MySession.Current.UserSystem;
                    break;
                case Generic.MeasureSystems.Imperial:
                    mSystem_converter.SetImperialSystem();
                    break;
                case Generic.MeasureSystems.International:
                    mSystem_converter.SetInternationalSystem();
                    break;
                default:
                    // An unknown system leaves everything unchanged and skips the rebuild.
                    return;
            }
            // Reached from Setup and from the measure button, both after uCalc has been created.
            uCalc.MeasureSystem = mSystem;
            AirTemperature.MeasureSystem = mSystem;
            LowAirTemperature.MeasureSystem = mSystem;
            WaterInTemperature.MeasureSystem = mSystem;
            WaterOutTemperature.MeasureSystem = mSystem;
            // Temperature and flow inputs get the system itself, while lengths are converted by
            // hand below.
            WaterFlow.MeasureSystem = mSystem;

            // wasMetric is read before the switch, so the stored lengths are converted once, from
            // the old unit to the new one.
            if (wasMetric != mSystem_converter.IsMetricLength())
            {
                if (mSystem_converter.IsMetricLength())
                {
                    // metrico
                    uconv = Generic.ConvertTo(BoxMethod.InputValue.Value, Unit.Length.Foot, Unit.Length.Meter);
                    // Example: a distance of 32.8 ft becomes about 10 m, and the input is set up
                    // again with the metric symbol.
                    this.BoxMethod.Setup(uconv.Value, 0d, 99d, Common.Usymb[(int)Generic.Units.Type.Distance]);
                    uconv = Generic.ConvertTo(HeightASL.InputValue.Value, Unit.Length.Foot, Unit.Length.Meter);
                    this.HeightASL.Setup(uconv.Value, 0d, 3000d, Common.Usymb[(int)Generic.Units.Type.Distance]);
                }
                else
                {
                    // imperial
                    uconv = Generic.ConvertTo(BoxMethod.InputValue.Value, Unit.Length.Meter, Unit.Length.Foot);
                    this.BoxMethod.Setup(uconv.Value, 0d, 99d, Common.Usymb[(int)Generic.Units.Type.Distance_FT]);
                    // Example: an altitude of 1000 m becomes about 3281 ft.
                    uconv = Generic.ConvertTo(HeightASL.InputValue.Value, Unit.Length.Meter, Unit.Length.Foot);
                    this.HeightASL.Setup(uconv.Value, 0d, 9900d, Common.Usymb[(int)Generic.Units.Type.Distance_FT]);
                }
            }

            // The open report follows the new system. Before the first calculation this call does
            // nothing.
            buildResults();
        }

        /// <summary>
        /// Rebuilds the report and replaces the browser control in the results panel. It does
        /// nothing before the first calculation.
        /// </summary>
        private void buildResults()
        {
            // unit data
            if (this.show_results == null)
            {
                return;
            }

            // A fresh document each time, so nothing from the previous build remains.
            result_document = new PageDocument.Document();

            // The CompactOutput button state chooses the compact layout.
            this.BuildDocument(this.result_document, this.BottomButtonState(BottomButtons.CompactOutput));

            // render document
            winRender = new PageDocument.Renderers.WinFormRenderer2();
            // Render returns the control shown in the results panel, which the code below treats
            // as a WebBrowser.
            var html = winRender.Render(result_document);
            html.Dock = DockStyle.Fill;

            // get previous control
            WebBrowser old_ctrl = null; if (show_results.control_container.Controls.Count > 0) old_ctrl = ((WebBrowser)this.show_results.control_container.Controls[0]);
            // clear container
            this.show_results.Clear();
            // release previous control
            if (old_ctrl != null) old_ctrl.Dispose();
            // show new control
            this.show_results.Add(html);
            // resize html for fit
            winRender.ResizeControls(0);

            // Debug option: writes the rendered HTML to the desktop.
            if (MySession.Current.forceHTML)
            {
                // Reads the HTML back from the new browser control and writes it with the
                // document's own encoding.
                WebBrowser wb = (WebBrowser)this.show_results.control_container.Controls[0];
                File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                                  "goofy.html"), wb.Document.Body.Parent.OuterHtml, Encoding.GetEncoding(wb.Document.Encoding));
            }
        }

        /// <summary>
        /// Only the glycol type combo passes true, which clears the current percentage before the
        /// minimums are applied.
        /// </summary>
        private void Glycols_ItemChanged(object sender, BasicComboRow.SelectedItem e) => this.UpdateGlycolCombos(true);

        /// <summary>
        /// Keeps the minimum air temperature at or below the design air temperature, then rechecks
        /// the glycol minimum. With the spray system on, the air temperature and humidity also
        /// affect the unit, so it is recalculated.
        /// </summary>
        private void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
        {
            if (sender is BasicInputRow)
            {
                if (sender == AirTemperature)
                {
                    // Both values must be present before they are compared. Example: air 5 with
                    // low air 10 sets low air to 5.
                    if (AirTemperature.InputValue < LowAirTemperature.InputValue && AirTemperature.InputValue.HasValue && LowAirTemperature.InputValue.HasValue)
                    {
                        LowAirTemperature.InputValue = AirTemperature.InputValue;
                    }
                }
                if (sender == LowAirTemperature)
                {
                    // A low air temperature above the design value is pulled back down to it.
                    if (LowAirTemperature.InputValue > AirTemperature.InputValue && LowAirTemperature.InputValue.HasValue && AirTemperature.InputValue.HasValue)
                    {
                        LowAirTemperature.InputValue = AirTemperature.InputValue;
                    }
                }
                if (sender == GlycolValue)
                {
                    // Marks the change as manual, so UpdateGlycolCombos treats the value as
                    // user-set unless it equals the air minimum.
                    WarningManualGlycol = true;
                }

                // Every input change rechecks glycol, because the low air and water inlet
                // temperatures both set its minimum.
                this.UpdateGlycolCombos();

                // Only the spray system reacts to air temperature and humidity with a
                // recalculation; OxyVap does not here.
                if (cb_SpraySystem.Checked)
                {
                    if (sender == AirTemperature || sender == RelativeHumidity)
                    {
                        this.config_Changed();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the glycol percentage at or above the minimum for the water inlet temperature.
        /// Below the minimum for the low air temperature, it is raised automatically unless the
        /// user set it, in which case only a warning is kept. The note shows whichever minimum
        /// applies.
        /// </summary>
        private void UpdateGlycolCombos(bool resetValue = false)
        {
            double MinWater = 0, MinAir = 0;
            glycolData.GlycolType gly_ty = glycolData.GlycolType.Ethylene;

            if (Glycol.SelectedIndex == 1) gly_ty = glycolData.GlycolType.Propylene;
            // Changing the glycol type clears the value and manual flag, so it is recomputed from
            // zero.
            if (resetValue)
            {
                GlycolValue.Tag = false;
                GlycolValue.InputValue = 0;
            }

            // MinAir comes from the low air temperature, not the design air temperature.
            MinAir = glycolData.GetMinimumGlycolByAir((double)LowAirTemperature.InputValue, gly_ty);
            if (WarningManualGlycol)
            {
                // A manual value equal to the air minimum is treated as automatic again.
                if (GlycolValue.InputValue == MinAir) GlycolValue.Tag = false; else GlycolValue.Tag = true;
            }
            // Tag true means a user-set value. It is not raised to MinAir; WarningAirGlycolValue
            // keeps MinAir for the note and the report. Example: user 10 % with MinAir 25 % keeps
            // 10 % and warns about 25 %.
            if ((bool)GlycolValue.Tag)
            {
                if (GlycolValue.InputValue < MinAir)
                {
                    WarningAirGlycolValue = (int)MinAir;
                    GlycolValue.InputValue = Math.Min((double)GlycolValue.InputValue, MinAir);
                }
            }
            else
            {
                // In automatic mode the value is lifted to MinAir, and a higher value is left
                // alone. Example: 0 % with MinAir 25 % becomes 25 %.
                if (MinAir > 0d)
                {
                    if (GlycolValue.InputValue < MinAir) GlycolValue.InputValue = MinAir;
                }
            }

            MinWater = glycolData.GetMinimumGlycolByWater((double)WaterInTemperature.InputValue, gly_ty);

            // The water minimum is always applied, even over a manual value. Example: user 10 %,
            // water minimum 20 % gives 20 %.
            GlycolValue.InputValue = Math.Max((double)GlycolValue.InputValue, MinWater);
            if (MinWater > 0d)
            {
                // Note priority is the water minimum first, then the air warning, then the air
                // minimum, and otherwise no note.
                GlycolValue.TextNote = string.Format(valnoLio.Selection.MinimumGlycolPercentage, MinWater);
                // The water-minimum note replaces the air warning, and the warning is also dropped
                // from the report.
                WarningAirGlycolValue = 0;
            }
            else if (MinAir > 0d)
            {
                GlycolValue.TextNote = string.Format(valnoLio.Selection.ChangeAirGlycol, MinAir);
                if (WarningAirGlycolValue > 0) GlycolValue.TextNote = string.Format(valnoLio.Selection.alert_MinAirGlycolValue, WarningAirGlycolValue);
            }
            else
            {
                GlycolValue.TextNote = null;
            }
            // The manual flag lasts for one pass only, so changes to other inputs do not
            // reclassify the value.
            WarningManualGlycol = false;
        }

        private void CalculationMethod_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // Shows only the input for the chosen method. The hidden one is then skipped by the
            // error check at Calculate.
            WaterOutTemperature.Visible = CalculationMethod.SelectedIndex == 0;
            WaterFlow.Visible = CalculationMethod.SelectedIndex == 1;
        }

        /// <summary>
        /// Combo captions for the report in the report language. The names must match the designer
        /// control names.
        /// </summary>
        private string GetConfigCaptionLocalization(string configComboName)
        {
            // Keys come from two resource managers. An unknown control name gives an empty caption
            // in the report.
            switch (configComboName)
            {
                case "cbo_FanDiameters":
                    return Common.ResX(Generic.ResourceManagers.Page, "Diameter", current_language);
                case "cbo_FanNumbers":
                    return Common.ResX(Generic.ResourceManagers.Tip, "FanNumber", current_language);
                case "cbo_FanFamilies":
                    return Common.ResX(Generic.ResourceManagers.Tip, "FanType", current_language);
                case "cbo_CoilRows":
                    return Common.ResX(Generic.ResourceManagers.Tip, "CoilRows", current_language);
                case "cbo_FinsType":
                    return Common.ResX(Generic.ResourceManagers.Tip, "FinsType", current_language);
                case "cbo_InstallationType":
                    return Common.ResX(Generic.ResourceManagers.Page, "InstallationType", current_language);
                default:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Combo values for the report. Fin type and installation use localized resource keys
        /// numbered from 1, and the other combos print their displayed item.
        /// </summary>
        private string GetConfigValueLocalization(string configComboName, int index)
        {
            switch (configComboName)
            {
                case "cbo_FinsType":
                    // Example: index 0 reads the key FinsType_1.
                    return Common.ResX(Generic.ResourceManagers.Tip, $"FinsType_{(index + 1).ToString()}", current_language);
                case "cbo_InstallationType":
                    return Common.ResX(Generic.ResourceManagers.Page, $"InstallationType_{(index + 1).ToString()}", current_language);
                default:
                    // Other combos are found by name inside panel_configurator, and their current
                    // text is printed as is, without current_language. A name not found there
                    // gives an empty string.
                    if (panel_configurator.Controls[configComboName] is BasicComboRow c)
                        return c.SelectItem;
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Accessory description for the report. Unknown codes print as themselves. CK adds the
        /// connection kit diameter, and DC adds two connections sized for half the water flow each.
        /// </summary>
        private string GetPriceItemLocalization(string code)
        {
            if (string.IsNullOrEmpty(code))
                return string.Empty;
            // AccexDescriptions is the table that LoadLocalizationsForAccessories fills.
            // BuildDocument loads it in the report language before calling here.
            if (!Aldenex.RCDCSelector.Calculator.AccexDescriptions.ContainsKey(code))
                return code;
            var ris = Aldenex.RCDCSelector.Calculator.AccexDescriptions[code];
            if (code == "CK")
            {
                // A null ConnectionsIn is passed on as null.
                ris += $" {Common.Usymb[(int)Generic.Units.Type.ConnectionDiameter]} {Aldenex.RCDCSelector.Common.DiametroKitConnessione(UnitData.Results.Exchangers.ConnectionsIn?.ToString())}";
            }
            else if (code == "DC" && uCalc != null)
            {
                // Example: a flow of 8000 asks CustomizeConnections for 4000 and prints "2 x" in
                // front.
                ris += $" 2 x {Common.Usymb[(int)Generic.Units.Type.ConnectionDiameter]} {uCalc.CustomizeConnections(UnitData.Results.Exchangers.Flow / 2)}";
            }
            return ris;
        }

        /// <summary>
        /// Copies every control into UnitData in storage units: lengths in meters, whole numbers
        /// for flow, height and distance, and temperatures rounded to 5 decimals.
        /// </summary>
        private void SetOperatingData()
        {
            // The glycolData instance holds the type and percentage used for the flow correction
            // below.
            glycolData GD = new glycolData();

            UnitData.Description = Description_Text.Text;

            if (Glycol.SelectedIndex == 1)
                GD.Glycol = glycolData.GlycolType.Propylene;
            else
                GD.Glycol = glycolData.GlycolType.Ethylene;
            // The percentage is truncated to a whole number. Example: 25.7 gives 25.
            GD.GlycolPercentage = (int)GlycolValue.InputValue;
            if (mSystem_converter.IsMetricLength())
            {
                // Example: 9.9 m is stored as 9.
                UnitData.Sounds.PressureDistance = (int)BoxMethod.InputValue;
            }
            else
            {
                // Feet are converted to meters and truncated. Example: 33 ft is about 10.06 m and
                // is stored as 10.
                UnitData.Sounds.PressureDistance = (int)Generic.ConvertTo(BoxMethod.InputValue.Value, Unit.Length.Foot, Unit.Length.Meter).Value;
            }
            UnitData.UnitFamily = unit_code;
            UnitData.Refrigerant = RefrigerantTypes.Water;
            // The fan family is stored as text, and the diameter and count as the int values held
            // by their combos.
            UnitData.Fans.FanCode = cbo_FanFamilies.SelectedValue.ToString();
            UnitData.Fans.Diameter = (int)cbo_FanDiameters.SelectedValue;
            UnitData.Fans.Number = (int)cbo_FanNumbers.SelectedValue;
            // Non-inverter fans always run at 100 %.
            UnitData.Fans.WorkPercentage = UnitData.Fans.isInverter ? SpeedBar.Value : 100;
            UnitData.Exchangers.CoilRows = (int)cbo_CoilRows.SelectedValue;
            UnitData.Exchangers.FinsType = (FinsTypes)cbo_FinsType.SelectedIndex;
            UnitData.Installation = (InstallationTypes)cbo_InstallationType.SelectedIndex;
            UnitData.Results.Exchangers.Feeders = (int)cbo_CircuitFeeders.SelectedValue;
            UnitData.Results.AxiTop.isOnBoard = cb_AxiTop.Checked;
            UnitData.Results.SpraySystem.isOnBoard = cb_SpraySystem.Checked;
            UnitData.Results.OxyVap.isOnBoard = cb_OxyVap.Checked;
            // The air inlet temperature is rounded to 5 decimals, while LowTemperature is stored
            // as entered.
            UnitData.Results.Fans.InletTemperature = Math.Round((double)AirTemperature.InputValue, 5);
            UnitData.Results.Fans.LowTemperature = (double)LowAirTemperature.InputValue;
            if (mSystem_converter.IsMetricLength())
            {
                UnitData.Results.Fans.HeightASL = (int)HeightASL.InputValue;
            }
            else
            {
                UnitData.Results.Fans.HeightASL = (int)Generic.ConvertTo(HeightASL.InputValue.Value, Unit.Length.Foot, Unit.Length.Meter).FullValue;
            }
            // Humidity is copied even while its input is hidden, using its last value.
            UnitData.Results.Fans.Humidity = (double)RelativeHumidity.InputValue;
            UnitData.Results.Exchangers.InletTemperature = Math.Round((double)WaterInTemperature.InputValue, 5);
            // In flow mode the outlet temperature is 0 for the calculator to solve, and in outlet
            // mode the flow is 0.
            if (CalculationMethod.SelectedIndex == 1)
            {
                UnitData.Results.Exchangers.CalculationMethod = CalculationMethods.Flow;
                UnitData.Results.Exchangers.OutletTemperature = 0;
                UnitData.Results.Exchangers.Flow = (int)WaterFlow.InputValue;
                // With glycol, the entered flow is divided by the fluid's flow coefficient at the
                // inlet temperature.
                if (GD.GlycolPercentage > 0)
                {
                    // Example: 10000 entered with a coefficient of 1.05 stores 9523.
                    UnitData.Results.Exchangers.Flow = (int)(UnitData.Results.Exchangers.Flow / GD.GetFlowCoefficient(UnitData.Results.Exchangers.InletTemperature, true));
                }
            }
            else
            {
                UnitData.Results.Exchangers.CalculationMethod = CalculationMethods.OutletTemperature;
                UnitData.Results.Exchangers.OutletTemperature = Math.Round((double)WaterOutTemperature.InputValue, 5);
                UnitData.Results.Exchangers.Flow = 0;
            }
            UnitData.Results.Exchangers.GlycolType = GD.Glycol;
            UnitData.Results.Exchangers.Glycol = (int)GlycolValue.InputValue;

            // solo in caso di SuperUser ////////////////////////////////////

            if (this.BottomButtonState(BottomButtons.SuperUser))
            {
                UnitData.Results.Exchangers.customFinsSpacing = SU_FinsSpacing.RoundedValue.Value;
                UnitData.Results.Exchangers.customFeeders = (int)SU_Feeders.InputValue;
                UnitData.Results.Fans.customKair = SU_Kair.RoundedValue.Value;
            }
            else
            {
                // Outside super-user mode the overrides are reset to 0 on every copy, so a
                // reopened selection loses them once super-user is off.
                UnitData.Results.Exchangers.customFinsSpacing = 0;
                UnitData.Results.Exchangers.customFeeders = 0;
                UnitData.Results.Fans.customKair = 0;
            }
        }
        #endregion

        #region " Stampa "

        /// <summary>
        /// Builds the report: header, warnings, configuration table, prices, certifications, notes,
        /// then the performance, fan, exchanger, sound and size sections. compactPrintout drops the
        /// picture table, spectrum, chart and print page breaks. smallGap and largeGap are the small and large
        /// spacings.
        /// </summary>
        private void BuildDocument(PageDocument.Document document, bool compactPrintout)
        {
            PageDocument.Document.Table tt;
            PageDocument.Document.TableRow r;
            int smallGap = 5;
            int largeGap = 15;
            // This FloatingDot helper converts each value below to the display system and report
            // language, and then gives its symbol and formatted text.
            var h = new zentaVio.FloatingDot();
            h.SetConversions(mSystem_converter);
            h.SetLocalization(current_language);

            document.Owner = null;
            document.Language = current_language;
            document.Title = UnitData.CommercialCode;
            document.CustomizeHeaderSection = UnitData.CommercialCode;
            // Document-level settings come first, and the header and disclaimer footnote apply to
            // the whole output.
            document.PrintDisclaimerFootNote = Common.ResX(Generic.ResourceManagers.Page, "prw_Disclaimer_NoBindingData", current_language);

            // document
            document.Add(new PageDocument.Document.Section(Common.ResX(Generic.ResourceManagers.Form, "Title", current_language)));
            // Model line: the localized label followed by the commercial code, in bold.
            var p = new PageDocument.Document.Paragraph(Common.ResX(Generic.ResourceManagers.Page, "Model", current_language) + UnitData.CommercialCode, PageDocument.Document.TextFormat.Bold);
            p.Margin = new Padding(0, 0, 0, largeGap);
            document.Add(p);
            // The serialized selection is embedded in the document.
            document.SelectionData = this.SaveSelectionData();

            // selection data
            if (!string.IsNullOrEmpty(UnitData.Description))
            {
                p = new PageDocument.Document.Paragraph(Common.ResX(Generic.ResourceManagers.Main, "Cloud_Description", current_language) + ": " + UnitData.Description);
                p.Margin = new Padding(0, 0, 0, largeGap);
                document.Add(p);
            }
            // Discontinued families get a notice box right after the description.
            if (Generic.IsOOP(unit_code))
            {
                var b2 = new PageDocument.Document.Box();
                b2.Preset = PageDocument.Document.Box.Presets.Smart;
                b2.Padding = new Padding(20);
                b2.Margin = new Padding(0, 0, 0, largeGap);
                b2.Value.Add(new PageDocument.Document.FormattedText(Common.ResX(Generic.ResourceManagers.Main, "Discontinued", current_language), PageDocument.Document.TextFormat.Bold));
                document.Add(b2);
            }

            // errors / warnings
            if (BottomButtonState(BottomButtons.SuperUser) && UnitData.Messages.HasErrors())
            {
                // A report with errors can only be built in super-user mode. This box prints the
                // super-user text split at <br>, then the errors.
                var b2 = new PageDocument.Document.Box();
                b2.Preset = PageDocument.Document.Box.Presets.Smart;
                b2.Padding = new Padding(20);
                b2.Margin = new Padding(0, 0, 0, largeGap);
                foreach (var txt in Common.ResX(Generic.ResourceManagers.Page, "SuperUser", current_language).Split(new string[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    b2.Value.Add(new PageDocument.Document.FormattedText(txt, PageDocument.Document.TextFormat.Bold));
                    b2.Value.Add(new PageDocument.Document.NewLine());
                }
                var e = Common.GetErrorText(UnitData.Messages.GetErrors(), current_language, false);
                for (int i = 0; i < e.Count; i++)
                {
                    // Errors are separated by line breaks, with none before the first.
                    if (i > 0) b2.Value.Add(new PageDocument.Document.NewLine());
                    b2.Value.Add(e[i]);
                }
                document.Add(b2);
            }
            // One warning box gathers every alert below and is added only if it has content.
            var b = new PageDocument.Document.Box();
            b.Preset = PageDocument.Document.Box.Presets.Warning;
            b.Padding = new Padding(20);
            b.Margin = new Padding(0, 0, 0, largeGap);
            b.GapBetweenValues = true;

            // Repeats the warning that a manual glycol value is below the air minimum.
            if (WarningAirGlycolValue > 0)
            {
                b.Value.Add(new PageDocument.Document.FormattedText(
                    string.Format(Common.ResX(Generic.ResourceManagers.Page, "alert_MinAirGlycolValue", current_language), WarningAirGlycolValue),
                    PageDocument.Document.TextFormat.Bold));
            }
            // Same low band as the slider. Example: 35 % with Item2 50 adds the low-modulation
            // alert; non-inverter fans are stored at 100 %.
            if (UnitData.Fans.WorkPercentage < FanBounds.Item2)
            {
                b.Value.Add(new PageDocument.Document.FormattedText(
                    Common.ResX(Generic.ResourceManagers.Page, "alert_FansLowModulation", current_language)) { FontColor = Color.Red, Format = PageDocument.Document.TextFormat.Bold });
            }
            if (UnitData.Results.Exchangers.ConnectionsOnOppositeSides)
            {
                b.Value.Add(new PageDocument.Document.FormattedText(Common.ResX(Generic.ResourceManagers.Page, "RCDC_ConnectionsOnOppositeSides", current_language))
                {
                    FontColor = Color.Red,
                    Format = PageDocument.Document.TextFormat.Bold
                });
            }

            // Below -25 the report asks for a check of the operating field.
            if ((double)LowAirTemperature.InputValue < -25)
            {
                // Example: a low air temperature of -30 adds the alert, while -25 itself does not.
                b.Value.Add(new PageDocument.Document.FormattedText(
                    Common.ResX(Generic.ResourceManagers.Page, "alert_checkOperatingField", current_language)) { FontColor = Color.Red, Format = PageDocument.Document.TextFormat.Bold });
            }

            // Calculator warnings are added in the report language.
            if (UnitData.Messages.Any(o => o.IsWarning))
            {
                foreach (var s in Common.GetErrorText(UnitData.Messages.GetWarnings(), current_language, true))
                {
                    b.Value.Add(s);
                }
            }

            // Notes flagged true go into the warning box in red bold. The others print later in
            // the notes section.
            foreach (PageDocument.Document.FormattedText Li in
            uCalc.GetNotes(true, current_language)
            )
            {
                // Notes requested with true are styled red and bold here. The set requested with
                // false is read later for the notes section.
                Li.FontColor = Color.Red;
                Li.Format = PageDocument.Document.TextFormat.Bold;
                b.Value.Add(Li);
            }
            if (b.Value.Count > 0)
            {
                document.Add(b);
            }

            // tabella d'immagine
            if (!compactPrintout)
            {
                // The picture table is shown on print only.
                tt = new PageDocument.Document.Table();
                tt.BorderedRows = true;
                tt.ShowOnPrintOnly = true;
                // Column widths 25, 30 and 45 add up to 100.
                tt.Columns.Add(new PageDocument.Document.TableImageColumn("image", 25, StringAlignment.Center));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 30, StringAlignment.Near));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("label", 45, StringAlignment.Near));
                tt.Columns[0].CellBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[1].CellBackgroundColor = PageDocument.Document.TableColumnGray;

                r = tt.NewRow();
                // The image spans the unit code row, one row per configuration combo and the coil
                // row.
                r[0].RowSpan = panel_configurator.Controls.OfType<BasicComboRow>().ToList().Count + 1 + 1;
                var img = new PageDocument.Document.Image(Generic.GetImage(Generic.ImageSource.UnitPicture, unit_code));
                // First row: the picture, the unit code caption and the short name.
                r.ItemArray(new object[] { img, Common.ResX(zentaVio.Generic.ResourceManagers.Main, "UnitCode", current_language), zentaVio.Generic.GetUnitShortName(unit_code) });
                tt.Rows.Add(r);

                // Combos are listed in tab order, which follows the designer: diameters, fan
                // count, families, coil rows, fins, installation.
                foreach (BasicComboRow c in panel_configurator.Controls.OfType<BasicComboRow>().ToList().OrderBy(x => Convert.ToInt32(x.TabIndex)))
                {
                    tt.NewRow(new object[] { null, GetConfigCaptionLocalization(c.Name), $"<!>{GetConfigValueLocalization(c.Name, c.SelectedIndex)}" });
                }
                // A coil code of microcanale prints a localized name, and any other code prints
                // the calculated coil description.
                tt.NewRow(new object[] { null, Common.ResX(zentaVio.Generic.ResourceManagers.Page, "CoilTitle", current_language), "<!>" + (UnitData.Exchangers.coilCode == "microcanale" ? Common.ResX(Generic.ResourceManagers.Tip, "RCDC_microcanale", current_language) : UnitData.Results.Exchangers.CoilDescription) });
                document.Add(tt);
                // Italic note under the picture, also print only.
                document.Add(new PageDocument.Document.Paragraph(Common.ResX(Generic.ResourceManagers.Main, "PictureForReference", current_language), PageDocument.Document.TextFormat.Italic) { FontSize = document.FontSize_Notes, Margin = new Padding(0, smallGap, 0, largeGap), ShowOnPrintOnly = true });
            }

            // The price table is printed only when prices are shown on the output and the total is
            // non-zero. Otherwise a quantities-only table is printed.
            if (UnitPriceGrid.ShowPricesOnPrintOutput && UnitPriceGrid.GrandTotal != 0)
            {
                // Price table: description and price columns, then a grand total row.
                tt = new PageDocument.Document.Table(Common.ResX(Generic.ResourceManagers.Main, "PriceCaption", current_language));
                tt.Margin = new Padding(0, 0, 0, largeGap);
                tt.BorderedRows = true;
                tt.ShowHeaderText = true;
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 70, StringAlignment.Near));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("value", 30, StringAlignment.Far));
                tt.Columns[0].HeaderBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[0].CellBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[0].HeaderText = Common.ResX(Generic.ResourceManagers.Main, "Cloud_Description", current_language);
                tt.Columns[0].HeaderUnit = null;
                tt.Columns[0].HeaderFormat = PageDocument.Document.TextFormat.Bold;
                tt.Columns[1].HeaderText = Common.ResX(Generic.ResourceManagers.Main, "Price", current_language);
                tt.Columns[1].HeaderUnit = UnitPriceGrid.Currency;
                tt.Columns[1].HeaderFormat = PageDocument.Document.TextFormat.Bold;
                //
                Aldenex.RCDCSelector.Calculator.LoadLocalizationsForAccessories(current_language);
                // Descriptions are loaded in the report language for these rows and reset to null
                // afterwards. Item6 is printed as the row price.
                foreach (var el in UnitPriceGrid.GetItems())
                {
                    // Example: 1234.5 prints as 1,234.5 in an English culture, since the pattern
                    // uses the current culture's separators.
                    tt.NewRow(GetPriceItemLocalization(el.Item1), el.Item6.ToString("#,##0.##"));
                }
                Aldenex.RCDCSelector.Calculator.LoadLocalizationsForAccessories(null);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Main, "PriceGrandTotal", current_language), UnitPriceGrid.GrandTotal.ToString("#,##0.##"));
                // The total row is styled apart: its caption cell is white, has no bottom border
                // and is right-aligned, and its value cell is gray.
                tt.Rows[tt.Rows.Count - 1][0].Cell.BackgroundColor = Color.White;
                tt.Rows[tt.Rows.Count - 1][0].Cell.Borders.Bottom = false;
                tt.Rows[tt.Rows.Count - 1][0].Cell.Align = StringAlignment.Far;
                tt.Rows[tt.Rows.Count - 1][1].Cell.BackgroundColor = PageDocument.Document.TableColumnGray;
                //
                document.Add(tt);
            }
            else
            {
                // Quantities-only table with the same rows. The unit row prints its grid
                // description and accessories their localized name, each with Item5 as the
                // quantity.
                tt = new PageDocument.Document.Table(Common.ResX(Generic.ResourceManagers.Main, "PriceCaption", current_language));
                tt.Margin = new Padding(0, 0, 0, largeGap);
                tt.BorderedRows = true;
                tt.ShowHeaderText = true;
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 60, StringAlignment.Near));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("quantity", 40, StringAlignment.Far));
                tt.Columns[0].HeaderBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[0].CellBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[0].HeaderText = Common.ResX(Generic.ResourceManagers.Main, "Cloud_Description", current_language);
                tt.Columns[0].HeaderUnit = null;
                tt.Columns[0].HeaderFormat = PageDocument.Document.TextFormat.Bold;
                tt.Columns[1].HeaderText = Common.ResX(Generic.ResourceManagers.Page, "Quantity", current_language);
                tt.Columns[1].HeaderUnit = Common.Usymb[(int)Generic.Units.Type.Adimensional];
                tt.Columns[1].HeaderFormat = PageDocument.Document.TextFormat.Bold;
                //
                Aldenex.RCDCSelector.Calculator.LoadLocalizationsForAccessories(current_language);
                foreach (var el in UnitPriceGrid.GetItems())
                {
                    if (el.Item1 == "unit")
                        tt.NewRow(el.Item2, el.Item5.ToString());
                    else
                        tt.NewRow(GetPriceItemLocalization(el.Item1), el.Item5.ToString());
                }
                Aldenex.RCDCSelector.Calculator.LoadLocalizationsForAccessories(null);
                document.Add(tt);
                //
            }

            // Normativa Eurovent footnote
            document.PrintEuroventFootNote = null;
            // salva certificazioni
            if (UnitData.Certifications != null)
            {
                // The certifications heading is an empty table with a caption. The marks follow in
                // one paragraph, each image at most 9 high with space to its right.
                tt = new PageDocument.Document.Table(Common.ResX(Generic.ResourceManagers.Main, "Section_Certifications", current_language));
                tt.Margin = new Padding(0, 0, 0, smallGap);
                document.Add(tt);
                p = new PageDocument.Document.Paragraph();
                p.FontSize = document.FontSize_Notes;
                p.Format = PageDocument.Document.TextFormat.Italic;
                p.Margin = new Padding(0, smallGap, 0, largeGap);
                foreach (var s in UnitData.Certifications)
                {
                    var img = new PageDocument.Document.Image(Generic.GetImage(Generic.ImageSource.MarkString, s));
                    img.MaxHeight = 9;
                    img.Margin = new Padding(0, 0, 25, 0);
                    p.Value.Add(img);
                }
                document.Add(p);
            }

            // Notes requested with false are the non-alert set. Text notes go into one paragraph,
            // and other elements are added as they are.
            var notes = uCalc.GetNotes(false, current_language);
            // salva note
            if (notes.Count > 0)
            {
                tt = new PageDocument.Document.Table(Common.ResX(Generic.ResourceManagers.Main, "Section_Notes", current_language));
                tt.Margin = new Padding(0, 0, 0, smallGap);
                document.Add(tt);
                p = new PageDocument.Document.Paragraph();
                p.Margin = new Padding(0, 0, 0, largeGap);
                // Each text note is preceded by a line break, and only its Text is added, without
                // its font settings.
                notes.Where(o => o is PageDocument.Document.FormattedText).ToList().ForEach(o => { p.Value.Add(new PageDocument.Document.NewLine()); p.Value.Add(((PageDocument.Document.FormattedText)o).Text); });
                document.Add(p);

                if (notes.Where(n => !(n is PageDocument.Document.FormattedText)).Count() > 0)
                {
                    document.AddRange(notes.Where(n => !(n is PageDocument.Document.FormattedText)).ToList());
                    document.Add(new PageDocument.Document.NewLine());
                }
            }

            // Salva selezione
            if (!compactPrintout)
                document.Add(new PageDocument.Document.PageBreak() { ShowOnPrintOnly = true });
            // The page breaks before the main sections apply only to printing and are left out in
            // compact mode.
            document.Add(new PageDocument.Document.Section(Common.ResX(Generic.ResourceManagers.Main, "Section_SelectionData", current_language)));

            tt = new PageDocument.Document.Table();
            tt.Margin = new Padding(0, 0, 0, largeGap);
            tt.BorderedRows = true;

            // Three columns: caption, unit symbol and value, with widths 55, 15 and 30; the value
            // column is red.
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 55, StringAlignment.Near));
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("label", 15, StringAlignment.Near));
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("value", 30, StringAlignment.Far));
            tt.Columns[0].CellBackgroundColor = PageDocument.Document.TableColumnGray;
            tt.Columns[1].CellBackgroundColor = PageDocument.Document.TableColumnGray;
            tt.Columns[2].CellBackgroundColor = PageDocument.Document.TableColumnRed;
            // Each row converts its value right before printing the symbol and text, so a
            // conversion must stay directly above its row.
            h.Convert((double)UnitData.Results.Capacity, zentaVio.FloatingDot.Units.Effect_kW);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "CapacityPower", current_language), h.Symbol, h.ToString());
            // The efficiency class is computed from capacity and absorbed power, while the EN1048
            // label comes from UnitData.
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "EnergyLabel_Calculation", current_language), string.Empty, Aldenex.RCDCSelector.Calculator.EnergyEfficiencyClass(UnitData.Results.Capacity, UnitData.Results.AbsorbedPower));
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "EnergyLabel_EN1048", current_language), string.Empty, UnitData.EnergyLabel);

            // Spray system or OxyVap prints the air before the evaporative section, its water flow
            // and the outlet air. With neither, only the inlet air temperature is printed.
            if (UnitData.Results.SpraySystem.isOnBoard)
            {
                h.Convert((double)UnitData.Results.Fans.InletTemperature, zentaVio.FloatingDot.Units.Temperature_OutdoorUnit);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "tempAirbsInBeforeSpraySystem", current_language), h.Symbol, h.ToString());
                h.Convert((double)UnitData.Results.Fans.Humidity, zentaVio.FloatingDot.Units.RelativeHumidity);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "relHumidityInBeforeSpraySystem", current_language), h.Symbol, h.ToString());
                h.Convert((double)UnitData.Results.SpraySystem.WaterFlow, zentaVio.FloatingDot.Units.WaterFlow_Q);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "WaterFlowAtSpraySystem", current_language), h.Symbol, h.ToString());
                h.Convert((double)UnitData.Results.SpraySystem.OutletAirTemperature, zentaVio.FloatingDot.Units.Temperature_OutdoorUnit);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "tempAirAfterSpraySystem", current_language), h.Symbol, h.ToString());
            }
            else if (UnitData.Results.OxyVap.isOnBoard)
            {
                h.Convert((double)UnitData.Results.Fans.InletTemperature, zentaVio.FloatingDot.Units.Temperature_OutdoorUnit);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "tempAirbsInBeforeOxyVap", current_language), h.Symbol, h.ToString());
                h.Convert((double)UnitData.Results.Fans.Humidity, zentaVio.FloatingDot.Units.RelativeHumidity);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "relHumidityInBeforeOxyVap", current_language), h.Symbol, h.ToString());
                h.Convert((double)UnitData.Results.OxyVap.WaterFlow, zentaVio.FloatingDot.Units.WaterFlow_Q);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "WaterFlowAtOxyVap", current_language), h.Symbol, h.ToString());
                h.Convert((double)UnitData.Results.OxyVap.OutletAirTemperature, zentaVio.FloatingDot.Units.Temperature_OutdoorUnit);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "tempAirAfterOxyVap", current_language), h.Symbol, h.ToString());
            }
            else
            {
                h.Convert((double)UnitData.Results.Fans.InletTemperature, zentaVio.FloatingDot.Units.Temperature_OutdoorUnit);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "tempAirbsIn", current_language), h.Symbol, h.ToString());
            }

            h.Convert((double)UnitData.Results.Fans.OutletTemperature, zentaVio.FloatingDot.Units.Temperature_OutdoorUnit);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "tempAirbsOut", current_language), h.Symbol, h.ToString());
            h.Convert((double)UnitData.Results.Fans.Flow, zentaVio.FloatingDot.Units.AirFlow_QV);
            // AxiTop only changes the caption of the air flow row.
            if (UnitData.Results.AxiTop.isOnBoard)
            {
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "AirFlowWithAxiTop", current_language), h.Symbol, h.ToString());
            }
            else
            {
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "AirFlow", current_language), h.Symbol, h.ToString());
            }
            // HeightASL is in meters in UnitData and is converted as a length for display.
            h.Convert((double)UnitData.Results.Fans.HeightASL, zentaVio.FloatingDot.Units.Length_m);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "HeightASL", current_language), h.Symbol, h.ToString());
            h.Convert((double)UnitData.Results.Fans.LowTemperature, zentaVio.FloatingDot.Units.Temperature_OutdoorUnit);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "tempAirMinExt", current_language), h.Symbol, h.ToString());
            h.Convert((double)UnitData.Results.Exchangers.InletTemperature, zentaVio.FloatingDot.Units.Temperature_Water);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "tempWaterIn", current_language), h.Symbol, h.ToString());
            h.Convert((double)UnitData.Results.Exchangers.OutletTemperature, zentaVio.FloatingDot.Units.Temperature_Water);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "tempWaterOut", current_language), h.Symbol, h.ToString());
            // Shown as an absolute difference, so it is never negative.
            h.Convert(Math.Abs(UnitData.Results.Exchangers.InletTemperature - UnitData.Results.Exchangers.OutletTemperature), zentaVio.FloatingDot.Units.DeltaTemperature);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "DeltaT", current_language), h.Symbol, h.ToString());
            // The glycol percentage is printed with the relative-humidity symbol and no decimals.
            if (UnitData.Results.Exchangers.GlycolType == glycolData.GlycolType.Ethylene)
            {
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "Glycol_Ethylene", current_language), Common.Usymb[(int)Generic.Units.Type.RelativeHumidity], ((double)UnitData.Results.Exchangers.Glycol).Fmt_0d());
            }
            else
            {
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "Glycol_Propylene", current_language), Common.Usymb[(int)Generic.Units.Type.RelativeHumidity], ((double)UnitData.Results.Exchangers.Glycol).Fmt_0d());
            }
            // In flow mode the stored flow has already been divided by the glycol coefficient in
            // SetOperatingData.
            h.Convert((double)UnitData.Results.Exchangers.Flow, zentaVio.FloatingDot.Units.WaterFlow_Q);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "WaterFlow", current_language), h.Symbol, h.ToString());
            h.Convert((double)UnitData.Results.Exchangers.PressureDrops, zentaVio.FloatingDot.Units.Pressure);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "ExchangerPressureDrops", current_language), h.Symbol, h.ToString());
            document.Add(tt);

            // sezione ventilatori
            tt = new PageDocument.Document.Table(Common.ResX(Generic.ResourceManagers.Tip, "Title_FanSection", current_language));
            tt.Margin = new Padding(0, 0, 0, largeGap);
            tt.BorderedRows = true;
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 55, StringAlignment.Near));
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("label", 15, StringAlignment.Near));
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("value", 30, StringAlignment.Far));
            tt.Columns[0].CellBackgroundColor = PageDocument.Document.TableColumnGray;
            tt.Columns[1].CellBackgroundColor = PageDocument.Document.TableColumnGray;

            // The family and count rows read the combos, not UnitData.
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Main, "UnitCode", current_language), string.Empty, cbo_FanFamilies.SelectedValue.ToString());
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "FanNumber", current_language), Common.Usymb[(int)Generic.Units.Type.Adimensional], cbo_FanNumbers.SelectedValue.ToString());
            h.Convert((double)UnitData.Fans.Diameter, zentaVio.FloatingDot.Units.FanDiameter);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "Diameter", current_language), h.Symbol, h.ToString());
            // Motor driver key 2 is used for inverter fans and 1 otherwise. The fan type row
            // always prints FanType_1.
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "MotorDriver", current_language), string.Empty, Common.ResX(Generic.ResourceManagers.Tip, $"MotorDriver_{(UnitData.Fans.isInverter ? "2" : "1")}", current_language));
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "FanType", current_language), string.Empty, Common.ResX(Generic.ResourceManagers.Tip, "FanType_1", current_language));
            h.Convert((double)UnitData.Fans.Speed, zentaVio.FloatingDot.Units.AngularSpeed);
            // Inverter fans get their work percentage in brackets after the speed.
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "FanSpeed", current_language), h.Symbol, h.ToString() + (UnitData.Fans.isInverter ? $" ({UnitData.Fans.WorkPercentage}%)" : ""));
            h.Convert((double)UnitData.Results.AbsorbedPower, zentaVio.FloatingDot.Units.Effect_kWx);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "AbsorbedPower", current_language), h.Symbol, h.ToString());
            h.Convert(UnitData.Results.Current, zentaVio.FloatingDot.Units.AmperageFLA);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "InputCurrent", current_language), h.Symbol, h.ToString());
            // Absorbed power and current are followed by the maximum power and full-load current
            // rows.
            h.Convert((double)UnitData.Results.Fans.MaxAbsorbedPower, zentaVio.FloatingDot.Units.Effect_kWx);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "TotalAbsorbedPower", current_language), h.Symbol, h.ToString());
            h.Convert(UnitData.Results.Fans.MaxAbsorbedCurrent, zentaVio.FloatingDot.Units.AmperageFLA);
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "Current_FLA", current_language), h.Symbol, h.ToString());

            // The resource key is PowerSupply_Neutral or PowerSupply_noNeutral, and it is
            // formatted with volts, phases and hertz.
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "PowerSupply", current_language), string.Empty, string.Format(Common.ResX(Generic.ResourceManagers.Tip, "PowerSupply_" + (UnitData.Fans.hasNeutral ? "" : "no") + "Neutral", current_language), UnitData.Fans.volt, UnitData.Fans.phases, UnitData.Fans.hertz));

            document.Add(tt);
            // sezione scambiatore
            tt = new PageDocument.Document.Table(Common.ResX(Generic.ResourceManagers.Tip, "Title_ExchangerSection", current_language));
            tt.Margin = new Padding(0, 0, 0, largeGap);
            tt.BorderedRows = true;
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 55, StringAlignment.Near));
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("label", 15, StringAlignment.Near));
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("value", 30, StringAlignment.Far));
            tt.Columns[0].CellBackgroundColor = PageDocument.Document.TableColumnGray;
            tt.Columns[1].CellBackgroundColor = PageDocument.Document.TableColumnGray;

            // Same coil text rule as the picture table.
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "CoilTitle", current_language), string.Empty, UnitData.Exchangers.coilCode == "microcanale" ? Common.ResX(Generic.ResourceManagers.Tip, "RCDC_microcanale", current_language) : UnitData.Results.Exchangers.CoilDescription);

            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "FeedersNumber", current_language), Common.Usymb[(int)Generic.Units.Type.Adimensional], UnitData.Results.Exchangers.Feeders.ToString()); // Feeders number
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "CoilRows", current_language), Common.Usymb[(int)Generic.Units.Type.Adimensional], UnitData.Exchangers.CoilRows.ToString());
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "FinsType", current_language), string.Empty, Common.ResX(Generic.ResourceManagers.Tip, $"FinsType_{cbo_FinsType.SelectedIndex + 1}", current_language));
            // The connection type key is built from the enum's number. Example: value 2 reads
            // ConnectionType_2.
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "ConnectionType", current_language), string.Empty, Common.ResX(Generic.ResourceManagers.Tip, $"ConnectionType_{(int)UnitData.Exchangers.ConnectionsType}", current_language));
            // The connections row is left out when ConnectionsIn is null.
            if (UnitData.Results.Exchangers.ConnectionsIn != null)
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "ExchangerConnections", current_language), string.Empty, UnitData.Results.Exchangers.ConnectionsIn.ToString().SepAdjust()); // Exchanger connections
            // The collector count is printed twice, as inlet and outlet. Example: 2 prints "2 /
            // 2".
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "InOutCollectors", current_language), Common.Usymb[(int)Generic.Units.Type.Adimensional], $"{UnitData.Results.Exchangers.Collectors} / {UnitData.Results.Exchangers.Collectors}");
            // Any value other than Single prints the double-connection text.
            if (UnitData.Results.Exchangers.ConnectionsPerCollector == ConnectionsPerCollectors.Single)
            {
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "CollectorConnections", current_language), string.Empty, Common.ResX(Generic.ResourceManagers.Page, "CollectorConnections_Single", current_language));
            }
            else
            {
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "CollectorConnections", current_language), string.Empty, Common.ResX(Generic.ResourceManagers.Page, "CollectorConnections_Double", current_language));
            }
            // Volume and area use one decimal.
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "InternalVolume", current_language), Common.Usymb[(int)Generic.Units.Type.Volume], UnitData.Exchangers.internalVolume.Fmt_1d());
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "ExchangerExternalArea", current_language), Common.Usymb[(int)Generic.Units.Type.Area], UnitData.Results.Exchangers.ExternalArea.Fmt_1d());
            document.Add(tt);
            // Sezione -------------------------------------------------------------------------------------------
            if (!compactPrintout)
                document.Add(new PageDocument.Document.PageBreak() { ShowOnPrintOnly = true });
            // Sound section: pressure at the stored distance for Q = 1 and Q = 2, then sound
            // power.
            tt = new PageDocument.Document.Table(Common.ResX(Generic.ResourceManagers.Tip, "Title_SoundSection", current_language));
            tt.Margin = new Padding(0, 0, 0, largeGap);
            tt.BorderedRows = true;
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 55, StringAlignment.Near));
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("label", 15, StringAlignment.Near));
            tt.Columns.Add(new PageDocument.Document.TableTextColumn("value", 30, StringAlignment.Far));
            tt.Columns[0].CellBackgroundColor = PageDocument.Document.TableColumnGray;
            tt.Columns[1].CellBackgroundColor = PageDocument.Document.TableColumnGray;
            h.Convert((double)UnitData.Sounds.PressureDistance, zentaVio.FloatingDot.Units.Distance);
            // Distance is converted for display, while PressureDistance itself stays in meters.
            tt.NewRow(string.Format(Common.ResX(Generic.ResourceManagers.Tip, "SoundPressureAt", current_language), h.ToString() + " " + h.Symbol, "- Q = 1"), Common.Usymb[(int)Generic.Units.Type.SoundLevel], UnitData.Sounds.PressureQ1.Fmt_1d());
            tt.NewRow(string.Format(Common.ResX(Generic.ResourceManagers.Tip, "SoundPressureAt", current_language), h.ToString() + " " + h.Symbol, "- Q = 2"), Common.Usymb[(int)Generic.Units.Type.SoundLevel], UnitData.Sounds.PressureQ2.Fmt_1d());
            tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "SoundPower", current_language) + " - Lw", Common.Usymb[(int)Generic.Units.Type.SoundLevel], UnitData.Sounds.Power.Fmt_1d());
            document.Add(tt);

            if (!compactPrintout)
            {
                // Nine columns: a caption and eight band values, 20 + 8 × 10 = 100 wide.
                tt = new PageDocument.Document.Table(Common.ResX(Generic.ResourceManagers.Tip, "SoundSpectrum", current_language));
                tt.Margin = new Padding(0, 0, 0, largeGap);
                tt.BorderedRows = true;
                tt.ShowHeaderText = true;
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 20, StringAlignment.Near));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("value_0", 10, StringAlignment.Center));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("value_1", 10, StringAlignment.Center));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("value_2", 10, StringAlignment.Center));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("value_3", 10, StringAlignment.Center));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("value_4", 10, StringAlignment.Center));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("value_5", 10, StringAlignment.Center));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("value_6", 10, StringAlignment.Center));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("value_7", 10, StringAlignment.Center));
                tt.Columns[0].HeaderText = null;
                tt.Columns[0].HeaderUnit = null;
                tt.Columns[0].HeaderBackgroundColor = PageDocument.Document.TableColumnGray;
                // The eight column headers are the first eight octave band values, matching the
                // eight spectrum entries per row.
                tt.Columns[1].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[0].ToString();
                tt.Columns[1].HeaderUnit = Common.Usymb[(int)Generic.Units.Type.Frequency];
                tt.Columns[1].HeaderBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[2].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[1].ToString();
                tt.Columns[2].HeaderUnit = Common.Usymb[(int)Generic.Units.Type.Frequency];
                tt.Columns[2].HeaderBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[3].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[2].ToString();
                tt.Columns[3].HeaderUnit = Common.Usymb[(int)Generic.Units.Type.Frequency];
                tt.Columns[3].HeaderBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[4].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[3].ToString();
                tt.Columns[4].HeaderUnit = Common.Usymb[(int)Generic.Units.Type.Frequency];
                tt.Columns[4].HeaderBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[5].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[4].ToString();
                tt.Columns[5].HeaderUnit = Common.Usymb[(int)Generic.Units.Type.Frequency];
                tt.Columns[5].HeaderBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[6].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[5].ToString();
                tt.Columns[6].HeaderUnit = Common.Usymb[(int)Generic.Units.Type.Frequency];
                tt.Columns[6].HeaderBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[7].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[6].ToString();
                tt.Columns[7].HeaderUnit = Common.Usymb[(int)Generic.Units.Type.Frequency];
                tt.Columns[7].HeaderBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[8].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[7].ToString();
                tt.Columns[8].HeaderUnit = Common.Usymb[(int)Generic.Units.Type.Frequency];
                tt.Columns[8].HeaderBackgroundColor = PageDocument.Document.TableColumnGray;
                // Each row reads indexes 0 to 7, so every spectrum array needs at least eight
                // entries.
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "SoundPressure", current_language) + " Q = 1", UnitData.Sounds.PressureQ1Spectrum[0].Fmt_1d(), UnitData.Sounds.PressureQ1Spectrum[1].Fmt_1d(), UnitData.Sounds.PressureQ1Spectrum[2].Fmt_1d(), UnitData.Sounds.PressureQ1Spectrum[3].Fmt_1d(), UnitData.Sounds.PressureQ1Spectrum[4].Fmt_1d(), UnitData.Sounds.PressureQ1Spectrum[5].Fmt_1d(), UnitData.Sounds.PressureQ1Spectrum[6].Fmt_1d(), UnitData.Sounds.PressureQ1Spectrum[7].Fmt_1d());
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "SoundPressure", current_language) + " Q = 2", UnitData.Sounds.PressureQ2Spectrum[0].Fmt_1d(), UnitData.Sounds.PressureQ2Spectrum[1].Fmt_1d(), UnitData.Sounds.PressureQ2Spectrum[2].Fmt_1d(), UnitData.Sounds.PressureQ2Spectrum[3].Fmt_1d(), UnitData.Sounds.PressureQ2Spectrum[4].Fmt_1d(), UnitData.Sounds.PressureQ2Spectrum[5].Fmt_1d(), UnitData.Sounds.PressureQ2Spectrum[6].Fmt_1d(), UnitData.Sounds.PressureQ2Spectrum[7].Fmt_1d());
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "SoundPower", current_language), UnitData.Sounds.PowerSpectrum[0].Fmt_1d(), UnitData.Sounds.PowerSpectrum[1].Fmt_1d(), UnitData.Sounds.PowerSpectrum[2].Fmt_1d(), UnitData.Sounds.PowerSpectrum[3].Fmt_1d(), UnitData.Sounds.PowerSpectrum[4].Fmt_1d(), UnitData.Sounds.PowerSpectrum[5].Fmt_1d(), UnitData.Sounds.PowerSpectrum[6].Fmt_1d(), UnitData.Sounds.PowerSpectrum[7].Fmt_1d());
                document.Add(tt);

                // The chart title joins the sound-charts section name, the sound level symbol and
                // the spectrum caption.
                var cc = new PageDocument.Document.Chart(Common.ResX(Generic.ResourceManagers.Main, "Section_SoundCharts", current_language) + " " + Common.Usymb[(int)Generic.Units.Type.SoundLevel] + " - " + Common.ResX(Generic.ResourceManagers.Tip, "SoundSpectrum", current_language), string.Empty, Common.Usymb[(int)Generic.Units.Type.SoundLevel]);

                cc.Name = "sound_chart";
                cc.PercentageWidth = 90;
                cc.PercentageHeight = 40;
                cc.LegendDocking = PageDocument.Charting.Docking.Bottom;
                cc.LegendAlignment = StringAlignment.Center;
                // X labels must keep the same eight bands and order as the spectrum arrays.
                string[] x_values = new string[] { "63", "125", "250", "500", "1000", "2000", "4000", "8000" };
                // Three line series share the x labels, and their values are rounded to one
                // decimal as in the table.
                cc.Series.Add(new zentaVio.Generic.ChartSerie()
                {
                    xValue = x_values,
                    yValue = UnitData.Sounds.PressureQ1Spectrum.Select(o => Math.Round(o, 1)).ToArray(),
                    Legend = Common.ResX(Generic.ResourceManagers.Tip, "SoundPressure", current_language) + " Q = 1",
                    MarkerStyle = PageDocument.Charting.MarkerStyle.Circle,
                    ChartType = PageDocument.Charting.SeriesChartType.Line
                }
                );
                cc.Series.Add(new zentaVio.Generic.ChartSerie()
                {
                    xValue = x_values,
                    yValue = UnitData.Sounds.PressureQ2Spectrum.Select(o => Math.Round(o, 1)).ToArray(),
                    Legend = Common.ResX(Generic.ResourceManagers.Tip, "SoundPressure", current_language) + " Q = 2",
                    MarkerStyle = PageDocument.Charting.MarkerStyle.Circle,
                    ChartType = PageDocument.Charting.SeriesChartType.Line
                }
                );
                cc.Series.Add(new zentaVio.Generic.ChartSerie()
                {
                    xValue = x_values,
                    yValue = UnitData.Sounds.PowerSpectrum.Select(o => Math.Round(o, 1)).ToArray(),
                    Legend = Common.ResX(Generic.ResourceManagers.Tip, "SoundPower", current_language),
                    MarkerStyle = PageDocument.Charting.MarkerStyle.Circle,
                    ChartType = PageDocument.Charting.SeriesChartType.Line
                }
                );
                // The chart sits in a one-column table at full width.
                tt = new PageDocument.Document.Table();
                tt.Margin = new Padding(0, 0, 0, largeGap);
                tt.Columns.Add(new PageDocument.Document.TableChartColumn("chart", 100));
                tt.NewRow(cc);
                document.Add(tt);
            }

            // The size section is left out for Eurovent users.
            if (!MySession.Current.User.IsEurovent())
            {
                // sezione dimensioni
                if (!compactPrintout)
                    document.Add(new PageDocument.Document.PageBreak() { ShowOnPrintOnly = true });
                // Size table: installation type, three dimension rows converted with the
                // FanDiameter unit, and weight.
                tt = new PageDocument.Document.Table(Common.ResX(Generic.ResourceManagers.Tip, "Title_SizeSection", current_language));
                tt.BorderedRows = true;
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 55, StringAlignment.Near));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("label", 15, StringAlignment.Near));
                tt.Columns.Add(new PageDocument.Document.TableTextColumn("value", 30, StringAlignment.Far));
                tt.Columns[0].CellBackgroundColor = PageDocument.Document.TableColumnGray;
                tt.Columns[1].CellBackgroundColor = PageDocument.Document.TableColumnGray;

                // The installation key uses the combo index plus 1, as GetConfigValueLocalization
                // does.
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "InstallationType", current_language), string.Empty, Common.ResX(Generic.ResourceManagers.Page, $"InstallationType_{cbo_InstallationType.SelectedIndex + 1}", current_language));
                h.Convert((double)UnitData.Dimensions.A, zentaVio.FloatingDot.Units.FanDiameter);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "SizeHeight", current_language), h.Symbol, h.ToString());
                h.Convert((double)UnitData.Dimensions.B, zentaVio.FloatingDot.Units.FanDiameter);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "SizeWidth", current_language), h.Symbol, h.ToString());
                h.Convert((double)UnitData.Dimensions.C, zentaVio.FloatingDot.Units.FanDiameter);
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Page, "SizeLength", current_language), h.Symbol, h.ToString());

                // OxyVap adds its extra weight to the unit weight.
                if (UnitData.Results.OxyVap.isOnBoard)
                {
                    h.Convert((double)(UnitData.Dimensions.Weight + UnitData.Results.OxyVap.ExtraWeight), zentaVio.FloatingDot.Units.Weight);
                }
                else
                {
                    h.Convert((double)UnitData.Dimensions.Weight, zentaVio.FloatingDot.Units.Weight);
                }
                tt.NewRow(Common.ResX(Generic.ResourceManagers.Tip, "Weight", current_language), h.Symbol, h.ToString());
                document.Add(tt);
                // Closing italic note below the size table, in the notes font size.
                p = new PageDocument.Document.Paragraph();
                p.FontSize = document.FontSize_Notes;
                p.Format = PageDocument.Document.TextFormat.Italic;
                p.Margin = new Padding(0, smallGap, 0, smallGap);
                p.Value.Add(Common.ResX(Generic.ResourceManagers.Page, "SizeAndWeight_NoPackaged", current_language));
                document.Add(p);
            }
        }


        #endregion

        #region " Designer "
        /// <summary>
        /// Container for designer components, released by Dispose.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Holds the six configuration combos and the speed slider. BuildDocument lists its combos,
        /// and GetConfigValueLocalization finds them by name.
        /// </summary>
        private Panel panel_configurator;
        /// <summary>
        /// BoxMethod holds the distance stored as Sounds.PressureDistance, shown in meters or feet.
        /// </summary>
        private BasicInputRow BoxMethod;
        /// <summary>
        /// Glycol selects the glycol type, while GlycolValue holds the percentage.
        /// </summary>
        private BasicComboRow Glycol;
        private Panel Description_box;
        private Label Description_Caption;
        private Panel Description_innerBox;
        /// <summary>
        /// Description text, limited to 255 characters by the designer and copied to
        /// UnitData.Description.
        /// </summary>
        private TextBox Description_Text;
        private BasicComboRow cbo_InstallationType;
        private BasicComboRow cbo_FinsType;
        private BasicComboRow cbo_CoilRows;
        private BasicComboRow cbo_FanFamilies;
        private BasicComboRow cbo_FanNumbers;
        private BasicComboRow cbo_FanDiameters;
        private BasicToggleRow cb_OxyVap;
        private BasicToggleRow cb_SpraySystem;
        private BasicToggleRow cb_AxiTop;
        /// <summary>
        /// BIR_ValueChanged keeps AirTemperature and LowAirTemperature in order, with the low value
        /// never above the design value.
        /// </summary>
        public BasicInputRow AirTemperature;
        public BasicInputRow HeightASL;
        public BasicInputRow LowAirTemperature;
        public BasicInputRow RelativeHumidity;
        public BasicInputRow WaterInTemperature;
        public BasicComboRow CalculationMethod;
        public BasicInputRow WaterFlow;
        public BasicInputRow WaterOutTemperature;
        /// <summary>
        /// Feeder list rebuilt by config_Changed from the calculator's available feeders.
        /// </summary>
        private BasicComboRow cbo_CircuitFeeders;
        public BasicInputRow GlycolValue;
        public BasicInputRow SU_Kair;
        public BasicInputRow SU_FinsSpacing;
        /// <summary>
        /// Filled by UpdatePrices and restored from saved options. Its visibility decides whether
        /// prices are saved.
        /// </summary>
        private BasicPriceGrid UnitPriceGrid;
        /// <summary>
        /// Fan speed slider, shown only for inverter fans. Its minimum comes from FanBounds.Item1.
        /// </summary>
        private BasicSlider SpeedBar;
        public BasicInputRow SU_Feeders;

        /// <summary>
        /// Releases the designer components, then lets the base panel dispose the rest.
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
        /// Designer code: creates every control, stacks them with Dock = Top in their containers,
        /// and sets placeholder captions and sizes. OnLoad and Setup later replace the captions and
        /// values.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel_configurator = new System.Windows.Forms.Panel();
            this.cbo_InstallationType = new BasicComboRow();
            this.cbo_FinsType = new BasicComboRow();
            this.cbo_CoilRows = new BasicComboRow();
            this.SpeedBar = new BasicSlider();
            this.cbo_FanFamilies = new BasicComboRow();
            this.cbo_FanNumbers = new BasicComboRow();
            this.cbo_FanDiameters = new BasicComboRow();
            this.BoxMethod = new BasicInputRow();
            this.Glycol = new BasicComboRow();
            this.Description_box = new System.Windows.Forms.Panel();
            this.Description_innerBox = new System.Windows.Forms.Panel();
            this.Description_Text = new System.Windows.Forms.TextBox();
            this.Description_Caption = new System.Windows.Forms.Label();
            this.cb_AxiTop = new BasicToggleRow();
            this.cb_SpraySystem = new BasicToggleRow();
            this.cb_OxyVap = new BasicToggleRow();
            this.AirTemperature = new BasicInputRow();
            this.HeightASL = new BasicInputRow();
            this.LowAirTemperature = new BasicInputRow();
            this.RelativeHumidity = new BasicInputRow();
            this.WaterInTemperature = new BasicInputRow();
            this.CalculationMethod = new BasicComboRow();
            this.WaterFlow = new BasicInputRow();
            this.WaterOutTemperature = new BasicInputRow();
            this.GlycolValue = new BasicInputRow();
            this.cbo_CircuitFeeders = new BasicComboRow();
            this.SU_Kair = new BasicInputRow();
            this.SU_FinsSpacing = new BasicInputRow();
            this.UnitPriceGrid = new BasicPriceGrid();
            this.SU_Feeders = new BasicInputRow();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.panel_configurator.SuspendLayout();
            this.Description_box.SuspendLayout();
            this.Description_innerBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Size = new System.Drawing.Size(333, 519);
            // 
            // control_container
            // 
            this.control_container.Controls.Add(this.SU_Feeders);
            this.control_container.Controls.Add(this.SU_Kair);
            this.control_container.Controls.Add(this.SU_FinsSpacing);
            this.control_container.Controls.Add(this.cbo_CircuitFeeders);
            this.control_container.Controls.Add(this.GlycolValue);
            this.control_container.Controls.Add(this.Glycol);
            this.control_container.Controls.Add(this.WaterFlow);
            this.control_container.Controls.Add(this.WaterOutTemperature);
            this.control_container.Controls.Add(this.CalculationMethod);
            this.control_container.Controls.Add(this.WaterInTemperature);
            this.control_container.Controls.Add(this.RelativeHumidity);
            this.control_container.Controls.Add(this.HeightASL);
            this.control_container.Controls.Add(this.LowAirTemperature);
            this.control_container.Controls.Add(this.AirTemperature);
            this.control_container.Controls.Add(this.BoxMethod);
            this.control_container.Controls.Add(this.cb_OxyVap);
            this.control_container.Controls.Add(this.cb_SpraySystem);
            this.control_container.Controls.Add(this.cb_AxiTop);
            this.control_container.Controls.Add(this.UnitPriceGrid);
            this.control_container.Controls.Add(this.panel_configurator);
            this.control_container.Controls.Add(this.Description_box);
            this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
            this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
            this.control_container.Size = new System.Drawing.Size(512, 1701);
            // 
            // data_container
            // 
            this.data_container.Size = new System.Drawing.Size(528, 520);
            // 
            // panel_configurator
            // 
            this.panel_configurator.AutoSize = true;
            this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel_configurator.BackColor = System.Drawing.Color.White;
            this.panel_configurator.Controls.Add(this.cbo_InstallationType);
            this.panel_configurator.Controls.Add(this.cbo_FinsType);
            this.panel_configurator.Controls.Add(this.cbo_CoilRows);
            this.panel_configurator.Controls.Add(this.SpeedBar);
            this.panel_configurator.Controls.Add(this.cbo_FanFamilies);
            this.panel_configurator.Controls.Add(this.cbo_FanNumbers);
            this.panel_configurator.Controls.Add(this.cbo_FanDiameters);
            this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_configurator.Location = new System.Drawing.Point(0, 86);
            this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
            this.panel_configurator.Name = "panel_configurator";
            this.panel_configurator.Size = new System.Drawing.Size(512, 448);
            this.panel_configurator.TabIndex = 1;
            // 
            // cbo_InstallationType
            // 
            this.cbo_InstallationType.BackColor = System.Drawing.Color.White;
            this.cbo_InstallationType.Caption = "caption";
            this.cbo_InstallationType.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_InstallationType.Hidden = new bool[0];
            this.cbo_InstallationType.Items = new string[0];
            this.cbo_InstallationType.Location = new System.Drawing.Point(0, 387);
            this.cbo_InstallationType.Name = "cbo_InstallationType";
            this.cbo_InstallationType.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_InstallationType.SelectedIndex = -1;
            this.cbo_InstallationType.Size = new System.Drawing.Size(512, 61);
            this.cbo_InstallationType.TabIndex = 6;
            this.cbo_InstallationType.TextNote = "";
            // 
            // cbo_FinsType
            // 
            this.cbo_FinsType.BackColor = System.Drawing.Color.White;
            this.cbo_FinsType.Caption = "caption";
            this.cbo_FinsType.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_FinsType.Hidden = new bool[0];
            this.cbo_FinsType.Items = new string[0];
            this.cbo_FinsType.Location = new System.Drawing.Point(0, 326);
            this.cbo_FinsType.Name = "cbo_FinsType";
            this.cbo_FinsType.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_FinsType.SelectedIndex = -1;
            this.cbo_FinsType.Size = new System.Drawing.Size(512, 61);
            this.cbo_FinsType.TabIndex = 5;
            this.cbo_FinsType.TextNote = "";
            // 
            // cbo_CoilRows
            // 
            this.cbo_CoilRows.BackColor = System.Drawing.Color.White;
            this.cbo_CoilRows.Caption = "caption";
            this.cbo_CoilRows.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_CoilRows.Hidden = new bool[0];
            this.cbo_CoilRows.Items = new string[0];
            this.cbo_CoilRows.Location = new System.Drawing.Point(0, 265);
            this.cbo_CoilRows.Name = "cbo_CoilRows";
            this.cbo_CoilRows.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_CoilRows.SelectedIndex = -1;
            this.cbo_CoilRows.Size = new System.Drawing.Size(512, 61);
            this.cbo_CoilRows.TabIndex = 4;
            this.cbo_CoilRows.TextNote = "";
            // 
            // SpeedBar
            // 
            this.SpeedBar.BackColor = System.Drawing.Color.White;
            this.SpeedBar.Caption = "caption";
            this.SpeedBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.SpeedBar.Location = new System.Drawing.Point(0, 183);
            this.SpeedBar.MinimumSize = new System.Drawing.Size(430, 82);
            this.SpeedBar.Name = "SpeedBar";
            this.SpeedBar.NoteText = "label1";
            this.SpeedBar.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.SpeedBar.ShowNote = true;
            this.SpeedBar.Size = new System.Drawing.Size(512, 82);
            this.SpeedBar.SliderSize = new System.Drawing.Size(9, 15);
            this.SpeedBar.TabIndex = 3;
            // 
            // cbo_FanFamilies
            // 
            this.cbo_FanFamilies.BackColor = System.Drawing.Color.White;
            this.cbo_FanFamilies.Caption = "caption";
            this.cbo_FanFamilies.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_FanFamilies.Hidden = new bool[0];
            this.cbo_FanFamilies.Items = new string[0];
            this.cbo_FanFamilies.Location = new System.Drawing.Point(0, 122);
            this.cbo_FanFamilies.Name = "cbo_FanFamilies";
            this.cbo_FanFamilies.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_FanFamilies.SelectedIndex = -1;
            this.cbo_FanFamilies.Size = new System.Drawing.Size(512, 61);
            this.cbo_FanFamilies.TabIndex = 2;
            this.cbo_FanFamilies.TextNote = "";
            // 
            // cbo_FanNumbers
            // 
            this.cbo_FanNumbers.BackColor = System.Drawing.Color.White;
            this.cbo_FanNumbers.Caption = "caption";
            this.cbo_FanNumbers.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_FanNumbers.Hidden = new bool[0];
            this.cbo_FanNumbers.Items = new string[0];
            this.cbo_FanNumbers.Location = new System.Drawing.Point(0, 61);
            this.cbo_FanNumbers.Name = "cbo_FanNumbers";
            this.cbo_FanNumbers.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_FanNumbers.SelectedIndex = -1;
            this.cbo_FanNumbers.Size = new System.Drawing.Size(512, 61);
            this.cbo_FanNumbers.TabIndex = 1;
            this.cbo_FanNumbers.TextNote = "";
            // 
            // cbo_FanDiameters
            // 
            this.cbo_FanDiameters.BackColor = System.Drawing.Color.White;
            this.cbo_FanDiameters.Caption = "caption";
            this.cbo_FanDiameters.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_FanDiameters.Hidden = new bool[0];
            this.cbo_FanDiameters.Items = new string[0];
            this.cbo_FanDiameters.Location = new System.Drawing.Point(0, 0);
            this.cbo_FanDiameters.Name = "cbo_FanDiameters";
            this.cbo_FanDiameters.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_FanDiameters.SelectedIndex = -1;
            this.cbo_FanDiameters.Size = new System.Drawing.Size(512, 61);
            this.cbo_FanDiameters.TabIndex = 0;
            this.cbo_FanDiameters.TextNote = "";
            // 
            // BoxMethod
            // 
            this.BoxMethod.BackColor = System.Drawing.Color.White;
            this.BoxMethod.Caption = "caption";
            this.BoxMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.BoxMethod.InputValue = 0d;
            this.BoxMethod.Location = new System.Drawing.Point(0, 791);
            this.BoxMethod.Name = "BoxMethod";
            this.BoxMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.BoxMethod.ShowCaption = true;
            this.BoxMethod.ShowPercentage = false;
            this.BoxMethod.ShowSymbolPane = true;
            this.BoxMethod.Size = new System.Drawing.Size(512, 61);
            this.BoxMethod.TabIndex = 6;
            this.BoxMethod.TextNote = "";
            // 
            // Glycol
            // 
            this.Glycol.BackColor = System.Drawing.Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
            this.Glycol.Hidden = new bool[0];
            this.Glycol.Items = new string[0];
            this.Glycol.Location = new System.Drawing.Point(0, 1340);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.Glycol.SelectedIndex = -1;
            this.Glycol.Size = new System.Drawing.Size(512, 61);
            this.Glycol.TabIndex = 15;
            this.Glycol.TextNote = "";
            // 
            // Description_box
            // 
            this.Description_box.Controls.Add(this.Description_innerBox);
            this.Description_box.Controls.Add(this.Description_Caption);
            this.Description_box.Dock = System.Windows.Forms.DockStyle.Top;
            this.Description_box.Location = new System.Drawing.Point(0, 25);
            this.Description_box.Name = "Description_box";
            this.Description_box.Padding = new System.Windows.Forms.Padding(7, 0, 7, 0);
            this.Description_box.Size = new System.Drawing.Size(512, 61);
            this.Description_box.TabIndex = 0;
            // 
            // Description_innerBox
            // 
            this.Description_innerBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.Description_innerBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Description_innerBox.Controls.Add(this.Description_Text);
            this.Description_innerBox.Location = new System.Drawing.Point(10, 26);
            this.Description_innerBox.Name = "Description_innerBox";
            this.Description_innerBox.Size = new System.Drawing.Size(493, 29);
            this.Description_innerBox.TabIndex = 1;
            // 
            // Description_Text
            // 
            this.Description_Text.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.Description_Text.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Description_Text.Location = new System.Drawing.Point(8, 7);
            this.Description_Text.MaxLength = 255;
            this.Description_Text.Name = "Description_Text";
            this.Description_Text.Size = new System.Drawing.Size(476, 13);
            this.Description_Text.TabIndex = 0;
            // 
            // Description_Caption
            // 
            this.Description_Caption.AutoSize = true;
            this.Description_Caption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Description_Caption.ForeColor = System.Drawing.Color.SteelBlue;
            this.Description_Caption.Location = new System.Drawing.Point(7, 4);
            this.Description_Caption.Name = "Description_Caption";
            this.Description_Caption.Size = new System.Drawing.Size(54, 17);
            this.Description_Caption.TabIndex = 0;
            this.Description_Caption.Text = "caption";
            // 
            // cb_AxiTop
            // 
            this.cb_AxiTop.BackColor = System.Drawing.Color.White;
            this.cb_AxiTop.Caption = "caption";
            this.cb_AxiTop.Checked = false;
            this.cb_AxiTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.cb_AxiTop.Location = new System.Drawing.Point(0, 635);
            this.cb_AxiTop.MinimumSize = new System.Drawing.Size(430, 52);
            this.cb_AxiTop.Name = "cb_AxiTop";
            this.cb_AxiTop.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cb_AxiTop.PullRight = false;
            this.cb_AxiTop.Size = new System.Drawing.Size(512, 52);
            this.cb_AxiTop.TabIndex = 3;
            // 
            // cb_SpraySystem
            // 
            this.cb_SpraySystem.BackColor = System.Drawing.Color.White;
            this.cb_SpraySystem.Caption = "caption";
            this.cb_SpraySystem.Checked = false;
            this.cb_SpraySystem.Dock = System.Windows.Forms.DockStyle.Top;
            this.cb_SpraySystem.Location = new System.Drawing.Point(0, 687);
            this.cb_SpraySystem.MinimumSize = new System.Drawing.Size(430, 52);
            this.cb_SpraySystem.Name = "cb_SpraySystem";
            this.cb_SpraySystem.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cb_SpraySystem.PullRight = false;
            this.cb_SpraySystem.Size = new System.Drawing.Size(512, 52);
            this.cb_SpraySystem.TabIndex = 4;
            // 
            // cb_OxyVap
            // 
            this.cb_OxyVap.BackColor = System.Drawing.Color.White;
            this.cb_OxyVap.Caption = "caption";
            this.cb_OxyVap.Checked = false;
            this.cb_OxyVap.Dock = System.Windows.Forms.DockStyle.Top;
            this.cb_OxyVap.Location = new System.Drawing.Point(0, 739);
            this.cb_OxyVap.MinimumSize = new System.Drawing.Size(430, 52);
            this.cb_OxyVap.Name = "cb_OxyVap";
            this.cb_OxyVap.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cb_OxyVap.PullRight = false;
            this.cb_OxyVap.Size = new System.Drawing.Size(512, 52);
            this.cb_OxyVap.TabIndex = 5;
            // 
            // AirTemperature
            // 
            this.AirTemperature.BackColor = System.Drawing.Color.White;
            this.AirTemperature.Caption = "caption";
            this.AirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.AirTemperature.InputValue = 0d;
            this.AirTemperature.Location = new System.Drawing.Point(0, 852);
            this.AirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.AirTemperature.Name = "AirTemperature";
            this.AirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.AirTemperature.ShowCaption = true;
            this.AirTemperature.ShowPercentage = false;
            this.AirTemperature.ShowSymbolPane = true;
            this.AirTemperature.Size = new System.Drawing.Size(512, 61);
            this.AirTemperature.TabIndex = 7;
            this.AirTemperature.TextNote = "";
            // 
            // HeightASL
            // 
            this.HeightASL.BackColor = System.Drawing.Color.White;
            this.HeightASL.Caption = "caption";
            this.HeightASL.Dock = System.Windows.Forms.DockStyle.Top;
            this.HeightASL.InputValue = null;
            this.HeightASL.Location = new System.Drawing.Point(0, 974);
            this.HeightASL.Name = "HeightASL";
            this.HeightASL.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.HeightASL.ShowCaption = true;
            this.HeightASL.ShowPercentage = false;
            this.HeightASL.ShowSymbolPane = true;
            this.HeightASL.Size = new System.Drawing.Size(512, 61);
            this.HeightASL.TabIndex = 9;
            this.HeightASL.TextNote = "";
            // 
            // LowAirTemperature
            // 
            this.LowAirTemperature.BackColor = System.Drawing.Color.White;
            this.LowAirTemperature.Caption = "caption";
            this.LowAirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.LowAirTemperature.InputValue = 0d;
            this.LowAirTemperature.Location = new System.Drawing.Point(0, 913);
            this.LowAirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.LowAirTemperature.Name = "LowAirTemperature";
            this.LowAirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.LowAirTemperature.ShowCaption = true;
            this.LowAirTemperature.ShowPercentage = false;
            this.LowAirTemperature.ShowSymbolPane = true;
            this.LowAirTemperature.Size = new System.Drawing.Size(512, 61);
            this.LowAirTemperature.TabIndex = 8;
            this.LowAirTemperature.TextNote = "";
            // 
            // RelativeHumidity
            // 
            this.RelativeHumidity.BackColor = System.Drawing.Color.White;
            this.RelativeHumidity.Caption = "caption";
            this.RelativeHumidity.Dock = System.Windows.Forms.DockStyle.Top;
            this.RelativeHumidity.InputValue = 0d;
            this.RelativeHumidity.Location = new System.Drawing.Point(0, 1035);
            this.RelativeHumidity.MinimumSize = new System.Drawing.Size(430, 61);
            this.RelativeHumidity.Name = "RelativeHumidity";
            this.RelativeHumidity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.RelativeHumidity.ShowCaption = true;
            this.RelativeHumidity.ShowPercentage = false;
            this.RelativeHumidity.ShowSymbolPane = true;
            this.RelativeHumidity.Size = new System.Drawing.Size(512, 61);
            this.RelativeHumidity.TabIndex = 10;
            this.RelativeHumidity.TextNote = "";
            // 
            // WaterInTemperature
            // 
            this.WaterInTemperature.BackColor = System.Drawing.Color.White;
            this.WaterInTemperature.Caption = "caption";
            this.WaterInTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterInTemperature.InputValue = 0d;
            this.WaterInTemperature.Location = new System.Drawing.Point(0, 1096);
            this.WaterInTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterInTemperature.Name = "WaterInTemperature";
            this.WaterInTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterInTemperature.ShowCaption = true;
            this.WaterInTemperature.ShowPercentage = false;
            this.WaterInTemperature.ShowSymbolPane = true;
            this.WaterInTemperature.Size = new System.Drawing.Size(512, 61);
            this.WaterInTemperature.TabIndex = 11;
            this.WaterInTemperature.TextNote = "";
            // 
            // CalculationMethod
            // 
            this.CalculationMethod.BackColor = System.Drawing.Color.White;
            this.CalculationMethod.Caption = "caption";
            this.CalculationMethod.Dock = System.Windows.Forms.DockStyle.Top;
            this.CalculationMethod.Hidden = new bool[0];
            this.CalculationMethod.Items = new string[0];
            this.CalculationMethod.Location = new System.Drawing.Point(0, 1157);
            this.CalculationMethod.MinimumSize = new System.Drawing.Size(430, 61);
            this.CalculationMethod.Name = "CalculationMethod";
            this.CalculationMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.CalculationMethod.SelectedIndex = -1;
            this.CalculationMethod.Size = new System.Drawing.Size(512, 61);
            this.CalculationMethod.TabIndex = 12;
            this.CalculationMethod.TextNote = "";
            // 
            // WaterFlow
            // 
            this.WaterFlow.BackColor = System.Drawing.Color.White;
            this.WaterFlow.Caption = "caption";
            this.WaterFlow.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterFlow.InputValue = 0d;
            this.WaterFlow.Location = new System.Drawing.Point(0, 1279);
            this.WaterFlow.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterFlow.Name = "WaterFlow";
            this.WaterFlow.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterFlow.ShowCaption = true;
            this.WaterFlow.ShowPercentage = false;
            this.WaterFlow.ShowSymbolPane = true;
            this.WaterFlow.Size = new System.Drawing.Size(512, 61);
            this.WaterFlow.TabIndex = 14;
            this.WaterFlow.TextNote = "";
            // 
            // WaterOutTemperature
            // 
            this.WaterOutTemperature.BackColor = System.Drawing.Color.White;
            this.WaterOutTemperature.Caption = "caption";
            this.WaterOutTemperature.Dock = System.Windows.Forms.DockStyle.Top;
            this.WaterOutTemperature.InputValue = 0d;
            this.WaterOutTemperature.Location = new System.Drawing.Point(0, 1218);
            this.WaterOutTemperature.MinimumSize = new System.Drawing.Size(430, 61);
            this.WaterOutTemperature.Name = "WaterOutTemperature";
            this.WaterOutTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.WaterOutTemperature.ShowCaption = true;
            this.WaterOutTemperature.ShowPercentage = false;
            this.WaterOutTemperature.ShowSymbolPane = true;
            this.WaterOutTemperature.Size = new System.Drawing.Size(512, 61);
            this.WaterOutTemperature.TabIndex = 13;
            this.WaterOutTemperature.TextNote = "";
            // 
            // GlycolValue
            // 
            this.GlycolValue.BackColor = System.Drawing.Color.White;
            this.GlycolValue.Caption = "caption";
            this.GlycolValue.Dock = System.Windows.Forms.DockStyle.Top;
            this.GlycolValue.InputValue = 0d;
            this.GlycolValue.Location = new System.Drawing.Point(0, 1401);
            this.GlycolValue.MinimumSize = new System.Drawing.Size(430, 40);
            this.GlycolValue.Name = "GlycolValue";
            this.GlycolValue.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.GlycolValue.ShowCaption = false;
            this.GlycolValue.ShowPercentage = false;
            this.GlycolValue.ShowSymbolPane = true;
            this.GlycolValue.Size = new System.Drawing.Size(512, 40);
            this.GlycolValue.TabIndex = 16;
            this.GlycolValue.TextNote = "";
            // 
            // cbo_CircuitFeeders
            // 
            this.cbo_CircuitFeeders.BackColor = System.Drawing.Color.White;
            this.cbo_CircuitFeeders.Caption = "caption";
            this.cbo_CircuitFeeders.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbo_CircuitFeeders.Hidden = new bool[0];
            this.cbo_CircuitFeeders.Items = new string[0];
            this.cbo_CircuitFeeders.Location = new System.Drawing.Point(0, 1441);
            this.cbo_CircuitFeeders.Name = "cbo_CircuitFeeders";
            this.cbo_CircuitFeeders.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.cbo_CircuitFeeders.SelectedIndex = -1;
            this.cbo_CircuitFeeders.Size = new System.Drawing.Size(512, 61);
            this.cbo_CircuitFeeders.TabIndex = 17;
            this.cbo_CircuitFeeders.TextNote = "";
            // 
            // SU_Kair
            // 
            this.SU_Kair.BackColor = System.Drawing.Color.White;
            this.SU_Kair.Caption = "caption";
            this.SU_Kair.Dock = System.Windows.Forms.DockStyle.Top;
            this.SU_Kair.InputValue = 0d;
            this.SU_Kair.Location = new System.Drawing.Point(0, 1563);
            this.SU_Kair.MinimumSize = new System.Drawing.Size(430, 61);
            this.SU_Kair.Name = "SU_Kair";
            this.SU_Kair.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.SU_Kair.ShowCaption = true;
            this.SU_Kair.ShowPercentage = false;
            this.SU_Kair.ShowSymbolPane = true;
            this.SU_Kair.Size = new System.Drawing.Size(512, 61);
            this.SU_Kair.TabIndex = 19;
            this.SU_Kair.TextNote = "";
            // 
            // SU_FinsSpacing
            // 
            this.SU_FinsSpacing.BackColor = System.Drawing.Color.White;
            this.SU_FinsSpacing.Caption = "caption";
            this.SU_FinsSpacing.Dock = System.Windows.Forms.DockStyle.Top;
            this.SU_FinsSpacing.InputValue = 0d;
            this.SU_FinsSpacing.Location = new System.Drawing.Point(0, 1502);
            this.SU_FinsSpacing.MinimumSize = new System.Drawing.Size(430, 61);
            this.SU_FinsSpacing.Name = "SU_FinsSpacing";
            this.SU_FinsSpacing.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.SU_FinsSpacing.ShowCaption = true;
            this.SU_FinsSpacing.ShowPercentage = false;
            this.SU_FinsSpacing.ShowSymbolPane = true;
            this.SU_FinsSpacing.Size = new System.Drawing.Size(512, 61);
            this.SU_FinsSpacing.TabIndex = 18;
            this.SU_FinsSpacing.TextNote = "";
            // 
            // UnitPriceGrid
            // 
            this.UnitPriceGrid.AutoSize = true;
            this.UnitPriceGrid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.UnitPriceGrid.Caption = "Set and show the price";
            this.UnitPriceGrid.Dock = System.Windows.Forms.DockStyle.Top;
            this.UnitPriceGrid.IsPartial = false;
            this.UnitPriceGrid.Location = new System.Drawing.Point(0, 534);
            this.UnitPriceGrid.MinimumSize = new System.Drawing.Size(430, 101);
            this.UnitPriceGrid.Name = "UnitPriceGrid";
            this.UnitPriceGrid.Size = new System.Drawing.Size(512, 101);
            this.UnitPriceGrid.TabIndex = 2;
            // 
            // SU_Feeders
            // 
            this.SU_Feeders.BackColor = System.Drawing.Color.White;
            this.SU_Feeders.Caption = "caption";
            this.SU_Feeders.Dock = System.Windows.Forms.DockStyle.Top;
            this.SU_Feeders.InputValue = 0d;
            this.SU_Feeders.Location = new System.Drawing.Point(0, 1624);
            this.SU_Feeders.MinimumSize = new System.Drawing.Size(430, 61);
            this.SU_Feeders.Name = "SU_Feeders";
            this.SU_Feeders.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
            this.SU_Feeders.ShowCaption = true;
            this.SU_Feeders.ShowPercentage = false;
            this.SU_Feeders.ShowSymbolPane = true;
            this.SU_Feeders.Size = new System.Drawing.Size(512, 61);
            this.SU_Feeders.TabIndex = 20;
            this.SU_Feeders.TextNote = "";
            // 
            // Check_DC
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "Check_DC";
            this.Size = new System.Drawing.Size(890, 519);
            this.control_container.ResumeLayout(false);
            this.control_container.PerformLayout();
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.panel_configurator.ResumeLayout(false);
            this.Description_box.ResumeLayout(false);
            this.Description_box.PerformLayout();
            this.Description_innerBox.ResumeLayout(false);
            this.Description_innerBox.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
