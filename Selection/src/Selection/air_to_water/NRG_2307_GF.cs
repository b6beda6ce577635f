/*
 * Models one glycol-free air-to-water chiller with free cooling and optional partial heat
 * recovery. Init creates or adopts a configuration engine, and setup fixes the operating ranges.
 * GetUnitData loads unit data for a commercial code into the shared dataset ke, skipping the
 * reload when the code matches the last one loaded. It then runs calcWorkingModes, which builds
 * cooling, free-cooling and recovery inputs, runs the AirToWater calculation, and adds the energy
 * and part-load analysis. TechnicalDocument and GetNotes read ke and DCPXon, so they reflect the
 * last calculation. GetAvailableUnits lists candidate configurations that pass the engine's
 * configuration check and the cooling envelope.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Aldenex.ChillerSelector.AirToWater;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    class NRG_2307_GF : _Base
    {
        /// <summary>
        /// Commercial code of the dataset last loaded in full into ke. An equal code on the next
        /// GetUnitData call skips the database load. An empty value forces a reload.
        /// </summary>
        private string oldComCode = String.Empty;
        /// <summary>
        /// Supply voltage passed to pump loading and the calculators. It is set to 400 only on the
        /// full-load path of GetUnitData, before loadPlumbingData reads it.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking makes UpdateCoolTBS and UpdateCoolTWout narrow their ranges to the unit's
        /// cooling envelopes. Otherwise the fixed ranges from setup apply.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Standby pumps added to the pump count in TechnicalDocument. It is reset to 0 on each
        /// full load and equals the whole pump list count when the plumbing key starts with D or J.
        /// </summary>
        private int standby_pumps;

        #region IMPLEMENTED INHERITED METHODS

        /// <summary>
        /// Starts from a unit code and builds a new engine that this class owns. The engine is not
        /// linked, so later methods push each commercial code into it themselves. Only a Checking
        /// selection binds the engine to matches.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Every ".UE" substring is removed from the code used for database lookups; the engine
            // still gets the code unchanged.
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;

            this.unitConfig = new ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;

            this.isEngineLinked = false;

            setup();
        }

        /// <summary>
        /// Adopts an existing engine. The selection type comes from BindToMatches, so a bound
        /// engine means Checking. Once linked, the other methods never overwrite the engine's
        /// commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            this.selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Performance;
            this.unitConfig = engine;

            this.isEngineLinked = true;
            setup();
        }

        private void setup()
        {
            // Both Init overloads call this, so each Init gets a fresh part-load calculator.
            this.part_load = new partLoad() { };

            #region Operating ranges
            COOLING_AIR_MIN = -10d;
            COOLING_AIR_MAX = 48d;
            COOLING_AIR = 35d;

            COOLING_WATER_OUT_MIN = -10d;
            COOLING_WATER_OUT_MAX = 20d;
            COOLING_WATER_OUT = 7d;
            COOLING_WATER_DT_MIN = 3d;
            COOLING_WATER_DT_MAX = 10d;
            COOLING_WATER_DT = 5d;

            // Free-cooling inlet limits come from the cooling outlet limits plus the water ΔT
            // limits: -10 + 3 = -7 and 20 + 10 = 30.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;

            FREECOOLING_AIR_MIN = -20d;
            // Air limit for free cooling is the inlet maximum less 2: 30 - 2 = 28.
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2d;
            FREECOOLING_AIR = 2d;

            FREECOOLING_GLYCOLFREE_GLYCOL = 30d;
            // This percentage later goes to the AirToWater constructor in calcWorkingModes.
            this.GlycolFreeSidePercentage = this.FREECOOLING_GLYCOLFREE_GLYCOL;

            RECOVERY_WATER_OUT_MIN = 35d;
            RECOVERY_WATER_OUT_MAX = 65d;
            RECOVERY_WATER_OUT = 45d;
            RECOVERY_WATER_DT_MIN = 3d;
            RECOVERY_WATER_DT_MAX = 15d;
            RECOVERY_WATER_DT = 7d;
            #endregion

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.GlycolFree;
        }

        /// <summary>
        /// Returns false on a parse error, a failed value load, a cached dataset that carries
        /// messages, or a too-cold recovery inlet. Otherwise it returns true when ke holds no
        /// errors. On the full-load path the cache key is cleared on each early failure. The glycol
        /// reset and the calculation run on both the cached and the fresh path.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            /* UPON ALREADY PROCESSED COMMERCIAL CODES, WE DON'T NEED TO DO THE ENTIRE LOAD, JUST THE RESULTS */
            if (this.oldComCode == unitDS.CommercialCode)
            {
                // Other calls (PolynomialSearchKeys, UpdateOptions, GetEnvelopes) may have left
                // another code in the engine, so it is set again even on a cache hit.
                if (!this.isEngineLinked) this.unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Any message left in the cached ke after this copy aborts the call and is
                    // handed back through unitDS.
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
                this.ke = unitDS;

                // The cache key is stored before validation and cleared again if parsing or value
                // loading fails, so the next call with the same code reloads it.
                this.oldComCode = unitDS.CommercialCode;

                /* APPLY COMMERCIAL CODE TO THE CALCULATOR ONLY IF NOT ENGINE-LINKED */
                if (!this.isEngineLinked)
                {
                    this.unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Size is read before the parse check, so it may be stored even for a code that
                // then fails.
                ke.UnitSize = this.unitConfig.GetKey("size");

                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    this.oldComCode = String.Empty;
                    return false;
                }

                ke.ClearData();

                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // Each lookup key joins model and version, some with fan group, plumbing or heat
                // recovery. The heat-recovery key is empty when heat_recovery has the value "°". A
                // failed load clears the cache key so the same code is retried next time.
                if
                    (
                        !ke.LoadValues
                        (
                            BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                            BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                            BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                            unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                            unitConfig.GetKey("heat_recovery"),
                            BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                            BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                            BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                            BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                            BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"))
                        )
                    )
                {
                    this.oldComCode = String.Empty;
                    return false;
                }

                // With the setup values, the cooling reference is air 35, water in 7 + 5 = 12 and
                // water out 7. Free cooling uses air 2 with a maximum of 28.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                /* LOADING DRAWING INFORMATION */
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                {
                    // Four air exchangers select the 2B drawing, for example "VBlock_2B00.jpg" for
                    // plumbing "00" with an empty technical space. A non-empty space adds "_SP".
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_2B{0}{1}.jpg", unitConfig.IsValue("plumbing", "00") ? "00" : "XX", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    // Other units select the QE drawing, with "i" when dimension C is a multiple
                    // of 1190 (C = 2380 gives "i") and "e" otherwise (C = 2000 gives "e").
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // This must follow LoadValues, because it adds pump currents onto the loaded FLA
                // and LRA values and uses unitVolt set above.
                loadPlumbingData();

                /* REMOVE CHARGE OF COOLING CIRCUIT - LARGE UNIT WITH MULTICOMPRESSORS */
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    // For coil options I, R, S and V, the gas and oil charges are removed from the
                    // dataset.
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            /* SETTING GLYCOL SOLUTION TO NONE - FORCED BEHAVIOR */
            ke.Results.Cooling.WaterExchanger.GlycolType = glycolData.GlycolType.Ethylene;
            // Glycol is forced to 0 on every call, cache hits included, so the water side is
            // always calculated as plain water.
            ke.Results.Cooling.WaterExchanger.Glycol = 0;
            ke.Results.FreeCooling.WaterExchanger.GlycolType = glycolData.GlycolType.Ethylene;
            ke.Results.FreeCooling.WaterExchanger.Glycol = 0;

            if (CalculateToo)
            {
                /* INLET TEMPERATURE VALIDATION FOR THE HEAT RECOVERY EXCHANGER WHERE CIRCULATED WATER IS NOT SUPPOSED TO BE FREE COOLED */
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        // For heat recovery D with application Y or Z, a recovery inlet below 35
                        // stops the calculation with a message on unitDS. Otherwise a note asks
                        // the user to check the recovery inlet.
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35d)
                        {
                            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }

                        ke.Results.Recovery.Messages.Add(
                            new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                calcWorkingModes();
            }

            // unitDS receives ke on every path that reaches here, including the cached one.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Gives the polynomial lookup keys: the model, and the version joined with the fan group.
        /// An empty pair means there is no engine or the code failed to parse. When not linked, it
        /// also leaves the given code set in the engine, which later calls then read.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (this.unitCode == null || this.unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            return Tuple.Create(unitConfig.GetKey("model"), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")));
        }

        /// <summary>
        /// Expects at least two controls: index 0 is the cooling air temperature box and index 1
        /// the cooling water outlet box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// When not linked, the code is set first, so the equality below holds and the local
        /// envelopes are used. A linked engine holding a different code falls back to the base
        /// implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            /* ENGINE LINK WORKAROUND */
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
            }

            if (this.unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns an empty list unless "air_freecooling" and at least one efficiency key are
        /// searched. High efficiency adds fan groups A and U, and low-noise high efficiency adds E
        /// and N.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> retVal = new List<Tuple<string, string>>();

            // can provide free cooling
            if (!searchedKeys.Contains("air_freecooling"))
            {
                return retVal;
            }

            List<string> versionsToFind = new List<string>()
            {
                "G",
                "B"
            };
            List<string> fanGroupsToFind = new List<string>();
            List<string> heatRecoveryToFind = new List<string>();

            // look for baseline units in desired efficiency class
            if (searchedKeys.Contains("version-highefficiency"))
            {
                fanGroupsToFind.Add("A");
                fanGroupsToFind.Add("U");
            }

            // look for low noise units in desired efficiency class
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                fanGroupsToFind.Add("E");
                fanGroupsToFind.Add("N");
            }

            // no proper version, at least one fan group has to be present
            if (fanGroupsToFind.Count == 0)
            {
                return retVal;
            }

            for (var i = 0; i < versionsToFind.Count; i++)
            {
                for (var o = 0; o < heatRecoveryToFind.Count; o++)
                {
                    fanGroupsToFind.Add(BuildDbVersion(versionsToFind[i], heatRecoveryToFind[o]));
                }
            }

            // A (0, 0) pair is passed when no cooling capacity is asked. Otherwise the bounds are
            // asked × (1 ∓ tolerance/100), truncated to int.
            Tuple<int, int> coolingCapacityLimits = new Tuple<int, int>(0, 0);

            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                coolingCapacityLimits = new Tuple<int, int>(
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100))
                    );
            }

            Tuple<int, int> freeCoolingCapacityLimits = new Tuple<int, int>(0, 0);

            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
            {
                freeCoolingCapacityLimits = new Tuple<int, int>(
                    (int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1.0 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100)),
                    (int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1.0 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100))
                    );
            }

            DataTable allowedUnits = FindUnitRange(unitCode, fanGroupsToFind.ToArray(), coolingCapacityLimits, null, freeCoolingCapacityLimits);

            if (allowedUnits == null || allowedUnits.Rows.Count == 0)
            {
                return retVal;
            }

            List<string> unitConfigurationOption = unitConfig.GetChosenOptions();
            bool skipLoop = false;

            foreach (DataRow row in allowedUnits.Rows)
            {
                // The Version column holds model and version separated by a space; the first token
                // fills the model option and the second the version option.
                string[] versionSplittedOptions = row["Version"].ToString().Split(' ');

                unitConfigurationOption[0] = row["Size"].ToString();
                unitConfigurationOption[unitConfig.GetKeyIndex("model")] = versionSplittedOptions[0];
                unitConfigurationOption[unitConfig.GetKeyIndex("version")] = versionSplittedOptions[1];

                // Fan group M is never offered. For each other fan group, skipLoop is reset so
                // each fan group can add at most one result.
                foreach (string fanGroup in unitConfig.GetKeyOptionList("fan_group"))
                {
                    if (fanGroup == "M") { continue; }

                    skipLoop = false;
                    unitConfigurationOption[unitConfig.GetKeyIndex("fan_group")] = fanGroup;

                    foreach (string application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (skipLoop) { continue; }

                        unitConfigurationOption[unitConfig.GetKeyIndex("application")] = application;
                        // The first application whose configuration passes the check and whose
                        // cooling envelope covers the requested outlet water temperature is added.
                        // The remaining applications for that fan group are then skipped.
                        if (unitConfig.CheckConfiguration(unitConfigurationOption))
                        {
                            List<Envelope> envelopes = loadEnvelopes(
                                unitConfigurationOption[unitConfig.GetKeyIndex("size")],
                                BuildDbVersion(unitConfigurationOption[unitConfig.GetKeyIndex("application")], unitConfigurationOption[unitConfig.GetKeyIndex("model")], unitConfigurationOption[unitConfig.GetKeyIndex("version")], unitConfigurationOption[unitConfig.GetKeyIndex("fan_group")]),
                                eCalcWhere.Cooling);

                            if (envelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                // The name is built at add time by joining the current option
                                // values, so later changes to the list do not alter strings
                                // already added.
                                retVal.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", unitConfigurationOption.ToArray())));
                                skipLoop = true;
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N");
        }

        /// <summary>
        /// Returns null before any dataset exists. The super-silent flags read DCPXon, which
        /// calcWorkingModes sets, so the document follows the last calculation.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if(ke == null || unitConfig == null)
            {
                return null;
            }

            // Super silent needs fan group other than J plus DCP, recovery D or version E/N. The
            // DCP-only flag is true just when DCP alone triggers it.
            bool hasSuperSilent = (!unitConfig.IsValue("fan_group", "J")) && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
            bool hasSuperSilentDCP = DCPXon && (!unitConfig.IsValue("fan_group", "J")) && (!unitConfig.IsValue("heat_recovery", "D")) && (!unitConfig.IsValue("version", "E")) && (!unitConfig.IsValue("version", "N"));

            return GetTechnicalDocument(language,
                    unitConfig,
                    "model",
                    hasSuperSilent,
                    hasSuperSilentDCP,
                    false,
                    ke.Results.Cooling.Capacity,
                    ke.Results.Cooling.AirExchanger.DryTemperature,
                    ke.Results.Cooling.WaterExchanger.InletTemperature,
                    ke.Results.Cooling.WaterExchanger.OutletTemperature,
                    ke.Results.FreeCooling.Capacity,
                    ke.Results.FreeCooling.AirExchanger.DryTemperature,
                    ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                    ke.GeneralData.CoolingCircuit.CircuitNumber,
                    ke.GeneralData.CoolingCircuit.CompressorNumber,
                    ke.GeneralData.Cooling.AirExchanger.Number,
                    ke.GeneralData.WaterExchanger.Connections(),
                    unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                    ke.Results.Cooling.Pumps.Count + standby_pumps,
                    ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                    ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                    ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                    ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                    mSystem_converter
                );
        }

        /// <summary>
        /// Only warnings are produced, so a call with warningOnly false always returns an empty
        /// list.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> retVal = new List<baseElement>();

            if(ke == null)
            {
                return retVal;
            }

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        retVal.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                if(unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    retVal.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }
            }      

            return retVal;
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// The range defaults to the fixed cooling air limits. In Checking mode it becomes the
        /// lowest MinY and highest MaxY over all cooling envelopes, so at least one envelope is
        /// needed: Min and Max throw on an empty sequence. A value outside the range after rounding
        /// to 5 decimals is reset to 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double minimum = COOLING_AIR_MIN;
            double maximum = COOLING_AIR_MAX;
            double valueInRange = COOLING_AIR;
            double curr_value = Math.Round(tbox.value, 5);

            if (this.selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                minimum = envelopes.Min(envelope => envelope.MinY());
                maximum = envelopes.Max(envelope => envelope.MaxY());
            }

            if (curr_value < minimum | curr_value > maximum) { tbox.value = valueInRange; }

            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;
        }
        /// <summary>
        /// Same as UpdateCoolTBS but on the X axis (water outlet). In Checking mode the reset value
        /// is capped at the envelope maximum, so a maximum of 5 resets an out-of-range value to 5
        /// rather than 7.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double minimum = COOLING_WATER_OUT_MIN;
            double maximum = COOLING_WATER_OUT_MAX;
            double valueInRange = COOLING_WATER_OUT;
            double curr_value = Math.Round(tbox.value, 5);

            if (this.selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                minimum = envelopes.Min(envelope => envelope.MinX());
                maximum = envelopes.Max(envelope => envelope.MaxX());

                if (valueInRange > maximum) { valueInRange = maximum; }
            }

            if (curr_value < minimum | curr_value > maximum) { tbox.value = valueInRange; }

            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;
        }
        /// <summary>
        /// Builds inputs for cooling, free cooling and partial recovery, runs AirToWater on ke, and
        /// keeps its DCP flag and messages. Unless CalculationMode is NONE, it then adds the energy
        /// analyses, the part-load table and IPLV. It reads ke.Results, so GetUnitData must have
        /// loaded ke first.
        /// </summary>
        private void calcWorkingModes()
        {
            UnitInfo inf_cool = new UnitInfo();
            UnitInfo inf_freecool = new UnitInfo();
            UnitInfo inf_part = new UnitInfo();

            // Kept at full load (1.0) for every energy and part-load call below.
            double part_load_percentage = 1.0;

            #region COOLING DATAS

            inf_cool.Capacity = ke.GeneralData.Cooling.Capacity;
            inf_cool.Power = ke.GeneralData.Cooling.Power;
            inf_cool.Current = ke.GeneralData.Cooling.Current;
            inf_cool.Air_temperature = COOLING_AIR;
            inf_cool.WaterOut_temperature = COOLING_WATER_OUT;
            inf_cool.DT = COOLING_WATER_DT;
            inf_cool.DT_min = COOLING_WATER_DT_MIN;
            inf_cool.DT_max = COOLING_WATER_DT_MAX;
            inf_cool.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            inf_cool.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            inf_cool.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // Polynomial loading reads the cooling dry temperature from ke.Results, so these
            // coefficients depend on the conditions already stored there.
            inf_cool.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            inf_cool.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            inf_cool.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            #endregion
            #region FREECOOLING DATAS

            inf_freecool.Capacity = ke.GeneralData.FreeCooling.Capacity;
            inf_freecool.Power = ke.GeneralData.FreeCooling.Power;
            inf_freecool.Air_temperature = FREECOOLING_AIR;
            // The free-cooling outlet slot receives the free-cooling inlet temperature, matching
            // the inlet reference set in GetUnitData.
            inf_freecool.WaterOut_temperature = FREECOOLING_WATER_IN;
            inf_freecool.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            inf_freecool.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_GlycolFree);
            inf_freecool.envelopes = loadEnvelopes(eCalcWhere.FreeCooling);

            #endregion
            #region PARTIAL RECOVERY DATAS
            if (ke.Results.Recovery.ToDo)
            {
                inf_part.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;

                inf_part.Capacity = ke.GeneralData.Recovery.Capacity;
                inf_part.Power = ke.GeneralData.Recovery.Power;
                inf_part.WaterOut_temperature = RECOVERY_WATER_OUT;
                inf_part.DT = RECOVERY_WATER_DT;
                inf_part.DT_min = RECOVERY_WATER_DT_MIN;
                inf_part.DT_max = RECOVERY_WATER_DT_MAX;
                inf_part.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                inf_part.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                inf_part.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }
            #endregion

            AirToWater elabora = new AirToWater(inf_cool, inf_freecool, null, inf_part, GlycolFreeSidePercentage, 0.0, this.nominalVolt, this.unitVolt, ke.CalculationRule);
            elabora.IsVBlock = true;
            elabora.SkipStatusOnErrors = SkipStatusOnErrors;
            elabora.Run(ke);

            // Stored for TechnicalDocument, which derives the super-silent flags from it.
            DCPXon = elabora.IsDCPactive;
            ke.Messages.AddRange(elabora.Messages);

            // In NONE mode the main results stay, but no energy analysis, part-load data or IPLV
            // is produced.
            if(this.CalculationMode == SelectionCalculationMode.NONE)
            {
                return;
            }

            /* NORMALLY: CALCULATE THE SEASONAL TEMPERATURES, BUT FOR V-BLOCK WE FORCE A SPECIFIC ONE */
            var partLoadSearch = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // The cooling energy analysis runs only when cooling succeeded and the part-load
            // tables exist for these keys.
            if (ke.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(
                    unitCode,
                    unitConfig.GetKey("size"),
                    partLoadSearch.Item1,
                    partLoadSearch.Item2,
                    Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling
                ))
            {
                elabora.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, partLoadSearch.Item1, partLoadSearch.Item2, COOLING_WATER_DT, part_load_percentage, ke.Results.Cooling.WaterExchanger.InletTemperature);
            }

            if (ke.Results.FreeCooling.Status)
            {
                elabora.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, partLoadSearch.Item1, partLoadSearch.Item2, COOLING_WATER_DT, part_load_percentage, inf_freecool, inf_cool, nominalVolt, unitVolt);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first part-load row without a water ΔT takes the cooling exchanger flow, so
                // the part-load calculation has a flow to work from.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                this.part_load.Calculate(
                    unitCode,
                    this.unitConfig.GetKey("size"),
                    partLoadSearch.Item1,
                    partLoadSearch.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity,
                    ke.GeneralData.Cooling.Power,
                    COOLING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    part_load_percentage,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling,
                    ke.CalculationRule
                );

                /* CORE SETTING - COOLING DATA IS THE 100% LOAD DATA */
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // IPLV is computed even when the part-load block above was skipped, as long as the
            // mode is not NONE.
            ke.GeneralData.Cooling.IPLV = this.part_load.IPLV(unitCode, this.unitConfig.GetKey("size"), partLoadSearch.Item1, partLoadSearch.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Picks the air temperature for the polynomial: the cooling dry temperature for cooling
        /// and recovery types, 0 for glycol-free free cooling, and NaN for any other type. The keys
        /// come from PolynomialSearchKeys, which may rewrite the engine's code when not linked.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double airdryTemperature = 0.0;
            var partLoadSearch = this.PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    airdryTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case ePolyType.PartialRecoveryCapacity:
                    airdryTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case ePolyType.FreeCoolingCapacity_GlycolFree:
                    airdryTemperature = 0.0;
                    break;

                default:
                    airdryTemperature = double.NaN;
                    break;
            }

            return LoadPolynomial(
                unitCode,
                this.unitConfig.GetKey("size"),
                partLoadSearch.Item1,
                partLoadSearch.Item2,
                unitType,
                0,
                airdryTemperature,
                0.0);
        }

        /// <summary>
        /// Plumbing "00" leaves no pumps, no standby count and no pump message. Otherwise the pump
        /// list is loaded once and copied to free cooling.
        /// </summary>
        private void loadPlumbingData()
        {
            this.standby_pumps = 0;
            if (this.unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), this.unitVolt);
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("J"))
            {
                this.standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            // Pump currents are added only to positive totals: FLA 120 with two 5-ampere pumps
            // becomes 130, while an FLA of 0 stays 0.
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }

                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }

            if (!ke.Results.hasPumps())
            {
                // The message is not clearable, so a plumbing option without matching pumps
                // remains an error in the results.
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            // The version key joins application, model, version and fan group in that order.
            // GetAvailableUnits builds the same order from its option list.
            return loadEnvelopes(unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }

        /// <summary>
        /// Cooling envelopes are always loaded. For free cooling they are replaced by one standard
        /// envelope with inlet water on X and air on Y, with points (-7,-20), (-7,-9), (30,28),
        /// (30,-20) from the setup limits.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            List<Envelope> envelopes = LoadEnvelopes(this.unitCode, unitSize, unitVersion, eCalcWhere.Cooling);
    
            if (operationMode == eCalcWhere.FreeCooling)
            {
                Envelope envelope_freecooling = new Envelope();

                envelope_freecooling.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                envelope_freecooling.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2.0));
                envelope_freecooling.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                envelope_freecooling.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                envelope_freecooling.LocalizationTag = "std";
                envelope_freecooling.Type = Envelope.EnvelopeType.Standard;

                // The split point comes from the standard cooling envelope, which must exist or
                // Find returns null. Applications Y and Z split at its MaxX + 10, others at its
                // MinX + 3.
                if (unitConfig != null)
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        envelope_freecooling.SplitFromXvalue(envelopes.Find(e => e.Type == Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0);
                    }
                    else
                    {
                        envelope_freecooling.SplitFromXvalue(envelopes.Find(e => e.Type == Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1);
                    }
                }

                envelopes.Clear();
                envelopes.Add(envelope_freecooling, eCalcWhere.FreeCooling);
            }

            return envelopes;
        }

        #endregion
    }
}
