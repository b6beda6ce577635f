/*
 * Collects the operating conditions for sizing remote condensers, runs the sizing and lists the
 * matching units in a sorted grid. OnLoad fills the choice lists, sets input defaults and ranges
 * through FillUpData, applies any preset capacity and condensing temperature, and only then
 * attaches the change handlers. These handlers keep the toggles, fin type, humidity visibility and
 * the two air temperatures consistent. On Calculate, SetOperatingData rebuilds UnitData,
 * remote_condensers sizes the units into UnitList, and a result panel shows one grid row per unit,
 * linked back to UnitList by a hidden index column. Double-clicking a row opens a detail panel in
 * a new tab, and the measure button re-expresses inputs in another unit system.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using valnoLio;
using static zentaVio.Generic;
using zentaVio;
using UnitsConversion;

namespace Magellano.Tools
{
	using Selection = valnoLio.Selection;
	/// <summary>
	/// The panel's controls are placed by InitializeComponent, but most captions, ranges and values
	/// are set again in OnLoad, so changes to the designer values alone may not show.
	/// </summary>
	public class Calc_RC : BackPanel
	{
		/// <summary>
		/// Input record for the calculator. It is replaced on every Calculate by SetOperatingData,
		/// and sizeUnit writes its messages into it, which the failure dialog reads.
		/// </summary>
		private Aldenex.RCDCSelector.Calculator.sRCDC UnitData;
		/// <summary>
		/// The calculator fills this list. FillResultsGrid and GridItem_CellDoubleClick both index
		/// into it, so it must not change between showing the grid and a double-click.
		/// </summary>
		private List<Aldenex.RCDCSelector.Calculator.sRCDC> UnitList;
		/// <summary>
		/// Product code handed to remote_condensers. The parameterless constructor leaves it null.
		/// </summary>
		private string unit_code;
		/// <summary>
		/// The unit system the user chose. BottomButtons_Click compares new choices against it, and
		/// UpdateMeasureSystem pushes it to the input rows.
		/// </summary>
		private MeasureSystems mSystem;
		/// <summary>
		/// Converter that decides metric or imperial lengths and the unit symbols and conversions
		/// used in the result grid.
		/// </summary>
		private MeasureSystem mSystem_converter;

		private System.ComponentModel.IContainer components = null;
		private BasicSlider SoundCheck;
		private BasicComboRow cbo_FanTypes;
		private BasicComboRow cbo_InstallationType;
		private BasicComboRow cbo_FinsType;
		private BasicInputRow BoxMethod;
		private BasicComboRow cbo_SoundLimiterType;
		private BasicToggleRow cb_SpraySystem;
		private BasicToggleRow cb_AxiTop;
		private BasicToggleRow cb_OxyVap;
		public BasicInputRow RelativeHumidity;
		public BasicInputRow HeightASL;
		public BasicInputRow LowAirTemperature;
		public BasicInputRow AirTemperature;
		public BasicInputRow CondensingTemperature;
		private BasicComboRow cbo_UnitNumber;
		private BasicInputRow AskedCapacity;
		private BasicComboRow cbo_Refrigerant;
		private BasicSlider SpeedBar;
		private System.Windows.Forms.Panel DimLimiters;
		private CustomTrackBar maxHeight;
		private CustomTrackBar maxWidth;
		private CustomTrackBar maxLength;
		private System.Windows.Forms.Label DimLimiters_Note;
		private System.Windows.Forms.Label DimLimiters_Caption;

		/// <summary>
		/// Supplies the defaults and limits for the temperature and humidity inputs. config_Changed
		/// adjusts its minimum air temperatures.
		/// </summary>
		global::Selection.remote_condenser._Empty uCalc = new global::Selection.remote_condenser._Empty();

		/// <summary>
		/// Starts as an unused default. Only the three-argument constructor replaces it.
		/// </summary>
		remoteCalculations remoteCalculation = new remoteCalculations();
		/// <summary>
		/// Values handed over from another calculation. When usable is true they preset and lock
		/// capacity and condensing temperature.
		/// </summary>
		public class remoteCalculations
		{
			public bool usable;
			/// <summary>
			/// Capacity to preset, already an integer.
			/// </summary>
			public int Capacity;
			public double condensingTemperature;
		}

		/// <summary>
		/// unit_code stays null with this constructor.
		/// </summary>
		public Calc_RC()
		{
			InitializeComponent();

			remoteCalculation.usable = false;

			InitCheck();
		}

		public Calc_RC(string unitCode)
		{
			InitializeComponent();

			this.unit_code = unitCode;
			remoteCalculation.usable = false;

			InitCheck();
		}

		/// <summary>
		/// The remote object is kept by reference, so setting usable below also changes the
		/// caller's instance.
		/// </summary>
		public Calc_RC(string unitCode, remoteCalculations remote)
		{
			InitializeComponent();

			this.unit_code = unitCode;
			// With a null remote object the defaults stay in place and the capacity inputs remain
			// editable.
			if (remote != null)
			{
				remoteCalculation = remote;
				remoteCalculation.usable = true;
			}

			InitCheck();
		}

		/// <summary>
		/// Shared setup for all constructors: Calculate is always offered, and measure switching
		/// only when the feature is on.
		/// </summary>
		private void InitCheck()
		{
			// Plain assignment first, so any button set inherited from BackPanel is replaced
			// before the optional button is added.
			this.ShowButtons = BottomButtons.Calculate;

			if (AppFeatures.ShowMeasures)
			{
				this.ShowButtons |= BottomButtons.ChangeMeasureSystem;
			}
			// Each constructor calls InitCheck once, so the handler is attached exactly once per
			// panel.
			this.ClickedButton += this.BottomButtons_Click;
		}

		protected override void OnLoad(EventArgs e)
		{
			// The panel starts from the global measure setting. International is used when the
			// setting is neither Imperial nor UserStd.
			mSystem = MeasureSystems.International;
			if (Settings.MeasureSystem.SystemIndex == MeasureSystem.Systems.Imperial) mSystem = MeasureSystems.Imperial;
			if (Settings.MeasureSystem.SystemIndex == MeasureSystem.Systems.UserStd) mSystem = MeasureSystems.UserDefined;
			// Unlike mSystem, this is the session's converter object itself. UpdateMeasureSystem
			// later switches it or replaces it.
			mSystem_converter = MySession.Current.AppSystem;

			// The list order fixes the indices. The selected index is passed to sizeUnit as volt,
			// and indices 0, 2 and 4 drive the slider and low-air rules.
			this.cbo_FanTypes.Setup(new string[] {GeneralData.RCDC_FanTypes_All, 
												  GeneralData.RCDC_FanTypes_Monophases, 
												  GeneralData.RCDC_FanTypes_InverterMonophases, 
												  GeneralData.RCDC_FanTypes_Threephases, 
												  GeneralData.RCDC_FanTypes_InverterThreephases }, 0);
			// The selected index is cast straight to FinsTypes in SetOperatingData, so this order
			// must match that enum. Index 1 is the one forced for spray or OxyVap.
			this.cbo_FinsType.Setup(new string[] {GeneralData.FinsType_1, 
												  GeneralData.FinsType_2 }, 0);
			// The index is passed on as installationMode, so the order here is the calculator's
			// order.
			this.cbo_InstallationType.Setup(new string[] {Selection.InstallationType_0, 
														  Selection.InstallationType_1, 
														  Selection.InstallationType_2 }, 0);
			// Index 0 means no limiter and locks SoundCheck. The index itself becomes
			// soundLimiterType.
			this.cbo_SoundLimiterType.Setup(new string[] {Selection.OptionNo, 
														  GeneralData.SoundPower, 
														  GeneralData.SoundPressure + " Q = 1",
														  GeneralData.SoundPressure + " Q = 2"}, 0);
			int[] numlist = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
			// Display texts and values are parallel arrays, so entry "3" returns the boxed int 3
			// that Calculate unboxes.
			this.cbo_UnitNumber.Setup(numlist.Select(i => i.ToString()).ToArray(), numlist.Cast<object>().ToArray(), 0);
			// Enum value 0 is left out of the refrigerant list, so it can never be selected.
			var refrTypes = Enum.GetValues(typeof(Aldenex.RCDCSelector.Calculator.RefrigerantTypes)).Cast<int>().Where(o => o != 0).ToArray();
			// Names are shown and the int values are stored. SetOperatingData casts SelectedValue
			// back to the enum, so a member with value 3 shows its name and yields 3.
			this.cbo_Refrigerant.Setup(refrTypes.Select(o => Enum.GetName(typeof(Aldenex.RCDCSelector.Calculator.RefrigerantTypes), o)).ToArray(), refrTypes.Cast<object>().ToArray(), 0);

			this.SpeedBar.ValueChanged += SpeedBar_ValueChanged;
			this.SpeedBar.Setup(Selection.FansModulation, 100, 50, 100, "%");

			this.DimLimiters_Caption.Text = Selection.DimLimiters_Title;
			this.maxLength.Label = Selection.LengthCheck + " [" + Common.Usymb[(int)Common.ForceUnits.m] + "]";
			// Slider values are tenths of a metre because of the divisor set in
			// InitializeComponent. Each limit starts at its maximum, so 150 shows as 15.0 m.
			this.maxLength.MinValue = 0; this.maxLength.MaxValue = 150; this.maxLength.Value = 150;
			this.maxWidth.Label = Selection.WidthCheck + " [" + Common.Usymb[(int)Common.ForceUnits.m] + "]";
			this.maxWidth.MinValue = 0; this.maxWidth.MaxValue = 30; this.maxWidth.Value = 30;
			this.maxHeight.Label = Selection.HeightCheck + " [" + Common.Usymb[(int)Common.ForceUnits.m] + "]";
			this.maxHeight.MinValue = 0; this.maxHeight.MaxValue = 30; this.maxHeight.Value = 30;
			this.DimLimiters_Note.Text = Selection.DimLimiters_Note;

			// Resources are applied before the captions below, so the explicit captions are the
			// ones that stay.
			Common.ApplyResourceToControl(ResourceManagers.SelectionWiz, this.control_container);

			this.cbo_FanTypes.Caption = GeneralData.RCDC_FanTypes;
			this.cbo_FinsType.Caption = GeneralData.FinsType;
			this.cbo_FinsType.TextNote = Selection.RCDC_PaintedFinsWithAdiabaticCooling;
			this.cbo_InstallationType.Caption = Selection.InstallationType;
			this.cbo_Refrigerant.Caption = GeneralData.GasType;
			this.cbo_SoundLimiterType.Caption = GeneralData.RCDC_SoundLimiterType;
			this.cb_AxiTop.Caption = GeneralData.RCDC_AxiTop;
			this.cb_SpraySystem.Caption = GeneralData.RCDC_SpraySystem;
			this.cb_OxyVap.Caption = GeneralData.RCDC_OxyVap;
			this.AskedCapacity.Caption = Selection.CapacityPower;
			this.cbo_UnitNumber.Caption = GeneralData.RCDC_UnitNumber;
			this.AirTemperature.Caption = Selection.tempAirbsExt;
			this.LowAirTemperature.Caption = Selection.tempAirMinExt;
			this.HeightASL.Caption = Selection.HeightASL;
			this.RelativeHumidity.Caption = Selection.relHumidityIn;
			this.CondensingTemperature.Caption = Selection.tempCondens;

			// Ranges and defaults must be in place before the remote values overwrite capacity and
			// condensing temperature.
			FillUpData();

			// Values passed in from a calling calculation override the defaults and are locked, so
			// the selection matches that calculation.
			if (remoteCalculation.usable)
			{
				this.AskedCapacity.InputValue = remoteCalculation.Capacity;
				this.CondensingTemperature.InputValue = remoteCalculation.condensingTemperature;
				this.AskedCapacity.Enabled = false;
				this.CondensingTemperature.Enabled = false;
			}

			// Change handlers are attached only after the defaults and any remote values are set,
			// so the setup assignments above do not run them.
			this.cbo_FanTypes.ItemChanged += cbo_FanTypes_ItemChanged;
			this.cbo_FinsType.ItemChanged += cbo_FinsType_ItemChanged;
			this.cbo_SoundLimiterType.ItemChanged += cbo_SoundLimiterType_ItemChanged;
			this.cb_AxiTop.ToggleChanged += cb_AxiTop_ItemChanged;
			this.cb_SpraySystem.ToggleChanged += cb_SpraySystem_ItemChanged;
			this.cb_OxyVap.ToggleChanged += cb_OxyVap_ItemChanged;
			this.AirTemperature.ValueChanged += BIR_ValueChanged;
			this.LowAirTemperature.ValueChanged += BIR_ValueChanged;
			// Humidity is shown only when spray or OxyVap is checked, matching the rule in
			// config_Changed.
			this.RelativeHumidity.Visible = (this.cb_SpraySystem.Checked || this.cb_OxyVap.Checked);

			base.OnLoad(e);
		}

		/// <summary>
		/// Recolours the modulation slider and swaps its note whenever its value moves.
		/// </summary>
		void SpeedBar_ValueChanged(object sender, EventArgs e)
		{
			var _sender = sender as BasicSlider;
			Color col;
			string note;
			// Below 70 % modulation the bar turns gold with the medium note; from 70 % up it is
			// green with the high note.
			if (((BasicSlider)sender).Value < 70)
			{
				col = Color.Gold;
				note = Selection.Fans_MediumModulation;
			}
			else
			{
				col = Color.LimeGreen;
				note = Selection.Fans_HighModulation;
			}
			_sender.BarColor = col;
			_sender.NoteText = note;
		}

		/// <summary>
		/// Sets default, minimum, maximum and unit symbol for each input row, in that argument
		/// order, choosing metres or feet from the session converter.
		/// </summary>
		private void FillUpData()
		{
			// The sound limit defaults to 0 dBA within 0 to 120.
			SoundCheck.Setup(0, 0, 120, Common.Usymb[(int)Common.ForceUnits.dBA]);

			if (mSystem_converter.IsMetricLength())
			{
				BoxMethod.Setup(10, 1, 99, Common.Usymb[(int)Common.ForceUnits.m]);
			}
			else
			{
				double val, minv, maxv;
				// The 10 m default distance is expressed in feet when the session uses imperial
				// lengths.
				Unit h = 10.0.ConvertTo(Unit.Length.Meter, Unit.Length.Foot);
				val = h.Value;
				minv = h.Convert(1.0, (int)Unit.Length.Foot).Value;
				maxv = h.Convert(99.0, (int)Unit.Length.Foot).Value;
				BoxMethod.Setup(val, minv, maxv, h.UnitSymbol);
			}

			// No default and no maximum. An untouched field stays null, which Calculate rejects
			// unless a remote capacity was set.
			AskedCapacity.Setup(null, 0, null, Common.GetMemberName(() => AldenexSystem.CoolingCapacity_Chiller));
			AirTemperature.Setup(uCalc.AIR, uCalc.AIR_MIN, uCalc.AIR_MAX, Common.GetMemberName(() => AldenexSystem.AirTemperature));
			LowAirTemperature.Setup(uCalc.LOWAIR, uCalc.LOWAIR_MIN, uCalc.LOWAIR_MAX, Common.GetMemberName(() => AldenexSystem.AirTemperature));
			if (mSystem_converter.IsMetricLength())
			{
				HeightASL.Setup(0, 0, 3000, Common.Usymb[(int)Common.ForceUnits.m]);
			}
			else
			{
				// 9900 ft is about 3018 m, roughly the metric 3000 m cap.
				HeightASL.Setup(0, 0, 9900, Common.Usymb[(int)Common.ForceUnits.foot]);
			}
			// Always set up, even while hidden, so SetOperatingData finds a value.
			RelativeHumidity.Setup(uCalc.HUMIDITY, uCalc.HUMIDITY_MIN, uCalc.HUMIDITY_MAX, Common.Usymb[(int)Common.ForceUnits.Percentage]);
			// Default and range come from the uCalc members shown here.
			CondensingTemperature.Setup(uCalc.EVAPORATING, uCalc.EVAPORATING_MIN, uCalc.EVAPORATING_MAX, Common.GetMemberName(() => AldenexSystem.AirTemperature));
		}

		void cbo_FanTypes_ItemChanged(object sender, BasicComboRow.SelectedItem e)
		{
			// Indices 0, 2 and 4 are All, inverter single-phase and inverter three-phase,
			// following the Setup order in OnLoad. The modulation slider applies only to these
			// choices.
			SpeedBar.Visible = cbo_FanTypes.SelectedIndex == 0 || cbo_FanTypes.SelectedIndex == 2 || cbo_FanTypes.SelectedIndex == 4;
		}

		/// <summary>
		/// Runs on every user change of fin type while the pairing rule is active.
		/// </summary>
		void cbo_FinsType_ItemChanged(object sender, BasicComboRow.SelectedItem e)
		{
			// Index 1 is the fin type required with spray or OxyVap cooling. Any other choice is
			// put back to 1 while either option is on, and index 1 itself needs no check.
			if (this.cbo_FinsType.SelectedIndex == 1) return;
			if (cb_SpraySystem.Checked || cb_OxyVap.Checked)
			{
				this.cbo_FinsType.SelectedIndex = 1;
			}
		}

		void cbo_SoundLimiterType_ItemChanged(object sender, BasicComboRow.SelectedItem e)
		{
			// Without a sound limiter the limit is reset to 0 and locked, so no stale limit
			// reaches the calculator.
			if (cbo_SoundLimiterType.SelectedIndex == 0)
			{
				SoundCheck.Value = 0;
				SoundCheck.Enabled = false;
			}
			else
			{
				SoundCheck.Enabled = true;
			}
		}

		/// <summary>
		/// AxiTop has no rule of its own here. It only re-applies the shared rules in
		/// config_Changed.
		/// </summary>
		private void cb_AxiTop_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
		{
			config_Changed();
		}

		private void cb_SpraySystem_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
		{
			// Spray and OxyVap are mutually exclusive, so checking one clears the other.
			if(cb_SpraySystem.Checked) cb_OxyVap.Checked = false;
			config_Changed();
		}

		private void cb_OxyVap_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
		{
			if (cb_OxyVap.Checked) cb_SpraySystem.Checked = false;
			config_Changed();
		}

		/// <summary>
		/// Shared rule set for the three toggles. It updates uCalc's minimum temperatures, enforces
		/// the fin type and toggles the humidity row.
		/// </summary>
		private void config_Changed()
		{
			uCalc.SetMinimumAirTemperature(cb_SpraySystem.Checked || cb_OxyVap.Checked);
			// The same index set as the SpeedBar visibility rule. Keep the two in step with the
			// fan type list order.
			uCalc.SetMinimumLowAirTemperature(cbo_FanTypes.SelectedIndex == 0 || 
												cbo_FanTypes.SelectedIndex == 2 || 
												cbo_FanTypes.SelectedIndex == 4);

			if (cb_SpraySystem.Checked || cb_OxyVap.Checked)
			{
				// Switching on spray or OxyVap forces fin type 1 and shows the humidity input,
				// which only these options use.
				if (cbo_FinsType.SelectedIndex != 1) cbo_FinsType.SelectedIndex = 1;
				RelativeHumidity.Visible = true;
			}
			else
			{
				RelativeHumidity.Visible = false;
			}
		}

		/// <summary>
		/// Handles the measure system and Calculate buttons. Each sets handled so BackPanel does
		/// not act on the click as well.
		/// </summary>
		private void BottomButtons_Click(object sender, ButtonsArgs e)
		{
			if (e.FiredButton == BottomButtons.ChangeMeasureSystem)
			{
				e.handled = true;
				// Without a chosen system there is nothing to switch to. The click is still marked
				// handled.
				if (e.Data == null) return;
				// Choosing the system already in use is ignored, so values are not converted
				// again.
				if (mSystem == MeasureSystems.International && (MeasureSystems)e.Data == MeasureSystems.International) return;
				if (mSystem == MeasureSystems.Imperial && (MeasureSystems)e.Data == MeasureSystems.Imperial) return;
				if (mSystem == MeasureSystems.UserDefined && (MeasureSystems)e.Data == MeasureSystems.UserDefined) return;
				// Any other value is stored and applied, including Aldenex, which
				// UpdateMeasureSystem handles in its switch.
				mSystem = (MeasureSystems)e.Data;
				UpdateMeasureSystem();
			}
			if (e.FiredButton == BottomButtons.Calculate)
			{
				e.handled = true;

				int askedCapacity, unitNumber, volt, fanThermalPercentage, installationMode;
				int soundLimiterType, soundLimiterPressure;
				int maxPipeLegth, maxPipeLift, maxPipeCut;

				// Both null and zero stop here. Later code divides by askedCapacity and calls
				// InputValue.Value on it.
				if (AskedCapacity.InputValue == null || AskedCapacity.InputValue == 0)
				{
					MessageBox.Show(this, Selection.CapacityPower_NotZero, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				// Capacity is truncated to an integer before sizing.
				askedCapacity = (int)AskedCapacity.InputValue.Value;
				// SelectedValue holds the boxed int from numlist, giving 1 to 10 units.
				unitNumber = (int)this.cbo_UnitNumber.SelectedValue;
				// The fan type index 0 to 4 goes to the calculator as volt unchanged.
				volt = this.cbo_FanTypes.SelectedIndex;
				// The modulation percentage from the slider, whether or not the slider is visible.
				fanThermalPercentage = this.SpeedBar.Value;
				installationMode = this.cbo_InstallationType.SelectedIndex;
				soundLimiterType = this.cbo_SoundLimiterType.SelectedIndex;
				// Stays 0 when the limiter is off, because cbo_SoundLimiterType_ItemChanged resets
				// it.
				soundLimiterPressure = this.SoundCheck.Value;
				// The limit sliders divide their display by ten, so a slider value of 150 is shown
				// as 15.0 and is passed on here as 15000. Width and height work the same way: 30
				// is shown as 3.0 and passed as 3000.
				maxPipeLegth = maxLength.Value * 100;
				maxPipeLift = maxWidth.Value * 100;
				maxPipeCut = maxHeight.Value * 100;

				// UnitData must be rebuilt from the current inputs before sizing, because sizeUnit
				// reads it and writes its messages into it.
				SetOperatingData();

				// UnitList is passed by reference, and the grid and detail views read the selected
				// units from it afterwards.
				Aldenex.RCDCSelector.remote_condensers sc = new Aldenex.RCDCSelector.remote_condensers(ref UnitList, unit_code);

				// The cursor is reset on both the failure and the success path before any dialog
				// or result panel appears.
				this.Cursor = Cursors.WaitCursor;
				if (!sc.sizeUnit(this.UnitData, askedCapacity, unitNumber, volt, fanThermalPercentage, installationMode, 
											soundLimiterType, soundLimiterPressure, maxPipeLegth, maxPipeLift, maxPipeCut))
				{
					this.Cursor = Cursors.Default;
					// Failure text combines the generic no-selection message with the calculator's
					// own messages.
					MessageBox.Show(this.FindForm(), Selection.noSelection + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, Common.GetErrorText(this.UnitData.Messages).ToArray()), Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				this.Cursor = Cursors.Default;

				// The result panel shows only the save button and hides its input area, so only
				// the grid is visible.
				BackPanel _result = new BackPanel();
				BasicGrid _grid = new BasicGrid();
				_grid.Dock = DockStyle.Fill;
				_grid.ScrollBars = ScrollBars.Both;
				_grid.FullRowSelect = true;
				// Double-click opens the detail panel for the unit in that row.
				_grid.CellDoubleClick += new DataGridViewCellEventHandler(GridItem_CellDoubleClick);
				_result.Title = this.Title;
				_result.Name = "calc_results";
				_result.ShowButtons = BottomButtons.SaveToDisk;
				_result.control_container.Visible = false;
				// The grid is filled before the empty-result check, so an empty grid never gets
				// shown.
				FillResultsGrid(_grid, askedCapacity, unitNumber);

				// A successful sizing can still produce no rows. In that case no result panel is
				// shown.
				if (_grid.Rows.Count == 0)
				{
					MessageBox.Show(this, Selection.noSelection, Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				// The panel is shown before the grid is added, so ResizeWidth works on a grid that
				// is already placed.
				_result.Show(this.Parent);
				_result.data_container.Controls.Add(_grid);
				_grid.ResizeWidth();
				_grid.ClearSelection();
				_grid.Focus();
			}
		}

		/// <summary>
		/// Opens a Check_RC detail panel for the double-clicked unit in a new tab beside the tab
		/// that holds this panel.
		/// </summary>
		private void GridItem_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// A negative row index means the header was clicked, which has no unit.
			if (e.RowIndex < 0) return;
			// Risale il controllo padre
			TabControl myTab = (TradeWright.UI.Forms.TabControlExtra)Common.FindControl<TabPage>(this).Parent;

			// Reads the hidden index column rather than using RowIndex, because sorting reorders
			// the rows but not UnitList.
			int theIndex = int.Parse(((BasicGrid)sender).Rows[e.RowIndex].Cells[0].Value.ToString());
			// The new page is added and selected before Check_RC is shown in it.
			TabPage mySubPage = new TabPage();
			myTab.TabPages.Add(mySubPage);
			myTab.SelectedTab = mySubPage;
			Tools.Check_RC _chk = new Tools.Check_RC(UnitList[theIndex]);
			_chk.Title = UnitList[theIndex].CommercialCode;
			_chk.Show(mySubPage);
		}

		/// <summary>
		/// Keeps LowAirTemperature at or below AirTemperature whichever of the two is edited.
		/// </summary>
		void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
		{
			if (sender is BasicInputRow)
			{
				double? val, val2;

				if ((BasicInputRow)sender == AirTemperature)
				{
					val = AirTemperature.InputValue;
					val2 = LowAirTemperature.InputValue;
					// Keeps the low air temperature from exceeding the air temperature; in both
					// branches the low value is raised or lowered to the air value. Comparisons
					// with a null operand are false, so an empty field changes nothing.
					if (val < val2 && val != null && val2 != null)
					{
						// If this assignment raises ValueChanged again, both values are then
						// equal, so neither branch fires and there is no loop.
						LowAirTemperature.InputValue = AirTemperature.InputValue;
					}
				}
				// For example, entering a low value of 40 with an air value of 35 resets the low
				// value to 35.
				if ((BasicInputRow)sender == LowAirTemperature)
				{
					val = LowAirTemperature.InputValue;
					val2 = AirTemperature.InputValue;
					if (val > val2 && val != null && val2 != null)
					{
						LowAirTemperature.InputValue = AirTemperature.InputValue;
					}
				}
			}
		}

		/// <summary>
		/// Switches the session converter to the chosen system. Temperature and capacity rows
		/// convert themselves through their MeasureSystem property, but box distance and altitude
		/// are converted here by hand.
		/// </summary>
		private void UpdateMeasureSystem()
		{
			// The length unit is captured before switching, so the box distance and altitude are
			// converted only when metric and imperial length actually change.
			bool oldLength = mSystem_converter.IsMetricLength();
			switch (mSystem)
			{
				case MeasureSystems.Aldenex:
					mSystem_converter.SetAldenexSystem();
					break;
				case MeasureSystems.UserDefined:
					// UserDefined replaces the converter object instead of reconfiguring the
					// current one.
					mSystem_converter = MySession.Current.UserSystem;
					break;
				case MeasureSystems.Imperial:
					mSystem_converter.SetImperialSystem();
					break;
				case MeasureSystems.International:
					mSystem_converter.SetInternationalSystem();
					break;
				default:
					// An unknown system leaves the converter and all inputs untouched.
					return;
			}
			// Only these four rows follow the system this way. BoxMethod and HeightASL change only
			// through the length branch below.
			AskedCapacity.MeasureSystem = mSystem;
			AirTemperature.MeasureSystem = mSystem;
			LowAirTemperature.MeasureSystem = mSystem;
			CondensingTemperature.MeasureSystem = mSystem;

			if (oldLength != mSystem_converter.IsMetricLength())
			{
				if (mSystem_converter.IsMetricLength())
				{
					// Converts the current entries before resetting the ranges, so the user's
					// values carry over into the new unit.
					Unit h = BoxMethod.InputValue.Value.ConvertTo(Unit.Length.Foot, Unit.Length.Meter);
					BoxMethod.Setup(h.Value, 0, 99, Common.Usymb[(int)Common.ForceUnits.m]);
					h = HeightASL.InputValue.Value.ConvertTo(Unit.Length.Foot, Unit.Length.Meter);
					HeightASL.Setup(h.Value, 0, 3000, Common.Usymb[(int)Common.ForceUnits.m]);
				}
				else
				{
					// For example, 10 m becomes about 32.8 ft, and the box distance range keeps
					// the numbers 0 to 99 in the new unit.
					Unit h = BoxMethod.InputValue.Value.ConvertTo(Unit.Length.Meter, Unit.Length.Foot);
					BoxMethod.Setup(h.Value, 0, 99, Common.Usymb[(int)Common.ForceUnits.foot]);
					h = HeightASL.InputValue.Value.ConvertTo(Unit.Length.Meter, Unit.Length.Foot);
					HeightASL.Setup(h.Value, 0, 9900, Common.Usymb[(int)Common.ForceUnits.foot]);
				}
			}
		}

		/// <summary>
		/// Builds a fresh input record for each calculation, converting lengths to metres where the
		/// session uses imperial units.
		/// </summary>
		private void SetOperatingData()
		{
			// Every input row read below must hold a value. An empty one makes .Value throw
			// InvalidOperationException.
			UnitData = new Aldenex.RCDCSelector.Calculator.sRCDC();

			// SelectedValue is the boxed int stored in OnLoad, so the cast gives back the enum
			// member shown by name.
			UnitData.Refrigerant = (Aldenex.RCDCSelector.Calculator.RefrigerantTypes)this.cbo_Refrigerant.SelectedValue;
			UnitData.Exchangers.FinsType = (Aldenex.RCDCSelector.Calculator.FinsTypes)this.cbo_FinsType.SelectedIndex;

			UnitData.Results.Fans.InletTemperature = AirTemperature.InputValue.Value;
			UnitData.Results.Fans.LowTemperature = LowAirTemperature.InputValue.Value;

			if (mSystem_converter.IsMetricLength())
			{
				// Metric altitude is truncated, so 1234.7 m becomes 1234.
				UnitData.Results.Fans.HeightASL = (int)HeightASL.InputValue.Value;
			}
			else
			{
				// The calculator takes altitude in metres, so imperial input is converted and
				// truncated to whole metres.
				UnitData.Results.Fans.HeightASL = (int)(HeightASL.InputValue.Value.ConvertTo(Unit.Length.Foot, Unit.Length.Meter)).FullValue;
			}

			// Read even when the row is hidden, so the calculator gets the last or default
			// humidity.
			UnitData.Results.Fans.Humidity = RelativeHumidity.InputValue.Value;
			UnitData.Results.Exchangers.CondensingTemperature = CondensingTemperature.InputValue.Value;

			if (mSystem_converter.IsMetricLength())
			{
				UnitData.Sounds.PressureDistance = (int)BoxMethod.InputValue.Value;
			}
			else
			{
				// The sound pressure distance is also passed in whole metres, truncated.
				UnitData.Sounds.PressureDistance = (int)BoxMethod.InputValue.Value.ConvertTo(Unit.Length.Foot, Unit.Length.Meter).Value;
			}

			// Plain flags. Their pairing rules are enforced by the toggle handlers, not here.
			UnitData.Results.AxiTop.isOnBoard = cb_AxiTop.Checked;
			UnitData.Results.SpraySystem.isOnBoard = cb_SpraySystem.Checked;
			UnitData.Results.OxyVap.isOnBoard = cb_OxyVap.Checked;
		}

		/// <summary>
		/// Adds one row per unit that the sizing left in UnitList. Values are converted from the
		/// system units to the session units for display.
		/// </summary>
		private void FillResultsGrid(BasicGrid rGrid, int askedCapacity, int unitNumber)
		{
			// One list is reused for every row. ToArray copies it before Clear runs again.
			List<string> row = new List<string>();

			// Layout stays suspended until the columns, rows and sort are all done.
			rGrid.SuspendLayout();
			rGrid.AddTextColumn("index", "", "", StringAlignment.Near, Color.White, Color.Black);
			// Column 0 carries the UnitList index for double-click lookup and is never shown.
			rGrid.Columns[0].Visible = false;
			rGrid.AddTextColumn("Code", Selection.calc_UnitModel, null, StringAlignment.Near, Color.White, Color.Black, true);
			// The model code stays visible while the other columns scroll.
			rGrid.Columns[1].Frozen = true;
			// The index-number column is shown only when the user's setting asks for it.
			rGrid.AddTextColumn("Nindex", Selection.IndexNumber, "n.i.", Color.White, Color.Black, true);
			rGrid.Columns[2].Visible = MySession.Current.User.ShowIndexes;
			// Converting 1.0 serves only to get the session unit symbol for the header. The values
			// are converted per row below.
			rGrid.AddTextColumn("capacity", Selection.CapacityPower, 1.0.ConvertTo(AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).UnitSymbol, Color.White, Color.Black, true);
			rGrid.AddTextColumn("capacityDiff", Selection.ValueDeviation, Common.Usymb[(int)Common.ForceUnits.Percentage], Color.White, Color.Black, true);
			rGrid.AddTextColumn("energyLabel", Selection.EnergyLabel_Calculation, null, Color.White, Color.Black, true);
			rGrid.AddTextColumn("fanSpeed", Selection.FanSpeed, Common.Usymb[(int)Common.ForceUnits.rpm], Color.White, Color.Black, true);
			rGrid.AddTextColumn("inverter", Selection.calc_UnitCompressor_inverter, null, Color.White, Color.Black, true);
			rGrid.AddTextColumn("SoundPower", Selection.SoundPower, Common.Usymb[(int)Common.ForceUnits.dBA], Color.White, Color.Black, true);
			rGrid.AddTextColumn("SoundPressureQ1", Selection.SoundPressure + " Q = 1", Common.Usymb[(int)Common.ForceUnits.dBA], Color.White, Color.Black, true);
			rGrid.AddTextColumn("SoundPressureQ2", Selection.SoundPressure + " Q = 2", Common.Usymb[(int)Common.ForceUnits.dBA], Color.White, Color.Black, true);
			rGrid.AddTextColumn("powerSupply", GeneralData.PowerSupply, null, Color.White, Color.Black, true);
			rGrid.AddTextColumn("power", Selection.AbsorbedPower, 1.0.ConvertTo(AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).UnitSymbol, Color.White, Color.Black, true);
			rGrid.AddTextColumn("current", Selection.InputCurrent, Common.Usymb[(int)Common.ForceUnits.A], Color.White, Color.Black, true);
			rGrid.AddTextColumn("dim_A", GeneralData.Dimension_A, 1.0.ConvertTo(AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
			rGrid.AddTextColumn("dim_B", GeneralData.Dimension_B, 1.0.ConvertTo(AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
			rGrid.AddTextColumn("dim_C", GeneralData.Dimension_C, 1.0.ConvertTo(AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
			rGrid.AddTextColumn("weight", GeneralData.Weight, 1.0.ConvertTo(AldenexSystem.Weight, mSystem_converter.Weight).UnitSymbol, Color.White, Color.Black, true);

			foreach (Aldenex.RCDCSelector.Calculator.sRCDC item in UnitList)
			{
				row.Clear();
				// The hidden first column stores the unit's position in UnitList. The grid is
				// later sorted by code, so this stored index is the only reliable link from a row
				// back to its unit.
				row.Add(UnitList.IndexOf(item).ToString());
				row.Add(item.CommercialCode);
				// Grouped with up to two decimals, so 1234.5 gives 1,234.5 under a culture that
				// uses commas for grouping.
				row.Add(item.Rate.ToString("#,##0.##"));
				row.Add(((double)item.Results.Capacity).ConvertTo(AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).ToString());
				// Deviation in percent of the combined capacity of all units from the requested
				// one, rounded to a whole number. For example, 52 per unit × 2 units against 100
				// requested gives (104 − 100) / 100 × 100 = 4. The division by zero cannot happen
				// because the Calculate handler rejects a zero capacity.
				row.Add(((int)Math.Round((double)(item.Results.Capacity * unitNumber - askedCapacity) / (double)askedCapacity * 100, 0)).ToString());
				row.Add(Aldenex.RCDCSelector.Calculator.EnergyEfficiencyClass(item.Results.Capacity, item.Results.AbsorbedPower));
				// Inverter fans add their working percentage, for example a speed of 900 at 80 %
				// shows as 900 (80%).
				row.Add(item.Fans.Speed.ToString() + (item.Fans.isInverter ? " (" + item.Fans.WorkPercentage.ToString() + "%)" : ""));
				row.Add((item.Fans.isInverter ? valnoLio.LocMain.button_Yes : valnoLio.LocMain.button_No));
				row.Add(item.Sounds.Power.ToString("0.00"));
				row.Add(item.Sounds.PressureQ1.ToString("0.00"));
				row.Add(item.Sounds.PressureQ2.ToString("0.00"));
				// Picks the PowerSupply_Neutral or PowerSupply_noNeutral resource text and fills
				// it with volt, phases and hertz in that order.
				row.Add(String.Format(Common.ResX(ResourceManagers.Messages, "PowerSupply_" + (item.Fans.hasNeutral ? "" : "no") + "Neutral"), item.Fans.volt, item.Fans.phases, item.Fans.hertz));
				row.Add(((double)item.Results.AbsorbedPower).ConvertTo(AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).ToString());
				row.Add(item.Results.Current.ToString("0.00"));
				row.Add(((double)item.Dimensions.A).ConvertTo(AldenexSystem.Length, mSystem_converter.Length).ToString());
				row.Add(((double)item.Dimensions.B).ConvertTo(AldenexSystem.Length, mSystem_converter.Length).ToString());
				row.Add(((double)item.Dimensions.C).ConvertTo(AldenexSystem.Length, mSystem_converter.Length).ToString());
				row.Add(((double)item.Dimensions.Weight).ConvertTo(AldenexSystem.Weight, mSystem_converter.Weight).ToString());

				rGrid.AddRow(row.ToArray());
			}

			// Rows are ordered by commercial code, which is why the hidden index column is needed.
			rGrid.Sort(rGrid.Columns["Code"], ListSortDirection.Ascending);
			rGrid.ResumeLayout();
		}

		/// <summary>
		/// Disposes the designer container, then lets BackPanel dispose the controls.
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
		/// Designer layout. Slider values here, such as maxLength at 15, are replaced in OnLoad by
		/// the maxima 150, 30 and 30.
		/// </summary>
		private void InitializeComponent()
		{
			ColorPack colorPack1 = new ColorPack();
			ColorPack colorPack2 = new ColorPack();
			ColorPack colorPack3 = new ColorPack();
			ColorPack colorPack4 = new ColorPack();
			ColorLinearGradient colorLinearGradient1 = new ColorLinearGradient();
			ColorPack colorPack5 = new ColorPack();
			ColorPack colorPack6 = new ColorPack();
			ColorPack colorPack7 = new ColorPack();
			ColorPack colorPack8 = new ColorPack();
			ColorLinearGradient colorLinearGradient2 = new ColorLinearGradient();
			ColorPack colorPack9 = new ColorPack();
			ColorPack colorPack10 = new ColorPack();
			ColorPack colorPack11 = new ColorPack();
			ColorPack colorPack12 = new ColorPack();
			ColorLinearGradient colorLinearGradient3 = new ColorLinearGradient();
			this.SoundCheck = new BasicSlider();
			this.cbo_FanTypes = new BasicComboRow();
			this.cbo_InstallationType = new BasicComboRow();
			this.cbo_FinsType = new BasicComboRow();
			this.BoxMethod = new BasicInputRow();
			this.cbo_SoundLimiterType = new BasicComboRow();
			this.cb_SpraySystem = new BasicToggleRow();
			this.cb_AxiTop = new BasicToggleRow();
			this.cb_OxyVap = new BasicToggleRow();
			this.RelativeHumidity = new BasicInputRow();
			this.HeightASL = new BasicInputRow();
			this.LowAirTemperature = new BasicInputRow();
			this.AirTemperature = new BasicInputRow();
			this.CondensingTemperature = new BasicInputRow();
			this.AskedCapacity = new BasicInputRow();
			this.cbo_UnitNumber = new BasicComboRow();
			this.cbo_Refrigerant = new BasicComboRow();
			this.SpeedBar = new BasicSlider();
			this.DimLimiters = new System.Windows.Forms.Panel();
			this.maxHeight = new CustomTrackBar();
			this.maxWidth = new CustomTrackBar();
			this.maxLength = new CustomTrackBar();
			this.DimLimiters_Note = new System.Windows.Forms.Label();
			this.DimLimiters_Caption = new System.Windows.Forms.Label();
			this.control_container.SuspendLayout();
			this.data_container.SuspendLayout();
			this.DimLimiters.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel_left
			// 
			this.panel_left.Size = new System.Drawing.Size(333, 590);
			// 
			// control_container
			// 
			this.control_container.Controls.Add(this.CondensingTemperature);
			this.control_container.Controls.Add(this.RelativeHumidity);
			this.control_container.Controls.Add(this.HeightASL);
			this.control_container.Controls.Add(this.LowAirTemperature);
			this.control_container.Controls.Add(this.AirTemperature);
			this.control_container.Controls.Add(this.cbo_UnitNumber);
			this.control_container.Controls.Add(this.AskedCapacity);
			this.control_container.Controls.Add(this.cb_OxyVap);
			this.control_container.Controls.Add(this.cb_SpraySystem);
			this.control_container.Controls.Add(this.cb_AxiTop);
			this.control_container.Controls.Add(this.DimLimiters);
			this.control_container.Controls.Add(this.SoundCheck);
			this.control_container.Controls.Add(this.cbo_SoundLimiterType);
			this.control_container.Controls.Add(this.BoxMethod);
			this.control_container.Controls.Add(this.cbo_Refrigerant);
			this.control_container.Controls.Add(this.cbo_InstallationType);
			this.control_container.Controls.Add(this.cbo_FinsType);
			this.control_container.Controls.Add(this.SpeedBar);
			this.control_container.Controls.Add(this.cbo_FanTypes);
			this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
			this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
			this.control_container.Size = new System.Drawing.Size(512, 1443);
			// 
			// data_container
			// 
			this.data_container.Size = new System.Drawing.Size(528, 591);
			// 
			// SoundCheck
			// 
			this.SoundCheck.BackColor = System.Drawing.Color.White;
			this.SoundCheck.Caption = "caption";
			this.SoundCheck.Dock = System.Windows.Forms.DockStyle.Top;
			this.SoundCheck.Location = new System.Drawing.Point(0, 473);
			this.SoundCheck.MinimumSize = new System.Drawing.Size(430, 61);
			this.SoundCheck.Name = "SoundCheck";
			this.SoundCheck.NoteText = "label1";
			this.SoundCheck.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.SoundCheck.ShowNote = true;
			this.SoundCheck.Size = new System.Drawing.Size(512, 61);
			this.SoundCheck.SliderSize = new System.Drawing.Size(9, 15);
			this.SoundCheck.TabIndex = 7;
			this.SoundCheck.Value = 50;
			// 
			// cbo_FanTypes
			// 
			this.cbo_FanTypes.BackColor = System.Drawing.Color.White;
			this.cbo_FanTypes.Caption = "caption";
			this.cbo_FanTypes.Dock = System.Windows.Forms.DockStyle.Top;
			this.cbo_FanTypes.Hidden = new bool[0];
			this.cbo_FanTypes.Items = new string[0];
			this.cbo_FanTypes.Location = new System.Drawing.Point(0, 25);
			this.cbo_FanTypes.Name = "cbo_FanTypes";
			this.cbo_FanTypes.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.cbo_FanTypes.SelectedIndex = -1;
			this.cbo_FanTypes.Size = new System.Drawing.Size(512, 61);
			this.cbo_FanTypes.TabIndex = 0;
			this.cbo_FanTypes.TextNote = "";
			// 
			// cbo_InstallationType
			// 
			this.cbo_InstallationType.BackColor = System.Drawing.Color.White;
			this.cbo_InstallationType.Caption = "caption";
			this.cbo_InstallationType.Dock = System.Windows.Forms.DockStyle.Top;
			this.cbo_InstallationType.Hidden = new bool[0];
			this.cbo_InstallationType.Items = new string[0];
			this.cbo_InstallationType.Location = new System.Drawing.Point(0, 229);
			this.cbo_InstallationType.Name = "cbo_InstallationType";
			this.cbo_InstallationType.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.cbo_InstallationType.SelectedIndex = -1;
			this.cbo_InstallationType.Size = new System.Drawing.Size(512, 61);
			this.cbo_InstallationType.TabIndex = 3;
			this.cbo_InstallationType.TextNote = "";
			// 
			// cbo_FinsType
			// 
			this.cbo_FinsType.BackColor = System.Drawing.Color.White;
			this.cbo_FinsType.Caption = "caption";
			this.cbo_FinsType.Dock = System.Windows.Forms.DockStyle.Top;
			this.cbo_FinsType.Hidden = new bool[0];
			this.cbo_FinsType.Items = new string[0];
			this.cbo_FinsType.Location = new System.Drawing.Point(0, 168);
			this.cbo_FinsType.Name = "cbo_FinsType";
			this.cbo_FinsType.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.cbo_FinsType.SelectedIndex = -1;
			this.cbo_FinsType.Size = new System.Drawing.Size(512, 61);
			this.cbo_FinsType.TabIndex = 2;
			this.cbo_FinsType.TextNote = "";
			// 
			// BoxMethod
			// 
			this.BoxMethod.BackColor = System.Drawing.Color.White;
			this.BoxMethod.Caption = "caption";
			this.BoxMethod.Dock = System.Windows.Forms.DockStyle.Top;
			this.BoxMethod.InputValue = 0D;
			this.BoxMethod.Location = new System.Drawing.Point(0, 351);
			this.BoxMethod.Name = "BoxMethod";
			this.BoxMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.BoxMethod.ShowCaption = true;
			this.BoxMethod.ShowPercentage = false;
			this.BoxMethod.ShowSymbolPane = true;
			this.BoxMethod.Size = new System.Drawing.Size(512, 61);
			this.BoxMethod.TabIndex = 5;
			this.BoxMethod.TextNote = "";
			// 
			// cbo_SoundLimiterType
			// 
			this.cbo_SoundLimiterType.BackColor = System.Drawing.Color.White;
			this.cbo_SoundLimiterType.Caption = "caption";
			this.cbo_SoundLimiterType.Dock = System.Windows.Forms.DockStyle.Top;
			this.cbo_SoundLimiterType.Hidden = new bool[0];
			this.cbo_SoundLimiterType.Items = new string[0];
			this.cbo_SoundLimiterType.Location = new System.Drawing.Point(0, 412);
			this.cbo_SoundLimiterType.Name = "cbo_SoundLimiterType";
			this.cbo_SoundLimiterType.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.cbo_SoundLimiterType.SelectedIndex = -1;
			this.cbo_SoundLimiterType.Size = new System.Drawing.Size(512, 61);
			this.cbo_SoundLimiterType.TabIndex = 6;
			this.cbo_SoundLimiterType.TextNote = "";
			// 
			// cb_SpraySystem
			// 
			this.cb_SpraySystem.BackColor = System.Drawing.Color.White;
			this.cb_SpraySystem.Caption = "caption";
			this.cb_SpraySystem.Checked = false;
			this.cb_SpraySystem.Dock = System.Windows.Forms.DockStyle.Top;
			this.cb_SpraySystem.Location = new System.Drawing.Point(0, 896);
			this.cb_SpraySystem.MinimumSize = new System.Drawing.Size(430, 52);
			this.cb_SpraySystem.Name = "cb_SpraySystem";
			this.cb_SpraySystem.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.cb_SpraySystem.PullRight = false;
			this.cb_SpraySystem.Size = new System.Drawing.Size(512, 52);
			this.cb_SpraySystem.TabIndex = 12;
			// 
			// cb_AxiTop
			// 
			this.cb_AxiTop.BackColor = System.Drawing.Color.White;
			this.cb_AxiTop.Caption = "caption";
			this.cb_AxiTop.Checked = false;
			this.cb_AxiTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.cb_AxiTop.Location = new System.Drawing.Point(0, 844);
			this.cb_AxiTop.MinimumSize = new System.Drawing.Size(430, 52);
			this.cb_AxiTop.Name = "cb_AxiTop";
			this.cb_AxiTop.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.cb_AxiTop.PullRight = false;
			this.cb_AxiTop.Size = new System.Drawing.Size(512, 52);
			this.cb_AxiTop.TabIndex = 11;
			// 
			// cb_OxyVap
			// 
			this.cb_OxyVap.BackColor = System.Drawing.Color.White;
			this.cb_OxyVap.Caption = "caption";
			this.cb_OxyVap.Checked = false;
			this.cb_OxyVap.Dock = System.Windows.Forms.DockStyle.Top;
			this.cb_OxyVap.Location = new System.Drawing.Point(0, 948);
			this.cb_OxyVap.MinimumSize = new System.Drawing.Size(430, 52);
			this.cb_OxyVap.Name = "cb_OxyVap";
			this.cb_OxyVap.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.cb_OxyVap.PullRight = false;
			this.cb_OxyVap.Size = new System.Drawing.Size(512, 52);
			this.cb_OxyVap.TabIndex = 13;
			// 
			// RelativeHumidity
			// 
			this.RelativeHumidity.BackColor = System.Drawing.Color.White;
			this.RelativeHumidity.Caption = "caption";
			this.RelativeHumidity.Dock = System.Windows.Forms.DockStyle.Top;
			this.RelativeHumidity.InputValue = 0D;
			this.RelativeHumidity.Location = new System.Drawing.Point(0, 1305);
			this.RelativeHumidity.MinimumSize = new System.Drawing.Size(430, 61);
			this.RelativeHumidity.Name = "RelativeHumidity";
			this.RelativeHumidity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.RelativeHumidity.ShowCaption = true;
			this.RelativeHumidity.ShowPercentage = false;
			this.RelativeHumidity.ShowSymbolPane = true;
			this.RelativeHumidity.Size = new System.Drawing.Size(512, 61);
			this.RelativeHumidity.TabIndex = 19;
			this.RelativeHumidity.TextNote = "";
			// 
			// HeightASL
			// 
			this.HeightASL.BackColor = System.Drawing.Color.White;
			this.HeightASL.Caption = "caption";
			this.HeightASL.Dock = System.Windows.Forms.DockStyle.Top;
			this.HeightASL.InputValue = null;
			this.HeightASL.Location = new System.Drawing.Point(0, 1244);
			this.HeightASL.Name = "HeightASL";
			this.HeightASL.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.HeightASL.ShowCaption = true;
			this.HeightASL.ShowPercentage = false;
			this.HeightASL.ShowSymbolPane = true;
			this.HeightASL.Size = new System.Drawing.Size(512, 61);
			this.HeightASL.TabIndex = 18;
			this.HeightASL.TextNote = "";
			// 
			// LowAirTemperature
			// 
			this.LowAirTemperature.BackColor = System.Drawing.Color.White;
			this.LowAirTemperature.Caption = "caption";
			this.LowAirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
			this.LowAirTemperature.InputValue = 0D;
			this.LowAirTemperature.Location = new System.Drawing.Point(0, 1183);
			this.LowAirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
			this.LowAirTemperature.Name = "LowAirTemperature";
			this.LowAirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.LowAirTemperature.ShowCaption = true;
			this.LowAirTemperature.ShowPercentage = false;
			this.LowAirTemperature.ShowSymbolPane = true;
			this.LowAirTemperature.Size = new System.Drawing.Size(512, 61);
			this.LowAirTemperature.TabIndex = 17;
			this.LowAirTemperature.TextNote = "";
			// 
			// AirTemperature
			// 
			this.AirTemperature.BackColor = System.Drawing.Color.White;
			this.AirTemperature.Caption = "caption";
			this.AirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
			this.AirTemperature.InputValue = 0D;
			this.AirTemperature.Location = new System.Drawing.Point(0, 1122);
			this.AirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
			this.AirTemperature.Name = "AirTemperature";
			this.AirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.AirTemperature.ShowCaption = true;
			this.AirTemperature.ShowPercentage = false;
			this.AirTemperature.ShowSymbolPane = true;
			this.AirTemperature.Size = new System.Drawing.Size(512, 61);
			this.AirTemperature.TabIndex = 16;
			this.AirTemperature.TextNote = "";
			// 
			// CondensingTemperature
			// 
			this.CondensingTemperature.BackColor = System.Drawing.Color.White;
			this.CondensingTemperature.Caption = "caption";
			this.CondensingTemperature.Dock = System.Windows.Forms.DockStyle.Top;
			this.CondensingTemperature.InputValue = 0D;
			this.CondensingTemperature.Location = new System.Drawing.Point(0, 1366);
			this.CondensingTemperature.MinimumSize = new System.Drawing.Size(430, 61);
			this.CondensingTemperature.Name = "CondensingTemperature";
			this.CondensingTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.CondensingTemperature.ShowCaption = true;
			this.CondensingTemperature.ShowPercentage = false;
			this.CondensingTemperature.ShowSymbolPane = true;
			this.CondensingTemperature.Size = new System.Drawing.Size(512, 61);
			this.CondensingTemperature.TabIndex = 20;
			this.CondensingTemperature.TextNote = "";
			// 
			// AskedCapacity
			// 
			this.AskedCapacity.BackColor = System.Drawing.Color.White;
			this.AskedCapacity.Caption = "caption";
			this.AskedCapacity.Dock = System.Windows.Forms.DockStyle.Top;
			this.AskedCapacity.InputValue = null;
			this.AskedCapacity.Location = new System.Drawing.Point(0, 1000);
			this.AskedCapacity.Name = "AskedCapacity";
			this.AskedCapacity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.AskedCapacity.ShowCaption = true;
			this.AskedCapacity.ShowPercentage = false;
			this.AskedCapacity.ShowSymbolPane = true;
			this.AskedCapacity.Size = new System.Drawing.Size(512, 61);
			this.AskedCapacity.TabIndex = 14;
			this.AskedCapacity.TextNote = "";
			// 
			// cbo_UnitNumber
			// 
			this.cbo_UnitNumber.BackColor = System.Drawing.Color.White;
			this.cbo_UnitNumber.Caption = "caption";
			this.cbo_UnitNumber.Dock = System.Windows.Forms.DockStyle.Top;
			this.cbo_UnitNumber.Hidden = new bool[0];
			this.cbo_UnitNumber.Items = new string[0];
			this.cbo_UnitNumber.Location = new System.Drawing.Point(0, 1061);
			this.cbo_UnitNumber.Name = "cbo_UnitNumber";
			this.cbo_UnitNumber.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.cbo_UnitNumber.SelectedIndex = -1;
			this.cbo_UnitNumber.Size = new System.Drawing.Size(512, 61);
			this.cbo_UnitNumber.TabIndex = 15;
			this.cbo_UnitNumber.TextNote = "";
			// 
			// cbo_Refrigerant
			// 
			this.cbo_Refrigerant.BackColor = System.Drawing.Color.White;
			this.cbo_Refrigerant.Caption = "caption";
			this.cbo_Refrigerant.Dock = System.Windows.Forms.DockStyle.Top;
			this.cbo_Refrigerant.Hidden = new bool[0];
			this.cbo_Refrigerant.Items = new string[0];
			this.cbo_Refrigerant.Location = new System.Drawing.Point(0, 290);
			this.cbo_Refrigerant.Name = "cbo_Refrigerant";
			this.cbo_Refrigerant.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.cbo_Refrigerant.SelectedIndex = -1;
			this.cbo_Refrigerant.Size = new System.Drawing.Size(512, 61);
			this.cbo_Refrigerant.TabIndex = 4;
			this.cbo_Refrigerant.TextNote = "";
			// 
			// SpeedBar
			// 
			this.SpeedBar.BackColor = System.Drawing.Color.White;
			this.SpeedBar.Caption = "caption";
			this.SpeedBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.SpeedBar.Location = new System.Drawing.Point(0, 86);
			this.SpeedBar.MinimumSize = new System.Drawing.Size(430, 82);
			this.SpeedBar.Name = "SpeedBar";
			this.SpeedBar.NoteText = "label1";
			this.SpeedBar.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
			this.SpeedBar.ShowNote = true;
			this.SpeedBar.Size = new System.Drawing.Size(512, 82);
			this.SpeedBar.SliderSize = new System.Drawing.Size(9, 15);
			this.SpeedBar.TabIndex = 1;
			// 
			// DimLimiters
			// 
			this.DimLimiters.Controls.Add(this.maxHeight);
			this.DimLimiters.Controls.Add(this.maxWidth);
			this.DimLimiters.Controls.Add(this.maxLength);
			this.DimLimiters.Controls.Add(this.DimLimiters_Note);
			this.DimLimiters.Controls.Add(this.DimLimiters_Caption);
			this.DimLimiters.Dock = System.Windows.Forms.DockStyle.Top;
			this.DimLimiters.Location = new System.Drawing.Point(0, 534);
			this.DimLimiters.Name = "DimLimiters";
			this.DimLimiters.Size = new System.Drawing.Size(512, 310);
			this.DimLimiters.TabIndex = 8;
			// 
			// maxHeight
			// 
			colorPack1.Border = System.Drawing.Color.LightSeaGreen;
			colorPack1.Face = System.Drawing.Color.LightSeaGreen;
			colorPack1.Highlight = System.Drawing.Color.LightSeaGreen;
			this.maxHeight.AButColor = colorPack1;
			this.maxHeight.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.maxHeight.ArrowColorDown = System.Drawing.Color.Gainsboro;
			this.maxHeight.ArrowColorHover = System.Drawing.Color.GhostWhite;
			this.maxHeight.ArrowColorUp = System.Drawing.Color.DimGray;
			colorPack2.Border = System.Drawing.Color.DarkGray;
			colorPack2.Face = System.Drawing.Color.DarkGray;
			colorPack2.Highlight = System.Drawing.Color.DarkGray;
			this.maxHeight.ColorDown = colorPack2;
			colorPack3.Border = System.Drawing.Color.DimGray;
			colorPack3.Face = System.Drawing.Color.DimGray;
			colorPack3.Highlight = System.Drawing.Color.DimGray;
			this.maxHeight.ColorHover = colorPack3;
			colorPack4.Border = System.Drawing.Color.DodgerBlue;
			colorPack4.Face = System.Drawing.Color.DodgerBlue;
			colorPack4.Highlight = System.Drawing.Color.DodgerBlue;
			this.maxHeight.ColorUp = colorPack4;
			this.maxHeight.FloatValue = false;
			this.maxHeight.FloatValueFontColor = System.Drawing.Color.Black;
			this.maxHeight.Label = "caption";
			this.maxHeight.LabelColor = System.Drawing.Color.Black;
			this.maxHeight.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this.maxHeight.LabelShow = true;
			this.maxHeight.Location = new System.Drawing.Point(10, 192);
			this.maxHeight.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.maxHeight.MaxValue = 30;
			this.maxHeight.Name = "maxHeight";
			this.maxHeight.ShowFocus = false;
			this.maxHeight.Size = new System.Drawing.Size(492, 64);
			colorLinearGradient1.ColorA = System.Drawing.Color.LimeGreen;
			colorLinearGradient1.ColorB = System.Drawing.Color.LimeGreen;
			this.maxHeight.SliderColorLow = colorLinearGradient1;
			this.maxHeight.SliderShape = CustomTrackBar.eShape.Cursor;
			this.maxHeight.SliderSize = new System.Drawing.Size(12, 20);
			this.maxHeight.SliderWidthHigh = 1F;
			this.maxHeight.SliderWidthLow = 1F;
			this.maxHeight.TabIndex = 10;
			this.maxHeight.TickInterval = 3;
			this.maxHeight.TickThickness = 1F;
			this.maxHeight.TickType = CustomTrackBar.eTickType.Down_Left;
			this.maxHeight.UpDownShow = false;
			this.maxHeight.Value = 3;
			this.maxHeight.ValueAdjusted = 0.3F;
			this.maxHeight.ValueBox = CustomTrackBar.eValueBox.Left;
			this.maxHeight.ValueBoxBorder = System.Drawing.Color.DimGray;
			this.maxHeight.ValueBoxFontColor = System.Drawing.Color.DimGray;
			this.maxHeight.ValueDivisor = CustomTrackBar.eValueDivisor.e10;
			this.maxHeight.ValueStrFormat = null;
			// 
			// maxWidth
			// 
			colorPack5.Border = System.Drawing.Color.LightSeaGreen;
			colorPack5.Face = System.Drawing.Color.LightSeaGreen;
			colorPack5.Highlight = System.Drawing.Color.LightSeaGreen;
			this.maxWidth.AButColor = colorPack5;
			this.maxWidth.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.maxWidth.ArrowColorDown = System.Drawing.Color.Gainsboro;
			this.maxWidth.ArrowColorHover = System.Drawing.Color.GhostWhite;
			this.maxWidth.ArrowColorUp = System.Drawing.Color.DimGray;
			colorPack6.Border = System.Drawing.Color.DarkGray;
			colorPack6.Face = System.Drawing.Color.DarkGray;
			colorPack6.Highlight = System.Drawing.Color.DarkGray;
			this.maxWidth.ColorDown = colorPack6;
			colorPack7.Border = System.Drawing.Color.DimGray;
			colorPack7.Face = System.Drawing.Color.DimGray;
			colorPack7.Highlight = System.Drawing.Color.DimGray;
			this.maxWidth.ColorHover = colorPack7;
			colorPack8.Border = System.Drawing.Color.DodgerBlue;
			colorPack8.Face = System.Drawing.Color.DodgerBlue;
			colorPack8.Highlight = System.Drawing.Color.DodgerBlue;
			this.maxWidth.ColorUp = colorPack8;
			this.maxWidth.FloatValue = false;
			this.maxWidth.FloatValueFontColor = System.Drawing.Color.Black;
			this.maxWidth.Label = "caption";
			this.maxWidth.LabelColor = System.Drawing.Color.Black;
			this.maxWidth.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this.maxWidth.LabelShow = true;
			this.maxWidth.Location = new System.Drawing.Point(10, 108);
			this.maxWidth.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.maxWidth.MaxValue = 30;
			this.maxWidth.Name = "maxWidth";
			this.maxWidth.ShowFocus = false;
			this.maxWidth.Size = new System.Drawing.Size(492, 64);
			colorLinearGradient2.ColorA = System.Drawing.Color.LimeGreen;
			colorLinearGradient2.ColorB = System.Drawing.Color.LimeGreen;
			this.maxWidth.SliderColorLow = colorLinearGradient2;
			this.maxWidth.SliderShape = CustomTrackBar.eShape.Cursor;
			this.maxWidth.SliderSize = new System.Drawing.Size(12, 20);
			this.maxWidth.SliderWidthHigh = 1F;
			this.maxWidth.SliderWidthLow = 1F;
			this.maxWidth.TabIndex = 9;
			this.maxWidth.TickInterval = 3;
			this.maxWidth.TickThickness = 1F;
			this.maxWidth.TickType = CustomTrackBar.eTickType.Down_Left;
			this.maxWidth.UpDownShow = false;
			this.maxWidth.Value = 3;
			this.maxWidth.ValueAdjusted = 0.3F;
			this.maxWidth.ValueBox = CustomTrackBar.eValueBox.Left;
			this.maxWidth.ValueBoxBorder = System.Drawing.Color.DimGray;
			this.maxWidth.ValueBoxFontColor = System.Drawing.Color.DimGray;
			this.maxWidth.ValueDivisor = CustomTrackBar.eValueDivisor.e10;
			this.maxWidth.ValueStrFormat = null;
			// 
			// maxLength
			// 
			colorPack9.Border = System.Drawing.Color.LightSeaGreen;
			colorPack9.Face = System.Drawing.Color.LightSeaGreen;
			colorPack9.Highlight = System.Drawing.Color.LightSeaGreen;
			this.maxLength.AButColor = colorPack9;
			this.maxLength.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.maxLength.ArrowColorDown = System.Drawing.Color.Gainsboro;
			this.maxLength.ArrowColorHover = System.Drawing.Color.GhostWhite;
			this.maxLength.ArrowColorUp = System.Drawing.Color.DimGray;
			colorPack10.Border = System.Drawing.Color.DarkGray;
			colorPack10.Face = System.Drawing.Color.DarkGray;
			colorPack10.Highlight = System.Drawing.Color.DarkGray;
			this.maxLength.ColorDown = colorPack10;
			colorPack11.Border = System.Drawing.Color.DimGray;
			colorPack11.Face = System.Drawing.Color.DimGray;
			colorPack11.Highlight = System.Drawing.Color.DimGray;
			this.maxLength.ColorHover = colorPack11;
			colorPack12.Border = System.Drawing.Color.DodgerBlue;
			colorPack12.Face = System.Drawing.Color.DodgerBlue;
			colorPack12.Highlight = System.Drawing.Color.DodgerBlue;
			this.maxLength.ColorUp = colorPack12;
			this.maxLength.FloatValue = false;
			this.maxLength.FloatValueFontColor = System.Drawing.Color.Black;
			this.maxLength.Label = "caption";
			this.maxLength.LabelColor = System.Drawing.Color.Black;
			this.maxLength.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this.maxLength.LabelShow = true;
			this.maxLength.Location = new System.Drawing.Point(10, 24);
			this.maxLength.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.maxLength.MaxValue = 150;
			this.maxLength.Name = "maxLength";
			this.maxLength.ShowFocus = false;
			this.maxLength.Size = new System.Drawing.Size(492, 64);
			colorLinearGradient3.ColorA = System.Drawing.Color.LimeGreen;
			colorLinearGradient3.ColorB = System.Drawing.Color.LimeGreen;
			this.maxLength.SliderColorLow = colorLinearGradient3;
			this.maxLength.SliderShape = CustomTrackBar.eShape.Cursor;
			this.maxLength.SliderSize = new System.Drawing.Size(12, 20);
			this.maxLength.SliderWidthHigh = 1F;
			this.maxLength.SliderWidthLow = 1F;
			this.maxLength.TabIndex = 8;
			this.maxLength.TickThickness = 1F;
			this.maxLength.TickType = CustomTrackBar.eTickType.Down_Left;
			this.maxLength.UpDownShow = false;
			this.maxLength.Value = 15;
			this.maxLength.ValueAdjusted = 1.5F;
			this.maxLength.ValueBox = CustomTrackBar.eValueBox.Left;
			this.maxLength.ValueBoxBorder = System.Drawing.Color.DimGray;
			this.maxLength.ValueBoxFontColor = System.Drawing.Color.DimGray;
			this.maxLength.ValueDivisor = CustomTrackBar.eValueDivisor.e10;
			this.maxLength.ValueStrFormat = null;
			// 
			// DimLimiters_Note
			// 
			this.DimLimiters_Note.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.DimLimiters_Note.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.DimLimiters_Note.Location = new System.Drawing.Point(7, 281);
			this.DimLimiters_Note.Name = "DimLimiters_Note";
			this.DimLimiters_Note.Size = new System.Drawing.Size(495, 15);
			this.DimLimiters_Note.TabIndex = 12;
			this.DimLimiters_Note.Text = "label1p";
			// 
			// DimLimiters_Caption
			// 
			this.DimLimiters_Caption.AutoSize = true;
			this.DimLimiters_Caption.BackColor = System.Drawing.Color.Transparent;
			this.DimLimiters_Caption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.DimLimiters_Caption.ForeColor = System.Drawing.Color.SteelBlue;
			this.DimLimiters_Caption.Location = new System.Drawing.Point(7, 4);
			this.DimLimiters_Caption.Name = "DimLimiters_Caption";
			this.DimLimiters_Caption.Size = new System.Drawing.Size(54, 17);
			this.DimLimiters_Caption.TabIndex = 9;
			this.DimLimiters_Caption.Text = "caption";
			// 
			// Calc_RC
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Name = "Calc_RC";
			this.Size = new System.Drawing.Size(890, 590);
			this.control_container.ResumeLayout(false);
			this.data_container.ResumeLayout(false);
			this.data_container.PerformLayout();
			this.DimLimiters.ResumeLayout(false);
			this.DimLimiters.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
