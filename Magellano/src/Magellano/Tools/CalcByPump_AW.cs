/*
 * Windows Forms page for choosing an air-to-water unit by pump: the user picks a model family and
 * unit code, configures options, enters operating conditions and a plant pressure drop, and gets
 * back every plumbing variant whose water side still leaves enough available pressure. Picking a
 * model fills the code list (UpdateModel). Picking a code builds the configurator and a calculator
 * instance by reflection, then sets input limits (UpdateCode, FillUpData, config_Changed).
 * Calculate starts a BackgroundWorker: it expands the configuration into one sAWchiller per
 * plumbing option (GetUnitList, SetOperatingData), computes each with its own calculator, and
 * filters by pressure. RunWorkerCompleted then opens a result page whose grid FillResultsGrid
 * fills from the shared UnitList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using valnoLio;
using air_to_water = Selection.air_to_water;
using DocDoc = PageDocument.Document;
using DocTable = PageDocument.Document.Table;
using ResManagers = zentaVio.Generic.ResourceManagers;

namespace Magellano.Tools
{
	using Selection = valnoLio.Selection;
	using ConfigEngine = Aldenex.Configurator.ConfigEngine;

	/// <summary>
	/// Page built on BackPanel. The four condition boxes are created by field initializers and
	/// placed in OnLoad. The designer rows come from InitializeComponent. uCalc and config stay
	/// placeholders until a unit code is chosen.
	/// </summary>
	public class CalcByPump_AW : BackPanel
	{
		/// <summary>
		/// Shows only Calculate; the measure-system button is added only when
		/// AppFeatures.ShowMeasures is set.
		/// </summary>
		public CalcByPump_AW()
		{
			this.InitializeComponent();
			this.ShowButtons = BottomButtons.Calculate;
			if (AppFeatures.ShowMeasures) this.ShowButtons |= BottomButtons.ChangeMeasureSystem;
			this.ClickedButton += new EventHandler<ButtonsArgs>(this.BottomButtons_Click);
		}
		/// <summary>
		/// Unlike the default constructor, always offers the measure-system button. It keeps the
		/// result of unitData.DeepCopy() so that OnLoad can preselect that unit's model and code
		/// and fill the inputs from its stored results.
		/// </summary>
		public CalcByPump_AW(sAWchiller unitData)
		{
			this.InitializeComponent();
			this.ShowButtons = BottomButtons.Calculate | BottomButtons.ChangeMeasureSystem;
			this.ClickedButton += new EventHandler<ButtonsArgs>(this.BottomButtons_Click);
			this.preLoadedUnit = unitData.DeepCopy();
		}
		/// <summary>
		/// Adds the four condition boxes, loads resources, wires change handlers, installs a
		/// placeholder calculator, fills the model list, sets up the worker and, when a unit was
		/// passed in, replays its data. Resources are applied only after the boxes are in the
		/// container, so the boxes receive texts too.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// Each box gets a preset, with part-load and the output-capacity field hidden. Only
			// the operating inputs matter for a pump search.
			Cooling.Preset = BasicAWbox.Presets.Cooling;
			Cooling.Dock = DockStyle.Top;
			Cooling.HidePartload = true;
			Cooling.OutCapacity.Visible = false;
			this.control_container.Controls.Add(Cooling);
			FreeCooling.Preset = BasicAWbox.Presets.FreeCooling;
			FreeCooling.Dock = DockStyle.Top;
			FreeCooling.HidePartload = true;
			FreeCooling.OutCapacity.Visible = false;
			this.control_container.Controls.Add(FreeCooling);
			Heating.Preset = BasicAWbox.Presets.Heating;
			Heating.Dock = DockStyle.Top;
			Heating.HidePartload = true;
			Heating.OutCapacity.Visible = false;
			// Heating starts with the "flow as cooling" option. config_Changed takes it off again
			// for polyvalent units or when cooling is hidden.
			Heating.AddFlowAsCooling();
			this.control_container.Controls.Add(Heating);
			Recovery.Preset = BasicAWbox.Presets.PartialRecovery;
			Recovery.Dock = DockStyle.Top;
			Recovery.HidePartload = true;
			Recovery.OutCapacity.Visible = false;
			this.control_container.Controls.Add(Recovery);
			// With Dock = Top the last control in z-order is laid out first. BringToFront in this
			// order leaves the boxes at the front of the collection. They therefore stack below
			// the designer rows, from top to bottom Cooling, FreeCooling, Heating, Recovery.
			Cooling.BringToFront();
			FreeCooling.BringToFront();
			Heating.BringToFront();
			Recovery.BringToFront();
			// The grid and rows start in International units. An Imperial session setting switches
			// to Imperial, and a Customized one switches to Mixed.
			this.mSystem = Generic.MeasureSystems.International;
			if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Imperial) this.mSystem = Generic.MeasureSystems.Imperial;
			if (Settings.MeasureSystem.SystemIndex == Generic.MeasureSystem.Systems.Customized) this.mSystem = Generic.MeasureSystems.Mixed;
			// Converter used for unit symbols and length checks. UpdateMeasureSystem later either
			// calls Set methods on it or swaps in the session's user system.
			this.mSystem_converter = MySession.Current.AppSystem;
			// Index 0 is ethylene and index 1 propylene. UpdateGlycolCombos and SetOperatingData
			// read SelectedIndex == 1 as propylene.
			Glycol.Setup(new string[] { Selection.Glycol_Ethylene, Selection.Glycol_Propylene });
			// now that all BasicRows are in place we can apply resources
			Common.ApplyResourceToControl(ResManagers.Selection, this.control_container);
			// Labels that the resource pass does not cover. The EN14511 caption is built from the
			// rule stored in the session.
			calc_UnitCode.Text = LocMain.UnitCode;
			compliantWithEN14511.Caption = string.Format(Selection.DataDeclaredAs, Common.GetEN14511label(MySession.Current.whichEN14511));
			// The cross-field handlers below are attached only after the base load and the
			// resource pass have run.
			base.OnLoad(e);
			// attach cross-related BasicRows
			Glycol.ItemChanged += this.Glycols_ItemChanged;
			// Every temperature that affects the minimum glycol or a water delta T is routed to
			// BIR_ValueChanged.
			Cooling.LowAirTemperature.ValueChanged += this.BIR_ValueChanged;
			Cooling.AirTemperature.ValueChanged += this.BIR_ValueChanged;
			Cooling.WaterInTemperature.ValueChanged += this.BIR_ValueChanged;
			Cooling.WaterOutTemperature.ValueChanged += this.BIR_ValueChanged;
			Cooling.Glycol.ValueChanged += this.BIR_ValueChanged;
			FreeCooling.AirTemperature.ValueChanged += this.BIR_ValueChanged;
			FreeCooling.WaterInTemperature.ValueChanged += this.BIR_ValueChanged;
			Heating.AirTemperature.ValueChanged += this.BIR_ValueChanged;
			Heating.WaterInTemperature.ValueChanged += this.BIR_ValueChanged;
			Heating.WaterOutTemperature.ValueChanged += this.BIR_ValueChanged;
			Recovery.WaterInTemperature.ValueChanged += this.BIR_ValueChanged;
			Recovery.WaterOutTemperature.ValueChanged += this.BIR_ValueChanged;
			// create an instance of the calculator
			Assembly myAssembly = typeof(Generic).Assembly;
			// Placeholder calculator, the _Empty type from the same assembly as Generic. It lets
			// uCalc hold an object before UpdateCode replaces it with the calculator for the
			// chosen code.
			this.uCalc = (air_to_water._Base)myAssembly.CreateInstance("Selection.air_to_water._Empty");
			// now that my controls has changed, attach to the event handler.
			calc_UnitModel.ItemChanged += this.UpdateModel;
			// UpdateCode rebuilds the configurator and the calculator every time the code
			// selection changes.
			calc_UnitCode.ItemChanged += this.UpdateCode;
			// fill models list
			calc_UnitModel.Setup(new string[]
			{
				Selection.calc_UnitModel_cool,
				Selection.calc_UnitModel_HeatPump,
				Selection.calc_UnitModel_free,
				Selection.calc_UnitModel_poly
			}, new object[]
			{
				"air_chiller",
				"air_heatpump",
				"air_freecooling",
				"air_multifunction"
			});
			// and refresh environment on the left so that plimary data are appropriate for the current class
			Cooling.Visible = true;
			// Only the cooling box is visible at start. UpdateModel sets FreeCooling and Heating
			// for the chosen family, and config_Changed decides Recovery.
			FreeCooling.Visible = false;
			Heating.Visible = false;
			Recovery.Visible = false;
			// Results default to the session's EN14511 rule. SetOperatingData falls back to
			// CalculationRules.Compliant when this toggle is off.
			compliantWithEN14511.Checked = true;
			// Ethylene is selected first, and the glycol values are recomputed from it.
			Glycol.SelectedIndex = 0;
			// bWorker initialization
			this.bWorker.WorkerReportsProgress = true;
			this.bWorker.WorkerSupportsCancellation = true;
			this.bWorker.DoWork += new DoWorkEventHandler(this.bWorker_DoWork);
			this.bWorker.ProgressChanged += new ProgressChangedEventHandler(this.bWorker_ProgressChanged);
			this.bWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bWorker_RunWorkerCompleted);
			// Without a preloaded unit the page waits for the user's own model and code choice.
			if (this.preLoadedUnit == null) return;
			// The model is looked up from the unit code's subtype. Selecting it refills
			// calc_UnitCode, so the code lookup that follows can find the unit's code.
			if (calc_UnitModel.SetByValue(Generic.GetSubType(this.preLoadedUnit.UnitCode)))
			{
				// Setting the code runs UpdateCode, which creates config. The commercial code is
				// then overwritten on that new configurator.
				if (calc_UnitCode.SetByValue(this.preLoadedUnit.UnitCode))
				{
					// build a minimum config.CommercialCode from the unit data
					this.config.CommercialCode = this.preLoadedUnit.CommercialCode;
					// fill in my controls
					Cooling.AirTemperature.InputValue = this.preLoadedUnit.Results.Cooling.AirExchanger.DryTemperature;
					// Inputs are copied from the preloaded results. Flow and glycol go through the
					// same fields that SetOperatingData writes back.
					Cooling.WaterOutTemperature.InputValue = this.preLoadedUnit.Results.Cooling.WaterExchanger.OutletTemperature;
					Cooling.WaterFlow.InputValue = this.preLoadedUnit.Results.Cooling.WaterExchanger.Flow_no_glycol;
					Cooling.Glycol.InputValue = this.preLoadedUnit.Results.Cooling.WaterExchanger.Glycol;
					Cooling.Fouling.InputValue = this.preLoadedUnit.Results.Cooling.WaterExchanger.Fouling;
					// HeightASL is stored in meters. For a non-metric length system it is shown in
					// feet, e.g. 300 m is shown as about 984 ft.
					if (this.mSystem_converter.IsMetricLength()) Cooling.HeightASL.InputValue = this.preLoadedUnit.Results.HeightASL;
					else Cooling.HeightASL.InputValue = Generic.ConvertTo(this.preLoadedUnit.Results.HeightASL, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot).FullValue;
					// LowAirTemperature is one of the two sources of the minimum glycol in
					// UpdateGlycolCombos.
					Cooling.LowAirTemperature.InputValue = this.preLoadedUnit.Results.LowAirTemperature;
					// Visibility was set by UpdateModel for the selected family, so only sections
					// that apply to this model are filled.
					if (FreeCooling.Visible) FreeCooling.AirTemperature.InputValue = this.preLoadedUnit.Results.FreeCooling.AirExchanger.DryTemperature;
					// Heating values are copied only for heat-pump families.
					if (Heating.Visible)
					{
						Heating.AirTemperature.InputValue = this.preLoadedUnit.Results.Heating.AirExchanger.DryTemperature;
						Heating.WaterOutTemperature.InputValue = this.preLoadedUnit.Results.Heating.WaterExchanger.OutletTemperature;
						Heating.WaterFlow.InputValue = this.preLoadedUnit.Results.Heating.WaterExchanger.Flow_no_glycol;
						Heating.Glycol.InputValue = this.preLoadedUnit.Results.Heating.WaterExchanger.Glycol;
						Heating.Fouling.InputValue = this.preLoadedUnit.Results.Heating.WaterExchanger.Fouling;
					}
					// Recovery is visible only when config_Changed found a recovery option on the
					// configuration just created.
					if (Recovery.Visible)
					{
						Recovery.AirTemperature.InputValue = this.preLoadedUnit.Results.Recovery.AirExchanger.DryTemperature;
						Recovery.WaterOutTemperature.InputValue = this.preLoadedUnit.Results.Recovery.WaterExchanger.OutletTemperature;
						Recovery.WaterFlow.InputValue = this.preLoadedUnit.Results.Recovery.WaterExchanger.Flow_no_glycol;
						Recovery.Glycol.InputValue = this.preLoadedUnit.Results.Recovery.WaterExchanger.Glycol;
					}
				}
			}
		}
		// private methods
		private void FillUpData(string unitCode)
		{
			// Sets default values and limits for every input of the unit code. The fouling range
			// is 0 to 0.0002 unless one of the two certification tags is present. If both are
			// present, the second check wins because it runs last.
			string[] certifications = Generic.GetUnitCertifications(unitCode);
			double minFouling = 0; double maxFouling = 0.0002;
			if (Generic.CheckCertification(certifications, "AHRI-air-550"))
			{
				minFouling = 0.0000176110194; maxFouling = 0.00017611;
			}
			if (Generic.CheckCertification(certifications, "AHRI-air-551"))
			{
				minFouling = 0.000018; maxFouling = 0.00018;
			}
			// Plant drops starts at 0 with only a lower limit of 0. The Calculate button rejects a
			// zero value, so the user must enter one.
			PlantDrops.Setup(0, 0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterPressureDrops));
			// Each new unit code clears the tank choice. UpdateCode then hides the toggle when the
			// configuration has no tank plumbing.
			WaterTank.Checked = false;
			// Required fan pressure starts at 0 with no limits. config_Changed decides whether it
			// is shown and clamps it for some codes.
			RequiredPressure.Setup(0, null, null, Common.GetMemberName(() => Generic.AldenexSystem.AirEffectivePressure));
			// Setup takes (value, minimum, maximum, unit), here the defaults and limits published
			// by the calculator of the current code.
			Cooling.AirTemperature.Setup(this.uCalc.COOLING_AIR, this.uCalc.COOLING_AIR_MIN, this.uCalc.COOLING_AIR_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
			Cooling.WaterInTemperature.Setup(this.uCalc.COOLING_WATER_IN, this.uCalc.COOLING_WATER_IN_MIN, this.uCalc.COOLING_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Cooling.WaterOutTemperature.Setup(this.uCalc.COOLING_WATER_OUT, this.uCalc.COOLING_WATER_OUT_MIN, this.uCalc.COOLING_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			// Water flow starts at 0 with no upper limit. The note marks the value as
			// glycol-mixture flow.
			Cooling.WaterFlow.Setup(0,0,null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
			Cooling.WaterFlow.TextNote = Selection.GlycoledWaterFlow;
			// Glycol percentage may range from 0 to 55. UpdateGlycolCombos raises it to the
			// minimum for the current temperatures.
			Cooling.Glycol.Setup(0, 0, 55, Common.Usymb[(int)Common.ForceUnits.Percentage]);
			// Fouling starts at the minimum of the range chosen above.
			Cooling.Fouling.Setup(minFouling, 0, maxFouling, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
			// Altitude limit is 2000 m or 6561 ft, depending on the session's length system.
			if (MySession.Current.AppSystem.IsMetricLength()) Cooling.HeightASL.Setup(0, 0, 2000, Common.Usymb[(int)Common.ForceUnits.m]);
			else Cooling.HeightASL.Setup(0, 0, 6561, Common.Usymb[(int)Common.ForceUnits.foot]);
			// Lowest ambient air defaults to 5 and ranges from -40 to 5. This value drives the
			// air-based minimum glycol.
			Cooling.LowAirTemperature.Setup(5.0, -40, 5.0, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
			// free Cooling
			FreeCooling.AirTemperature.Setup(this.uCalc.FREECOOLING_AIR, this.uCalc.FREECOOLING_AIR_MIN, this.uCalc.FREECOOLING_AIR_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
			// heating
			Heating.AirTemperature.Setup(this.uCalc.HEATING_AIR, this.uCalc.HEATING_AIR_MIN, this.uCalc.HEATING_AIR_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
			// Wet-bulb limits come from the dry-bulb defaults and limits through
			// Generic.CalculateWetAirTemperature, so both rows share one source.
			Heating.AirTemperatureWB.Setup(Generic.CalculateWetAirTemperature(this.uCalc.HEATING_AIR), Generic.CalculateWetAirTemperature(this.uCalc.HEATING_AIR_MIN), Generic.CalculateWetAirTemperature(this.uCalc.HEATING_AIR_MAX), Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
			Heating.WaterInTemperature.Setup(this.uCalc.HEATING_WATER_IN, this.uCalc.HEATING_WATER_IN_MIN, this.uCalc.HEATING_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Heating.WaterOutTemperature.Setup(this.uCalc.HEATING_WATER_OUT, this.uCalc.HEATING_WATER_OUT_MIN, this.uCalc.HEATING_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Heating.WaterFlow.Setup(0,0,null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
			Heating.WaterFlow.TextNote = Selection.GlycoledWaterFlow;
			Heating.Glycol.Setup(0, 0, 55, Common.Usymb[(int)Common.ForceUnits.Percentage]);
			Heating.Fouling.Setup(minFouling, 0, maxFouling, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
			// recovery
			Recovery.AirTemperature.Setup(this.uCalc.HEATING_AIR, this.uCalc.HEATING_AIR_MIN, this.uCalc.HEATING_AIR_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
			Recovery.WaterInTemperature.Setup(this.uCalc.RECOVERY_WATER_IN, this.uCalc.RECOVERY_WATER_IN_MIN, this.uCalc.RECOVERY_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Recovery.WaterOutTemperature.Setup(this.uCalc.RECOVERY_WATER_OUT, this.uCalc.RECOVERY_WATER_OUT_MIN, this.uCalc.RECOVERY_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
			Recovery.WaterFlow.Setup(0, 0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
			Recovery.WaterFlow.TextNote = Selection.GlycoledWaterFlow;
			Recovery.Glycol.Setup(0, 0, 55, Common.Usymb[(int)Common.ForceUnits.Percentage]);
			Recovery.Fouling.Setup(minFouling, 0, maxFouling, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
		}
		// model / certification selecting
		private void UpdateModel(object sender, BasicComboRow.SelectedItem e)
		{
			// Rebuilds the unit-code list for the chosen model family and sets the family flags
			// and box visibility.
			string theModel = calc_UnitModel.SelectedValue.ToString();
			var itemsValue = new List<string>();
			var itemsText = new List<string>();
			// If the catalog query returns no table, the code list, flags and box visibility from
			// the previous model are all kept.
			DataTable dt = Generic.GetCatalogData("UNITLIST_NO-OOP", theModel);
			if (dt == null) return;
			foreach (DataRow dr in dt.Rows) {
				// Only codes that are selectable and have pumps qualify, and any code containing
				// "_UP" is excluded.
				if (Generic.IsSelectable(dr["Code"].ToString()) && Generic.HasPumps(dr["Code"].ToString()) && !dr["Code"].ToString().Contains("_UP")) {
					itemsText.Add(dr["FullName"].ToString());
					itemsValue.Add(dr["Code"].ToString());
				}
			}
			// The flags follow the model value set in OnLoad, e.g. "air_heatpump" sets isHeatPump.
			// FillResultsGrid reads isFreeCooling and isHeatPump to choose its column groups.
			this.isFreeCooling = theModel == "air_freecooling";
			this.isHeatPump = theModel == "air_heatpump";
			// This value is short-lived: config_Changed clears isPolyvalent again and sets it only
			// for certain unit codes.
			this.isPolyvalent = theModel == "air_multifunction";
			Cooling.Visible = true;
			FreeCooling.Visible = this.isFreeCooling;
			// Recovery visibility is left untouched here; config_Changed derives it from the
			// configuration options.
			Heating.Visible = this.isHeatPump;
			// and update combo
			calc_UnitCode.Setup(itemsText.ToArray(), itemsValue.ToArray());
		}
		private void UpdateCode(object sender, BasicComboRow.SelectedItem e)
		{
			// A new ConfigBuilder replaces the old one. The old one is disposed after its panel is
			// cleared, so only one configurator is ever hosted or subscribed.
			string theCode = calc_UnitCode.SelectedValue.ToString();
			panel_configurator.Controls.Clear();
			if (this.config != null)
				this.config.Dispose();
			this.config = new ConfigBuilder(theCode);
			this.config.Dock = DockStyle.Top;
			// With BindToMatches off, the configurator stays in its normal state.
			// UpdateBasicInputRows switches it on only around calculator option updates.
			this.config.BindToMatches = false;
			// The hydronic kit is hidden in the configurator because GetUnitList iterates every
			// plumbing option itself.
			this.config.ShowHydronicKit = false;
			this.config.OptionChanged += this.config_Changed;
			panel_configurator.Controls.Add(config);
			// create an instance of the calculator
			Assembly myAssembly = typeof(Generic).Assembly;
			// The calculator type name is the code without its twin suffix, under
			// "Selection.air_to_water.". If no such type exists, CreateInstance returns null and
			// the Init call on the next line throws a NullReferenceException.
			this.uCalc = (air_to_water._Base)myAssembly.CreateInstance(@"Selection.air_to_water." + ConfigHelpers.RemoveTwinSuffix(theCode));
			// Init takes the full code and the commercial code, so twin variants share a
			// calculator type but are initialised separately.
			this.uCalc.Init(theCode, Generic.eSelectionType.SelectionByCapacity, this.config.CommercialCode);
			// hide the glycol on free-cooling units
			Glycol.Visible = (this.uCalc.UnitInfo.Type != UnitInfos.Types.Free);
			// update environment on the left
			this.FillUpData(theCode);
			// now, update my controls with values from the configurator
			config_Changed(null, new ConfigBuilder.OptionArgs());
			// config_Changed runs once by hand so the new code's flags, recovery box and clamped
			// ranges apply before the user changes any option. WaterTank is shown only if some
			// plumbing option counts as a tank in hasWaterTank. Hidden means unchecked, so
			// GetUnitList keeps the non-tank variants.
			WaterTank.Visible = hasWaterTank();
			if (!WaterTank.Visible) WaterTank.Checked = false;
			// Chooses calculation method index 2, which SetOperatingData maps to the explicit
			// delta T. The inlet is then derived from the outlet, e.g. outlet 45 with
			// HEATING_WATER_DT 5 gives inlet 40.
			if (this.hasAHRIHeatingValues)
			{
				Heating.CalculationMethod.SelectedIndex = 2;
				Heating.WaterInTemperature.InputValue = Heating.WaterOutTemperature.InputValue - this.uCalc.HEATING_WATER_DT;
			}
		}
		// change in configuration
		void config_Changed(object sender, ConfigBuilder.OptionArgs e)
		{
			// Runs on every configurator option change and once from UpdateCode. Flags are
			// recomputed from scratch each time, so nothing from the previous option set carries
			// over.
			this.hasElectronicValve = config.IsValue("application", "X") | config.IsValue("application", "Z");
			this.hasPartialRecovery = config.IsValue("heat_recovery", "D");
			this.hasTotalRecovery = config.IsValue("heat_recovery", "T");
			this.showRequiredPressure = false;
			this.isPolyvalent = false;
			// The EN14511 toggle starts disabled for free-cooling families. SRA_HP and SRP_HP also
			// disable it below.
			this.disableEN14511 = this.isFreeCooling;
			this.hasAHRIHeatingValues = false;
			// The recovery box preset follows the heat_recovery option: D gives partial and T
			// gives total.
			if (this.hasPartialRecovery) Recovery.Preset = BasicAWbox.Presets.PartialRecovery;
			if (this.hasTotalRecovery) Recovery.Preset = BasicAWbox.Presets.TotalRecovery;
			// Rows that BIR_ValueChanged re-clamps on every temperature edit. Only the codes that
			// assign an array below use this.
			this.updateOnChange = null;
			// special settings (for non-conventional heat recovery, electronic valve, etc.) should go here
			string code = ConfigHelpers.RemoveTwinSuffix(config.UnitCode);
			// Per-code rules. Most cases choose which input rows are clamped to what the
			// calculator allows for the current commercial code. Codes not listed keep the
			// defaults set above and get no clamping.
			switch (code)
			{
				// Only the cooling outlet is restricted for these codes.
				case "ANK_1812_HP":
				case "ANL_1811_CO":
				case "ANL_1811_HP":
				case "ANL_1903_CO":
				case "ANL_1903_HP":
					this.UpdateBasicInputRows(Cooling.WaterOutTemperature);
					break;
				case "ANKI_1603_HP":
					this.UpdateBasicInputRows(Heating.AirTemperature, Heating.WaterOutTemperature);
					break;
				case "ANKI_1903_60HZ_HP":
					// For this code the extra step runs only when the "size" option changed.
					if (e.FiredKey == "size")
					{
						// Throwaway item. UpdateOptions fills its value, which is then used as the
						// heating water delta T for the new size.
						control_item dc = new control_item();
						this.uCalc.UpdateOptions(config.CommercialCode, new List<control_item> { dc });
						// When the calculation method is index 1 (water flow), the inlet is left as
						// the user entered it.
						if (Heating.CalculationMethod.SelectedIndex != 1)
						{
							// Example: outlet 45 with a returned value of 5 gives inlet 40.
							Heating.WaterInTemperature.InputValue = Heating.WaterOutTemperature.InputValue - dc.value;
						}
					}
					break;
				// Cooling air and outlet are clamped together for these codes.
				case "ANL_1812_CO":
				case "ANL_2205_CO":
				case "ANL_1812_HP":
				case "ANL_1910_HP":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "ANLI_HP":
					this.UpdateBasicInputRows(Cooling.WaterOutTemperature, Heating.AirTemperature, Heating.WaterOutTemperature);
					break;
				case "BNS_60HZ_CO":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "BRB_1504_60HZ_CO":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "BRB_1504_60HZ_HP":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature, Recovery.WaterOutTemperature);
					break;
				case "BRL_60HZ_CO":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "BRL_60HZ_HP":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);
					break;
				case "BRP_60HZ_PO":
					// For this code, partial recovery comes from application option "2" instead of
					// heat_recovery. The Recovery box and the polyvalent layout below follow from
					// it.
					this.isPolyvalent = true;
					hasPartialRecovery = config.IsValue("application", "2");
					break;
				case "BSG_2012_60HZ_CO":
				case "BSM_1501_60HZ_CO":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "BSM_2607_60HZ_CO":
					// The preset is forced to total recovery. The box is still shown only when one
					// of the recovery flags is set.
					this.Recovery.Preset = BasicAWbox.Presets.TotalRecovery;
					break;
				case "BSM_2607_60HZ_FC":
					this.UpdateBasicInputRows(Cooling.AirTemperature);
					break;
				case "BSMI_1707_60HZ_CO":
				case "BSMI_1707_60HZ_FC":
					this.UpdateBasicInputRows(Cooling.AirTemperature);
					break;
				case "CL_CO":
				case "CL_HP":
					// These codes show the required fan pressure. It is clamped along with the
					// cooling outlet, and SetOperatingData passes it on only while the row is
					// visible.
					this.showRequiredPressure = true;
					this.UpdateBasicInputRows(RequiredPressure, Cooling.WaterOutTemperature);
					break;
				case "NLC_1508_CO":
				case "NLC_1707_60HZ_CO":
					this.showRequiredPressure = true;
					this.UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature);
					// Also registered for BIR_ValueChanged, so later edits to these temperatures
					// clamp all three rows again.
					this.updateOnChange = new BasicInputRow[] { RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature };
					break;
				case "NLC_1503_HP":
				case "NLC_1707_60HZ_HP":
					this.showRequiredPressure = true;
					this.UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);
					this.updateOnChange = new BasicInputRow[] { RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature };
					break;
				case "NRB_1803_CO":
				case "NRB_2205S_CO":
				case "NRB_2502S_60HZ_CO":
				case "NRG_2002_CO":
				case "NRG_2205S_CO":
				case "NRGI_2002_CO":
				case "NRGI_2205_CO":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Recovery.WaterOutTemperature);
					break;
				case "NRG_2101_FC":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "NRB_1411_CO":
				case "NRB_2205L_CO":
				case "NRB_1704_ST_CO":
				case "NRB_2205_ST_CO":
				case "NRB_1811_60HZ_CO":
				case "NRG_2106_CO":
				case "NRG_2205L_CO":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Recovery.WaterOutTemperature);
					break;
				case "NRB_1704_FC":
				case "NRB_1705_GF":
				case "NRB_1811_60HZ_FC":
				case "NRG_2307_FC":
				case "NRG_2307_GF":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "NRB_1809_HP":
				case "NRB_2412S_60HZ_HP":
				case "NRB_1412_HP":
				case "NRB_1704_ST_HP":
				case "NRB_1811_60HZ_HP":
				case "NRG_2002_HP":
				case "NRG_2109_HP":
				case "NRG_2607_HP":
				case "NRGI_2002_HP":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);
					break;
				case "NRC_CO":
				case "NRC_HP":
					this.showRequiredPressure = true;
					this.UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "NRK_1507_HP":
				case "NRK_1706_60HZ_HP":
					// These codes set no limits when options change; clamping happens only as the
					// listed rows are edited.
					this.updateOnChange = new BasicInputRow[] { Recovery.WaterOutTemperature, Cooling.AirTemperature };
					break;
				case "NRL_CO":
				case "NRL_60HZ_CO":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Recovery.WaterOutTemperature);
					break;
				case "NRL_HP":
				case "NRL_60HZ_HP":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.WaterOutTemperature);
					break;
				case "NRL_FC":
				case "NRL_GF":
				case "NRL_60HZ_FC":
					this.UpdateBasicInputRows(Cooling.WaterOutTemperature);
					break;
				case "NRP_PO":
				case "NRP_60HZ_PO":
					// Same rule as for BRP_60HZ_PO: polyvalent, with partial recovery read from
					// application option "2".
					this.isPolyvalent = true;
					hasPartialRecovery = config.IsValue("application", "2");
					break;
				case "NPG_2303_PO":
				case "NRP_1907_PO":
				case "NRP_1907_ST_PO":
					// As above, plus a clamp on the cooling air temperature.
					this.isPolyvalent = true;
					hasPartialRecovery = config.IsValue("application", "2");
					this.UpdateBasicInputRows(Cooling.AirTemperature);
					break;
				case "NRV_1605_CO":
				case "NRV_2205_CO":
				case "NRV_1605_FC":
					this.UpdateBasicInputRows(Cooling.AirTemperature);
					break;
				case "NS_CO":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "NS_HP":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Heating.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "NS_FC":
				case "NS_GF":
					this.UpdateBasicInputRows(Cooling.AirTemperature, FreeCooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "NSG_1609_CO":
				case "NSG_2205_CO":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Recovery.WaterOutTemperature);
					break;
				case "NSM_1407_CO":
				case "NSM_2205_CO":
				case "NSM_2610_CO":
				case "NSM_1505_FC":
				case "NSM_1505_GF":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "NSMI_1603_CO":
				case "NSMI_2610_CO":
				case "NSMI_1603_FC":
					this.UpdateBasicInputRows(Cooling.AirTemperature);
					break;
				case "NSMJ_2506_CO":
				case "NSMJ_2506_FC":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "NYB_1511_60HZ_CO":
                        // A fan_group change resets the required pressure to 0 with no limits
                        // before the calculator clamps it. The row is then shown only when
                        // fan_group is M.
                        if (e.FiredKey == "fan_group")
                        {
                            this.RequiredPressure.Setup(0, null, null);
                        }
                        this.UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature, Cooling.WaterOutTemperature);
                        this.showRequiredPressure = config.IsValue("fan_group", "M");
				break;
			// Same fan_group handling for the free-cooling variant, clamping only the pressure and
			// the cooling air.
			case "NYB_1511_60HZ_FC":
				if (e.FiredKey == "fan_group")
				{
					this.RequiredPressure.Setup(0, null, null);
				}
				this.UpdateBasicInputRows(RequiredPressure, Cooling.AirTemperature);
				this.showRequiredPressure = config.IsValue("fan_group", "M");
				break;
			// For these codes only the required pressure is clamped.
			case "NYBI_2104_60HZ_CO":
			case "NYBI_2104_60HZ_FC":
				if (e.FiredKey == "fan_group")
				{
					this.RequiredPressure.Setup(0, null, null);
				}
				this.UpdateBasicInputRows(RequiredPressure);
				this.showRequiredPressure = config.IsValue("fan_group", "M");
				break;
			case "NYG_2308_60HZ_CO":
				case "NYG_2308_60HZ_FC":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "NYG_2307_60HZ_HP":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.AirTemperature);
					break;
				case "NYGM_2310_60HZ_CO":
				case "NYGM_2310_60HZ_FC":
					this.UpdateBasicInputRows(Cooling.WaterOutTemperature);
					break;
				case "NYGM_2310_60HZ_HP":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature, Heating.AirTemperature, Heating.WaterOutTemperature);
					break;
				case "NYP_2307_60HZ_PO":
					// Polyvalent without a recovery assignment. hasPartialRecovery therefore keeps
					// its heat_recovery value, which decides below whether heating glycol is
					// editable.
					this.isPolyvalent = true;
					this.UpdateBasicInputRows(Cooling.AirTemperature, Heating.AirTemperature);
					break;
				case "PRG_2406_HP":
					this.UpdateBasicInputRows(Cooling.WaterOutTemperature, Heating.AirTemperature);
					break;
				case "PRGI_2605_HP":
					this.UpdateBasicInputRows(Cooling.WaterOutTemperature);
					break;
				case "PRM_2402_HP":
					this.UpdateBasicInputRows(Cooling.WaterOutTemperature);
					break;
				case "SRA_HP":
				case "SRP_HP":
					// These codes always calculate without the EN14511 rule. Heating inlet and
					// outlet edits re-clamp both rows through updateOnChange.
					this.disableEN14511 = true;
					this.UpdateBasicInputRows(Heating.WaterInTemperature);
					this.updateOnChange = new BasicInputRow[] { Heating.WaterInTemperature, Heating.WaterOutTemperature };
					break;
				case "TBA_1903_CO":
				case "TBA_1904_FC":
				case "TBG_1904_CO":
				case "TBG_1904_FC":
				case "TBA_2507_CO":
				case "TBA_2507_FC":
				case "TBG_2507_CO":
				case "TBG_2507_FC":
				case "TBA_2412_60HZ_CO":
				case "TBA_2501_60HZ_FC":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
				case "TXA_2608_CO":
					this.UpdateBasicInputRows(Cooling.AirTemperature, Cooling.WaterOutTemperature);
					break;
			}
			// Applied after the switch so that both the family default and the per-code overrides
			// count.
			Common.EnableToggle(compliantWithEN14511, !disableEN14511);
			// Recovery is shown for either recovery flag. FillResultsGrid and SetOperatingData
			// both read this visibility.
			Recovery.Visible = hasPartialRecovery | hasTotalRecovery;
			// Hidden pressure means SetOperatingData sends 0 as requested fan pressure.
			RequiredPressure.Visible = this.showRequiredPressure;
			// With no cooling side there is no cooling flow to reuse, so the heating box drops
			// that option.
			if (Heating.Visible && !Cooling.Visible) Heating.RemoveFlowAsCooling();
			// Polyvalent layout: the recovery box becomes the DHW side and shows its air
			// temperature. Heating glycol is editable only with partial recovery; otherwise it
			// copies the cooling glycol.
			if (isPolyvalent) {
				Heating.RemoveFlowAsCooling();
				Recovery.title.Text = Selection.DHWside;
				Recovery.AirTemperature.Visible = true;
				Heating.Glycol.Enabled = hasPartialRecovery;
				if (!hasPartialRecovery) Heating.Glycol.InputValue = Cooling.Glycol.InputValue;
			}
		}
		/// <summary>
		/// Clamps the given rows to limits that the calculator derives for the current commercial
		/// code. Each row's value, minimum and maximum goes into a control_item at the same index.
		/// UpdateOptions may change them, and the results are written back to the row at that
		/// index, so order must match. Every row passed must have a value, because InputValue.Value
		/// throws when it is null.
		/// </summary>
		private void UpdateBasicInputRows(params BasicInputRow[] args)
		{
			var filterData = new List<control_item>();
			for (int i = 0; i < args.Length; i++)
			{
				filterData.Add(new control_item { value = args[i].InputValue.Value, minimum_value = args[i].MinimumValue, maximum_value = args[i].MaximumValue });
			}
			// BindToMatches is on only for the UpdateOptions call and is switched off right after,
			// so the configurator is back in its normal state afterwards.
			this.config.BindToMatches = true;
			this.uCalc.UpdateOptions(this.config.CommercialCode, filterData);
			this.config.BindToMatches = false;
			// The rows take the values, minimums and maximums returned by the calculator.
			for (int i = 0; i < filterData.Count; i++)
			{
				args[i].Setup(filterData[i].value, filterData[i].minimum_value, filterData[i].maximum_value);
			}
		}
		/// <summary>
		/// Serves both this page and the result page built in RunWorkerCompleted. SaveToDisk
		/// arrives only from the result page, with sender being that page's control.
		/// </summary>
		private void BottomButtons_Click(object sender, ButtonsArgs e)
		{
			// Measure-system switch: e.Data carries the target system. Choosing the one already in
			// use does nothing, and any other choice updates the converter and every row.
			if (e.FiredButton == BottomButtons.ChangeMeasureSystem)
			{
				e.handled = true;
				if (e.Data != null)
				{	// turn to the target measure system
					// These three checks together amount to "target equals current" for
					// International, Imperial and Mixed. Any other target is applied.
					if (this.mSystem == Generic.MeasureSystems.International && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.International) return;
					if (this.mSystem == Generic.MeasureSystems.Imperial && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.Imperial) return;
					if (this.mSystem == Generic.MeasureSystems.Mixed && (Generic.MeasureSystems)e.Data == Generic.MeasureSystems.Mixed) return;
					this.mSystem = (Generic.MeasureSystems)e.Data;
					this.UpdateMeasureSystem();
				}
				return;
			}
			//
			if (e.FiredButton == BottomButtons.SaveToDisk)
			{
				e.handled = true;
				DocTable dt = null;
				DocDoc theDoc = new DocDoc();
				// Walks up from the sender to its BackPanel and takes the first BasicGrid in its
				// data container.
				var backPanel = Common.FindControl<BackPanel>(sender); if (backPanel == null) return; // find the grid
				var rGrid = backPanel.data_container.Controls.OfType<BasicGrid>().FirstOrDefault();
				if (rGrid != null) {
					dt = rGrid.ToTable();
					// A grid with no rows is reported as an empty list and nothing is written.
					if (dt.Rows.Count == 0) {	// empty list
						MessageBox.Show(this.FindForm(), LocMain.Cloud_EmptyList, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					FolderBrowserDialog fb = new FolderBrowserDialog();
					if (fb.ShowDialog() == DialogResult.OK) {
						// The file name joins the unit name with the part of the model value after
						// its first underscore, e.g. "air_heatpump" gives "heatpump".
						string defaultName = string.Format("ALDENEX_ByPump_{0}_{1}.xlsx", this.config.UnitName, calc_UnitModel.SelectedValue.ToString().Split('_')[1]);
						string destinationFile = Path.Combine(fb.SelectedPath, defaultName);
						theDoc.Add(dt);
						// SaveXLS returns whether the write succeeded, and the user gets the
						// matching message.
						if (Common.SaveXLS(Path.ChangeExtension(destinationFile, "xlsx"), this.Title, theDoc))
							MessageBox.Show(this.FindForm(), LocMain.CapacityCycler_SaveCompleted, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.None);
						else
							MessageBox.Show(this.FindForm(), LocMain.CapacityCycler_SaveError, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				return;
			}
			//
			if (e.FiredButton != BottomButtons.Calculate) return;
			// SuperUser mode skips validation. Otherwise any visible box or row in error blocks
			// the calculation.
			if (!this.BottomButtonState(BottomButtons.SuperUser)) {
				if (this.control_container.Controls.OfType<BasicAWbox>().Count(o => o.HasError() && o.Visible) > 0 || this.control_container.Controls.OfType<BasicInputRow>().Count(o => o.HasError && o.Visible) > 0) {
					MessageBox.Show(this.FindForm(), LocMain.Selection_MaskErrors, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}
			// Marked handled only once validation has passed.
			e.handled = true;
			// A plant drop of 0 is refused, because the pressure filter and the grid deviation
			// columns both build on it.
			if (PlantDrops.InputValue.Value == 0d) {
				MessageBox.Show(this, Selection.PlantDrops_NotZero, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// A second Calculate click while the worker runs is ignored. The progress form is
			// modal, so this method returns only after the form is closed by completion or cancel.
			if (!this.bWorker.IsBusy) {
				this.pBar = new ProgressBarForm();
				this.pBar.Canceled += this.cancelAsyncButton_Click;
				this.pBar.ShowIndexes = true;
				this.bWorker.RunWorkerAsync();
				this.pBar.ShowDialog(this);
			}
		}
		private void cancelAsyncButton_Click(object sender, EventArgs e)
		{
			// CancelAsync only raises CancellationPending. DoWork polls it between units, so the
			// unit being computed is finished first.
			if (this.bWorker.WorkerSupportsCancellation) {
				//	Cancels the backgroundworker which will result in the RunWorkerCompleted
				//	Event being fired BEFORE the process has finished.
				this.bWorker.CancelAsync();
				// The dialog closes at once, which returns control to BottomButtons_Click.
				// RunWorkerCompleted closes the same form again later.
				this.pBar.Close();
			}
		}
		/// <summary>
		/// Runs on the worker thread in three phases: build the candidate list, compute each
		/// candidate, then filter by pressure. All control access goes through Invoke to the UI
		/// thread.
		/// </summary>
		private void bWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			bool ok = true;
			double pDrops = 0.0;
			bool tankWanted = false;
			Assembly myAssembly = typeof(Generic).Assembly;
			this.Invoke(new MethodInvoker(() => {
				this.pBar.Value = 0;
				// The first phase counts hydronic kit options minus one. The counter is reset when
				// the list is built.
				this.pBar.Maximum = this.config.GetHydronicKitCount("plumbing") - 1;
				this.pBar.ShowIndexes = false;
				this.pBar.Message = LocMain.SelectionCalc_phase1;
			}));
			if (this.bWorker.CancellationPending) {
				e.Cancel = true;
				return;
			}
			// The list is rebuilt each run. GridItem_CellDoubleClick and the grid's hidden index
			// column index into this same list.
			this.UnitList.Clear();
			// GetUnitList reads controls, so it runs on the UI thread. The worker waits for it to
			// finish before continuing.
			this.Invoke(new MethodInvoker(() => {
				pDrops = this.PlantDrops.InputValue.Value;
				tankWanted = this.WaterTank.Checked;
				GetUnitList();
			}));
			this.Invoke(new MethodInvoker(() => {
				this.pBar.Value = 0;
				this.pBar.Maximum = this.UnitList.Count;
				this.pBar.ShowIndexes = true;
				this.pBar.Message = LocMain.SelectionCalc_phase2;
			}));
			// Each candidate gets its own calculator for its own code and commercial code,
			// separate from uCalc on the page. The mode is set to CALCOLA_PORTATA_ACQUA.
			for (int i = 0; i < this.UnitList.Count; i++)
			{
				// first, filter by commercialCode:
				air_to_water._Base uCalc = (air_to_water._Base)myAssembly.CreateInstance("Selection.air_to_water." + ConfigHelpers.RemoveTwinSuffix(this.UnitList[i].UnitCode));
				uCalc.Init(this.UnitList[i].UnitCode, Generic.eSelectionType.SelectionByCapacity, this.UnitList[i].CommercialCode);
				uCalc.CalculationMode = SelectionCalculationMode.CALCOLA_PORTATA_ACQUA;
				// user break
				if (this.bWorker.CancellationPending) {
					e.Cancel = true;
					return;
				}
				// yields a report
				this.bWorker.ReportProgress(i);
				sAWchiller tmpData = UnitList[i];
				// A unit whose calculation fails is set to null instead of removed, so the loop
				// indexes stay valid. The next phase removes the nulls.
				if (uCalc.GetUnitData(ref tmpData, true) == false)
				{
					this.UnitList[i] = null;
				}
			}
			this.Invoke(new MethodInvoker(() => {
				this.pBar.Value = 0;
				this.pBar.Maximum = this.UnitList.Count;
				this.pBar.ShowIndexes = false;
				this.pBar.Message = LocMain.SelectionCalc_phase3;
			}));
			// Units must keep at least 90% of the plant drop as available pressure. Example: plant
			// 100 kPa gives a threshold of 90, so a unit with 85 is dropped and one with 95 stays.
			double MinResidualPressure = pDrops * 0.9;
			// Walks backwards so removing an item does not shift entries not yet visited.
			for (int i = this.UnitList.Count - 1; i > -1; i--)
			{
				// user break
				if (this.bWorker.CancellationPending) {
					e.Cancel = true;
					return;
				}
				// yields a report
				this.bWorker.ReportProgress(this.UnitList.Count - i);
				if (UnitList[i] == null)
				{
					this.UnitList.RemoveAt(i);
					continue;
				}
				// further filter, check minimum required pressure
				bool doRemove = false;
				if (this.UnitList[i].Results.Cooling.ToDo) {
					if (this.UnitList[i].Results.Cooling.WaterExchanger.EffectivePressure < MinResidualPressure) doRemove = doRemove || true;
				}
				if (this.UnitList[i].Results.FreeCooling.ToDo) {
					if (this.UnitList[i].Results.FreeCooling.WaterExchanger.EffectivePressure < MinResidualPressure) doRemove = doRemove || true;
				}
				if (this.UnitList[i].Results.Heating.ToDo) {
					if (this.UnitList[i].Results.Heating.WaterExchanger.EffectivePressure < MinResidualPressure) doRemove |= ok;
				}
				if (doRemove) this.UnitList.Remove(this.UnitList[i]);
			}
		}
		private void bWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// One step per report, whatever percentage was passed. ReportProgress is called once
			// per unit in each phase.
			this.pBar.PerformStep();
		}
		private void bWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Runs on the UI thread after DoWork ends, whether it finished, was cancelled or
			// threw.
			BackPanel resultPage = new BackPanel();
			BasicGrid rGrid = new BasicGrid();
			// The dialog is closed first, so every exit path below leaves no modal form open.
			this.pBar.Close();
			// no results, it's canceled
			if (e.Cancelled) return;
			// An exception from DoWork arrives here and is shown as its message.
			if (e.Error != null) {
				MessageBox.Show(this, e.Error.Message, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// no results ;(
			if (this.UnitList.Count == 0) {
				MessageBox.Show(this, Selection.noSelection, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// ok, build a page to fit results
			rGrid.Dock = DockStyle.Fill;
			rGrid.ScrollBars = ScrollBars.Both;
			rGrid.FullRowSelect = true;
			// Double-clicking a row opens the detailed check page for that unit.
			rGrid.CellDoubleClick += this.GridItem_CellDoubleClick;
			resultPage.Title = this.Title;
			resultPage.control_container.Visible = false;
			// The result page forwards its SaveToDisk button to this page's handler, which exports
			// its grid.
			resultPage.ClickedButton += this.BottomButtons_Click;
			resultPage.ShowButtons = BottomButtons.SaveToDisk;
			FillResultsGrid(rGrid);
			// The grid is checked again after filling; an empty grid shows the no-selection
			// message as an error.
			if (rGrid.Rows.Count == 0) {
				MessageBox.Show(this, Selection.noSelection, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The page is shown in this page's parent first. The grid is then added, sized to its
			// columns and focused with nothing selected.
			resultPage.Show(this.Parent);
			resultPage.data_container.Controls.Add(rGrid);
			rGrid.ResizeWidth();
			rGrid.ClearSelection();
			rGrid.Focus();
		}
		private void GridItem_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// RowIndex -1 is the header row.
			if (e.RowIndex < 0) return;
			// Grid rows are sorted by code, so the row position is not the list position. The
			// hidden first column holds the UnitList index written by FillResultsGrid.
			int currRow = Int32.Parse(((BasicGrid)sender).Rows[e.RowIndex].Cells[0].Value.ToString());
			Check_AW cu = new Check_AW(this.UnitList[currRow]);
			this.Cursor = Cursors.WaitCursor;
			cu.Title = Generic.GetUnitFullName(this.UnitList[currRow].UnitCode);
			// The check page is hosted in the TabPage around this panel, with a wait cursor while
			// it is created.
			cu.Show(Common.FindControl<TabPage>(this));
			this.Cursor = Cursors.Default;
		}
		// Glycol combos management
		private void Glycols_ItemChanged(object sender, BasicComboRow.SelectedItem e)
		{
			// A glycol type change re-evaluates the minimum from 0, so both glycol rows drop to
			// the minimum for the new fluid.
			this.UpdateGlycolCombos();
		}
		private void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
		{
			// Called for the temperature and glycol rows wired in OnLoad. The glycol value is
			// first kept at or above the minimum for the current temperatures.
			if (sender == Heating.Glycol) this.UpdateGlycolCombos(Heating.Glycol.InputValue.Value);
			else this.UpdateGlycolCombos(Cooling.Glycol.InputValue.Value);
			// Rows listed by config_Changed for this code are clamped again whenever a watched
			// value changes.
			if (this.updateOnChange != null)
			{
				this.UpdateBasicInputRows(this.updateOnChange);
			}
			// heating inlet wet temperature
			if (Heating.Visible && sender == Heating.AirTemperature) Heating.AirTemperatureWB.InputValue = Calculator.CalculateWetBulbAirTemperature(Heating.AirTemperature.InputValue.Value);
			// delta_T check
			if (sender == Cooling.WaterInTemperature)
			{
				// Cooling needs inlet minus outlet within [COOLING_WATER_DT_MIN,
				// COOLING_WATER_DT_MAX]. Example: outlet 7 with limits 3 and 8 accepts inlets from
				// 10 to 15.
				bool hasError = (Cooling.WaterInTemperature.InputValue < Cooling.WaterOutTemperature.InputValue + this.uCalc.COOLING_WATER_DT_MIN) || (Cooling.WaterInTemperature.InputValue > Cooling.WaterOutTemperature.InputValue + this.uCalc.COOLING_WATER_DT_MAX);
				// If the edited row already shows an error, the result is set on it, which clears
				// a fixed error. Otherwise it is set on the partner row.
				if (Cooling.WaterInTemperature.HasError) Cooling.WaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
				else Cooling.WaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
			}
			if (sender == Cooling.WaterOutTemperature)
			{
				// The same check when the outlet is edited.
				bool hasError = (Cooling.WaterInTemperature.InputValue < Cooling.WaterOutTemperature.InputValue + this.uCalc.COOLING_WATER_DT_MIN) || (Cooling.WaterInTemperature.InputValue > Cooling.WaterOutTemperature.InputValue + this.uCalc.COOLING_WATER_DT_MAX);
				if (Cooling.WaterOutTemperature.HasError) Cooling.WaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
				else Cooling.WaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
			}
			if (sender == Heating.WaterInTemperature)
			{
				// Heating and recovery use outlet minus inlet. Example: outlet 45 with
				// HEATING_WATER_DT_MIN 3 and MAX 10 accepts inlets from 35 to 42.
				bool hasError = (Heating.WaterInTemperature.InputValue < Heating.WaterOutTemperature.InputValue - this.uCalc.HEATING_WATER_DT_MAX) || (Heating.WaterInTemperature.InputValue > Heating.WaterOutTemperature.InputValue - this.uCalc.HEATING_WATER_DT_MIN);
				if (Heating.WaterInTemperature.HasError) Heating.WaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
				else Heating.WaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
			}
			if (sender == Heating.WaterOutTemperature)
			{
				// The same check when the heating outlet is edited, with the error placed as for
				// cooling.
				bool hasError = (Heating.WaterInTemperature.InputValue < Heating.WaterOutTemperature.InputValue - this.uCalc.HEATING_WATER_DT_MAX) || (Heating.WaterInTemperature.InputValue > Heating.WaterOutTemperature.InputValue - this.uCalc.HEATING_WATER_DT_MIN);
				if (Heating.WaterOutTemperature.HasError) Heating.WaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
				else Heating.WaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
			}
			if (sender == Recovery.WaterInTemperature)
			{
				// Recovery uses its own delta T limits, outlet minus inlet.
				bool hasError = (Recovery.WaterInTemperature.InputValue < Recovery.WaterOutTemperature.InputValue - this.uCalc.RECOVERY_WATER_DT_MAX) || (Recovery.WaterInTemperature.InputValue > Recovery.WaterOutTemperature.InputValue - this.uCalc.RECOVERY_WATER_DT_MIN);
				if (Recovery.WaterInTemperature.HasError) Recovery.WaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
				else Recovery.WaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
			}
			if (sender == Recovery.WaterOutTemperature)
			{
				// The same check when the recovery outlet is edited.
				bool hasError = (Recovery.WaterInTemperature.InputValue < Recovery.WaterOutTemperature.InputValue - this.uCalc.RECOVERY_WATER_DT_MAX) || (Recovery.WaterInTemperature.InputValue > Recovery.WaterOutTemperature.InputValue - this.uCalc.RECOVERY_WATER_DT_MIN);
				if (Recovery.WaterOutTemperature.HasError) Recovery.WaterOutTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
				else Recovery.WaterInTemperature.RaiseError(hasError ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None);
			}
		}
		/// <summary>
		/// Sets both glycol rows to newValue, raised if needed to the larger of two minimums. One
		/// minimum comes from the cooling outlet water temperature, the other from the lowest
		/// ambient air temperature, both for the selected fluid. Example: request 10, water minimum
		/// 15, air minimum 20 gives 20. With the default 0, the result is always the minimum.
		/// </summary>
		private void UpdateGlycolCombos(double newValue = 0.0)
		{
			double gCooling = 0.0;
			double gFreeCooling = 0.0;
			var theFluid = Glycol.SelectedIndex == 1 ? glycolData.GlycolType.Propylene : glycolData.GlycolType.Ethylene;
			gCooling = glycolData.GetMinimumGlycolByWater(Cooling.WaterOutTemperature.InputValue.Value, theFluid);
			gFreeCooling = glycolData.GetMinimumGlycolByAir(Cooling.LowAirTemperature.InputValue.Value, theFluid);
			if (newValue < gCooling) newValue = gCooling;
			if (newValue < gFreeCooling) newValue = gFreeCooling;
			Cooling.Glycol.InputValue = newValue;
			Heating.Glycol.InputValue = newValue;
		}
		private void UpdateMeasureSystem()
		{
			// Switches the converter to the chosen system. An unknown value returns before any row
			// is touched.
			switch (this.mSystem)
			{
				// The other cases change the current converter object in place.
				case Generic.MeasureSystems.Aldenex: this.mSystem_converter.SetAldenexSystem(); break;
				// Mixed (the user's system) takes a copy of the user's measure system instead of
				// changing the current one.
				case Generic.MeasureSystems.Mixed: this.mSystem_converter = MySession.Current.UserSystem; break;
				case Generic.MeasureSystems.Imperial: this.mSystem_converter.SetImperialSystem(); break;
				case Generic.MeasureSystems.International: this.mSystem_converter.SetInternationalSystem(); break;
				default: return;
			}
			// Every row then shows values and symbols in the new system. FillResultsGrid uses
			// mSystem_converter for the grid symbols of later results.
			this.PlantDrops.MeasureSystem = this.mSystem;
			this.RequiredPressure.MeasureSystem = this.mSystem;
			Cooling.AirTemperature.MeasureSystem = this.mSystem;
			Cooling.WaterInTemperature.MeasureSystem = this.mSystem;
			Cooling.WaterOutTemperature.MeasureSystem = this.mSystem;
			Cooling.WaterFlow.MeasureSystem = this.mSystem;
			Cooling.Fouling.MeasureSystem = this.mSystem;
			// Altitude is not converted: the entered number is kept and only its limits and unit
			// change, 2000 m or 6561 ft.
			if (this.mSystem_converter.IsMetricLength()) Cooling.HeightASL.Setup(Cooling.HeightASL.InputValue, 0, 2000, Common.Usymb[(int)Common.ForceUnits.m]);
			else Cooling.HeightASL.Setup(Cooling.HeightASL.InputValue, 0, 6561, Common.Usymb[(int)Common.ForceUnits.foot]);
			Cooling.LowAirTemperature.MeasureSystem = this.mSystem;
			FreeCooling.AirTemperature.MeasureSystem = this.mSystem;
			FreeCooling.WaterInTemperature.MeasureSystem = this.mSystem;
			Heating.AirTemperature.MeasureSystem = this.mSystem;
			Heating.AirTemperatureWB.MeasureSystem = this.mSystem;
			Heating.WaterInTemperature.MeasureSystem = this.mSystem;
			Heating.WaterOutTemperature.MeasureSystem = this.mSystem;
			Heating.WaterFlow.MeasureSystem = this.mSystem;
			Heating.Fouling.MeasureSystem = this.mSystem;
			Recovery.AirTemperature.MeasureSystem = this.mSystem;
			Recovery.WaterInTemperature.MeasureSystem = this.mSystem;
			Recovery.WaterOutTemperature.MeasureSystem = this.mSystem;
			Recovery.WaterFlow.MeasureSystem = this.mSystem;
			Recovery.Fouling.MeasureSystem = this.mSystem;
		}
		private void SetOperatingData(sAWchiller unitDS)
		{
			// also performs UI -> sAWchiller
			glycolData.GlycolType glycolType;
			// Matches the combo order set in OnLoad: index 1 is propylene and anything else
			// ethylene.
			if (Glycol.SelectedIndex == 1) glycolType = glycolData.GlycolType.Propylene;
			else glycolType = glycolData.GlycolType.Ethylene;
			// With the toggle on, the session's EN14511 rule applies; otherwise
			// CalculationRules.Compliant.
			if (this.compliantWithEN14511.Checked) unitDS.CalculationRule = MySession.Current.whichEN14511;
			else unitDS.CalculationRule = CalculationRules.Compliant;
			unitDS.Results.SoundPressureDistance = 0;
			// Requested fan pressure is sent only when the row is shown by config_Changed;
			// otherwise 0.
			if (RequiredPressure.Visible) unitDS.Results.FanRequestedAvailablePressure = RequiredPressure.InputValue.Value;
			else unitDS.Results.FanRequestedAvailablePressure = 0.0;
			// results
			unitDS.Results.Cooling = new AirToWaterResults.Data();
			unitDS.Results.Cooling.ToDo = true;
			if (this.Cooling.Visible) {
				unitDS.Results.Cooling.AirExchanger.DryTemperature = Cooling.AirTemperature.InputValue.Value;
				// The inlet is rounded to 5 decimals before ThermalStep is taken as inlet minus
				// outlet, e.g. 12 - 7 = 5.
				unitDS.Results.Cooling.WaterExchanger.InletTemperature = Math.Round(Cooling.WaterInTemperature.InputValue.Value, 5);
				unitDS.Results.Cooling.WaterExchanger.OutletTemperature = Cooling.WaterOutTemperature.InputValue.Value;
				unitDS.Results.Cooling.WaterExchanger.ThermalStep = unitDS.Results.Cooling.WaterExchanger.InletTemperature - unitDS.Results.Cooling.WaterExchanger.OutletTemperature;
				// Flow and glycol are truncated to whole numbers by the cast, e.g. 3.9 becomes 3.
				unitDS.Results.Cooling.WaterExchanger.Flow_no_glycol = (int)Cooling.WaterFlow.InputValue.Value;
				unitDS.Results.Cooling.WaterExchanger.GlycolType = glycolType;
				unitDS.Results.Cooling.WaterExchanger.Glycol = (int)Cooling.Glycol.InputValue.Value;
				unitDS.Results.Cooling.WaterExchanger.Fouling = Cooling.Fouling.InputValue.Value;
				// Altitude is always stored in meters. Input in feet is converted, e.g. 1000 ft
				// becomes about 305 m.
				if (this.mSystem_converter.IsMetricLength()) unitDS.Results.HeightASL = Cooling.HeightASL.InputValue.Value;
				else unitDS.Results.HeightASL = Generic.ConvertTo(Cooling.HeightASL.InputValue.Value, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter).FullValue;
				// Method index 1 means flow; any other index means delta T.
				if (this.Cooling.CalculationMethod.SelectedIndex == 1) unitDS.Results.Cooling.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
				else unitDS.Results.Cooling.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.DeltaT;
			}
			unitDS.Results.FreeCooling = new AirToWaterResults.Data();
			// Free cooling needs only the dry air temperature. The water side is left as the new
			// Data object holds it.
			unitDS.Results.FreeCooling.ToDo = this.FreeCooling.Visible;
			if (unitDS.Results.FreeCooling.ToDo) {
				unitDS.Results.FreeCooling.AirExchanger.DryTemperature = FreeCooling.AirTemperature.InputValue.Value;
			}
			unitDS.Results.Heating = new AirToWaterResults.Data();
			unitDS.Results.Heating.ToDo = this.Heating.Visible;
			if (unitDS.Results.Heating.ToDo) {
				unitDS.Results.Heating.AirExchanger.DryTemperature = Heating.AirTemperature.InputValue.Value;
				unitDS.Results.Heating.AirExchanger.WetTemperature = Heating.AirTemperatureWB.InputValue.Value;
				unitDS.Results.Heating.WaterExchanger.InletTemperature = Math.Round(Heating.WaterInTemperature.InputValue.Value, 5);
				unitDS.Results.Heating.WaterExchanger.OutletTemperature = Math.Round(Heating.WaterOutTemperature.InputValue.Value, 5);
				// Heating uses outlet minus inlet, e.g. 45 - 40 = 5, after both are rounded to 5
				// decimals.
				unitDS.Results.Heating.WaterExchanger.ThermalStep = unitDS.Results.Heating.WaterExchanger.OutletTemperature - unitDS.Results.Heating.WaterExchanger.InletTemperature;
				unitDS.Results.Heating.WaterExchanger.Flow_no_glycol = (int)Heating.WaterFlow.InputValue.Value;
				unitDS.Results.Heating.WaterExchanger.GlycolType = glycolType;
				unitDS.Results.Heating.WaterExchanger.Glycol = (int)Heating.Glycol.InputValue.Value;
				unitDS.Results.Heating.WaterExchanger.Fouling = Heating.Fouling.InputValue.Value;
				// Heating has a third choice: index 2 is the explicit delta T set by UpdateCode.
				if (this.Heating.CalculationMethod.SelectedIndex == 1) unitDS.Results.Heating.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
				else if (this.Heating.CalculationMethod.SelectedIndex == 2) unitDS.Results.Heating.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.eDeltaTexplicit;
				else unitDS.Results.Heating.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.DeltaT;
			}
			unitDS.Results.Recovery = new AirToWaterResults.Data();
			unitDS.Results.Recovery.ToDo = this.Recovery.Visible;
			if (unitDS.Results.Recovery.ToDo) {
				// Recovery gets water data only; no air temperature is copied, even when the
				// polyvalent layout shows one.
				unitDS.Results.Recovery.WaterExchanger.InletTemperature = Math.Round(Recovery.WaterInTemperature.InputValue.Value, 5);
				unitDS.Results.Recovery.WaterExchanger.OutletTemperature = Math.Round(Recovery.WaterOutTemperature.InputValue.Value, 5);
				unitDS.Results.Recovery.WaterExchanger.ThermalStep = unitDS.Results.Recovery.WaterExchanger.OutletTemperature - unitDS.Results.Recovery.WaterExchanger.InletTemperature;
				unitDS.Results.Recovery.WaterExchanger.Flow_no_glycol = (int)Recovery.WaterFlow.InputValue.Value;
				unitDS.Results.Recovery.WaterExchanger.GlycolType = glycolType;
				unitDS.Results.Recovery.WaterExchanger.Glycol = (int)Recovery.Glycol.InputValue.Value;
				unitDS.Results.Recovery.WaterExchanger.Fouling = Recovery.Fouling.InputValue.Value;
				if (this.Recovery.CalculationMethod.SelectedIndex == 1) unitDS.Results.Recovery.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.Flow;
				else unitDS.Results.Recovery.WaterExchanger.CalcMethod = WaterExchangerResultsData.CalcWith.DeltaT;
			}
		}
		// private methods
		private bool hasWaterTank()
		{
			// Reports whether any plumbing option counts as a tank variant, meaning its code
			// starts with A, B, Q or 0. "°" and "00" are skipped first; "00" would otherwise match
			// the "0" prefix.
			string[] mySteps = config.GetKeyOptionList("plumbing");
			bool haveTank = false;
			foreach (string s in mySteps) {
				if (s == "°" || s == "00") continue;
				if (s.StartsWith("A") || s.StartsWith("B") || s.StartsWith("Q") || s.StartsWith("0")) haveTank = true;
			}
			return haveTank;
		}
		private void GetUnitList()
		{
			// Runs on the UI thread through Invoke from DoWork. It uses its own ConfigEngine for
			// the selected code, so the configurator on the page is not changed.
			sAWchiller theData = new sAWchiller();
			ConfigEngine uCEng = new ConfigEngine(calc_UnitCode.SelectedValue.ToString());
			// IndexOf gives -1 when the configuration has no plumbing group. The list then stays
			// empty, and RunWorkerCompleted reports no selection.
			int currGroup = uCEng.Names.IndexOf("plumbing");
			// The template is filled once and copied for each variant, so every candidate shares
			// the same operating conditions.
			this.SetOperatingData(theData);
			// The user's chosen options are applied first. If that fails, no variants are
			// produced.
			if (uCEng.SetConfiguration(this.config.GetChosenOptions()) && currGroup != -1) {
				// has a plumbing group
				for (int k = 0; k < uCEng.Options[currGroup].Length; k++) {
					// The same skip and prefix rule as hasWaterTank. With WaterTank checked only
					// tank-prefixed options are kept, otherwise only the others.
					if (uCEng.Options[currGroup][k] == "°" || uCEng.Options[currGroup][k] == "00") continue;
					if ((this.WaterTank.Checked && !(uCEng.Options[currGroup][k].StartsWith("A") || uCEng.Options[currGroup][k].StartsWith("B") || uCEng.Options[currGroup][k].StartsWith("Q") || uCEng.Options[currGroup][k].StartsWith("0"))))
						continue;
					if ((!this.WaterTank.Checked && (uCEng.Options[currGroup][k].StartsWith("A") || uCEng.Options[currGroup][k].StartsWith("B") || uCEng.Options[currGroup][k].StartsWith("Q") || uCEng.Options[currGroup][k].StartsWith("0"))))
						continue;
					// After trying to select option k, the engine's index for the group is
					// compared with k. If the engine did not accept that option, the index differs
					// and the variant is skipped.
					uCEng.OptionIndex(currGroup, k);
					if (uCEng.Indexes[currGroup] == k) {
						// Each accepted option adds one copy carrying the engine's resolved unit
						// code, size, commercial code and both price rates.
						sAWchiller chosenData = theData.DeepCopy();
						chosenData.UnitCode = uCEng.UnitCode;
						chosenData.UnitSize = uCEng.GetKey("size");
						chosenData.CommercialCode = uCEng.CommercialCode;
						chosenData.rateItaly = uCEng.UnitRateIta;
						chosenData.rateForeign = uCEng.UnitRateExp;
						this.UnitList.Add(chosenData);
					}
				}
			}
		}
		private void FillResultsGrid(BasicGrid rGrid)
		{
			// Builds the result columns, then one row per unit in UnitList. The values, colors and
			// tooltip texts of each row must line up with the columns added here, including the
			// optional free-cooling, heating and recovery groups.
			string theIndex;
			var theValues = new List<string>();
			var theColors = new List<Color>();
			var theText = new List<string>();
			rGrid.SuspendLayout();
			// The hidden first column holds each unit's position in UnitList.
			// GridItem_CellDoubleClick reads it back after sorting.
			rGrid.AddTextColumn("index", "", "", StringAlignment.Near, Color.White, Color.Black);
			rGrid.Columns[0].Visible = false;
			rGrid.AddTextColumn("Code", Selection.calc_UnitModel, null, StringAlignment.Near, Color.White, Color.Black, true);
			rGrid.Columns["Code"].Frozen = true;
			// The index-number column is shown only to users whose ShowIndexes setting is on.
			rGrid.AddTextColumn("Nindex", Selection.IndexNumber, "#", Color.White, Color.Black, true);
			rGrid.Columns[2].Visible = MySession.Current.User.ShowIndexes;
			// Converting 1 from the internal unit to the chosen system is used only to get the
			// unit symbol for the header.
			rGrid.AddTextColumn("dim_A", valnoLio.GeneralData.Dimension_A, Generic.ConvertTo(1d, Generic.AldenexSystem.Length, this.mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
			rGrid.AddTextColumn("dim_B", valnoLio.GeneralData.Dimension_B, Generic.ConvertTo(1d, Generic.AldenexSystem.Length, this.mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
			rGrid.AddTextColumn("dim_C", valnoLio.GeneralData.Dimension_C, Generic.ConvertTo(1d, Generic.AldenexSystem.Length, this.mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
			Color sColor = rGrid.PresetColor(BasicGrid.ColorPresets.Green);
			rGrid.AddTextColumn("coolingSoundPower", Selection.SoundPower, Common.Usymb[(int)Common.ForceUnits.dBA], sColor, Color.Black, true);
			rGrid.AddTextColumn("coolingPt", Selection.CapacityPower, Generic.ConvertTo(1d, Generic.AldenexSystem.CoolingCapacity_Chiller, this.mSystem_converter.CoolingCapacity_Chiller).UnitSymbol, sColor, Color.Black, true);
			rGrid.AddTextColumn("coolingPa", Selection.AbsorbedPower, Generic.ConvertTo(1d, Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, this.mSystem_converter.CoolingAbsorbedPower_Chiller).UnitSymbol, sColor, Color.Black, true);
			rGrid.AddTextColumn("coolingEf", Selection.EER, Common.Usymb[(int)Common.ForceUnits.W_W], sColor, Color.Black, true);
			rGrid.AddTextColumn("coolingWi", Selection.tempWaterIn, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).UnitSymbol, sColor, Color.Black);
			rGrid.AddTextColumn("coolingWo", Selection.tempWaterOut, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).UnitSymbol, sColor, Color.Black);
			rGrid.AddTextColumn("coolingQw", Selection.WaterFlow, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterFlow, this.mSystem_converter.WaterFlow).UnitSymbol, sColor, Color.Black);
			rGrid.AddTextColumn("coolingDp", Selection.EffectivePressure_water, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterEffectivePressure, this.mSystem_converter.WaterEffectivePressure).UnitSymbol, sColor, Color.Black);
			// The deviation column shows how far the available water pressure is from the plant
			// drop, as a percentage.
			rGrid.AddTextColumn("coolingDpDiff", Selection.ValueDeviation, Common.Usymb[(int)Common.ForceUnits.Percentage], sColor, Color.Black, true);
			//
			if (this.isFreeCooling)
			{
				// Free-cooling columns exist only for the free-cooling family selected in
				// UpdateModel.
				sColor = rGrid.PresetColor(BasicGrid.ColorPresets.Blue);
				rGrid.AddTextColumn("freecoolingPt", Selection.CapacityPower, Generic.ConvertTo(1d, Generic.AldenexSystem.CoolingCapacity_Chiller, this.mSystem_converter.CoolingCapacity_Chiller).UnitSymbol, sColor, Color.Black, true);
				rGrid.AddTextColumn("freecoolingPa", Selection.AbsorbedPower, Generic.ConvertTo(1d, Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, this.mSystem_converter.CoolingAbsorbedPower_Chiller).UnitSymbol, sColor, Color.Black, true);
				rGrid.AddTextColumn("freecoolingEf", Selection.EER, Common.Usymb[(int)Common.ForceUnits.W_W], sColor, Color.Black, true);
				rGrid.AddTextColumn("freecoolingWi", Selection.tempWaterIn, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).UnitSymbol, sColor, Color.Black);
				rGrid.AddTextColumn("freecoolingWo", Selection.tempWaterOut, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).UnitSymbol, sColor, Color.Black);
				rGrid.AddTextColumn("freecoolingQw", Selection.WaterFlow, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterFlow, this.mSystem_converter.WaterFlow).UnitSymbol, sColor, Color.Black);
				rGrid.AddTextColumn("freecoolingDp", Selection.EffectivePressure_water, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterEffectivePressure, this.mSystem_converter.WaterEffectivePressure).UnitSymbol, sColor, Color.Black);
				rGrid.AddTextColumn("freecoolingDpDiff", Selection.ValueDeviation, Common.Usymb[(int)Common.ForceUnits.Percentage], sColor, Color.Black, true);
			}
			// Heating columns exist only for the heat-pump family.
			if (this.isHeatPump)
			{
				sColor = rGrid.PresetColor(BasicGrid.ColorPresets.Red);
				rGrid.AddTextColumn("heatingSoundPower", Selection.SoundPower, Common.Usymb[(int)Common.ForceUnits.dBA], sColor, Color.Black, true);
				rGrid.AddTextColumn("heatingPt", Selection.CapacityPower, Generic.ConvertTo(1d, Generic.AldenexSystem.HeatingCapacity_Chiller, this.mSystem_converter.HeatingCapacity_Chiller).UnitSymbol, sColor, Color.Black, true);
				rGrid.AddTextColumn("heatingPa", Selection.AbsorbedPower, Generic.ConvertTo(1d, Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, this.mSystem_converter.HeatingAbsorbedPower_Chiller).UnitSymbol, sColor, Color.Black, true);
				rGrid.AddTextColumn("heatingEf", Selection.COP, Common.Usymb[(int)Common.ForceUnits.W_W], sColor, Color.Black, true);
				rGrid.AddTextColumn("heatingWi", Selection.tempWaterIn, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).UnitSymbol, sColor, Color.Black);
				rGrid.AddTextColumn("heatingWo", Selection.tempWaterOut, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).UnitSymbol, sColor, Color.Black);
				rGrid.AddTextColumn("heatingQw", Selection.WaterFlow, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterFlow, this.mSystem_converter.WaterFlow).UnitSymbol, sColor, Color.Black);
				rGrid.AddTextColumn("heatingDp", Selection.EffectivePressure_water, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterEffectivePressure, this.mSystem_converter.WaterEffectivePressure).UnitSymbol, sColor, Color.Black);
				rGrid.AddTextColumn("heatingDpDiff", Selection.ValueDeviation, Common.Usymb[(int)Common.ForceUnits.Percentage], sColor, Color.Black, true);
			}
			// Recovery columns follow the box visibility from config_Changed. Absorbed power is
			// added only for total recovery, heat_recovery T, and the rows repeat that test.
			if (this.Recovery.Visible)
			{
				sColor = rGrid.PresetColor(BasicGrid.ColorPresets.Orange);
				rGrid.AddTextColumn("recoveryPt", Selection.CapacityPower, Generic.ConvertTo(1d, Generic.AldenexSystem.HeatingCapacity_Chiller, this.mSystem_converter.HeatingCapacity_Chiller).UnitSymbol, sColor, Color.Black, true);
				if (config.IsValue("heat_recovery", "T")) {
					rGrid.AddTextColumn("recoveryPa", Selection.AbsorbedPower, Generic.ConvertTo(1d, Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, this.mSystem_converter.HeatingAbsorbedPower_Chiller).UnitSymbol, sColor, Color.Black, true);
				}
				rGrid.AddTextColumn("recoveryWi", Selection.tempWaterIn, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).UnitSymbol, sColor, Color.Black);
				rGrid.AddTextColumn("recoveryWo", Selection.tempWaterOut, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).UnitSymbol, sColor, Color.Black);
				rGrid.AddTextColumn("recoveryQw", Selection.WaterFlow, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterFlow, this.mSystem_converter.WaterFlow).UnitSymbol, sColor, Color.Black);
				rGrid.AddTextColumn("recoveryDp", Selection.WaterPressureDrops, Generic.ConvertTo(1d, Generic.AldenexSystem.WaterPressureDrops, this.mSystem_converter.WaterPressureDrops).UnitSymbol, sColor, Color.Black);
			}
			// scrivo le righe
			foreach (sAWchiller crs in UnitList) {
				theValues.Clear();
				theColors.Clear();
				theText.Clear();
				// Units with calculator messages get the Undefined result color on every neutral
				// cell, and their status colors are suppressed.
				Color defaultColor = crs.Messages.Count == 0 ? Color.White : Common.GetResultColor(Aldenex.RalvaNo.AttributeResult.Undefined);
				// IndexOf yields the position the double-click handler needs.
				theValues.Add(this.UnitList.IndexOf(crs).ToString()); theColors.Add(defaultColor); theText.Add(string.Empty);
				theValues.Add(crs.CommercialCode); theColors.Add(defaultColor);
				// The code cell's tooltip lists the messages as CSV text when there are any.
				if (crs.Messages.Count == 0) theText.Add(string.Empty);
				else theText.AddRange(Common.GetErrorText(crs.Messages, asCSV: true));
				//
				if (MySession.Current.User.ShowIndexes) {
					// The price index comes from the Italy or the foreign rate, following
					// Settings.Prices. A rate of 0 shows "-".
					if (Settings.Prices.Which == Generic.IndexNumbers.Italy) theIndex = crs.rateItaly == 0d ? "-" : crs.rateItaly.ToString();
					else theIndex = crs.rateForeign == 0d ? "-" : crs.rateForeign.ToString();
				}
				else theIndex = "";
				theValues.Add(theIndex);
				// A "-" index is flagged with a partial-rate alert, unless the unit already has
				// messages.
				if (crs.Messages.Count > 0)
				{
					theColors.Add(defaultColor);
					theText.Add(string.Empty);
				}
				else if (theIndex == "-") {
					theColors.Add(Common.GetResultColor(Aldenex.RalvaNo.AttributeResult.Undefined));
					theText.Add(Selection.alert_PartialRateIndex);
				}
				else {
					theColors.Add(Color.White);
					theText.Add(string.Empty);
				}
				//
				if (crs.GeneralData.Dimensions.A > 0) theValues.Add(Generic.ConvertTo(crs.GeneralData.Dimensions.A, Generic.AldenexSystem.Length, this.mSystem_converter.Length).ToString());
				else theValues.Add("-");
				theColors.Add(defaultColor); theText.Add(string.Empty);
				if (crs.GeneralData.Dimensions.B > 0) theValues.Add(Generic.ConvertTo(crs.GeneralData.Dimensions.B, Generic.AldenexSystem.Length, this.mSystem_converter.Length).ToString());
				else theValues.Add("-");
				theColors.Add(defaultColor); theText.Add(string.Empty);
				if (crs.GeneralData.Dimensions.C > 0) theValues.Add(Generic.ConvertTo(crs.GeneralData.Dimensions.C, Generic.AldenexSystem.Length, this.mSystem_converter.Length).ToString());
				else theValues.Add("-");
				theColors.Add(defaultColor); theText.Add(string.Empty);
				// cooling
				if (crs.Results.Cooling.ToDo) {
					// Sound power is shown with two decimals when positive, otherwise "-".
					if (crs.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.NPower).Power > 0) theValues.Add(crs.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.NPower).Power.ToString("0.00"));
					else theValues.Add("-");
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Cooling.Capacity, Generic.AldenexSystem.CoolingCapacity_Chiller, this.mSystem_converter.CoolingCapacity_Chiller).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Cooling.Power, Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, this.mSystem_converter.CoolingAbsorbedPower_Chiller).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Cooling.COP(), Generic.AldenexSystem.CoolingCOP_Chiller, this.mSystem_converter.CoolingCOP_Chiller).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					// The cooling inlet is rebuilt as outlet plus ThermalStep.
					theValues.Add(Generic.ConvertTo(crs.Results.Cooling.WaterExchanger.OutletTemperature + crs.Results.Cooling.WaterExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Cooling.WaterExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Cooling.WaterExchanger.Flow, Generic.AldenexSystem.WaterFlow, this.mSystem_converter.WaterFlow).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Cooling.WaterExchanger.EffectivePressure, Generic.AldenexSystem.WaterEffectivePressure, this.mSystem_converter.WaterEffectivePressure).ToString());
					// The pressure cell and the deviation cell are colored by
					// EffectivePressure_Status, and the status name becomes the tooltip.
					theColors.Add(crs.Messages.Count == 0 ? Common.GetResultColor(crs.Results.Cooling.WaterExchanger.EffectivePressure_Status) : defaultColor);
					theText.Add(crs.Messages.Count == 0 ? Common.GetResultName(crs.Results.Cooling.WaterExchanger.EffectivePressure_Status) : string.Empty);
					// Deviation = 100 - round(plant drop × 100 / available pressure). Example:
					// plant 90 and available 120 give 100 - 75 = 25.
					var pDiff = 100 - (int)Math.Round(PlantDrops.InputValue.Value * 100 / crs.Results.Cooling.WaterExchanger.EffectivePressure, 0);
					theValues.Add(pDiff.ToString());
					theColors.Add(crs.Messages.Count == 0 ? Common.GetResultColor(crs.Results.Cooling.WaterExchanger.EffectivePressure_Status) : defaultColor);
					theText.Add(crs.Messages.Count == 0 ? Common.GetResultName(crs.Results.Cooling.WaterExchanger.EffectivePressure_Status) : string.Empty);
				}
				else {
					// Filler "-" cells for a cooling section that was not calculated.
					theValues.Add("-"); theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add("-"); theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add("-"); theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add("-"); theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add("-"); theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add("-"); theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add("-"); theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add("-"); theColors.Add(defaultColor); theText.Add(string.Empty);
				}
				// The same eight cells as the free-cooling header group, using the free-cooling
				// results.
				if (this.isFreeCooling) {
					theValues.Add(Generic.ConvertTo(crs.Results.FreeCooling.Capacity, Generic.AldenexSystem.CoolingCapacity_Chiller, this.mSystem_converter.CoolingCapacity_Chiller).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.FreeCooling.Power, Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, this.mSystem_converter.CoolingAbsorbedPower_Chiller).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.FreeCooling.COP(), Generic.AldenexSystem.CoolingCOP_Chiller, this.mSystem_converter.CoolingCOP_Chiller).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.FreeCooling.WaterExchanger.InletTemperature + crs.Results.Cooling.WaterExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.FreeCooling.WaterExchanger.InletTemperature, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.FreeCooling.WaterExchanger.Flow, Generic.AldenexSystem.WaterFlow, this.mSystem_converter.WaterFlow).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.FreeCooling.WaterExchanger.EffectivePressure, Generic.AldenexSystem.WaterEffectivePressure, this.mSystem_converter.WaterEffectivePressure).ToString());
					theColors.Add(crs.Messages.Count == 0 ? Common.GetResultColor(crs.Results.FreeCooling.WaterExchanger.EffectivePressure_Status) : defaultColor);
					theText.Add(crs.Messages.Count == 0 ? Common.GetResultName(crs.Results.FreeCooling.WaterExchanger.EffectivePressure_Status) : string.Empty);
					// The same deviation formula against the free-cooling available pressure.
					var pDiff = 100 - (int)Math.Round(PlantDrops.InputValue.Value * 100 / crs.Results.FreeCooling.WaterExchanger.EffectivePressure, 0);
					theValues.Add(pDiff.ToString());
					theColors.Add(crs.Messages.Count == 0 ? Common.GetResultColor(crs.Results.FreeCooling.WaterExchanger.EffectivePressure_Status) : defaultColor);
					theText.Add(crs.Messages.Count == 0 ? Common.GetResultName(crs.Results.FreeCooling.WaterExchanger.EffectivePressure_Status) : string.Empty);
				}
				// Nine heating cells, matching the nine heating columns.
				if (this.isHeatPump) {
					if (crs.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.NPower).Power > 0) theValues.Add(crs.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.NPower).Power.ToString("0.00"));
					else theValues.Add("-");
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Heating.Capacity, Generic.AldenexSystem.HeatingCapacity_Chiller, this.mSystem_converter.HeatingCapacity_Chiller).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Heating.Power, Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, this.mSystem_converter.HeatingAbsorbedPower_Chiller).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Heating.COP(), Generic.AldenexSystem.HeatingCOP_Chiller, this.mSystem_converter.HeatingCOP_Chiller).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					// The heating inlet is rebuilt as outlet minus ThermalStep, the reverse of
					// cooling.
					theValues.Add(Generic.ConvertTo(crs.Results.Heating.WaterExchanger.OutletTemperature - crs.Results.Heating.WaterExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Heating.WaterExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Heating.WaterExchanger.Flow, Generic.AldenexSystem.WaterFlow, this.mSystem_converter.WaterFlow).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Heating.WaterExchanger.EffectivePressure, Generic.AldenexSystem.WaterEffectivePressure, this.mSystem_converter.WaterEffectivePressure).ToString());
					theColors.Add(crs.Messages.Count == 0 ? Common.GetResultColor(crs.Results.Heating.WaterExchanger.EffectivePressure_Status) : defaultColor);
					theText.Add(crs.Messages.Count == 0 ? Common.GetResultName(crs.Results.Heating.WaterExchanger.EffectivePressure_Status) : string.Empty);
					// The same deviation formula against the heating available pressure.
					var pDiff = 100 - (int)Math.Round(PlantDrops.InputValue.Value * 100 / crs.Results.Heating.WaterExchanger.EffectivePressure, 0);
					theValues.Add(pDiff.ToString());
					theColors.Add(crs.Messages.Count == 0 ? Common.GetResultColor(crs.Results.Heating.WaterExchanger.EffectivePressure_Status) : defaultColor);
					theText.Add(crs.Messages.Count == 0 ? Common.GetResultName(crs.Results.Heating.WaterExchanger.EffectivePressure_Status) : string.Empty);
				}
				if (this.Recovery.Visible) {
					theValues.Add(Generic.ConvertTo(crs.Results.Recovery.Capacity, Generic.AldenexSystem.HeatingCapacity_Chiller, this.mSystem_converter.HeatingCapacity_Chiller).ToString());
					// The recovery capacity cell is colored by Capacity_Status.
					theColors.Add(crs.Messages.Count == 0 ? Common.GetResultColor(crs.Results.Recovery.Capacity_Status) : defaultColor);
					theText.Add(crs.Messages.Count == 0 ? Common.GetResultName(crs.Results.Recovery.Capacity_Status) : string.Empty);
					// Matches the conditional absorbed-power column in the header, so the cell
					// counts stay aligned.
					if (config.IsValue("heat_recovery", "T")) {
						theValues.Add(Generic.ConvertTo(crs.Results.Recovery.Power, Generic.AldenexSystem.HeatingAbsorbedPower_Chiller, this.mSystem_converter.HeatingAbsorbedPower_Chiller).ToString());
						theColors.Add(defaultColor); theText.Add(string.Empty);
					}
					theValues.Add(Generic.ConvertTo(crs.Results.Recovery.WaterExchanger.OutletTemperature - crs.Results.Recovery.WaterExchanger.ThermalStep, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Recovery.WaterExchanger.OutletTemperature, Generic.AldenexSystem.WaterTemperature, this.mSystem_converter.WaterTemperature).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					theValues.Add(Generic.ConvertTo(crs.Results.Recovery.WaterExchanger.Flow, Generic.AldenexSystem.WaterFlow, this.mSystem_converter.WaterFlow).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
					// Recovery shows pressure drops instead of available pressure and has no
					// deviation column.
					theValues.Add(Generic.ConvertTo(crs.Results.Recovery.WaterExchanger.PressureDrops, Generic.AldenexSystem.WaterPressureDrops, this.mSystem_converter.WaterPressureDrops).ToString());
					theColors.Add(defaultColor); theText.Add(string.Empty);
				}
				// The three arrays are parallel: one value, color and tooltip per column.
				rGrid.AddRow(theValues.ToArray(), theColors.ToArray(), theText.ToArray());
			}
			// Sorting by code is why row positions differ from UnitList positions.
			rGrid.Sort(rGrid.Columns["Code"], ListSortDirection.Ascending);
			rGrid.ResumeLayout();
		}
		
		protected override void Dispose(bool disposing)
		{
			// The designer container is disposed only on explicit disposal. Controls are then
			// released by the base class.
			if (disposing && (this.components != null))
				this.components.Dispose();
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Designer layout of the fixed rows, all docked to the top of control_container. Their
		/// z-order sets the stacking, and OnLoad's BringToFront calls place the condition boxes
		/// below them.
		/// </summary>
		private void InitializeComponent()
		{
			this.compliantWithEN14511 = new Magellano.Tools.BasicToggleRow();
			this.Glycol = new Magellano.Tools.BasicComboRow();
			this.calc_UnitModel = new Magellano.Tools.BasicComboRow();
			this.calc_UnitCode = new Magellano.Tools.BasicComboRow();
			this.panel_configurator = new System.Windows.Forms.Panel();
			this.RequiredPressure = new Magellano.Tools.BasicInputRow();
			this.WaterTank = new Magellano.Tools.BasicToggleRow();
			this.PlantDrops = new Magellano.Tools.BasicInputRow();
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
			this.control_container.Controls.Add(this.RequiredPressure);
			this.control_container.Controls.Add(this.Glycol);
			this.control_container.Controls.Add(this.compliantWithEN14511);
			this.control_container.Controls.Add(this.WaterTank);
			this.control_container.Controls.Add(this.PlantDrops);
			this.control_container.Controls.Add(this.panel_configurator);
			this.control_container.Controls.Add(this.calc_UnitCode);
			this.control_container.Controls.Add(this.calc_UnitModel);
			this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
			this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
			this.control_container.Size = new System.Drawing.Size(512, 466);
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
			this.compliantWithEN14511.Location = new System.Drawing.Point(0, 276);
			this.compliantWithEN14511.MinimumSize = new System.Drawing.Size(430, 52);
			this.compliantWithEN14511.Name = "compliantWithEN14511";
			this.compliantWithEN14511.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.compliantWithEN14511.Size = new System.Drawing.Size(512, 52);
			this.compliantWithEN14511.TabIndex = 5;
			// 
			// Glycol
			// 
			this.Glycol.BackColor = System.Drawing.Color.White;
			this.Glycol.Caption = "caption";
			this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
			this.Glycol.Items = new string[0];
			this.Glycol.Location = new System.Drawing.Point(0, 328);
			this.Glycol.Name = "Glycol";
			this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.Glycol.SelectedIndex = -1;
			this.Glycol.Size = new System.Drawing.Size(512, 61);
			this.Glycol.TabIndex = 6;
			// 
			// calc_UnitModel
			// 
			this.calc_UnitModel.BackColor = System.Drawing.Color.White;
			this.calc_UnitModel.Caption = "caption";
			this.calc_UnitModel.Dock = System.Windows.Forms.DockStyle.Top;
			this.calc_UnitModel.Items = new string[0];
			this.calc_UnitModel.Location = new System.Drawing.Point(0, 25);
			this.calc_UnitModel.Name = "calc_UnitModel";
			this.calc_UnitModel.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.calc_UnitModel.SelectedIndex = -1;
			this.calc_UnitModel.Size = new System.Drawing.Size(512, 61);
			this.calc_UnitModel.TabIndex = 0;
			// 
			// calc_UnitCode
			// 
			this.calc_UnitCode.BackColor = System.Drawing.Color.White;
			this.calc_UnitCode.Caption = "caption";
			this.calc_UnitCode.Dock = System.Windows.Forms.DockStyle.Top;
			this.calc_UnitCode.Items = new string[0];
			this.calc_UnitCode.Location = new System.Drawing.Point(0, 86);
			this.calc_UnitCode.Name = "calc_UnitCode";
			this.calc_UnitCode.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.calc_UnitCode.SelectedIndex = -1;
			this.calc_UnitCode.Size = new System.Drawing.Size(512, 61);
			this.calc_UnitCode.TabIndex = 1;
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
			this.panel_configurator.TabIndex = 2;
			// 
			// RequiredPressure
			// 
			this.RequiredPressure.BackColor = System.Drawing.Color.White;
			this.RequiredPressure.Caption = "caption";
			this.RequiredPressure.Dock = System.Windows.Forms.DockStyle.Top;
			this.RequiredPressure.InputValue = 0D;
			this.RequiredPressure.Location = new System.Drawing.Point(0, 389);
			this.RequiredPressure.Name = "RequiredPressure";
			this.RequiredPressure.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.RequiredPressure.ShowCaption = true;
			this.RequiredPressure.ShowPercentage = false;
			this.RequiredPressure.Size = new System.Drawing.Size(512, 61);
			this.RequiredPressure.TabIndex = 7;
			// 
			// WaterTank
			// 
			this.WaterTank.BackColor = System.Drawing.Color.White;
			this.WaterTank.Caption = "caption";
			this.WaterTank.Checked = false;
			this.WaterTank.Dock = System.Windows.Forms.DockStyle.Top;
			this.WaterTank.Location = new System.Drawing.Point(0, 224);
			this.WaterTank.MinimumSize = new System.Drawing.Size(430, 52);
			this.WaterTank.Name = "WaterTank";
			this.WaterTank.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.WaterTank.Size = new System.Drawing.Size(512, 52);
			this.WaterTank.TabIndex = 4;
			// 
			// PlantDrops
			// 
			this.PlantDrops.BackColor = System.Drawing.Color.White;
			this.PlantDrops.Caption = "caption";
			this.PlantDrops.Dock = System.Windows.Forms.DockStyle.Top;
			this.PlantDrops.InputValue = null;
			this.PlantDrops.Location = new System.Drawing.Point(0, 163);
			this.PlantDrops.Name = "PlantDrops";
			this.PlantDrops.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.PlantDrops.ShowCaption = true;
			this.PlantDrops.ShowPercentage = false;
			this.PlantDrops.Size = new System.Drawing.Size(512, 61);
			this.PlantDrops.TabIndex = 3;
			// 
			// CalcByPump_AW
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Name = "CalcByPump_AW";
			this.Size = new System.Drawing.Size(890, 590);
			this.control_container.ResumeLayout(false);
			this.control_container.PerformLayout();
			this.data_container.ResumeLayout(false);
			this.data_container.PerformLayout();
			this.ResumeLayout(false);
		}
		/// <summary>
		/// The condition boxes exist from construction, so OnLoad and the handlers can set them up
		/// before the page is shown.
		/// </summary>
		public BasicAWbox Cooling = new BasicAWbox();
		public BasicAWbox FreeCooling = new BasicAWbox();
		public BasicAWbox Heating = new BasicAWbox();
		public BasicAWbox Recovery = new BasicAWbox();
		/// <summary>
		/// Filled only by the unit-data constructor; OnLoad reads it to preselect and prefill.
		/// </summary>
		private sAWchiller preLoadedUnit = null;
		/// <summary>
		/// The page's calculator, used for limits and delta T checks. It is replaced on each code
		/// change and not used by DoWork, which creates its own per unit.
		/// </summary>
		private air_to_water._Base uCalc = null;
		/// <summary>
		/// Null until the first UpdateCode. Option changes, tank detection, calculation and export
		/// all read it.
		/// </summary>
		private ConfigBuilder config = null;
		/// <summary>
		/// Rows that BIR_ValueChanged clamps again on edits; null when the current code has none.
		/// </summary>
		private BasicInputRow[] updateOnChange = null;
		private BackgroundWorker bWorker = new BackgroundWorker();
		/// <summary>
		/// Shared by DoWork, FillResultsGrid and the double-click handler. Rows refer to it by
		/// index.
		/// </summary>
		public List<sAWchiller> UnitList = new List<sAWchiller>();
		/// <summary>
		/// The chosen measure system and the converter object that formats values for it.
		/// UpdateMeasureSystem keeps the two in step.
		/// </summary>
		private Generic.MeasureSystems mSystem;
		private Generic.MeasureSystem mSystem_converter;
		/// <summary>
		/// Family flags set by UpdateModel. They decide the visible boxes and the grid column
		/// groups.
		/// </summary>
		private bool isFreeCooling = false;
		private bool isHeatPump = false;
		private bool isPolyvalent = false;
		/// <summary>
		/// Per-code flags that config_Changed recomputes on every option change.
		/// </summary>
		private bool showRequiredPressure = false;
		private bool disableEN14511 = false;
		private bool hasAHRIHeatingValues = false;
		private bool hasElectronicValve = false, hasPartialRecovery = false, hasTotalRecovery = false;
		/// <summary>
		/// Created for each calculation run and closed by cancel or completion.
		/// </summary>
		private ProgressBarForm pBar;
		private Magellano.Tools.BasicToggleRow compliantWithEN14511;
		private Magellano.Tools.BasicComboRow Glycol;
		private Magellano.Tools.BasicComboRow calc_UnitModel;
		private Magellano.Tools.BasicComboRow calc_UnitCode;
		private System.Windows.Forms.Panel panel_configurator;
		private Magellano.Tools.BasicInputRow RequiredPressure;
		private Magellano.Tools.BasicToggleRow WaterTank;
		private Magellano.Tools.BasicInputRow PlantDrops;
		private System.ComponentModel.IContainer components;
	}
}
