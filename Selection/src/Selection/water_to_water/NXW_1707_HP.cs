/*
 * Rates one water-to-water reversible unit from a commercial code. Init (either overload) must run
 * first: it sets unitConfig and calls Setup, which fixes the default and allowed water
 * temperatures and the two thermostatic valves. GetUnitData reads configuration keys, loads unit
 * data and pumps into the shared DS, and caches the result under oldComCode. It then runs cooling,
 * heating and optional recovery through WaterToWater, followed by part-load, energy-analysis and
 * IPLV routines. loadEnvelopes shapes envelopes by the valve chosen by the "application" key and
 * may raise showValveChange, which GetNotes reads to add a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using zentaVio;
using PageDocument;
using static zentaVio.Generic;
using static PageDocument.Document;

namespace Selection.water_to_water
{
    internal class NXW_1707_HP : _Base
    {
        /// <summary>
        /// Voltage used for pump lookup and passed to WaterToWater with nominalVolt; both are set
        /// from the "power_supply" key in GetUnitData.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        /// <summary>
        /// Checking when the engine binds to matches, Selection otherwise.
        /// </summary>
        eSelectionType selType;
        /// <summary>
        /// Builds a private ConfigEngine from the unit code. isEngineLinked is false, so later
        /// calls write their commercial code into this engine before reading keys.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            //=== this function is called from NEW SELECTION PANELS directly (not from NXW)
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // The engine binds to matches only in Checking mode, the same rule the engine overload
            // reads back in reverse.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Uses an engine owned by the caller. isEngineLinked is true, so no other method here
        /// overwrites that engine's CommercialCode.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            //=== this function is called from NXW panel
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches) ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Commercial code whose data currently sit in DS. It is empty when nothing valid is
        /// cached.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Called by both Init overloads. It replaces part_load, sets every temperature limit and
        /// default, marks the unit as gas-reversible cooling and heating, and appends the two
        /// valves.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            // Geo-side cooling limits: outlet 25 to 55 (default 35), thermal step 2 to 20 (default
            // 5).
            COOLING_GEO_WATER_OUT_MIN = 25; COOLING_GEO_WATER_OUT_MAX = 55; COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 2; COOLING_GEO_WATER_DT_MAX = 20; COOLING_GEO_WATER_DT = 5;

            COOLING_USR_WATER_OUT_MIN = -10; COOLING_USR_WATER_OUT_MAX = 18; COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3; COOLING_USR_WATER_DT_MAX = 10; COOLING_USR_WATER_DT = 5;

            // Heating reuses the cooling ranges crosswise. The geo side in heating takes the
            // user-side cooling range (-10 to 18, step 3 to 10), and the user side in heating
            // takes the geo-side cooling range (25 to 55, step 2 to 20). Only the defaults differ.
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN; HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX; HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN; HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX; HEATING_GEO_WATER_DT = 3;

            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN; HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX; HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN; HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX; HEATING_USR_WATER_DT = 5;

            // Recovery limits: outlet 40 to 60 (default 45), step 3 to 15 (default 5).
            RECOVERY_WATER_OUT_MIN = 40; RECOVERY_WATER_OUT_MAX = 60; RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3; RECOVERY_WATER_DT_MAX = 15; RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Families.WaterCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;

            showValveChange = false;
            // tValves.Find with the "application" key picks one of these. Its Slicers give the
            // lower outlet limit in the Update methods and the split points in loadEnvelopes.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
        }
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Has two paths. When the commercial code matches oldComCode, the cached DS is reused and
        /// only recalculated. Otherwise configuration, unit values and pumps are reloaded into DS
        /// before calculating. On success unitDS is replaced by DS, and the return value is true
        /// only when DS holds no error messages.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // A private engine is refreshed even on a cache hit, because other methods may
                // have moved it to another code in the meantime.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                //=== if called again by the same commercial code, do not reload data from db but...
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Here any message at all stops the call with false. The check at the end of
                    // the method fails only on errors.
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
                // Cleared before loading, so a return false below leaves no stale match and the
                // next call reloads.
                oldComCode = string.Empty;

                if (!isEngineLinked) { unitConfig.CommercialCode = DS.CommercialCode; }

                DS.UnitSize = unitConfig.GetKey("size");
                // A code the engine cannot parse stops loading before DS is cleared.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) { return false; }

                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // Example: "5" gives unitVolt 500 with nominalVolt 400, "4" gives 230 for both,
                // and any other value gives 400 for both.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "4": unitVolt = 230; nominalVolt = 230; break;
                    case "5": unitVolt = 500; nominalVolt = 400; break;
                    default: unitVolt = 400; nominalVolt = 400; break;
                }

                // With heat recovery set to "°", an empty version string is passed for recovery.
                // The last version string combines the version and both pump keys. A failed load
                // returns false with DS already cleared.
                if (!DS.LoadValues(
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    unitConfig.IsValue("heat_recovery", "°") ? string.Empty : BuildDbVersion(new[] { unitConfig.GetKey("heat_recovery") }),
                    unitConfig.GetKey("heat_recovery"),
                    string.Empty,
                    string.Empty,
                    unitConfig.GetKey("version"),
                    BuildDbVersion(new[] { unitConfig.GetKey("version"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo") }), string.Empty
                    )) { return false; }

                // Stores element 0 of the generic diagram for this size.
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // Runs after LoadValues because it adds pump currents to the FLA and LRA values
                // loaded there.
                loadPlumbingData();
                // Gives "WaterFrames_Small.jpg", or "WaterFrames_Small_SP.jpg" when the technical
                // space is not empty.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg", (DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP");
                // Set only after every load step succeeded, so a later call with the same code
                // takes the cached path.
                oldComCode = unitDS.CommercialCode;
            }

            // With CalculateToo false on a fresh load, DS holds loaded data but no new results.
            if (CalculateToo) { calcWorkingModes(); }

            unitDS = DS;
            return (!DS.Messages.HasErrors());
        }
        /// <summary>
        /// Ignores mode. Key one is the "model" key and key two is always empty. For a private
        /// engine it first switches the engine to commercialCode, which changes what later GetKey
        /// calls return. A parsing error yields two empty strings.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Both are null until an Init overload has run.
            if (unitCode == null || unitConfig == null) { return Tuple.Create(string.Empty, string.Empty); }

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) { return Tuple.Create(string.Empty, string.Empty); }
            }

            string key1 = unitConfig.GetKey("model");
            string key2 = string.Empty;
            return Tuple.Create(key1, key2);
        }
        /// <summary>
        /// Expects ctrls[0] to be the cooling user outlet and ctrls[1] the heating geo outlet. A
        /// shorter list throws.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercial_code; }

            UpdateCoolUsrTwout(ctrls[0]);
            UpdateHeatGeoTwout(ctrls[1]);
        }
        /// <summary>
        /// parameters[0] is the outlet temperature used for valve logic. When a linked engine holds
        /// another code, the base method is used and the parameters are not read.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }

            if (unitConfig.CommercialCode == commercialCode) { return loadEnvelopes(mode, parameters[0]); }
            else { return base.GetEnvelopes(commercialCode, mode); }
        }
        /// <summary>
        /// The maxLength limit is multiplied by 1000 on metric systems and by 304.8 otherwise, then
        /// compared with the dimension C. Example: maxLength 3 gives a limit of 3000 metric or
        /// 914.4 imperial. A zero C is reported as not too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int length = DS.GeneralData.Dimensions.C;
            if (length == 0) { return false; }

            if (MySession.Current.AppSystem.IsMetricLength())
            {
                return length > maxLength * 1000;
            }
            else
            {
                return length > maxLength * 304.8;
            }
        }
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has filled DS and an Init has set the engine.
            if (DS == null || unitConfig == null) { return null; }

            // The pump option keys are passed only when the pump is not "°". The zero arguments
            // are fixed for both exchangers.
            return GetTechnicalDocument(
                language,
                unitConfig,
                "model",
                false,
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
                mSystem_converter
                );
        }
        /// <summary>
        /// Returns an empty list before DS exists. The valve alert appears only for warning-only
        /// requests after the last envelope load set showValveChange.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var list = new List<baseElement>();
            if (DS == null) { return list; }

            if (warningOnly == true && showValveChange)
            {
                list.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
            }
            return list;
        }
        #region private
        /// <summary>
        /// Clamps the cooling user outlet control. The value is rounded to five decimals before the
        /// range check. With application "°", the lower limit rises to that valve's Slicers[0]. A
        /// value outside the range is reset to the default, and the control's bounds are updated.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double valve_min = COOLING_USR_WATER_OUT_MIN, valve_max = COOLING_USR_WATER_OUT_MAX, valve_std = COOLING_USR_WATER_OUT;
            double val = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "°"))
            {
                valve_min = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            }
            if (val < valve_min | val > valve_max) { tbox.value = valve_std; }
            tbox.minimum_value = valve_min;
            tbox.maximum_value = valve_max;
        }
        /// <summary>
        /// Same rule as UpdateCoolUsrTwout, applied to the heating geo outlet with heating geo
        /// limits.
        /// </summary>
        private void UpdateHeatGeoTwout(control_item tbox)
        {
            double valve_min = HEATING_GEO_WATER_OUT_MIN, valve_max = HEATING_GEO_WATER_OUT_MAX, valve_std = HEATING_GEO_WATER_OUT;
            double val = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "°"))
            {
                valve_min = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            }
            if (val < valve_min | val > valve_max) { tbox.value = valve_std; }
            tbox.minimum_value = valve_min;
            tbox.maximum_value = valve_max;
        }
        private void calcWorkingModes()
        {
            WaterToWater.UnitInfo coolingInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo heatingInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo recoveryInfo = new WaterToWater.UnitInfo();
            // Load factor passed unchanged to every energy-analysis and part-load call.
            double partLoad_Load = 1;

            // Reset before loadEnvelopes, which may set it again for this calculation.
            showValveChange = false;

            #region === COOLING MUST EXIST ====================================================================
            coolingInfo.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            coolingInfo.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            coolingInfo.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            coolingInfo.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            // Cooling uses Kcoefficient on both exchangers and heating uses Kcoefficient2. Flow
            // limits are shared by both modes.
            coolingInfo.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            coolingInfo.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            coolingInfo.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            coolingInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            coolingInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            coolingInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            coolingInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            coolingInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            coolingInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            coolingInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            coolingInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            coolingInfo.Capacity = DS.GeneralData.Cooling.Capacity;
            coolingInfo.Power = DS.GeneralData.Cooling.Power;
            coolingInfo.Current = DS.GeneralData.Cooling.Current;
            coolingInfo.hasReversedPolinomial = false;
            // The cooling envelope is checked against the inner outlet, while the heating one
            // (below) uses the outer outlet. These are the sides whose range reaches down to -10.
            coolingInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);
            #endregion
            #region === HEATING MUST EXIST ====================================================================
            heatingInfo.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            heatingInfo.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            heatingInfo.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            heatingInfo.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            heatingInfo.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient2;
            heatingInfo.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            heatingInfo.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            heatingInfo.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            heatingInfo.inner_exchanger.DT = HEATING_USR_WATER_DT;
            heatingInfo.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            heatingInfo.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            heatingInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient2;
            heatingInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            heatingInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            heatingInfo.Capacity = DS.GeneralData.Heating.Capacity;
            heatingInfo.Power = DS.GeneralData.Heating.Power;
            heatingInfo.Current = DS.GeneralData.Heating.Current;
            heatingInfo.hasReversedPolinomial = false;
            heatingInfo.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            heatingInfo.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            heatingInfo.envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.OuterExchanger.OutletTemperature);
            #endregion
            #region === RECOVERY CAN EXISTS ====================================================================
            // Recovery fills only the inner exchanger and the capacity polynomial. Otherwise
            // recoveryInfo stays at its defaults.
            if (DS.Results.Recovery.ToDo)
            {
                recoveryInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                recoveryInfo.Power = -1;
                recoveryInfo.Capacity = DS.GeneralData.Recovery.Capacity;
                recoveryInfo.hasReversedPolinomial = false;
                recoveryInfo.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryInfo.inner_exchanger.DT = RECOVERY_WATER_DT;
                recoveryInfo.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryInfo.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryInfo.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryInfo.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryInfo.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }
            #endregion

            WaterToWater unit = new WaterToWater(coolingInfo, null, heatingInfo, recoveryInfo, null, nominalVolt, unitVolt, DS.CalculationRule);
            unit.SkipStatusOnErrors = SkipStatusOnErrors;
            unit.Run(DS);
            // Messages are merged before the early return, so NONE mode still reports calculation
            // errors.
            DS.Messages.AddRange(unit.Messages);
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.NONE) { return; }

            #region === ENERGY ANALYSIS IN MIDDLE CONDITION
            // Both calls return the same keys, since PolynomialSearchKeys ignores the mode.
            var coolingKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var heatingKeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            string key1 = coolingKeys.Item1;
            string key2 = coolingKeys.Item2;
            string key3 = heatingKeys.Item1;
            string key4 = heatingKeys.Item2;

            // Energy analysis runs only for a successful mode whose keys have part-load data.
            if (DS.Results.Cooling.Status &&
                partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), key1, key2, partLoad.OperatingMode.Cooling))
            {
                unit.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, key1, key2,
                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, partLoad_Load);
            }
            if (DS.Results.Heating.Status &&
                partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), key3, key4, partLoad.OperatingMode.Heating))
            {
                unit.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, key3, key4,
                    HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, partLoad_Load);
            }
            #endregion
            #region === FULL LOAD POINT DATA UPDATE ====================================================================
            // Row 0 is seeded with the full-load water conditions before part_load.Calculate fills
            // the list.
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

                bool lowTemp;
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), key1, key2, DS.Results.Cooling.PartLoadData,
                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out lowTemp,
                    DS.GeneralData.OuterExchanger.Kcoefficient,
                    DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    partLoad_Load,
                    DS.Results.Cooling.OuterPumps.DeepCopy(),
                    DS.Results.Cooling.InnerPumps.DeepCopy(),
                    false, partLoad.OperatingMode.Cooling,
                    DS.CalculationRule);
                // When row 0 is the 100 % point, its capacity, power and EER are overwritten with
                // the main results, so the table matches the rating.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }
                // lowTemp is set by part_load.Calculate and becomes a cooling message.
                if (lowTemp)
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.PartLoadLowTemperature_Condenser });
                }
            }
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

                bool lowTemp;
                // Same steps as cooling, but with Kcoefficient2 values and heating limits.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), key3, key4, DS.Results.Heating.PartLoadData,
                    DS.GeneralData.Heating.Capacity, DS.GeneralData.Heating.Power,
                    HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN, out lowTemp,
                    DS.GeneralData.OuterExchanger.Kcoefficient2, DS.GeneralData.InnerExchanger.Kcoefficient2,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion, partLoad_Load,
                    DS.Results.Heating.OuterPumps.DeepCopy(),
                    DS.Results.Heating.InnerPumps.DeepCopy(),
                    false, partLoad.OperatingMode.Heating,
                    DS.CalculationRule);
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }
                if (lowTemp)
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.PartLoadLowTemperature_Condenser });
                }
            }
            #endregion
            #region === IPLV CALCULATION ====================================================================
            // IPLV is computed for cooling only, whether or not cooling succeeded.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), key1, key2,
                DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                DS.GeneralData.OuterExchanger.Kcoefficient,
                DS.GeneralData.InnerExchanger.Kcoefficient,
                DS.GeneralData.CoolingCircuit.ThermalDispersion,
                DS.Results.Cooling.OuterPumps.DeepCopy(),
                DS.Results.Cooling.InnerPumps.DeepCopy(),
                false, AHRI_RULE_FOR_50HZ);
            #endregion
        }
        /// <summary>
        /// Chooses the curve set point from the outer exchanger temperatures of the matching mode.
        /// Recovery uses the cooling ones, and any other type passes NaN. The polynomial is then
        /// loaded for this size and model key.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double curve_setpoint;
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.PartialRecoveryCapacity:
                    curve_setpoint = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature,
                        DS.Results.Cooling.OuterExchanger.OutletTemperature,
                        COOLING_GEO_WATER_DT,
                        DS.Results.Cooling.OuterExchanger.ThermalStep,
                        OperatingMode.Cooling);
                    break;
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    curve_setpoint = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                        DS.Results.Heating.OuterExchanger.OutletTemperature,
                        HEATING_GEO_WATER_DT,
                        DS.Results.Heating.OuterExchanger.ThermalStep,
                        OperatingMode.Heating);
                    break;
                default:
                    curve_setpoint = double.NaN;
                    break;
            }

            // Keys are requested in cooling mode for every polynomial type.
            var key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2, unitType, 0, curve_setpoint);
        }
        /// <summary>
        /// Does nothing when both pump options are "°". Otherwise it loads inner (pump_user) and
        /// outer (pump_geo) pump lists, copies them to heating, and adds each cooling pump's
        /// maximum input current to FLA and LRA.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°")) { return; }

            DS.Results.Cooling.InnerPumps = LoadPumpList("NXW", unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Cooling.OuterPumps = LoadPumpList("NXW", unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_geo"), unitVolt);

            // Deep copies keep heating pump changes from altering the cooling lists.
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            foreach (pumpData pump in DS.Results.Cooling.InnerPumps)
            {
                // Only non-zero values grow, so a zero FLA or LRA stays zero. Example: FLA 40 with
                // two pumps of 2.5 becomes 45. Heating copies are not summed, so each pump is
                // counted once.
                if (DS.GeneralData.Electrics.FLA > 0) { DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent; }
                if (DS.GeneralData.Electrics.LRA > 0) { DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent; }
            }
            foreach (pumpData pump in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0) { DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent; }
                if (DS.GeneralData.Electrics.LRA > 0) { DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent; }
            }
            if (!DS.Results.hasPumps())
            {
                // Marked not clearable, so a pump mismatch persists through message clearing.
                DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }
        /// <summary>
        /// Loads the envelopes for this size, then adjusts them by the selected valve. Without DS
        /// and with valve "X" and one envelope, a dashed, unfilled copy tagged "ask" is added. With
        /// DS and valve "X", an outlet below Slicers[0] dashes every envelope and flags
        /// showValveChange. Every other case splits each envelope at the valve's EnvelopeIndex.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere useAs, double outletTemperature)
        {
            List<Envelope> list = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, eCalcWhere.Cooling, useAs);

            #region ADJUST ENVELOPE ON _X_ LOGIC
            ThermostaticValve tValue = tValves.Find(unitConfig.GetKey("application"));

            // DS is null when GetEnvelopes is called before GetUnitData. The copy is split at
            // slicer index 0 and the original at index 1.
            if (tValue.Name == "X" && DS == null && list.Count == 1)
            {
                //=== SHOW OPTIONS IN CALCULATED ENVELOPE
                list.Insert(0, list[0].DeepCopy());
                list[0].SplitFromXvalue(tValue.Slicers, 0);
                list[1].SplitFromXvalue(tValue.Slicers, 1);
                list[0].BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                list[0].Fill = false;
                list[0].LocalizationTag = "ask";
            }
            else if (tValue.Name == "X" && DS != null)
            {
                // The check applies only when the mode being loaded is also to be calculated.
                if (outletTemperature < tValue.Slicers[0] &&
                    ((useAs == eCalcWhere.Cooling && DS.Results.Cooling.ToDo) || (useAs == eCalcWhere.Heating && DS.Results.Heating.ToDo)))
                {
                    //=== OUT OF LIMIT --> H from X to 3
                    foreach (Envelope envelope in list)
                    {
                        envelope.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                        envelope.Fill = false;
                        // Set once per envelope, but a single envelope is enough to trigger the
                        // alert in GetNotes.
                        showValveChange = true;
                    }
                }
                else
                {
                    //=== FREE RANGE or WORK 2
                    foreach (Envelope envelope in list)
                    {
                        envelope.SplitFromXvalue(tValue.Slicers, tValue.EnvelopeIndex);
                    }
                }
            }
            else
            {
                foreach (Envelope envelope in list)
                {
                    envelope.SplitFromXvalue(tValue.Slicers, tValue.EnvelopeIndex);
                }
            }
            #endregion

            return list;
        }
        /// <summary>
        /// Written by calcWorkingModes and loadEnvelopes, read by GetNotes.
        /// </summary>
        private bool showValveChange;
        /// <summary>
        /// Returns element type of the generic diagram for this size. GetUnitData uses element 0.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0")[type];
        }
        #endregion
    }
}
