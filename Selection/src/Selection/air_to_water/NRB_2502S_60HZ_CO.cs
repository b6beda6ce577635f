/*
 * Selects and calculates one air-condensed, cooling-only chiller range through a configurator
 * engine. GetUnitData loads the nominal data for a commercial code into the shared working set ke
 * and remembers that code so later calls can reuse the data. It then runs the calculator for
 * cooling, optional heat recovery and part load. The reference limits set in Setup feed the input
 * bounds in UpdateOptions, the calculator inputs and the defaults, while envelopes, polynomials
 * and pumps are looked up by size and version keys read from the engine. Init must run first, and
 * TechnicalDocument and GetNotes read ke and the DCPXon flag left by the last calculation.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;

namespace Selection.air_to_water
{
    using Calculator = Aldenex.ChillerSelector.Calculator;
    using ChillerSelector = Aldenex.ChillerSelector;

    class NRB_2502S_60HZ_CO : _Base
    {
        /// <summary>
        /// Commercial code whose nominal data is currently loaded in ke; empty means nothing valid
        /// is loaded, so the next GetUnitData does a full reload.
        /// </summary>
        string oldComCode = string.Empty;

        /// <summary>
        /// Supply voltage chosen from the power_supply option in GetUnitData; it is also passed to
        /// the pump list lookup and to the calculator.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        /// <summary>
        /// Checking makes the temperature inputs take their bounds from the unit's envelopes
        /// instead of the fixed reference ranges.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Set to 1 or 0 by loadPlumbingData from the plumbing code, and added to the pump count
        /// shown in the technical document.
        /// </summary>
        int standby_pumps = 0;

        /// <summary>
        /// Builds a private engine from the unit code. In Checking mode it binds to matches, and
        /// isEngineLinked is false so later calls may overwrite its commercial code.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code;
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an external engine and derives the selection type from its BindToMatches flag;
        /// with isEngineLinked true, this class never assigns CommercialCode on it.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode;
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Sets only constants and unit info, so calling it again after either Init gives the same
        /// state apart from a fresh part_load object.
        /// </summary>
        void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            // These are the reference nominal values
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 18;
            // Outlet 7 with a difference of 5 gives a reference inlet of 12, as used in
            // GetUnitData.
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

            // These two values mark the unit as an air-condensed, cooling-only machine for the
            // shared calculator.
            UnitInfo.Family = Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Calculator.UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Returns false on a parse error, an unknown power supply, failed data loading, a too-cold
        /// recovery inlet or any error message. On success, unitDS is replaced by the working set
        /// ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as last time: the nominal data already in ke is kept and only the new
            // inputs are brought across.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Passes ke by reference to the caller's set so that the loaded pump list
                    // survives. Any messages produced stop the call before calculation.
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
                ke = unitDS;
                // Cleared before loading so that any early return below leaves the cache invalid
                // and forces a full reload on the next call.
                oldComCode = string.Empty;

                if (!this.isEngineLinked)
                    this.unitConfig.CommercialCode = ke.CommercialCode;

                ke.UnitSize = unitConfig.GetKey("size");
                // A code the engine cannot parse stops here, before ke's data is cleared.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                ke.ClearData();

                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;

                // Each known power_supply key gives the same unit and nominal voltage, for example
                // "6" gives 230 for both. Any other key returns false with the cache left empty.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                        unitVolt = 380;
                        nominalVolt = 380;
                        break;
                    case "6":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "7":
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                    default:
                        return false;
                }

                // When heat_recovery is "°" the fourth argument is empty instead of a combined
                // version. A false result leaves oldComCode empty.
                if (!ke.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                                    unitConfig.GetKey("version"),
                                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                                    unitConfig.GetKey("heat_recovery"),
                                    unitConfig.GetKey("version"),
                                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                                    unitConfig.GetKey("version"),
                                    unitConfig.GetKey("version"),
                                    string.Empty))
                    return false;

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The inlet is derived rather than stored: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // From size 0502 upward the inline-fan drawing is used, otherwise the recessed-fan
                // one. The "_SP" suffix is added when the technical space is not empty.
                if (unitConfig.IsSizeEqualToOrGreaterThan("0502"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP");
                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP");

                // Must run after the power supply switch, because the pump list lookup uses
                // unitVolt.
                loadPlumbingData();
                // Only recorded after every loading step succeeded.
                oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {

                // With partial recovery and application Y or Z, a recovery inlet below 35 fails
                // before any calculation. At 35 or above, a note asking to check the inlet is
                // attached instead.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        ke.Results.Recovery.Messages.Add(Tuple.Create(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                calcWorkingModes();
            }

            // The caller's reference now points at ke itself, so later changes to ke are visible
            // through it.
            unitDS = ke;
            return !unitDS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns two empty strings when the class is not initialized or the code fails to parse.
        /// Otherwise it returns the model key and the version key, and in cooling mode the version
        /// is combined with fan_group.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string unitFamily = unitConfig.GetKey("model");
            string unitVersion = unitConfig.GetKey("version");
            if (mode == partLoad.OperatingMode.Cooling)
                unitVersion = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
            return Tuple.Create(unitFamily, unitVersion);
        }

        /// <summary>
        /// Expects at least three controls in a fixed order: air temperature, chilled water outlet,
        /// recovery water outlet. A shorter list throws on indexing.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateRecTwRange(ctrls[2]);
        }

        /// <summary>
        /// When the engine holds the requested code, the envelopes come from this class with the
        /// partial-recovery merge. Otherwise the base implementation is used with no parameters.
        /// </summary>
        public override List<Calculator.Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode, new double[] { });
        }

        #region Available units and alternatives
        /// <summary>
        /// Returns one (unit code, name plus option string) pair for each matching table row. The
        /// list is empty without the "air_chiller" key or when no variant is found.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> ret = new List<Tuple<string, string>>();
            DataTable foundVariants;
            List<string> acceptedSizes = new List<string>();
            Tuple<int, int> capacityRange = new Tuple<int, int>(0, 0);
            List<string> configuration;
            bool found = false;

            if (!searchedKeys.Contains("air_chiller"))
                return ret;

            // Each searched version key adds one version letter, and several keys widen the
            // search. None of them leaves the list empty.
            if (searchedKeys.Contains("version-standard")) acceptedSizes.Add("°");
            if (searchedKeys.Contains("version-highefficiency")) acceptedSizes.Add("A");
            if (searchedKeys.Contains("version-lownoise-standard")) acceptedSizes.Add("L");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) acceptedSizes.Add("E");

            for (int n = 0; n < acceptedSizes.Count; n++) acceptedSizes[n] = Generic.BuildDbVersion(acceptedSizes[n]);

            // The capacity window is the asked capacity plus or minus its percentage tolerance,
            // truncated to int. For example, 100 with 10 gives (90, 110). With nothing asked the
            // range stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                var capacity_tolerance = referenceDS.Results.Cooling.Capacity_Asked_Tolerance;
                capacityRange = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - (capacity_tolerance / 100.0))), (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + (capacity_tolerance / 100.0))));
            }

            foundVariants = Generic.FindUnitRange(this.unitCode, acceptedSizes.ToArray(), capacityRange, null, null);
            if (foundVariants == null || foundVariants.Rows.Count == 0) return ret;

            // One option list is reused and changed in place for every row, so values left by
            // earlier rows or applications carry over into later checks.
            configuration = unitConfig.GetChosenOptions();
            foreach (DataRow r in foundVariants.Rows)
            {
                configuration[0] = r["Size"].ToString();
                configuration[unitConfig.GetKeyIndex("version")] = r["Version"].ToString();
                found = false;
                // Tries each application option in turn. After the first one that passes the
                // configuration check and whose cooling envelope covers the asked water outlet on
                // the X axis, the rest are skipped, so a row adds at most one entry.
                foreach (string app in unitConfig.GetKeyOptionList("application"))
                {
                    if (found) continue;
                    configuration[unitConfig.GetKeyIndex("application")] = app;
                    // The partial-recovery merge inside loadEnvelopes follows the engine's current
                    // heat_recovery option, not the candidate configuration.
                    if (unitConfig.CheckConfiguration(configuration) && loadEnvelopes(configuration[unitConfig.GetKeyIndex("size")],Generic.BuildDbVersion(configuration[unitConfig.GetKeyIndex("application")], configuration[unitConfig.GetKeyIndex("version")], configuration[unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                    {
                        ret.Add(Tuple.Create(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", configuration.ToArray())));
                        found = true;
                    }
                }
            }

            return ret;
        }
        #endregion

        /// <summary>
        /// Low-noise versions L and E count only above size 0352. Fan group J or partial recovery D
        /// always count. For example, version L at size 0302 without J or D gives false.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            bool ret = false;
            if (unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E"))
                ret = unitConfig.IsSizeGreaterThan("0352");
            ret |= (unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D"));
            return ret;
        }

        /// <summary>
        /// Returns null until GetUnitData has filled ke. DCPXon comes from the last calculation, so
        /// call this after it.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;

            // Fan group J alone does not enable the flag here, although it makes
            // hasFanSpeedControl true. DCPXon, or another reason for fan control, does.
            bool use_fan_speed_control = DCPXon || (hasFanSpeedControl() && !unitConfig.IsValue("fan_group", "J"));
            return Generic.GetTechnicalDocument(language, unitConfig, "model", use_fan_speed_control, DCPXon, false, 
                                                                                    ke.Results.Cooling.Capacity, 
                                                                                    ke.Results.Cooling.AirExchanger.DryTemperature, 
                                                                                    ke.Results.Cooling.WaterExchanger.InletTemperature, 
                                                                                    ke.Results.Cooling.WaterExchanger.OutletTemperature, 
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

        /// <summary>
        /// Produces notes only when warningOnly is true; otherwise the list is always empty.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> ret = new List<baseElement>();
            if (ke == null) return ret;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }

                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                if (DCPXon)
                    ret.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                // Air below -10, the lower reference limit, calls for the XLA accessory.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    ret.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }

            return ret;
        }

        #region Stuffs
        #region UpdateOption methods
        /// <summary>
        /// The value is rounded to five decimals before the range test. Out-of-range input is reset
        /// to 35, and the bounds are then written back to the control.
        /// </summary>
        private void UpdateCoolTBS(Calculator.control_item tbox)
        {
            double defaultMin = COOLING_AIR_MIN;
            double defaultMax = COOLING_AIR_MAX;
            double defaultVal = COOLING_AIR;
            double AssignedVal = Math.Round(tbox.value, 5);

            // The air temperature lies on the envelopes' Y axis, so the bounds become the lowest
            // and highest Y over all envelopes. This needs at least one envelope, because Min and
            // Max throw on an empty list.
            if (selType == Generic.eSelectionType.Checking)
            {
                List<Calculator.Envelope> ev = loadEnvelopes(Generic.eCalcWhere.Cooling);

                defaultMin = ev.Min(envelope => envelope.MinY());
                defaultMax = ev.Max(envelope => envelope.MaxY());
            }

            // Total recovery raises the minimum to 0 in both modes. For example, -3 then resets to
            // 35.
            if (unitConfig.IsValue("heat_recovery", "T")) defaultMin = 0;

            // Both tests are evaluated with the non-short-circuit OR, which gives the same result
            // here. The default of 35 is not checked against envelope limits.
            if (AssignedVal < defaultMin | AssignedVal > defaultMax)
            {
                tbox.value = defaultVal;
            }

            tbox.minimum_value = defaultMin;
            tbox.maximum_value = defaultMax;
        }

        /// <summary>
        /// The chilled water outlet lies on the envelopes' X axis. Out-of-range input falls back to
        /// the default, which is clipped to the envelope maximum.
        /// </summary>
        private void UpdateCoolTWout(Calculator.control_item tbox)
        {
            double defaultMin = COOLING_WATER_OUT_MIN;
            double defaultMax = COOLING_WATER_OUT_MAX;
            double defaultVal = COOLING_WATER_OUT;
            double AssignedVal = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                List<Calculator.Envelope> ev = loadEnvelopes(Generic.eCalcWhere.Cooling);

                // Let's get the maximum number allowed and set it as a limit
                defaultMin = ev.Min(envelope => envelope.MinX());
                defaultMax = ev.Max(envelope => envelope.MaxX());

                // If matching default hottest value should be changed!
                if (defaultVal > defaultMax)
                    defaultVal = defaultMax;
            }

            if (AssignedVal < defaultMin | AssignedVal > defaultMax)
            {
                tbox.value = defaultVal;
            }

            tbox.minimum_value = defaultMin;
            tbox.maximum_value = defaultMax;
        }

        /// <summary>
        /// The fixed range is 35 to 65, and total recovery caps it at 55. For example, 60 with T
        /// resets to 45.
        /// </summary>
        private void UpdateRecTwRange(Calculator.control_item tbox)
        {
            double defaultMin = RECOVERY_WATER_OUT_MIN;
            double defaultMax = RECOVERY_WATER_OUT_MAX;
            double defaultVal = RECOVERY_WATER_OUT;
            double AssignedVal = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "T")) defaultMax = 55;

            if (AssignedVal < defaultMin | AssignedVal > defaultMax)
            {
                tbox.value = defaultVal;
            }

            tbox.minimum_value = defaultMin;
            tbox.maximum_value = defaultMax;
        }
        #endregion

        /// <summary>
        /// Builds calculator inputs from the nominal data and reference limits, runs the
        /// calculation on ke and stores DCPXon and the messages. Unless only parameters are wanted,
        /// it then adds part-load rows and the IPLV.
        /// </summary>
        private void calcWorkingModes()
        {
            ChillerSelector.AirToWater calcSW;
            AirToWater.UnitInfo unitAirInfo = new AirToWater.UnitInfo();
            AirToWater.UnitInfo unitRecInfo = new AirToWater.UnitInfo();

            // Setup important data
            unitAirInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            unitAirInfo.Power = ke.GeneralData.Cooling.Power;
            unitAirInfo.Current = ke.GeneralData.Cooling.Current;
            unitAirInfo.Air_temperature = COOLING_AIR;
            unitAirInfo.WaterOut_temperature = COOLING_WATER_OUT;
            unitAirInfo.DT = COOLING_WATER_DT;
            unitAirInfo.DT_min = COOLING_WATER_DT_MIN;
            unitAirInfo.DT_max = COOLING_WATER_DT_MAX;
            unitAirInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            unitAirInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            unitAirInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            unitAirInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            unitAirInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            unitAirInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // Plumbing 09 loads no pump list. Instead, a generic pump diagram adds its power (item
            // 0, truncated to int) and current (item 1) to the nominal values.
            if (unitConfig.IsValue("plumbing", "09"))
            {
                var generic_pump_diagram = Generic.LoadGenericDiagram(this.unitCode, unitConfig.GetKey("size"), string.Empty, "20", "0");

                unitAirInfo.Power += (int)generic_pump_diagram[0];
                unitAirInfo.Current += generic_pump_diagram[1];
            }

            // Without recovery, unitRecInfo stays at its default values when passed to the
            // calculator.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    unitRecInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    // Partial recovery is kept only at an air temperature of 20 or more. For
                    // example, 18 turns it off, and GetNotes then reports no recovery capacity.
                    ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
                }
                else
                {
                    unitRecInfo.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    unitRecInfo.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }

                unitRecInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                unitRecInfo.Power = ke.GeneralData.Recovery.Power;
                unitRecInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                unitRecInfo.DT = RECOVERY_WATER_DT;
                unitRecInfo.DT_min = RECOVERY_WATER_DT_MIN;
                unitRecInfo.DT_max = RECOVERY_WATER_DT_MAX;
                unitRecInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                unitRecInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                unitRecInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            calcSW = new ChillerSelector.AirToWater(unitAirInfo, null, null, unitRecInfo, nominalVolt, unitVolt, ke.CalculationRule);
            calcSW.SkipStatusOnErrors = SkipStatusOnErrors;
            calcSW.Run(ke);
            DCPXon = calcSW.IsDCPactive;
            ke.Messages.AddRange(calcSW.Messages);
            // ParametersOnly ends here, leaving part-load data and IPLV unchanged.
            if (this.CalculationMode == SelectionCalculationMode.ParametersOnly) return;

            // Now try to calculate Part Load data
            var keys = PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Part load runs only after a successful cooling result and when the part-load tables
            // support this size and version keys.
            if (ke.Results.Cooling.Status)
            {
                if (ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, ChillerSelector.partLoad.OperatingMode.Cooling))
                    calcSW.Calculate_Cooling_EnergyAnalysis(ref ke, this.unitCode, keys.Item1, keys.Item2, COOLING_WATER_DT);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row without a water temperature difference takes the full-load water
                // flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1.0, ke.Results.Cooling.Pumps.DeepCopy(), ChillerSelector.partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // A 100 % row is overwritten with the full-load results, so it matches the main
                // cooling figures exactly.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // IPLV is computed even when cooling failed, using the pump list copy and the rule
            // constant named here.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Picks the working temperature and search keys for the polynomial type. Cooling types use
        /// the dry air temperature with cooling keys, partial recovery uses the air temperature
        /// with air-recovery keys, and recovery types use the recovery outlet. Any other type goes
        /// with NaN and empty keys.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double workingTemp;
            Tuple<string, string> keys;

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    workingTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    workingTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.RecoveryCapacity:
                case Generic.ePolyType.RecoveryAbsorbed:
                    workingTemp = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    keys = PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    workingTemp = double.NaN;
                    keys = Tuple.Create(string.Empty, string.Empty);
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, workingTemp);
        }

        /// <summary>
        /// Resets the standby count. Unless plumbing is 00 or 09, it loads the pump list and adds
        /// pump currents to FLA and LRA.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            // Ci sono solo due casi facoltativi, NO POMPA, e POMPA DATA DI DEFAULT
            if (unitConfig.IsValue("plumbing", "00")) return;
            if (unitConfig.IsValue("plumbing", "09")) return;

            // Uses unitVolt, so it must run after the power supply has been read.
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                int tmp = 0;
                // The plumbing code from its second character on is parsed. An even number gives
                // one standby pump, for example "12" gives 1 and "11" gives 0.
                if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out tmp))
                    standby_pumps = (tmp % 2 == 0 ? 1 : 0);
            }

            // Recalculate amperage
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // A current is only added to a value already above zero; a zero FLA or LRA stays
                // zero.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;

                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // The message is not clearable, so it stays on the working set.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Uses the current size and the application combined with version as the lookup key.
        /// </summary>
        private List<Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode) { return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version")), operationMode); }
        private List<Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            var allEnvelopes = Generic.LoadEnvelopes(this.unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);

            #region Raccordo dei campi se in recupero parziale
            // With partial recovery, the envelope tagged "dcp" is folded into the standard one and
            // removed, leaving one combined field. This happens only when both exist.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                Calculator.Envelope env_dcp = allEnvelopes.Find((env) => env.Tag == "dcp");
                Calculator.Envelope env_std = allEnvelopes.Find((env) => env.Type == Calculator.Envelope.EnvelopeType.Standard);

                if (env_std != null & env_dcp != null)
                {
                    env_std.MergeWith(env_dcp);
                    allEnvelopes.Remove(env_dcp);
                }
            }
            #endregion

            return allEnvelopes;
        }

        #endregion
    }
}
