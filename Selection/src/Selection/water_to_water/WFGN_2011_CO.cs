/*
 * Selects and calculates one water-to-water unit that both cools and heats, with optional heat
 * recovery, for a given commercial code. Init binds a ConfigEngine, and Setup loads the default
 * temperature windows. GetUnitData then builds the datasheet `DS` from the database, caches it
 * under the commercial code, and runs calcWorkingModes. That method feeds the exchanger settings,
 * polynomials and envelopes into a WaterToWater model, then reclassifies flow messages and adds
 * part-load and IPLV results. The other overrides reuse the same engine state and `DS` for
 * envelopes, option windows, unit searches, length checks and the technical document.
 */
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using valnoLio;
using PageDocument;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using static zentaVio.Generic;

namespace Selection.water_to_water {
    /// <summary>
    /// Every public entry point assumes Init has run first, because they all read unitConfig,
    /// unitCode and the limits set by Setup.
    /// </summary>
    class WFGN_2011_CO : _Base {
        /// <summary>
        /// Commercial code of the last datasheet that was fully loaded. GetUnitData compares
        /// against it to skip the database rebuild. It is empty until a rebuild finishes.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Unit supply voltage picked from the power_supply option in GetUnitData and passed to
        /// WaterToWater together with nominalVolt.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Reference voltage for the model, set to 400 on every datasheet rebuild.
        /// </summary>
        private int nominalVolt;

        /// <summary>
        /// Decides whether UpdateRecoveryTwout narrows the recovery window from the cooling
        /// envelopes; only Checking does that.
        /// </summary>
        private eSelectionType selType;

        /// <summary>
        /// Builds a private engine, so isEngineLinked is false and later calls may overwrite its
        /// commercial code. BindToMatches is true only for Checking selections.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code) {
            // The ".UE" suffix is stripped for database lookups, while the engine is still built
            // from the full unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Shares an existing engine. isEngineLinked true means no method in this class ever
        /// assigns CommercialCode to it; selType is inferred back from BindToMatches.
        /// </summary>
        public override void Init(ConfigEngine engine) {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Verification;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Resets part-load state and defines the default, minimum and maximum outlet temperatures
        /// and thermal steps used by calcWorkingModes, UpdateRecoveryTwout and the part-load calls.
        /// </summary>
        private void Setup() {
            // A new partLoad object is created on each Init, so part-load state never carries over
            // between engines.
            part_load = new Aldenex.ChillerSelector.partLoad();

            // COOLING
            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 55;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 2;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;
            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = 16;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 15;
            COOLING_USR_WATER_DT = 5;
            // HEATING
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3;
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5;
            // RECOVERY
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 50;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // These flags describe the unit to the selector: water condensed, cooling and heating,
            // not gas reversible.
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Returns false on a code parse error, a failed LoadValues, or a pump mismatch on the
        /// cached path. Otherwise it returns true only when DS carries no error messages. unitDS is
        /// replaced by DS at the end in both paths.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true) {
            // STEP 01 -------------------------------------------------
            if (oldComCode == unitDS.CommercialCode) {
                // A shared engine is assumed to already hold the right code, so only a private
                // engine gets it assigned.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                // Cached path: the datasheet for this code is already loaded, so only calculation
                // data is taken from unitDS into DS. The full database load is skipped.
                if (CalculateToo) {
                    // if commercial code is the same grab calculation data only
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);

                    // but if required pumps do not match, we must rebuild the datasheet
                    if (DS.Messages.Count > 0) {
                        // The messages set by the pump check are handed back to the caller, and no
                        // calculation runs.
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            } else {
                // STEP 02 -------------------------------------------------
                DS = unitDS;
                // Cleared before rebuilding so that any early return below (parse error or
                // LoadValues failure) forces a full rebuild on the next call with the same code.
                oldComCode = string.Empty;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;

                // Reading the size key parses the code; a ParsingCodeError reported by the engine
                // aborts the rebuild.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // The voltage map uses power_supply "2" or "4" for 230, "5" or "9" for 500, and
                // any other value for 400. For example, "5" gives unitVolt 500 against nominalVolt
                // 400.
                nominalVolt = 400;
                switch (unitConfig.GetKey("power_supply")) {
                    case "2":
                    case "4":
                        unitVolt = 230;
                        break;
                    case "5":
                    case "9":
                        unitVolt = 500;
                        break;
                    default:
                        unitVolt = 400;
                        break;
                }

                // STEP 03 -------------------------------------------------
                if (!DS.LoadValues(
                                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),     // cooling capacitance/power
                                    unitConfig.GetKey("version"),                                                       // deadbands
                                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("application")),     // operating limits

                                    unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("heat_recovery")),     // inner exchanger
                                    unitConfig.GetKey("heat_recovery"),                                                                                                         // inner exchanger (recovery)

                                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("application"), unitConfig.GetKey("refrigerant")),       // circuit
                                    unitConfig.GetKey("power_supply"),                                                                                              // compressors

                                    BuildDbVersion(unitConfig.GetKey("setup"), unitConfig.GetKey("refrigerant")),       // refrigerant

                                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("setup"), unitConfig.GetKey("heat_recovery")),     // internal devices (pumps/tanks included)
                                    string.Empty                                                                                                       // dimensions
                                    )
                   ) return false;

                // LoadValues above reads each datasheet section with a key built by BuildDbVersion
                // from the chosen options, and the inner-exchanger key is empty when heat_recovery
                // is "°". For any other heat_recovery value, the outer connections are blanked and
                // Dimensions is replaced by a fresh object before the drawing name is set on it.
                if (!unitConfig.IsValue("heat_recovery", "°")) {
                    DS.GeneralData.OuterExchanger.ConnectionsIn = string.Empty;
                    DS.GeneralData.OuterExchanger.ConnectionsOut = string.Empty;
                    DS.GeneralData.Dimensions = new Aldenex.ChillerSelector.Calculator.Dimensions();
                }

                // Dimensions drawing name
                if ((DS.UnitSize.EndsWith("1"))) {
                    // Sizes ending in "1" or "2" use the small drawing and all others use the big
                    // one. "_SP" is appended when the technical space is not empty, so a size
                    // ending in "2" with a technical space gives "WF_Small_SP.jpg".
                    DS.GeneralData.Dimensions.DrawingName = $"WF_Small{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                else if ((DS.UnitSize.EndsWith("2"))) {
                    DS.GeneralData.Dimensions.DrawingName = $"WF_Small{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                else {
                    DS.GeneralData.Dimensions.DrawingName = $"WF_Big{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }

                // STEP 04 -------------------------------------------------
                if (!DS.EnergyData.IsEmpty()) {
                    // Energy records whose MODENE is "F" are switched to variable flow on both
                    // source and plant, with fixed patterns. The same rule is applied to the main
                    // record and to each extra.
                    if (DS.EnergyData.MODENE == "F") {
                        DS.EnergyData.SourceVariableFlow = true;
                        DS.EnergyData.SourceFlowPattern = "VW";
                        DS.EnergyData.PlantVariableFlow = true;
                        DS.EnergyData.PlantFlowPattern = "VWVO";
                    }

                    foreach (var extra in DS.EnergyData.Extras) {
                        if (extra.MODENE == "F") {
                            extra.SourceVariableFlow = true;
                            extra.SourceFlowPattern = "VW";
                            extra.PlantVariableFlow = true;
                            extra.PlantFlowPattern = "VWVO";
                        }
                    }
                }
                // Stored only after the whole rebuild succeeded, which enables the cached path
                // next time.
                oldComCode = unitDS.CommercialCode;
            }

            // STEP 05 -------------------------------------------------
            if (CalculateToo) calcWorkingModes();

            // STEP 06 -------------------------------------------------
            unitDS = DS;

            // Warnings do not fail the call; only messages that HasErrors counts make it return
            // false.
            return !DS.Messages.HasErrors();
        }


        /**
        * for plotting the unit coefficents, we must correctly load the right polynomial must found in database
        * in addition a further 'kind' parameter is built throughout the chosen options
        */

        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode) {
            // Without Init there is nothing to search with, so an empty pair is returned.
            if (unitCode == null || unitConfig == null) {
                return Tuple.Create(string.Empty, string.Empty);
            }

            // A private engine is re-pointed to the requested code first. If that code fails to
            // parse, an empty pair is returned instead of keys for the previous code.
            if (!isEngineLinked) {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            // The first key is the engine's model option and the second is always empty. The mode
            // argument does not change the result.
            string kind = unitConfig.GetKey("model");
            string caseVersion = string.Empty;

            return Tuple.Create(kind, caseVersion);
        }

        /**
        * Having changed the version, a new LWT out window could be displayed
        */
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls) {
            // ctrls[0] is used as the recovery inlet box and ctrls[1] as the outlet box, so the
            // list must hold at least two items in that order.
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            UpdateRecoveryTwout(ctrls[0], ctrls[1]);
        }

        /**
        * Overrides the base behavior: can get a envelopes for the current ConfigEngine BUT use a different commercial code. To do this we must check
        * that the config matches the passed commercial code, if so do the default, otherwise rebuild the searched list
        */
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters) {
            // For a private engine the code is assigned here, so the comparison below always holds
            // and the local envelopes are returned. A shared engine only takes the local path when
            // it already holds the same code.
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode) { return loadEnvelopes(mode); }

            // Any extra parameters are not forwarded to the base call.
            return base.GetEnvelopes(commercialCode, mode);
        }

        /**
        * returns a list of tuples with:
        * [item 1] commercial code of the characterizing unit
        * [item 2] unit size/voltage/EEV/pump by combining user prefereces 
        */
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sWWchiller referenceDS) {
            // Each tuple holds unitConfig.UnitCode and the unit name followed by all chosen option
            // values concatenated. A row can yield one tuple per hermetic value.
            List<Tuple<string, string>> data = new List<Tuple<string, string>>();
            DataTable table;
            List<string> hermetics = new List<string>();
            List<string> versions = new List<string>();
            Tuple<int, int> cooling_limit = new Tuple<int, int>(0, 0);
            Tuple<int, int> heating_limit = new Tuple<int, int>(0, 0);

            // Nothing is searched unless the caller asked for "water_chiller".
            if (!searchedKeys.Contains("water_chiller")) return data;

            // can remove this item only when MULTI PURPOSE is used
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-lownoise-standard")) versions.Add("°");
            // Keys map to options as follows: any standard key adds version "°", any
            // high-efficiency key adds "A", non-low-noise keys add setup "°", and low-noise keys
            // add setup "L". With no version key the hermetics list stays empty and no tuple is
            // produced.
            if (searchedKeys.Contains("version-highefficiency") || searchedKeys.Contains("version-lownoise-highefficiency")) versions.Add("A");
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency")) hermetics.Add("°");
            if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency")) hermetics.Add("L");

            // The capacity window is the asked value ± tolerance percent, truncated to int. For
            // example, 120 asked with 25% tolerance gives (90, 150). With no asked capacity the
            // window stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) cooling_limit = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0f - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0f)), (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0f + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0f)));
            if (referenceDS.Results.Heating.Capacity_Asked > 0) heating_limit = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1.0f - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0f)), (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0f + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0f)));
            table = FindUnitRange(unitCode, versions.ToArray(), cooling_limit, heating_limit);

            // An empty or missing range table ends the search with an empty list.
            if (table == null || table.Rows.Count == 0) return data;
            // configSettings is one list that is edited in place for every row, hermetic and
            // application. Values set in earlier iterations stay until they are overwritten.
            List<string> configSettings = unitConfig.GetChosenOptions();

            List<Aldenex.ChillerSelector.Calculator.Envelope> cool_envelope, heat_envelope;
            bool applicationFound;
            foreach (DataRow row in table.Rows) {
                // Index 0 is written with the row size, and the size key is later read back by
                // index, so both are expected to point to the same slot.
                configSettings[0] = row["Size"].ToString();

                // filters version value [backup]
                configSettings[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                // filters hermetic value
                foreach (string h in hermetics) {
                    configSettings[unitConfig.GetKeyIndex("setup")] = h;

                    // Reset per hermetic value, so each size/version/setup combination contributes
                    // at most its first matching application.
                    applicationFound = false;

                    // filters application level
                    foreach (string a in unitConfig.GetKeyOptionList("application")) {
                        if (!applicationFound) {
                            // Applications are tried in the engine's option order, and later ones
                            // are skipped once one matches.
                            configSettings[unitConfig.GetKeyIndex("application")] = a;

                            // The combination must be a valid configuration before its envelopes
                            // are loaded. The envelopes are keyed by size and by version combined
                            // with application.
                            if (unitConfig.CheckConfiguration(configSettings)) {
                                cool_envelope = loadEnvelopes(configSettings[unitConfig.GetKeyIndex("size")], BuildDbVersion(configSettings[unitConfig.GetKeyIndex("version")], configSettings[unitConfig.GetKeyIndex("application")]), eCalcWhere.Cooling);
                                heat_envelope = loadEnvelopes(configSettings[unitConfig.GetKeyIndex("size")], BuildDbVersion(configSettings[unitConfig.GetKeyIndex("version")], configSettings[unitConfig.GetKeyIndex("application")]), eCalcWhere.Heating);

                                // The reference cooling user outlet temperature must lie within
                                // the cooling envelope's X range. The reference heating geo outlet
                                // temperature must lie within the heating envelope's Y range.
                                if (cool_envelope.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) &&
                                    heat_envelope.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature)) {
                                    data.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", configSettings.ToArray())));
                                    applicationFound = true;
                                }
                            }
                        }
                    }
                }
            }

            return data;
        }

        /**
        * Find se se l'unità supera la lunghezza massima
        */
        public override bool IsTooLong(int maxLength) {
            // A length of 0 is treated as unknown and never counts as too long.
            var unitLength = DS.GeneralData.Dimensions.C;
            if (unitLength == 0) return false;

            // maxLength is scaled by 1000 in metric and by 304.8 otherwise before the comparison.
            // For example, 3 gives a limit of 3000 or 914.4.
            if (MySession.Current.AppSystem.IsMetricLength()) {
                return unitLength > (maxLength * 1000);
            } else {
                return unitLength > (maxLength * 304.8);
            }
        }

        /**
         * Buils this machine ht PDF component
         */
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null) {
            // Returns null when no datasheet has been built yet.
            if (DS == null || unitConfig == null) return null;

            // Cooling is passed as capacity, geo in/out and user in/out. Heating is passed as
            // capacity, user in/out and geo in/out. Circuit and compressor counts and both
            // connection strings follow, and the remaining arguments are fixed null and zero
            // values.
            return GetTechnicalDocument(language, unitConfig, "model", false,
                DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.Results.Heating.Capacity, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                null, 0, 0, 0.0, 0, 0.0, null, 0, 0, 0.0, 0, 0.0, mSystem_converter
            );
        }

        /**
         * Recovery range of LWT-out depends on user's choices for evaporator, condenser, power mode  
         */
        private void UpdateRecoveryTwout(Aldenex.ChillerSelector.Calculator.control_item tbox_win, Aldenex.ChillerSelector.Calculator.control_item tbox_wout) {
            // The window starts from the Setup defaults of 40..50 with a nominal of 45.
            double recovery_lower = RECOVERY_WATER_OUT_MIN;
            double recovery_upper = RECOVERY_WATER_OUT_MAX;
            double recovery_nominal = RECOVERY_WATER_OUT;
            // The outlet value is rounded to 5 decimals, so float noise at a bound does not
            // trigger a reset.
            double value = Math.Round(tbox_wout.value, 5);

            // Only Checking selections with heat_recovery "T" take the window from the extremes of
            // the cooling envelopes' Y values. The nominal is capped at the new upper bound; the
            // lower bound is not applied to it.
            if (selType == eSelectionType.Checking && unitConfig.IsValue("heat_recovery", "T")) {
                var coolingEnvelopes = loadEnvelopes(eCalcWhere.Cooling);
                recovery_lower = coolingEnvelopes.Min(envelope => envelope.MinY());
                recovery_upper = coolingEnvelopes.Max(envelope => envelope.MaxY());

                if (recovery_nominal > recovery_upper) recovery_nominal = recovery_upper;
            }

            // An out-of-range outlet is reset to the nominal and the inlet follows, keeping the
            // same step. For example, out 55 and in 50 give a step of 5, so out becomes 45 and in
            // becomes 40.
            if (value < recovery_lower || value > recovery_upper) {
                var deltha = Math.Round(tbox_wout.value - tbox_win.value, 2);
                tbox_wout.value = recovery_nominal;
                tbox_win.value = recovery_nominal - deltha;
            }

            tbox_wout.minimum_value = recovery_lower;
            tbox_wout.maximum_value = recovery_upper;

            // The inlet may not exceed the outlet maximum minus the smallest recovery step, for
            // example 50 - 3 = 47.
            tbox_win.maximum_value = recovery_upper - RECOVERY_WATER_DT_MIN;
        }


        /// <summary>
        /// Must run after DS is loaded, because it reads exchanger coefficients, flow limits and
        /// results from DS, and then writes results and messages back into DS.
        /// </summary>
        private void calcWorkingModes() {
            // UNIT BODY - con gli ingressi vengono fatti i calcoli
            WaterToWater unit;

            // COOLING
            WaterToWater.UnitInfo cooling_info = new WaterToWater.UnitInfo();
            // These stay default-constructed when heating or recovery is not requested, and are
            // passed to the model in that state.
            WaterToWater.UnitInfo heating_info = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo recovery_info = new WaterToWater.UnitInfo();

            // Cooling geo and user settings come from the Setup constants, and coefficients and
            // flow limits come from the datasheet.
            cooling_info.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            cooling_info.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            cooling_info.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            cooling_info.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            cooling_info.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cooling_info.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cooling_info.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            cooling_info.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cooling_info.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cooling_info.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cooling_info.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            cooling_info.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cooling_info.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cooling_info.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // The polynomials are chosen by outlet temperature computed from the current DS
            // results, so the results must already hold the temperatures the user asked for.
            cooling_info.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling_info.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            cooling_info.Capacity = DS.GeneralData.Cooling.Capacity;
            cooling_info.Power = DS.GeneralData.Cooling.Power;
            cooling_info.Current = DS.GeneralData.Cooling.Current;

            cooling_info.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            if (DS.Results.Heating.ToDo) {
                // Heating starts as a copy of the cooling settings, so it uses the cooling
                // setpoints, thermal steps and flow limits. Only its polynomials and envelopes are
                // replaced.
                heating_info = cooling_info.DeepCopy();
                heating_info.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
                heating_info.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);

                heating_info.envelopes = loadEnvelopes(eCalcWhere.Heating);
            }

            // RECOVERY
            if (DS.Results.Recovery.ToDo) {
                // heat_recovery "D" uses the partial recovery polynomial and sets Power to -1. Any
                // other value uses the total recovery polynomial and leaves Power unchanged.
                if (unitConfig.IsValue("heat_recovery", "D")) {// partial recovery
                    recovery_info.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    recovery_info.Power = -1;
                }
                else {
                    recovery_info.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                }

                // Recovery only sets the inner exchanger, with the recovery window from Setup and
                // the flow limits of the recovery exchanger.
                recovery_info.Capacity = DS.GeneralData.Recovery.Capacity;

                recovery_info.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery_info.inner_exchanger.DT = RECOVERY_WATER_DT;
                recovery_info.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recovery_info.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recovery_info.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery_info.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery_info.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The second and fifth model slots are passed as null; the voltage pair comes from
            // GetUnitData.
            unit = new WaterToWater(cooling_info, null, heating_info, recovery_info, null, nominalVolt, unitVolt, DS.CalculationRule);
            unit.IsWaterReversible = true;
            unit.GasType = DS.GeneralData.CoolingCircuit.GasType;
            unit.EvaporatorType = DS.GeneralData.InnerExchanger.Type;
            unit.SkipStatusOnErrors = SkipStatusOnErrors;

            // Run fills the results in DS; its own messages are appended to DS afterwards.
            unit.Run(DS);

            DS.Messages.AddRange(unit.Messages);

            // A flow limit message is turned into a warning only when the limit is a number, the
            // thermal step of that exchanger is between 3 and 10 inclusive, and the flow is really
            // beyond the limit.
            if (DS.Messages.Count() > 0) {
                // IMPORTANT
                // if a warning is detected, it is necessary to check whether or not the flow limit exceedance has created
                foreach (var msg in DS.Messages.ToList()) {
                    // The four checks compare the condenser messages with the geo exchanger and
                    // the evaporator messages with the inner exchanger.
                    if (DS.Results.Cooling.ToDo && msg.where == eCalcWhere.Cooling) {
                        if (msg.message == eCalcMessages.MinWaterFlow_Condenser && !double.IsNaN(DS.GeneralData.OuterExchanger.MinimumFlow) && DS.Results.Cooling.OuterExchanger.ThermalStep >= 3.0 && DS.Results.Cooling.OuterExchanger.ThermalStep <= 10 && DS.Results.Cooling.OuterExchanger.Flow < DS.GeneralData.OuterExchanger.MinimumFlow) {
                            // The message is found again in DS.Messages, so it is the list's own
                            // entry that gets marked.
                            DS.Messages.Find(m => m == msg).IsWarning = true;
                        }

                        if (msg.message == eCalcMessages.MaxWaterFlow_Condenser && !double.IsNaN(DS.GeneralData.OuterExchanger.MaximumFlow) && DS.Results.Cooling.OuterExchanger.ThermalStep >= 3.0 && DS.Results.Cooling.OuterExchanger.ThermalStep <= 10 && DS.Results.Cooling.OuterExchanger.Flow > DS.GeneralData.OuterExchanger.MaximumFlow) {
                            DS.Messages.Find(m => m == msg).IsWarning = true;
                        }

                        if (msg.message == eCalcMessages.MinWaterFlow_Evaporator && !double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow) && DS.Results.Cooling.InnerExchanger.ThermalStep >= 3.0 && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10 && DS.Results.Cooling.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow) {
                            DS.Messages.Find(m => m == msg).IsWarning = true;
                        }

                        if (msg.message == eCalcMessages.MaxWaterFlow_Evaporator && !double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow) && DS.Results.Cooling.InnerExchanger.ThermalStep >= 3.0 && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10 && DS.Results.Cooling.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow) {
                            DS.Messages.Find(m => m == msg).IsWarning = true;
                        }

                        // The mode's status is true only if no non-warning message remains for
                        // that mode. It is recomputed only when that mode has at least one
                        // message; otherwise the status set by Run stands.
                        DS.Results.Cooling.Status = DS.Messages.Where(m => m.where == eCalcWhere.Cooling && !m.IsWarning).Count() == 0;
                    }

                    if (DS.Results.Heating.ToDo && msg.where == eCalcWhere.Heating) {
                        if (msg.message == eCalcMessages.MinWaterFlow_Condenser && !double.IsNaN(DS.GeneralData.OuterExchanger.MinimumFlow) && DS.Results.Heating.OuterExchanger.ThermalStep >= 3.0 && DS.Results.Heating.OuterExchanger.ThermalStep <= 10 && DS.Results.Heating.OuterExchanger.Flow < DS.GeneralData.OuterExchanger.MinimumFlow) {
                            DS.Messages.Find(m => m == msg).IsWarning = true;
                        }

                        if (msg.message == eCalcMessages.MaxWaterFlow_Condenser && !double.IsNaN(DS.GeneralData.OuterExchanger.MaximumFlow) && DS.Results.Heating.OuterExchanger.ThermalStep >= 3.0 && DS.Results.Heating.OuterExchanger.ThermalStep <= 10 && DS.Results.Heating.OuterExchanger.Flow > DS.GeneralData.OuterExchanger.MaximumFlow) {
                            DS.Messages.Find(m => m == msg).IsWarning = true;
                        }

                        if (msg.message == eCalcMessages.MinWaterFlow_Evaporator && !double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow) && DS.Results.Heating.InnerExchanger.ThermalStep >= 3.0 && DS.Results.Heating.InnerExchanger.ThermalStep <= 10 && DS.Results.Heating.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow) {
                            DS.Messages.Find(m => m == msg).IsWarning = true;
                        }

                        if (msg.message == eCalcMessages.MaxWaterFlow_Evaporator && !double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow) && DS.Results.Heating.InnerExchanger.ThermalStep >= 3.0 && DS.Results.Heating.InnerExchanger.ThermalStep <= 10 && DS.Results.Heating.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow) {
                            DS.Messages.Find(m => m == msg).IsWarning = true;
                        }

                        // This applies the same rule to heating: status is true only when every
                        // heating message has become a warning.
                        DS.Results.Heating.Status = DS.Messages.Where(m => m.where == eCalcWhere.Heating && !m.IsWarning).Count() == 0;
                    }
                }
            }

            // Nominal calculation stops here, before any energy, part-load or IPLV work.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Nominal) return;

            /* At this point begins the calculation of seasonal efficiencies. 
             * In order to do this, we beed to include the unit polynomial and the part load matrix */
            Tuple<string, string> kind = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // Energy analysis runs only for a mode whose status is true and whose size/kind has
            // part-load data.
            if (DS.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), kind.Item1, kind.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling)) {
                unit.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, kind.Item1, kind.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, 1, true);
            }

            if (DS.Results.Heating.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), kind.Item1, kind.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating)) {
                unit.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, kind.Item1, kind.Item2, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, 1, true);
            }

            // Entry 0 of the part-load table is filled with the full-load operating point from the
            // results before part_load.Calculate uses the table.
            if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status) {
                DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;
                DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

                bool isLowTempCond;
                // isLowTempCond comes back from the calculation and, when true, adds a
                // low-temperature condenser message for the mode.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), kind.Item1, kind.Item2, DS.Results.Cooling.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out isLowTempCond,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion, 1, null, null, true, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, DS.CalculationRule);

                // When entry 0 is the 100% load point, its capacity, power and EER are set from
                // the full-load results, replacing what Calculate wrote.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100) {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                if (isLowTempCond) DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.PartLoadLowTemperature_Condenser });
            }

            if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status) {
                DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;
                DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;

                bool isLowTempCond;
                // Heating part load is given the cooling capacity and power from GeneralData, the
                // heating steps, and the minimum heating user outlet temperature.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), kind.Item1, kind.Item2, DS.Results.Heating.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN, out isLowTempCond,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion, 1, null, null, true, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, DS.CalculationRule);

                if (DS.Results.Heating.PartLoadData[0].Load == 100) {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                if (isLowTempCond) DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.PartLoadLowTemperature_Condenser });
            }

            // IPLV is computed on every non-nominal run, whatever the cooling status, using the
            // nominal cooling data and copies of both pump sets.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), kind.Item1, kind.Item2, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                DS.GeneralData.CoolingCircuit.ThermalDispersion, DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), true, AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Returns the polynomial coefficients for one curve. The outlet temperature used for the
        /// lookup is derived from the matching exchanger results in DS and its default step.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType) {
            double outletWater;
            // The lookup keys are always requested for cooling, which PolynomialSearchKeys does
            // not distinguish anyway.
            Tuple<string, string> kind = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType) {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    outletWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;
                case ePolyType.HeatingCapacity:
                    // Heating curves are loaded as the cooling capacity type, and the heating geo
                    // temperatures and step are used. Only the temperature passed to
                    // LoadPolynomial differs from cooling.
                    unitType = ePolyType.CoolingCapacity;
                    outletWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                case ePolyType.HeatingAbsorbed:
                    unitType = ePolyType.CoolingAbsorbed;
                    outletWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                case ePolyType.PartialRecoveryCapacity:
                case ePolyType.TotalRecoveryCapacity:
                    // Recovery curves use the recovery exchanger temperatures, the recovery step
                    // and heating mode.
                    outletWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Recovery.InnerExchanger.InletTemperature, DS.Results.Recovery.InnerExchanger.OutletTemperature, RECOVERY_WATER_DT, DS.Results.Recovery.InnerExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                default:
                    // An unknown type reaches LoadPolynomial with a NaN temperature.
                    outletWater = double.NaN;
                    break;
            }

            // Size comes from the current engine, so the polynomial matches the configured size
            // regardless of DS.UnitSize.
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), kind.Item1, kind.Item2, unitType, temperature: outletWater);
        }

        // loads the evelope with the engineEx settings
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode) {
            // Uses the engine's current size, version and application. GetAvailableUnits calls the
            // overload below instead with trial values.
            return loadEnvelopes(unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("application")), operationMode);
        }

        // loads the evelope with choosen version
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode) {
            // The fourth argument is always eCalcWhere.Cooling; only the last argument follows
            // operationMode. The "version" passed in is the combined version/application key.
            return LoadEnvelopes(unitCode, unitSize, unitVersion, eCalcWhere.Cooling, operationMode);
        }
    }
}
