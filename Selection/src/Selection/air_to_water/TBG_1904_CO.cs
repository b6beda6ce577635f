/*
 * Selects and rates one air-cooled, cooling-only chiller family. It parses a commercial code
 * through a ConfigEngine, loads the unit's catalogue data, pumps and operating envelopes, and runs
 * the AirToWater calculation with part-load and IPLV analysis on a shared sAWchiller record held
 * in ke. Init must run first: it fixes the reference temperatures and records whether the engine
 * is owned or linked, which decides whether later calls may write its commercial code. GetUnitData
 * reloads catalogue data only when the commercial code changes, then calculates. TechnicalDocument
 * and GetNotes read the record it leaves behind, and the loaded envelopes feed both the
 * calculation and the limits set on the input controls.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using NCalc;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Keeps state between calls: ke and oldComCode cache the last loaded unit, so one instance
    /// serves one selection at a time.
    /// </summary>
    class TBG_1904_CO : _Base
    {
        /// <summary>
        /// Commercial code of the data now held in ke; GetUnitData compares the incoming code
        /// against it to decide whether to reload the catalogue.
        /// </summary>
        string oldComCode = string.Empty;

        /// <summary>
        /// Supply and nominal voltage, both set to 400 on each reload; unitVolt also chooses the
        /// pump list.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        /// <summary>
        /// A Checking selection makes UpdateCoolTBS take its input limits from the envelopes
        /// instead of the fixed defaults.
        /// </summary>
        eSelectionType selType;
        /// <summary>
        /// Number of standby pumps, recomputed by loadPlumbingData and added to the duty count in
        /// TechnicalDocument.
        /// </summary>
        int standby_pumps;

        /// <summary>
        /// Owns its ConfigEngine, so later calls may set its commercial code. The ".UE" suffix is
        /// dropped from unitCode only; the engine is built from the full code.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Checking selections bind the engine to matches, and the other Init recovers the
            // selection type from this same flag.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Uses an engine owned by the caller; isEngineLinked stops every other method from writing
        /// that engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Default;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Both Init overloads end here. The defaults are reference air 35, water out 7 and a rise
        /// of 5, so the reference inlet set in GetUnitData is 7 + 5 = 12.
        /// </summary>
        void Setup()
        {
            // A fresh part-load calculator for each Init, reused by calcWorkingModes for the
            // part-load points and IPLV.
            part_load = new Aldenex.ChillerSelector.partLoad();

            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 43.0;
            COOLING_AIR = 35.0;
            COOLING_WATER_OUT_MIN = 5.0;
            COOLING_WATER_OUT_MAX = 25.0;
            COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.0;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Takes one of two paths. If the commercial code is the same as last time, it copies the
        /// caller's data into ke and keeps the loaded pumps; otherwise it reloads catalogue values,
        /// drawing and pumps. Either way it calculates when CalculateToo is set, refreshes the
        /// working weight and hands ke back through unitDS. Returns false on a parse or load
        /// failure, on messages left after the copy, or when ke holds errors.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Any message left after the copy stops the call before calculating and is
                    // passed back to the caller.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // A new commercial code reloads everything. The code is remembered only once the
                // load completes, so a load that fails below is retried on the next call with
                // this code.
                ke = unitDS;
                oldComCode = string.Empty;

                if (!isEngineLinked)
                {
                    //NON-STANDARD COMMERCIAL_CODE
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // The parse error is checked after GetKey. On that early return ke already points
                // at the caller's record, but oldComCode stays cleared.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    // Il codice non è stato riconosciuto correttamente
                    return false;
                }

                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // Ten lookup keys, mostly the version. When heat_recovery is '°' the fourth key is
                // empty; combined keys go through BuildDbVersion.
                if (!ke.LoadValues(
                            unitConfig.GetKey("version"),
                            unitConfig.GetKey("version"),
                            BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                            unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                            unitConfig.GetKey("heat_recovery"),
                            unitConfig.GetKey("version"),
                            unitConfig.GetKey("version"),
                            unitConfig.GetKey("version"),
                            BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                            unitConfig.GetKey("version")))
                {
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet is outlet plus the design rise: 7 + 5 = 12 with the Setup defaults.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // VBLOCK PICTURE
                string version_suffix = "i";
                // ----------------------------------if "V block" (1230),      (Air (a) or Free Zero (e))
                if (ke.UnitSize == "1230" && (unitConfig.IsValue("version", "A") || unitConfig.IsValue("version", "E")))
                { version_suffix = "e"; }
                // ----------------------------------if "GR block" (1310),      (Air (a) or Free Zero (e))
                if (ke.UnitSize == "1310" && (unitConfig.IsValue("version", "A") || unitConfig.IsValue("version", "E")))
                { version_suffix = "e"; }
                // ----------------------------------if "SV block" (2230),      (Air (a) or Free Zero (e))
                if (ke.UnitSize == "2230" && (unitConfig.IsValue("version", "A") || unitConfig.IsValue("version", "E")))
                { version_suffix = "e"; }

                // Size 1310 with version E and a non-empty technical space gives
                // VBlock_QEe_SP.jpg; any other size or version keeps 'i', for example
                // VBlock_QEi.jpg.
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", version_suffix, ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Runs after LoadValues because it adds pump current to the FLA and LRA values
                // just loaded.
                loadPlumbingData();

                // Optional condensing coil
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    // Zeroing Weight_empty also stops the working-weight update below, which needs
                    // it above zero, so these coil options report no weights and no charges.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                oldComCode = unitDS.CommercialCode;
            }

            // CALCULATE
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // Update unit weight
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                // Water content is truncated to a whole number: empty 1200 and content 35.6 give
                // 1235.
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

                // HEAT RECOVERY HOT SIDE
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    // When heat_recovery is not '°' but the recovery exchanger has no content, the
                    // working weight is zeroed; otherwise a content of 12.4 adds 12.
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        ke.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            // Hands ke back to the caller; after the reload path, unitDS and ke are already the
            // same record.
            unitDS = ke;

            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Gives the model and version keys used for polynomials and part-load data.
        /// calcWorkingModes and loadPolyData pass the engine's current code, which an unlinked
        /// engine simply sets again.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                // DEVE ESSERE PRIMA DI GetUnitData
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    // Il codice non è stato riconosciuto correttamente
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string polyModel = unitConfig.GetKey("model");
            string polyVersion = unitConfig.GetKey("version");

            return Tuple.Create(polyModel, polyVersion);
        }

        /// <summary>
        /// Expects at least two controls: the first is the air temperature box, the second the
        /// water outlet box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0], ctrls[1]);
        }

        // İNFO COMMON -----------------
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // Returns this unit's merged envelopes only when the engine now holds the requested
            // code; a linked engine holding another code falls back to the base lookup.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Lists catalogue units of this family that fit the searched options and the asked
        /// capacity, as pairs of unit code and unit name followed by the option string.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            DataTable unit_table = null;
            List<string> searchForVersions = new List<string>();
            Tuple<int, int> capacity = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_chiller"))
                return result;

            // Get versions
            if (searchedKeys.Contains("version-highefficiency")) { searchForVersions.Add("A"); searchForVersions.Add("U"); }
            if (searchedKeys.Contains("version-lownoise-highefficiency")) { searchForVersions.Add("E"); searchForVersions.Add("N"); }
            if (searchForVersions.Count == 0)
                return result;
            // Each version letter is mapped to its database form before the range search; with no
            // matching search key the method has already returned an empty list.
            for (int i = 0; i < searchForVersions.Count; ++i)
                searchForVersions[i] = BuildDbVersion(searchForVersions[i]);

            // Get capacity
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacity = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                               referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

            // Get compatible units
            unit_table = FindUnitRange(unitCode, searchForVersions.ToArray(), capacity);
            if (unit_table == null || unit_table.Rows.Count == 0)
                return result;

            // Starts from the currently chosen options. Only the size (first slot) and version are
            // overwritten per row, so every candidate keeps the other chosen options, and the same
            // list is reused for every row.
            List<string> keys = unitConfig.GetChosenOptions();

            // ADD all compatible units to the list
            foreach (DataRow row in unit_table.Rows)
            {
                keys[0] = row["Size"].ToString();
                keys[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();
                if (unitConfig.CheckConfiguration(keys))
                {
                    result.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", keys.ToArray())));
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null until GetUnitData has set ke. The pump count is duty plus standby, and
        /// plumbing '00' passes no plumbing section.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            return GetTechnicalDocument(
                        language,
                        unitConfig,
                        "model",
                        false,
                        false,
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
        /// Adds notes only when warningOnly is set, and needs at least one cooling envelope in the
        /// results. A first envelope with rules adds the operating-field alert plus the
        /// high-temperature note above 14 outlet or the low one otherwise; for example, an outlet
        /// of 7 gives the low note.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> result = new List<baseElement>();
            if (ke == null)
                return result;

            if (warningOnly)
            {
                if (!string.IsNullOrEmpty(ke.Results.Cooling.Envelopes[0].Rules))
                {
                    result.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    if (ke.Results.Cooling.WaterExchanger.OutletTemperature > 14)
                        result.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
                    else
                        result.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
                }
                // Air below zero adds an accessory note naming XLATB.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < 0)
                {
                    result.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLATB")));
                }
            }

            return result;
        }
        //------------------------------
        void UpdateCoolTBS(control_item tbox, control_item wout_tbox)
        {
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double value = COOLING_AIR;
            double min_water = COOLING_WATER_OUT_MIN;
            double max_water = COOLING_WATER_OUT_MAX;

            //If this is checking selection then get min and max from envelopes
            if (selType == eSelectionType.Checking)
            {
                List<Envelope> allEnvelopes = loadEnvelopes(eCalcWhere.Cooling);

                min = allEnvelopes.Min(envelope => envelope.MinY());
                max = allEnvelopes.Max(envelope => envelope.MaxY());
                min_water = allEnvelopes.Min(envelope => envelope.MinX());
                max_water = allEnvelopes.Max(envelope => envelope.MaxX());
            }

            // Air temperature
            double round_value = Math.Round(tbox.value, 5);
            if (round_value < min || round_value > max)
            {
                tbox.value = value;
            }
            tbox.minimum_value = min;
            tbox.maximum_value = max;

            // Water outlet temperature
            round_value = Math.Round(wout_tbox.value, 5);
            if (round_value < min_water)
            {
                wout_tbox.value = min_water;
            }
            if (round_value > max_water)
            {
                wout_tbox.value = max_water;
            }
            wout_tbox.minimum_value = min_water;
            wout_tbox.maximum_value = max_water;
        }

        /// <summary>
        /// Fills the cooling inputs and the optional recovery inputs and runs AirToWater on ke.
        /// Unless only selection is asked, it then adds the energy analysis, part-load points and
        /// IPLV. Needs the catalogue data loaded by GetUnitData.
        /// </summary>
        void calcWorkingModes()
        {
            AirToWater.UnitInfo cooling_info = new AirToWater.UnitInfo();
            AirToWater aw;

            AirToWater.UnitInfo recovery_info = new AirToWater.UnitInfo();

            // COOLING ---------------------------------------
            cooling_info.WaterOut_temperature = COOLING_WATER_OUT;
            cooling_info.DT = COOLING_WATER_DT;
            cooling_info.DT_min = COOLING_WATER_DT_MIN;
            cooling_info.DT_max = COOLING_WATER_DT_MAX;
            cooling_info.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling_info.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling_info.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            cooling_info.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling_info.Power = ke.GeneralData.Cooling.Power;
            cooling_info.Current = ke.GeneralData.Cooling.Current;
            cooling_info.Air_temperature = COOLING_AIR;
            // Polynomials are chosen by model and version and evaluated at the current air dry
            // temperature; envelopes are filtered by the outlet temperature already in ke's
            // results.
            cooling_info.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling_info.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cooling_info.envelopes = loadEnvelopes(eCalcWhere.Cooling, ke.Results.Cooling.WaterExchanger.OutletTemperature);

            // PARTIAL RECOVERY ------------------------------
            if (ke.Results.Recovery.ToDo)
            {
                recovery_info.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;

                recovery_info.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery_info.Power = ke.GeneralData.Recovery.Power;
                // These recovery values are not set in Setup.
                recovery_info.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery_info.DT = RECOVERY_WATER_DT;
                recovery_info.DT_min = RECOVERY_WATER_DT_MIN;
                recovery_info.DT_max = RECOVERY_WATER_DT_MAX;
                recovery_info.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery_info.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery_info.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // INITIALIZE
            aw = new AirToWater(cooling_info, null, null, recovery_info, nominalVolt, unitVolt, ke.CalculationRule)
            {
                IsVBlock = true,
                SkipStatusOnErrors = SkipStatusOnErrors
            };

            // CALCULATE -------------------------------------
            aw.Run(ke);
            DCPXon = aw.IsDCPactive;

            ke.Messages.AddRange(aw.Messages);

            // SelectionOnly stops here, after the messages are copied, so no part-load data or
            // IPLV are produced.
            if (CalculationMode == SelectionCalculationMode.SelectionOnly)
            { return; }

            Tuple<string, string> KEYS = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // The energy analysis needs a successful cooling result and part-load support for
            // these keys.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), KEYS.Item1, KEYS.Item2, partLoad.OperatingMode.Cooling))
            {
                aw.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, KEYS.Item1, KEYS.Item2, COOLING_WATER_DT);
            }
            
            if(ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first point with no water rise takes the full-load flow from the main result.
                if(ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                { // Full load
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                // Calculates the part-load points from the reference capacity, power, design rise
                // and a copy of the pump list.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), KEYS.Item1, KEYS.Item2, ke.Results.Cooling.PartLoadData, 
                                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1.0, 
                                    ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);
                
                // A first point at 100 % load is overwritten with the full calculation, with EER
                // taken from COP().
                if(ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // IPLV is computed whenever the SelectionOnly return is passed, even if the cooling
            // status failed.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), KEYS.Item1, KEYS.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                                                COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 
                                                                ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Only the two cooling types and partial recovery capacity pass the air dry temperature;
        /// any other type passes NaN.
        /// </summary>
        double[] loadPolyData(ePolyType unitType)
        {
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0,
                                    unitType == ePolyType.CoolingCapacity || unitType == ePolyType.CoolingAbsorbed || unitType == ePolyType.PartialRecoveryCapacity ? ke.Results.Cooling.AirExchanger.DryTemperature : double.NaN);
        }

        /// <summary>
        /// Resets the standby count. For any plumbing but '00' it loads pumps by model, plumbing
        /// and unitVolt; with '00' no pumps are loaded and no mismatch message is raised.
        /// </summary>
        void loadPlumbingData()
        {
            // Pumps
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

            // STANDBY PUMP?
            // Plumbing codes starting with D or J carry one standby pump for each duty pump, so
            // the standby count equals the loaded list. TechnicalDocument adds it to the duty
            // count.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("J"))
            { // standby D or J
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            // ADD PUMPS CURRENT TO THE UNIT CURRENT
            foreach (Aldenex.ChillerSelector.pumpData pump in ke.Results.Cooling.Pumps)
            {
                // Pump current is added only to values already above zero: FLA 210 with two pumps
                // of 6.5 becomes 223, while an FLA of 0 stays 0.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }

            if (!ke.Results.hasPumps())
            {
                // Plumbing was asked for but no pumps were found, so a non-clearable
                // PumpMissedMatch is recorded.
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Without a temperature, builds one envelope for each tag in the order highNoise,
        /// lowNoise, xla, each the first of its tag merged with the second; further and untagged
        /// envelopes are dropped. With a temperature, keeps envelopes without rules and those whose
        /// NCalc rule holds with two set to that temperature.
        /// </summary>
        List<Envelope> loadEnvelopes(eCalcWhere operationMode, double waterOutletTemperature = double.NaN)
        {
            List<Envelope> notFiltered = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), operationMode);
            List<Envelope> newList = new List<Envelope>();

            if (double.IsNaN(waterOutletTemperature))
            {
                Envelope[] lowTemps, highTemps;

                lowTemps = notFiltered.Where(env => env.Tag == "highNoise").ToArray();
                if (lowTemps.Length > 1)
                {
                    // MergeWith changes the loaded envelope itself; only a deep copy goes into the
                    // list.
                    lowTemps[0].MergeWith(lowTemps[1]);
                }
                if (lowTemps.Length > 0)
                {
                    newList.Add(lowTemps[0].DeepCopy());
                }

                lowTemps = notFiltered.Where(env => env.Tag == "lowNoise").ToArray();
                if (lowTemps.Length > 1)
                {
                    lowTemps[0].MergeWith(lowTemps[1]);
                }
                if (lowTemps.Length > 0)
                {
                    newList.Add(lowTemps[0].DeepCopy());
                }

                highTemps = notFiltered.Where(env => env.Tag == "xla").ToArray();
                if (highTemps.Length > 1)
                {
                    highTemps[0].MergeWith(highTemps[1]);
                }
                if (highTemps.Length > 0)
                {
                    newList.Add(highTemps[0].DeepCopy());
                }

                return newList;
            }
            else
            {
                foreach (Envelope current in notFiltered)
                {
                    if (string.IsNullOrEmpty(current.Rules))
                    {
                        newList.Add(current);
                    }
                    else
                    {
                        // A rule such as two > 14 keeps the envelope at outlet 18 and drops it at
                        // 7. The result is cast to bool, so every rule must evaluate to a boolean.
                        Expression expr = new Expression(current.Rules);
                        expr.Parameters["two"] = waterOutletTemperature;
                        if ((bool)expr.Evaluate())
                        {
                            newList.Add(current);
                        }
                    }
                }
                return newList;
            }
        }
        //------------------------------
    }
}
