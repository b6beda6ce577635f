/*
 * Drives one remote-condenser selection screen from choosing a unit to printing its report. Fan
 * diameter, fan count, fan family and coil rows are chained combos, each filled from a families
 * DataTable filtered by the choices above it. Every change goes through config_Changed, which
 * copies the controls into the shared sRCDC in UnitData and calls LoadValues on it. Calculate
 * checks the unit with the calculator object, builds a PageDocument and shows it in a separate
 * results panel. SaveSelectionData writes an [options, unit] JSON pair, which the List<JToken>
 * constructor and OnLoad read back. Setup and OnLoad must run before the control handlers are
 * attached, and the code attaches them last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using Selection.remote_condenser;
using System.IO;
using static zentaVio.Generic;
using zentaVio;
using static Aldenex.RCDCSelector.Calculator;
using PageDocument.Renderers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing;
using Magellano.CloudingService;
using PageDocument;
using System.Diagnostics;
using System.Text;
using System.Web;
using TradeWright.UI.Forms;
using Aldenex.RCDCSelector;

namespace Magellano.Tools
{
    public partial class Check_RC : BackPanel
    {
        /// <summary>
        /// Family rows loaded in Setup. UpdateTopCombos changes the Sort and RowFilter of this
        /// table's single DefaultView on every pass, so any other reader of DefaultView sees
        /// whichever filter was set last.
        /// </summary>
        DataTable units;
        /// <summary>
        /// Guards against re-entry: if filling a lower combo raises ItemChanged and that calls
        /// UpdateTopCombos again, the nested call returns at once and the outer pass finishes the
        /// cascade.
        /// </summary>
        bool isUpdatingTopCombox;
        /// <summary>
        /// Calculator instance created by reflection in Setup. It holds the input limits, the
        /// accessory availability per fan size, VerifyUnit and the report notes. config_Changed
        /// treats a null instance as "no calculation possible".
        /// </summary>
        _Base uCalc;
        /// <summary>
        /// The working unit. It is null for a new selection until config_Changed first finds every
        /// mandatory combo filled. Two of the constructors fill it from outside instead.
        /// </summary>
        sRCDC UnitData;
        /// <summary>
        /// Last built report. The save, print, mail and clipboard branches all export this
        /// instance, so it must be rebuilt with buildResults before they reflect a change.
        /// </summary>
        Document result_document;
        /// <summary>
        /// Results panel made on each Calculate. buildResults does nothing while it is null, so a
        /// measure or language change before the first Calculate only updates the inputs.
        /// </summary>
        BackPanel show_results;
        /// <summary>
        /// Item1 is the speed slider's minimum. Item2 and Item3 are the thresholds for the red and
        /// yellow zones. With the default (100, 0, 0), no value is below 0, so every slider value
        /// shows green and BuildDocument never adds the low-modulation alert.
        /// </summary>
        Tuple<int, int, int> FanBounds = new Tuple<int, int, int>(100, 0, 0);

        /// <summary>
        /// Chosen measure system as an enum. It is saved into the selection JSON and pushed into
        /// the calculator and the temperature inputs by UpdateMeasureSystem.
        /// </summary>
        MeasureSystems mSystem;
        /// <summary>
        /// Converter whose IsMetricLength decides whether BoxMethod and HeightASL are shown in
        /// metres or feet. Every length read or write in this class checks it.
        /// </summary>
        zentaVio.Generic.MeasureSystem mSystem_converter;
        /// <summary>
        /// Report language. Null means the application default. The ChangeApplicationLanguage
        /// branch sets it, and every Calculate resets it to null.
        /// </summary>
        string current_language = null;

        string unit_code;
        string unit_shortName;
        string unit_fullName;
        WinFormRenderer2 winRender;
        /// <summary>
        /// Serialized options object of a reopened selection. When it is not null, OnLoad restores
        /// buttons, measure system and prices from it, and Setup keeps the measure system that
        /// OnLoad restored.
        /// </summary>
        string jsonFormOptions = null;

        /// <summary>
        /// Fresh selection for a unit code. UnitData stays null, so Setup leaves the combos as
        /// UpdateTopCombos fills them.
        /// </summary>
        public Check_RC(string unitCode)
        {
            this.InitializeComponent();
            this.unit_code = unitCode;
            this.Title = zentaVio.Generic.GetUnitFullName(this.unit_code);
            this.InitCheck();
        }
        /// <summary>
        /// Opens an existing unit, as Clone does. It stores the result of Calculator.Clone rather
        /// than the instance passed in, and the unit family becomes the unit code.
        /// </summary>
        public Check_RC(sRCDC unitData)
        {
            this.InitializeComponent();

            this.UnitData = Aldenex.RCDCSelector.Calculator.Clone(unitData);
            this.unit_code = unitData.UnitFamily;
            this.Title = zentaVio.Generic.GetUnitFullName(this.unit_code);
            this.InitCheck();
        }
        /// <summary>
        /// Reopens a saved selection. Element 0 is the options object and element 1 is the sRCDC,
        /// matching the pair built by SaveSelectionData.
        /// </summary>
        public Check_RC(List<JToken> selectionObject)
        {
            this.InitializeComponent();

            // Any exception here is swallowed, for example a list with fewer than two elements or
            // JSON that does not map to sRCDC. InitCheck is then skipped, so the panel gets
            // neither its buttons nor its click and resize handlers.
            try
            {
                this.UnitData = selectionObject[1].ToObject<sRCDC>();
                this.unit_code = this.UnitData.UnitFamily;
                this.Title = zentaVio.Generic.GetUnitFullName(this.unit_code);

                // An options object with no values is treated like a fresh selection:
                // jsonFormOptions stays null and OnLoad restores nothing.
                if (selectionObject[0].HasValues == true)
                {
                    this.jsonFormOptions = JsonConvert.SerializeObject(selectionObject[0]);
                }
                this.InitCheck();
            }
            catch { }
        }
        /// <summary>
        /// The short and full names are filled only in Setup, which runs from OnLoad. Before the
        /// panel is loaded these two properties return null.
        /// </summary>
        public string UnitCode { get { return this.unit_code; } }
        public string UnitShortName { get { return this.unit_shortName; } }
        public string UnitFullName { get { return this.unit_fullName; } }

        /// <summary>
        /// Shared tail of every constructor. It decides which bottom buttons exist and subscribes
        /// the click and resize handlers once per instance.
        /// </summary>
        void InitCheck()
        {
            // Reset superuser
            MySession.Current.SuperUser = false;

            // DEFAULT BUTTONS
            this.ShowButtons = BottomButtons.Calculate | BottomButtons.exportDWG | BottomButtons.Accessories;
            // Each optional button is added only when its application feature flag is on. The
            // three base buttons are always present.
            if (zentaVio.AppFeatures.ShowMeasures)
                this.ShowButtons |= BottomButtons.ChangeMeasureSystem;
            if (zentaVio.AppFeatures.ShowDocumentation)
            {
                this.ShowButtons |= BottomButtons.ShowDocumentation | BottomButtons.ChangeApplicationLanguage;
                // ShowDocumentation stays visible but is disabled when the unit has no documents.
                // Calculate later reads this enabled state to decide whether the results panel
                // offers the button too.
                this.BottomButtonEnable(BottomButtons.ShowDocumentation, zentaVio.Generic.hasDocuments(this.unit_code));
            }
            if (Common.showSuperUser == true)
                this.ShowButtons |= BottomButtons.SuperUser;

            // The exportDWG button keeps its role but shows the Sizes caption.
            this.BottomButtonTextChange(BottomButtons.exportDWG, valnoLio.Selection.Sizes);

            // The same handler is later attached to the results panel. Its branches therefore
            // serve the buttons of both panels, told apart only by e.FiredButton.
            this.ClickedButton += new EventHandler<ButtonsArgs>(this.BottomButtons_Click);
            this.SizeChanged += Check_SizeChanged;
        }
        /// <summary>
        /// Builds the working state in a fixed order. It sets names and language, the measure
        /// system, the fixed combos, the calculator, the family cascade, the input ranges, an
        /// optional note, the unit conversion, restored values from UnitData, and finally a first
        /// config_Changed. OnLoad calls it after any JSON options have been applied.
        /// </summary>
        void Setup()
        {
            // Set selection tabpage title
            Common.FindControl<TabPage>(this).Text = this.Title;

            // Names
            zentaVio.Generic.GetUnitNames(this.unit_code, out this.unit_shortName, out this.unit_fullName);

            // set current language to application default
            this.current_language = null;

            // Measure: a reopened selection keeps the system OnLoad restored from its options
            if (this.jsonFormOptions == null)
            {
                // The measure system defaults from the global settings only for a fresh selection.
                // International is the fallback when the setting is neither Imperial nor Custom.
                this.mSystem = MeasureSystems.International;   // International
                if (Settings.MeasureSystem.SystemIndex == MeasureSystem.Systems.Imperial)
                    this.mSystem = MeasureSystems.Imperial;        // Imperial
                if (Settings.MeasureSystem.SystemIndex == MeasureSystem.Systems.Custom)
                    this.mSystem = MeasureSystems.UserDefined;          // Userdefined
            }

            // UpdateMeasureSystem later reconfigures this converter, or replaces it in the
            // UserDefined case, according to mSystem.
            this.mSystem_converter = MySession.Current.AppSystem;

            // Simple configs
            this.cbo_FinsType.Setup(new string[] { valnoLio.GeneralData.FinsType_1, valnoLio.GeneralData.FinsType_2 }, new int[] { 0, 1 }.Cast<object>().ToArray());
            // The stored values 0 and 1 equal the item indexes. SetOperatingData casts
            // SelectedIndex straight to FinsTypes and InstallationTypes, so the order of these
            // entries must match those enums.
            this.cbo_InstallationType.Setup(new string[] { valnoLio.Selection.InstallationType_1, valnoLio.Selection.InstallationType_2 }, new int[] { 0, 1 }.Cast<object>().ToArray());
            // Every RefrigerantTypes value except 0 becomes an entry. The enum name is shown and
            // the integer is stored. SetOperatingData casts SelectedValue back to
            // RefrigerantTypes, and restoring uses SetByValue with the same integer.
            int[] refrigerants = Enum.GetValues(typeof(RefrigerantTypes)).Cast<int>().Where(o => o != 0).ToArray();
            this.cbo_Refrigerant.Setup(refrigerants.Select(o => Enum.GetName(typeof(RefrigerantTypes), o)).ToArray(), refrigerants.Cast<object>().ToArray());

            // Result document
            this.result_document = new Document();

            // Main object
            System.Reflection.Assembly assembly = typeof(zentaVio.Generic).Assembly;
            // The type name is "Selection.remote_condenser." plus the unit code, looked up in the
            // assembly that contains zentaVio.Generic. CreateInstance returns null when no such
            // type exists.
            this.uCalc = (_Base)assembly.CreateInstance("Selection.remote_condenser." + this.unit_code);

            // Loading families
            this.units = Loaders.LoadFamilies(FamilyTypes.FAMILY, unit_code);

            // Update configurators
            UpdateTopCombos(0);

            // Prepare object for localizations
            LoadLocalizationsForAccessories(MySession.Current.oLang.Application);

            // Put up the data
            this.FillUpData();

            // NOTICE to the user for thos units
            if (Common.ResX(zentaVio.Generic.ResourceManagers.config, "note_" + this.unit_code) != "")
            {
                // Added only when the config resources hold a non-empty "note_" entry for this
                // unit code. The label is created once per Setup.
                Label lbl = new Label();
                lbl.Dock = DockStyle.Top;
                lbl.Text = Common.ResX(zentaVio.Generic.ResourceManagers.config, "note_" + this.unit_code);
                // A maximum height of 0 leaves the height free, so AutoSize wraps the text to the
                // container width instead of widening it.
                lbl.MaximumSize = new Size(control_container.Width, 0);
                lbl.Padding = new Padding(0, 16, 0, 16);
                lbl.AutoSize = true;
                lbl.Font = new Font(lbl.Font, FontStyle.Italic);
                control_container.Controls.Add(lbl);
                // With Dock set to Top, moving the label to the front of the z-order makes it dock
                // last. It therefore sits below the other top-docked rows.
                lbl.BringToFront();
            }

            // Set (init) the correct systems
            this.UpdateMeasureSystem();

            // If a calculator object exists -> set selection mode -> update UI
            if (this.UnitData != null)
            {
                // Restores an existing unit top-down. Each combo is set and then UpdateTopCombos
                // is called for the next level, because a lower combo's items depend on the choice
                // above it. The handlers are not attached yet, so these assignments trigger no
                // recalculation.
                this.Description_Text.Text = this.UnitData.Description;
                this.cbo_FanDiameters.SetByValue(this.UnitData.Fans.Diameter);
                this.UpdateTopCombos(1);
                this.cbo_FanNumbers.SetByValue(this.UnitData.Fans.Number);
                this.UpdateTopCombos(2);
                this.cbo_FanFamilies.SetByValue(this.UnitData.Fans.FanCode);
                this.UpdateTopCombos(3);
                // The slider is shown only for inverter fans. Its value comes from the saved work
                // percentage.
                this.SpeedBar.Value = this.UnitData.Fans.WorkPercentage;
                this.SpeedBar.Visible = this.UnitData.Fans.isInverter;
                this.cbo_CoilRows.SetByValue(this.UnitData.Exchangers.CoilRows);
                this.UpdateTopCombos(4);
                this.cbo_FinsType.SetByValue((int)this.UnitData.Exchangers.FinsType);
                this.cbo_InstallationType.SetByValue((int)this.UnitData.Installation);
                this.cbo_Refrigerant.SetByValue((int)this.UnitData.Refrigerant);

                // The three option toggles are read from the on-board flags of the unit's results.
                this.cb_AxiTop.Checked = this.UnitData.Results.AxiTop.isOnBoard;
                this.cb_SpraySystem.Checked = this.UnitData.Results.SpraySystem.isOnBoard;
                this.cb_OxyVap.Checked = this.UnitData.Results.OxyVap.isOnBoard;

                // PressureDistance is kept in metres. It is converted to feet only when the
                // display length is not metric.
                this.BoxMethod.InputValue = mSystem_converter.IsMetricLength() ? this.UnitData.Sounds.PressureDistance : zentaVio.Generic.ConvertTo((double)this.UnitData.Sounds.PressureDistance, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot).FullValue;
                this.AirTemperature.InputValue = this.UnitData.Results.Fans.InletTemperature;
                this.LowAirTemperature.InputValue = this.UnitData.Results.Fans.LowTemperature;
                // HeightASL follows the same rule: it is stored in metres and shown in feet when
                // the converter is not metric.
                if (mSystem_converter.IsMetricLength() == true)
                    this.HeightASL.InputValue = this.UnitData.Results.Fans.HeightASL;
                else
                    this.HeightASL.InputValue = zentaVio.Generic.ConvertTo(this.UnitData.Results.Fans.HeightASL, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot).FullValue;
                // Humidity and condensing temperature are copied without conversion. Their inputs
                // handle their own units through MeasureSystem.
                this.RelativeHumidity.InputValue = this.UnitData.Results.Fans.Humidity;
                this.CondensingTemperature.InputValue = this.UnitData.Results.Exchangers.CondensingTemperature;

                this.Description_Caption.Focus();
            }

            // Fillup goodies
            this.config_Changed();
        }
        /// <summary>
        /// The order here matters. Localization comes first, then captions, then base.OnLoad, then
        /// restoring the JSON options, then Setup, and the handlers last. Attaching the handlers
        /// after Setup keeps the programmatic combo and toggle changes made during setup from
        /// recalculating.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Localization (comes before setting up the controls because some controls need "loaded localization")
            Common.ApplyResourceToControl(zentaVio.Generic.ResourceManagers.config, this.control_container);

            // Adjust some labels
            this.Description_Caption.Text = valnoLio.LocMain.Cloud_Description_Watermark;
            // The configurator captions come from valnoLio resources. GetConfigCaptionLocalization
            // supplies the report captions separately, in the report language.
            this.cbo_FanDiameters.Caption = valnoLio.Selection.Diameter;
            this.cbo_FanNumbers.Caption = valnoLio.GeneralData.FanNumber;
            this.cbo_FanFamilies.Caption = valnoLio.GeneralData.FanType;
            this.cbo_CoilRows.Caption = valnoLio.GeneralData.CoilRows;
            this.cbo_FinsType.Caption = valnoLio.GeneralData.FinsType;
            this.cbo_FinsType.TextNote = valnoLio.Selection.RCDC_PaintedFinsWithAdiabaticCooling;
            this.cbo_InstallationType.Caption = valnoLio.Selection.InstallationType;
            this.cbo_Refrigerant.Caption = valnoLio.GeneralData.GasType;
            this.cb_AxiTop.Caption = valnoLio.GeneralData.RCDC_AxiTop;
            this.cb_SpraySystem.Caption = valnoLio.GeneralData.RCDC_SpraySystem;
            this.cb_OxyVap.Caption = valnoLio.GeneralData.RCDC_OxyVap;
            this.AirTemperature.Caption = valnoLio.Selection.tempAirbsExt;
            this.LowAirTemperature.Caption = valnoLio.Selection.tempAirMinExt;
            this.HeightASL.Caption = valnoLio.Selection.HeightASL;
            this.RelativeHumidity.Caption = valnoLio.Selection.relHumidityIn;
            this.CondensingTemperature.Caption = valnoLio.Selection.tempCondens;

            // The two custom override inputs have fixed English captions and start hidden. Only
            // superuser mode shows them, either from a restored selection or through the SuperUser
            // button.
            this.SU_FinsSpacing.Caption = "Fins spacing";
            this.SU_FinsSpacing.Visible = false;
            this.SU_Kair.Caption = "K Air";
            this.SU_Kair.Visible = false;

            // Prices are visible only for users with ShowIndexes, and never for units that
            // zentaVio.Generic.IsOOP reports.
            this.UnitPriceGrid.ShowPrices = MySession.Current.User.ShowIndexes && !zentaVio.Generic.IsOOP(this.unit_code);
            this.UnitPriceGrid.Setup(Settings.Prices.Multiplier, Settings.Prices.PercentOff_WW, Settings.Prices.Currency);

            // BasicSlider setup
            this.SpeedBar.ValueChanged += SpeedBar_ValueChanged;
            // The ValueChanged handler is attached before Setup. Setup's own value change can
            // therefore call SpeedBar_ValueChanged, which returns early unless UnitData is an
            // inverter unit.
            this.SpeedBar.Setup(valnoLio.Selection.FansModulation, 100, 30, 100, "%");
            this.SpeedBar.Visible = false;

            // Load subscribers run here, before the options are restored and before Setup builds
            // the combos.
            base.OnLoad(e);

            // Check if json is given -> load file contents
            if (this.jsonFormOptions != null)
            {
                // Only format versions 1 and 2 are restored. For any other version the options are
                // ignored, yet Setup still skips the default measure system because
                // jsonFormOptions is not null.
                JObject json = JObject.Parse(this.jsonFormOptions);
                int version = (int)json["version"];

                if (version == 1 || version == 2)
                {
                    // Superuser mode is restored only when the file carries the flag and the
                    // application allows superuser mode. The custom values come from the saved
                    // unit's Results.
                    if (json.ContainsKey("button_superuser") == true && Common.showSuperUser == true)
                    {
                        // Enabling SuperUser BUTTON must be done BEFORE loading input values ("SU_FinsSpacing" & "SU_Kair")
                        this.BottomButtonState(BottomButtons.SuperUser, true);

                        this.SU_FinsSpacing.Visible = true;
                        this.SU_FinsSpacing.InputValue = this.UnitData.Results.Exchangers.customFinsSpacing;
                        this.SU_Kair.Visible = true;
                        this.SU_Kair.InputValue = this.UnitData.Results.Fans.customKair;
                    }

                    // In versions 1 and 2, "button_compact" and "measure_system" are read without
                    // a presence check. measure_system holds the integer that SaveSelectionData
                    // wrote for the enum.
                    this.BottomButtonState(BottomButtons.CompactOutput, (bool)json["button_compact"]);
                    this.mSystem = (MeasureSystems)(int)json["measure_system"];

                    // Check prices only if they're enabled for the current user
                    if (json.ContainsKey("prices") == true && MySession.Current.User.ShowIndexes == true)
                    {
                        // Multiplier and currency are applied before the rows so the updated rows
                        // use the saved pricing settings.
                        this.UnitPriceGrid.IsPartial = (bool)json["prices"]["is_partial"];
                        this.UnitPriceGrid.UpdateInfo((double)json["prices"]["multiplier"], (string)json["prices"]["currency"]);

                        List<string> partialImport = new List<string>();
                        // Snapshot of the grid's rows as UpdatePrices filled them during
                        // construction. Each saved row is compared against it.
                        List<Tuple<string, string, double, int, int, double>> currentPricedItems = this.UnitPriceGrid.GetItems();

                        // Each saved row holds the six tuple items in order, as written by
                        // SaveSelectionData. A row whose code exists now but whose third value
                        // differs has its description added to the changed list. Example: saved
                        // ["unit", desc, 1200, …] against a current Item3 of 1250 lists desc.
                        foreach (JArray row in json["prices"]["rows"])
                        {
                            if (currentPricedItems.Any(o => o.Item1 == row[0].ToString() && o.Item3 != (double)row[2]))
                            {
                                partialImport.Add(row[1].ToString());
                            }

                            // UpdateRow receives element 4 before element 3. Keep this order when
                            // changing the row layout.
                            this.UnitPriceGrid.UpdateRow(row[0].ToString(), (int)row[4], (int)row[3]);
                        }

                        // One message lists every row whose stored value changed, one description
                        // per line.
                        if (partialImport.Count > 0)
                        {
                            // The cursor is reset first so the dialog does not show a wait cursor.
                            this.Cursor = Cursors.Default;
                            MessageBox.Show(Common.FindControl<MainForm>(this), valnoLio.LocMain.PricesChanged + string.Join("\n", partialImport.ToArray()), valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }

            // Common setup
            this.Setup();

            // Event handlers
            this.cbo_FanDiameters.ItemChanged += configCombos_ItemChanged;
            // The four cascade combos share one handler, which works out the cascade level from
            // the sender.
            this.cbo_FanNumbers.ItemChanged += configCombos_ItemChanged;
            this.cbo_FanFamilies.ItemChanged += configCombos_ItemChanged;
            this.cbo_CoilRows.ItemChanged += configCombos_ItemChanged;
            // Fins and installation type have their own handlers. The refrigerant combo has none,
            // so a refrigerant change reaches UnitData only at the next recalculation or at
            // Calculate.
            this.cbo_FinsType.ItemChanged += cbo_FinsType_ItemChanged;
            this.cbo_InstallationType.ItemChanged += cbo_InstallationType_ItemChanged;
            this.cb_AxiTop.ToggleChanged += cb_AxiTop_ItemChanged;
            this.cb_SpraySystem.ToggleChanged += cb_SpraySystem_ItemChanged;
            this.cb_OxyVap.ToggleChanged += cb_OxyVap_ItemChanged;
            // Only these three inputs react to changes. BoxMethod, HeightASL,
            // CondensingTemperature and the superuser inputs are read only when SetOperatingData
            // next runs.
            this.AirTemperature.ValueChanged += BIR_ValueChanged;
            this.LowAirTemperature.ValueChanged += BIR_ValueChanged;
            this.RelativeHumidity.ValueChanged += BIR_ValueChanged;

            // Default visibilities
            this.RelativeHumidity.Visible = this.cb_SpraySystem.Checked || this.cb_OxyVap.Checked;
        }
        // BasicSlider controls
        void SpeedBar_ValueChanged(object sender, EventArgs e)
        {
            // Colours the slider and writes its note from FanBounds, then puts the fan speed for
            // the chosen percentage in front of the note.
            BasicSlider bSlider = sender as BasicSlider;

            // Without an inverter unit the slider keeps its previous colour and note.
            if (this.UnitData == null || this.UnitData.Fans.isInverter == false)
            {
                return;
            }

            Color barColor;
            string noteText;

            // Example with FanBounds (30, 50, 70): a value of 20 gives the red zone, 45 the yellow
            // zone, and 70 or more the green zone, because the last test is a strict "less than"
            // against Item3.
            if (bSlider.Value < FanBounds.Item2)
            {
                barColor = System.Drawing.Color.OrangeRed;
                noteText = valnoLio.Selection.Fans_LowModulation;
            }
            else if (bSlider.Value < FanBounds.Item3)
            {
                barColor = System.Drawing.Color.Gold;
                noteText = valnoLio.Selection.Fans_MediumModulation;
            }
            else
            {
                barColor = System.Drawing.Color.LimeGreen;
                noteText = valnoLio.Selection.Fans_HighModulation;
            }

            bSlider.BarColor = barColor;
            bSlider.NoteText = noteText;

            if (this.UnitData != null)
            {
                // Display rpm next to the percentage
                int speed = (int)((double)this.UnitData.Fans.allSpeeds[0].Speed * ((double)bSlider.Value / 100d));

                // The speed is scaled from the first entry of allSpeeds, then clamped up to the
                // last entry. Example: a first speed of 900 rpm at 30 % gives 270. If the last
                // entry is 300, the note shows 300 rpm.
                if (speed < this.UnitData.Fans.allSpeeds[this.UnitData.Fans.allSpeeds.Length - 1].Speed)
                {
                    speed = this.UnitData.Fans.allSpeeds[this.UnitData.Fans.allSpeeds.Length - 1].Speed;
                }

                // The final note reads "<rpm> rpm - <zone text>". The zone text was chosen above.
                bSlider.NoteText = string.Format("{0} rpm - {1}", speed, bSlider.NoteText);
            }
        }

        // ConfigCombos methods
        void configCombos_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            // Maps the sender to the cascade level it starts. The diameters combo is level 1,
            // numbers 2, families 3 and coil rows 4. UpdateTopCombos(level) rebuilds only the
            // combos below that level.
            int changedLevel = 0;

            if (sender == this.cbo_FanDiameters)
                changedLevel = 1;
            if (sender == this.cbo_FanNumbers)
                changedLevel = 2;
            if (sender == this.cbo_FanFamilies)
                changedLevel = 3;
            if (sender == this.cbo_CoilRows)
                changedLevel = 4;

            // A sender that is none of the four combos only recalculates.
            if (changedLevel > 0)
            {
                this.UpdateTopCombos(changedLevel);
            }

            this.config_Changed();
        }
        /// <summary>
        /// Keeps the fins type at index 1 while the spray system or OxyVap is on. Any other choice
        /// is reverted before recalculating.
        /// </summary>
        void cbo_FinsType_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            if (this.cbo_FinsType.SelectedIndex != 1)
            {
                if (this.cb_SpraySystem.Checked || this.cb_OxyVap.Checked)
                {
                    // If this assignment raises ItemChanged again, the nested call sees index 1
                    // and does not assign again, so it cannot loop.
                    this.cbo_FinsType.SelectedIndex = 1;
                }
            }

            this.config_Changed();
        }
        void cbo_InstallationType_ItemChanged(object sender, BasicComboRow.SelectedItem e)
        {
            this.config_Changed();
        }

        // Toggle methods
        void cb_AxiTop_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
        {
            this.config_Changed();
        }
        /// <summary>
        /// The spray system and OxyVap exclude each other. Turning one on clears the other before
        /// recalculating.
        /// </summary>
        void cb_SpraySystem_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
        {
            if (this.cb_SpraySystem.Checked == true)
            {
                this.cb_OxyVap.Checked = false;
            }

            this.config_Changed();
        }
        void cb_OxyVap_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
        {
            if (this.cb_OxyVap.Checked == true)
            {
                this.cb_SpraySystem.Checked = false;
            }

            this.config_Changed();
        }
        
        // Events
        void Check_SizeChanged(object sender, EventArgs e)
        {
            // Resize the rendered results
            if (this.show_results != null && this.winRender != null && show_results.Visible == true)
            {
                this.winRender.ResizeControls(control_container.Width);
            }
        }

        // methodi private
        void UpdateTopCombos(int level)
        {
            int[] locData = null;

            // A nested call, for example from an ItemChanged raised by a Setup below, leaves at
            // once. The flag is cleared at the end of the outer call.
            if (this.isUpdatingTopCombox == true) return;

            this.isUpdatingTopCombox = true;

            // Without loaded families nothing is rebuilt, but the guard is still reset.
            if (this.units != null)
            {
                // Distinct FanSize values for the unit family, in ascending order. Example: rows
                // with FanSize 500, 500 and 630 give the items 500 and 630.
                if (level < 1)
                {
                    // diametro
                    this.units.DefaultView.Sort = "FanSize ASC";
                    // RowFilter is built by string concatenation. Numeric columns are compared
                    // unquoted and the UnitFamily and FanFamily columns are quoted.
                    this.units.DefaultView.RowFilter = "UnitFamily = '" + this.unit_code + "'";
                    locData = this.units.DefaultView.ToTable(true, "FanSize").Rows.OfType<DataRow>().Select(k => Convert.ToInt32(k[0])).ToArray();

                    this.cbo_FanDiameters.Setup(locData.Select(i => i.ToString()).ToArray(), locData.Cast<object>().ToArray());
                }

                if (level < 2)
                {
                    // nfan
                    this.units.DefaultView.Sort = "FanNumber ASC";
                    // Reads the diameter combo as it stands after any rebuild above, so this level
                    // follows the new default selection.
                    this.units.DefaultView.RowFilter = "UnitFamily = '" + this.unit_code + "' AND FanSize = " + this.cbo_FanDiameters.SelectedValue?.ToString();
                    locData = this.units.DefaultView.ToTable(true, "FanNumber").Rows.OfType<DataRow>().Select(k => Convert.ToInt32(k[0])).ToArray();

                    this.cbo_FanNumbers.Setup(locData.Select(i => i.ToString()).ToArray(), locData.Cast<object>().ToArray());
                }

                if (level < 3)
                {
                    // fan
                    this.units.DefaultView.Sort = "FanFamily ASC";
                    this.units.DefaultView.RowFilter = "UnitFamily = '" + this.unit_code + "' AND FanSize = " + this.cbo_FanDiameters.SelectedValue?.ToString() + " AND FanNumber = " + this.cbo_FanNumbers.SelectedValue?.ToString();

                    // Fan families are strings. Setup gets only the item texts, and
                    // SetOperatingData later calls ToString on SelectedValue.
                    this.cbo_FanFamilies.Setup(this.units.DefaultView.ToTable(true, "FanFamily").Rows.OfType<DataRow>().Select(k => k[0].ToString()).ToArray());
                }

                // Fan speed bounds depend on family and diameter, so they reload whenever level 3
                // or anything above it changed. Item1 becomes the slider's minimum value.
                if (level < 4)
                {
                    // load fan speeds
                    this.FanBounds = Loaders.LoadFanSpeeds((string)this.cbo_FanFamilies.SelectedValue, (int)this.cbo_FanDiameters.SelectedValue);
                    this.SpeedBar.MinimumValue = this.FanBounds.Item1;
                }

                // Same condition as the block above. Coil rows are refilled for every level below
                // 4.
                if (level < 4)
                {
                    // ranghi
                    this.units.DefaultView.Sort = "CoilRows ASC";
                    this.units.DefaultView.RowFilter = "UnitFamily = '" + this.unit_code + "' AND FanSize = " + this.cbo_FanDiameters.SelectedValue?.ToString() + " AND FanNumber = " + this.cbo_FanNumbers.SelectedValue?.ToString() + " AND FanFamily = '" + this.cbo_FanFamilies.SelectedValue?.ToString() + "'";
                    locData = this.units.DefaultView.ToTable(true, "CoilRows").Rows.OfType<DataRow>().Select(k => Convert.ToInt32(k[0])).ToArray();

                    this.cbo_CoilRows.Setup(locData.Select(i => i.ToString()).ToArray(), locData.Cast<object>().ToArray());
                }

                // abilitazione delle combo sottostanti
                this.units.DefaultView.RowFilter = "UnitFamily = '" + this.unit_code + "' AND FanSize = " + this.cbo_FanDiameters.SelectedValue?.ToString() + " AND FanNumber = " + this.cbo_FanNumbers.SelectedValue?.ToString() + " AND FanFamily = '" + this.cbo_FanFamilies.SelectedValue?.ToString() + "' AND CoilRows = " + this.cbo_CoilRows.SelectedValue?.ToString() + " AND installation = 1";
                // The installation combo is enabled when the full combination has a row with
                // installation = 1. config_Changed later overrides this with the calculator's
                // IsVerticallyInstallable.
                this.cbo_InstallationType.Enabled = this.units.DefaultView.Count > 0;
            }

            this.isUpdatingTopCombox = false;
        }
        /// <summary>
        /// Recalculates the unit after any configuration change. It returns without touching
        /// UnitData until diameter, fan count and coil rows parse as integers and an installation
        /// type is selected.
        /// </summary>
        void config_Changed()
        {
            int fanSize = 0, fanNumber = 0, coilRows = 0;

            // Controlli sui parametri obbligatori
            if (this.cbo_FanDiameters.SelectedValue == null || int.TryParse(this.cbo_FanDiameters.SelectedValue.ToString(), out fanSize) == false)
                return;

            if (this.cbo_FanNumbers.SelectedValue == null || int.TryParse(this.cbo_FanNumbers.SelectedValue.ToString(), out fanNumber) == false)
                return;

            if (this.cbo_CoilRows.SelectedValue == null || int.TryParse(this.cbo_CoilRows.SelectedValue.ToString(), out coilRows) == false)
                return;

            if (this.cbo_InstallationType.SelectedIndex == -1)
                return;

            // Without a calculator, UnitData is dropped entirely. A later Calculate then has no
            // unit to work on.
            if (this.uCalc == null)
            {
                this.UnitData = null;
                return;
            }

            // The first complete configuration creates the working unit. Later calls reuse the
            // same instance.
            if (this.UnitData == null)
                this.UnitData = new sRCDC();

            // The controls are written into UnitData first and LoadValues is called on it
            // afterwards. The isInverter, CommercialCode and Rate values read below come from that
            // call.
            this.SetOperatingData();

            this.UnitData.LoadValues();

            // After LoadValues the slider appears or disappears with isInverter. Visible sliders
            // are recoloured at once so the rpm note matches the new unit.
            this.SpeedBar.Visible = this.UnitData.Fans.isInverter;

            if (this.UnitData.Fans.isInverter == true)
            {
                this.SpeedBar_ValueChanged(this.SpeedBar, EventArgs.Empty);
            }

            // The panel title becomes the commercial code once the unit is computed.
            this.Title = this.UnitData.CommercialCode;
            this.UpdatePrices();

            // The options are enabled per fan size. Disabling a toggle does not clear it, and
            // SetOperatingData still copies its Checked state.
            this.cb_AxiTop.Enabled = this.uCalc.HasAxiTop(fanSize);
            this.cb_SpraySystem.Enabled = this.uCalc.HasSpraySystem(fanSize);
            this.cb_OxyVap.Enabled = this.uCalc.HasOxyVap(fanSize);
            this.cbo_InstallationType.Enabled = this.uCalc != null ? this.uCalc.IsVerticallyInstallable(fanSize, fanNumber) : false;
            // When vertical installation is not possible, index 0 is forced. Because the cast in
            // SetOperatingData uses the index, this is the first InstallationTypes value.
            if (this.cbo_InstallationType.Enabled == false) this.cbo_InstallationType.SelectedIndex = 0;

            // Both calls take UnitData by ref, so the calculator may change its minimum
            // temperatures or even replace the instance this field points to.
            this.uCalc.SetMinimumAirTemperature(ref this.UnitData);
            this.uCalc.SetMinimumLowAirTemperature(ref this.UnitData);

            // A water system forces fins index 1 and shows the humidity input. Without one,
            // humidity is hidden, and since hidden inputs are not validated its value is still
            // copied but not checked.
            if (this.cb_SpraySystem.Checked || this.cb_OxyVap.Checked)
            {
                this.cbo_FinsType.SelectedIndex = 1;
                this.RelativeHumidity.Visible = true;
            }
            else
            {
                this.RelativeHumidity.Visible = false;
            }
        }
        /// <summary>
        /// Rebuilds the price grid from UnitData: one row for the unit, then one row per accessory
        /// with a non-zero quantity.
        /// </summary>
        void UpdatePrices()
        {
            this.UnitPriceGrid.IsPartial = false;
            // The row code "unit" is fixed. BuildDocument's quantity table checks this code to
            // print the row's own description instead of an accessory localization.
            this.UnitPriceGrid.Row("unit", this.UnitData.CommercialCode, 1, 1, false, false, this.UnitData.Rate, 0d, this.UnitData.Rate == 0d);
            foreach (var acc in this.UnitData.Accessories.Where(o => o.quantity != 0))
            {
                this.UnitPriceGrid.Row(acc.code, Aldenex.RCDCSelector.Calculator.AccexDescriptions[acc.code], acc.quantity, acc.quantity, false, false, acc.rate);
            }

            // The codes of the accessories with a quantity are passed to the grid's CleanOrphans.
            this.UnitPriceGrid.CleanOrphans(this.UnitData.Accessories.Where(o => o.quantity != 0).Select(x => x.code).ToArray());
        }
        /// <summary>
        /// While the price grid is visible, Ctrl+L opens the quick price dialog. Returning true
        /// consumes the key whether the dialog was confirmed or not.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (this.UnitPriceGrid.Visible == true)
            {
                if (keyData == (Keys.L | Keys.Control))
                {
                    FastPrice fastPriceForm = new FastPrice(this.UnitPriceGrid.Multiplier, this.UnitPriceGrid.Currency);
                    if (fastPriceForm.ShowDialog(this) == DialogResult.OK)
                    {
                        this.UnitPriceGrid.UpdateInfo(fastPriceForm.Multiplier, fastPriceForm.Currency);
                    }
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// Handles the bottom buttons of both this panel and the results panel. Each branch acts
        /// and, except for Calculate, the method then returns. Some branches leave e.handled unset
        /// and pass data back through e.Data instead.
        /// </summary>
        void BottomButtons_Click(object sender, ButtonsArgs e)
        {
            Control senderButton = (Control)sender;

            // Calculate disables its sender while it runs. Any click event that arrives with the
            // sender disabled is dropped.
            if (senderButton.Enabled == false)
            {
                return;
            }

            if (e.FiredButton == BackPanel.BottomButtons.SaveToDisk)
            {
                e.handled = true;
                // The file name is the commercial code with "/" replaced by "-", since a slash
                // cannot appear in a file name.
                SaveFileDialog saveDialog = new SaveFileDialog()
                {
                    FileName = UnitData.CommercialCode.Replace("/", "-"),
                    DefaultExt = "pdf",
                    Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf|Microsoft Excel (*.xlsx)|*.xlsx"
                };

                if (saveDialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.Cursor = Cursors.WaitCursor;

                    // FilterIndex is 1-based and follows the order of the Filter string: 1 is PDF,
                    // 2 is RTF, 3 is XLSX.
                    switch (saveDialog.FilterIndex)
                    {
                        case 1:
                            Common.SavePDF(saveDialog.FileName, UnitData.CommercialCode, result_document);
                            break;
                        case 2:
                            Common.SaveRTF(saveDialog.FileName, UnitData.CommercialCode, result_document);
                            break;
                        case 3:
                            Common.SaveXLS(saveDialog.FileName, UnitData.CommercialCode, result_document);
                            break;
                    }

                    this.Cursor = Cursors.Default;
                }
            }
            else if (e.FiredButton == BottomButtons.exportDWG)
            {
                e.handled = true;

                // The drawing is written to the temp folder under the unit's DrawingName. The
                // image is looked up by that name without its extension, then the saved file is
                // opened with Process.Start.
                string dstFullName = Path.Combine(Path.GetTempPath(), UnitData.Dimensions.DrawingName);

                zentaVio.Generic.GetImage(zentaVio.Generic.ImageSource.DWG, Path.GetFileNameWithoutExtension(UnitData.Dimensions.DrawingName)).Save(dstFullName);

                Process.Start(dstFullName);
            }
            else if (e.FiredButton == BackPanel.BottomButtons.SendViaMail)
            {
                e.handled = true;

                Common.SendViaMail(UnitData.CommercialCode, result_document);
            }
            else if (e.FiredButton == BottomButtons.CloudUpload)
            {
                e.handled = true;

                // Cloud upload needs a logged-in user and a Yes confirmation. UploadToCloud
                // returns -1 for any failure.
                if (MySession.Current.User.isLogged == false)
                {
                    MessageBox.Show(this, valnoLio.LocMain.Cloud_NotLogged, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveTo, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }

                if (UploadToCloud() != -1)
                {
                    MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveOk, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Question);
                }
                else
                {
                    MessageBox.Show(this, valnoLio.LocMain.Cloud_SaveError, valnoLio.LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (e.FiredButton == BackPanel.BottomButtons.SuperUser)
            {
                // Verifico entrambi gli input senza sapere quale è stato attivato
                // Se il rispettivo button è attivo allora lo mostro (eventualmente già compilato) altrimenti passo oltre
                this.SU_FinsSpacing.Visible = this.BottomButtonState(BottomButtons.SuperUser);
                this.SU_Kair.Visible = this.BottomButtonState(BottomButtons.SuperUser);

                if (this.SU_FinsSpacing.Visible == true && this.SU_Kair.Visible == true)
                {
                    // When the inputs are shown, they start from the unit's computed fins spacing
                    // and Kair, not from the custom values saved earlier.
                    this.SU_FinsSpacing.InputValue = this.UnitData.Exchangers.finsSpacing;
                    this.SU_Kair.InputValue = this.UnitData.Fans.Kair;
                }
            }
            else if (e.FiredButton == BackPanel.BottomButtons.CopyToClipboard)
            {
                e.handled = true;

                // The clipboard gets the report twice: as RTF and as plain text. A RichTextBox
                // loaded with the same RTF produces the plain text.
                string RTFBody = Common.SaveRTF(UnitData.CommercialCode, result_document);
                RichTextBox rtfElaboration = new RichTextBox();
                rtfElaboration.Rtf = RTFBody;
                DataObject dataObj = new DataObject();
                dataObj.SetText(RTFBody, TextDataFormat.Rtf);
                dataObj.SetText(rtfElaboration.Text, TextDataFormat.Text);
                Clipboard.SetDataObject(dataObj);
            }
            else if (e.FiredButton == BackPanel.BottomButtons.ShowDocumentation)
            {
                // Not handled here. The unit code and the tab text go back in e.Data for the
                // caller.
                e.Data = new string[] { this.unit_code, Common.FindControl<TabPage>(this).Text };
            }
            else if (e.FiredButton == BackPanel.BottomButtons.Print)
            {
                // The report is written as PDF into memory, and the stream is handed back in
                // e.Data only when SavePDF reports success.
                MemoryStream documentStream = new MemoryStream();
                if (Common.SavePDF(documentStream, false, UnitData.CommercialCode, result_document) == true)
                {
                    e.Data = documentStream;
                }
            }
            else if (e.FiredButton == BottomButtons.ChangeMeasureSystem)
            {
                e.handled = true;

                // Choosing the current system again is ignored for International, Imperial and
                // UserDefined. Any other value, Aldenex included, is always applied.
                if (e.Data != null)
                {
                    if (mSystem == MeasureSystems.International && (MeasureSystems)e.Data == MeasureSystems.International)
                        return;
                    if (mSystem == MeasureSystems.Imperial && (MeasureSystems)e.Data == MeasureSystems.Imperial)
                        return;
                    if (mSystem == MeasureSystems.UserDefined && (MeasureSystems)e.Data == MeasureSystems.UserDefined)
                        return;

                    mSystem = (MeasureSystems)e.Data;
                    UpdateMeasureSystem();
                }
            }
            else if (e.FiredButton == BackPanel.BottomButtons.Accessories)
            {
                e.handled = true;
                // The accessories dialog edits UnitData by ref. Prices are rebuilt afterwards
                // whatever the dialog returned.
                Accessories_RCDC oAfo = new Accessories_RCDC();

                oAfo.FillList(ref UnitData);

                oAfo.ShowDialog(this);

                this.UpdatePrices();
            }
            else if (e.FiredButton == BackPanel.BottomButtons.ChangeApplicationLanguage)
            {
                e.handled = true;

                if (e.Data != null)
                {
                    // Choosing the application language stores null, so reports fall back to the
                    // default language. Any other language string is stored as given. The open
                    // report is then rebuilt.
                    if ((string)e.Data == MySession.Current.oLang.Application)
                        current_language = null;
                    else
                        current_language = (string)e.Data;

                    buildResults();
                }
            }

            // Everything below runs only for Calculate.
            if (e.FiredButton != BottomButtons.Calculate)
            {
                return;
            }

            // Controlli
            //
            if (this.BottomButtonState(BackPanel.BottomButtons.SuperUser) == false)
            {
                // Outside superuser mode, Calculate stops when any visible BasicInputRow placed
                // directly in the control container reports an error. Hidden rows are skipped.
                if (this.control_container.Controls.OfType<BasicInputRow>().Count(o => o.HasError && o.Visible) > 0)
                {
                    MessageBox.Show(this.FindForm(), valnoLio.LocMain.Selection_MaskErrors, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // The sender stays disabled until the results panel is shown or verification fails. An
            // exception in between leaves it disabled.
            senderButton.Enabled = false;
            e.handled = true;

            this.Cursor = Cursors.WaitCursor;

            // The same write-then-LoadValues sequence as config_Changed, so the check uses the
            // latest control values.
            this.SetOperatingData();

            this.UnitData.LoadValues();

            // Outside superuser mode, a failed check shows the unit's error messages and stops. In
            // superuser mode the results are built anyway, and BuildDocument adds a box listing
            // those errors.
            if (this.uCalc.VerifyUnit(ref this.UnitData) == false)
            {
                if (this.BottomButtonState(BackPanel.BottomButtons.SuperUser) == false)
                {
                    this.Cursor = Cursors.Default;
                    MessageBox.Show(this.FindForm(), valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, Common.GetErrorText(this.UnitData.Messages).ToArray()), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    senderButton.Enabled = true;
                    return;
                }
            }

            // Every Calculate makes a new results panel and replaces the reference held in
            // show_results.
            show_results = new BackPanel();
            show_results.Title = this.UnitData.CommercialCode;
            show_results.ShowButtons = BackPanel.BottomButtons.Print | BackPanel.BottomButtons.CompactOutput | BackPanel.BottomButtons.CopyToClipboard | BackPanel.BottomButtons.SendViaMail | BackPanel.BottomButtons.SaveToDisk;
            if (zentaVio.AppFeatures.ShowCloud)
                show_results.ShowButtons |= BackPanel.BottomButtons.CloudUpload;
            if (zentaVio.AppFeatures.ShowMeasures)
                show_results.ShowButtons |= BackPanel.BottomButtons.ChangeMeasureSystem;
            // The call without a state argument reads back the enabled state set in InitCheck. The
            // results panel offers documentation only when this unit has documents.
            if (BottomButtonEnable(BackPanel.BottomButtons.ShowDocumentation) == true && zentaVio.AppFeatures.ShowDocumentation)
                show_results.ShowButtons |= BackPanel.BottomButtons.ShowDocumentation;
            // Clicks on the results panel come back into this same handler, and closing it
            // disposes its browser control.
            show_results.ClickedButton += new EventHandler<BackPanel.ButtonsArgs>(BottomButtons_Click);
            show_results.ClosingPanel += ClosingResults;
            show_results.Tag = this;

            // Each new report starts in the application language, whatever language the previous
            // results panel used.
            current_language = null;
            this.buildResults();

            this.Cursor = Cursors.Default;

            // The results panel is shown in this panel's parent. The Calculate button is
            // re-enabled only after that.
            this.show_results.Show(this.Parent);
            senderButton.Enabled = true;
        }
        /// <summary>
        /// Disposes the first child of the results container as a WebBrowser. Any exception, for
        /// example no child or a different control type, is ignored.
        /// </summary>
        void ClosingResults(object sender, EventArgs e)
        {
            try
            {
                ((WebBrowser)this.show_results.control_container.Controls[0]).Dispose();
            }
            catch { }
        }
        /// <summary>
        /// Builds the stored form of the selection as a two-element JSON array [options, unit]. The
        /// List&lt;JToken&gt; constructor and OnLoad read it back in that shape. The options are
        /// version 2, and measure_system is written as the enum's integer.
        /// </summary>
        string SaveSelectionData()
        {
            JObject jsonObject = new JObject(
                new JProperty("version", 2),
                new JProperty("selName", this.Name),
                new JProperty("unitCode", this.unit_code),
                new JProperty("comCode", this.UnitData.CommercialCode),
                new JProperty("unitCatalog", zentaVio.Generic.CountryInfo.Catalog),
                new JProperty("unitType", GetSubType(this.unit_code)),
                new JProperty("button_compact", this.BottomButtonState(BackPanel.BottomButtons.CompactOutput)),
                new JProperty("measure_system", this.mSystem)
                );

            // The superuser flag is written only when it is on. OnLoad checks for the key, not for
            // its value.
            if (this.BottomButtonState(BackPanel.BottomButtons.SuperUser) == true)
            {
                jsonObject.Add(new JProperty("button_superuser", true));
            }

            // Prices are saved only while the grid is visible. Each row stores the six tuple items
            // in order, and OnLoad reads them back by position.
            if (this.UnitPriceGrid.Visible == true)
            {
                JProperty pricesElement = new JProperty(
                    "prices",
                    new JObject(
                        new JProperty("multiplier", this.UnitPriceGrid.Multiplier),
                        new JProperty("currency", this.UnitPriceGrid.Currency),
                        new JProperty("is_partial", this.UnitPriceGrid.IsPartial),
                        new JProperty("rows", new JArray(
                            this.UnitPriceGrid.GetItems().Select(c => new JArray(
                                new JValue(c.Item1), new JValue(c.Item2), new JValue(c.Item3), new JValue(c.Item4), new JValue(c.Item5), new JValue(c.Item6)
                            ))
                        ))
                    )
                );
                jsonObject.Add(pricesElement);
            }

            // The unit is serialized and parsed again so both array elements are JTokens and the
            // outer list serializes as one array.
            JObject unitJsonObject = JObject.Parse(JsonConvert.SerializeObject(this.UnitData));

            return JsonConvert.SerializeObject(new List<JToken>() { jsonObject, unitJsonObject }, Formatting.None);
        }
        /// <summary>
        /// Returns the result of the cloud service's AddSelection, or -1 when any exception is
        /// thrown. The exception message is logged. The caller treats -1 as failure.
        /// </summary>
        int UploadToCloud()
        {
            int result = -1;

            try
            {
                magCloud cloudService = new magCloud();
                // The session credentials, the product version, the unit type and code, the
                // catalog, the commercial code, the description and the selection JSON go into one
                // call.
                result = cloudService.AddSelection(
                    MySession.Current.User.Email,
                    zentaVio.Generic.EncryptString(MySession.Current.User.Password, zentaVio.Generic.Fmt_3d(-1d)),
                    Common.ApplicationInfo.ProductFullVersion,
                    GetSubType(this.unit_code),                 // Unit sub type
                    this.unit_code,                             // Technology (Product H.Y.)
                    zentaVio.Generic.CountryInfo.Catalog,       // Sales Catalog
                    UnitData.CommercialCode,                    // Commercial Code
                    UnitData.Description,                       // User description
                    SaveSelectionData()                         // Json --> string
                );
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Check_RC -> Saving to Cloud: " + ex.Message, true);
                return -1;
            }

            return result;
        }
        /// <summary>
        /// Opens the current configuration in a new selection tab. The tab control is searched only
        /// among the form's top-level controls, and the first TabControlExtra found is used.
        /// </summary>
        public void Clone()
        {
            TabPage newTabPage = new TabPage();
            TabControlExtra selectorTab = null;

            foreach (Control c in this.FindForm().Controls)
            {
                if (c is TabControlExtra)
                {
                    selectorTab = (TabControlExtra)c;
                    break;
                }
            }

            // The controls are written into UnitData first, so the new tab starts from what is
            // shown, not from the last calculation.
            this.SetOperatingData();
            // The same instance is passed on. The sRCDC constructor passes it through
            // Calculator.Clone before keeping it.
            sRCDC newUnit = this.UnitData;

            newTabPage.Text = valnoLio.LocMain.SelLabel;
            newTabPage.Tag = "selection";
            newTabPage.BackColor = Color.White;
            newTabPage.AutoScroll = true;
            newTabPage.AutoScrollMargin = new Size(20, 20);
            newTabPage.Padding = new Padding(20, 20, 20, 20);

            selectorTab.TabPages.Add(newTabPage);
            selectorTab.SelectedTab = newTabPage;

            // The new panel is built with the sRCDC constructor, so its Setup restores every combo
            // and input from newUnit.
            Check_RC newSelection = new Check_RC(newUnit);
            newSelection.Title = this.UnitFullName;
            newSelection.Show(newTabPage);
        }

        /// <summary>
        /// Sets the default value, range and unit of every input. Lengths follow the converter:
        /// BoxMethod defaults to 10 in 1–99 m, and HeightASL to 0 in 0–3000 m or 0–9900 ft.
        /// </summary>
        void FillUpData()
        {
            if (mSystem_converter.IsMetricLength() == true)
            {
                this.BoxMethod.Setup(10, 1, 99, Common.Usymb[(int)Common.ForceUnits.m]);
            }
            else
            {
                // In feet, the default is 10 m converted, about 32.8 ft. The range ends come from
                // converting 1 and 99 through the same Unit object.
                UnitsConversion.Unit theValue = zentaVio.Generic.ConvertTo(10d, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot);
                double boxMethod = theValue.Value;
                double minValue = theValue.Convert(1d, (int)UnitsConversion.Unit.Length.Foot).Value;
                double maxValue = theValue.Convert(99d, (int)UnitsConversion.Unit.Length.Foot).Value;
                this.BoxMethod.Setup(boxMethod, minValue, maxValue, theValue.UnitSymbol);
            }

            // Set the air temperature limits
            this.AirTemperature.Setup(this.uCalc.AIR, this.uCalc.AIR_MIN, this.uCalc.AIR_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));

            // Set the min low air temperature
            this.LowAirTemperature.Setup(this.uCalc.LOWAIR, this.uCalc.LOWAIR_MIN, this.uCalc.LOWAIR_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));

            if (mSystem_converter.IsMetricLength() == true)
            {
                this.HeightASL.Setup(0d, 0d, 3000d, Common.Usymb[(int)Common.ForceUnits.m]);
            }
            else
            {
                this.HeightASL.Setup(0d, 0d, 9900d, Common.Usymb[(int)Common.ForceUnits.foot]);
            }

            // Humidity limits come from the calculator. CondensingTemperature takes its limits
            // from the calculator's EVAPORATING, EVAPORATING_MIN and EVAPORATING_MAX.
            this.RelativeHumidity.Setup(this.uCalc.HUMIDITY, this.uCalc.HUMIDITY_MIN, this.uCalc.HUMIDITY_MAX, Common.Usymb[(int)Common.ForceUnits.Percentage]);
            this.CondensingTemperature.Setup(this.uCalc.EVAPORATING, this.uCalc.EVAPORATING_MIN, this.uCalc.EVAPORATING_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));

            // The decimal count is set before Setup. Fins spacing allows 1.6–4.2 mm with one
            // decimal, default 2.1. Kair allows 0.50–2 with two decimals, default 1.
            this.SU_FinsSpacing.ForceDecimals = 1;
            this.SU_FinsSpacing.Setup(2.1, 1.6, 4.2, Common.Usymb[(int)Common.ForceUnits.mm]);
            this.SU_Kair.ForceDecimals = 2;
            this.SU_Kair.Setup(1d, 0.50, 2d, Common.Usymb[(int)Common.ForceUnits.n]);
        }
        /// <summary>
        /// Applies mSystem to the converter, the calculator and the temperature inputs. When the
        /// length system changes between metric and imperial, it converts the two length inputs and
        /// then rebuilds any open report.
        /// </summary>
        void UpdateMeasureSystem()
        {
            // The metric state is taken before switching so a flip can be detected afterwards.
            bool isOriginallyMetric = mSystem_converter.IsMetricLength();

            switch (this.mSystem)
            {
                case MeasureSystems.Aldenex:
                    mSystem_converter.SetAldenexSystem();
                    break;

                case MeasureSystems.International:
                    mSystem_converter.SetInternationalSystem();
                    break;

                case MeasureSystems.UserDefined:
                    // Custom takes a copy of the user's system (a value) instead of reconfiguring the
                    // screen's own one.
                    mSystem_converter = MySession.Current.UserSystem;
                    break;

                case MeasureSystems.Imperial:
                    mSystem_converter.SetImperialSystem();
                    break;

                default:
                    // An unknown enum value changes nothing and skips the report rebuild.
                    return;
            }

            this.uCalc.MeasureSystem = this.mSystem;
            this.AirTemperature.MeasureSystem = this.mSystem;
            this.LowAirTemperature.MeasureSystem = this.mSystem;
            this.CondensingTemperature.MeasureSystem = this.mSystem;

            // Only a real flip converts the values. Example: going from metres to feet turns
            // BoxMethod 10 into about 32.8 and HeightASL 1000 into about 3281. The new ranges are
            // 0–99 for BoxMethod in either unit and 0–9900 ft for height.
            if (isOriginallyMetric != mSystem_converter.IsMetricLength())
            {
                if (mSystem_converter.IsMetricLength() == true)
                {
                    UnitsConversion.Unit minor = zentaVio.Generic.ConvertTo((double)this.BoxMethod.InputValue, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter);
                    this.BoxMethod.Setup(minor.Value, 0d, 99d, Common.Usymb[(int)Common.ForceUnits.m]);

                    minor = zentaVio.Generic.ConvertTo((double)this.HeightASL.InputValue, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter);
                    this.HeightASL.Setup(minor.Value, 0d, 3000d, Common.Usymb[(int)Common.ForceUnits.m]);
                }
                else
                {
                    UnitsConversion.Unit minor = zentaVio.Generic.ConvertTo((double)this.BoxMethod.InputValue, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot);
                    this.BoxMethod.Setup(minor.Value, 0d, 99d, Common.Usymb[(int)Common.ForceUnits.foot]);

                    minor = zentaVio.Generic.ConvertTo((double)this.HeightASL.InputValue, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot);
                    this.HeightASL.Setup(minor.Value, 0d, 9900d, Common.Usymb[(int)Common.ForceUnits.foot]);
                }
            }

            // Rebuilds the report only if a results panel exists.
            buildResults();
        }

        /// <summary>
        /// Regenerates result_document in the current language and compact mode, renders it, and
        /// replaces the results panel's content with the new control.
        /// </summary>
        void buildResults()
        {
            // Se l'oggetto non esiste --> esco da subito
            if (this.show_results == null)
                return;

            this.result_document = new Document();
            this.BuildDocument(this.result_document, this.BottomButtonState(BackPanel.BottomButtons.CompactOutput));
            this.winRender = new WinFormRenderer2();
            Control renderedControl = this.winRender.Render(this.result_document);
            renderedControl.Dock = DockStyle.Fill;

            // Evito bug di ridimensionamento --> creo un nuovo webBrowser dopo aver distrutto quello esistente
            WebBrowser webBrowser = null;
            // The old browser is taken before Clear and disposed only afterwards, as the comment
            // above states. The cast assumes the panel's first child is a WebBrowser.
            if (this.show_results.control_container.Controls.Count > 0)
            {
                webBrowser = (WebBrowser)this.show_results.control_container.Controls[0];
            }
            this.show_results.Clear();
            if (webBrowser != null)
            {
                webBrowser.Dispose();
            }

            this.show_results.Add(renderedControl);
            // Sizes the new rendered controls right after they are added.
            this.winRender.ResizeControls();

            // When the session forces HTML, the rendered page is also written to a fixed-name file
            // on the desktop, using the browser document's encoding.
            if (zentaVio.MySession.Current.forceHTML == true)
            {
                webBrowser = (WebBrowser)this.show_results.control_container.Controls[0];
                System.IO.File.WriteAllText(System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "goofy.html"), webBrowser.Document.Body.Parent.OuterHtml, Encoding.GetEncoding(webBrowser.Document.Encoding));
            }
        }

        /// <summary>
        /// Keeps LowAirTemperature at or below AirTemperature by lowering it, never by raising the
        /// air value. Example: air 20 and low 25 makes low 20, whichever of the two was edited.
        /// </summary>
        void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
        {
            if (sender is BasicInputRow)
            {
                if ((BasicInputRow)sender == this.AirTemperature)
                {
                    // Should not happen:
                    //   LowAirTemperature cannot be greater that AirTemperature
                    if (this.AirTemperature.InputValue < this.LowAirTemperature.InputValue && this.AirTemperature.InputValue.HasValue == true && this.LowAirTemperature.InputValue.HasValue == true)
                    {
                        this.LowAirTemperature.InputValue = this.AirTemperature.InputValue;
                    }
                }

                if ((BasicInputRow)sender == this.LowAirTemperature)
                {
                    // Should not happen:
                    //   LowAirTemperature cannot be greater that AirTemperature
                    if (this.LowAirTemperature.InputValue > this.AirTemperature.InputValue && this.LowAirTemperature.InputValue.HasValue == true && this.AirTemperature.InputValue.HasValue == true)
                    {
                        this.LowAirTemperature.InputValue = this.AirTemperature.InputValue;
                    }
                }

                // Air temperature and humidity changes recalculate at once only while the spray
                // system is checked. With OxyVap they wait for the next recalculation.
                if (this.cb_SpraySystem.Checked == true)
                {
                    if ((BasicInputRow)sender == this.AirTemperature || (BasicInputRow)sender == this.RelativeHumidity)
                    {
                        this.config_Changed();
                    }
                }
            }
        }

        /// <summary>
        /// Copies every control into UnitData, converting lengths to metres. UnitData must not be
        /// null and the cascade combos must have selections, because their SelectedValue is cast
        /// without a null check.
        /// </summary>
        void SetOperatingData()
        {
            this.UnitData.Description = this.Description_Text.Text;

            // The distance is stored as a whole number of metres. In feet the converted value is
            // truncated: 33 ft is about 10.06 m, stored as 10.
            if (mSystem_converter.IsMetricLength() == true)
                this.UnitData.Sounds.PressureDistance = (int)this.BoxMethod.InputValue;
            else
                this.UnitData.Sounds.PressureDistance = (int)zentaVio.Generic.ConvertTo((double)this.BoxMethod.InputValue, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter).Value;

            this.UnitData.UnitFamily = this.unit_code;
            this.UnitData.Refrigerant = (RefrigerantTypes)this.cbo_Refrigerant.SelectedValue;
            this.UnitData.Fans.FanCode = this.cbo_FanFamilies.SelectedValue.ToString();
            this.UnitData.Fans.Diameter = (int)this.cbo_FanDiameters.SelectedValue;
            this.UnitData.Fans.Number = (int)this.cbo_FanNumbers.SelectedValue;
            // The slider is used only if the unit was an inverter after the previous LoadValues.
            // Otherwise 100 is stored.
            this.UnitData.Fans.WorkPercentage = this.UnitData.Fans.isInverter == true ? this.SpeedBar.Value : 100;
            this.UnitData.Exchangers.CoilRows = (int)this.cbo_CoilRows.SelectedValue;
            // Both enums are taken from the item index, so the entry order in Setup must match the
            // enum order.
            this.UnitData.Exchangers.FinsType = (FinsTypes)this.cbo_FinsType.SelectedIndex;
            this.UnitData.Installation = (InstallationTypes)this.cbo_InstallationType.SelectedIndex;
            this.UnitData.Results.AxiTop.isOnBoard = this.cb_AxiTop.Checked;
            this.UnitData.Results.SpraySystem.isOnBoard = this.cb_SpraySystem.Checked;
            this.UnitData.Results.OxyVap.isOnBoard = this.cb_OxyVap.Checked;
            // The inlet and condensing temperatures are rounded to 5 decimals. The low temperature
            // and the humidity are copied as they are.
            this.UnitData.Results.Fans.InletTemperature = Math.Round((double)this.AirTemperature.InputValue, 5);
            this.UnitData.Results.Fans.LowTemperature = (double)this.LowAirTemperature.InputValue;
            // Height is stored as whole metres. From feet, the converted full value is truncated
            // by the int cast.
            if (mSystem_converter.IsMetricLength() == true)
                this.UnitData.Results.Fans.HeightASL = (int)this.HeightASL.InputValue;
            else
                this.UnitData.Results.Fans.HeightASL = (int)zentaVio.Generic.ConvertTo((double)HeightASL.InputValue, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter).FullValue;
            this.UnitData.Results.Fans.Humidity = (double)this.RelativeHumidity.InputValue;
            this.UnitData.Results.Exchangers.CondensingTemperature = Math.Round((double)this.CondensingTemperature.InputValue, 5);

            // Custom overrides are sent only in superuser mode. Otherwise both are reset to 0, so
            // leaving superuser mode drops any values set before.
            if (this.BottomButtonState(BottomButtons.SuperUser) == true)
            {
                this.UnitData.Results.Exchangers.customFinsSpacing = (double)this.SU_FinsSpacing.RoundedValue;
                this.UnitData.Results.Fans.customKair = (double)this.SU_Kair.RoundedValue;
            }
            else
            {
                this.UnitData.Results.Exchangers.customFinsSpacing = 0;
                this.UnitData.Results.Fans.customKair = 0;
            }
        }
        /// <summary>
        /// Report caption for a configurator combo, found by its control name in the report
        /// language. Names not listed return an empty string.
        /// </summary>
        string GetConfigCaptionLocalization(string configComboName)
        {
            switch (configComboName)
            {
                case "cbo_FanDiameters":
                    return Common.ResX(zentaVio.Generic.ResourceManagers.config, "Diameter", this.current_language);
                case "cbo_FanNumbers":
                    return Common.ResX(zentaVio.Generic.ResourceManagers.constant, "FanNumber", this.current_language);
                case "cbo_FanFamilies":
                    return Common.ResX(zentaVio.Generic.ResourceManagers.constant, "FanType", this.current_language);
                case "cbo_CoilRows":
                    return Common.ResX(zentaVio.Generic.ResourceManagers.constant, "CoilRows", this.current_language);
                case "cbo_FinsType":
                    return Common.ResX(zentaVio.Generic.ResourceManagers.constant, "FinsType", this.current_language);
                case "cbo_InstallationType":
                    return Common.ResX(zentaVio.Generic.ResourceManagers.config, "InstallationType", this.current_language);

                case "cbo_Refrigerant":
                    return Common.ResX(zentaVio.Generic.ResourceManagers.constant, "GasType", this.current_language);
            }

            return string.Empty;
        }
        /// <summary>
        /// Report value for a combo. Fins and installation types use the resource key of their
        /// index plus 1, for example index 0 gives "FinsType_1". Other combos fall back to the
        /// selected item text of the named control in the configurator panel.
        /// </summary>
        string GetConfigValueLocalization(string configComboName, int index)
        {
            switch (configComboName)
            {
                case "cbo_FinsType":
                    return Common.ResX(zentaVio.Generic.ResourceManagers.constant, "FinsType_" + (index + 1).ToString(), this.current_language);
                case "cbo_InstallationType":
                    return Common.ResX(zentaVio.Generic.ResourceManagers.config, "InstallationType_" + (index + 1).ToString(), this.current_language);
                default:
                    Control ctrl = this.panel_configurator.Controls[configComboName];
                    if (ctrl != null && ctrl is BasicComboRow)
                    {
                        return ((BasicComboRow)ctrl).SelectItem;
                    }
                    break;
            }

            return string.Empty;
        }
        /// <summary>
        /// Report name of a priced item. An empty code gives an empty string and an unknown code
        /// gives the code itself. For "CK" and "DC" the connection diameters are appended.
        /// AccexDescriptions must already be loaded in the wanted language, which is why
        /// BuildDocument reloads it around its loops.
        /// </summary>
        string GetPriceItemLocalization(string code)
        {
            if (string.IsNullOrEmpty(code) == true) return string.Empty;
            if (AccexDescriptions.ContainsKey(code) == false) return code;
            string attributed = AccexDescriptions[code];

            if (code == "CK")
            {
                // "CK" appends inlet and outlet connection diameters computed from refrigerant,
                // coil code and total capacity, followed by the mm symbol.
                attributed += string.Format(" {0} {1}-{2} [{3}]", Common.Usymb[(int)Common.ForceUnits.Diameter], Aldenex.RCDCSelector.Common.DiametroAttacchiIngressoCondRemoti(this.UnitData.Refrigerant, this.UnitData.Exchangers.coilCode, this.UnitData.Results.Capacity), Aldenex.RCDCSelector.Common.DiametroAttacchiUscitaCondRemoti(this.UnitData.Refrigerant, this.UnitData.Exchangers.coilCode, this.UnitData.Results.Capacity), Common.Usymb[(int)Common.ForceUnits.mm]);
            }
            else if (code == "DC" && this.uCalc != null)
            {
                // "DC" appends both connections as "2 x", computed per coil from capacity divided
                // by N_coil. Example: 120 kW over 2 coils uses 60 kW each.
                attributed += string.Format(" 2 x {0} {1} [{3}] - 2 x {0} {2} [{3}]", Common.Usymb[(int)Common.ForceUnits.Diameter], this.uCalc.CustomizeInletConnections(this.UnitData.Refrigerant, this.UnitData.Exchangers.coilCode, this.UnitData.Exchangers.N_coil, this.UnitData.Results.Capacity / this.UnitData.Exchangers.N_coil), this.uCalc.CustomizeOutletConnections(this.UnitData.Refrigerant, this.UnitData.Exchangers.coilCode, this.UnitData.Exchangers.N_coil, this.UnitData.Results.Capacity / this.UnitData.Exchangers.N_coil), Common.Usymb[(int)Common.ForceUnits.mm]);
            }

            return attributed;
        }

        /// <summary>
        /// Fills a report in this order: header, notes, configuration table, prices,
        /// certifications, document notes, summary, fans, refrigerant circuit, sound and
        /// dimensions. A compact printout leaves out the image table, the sound spectrum and the
        /// print-only page breaks.
        /// </summary>
        void BuildDocument(Document document, bool compactPrintout)
        {
            int newsize_5 = 5, newsize_15 = 15;

            Document.Section section;
            Document.Paragraph paragraph;
            Document.Table table;
            Document.TableRow tableRow;
            Document.Image tableImage;
            Document.Box box, box_2;
            Document.FormattedText ft;

            // One converter is reused for every value. Each Convert must be followed by its Symbol
            // and ToString reads before the next Convert, since both reflect the last conversion.
            FloatingDot dot = new FloatingDot();
            dot.SetConversions(this.mSystem_converter);
            dot.SetLocalization(this.current_language);

            document.Owner = null;
            document.Language = this.current_language;
            document.Title = UnitData.CommercialCode;
            document.CustomizeHeaderSection = UnitData.CommercialCode;
            document.PrintDisclaimerFootNote = Common.ResX(ResourceManagers.config, "prw_Disclaimer_NoBindingData", this.current_language);

            //
            // inserimento titolo sezione
            //
            section = new Document.Section(Common.ResX(ResourceManagers.location, "Title", this.current_language));
            document.Add(section);

            //
            // inserimento sigla dell'impianto
            //
            paragraph = new Document.Paragraph(Common.ResX(ResourceManagers.config, "Model", this.current_language) + UnitData.CommercialCode, Document.TextFormat.Bold);
            paragraph.Margin = new Padding(0, 0, 0, newsize_15);
            document.Add(paragraph);

            // store selection data
            document.SelectionData = SaveSelectionData();

            //
            // inserimento descrizione utenza lavoro
            //
            if (string.IsNullOrEmpty(UnitData.Description) == false)
            {
                paragraph = new Document.Paragraph(Common.ResX(ResourceManagers.main, "Cloud_Description", this.current_language) + ": " + UnitData.Description);
                paragraph.Margin = new Padding(0, 0, 0, newsize_15);
                document.Add(paragraph);
            }

            //
            // Macchina OOP
            //
            if (Generic.IsOOP(this.unit_code) == true)
            {
                // Units that zentaVio.Generic.IsOOP reports get a framed bold notice near the top.
                box = new Document.Box();
                box.Preset = Document.Box.Presets.bigFrame;
                box.Padding = new Padding(20);
                box.Margin = new Padding(0, 0, 0, newsize_15);
                box.Value.Add(new Document.FormattedText(Common.ResX(zentaVio.Generic.ResourceManagers.main, "Discontinued", this.current_language), Document.TextFormat.Bold));
                document.Add(box);
            }


            //
            // "Nota Sicurezze"
            //
            if (this.BottomButtonState(BackPanel.BottomButtons.SuperUser) == true)
            {
                // In superuser mode, a unit with errors gets a framed box: the resource text split
                // at "<br>" into bold lines, followed by each error. This is the report path when
                // verification failed in superuser mode.
                if (this.UnitData.Messages.HasErrors() == true)
                {
                    box = new Document.Box();
                    box.Preset = Document.Box.Presets.bigFrame;
                    box.Padding = new Padding(20);
                    box.Margin = new Padding(0, 0, 0, newsize_15);

                    foreach (string warn in Common.ResX(zentaVio.Generic.ResourceManagers.config, "SuperUser", this.current_language).Split(new string[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        box.Value.Add(new Document.FormattedText(warn, Document.TextFormat.Bold));
                        box.Value.Add(new Document.NewLine());
                    }

                    var errors = Common.GetErrorText(this.UnitData.Messages.GetErrors(), this.current_language);
                    // Errors are separated by line breaks, with none before the first.
                    for (var i = 0; i < errors.Count; i++)
                    {
                        if (i > 0)
                            box.Value.Add(new Document.NewLine());
                        box.Value.Add(errors[i]);
                    }

                    document.Add(box);
                }
            }

            //
            // Note
            //
            box_2 = new Document.Box();
            // Collects alerts and warnings. It is added to the document only when it holds at
            // least one element.
            box_2.Preset = Document.Box.Presets.showFrame;
            box_2.Padding = new Padding(20);
            box_2.Margin = new Padding(0, 0, 0, newsize_15);
            box_2.GapBetweenValues = true;

            //
            // Fans modulation alert
            //
            if (this.UnitData.Fans.WorkPercentage < this.FanBounds.Item2)
            {
                box_2.Value.Add(new Document.FormattedText(Common.ResX(zentaVio.Generic.ResourceManagers.config, "alert_FansLowModulation", this.current_language)) { FontColor = Color.Red, Format = Document.TextFormat.Bold });
            }

            //
            // Hydronic connections on oppsite sides
            //
            if (this.UnitData.Results.Exchangers.ConnectionsOnOppositeSides == true)
            {
                box_2.Value.Add(new Document.FormattedText(Common.ResX(zentaVio.Generic.ResourceManagers.config, "RCDC_ConnectionsOnOppositeSides", this.current_language)) { FontColor = Color.Red, Format = Document.TextFormat.Bold });
            }

            //
            // Operating field, warnings and notes
            //
            {
                // The low air temperature input is compared with -25 as entered in its own input.
                if ((double)this.LowAirTemperature.InputValue < -25d)
                {
                    box_2.Value.Add(new Document.FormattedText(Common.ResX(zentaVio.Generic.ResourceManagers.config, "alert_checkOperatingField", this.current_language)) { FontColor = Color.Red, Format = Document.TextFormat.Bold });
                }

                if (this.UnitData.Messages.Any(o => o.IsWarning == true) == true)
                {
                    foreach (string attributed in Common.GetErrorText(this.UnitData.Messages.GetWarnings(), this.current_language, doWarning: true))
                    {
                        box_2.Value.Add(attributed);
                    }
                }

                // Every element returned for these notes is cast to FormattedText and styled red
                // and bold.
                foreach (Document.baseElement element in this.uCalc.GetNotes(true, this.current_language))
                {
                    ft = (Document.FormattedText)element;
                    ft.FontColor = Color.Red;
                    ft.Format = Document.TextFormat.Bold;
                    box_2.Value.Add(ft);
                }

                if (box_2.Value.Count > 0)
                {
                    document.Add(box_2);
                }
            }

            //
            // inserimento tabella
            //
            if (!compactPrintout)
            {
                //
                // inserimento immagine
                //
                table = new Document.Table();
                // The picture table appears only in print. The image cell spans the unit code row,
                // one row per configurator combo and the coil row. With the seven BasicComboRows
                // in the panel that is 9 rows.
                table.BorderedRows = true;
                table.ShowOnPrintOnly = true;
                table.Columns.Add(new Document.TableImageColumn("image", 25, StringAlignment.Center));
                table.Columns.Add(new Document.TableTextColumn("caption", 30, StringAlignment.Near));
                table.Columns.Add(new Document.TableTextColumn("label", 45, StringAlignment.Near));
                table.Columns[0].CellBackgroundColor = Document.TableColumnGray;
                table.Columns[1].CellBackgroundColor = Document.TableColumnGray;

                tableRow = table.NewRow();
                tableRow[0].RowSpan = this.panel_configurator.Controls.OfType<BasicComboRow>().ToList().Count + 1 + 1;
                tableImage = new Document.Image(zentaVio.Generic.GetImage(zentaVio.Generic.ImageSource.PRODUCT, this.unit_code));
                tableRow.ItemArray(tableImage, Common.ResX(ResourceManagers.main, "UnitCode", this.current_language), zentaVio.Generic.GetUnitShortName(this.unit_code));
                table.Rows.Add(tableRow);

                // Rows follow the combos' tab order: diameters, fan count, family, coil rows,
                // fins, installation, refrigerant. Values carry the "<!>" prefix, as the coil row
                // does.
                foreach (BasicComboRow curr_combo in this.panel_configurator.Controls.OfType<BasicComboRow>().OrderBy(x => Convert.ToInt32(x.TabIndex)).ToList<BasicComboRow>())
                {
                    table.NewRow(null, this.GetConfigCaptionLocalization(curr_combo.Name), "<!>" + this.GetConfigValueLocalization(curr_combo.Name, curr_combo.SelectedIndex));
                }

                table.NewRow(null, Common.ResX(ResourceManagers.config, "CoilTitle", this.current_language), "<!>" + (this.UnitData.Exchangers.coilCode == "microcanale" ? Common.ResX(ResourceManagers.constant, "RCDC_microcanale", this.current_language) : this.UnitData.Results.Exchangers.CoilDescription));
                document.Add(table);

                paragraph = new Document.Paragraph(Common.ResX(ResourceManagers.main, "PictureForReference", this.current_language), Document.TextFormat.Italic);
                paragraph.FontSize = document.FontSize_Notes;
                paragraph.Margin = new Padding(0, newsize_5, 0, newsize_15);
                paragraph.ShowOnPrintOnly = true;
                document.Add(paragraph);
            }

            //
            // inserisco tabella prezzi
            //
            if (this.UnitPriceGrid.ShowPricesOnPrintOutput == true && this.UnitPriceGrid.GrandTotal != 0)
            {
                table = new Document.Table(Common.ResX(ResourceManagers.main, "PriceCaption", this.current_language));
                table.Margin = new Padding(0, 0, 0, newsize_15);
                table.BorderedRows = true;
                table.ShowHeaderText = true;
                table.Columns.Add(new Document.TableTextColumn("caption", 70, StringAlignment.Near));
                table.Columns.Add(new Document.TableTextColumn("value", 30, StringAlignment.Far));
                table.Columns[0].HeaderBackgroundColor = Document.TableColumnGray;
                table.Columns[0].CellBackgroundColor = Document.TableColumnGray;
                table.Columns[0].HeaderText = Common.ResX(ResourceManagers.main, "Cloud_Description", this.current_language);
                table.Columns[0].HeaderUnit = null;
                table.Columns[0].HeaderFormat = Document.TextFormat.Bold;
                table.Columns[1].HeaderText = Common.ResX(zentaVio.Generic.ResourceManagers.main, "Price", this.current_language);
                table.Columns[1].HeaderUnit = this.UnitPriceGrid.Currency;
                table.Columns[1].HeaderFormat = Document.TextFormat.Bold;

                // Accessory names are loaded in the report language for this loop and reset to the
                // default right after.
                LoadLocalizationsForAccessories(this.current_language);

                foreach (var item in this.UnitPriceGrid.GetItems())
                {
                    table.NewRow(GetPriceItemLocalization(item.Item1), item.Item6.ToString("#,##0.##"));
                }

                LoadLocalizationsForAccessories(null);

                table.NewRow(Common.ResX(ResourceManagers.main, "PriceGrandTotal", this.current_language), this.UnitPriceGrid.GrandTotal.ToString("#,##0.##"));
                // The grand total row gets right-aligned text in a white caption cell without a
                // bottom border, and a gray value cell.
                table.Rows[table.Rows.Count - 1][0].Cell.BackgroundColor = Color.White;
                table.Rows[table.Rows.Count - 1][0].Cell.Borders.Bottom = false;
                table.Rows[table.Rows.Count - 1][0].Cell.Align = StringAlignment.Far;
                table.Rows[table.Rows.Count - 1][1].Cell.BackgroundColor = Document.TableColumnGray;

                document.Add(table);
            }
            else
            {
                table = new Document.Table(Common.ResX(ResourceManagers.main, "PriceCaption", this.current_language));
                table.Margin = new Padding(0, 0, 0, newsize_15);
                table.BorderedRows = true;
                table.ShowHeaderText = true;
                table.Columns.Add(new Document.TableTextColumn("caption", 60, StringAlignment.Near));
                table.Columns.Add(new Document.TableTextColumn("quantity", 40, StringAlignment.Far));
                table.Columns[0].HeaderBackgroundColor = Document.TableColumnGray;
                table.Columns[0].CellBackgroundColor = Document.TableColumnGray;
                table.Columns[0].HeaderText = Common.ResX(ResourceManagers.main, "Cloud_Description", this.current_language);
                table.Columns[0].HeaderUnit = null;
                table.Columns[0].HeaderFormat = Document.TextFormat.Bold;
                table.Columns[1].HeaderText = Common.ResX(ResourceManagers.config, "Quantity", this.current_language);
                table.Columns[1].HeaderUnit = Common.Usymb[(int)Common.ForceUnits.n];
                table.Columns[1].HeaderFormat = Document.TextFormat.Bold;

                LoadLocalizationsForAccessories(this.current_language);

                foreach (var item in this.UnitPriceGrid.GetItems())
                {
                    // The "unit" row prints its own description, which UpdatePrices set to the
                    // commercial code. Accessories print their localized names. Both show the
                    // fifth tuple value as quantity.
                    if (item.Item1 == "unit")
                        table.NewRow(item.Item2, item.Item5.ToString());
                    else
                        table.NewRow(GetPriceItemLocalization(item.Item1), item.Item5.ToString());
                }

                LoadLocalizationsForAccessories(null);

                document.Add(table);
            }
            //
            // end price grid
            //

            //
            // inserimento certificazioni
            //
            document.PrintEuroventFootNote = null;
            // Certifications are printed only when the list exists: a section heading, then one
            // small image per certification code in a single paragraph.
            if (this.UnitData.Certifications != null)
            {
                table = new Document.Table(Common.ResX(ResourceManagers.main, "Section_Certifications", this.current_language));
                table.Margin = new Padding(0, 0, 0, newsize_5);
                document.Add(table);

                paragraph = new Document.Paragraph();
                paragraph.FontSize = document.FontSize_Notes;
                paragraph.Format = Document.TextFormat.Italic;
                paragraph.Margin = new Padding(0, newsize_5, 0, newsize_15);

                //
                // inserimento immagini
                //
                foreach (string ccc in this.UnitData.Certifications)
                {
                    Document.Image temp = new Document.Image(zentaVio.Generic.GetImage(zentaVio.Generic.ImageSource.CERTIFICATION, ccc));
                    temp.MaxHeight = 9;
                    temp.Margin = new Padding(0, 0, 25, 0);
                    paragraph.Value.Add(temp);
                }

                document.Add(paragraph);
            }

            //
            // inserimento note documento
            //
            List<Document.baseElement> notes = this.uCalc.GetNotes(false, this.current_language);
            // Document notes are printed only when the calculator returns some. Formatted texts go
            // into one paragraph, each after a line break. Any other element is added after them
            // as it is, followed by an extra line break.
            if (notes.Count > 0)
            {
                table = new Document.Table(Common.ResX(ResourceManagers.main, "Section_Notes", this.current_language));
                table.Margin = new Padding(0, 0, 0, newsize_5);
                document.Add(table);

                paragraph = new Document.Paragraph();
                paragraph.Margin = new Padding(0, 0, 0, newsize_15);

                notes.Where(n => n is Document.FormattedText).ToList().ForEach(o =>
                {
                    paragraph.Value.Add(new Document.NewLine());
                    paragraph.Value.Add(((Document.FormattedText)o).Text);
                });

                document.Add(paragraph);

                if (notes.Any(n => n is Document.FormattedText == false))
                {
                    document.AddRange(notes.Where(n => n is Document.FormattedText == false).ToList());

                    // extra carriage-return at end of notes list
                    document.Add(new Document.NewLine());
                }
            }

            //
            // inserimento section dati riassuntivi selezione
            //
            if (!compactPrintout)
                document.Add(new Document.PageBreak() { ShowOnPrintOnly = true });
            // Each main section below starts on a new page in print unless the printout is
            // compact.
            document.Add(new Document.Section(Common.ResX(ResourceManagers.main, "Section_SelectionData", this.current_language)));

            //
            // inserimento dati riassuntivi selezione
            //

            // unit
            table = new Document.Table();
            table.Margin = new Padding(0, 0, 0, newsize_15);
            table.BorderedRows = true;
            table.Columns.Add(new Document.TableTextColumn("caption", 55, StringAlignment.Near));
            table.Columns.Add(new Document.TableTextColumn("label", 15, StringAlignment.Near));
            table.Columns.Add(new Document.TableTextColumn("value", 30, StringAlignment.Far));
            table.Columns[0].CellBackgroundColor = Document.TableColumnGray;
            table.Columns[1].CellBackgroundColor = Document.TableColumnGray;
            table.Columns[2].CellBackgroundColor = Document.TableColumnRed;

            // Capacity row, an energy class computed from capacity and absorbed power, then the
            // unit's stored EN327 label.
            dot.Convert((double)this.UnitData.Results.Capacity, FloatingDot.Units.Power_kW);
            table.NewRow(Common.ResX(ResourceManagers.config, "CapacityPower", this.current_language), dot.Symbol, dot.ToString());
            table.NewRow(Common.ResX(ResourceManagers.config, "EnergyLabel_Calculation", this.current_language), string.Empty, EnergyEfficiencyClass(this.UnitData.Results.Capacity, this.UnitData.Results.AbsorbedPower));
            table.NewRow(Common.ResX(ResourceManagers.config, "EnergyLabel_EN327", this.current_language), string.Empty, this.UnitData.EnergyLabel);

            // Spray system and OxyVap exclude each other, so at most one of these four-row blocks
            // is printed. Without either, only the inlet air temperature is printed.
            if (this.UnitData.Results.SpraySystem.isOnBoard == true)
            {
                dot.Convert(this.UnitData.Results.Fans.InletTemperature, FloatingDot.Units.Temperature_C);
                table.NewRow(Common.ResX(ResourceManagers.config, "tempAirbsInBeforeSpraySystem", this.current_language), dot.Symbol, dot.ToString());
                dot.Convert(this.UnitData.Results.Fans.Humidity, FloatingDot.Units.RelativeHumidity_Perc);
                table.NewRow(Common.ResX(ResourceManagers.config, "relHumidityInBeforeSpraySystem", this.current_language), dot.Symbol, dot.ToString());
                dot.Convert(this.UnitData.Results.SpraySystem.WaterFlow, FloatingDot.Units.WaterFlow_m3f);
                table.NewRow(Common.ResX(ResourceManagers.config, "WaterFlowAtSpraySystem", this.current_language), dot.Symbol, dot.ToString());
                dot.Convert(this.UnitData.Results.SpraySystem.OutletAirTemperature, FloatingDot.Units.Temperature_C);
                table.NewRow(Common.ResX(ResourceManagers.config, "tempAirAfterSpraySystem", this.current_language), dot.Symbol, dot.ToString());
            }
            else if (this.UnitData.Results.OxyVap.isOnBoard == true)
            {
                dot.Convert(this.UnitData.Results.Fans.InletTemperature, FloatingDot.Units.Temperature_C);
                table.NewRow(Common.ResX(ResourceManagers.config, "tempAirbsInBeforeOxyVap", this.current_language), dot.Symbol, dot.ToString());
                dot.Convert(this.UnitData.Results.Fans.Humidity, FloatingDot.Units.RelativeHumidity_Perc);
                table.NewRow(Common.ResX(ResourceManagers.config, "relHumidityInBeforeOxyVap", this.current_language), dot.Symbol, dot.ToString());
                dot.Convert(this.UnitData.Results.OxyVap.WaterFlow, FloatingDot.Units.WaterFlow_m3f);
                table.NewRow(Common.ResX(ResourceManagers.config, "WaterFlowAtOxyVap", this.current_language), dot.Symbol, dot.ToString());
                dot.Convert(this.UnitData.Results.OxyVap.OutletAirTemperature, FloatingDot.Units.Temperature_C);
                table.NewRow(Common.ResX(ResourceManagers.config, "tempAirAfterOxyVap", this.current_language), dot.Symbol, dot.ToString());
            }
            else
            {
                dot.Convert(this.UnitData.Results.Fans.InletTemperature, FloatingDot.Units.Temperature_C);
                table.NewRow(Common.ResX(ResourceManagers.config, "tempAirbsIn", this.current_language), dot.Symbol, dot.ToString());
            }

            // The air flow caption depends on whether AxiTop is on board. The value is the same.
            dot.Convert((double)this.UnitData.Results.Fans.Flow, FloatingDot.Units.AirFlow_m3f);
            if (this.UnitData.Results.AxiTop.isOnBoard == true)
            {
                table.NewRow(Common.ResX(ResourceManagers.config, "AirFlowWithAxiTop", this.current_language), dot.Symbol, dot.ToString());
            }
            else
            {
                table.NewRow(Common.ResX(ResourceManagers.config, "AirFlow", this.current_language), dot.Symbol, dot.ToString());
            }

            // Height is stored in metres and the converter shows it in the report's length system.
            dot.Convert((double)this.UnitData.Results.Fans.HeightASL, FloatingDot.Units.LengthMeters);
            table.NewRow(Common.ResX(ResourceManagers.config, "HeightASL", this.current_language), dot.Symbol, dot.ToString());
            dot.Convert(this.UnitData.Results.Fans.LowTemperature, FloatingDot.Units.Temperature_C);
            table.NewRow(Common.ResX(ResourceManagers.config, "tempAirMinExt", this.current_language), dot.Symbol, dot.ToString());
            dot.Convert(this.UnitData.Results.Exchangers.CondensingTemperature, FloatingDot.Units.Temperature_C);
            table.NewRow(Common.ResX(ResourceManagers.config, "tempCondens", this.current_language), dot.Symbol, dot.ToString());

            document.Add(table);




            // fans
            table = new Document.Table(Common.ResX(ResourceManagers.constant, "Title_FanSection", this.current_language));
            table.Margin = new Padding(0, 0, 0, newsize_15);
            table.BorderedRows = true;
            table.Columns.Add(new Document.TableTextColumn("caption", 55, StringAlignment.Near));
            table.Columns.Add(new Document.TableTextColumn("label", 15, StringAlignment.Near));
            table.Columns.Add(new Document.TableTextColumn("value", 30, StringAlignment.Far));
            table.Columns[0].CellBackgroundColor = Document.TableColumnGray;
            table.Columns[1].CellBackgroundColor = Document.TableColumnGray;
            // The fan code and fan count come straight from the combos, not from UnitData.
            table.NewRow(Common.ResX(ResourceManagers.main, "UnitCode", this.current_language), string.Empty, this.cbo_FanFamilies.SelectedValue.ToString());
            table.NewRow(Common.ResX(ResourceManagers.constant, "FanNumber", this.current_language), Common.Usymb[(int)Common.ForceUnits.n], this.cbo_FanNumbers.SelectedValue.ToString());
            dot.Convert((double)this.UnitData.Fans.Diameter, FloatingDot.Units.LengthMillimeters);
            table.NewRow(Common.ResX(ResourceManagers.config, "Diameter", this.current_language), dot.Symbol, dot.ToString());
            // The motor driver key ends in 1 for fixed-speed fans and 2 for inverter fans. The fan
            // type always uses key FanType_1.
            table.NewRow(Common.ResX(ResourceManagers.constant, "MotorDriver", this.current_language), string.Empty, Common.ResX(ResourceManagers.constant, "MotorDriver_" + ((this.UnitData.Fans.isInverter == false) ? "1" : "2"), this.current_language));
            table.NewRow(Common.ResX(ResourceManagers.constant, "FanType", this.current_language), string.Empty, Common.ResX(ResourceManagers.constant, "FanType_1", this.current_language));

            dot.Convert((double)this.UnitData.Fans.Speed, FloatingDot.Units.Velocity_rpm);
            // Inverter fans add the working percentage after the speed, for example "650 (80%)".
            table.NewRow(Common.ResX(ResourceManagers.config, "FanSpeed", this.current_language), dot.Symbol, dot.ToString() + ((this.UnitData.Fans.isInverter == false) ? "" : string.Format(" ({0}%)", this.UnitData.Fans.WorkPercentage)));

            dot.Convert((double)this.UnitData.Results.AbsorbedPower, FloatingDot.Units.AbsorbedPower_kW);
            table.NewRow(Common.ResX(ResourceManagers.config, "AbsorbedPower", this.current_language), dot.Symbol, dot.ToString());

            dot.Convert(this.UnitData.Results.Current, FloatingDot.Units.ElectricityCurrent_A);
            table.NewRow(Common.ResX(ResourceManagers.config, "InputCurrent", this.current_language), dot.Symbol, dot.ToString());

            dot.Convert((double)this.UnitData.Results.Fans.MaxAbsorbedPower, FloatingDot.Units.AbsorbedPower_kW);
            table.NewRow(Common.ResX(ResourceManagers.config, "TotalAbsorbedPower", this.current_language), dot.Symbol, dot.ToString());

            dot.Convert((double)this.UnitData.Results.Fans.MaxAbsorbedCurrent, FloatingDot.Units.ElectricityCurrent_A);
            table.NewRow(Common.ResX(ResourceManagers.constant, "Current_FLA", this.current_language), dot.Symbol, dot.ToString());

            // The power supply text uses the key "PowerSupply_noNeutral" or "PowerSupply_Neutral"
            // as a format string filled with volt, phases and hertz.
            table.NewRow(Common.ResX(ResourceManagers.constant, "PowerSupply", this.current_language), string.Empty, string.Format(Common.ResX(ResourceManagers.constant, "PowerSupply_" + ((this.UnitData.Fans.hasNeutral == false) ? "no" : "") + "Neutral", this.current_language), this.UnitData.Fans.volt, this.UnitData.Fans.phases, this.UnitData.Fans.hertz));
            document.Add(table);




            // compressors
            table = new Document.Table(Common.ResX(ResourceManagers.constant, "Title_GasSection", this.current_language));
            table.Margin = new Padding(0, 0, 0, newsize_15);
            table.BorderedRows = true;
            table.Columns.Add(new Document.TableTextColumn("caption", 55, StringAlignment.Near));
            table.Columns.Add(new Document.TableTextColumn("label", 15, StringAlignment.Near));
            table.Columns.Add(new Document.TableTextColumn("value", 30, StringAlignment.Far));
            table.Columns[0].CellBackgroundColor = Document.TableColumnGray;
            table.Columns[1].CellBackgroundColor = Document.TableColumnGray;
            // The coil code "microcanale" prints a localized label. Any other code prints the coil
            // description from the results.
            table.NewRow(Common.ResX(ResourceManagers.config, "CoilTitle", this.current_language), string.Empty, this.UnitData.Exchangers.coilCode == "microcanale" ? Common.ResX(ResourceManagers.constant, "RCDC_microcanale", this.current_language) : this.UnitData.Results.Exchangers.CoilDescription);
            table.NewRow(Common.ResX(ResourceManagers.constant, "GasType", this.current_language), string.Empty, this.UnitData.Refrigerant.ToString());
            table.NewRow(Common.ResX(ResourceManagers.config, "FeedersNumber", this.current_language), Common.Usymb[(int)Common.ForceUnits.n], this.UnitData.Results.Exchangers.Feeders.ToString());
            table.NewRow(Common.ResX(ResourceManagers.constant, "CoilRows", this.current_language), Common.Usymb[(int)Common.ForceUnits.n], this.UnitData.Exchangers.CoilRows.ToString());
            // The fins type is printed from the combo's index plus 1, like the configuration
            // table.
            table.NewRow(Common.ResX(ResourceManagers.constant, "FinsType", this.current_language), string.Empty, Common.ResX(ResourceManagers.constant, "FinsType_" + (this.cbo_FinsType.SelectedIndex + 1).ToString(), this.current_language));

            table.NewRow(Common.ResX(ResourceManagers.constant, "ConnectionType", this.current_language), string.Empty, Common.ResX(ResourceManagers.constant, "ConnectionType_" + ((int)this.UnitData.Exchangers.ConnectionsType).ToString(), this.current_language));
            table.NewRow(string.Format("{0} ({1})", Common.ResX(ResourceManagers.constant, "GasConnections", this.current_language), Common.ResX(ResourceManagers.constant, "WaterConnectionsIn", this.current_language)), Common.Usymb[(int)Common.ForceUnits.mm], zentaVio.Generic.SepAdjust(this.UnitData.Results.Exchangers.ConnectionsIn.ToString()));
            table.NewRow(string.Format("{0} ({1})", Common.ResX(ResourceManagers.constant, "LiquidConnections", this.current_language), Common.ResX(ResourceManagers.constant, "WaterConnectionsOut", this.current_language)), Common.Usymb[(int)Common.ForceUnits.mm], zentaVio.Generic.SepAdjust(this.UnitData.Results.Exchangers.ConnectionsOut.ToString()));
            // The same collector count is printed on both sides of the slash.
            table.NewRow(Common.ResX(ResourceManagers.config, "InOutCollectors", this.current_language), Common.Usymb[(int)Common.ForceUnits.n], string.Format("{0} / {0}", this.UnitData.Results.Exchangers.Collectors.ToString()));
            if (this.UnitData.Results.Exchangers.ConnectionsPerCollector == ConnectionsPerCollectors.Single)
            {
                table.NewRow(Common.ResX(ResourceManagers.config, "CollectorConnections", this.current_language), string.Empty, Common.ResX(ResourceManagers.config, "CollectorConnections_Single", this.current_language));
            }
            else
            {
                table.NewRow(Common.ResX(ResourceManagers.config, "CollectorConnections", this.current_language), string.Empty, Common.ResX(ResourceManagers.config, "CollectorConnections_Double", this.current_language));
            }
            table.NewRow(Common.ResX(ResourceManagers.config, "InternalVolume", this.current_language), Common.Usymb[(int)Common.ForceUnits.dm3], zentaVio.Generic.Fmt_1d(this.UnitData.Exchangers.internalVolume));
            table.NewRow(Common.ResX(ResourceManagers.config, "ExchangerExternalArea", this.current_language), Common.Usymb[(int)Common.ForceUnits.m2], zentaVio.Generic.Fmt_1d(this.UnitData.Results.Exchangers.ExternalArea));
            document.Add(table);

            //
            // inserimento sezione dati sulla rumorosità
            //
            if (!compactPrintout)
                document.Add(new Document.PageBreak() { ShowOnPrintOnly = true });
            table = new Document.Table(Common.ResX(ResourceManagers.constant, "Title_SoundSection", this.current_language));
            table.Margin = new Padding(0, 0, 0, newsize_15);
            table.BorderedRows = true;
            table.Columns.Add(new Document.TableTextColumn("caption", 55, StringAlignment.Near));
            table.Columns.Add(new Document.TableTextColumn("label", 15, StringAlignment.Near));
            table.Columns.Add(new Document.TableTextColumn("value", 30, StringAlignment.Far));
            table.Columns[0].CellBackgroundColor = Document.TableColumnGray;
            table.Columns[1].CellBackgroundColor = Document.TableColumnGray;

            // The pressure distance in metres is converted for the captions of the two pressure
            // rows. Sound power follows.
            dot.Convert((double)this.UnitData.Sounds.PressureDistance, FloatingDot.Units.Length_M2);
            table.NewRow(string.Format(Common.ResX(ResourceManagers.constant, "SoundPressureAt", this.current_language), dot.ToString() + " " + dot.Symbol, "- Q = 1"), Common.Usymb[(int)Common.ForceUnits.dBA], zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ1));
            table.NewRow(string.Format(Common.ResX(ResourceManagers.constant, "SoundPressureAt", this.current_language), dot.ToString() + " " + dot.Symbol, "- Q = 2"), Common.Usymb[(int)Common.ForceUnits.dBA], zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ2));
            table.NewRow(Common.ResX(ResourceManagers.constant, "SoundPower", this.current_language) + " - Lw", Common.Usymb[(int)Common.ForceUnits.dBA], zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.Power));
            document.Add(table);

            //
            // inserimento dettaglio spettro
            //
            if (!compactPrintout)
            {
                // Eight band columns with headers taken from OctaveBandValues[0..7]. Each spectrum
                // array is read at indexes 0 to 7.
                table = new Document.Table(Common.ResX(ResourceManagers.constant, "SoundSpectrum", this.current_language));
                table.Margin = new Padding(0, 0, 0, newsize_15);
                table.BorderedRows = true;
                table.ShowHeaderText = true;
                table.Columns.Add(new Document.TableTextColumn("caption", 20, StringAlignment.Near));
                table.Columns.Add(new Document.TableTextColumn("value_0", 10, StringAlignment.Center));
                table.Columns.Add(new Document.TableTextColumn("value_1", 10, StringAlignment.Center));
                table.Columns.Add(new Document.TableTextColumn("value_2", 10, StringAlignment.Center));
                table.Columns.Add(new Document.TableTextColumn("value_3", 10, StringAlignment.Center));
                table.Columns.Add(new Document.TableTextColumn("value_4", 10, StringAlignment.Center));
                table.Columns.Add(new Document.TableTextColumn("value_5", 10, StringAlignment.Center));
                table.Columns.Add(new Document.TableTextColumn("value_6", 10, StringAlignment.Center));
                table.Columns.Add(new Document.TableTextColumn("value_7", 10, StringAlignment.Center));
                table.Columns[0].HeaderText = null;
                table.Columns[0].HeaderUnit = null;
                table.Columns[0].HeaderBackgroundColor = Document.TableColumnGray;
                table.Columns[1].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[0].ToString();
                table.Columns[1].HeaderUnit = Common.Usymb[(int)Common.ForceUnits.Hz];
                table.Columns[1].HeaderBackgroundColor = Document.TableColumnGray;
                table.Columns[2].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[1].ToString();
                table.Columns[2].HeaderUnit = Common.Usymb[(int)Common.ForceUnits.Hz];
                table.Columns[2].HeaderBackgroundColor = Document.TableColumnGray;
                table.Columns[3].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[2].ToString();
                table.Columns[3].HeaderUnit = Common.Usymb[(int)Common.ForceUnits.Hz];
                table.Columns[3].HeaderBackgroundColor = Document.TableColumnGray;
                table.Columns[4].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[3].ToString();
                table.Columns[4].HeaderUnit = Common.Usymb[(int)Common.ForceUnits.Hz];
                table.Columns[4].HeaderBackgroundColor = Document.TableColumnGray;
                table.Columns[5].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[4].ToString();
                table.Columns[5].HeaderUnit = Common.Usymb[(int)Common.ForceUnits.Hz];
                table.Columns[5].HeaderBackgroundColor = Document.TableColumnGray;
                table.Columns[6].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[5].ToString();
                table.Columns[6].HeaderUnit = Common.Usymb[(int)Common.ForceUnits.Hz];
                table.Columns[6].HeaderBackgroundColor = Document.TableColumnGray;
                table.Columns[7].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[6].ToString();
                table.Columns[7].HeaderUnit = Common.Usymb[(int)Common.ForceUnits.Hz];
                table.Columns[7].HeaderBackgroundColor = Document.TableColumnGray;
                table.Columns[8].HeaderText = Aldenex.ChillerSelector.Calculator.SoundData.SoundSpectrum.OctaveBandValues[7].ToString();
                table.Columns[8].HeaderUnit = Common.Usymb[(int)Common.ForceUnits.Hz];
                table.Columns[8].HeaderBackgroundColor = Document.TableColumnGray;
                table.NewRow(Common.ResX(ResourceManagers.constant, "SoundPressure", this.current_language) + " Q = 1", zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ1Spectrum[0]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ1Spectrum[1]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ1Spectrum[2]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ1Spectrum[3]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ1Spectrum[4]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ1Spectrum[5]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ1Spectrum[6]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ1Spectrum[7]));
                table.NewRow(Common.ResX(ResourceManagers.constant, "SoundPressure", this.current_language) + " Q = 2", zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ2Spectrum[0]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ2Spectrum[1]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ2Spectrum[2]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ2Spectrum[3]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ2Spectrum[4]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ2Spectrum[5]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ2Spectrum[6]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PressureQ2Spectrum[7]));
                table.NewRow(Common.ResX(ResourceManagers.constant, "SoundPower", this.current_language), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PowerSpectrum[0]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PowerSpectrum[1]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PowerSpectrum[2]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PowerSpectrum[3]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PowerSpectrum[4]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PowerSpectrum[5]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PowerSpectrum[6]), zentaVio.Generic.Fmt_1d(this.UnitData.Sounds.PowerSpectrum[7]));

                document.Add(table);

                Document.Chart mumbleModeChart = new Document.Chart(Common.ResX(ResourceManagers.main, "Section_SoundCharts", this.current_language) + " " + Common.Usymb[(int)Common.ForceUnits.dBA] + " - " + Common.ResX(ResourceManagers.constant, "SoundSpectrum", this.current_language), string.Empty, Common.Usymb[(int)Common.ForceUnits.dBA], false, false, false);

                // The chart's x labels are fixed text, separate from the header values of the
                // table above.
                string[] graphValuesX = new string[] { "63", "125", "250", "500", "1000", "2000", "4000", "8000" };

                mumbleModeChart.Name = "sound_chart";
                mumbleModeChart.PercentageWidth = 90;
                mumbleModeChart.PercentageHeight = 40;
                mumbleModeChart.LegendDocking = PageDocument.Charting.Docking.Bottom;
                mumbleModeChart.LegendAlignment = StringAlignment.Center;
                // Three column series, pressure Q = 1, pressure Q = 2 and sound power, each
                // rounded to one decimal.
                mumbleModeChart.Series.Add(new Generic.ChartSerie() { xValue = graphValuesX, yValue = this.UnitData.Sounds.PressureQ1Spectrum.Select(o => Math.Round(o, 1)).ToArray(), Legend = Common.ResX(ResourceManagers.constant, "SoundPressure", this.current_language) + " Q = 1", MarkerStyle = PageDocument.Charting.MarkerStyle.None, ChartType = PageDocument.Charting.SeriesChartType.Column });
                mumbleModeChart.Series.Add(new Generic.ChartSerie() { xValue = graphValuesX, yValue = this.UnitData.Sounds.PressureQ2Spectrum.Select(o => Math.Round(o, 1)).ToArray(), Legend = Common.ResX(ResourceManagers.constant, "SoundPressure", this.current_language) + " Q = 2", MarkerStyle = PageDocument.Charting.MarkerStyle.None, ChartType = PageDocument.Charting.SeriesChartType.Column });
                mumbleModeChart.Series.Add(new Generic.ChartSerie() { xValue = graphValuesX, yValue = this.UnitData.Sounds.PowerSpectrum.Select(o => Math.Round(o, 1)).ToArray(), Legend = Common.ResX(ResourceManagers.constant, "SoundPower", this.current_language), MarkerStyle = PageDocument.Charting.MarkerStyle.None, ChartType = PageDocument.Charting.SeriesChartType.Column });

                // The chart goes into a single full-width chart column so it follows the table
                // layout.
                table = new Document.Table();
                table.Margin = new Padding(0, 0, 0, newsize_15);
                table.Columns.Add(new Document.TableChartColumn("chart", 100));
                table.NewRow(mumbleModeChart);
                document.Add(table);
            }

            //
            // inserimento sezione dati ingombro
            //
            if (!compactPrintout)
                document.Add(new Document.PageBreak() { ShowOnPrintOnly = true });
            table = new Document.Table(Common.ResX(ResourceManagers.constant, "Title_SizeSection", this.current_language));
            table.BorderedRows = true;
            table.Columns.Add(new Document.TableTextColumn("caption", 55, StringAlignment.Near));
            table.Columns.Add(new Document.TableTextColumn("label", 15, StringAlignment.Near));
            table.Columns.Add(new Document.TableTextColumn("value", 30, StringAlignment.Far));
            table.Columns[0].CellBackgroundColor = Document.TableColumnGray;
            table.Columns[1].CellBackgroundColor = Document.TableColumnGray;
            table.NewRow(Common.ResX(ResourceManagers.config, "InstallationType", this.current_language), string.Empty, Common.ResX(ResourceManagers.config, "InstallationType_" + (this.cbo_InstallationType.SelectedIndex + 1).ToString(), this.current_language));
            dot.Convert((double)this.UnitData.Dimensions.A, FloatingDot.Units.LengthMillimeters);
            table.NewRow(Common.ResX(ResourceManagers.config, "SizeHeight", this.current_language), dot.Symbol, dot.ToString());
            dot.Convert((double)this.UnitData.Dimensions.B, FloatingDot.Units.LengthMillimeters);
            table.NewRow(Common.ResX(ResourceManagers.config, "SizeWidth", this.current_language), dot.Symbol, dot.ToString());
            dot.Convert((double)this.UnitData.Dimensions.C, FloatingDot.Units.LengthMillimeters);
            table.NewRow(Common.ResX(ResourceManagers.config, "SizeLength", this.current_language), dot.Symbol, dot.ToString());
            // With OxyVap on board, its extra weight is added to the unit weight.
            if (this.UnitData.Results.OxyVap.isOnBoard)
            {
                dot.Convert(this.UnitData.Dimensions.Weight + this.UnitData.Results.OxyVap.ExtraWeight, FloatingDot.Units.Weight_Kg);
            }
            else
            {
                dot.Convert(this.UnitData.Dimensions.Weight, FloatingDot.Units.Weight_Kg);
            }
            table.NewRow(Common.ResX(ResourceManagers.constant, "Weight", this.current_language), dot.Symbol, dot.ToString());
            document.Add(table);

            // Closing italic note in the notes font size under the dimensions table.
            paragraph = new Document.Paragraph();
            paragraph.FontSize = document.FontSize_Notes;
            paragraph.Format = Document.TextFormat.Italic;
            paragraph.Margin = new Padding(0, newsize_5, 0, newsize_5);
            paragraph.Value.Add(Common.ResX(ResourceManagers.config, "SizeAndWeight_NoPackaged", this.current_language));
            document.Add(paragraph);
        }
    }
}
