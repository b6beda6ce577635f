/*
 * Collects dry cooler design inputs (capacity, air and water temperatures, glycol, fan and option
 * choices, sound and size limits), runs a sizing calculation and lists the matching models in a
 * results grid. OnLoad fills the combos, sets input limits through FillUpData, can inject and lock
 * values from a caller, and then attaches the handlers that keep fields consistent. The Calculate
 * button checks capacity, builds a fresh UnitData in SetOperatingData, and has the calculator fill
 * UnitList. FillResultsGrid turns UnitList into rows, and a double-click opens one unit in a new
 * tab. UnitList, UnitData and mSystem_converter are shared across these steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Magellano.Tools
{
  /// <summary>
  /// Inputs live in the inherited control_container. Results are shown in a separate BackPanel's
  /// data_container. Bottom-button clicks arrive through the inherited ClickedButton event that
  /// InitCheck subscribes to.
  /// </summary>
  public class Calc_DC : BackPanel
  {
    /// <summary>
    /// Values a caller can hand in through the three-argument constructor. OnLoad reads only
    /// Capacity, waterTemperatureIn, waterFlow, glycolType and glycolValue, and only when usable is
    /// true.
    /// </summary>
    public class remoteCalculations
    {
      /// <summary>
      /// Set to true only by the three-argument constructor when it receives a non-null object. The
      /// other constructors set it false, so OnLoad skips the injection block.
      /// </summary>
      public bool usable;
      public int Capacity;
      public double waterTemperatureIn;
      public int waterFlow;
      /// <summary>
      /// When injected, any value other than Ethylene selects the second glycol entry.
      /// </summary>
      public Aldenex.ChillerSelector.glycolData.GlycolType glycolType;
      public int glycolValue;
    }
    /// <summary>
    /// Created up front so the field is never null. When the three-argument constructor gets a
    /// caller's instance it stores that same object, so setting usable also changes the caller's
    /// object.
    /// </summary>
    remoteCalculations remoteCalculation = new remoteCalculations();

    /// <summary>
    /// Source of the defaults and limits that FillUpData reads for the air, humidity and water
    /// rows. config_Changed passes the adiabatic and fan choices to its SetMinimum methods.
    /// </summary>
    Selection.dry_cooler._Empty uCalc = new Selection.dry_cooler._Empty();
    /// <summary>
    /// Rebuilt by SetOperatingData on every Calculate click and handed to sizeUnit. After a failed
    /// sizing its Messages become the error text.
    /// </summary>
    private Aldenex.RCDCSelector.Calculator.sRCDC UnitData;
    /// <summary>
    /// Null until the first calculation. FillResultsGrid writes each entry's position into a hidden
    /// column, and the double-click handler reads that position back to pick the unit, so positions
    /// must match the list the grid was built from.
    /// </summary>
    List<Aldenex.RCDCSelector.Calculator.sRCDC> UnitList;
    /// <summary>
    /// Stays null with the parameterless constructor. It is passed unchanged to the calculator.
    /// </summary>
    string unit_code = null;

    // measures & System
    zentaVio.Generic.MeasureSystems mSystem;
    /// <summary>
    /// Starts as the session's AppSystem object. Its IsMetricLength result decides whether distance
    /// and altitude are shown in feet and converted back to meters before sending. Its unit
    /// properties label and convert the result grid columns.
    /// </summary>
    zentaVio.Generic.MeasureSystem mSystem_converter;

    // controls
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Sound limit value sent as SoundLimiterData. FillUpData gives it a 0 to 120 dBA range, and
    /// cbo_SoundLimiterType_ItemChanged zeroes and disables it when no limiter is chosen.
    /// </summary>
    private BasicSlider SoundCheck;
    private BasicComboRow cbo_FanTypes;
    private BasicComboRow cbo_InstallationType;
    private BasicComboRow cbo_FinsType;
    /// <summary>
    /// Distance at which sound pressure is evaluated. It is shown in meters or feet but always sent
    /// to the calculator in meters as Sounds.PressureDistance.
    /// </summary>
    private BasicInputRow BoxMethod;
    private BasicComboRow cbo_SoundLimiterType;
    /// <summary>
    /// The spray system and OxyVap toggles exclude each other. Either one forces fins index 1 and
    /// shows RelativeHumidity.
    /// </summary>
    private BasicToggleRow cb_SpraySystem;
    private BasicToggleRow cb_AxiTop;
    private BasicToggleRow cb_OxyVap;
    public BasicInputRow RelativeHumidity;
    public BasicInputRow HeightASL;
    public BasicInputRow LowAirTemperature;
    public BasicInputRow AirTemperature;
    public BasicInputRow GlycolValue;
    private BasicComboRow Glycol;
    public BasicInputRow WaterFlow;
    public BasicInputRow WaterOutTemperature;
    /// <summary>
    /// Index 0 means the outlet water temperature is entered and index 1 means the flow is entered.
    /// SetOperatingData sends only the entered one.
    /// </summary>
    public BasicComboRow CalculationMethod;
    public BasicInputRow WaterInTemperature;
    /// <summary>
    /// Holds the strings 1 to 10 with matching int values, so the Calculate handler can cast
    /// SelectedValue straight to int.
    /// </summary>
    private BasicComboRow cbo_UnitNumber;
    private BasicInputRow AskedCapacity;
    private BasicInputRow MaxPressureDrops;
    /// <summary>
    /// Fan modulation percentage sent as FanModulation. Its color and note follow the 70% threshold
    /// in SpeedBar_ValueChanged. It is hidden once a fan type other than index 0, 2 or 4 is chosen,
    /// yet its value is still sent.
    /// </summary>
    private BasicSlider SpeedBar;
    private System.Windows.Forms.Panel DimLimiters;
    private System.Windows.Forms.Label DimLimiters_Caption;
    private System.Windows.Forms.Label DimLimiters_Note;
    private CustomTrackBar maxHeight;
    private CustomTrackBar maxWidth;
    private CustomTrackBar maxLength;

    /* ------------------------------ codice -------------------------*/

    public Calc_DC()
    {
      // Used when there is no unit code and no remote data. unit_code stays null and no injection
      // happens.
      InitializeComponent();
      remoteCalculation.usable = false;
      InitCheck();
    }

    /// <summary>
    /// Carries a unit code through to the calculator without remote data.
    /// </summary>
    public Calc_DC(string unitCode)
    {
      InitializeComponent();
      unit_code = unitCode;
      remoteCalculation.usable = false;
      InitCheck();
    }

    public Calc_DC(string unitCode, remoteCalculations remote)
    {
      InitializeComponent();
      unit_code = unitCode;
      // Injected data turns on the remote mode, in which OnLoad fills and locks capacity, water
      // and glycol inputs. A null remote leaves the default object, whose usable flag stays false.
      if (remote != null) { remoteCalculation = remote; remoteCalculation.usable = true; }
      InitCheck();
    }

    /// <summary>
    /// Every constructor calls this after InitializeComponent. It shows the Calculate button, adds
    /// the measure-system button only when the ShowMeasures feature is on, and routes every bottom
    /// button to BottomButtons_Click.
    /// </summary>
    private void InitCheck()
    {
      ShowButtons = BottomButtons.Calculate;
      if (zentaVio.AppFeatures.ShowMeasures) ShowButtons |= BottomButtons.ChangeMeasureSystem;
      ClickedButton += BottomButtons_Click;
    }

    /// <summary>
    /// Runs in a fixed order: measure system, combo items and captions, input limits through
    /// FillUpData, remote injection, then handlers and starting visibility. Each step relies on the
    /// earlier ones; for example, injecting a glycol index needs the glycol combo already filled.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      // measure
      mSystem = zentaVio.Generic.MeasureSystems.International;
      // The control works from a MeasureSystems value derived from the settings' SystemIndex:
      // Imperial maps to Imperial, the customized system to NotSet (the user's), and anything else stays International.
      // BottomButtons_Click compares against this value to skip reselecting the current system.
      if (Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.Imperial) mSystem = zentaVio.Generic.MeasureSystems.Imperial;
      if (Settings.MeasureSystem.SystemIndex == zentaVio.Generic.MeasureSystem.Systems.Customized) mSystem = zentaVio.Generic.MeasureSystems.UserDefined;
      // Throughout the panel, lengths count as metric or not according to this object.
      // UpdateMeasureSystem later reconfigures it or replaces it.
      mSystem_converter = zentaVio.MySession.Current.AppSystem;

      #region [ Initialize Limits and Button Events ]
      // Filling up Combos
      cbo_FanTypes.Setup(new string[] { valnoLio.GeneralData.RCDC_FanTypes_All, valnoLio.GeneralData.RCDC_FanTypes_Monophases, valnoLio.GeneralData.RCDC_FanTypes_InverterMonophases, valnoLio.GeneralData.RCDC_FanTypes_Threephases, valnoLio.GeneralData.RCDC_FanTypes_InverterThreephases });
      // Index 1 is the fins type that spray system and OxyVap force. SetOperatingData casts the
      // index to FinsTypes, so the item order must match that enum.
      cbo_FinsType.Setup(new string[] { valnoLio.GeneralData.FinsType_1, valnoLio.GeneralData.FinsType_2 });
      // The selected index is sent to sizeUnit as InstallationType, so the item order is part of
      // the calculator input.
      cbo_InstallationType.Setup(new string[] { valnoLio.Selection.InstallationType_0, valnoLio.Selection.InstallationType_1, valnoLio.Selection.InstallationType_2 });
      // Index 0 means no limit and disables SoundCheck. Indexes 1 to 3 pick sound power or sound
      // pressure at Q = 1 or Q = 2, the same three quantities as the sound columns of the results
      // grid.
      cbo_SoundLimiterType.Setup(new string[] {
        valnoLio.Selection.OptionNo,
        valnoLio.GeneralData.SoundPower,
        valnoLio.GeneralData.SoundPressure + " Q = 1",
        valnoLio.GeneralData.SoundPressure + " Q = 2"
      });
      // The displayed texts and the values come from one array, so the text "3" carries the boxed
      // int 3.
      int[] UnitNumberList = new int[10] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
      cbo_UnitNumber.Setup(UnitNumberList.Select(i => i.ToString()).ToArray(), UnitNumberList.Cast<object>().ToArray());
      // special data
      CalculationMethod.Setup(new string[] { valnoLio.Selection.tempWaterOut, valnoLio.Selection.WaterFlow });
      // Index 0 is ethylene and index 1 is propylene. The injection block, UpdateGlycolCombos and
      // SetOperatingData all rely on this order.
      Glycol.Setup(new string[] { valnoLio.Selection.Glycol_Ethylene, valnoLio.Selection.Glycol_Propylene });
      // events
      SpeedBar.ValueChanged += SpeedBar_ValueChanged;
      // special data
      // Layout Labels
      SpeedBar.Setup(valnoLio.Selection.FansModulation, 100, 50, 100, Common.Usymb[(int)Common.Usymbol.Percentage]);
      DimLimiters_Caption.Text = valnoLio.Selection.DimLimiters_Title;
      maxLength.Label = valnoLio.Selection.LengthCheck + " [" + Common.Usymb[(int)Common.Usymbol.meter] + "]";
      maxLength.MinValue = 0;
      // Length runs from 0 to 150 tenths of a meter (0 to 15.0 m) and starts at its maximum. Width
      // and height below use 0 to 30 (0 to 3.0 m). These replace the designer's starting values of
      // 15 and 3.
      maxLength.MaxValue = 150;
      maxLength.Value = 150;
      maxWidth.Label = valnoLio.Selection.WidthCheck + " [" + Common.Usymb[(int)Common.Usymbol.meter] + "]";
      maxWidth.MinValue = 0;
      maxWidth.MaxValue = 30;
      maxWidth.Value = 30;
      maxHeight.Label = valnoLio.Selection.HeightCheck + " [" + Common.Usymb[(int)Common.Usymbol.meter] + "]";
      maxHeight.MinValue = 0;
      maxHeight.MaxValue = 30;
      maxHeight.Value = 30;
      DimLimiters_Note.Text = valnoLio.Selection.DimLimiters_Note;
      // Captions assigned after this call override anything it sets on the same controls.
      Common.ApplyResourceToControl(zentaVio.Generic.ResourceManagers.AldenexClimaticData, control_container);
      cbo_FanTypes.Caption = valnoLio.GeneralData.RCDC_FanTypes;
      cbo_FinsType.Caption = valnoLio.GeneralData.FinsType;
      cbo_FinsType.TextNote = valnoLio.Selection.RCDC_PaintedFinsWithAdiabaticCooling;
      cbo_InstallationType.Caption = valnoLio.Selection.InstallationType;
      cbo_SoundLimiterType.Caption = valnoLio.GeneralData.RCDC_SoundLimiterType;
      cb_AxiTop.Caption = valnoLio.GeneralData.RCDC_AxiTop;
      cb_SpraySystem.Caption = valnoLio.GeneralData.RCDC_SpraySystem;
      cb_OxyVap.Caption = valnoLio.GeneralData.RCDC_OxyVap;
      // special data
      AskedCapacity.Caption = valnoLio.Selection.CapacityPower;
      cbo_UnitNumber.Caption = valnoLio.GeneralData.RCDC_UnitNumber;
      AirTemperature.Caption = valnoLio.Selection.tempAirbsExt;
      LowAirTemperature.Caption = valnoLio.Selection.tempAirMinExt;
      HeightASL.Caption = valnoLio.Selection.HeightASL;
      RelativeHumidity.Caption = valnoLio.Selection.relHumidityIn;
      WaterInTemperature.Caption = valnoLio.Selection.tempWaterIn;
      CalculationMethod.Caption = valnoLio.Selection.Use4Calc;
      WaterOutTemperature.Caption = valnoLio.Selection.tempWaterOut;
      WaterFlow.Caption = valnoLio.Selection.WaterFlow;
      MaxPressureDrops.Caption = valnoLio.GeneralData.RCDC_MaxPressureDrops;
      // Glycols_ItemChanged is attached here and again below, so a glycol change runs
      // UpdateGlycolCombos twice. Each run raises the value to the same minimum, so the result is
      // unchanged.
      Glycol.ItemChanged += Glycols_ItemChanged;

      #endregion
      // Limits and defaults must be set up before the remote values are injected, otherwise Setup
      // would overwrite them.
      FillUpData();
      // injection
      if (remoteCalculation.usable)
      {
        // Capacity and flow are ints in the remote object and are widened to the row's double
        // value.
        AskedCapacity.InputValue = remoteCalculation.Capacity;
        WaterInTemperature.InputValue = remoteCalculation.waterTemperatureIn;
        WaterFlow.InputValue = remoteCalculation.waterFlow;
        // Remote injection always supplies a flow, so it uses the flow calculation method.
        CalculationMethod.SelectedIndex = 1;
        Glycol.SelectedIndex = remoteCalculation.glycolType == Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene? 0 : 1;
        GlycolValue.InputValue = remoteCalculation.glycolValue;
        // The injected rows are disabled so the user cannot alter values supplied by the caller.
        // All other inputs stay editable.
        AskedCapacity.Enabled = false;
        WaterInTemperature.Enabled = false;
        WaterFlow.Enabled = false;
        CalculationMethod.Enabled = false;
        Glycol.Enabled = false;
        GlycolValue.Enabled = false;
      }

      // These handlers are attached only after defaults and injection, so setting initial values
      // does not fire them.
      cbo_FanTypes.ItemChanged += cbo_FanTypes_ItemChanged;
      cbo_FinsType.ItemChanged += cbo_FinsType_ItemChanged;
      cbo_SoundLimiterType.ItemChanged += cbo_SoundLimiterType_ItemChanged;
      cb_AxiTop.ToggleChanged += cb_AxiTop_ItemChanged;
      cb_SpraySystem.ToggleChanged += cb_SpraySystem_ItemChanged;
      cb_OxyVap.ToggleChanged += cb_OxyVap_ItemChanged;
      // special data
      AirTemperature.ValueChanged += BIR_ValueChanged;
      LowAirTemperature.ValueChanged += BIR_ValueChanged;
      WaterInTemperature.ValueChanged += BIR_ValueChanged;
      WaterOutTemperature.ValueChanged += BIR_ValueChanged;
      CalculationMethod.ItemChanged += CalculationMethod_ItemChanged;
      Glycol.ItemChanged += Glycols_ItemChanged;
      GlycolValue.ValueChanged += BIR_ValueChanged;
      // start up values
      RelativeHumidity.Visible = cb_SpraySystem.Checked || cb_OxyVap.Checked;
      WaterOutTemperature.Visible = CalculationMethod.SelectedIndex == 0;
      WaterFlow.Visible = CalculationMethod.SelectedIndex == 1;
      // The base OnLoad is called last, so anything listening to Load sees fully prepared
      // controls.
      base.OnLoad(e);
    }

    /// <summary>
    /// Example: a value of 65 paints the bar gold with the medium note, and 70 paints it lime green
    /// with the high note.
    /// </summary>
    private void SpeedBar_ValueChanged(object sender, EventArgs e)
    {
      BasicSlider rowMe = sender as BasicSlider;
      Color colorMe;
      string noteMe;
      // Modulation below 70% is shown as medium, and 70% or more as high.
      if ((sender as BasicSlider).Value < 70) { colorMe = Color.Gold; noteMe = valnoLio.Selection.Fans_MediumModulation; }
      else { colorMe = Color.LimeGreen; noteMe = valnoLio.Selection.Fans_HighModulation; }
      rowMe.BarColor = colorMe;
      rowMe.NoteText = noteMe;
    }

    /// <summary>
    /// Sets a default, minimum and maximum on each input row and picks meters or feet for the two
    /// length rows from the converter. Rows that pass the name of an AldenexSystem quantity instead
    /// of a symbol are tied to that quantity's unit.
    /// </summary>
    private void FillUpData()
    {
      #region [ Filling up Component ]

      Glycol.SelectedIndex = 0;
      // sounds
      SoundCheck.Setup(0, 0, 120, Common.Usymb[(int)Common.Usymbol.dBA]);
      // Max Dist
      if (mSystem_converter.IsMetricLength())
      {
        // Noise distance default 10, min 1, max 99 in meters. In feet, the same three values are
        // converted from meters.
        BoxMethod.Setup(new int?(10), new int?(1), new int?(99), Common.Usymb[(int)Common.Usymbol.meter]);
      }
      else
      {
        // Example: the 10 m default distance becomes about 32.8 ft.
        UnitsConversion.Unit temp = zentaVio.Generic.ConvertTo(10, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot);
        var new_from = temp.Value;
        var new_to = temp.Convert(1, (int)UnitsConversion.Unit.Length.Foot).Value;
        var new_max = temp.Convert(99, (int)UnitsConversion.Unit.Length.Foot).Value;
        BoxMethod.Setup(new double?(new_from), new double?(new_to), new double?(new_max), temp.UnitSymbol);
      }
      // special data
      AskedCapacity.Setup(null, new double?(0), null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.CoolingCapacity_Chiller));
      AirTemperature.Setup(new double?(uCalc.AIR), new double?(uCalc.AIR_MIN), new double?(uCalc.AIR_MAX), Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
      LowAirTemperature.Setup(new double?(uCalc.LOWAIR), new double?(uCalc.LOWAIR_MIN), new double?(uCalc.LOWAIR_MAX), Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.AirTemperature));
      // The two altitude ceilings are about the same height: 9900 ft is about 3018 m.
      if (mSystem_converter.IsMetricLength())
      { HeightASL.Setup(new double?(0), new double?(0), new double?(3000), Common.Usymb[(int)Common.Usymbol.meter]); } 
      else
      { HeightASL.Setup(new double?(0), new double?(0), new double?(9900), Common.Usymb[(int)Common.Usymbol.footus]); }
      // Humidity is set up even while its row is hidden, and SetOperatingData sends it regardless
      // of visibility.
      RelativeHumidity.Setup(new double?(uCalc.HUMIDITY), new double?(uCalc.HUMIDITY_MIN), new double?(uCalc.HUMIDITY_MAX), Common.Usymb[(int)Common.Usymbol.Percentage]);
      WaterInTemperature.Setup(new double?(uCalc.WATER_IN), new double?(uCalc.WATER_IN_MIN), new double?(uCalc.WATER_IN_MAX), Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
      WaterOutTemperature.Setup(new double?(uCalc.WATER_OUT), new double?(uCalc.WATER_OUT_MIN), new double?(uCalc.WATER_OUT_MAX), Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterTemperature));
      // Flow starts at 0 with no upper bound. It is sent only when the flow method is selected.
      WaterFlow.Setup(new double?(0), new double?(0), null, Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterFlow));
      // Glycol defaults to 30%, range 0 to 55.
      GlycolValue.Setup(new int?(30), new int?(0), new int?(55), "%");
      // The allowed drop defaults to 85 within 15 to 150 in the pressure-drop unit. It is
      // truncated to an int when sent as AirPressDrop.
      MaxPressureDrops.Setup(new double?(85), new double?(15),new double?(150), Common.GetMemberName(() => zentaVio.Generic.AldenexSystem.WaterPressureDrops));
      #endregion
    }

    #region [ Layout events ]

    private void cbo_FanTypes_ItemChanged(object sender, BasicComboRow.SelectedItem e)
    {
      // Indexes 0, 2 and 4 are All and the two inverter types. The modulation slider applies only
      // to those.
      SpeedBar.Visible = (cbo_FanTypes.SelectedIndex==0 || cbo_FanTypes.SelectedIndex == 2 || cbo_FanTypes.SelectedIndex == 4);
    }

    private void cbo_FinsType_ItemChanged(object sender, BasicComboRow.SelectedItem e)
    {
      // Spray system and OxyVap require fins index 1. Choosing other fins while either is on is
      // set back to index 1.
      if (cbo_FinsType.SelectedIndex == 1) return; // nessun evento a comparsa
      // in caso verifico che spray system o oxy vap è accesso, quindi non posso cambiare gli alettati, li forzo.
      if (cb_SpraySystem.Checked || cb_OxyVap.Checked) cbo_FinsType.SelectedIndex = 1;
    }

    private void cbo_SoundLimiterType_ItemChanged(object sender, BasicComboRow.SelectedItem e)
    {
      // With no sound limit chosen, the limit value is reset to 0 and locked, so a stale limit is
      // not sent.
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
    /// AxiTop needs no extra step here. The toggle only reruns config_Changed so the minimums and
    /// adiabatic state are applied again.
    /// </summary>
    private void cb_AxiTop_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
    {
      config_Changed();
    }

    private void cb_SpraySystem_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
    {
      // Spray system and OxyVap exclude each other. Turning one on turns the other off, which
      // fires that toggle's handler and config_Changed again.
      if (cb_SpraySystem.Checked) cb_OxyVap.Checked = false;
      config_Changed();
    }

    private void cb_OxyVap_ItemChanged(object sender, BasicToggleRow.ToggledItem e)
    {
      // Mirror of the spray handler: turning OxyVap on clears the spray toggle before
      // config_Changed runs.
      if (cb_OxyVap.Checked) cb_SpraySystem.Checked = false;
      config_Changed();
    }

    /// <summary>
    /// Any index other than 1 shows the outlet temperature, so exactly one of the two rows is
    /// visible at a time.
    /// </summary>
    private void CalculationMethod_ItemChanged(object sender, BasicComboRow.SelectedItem e)
    {
      WaterOutTemperature.Visible = CalculationMethod.SelectedIndex != 1;
      WaterFlow.Visible = CalculationMethod.SelectedIndex == 1;
    }

    /// <summary>
    /// Called only from the three toggle handlers. It passes the adiabatic state and the current
    /// fan type group to uCalc. When an adiabatic option is on it forces fins index 1 and shows
    /// humidity; otherwise it hides humidity.
    /// </summary>
    private void config_Changed()
    {
      // Mi risistemo la tratattiva
      uCalc.SetMinimumAirTemperature(cb_SpraySystem.Checked || cb_OxyVap.Checked);
      // The same fan type indexes as in cbo_FanTypes_ItemChanged. Keep both lists in step if the
      // combo items change.
      uCalc.SetMinimumLowAirTemperature(cbo_FanTypes.SelectedIndex == 0 || cbo_FanTypes.SelectedIndex == 2 || cbo_FanTypes.SelectedIndex == 4);
      if (cb_SpraySystem.Checked || cb_OxyVap.Checked) 
      {
        // Turning on either adiabatic option forces fins index 1 and shows the humidity input,
        // which is sent to the calculator.
        if (cbo_FinsType.SelectedIndex != 1) cbo_FinsType.SelectedIndex = 1;
        // If the fins change just above raises cbo_FinsType_ItemChanged, that handler returns at
        // once because the index is already 1.
        RelativeHumidity.Visible = true;
      }
      else { RelativeHumidity.Visible = false; }
    }
    #endregion
    
    #region [Buttons]
    /// <summary>
    /// Handles both bottom buttons that InitCheck can show, and setting handled marks each click as
    /// consumed. A measure change goes through UpdateMeasureSystem. Calculate checks the input,
    /// sizes the units, fills a grid and opens the results panel.
    /// </summary>
    private void BottomButtons_Click(object sender, ButtonsArgs e)
    {
      if (e.FiredButton == BottomButtons.ChangeMeasureSystem)
      {
        e.handled = true;
        // Data carries the chosen MeasureSystems value. A click without data changes nothing.
        if (e.Data != null)
        {
          // These three checks return when the choice equals the current system. Any other
          // pairing, including a switch to the Aldenex system, falls through to the update.
          if (mSystem == zentaVio.Generic.MeasureSystems.International && (zentaVio.Generic.MeasureSystems)e.Data == zentaVio.Generic.MeasureSystems.International) return;
          if (mSystem == zentaVio.Generic.MeasureSystems.Imperial && (zentaVio.Generic.MeasureSystems)e.Data == zentaVio.Generic.MeasureSystems.Imperial) return;
          if (mSystem == zentaVio.Generic.MeasureSystems.UserDefined && (zentaVio.Generic.MeasureSystems)e.Data == zentaVio.Generic.MeasureSystems.UserDefined) return;
          mSystem = (zentaVio.Generic.MeasureSystems)e.Data;
          UpdateMeasureSystem();
        }
      }
      if (e.FiredButton == BottomButtons.Calculate) 
      {
        e.handled = true;
        // Testo i dati
        if (AskedCapacity.InputValue == null || AskedCapacity.InputValue == 0)
        {
          MessageBox.Show(this, valnoLio.Selection.CapacityPower_NotZero, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }
        // The capacity is truncated to an int: 12.7 becomes 12.
        int AskedCapacity2 = (int)AskedCapacity.InputValue;
        int UnitNumber = (int)cbo_UnitNumber.SelectedValue;
        int FanTypes = cbo_FanTypes.SelectedIndex;
        int FanModulation = SpeedBar.Value;
        int InstallationType = cbo_InstallationType.SelectedIndex;
        int SoundLimiterType = cbo_SoundLimiterType.SelectedIndex;
        int SoundLimiterData = SoundCheck.Value;
        // The pressure drop limit is truncated to an int as well.
        int AirPressDrop = (int)MaxPressureDrops.InputValue;
        // Slider values are in tenths of a meter (the trackbars use a divisor of 10, and the
        // designer pairs Value 15 with 1.5), so multiplying by 100 turns them into centimeters: a
        // slider at 150 (15.0 m) becomes 15000 cm.
        int maxlen = maxLength.Value * 100;
        int maxwi = maxWidth.Value * 100;
        int maxhe = maxHeight.Value * 100;

        // ok posso proseguire
        SetOperatingData(); //  Impostiamo la configurazione
        // UnitList is passed by ref and is filled with the matching models. The result grid and
        // the detail tab read it afterwards.
        Aldenex.RCDCSelector.dry_coolers aLib = new Aldenex.RCDCSelector.dry_coolers(ref UnitList, unit_code);
        // The wait cursor is reset on both the failure path and the success path.
        this.Cursor = Cursors.WaitCursor;
        bool CheckVal = aLib.sizeUnit(UnitData, AskedCapacity2, UnitNumber, FanTypes, FanModulation, InstallationType, SoundLimiterType, SoundLimiterData, AirPressDrop, maxlen, maxwi, maxhe);
        if (!CheckVal)
        {
          this.Cursor = Cursors.Default;
          // On failure the calculator's messages are listed under the generic no-selection text.
          MessageBox.Show(this.FindForm(), valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, Common.GetErrorText(UnitData.Messages).ToArray()), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
        this.Cursor = Cursors.Default;
        // finisco ora unisco i dati
        BackPanel rP = new BackPanel();
        BasicGrid rGrid = new BasicGrid();
        rGrid.Dock = DockStyle.Fill;
        rGrid.ScrollBars = ScrollBars.Both;
        rGrid.FullRowSelect = true;
        // Double-clicking a result row opens that unit's detail tab.
        rGrid.CellDoubleClick += new DataGridViewCellEventHandler(GridItem_CellDoubleClick);
        rP.Title = this.Title;
        rP.Name = "calc_results";
        rP.ShowButtons = BackPanel.BottomButtons.SaveToDisk;
        rP.control_container.Visible = false;
        // mando in risultato il BackPanel

        FillResultsGrid(rGrid, AskedCapacity2, UnitNumber);

        // The calculator can succeed yet return no models, so an empty grid is reported rather
        // than shown.
        if (rGrid.Rows.Count == 0)
        {
          // The result panel built above is not shown in this case.
          MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
        // The result panel is shown first and the grid added afterwards. ResizeWidth then works
        // with the grid inside its container.
        rP.Show(this.Parent);
        rP.data_container.Controls.Add(rGrid);
        rGrid.ResizeWidth();
        // Clearing the selection leaves no row highlighted when the grid takes focus.
        rGrid.ClearSelection();
        rGrid.Focus();        
      }
    }
    #endregion
    #region [ RCDC ]
    /// <summary>
    /// Ignores header clicks, whose row index is -1. Otherwise it opens the chosen unit in a new
    /// tab of the tab control that holds this panel and selects that tab.
    /// </summary>
    private void GridItem_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      if (e.RowIndex < 0) return;
      // The new detail tab is added to the tab control that hosts the tab page containing this
      // panel.
      TabControl rTab_ControlsGroup = (TradeWright.UI.Forms.TabControlExtra)Common.FindControl<System.Windows.Forms.TabPage>(this).Parent;
      // The row's hidden first cell holds the index into UnitList written by FillResultsGrid. The
      // row position cannot be used because the grid is sorted by code.
      int rWichCode = int.Parse((sender as BasicGrid).Rows[e.RowIndex].Cells[0].Value.ToString());
      System.Windows.Forms.TabPage NewPage = new System.Windows.Forms.TabPage();
      rTab_ControlsGroup.TabPages.Add(NewPage);
      rTab_ControlsGroup.SelectedTab = NewPage;
      // The detail panel receives the selected unit object from UnitList and shows its commercial
      // code as its title.
      Check_DC cP = new Check_DC(UnitList[rWichCode]) { Title = UnitList[rWichCode].CommercialCode};
      cP.Show(NewPage); // NewPage.Parent class parameter
    }

    /// <summary>
    /// Passing 0 drops the concentration to the larger of the water and air minimums for the newly
    /// chosen glycol. Example: minimums of 20 and 25 give 25, whatever the user had entered.
    /// </summary>
    private void Glycols_ItemChanged(object sender, BasicComboRow.SelectedItem e) 
    { 
      UpdateGlycolCombos(0);
    }

    /// <summary>
    /// Runs for the temperature and glycol rows. For the two air rows it first clamps the low
    /// value, then every call checks the glycol value against the minimum again.
    /// </summary>
    private void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
    {
      // Example: air 5 with minimum -10 stays as is. Lowering air to -15 pulls the minimum down to
      // -15, and raising the minimum to 8 sets it back to 5.
      if (sender is BasicInputRow)
      {
        // Keeps the minimum air temperature no higher than the design air temperature, clamping
        // the low value down to it whichever field changed.
        if ((BasicInputRow)sender == AirTemperature) if (AirTemperature.InputValue < LowAirTemperature.InputValue) LowAirTemperature.InputValue = AirTemperature.InputValue;
        if ((BasicInputRow)sender == LowAirTemperature) if (LowAirTemperature.InputValue > AirTemperature.InputValue) LowAirTemperature.InputValue = AirTemperature.InputValue;
      }
      // Every temperature or glycol change sends the glycol value back through the minimum check.
      // The user can raise the concentration but never set it below the minimum.
      UpdateGlycolCombos(GlycolValue.InputValue.Value);
    }

    // Imposto la concentrazione di glicole
      private void UpdateGlycolCombos(double newValue)
      {
        // Raises newValue to the higher of two minimums from the glycol tables, one for the outlet
        // water temperature and one for the low air temperature, then writes it back. Example: 10
        // with minimums 15 and 20 becomes 20, while 30 stays 30. The outlet temperature is read
        // even when the flow method hides its row.
        double ValWater = 0;
        double ValAir = 0;
        Aldenex.ChillerSelector.glycolData.GlycolType gCheck = Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene;
        // Any index other than 1 counts as ethylene.
        if (Glycol.SelectedIndex == 1) gCheck = Aldenex.ChillerSelector.glycolData.GlycolType.Propylene;
        ValWater = Aldenex.ChillerSelector.glycolData.GetMinimumGlycolByWater(WaterOutTemperature.InputValue.Value, gCheck);
        ValAir = Aldenex.ChillerSelector.glycolData.GetMinimumGlycolByAir(LowAirTemperature.InputValue.Value, gCheck);
        if (newValue < ValWater) newValue = ValWater;
        if (newValue < ValAir) newValue = ValAir;
        GlycolValue.InputValue = newValue;
      }
    #endregion
    #region [ Measure System ]
    /// <summary>
    /// Switches the converter to the chosen system, then gives the unit-aware rows the new system.
    /// When the length unit changes between meters and feet, it converts the distance and altitude
    /// rows itself.
    /// </summary>
    private void UpdateMeasureSystem()
    {
      // The flag holds whether the length unit was metric before the switch. Lengths are converted
      // only when the new system changes that, so the values already entered keep their physical
      // meaning.
      bool Imperial = mSystem_converter.IsMetricLength();

      switch (mSystem)
      {
        case zentaVio.Generic.MeasureSystems.International:
          mSystem_converter.SetInternationalSystem();
          break;
        case zentaVio.Generic.MeasureSystems.Imperial:
          mSystem_converter.SetImperialSystem();
          break;
        case zentaVio.Generic.MeasureSystems.Aldenex:
          mSystem_converter.SetAldenexSystem();
          break;
        case zentaVio.Generic.MeasureSystems.UserDefined:
          // The user-defined case replaces the converter with the session's user system instead of
          // reconfiguring the current object.
          mSystem_converter = zentaVio.MySession.Current.UserSystem;
          break;
        // An unknown system returns before any row is touched.
        default:
          return;
    }

      // capacità
      AskedCapacity.MeasureSystem = mSystem;
      // Temperatura aria
      AirTemperature.MeasureSystem = mSystem;
      LowAirTemperature.MeasureSystem = mSystem;
      // temperatura acqua
      WaterInTemperature.MeasureSystem = mSystem;
      WaterOutTemperature.MeasureSystem = mSystem;
      WaterFlow.MeasureSystem = mSystem;
      // Only BoxMethod and HeightASL are converted by hand. The other inputs change unit through
      // their MeasureSystem property.
      if (Imperial != mSystem_converter.IsMetricLength())
      {
        // Example: a 10 m distance becomes about 32.8 ft when moving to feet, and 32.8 ft returns
        // to about 10 m when moving back.
        if (mSystem_converter.IsMetricLength())
        {
          var cDist = zentaVio.Generic.ConvertTo(BoxMethod.InputValue.Value, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter);
          // Setup is called again with the converted value as the new default. The distance limits
          // are 0 to 99 in either unit; altitude uses 0 to 3000 m here and 0 to 9900 ft in the
          // other branch.
          BoxMethod.Setup(new double?(cDist.Value), new double?(0), new double?(99), Common.Usymb[(int)Common.Usymbol.meter]);
          cDist = zentaVio.Generic.ConvertTo(HeightASL.InputValue.Value, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter);
          HeightASL.Setup(new double?(cDist.Value), new double?(0), new double?(3000), Common.Usymb[(int)Common.Usymbol.meter]);
        }
        else
        {
          var cDist = zentaVio.Generic.ConvertTo(BoxMethod.InputValue.Value, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot);
          BoxMethod.Setup(new double?(cDist.Value), new double?(0), new double?(99), Common.Usymb[(int)Common.Usymbol.footus]);
          cDist = zentaVio.Generic.ConvertTo(HeightASL.InputValue.Value, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot);
          HeightASL.Setup(new double?(cDist.Value), new double?(0), new double?(9900), Common.Usymb[(int)Common.Usymbol.footus]);
        }
      }
      // perdite di carico
      MaxPressureDrops.MeasureSystem = mSystem;
    }
    #endregion
    #region [ Operation ]
    /// <summary>
    /// Inietto i dati di ogni selezione singola che mi serve
    /// nel data container. Da trasferire poi ai controlli
    /// </summary>
    private void SetOperatingData()
    {
      // A fresh data object is built for each calculation so no earlier results carry over.
      this.UnitData = new Aldenex.RCDCSelector.Calculator.sRCDC();
      // The refrigerant is the same fixed value for every calculation from this panel.
      this.UnitData.Refrigerant = Aldenex.RCDCSelector.Calculator.RefrigerantTypes.R410A;
      // The fins index is cast straight to FinsTypes.
      this.UnitData.Exchangers.FinsType = (Aldenex.RCDCSelector.Calculator.FinsTypes)cbo_FinsType.SelectedIndex;
      // // Lettura degli inputs dell'utilizzatore
      this.UnitData.Results.Fans.InletTemperature = AirTemperature.InputValue.Value;
      this.UnitData.Results.Fans.LowTemperature = LowAirTemperature.InputValue.Value;

      // The calculator always receives altitude in meters, so an imperial entry is converted from
      // feet first.
      if (mSystem_converter.IsMetricLength())
        this.UnitData.Results.Fans.HeightASL = (int)(HeightASL.InputValue).Value;
      else
        this.UnitData.Results.Fans.HeightASL = (int)(zentaVio.Generic.ConvertTo(HeightASL.InputValue.Value, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter).FullValue);

      // Humidity is sent even when its row is hidden.
      this.UnitData.Results.Fans.Humidity = RelativeHumidity.InputValue.Value;
      this.UnitData.Results.Exchangers.InletTemperature = WaterInTemperature.InputValue.Value;
      // Only one of outlet temperature and flow is sent. The other is left at 0, marking it as the
      // value to be calculated.
      this.UnitData.Results.Exchangers.OutletTemperature = CalculationMethod.SelectedIndex == 0 ? WaterOutTemperature.InputValue.Value : 0; //0 var mancante, non posso impostare tout, ma nemmeno tin poichè pieno.
      // Flow is truncated to an int when sent.
      this.UnitData.Results.Exchangers.Flow = CalculationMethod.SelectedIndex == 1 ? (int)WaterFlow.InputValue.Value : 0;
      this.UnitData.Results.Exchangers.GlycolType = Glycol.SelectedIndex == 0 ? Aldenex.ChillerSelector.glycolData.GlycolType.Ethylene : Aldenex.ChillerSelector.glycolData.GlycolType.Propylene;
      // The glycol percentage is truncated too: 32.6 becomes 32.
      this.UnitData.Results.Exchangers.Glycol = (int)GlycolValue.InputValue.Value;

      // The sound pressure distance is also passed in meters and truncated to an int.
      if (mSystem_converter.IsMetricLength())
        this.UnitData.Sounds.PressureDistance = (int)((BoxMethod.InputValue).Value);
      else
        this.UnitData.Sounds.PressureDistance = (int)(zentaVio.Generic.ConvertTo(BoxMethod.InputValue.Value, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter).Value);

      // The three option flags go in as toggled. The toggle handlers keep spray system and OxyVap
      // from both being on.
      this.UnitData.Results.AxiTop.isOnBoard = cb_AxiTop.Checked;
      this.UnitData.Results.SpraySystem.isOnBoard = cb_SpraySystem.Checked;
      this.UnitData.Results.OxyVap.isOnBoard = cb_OxyVap.Checked;
    }

    /// <summary>
    ///  Riempo la griglia dei risultati a fine calcolo, in realtà aggiorna la griglia.
    ///  A differenza di condensatori, condensatori può prendere in ingresso un pre-impianto
    ///  già impostato, se no utilizza internamente il data container.
    /// </summary>
    private void FillResultsGrid(BasicGrid rGrid, int askedCapacity, int unitNumber)
    {
      // Adds a fixed set of columns, then one row per UnitList entry, converting each value from
      // the Aldenex base unit to the converter's unit, and finally sorts by model code. Each row's
      // values must stay in the same order as the columns.
      List<string> CondExport_stringList = new List<string>();

      // begin update
      rGrid.SuspendLayout();

      // This hidden column holds each unit's UnitList position, which the double-click handler
      // reads back.
      rGrid.AddTextColumn("index", "", "", StringAlignment.Near, Color.White, Color.Black);
      rGrid.Columns[0].Visible = false;
      rGrid.AddTextColumn("Code", valnoLio.Selection.calc_UnitModel, null, StringAlignment.Near, Color.White, Color.Black, true);
      rGrid.Columns[1].Frozen = true; // prime colonne bloccate per visibilitàr
      rGrid.AddTextColumn("Nindex", valnoLio.Selection.IndexNumber, "n.i.", Color.White, Color.Black, true);
      // The index number column is shown only when the session user has ShowIndexes set.
      rGrid.Columns[2].Visible = zentaVio.MySession.Current.User.ShowIndexes;
      // Each unit label comes from converting 1 from the base unit into the converter's unit and
      // taking the symbol of the result.
      rGrid.AddTextColumn("capacity", valnoLio.Selection.CapacityPower, zentaVio.Generic.ConvertTo(1, zentaVio.Generic.AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).UnitSymbol, Color.White, Color.Black, true);
      rGrid.AddTextColumn("capacityDiff", valnoLio.Selection.ValueDeviation, Common.Usymb[(int)Common.Usymbol.Percentage], Color.White, Color.Black, true);
      rGrid.AddTextColumn("energyLabel", valnoLio.Selection.EnergyLabel_Calculation, null, Color.White, Color.Black, true);
      rGrid.AddTextColumn("fanSpeed", valnoLio.Selection.FanSpeed, Common.Usymb[(int)Common.Usymbol.Frequency], Color.White, Color.Black, true);
      rGrid.AddTextColumn("inverter", valnoLio.Selection.calc_UnitCompressor_inverter, null, Color.White, Color.Black, true);
      rGrid.AddTextColumn("SoundPower", valnoLio.Selection.SoundPower, Common.Usymb[(int)Common.Usymbol.dBA], Color.White, Color.Black, true);
      rGrid.AddTextColumn("SoundPressureQ1", valnoLio.Selection.SoundPressure + " Q = 1", Common.Usymb[(int)Common.Usymbol.dBA], Color.White, Color.Black, true);
      rGrid.AddTextColumn("SoundPressureQ2", valnoLio.Selection.SoundPressure + " Q = 2", Common.Usymb[(int)Common.Usymbol.dBA], Color.White, Color.Black, true);
      rGrid.AddTextColumn("powerSupply", valnoLio.GeneralData.PowerSupply, null, Color.White, Color.Black, true);
      rGrid.AddTextColumn("power", valnoLio.Selection.AbsorbedPower, zentaVio.Generic.ConvertTo(1, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).UnitSymbol,  Color.White, Color.Black, true);
      rGrid.AddTextColumn("current", valnoLio.Selection.InputCurrent, Common.Usymb[(int)Common.Usymbol.Ampere], Color.White, Color.Black, true);
      rGrid.AddTextColumn("pressureDrops", valnoLio.Selection.WaterPressureDrops, zentaVio.Generic.ConvertTo(1, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).UnitSymbol, Color.White, Color.Black);
      rGrid.AddTextColumn("dim_A", valnoLio.GeneralData.Dimension_A, zentaVio.Generic.ConvertTo(1, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
      rGrid.AddTextColumn("dim_B", valnoLio.GeneralData.Dimension_B, zentaVio.Generic.ConvertTo(1, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
      rGrid.AddTextColumn("dim_C", valnoLio.GeneralData.Dimension_C, zentaVio.Generic.ConvertTo(1, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).UnitSymbol, Color.White, Color.Black, true);
      rGrid.AddTextColumn("weight", valnoLio.GeneralData.Weight, zentaVio.Generic.ConvertTo(1, zentaVio.Generic.AldenexSystem.Weight, mSystem_converter.Weight).UnitSymbol, Color.White, Color.Black, true);
      foreach (Aldenex.RCDCSelector.Calculator.sRCDC uC in UnitList)
      {
        // One string list is reused and cleared at the start of each row.
        CondExport_stringList.Clear();

        // riempio le colonne del writeData View

        CondExport_stringList.Add(UnitList.IndexOf(uC).ToString());
        CondExport_stringList.Add(uC.CommercialCode);
        // Rate fills the index number column, with digit grouping and up to two decimals: 1234.5
        // shows as 1,234.5 in an English culture.
        CondExport_stringList.Add(uC.Rate.ToString("#,##0.##"));
        CondExport_stringList.Add(zentaVio.Generic.ConvertTo(uC.Results.Capacity, zentaVio.Generic.AldenexSystem.CoolingCapacity_Chiller, mSystem_converter.CoolingCapacity_Chiller).ToString());
        // Deviation of the total installed capacity from the request, in whole percent. Example:
        // 40 per unit, 3 units, 100 asked gives (120 - 100) / 100 * 100 = 20. askedCapacity is
        // never zero here because the Calculate handler rejects zero first.
        CondExport_stringList.Add((int)Math.Round(((uC.Results.Capacity * unitNumber - askedCapacity) / (double)askedCapacity) * 100, 0)+"");
        CondExport_stringList.Add(Aldenex.RCDCSelector.Calculator.EnergyEfficiencyClass(uC.Results.Capacity, uC.Results.AbsorbedPower));
        // Inverter fans show their working percentage after the speed, as in 900 (75%). Other fans
        // show the speed alone.
        CondExport_stringList.Add(uC.Fans.Speed.ToString() + (uC.Fans.isInverter ? " (" + uC.Fans.WorkPercentage.ToString() + "%)" : ""));
        CondExport_stringList.Add(uC.Fans.isInverter ? valnoLio.LocMain.button_Yes : valnoLio.LocMain.button_No);
        CondExport_stringList.Add(uC.Sounds.Power.ToString("0.00"));
        CondExport_stringList.Add(uC.Sounds.PressureQ1.ToString("0.00"));
        CondExport_stringList.Add(uC.Sounds.PressureQ2.ToString("0.00"));
        // Picks the PowerSupply_Neutral or PowerSupply_noNeutral resource text and fills it with
        // the voltage, phases and frequency.
        CondExport_stringList.Add(string.Format(Common.ResX(zentaVio.Generic.ResourceManagers.AldenexGeneralData, "PowerSupply_" + (uC.Fans.hasNeutral? "" : "no") + "Neutral"), uC.Fans.volt, uC.Fans.phases, uC.Fans.hertz));
        CondExport_stringList.Add(zentaVio.Generic.ConvertTo(uC.Results.AbsorbedPower, zentaVio.Generic.AldenexSystem.CoolingAbsorbedPower_Chiller, mSystem_converter.CoolingAbsorbedPower_Chiller).ToString());
        CondExport_stringList.Add(uC.Results.Current.ToString("0.00"));
        CondExport_stringList.Add(zentaVio.Generic.ConvertTo(uC.Results.Exchangers.PressureDrops, zentaVio.Generic.AldenexSystem.WaterPressureDrops, mSystem_converter.WaterPressureDrops).ToString());
        CondExport_stringList.Add(zentaVio.Generic.ConvertTo(uC.Dimensions.A, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
        CondExport_stringList.Add(zentaVio.Generic.ConvertTo(uC.Dimensions.B, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
        CondExport_stringList.Add(zentaVio.Generic.ConvertTo(uC.Dimensions.C, zentaVio.Generic.AldenexSystem.Length, mSystem_converter.Length).ToString());
        CondExport_stringList.Add(zentaVio.Generic.ConvertTo(uC.Dimensions.Weight, zentaVio.Generic.AldenexSystem.Weight, mSystem_converter.Weight).ToString());

        //Data rows
        rGrid.AddRow(CondExport_stringList.ToArray());
      }
      // Sorting by code reorders the rows, which is why each row carries its list index rather
      // than relying on its row position.
      rGrid.Sort(rGrid.Columns["Code"], System.ComponentModel.ListSortDirection.Ascending);
      // end update
      rGrid.ResumeLayout();
    }
    #endregion

    #region [ Component Designer ]
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Every row docks to the top of control_container. The Location values show that the last
    /// control added appears highest, so the order of the Controls.Add calls sets the order on
    /// screen, from fan types at the top to pressure drops at the bottom.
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
      this.GlycolValue = new BasicInputRow();
      this.Glycol = new BasicComboRow();
      this.WaterFlow = new BasicInputRow();
      this.WaterOutTemperature = new BasicInputRow();
      this.CalculationMethod = new BasicComboRow();
      this.WaterInTemperature = new BasicInputRow();
      this.AskedCapacity = new BasicInputRow();
      this.cbo_UnitNumber = new BasicComboRow();
      this.MaxPressureDrops = new BasicInputRow();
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
      this.control_container.Controls.Add(this.MaxPressureDrops);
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
      this.control_container.Controls.Add(this.cbo_UnitNumber);
      this.control_container.Controls.Add(this.AskedCapacity);
      this.control_container.Controls.Add(this.cb_OxyVap);
      this.control_container.Controls.Add(this.cb_SpraySystem);
      this.control_container.Controls.Add(this.cb_AxiTop);
      this.control_container.Controls.Add(this.DimLimiters);
      this.control_container.Controls.Add(this.SoundCheck);
      this.control_container.Controls.Add(this.cbo_SoundLimiterType);
      this.control_container.Controls.Add(this.BoxMethod);
      this.control_container.Controls.Add(this.cbo_InstallationType);
      this.control_container.Controls.Add(this.cbo_FinsType);
      this.control_container.Controls.Add(this.SpeedBar);
      this.control_container.Controls.Add(this.cbo_FanTypes);
      this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
      this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
      this.control_container.Size = new System.Drawing.Size(512, 1727);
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
      this.SoundCheck.Location = new System.Drawing.Point(0, 412);
      this.SoundCheck.MinimumSize = new System.Drawing.Size(430, 61);
      this.SoundCheck.Name = "SoundCheck";
      this.SoundCheck.NoteText = "label1";
      this.SoundCheck.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.SoundCheck.ShowNote = true;
      this.SoundCheck.Size = new System.Drawing.Size(512, 61);
      this.SoundCheck.SliderSize = new System.Drawing.Size(9, 15);
      this.SoundCheck.TabIndex = 6;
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
      this.BoxMethod.InputValue = new double?(0);
      this.BoxMethod.Location = new System.Drawing.Point(0, 290);
      this.BoxMethod.Name = "BoxMethod";
      this.BoxMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.BoxMethod.ShowCaption = true;
      this.BoxMethod.ShowPercentage = false;
      this.BoxMethod.ShowSymbolPane = true;
      this.BoxMethod.Size = new System.Drawing.Size(512, 61);
      this.BoxMethod.TabIndex = 4;
      this.BoxMethod.TextNote = "";
      // 
      // cbo_SoundLimiterType
      // 
      this.cbo_SoundLimiterType.BackColor = System.Drawing.Color.White;
      this.cbo_SoundLimiterType.Caption = "caption";
      this.cbo_SoundLimiterType.Dock = System.Windows.Forms.DockStyle.Top;
      this.cbo_SoundLimiterType.Hidden = new bool[0];
      this.cbo_SoundLimiterType.Items = new string[0];
      this.cbo_SoundLimiterType.Location = new System.Drawing.Point(0, 351);
      this.cbo_SoundLimiterType.Name = "cbo_SoundLimiterType";
      this.cbo_SoundLimiterType.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.cbo_SoundLimiterType.SelectedIndex = -1;
      this.cbo_SoundLimiterType.Size = new System.Drawing.Size(512, 61);
      this.cbo_SoundLimiterType.TabIndex = 5;
      this.cbo_SoundLimiterType.TextNote = "";
      // 
      // cb_SpraySystem
      // 
      this.cb_SpraySystem.BackColor = System.Drawing.Color.White;
      this.cb_SpraySystem.Caption = "caption";
      this.cb_SpraySystem.Checked = false;
      this.cb_SpraySystem.Dock = System.Windows.Forms.DockStyle.Top;
      this.cb_SpraySystem.Location = new System.Drawing.Point(0, 835);
      this.cb_SpraySystem.MinimumSize = new System.Drawing.Size(430, 52);
      this.cb_SpraySystem.Name = "cb_SpraySystem";
      this.cb_SpraySystem.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.cb_SpraySystem.PullRight = false;
      this.cb_SpraySystem.Size = new System.Drawing.Size(512, 52);
      this.cb_SpraySystem.TabIndex = 11;
      // 
      // cb_AxiTop
      // 
      this.cb_AxiTop.BackColor = System.Drawing.Color.White;
      this.cb_AxiTop.Caption = "caption";
      this.cb_AxiTop.Checked = false;
      this.cb_AxiTop.Dock = System.Windows.Forms.DockStyle.Top;
      this.cb_AxiTop.Location = new System.Drawing.Point(0, 783);
      this.cb_AxiTop.MinimumSize = new System.Drawing.Size(430, 52);
      this.cb_AxiTop.Name = "cb_AxiTop";
      this.cb_AxiTop.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.cb_AxiTop.PullRight = false;
      this.cb_AxiTop.Size = new System.Drawing.Size(512, 52);
      this.cb_AxiTop.TabIndex = 10;
      // 
      // cb_OxyVap
      // 
      this.cb_OxyVap.BackColor = System.Drawing.Color.White;
      this.cb_OxyVap.Caption = "caption";
      this.cb_OxyVap.Checked = false;
      this.cb_OxyVap.Dock = System.Windows.Forms.DockStyle.Top;
      this.cb_OxyVap.Location = new System.Drawing.Point(0, 887);
      this.cb_OxyVap.MinimumSize = new System.Drawing.Size(430, 52);
      this.cb_OxyVap.Name = "cb_OxyVap";
      this.cb_OxyVap.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.cb_OxyVap.PullRight = false;
      this.cb_OxyVap.Size = new System.Drawing.Size(512, 52);
      this.cb_OxyVap.TabIndex = 12;
      // 
      // RelativeHumidity
      // 
      this.RelativeHumidity.BackColor = System.Drawing.Color.White;
      this.RelativeHumidity.Caption = "caption";
      this.RelativeHumidity.Dock = System.Windows.Forms.DockStyle.Top;
      this.RelativeHumidity.InputValue = new double?(0);
      this.RelativeHumidity.Location = new System.Drawing.Point(0, 1244);
      this.RelativeHumidity.MinimumSize = new System.Drawing.Size(430, 61);
      this.RelativeHumidity.Name = "RelativeHumidity";
      this.RelativeHumidity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.RelativeHumidity.ShowCaption = true;
      this.RelativeHumidity.ShowPercentage = false;
      this.RelativeHumidity.ShowSymbolPane = true;
      this.RelativeHumidity.Size = new System.Drawing.Size(512, 61);
      this.RelativeHumidity.TabIndex = 18;
      this.RelativeHumidity.TextNote = "";
      // 
      // HeightASL
      // 
      this.HeightASL.BackColor = System.Drawing.Color.White;
      this.HeightASL.Caption = "caption";
      this.HeightASL.Dock = System.Windows.Forms.DockStyle.Top;
      this.HeightASL.InputValue = null;
      this.HeightASL.Location = new System.Drawing.Point(0, 1183);
      this.HeightASL.Name = "HeightASL";
      this.HeightASL.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.HeightASL.ShowCaption = true;
      this.HeightASL.ShowPercentage = false;
      this.HeightASL.ShowSymbolPane = true;
      this.HeightASL.Size = new System.Drawing.Size(512, 61);
      this.HeightASL.TabIndex = 17;
      this.HeightASL.TextNote = "";
      // 
      // LowAirTemperature
      // 
      this.LowAirTemperature.BackColor = System.Drawing.Color.White;
      this.LowAirTemperature.Caption = "caption";
      this.LowAirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
      this.LowAirTemperature.InputValue = new double?(0);
      this.LowAirTemperature.Location = new System.Drawing.Point(0, 1122);
      this.LowAirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
      this.LowAirTemperature.Name = "LowAirTemperature";
      this.LowAirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.LowAirTemperature.ShowCaption = true;
      this.LowAirTemperature.ShowPercentage = false;
      this.LowAirTemperature.ShowSymbolPane = true;
      this.LowAirTemperature.Size = new System.Drawing.Size(512, 61);
      this.LowAirTemperature.TabIndex = 16;
      this.LowAirTemperature.TextNote = "";
      // 
      // AirTemperature
      // 
      this.AirTemperature.BackColor = System.Drawing.Color.White;
      this.AirTemperature.Caption = "caption";
      this.AirTemperature.Dock = System.Windows.Forms.DockStyle.Top;
      this.AirTemperature.InputValue = new double?(0);
      this.AirTemperature.Location = new System.Drawing.Point(0, 1061);
      this.AirTemperature.MinimumSize = new System.Drawing.Size(430, 61);
      this.AirTemperature.Name = "AirTemperature";
      this.AirTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.AirTemperature.ShowCaption = true;
      this.AirTemperature.ShowPercentage = false;
      this.AirTemperature.ShowSymbolPane = true;
      this.AirTemperature.Size = new System.Drawing.Size(512, 61);
      this.AirTemperature.TabIndex = 15;
      this.AirTemperature.TextNote = "";
      // 
      // GlycolValue
      // 
      this.GlycolValue.BackColor = System.Drawing.Color.White;
      this.GlycolValue.Caption = "caption";
      this.GlycolValue.Dock = System.Windows.Forms.DockStyle.Top;
      this.GlycolValue.InputValue = new double?(0);
      this.GlycolValue.Location = new System.Drawing.Point(0, 1610);
      this.GlycolValue.MinimumSize = new System.Drawing.Size(430, 40);
      this.GlycolValue.Name = "GlycolValue";
      this.GlycolValue.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.GlycolValue.ShowCaption = false;
      this.GlycolValue.ShowPercentage = false;
      this.GlycolValue.ShowSymbolPane = true;
      this.GlycolValue.Size = new System.Drawing.Size(512, 40);
      this.GlycolValue.TabIndex = 24;
      this.GlycolValue.TextNote = "";
      // 
      // Glycol
      // 
      this.Glycol.BackColor = System.Drawing.Color.White;
      this.Glycol.Caption = "caption";
      this.Glycol.Dock = System.Windows.Forms.DockStyle.Top;
      this.Glycol.Hidden = new bool[0];
      this.Glycol.Items = new string[0];
      this.Glycol.Location = new System.Drawing.Point(0, 1549);
      this.Glycol.Name = "Glycol";
      this.Glycol.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.Glycol.SelectedIndex = -1;
      this.Glycol.Size = new System.Drawing.Size(512, 61);
      this.Glycol.TabIndex = 23;
      this.Glycol.TextNote = "";
      // 
      // WaterFlow
      // 
      this.WaterFlow.BackColor = System.Drawing.Color.White;
      this.WaterFlow.Caption = "caption";
      this.WaterFlow.Dock = System.Windows.Forms.DockStyle.Top;
      this.WaterFlow.InputValue = new double?(0);
      this.WaterFlow.Location = new System.Drawing.Point(0, 1488);
      this.WaterFlow.MinimumSize = new System.Drawing.Size(430, 61);
      this.WaterFlow.Name = "WaterFlow";
      this.WaterFlow.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.WaterFlow.ShowCaption = true;
      this.WaterFlow.ShowPercentage = false;
      this.WaterFlow.ShowSymbolPane = true;
      this.WaterFlow.Size = new System.Drawing.Size(512, 61);
      this.WaterFlow.TabIndex = 22;
      this.WaterFlow.TextNote = "";
      // 
      // WaterOutTemperature
      // 
      this.WaterOutTemperature.BackColor = System.Drawing.Color.White;
      this.WaterOutTemperature.Caption = "caption";
      this.WaterOutTemperature.Dock = System.Windows.Forms.DockStyle.Top;
      this.WaterOutTemperature.InputValue = new double?(0);
      this.WaterOutTemperature.Location = new System.Drawing.Point(0, 1427);
      this.WaterOutTemperature.MinimumSize = new System.Drawing.Size(430, 61);
      this.WaterOutTemperature.Name = "WaterOutTemperature";
      this.WaterOutTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.WaterOutTemperature.ShowCaption = true;
      this.WaterOutTemperature.ShowPercentage = false;
      this.WaterOutTemperature.ShowSymbolPane = true;
      this.WaterOutTemperature.Size = new System.Drawing.Size(512, 61);
      this.WaterOutTemperature.TabIndex = 21;
      this.WaterOutTemperature.TextNote = "";
      // 
      // CalculationMethod
      // 
      this.CalculationMethod.BackColor = System.Drawing.Color.White;
      this.CalculationMethod.Caption = "caption";
      this.CalculationMethod.Dock = System.Windows.Forms.DockStyle.Top;
      this.CalculationMethod.Hidden = new bool[0];
      this.CalculationMethod.Items = new string[0];
      this.CalculationMethod.Location = new System.Drawing.Point(0, 1366);
      this.CalculationMethod.MinimumSize = new System.Drawing.Size(430, 61);
      this.CalculationMethod.Name = "CalculationMethod";
      this.CalculationMethod.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.CalculationMethod.SelectedIndex = -1;
      this.CalculationMethod.Size = new System.Drawing.Size(512, 61);
      this.CalculationMethod.TabIndex = 20;
      this.CalculationMethod.TextNote = "";
      // 
      // WaterInTemperature
      // 
      this.WaterInTemperature.BackColor = System.Drawing.Color.White;
      this.WaterInTemperature.Caption = "caption";
      this.WaterInTemperature.Dock = System.Windows.Forms.DockStyle.Top;
      this.WaterInTemperature.InputValue = new double?(0);
      this.WaterInTemperature.Location = new System.Drawing.Point(0, 1305);
      this.WaterInTemperature.MinimumSize = new System.Drawing.Size(430, 61);
      this.WaterInTemperature.Name = "WaterInTemperature";
      this.WaterInTemperature.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.WaterInTemperature.ShowCaption = true;
      this.WaterInTemperature.ShowPercentage = false;
      this.WaterInTemperature.ShowSymbolPane = true;
      this.WaterInTemperature.Size = new System.Drawing.Size(512, 61);
      this.WaterInTemperature.TabIndex = 19;
      this.WaterInTemperature.TextNote = "";
      // 
      // AskedCapacity
      // 
      this.AskedCapacity.BackColor = System.Drawing.Color.White;
      this.AskedCapacity.Caption = "caption";
      this.AskedCapacity.Dock = System.Windows.Forms.DockStyle.Top;
      this.AskedCapacity.InputValue = null;
      this.AskedCapacity.Location = new System.Drawing.Point(0, 939);
      this.AskedCapacity.Name = "AskedCapacity";
      this.AskedCapacity.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.AskedCapacity.ShowCaption = true;
      this.AskedCapacity.ShowPercentage = false;
      this.AskedCapacity.ShowSymbolPane = true;
      this.AskedCapacity.Size = new System.Drawing.Size(512, 61);
      this.AskedCapacity.TabIndex = 13;
      this.AskedCapacity.TextNote = "";
      // 
      // cbo_UnitNumber
      // 
      this.cbo_UnitNumber.BackColor = System.Drawing.Color.White;
      this.cbo_UnitNumber.Caption = "caption";
      this.cbo_UnitNumber.Dock = System.Windows.Forms.DockStyle.Top;
      this.cbo_UnitNumber.Hidden = new bool[0];
      this.cbo_UnitNumber.Items = new string[0];
      this.cbo_UnitNumber.Location = new System.Drawing.Point(0, 1000);
      this.cbo_UnitNumber.Name = "cbo_UnitNumber";
      this.cbo_UnitNumber.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.cbo_UnitNumber.SelectedIndex = -1;
      this.cbo_UnitNumber.Size = new System.Drawing.Size(512, 61);
      this.cbo_UnitNumber.TabIndex = 14;
      this.cbo_UnitNumber.TextNote = "";
      // 
      // MaxPressureDrops
      // 
      this.MaxPressureDrops.BackColor = System.Drawing.Color.White;
      this.MaxPressureDrops.Caption = "caption";
      this.MaxPressureDrops.Dock = System.Windows.Forms.DockStyle.Top;
      this.MaxPressureDrops.InputValue = null;
      this.MaxPressureDrops.Location = new System.Drawing.Point(0, 1650);
      this.MaxPressureDrops.Name = "MaxPressureDrops";
      this.MaxPressureDrops.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
      this.MaxPressureDrops.ShowCaption = true;
      this.MaxPressureDrops.ShowPercentage = false;
      this.MaxPressureDrops.ShowSymbolPane = true;
      this.MaxPressureDrops.Size = new System.Drawing.Size(512, 61);
      this.MaxPressureDrops.TabIndex = 25;
      this.MaxPressureDrops.TextNote = "";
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
      this.DimLimiters.Location = new System.Drawing.Point(0, 473);
      this.DimLimiters.Name = "DimLimiters";
      this.DimLimiters.Size = new System.Drawing.Size(512, 310);
      this.DimLimiters.TabIndex = 7;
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
      this.maxHeight.TabIndex = 9;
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
      this.maxWidth.TabIndex = 8;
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
      this.maxLength.TabIndex = 7;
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
      // Calc_DC
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.Name = "Calc_DC";
      this.Size = new System.Drawing.Size(890, 590);
      this.control_container.ResumeLayout(false);
      this.data_container.ResumeLayout(false);
      this.data_container.PerformLayout();
      this.DimLimiters.ResumeLayout(false);
      this.DimLimiters.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
