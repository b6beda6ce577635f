/*
 * Loads, checks and calculates one reversible air-to-water unit, chosen by a commercial code that
 * a ConfigEngine parses into keys such as size, version, fan_group, plumbing, heat_recovery and
 * application. One of the two Init overloads must run first, and both end in Setup, which fixes
 * the default temperature ranges. GetUnitData fills the shared field ke and caches it under
 * oldComCode, then runs calcWorkingModes to compute cooling, heating, recovery and part-load
 * results. TechnicalDocument and GetNotes read ke afterwards and return null or an empty list
 * until it exists. When the engine is not linked, each public method first writes the caller's
 * commercial code onto unitConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;

using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using PageDocument;
using static PageDocument.Document;

namespace Selection.air_to_water
{
    class NRB_1809_HP : _Base
    {
        #region Parameters

        /// <summary>
        /// unitVolt is the supply voltage used for pumps and the calculation, and nominalVolt is
        /// the voltage handed on for the polynomials. GetUnitData sets both on every reload.
        /// </summary>
        private int unitVolt, nominalVolt;
        /// <summary>
        /// In Checking mode the UpdateOptions helpers take their bounds from the unit's envelopes
        /// instead of the fixed ranges.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Extra pumps added to the pump count in TechnicalDocument. loadPlumbingData resets it on
        /// each reload.
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// Commercial code of the data now held in ke. GetUnitData compares against it to decide
        /// between reusing ke and reloading from the database.
        /// </summary>
        private string oldComCode = string.Empty;

        #endregion

        #region Initialization

        #region Simple

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is dropped from unitCode, which is used for database lookups, but
            // the engine still receives the full unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // Only Checking selections bind the engine to matches, and the complex Init maps
            // BindToMatches back to the same selection type.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // With a private engine, every later call can safely overwrite its commercial code.
            isEngineLinked = false;

            Setup();
        }

        #endregion

        #region Complex

        public override void Init(ConfigEngine engine)
        {
            // The shared engine keeps its own commercial code. isEngineLinked stops every later
            // method from writing a code onto it.
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Normal);

            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        #endregion

        private void Setup()
        {
            // Runs once per Init, so each reinitialisation gets a fresh part-load calculator and
            // resets every limit below.
            part_load = new partLoad();

            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 50.0;
            COOLING_AIR = 35.0;

            COOLING_WATER_OUT_MIN = -8.0;
            COOLING_WATER_OUT_MAX = 18.0;
            COOLING_WATER_OUT = 7.0;

            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.0;


            HEATING_AIR_MIN = -15.0;
            HEATING_AIR_MAX = 42.0;
            HEATING_AIR = 7.0;

            HEATING_WATER_OUT_MIN = 25.0;
            HEATING_WATER_OUT_MAX = 55.0;
            HEATING_WATER_OUT = 45.0;

            HEATING_WATER_DT_MIN = 3.0;
            HEATING_WATER_DT_MAX = 10.0;
            HEATING_WATER_DT = 5.0;


            RECOVERY_WATER_OUT_MIN = 35.0;
            RECOVERY_WATER_OUT_MAX = 65.0;
            RECOVERY_WATER_OUT = 45.0;

            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            this.UnitInfo.Family = Calculator.UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = Calculator.UnitInfos.Types.CoolingAndHeating;
            this.UnitInfo.IsGasReversible = true;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the cached data, so the database is not read again. Only the engine
            // code is refreshed and the cached results are copied back with pumps kept.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Any message left on the cached data makes this call fail before any
                    // calculation.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here on ke and the caller's unitDS are the same object. oldComCode is
                // cleared here and set again only after the code parses and the values load, so a
                // failed parse or load is tried again on the next call.
                ke = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;
                // The size is read before the parse check, so ke.UnitSize is set even when the
                // code turns out to be invalid.
                ke.UnitSize = unitConfig.GetKey("size");

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;

                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                unitVolt = 400;
                nominalVolt = 400;
                // Power supply "1" lowers only unitVolt to 220. nominalVolt stays 400 because the
                // polynomials are built at that voltage.
                if ((unitConfig.IsValue("power_supply", "1")))
                {
                    unitVolt = 220; // general volt
                    nominalVolt = 400; // for polynomial
                }

                // The fourth argument is empty when heat_recovery is "°". Otherwise it combines
                // heat_recovery and version. A failed load leaves oldComCode empty.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                    BuildDbVersion([unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")]),
                    BuildDbVersion([unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")]),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion([unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")]),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    string.Empty)
                    )
                {
                    return false;
                }
                oldComCode = unitDS.CommercialCode;

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // With the defaults, cooling water enters at 7 + 5 = 12 and leaves at 7.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1.0; // wet bulb = dry bulb - 1
                // With the defaults, heating water enters at 45 - 5 = 40 and leaves at 45, and the
                // wet bulb is 7 - 1 = 6.
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Read Energy Efficiency Ratio then copy to the results obj
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // Sizes from "0502" upward use the inline-fans drawing and smaller sizes the
                // recessed one. The "_SP" suffix is added when the technical space is not empty.
                if (unitConfig.IsSizeEqualToOrGreaterThan("0502"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // Runs last because it needs the electrical values from LoadValues and adds pump
                // currents to them.
                loadPlumbingData();
            }

            if (CalculateToo)
            {
                // With heat_recovery "D" and application "Y" or "Z", a recovery inlet below 35
                // stops the calculation with an error. An inlet of 35 or above only adds a note.
                // For example, 30 fails and 40 passes with the note.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || (unitConfig.IsValue("application", "Z")))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35) {
                            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        } else {
                            ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                        }
                    }
                }

                // Runs on both the cached and the reloaded path, so results are recalculated with
                // the current inputs every time CalculateToo is true.
                calcWorkingModes();
            }

            unitDS = ke;
            // Returns true only when no message on ke counts as an error. Warnings alone still
            // return true.
            return !(ke.Messages.HasErrors());
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Empty keys are returned when Init has not run or the code cannot be parsed, and the
            // callers pass them on to the polynomial and part-load lookups.
            if ((unitCode is null) || (unitConfig is null))
                return Tuple.Create("", "");

            if (!isEngineLinked)
            {
                // This overwrites the engine code as a side effect, so an unlinked engine ends up
                // holding commercialCode after the call.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create("", "");
            }
            
            string modelKey = unitConfig.GetKey("model");
            string versionKey = unitConfig.GetKey("version");
            // Fan group "J" selects its own polynomial version except for Air_Recovery, which
            // always uses the plain version key.
            if ((unitConfig.IsValue("fan_group", "J")) && (mode != partLoad.OperatingMode.Air_Recovery))
                versionKey = BuildDbVersion([unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")]);

            return Tuple.Create(modelKey, versionKey);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            // The controls are taken by position and at least three are needed: [0] cooling air,
            // [1] cooling water outlet, [2] heating water outlet.
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateHeatTWout(ctrls[2]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // For an unlinked engine this comparison is always true after the line above. The base
            // class answers only when a linked engine holds a different code.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> ret = [];
            DataTable allMatches;
            List<string> versions = [];
            Tuple<int, int> cooling_range = new(0, 0);
            Tuple<int, int> heating_range = new(0, 0);
            // A requested capacity of zero or less leaves its range at (0, 0).
            bool hasCoolTolerance = (referenceDS.Results.Cooling.Capacity_Asked > 0);
            bool hasHeatTolerance = (referenceDS.Results.Heating.Capacity_Asked > 0);

            // Only the "air_heatpump" search key makes this family answer. The version keys below
            // map to "°", "A", "L" and "E".
            if (!searchedKeys.Contains("air_heatpump"))
                return ret;

            if (searchedKeys.Contains("version-standard"))
                versions.Add("°");

            if (searchedKeys.Contains("version-highefficiency"))
                versions.Add("A");

            if (searchedKeys.Contains("version-lownoise-standard"))
                versions.Add("L");

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                versions.Add("E");

            for (int i = 0; i < versions.Count; i++)
                versions[i] = BuildDbVersion([versions[i]]);

            // Each bound is Capacity_Asked multiplied by one minus or one plus the tolerance
            // divided by 100.
            if (hasCoolTolerance)
                cooling_range = new(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            if (hasHeatTolerance)
                heating_range = new(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));

            allMatches = FindUnitRange(unitCode, versions.ToArray(), cooling_range, heating_range, null);

            if (allMatches is null || allMatches.Rows.Count == 0)
                return ret;

            // chosen_config is the engine's current option list. Size, version, fan_group and
            // application are overwritten in place for each candidate, and all other options keep
            // the current selection.
            List<string> chosen_config = unitConfig.GetChosenOptions();
            bool val = false;
            foreach (DataRow row in allMatches.Rows)
            {
                chosen_config[0] = row["Size"].ToString();
                chosen_config[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                foreach (string opt in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Fan group "M" is never offered as a candidate.
                    if (opt == "M") continue;
                    // val is reset for each fan group. The application loop stops at the first
                    // application that passes, so each size, version and fan group adds at most
                    // one entry.
                    val = false;

                    chosen_config[unitConfig.GetKeyIndex("fan_group")] = opt;

                    foreach (string opt2 in unitConfig.GetKeyOptionList("application"))
                    {
                        if (val) break;

                        chosen_config[unitConfig.GetKeyIndex("application")] = opt2;

                        if (unitConfig.CheckConfiguration(chosen_config))
                        {
                            List<Envelope> allowedCoolingTempenvelopes = loadEnvelopes(chosen_config[unitConfig.GetKeyIndex("size")],
                                BuildDbVersion([chosen_config[unitConfig.GetKeyIndex("application")], chosen_config[unitConfig.GetKeyIndex("version")], chosen_config[unitConfig.GetKeyIndex("fan_group")]]),
                                eCalcWhere.Cooling);
                            List<Envelope> allowedHeatingTempenvelopes = loadEnvelopes(chosen_config[unitConfig.GetKeyIndex("size")],
                                BuildDbVersion([chosen_config[unitConfig.GetKeyIndex("application")], chosen_config[unitConfig.GetKeyIndex("version")], chosen_config[unitConfig.GetKeyIndex("fan_group")]]),
                                eCalcWhere.Heating);

                            // The cooling outlet is tested against the X extent of the cooling
                            // envelopes and the heating outlet against the Y extent of the heating
                            // ones, matching the axes used in UpdateOptions.
                            if (allowedCoolingTempenvelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) &&
                                allowedHeatingTempenvelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                            {
                                // The second item is the unit name followed by every chosen option
                                // joined with no separator.
                                ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosen_config.ToArray())));
                                val = true;
                            }
                        }
                    }
                }
            }

            return ret;
        }

        #endregion

        #region Informations

        public override bool hasFanSpeedControl()
        {
            bool hasFans = false;
            // Versions "L" and "E" count only above size "0352". Fan group "J" or heat recovery
            // "D" count at every size.
            if (unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E"))
            {
                hasFans = unitConfig.IsSizeGreaterThan("0352");
            }
            hasFans = hasFans || unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D");

            return hasFans;
        }
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke is null || unitConfig is null)
                return null;
            // c5 holds when DCPXon is set, or when the unit has fan speed control without fan
            // group "J".
            bool c5 = DCPXon || (hasFanSpeedControl() && !unitConfig.IsValue("fan_group", "J"));

            return GetTechnicalDocument(language, unitConfig, "model", c5, DCPXon, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                (unitConfig.IsValue("plumbing", "00")) ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count + standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> ret = [];
            if (ke is null)
                return ret;

            // Notes are produced only when warningOnly is true. Otherwise the list is always
            // empty.
            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || (unitConfig.IsValue("application", "Z")))
                    {
                        ret.Add(
                            new FormattedText(
                                GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)
                                )
                            );
                    }
                }
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    ret.Add(
                            new FormattedText(
                                GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)
                                )
                            );
                }

                // DCPXon reflects the last calcWorkingModes run, so the notes match the most
                // recent calculation.
                if (DCPXon)
                    ret.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));

                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    ret.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }

            return ret;
        }

        #endregion

        #region Tools
        #region UpdateOptions sub methods

        private void UpdateCoolTBS(control_item tbox)
        {
            double lower_value = COOLING_AIR_MIN;
            double upper_value = COOLING_AIR_MAX;
            double default_value = COOLING_AIR;
            // Rounding to 5 decimals keeps floating-point noise from rejecting a value that sits
            // on a bound, for example 50.0000000001 against a maximum of 50.
            double check_value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                // Enumerable.Min and Max throw on an empty sequence, so Checking mode needs at
                // least one cooling envelope.
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);

                lower_value = envelopes.Min(envelope => envelope.MinY());
                upper_value = envelopes.Max(envelope => envelope.MaxY());
            }

            // A value outside the range is replaced by the default, not clamped to the nearest
            // bound.
            if (check_value < lower_value || check_value > upper_value)
                tbox.value = default_value;

            tbox.minimum_value = lower_value;
            tbox.maximum_value = upper_value;
        }

        private void UpdateCoolTWout(control_item tbox)
        {
            double lower_value = COOLING_WATER_OUT_MIN;
            double upper_value = COOLING_WATER_OUT_MAX;
            double default_value = COOLING_WATER_OUT;
            double check_value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);

                lower_value = envelopes.Min(envelope => envelope.MinX());
                upper_value = envelopes.Max(envelope => envelope.MaxX());

                // Only the upper side is adjusted. For example, an envelope maximum of 5 turns the
                // default of 7 into 5.
                if (default_value > upper_value)
                    default_value = upper_value;
            }

            if (check_value < lower_value || check_value > upper_value)
                tbox.value = default_value;

            tbox.minimum_value = lower_value;
            tbox.maximum_value = upper_value;
        }

        private void UpdateHeatTWout(control_item tbox)
        {
            double lower_value = HEATING_WATER_OUT_MIN;
            double upper_value = HEATING_WATER_OUT_MAX;
            double default_value = HEATING_WATER_OUT;
            double check_value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Heating);

                // The heating water outlet bound comes from the Y extent of the heating envelopes.
                lower_value = envelopes.Min(envelope => envelope.MinY());
                upper_value = envelopes.Max(envelope => envelope.MaxY());
            }

            if (check_value < lower_value || check_value > upper_value)
                tbox.value = default_value;

            tbox.minimum_value = lower_value;
            tbox.maximum_value = upper_value;
        }

        #endregion

        private void calcWorkingModes()
        {
            AirToWater aw;
            AirToWater.UnitInfo cd = new(), hd = new(), rd = new();
            // Passed as the altitude factor to the energy analysis, part-load calculation and
            // IPLV.
            double altitude = 1.0;

            cd.Capacity = ke.GeneralData.Cooling.Capacity;
            cd.Power = ke.GeneralData.Cooling.Power;
            cd.Current = ke.GeneralData.Cooling.Current;
            cd.Air_temperature = COOLING_AIR;
            cd.WaterOut_temperature = COOLING_WATER_OUT;
            cd.DT = COOLING_WATER_DT;
            cd.DT_min = COOLING_WATER_DT_MIN;
            cd.DT_max = COOLING_WATER_DT_MAX;
            // Cooling uses Kcoefficient and heating uses Kcoefficient2. Both modes share the same
            // minimum and maximum water flow.
            cd.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cd.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cd.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // The polynomials are evaluated at the air dry temperature already in ke.Results, so
            // those inputs must be set before this runs.
            cd.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cd.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cd.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            hd.Capacity = ke.GeneralData.Heating.Capacity;
            hd.Power = ke.GeneralData.Heating.Power;
            hd.Current = ke.GeneralData.Heating.Current;
            hd.Air_temperature = HEATING_AIR;
            hd.WaterOut_temperature = HEATING_WATER_OUT;
            hd.DT = HEATING_WATER_DT;
            hd.DT_min = HEATING_WATER_DT_MIN;
            hd.DT_max = HEATING_WATER_DT_MAX;
            hd.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            hd.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            hd.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            hd.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            hd.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            hd.envelopes = loadEnvelopes(eCalcWhere.Heating);

            // Plumbing "09" adds the power and current read from a generic diagram to both modes.
            // The power part is truncated to an integer before it is added.
            if (unitConfig.IsValue("plumbing", "09"))
            {
                double[] data = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), "", "20", "0");
                cd.Power += (int)data[0];
                cd.Current += data[1];
                hd.Power += (int)data[0];
                hd.Current += data[1];
            }

            // rd stays empty when no recovery is requested, but it is still passed to the
            // calculation below.
            if (ke.Results.Recovery.ToDo)
            {
                rd.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                rd.Capacity = ke.GeneralData.Recovery.Capacity;
                rd.Power = ke.GeneralData.Recovery.Power;
                rd.WaterOut_temperature = RECOVERY_WATER_OUT;
                rd.DT = RECOVERY_WATER_DT;
                rd.DT_min = RECOVERY_WATER_DT_MIN;
                rd.DT_max = RECOVERY_WATER_DT_MAX;
                rd.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                rd.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                rd.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                // Recovery stays active only at a cooling air temperature of 20 or more. For
                // example, 35 keeps it and 15 turns it off.
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
            }

            aw = new(cd, null, hd, rd, nominalVolt, unitVolt, ke.CalculationRule);
            aw.SkipStatusOnErrors = SkipStatusOnErrors;
            aw.Run(ke);
            // The calculator decides DCPXon, which later drives c5 in TechnicalDocument and the
            // DCPX note in GetNotes.
            DCPXon = aw.IsDCPactive;
            ke.Messages.AddRange(aw.Messages);

            // With CalculationMode None only the full-load results are kept, and energy analysis,
            // part load and IPLV are skipped.
            if (CalculationMode == SelectionCalculationMode.None)
                return;

            Tuple<string, string> polyCoolConfs = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> polyHeatConfs = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            // Energy analysis runs only for a mode whose full-load result succeeded and whose size
            // and keys have part-load data.
            if (ke.Results.Cooling.Status)
            {
                if (partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyCoolConfs.Item1, polyCoolConfs.Item2, partLoad.OperatingMode.Cooling))
                    aw.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polyCoolConfs.Item1, polyCoolConfs.Item2, COOLING_WATER_DT, altitude);
            }
            if (ke.Results.Heating.Status)
            {
                if (partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyHeatConfs.Item1, polyHeatConfs.Item2, partLoad.OperatingMode.Heating))
                    aw.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, polyHeatConfs.Item1, polyHeatConfs.Item2, HEATING_WATER_DT, altitude, partLoad.OperatingMode.Heating);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with no water DT falls back to the full-load water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                // NEW PARTLOAD ELABORATION
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyCoolConfs.Item1, polyCoolConfs.Item2, ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, altitude,
                    ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // At 100% load the first row takes the full load results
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
                    ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;

                // NEW PARTLOAD ELABORATION
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyHeatConfs.Item1, polyHeatConfs.Item2, ke.Results.Heating.PartLoadData,
                    ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power, HEATING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient2, altitude,
                    ke.Results.Heating.Pumps.DeepCopy(), partLoad.OperatingMode.Heating, ke.CalculationRule);

                // At 100% load the first row takes the full load results
                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }

            // IPLV is computed whenever the calculation mode is not None, even when cooling
            // failed, and always uses the 50 Hz AHRI rule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyCoolConfs.Item1, polyCoolConfs.Item2,
                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }

        private double[] loadPolyData(ePolyType unitType)
        {
            double workingtemp;
            Tuple<string, string> searchkeys;

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    workingtemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    searchkeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;

                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    workingtemp = ke.Results.Heating.AirExchanger.DryTemperature;
                    searchkeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
                    break;

                case ePolyType.PartialRecoveryCapacity:
                    // Partial recovery uses the cooling air temperature and the Air_Recovery keys,
                    // so its version key never includes the fan group.
                    workingtemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    searchkeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;

                default:
                    // An unhandled polynomial type gets a NaN temperature and empty keys, and
                    // LoadPolynomial decides what that gives.
                    workingtemp = double.NaN;
                    searchkeys = new Tuple<string, string>("", "");
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"),
                        searchkeys.Item1, searchkeys.Item2, unitType, 0, workingtemp);
        }

        /// <summary>
        /// Imposta il dato relativo all'erogazione della pompa
        /// </summary>
        private void loadPlumbingData()
        {
            // When IsValue matches plumbing "00" or "09", no pumps are loaded and standby_pumps
            // stays 0.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00", "09"))
                return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"),
                null, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating gets its own deep copy, so changes to heating pumps do not alter the cooling
            // list.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                int num;
                // The digits after the first plumbing character decide the standby pump. For
                // example, "12" gives 2, which is even, so there is 1 standby pump. "13" gives 0
                // standby pumps, and a part that does not parse leaves 0.
                if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out num))
                    standby_pumps = (num % 2 == 0) ? 1 : 0;
            }
            foreach (pumpData pd in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum current is added to FLA and LRA only when that value is
                // already above zero.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pd.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pd.MaximumInputCurrent;
            }

            // The message is not clearable, so a pump mismatch stays attached to the results.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            // The envelope version combines application, version and fan group of the current
            // configuration. GetAvailableUnits calls the overload directly with candidate values.
            return loadEnvelopes(unitConfig.GetKey("size"),
                BuildDbVersion([unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")]),
                operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            List<Envelope> ret = LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, eCalcWhere.None);

            // With heat recovery "D", the envelope tagged "dcp" is merged into the standard
            // envelope and removed. If either one is missing, the list is returned unchanged.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                Envelope hrecEnv = ret.Find(env => env.Tag == "dcp");
                Envelope standEnv = ret.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                if ((standEnv is not null) && (hrecEnv is not null))
                {
                    standEnv.MergeWith(hrecEnv);
                    ret.Remove(hrecEnv);
                }
            }

            return ret;
        }

        private double GetEfficiencyRatio(int type)
        {
            // Fan group "J" gives a ratio of 0, which is written to ESEER. Otherwise type indexes
            // the values read from the generic diagram, and GetUnitData passes 0.
            if (unitConfig.IsValue("fan_group", "J"))
                return 0.0;

            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        }
        #endregion
    }
}
