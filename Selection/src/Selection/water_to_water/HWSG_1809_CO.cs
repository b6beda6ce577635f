/*
 * Adapts one water-to-water cooling and heating unit family to the shared selection engine by
 * parsing a commercial code through a configurator, loading the unit's catalogue data into a
 * shared data set `DS` and then running full-load, part-load and seasonal calculations on it.
 * Either `Init` overload must run first, because it creates or takes the configurator and calls
 * `Setup`, which fills the water temperature limits and unit family flags that the later
 * calculations read. `GetUnitData` is the main entry: it caches by commercial code, loads data
 * only when the code changes and calls `calcWorkingModes`, which in turn uses `loadPolyData` and
 * `loadEnvelopes` to feed the calculator. Other overrides (`UpdateOptions`, `GetEnvelopes`,
 * `PolynomialSearchKeys`, `GetAvailableUnits`) reuse the same configurator, re-parsing the code on
 * it unless the engine is linked from outside.
 */
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.water_to_water
{
    /// <summary>
    /// Much of the shared state (`DS`, `unitConfig`, `unitCode`, `isEngineLinked`, the temperature
    /// limits) lives in `_Base`; this class sets it in `Init` and `Setup` and reads it everywhere
    /// else.
    /// </summary>
    internal class HWSG_1809_CO : _Base
    {
        /// <summary>
        /// Commercial code of the last code whose data loaded without a parsing error or early
        /// exit; empty means nothing is cached and the next `GetUnitData` call reloads everything.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Supply voltage chosen from the "power_supply" key in `GetUnitData`; it keeps its last
        /// value between calls and is passed to the calculator in `calcWorkingModes`.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Reference voltage for the calculator; every power supply branch in `GetUnitData` sets it
        /// to 400.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// Selection or Checking, taken from the caller or from the engine's `BindToMatches`; in
        /// Checking mode `UpdateCoolUsrTwout` takes its limits from the envelopes instead of the
        /// constants.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;

        /// <summary>
        /// Builds a private configurator for the given unit, so `isEngineLinked` is false and later
        /// calls may overwrite its commercial code freely.
        /// </summary>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is removed from `unitCode` only; the configurator keeps the full
            // code, which is what the ".UE" size checks in `GetUnitData` and `UpdateOptions` test.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // Checking binds the configurator to matches, and the second `Init` overload reads
            // this flag back to recover the selection type.
            unitConfig.BindToMatches = (sel_type == zentaVio.Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            // `Setup` must follow the field assignments because it creates the part-load helper
            // and the limits that `calcWorkingModes` needs.
            Setup();
        }

        /// <summary>
        /// Adopts an engine owned elsewhere; with `isEngineLinked` true no method here writes
        /// `CommercialCode` on it, so the engine's current code is the one used.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Selection);
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Sets fixed temperature windows in degrees: the source side in cooling runs from 20 to 65
        /// with a default outlet of 35, and the user side from -5 to 16 with a default of 7.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            // SELECTION
            COOLING_GEO_WATER_OUT_MIN = 20.0;
            COOLING_GEO_WATER_OUT_MAX = 65.0;
            COOLING_GEO_WATER_OUT = 35.0;
            COOLING_GEO_WATER_DT_MIN = 3.0;
            COOLING_GEO_WATER_DT_MAX = 20.0;
            COOLING_GEO_WATER_DT = 5.0;

            COOLING_USR_WATER_OUT_MIN = -5.0;
            COOLING_USR_WATER_OUT_MAX = 16.0;
            COOLING_USR_WATER_OUT = 7.0;
            COOLING_USR_WATER_DT_MIN = 3.0;
            COOLING_USR_WATER_DT_MAX = 10.0;
            COOLING_USR_WATER_DT = 5.0;

            // CHECK
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7.0;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3.0;

            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45.0;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5.0;

            // These flags describe the unit as water-condensed, able to cool and heat, and not
            // reversible on the gas side.
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Returns true when the loaded and calculated data set has no error messages; `unitDS` is
        /// handed back as `DS` at the end in every path that reaches it.
        /// </summary>
        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same commercial code as the last successful load: catalogue data is not reloaded,
            // only the cached `DS` is copied over and recalculated when asked.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Pump data in the incoming set is kept across this copy, so pumps chosen by
                    // the caller survive a recalculation.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);

                    // A cached set that still carries messages is not recalculated; its messages
                    // are passed to the caller and the call reports failure.
                    if (DS.Messages.Count > 0)
                    {
                        // Something went wrong but if I try to send to the web service a new selection
                        // whereas the other one did not finish i need to gather its data
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // New code: the incoming set becomes the working set and the cache key is cleared
                // first, so if any step below returns early the next call reloads instead of
                // trusting half-loaded data.
                DS = unitDS;
                oldComCode = string.Empty;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                // Size is read before the parse-error check; on a parsing error the method returns
                // false with `oldComCode` still empty.
                DS.UnitSize = unitConfig.GetKey("size");

                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }
                else
                {
                    DS.ClearData();
                    DS.rateItaly = unitConfig.UnitRateIta;
                    DS.rateForeign = unitConfig.UnitRateExp;

                    // Maps the power supply key to the unit voltage: "2" or "4" gives 230 V, "5"
                    // or "9" gives 500 V, any other value gives 400 V; for example "5" yields
                    // `unitVolt` 500 with `nominalVolt` 400.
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

                    // Loads catalogue values keyed mostly by the "version" key; when
                    // "heat_recovery" has the value "°" the fourth key is empty, otherwise it and
                    // the ninth are built from heat recovery plus version. A failed load returns
                    // false and leaves the cache key empty.
                    if (!DS.LoadValues(
                        unitConfig.GetKey("version"),
                        unitConfig.GetKey("version"),
                        unitConfig.GetKey("version"),
                        (unitConfig.IsValue("heat_recovery", "°") ? "" : zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"))),
                        unitConfig.GetKey("heat_recovery"),
                        unitConfig.GetKey("version"),
                        unitConfig.GetKey("version"),
                        unitConfig.GetKey("version"),
                        zentaVio.Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                        unitConfig.GetKey("version"),
                        false))
                        return false;

                    // ESEER is the first entry of the generic diagram for this size and version.
                    DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
                    // The drawing gets an "_SP" suffix only when the dimensions report a non-empty
                    // technical space, for example "WaterFrames_Big_SP.jpg".
                    DS.GeneralData.Dimensions.DrawingName = $"WaterFrames_Big{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                    // For ".UE" codes above size "2002" cooling is switched off; if heating is not
                    // requested either, nothing is left to calculate and the load fails with the
                    // cache key still empty.
                    if (unitConfig.UnitCode.Contains(".UE") && unitConfig.IsSizeGreaterThan("2002"))
                    {
                        DS.Results.Cooling.ToDo = false;

                        if (!DS.Results.Heating.ToDo)
                            return false;
                    }

                    // From size "1602" upward, every energy data entry whose MODENE is "F", the
                    // main one and each extra, is set to variable flow on both sides with patterns
                    // "VW" for the source and "VWVO" for the plant.
                    if (!DS.EnergyData.IsEmpty() && unitConfig.IsSizeEqualToOrGreaterThan("1602"))
                    {
                        if (DS.EnergyData.MODENE == "F")
                        {
                            DS.EnergyData.SourceVariableFlow = true;
                            DS.EnergyData.SourceFlowPattern = "VW";
                            DS.EnergyData.PlantVariableFlow = true;
                            DS.EnergyData.PlantFlowPattern = "VWVO";
                        }

                        foreach (var tempItem in DS.EnergyData.Extras)
                        {
                            if (tempItem.MODENE == "F")
                            {
                                tempItem.SourceVariableFlow = true;
                                tempItem.SourceFlowPattern = "VW";
                                tempItem.PlantVariableFlow = true;
                                tempItem.PlantFlowPattern = "VWVO";
                            }
                        }
                    }
                }
                // The cache key is stored only after every load step has passed, which is what
                // makes the first branch above valid on the next call.
                oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {
                // Calculation runs for both cached and fresh data, so a caller can load without
                // calculating by passing false.
                calcWorkingModes();
            }

            // totalWeight & totalCharge become > 0 after having loaded all values
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0 && DS.GeneralData.InnerExchanger.Content > 0)
            {
                // Operating weight is empty weight plus the water content of both exchangers, each
                // truncated to an integer; for example 1200 + 45.6 + 30.2 gives 1275.
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
                
                // Units whose heat recovery key is not "°" must also include the recovery
                // exchanger content; if that content is 0 the operating weight is reset to 0
                // rather than left incomplete.
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (DS.GeneralData.RecoveryExchanger.Content == 0)
                        DS.GeneralData.Weight_working = 0;
                    else
                        DS.GeneralData.Weight_working += (int)DS.GeneralData.RecoveryExchanger.Content;
                }
            }

            unitDS = DS;
            return (DS.Messages.HasErrors() == false);
        }

        /// <summary>
        /// Returns the configurator's "model" key with an empty second key, or two empty strings
        /// when the object is not initialised or the code fails to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create<string, string>(string.Empty, string.Empty);

            // Only an unlinked configurator is re-pointed to the requested code; a linked one
            // answers for the code it already holds.
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create<string, string>(string.Empty, string.Empty);
                }
            }

            string model = unitConfig.GetKey("model");
            string key = string.Empty;

            return Tuple.Create(model, key);
        }

        /// <summary>
        /// Updates options for the current code: the allowed operating modes are reset each call,
        /// then cooling is forbidden for ".UE" codes above size "2002", matching the cooling
        /// switch-off in `GetUnitData`.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UnitInfo.NotAllowedOperatingMode = Aldenex.ChillerSelector.Calculator.UnitInfos.NotAllowedOperatingModes.None;

            if (unitConfig.UnitCode.EndsWith(".UE") && unitConfig.IsSizeGreaterThan("2002"))
            {
                UnitInfo.NotAllowedOperatingMode = Aldenex.ChillerSelector.Calculator.UnitInfos.NotAllowedOperatingModes.Cooling;
            }
            
            // The first control in `ctrls` is treated as the cooling user outlet temperature, so
            // the list must not be empty.
            UpdateCoolUsrTwout(ctrls[0]);
        }

        /// <summary>
        /// The local envelopes are used only when the configurator now holds the requested code; a
        /// linked engine holding a different code falls back to the base implementation.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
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
        /// Lists unit codes and full commercial names that match the searched keys and the
        /// capacities asked in the reference set, trying each size in range against each requested
        /// version.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sWWchiller referenceDS)
        {
            List<Tuple<string, string>> _serviceResult = new List<Tuple<string, string>>();
            DataTable dt;
            List<string> versions = new List<string>();
            Tuple<int, int> capacityCooling = new Tuple<int, int>(0, 0);
            Tuple<int, int> capacityHeating = new Tuple<int, int>(0, 0);

            // Without the "water_chiller" key this family offers nothing and the empty list is
            // returned.
            if (!searchedKeys.Contains("water_chiller"))
                return _serviceResult;

            // The standard and high-efficiency keys both map to version "°", and either low-noise
            // key maps to "L"; if neither group is searched, no version is tried and no unit is
            // returned.
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency"))
                versions.Add("°");

            if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency"))
                versions.Add("L");

            // A capacity window around the asked value, widened by the tolerance percentage on
            // each side, is built only when a capacity was asked; otherwise (0, 0) is passed for
            // that mode.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacityCooling = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                capacityHeating = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100), referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));

            dt = zentaVio.Generic.FindUnitRange(unitCode, versions.ToArray(), capacityCooling, capacityHeating);

            if (dt == null || dt.Rows.Count == 0)
                return _serviceResult;

            // The chosen options list is reused and overwritten for every candidate; each name is
            // built from it right away, so later overwrites don't change earlier results.
            List<string> chosenOptions = unitConfig.GetChosenOptions();

            foreach (DataRow dr in dt.Rows)
            {
                // Slot 0 of the options list holds the size, taken from the "Size" column of each
                // row found.
                chosenOptions[0] = dr["Size"].ToString();

                foreach (string version in versions)
                {
                    chosenOptions[unitConfig.GetKeyIndex("version")] = version;

                    // Only combinations the configurator accepts are added; for example two sizes
                    // in range and two versions give at most four results.
                    if (unitConfig.CheckConfiguration(chosenOptions))
                    {
                        _serviceResult.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOptions.ToArray())));
                    }
                }
            }

            return _serviceResult;
        }

        /// <summary>
        /// Compares the unit length `C` with a limit given in whole metres or feet: metric
        /// multiplies by 1000 and imperial by 304.8, so a limit of 3 means 3000 or 914.4 in the
        /// units of `C`. A length of 0 is never too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int unitLength = DS.GeneralData.Dimensions.C;

            if (unitLength != 0)
            {
                if (zentaVio.MySession.Current.AppSystem.IsMetricLength())
                    return (unitLength > maxLength * 1000);
                else
                    return (unitLength > maxLength * 304.8);
            }

            return false;
        }

        /// <summary>
        /// Builds the technical document from the cooling and heating results of the last
        /// calculation; null is returned until both `DS` and the configurator exist.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null) return null;

            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", false, DS.Results.Cooling.Capacity,
                DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.Results.Heating.Capacity,
                DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                null, 0, 0, 0d, 0, 0d,
                null, 0, 0, 0d, 0, 0d,
                mSystem_converter);
        }

        /// <summary>
        /// Sets the allowed range of the cooling user outlet control and resets its value to the
        /// default when it falls outside that range.
        /// </summary>
        private void UpdateCoolUsrTwout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double minValue = COOLING_USR_WATER_OUT_MIN;
            double maxValue = COOLING_USR_WATER_OUT_MAX;
            double defaultValue = COOLING_USR_WATER_OUT;
            // Rounding to five decimals keeps values a hair beyond a limit from counting as out of
            // range.
            double original = Math.Round(tbox.value, 5);

            // In Checking mode the range is the union of the cooling envelopes' X spans; with no
            // envelopes `Min` throws InvalidOperationException.
            if (selType == zentaVio.Generic.eSelectionType.Checking)
            {
                List<Aldenex.ChillerSelector.Calculator.Envelope> envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

                minValue = envelopes.Min(envelope => envelope.MinX());
                maxValue = envelopes.Max(envelope => envelope.MaxX());

                // Only the upper limit clamps the default: with envelopes from 0 to 5 the default
                // 7 becomes 5, while a default below the minimum is left as is.
                if (defaultValue > maxValue) defaultValue = maxValue;
            }

            // For example with range -5 to 16 and a value of 18, the control is reset to 7; an
            // in-range value is kept.
            if ((original < minValue || original > maxValue)) tbox.value = defaultValue;

            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }

        /// <summary>
        /// Runs the full-load calculation for cooling, heating and recovery, then part-load
        /// analysis and IPLV, writing all results and messages into `DS`; it needs `DS`, the
        /// voltages and the configurator already loaded by `GetUnitData`.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater _calc;

            // COOLING
            Aldenex.ChillerSelector.WaterToWater.UnitInfo cooling_info = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo heating_info = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            Aldenex.ChillerSelector.WaterToWater.UnitInfo recovery_info = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            double fullLoad = 1.0;

            // SOURCE
            cooling_info.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            cooling_info.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            cooling_info.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            cooling_info.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            cooling_info.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cooling_info.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cooling_info.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            // PLANT
            cooling_info.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cooling_info.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cooling_info.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cooling_info.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            cooling_info.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cooling_info.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cooling_info.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // Polynomials are loaded before `Run`, so their outlet water is derived from the
            // temperatures present in `DS` before this calculation.
            cooling_info.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CoolingCapacity);
            cooling_info.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CoolingAbsorbed);

            cooling_info.Capacity = DS.GeneralData.Cooling.Capacity;
            cooling_info.Power = DS.GeneralData.Cooling.Power;
            cooling_info.Current = DS.GeneralData.Cooling.Current;
            cooling_info.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Cooling);

            // Heating starts from a deep copy of the cooling info, so it shares the cooling
            // exchanger setpoints and limits and differs only in its polynomials and envelopes;
            // without heating the default empty info is passed.
            if (DS.Results.Heating.ToDo)
            {
                heating_info = cooling_info.DeepCopy(); // HEATING
                heating_info.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.HeatingCapacity);
                heating_info.coeff_power = loadPolyData(zentaVio.Generic.ePolyType.HeatingAbsorbed);
                heating_info.envelopes = loadEnvelopes(zentaVio.Generic.eCalcWhere.Heating);
            }

            if (DS.Results.Recovery.ToDo)
            {
                // Heat recovery "D" uses the partial recovery polynomial with power set to -1; any
                // other value uses the total recovery polynomial.
                if (unitConfig.IsValue("heat_recovery", "D"))  // PARTIAL RECOVERY
                {
                    recovery_info.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.PartialRecoveryCapacity);
                    recovery_info.Power = -1;
                }
                else  // TOTAL RECOVERY
                {
                    recovery_info.coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.TotalRecoveryCapacity);
                }

                recovery_info.Capacity = DS.GeneralData.Recovery.Capacity;
                recovery_info.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery_info.inner_exchanger.DT = RECOVERY_WATER_DT;
                recovery_info.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recovery_info.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recovery_info.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery_info.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery_info.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            _calc = new Aldenex.ChillerSelector.WaterToWater(cooling_info, null, heating_info, recovery_info, null, nominalVolt, unitVolt, DS.CalculationRule);
            // The calculator is told the unit reverses on the water side, consistent with
            // `IsGasReversible` being false in `Setup`.
            _calc.IsWaterReversible = true;
            _calc.SkipStatusOnErrors = SkipStatusOnErrors;
            _calc.Run(DS);
            // Calculator messages are appended, so earlier messages already in `DS` are kept.
            DS.Messages.AddRange(_calc.Messages);

            // In the working-modes-only mode no part-load, energy or IPLV work is done.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.JustWorkingModes)
                return;

            Tuple<string, string> polyKeys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // COOLING
            if (DS.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling))
            {
                _calc.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, polyKeys.Item1, polyKeys.Item2,
                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, fullLoad);
            }

            // HEATING
            if (DS.Results.Heating.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating))
            {
                _calc.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, polyKeys.Item1, polyKeys.Item2,
                    HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, fullLoad);
            }

            // Row 0 of the part-load data is seeded with the full-load water flows and
            // temperatures before the part-load calculation reads it.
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

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                    DS.Results.Cooling.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN,
                    out bool lowTemperatureCondenser,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    fullLoad, null, null, true, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, DS.CalculationRule);

                // When row 0 is the 100% load point its capacity, power and EER are replaced by
                // the full-load results, so both tables agree at full load.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                // A low condenser temperature found during part load becomes a cooling message,
                // not an error that stops the method.
                if (lowTemperatureCondenser)
                {
                    DS.Messages.Add(new zentaVio.Generic.CalculationMessage()
                    {
                        where = zentaVio.Generic.eCalcWhere.Cooling,
                        message = zentaVio.Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }
            }

            // Heating part load follows the same steps as cooling, seeding row 0 from heating
            // results and passing the heating steps and the heating user outlet minimum.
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

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                    DS.Results.Heating.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN,
                    out bool lowTemperatureCondenser,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    fullLoad, null, null, true, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, DS.CalculationRule);

                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                if (lowTemperatureCondenser)
                {
                    DS.Messages.Add(new zentaVio.Generic.CalculationMessage()
                    {
                        where = zentaVio.Generic.eCalcWhere.Heating,
                        message = zentaVio.Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }
            }

            // IPLV is computed every time the method gets this far, even without part-load rows,
            // using cooling full-load data and deep copies of the result pumps, so that call works
            // on copies and not on the pumps stored in `DS`.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                DS.GeneralData.CoolingCircuit.ThermalDispersion, DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), true, zentaVio.Generic.AHRI_RULE_FOR_50HZ);
        }
        
        /// <summary>
        /// Returns polynomial coefficients for the given type, first working out the outlet water
        /// temperature at which the polynomial is looked up.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            double outletWater;
            Tuple<string, string> keys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                // Cooling and partial recovery both use the cooling source exchanger temperatures
                // and the cooling source step.
                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                            DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep,
                            Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;

                case zentaVio.Generic.ePolyType.HeatingCapacity:
                    // Heating types are looked up as their cooling counterparts, but with the
                    // outlet water worked out from the heating source exchanger in heating mode.
                    unitType = zentaVio.Generic.ePolyType.CoolingCapacity;
                    outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                            DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep,
                            Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;

                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    unitType = zentaVio.Generic.ePolyType.CoolingAbsorbed;
                    outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep,
                        Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;

                case zentaVio.Generic.ePolyType.TotalRecoveryCapacity:
                    // Total recovery takes its outlet water from the recovery exchanger's
                    // temperatures and the recovery step.
                    outletWater = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(
                        DS.Results.Recovery.InnerExchanger.InletTemperature, DS.Results.Recovery.InnerExchanger.OutletTemperature, RECOVERY_WATER_DT, DS.Results.Recovery.InnerExchanger.ThermalStep,
                        Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;

                default:
                    // Any other type is looked up with NaN as the outlet water.
                    outletWater = double.NaN;
                    break;
            }

            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, outletWater, 0);
        }

        /// <summary>
        /// The stored envelope set is always the cooling one for this size and application; `useAs`
        /// only says which mode the envelopes are applied to.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere useAs)
        {
            return zentaVio.Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("application"), zentaVio.Generic.eCalcWhere.Cooling, useAs);
        }

        /// <summary>
        /// Picks one value from the generic diagram for this size and version; index 0 is what
        /// `GetUnitData` stores as ESEER, and an index past the end throws
        /// IndexOutOfRangeException.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            double[] data = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0");

            return data[type];
        }
    }
}
