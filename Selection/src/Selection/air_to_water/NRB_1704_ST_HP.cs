/*
 * Loads, calculates and describes one air-to-water heat pump model selected by a commercial code.
 * One of the two Init overloads binds a ConfigEngine and then calls Setup, which sets the default
 * and limit temperatures. GetUnitData loads the unit's database values into the shared working
 * dataset ke only when the commercial code changes, and then runs calcWorkingModes for full-load,
 * recovery and part-load results. The other public methods read the same engine and dataset, so
 * Init must come first. TechnicalDocument and GetNotes return nothing useful until a dataset has
 * been loaded, and they reflect the last calculation run.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace Selection.air_to_water
{
    /// <summary>
    /// Fields used here but declared elsewhere, such as ke, unitConfig, isEngineLinked, part_load,
    /// DCPXon and the range constants, hold the state that every method reads.
    /// </summary>
    class NRB_1704_ST_HP : _Base
    {
        /// <summary>
        /// Commercial code whose data is currently held in ke; GetUnitData compares against it to
        /// choose between a full reload and a recalculation only, and it is set only after
        /// LoadValues succeeds.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Both voltages are reset to 400 on each reload and passed to AirToWater; unitVolt also
        /// selects the pump list.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;

        /// <summary>
        /// Only Checking changes behaviour here: the Update* methods then take control limits from
        /// the unit's envelopes instead of the fixed ranges.
        /// </summary>
        private Generic.eSelectionType selType;

        /// <summary>
        /// Count of extra pumps added to the duty pumps in TechnicalDocument; loadPlumbingData
        /// resets it on every reload.
        /// </summary>
        private int standby_pumps;

        /// <summary>
        /// This overload creates its own engine, so isEngineLinked is false and later methods push
        /// each commercial code into it themselves.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // unitCode, used for every database lookup, drops the ".UE" suffix, while the engine
            // keeps the full unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // BindToMatches is true only for Checking; the engine overload below maps it back the
            // same way.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// The engine is shared with the caller, so this class never writes its CommercialCode; the
        /// selection type is read from BindToMatches instead of being passed in.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Select);

            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Sets the reference value and min/max range for air temperature, water outlet and water
        /// temperature difference in cooling, heating and recovery. GetUnitData uses the defaults
        /// as reference conditions, calcWorkingModes uses them as design points, and the Update*
        /// methods fall back to them.
        /// </summary>
        private void Setup()
        {
            // A fresh partLoad per Init keeps part-load state from carrying over to another unit.
            part_load = new partLoad();

            COOLING_AIR_MIN = -20.0;
            COOLING_AIR_MAX = 50.0;
            COOLING_AIR = 35.0;
            COOLING_WATER_OUT_MIN = 4.0;
            COOLING_WATER_OUT_MAX = 18.0;
            COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.0;
            HEATING_AIR_MIN = -15.0;
            HEATING_AIR_MAX = 42.0;
            HEATING_AIR = 7.0;
            HEATING_WATER_OUT_MIN = 25.0;
            HEATING_WATER_OUT_MAX = 65.0;
            HEATING_WATER_OUT = 45.0;
            HEATING_WATER_DT_MIN = 3.0;
            HEATING_WATER_DT_MAX = 10.0;
            HEATING_WATER_DT = 5.0;
            RECOVERY_WATER_OUT_MIN = 40.0;
            RECOVERY_WATER_OUT_MAX = 55.0;
            RECOVERY_WATER_OUT = 45.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Has two paths. With the same commercial code it only refreshes and recalculates. With a
        /// new code it reloads everything into ke. Both paths then optionally calculate and hand ke
        /// back through unitDS.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // No reload when the code matches the last successful load.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Any message left in ke after the refresh is handed to the caller and stops
                    // the call before calculation.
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
                // A new commercial code makes the caller's dataset the working copy; oldComCode is
                // cleared here and stored once the values have loaded, so a load that fails is done
                // again on the next call with the same code.
                ke = unitDS;
                // Cleared before loading so that an early return leaves no stale match.
                oldComCode = string.Empty;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                // A code the engine cannot parse stops here, and oldComCode stays empty.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                // Set default unit data
                ke.ClearData();
                // The Italian and export rates come from the engine, not from the database load.
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // Get main unit data
                if (!ke.LoadValues(unitConfig.GetKey("version"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   (unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"))),
                                   unitConfig.GetKey("heat_recovery"),
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"),
                                   unitConfig.GetKey("version"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   unitConfig.GetKey("version")))
                    return false;
                // Reached only when LoadValues succeeded, so only a complete load is cached.
                oldComCode = unitDS.CommercialCode;

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The inlet is outlet plus the temperature difference: 7 + 5 gives 12 with the
                // defaults.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // The wet-bulb reference is one degree below dry bulb: 7 gives 6.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1.0;
                // In heating the inlet is outlet minus the difference: 45 - 5 gives 40.
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;
                // Index 0 of the generic diagram row for this size and bare version.
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // Disegno
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                    ke.GeneralData.Dimensions.DrawingName = $"VBlock_2B{(unitConfig.IsValue("plumbing", "00") ? "00" : "XX")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                else
                    ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{(ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                // Runs after LoadValues because it adds pump currents onto the FLA and LRA that
                // the load just set.
                loadPlumbingData();
            }

            // Calculation runs on both the reload path and the refresh path when requested.
            if (CalculateToo) calcWorkingModes();

            unitDS = ke;

            // Only errors fail the call; other messages stay in the dataset.
            return (!ke.Messages.HasErrors());
        }

        /// <summary>
        /// Returns the (model, version) pair that polynomial and part-load lookups use. Cooling
        /// with fan_group "J" uses version combined with fan_group; every other case uses the bare
        /// version. An empty pair comes back before Init or when the code cannot be parsed.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                // For an unlinked engine this changes the engine's current code for every later
                // call, not just this one.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string model = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");
            if (mode == partLoad.OperatingMode.Cooling && unitConfig.IsValue("fan_group", "J"))
                version = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
            return Tuple.Create(model, version);
        }

        /// <summary>
        /// Expects at least three controls, in this order: cooling air, cooling water outlet and
        /// heating water outlet.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // The engine must hold the code first because the Update* methods read envelopes
            // through it in Checking mode.
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateHeatTWout(ctrls[2]);
        }

        /// <summary>
        /// Uses this unit's merged envelopes when the engine holds the requested code. Otherwise it
        /// defers to the base version, which happens with a linked engine whose code differs; the
        /// extra parameters are not passed on.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns (unit code, full name) for each configuration that fits the search. It requires
        /// "air_heatpump", maps the version keys to codes and narrows sizes by the asked
        /// capacities. It then tries each fan_group except "M" with the applications in turn and
        /// keeps the first valid combination whose envelopes cover the reference outlet
        /// temperatures.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> availableUnits = new List<Tuple<string, string>>();
            List<string> searchedVersions = new List<string>();
            Tuple<int, int> rangeCooling = new Tuple<int, int>(0, 0);
            Tuple<int, int> rangeHeating = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_heatpump"))
                return availableUnits;

            // Version keys map to codes "°", "A", "L" and "E"; if no version key is given, the
            // list stays empty.
            if (searchedKeys.Contains("version-standard"))
                searchedVersions.Add("°");
            if (searchedKeys.Contains("version-highefficiency"))
                searchedVersions.Add("A");
            if (searchedKeys.Contains("version-lownoise-standard"))
                searchedVersions.Add("L");
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                searchedVersions.Add("E");
            for (int i = 0; i < searchedVersions.Count; i++)
                searchedVersions[i] = Generic.BuildDbVersion(searchedVersions[i]);

            // Asked 100 with 10 % tolerance gives (90, 110), truncated to int. A mode with nothing
            // asked keeps (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                rangeCooling = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)), (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                rangeHeating = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)), (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)));

            DataTable availableSizes = Generic.FindUnitRange(unitCode, searchedVersions.ToArray(), rangeCooling, rangeHeating);
            if (availableSizes == null || availableSizes.Rows.Count == 0)
                return availableUnits;

            // This options list is overwritten in place for every candidate, so each name is built
            // from the current contents.
            List<string> options = unitConfig.GetChosenOptions();
            bool found = false;

            foreach (DataRow availableSize in availableSizes.Rows)
            {
                options[0] = availableSize["Size"].ToString();
                options[unitConfig.GetKeyIndex("version")] = availableSize["Version"].ToString();

                // Skip "M" option
                foreach (string val1 in unitConfig.GetKeyOptionList("fan_group"))
                {
                    if (val1 == "M") continue;

                    // Reset per fan_group, so each size and fan_group pair adds at most one
                    // application.
                    found = false;
                    options[unitConfig.GetKeyIndex("fan_group")] = val1;
                    foreach (string val2 in unitConfig.GetKeyOptionList("application"))
                    {
                        if (found) continue;

                        options[unitConfig.GetKeyIndex("application")] = val2;
                        // Only combinations that the engine accepts get as far as the envelope
                        // check.
                        if (unitConfig.CheckConfiguration(options))
                        {
                            List<Envelope> envelopesCooling = loadEnvelopes(options[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(options[unitConfig.GetKeyIndex("version")], options[unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Cooling);
                            List<Envelope> envelopesHeating = loadEnvelopes(options[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(options[unitConfig.GetKeyIndex("version")], options[unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Heating);

                            // The cooling outlet is checked against the X range of the cooling
                            // envelopes and the heating outlet against the Y range of the heating
                            // envelopes, matching the axes the Update* methods use.
                            if (envelopesCooling.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) &&
                                envelopesHeating.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                            {
                                // The name is UnitName followed by all option codes joined with no
                                // separator.
                                availableUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options)));
                                found = true;
                            }
                        }
                    }
                }
            }

            return availableUnits;
        }

        /// <summary>
        /// True for fan_group "J", heat recovery "D", or version "L" or "E".
        /// </summary>
        public override bool hasFanSpeedControl() => unitConfig.IsValue("fan_group", "J") ||
                                                     unitConfig.IsValue("heat_recovery", "D") ||
                                                     unitConfig.IsValue("version", "L") ||
                                                     unitConfig.IsValue("version", "E");

        /// <summary>
        /// Returns null until a dataset has been loaded; otherwise it passes ke's last results and
        /// the unit's layout data to the shared document builder.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            // Neither flag is set with fan_group "J". Without it, the first flag needs DCPXon,
            // recovery "D", or version "L" or "E". The second flag needs DCPXon with none of those
            // three. So a standard unit with DCPXon sets both flags, and adding recovery "D" sets
            // only the first.
            bool showSPLCorrection = (!unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E")));
            bool showSPLdBCorrection = (DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E")));
            bool showAccessoryCode = false;

            // The pump count includes standby pumps, and the plumbing tag is null when plumbing is
            // "00".
            return Generic.GetTechnicalDocument(language, unitConfig, "model",
                                                showSPLCorrection, showSPLdBCorrection, showAccessoryCode,
                                                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                                                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), (unitConfig.IsValue("plumbing", "00") ? null : "plumbing"),
                                                ke.Results.Cooling.Pumps.Count + standby_pumps,
                                                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                                mSystem_converter);
        }

        /// <summary>
        /// Builds notes only when warningOnly is true; otherwise, or before any load, it returns an
        /// empty list.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();
            if (ke == null) return notes;

            if (warningOnly)
            {
                // Recovery was ordered but is off for this calculation, for example because
                // calcWorkingModes cleared it when the cooling air was below 20.
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

                if (DCPXon)
                    notes.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));

                // Cooling air below -10 requires the "XLA" accessory note.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    notes.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));

                if (!string.IsNullOrEmpty(unitConfig.ConfiguratorNote))
                    notes.Add(new FormattedText(unitConfig.GetFieldText("note", "", language)));
            }

            return notes;
        }

        /// <summary>
        /// The value is rounded to five decimals before comparison. A value outside the limits is
        /// reset to the default, not clamped: in Select mode 55 becomes 35 within -20..50. In
        /// Checking mode the limits are the Y extent of the cooling envelopes, and an empty
        /// envelope list makes Min throw.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double valMin = COOLING_AIR_MIN;
            double valMax = COOLING_AIR_MAX;
            double valDef = COOLING_AIR;
            double val = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                valMin = envelopes.Min(envelope => envelope.MinY());
                valMax = envelopes.Max(envelope => envelope.MaxY());
            }

            if (val < valMin || val > valMax)
                tbox.value = valDef;

            tbox.minimum_value = valMin;
            tbox.maximum_value = valMax;
        }

        /// <summary>
        /// In Checking mode only the minimum comes from the envelopes, using their X extent; the
        /// maximum stays at 18.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double valMin = COOLING_WATER_OUT_MIN;
            double valMax = COOLING_WATER_OUT_MAX;
            double valDef = COOLING_WATER_OUT;
            double val = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
                valMin = loadEnvelopes(Generic.eCalcWhere.Cooling).Min(envelope => envelope.MinX());

            if (val < valMin || val > valMax)
                tbox.value = valDef;

            tbox.minimum_value = valMin;
            tbox.maximum_value = valMax;
        }

        /// <summary>
        /// Uses the Y extent of the heating envelopes in Checking mode, the same way UpdateCoolTBS
        /// uses the cooling envelopes.
        /// </summary>
        private void UpdateHeatTWout(control_item tbox)
        {
            double valMin = HEATING_WATER_OUT_MIN;
            double valMax = HEATING_WATER_OUT_MAX;
            double valDef = HEATING_WATER_OUT;
            double val = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
                valMin = envelopes.Min(envelope => envelope.MinY());
                valMax = envelopes.Max(envelope => envelope.MaxY());
            }

            if (val < valMin || val > valMax)
                tbox.value = valDef;

            tbox.minimum_value = valMin;
            tbox.maximum_value = valMax;
        }

        /// <summary>
        /// Builds cooling, heating and recovery descriptions from ke and the defaults, then runs
        /// AirToWater on ke. Unless part loads are skipped, it also fills the part-load tables and
        /// IPLV. Its polynomial loads read air temperatures already present in ke.Results.
        /// </summary>
        private void calcWorkingModes()
        {
            // Fixed at 1.0 and passed to every part-load call.
            double voltFactor = 1.0;

            // Cooling mode
            AirToWater.UnitInfo unitCool = new AirToWater.UnitInfo();
            unitCool.Capacity = ke.GeneralData.Cooling.Capacity;
            unitCool.Power = ke.GeneralData.Cooling.Power;
            unitCool.Current = ke.GeneralData.Cooling.Current;

            unitCool.Air_temperature = COOLING_AIR;
            unitCool.WaterOut_temperature = COOLING_WATER_OUT;
            unitCool.DT = COOLING_WATER_DT;
            unitCool.DT_min = COOLING_WATER_DT_MIN;
            unitCool.DT_max = COOLING_WATER_DT_MAX;

            unitCool.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            unitCool.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            unitCool.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // Coefficients depend on the cooling air temperature currently in ke.Results.
            unitCool.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            unitCool.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            unitCool.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // Heating mode
            AirToWater.UnitInfo unitHeat = new AirToWater.UnitInfo();
            unitHeat.Capacity = ke.GeneralData.Heating.Capacity;
            unitHeat.Power = ke.GeneralData.Heating.Power;
            unitHeat.Current = ke.GeneralData.Heating.Current;

            unitHeat.Air_temperature = HEATING_AIR;
            unitHeat.WaterOut_temperature = HEATING_WATER_OUT;
            unitHeat.DT = HEATING_WATER_DT;
            unitHeat.DT_min = HEATING_WATER_DT_MIN;
            unitHeat.DT_max = HEATING_WATER_DT_MAX;

            // Heating uses the exchanger's second K coefficient; the part-load heating call below
            // uses the same one.
            unitHeat.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            unitHeat.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            unitHeat.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            unitHeat.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            unitHeat.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            unitHeat.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

            // Heat recovery
            AirToWater.UnitInfo unitRec = new AirToWater.UnitInfo();
            // Without recovery, unitRec stays default-constructed and is still passed to
            // AirToWater.
            if (ke.Results.Recovery.ToDo)
            {
                unitRec.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                unitRec.Capacity = ke.GeneralData.Recovery.Capacity;
                unitRec.Power = ke.GeneralData.Recovery.Power;
                unitRec.WaterOut_temperature = RECOVERY_WATER_OUT;
                unitRec.DT = RECOVERY_WATER_DT;
                unitRec.DT_min = RECOVERY_WATER_DT_MIN;
                unitRec.DT_max = RECOVERY_WATER_DT_MAX;
                unitRec.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                unitRec.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                unitRec.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                // Recalculated after the coefficients load: a cooling air of 35 keeps recovery on,
                // while 15 turns it off and triggers the note in GetNotes.
                ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20.0);
            }

            AirToWater _airToWater = new AirToWater(unitCool, null, unitHeat, unitRec, nominalVolt, unitVolt, ke.CalculationRule);
            _airToWater.IsVBlock = true;
            _airToWater.SkipStatusOnErrors = SkipStatusOnErrors;
            _airToWater.Run(ke);
            // TechnicalDocument and GetNotes read this flag, so they reflect the last run.
            DCPXon = _airToWater.IsDCPactive;
            ke.Messages.AddRange(_airToWater.Messages);

            // Returning here also skips IPLV, which keeps whatever value it had before.
            if (CalculationMode == SelectionCalculationMode.SkipPartialLoads) return;

            // Partial loads
            Tuple<string, string> _polySearchKeysCool = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> _polySearchKeysHeat = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            // Each energy analysis needs that mode's Status from the main run and data that
            // CanPartload accepts for the polynomial keys.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), _polySearchKeysCool.Item1, _polySearchKeysCool.Item2, partLoad.OperatingMode.Cooling))
                _airToWater.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, _polySearchKeysCool.Item1, _polySearchKeysCool.Item2, COOLING_WATER_DT, voltFactor, Double.NaN);
            if (ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), _polySearchKeysHeat.Item1, _polySearchKeysHeat.Item2, partLoad.OperatingMode.Heating))
                _airToWater.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, _polySearchKeysHeat.Item1, _polySearchKeysHeat.Item2, HEATING_WATER_DT, voltFactor, partLoad.OperatingMode.Heating);

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with WaterDT 0 takes the full-load water flow before the table is
                // calculated.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), _polySearchKeysCool.Item1, _polySearchKeysCool.Item2,
                                    ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                    COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, voltFactor,
                                    ke.Results.Cooling.Pumps.DeepCopy(), Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, ke.CalculationRule);
                // A 100 % row is overwritten with the full-load results so that it matches the
                // main calculation exactly; EER takes COP().
                if (ke.Results.Cooling.PartLoadData[0].Load == 100.0)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
            {
                // Same handling as cooling, using heating flow, capacity, power and the second K
                // coefficient.
                if (ke.Results.Heating.PartLoadData[0].WaterDT == 0)
                    ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), _polySearchKeysHeat.Item1, _polySearchKeysHeat.Item2,
                                    ke.Results.Heating.PartLoadData, ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power,
                                    HEATING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient2, voltFactor,
                                    ke.Results.Heating.Pumps.DeepCopy(), Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, ke.CalculationRule);
                if (ke.Results.Heating.PartLoadData[0].Load == 100.0)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }

            // IPLV is computed even when cooling Status is false, and it always uses the 50 Hz
            // AHRI rule instead of ke.CalculationRule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), _polySearchKeysCool.Item1, _polySearchKeysCool.Item2,
                                                         ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                                         COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                                         ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Recovery uses the cooling air temperature with Air_Recovery keys, which
        /// PolynomialSearchKeys maps to the bare version. Any other type gets NaN and empty keys.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double _airTemp = double.NaN;
            Tuple<string, string> _polyKeys = Tuple.Create(string.Empty, string.Empty);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    _airTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    _polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.HeatingCapacity:
                case Generic.ePolyType.HeatingAbsorbed:
                    _airTemp = ke.Results.Heating.AirExchanger.DryTemperature;
                    _polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    _airTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    _polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    _airTemp = double.NaN;
                    _polyKeys = Tuple.Create(string.Empty, string.Empty);
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), _polyKeys.Item1, _polyKeys.Item2, unitType,
                                          0, _airTemp, 0);
        }

        private void loadPlumbingData()
        {
            // Reset first so that a unit without plumbing reports no standby pumps after a reload.
            standby_pumps = 0;
            // Get pump data
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            // Pump data
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating gets its own deep copy, so changes to one mode's pumps do not reach the
            // other.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            // Standby pumps
            // Plumbing codes starting with "D" have one standby pump for each duty pump.
            if (unitConfig.GetKey("plumbing").StartsWith("D"))
                standby_pumps = ke.Results.Cooling.Pumps.Count; // Standby pumps number is equal to normal ones

            // Electrical data
            foreach (pumpData pump in ke.Results.Cooling.Pumps)
            {
                // Each duty pump adds its maximum input current to FLA and LRA, but only to values
                // already above zero; a zero stays zero.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // Flags a non-clearable message when the plumbing code loads no pumps.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Envelopes for the configured size, keyed by version combined with fan_group.
            return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            // With heat recovery "D", an envelope tagged "dcp" is merged into the standard one and
            // dropped from the list. If either one is missing, the list is returned as loaded.
            List<Envelope> envelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                Envelope dcpEnvelope = envelopes.Find(env => env.Tag == "dcp");
                Envelope stdEnvelope = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);

                if (stdEnvelope != null & dcpEnvelope != null)
                {
                    stdEnvelope.MergeWith(dcpEnvelope);
                    envelopes.Remove(dcpEnvelope);
                }
            }
            return envelopes;
        }

        /// <summary>
        /// Reads the generic diagram row for this size and bare version, and returns the element at
        /// index type.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        }
    }
}
