/*
 * Configures and evaluates one reversible air-to-water heat pump family on top of a configurator
 * engine and the shared `ke` dataset. `Init` either builds its own engine from a unit code or
 * adopts an existing one, and `Setup` fixes the default temperature limits. `GetUnitData` loads a
 * commercial code's data into `ke` only when the code differs from the last one (`oldComCode`). It
 * then fills in working points, drawing, pumps and weights, checks recovery conditions and runs
 * `calcWorkingModes`, which feeds polynomials and envelopes to `AirToWater`. The envelope helpers
 * also serve widget bounds, the candidate search and the notes, so `Init` must run before any
 * other member.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.partLoad;
using Aldenex.Configurator;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Aldenex.ChillerSelector.AirToWater;
using static Aldenex.ChillerSelector.Calculator.Envelope;
using static zentaVio.Generic;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using OperatingMode = Aldenex.ChillerSelector.partLoad.OperatingMode;

namespace Selection.air_to_water
{
    /// <summary>
    /// Many members below push a commercial code into `unitConfig` when the engine is not linked,
    /// so each call may leave the engine on a different code than the one cached in `ke`.
    /// </summary>
    class ANL_1910_HP : _Base
    {
        /// <summary>
        /// Commercial code whose loaded data currently sits in `ke`; empty means nothing is cached,
        /// and it is set back to empty on any parse or load failure so that the next call reloads.
        /// </summary>
        private string oldComCode = String.Empty;
        /// <summary>
        /// Set to 400 on every fresh load; used for the pump lookup and passed to `AirToWater` as
        /// the actual unit voltage.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Set to 400 on every fresh load together with `unitVolt` and passed to `AirToWater` as
        /// the nominal voltage.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// In `Checking` mode the cooling widgets take their bounds from the envelopes instead of
        /// the fixed defaults from `Setup`.
        /// </summary>
        private eSelectionType selType;

        //! @brief
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // `Replace` removes every ".UE" occurrence, so the polynomial, envelope, pump and
            // unit-range lookups all use the code without that suffix.
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;
            // init variables
            unitConfig = new ConfigEngine(unit_code);     // warning: it could generate a Configurator Exception
            // Only checking binds the engine to matches; the engine-based overload reads this flag
            // back to rebuild `selType`, so both paths agree.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;  // warning: it could generate a Configurator Exception
            // Not linked means this class owns the engine and pushes each incoming commercial code
            // into it; linked means the caller sets the code and those assignments are skipped.
            this.isEngineLinked = false;
            // `Setup` does not touch the engine, so both overloads end with the same limits
            // whatever path built the engine.
            Setup();
        }

        //! @brief this method is used to operate with already initialized configurator
        public override void Init(ConfigEngine engine)
        {
            // Same ".UE" stripping as the other overload, taken from the engine's own unit code.
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            // `Checking` is recovered from `BindToMatches`, mirroring how the other overload sets
            // that flag from `sel_type`.
            this.selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection);
            // init variables
            unitConfig = engine;
            // The engine belongs to the caller; the code-setting steps in `GetUnitData`,
            // `UpdateOptions`, `GetEnvelopes` and `PolynomialSearchKeys` are skipped from now on.
            this.isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fixes min, max and default values in °C for air temperature, water outlet and water ΔT
        /// in cooling, heating and recovery. The defaults form the reference working point and the
        /// `UnitInfo` targets, and the min/max values bound the widgets outside checking mode.
        /// </summary>
        void Setup()
        {
            COOLING_AIR_MIN = -10;                            // [°C]
            COOLING_AIR_MAX = 44;                              // [°C]
            COOLING_AIR = 35;                                 // [°C]
            COOLING_WATER_OUT_MIN = 4;                        // [°C]
            COOLING_WATER_OUT_MAX = 18;                        // [°C]
            COOLING_WATER_OUT = 7;                            // [°C]
            COOLING_WATER_DT_MIN = 3;                         // [°C]
            COOLING_WATER_DT_MAX = 10;                        // [°C]
            COOLING_WATER_DT = 5;                             // [°C]

            HEATING_AIR_MIN = -15;                            // [°C]
            HEATING_AIR_MAX = 42;                              // [°C]
            HEATING_AIR = 7;                                  // [°C]
            HEATING_WATER_OUT_MIN = 25;                       // [°C]
            HEATING_WATER_OUT_MAX = 50;                        // [°C]
            HEATING_WATER_OUT = 45;                           // [°C]
            HEATING_WATER_DT_MIN = 3;                         // [°C]
            HEATING_WATER_DT_MAX = 10;                        // [°C]
            HEATING_WATER_DT = 5;                             // [°C]

            RECOVERY_WATER_OUT_MIN = 35;                      // [°C]
            RECOVERY_WATER_OUT_MAX = 65;                      // [°C]
            RECOVERY_WATER_OUT = 45;                          // [°C]
            RECOVERY_WATER_DT_MIN = 3;                        // [°C]
            RECOVERY_WATER_DT_MAX = 15;                       // [°C]
            RECOVERY_WATER_DT = 5;                            // [°C]

            // Marks the family as air-condensed, cooling and heating, and reversible on the gas
            // side.
            this.UnitInfo.Family = UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            this.UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// This method is used to obtain unit information
        /// </summary>
        /// <param name="unitDS">Common structure to all families</param>
        /// <param name="CalculateToo">if it is false calculation will be skipped</param>
        /// <returns>
        /// True if method end with success, false if error occurred
        /// When false unitDS.Messages contains information about problems
        /// </returns>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            ///////////////////////////
            // Load new charastetistic
            //
            if (this.oldComCode == unitDS.CommercialCode)
            {
                // With an owned engine, the cached code is pushed again because another member may
                // have moved the engine to a different code since the last load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                // load old data again to speedup recalculation
                if (CalculateToo)
                {
                    // The cached `ke` feeds `unitDS` without reloading from the database; the
                    // calculation below still runs on `ke`.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // checks if no error raised from copy (i.e. missed results for the family selection) 
                    if (ke.Messages.Count > 0)
                    {
                        // Errors raised while copying go back to the caller and abort before any
                        // calculation, leaving `unitDS` unchanged apart from its messages.
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // reset data
                ke = unitDS;
                // The new code is cached before loading. A code that does not parse or load is
                // forgotten again, so the next call with it reloads.
                this.oldComCode = unitDS.CommercialCode;
                // `ke` already refers to the caller's dataset here, so pushing its code is the
                // same as pushing `unitDS.CommercialCode`.
                if (!this.isEngineLinked)
                {
                  unitConfig.CommercialCode = ke.CommercialCode;
                }
                // The size key is read before the parse check because `Message` reports the
                // engine's last operation, which includes setting the code just above.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { this.oldComCode = string.Empty; return false; }
                // Clears the dataset only after the code has parsed, so a rejected code returns
                // without clearing.
                ke.ClearData();
                // Prices are copied straight from the engine after clearing, so the cleared
                // dataset does not lose them.
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                // Both voltages are fixed per fresh load; they are not recomputed on the cached
                // path.
                unitVolt = 400;
                nominalVolt = 400;

                // load unit data
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   (unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"))),
                                   unitConfig.GetKey("heat_recovery"),       // recovery 
                                   unitConfig.GetKey("version"),
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("soft_start")),
                                   unitConfig.GetKey("version"),
                                   BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), string.Empty))
                { this.oldComCode = string.Empty; return false; }

                // setup working point
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet is outlet plus ΔT: with defaults 7 + 5 = 12 °C in cooling.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // Heating wet bulb is taken one degree below dry bulb: 7 gives 6 °C; heating inlet
                // is 45 − 5 = 40 °C.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // set dimensions
                if (unitConfig.IsSizeEqualToOrLessThan("342"))
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_RecessedFans_QEe{0}.jpg", (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
                else
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_InlineFans_Two{0}.jpg", (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));

                // load pumps data
                loadPlumbingData();

                // remove weights only from selections (not checking)
                if (unitConfig.IsValue("coil", "R") ||
                    unitConfig.IsValue("coil", "S"))
                {
                    // Coil options R and S zero both weights, whatever the selection type, so no
                    // weight is reported for those builds.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
                // Independent of the coil check: fan group J alone also zeroes both weights.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            //////////////////////////
            // Check working conditions
            // do it before calculate
            if (CalculateToo)
            {
                // Runs before `calcWorkingModes`, so it tests the recovery inlet temperature
                // already carried in the dataset, not a calculated one.
                if (this.unitConfig.IsValue("heat_recovery", "D"))
                {
                    // check recovery glycol conditions
                    if (this.unitConfig.IsValue("application", "Y") || this.unitConfig.IsValue("application", "Z"))
                    {
                        // Example: inlet 34.9 fails with `TooLowInletTemp_Recovery`, while 35
                        // passes but gets a note asking to check the recovery inlet temperature.
                        if (this.ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            // The failure message goes to `unitDS` and the method returns before
                            // `unitDS = ke`, so the caller keeps its own dataset.
                            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else
                            ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                //////////////////////
                // Calculate
                calcWorkingModes();
            }

            ///////////////////////////
            // Save calculated data
            unitDS = ke;

            /// OK
            return !(ke.Messages.HasErrors());
        }

        /// <summary>
        /// This method is used to check that partial loads are available
        /// </summary>
        /// <returns>
        /// True if method the family has availabe partial loads
        /// </returns>
        public override bool CanPartload()
        {
            // Part loads are not offered for this family, whatever the configuration.
            return false;
        }

        /// <summary>
        /// This method is used to initialize the polynomial parameters
        /// </summary>
        /// <param name="mode">the working mode to be considered</param>
        /// <param name="commercialCode">physical commercial code to be parsed</param>
        /// <returns>
        /// The keys for model and version polynomial data search
        /// </returns>
        public override Tuple<string, string> PolynomialSearchKeys(OperatingMode mode, string commercialCode)
        {
            ///////////////////////////
            // check
            //
            if (this.unitCode == null || this.unitConfig == null)
                return Tuple.Create(String.Empty, String.Empty);

            ///////////////////////////
            // Init Variables
            //
            if (!this.isEngineLinked)
            {
                // Changes the shared engine's code as a side effect; later members that read
                // `unitConfig` keys see this code.
                this.unitConfig.CommercialCode = commercialCode;
                // A code that does not parse yields an empty pair instead of keys from a stale
                // configuration.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(String.Empty, String.Empty);
            }

            ///////////////////////////
            // Loads instructions
            //
            string model = unitConfig.GetKey("model");
            // Both keys come from the engine's current code; when linked, that is the caller's
            // code, not the `commercialCode` argument.
            string version = unitConfig.GetKey("version");

            // `Item1` is the model key and `Item2` the version key, as `loadPolyData` consumes
            // them.
            return Tuple.Create(model, version);
        }
        /// <summary>
        /// This method is used to update widgets' minimum and maximum values
        /// depending on commercial code and actual value
        /// NOTE: widget list contains also elements that didn't exists for current
        /// Unit. You'll find min_value equals to -1 and skip them.
        /// </summary>
        /// <param name="commercial_code">sets current commerical code</param>
        /// <param name="ctrls">the list of controls to be updated</param>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // set current code
            if (!this.isEngineLinked)
            {
                // Must precede the updates because `UpdateCoolTBS` and `UpdateCoolTWout` read
                // envelopes for the engine's current code in checking mode.
                unitConfig.CommercialCode = commercial_code;
            }

            // obtain minimum and maximum
            UpdateCoolTBS(ctrls[0]);
            // Only the first two controls are touched: index 0 is cooling air temperature, index 1
            // is cooling water outlet; a list shorter than two throws
            // `ArgumentOutOfRangeException`.
            UpdateCoolTWout(ctrls[1]);                    
        }

        //! Overridden to expand application limits
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            // With an owned engine, the code always matches after this line, so the
            // family-specific branch below is taken.
            if (!this.isEngineLinked)
                this.unitConfig.CommercialCode = commercialCode;

            // When linked and the engine holds another code, the base version is used;
            // `parameters[1]` is read only on this branch as the slice temperature, so it needs at
            // least two values.
            if (this.unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode, parameters[1]);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }
        /// <summary>
        /// This method is used to search for Unit Avaialble based on range and requested version
        /// </summary>
        /// <param name="searchedRegex">a list of tokens for regex search: eg. 'standard-silent'</param>
        /// <returns>
        /// A pair 'UnitCode' 'UnitName+Options' of available units. If no Unit was found an empty list is returned
        /// </returns>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            ///////////////////////////
            // check
            //
            var availableList = new List<Tuple<string, string>>();
            // Filled by `FindUnitRange` below; a null or empty table ends the search with no
            // candidates.
            DataTable unitsTable;
            // Collects the database version tokens for the requested versions.
            List<string> versionList = new List<string>();
            // Zero asked capacity leaves the range at (0, 0).
            Tuple<int, int> capacity_range = new Tuple<int, int>(0, 0);
            Tuple<int, int> heating_capacity_range = new Tuple<int, int>(0, 0);

            // Accepts only heat pump searches: `air_heatpump` must be present, and any chiller,
            // free-cooling or multifunction token rejects the search.
            bool isWrongCategory =
                (searchedKeys.Contains("air_chiller") ||
                 !searchedKeys.Contains("air_heatpump") ||
                 searchedKeys.Contains("air_freecooling") ||
                 searchedKeys.Contains("air_multifunction"));
            if (isWrongCategory)
                return availableList;

            // Standard maps to the "°" version token and low-noise to "L"; both may be requested
            // together.
            bool isStandard = searchedKeys.Contains("version-standard");
            bool isLowNoise = searchedKeys.Contains("version-lownoise-standard");
            if (isStandard)
                versionList.Add("°");
            if (isLowNoise)
                versionList.Add("L");

            // no search keys founded
            if (versionList.Count == 0)
                return availableList;

            // Each raw token is converted in place to its database form before the range query.
            for (int index = 0; index < versionList.Count; index++)
                versionList[index] = BuildDbVersion(versionList[index]);

            // Example: asked 100 with tolerance 10 gives (90, 110); the `int` cast truncates, so
            // 99.9 × 0.9 = 89.91 becomes 89.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacity_range = new Tuple<int, int>(
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))));
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                heating_capacity_range = new Tuple<int, int>(
                    (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0))));

            // Only cooling capacity and the version list constrain the query here.
            unitsTable = FindUnitRange(unitCode, versionList.ToArray(), capacity_range, null, null);
            if (unitsTable == null || unitsTable.Rows.Count == 0)
                return availableList;

            // get a copy of acrual combination
            List<string> actualOptions = unitConfig.GetChosenOptions();

            // checks if it is matching
            bool matchFound = false;

            // For each size row, every `soft_start` option is combined with every `fan_group`
            // option except "M", trying `application` options until one fits.
            foreach (DataRow row in unitsTable.Rows)
            {
                // matching for size
                actualOptions[0] = row["Size"].ToString();
                actualOptions[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                // Every soft-start option is tried; the slot is overwritten for each iteration.
                foreach (string soft_start in unitConfig.GetKeyOptionList("soft_start"))
                {
                    actualOptions[unitConfig.GetKeyIndex("soft_start")] = soft_start;

                    // `matchFound` is reset for each fan option, so each row, soft-start and fan
                    // combination adds at most one entry.
                    foreach (string current_fan_option_name in unitConfig.GetKeyOptionList("fan_group"))
                    {
                        // evasion: not supported by current version
                        if (current_fan_option_name == "M")
                            continue;

                        // reset matching flag
                        matchFound = false;

                        // matching for fan
                        actualOptions[unitConfig.GetKeyIndex("fan_group")] = current_fan_option_name;

                        // matching for Application
                        foreach (string application_name in unitConfig.GetKeyOptionList("application"))
                        {
                            // After a match the remaining applications are skipped, so the list
                            // keeps the first application that passes; the matched one stays in
                            // `actualOptions`.
                            if (!matchFound)
                            {
                                actualOptions[unitConfig.GetKeyIndex("application")] = application_name;

                                // Only configurations the engine accepts reach the envelope test.
                                if (unitConfig.CheckConfiguration(actualOptions))
                                {
                                    // check for envelopes first
                                    var coolingEnvelope = loadEnvelopes(actualOptions[unitConfig.GetKeyIndex("size")],
                                                                        BuildDbVersion(actualOptions[unitConfig.GetKeyIndex("application")],
                                                                                       actualOptions[unitConfig.GetKeyIndex("version")],
                                                                                       actualOptions[unitConfig.GetKeyIndex("fan_group")]),
                                                                        eCalcWhere.Cooling,
                                                                        referenceDS.Results.Cooling.WaterExchanger.OutletTemperature);
                                    // Heating uses a NaN slice, so no cooling split can apply. The
                                    // DCP merge and X split inside `loadEnvelopes` follow the
                                    // engine's current configuration, not `actualOptions`.
                                    var heatingEnvelope = loadEnvelopes(actualOptions[unitConfig.GetKeyIndex("size")],
                                                                        BuildDbVersion(actualOptions[unitConfig.GetKeyIndex("application")],
                                                                                       actualOptions[unitConfig.GetKeyIndex("version")],
                                                                                       actualOptions[unitConfig.GetKeyIndex("fan_group")]),
                                                                        eCalcWhere.Heating,
                                                                        double.NaN);

                                    // A candidate is listed only when both the cooling and heating
                                    // outlet temperatures fall inside the water range of their
                                    // envelopes: X in cooling, Y in heating.
                                    if (coolingEnvelope.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) &&
                                        heatingEnvelope.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                                    {
                                        // we got it!
                                        availableList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", actualOptions.ToArray())));
                                        // Stops further application options for this fan option.
                                        matchFound = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Empty when the category, versions, unit range or every envelope test rejects the
            // search.
            return availableList;
        }

        //! @brief The method checks the availability of the unit with inverter fans for
        //! speed control	
        public override bool hasFanSpeedControl()
        {
            // Speed control is reported only for fan group J, the same option that zeroes weights
            // in `GetUnitData`.
            return this.unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// This method is used to print technical description of the Unit
        /// </summary>
        /// <returns>
        /// A pair key-value of technical description of the Unit
        /// </returns>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            ///////////////////////////
            // check
            //
            if (ke == null || this.unitConfig == null)
                return null;

            // Reads results from `ke`, so it reflects the last `GetUnitData` call. `DCPXon` comes
            // from the last `calcWorkingModes`, and the plumbing key is passed only when plumbing
            // is not "00".
            return zentaVio.Generic.GetTechnicalDocument(language, this.unitConfig, "model", DCPXon, DCPXon, false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity,
                ke.Results.Heating.AirExchanger.DryTemperature,
                ke.Results.Heating.AirExchanger.WetTemperature,
                ke.Results.Heating.WaterExchanger.InletTemperature,
                ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                (unitConfig.IsValue("plumbing", "00") ? null : "plumbing"),
                ke.Results.Cooling.Pumps.Count,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        //! @brief Overridden to treat specific notes
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            // Stays empty when `warningOnly` is false or no dataset is loaded.
            var res = new List<baseElement>();

            // No dataset means no calculation has run yet, so there is nothing to warn about.
            if (this.ke == null)
                return res;

            // Warnings cover the DCP recovery field with glycol application Y or Z, and
            // application X with cooling requested below 4 °C outlet. That is the same threshold
            // where `loadEnvelopes` splits the cooling envelope.
            if (warningOnly)
            {
                // Same heat-recovery D and application Y/Z condition that `GetUnitData` checks
                // against the 35 °C inlet limit.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // check recovery glycol conditions
                    if (this.unitConfig.IsValue("application", "Y") || this.unitConfig.IsValue("application", "Z"))
                        res.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }

                // Check if valve is available
                if (unitConfig.IsValue("application", "X") &&
                    ke.Results.Cooling.ToDo &&
                    (ke.Results.Cooling.WaterExchanger.OutletTemperature < 4))
                    res.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));

                // `DCPXon` holds the value from the last `calcWorkingModes` run; before any run it
                // keeps whatever value it started with.
                if (this.DCPXon)
                    res.Add(new FormattedText(String.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
            }

            return res;
        }

        /// <summary>
        /// Sets the cooling air temperature widget's range and resets an out-of-range value to the
        /// 35 °C default.
        /// </summary>
        void UpdateCoolTBS(control_item tbox)
        {
            //loading default size and offset    
            double defSize_min = COOLING_AIR_MIN;
            // These -10..44 defaults stay in force outside checking mode.
            double defSize_max = COOLING_AIR_MAX;
            // The reset value is not clamped to the envelope range, unlike the water outlet
            // widget.
            double defVal = COOLING_AIR;

            // load current value
            double currVal = Math.Round(tbox.value, 5);

            // comercial code dependend modification
            if (this.selType == eSelectionType.Checking)
            {
                // Air temperature is the Y axis of the cooling envelopes; NaN slice means no X
                // split is applied.
                var envList = loadEnvelopes(eCalcWhere.Cooling, double.NaN);
                // Bounds span all envelopes; an empty list makes LINQ `Min` throw
                // `InvalidOperationException`.
                defSize_min = envList.Min(envelope => envelope.MinY());
                defSize_max = envList.Max(envelope => envelope.MaxY());
            }

            // fail safe assign
            if ((currVal < defSize_min) || (currVal > defSize_max))
                tbox.value = defVal;

            // Bounds are written after the value check, so the check compares against the new
            // range; e.g. 50 against -10..44 resets to 35.
            tbox.minimum_value = defSize_min;
            tbox.maximum_value = defSize_max;
        }

        /// <summary>
        /// Same scheme as `UpdateCoolTBS`, for the cooling water outlet on the envelopes' X axis.
        /// </summary>
        void UpdateCoolTWout(control_item twout)
        {
            // load single sizes
            double defSize_min = COOLING_WATER_OUT_MIN;
            // The 4..18 defaults apply outside checking mode.
            double defSize_max = COOLING_WATER_OUT_MAX;
            // Default is 7 °C before any envelope clamping.
            double defVal = COOLING_WATER_OUT;

            // load current value
            double currVal = Math.Round(twout.value, 5);

            // comercial code dependend modification
            if (this.selType == eSelectionType.Checking)
            {
                // Unsplit envelopes (NaN slice) give the full outlet range for the code.
                var envList = loadEnvelopes(eCalcWhere.Cooling, double.NaN);
                // Water outlet is the X axis of the cooling envelopes.
                defSize_min = envList.Min(envelope => envelope.MinX());
                defSize_max = envList.Max(envelope => envelope.MaxX());

                // Only the upper side is clamped: an envelope max of 6 turns the default 7 into 6.
                if (defVal > defSize_max)
                    defVal = defSize_max;
            }

            // fail safe assign
            if ((currVal < defSize_min) || (currVal > defSize_max))
                twout.value = defVal;

            // Rounding to 5 decimals above keeps tiny float noise, e.g. 18.0000001 with max 18,
            // from resetting the value.
            twout.minimum_value = defSize_min;
            twout.maximum_value = defSize_max;
        }

        //! @brief This method is used to evalutate the dataset
        void calcWorkingModes()
        {
            // define target working points
            var UIcool = new UnitInfo()
            {
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,
                Air_temperature = COOLING_AIR,
                WaterOut_temperature = COOLING_WATER_OUT,
                DT = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX,

                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,

                // polynomial coefficient
                coeff_capacity = loadPolyData(ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(ePolyType.CoolingAbsorbed),

                // application envelopes data
                envelopes = loadEnvelopes(eCalcWhere.Cooling, ke.Results.Cooling.WaterExchanger.OutletTemperature)
            };

            // Heating uses `Kcoefficient2` of the same water exchanger and shares its flow limits
            // with cooling; its envelopes are loaded with a NaN slice.
            var UIheat = new UnitInfo()
            {
                Capacity = ke.GeneralData.Heating.Capacity,
                Power = ke.GeneralData.Heating.Power,
                Current = ke.GeneralData.Heating.Current,
                Air_temperature = HEATING_AIR,
                WaterOut_temperature = HEATING_WATER_OUT,
                DT = HEATING_WATER_DT,
                DT_min = HEATING_WATER_DT_MIN,
                DT_max = HEATING_WATER_DT_MAX,

                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,

                // polynomial coefficient
                coeff_capacity = loadPolyData(ePolyType.HeatingCapacity),
                coeff_power = loadPolyData(ePolyType.HeatingAbsorbed),

                // application envelopes data
                envelopes = loadEnvelopes(eCalcWhere.Heating, double.NaN)
            };

            // Stays empty when recovery is not requested but is still passed to `AirToWater`.
            UnitInfo UIrecovery = new UnitInfo();

            if (ke.Results.Recovery.ToDo)
            {
                // Recovery targets a fixed 50 °C outlet, takes ΔT limits from the recovery
                // constants, and has no envelopes.
                UIrecovery = new UnitInfo()
                {
                    Capacity = ke.GeneralData.Recovery.Capacity,
                    WaterOut_temperature = 50,
                    DT = RECOVERY_WATER_DT,
                    DT_min = RECOVERY_WATER_DT_MIN,
                    DT_max = RECOVERY_WATER_DT_MAX,

                    Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient,
                    Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow,
                    Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow,

                    // polynomial coefficient
                    coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity),

                    // no envelopes data
                };
            }

            // calc sum + part loads + recovery
            var myConvertible = new AirToWater(UIcool, null, UIheat, UIrecovery, nominalVolt, unitVolt, ke.CalculationRule);
            // The error-handling flag is passed through unchanged to the evaluator.
            myConvertible.SkipStatusOnErrors = this.SkipStatusOnErrors;
            // `Run` writes its results into `ke`, the same dataset that `GetUnitData` hands back.
            myConvertible.Run(ke);
            // Stored for `GetNotes` and `TechnicalDocument`, which read it after the calculation.
            this.DCPXon = myConvertible.IsDCPactive;

            // Merged into `ke.Messages` so that `GetUnitData`'s `HasErrors` check sees calculation
            // errors.
            ke.Messages.AddRange(myConvertible.Messages);
        }

        /// <summary>
        /// Returns the polynomial coefficients for one curve type, looked up by unit code, size,
        /// model and version keys at a condensing-side air temperature.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            // extract what you need to evaluate the coefficients
            var myMicroCommand = PolynomialSearchKeys(OperatingMode.Cooling, this.unitConfig.CommercialCode);
            // Cooling capacity, cooling power and partial recovery use the cooling dry-bulb air
            // temperature; heating uses the heating one; any other type gets NaN.
            double condT;
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.PartialRecoveryCapacity:
                    condT = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    condT = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                default:
                    condT = double.NaN;
                    break;
            }
            // Evaluate the coefficient B
            return zentaVio.Generic.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size"), myMicroCommand.Item1, myMicroCommand.Item2, unitType, 0, condT);
        }

        // keeped for compatibility
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode, double sliceTemp)
        {
            // Version key combines application, version and fan group from the engine's current
            // code, matching the candidate search's key layout.
            return loadEnvelopes(this.unitConfig.GetKey("size"),
                                 BuildDbVersion(this.unitConfig.GetKey("application"),
                                                this.unitConfig.GetKey("version"),
                                                this.unitConfig.GetKey("fan_group")),
                                 operationMode,
                                 sliceTemp);
        }

        /// <summary>
        /// Loads envelopes for an explicit size and version, then adjusts them to the engine's
        /// current heat-recovery and application options.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode, double sliceTemp)
        {
            // Returns the envelopes stored for this unit code, size, version key and operating
            // mode.
            var res = zentaVio.Generic.LoadEnvelopes(this.unitCode, unitSize, unitVersion, operationMode);

            // merge DCP limits into the standard envelope
            if (this.unitConfig.IsValue("heat_recovery", "D"))
            {
                // Only the first envelope tagged "dcp" and the first standard envelope are used;
                // if either is missing, the list stays as loaded.
                var dcpEnvelope = res.Find(env => env.Tag == "dcp");
                var standardEnvelope = res.Find(env => env.Type == EnvelopeType.Standard);
                if (standardEnvelope != null && dcpEnvelope != null)
                {
                    standardEnvelope.MergeWith(dcpEnvelope);
                    // Removing the merged DCP envelope leaves its limits only inside the standard
                    // envelope, so callers never see it twice.
                    res.Remove(dcpEnvelope);
                }
            }

            // cooling limits
            if (operationMode == eCalcWhere.Cooling &&
                this.unitConfig.IsValue("application", "X") &&
                (sliceTemp < 4))
                res.ForEach(env => env.SplitFromXvalue(4, (int)OperatingMode.Cooling));

            // Application X in cooling with a slice below 4 splits every envelope at X = 4, e.g.
            // slice 3 splits and slice 5 does not; NaN never splits because NaN < 4 is false.
            return res;
        }

        /// <summary>
        /// Plumbing "00" returns at once, so pump lists and electrical values keep their loaded
        /// state and no missed-match message is added.
        /// </summary>
        private void loadPlumbingData()
        {
            // reset data
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            // Pumps are chosen for the configured plumbing at the unit voltage set in
            // `GetUnitData`, which must run first.
            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), plumbing: unitConfig.GetKey("plumbing"), unitVoltage: this.unitVolt);
            // A deep copy keeps heating pump edits from changing the cooling pump list.
            ke.Results.Heating.Pumps = ObjectExtensions.DeepCopy(ke.Results.Cooling.Pumps);

            // Each pump's maximum current is added only to FLA/LRA values already above zero: FLA
            // 100 with two 3 A pumps becomes 106, while 0 stays 0. If no pumps were found, a
            // non-clearable `PumpMissedMatch` message follows.
            foreach (var myPump in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += myPump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += myPump.MaximumInputCurrent;
            }

            // checks for missed match
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }
    }
}
