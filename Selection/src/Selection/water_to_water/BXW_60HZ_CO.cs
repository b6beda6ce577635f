/*
 * Works out the options, performance and catalogue matches for one family of water-to-water
 * chillers. Init fixes the unit code, builds the configuration engine and registers three
 * thermostatic valve options. CalculateUnit reads a configuration code, loads stored unit data,
 * picks a drawing and voltage, then has calcWorkingModes build cooling, heating and recovery
 * inputs for the WaterToWater engine. Those inputs come from the polynomials in loadPolyData and
 * the envelopes in loadEnvelopes. GetAvailableUnits walks every size and allowed option set,
 * loading and filtering a copy of a reference data set for each. The DS field, unitConfig and
 * showValveChange are shared state that these methods overwrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PageDocument;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.WaterToWater;
using zentaVio;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    class BXW_60HZ_CO : _Base
    {

        /// <summary>
        /// Database search version read in CalculateUnit and used to load the stored unit data.
        /// </summary>
        string unitVersion;

        /// <summary>
        /// Supply voltage given to the WaterToWater engine; it is set together with nominalVolt
        /// from the "power_supply" key.
        /// </summary>
        int unitVolt;
        /// <summary>
        /// Voltage written into each UnitInfo; it currently always holds the same value as
        /// unitVolt.
        /// </summary>
        int nominalVolt;

        /// <summary>
        /// Always "BXW_60HZ", whatever unit_code Init receives; it is the key used to load stored
        /// unit data.
        /// </summary>
        string unitCode;
        
        eSelectionType selType;


        ConfigEngine unitConfig;
        /// <summary>
        /// Data set being worked on. CalculateUnit sets it to the caller's object, and
        /// GetAvailableUnits replaces it with each candidate clone, so it holds the last candidate
        /// after a search.
        /// </summary>
        sWWchiller DS;

        /// <summary>
        /// Valve options found by the value of the "application" key. The code reads Slicers[0] and
        /// EnvelopeIndex of the chosen entry when setting water temperature limits and splitting
        /// envelopes.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Set by loadEnvelopes when valve "X" runs below its first slicer; CalculateUnit then adds
        /// the valve alert note.
        /// </summary>
        bool showValveChange;

        /// <summary>
        /// Must run before any other method, because it creates unitConfig and fills tValves.
        /// unit_code is used only to build the configuration engine.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {

            unitCode = "BXW_60HZ";

            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code, Generic.GetUnitShortName(unit_code));
            unitConfig.CommercialCode = commercial_code;

            showValveChange = false;

            this.tValves.Add(new ThermostaticValve("°", 4, 1));
            this.tValves.Add(new ThermostaticValve("X", 4, 1));
            this.tValves.Add(new ThermostaticValve("Y", 4, 0));



        }

        /// <summary>
        /// Fills unitDS for the commercial code it carries and returns true only when the engine
        /// left no error messages. It returns false early if the code cannot be parsed or no stored
        /// data is found.
        /// </summary>
        public override bool CalculateUnit(sWWchiller unitDS)
        {


            DS = unitDS;
            unitConfig.CommercialCode = DS.CommercialCode;

            DS.UnitSize = unitConfig.GetKey("size");

            // A parsing message means the commercial code could not be split into keys, so nothing
            // further can be read from it.
            if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCode)
                return false;

            unitVersion = unitConfig.ReadDbSearchVersion();


            // Clears earlier results before the stored data and new calculations are loaded into
            // the same object.
            DS.ClearData();

            // Code "6" gives 220 V and "7" gives 440 V. Any other value, including a missing key,
            // falls through to 380 V.
            switch (unitConfig.GetKey("power_supply"))
            {
                case "6":
                    unitVolt = 220;
                    nominalVolt = 220;
                    break;
                case "7":
                    unitVolt = 440;
                    nominalVolt = 440;
                    break;
                default:
                    unitVolt = 380;
                    nominalVolt = 380;
                    break;
            }

            



            // Stored data is keyed by unit code, database version and heat recovery option. On
            // failure a DataLoading message is recorded and false is returned.
            if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
            {

                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.DataLoading });

                return false;

            }



            // Dimensions, drawings
            if ( unitConfig.IsSizeEqualToOrLessThan("4046") )
            {
                if (unitConfig.IsValue("version", "L"))
                {
                    DS.GeneralData.Dimensions.DrawingName = "NXW_1S.jpg";
                }
                else
                {
                    DS.GeneralData.Dimensions.DrawingName = "NXW_1.jpg";
                }
            }
            else if (unitConfig.IsSizeEqualToOrLessThan("4060"))
            {
                if (unitConfig.IsValue("version", "L"))
                {
                    DS.GeneralData.Dimensions.DrawingName = "NXW_1S.jpg";
                }
                else
                {
                    DS.GeneralData.Dimensions.DrawingName = "NXW_2.jpg";
                }
            }
            else
            {
                if (unitConfig.IsValue("version", "L"))
                {
                    DS.GeneralData.Dimensions.DrawingName = "NXW_1S.jpg";
                }
                else
                {
                    DS.GeneralData.Dimensions.DrawingName = "NXW_3.jpg";
                }
            }



            // Runs after LoadOldValues because the exchanger and capacity figures it copies come
            // from DS.GeneralData.
            calcWorkingModes();

            // loadEnvelopes sets this flag while calcWorkingModes runs, so it must be read after
            // that call.
            if (showValveChange)
                DS.Notes.Add(new Document.Paragraph(valnoLio.Selection.alert_valveX));



            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Updates two input boxes in a fixed order: ctrls[0] is the cooling user water outlet and
        /// ctrls[1] is the recovery water outlet. The list must therefore hold at least two items.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {

            unitConfig.CommercialCode = commercial_code;

            UpdateCoolUsrTwout(ctrls[0]);
            UpdateRecoveryTwout(ctrls[1]);


        }

        /// <summary>
        /// Returns one cloned, loaded data set for each size and option set that passes the
        /// filters. An empty list means the search asks for something this family does not offer.
        /// The loop changes unitConfig keys as it goes.
        /// </summary>
        public override List<sWWchiller> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {

            List<sWWchiller> units = new List<sWWchiller>();

            int soundLimit = 0;


            // The non-short-circuit | tests every term. The search must ask for a chiller and must
            // not ask for a heat pump or a multifunction unit.
            if (searchedKeys.Contains("water_chiller") == false | searchedKeys.Contains("water_heatpump") | searchedKeys.Contains("water_multifunction"))
                return units;

            List<string> desideredVersions = new List<string>();
            List<string> desiredPumpGeo = new List<string>();
            List<string> desiredPumpUser = new List<string>();


            bool hasPumpGeo = searchedKeys.Contains("outer-water-pump");
            bool hasPumpUser = searchedKeys.Contains("inner-water-pump");

            bool hasRecovPart = searchedKeys.Contains("partial-recovery");
            bool hasRecovTotal = searchedKeys.Contains("total-recovery");

            bool hasWaterTank = searchedKeys.Contains("water-tank");



            // Partial and total recovery cannot both be fitted, so asking for both gives no match.
            if (hasRecovPart & hasRecovTotal)
                return units;

            if (hasPumpGeo | hasPumpUser)
                return units;



            if (hasWaterTank)
                return units;



            // When no pump is requested, the list holds only "°", so each SetKey below asks for a
            // unit without that pump.
            if (hasPumpGeo)
            {
                foreach (string item in unitConfig.GetKeyOptionList("pump_geo"))
                    if (item != "°")
                        desiredPumpGeo.Add(item);
            }
            else
                desiredPumpGeo.Add("°");

            if (hasPumpUser)
            {
                foreach (string item in unitConfig.GetKeyOptionList("pump_user"))
                    if (item != "°")
                        desiredPumpUser.Add(item);
            }
            else
                desiredPumpUser.Add("°");



            bool hasStandard = searchedKeys.Contains("version-standard");
            bool hasHighEfficiency = searchedKeys.Contains("version-highefficiency");

            // Asking for high efficiency without standard gives no match. Otherwise versions "°"
            // and "L" are both tried.
            if (hasHighEfficiency & !hasStandard)
                return units;


            // Includo sempre modello versione "L" e "°"
            desideredVersions.Add("°");
            desideredVersions.Add("L");



            // A key such as "sound-check:70" sets soundLimit to 70. With no such key, soundLimit
            // stays 0 and sound is not filtered.
            if (searchedKeys.FindIndex(item => item.StartsWith("sound-check")) != -1)
                soundLimit = int.Parse(searchedKeys.Find(item => item.StartsWith("sound-check")).Replace("sound-check:", ""));



            foreach (string size in unitConfig.ReadSizeList())
            {
                // ForceKey sets the size directly. The SetKey calls that follow return false for
                // options that size does not allow, and those combinations are skipped.
                unitConfig.ForceKey("size", size);

                foreach (var version in desideredVersions)
                    if (unitConfig.SetKey("version", version))
                    {

                        // With partial recovery requested, a version that cannot take option "D"
                        // is skipped; the same is done with "T" for total recovery.
                        if (hasRecovPart & !unitConfig.SetKey("heat_recovery", "D"))
                            continue;

                        if (hasRecovTotal & !unitConfig.SetKey("heat_recovery", "T"))
                            continue;
                        
                        foreach (var pumpGeo in desiredPumpGeo)
                            if (unitConfig.SetKey("pump_geo", pumpGeo))

                                foreach (var pumpUser in desiredPumpUser)
                                    if (unitConfig.SetKey("pump_user", pumpUser))
                                    {


                                        // Each candidate starts from a copy of the reference data
                                        // set, so the requested conditions carry over and the
                                        // reference itself stays unchanged.
                                        DS = referenceDS.Clone<sWWchiller>();
                                        DS.UnitCode = unitConfig.UnitCode;
                                        DS.UnitSize = size;
                                        DS.CommercialCode = unitConfig.CommercialCode;



                                        if (DS.LoadOldValues(unitCode, unitConfig.ReadDbSearchVersion(), unitConfig.GetKey("heat_recovery")) == false)
                                            continue;



                                        // Keeps units within ±30% of the asked capacity. If 100
                                        // was asked, capacities from 70 to 130 pass. An asked
                                        // capacity of 0 turns this filter off.
                                        if (referenceDS.Results.Cooling.Capacity_Asked != 0) // Only if there was a search...
                                            if (DS.GeneralData.CoolingData.Capacity < referenceDS.Results.Cooling.Capacity_Asked * 0.7 | DS.GeneralData.CoolingData.Capacity > referenceDS.Results.Cooling.Capacity_Asked * 1.3)
                                                continue;



                                        // The check applies only when a sound limit was given;
                                        // units whose sound power is above it are dropped.
                                        if (soundLimit > 0 & DS.GeneralData.SoundData.Power > soundLimit)
                                            continue;


                                        units.Add(DS);


                                    }

                    }



            }
            return units;
        }








        /// <summary>
        /// Sets the allowed range and the fallback value of the cooling user outlet temperature
        /// from the application and heat recovery keys. An out-of-range value is reset before the
        /// new limits are written.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {

            double tCoolUsrWoutMin = COOLING_USR_WATER_OUT_MIN;
            double tCoolUsrWoutMax = COOLING_USR_WATER_OUT_MAX;
            double tCoolUsrWout = COOLING_USR_WATER_OUT;



            // For application "Y", the range runs from -8 up to that valve's first slicer, and the
            // fallback value becomes that upper limit.
            if (unitConfig.IsValue("application", "Y"))
            {
                tCoolUsrWoutMin = -8d;
                tCoolUsrWoutMax = this.tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                tCoolUsrWout = tCoolUsrWoutMax;
            }
            // For application "X" without total recovery, only the lower limit drops to -8; the
            // default upper limit stays.
            if (unitConfig.IsValue("application", "X") & !unitConfig.IsValue("heat_recovery", "T"))
            {
                tCoolUsrWoutMin = -8d;

            }

            if (tbox.value < tCoolUsrWoutMin | tbox.value > tCoolUsrWoutMax)
                tbox.value = tCoolUsrWout;


            tbox.minimum_value = tCoolUsrWoutMin;
            tbox.maximum_value = tCoolUsrWoutMax;

        }

        /// <summary>
        /// Partial recovery ("D") lowers the upper limit to 50; all other options keep the
        /// defaults. A value of 55 with "D" is reset to RECOVERY_WATER_OUT.
        /// </summary>
        private void UpdateRecoveryTwout(control_item tbox)
        {

            double tRecoveryWoutMin = RECOVERY_WATER_OUT_MIN;
            double tRecoveryWoutMax = RECOVERY_WATER_OUT_MAX;
            double tRecoveryWout = RECOVERY_WATER_OUT;


            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                tRecoveryWoutMax = 50d;
            }




            if (tbox.value < tRecoveryWoutMin | tbox.value > tRecoveryWoutMax)
                tbox.value = tRecoveryWout;


            tbox.minimum_value = tRecoveryWoutMin;
            tbox.maximum_value = tRecoveryWoutMax;

        }

        /// <summary>
        /// Ordina i vari calcoli sui modi di lavoro
        /// </summary>
        private void calcWorkingModes()
        {

            // Built once per calculation from the three UnitInfo objects; its messages replace
            // those in DS when it finishes.
            WaterToWater waterToWaterUnit;



            WaterToWater.UnitInfo coolingInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo heatingInfo = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo recoveryInfo = new WaterToWater.UnitInfo();

            // Cooling
            coolingInfo.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            coolingInfo.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            coolingInfo.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            coolingInfo.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            coolingInfo.outer_exchanger.Kcoefficient = DS.GeneralData.Condenser.Kcoefficient;
            coolingInfo.outer_exchanger.Qmin = DS.GeneralData.Condenser.MinimumFlow;
            coolingInfo.outer_exchanger.Qmax = DS.GeneralData.Condenser.MaximumFlow;

            coolingInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            coolingInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            coolingInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            coolingInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            coolingInfo.inner_exchanger.Kcoefficient = DS.GeneralData.Evaporator.Kcoefficient;
            coolingInfo.inner_exchanger.Qmin = DS.GeneralData.Evaporator.MinimumFlow;
            coolingInfo.inner_exchanger.Qmax = DS.GeneralData.Evaporator.MaximumFlow;

            coolingInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity); // Cooling
            coolingInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed); // Cooling
            coolingInfo.Capacity = DS.GeneralData.CoolingData.Capacity;
            coolingInfo.Power = DS.GeneralData.CoolingData.Power;
            coolingInfo.Current = DS.GeneralData.CoolingData.Current;
            coolingInfo.Voltage = nominalVolt;
            coolingInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling);



            // Heating
            if (DS.Results.Heating.ToDo)
            {

                heatingInfo = coolingInfo.Clone<WaterToWater.UnitInfo>();
                heatingInfo.envelopes = loadEnvelopes(eCalcWhere.Heating);


            }
                



            // Recovery
            if (DS.Results.Recovery.ToDo)
            {


                // Partial recovery uses its own capacity polynomial and sets Power to -1.
                // Otherwise the total recovery polynomial is used and Power keeps its default.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recoveryInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    recoveryInfo.Power = -1;
                }
                else
                    recoveryInfo.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);

                recoveryInfo.Capacity = DS.GeneralData.RecoveryData.Capacity;
                recoveryInfo.Voltage = nominalVolt;

                recoveryInfo.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryInfo.inner_exchanger.DT = RECOVERY_WATER_DT;
                recoveryInfo.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryInfo.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryInfo.inner_exchanger.Kcoefficient = DS.GeneralData.Recovery.Kcoefficient;
                recoveryInfo.inner_exchanger.Qmin = DS.GeneralData.Recovery.MinimumFlow;
                recoveryInfo.inner_exchanger.Qmax = DS.GeneralData.Recovery.MaximumFlow;


            }


           


            // The null arguments leave those two engine inputs empty. unitVolt, not nominalVolt,
            // goes to the constructor.
            waterToWaterUnit = new WaterToWater(coolingInfo, null, heatingInfo, recoveryInfo, null, this.unitVolt, DS.CalculationRule);
            waterToWaterUnit.isWaterReversible = true; // Questo parametro esce fuori dal Motore di calcolo, ma è stato evidenziato e gestito qui.
            waterToWaterUnit.Run(this.DS);

            // The engine's message list replaces whatever DS held before, so CalculateUnit's error
            // check sees only the engine's messages.
            DS.Messages = waterToWaterUnit.Messages ;
            

        }

        /// <summary>
        /// Returns ten polynomial coefficients for the requested curve. A type not listed keeps all
        /// ten at zero.
        /// </summary>
        double[] loadPolyData(Generic.ePolyType unitType)
        {

            double[] coeff_Cool_capacityPoly = new double[10];

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:

                    // GT012
                    coeff_Cool_capacityPoly[0] = 909.443326286112;
                    coeff_Cool_capacityPoly[1] = 23.2325057622984;
                    coeff_Cool_capacityPoly[2] = 1.82615812094171;
                    coeff_Cool_capacityPoly[3] = -0.329518172729507;
                    coeff_Cool_capacityPoly[4] = 0.500801499899994;
                    coeff_Cool_capacityPoly[5] = -0.157420666165933;
                    coeff_Cool_capacityPoly[6] = 0.00838458964216565;
                    coeff_Cool_capacityPoly[7] = 0.00583378048489501;
                    coeff_Cool_capacityPoly[8] = -0.00935223627097107;
                    coeff_Cool_capacityPoly[9] = 0.00034074073911477;


                    break;
                case ePolyType.CoolingAbsorbed:

                    // GT012
                    coeff_Cool_capacityPoly[0] = 747.345778846121;
                    coeff_Cool_capacityPoly[1] = 5.50803146809981;
                    coeff_Cool_capacityPoly[2] = -12.4242979111125;
                    coeff_Cool_capacityPoly[3] = -0.120211926161212;
                    coeff_Cool_capacityPoly[4] = -0.0817954225405527;
                    coeff_Cool_capacityPoly[5] = 0.713730323798303;
                    coeff_Cool_capacityPoly[6] = 0.00265089971542686;
                    coeff_Cool_capacityPoly[7] = 0.00263631194800239;
                    coeff_Cool_capacityPoly[8] = -0.000357143008249444;
                    coeff_Cool_capacityPoly[9] = -0.00474074201681003;

                    break;
                case ePolyType.PartialRecoveryCapacity:

                    // GT012
                    coeff_Cool_capacityPoly[0] = 2196.55421971088;
                    coeff_Cool_capacityPoly[1] = -54.8200892130017;
                    coeff_Cool_capacityPoly[2] = 30.1286218408621;
                    coeff_Cool_capacityPoly[3] = 0.441113926812098;
                    coeff_Cool_capacityPoly[4] = 0.54030612149251;
                    coeff_Cool_capacityPoly[5] = -0.933106575973206;
                    coeff_Cool_capacityPoly[6] = -0.00192901220963573;
                    coeff_Cool_capacityPoly[7] = -0.00382653060181488;
                    coeff_Cool_capacityPoly[8] = -0.00653061224466609;
                    coeff_Cool_capacityPoly[9] = 0.013086419753078;


                    break;
                case ePolyType.TotalRecoveryCapacity:



                    // GT012
                    coeff_Cool_capacityPoly[0] = 1019.26526342712;
                    coeff_Cool_capacityPoly[1] = 22.2994965602091;
                    coeff_Cool_capacityPoly[2] = -4.09227289449256;
                    coeff_Cool_capacityPoly[3] = -0.267803003285038;
                    coeff_Cool_capacityPoly[4] = 0.421243722572195;
                    coeff_Cool_capacityPoly[5] = 0.0617444699118692;
                    coeff_Cool_capacityPoly[6] = 0.00673179772261706;
                    coeff_Cool_capacityPoly[7] = 0.00522150978557361;
                    coeff_Cool_capacityPoly[8] = -0.00828175125815979;
                    coeff_Cool_capacityPoly[9] = -0.00102222213944901;

                    break;
                default:
                    break;
            }

            // Percheè i polinomi ritornano valore in MBh/h...
            for (int i = 0; i <= 9; i++)
                coeff_Cool_capacityPoly[i] /= 1000;


            return coeff_Cool_capacityPoly;
        }

        /// <summary>
        /// Builds the single operating envelope for the given mode from six fixed points, then
        /// either splits it by the chosen valve's slicers or marks it as out of range. It also
        /// resets and may set showValveChange.
        /// </summary>
        List<Envelope> loadEnvelopes(eCalcWhere useAs)
        {
            List<Envelope> envelopes = new List<Envelope>();
            Envelope evnvelope;
            

            ThermostaticValve tValve = this.tValves.Find(unitConfig.GetKey("application"));


            // Reset on each call. Both calls in calcWorkingModes test the same conditions, so the
            // flag ends up the same either way.
            showValveChange = false;



            // Standard
            evnvelope = new Envelope();
            evnvelope.Add(-8, 25);
            evnvelope.Add(-8, 50);
            evnvelope.Add(-3, 55);
            evnvelope.Add(18, 55);
            evnvelope.Add(18, 30);
            evnvelope.Add(13, 25);
            evnvelope.Type = Envelope.EnvelopeType.Standard;


            // With valve "X", an outlet below its first slicer in any active mode draws the
            // envelope dashed and unfilled instead of splitting it, and flags the alert note.
            if (tValve.Name == "X" & DS != null)
            {
                if ((DS.Results.Cooling.ToDo & DS.Results.Cooling.InnerExchanger.OutletTemperature < tValve.Slicers[0]) |
                    (DS.Results.Heating.ToDo & DS.Results.Heating.InnerExchanger.OutletTemperature < tValve.Slicers[0]))
                {
                    evnvelope.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                    evnvelope.Fill = false;
                    showValveChange = true;

                }
                else
                    evnvelope.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);

            }
            else
                evnvelope.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);


            // Adds the envelope tagged with the mode it serves, so heating and cooling lists
            // differ only by that tag.
            envelopes.Add(evnvelope, useAs);


            return envelopes;
        }


    }

}
