/*
 * Configures and calculates one cooling-only, air-condensed chiller model from a commercial code,
 * on top of the shared _Base selection logic. Init stores the unit code and a ConfigEngine, either
 * created here or supplied by a caller, and sets the default temperature limits. GetUnitData
 * parses the code, loads catalogue values, pumps and the drawing name into the shared data set ke,
 * and caches that load by commercial code. When a calculation is asked for, calcWorkingModes feeds
 * polynomials and envelopes into the AirToWater calculator and adds part-load and IPLV figures.
 * TechnicalDocument and GetNotes read ke and give nothing until GetUnitData has filled it.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static zentaVio.Generic;
using ChillerCalculator = Aldenex.ChillerSelector.AirToWater;
using Generic = zentaVio.Generic;

namespace Selection.air_to_water
{
    internal class NRGI_2002_CO : _Base
    {
        /// <summary>
        /// Commercial code of the last load that finished; GetUnitData compares against it to skip
        /// reparsing, and it stays empty until the first successful load.
        /// </summary>
        private string oldComCode = string.Empty;
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking selections narrow the control ranges to the unit's envelopes in UpdateCoolTBS
        /// and UpdateCoolTWout; other types keep the fixed limits from Setup.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Set by loadPlumbingData and added to the loaded pump count in TechnicalDocument.
        /// </summary>
        private int standby_pumps;

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // ".UE" is stripped so unitCode matches the keys used for envelope, polynomial, pump
            // and range lookups, while the ConfigEngine still gets the full code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // Only Checking selections bind the engine to matches; the engine overload of Init
            // reads this flag back to recover selType.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            // An engine created here has the commercial code pushed into it by GetUnitData,
            // PolynomialSearchKeys, UpdateOptions and GetEnvelopes; a linked engine is never
            // rewritten by them.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.None);

            unitConfig = engine;

            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets the default operating points and input limits for this model and a fresh part_load;
        /// both Init overloads call it last.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();
            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 50.0;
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
            RECOVERY_WATER_DT = 5.0;
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }

        public override bool GetUnitData(ref Aldenex.ChillerSelector.Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last completed load: nothing is reparsed, the cached ke is only
            // refreshed from unitDS when a calculation follows, and any message raised there
            // aborts with those messages handed back.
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
                // ke takes the caller's data set and oldComCode is cleared before parsing and set once
                // the values have loaded, so a later call with the same code loads again if this fails.
                ke = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;

                ke.UnitSize = unitConfig.GetKey("size");

                // A code that fails to parse stops before any data is cleared, and oldComCode
                // stays empty so the next call retries.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;

                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;
                // Database versions come from the version key alone or combined with the fan
                // group, plumbing or heat recovery key; when heat_recovery has the value "°" the
                // recovery argument is an empty string. A failed load returns false with
                // oldComCode still empty.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                                   BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }),
                                   BuildDbVersion(new string[] { unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }),
                                   unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(new string[] { unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version") }),
                                   unitConfig.GetKey("heat_recovery"),
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"),
                                   "")) return false;
                oldComCode = unitDS.CommercialCode;

                // set default to nominal value
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // With the defaults from Setup the reference inlet is 7 + 5 = 12 and the outlet 7.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Sizes from "382" up use the inline-fan drawing and smaller ones the recessed-fan
                // drawing; either gets the "_SP" suffix when the technical space is not empty.
                if (unitConfig.IsSizeEqualToOrGreaterThan("382"))
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_InlineFans_QEe{0}.jpg",
                                ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_RecessedFans_QEe{0}.jpg",
                                ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // setup pompe e serbatoi
                loadPlumbingData();
            }

            if (CalculateToo)
            {
                // For heat_recovery "D" a recovery inlet below 35 is an error that stops before
                // the calculator runs; otherwise a note about checking that inlet temperature is
                // attached to the recovery results.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }
                    else
                    {
                        ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                calcWorkingModes();
            }

            // Hands ke back through the ref parameter; success means no error among ke's messages,
            // including those the calculator added.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Gives a pair of empty strings before Init or when the code fails to parse; otherwise
            // the model and version keys, which loadPolyData and calcWorkingModes use as
            // polynomial and part-load search keys.
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            string unitType = unitConfig.GetKey("model");
            string unitVersion = unitConfig.GetKey("version");

            return Tuple.Create(unitType, unitVersion);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            // The first control is handled as the air temperature input and the second as the
            // water outlet input, so the list needs at least two items in that order.
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            // Loads this model's envelopes when the engine holds the requested code; a linked
            // engine holding another code falls back to the base lookup.
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);
            else return base.GetEnvelopes(commercialCode, mode);
        }

        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> units = new List<Tuple<string, string>>();

            DataTable tab = null;

            List<string> vv = new List<string>();
            var capacity_range = new Tuple<int, int>(0, 0);

            // Without the "air_chiller" key, or without either supported version key, the list
            // comes back empty and no database lookup happens.
            if (!searchedKeys.Contains("air_chiller")) return units;

            if (searchedKeys.Contains("version-highefficiency")) vv.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) vv.Add("E");
            if (vv.Count == 0) return units;

            for (int i = 0; i < vv.Count; i++) vv[i] = BuildDbVersion(vv[i]);

            // The capacity window is the asked capacity plus or minus the tolerance percent,
            // truncated to integers: 100 with tolerance 5 gives (95, 105). With no asked capacity
            // the window stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) capacity_range = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))), (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))));
            tab = Generic.FindUnitRange(unitCode, vv.ToArray(), capacity_range);

            if (tab == null || tab.Rows.Count == 0) return units;

            // The same option list is reused for every row, so each row overwrites only the size
            // at index 0 and the version at its key index; every other choice is the one currently
            // configured.
            List<string> configuredOptions = unitConfig.GetChosenOptions();
            foreach (DataRow r in tab.Rows)
            {
                configuredOptions[0] = r["Size"].ToString();
                configuredOptions[unitConfig.GetKeyIndex("version")] = r["Version"].ToString();

                // Rows whose size and version don't form a valid configuration with the current
                // options are dropped; each kept entry pairs the unit code with the unit name
                // followed by the joined option values.
                if (unitConfig.CheckConfiguration(configuredOptions))
                {
                    units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", configuredOptions.ToArray())));
                }
            }

            return units;
        }

        public override bool hasFanSpeedControl()
        {
            return true;
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has filled ke.
            if (ke == null || unitConfig == null) return null;

            // The pump count passed is the loaded pump list plus standby_pumps, and the plumbing
            // label is left out for plumbing "00".
            return Generic.GetTechnicalDocument(language, unitConfig, "model",
                                        false, false, false,
                                        ke.Results.Cooling.Capacity,
                                        ke.Results.Cooling.AirExchanger.DryTemperature,
                                        ke.Results.Cooling.WaterExchanger.InletTemperature,
                                        ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                        ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
                                        ke.GeneralData.WaterExchanger.Connections(),
                                        unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                                        ke.Results.Cooling.Pumps.Count + standby_pumps,
                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                        mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> ret = new List<baseElement>();

            if (ke == null) return ret;

            // Only warnings are produced here; with warningOnly false the list comes back empty.
            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (ke.Results.Recovery.ToDo == false)
                    {
                        ret.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                    }
                }

                // Air below -10, the lower air limit set in Setup, is reported as needing the
                // "XLA" accessory.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                {
                    ret.Add(new FormattedText(String.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }
            }

            return ret;
        }

        private void UpdateCoolTBS(control_item tbox)
        {
            double min = COOLING_AIR_MIN, max = COOLING_AIR_MAX, def = COOLING_AIR;

            double val = Math.Round(tbox.value, 5);

            // Checking widens or narrows the range to the union of the cooling envelopes' Y spans,
            // from the smallest minimum to the largest maximum.
            if (this.selType == eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinY());
                max = envelopes.Max(envelope => envelope.MaxY());
            }

            // An out-of-range value is reset to the default rather than clamped: 55 against the
            // fixed maximum of 50 becomes 35. The test uses the value rounded to five decimals, so
            // a value within that rounding of a bound counts as inside.
            if (val < min || val > max) tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        private void UpdateCoolTWout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN, max = COOLING_WATER_OUT_MAX, def = COOLING_WATER_OUT;

            double val = Math.Round(tbox.value, 5);

            // Checking uses the X spans of the cooling envelopes and lowers the default to the
            // largest X when 7 lies above it, so a reset cannot exceed the new maximum.
            if (this.selType == eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinX());
                max = envelopes.Max(envelope => envelope.MaxX());

                if (def > max) def = max;
            }

            if (val < min || val > max) tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Builds cooling and recovery inputs, runs the calculator on ke, and then, unless
        /// CalculationMode is 0, adds part-load rows and the IPLV.
        /// </summary>
        private void calcWorkingModes()
        {
            ChillerCalculator.UnitInfo coolingInfo = new ChillerCalculator.UnitInfo();
            ChillerCalculator chiller;
            ChillerCalculator.UnitInfo recoveryInfo = new ChillerCalculator.UnitInfo();
            coolingInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            coolingInfo.Power = ke.GeneralData.Cooling.Power;
            coolingInfo.Current = ke.GeneralData.Cooling.Current;
            coolingInfo.Air_temperature = COOLING_AIR;
            coolingInfo.WaterOut_temperature = COOLING_WATER_OUT;
            coolingInfo.DT = COOLING_WATER_DT;
            coolingInfo.DT_min = COOLING_WATER_DT_MIN;
            coolingInfo.DT_max = COOLING_WATER_DT_MAX;
            coolingInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolingInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolingInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            coolingInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // Recovery inputs are filled only when recovery is requested; otherwise an empty
            // UnitInfo is passed. Heat_recovery "D" loads only a capacity polynomial and cancels
            // recovery below 20 air dry temperature; any other value loads capacity and
            // absorbed-power polynomials.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recoveryInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else
                {
                    recoveryInfo.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    recoveryInfo.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                }
                recoveryInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                recoveryInfo.Power = ke.GeneralData.Recovery.Power;
                recoveryInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryInfo.DT = RECOVERY_WATER_DT;
                recoveryInfo.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryInfo.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The second and third inputs are null, so only the cooling and recovery inputs reach
            // the calculator, whose skip-on-error setting follows this unit's.
            chiller = new ChillerCalculator(coolingInfo, null, null, recoveryInfo, nominalVolt, unitVolt, ke.CalculationRule);
            chiller.SkipStatusOnErrors = SkipStatusOnErrors;
            chiller.Run(ke);
            // DCPXon mirrors the calculator's state after Run, and its messages reach ke before
            // the early exit below.
            DCPXon = chiller.IsDCPactive;
            ke.Messages.AddRange(chiller.Messages);

            // CalculationMode 0 stops after the full-load run, with no part-load rows and no IPLV
            // update.
            if (CalculationMode == 0) return;

            var searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The energy analysis runs only when full-load cooling succeeded and part-load data
            // exists for this size, model and version.
            if (ke.Results.Cooling.Status)
            {
                if (partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, partLoad.OperatingMode.Cooling))
                {
                    chiller.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, searchKeys.Item1, searchKeys.Item2, COOLING_WATER_DT, 1);
                }
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with zero water DT takes the full-load exchanger flow before
                // part_load.Calculate reads the rows.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, ke.Results.Cooling.PartLoadData,
                                            ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1,
                                            ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // A first row at 100 percent load is overwritten with the full-load capacity,
                // power and COP, so it matches the main result rather than the part-load estimate.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // The IPLV is recomputed whenever CalculationMode isn't 0, even when cooling failed,
            // with a copy of the pump list under AHRI_RULE_FOR_50HZ.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2,
                                                                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                                                                ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Loads polynomial coefficients of one type, keyed by unit code, size, and the model and
        /// version from PolynomialSearchKeys.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double AirTemperature;

            var searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // Cooling and partial-recovery polynomials are looked up at the current air dry
            // temperature from ke's results; every other type, total recovery here, passes NaN.
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    AirTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    AirTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    AirTemperature = double.NaN;
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, unitType, 0, AirTemperature, 0);
        }

        private void loadPlumbingData()
        {
            // Plumbing "00" and "09" load no pumps, so the pump list stays as it was and the
            // standby count is zero.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00", "09")) return;

            // Pumps are looked up by unit code, size, model and plumbing key, and the list
            // replaces the one in ke.
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                int number = 0;
                // The standby count is 1 when the plumbing key's characters after the first parse
                // as an even number and 0 when odd: "2" gives 1, "3" gives 0, and text that
                // doesn't parse leaves 0.
                if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out number)) standby_pumps = (number % 2 == 0 ? 1 : 0);
            }

            // update Electric values
            foreach (var p in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum input current is added to FLA and LRA only where they are
                // already positive, so a zero stays zero.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
            }
            // A missing pump match is flagged as a non-clearable message; plumbing "00" and "09"
            // return before this check.
            if (!ke.Results.hasPumps()) ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            var env = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), operationMode);

            // For heat_recovery "D" the envelope tagged "dcp" is merged into the standard one and
            // removed, so callers get one combined envelope; if either is missing the list is
            // returned unchanged.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                var dcp = env.Find(e => e.Tag == "dcp");
                var standard = env.Find(e => e.Type == Envelope.EnvelopeType.Standard);

                if (standard != null & dcp != null)
                {
                    standard.MergeWith(dcp);
                    env.Remove(dcp);
                }
            }

            return env;
        }
    }
}
