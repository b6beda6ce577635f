/*
 * Selects and rates one air-to-water chiller family for a selection tool. Init configures the unit
 * and its thermostatic valve options. UpdateOptions limits the user's air and water-outlet
 * temperature controls to what the current commercial code allows. CalculateUnit rates one
 * configuration: it loads stored unit data into the shared DS field, fills the pump list, then
 * runs the working-mode calculation, which builds capacity and power polynomials and operating
 * envelopes and writes results, messages and the DCPX flag back. GetAvailableUnits walks size,
 * version and plumbing combinations that match a search. DS, unitConfig, DCPXon and
 * showValveChange are shared instance state, so CalculateUnit's steps depend on their order, and
 * GetAvailableUnits leaves DS and the config keys at the last combination it tried.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selection.air_to_water
{
    class ANL_2_CO : _Base
    {
        /// <summary>
        /// Must run before the other methods, because they all read unitConfig, unitCode and
        /// tValves.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // The fixed code "ANL_2", not unit_code, is the key for stored data, curves and pump
            // lists in LoadOldValues, wLetturaCurva and LoadPumpList.
            unitCode = "ANL_2";
            selType = sel_type;
            unitConfig = new zentaVio.ConfigEngine(unit_code, zentaVio.Generic.GetUnitShortName(unit_code));
            unitConfig.CommercialCode = commercial_code;

            // These bounds become the first control's range in UpdateOptions, with a maximum of 43
            // below size 620.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 44;

            showValveChange = false;
            // Valves are looked up by the value of the "application" key. UpdateOptions reads the
            // "Y" entry's first slicer as the water-outlet maximum, and loadEnvelopes treats "X"
            // specially.
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("°", 4d, 1));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("X", 4d, 1));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("Y", 4d, 0));
        }
        /// <summary>
        /// Returns false on an unparsable code, on missing stored data, or when the working-mode
        /// run reports errors. Otherwise DS holds the rated results, notes and technical document
        /// inputs.
        /// </summary>
        public override bool CalculateUnit(Aldenex.ChillerSelector.Calculator.sAWchiller unitDS)
        {
            DS = unitDS;
            unitConfig.CommercialCode = DS.CommercialCode;
            DS.UnitSize = unitConfig.GetKey("size");

            // Stops on a code parsing failure before any stored data is loaded or cleared.
            if (unitConfig.Message.Item3 == zentaVio.ConfigEngine.MessageTypes.ParsingCode)
                return false;

            // This version string selects the stored data, the ESEER curve and the pump curve, so
            // it is read before any of those loads.
            unitVersion = unitConfig.ReadDbSearchVersion();

            #region Other necessary data handling

            // Clears earlier results so a reused data set does not carry values from a previous
            // calculation into this one.
            DS.ClearData();

            // unitVolt must be set before loadPlumbingData and calcWorkingModes, which pass it to
            // the pump list and the working-mode calculator.
            unitVolt = 400;
            nominalVolt = 400;

            // LoadOldValues fills GeneralData (capacity, power, exchangers, sound) that every
            // later step reads. On failure only a DataLoading message is added and nothing is
            // rated.
            if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))//load old-values
            {
                DS.Messages.Add(new zentaVio.Generic.CalculationMessage() //load old-values not available
                {
                    where = zentaVio.Generic.eCalcWhere.None,
                    message = zentaVio.Generic.eCalcMessages.DataLoading
                });
                return false;
            }
            #endregion

            //update [COOLING] temperatures
            DS.GeneralData.CoolingData.referenceAirTemperatureDB = COOLING_AIR;
            // Inlet is outlet plus the temperature difference. For example, an outlet of 7 with a
            // difference of 5 gives an inlet of 12.
            DS.GeneralData.CoolingData.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
            DS.GeneralData.CoolingData.referenceWaterTemperatureOUT = COOLING_WATER_OUT;



            #region Defining unit image for report
            // Sizes up to 340 use the first drawing, exactly 400 the second, and all larger or
            // other sizes the third.
            if (unitConfig.IsSizeEqualToOrLessThan("340"))
                DS.GeneralData.Dimensions.DrawingName = "ANL2_CO_1.jpg";
            else if (unitConfig.IsSizeEqualTo("400"))
                DS.GeneralData.Dimensions.DrawingName = "ANL2_CO_2.jpg";
            else
                DS.GeneralData.Dimensions.DrawingName = "ANL2_CO_3.jpg";
            #endregion
            #region Special codes management

            // Must come before calcWorkingModes and the ESEER block, since both branch on whether
            // Pumps has any entries.
            loadPlumbingData();


            #endregion

            //calculate unit working-modes
            calcWorkingModes();

            #region Data cleaning & DCPX

            // Runs after calcWorkingModes has set DCPXon from the working-mode result. Fan group
            // "J" forces it off, and the same key also hides the low-temperature envelope.
            if (unitConfig.IsValue("fan_group", "J")) 
                DCPXon = false;

            #endregion
            
            #region Technical documentation

            // Plumbing option "00" passes null, so the document shows no plumbing description for
            // the plain unit.
            TechnicalDocument = zentaVio.Generic.GetTechnicalDocument(unitConfig, unitConfig.GetKeyDescription("model"), //MODEL
                                                                      DCPXon, DCPXon, //DCP | DCP3
                                                                      DS.GeneralData.CoolingData.Capacity, //Cooling Capacity
                                                                      DS.GeneralData.CoolingData.referenceAirTemperatureDB, DS.GeneralData.CoolingData.referenceWaterTemperatureIN, DS.GeneralData.CoolingData.referenceWaterTemperatureOUT, //Cooling Data
                                                                      DS.GeneralData.CoolingCircuit.CircuitNumber,//Circuit number
                                                                      DS.GeneralData.CoolingCircuit.CompressorNumber,//Compressors number
                                                                      DS.GeneralData.FanGroup.Number,//Fan group number
                                                                      DS.GeneralData.WaterExchanger.Connections, //Connections
                                                                      unitConfig.IsValue("plumbing", "00") ? null : unitConfig.GetKeyDescription("plumbing"),//Plumbing
                                                                      DS.Results.Cooling.Pumps.Count,//Pumps Number
                                                                      DS.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, DS.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,//Expansion tanks
                                                                      DS.GeneralData.WaterExchanger.HydroKit.TankNumber, DS.GeneralData.WaterExchanger.HydroKit.TankCapacity, //Hydro-tanks
                                                                      mSystem_converter);
            #endregion
            #region ESEER
            // Only this rule sets ESEER here. It is zeroed first, so a failed curve read leaves 0
            // rather than the loaded value.
            if (DS.CalculationRule == Aldenex.ChillerSelector.Calculator.CalculationRules.EN_14511_2013)
            {
                DS.GeneralData.CoolingData.ESEER = 0;
                zentaVio.Generic.ISDIAGRAMS curve;
                // Curve "1" holds the ESEER values. The [1,2,2] entry is taken when the unit has
                // pumps, and [1,2,1] when it has none.
                if (zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out curve, "1"))
                {
                    if (DS.Results.Cooling.Pumps.Count > 0)
                        DS.GeneralData.CoolingData.ESEER = curve.Curv.C[1, 2, 2];
                    else
                        DS.GeneralData.CoolingData.ESEER = curve.Curv.C[1, 2, 1];
                }
            }
            #endregion


            // showValveChange is set inside loadEnvelopes during calcWorkingModes, when valve "X"
            // cannot cover the requested outlet temperature.
            if (showValveChange)
                DS.Notes.Add(new PageDocument.Document.Paragraph(valnoLio.Selection.alert_valveX));
            if (DCPXon)
                DS.Notes.Add(new PageDocument.Document.Paragraph(string.Format(valnoLio.Selection.note_accessoryNeeded, "DCPX")));

            unitDS = DS;
            // DS.Messages was replaced by the working-mode calculator's messages in
            // calcWorkingModes, so this reflects that run's errors.
            return !DS.Messages.HasErrors();
        }
        /// <summary>
        /// The first control is air temperature and the second is water outlet temperature. A value
        /// outside the new range is reset to the default before the bounds are written.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            double min_val = this.COOLING_AIR_MIN;
            double max_val = this.COOLING_AIR_MAX;
            double def_val = this.COOLING_AIR;

            // Size, application and version checks below read this code, so it must be set first.
            unitConfig.CommercialCode = commercial_code;

            if (unitConfig.IsSizeLessThan("620"))
                max_val = 43;


            Aldenex.ChillerSelector.Calculator.control_item cAquaTemp = ctrls[0];
            // For example, at size 340 a stored air value of 44 exceeds the 43 limit and is
            // replaced by COOLING_AIR.
            if (cAquaTemp.value < min_val || cAquaTemp.value > max_val) cAquaTemp.value = def_val;
            cAquaTemp.minimum_value = min_val;
            cAquaTemp.maximum_value = max_val;


            cAquaTemp = ctrls[1];

            min_val = this.COOLING_WATER_OUT_MIN;
            max_val = this.COOLING_WATER_OUT_MAX;
            def_val = this.COOLING_WATER_OUT;

            // Application "Y" allows outlet water down to -6, caps it at the "Y" valve's first
            // slicer, and uses that cap as the default.
            if (unitConfig.IsValue("application", "Y"))
            {
                min_val = -6;
                max_val = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                def_val = max_val; //set default to max
            }
            // Application "X" lowers the minimum to -6 only without heat recovery "D".
            if (unitConfig.IsValue("application", "X") & !unitConfig.IsValue("heat_recovery", "D"))
                min_val = -6;

            // Only an already lowered minimum of -6 drops further, to -10, for size 580 and up
            // with version "°". This matches the wider envelope in loadEnvelopes.
            if (min_val == -6 && unitConfig.IsSizeEqualToOrGreaterThan("580") && unitConfig.IsValue("version", "°"))
                min_val = -10;

            if (cAquaTemp.value < min_val || cAquaTemp.value > max_val) cAquaTemp.value = def_val;
            cAquaTemp.minimum_value = min_val;
            cAquaTemp.maximum_value = max_val;
        }
        /// <summary>
        /// Returns one data set per valid size, version and plumbing combination whose loaded data
        /// passes the capacity and sound filters. An unmatched search returns an empty list.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.sAWchiller> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            List<Aldenex.ChillerSelector.Calculator.sAWchiller> units = new List<Aldenex.ChillerSelector.Calculator.sAWchiller>();
            int sound_limit = 0;

            // Only a pure chiller search continues. Any heat-pump, free-cooling or multifunction
            // key, or a missing "air_chiller" key, yields no units.
            if (!searchedKeys.Contains("air_chiller") | searchedKeys.Contains("air_heatpump") | searchedKeys.Contains("air_freecooling") | searchedKeys.Contains("air_multifunction"))
                return units;


            List<string> version_list = new List<string>();
            List<string> plumbing_list = new List<string>();

            bool hpump = searchedKeys.Contains("water-pump");
            bool tank = searchedKeys.Contains("water-tank");
            bool totalR = searchedKeys.Contains("total-recovery");
            bool partialR = searchedKeys.Contains("partial-recovery");
            bool hightemp = searchedKeys.Contains("version-highefficiency");


            // Total recovery is not offered by this family.
            if (totalR) return units;

            if (hpump)
            {
                foreach (var el in unitConfig.GetKeyOptionList("plumbing"))
                {
                    // Only "00" meets both tests ("0" parses to 0, which is even), so this drops
                    // the pump-less option from the pump search.
                    if (el == "00" & int.Parse(el.Substring(1)) % 2 == 0)
                        continue;

                    if (tank)
                    {
                        // With a tank requested, only options starting with "0" are kept. "00" was
                        // already skipped above.
                        if (el.StartsWith("0"))
                            plumbing_list.Add(el);
                    }
                    else
                    {
                        // Pumps without a tank take the options starting with "P".
                        if (el.StartsWith("P"))
                            plumbing_list.Add(el);
                    }
                }
            }
            else
            {
                // Without pumps, only the plain "00" plumbing is tried.
                plumbing_list.Add("00");
            }

            // High-efficiency versions are not offered, so the search ends empty.
            if (hightemp) return units;
            version_list.Add("°");
            version_list.Add("L");

            // The key has the form "sound-check:<n>". A limit of 0, the value when the key is
            // absent, disables the sound filter.
            if (searchedKeys.FindIndex(item => item.StartsWith("sound-check")) != -1)
                sound_limit = int.Parse(searchedKeys.Find(item => item.StartsWith("sound-check")).Replace("sound-check:", ""));


            foreach (var size in unitConfig.ReadSizeList())
            {
                // Size is forced, while version and plumbing go through SetKey, whose result
                // decides whether the combination is allowed for that size.
                unitConfig.ForceKey("size", size);
                foreach (var version in version_list)
                {
                    if (unitConfig.SetKey("version", version))
                    {
                        // Partial recovery requires that option "D" can be set for this size and
                        // version. Otherwise the version is skipped.
                        if (partialR && !unitConfig.SetKey("heat_recovery", "D")) continue;
                        foreach (var plumbing in plumbing_list)
                        {
                            if (unitConfig.SetKey("plumbing", plumbing))
                            {
                                // Each candidate starts from referenceDS and is given its own unit
                                // code, size and commercial code before its stored data is loaded.
                                DS = Aldenex.ChillerSelector.Calculator.Clone(referenceDS);

                                DS.UnitCode = unitConfig.UnitCode;
                                DS.UnitSize = size;
                                DS.CommercialCode = unitConfig.CommercialCode;
                                if (DS.LoadOldValues(unitCode, unitConfig.ReadDbSearchVersion(), unitConfig.GetKey("heat_recovery")))
                                {
                                    // An asked capacity of 0 accepts any size. Otherwise capacity
                                    // must lie within ±30%: an ask of 100 accepts 70 to 130, both
                                    // ends included.
                                    if (referenceDS.Results.Cooling.Capacity_Asked == 0 || !(DS.GeneralData.CoolingData.Capacity < referenceDS.Results.Cooling.Capacity_Asked * 0.7 || DS.GeneralData.CoolingData.Capacity > referenceDS.Results.Cooling.Capacity_Asked * 1.3))
                                    {
                                        // With a limit set, a unit whose sound power exceeds it is
                                        // dropped. A value equal to the limit passes.
                                        if (!(sound_limit > 0 & DS.GeneralData.SoundData.Power > sound_limit))
                                        {
                                            units.Add(DS);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return units;
        }

        #region Specific code
        /// <summary>
        /// Supply voltage, passed to the pump list and the working-mode calculator. nominalVolt
        /// below becomes the UnitInfo voltage.
        /// </summary>
        int unitVolt;
        int nominalVolt;

        /// <summary>
        /// Stored-data version read from the config in CalculateUnit.
        /// </summary>
        string unitVersion;
        string unitCode;

        zentaVio.Generic.eSelectionType selType;
        zentaVio.ConfigEngine unitConfig;
        /// <summary>
        /// Working data set shared by all helpers. CalculateUnit and GetAvailableUnits overwrite
        /// it.
        /// </summary>
        Aldenex.ChillerSelector.Calculator.sAWchiller DS;

        /// <summary>
        /// Filled in Init and searched by the "application" key value.
        /// </summary>
        Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();

        /// <summary>
        /// Reset and set by loadEnvelopes, then read by CalculateUnit to add the valve alert note.
        /// </summary>
        bool showValveChange;
        /// <summary>
        /// Builds the cooling and, when requested, recovery inputs from DS and the config, runs the
        /// working-mode calculator on DS, then copies back the DCP flag and messages.
        /// </summary>
        void calcWorkingModes()
        {
            zentaVio.Generic.ISDIAGRAMS curve;
            // Pump curve "2". A failed read makes the K coefficient fall back to the exchanger
            // value.
            bool pumpCurveRead = zentaVio.Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out curve, "2");
            loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);


            Aldenex.ChillerSelector.AirToWater.UnitInfo cooling = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo recovery = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            cooling.WaterOut_temperature = COOLING_WATER_OUT;
            cooling.DT = COOLING_WATER_DT;
            cooling.DT_min = COOLING_WATER_DT_MIN;
            cooling.DT_max = COOLING_WATER_DT_MAX;
            // With pumps the K coefficient comes from the pump curve when it can be read.
            // Otherwise it is the exchanger's own value.
            if (DS.Results.Cooling.Pumps.Count > 0 && pumpCurveRead)
                cooling.Kcoefficient = Aldenex.ChillerSelector.Calculator.CalcKcoeff((int)curve.Curv.C[1, 1, 1], curve.Curv.C[1, 2, 1]);
            else
                cooling.Kcoefficient = DS.GeneralData.WaterExchanger.Kcoefficient;
            // Flow limits come from the loaded exchanger data.
            cooling.Qmin = DS.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = DS.GeneralData.WaterExchanger.MaximumFlow;

            cooling.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);

            // The nominal capacity, power and current from stored data are the reference values
            // the polynomials work against.
            cooling.Capacity = DS.GeneralData.CoolingData.Capacity;
            cooling.Power = DS.GeneralData.CoolingData.Power;
            cooling.Current = DS.GeneralData.CoolingData.Current;
            cooling.Voltage = nominalVolt;
            cooling.Air_temperature = COOLING_AIR;

            cooling.DCPsetpoint = 10;

            // loadEnvelopes reads DS and sets showValveChange, so the valve note depends on this
            // call.
            cooling.envelopes = loadEnvelopes();

            // Recovery inputs are filled only when recovery is requested. Otherwise an empty
            // UnitInfo is passed.
            if (DS.Results.Recovery.ToDo)
            {
                // Capacity and K coefficient are set only for heat recovery "D".
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery.Capacity = DS.GeneralData.RecoveryData.Capacity;
                    recovery.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                }
                recovery.Voltage = nominalVolt;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;

                recovery.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
            }

            // Runs on DS in place. The two null slots and the 0 are inputs this unit does not use.
            Aldenex.ChillerSelector.AirToWater wm = new Aldenex.ChillerSelector.AirToWater(cooling, null, null, recovery, this.GlycolFreeSidePercentage, 0, unitVolt, DS.CalculationRule);
            wm.Run(DS);

            DCPXon = wm.isDCPactive;
            // Replaces DS.Messages, so CalculateUnit's final check sees only what this run
            // reported.
            DS.Messages = wm.Messages;
        }
        /// <summary>
        /// Returns ten polynomial coefficients for the requested type, scaled down by 1000. Any
        /// type not listed returns ten zeros.
        /// </summary>
        double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double[] retdoub = new double[10];

            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                    retdoub[0] = 1186.37428918913;
                    retdoub[1] = 27.479968978547;
                    retdoub[2] = -2.83311624826233;
                    retdoub[3] = 0.464104756564994;
                    retdoub[4] = 0.0223873056565454;
                    retdoub[5] = -0.335704606556117;
                    retdoub[6] = -0.0139506635144594;
                    retdoub[7] = -0.000111532311179156;
                    retdoub[8] = -0.0003258992215179;
                    retdoub[9] = 0.00259845148939518;

                    // Sizes above 340 in version "L" use their own capacity set. Absorbed power
                    // below has a matching override.
                    if (unitConfig.IsSizeGreaterThan("340") & unitConfig.IsValue("version", "L"))
                    {
                        retdoub[0] = 1230.53020404231;
                        retdoub[1] = 41.791442303753;
                        retdoub[2] = -25.8655387023733;
                        retdoub[3] = 0.208777493679238;
                        retdoub[4] = -0.201964369485873;
                        retdoub[5] = 0.528765995606891;
                        retdoub[6] = -0.00526245999585591;
                        retdoub[7] = 0.000730973170650038;
                        retdoub[8] = -0.000797817932745706;
                        retdoub[9] = -0.00524444443919264;
                    }
                    break;
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    retdoub[0] = 630.890681895341;
                    retdoub[1] = 9.19166202221348;
                    retdoub[2] = -3.11566584076076;
                    retdoub[3] = 0.0027815336087344;
                    retdoub[4] = -0.00562616020684312;
                    retdoub[5] = 0.416969239279758;
                    retdoub[6] = -0.000158451089804721;
                    retdoub[7] = 3.76671358211005E-05;
                    retdoub[8] = 7.40031211981769E-05;
                    retdoub[9] = -0.002246037751503;
                    if (unitConfig.IsSizeGreaterThan("340") & unitConfig.IsValue("version", "L"))
                    {
                        retdoub[0] = 519.786990273254;
                        retdoub[1] = 1.12417182910501;
                        retdoub[2] = 26.6035893560681;
                        retdoub[3] = 0.0111292961793247;
                        retdoub[4] = 0.0341199942420396;
                        retdoub[5] = -0.622852293505578;
                        retdoub[6] = 0.00033929764892342;
                        retdoub[7] = -0.00116841265355377;
                        retdoub[8] = 0.00286396181335105;
                        retdoub[9] = 0.00634074073759165;

                    }
                    break;
                // Partial recovery has one set for all sizes and versions.
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    retdoub[0] = 31.9333146746026;
                    retdoub[1] = -5.84521514124199;
                    retdoub[2] = 166.69250008687;
                    retdoub[3] = 0.124234727935255;
                    retdoub[4] = -4.29212232676972;
                    retdoub[5] = -0.0668038620857006;
                    retdoub[6] = 0.000268415082494984;
                    retdoub[7] = 0.024185228613872;
                    retdoub[8] = 0.00339422340428412;
                    retdoub[9] = 0.00815599401315713;
                    break;
            }
            // Scaling applies to every type. For example, 1186.37428918913 becomes
            // 1.18637428918913.
            for (int i = 0; i <= 9; i++)
            {
                retdoub[i] = retdoub[i] / 1000;
            }
            return retdoub;
        }
        /// <summary>
        /// Builds a standard and a low-temperature envelope for the current size and version, then
        /// splits or greys them by the application's thermostatic valve.
        /// </summary>
        List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes()
        {
            List<Aldenex.ChillerSelector.Calculator.Envelope> envelopes = new List<Aldenex.ChillerSelector.Calculator.Envelope>();
            Aldenex.ChillerSelector.Calculator.Envelope env;

            Aldenex.ChillerSelector.Calculator.ThermostaticValve tvalve = tValves.Find(unitConfig.GetKey("application"));
            // Reset on every call, so the alert reflects only the current calculation.
            showValveChange = false;

            env = new Aldenex.ChillerSelector.Calculator.Envelope();

            // Sizes below 580 use a lowest first coordinate of -6 and a top of 43.
            if (unitConfig.IsSizeLessThan("580"))
            {
                env.Add(-6, -10);
                env.Add(-6, 33);
                env.Add(+0, 43);
                env.Add(+7, 43);
                env.Add(18, 38);
                env.Add(18, -10);
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                envelopes.Add(env, zentaVio.Generic.eCalcWhere.Cooling);

                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                env.Add(-6, -10);
                env.Add(-6, 10);
                env.Add(18, 10);
                env.Add(18, -10);
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature;
                // Hidden for fan group "J", the same case that turns DCPX off in CalculateUnit.
                env.Hide = unitConfig.IsValue("fan_group", "J");
                envelopes.Add(env, zentaVio.Generic.eCalcWhere.Cooling);
            }
            else if (unitConfig.IsValue("version", "°"))
            {
                // Size 580 and up in version "°" extends the first coordinate to -10. This matches
                // the -10 minimum UpdateOptions allows for that case.
                env.Add(-10, -10);
                env.Add(-10, 30);
                env.Add(-6, 34);
                env.Add(0, 44);
                env.Add(7, 47);
                env.Add(18, 39);
                env.Add(18, -10);
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                envelopes.Add(env, zentaVio.Generic.eCalcWhere.Cooling);

                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                env.Add(-10, -10);
                env.Add(-10, 10);
                env.Add(18, 10);
                env.Add(18, -10);
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature;
                env.Hide = unitConfig.IsValue("fan_group", "J");
                envelopes.Add(env, zentaVio.Generic.eCalcWhere.Cooling);
            }
            else
            {
                // Size 580 and up in other versions keeps -6 but has the higher top points of the
                // larger sizes.
                env.Add(-6, -10);
                env.Add(-6, 34);
                env.Add(+0, 44);
                env.Add(+7, 47);
                env.Add(18, 39);
                env.Add(18, -10);
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;
                envelopes.Add(env, zentaVio.Generic.eCalcWhere.Cooling);

                env = new Aldenex.ChillerSelector.Calculator.Envelope();
                env.Add(-6, -10);
                env.Add(-6, 10);
                env.Add(18, 10);
                env.Add(18, -10);
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.LowTemperature;
                env.Hide = unitConfig.IsValue("fan_group", "J");
                envelopes.Add(env, zentaVio.Generic.eCalcWhere.Cooling);
            }

            // Each envelope is either split at the valve's slicers or, in the valve "X" case
            // below, drawn dashed and unfilled.
            foreach (Aldenex.ChillerSelector.Calculator.Envelope item in envelopes)
            {
                if (tvalve.Name == "X" && DS != null)
                {
                    // When cooling is rated and the outlet temperature is below the "X" valve's
                    // first slicer, the envelope is drawn dashed and unfilled and the valve alert
                    // is raised.
                    if (DS.Results.Cooling.ToDo && DS.Results.Cooling.WaterExchanger.OutletTemperature < tvalve.Slicers[0])
                    {
                        item.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                        item.Fill = false;
                        showValveChange = true;
                    }
                    else
                    {
                        // Otherwise the envelope is divided at the valve's slicer values, and the
                        // valve's envelope index picks the part that applies.
                        item.SplitFromXvalue(tvalve.Slicers, tvalve.EnvelopeIndex);
                    }
                }
                else
                {
                    item.SplitFromXvalue(tvalve.Slicers, tvalve.EnvelopeIndex);
                }
            }

            return envelopes;
        }


        /// <summary>
        /// Fills the cooling pump list from size, model, version, plumbing and unitVolt, so
        /// unitVolt must already be set.
        /// </summary>
        void loadPlumbingData()
        {
            DS.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"), unitVolt);
        }
        #endregion
    }
}
