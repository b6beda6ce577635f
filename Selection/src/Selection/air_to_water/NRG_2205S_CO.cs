/*
 * Configures and calculates one air-to-water, cooling-only chiller from a commercial code. The
 * code is held by a ConfigEngine that is either built here from the code or taken over from a
 * linked engine. Init sets the working ranges and the unit family. GetUnitData loads the unit's
 * database values into the cached ke dataset once per commercial code, then runs calcWorkingModes,
 * which feeds polynomial coefficients, envelopes and pump data to an AirToWater calculator and
 * then to the part-load and IPLV steps. The other overrides read the same engine and ke to bound
 * input controls, list matching sizes, build technical text and notes, and report fan speed
 * control.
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

namespace Selection.air_to_water
{
    internal class NRG_2205S_CO : _Base
    {
        /// <summary>
        /// Set to 400 together with nominalVolt each time a new commercial code is loaded, and
        /// passed to LoadPumpList and to the AirToWater calculator.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Set only by loadPlumbingData and added to the running pump count in TechnicalDocument.
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// Commercial code whose data ke currently holds; while it is empty, the next GetUnitData
        /// call always reloads.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Builds its own engine from the unit code. With isEngineLinked false, later methods push
        /// each commercial code they receive into that engine themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // The engine binds to matches only in checking mode; the other Init reads this flag
            // back to recover the selection type.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an existing engine. Because isEngineLinked is true, later methods leave the
        /// engine's commercial code as the owner set it, so it may differ from the code they are
        /// given.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches) ? eSelectionType.Checking : eSelectionType.Selection;

            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Each default lies inside its range: air 35 in -10..50, leaving water 7 in -8..20, water
        /// DT 5 in 3..10, recovery out 45 in 35..65, recovery DT 5 in 3..15. The Update methods use
        /// these values to bound and reset controls, and calcWorkingModes passes them to the
        /// calculator.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 20;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;
            UnitInfo.Family = Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Calculator.UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Returns true only when ke ends with no error messages, and on that path unitDS is
        /// replaced by the cached ke. The same code reuses ke; a new code reloads everything first.
        /// On the early false returns, unitDS keeps its own object.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {

            //check unit (gross) data
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Messages left after the copy stop the calculation: they are handed to unitDS
                    // and unitDS is not replaced by ke.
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
                // On a new code ke starts from the caller's data. oldComCode is cleared here and
                // set only after loading completes, so a failure here makes the next call load
                // this code again.
                ke = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // A code the engine cannot parse returns false here, with oldComCode still empty,
                // so the next call tries this code again.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                // Clears ke before LoadValues fills it, so no values from the previous code
                // remain.
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                unitVolt = 400;
                nominalVolt = 400;

                // Most arguments are the version alone or combined by BuildDbVersion with
                // fan_group or plumbing. The fourth argument is empty when heat_recovery equals
                // "°". A failed load returns false and leaves oldComCode empty.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   ((unitConfig.IsValue("heat_recovery", "°")) ? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"))),
                                   unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"),
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                   unitConfig.GetKey("version"), ""))
                {
                    return false;
                }

                // Reference conditions come from the defaults: inlet = 7 + 5 = 12, outlet 7, air
                // 35.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // && binds before ||, so the inline drawing goes to size 0352 with version U or N,
                // or to any size from 0502 up. For example, 0352 with version A gets the recessed
                // drawing. The "_SP" suffix is added when the technical space is not empty.
                if (unitConfig.IsSizeEqualTo("0352") && (unitConfig.IsValue("version", "U") || unitConfig.IsValue("version", "N"))
                    || unitConfig.IsSizeEqualToOrGreaterThan("0502"))
                {
                    ke.GeneralData.Dimensions.DrawingName = String.Format("Square_InlineFans_QEe{0}.jpg", ((ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP"));
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ((ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP"));
                }
                // Runs after LoadValues because it adds pump currents to the FLA and LRA values
                // that LoadValues loaded.
                loadPlumbingData();

                // For plumbing 00 or 09, extras whose ITEM ends in "0_" are dropped from the
                // energy data.
                if (unitConfig.IsValue("plumbing", "00") || unitConfig.IsValue("plumbing", "09"))
                {
                    ke.EnergyData.Extras.RemoveAll(m => m.ITEM.EndsWith("0_"));
                }
                // Reached only after every load step succeeded, which marks ke as valid for this
                // code.
                oldComCode = unitDS.CommercialCode;
            }
            if (CalculateToo)
            {
                //calculation part
                if (unitConfig.IsValue("heat_recovery", "D"))    //PARTIAL RECOVERY
                {
                    // In partial recovery, an inlet below 35 puts the message on unitDS rather
                    // than ke and returns before unitDS is replaced. Otherwise a note to check the
                    // inlet temperature is added to the recovery results.
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new CalculationMessage { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }
                    else
                    {
                        ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                calcWorkingModes();
            }

            // The caller receives the cached object itself, so later changes to unitDS also change
            // ke.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and version keys for polynomial and part-load lookups; for cooling,
        /// the version is combined with fan_group. An uninitialised instance or an unparsable code
        /// gives two empty strings. On an unlinked engine it also switches the engine to
        /// commercialCode, which changes what every later GetKey call returns.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            var model = unitConfig.GetKey("model");
            var version = unitConfig.GetKey("version");
            if (mode == partLoad.OperatingMode.Cooling)
            {
                version = BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
            }
            return Tuple.Create(model, version);
        }

        /// <summary>
        /// Expects at least three controls, in this order: air temperature, leaving water
        /// temperature, recovery water range.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            //if switching between engine or directly with commcode ignore
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateRecTwRange(ctrls[2]);
        }

        /// <summary>
        /// Recovery uses the heating envelopes. The extra parameters are not used here. If the
        /// engine still holds another code, which happens with a linked engine, the base
        /// implementation answers instead.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            if (unitConfig.CommercialCode == commercialCode)
            {
                if (mode == eCalcWhere.Recovery)
                {
                    return loadEnvelopes(eCalcWhere.Heating);
                }
                else
                {
                    return loadEnvelopes(mode);
                }
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);   //needed for un-initialized class loading
            }
        }

        /// <summary>
        /// Returns nothing unless "air_chiller" is among the searched keys. Each version key adds
        /// its option codes, which are turned into database versions before FindUnitRange. With an
        /// asked capacity of 100 and a tolerance of 10, the capacity window is (90, 110), truncated
        /// to int. With no asked capacity the window stays (0, 0).
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {

            List<Tuple<string, string>> lstFound = new List<Tuple<string, string>>();
            if (!searchedKeys.Contains("air_chiller")) { return lstFound; }

            DataTable dt;
            List<string> kaVersions = new List<string>();
            Tuple<int, int> capacityControl = new Tuple<int, int>(0, 0);

            if (searchedKeys.Contains("version-standard"))
            {
                kaVersions.Add("°");
            }
            if (searchedKeys.Contains("version-highefficiency"))
            {
                kaVersions.Add("A");
                kaVersions.Add("U");
            }
            if (searchedKeys.Contains("version-lownoise-standard"))
            {
                kaVersions.Add("L");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                kaVersions.Add("E");
                kaVersions.Add("N");
            }
            for (int i = 0; i < kaVersions.Count; i++)
            {
                kaVersions[i] = BuildDbVersion(kaVersions[i]);
            }

            // Only a positive asked capacity narrows the range search; otherwise the (0, 0) window
            // is passed as it is.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                    capacityControl = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)),
                                                            (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            }
            dt = FindUnitRange(unitCode,
                               kaVersions.ToArray(),
                               capacityControl);

            if (dt == null || dt.Rows.Count == 0) { return lstFound; }

            List<string> unitOpts;
            bool sizeEnvelopeCheck;
            // Starts from the engine's currently chosen options, so options not overwritten below,
            // such as heat_recovery, keep the current choice in every candidate.
            unitOpts = unitConfig.GetChosenOptions();
            sizeEnvelopeCheck = false;
            foreach (DataRow dr in dt.Rows)
            {
                // The row's size is written to the first slot, while version, fan_group and
                // application are placed by their key index.
                unitOpts[0] = dr["Size"].ToString();
                unitOpts[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();
                foreach (string s in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Reset for each fan group, so each size, version and fan group combination
                    // adds at most one entry: the first application that passes the configuration
                    // check and whose cooling envelope covers the reference leaving water
                    // temperature.
                    sizeEnvelopeCheck = false;
                    unitOpts[unitConfig.GetKeyIndex("fan_group")] = s;
                    foreach (string an in unitConfig.GetKeyOptionList("application"))
                    {
                        if (!sizeEnvelopeCheck)
                        {
                            unitOpts[unitConfig.GetKeyIndex("application")] = an;
                            if (unitConfig.CheckConfiguration(unitOpts))
                                if (loadEnvelopes(unitOpts[unitConfig.GetKeyIndex("size")],
                                                    BuildDbVersion(unitOpts[unitConfig.GetKeyIndex("application")],
                                                                   unitOpts[unitConfig.GetKeyIndex("heat_recovery")],
                                                                   unitOpts[unitConfig.GetKeyIndex("version")],
                                                                   unitOpts[unitConfig.GetKeyIndex("fan_group")]),
                                                      eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                                {
                                    // The entry pairs the unit code with the unit name followed by
                                    // all option codes joined without separators.
                                    lstFound.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", unitOpts.ToArray())));
                                    sizeEnvelopeCheck = true;
                                }
                        }
                    }
                }
            }

            return lstFound;
        }

        /// <summary>
        /// Versions L, E and N have fan speed control above size 0352, and at 0352 only with N. Fan
        /// group J or heat recovery D adds it for any version and size. For example, size 0352 in
        /// version E returns false unless J or D is set.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            bool retValue = false;

            if (unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"))
            {
                retValue = unitConfig.IsSizeGreaterThan("0352") || (unitConfig.IsSizeEqualTo("0352") && unitConfig.IsValue("version", "N"));
            }
            retValue |= unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D");

            return retValue;
        }

        /// <summary>
        /// Returns null until ke exists. DCPXon and the pump results come from the last
        /// calculation, so this is meaningful only after GetUnitData has run with calculation. The
        /// printed pump count includes the standby pumps.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // Pumps are reported when DCPX is active, or when fan speed control exists without fan
            // group J.
            bool hasPumps = DCPXon || (hasFanSpeedControl() && !unitConfig.IsValue("fan_group", "J"));

            return GetTechnicalDocument(language, unitConfig, "model", hasPumps, DCPXon, false,
                                        ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                        ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                                        ((unitConfig.IsValue("plumbing", "00")) ? null : "plumbing"), ke.Results.Cooling.Pumps.Count + standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                        mSystem_converter);
        }

        /// <summary>
        /// Produces only warning notes; with warningOnly false the list is always empty.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> retValue = new List<baseElement>();
            if (ke == null)
            {
                return retValue;
            }
            if (warningOnly)
            {
                // Partial recovery that calcWorkingModes switched off produces the
                // no-recovery-capacity note.
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    retValue.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                if (DCPXon)
                {
                    retValue.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
                // A dry air temperature below -10 adds the accessory note for XLA.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                {
                    retValue.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }
            }

            return retValue;
        }

        /// <summary>
        /// In checking mode the air range comes from the lowest MinY and highest MaxY over the
        /// cooling envelopes instead of -10..50. A value outside the range, compared after rounding
        /// to five decimals, is reset to 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double min_limit = COOLING_AIR_MIN;
            double max_limit = COOLING_AIR_MAX;
            double default_value = COOLING_AIR;
            double currentVal = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(eCalcWhere.Cooling);
                min_limit = envelopes.Min(delegate (Envelope envelope) { return envelope.MinY(); });
                max_limit = envelopes.Max(delegate (Envelope envelope) { return envelope.MaxY(); });
            }
            if (currentVal < min_limit || currentVal > max_limit)
            {
                tbox.value = default_value;
            }

            tbox.minimum_value = min_limit;
            tbox.maximum_value = max_limit;
        }

        /// <summary>
        /// Uses the envelopes' X axis for the leaving water range. The default is lowered to the
        /// envelope maximum when that is below 7: with a maximum of 5, an out-of-range value resets
        /// to 5.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min_limit = COOLING_WATER_OUT_MIN;
            double max_limit = COOLING_WATER_OUT_MAX;
            double default_value = COOLING_WATER_OUT;
            double currentVal = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(eCalcWhere.Cooling);
                min_limit = envelopes.Min(delegate (Envelope envelope) { return envelope.MinX(); });
                max_limit = envelopes.Max(delegate (Envelope envelope) { return envelope.MaxX(); });
                if (default_value > max_limit)
                {
                    default_value = max_limit;
                }
            }
            if (currentVal < min_limit || currentVal > max_limit)
            {
                tbox.value = default_value;
            }

            tbox.minimum_value = min_limit;
            tbox.maximum_value = max_limit;
        }

        /// <summary>
        /// The range is fixed at 35..65, and heat recovery T lowers the top to 55. For example, 60
        /// with T resets to 45.
        /// </summary>
        private void UpdateRecTwRange(control_item tbox)
        {
            double min_limit = RECOVERY_WATER_OUT_MIN;
            double max_limit = RECOVERY_WATER_OUT_MAX;
            double default_value = RECOVERY_WATER_OUT;
            double currentVal = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "T"))
            {
                max_limit = 55;
            }

            if (currentVal < min_limit || currentVal > max_limit)
            {
                tbox.value = default_value;
            }

            tbox.minimum_value = min_limit;
            tbox.maximum_value = max_limit;
        }

        /// <summary>
        /// Builds cooling inputs from ke and the defaults, and recovery inputs only when recovery
        /// is requested, then runs AirToWater on ke. In nominal mode it stops after the base run.
        /// Otherwise it adds the energy analysis, part-load points and IPLV, all using the cooling
        /// polynomial keys.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater calc;
            var cooling = new AirToWater.UnitInfo();
            var recovery = new AirToWater.UnitInfo();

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
            cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // With plumbing 09, the generic diagram values are added to the cooling inputs: the
            // first as power, truncated to int, and the second as current.
            if (unitConfig.IsValue("plumbing", "09"))
            {
                var pumpValues = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "20", "0");
                cooling.Power += (int)pumpValues[0];
                cooling.Current += pumpValues[1];
            }

            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    // Partial recovery stays requested only at a dry air temperature of 20 or
                    // above; at 15 it is switched off, which later triggers the note in GetNotes.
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
            // The recovery info is passed even when it was left empty because recovery is not
            // requested.
            calc = new AirToWater(cooling, null, null, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(ke);

            // DCPXon is read after Run, and TechnicalDocument and GetNotes depend on it.
            DCPXon = calc.IsDCPactive;
            ke.Messages.AddRange(calc.Messages);

            if (CalculationMode == SelectionCalculationMode.Nominal)
            {
                return;
            }

            var unitPs = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // The energy analysis runs only if the cooling result is valid and part-load data
            // exists for these keys.
            if (ke.Results.Cooling.Status
                && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), unitPs.Item1, unitPs.Item2, partLoad.OperatingMode.Cooling))
            {
                calc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, unitPs.Item1, unitPs.Item2, COOLING_WATER_DT, 1.0, double.NaN);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first part-load row with zero DT takes the full-load water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0.0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), unitPs.Item1, unitPs.Item2,
                                    ke.Results.Cooling.PartLoadData,
                                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                    COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                    1.0, ke.Results.Cooling.Pumps.DeepCopy(),
                                    partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // A first row at load 100 is overwritten with the full-load results, so it matches
                // the main calculation; EER is taken from COP().
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Runs in every non-nominal calculation, even when the part-load steps above were
            // skipped.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), unitPs.Item1, unitPs.Item2,
                                                        ke.GeneralData.Cooling.Capacity,
                                                        ke.GeneralData.Cooling.Power,
                                                        COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                                        ke.Results.Cooling.Pumps.DeepCopy(),
                                                        AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Chooses the lookup temperature and search keys by polynomial type. Total recovery types
        /// pass the recovery water outlet temperature in the air temperature slot. Unknown types
        /// pass NaN and empty keys.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double airT;
            Tuple<string, string> unitPs;
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    airT = ke.Results.Cooling.AirExchanger.DryTemperature;
                    unitPs = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    airT = ke.Results.Cooling.AirExchanger.DryTemperature;
                    unitPs = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                case ePolyType.TotalRecoveryCapacity:
                case ePolyType.TotalRecoveryAbsorbed:
                    airT = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    unitPs = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    airT = double.NaN;
                    unitPs = Tuple.Create(string.Empty, string.Empty);
                    break;
            }
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), unitPs.Item1, unitPs.Item2, unitType, 0, airT, 0);
        }

        /// <summary>
        /// Loads the pump list for the plumbing option and adds each pump's maximum current to FLA
        /// and LRA, but only to values already above zero.
        /// </summary>
        private void loadPlumbingData()
        {
            // Plumbing 00 and 09 have no pump list, so the standby count stays 0 and the pumps
            // and current additions are skipped.
            standby_pumps = 0;
            // Matches either of the two listed values.
            if (unitConfig.IsValue("plumbing", "00", "09"))
            {
                return;
            }
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                int pumpNum = 0;
                // Reads the plumbing code after its first character: an even number such as 4
                // gives one standby pump, an odd one gives none, and a non-numeric rest leaves
                // zero.
                if (Int32.TryParse(unitConfig.GetKey("plumbing").Substring(1), out pumpNum))
                {
                    standby_pumps = ((pumpNum % 2 == 0) ? 1 : 0);
                }
            }

            foreach (pumpData pump in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }
            // A non-clearable message is added when no pumps were found for a plumbing option that
            // expects them.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false,
                });
            }
        }

        /// <summary>
        /// Uses the engine's current size and the version built from application, heat_recovery,
        /// version and fan_group.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("application"),
                                                                            unitConfig.GetKey("heat_recovery"),
                                                                            unitConfig.GetKey("version"),
                                                                            unitConfig.GetKey("fan_group")), operationMode);
        }

        /// <summary>
        /// With heat recovery D, the envelope tagged "dcp" is merged into the standard envelope and
        /// removed, but only when both are found. Otherwise the list is returned as loaded.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            List<Envelope> envelopes = LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                var partRecoveryEnvelope = envelopes.Find(env => env.Tag == "dcp");
                var standardEnvelope = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                if (standardEnvelope != null & partRecoveryEnvelope != null)
                {
                    standardEnvelope.MergeWith(partRecoveryEnvelope);
                    envelopes.Remove(partRecoveryEnvelope);
                }
            }
            return envelopes;
        }
    }
}
