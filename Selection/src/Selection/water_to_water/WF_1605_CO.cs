/*
 * Selects and calculates one water-condensed chiller family that does both cooling and heating.
 * Init stores the unit code and a configuration engine, then Setup fills the default water
 * temperature ranges and the unit information, so Init must run before any other member.
 * GetUnitData parses the commercial code, loads the database values into DS once per code, and on
 * every call sets the gas type, can run calcWorkingModes, and derives the working weight.
 * calcWorkingModes builds cooling, heating and recovery exchanger descriptions from the defaults
 * and the loaded data, then runs the WaterToWater calculation, part-load analysis and IPLV. The
 * other overrides read the same engine and DS.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using static PageDocument.Document;
using zentaVio;
using static Aldenex.ChillerSelector.partLoad;
using static zentaVio.MySession;
using static zentaVio.Generic;
using static Aldenex.ChillerSelector.pumpData;
using static Aldenex.ChillerSelector.Calculator.CoolingCircuitType;

namespace Selection.water_to_water
{
    class WF_1605_CO : _Base
    {
        /// <summary>
        /// Set together with nominalVolt in GetUnitData from the power_supply key, and both are
        /// passed to WaterToWater in calcWorkingModes.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        /// <summary>
        /// Checking when the engine binds to matches, Free otherwise.
        /// </summary>
        eSelectionType selType;

        /// <summary>
        /// Gas type as loaded from the database for the current commercial code. It is kept so that
        /// GetUnitData can restore it on every call when hasOptionalXP10 is off after an earlier
        /// call replaced it with R513A.
        /// </summary>
        GasTypes standardGasType;

        /// <summary>
        /// The ".UE" suffix is stripped only from unitCode; the engine is still built from the full
        /// unit_code. With isEngineLinked false this class owns the engine and writes the
        /// commercial code into it itself in GetUnitData, PolynomialSearchKeys and GetEnvelopes.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Engine matching is bound only for Checking selections; Free selections leave it
            // unbound.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// The caller's engine is used as it is: the selection type is read back from
        /// BindToMatches, and isEngineLinked true stops later calls from overwriting its commercial
        /// code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Free);
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Default temperatures and thermal steps used by calcWorkingModes, loadPolyData and the
        /// energy analysis.
        /// </summary>
        void Setup()
        {
            part_load = new partLoad();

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

            // The heating source-side limits copy the cooling user-side limits, and the heating
            // user-side limits below copy the cooling source-side limits. Changing a COOLING_* min
            // or max here therefore also moves the matching heating limit, while the heating
            // defaults stay separate (heating source DT 3 against cooling user DT 5).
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
            RECOVERY_WATER_OUT_MAX = 50;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // Describes the unit as water-condensed, cooling and heating, and not gas-reversible.
            // calcWorkingModes instead marks the WaterToWater calculation as water-reversible.
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Commercial code whose database values currently sit in DS. It stays empty until the
        /// first load succeeds.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Returns false on a parse or load failure, on messages carried by cached data, or when DS
        /// ends with errors. unitDS is replaced by DS on every path that reaches the end.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load, so the database load is skipped.
            // ClearAndCopyDataButKeepingPumps is called on unitDS with DS. If DS then holds any
            // message, those messages are handed to the caller and the call stops before any
            // calculation.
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
                // A new code makes DS take the caller's data, and the full parse and load follows.
                DS = unitDS;
                // Stored only once loading has succeeded, so a code that fails to parse or load is
                // parsed again on the next call with the same code instead of taking the reuse
                // branch.
                oldComCode = string.Empty;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;
                // Size is read only after the commercial code has been written into the engine. A
                // parsing error makes the call return false before DS is cleared.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;
                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                //VOLT
                var volt = unitConfig.GetKey("power_supply");
                // Power supply keys "5" and "9" give a 500 V unit against a 400 V nominal. Every
                // other key gives 400/400.
                if (volt == "5" || volt == "9")
                {
                    unitVolt = 500;
                    nominalVolt = 400;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }

                string model = unitConfig.GetKey("version");
                // With heat_recovery equal to "°" the recovery version string is empty; otherwise
                // it is built from the model and the recovery key. The setup version combines
                // model, setup and recovery. A failed load returns false and leaves oldComCode
                // empty.
                if (!DS.LoadValues(
                    model,
                    model, //power supplies
                    model, //displays
                    unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(model, unitConfig.GetKey("heat_recovery")),
                    unitConfig.GetKey("heat_recovery"),
                    model, //low noise option
                    model, //pressure meter
                    unitConfig.GetKey("setup"),
                    BuildDbVersion(model, unitConfig.GetKey("setup"), unitConfig.GetKey("heat_recovery")),
                    model,
                    false)
                )
                    return false;

                // Entry 0 of the generic diagram becomes ESEER.
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
                // Captured right after loading, before the XP10 override below can change the gas
                // type.
                standardGasType = DS.GeneralData.CoolingCircuit.GasType;
                // Sizes up to 6412 use the small drawing and larger sizes the big one. "_SP" is
                // appended when the technical space is not empty: for example, size 6412 with an
                // empty technical space gives "WF_Small.jpg".
                if (unitConfig.IsSizeEqualToOrLessThan("6412"))
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                oldComCode = unitDS.CommercialCode;
            }

            // Applied on both branches, because hasOptionalXP10 can change between calls that
            // carry the same commercial code.
            if (hasOptionalXP10)
                DS.GeneralData.CoolingCircuit.GasType = GasTypes.R513A;
            else
                DS.GeneralData.CoolingCircuit.GasType = standardGasType;

            

            if (CalculateToo)
                calcWorkingModes();

            // A working weight is derived only when the empty weight and both exchanger contents
            // are positive; otherwise the existing value is left untouched. Contents are truncated
            // to int: empty 500, outer 12.7 and inner 8.4 give 500 + 12 + 8 = 520.
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0 && DS.GeneralData.InnerExchanger.Content > 0)
            {
                DS.GeneralData.Weight_working =
                    DS.GeneralData.Weight_empty +
                    (int)DS.GeneralData.OuterExchanger.Content +
                    (int)DS.GeneralData.InnerExchanger.Content;
                // Any recovery option other than "°" adds the recovery exchanger content. A zero
                // content sets the whole working weight to 0 rather than giving a total without
                // it.
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (DS.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        DS.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        DS.GeneralData.Weight_working += (int)DS.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            unitDS = DS;
            return (!DS.Messages.HasErrors());
        }

        /// <summary>
        /// Returns the engine's "model" key as Item1 and its "version" key as Item2. Both are empty
        /// when Init has not run or the code fails to parse. When the engine is not linked this
        /// also writes commercialCode into it, so callers pass the engine's own code to avoid
        /// changing the loaded unit.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return new Tuple<string, string>(string.Empty, string.Empty);
            if (isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return new Tuple<string, string>(string.Empty, string.Empty);
            }
            var pwrSupKey = unitConfig.GetKey("model");
            var versionKey = unitConfig.GetKey("version");

            return new Tuple<string, string>(pwrSupKey, versionKey);
        }

        /// <summary>
        /// Envelopes come from loadEnvelopes only when the engine ends up holding the requested
        /// code. A linked engine set to another code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (isEngineLinked == false)
                unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns pairs of unit code and full unit name for sizes found within the requested
        /// capacity ranges. It returns an empty list unless "water_chiller" is among the keys or
        /// the range lookup finds rows.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            var availableUnits = new List<Tuple<string, string>>();

            if (searchedKeys.Contains("water_chiller") == false)
                return availableUnits;

            var selectedSetup = new List<string>();
            var selectedVersion = new List<string>();
            // Version keys map to version options ("standard" to "°", "highefficiency" to "A")
            // and, separately, to setup options (plain to "°", "lownoise" to "L"). For example,
            // "version-lownoise-highefficiency" alone gives version "A" with setup "L".
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-lownoise-standard"))
                selectedVersion.Add("°");
            if (searchedKeys.Contains("version-highefficiency") || searchedKeys.Contains("version-lownoise-highefficiency"))
                selectedVersion.Add("A");

            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency"))
                selectedSetup.Add("°");
            if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency"))
                selectedSetup.Add("L");

            var coolingCapacityInterval = new Tuple<int, int>(0, 0);
            var heatingCapacityInterval = new Tuple<int, int>(0, 0);

            // An asked capacity of 100 with a tolerance of 10 gives the interval (90, 110) after
            // truncation to int. A mode with nothing asked keeps (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                int coolingMinCapacity = (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0));
                int coolingMaxCapacity = (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0));
                coolingCapacityInterval = new Tuple<int, int>(coolingMinCapacity, coolingMaxCapacity);
            }
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                int heatingMinCapacity = (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0));
                int heatingMaxCapacity = (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0));
                heatingCapacityInterval = new Tuple<int, int>(heatingMinCapacity, heatingMaxCapacity);
            }

            var table = FindUnitRange(unitCode, selectedVersion.ToArray(), coolingCapacityInterval, heatingCapacityInterval);

            if (table == null || table.Rows.Count == 0)
                return availableUnits;

            // The engine's chosen options are a template. Position 0 takes the size, and the
            // version and setup positions are overwritten for each row and setup, while every
            // other option keeps the engine's current choice. Each combination that passes
            // CheckConfiguration is added, so one row can yield two units.
            var keysOrderSetup = unitConfig.GetChosenOptions();
            foreach (DataRow row in table.Rows)
            {
                keysOrderSetup[0] = row["Size"].ToString();
                keysOrderSetup[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();
                foreach (string s in selectedSetup)
                {
                    keysOrderSetup[unitConfig.GetKeyIndex("setup")] = s;
                    if (unitConfig.CheckConfiguration(keysOrderSetup))
                        availableUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", keysOrderSetup.ToArray())));
                }
            }

            return availableUnits;
        }

        /// <summary>
        /// Sizes up to 6412 are measured on dimension B, larger sizes on C. maxLength is in metres
        /// for metric sessions (times 1000) and in feet otherwise (times 304.8), so the length is
        /// compared in millimetres: with metric 3, 3200 is too long. A length of 0 is never too
        /// long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int length = DS.GeneralData.Dimensions.C;
            if (unitConfig.IsSizeEqualToOrLessThan("6412"))
                length = DS.GeneralData.Dimensions.B;

            if (length != 0)
            {
                if (MySession.Current.AppSystem.IsMetricLength())
                    return length > maxLength * 1000.0;
                else
                    return length > maxLength * 304.8;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns null until GetUnitData has set DS. The selected cooling and heating results,
        /// circuit counts and exchanger connections from DS are passed to the shared document
        /// builder.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
                return null;

            return GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10,
                DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.Results.Heating.Capacity, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                null, 0, 0, 0, 0, 0,
                null, 0, 0, 0, 0, 0,
                mSystem_converter);
        }

        /// <summary>
        /// Notes are added only when warningOnly is set. The valve alert appears when any requested
        /// mode leaves the inner exchanger below 4: cooling requested with an inner outlet of 2
        /// adds it once, even if heating also qualifies.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var notes = new List<PageDocument.Document.baseElement>();
            if (DS == null)
                return notes;

            if (warningOnly)
            {
                if ((DS.Results.Cooling.ToDo && DS.Results.Cooling.InnerExchanger.OutletTemperature < 4) ||
                    (DS.Results.Heating.ToDo && DS.Results.Heating.InnerExchanger.OutletTemperature < 4))
                    notes.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
            }

            return notes;
        }
        
        // CALCOLI
        void calcWorkingModes()
        {
            // heatUnit and recoveryUnit stay empty UnitInfo objects when their mode is not
            // requested and are still passed to WaterToWater. After the run, Checking mode stops,
            // while other runs go on to energy analysis, part load and finally IPLV, which is
            // computed on deep copies of the cooling pumps whatever the mode status.
            WaterToWater unit;
            WaterToWater.UnitInfo coolUnit = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo heatUnit = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo recoveryUnit = new WaterToWater.UnitInfo();
            // Loss factor passed unchanged to both part-load calculations.
            double thermalLossPercentage = 1;

            // unità condensata ad acqua
            coolUnit.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            coolUnit.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            coolUnit.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            coolUnit.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            // K coefficient and flow limits come from the loaded exchanger data, not from the
            // defaults.
            coolUnit.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            coolUnit.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            coolUnit.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            coolUnit.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            coolUnit.inner_exchanger.DT = COOLING_USR_WATER_DT;
            coolUnit.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            coolUnit.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            coolUnit.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            coolUnit.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            coolUnit.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // Polynomials are picked using the requested temperatures already in DS.Results, so
            // those inputs must be set before this runs.
            coolUnit.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolUnit.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            coolUnit.Capacity = DS.GeneralData.Cooling.Capacity;
            coolUnit.Power = DS.GeneralData.Cooling.Power;
            coolUnit.Current = DS.GeneralData.Cooling.Current;

            coolUnit.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            if (DS.Results.Heating.ToDo)
            {
                // A deep copy, so the heating fields set below do not touch coolUnit; heating
                // keeps the cooling exchanger defaults, K coefficients and flow limits.
                heatUnit = ObjectExtensions.DeepCopy(coolUnit);

                heatUnit.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
                heatUnit.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);

                heatUnit.envelopes = loadEnvelopes(eCalcWhere.Heating);

                // Only when heating is requested at exactly 45 °C with a 5 K step on the outer
                // side and 7 °C with a 3 K step on the inner side, both without glycol, are the
                // inner flow limits set to NaN for the calculation.
                if (DS.Results.Heating.OuterExchanger.OutletTemperature == HEATING_USR_WATER_OUT &&
                    DS.Results.Heating.OuterExchanger.ThermalStep == HEATING_USR_WATER_DT &&
                    DS.Results.Heating.OuterExchanger.Glycol == 0 &&
                    DS.Results.Heating.InnerExchanger.OutletTemperature == 7 &&
                    DS.Results.Heating.InnerExchanger.ThermalStep == 3 &&
                    DS.Results.Heating.InnerExchanger.Glycol == 0
                    )
                {
                    heatUnit.inner_exchanger.Qmin = Double.NaN;
                    heatUnit.inner_exchanger.Qmax = Double.NaN;
                }
            }

            if (DS.Results.Recovery.ToDo)
            {
                // Recovery option "D" uses the partial-recovery polynomial without reversal and
                // sets Power to -1. Any other recovery option uses the total-recovery polynomial
                // with reversal.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recoveryUnit.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    recoveryUnit.hasReversedPolinomial = false;
                    recoveryUnit.Power = -1;
                }
                else
                {
                    recoveryUnit.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    recoveryUnit.hasReversedPolinomial = true;
                }
                recoveryUnit.Capacity = DS.GeneralData.Recovery.Capacity;

                recoveryUnit.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryUnit.inner_exchanger.DT = RECOVERY_WATER_DT;
                recoveryUnit.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryUnit.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryUnit.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryUnit.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryUnit.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The two null slots and the voltages are passed positionally; the order must match
            // the WaterToWater constructor.
            unit = new WaterToWater(coolUnit, null, heatUnit, recoveryUnit, null, nominalVolt, unitVolt, DS.CalculationRule);
            unit.IsWaterReversible = true;
            unit.HasOptionalXP10 = hasOptionalXP10;
            unit.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run writes its results into DS. Its messages are appended so that GetUnitData sees
            // any errors.
            unit.Run(DS);
            DS.Messages.AddRange(unit.Messages);
            // Checking mode ends here, with no energy analysis, part load or IPLV.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Checking)
                return;

            var polySearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // Each energy analysis runs only when its mode succeeded and CanPartload finds data
            // for this unit, size and keys.
            if (DS.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                unit.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, polySearchKeys.Item1, polySearchKeys.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN);
            }
            if (DS.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2, partLoad.OperatingMode.Heating))
            {
                unit.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, polySearchKeys.Item1, polySearchKeys.Item2, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN);
            }

            part_load.hasOptionalXP10 = hasOptionalXP10;
            // The first part-load row is seeded with the full-load flows and temperatures before
            // Calculate runs.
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
                bool condLowTemp;
                part_load.Calculate(
                                unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2,
                                DS.Results.Cooling.PartLoadData,
                                DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN,
                                out condLowTemp,
                                DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                                DS.GeneralData.CoolingCircuit.ThermalDispersion, thermalLossPercentage,
                                null, null,
                                true,
                                partLoad.OperatingMode.Cooling, DS.CalculationRule);
                // A first row at 100 % load is overwritten with the full-load results, so it
                // matches the main selection exactly.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }
                // Low condensing temperature found during part load becomes a cooling message.
                if (condLowTemp)
                {
                    DS.Messages.Add(new CalculationMessage { where = eCalcWhere.Cooling, message = eCalcMessages.PartLoadLowTemperature_Condenser });
                }
            }
            // Same seeding and full-load overwrite as for cooling. Heating passes the heating
            // steps and minimum and flags heating in any resulting message.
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
                bool condLowTemp;
                part_load.Calculate(
                        unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2,
                        DS.Results.Heating.PartLoadData,
                        DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN,
                        out condLowTemp,
                        DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                        DS.GeneralData.CoolingCircuit.ThermalDispersion, thermalLossPercentage,
                        null, null,
                        true,
                        partLoad.OperatingMode.Heating, DS.CalculationRule);
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }
                if (condLowTemp)
                {
                    DS.Messages.Add(new CalculationMessage { where = eCalcWhere.Heating, message = eCalcMessages.PartLoadLowTemperature_Condenser });
                }
            }

            // calcolo IPLV

            DS.GeneralData.Cooling.IPLV = part_load.IPLV(
                unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2,
                DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                DS.GeneralData.CoolingCircuit.ThermalDispersion,
                DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(),
                true, AHRI_RULE_FOR_50HZ
                );
        }

        /// <summary>
        /// The heating and total-recovery cases each compute a temperature through
        /// CalculatePolynomialOutletWater from the matching exchanger's inlet and outlet, its
        /// default step and the requested step. That temperature and the engine's size and search
        /// keys select coefficients in LoadPolynomial. An unknown type passes NaN.
        /// </summary>
        double[] loadPolyData(ePolyType unitType)
        {
            double coolingEvapTemp;

            var polySearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.PartialRecoveryCapacity:
                    coolingEvapTemp = WaterToWater.CalculatePolynomialOutletWater(
                                        DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep,
                                        Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;
                case ePolyType.HeatingCapacity:
                    // Heating types are remapped to their cooling counterparts, so the same
                    // coefficient tables are read at the heating outer-side temperature.
                    unitType = ePolyType.CoolingCapacity;
                    coolingEvapTemp = WaterToWater.CalculatePolynomialOutletWater(
                                        DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep,
                                        Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                case ePolyType.HeatingAbsorbed:
                    unitType = ePolyType.CoolingAbsorbed;
                    coolingEvapTemp = WaterToWater.CalculatePolynomialOutletWater(
                                        DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep,
                                        Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                case ePolyType.TotalRecoveryCapacity:
                    // Total recovery takes its temperature from the recovery inner exchanger,
                    // computed in heating mode.
                    coolingEvapTemp = WaterToWater.CalculatePolynomialOutletWater(
                                        DS.Results.Recovery.InnerExchanger.InletTemperature, DS.Results.Recovery.InnerExchanger.OutletTemperature, RECOVERY_WATER_DT, DS.Results.Recovery.InnerExchanger.ThermalStep,
                                        Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                default:
                    coolingEvapTemp = Double.NaN;
                    break;
            }
            return LoadPolynomial(
                                unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2,
                                unitType, 0, coolingEvapTemp);
        }

        /// <summary>
        /// The lookup uses the unit code, the engine's size and an empty key. eCalcWhere.Cooling is
        /// passed as one argument and the requested mode as the other.
        /// </summary>
        List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, eCalcWhere.Cooling, operationMode);
        }

        /// <summary>
        /// Values come from the generic diagram for this size and version with both extra keys "0".
        /// type is a plain index into them, and GetUnitData reads index 0 as ESEER.
        /// </summary>
        double GetEfficiencyRatio(int type)
        {
            var values = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0");
            return values[type];
        }
    }
}
