/*
 * Loads, calculates and documents one cooling-only, air-condensed chiller model, driven by a
 * configuration engine that parses the commercial code into option keys. One of the Init methods
 * must run first to set the unit code, the engine and the default limits. GetUnitData then loads
 * the sheet data for a code only when the code changes, keeps it in ke, and runs calcWorkingModes,
 * which also sets DCPXon. UpdateOptions, GetEnvelopes, GetAvailableUnits, TechnicalDocument and
 * GetNotes all read the same engine, ke and DCPXon, so their output follows the last code loaded
 * and calculated. When no engine is linked, several of these methods first point the engine at the
 * code they are given.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.air_to_water
{
    /// <summary>
    /// Holds its state in fields shared across calls, so one instance follows one unit at a time.
    /// </summary>
    class NSM_2610_CO : _Base
    {
        #region cool params

        /// <summary>
        /// Set from the power_supply key in GetUnitData before pumps are loaded, and passed to the
        /// pump lookup and the calculator.
        /// </summary>
        private int unitVolt, nominalVolt;
        /// <summary>
        /// Holds the code last loaded by GetUnitData, so a repeat call with that code skips
        /// reloading.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// In Checking mode, UpdateCoolTBS and UpdateCoolTWout take their limits from the envelopes
        /// instead of the fixed defaults.
        /// </summary>
        private Generic.eSelectionType selType;
        #endregion cool params

        #region init

        /// <summary>
        /// Added to the running pump count in TechnicalDocument. loadPlumbingData resets it on each
        /// load.
        /// </summary>
        private int standby_pumps;

        /// <summary>
        /// Builds a new engine for the code, so isEngineLinked is false and later calls may
        /// overwrite the engine's commercial code.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is removed only from unitCode. The engine still receives the full
            // unit_code.
            unitCode = unit_code.Replace(".UE", string.Empty);
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // The engine binds to matches only for Checking selections. Init(ConfigEngine)
            // reverses this mapping to recover selType.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine owned by the caller. With isEngineLinked true, other methods never
        /// change its commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", string.Empty);
            // Recovers the selection type from the engine: bound engines count as Checking, all
            // others as SingleUnit.
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.SingleUnit;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Both Init overloads call this after the engine is set, so the limits below are in place
        /// before any load or update.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 51;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 18;
            // With these defaults the reference inlet water in GetUnitData is 7 + 5 = 12.
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3.5;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }

        #endregion init

        #region get

        /// <summary>
        /// Returns true only when ke holds no error messages after loading and, if CalculateToo is
        /// set, after calculating. On success unitDS is replaced with ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last load: the sheet data in ke is reused and only the calculation
            // inputs are refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                // The engine may have been moved to another code by PolynomialSearchKeys,
                // GetEnvelopes or UpdateOptions, so it is pointed back at this code.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Called with ke by reference. Any messages it leaves in ke stop the call and
                    // are handed back through unitDS.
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
                // A new code: the incoming structure becomes ke and is loaded from scratch.
                ke = unitDS;
                // The code is recorded before the loading below. A failed load clears it again, so
                // the next call with the same code reloads instead of using the repeat branch.
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // The size is read right after the code is set. A parse error is then detected
                // from the engine's message before any data is cleared.
                ke.UnitSize = unitConfig.GetKey("size");

                /*unit data*/
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Data is cleared only after parsing succeeded, so a bad code leaves ke's previous
                // contents in place.
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Supply codes "2" and "4" give 230 V, codes "5" and "9" give 500 V, and any other
                // code gives 400 V. The nominal voltage is 400 in every case.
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

                // Each argument is a database key built from the version combined with another
                // option. Heat recovery gets no key when its value is "°". A failed load clears
                // oldComCode so the next call retries.
                if (!(ke.LoadValues(unitConfig.GetKey("version"), Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("version"), Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), unitConfig.GetKey("version"), unitConfig.GetKey("version"))))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The reference inlet is the outlet plus the design rise, for example 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Example: 12 air exchangers and an empty technical space give "VBlock_QEi.jpg".
                // With 10 or fewer exchangers and a filled space, the name is "VBlock_QEe_SP.jpg".
                ke.GeneralData.Dimensions.DrawingName = "VBlock_QE" + (ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e")
                + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";

                // Runs after the voltage switch, because the pump lookup needs unitVolt, and after
                // the sheet load, because it adds to the loaded currents and weights.
                loadPlumbingData();

                // Runs after loadPlumbingData, so for these coil options the pump weights just
                // added are discarded as well.
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;

                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                // This fan group zeroes both weights, including any pump weight already added.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            if (CalculateToo)
            {
                // Partial recovery with application Y or Z needs a recovery inlet of at least 35.
                // For example, an inlet of 32 fails with a message on unitDS, and ke is not
                // returned.
                if (unitConfig.IsValue("heat_recovery", "D") &&
                    (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }
                    else
                    {
                        ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }
                // Recalculated on every call that asks for it, including repeat calls that skip
                // the data load.
                calcWorkingModes();
            }

            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns empty strings when Init has not run or the code fails to parse. When no engine
        /// is linked, it also moves the engine to commercialCode as a side effect.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            /*compressor key*/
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

            var type = unitConfig.GetKey("model");

            /*version key*/
            var version = unitConfig.GetKey("version");
            // Only cooling polynomials use the version combined with the fan group. Every other
            // mode uses the plain version.
            if (mode == partLoad.OperatingMode.Cooling)
            {
                version = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
            }

            return Tuple.Create(type, version);
        }

        #endregion get

        #region update

        /// <summary>
        /// Expects at least two controls: the first is the air dry-bulb box and the second is the
        /// chilled water outlet box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        #endregion update

        #region EnvelopesDisplay

        /// <summary>
        /// Extra parameters are not used here and are not forwarded to the base method.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            //if engine is already linked the printing function get the envelopes already calculated
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // A linked engine is never moved, so a code that differs from the engine's code falls
            // through to the base implementation.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        #endregion EnvelopesDisplay

        #region alternatives

        /// <summary>
        /// Returns one entry per size, version and fan-group combination whose first accepted
        /// application fits. Each entry pairs the engine's unit code with its name followed by the
        /// joined option values.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var resultsList = new List<Tuple<string, string>>();
            DataTable unitRange;
            var optList = new List<string>();
            bool alreadyFound;

            List<string> autocompleteFromKeys;
            Tuple<int, int> capacityRange = new Tuple<int, int>(0, 0);

            // Without the "air_chiller" key, no alternatives are searched and the list comes back
            // empty.
            if (!searchedKeys.Contains("air_chiller"))
            {
                return resultsList;
            }

            /*build range of matching units*/
            autocompleteFromKeys = new List<string>();
            // Each searched version key maps to one or more version letters. Keys that are not
            // searched add nothing, and an empty list is still passed to the range search.
            if (searchedKeys.Contains("version-standard"))
            {
                autocompleteFromKeys.Add("°");
            }
            if (searchedKeys.Contains("version-highefficiency"))
            {
                autocompleteFromKeys.Add("A");
                autocompleteFromKeys.Add("U");
            }
            if (searchedKeys.Contains("version-lownoise-standard"))
            {
                autocompleteFromKeys.Add("L");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                autocompleteFromKeys.Add("E");
                autocompleteFromKeys.Add("N");
            }

            // Turns each letter into the database version form in place, before the range search.
            for (int i = 0; i < autocompleteFromKeys.Count; i++)
            {
                autocompleteFromKeys[i] = Generic.BuildDbVersion(autocompleteFromKeys[i]);
            }

            // The range is the asked capacity scaled down and up by the tolerance percentage. When
            // no capacity is asked, it stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacityRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            }

            // No matching rows ends the search with an empty list.
            unitRange = Generic.FindUnitRange(unitCode, autocompleteFromKeys.ToArray(), capacityRange);
            if (unitRange == null || unitRange.Rows.Count == 0)
            {
                return resultsList;
            }

            /*prepare key engine to evaluate all submatches for the selected unit code*/
            optList = unitConfig.GetChosenOptions();

            alreadyFound = false;
            // optList starts from the engine's current options, so every key not overwritten below
            // keeps the current unit's value.
            foreach (DataRow row in unitRange.Rows)
            {
                optList[0] = row["Size"].ToString();
                optList[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                // The found flag is reset for each fan group, so each fan group can add its own
                // match.
                foreach (string fg in unitConfig.GetKeyOptionList("fan_group"))
                {
                    alreadyFound = false;
                    optList[unitConfig.GetKeyIndex("fan_group")] = fg;

                    foreach (string application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (!alreadyFound)
                        {
                            optList[unitConfig.GetKeyIndex("application")] = application;
                            // An application is accepted when the engine accepts the option set
                            // and its cooling envelope covers the reference outlet water
                            // temperature. The envelope key is built the same way as in the
                            // parameterless loadEnvelopes. The dcp merge inside it follows the
                            // engine's current heat_recovery value.
                            if (unitConfig.CheckConfiguration(optList) && loadEnvelopes(optList[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(optList[unitConfig.GetKeyIndex("application")], optList[unitConfig.GetKeyIndex("version")], optList[unitConfig.GetKeyIndex("fan_group")]), optList[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                resultsList.Add(Tuple.Create(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", optList.ToArray())));
                                alreadyFound = true;
                            }
                        }
                    }
                }
            }
            return resultsList;
        }

        /// <summary>
        /// True for fan group J and for versions L, E and N.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") ||
                (unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
        }

        #endregion alternatives

        #region tech doc

        /// <summary>
        /// Returns null until ke and the engine exist. Since DCPXon is set by calcWorkingModes, the
        /// result reflects the last calculation.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // MCFMfactory is true only when MCFMconnection is also true: DCPXon is on, fan group
            // is not J, and the version is none of L, E or N.
            var MCFMconnection = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
            var MCFMfactory = DCPXon && !unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N");

            // Standby pumps are added to the running pumps. Plumbing "00" passes null in place of
            // the plumbing label.
            return Generic.GetTechnicalDocument(language, unitConfig, "model", MCFMconnection, MCFMfactory, hasOptionalXP10,
                                        ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                                        ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
        ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
                                        ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                                        unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count + standby_pumps,
                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                        ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }

        /// <summary>
        /// Returns an empty list when nothing is loaded or when warningOnly is false. Only the
        /// warning notes are built here.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var list = new List<Document.baseElement>();

            if (ke == null)
            {
                return list;
            }

            if (warningOnly)
            {
                if (unitConfig.IsValue("fan_group", "M"))
                {
                    list.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_OversizedFanWithoutHeads", language)));
                }

                if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                {
                    list.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
                }

                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        list.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    list.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                if (DCPXon)
                {
                    list.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }

                // Example: a dry temperature of -12 adds the XLA accessory note, while -10 does
                // not.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                {
                    list.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }

                if (unitConfig.IsValue("heat_recovery", "T") && !unitConfig.IsValue("plumbing", "00"))
                {
                    list.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_TotalRecoveryAndHydronicKit", language)));
                }
            }

            return list;
        }

        #endregion tech doc

        #region data functions

        /// <summary>
        /// The rounded value is checked against the limits, and an out-of-range value is replaced
        /// by the default 35. In Checking mode an empty envelope list makes Min throw
        /// InvalidOperationException.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            var blocking_min = COOLING_AIR_MIN;
            var blocking_max = COOLING_AIR_MAX;
            var value_default = COOLING_AIR;

            var toSet = Math.Round(tbox.value, 5);

            // In Checking mode the air limits come from the envelopes' Y extents: the lowest MinY
            // and the highest MaxY.
            if (selType == Generic.eSelectionType.Checking)
            {
                var envelopeList = loadEnvelopes(Generic.eCalcWhere.Cooling);
                blocking_min = envelopeList.Min(envelope => envelope.MinY());
                blocking_max = envelopeList.Max(envelope => envelope.MaxY());
            }

            // Total recovery raises the lower limit to 0, overriding both the default and any
            // envelope limit.
            if (unitConfig.IsValue("heat_recovery", "T"))
            {
                blocking_min = 0;
            }

            // Example: outside Checking mode, 55 exceeds 51 and becomes 35.
            if (toSet < blocking_min || toSet > blocking_max)
            {
                tbox.value = value_default;
            }

            tbox.minimum_value = blocking_min;
            tbox.maximum_value = blocking_max;
        }

        /// <summary>
        /// Same flow as UpdateCoolTBS, but using the envelopes' X extents for the water outlet.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            var blocking_min = COOLING_WATER_OUT_MIN;
            var blocking_max = COOLING_WATER_OUT_MAX;
            var value_default = COOLING_WATER_OUT;

            var toSet = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var envelopeList = loadEnvelopes(Generic.eCalcWhere.Cooling);
                blocking_min = envelopeList.Min(envelope => envelope.MinX());
                blocking_max = envelopeList.Max(envelope => envelope.MaxX());

                // The default is lowered to the envelope maximum, so a reset value stays inside
                // the range. For example, a maximum of 5 turns the default 7 into 5.
                if (value_default > blocking_max)
                {
                    value_default = blocking_max;
                }
            }

            if (toSet < blocking_min || toSet > blocking_max)
            {
                tbox.value = value_default;
            }

            tbox.minimum_value = blocking_min;
            tbox.maximum_value = blocking_max;
        }

        #endregion data functions

        #region calculations

        /// <summary>
        /// Fills ke.Results from the calculator, then, unless in quick selection, adds part-load
        /// data and IPLV. The calculator's DCP state is stored in DCPXon.
        /// </summary>
        private void calcWorkingModes()
        {
            var chiller_data = new AirToWater.UnitInfo();
            var recovery_data = new AirToWater.UnitInfo();

            chiller_data.WaterOut_temperature = COOLING_WATER_OUT;
            chiller_data.DT = COOLING_WATER_DT;
            chiller_data.DT_min = COOLING_WATER_DT_MIN;
            chiller_data.DT_max = COOLING_WATER_DT_MAX;
            chiller_data.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            chiller_data.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            chiller_data.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            chiller_data.Capacity = ke.GeneralData.Cooling.Capacity;
            chiller_data.Power = ke.GeneralData.Cooling.Power;
            chiller_data.Current = ke.GeneralData.Cooling.Current;
            chiller_data.Air_temperature = COOLING_AIR;
            chiller_data.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            chiller_data.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            chiller_data.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // Recovery inputs are filled only when recovery is requested. Otherwise an empty
            // recovery_data is passed.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery_data.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    // Partial recovery stays requested only at a dry temperature of 20 or more.
                    // For example, 18 turns it off, and GetNotes then adds the
                    // no-recovery-capacity note.
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else
                {
                    recovery_data.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    recovery_data.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }
                recovery_data.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery_data.Power = ke.GeneralData.Recovery.Power;
                recovery_data.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery_data.DT = RECOVERY_WATER_DT;
                recovery_data.DT_min = RECOVERY_WATER_DT_MIN;
                recovery_data.DT_max = RECOVERY_WATER_DT_MAX;
                recovery_data.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery_data.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery_data.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The calculator runs on ke directly, so its results land in ke.Results.
            var unitCalculator = new AirToWater(chiller_data, null, null, recovery_data, nominalVolt, unitVolt, ke.CalculationRule);
            unitCalculator.IsVBlock = true;
            unitCalculator.SkipStatusOnErrors = SkipStatusOnErrors;
            unitCalculator.Run(ke);

            DCPXon = unitCalculator.IsDCPactive;

            ke.Messages.AddRange(unitCalculator.Messages);
            // Quick selection stops here, leaving the part-load data and IPLV uncalculated.
            if (CalculationMode == SelectionCalculationMode.QuickSelection)
            {
                return;
            }

            var coeffCodes = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // The energy analysis runs only when cooling succeeded and part-load data exists for
            // these polynomial keys.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), coeffCodes.Item1, coeffCodes.Item2, partLoad.OperatingMode.Cooling))
            {
                unitCalculator.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, coeffCodes.Item1, coeffCodes.Item2,
                                                  COOLING_WATER_DT, 1, double.NaN);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with no water rise takes the full-load water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), coeffCodes.Item1, coeffCodes.Item2, ke.Results.Cooling.PartLoadData,
                                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                                    ke.GeneralData.WaterExchanger.Kcoefficient, 1,
                                    ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);
                // A 100% first row is overwritten with the full-load results, so it matches the
                // main cooling figures.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Computed whenever the quick-selection exit is not taken, even when the cooling
            // status is false.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), coeffCodes.Item1, coeffCodes.Item2, ke.GeneralData.Cooling.Capacity,
                                                        ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                                        ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Chooses the source temperature and polynomial keys for the type. Cooling and partial
        /// recovery use the air dry temperature.
        /// </summary>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            string unitModel, unitVersion;

            double unitSourceTemp;

            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:

                    unitSourceTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    var searchKey = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    unitModel = searchKey.Item1;
                    unitVersion = searchKey.Item2;
                    break;

                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:

                    unitSourceTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    var searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    unitModel = searchKeys.Item1;
                    unitVersion = searchKeys.Item2;
                    break;

                case zentaVio.Generic.ePolyType.TotalRecoveryCapacity:
                case zentaVio.Generic.ePolyType.TotalRecoveryAbsorbed:

                    // Total recovery polynomials are read at the recovery water outlet
                    // temperature.
                    unitSourceTemp = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    var partialSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    unitModel = partialSearchKeys.Item1;
                    unitVersion = partialSearchKeys.Item2;
                    break;

                // Other types get NaN and empty keys before the load is called.
                default:
                    unitSourceTemp = double.NaN;
                    unitModel = string.Empty;
                    unitVersion = string.Empty;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), unitModel, unitVersion, unitType, 0, unitSourceTemp, 0);
        }

        /// <summary>
        /// Loads pumps into ke and adds their current and weight to the sheet data. It ends with a
        /// non-clearable message when no pumps are found.
        /// </summary>
        private void loadPlumbingData()
        {
            // Reset before the early return, so an unplumbed code never keeps an earlier standby
            // count.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"), unitVolt);

            // Plumbing codes starting with "D" count every loaded pump again as standby, so
            // TechnicalDocument reports twice the running count.
            if (unitConfig.GetKey("plumbing").StartsWith("D"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Currents are added only when already positive, so a zero FLA or LRA stays zero.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }

                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }

            // Weights are flagged before the lookup, so a zero weight stays zero and is not
            // replaced by the pump base weight alone.
            bool evalTransportWeight = ke.GeneralData.Weight_empty > 0;
            bool evalOperationWeight = ke.GeneralData.Weight_working > 0;

            try
            {
                // The first two values are added once for every unit. Two exchangers with two
                // circuits add them twice, while two exchangers with three circuits add values 2
                // and 3 instead.
                var unitPumpBaseDim = zentaVio.Generic.LoadGenericDiagram_NoCatch(unitCode, string.Empty, string.Empty, "50", unitConfig.GetKey("plumbing"));
                if (evalTransportWeight)
                {
                    ke.GeneralData.Weight_empty += (int)unitPumpBaseDim[0];
                }
                if (evalOperationWeight)
                {
                    ke.GeneralData.Weight_working += (int)unitPumpBaseDim[1];
                }

                /*case of double circuit double heat exchanger units*/
                if (ke.GeneralData.WaterExchanger.Number == 2 && ke.GeneralData.CoolingCircuit.CircuitNumber == 2)
                {
                    if (evalTransportWeight)
                    {
                        ke.GeneralData.Weight_empty += (int)unitPumpBaseDim[0];
                    }
                    if (evalOperationWeight)
                    {
                        ke.GeneralData.Weight_working += (int)unitPumpBaseDim[1];
                    }
                }

                /*case of triple circuit double heat exchanger units*/
                if (ke.GeneralData.WaterExchanger.Number == 2 && ke.GeneralData.CoolingCircuit.CircuitNumber == 3)
                {
                    if (evalTransportWeight)
                    {
                        ke.GeneralData.Weight_empty += (int)unitPumpBaseDim[2];
                    }
                    if (evalOperationWeight)
                    {
                        ke.GeneralData.Weight_working += (int)unitPumpBaseDim[3];
                    }
                }
            }
            catch (Exception)
            {
                // Any failure in the diagram lookup or indexing zeroes both weights, not only the
                // pump share.
                ke.GeneralData.Weight_empty = 0;
                ke.GeneralData.Weight_working = 0;
            }

            // Runs even when the weight lookup failed.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Builds the envelope key from application, version and fan group of the engine's current
        /// code.
        /// </summary>
        private List<Envelope> loadEnvelopes(zentaVio.Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), unitConfig.GetKey("application"), operationMode);
        }

        /// <summary>
        /// With partial recovery, the first envelope tagged "dcp" is merged into the first standard
        /// envelope and then removed. If either one is missing, the list is left unchanged.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, zentaVio.Generic.eCalcWhere operationMode)
        {
            var envelopes = zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                var dcpExtension = envelopes.Find(env => env.Tag == "dcp");
                var standardExtension = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                if (standardExtension != null && dcpExtension != null)
                {
                    standardExtension.MergeWith(dcpExtension);
                    envelopes.Remove(dcpExtension);
                }
            }

            return envelopes;
        }

        #endregion calculations
    }
}
