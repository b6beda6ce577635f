/*
 * Sizes and rates one water-to-water heat pump for cooling, heating and optional heat recovery,
 * using a configuration engine that turns a commercial code into option keys such as size, model,
 * application, pump_user, pump_geo and heat_recovery. Init stores the engine and calls Setup,
 * which sets the default water temperature limits. GetUnitData loads the unit data once per
 * commercial code and adds the pumps. When asked, it then runs calcWorkingModes, which feeds
 * polynomials and envelopes into a WaterToWater calculation and then works out the part-load and
 * IPLV figures. The loaded data, the engine and the cached code are shared fields, so repeated
 * GetUnitData calls with the same code reuse the earlier load, and several methods write the
 * commercial code to the engine first when it is not linked.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
  internal class NGW_2410_HP : _Base
  {
    /// <summary>
    /// Commercial code of the last fully completed load in GetUnitData. While it is empty nothing
    /// counts as cached, so the next call reloads from scratch.
    /// </summary>
    private string oldComCode = string.Empty;
    private int unitVolt;
    private int nominalVolt;
    /// <summary>
    /// In Checking mode, UpdateOptions takes its control limits from the unit's envelopes instead
    /// of the fixed defaults set in Setup.
    /// </summary>
    private Generic.eSelectionType selType;

    /// <summary>
    /// Builds its own engine, so isEngineLinked is false and later calls may write the commercial
    /// code to it. The ".UE" suffix is removed only from unitCode; the engine still receives the
    /// full unit_code. Matches are bound only for Checking.
    /// </summary>
    public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
    {
      unitCode = unit_code.Replace(".UE", "");
      selType = sel_type;
      unitConfig = new ConfigEngine(unit_code);
      unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
      unitConfig.CommercialCode = commercial_code;
      isEngineLinked = false;
      Setup();
    }
    /// <summary>
    /// Adopts an engine owned by the caller. With isEngineLinked true, this class never writes
    /// CommercialCode to it, and the selection type is worked out from the engine's BindToMatches
    /// flag.
    /// </summary>
    public override void Init(ConfigEngine engine)
    {
      unitCode = engine.UnitCode.Replace(".UE", "");
      selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
      unitConfig = engine;
      isEngineLinked = true;
      Setup();
    }
    private void Setup()
    {
      part_load = new partLoad();
      COOLING_GEO_WATER_OUT_MIN = 20;
      COOLING_GEO_WATER_OUT_MAX = 60;
      COOLING_GEO_WATER_OUT = 35;
      COOLING_GEO_WATER_DT_MIN = 2;
      COOLING_GEO_WATER_DT_MAX = 20;
      COOLING_GEO_WATER_DT = 5;
      COOLING_USR_WATER_OUT_MIN = -10;
      COOLING_USR_WATER_OUT_MAX = 20;
      COOLING_USR_WATER_OUT = 7;
      COOLING_USR_WATER_DT_MIN = 3;
      COOLING_USR_WATER_DT_MAX = 15;
      COOLING_USR_WATER_DT = 5;
      // Heating reuses the cooling ranges crosswise. The heating source side takes the cooling
      // user limits (outlet -10 to 20, ΔT 3 to 15), and the heating user side takes the cooling
      // source limits (outlet 20 to 60, ΔT 2 to 20). Only the defaults differ, e.g. a heating
      // source outlet of 7 with ΔT 3.
      HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
      HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
      HEATING_GEO_WATER_OUT = 7;
      HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
      HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
      HEATING_GEO_WATER_DT = 3;
      HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
      HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
      HEATING_USR_WATER_OUT = 45;
      HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
      HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
      HEATING_USR_WATER_DT = 5;
      RECOVERY_WATER_OUT_MIN = 40;
      RECOVERY_WATER_OUT_MAX = 60;
      RECOVERY_WATER_OUT = 45;
      RECOVERY_WATER_DT_MIN = 3;
      RECOVERY_WATER_DT_MAX = 15;
      RECOVERY_WATER_DT = 5;
      UnitInfo.Family = UnitInfos.Families.WaterCondensed;
      UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
      UnitInfo.IsGasReversible = true;
    }

    public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
    {
      // The code matches the last completed load, so nothing is reloaded and the cached data is
      // only copied with ClearAndCopyDataButKeepingPumps. If messages are already present in DS,
      // the call stops with false and those messages are handed to unitDS.
      if (oldComCode == unitDS.CommercialCode)
      {
        if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
        if (CalculateToo)
        {
          unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
          if (DS.Messages.Count > 0)
          {
            unitDS.Messages = DS.Messages;
            return false;
          }
        }
      }
      else
      {
        DS = unitDS;
        // Cleared before loading so that an early return on a parse error or a failed LoadValues
        // leaves no stale cache behind. It is set again only after the whole load succeeds.
        oldComCode = string.Empty;
        if (!isEngineLinked)
        {
          unitConfig.CommercialCode = DS.CommercialCode;
        }

        DS.UnitSize = unitConfig.GetKey("size");
        // A code the engine could not parse stops here, before ClearData. The previous data is
        // left in place and oldComCode stays empty.
        if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
        {
          return false;
        }

        // ClearData runs before LoadValues and loadPlumbingData. loadPlumbingData adds pump
        // currents and weights onto the loaded values, so starting each load from a cleared state
        // stops those sums from building up across codes.
        DS.ClearData();
        DS.rateItaly = unitConfig.UnitRateIta;
        DS.rateForeign = unitConfig.UnitRateExp;

        // Both voltages are reset to 400 on every load. They are later passed to the pump lookup
        // and to the WaterToWater calculation.
        unitVolt = 400;
        nominalVolt = 400;

        // The database versions are built from the pump and heat recovery keys. The recovery
        // version is left empty when heat_recovery is "°". A false result aborts with oldComCode
        // still empty.
        if (!DS.LoadValues(string.Empty, Generic.BuildDbVersion(unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")), Generic.BuildDbVersion(unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")),
          unitConfig.IsValue("heat_recovery", "°") ? string.Empty : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery")), unitConfig.GetKey("heat_recovery"), string.Empty, string.Empty, string.Empty,
          Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")), string.Empty, false))
        {
          return false;
        }

        // Must follow LoadValues, because it adds pump currents and weights onto the loaded
        // electrical and weight data.
        loadPlumbingData();

        // For example, an empty technical space gives WaterFrames_Small.jpg and any other value
        // gives WaterFrames_Small_SP.jpg.
        DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

        // With pump_user "00", only extras flagged PlantVariableFlow are kept, and
        // MoveFromExtra(0) is called when the main energy entry is not variable-flow. Any other
        // pump_user keeps only the non-variable-flow extras and calls MoveFromExtra(0) when the
        // main entry is variable-flow.
        if (unitConfig.IsValue("pump_user", "00"))
        {
          DS.EnergyData.Extras.RemoveAll(m => !m.PlantVariableFlow);
          if (!DS.EnergyData.PlantVariableFlow)
          {
            DS.EnergyData.MoveFromExtra(0);
          }
        }
        else
        {
          DS.EnergyData.Extras.RemoveAll(m => m.PlantVariableFlow);
          if (DS.EnergyData.PlantVariableFlow)
          {
            DS.EnergyData.MoveFromExtra(0);
          }
        }
        // Set only after every step has succeeded, which makes this code the cache key for the
        // next call.
        oldComCode = unitDS.CommercialCode;
      }

      if (CalculateToo)
      {
        // Recovery option D with application Z needs a recovery inlet of at least 35. For example,
        // 34.9 adds TooLowInletTemp_Recovery to unitDS and returns false before any calculation
        // runs. A value of 35 passes and only attaches a reminder note to the recovery results.
        if (unitConfig.IsValue("heat_recovery", "D") && unitConfig.IsValue("application", "Z"))
        {
          if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
          {
            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
            return false;
          }

          DS.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
        }

        calcWorkingModes();
      }

      // Also reached when CalculateToo is false, so a load-only call still hands back the loaded
      // DS, and the result depends on HasErrors over its messages.
      unitDS = DS;
      return !DS.Messages.HasErrors();
    }

    /// <summary>
    /// Returns the model key as the first search key and always an empty string as the second,
    /// whatever the operating mode. If the engine is not linked, the commercial code is written to
    /// it first, and a parse error returns two empty strings. A null unitCode or engine does the
    /// same.
    /// </summary>
    public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
    {
      if (unitCode == null || unitConfig == null)
      {
        return Tuple.Create(string.Empty, string.Empty);
      }

      if (!isEngineLinked)
      {
        unitConfig.CommercialCode = commercialCode;
        if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
        {
          return Tuple.Create(string.Empty, string.Empty);
        }
      }

      var value = unitConfig.GetKey("model");
      var value2 = string.Empty;
      return Tuple.Create(value, value2);
    }
    /// <summary>
    /// Expects at least two controls: index 0 is the cooling user outlet and index 1 is the heating
    /// source outlet.
    /// </summary>
    public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
    {
      if (!isEngineLinked)
      {
        unitConfig.CommercialCode = commercial_code;
      }

      // 0 UNIT DATA: ACTIVE COOLING USER WATER RESET
      UpdateCoolUsrTwout(ctrls[0]);
      // 1 UNIT DATA: MINIMUM WATER SOURCE TEMPERATURE
      UpdateHeatGeoTwout(ctrls[1]);
    }
    /// <summary>
    /// A linked engine never has its code changed, so a different commercialCode falls back to the
    /// base implementation with no parameters. Otherwise the envelopes come from the engine's
    /// current size and application.
    /// </summary>
    public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
    {
      if (!isEngineLinked)
      {
        unitConfig.CommercialCode = commercialCode;
      }

      if (unitConfig.CommercialCode == commercialCode)
      {
        return loadEnvelopes(mode);
      }

      return base.GetEnvelopes(commercialCode, mode, Array.Empty<double>());
    }
    /// <summary>
    /// Returns results only for searches that include "water_heatpump". Each asked capacity becomes
    /// an integer range from its tolerance percentage, truncated toward zero: 100 asked with a 50 %
    /// tolerance gives 50 to 150. A capacity that was not asked stays at 0 to 0. Every size row
    /// found in those ranges is tested against the application options in turn.
    /// </summary>
    public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
    {
      var list = new List<Tuple<string, string>>();

      var searchRangeCooling = new Tuple<int, int>(0, 0);
      var searchRangeHeating = new Tuple<int, int>(0, 0);

      if (!searchedKeys.Contains("water_heatpump"))
      {
        return list;
      }

      if (referenceDS.Results.Cooling.Capacity_Asked > 0)
      {
        searchRangeCooling = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)),
          (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)));
      }

      if (referenceDS.Results.Heating.Capacity_Asked > 0)
      {
        searchRangeHeating = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100d)),
          (int)(referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100d)));
      }

      var foundUnits = FindUnitRange(unitCode, null, searchRangeCooling, searchRangeHeating, null);

      if (foundUnits == null || foundUnits.Rows.Count == 0)
      {
        return list;
      }

      // codeOptions starts from the engine's chosen options and is rewritten for each row: slot 0
      // takes the row's size, and the application slot takes each option as it is tried.
      var codeOptions = unitConfig.GetChosenOptions();
      var isMatch = false;

      foreach (DataRow row in foundUnits.Rows)
      {
        codeOptions[0] = row["Size"].ToString();
        isMatch = false;
        foreach (string option in unitConfig.GetKeyOptionList("application"))
        {
          // Once a match has been found for this size, no further application options are tried.
          if (isMatch)
          {
            break;
          }

          codeOptions[unitConfig.GetKeyIndex("application")] = option;

          // Combinations the engine rejects are skipped before any envelope is loaded.
          if (!unitConfig.CheckConfiguration(codeOptions))
          {
            continue;
          }

          var envCooling = loadEnvelopes(codeOptions[unitConfig.GetKeyIndex("size")], codeOptions[unitConfig.GetKeyIndex("application")],
            eCalcWhere.Cooling);
          var envHeating = loadEnvelopes(codeOptions[unitConfig.GetKeyIndex("size")], codeOptions[unitConfig.GetKeyIndex("application")],
            eCalcWhere.Heating);

          // The cooling user outlet is tested on the X axis of the cooling envelope, and the
          // heating user outlet on the Y axis of the heating envelope.
          if (envCooling.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature)
            && envHeating.IsInRangeOfYaxis((float)referenceDS.Results.Heating.InnerExchanger.OutletTemperature))
          {
            // Each result pairs the unit code with the unit name followed by all option values
            // joined without separators.
            list.Add(new Tuple<string, string>(
              unitConfig.UnitCode,
              unitConfig.UnitName + string.Join("", codeOptions.ToArray())));

            isMatch = true;
          }
        }
      }

      return list;
    }
    /// <summary>
    /// Returns false when the value read is 0. A maxLength of 3 allows up to 3000 under metric
    /// length and 914.4 otherwise, and a value exactly at the limit is not too long.
    /// </summary>
    public override bool IsTooLong(int maxLength)
    {
      var length = DS.GeneralData.Dimensions.C;
      if (length == 0)
      {
        return false;
      }

      // lunghezza max è in metri, quindi la converto in mm o foot a seconda del sistema di misura corrente
      return MySession.Current.AppSystem.IsMetricLength() ? length > maxLength * 1000 : length > maxLength * 304.8;
    }
    /// <summary>
    /// Returns null when DS or the engine is null. Each pump key is passed only when its option is
    /// not "°", and the literal zeros fill fixed positions in the argument list.
    /// </summary>
    public override Paragraph[] TechnicalDocument(string language = null)
    {
      if (DS == null || unitConfig == null)
      {
        return null;
      }

      return Generic.GetTechnicalDocument(language, unitConfig, "model", false,
        DS.Results.Cooling.Capacity,
        DS.Results.Cooling.OuterExchanger.InletTemperature,
        DS.Results.Cooling.OuterExchanger.OutletTemperature,
        DS.Results.Cooling.InnerExchanger.InletTemperature,
        DS.Results.Cooling.InnerExchanger.OutletTemperature,
        DS.Results.Heating.Capacity,
        DS.Results.Heating.OuterExchanger.InletTemperature,
        DS.Results.Heating.OuterExchanger.OutletTemperature,
        DS.Results.Heating.InnerExchanger.InletTemperature,
        DS.Results.Heating.InnerExchanger.OutletTemperature,
        DS.GeneralData.CoolingCircuit.CircuitNumber,
        DS.GeneralData.CoolingCircuit.CompressorNumber,
        DS.GeneralData.OuterExchanger.Connections(),
        DS.GeneralData.InnerExchanger.Connections(),
        unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo",
        DS.Results.Cooling.OuterPumps.Count,
        DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber,
        DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity,
        0,
        0,
        unitConfig.IsValue("pump_user", "°") ? null : "pump_user",
        DS.Results.Cooling.InnerPumps.Count,
        DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber,
        DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity,
        0,
        0,
        mSystem_converter);
    }
    /// <summary>
    /// Only the warning pass can produce a note, and only for heat_recovery D with application Z. A
    /// non-warning call or a null DS returns an empty list.
    /// </summary>
    public override List<baseElement> GetNotes(bool warningOnly, string language = null)
    {
      var notes = new List<baseElement>();

      if (DS == null)
      {
        return notes;
      }

      if (warningOnly)
      {
        if (unitConfig.IsValue("heat_recovery", "D") && unitConfig.IsValue("application", "Z"))
        {
          notes.Add(new FormattedText(Generic.GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
        }
      }

      return notes;
    }

    #region [ WATER TO WATER FUNCTIONS ]
    /// <summary>
    /// In Selection mode the limits are the fixed -10 to 20. In Checking mode they are the lowest
    /// MinX and highest MaxX across all cooling envelopes, and Min/Max throw if that list is empty.
    /// A value outside the limits, compared after rounding to five decimals, is reset to the
    /// default 7: e.g. 25 becomes 7.
    /// </summary>
    private void UpdateCoolUsrTwout(control_item tbox)
    {
      var minTwout = COOLING_USR_WATER_OUT_MIN;
      var maxTwout = COOLING_USR_WATER_OUT_MAX;
      var defTwout = COOLING_USR_WATER_OUT;
      var curTwout = System.Math.Round(tbox.value, 5);

      if (selType == eSelectionType.Checking)
      {
        var envCooling = this.loadEnvelopes(eCalcWhere.Cooling);

        minTwout = (from envelope in envCooling select envelope.MinX()).Min();
        maxTwout = (from envelope in envCooling select envelope.MaxX()).Max();
      }

      if (curTwout < minTwout || curTwout > maxTwout)
      {
        tbox.value = defTwout;
      }

      tbox.minimum_value = minTwout;
      tbox.maximum_value = maxTwout;
    }
    /// <summary>
    /// Works like the cooling control, but for the heating source outlet. It reads the X axis of
    /// the heating envelopes in Checking mode, and otherwise uses the fixed -10 to 20 with a
    /// default of 7.
    /// </summary>
    private void UpdateHeatGeoTwout(control_item tbox)
    {
      var minTwout = HEATING_GEO_WATER_OUT_MIN;
      var maxTwout = HEATING_GEO_WATER_OUT_MAX;
      var defTwout = HEATING_GEO_WATER_OUT;
      var curTwout = System.Math.Round(tbox.value, 5);

      if (selType == eSelectionType.Checking)
      {
        var envHeat = this.loadEnvelopes(eCalcWhere.Heating);

        minTwout = (from envelope in envHeat select envelope.MinX()).Min();
        maxTwout = (from envelope in envHeat select envelope.MaxX()).Max();
      }

      if (curTwout < minTwout || curTwout > maxTwout)
      {
        tbox.value = defTwout;
      }

      tbox.minimum_value = minTwout;
      tbox.maximum_value = maxTwout;
    }
    private void calcWorkingModes()
    {
      var unitCool = new WaterToWater.UnitInfo();
      WaterToWater wwSel;
      var unitHeat = new WaterToWater.UnitInfo();
      var unitRecovery = new WaterToWater.UnitInfo();
      var wwPumps = 1;

      unitCool.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
      unitCool.outer_exchanger.DT = COOLING_GEO_WATER_DT;
      unitCool.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
      unitCool.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
      unitCool.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
      unitCool.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
      unitCool.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
      unitCool.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
      unitCool.inner_exchanger.DT = COOLING_USR_WATER_DT;
      unitCool.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
      unitCool.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
      unitCool.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
      unitCool.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
      unitCool.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
      unitCool.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
      unitCool.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
      unitCool.Capacity = DS.GeneralData.Cooling.Capacity;
      unitCool.Power = DS.GeneralData.Cooling.Power;
      unitCool.Current = DS.GeneralData.Cooling.Current;
      unitCool.hasReversedPolinomial = false;
      unitCool.envelopes = loadEnvelopes(eCalcWhere.Cooling);

      unitHeat.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
      unitHeat.outer_exchanger.DT = HEATING_GEO_WATER_DT;
      unitHeat.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
      unitHeat.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
      unitHeat.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient2;
      unitHeat.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
      unitHeat.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
      unitHeat.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
      unitHeat.inner_exchanger.DT = HEATING_USR_WATER_DT;
      unitHeat.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
      unitHeat.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
      unitHeat.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient2;
      unitHeat.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
      unitHeat.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
      unitHeat.Capacity = DS.GeneralData.Heating.Capacity;
      unitHeat.Power = DS.GeneralData.Heating.Power;
      unitHeat.Current = DS.GeneralData.Heating.Current;
      unitHeat.hasReversedPolinomial = false;
      unitHeat.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
      unitHeat.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
      unitHeat.envelopes = loadEnvelopes(eCalcWhere.Heating);

      if (DS.Results.Recovery.ToDo)
      {
        unitRecovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
        // Recovery carries only a capacity polynomial, and its Power is set to -1.
        unitRecovery.Power = -1;
        unitRecovery.Capacity = DS.GeneralData.Recovery.Capacity;
        unitRecovery.hasReversedPolinomial = false;
        unitRecovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
        unitRecovery.inner_exchanger.DT = RECOVERY_WATER_DT;
        unitRecovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
        unitRecovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
        unitRecovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
        unitRecovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
        unitRecovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
      }

      // SkipStatusOnErrors is copied before Run, so it takes effect for this run. Messages
      // produced by the run are then appended to DS.Messages.
      wwSel = new WaterToWater(unitCool, null, unitHeat, unitRecovery, null, nominalVolt, unitVolt, DS.CalculationRule);
      wwSel.SkipStatusOnErrors = this.SkipStatusOnErrors;
      wwSel.Run(DS);

      DS.Messages.AddRange(wwSel.Messages);

      // JustSelect stops here, so the part-load rows and IPLV are left untouched.
      if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.JustSelect)
      {
        return;
      }

      // loading part load curves
      var polyCool = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
      // Both key pairs resolve to the model key, so cooling and heating part load look up the same
      // model.
      var polyHeat = this.PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

      // Energy analysis runs for a mode only when that mode's full-load Status is set and
      // CanPartload accepts the size and model. wwPumps is 1 in both modes.
      if (DS.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyCool.Item1, polyCool.Item2, partLoad.OperatingMode.Cooling))
      {
        wwSel.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, polyCool.Item1, polyCool.Item2,
          COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, wwPumps, false);
      }

      if (DS.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyHeat.Item1, polyHeat.Item2, partLoad.OperatingMode.Heating))
      {
        wwSel.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, polyHeat.Item1, polyHeat.Item2,
          HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, wwPumps, false);
      }

      // The first part-load row is seeded with the full-load exchanger flows and temperatures
      // before part_load.Calculate fills the rows. If that row turns out to be the 100 % load, its
      // capacity, power and EER are then overwritten with the full-load results so the two agree.
      if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status)
      {
        DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
        DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
        DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
        DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;
        DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
        DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
        DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
        DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;
        // The pump lists go in through DeepCopy rather than as the full-load lists themselves. A
        // lowTemp result adds a PartLoadLowTemperature_Condenser message tagged Cooling.
        part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyCool.Item1, polyCool.Item2, DS.Results.Cooling.PartLoadData, 
          DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN,
          out bool lowTemp, 
          DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
          DS.GeneralData.CoolingCircuit.ThermalDispersion, wwPumps,
          DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(),
          false, partLoad.OperatingMode.Cooling, DS.CalculationRule);

        if (DS.Results.Cooling.PartLoadData[0].Load == 100)
        {
          DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
          DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
          DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
        }

        if (lowTemp)
        {
          DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.PartLoadLowTemperature_Condenser, where = eCalcWhere.Cooling });
        }
      }

      // Mirrors the cooling block with the heating results, the heating ΔT defaults and the
      // Kcoefficient2 coefficients. Its low-temperature message is tagged Heating.
      if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
      {
        DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
        DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
        DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
        DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;
        DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
        DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
        DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
        DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;
        part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyHeat.Item1, polyHeat.Item2, DS.Results.Heating.PartLoadData,
          DS.GeneralData.Heating.Capacity, DS.GeneralData.Heating.Power, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN, 
          out bool lowTemp,
          DS.GeneralData.OuterExchanger.Kcoefficient2, DS.GeneralData.InnerExchanger.Kcoefficient2,
          DS.GeneralData.CoolingCircuit.ThermalDispersion, wwPumps,
          DS.Results.Heating.OuterPumps.DeepCopy(), DS.Results.Heating.InnerPumps.DeepCopy(),
          false, partLoad.OperatingMode.Heating, DS.CalculationRule);

        if (DS.Results.Heating.PartLoadData[0].Load == 100)
        {
          DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
          DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
          DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
        }

        if (lowTemp)
        {
          DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.PartLoadLowTemperature_Condenser, where = eCalcWhere.Heating });
        }
      }

      // IPLV is computed on every run that is not JustSelect, even when cooling has no valid
      // Status. It uses the cooling keys, the full-load cooling figures and the 50 Hz rule from
      // Generic.
      DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyCool.Item1, polyCool.Item2,
        DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
        DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
        DS.GeneralData.CoolingCircuit.ThermalDispersion,
        DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(),
        false, Generic.AHRI_RULE_FOR_50HZ);
    }
    /// <summary>
    /// Computes a reference outlet water value from the current results and loads the polynomial
    /// for unitType at that value. Cooling capacity, cooling absorbed power and partial recovery
    /// use the cooling outer-exchanger temperatures and ΔT. Heating types use the heating ones, and
    /// any other type passes NaN. The keys are always fetched in cooling mode, and fetching them
    /// writes the engine's own code back to it when the engine is not linked.
    /// </summary>
    private double[] loadPolyData(ePolyType unitType)
    {
      var value = 0D;
      var polyKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
      switch (unitType)
      {
        case ePolyType.CoolingCapacity:
        case ePolyType.CoolingAbsorbed:
        case ePolyType.PartialRecoveryCapacity:
          value = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
              COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, OperatingMode.Cooling);
          break;
        case ePolyType.HeatingCapacity:
        case ePolyType.HeatingAbsorbed:
          value = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
              HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
          break;
        default:
          value = double.NaN;
          break;
      }
      return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, value, 0);
    }
    /// <summary>
    /// Does nothing when both pump options are "00". Otherwise both lists are loaded from pump_user
    /// and pump_geo at unitVolt, and heating receives DeepCopy copies of the cooling lists.
    /// </summary>
    private void loadPlumbingData()
    {
      if (unitConfig.IsValue("pump_user", "00") && unitConfig.IsValue("pump_geo", "00"))
      {
        return;
      }

      DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(this.unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_user"), unitVolt);
      DS.Results.Cooling.OuterPumps = Generic.LoadPumpList(this.unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_geo"), unitVolt);
      DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
      DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

      // Each pump's maximum input current is added to FLA and LRA, but only when that value is
      // already above 0, so a zero stays zero. For example, an FLA of 50 with two pumps of 1.5
      // each becomes 53.
      foreach (var p in DS.Results.Cooling.InnerPumps)
      {
        if (DS.GeneralData.Electrics.FLA > 0)
        {
          DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
        }

        if (DS.GeneralData.Electrics.LRA > 0)
        {
          DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
        }
      }

      foreach (var p in DS.Results.Cooling.OuterPumps)
      {
        if (DS.GeneralData.Electrics.FLA > 0)
        {
          DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
        }

        if (DS.GeneralData.Electrics.LRA > 0)
        {
          DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
        }
      }

      // Pump weights are truncated to int before they are added, so 12.7 adds 12. As with the
      // currents, they are added only to a weight already above 0.
      if (DS.Results.Cooling.InnerPumps.Count() > 0 && DS.GeneralData.Weight_empty > 0)
      {
        DS.Results.Cooling.InnerPumps.ForEach(p => DS.GeneralData.Weight_empty += (int)p.Weight);
      }

      if (DS.Results.Cooling.InnerPumps.Count() > 0 && DS.GeneralData.Weight_working > 0)
      {
        DS.Results.Cooling.InnerPumps.ForEach(p => DS.GeneralData.Weight_working += (int)p.Weight);
      }

      if (DS.Results.Cooling.OuterPumps.Count() > 0 && DS.GeneralData.Weight_empty > 0)
      {
        DS.Results.Cooling.OuterPumps.ForEach(p => DS.GeneralData.Weight_empty += (int)p.Weight);
      }

      if (DS.Results.Cooling.OuterPumps.Count() > 0 && DS.GeneralData.Weight_working > 0)
      {
        DS.Results.Cooling.OuterPumps.ForEach(p => DS.GeneralData.Weight_working += (int)p.Weight);
      }

      // When hasPumps reports false, a PumpMissedMatch message is added that cannot be cleared.
      if (!DS.Results.hasPumps())
      {
        DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
      }
    }

    /// <summary>
    /// Uses the engine's current size and application keys.
    /// </summary>
    private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
    {
      return loadEnvelopes(this.unitConfig.GetKey("size"), this.unitConfig.GetKey("application"), operationMode);
    }
    /// <summary>
    /// Also called from GetAvailableUnits with candidate size and application values, which avoids
    /// changing the engine's configuration.
    /// </summary>
    private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
    {
      return Generic.LoadEnvelopes(this.unitCode, unitSize, unitVersion, eCalcWhere.Cooling, operationMode);
    }
    #endregion
  }
}
