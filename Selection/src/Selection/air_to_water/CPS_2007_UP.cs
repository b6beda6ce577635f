/*
 * Builds the selection data for one air-to-water unit with cooling, recovery and DHW booster
 * sections. Init binds a configuration engine to a unit code, Setup fixes design temperatures and
 * limits, and GetUnitData turns a commercial code into a filled sCapsule. For a new code,
 * GetUnitData parses it and loads base values, rates, extra pump parameters and pump lists into
 * the DS field, and oldComCode then marks DS as cached so later calls with that code skip the
 * loading. calcWorkingModes describes seven working modes from DS.GeneralData, polynomial
 * coefficients and styled envelopes, hands them to a Capsule that runs over DS, and appends the
 * Capsule's messages. Every other method reads unitCode and unitConfig, which only the two Init
 * overloads set here.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using System;
using System.Collections.Generic;
using static Aldenex.ChillerSelector.Calculator.Envelope;
using static zentaVio.Generic;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    /// <summary>
    /// Selection logic for one unit model, overriding _Base members with this model's fixed design
    /// temperatures and its own rules for pumps, weights, polynomials and envelopes.
    /// </summary>
    class CPS_2007_UP : _Base
    {
        /// <summary>
        /// Commercial code whose loaded data currently sits in DS; GetUnitData compares the
        /// incoming code with it to decide whether DS can be reused instead of reloaded.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Unit and nominal voltage; GetUnitData sets both to 400 on each fresh load, unitVolt goes
        /// to LoadPumpList, and both go to the Capsule constructor.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Selecting or Checking; the engine overload of Init derives it from BindToMatches, while
        /// the string overload receives it and sets BindToMatches from it.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Working unit data shared by the private methods: GetUnitData fills it, loadPlumbingData
        /// and calcWorkingModes read and write it, and it is handed back to the caller through the
        /// ref parameter.
        /// </summary>
        private sCapsule DS;
        /// <summary>
        /// Standby count for the cooling side: the whole cooling pump list when the plumbing option
        /// starts with "D", otherwise 0.
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// Standby count for the recovery side: the whole recovery pump list when the rec_plumbing
        /// option starts with "S", otherwise 0.
        /// </summary>
        private int rec_standby_pumps;
        /// <summary>
        /// Pspill and the two loop values come from the first three entries of the diagram read by
        /// loadExtraData, truncated to int, and go to the Capsule as TappingPump, LoopPump_Fmin and
        /// LoopPump_Fduty. They are loaded only for a new code, so cached calls reuse the values
        /// from the last fresh load.
        /// </summary>
        private int Pspill;
        private int Ploop_Fmin;
        private int Ploop_Fduty;

        /// <summary>
        /// Prepares the class for a unit code with an engine it creates itself; Setup then applies
        /// the model's fixed temperatures.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // The stripped code is used for the diagram, pump, polynomial and envelope lookups,
            // while the ConfigEngine receives unit_code unchanged.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // The engine binds to matches only in checking mode.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // false marks the engine as owned here, so GetUnitData, PolynomialSearchKeys and
            // GetEnvelopes assign its CommercialCode themselves before reading option keys.
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Prepares the class around an engine supplied by the caller; the selection type is
        /// inferred from the engine's BindToMatches flag.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selecting;
            unitConfig = engine;
            // true leaves the engine's CommercialCode to whoever passed it in; the methods below
            // read keys from it without reassigning the code.
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Sets the design points and allowed ranges, in °C, for each water circuit and for the
        /// air. GetUnitData derives reference inlet temperatures from them: cooling inlet 7 + 5 =
        /// 12, recovery inlet 45 − 5 = 40, booster inlet 55 − 10 = 45. calcWorkingModes copies the
        /// outlet and step values into every mode's exchangers. The BOOSTER_INTERNAL values are set
        /// here but are not read elsewhere in this class.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;
            RECOVERY_AIR_MIN = -15;
            RECOVERY_AIR_MAX = 42;
            RECOVERY_AIR = 7;
            RECOVERY_WATER_OUT_MIN = 30;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;
            BOOSTER_INTERNAL_WATER_OUT_MIN = 25;
            BOOSTER_INTERNAL_WATER_OUT_MAX = 55;
            BOOSTER_INTERNAL_WATER_OUT = 45;
            BOOSTER_INTERNAL_WATER_DT_MIN = 3;
            BOOSTER_INTERNAL_WATER_DT_MAX = 10;
            BOOSTER_INTERNAL_WATER_DT = 5;
            BOOSTER_WATER_OUT_MIN = 50;
            BOOSTER_WATER_OUT_MAX = 73;
            BOOSTER_WATER_OUT = 55;
            BOOSTER_WATER_DT_MIN = 3;
            BOOSTER_WATER_DT_MAX = 20;
            BOOSTER_WATER_DT = 10;

            // Declares the unit as air-condensed, cooling-and-heating and gas-reversible in
            // UnitInfo.
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;

            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Fills unitDS for its commercial code and, when CalculateToo is set, runs the
        /// working-mode calculation. A code equal to oldComCode reuses DS without reloading.
        /// Otherwise the code is parsed, DS is cleared and loaded, reference conditions, extra data
        /// and pumps are set, and pump weights are added. Returns false on a parse error, a failed
        /// LoadValues, or cached DS messages. Otherwise it returns true only when DS has no error
        /// messages after the calculation.
        /// </summary>
        public override bool GetUnitData(ref sCapsule unitDS, bool CalculateToo = true)
        {
            // Identifico il modello ottimizzando il caricamento dati.
            bool cached = oldComCode == unitDS.CommercialCode;
            // Cached path: only the engine's code is refreshed, because DS still holds the data
            // loaded for this code.
            if (cached)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // The cached DS is passed by ref to the caller capsule's
                    // ClearAndCopyDataButKeepingPumps before recalculating. Messages already in DS
                    // are handed back with false, without running the calculation.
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
                // Fresh path: DS takes the caller's capsule, and oldComCode is emptied first so
                // that an early return leaves no code marked as cached.
                DS = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;

                // Reading the size key is the first use of the new code, so a parse error is
                // caught here before DS is cleared.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                // ClearData runs after the parse check, so a code that fails to parse leaves the
                // capsule's previous data untouched.
                DS.ClearData();

                // Carico i rate
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // Both voltages are fixed at 400 for this model; loadPlumbingData and
                // calcWorkingModes both read them.
                unitVolt = 400;
                nominalVolt = 400;

                //electrics_group, fan_group, plumbing, rec_plumbing, sky_group, led_group, bms_g1, bms_g2, bms_g3, mp_pcb, vip_pcb
                if (!DS.LoadValues(string.Empty, unitConfig.GetKey("fan_group"), unitConfig.GetKey("plumbing"), unitConfig.GetKey("rec_plumbing"), "DHW", string.Empty, "DHW", string.Empty, string.Empty, string.Empty, string.Empty))
                    return false;

                // Store the code only after parsing and loading succeed, so a code that failed is
                // read again on the next call.
                oldComCode = unitDS.CommercialCode;

                // Reference conditions come from the Setup values: cooling 35 air, 12 in and 7
                // out; recovery 7 dry-bulb air, 40 in and 45 out; booster 45 in and 55 out.
                DS.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                DS.GeneralData.Cooling.referenceCoolingWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                DS.GeneralData.Cooling.referenceCoolingWaterTemperatureOUT = COOLING_WATER_OUT;
                DS.GeneralData.Recovery.referenceAirTemperatureDB = RECOVERY_AIR;
                // The wet-bulb reference is taken as one degree below dry-bulb, so 7 gives 6.
                DS.GeneralData.Recovery.referenceAirTemperatureWB = RECOVERY_AIR - 1;
                DS.GeneralData.Recovery.referenceRecoveryWaterTemperatureIN = RECOVERY_WATER_OUT - RECOVERY_WATER_DT;
                DS.GeneralData.Recovery.referenceRecoveryWaterTemperatureOUT = RECOVERY_WATER_OUT;
                DS.GeneralData.Booster.referenceBoosterWaterTemperatureIN = BOOSTER_WATER_OUT - BOOSTER_WATER_DT;
                DS.GeneralData.Booster.referenceBoosterWaterTemperatureOUT = BOOSTER_WATER_OUT;

                // Picks "CPS.jpg" when the technical space is empty and "CPS_SP.jpg" otherwise.
                DS.GeneralData.Dimensions.DrawingName = string.Format("CPS{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Both loaders run only for a new code. loadPlumbingData must come before the
                // weight loops below, which read its pump lists, and it also adds pump currents to
                // FLA and LRA once per load.
                loadExtraData();
                loadPlumbingData();

                // Coil options R and S zero both weights; a zero empty weight also skips the
                // pump-weight addition further down.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    DS.GeneralData.Weight_empty = 0;
                    DS.GeneralData.Weight_working = 0;
                }

                // Fan group J zeroes the weights in the same way; the same option makes
                // hasFanSpeedControl return true.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    DS.GeneralData.Weight_empty = 0;
                    DS.GeneralData.Weight_working = 0;
                }
            }

            // Calcolo
            if (CalculateToo)
                calcWorkingModes();

            // Aggiungo al peso lett. le pompe
            if (!cached && DS.GeneralData.Weight_empty > 0)
            {
                // Pump weights are added only on a fresh load, so repeated cached calls never add
                // them twice. Each weight is truncated to int before adding, so two 35.6 kg pumps
                // raise an empty weight of 1200 to 1270. The working weight grows only when it is
                // already nonzero.
                foreach (pumpData pump in DS.Results.WorkingModes.CoolingOnly.Cooling.Pumps)
                {
                    DS.GeneralData.Weight_empty += (int)pump.Weight;

                    if (DS.GeneralData.Weight_working > 0)
                        DS.GeneralData.Weight_working += (int)pump.Weight;
                }

                // Only the RecoveryOnly list is counted; its deep copies in the other modes
                // describe the same pumps and are not added again.
                foreach (pumpData pump in DS.Results.WorkingModes.RecoveryOnly.Recovery.Pumps)
                {
                    DS.GeneralData.Weight_empty += (int)pump.Weight;

                    if (DS.GeneralData.Weight_working > 0)
                        DS.GeneralData.Weight_working += (int)pump.Weight;
                }
            }

            // Restituisco il modello
            unitDS = DS;

            // Errors added by loadPlumbingData or by the Capsule during this call make the result
            // false.
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Part-load calculation is not offered for this model; false for every unit.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Gives the two polynomial lookup keys. An uninitialised instance, or a code that fails to
        /// parse in an owned engine, yields an empty pair. Any other input, in any mode, yields
        /// ("H", ""). For an owned engine it also points the engine at commercialCode as a side
        /// effect, which loadPolyData relies on by passing the engine's own code back in.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            // The keys are fixed, so neither the mode nor the commercial code changes which
            // polynomial family is read.
            string eer = "H";
            string hrec = string.Empty;

            return Tuple.Create(eer, hrec);
        }

        /// <summary>
        /// Returns the styled combined envelopes for the engine's current code: recovery plus DHW
        /// for MediumHeating, and cooling, recovery and DHW for any other mode. A linked engine
        /// holding a different code falls back to the base implementation, which receives no extra
        /// parameters.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // For an owned engine the code was just assigned; for a linked one this check sends
            // requests for any other code to the base class.
            if (unitConfig.CommercialCode == commercialCode)
            {
                if (mode == eCalcWhere.MediumHeating)
                    return loadEnvelopes("recovery+dhw");
                return loadEnvelopes("cooling+recovery+dhw");
            }
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Fan speed control exists only with fan group option J.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Builds one UnitInfo for each of the seven mode combinations from DS.GeneralData nominal
        /// values, the Setup temperatures, exchanger flows and K coefficients, polynomials and
        /// envelopes, then runs a Capsule over DS. It depends on GetUnitData having filled DS and
        /// the pump fields first, and every loadPolyData call reads temperatures from DS.Results as
        /// they stand before capsule.Run.
        /// </summary>
        private void calcWorkingModes()
        {
            Capsule.UnitInfo CoolingOnly = new Capsule.UnitInfo();
            Capsule.UnitInfo RecoveryOnly = new Capsule.UnitInfo();
            Capsule.UnitInfo BoosterOnly = new Capsule.UnitInfo();
            Capsule.UnitInfo CoolingAndRecovery = new Capsule.UnitInfo();
            Capsule.UnitInfo CoolingAndBooster = new Capsule.UnitInfo();
            Capsule.UnitInfo RecoveryAndBooster = new Capsule.UnitInfo();
            Capsule.UnitInfo CoolingAndRecoveryAndBooster = new Capsule.UnitInfo();

            // Raffreddamento
            CoolingOnly.CoolingCapacity = DS.GeneralData.Cooling.CoolingCapacity;
            // Cooling-only nominal values come from DS.GeneralData.Cooling; the exchanger takes
            // the Setup outlet temperature and step limits plus DS's flow range.
            CoolingOnly.CoolingPower = DS.GeneralData.Cooling.CoolingPower;
            CoolingOnly.Current = DS.GeneralData.Cooling.Current;

            CoolingOnly.air_exchanger.Temperature = COOLING_AIR;

            CoolingOnly.cooling_exchanger.WaterOut_temperature = COOLING_WATER_OUT;
            CoolingOnly.cooling_exchanger.WaterStep = COOLING_WATER_DT;
            CoolingOnly.cooling_exchanger.WaterStep_min = COOLING_WATER_DT_MIN;
            CoolingOnly.cooling_exchanger.WaterStep_max = COOLING_WATER_DT_MAX;
            // The cooling exchanger uses Kcoefficient, while every recovery and booster exchanger
            // below uses Kcoefficient2.
            CoolingOnly.cooling_exchanger.Kcoefficient = DS.GeneralData.CoolingExchanger.Kcoefficient;
            CoolingOnly.cooling_exchanger.Flow_min = DS.GeneralData.CoolingExchanger.MinimumFlow;
            CoolingOnly.cooling_exchanger.Flow_max = DS.GeneralData.CoolingExchanger.MaximumFlow;

            // For these two types loadPolyData evaluates the polynomial at the cooling-only air
            // dry temperature in DS.Results.
            CoolingOnly.coeff_cooling_capacity = loadPolyData(ePolyType.CoolingCapacity);
            CoolingOnly.coeff_cooling_power = loadPolyData(ePolyType.CoolingAbsorbed);

            // A single-mode lookup returns one envelope, styled by loadEnvelopes as the cooling
            // border.
            CoolingOnly.cooling_envelopes = loadEnvelopes("cooling");

            // Recupero
            RecoveryOnly.RecoveryCapacity = DS.GeneralData.Recovery.RecoveryCapacity;
            // Recovery-only mode mirrors the cooling block, with the recovery air temperature and
            // water settings.
            RecoveryOnly.RecoveryPower = DS.GeneralData.Recovery.RecoveryPower;
            RecoveryOnly.Current = DS.GeneralData.Recovery.Current;

            RecoveryOnly.air_exchanger.Temperature = RECOVERY_AIR;

            RecoveryOnly.recovery_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
            RecoveryOnly.recovery_exchanger.WaterStep = RECOVERY_WATER_DT;
            RecoveryOnly.recovery_exchanger.WaterStep_min = RECOVERY_WATER_DT_MIN;
            RecoveryOnly.recovery_exchanger.WaterStep_max = RECOVERY_WATER_DT_MAX;
            RecoveryOnly.recovery_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient2;
            RecoveryOnly.recovery_exchanger.Flow_min = DS.GeneralData.RecoveryExchanger.MinimumFlow;
            RecoveryOnly.recovery_exchanger.Flow_max = DS.GeneralData.RecoveryExchanger.MaximumFlow;

            RecoveryOnly.coeff_recovery_capacity = loadPolyData(ePolyType.CapsuleCapacity_Recovery);
            RecoveryOnly.coeff_recovery_power = loadPolyData(ePolyType.CapsuleAbsorbed_Recovery);

            RecoveryOnly.recovery_envelopes = loadEnvelopes("recovery");

            // Produzione ACS
            BoosterOnly.BoosterCapacity = DS.GeneralData.Booster.BoosterCapacity;
            // Booster-only mode carries the recovery nominal values, recovery exchanger and
            // recovery polynomials alongside the booster ones.
            BoosterOnly.BoosterPower = DS.GeneralData.Booster.BoosterPower;

            BoosterOnly.RecoveryCapacity = DS.GeneralData.Recovery.RecoveryCapacity;
            BoosterOnly.RecoveryPower = DS.GeneralData.Recovery.RecoveryPower;
            BoosterOnly.Current = DS.GeneralData.Booster.Current;

            // Booster-only mode uses the recovery air temperature, 7 by default.
            BoosterOnly.air_exchanger.Temperature = RECOVERY_AIR;

            BoosterOnly.recovery_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
            BoosterOnly.recovery_exchanger.WaterStep = RECOVERY_WATER_DT;
            BoosterOnly.recovery_exchanger.WaterStep_min = RECOVERY_WATER_DT_MIN;
            BoosterOnly.recovery_exchanger.WaterStep_max = RECOVERY_WATER_DT_MAX;
            BoosterOnly.recovery_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient2;
            BoosterOnly.recovery_exchanger.Flow_min = DS.GeneralData.RecoveryExchanger.MinimumFlow;
            BoosterOnly.recovery_exchanger.Flow_max = DS.GeneralData.RecoveryExchanger.MaximumFlow;

            // Booster exchanger settings are the same in every mode that has a booster: outlet 55,
            // step 10 within 3..20.
            BoosterOnly.booster_exchanger.WaterOut_temperature = BOOSTER_WATER_OUT;
            BoosterOnly.booster_exchanger.WaterStep = BOOSTER_WATER_DT;
            BoosterOnly.booster_exchanger.WaterStep_min = BOOSTER_WATER_DT_MIN;
            BoosterOnly.booster_exchanger.WaterStep_max = BOOSTER_WATER_DT_MAX;
            BoosterOnly.booster_exchanger.Kcoefficient = DS.GeneralData.BoosterExchanger.Kcoefficient2;
            BoosterOnly.booster_exchanger.Flow_min = DS.GeneralData.BoosterExchanger.MinimumFlow;
            BoosterOnly.booster_exchanger.Flow_max = DS.GeneralData.BoosterExchanger.MaximumFlow;

            // For booster types loadPolyData derives the temperature from the booster-only
            // recovery outlet, capped at 40 above 45.5.
            BoosterOnly.coeff_booster_capacity = loadPolyData(ePolyType.CapsuleCapacity_Booster);
            BoosterOnly.coeff_booster_power = loadPolyData(ePolyType.CapsuleAbsorbed_Booster);


            BoosterOnly.coeff_recovery_capacity = loadPolyData(ePolyType.CapsuleCapacity_Recovery);
            BoosterOnly.coeff_recovery_power = loadPolyData(ePolyType.CapsuleAbsorbed_Recovery);

            // Two separate single-mode lookups supply the recovery and DHW envelope lists here,
            // instead of one combined lookup.
            BoosterOnly.recovery_envelopes = loadEnvelopes("recovery");
            BoosterOnly.booster_envelopes = loadEnvelopes("dhw");

            // Raffreddamento + Produzione ACS
            CoolingAndBooster.CoolingCapacity = DS.GeneralData.Cooling_Booster.CoolingCapacity;
            // Combined cooling and booster nominal values come from
            // DS.GeneralData.Cooling_Booster.
            CoolingAndBooster.CoolingPower = DS.GeneralData.Cooling_Booster.CoolingPower;
            CoolingAndBooster.BoosterCapacity = DS.GeneralData.Cooling_Booster.BoosterCapacity;
            CoolingAndBooster.BoosterPower = DS.GeneralData.Cooling_Booster.BoosterPower;
            CoolingAndBooster.Current = DS.GeneralData.Cooling_Booster.Current;

            // Cooling-plus-booster mode uses the cooling air temperature, 35 by default.
            CoolingAndBooster.air_exchanger.Temperature = COOLING_AIR;

            CoolingAndBooster.cooling_exchanger.WaterOut_temperature = COOLING_WATER_OUT;
            CoolingAndBooster.cooling_exchanger.WaterStep = COOLING_WATER_DT;
            CoolingAndBooster.cooling_exchanger.WaterStep_min = COOLING_WATER_DT_MIN;
            CoolingAndBooster.cooling_exchanger.WaterStep_max = COOLING_WATER_DT_MAX;
            CoolingAndBooster.cooling_exchanger.Kcoefficient = DS.GeneralData.CoolingExchanger.Kcoefficient;
            CoolingAndBooster.cooling_exchanger.Flow_min = DS.GeneralData.CoolingExchanger.MinimumFlow;
            CoolingAndBooster.cooling_exchanger.Flow_max = DS.GeneralData.CoolingExchanger.MaximumFlow;

            CoolingAndBooster.recovery_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
            CoolingAndBooster.recovery_exchanger.WaterStep = RECOVERY_WATER_DT;
            CoolingAndBooster.recovery_exchanger.WaterStep_min = RECOVERY_WATER_DT_MIN;
            CoolingAndBooster.recovery_exchanger.WaterStep_max = RECOVERY_WATER_DT_MAX;
            CoolingAndBooster.recovery_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient2;
            CoolingAndBooster.recovery_exchanger.Flow_min = DS.GeneralData.RecoveryExchanger.MinimumFlow;
            CoolingAndBooster.recovery_exchanger.Flow_max = DS.GeneralData.RecoveryExchanger.MaximumFlow;

            CoolingAndBooster.booster_exchanger.WaterOut_temperature = BOOSTER_WATER_OUT;
            CoolingAndBooster.booster_exchanger.WaterStep = BOOSTER_WATER_DT;
            CoolingAndBooster.booster_exchanger.WaterStep_min = BOOSTER_WATER_DT_MIN;
            CoolingAndBooster.booster_exchanger.WaterStep_max = BOOSTER_WATER_DT_MAX;
            CoolingAndBooster.booster_exchanger.Kcoefficient = DS.GeneralData.BoosterExchanger.Kcoefficient2;
            CoolingAndBooster.booster_exchanger.Flow_min = DS.GeneralData.BoosterExchanger.MinimumFlow;
            CoolingAndBooster.booster_exchanger.Flow_max = DS.GeneralData.BoosterExchanger.MaximumFlow;

            // Cooling coefficients use the CoolingBooster types, which loadPolyData evaluates at
            // the cooling-only air temperature.
            CoolingAndBooster.coeff_cooling_capacity = loadPolyData(ePolyType.CapsuleCapacity_CoolingBooster);
            CoolingAndBooster.coeff_cooling_power = loadPolyData(ePolyType.CapsuleAbsorbed_CoolingBooster);

            CoolingAndBooster.coeff_booster_capacity = loadPolyData(ePolyType.CapsuleCapacity_Booster);
            CoolingAndBooster.coeff_booster_power = loadPolyData(ePolyType.CapsuleAbsorbed_Booster);

            // The combined lookup must return at least two envelopes: index 0 is the cooling one
            // and index 1 the DHW one, as styled by loadEnvelopes. A shorter list makes the
            // indexer throw ArgumentOutOfRangeException.
            var envelope = loadEnvelopes("cooling+dhw");
            CoolingAndBooster.cooling_envelopes.Add(envelope[0]);
            CoolingAndBooster.booster_envelopes.Add(envelope[1]);

            // Produzione ACS + Recupero
            RecoveryAndBooster.RecoveryCapacity = DS.GeneralData.Recovery_Booster.RecoveryCapacity;
            // Recovery-plus-booster nominal values come from DS.GeneralData.Recovery_Booster.
            RecoveryAndBooster.RecoveryPower = DS.GeneralData.Recovery_Booster.RecoveryPower;
            RecoveryAndBooster.BoosterCapacity = DS.GeneralData.Recovery_Booster.BoosterCapacity;
            RecoveryAndBooster.BoosterPower = DS.GeneralData.Recovery_Booster.BoosterPower;
            RecoveryAndBooster.Current = DS.GeneralData.Recovery_Booster.Current;

            // Recovery-plus-booster mode uses the recovery air temperature.
            RecoveryAndBooster.air_exchanger.Temperature = RECOVERY_AIR;

            RecoveryAndBooster.recovery_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
            RecoveryAndBooster.recovery_exchanger.WaterStep = RECOVERY_WATER_DT;
            RecoveryAndBooster.recovery_exchanger.WaterStep_min = RECOVERY_WATER_DT_MIN;
            RecoveryAndBooster.recovery_exchanger.WaterStep_max = RECOVERY_WATER_DT_MAX;
            RecoveryAndBooster.recovery_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient2;
            RecoveryAndBooster.recovery_exchanger.Flow_min = DS.GeneralData.RecoveryExchanger.MinimumFlow;
            RecoveryAndBooster.recovery_exchanger.Flow_max = DS.GeneralData.RecoveryExchanger.MaximumFlow;

            RecoveryAndBooster.booster_exchanger.WaterOut_temperature = BOOSTER_WATER_OUT;
            RecoveryAndBooster.booster_exchanger.WaterStep = BOOSTER_WATER_DT;
            RecoveryAndBooster.booster_exchanger.WaterStep_min = BOOSTER_WATER_DT_MIN;
            RecoveryAndBooster.booster_exchanger.WaterStep_max = BOOSTER_WATER_DT_MAX;
            RecoveryAndBooster.booster_exchanger.Kcoefficient = DS.GeneralData.BoosterExchanger.Kcoefficient2;
            RecoveryAndBooster.booster_exchanger.Flow_min = DS.GeneralData.BoosterExchanger.MinimumFlow;
            RecoveryAndBooster.booster_exchanger.Flow_max = DS.GeneralData.BoosterExchanger.MaximumFlow;

            RecoveryAndBooster.coeff_recovery_capacity = loadPolyData(ePolyType.CapsuleCapacity_Recovery);
            RecoveryAndBooster.coeff_recovery_power = loadPolyData(ePolyType.CapsuleAbsorbed_Recovery);

            RecoveryAndBooster.coeff_booster_capacity = loadPolyData(ePolyType.CapsuleCapacity_Booster);
            RecoveryAndBooster.coeff_booster_power = loadPolyData(ePolyType.CapsuleAbsorbed_Booster);

            // Index 0 is the recovery envelope and index 1 the DHW one.
            envelope = loadEnvelopes("recovery+dhw");
            RecoveryAndBooster.recovery_envelopes.Add(envelope[0]);
            RecoveryAndBooster.booster_envelopes.Add(envelope[1]);

            // Raffreddamento + Recupero
            CoolingAndRecovery.RecoveryCapacity = DS.GeneralData.Cooling_Recovery.RecoveryCapacity;
            // Cooling-plus-recovery values come from DS.GeneralData.Cooling_Recovery; this block
            // assigns neither CoolingPower nor an air temperature.
            CoolingAndRecovery.RecoveryPower = DS.GeneralData.Cooling_Recovery.RecoveryPower;
            CoolingAndRecovery.CoolingCapacity = DS.GeneralData.Cooling_Recovery.CoolingCapacity;
            CoolingAndRecovery.Current = DS.GeneralData.Cooling_Recovery.Current;

            CoolingAndRecovery.cooling_exchanger.WaterOut_temperature = COOLING_WATER_OUT;
            CoolingAndRecovery.cooling_exchanger.WaterStep = COOLING_WATER_DT;
            CoolingAndRecovery.cooling_exchanger.WaterStep_min = COOLING_WATER_DT_MIN;
            CoolingAndRecovery.cooling_exchanger.WaterStep_max = COOLING_WATER_DT_MAX;
            CoolingAndRecovery.cooling_exchanger.Kcoefficient = DS.GeneralData.CoolingExchanger.Kcoefficient;
            CoolingAndRecovery.cooling_exchanger.Flow_min = DS.GeneralData.CoolingExchanger.MinimumFlow;
            CoolingAndRecovery.cooling_exchanger.Flow_max = DS.GeneralData.CoolingExchanger.MaximumFlow;

            CoolingAndRecovery.recovery_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
            CoolingAndRecovery.recovery_exchanger.WaterStep = RECOVERY_WATER_DT;
            CoolingAndRecovery.recovery_exchanger.WaterStep_min = RECOVERY_WATER_DT_MIN;
            CoolingAndRecovery.recovery_exchanger.WaterStep_max = RECOVERY_WATER_DT_MAX;
            CoolingAndRecovery.recovery_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient2;
            CoolingAndRecovery.recovery_exchanger.Flow_min = DS.GeneralData.RecoveryExchanger.MinimumFlow;
            CoolingAndRecovery.recovery_exchanger.Flow_max = DS.GeneralData.RecoveryExchanger.MaximumFlow;

            // Cooling capacity reuses the plain cooling polynomial at the cooling-only air
            // temperature.
            CoolingAndRecovery.coeff_cooling_capacity = loadPolyData(ePolyType.CoolingCapacity);

            // Recovery coefficients use the CoolingRecovery types, which loadPolyData evaluates at
            // the recovery water outlet temperature of this mode in DS.Results.
            CoolingAndRecovery.coeff_recovery_capacity = loadPolyData(ePolyType.CapsuleCapacity_CoolingRecovery);
            CoolingAndRecovery.coeff_recovery_power = loadPolyData(ePolyType.CapsuleAbsorbed_CoolingRecovery);

            envelope = loadEnvelopes("cooling+recovery");
            CoolingAndRecovery.cooling_envelopes.Add(envelope[0]);
            CoolingAndRecovery.recovery_envelopes.Add(envelope[1]);

            // Raffreddamento + Recupero + Produzione ACS
            CoolingAndRecoveryAndBooster.RecoveryCapacity = DS.GeneralData.Cooling_Recovery_Booster.RecoveryCapacity;
            // Triple-mode nominal values come from DS.GeneralData.Cooling_Recovery_Booster.
            CoolingAndRecoveryAndBooster.RecoveryPower = DS.GeneralData.Cooling_Recovery_Booster.RecoveryPower;
            CoolingAndRecoveryAndBooster.BoosterCapacity = DS.GeneralData.Cooling_Recovery_Booster.BoosterCapacity;
            CoolingAndRecoveryAndBooster.BoosterPower = DS.GeneralData.Cooling_Recovery_Booster.BoosterPower;
            CoolingAndRecoveryAndBooster.CoolingCapacity = DS.GeneralData.Cooling_Recovery_Booster.CoolingCapacity;
            CoolingAndRecoveryAndBooster.Current = DS.GeneralData.Cooling_Recovery_Booster.Current;

            CoolingAndRecoveryAndBooster.cooling_exchanger.WaterOut_temperature = COOLING_WATER_OUT;
            CoolingAndRecoveryAndBooster.cooling_exchanger.WaterStep = COOLING_WATER_DT;
            CoolingAndRecoveryAndBooster.cooling_exchanger.WaterStep_min = COOLING_WATER_DT_MIN;
            CoolingAndRecoveryAndBooster.cooling_exchanger.WaterStep_max = COOLING_WATER_DT_MAX;
            CoolingAndRecoveryAndBooster.cooling_exchanger.Kcoefficient = DS.GeneralData.CoolingExchanger.Kcoefficient;
            CoolingAndRecoveryAndBooster.cooling_exchanger.Flow_min = DS.GeneralData.CoolingExchanger.MinimumFlow;
            CoolingAndRecoveryAndBooster.cooling_exchanger.Flow_max = DS.GeneralData.CoolingExchanger.MaximumFlow;

            CoolingAndRecoveryAndBooster.recovery_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
            CoolingAndRecoveryAndBooster.recovery_exchanger.WaterStep = RECOVERY_WATER_DT;
            CoolingAndRecoveryAndBooster.recovery_exchanger.WaterStep_min = RECOVERY_WATER_DT_MIN;
            CoolingAndRecoveryAndBooster.recovery_exchanger.WaterStep_max = RECOVERY_WATER_DT_MAX;
            CoolingAndRecoveryAndBooster.recovery_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient2;
            CoolingAndRecoveryAndBooster.recovery_exchanger.Flow_min = DS.GeneralData.RecoveryExchanger.MinimumFlow;
            CoolingAndRecoveryAndBooster.recovery_exchanger.Flow_max = DS.GeneralData.RecoveryExchanger.MaximumFlow;

            CoolingAndRecoveryAndBooster.booster_exchanger.WaterOut_temperature = BOOSTER_WATER_OUT;
            CoolingAndRecoveryAndBooster.booster_exchanger.WaterStep = BOOSTER_WATER_DT;
            CoolingAndRecoveryAndBooster.booster_exchanger.WaterStep_min = BOOSTER_WATER_DT_MIN;
            CoolingAndRecoveryAndBooster.booster_exchanger.WaterStep_max = BOOSTER_WATER_DT_MAX;
            CoolingAndRecoveryAndBooster.booster_exchanger.Kcoefficient = DS.GeneralData.BoosterExchanger.Kcoefficient2;
            CoolingAndRecoveryAndBooster.booster_exchanger.Flow_min = DS.GeneralData.BoosterExchanger.MinimumFlow;
            CoolingAndRecoveryAndBooster.booster_exchanger.Flow_max = DS.GeneralData.BoosterExchanger.MaximumFlow;

            // In triple mode the cooling and recovery coefficients are both read with the
            // CoolingRecovery types, and only the booster ones use the Booster types.
            CoolingAndRecoveryAndBooster.coeff_cooling_capacity = loadPolyData(ePolyType.CapsuleCapacity_CoolingRecovery);
            CoolingAndRecoveryAndBooster.coeff_cooling_power = loadPolyData(ePolyType.CapsuleAbsorbed_CoolingRecovery);

            CoolingAndRecoveryAndBooster.coeff_recovery_capacity = loadPolyData(ePolyType.CapsuleCapacity_CoolingRecovery);
            CoolingAndRecoveryAndBooster.coeff_recovery_power = loadPolyData(ePolyType.CapsuleAbsorbed_CoolingRecovery);

            CoolingAndRecoveryAndBooster.coeff_booster_capacity = loadPolyData(ePolyType.CapsuleCapacity_Booster);
            CoolingAndRecoveryAndBooster.coeff_booster_power = loadPolyData(ePolyType.CapsuleAbsorbed_Booster);

            // The lookup must return three envelopes, in the order cooling, recovery, DHW.
            envelope = loadEnvelopes("cooling+recovery+dhw");
            CoolingAndRecoveryAndBooster.cooling_envelopes.Add(envelope[0]);
            CoolingAndRecoveryAndBooster.recovery_envelopes.Add(envelope[1]);
            CoolingAndRecoveryAndBooster.booster_envelopes.Add(envelope[2]);

            // The seven modes are passed in the constructor's order, which differs from the order
            // they were built above; IsVBlock is set for this model.
            Capsule capsule = new Capsule(
                CoolingOnly,
                RecoveryOnly,
                BoosterOnly,
                CoolingAndRecovery,
                CoolingAndBooster,
                RecoveryAndBooster,
                CoolingAndRecoveryAndBooster, nominalVolt, unitVolt, DS.CalculationRule)
            { IsVBlock = true };

            // Gas types for the main and booster circuits come from DS, and the three pump values
            // come from loadExtraData.
            capsule.GasType_mainUnit = DS.GeneralData.CoolingCircuit_mainUnit.GasType;
            capsule.GasType_boosterUnit = DS.GeneralData.CoolingCircuit_boosterUnit.GasType;
            capsule.TappingPump = Pspill;
            capsule.LoopPump_Fmin = Ploop_Fmin;
            capsule.LoopPump_Fduty = Ploop_Fduty;
            capsule.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run works on DS; its messages are then appended to DS, so the final HasErrors check
            // in GetUnitData includes them.
            capsule.Run(DS);

            DS.Messages.AddRange(capsule.Messages);
        }

        /// <summary>
        /// Picks the temperature argument that matches the polynomial type and loads the
        /// coefficients for this unit's size and keys. Booster types use the booster-only recovery
        /// outlet minus 5 while that outlet is at most 45.5, and 40 above it: outlet 42 gives 37,
        /// 45.5 gives 40.5, and 50 gives 40. Types not listed get NaN.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double iAirDryTemp;
            // The keys do not depend on the mode passed, and an owned engine is reassigned its own
            // current code here.
            Tuple<string, string> polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.CapsuleCapacity_CoolingBooster:
                case ePolyType.CapsuleAbsorbed_CoolingBooster:
                    // Cooling and cooling-plus-booster types use the cooling-only air dry
                    // temperature.
                    iAirDryTemp = DS.Results.WorkingModes.CoolingOnly.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.CapsuleCapacity_Recovery:
                case ePolyType.CapsuleAbsorbed_Recovery:
                    // Recovery types use the recovery-only air dry temperature.
                    iAirDryTemp = DS.Results.WorkingModes.RecoveryOnly.Recovery.AirExchanger.DryTemperature;
                    break;
                case ePolyType.CapsuleCapacity_CoolingRecovery:
                case ePolyType.CapsuleAbsorbed_CoolingRecovery:
                    // Cooling-plus-recovery types take a water outlet temperature, not an air one,
                    // as the argument.
                    iAirDryTemp = DS.Results.WorkingModes.CoolingAndRecovery.Recovery.WaterExchanger.OutletTemperature;
                    break;
                case ePolyType.CapsuleCapacity_Booster:
                case ePolyType.CapsuleAbsorbed_Booster:
                    if (DS.Results.WorkingModes.BoosterOnly.Recovery.WaterExchanger.OutletTemperature <= 45.5)
                        iAirDryTemp = DS.Results.WorkingModes.BoosterOnly.Recovery.WaterExchanger.OutletTemperature - 5;
                    else
                        iAirDryTemp = 40;
                    break;
                default:
                    iAirDryTemp = double.NaN;
                    break;
            }

            // The temperature is passed as the middle of the three numeric arguments, with 0 on
            // either side.
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, iAirDryTemp, 0);
        }

        /// <summary>
        /// Reads the unit's extra pump parameters into the three pump fields.
        /// </summary>
        private void loadExtraData()
        {
            // The diagram must hold at least three values, since three indices are read below.
            var extras = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), null, "11", "0");

            Pspill = (int)extras[0];
            Ploop_Fmin = (int)extras[1];
            Ploop_Fduty = (int)extras[2];
        }

        /// <summary>
        /// Loads the cooling and recovery pump lists into every working mode that needs them. Each
        /// mode gets its own deep copy, so changing one mode's pumps does not affect another. It
        /// also counts standby pumps and adds each pump's maximum input current to FLA and LRA. FLA
        /// and LRA grow only when already nonzero: FLA 80 with two 3.2 A pumps becomes 86.4. An
        /// empty list adds a non-clearable PumpMissedMatch message.
        /// </summary>
        private void loadPlumbingData()
        {
            // Hydronici
            if (!unitConfig.IsValue("plumbing", "00"))
            {
                // Cooling pumps are loaded only when the plumbing option is not "00"; with "00"
                // the cooling lists, standby count and current additions are all skipped.
                DS.Results.WorkingModes.CoolingOnly.Cooling.Pumps = LoadPumpList(unitCode, null, null, null, unitConfig.GetKey("plumbing"), unitVolt);
                // The cooling list is copied to the three other modes that include cooling.
                DS.Results.WorkingModes.CoolingAndRecovery.Cooling.Pumps = DS.Results.WorkingModes.CoolingOnly.Cooling.Pumps.DeepCopy();
                DS.Results.WorkingModes.CoolingAndBooster.Cooling.Pumps = DS.Results.WorkingModes.CoolingOnly.Cooling.Pumps.DeepCopy();
                DS.Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling.Pumps = DS.Results.WorkingModes.CoolingOnly.Cooling.Pumps.DeepCopy();

                standby_pumps = 0;
                if (unitConfig.GetKey("plumbing").StartsWith("D"))
                    standby_pumps = DS.Results.WorkingModes.CoolingOnly.Cooling.Pumps.Count;

                foreach (pumpData pump in DS.Results.WorkingModes.CoolingOnly.Cooling.Pumps)
                {
                    if (DS.GeneralData.Electrics.FLA > 0)
                        DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;

                    if (DS.GeneralData.Electrics.LRA > 0)
                        DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }

                if (DS.Results.WorkingModes.CoolingOnly.Cooling.Pumps.Count == 0)
                    DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
            // Recupero
            DS.Results.WorkingModes.RecoveryOnly.Recovery.Pumps = LoadPumpList(unitCode, null, null, null, unitConfig.GetKey("rec_plumbing"), unitVolt);
            // Recovery pumps are loaded whatever the rec_plumbing option is, so an option with no
            // matching pumps ends in the missing-pump message.
            DS.Results.WorkingModes.BoosterOnly.Recovery.Pumps = DS.Results.WorkingModes.RecoveryOnly.Recovery.Pumps.DeepCopy();
            DS.Results.WorkingModes.CoolingAndRecovery.Recovery.Pumps = DS.Results.WorkingModes.RecoveryOnly.Recovery.Pumps.DeepCopy();
            // In cooling-plus-booster mode the recovery pumps serve as the booster's outer pumps.
            DS.Results.WorkingModes.CoolingAndBooster.Booster.OuterPumps = DS.Results.WorkingModes.RecoveryOnly.Recovery.Pumps.DeepCopy();
            DS.Results.WorkingModes.RecoveryAndBooster.Recovery.Pumps = DS.Results.WorkingModes.RecoveryOnly.Recovery.Pumps.DeepCopy();
            DS.Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery.Pumps = DS.Results.WorkingModes.RecoveryOnly.Recovery.Pumps.DeepCopy();

            rec_standby_pumps = 0;
            if (unitConfig.GetKey("rec_plumbing").StartsWith("S"))
                rec_standby_pumps = DS.Results.WorkingModes.RecoveryOnly.Recovery.Pumps.Count;

            foreach (pumpData pump in DS.Results.WorkingModes.RecoveryOnly.Recovery.Pumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                    DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;

                if (DS.GeneralData.Electrics.LRA > 0)
                    DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            if (DS.Results.WorkingModes.RecoveryOnly.Recovery.Pumps.Count == 0)
                DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Loads the envelopes for the unit's size and a mode string, then styles each by position.
        /// Cooling is Standard with the Cooling border and "Cooling" tag. Recovery is
        /// LowTemperature with ExtraHighTemperature and "CPS_MediumHeating". DHW is HighTemperature
        /// with Heating and "CPS_HighHeating". Combined strings style their parts in the order
        /// named, none is filled, and any other string is returned unstyled.
        /// </summary>
        private List<Envelope> loadEnvelopes(string operationMode)
        {
            // The lookup must return at least as many envelopes as the mode string names, or the
            // indexing below throws.
            List<Envelope> envelopes = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), null, operationMode, eCalcWhere.None);

            switch (operationMode)
            {
                case "cooling":
                    envelopes[0].Fill = false;
                    envelopes[0].Type = EnvelopeType.Standard;
                    envelopes[0].SetBorderColor = EnvelopeColor.Cooling;
                    envelopes[0].LocalizationTag = "Cooling";
                    break;

                case "recovery":

                    envelopes[0].Fill = false;
                    envelopes[0].Type = EnvelopeType.LowTemperature;
                    envelopes[0].SetBorderColor = EnvelopeColor.ExtraHighTemperature;
                    envelopes[0].LocalizationTag = "CPS_MediumHeating";
                    break;

                case "dhw":
                    envelopes[0].Fill = false;
                    envelopes[0].Type = EnvelopeType.HighTemperature;
                    envelopes[0].SetBorderColor = EnvelopeColor.Heating;
                    envelopes[0].LocalizationTag = "CPS_HighHeating";
                    break;

                // Index 0 is cooling and index 1 is DHW, the order calcWorkingModes relies on.
                case "cooling+dhw":
                    envelopes[0].Fill = false;
                    envelopes[0].Type = EnvelopeType.Standard;
                    envelopes[0].SetBorderColor = EnvelopeColor.Cooling;
                    envelopes[0].LocalizationTag = "Cooling";

                    envelopes[1].Fill = false;
                    envelopes[1].Type = EnvelopeType.HighTemperature;
                    envelopes[1].SetBorderColor = EnvelopeColor.Heating;
                    envelopes[1].LocalizationTag = "CPS_HighHeating";
                    break;

                // Index 0 is recovery and index 1 is DHW.
                case "recovery+dhw":
                    envelopes[0].Fill = false;
                    envelopes[0].Type = EnvelopeType.LowTemperature;
                    envelopes[0].SetBorderColor = EnvelopeColor.ExtraHighTemperature;
                    envelopes[0].LocalizationTag = "CPS_MediumHeating";

                    envelopes[1].Fill = false;
                    envelopes[1].Type = EnvelopeType.HighTemperature;
                    envelopes[1].SetBorderColor = EnvelopeColor.Heating;
                    envelopes[1].LocalizationTag = "CPS_HighHeating";
                    break;

                // Index 0 is cooling and index 1 is recovery.
                case "cooling+recovery":
                    envelopes[0].Fill = false;
                    envelopes[0].Type = EnvelopeType.Standard;
                    envelopes[0].SetBorderColor = EnvelopeColor.Cooling;
                    envelopes[0].LocalizationTag = "Cooling";

                    envelopes[1].Fill = false;
                    envelopes[1].Type = EnvelopeType.LowTemperature;
                    envelopes[1].SetBorderColor = EnvelopeColor.ExtraHighTemperature;
                    envelopes[1].LocalizationTag = "CPS_MediumHeating";
                    break;

                // Three envelopes in the order cooling, recovery, DHW; GetEnvelopes also returns
                // this list for every mode except MediumHeating.
                case "cooling+recovery+dhw":
                    envelopes[0].Fill = false;
                    envelopes[0].Type = EnvelopeType.Standard;
                    envelopes[0].SetBorderColor = EnvelopeColor.Cooling;
                    envelopes[0].LocalizationTag = "Cooling";

                    envelopes[1].Fill = false;
                    envelopes[1].Type = EnvelopeType.LowTemperature;
                    envelopes[1].SetBorderColor = EnvelopeColor.ExtraHighTemperature;
                    envelopes[1].LocalizationTag = "CPS_MediumHeating";

                    envelopes[2].Fill = false;
                    envelopes[2].Type = EnvelopeType.HighTemperature;
                    envelopes[2].SetBorderColor = EnvelopeColor.Heating;
                    envelopes[2].LocalizationTag = "CPS_HighHeating";
                    break;
            }

            // The list is returned styled in place, so callers receive the objects the lookup
            // produced.
            return envelopes;
        }
    }
}
