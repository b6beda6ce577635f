/*
 * Selects and calculates air-condensed, cooling-only chillers from a configuration object. Each
 * commercial code is parsed into option keys, and those keys pick database values, pumps,
 * performance polynomials and operating envelopes for the air-to-water calculation. An Init
 * overload builds or adopts the configuration and resets the default temperature limits.
 * GetUnitData then reloads data only when the commercial code differs from oldComCode and, when
 * asked, runs calcWorkingModes for full-load, part-load and IPLV results. Unless an engine was
 * passed to Init, most public methods first write their commercial code into the shared
 * configuration, so every later key lookup reads that code. DCPXon and standby_pumps are set
 * during calculation and read by TechnicalDocument and GetNotes, so those calls belong after
 * GetUnitData.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static System.Tuple;

namespace Selection.air_to_water
{
    internal class NRB_1803_CO : _Base
    {
        /// <summary>
        /// Commercial code of the last successful load; it is emptied before each load, so after a
        /// failure the next call reloads even with the same code.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Supply voltage passed to the pump lookup and to the calculation; it is 400 unless
        /// power_supply is "1", which gives 220 while nominalVolt stays 400.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// In Checking mode the configuration binds to matches, and the cooling control ranges come
        /// from the unit's envelopes instead of the fixed limits.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// loadPlumbingData sets this to 1 or 0 from the plumbing key, and TechnicalDocument adds
        /// it to the listed pump count.
        /// </summary>
        private int standby_pumps;

        /// <summary>
        /// Builds a new configuration from the full unit code, while unitCode drops ".UE" for the
        /// database lookups. Because the configuration is not engine-linked, later methods push
        /// their own commercial code into it.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new(unit_code);
            // Only checking mode binds to matches; the engine overload reads this flag back to
            // recover the selection type.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an existing engine as it is. With isEngineLinked set, the methods below never
        /// overwrite its commercial code, so the engine decides which code is calculated.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;

            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        private void Setup()
        {
            // A fresh part-load calculator on every Init keeps results of a previous unit from
            // carrying over.
            part_load = new();

            // default setups. They can change according to the chiller code
            // inputs receiving from user
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // inputs for heat recovery
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Returns false when the code cannot be parsed, when the database load fails, when a
        /// partial-recovery inlet is too cold, or when messages hold errors; otherwise unitDS is
        /// replaced by ke. With an unchanged code and CalculateToo false, both branches are skipped
        /// and unitDS simply receives ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode != unitDS.CommercialCode)// to make sure there is any difference in code
            {
                ke = unitDS;
                // Cleared before loading so that a parse or load failure below leaves no matching
                // code, which forces a full reload on the next call.
                oldComCode = string.Empty;
                // An engine passed to Init already holds its code, so only the configuration built
                // here is given the data set's code.
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                // The parse result is checked before ClearData, so a bad code returns false
                // without clearing what ke already holds.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                ke.ClearData();

                // italy = euro / exp = usd
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;
                // Power supply "1" lowers the unit voltage to 220 for the pumps and the
                // calculation but keeps 400 as the nominal value, so the calculation receives
                // both.
                if (unitConfig.IsValue("power_supply", "1"))
                {
                    unitVolt = 220;
                    nominalVolt = 400;
                }
                // Each argument is a database version string built from option keys. For
                // heat_recovery "°" the recovery version is empty; otherwise the heat recovery key
                // comes first and the version second, the reverse order of the fan group and
                // plumbing pairs.
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                                   unitConfig.GetKey("heat_recovery"),
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"), string.Empty))
                    return false;
                // Recorded only after a successful load, so later calls with the same code take
                // the copy path below instead of reloading.
                oldComCode = unitDS.CommercialCode;

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The reference inlet is the outlet plus DT: with the defaults, 7 + 5 gives 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // Takes entry 0 of the efficiency diagram loaded by GetEfficiencyRatio.
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0); // ESEER_ST

                // Size 0352 with version U or N, or any size from 0502 up, takes the inline-fan
                // drawing, and all other cases take the recessed one; either drawing gets "_SP"
                // when the technical space is not empty. For example, size 0352 with version L
                // gets the recessed drawing.
                if ((unitConfig.IsSizeEqualTo("0352") && (unitConfig.IsValue("version", "U") || unitConfig.IsValue("version", "N"))) || unitConfig.IsSizeEqualToOrGreaterThan("0502"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Runs after LoadValues so the pump currents are added on top of freshly loaded
                // electrical data.
                loadPlumbingData();
            }
            else if (CalculateToo)
            {
                // Same code as the last successful load, so the database is not read again. Any
                // message then held in ke is handed to unitDS and ends the call with false before
                // calculating.
                unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                if (ke.Messages.Count > 0)
                {
                    unitDS.Messages = ke.Messages;
                    return false;
                }
            }

            if (CalculateToo)
            {
                // For partial recovery with application Y or Z, an inlet below 35 stops the call
                // before calcWorkingModes and before unitDS is replaced, so the caller keeps its
                // own data plus the message. At 35 or above, a note to check the inlet temperature
                // is attached instead.
                if (unitConfig.IsValue("heat_recovery", "D")) // Partial recovery
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        // If the inlet temperature of the water on the hydronic module refrigerant recovery (recovery condenser) is at less than the 35 oC is required to select the model to change „E“ to „U“; the sizes “0352” must have the axial fans.
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35d)
                        {
                            unitDS.Messages.Add(new()
                            {
                                where = zentaVio.Generic.eCalcWhere.Recovery,
                                message = Generic.eCalcMessages.TooLowInletTemp_Recovery
                            });
                            return false;
                        }
                        ke.Results.Recovery.Messages.Add(new(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }
                // Runs only when CalculateToo is true, so a load-only call does not recompute
                // results, DCPXon or IPLV.
                calcWorkingModes();
            }

            unitDS = ke;
            // The result reflects errors left in ke's messages after loading and calculation.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model key and a version key for polynomial and part-load lookups. Both are
        /// empty before Init or when the code fails to parse. Only cooling mode with fan_group J
        /// combines the version with the fan group, so the recovery modes always use the plain
        /// version.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode is null || unitConfig is null)
                return Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return Create(string.Empty, string.Empty);
            }

            var model = unitConfig.GetKey("model");
            var version = unitConfig.GetKey("version");

            // if lownoise and axial fan, the version building is model+application+version+fan_group; not only model+application+version
            if (mode == partLoad.OperatingMode.Cooling)
            {
                if (unitConfig.IsValue("fan_group", "J"))
                    version = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
            }
            return Create(model, version);
        }

        /// <summary>
        /// The controls are positional: index 0 is the cooling air temperature, 1 the cooling water
        /// outlet and 2 the recovery water outlet, so the list needs at least three items.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateRecTwRange(ctrls[2]);
        }

        /// <summary>
        /// When the configuration is not engine-linked, the code was just written, so the
        /// comparison holds and loadEnvelopes applies its partial-recovery merge. An engine holding
        /// a different code falls back to the base lookup.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns pairs of unit code and full model name for database rows that match the searched
        /// versions and capacity. Each row and fan group gives at most one entry: the first
        /// application whose configuration checks out and whose cooling envelope covers the
        /// reference water outlet temperature.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> units = new();
            DataTable dt;
            List<string> _equipments = new();

            // (0, 0) is passed on when no capacity is asked.
            Tuple<int, int> capacityRange = new(0, 0);
            // check if user is looking for an air conditioning unit
            if (!searchedKeys.Contains("air_chiller"))
                return units;

            // whether search about the current equipment
            if (searchedKeys.Contains("version-standard"))
                _equipments.Add("°");

            if (searchedKeys.Contains("version-highefficiency"))
            {
                _equipments.Add("A");
                _equipments.Add("U");
            }

            if (searchedKeys.Contains("version-lownoise-standard"))
                _equipments.Add("L");

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                _equipments.Add("E");
                _equipments.Add("N");
            }

            for (int i = 0; i < _equipments.Count; i++)
                _equipments[i] = zentaVio.Generic.BuildDbVersion(_equipments[i]);

            // The tolerance is a percentage and the bounds are truncated to int. For example, 100
            // asked with 10 % gives (90, 110), and 95.5 with 10 % gives (85, 105).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacityRange = new((int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)),
                                          (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)));

            dt = zentaVio.Generic.FindUnitRange(unitCode, _equipments.ToArray(), capacityRange, null, null);
            if (dt is null || dt.Rows.Count == 0)
                return units;

            // options is reused for every candidate. The loops overwrite size, version, fan group
            // and application in place, and each name is built from the list's state at the moment
            // of adding. Index 0 is taken as the size slot, while the other slots are looked up by
            // key.
            var options = unitConfig.GetChosenOptions();

            var found = false;
            foreach (DataRow dr in dt.Rows)
            {
                options[0] = dr["Size"].ToString();
                options[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();

                foreach (var fant in unitConfig.GetKeyOptionList("fan_group"))
                {
                    if (fant == "M") continue; // skip centrifugal fan

                    found = false;
                    options[unitConfig.GetKeyIndex("fan_group")] = fant;

                    foreach (var appl in unitConfig.GetKeyOptionList("application"))
                    {
                        // Once an application has matched for this fan group, the remaining
                        // applications are skipped; found is reset for the next fan group.
                        if (found) continue;

                        options[unitConfig.GetKeyIndex("application")] = appl;

                        // The envelopes' X axis holds the leaving water temperature, since
                        // UpdateCoolTWout reads MinX/MaxX while UpdateCoolTBS reads MinY/MaxY for
                        // air. This line therefore tests the reference outlet temperature against
                        // the candidate's cooling envelope.
                        if (unitConfig.CheckConfiguration(options) &&
                            loadEnvelopes(options[unitConfig.GetKeyIndex("size")],
                                          zentaVio.Generic.BuildDbVersion(options[unitConfig.GetKeyIndex("application")],
                                                                          options[unitConfig.GetKeyIndex("version")],
                                                                          options[unitConfig.GetKeyIndex("fan_group")]),
                                          Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        {
                            units.Add(new(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
                            found = true;
                        }
                    }
                }
            }
            return units;
        }

        /// <summary>
        /// Versions L, E and N qualify by size: above 0352, or exactly 0352 with version N. Fan
        /// group J or heat recovery D turns the result on for any version or size. For example,
        /// version E at size 0352 gives false unless J or D is chosen.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            var retVal = false;

            if (unitConfig.IsValue("version", "L") ||
                unitConfig.IsValue("version", "E") ||
                unitConfig.IsValue("version", "N"))
                retVal = unitConfig.IsSizeGreaterThan("0352") || (unitConfig.IsSizeEqualTo("0352") && unitConfig.IsValue("version", "N"));

            retVal |= unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D");

            return retVal;
        }

        /// <summary>
        /// Returns null until data exist. Fan speed is reported when DCPXon is set, or when
        /// hasFanSpeedControl holds with a fan group other than J. The pump count adds the standby
        /// pumps to the listed ones, and plumbing "00" passes null in place of the plumbing key.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string? language = null)
        {
            if (ke is null || unitConfig is null)
                return null;

            var hasFanSpeed = DCPXon || (hasFanSpeedControl() && !unitConfig.IsValue("fan_group", "J"));
            return Generic.GetTechnicalDocument(language,
                                              unitConfig,
                                              "model",
                                              hasFanSpeed,
                                              DCPXon,
                                              false,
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
        /// Produces warnings only, so a call with warningOnly false gets an empty list.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string? language = null)
        {
            List<Document.baseElement> ret = new();
            if (ke is null)
                return ret;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D")) // Partial recovery
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        ret.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }

                // If heat recovery is selected and in phase more resulting partial is activated without heat recovery capacity
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    ret.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

                // DCPXon comes from the last calcWorkingModes run, so this note reflects that
                // calculation.
                if (DCPXon)
                    ret.Add(new Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));

                // The threshold equals the default minimum air setpoint of -10.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10d)
                    ret.Add(new Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }
            return ret;
        }

        /// <summary>
        /// In checking mode the air range becomes the overall Y span of the cooling envelopes, and
        /// heat recovery T then forces the minimum to 0. A value outside the result is reset to the
        /// fixed default of 35, which is not clamped into the range. For example, envelopes
        /// spanning -5 to 46 and a value of 48 give 35 with limits -5 and 46.
        /// </summary>
        private void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double def = COOLING_AIR;

            // Rounding to five decimals removes floating-point noise before the limit check, so
            // 50.000000001 counts as 50.
            double val = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinY());
                max = envelopes.Max(envelope => envelope.MaxY());
            }

            // Applied after the envelope limits, so T replaces any envelope minimum, whether
            // negative or positive, with 0.
            if (unitConfig.IsValue("heat_recovery", "T"))
                min = 0.0;

            if (val < min | val > max) // The default value is out of range
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Uses the envelopes' X span in checking mode. Unlike the air control, it lowers the
        /// default to the maximum when the envelopes stop below 7: envelopes topping out at 5 reset
        /// an out-of-range value to 5. The default is never raised to the minimum.
        /// </summary>
        private void UpdateCoolTWout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double def = COOLING_WATER_OUT;

            double val = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinX());
                max = envelopes.Max(envelope => envelope.MaxX());

                if (def > max)
                    def = max;
            }

            if (val < min | val > max) // The default value is out of range
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Uses only the fixed limits and no envelopes. For example, with heat recovery T, a value
        /// of 60 is above 55 and is reset to 45.
        /// </summary>
        private void UpdateRecTwRange(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            // the supported range of T_OUT cooling water rises up to the limit of +55 °C during heat recovery phase

            double min = RECOVERY_WATER_OUT_MIN;
            double max = RECOVERY_WATER_OUT_MAX;
            double def = RECOVERY_WATER_OUT;

            if (unitConfig.IsValue("heat_recovery", "T"))
                max = 55;

            double val = Math.Round(tbox.value, 5);

            if (val < min | val > max) // The default value is out of range
                tbox.value = def;

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Assembles nominal data, setpoints, polynomials and envelopes for cooling and, when
        /// requested, for recovery, then runs the AirToWater calculation on ke. Unless in Fast
        /// mode, it adds part-load results and the IPLV.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo coolingInfo = new();
            AirToWater.UnitInfo recoveryInfo = new();
            // Passed as a fixed value of 1 to both part-load calls.
            double fake_wu = 1;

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

            coolingInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            coolingInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // When no recovery is requested, recoveryInfo stays at its defaults but is still
            // passed to the calculation.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D")) // Partial recovery
                {
                    recoveryInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20d;
                }
                else
                {
                    // Total recovery loads both the capacity and the power polynomials, while
                    // partial recovery loads only capacity.
                    recoveryInfo.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    recoveryInfo.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }

                // here I use the same water temperature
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

            // The voltage pair is the one set in GetUnitData from the power supply option.
            var newRef = new AirToWater(coolingInfo, null, null, recoveryInfo, nominalVolt, unitVolt, ke.CalculationRule);
            newRef.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run works on ke; its messages and DCP state are taken over right after.
            newRef.Run(ke);

            DCPXon = newRef.IsDCPactive;
            ke.Messages.AddRange(newRef.Messages);

            // Fast mode stops here, so part-load data and IPLV are not recomputed.
            if (CalculationMode == SelectionCalculationMode.Fast)
                return;

            // cooling part load conditions
            var polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Energy analysis runs only for a cooling result whose status is true and a unit that
            // part load supports. It uses the same model and version keys as the cooling
            // polynomials.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, partLoad.OperatingMode.Cooling))
                newRef.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_WATER_DT, fake_wu);

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with zero water DT is given the full-load water flow before
                // part_load.Calculate reads the rows.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0d)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                                     ke.Results.Cooling.PartLoadData,
                                     ke.GeneralData.Cooling.Capacity,
                                     ke.GeneralData.Cooling.Power,
                                     COOLING_WATER_DT,
                                     ke.GeneralData.WaterExchanger.Kcoefficient,
                                     fake_wu,
                                     ke.Results.Cooling.Pumps.DeepCopy(),
                                     partLoad.OperatingMode.Cooling,
                                     ke.CalculationRule);

                // Data relative to perf limits: we want cooling EER at full load
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // Overwrites the 100 % row with the full-load results, so its EER equals the
                    // main result's COP.
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Computed even when the part-load rows were skipped, and it uses the AHRI rule for 50
            // Hz rather than ke.CalculationRule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2,
                                                         ke.GeneralData.Cooling.Capacity,
                                                         ke.GeneralData.Cooling.Power,
                                                         COOLING_WATER_DT,
                                                         ke.GeneralData.WaterExchanger.Kcoefficient,
                                                         ke.Results.Cooling.Pumps.DeepCopy(),
                                                         Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Cooling and partial-recovery polynomials are looked up at the dry air temperature, while
        /// total-recovery ones use the recovery water outlet temperature despite the variable name.
        /// Any other type gives NaN and empty keys.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double airTemp;
            Tuple<string, string> @params;
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    {
                        airTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                        @params = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                        break;
                    }

                case Generic.ePolyType.PartialRecoveryCapacity:
                    {
                        airTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                        @params = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                        break;
                    }

                case Generic.ePolyType.TotalRecoveryCapacity:
                case Generic.ePolyType.TotalRecoveryAbsorbed:
                    {
                        airTemp = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                        @params = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                        break;
                    }

                default:
                    {
                        airTemp = double.NaN;
                        @params = Create(string.Empty, string.Empty);
                        break;
                    }
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), @params.Item1, @params.Item2, unitType, 0, airTemp);
        }

        private void loadPlumbingData()
        {
            standby_pumps = 0;
            // Plumbing "00" or "09" loads no pumps and keeps the earlier pump list; the standby
            // count stays at zero.
            if (unitConfig.IsValue("plumbing", new string[] { "00", "09" }))
                return;

            // The pump list is chosen by size, model, plumbing key and unit voltage, so a 220
            // supply takes part in the lookup.
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                int s_pumps = 0;
                // The text after the first plumbing character decides the standby pump: an even
                // number gives one and an odd number none, and text that fails to parse leaves
                // zero. For example, a key ending in "2" gives one standby pump, and one ending in
                // "3" gives none.
                if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out s_pumps))
                    standby_pumps = (s_pumps % 2 == 0) ? 1 : 0;
            }

            // Each pump's maximum current is added to FLA and LRA only where these are already
            // above zero, so a zero value stays zero.
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0d)
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;

                if (ke.GeneralData.Electrics.LRA > 0d)
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // A data set left without pumps gets a message marked not clearable.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new()
                {
                    message = Generic.eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
        }

        /// <summary>
        /// Uses the current configuration's size and an application, version and fan group key, the
        /// same order GetAvailableUnits builds for candidates.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"),
                                 Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                 operationMode);
        }

        /// <summary>
        /// The merge needs both a "dcp"-tagged envelope and a standard one; if either is missing,
        /// the list comes back as loaded. After a merge, callers see a single standard envelope for
        /// partial recovery.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            var retVal = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

            // remove the DCP on (since we're calculating that manually)
            // BUT here we also merge standard+DCP (if present) for the cooling
            if (unitConfig.IsValue("heat_recovery", "D")) // Partial recovery
            {
                var dcpEnv = retVal.Find(env => (env.Tag == "dcp"));
                var stdEnv = retVal.Find(env => (env.Type == Envelope.EnvelopeType.Standard));
                if (stdEnv is not null & dcpEnv is not null)
                {
                    stdEnv.MergeWith(dcpEnv);
                    retVal.Remove(dcpEnv);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Loads the generic diagram for the current size and version and returns the entry at
        /// index type; GetUnitData reads index 0.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            var envVersion = unitConfig.GetKey("version");
            var effData = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), envVersion, "0", "0");
            return effData[type];
        }
    }
}
