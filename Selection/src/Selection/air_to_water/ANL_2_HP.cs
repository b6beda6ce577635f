/*
 * Selects and rates one air-to-water heat pump family against the catalogue. Init fixes the air
 * and water limits and fills the valve list. CalculateUnit reads the config string, loads stored
 * unit data and the pump list, and builds polynomial, envelope and exchanger inputs for the
 * AirToWater calculator. It then adds notes and the technical document from the results.
 * GetAvailableUnits walks every size, version and plumbing combination and keeps those whose
 * stored capacities and sound power fit the request. All of these methods share the DS, unitConfig
 * and tValves fields, so Init must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.ChillerSelector;
using zentaVio;
using valnoLio;
using static PageDocument.Document;
using static zentaVio.Generic.ePolyType;
using static Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType;
using static zentaVio.Generic;
using static zentaVio.ConfigEngine.MessageTypes;
using static Aldenex.ChillerSelector.Calculator;

namespace Selection.air_to_water
{
    /// <summary>
    /// Every method works through the shared DS and unitConfig fields instead of passing them
    /// along, so the helpers only give correct results when called from CalculateUnit after DS has
    /// been assigned.
    /// </summary>
    class ANL_2_HP : _Base
    {
        /// <summary>
        /// Database search version read from the config in CalculateUnit; it is reused as the key
        /// for stored values and curve files.
        /// </summary>
        string unitVersion;
        /// <summary>
        /// Supply voltage passed to pump loading and to AirToWater; CalculateUnit always sets it
        /// and nominalVolt to 400 before any calculation.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        string unitCode;
        /// <summary>
        /// Stored by Init but not read anywhere in the methods of this class.
        /// </summary>
        eSelectionType selType;
        ConfigEngine unitConfig;
        sAWchiller DS;

        /// <summary>
        /// Valves are looked up by the "application" key value in UpdateOptions and loadEnvelopes,
        /// so Init must have filled this list before either runs.
        /// </summary>
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // The fixed unitCode, not the unit_code argument, is the key used for stored data,
            // curves and pump lists.
            unitCode = "ANL_2";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code, zentaVio.Generic.GetUnitShortName(unit_code));
            unitConfig.CommercialCode = commercial_code;
            // Limits are written before the valves are added, so UpdateOptions can read them even
            // if it runs before any CalculateUnit call.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 44;
            HEATING_AIR_MIN = -15;
            HEATING_AIR_MAX = 42;
            HEATING_WATER_OUT_MAX = 50;
            RECOVERY_WATER_OUT_MAX = 65;

            //Inizializzo le valvole termostatiche
            tValves.Add(new ThermostaticValve("°", 4, 1));
            // The valve names match the values of the "application" key, which is how the other
            // methods find them.
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }
        #region Override Functions
        public override bool CalculateUnit(sAWchiller unitDS)
        {
            // DS is kept in a field because loadPolyData, loadEnvelopes and loadPlumbingData read
            // it without taking a parameter.
            DS = unitDS;
            unitConfig.CommercialCode = DS.CommercialCode;
            // The size comes from parsing the commercial code, so a parsing failure shows up on
            // the config message and ends the call with false before any data is touched.
            DS.UnitSize = unitConfig.GetKey("size");
            //Se la stringa non può aver trovato la taglia, esco con un errore di calcolo
            if (unitConfig.Message.Item3 == ParsingCode) return false;

            //Inizializzazioni
            unitVersion = unitConfig.ReadDbSearchVersion();
            // ClearData runs before LoadOldValues so that no results from an earlier unit survive
            // into this one.
            DS.ClearData();

            unitVolt = 400;
            nominalVolt = 400;

            // Stored values are keyed by unit code, search version and heat recovery option. If
            // none are found, a DataLoading message is added and the method stops.
            if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
            {
                DS.Messages.Add(new CalculationMessage { where = eCalcWhere.None, message = eCalcMessages.DataLoading });
                return false;
            }

            //Setting temperatures
            DS.GeneralData.CoolingData.referenceAirTemperatureDB = COOLING_AIR;
            // Cooling water enters warmer than it leaves: with an outlet of 7 and a delta of 5,
            // the inlet becomes 12.
            DS.GeneralData.CoolingData.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
            DS.GeneralData.CoolingData.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
            DS.GeneralData.HeatingData.referenceAirTemperatureDB = HEATING_AIR;
            // The wet-bulb reference is taken as one degree below the dry-bulb heating air
            // temperature.
            DS.GeneralData.HeatingData.referenceAirTemperatureWB = HEATING_AIR - 1;
            // Heating water enters colder than it leaves: with an outlet of 45 and a delta of 5,
            // the inlet becomes 40.
            DS.GeneralData.HeatingData.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
            DS.GeneralData.HeatingData.referenceWaterTemperatureOUT = HEATING_WATER_OUT;


            // Sizes up to 300 get the first drawing and only size 340 gets the second. Anything
            // else, for example 320 or 620, falls through to the third.
            if (unitConfig.IsSizeEqualToOrLessThan("300")) DS.GeneralData.Dimensions.DrawingName = "ANL2_HP_1.jpg";
            else if (unitConfig.IsSizeEqualTo("340")) DS.GeneralData.Dimensions.DrawingName = "ANL2_HP_2.jpg";
            else DS.GeneralData.Dimensions.DrawingName = "ANL2_HP_3.jpg";

            //Calcolo informazioni di plumbing
            loadPlumbingData();

            //Calcolo delle modalità di funzionamento
            calcWorkingModes();

            //Verifico se è il caso di cambiare lo ventilatore in versione super silenziata in base ad esigenze particolari
            if (unitConfig.IsValue("fan_group", "J")) DCPXon = false;

            // At this point DCPXon already holds the value after the "J" override, so both DCPX
            // arguments reflect that override. The plumbing description is null when plumbing is
            // "00".
            TechnicalDocument = GetTechnicalDocument(unitConfig, unitConfig.GetKeyDescription("model"), DCPXon, DCPXon,
                DS.GeneralData.CoolingData.Capacity, DS.GeneralData.CoolingData.referenceAirTemperatureDB, DS.GeneralData.CoolingData.referenceWaterTemperatureIN, DS.GeneralData.CoolingData.referenceWaterTemperatureOUT,
                DS.GeneralData.HeatingData.Capacity, DS.GeneralData.HeatingData.referenceAirTemperatureDB, DS.GeneralData.HeatingData.referenceAirTemperatureWB, DS.GeneralData.HeatingData.referenceWaterTemperatureIN, DS.GeneralData.HeatingData.referenceWaterTemperatureOUT,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.FanGroup.Number,
                DS.GeneralData.WaterExchanger.Connections, (unitConfig.IsValue("plumbing", "00") ? null : unitConfig.GetKeyDescription("plumbing")), DS.Results.Cooling.Pumps.Count, DS.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, DS.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                DS.GeneralData.WaterExchanger.HydroKit.TankNumber, DS.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);

            //Se è la direttiva EN, ricerca dell'ESEER
            if (DS.CalculationRule == CalculationRules.EN_14511_2013)
            {
                // ESEER is reset first so that it stays 0 when the curve file cannot be read.
                DS.GeneralData.CoolingData.ESEER = 0;
                ISDIAGRAMS a;
                // Curve set "1" holds the ESEER table. The last index picks the column for units
                // with pumps (2) or without them (1).
                if (wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out a, "1"))
                {
                    if (DS.Results.Cooling.Pumps.Count > 0) DS.GeneralData.CoolingData.ESEER = a.Curv.C[1, 2, 2];
                    else DS.GeneralData.CoolingData.ESEER = a.Curv.C[1, 2, 1];
                }
            }

            // Units with valve "X" that are cooling to an outlet below 4 get an alert note.
            if (unitConfig.IsValue("application", "X"))
            {
                if (DS.Results.Cooling.ToDo)
                    if (DS.Results.Cooling.WaterExchanger.OutletTemperature < 4)
                        DS.Notes.Add(new Paragraph(valnoLio.Selection.alert_valveX));
            }

            // Reached with DCPXon true only when AirToWater reported DCP as active and the fan
            // group is not "J".
            if (DCPXon) DS.Notes.Add(new Paragraph(string.Format(valnoLio.Selection.note_accessoryNeeded, "DCPX")));

            unitDS = DS;

            // The messages checked here are the ones AirToWater produced, because calcWorkingModes
            // replaced DS.Messages with them.
            return !DS.Messages.HasErrors();
        }
        /// <summary>
        /// Adjusts the first two controls: ctrls[0] is outside air and ctrls[1] is outlet water.
        /// Any value outside the new range is reset to the default, so the list must hold at least
        /// two items.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            double min_value = COOLING_AIR_MIN;
            double max_value = COOLING_AIR_MAX;
            double def_value = COOLING_AIR;

            //Carico la taglia per stabilire alcuni valori
            unitConfig.CommercialCode = commercial_code;

            //Aggiorno massimo/minimo
            if (unitConfig.IsSizeLessThan("620")) max_value = 43;

            /* Primo controllo, Aria esterna */
            control_item ctrl = ctrls[0];
            // The non-short-circuit "|" evaluates both bounds, which gives the same result here
            // because neither side has side effects.
            if ((ctrl.value < min_value | ctrl.value > max_value)) ctrl.value = def_value;
            ctrl.minimum_value = min_value;
            ctrl.maximum_value = max_value;

            /* Secondo Controllo, Acqua in uscita */
            ctrl = ctrls[1];
            min_value = COOLING_WATER_OUT_MIN;
            max_value = COOLING_WATER_OUT_MAX;
            def_value = COOLING_WATER_OUT;

            //Se sono in funzionamento con valvola Y, posso scendere a 0
            if (unitConfig.IsValue("application", "Y"))
            {
                // With valve "Y", the range runs from -6 up to the first slicer of that valve, and
                // the default moves to that upper bound.
                min_value = -6;
                max_value = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                def_value = max_value;
            }

            //Se sono in funzionamento con valvola X e non ho recupero parziale, devo poter selezionare anche sotto al limite della valvola termotstatica
            if (unitConfig.IsValue("application", "X") & !unitConfig.IsValue("heat_recovery", "D")) min_value = -6;

            if ((ctrl.value < min_value | ctrl.value > max_value)) ctrl.value = def_value;
            ctrl.minimum_value = min_value;
            ctrl.maximum_value = max_value;

        }
        /// <summary>
        /// Returns candidate units for the search keys. Each candidate is a clone of referenceDS
        /// with stored data loaded. As it goes, the method sets keys on the shared unitConfig and
        /// reassigns DS.
        /// </summary>
        public override List<sAWchiller> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var l = new List<sAWchiller>();
            int sound = 0;       //use 0 to ignore
            /* Cerco il primo modello che abbia queste caratteristiche */
            //Non ho chiave frame, non la faccio scegliere, esco
            if (searchedKeys.Contains("air_chiller") | !searchedKeys.Contains("air_heatpump") | searchedKeys.Contains("air_freecooling") | searchedKeys.Contains("air_multifunction")) return l;

            var uVers = new List<string>();
            var uPlumb = new List<string>();


            // These flags come from plain key membership, so "partial-recovery" restricts
            // candidates to heat recovery "D", and the pump and tank flags shape the plumbing
            // list.
            var partialRequest = searchedKeys.Contains("partial-recovery");
            var pumpRequest = searchedKeys.Contains("water-pump");
            var tankRequest = searchedKeys.Contains("water-tank");

            // Total recovery is not offered by this family, so the result is empty.
            if (searchedKeys.Contains("total-recovery")) return l;
            //Output water values are not verified: pump overflow if minimum dt is notOK, but we accept


            if (pumpRequest)
            {
                foreach (var item in unitConfig.GetKeyOptionList("plumbing"))
                {
                    if (!(item == "00" & int.Parse(item.Substring(1)) % 2 == 0))
                    {
                        // With a tank, only plumbing options starting with "0" are kept; with
                        // pumps alone, only options starting with "P" are kept.
                        if (tankRequest)
                        {
                            if (item.StartsWith("0")) uPlumb.Add(item);
                        }
                        else
                        {
                            if (item.StartsWith("P")) uPlumb.Add(item);
                        }
                    }
                }
            }
            else uPlumb.Add("00");


            // A request for high efficiency alone cannot be met, because only versions "L" and "°"
            // are tried below.
            if (searchedKeys.Contains("version-highefficiency") && !searchedKeys.Contains("version-standard")) return l;

            uVers.Add("L");
            uVers.Add("°");


            // A key such as "sound-check:65" sets the limit to 65. A tail that is not numeric
            // makes int.Parse throw. A sound value of 0 disables the check.
            if (searchedKeys.FindIndex(item => item.StartsWith("sound-check")) != -1) sound = int.Parse(searchedKeys.Find(item => item.StartsWith("sound-check")).Replace("sound-check:", ""));
            foreach (var size in unitConfig.ReadSizeList())
            {
                // ForceKey sets the size directly. The SetKey calls below return false for
                // combinations the config rejects, and those combinations are skipped.
                unitConfig.ForceKey("size", size);
                foreach (var version in uVers)
                {
                    if (unitConfig.SetKey("version", version))
                    {
                        // When partial recovery is not requested, the heat recovery key is left as
                        // it is. Otherwise the candidate must accept "D".
                        if (!partialRequest || unitConfig.SetKey("heat_recovery", "D"))
                        {
                            foreach (var plumb in uPlumb)
                            {
                                if (unitConfig.SetKey("plumbing", plumb))
                                {
                                    // Each candidate starts from a clone of the reference, so the
                                    // asked capacities stay available on referenceDS for the
                                    // filter below.
                                    DS = Clone(referenceDS);
                                    DS.UnitCode = unitConfig.UnitCode;
                                    DS.UnitSize = size;
                                    DS.CommercialCode = unitConfig.CommercialCode;
                                    if (DS.LoadOldValues(unitCode, unitConfig.ReadDbSearchVersion(), unitConfig.GetKey("heat_recovery")))
                                    {
                                        // An asked capacity of 0 skips the check; otherwise the
                                        // stored capacity must lie within 70–130 % of it. For
                                        // example, asking for 100 accepts 70 to 130, so 69 is
                                        // rejected.
                                        if (referenceDS.Results.Cooling.Capacity_Asked == 0 || !(DS.GeneralData.CoolingData.Capacity < (referenceDS.Results.Cooling.Capacity_Asked * 0.7) | DS.GeneralData.CoolingData.Capacity > (referenceDS.Results.Cooling.Capacity_Asked * 1.3)))
                                        {
                                            if (referenceDS.Results.Heating.Capacity_Asked == 0 || !(DS.GeneralData.HeatingData.Capacity < (referenceDS.Results.Heating.Capacity_Asked * 0.7) | DS.GeneralData.HeatingData.Capacity > (referenceDS.Results.Heating.Capacity_Asked * 1.3)))
                                            {
                                                // Units whose sound power is above a positive limit
                                                // are dropped; every other candidate is added.
                                                if (!(sound > 0 & DS.GeneralData.SoundData.Power > sound)) l.Add(DS);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return l;
        }
        #endregion

        #region Protected Functions
        /// <summary>
        /// Gathers the cooling, heating and optional recovery inputs and runs AirToWater on DS. It
        /// must follow loadPlumbingData, because pump counts decide which K coefficient is used.
        /// </summary>
        void calcWorkingModes()
        {
            ISDIAGRAMS polyMap;
            AirToWater a2w;

            AirToWater.UnitInfo coolingInfos = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heatingInfos = new AirToWater.UnitInfo();
            AirToWater.UnitInfo recoveryInfos = new AirToWater.UnitInfo();

            // Curve set "2" supplies the two values CalcKcoeff uses when the unit has pumps.
            wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out polyMap, "2");

            //**************************************//
            //load COOLING WORKING MODE parameters  //
            //**************************************//
            loadPolyData(CoolingCapacity);
            coolingInfos.WaterOut_temperature = COOLING_WATER_OUT;
            coolingInfos.DT = COOLING_WATER_DT;
            coolingInfos.DT_min = COOLING_WATER_DT_MIN;
            coolingInfos.DT_max = COOLING_WATER_DT_MAX;
            // With pumps, K comes from the curve values, with the first one cast to int; without
            // pumps, the exchanger's stored K is used.
            if (DS.Results.Cooling.Pumps.Count > 0) coolingInfos.Kcoefficient = CalcKcoeff((int)polyMap.Curv.C[1, 1, 1], polyMap.Curv.C[1, 2, 1]);
            else coolingInfos.Kcoefficient = DS.GeneralData.WaterExchanger.Kcoefficient;
            coolingInfos.Qmin = DS.GeneralData.WaterExchanger.MinimumFlow;
            coolingInfos.Qmax = DS.GeneralData.WaterExchanger.MaximumFlow;
            coolingInfos.coeff_capacity = loadPolyData(CoolingCapacity);
            coolingInfos.coeff_power = loadPolyData(CoolingAbsorbed);
            coolingInfos.Capacity = DS.GeneralData.CoolingData.Capacity;
            coolingInfos.Power = DS.GeneralData.CoolingData.Power;
            coolingInfos.Current = DS.GeneralData.CoolingData.Current;
            coolingInfos.Voltage = nominalVolt;
            coolingInfos.Air_temperature = COOLING_AIR;
            // DCPsetpoint is a fixed value of 10 passed to the cooling inputs.
            coolingInfos.DCPsetpoint = 10;
            coolingInfos.envelopes = loadEnvelopes(eCalcWhere.Cooling);



            //***************************************//
            //load HEATING WORKING MODE parameters  //
            //***************************************//
            heatingInfos.Capacity = DS.GeneralData.HeatingData.Capacity;
            heatingInfos.Power = DS.GeneralData.HeatingData.Power;
            heatingInfos.Current = DS.GeneralData.HeatingData.Current;
            heatingInfos.Voltage = nominalVolt;
            heatingInfos.Air_temperature = HEATING_AIR;
            heatingInfos.WaterOut_temperature = HEATING_WATER_OUT;
            heatingInfos.DT = HEATING_WATER_DT;
            heatingInfos.DT_min = HEATING_WATER_DT_MIN;
            heatingInfos.DT_max = HEATING_WATER_DT_MAX;
            // Heating follows the same K rule as cooling but checks the heating pump list.
            if (DS.Results.Heating.Pumps.Count > 0) heatingInfos.Kcoefficient = CalcKcoeff((int)polyMap.Curv.C[1, 1, 1], polyMap.Curv.C[1, 2, 1]);
            else heatingInfos.Kcoefficient = DS.GeneralData.WaterExchanger.Kcoefficient;
            heatingInfos.Qmin = DS.GeneralData.WaterExchanger.MinimumFlow;
            heatingInfos.Qmax = DS.GeneralData.WaterExchanger.MaximumFlow;
            heatingInfos.coeff_capacity = loadPolyData(HeatingCapacity);
            heatingInfos.coeff_power = loadPolyData(HeatingAbsorbed);
            heatingInfos.envelopes = loadEnvelopes(eCalcWhere.Heating);


            //**************************************************************//
            //load PARTIAL RECOVERY WORKING MODE (seecool mode) parameters  //
            //**************************************************************//
            if (DS.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recoveryInfos.Capacity = DS.GeneralData.RecoveryData.Capacity;
                    recoveryInfos.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                }
                recoveryInfos.Voltage = nominalVolt;
                recoveryInfos.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryInfos.DT = RECOVERY_WATER_DT;
                recoveryInfos.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryInfos.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryInfos.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryInfos.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
                recoveryInfos.coeff_capacity = loadPolyData(PartialRecoveryCapacity);
            }

            // Cooling, heating and recovery are passed, with null in the second UnitInfo slot and
            // 0 as the value after the glycol percentage.
            a2w = new AirToWater(coolingInfos, (AirToWater.UnitInfo)null, heatingInfos, recoveryInfos, GlycolFreeSidePercentage, 0, unitVolt, DS.CalculationRule);
            a2w.Run(DS);

            // DCPXon is overwritten here. CalculateUnit applies the fan group "J" override only
            // after this call, so that override wins.
            DCPXon = a2w.isDCPactive;
            // The calculator's message list replaces the existing one.
            DS.Messages = a2w.Messages;
        }
        /// <summary>
        /// Returns ten coefficients chosen by poly type, size, version and heating air temperature,
        /// each divided by 1000. The array starts at zero, so a type with no case returns all
        /// zeros.
        /// </summary>
        double[] loadPolyData(ePolyType unitType)
        {
            //Load default polynomial
            var a = new double[10];
            switch (unitType)
            {
                case CoolingCapacity:
                    a[0] = 1186.37428918913;
                    a[1] = 27.479968978547;
                    a[2] = -2.83311624826233;
                    a[3] = 0.464104756564994;
                    a[4] = 0.0223873056565454;
                    a[5] = -0.335704606556117;
                    a[6] = -0.0139506635144594;
                    a[7] = -0.000111532311179156;
                    a[8] = -0.0003258992215179;
                    a[9] = 0.00259845148939518;

                    // Sizes above 340 in version "L" replace the whole default cooling set, not
                    // single terms.
                    if (unitConfig.IsSizeGreaterThan("340") & unitConfig.IsValue("version", "L"))
                    {
                        //speciale per taglie grandi 
                        a[0] = 1230.53020404231;
                        a[1] = 41.791442303753;
                        a[2] = -25.8655387023733;
                        a[3] = 0.208777493679238;
                        a[4] = -0.201964369485873;
                        a[5] = 0.528765995606891;
                        a[6] = -0.00526245999585591;
                        a[7] = 0.000730973170650038;
                        a[8] = -0.000797817932745706;
                        a[9] = -0.00524444443919264;
                    }


                    break;
                case CoolingAbsorbed:
                    a[0] = 630.890681895341;
                    a[1] = 9.19166202221348;
                    a[2] = -3.11566584076076;
                    a[3] = 0.0027815336087344;
                    a[4] = -0.00562616020684312;
                    a[5] = 0.416969239279758;
                    a[6] = -0.000158451089804721;
                    a[7] = 3.76671358211005e-05;
                    a[8] = 7.40031211981769e-05;
                    a[9] = -0.002246037751503;
                    if (unitConfig.IsSizeGreaterThan("340") & unitConfig.IsValue("version", "L"))
                    {
                        //speciale per taglie grandi 
                        a[0] = 519.786990273254;
                        a[1] = 1.12417182910501;
                        a[2] = 26.6035893560681;
                        a[3] = 0.0111292961793247;
                        a[4] = 0.0341199942420396;
                        a[5] = -0.622852293505578;
                        a[6] = 0.00033929764892342;
                        a[7] = -0.00116841265355377;
                        a[8] = 0.00286396181335105;
                        a[9] = 0.00634074073759165;
                    }
                    break;
                case HeatingCapacity:
                    // Heating uses three sets picked by air exchanger temperature. For example, 6
                    // takes the first set, 3 (above 2 but not above 5) takes the second, and 2 or
                    // below takes the third. DS results must already be set.
                    if (DS.Results.Heating.AirExchanger.Temperature > 5)
                    {
                        a[0] = 918.335761888297;
                        a[1] = 45.6189944930384;
                        a[2] = -6.21545591131078;
                        a[3] = -1.3646001588328;
                        a[4] = 0.102713514106275;
                        a[5] = 0.113265303892334;
                        a[6] = 0.0142978607310214;
                        a[7] = -0.00110621982340229;
                        a[8] = -0.000612244890135402;
                        a[9] = -0.00177777776228696;
                    }
                    else if (DS.Results.Heating.AirExchanger.Temperature > 2)
                    {
                        a[0] = 652.116793180272;
                        a[1] = 40.0968199080802;
                        a[2] = -2.38631648725801;
                        a[3] = 8.06305303029908;
                        a[4] = -0.218551632175472;
                        a[5] = 0.0520656384220829;
                        a[6] = 0.36208333333329;
                        a[7] = -0.0213363636362931;
                        a[8] = -0.00247104247077162;
                        a[9] = -0.00100000001000727;
                    }
                    else
                    {
                        a[0] = 656.29016717697;
                        a[1] = 14.5510549824852;
                        a[2] = 2.16795552316531;
                        a[3] = 1.10222593512835;
                        a[4] = 0.199543603066286;
                        a[5] = 0.00209325685832283;
                        a[6] = 0.00282980599901198;
                        a[7] = -0.0199256433644285;
                        a[8] = -0.00676587301571167;
                        a[9] = -0.00100000002137778;
                    }

                    break;
                case HeatingAbsorbed:
                    // Heating absorbed power uses only two sets, split at the same threshold of 5.
                    if (DS.Results.Heating.AirExchanger.Temperature > 5)
                    {
                        a[0] = -395.743070535742;
                        a[1] = 0.174961698704707;
                        a[2] = 65.7201023579214;
                        a[3] = 0.0954823732108099;
                        a[4] = -0.00976278744291037;
                        a[5] = -1.2597550045069;
                        a[6] = -0.00224884666178873;
                        a[7] = -0.000164318387676329;
                        a[8] = 0.000188080239899625;
                        a[9] = 0.0108000105173802;
                    }
                    else
                    {
                        a[0] = -408.192581157641;
                        a[1] = 2.88348360920318;
                        a[2] = 64.3013430725925;
                        a[3] = 0.677568181833568;
                        a[4] = 0.0349286333849151;
                        a[5] = -1.2342857142583;
                        a[6] = 0.0316666666666666;
                        a[7] = -0.000501515151856319;
                        a[8] = -0.000408163266597864;
                        a[9] = 0.0106666666664312;
                    }

                    break;
                case PartialRecoveryCapacity:
                    a[0] = 31.9333146746026;
                    a[1] = -5.84521514124199;
                    a[2] = 166.69250008687;
                    a[3] = 0.124234727935255;
                    a[4] = -4.29212232676972;
                    a[5] = -0.0668038620857006;
                    a[6] = 0.000268415082494984;
                    a[7] = 0.024185228613872;
                    a[8] = 0.00339422340428412;
                    a[9] = 0.00815599401315713;
                    break;
            }

            //In origine viene dal Format Common degli excel, usato percentuali, qui uso assoluti
            for (int i = 0; i <= 9; i++)
                a[i] = a[i] / 1000;

            return a;
        }
        /// <summary>
        /// Builds the operating envelopes for one mode. Heating gets one standard polygon. Cooling
        /// gets a standard polygon and a low-temperature one, both split by the valve chosen
        /// through the "application" key.
        /// </summary>
        List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            var envList = new List<Envelope>();
            Envelope E;
            var tV = tValves.Find(unitConfig.GetKey("application"));

            if (operationMode == eCalcWhere.Heating)
            {
                E = new Envelope();
                E.Add(-15, 25);
                E.Add(-15, 35);
                // Points are given to Add as coordinate pairs in order and form a closed polygon
                // with five corners.
                E.Add(-3, 50);
                E.Add(42, 50);
                E.Add(42, 25);

                E.Type = Standard;

                envList.Add(E, operationMode);
            }
            else
            {
                E = new Envelope();
                // Sizes up to 580 use a lower upper edge than larger sizes. The corner points at
                // 0, 7 and 18 differ, and the others are shared.
                if (unitConfig.IsSizeEqualToOrLessThan("580"))
                {
                    E.Add(-6, -10);
                    E.Add(-6, 33);
                    E.Add(0, 43);
                    E.Add(7, 43);
                    E.Add(18, 38);
                    E.Add(18, -10);
                }
                else
                {
                    E.Add(-6, -10);
                    E.Add(-6, 34);
                    E.Add(0, 44);
                    E.Add(7, 47);
                    E.Add(18, 39);
                    E.Add(18, -10);
                }



                E.Type = Standard;

                envList.Add(E, operationMode);
                E = new Envelope();
                E.Add(-6, -10);
                E.Add(-6, 10);
                E.Add(18, 10);
                E.Add(18, -10);
                // The low-temperature envelope covers the band from -10 to 10 in its second
                // coordinate and is always added. It is only hidden for fan group "J".
                E.Type = LowTemperature;
                E.Hide = unitConfig.IsValue("fan_group", "J");
                envList.Add(E, operationMode);
                // Splitting takes place only in cooling, on both envelopes, using the slicers of
                // the valve chosen by the "application" key.
                foreach (var item in envList)
                {
                    if (unitConfig.IsValue("application", "X"))
                    {
                        // For valve "X", an outlet below the first slicer shifts the split to the
                        // envelope index one lower. Every other valve always uses its own index.
                        if (DS.Results.Cooling.WaterExchanger.OutletTemperature >= tV.Slicers[0])
                            item.SplitFromXvalue(tV.Slicers, tV.EnvelopeIndex);
                        else
                            item.SplitFromXvalue(tV.Slicers, tV.EnvelopeIndex - 1);
                    }
                    else
                        item.SplitFromXvalue(tV.Slicers, tV.EnvelopeIndex);
                }
            }

            return envList;
        }
        /// <summary>
        /// Must run before calcWorkingModes, which uses the pump count to choose the K coefficient
        /// and the ESEER column.
        /// </summary>
        void loadPlumbingData()
        {
            DS.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"), unitVolt);
            // The heating list is produced from the cooling list by DeepCopy rather than loaded a
            // second time.
            DS.Results.Heating.Pumps = DeepCopy(DS.Results.Cooling.Pumps);
        }
        #endregion
    }
}
