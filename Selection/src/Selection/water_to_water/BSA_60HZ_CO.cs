/*
 * Configures and calculates one family of water-to-water chillers, and lists which of its sizes
 * match a search. Init fixes the unit code, the water limits and two thermostatic valves.
 * CalculateUnit reads size and power supply from the commercial code, loads stored data into the
 * chiller record, and hands a cooling mode, plus optional heating and recovery modes, to the
 * WaterToWater calculator. GetAvailableUnits walks every size and setup and clones the reference
 * record for each match. The ConfigEngine and the DS record are fields shared by all these
 * methods, so Init must run first, and each call leaves them holding the last unit it handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zentaVio;
using MigraDoc = PageDocument;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.WaterToWater;


namespace Selection.water_to_water
{
    class BSA_60HZ_CO : _Base
    {

        #region private variables


        private string unitVersion;
        private Int32 unitVolt;
        private Int32 nominalVolt;
        private string unitCode;
        private Generic.eSelectionType selType;
        private ConfigEngine unitConfig;
        /// <summary>
        /// Working chiller record. CalculateUnit and GetAvailableUnits both overwrite it, and
        /// calcWorkingModes and loadEnvelopes read whichever record was set last.
        /// </summary>
        private sWWchiller DS;
        /// <summary>
        /// Set by loadEnvelopes when an outlet temperature falls below the X valve's first slicer.
        /// CalculateUnit turns it into a note after the modes are calculated.
        /// </summary>
        private Boolean showValveChange;
        /// <summary>
        /// Looked up by the application key in loadEnvelopes; Init adds one valve for each
        /// application name it handles.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        #endregion


        #region Interface Implementation

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = "BSA_60HZ";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code, Generic.GetUnitShortName(unit_code));
            unitConfig.CommercialCode = commercial_code;

            // Only the maximums and the recovery values are set here; the other limits and
            // defaults read later in this class are not assigned in Init.
            COOLING_GEO_WATER_OUT_MAX = 60;
            COOLING_USR_WATER_OUT_MAX = 16;
            HEATING_USR_WATER_OUT_MAX = 60;
            HEATING_GEO_WATER_OUT_MAX = 16;
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 50;
            RECOVERY_WATER_OUT = 45;
            showValveChange = false;
            this.tValves.Add(new ThermostaticValve("°", 4, 1));
            this.tValves.Add(new ThermostaticValve("X", 4, 1));
        }

        /// <summary>
        /// Returns false when the commercial code fails to parse or the stored data fails to load;
        /// otherwise it returns true unless the calculator reported errors.
        /// </summary>
        public override Boolean CalculateUnit(ref sWWchiller unitDS)
        {

            Boolean validationResult;

            DS = unitDS;
            unitConfig.CommercialCode = DS.CommercialCode;
            DS.UnitSize = unitConfig.GetKey("size");

            // This check runs before ClearData, so a code that fails to parse leaves the previous
            // results in DS.
            if (unitConfig.Message.iCode == ConfigEngine.MessageTypes.ParsingCode)
                return false;

            unitVersion = unitConfig.ReadDbSearchVersion();

            DS.ClearData();

            // Supply codes 5 and 6 give 220 V, codes 4 and 7 give 440 V, and any other code gives
            // 380 V. Rated and nominal voltage are always equal for this unit.
            switch (unitConfig.GetKey("power_supply"))
            {
                case "5":
                case "6":
                    unitVolt = 220;
                    nominalVolt = 220;
                    break;
                case "4":
                case "7":
                    unitVolt = 440;
                    nominalVolt = 440;
                    break;
                default:
                    unitVolt = 380;
                    nominalVolt = 380;
                    break;
            }

            // Stored data is looked up by the fixed unit code, the database version and the
            // heat_recovery key, so each recovery variant loads its own values.
            validationResult = DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"));
            if (!validationResult)
            {

                DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.DataLoading });
                return validationResult;
            }
            if(hasOptionalXP10)
                DS.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.XP10;

            DS.GeneralData.Dimensions.DrawingName = "WSA.jpg";

            // Must follow LoadOldValues, because every mode is filled from the loaded GeneralData.
            this.calcWorkingModes();

            // showValveChange is set inside calcWorkingModes, so this check has to come after it.
            if (showValveChange)
                DS.Notes.Add(new MigraDoc.Document.Paragraph(valnoLio.Selection.alert_valveX));

            unitDS = DS;
            // At this point Messages holds only the calculator's list, because calcWorkingModes
            // replaces DS.Messages.
            return !DS.Messages.HasErrors();


        }

        /// <summary>
        /// Expects ctrls[0] to be the cooling user outlet control and ctrls[1] the recovery outlet
        /// control; a shorter list throws. The commercial code is set first so the range checks
        /// read the current application and heat_recovery keys.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            unitConfig.CommercialCode = commercial_code;

            UpdateCoolUsrTwout(ctrls[0]);
            UpdateRecoveryTwout(ctrls[1]);


        }
        /// <summary>
        /// Returns an empty list unless the search asks for a plain water chiller with no pumps, no
        /// tank and not both recovery types.
        /// </summary>
        public override List<sWWchiller> GetAvailableUnits(List<String> searchedKeys, sWWchiller referenceDS)
        {

            List<sWWchiller> resultUnits = new List<sWWchiller>();
            int db100_SoundPowerLimit = 0;
            if (!searchedKeys.Contains("water_chiller"))
                return resultUnits;
            if (searchedKeys.Contains("water_heatpump"))
                return resultUnits;
            if (searchedKeys.Contains("water_multifunction"))
                return resultUnits;




            List<string> setups = new List<string>();
            Boolean hasOuterPump = searchedKeys.Contains("outer-water-pump");
            Boolean hasInnerPump = searchedKeys.Contains("inner-water-pump");
            Boolean hasPartial = searchedKeys.Contains("partial-recovery");
            Boolean hasTotal = searchedKeys.Contains("total-recovery");
            Boolean hasTank = searchedKeys.Contains("water-tank");

            if(hasPartial && hasTotal)
                return resultUnits;
            if(hasOuterPump || hasInnerPump || hasTank)
                return resultUnits;

            // High efficiency is accepted only when standard is also searched.
            if(searchedKeys.Contains("version-highefficiency") && !searchedKeys.Contains("version-standard"))
                return resultUnits;
            
            // Each size is tried with these two setup codes; a code the configuration rejects is
            // skipped.
            setups.Add("°");
            setups.Add("L");

            // A key such as "sound-check:85" sets a limit of 85. Without the key the limit stays 0
            // and no unit is dropped for sound. A suffix that is not a number makes int.Parse
            // throw.
            if (searchedKeys.FindIndex(item => item.StartsWith("sound-check")) != -1)
            {
                db100_SoundPowerLimit = int.Parse(searchedKeys.Find(item => item.StartsWith("sound-check")).Replace("sound-check:", ""));
            }


            foreach (string itemSuffix in unitConfig.ReadSizeList())
            {

                // ForceKey changes the shared unitConfig, so after the loop it holds the last
                // size, recovery and setup that were tried.
                unitConfig.ForceKey("size", itemSuffix);

                // When partial recovery is searched, sizes that cannot take recovery D are
                // skipped; otherwise the recovery key is left as it is.
                if (!hasPartial || unitConfig.SetKey("heat_recovery", "D"))
                {
                    if (!hasPartial || unitConfig.SetKey("heat_recovery", "D"))
                    {
                        foreach (string setupSuffix in setups)
                        {

                            if (unitConfig.SetKey("setup", setupSuffix))
                            {

                                // Each candidate starts from a clone of the reference record and
                                // goes into the list, while the DS field is overwritten on the
                                // next pass.
                                DS = referenceDS.Clone<sWWchiller>();
                                DS.UnitCode = unitConfig.UnitCode;
                                DS.UnitSize = itemSuffix;
                                DS.CommercialCode = unitConfig.CommercialCode;



                                if (DS.LoadOldValues(unitCode, unitConfig.ReadDbSearchVersion(), unitConfig.GetKey("heat_recovery")))
                                {
                                    // A requested capacity of 0 accepts every size. Otherwise the
                                    // capacity must lie between 70% and 130% inclusive; for
                                    // example, a request of 100 keeps units from 70 to 130.
                                    if (referenceDS.Results.Cooling.Capacity_Asked == 0 || (!(DS.GeneralData.CoolingData.Capacity < referenceDS.Results.Cooling.Capacity_Asked * 0.7) && !(DS.GeneralData.CoolingData.Capacity > referenceDS.Results.Cooling.Capacity_Asked * 1.3)))
                                    {

                                        // Units whose sound power is above a positive limit are
                                        // dropped; a unit exactly at the limit still passes.
                                        if (!(db100_SoundPowerLimit > 0 && DS.GeneralData.SoundData.Power > db100_SoundPowerLimit))
                                            resultUnits.Add(DS);
                                    }
                                }

                            }

                        }

                    }
                }
            }

            return resultUnits;

        }
        #endregion


        #region Private methods

        /// <summary>
        /// A value out of range is reset to the default rather than clamped; for example, 18 is
        /// above the maximum of 16 and becomes the default. The control's bounds are set afterwards
        /// so it shows the same range.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {

            double wmin = COOLING_USR_WATER_OUT_MIN;
            double wmax = COOLING_USR_WATER_OUT_MAX;
            double wdefault = COOLING_USR_WATER_OUT;

            // Application X lowers the minimum to -6, matching the left edge of the envelope in
            // loadEnvelopes.
            if (unitConfig.IsValue("application", "X"))
            {
                wmin = -6;
            }

            if (tbox.value < wmin || tbox.value > wmax)
            {
                tbox.value = wdefault;
            }

            tbox.minimum_value = wmin;
            tbox.maximum_value = wmax;

        }

        /// <summary>
        /// Allows 40 to 50 with a default of 45, and up to 60 for total recovery T. For example, 55
        /// is kept with T but reset to 45 otherwise.
        /// </summary>
        private void UpdateRecoveryTwout(control_item tbox)
        {

            double wmin = RECOVERY_WATER_OUT_MIN;
            double wmax = RECOVERY_WATER_OUT_MAX;
            double wdefault = RECOVERY_WATER_OUT;

            if(unitConfig.IsValue("heat_recovery", "T"))
            {
                wmax = 60;
            }

            if (tbox.value < wmin || tbox.value > wmax)
            {
                tbox.value = wdefault;
            }

            tbox.minimum_value = wmin;
            tbox.maximum_value = wmax;

        }
        /// <summary>
        /// Builds the mode descriptions from DS.GeneralData and runs the calculator on DS. The
        /// heating and recovery modes are always passed, but they stay blank UnitInfo objects when
        /// their results are not requested.
        /// </summary>
        private void calcWorkingModes()
        {
            UnitInfo coolingMode = new UnitInfo();
            UnitInfo heatingMode = new UnitInfo();
            UnitInfo recoveryMode = new UnitInfo();


            WaterToWater WWCalculator;

            #region COOLING MODE

            coolingMode.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            coolingMode.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            coolingMode.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            coolingMode.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            coolingMode.outer_exchanger.Kcoefficient = DS.GeneralData.Condenser.Kcoefficient;
            coolingMode.outer_exchanger.Qmin = DS.GeneralData.Condenser.MinimumFlow;
            coolingMode.outer_exchanger.Qmax = DS.GeneralData.Condenser.MaximumFlow;



            coolingMode.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            coolingMode.inner_exchanger.DT = COOLING_USR_WATER_DT;
            coolingMode.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            coolingMode.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            coolingMode.inner_exchanger.Kcoefficient = DS.GeneralData.Evaporator.Kcoefficient;
            coolingMode.inner_exchanger.Qmin = DS.GeneralData.Evaporator.MinimumFlow;
            coolingMode.inner_exchanger.Qmax = DS.GeneralData.Evaporator.MaximumFlow;

            coolingMode.Capacity = DS.GeneralData.CoolingData.Capacity;
            coolingMode.Power = DS.GeneralData.CoolingData.Power;
            coolingMode.Current = DS.GeneralData.CoolingData.Current;
            // The mode gets the nominal voltage, while the calculator gets unitVolt; the two are
            // equal for this unit.
            coolingMode.Voltage = nominalVolt;

            coolingMode.coeff_capacity = this.loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolingMode.coeff_power = this.loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            // Building envelopes also sets showValveChange.
            coolingMode.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);




            #endregion

                #region HEATING MODE

                if (DS.Results.Heating.ToDo)
                {

                    // Heating copies the whole cooling setup, including the cooling polynomials
                    // and exchanger data, and only swaps in the heating envelopes.
                    heatingMode = coolingMode.Clone<UnitInfo>();
                    heatingMode.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

                }
                #endregion

                #region RECOVERY MODE

                if (DS.Results.Recovery.ToDo)
                {

                    // Partial recovery D uses its own capacity polynomial and marks Power as -1.
                    // Any other recovery value uses the total recovery polynomial and leaves Power
                    // at the UnitInfo default.
                    if (unitConfig.IsValue("heat_recovery", "D"))
                    {
                        recoveryMode.coeff_capacity = this.loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                        recoveryMode.Power = -1;
                    }
                    else
                    {
                        recoveryMode.coeff_capacity = this.loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    }

                    recoveryMode.Capacity = DS.GeneralData.RecoveryData.Capacity;
                    recoveryMode.Voltage = nominalVolt;
                    recoveryMode.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                    recoveryMode.inner_exchanger.DT = RECOVERY_WATER_DT;
                    recoveryMode.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                    recoveryMode.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                    recoveryMode.inner_exchanger.Kcoefficient = DS.GeneralData.Recovery.Kcoefficient;
                    recoveryMode.inner_exchanger.Qmin = DS.GeneralData.Recovery.MinimumFlow;
                    recoveryMode.inner_exchanger.Qmax = DS.GeneralData.Recovery.MaximumFlow;

                

                }
                #endregion

           WWCalculator = new WaterToWater(coolingMode, null, heatingMode, recoveryMode, null, unitVolt, DS.CalculationRule);
            // isWaterReversible is set after construction and before Run.
            WWCalculator.isWaterReversible = true;
            WWCalculator.hasOptionalXP10 = this.hasOptionalXP10; 
            WWCalculator.Run(DS);
            // This replaces the message list rather than merging it, so earlier entries in
            // DS.Messages are dropped.
            DS.Messages = WWCalculator.Messages;

        }

        /// <summary>
        /// Returns ten coefficients for the requested curve, each divided by 1000; for example,
        /// 1050.73669672186 becomes 1.05073669672186. Any other curve type returns ten zeros.
        /// </summary>
        private Double[] loadPolyData(Generic.ePolyType unitType)
        {
            Double[] tMatrix = new Double[10];

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                    tMatrix[0] = 1050.73669672186;
                    tMatrix[1] = 5.69661582523699;
                    tMatrix[2] = -8.94670162729975;
                    tMatrix[3] = 0.884373238801402;
                    tMatrix[4] = 1.32801426240898;
                    tMatrix[5] = 0.101446675129231;
                    tMatrix[6] = -0.00342381675735888;
                    tMatrix[7] = -0.0226048792703361;
                    tMatrix[8] = -0.0184891397256896;
                    tMatrix[9] = -0.00167557858136562;
                    break;

                case Generic.ePolyType.CoolingAbsorbed:
                    tMatrix[0] = 714.6787133921;
                    tMatrix[1] = -30.893669991164;
                    tMatrix[2] = -4.66304344251198;
                    tMatrix[3] = 0.937574967375583;
                    tMatrix[4] = 1.76745153095122;
                    tMatrix[5] = 0.347183724809446;
                    tMatrix[6] = 0.00884853712299431;
                    tMatrix[7] = -0.0266234767900023;
                    tMatrix[8] = -0.0187185988076299;
                    tMatrix[9] = -0.000839994060430532;
                    break;

                case Generic.ePolyType.PartialRecoveryCapacity:
                    tMatrix[0] = -7.01275942679062;
                    tMatrix[1] = -118.766887726732;
                    tMatrix[2] = 280.090872535553;
                    tMatrix[3] = 1.64032602389366;
                    tMatrix[4] = -1.13660256572599;
                    tMatrix[5] = -5.69220778536306;
                    tMatrix[6] = -0.0116692803811514;
                    tMatrix[7] = -0.00239168862592778;
                    tMatrix[8] = 0.0151376622909189;
                    tMatrix[9] = 0.0558289561878017;
                    break;
                case Generic.ePolyType.TotalRecoveryCapacity:
                    tMatrix[0] = 983.295724140746;
                    tMatrix[1] = 26.9885545133876;
                    tMatrix[2] = -2.49769859423242;
                    tMatrix[3] = -0.071153498771146;
                    tMatrix[4] = 0.369526274852493;
                    tMatrix[5] = -0.00569527510328714;
                    tMatrix[6] = -0.00302891842740928;
                    tMatrix[7] = 0.000520989433745105;
                    tMatrix[8] = -0.00826269761496981;
                    tMatrix[9] = -0.000546631290980654;
                    break;
               
            }

            for (int i = 0; i <= 9; i++)
            {
                tMatrix[i] = tMatrix[i] / 1000;
            }

            return tMatrix ;

        }

        /// <summary>
        /// Builds one envelope for the given mode, shaped by the valve that matches the application
        /// key. showValveChange is reset on each call, so only the last call's outcome reaches
        /// CalculateUnit.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere useAs)
        {
            List<Envelope> result = new List<Envelope>();
            ThermostaticValve tv = tValves.Find(unitConfig.GetKey("application"));
            showValveChange = false;
            Envelope env;

            
            #region DEFAULT ENVELOPE
                env = new Envelope();

                // Polygon corners in order. The first coordinate spans -6 to 16, the same span as
                // the cooling user outlet limits.
                env.Add(-6, 25);
                env.Add(-6, 60);
                env.Add(16, 60);
                env.Add(16, 32);
                env.Add(6, 25);
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;


                #endregion


            // For valve X, an inner outlet temperature below the first slicer in any requested
            // cooling or heating mode draws the envelope dashed and unfilled and raises the valve
            // note instead of splitting it. These temperatures are the ones already in DS, because
            // the calculator runs only after the envelopes are built.
            if (tv.Name == "X" && DS != null)
            {
                if ((DS.Results.Cooling.ToDo && DS.Results.Cooling.InnerExchanger.OutletTemperature < tv.Slicers[0]) || (DS.Results.Heating.ToDo && DS.Results.Heating.InnerExchanger.OutletTemperature < tv.Slicers[0]))
                {
                    env.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                    env.Fill = false;
                    showValveChange = true;
                    
                }
                else
                    env.SplitFromXvalue(tv.Slicers,tv.EnvelopeIndex);
            }
            else
            {
                // Every other valve splits the envelope at its slicers.
                env.SplitFromXvalue(tv.Slicers, tv.EnvelopeIndex);
            }
              

            result.Add(env,useAs);
            
            return result;
        }
        #endregion
    }
}
