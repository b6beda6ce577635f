/*
 * Configures and calculates a reversible water-to-water unit. One of the two Init overloads must
 * run first: it stores the unit code without its ".UE" suffix, picks either a private or a shared
 * ConfigEngine, and loads default design temperatures through Setup. GetUnitData loads catalogue
 * values for a commercial code into the shared DS, caches them by that code so a repeat call skips
 * the reload, and can then run calcWorkingModes. calcWorkingModes feeds DS general data,
 * polynomial coefficients and envelopes into a WaterToWater calculator, then adds energy analysis,
 * part-load rows and IPLV to DS. The remaining overrides answer queries from the engine state and
 * DS; with a linked engine the class never writes the engine's CommercialCode, otherwise each
 * query sets it first.
 */
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using System;
using System.Collections.Generic;
using System.Data;

namespace Selection.water_to_water
{
    /// <summary>
    /// Holds one unit's calculation state between calls: DS, unitConfig and part_load are shared by
    /// every method, so calls on one instance affect each other.
    /// </summary>
    class WWM_1710_CO : _Base
    {
        /// <summary>
        /// Supply and nominal voltage handed to WaterToWater in calcWorkingModes; both are set to
        /// 400 on every full reload in GetUnitData.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        /// <summary>
        /// Checking when the engine binds to matches, Selection otherwise; derived in both Init
        /// overloads.
        /// </summary>
        eSelectionType selType;
		  /// <summary>
		  /// Commercial code whose catalogue data DS currently holds. It is cleared at the start of
		  /// a reload and set again only after every load step succeeds, so a failed reload forces
		  /// the next call to reload too. Because it starts empty, a first request with an empty
		  /// commercial code takes the cached path.
		  /// </summary>
		  string oldComCode = string.Empty;

		  /// <summary>
		  /// Standalone setup: builds a private ConfigEngine and binds it to matches only in
		  /// Checking mode, so later calls may rewrite its commercial code freely. The ".UE" suffix
		  /// is stripped only from unitCode; the engine receives the full unit_code.
		  /// </summary>
		  public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
         
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Shared-engine setup: the selection type is read back from the engine's BindToMatches.
        /// isEngineLinked stops every method here from overwriting the engine's commercial code,
        /// which stays under its owner's control.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
         
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Loads default design points and limits in °C. The heating limits copy the cooling limits
        /// with the two exchangers swapped: the heating geothermal side gets the cooling user
        /// side's limits and the reverse. The cooling values must therefore be assigned first. The
        /// result is a heating user outlet of 25–55 with default 45, and a heating geo outlet of
        /// 4–18 with default 7.
        /// </summary>
        void Setup()
        {
            // Replaced on every Init, so part-load state from an earlier unit does not carry over.
            part_load = new partLoad();
            
            // Chilled
            COOLING_GEO_WATER_OUT_MIN                   = 25;                                               //[°C]
            COOLING_GEO_WATER_OUT_MAX                   = 55;                                               //[°C]
            COOLING_GEO_WATER_OUT                       = 35;                                               //[°C]

            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;
           
            COOLING_USR_WATER_OUT_MIN = 4;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            // Hot
            HEATING_GEO_WATER_OUT_MIN                   = COOLING_USR_WATER_OUT_MIN;				                               //[°C]
            HEATING_GEO_WATER_OUT_MAX                   = COOLING_USR_WATER_OUT_MAX;				                               //[°C]
            HEATING_GEO_WATER_OUT                       = 7;                                                //[°C]
                                                                                                            
            HEATING_GEO_WATER_DT_MIN                    = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX                    = COOLING_USR_WATER_DT_MAX;				             
            // Only the heating defaults differ from the copied pattern: geo DT 3 and user DT 5,
            // each still inside its copied range.
            HEATING_GEO_WATER_DT                        = 3;                                                //[°C]
                                                                                                            
            HEATING_USR_WATER_OUT_MIN                   = COOLING_GEO_WATER_OUT_MIN;				             
            HEATING_USR_WATER_OUT_MAX                   = COOLING_GEO_WATER_OUT_MAX;				             
            HEATING_USR_WATER_OUT                       = 45;                                               //[°C]
                                                                                                            
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5;

            // Gas reversal is off; calcWorkingModes sets IsWaterReversible on the calculator
            // instead.
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Returns false on a parsing error, a failed LoadValues, leftover messages on a cache hit,
        /// or calculation errors. Otherwise DS, recalculated when CalculateToo is true, is handed
        /// back through unitDS. With CalculateToo false, data is loaded or reused without running
        /// the working-mode calculation.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            #region Same commercial code: do not reload data, unnecessary operation
            if (oldComCode == unitDS.CommercialCode)
            {
                // Cache hit: the catalogue data in DS already belongs to this code, so only a
                // private engine's commercial code is refreshed and no reload happens.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Messages left in DS after the merge make the call fail at once with those
                    // messages in unitDS, before any recalculation.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            #endregion
            else
            {
                // Invalidate the cache first, so any early return below leaves the next call doing
                // a full reload.
                oldComCode = string.Empty;

                // DS takes the caller's data. Every load step below writes into it, and the result
                // goes back through unitDS at the end.
                DS = unitDS;

                // Set unit code
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;
                // The "size" key is the same one later used to look up polynomials, envelopes,
                // part-load data and diagrams.
                DS.UnitSize = unitConfig.GetKey("size");

                // A parsing error returns before ClearData, so DS keeps whatever it held.
                // oldComCode stays empty until the data has loaded.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // Fixed 400 for both voltages. LoadValues below then fills the nameplate data:
                // four of its slots receive the "model" key, and the pump slot is built from
                // hydro_kit and power_connection.
                unitVolt = 400;
                nominalVolt = 400;

                // SEZIONE FRIGORIFERA: TARGHETTA
                if (!DS.LoadValues(
                    unitConfig.GetKey("model"),                        // CAPACITY_RANGE
                    unitConfig.GetKey("model"),                        // POWER_TYPE                
                    unitConfig.GetKey("model"),                        // COMPRESSOR
                    string.Empty, // PROCESS_TYPE                                           
                    string.Empty, // OUTER_EXCHANGER_TYPE                                   
                    unitConfig.GetKey("model"),      // LACK_USED_FOR                                          
                    string.Empty, // OUTER_EXCHANGER_EXECUTION                               
                    string.Empty, // GREECE_EXCUSA
                    BuildDbVersion(unitConfig.GetKey("hydro_kit"), unitConfig.GetKey("power_connection")), //PUMP_TYPE
                    string.Empty, // EMPTY_SYSTEM_VOLUME                                    
                    false
                    ))
                    return false;
          
                // Reached only after LoadValues succeeded; ESEER is entry 0 of the unit's generic
                // diagram.
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // The drawing file is WWM.jpg, or WWM_SP.jpg when the technical space dimensions
                // are not empty.
                DS.GeneralData.Dimensions.DrawingName = $"WWM{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                // Marks the cache valid only after every load step above succeeded.
                oldComCode = unitDS.CommercialCode;
            }

            // Runs on both the cache hit and a fresh load, so repeated calls recalculate with the
            // current DS inputs without reloading catalogue data.
            if(CalculateToo)
                calcWorkingModes();

            // On a cache hit this replaces the caller's unitDS with the cached DS.
            unitDS = DS;

            // Only messages that HasErrors reports fail the call; other messages travel back in
            // DS.
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Keys for LoadPolynomial, CanPartload, part_load and energy analysis: a fixed prefix plus
        /// the "model" key. Empty strings come back when Init never ran or, with a private engine,
        /// when the code fails to parse. calcWorkingModes and loadPolyData always ask with the
        /// Cooling mode.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create("", "");

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create("", "");
            }

            string prefixVersion = "°";
            string postfixVersion = unitConfig.GetKey("model");
            
            return Tuple.Create(prefixVersion, postfixVersion);
        }

        /// <summary>
        /// Envelopes are loaded here only when the engine now holds the requested code. A linked
        /// engine set to another code, or a private one that does not keep the requested value,
        /// falls back to the base implementation, which receives no parameters.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode, new double[] { });
            }
        }

        /// <summary>
        /// Lists configurable units near the reference capacities. The list is empty unless both
        /// "water_chiller" and "version-standard" are among the searched keys, and also when
        /// FindUnitRange returns no rows.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> oUnits = new List<Tuple<string, string>>();
            DataTable dt = new DataTable();
            List<string> ups = new List<string>() { "1", "2" };
            // A range stays (0, 0) when no capacity is asked for that mode. Otherwise it spans the
            // asked value ± its tolerance percent, truncated to int: 50 asked with 10 % tolerance
            // gives (45, 55).
            Tuple<int, int> capacityRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatingCapacityRange = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("water_chiller"))
                return oUnits;
            if (!searchedKeys.Contains("version-standard"))
                return oUnits;

            // velue +-%tolerance
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacityRange = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))));
          
            // The heating range is computed the same way, from the heating request and its own
            // tolerance.
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                heatingCapacityRange = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0))));

            dt = Generic.FindUnitRange(unitCode, ups.ToArray(),
                        capacityRange, heatingCapacityRange,
                        null);

            if (dt == null || dt.Rows.Count == 0)
                return oUnits;

            // One option list is reused for every row. Only slot 0 and the "model" slot are
            // overwritten per row; every other slot keeps the engine's current choice.
            List<string> chosenOpt = unitConfig.GetChosenOptions();

            foreach (DataRow dr in dt.Rows)
            {
                chosenOpt[0] = dr["Size"].ToString();
                chosenOpt[unitConfig.GetKeyIndex("model")] = dr["Version"].ToString();

                // Only rows the engine accepts as a valid configuration are returned. Each is
                // paired with the engine's UnitCode, and with the unit name followed by the joined
                // options.
                if (unitConfig.CheckConfiguration(chosenOpt))
                    oUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOpt)));
            }

            return oUnits;
        }

        /// <summary>
        /// A zero width counts as unknown and never too long. Otherwise maxLength is scaled by 1000
        /// in metric mode or by 304.8, the millimetres in a foot, so width B is compared in
        /// millimetres. For example, maxLength 3 gives limits of 3000 and 914.4. DS must already
        /// hold loaded data.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int width = DS.GeneralData.Dimensions.B;

            if (width == 0)
                return false;

            if (MySession.Current.AppSystem.IsMetricLength())
                return width > maxLength * 1000;
            else
                return width > maxLength * 304.8;
        }

      /// <summary>
      /// Returns null until both DS and the engine exist; otherwise it passes the "model" key and
      /// the DS results to GetTechnicalDocument. Cooling temperatures go in outer then inner,
      /// heating temperatures inner then outer, so the argument order must be kept when editing.
      /// </summary>
      public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
      {
         if (DS == null || unitConfig == null)
            return null;

         return GetTechnicalDocument(language, unitConfig, "model", false
             , DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature
             , DS.Results.Heating.Capacity, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature
             , DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections()
             , mSystem_converter);
      }

              #region Private functions
              /// <summary>
              /// Runs the full-load calculation and then, unless CalculationMode is NoCalculation,
              /// energy analysis, part-load rows and IPLV, all writing into DS. It needs LoadValues
              /// data already in DS, since exchanger coefficients, flow limits and nominal figures
              /// come from DS.GeneralData.
              /// </summary>
              private void calcWorkingModes()
        {   
            WaterToWater lino;

            WaterToWater.UnitInfo cooling = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo heating = new WaterToWater.UnitInfo();

            // Passed unchanged as 1 to every energy-analysis, part-load and IPLV-adjacent call.
            double zFactor = 1;

            // Chilled ============================================
            cooling.outer_exchanger.WaterOut_temperature    = COOLING_GEO_WATER_OUT;                                 //[°C]
            cooling.outer_exchanger.DT                      = COOLING_GEO_WATER_DT;                                  //[°C]
            cooling.outer_exchanger.DT_min                  = COOLING_GEO_WATER_DT_MIN;                              //[°C]
            cooling.outer_exchanger.DT_max                  = COOLING_GEO_WATER_DT_MAX;                              //[°C]
            cooling.outer_exchanger.Kcoefficient            = DS.GeneralData.OuterExchanger.Kcoefficient;                               //[/]
            cooling.outer_exchanger.Qmin                    = DS.GeneralData.OuterExchanger.MinimumFlow;                                        //[l/h]
            cooling.outer_exchanger.Qmax                    = DS.GeneralData.OuterExchanger.MaximumFlow;                                     //[l/h]
            cooling.inner_exchanger.WaterOut_temperature    = COOLING_USR_WATER_OUT;                                 //[°C]
            cooling.inner_exchanger.DT                      = COOLING_USR_WATER_DT;                                  //[°C]
            cooling.inner_exchanger.DT_min                  = COOLING_USR_WATER_DT_MIN;                              //[°C]
            cooling.inner_exchanger.DT_max                  = COOLING_USR_WATER_DT_MAX;                              //[°C]
            cooling.inner_exchanger.Kcoefficient            = DS.GeneralData.InnerExchanger.Kcoefficient;                               //[/]
            cooling.inner_exchanger.Qmin                    = DS.GeneralData.InnerExchanger.MinimumFlow;                                        //[l/h]
            cooling.inner_exchanger.Qmax                    = DS.GeneralData.InnerExchanger.MaximumFlow;                                          //[l/h]
            // loadPolyData reads DS.Results as they stand before lino.Run below, so the outlet
            // temperature it evaluates comes from the earlier content of DS.
            cooling.coeff_capacity                          = loadPolyData(ePolyType.CoolingCapacity);
            cooling.coeff_power                             = loadPolyData(ePolyType.CoolingAbsorbed);
            cooling.Capacity                                = DS.GeneralData.Cooling.Capacity;
            cooling.Power                                   = DS.GeneralData.Cooling.Power;
            cooling.Current                                 = DS.GeneralData.Cooling.Current;
            cooling.envelopes                               = loadEnvelopes(eCalcWhere.Cooling);

            // Heat pump ==========================================
            if (DS.Results.Heating.ToDo)
            {
                heating = cooling.DeepCopy();
                heating.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
                heating.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
                heating.envelopes = loadEnvelopes(eCalcWhere.Heating);
            }

            // The voltages are the values set in GetUnitData, and the calculation rule comes from
            // DS.
            lino = new WaterToWater(cooling, null, heating, null, null, nominalVolt, unitVolt, DS.CalculationRule);
           
            lino.IsWaterReversible = true;
            // modalità debug per DS riuscire a calcolare anche in caso di errori bloccanti
            // (usato  per calcolare i certificati energetici)
            lino.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run writes full-load results and statuses into DS. Its messages are appended, so
            // messages already in DS stay.
            lino.Run(DS);
            DS.Messages.AddRange(lino.Messages);

            // NoCalculation stops after the full-load run: no energy analysis, part-load data or
            // IPLV is produced.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.NoCalculation)
                return;

            // The cooling-mode keys serve both modes below.
            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // Energy analysis runs per mode only when that mode's full-load status is good and
            // CanPartload accepts the unit size and keys for that mode.
            if (DS.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, partLoad.OperatingMode.Cooling))
                lino.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, keys.Item1, keys.Item2
                    , COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, zFactor, true);

            if (DS.Results.Heating.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, partLoad.OperatingMode.Heating))
                lino.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, keys.Item1, keys.Item2
                    , HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, zFactor, true);



            #region Cooling part load
            // full load data
            if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status)
            {
                // Row 0 receives the full-load water flows, temperatures and steps before
                // part_load.Calculate runs on the list.
                DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;
                DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

                bool coolingLowTemperature;
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.Results.Cooling.PartLoadData,
                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN,
                    out coolingLowTemperature, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    zFactor, (List<pumpData>)null, (List<pumpData>)null, true, partLoad.OperatingMode.Cooling, DS.CalculationRule);

                // workaround: update the check data (otherwise set to 0)
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // Only when row 0 is the 100 % load row; other rows keep what
                    // part_load.Calculate wrote.
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                // The low-temperature flag from part_load.Calculate becomes a message attached to
                // the Cooling side.
                if (coolingLowTemperature)
                    DS.Messages.Add(new CalculationMessage() { @where = eCalcWhere.Cooling, message = eCalcMessages.PartLoadLowTemperature_Condenser });
            }
            #endregion

            #region Heating part load
            // full load data
            if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
            {
                // Same sequence for heating. The call below passes the heating DTs and
                // HEATING_USR_WATER_OUT_MIN, together with the nominal cooling capacity and power.
                DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;
                DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;

                bool heatingLowTemperature;
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.Results.Heating.PartLoadData,
                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN,
                    out heatingLowTemperature, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    zFactor, (List<pumpData>)null, (List<pumpData>)null, true, partLoad.OperatingMode.Heating, DS.CalculationRule);

                // workaround: update the check data (otherwise set to 0)
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                // Uses the same condenser low-temperature message as cooling, attached to the
                // Heating side.
                if (heatingLowTemperature)
                    DS.Messages.Add(new CalculationMessage() { @where = eCalcWhere.Heating, message = eCalcMessages.PartLoadLowTemperature_Condenser });
            }
            #endregion

            #region Calculate IPLV

            // IPLV is recalculated whenever calculation is enabled, whatever the cooling status.
            // It uses the nominal cooling capacity and power, cooling DTs, DeepCopy results of the
            // pump lists and AHRI_RULE_FOR_50HZ.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT
                , DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion
                , DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), true, AHRI_RULE_FOR_50HZ);
            #endregion
        }

        /// <summary>
        /// Heating types are remapped to the matching cooling polynomial types, so both modes read
        /// the same coefficient tables. They differ only in the outer-exchanger outlet temperature
        /// used for evaluation. Any other type passes NaN as that temperature, and the keys always
        /// come from the cooling mode.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double outerExchangerTout;
            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    outerExchangerTout = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature,
                        DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, OperatingMode.Cooling);
                    break;
                case ePolyType.HeatingCapacity:
                    unitType = ePolyType.CoolingCapacity;
                    outerExchangerTout = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                        DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                case ePolyType.HeatingAbsorbed:
                    unitType = ePolyType.CoolingAbsorbed;
                    outerExchangerTout = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                        DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                default:
                    outerExchangerTout = double.NaN;
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, outerExchangerTout, 0);
        }

        private List<Envelope> loadEnvelopes(eCalcWhere useAs)
        {
            // The fourth argument is always Cooling and the version argument is empty; only useAs
            // changes between cooling and heating envelopes.
            return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, eCalcWhere.Cooling, useAs);
        }

        /// <summary>
        /// Returns entry type from the generic diagram for the unit's size and model, with both
        /// remaining selectors "0"; GetUnitData uses entry 0 for ESEER. An index beyond the array's
        /// length throws IndexOutOfRangeException.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            double[] eers = LoadGenericDiagram(unitCode, unitConfig.GetKey("size")
               , unitConfig.GetKey("model")
               , "0"
                , "0");
            return eers[type];
        }

      #endregion
    }
}
