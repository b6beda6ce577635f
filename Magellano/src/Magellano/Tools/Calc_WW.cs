/*
 * Selects water-to-water chillers and heat pumps that match a requested cooling and/or heating
 * capacity, with optional filters on compressor, refrigerant, exchanger, version, energy class,
 * length and sound. OnLoad builds a cooling input box and a heating input box and sets their
 * limits from a default rating object; Calculate checks the capacities and starts a
 * BackgroundWorker behind a modal progress form. The worker queries candidate catalogue rows,
 * expands each row into variants, bisects them for one inside the capacity band, then scans down
 * and up from it, keeping passing units in UnitList. Every form access from the worker goes
 * through Invoke. On completion FillResultsGrid shows UnitList in a sorted grid.
 */
namespace Magellano.Tools {
    using zentaVio;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Aldenex.RalvaNo;
    using static Aldenex.ChillerSelector.Calculator;
    using Aldenex.Configurator;
    using static Aldenex.ChillerSelector.glycolData;
    using GlycolType = Aldenex.ChillerSelector.glycolData.GlycolType;

    /// <summary>
    /// The panel inherits control_container, data_container, ShowButtons and the ClickedButton
    /// event from BackPanel. The inputs sit in control_container, and each run's results go to a
    /// separate BackPanel created when the run completes.
    /// </summary>
    public class Calc_WW : BackPanel {
		/// <summary>
		/// Default rating object created from the _Empty class in OnLoad. Its OUT, DT and MIN/MAX
		/// members give the starting temperatures and ranges in FillUpData and the allowed
		/// differences checked in BIR_ValueChanged. GetUnitList declares a local of the same name,
		/// which hides this field only inside that method.
		/// </summary>
		private Selection.water_to_water._Base uCalc;
        /// <summary>
        /// The measure system shown by the input fields. OnLoad derives it from the settings, the
        /// measure-system button changes it, and UpdateMeasureSystem pushes it to every measured
        /// field.
        /// </summary>
        private Generic.MeasureSystems mSystem;
        /// <summary>
        /// Converter used by FillResultsGrid for values and unit symbols. It starts as the
        /// session's AppSystem. UpdateMeasureSystem either reconfigures the object it holds or, for
        /// the user system, replaces it with the session's UserSystem.
        /// </summary>
        private Generic.MeasureSystem mSystem_converter;
        /// <summary>
        /// True when the model combo holds water_heatpump. It decides how the heating box maps onto
        /// the outer and inner exchangers in SetOperatingData and how FillResultsGrid reads them
        /// back, so the two methods must agree on it.
        /// </summary>
        private bool isGasReversible;
        /// <summary>
        /// Progress form of the current run, created on each Calculate. The worker updates it only
        /// through Invoke, and GetUnitList rescales it for each catalogue row.
        /// </summary>
        private ProgressBarForm pBar;
        /// <summary>
        /// One worker serves every run. Its handlers are attached once in OnLoad, and
        /// BottomButtons_Click starts it only when it is not busy.
        /// </summary>
        private BackgroundWorker bWorker = new BackgroundWorker();
		
		/// <summary>
		/// Input box for the cooling mode. It is created with the panel, but OnLoad configures it
		/// and adds it to control_container, and FillUpData sets its ranges.
		/// </summary>
		public BasicWWbox Cooling = new BasicWWbox();
		/// <summary>
		/// Input box for the heating mode, set up like Cooling. UpdateGlycolCombos keeps its glycol
		/// values equal to those of Cooling.
		/// </summary>
		public BasicWWbox Heating = new BasicWWbox();
		/// <summary>
		/// Units accepted by the last run. Each Calculate clears it, the worker thread fills it,
		/// and the UI thread reads it after completion. The value in the grid's hidden column is a
		/// position in this list.
		/// </summary>
		public List<Aldenex.ChillerSelector.Calculator.sWWchiller> UnitList = new List<Aldenex.ChillerSelector.Calculator.sWWchiller>();
        /// <summary>
        /// Pairs of unit code and commercial code for the catalogue row being searched. GetUnitList
        /// refills it for each row, and the worker's bisection assumes that rated capacity grows
        /// with the index.
        /// </summary>
        private List<Tuple<string, string>> foundUnits = new List<Tuple<string, string>>();
		
        #region Windows Form Designer generated code
        private IContainer components;
        private BasicComboRow calc_UnitExchanger;
        private BasicComboRow calc_UnitCompressor;
        private Panel panel_Version;
        private Label calc_UnitVersion;
        private BasicComboRow calc_UnitModel;
        private BasicComboRow Glycol;
        /// <summary>
        /// It is off and hidden outside the European catalogue. When it is checked,
        /// SetOperatingData uses the session's EN 14511 rule.
        /// </summary>
        private BasicToggleRow compliantWithEN14511;
        private Label Calc_Alert;
        /// <summary>
        /// Sound limit in dBA. The worker rejects a unit whose dBA sound power for a rated mode is
        /// above this value.
        /// </summary>
        private BasicSlider SoundCheck;
        private BasicComboRow calc_UnitGas;
        /// <summary>
        /// Length limit passed to IsTooLong. FillUpData sets its scale in metres or feet to match
        /// the session's length system.
        /// </summary>
        private BasicSlider LengthCheck;
        /// <summary>
        /// Energy-application filter. Its selected value becomes energyWhat in the worker, and an
        /// empty value means no filter.
        /// </summary>
        private BasicComboRow calc_eApp;
        private Label calc_UnitVersion_HighEfficiencyLowNoise;
        private Label calc_UnitVersion_StandardLowNoise;
        private Label calc_UnitVersion_HighEfficiency;
        private Label calc_UnitVersion_Standard;
        /// <summary>
        /// The four version toggles become version-* feature symbols in GetUnitList. FillUpData
        /// turns on only standard, and GetUnitList turns standard back on if all four are off.
        /// </summary>
        private BasicToggle toggle_highEfficiencyLownoise;
        private BasicToggle toggle_standardLownoise;
        private BasicToggle toggle_highEfficiency;
        private BasicToggle toggle_standard;

        /// <summary>
        /// The container is disposed only on an explicit Dispose call (disposing is true) and only
        /// if it exists. The base class then releases the rest.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Lays out the input rows. Controls docked Top stack in reverse order of adding:
        /// calc_UnitModel, added last to control_container, sits at the top as its Location shows,
        /// and Calc_Alert, added first, sits lowest. OnLoad later places the Cooling and Heating
        /// boxes with BringToFront.
        /// </summary>
        private void InitializeComponent() {
            this.calc_UnitExchanger = new BasicComboRow();
            this.calc_UnitGas = new BasicComboRow();
            this.calc_UnitCompressor = new BasicComboRow();
            this.panel_Version = new Panel();
            this.calc_UnitVersion = new Label();
            this.calc_UnitModel = new BasicComboRow();
            this.Glycol = new BasicComboRow();
            this.compliantWithEN14511 = new BasicToggleRow();
            this.Calc_Alert = new Label();
            this.SoundCheck = new BasicSlider();
            this.LengthCheck = new BasicSlider();
            this.calc_eApp = new BasicComboRow();
            this.calc_UnitVersion_HighEfficiencyLowNoise = new Label();
            this.calc_UnitVersion_StandardLowNoise = new Label();
            this.calc_UnitVersion_HighEfficiency = new Label();
            this.calc_UnitVersion_Standard = new Label();
            this.toggle_highEfficiencyLownoise = new BasicToggle();
            this.toggle_standardLownoise = new BasicToggle();
            this.toggle_highEfficiency = new BasicToggle();
            this.toggle_standard = new BasicToggle();
            this.control_container.SuspendLayout();
            this.data_container.SuspendLayout();
            this.panel_Version.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_left
            // 
            this.panel_left.Size = new Size(333, 590);
            // 
            // control_container
            // 
            this.control_container.Controls.Add(this.Calc_Alert);
            this.control_container.Controls.Add(this.compliantWithEN14511);
            this.control_container.Controls.Add(this.LengthCheck);
            this.control_container.Controls.Add(this.SoundCheck);
            this.control_container.Controls.Add(this.Glycol);
            this.control_container.Controls.Add(this.calc_eApp);
            this.control_container.Controls.Add(this.calc_UnitExchanger);
            this.control_container.Controls.Add(this.calc_UnitGas);
            this.control_container.Controls.Add(this.calc_UnitCompressor);
            this.control_container.Controls.Add(this.panel_Version);
            this.control_container.Controls.Add(this.calc_UnitModel);
            this.control_container.MaximumSize = new Size(511, 0);
            this.control_container.MinimumSize = new Size(511, 0);
            this.control_container.Size = new Size(511, 765);
            // 
            // data_container
            // 
            this.data_container.Size = new Size(527, 590);
            this.data_container.Controls.SetChildIndex(this.control_container, 0);
            // 
            // calc_UnitExchanger
            // 
            this.calc_UnitExchanger.BackColor = Color.White;
            this.calc_UnitExchanger.Caption = "caption";
            this.calc_UnitExchanger.Dock = DockStyle.Top;
            this.calc_UnitExchanger.Hidden = new bool[0];
            this.calc_UnitExchanger.Items = new string[0];
            this.calc_UnitExchanger.Location = new Point(0, 346);
            this.calc_UnitExchanger.Name = "calc_UnitExchanger";
            this.calc_UnitExchanger.Padding = new Padding(7, 16, 7, 7);
            this.calc_UnitExchanger.SelectedIndex = -1;
            this.calc_UnitExchanger.Size = new Size(511, 61);
            this.calc_UnitExchanger.TabIndex = 4;
            this.calc_UnitExchanger.TextNote = "";
            // 
            // calc_UnitGas
            // 
            this.calc_UnitGas.BackColor = Color.White;
            this.calc_UnitGas.Caption = "caption";
            this.calc_UnitGas.Dock = DockStyle.Top;
            this.calc_UnitGas.Hidden = new bool[0];
            this.calc_UnitGas.Items = new string[0];
            this.calc_UnitGas.Location = new Point(0, 285);
            this.calc_UnitGas.Name = "calc_UnitGas";
            this.calc_UnitGas.Padding = new Padding(7, 16, 7, 7);
            this.calc_UnitGas.SelectedIndex = -1;
            this.calc_UnitGas.Size = new Size(511, 61);
            this.calc_UnitGas.TabIndex = 3;
            this.calc_UnitGas.TextNote = "";
            // 
            // calc_UnitCompressor
            // 
            this.calc_UnitCompressor.BackColor = Color.White;
            this.calc_UnitCompressor.Caption = "caption";
            this.calc_UnitCompressor.Dock = DockStyle.Top;
            this.calc_UnitCompressor.Hidden = new bool[0];
            this.calc_UnitCompressor.Items = new string[0];
            this.calc_UnitCompressor.Location = new Point(0, 224);
            this.calc_UnitCompressor.Name = "calc_UnitCompressor";
            this.calc_UnitCompressor.Padding = new Padding(7, 16, 7, 7);
            this.calc_UnitCompressor.SelectedIndex = -1;
            this.calc_UnitCompressor.Size = new Size(511, 61);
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
            this.panel_Version.Dock = DockStyle.Top;
            this.panel_Version.Location = new Point(0, 86);
            this.panel_Version.Name = "panel_Version";
            this.panel_Version.Padding = new Padding(0, 7, 0, 0);
            this.panel_Version.Size = new Size(511, 138);
            this.panel_Version.TabIndex = 1;
            // 
            // calc_UnitVersion
            // 
            this.calc_UnitVersion.AutoSize = true;
            this.calc_UnitVersion.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.calc_UnitVersion.ForeColor = Color.SteelBlue;
            this.calc_UnitVersion.Location = new Point(7, 7);
            this.calc_UnitVersion.Name = "calc_UnitVersion";
            this.calc_UnitVersion.Size = new Size(54, 17);
            this.calc_UnitVersion.TabIndex = 0;
            this.calc_UnitVersion.Text = "caption";
            // 
            // calc_UnitModel
            // 
            this.calc_UnitModel.BackColor = Color.White;
            this.calc_UnitModel.Caption = "caption";
            this.calc_UnitModel.Dock = DockStyle.Top;
            this.calc_UnitModel.Hidden = new bool[0];
            this.calc_UnitModel.Items = new string[0];
            this.calc_UnitModel.Location = new Point(0, 25);
            this.calc_UnitModel.Name = "calc_UnitModel";
            this.calc_UnitModel.Padding = new Padding(7, 16, 7, 7);
            this.calc_UnitModel.SelectedIndex = -1;
            this.calc_UnitModel.Size = new Size(511, 61);
            this.calc_UnitModel.TabIndex = 0;
            this.calc_UnitModel.TextNote = "";
            // 
            // Glycol
            // 
            this.Glycol.BackColor = Color.White;
            this.Glycol.Caption = "caption";
            this.Glycol.Dock = DockStyle.Top;
            this.Glycol.Hidden = new bool[0];
            this.Glycol.Items = new string[0];
            this.Glycol.Location = new Point(0, 468);
            this.Glycol.Name = "Glycol";
            this.Glycol.Padding = new Padding(7, 16, 7, 7);
            this.Glycol.SelectedIndex = -1;
            this.Glycol.Size = new Size(511, 61);
            this.Glycol.TabIndex = 6;
            this.Glycol.TextNote = "";
            // 
            // compliantWithEN14511
            // 
            this.compliantWithEN14511.BackColor = Color.White;
            this.compliantWithEN14511.Caption = "caption";
            this.compliantWithEN14511.Checked = false;
            this.compliantWithEN14511.Dock = DockStyle.Top;
            this.compliantWithEN14511.Location = new Point(0, 651);
            this.compliantWithEN14511.MinimumSize = new Size(430, 52);
            this.compliantWithEN14511.Name = "compliantWithEN14511";
            this.compliantWithEN14511.Padding = new Padding(7, 16, 7, 7);
            this.compliantWithEN14511.PullRight = false;
            this.compliantWithEN14511.Size = new Size(511, 52);
            this.compliantWithEN14511.TabIndex = 9;
            // 
            // Calc_Alert
            // 
            this.Calc_Alert.Dock = DockStyle.Top;
            this.Calc_Alert.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.Calc_Alert.Location = new Point(0, 703);
            this.Calc_Alert.Name = "Calc_Alert";
            this.Calc_Alert.Size = new Size(511, 46);
            this.Calc_Alert.TabIndex = 10;
            this.Calc_Alert.Text = "metroLabel2";
            this.Calc_Alert.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // SoundCheck
            // 
            this.SoundCheck.BackColor = Color.White;
            this.SoundCheck.Caption = "caption";
            this.SoundCheck.Dock = DockStyle.Top;
            this.SoundCheck.Location = new Point(0, 529);
            this.SoundCheck.MinimumSize = new Size(430, 61);
            this.SoundCheck.Name = "SoundCheck";
            this.SoundCheck.Padding = new Padding(7, 16, 7, 7);
            this.SoundCheck.ShowCaption = true;
            this.SoundCheck.Size = new Size(511, 61);
            this.SoundCheck.TabIndex = 7;
            this.SoundCheck.Value = 50;
            // 
            // LengthCheck
            // 
            this.LengthCheck.BackColor = Color.White;
            this.LengthCheck.Caption = "caption";
            this.LengthCheck.Dock = DockStyle.Top;
            this.LengthCheck.Location = new Point(0, 590);
            this.LengthCheck.MinimumSize = new Size(430, 61);
            this.LengthCheck.Name = "LengthCheck";
            this.LengthCheck.Padding = new Padding(7, 16, 7, 7);
            this.LengthCheck.ShowCaption = true;
            this.LengthCheck.Size = new Size(511, 61);
            this.LengthCheck.TabIndex = 8;
            this.LengthCheck.Value = 50;
            // 
            // calc_eApp
            // 
            this.calc_eApp.BackColor = Color.White;
            this.calc_eApp.Caption = "caption";
            this.calc_eApp.Dock = DockStyle.Top;
            this.calc_eApp.Hidden = new bool[0];
            this.calc_eApp.Items = new string[0];
            this.calc_eApp.Location = new Point(0, 407);
            this.calc_eApp.Name = "calc_eApp";
            this.calc_eApp.Padding = new Padding(7, 16, 7, 7);
            this.calc_eApp.SelectedIndex = -1;
            this.calc_eApp.Size = new Size(511, 61);
            this.calc_eApp.TabIndex = 5;
            this.calc_eApp.TextNote = "";
            // 
            // calc_UnitVersion_HighEfficiencyLowNoise
            // 
            this.calc_UnitVersion_HighEfficiencyLowNoise.AutoSize = true;
            this.calc_UnitVersion_HighEfficiencyLowNoise.Location = new Point(61, 110);
            this.calc_UnitVersion_HighEfficiencyLowNoise.Name = "calc_UnitVersion_HighEfficiencyLowNoise";
            this.calc_UnitVersion_HighEfficiencyLowNoise.Size = new Size(118, 13);
            this.calc_UnitVersion_HighEfficiencyLowNoise.TabIndex = 18;
            this.calc_UnitVersion_HighEfficiencyLowNoise.Text = "alta efficienza silenziata";
            // 
            // calc_UnitVersion_StandardLowNoise
            // 
            this.calc_UnitVersion_StandardLowNoise.AutoSize = true;
            this.calc_UnitVersion_StandardLowNoise.Location = new Point(61, 84);
            this.calc_UnitVersion_StandardLowNoise.Name = "calc_UnitVersion_StandardLowNoise";
            this.calc_UnitVersion_StandardLowNoise.Size = new Size(94, 13);
            this.calc_UnitVersion_StandardLowNoise.TabIndex = 17;
            this.calc_UnitVersion_StandardLowNoise.Text = "standard silenziata";
            // 
            // calc_UnitVersion_HighEfficiency
            // 
            this.calc_UnitVersion_HighEfficiency.AutoSize = true;
            this.calc_UnitVersion_HighEfficiency.Location = new Point(61, 58);
            this.calc_UnitVersion_HighEfficiency.Name = "calc_UnitVersion_HighEfficiency";
            this.calc_UnitVersion_HighEfficiency.Size = new Size(72, 13);
            this.calc_UnitVersion_HighEfficiency.TabIndex = 16;
            this.calc_UnitVersion_HighEfficiency.Text = "alta efficienza";
            // 
            // calc_UnitVersion_Standard
            // 
            this.calc_UnitVersion_Standard.AutoSize = true;
            this.calc_UnitVersion_Standard.Location = new Point(61, 32);
            this.calc_UnitVersion_Standard.Name = "calc_UnitVersion_Standard";
            this.calc_UnitVersion_Standard.Size = new Size(48, 13);
            this.calc_UnitVersion_Standard.TabIndex = 15;
            this.calc_UnitVersion_Standard.Text = "standard";
            // 
            // toggle_highEfficiencyLownoise
            // 
            this.toggle_highEfficiencyLownoise.AutoSize = true;
            this.toggle_highEfficiencyLownoise.HideText = true;
            this.toggle_highEfficiencyLownoise.Location = new Point(10, 107);
            this.toggle_highEfficiencyLownoise.Name = "toggle_highEfficiencyLownoise";
            this.toggle_highEfficiencyLownoise.Size = new Size(45, 20);
            this.toggle_highEfficiencyLownoise.TabIndex = 14;
            this.toggle_highEfficiencyLownoise.Text = "Off";
            this.toggle_highEfficiencyLownoise.UseVisualStyleBackColor = true;
            // 
            // toggle_standardLownoise
            // 
            this.toggle_standardLownoise.AutoSize = true;
            this.toggle_standardLownoise.HideText = true;
            this.toggle_standardLownoise.Location = new Point(10, 81);
            this.toggle_standardLownoise.Name = "toggle_standardLownoise";
            this.toggle_standardLownoise.Size = new Size(45, 20);
            this.toggle_standardLownoise.TabIndex = 13;
            this.toggle_standardLownoise.Text = "Off";
            this.toggle_standardLownoise.UseVisualStyleBackColor = true;
            // 
            // toggle_highEfficiency
            // 
            this.toggle_highEfficiency.AutoSize = true;
            this.toggle_highEfficiency.HideText = true;
            this.toggle_highEfficiency.Location = new Point(10, 55);
            this.toggle_highEfficiency.Name = "toggle_highEfficiency";
            this.toggle_highEfficiency.Size = new Size(45, 20);
            this.toggle_highEfficiency.TabIndex = 12;
            this.toggle_highEfficiency.Text = "Off";
            this.toggle_highEfficiency.UseVisualStyleBackColor = true;
            // 
            // toggle_standard
            // 
            this.toggle_standard.AutoSize = true;
            this.toggle_standard.HideText = true;
            this.toggle_standard.Location = new Point(10, 29);
            this.toggle_standard.Name = "toggle_standard";
            this.toggle_standard.Size = new Size(45, 20);
            this.toggle_standard.TabIndex = 11;
            this.toggle_standard.Text = "Off";
            this.toggle_standard.UseVisualStyleBackColor = true;
            // 
            // Calc_WW
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Name = "Calc_WW";
            this.Size = new Size(890, 590);
            this.control_container.ResumeLayout(false);
            this.data_container.ResumeLayout(false);
            this.data_container.PerformLayout();
            this.panel_Version.ResumeLayout(false);
            this.panel_Version.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Sets the bottom buttons and routes their clicks to BottomButtons_Click. The inputs
        /// themselves are configured later, in OnLoad.
        /// </summary>
        public Calc_WW() {
            InitializeComponent();
			
			ShowButtons = BottomButtons.Calculate;
            // The measure-system button is added with a bitwise OR, so Calculate stays set. It
            // appears only when the ShowMeasures feature is on.
            if (AppFeatures.ShowMeasures)
                ShowButtons |= BottomButtons.ChangeMeasureSystem;
			ClickedButton += BottomButtons_Click;
        }
        protected override void OnLoad(EventArgs e) {
            #region Form Frame
			// The presets choose each box's layout. HidePartload is set on both boxes, and both
			// dock at the top of control_container.
			Cooling.Preset = BasicWWbox.Presets.Cooling;
			Cooling.Dock = DockStyle.Top;
			Cooling.HidePartload = true;
			control_container.Controls.Add(Cooling);
			
			Heating.Preset = BasicWWbox.Presets.Heating;
			Heating.Dock = DockStyle.Top;
			Heating.HidePartload = true;
			Heating.AddFlowAsCooling();
			control_container.Controls.Add(Heating);
			
			// The BringToFront order sets the z-order, which decides how the two top-docked boxes
			// stack among the controls from the designer.
			Cooling.BringToFront();
			Heating.BringToFront();
			
            // The settings system maps to the panel's measure system: USA gives Imperial, Custom
            // gives User, and any other value keeps International.
            mSystem = Generic.MeasureSystems.International;
            if(Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.USA)
                mSystem = Generic.MeasureSystems.Imperial;
            if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Custom)
                mSystem = Generic.MeasureSystems.User;
			// The converter comes from the session's AppSystem and is not derived from the mapping
			// above, so the two can differ until UpdateMeasureSystem runs.
			mSystem_converter = MySession.Current.AppSystem;

            // Index 0 is ethylene and index 1 is propylene. SetOperatingData and
            // UpdateGlycolCombos rely on this order when they map SelectedIndex to GlycolType.
            Glycol.Setup(new string[] { valnoLio.Selection.Glycol_Ethylene , valnoLio.Selection.Glycol_Propylene }, 0);
            // The energy-class combo is shown only for the European catalogue. Outside it, the
            // value stays at "all", so no energy-class filtering happens.
            calc_eApp.Visible = Generic.CountryInfo.IsEuropeanCatalog();
            // Localised texts are applied to the whole container first. The gas caption and the EN
            // 14511 caption are set after this pass.
            Common.ApplyResourceToControl(Generic.ResourceManagers.Common, control_container);
            calc_UnitGas.Text = valnoLio.GeneralData.GasType;
            // The caption is a format string, and its placeholder receives the label of the
            // session's EN 14511 rule.
            compliantWithEN14511.Caption = String.Format(valnoLio.Selection.DataDeclaredAs, Common.GetEN14511label(MySession.Current.whichEN14511));
			
			// Only the Cooling glycol fields are wired to BIR_ValueChanged. The heating glycol
			// values follow because UpdateGlycolCombos writes the same value into both boxes.
			Glycol.ItemChanged += Glycols_ItemChanged;
			Cooling.OuterWaterInTemperature.ValueChanged += BIR_ValueChanged;
			Cooling.OuterWaterOutTemperature.ValueChanged += BIR_ValueChanged;
			Cooling.OuterGlycol.ValueChanged += BIR_ValueChanged;
			Cooling.InnerWaterInTemperature.ValueChanged += BIR_ValueChanged;
			Cooling.InnerWaterOutTemperature.ValueChanged += BIR_ValueChanged;
			Cooling.InnerGlycol.ValueChanged += BIR_ValueChanged;
			Heating.OuterWaterInTemperature.ValueChanged += BIR_ValueChanged;
			Heating.OuterWaterOutTemperature.ValueChanged += BIR_ValueChanged;
			Heating.InnerWaterInTemperature.ValueChanged += BIR_ValueChanged;
			Heating.InnerWaterOutTemperature.ValueChanged += BIR_ValueChanged;
            #endregion

            // The rating classes live in the assembly that defines Generic. They are created by
            // type name, both here and in the worker.
            Assembly selectionAssembly = Assembly.GetAssembly(typeof(Generic));
			// The _Empty class is built only to read the default temperature limits. FillUpData
			// uses them, so it must be created first.
			uCalc = (Selection.water_to_water._Base)(selectionAssembly.CreateInstance("Selection.water_to_water._Empty"));
            FillUpData();

			// This handler is attached after FillUpData has selected index 0, water_chiller, so
			// isGasReversible keeps its default of false until the user changes the model.
			calc_UnitModel.ItemChanged += UpdateConfiguration;

            // Progress reporting drives pBar.PerformStep. Cancellation support must be on, or
            // CancelAsync in cancelAsyncButton_Click would throw InvalidOperationException.
            bWorker.WorkerReportsProgress = true;
            bWorker.WorkerSupportsCancellation = true;
            bWorker.DoWork += bWorker_DoWork;
            bWorker.ProgressChanged += bWorker_ProgressChanged;
            bWorker.RunWorkerCompleted += bWorker_RunWorkerCompleted;

			// The base OnLoad, which raises Load, runs last, so any Load subscriber sees the
			// boxes, combos and limits already in place.
			base.OnLoad(e);
        }
        /// <summary>
        /// Fills each combo with display texts paired by position with value strings, then sets
        /// defaults and ranges. CheckUnitFeature, GetUnitList, UpdateConfiguration and the worker
        /// compare against these value strings, so the strings must stay in step with the switch in
        /// CheckUnitFeature.
        /// </summary>
        private void FillUpData() {
            // The model value is used in three ways: as a feature in CheckUnitFeature and
            // GetUnitList, as the SubType in the catalogue query, and to set isGasReversible.
            calc_UnitModel.Setup(new string[] { 
                valnoLio.Selection.calc_UnitModel_WaterReversible, 
                valnoLio.Selection.calc_UnitModel_GasReversible,
            },
            new object[] { 
                "water_chiller",
                "water_heatpump",
            }, 0);
            
            // Standard is the only version selected at the start.
            toggle_standard.Checked = true;
            toggle_highEfficiency.Checked = false;
            toggle_standardLownoise.Checked = false;
            toggle_highEfficiencyLownoise.Checked = false;
            
            // The first entry of each filter combo carries an empty value, which CheckUnitFeature
            // skips, so selecting it applies no filter.
            calc_UnitCompressor.Setup(new string[] { 
                valnoLio.Selection.cbo_all, 
                valnoLio.Selection.calc_UnitCompressor_scroll, 
                valnoLio.Selection.calc_UnitCompressor_screw, 
                valnoLio.Selection.calc_UnitCompressor_rotary, 
                valnoLio.Selection.calc_UnitCompressor_inverter, 
            },
            new object[] { 
                string.Empty,
                "scroll-compressor",
                "screw-compressor",
                "rotary-compressor",
                "inverter-compressor",
            }, 0);

            // The gas values are copied into the feature list unchanged, as symbol codes.
            // gas-R513A also makes the worker set hasOptionalXP10 on every rated unit.
            calc_UnitGas.Setup(new string[] { 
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
                valnoLio.GeneralData.GasType_10,
            },
            new object[] { 
                string.Empty,
				"gas-R22",
                "gas-R407C", 
                "gas-R410A",
				"gas-R134a",
				"gas-R1234ze",
                "gas-R32",
				"gas-R513A",
				"gas-R515B",
				"gas-R454B",
				"gas-R290", 
            }, 0);

            calc_UnitExchanger.Setup(new string[] { 
                valnoLio.Selection.cbo_all, 
                valnoLio.Selection.calc_UnitExchanger_plate, 
                valnoLio.Selection.calc_UnitExchanger_shelltube, 
            },
            new object[] { 
                string.Empty,
                "plate-exchanger",
                "shell-and-tube-exchanger",
            }, 0);

            // The worker matches these values against seer-low, seer-high and sepr-high, each tied
            // to one energy-application flag.
            calc_eApp.Setup(new string[] { 
                valnoLio.Selection.cbo_all, 
                valnoLio.GeneralData.EnergyApplications_SEERlow, 
                valnoLio.GeneralData.EnergyApplications_SEERhigh, 
                valnoLio.GeneralData.EnergyApplications_SEPRhigh,                
            },
            new object[] { 
                string.Empty,
                "seer-low",
                "seer-high",
                "sepr-high",
            }, 0);

            // EN 14511 rating is forced on for the European catalogue. Elsewhere it is off and
            // hidden.
            if (Generic.CountryInfo.IsEuropeanCatalog())
                compliantWithEN14511.Checked = true;
            else {
                compliantWithEN14511.Checked = false;
                compliantWithEN14511.Visible = false;
            }
            // Ethylene is selected by default.
            Glycol.SelectedIndex = 0;

			// The dBA symbol is the unit shown on the sound slider. The worker compares the slider
			// value directly with sound power.
			SoundCheck.Setup(120, 50, 120, Common.Usymb[(int)Common.USymbols.decibA]);
			// The length limit is set in metres or feet to match the session's length system.
			if(MySession.Current.AppSystem.IsMetricLength())
				LengthCheck.Setup(30, 1, 30, Common.Usymb[(int)Common.USymbols.meter]);
			else
				LengthCheck.Setup(100, 3, 100, Common.Usymb[(int)Common.USymbols.feet]);

			// The inlet range follows from the outlet range and the DT range. The default is out -
			// DT, the minimum is OUT_MIN - DT_MAX, and the maximum is OUT_MAX - DT_MIN. For
			// example, a default of 30 with DT 5 gives 25.
			Cooling.OuterWaterInTemperature.Setup(uCalc.COOLING_GEO_WATER_OUT - uCalc.COOLING_GEO_WATER_DT, uCalc.COOLING_GEO_WATER_OUT_MIN - uCalc.COOLING_GEO_WATER_DT_MAX, uCalc.COOLING_GEO_WATER_OUT_MAX - uCalc.COOLING_GEO_WATER_DT_MIN, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Cooling.OuterWaterOutTemperature.Setup(uCalc.COOLING_GEO_WATER_OUT, uCalc.COOLING_GEO_WATER_OUT_MIN, uCalc.COOLING_GEO_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			// Flows start at 0 and carry a note. SetOperatingData truncates them to int when it
			// fills Flow_no_glycol.
			Cooling.OuterWaterFlow.Setup(0, 0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
			Cooling.OuterWaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
			// Glycol is a percentage from 0 to 55. UpdateGlycolCombos may raise it to the minimum
			// for the outlet temperature.
			Cooling.OuterGlycol.Setup(0, 0, 55, "%");
			Cooling.OuterFouling.Setup(0, 0.000050, 0.000200, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
			// On this side the inlet is above the outlet: the default is out + DT, the minimum is
			// OUT_MIN + DT_MIN, and the maximum is OUT_MAX + DT_MAX.
			Cooling.InnerWaterInTemperature.Setup(uCalc.COOLING_USR_WATER_OUT + uCalc.COOLING_USR_WATER_DT, uCalc.COOLING_USR_WATER_OUT_MIN + uCalc.COOLING_USR_WATER_DT_MIN, uCalc.COOLING_USR_WATER_OUT_MAX + uCalc.COOLING_USR_WATER_DT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Cooling.InnerWaterOutTemperature.Setup(uCalc.COOLING_USR_WATER_OUT, uCalc.COOLING_USR_WATER_OUT_MIN, uCalc.COOLING_USR_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Cooling.InnerWaterFlow.Setup(0, 0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
			Cooling.InnerWaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
			Cooling.InnerGlycol.Setup(0, 0, 55, "%");
			Cooling.InnerFouling.Setup(0, 0.000050, 0.000200, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
			// The capacity starts with no value, which leaves Capacity_Asked at the default of a
			// new Data. The selected Percentage item is the tolerance in percent used in the
			// search bands.
			Cooling.OutCapacity.Setup(null, 0, null, Common.GetMemberName(() => Generic.AldenexSystem.CoolingCapacity_Chiller));
			Cooling.OutCapacity.Percentage.SelectedIndex = 1;
			
			// In heating, the source-side inlet is above its outlet, so its range is built like
			// the cooling user side: out + DT, OUT_MIN + DT_MIN and OUT_MAX + DT_MAX.
			Heating.OuterWaterInTemperature.Setup(uCalc.HEATING_GEO_WATER_OUT + uCalc.HEATING_GEO_WATER_DT, uCalc.HEATING_GEO_WATER_OUT_MIN + uCalc.HEATING_GEO_WATER_DT_MIN, uCalc.HEATING_GEO_WATER_OUT_MAX + uCalc.HEATING_GEO_WATER_DT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Heating.OuterWaterOutTemperature.Setup(uCalc.HEATING_GEO_WATER_OUT, uCalc.HEATING_GEO_WATER_OUT_MIN, uCalc.HEATING_GEO_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Heating.OuterWaterFlow.Setup(0, 0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
			Heating.OuterWaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
			Heating.OuterGlycol.Setup(0, 0, 55, "%");
			Heating.OuterFouling.Setup(0, 0.000050, 0.000200, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
			// In heating, the user-side inlet is below its outlet, so its range is built like the
			// cooling source side: out - DT, OUT_MIN - DT_MAX and OUT_MAX - DT_MIN. For example,
			// an outlet of 45 with DT 5 gives a default of 40.
			Heating.InnerWaterInTemperature.Setup(uCalc.HEATING_USR_WATER_OUT - uCalc.HEATING_USR_WATER_DT, uCalc.HEATING_USR_WATER_OUT_MIN - uCalc.HEATING_USR_WATER_DT_MAX, uCalc.HEATING_USR_WATER_OUT_MAX - uCalc.HEATING_USR_WATER_DT_MIN, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Heating.InnerWaterOutTemperature.Setup(uCalc.HEATING_USR_WATER_OUT, uCalc.HEATING_USR_WATER_OUT_MIN, uCalc.HEATING_USR_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Heating.InnerWaterFlow.Setup(0, 0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
			Heating.InnerWaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
			Heating.InnerGlycol.Setup(0, 0, 55, "%");
			Heating.InnerFouling.Setup(0, 0.000050, 0.000200, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
			// The heating capacity uses the heating capacity unit, while the cooling box uses the
			// cooling one.
			Heating.OutCapacity.Setup(null, 0, null, Common.GetMemberName(() => Generic.AldenexSystem.HeatingCapacity_Chiller));
			Heating.OutCapacity.Percentage.SelectedIndex = 1;
        }
		private void UpdateConfiguration(Object sender, BasicComboRow.SelectedItem e) {
			// This flag picks the side mapping in SetOperatingData and in the result grid, so it
			// must be current before Calculate.
			isGasReversible = ( calc_UnitModel.SelectedValue.ToString() == "water_heatpump" );
		}
		/// <summary>
		/// Handles the two bottom buttons: the measure-system change and Calculate.
		/// </summary>
		private void BottomButtons_Click(object sender, BackPanel.ButtonsArgs e) {
            if (e.FiredButton == BottomButtons.ChangeMeasureSystem) {
                // cambio sistema di misura
                e.handled = true;
                // e.Data carries the chosen system. With no data, nothing changes.
                if (e.Data != null) {
                    // Choosing the system already in use does nothing.
                    if (mSystem == Generic.MeasureSystems.International && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.International)
                        return;
                    if (mSystem == Generic.MeasureSystems.Imperial && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.Imperial)
                        return;
                    if (mSystem == Generic.MeasureSystems.User && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.User)
                        return;
                    // Only International, Imperial and User are short-circuited when unchanged.
                    // Any other chosen value is stored and applied.
                    mSystem = (Generic.MeasureSystems)e.Data;
                    UpdateMeasureSystem();
                }
            } else if (e.FiredButton == BottomButtons.Calculate){
				e.handled = true;
				
				// Both lists are emptied before validation, so a refused calculation also drops
				// the previous results.
				UnitList.Clear();
				foundUnits.Clear();
				
				bool result = false;
				// Calculation is refused when every visible mode has no capacity or zero. With
				// both boxes visible, one nonzero value is enough.
				if(Cooling.Visible && Heating.Visible){
					// For example, with cooling empty and heating at 50, result is false, so the
					// run goes ahead.
					result = (Cooling.OutCapacity.InputValue == null || Cooling.OutCapacity.InputValue == 0) && (Heating.OutCapacity.InputValue == null || Heating.OutCapacity.InputValue == 0);
				} else {
					// With one box visible, only its value counts. If both tests ran, the second
					// would override the first. With neither box visible, result stays false.
					if(Cooling.Visible)
						result = Cooling.OutCapacity.InputValue == null || Cooling.OutCapacity.InputValue == 0;
					if(Heating.Visible)
						result = Heating.OutCapacity.InputValue == null || Heating.OutCapacity.InputValue == 0;
				}
				if(result){
					MessageBox.Show(this, valnoLio.Selection.CapacityPower_NotZero, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				
				// A second Calculate is ignored while a run is in progress. ShowDialog blocks
				// until the worker or Cancel closes the bar.
				if (!bWorker.IsBusy) {
					// A new progress form is made for every run, and its Canceled event requests
					// cancellation.
					pBar = new ProgressBarForm();
					pBar.Canceled += cancelAsyncButton_Click;
					pBar.ShowIndexes = true;
					// The worker starts before the modal ShowDialog. The dialog's message loop
					// lets the worker's Invoke calls run on the UI thread while Calculate waits.
					bWorker.RunWorkerAsync();
					pBar.ShowDialog(this);
				}
			}
        }
		/// <summary>
		/// DoWork also calls this with null arguments when the catalogue query returns no table.
		/// </summary>
		private void cancelAsyncButton_Click(object sender, EventArgs e) {
            // Cancellation is only requested here. The worker checks CancellationPending between
            // units, so the current rating finishes first.
            if (bWorker.WorkerSupportsCancellation){
				bWorker.CancelAsync();
                pBar.Close();
            }
		}
		/// <summary>
		/// Runs on the worker thread. For each catalogue row it lists the variants, bisects them
		/// for a seed inside the capacity bands, and scans outward from that seed. Every read or
		/// write of controls goes through Invoke, which waits until the UI thread has run the
		/// delegate.
		/// </summary>
		private void bWorker_DoWork(object sender, DoWorkEventArgs e) {
            int iProgress = 0;
			
			// dati di input
            bool hasXP10 = false;
            string whichUnit = string.Empty;
            string energyWhat = string.Empty;
            // One rating object is kept between passes and rebuilt only when the unit code
            // changes. code holds the unit code it was built for.
            Selection.water_to_water._Base unit;
            Assembly selectionAssembly = Assembly.GetAssembly(typeof(Generic));
			
            System.Data.DataTable availableUnits = null;
			// The combos are read and the catalogue query is run on the UI thread. The return
			// inside the lambda leaves only the lambda, so a null table is handled again after the
			// Invoke.
			this.Invoke(new MethodInvoker(() => {
				// Only the R513A choice turns on the XP10 option.
				hasXP10 = calc_UnitGas.SelectedValue.ToString() == "gas-R513A";
                whichUnit = calc_UnitModel.SelectedValue.ToString();
                energyWhat = calc_eApp.SelectedValue.ToString();
				
                availableUnits = CheckUnitFeature();
                if (availableUnits == null || availableUnits.Rows.Count == 0) {
					pBar.Close();
                    e.Cancel = true;
                    return;
                }
				// The progress range starts as the number of catalogue rows, and GetUnitList
				// replaces it for each row.
				pBar.Value = 0;
                pBar.Maximum = availableUnits.Rows.Count;
                pBar.ShowIndexes = true;
                pBar.IsMarquee = true;
                pBar.Message = valnoLio.LocMain.SelectionCalc_phase2;
			}));
            // An empty table is already cancelled inside the Invoke. Only null needs this second
            // exit.
            if (availableUnits == null){
				cancelAsyncButton_Click(null, null);
                return;
			}
			// Column 0 of each row holds the catalogue unit code passed to GetUnitList.
			foreach (DataRow dRow in availableUnits.Rows) {
                if (bWorker.CancellationPending) {
                    e.Cancel = true;
                    return;
                }
				// Invoke is synchronous, so foundUnits is complete for this row when the call
				// returns, and the worker then reads it.
				this.Invoke(new MethodInvoker(() => {
					GetUnitList(dRow[0].ToString());
				}));

                // With a single catalogue row that yields no variants, the run ends as cancelled,
                // and the completion handler shows the no-selection message.
                if (foundUnits.Count == 0 && availableUnits.Rows.Count == 1) {
					this.Invoke(new MethodInvoker(() => {
						pBar.Close();
					}));
                    e.Cancel = true;
                    return;
                }

				#region ALGORITMO DI RICERCA DELLE UNITA'
				// The search state is reset for each catalogue row. step 1 means the window moves
				// upward when a unit is too small.
				int chosenUnit = -1;
				unit = null;
				string code = string.Empty;
				bool failed = false;
				iProgress = 0;
                int low = 0;
                int high = foundUnits.Count - 1;
                int step = 1;
                // For example, take five variants rated 60, 70, 80, 105 and 130, with 100 asked at
                // 10 %. Middle 2 rates 80, which is below 90, so low becomes 3. Middle 3 then
                // rates 105, which is inside 90..110, so it becomes the seed.
                while (low <= high) {
                    if (bWorker.CancellationPending) {
                        e.Cancel = true;
                        return;
                    }
					failed = false;
					
                    // The search assumes foundUnits is ordered so rated capacity grows with the
                    // index. Each pass rates the midpoint and moves low or high, so only a few
                    // units are rated before one inside the tolerance band is found.
                    int middle = (low + high) / 2;
                    // When the window has shrunk to one element (low == high) and UnitList is
                    // still empty, the search restarts over the whole list with step = -1. From
                    // then on the branches below only lower high, so the search keeps halving
                    // toward the small end. UnitList also keeps entries from earlier catalogue
                    // rows, so this restart only happens while nothing has been listed yet.
                    if(middle == high && UnitList.Count == 0 && step == 1){
						// For example, take two variants where the first is too small. Middle 0
						// moves low to 1. Middle 1 then equals high, so the window resets to 0..1
						// with step -1, and middle 0 is rated again.
						low = 0;
						high = foundUnits.Count - 1;
						middle = (low+high)/2;
						step = -1;
					}

                    sWWchiller DS = new sWWchiller();
                    // Item1 is the unit code used to pick and initialise the rating class. Item2
                    // is the commercial code shown in the grid's Code column.
                    DS.UnitCode = foundUnits[middle].Item1;
                    DS.CommercialCode = foundUnits[middle].Item2;
					// SetOperatingData reads the form's controls, so it is marshalled to the UI
					// thread. A fresh DS is filled on every pass because GetUnitData writes its
					// results into it.
					this.Invoke(new MethodInvoker(() => {
						SetOperatingData(DS);
					}));

                    if (DS.UnitCode != code) {
						// The class name is taken from the code with its twin suffix removed, but
						// Init still receives the full code and the commercial code.
						unit = (Selection.water_to_water._Base)(selectionAssembly.CreateInstance("Selection.water_to_water." + ConfigHelpers.RemoveTwinSuffix(DS.UnitCode)));
						// Each rating object is set to the capacity-only selection type and to use
						// the outer fluid temperatures.
						unit.Init(DS.UnitCode, Generic.eSelectionType.OnlyCoolingHeatingCapacity, DS.CommercialCode);
						unit.CalculationMode = SelectionCalculationMode.UseOuterFluidTemps;
                        // Choosing R513A in the gas combo switches hasOptionalXP10 on for every
                        // unit rated in this run.
                        if (hasXP10)
                            unit.hasOptionalXP10 = true;
                        code = DS.UnitCode;
                    }
                    // CheckCapacity is called on the rated record before the band tests read its
                    // capacities.
                    if (unit.GetUnitData(ref DS, true)) {
                        Generic.CheckCapacity(DS);
						
                        if (((Cooling.OutCapacity.InputValue != null && DS.Results.Cooling.ToDo && DS.Results.Cooling.Capacity < (int)(Cooling.OutCapacity.InputValue.Value * (1 - Cooling.OutCapacity.Percentage.SelectedItem / 100d))) ||
                            (Heating.OutCapacity.InputValue != null && DS.Results.Heating.ToDo && DS.Results.Heating.Capacity < (int)(Heating.OutCapacity.InputValue.Value * (1 - Heating.OutCapacity.Percentage.SelectedItem / 100d))))) {
                            if (step == 1)
                                low = middle + 1;
                            else
                                high = middle - 1;
                            continue;
                        }
						
						// Too big: above the upper bound, for example (int)(100 * 1.1) = 110. With
						// step = -1 this also lowers high, so after the restart the search never
						// moves upward.
						if (((Cooling.OutCapacity.InputValue != null && DS.Results.Cooling.ToDo && DS.Results.Cooling.Capacity > (int)(Cooling.OutCapacity.InputValue.Value * (1 + Cooling.OutCapacity.Percentage.SelectedItem / 100d))) ||
                            (Heating.OutCapacity.InputValue != null && DS.Results.Heating.ToDo && DS.Results.Heating.Capacity > (int)(Heating.OutCapacity.InputValue.Value * (1 + Heating.OutCapacity.Percentage.SelectedItem / 100d))))) {
                            if (step == -1)
                                high = middle - 1;
                            else
                                low = middle + 1;
                            continue;
                        }
						
						// The unit falls inside both bands. Setting low past high ends the while
						// loop, and chosenUnit becomes the seed for the two scans below.
						chosenUnit = middle;
                        low = high + 1;
                        continue;
                    }
                    // GetUnitData returned false, so the unit could not be rated. The window still
                    // shrinks in the current direction so the loop always ends.
                    if (step == 1)
                        low = middle + 1;
                    else
                        high = middle - 1;
                }
                // One step is reported per catalogue row searched, and one for each accepted unit
                // in the scans below.
                bWorker.ReportProgress(++iProgress);

                #region CALCOLO
                // Without a seed, this catalogue row adds nothing, and the loop moves to the next
                // row.
                if (chosenUnit != -1) {
                    code = string.Empty;
                    // This scan starts at the seed and walks toward smaller units, the seed
                    // included. The first unit under the lower capacity bound stops it, since
                    // every smaller one is assumed to fall short as well. Length, sound and
                    // energy-class rejections skip only that unit and do not stop the scan.
                    for (int i = chosenUnit; i >= 0; i--) {
                        if (bWorker.CancellationPending) {
                            e.Cancel = true;
                            return;
                        }
						failed = false;
                        sWWchiller DS = new sWWchiller();
                        DS.UnitCode = foundUnits[i].Item1;
                        DS.CommercialCode = foundUnits[i].Item2;
						this.Invoke(new MethodInvoker(() => {
							SetOperatingData(DS);
						}));

                        // A new rating object is built only when the unit code changes from the
                        // previous one, so consecutive entries with the same code share one
                        // instance. The code is reset to empty before each scan, so the first
                        // entry always builds one.
                        if (DS.UnitCode != code) {
							unit = (Selection.water_to_water._Base)(selectionAssembly.CreateInstance("Selection.water_to_water." + ConfigHelpers.RemoveTwinSuffix(DS.UnitCode)));
							unit.Init(DS.UnitCode, Generic.eSelectionType.OnlyCoolingHeatingCapacity, DS.CommercialCode);
							unit.CalculationMode = SelectionCalculationMode.UseOuterFluidTemps;
                            if (hasXP10)
                                unit.hasOptionalXP10 = true;
                            code = DS.UnitCode;
                        }
                        // A variant that cannot be rated is skipped, and the scan goes on.
                        if (unit.GetUnitData(ref DS, true)) {
                            Generic.CheckCapacity(DS);
							// Lower band, for example 100 asked at 10 %: 90 passes, and 89 stops
							// the downward scan.
							if(Cooling.OutCapacity.InputValue != null && DS.Results.Cooling.ToDo){
								if(DS.Results.Cooling.Capacity < (int)(Cooling.OutCapacity.InputValue.Value * (1 - Cooling.OutCapacity.Percentage.SelectedItem/100d)))
									failed |= true;
							}
							if(Heating.OutCapacity.InputValue != null && DS.Results.Heating.ToDo){
								if(DS.Results.Heating.Capacity < (int)(Heating.OutCapacity.InputValue.Value * (1 - Heating.OutCapacity.Percentage.SelectedItem/100d)))
									failed |= true;
							}
							if(failed)
								break;
							
							// The length and sound limits reject only this unit and do not stop
							// the scan.
							if(unit.IsTooLong(LengthCheck.Value))
								failed = true;
							
                            // Sound is checked only for modes being rated. A unit with no dBA
                            // entry passes this test.
                            if (DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.dBA) != null && DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.dBA).Power > SoundCheck.Value && DS.Results.Cooling.ToDo)
                                failed = true;
                            if (DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.dBA) != null && DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.dBA).Power > SoundCheck.Value && DS.Results.Heating.ToDo)
                                failed = true;
							
							// An empty value means "all". Otherwise the unit must carry the
							// matching energy-application flag.
							if(!string.IsNullOrEmpty(energyWhat)){
								// Each test masks the flag set. For example, a unit whose flags
								// include Comfort_LowTemp and Process_HighTemp passes seer-low and
								// sepr-high but fails seer-high.
								if(energyWhat == "seer-low" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp)
									failed = true;
								if(energyWhat == "seer-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp)
									failed = true;
								if(energyWhat == "sepr-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp)
									failed = true;
							}
							
                            // Each accepted unit also advances the progress bar by one step.
                            if (!failed) {
                                UnitList.Add(DS);
                                bWorker.ReportProgress(++iProgress);
                            }
                        }
					}

                    code = string.Empty;
                    // This scan starts just above the seed and walks toward larger units. The
                    // first unit over the upper capacity bound stops it. The other filters only
                    // drop single units, as in the downward scan.
                    for (int i = chosenUnit + 1; i < foundUnits.Count; i++) {
                        if (bWorker.CancellationPending) {
                            e.Cancel = true;
                            return;
                        }
						failed = false;
                        sWWchiller DS = new sWWchiller();
                        DS.UnitCode = foundUnits[i].Item1;
                        DS.CommercialCode = foundUnits[i].Item2;
						this.Invoke(new MethodInvoker(() => {
							SetOperatingData(DS);
						}));

                        if (DS.UnitCode != code) {
							unit = (Selection.water_to_water._Base)(selectionAssembly.CreateInstance("Selection.water_to_water." + ConfigHelpers.RemoveTwinSuffix(DS.UnitCode)));
							unit.Init(DS.UnitCode, Generic.eSelectionType.OnlyCoolingHeatingCapacity, DS.CommercialCode);
							unit.CalculationMode = SelectionCalculationMode.UseOuterFluidTemps;
                            if (hasXP10)
                                unit.hasOptionalXP10 = true;
                            code = DS.UnitCode;
                        }
                        if (unit.GetUnitData(ref DS, true)) {
                            Generic.CheckCapacity(DS);
							// Upper band, for example 100 asked at 10 %: (int)(100 * 1.1) = 110
							// passes, and 111 stops the upward scan.
							if(Cooling.OutCapacity.InputValue != null && DS.Results.Cooling.ToDo){
								if(DS.Results.Cooling.Capacity > (int)(Cooling.OutCapacity.InputValue.Value * (1 + Cooling.OutCapacity.Percentage.SelectedItem/100d)))
									failed |= true;
							}
							if(Heating.OutCapacity.InputValue != null && DS.Results.Heating.ToDo){
								if(DS.Results.Heating.Capacity > (int)(Heating.OutCapacity.InputValue.Value * (1 + Heating.OutCapacity.Percentage.SelectedItem/100d)))
									failed |= true;
							}
							if(failed)
								break;
							
							// As in the downward scan, a length, sound or energy-class failure
							// drops only this unit.
							if(unit.IsTooLong(LengthCheck.Value))
								failed = true;
							
							if(DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.dBA) != null && DS.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.dBA).Power > SoundCheck.Value && DS.Results.Cooling.ToDo)
                                failed = true;
                            if (DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.dBA) != null && DS.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.dBA).Power > SoundCheck.Value && DS.Results.Heating.ToDo)
                                failed = true;

							if(!string.IsNullOrEmpty(energyWhat)){
								if(energyWhat == "seer-low" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp)
									failed = true;
								if(energyWhat == "seer-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp)
									failed = true;
								if(energyWhat == "sepr-high" && (DS.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) != Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp)
									failed = true;
							}

							if (!failed) {
                                UnitList.Add(DS);
                                bWorker.ReportProgress(++iProgress);
                            }
                        }
					}
                }
                #endregion
				#endregion
			}
        }
        #region PROGRESSO BACKGROUND
        /// <summary>
        /// Runs on the UI thread. Each report advances the bar one step, and the reported number
        /// itself is not used.
        /// </summary>
        private void bWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            pBar.PerformStep();
        }
        /// <summary>
        /// Runs on the UI thread after DoWork returns or is cancelled. It closes the progress form,
        /// then either warns that nothing was found or builds a new results panel holding the grid.
        /// </summary>
        private void bWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			BackPanel result_panel = new BackPanel();
			BasicGrid result_grid = new BasicGrid();
            pBar.Close();

            // On cancel, units already accepted stay in UnitList but no grid is shown. The message
            // appears only when nothing was found.
            if (e.Cancelled) {
                if (UnitList.Count == 0) {
                    MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return;
            }
			// A completed run that accepted nothing ends with the same warning.
			if (UnitList.Count == 0) {
				MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			
			result_grid.Dock = DockStyle.Fill;
            result_grid.ScrollBars = ScrollBars.Both;
            result_grid.FullRowSelect = true;
            result_grid.CellDoubleClick += GridItem_CellDoubleClick;
			
			// The results panel copies this panel's title, offers only the save button and hides
			// its input area, so the grid fills it.
			result_panel.Title = this.Title;
			result_panel.Name = "calc_results";
			result_panel.ShowButtons = BottomButtons.SaveToDisk;
			result_panel.control_container.Visible = false;
			
            // The grid's columns and rows are built before the panel is shown.
            FillResultsGrid(result_grid);
			
			if (result_grid.Rows.Count == 0) {
				MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
			} else {
				// The panel is shown on this panel's parent first. The grid is then added, sized
				// to its columns and focused with no selection.
				result_panel.Show(Parent);
				result_panel.data_container.Controls.Add(result_grid);
                result_grid.ResizeWidth();
                result_grid.ClearSelection();
                result_grid.Focus();
			}
		}
		#endregion
		
		/// <summary>
		/// Opens the chosen unit in Calc_OpenWith as a modal dialog.
		/// </summary>
		private void GridItem_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
			DataGridView _grid = (DataGridView)sender;
			// The index comes from hidden column 0 and not from the row position, because the grid
			// is sorted after filling.
			if (e.RowIndex < 0)
				return;
			// Column 0 holds the UnitList position as text, written by FillResultsGrid.
			int i = int.Parse(_grid.Rows[e.RowIndex].Cells[0].Value.ToString());
			Calc_OpenWith crm = new Calc_OpenWith();
			crm.UnitData = UnitList[i];
			crm.ShowDialog(this);
		}
		private void Glycols_ItemChanged(Object sender, BasicComboRow.SelectedItem e) {
			// Passing 0 for both sides resets them to the minimum of the newly chosen glycol type.
			UpdateGlycolCombos(0, 0);
		}
		/// <summary>
		/// Handles value changes of the temperature fields of both boxes and of the Cooling glycol
		/// fields. It first enforces the glycol minimum, then checks only the inlet and outlet pair
		/// that the sender belongs to.
		/// </summary>
		private void BIR_ValueChanged(Object sender, BasicInputRow.ValidatingErrors e) {
			// Glycol is checked on every temperature or glycol change, because the minimum depends
			// on the outlet temperatures. The values of the mode that was edited are passed on.
			if(sender == Heating.OuterGlycol || sender == Heating.InnerGlycol)
				UpdateGlycolCombos(Heating.OuterGlycol.InputValue.Value, Heating.InnerGlycol.InputValue.Value);
			else
				UpdateGlycolCombos(Cooling.OuterGlycol.InputValue.Value, Cooling.InnerGlycol.InputValue.Value);
			
			// True means the inlet lies outside the allowed DT band from its outlet.
			bool result;
			if(sender == Cooling.OuterWaterInTemperature){
				// The source-side inlet in cooling must lie between outlet - DT_MAX and outlet -
				// DT_MIN. For example, an outlet of 35 with DT 3..8 allows 27..32. If the edited
				// field already shows an error, the result is applied to it; otherwise it goes to
				// the paired field.
				result = Cooling.OuterWaterInTemperature.InputValue < Cooling.OuterWaterOutTemperature.InputValue - uCalc.COOLING_GEO_WATER_DT_MAX || Cooling.OuterWaterInTemperature.InputValue > Cooling.OuterWaterOutTemperature.InputValue - uCalc.COOLING_GEO_WATER_DT_MIN;
				if (Cooling.OuterWaterInTemperature.HasError)
					Cooling.OuterWaterInTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
				else
					Cooling.OuterWaterOutTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
			}
			// The same test runs when the outlet changes. The error goes to the outlet if it
			// already shows one, otherwise to the inlet.
			if(sender == Cooling.OuterWaterOutTemperature){
				result = Cooling.OuterWaterInTemperature.InputValue < Cooling.OuterWaterOutTemperature.InputValue - uCalc.COOLING_GEO_WATER_DT_MAX || Cooling.OuterWaterInTemperature.InputValue > Cooling.OuterWaterOutTemperature.InputValue - uCalc.COOLING_GEO_WATER_DT_MIN;
				if (Cooling.OuterWaterOutTemperature.HasError)
					Cooling.OuterWaterOutTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
				else
					Cooling.OuterWaterInTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
			}
			
			if(sender == Cooling.InnerWaterInTemperature){
				// The user-side inlet in cooling must lie between outlet + DT_MIN and outlet +
				// DT_MAX. For example, 7 with DT 3..8 allows 10..15.
				result = Cooling.InnerWaterInTemperature.InputValue < (Cooling.InnerWaterOutTemperature.InputValue + uCalc.COOLING_USR_WATER_DT_MIN) || Cooling.InnerWaterInTemperature.InputValue > (Cooling.InnerWaterOutTemperature.InputValue + uCalc.COOLING_USR_WATER_DT_MAX);
				if (Cooling.InnerWaterInTemperature.HasError)
					Cooling.InnerWaterInTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
				else
					Cooling.InnerWaterOutTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
			}
			// The user-side pair in cooling is checked the same way when its outlet changes.
			if(sender == Cooling.InnerWaterOutTemperature){
				result = Cooling.InnerWaterInTemperature.InputValue < (Cooling.InnerWaterOutTemperature.InputValue + uCalc.COOLING_USR_WATER_DT_MIN) || Cooling.InnerWaterInTemperature.InputValue > (Cooling.InnerWaterOutTemperature.InputValue + uCalc.COOLING_USR_WATER_DT_MAX);
				if (Cooling.InnerWaterOutTemperature.HasError)
					Cooling.InnerWaterOutTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
				else
					Cooling.InnerWaterInTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
			}
			
			if(sender == Heating.OuterWaterInTemperature){
				// The source-side inlet in heating must be above its outlet by DT_MIN to DT_MAX.
				result = Heating.OuterWaterInTemperature.InputValue < (Heating.OuterWaterOutTemperature.InputValue + uCalc.HEATING_GEO_WATER_DT_MIN) || Heating.OuterWaterInTemperature.InputValue > (Heating.OuterWaterOutTemperature.InputValue + uCalc.HEATING_GEO_WATER_DT_MAX);
				// For example, an outlet of 10 with DT 3..8 allows an inlet of 13..18, so an inlet
				// of 20 sets the error.
				if (Heating.OuterWaterInTemperature.HasError)
					Heating.OuterWaterInTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
				else
					Heating.OuterWaterOutTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
			}
			// The same heating source-side test runs when the outlet changes, and the error is
			// placed the same way.
			if(sender == Heating.OuterWaterOutTemperature){
				result = Heating.OuterWaterInTemperature.InputValue < (Heating.OuterWaterOutTemperature.InputValue + uCalc.HEATING_GEO_WATER_DT_MIN) || Heating.OuterWaterInTemperature.InputValue > (Heating.OuterWaterOutTemperature.InputValue + uCalc.HEATING_GEO_WATER_DT_MAX);
				if (Heating.OuterWaterOutTemperature.HasError)
					Heating.OuterWaterOutTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
				else
					Heating.OuterWaterInTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
			}
			
			if(sender == Heating.InnerWaterInTemperature){
				// The user-side inlet in heating must be below its outlet by DT_MIN to DT_MAX. For
				// example, 45 with DT 3..8 allows 37..42.
				result = Heating.InnerWaterInTemperature.InputValue < (Heating.InnerWaterOutTemperature.InputValue - uCalc.HEATING_USR_WATER_DT_MAX) || Heating.InnerWaterInTemperature.InputValue > (Heating.InnerWaterOutTemperature.InputValue - uCalc.HEATING_USR_WATER_DT_MIN);
				if (Heating.InnerWaterInTemperature.HasError)
					Heating.InnerWaterInTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
				else
					Heating.InnerWaterOutTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
			}
			// The same heating user-side test runs when the outlet changes. The error lands on the
			// outlet if it already shows one, otherwise on the inlet.
			if(sender == Heating.InnerWaterOutTemperature){
				result = Heating.InnerWaterInTemperature.InputValue < (Heating.InnerWaterOutTemperature.InputValue - uCalc.HEATING_USR_WATER_DT_MAX) || Heating.InnerWaterInTemperature.InputValue > (Heating.InnerWaterOutTemperature.InputValue - uCalc.HEATING_USR_WATER_DT_MIN);
				if (Heating.InnerWaterOutTemperature.HasError)
					Heating.InnerWaterOutTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
				else
					Heating.InnerWaterInTemperature.RaiseError(result ? BasicInputRow.Errors.ActualError : BasicInputRow.Errors.NoError);
			}
		}
		/// <summary>
		/// Clamps the source-side and user-side glycol to the minimum for each side's cooling
		/// outlet temperature, then writes the result into both boxes. For example, if the minimum
		/// for the outlet is 20 and 10 is passed, both boxes get 20. A value of 30 is kept as 30.
		/// </summary>
		private void UpdateGlycolCombos(double newGeoValue, double newUsrValue){
			// Index 1 is propylene. Any other index, including -1, counts as ethylene.
			GlycolType glycType = (Glycol.SelectedIndex == 1 ? GlycolType.Propylene : GlycolType.Ethylene);
			
			// Each side's glycol is raised to the minimum for its cooling outlet temperature. The
			// same value is written to both cooling and heating, so the two modes always share one
			// concentration per side.
			double minGlycol = GetMinimumGlycolByWater((double)Cooling.OuterWaterOutTemperature.InputValue, glycType);
			if(newGeoValue < minGlycol)
				newGeoValue = minGlycol;
			Cooling.OuterGlycol.InputValue = newGeoValue;
			Heating.OuterGlycol.InputValue = newGeoValue;
			
			// The user side follows its own cooling outlet. Heating outlets are not consulted.
			minGlycol = GetMinimumGlycolByWater((double)Cooling.InnerWaterOutTemperature.InputValue, glycType);
			if(newUsrValue < minGlycol)
				newUsrValue = minGlycol;
			Cooling.InnerGlycol.InputValue = newUsrValue;
			Heating.InnerGlycol.InputValue = newUsrValue;
		}
		#region Measure system
        /// <summary>
        /// Sets up the converter for mSystem, then hands mSystem to every measured input field. The
        /// glycol fields are percentages and are left alone.
        /// </summary>
        private void UpdateMeasureSystem() {
			// The converter is reset for the chosen system, or switched to the session's user
			// system. An unknown value returns before any field is changed.
			switch(mSystem){
				case Generic.MeasureSystems.Aemec:
					mSystem_converter.SetAldenexSystem();
					break;
				// The User case replaces the converter with the session's UserSystem. The other
				// cases reconfigure whatever object the converter holds at the time.
				case Generic.MeasureSystems.User:
					mSystem_converter = MySession.Current.UserSystem;
					break;
				case Generic.MeasureSystems.Imperial:
					mSystem_converter.SetImperialSystem();
					break;
				case Generic.MeasureSystems.International:
					mSystem_converter.SetInternationalSystem();
					break;
				default:
					return;
			}

			// Grids already shown keep their units. Only the input fields and later result grids
			// use the new system.
			Cooling.OuterWaterInTemperature.MeasureSystem = mSystem;
			Cooling.OuterWaterOutTemperature.MeasureSystem = mSystem;
			Cooling.OuterWaterFlow.MeasureSystem = mSystem;
			Cooling.OuterFouling.MeasureSystem = mSystem;
			Cooling.InnerWaterInTemperature.MeasureSystem = mSystem;
			Cooling.InnerWaterOutTemperature.MeasureSystem = mSystem;
			Cooling.InnerWaterFlow.MeasureSystem = mSystem;
			Cooling.InnerFouling.MeasureSystem = mSystem;
			Cooling.OutCapacity.MeasureSystem = mSystem;
			Heating.OuterWaterInTemperature.MeasureSystem = mSystem;
			Heating.OuterWaterOutTemperature.MeasureSystem = mSystem;
			Heating.OuterWaterFlow.MeasureSystem = mSystem;
			Heating.OuterFouling.MeasureSystem = mSystem;
			Heating.InnerWaterInTemperature.MeasureSystem = mSystem;
			Heating.InnerWaterOutTemperature.MeasureSystem = mSystem;
			Heating.InnerWaterFlow.MeasureSystem = mSystem;
			Heating.InnerFouling.MeasureSystem = mSystem;
			Heating.OutCapacity.MeasureSystem = mSystem;
        }
        #endregion
		/// <summary>
		/// Copies the form's inputs into a rating record: the calculation rule and glycol type, and
		/// for each mode the exchanger temperatures, steps, flows, glycol, fouling, calculation
		/// method and asked capacity. It reads controls, so it runs on the UI thread. The worker,
		/// GetUnitList and CheckUnitFeature all call it, and each call replaces Cooling and Heating
		/// with new Data objects.
		/// </summary>
		private void SetOperatingData(sWWchiller unitDS) {
			GlycolType glycType;
			if(Glycol.SelectedIndex == 1)
				glycType = GlycolType.Propylene;
			else
				glycType = GlycolType.Ethylene;
			
			// With the EN 14511 toggle on, the session's EN 14511 rule is used; otherwise
			// NearParameters.
			if(compliantWithEN14511.Checked)
				unitDS.CalculationRule = MySession.Current.whichEN14511;
			else
				unitDS.CalculationRule = CalculationRules.NearParameters;
			
			unitDS.Results.SoundPressureDistance = 0;
			
			unitDS.Results.Cooling = new WaterToWaterResults.Data();
			// Cooling is always marked to rate. The exchanger fields are filled only while the
			// cooling box is visible, otherwise they keep the defaults of a new Data.
			unitDS.Results.Cooling.ToDo = true;
			if(Cooling.Visible){
				unitDS.Results.Cooling.OuterExchanger.InletTemperature = Cooling.OuterWaterInTemperature.InputValue.Value;
				unitDS.Results.Cooling.OuterExchanger.OutletTemperature = Cooling.OuterWaterOutTemperature.InputValue.Value;
				// ThermalStep on the source side in cooling is outlet minus inlet; on the user
				// side it is inlet minus outlet. The grid rebuilds the inlet temperatures with
				// these same signs.
				unitDS.Results.Cooling.OuterExchanger.ThermalStep = unitDS.Results.Cooling.OuterExchanger.OutletTemperature - unitDS.Results.Cooling.OuterExchanger.InletTemperature;
				unitDS.Results.Cooling.OuterExchanger.Flow_no_glycol = (int)Cooling.OuterWaterFlow.InputValue.Value;
				unitDS.Results.Cooling.OuterExchanger.GlycolType = glycType;
				unitDS.Results.Cooling.OuterExchanger.Glycol = (int)Cooling.OuterGlycol.InputValue.Value;
				unitDS.Results.Cooling.OuterExchanger.Fouling = Cooling.OuterFouling.InputValue.Value;
				// Index 1 selects OutputCapacity. For cooling, any other index, including 2,
				// selects InputCapacity. Heating has a separate OutputFlowRates case for index 2.
				if(Cooling.OuterCalculationMethod.SelectedIndex == 1)
					unitDS.Results.Cooling.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.OutputCapacity;
				else
					unitDS.Results.Cooling.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.InputCapacity;
				
				unitDS.Results.Cooling.InnerExchanger.InletTemperature = Cooling.InnerWaterInTemperature.InputValue.Value;
				unitDS.Results.Cooling.InnerExchanger.OutletTemperature = Cooling.InnerWaterOutTemperature.InputValue.Value;
				// For example, a user side of 12 in and 7 out gives a step of 5, and a source side
				// of 30 in and 35 out also gives 5.
				unitDS.Results.Cooling.InnerExchanger.ThermalStep = unitDS.Results.Cooling.InnerExchanger.InletTemperature - unitDS.Results.Cooling.InnerExchanger.OutletTemperature;
				unitDS.Results.Cooling.InnerExchanger.Flow_no_glycol = (int)Cooling.InnerWaterFlow.InputValue.Value;
				unitDS.Results.Cooling.InnerExchanger.GlycolType = glycType;
				unitDS.Results.Cooling.InnerExchanger.Glycol = (int)Cooling.InnerGlycol.InputValue.Value;
				unitDS.Results.Cooling.InnerExchanger.Fouling = Cooling.InnerFouling.InputValue.Value;
				if(Cooling.InnerCalculationMethod.SelectedIndex == 1)
					unitDS.Results.Cooling.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.OutputCapacity;
				else
					unitDS.Results.Cooling.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.InputCapacity;

				if(Cooling.OutCapacity.InputValue != null)
					unitDS.Results.Cooling.Capacity_Asked = (int)Cooling.OutCapacity.InputValue.Value;
				// The tolerance is stored even when no capacity was entered. Capacity_Asked then
				// keeps the default of a new Data.
				unitDS.Results.Cooling.Capacity_Asked_Tolerance = Cooling.OutCapacity.Percentage.SelectedItem;
			}
			
			unitDS.Results.Heating = new WaterToWaterResults.Data();
			// Heating is rated only while its box is visible.
			unitDS.Results.Heating.ToDo = Heating.Visible;
			if(unitDS.Results.Heating.ToDo){
				// Gas-reversible units keep the box layout: the heating box's source fields go to
				// OuterExchanger, and its user fields go to InnerExchanger.
				if(isGasReversible){
					unitDS.Results.Heating.OuterExchanger.InletTemperature = Heating.OuterWaterInTemperature.InputValue.Value;
					unitDS.Results.Heating.OuterExchanger.OutletTemperature = Heating.OuterWaterOutTemperature.InputValue.Value;
					// In heating the source side is cooled, so its step is inlet minus outlet, for
					// example 10 - 7 = 3. The user side's step is outlet minus inlet.
					unitDS.Results.Heating.OuterExchanger.ThermalStep = unitDS.Results.Heating.OuterExchanger.InletTemperature - unitDS.Results.Heating.OuterExchanger.OutletTemperature;
					unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = (int)Heating.OuterWaterFlow.InputValue.Value;
					unitDS.Results.Heating.OuterExchanger.GlycolType = glycType;
					unitDS.Results.Heating.OuterExchanger.Glycol = (int)Heating.OuterGlycol.InputValue.Value;
					unitDS.Results.Heating.OuterExchanger.Fouling = Heating.OuterFouling.InputValue.Value;
					if(Heating.OuterCalculationMethod.SelectedIndex == 1)
						unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.OutputCapacity;
					else if(Heating.OuterCalculationMethod.SelectedIndex == 2)
						unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.OutputFlowRates;
					else
						unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.InputCapacity;
					
					unitDS.Results.Heating.InnerExchanger.InletTemperature = Heating.InnerWaterInTemperature.InputValue.Value;
					unitDS.Results.Heating.InnerExchanger.OutletTemperature = Heating.InnerWaterOutTemperature.InputValue.Value;
					unitDS.Results.Heating.InnerExchanger.ThermalStep = unitDS.Results.Heating.InnerExchanger.OutletTemperature - unitDS.Results.Heating.InnerExchanger.InletTemperature;
					unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = (int)Heating.InnerWaterFlow.InputValue.Value;
					unitDS.Results.Heating.InnerExchanger.GlycolType = glycType;
					unitDS.Results.Heating.InnerExchanger.Glycol = (int)Heating.InnerGlycol.InputValue.Value;
					unitDS.Results.Heating.InnerExchanger.Fouling = Heating.InnerFouling.InputValue.Value;
					if(Heating.InnerCalculationMethod.SelectedIndex == 1)
						unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.OutputCapacity;
					else if(Heating.InnerCalculationMethod.SelectedIndex == 2)
						unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.OutputFlowRates;
					else
						unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.InputCapacity;
				} else {
					// Otherwise the sides are swapped. The heating box's user fields, including
					// their calculation method, fill OuterExchanger, and its source fields fill
					// InnerExchanger. FillResultsGrid swaps them back when it shows the heating
					// columns.
					unitDS.Results.Heating.OuterExchanger.InletTemperature = Heating.InnerWaterInTemperature.InputValue.Value;
					unitDS.Results.Heating.OuterExchanger.OutletTemperature = Heating.InnerWaterOutTemperature.InputValue.Value;
					// This is outlet minus inlet on the user-side values, for example 45 - 40 = 5.
					unitDS.Results.Heating.OuterExchanger.ThermalStep = unitDS.Results.Heating.OuterExchanger.OutletTemperature - unitDS.Results.Heating.OuterExchanger.InletTemperature;
					unitDS.Results.Heating.OuterExchanger.Flow_no_glycol = (int)Heating.InnerWaterFlow.InputValue.Value;
					unitDS.Results.Heating.OuterExchanger.GlycolType = glycType;
					unitDS.Results.Heating.OuterExchanger.Glycol = (int)Heating.InnerGlycol.InputValue.Value;
					unitDS.Results.Heating.OuterExchanger.Fouling = Heating.InnerFouling.InputValue.Value;
					if(Heating.InnerCalculationMethod.SelectedIndex == 1)
						unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.OutputCapacity;
					else if(Heating.InnerCalculationMethod.SelectedIndex == 2)
						unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.OutputFlowRates;
					else
						unitDS.Results.Heating.OuterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.InputCapacity;
					
					unitDS.Results.Heating.InnerExchanger.InletTemperature = Heating.OuterWaterInTemperature.InputValue.Value;
					unitDS.Results.Heating.InnerExchanger.OutletTemperature = Heating.OuterWaterOutTemperature.InputValue.Value;
					// This is inlet minus outlet on the source-side values, for example 10 - 7 =
					// 3.
					unitDS.Results.Heating.InnerExchanger.ThermalStep = unitDS.Results.Heating.InnerExchanger.InletTemperature - unitDS.Results.Heating.InnerExchanger.OutletTemperature;
					unitDS.Results.Heating.InnerExchanger.Flow_no_glycol = (int)Heating.OuterWaterFlow.InputValue.Value;
					unitDS.Results.Heating.InnerExchanger.GlycolType = glycType;
					unitDS.Results.Heating.InnerExchanger.Glycol = (int)Heating.OuterGlycol.InputValue.Value;
					unitDS.Results.Heating.InnerExchanger.Fouling = Heating.OuterFouling.InputValue.Value;
					if(Heating.OuterCalculationMethod.SelectedIndex == 1)
						unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.OutputCapacity;
					else if(Heating.OuterCalculationMethod.SelectedIndex == 2)
						unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.OutputFlowRates;
					else
						unitDS.Results.Heating.InnerExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.InputCapacity;
				}

				if(Heating.OutCapacity.InputValue != null)
					unitDS.Results.Heating.Capacity_Asked = (int)Heating.OutCapacity.InputValue.Value;
				unitDS.Results.Heating.Capacity_Asked_Tolerance = Heating.OutCapacity.Percentage.SelectedItem;
			}
		}
        #region Research Unit
		/// <summary>
		/// Runs on the UI thread through Invoke. It fills foundUnits with the variants of one
		/// catalogue code that carry the model and version symbols, using a fresh rating record
		/// from SetOperatingData. It then resets the progress bar for that row.
		/// </summary>
		private void GetUnitList(string unit_code) {
			sWWchiller unitDS = new sWWchiller();
			SetOperatingData(unitDS);

			foundUnits.Clear();
			// When no version toggle is on, standard is switched back on, so the feature list
			// always has at least one version.
			if (!toggle_standard.Checked & !toggle_highEfficiency.Checked & !toggle_standardLownoise.Checked & !toggle_highEfficiencyLownoise.Checked)
				toggle_standard.Checked = true;

			List<string> feature_List = new List<string>();
            // The model value leads the list, followed by one symbol for each checked version.
            feature_List.Add(calc_UnitModel.SelectedValue.ToString());
			if(toggle_standard.Checked)
				feature_List.Add("version-standard");
			if(toggle_highEfficiency.Checked)
				feature_List.Add("version-highefficiency");
			if(toggle_standardLownoise.Checked)
				feature_List.Add("version-lownoise-standard");
			if(toggle_highEfficiencyLownoise.Checked)
				feature_List.Add("version-lownoise-highefficiency");

            // Variants are looked up only for selectable codes. A code that is not selectable
            // leaves foundUnits empty.
            if (Generic.IsSelectable(unit_code)) {
                Assembly selectionAssembly = Assembly.GetAssembly(typeof(Generic));
                // This local hides the uCalc field. It is built for the catalogue code, and the
                // twin suffix is removed only from the class name.
                Selection.water_to_water._Base uCalc = (Selection.water_to_water._Base)(selectionAssembly.CreateInstance("Selection.water_to_water." + ConfigHelpers.RemoveTwinSuffix(unit_code)));
                // Init gets no commercial code here. GetAvailableUnits then supplies the unit code
                // and commercial code pairs that the worker searches.
                uCalc.Init(unit_code, Generic.eSelectionType.OnlyCoolingHeatingCapacity, null);
                if (uCalc != null)
					foundUnits.AddRange(uCalc.GetAvailableUnits(feature_List, unitDS));
            }

			// The progress bar is resized to the variant count of this catalogue row.
			pBar.Value = 1;
			pBar.Maximum = foundUnits.Count;
            pBar.ShowIndexes = true;
            pBar.IsMarquee = true;
            // The message names the unit family of the row being searched.
            pBar.Message = Generic.GetUnitFullName(unit_code) + ": " + valnoLio.LocMain.SelectionCalc_phase2;
		}
        #endregion
		/// <summary>
		/// Single quotes are doubled because the result is spliced into SQL text between quotes.
		/// For example, O'Neil becomes O''Neil.
		/// </summary>
		private static string SqlText(object value) {
			// Convert.ToString turns a null value into an empty string before the replacement.
			return Convert.ToString(value).Replace("'", "''");
		}
		/// <summary>
		/// Builds the catalogue filter from the combos and the asked capacity and returns the table
		/// of matching catalogue rows. It runs inside the worker's first Invoke, and the worker
		/// treats a null table or one with no rows as a cancelled run.
		/// </summary>
		private DataTable CheckUnitFeature() {
			sWWchiller unitDS = new sWWchiller();
            List<string> feature_List = new List<string>();

            // uCount counts feature groups, not symbols. The HAVING clause compares it with each
            // unit's number of matching symbol rows.
            int uCount = 0;
            string strCapacity = string.Empty;
            string strCustomLogic = string.Empty;

			SetOperatingData(unitDS);
			
			// For example, water_chiller with gas-R410A, and the other filters on all, gives the
			// list mode-cooling-only, gas-R410A and a uCount of 2. A unit then needs both symbols
			// to be kept.
			string[] userSearch = new string[] { 
				calc_UnitModel.SelectedValue.ToString(), 
				calc_UnitCompressor.SelectedValue.ToString(), 
				calc_UnitGas.SelectedValue.ToString(), 
				calc_UnitExchanger.SelectedValue.ToString(), 
			};
			// Empty values, the "all" entries of the combos, are skipped and add neither a symbol
			// nor a count.
			foreach (string feature in userSearch) {
                if (string.IsNullOrEmpty(feature))
                    continue;
                switch (feature) {
                    case "water_chiller":
                        feature_List.Add("mode-cooling-only");
                        uCount++;
                        break;
                    case "water_heatpump":
                        feature_List.Add("mode-cooling-and-heating");
                        uCount++;
                        break;
                    case "water_multifunction_2pipes":
                    case "water_multifunction_4pipes":
                        feature_List.Add("mode-polyvalent");
                        uCount++;
                        break;
                    case "plate-exchanger":
                        feature_List.Add("exchanger-plate");
                        uCount++;
                        break;
                    case "shell-and-tube-exchanger":
                        feature_List.Add("exchanger-shell-and-tube");
                        uCount++;
                        break;
                    case "total-recovery":
                    case "partial-recovery":
                        feature_List.Add("exchanger-heat-recovery");
                        uCount++;
                        break;

                    case "scroll-compressor":
                        feature_List.Add("compressor-scroll");
                        uCount++;
                        break;
                    // Two alternative symbols are added with one count. A unit carrying either one
                    // of them contributes one match.
                    case "screw-compressor":
                        feature_List.Add("compressor-screw");
						feature_List.Add("compressor-twin-screw");
                        uCount++;
                        break;
                    case "rotary-compressor":
                        feature_List.Add("compressor-rotary");
                        uCount++;
                        break;
                    // Every inverter family is listed under one count, so any single inverter
                    // symbol satisfies the filter.
                    case "inverter-compressor":
                        feature_List.Add("compressor-centrifugal-inverter");
                        feature_List.Add("compressor-rotary-inverter");
                        feature_List.Add("compressor-screw-inverter");
                        feature_List.Add("compressor-scroll-inverter");
                        feature_List.Add("compressor-twin-screw-inverter");
						feature_List.Add("compressor-centrifugal");
                        uCount++;
                        break;

                    case "gas-R22":
                    case "gas-R32":
                    case "gas-R407C":
                    case "gas-R410A":
                    case "gas-R134a":
					case "gas-R454B":
					case "gas-R513A":
					case "gas-R515B":
                    case "gas-R1234ze":
					case "gas-R290":
                        feature_List.Add(feature);
                        uCount++;
                        break;

                    case "water-pump":
                        feature_List.Add("exchanger-pump");
                        uCount++;
                        break;
                    case "water-tank":
                        feature_List.Add("exchanger-tank");
                        uCount++;
                        break;
                }
            }

            // The cooling band is used only when cooling is rated and a positive capacity was
            // asked. For example, 100 at 10 % gives a capAmp of 110 and a capInf of 90.
            if (unitDS.Results.Cooling.ToDo && unitDS.Results.Cooling.Capacity_Asked > 0) {
				// Casting to int truncates: 105 at 10 % gives (int)115.5 = 115 and (int)94.5 = 94.
				int capAmp = (int)(unitDS.Results.Cooling.Capacity_Asked * (1 + unitDS.Results.Cooling.Capacity_Asked_Tolerance / 100d));
				int capInf = (int)(unitDS.Results.Cooling.Capacity_Asked * (1 - unitDS.Results.Cooling.Capacity_Asked_Tolerance / 100d));
				
				// When the user-side outlet is below 4 degrees, the upper bound is doubled, for
				// example 110 becomes 220. Units whose catalogue range starts higher are still
				// searched then.
				if(unitDS.Results.Cooling.InnerExchanger.OutletTemperature < 4)
					capAmp = capAmp * 2;
				// {0} is the upper bound capAmp and {1} the lower bound capInf. A unit's range
				// Unit1_from..Unit1_to is kept when it overlaps the asked band; a null Unit1_to
				// leaves the top open. For example, 100 asked at 10 % keeps units with from <= 110
				// and to >= 90.
				strCapacity = " AND ({0} >= Unit1_from + 0 AND CASE WHEN Unit1_to IS NULL THEN 1 = 1 ELSE {1} <= Unit1_to + 0 END)";
				strCapacity = string.Format(strCapacity, capAmp, capInf);
            }
			// This replaces strCapacity rather than adding to it. When both modes have a capacity,
			// only the heating range filters the query.
			if (unitDS.Results.Heating.ToDo && unitDS.Results.Heating.Capacity_Asked > 0) {
				// Heating uses the same bounds, matched against the Unit2 range columns. For
				// example, 80 at 10 % gives 88 and 72.
				int capAmp = (int)(unitDS.Results.Heating.Capacity_Asked * (1 + unitDS.Results.Heating.Capacity_Asked_Tolerance / 100d));
				int capInf = (int)(unitDS.Results.Heating.Capacity_Asked * (1 - unitDS.Results.Heating.Capacity_Asked_Tolerance / 100d));
				strCapacity = " AND ({0} >= Unit2_from + 0 AND CASE WHEN Unit2_to IS NULL THEN 1 = 1 ELSE {1} <= Unit2_to + 0 END)";
				strCapacity = string.Format(strCapacity, capAmp, capInf);
			}

			// The catalogue, the obsolete flag and the subtype are fixed conditions. The symbol
			// subquery keeps only units whose number of matching symbols equals uCount, so every
			// counted feature must be present.
			strCustomLogic = "Code IN (SELECT Code FROM CatalogsUnits WHERE Catalog = '" + SqlText(Generic.CountryInfo.Catalog) + "') AND isObsolete = 0 AND SubType = '" + SqlText(calc_UnitModel.SelectedValue.ToString()) + "' " + 
                "AND Code IN (" + 
                "SELECT unitCode FROM SymbolsXRef WHERE symbolCode in (" + string.Join(", ", feature_List.Select(e => "'" + SqlText(e) + "'").ToArray()) + ") " +
                string.Format("GROUP BY unitCode HAVING count(*) = {0}", uCount) + 
                ") ";
            // SEARCH_UNITS is run with this WHERE text. The worker reads the unit code from column
            // 0 of each returned row.
            return Generic.GetCatalogData("SEARCH_UNITS", strCustomLogic + strCapacity);
		}
        #region Fill Results
        /// <summary>
        /// Defines the result columns, then adds one row per UnitList entry, with a value, a colour
        /// and a note for every column. Cooling columns use the green preset, heating columns use
        /// the red one, and every measured value goes through mSystem_converter.
        /// </summary>
        private void FillResultsGrid(BasicGrid rGrid) {
			// newValues, _colors and _notes are parallel lists. Each column must add exactly one
			// entry to each, in the same order as the AddTextColumn calls above, or AddRow gets
			// shifted data.
			List<string> newValues = new List<string>();
			List<Color> _colors = new List<Color>();
			List<string> _notes = new List<string>();
			string index;
			int prog;
			
			rGrid.SuspendLayout();
			// The hidden index column links a sorted row back to UnitList. Code is frozen, so it
			// stays visible while scrolling.
			rGrid.AddTextColumn("index", "", "", StringAlignment.Near, Color.White, Color.Black);
			rGrid.Columns[0].Visible = false;
			rGrid.AddTextColumn("Code", valnoLio.Selection.calc_UnitModel, null, StringAlignment.Near, Color.White, Color.Black, true);
			rGrid.Columns[1].Frozen = true;
			
			// colonna numero indice
			rGrid.AddTextColumn("Nindex", valnoLio.Selection.IndexNumber, "#", Color.White, Color.Black, true);
			// The index-number column is shown only when the user's ShowIndexes setting is on.
			// Otherwise its cells are left empty.
			rGrid.Columns[2].Visible = MySession.Current.User.ShowIndexes;
			
			// colonne dimensioni
			rGrid.AddTextColumn("dim_A", valnoLio.GeneralData.Dimension_A, Generic.ConvertTo(1, Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
			rGrid.AddTextColumn("dim_B", valnoLio.GeneralData.Dimension_B, Generic.ConvertTo(1, Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
			rGrid.AddTextColumn("dim_C", valnoLio.GeneralData.Dimension_C, Generic.ConvertTo(1, Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
			
			// The three energy columns exist only for the European catalogue. The row loop adds
			// their cells under the same test, which keeps rows and columns aligned.
			if(Generic.CountryInfo.IsEuropeanCatalog()){
				rGrid.AddTextColumn("seer_low", "SEER 12/7", string.Empty, Color.White, Color.Black, true);
				rGrid.AddTextColumn("seer_high", "SEER 23/18", string.Empty, Color.White, Color.Black, true);
				rGrid.AddTextColumn("sepr_high", "SEPR 12/7", string.Empty, Color.White, Color.Black, true);
			}
			
			Color customColor = rGrid.PresetColor(BasicGrid.ColorPresets.Green);
			rGrid.AddTextColumn("coolingSoundPower", valnoLio.Selection.SoundPower, Common.Usymb[(int)Common.USymbols.decibA], customColor, Color.Black, true);
			rGrid.AddTextColumn("coolingPt", valnoLio.Selection.CapacityPower, Generic.ConvertTo(1, Generic.AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).UnitSymbol, customColor, Color.Black, true);
			rGrid.AddTextColumn("coolingPtDiff", valnoLio.Selection.ValueDeviation, Common.Usymb[(int)Common.USymbols.percent], customColor, Color.Black, true);
			rGrid.AddTextColumn("coolingPa", valnoLio.Selection.AbsorbedPower, Generic.ConvertTo(1, Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).UnitSymbol, customColor, Color.Black, true);
			rGrid.AddTextColumn("coolingEf", valnoLio.Selection.EER, Common.Usymb[(int)Common.USymbols.ratio], customColor, Color.Black, true);
			
			rGrid.AddTextColumn("coolingOWi", valnoLio.Selection.tempWaterIn + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("coolingOWo", valnoLio.Selection.tempWaterOut + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("coolingOQw", valnoLio.Selection.WaterFlow + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("coolingODp", valnoLio.Selection.WaterPressureDrops + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("coolingIWi", valnoLio.Selection.tempWaterIn + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("coolingIWo", valnoLio.Selection.tempWaterOut + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("coolingIQw", valnoLio.Selection.WaterFlow + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("coolingIDp", valnoLio.Selection.WaterPressureDrops + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, customColor, Color.Black);
			
			customColor = rGrid.PresetColor(BasicGrid.ColorPresets.Red);
			rGrid.AddTextColumn("heatingSoundPower", valnoLio.Selection.SoundPower, Common.Usymb[(int)Common.USymbols.decibA], customColor, Color.Black, true);
			rGrid.AddTextColumn("heatingPt", valnoLio.Selection.CapacityPower, Generic.ConvertTo(1, Generic.AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).UnitSymbol, customColor, Color.Black, true);
			rGrid.AddTextColumn("heatingPtDiff", valnoLio.Selection.ValueDeviation, Common.Usymb[(int)Common.USymbols.percent], customColor, Color.Black, true);
			rGrid.AddTextColumn("heatingPa", valnoLio.Selection.AbsorbedPower, Generic.ConvertTo(1, Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).UnitSymbol, customColor, Color.Black, true);
			rGrid.AddTextColumn("heatingEf", valnoLio.Selection.COP, Common.Usymb[(int)Common.USymbols.ratio], customColor, Color.Black, true);
			
			rGrid.AddTextColumn("heatingOWi", valnoLio.Selection.tempWaterIn + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("heatingOWo", valnoLio.Selection.tempWaterOut + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("heatingOQw", valnoLio.Selection.WaterFlow + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("heatingODp", valnoLio.Selection.WaterPressureDrops + " (" + valnoLio.Selection.WaterCircuit_sourceSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("heatingIWi", valnoLio.Selection.tempWaterIn + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("heatingIWo", valnoLio.Selection.tempWaterOut + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("heatingIQw", valnoLio.Selection.WaterFlow + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).UnitSymbol, customColor, Color.Black);
			rGrid.AddTextColumn("heatingIDp", valnoLio.Selection.WaterPressureDrops + " (" + valnoLio.Selection.WaterCircuit_systemSide + ")", Generic.ConvertTo(1, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, customColor, Color.Black);
			
			foreach (sWWchiller unit in UnitList) {
                newValues.Clear();
				_colors.Clear();
				_notes.Clear();
				// Units with any message get the regulation colour on most cells. Units without
				// messages get white.
				if (unit.Messages.Count == 0)
					customColor = Color.White;
				else
					customColor = Common.GetResultColor(AttributeResult.Regulation);
				
				// indice
				newValues.Add(UnitList.IndexOf(unit).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				
				// modello
				newValues.Add(unit.CommercialCode);
				_colors.Add(customColor);

				#region Messages
				if (unit.Messages.Count == 0)
                    _notes.Add(string.Empty);
                else {
                    // All exchanger flow and pressure-drop warnings are folded into one note. They
                    // are removed from unit.Messages itself, so the stored unit no longer carries
                    // them, and the Messages.Count checks further down see the reduced list.
                    List<Generic.CalculationMessage> PH_MessageList = unit.Messages.FindAll(o => o.IsWarning == true && (o.message == Generic.eCalcMessages.ExchangerTooHighFlow || o.message == Generic.eCalcMessages.ExchangerTooHighPressureDrops || o.message == Generic.eCalcMessages.ExchangerTooLowFlow || o.message == Generic.eCalcMessages.ExchangerTooLowFlowLongContact
						 || o.message == Generic.eCalcMessages.ExchangerTooHighFlowOutSimulatedBoundaries || o.message == Generic.eCalcMessages.ExchangerTooHighPressureDropsOutSimulatedBoundaries || o.message == Generic.eCalcMessages.ExchangerTooLowFlowOutSimulatedBoundaries || o.message == Generic.eCalcMessages.ExchangerTooLowFlowLongContactOutSimulatedBoundaries));
                    List<string> modelNotes = new List<string>();
                    if (PH_MessageList.Count > 0) {
                        modelNotes.Add(Common.ResX(Generic.ResourceManagers.Common, "alert_waterFlowOutOfSimulatedBoundaries"));
						foreach (Generic.CalculationMessage item in PH_MessageList)
							unit.Messages.Remove(item);
                    }
                    // The remaining messages follow the shared alert, and all notes are joined
                    // with line breaks into the model cell.
                    modelNotes.AddRange(Common.GetErrorText(unit.Messages));
                    _notes.Add(string.Join(Environment.NewLine, modelNotes));
                }
                #endregion

                // numero indice
                if (MySession.Current.User.ShowIndexes) {
                    // A zero rate is shown as "-". The index cell is then flagged below as a
                    // partial rate, unless the unit already has messages.
                    if (Settings.Prices.Which == Generic.IndexNumbers.ItalianList)
                        index = unit.rateItaly == 0 ? "-" : unit.rateItaly.ToString();
                    else
                        index = unit.rateForeign == 0 ? "-" : unit.rateForeign.ToString();
                } else {
                    index = string.Empty;
                }
				newValues.Add(index);

				//nota del numero indice
                if (unit.Messages.Count > 0) {
                    _colors.Add(customColor);
					_notes.Add(string.Empty);
                } else if (index == "-") {
                    _colors.Add(Common.GetResultColor(AttributeResult.Regulation));
					_notes.Add(valnoLio.Selection.alert_PartialRateIndex);
                } else {
                    _colors.Add(Color.White);
					_notes.Add(string.Empty);
                }
                // dimensioni
                if (unit.GeneralData.Dimensions.A > 0)
                    newValues.Add(Generic.ConvertTo(unit.GeneralData.Dimensions.A, Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
                else
                    newValues.Add("-");
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				
				if (unit.GeneralData.Dimensions.B > 0)
					newValues.Add(Generic.ConvertTo(unit.GeneralData.Dimensions.B, Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
				else
					newValues.Add("-");
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				
                if (unit.GeneralData.Dimensions.C > 0)
                    newValues.Add(Generic.ConvertTo(unit.GeneralData.Dimensions.C, Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
                else
                    newValues.Add("-");
				_colors.Add(customColor);
                _notes.Add(string.Empty);

				if(Generic.CountryInfo.IsEuropeanCatalog()){
					// Each flag becomes Yes with the OK colour or No with the regulation colour,
					// matching the three energy columns in order.
					bool eEfficiency = (unit.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_LowTemp;
					newValues.Add(eEfficiency ? valnoLio.LocMain.button_Yes : valnoLio.LocMain.button_No);
					_colors.Add(Common.GetResultColor(eEfficiency ? AttributeResult.OK : AttributeResult.Regulation));
					_notes.Add(string.Empty);
					
					eEfficiency = (unit.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Comfort_HighTemp;
					newValues.Add(eEfficiency ? valnoLio.LocMain.button_Yes : valnoLio.LocMain.button_No);
					_colors.Add(Common.GetResultColor(eEfficiency ? AttributeResult.OK : AttributeResult.Regulation));
					_notes.Add(string.Empty);
					
					eEfficiency = (unit.EnergyData.EnergyApplications & Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp) == Aldenex.ChillerSelector.Calculator.EnergyData.EnergyApplication.Process_HighTemp;
					newValues.Add(eEfficiency ? valnoLio.LocMain.button_Yes : valnoLio.LocMain.button_No);
					_colors.Add(Common.GetResultColor(eEfficiency ? AttributeResult.OK : AttributeResult.Regulation));
					_notes.Add(string.Empty);
				}

				// potenza sonora
                if (unit.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.dBA) != null && unit.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.dBA).Power > 0)
                    newValues.Add(unit.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.dBA).Power.ToString("0.00"));
                else
                    newValues.Add("-");
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				
				// capacità e Pa
                newValues.Add(Generic.ConvertTo(unit.Results.Cooling.Capacity, Generic.AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).ToString());
                // A null capacity is not equal to 0 here, so with no entered value the status
                // colour is still used. The deviation column below treats null and 0 alike.
                if (Cooling.OutCapacity.InputValue == 0){
					_colors.Add(customColor);
					_notes.Add(string.Empty);
				} else {
					// Without messages, the capacity cell shows the colour and name of the
					// capacity status. With messages, it takes the row colour and no note.
					_colors.Add(unit.Messages.Count == 0 ? Common.GetResultColor(unit.Results.Cooling.Capacity_Status) : customColor);
					_notes.Add(unit.Messages.Count == 0 ? Common.GetResultName(unit.Results.Cooling.Capacity_Status) : string.Empty);
				}
				if (Cooling.OutCapacity.InputValue == null || Cooling.OutCapacity.InputValue == 0) {
					newValues.Add("-");
					_colors.Add(customColor);
					_notes.Add(string.Empty);
				} else {
					// This is the signed deviation from the asked capacity in percent, rounded.
					// For example, 105 rated for 100 asked gives round(105) = 105 and -1 * (100 -
					// 105) = +5; 92 rated gives -8.
					prog = -1 * (100 - (int)Math.Round((unit.Results.Cooling.Capacity * 100d) / unit.Results.Cooling.Capacity_Asked, 0));
					newValues.Add(prog.ToString());
					_colors.Add(unit.Messages.Count == 0 ? Common.GetResultColor(unit.Results.Cooling.Capacity_Status) : customColor);
					_notes.Add(unit.Messages.Count == 0 ? Common.GetResultName(unit.Results.Cooling.Capacity_Status) : string.Empty);
				}
				// Absorbed power and EER take the row colour.
				newValues.Add(Generic.ConvertTo(unit.Results.Cooling.Power, Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				
				// EER
				newValues.Add(Generic.ConvertTo(unit.Results.Cooling.COP(), Generic.AldenexSystem.CoolingCOP_Chiller, mSystem_converter.CoolingCOP_Chiller).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);

				// parte esterna - primario
                newValues.Add(Generic.ConvertTo(unit.Results.Cooling.OuterExchanger.OutletTemperature - unit.Results.Cooling.OuterExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				newValues.Add(Generic.ConvertTo(unit.Results.Cooling.OuterExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				newValues.Add(Generic.ConvertTo(unit.Results.Cooling.OuterExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);
                newValues.Add(Generic.ConvertTo(unit.Results.Cooling.OuterExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);

                // parte interna - utenza
                newValues.Add(Generic.ConvertTo(unit.Results.Cooling.InnerExchanger.OutletTemperature + unit.Results.Cooling.InnerExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				newValues.Add(Generic.ConvertTo(unit.Results.Cooling.InnerExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				newValues.Add(Generic.ConvertTo(unit.Results.Cooling.InnerExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);
                newValues.Add(Generic.ConvertTo(unit.Results.Cooling.InnerExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);

				#region If toDo Heating
				// potenza sonora
                if (unit.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.dBA) != null && unit.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.dBA).Power > 0)
                    newValues.Add(unit.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.dBA).Power.ToString("0.00"));
                else
                    newValues.Add("-");
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				
				// capacità e Pa
                newValues.Add(Generic.ConvertTo(unit.Results.Heating.Capacity, Generic.AldenexSystem.HeatingCapacity_Chiller, mSystem_converter.HeatingCapacity_Chiller).ToString());
				if (Heating.OutCapacity.InputValue == 0) {
					_colors.Add(customColor);
					_notes.Add(string.Empty);
				} else {
					_colors.Add(unit.Messages.Count == 0 ? Common.GetResultColor(unit.Results.Heating.Capacity_Status) : customColor);
					_notes.Add(unit.Messages.Count == 0 ? Common.GetResultName(unit.Results.Heating.Capacity_Status) : string.Empty);
				}
				if (Heating.OutCapacity.InputValue == null || Heating.OutCapacity.InputValue == 0) {
					newValues.Add("-");
					_colors.Add(customColor);
					_notes.Add(string.Empty);
				} else {
					// This is the same deviation as for cooling. For example, 76 rated for 80
					// asked gives round(95) = 95 and a deviation of -5.
					prog = -1 * (100 - (int)Math.Round((unit.Results.Heating.Capacity * 100d) / unit.Results.Heating.Capacity_Asked, 0));
					newValues.Add(prog.ToString());
					_colors.Add(unit.Messages.Count == 0 ? Common.GetResultColor(unit.Results.Heating.Capacity_Status) : customColor);
					_notes.Add(unit.Messages.Count == 0 ? Common.GetResultName(unit.Results.Heating.Capacity_Status) : string.Empty);
				}
				newValues.Add(Generic.ConvertTo(unit.Results.Heating.Power, Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, mSystem_converter.HeatingAbsorbedPower_Chiller).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				
				// COP
				newValues.Add(Generic.ConvertTo(unit.Results.Heating.COP(), Generic.AldenexSystem.HeatingCOP_Chiller, mSystem_converter.HeatingCOP_Chiller).ToString());
				_colors.Add(customColor);
				_notes.Add(string.Empty);
				
				// parte esterna - primario
                if (isGasReversible) {
                    // For gas-reversible units, the source values are in OuterExchanger, whose
                    // step is inlet minus outlet. The inlet is therefore outlet plus step, for
                    // example 7 + 3 = 10.
                    newValues.Add(Generic.ConvertTo(unit.Results.Heating.OuterExchanger.OutletTemperature + unit.Results.Heating.OuterExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
					newValues.Add(Generic.ConvertTo(unit.Results.Heating.OuterExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
					newValues.Add(Generic.ConvertTo(unit.Results.Heating.OuterExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
                    newValues.Add(Generic.ConvertTo(unit.Results.Heating.OuterExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);

                    // parte interna - utenza
                    newValues.Add(Generic.ConvertTo(unit.Results.Heating.InnerExchanger.OutletTemperature - unit.Results.Heating.InnerExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
					newValues.Add(Generic.ConvertTo(unit.Results.Heating.InnerExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
					newValues.Add(Generic.ConvertTo(unit.Results.Heating.InnerExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
                    newValues.Add(Generic.ConvertTo(unit.Results.Heating.InnerExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
				} else {
					// For water-reversible units, SetOperatingData stored the source side in
					// InnerExchanger, so these source-side columns read InnerExchanger, with inlet
					// = outlet + step.
					newValues.Add(Generic.ConvertTo(unit.Results.Heating.InnerExchanger.OutletTemperature + unit.Results.Heating.InnerExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
					newValues.Add(Generic.ConvertTo(unit.Results.Heating.InnerExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
					newValues.Add(Generic.ConvertTo(unit.Results.Heating.InnerExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
                    newValues.Add(Generic.ConvertTo(unit.Results.Heating.InnerExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);

                    // parte interna - utenza
                    newValues.Add(Generic.ConvertTo(unit.Results.Heating.OuterExchanger.OutletTemperature - unit.Results.Heating.OuterExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
					newValues.Add(Generic.ConvertTo(unit.Results.Heating.OuterExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, mSystem_converter.WaterTemperature).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
					newValues.Add(Generic.ConvertTo(unit.Results.Heating.OuterExchanger.Flow, Generic.AldenexSystem.WaterFlow, mSystem_converter.WaterFlow).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
                    newValues.Add(Generic.ConvertTo(unit.Results.Heating.OuterExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
					_colors.Add(customColor);
					_notes.Add(string.Empty);
				}
				#endregion
				
				// AddRow takes the three parallel arrays, one entry per column.
				rGrid.AddRow(newValues.ToArray(), _colors.ToArray(), _notes.ToArray());
			}
			
			// The grid is sorted by the Code column after all rows are added. Row order then
			// differs from UnitList order.
			rGrid.Sort(rGrid.Columns["Code"], ListSortDirection.Ascending);
			// Layout resumes only after all rows are added and sorted.
			rGrid.ResumeLayout();
		}
        #endregion
	}
}
