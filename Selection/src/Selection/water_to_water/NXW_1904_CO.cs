/*
 * Selects and calculates one water-to-water unit range that works in cooling and heating, with
 * optional heat recovery and an optional water-station add-on. Init stores the unit code and a
 * configuration engine, and Setup then fixes the water temperature limits, the unit family and the
 * three thermostatic valve entries. GetUnitData is the main entry point. It loads catalogue values
 * into DS only when the commercial code changes and keeps that code in oldComCode, then runs
 * calcWorkingModes, which builds the cooling, heating, recovery and water-station inputs, runs the
 * calculation engine and adds part-load and IPLV figures. The envelope, option, note and document
 * methods read the same unitConfig and DS state, and loadEnvelopes sets showValveChange, which
 * GetNotes reports afterwards.
 */
using zentaVio;
using NCalc;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using static Aldenex.ChillerSelector.partLoad;

namespace Selection.water_to_water
{
    /// <summary>
    /// Every public override works on the fields filled by Init and GetUnitData, so Init must run
    /// first, and DS must be loaded before the document, note, length and calculation methods give
    /// results.
    /// </summary>
    internal class NXW_1904_CO : _Base
    {
        #region Variables
        /// <summary>
        /// Commercial code whose catalogue data is currently in DS. It stays empty while a load is
        /// in progress, so a load that fails leaves no cached code behind.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Valve entries keyed by the application option value. UpdateCoolUsrTwout reads their
        /// first slicer to narrow the user outlet limits, and loadEnvelopes uses them to split or
        /// dash the envelopes.
        /// </summary>
        private Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();

        /// <summary>
        /// Supply voltage passed to the pump list lookups and to the engine. nominalVolt is the
        /// reference voltage, and it differs from this only for power_supply "5".
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private Generic.eSelectionType selType;
        /// <summary>
        /// Set by loadEnvelopes when an "X" valve envelope is drawn dashed, and cleared at the
        /// start of calcWorkingModes. GetNotes adds the valve alert while it is true.
        /// </summary>
        private bool showValveChange;
        #endregion

        #region "Functions overridden"
        /// <summary>
        /// Builds a new configuration engine from the full code, suffix included, while unitCode
        /// keeps only the part without ".UE". In Checking mode the engine is bound to matches, and
        /// because isEngineLinked is false, later calls may rewrite its commercial code.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Takes over an existing engine. The selection type is inferred from BindToMatches, and
        /// because isEngineLinked is true, none of the methods below overwrite the engine's
        /// commercial code.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Advanced;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Both Init overloads call this once, after unitCode and unitConfig are set. It creates a
        /// fresh part-load helper and water-station data, then assigns the defaults and ranges that
        /// UpdateOptions and calcWorkingModes read later.
        /// </summary>
        private void Setup()
        {
            #region Part_load setup
            part_load = new Aldenex.ChillerSelector.partLoad();
            #endregion

            #region Limits setup
            WSTdata = new Aldenex.ChillerSelector.Calculator.sWaterStation();

            // Each group holds a minimum, a maximum and a default for an outlet temperature or a
            // temperature difference. The default lies inside its range, for example 35 within
            // 25..55.
            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 55;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 2;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;
            COOLING_USR_WATER_OUT_MIN = -10;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 2;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            // In heating the two circuits swap roles. The heating source side takes the cooling
            // user ranges (-10..18, DT 2..10), and the heating user side takes the cooling source
            // ranges (25..55, DT 2..20), while each keeps its own default.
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

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            WST_DRYCOOLER_WATER_MIN = 0;
            WST_DRYCOOLER_WATER_MAX = 20;
            WST_DRYCOOLER_WATER = 10;
            WST_DRYCOOLER_DT_MIN = 2;
            WST_DRYCOOLER_DT_MAX = 20;
            WST_DRYCOOLER_DT = 3.3;

            WST_FREECOOLING_WATER_IN_MIN = 4;
            WST_FREECOOLING_WATER_IN_MAX = 20;
            WST_FREECOOLING_WATER_IN = 14.5;
            #endregion

            #region UnitInfo setup
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;

            UnitInfo.IsGasReversible = false;
            #endregion

            #region ThermostaticValve items
            // Valves are found by name through tValves.Find, using the application option value.
            // Find returns null for any other application value, and loadEnvelopes then leaves the
            // envelopes unchanged.
            showValveChange = false;
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("°", 4, 1));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("X", 4, 1));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("Y", 4, 0));
            #endregion

        }

        /// <summary>
        /// Returns false when the code cannot be parsed, the catalogue load fails, DS already holds
        /// messages, the water station does not fit the size, or the recovery inlet check fails. It
        /// otherwise returns true when DS has no error messages. unitDS is reassigned to DS only on
        /// the final path.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: DS is reused and only the per-call data is
            // refreshed, so the catalogue lookups below are skipped.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // DS is passed by reference and may be replaced by the call.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Messages left in DS stop the calculation on every later call with the same
                    // code.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                    // The cached path passes false, so the pump kit weights are added to the empty
                    // weight only once, during the load that built DS.
                    if (WSTdata.ToDo)
                    {
                        loadWSTplumbingData(false);
                    }
                }
            }
            else
            { 
                // DS and unitDS refer to the same object from here on, and the cached code is set
                // only after loading has succeeded. A load that fails below is therefore retried on
                // the next call with the same code.
                DS = unitDS;
                oldComCode = string.Empty;
                if(!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                DS.UnitSize = unitConfig.GetKey("size");
                // A code that fails to parse returns here with oldComCode still empty, and no data
                // is cleared.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                DS.ClearData();
                WSTdata.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // The size comparison is done by the engine against "1500". At that size and above
                // the water station is not supported, and the whole load fails while the station
                // is requested.
                if (WSTdata.ToDo && unitConfig.IsSizeEqualToOrGreaterThan("1500"))
                {
                    return false;
                }
                // Non-short-circuit ORs. Any one of these options (heat recovery "T", or a power
                // supply, user pump or source pump other than "°") switches the water station off
                // for this code.
                if (unitConfig.IsValue("heat_recovery", "T") | 
                    !unitConfig.IsValue("power_supply", "°") | 
                    !unitConfig.IsValue("pump_user", "°") | 
                    !unitConfig.IsValue("pump_geo", "°"))
                {
                    WSTdata.ToDo = false;
                }
                // Example: power_supply "5" gives unitVolt 500 for the pump lookups and
                // nominalVolt 400 for the engine. "4" gives 230 for both, and any other value
                // gives 400 for both.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "5":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // The keys are passed in the order LoadValues expects. The recovery version key is
                // an empty string when heat_recovery is "°", and otherwise it is built from model
                // and recovery. The last composite key joins model, version, recovery and both
                // pump options.
                if (!DS.LoadValues(
                    unitConfig.GetKey("model"),
                    unitConfig.GetKey("model"),
                    unitConfig.GetKey("model"),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery")),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("model"),
                    unitConfig.GetKey("model"),
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(
                        unitConfig.GetKey("model"),
                        unitConfig.GetKey("version"),
                        unitConfig.GetKey("heat_recovery"),
                        unitConfig.GetKey("pump_user"),
                        unitConfig.GetKey("pump_geo")),
                    unitConfig.GetKey("model"))
                    )
                {
                    return false;
                }

                // Index 0 of the generic diagram row is stored as ESEER.
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
                // The file name gets the "_SP" suffix only when the technical space is not empty.
                // Example: an empty space gives "WaterFrames_Small.jpg", otherwise
                // "WaterFrames_Small_SP.jpg".
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // The pumps must be loaded before the water station, so the station check can add
                // its own messages to the same DS.
                loadPlumbingData();
                if (WSTdata.ToDo)
                {
                    loadWSTplumbingData(true);
                }
                // The code is cached only here, after every load step has returned normally.
                oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {
                // Partial recovery ("D") with application "Y" or "Z" needs a recovery inlet of at
                // least 35. Example: an inlet of 30 adds TooLowInletTemp_Recovery to unitDS and
                // stops before any calculation, while 35 or more only attaches a note to the
                // recovery results.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage()
                            {
                                where = Generic.eCalcWhere.Recovery,
                                message = Generic.eCalcMessages.TooLowInletTemp_Recovery
                            });
                            return false;
                        }
                        else
                        {
                            DS.Results.Recovery.Messages.Add(Tuple.Create(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                        }
                    }
                }
                // Runs on both the fresh and the cached path, so every call with CalculateToo
                // recomputes results from the current inputs in DS.
                calcWorkingModes();
            }

            unitDS = DS;
            // The result depends only on error messages. Warnings and notes left in DS do not make
            // it false.
            return !DS.Messages.HasErrors();
        }
        #endregion
        #region "Functions for internal use"
        /// <summary>
        /// When unitCode or unitConfig is missing, or the code fails to parse, both keys are empty
        /// strings. Otherwise the part key is "°" and the value key is empty. When the engine is
        /// not linked, the call also sets the engine's commercial code as a side effect.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string matchedCode_part = "°";
            string matchedCode_value = string.Empty;


            return Tuple.Create(matchedCode_part, matchedCode_value);
        }
        #endregion

        #region "Public functions"
        /// <summary>
        /// ctrls must hold at least two items: index 0 is the cooling user outlet control and index
        /// 1 is the recovery outlet control. The commercial code is applied first, because both
        /// updates read the engine's option values.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            /*reset limits*/
            UpdateCoolUsrTwout(ctrls[0]);
            UpdateRecoveryTwout(ctrls[1]);
        }

        /// <summary>
        /// parameters[0] is the outlet temperature, so at least one parameter is required. splitX
        /// is passed as false, so for an "X" valve the envelopes are always dashed and
        /// showValveChange is set.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // When the engine is linked its code is not rewritten, so a different requested code
            // falls back to the base implementation.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode, parameters[0], false);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Searches sizes whose capacity fits the asked cooling and heating ranges. For each size
        /// and each requested version it tries the application options in order and adds at most
        /// one code, the first whose configuration is valid and whose cooling and heating envelopes
        /// accept the reference temperatures.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sWWchiller referenceDS)
        {
            List<Tuple<string, string>> results = new List<Tuple<string, string>>();

            // Without "water_chiller" in the keys, or without any version key below, the result is
            // an empty list.
            if (!searchedKeys.Contains("water_chiller"))
            {
                return results;
            }

            List<string> version = new List<string>();
            if (searchedKeys.Contains("version-standard")) { version.Add("°"); }
            if (searchedKeys.Contains("version-lownoise-standard")) { version.Add("L"); }
            if (version.Count == 0)
            {
                return results;
            }

            // A range of (0, 0) is passed to FindUnitRange for any capacity that was not asked.
            Tuple<int, int> rangeCapacity = new Tuple<int, int>(0, 0);
            Tuple<int, int> rangeHeating = new Tuple<int, int>(0, 0);

            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                // Integer arithmetic, truncating. Example: 95 asked with a 7 tolerance gives 665 /
                // 100 = 6, so the range is 89..101.
                var valRange = (referenceDS.Results.Cooling.Capacity_Asked * referenceDS.Results.Cooling.Capacity_Asked_Tolerance) / 100;

                rangeCapacity = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked - valRange,
                    referenceDS.Results.Cooling.Capacity_Asked + valRange);
            }

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                var valRange = (referenceDS.Results.Heating.Capacity_Asked * referenceDS.Results.Heating.Capacity_Asked_Tolerance) / 100;

                rangeHeating = new Tuple<int, int>(
                    referenceDS.Results.Heating.Capacity_Asked - valRange,
                    referenceDS.Results.Heating.Capacity_Asked + valRange);
            }

            DataTable unit_range = Generic.FindUnitRange(unitCode, null, rangeCapacity, rangeHeating);
            if (unit_range == null || unit_range.Rows.Count == 0)
            {
                return results;
            }

            // The chosen options list is edited in place for every candidate. Position 0 is
            // overwritten with the size from the table row, and the version and application
            // positions are found by key index.
            List<string> options_chosen = unitConfig.GetChosenOptions();
            List<Aldenex.ChillerSelector.Calculator.Envelope> envelope;
            List<Aldenex.ChillerSelector.Calculator.Envelope> heatingEnvelope;
            bool added = false;
            foreach (DataRow u in unit_range.Rows)
            {
                options_chosen[0] = u["Size"].ToString();

                foreach (string v in version)
                {
                    options_chosen[unitConfig.GetKeyIndex("version")] = v;
                    // Reset for each version, so one result per size and version is possible.
                    added = false;

                    foreach (string o in unitConfig.GetKeyOptionList("application"))
                    {
                        // Once a match is added, the remaining applications are skipped for this
                        // size and version.
                        if (added) { continue; }

                        options_chosen[unitConfig.GetKeyIndex("application")] = o;
                        if (unitConfig.CheckConfiguration(options_chosen))
                        {
                            /*compare chiller's limits*/
                            envelope = loadEnvelopes(options_chosen[unitConfig.GetKeyIndex("size")],
                                options_chosen[unitConfig.GetKeyIndex("model")],
                                options_chosen[unitConfig.GetKeyIndex("application")],
                                Generic.eCalcWhere.Cooling,
                                referenceDS.Results.Cooling.InnerExchanger.OutletTemperature, true);

                            heatingEnvelope = loadEnvelopes(options_chosen[unitConfig.GetKeyIndex("size")],
                                options_chosen[unitConfig.GetKeyIndex("model")],
                                options_chosen[unitConfig.GetKeyIndex("application")],
                                Generic.eCalcWhere.Heating,
                                referenceDS.Results.Heating.InnerExchanger.OutletTemperature, true);

                            // The cooling check tests the user outlet on the X axis. The heating
                            // check tests the heating source outlet on the Y axis.
                            if (!envelope.IsInRangeOfXaxis(
                                (float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature))
                            {
                                continue;
                            }

                            if (!heatingEnvelope.IsInRangeOfYaxis(
                                (float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                            {
                                continue;
                            }

                            // The second item is the unit name followed by all option values
                            // joined with no separator.
                            results.Add(Tuple.Create(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options_chosen.ToArray())));
                            added = true;
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Checks against the C value of DS dimensions, and a value of 0 always returns false.
        /// Example: maxLength 3 gives a limit of 3000 in metric and 3 × 304.8 = 914.4 otherwise,
        /// and the limit must be exceeded to return true.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int unitLength = DS.GeneralData.Dimensions.C;
            if (unitLength != 0)
            {
                if (MySession.Current.AppSystem.IsMetricLength())
                {
                    return (unitLength > maxLength * 1000);
                }
                else
                {
                    return (unitLength > maxLength * 304.8);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null until both DS and the engine exist. Each pump section gets the key name
        /// only when its option is not "°", together with pump count and expansion data, and the
        /// two pairs of zeros fill fixed positions in the argument list.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
            {
                return null;
            }

            return Generic.GetTechnicalDocument(
                    language, unitConfig,
                    "model", false,
                    DS.Results.Cooling.Capacity,
                    DS.Results.Cooling.OuterExchanger.InletTemperature,
                    DS.Results.Cooling.OuterExchanger.OutletTemperature,
                    DS.Results.Cooling.InnerExchanger.InletTemperature,
                    DS.Results.Cooling.InnerExchanger.OutletTemperature,
                    DS.Results.Heating.Capacity,
                    DS.Results.Heating.InnerExchanger.InletTemperature,
                    DS.Results.Heating.InnerExchanger.OutletTemperature,
                    DS.Results.Heating.OuterExchanger.InletTemperature,
                    DS.Results.Heating.OuterExchanger.OutletTemperature,
                    DS.GeneralData.CoolingCircuit.CircuitNumber,
                    DS.GeneralData.CoolingCircuit.CompressorNumber,
                    DS.GeneralData.OuterExchanger.Connections(),
                    DS.GeneralData.InnerExchanger.Connections(),
                    unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo",
                    DS.Results.Cooling.OuterPumps.Count,
                    DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber,
                    DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity,
                    0, 0,
                    unitConfig.IsValue("pump_user", "°") ? null : "pump_user",
                    DS.Results.Cooling.InnerPumps.Count,
                    DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber,
                    DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity,
                    0, 0,
                    mSystem_converter);
        }

        /// <summary>
        /// Notes are produced only when warningOnly is true; otherwise the list is empty. The
        /// recovery alert uses the same "D" with "Y" or "Z" test as GetUnitData, and the valve
        /// alert depends on the last envelope load.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> notes = new List<PageDocument.Document.baseElement>();
            if (DS == null)
            {
                return notes;
            }

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        notes.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                if (showValveChange)
                {
                    notes.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
                }
            }
            return notes;
        }
        #endregion

        #region "Internal functions"

        /// <summary>
        /// Starts from the cooling user range -10..18 with preferred 7. Application "Y" lowers the
        /// maximum to the first slicer of its valve and makes that the preferred value. Application
        /// "°" or heat recovery "T" raises the minimum to the first slicer of the "°" valve.
        /// </summary>
        private void UpdateCoolUsrTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            var user_out_min = COOLING_USR_WATER_OUT_MIN;
            var user_out_max = COOLING_USR_WATER_OUT_MAX;
            var user_out_preferred = COOLING_USR_WATER_OUT;
            // Rounded to 5 decimals so that tiny floating errors at the edges do not count as out
            // of range.
            var value = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "Y"))
            {
                user_out_max = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                user_out_preferred = user_out_max;
            }
            if (unitConfig.IsValue("application", "°") || unitConfig.IsValue("heat_recovery", "T"))
            {
                user_out_min = tValves.Find("°").Slicers[0];
            }

            // A value outside the range is replaced, not clamped. Example: 20 against a maximum of
            // 18 becomes the preferred 7, or the new maximum under application "Y".
            if (value < user_out_min | value > user_out_max)
            {
                tbox.value = user_out_preferred;
            }
            tbox.minimum_value = user_out_min;
            tbox.maximum_value = user_out_max;
        }

        /// <summary>
        /// Allowed range 40..60 with preferred 45. Total recovery "T" lowers the maximum to 55.
        /// Example: 58 under "T" is reset to 45, while 58 without "T" is kept.
        /// </summary>
        private void UpdateRecoveryTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            var recovery_out_min = RECOVERY_WATER_OUT_MIN;
            var recovery_out_max = RECOVERY_WATER_OUT_MAX;
            var recovery_out_preferred = RECOVERY_WATER_OUT;
            var value = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "T"))
            {
                recovery_out_max = 55;
            }

            if (value < recovery_out_min | value > recovery_out_max)
            {
                tbox.value = recovery_out_preferred;
            }
            tbox.minimum_value = recovery_out_min;
            tbox.maximum_value = recovery_out_max;
        }
        /// <summary>
        /// Needs DS loaded and its result temperatures set, because the polynomials and envelopes
        /// are chosen from the current outlet temperatures. It writes every result, message,
        /// part-load row and the IPLV back into DS.
        /// </summary>
        private void calcWorkingModes()
        {
            #region Secondary circuit
            Aldenex.ChillerSelector.WaterToWater.UnitInfo cooling = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo heating = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo recovery = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo wst = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            
            // Passed unchanged as 1 to the cooling and heating part-load calculations.
            double f = 1; //potenza frigorifera assorbita dai ventilatori

            // Cleared before any envelope load, so the valve alert reflects only this calculation.
            showValveChange = false;
            /*cooling*/
            cooling.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            cooling.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            cooling.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            cooling.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            // Exchanger coefficients and flow limits come from the catalogue data loaded into DS,
            // while the temperature defaults and ranges come from Setup.
            cooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            cooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            cooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            cooling.Capacity = DS.GeneralData.Cooling.Capacity;
            cooling.Power = DS.GeneralData.Cooling.Power;
            cooling.Current = DS.GeneralData.Cooling.Current;

            if (DS.Results.Cooling.ToDo)
            {
                // Envelopes are loaded only for the modes that are requested; otherwise they are
                // left at their default.
                cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);
            }

            /*heating*/
            if (DS.Results.Heating.ToDo)
            {
                // Heating starts as a copy of the cooling set, exchanger settings included, and
                // then takes its own polynomials and envelopes loaded at the heating user outlet.
                heating = cooling.DeepCopy();
                heating.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
                heating.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
                heating.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.OutletTemperature);
            }

            /*recovery*/
            if (DS.Results.Recovery.ToDo)
            {
                // Partial recovery uses its own capacity polynomial and a Power of -1. Any other
                // recovery uses the total recovery polynomial and leaves Power at its default.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    recovery.Power = -1;
                }
                else
                {
                    recovery.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                }
                recovery.Capacity = DS.GeneralData.Recovery.Capacity;
                recovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.inner_exchanger.DT = RECOVERY_WATER_DT;
                recovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }
            /*wst*/
            if (WSTdata.ToDo)
            {
                // The water-station capacity uses this fixed set of ten coefficients and is not
                // flagged as reversed.
                wst.hasReversedPolinomial = false;
                wst.coeff_capacity = new double[] {
                    -0.000959804666707219,  0.00237051579551813,  0.000229756422777765,     -0.00205572111429609,       0.302540143369795,
                    -0.0000331035615513807, 0.000713707188893169, 0.0000166101955678738,     0.0000953266592140837,      0.00000152436739392904
                };
            }
            #endregion

            #region Unit's calculations

            ///////////////////////////////////////////////////////////////
            // Calcolo della macchina base ////////////////////////////////

            Aldenex.ChillerSelector.WaterToWater nxw = new Aldenex.ChillerSelector.WaterToWater(cooling, null, heating, recovery, wst, nominalVolt, unitVolt, DS.CalculationRule);
            // The second engine argument is null. Rules are applied only after the base run and
            // the optional water-station step, so they also cover the water-station results.
            nxw.IsWaterReversible = true;
            nxw.SkipStatusOnErrors = SkipStatusOnErrors;
            nxw.RunWithoutRules(DS);

            ///////////////////////////////////////////////////////////////
            // Calcolo supplementare del modulo aggiuntivo sulla GUI //////
            if (WSTdata.ToDo)
            {
                nxw.Calculate_WaterStation(wst, WSTdata, DS.Results.Cooling);
            }

            nxw.ApplyCalculationRules(DS);
            // Engine messages are appended to any messages already in DS, such as pump mismatches
            // from loading.
            DS.Messages.AddRange(nxw.Messages);

            // Manual mode stops here, so part-load data and IPLV are not updated.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Manual)
            {
                return;
            }

            ///////////////////////////////////////////////////////////////
            // Analisi dei consumi ////////////////////////////////////////
            var keys = PolynomialSearchKeys(OperatingMode.Cooling,  unitConfig.CommercialCode);
            // Both modes use the cooling search keys. Each energy analysis runs only when that
            // mode succeeded and the part-load tables cover this size and those keys.
            if (DS.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, OperatingMode.Cooling))
            {
                nxw.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode,
                    keys.Item1, keys.Item2,
                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, 
                    1, true);
            }

            if (DS.Results.Heating.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, OperatingMode.Heating))
            {
                nxw.Calculate_Heating_EnergyAnalysis(ref DS, unitCode,
                    keys.Item1, keys.Item2,
                    HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, 
                    1, true);
            }

            //////////////////////////////////////////////////////////////
            // Calcolo dell'analisi per le pompe (nominale)
            if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status)
            {
                #region Aggiorna i valori di acqua
                // Row 0 takes the nominal water flows, temperatures and thermal steps from the
                // main results before the part-load calculation reads the list.
                DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;
                DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;
                #endregion

                bool minTemperatureError = false;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
                    DS.Results.Cooling.PartLoadData,
                    DS.GeneralData.Cooling.Capacity,
                    DS.GeneralData.Cooling.Power,
                    COOLING_GEO_WATER_DT,
                    COOLING_USR_WATER_DT,
                    COOLING_GEO_WATER_OUT_MIN,
                    out minTemperatureError,
                    DS.GeneralData.OuterExchanger.Kcoefficient,
                    DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    f,
                    DS.Results.Cooling.OuterPumps.DeepCopy(),
                    DS.Results.Cooling.InnerPumps.DeepCopy(),
                    true,
                    OperatingMode.Cooling,
                    DS.CalculationRule);

                #region Overwrite the nominal data from 100% load
                // When row 0 is the 100% load, its capacity, power and EER are replaced with the
                // nominal results, so the full-load row matches the main figures.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }
                #endregion
                // The flag is set through the out parameter of Calculate and becomes a
                // PartLoadLowTemperature_Condenser message.
                if (minTemperatureError)
                {
                    DS.Messages.Add(new Generic.CalculationMessage()
                    {
                        where = Generic.eCalcWhere.Cooling,
                        message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }
            }

            if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
            {
                #region Aggiorna i valori di acqua
                DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;
                DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;
                #endregion

                bool minTemperatureError = false;
                // This block mirrors the cooling one. It passes the heating list, thermal steps,
                // heating pumps and the heating user outlet minimum, with the cooling capacity and
                // power as the nominal figures.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
                    DS.Results.Heating.PartLoadData,
                    DS.GeneralData.Cooling.Capacity,
                    DS.GeneralData.Cooling.Power,
                    HEATING_GEO_WATER_DT,
                    HEATING_USR_WATER_DT,
                    HEATING_USR_WATER_OUT_MIN,
                    out minTemperatureError,
                    DS.GeneralData.OuterExchanger.Kcoefficient,
                    DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    f,
                    DS.Results.Heating.OuterPumps.DeepCopy(),
                    DS.Results.Heating.InnerPumps.DeepCopy(),
                    true,
                    OperatingMode.Heating,
                    DS.CalculationRule);

                #region Overwrite the nominal data from 100% load
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }
                #endregion
                if (minTemperatureError)
                {
                    DS.Messages.Add(new Generic.CalculationMessage()
                    {
                        where = Generic.eCalcWhere.Heating,
                        message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }
            }

            // Computed from nominal cooling data and the cooling pumps under the AHRI 50 Hz rule,
            // whenever the mode is not manual, even if no part-load step ran.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
                DS.GeneralData.Cooling.Capacity,
                DS.GeneralData.Cooling.Power,
                COOLING_GEO_WATER_DT,
                COOLING_USR_WATER_DT,
                DS.GeneralData.OuterExchanger.Kcoefficient,
                DS.GeneralData.InnerExchanger.Kcoefficient,
                DS.GeneralData.CoolingCircuit.ThermalDispersion,
                DS.Results.Cooling.OuterPumps.DeepCopy(),
                DS.Results.Cooling.InnerPumps.DeepCopy(),
                true,
                Generic.AHRI_RULE_FOR_50HZ);
            #endregion

        }

        /// <summary>
        /// Each polynomial is looked up with a target outlet temperature taken from the source-side
        /// exchanger. Heating types are read from the matching cooling tables at heating
        /// temperatures. Example: HeatingAbsorbed becomes CoolingAbsorbed with the heating source
        /// inlet and outlet and HEATING_GEO_WATER_DT.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // The keys are always taken for cooling mode. The call also sets the engine's
            // commercial code to its current value when the engine is not linked.
            var keys = PolynomialSearchKeys(OperatingMode.Cooling, unitConfig.CommercialCode);
            double temperatureTarget;
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                // The recovery types use the cooling source temperatures, because recovery runs
                // alongside cooling.
                case Generic.ePolyType.PartialRecoveryCapacity:
                case Generic.ePolyType.TotalRecoveryCapacity:
                    temperatureTarget = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Cooling.OuterExchanger.InletTemperature,
                        DS.Results.Cooling.OuterExchanger.OutletTemperature,
                        COOLING_GEO_WATER_DT,
                        DS.Results.Cooling.OuterExchanger.ThermalStep,
                        Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;
                case Generic.ePolyType.HeatingCapacity:
                    unitType = Generic.ePolyType.CoolingCapacity;
                    temperatureTarget = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Heating.OuterExchanger.InletTemperature,
                        DS.Results.Heating.OuterExchanger.OutletTemperature,
                        HEATING_GEO_WATER_DT,
                        DS.Results.Heating.OuterExchanger.ThermalStep,
                        Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                case Generic.ePolyType.HeatingAbsorbed:
                    unitType = Generic.ePolyType.CoolingAbsorbed;
                    temperatureTarget = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Heating.OuterExchanger.InletTemperature,
                        DS.Results.Heating.OuterExchanger.OutletTemperature,
                        HEATING_GEO_WATER_DT,
                        DS.Results.Heating.OuterExchanger.ThermalStep,
                        Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                default:
                    // Any other type gets NaN as the target temperature and keeps its own type.
                    temperatureTarget = double.NaN;
                    break;

            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, temperatureTarget);
        }

        /// <summary>
        /// With both pump options at "°" nothing is loaded, and the pump check and current
        /// additions are skipped. Otherwise cooling pumps are looked up by size, model, pump option
        /// and unitVolt, and heating gets deep copies of those lists.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
            {
                return;
            }
            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(
                unitCode, unitConfig.GetKey("size"),
                unitConfig.GetKey("model"), null,
                unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Cooling.OuterPumps = Generic.LoadPumpList(
                unitCode, unitConfig.GetKey("size"),
                unitConfig.GetKey("model"), null,
                unitConfig.GetKey("pump_geo"), unitVolt);

            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            // Each pump's maximum input current is added to FLA and LRA only when they are already
            // positive, so a zero stays zero. Example: FLA 50 with two user pumps of 3.2 becomes
            // 56.4.
            foreach (var p in DS.Results.Cooling.InnerPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                }
                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                }
            }
            foreach (var p in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                }
                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                }
            }

            // A failed pump match gives a message that cannot be cleared, and it is left in DS for
            // the calculation path to report.
            if (!DS.Results.hasPumps())
            {
                DS.Messages.Add(new Generic.CalculationMessage()
                {
                    message = Generic.eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }

        /// <summary>
        /// Fills the water-station pump kits, pump weights and nominal hydraulic values. It runs
        /// only while the station is requested, and addWSTweight must be true only on the load that
        /// built DS.
        /// </summary>
        private void loadWSTplumbingData(bool addWSTweight)
        {
            if (!WSTdata.ToDo)
            {
                return;
            }

            // Puts the station size into the "xx" placeholder of its unit code. Sizes not listed
            // leave "xx" in place, and Replace does nothing once the placeholder is gone.
            switch (unitConfig.GetKey("size"))
            {
                #region Adattamento dimensionale
                case "0503":
                case "0553":
                    WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "01");
                    break;
                case "0604":
                case "0654":
                    WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "02");
                    break;
                case "0704":
                case "0754":
                    WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "03");
                    break;
                case "0804":
                case "0904":
                    WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "04");
                    break;
                case "1004":
                case "1254":
                    WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "05");
                    break;
                case "1404":
                    WSTdata.UnitCode = WSTdata.UnitCode.Replace("xx", "06");
                    break;
                    #endregion
            }

            int weight_per_pump;
            // The station code must be at least six characters long and contain "P" and "D", each
            // with a character after it, or Substring throws. The first "P" and the first "D" give
            // the two-character pump kit keys.
            var id = WSTdata.UnitCode.Substring(4, 2);
            var kp = WSTdata.UnitCode.Substring(WSTdata.UnitCode.IndexOf("P"), 2);
            var kd = WSTdata.UnitCode.Substring(WSTdata.UnitCode.IndexOf("D"), 2);

            WSTdata.Results.Plant_PumpKit = Generic.LoadPumpList("WST", id, null, null, kp, unitVolt);
            WSTdata.Results.DryCooler_PumpKit = Generic.LoadPumpList("WST", id, null, null, kd, unitVolt);
            // An empty plant or dry-cooler kit adds a message that cannot be cleared, but the
            // weights and nominal values below are still set.
            if (WSTdata.Results.Plant_PumpKit.Count == 0 || WSTdata.Results.DryCooler_PumpKit.Count == 0)
            {
                DS.Messages.Add(new Generic.CalculationMessage()
                {
                    message = Generic.eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }

            // Kits "P2", "P4", "D2" and "D4" count each pump twice. The weight is truncated before
            // it is multiplied, so a 35.6 pump gives (int)35.6 × 2 = 70.
            if(addWSTweight)
            {
                weight_per_pump = 1;
                if (kp == "P2" | kp == "P4")
                {
                    weight_per_pump = 2;
                }
                foreach (var p in WSTdata.Results.Plant_PumpKit)
                {
                    DS.GeneralData.Weight_empty += (int)p.Weight * weight_per_pump;
                }

                weight_per_pump = 1;
                if (kd == "D2" | kd == "D4")
                {
                    weight_per_pump = 2;
                }
                foreach (var p in WSTdata.Results.DryCooler_PumpKit)
                {
                    DS.GeneralData.Weight_empty += (int)p.Weight * weight_per_pump;
                }
            }

            // Nominal flows and pressure drops for each station size. Cooling and free cooling
            // share the plant values and differ only in dry-cooler pressure drop. Any id other
            // than "01" to "06" leaves the results unchanged.
            switch (id)
            {
                case "01":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 17633;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 38.3;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 22909;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 46.3;

                    WSTdata.Results.FreeCooling.NominalCapacity = 82180;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 17633;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 38.3;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 22909;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 81.2;
                    break;

                case "02":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 23458;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 50.6;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 30470;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 80.6;

                    WSTdata.Results.FreeCooling.NominalCapacity = 108470;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 23458;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 50.6;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 30470;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 117.2;
                    break;

                case "03":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 29756;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 59.7;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 38626;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 63.6;

                    WSTdata.Results.FreeCooling.NominalCapacity = 137880;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 29756;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 59.7;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 38626;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 86.5;
                    break;

                case "04":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 40627;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 61.7;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 51599;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 62.8;

                    WSTdata.Results.FreeCooling.NominalCapacity = 188030;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 40627;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 61.7;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 51599;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 89.1;
                    break;

                case "05":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 51324;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 93.9;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 66657;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 103.4;

                    WSTdata.Results.FreeCooling.NominalCapacity = 241300;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 51324;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 93.9;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 66657;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 136.8;
                    break;

                case "06":
                    WSTdata.Results.Cooling.Plant.NominalFlow = 60613;
                    WSTdata.Results.Cooling.Plant.NominalPressureDrops = 134.8;
                    WSTdata.Results.Cooling.DryCooler.NominalFlow = 78706;
                    WSTdata.Results.Cooling.DryCooler.NominalPressureDrops = 143.1;

                    WSTdata.Results.FreeCooling.NominalCapacity = 283930;
                    WSTdata.Results.FreeCooling.Plant.NominalFlow = 60613;
                    WSTdata.Results.FreeCooling.Plant.NominalPressureDrops = 134.8;
                    WSTdata.Results.FreeCooling.DryCooler.NominalFlow = 78706;
                    WSTdata.Results.FreeCooling.DryCooler.NominalPressureDrops = 187.0;
                    break;
            }
        }

        /// <summary>
        /// Takes size, model and application from the current configuration and passes them to the
        /// overload below.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, double outletTemperature, bool splitX = true)
        {
            return loadEnvelopes(
                    unitConfig.GetKey("size"),
                    unitConfig.GetKey("model"),
                    unitConfig.GetKey("application"),
                    operationMode,
                    outletTemperature, splitX);
        }

        /// <summary>
        /// Loads the envelopes and then applies the valve found by application. "X" dashes them and
        /// removes the fill when the outlet is below its first slicer or splitX is false, and
        /// splits them by slicer otherwise. Any other valve always splits them, and an unknown
        /// application leaves them as loaded.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, Generic.eCalcWhere operationMode, double outletTemperature, bool splitX = true)
        {
            // The fourth argument is always Cooling, while the fifth carries the requested mode.
            var envelops = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling, operationMode);

            var t = tValves.Find(unitApplication);
            if (t != null && t.Name == "X")
            {
                if ((outletTemperature < t.Slicers[0]) | (splitX == false))
                {
                    foreach (var envel in envelops)
                    {
                        envel.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                        envel.Fill = false;
                        // Set inside the loop, so an empty envelope list never raises the valve
                        // alert.
                        showValveChange = true;
                    }
                }
                else
                {
                    foreach (var envel in envelops)
                    {
                        envel.SplitFromXvalue(t.Slicers, t.EnvelopeIndex);
                    }
                }
            }
            else if (t != null)
            {
                foreach (var envel in envelops)
                {
                    envel.SplitFromXvalue(t.Slicers, t.EnvelopeIndex);
                }
            }

            return envelops;
        }

        /// <summary>
        /// Reads the generic diagram for this size and model with "0" for both remaining keys and
        /// returns the value at the given index. The row must be long enough for that index, or
        /// indexing throws.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            double[] results = Generic.LoadGenericDiagram(unitCode,
                unitConfig.GetKey("size"),
                unitConfig.GetKey("model"), "0", "0");
            return results[type];
        }
        #endregion
    }
}
