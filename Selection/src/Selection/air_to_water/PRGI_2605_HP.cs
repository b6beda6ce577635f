/*
 * Sets up and runs the selection for one air-to-water reversible heat pump family. It fixes
 * temperature limits and defaults, loads a unit's data for a commercial code, checks the recovery
 * inlet, and runs full-load, part-load and IPLV calculations. Either Init overload must run first:
 * both bind a configuration engine and call Setup, and isEngineLinked then decides whether later
 * methods push a commercial code into that engine. GetUnitData reloads data only when the
 * commercial code changes, keeping it in ke and oldComCode, and then calls calcWorkingModes, which
 * builds cooling, heating and recovery inputs from polynomials, envelopes and pump data. The
 * envelope, polynomial-key, note and technical-document methods all read the same engine and ke
 * dataset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using Newtonsoft.Json;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static PageDocument.Document;

namespace Selection.air_to_water
{
    internal class PRGI_2605_HP : _Base
    {
        /// <summary>
        /// Commercial code whose data ke currently holds; GetUnitData compares against it to skip
        /// reloading, and resets it to empty on a load failure so the next call reloads.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Supply voltages, both set to 400 on each reload in GetUnitData; unitVolt selects the
        /// pump list and both are handed to the AirToWater calculator.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Set by either Init; in Checking mode UpdateCoolTWout narrows the cooling outlet range to
        /// the unit's envelope.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Extra pumps counted in the technical document on top of the cooling pump list;
        /// recomputed by loadPlumbingData on every reload.
        /// </summary>
        private int standby_pumps = 0;
        
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // The .UE suffix is removed only from unitCode, used for data lookups, while the
            // engine below is still built from the full unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Checking mode binds the engine to matches; the second Init reads this flag back to
            // recover the selection type.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // False means this class drives the engine itself, so GetUnitData,
            // PolynomialSearchKeys, UpdateOptions and GetEnvelopes set its CommercialCode.
            isEngineLinked = false;
            Setup();
        }
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            // A linked engine keeps whatever commercial code was already set on it; the methods
            // here then read that code without overwriting it.
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Fixes the limits and defaults read across the class: cooling air -10 to 48, cooling
        /// outlet -10 to 20, heating outlet 25 to 80, recovery outlet 35 to 65, and water
        /// differences between 3 and 10, or 15 for recovery. Both Init overloads call it before any
        /// data is loaded.
        /// </summary>
        private void Setup()
        {
            // A fresh part-load calculator per Init, used by calcWorkingModes for part-load points
            // and IPLV.
            part_load = new partLoad();

            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 48;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 20;
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            HEATING_AIR_MIN = -20;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;

            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 80;
            HEATING_WATER_OUT = 45;

            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.LockAirGlycol = true;
            UnitInfo.MinimumLockCoolingAir = 5;
        }

        /// <summary>
        /// Loads and optionally calculates the unit named by unitDS.CommercialCode. It returns
        /// false on a code parsing error, a failed value load, a recovery inlet below 35 or any
        /// error message. When the code equals oldComCode,
        /// unitDS.ClearAndCopyDataButKeepingPumps(ref ke) runs instead of a reload; otherwise ke
        /// takes the caller's dataset and is filled from the engine, drawings and pump data. At the
        /// end unitDS is set to ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // On the cached path any message left in ke after this call aborts the method,
                    // and those messages are handed back on unitDS.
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
                // ke now refers to the caller's dataset, and oldComCode is updated before loading.
                // If a later step fails, oldComCode is cleared so the next call loads again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Reading the size key is the first read after the code is set, so a parsing error
                // surfaces here; clearing oldComCode stops the next call from treating the bad
                // code as already loaded.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                // Reset before loadPlumbingData, which picks pumps by unitVolt.
                unitVolt = 400;
                nominalVolt = 400;
                // The first heat_recovery argument is empty when the engine reports the value "°"
                // for that key, while the second always carries the raw key.
                if (!ke.LoadValues("", "", unitConfig.GetKey("plumbing"), unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("heat_recovery"), "", "", "", "", ""))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlets come from outlet and difference: cooling 7 + 5 gives 12,
                // heating 45 - 5 gives 40, and the heating wet bulb is one below dry bulb, 7 - 1 =
                // 6.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Sizes from 200 up get the recessed-fan drawing and smaller ones the inline-fan
                // drawing; either name gains _SP when the technical space data is not empty.
                if (unitConfig.IsSizeEqualToOrGreaterThan("200"))
                {
                    ke.GeneralData.Dimensions.DrawingName = $"Square_RecessedFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = $"Square_InlineFans_QEe{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                ke.GeneralData.SecurityArea.DrawingName = "PRM_security.jpg";

                // The pump lists and standby count must be loaded before the energy extras are
                // filtered and before calcWorkingModes reads pump data.
                loadPlumbingData();
                // Without plumbing (00) only extras with PlantVariableFlow or MODENE _A are kept,
                // and MoveFromExtra(0) is called when the main entry passes neither test. With any
                // plumbing every variable-flow extra is dropped, and MoveFromExtra(0) is called
                // when the main entry is variable-flow.
                if (unitConfig.IsValue("plumbing", "00"))
                {
                    ke.EnergyData.Extras.RemoveAll(m => !m.PlantVariableFlow && m.MODENE != "_A");
                    if (!ke.EnergyData.PlantVariableFlow && ke.EnergyData.MODENE != "_A")
                    {
                        ke.EnergyData.MoveFromExtra(0);
                    }
                }
                else
                {
                    ke.EnergyData.Extras.RemoveAll(m => m.PlantVariableFlow);
                    if (ke.EnergyData.PlantVariableFlow)
                    {
                        ke.EnergyData.MoveFromExtra(0);
                    }
                }
            }

            if (CalculateToo)
            {
                // Recovery option D requires a recovery inlet of at least 35. A lower value adds
                // TooLowInletTemp_Recovery and returns false before unitDS is reassigned;
                // otherwise a note asking to check the inlet is attached to the recovery results.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new CalculationMessage
                        {
                            where = eCalcWhere.Recovery,
                            message = eCalcMessages.TooLowInletTemp_Recovery
                        });
                        return false;
                    }
                    ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }
                // Runs on both the fresh and the cached path, so every call with CalculateToo
                // recalculates from the temperatures now in the results.
                calcWorkingModes();
            }

            unitDS = ke;

            // Warnings still return true; only messages counted as errors make the call fail.
            return !ListExtensions.HasErrors(ke.Messages);
        }

        /// <summary>
        /// Returns the polynomial lookup pair: the engine's model key and an empty version key.
        /// mode is not read, so cooling and heating share keys. An empty pair comes back when
        /// unitCode or unitConfig is null, or when an unlinked engine cannot parse commercialCode.
        /// For an unlinked engine the call also changes the engine's current commercial code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return new Tuple<string, string>(string.Empty, string.Empty);
            }

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return new Tuple<string, string>(string.Empty, string.Empty);
                }
            }

            var extSearchKey = unitConfig.GetKey("model");
            var searchkey_ver = string.Empty;

            return new Tuple<string, string>(extSearchKey, searchkey_ver);
        }

        /// <summary>
        /// Re-targets an unlinked engine and revalidates only the first control, the cooling outlet
        /// temperature box, through UpdateCoolTWout; ctrls must hold at least one item.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTWout(ctrls[0]);
        }

        /// <summary>
        /// Returns this unit's envelopes for mode when the engine holds commercialCode after the
        /// optional update. A linked engine holding another code falls back to the base class, and
        /// parameters are not passed on.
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
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists at most one configuration that fits the searched capacities and outlet
        /// temperatures, as the unit code plus the unit name followed by every chosen option joined
        /// without separators. The list is empty when air_heatpump is not searched or no size falls
        /// in range.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> unitFamilies = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("air_heatpump"))
            {
                return unitFamilies;
            }

            // A zero or negative asked capacity leaves the range at (0, 0), which is passed to
            // FindUnitRange as is.
            var capRange = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                                               referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            }
            var heatRange = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heatRange = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)),
                                                referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)));

            }

            DataTable selRow = FindUnitRange(unitCode, null, capRange, heatRange, null);
            if (selRow == null || selRow.Rows.Count == 0)
            {
                return unitFamilies;
            }


            // cc is the engine's chosen option list reused as a scratch configuration: index 0
            // gets each candidate size, and the application slot gets each option in turn.
            var cc = unitConfig.GetChosenOptions();
            List<Envelope> heatEnvelope;
            var ok = false;
            foreach (DataRow r in selRow.Rows)
            {
                cc[0] = r["Size"].ToString();

                foreach (var version in unitConfig.GetKeyOptionList("application"))
                {
                    // Once ok is set the loops keep running but test nothing more, so only the
                    // first size and application that pass are added.
                    if (!ok)
                    {

                        cc[unitConfig.GetKeyIndex("application")] = version;
                        if (unitConfig.CheckConfiguration(cc))
                        {
                            List<Envelope> coolEnvelope = loadEnvelopes(cc[unitConfig.GetKeyIndex("size")], cc[unitConfig.GetKeyIndex("application")], eCalcWhere.Cooling);
                            heatEnvelope = loadEnvelopes(cc[unitConfig.GetKeyIndex("size")], cc[unitConfig.GetKeyIndex("application")], eCalcWhere.Heating);

                            // The cooling outlet is checked against the X range of the cooling
                            // envelopes, and the heating outlet against the Y range of the heating
                            // envelopes.
                            if (coolEnvelope.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) &&
                                heatEnvelope.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                            {
                                unitFamilies.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", cc.ToArray())));
                                ok = true;
                            }
                        }
                    }
                }
            }
            return unitFamilies;
        }

        /// <summary>
        /// Always true, so TechnicalDocument passes hasFans as true whatever DCPXon holds.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return true;
        }

        /// <summary>
        /// Builds the technical document from the engine and the last calculated results, and
        /// returns null while ke or unitConfig is null. The pump count adds standby_pumps, so a
        /// plumbing code with an even numeric tail lists one more pump than the cooling list. The
        /// plumbing key is passed only when plumbing is not 00.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }
            var hasFans = DCPXon || hasFanSpeedControl();
            return GetTechnicalDocument(language,
                                        unitConfig,
                                        "model",
                                        hasFans,
                                        DCPXon,
                                        false,
                                        ke.Results.Cooling.Capacity,
                                        ke.Results.Cooling.AirExchanger.DryTemperature,
                                        ke.Results.Cooling.WaterExchanger.InletTemperature,
                                        ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                        ke.Results.Heating.Capacity,
                                        ke.Results.Heating.AirExchanger.DryTemperature,
                                        ke.Results.Heating.AirExchanger.WetTemperature,
                                        ke.Results.Heating.WaterExchanger.InletTemperature,
                                        ke.Results.Heating.WaterExchanger.OutletTemperature,
                                        ke.GeneralData.CoolingCircuit.CircuitNumber,
                                        ke.GeneralData.CoolingCircuit.CompressorNumber,
                                        ke.GeneralData.Cooling.AirExchanger.Number,
                                        ke.GeneralData.WaterExchanger.Connections(),
                                        unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                                        ke.Results.Cooling.Pumps.Count + standby_pumps,
                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                        ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                        ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                        mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var notes = new List<baseElement>();
            if (ke == null) { return notes; }
            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D")
                 && !ke.Results.Recovery.ToDo)
                {
                    notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }
                if (DCPXon)
                {
                    notes.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                {
                    notes.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }
            }

            ke.GeneralData.SecurityArea.Notes.Clear();
            ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note1", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note2", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note3", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note4", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note5", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note6", language)));
            ke.GeneralData.SecurityArea.Notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.GeneralData, "Security_R290_note7", language)));
            
            return notes;
        }
        /// <summary>
        /// Keeps the cooling outlet box inside its allowed range: -10 to 20 from Setup, or in
        /// Checking mode the X range across the cooling envelopes. An out-of-range value is reset
        /// to the default 7, which is lowered to the top of the range when that top is below 7. For
        /// example, an envelope top of 5 and an entered 12 set the box to 5. The box limits are
        /// updated even when the value is kept.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double curMin = COOLING_WATER_OUT_MIN;
            double curMax = COOLING_WATER_OUT_MAX;
            double _def = COOLING_WATER_OUT;

            double value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> coolEnvelope = loadEnvelopes(eCalcWhere.Cooling);
                curMin = coolEnvelope.Min(envelope => envelope.MinX());
                curMax = coolEnvelope.Max(envelope => envelope.MaxX());
                if (_def > curMax)
                {
                    _def = curMax;
                }
            }
            if (value < curMin || value > curMax)
            {
                tbox.value = _def;
            }
            tbox.minimum_value = curMin;
            tbox.maximum_value = curMax;
        }
        /// <summary>
        /// Fills cooling, heating and recovery inputs from the loaded general data, the Setup
        /// defaults, polynomials and envelopes, then runs AirToWater over ke. Unless the
        /// calculation mode is Simple it then adds energy analysis, part-load points and cooling
        /// IPLV. Polynomials are evaluated at the air temperatures already in ke's results, so
        /// those must be set before the call.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater pdcCalc;
            AirToWater.UnitInfo cool = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heat = new AirToWater.UnitInfo();
            AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();

            cool.Capacity = ke.GeneralData.Cooling.Capacity;
            cool.Power = ke.GeneralData.Cooling.Power;
            cool.Current = ke.GeneralData.Cooling.Current;
            cool.Air_temperature = COOLING_AIR;
            cool.WaterOut_temperature = COOLING_WATER_OUT;
            cool.DT = COOLING_WATER_DT;
            cool.DT_min = COOLING_WATER_DT_MIN;
            cool.DT_max = COOLING_WATER_DT_MAX;
            cool.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cool.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cool.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            cool.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cool.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cool.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            heat.Capacity = ke.GeneralData.Heating.Capacity;
            heat.Power = ke.GeneralData.Heating.Power;
            heat.Current = ke.GeneralData.Heating.Current;
            heat.Air_temperature = HEATING_AIR;
            heat.WaterOut_temperature = HEATING_WATER_OUT;
            heat.DT = HEATING_WATER_DT;
            heat.DT_min = HEATING_WATER_DT_MIN;
            heat.DT_max = HEATING_WATER_DT_MAX;
            heat.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heat.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heat.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            heat.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            heat.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            heat.envelopes = loadEnvelopes(eCalcWhere.Heating);

            // Plumbing 09 gets no pump list from loadPlumbingData. Instead, the first two values
            // of a generic diagram are added to the power of both modes (truncated to int) and to
            // their current.
            if (unitConfig.IsValue("plumbing", "09"))
            {
                var pumpCoeff = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), String.Empty, "20", "0");
                cool.Power += (int)(pumpCoeff[0]);
                cool.Current += pumpCoeff[1];
                heat.Power += (int)(pumpCoeff[0]);
                heat.Current += pumpCoeff[1];
            }
            if (ke.Results.Recovery.ToDo)
            {
                recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.Power = ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
            }

            pdcCalc = new AirToWater(cool, null, heat, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            pdcCalc.SkipStatusOnErrors = SkipStatusOnErrors;
            pdcCalc.Run(ke);
            // DCPXon feeds the DCPX note in GetNotes and the fan flag in TechnicalDocument.
            DCPXon = pdcCalc.IsDCPactive;
            ke.Messages.AddRange(pdcCalc.Messages);

            // Simple mode stops after the full-load run, leaving part-load data and IPLV
            // untouched.
            if (CalculationMode == SelectionCalculationMode.Simple)
            {
                return;
            }

            var coolPolyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var heatPolyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            // Energy analysis runs for a mode only when that mode's full-load run succeeded and
            // CanPartload accepts the size and keys.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), coolPolyKeys.Item1, coolPolyKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                pdcCalc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, coolPolyKeys.Item1, coolPolyKeys.Item2, COOLING_WATER_DT, 1, double.NaN);
            }

            if (ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), heatPolyKeys.Item1, heatPolyKeys.Item2, partLoad.OperatingMode.Heating))
            {
                pdcCalc.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, heatPolyKeys.Item1, heatPolyKeys.Item2, HEATING_WATER_DT, 1, partLoad.OperatingMode.Heating);
            }
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // When the first part-load point has no water difference, it is given the
                // full-load water flow before part_load.Calculate runs.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), coolPolyKeys.Item1, coolPolyKeys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);
                // A first point at 100 load is overwritten with the full-load capacity, power and
                // COP, so the table matches the full-load results.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }
            if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
            {
                if (ke.Results.Heating.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;
                }
                // Heating part load uses the heating Kcoefficient2, as the heating full-load setup
                // above does.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), heatPolyKeys.Item1, heatPolyKeys.Item2, ke.Results.Heating.PartLoadData, ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power, HEATING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient2, 1, ke.Results.Heating.Pumps.DeepCopy(), partLoad.OperatingMode.Heating, ke.CalculationRule);
                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }
            // IPLV is computed whenever the mode is not Simple, even if cooling failed, and it
            // uses cooling data only.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), coolPolyKeys.Item1, coolPolyKeys.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }
        /// <summary>
        /// Loads polynomial coefficients for one curve type using the cooling-mode search keys.
        /// Cooling and partial recovery curves are evaluated at the cooling air dry bulb, heating
        /// curves at the heating dry bulb, and other types get NaN. Each call goes through
        /// PolynomialSearchKeys, which re-sets an unlinked engine's code to its current value.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double _airInput;

            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    _airInput = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    _airInput = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    _airInput = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    _airInput = double.NaN;
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, _airInput, 0);
        }
        /// <summary>
        /// Resets standby_pumps, and unless plumbing is 00 or 09 loads the pump list for size,
        /// model and plumbing at unitVolt and copies it for heating. Each pump's maximum current is
        /// added to FLA and LRA only where those are already positive. A plumbing code whose part
        /// after the first character is an even number adds one standby pump: 12 gives 1 and 13
        /// gives 0.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", new string[] { "00", "09" }))
            {
                return;
            }

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                int number = 0;
                if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out number))
                {
                    standby_pumps = number % 2 == 0 ? 1 : 0;
                }
            }

            foreach (var p in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                }
            }

            // An empty pump list after loading raises PumpMissedMatch marked non-clearable; codes
            // 00 and 09 return earlier and never reach this check.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }
        /// <summary>
        /// Envelopes for the engine's current size and application.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }
        /// <summary>
        /// Every envelope load in this class ends here, always keyed by unitCode with the .UE
        /// suffix already removed.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            return LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, eCalcWhere.None);
        }

    }
}
