/*
 * Configures one air-condensed free-cooling chiller unit for selection. It binds a configurator
 * engine to a commercial code, loads the unit's database values into the shared record ke, and
 * runs cooling, free-cooling and optional recovery calculations on that record. One of the two
 * Init overloads must run first; both end in Setup, which fixes the reference temperature limits
 * that every later method reads. GetUnitData is the main path: on a new code it parses the code,
 * loads values, pumps and reference temperatures, then calcWorkingModes builds calculator inputs
 * from polynomials and envelopes and writes the results back into ke. PolynomialSearchKeys,
 * loadPolyData and loadEnvelopes all read the engine's current keys, while TechnicalDocument and
 * GetNotes report from whatever GetUnitData left in ke.
 */
using static zentaVio.Generic;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace Selection.air_to_water
{

    class TBG_1904_FC : _Base
    {
        /// <summary>
        /// Commercial code of the record last loaded into ke. An empty value forces the next
        /// GetUnitData call to reload, and failed parsing or loading resets it to empty for that
        /// reason.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages stay at the int default of zero until GetUnitData sets them. They then
        /// feed the pump lookup and the calculator constructor.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Recomputed on every load by loadPlumbingData; TechnicalDocument adds it to the running
        /// pump count.
        /// </summary>
        private int standby_pumps;

        #region TechnicalDocument functions

        /// <summary>
        /// Creates a private engine and strips ".UE" from the unit code. BindToMatches is true only
        /// for Checking selections, and isEngineLinked false means later calls push each commercial
        /// code into the engine themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;
            this.unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;

            Setup();
        }
        /// <summary>
        /// Uses an engine owned elsewhere and derives the selection type from its BindToMatches
        /// flag. isEngineLinked true means no later method overwrites the engine's commercial code,
        /// so the owner must keep it current.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            this.selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Matching);
            this.unitConfig = engine;
            this.isEngineLinked = true;

            Setup();
        }
        /// <summary>
        /// Sets the fixed operating limits; it must run before any method that reads them, and both
        /// Init overloads call it last.
        /// </summary>
        public void Setup()
        {
            this.part_load = new Aldenex.ChillerSelector.partLoad();

            //air reference temperatures
            this.COOLING_AIR_MIN = -10;
            this.COOLING_AIR_MAX = 43;
            this.COOLING_AIR = 35;
            //cooling water reference temperatures
            this.COOLING_WATER_OUT_MIN = 5;
            this.COOLING_WATER_OUT_MAX = 25;
            this.COOLING_WATER_OUT = 7;

            this.COOLING_WATER_DT_MIN = 3;
            this.COOLING_WATER_DT_MAX = 10;
            this.COOLING_WATER_DT = 5;
            //freecooling reference temperatures
            this.FREECOOLING_WATER_IN_MIN = this.COOLING_WATER_OUT_MIN + this.COOLING_WATER_DT_MIN;
            this.FREECOOLING_WATER_IN_MAX = this.COOLING_WATER_OUT_MAX + this.COOLING_WATER_DT_MAX;
            this.FREECOOLING_AIR_MIN = -20;
            this.FREECOOLING_AIR_MAX = this.FREECOOLING_WATER_IN_MAX - 2.0; //min wat in - air in = 2
            this.FREECOOLING_AIR = 2.0;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.FreeCooling;
        }
        #endregion

        /// <summary>
        /// When the commercial code matches the cached one, the stored record is reused and only
        /// recalculated. Otherwise the code is parsed and loaded from scratch into ke. Both paths
        /// then share the calculation, the working-weight step and the final hand-back of ke
        /// through unitDS.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            //if the unit has been already loaded, just copy the results and set the control variables
            //there is no valid reason to enter where commercial codes are different
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes unitDS from ke through ClearAndCopyDataButKeepingPumps. This
                    // happens only when CalculateToo is set, so a cached call without calculation
                    // leaves unitDS as passed until the final assignment.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    // Any message at all makes this path return false at once. The final return
                    // below fails only when Messages.HasErrors() is true.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here on, ke and the caller's record are the same object. oldComCode is set
                // before loading and cleared again if the code cannot be parsed.
                ke = unitDS;
                this.oldComCode = unitDS.CommercialCode;

                //update ConfigurationEngine inside
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                //unit size is read once and used everywhere
                ke.UnitSize = unitConfig.GetKey("size");

                // A code that cannot be parsed stops here. ke is already bound and oldComCode is
                // cleared, so the same code is loaded again on the next call.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    this.oldComCode = string.Empty;
                    return false;
                }

                // Runs only after the code has parsed. The rates and both voltages are written
                // after this clear, just before LoadValues.
                ke.ClearData();

                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;
                // Both voltages are fixed at 400. loadPlumbingData looks up pumps with unitVolt,
                // and calcWorkingModes passes both values to the calculator.
                unitVolt = 400;
                nominalVolt = 400;

                // The ten arguments are positional, and the trailing comments give each slot. Most
                // are keyed by model and version, the plumbing pumps add the plumbing key, and
                // recovery adds heat_recovery and plumbing. If loading fails, the cached code is
                // cleared so the next call retries.
                if (!ke.LoadValues(BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),   //electrical accessories
                                   BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),   //recovery pumps
                                   BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),   //plumbing pumps
                                   string.Empty,                                                               //glycol correction
                                   string.Empty,                                                               //air vessel correction
                                   BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),   //water exchanger correction
                                   BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),   //air exchanger correction
                                   BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),   //refrigerant charge correction
                                   BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), //recovery 
                                   BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"))))  //fans
                { this.oldComCode = string.Empty; return false; }

                // Cooling references come from Setup: the water inlet is 7+5 = 12 and the outlet
                // is 7 at 35 air.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                //Drawing name setting
                string solution_letter = "i";
                // The letter is always "i", so the name is "VBlock_QEi.jpg", or
                // "VBlock_QEi_SP.jpg" when the technical space is not empty.
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
                                                         solution_letter,
                                                         ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Must follow LoadValues, because it adds pump currents to the FLA and LRA values
                // already in ke.
                this.loadPlumbingData();

                //Heat pumps version uses vuoti structures!
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    // Setting Weight_empty to zero also makes the working-weight step below skip
                    // these coil values.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            // Runs on both the cached and the fresh path, so a repeated code is still recalculated
            // when CalculateToo is set.
            if (CalculateToo)
                this.calcWorkingModes();

            //add working water content
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                // Water content is cast to int before adding, so an empty weight of 1200 with
                // content 85.7 gives 1285. Unless heat_recovery is "°", recovery content is added
                // on top, and a recovery content of 0 zeroes the working weight instead.
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + ((int)ke.GeneralData.WaterExchanger.Content);

                if (!unitConfig.IsValue("heat_recovery", @"°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                        ke.GeneralData.Weight_working = 0;
                    else
                        ke.GeneralData.Weight_working += ((int)ke.GeneralData.RecoveryExchanger.Content);
                }
            }

            // After this, the caller's reference and ke point to the same record.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and version keys used to look up polynomials and part-load data; the
        /// mode argument is not read. An uninitialised object or an unparsable code gives a pair of
        /// empty strings. When the engine is not linked, calling this also leaves the engine set to
        /// commercialCode.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string modelKeyWord = unitConfig.GetKey("model"); //version is simple, highEfficiency or lowNoise
            string additionalTag = unitConfig.GetKey("version"); //available only in heat models is version is lowNoise, its tell us if it's simple or highEfficiency
            return Tuple.Create(modelKeyWord, additionalTag);
        }

        /// <summary>
        /// Expects at least two controls: the first is the air inlet temperature and the second the
        /// water outlet temperature.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0], ctrls[1]);
        }

        /// <summary>
        /// A linked engine keeps its own code, so when that code differs from the one asked for,
        /// the base implementation answers instead of this unit's envelopes.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            //Update code if affects envelopes
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        //unit availability by units research
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            // Returns an empty list unless "air_freecooling" is searched and at least one of the
            // two version keys is present. Matching database rows are then checked one by one
            // against the configurator.
            var result = new List<Tuple<string, string>>();
            DataTable dt;
            var compKeys = new List<string>();  //component versions
            var typeKeys = new List<string>();   //silenced versions
            var electKeys = new List<string>(); //electric keys
            var searchRangePowaCooling = new Tuple<int, int>(0, 0);
            var searchRangePowaFreecooling = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_freecooling"))
                return result;

            compKeys.Add("F"); //compressor scroll
            compKeys.Add("P"); //compressor screw

            if (searchedKeys.Contains("version-highefficiency"))
                typeKeys.Add("A"); //high efficiency version

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                typeKeys.Add("E"); //silenced version

            if (typeKeys.Count == 0)
                return result;

            //complete version keys appending silenced keys to component keys
            for (int i = 0; i < compKeys.Count; i++)
            {
                for (int j = 0; j < electKeys.Count; j++)
                {
                    typeKeys.Add(BuildDbVersion(compKeys[i], electKeys[j])); //ie. F-Scroll compressors with silenced add
                }
            }

            // The asked capacity is widened by its tolerance percentage and truncated to int, so
            // 500 with 10 % gives (450, 550). An asked value of 0 leaves the range at (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                searchRangePowaCooling = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)),
                                                             (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
                searchRangePowaFreecooling = new Tuple<int, int>((int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1.0 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100.0)),
                                                                 (int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1.0 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100.0)));




            dt = FindUnitRange(unitCode, typeKeys.ToArray(), searchRangePowaCooling, null, searchRangePowaFreecooling);

            if (dt == null || dt.Rows.Count == 0)
                return result;

            // The same options list is reused for every row: size goes to index 0, and model and
            // version go to their engine indexes. A Version cell without a space gives a
            // one-element array, and versions[1] then throws IndexOutOfRangeException.
            var options = unitConfig.GetChosenOptions();

            foreach (System.Data.DataRow row in dt.Rows)
            {
                options[0] = row["Size"].ToString();
                string[] versions = row["Version"].ToString().Split(' ');
                options[unitConfig.GetKeyIndex("model")] = versions[0];
                options[unitConfig.GetKeyIndex("version")] = versions[1];

                // Only configurations the engine accepts are added, as the unit code plus the unit
                // name followed by the options joined with no separator.
                if (unitConfig.CheckConfiguration(options))
                    result.Add(new System.Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
            }

            return result;
        }

        /// <summary>
        /// Returns null until GetUnitData has filled ke. The pump count reported includes standby
        /// pumps, so two running pumps with two standby pumps report 4.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (this.ke == null || this.unitConfig == null)
                return null;

            return GetTechnicalDocument(language,
                                        this.unitConfig,
                                        "model", false, false, false,
                                        this.ke.Results.Cooling.Capacity,
                                        this.ke.Results.Cooling.AirExchanger.DryTemperature,
                                        this.ke.Results.Cooling.WaterExchanger.InletTemperature,
                                        this.ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                        this.ke.Results.FreeCooling.Capacity,
                                        this.ke.Results.FreeCooling.AirExchanger.DryTemperature,
                                        this.ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                                        this.ke.GeneralData.CoolingCircuit.CircuitNumber,
                                        this.ke.GeneralData.CoolingCircuit.CompressorNumber,
                                        this.ke.GeneralData.Cooling.AirExchanger.Number,
                                        this.ke.GeneralData.WaterExchanger.Connections(),
                                        this.unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                                        this.ke.Results.Cooling.Pumps.Count + standby_pumps,
                                        this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                        this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                        this.ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                        this.ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                        this.mSystem_converter);
        }

        /// <summary>
        /// Only warningOnly requests produce notes; otherwise the list is empty. If the first
        /// cooling envelope carries rules, an operating-field alert is added, then a
        /// high-temperature note for an outlet above 14 (15 gives high, 14 gives low). An air dry
        /// temperature below 0 adds an accessory note formatted with "XLATB".
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var result = new List<baseElement>();

            if (this.ke == null)
                return result;

            if (warningOnly)
            {
                if (!string.IsNullOrEmpty(ke.Results.Cooling.Envelopes[0].Rules))
                {
                    var txt = new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language));
                    result.Add(txt);

                    if (ke.Results.Cooling.WaterExchanger.OutletTemperature > 14)
                        result.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_TurboCor_highTemp",language)));
                    else
                        result.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
                }


                if (ke.Results.Cooling.AirExchanger.DryTemperature < 0)
                    result.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLATB")));
            }
            return result;
        }
        /// <summary>
        /// In Matching mode the limits come from Setup. In Checking mode they are the union of the
        /// cooling envelopes, with air on the Y axis and water outlet on the X axis; an empty
        /// envelope list then makes Min throw InvalidOperationException. Values are rounded to 5
        /// decimals before comparing.
        /// </summary>
        private void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox, Aldenex.ChillerSelector.Calculator.control_item wout_tbox)
        {
            //Air inlet limits
            var airMin = this.COOLING_AIR_MIN;
            var airMax = this.COOLING_AIR_MAX;
            var airRef = this.COOLING_AIR;
            var woutMin = this.COOLING_WATER_OUT_MIN;
            var woutMax = this.COOLING_WATER_OUT_MAX;
            double data = 0;

            if (selType == eSelectionType.Checking)
            {
                var envList = this.loadEnvelopes(eCalcWhere.Cooling);
                airMin = envList.Min(envelope => envelope.MinY());
                airMax = envList.Max(envelope => envelope.MaxY());
                woutMin = envList.Min(envelope => envelope.MinX());
                woutMax = envList.Max(envelope => envelope.MaxX());
            }

            //air input temperature items
            data = Math.Round(tbox.value, 5);
            // An out-of-range air value resets to the reference rather than clamping, so 50 with a
            // maximum of 43 becomes 35.
            if (data < airMin || data > airMax)
                tbox.value = airRef;
            tbox.minimum_value = airMin;
            tbox.maximum_value = airMax;

            //water output temperature items
            data = Math.Round(wout_tbox.value, 5);
            // Water outlet values are clamped, so 3 with a minimum of 5 becomes 5, and 30 with a
            // maximum of 25 becomes 25.
            if (data < woutMin)
                wout_tbox.value = woutMin;
            if (data > woutMax)
                wout_tbox.value = woutMax;
            wout_tbox.minimum_value = woutMin;
            wout_tbox.maximum_value = woutMax;
        }

        //Working modes data and calculations
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.AirToWater calculator;
            var coolingData = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            var freecoolingData = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            var recoveryData = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            coolingData.Capacity = ke.GeneralData.Cooling.Capacity;
            coolingData.Power = ke.GeneralData.Cooling.Power;
            coolingData.Current = ke.GeneralData.Cooling.Current;
            coolingData.Air_temperature = this.COOLING_AIR;
            coolingData.WaterOut_temperature = this.COOLING_WATER_OUT;
            coolingData.DT = this.COOLING_WATER_DT;
            coolingData.DT_min = this.COOLING_WATER_DT_MIN;
            coolingData.DT_max = this.COOLING_WATER_DT_MAX;
            coolingData.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolingData.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingData.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolingData.coeff_capacity = this.loadPolyData(ePolyType.CoolingCapacity);
            coolingData.coeff_power = this.loadPolyData(ePolyType.CoolingAbsorbed);
            // Cooling envelopes are filtered by the outlet temperature already in ke's results, so
            // only envelopes whose rules hold for it are used.
            coolingData.envelopes = this.loadEnvelopes(eCalcWhere.Cooling, ke.Results.Cooling.WaterExchanger.OutletTemperature);

            freecoolingData.Capacity = ke.GeneralData.FreeCooling.Capacity;
            freecoolingData.Power = ke.GeneralData.FreeCooling.Power;
            freecoolingData.Air_temperature = this.FREECOOLING_AIR;
            freecoolingData.WaterOut_temperature = this.FREECOOLING_WATER_IN;
            freecoolingData.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            freecoolingData.coeff_capacity = this.loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
            freecoolingData.envelopes = this.loadEnvelopes(eCalcWhere.FreeCooling);

            if (ke.Results.Recovery.ToDo)
            {
                recoveryData.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);

                recoveryData.Capacity = ke.GeneralData.Recovery.Capacity;
                recoveryData.Power = ke.GeneralData.Recovery.Power;
                recoveryData.WaterOut_temperature = this.RECOVERY_WATER_OUT;
                recoveryData.DT = this.RECOVERY_WATER_DT;
                recoveryData.DT_min = this.RECOVERY_WATER_DT_MIN;
                recoveryData.DT_max = this.RECOVERY_WATER_DT_MAX;
                recoveryData.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryData.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryData.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The third input slot is null. Both voltages are 400, as set in GetUnitData.
            calculator = new Aldenex.ChillerSelector.AirToWater(coolingData, freecoolingData, null, recoveryData, nominalVolt, unitVolt, ke.CalculationRule);
            calculator.IsVBlock = true;
            calculator.SkipStatusOnErrors = this.SkipStatusOnErrors;
            calculator.Run(ke);

            this.DCPXon = calculator.IsDCPactive;
            ke.Messages.AddRange(calculator.Messages);

            // OnlyNominal returns before the energy analyses, part-load and IPLV, so ke keeps
            // whatever IPLV it held before.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.OnlyNominal)
                return;

            var polyKeys = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);


            // The cooling energy analysis needs both a valid cooling result and part-load data for
            // this size and these keys. The free-cooling analysis below checks only its own
            // status.
            if (ke.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling))
            {
                calculator.Calculate_Cooling_EnergyAnalysis(ref ke,
                                                            unitCode, polyKeys.Item1, polyKeys.Item2,
                                                            this.COOLING_WATER_DT,
                                                            1.0,
                                                            ke.Results.Cooling.WaterExchanger.InletTemperature);
            }

            if (ke.Results.FreeCooling.Status)
            {
                calculator.Calculate_FreeCooling_EnergyAnalysis(ref ke,
                                                                unitCode, polyKeys.Item1, polyKeys.Item2,
                                                                this.COOLING_WATER_DT, 1, freecoolingData, coolingData, nominalVolt, unitVolt);
            }

            ////partload calculations
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first part-load row with no water DT takes the nominal water flow from the
                // cooling result.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                // The pumps are passed as the result of DeepCopy rather than as ke's own list.
                this.part_load.Calculate(unitConfig.UnitCode, unitConfig.GetKey("size"),
                                         polyKeys.Item1, polyKeys.Item2,
                                         ke.Results.Cooling.PartLoadData,
                                         ke.GeneralData.Cooling.Capacity,
                                         ke.GeneralData.Cooling.Power,
                                         COOLING_WATER_DT,
                                         ke.GeneralData.WaterExchanger.Kcoefficient,
                                         1.0,
                                         ke.Results.Cooling.Pumps.DeepCopy(),
                                         Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling,
                                         ke.CalculationRule);

                // A 100 % row is overwritten with the nominal cooling capacity, power and COP, so
                // it matches the full-load result exactly.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Computed whenever OnlyNominal is not set, even when the part-load block above was
            // skipped.
            ke.GeneralData.Cooling.IPLV = this.part_load.IPLV(unitCode, unitConfig.GetKey("size"),
                                                              polyKeys.Item1, polyKeys.Item2,
                                                              ke.GeneralData.Cooling.Capacity,
                                                              ke.GeneralData.Cooling.Power,
                                                              COOLING_WATER_DT,
                                                              ke.GeneralData.WaterExchanger.Kcoefficient,
                                                              ke.Results.Cooling.Pumps.DeepCopy(),
                                                              AHRI_RULE_FOR_50HZ);

        }

        /// <summary>
        /// Picks the polynomial argument by type: 0 for free-cooling air mode, the cooling air dry
        /// temperature for cooling capacity, absorbed power and partial recovery, and NaN for any
        /// other type. The search keys are always taken in Cooling mode.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double arg;
            var polyKeys = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.FreeCoolingCapacity_AirMode:
                    {
                        arg = 0.0;
                        break;
                    }
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.PartialRecoveryCapacity:
                    {
                        arg = this.ke.Results.Cooling.AirExchanger.DryTemperature;
                        break;
                    }
                default:
                    {
                        arg = double.NaN;
                        break;
                    }
            }


            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, arg);
        }

        private void loadPlumbingData()
        {
            // Plumbing "00" leaves no pumps, no standby count and no missing-pump message.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

            // Free cooling gets its own copy of the cooling pump list.
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            // For plumbing keys starting with D or J, the whole pump list counts as standby, so
            // two loaded pumps give standby_pumps = 2.
            if (unitConfig.GetKey("plumbing").StartsWith("D") ||
                unitConfig.GetKey("plumbing").StartsWith("J"))
                standby_pumps = ke.Results.Cooling.Pumps.Count;

            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Pump currents are added only to FLA and LRA values that are already positive.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            if (!ke.Results.hasPumps())
            {
                // Added as not clearable when no pumps are found for a plumbing key other than
                // "00".
                ke.Messages.Add(new CalculationMessage()
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }

        /// <summary>
        /// Free-cooling envelopes are built from the Setup constants. Any other mode loads database
        /// envelopes and then merges them or filters them by rules.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode, double waterOutletTemperature = double.NaN)
        {
            if (operationMode == eCalcWhere.FreeCooling)
            {
                var freecooling = new List<Aldenex.ChillerSelector.Calculator.Envelope>();
                var env = new Aldenex.ChillerSelector.Calculator.Envelope();
                // With the Setup values the polygon is (8,-20), (8,6), (35,33), (35,-20), with
                // water inlet on X and air on Y.
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2.0));
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                env.LocalizationTag = "std";
                env.Type = Aldenex.ChillerSelector.Calculator.Envelope.EnvelopeType.Standard;

                freecooling.Add(env, eCalcWhere.FreeCooling);
                return freecooling;
            }
            else
            {
                var envelopeList = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), operationMode);
                var TurboCorEnvelopeList = new List<Aldenex.ChillerSelector.Calculator.Envelope>();
                // With no outlet temperature, the first two "highNoise" and the first two
                // "lowNoise" envelopes are each merged into one. MergeWith changes the first
                // loaded envelope, and deep copies of the merged ones are returned, so the list
                // holds at most two and drops envelopes with other tags.
                if (double.IsNaN(waterOutletTemperature))
                {
                    //There are two envelopes because on the selection analysis is not clear...
                    //Get the maximum of both envelopes
                    var automaticDiscernedEnvelopes = envelopeList.Where(env => env.Tag == "highNoise").ToArray();

                    if (automaticDiscernedEnvelopes.Length > 1)
                        automaticDiscernedEnvelopes[0].MergeWith(automaticDiscernedEnvelopes[1]);

                    if (automaticDiscernedEnvelopes.Length > 0)
                        TurboCorEnvelopeList.Add(automaticDiscernedEnvelopes[0].DeepCopy());

                    automaticDiscernedEnvelopes = envelopeList.Where(env => env.Tag == "lowNoise").ToArray();

                    if (automaticDiscernedEnvelopes.Length > 1)
                        automaticDiscernedEnvelopes[0].MergeWith(automaticDiscernedEnvelopes[1]);

                    if (automaticDiscernedEnvelopes.Length > 0)
                        TurboCorEnvelopeList.Add(automaticDiscernedEnvelopes[0].DeepCopy());

                    return TurboCorEnvelopeList;
                }

                //Get the right turbocor envelopes between the available ones
                foreach (var item in envelopeList)
                {
                    // Envelopes without rules are always kept. The rest are kept when their NCalc
                    // expression, with "two" set to the outlet temperature, evaluates to true; for
                    // a rule such as two > 14, an outlet of 15 keeps the envelope. A non-boolean
                    // result makes the cast throw.
                    if (string.IsNullOrEmpty(item.Rules))
                    {
                        TurboCorEnvelopeList.Add(item);
                        continue;
                    }
                    var expr = new NCalc.Expression(item.Rules);
                    expr.Parameters["two"] = waterOutletTemperature;

                    if ((bool)expr.Evaluate())
                        TurboCorEnvelopeList.Add(item);
                }

                return TurboCorEnvelopeList;
            }
        }
    }
}
