/*
 * Plugs one water-to-water unit into the selection framework by overriding the base-class hooks.
 * Init binds a configuration engine to the unit code. Setup then fixes default and limit water
 * temperatures for each exchanger and mode, and registers one thermostatic valve per application
 * key. GetUnitData is the main entry point: it parses the commercial code, loads database values
 * into DS only when that code changes, and then runs calcWorkingModes, which builds polynomial
 * coefficients and envelopes through loadPolyData and loadEnvelopes and hands them to a
 * WaterToWater cycle. DS, oldComCode, the voltages and standardGasType persist between calls, so
 * Init must come first and GetUnitData must run before the methods that read DS.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using System;
using System.Collections.Generic;
using System.Data;

namespace Selection.water_to_water
{
    using eCalcWhere = Generic.eCalcWhere;

    internal class WS_1603_CO : _Base
    {
        #region private stuffs
        /// <summary>
        /// Commercial code whose database data is currently held in DS; an empty value forces a
        /// full reload on the next GetUnitData call. It is assigned only at the end of a load that
        /// succeeded.
        /// </summary>
        private string oldComCode = String.Empty;
        /// <summary>
        /// Set from the power_supply key in GetUnitData: 500 and 400 for keys "5" or "9", otherwise
        /// 400 and 400. Both are passed to the WaterToWater constructor.
        /// </summary>
        private int unitVolt, nominalVolt;
        private Generic.eSelectionType selType;
        /// <summary>
        /// Application key to valve lookup, filled in Setup with the keys "°", "X", "Y" and "Z".
        /// UpdateCoolUsrTwout and loadEnvelopes look valves up by the current application key.
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Gas type as loaded from the database. It is kept so that turning hasOptionalXP10 off
        /// restores it without reloading the data.
        /// </summary>
        Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes standardGasType;
        #endregion

        #region constructor
        /// <summary>
        /// The engine receives the full unit code, while unitCode drops ".UE" for database lookups.
        /// isEngineLinked is false, so this instance owns the engine and writes the commercial code
        /// into it in later calls.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Checking selections bind the engine to matches; the other Init overload reverses
            // this mapping to recover selType.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Adopts an engine that already exists. isEngineLinked is true, so GetUnitData,
        /// UpdateOptions, GetEnvelopes and PolynomialSearchKeys leave the engine's commercial code
        /// untouched.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches == true) ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selecting;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Setup runs on every Init call, and each run appends four more entries to tValves.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();
            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 50;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;

            COOLING_USR_WATER_OUT_MIN = -6;
            COOLING_USR_WATER_OUT_MAX = 16;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            // The heating source side reuses the cooling user-side limits: outlet from -6 to 16
            // and DT from 3 to 10, with its own defaults of 7 and 3.
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3;

            // The heating user side reuses the cooling source-side limits: outlet from 20 to 50
            // and DT from 3 to 20, with defaults of 45 and 5.
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 50;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            // The unit is not gas reversible; calcWorkingModes instead marks the cycle as water
            // reversible.
            UnitInfo.IsGasReversible = false;

            // The valves differ only in their third argument. UpdateCoolUsrTwout treats "Y" and
            // "Z" as capping the user outlet maximum at Slicers[0], and treats the other keys as
            // raising the minimum to it.
            tValves.Add(new ThermostaticValve("°", 4, 1) );
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
            tValves.Add(new ThermostaticValve("Z", 4, 0));
        }
        #endregion

        /// <summary>
        /// There are two paths. If the code matches oldComCode, the cached DS is reused. Otherwise
        /// the caller's object becomes DS and is reloaded from the database. Both paths then pick
        /// the gas type, optionally calculate, recompute the working weight and return DS through
        /// the ref parameter.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {
            #region loading
            // Cache hit: database loading is skipped entirely. With CalculateToo false, only the
            // gas type and the weight are redone.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo == true)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Messages left in the cached DS stop the call before any calculation, and
                    // they are handed to the caller's object.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // oldComCode is cleared first, so that any early return below leaves nothing
                // marked as cached.
                DS = unitDS;
                oldComCode = string.Empty;

                if(isEngineLinked == false)
                    unitConfig.CommercialCode = DS.CommercialCode;
                // UnitSize is read only after the commercial code is set, because GetKey parses
                // the current code.
                DS.UnitSize = unitConfig.GetKey("size");
                // An unparsable code stops here, before DS.ClearData. Because oldComCode is still
                // empty, the next call with the same code parses again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                DS.ClearData();

                #region this is a shortcut to rates - used to be in ConfigEngine.cs
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;
                #endregion

                string power_supply_key = unitConfig.GetKey("power_supply");
                if (power_supply_key == "5" || power_supply_key == "9")
                {
                    unitVolt = 500;
                    nominalVolt = 400;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }

                // With heat_recovery "°", the fourth argument is an empty string; otherwise it is
                // the combined version and recovery string. A failed load returns false with
                // oldComCode still empty, so the next call reloads.
                if (DS.LoadValues(
                    unitConfig.GetKey("version"), //FanWiej
                    unitConfig.GetKey("version"), //Pump
                    unitConfig.GetKey("version"), //Pump
                    unitConfig.IsValue("heat_recovery", "°")
                        ? ""
                        : Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("heat_recovery")),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"), //schematic
                    unitConfig.GetKey("version"), //dimensions
                    unitConfig.GetKey("version"), //Energy
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("heat_recovery")),
                    unitConfig.GetKey("version"), //options
                    false) == false) 
                    return false;
                
                // ESEER is element 0 of the generic diagram read for the current size and version.
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
                // This must follow LoadValues and precede the XP10 switch below, or the restored
                // gas type would be stale.
                standardGasType = DS.GeneralData.CoolingCircuit.GasType;

                // The result is "WaterFrames_Big.jpg" when the technical space is empty, otherwise
                // "WaterFrames_Big_SP.jpg".
                DS.GeneralData.Dimensions.DrawingName = String.Format("WaterFrames_Big{0}.jpg",
                    DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                //!! FORCE ALL TO BE F when size >= 1101
                if(!DS.EnergyData.IsEmpty() &&
                    unitConfig.IsSizeEqualToOrGreaterThan("1101"))
                {
                    // Only records whose MODENE already equals "F" are changed. They get variable
                    // flow on both sides, with the patterns "VW" and "VWVO". Other records keep
                    // their flow settings.
                    if (DS.EnergyData.MODENE == "F")
                    {
                        DS.EnergyData.SourceVariableFlow = true;
                        DS.EnergyData.SourceFlowPattern = "VW";
                        DS.EnergyData.PlantVariableFlow = true;
                        DS.EnergyData.PlantFlowPattern = "VWVO";
                    }

                    // The same rule is applied to every extra energy record.
                    foreach (Aldenex.ChillerSelector.Calculator.EnergyData.ExtraData ed in DS.EnergyData.Extras)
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
                // The code is marked as cached only after every step above has succeeded.
                oldComCode = unitDS.CommercialCode;
            }

            // The gas type is decided again on every call, including cache hits, because
            // hasOptionalXP10 can change while the code stays the same.
            if(hasOptionalXP10)
            {
                DS.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
            }
            else
            {
                DS.GeneralData.CoolingCircuit.GasType = standardGasType;
            }
            #endregion

            if (CalculateToo)
            {
                // For heat recovery "D" with application "Y" or "Z", a recovery inlet below 35
                // fails the call before calcWorkingModes, with the message added to unitDS. For
                // example, 30 fails, while 35 passes and only adds a note to the recovery results.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") ||
                        unitConfig.IsValue("application", "Z"))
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
                        DS.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // Runs the refrigeration cycle and, in DataDegradation mode, the energy, part-load
                // and IPLV calculations; any messages land in DS.Messages.
                calcWorkingModes();
            }

            //recalc weight_working
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0.0 && DS.GeneralData.InnerExchanger.Content > 0.0)
            {
                // Exchanger contents are truncated to int before summing: an empty weight of 1200
                // with contents 45.7 and 30.2 gives 1200 + 45 + 30 = 1275. If any of the three is
                // not positive, the previous Weight_working is kept.
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;

                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    //CORRECTION. The Heat Recovery case. DS.GeneralData.RecoveryExchanger.Content has been read from memory after that
                    //in a previous calculation was found a greater value in part-c RecLiq. Now is zero only in standard selection.
                    if (DS.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        DS.GeneralData.Weight_working = 0; //not existing option
                    }
                    else
                    {
                        // With recovery content 20, the example above becomes 1275 + 20 = 1295.
                        DS.GeneralData.Weight_working += (int)DS.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            unitDS = DS;
            // The result is true unless DS.Messages reports errors, so messages that are not
            // errors do not fail the call.
            return (!DS.Messages.HasErrors());
        }
        /// <summary>
        /// The mode argument does not affect the result. It returns the engine's "model" key with a
        /// fixed application "°", or an empty pair when the class is not initialised or, for an
        /// unlinked engine, when the code fails to parse. Unlinked, the call also rewrites the
        /// engine's commercial code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if ((unitCode == null) || (unitConfig == null))
                return Tuple.Create(String.Empty, String.Empty);

            if (isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(String.Empty, String.Empty);
            }

            string poly_key = unitConfig.GetKey("model");
            string poly_application = "°";

            return Tuple.Create(poly_key, poly_application);
        }
        /// <summary>
        /// Only ctrls[0] is read, as the cooling user outlet control. An empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if(isEngineLinked == false)
                unitConfig.CommercialCode = commercial_code;
            UpdateCoolUsrTwout(ctrls[0]);
        }
        /// <summary>
        /// Unlinked, the engine has just been given commercialCode, so its own envelopes are used.
        /// A linked engine holding a different code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (isEngineLinked == false)
                unitConfig.CommercialCode = commercialCode;
            
            if(unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }
        /// <summary>
        /// Requires the "water_chiller" key and at least one version key ("°" or "L"). It queries
        /// sizes within the asked power windows, then tries every application option of each row. A
        /// row is added at most once, for the first option that passes both the configuration check
        /// and the envelope test.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> ret = new List<Tuple<string, string>>();

            if (searchedKeys.Contains("water_chiller") == false)
                return ret;

            List<string> searchedVersions = new List<string>();
            if (searchedKeys.Contains("version-standard"))
                searchedVersions.Add("°");
            if (searchedKeys.Contains("version-lownoise-standard"))
                searchedVersions.Add("L");
            if (searchedVersions.Count == 0)
                return ret;

            Tuple<int, int> searchedPowerC = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                // Window is asked times (1 ± tolerance/100), truncated to int. For example, 95
                // with 3 gives 92.15 and 97.85, so the window is (92, 97). A capacity that was not
                // asked keeps (0, 0).
                searchedPowerC = new Tuple<int, int>(
                    (int)((double)(referenceDS.Results.Cooling.Capacity_Asked) * (1 - (double)(referenceDS.Results.Cooling.Capacity_Asked_Tolerance) / 100)),
                    (int)((double)(referenceDS.Results.Cooling.Capacity_Asked) * (1 + (double)(referenceDS.Results.Cooling.Capacity_Asked_Tolerance) / 100))
                    );
            }

            Tuple<int, int> searchedPowerH = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                searchedPowerH = new Tuple<int, int>(
                    (int)((double)(referenceDS.Results.Heating.Capacity_Asked) * (1 - (double)(referenceDS.Results.Heating.Capacity_Asked_Tolerance) / 100)),
                    (int)((double)(referenceDS.Results.Heating.Capacity_Asked) * (1 + (double)(referenceDS.Results.Heating.Capacity_Asked_Tolerance) / 100))
                    );
            }

            DataTable tb = Generic.FindUnitRange(unitCode, searchedVersions.ToArray(), searchedPowerC, searchedPowerH);

            if (tb == null || tb.Rows.Count == 0)
                return ret;

            // This list is overwritten in place for each row: slot 0 gets the row's size, and the
            // version slot gets the row's version.
            List<string> searchedConfig = unitConfig.GetChosenOptions();

            List<Envelope> mEnvsC, mEnvsH;
            bool doNext = false;
            foreach (DataRow dr in tb.Rows)
            {
                searchedConfig[0] = dr["Size"].ToString();
                searchedConfig[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();

                // Once an option matches, the remaining options of the row are skipped by
                // continue.
                doNext = false;
                foreach (string o in unitConfig.GetKeyOptionList("application"))
                {
                    if (doNext)
                        continue;

                    searchedConfig[unitConfig.GetKeyIndex("application")] = o;

                    // Invalid combinations are rejected here, before any envelope is loaded.
                    if (unitConfig.CheckConfiguration(searchedConfig))
                    {
                        mEnvsC = loadEnvelopes(searchedConfig[unitConfig.GetKeyIndex("size")],
                            String.Empty,
                            searchedConfig[unitConfig.GetKeyIndex("application")],
                            eCalcWhere.Cooling);
                        mEnvsH = loadEnvelopes(searchedConfig[unitConfig.GetKeyIndex("size")],
                            String.Empty, 
                            searchedConfig[unitConfig.GetKeyIndex("application")],
                            eCalcWhere.Heating);


                        // The row is accepted when the reference cooling user outlet lies in the X
                        // range of the cooling envelopes and the heating source outlet lies in the
                        // Y range of the heating envelopes. The entry pairs the engine's UnitCode
                        // with UnitName followed by all options joined.
                        if (mEnvsC.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) &&
                            mEnvsH.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                        {
                            ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", searchedConfig.ToArray())));
                            doNext = true;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Reads Dimensions.C from the last loaded DS; zero counts as not too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int len = DS.GeneralData.Dimensions.C;

            if (len == 0)
                return false;

            // The limit is scaled before comparing: maxLength 6 gives 6000 on the metric branch
            // and 6 × 304.8 = 1828.8 otherwise, with the int length promoted to double.
            if (MySession.Current.AppSystem.IsMetricLength())
                return len > (maxLength * 1000);
            else
                return len > (maxLength * 304.8); // ::METRIC_TO_IMPERIAL_FACTOR
        }
        /// <summary>
        /// Returns null before any data is loaded. Otherwise it passes the "model" key name, the
        /// cooling and heating exchanger temperatures from the results, the circuit and compressor
        /// counts and the connections of both exchangers.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
                return null;

            return zentaVio.Generic.GetTechnicalDocument(
                language,
                unitConfig,
                "model", //outdoor
                hasOptionalXP10,
                DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature,
                DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature,
                DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.Results.Heating.Capacity, DS.Results.Heating.InnerExchanger.InletTemperature,
                DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.OuterExchanger.InletTemperature,
                DS.Results.Heating.OuterExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber,
                DS.GeneralData.CoolingCircuit.CompressorNumber,
                DS.GeneralData.OuterExchanger.Connections(),
                DS.GeneralData.InnerExchanger.Connections(),
                mSystem_converter
                );
        }
        /// <summary>
        /// Produces only warnings, so a call with warningOnly false returns an empty list. The
        /// alert appears for heat recovery "D" with application "Y" or "Z", the same condition that
        /// triggers the recovery inlet check in GetUnitData.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> notes = new List<PageDocument.Document.baseElement>();
            if (DS == null)
                return notes;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") ||
                        unitConfig.IsValue("application", "Z"))
                    {
                        notes.Add(new PageDocument.Document.FormattedText(
                            Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }
            }

            return notes;
        }

        #region private method

        //--- Setup control item value
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double minV = COOLING_USR_WATER_OUT_MIN;
            double maxV = COOLING_USR_WATER_OUT_MAX;
            double defV = COOLING_USR_WATER_OUT;

            // Rounding to five decimals is applied only for the range test; an in-range value is
            // left exactly as entered.
            double asked = Math.Round(tbox.value, 5);

            // "Y" and "Z" cap the maximum at the valve's Slicers[0] and make it the default too.
            // Other applications keep the maximum of 16 and the default of 7 but raise the minimum
            // to Slicers[0].
            if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
            {
                maxV = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                defV = maxV;
            }
            else
            {
                minV = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            }

            // An out-of-range value is replaced by the default: for example, 20 is above 16, so
            // with application "°" it becomes 7.
            if (asked < minV || asked > maxV)
                tbox.value = defV;

            tbox.minimum_value = minV;
            tbox.maximum_value = maxV;
        }

        /// <summary>
        /// Builds cooling, heating and recovery descriptions for the WaterToWater cycle and runs it
        /// on DS. In DataDegradation mode it then adds the energy analysis, the part-load tables
        /// and IPLV, all using the polynomial keys for the current model.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater cycle;

            WaterToWater.UnitInfo UnitInfo_c = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo UnitInfo_h = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo UnitInfo_rec = new WaterToWater.UnitInfo();
            // FP stays 1 and is passed unchanged to both part-load calculations.
            double FP = 1;

            // In cooling, the outer exchanger is the source side and the inner exchanger is the
            // user side.
            UnitInfo_c.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            UnitInfo_c.outer_exchanger.DT= COOLING_GEO_WATER_DT;
            UnitInfo_c.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            UnitInfo_c.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            UnitInfo_c.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            UnitInfo_c.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            UnitInfo_c.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            UnitInfo_c.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            UnitInfo_c.inner_exchanger.DT = COOLING_USR_WATER_DT;
            UnitInfo_c.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            UnitInfo_c.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            UnitInfo_c.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            UnitInfo_c.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            UnitInfo_c.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // loadPolyData reads the requested temperatures already in DS.Results, so those must
            // be set before this method runs.
            UnitInfo_c.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            UnitInfo_c.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            UnitInfo_c.Capacity = DS.GeneralData.Cooling.Capacity;
            UnitInfo_c.Power = DS.GeneralData.Cooling.Power;
            UnitInfo_c.Current = DS.GeneralData.Cooling.Current;
            UnitInfo_c.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            if(DS.Results.Heating.ToDo)
            {
                // DeepCopy keeps the heating changes away from the cooling description. Heating
                // inherits cooling's exchanger defaults, flows, capacity, power and current, and
                // replaces only the polynomials and envelopes.
                UnitInfo_h = UnitInfo_c.DeepCopy();
                UnitInfo_h.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
                UnitInfo_h.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
                UnitInfo_h.envelopes = loadEnvelopes(eCalcWhere.Heating);
                // The nominal heating point is checked against HEATING_USR_WATER_OUT and
                // HEATING_USR_WATER_DT on the outer side (45 and 5) and against the literals 7 and
                // 3 on the inner side, with no glycol on either side.
                if (DS.Results.Heating.OuterExchanger.OutletTemperature == HEATING_USR_WATER_OUT &&
                    DS.Results.Heating.OuterExchanger.ThermalStep == HEATING_USR_WATER_DT &&
                    DS.Results.Heating.OuterExchanger.Glycol == 0 &&
                    DS.Results.Heating.InnerExchanger.OutletTemperature == 7 &&
                    DS.Results.Heating.InnerExchanger.ThermalStep == 3 &&
                    DS.Results.Heating.InnerExchanger.Glycol == 0)
                {
                    //No modification to Q needed
                    UnitInfo_h.inner_exchanger.Qmin = double.NaN;
                    UnitInfo_h.inner_exchanger.Qmax = double.NaN;
                }
            }

            if(DS.Results.Recovery.ToDo)
            {
                // Recovery "D" uses partial-recovery coefficients with Power set to -1; any other
                // recovery uses total-recovery coefficients. Only the inner exchanger is filled
                // for recovery.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    UnitInfo_rec.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    UnitInfo_rec.Power = -1;
                }
                else
                {
                    UnitInfo_rec.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                }
                UnitInfo_rec.Capacity = DS.GeneralData.Recovery.Capacity;

                UnitInfo_rec.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                UnitInfo_rec.inner_exchanger.DT = RECOVERY_WATER_DT;
                UnitInfo_rec.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                UnitInfo_rec.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                UnitInfo_rec.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                UnitInfo_rec.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                UnitInfo_rec.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            cycle = new WaterToWater(UnitInfo_c, null, UnitInfo_h, UnitInfo_rec, null, nominalVolt, unitVolt, DS.CalculationRule);
            cycle.IsWaterReversible = true;
            cycle.HasOptionalXP10 = hasOptionalXP10;
            cycle.SkipStatusOnErrors = SkipStatusOnErrors;
            cycle.Run(DS);

            // Cycle messages are appended to DS, so GetUnitData's final HasErrors test covers
            // them.
            DS.Messages.AddRange(cycle.Messages);

            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.DataDegradation)
            {
                #region Energy Analysis calculations
                // Both the cooling and heating analyses use these keys; the mode argument does not
                // change them.
                Tuple<string, string> pKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                if (DS.Results.Cooling.Status &&
                    partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), pKeys.Item1, pKeys.Item2, partLoad.OperatingMode.Cooling))
                {
                    cycle.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, pKeys.Item1, pKeys.Item2,
                        COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                        COOLING_GEO_WATER_OUT_MIN, 1.0, true);
                }
                if (DS.Results.Heating.Status &&
                    partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), pKeys.Item1, pKeys.Item2, partLoad.OperatingMode.Heating))
                {
                    cycle.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, pKeys.Item1, pKeys.Item2,
                        HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT,
                         HEATING_GEO_WATER_OUT_MIN, 1.0, true);
                }
                #endregion

                #region part load calculations
                part_load.hasOptionalXP10 = hasOptionalXP10;
                // Before Calculate, the first point receives the actual full-load flows and
                // temperatures. After it, a first point at load 100 is overwritten with the main
                // cooling results so that the table matches them.
                if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status)
                {
                    //first partLoad point
                    DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                    DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                    DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                    DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;
                    DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                    DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                    DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                    DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

                    bool LowTemperature;
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"),
                         pKeys.Item1, pKeys.Item2, DS.Results.Cooling.PartLoadData,
                         DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                        COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                        COOLING_GEO_WATER_OUT_MIN, out LowTemperature,
                       DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                       DS.GeneralData.CoolingCircuit.ThermalDispersion, FP,
                        null, null,
                       true, partLoad.OperatingMode.Cooling, DS.CalculationRule);

                    //first partLoad point is different
                    if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                    {
                        DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                        DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                        DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                    }

                    if (LowTemperature)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage()
                        {
                            where = eCalcWhere.Cooling,
                            message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                        });
                    }
                }

                if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
                {
                    // For heating, the flows are copied only when the point's DT is zero, and
                    // temperatures are not copied.
                    if (DS.Results.Heating.PartLoadData[0].OuterWaterDt == 0)
                        DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                    if (DS.Results.Heating.PartLoadData[0].InnerWaterDt == 0)
                        DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;

                    // The heating part load receives the cooling nominal capacity and power, with
                    // HEATING_USR_WATER_OUT_MIN as its temperature limit.
                    bool LowTemperature;
                    //NOTE: there's NO pump for hot side
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"),
                         pKeys.Item1, pKeys.Item2, DS.Results.Heating.PartLoadData,
                        DS.GeneralData.Cooling.Capacity,
                         DS.GeneralData.Cooling.Power,
                        HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT,
                        HEATING_USR_WATER_OUT_MIN, out LowTemperature,
                       DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                       DS.GeneralData.CoolingCircuit.ThermalDispersion, FP,
                        null, null,
                       true, partLoad.OperatingMode.Heating, DS.CalculationRule);

                    //first partLoad point is different
                    if (DS.Results.Heating.PartLoadData[0].Load == 100)
                    {
                        DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                        DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                        DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                    }

                    if (LowTemperature)
                    {
                        DS.Messages.Add(new Generic.CalculationMessage()
                        {
                            where = eCalcWhere.Heating,
                            message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                        });
                    }
                }
                #endregion
                // IPLV is computed in DataDegradation mode whatever the cooling status. The pumps
                // are deep-copied, so this step works on copies of the results' pumps.
                DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"),
                    pKeys.Item1, pKeys.Item2,
                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(),
                    true,
                    Generic.AHRI_RULE_FOR_50HZ);
            }
        }
        
        /// <summary>
        /// Picks the footer temperature from the exchanger that matters for unitType, then loads
        /// coefficients with the current size and polynomial keys. Heating types are mapped to
        /// their cooling counterparts, so the lookup uses the cooling type with a heating-side
        /// footer. Any type not listed keeps a NaN footer.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            /*
             * We will calculate if the outlet temperature is near to one of both limits
             * of the unit range. The maths is explained below.
             * 
             * CASE 4
             * SIZE 1101,1151,1251,1301,1351,1401,1451,1501,1551,1601,1651,1701,1751,1801,1851, 1901
             * 
             * MODE RANGE [D] 	5°C <= DT <= 20°C
             * MODE NOMINAL [S] 	DT = 5°C
             * MODE RANGE [A] 	5°C <= DT <= 10°C
             * 
             * 
             * CASE 5
             * SIZE 2001, 2051, 2101, 2151, 2201, 2251, 2301, 2351, 2401, 2551, 2601, 2801, 3001.
             * 
             * MODE RANGE [D] 	3°C <= DT <= 20°C
             * MODE NOMINAL [S] 	DT = 5°C
             * MODE RANGE [A] 	3°C <= DT <= 10°C
            */
            double footer = double.NaN;

            Tuple<string, string> pKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                // Partial recovery takes its footer from the cooling source side, not from the
                // recovery exchanger.
                case Generic.ePolyType.PartialRecoveryCapacity:
                    footer = WaterToWater.CalculatePolynomialOutletWater(
                                DS.Results.Cooling.OuterExchanger.InletTemperature,
                                DS.Results.Cooling.OuterExchanger.OutletTemperature,
                                COOLING_GEO_WATER_DT,
                                DS.Results.Cooling.OuterExchanger.ThermalStep,
                                Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling
                        );
                    break;

                case Generic.ePolyType.HeatingCapacity:
                    // The heating result reuses the cooling-capacity polynomial type; only the
                    // footer, computed from heating source temperatures, changes.
                    unitType = Generic.ePolyType.CoolingCapacity;

                    footer = WaterToWater.CalculatePolynomialOutletWater(
                                DS.Results.Heating.OuterExchanger.InletTemperature,
                                DS.Results.Heating.OuterExchanger.OutletTemperature,
                                HEATING_GEO_WATER_DT,
                                DS.Results.Heating.OuterExchanger.ThermalStep,
                                Aldenex.ChillerSelector.Calculator.OperatingMode.Heating
                        );
                    break;

                case Generic.ePolyType.HeatingAbsorbed:
                    unitType = Generic.ePolyType.CoolingAbsorbed;

                    footer = WaterToWater.CalculatePolynomialOutletWater(
                                DS.Results.Heating.OuterExchanger.InletTemperature,
                                DS.Results.Heating.OuterExchanger.OutletTemperature,
                                HEATING_GEO_WATER_DT,
                                DS.Results.Heating.OuterExchanger.ThermalStep,
                                Aldenex.ChillerSelector.Calculator.OperatingMode.Heating
                        );
                    break;

                // Total recovery is the only case computed from the recovery inner exchanger, in
                // heating mode.
                case Generic.ePolyType.TotalRecoveryCapacity:
                    footer = WaterToWater.CalculatePolynomialOutletWater(
                                DS.Results.Recovery.InnerExchanger.InletTemperature,
                                DS.Results.Recovery.InnerExchanger.OutletTemperature,
                                RECOVERY_WATER_DT,
                                DS.Results.Recovery.InnerExchanger.ThermalStep,
                                Aldenex.ChillerSelector.Calculator.OperatingMode.Heating
                        );
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), pKeys.Item1, pKeys.Item2, unitType, 0, footer);
        }
        /// <summary>
        /// Uses the engine's current size and application, with an empty version.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), String.Empty, unitConfig.GetKey("application"), operationMode);
        }
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, Generic.eCalcWhere operationMode)
        {
            // The fourth argument is always Cooling, and operationMode goes in the fifth. Each
            // envelope is then split by the slicers of the valve found for unitApplication, at
            // that valve's EnvelopeIndex.
            List<Envelope> envs = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling, operationMode);
            ThermostaticValve tVale = tValves.Find(unitApplication);
            foreach (Envelope env in envs)
            {
                env.SplitFromXvalue(tVale.Slicers, tVale.EnvelopeIndex);
            }
            return envs;
        }
        /// <summary>
        /// Returns element type of the diagram for the current size and version; GetUnitData reads
        /// element 0.
        /// </summary>
        private double GetEfficiencyRatio(int type) // 0: cop, 1: rendimento
        {
            // FWImo
            // FWVersion
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        }
        #endregion
    }
}
