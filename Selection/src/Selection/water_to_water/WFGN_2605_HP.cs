/*
 * Selects and checks a heating-only water-to-water unit by decoding a commercial code through a
 * configuration engine, loading the unit's data set and running the heating calculation, with an
 * optional part-load analysis. One of the two Init overloads must run first; both end in Setup,
 * which fixes the default and limit temperatures of the outer (HEATING_GEO_*) and inner
 * (HEATING_USR_*) water circuits that input checks and calculations later read. GetUnitData keeps
 * the loaded data set in DS, keyed by oldComCode, and reloads it only when the commercial code
 * changes. calcWorkingModes then feeds exchanger data, polynomials and envelopes to a WaterToWater
 * engine and turns some of its flow messages into warnings. When the engine is not linked, each
 * method that takes a commercial code writes it into the shared unitConfig before reading keys.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selection.water_to_water
{
    class WFGN_2605_HP : _Base
    {
        /// <summary>
        /// Commercial code of the data set held in DS; while it is empty, the next GetUnitData call
        /// reloads whatever code it is given.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both are reset to 400 on every reload and passed to the WaterToWater engine as nominal
        /// and unit voltage.
        /// </summary>
        private int unitVolt, nominalVolt;
        /// <summary>
        /// In Checking mode UpdateEvaporatorTwout and UpdateCondenserTwout take their limits from
        /// the heating envelopes instead of the Setup defaults.
        /// </summary>
        private Generic.eSelectionType selType;

        /// <summary>
        /// Builds a private ConfigEngine from the unit code. isEngineLinked stays false, so later
        /// calls set its CommercialCode themselves.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", string.Empty);
            selType = sel_type;

            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // Only Checking binds the engine to matches, and the other Init overload reads this
            // flag back to recover the selection type.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Reuses an engine owned elsewhere. isEngineLinked is true, so later calls leave its
        /// CommercialCode alone and read whatever code it already holds.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", string.Empty);
            // The selection type is derived from the engine: BindToMatches true gives Checking,
            // false gives Selecting.
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selecting;
            unitConfig = engine;

            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // Setup runs on every Init, so each re-initialisation starts with a new part-load
            // calculator.
            part_load = new partLoad();

            // Outer circuit: outlet default 7 within 0..40 and DT default 3 within 3..20.
            // calcWorkingModes and UpdateEvaporatorTwout read these values.
            HEATING_GEO_WATER_OUT_MIN = 0;
            HEATING_GEO_WATER_OUT_MAX = 40;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = 3;
            HEATING_GEO_WATER_DT_MAX = 20;
            HEATING_GEO_WATER_DT = 3;

            // Inner circuit: outlet default 45 within 30..85 and DT default 5 within 2..30.
            // calcWorkingModes and UpdateCondenserTwout read these values.
            HEATING_USR_WATER_OUT_MIN = 30;
            HEATING_USR_WATER_OUT_MAX = 85;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = 2;
            HEATING_USR_WATER_DT_MAX = 30;
            HEATING_USR_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.HeatingOnly;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Returns false when the code fails to parse, when loading fails, when a recalculation on
        /// a cached code leaves messages, or when the final messages contain errors. On success
        /// unitDS receives the calculated data set.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the cached one: the cached data is reused and only the calculation runs
            // again.
            if (oldComCode == unitDS.CommercialCode)
            {
                // A private engine may have been pointed at another code by an earlier call, so it
                // is brought back to this one.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                // il DS salvato è quello di questo codice macchina:
                // olny calculate and eventually update messages
                if (CalculateToo)
                {
                    // PRIMA di calcolare salvo le pompe la allineo col DS corrente, per non farle sovrascrivere!!
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);

                    // DS potrebbe essere "vuoto" (messages>1) in caso di codice incompleto!
                    if (DS.Messages.Count > 0)
                    {
                        // Messages left in DS here stop the call before calcWorkingModes runs, and
                        // the caller gets them back through unitDS.
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // il DS salvato non è quello di questo codice macchina:
                // re-Populate DS e calculate
                DS = unitDS;
                // The code is stored only after a successful load, so a later call with the same
                // code loads again if the load below fails.
                oldComCode = string.Empty;

                // A linked engine keeps its own code, so DS is loaded from whatever code that
                // engine holds.
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;
                DS.UnitSize = unitConfig.GetKey("size");

                // A parse error returns before ClearData, and oldComCode is still empty, so the
                // next call tries this code again.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return false;

                // Clears old values before the rates and database values for the new code are
                // written.
                DS.ClearData();

                // resetto il DB delle tariffe in base all'unità selezionata
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // Both voltages are set to the same value, 400, on every reload.
                nominalVolt = 400;
                unitVolt = 400;

                // The database versions combine the application or setup key with the refrigerant
                // key. A failed load returns false and leaves oldComCode empty.
                if (!DS.LoadValues(
                    string.Empty //PDF sheet code
                    , unitConfig.GetKey("application")
                    , unitConfig.GetKey("condenser")
                    , unitConfig.IsValue("heat_recovery", "°") ? string.Empty : string.Empty
                    , unitConfig.GetKey("heat_recovery")
                    , Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("refrigerant"))
                    , string.Empty //gasket
                    , Generic.BuildDbVersion(unitConfig.GetKey("setup"), unitConfig.GetKey("refrigerant"))
                    , unitConfig.GetKey("setup")
                    , string.Empty //Erp SPL
                    , true))
                    return false;

                // The drawing name gets the "_SP" suffix only when the technical space dimensions
                // are not empty.
                DS.GeneralData.Dimensions.DrawingName = $"WF_Small{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? string.Empty : "_SP")}.jpg";
                oldComCode = unitDS.CommercialCode;
            }

            // With CalculateToo false, a freshly loaded DS is returned without results.
            if (CalculateToo)
                calcWorkingModes();

            // The caller receives DS, and success means only that no message is an error; warnings
            // are allowed.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// The mode argument does not change the result: the first item is the "model" key and the
        /// second is always empty.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Before Init has run, an empty pair is returned instead of reading a missing engine.
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty); //Bug UC0246

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                // On an unparsable code both keys come back empty, so polynomial and part-load
                // lookups get empty keys.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            var key = unitConfig.GetKey("model");

            var kOption = string.Empty;
            return Tuple.Create(key, kOption);
        }

        /// <summary>
        /// ctrls must hold at least four items: indices 0 and 1 are the evaporator inlet and outlet
        /// boxes, and 2 and 3 are the condenser inlet and outlet boxes.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateEvaporatorTwout(ctrls[0], ctrls[1]);
            UpdateCondenserTwout(ctrls[2], ctrls[3]);
        }

        /// <summary>
        /// With a private engine the code is always set first, so its own envelopes are used. A
        /// linked engine holding a different code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;
            return unitConfig.CommercialCode == commercialCode ? loadEnvelopes(mode) : base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns false when the data set has no C dimension (zero).
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            var length = DS.GeneralData.Dimensions.C;
            if (length == 0) return false;

            var metric = MySession.Current.AppSystem.IsMetricLength();
            // maxLength is scaled by 1000 (metric) or 304.8 per unit before the comparison, so
            // maxLength 12 gives a limit of 12000 metric or 3657.6 otherwise.
            return length > (maxLength * (metric ? 1000 : 304.8));
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until Init and GetUnitData have supplied a config and a data set.
            if (DS == null || unitConfig == null) return null;

            return Generic.GetTechnicalDocument(language
                    , unitConfig
                    , "model"
                    , false
                    , 0
                    , double.NaN
                    , double.NaN
                    , double.NaN
                    , double.NaN
                    , DS.Results.Heating.Capacity
                    , DS.Results.Heating.OuterExchanger.InletTemperature 
                    , DS.Results.Heating.OuterExchanger.OutletTemperature 
                    , DS.Results.Heating.InnerExchanger.InletTemperature 
                    , DS.Results.Heating.InnerExchanger.OutletTemperature  
                    , DS.GeneralData.CoolingCircuit.CircuitNumber
                    , DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.OuterExchanger.Connections()
                    , DS.GeneralData.InnerExchanger.Connections()
                    , mSystem_converter);
        }

        /// <summary>
        /// Checks the outer-circuit outlet box against its limits, resets it to the default if it
        /// is out of range, and sets the min/max bounds on both boxes.
        /// </summary>
        private void UpdateEvaporatorTwout(control_item tbox_win, control_item tbox_wout)
        {
            double twlin_low_limit = HEATING_GEO_WATER_OUT_MIN, twlin_high_limit = HEATING_GEO_WATER_OUT_MAX, default_twlin = HEATING_GEO_WATER_OUT;

            // Rounding to five decimals stops floating-point noise from a typed value from pushing
            // it just past a limit.
            var twlin_to_check = Math.Round(tbox_wout.value, 5);

            // if the "Checking" mode go to read the "Heating" mode envelope and correct the temperature limits.
            // else the "Selection" mode do not change the temperature limits (used default)
            if (selType == Generic.eSelectionType.Checking)
            {
                var env_wtr = loadEnvelopes(Generic.eCalcWhere.Heating);
                // The lower limit is the lowest minimum and the upper limit the highest maximum of
                // all envelopes.
                twlin_low_limit = env_wtr.Min(envelope => envelope.MinX());
                twlin_high_limit = env_wtr.Max(envelope => envelope.MaxX());
                // The default is clamped into the envelope range; for example, with an envelope
                // range of 10..30 the default 7 becomes 10.
                if (default_twlin < twlin_low_limit) default_twlin = twlin_low_limit;
                if (default_twlin > twlin_high_limit) default_twlin = twlin_high_limit;
            }

            // if the value to check is wrong change it to the default
            if (twlin_to_check < twlin_low_limit | twlin_to_check > twlin_high_limit)
            {
                // Keeps the inlet-minus-outlet step. For example, with inlet 55 and outlet 50
                // (above 40) the delta is 5, so the outlet becomes 7 and the inlet 12.
                var delta = Math.Round((tbox_win.value - tbox_wout.value), 2);  // calculate the DT to preserve and change it after the outlet value
                tbox_wout.value = default_twlin;
                tbox_win.value = default_twlin + delta;
            }

            tbox_wout.minimum_value = twlin_low_limit;
            tbox_wout.maximum_value = twlin_high_limit;
            // The inlet may go above the outlet maximum by up to the largest outer DT, for example
            // 40 + 20 = 60.
            tbox_win.maximum_value = twlin_high_limit + HEATING_GEO_WATER_DT_MAX;
        }

        /// <summary>
        /// Same check as UpdateEvaporatorTwout for the inner circuit, except that the inlet lies
        /// below the outlet and in Checking mode only the upper limit comes from the envelopes.
        /// </summary>
        private void UpdateCondenserTwout(control_item tbox_win, control_item tbox_wout)
        {
            double twlin_low_limit = HEATING_USR_WATER_OUT_MIN, twlin_high_limit = HEATING_USR_WATER_OUT_MAX, default_twlin = HEATING_USR_WATER_OUT;

            var twlin_to_check = Math.Round(tbox_wout.value, 5);

            // if the "Checking" mode go to read the "Heating" mode envelope and correct the temperature limits.
            // else the "Selection" mode do not change the temperature limits (used default)
            if (selType == Generic.eSelectionType.Checking)
            {
                var env_wtr = loadEnvelopes(Generic.eCalcWhere.Heating);
                // Uses the envelopes' largest Y; the lower limit stays at the Setup value of 30.
                twlin_high_limit = env_wtr.Max(envelope => envelope.MaxY());
                if (default_twlin > twlin_high_limit) default_twlin = twlin_high_limit;
            }
            // if the value to check is wrong change it to the default
            if (twlin_to_check < twlin_low_limit | twlin_to_check > twlin_high_limit)
            {
                // Keeps the outlet-minus-inlet step. For example, outlet 90 (above 85) and inlet
                // 85 give a delta of 5, so the outlet becomes 45 and the inlet 40.
                var delta = Math.Round((tbox_wout.value - tbox_win.value), 2);  // calculate the DT to preserve and change it after the outlet value
                tbox_wout.value = default_twlin;
                tbox_win.value = default_twlin - delta;
            }

            tbox_wout.minimum_value = twlin_low_limit;
            tbox_wout.maximum_value = twlin_high_limit;
            // The inlet must stay at least the minimum inner DT below the outlet maximum, for
            // example 85 - 2 = 83.
            tbox_win.maximum_value = twlin_high_limit - HEATING_USR_WATER_DT_MIN;
        }

        /// <summary>
        /// Needs DS to be loaded by GetUnitData. It runs the full-load heating calculation, adjusts
        /// the messages and then, outside Fast mode, the part-load analysis.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater.UnitInfo unitInfo = new WaterToWater.UnitInfo();

            unitInfo.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            unitInfo.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            unitInfo.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            unitInfo.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            unitInfo.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            unitInfo.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            unitInfo.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            unitInfo.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            unitInfo.inner_exchanger.DT = HEATING_USR_WATER_DT;
            unitInfo.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            unitInfo.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            unitInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            unitInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            unitInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // The nominal values from the unit data are the reference that the engine's
            // polynomials are applied to.
            unitInfo.Capacity = DS.GeneralData.Heating.Capacity;
            unitInfo.Power = DS.GeneralData.Heating.Power;
            unitInfo.Current = DS.GeneralData.Heating.Current;

            // These polynomials read the heating results already in DS to choose their
            // temperature, so they are taken from DS as it stands before engine.Run.
            unitInfo.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            unitInfo.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            unitInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

            var engine = new WaterToWater(null, null, unitInfo, null, null, nominalVolt, unitVolt, DS.CalculationRule); 
            engine.GasType = DS.GeneralData.CoolingCircuit.GasType;
            engine.SkipStatusOnErrors = SkipStatusOnErrors;
            engine.Run(DS);

            // Engine messages are added after any messages already in DS; none are replaced.
            DS.Messages.AddRange(engine.Messages);

            if (DS.Messages.Count() > 0)
            {
                // Only heating messages count, and only when heating is to be calculated. Each
                // outer flow limit is matched with the Condenser message and each inner flow limit
                // with the Evaporator message.
                foreach (var message in DS.Messages.ToList())
                {
                    if (!DS.Results.Heating.ToDo || message.where != Generic.eCalcWhere.Heating) continue;
                    
                    // A flow-limit message becomes a warning only if its limit is set (not NaN),
                    // the thermal step is between 3 and 10, and the flow is really outside the
                    // limit.
                    if (message.message == Generic.eCalcMessages.MinWaterFlow_Condenser && !double.IsNaN(DS.GeneralData.OuterExchanger.MinimumFlow) && DS.Results.Heating.OuterExchanger.ThermalStep >= 3 && DS.Results.Heating.OuterExchanger.ThermalStep <= 10 && DS.Results.Heating.OuterExchanger.Flow < DS.GeneralData.OuterExchanger.MinimumFlow)
                        DS.Messages.Find(m => m == message).IsWarning = true;

                    if (message.message == Generic.eCalcMessages.MaxWaterFlow_Condenser && !double.IsNaN(DS.GeneralData.OuterExchanger.MaximumFlow) && DS.Results.Heating.OuterExchanger.ThermalStep >= 3 && DS.Results.Heating.OuterExchanger.ThermalStep <= 10 && DS.Results.Heating.OuterExchanger.Flow > DS.GeneralData.OuterExchanger.MaximumFlow)
                        DS.Messages.Find(m => m == message).IsWarning = true;

                    if (message.message == Generic.eCalcMessages.MinWaterFlow_Evaporator && !double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow) && DS.Results.Heating.InnerExchanger.ThermalStep >= 3 && DS.Results.Heating.InnerExchanger.ThermalStep <= 10 && DS.Results.Heating.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow)
                        DS.Messages.Find(m => m == message).IsWarning = true;

                    if (message.message == Generic.eCalcMessages.MaxWaterFlow_Evaporator && !double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow) && DS.Results.Heating.InnerExchanger.ThermalStep >= 3 && DS.Results.Heating.InnerExchanger.ThermalStep <= 10 && DS.Results.Heating.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow)
                        DS.Messages.Find(m => m == message).IsWarning = true;

                    // Heating status is recomputed on each message that passes the filter: it is
                    // true only when no heating message is an error. If no message passes, the
                    // status keeps the engine's value.
                    DS.Results.Heating.Status = DS.Messages.Where(m => m.where == Generic.eCalcWhere.Heating && !m.IsWarning).Count() == 0;
                }   
            }

            // calcolo i carichi parziali
            // se "ToolsHandler.CalculationMode" è diverso da "Fast" (dalla barra sotto il disegno)
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Fast) return;

            // Partial loads are calculated only with a successful heating result and when partLoad
            // allows it for this unit, size and polynomial keys.
            var pKeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            if (DS.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), pKeys.Item1, pKeys.Item2, partLoad.OperatingMode.Heating))
                engine.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, pKeys.Item1, pKeys.Item2, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, 1, false);

            // Row 0 is filled with the full-load exchanger results before part_load.Calculate, so
            // it starts from the computed operating point.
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

                part_load.Calculate(unitCode, unitConfig.GetKey("size")
                    , pKeys.Item1, pKeys.Item2
                    , DS.Results.Heating.PartLoadData
                    , DS.GeneralData.Heating.Capacity                           // potenza partizializzata
                    , DS.GeneralData.Heating.Power                              // potenza partizializzata
                    , HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT                  // delta
                    , HEATING_USR_WATER_OUT_MIN                                 // valori minimali di termperatura
                    , out bool Twater_in_too_low
                    , DS.GeneralData.OuterExchanger.Kcoefficient                // k-factor in versione Part-load
                    , DS.GeneralData.InnerExchanger.Kcoefficient
                    , DS.GeneralData.CoolingCircuit.ThermalDispersion
                    , 1, null, null, false
                    , partLoad.OperatingMode.Heating
                    , DS.CalculationRule);

                // aggiorno i valori di capacità e potenza per il carico al 100%
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                // Twater_in_too_low comes from part_load.Calculate; when it is true, a heating
                // warning about low partial-load temperature is added.
                if (Twater_in_too_low)
                {
                    DS.Messages.Add(new Generic.CalculationMessage
                    {
                        where = Generic.eCalcWhere.Heating,
                        message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }
                // SwapExchangers is applied last, after every row has been filled and calculated.
                DS.Results.Heating.PartLoadData = DS.Results.Heating.PartLoadData.SwapExchangers();
            }
        }

        /// <summary>
        /// Both heating types use the same outlet temperature, from the current heating results and
        /// the outer DT. Any other type gets NaN as the temperature.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // The keys do not depend on the mode, so asking for Cooling gives the same model key
            // as Heating.
            var PolyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            double myTemp;

            switch (unitType)
            {
                case Generic.ePolyType.HeatingCapacity:
                    unitType = Generic.ePolyType.HeatingCapacity;
                    myTemp = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                case Generic.ePolyType.HeatingAbsorbed:
                    unitType = Generic.ePolyType.HeatingAbsorbed;
                    myTemp = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                default:
                    myTemp = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitSize: unitConfig.GetKey("size"), unitModel: PolyKeys.Item1, unitVersion: PolyKeys.Item2, unitType: unitType, step: 0, temperature: myTemp);
        }

        /// <summary>
        /// Takes size and application from the current commercial code, so unitConfig must already
        /// hold the right code.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
        }
    }
}
