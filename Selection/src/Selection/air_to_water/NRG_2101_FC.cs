/*
 * Configures and calculates one air-cooled free-cooling chiller family for the selection tool, on
 * top of _Base. Init binds a configuration engine, and Setup fixes the default and limit
 * temperatures. GetUnitData parses the commercial code and loads database values, reference
 * conditions and pumps into the data set held in ke; calcWorkingModes then runs cooling, free
 * cooling and optional recovery, followed by energy analysis, part load and IPLV unless the mode
 * is static. Methods that take a commercial code push it into the engine first unless the engine
 * is linked from outside, and envelopes, polynomial keys and option limits are read from the
 * engine's current keys.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.air_to_water
{
    class NRG_2101_FC : _Base
    {
        /// <summary>
        /// Both voltages are set to 400 on every full load in GetUnitData and then feed the pump
        /// lookup and AirToWater.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private Generic.eSelectionType selType;
        /// <summary>
        /// Standby pumps added only to the technical document's pump total; loadPlumbingData
        /// recomputes the count on every full load.
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// Commercial code of the last data set fully loaded into ke; a match in GetUnitData skips
        /// parsing and database loading, and a failed load resets it to empty so the same code is
        /// loaded again.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Creates an engine of its own, so the unit is not engine-linked and later calls set the
        /// commercial code on it themselves; in Checking mode the engine binds to matches.
        /// </summary>
        override public void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // unitCode, used for every database lookup here, drops any .UE part while the engine
            // still receives the full unit code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Reuses an engine owned elsewhere: the selection type is inferred from its BindToMatches
        /// flag, and isEngineLinked stops this class from overwriting the engine's commercial code.
        /// </summary>
        override public void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // A new part_load object is created on every Init, so no part-load state carries over
            // from a previous unit.
            part_load = new partLoad();
            // COOLING MODE - STANDARD CONDITIONS
            COOLING_AIR_MIN = -10d;
            COOLING_AIR_MAX = 48d;
            COOLING_AIR = 35d;
            COOLING_WATER_OUT_MIN = -10d;
            COOLING_WATER_OUT_MAX = 20d;
            COOLING_WATER_OUT = 7d;
            COOLING_WATER_DT_MIN = 3.0d;
            COOLING_WATER_DT_MAX = 10.0d;
            COOLING_WATER_DT = 5.0d;
            // FREE COOLING MODE - EXTENDED CONDITIONS
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_WATER_IN = 12d;
            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2d;
            FREECOOLING_AIR = 2d;
            // ATTRIBUTES
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;
        }

        /// <summary>
        /// Returns true when the data set ends with no error messages. A repeated code skips engine
        /// parsing and database loading; a new code makes ke the caller's object and reloads it.
        /// With CalculateToo false, only the static data and pumps are loaded and no calculation
        /// runs.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            #region FAST GET WITH NO RECALCULATION
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Messages on ke after the copy are handed to the caller's data set and stop
                    // the call before any calculation.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            #endregion
            #region LOAD INFOS FROM ENGINE OR FROM GIVEN COMMERCIAL CODE
            else
            {
                // From here ke and unitDS are the same object, so everything loaded below is
                // visible to the caller even on an early false return.
                ke = unitDS;
                // The code is stored before loading finishes and cleared again if parsing or
                // loading fails, so the next call with the same code loads again.
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;
                // Reading the size key surfaces a parsing failure in the engine's Message; a bad
                // code resets oldComCode and returns before ClearData runs.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { oldComCode = string.Empty; return false; }

                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                // Both voltages are set before loadPlumbingData, which selects pumps for unitVolt.
                unitVolt = 400;
                nominalVolt = 400;
                // Each argument is a version string built from configuration keys; the
                // heat-recovery slot gets an empty string when that key is '°'. A failed load
                // resets oldComCode, so the same code is retried on the next call.
                if (!ke.LoadValues(
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")), 
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version")))
                { oldComCode = string.Empty; return false; }

                // Parametri di selezione
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Cooling reference inlet is outlet plus DT: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // Free-cooling references come straight from Setup: air 2, air maximum 28, water
                // inlet 12.
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;
                // Size 0352 in versions U or N and every size from 0502 up get the inline-fan
                // drawing, and other sizes get the recessed one; _SP is appended when the
                // technical space is not empty.
                if ((unitConfig.IsSizeEqualTo("0352") && (unitConfig.IsValue("version", "U") || unitConfig.IsValue("version", "N"))) || unitConfig.IsSizeEqualToOrGreaterThan("0502"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Pumps are loaded after the database values, so their currents add onto the FLA
                // and LRA just loaded.
                loadPlumbingData();
            }
            #endregion
            
            if (CalculateToo)
            {
                // Units with heat_recovery D need a recovery inlet of at least 35: 30 adds a
                // message to unitDS and returns false without calculating, while 35 passes and
                // adds a check note to the recovery messages.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }
                    ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }
                calcWorkingModes();
            }

            // Reassigning the ref parameter makes the caller's variable refer to ke, also on the
            // fast path.
            unitDS = ke;
            return (ke.Messages.HasErrors() == false);
        }

        /// <summary>
        /// The application is fixed to F whatever the mode, and only the version key varies. Empty
        /// strings come back before Init or on a parse error. When not linked, this also sets the
        /// engine's commercial code, so a different code switches the configuration seen by later
        /// calls.
        /// </summary>
        override public Tuple<string,string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return new Tuple<string, string>(string.Empty, string.Empty);
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return new Tuple<string, string>(string.Empty, string.Empty);
            }
            string application = "F";
            string version = unitConfig.GetKey("version");
            return new Tuple<string, string>(application, version);
        }

        /// <summary>
        /// ctrls needs at least two items: index 0 is the cooling air-temperature box and index 1
        /// the chilled-water outlet box.
        /// </summary>
        override public void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        override public List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            // A linked engine keeps its own code, so the equality test below sends any other code
            // to the base implementation; parameters is not used on either path.
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // Retrieving this way as they doesn't depend on Condenser, Pumps and Config... over-spec cross-dependencies!!
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else // In the unlucky case
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns pairs of unit code and full commercial code, empty unless searchedKeys holds
        /// air_freecooling and at least one efficiency version. For each database hit and each
        /// fan_group option, the first application option that forms a valid configuration whose
        /// cooling envelope covers the reference outlet water temperature is added, so each hit
        /// gives at most one entry per fan_group.
        /// </summary>
        override public List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> found = new List<Tuple<string, string>>();
            // * SEARCH DATABASE FOR COMPATIBLE DEVICES
            //      + Closest cooling capacity
            DataTable HitTable;
            // /> If there's some keys, it's like comcode: search some units
            List<string> applications = new List<string>();
            List<string> versions = new List<string>();
            List<string> volumes = new List<string>();
            Tuple<int, int> CoolRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> FCrange = new Tuple<int, int>(0, 0);
            if (!searchedKeys.Contains("air_freecooling"))
                return found;
            applications.Add("F");
            applications.Add("P");

            if (searchedKeys.Contains("version-highefficiency"))
                versions.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                versions.Add("E");
            if (versions.Count() == 0)
                return found;

            for (int i = 0; i < applications.Count(); i++) for (int j = 0; j < volumes.Count(); j++) versions.Add(Generic.BuildDbVersion(applications[i], volumes[j]));

            // Capacity window from the asked value and its percent tolerance, truncated to int:
            // 100 at 10% gives (90, 110); a request of zero or less leaves (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                CoolRange = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)), (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100d)));
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
                FCrange = new Tuple<int, int>((int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100d)), (int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100d)));
            HitTable = Generic.FindUnitRange(unitCode, versions.ToArray(), CoolRange, null, FCrange);
            if (HitTable == null || HitTable.Rows.Count == 0)
                return found;

            // /> Find them in machine range, going top
            List<string> codeItems = unitConfig.GetChosenOptions();
            bool found_ = false;
            // codeItems is the engine's current option list, overwritten in place for each
            // candidate; the hit's Version column holds model and version separated by a space,
            // and slot 0 receives the size.
            foreach (DataRow hitRow in HitTable.Rows)
            {
                var hitVersion = hitRow["Version"].ToString().Split(' ');
                codeItems[0] = hitRow["Size"].ToString();
                codeItems[unitConfig.GetKeyIndex("model")] = hitVersion[0];
                codeItems[unitConfig.GetKeyIndex("version")] = hitVersion[1];

                foreach (var volume in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Resetting per fan_group lets every fan option get its own first matching
                    // application.
                    found_ = false;
                    codeItems[unitConfig.GetKeyIndex("fan_group")] = volume;

                    foreach (var application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (found_ == false)
                        {
                            codeItems[unitConfig.GetKeyIndex("application")] = application;
                            // The envelope is loaded for the candidate's own size and version
                            // string, not the engine's current keys, and its X range is tested
                            // against the reference outlet temperature.
                            if (unitConfig.CheckConfiguration(codeItems) && loadEnvelopes(codeItems[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(codeItems[unitConfig.GetKeyIndex("application")], codeItems[unitConfig.GetKeyIndex("version")], codeItems[unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                // The name is UnitName followed by all option codes joined with no
                                // separator.
                                found.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", codeItems.ToArray())));
                                found_ = true;
                            }
                        }
                    }
                }
            }

            return found;
        }

        public override bool hasFanSpeedControl()
        {
            // True when any of fan_group J, heat_recovery D or version E is set.
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E");
        }

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until a data set is loaded; DCPXon comes from the last calcWorkingModes
            // run, so the flags below follow the latest calculation.
            if (ke == null || unitConfig == null) return null;

            // SPECIAL CASES
            bool fan_speed_control = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E"));
            // fan_speed_control above is false with fan_group J and otherwise true for DCPXon, D
            // or E; dcp_xon needs DCPXon with none of J, D or E. With DCPXon and none of those
            // options, both flags are true; with J, both are false.
            bool dcp_xon = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "E"));

            // The pump count includes the standby pumps from loadPlumbingData, and the plumbing
            // key name is passed only when plumbing is not 00.
            return Generic.GetTechnicalDocument(language, unitConfig,
                "model",
                fan_speed_control, dcp_xon, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.FreeCooling.Capacity, ke.Results.FreeCooling.AirExchanger.DryTemperature, ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count + standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }

        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> notes = new List<Document.baseElement>();
            // Only warnings are produced, so with warningOnly false the list comes back empty.
            if (ke == null) return notes;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    notes.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                // Cooling air below -10, the lower limit set in Setup, adds the note naming the
                // XLA accessory.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    notes.Add(new Document.FormattedText(String.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
             }
            return notes;
        }

        #region PRIVATE
        /// <summary>
        /// Selection uses the fixed range -10 to 48; Checking replaces it with the Y span over all
        /// cooling envelopes. A value outside the range is reset to 35, and in Checking that
        /// default is not moved into the envelope span.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double def = COOLING_AIR;
            // Rounding to five decimals makes 48.0000001 compare as 48, which stays within a
            // maximum of 48.
            double value = Math.Round(tbox.value, 5);
            
            if (selType == Generic.eSelectionType.Checking)
            {
                var curves = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = curves.Min((envelope) => { return envelope.MinY(); });
                max = curves.Max((envelope) => { return envelope.MaxY(); });
            }

            if (value < min | value > max)
                tbox.value = def;
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Works like UpdateCoolTBS on the envelopes' X axis. In Checking, the default 7 is lowered
        /// to a smaller envelope maximum, so a maximum of 5 resets an out-of-range value to 5; the
        /// default is not raised to a higher minimum.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double def = COOLING_WATER_OUT;
            double value = Math.Round(tbox.value, 5);
            
            if (selType == Generic.eSelectionType.Checking)
            {
                var curves = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = curves.Min((envelope) => { return envelope.MinX(); });
                max = curves.Max((envelope) => { return envelope.MaxX(); });
                if (def > max)
                    def = max;
            }

            if (value < min | value > max)
                tbox.value = def;
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Needs GetUnitData to have loaded ke, since polynomials and envelopes read its results.
        /// After AirToWater runs on ke, the energy analysis, part-load rows and IPLV are computed
        /// only outside static mode.
        /// </summary>
        private void calcWorkingModes()
        {
            #region Build UNITINFO
            var cooling = new AirToWater.UnitInfo();
            var freecooling = new AirToWater.UnitInfo();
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
            cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            freecooling.Capacity = ke.GeneralData.FreeCooling.Capacity;
            freecooling.Power = ke.GeneralData.FreeCooling.Power;
            freecooling.Air_temperature = FREECOOLING_AIR;
            // Free cooling passes the water inlet reference, 12, in the outlet-temperature slot.
            freecooling.WaterOut_temperature = FREECOOLING_WATER_IN;
            freecooling.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            freecooling.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_AirMode);
            freecooling.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);

            if (ke.Results.Recovery.ToDo)
            {
                recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20d;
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
            #endregion

            // No heating info is passed in the third argument, and both voltages are the 400 set
            // in GetUnitData.
            AirToWater AWS = new AirToWater(cooling, freecooling, null, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            AWS.SkipStatusOnErrors = SkipStatusOnErrors;
            AWS.Run(ke);
            // Kept for TechnicalDocument, which derives its fan and dcp flags from it.
            DCPXon = AWS.IsDCPactive;

            // Copy results to Zentavio DataSet
            ke.Messages.AddRange(AWS.Messages);

            #region ENERGY ANALYSIS + PARTLOAD
            if (CalculationMode == SelectionCalculationMode.Static)
                return;


            // Keys are taken for cooling mode, giving application F and the engine's version.
            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var application = keys.Item1;
            var version = keys.Item2;

            #region energy analysis
            // freecoolingOn stays 1 and is passed to every analysis below.
            double freecoolingOn = 1d;
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), application, version, partLoad.OperatingMode.Cooling))
                AWS.Calculate_Cooling_EnergyAnalysis(ref ke,
                    unitCode, application, version,
                    COOLING_WATER_DT,
                    freecoolingOn,
                    ke.Results.Cooling.WaterExchanger.InletTemperature);

            if (ke.Results.FreeCooling.Status)
                AWS.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, application, version, COOLING_WATER_DT, freecoolingOn, freecooling, cooling, nominalVolt, unitVolt);
            #endregion

            #region PARTLOAD
            // A first row with no water DT takes the full-load flow before the calculation.
            // Afterwards, a first row at 100% is overwritten with the main cooling capacity, power
            // and COP, so it matches the full-load result.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), application, version,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, freecoolingOn,
                    ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }
            #endregion

            #region IPLV
            // IPLV runs on every non-static pass, even when cooling failed, using the AHRI 50 Hz
            // rule and a deep copy of the pumps so ke's pump list stays untouched.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), application, version,
                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(), Generic.AHRI_RULE_FOR_50HZ);
            #endregion

            #endregion
        }

        /// <summary>
        /// The reference temperature depends on the type: the cooling air dry temperature for both
        /// cooling types and for partial recovery, 0 for free-cooling air mode, and NaN for any
        /// other type. Keys always come from cooling mode.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var refTemp = unitType == Generic.ePolyType.CoolingCapacity | unitType == Generic.ePolyType.CoolingAbsorbed ? ke.Results.Cooling.AirExchanger.DryTemperature :
                unitType == Generic.ePolyType.FreeCoolingCapacity_AirMode ? 0.0d :
                unitType == Generic.ePolyType.PartialRecoveryCapacity ? ke.Results.Cooling.AirExchanger.DryTemperature :
                double.NaN;
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, refTemp);
        }

        private void loadPlumbingData()
        {
            // With plumbing 00 the method returns after zeroing standby_pumps, so pump lists,
            // current additions and the missing-pump message are all skipped.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            // Pumps are looked up for application F at unitVolt, and free cooling gets a deep copy
            // so the two lists change independently.
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), "F", null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>();
            // Codes starting with D or B get one standby pump when the digits after the letter
            // form an even number: D2 gives 1, B1 gives 0, and digits that fail to parse give 0.
            if ((unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("B")))
            {
                int n = 0;
                if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out n))
                    standby_pumps = (n % 2 == 0) ? 1 : 0;
            }
            // Each pump's maximum current is added to FLA and LRA only when they are already above
            // zero, so a zero value stays zero.
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // ELECTRICS
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // A plumbing option with no matching pumps adds a message flagged as not clearable.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false});
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Uses the engine's current size and the version string built from its application,
            // version and fan_group keys.
            return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            // The cooling envelopes are loaded first in every mode. FreeCooling replaces them with
            // one envelope built here, and heat_recovery D merges the dcp-tagged envelope into the
            // standard one.
            var envelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling, Generic.eCalcWhere.None);
            Envelope env, freecoolingEnv;

            if (operationMode == Generic.eCalcWhere.FreeCooling)
            {
                freecoolingEnv = new Envelope();
                // Points are (water inlet, air): (-7, -20), (-7, -9), (30, 28), (30, -20), so the
                // upper edge caps the air at the water inlet minus 2.
                freecoolingEnv.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                freecoolingEnv.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2.0d));
                freecoolingEnv.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                freecoolingEnv.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                freecoolingEnv.LocalizationTag = "std";
                freecoolingEnv.Type = Envelope.EnvelopeType.Standard;
                // The split point comes from the standard cooling envelope, which must be present:
                // applications Y and Z split at its maximum X plus 10 with argument 0, and others
                // at its minimum X plus 3 with argument 1, so a minimum X of -10 splits at -7.
                if (unitConfig != null)
                    if(unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        freecoolingEnv.SplitFromXvalue(envelopes.Find((Envelope e) => { return e.Type == Envelope.EnvelopeType.Standard; }).MaxX() + COOLING_WATER_DT_MAX, 0);
                    else
                        freecoolingEnv.SplitFromXvalue(envelopes.Find((Envelope e) => { return e.Type == Envelope.EnvelopeType.Standard; }).MinX() + COOLING_WATER_DT_MIN, 1);

                // The cooling envelopes are discarded, so free cooling returns only this one.
                envelopes.Clear();
                envelopes.Add(freecoolingEnv, Generic.eCalcWhere.FreeCooling);
            }
            else if (unitConfig.IsValue("heat_recovery", "D"))
            {
                env = envelopes.Find((Envelope env_) => { return env_.Tag == "dcp"; });
                freecoolingEnv = envelopes.Find((Envelope env_) => { return env_.Type == Envelope.EnvelopeType.Standard; });
                // The merge runs only when both a dcp-tagged and a standard envelope exist; the
                // dcp one is then removed so its data is not returned twice.
                if (freecoolingEnv != null && env != null)
                {
                    freecoolingEnv.MergeWith(env);
                    envelopes.Remove(env);
                }
            }

            return envelopes;
        }

        #endregion
    }
}
