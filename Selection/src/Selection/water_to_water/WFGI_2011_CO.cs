/*
 * Checks and sizes one family of water-to-water units that can both cool and heat, with an
 * optional heat-recovery circuit. Init binds a configuration engine and sets the default
 * temperature ranges. GetUnitData parses the commercial code, loads catalogue data into the shared
 * DS record and then runs the full-load calculation, plus a part-load analysis when the
 * calculation mode is not Standard. DS, unitConfig and oldComCode carry state between calls, so
 * Init must run before any other member. GetAvailableUnits enumerates candidate configurations,
 * and UpdateOptions clamps the outlet-water inputs to each unit's envelopes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

using zentaVio;

using static zentaVio.Generic;

namespace Selection.water_to_water
{
  /// <summary>
  /// The inherited constants give the range and default of each water outlet and temperature step.
  /// Setup writes them, and the calculation, the input clamping and the part-load analysis all read
  /// them.
  /// </summary>
  internal class WFGI_2011_CO : _Base
  {
    #region Members

    /// <summary>
    /// Commercial code whose catalogue data is currently held in DS. It stays empty until a load
    /// completes, so GetUnitData reloads for any new or failed code.
    /// </summary>
    private string oldComCode = string.Empty;
    /// <summary>
    /// Supply voltages passed to the calculation engine. GetUnitData sets both to 400, so the
    /// engine sees the same nominal and actual value.
    /// </summary>
    private int unitVolt;
    private int nominalVolt;
    /// <summary>
    /// When this is Checking, UpdateCondenserTwout and UpdateRecoveryTwout narrow the default
    /// ranges to the unit's loaded envelopes.
    /// </summary>
    private eSelectionType selType;

    #endregion Members

    #region Overrides

    public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
    {
      // The internal unit code drops ".UE", but the configuration engine still gets the full code.
      // Envelope and polynomial lookups therefore use the short form.
      unitCode = unit_code.Replace(".UE", "");
      selType = sel_type;

      unitConfig = new ConfigEngine(unit_code);
      // Only checking mode binds the engine to matches. The other Init overload reads this flag
      // back to recover the selection type.
      unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
      unitConfig.CommercialCode = commercial_code;

      // The engine was created here, so later calls may overwrite its CommercialCode freely.
      isEngineLinked = false;

      Setup();
    }

    public override void Init(ConfigEngine engine)
    {
      unitCode = engine.UnitCode.Replace(".UE", "");
      // The engine's own flag decides the mode here, which is the reverse of the mapping in the
      // other overload.
      selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selecting;

      unitConfig = engine;

      // The engine belongs to the caller, so GetUnitData, UpdateOptions and GetEnvelopes leave its
      // CommercialCode untouched.
      isEngineLinked = true;

      Setup();
    }

    /// <summary>
    /// Fills the default ranges and unit descriptors that both Init overloads share, and resets the
    /// part-load helper.
    /// </summary>
    private void Setup()
    {
      part_load = new partLoad();

      COOLING_GEO_WATER_OUT_MIN = 20;
      COOLING_GEO_WATER_OUT_MAX = 60;
      COOLING_GEO_WATER_OUT = 35;

      COOLING_GEO_WATER_DT_MIN = 2;
      COOLING_GEO_WATER_DT_MAX = 20;
      COOLING_GEO_WATER_DT = 5;

      COOLING_USR_WATER_OUT_MIN = -8;
      COOLING_USR_WATER_OUT_MAX = 20;
      COOLING_USR_WATER_OUT = 7;

      COOLING_USR_WATER_DT_MIN = 3;
      COOLING_USR_WATER_DT_MAX = 15;
      COOLING_USR_WATER_DT = 5;

      // Heating swaps the two sides. The source side in heating reuses the user-side cooling
      // limits (-8 to 20 outlet, 3 to 15 step), and the user side reuses the source-side cooling
      // limits (20 to 60 outlet, 2 to 20 step). Only the defaults differ.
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

      // The recovery outlet is held to 40–50 with a default of 45. UpdateRecoveryTwout widens or
      // narrows this range only in checking mode with total recovery.
      RECOVERY_WATER_OUT_MIN = 40;
      RECOVERY_WATER_OUT_MAX = 50;
      RECOVERY_WATER_OUT = 45;

      RECOVERY_WATER_DT_MIN = 3;
      RECOVERY_WATER_DT_MAX = 15;
      RECOVERY_WATER_DT = 5;

      UnitInfo.Family = UnitInfos.Families.WaterCondensed;
      UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
      UnitInfo.IsGasReversible = false;
    }

    /// <summary>
    /// Returns false on a parse error, a failed catalogue load or cached messages, and otherwise
    /// reports whether any error message is left. On every path past the early returns, unitDS ends
    /// up referring to DS.
    /// </summary>
    public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
    {
      // For the same commercial code the catalogue load is skipped. The cached DS is reused, and
      // its data is exchanged with the caller's record while the pumps are kept.
      if (oldComCode == unitDS.CommercialCode)
      {
        if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
        if (CalculateToo)
        {
          // Messages left in the cached record stop the recalculation. They are handed back to the
          // caller as a failure.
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
        // The cache key is cleared first and is set again only at the end of a full load. An early
        // return therefore forces a reload on the next call.
        oldComCode = string.Empty;

        if (!isEngineLinked)
        {
          unitConfig.CommercialCode = DS.CommercialCode;
        }

        DS.UnitSize = unitConfig.GetKey("size");
        // A code the engine cannot parse leaves DS only partly filled and gives false.
        if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;

        DS.ClearData();

        DS.rateItaly = unitConfig.UnitRateIta;
        DS.rateForeign = unitConfig.UnitRateExp;

        nominalVolt = 400;
        unitVolt = 400;

        // Every table key is built from the parsed options: model and version, then application,
        // recovery, refrigerant and setup. The recovery key is empty when the heat_recovery option
        // is "°".
        if (!DS.LoadValues(BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
          BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
          BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("application")),
          (!unitConfig.IsValue("heat_recovery", "°") ? BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("heat_recovery")) : ""),
          unitConfig.GetKey("heat_recovery"),
          BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("application"), unitConfig.GetKey("refrigerant")),
          unitConfig.GetKey("model"),
          BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("setup"), unitConfig.GetKey("refrigerant")),
          BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("setup"), unitConfig.GetKey("heat_recovery")),
          string.Empty,
          false)) return false;

        // When the heat_recovery option is not "°", the outer exchanger connection strings are
        // blanked after the load.
        if (!unitConfig.IsValue("heat_recovery", "°"))
        {
          DS.GeneralData.OuterExchanger.ConnectionsIn = string.Empty;
          DS.GeneralData.OuterExchanger.ConnectionsOut = string.Empty;
        }

        // Impostiamo il disegno
        if (DS.UnitSize.EndsWith("1"))
        {
          // Sizes ending in "1" or "2" use the small drawing and all other sizes use the big one.
          // Either name gains "_SP" when the technical-space dimensions are not empty.
          DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
        }
        else if (DS.UnitSize.EndsWith("2"))
        {
          DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
        }
        else
        {
          DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
        }


        // Setup siltuazione
        if (!DS.EnergyData.IsEmpty())
        {
          // A MODENE value of "F" switches both the source and the plant sides to variable flow.
          // This is applied to the main energy record and to each extra record in the same way.
          if (DS.EnergyData.MODENE == "F")
          {
            DS.EnergyData.SourceVariableFlow = true;
            DS.EnergyData.SourceFlowPattern = "VW";

            DS.EnergyData.PlantVariableFlow = true;
            DS.EnergyData.PlantFlowPattern = "VWVO";
          }

          foreach (var extra in DS.EnergyData.Extras)
          {
            if (extra.MODENE == "F")
            {
              extra.SourceVariableFlow = true;
              extra.SourceFlowPattern = "VW";

              extra.PlantVariableFlow = true;
              extra.PlantFlowPattern = "VWVO";
            }
          }
        }
        // The cache key is stored only after the whole load has succeeded.
        oldComCode = unitDS.CommercialCode;
      }

      // The calculation writes its results and messages into DS, so it needs the record loaded
      // above.
      if (CalculateToo) calcWorkingModes();

      unitDS = DS;
      return !DS.Messages.HasErrors();
    }

    public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
    {
      // Without Init there is no engine, so empty keys are returned and the polynomial lookups
      // find nothing.
      if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

      if (!isEngineLinked)
      {
        unitConfig.CommercialCode = commercialCode;
        if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
          return Tuple.Create(string.Empty, string.Empty);
      }

      // The first key is the parsed model, and the second key is always empty. The operating mode
      // has no effect on either.
      string cc = unitConfig.GetKey("model");
      string dc = string.Empty;

      return Tuple.Create(cc, dc);
    }

    public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
    {
      if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

      // The controls list must hold at least four items: condenser inlet and outlet at 0 and 1,
      // recovery inlet and outlet at 2 and 3.
      UpdateCondenserTwout(ctrls[0], ctrls[1]);
      UpdateRecoveryTwout(ctrls[2], ctrls[3]);
    }

    public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
    {
      if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

      // A linked engine keeps its own code. If that code differs from the one asked for, the base
      // implementation supplies the envelopes instead.
      if (unitConfig.CommercialCode == commercialCode)
        return loadEnvelopes(mode);
      else
        return base.GetEnvelopes(commercialCode, mode);
    }

    /// <summary>
    /// Returns (unit code, unit name followed by the joined option values) for each size,
    /// model/version and setup whose configuration is valid and whose envelopes contain the
    /// reference outlet temperatures. At most one application is kept per combination.
    /// </summary>
    public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
    {
      List<Tuple<string, string>> list = new List<Tuple<string, string>>();

      List<string> versions = new List<string>();
      List<string> recoVersions = new List<string>();

      Tuple<int, int> coolingCapInterval = new Tuple<int, int>(0, 0);
      Tuple<int, int> heatingCapInterval = new Tuple<int, int>(0, 0);

      // Without the "water_chiller" key no unit of this family is offered.
      if (!searchedKeys.Contains("water_chiller")) return list;

      // The standard and high-efficiency search keys choose which version strings FindUnitRange
      // may return. The low-noise keys separately choose the setup values tried below.
      if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-lownoise-standard"))
      {
        recoVersions.Add("° °");
        recoVersions.Add("H °");
      }
      if (searchedKeys.Contains("version-highefficiency") || searchedKeys.Contains("version-lownoise-highefficiency"))
      {
        recoVersions.Add("° A");
        recoVersions.Add("H A");
      }

      if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency"))
        versions.Add("°");
      if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency"))
        versions.Add("L");

      // Each capacity interval brackets the asked capacity by its tolerance percentage. It stays
      // (0, 0) when no capacity is asked for that mode.
      if (referenceDS.Results.Cooling.Capacity_Asked > 0)
      {
        coolingCapInterval = new Tuple<int, int>(
          referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
          referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
      }

      if (referenceDS.Results.Heating.Capacity_Asked > 0)
      {
        heatingCapInterval = new Tuple<int, int>(
          referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
          referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));
      }

      DataTable tab = Generic.FindUnitRange(
        unitCode,
        recoVersions.ToArray(),
        coolingCapInterval,
        heatingCapInterval);

      // A null or empty range table ends the search with an empty list.
      if (tab == null || tab.Rows.Count == 0) return list;

      // One options list is reused and overwritten for every candidate. Writing to index 0 assumes
      // that size is the first configuration key.
      List<string> options = unitConfig.GetChosenOptions();

      foreach (DataRow dr in tab.Rows)
      {
        options[0] = dr["Size"].ToString();

        // The Version column must hold model and version separated by a space, because the two
        // parts go to separate option slots.
        var splittedModelVersion = dr["Version"].ToString().Split(' ');
        options[unitConfig.GetKeyIndex("model")] = splittedModelVersion[0];
        options[unitConfig.GetKeyIndex("version")] = splittedModelVersion[1];

        foreach (string versio in versions)
        {
          options[unitConfig.GetKeyIndex("setup")] = versio;

          // Once an application passes both checks, the remaining applications are skipped for
          // this setup.
          bool applicationFound = false;
          foreach (string applic in unitConfig.GetKeyOptionList("application"))
          {
            if (!applicationFound)
            {
              options[unitConfig.GetKeyIndex("application")] = applic;
              // Envelopes are loaded only for combinations the configuration engine accepts, and
              // they come from the candidate's options rather than from the engine's current code.
              if (unitConfig.CheckConfiguration(options))
              {
                List<Envelope> coolingEnvelopeCheck = loadEnvelopes(
                  options[unitConfig.GetKeyIndex("size")],
                  BuildDbVersion(options[unitConfig.GetKeyIndex("model")], options[unitConfig.GetKeyIndex("version")], options[unitConfig.GetKeyIndex("application")]),
                  eCalcWhere.Cooling);

                List<Envelope> heatingEnvelopeCheck = loadEnvelopes(
                  options[unitConfig.GetKeyIndex("size")],
                  BuildDbVersion(options[unitConfig.GetKeyIndex("model")], options[unitConfig.GetKeyIndex("version")], options[unitConfig.GetKeyIndex("application")]),
                  eCalcWhere.Heating);

                // The cooling user-side outlet must fall in the X range of the cooling envelopes,
                // and the heating source-side outlet must fall in the Y range of the heating
                // envelopes.
                if (coolingEnvelopeCheck.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature)
                  && heatingEnvelopeCheck.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                {
                  // The name is built while options still holds this candidate's values, because
                  // the list is overwritten for the next row.
                  list.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
                  applicationFound = true;
                }
              }
            }
          }
        }
      }

      return list;
    }

    public override bool IsTooLong(int maxLength)
    {
      // C is compared in millimetres: the limit is maxLength metres times 1000, or maxLength feet
      // times 304.8. For example, 3 m gives 3000 mm.
      int c = DS.GeneralData.Dimensions.C;

      // A length of zero is treated as unknown and never counts as too long.
      if (c == 0) return false;

      return MySession.Current.AppSystem.IsMetricLength()
        ? c > maxLength * 1000
        : c > maxLength * 304.8;
    }

    #endregion Overrides

    public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
    {
      // Null is returned until GetUnitData has loaded DS.
      if (DS == null || unitConfig == null)
        return null;

      // Cooling and heating capacities and water temperatures from the last run are passed along.
      // The zeros and nulls fill parameters this family does not use.
      return GetTechnicalDocument(language, unitConfig, "model", false,
          DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
          DS.Results.Heating.Capacity, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
          DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(), null,
          0, 0, 0, 0, 0, null, 0, 0, 0, 0, 0, mSystem_converter);
    }

    #region private

    // Aggiorna i valori massimi e minimi di Twout del condensatore
    private void UpdateCondenserTwout(control_item tbox_win, control_item tbox_wout)
    {
      // Di default uso il range standard
      double min = COOLING_GEO_WATER_OUT_MIN;
      // The condenser-side range used here is the cooling source-side range, 20 to 60 with a
      // default of 35.
      double max = COOLING_GEO_WATER_OUT_MAX;
      double val = COOLING_GEO_WATER_OUT;

      // Rounding to five decimals keeps floating-point noise from pushing a value just past a
      // limit.
      double valout = Math.Round(tbox_wout.value, 5);

      // Se il calcolo è check rimuovo i valori non validi
      if (selType == eSelectionType.Checking)
      {
        // In checking mode the maximum becomes the highest Y value among the heating envelopes,
        // and the default outlet is capped at it. The minimum is left at the standard value.
        var envelopes = loadEnvelopes(eCalcWhere.Heating);
        max = envelopes.Max(envelope => envelope.MaxY());

        // La temperatura ottimale deve stare nell'inviluppo
        if (val > max)
          val = max;
      }

      // Se il valore è fuori dal range standard lo modifico
      if (valout < min | valout > max)
      {
        // An out-of-range outlet moves to the default and keeps its step. For example, in 60 and
        // out 65 give a step of 5, then out 35 and in 30.
        double wdt = Math.Round(tbox_wout.value - tbox_win.value, 2);
        tbox_wout.value = val;
        tbox_win.value = val - wdt;
      }

      // Setto i limiti
      tbox_wout.minimum_value = min;
      tbox_wout.maximum_value = max;
      // The inlet maximum leaves room for the smallest step: with max 60 it is 58. The inlet
      // minimum is not set here.
      tbox_win.maximum_value = max - COOLING_GEO_WATER_DT_MIN;
    }

    // Aggiorna i valori massimi e minimi di Twout del recupero parzialeo totale
    private void UpdateRecoveryTwout(control_item tbox_win, control_item tbox_wout)
    {
      // Di default uso il range standard
      double min = RECOVERY_WATER_OUT_MIN;
      // The default recovery range is 40 to 50 with a default of 45. Only the "T" recovery option
      // in checking mode takes both limits from the cooling envelopes.
      double max = RECOVERY_WATER_OUT_MAX;
      double val = RECOVERY_WATER_OUT;

      // The rounding here has the same purpose as in UpdateCondenserTwout.
      double valout = Math.Round(tbox_wout.value, 5);

      // Se il calcolo è check rimuovo i valori non validi
      if (selType == eSelectionType.Checking && unitConfig.IsValue("heat_recovery", "T"))
      {
        // Both limits come from the Y values of the cooling envelopes. The default outlet is
        // capped only from above.
        var envelopes = loadEnvelopes(eCalcWhere.Cooling);
        min = envelopes.Min(envelope => envelope.MinY());
        max = envelopes.Max(envelope => envelope.MaxY());

        // La temperatura ottimale deve stare nell'inviluppo
        if (val > max)
          val = max;
      }

      // Se il valore è fuori dal range standard lo modifico
      if (valout < min | valout > max)
      {
        // The step is preserved, for example in 50 and out 55 become in 40 and out 45.
        double wdt = Math.Round(tbox_wout.value - tbox_win.value, 2);
        tbox_wout.value = val;
        tbox_win.value = val - wdt;
      }

      // Setto i limiti
      tbox_wout.minimum_value = min;
      tbox_wout.maximum_value = max;
      // With the default maximum of 50 and a minimum step of 3, the inlet maximum is 47.
      tbox_win.maximum_value = max - RECOVERY_WATER_DT_MIN;
    }

    // Esegue i calcoli
    private void calcWorkingModes()
    {
      // The full-load run fills DS.Results. Part-load and IPLV follow only when the calculation
      // mode is not Standard.
      WaterToWater unit; // La classe di calcolo

      // Dati richiesti
      WaterToWater.UnitInfo cooling = new WaterToWater.UnitInfo();
      WaterToWater.UnitInfo heating = new WaterToWater.UnitInfo();
      WaterToWater.UnitInfo recover = new WaterToWater.UnitInfo();

      // Raffreddamento
      cooling.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
      // The outer (source) exchanger starts from the cooling defaults together with the flow
      // limits and coefficient from the catalogue data.
      cooling.outer_exchanger.DT = COOLING_GEO_WATER_DT;
      cooling.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
      cooling.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
      cooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
      cooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
      cooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

      cooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
      cooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
      cooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
      cooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
      cooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
      cooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
      cooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

      // loadPolyData reads the exchanger temperatures already in DS.Results, so those must be set
      // before this point.
      cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
      cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

      cooling.Capacity = DS.GeneralData.Cooling.Capacity;
      cooling.Power = DS.GeneralData.Cooling.Power;
      cooling.Current = DS.GeneralData.Cooling.Current;

      cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

      // Riscaldamento
      if (DS.Results.Heating.ToDo)
      {
        // Heating copies all cooling exchanger settings and replaces only the polynomials and
        // envelopes. The heating defaults from Setup are therefore not passed to the engine here.
        heating = cooling.DeepCopy();
        heating.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
        heating.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
        heating.envelopes = loadEnvelopes(eCalcWhere.Heating);
      }

      // Recuperi
      if (DS.Results.Recovery.ToDo)
      {
        // With the "D" recovery option the partial-recovery polynomial is used and Power is set to
        // -1. Any other option uses the total-recovery polynomial.
        if (unitConfig.IsValue("heat_recovery", "D"))
        {
          recover.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
          recover.Power = -1;
        }
        else
        {
          recover.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
        }

        // Only the inner exchanger is set up for recovery. It takes the recovery defaults and the
        // recovery exchanger's catalogue limits.
        recover.Capacity = DS.GeneralData.Recovery.Capacity;
        recover.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
        recover.inner_exchanger.DT = RECOVERY_WATER_DT;
        recover.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
        recover.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
        recover.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
        recover.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
        recover.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
      }

      // Esecuzione calcoli
      unit = new WaterToWater(cooling, null, heating, recover, null, nominalVolt, unitVolt, DS.CalculationRule);

      // The unit is marked reversible on the water side, and it takes gas, evaporator type and the
      // skip-on-error switch from the loaded data.
      unit.IsWaterReversible = true;
      unit.GasType = DS.GeneralData.CoolingCircuit.GasType;
      unit.EvaporatorType = DS.GeneralData.InnerExchanger.Type;
      unit.SkipStatusOnErrors = SkipStatusOnErrors;

      // Run fills DS.Results, and its messages are appended to DS.Messages after any already
      // present.
      unit.Run(DS);

      // Carico i messaggi
      DS.Messages.AddRange(unit.Messages);

      // Se ci sono messaggi verifico se sono dei veri errori
      if (DS.Messages.Count() > 0)
      {
        // The loop runs over a copy so that flags can change while it iterates. Each mode's Status
        // is recomputed after each of its messages, and the final value is true only when that
        // mode has no message that is not a warning.
        foreach (var message in DS.Messages.ToList())
        {
          if (DS.Results.Cooling.ToDo && message.where == eCalcWhere.Cooling)
          {
            // A flow-limit message is downgraded to a warning only when the limit is a number, the
            // step is between 3 and 10 inclusive and the flow really lies outside the limit. For
            // example, a step of 12 keeps the message as an error.
            if (message.message == eCalcMessages.MinWaterFlow_Condenser
              && !double.IsNaN(DS.GeneralData.OuterExchanger.MinimumFlow)
              && DS.Results.Cooling.OuterExchanger.ThermalStep >= 3
              && DS.Results.Cooling.OuterExchanger.ThermalStep <= 10
              && DS.Results.Cooling.OuterExchanger.Flow < DS.GeneralData.OuterExchanger.MinimumFlow)
              DS.Messages.Find(m => m == message).IsWarning = true;

            if (message.message == eCalcMessages.MaxWaterFlow_Condenser
              && !double.IsNaN(DS.GeneralData.OuterExchanger.MaximumFlow)
              && DS.Results.Cooling.OuterExchanger.ThermalStep >= 3
              && DS.Results.Cooling.OuterExchanger.ThermalStep <= 10
              && DS.Results.Cooling.OuterExchanger.Flow > DS.GeneralData.OuterExchanger.MaximumFlow)
              DS.Messages.Find(m => m == message).IsWarning = true;

            if (message.message == eCalcMessages.MinWaterFlow_Evaporator
              && !double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow)
              && DS.Results.Cooling.InnerExchanger.ThermalStep >= 3.0
              && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10
              && DS.Results.Cooling.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow)
              DS.Messages.Find(m => m == message).IsWarning = true;

            if (message.message == eCalcMessages.MaxWaterFlow_Evaporator
              && !double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow)
              && DS.Results.Cooling.InnerExchanger.ThermalStep >= 3.0
              && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10
              && DS.Results.Cooling.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow)
              DS.Messages.Find(m => m == message).IsWarning = true;

            // Aggiorno lo stato
            DS.Results.Cooling.Status = DS.Messages.Where(m => m.where == eCalcWhere.Cooling && !m.IsWarning).Count() == 0;
          }

          if (DS.Results.Heating.ToDo && message.where == eCalcWhere.Heating)
          {
            if (message.message == eCalcMessages.MinWaterFlow_Condenser
              && !double.IsNaN(DS.GeneralData.OuterExchanger.MinimumFlow)
              && DS.Results.Heating.OuterExchanger.ThermalStep >= 3
              && DS.Results.Heating.OuterExchanger.ThermalStep <= 10
              && DS.Results.Heating.OuterExchanger.Flow < DS.GeneralData.OuterExchanger.MinimumFlow)
              DS.Messages.Find(m => m == message).IsWarning = true;

            if (message.message == eCalcMessages.MaxWaterFlow_Condenser
              && !double.IsNaN(DS.GeneralData.OuterExchanger.MaximumFlow)
              && DS.Results.Heating.OuterExchanger.ThermalStep >= 3
              && DS.Results.Heating.OuterExchanger.ThermalStep <= 10
              && DS.Results.Heating.OuterExchanger.Flow > DS.GeneralData.OuterExchanger.MaximumFlow)
              DS.Messages.Find(m => m == message).IsWarning = true;

            if (message.message == eCalcMessages.MinWaterFlow_Evaporator
              && !double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow)
              && DS.Results.Heating.InnerExchanger.ThermalStep >= 3.0
              && DS.Results.Heating.InnerExchanger.ThermalStep <= 10
              && DS.Results.Heating.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow)
              DS.Messages.Find(m => m == message).IsWarning = true;

            if (message.message == eCalcMessages.MaxWaterFlow_Evaporator
              && !double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow)
              && DS.Results.Heating.InnerExchanger.ThermalStep >= 3.0
              && DS.Results.Heating.InnerExchanger.ThermalStep <= 10
              && DS.Results.Heating.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow)
              DS.Messages.Find(m => m == message).IsWarning = true;

            // Aggiorno lo stato
            DS.Results.Heating.Status = DS.Messages.Where(m => m.where == eCalcWhere.Heating && !m.IsWarning).Count() == 0;
          }
        }
      }
      // Standard mode stops after the full-load check.
      if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Standard) return;

      // The keys are built with the cooling mode and serve both the cooling and the heating
      // part-load analyses.
      var unitSearchKey = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

      // Calcolo ad carico parziale

      // Raffreddamento
      if (DS.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), unitSearchKey.Item1, unitSearchKey.Item2, partLoad.OperatingMode.Cooling))
      {
        // The energy analysis runs only for a mode that passed and that has part-load data for
        // these keys.
        unit.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, unitSearchKey.Item1, unitSearchKey.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN);
      }

      // Riscaldamento
      if (DS.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), unitSearchKey.Item1, unitSearchKey.Item2, partLoad.OperatingMode.Heating))
      {
        unit.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, unitSearchKey.Item1, unitSearchKey.Item2, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN);
      }

      // Compilo il primo valore a 100% e controllo
      if (DS.Results.Cooling.PartLoadData.Count > 0)
      {
        // Row 0 of the part-load data is given the full-load exchanger values before Calculate
        // runs, so the part-load rows can be computed.
        if (DS.Results.Cooling.Status)
        {
          DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
          DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
          DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
          DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;

          DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
          DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
          DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
          DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

          bool hadLowTemperatureError = false;
          // Calculate reports through the out flag whether a low-temperature problem occurred.
          // That flag becomes a condenser message below.
          part_load.Calculate(unitCode, unitConfig.GetKey("size"), unitSearchKey.Item1, unitSearchKey.Item2, DS.Results.Cooling.PartLoadData,
            DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
            COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out hadLowTemperatureError,
            DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
            DS.GeneralData.CoolingCircuit.ThermalDispersion, 1,
            null, null, true, partLoad.OperatingMode.Cooling, DS.CalculationRule);

          // When row 0 stands for 100 % load, its capacity, power and EER are replaced by the
          // full-load results so that both agree.
          if (DS.Results.Cooling.PartLoadData[0].Load == 100)
          {
            DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
            DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
            DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
          }

          if (hadLowTemperatureError)
            DS.Messages.Add(new CalculationMessage
            {
              where = eCalcWhere.Cooling,
              message = eCalcMessages.PartLoadLowTemperature_Condenser,
            });
        }
      }

      if (DS.Results.Heating.PartLoadData.Count > 0)
      {
        // The heating block follows the same order as cooling: fill row 0, calculate, align the
        // 100 % row, then add a message if needed.
        if (DS.Results.Heating.Status)
        {
          DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
          DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
          DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
          DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;

          DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
          DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
          DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
          DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;

          bool hadLowTemperatureError = false;
          // Heating part load is computed with the catalogue cooling capacity and power as its
          // reference values.
          part_load.Calculate(unitCode, unitConfig.GetKey("size"), unitSearchKey.Item1, unitSearchKey.Item2, DS.Results.Heating.PartLoadData,
            DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
            HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN, out hadLowTemperatureError,
            DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
            DS.GeneralData.CoolingCircuit.ThermalDispersion, 1,
            null, null, true, partLoad.OperatingMode.Heating, DS.CalculationRule);

          // For heating, the COP goes into the EER field of the 100 % row.
          if (DS.Results.Heating.PartLoadData[0].Load == 100)
          {
            DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
            DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
            DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
          }

          if (hadLowTemperatureError)
            DS.Messages.Add(new CalculationMessage
            {
              where = eCalcWhere.Heating,
              message = eCalcMessages.PartLoadLowTemperature_Condenser,
            });
        }
      }

      // Calcolo IPLV
      DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), unitSearchKey.Item1, unitSearchKey.Item2, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
        COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
        DS.GeneralData.CoolingCircuit.ThermalDispersion, DS.Results.Cooling.OuterPumps.DeepCopy(),
        DS.Results.Cooling.InnerPumps.DeepCopy(), true, AHRI_RULE_FOR_50HZ);
    }

    /// <summary>
    /// Builds the outlet water that the polynomial is evaluated at for the requested type, then
    /// loads the coefficients. Heating types are read from the cooling tables at the heating
    /// outlet.
    /// </summary>
    private double[] loadPolyData(ePolyType unitType)
    {
      double wtout;
      // The keys always come from the cooling mode, for every polynomial type.
      var searchkeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
      switch (unitType)
      {
        case ePolyType.CoolingCapacity:
        case ePolyType.CoolingAbsorbed:
          wtout = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
          break;

        case ePolyType.HeatingCapacity:
          // The heating types are swapped for their cooling counterparts before the load, while
          // the outlet comes from the heating results.
          unitType = ePolyType.CoolingCapacity;
          wtout = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
          break;

        case ePolyType.HeatingAbsorbed:
          unitType = ePolyType.CoolingAbsorbed;
          wtout = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
          break;

        case ePolyType.PartialRecoveryCapacity:
        case ePolyType.TotalRecoveryCapacity:
          // Both recovery types take their outlet from the recovery inner exchanger, with the
          // Heating operating mode.
          wtout = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Recovery.InnerExchanger.InletTemperature, DS.Results.Recovery.InnerExchanger.OutletTemperature, RECOVERY_WATER_DT, DS.Results.Recovery.InnerExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
          break;

        default:
          // Any other type is evaluated at NaN.
          wtout = double.NaN;
          break;
      }

      // The size comes from the engine's current code, so loadPolyData needs the code that DS was
      // loaded for.
      return LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchkeys.Item1, searchkeys.Item2, unitType, 0, wtout, 0);
    }

    private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
    {
      // Envelopes for the engine's current size and its model/version/application key.
      return loadEnvelopes(unitConfig.GetKey("size"),
      BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("application")),
      operationMode);
    }

    private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
    {
      // The Cooling value in the fourth argument is fixed, and only the last argument follows the
      // mode asked for.
      return LoadEnvelopes(unitCode, unitSize, unitVersion, eCalcWhere.Cooling, operationMode);
    }

    #endregion private
  }
}
