/*
 * Selects and rates air-cooled, cooling-only chillers for the unit code BNS_60HZ. One Init
 * overload binds a configuration engine and calls Setup, which fixes the temperature limits and
 * the thermostatic valve entries, so Init must run before any other member. GetUnitData loads the
 * unit data into ke once per commercial code, then on each call sets the gas type and can run
 * calcWorkingModes, which feeds loadPolyData and loadEnvelopes output to AirToWater. loadEnvelopes
 * sets showValveChange and calcWorkingModes sets DCPXon, and GetNotes reads both flags.
 * UpdateOptions clamps two input controls, and GetAvailableUnits scans configurations whose
 * envelope covers a reference outlet temperature.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using PageDocument.Charting;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    class BNS_60HZ_CO : _Base
    {
        /// <summary>
        /// Commercial code of the last data load. GetUnitData reloads only when unitDS carries a
        /// different code, and it clears this field on a failed load so the next call retries.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Database version read during the load and reused by calcWorkingModes when it reads the
        /// unit diagram.
        /// </summary>
        string unitVersion;
        /// <summary>
        /// Set together with nominalVolt from the power_supply key, and both values are passed to
        /// AirToWater.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        Generic.eSelectionType selType;
        /// <summary>
        /// Gas type as loaded from the unit data, kept so GetUnitData can restore it on a call
        /// where hasOptionalXP10 is off after an earlier call switched to R513A.
        /// </summary>
        CoolingCircuitType.GasTypes standardGasType;
        /// <summary>
        /// Valve entries looked up by application letter in loadEnvelopes and UpdateCoolTWout. Only
        /// Setup fills it, and each Setup run appends three more entries.
        /// </summary>
        Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();
        /// <summary>
        /// Set by loadEnvelopes when valve X cannot cover the current outlet temperature, and read
        /// by GetNotes to add the valve alert.
        /// </summary>
        bool showValveChange = false;

        /// <summary>
        /// Builds its own engine from unit_code. BindToMatches is true only for Checking
        /// selections, and isEngineLinked false lets later calls push commercial codes into the
        /// engine.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = "BNS_60HZ";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Derives the selection type back from the engine's BindToMatches, the reverse of the
        /// other overload. isEngineLinked true stops this class from overwriting the engine's
        /// commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "BNS_60HZ";
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Matches;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets the limits and defaults that GetUnitData, UpdateOptions and calcWorkingModes read,
        /// so it must run first. For example, the reference water inlet derived later is
        /// COOLING_WATER_OUT + COOLING_WATER_DT = 7 + 5 = 12.
        /// </summary>
        private void Setup()
        {
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 48;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -6;
            COOLING_WATER_OUT_MAX = 15;
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3.5;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 50;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
            UnitInfo.DisableEN14511 = true;

            showValveChange = false;
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }

        /// <summary>
        /// Returns true when no error messages remain. With an unchanged commercial code the stored
        /// load is reused; otherwise the full load path runs. In both cases the gas type, the
        /// optional calculation and the DCPXon override follow, and unitDS receives ke at the end.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            bool machineDataChanged = oldComCode != unitDS.CommercialCode;
            if (!machineDataChanged)
            {
                if (CalculateToo)
                {
                    // With the same code, ke is refreshed from unitDS while the pumps are kept.
                    // Any message here stops before calculation and is handed back through
                    // unitDS.Messages.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // With a new code, unitDS is assigned to ke and the code is remembered before
                // parsing, so each failure below must clear oldComCode again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                //GETTING UNIT SIZE
                ke.UnitSize = unitConfig.GetKey("size");

                //CHECKING PARSING ERRORS
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { oldComCode = string.Empty; return false; }

                //SEARCHING FOR DATABASE VERSION
                unitVersion = unitConfig.ReadDbSearchVersion();

                //RESETTING CURRENT UNIT DATA
                ke.ClearData();

                //RETRIEVING VOLTAGES
                switch (unitConfig.GetKey("power_supply"))
                {
                    // power_supply 5 or 6 gives 220, 4 or 7 gives 440, and any other value gives
                    // 380. For example, "7" sets both unitVolt and nominalVolt to 440; the two are
                    // always equal here.
                    case "5":
                    case "6":
                        unitVolt = nominalVolt = 220;
                        break;

                    case "4":
                    case "7":
                        unitVolt = nominalVolt = 440;
                        break;

                    default:
                        unitVolt = nominalVolt = 380;
                        break;
                }

                //LOADING SCHEMAX DATA
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
                {
                    // The non-clearable message marks the failed data load, and clearing
                    // oldComCode makes the next call retry the load instead of reusing this ke.
                    ke.Messages.Add(new Generic.CalculationMessage()
                    {
                        message = Generic.eCalcMessages.DataLoading,
                        Clearable = false
                    });

                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The reference inlet is the outlet plus the delta, 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Captured before the XP10 override below, so a later call without the option
                // restores the loaded gas.
                standardGasType = ke.GeneralData.CoolingCircuit.GasType;

                //CHECKING FOR VARIANTS
                ke.GeneralData.Dimensions.DrawingName = string.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // Coil R or S, or fan group J, zeroes both weights. Both checks write the same
                // values, so either match alone is enough.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))  
                { 
                    ke.GeneralData.Weight_empty = 0; 
                    ke.GeneralData.Weight_working = 0; 
                }
                if (unitConfig.IsValue("fan_group", "J"))                                
                { 
                    ke.GeneralData.Weight_empty = 0; 
                    ke.GeneralData.Weight_working = 0; 
                }
            }

            // Runs on every call, cached or not, so toggling hasOptionalXP10 takes effect without
            // reloading the data.
            if (hasOptionalXP10)
            {
                ke.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
            }
            else
            {
                ke.GeneralData.CoolingCircuit.GasType = standardGasType;
            }

            // calcWorkingModes appends to ke.Messages, so skipping it leaves only the load
            // messages for the return value.
            if (CalculateToo)
                calcWorkingModes();

            // Evaluated after calcWorkingModes has set DCPXon from the calculation, and these
            // options force it off regardless. The single | evaluates every IsValue call.
            if (unitConfig.IsValue("fan_group", "J") | unitConfig.IsValue("version", "L") | unitConfig.IsValue("version", "E") | unitConfig.IsValue("heat_recovery", "D"))
                DCPXon = false;

            unitDS = ke;
            // Returns false when any error remains in ke.Messages, even though ke is still handed
            // back through unitDS.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Reports no part-load support for this unit in every case.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Expects the air temperature control at index 0 and the water outlet control at index 1,
        /// so ctrls needs at least two items.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// When unlinked, the code is assigned first and then compared, so the local envelopes are
        /// used if the engine then holds that code. A linked engine holding another code falls back
        /// to base.GetEnvelopes. The local branch returns cooling envelopes whatever mode is.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            return unitConfig.CommercialCode == commercialCode ? loadEnvelopes(Generic.eCalcWhere.Cooling) : base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns pairs of unit code and unit name plus the concatenated options. Nothing is
        /// listed unless searchedKeys contains air_chiller.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> unitsList = new List<Tuple<string, string>>();

            List<string> unitKeys = new List<string>();
            bool unitFound = false;

            if (!searchedKeys.Contains("air_chiller"))
                return unitsList;

            // version-standard maps to °, version-highefficiency to A, version-lownoise-standard
            // to L and version-lownoise-highefficiency to E. With none of these keys, unitKeys
            // stays empty and so does the result.
            if (searchedKeys.Contains("version-standard"))
                unitKeys.Add("°");

            if (searchedKeys.Contains("version-highefficiency"))
                unitKeys.Add("A");

            if (searchedKeys.Contains("version-lownoise-standard"))
                unitKeys.Add("L");

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                unitKeys.Add("E");

            // The engine's current options act as the template. Each loop writes the size at index
            // 0 and writes version, fan group and application at their key indexes, leaving the
            // other options as configured.
            List<string> unitOptions = unitConfig.GetChosenOptions();

            foreach (string size in unitConfig.ReadSizeList())
            {
                unitOptions[0] = size;

                foreach (string ver in unitKeys)
                {
                    unitOptions[unitConfig.GetKeyIndex("version")] = ver;

                    foreach (string fg in unitConfig.GetKeyOptionList("fan_group"))
                    {
                        // Resetting this per fan group means only the first matching application
                        // option is listed for each size, version and fan group.
                        unitFound = false;
                        unitOptions[unitConfig.GetKeyIndex("fan_group")] = fg;

                        foreach (string app in unitConfig.GetKeyOptionList("application"))
                        {
                            if (!unitFound)
                            {
                                unitOptions[unitConfig.GetKeyIndex("application")] = app;
                                // Configurations the engine rejects are skipped. An accepted one
                                // is listed only if its cooling envelope's x range includes the
                                // reference unit's cooling outlet temperature.
                                if (unitConfig.CheckConfiguration(unitOptions))
                                {
                                    // loadEnvelopes also resets showValveChange and may set it
                                    // from ke, so a scan changes what GetNotes reports next.
                                    if (loadEnvelopes(unitOptions[unitConfig.GetKeyIndex("size")], unitOptions[unitConfig.GetKeyIndex("version")], unitOptions[unitConfig.GetKeyIndex("application")], unitOptions[unitConfig.GetKeyIndex("fan_group")], Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                                    {
                                        unitsList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", unitOptions.ToArray())));
                                        unitFound = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return unitsList;
        }

        /// <summary>
        /// Returns an empty list when ke is null or warningOnly is false. Notes reflect the flags
        /// left by the last loadEnvelopes and calcWorkingModes runs.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> output = new List<baseElement>();

            if (ke == null)
                return output;

            if (warningOnly)
            {
                if (showValveChange)
                    output.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));

                if (DCPXon)
                {
                    output.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }

            return output;
        }

        #region NON-PUBLIC ROUTINES

        /// <summary>
        /// Limits start at Setup's values. In Checking with version ° or L, the maximum drops to
        /// 42, or to 46 for sizes 2360 and 2375, matching the standard envelope tops. Example:
        /// Checking, version L, size 2375 and a value of 47 is outside 46, so it is reset to 35.
        /// </summary>
        void UpdateCoolTBS(control_item tbox)
        {
            double base_min = COOLING_AIR_MIN;
            double base_max = COOLING_AIR_MAX;
            double base_val = COOLING_AIR;
            // Rounding to five decimals means, for example, 42.000000001 becomes 42 and is kept
            // under a maximum of 42.
            double currval = Math.Round(tbox.value, 5);

            if ((selType == Generic.eSelectionType.Checking) && ((unitConfig.IsValue("version", "°")) | (unitConfig.IsValue("version", "L"))))
            {
                base_max = 42;
                if ((unitConfig.IsValue("size", "2360")) | (unitConfig.IsValue("size", "2375")))
                {
                    base_max = 46;
                }
            }

            // An out-of-range value is replaced by the default, not moved to the nearest limit.
            // The limits are written afterwards in both cases.
            if ((currval < base_min) | (currval > base_max))
                tbox.value = base_val;

            tbox.minimum_value = base_min;
            tbox.maximum_value = base_max;
        }

        /// <summary>
        /// Only Checking with application Y changes the limits, setting both the maximum and the
        /// default to the first slicer of valve Y, so an out-of-range value lands on the new
        /// maximum.
        /// </summary>
        void UpdateCoolTWout(control_item tbox)
        {
            double base_min = COOLING_WATER_OUT_MIN;
            double base_max = COOLING_WATER_OUT_MAX;
            double base_val = COOLING_WATER_OUT;
            double currval = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking && unitConfig.IsValue("application", "Y"))
            {
                base_max = tValves.Find("Y").Slicers[0];
                base_val = base_max;
            }

            if ((currval < base_min) | (currval > base_max))
                tbox.value = base_val;

            tbox.minimum_value = base_min;
            tbox.maximum_value = base_max;
        }

        /// <summary>
        /// Builds the main cooling unit and, when recovery is requested, a recovery unit, then runs
        /// AirToWater on ke and takes DCPXon and the messages from it. It needs ke already loaded
        /// by GetUnitData.
        /// </summary>
        void calcWorkingModes()
        {
            Generic.ISDIAGRAMS UnitDiagram;
            // Reads the diagram with the size and database version from the last load; UnitDiagram
            // is not read again in this method.
            Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out UnitDiagram, "1");

            AirToWater.UnitInfo mainUnit = new AirToWater.UnitInfo();
            AirToWater.UnitInfo partialRecUnit = new AirToWater.UnitInfo();

            //LOADING UNIT DATA
            mainUnit.WaterOut_temperature = COOLING_WATER_OUT;
            mainUnit.DT = COOLING_WATER_DT;
            mainUnit.DT_min = COOLING_WATER_DT_MIN;
            mainUnit.DT_max = COOLING_WATER_DT_MAX;
            mainUnit.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            mainUnit.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            mainUnit.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            mainUnit.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            mainUnit.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            mainUnit.Capacity = ke.GeneralData.Cooling.Capacity;
            mainUnit.Power = ke.GeneralData.Cooling.Power;
            mainUnit.Current = ke.GeneralData.Cooling.Current;
            mainUnit.Air_temperature = COOLING_AIR;
            // The setpoint comes from the point pairs {4,5} and {30,20} at ke's current cooling
            // outlet temperature, so it depends on results already held in ke.
            mainUnit.DCPsetpoint = Aldenex.ChillerSelector.Calculator.InterpolazioneLineare(new double[2] { 4, 5 }, new double[2] { 30, 20 }, ke.Results.Cooling.WaterExchanger.OutletTemperature);
            // This call also resets showValveChange and may set it again from the same results.
            mainUnit.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            //LOADING RECOVERY DATA
            if (ke.Results.Recovery.ToDo)
            {
                // Heat recovery D loads only the partial capacity polynomial and leaves
                // coeff_power unset. Other recovery options load both the total capacity and the
                // absorbed polynomials.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    partialRecUnit.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                }
                else
                {
                    partialRecUnit.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    partialRecUnit.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }

                partialRecUnit.Capacity = ke.GeneralData.Recovery.Capacity;
                partialRecUnit.Power = ke.GeneralData.Recovery.Power;
                partialRecUnit.WaterOut_temperature = RECOVERY_WATER_OUT;
                partialRecUnit.DT = RECOVERY_WATER_DT;
                partialRecUnit.DT_min = RECOVERY_WATER_DT_MIN;
                partialRecUnit.DT_max = RECOVERY_WATER_DT_MAX;
                partialRecUnit.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                partialRecUnit.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                partialRecUnit.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            //DOING CALCULATIONS
            AirToWater aeh = new AirToWater(mainUnit, null, null, partialRecUnit, nominalVolt, unitVolt, ke.CalculationRule);
            aeh.HasOptionalXP10 = hasOptionalXP10;
            aeh.SkipStatusOnErrors = SkipStatusOnErrors;
            aeh.Run(ke);

            //READING RESULTS
            DCPXon = aeh.IsDCPactive;
            // Messages are appended to ke's, so they accumulate with the load messages until the
            // next clear.
            ke.Messages.AddRange(aeh.Messages);
        }

        /// <summary>
        /// Picks ten coefficients by polynomial type and, for the two cooling types, by version (°,
        /// L, A, otherwise). Every entry is divided by 1000, so 910.573828936842 becomes
        /// 0.910573828936842. A type with no case returns ten zeros.
        /// </summary>
        double[] loadPolyData(Generic.ePolyType unitType)
        {
            double[] output = new double[10];

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                    if (unitConfig.IsValue("version", "°"))
                    {
                        output = new double[] { 910.573828936842, 39.4172632310368, 1.72264724044849, 0.0324647070060892, 0.0655607107545135, -0.218195489999296, 0.000929184515952791, -0.00168466260536238, -0.00646972644013111, 0.00138248252401091 };
                    }
                    else if (unitConfig.IsValue("version", "L"))
                    {
                        output = new double[] { 1512.67127228789, 31.4862279099121, -61.1665940687261, -0.075838741306177, 0.374865863177398, 1.81086800780643, 0.00163795141863031, 0.00160934646922369, -0.00822379687114894, -0.0194593726494384 };
                    }
                    else if (unitConfig.IsValue("version", "A"))
                    {
                        output = new double[] { 1026.92884106, 35.1378401781765, -9.56874976721755, -0.0130272803931518, 0.371911714348145, 0.118529851547563, 0.00346587818536605, -0.000881790794017999, -0.0114630361957384, -0.00182792055076223 };
                    }
                    else
                    {
                        output = new double[] { 1374.45242779214, 34.584787474914, -46.2960174448428, -0.0143852637717512, 0.190001450478415, 1.28613375737461, 0.00223298098082253, -0.00116632045467606, -0.00512953026306441, -0.013434639910979 };
                    }
                    break;

                case Generic.ePolyType.CoolingAbsorbed:
                    if (unitConfig.IsValue("version", "°"))
                    {
                        output = new double[] { 192.87866575026, 24.3211819966523, 36.9887316744247, -0.0793200579052777, -1.16197642909315, -0.646459960789652, -0.00282564763642691, 0.00465243058705188, 0.0216550009152671, 0.00552234991043645 };
                    }
                    else if (unitConfig.IsValue("version", "L"))
                    {
                        output = new double[] { 745.131262899454, 18.9648171032431, -27.1055786655268, -0.0557905063738006, -0.588668388269001, 1.48648883103854, -0.0016586437024868, 0.00265805898770007, 0.00981471135305475, -0.0164265656714602 };
                    }
                    else if (unitConfig.IsValue("version", "A"))
                    {
                        output = new double[] { 280.812572106942, 19.2201176868818, 27.478211851072, -0.191035992354478, -0.655584802391665, -0.38827392831057, 0.00146705342913493, 0.00588147337128376, 0.0116868556432068, 0.00370299282099168 };
                    }
                    else
                    {
                        output = new double[] { 740.948896928711, 9.57485861275623, -21.287568245421, -0.0409157229169838, -0.00317932937249986, 1.12444081193672, 7.72294301416489E-06, 0.00108206035174359, 0.00148075034953104, -0.0110127581569425 };
                    }
                    break;

                case Generic.ePolyType.PartialRecoveryCapacity:
                    output = new double[] { 3736.48538492631, -77.5177989697168, -25.5456216957933, -0.100658997622128, 1.98332653082614, -0.520096371947085, 0.00366512333920468, -0.0110969387786174, -0.0107244897949145, 0.00951851851871983 };
                    break;

                case Generic.ePolyType.TotalRecoveryCapacity:
                    output = new double[] { 2872.56141103457, 61.0106203732275, -138.819927237348, 3.09360118507716, -2.3687857276124, 3.32714278006636, -0.103298611047267, 0.00330357150937504, 0.0252857144227165, -0.0277777771852436 };
                    break;

                case Generic.ePolyType.TotalRecoveryAbsorbed:
                    output = new double[] { -2461.97863008539, -25.5390296573247, 209.107288809279, 0.279563492599098, 1.41178572476456, -4.59619040971242, -0.0118634259095812, 0.00544642854772471, -0.0187142858313368, 0.0366666661555223 };
                    break;
            }
            for (int i = 0; i <= 9; i++) output[i] /= 1000;

            return output;
        }

        /// <summary>
        /// Uses the engine's current size, version, application and fan group keys.
        /// </summary>
        List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("version"), unitConfig.GetKey("application"), unitConfig.GetKey("fan_group"), operationMode);
        }

        /// <summary>
        /// Builds two cooling envelopes as point outlines whose x axis is the water outlet
        /// temperature, the axis GetAvailableUnits tests. It then splits or marks them by the
        /// thermostatic valve found for the application.
        /// </summary>
        List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, string unitFan, Generic.eCalcWhere operationMode)
        {
            List<Envelope> env = new List<Envelope>();
            Envelope subenv;
            ThermostaticValve tval = tValves.Find(unitApplication);

            // Reset on every call, so the flag reflects only the envelope built last.
            showValveChange = false;

            subenv = new Envelope();
            // Version ° or L is tested before size, so version L with size 2360 still gets the
            // first outline. Sizes 2360 and 2375 raise the top only for the other versions.
            if ((unitVersion == "°") | (unitVersion == "L"))
            {
                subenv.Add(-6, 30);
                subenv.Add(-6, 42);
                subenv.Add(7, 42);
                subenv.Add(15, 38);
                subenv.Add(15, 20);
                subenv.Add(5, 20);
                subenv.Add(4, 30);
            }
            else if (unitSize == "2360" | unitSize == "2375")
            {
                subenv.Add(-6, 30);
                subenv.Add(-6, 46);
                subenv.Add(7, 46);
                subenv.Add(15, 42);
                subenv.Add(15, 20);
                subenv.Add(5, 20);
                subenv.Add(4, 30);
            }
            else
            {
                subenv.Add(-6, 30);
                subenv.Add(-6, 48);
                subenv.Add(7, 48);
                subenv.Add(15, 44);
                subenv.Add(15, 20);
                subenv.Add(5, 20);
                subenv.Add(4, 30);
            }

            subenv.LocalizationTag = "std";
            subenv.Type = Envelope.EnvelopeType.Standard;
            env.Add(subenv, Generic.eCalcWhere.Cooling);

            // The second envelope, tagged dcp, shares the standard outline's lower edges from
            // (-6,30) to (4,30) and from (5,20) to (15,20). It is hidden for fan group J.
            subenv = new Envelope();
            subenv.Add(-6, -10);
            subenv.Add(-6, 30);
            subenv.Add(4, 30);
            subenv.Add(5, 20);
            subenv.Add(15, 20);
            subenv.Add(15, -10);
            subenv.LocalizationTag = "dcp";
            subenv.Type = Envelope.EnvelopeType.LowTemperature;
            subenv.Hide = (unitFan == "J");
            env.Add(subenv, Generic.eCalcWhere.Cooling);

            foreach (Envelope env_item in env)
            {
                // With valve X and a loaded ke, a cooling outlet temperature below the first
                // slicer leaves each envelope dashed and unfilled instead of split, and raises
                // showValveChange. Every other valve, or a null ke, splits at the valve's slicers.
                if (tval.Name == "X" && ke != null)
                {
                    if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < tval.Slicers[0])
                    {
                        env_item.BorderDashStyle = DashStyleType.Dash;
                        env_item.Fill = false;
                        showValveChange = true;
                    }
                    else
                        env_item.SplitFromXvalue(tval.Slicers, tval.EnvelopeIndex);
                }
                else
                    env_item.SplitFromXvalue(tval.Slicers, tval.EnvelopeIndex);
            }

            return env;
        }
        #endregion
    }
}
