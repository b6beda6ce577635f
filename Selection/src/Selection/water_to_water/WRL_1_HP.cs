/*
 * Models one water-to-water heat pump unit for the chiller selector. It sets the allowed water
 * temperature ranges, loads a unit's stored data and pump lists for a commercial code, and runs
 * cooling, heating and optional recovery through WaterToWater using polynomial coefficients chosen
 * by size. GetUnitData is the main path: it loads from the database only when the commercial code
 * differs from the last completed load, keeps the result in DS, then calculates and picks an ESEER
 * value from a curve table. UpdateOptions clamps five user temperature inputs to ranges built from
 * Setup's limits and the pump_geo and heat_recovery options. Init must run first, since most
 * methods read unitConfig and the limits that Setup writes.
 */
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using static zentaVio.Generic;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Selection.water_to_water
{
  /// <summary>
  /// Holds one configuration engine and one result set (DS) per instance. The private fields carry
  /// values found while loading a code into the later calculation steps, so GetUnitData's load
  /// branch has to run before calcWorkingModes, calc_ModValveDrops or the ESEER choice use them.
  /// </summary>
  internal class WRL_1_HP : _Base
  {
    /// <summary>
    /// Data version read from the engine at load time. Together with the size, it selects the curve
    /// tables and the stored values.
    /// </summary>
    private string unitVersion;
    /// <summary>
    /// unitVolt and nominalVolt come from the power_supply key at load: "M" gives 230 and 230, "4"
    /// gives 230 and 400, and any other value gives 400 and 400. Both are passed to WaterToWater,
    /// and unitVolt also selects the pump lists.
    /// </summary>
    private int unitVolt;
    private int nominalVolt;
    /// <summary>
    /// Checking when the engine binds to matches and Selection otherwise; set by both Init
    /// overloads.
    /// </summary>
    private eSelectionType selType;
    /// <summary>
    /// Set by loadPlumbingData from the pump_user and pump_geo keys. Together the two flags choose
    /// which ESEER column GetUnitData reads.
    /// </summary>
    private bool highHeadUserPump;
    private bool highHeadGeoPump;
    /// <summary>
    /// Read from curve table "3" at index [1, 2, 1] on each load. calc_ModValveDrops divides the
    /// outer-exchanger flow by it.
    /// </summary>
    private double kvs;
    /// <summary>
    /// Commercial code of the data DS holds. It is cleared when a load starts and set only when the
    /// load completes, so it drives the cache test at the top of GetUnitData.
    /// </summary>
    private string oldComCode = string.Empty;

    /// <summary>
    /// Builds a private engine for unit_code. With isEngineLinked false, later calls write their
    /// commercial code into this engine before reading keys. BindToMatches is switched on only for
    /// Checking. Setup runs last, after unitCode is set.
    /// </summary>
    public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
    {
      this.unitCode = "WRL_1";
      this.selType = sel_type;
      this.unitConfig = new ConfigEngine(unit_code);
      this.unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
      this.unitConfig.CommercialCode = commercial_code;
      this.isEngineLinked = false;
      this.Setup();
    }

    /// <summary>
    /// Adopts a shared engine. With isEngineLinked true, this class never writes CommercialCode, so
    /// the caller must keep the engine on the right code. The selection type is inferred back from
    /// BindToMatches, the reverse of what the other overload does.
    /// </summary>
    public override void Init(ConfigEngine engine)
    {
      this.unitCode = "WRL_1";
      this.selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
      this.unitConfig = engine;
      this.isEngineLinked = true;
      this.Setup();
    }

    /// <summary>
    /// Writes the default, minimum and maximum outlet temperature and temperature difference for
    /// each water circuit and mode. The UpdateXxx methods, calcWorkingModes and the envelope read
    /// these values.
    /// </summary>
    private void Setup()
    {
      this.COOLING_GEO_WATER_OUT_MIN = 25.0;
      this.COOLING_GEO_WATER_OUT_MAX = 60.0;
      this.COOLING_GEO_WATER_OUT = 35.0;
      this.COOLING_GEO_WATER_DT_MIN = 3.0;
      this.COOLING_GEO_WATER_DT_MAX = 22.0;
      this.COOLING_GEO_WATER_DT = 5.0;
      this.COOLING_USR_WATER_OUT_MIN = -8.0;
      this.COOLING_USR_WATER_OUT_MAX = 18.0;
      this.COOLING_USR_WATER_OUT = 7.0;
      this.COOLING_USR_WATER_DT_MIN = 3.0;
      this.COOLING_USR_WATER_DT_MAX = 10.0;
      this.COOLING_USR_WATER_DT = 5.0;
      // The heating limits are copied crosswise from the cooling ones: the heating geo side takes
      // the cooling user bounds, and the heating user side takes the cooling geo bounds. These
      // lines must therefore follow the cooling assignments, and changing a cooling bound also
      // moves its heating mirror. The heating defaults (7, 3, 45, 5) are set separately.
      this.HEATING_GEO_WATER_OUT_MIN = this.COOLING_USR_WATER_OUT_MIN;
      this.HEATING_GEO_WATER_OUT_MAX = this.COOLING_USR_WATER_OUT_MAX;
      this.HEATING_GEO_WATER_OUT = 7.0;
      this.HEATING_GEO_WATER_DT_MIN = this.COOLING_USR_WATER_DT_MIN;
      this.HEATING_GEO_WATER_DT_MAX = this.COOLING_USR_WATER_DT_MAX;
      this.HEATING_GEO_WATER_DT = 3.0;
      this.HEATING_USR_WATER_OUT_MIN = this.COOLING_GEO_WATER_OUT_MIN;
      this.HEATING_USR_WATER_OUT_MAX = this.COOLING_GEO_WATER_OUT_MAX;
      this.HEATING_USR_WATER_OUT = 45.0;
      this.HEATING_USR_WATER_DT_MIN = this.COOLING_GEO_WATER_DT_MIN;
      this.HEATING_USR_WATER_DT_MAX = this.COOLING_GEO_WATER_DT_MAX;
      this.HEATING_USR_WATER_DT = 5.0;
      this.RECOVERY_WATER_OUT_MIN = 25.0;
      this.RECOVERY_WATER_OUT_MAX = 60.0;
      this.RECOVERY_WATER_OUT = 50.0;
      this.RECOVERY_WATER_DT_MIN = 5.0;
      this.RECOVERY_WATER_DT_MAX = 15.0;
      this.RECOVERY_WATER_DT = 5.0;
      // Marks the unit as water-condensed, for both cooling and heating, and reversible on the gas
      // side.
      this.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
      this.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
      this.UnitInfo.IsGasReversible = true;
    }

    /// <summary>
    /// Loads and calculates one unit, then hands DS back through the ref parameter. When the
    /// commercial code matches the last completed load, the stored data are reused. Otherwise the
    /// code is parsed, stored values and pumps are loaded, and oldComCode is updated. With
    /// CalculateToo false, calculation is skipped, but the ESEER step still runs and DS is still
    /// copied back. The return is false on a parse or load failure, on a recovery inlet below 35.0,
    /// or when DS ends with errors.
    /// </summary>
    public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
    {
      // Cache hit: the code equals the one loaded last, so the database is not read again.
      if (this.oldComCode == unitDS.CommercialCode)
      {
        // UpdateOptions and GetEnvelopes can move a private engine to another code, so it is set
        // back to this one before calculating.
        if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
        if (CalculateToo)
        {
          // Refreshes the stored DS from unitDS through ClearAndCopyDataButKeepingPumps. Pump
          // lists are not reloaded on this path, because loadPlumbingData runs only in the load
          // branch.
          unitDS.ClearAndCopyDataButKeepingPumps(ref this.DS);
          // Messages left on DS after the copy are handed back at once, and the calculation
          // is not run again.
          if (this.DS.Messages.Count > 0)
          {
            unitDS.Messages = this.DS.Messages;
            return false;
          }
        }
      }
      else
      {
        // New code: DS takes the incoming data set and is filled from the database below.
        this.DS = unitDS;
        // The code is remembered only once loading finishes. A later call with the same code
        // therefore loads again if this load returns early with an error.
        this.oldComCode = string.Empty;
        // A private engine is switched to the new code before any key is read. A linked engine is
        // assumed to be on it already.
        if (!this.isEngineLinked)
          this.unitConfig.CommercialCode = this.DS.CommercialCode;
        // Reading size also exposes the parse result. A ParsingCodeError in Message.Item3 ends the
        // load with false and leaves oldComCode empty, so the same code is parsed again on the
        // next call.
        this.DS.UnitSize = this.unitConfig.GetKey("size");
        if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
          return false;
        this.unitVersion = this.unitConfig.ReadDbSearchVersion();
        // ClearData runs once the version is known and before the rates, curve value and stored
        // values are written.
        this.DS.ClearData();
        this.DS.rateItaly = this.unitConfig.UnitRateIta;
        this.DS.rateForeign = this.unitConfig.UnitRateExp;
        Generic.ISDIAGRAMS XCurData;
        // Curve table "3" for this size and version supplies kvs. It is read on each load because
        // a new size can change it.
        Generic.wLetturaCurva(this.unitCode, this.unitConfig.GetKey("size"), this.unitVersion, out XCurData, "3", string.Empty);
        this.kvs = XCurData.Curv.C[1, 2, 1];
        // Only "M" and "4" are matched. Any other value, including an unexpected one, gives 400
        // for both voltages.
        switch (this.unitConfig.GetKey("power_supply"))
        {
          case "M":
            this.unitVolt = 230;
            this.nominalVolt = 230;
            break;
          case "4":
            this.unitVolt = 230;
            this.nominalVolt = 400;
            break;
          default:
            this.unitVolt = 400;
            this.nominalVolt = 400;
            break;
        }
        // Stored values are loaded using the heat_recovery key. On failure, a non-clearable
        // DataLoading message stays on DS and false is returned, so the next call with this code
        // tries the load again.
        if (!this.DS.LoadOldValues(this.unitCode, this.unitVersion, this.unitConfig.GetKey("heat_recovery"), null, null))
        {
          this.DS.Messages.Add(new Generic.CalculationMessage()
          {
            message = Generic.eCalcMessages.DataLoading,
            Clearable = false
          });
          return false;
        }
        // The drawing is WRL_Small.jpg when the technical space is empty and WRL_Small_SP.jpg
        // otherwise.
        this.DS.GeneralData.Dimensions.DrawingName = string.Format("WRL_Small{0}.jpg", this.DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? (object) "" : (object) "_SP");
        // Runs after LoadOldValues. loadPlumbingData adds pump currents only to FLA and LRA values
        // that are already above zero, and it may add a PumpMissedMatch message to DS.
        this.loadPlumbingData();
        this.oldComCode = unitDS.CommercialCode;
      }
      if (CalculateToo)
      {
        // With heat_recovery "D" and application "Y" or "Z", the recovery inlet must be at least
        // 35.0. For example, 30.0 stops here with TooLowInletTemp_Recovery on unitDS.Messages,
        // while 35.0 passes and only attaches the check note to the recovery results.
        if (this.unitConfig.IsValue("heat_recovery", "D") && (this.unitConfig.IsValue("application", "Y") || this.unitConfig.IsValue("application", "Z")))
        {
          if (this.DS.Results.Recovery.InnerExchanger.InletTemperature < 35.0)
          {
            unitDS.Messages.Add(new Generic.CalculationMessage()
            {
              where = Generic.eCalcWhere.Recovery,
              message = Generic.eCalcMessages.TooLowInletTemp_Recovery
            });
            return false;
          }
          this.DS.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
        }
        // Runs only when calculating. It reads the exchanger, capacity and electric data that the
        // load step left in DS.
        this.calcWorkingModes();
      }
      // ESEER is set only under EN14511_2013, even when CalculateToo is false. Under other rules
      // this method leaves it as it was.
      if (this.DS.CalculationRule == CalculationRules.EN14511_2013)
      {
        Generic.ISDIAGRAMS XCurData;
        // Curve table "1" holds the ESEER values at [1, 2, n]: n = 4 with both high-head pumps, 3
        // with exactly one, 2 with pumps but neither high-head, and 1 without pumps.
        Generic.wLetturaCurva(this.unitCode, this.unitConfig.GetKey("size"), this.unitVersion, out XCurData, "1", string.Empty);
        this.DS.GeneralData.Cooling.ESEER = 0.0;
        // The high-head flags come from loadPlumbingData. The middle branch below is an exclusive
        // or of the two flags.
        if (this.DS.Results.hasPumps())
        {
          if (this.highHeadGeoPump && this.highHeadUserPump)
            this.DS.GeneralData.Cooling.ESEER = XCurData.Curv.C[1 , 2 , 4];
          else if ((this.highHeadGeoPump && !this.highHeadUserPump) || (!this.highHeadGeoPump && this.highHeadUserPump))
            this.DS.GeneralData.Cooling.ESEER = XCurData.Curv.C[1 , 2 , 3];
          else
            this.DS.GeneralData.Cooling.ESEER = XCurData.Curv.C[1 , 2 , 2];
        }
        else
          this.DS.GeneralData.Cooling.ESEER = XCurData.Curv.C[1 , 2 , 1];
      }
      // The finished DS goes back to the caller. The result is true only when
      // DS.Messages.HasErrors() is false.
      unitDS = this.DS;
      return !this.DS.Messages.HasErrors();
    }

    public override bool CanPartload() => false;

    /// <summary>
    /// ctrls must hold at least five items in this fixed order: cooling user outlet, cooling geo
    /// inlet, heating geo outlet, heating geo inlet, heating user inlet. A shorter list throws
    /// ArgumentOutOfRangeException at the first missing index, after the earlier items have already
    /// been updated. Each item gets its bounds set, and a value outside them is reset to a default.
    /// </summary>
    public override void UpdateOptions(
      string commercial_code,
      List<control_item> ctrls)
    {
      if (!this.isEngineLinked)
        this.unitConfig.CommercialCode = commercial_code;
      this.UpdateCoolUsrTwout(ctrls[0]);
      this.UpdateCoolGeoTwin(ctrls[1]);
      this.UpdateHeatGeoTwout(ctrls[2]);
      this.UpdateHeatGeoTwin(ctrls[3]);
      this.UpdateHeatUsrTwin(ctrls[4]);
    }

    /// <summary>
    /// Returns the local envelope when the engine holds the requested code. A linked engine on a
    /// different code falls back to the base implementation. parameters is not passed on to either.
    /// </summary>
    public override List<Envelope> GetEnvelopes(
      string commercialCode,
      Generic.eCalcWhere mode,
      params double[] parameters)
    {
      if (!this.isEngineLinked)
        this.unitConfig.CommercialCode = commercialCode;
      return this.unitConfig.CommercialCode == commercialCode ? this.loadEnvelopes(mode) : base.GetEnvelopes(commercialCode, mode);
    }

    /// <summary>
    /// Lists valid configurations only when searchedKeys contains both "water_heatpump" and
    /// "version-standard"; otherwise the list is empty. Starting from the engine's current choices,
    /// it tries each size with each soft_start option and keeps the combinations CheckConfiguration
    /// accepts. At most (number of sizes) × (number of soft_start options) entries come back.
    /// </summary>
    public override List<Tuple<string, string>> GetAvailableUnits(
      List<string> searchedKeys,
      sWWchiller referenceDS)
    {
      List<Tuple<string, string>> availableUnits = new List<Tuple<string, string>>();
      if (!searchedKeys.Contains("water_heatpump") || !searchedKeys.Contains("version-standard"))
        return availableUnits;
      List<string> chosenOptions = this.unitConfig.GetChosenOptions();
      foreach (string key in this.unitConfig.ReadSizeList())
      {
        // Slot 0 of the option list holds the size. The same list is changed in place for every
        // try, but the name string is joined at Add time, so each entry keeps the options it was
        // checked with.
        chosenOptions[0] = key;
        foreach (string tbKey in this.unitConfig.GetKeyOptionList("soft_start"))
        {
          chosenOptions[this.unitConfig.GetKeyIndex("soft_start")] = tbKey;
          if (this.unitConfig.CheckConfiguration(chosenOptions))
            availableUnits.Add(new Tuple<string, string>(this.unitConfig.UnitCode, this.unitConfig.UnitName + string.Join("", chosenOptions.ToArray())));
        }
      }
      return availableUnits;
    }

    /// <summary>
    /// A B of 0 never counts as too long. Otherwise maxLength is scaled by 1000 in metric mode, or
    /// by 304.8 (millimetres in a foot) otherwise, and B must exceed the result. For example,
    /// maxLength 3 gives 3000 or 914.4.
    /// </summary>
    public override bool IsTooLong(int maxLength)
    {
      int b = this.DS.GeneralData.Dimensions.B;
      if (b == 0)
        return false;
      double num1 = maxLength * 304.8;
      double num2 = maxLength * 1000.0;
      return MySession.Current.AppSystem.IsMetricLength() ? (double) b > num2 : (double) b > num1;
    }

    /// <summary>
    /// Returns null when DS or unitConfig is missing. A pump option key is passed by name only when
    /// its option is not "°", otherwise null. The geo and user pump counts come from the cooling
    /// results, and the recovery count from the recovery results.
    /// </summary>
    public override PageDocument.Document.Paragraph[] TechnicalDocument(
      string language = null)
    {
      return this.DS == null || this.unitConfig == null ? (PageDocument.Document.Paragraph[]) null : Generic.GetTechnicalDocument(language, this.unitConfig, "model", false, this.DS.Results.Cooling.Capacity, this.DS.Results.Cooling.OuterExchanger.InletTemperature, this.DS.Results.Cooling.OuterExchanger.OutletTemperature, this.DS.Results.Cooling.InnerExchanger.InletTemperature, this.DS.Results.Cooling.InnerExchanger.OutletTemperature, this.DS.Results.Heating.Capacity, this.DS.Results.Heating.OuterExchanger.InletTemperature, this.DS.Results.Heating.OuterExchanger.OutletTemperature, this.DS.Results.Heating.InnerExchanger.InletTemperature, this.DS.Results.Heating.InnerExchanger.OutletTemperature, this.DS.GeneralData.CoolingCircuit.CircuitNumber, this.DS.GeneralData.CoolingCircuit.CompressorNumber, this.DS.GeneralData.OuterExchanger.Connections(), this.DS.GeneralData.InnerExchanger.Connections(), this.DS.GeneralData.RecoveryExchanger.Connections(), !this.unitConfig.IsValue("pump_geo", "°") ? "pump_geo" : (string) null, this.DS.Results.Cooling.OuterPumps.Count, this.DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber, this.DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity, 0, 0.0, !this.unitConfig.IsValue("pump_user", "°") ? "pump_user" : (string) null, this.DS.Results.Cooling.InnerPumps.Count, this.DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber, this.DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity, 0, 0.0, !this.unitConfig.IsValue("pump_rec", "°") ? "pump_rec" : (string) null, this.DS.Results.Recovery.InnerPumps.Count, this.DS.GeneralData.RecoveryExchanger.HydroKit.ExpansionNumber, this.DS.GeneralData.RecoveryExchanger.HydroKit.ExpansionCapacity, 0, 0.0, this.mSystem_converter);
    }

    /// <summary>
    /// Returns an empty list when DS is null or warningOnly is false; only the warning branch adds
    /// notes.
    /// </summary>
    public override List<PageDocument.Document.baseElement> GetNotes(
      bool warningOnly,
      string language = null)
    {
      List<PageDocument.Document.baseElement> notes = new List<PageDocument.Document.baseElement>();
      if (this.DS == null)
        return notes;
      if (warningOnly)
      {
        // This is the same heat_recovery and application test used in GetUnitData, so the
        // operating-field alert accompanies the recovery inlet check.
        if (this.unitConfig.IsValue("heat_recovery", "D") && ((this.unitConfig.IsValue("application", "Y") ? 1 : (this.unitConfig.IsValue("application", "Z") ? 1 : 0)) != 0))
          notes.Add((PageDocument.Document.baseElement) new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
        // The valve alert appears when an active mode has an outlet below 4.0: the user outlet in
        // cooling or the geo outlet in heating. For example, cooling at 3.0 raises it, while
        // heating with a geo outlet of 5.0 does not.
        if (this.DS.Results.Cooling.ToDo && this.DS.Results.Cooling.InnerExchanger.OutletTemperature < 4.0 || this.DS.Results.Heating.ToDo && this.DS.Results.Heating.OuterExchanger.OutletTemperature < 4.0)
          notes.Add((PageDocument.Document.baseElement) new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
      }
      return notes;
    }

    /// <summary>
    /// Cooling user outlet range is -8 to 18, with default 7. heat_recovery "D" raises the minimum
    /// to 4.0. The rounded value is tested before the bounds are written, and a value outside them
    /// resets to the default; with "D", for example, 2.0 becomes 7.0.
    /// </summary>
    private void UpdateCoolUsrTwout(control_item tbox)
    {
      double num1 = this.COOLING_USR_WATER_OUT_MIN;
      double num2 = this.COOLING_USR_WATER_OUT_MAX;
      double num3 = this.COOLING_USR_WATER_OUT;
      // Rounding to five decimals keeps tiny floating-point excess at a bound, such as
      // 18.000000001, from counting as out of range.
      double num4 = Math.Round(tbox.value, 5);
      if (this.unitConfig.IsValue("heat_recovery", "D"))
        num1 = 4.0;
      if (num4 < num1 || num4 > num2)
        tbox.value = num3;
      tbox.minimum_value = new double?(num1);
      tbox.maximum_value = new double?(num2);
    }

    /// <summary>
    /// The cooling geo inlet range is the outlet range less the temperature difference. With the
    /// cooling limits, the minimum is 25 - 22 = 3 and the maximum is 60 - 3 = 57. An out-of-range
    /// value resets to 35 - 5 = 30; for example, 58 becomes 30.
    /// </summary>
    private void UpdateCoolGeoTwin(control_item tbox)
    {
      double num1 = this.COOLING_GEO_WATER_DT_MIN;
      double num2 = this.COOLING_GEO_WATER_DT_MAX;
      double num3 = this.COOLING_GEO_WATER_DT;
      double num4 = Math.Round(tbox.value, 5);
      // pump_geo "V" swaps in the PVALVE difference limits and default, which then shift both
      // bounds and the reset value.
      if (this.unitConfig.IsValue("pump_geo", "V"))
      {
        num1 = this.PVALVE_WATER_DT_MIN;
        num2 = this.PVALVE_WATER_DT_MAX;
        num3 = this.PVALVE_WATER_DT;
      }
      tbox.minimum_value = new double?(this.COOLING_GEO_WATER_OUT_MIN - num2);
      tbox.maximum_value = new double?(this.COOLING_GEO_WATER_OUT_MAX - num1);
      // Both bounds hold values just assigned above, so these nullable tests reduce to value <
      // minimum and value > maximum.
      double? nullable = tbox.minimum_value;
      double num5 = num4;
      // A value below the minimum or above the maximum is reset to the default outlet less the
      // default temperature difference.
      if ((nullable.HasValue ? (nullable.GetValueOrDefault() > num5 ? 1 : 0) : 0) != 0)
      {
        tbox.value = this.COOLING_GEO_WATER_OUT - num3;
      }
      else
      {
        nullable = tbox.maximum_value;
        double num6 = num4;
        if ((nullable.HasValue ? (nullable.GetValueOrDefault() < num6 ? 1 : 0) : 0) == 0)
          return;
        tbox.value = this.COOLING_GEO_WATER_OUT - num3;
      }
    }

    /// <summary>
    /// Follows the same pattern as UpdateCoolUsrTwout: range -8 to 18, default 7, and no option
    /// changes the range.
    /// </summary>
    private void UpdateHeatGeoTwout(control_item tbox)
    {
      double num1 = this.HEATING_GEO_WATER_OUT_MIN;
      double num2 = this.HEATING_GEO_WATER_OUT_MAX;
      double num3 = this.HEATING_GEO_WATER_OUT;
      double num4 = Math.Round(tbox.value, 5);
      if (num4 < num1 || num4 > num2)
        tbox.value = num3;
      tbox.minimum_value = new double?(num1);
      tbox.maximum_value = new double?(num2);
    }

    /// <summary>
    /// Here the inlet is the outlet plus the difference. The minimum is -8 + 3 = -5 (or -8 + 5 = -3
    /// with pump_geo "V"), and the maximum is 18 + 10 = 28. An out-of-range value resets to 7 + 3 =
    /// 10.
    /// </summary>
    private void UpdateHeatGeoTwin(control_item tbox)
    {
      double num1 = this.HEATING_GEO_WATER_DT_MIN;
      double num2 = this.HEATING_GEO_WATER_DT_MAX;
      double num3 = this.HEATING_GEO_WATER_DT;
      double num4 = Math.Round(tbox.value, 5);
      if (this.unitConfig.IsValue("pump_geo", "V"))
        num1 = 5.0;
      tbox.minimum_value = new double?(this.HEATING_GEO_WATER_OUT_MIN + num1);
      tbox.maximum_value = new double?(this.HEATING_GEO_WATER_OUT_MAX + num2);
      double? nullable = tbox.minimum_value;
      double num5 = num4;
      if ((nullable.HasValue ? (nullable.GetValueOrDefault() > num5 ? 1 : 0) : 0) != 0)
      {
        tbox.value = this.HEATING_GEO_WATER_OUT + num3;
      }
      else
      {
        nullable = tbox.maximum_value;
        double num6 = num4;
        if ((nullable.HasValue ? (nullable.GetValueOrDefault() < num6 ? 1 : 0) : 0) == 0)
          return;
        tbox.value = this.HEATING_GEO_WATER_OUT + num3;
      }
    }

    /// <summary>
    /// The inlet is the outlet less the difference: 25 - 22 = 3 to 60 - 3 = 57. With pump_geo "V"
    /// the difference runs from 5 to 10, giving 15 to 55. The reset is 45 - 5 = 40 in both cases,
    /// since the default difference is 5 either way.
    /// </summary>
    private void UpdateHeatUsrTwin(control_item tbox)
    {
      double num1 = this.HEATING_USR_WATER_DT_MIN;
      double num2 = this.HEATING_USR_WATER_DT_MAX;
      double num3 = this.HEATING_USR_WATER_DT;
      double num4 = Math.Round(tbox.value, 5);
      if (this.unitConfig.IsValue("pump_geo", "V"))
      {
        num1 = 5.0;
        num2 = 10.0;
        num3 = 5.0;
      }
      tbox.minimum_value = new double?(this.HEATING_USR_WATER_OUT_MIN - num2);
      tbox.maximum_value = new double?(this.HEATING_USR_WATER_OUT_MAX - num1);
      double? nullable = tbox.minimum_value;
      double num5 = num4;
      if ((nullable.HasValue ? (nullable.GetValueOrDefault() > num5 ? 1 : 0) : 0) != 0)
      {
        tbox.value = this.HEATING_USR_WATER_OUT - num3;
      }
      else
      {
        nullable = tbox.maximum_value;
        double num6 = num4;
        if ((nullable.HasValue ? (nullable.GetValueOrDefault() < num6 ? 1 : 0) : 0) == 0)
          return;
        tbox.value = this.HEATING_USR_WATER_OUT - num3;
      }
    }

    /// <summary>
    /// Builds cooling, heating and recovery descriptions for WaterToWater from Setup's limits, the
    /// loaded exchanger and electric data, and loadPolyData, then runs it on DS and collects its
    /// messages. The order matters: the valve drop is added to the outer pressure drops after
    /// RunWithoutRules and before ApplyCalculationRules, so the rules see it.
    /// </summary>
    private void calcWorkingModes()
    {
      Aldenex.ChillerSelector.WaterToWater waterToWater;
      Aldenex.ChillerSelector.WaterToWater.UnitInfo source1 = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
      Aldenex.ChillerSelector.WaterToWater.UnitInfo source2 = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
      Aldenex.ChillerSelector.WaterToWater.UnitInfo source3 = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
      source1.outer_exchanger.WaterOut_temperature = this.COOLING_GEO_WATER_OUT;
      // pump_geo "V" swaps in the PVALVE difference limits for the cooling geo exchanger, as
      // UpdateCoolGeoTwin does for its input.
      if (this.unitConfig.IsValue("pump_geo", "V"))
      {
        source1.outer_exchanger.DT = this.PVALVE_WATER_DT;
        source1.outer_exchanger.DT_min = this.PVALVE_WATER_DT_MIN;
        source1.outer_exchanger.DT_max = this.PVALVE_WATER_DT_MAX;
      }
      else
      {
        source1.outer_exchanger.DT = this.COOLING_GEO_WATER_DT;
        source1.outer_exchanger.DT_min = this.COOLING_GEO_WATER_DT_MIN;
        source1.outer_exchanger.DT_max = this.COOLING_GEO_WATER_DT_MAX;
      }
      source1.outer_exchanger.Kcoefficient = this.DS.GeneralData.OuterExchanger.Kcoefficient;
      source1.outer_exchanger.Qmin = this.DS.GeneralData.OuterExchanger.MinimumFlow;
      source1.outer_exchanger.Qmax = this.DS.GeneralData.OuterExchanger.MaximumFlow;
      source1.inner_exchanger.WaterOut_temperature = this.COOLING_USR_WATER_OUT;
      source1.inner_exchanger.DT = this.COOLING_USR_WATER_DT;
      source1.inner_exchanger.DT_min = this.COOLING_USR_WATER_DT_MIN;
      source1.inner_exchanger.DT_max = this.COOLING_USR_WATER_DT_MAX;
      source1.inner_exchanger.Kcoefficient = this.DS.GeneralData.InnerExchanger.Kcoefficient;
      source1.inner_exchanger.Qmin = this.DS.GeneralData.InnerExchanger.MinimumFlow;
      source1.inner_exchanger.Qmax = this.DS.GeneralData.InnerExchanger.MaximumFlow;
      // Cooling coefficients depend on size and, for some sizes, on power_supply. No reversed
      // polynomial is used in any mode.
      source1.coeff_capacity = this.loadPolyData(ePolyType.CoolingCapacity);
      source1.coeff_power = this.loadPolyData(ePolyType.CoolingAbsorbed);
      source1.hasReversedPolinomial = false;
      source1.Capacity = this.DS.GeneralData.Cooling.Capacity;
      source1.Power = this.DS.GeneralData.Cooling.Power;
      source1.Current = this.DS.GeneralData.Cooling.Current;
      source1.envelopes = this.loadEnvelopes(eCalcWhere.Cooling);
      // The heating geo side starts from a fixed 5.0 outlet and 5.0 difference. Its DT_min is 5.0
      // with pump_geo "V" and HEATING_GEO_WATER_DT_MIN (3) otherwise, and DT_max is 10.
      source2.outer_exchanger.WaterOut_temperature = 5.0;
      if (this.unitConfig.IsValue("pump_geo", "V"))
        source2.outer_exchanger.DT_min = 5.0;
      else
        source2.outer_exchanger.DT_min = this.HEATING_GEO_WATER_DT_MIN;
      source2.outer_exchanger.DT = 5.0;
      source2.outer_exchanger.DT_max = this.HEATING_GEO_WATER_DT_MAX;
      // Heating reads Kcoefficient2 on both exchangers, where cooling reads Kcoefficient.
      source2.outer_exchanger.Kcoefficient = this.DS.GeneralData.OuterExchanger.Kcoefficient2;
      // The refrigerant reverses, not the water: each water circuit keeps its own exchanger and
      // so its flow limits, as in cooling.
      source2.outer_exchanger.Qmin = this.DS.GeneralData.OuterExchanger.MinimumFlow;
      source2.outer_exchanger.Qmax = this.DS.GeneralData.OuterExchanger.MaximumFlow;
      source2.inner_exchanger.WaterOut_temperature = this.HEATING_USR_WATER_OUT;
      source2.inner_exchanger.DT = this.HEATING_USR_WATER_DT;
      source2.inner_exchanger.DT_min = this.HEATING_USR_WATER_DT_MIN;
      source2.inner_exchanger.DT_max = this.HEATING_USR_WATER_DT_MAX;
      source2.inner_exchanger.Kcoefficient = this.DS.GeneralData.InnerExchanger.Kcoefficient2;
      source2.inner_exchanger.Qmin = this.DS.GeneralData.InnerExchanger.MinimumFlow;
      source2.inner_exchanger.Qmax = this.DS.GeneralData.InnerExchanger.MaximumFlow;
      source2.Capacity = this.DS.GeneralData.Heating.Capacity;
      source2.Power = this.DS.GeneralData.Heating.Power;
      source2.Current = this.DS.GeneralData.Heating.Current;
      source2.hasReversedPolinomial = false;
      source2.coeff_capacity = this.loadPolyData(ePolyType.HeatingCapacity);
      source2.coeff_power = this.loadPolyData(ePolyType.HeatingAbsorbed);
      source2.envelopes = this.loadEnvelopes(eCalcWhere.Heating);
      if (this.DS.Results.Recovery.ToDo)
      {
        source3.coeff_capacity = this.loadPolyData(ePolyType.TotalRecoveryCapacity);
        source3.Capacity = this.DS.GeneralData.Recovery.Capacity;
        source3.hasReversedPolinomial = false;
        source3.inner_exchanger.WaterOut_temperature = this.RECOVERY_WATER_OUT;
        source3.inner_exchanger.DT = this.RECOVERY_WATER_DT;
        source3.inner_exchanger.DT_min = this.RECOVERY_WATER_DT_MIN;
        source3.inner_exchanger.DT_max = this.RECOVERY_WATER_DT_MAX;
        source3.inner_exchanger.Kcoefficient = this.DS.GeneralData.RecoveryExchanger.Kcoefficient;
        source3.inner_exchanger.Qmin = this.DS.GeneralData.RecoveryExchanger.MinimumFlow;
        source3.inner_exchanger.Qmax = this.DS.GeneralData.RecoveryExchanger.MaximumFlow;
      }
      waterToWater = new Aldenex.ChillerSelector.WaterToWater(source1, (Aldenex.ChillerSelector.WaterToWater.UnitInfo) null, source2, source3, (Aldenex.ChillerSelector.WaterToWater.UnitInfo) null, this.nominalVolt, this.unitVolt, this.DS.CalculationRule);
      waterToWater.SkipStatusOnErrors = this.SkipStatusOnErrors;
      waterToWater.RunWithoutRules(this.DS);
      // Messages from the run are added to any already on DS, such as a PumpMissedMatch from
      // loading.
      this.DS.Messages.AddRange((IEnumerable<Generic.CalculationMessage>) waterToWater.Messages);
      // Valve drops are added only with pump_geo "V", the same value that loadPlumbingData treats
      // like having no geo pump for its early return.
      if (this.unitConfig.IsValue("pump_geo", "V"))
        this.calc_ModValveDrops();
      waterToWater.ApplyCalculationRules(this.DS);
    }

    /// <summary>
    /// Adds a valve pressure drop of (flow / 1000 / kvs)² × 100 to the outer exchanger of each mode
    /// whose Status is true. For example, flow 2000 and kvs 4 give (0.5)² × 100 = 25. A kvs of 0
    /// makes the quotient infinite, or NaN with zero flow, and that value is added as it is.
    /// </summary>
    private void calc_ModValveDrops()
    {
      double num = 0.0;
      if (this.DS.Results.Cooling.Status)
      {
        double flow = this.DS.Results.Cooling.OuterExchanger.Flow;
        double kvs = this.kvs;
        num = Math.Pow(flow / 1000.0 / kvs, 2.0) * 100.0;
        if (num < 0.0)
          this.DS.Messages.Add(new Generic.CalculationMessage()
          {
            where = Generic.eCalcWhere.Cooling,
            message = Generic.eCalcMessages.PressureDrops
          });
        this.DS.Results.Cooling.OuterExchanger.PressureDrops += num;
      }
      // Heating is handled on its own, so a failed cooling status does not block the heating drop.
      if (!this.DS.Results.Heating.Status)
        return;
      double flow1 = this.DS.Results.Heating.OuterExchanger.Flow;
      double kvs1 = this.kvs;
      num = Math.Pow(flow1 / 1000.0 / kvs1, 2.0) * 100.0;
      if (num < 0.0)
        this.DS.Messages.Add(new Generic.CalculationMessage()
        {
          where = Generic.eCalcWhere.Heating,
          message = Generic.eCalcMessages.PressureDrops
        });
      this.DS.Results.Heating.OuterExchanger.PressureDrops += num;
    }

    /// <summary>
    /// Returns ten coefficients for the given curve type. The cooling and heating types pick an
    /// array by size code; for some sizes, power_supply "M" selects a second array, and any size
    /// not listed takes the default array. TotalRecoveryCapacity has one array for all sizes,
    /// scaled in place. A type not handled here returns the initial ten zeros.
    /// </summary>
    private double[] loadPolyData(Generic.ePolyType unitType)
    {
      double[] numArray = new double[10];
      switch (unitType)
      {
        case Generic.ePolyType.CoolingCapacity:
          // For cooling capacity, only sizes 031 and 041 have a separate "M" array. 026 and the
          // other sizes use one array whatever the supply.
          switch (this.unitConfig.GetKey("size"))
          {
            case "026":
              numArray = new double[10]
              {
                1.16698925866507,
                0.040232809188039,
                -0.0127861143935914,
                -0.000109696292927706,
                -0.000269308093774142,
                0.000108724204175507,
                3.55880820647159E-06,
                -2.05914632335781E-07,
                -1.10628734121005E-06,
                -1.26785448226807E-06
              };
              break;
            case "031":
              // The break inside the "M" branch skips the general array below it. Without that
              // break, the second assignment would overwrite the "M" coefficients.
              if (this.unitConfig.IsValue("power_supply", "M"))
              {
                numArray = new double[10]
                {
                  1.40730677041899,
                  0.035474241579946,
                  -0.0278837016541246,
                  0.000244109241882881,
                  -0.000328186366806506,
                  0.000477370904471438,
                  -8.45792515920796E-06,
                  8.02239087400492E-07,
                  -6.16962355669928E-07,
                  -4.41112921872948E-06
                };
                break;
              }
              numArray = new double[10]
              {
                1.03303002893244,
                0.0245403037407515,
                -0.00527225069051795,
                -0.000114432716932023,
                0.000138529731840818,
                8.85434612345182E-05,
                3.67291234760422E-06,
                -1.96298468177989E-07,
                -5.23570112318522E-06,
                -2.63920858625027E-06
              };
              break;
            case "041":
              if (this.unitConfig.IsValue("power_supply", "M"))
              {
                numArray = new double[10]
                {
                  1.25463245634599,
                  0.0375242910408307,
                  -0.0161541124917763,
                  -5.58531740102001E-05,
                  -0.000284476933927406,
                  0.000166403474496601,
                  1.75009571791805E-06,
                  -6.89376395910504E-08,
                  -9.47149253354317E-07,
                  -1.7656524542705E-06
                };
                break;
              }
              numArray = new double[10]
              {
                1.29272484679988,
                0.0372360510532756,
                -0.0198334472565949,
                7.9882352491054E-05,
                -0.00030537659998683,
                0.000270219650288347,
                -2.84358787228728E-06,
                3.08056974193336E-07,
                -7.67007797869841E-07,
                -2.61855642481944E-06
              };
              break;
            case "051":
              numArray = new double[10]
              {
                1.5020546015986,
                0.0335436515145408,
                -0.0377044352015081,
                0.00014979058660817,
                -0.000274110283234653,
                0.000780548409149099,
                -5.41786085774439E-06,
                6.28121754760552E-07,
                -6.51515633971577E-07,
                -7.1636478316966E-06
              };
              break;
            case "071":
              numArray = new double[10]
              {
                0.990409954333488,
                0.0436523528659044,
                5.43254416157913E-05,
                -8.89067489839355E-06,
                -0.000291047981788976,
                -0.000237617244573058,
                4.3708833358121E-07,
                -1.07412206914608E-07,
                -1.45135629173213E-06,
                1.80580820513732E-06
              };
              break;
            case "081":
              numArray = new double[10]
              {
                0.98850553203176,
                0.0439199054374515,
                6.95339745561488E-05,
                -8.87892202566999E-06,
                -0.000292842239823441,
                -0.000237627717611992,
                4.37608017714025E-07,
                -1.07917046286982E-07,
                -1.46022833281424E-06,
                1.80645859763947E-06
              };
              break;
            case "101":
              numArray = new double[10]
              {
                1.50610223023675,
                0.0329189793004241,
                -0.0377097198536492,
                0.000149627741328343,
                -0.000269310003178042,
                0.000779690342379919,
                -5.40534173653093E-06,
                6.24111363045426E-07,
                -6.40441503262847E-07,
                -7.15662908675946E-06
              };
              break;
            case "141":
              numArray = new double[10]
              {
                0.987065570769531,
                0.04412221995526,
                8.1025868046666E-05,
                -8.8700888238089E-06,
                -0.0002941990271404,
                -0.00023763540360095,
                4.38003226247674E-07,
                -1.08299165739941E-07,
                -1.46693647693963E-06,
                1.80694826087703E-06
              };
              break;
            default:
              numArray = new double[10]
              {
                0.987887615842233,
                0.0440067211651988,
                7.44661621975908E-05,
                -8.87512626964677E-06,
                -0.000293424451672908,
                -0.000237631040219238,
                4.37777377391753E-07,
                -1.08080975235784E-07,
                -1.46310694466643E-06,
                1.80666894272516E-06
              };
              break;
          }
          break;
        case Generic.ePolyType.CoolingAbsorbed:
          // For cooling absorbed power, sizes 026, 031 and 041 each have a separate "M" array.
          switch (this.unitConfig.GetKey("size"))
          {
            case "026":
              if (this.unitConfig.IsValue("power_supply", "M"))
              {
                numArray = new double[10]
                {
                  0.65477403545252,
                  -0.00923778443159823,
                  -0.00581978071193287,
                  0.000613568066966261,
                  4.91010192823803E-05,
                  0.000490468006307308,
                  -1.79748698801057E-05,
                  -5.58435518454485E-07,
                  -2.21296538440586E-06,
                  -7.03114798730803E-08
                };
                break;
              }
              numArray = new double[10]
              {
                0.54443468932445,
                -0.00305165316797702,
                0.000767076485515818,
                0.000191440895211091,
                1.39483746567869E-05,
                0.000326295038170811,
                -5.61566839594105E-06,
                -1.70806401969958E-07,
                -8.18588453439059E-07,
                1.0933205486849E-06
              };
              break;
            case "031":
              if (this.unitConfig.IsValue("power_supply", "M"))
              {
                numArray = new double[10]
                {
                  0.626422371781119,
                  -0.00686895594233266,
                  -0.00452404758538358,
                  0.000678482667687095,
                  2.48909608311088E-05,
                  0.000429382967162024,
                  -1.9913202547508E-05,
                  -6.03545053900871E-07,
                  1.00584469279537E-07,
                  5.10785938367549E-07
                };
                break;
              }
              numArray = new double[10]
              {
                0.829553090945967,
                -0.01180701523268,
                -0.0248083105781745,
                0.000212619268302632,
                3.95194963445142E-05,
                0.00117313579301624,
                -6.11309893042189E-06,
                -2.69315091001468E-07,
                -8.83066112455155E-06,
                -6.00419260800568E-06
              };
              break;
            case "041":
              if (this.unitConfig.IsValue("power_supply", "M"))
              {
                numArray = new double[10]
                {
                  0.72875717481295,
                  -0.00509318870564031,
                  -0.0129766131514038,
                  0.000623216570486009,
                  7.8057871159027E-06,
                  0.000643009459113262,
                  -1.83299944374514E-05,
                  -5.2339984590219E-07,
                  9.93579702122049E-07,
                  -1.40372711142602E-06
                };
                break;
              }
              numArray = new double[10]
              {
                0.458692289238659,
                -0.00480540610118314,
                0.00918373152918212,
                0.000620626130961567,
                2.46749073423595E-05,
                9.70777813626781E-05,
                -1.83677677456616E-05,
                -4.08567496810938E-07,
                9.47938267003571E-07,
                2.26756858825579E-06
              };
              break;
            case "051":
              numArray = new double[10]
              {
                0.263668233154517,
                -0.00990300280084479,
                0.0277270428371482,
                0.00122120075704131,
                3.17928607179096E-05,
                -0.000470575552108642,
                -3.60679685944212E-05,
                -8.87060637622967E-07,
                1.78241729648547E-06,
                8.00109625767865E-06
              };
              break;
            case "071":
              numArray = new double[10]
              {
                0.537862025086972,
                0.00254569702891525,
                0.00554844828310959,
                -0.000135860374737328,
                -3.58475857133887E-06,
                0.000157396861179024,
                4.05737413247709E-06,
                5.32977172889388E-08,
                6.09992209080824E-07,
                1.35477516441042E-06
              };
              break;
            case "081":
              numArray = new double[10]
              {
                0.538383999159498,
                0.00247419154935618,
                0.00554643889225383,
                -0.000135766027779707,
                -3.61616762425868E-06,
                0.000157712056276161,
                4.05436646340832E-06,
                5.32965562227101E-08,
                5.74101362474268E-07,
                1.35418341124871E-06
              };
              break;
            case "101":
              numArray = new double[10]
              {
                0.267933475025487,
                -0.0103136917538887,
                0.0276111897407076,
                0.00121532080562476,
                3.40522122491861E-05,
                -0.000465504557384738,
                -3.58828403296701E-05,
                -8.89259625839799E-07,
                1.45654923978701E-06,
                7.97595909642085E-06
              };
              break;
            case "141":
              numArray = new double[10]
              {
                0.540402669796,
                0.0021977280412373,
                0.00553862008118642,
                -0.00013540067015159,
                -3.73766971579604E-06,
                0.000158932105403678,
                4.04272203062291E-06,
                5.32926198375579E-08,
                4.35339232641565E-07,
                1.35188242267812E-06
              };
              break;
            default:
              numArray = new double[10]
              {
                0.540340546068663,
                0.00220623444691741,
                0.00553886173178933,
                -0.000135411937394347,
                -3.7339173616731E-06,
                0.000158894533526599,
                4.04308120584541E-06,
                5.32925259846551E-08,
                4.39608608790982E-07,
                1.35195353454869E-06
              };
              break;
          }
          break;
        case Generic.ePolyType.HeatingCapacity:
          // For heating capacity, sizes 026, 031 and 041 each have a separate "M" array.
          switch (this.unitConfig.GetKey("size"))
          {
            case "026":
              if (this.unitConfig.IsValue("power_supply", "M"))
              {
                numArray = new double[10]
                {
                  1.02648228182432,
                  0.0261225378521186,
                  -0.00320281550337788,
                  0.00010206301556183,
                  -8.26156870308746E-05,
                  2.46009341437498E-06,
                  -2.89602021351101E-06,
                  2.59366901105069E-08,
                  -6.90825093472644E-09,
                  -1.66395112333163E-08
                };
                break;
              }
              numArray = new double[10]
              {
                0.999004983404955,
                0.0246176905613733,
                -0.00268835597728561,
                0.00026429724507085,
                -6.70551243060524E-05,
                5.87858231659859E-06,
                -6.19130339991662E-06,
                -3.06084554782447E-08,
                -1.75160530968615E-08,
                -3.9194778357167E-08
              };
              break;
            case "031":
              if (this.unitConfig.IsValue("power_supply", "M"))
              {
                numArray = new double[10]
                {
                  1.0875899241413,
                  0.00858609430939374,
                  -0.0041411637028869,
                  0.00112156204350809,
                  -5.59808625233243E-05,
                  3.15968075250881E-05,
                  -3.05781499251661E-05,
                  3.4617987417822E-07,
                  -1.24536350401227E-07,
                  -2.08395610146482E-07
                };
                break;
              }
              numArray = new double[10]
              {
                1.16115280451256,
                0.0296533320719396,
                -0.00602009878464033,
                -7.03325742370821E-05,
                -0.000151666465682298,
                -2.09725969801382E-06,
                2.00269180079094E-06,
                -8.29295037769283E-09,
                3.9539496255095E-09,
                1.46864185683093E-08
              };
              break;
            case "041":
              if (this.unitConfig.IsValue("power_supply", "M"))
              {
                numArray = new double[10]
                {
                  1.01648706156685,
                  0.0322337398228507,
                  -0.00275608809571884,
                  -0.000573919022900149,
                  -8.45650063905019E-05,
                  -1.59946841089512E-05,
                  1.68836491581556E-05,
                  -2.33702502809756E-07,
                  4.58930069865189E-08,
                  1.08198961238624E-07
                };
                break;
              }
              numArray = new double[10]
              {
                1.07767490647432,
                0.0277048433232192,
                -0.00438372297939396,
                2.38834853623921E-05,
                -0.000109876118841685,
                3.73017067805098E-06,
                -3.79647553385063E-07,
                1.91326657376264E-08,
                -1.23311142127005E-08,
                -2.43685992418452E-08
              };
              break;
            case "051":
              numArray = new double[10]
              {
                1.00936152954298,
                0.0309554982496327,
                -0.00264801741995223,
                -0.000464391299631385,
                -7.79063403216096E-05,
                -1.25511693839368E-05,
                1.46374830340869E-05,
                -2.89288726936216E-07,
                3.59965147471296E-08,
                8.49226272771899E-08
              };
              break;
            case "071":
              numArray = new double[10]
              {
                1.17710401518096,
                0.0372154523929419,
                -0.00653406855752321,
                -0.000406050487883134,
                -0.000198301091270624,
                -1.16797479593584E-05,
                9.45366603839205E-06,
                3.99580976834933E-07,
                1.65673088001781E-08,
                8.22611803759483E-08
              };
              break;
            case "081":
              numArray = new double[10]
              {
                1.14635613260188,
                0.0382589134994376,
                -0.00564740659751795,
                -0.000870481085967792,
                -0.000158166362753784,
                -2.14401625715252E-05,
                2.63088642232973E-05,
                -2.92368998455107E-07,
                2.88150338371568E-08,
                1.53970787483441E-07
              };
              break;
            case "101":
              numArray = new double[10]
              {
                1.07058918696617,
                0.0236462589848729,
                -0.00411936775008262,
                0.000301862706634024,
                -9.48361632614738E-05,
                8.19208619897364E-06,
                -7.53846063328864E-06,
                -4.34670381191846E-08,
                -2.25255293108473E-08,
                -5.53905903623748E-08
              };
              break;
            case "141":
              numArray = new double[10]
              {
                1.18964701937092,
                0.0348642274631182,
                -0.00689209740261839,
                -0.000177126443179231,
                -0.00019946524490839,
                -3.90340495303499E-06,
                2.87439461864503E-06,
                4.33953683325777E-07,
                5.28472399170761E-09,
                2.73855936706629E-08
              };
              break;
            default:
              numArray = new double[10]
              {
                1.17850119006716,
                0.0240364193788427,
                -0.0062693308303784,
                0.000149675629690483,
                -0.00012563813219773,
                6.20100039236587E-06,
                -1.05339054826475E-06,
                -4.93224384786287E-07,
                -1.79092937127453E-08,
                -4.10869594914659E-08
              };
              break;
          }
          break;
        case Generic.ePolyType.HeatingAbsorbed:
          // For heating absorbed power, sizes 026, 031 and 041 each have a separate "M" array.
          switch (this.unitConfig.GetKey("size"))
          {
            case "026":
              if (this.unitConfig.IsValue("power_supply", "M"))
              {
                numArray = new double[10]
                {
                  -0.0400509783465732,
                  0.00302148423072226,
                  0.0229777634796692,
                  -0.000286141455328725,
                  -4.58890068298797E-05,
                  7.18729896445501E-06,
                  8.81822566685774E-06,
                  -1.14021010832125E-06,
                  1.01990715207594E-07,
                  -7.61250674027829E-08
                };
                break;
              }
              numArray = new double[10]
              {
                -0.0633401975174819,
                0.00623557654333637,
                0.0230988135134958,
                -0.000591909681328525,
                -5.31789207687139E-05,
                1.60464930173774E-05,
                1.81899976321643E-05,
                -1.96649507348327E-06,
                1.94659894347248E-07,
                -1.64113182224402E-07
              };
              break;
            case "031":
              if (this.unitConfig.IsValue("power_supply", "M"))
              {
                numArray = new double[10]
                {
                  -0.232269225152058,
                  0.0339170831302538,
                  0.0226137453666496,
                  -0.00324428612149875,
                  -6.99719533615394E-05,
                  0.000110828381165894,
                  9.9893269883128E-05,
                  -5.51278892029649E-06,
                  1.12078381527405E-06,
                  -1.0928557320871E-06
                };
                break;
              }
              numArray = new double[10]
              {
                -0.0663378171453127,
                0.00453611221904197,
                0.0234019886797806,
                -0.000424739964738227,
                -5.67366793087315E-05,
                1.16777186370102E-05,
                1.30799384749782E-05,
                -1.61747867054809E-06,
                1.40771268817065E-07,
                -1.19271662222785E-07
              };
              break;
            case "041":
              if (this.unitConfig.IsValue("power_supply", "M"))
              {
                numArray = new double[10]
                {
                  -0.0323240123054145,
                  -0.00106171806468519,
                  0.0227080399609954,
                  9.36923439961438E-05,
                  7.89619870291557E-05,
                  -2.64567912940373E-06,
                  -2.82613398953955E-06,
                  -6.65615221270148E-07,
                  -2.13546039399358E-08,
                  2.55221592862393E-08
                };
                break;
              }
              numArray = new double[10]
              {
                0.0348685107787858,
                -0.0034711653762972,
                0.0220252127626941,
                0.000334257446544802,
                -2.90555872119414E-05,
                -7.85551028309273E-06,
                -1.0201432561668E-05,
                2.3492102188234E-07,
                -9.66291706853681E-08,
                8.10258363860133E-08
              };
              break;
            case "051":
              numArray = new double[10]
              {
                -0.0389545930274229,
                0.000753627061576633,
                0.0230515603373529,
                -7.0593346292336E-05,
                -1.02877316495916E-05,
                2.12658828294137E-06,
                2.1793500981961E-06,
                -8.44240624707831E-07,
                1.55636220669165E-08,
                -2.01015420652523E-08
              };
              break;
            case "071":
              numArray = new double[10]
              {
                0.0995493646062176,
                -0.00561472958247556,
                0.0206650538514499,
                0.000545210046349452,
                2.67812377803977E-06,
                -1.12377981386014E-05,
                -1.66951638122852E-05,
                -1.24352832682246E-07,
                -1.50875269802632E-07,
                1.18543037441512E-07
              };
              break;
            case "081":
              numArray = new double[10]
              {
                0.123731567809637,
                0.00116481932249669,
                0.0194561254621444,
                -0.000129889075257259,
                -3.02485790386141E-05,
                3.31131795910452E-06,
                3.95073182540468E-06,
                3.00978305057152E-07,
                1.49793374484027E-08,
                -2.97060945835123E-08
              };
              break;
            case "101":
              numArray = new double[10]
              {
                -0.031397261040146,
                -0.00300952096890381,
                0.0234147152871261,
                0.000297083859549371,
                -1.80831182881057E-05,
                -7.77829112231347E-06,
                -9.08943658659966E-06,
                -5.76610149808399E-08,
                -9.46481457264925E-08,
                7.9986666770413E-08
              };
              break;
            case "141":
              numArray = new double[10]
              {
                0.046880318186026,
                0.00908989444155876,
                0.0200528926939944,
                -0.000883078658308363,
                2.71571941996406E-05,
                1.78440349969755E-05,
                2.67969722244596E-05,
                -2.86872987309758E-06,
                2.67597422959182E-07,
                -1.92972791819835E-07
              };
              break;
            default:
              numArray = new double[10]
              {
                0.136715062269202,
                -0.00169388184923442,
                0.0194855181051233,
                0.000145993989355894,
                -3.4073975026985E-05,
                -1.44102408607935E-06,
                -4.41233055037263E-06,
                7.94847508284755E-07,
                -6.65745188093201E-08,
                2.35467536099297E-08
              };
              break;
          }
          break;
        case Generic.ePolyType.TotalRecoveryCapacity:
          numArray = new double[10]
          {
            1019.26526342712,
            22.2994965602091,
            -4.09227289449256,
            -0.267803003285038,
            0.421243722572195,
            0.0617444699118692,
            0.00673179772261706,
            0.00522150978557361,
            -0.00828175125815979,
            -0.00102222213944901
          };
          // Every coefficient is divided by 1000; for example, 1019.26526342712 becomes
          // 1.01926526342712.
          for (int index = 0; index <= 9; ++index)
            numArray[index] /= 1000.0;
          break;
      }
      return numArray;
    }

    /// <summary>
    /// Loads pump lists for the user, geo and recovery circuits, adds the cooling pumps' maximum
    /// currents to FLA and LRA, sets the high-head flags and zeroes the empty weight when pumps
    /// exist. It returns at once when pump_user and pump_rec are "°" and pump_geo is "°" or "V";
    /// then no list is loaded and no PumpMissedMatch is raised.
    /// </summary>
    private void loadPlumbingData()
    {
      if (this.unitConfig.IsValue("pump_user", "°") && this.unitConfig.IsValue("pump_geo", new[] { "°", "V" }) && this.unitConfig.IsValue("pump_rec", "°"))
        return;
      // Each list is looked up by unit code, size, that circuit's pump option and unitVolt, so the
      // power_supply key also affects which pumps are found.
      this.DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(this.unitCode, this.unitConfig.GetKey("size"), (string) null, (string) null, this.unitConfig.GetKey("pump_user"), this.unitVolt);
      this.DS.Results.Cooling.OuterPumps = Generic.LoadPumpList(this.unitCode, this.unitConfig.GetKey("size"), (string) null, (string) null, this.unitConfig.GetKey("pump_geo"), this.unitVolt);
      // Heating takes DeepCopy results of the cooling lists instead of the same list objects.
      this.DS.Results.Heating.InnerPumps = this.DS.Results.Cooling.InnerPumps.DeepCopy();
      this.DS.Results.Heating.OuterPumps = this.DS.Results.Cooling.OuterPumps.DeepCopy();
      this.DS.Results.Recovery.InnerPumps = Generic.LoadPumpList(this.unitCode, this.unitConfig.GetKey("size"), (string) null, (string) null, this.unitConfig.GetKey("pump_rec"), this.unitVolt);
      // Only the cooling inner and outer pumps add current; the heating copies and recovery pumps
      // do not. A zero FLA or LRA stays zero. For example, FLA 20 with two pumps of 1.5 becomes
      // 23, but FLA 0 stays 0.
      foreach (Aldenex.ChillerSelector.pumpData innerPump in this.DS.Results.Cooling.InnerPumps)
      {
        if (this.DS.GeneralData.Electrics.FLA > 0.0)
          this.DS.GeneralData.Electrics.FLA += innerPump.MaximumInputCurrent;
        if (this.DS.GeneralData.Electrics.LRA > 0.0)
          this.DS.GeneralData.Electrics.LRA += innerPump.MaximumInputCurrent;
      }
      foreach (Aldenex.ChillerSelector.pumpData outerPump in this.DS.Results.Cooling.OuterPumps)
      {
        if (this.DS.GeneralData.Electrics.FLA > 0.0)
          this.DS.GeneralData.Electrics.FLA += outerPump.MaximumInputCurrent;
        if (this.DS.GeneralData.Electrics.LRA > 0.0)
          this.DS.GeneralData.Electrics.LRA += outerPump.MaximumInputCurrent;
      }
      // Both flags are cleared first, so the values from an earlier unit do not carry into this
      // one. Only pump_user "N" marks a high-head user pump, and only pump_geo "U" or "I" marks a
      // high-head geo pump.
      this.highHeadGeoPump = false;
      this.highHeadUserPump = false;
      if (this.unitConfig.GetKey("pump_user") == "N")
        this.highHeadUserPump = true;
      if (this.unitConfig.GetKey("pump_geo") == "U" || this.unitConfig.GetKey("pump_geo") == "I")
        this.highHeadGeoPump = true;
      // With pumps present, the empty weight is set to 0. With none, a non-clearable
      // PumpMissedMatch message is added to DS.
      if (this.DS.Results.hasPumps())
        this.DS.GeneralData.Weight_empty = 0;
      if (this.DS.Results.hasPumps())
        return;
      this.DS.Messages.Add(new Generic.CalculationMessage()
      {
        message = Generic.eCalcMessages.PumpMissedMatch,
        Clearable = false
      });
    }

    /// <summary>
    /// Returns one standard envelope of six points, and the polygon is the same for every
    /// operationMode; the mode only goes to the list's Add. Its first coordinates run from -8 to 18
    /// and its second from 25 to 60, the same spans Setup gives the cooling user and cooling geo
    /// outlet temperatures.
    /// </summary>
    private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
    {
      List<Envelope> envelopeList = new List<Envelope>();
      Envelope envelope = new Envelope();
      envelope.Add(-8f , 25f);
      envelope.Add(-8f , 48f);
      envelope.Add(4f , 60f);
      envelope.Add(18f , 60f);
      envelope.Add(18f , 35f);
      envelope.Add(10f , 25f);
      envelope.Type = Envelope.EnvelopeType.Standard;
      envelopeList.Add(envelope, operationMode);
      return envelopeList;
    }
  }
}
