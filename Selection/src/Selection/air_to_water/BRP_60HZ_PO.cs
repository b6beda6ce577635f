/*
 * Sets up and calculates a 60 Hz polyvalent air-to-water unit for the chiller selector. Init
 * (either overload) must run first because it binds the config engine and calls Setup. GetUnitData
 * caches the loaded unit in ke keyed by oldComCode and reloads only when the commercial code
 * changes. calcWorkingModes then builds one UnitInfo per mode from ke, using coefficients from
 * loadPolyData and limits from loadEnvelopes, and runs the AirToWater solver, which writes results
 * back into ke and sets DCPXon. TechnicalDocument reads those results, so it reflects the last
 * calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.ChillerSelector;
using zentaVio;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
  /// <summary>
  /// State shared between calls lives in inherited members (ke, unitConfig, unitCode,
  /// isEngineLinked and the temperature limits) as well as in the fields below.
  /// </summary>
  internal class BRP_60HZ_PO : _Base
  {
    /// <summary>
    /// Commercial code whose data is currently held in ke; every load failure in GetUnitData resets
    /// it to empty so the next call reloads instead of reusing half-filled data.
    /// </summary>
    string oldComCode = string.Empty;
    /// <summary>
    /// Database search version read from the engine; it selects which stored data LoadOldValues
    /// reads.
    /// </summary>
    string unitVersion;
    /// <summary>
    /// Set together with nominalVolt from the power_supply key; both go to the solver, and unitVolt
    /// also goes to the pump lookup.
    /// </summary>
    int unitVolt;
    int nominalVolt;
    eSelectionType selType;
    /// <summary>
    /// Standalone initialisation: builds a private ConfigEngine for unit_code, while unitCode is
    /// always set to "BRP_60HZ". With isEngineLinked false, GetUnitData and GetEnvelopes write
    /// commercial codes into this engine themselves.
    /// </summary>
    public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
    {
      unitCode = "BRP_60HZ";
      selType = sel_type;
      unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
      unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
      unitConfig.CommercialCode = commercial_code;
      isEngineLinked = false;
      Setup();
    }
    /// <summary>
    /// Shared-engine initialisation: the selection type is inferred from BindToMatches, and
    /// isEngineLinked true stops this class from ever overwriting the engine's commercial code.
    /// </summary>
    public override void Init(Aldenex.Configurator.ConfigEngine engine)
    {
      unitCode = "BRP_60HZ";
      selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selecting;
      unitConfig = engine;
      isEngineLinked = true;
      Setup();
    }
    /// <summary>
    /// Defaults and limits used both as reference conditions and as solver inputs; the cooling
    /// water 4–18 and air -10–46 limits, and the heating air -15–42 and water 25–55 limits, are the
    /// same bounds drawn by loadEnvelopes.
    /// </summary>
    void Setup()
    {
      COOLING_AIR_MIN = -10d;
      COOLING_AIR = 35;
      COOLING_WATER_OUT_MIN = 4d;
      COOLING_WATER_OUT_MAX = 18;
      COOLING_WATER_OUT = 7d;
      COOLING_WATER_DT_MIN = 3d;
      COOLING_WATER_DT_MAX = 10d;
      COOLING_WATER_DT = 5d;
      COOLING_AIR_MAX = 46d;
      HEATING_AIR_MIN = -15d;
      HEATING_AIR_MAX = 42d;
      HEATING_AIR = 7d;
      HEATING_WATER_OUT_MIN = 25d;
      HEATING_WATER_OUT_MAX = 55d;
      HEATING_WATER_OUT = 45d;
      HEATING_WATER_DT_MIN = 3d;
      HEATING_WATER_DT_MAX = 10d;
      HEATING_WATER_DT = 5d;
      RECOVERY_WATER_OUT_MIN = 30d;
      RECOVERY_WATER_OUT_MAX = 55d;
      RECOVERY_WATER_OUT = 45d;
      RECOVERY_WATER_DT_MIN = 3d;
      RECOVERY_WATER_DT_MAX = 15d;
      RECOVERY_WATER_DT = 5d;
      // Declares the unit as an air-condensed, gas-reversible polyvalent with EN14511 handling
      // disabled.
      UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
      UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.Polyvalent;
      UnitInfo.IsGasReversible = true;
      UnitInfo.DisableEN14511 = true;
    }
    /// <summary>
    /// On a repeated commercial code only the calculation part runs; on a new code the unit is
    /// parsed, loaded, given pumps and reference conditions, and then calculated if CalculateToo is
    /// set.
    /// </summary>
    public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
    {
      // Cache hit: parsing, data loading and the pump lookup are all skipped.
      if (oldComCode == unitDS.CommercialCode)
      {
        if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
        if (CalculateToo)
        {
          // Calls ClearAndCopyDataButKeepingPumps on the caller's data with ke by reference before
          // recalculating.
          unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
          // Unlike the final return, any message here, not only an error, makes the call fail, and
          // the messages are handed to the caller.
          if (ke.Messages.Count > 0)
          {
            unitDS.Messages = ke.Messages;
            return false;
          }
        }
      }
      else
      {
        // The caller's data becomes the working set; oldComCode is recorded at once, so each
        // failure exit below must clear it again.
        ke = unitDS;
        oldComCode = unitDS.CommercialCode;
        if (!isEngineLinked)
          unitConfig.CommercialCode = ke.CommercialCode;

        // Reading the first key exposes parse failures, which are checked immediately before
        // anything else is loaded.
        ke.UnitSize = unitConfig.GetKey("size");
        if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
        { oldComCode = string.Empty; return false; }

        // dati dipendenti da potenza unità
        unitVersion = unitConfig.ReadDbSearchVersion();
        // Data is cleared before LoadOldValues refills it, so values from a previous code cannot
        // leak into the new one.
        ke.ClearData();

        // Supply code "6" gives 220, "7" gives 460, and any other value, including an empty key,
        // falls to 380.
        switch (unitConfig.GetKey("power_supply"))
        {
          case "6":
            unitVolt = 220;
            nominalVolt = 220;
            break;
          case "7":
            unitVolt = 460;
            nominalVolt = 460;
            break;
          default:
            unitVolt = 380;
            nominalVolt = 380;
            break;
        }

        // A failed load adds a non-clearable DataLoading message and clears the cache so the same
        // code is retried next time.
        if (!ke.LoadOldValues(unitCode, unitVersion, "T", null))
        {
          ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
          oldComCode = string.Empty;
          return false;
        }

        // Reference points come from the Setup defaults: cooling uses air 35, water in 7+5=12 and
        // out 7; heating uses air 7 dry and 6 wet, water in 45-5=40 and out 45.
        ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
        ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
        ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
        ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
        ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
        ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
        ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;
        // The drawing name gets the "_SP" suffix unless the technical space is empty.
        ke.GeneralData.Dimensions.DrawingName = string.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

        // Runs after LoadOldValues because it adds pump currents onto the FLA and LRA values that
        // the load filled in.
        loadPlumbingData();


        // se la configurazione batterie è compatibile setto i pesi a zero
        if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
        {
          ke.GeneralData.Weight_empty = 0;
          ke.GeneralData.Weight_working = 0;
        }
        // The same fan_group value that hasFanSpeedControl reports also zeroes the weights.
        if (unitConfig.IsValue("fan_group", "J"))
        {
          ke.GeneralData.Weight_empty = 0;
          ke.GeneralData.Weight_working = 0;
        }
      }
      // Reset on every call; calcWorkingModes sets it back from the calculation.
      DCPXon = false;
      // With CalculateToo false, ke is returned loaded but uncalculated, and DCPXon stays false.
      if (CalculateToo)
        calcWorkingModes();

      // Only error messages fail here, so warnings from the solver still return true.
      unitDS = ke;
      return !ke.Messages.HasErrors();
    }
    public override bool CanPartload()
    {
      // Part-load calculation is not offered for this unit.
      return false;
    }
    public override List<Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
    {
      // In standalone mode the code is written first, so the comparison below always succeeds; a
      // linked engine holding another code falls back to the base envelopes.
      if (!isEngineLinked)
        unitConfig.CommercialCode = commercialCode;

      if (unitConfig.CommercialCode == commercialCode)
        return loadEnvelopes(mode);
      else
        return base.GetEnvelopes(commercialCode, mode);
    }
    public override bool hasFanSpeedControl()
    {
      // Fan speed control is reported only for fan_group "J".
      return unitConfig.IsValue("fan_group", "J");
    }
    public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
    {
      // Returns null until GetUnitData has supplied ke; the values passed come from the last
      // calculation, and the plumbing argument is null when plumbing is "00".
      if (ke == null || unitConfig == null)
        return null;

      return Generic.GetTechnicalDocument(language, unitConfig, "model",
                        DCPXon, false, false,
                        ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                        ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                        ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature,
                        ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                        ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
                        ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                        unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                        ke.Results.Cooling.Pumps.Count, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                        ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
    }
    /// <summary>
    /// Builds the cooling, heating, optional free-cooling and recovery inputs for the solver, runs
    /// it on ke and collects its DCP state and messages.
    /// </summary>
    void calcWorkingModes()
    {
      ISDIAGRAMS Curvs;
      Aldenex.ChillerSelector.AirToWater sw;
      AirToWater.UnitInfo hotMode;
      AirToWater.UnitInfo freeCoolingMode;
      AirToWater.UnitInfo coldMode = new AirToWater.UnitInfo();
      AirToWater.UnitInfo recoveryMode = new AirToWater.UnitInfo();

      // Loads the curve data for this size into Curvs; cells with last index 1 feed the cooling K
      // coefficient, and cells with last index 2 feed heating and recovery.
      wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out Curvs, "2", string.Empty);

      // condizioni raffrescamento
      coldMode.Capacity = ke.GeneralData.Cooling.Capacity;
      coldMode.Power = ke.GeneralData.Cooling.Power;
      coldMode.Current = ke.GeneralData.Cooling.Current;
      coldMode.Air_temperature = COOLING_AIR;
      coldMode.DCPsetpoint = 10d;
      coldMode.WaterOut_temperature = COOLING_WATER_OUT;
      coldMode.DT = COOLING_WATER_DT;
      coldMode.DT_min = COOLING_WATER_DT_MIN;
      coldMode.DT_max = COOLING_WATER_DT_MAX;
      // With pumps fitted, K comes from the curve; without them, the water exchanger's own
      // coefficient is used.
      if (ke.Results.Cooling.Pumps.Count > 0)
      {
        coldMode.Kcoefficient = Calculator.CalcKcoeff((int)Curvs.Curv.C[1, 1, 1], Curvs.Curv.C[1, 2, 1]);
      }
      else
        coldMode.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;

      coldMode.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
      coldMode.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
      // Coefficient sets are chosen from the air dry temperature currently held in the results.
      coldMode.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity, ke.Results.Cooling.AirExchanger.DryTemperature);
      coldMode.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed, ke.Results.Cooling.AirExchanger.DryTemperature);
      coldMode.envelopes = loadEnvelopes(eCalcWhere.Cooling);

      // condizioni riscaldamento
      hotMode = new AirToWater.UnitInfo();
      hotMode.Capacity = ke.GeneralData.Heating.Capacity;
      hotMode.Power = ke.GeneralData.Heating.Power;
      hotMode.Current = ke.GeneralData.Heating.Current;
      hotMode.Air_temperature = HEATING_AIR;
      hotMode.DCPsetpoint = 30d;
      hotMode.WaterOut_temperature = HEATING_WATER_OUT;
      hotMode.DT = HEATING_WATER_DT;
      hotMode.DT_min = HEATING_WATER_DT_MIN;
      hotMode.DT_max = HEATING_WATER_DT_MAX;
      if (ke.Results.Heating.Pumps.Count > 0)
      {
        hotMode.Kcoefficient = Calculator.CalcKcoeff((int)Curvs.Curv.C[1, 1, 2], Curvs.Curv.C[1, 2, 2]);
      }
      else
        hotMode.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;

      hotMode.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
      hotMode.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
      hotMode.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity, ke.Results.Heating.AirExchanger.DryTemperature);
      hotMode.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed, ke.Results.Heating.AirExchanger.DryTemperature);
      hotMode.envelopes = loadEnvelopes(eCalcWhere.Heating);

      // Application "2" adds a free-cooling mode that copies heating but keeps the cooling K
      // coefficient; otherwise free cooling is null and the recovery results start as a copy of
      // heating.
      if (unitConfig.IsValue("application", "2"))
      {
        ke.Results.FreeCooling = ke.Results.Heating.DeepCopy();
        freeCoolingMode = hotMode.DeepCopy();
        freeCoolingMode.Kcoefficient = coldMode.Kcoefficient;
      }
      else
      {
        freeCoolingMode = null;
        ke.Results.Recovery = ke.Results.Heating.DeepCopy();
      }

      // condizioni recuper totali
      recoveryMode.Capacity = ke.GeneralData.Recovery.Capacity;
      recoveryMode.Power = ke.GeneralData.Recovery.Power;
      recoveryMode.WaterOut_temperature = RECOVERY_WATER_OUT;
      recoveryMode.DT = RECOVERY_WATER_DT;
      recoveryMode.DT_min = RECOVERY_WATER_DT_MIN;
      recoveryMode.DT_max = RECOVERY_WATER_DT_MAX;
      if (ke.Results.Recovery.Pumps.Count > 0)
      {
        recoveryMode.Kcoefficient = Calculator.CalcKcoeff((int)Curvs.Curv.C[1, 1, 2], Curvs.Curv.C[1, 2, 2]);
      }
      else
        recoveryMode.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;

      recoveryMode.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
      recoveryMode.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
      // Recovery coefficients are chosen with the heating air dry temperature.
      recoveryMode.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity, ke.Results.Heating.AirExchanger.DryTemperature);
      recoveryMode.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed, ke.Results.Heating.AirExchanger.DryTemperature);

      // freeCoolingMode may be null here; Run writes the calculated results straight into ke.
      sw = new Aldenex.ChillerSelector.AirToWater(coldMode, freeCoolingMode, hotMode, recoveryMode, nominalVolt, unitVolt, ke.CalculationRule);
      sw.IsPolyvalent = true;
      sw.SkipStatusOnErrors = SkipStatusOnErrors;
      sw.Run(ke);

      // Restores the flag that GetUnitData cleared, and TechnicalDocument later passes it on.
      DCPXon = sw.IsDCPactive;

      // These messages are what the HasErrors check in GetUnitData examines.
      ke.Messages.AddRange(sw.Messages);
    }
    /// <summary>
    /// Returns ten polynomial coefficients for a mode, scaled down by 1000. For cooling, version
    /// "E" replaces the whole set. Heating capacity picks one of three sets by air temperature
    /// (above 5, above 2 up to 5, otherwise), and heating absorbed picks one of two (above 5,
    /// otherwise); an input of exactly 5 takes the middle capacity set and the lower absorbed set.
    /// Any type not listed returns all zeros.
    /// </summary>
    double[] loadPolyData(ePolyType unitType, double HeatingAirTemp)
    {
      double[] K_coeff = new double[10];

      switch (unitType)
      {
        case ePolyType.CoolingCapacity:

          K_coeff[0] = 1186.37428918913;
          K_coeff[1] = 27.479968978547;
          K_coeff[2] = -2.83311624826233;
          K_coeff[3] = 0.464104756564994;
          K_coeff[4] = 0.0223873056565454;
          K_coeff[5] = -0.335704606556117;
          K_coeff[6] = -0.0139506635144594;
          K_coeff[7] = -0.000111532311179156;
          K_coeff[8] = -0.0003258992215179;
          K_coeff[9] = 0.00259845148939518;

          if (unitConfig.IsValue("version", "E"))
          {
            K_coeff[0] = 1230.53020404231;
            K_coeff[1] = 41.791442303753;
            K_coeff[2] = -25.8655387023733;
            K_coeff[3] = 0.208777493679238;
            K_coeff[4] = -0.201964369485873;
            K_coeff[5] = 0.528765995606891;
            K_coeff[6] = -0.00526245999585591;
            K_coeff[7] = 0.000730973170650038;
            K_coeff[8] = -0.000797817932745706;
            K_coeff[9] = -0.00524444443919264;
          }
          break;

        case ePolyType.CoolingAbsorbed:

          K_coeff[0] = 630.890681895341;
          K_coeff[1] = 9.19166202221348;
          K_coeff[2] = -3.11566584076076;
          K_coeff[3] = 0.0027815336087344;
          K_coeff[4] = -0.00562616020684312;
          K_coeff[5] = 0.416969239279758;
          K_coeff[6] = -0.000158451089804721;
          K_coeff[7] = 3.76671358211005e-05;
          K_coeff[8] = 7.40031211981769e-05;
          K_coeff[9] = -0.002246037751503;

          if (unitConfig.IsValue("version", "E"))
          {
            K_coeff[0] = 519.786990273254;
            K_coeff[1] = 1.12417182910501;
            K_coeff[2] = 26.6035893560681;
            K_coeff[3] = 0.0111292961793247;
            K_coeff[4] = 0.0341199942420396;
            K_coeff[5] = -0.622852293505578;
            K_coeff[6] = 0.00033929764892342;
            K_coeff[7] = -0.00116841265355377;
            K_coeff[8] = 0.00286396181335105;
            K_coeff[9] = 0.00634074073759165;
          }
          break;

        case ePolyType.HeatingCapacity:

          if (HeatingAirTemp > 5)
          {
            K_coeff[0] = 918.335761888297;
            K_coeff[1] = 45.6189944930384;
            K_coeff[2] = -6.21545591131078;
            K_coeff[3] = -1.3646001588328;
            K_coeff[4] = 0.102713514106275;
            K_coeff[5] = 0.113265303892334;
            K_coeff[6] = 0.0142978607310214;
            K_coeff[7] = -0.00110621982340229;
            K_coeff[8] = -0.000612244890135402;
            K_coeff[9] = -0.00177777776228696;
          }
          else if (HeatingAirTemp > 2)
          {
            K_coeff[0] = 652.116793180272;
            K_coeff[1] = 40.0968199080802;
            K_coeff[2] = -2.38631648725801;
            K_coeff[3] = 8.06305303029908;
            K_coeff[4] = -0.218551632175472;
            K_coeff[5] = 0.0520656384220829;
            K_coeff[6] = 0.36208333333329;
            K_coeff[7] = -0.0213363636362931;
            K_coeff[8] = -0.00247104247077162;
            K_coeff[9] = -0.00100000001000727;
          }
          else
          {
            K_coeff[0] = 656.29016717697;
            K_coeff[1] = 14.5510549824852;
            K_coeff[2] = 2.16795552316531;
            K_coeff[3] = 1.10222593512835;
            K_coeff[4] = 0.199543603066286;
            K_coeff[5] = 0.00209325685832283;
            K_coeff[6] = 0.00282980599901198;
            K_coeff[7] = -0.0199256433644285;
            K_coeff[8] = -0.00676587301571167;
            K_coeff[9] = -0.00100000002137778;
          }
          break;

        case ePolyType.HeatingAbsorbed:

          if (HeatingAirTemp > 5)
          {
            K_coeff[0] = -395.743070535742;
            K_coeff[1] = 0.174961698704707;
            K_coeff[2] = 65.7201023579214;
            K_coeff[3] = 0.0954823732108099;
            K_coeff[4] = -0.00976278744291037;
            K_coeff[5] = -1.2597550045069;
            K_coeff[6] = -0.00224884666178873;
            K_coeff[7] = -0.000164318387676329;
            K_coeff[8] = 0.000188080239899625;
            K_coeff[9] = 0.0108000105173802;
          }
          else
          {
            K_coeff[0] = -408.192581157641;
            K_coeff[1] = 2.88348360920318;
            K_coeff[2] = 64.3013430725925;
            K_coeff[3] = 0.677568181833568;
            K_coeff[4] = 0.0349286333849151;
            K_coeff[5] = -1.2342857142583;
            K_coeff[6] = 0.0316666666666666;
            K_coeff[7] = -0.000501515151856319;
            K_coeff[8] = -0.000408163266597864;
            K_coeff[9] = 0.0106666666664312;
          }
          break;

        case ePolyType.TotalRecoveryCapacity:

          K_coeff[0] = 1376.03318268266;
          K_coeff[1] = 22.007931747343;
          K_coeff[2] = -23.7113547336191;
          K_coeff[3] = 0.329809229014014;
          K_coeff[4] = -0.000636341984902573;
          K_coeff[5] = 0.401509033764438;
          K_coeff[6] = -0.0099344447498826;
          K_coeff[7] = -0.000123818349072415;
          K_coeff[8] = 2.38663690983388e-05;
          K_coeff[9] = -0.00319999999132621;
          break;

        case ePolyType.TotalRecoveryAbsorbed:

          K_coeff[0] = 725.117901405274;
          K_coeff[1] = 9.68500765659612;
          K_coeff[2] = -8.7853953524429;
          K_coeff[3] = 0.00684859222969903;
          K_coeff[4] = -0.00490947960346498;
          K_coeff[5] = 0.327245142089553;
          K_coeff[6] = -0.000293158861176817;
          K_coeff[7] = -1.55812919048857e-08;
          K_coeff[8] = 5.45516533753832e-05;
          K_coeff[9] = -0.000666666671072165;
          break;
      }

      // Scaling example: a stored 1186.37428918913 is returned as 1.18637428918913.
      for (int i = 0; i <= 9; i++)
        K_coeff[i] /= 1000d;

      return K_coeff;
    }
    /// <summary>
    /// Loads cooling and recovery pump lists unless both plumbing keys are "00", then adds pump
    /// currents to the electrical data and reports a missing match.
    /// </summary>
    private void loadPlumbingData()
    {
      if (unitConfig.IsValue("plumbing", "00") &&
          unitConfig.IsValue("rec_plumbing", "00"))
        return;
      
      ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"), unitVolt);
      // Heating reuses a deep copy of the cooling pumps, so their currents are added only once, in
      // the cooling loop below.
      ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
      ke.Results.Recovery.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("rec_plumbing"), unitVolt);

      foreach(var pump in ke.Results.Cooling.Pumps)
      {
        // Currents are added only when a positive value was loaded; for example, FLA 100 with two
        // 5 A cooling pumps becomes 110, while FLA 0 stays 0.
        if (ke.GeneralData.Electrics.FLA > 0)
          ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
        if (ke.GeneralData.Electrics.LRA > 0)
          ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
      }
      foreach (var pump in ke.Results.Recovery.Pumps)
      {
        if (ke.GeneralData.Electrics.FLA > 0)
          ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
        if (ke.GeneralData.Electrics.LRA > 0)
          ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
      }

      // This point is reached only when some plumbing was requested, so finding no pumps is
      // recorded as a non-clearable mismatch.
      if (!ke.Results.hasPumps())
        ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
    }
    /// <summary>
    /// Any mode other than Cooling receives the heating envelope. The cooling points are (water
    /// out, air) and the heating points are (air, water out), with corners equal to the Setup
    /// limits: for example, the cooling point (18, 40) lowers the air limit to 40 at the top water
    /// temperature.
    /// </summary>
    List<Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode)
    {
      List<Calculator.Envelope> envelopes = new List<Calculator.Envelope>();

      if (operationMode == eCalcWhere.Cooling)
      {
        Calculator.Envelope outer = new Calculator.Envelope();
        outer.Add(4f, -10f);
        outer.Add(4f, 46f);
        outer.Add(7f, 46f);
        outer.Add(18f, 40f);
        outer.Add(18f, -10f);
        outer.LocalizationTag = "std";
        outer.Type = Calculator.Envelope.EnvelopeType.Standard;
        envelopes.Add(outer, operationMode);
      }
      else
      {
        Calculator.Envelope outer = new Calculator.Envelope();
        outer.Add(-15f, 25f);
        outer.Add(-15f, 40f);
        outer.Add(-5f, 55f);
        outer.Add(42f, 55f);
        outer.Add(42f, 25f);
        outer.LocalizationTag = "std";
        outer.Type = Calculator.Envelope.EnvelopeType.Standard;
        envelopes.Add(outer, operationMode);
      }
      return envelopes;
    }
  }
}
