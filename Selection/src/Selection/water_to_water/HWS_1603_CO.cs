/*
 * Selects and rates a water-to-water unit for one configuration code. Init binds a configuration
 * engine, and Setup fixes the temperature limits and two thermostatic valve entries. GetUnitData
 * then loads the unit's data into the shared DS structure and, when asked, calcWorkingModes runs
 * the water-to-water calculation for cooling, heating and recovery, with optional energy,
 * part-load and IPLV analysis. DS, oldComCode and the engine's current commercial code persist
 * between calls, so a repeated code skips the database load. The Update*Twout methods fit input
 * controls to limits that depend on size, application and heat recovery. loadEnvelopes shapes
 * envelopes around valve slicers and sets the flag that GetNotes turns into a warning.
 */
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using zentaVio;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    /// <summary>
    /// Holds per-code state between calls. Init must run first, since every other member reads
    /// unitConfig, unitCode and the limits that Setup sets.
    /// </summary>
    class HWS_1603_CO : _Base
    {
        /// <summary>
        /// Chosen in GetUnitData from the power_supply key and passed to the water-to-water
        /// calculator in calcWorkingModes. unitVolt is 230, 500 or 400, and nominalVolt is 400 in
        /// all three cases.
        /// </summary>
        int unitVolt;
        int nominalVolt;

        /// <summary>
        /// Set by both Init overloads; Checking corresponds to an engine bound to matches.
        /// </summary>
        eSelectionType selType;
        /// <summary>
        /// Valve entries looked up by the application key. Setup adds two entries, and their
        /// slicers set the envelope splits and the cooling user-side minimum outlet.
        /// </summary>
        Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection tValves = new Aldenex.ChillerSelector.Calculator.ThermostaticValveCollection();
        /// <summary>
        /// Captured when a code is loaded. This lets the XP10 branch in GetUnitData restore the
        /// standard gas type and EUROVENT certification on later calls without reloading.
        /// </summary>
        bool isEuroventCertified;
        Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes standardGasType;
        /// <summary>
        /// Set by loadEnvelopes when an X-valve envelope is drawn dashed. It is reset at the start
        /// of each calcWorkingModes and read by GetNotes.
        /// </summary>
        bool showValveChange;
        /// <summary>
        /// Commercial code of the data currently held in DS. Empty means nothing is cached, so the
        /// next GetUnitData reloads.
        /// </summary>
        string oldComCode = string.Empty;


        /// <summary>
        /// Builds its own engine, so isEngineLinked is false and later calls push each new
        /// commercial code into it. The stored unitCode drops ".UE", while unitConfig.UnitCode
        /// keeps it, and that suffix is what the size 1402 checks test.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // Only Checking selections bind the engine to matches; the other Init overload reads
            // this flag back to rebuild selType.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Reuses an engine owned elsewhere. With isEngineLinked true, GetUnitData,
        /// PolynomialSearchKeys, UpdateOptions and GetEnvelopes leave its commercial code as it is.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Printing;
            unitConfig = engine;

            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets the default, minimum and maximum water outlet temperatures and temperature steps
        /// for each side and mode. Heating source-side limits reuse the cooling user-side ones, and
        /// heating user-side limits reuse the cooling source-side ones. The heating defaults are
        /// set separately: 7 and 3 on the source side, 45 and 5 on the user side.
        /// </summary>
        void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 60;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;

            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = +16;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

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

            // Declares the unit as water-condensed, cooling and heating, and not gas-reversible;
            // calcWorkingModes separately marks the calculator as water-reversible.
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
            showValveChange = false;

            // The two valves are found by name. "°" and "X" match application key values, and
            // loadEnvelopes handles only "X" differently.
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("°", 4, 1));
            tValves.Add(new Aldenex.ChillerSelector.Calculator.ThermostaticValve("X", 4, 1));
        }

        /// <summary>
        /// Returns false on a parse failure, a failed load, or a heating-only unit with no heating
        /// requested, or when DS carries error messages. When the commercial code matches
        /// oldComCode the cached DS is reused; otherwise the database load runs. Either way the
        /// XP10 gas and certification adjustment, the optional calculation and the working-weight
        /// sum all run, and unitDS is pointed at DS on return.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: only the engine code is synced. When a calculation is asked for, DS is
            // refreshed through unitDS.ClearAndCopyDataButKeepingPumps, and any messages DS then
            // holds are handed to the caller and stop the call.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // DS and the caller's structure start out as the same object here. oldComCode is
                // set only after the last early return below, so a code that failed parsing or
                // loading is loaded again on the next call.
                DS = unitDS;
                oldComCode = string.Empty;

                if (isEngineLinked == false)
                    unitConfig.CommercialCode = DS.CommercialCode;

                // Size is read before the parse check below, so DS.UnitSize is set even when the
                // code fails to parse.
                DS.UnitSize = unitConfig.GetKey("size");

                // A code that fails to parse returns before ClearData, leaving the rest of DS as
                // the caller passed it.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // Example: power_supply "4" gives unitVolt 230 and nominalVolt 400. Any unlisted
                // value, including an empty key, falls to 400 and 400.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "5":
                    case "9":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // The version key fills most slots. The fourth slot is empty when heat_recovery is
                // "°"; otherwise it is built by BuildDbVersion from heat_recovery and version,
                // like the ninth slot. A false result aborts without caching the code.
                if (DS.LoadValues(unitConfig.GetKey("version"),
                                 unitConfig.GetKey("version"),
                                 unitConfig.GetKey("version"),
                                 unitConfig.IsValue("heat_recovery", "°") ? "" : zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                                 unitConfig.GetKey("heat_recovery"),
                                 unitConfig.GetKey("version"),
                                 unitConfig.GetKey("version"),
                                 unitConfig.GetKey("version"),
                                 zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                                 unitConfig.GetKey("version"),
                                 false) == false) return false;

                // ESEER is the first value of the generic diagram read by GetEfficiencyRatio.
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // Read once here from the freshly loaded data, before the XP10 branch below
                // changes the gas type or certifications.
                isEuroventCertified = CheckCertification(DS.Certifications, "EUROVENT");
                standardGasType = DS.GeneralData.CoolingCircuit.GasType;

                // Picks the drawing: "WaterFrames_Big.jpg" when the technical space is empty,
                // "WaterFrames_Big_SP.jpg" otherwise.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Units whose engine code ends in ".UE" above size 1402 cannot run in cooling, so
                // cooling is switched off. If heating is not requested either, the load stops here
                // without recording oldComCode. UpdateOptions and GetNotes apply the same test.
                if (unitConfig.UnitCode.EndsWith(".UE") && unitConfig.IsSizeGreaterThan("1402"))
                {
                    DS.Results.Cooling.ToDo = false;

                    if (!DS.Results.Heating.ToDo)
                        return false;
                }

                // Variable flow per modello 1101+
                if (!DS.EnergyData.IsEmpty() && unitConfig.IsSizeEqualToOrGreaterThan("1101"))
                {
                    // Applied first to the main energy data record and then to each extra record
                    // whose MODENE is "F". Both source and plant flow are marked variable, with
                    // their patterns.
                    if (DS.EnergyData.MODENE == "F")
                    {
                        DS.EnergyData.SourceVariableFlow = true;
                        DS.EnergyData.SourceFlowPattern = "VW";
                        DS.EnergyData.PlantVariableFlow = true;
                        DS.EnergyData.PlantFlowPattern = "VWVO";
                    }

                    foreach (var ed in DS.EnergyData.Extras)
                    {
                        if (ed.MODENE == "F")
                        {
                            ed.SourceVariableFlow = true;
                            ed.SourceFlowPattern = "VW";
                            ed.PlantVariableFlow = true;
                            ed.PlantFlowPattern = "VWVO";
                        }
                    }
                }

                oldComCode = unitDS.CommercialCode;
            }

            // Runs on every call, cached or not, so switching the XP10 option changes gas type and
            // certification without a reload. With XP10 the gas is R513A and EUROVENT is removed.
            // Otherwise the stored gas is restored, and EUROVENT is added back only when the
            // loaded data had it.
            if (hasOptionalXP10)
            {
                DS.GeneralData.CoolingCircuit.GasType = Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes.R513A;
                DS.Certifications = RemoveCertification(DS.Certifications, "EUROVENT");
            }
            else
            {
                DS.GeneralData.CoolingCircuit.GasType = standardGasType;

                if (isEuroventCertified)
                    DS.Certifications = AddCertification(DS.Certifications, "EUROVENT");
            }

            // calcWorkingModes reads and writes DS. With CalculateToo false, only the data load
            // and the adjustments above take effect.
            if (CalculateToo)
                calcWorkingModes();


            // Working weight is the empty weight plus the truncated outer and inner exchanger
            // contents; for example, 1200 + 80.6 + 45.3 gives 1325. It is set only when all three
            // values are positive. When heat_recovery is not "°", a zero recovery content sets it
            // back to 0; otherwise that content is added too.
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0 && DS.GeneralData.InnerExchanger.Content > 0)
            {
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;

                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (DS.GeneralData.RecoveryExchanger.Content == 0)
                        DS.GeneralData.Weight_working = 0;
                    else
                        DS.GeneralData.Weight_working += (int)DS.GeneralData.RecoveryExchanger.Content;
                }
            }


            // The caller's reference now points at DS, so later changes to DS are visible through
            // it. The result is true only when DS holds no error messages.
            unitDS = DS;
            return (DS.Messages.HasErrors() == false);
        }

        /// <summary>
        /// Returns the model key paired with a fixed "°", without consulting mode. Empty strings
        /// come back before initialization or when the code fails to parse. When the engine is not
        /// linked, this sets the engine's commercial code as a side effect, so callers inside this
        /// class pass unitConfig.CommercialCode to keep it unchanged.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);


            if (isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }


            string opt_1 = unitConfig.GetKey("model");
            string opt_2 = "°";

            return Tuple.Create(opt_1, opt_2);
        }

        /// <summary>
        /// Expects at least three controls, in this order: cooling source outlet, cooling user
        /// outlet, recovery outlet. The not-allowed mode is reset to None first, so moving from a
        /// large ".UE" size to an allowed one clears the cooling restriction.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (isEngineLinked == false)
                unitConfig.CommercialCode = commercial_code;


            UnitInfo.NotAllowedOperatingMode = Aldenex.ChillerSelector.Calculator.UnitInfos.NotAllowedOperatingModes.None;

            if (unitConfig.UnitCode.EndsWith(".UE") && unitConfig.IsSizeGreaterThan("1402"))
            {
                UnitInfo.NotAllowedOperatingMode = Aldenex.ChillerSelector.Calculator.UnitInfos.NotAllowedOperatingModes.Cooling;
            }


            UpdateCoolGeoTwout(ctrls[0]);
            UpdateCoolUsrTwout(ctrls[1]);
            UpdateRecoveryTwout(ctrls[2]);
        }

        /// <summary>
        /// Only the first parameter is read, as the outlet temperature, so at least one must be
        /// passed. Envelopes are built here only when the engine's code matches the requested one,
        /// with splitX false so X-valve envelopes are always dashed. A linked engine holding
        /// another code falls back to the base implementation.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (isEngineLinked == false)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode, parameters[0], false);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns an empty list unless "water_chiller" is among the searched keys. Standard and
        /// high-efficiency filters map to version "°", and the low-noise filters map to "L".
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sWWchiller referenceDS)
        {
            var _return = new List<Tuple<string, string>>();

            if (searchedKeys.Contains("water_chiller") == false)
                return _return;

            DataTable rTable;
            var versions = new List<string>();
            var coolCapacity = Tuple.Create(0, 0);
            var heatCapacity = Tuple.Create(0, 0);

            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency"))
                versions.Add("°");

            if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency"))
                versions.Add("L");

            // Capacity windows are the asked capacity minus and plus its percentage tolerance,
            // truncated to int; for example, 100 asked with tolerance 10 gives (90, 110). A window
            // stays (0, 0) when nothing is asked.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                coolCapacity = Tuple.Create(
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))));

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                heatCapacity = Tuple.Create(
                    (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0))));


            // FindUnitRange returns candidate sizes; a null table or one with no rows ends the
            // search with an empty list.
            rTable = FindUnitRange(unitCode, versions.ToArray(), coolCapacity, heatCapacity, null);

            if (rTable == null || rTable.Rows.Count == 0) return _return;


            // keys is the engine's chosen option list, reused and overwritten for each candidate.
            // Slot 0 is set to the row's size, and the version and application slots are set by
            // index.
            var keys = unitConfig.GetChosenOptions();
            List<Aldenex.ChillerSelector.Calculator.Envelope> heatingEnvelopes;
            bool stop = false;


            foreach (DataRow row in rTable.Rows)
            {
                keys[0] = row["Size"].ToString();

                foreach (var version in versions)
                {
                    keys[unitConfig.GetKeyIndex("version")] = version;

                    stop = false;
                    // Applications are tried in the engine's list order. Once one fits, stop skips
                    // the rest for this size and version, so each size-version pair adds at most
                    // one entry.
                    foreach (var application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (stop) continue;

                        keys[unitConfig.GetKeyIndex("application")] = application;

                        if (unitConfig.CheckConfiguration(keys))
                        {
                            // Both envelope sets load with splitX true, which may set
                            // showValveChange as a side effect. A candidate fits when the
                            // reference cooling user-side outlet is inside the cooling envelopes'
                            // X range and the reference heating source-side outlet is inside the
                            // heating envelopes' Y range.
                            var coolingEnvelopes = loadEnvelopes(keys[unitConfig.GetKeyIndex("size")], string.Empty, keys[unitConfig.GetKeyIndex("application")], eCalcWhere.Cooling, referenceDS.Results.Cooling.InnerExchanger.OutletTemperature);
                            heatingEnvelopes = loadEnvelopes(keys[unitConfig.GetKeyIndex("size")], string.Empty, keys[unitConfig.GetKeyIndex("application")], eCalcWhere.Heating, referenceDS.Results.Heating.InnerExchanger.OutletTemperature);

                            if (coolingEnvelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature)
                                && heatingEnvelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                            {
                                // Each entry pairs the engine's unit code with the unit name
                                // followed by all option keys joined without separators.
                                _return.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", keys.ToArray())));
                                stop = true;
                            }
                        }
                    }
                }
            }


            return _return;
        }

        /// <summary>
        /// Compares dimension C against maxLength scaled by 1000 in metric mode or by 304.8
        /// otherwise; for maxLength 3 the limit is 3000 or 914.4. A zero dimension never counts as
        /// too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            var c = DS.GeneralData.Dimensions.C;
            if (c == 0) return false;

            if (MySession.Current.AppSystem.IsMetricLength())
                return c > maxLength * 1000;
            else
                return c > maxLength * 304.8;
        }

        /// <summary>
        /// Returns null until both DS and the engine exist. It passes cooling and heating
        /// capacities with each exchanger's inlet and outlet temperatures, circuit and compressor
        /// counts, and exchanger connections. The two trailing groups of null and zero arguments
        /// are passed as given.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
                return null;

            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10,
                DS.Results.Cooling.Capacity,
                DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.Results.Heating.Capacity,
                DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber,
                DS.GeneralData.CoolingCircuit.CompressorNumber,
                DS.GeneralData.OuterExchanger.Connections(),
                DS.GeneralData.InnerExchanger.Connections(),
                null, 0, 0, 0.0, 0, 0.0,
                null, 0, 0, 0.0, 0, 0.0,
                mSystem_converter);
        }

        /// <summary>
        /// Only warnings are produced; with warningOnly false the list is empty. The valve alert
        /// reflects showValveChange from the most recent envelope loading.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var _return = new List<baseElement>();

            if (DS == null) return _return;

            if (warningOnly)
            {
                if (unitConfig.UnitCode.EndsWith(".UE") && unitConfig.IsSizeGreaterThan("1402"))
                    _return.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "alert_heatingOnly", language)));

                if (showValveChange)
                    _return.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
            }

            return _return;
        }

        #region Specific methods

        /// <summary>
        /// Out-of-range values are reset, not trimmed: a value outside the range goes back to the
        /// default 35. The range is 20 to 60, with the top lowered to 55 for size 2802, so 58 on
        /// that size becomes 35.
        /// </summary>
        void UpdateCoolGeoTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double minTwout = COOLING_GEO_WATER_OUT_MIN;
            double maxTwout = COOLING_GEO_WATER_OUT_MAX;
            double defaultTwout = COOLING_GEO_WATER_OUT;

            // Rounding to five decimals keeps a tiny floating-point excess, such as 60.0000000001,
            // from counting as out of range.
            double _current = System.Math.Round(tbox.value, 5);

            if (unitConfig.IsSizeEqualTo("2802")) maxTwout = 55;

            if (_current < minTwout || _current > maxTwout)
                tbox.value = defaultTwout;

            tbox.minimum_value = minTwout;
            tbox.maximum_value = maxTwout;
        }

        /// <summary>
        /// Range -8 to 16 with default 7. For application "°" the minimum is that valve's first
        /// slicer instead of -8. The control's minimum and maximum are rewritten on every call.
        /// </summary>
        void UpdateCoolUsrTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double minTwout = COOLING_USR_WATER_OUT_MIN;
            double maxTwout = COOLING_USR_WATER_OUT_MAX;
            double defaultTwout = COOLING_USR_WATER_OUT;


            double _current = System.Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "°"))
                minTwout = tValves.Find(unitConfig.GetKey("application")).Slicers[0];

            if (_current < minTwout || _current > maxTwout)
                tbox.value = defaultTwout;

            tbox.minimum_value = minTwout;
            tbox.maximum_value = maxTwout;
        }

        /// <summary>
        /// Range 40 to 60 with default 45. Heat recovery "D" lowers the top to 50, so a stored 55
        /// is reset to 45.
        /// </summary>
        void UpdateRecoveryTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double minTwout = RECOVERY_WATER_OUT_MIN;
            double maxTwout = RECOVERY_WATER_OUT_MAX;
            double defaultTwout = RECOVERY_WATER_OUT;


            double _current = System.Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "D")) maxTwout = 50;

            if (_current < minTwout || _current > maxTwout)
                tbox.value = defaultTwout;

            tbox.minimum_value = minTwout;
            tbox.maximum_value = maxTwout;
        }

        /// <summary>
        /// Requires DS loaded by GetUnitData. Builds the cooling, heating and recovery inputs, runs
        /// the water-to-water calculator on DS and appends its messages. In Standard calculation
        /// mode it stops there; otherwise it adds energy analysis, part-load rows for cooling and
        /// heating, and the cooling IPLV.
        /// </summary>
        void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater aldenexWWC;
            Aldenex.ChillerSelector.WaterToWater.UnitInfo coolingInfo = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo heatingInfo = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo recoveryInfo = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();

            double unloadingPerc = 1;


            // Reset here so only envelopes loaded during this run can raise the valve warning.
            showValveChange = false;

            #region Chiller
            // The fixed outlet defaults and temperature step limits from Setup fill these inputs,
            // while exchanger K coefficients and flow limits come from the loaded data.
            coolingInfo.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            coolingInfo.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            coolingInfo.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            coolingInfo.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            coolingInfo.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            coolingInfo.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            coolingInfo.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            coolingInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            coolingInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            coolingInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            coolingInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            coolingInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            coolingInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            coolingInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            coolingInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            coolingInfo.Capacity = DS.GeneralData.Cooling.Capacity;
            coolingInfo.Power = DS.GeneralData.Cooling.Power;
            coolingInfo.Current = DS.GeneralData.Cooling.Current;

            coolingInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);
            #endregion

            #region Heater
            if (DS.Results.Heating.ToDo)
            {
                // Heating starts as a deep copy of the cooling inputs, so it keeps their exchanger
                // settings and nominal values; only the polynomials and envelopes are replaced.
                // When heating is not requested, heatingInfo stays a fresh empty UnitInfo.
                heatingInfo = coolingInfo.DeepCopy<Aldenex.ChillerSelector.WaterToWater.UnitInfo>();

                heatingInfo.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
                heatingInfo.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);

                heatingInfo.envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.OutletTemperature);
            }
            #endregion

            #region Recovery
            if (DS.Results.Recovery.ToDo)
            {
                // Heat recovery "D" uses the partial recovery polynomial with Power -1; any other
                // value uses the total recovery polynomial. Recovery fills only the inner
                // exchanger.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recoveryInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    recoveryInfo.Power = -1;
                }
                else
                {
                    recoveryInfo.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                }

                recoveryInfo.Capacity = DS.GeneralData.Recovery.Capacity;

                recoveryInfo.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryInfo.inner_exchanger.DT = RECOVERY_WATER_DT;
                recoveryInfo.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryInfo.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryInfo.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryInfo.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryInfo.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }
            #endregion

            // The second and fifth inputs are passed as null.
            aldenexWWC = new Aldenex.ChillerSelector.WaterToWater(coolingInfo, null, heatingInfo, recoveryInfo, null, nominalVolt, unitVolt, DS.CalculationRule);
            aldenexWWC.IsWaterReversible = true;
            aldenexWWC.HasOptionalXP10 = hasOptionalXP10;
            aldenexWWC.SkipStatusOnErrors = SkipStatusOnErrors;
            aldenexWWC.Run(DS);

            DS.Messages.AddRange(aldenexWWC.Messages);

            // Standard mode skips the energy analysis, part load and IPLV below.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Standard)
                return;


            #region Energy
            // One key pair, taken in cooling mode, serves both energy analyses, both part-load
            // calculations and the IPLV.
            var polyKeys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // Each energy analysis runs only when its mode succeeded and partLoad.CanPartload
            // accepts this size and key pair.
            if (DS.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling))
                aldenexWWC.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, 1, true);

            if (DS.Results.Heating.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating))
                aldenexWWC.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, polyKeys.Item1, polyKeys.Item2, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, 1, true);
            #endregion

            #region Part Load
            part_load.hasOptionalXP10 = hasOptionalXP10;
            // The first part-load row is seeded with the full-load water flows, temperatures and
            // steps before partLoad.Calculate fills the rows.
            if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status)
            {
                DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;

                DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;


                bool lowCondenserFlowLimitIsReached;
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, DS.Results.Cooling.PartLoadData,
                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out lowCondenserFlowLimitIsReached,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, unloadingPerc,
                    null, null, true,
                    Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, DS.CalculationRule);

                // When the first row is the 100% load point, its capacity, power and EER are
                // replaced by the full-load results, so it agrees with the main calculation.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                // The out flag from Calculate becomes a cooling message about the condenser
                // low-temperature limit.
                if (lowCondenserFlowLimitIsReached)
                    DS.Messages.Add(new CalculationMessage()
                    {
                        where = eCalcWhere.Cooling,
                        message = eCalcMessages.PartLoadLowTemperature_Condenser
                    });
            }

            // Heating follows the same steps as cooling, with the heating temperature steps and
            // operating mode. The capacity and power passed to Calculate are the cooling nominal
            // values from GeneralData.
            if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
            {
                DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;

                DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;


                bool lowCondenserFlowLimitIsReached;
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, DS.Results.Heating.PartLoadData,
                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN, out lowCondenserFlowLimitIsReached,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, unloadingPerc,
                    null, null, true,
                    Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, DS.CalculationRule);

                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                if (lowCondenserFlowLimitIsReached)
                    DS.Messages.Add(new CalculationMessage()
                    {
                        where = eCalcWhere.Heating,
                        message = eCalcMessages.PartLoadLowTemperature_Condenser
                    });
            }

            // IPLV is computed for cooling only. It receives deep copies of the pump lists rather
            // than the lists held in DS.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                DS.Results.Cooling.OuterPumps.DeepCopy<List<Aldenex.ChillerSelector.pumpData>>(), DS.Results.Cooling.InnerPumps.DeepCopy<List<Aldenex.ChillerSelector.pumpData>>(), true, zentaVio.Generic.AHRI_RULE_FOR_50HZ);
            #endregion
        }

        /// <summary>
        /// Loads polynomial coefficients for the current size and the cooling key pair. Heating
        /// types are remapped to their cooling counterparts, but the outlet water comes from the
        /// heating source-side exchanger; for example, HeatingAbsorbed loads the CoolingAbsorbed
        /// polynomial at the heating outlet. Partial recovery uses the cooling source side, total
        /// recovery uses the recovery exchanger, and any other type passes NaN.
        /// </summary>
        double[] loadPolyData(ePolyType unitType)
        {
            double outletWater;
            var polyKeys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);


            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.PartialRecoveryCapacity:
                    outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                        COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;
                case ePolyType.HeatingCapacity:
                    unitType = ePolyType.CoolingCapacity;
                    outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                              HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                case ePolyType.HeatingAbsorbed:
                    unitType = ePolyType.CoolingAbsorbed;
                    outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                              HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                case ePolyType.TotalRecoveryCapacity:
                    outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Recovery.InnerExchanger.InletTemperature, DS.Results.Recovery.InnerExchanger.OutletTemperature,
                              RECOVERY_WATER_DT, DS.Results.Recovery.InnerExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                default:
                    outletWater = double.NaN;
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, outletWater);
        }

        /// <summary>
        /// Uses the engine's current size and application key, with an empty version.
        /// </summary>
        List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode, double outletTemperature, bool splitX = true)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), string.Empty, unitConfig.GetKey("application"), operationMode, outletTemperature, splitX);
        }
        /// <summary>
        /// Loads envelopes for the given size and operation mode and shapes them by the
        /// application's valve. For "X", an outlet below the first slicer, or splitX false, draws
        /// every envelope dashed and unfilled and sets showValveChange. Otherwise, and for every
        /// other valve, each envelope is split at the valve's slicers using its envelope index.
        /// With an empty envelope list the flag stays unchanged.
        /// </summary>
        List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, eCalcWhere operationMode, double outletTemperature, bool splitX = true)
        {
            var envelopes = LoadEnvelopes(unitCode, unitSize, unitVersion, eCalcWhere.Cooling, operationMode);

            var valve = tValves.Find(unitApplication);

            if (valve.Name == "X")
            {
                if (outletTemperature < valve.Slicers[0] || splitX == false)
                {
                    foreach (var item in envelopes)
                    {
                        item.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                        item.Fill = false;
                        showValveChange = true;
                    }
                }
                else
                {
                    foreach (var item in envelopes)
                        item.SplitFromXvalue(valve.Slicers, valve.EnvelopeIndex);
                }
            }
            else
            {
                foreach (var item in envelopes)
                    item.SplitFromXvalue(valve.Slicers, valve.EnvelopeIndex);
            }

            return envelopes;
        }

        /// <summary>
        /// Reads the generic diagram for the current size and version, with both remaining keys
        /// "0", and returns the value at index type; 0 gives the ESEER used in GetUnitData.
        /// </summary>
        double GetEfficiencyRatio(int type)
        {
            var values = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0");
            return values[type];
        }

        #endregion
    }
}
