/*
 * Models one heat-pump unit: Init binds a configuration engine to a commercial code, and Setup
 * fixes the rated points and input limits that every later step reads. GetUnitData parses the
 * code, loads database values and pump data into ke, and then calls calcWorkingModes.
 * calcWorkingModes builds cooling, heating and recovery ranges from polynomials and envelopes,
 * runs the AirToWater calculation, and in non-Standard mode adds part-load and IPLV results.
 * oldComCode lets repeated calls with the same commercial code skip the database load. Init must
 * run first, and GetUnitData must run before TechnicalDocument or GetNotes, which return null or
 * an empty list while ke is null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using static zentaVio.Generic;
using PageDocument;
using static PageDocument.Document;

namespace Selection.air_to_water
{
    class NRG_2607_HP : _Base
    {
        /// <summary>
        /// The values 0, 1 and 2 index the control list in UpdateOptions, so the caller must supply
        /// the cooling air control first, the cooling water outlet control second and the heating
        /// water outlet control third.
        /// </summary>
        enum enumCoolInputNames { CoolTBS, CoolTWout, HeatTWout }
        // -------------------------------------------------------------------------------
        // Private fields

        private int unitVolt;
        /// <summary>
        /// Both voltages are set to 400 in GetUnitData and passed to AirToWater; unitVolt also
        /// selects the pump list in loadPlumbingData.
        /// </summary>
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Reset in loadPlumbingData and added to the running pump count in TechnicalDocument.
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// An empty value means nothing is cached. GetUnitData clears it on every load failure, so
        /// the next call reloads instead of reusing a half-filled ke.
        /// </summary>
        private string oldComCode = string.Empty;

        // -------------------------------------------------------------------------------
        // Public Methods

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Replace removes every ".UE" occurrence, not only a suffix; the stripped unitCode is
            // the key for all database lookups in this class.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // selType is the mode of record here; in Checking mode the Update methods narrow the
            // input limits to the envelopes.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // While not linked, this class owns the engine and pushes each commercial code into it
            // before reading keys; the linked path leaves the engine's code alone.
            isEngineLinked = false;

            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // Derives the mode back from the engine, using the same mapping as the other Init.
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Each Init calls this, so every re-initialisation also gets a fresh part_load instance.
        /// The defaults set here lie inside their min/max pairs, so an out-of-range input reset by
        /// the Update methods falls back to a valid value.
        /// </summary>
        private void Setup()
        {
            // Rated conditions
            part_load = new partLoad();
            COOLING_AIR_MIN = -20.0;
            COOLING_AIR_MAX = 49.0;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 20;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;
            HEATING_AIR_MIN = -15.0;
            HEATING_AIR_MAX = 42.0;
            HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 60;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 7;

            // Fill unit resource infos
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit. GetEnvelopes, UpdateOptions and PolynomialSearchKeys set an unlinked
            // engine to whatever code they receive, so the code is reapplied here before any key
            // is read.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Restores the cached unit data into the caller's structure while keeping the
                    // pumps already chosen there; any messages left in the cache abort the
                    // calculation before it runs.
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
                // Cache miss. The code is recorded before loading, so each failure return below
                // clears it again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                ke.UnitSize = unitConfig.GetKey("size");
                // A parsing error empties the cache, so a retry with the same code parses again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false; // I'm using the key "size" because doesn't have accessories
                }

                ke.ClearData();

                // Finding "Italy/Export" cost rates for unit cost calculations.
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Set supply voltages
                unitVolt = 400;
                nominalVolt = 400;

                // Unit data loading
                if (!ke.LoadValues(
                    unitConfig.GetKey("version"),                                               // cool
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),   // cool_part
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),    // cool_plumb
                    unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")), // recover
                    unitConfig.GetKey("heat_recovery"),                                             // recover_only
                    unitConfig.GetKey("version"),                                               // heat
                    unitConfig.GetKey("version"),                                               // heat_part
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),   // heat_part
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"), unitConfig.GetKey("plumbing")),   // heat_plumb
                    unitConfig.GetKey("version"))                                               // heat_plumb
                    )
                { oldComCode = string.Empty; return false; }

                // Unit rated setting
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // With the rated constants, the cooling inlet is 7 + 5 = 12, the heating inlet is
                // 45 − 5 = 40 and the heating wet bulb is 7 − 1 = 6.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1.0;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Four air exchangers give "VBlock_2B" plus "00" or "XX" for the plumbing, so
                // plumbing "00" with an empty technical space gives "VBlock_2B00.jpg". Other units
                // get "VBlock_QE" plus "i" when dimension C is a multiple of 1190 (for example
                // 2380) and "e" otherwise; a non-empty technical space adds "_SP".
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                    // La dimensione A non ha nome + interno
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_2B{0}{1}.jpg", unitConfig.IsValue("plumbing", "00") ? "00" : "XX", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // For sizes from 2600 up, diagram "1"/"0" supplies the exchanger coefficients:
                // k[0] feeds the cooling range and k[1] (Kcoefficient2) the heating range in
                // calcWorkingModes. Smaller sizes skip this step, and GetGenericDiagramValue
                // returns 0 for the larger ones.
                if (unitConfig.IsSizeEqualToOrGreaterThan("2600"))
                {
                    double[] k = LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("version")), "1", "0");
                    ke.GeneralData.WaterExchanger.Kcoefficient = k[0];
                    ke.GeneralData.WaterExchanger.Kcoefficient2 = k[1];
                }

                // Plumbing data loading
                loadPlumbingData();
            }

            // Runs on both the hit and the miss path, so a cached unit is still recalculated with
            // the caller's current inputs.
            if (CalculateToo)
                calcWorkingModes();

            unitDS = ke;

            // Only errors make this false; warnings left in Messages still return true.
            return !ke.Messages.HasErrors();
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Guards calls made before Init.
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            // On a parsing error both keys come back empty. loadPolyData passes them on to
            // LoadPolynomial as they are.
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string model = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");
            // The version key is the plain version unless fan_group is "K", in which case it is
            // the version combined with the fan group.
            if (unitConfig.IsValue("fan_group", "K"))
            {
                version = BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
            }
            return Tuple.Create(model, version);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            // ctrls must hold at least three items, ordered as enumCoolInputNames.
            UpdateCoolTBS(ctrls[(int)enumCoolInputNames.CoolTBS]);
            UpdateCoolTWout(ctrls[(int)enumCoolInputNames.CoolTWout]);
            UpdateHeatTWout(ctrls[(int)enumCoolInputNames.HeatTWout]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            // A linked engine is not switched here, so a request for a different code falls back
            // to the base implementation rather than to this unit's envelopes.
            if (unitConfig.CommercialCode != commercialCode)
                return base.GetEnvelopes(commercialCode, mode);
            else
                return loadEnvelopes(mode);
        }

        /// <summary>
        /// Lists configurations whose rated capacities fall within the asked tolerance and whose
        /// envelopes cover the reference outlet temperatures. It returns an empty list when
        /// "air_heatpump" is absent or no database row matches.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> list = new List<Tuple<string, string>>();
            DataTable rows;
            List<string> versions = new List<string>();
            Tuple<int, int> coolRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatRange = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_heatpump")) return list;

            // If no version key is present the array passed to FindUnitRange is empty.
            if (searchedKeys.Contains("version-standard")) versions.Add("°");
            if (searchedKeys.Contains("version-highefficiency")) versions.Add("A");
            if (searchedKeys.Contains("version-lownoise-standard")) versions.Add("L");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) versions.Add("E");
            for (int i = 0; i < versions.Count; i++)
            {
                versions[i] = BuildDbVersion(versions[i]);
            }

            // Asked 100 with a tolerance of 10 gives (90, 110); the int casts truncate, so 95.5 ×
            // 0.9 = 85.95 becomes 85. An asked value of 0 leaves the range at (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) coolRange = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)), (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            if (referenceDS.Results.Heating.Capacity_Asked > 0) heatRange = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)), (int)(referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)));

            rows = FindUnitRange(unitCode, versions.ToArray(), coolRange, heatRange);
            if (rows == null || rows.Rows.Count == 0) return list;

            // Loads current unit's options
            List<string> allOpts = unitConfig.GetChosenOptions();
            bool URecovUsed = false;

            foreach (DataRow dr in rows.Rows)
            {
                allOpts[0] = dr["Size"].ToString();
                allOpts[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();
                foreach (string fan in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Reset for each fan group. After the first application that passes, the rest
                    // are skipped, so each row and fan group adds at most one entry.
                    URecovUsed = false;
                    allOpts[unitConfig.GetKeyIndex("fan_group")] = fan;
                    foreach (string zone in unitConfig.GetKeyOptionList("application"))
                    {
                        if (!URecovUsed)
                        {
                            allOpts[unitConfig.GetKeyIndex("application")] = zone;
                            // Invalid option combinations are dropped before any envelope is
                            // loaded.
                            if (unitConfig.CheckConfiguration(allOpts))
                            {
                                // Building the envelopes
                                List<Envelope> coolEnvs = loadEnvelopes(allOpts[unitConfig.GetKeyIndex("size")], BuildDbVersion(allOpts[unitConfig.GetKeyIndex("application")], allOpts[unitConfig.GetKeyIndex("version")], allOpts[unitConfig.GetKeyIndex("fan_group")]), eCalcWhere.Cooling);
                                List<Envelope> heatEnvs = loadEnvelopes(allOpts[unitConfig.GetKeyIndex("size")], BuildDbVersion(allOpts[unitConfig.GetKeyIndex("application")], allOpts[unitConfig.GetKeyIndex("version")], allOpts[unitConfig.GetKeyIndex("fan_group")]), eCalcWhere.Heating);
                                // The cooling outlet is tested on the X axis of the cooling
                                // envelopes and the heating outlet on the Y axis of the heating
                                // envelopes, the same axes UpdateCoolTWout and UpdateHeatTWout
                                // use.
                                if (coolEnvs.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) && heatEnvs.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                                {
                                    // Adding the unit to the suggested list
                                    list.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", allOpts.ToArray())));
                                    URecovUsed = true;
                                }
                            }
                        }
                    }
                }
            }

            return list;
        }

        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "K") || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E");
        }

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            // fanControl needs fan_group other than "K" and at least one of DCPXon, recovery "D",
            // version "L" or version "E". antiLoop needs DCPXon with none of "K", "D", "L" or "E".
            // DCPXon comes from the last calcWorkingModes run, so the document reflects the last
            // calculation.
            bool fanControl = !unitConfig.IsValue("fan_group", "K") && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E"));
            bool antiLoop = DCPXon && !unitConfig.IsValue("fan_group", "K") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E");
            return GetTechnicalDocument(language, unitConfig, "model", fanControl, antiLoop, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                (unitConfig.IsValue("plumbing", "00")) ? null : "plumbing", ke.Results.Cooling.Pumps.Count + standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> list = new List<baseElement>();
            if (ke == null)
                return list;

            // warningOnly selects the calculation warnings. Otherwise only the pressure-drop alert
            // is checked, which applies to plumbing "00" below size 2600.
            if (warningOnly)
            {
                // W A R N I N G S
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    list.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

                if (DCPXon)
                    list.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));

                // The test is strict: −12 adds the XLA note and −10 does not.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10.0)
                    list.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }
            else
            {
                // W A R N I N G
                if (unitConfig.IsValue("plumbing", "00") && unitConfig.IsSizeLessThan("2600"))
                    list.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "alert_PressureDropsWithoutFilter", language))));
            }

            return list;
        }

        public override double GetGenericDiagramValue(string mainTag, string subTag, eCalcWhere mode = eCalcWhere.Cooling)
        {
            double val = 0.0;
            try
            {
                // Larger sizes already received their coefficients in GetUnitData, so they return
                // 0 here.
                if (unitConfig.IsSizeEqualToOrGreaterThan("2600"))
                    return 0.0;

                // Generic Diagrams
                if (mainTag == "1" && unitConfig.IsValue("plumbing", "00") && unitConfig.IsSizeLessThan("2600"))
                {
                    string version = BuildDbVersion(unitConfig.GetKey("version"));
                    if (mode == eCalcWhere.Cooling)
                    {
                        val = LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), version, mainTag, subTag)[0];
                        return Aldenex.ChillerSelector.Calculator.CalcDPx(ke.Results.Cooling.WaterExchanger.Flow, val);
                    }
                    if (mode == eCalcWhere.Heating)
                    {
                        val = LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), version, mainTag, subTag)[1];
                        return Aldenex.ChillerSelector.Calculator.CalcDPx(ke.Results.Heating.WaterExchanger.Flow, val);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as a diagram row with too few values or ke still null, gives
                // 0.
                val = 0.0;
            }
            return val;
        }

        // -------------------------------------------------------------------------------
        // Private Methods

        private void UpdateCoolTBS(control_item tbox)
        {
            double minval = COOLING_AIR_MIN;
            double maxval = COOLING_AIR_MAX;
            double defaultval = COOLING_AIR;
            // Rounding to five decimals keeps values like 49.0000000001 from being treated as
            // above 49.
            double val = Math.Round(tbox.value, 5);

            // In Selection mode the limits stay −20 to 49. In Checking mode they become the lowest
            // MinY and highest MaxY over all cooling envelopes, and Min and Max throw if the list
            // is empty.
            if (selType == eSelectionType.Checking)
            {
                // Envelope in cooling mode
                List<Envelope> ev = loadEnvelopes(eCalcWhere.Cooling);
                minval = ev.Min((Envelope envelope) => { return envelope.MinY(); });
                maxval = ev.Max((Envelope envelope) => { return envelope.MaxY(); });
            }

            // Test for boundaries
            if (val < minval || val > maxval)
                tbox.value = defaultval;

            // setting new boundaries
            tbox.minimum_value = minval;
            tbox.maximum_value = maxval;
        }

        private void UpdateCoolTWout(control_item tbox)
        {
            double minval = COOLING_WATER_OUT_MIN;
            double maxval = COOLING_WATER_OUT_MAX;
            double defaultval = COOLING_WATER_OUT;
            double val = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                // Envelope in cooling mode
                List<Envelope> ev = loadEnvelopes(eCalcWhere.Cooling);
                // Only the lower limit comes from the envelopes (lowest MinX); the upper limit
                // stays 20.
                minval = ev.Min((Envelope envelope) => { return envelope.MinX(); });
            }

            // Test for boundaries
            if (val < minval || val > maxval)
                tbox.value = defaultval;

            // setting new boundaries
            tbox.minimum_value = minval;
            tbox.maximum_value = maxval;
        }

        private void UpdateHeatTWout(control_item tbox)
        {
            double minval = HEATING_WATER_OUT_MIN;
            double maxval = HEATING_WATER_OUT_MAX;
            double defaultval = HEATING_WATER_OUT;
            double val = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                // Envelope in heating mode
                List<Envelope> ev = loadEnvelopes(eCalcWhere.Heating);
                // The heating outlet uses the Y axis here, unlike the cooling outlet, which uses
                // the X axis.
                minval = ev.Min((Envelope envelope) => { return envelope.MinY(); });
                maxval = ev.Max((Envelope envelope) => { return envelope.MaxY(); });
            }

            // Test for boundaries
            if (val < minval || val > maxval)
                tbox.value = defaultval;

            // setting new boundaries
            tbox.minimum_value = minval;
            tbox.maximum_value = maxval;
        }

        private void calcWorkingModes()
        {
            // Builds the inputs for AirToWater from ke's rated data plus this class's constants,
            // runs it on ke, and merges its messages. In non-Standard mode it then fills part-load
            // rows and IPLV. ke's results must already hold the air temperatures, because
            // loadPolyData evaluates the polynomials at them.
            AirToWater.UnitInfo coolRange = new AirToWater.UnitInfo();
            AirToWater unit;
            AirToWater.UnitInfo heatRange = new AirToWater.UnitInfo();
            AirToWater.UnitInfo recovRange = new AirToWater.UnitInfo();
            // Passed unchanged to both energy analyses and both part-load calculations.
            double ambientT = 1.0;

            #region Range Fill
            // Cooling
            coolRange.Capacity = ke.GeneralData.Cooling.Capacity;
            coolRange.Power = ke.GeneralData.Cooling.Power;
            coolRange.Current = ke.GeneralData.Cooling.Current;
            coolRange.Air_temperature = COOLING_AIR;
            coolRange.WaterOut_temperature = COOLING_WATER_OUT;
            coolRange.DT = COOLING_WATER_DT;
            coolRange.DT_min = COOLING_WATER_DT_MIN;
            coolRange.DT_max = COOLING_WATER_DT_MAX;
            coolRange.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolRange.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolRange.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolRange.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolRange.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            coolRange.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // Heating
            heatRange.Capacity = ke.GeneralData.Heating.Capacity;
            heatRange.Power = ke.GeneralData.Heating.Power;
            heatRange.Current = ke.GeneralData.Heating.Current;
            heatRange.Air_temperature = HEATING_AIR;
            heatRange.WaterOut_temperature = HEATING_WATER_OUT;
            heatRange.DT = HEATING_WATER_DT;
            heatRange.DT_min = HEATING_WATER_DT_MIN;
            heatRange.DT_max = HEATING_WATER_DT_MAX;
            // Heating uses the second exchanger coefficient, which comes from k[1] for sizes from
            // 2600 up.
            heatRange.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heatRange.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heatRange.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            heatRange.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            heatRange.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            heatRange.envelopes = loadEnvelopes(eCalcWhere.Heating);

            if (ke.Results.Recovery.ToDo)
            {
                // Heat Recovery
                recovRange.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                recovRange.Capacity = ke.GeneralData.Recovery.Capacity;
                recovRange.Power = ke.GeneralData.Recovery.Power;
                recovRange.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovRange.DT = RECOVERY_WATER_DT;
                recovRange.DT_min = RECOVERY_WATER_DT_MIN;
                recovRange.DT_max = RECOVERY_WATER_DT_MAX;
                recovRange.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovRange.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovRange.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20.0;
            }
            #endregion

            // Calculation core starts here
            unit = new AirToWater(coolRange, null, heatRange, recovRange, nominalVolt, unitVolt, ke.CalculationRule);
            unit.IsVBlock = true;
            unit.SkipStatusOnErrors = SkipStatusOnErrors;
            unit.Run(ke);
            // Kept for GetNotes and TechnicalDocument.
            DCPXon = unit.IsDCPactive;
            ke.Messages.AddRange(unit.Messages);

            // Stops calculation here if Calc mode is Standard
            if (CalculationMode == SelectionCalculationMode.Standard)
                return;

            // POLYNOMIAL SEARCH KEYS

            Tuple<string, string> searchKeysCool = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> searchKeysHeat = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            #region Part load for Cooling and Heating, IPLV for cooling
            // Energy analysis runs only for a successful main result whose part-load data exists
            // for these search keys.
            if (ke.Results.Cooling.Status &&
                partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), searchKeysCool.Item1, searchKeysCool.Item2, partLoad.OperatingMode.Cooling))
            {
                unit.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, searchKeysCool.Item1, searchKeysCool.Item2,
                    COOLING_WATER_DT, ambientT);
            }
            if (ke.Results.Heating.Status &&
                partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), searchKeysHeat.Item1, searchKeysHeat.Item2, partLoad.OperatingMode.Heating))
            {
                unit.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, searchKeysHeat.Item1, searchKeysHeat.Item2,
                    HEATING_WATER_DT, ambientT);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with WaterDT 0 takes the full-load water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"),
                    searchKeysCool.Item1, searchKeysCool.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                    COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                    ambientT, ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // A first row at 100 % load is overwritten with the main result, so it matches the
                // full-load figures; its EER is taken from COP().
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Mirrors the cooling block with heating capacity, HEATING_WATER_DT and Kcoefficient2.
            if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
            {
                if (ke.Results.Heating.PartLoadData[0].WaterDT == 0)
                    ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;

                part_load.Calculate(unitCode, unitConfig.GetKey("size"),
                    searchKeysHeat.Item1, searchKeysHeat.Item2,
                    ke.Results.Heating.PartLoadData,
                    ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power,
                    HEATING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient2,
                    ambientT, ke.Results.Heating.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Heating, ke.CalculationRule);

                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }

            // ### IPLV ###
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"),
                searchKeysCool.Item1, searchKeysCool.Item2,
                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
            #endregion

            return;
        }

        private double[] loadPolyData(ePolyType unitType)
        {
            double temp;
            Tuple<string, string> keys;
            // Cooling types and partial recovery read the cooling air temperature, while heating
            // types read the heating one. Any other type gets NaN and empty keys.
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    temp = ke.Results.Heating.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    temp = double.NaN;
                    keys = Tuple.Create(string.Empty, string.Empty);
                    break;
            }
            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, temp);
        }

        private void loadPlumbingData()
        {
            // Reset first, so a previous unit's standby count never carries over.
            standby_pumps = 0;
            // "00" means no hydronic kit, so no pumps are loaded and standby_pumps stays at zero.
            if (unitConfig.IsValue("plumbing", "00")) return;
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            // Plumbing codes starting with "D" or "B" count the whole loaded list as standby.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("B"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }
            foreach (pumpData p in ke.Results.Cooling.Pumps)
            {
                // FLA and LRA grow only if already positive; FLA 120 with two 3.5 pumps becomes
                // 127. This runs only on the cache-miss path, so the currents are not added twice.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
            }
            // A kit that loads no pumps adds a non-clearable PumpMissedMatch message.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            return;
        }

        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            // The version key combines application, version and fan group, the same combination
            // GetAvailableUnits builds for each candidate.
            return loadEnvelopes(unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            List<Envelope> list = zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

            // With heat_recovery "D", the first envelope tagged "dcp" is merged into the first
            // standard envelope and then removed, so callers see one combined shape. If either is
            // missing, the list is returned unchanged.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                Envelope dcp = list.Find((Envelope env) => env.Tag == "dcp");
                Envelope envLine = list.Find((Envelope env) => env.Type == Envelope.EnvelopeType.Standard);
                if (envLine != null & dcp != null)
                {
                    envLine.MergeWith(dcp);
                    list.Remove(dcp);
                }
            }
            return list;
        }
    }
}
