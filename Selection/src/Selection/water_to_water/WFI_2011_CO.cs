/*
 * Sizes and calculates one water-to-water unit family: a configuration engine turns a commercial
 * code into option keys, and those keys select database data, performance polynomials and
 * operating envelopes. One of the two Init overloads must run first, because it binds the engine
 * and calls Setup, which fills the default temperature limits that every later method reads.
 * GetUnitData loads data into DS and keeps it cached under oldComCode. It then runs
 * calcWorkingModes, which passes exchanger limits, polynomials and envelopes to the WaterToWater
 * engine. After that it adjusts message severity and adds energy analysis, part-load and IPLV
 * figures. UpdateOptions clamps the UI temperature fields, and GetAvailableUnits lists candidate
 * configurations that pass the configuration check and the envelope check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using zentaVio;
using static zentaVio.Generic;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using Funct = zentaVio.Generic;

namespace Selection.water_to_water
{
    #region  * WFI 2011 Cooling Only * 

    /// <summary>
    /// Holds the cached data set DS and the configuration engine between calls. The same instance
    /// therefore serves repeated GetUnitData, UpdateOptions and GetEnvelopes calls for the code
    /// that was last loaded.
    /// </summary>
    internal class WFI_2011_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data DS currently holds. It is emptied before a reload and set
        /// again only after a successful load, so any early return during loading forces a full
        /// reload on the next call.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both are set to 400 during a reload and passed to the WaterToWater constructor as
        /// nominal and unit voltage.
        /// </summary>
        private int unitVolt, nominalVolt;
        /// <summary>
        /// Only Checking changes behaviour here: it lets the Update*Twout methods take their maxima
        /// from the unit's envelopes instead of the fixed Setup limits.
        /// </summary>
        private eSelectionType selType;

        #region Inits

        /// <summary>
        /// Builds a private engine for this unit. isEngineLinked is false, so later calls push
        /// their commercial code into the engine themselves. BindToMatches is true only for a
        /// Checking selection.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // ".UE" is removed from every place it occurs in unitCode, while the engine below
            // still receives the unchanged unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            bool checkAllMatches = (sel_type == eSelectionType.Checking);

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = checkAllMatches;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine owned elsewhere. Only two selection types can result: Checking when the
        /// engine binds to matches, SizingStandard otherwise. With isEngineLinked true,
        /// GetUnitData, UpdateOptions and the other methods leave the engine's CommercialCode
        /// alone.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = (engine.UnitCode.Replace(".UE", ""));
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.SizingStandard);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Must run before any calculation or control update, because calcWorkingModes,
        /// loadPolyData and the Update*Twout methods read these fields. Heating limits reuse the
        /// cooling limits crosswise: the heating outer exchanger gets the cooling user-side range,
        /// and the heating user side gets the cooling outer range.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            // Minimum and Maximum of Twout Cooling Outer Exchanger
            COOLING_GEO_WATER_OUT_MIN = 20.0;
            COOLING_GEO_WATER_OUT_MAX = 55.0;
            // Default condenser outlet is 20 + 15 = 35.
            COOLING_GEO_WATER_OUT = COOLING_GEO_WATER_OUT_MIN + 15.0;
            COOLING_GEO_WATER_DT_MIN = 2.0;
            COOLING_GEO_WATER_DT_MAX = 20.0;
            COOLING_GEO_WATER_DT = 5.0;

            // Minimum and Maximum of Twout Cooling Inner Exchanger
            COOLING_USR_WATER_OUT_MIN = -8.0;
            COOLING_USR_WATER_OUT_MAX = 16.0;
            // Default chilled-water outlet is -8 + 15 = 7.
            COOLING_USR_WATER_OUT = COOLING_USR_WATER_OUT_MIN + 15.0;
            COOLING_USR_WATER_DT_MIN = 3.0;
            COOLING_USR_WATER_DT_MAX = 15.0;
            COOLING_USR_WATER_DT = 5.0;

            // Minimum and Maximum of Twout Heating Outer Exchanger
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            // Built from the cooling user minimum, so the heating source default is also -8 + 15 =
            // 7.
            HEATING_GEO_WATER_OUT = COOLING_USR_WATER_OUT_MIN + 15.0;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3.0;

            // Minimum and Maximum of Twout Heating Inner (user) Exchanger
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            // Default heating user outlet is 20 + 25 = 45.
            HEATING_USR_WATER_OUT = COOLING_GEO_WATER_OUT_MIN + 25.0;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5.0;

            // Minimum and Maximum of Twout Recovery Inner Exchanger
            RECOVERY_WATER_OUT_MIN = 40.0;
            RECOVERY_WATER_OUT_MAX = 50.0;
            // Default recovery outlet is 40 + 5 = 45, inside the 40..50 range.
            RECOVERY_WATER_OUT = RECOVERY_WATER_OUT_MIN + 5.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            // Fixed unit classification, set again on every Init.
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
        }

        #endregion

        #region Base Propriety and Calculation

        /// <summary>
        /// Works on one of two paths. When the commercial code matches oldComCode, the cached DS is
        /// reused and the load is skipped. Otherwise DS is rebuilt from the database. In both cases
        /// calcWorkingModes runs when CalculateToo is true, the caller's structure then receives
        /// DS, and the result is true unless DS.Messages reports errors.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: the unit's data for this code is already in DS from an earlier successful
            // load.
            if (oldComCode == unitDS.CommercialCode) // Not changing unit parameters, check if unit is not calculable
            {
                // PolynomialSearchKeys, UpdateOptions and GetEnvelopes can switch an unlinked
                // engine to another code between calls, so the engine is pointed back at this code
                // before any GetKey lookup.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);

                    // Any message already in DS at this point stops the call before
                    // calcWorkingModes, and the caller receives exactly those messages.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false; // Not suitable for calculation, returning immediately
                    }
                }
            }
            else
            {
                // DS now refers to the caller's structure and becomes the cache for this commercial
                // code once it has loaded.
                DS = unitDS;
                // Cleared first so that the returns after a parsing error or a failed LoadValues
                // leave no cache behind for this code.
                oldComCode = string.Empty;

                // Set commercial code
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                // Response for Unit Size
                DS.UnitSize = unitConfig.GetKey("size");
                // A code the engine cannot parse ends the call here, before ClearData, with DS
                // already referring to the caller's structure.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                // Reset data
                DS.ClearData();

                // Set prices
                DS.rateItaly = unitConfig.UnitRateIta;
                // Both price rates come straight from the engine for the chosen configuration.
                DS.rateForeign = unitConfig.UnitRateExp;

                // Load voltage
                nominalVolt = 400;
                // Nominal and unit voltage are equal, so the engine receives no voltage difference
                // to correct for.
                unitVolt = 400;

                // Retrieve data
                if (!DS.LoadValues
                                     (
                                          // Fixed data
                                          Funct.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("refrigerant")),
                                          // Medium data
                                          Funct.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("refrigerant")),
                                          // Dimensions and weights
                                          Funct.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("application"), unitConfig.GetKey("refrigerant")),
                                          // Check for heat recovery
                                          unitConfig.IsValue("heat_recovery", "°") ? "" : Funct.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("refrigerant")),
                                          unitConfig.GetKey("heat_recovery"),
                                          // Chiller Prices
                                          Funct.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("application"), unitConfig.GetKey("refrigerant")),
                                          // Pump Prices
                                          Funct.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("refrigerant")),
                                          Funct.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("setup")),
                                          Funct.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("setup"), unitConfig.GetKey("heat_recovery")),
                                          // None
                                          string.Empty,
                                          false
                                      ))
                {
                    // The LoadValues keys are built from model, version, refrigerant, application,
                    // setup and heat_recovery. The heat recovery key is an empty string when
                    // heat_recovery is "°". A false result aborts the call with oldComCode still
                    // empty.
                    return false; // abort
                }

                // Any heat_recovery option other than "°" blanks both outer exchanger connection
                // strings after loading.
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    DS.GeneralData.OuterExchanger.ConnectionsIn = string.Empty;
                    DS.GeneralData.OuterExchanger.ConnectionsOut = string.Empty;
                }

                // Dimension drawings
                if (DS.UnitSize.EndsWith("1")) DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else if (DS.UnitSize.EndsWith("2")) DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Check if there are Variable Speed for Free Cooling
                if (!DS.EnergyData.IsEmpty())
                {
                    // A MODENE of "F" switches the main energy record to variable source and plant
                    // flow, with patterns "VW" and "VWVO". Nothing here runs when the energy data
                    // is empty.
                    if (DS.EnergyData.MODENE == "F")
                    {
                        DS.EnergyData.SourceVariableFlow = true;
                        DS.EnergyData.SourceFlowPattern = "VW";
                        DS.EnergyData.PlantVariableFlow = true;
                        DS.EnergyData.PlantFlowPattern = "VWVO";
                    }

                    // Each extra energy record gets the same "F" rule independently of the main
                    // record.
                    foreach (EnergyData.ExtraData _extra in DS.EnergyData.Extras)
                    {
                        if (_extra.MODENE == "F")
                        {
                            _extra.SourceVariableFlow = true;
                            _extra.SourceFlowPattern = "VW";
                            _extra.PlantVariableFlow = true;
                            _extra.PlantFlowPattern = "VWVO";
                        }
                    }
                }
                // Reached only after every load step succeeded, so this is the single place that
                // marks DS as valid for this code.
                oldComCode = unitDS.CommercialCode;
            }

            // Runs on both the cached and the reloaded path, so the current operating conditions
            // in DS are recalculated even when no data was reloaded.
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // The caller's reference receives DS, so results computed above become visible to the
            // caller.
            unitDS = DS;
            return (!DS.Messages.HasErrors());
        }

        /// <summary>
        /// Returns (model, refrigerant) from the engine as the key pair for polynomial and
        /// part-load lookups. The mode argument is not read. An empty pair comes back before Init
        /// or when the code cannot be parsed. For an unlinked engine this call also switches the
        /// engine's commercial code as a side effect.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            var res0 = unitConfig.GetKey("model");
            var res1 = unitConfig.GetKey("refrigerant");

            return Tuple.Create(res0, res1);
        }

        /// <summary>
        /// Expects at least six controls in (inlet, outlet) pairs: condenser at 0/1, evaporator at
        /// 2/3, recovery at 4/5. Fewer controls make the indexing throw.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

           UpdateCondenserTwout(ctrls[0], ctrls[1]);
           UpdateEvaporatorTwout(ctrls[2], ctrls[3]);
           UpdateRecoveryTwout(ctrls[4], ctrls[5]);
        }

        /// <summary>
        /// An unlinked engine is always switched to the requested code first, so it always takes
        /// the local envelope path. A linked engine already on another code is handed to the base
        /// implementation. The extra parameters are not forwarded on either path.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Lists (unit code, unit name plus concatenated option values) for every database row that
        /// yields a valid configuration inside the reference envelopes. The list comes back empty
        /// when "water_chiller" is not among the searched keys or when no rows are found.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> output = new List<Tuple<string, string>>();
            DataTable allUnits;
            List<string> setupToLook = new List<string>(), versionToLook = new List<string>();
            var capRange = new Tuple<int, int>(0, 0);
            var heatCapRange = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("water_chiller"))
            {
                return output;
            }

            // Not all unit allow gas reversing
            if (searchedKeys.Contains("gas-"))
            {
                if (!searchedKeys.Contains("gas-R134a") || !searchedKeys.Contains("gas-R513A"))
                {
                    return output;
                }
            }

            // start and count select refrigerant options by index: by default the first two
            // (indexes 0 and 1), "gas-R134a" only index 0, "gas-R513A" only index 1. When both
            // keys are present, R513A is checked last and wins. The default path needs at least
            // two refrigerant options.
            var gases = unitConfig.GetKeyOptionList("refrigerant");
            var start = 0;
            var count = 2;
            if (searchedKeys.Contains("gas-R134a"))
            {
                start = 0;
                count = 1;
            }
            if (searchedKeys.Contains("gas-R513A"))
            {
                start = 1;
                count = 1;
            }
            
            // Each version string holds three space-separated tokens, read back at 354–357 as
            // model, version and refrigerant. "H ° " + gases[i], for example, splits into model
            // "H", version "°" and the gas name. Standard versions use version token "°".
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-lownoise-standard"))
            {
                for (int i = start; i < (start + count); i++)
                {
                    versionToLook.Add("° ° " + gases[i]);
                    versionToLook.Add("H ° " + gases[i]);
                }
            }

            // High-efficiency versions use version token "A", again for both model tokens "°" and
            // "H".
            if (searchedKeys.Contains("version-highefficiency") || searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                for (int i = start; i < (start + count); i++)
                {
                    versionToLook.Add("° A " + gases[i]);
                    versionToLook.Add("H A " + gases[i]);
                }
            }

            // Setup token "°" covers the normal versions and "L" the low-noise ones. Both are
            // tried when both kinds were searched.
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency"))
            {
                setupToLook.Add("°");
            }

            if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                setupToLook.Add("L");
            }

            // Each capacity range scales the asked capacity by (1 - tolerance/100) and (1 +
            // tolerance/100). A range stays (0, 0) when nothing was asked in that mode.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                               referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heatCapRange = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                                                   referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));
            }

            // The final argument is null. Rows must provide "Size" and "Version" columns, because
            // the loop below reads both.
            allUnits = Funct.FindUnitRange(unitCode, versionToLook.ToArray(), capRange, heatCapRange, null);

            if (allUnits == null || allUnits.Rows.Count == 0)
            {
                return output;
            }

            // Starts from the options currently chosen in the engine and overwrites only size,
            // model, version, refrigerant, setup and application. Every other option keeps its
            // current value in each candidate.
            var configuration = unitConfig.GetChosenOptions();
            
            foreach (DataRow row in allUnits.Rows)
            {
                // Index 0 receives the row's size directly. The envelope loads below read the size
                // through GetKeyIndex("size").
                configuration[0] = row["Size"].ToString();
                var allVersion = row["Version"].ToString().Split(' ');
                configuration[unitConfig.GetKeyIndex("model")] = allVersion[0];
                configuration[unitConfig.GetKeyIndex("version")] = allVersion[1];
                configuration[unitConfig.GetKeyIndex("refrigerant")] = allVersion[2];

                // found is reset for each setup, so every setup stops at the first application
                // that passes. Each row therefore adds at most one entry per setup.
                bool found = false;
                
                foreach (var setup in setupToLook)
                {
                    configuration[unitConfig.GetKeyIndex("setup")] = setup;
                    found = false;

                    foreach (var application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (!found)
                        {
                            configuration[unitConfig.GetKeyIndex("application")] = application;

                            // Combinations the engine rejects are skipped without loading
                            // envelopes.
                            if (unitConfig.CheckConfiguration(configuration))
                            {
                                // These envelope loads build the version without the refrigerant,
                                // so both gases of a model and version share the same envelopes.
                                var envelopeCool = loadEnvelopes(configuration[unitConfig.GetKeyIndex("size")],
                                                                 Funct.BuildDbVersion(
                                                                     configuration[unitConfig.GetKeyIndex("model")],
                                                                     configuration[unitConfig.GetKeyIndex("version")],
                                                                     configuration[unitConfig.GetKeyIndex("application")])
                                                                 , eCalcWhere.Cooling);

                                var envelopeHeat = loadEnvelopes(configuration[unitConfig.GetKeyIndex("size")],
                                                                 Funct.BuildDbVersion(
                                                                     configuration[unitConfig.GetKeyIndex("model")],
                                                                     configuration[unitConfig.GetKeyIndex("version")],
                                                                     configuration[unitConfig.GetKeyIndex("application")])
                                                                 , eCalcWhere.Heating);

                                // Cooling is checked on the X axis against the user-side outlet
                                // temperature, and heating on the Y axis against the
                                // outer-exchanger outlet temperature of the reference data.
                                if (envelopeCool.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) &&
                                    envelopeHeat.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                                {
                                    // The display name is UnitName followed by all option values
                                    // joined with no separator.
                                    output.Add(
                                               new Tuple<string, string>(unitConfig.UnitCode,
                                                                         unitConfig.UnitName + string.Join(string.Empty, configuration.ToArray()))
                                              );

                                    found = true;
                                }
                            }
                        }
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Dimension C is compared with the allowed length. A value of 0 means no dimension data
        /// and never counts as too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            var measure = DS.GeneralData.Dimensions.C;

            if (measure == 0) return false;
            // The limit is scaled by 1000 on metric systems and by 304.8, the millimetres in a
            // foot, otherwise, so C is compared in the same unit as the scaled limit.
            if (MySession.Current.AppSystem.IsMetricLength())
            {
                return (measure > (maxLength * 1000));
            }
            else
            {
                return (measure > (maxLength * 304.8));
            }
        }

        /// <summary>
        /// Returns null before any data or engine exists. Otherwise it passes the current cooling
        /// and heating results, circuit and compressor counts, and both exchangers' connections to
        /// the shared document builder.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null) return null;

            return
                  Funct.GetTechnicalDocument(language, unitConfig, "model", false,
                                             // cooling
                                             DS.Results.Cooling.Capacity,
                                             DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                                             DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                             // heating
                                             DS.Results.Heating.Capacity,
                                             DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                                             DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                                             // recovery
                                             DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                                             // accessories (set to null in order to let the function select AR* options according to unitConfig)
                                             null, 0, 0, 0.0, 0, 0.0, null, 0, 0, 0.0, 0, 0.0,
                                             mSystem_converter
                                            );
        }

        /// <summary>
        /// Keeps the condenser outlet field within 20..55, or within the heating envelopes' highest
        /// Y value when checking. An out-of-range outlet is reset to the default while the previous
        /// rise is kept. Example: inlet 30 and outlet 60 give a rise of 30, so the outlet becomes
        /// 35 and the inlet 5. The inlet maximum then becomes 55 - 2 = 53.
        /// </summary>
        private void UpdateCondenserTwout(control_item tbox_win, control_item tbox_wout)
        {
            double tMin = COOLING_GEO_WATER_OUT_MIN;
            double tMax = COOLING_GEO_WATER_OUT_MAX;
            double tCur = COOLING_GEO_WATER_OUT;

            // Rounded to five decimals so that tiny floating-point residue exactly at a bound does
            // not trigger a reset.
            var ctrlValue = Math.Round(tbox_wout.value, 5);

            if (selType == eSelectionType.Checking)
            {
                tMax = loadEnvelopes(eCalcWhere.Heating).Max(envelope => envelope.MaxY());
                // Only lowers the default, so the reset value never lies above an envelope-derived
                // maximum.
                if (tCur > tMax) tCur = tMax;
            }

            // The non-short-circuit | evaluates both comparisons, which gives the same result as
            // || here.
            if (ctrlValue < tMin | ctrlValue > tMax)
            {
                var deltaT = Math.Round(tbox_wout.value - tbox_win.value, 2);

                tbox_wout.value = tCur;
                tbox_win.value = tCur - deltaT;
            }

            tbox_wout.minimum_value = tMin;
            tbox_wout.maximum_value = tMax;
            tbox_win.maximum_value = tMax - COOLING_GEO_WATER_DT_MIN;
        }

        /// <summary>
        /// Same scheme for the chilled-water side, except that the inlet is above the outlet.
        /// Example: outlet 20 and inlet 25 exceed the maximum of 16, so the drop of 5 is kept:
        /// outlet 7, inlet 12. The inlet maximum becomes 16 + 15 = 31.
        /// </summary>
        private void UpdateEvaporatorTwout(control_item tbox_win, control_item tbox_wout)
        {
            double tMin = COOLING_USR_WATER_OUT_MIN;
            double tMax = COOLING_USR_WATER_OUT_MAX;
            double tCur = COOLING_USR_WATER_OUT;

            var ctrlValue = Math.Round(tbox_wout.value, 5);

            if (selType == eSelectionType.Checking)
            {
                // When checking, the ceiling is the largest X value across the cooling envelopes,
                // the same axis GetAvailableUnits tests against the user outlet.
                tMax = loadEnvelopes(eCalcWhere.Cooling).Max(envelope => envelope.MaxX());
                if (tCur > tMax) tCur = tMax;
            }

            if (ctrlValue < tMin | ctrlValue > tMax)
            {
                var deltaT = Math.Round(tbox_win.value - tbox_wout.value, 2);

                tbox_wout.value = tCur;
                tbox_win.value = tCur + deltaT;
            }

            tbox_wout.minimum_value = tMin;
            tbox_wout.maximum_value = tMax;
            tbox_win.maximum_value = tMax + COOLING_USR_WATER_DT_MAX;
        }

        /// <summary>
        /// Limits the recovery outlet to 40..50. Only a checking selection with heat_recovery "T"
        /// replaces both bounds with the cooling envelopes' Y range. Example with the fixed bounds:
        /// inlet 55 and outlet 60 give a rise of 5, so the outlet becomes 45 and the inlet 40. The
        /// inlet maximum is 50 - 3 = 47.
        /// </summary>
        private void UpdateRecoveryTwout(control_item tbox_win, control_item tbox_wout)
        {
            double tMin = RECOVERY_WATER_OUT_MIN;
            double tMax = RECOVERY_WATER_OUT_MAX;
            double tCur = RECOVERY_WATER_OUT;

            var ctrlValue = Math.Round(tbox_wout.value, 5);

            if (selType == eSelectionType.Checking && unitConfig.IsValue("heat_recovery", "T"))
            {
                var envelope = loadEnvelopes(eCalcWhere.Cooling);
                // Minimum and maximum both come from the Y axis of the cooling envelopes.
                tMin = envelope.Min(item => item.MinY());
                tMax = envelope.Max(item => item.MaxY());
                if (tCur > tMax) tCur = tMax;
            }

            if (ctrlValue < tMin | ctrlValue > tMax)
            {
                var deltaT = Math.Round(tbox_wout.value - tbox_win.value, 2);

                tbox_wout.value = tCur;
                tbox_win.value = tCur - deltaT;
            }

            tbox_wout.minimum_value = tMin;
            tbox_wout.maximum_value = tMax;
            tbox_win.maximum_value = tMax - RECOVERY_WATER_DT_MIN;
        }

        #endregion

        #region Calculation

        // Calculation of Water to Water External parameters required
        private void calcWorkingModes()
        {
            // Runs the operating-point calculation, then stops early when only the operating point
            // is wanted. Otherwise it adds energy analysis, part load and IPLV, each writing into
            // DS.
            WaterToWater WW;

            WaterToWater.UnitInfo dsCool = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo dsHeat = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo dsRecov = new WaterToWater.UnitInfo();

            // Cooling
            dsCool.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            dsCool.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            dsCool.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            dsCool.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            dsCool.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            dsCool.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            dsCool.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            dsCool.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            dsCool.inner_exchanger.DT = COOLING_USR_WATER_DT;
            dsCool.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            dsCool.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            dsCool.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            dsCool.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            dsCool.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // loadPolyData reads the inlet and outlet temperatures already stored in DS.Results,
            // so those must hold the requested conditions before this point.
            dsCool.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            dsCool.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            dsCool.Capacity = DS.GeneralData.Cooling.Capacity;
            dsCool.Power = DS.GeneralData.Cooling.Power;
            dsCool.Current = DS.GeneralData.Cooling.Current;

            // The cooling input also carries the cooling envelopes for the engine's range checks.
            dsCool.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // Heating
            if (DS.Results.Heating.ToDo)
            {
                // Heating starts as a deep copy of the cooling input, so it keeps the cooling
                // exchanger limits and nominal values. Only the polynomials and envelopes are
                // swapped. When heating is not requested, dsHeat stays an empty UnitInfo rather
                // than null.
                dsHeat = dsCool.DeepCopy();
                dsHeat.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
                dsHeat.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
                dsHeat.envelopes = loadEnvelopes(eCalcWhere.Heating);
            }

            // Recovery
            if (DS.Results.Recovery.ToDo)
            {
                // Option "D" uses the partial recovery polynomial with Power set to -1. Every
                // other recovery value uses the total recovery polynomial.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    dsRecov.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    dsRecov.Power = -1;
                }
                else
                {
                    dsRecov.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                }

                // Recovery gets only its own inner exchanger. Its outer exchanger is left at the
                // defaults of a new UnitInfo.
                dsRecov.Capacity = DS.GeneralData.Recovery.Capacity;

                dsRecov.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                dsRecov.inner_exchanger.DT = RECOVERY_WATER_DT;
                dsRecov.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                dsRecov.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                dsRecov.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                dsRecov.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                dsRecov.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // Run engine
            WW = new WaterToWater(dsCool, null, dsHeat, dsRecov, null, nominalVolt, unitVolt, DS.CalculationRule);

            // Set environmental info
            WW.IsWaterReversible = true;
            // Gas and evaporator type come from the loaded circuit data, not from the
            // configuration keys.
            WW.GasType = DS.GeneralData.CoolingCircuit.GasType;
            WW.EvaporatorType = DS.GeneralData.InnerExchanger.Type;
            // Passes this object's SkipStatusOnErrors setting through to the engine.
            WW.SkipStatusOnErrors = this.SkipStatusOnErrors;

            //Run
            WW.Run(DS);

            // Engine messages are appended, so the loop below sees these together with any message
            // already in DS.
            DS.Messages.AddRange(WW.Messages);

            if (DS.Messages.Count() > 0)
            {
                // Works over a snapshot, and flags the matching message in DS in place. A flow
                // message becomes a warning only when the limit is known (not NaN), the
                // exchanger's temperature step is between 3 and 10, and the flow really is beyond
                // the limit. Example: MinWaterFlow_Condenser with a step of 5 and a flow below the
                // minimum becomes a warning, while the same message with a step of 12 stays an
                // error.
                foreach (var message in DS.Messages.ToList())
                {
                    if (DS.Results.Cooling.ToDo && message.where == zentaVio.Generic.eCalcWhere.Cooling)
                    {
                        if (message.message == eCalcMessages.MinWaterFlow_Condenser)
                        {
                            if (!double.IsNaN(DS.GeneralData.OuterExchanger.MinimumFlow) && DS.Results.Cooling.OuterExchanger.ThermalStep >= 3.0 && DS.Results.Cooling.OuterExchanger.ThermalStep <= 10.0 && DS.Results.Cooling.OuterExchanger.Flow < DS.GeneralData.OuterExchanger.MinimumFlow)
                            {
                                DS.Messages.Find(m => m == message).IsWarning = true;
                            }
                        }
                        else if (message.message == eCalcMessages.MaxWaterFlow_Condenser)
                        {
                            if (!double.IsNaN(DS.GeneralData.OuterExchanger.MaximumFlow) && DS.Results.Cooling.OuterExchanger.ThermalStep >= 3.0 && DS.Results.Cooling.OuterExchanger.ThermalStep <= 10.0 && DS.Results.Cooling.OuterExchanger.Flow > DS.GeneralData.OuterExchanger.MaximumFlow)
                            {
                                DS.Messages.Find(m => m == message).IsWarning = true;
                            }
                        }
                        else if (message.message == eCalcMessages.MinWaterFlow_Evaporator)
                        {
                            if (!double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow) && DS.Results.Cooling.InnerExchanger.ThermalStep >= 3.0 && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10.0 && DS.Results.Cooling.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow)
                            {
                                DS.Messages.Find(m => m == message).IsWarning = true;
                            }
                        }
                        else if (message.message == eCalcMessages.MaxWaterFlow_Evaporator)
                        {
                            if (!double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow) && DS.Results.Cooling.InnerExchanger.ThermalStep >= 3.0 && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10.0 && DS.Results.Cooling.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow)
                            {
                                DS.Messages.Find(m => m == message).IsWarning = true;
                            }
                        }

                        // Recomputed after every cooling message: cooling is valid only while no
                        // cooling message remains an error.
                        DS.Results.Cooling.Status = DS.Messages.Where(m => m.where == eCalcWhere.Cooling && !m.IsWarning).Count() == 0;
                    }

                    // Heating applies the same rule to the same four flow messages, using the
                    // heating exchanger results.
                    if (DS.Results.Heating.ToDo && message.where == eCalcWhere.Heating)
                    {
                        if (message.message == eCalcMessages.MinWaterFlow_Condenser)
                        {
                            if (!double.IsNaN(DS.GeneralData.OuterExchanger.MinimumFlow) && DS.Results.Heating.OuterExchanger.ThermalStep >= 3.0 && DS.Results.Heating.OuterExchanger.ThermalStep <= 10.0 && DS.Results.Heating.OuterExchanger.Flow < DS.GeneralData.OuterExchanger.MinimumFlow)
                            {
                                DS.Messages.Find(m => m == message).IsWarning = true;
                            }
                        }
                        else if (message.message == eCalcMessages.MaxWaterFlow_Condenser)
                        {
                            if (!double.IsNaN(DS.GeneralData.OuterExchanger.MaximumFlow) && DS.Results.Heating.OuterExchanger.ThermalStep >= 3.0 && DS.Results.Heating.OuterExchanger.ThermalStep <= 10.0 && DS.Results.Heating.OuterExchanger.Flow > DS.GeneralData.OuterExchanger.MaximumFlow)
                            {
                                DS.Messages.Find(m => m == message).IsWarning = true;
                            }
                        }

                        if (message.message == eCalcMessages.MinWaterFlow_Evaporator)
                        {
                            if (!double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow) && DS.Results.Heating.InnerExchanger.ThermalStep >= 3.0 && DS.Results.Heating.InnerExchanger.ThermalStep <= 10.0 && DS.Results.Heating.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow)
                            {
                                DS.Messages.Find(m => m == message).IsWarning = true;
                            }
                        }
                        else if (message.message == eCalcMessages.MaxWaterFlow_Evaporator)
                        {
                            if (!double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow) && DS.Results.Heating.InnerExchanger.ThermalStep >= 3.0 && DS.Results.Heating.InnerExchanger.ThermalStep <= 10.0 && DS.Results.Heating.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow)
                            {
                                DS.Messages.Find(m => m == message).IsWarning = true;
                            }
                        }

                        // Heating status follows the same rule, counting only the heating messages
                        // that remain errors.
                        DS.Results.Heating.Status = DS.Messages.Where(m => m.where == eCalcWhere.Heating && !m.IsWarning).Count() == 0;
                    }
                }
            }

            // Check if calculation without PartLoad is needed
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.OnlyOperatingPoint) return;

            // Looked up once in cooling mode, and the same model/refrigerant pair serves both
            // cooling and heating below.
            var key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            #region * Energy analysis *

            // Cooling
            if (DS.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2, partLoad.OperatingMode.Cooling))
            {
                // Runs only for a valid cooling result whose model and refrigerant have part-load
                // data, according to partLoad.CanPartload.
                WW.Calculate_Cooling_EnergyAnalysis
                               (
                                   ref DS,
                                   unitCode, key.Item1, key.Item2,
                                   COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN,
                                   1.0,
                                   true
                               );
            }

            // Heating
            if (DS.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2, partLoad.OperatingMode.Heating))
            {
                // Heating analysis uses the heating temperature steps and
                // HEATING_GEO_WATER_OUT_MIN, which is -8 after Setup.
                WW.Calculate_Heating_EnergyAnalysis
                               (
                                   ref DS,
                                   unitCode, key.Item1, key.Item2,
                                   HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN,
                                   1.0,
                                   true
                               );
            }

            #endregion

            #region * Part load *

            // Cooling
            if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status)
            {
                // The first part-load row is seeded with the full-load exchanger flows and
                // temperatures before the part-load calculation reads the list.
                DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;
                DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

                bool limRangeForPumpVPF;

                // Fills the part-load rows and reports through limRangeForPumpVPF whether a pump
                // variable-flow limit was reached.
                part_load.Calculate
                   (
                       unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2,           // Model info
                       DS.Results.Cooling.PartLoadData,                                     // Process info
                       DS.GeneralData.Cooling.Capacity,
                       DS.GeneralData.Cooling.Power,
                       COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN,
                       out limRangeForPumpVPF,
                       DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                       DS.GeneralData.CoolingCircuit.ThermalDispersion,
                       1.0,
                       null, null,
                       true,
                       partLoad.OperatingMode.Cooling,
                       DS.CalculationRule
                   );

                // When the first row is the 100% point, its capacity, power and efficiency are
                // replaced by the operating-point results, so the table matches the main result.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                // Added after the status loop has finished, so this message does not change
                // Cooling.Status.
                if (limRangeForPumpVPF)
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.PartLoadLowTemperature_Condenser });
                }
            }

            // Heating
            if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
            {
                // Same seeding for heating, taken from the heating exchanger results.
                DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;
                DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;

                bool limRangeForPumpVPF;

                part_load.Calculate
                   (
                       unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2,           // Model info
                       DS.Results.Heating.PartLoadData,                                     // Process info
                       DS.GeneralData.Cooling.Capacity,                                // Cool capacity is used also for heating
                       DS.GeneralData.Cooling.Power,                                   // Cool power is used also for heating
                       HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN,
                       out limRangeForPumpVPF,
                       DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                       DS.GeneralData.CoolingCircuit.ThermalDispersion,
                       1.0,
                       null, null,
                       true,
                       partLoad.OperatingMode.Heating,
                       DS.CalculationRule
                   );

                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                if (limRangeForPumpVPF)
                {
                    // Like its cooling counterpart, this message is added after status evaluation
                    // and leaves Heating.Status unchanged.
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.PartLoadLowTemperature_Condenser });
                }
            }

            #endregion

            #region * IPLV *

            // Computed whenever the mode is not operating-point-only, without checking
            // Cooling.Status. It uses nominal cooling capacity and power together with copies of
            // the current cooling pumps.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV
                                                  (
                                                      unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2, // Model info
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
                                                      AHRI_RULE_FOR_50HZ
                                                  );

            #endregion
        }

        /// <summary>
        /// Works out the outlet water temperature that selects the polynomial, from the matching
        /// results and temperature step. Heating types are looked up under the corresponding
        /// cooling type but with heating-mode temperatures. Recovery types use the recovery
        /// exchanger in heating mode. Any other type passes NaN.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double twout;
            var key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    twout = WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Cooling.OuterExchanger.InletTemperature,
                        DS.Results.Cooling.OuterExchanger.OutletTemperature,
                        COOLING_GEO_WATER_DT,
                        DS.Results.Cooling.OuterExchanger.ThermalStep,
                        Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling
                        );
                    break;
                case ePolyType.HeatingCapacity:
                    // The heating capacity request is remapped here, so the lookup at the end asks
                    // for CoolingCapacity.
                    unitType = ePolyType.CoolingCapacity;
                    twout = WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Heating.OuterExchanger.InletTemperature,
                        DS.Results.Heating.OuterExchanger.OutletTemperature,
                        HEATING_GEO_WATER_DT,
                        DS.Results.Heating.OuterExchanger.ThermalStep,
                        Aldenex.ChillerSelector.Calculator.OperatingMode.Heating
                        );
                    break;
                case ePolyType.HeatingAbsorbed:
                    // Heating absorbed power is likewise looked up as CoolingAbsorbed.
                    unitType = ePolyType.CoolingAbsorbed;
                    twout = WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Heating.OuterExchanger.InletTemperature,
                        DS.Results.Heating.OuterExchanger.OutletTemperature,
                        HEATING_GEO_WATER_DT,
                        DS.Results.Heating.OuterExchanger.ThermalStep,
                        Aldenex.ChillerSelector.Calculator.OperatingMode.Heating
                        );
                    break;
                case ePolyType.PartialRecoveryCapacity:
                case ePolyType.TotalRecoveryCapacity:
                    twout = WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Recovery.InnerExchanger.InletTemperature,
                        DS.Results.Recovery.InnerExchanger.OutletTemperature,
                        RECOVERY_WATER_DT,
                        DS.Results.Recovery.InnerExchanger.ThermalStep,
                        Aldenex.ChillerSelector.Calculator.OperatingMode.Heating
                        );
                    break;
                default:
                    twout = double.NaN;
                    break;
            }

            // Polynomials are keyed by unit code, size and the (model, refrigerant) pair from
            // PolynomialSearchKeys.
            return Funct.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size"), key.Item1, key.Item2, unitType, 0, twout, 0);
        }

        /// <summary>
        /// Uses the size, model, version and application currently chosen in the engine, so the
        /// engine must already be on the intended commercial code.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), Funct.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("application")), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            // eCalcWhere.Cooling is always passed in the fourth position, and the requested mode
            // goes in the fifth.
            return Funct.LoadEnvelopes(unitCode, unitSize, unitVersion, eCalcWhere.Cooling, operationMode);
        }

        #endregion
    }
    #endregion
}
