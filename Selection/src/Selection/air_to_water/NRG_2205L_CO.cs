/*
 * Configures and calculates one air-to-water chiller range for a selection tool. Init either
 * creates a ConfigEngine from a commercial code or adopts a caller's engine, and Setup fixes the
 * default cooling and recovery temperature ranges. GetUnitData parses the code and loads database
 * values into the working dataset ke. It then picks the drawing, pumps and energy extras, and
 * calcWorkingModes feeds polynomials and envelopes into the AirToWater calculator and then into
 * part-load and IPLV. The other overrides answer UI and document requests from the same unitConfig
 * and ke state. When the engine is not linked, several methods first write the passed commercial
 * code into unitConfig, so call order decides which configuration later key reads see.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.AirToWater;
using static Aldenex.ChillerSelector.Calculator;
using Newtonsoft.Json.Linq;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using static zentaVio.Generic;
using valnoLio;

namespace Selection.air_to_water
{
    class NRG_2205L_CO : _Base
    {
        /// <summary>
        /// Both voltages are reset to 400 each time a new commercial code is loaded. They are
        /// passed to the pump lookup and to the AirToWater calculator.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;

        /// <summary>
        /// Only Checking makes UpdateCoolTBS and UpdateCoolTWout take their bounds from the unit's
        /// cooling envelopes instead of the fixed defaults.
        /// </summary>
        private eSelectionType selType;

        /// <summary>
        /// Holds the last commercial code whose data was fully loaded into ke, so repeated calls
        /// with the same code skip the database load. It is reset to empty whenever parsing or
        /// loading fails, so the next call retries.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set by loadPlumbingData and added to the running pump count in TechnicalDocument.
        /// </summary>
        private int standby_pumps;

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is stripped only for unitCode, which is used in database lookups.
            // The engine still receives the full unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // Checking maps to BindToMatches true. The engine-based Init overload reads the same
            // flag back to rebuild selType.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            // Not linked means this object owns the engine and pushes each incoming commercial
            // code into it before reading keys.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Editing;

            unitConfig = engine;

            // A linked engine keeps whatever commercial code the caller set. Methods below then
            // skip their CommercialCode assignment.
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // A fresh part-load calculator per Init, later used by calcWorkingModes for part-load
            // points and IPLV.
            part_load = new partLoad();

            // The defaults act both as UI bounds and as the rating point. With 35 air, 7 outlet
            // and a DT of 5, GetUnitData sets the reference inlet to 12.
            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 49.0;
            COOLING_AIR = 35.0;
            COOLING_WATER_OUT_MIN = -10.0;
            COOLING_WATER_OUT_MAX = 20.0;
            COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.0;

            RECOVERY_WATER_OUT_MIN = 35.0;
            RECOVERY_WATER_OUT_MAX = 65.0;
            RECOVERY_WATER_OUT = 45.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 7.0;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Reloads from the database only when the commercial code changed. Otherwise it reuses the
        /// cached ke, then optionally runs the calculation and returns ke through unitDS.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as last time: only the working data is refreshed through
            // ClearAndCopyDataButKeepingPumps, so the pump list loaded earlier is not looked up
            // again. Any messages from that step go back on unitDS and end the call with false.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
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
                // Avoid unuseful (and computational intensive) calculation from olds unit reference
                ke = unitDS;
                // The cache is set before loading, so each failure branch below must clear it
                // again.
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                ke.UnitSize = unitConfig.GetKey("size");

                // Parse errors from assigning the commercial code are reported through
                // unitConfig.Message. On error the cache is cleared and ke keeps only what was
                // copied from unitDS.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Nominal and actual voltage are equal here, so the calculator sees no voltage
                // deviation.
                unitVolt = 400;
                nominalVolt = 400;

                // LoadValues receives ten keys, mostly the version alone or combined with
                // fan_group or plumbing through BuildDbVersion. When heat_recovery is "°", the
                // fourth key is empty. A false result clears the cache and aborts.
                if (!ke.LoadValues(
                    unitConfig.GetKey("version"),
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.GetKey("version")))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;

                // Inlet is outlet plus DT, e.g. 7 + 5 = 12 with the defaults.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // With 4 air exchangers the drawing is VBlock_2B plus "00" or "XX" by plumbing.
                // Otherwise it is VBlock_QE plus "i" when dimension C is a multiple of 1190, else
                // "e". "_SP" is appended when the technical space is not empty. Example: C = 2380
                // gives 2380 % 1190 = 0, so VBlock_QEi.jpg.
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                    ke.GeneralData.Dimensions.DrawingName = string.Format(
                        "VBlock_2B{0}{1}.jpg",
                        unitConfig.IsValue("plumbing", "00") ? "00" : "XX",
                        ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format(
                        "VBlock_QE{0}{1}.jpg",
                        (ke.GeneralData.Dimensions.C % 1190) == 0 ? "i" : "e",
                        ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Must run after LoadValues, because it adds pump currents to the FLA and LRA
                // values just loaded.
                loadPlumbingData();

                // Plumbing codes starting with 0, I, J, C or K keep only variable-flow extras and
                // those with MODENE "G". In that case the first extra is promoted when the main
                // energy data is not variable-flow. Other plumbing drops variable-flow extras and
                // promotes the first extra when the main data is variable-flow.
                if (new string[] { "0", "I", "J", "C", "K" }.Contains(unitConfig.GetKey("plumbing").Substring(0, 1)))
                {
                    ke.EnergyData.Extras.RemoveAll(m => !m.PlantVariableFlow && m.MODENE != "G");
                    if (!ke.EnergyData.PlantVariableFlow)
                        ke.EnergyData.MoveFromExtra(0);
                }
                else
                {
                    ke.EnergyData.Extras.RemoveAll(m => m.PlantVariableFlow);
                    if (ke.EnergyData.PlantVariableFlow)
                        ke.EnergyData.MoveFromExtra(0);
                }
            }
            // Runs on both the cached and the reload path.
            if (CalculateToo)
            {
                // With heat_recovery D and application Z, a recovery inlet below 35 rejects the
                // unit. The message is added to unitDS, not ke, and no calculation runs. Otherwise
                // a note asks to check the recovery inlet.
                if (unitConfig.IsValue("heat_recovery", "D") && unitConfig.IsValue("application", "Z"))
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new CalculationMessage()
                        {
                            where = eCalcWhere.Recovery,
                            message = eCalcMessages.TooLowInletTemp_Recovery
                        });
                        return false;
                    }
                    else
                        ke.Results.Recovery.Messages.Add(new System.Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }
                calcWorkingModes();
            }
            // The result goes back through the ref parameter. Success means ke holds no error
            // messages, including those the calculator added.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the (model, version) pair used to find polynomials. For cooling the version also
        /// includes fan_group. An empty pair comes back when the object is not initialised or the
        /// code fails to parse. When not linked, this also changes unitConfig's code as a side
        /// effect.
        /// </summary>
        public override System.Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return System.Tuple.Create<string, string>(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return System.Tuple.Create<string, string>(string.Empty, string.Empty);
            }

            string unitModel = unitConfig.GetKey("model");
            string unitVersion = unitConfig.GetKey("version");

            if (mode == partLoad.OperatingMode.Cooling)
                unitVersion = BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            return System.Tuple.Create<string, string>(unitModel, unitVersion);
        }

        /// <summary>
        /// The controls are read by position: [0] cooling air, [1] cooling water outlet, [2]
        /// recovery water outlet.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateRecTwRange(ctrls[2]);
        }

        /// <summary>
        /// Recovery requests are answered with the Heating envelopes. A linked engine set to a
        /// different commercial code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
            {
                if (mode == eCalcWhere.Recovery)
                    return loadEnvelopes(eCalcWhere.Heating);
                return loadEnvelopes(mode);
            }
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists sizes and option sets of this range that match the search keys, the requested
        /// capacity and the reference cooling outlet temperature.
        /// </summary>
        public override List<System.Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<System.Tuple<string, string>> ret = new List<System.Tuple<string, string>>();
            DataTable tab;
            List<string> vers = new List<string>();
            System.Tuple<int, int> capRange = new System.Tuple<int, int>(0, 0);

            // Nothing is returned unless the search asks for air chillers.
            if (!searchedKeys.Contains("air_chiller"))
                return ret;

            if (searchedKeys.Contains("version-standard"))
                vers.Add("°");
            if (searchedKeys.Contains("version-highefficiency"))
            {
                vers.Add("A");
                vers.Add("U");
            }
            if (searchedKeys.Contains("version-lownoise-standard"))
                vers.Add("L");
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                vers.Add("E");
                vers.Add("N");
            }

            for (int i = 0; i < vers.Count; i++)
                vers[i] = BuildDbVersion(vers[i]);

            // The capacity window is ±tolerance around the asked capacity, truncated to int.
            // Example: 100 asked with 10% gives (90, 110). With no asked capacity the range stays
            // (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capRange = new System.Tuple<int, int>(
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))));

            tab = FindUnitRange(unitCode, vers.ToArray(), capRange);
            if (tab == null || tab.Rows.Count == 0)
                return ret;

            // Starts from the currently chosen options and overwrites only size, version,
            // fan_group and application. Index 0 is written with the size directly.
            List<string> newConfiguration = unitConfig.GetChosenOptions();
            bool unitAdded = false;

            foreach (DataRow row in tab.Rows)
            {
                newConfiguration[0] = row["Size"].ToString();
                newConfiguration[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                // unitAdded is reset per fan_group, so at most one application, the first that
                // passes, is listed for each size, version and fan_group combination.
                foreach (string fan_group in unitConfig.GetKeyOptionList("fan_group"))
                {
                    unitAdded = false;
                    newConfiguration[unitConfig.GetKeyIndex("fan_group")] = fan_group;

                    foreach (string application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (unitAdded)
                            continue;
                        newConfiguration[unitConfig.GetKeyIndex("application")] = application;

                        // A candidate needs a valid configuration and a cooling envelope whose X
                        // range contains the reference outlet water temperature.
                        if (unitConfig.CheckConfiguration(newConfiguration))
                            if (loadEnvelopes(
                                    newConfiguration[unitConfig.GetKeyIndex("size")],
                                    BuildDbVersion(
                                        newConfiguration[unitConfig.GetKeyIndex("application")],
                                        newConfiguration[unitConfig.GetKeyIndex("heat_recovery")],
                                        newConfiguration[unitConfig.GetKeyIndex("version")],
                                        newConfiguration[unitConfig.GetKeyIndex("fan_group")]),
                                    eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature)
                                )
                            {
                                // The second item is the unit name followed by all option values
                                // concatenated in key order.
                                ret.Add(new System.Tuple<string, string>(
                                    unitConfig.UnitCode,
                                    unitConfig.UnitName + string.Join("", newConfiguration.ToArray())));
                                unitAdded = true;
                            }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// True when any of fan_group J, heat_recovery D or version L, E or N is set.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") ||
                unitConfig.IsValue("heat_recovery", "D") ||
                unitConfig.IsValue("version", "L") ||
                unitConfig.IsValue("version", "E") ||
                unitConfig.IsValue("version", "N");
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            // isOptional requires fan_group other than J plus either DCPXon or one of the
            // fan-speed options. isStandard requires DCPXon and none of them. With DCPXon true and
            // no such option set, both flags are true.
            bool isOptional = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
            bool isStandard = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N"));

            // The pump count adds standby pumps to the running ones. Plumbing 00 passes null
            // instead of the plumbing key.
            return GetTechnicalDocument(language, unitConfig,
                "model",
                isOptional,
                isStandard,
                false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "00") ? null :"plumbing",
                (ke.Results.Cooling.Pumps.Count + standby_pumps),
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        /// <summary>
        /// Warning mode collects operating alerts. Otherwise only the pressure-drop alert for
        /// plumbing 00 below size 2600 is produced. An empty list is returned before any
        /// calculation has filled ke.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> ret = new List<baseElement>();

            if (ke == null)
                return ret;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D") && unitConfig.IsValue("application", "Z"))
                    ret.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));

                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    ret.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

                // DCPXon comes from the last calcWorkingModes run, so this note reflects the most
                // recent calculation.
                if (DCPXon)
                    ret.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));

                // Air below the -10 default minimum asks for the XLA accessory.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    ret.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }
            else
            {
                if (unitConfig.IsValue("plumbing", "00") && unitConfig.IsSizeLessThan("2600"))
                    ret.Add(new FormattedText(string.Format(
                        GetLocalizedString(ResourceManagers.Selection, "alert_PressureDropsWithoutFilter", language))
                    ));
            }

            return ret;
        }

        /// <summary>
        /// The diagram key uses version and fan_group. Any load failure yields an empty array.
        /// </summary>
        public override double[] GetGenericDiagram(string mainTag, string subTag, eCalcWhere mode = eCalcWhere.None)
        {
            double[] ret;
            string dbCode = BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            try
            {
                ret = LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), dbCode, mainTag, subTag);
            }
            catch (System.Exception)
            {
                ret = new double[0];
            }
            return ret;
        }

        public override double GetGenericDiagramValue(string mainTag, string subTag, eCalcWhere mode = eCalcWhere.Cooling)
        {
            double ret = 0;

            try
            {
                // Only tag "1" in cooling, with plumbing 00 below size 2600, yields a value. The
                // first diagram point and the cooling water flow go into CalcDPx. Every other
                // case, and any exception, returns 0.
                if (mainTag == "1" && unitConfig.IsValue("plumbing", "00") && unitConfig.IsSizeLessThan("2600") && mode == eCalcWhere.Cooling)
                {
                    // Unlike GetGenericDiagram, this key is built from the version alone.
                    string dbCode = BuildDbVersion(unitConfig.GetKey("version"));
                    ret = LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), dbCode, mainTag, subTag)[0];
                    return CalcDPx(ke.Results.Cooling.WaterExchanger.Flow, ret);
                }
            }
            catch (System.Exception)
            {
                ret = 0;
            }
            return ret;
        }
        
        /// <summary>
        /// In Checking mode the air bounds come from the envelopes' Y range. heat_recovery T lowers
        /// the minimum to 0. An out-of-range entry is reset to the 35 default rather than clamped,
        /// e.g. 52 against a maximum of 49 becomes 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double minimum = COOLING_AIR_MIN;
            double maximum = COOLING_AIR_MAX;
            double current = COOLING_AIR;
            // Rounding to 5 decimals keeps floating-point noise from pushing a boundary value out
            // of range.
            double inserted = System.Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                minimum = envelopes.Min(envelope => envelope.MinY());
                maximum = envelopes.Max(envelope => envelope.MaxY());
            }

            if (unitConfig.IsValue("heat_recovery", "T"))
                minimum = 0;

            if (inserted < minimum || inserted > maximum)
                tbox.value = current;
            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;
        }

        /// <summary>
        /// Outlet water bounds come from the envelopes' X range in Checking mode. The fallback
        /// default is capped at that maximum, e.g. an envelope maximum of 5 resets an invalid entry
        /// to 5 instead of 7.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double minimum = COOLING_WATER_OUT_MIN;
            double maximum = COOLING_WATER_OUT_MAX;
            double current = COOLING_WATER_OUT;
            double inserted = System.Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                minimum = envelopes.Min(envelope => envelope.MinX());
                maximum = envelopes.Max(envelope => envelope.MaxX());

                if (current > maximum)
                    current = maximum;
            }

            if (inserted < minimum || inserted > maximum)
                tbox.value = current;
            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;
        }

        /// <summary>
        /// Recovery bounds never consult envelopes. heat_recovery T only lowers the maximum from 65
        /// to 55.
        /// </summary>
        private void UpdateRecTwRange(control_item tbox)
        {
            double minimum = RECOVERY_WATER_OUT_MIN;
            double maximum = RECOVERY_WATER_OUT_MAX;
            double current = RECOVERY_WATER_OUT;
            double inserted = System.Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "T"))
                maximum = 55;

            if (inserted < minimum || inserted > maximum)
                tbox.value = current;
            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;
        }

        /// <summary>
        /// Builds cooling and, when requested, recovery inputs, runs the calculator on ke, and then
        /// adds part-load and IPLV results unless rating only.
        /// </summary>
        private void calcWorkingModes()
        {
            UnitInfo cooling = new UnitInfo();
            UnitInfo recovery = new UnitInfo();

            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;
            cooling.Air_temperature = COOLING_AIR;
            cooling.WaterOut_temperature = COOLING_WATER_OUT;
            cooling.DT = COOLING_WATER_DT;
            cooling.DT_min = COOLING_WATER_DT_MIN;
            cooling.DT_max = COOLING_WATER_DT_MAX;
            cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // loadPolyData evaluates these at the current air dry-bulb temperature held in ke.
            cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // heat_recovery D uses the partial recovery capacity polynomial and drops recovery
            // when air is below 20, which GetNotes then reports. Other recovery options use total
            // recovery capacity, power and the Heating envelopes.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else
                {
                    recovery.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    recovery.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                    recovery.envelopes = loadEnvelopes(eCalcWhere.Heating);
                }

                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.Power = ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The two null arguments leave those operating modes out of this calculation.
            Aldenex.ChillerSelector.AirToWater uCalc = new Aldenex.ChillerSelector.AirToWater(cooling, null, null, recovery, nominalVolt, unitVolt, 
                ke.CalculationRule);
            uCalc.IsVBlock = true;
            uCalc.SkipStatusOnErrors = SkipStatusOnErrors;

            uCalc.Run(ke);

            // DCPXon is read later by TechnicalDocument and GetNotes, so they depend on a
            // completed calculation.
            DCPXon = uCalc.IsDCPactive;
            ke.Messages.AddRange(uCalc.Messages);

            // Rating mode stops here and skips part load and IPLV.
            if (CalculationMode == SelectionCalculationMode.ForRating)
                return;

            System.Tuple<string, string> polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The energy analysis runs only when full-load cooling succeeded and part-load data
            // exist for these keys.
            if (ke.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"),
                        polyKeys.Item1, polyKeys.Item2, partLoad.OperatingMode.Cooling))
                uCalc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_WATER_DT);

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A zero DT on the first point means no DT is set, so it inherits the full-load
                // water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity,
                    ke.GeneralData.Cooling.Power,
                    COOLING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient, 1,
                    ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling,
                    ke.CalculationRule);

                // A first point at 100% load is overwritten with the full-load results so both
                // report the same capacity, power and EER.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // IPLV is computed on every non-rating run, even when no part-load points were
            // produced.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode,
                unitConfig.GetKey("size"),
                polyKeys.Item1,
                polyKeys.Item2,
                ke.GeneralData.Cooling.Capacity,
                ke.GeneralData.Cooling.Power,
                COOLING_WATER_DT,
                ke.GeneralData.WaterExchanger.Kcoefficient,
                ke.Results.Cooling.Pumps.DeepCopy(),
                AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// The temperature argument is the air dry-bulb for cooling and partial recovery and the
        /// recovery outlet water for total recovery. Unlisted types get NaN and empty keys.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            System.Tuple<string, string> polyKeys;
            double waterOut;

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    waterOut = ke.Results.Cooling.AirExchanger.DryTemperature;
                    polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    waterOut = ke.Results.Cooling.AirExchanger.DryTemperature;
                    polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                case ePolyType.TotalRecoveryCapacity:
                case ePolyType.TotalRecoveryAbsorbed:
                    waterOut = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    waterOut = double.NaN;
                    polyKeys = System.Tuple.Create<string, string>(string.Empty, string.Empty);
                    break;
            }
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, temperature: waterOut);
        }

        /// <summary>
        /// Plumbing 00 means no pumps and no standby count. For D or B plumbing every loaded pump
        /// counts as standby. Each pump's maximum current is added to FLA and LRA only where those
        /// are already positive. An empty result raises a non-clearable PumpMissedMatch message.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("B"))
                standby_pumps = ke.Results.Cooling.Pumps.Count;

            foreach (pumpData pumpTmp in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pumpTmp.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pumpTmp.MaximumInputCurrent;
            }
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// The envelope version combines application, heat_recovery, version and fan_group in that
        /// order, matching GetAvailableUnits.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(
                unitConfig.GetKey("size"),
                BuildDbVersion(
                    unitConfig.GetKey("application"),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("fan_group")),
                operationMode);
        }

        /// <summary>
        /// With heat_recovery D, the envelope tagged "dcp" is merged into the standard envelope and
        /// removed, so callers see one combined envelope. If either envelope is missing, the list
        /// is returned unchanged.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            List<Envelope> envelopes = LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                // Prepare envelopes for total capacity calculator then merge the 2 envelopes
                Envelope dcpEnvelope = envelopes.Find(env => env.Tag == "dcp");
                Envelope standard = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                if (standard != null & dcpEnvelope != null)
                {
                    standard.MergeWith(dcpEnvelope);
                    envelopes.Remove(dcpEnvelope);
                }
            }

            return envelopes;
        }
    }
}
