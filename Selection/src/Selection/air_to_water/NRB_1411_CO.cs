/*
 * Loads, calculates and documents an air-condensed, cooling-only air-to-water chiller from a
 * configurator commercial code. Init binds a ConfigEngine and Setup fixes the default operating
 * limits. GetUnitData loads unit data into ke only when the commercial code changes, using
 * oldComCode as the cache key, then calcWorkingModes builds AirToWater inputs from polynomials and
 * envelopes and runs the full-load, part-load and IPLV calculations. The remaining overrides read
 * the same unitConfig and ke. When the engine is not linked, each of them first pushes its
 * commercial code into the engine, so the last caller's code wins. Init must run before any other
 * member.
 */
using PageDocument;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;

using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using sAWchiller = Aldenex.ChillerSelector.Calculator.sAWchiller;
using static PageDocument.Document;

namespace Selection.air_to_water
{
    /// <summary>
    /// Unit handler whose recovery variants are keyed by "heat_recovery": "D" reads only a
    /// partial-recovery capacity polynomial, "T" narrows the air and recovery water ranges, and
    /// other values read total-recovery capacity, power and heating envelopes.
    /// </summary>
    class NRB_1411_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data is currently held in ke. Empty means nothing is cached, so
        /// the next GetUnitData call reloads from scratch.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set to 400 whenever a new code is loaded, and passed to the pump lookup and to
        /// AirToWater. Stays 0 until the first successful load.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking selections narrow the air and water-out option ranges to the loaded cooling
        /// envelopes; Generic selections keep the fixed defaults.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Pumps counted on top of the running pumps in the technical document. loadPlumbingData
        /// recomputes it on every new code.
        /// </summary>
        private int standby_pumps;

        /// <summary>
        /// Strips ".UE" from the unit code (for example "X.UE" becomes "X") and creates a private
        /// engine. Because isEngineLinked is false, later calls overwrite that engine's
        /// CommercialCode with the code they receive.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".UE","");
            this.selType = sel_type;
            this.unitConfig = new ConfigEngine(unit_code);
            // Only checking selections bind the engine to matches. The other Init overload reads
            // this flag back to recover the selection type.
            this.unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;
            this.Setup();
        }

        /// <summary>
        /// Shares an external engine. The selection type is derived from BindToMatches, mirroring
        /// the first overload. Because the engine is linked, no method here overwrites its
        /// CommercialCode.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            this.selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Generic;
            this.unitConfig = engine;
            this.isEngineLinked = true;
            this.Setup();
        }

        private void Setup()
        {
            // A fresh partLoad on every Init, so re-initialising discards any previous part-load
            // state.
            this.part_load = new partLoad();

            //set both for generic or checking
            this.COOLING_AIR_MIN = -20;;
            this.COOLING_AIR_MAX = 50;
            this.COOLING_AIR = 35;
            this.COOLING_WATER_OUT_MIN = -10;
            this.COOLING_WATER_OUT_MAX = 18;
            this.COOLING_WATER_OUT = 7;
            this.COOLING_WATER_DT_MIN = 3;
            this.COOLING_WATER_DT_MAX = 10;
            this.COOLING_WATER_DT = 5;

            // Recovery water-out limits. UpdateRecTwRange lowers the maximum to 55 for
            // heat_recovery "T".
            this.RECOVERY_WATER_OUT_MIN = 35;
            this.RECOVERY_WATER_OUT_MAX = 65;
            this.RECOVERY_WATER_OUT = 45;
            this.RECOVERY_WATER_DT_MIN = 3;
            this.RECOVERY_WATER_DT_MAX = 15;
            this.RECOVERY_WATER_DT = 5;
            this.UnitInfo.Family = UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Two paths share the calculation tail. For the same code as last time, cached data in ke
        /// is reused without reloading. For a new code, ke is rebuilt from the database. Either
        /// way, unitDS ends up replaced by ke unless an early false is returned.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: the code matches what is already loaded in ke.
            if (this.oldComCode == unitDS.CommercialCode)
            {
                // Re-pushes the code because PolynomialSearchKeys, GetEnvelopes and UpdateOptions
                // can leave a different code in an unlinked engine.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes unitDS from the cached ke while keeping its pump selection. Any
                    // messages in ke abort with false and are handed to unitDS.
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
                // The code is recorded before loading, so every failure below must reset
                // oldComCode to force a retry on the next call.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked) this.unitConfig.CommercialCode = ke.CommercialCode;
                this.ke.UnitSize = this.unitConfig.GetKey("size");
                // Nothing is loaded for a code that fails to parse; oldComCode is reset, so the
                // next call with the same code tries to load again.
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }
                
                // Clears whatever unitDS carried before filling it from the database.
                ke.ClearData();

                // *** LOAD ALL INPUT
                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;
                // Both voltages are fixed for this unit; they feed the pump current lookup and the
                // calculation.
                this.unitVolt = 400;
                this.nominalVolt = 400;

                // Each argument is a database version built from "version", optionally combined
                // with fan_group, plumbing or heat_recovery. When heat_recovery is "°", no
                // recovery version is built. A load failure clears the cache key and returns
                // false.
                if (!ke.LoadValues(this.unitConfig.GetKey("version"),
                    BuildDbVersion(this.unitConfig.GetKey("version"),this.unitConfig.GetKey("fan_group")),
                    BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing")),
                    this.unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("version")),
                    this.unitConfig.GetKey("heat_recovery"),
                    this.unitConfig.GetKey("version"),
                    this.unitConfig.GetKey("version"),
                    this.unitConfig.GetKey("version"),
                    BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing")),
                    this.unitConfig.GetKey("version")
                ))
                { oldComCode = string.Empty; return false; }

                this.ke.GeneralData.Cooling.referenceAirTemperatureDB = this.COOLING_AIR;
                // Inlet equals outlet plus DT, for example 7 + 5 = 12.
                this.ke.GeneralData.Cooling.referenceWaterTemperatureIN = this.COOLING_WATER_OUT + this.COOLING_WATER_DT;
                this.ke.GeneralData.Cooling.referenceWaterTemperatureOUT = this.COOLING_WATER_OUT;
                // GetEfficiencyRatio returns 0 for fan group "J"; otherwise it reads diagram entry
                // 0.
                this.ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);


                // Four air exchangers pick the "2B" drawing, with "00" or "XX" by plumbing; for
                // example, plumbing "00" with an empty technical space gives "VBlock_2B00.jpg".
                // Otherwise the "QE" drawing uses "i" when C is a multiple of 1190 (C = 2380 gives
                // "VBlock_QEi") and "e" otherwise (C = 2000 gives "VBlock_QEe"). A non-empty
                // technical space adds "_SP".
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                    ke.GeneralData.Dimensions.DrawingName = $"VBlock_2B{(this.unitConfig.IsValue("plumbing", "00") ? "00" : "XX")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                else
                    ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{(ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";


                // Must follow LoadValues, because it adds pump currents to the FLA and LRA loaded
                // there. Running it only on a new code keeps those additions from accumulating
                // across repeated calls.
                loadPlumbingData();

                // Coil options I, R, S and V leave no gas or oil charge figure.
                if (this.unitConfig.IsValue("coil", "I")
                    || this.unitConfig.IsValue("coil", "R")
                    || this.unitConfig.IsValue("coil", "S")
                    || this.unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }


            }

            // Runs for both the cached and the freshly loaded path.
            if (CalculateToo)
            {
                // Partial recovery with application Y or Z needs a recovery inlet of at least 35.
                // Below that, an error is added to unitDS and false is returned before any
                // calculation, leaving unitDS unreplaced. At 35 or more only a note is attached.
                if (this.unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (this.unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage()
                            {
                                where = Generic.eCalcWhere.Recovery,
                                message = Generic.eCalcMessages.TooLowInletTemp_Recovery
                            });
                            return false;
                        }
                        else
                            ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }
                this.calcWorkingModes();
            }

            // The caller receives ke itself. The result is true only when none of ke's messages is
            // an error.
            unitDS = ke;
            return !ke.Messages.HasErrors();

        }

        /// <summary>
        /// Returns (model, version) as keys for polynomial lookups. For cooling with fan group "J"
        /// the version becomes the version plus fan_group; recovery modes keep the plain version.
        /// Both keys are empty before Init or when an unlinked engine cannot parse the code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            string he, cs;
            if (this.unitCode == null || this.unitConfig == null) { return Tuple.Create(string.Empty, string.Empty); }

            if (!isEngineLinked)
            {
                // Side effect: an unlinked engine now holds this code, which is why GetUnitData
                // re-pushes its own.
                this.unitConfig.CommercialCode = commercialCode;
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { return Tuple.Create(string.Empty, string.Empty); }
            }
            he = this.unitConfig.GetKey("model");
            cs = this.unitConfig.GetKey("version");

            if (mode == partLoad.OperatingMode.Cooling)
            {
                if (this.unitConfig.IsValue("fan_group", "J"))
                    cs = BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("fan_group"));
            }

            return Tuple.Create(he, cs);
        }

        /// <summary>
        /// Expects at least three controls in this order: air temperature, chilled water out,
        /// recovery water out.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) { this.unitConfig.CommercialCode = commercial_code; }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateRecTwRange(ctrls[2]);
            return;
        }

        /// <summary>
        /// Recovery envelopes come from the heating set. If a linked engine holds a different code
        /// than the one asked for, the base implementation answers instead.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { this.unitConfig.CommercialCode = commercialCode; }

            if (this.unitConfig.CommercialCode == commercialCode)
            {
                if (mode == Generic.eCalcWhere.Recovery)
                    return loadEnvelopes(Generic.eCalcWhere.Heating);
                else
                    return loadEnvelopes(mode);
            }
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists unit variants matching the searched versions and the asked capacity. For each
        /// found size and version row, and for each fan group except "M", at most one application
        /// is kept: the first that passes CheckConfiguration and whose cooling envelope covers the
        /// reference chilled-water outlet temperature on its X axis. Each entry is (UnitCode,
        /// UnitName followed by the joined option codes).
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var retList = new List<Tuple<string, string>>();

            // Returns an empty list unless "air_chiller" is among the searched keys.
            if (!searchedKeys.Contains("air_chiller"))
            { return retList; }

            var ret = new DataTable();
            var searchedVersions = new List<string>();

            // Maps search keys to version codes; high-efficiency and low-noise high-efficiency
            // each add two codes.
            if (searchedKeys.Contains("version-standard")) { searchedVersions.Add("°"); }
            if (searchedKeys.Contains("version-highefficiency")) { searchedVersions.Add("A"); searchedVersions.Add("U"); }
            if (searchedKeys.Contains("version-lownoise-standard")) { searchedVersions.Add("L"); }
            if (searchedKeys.Contains("version-lownoise-highefficiency")) { searchedVersions.Add("E"); searchedVersions.Add("N"); }
            for (int i = 0; i < searchedVersions.Count; i++)
                searchedVersions[i] = BuildDbVersion(searchedVersions[i]);


            //parametri di ricerca
            var capacityRange = new Tuple<int, int>(0, 0);

            // The range is the asked capacity scaled by one minus and one plus the tolerance
            // percentage. With no positive asked capacity it stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacityRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));

            //ricerca lista matricole buone
            ret = FindUnitRange(this.unitCode, searchedVersions.ToArray(), capacityRange);

            //check di esistenza
            if (ret == null || ret.Rows.Count == 0) { return retList; }

            //elenco BOM
            var commcodes = this.unitConfig.GetChosenOptions();
            // commcodes starts from the currently chosen options and is overwritten in place, so
            // keys not touched in the loop (heat_recovery, plumbing and others) keep the current
            // configuration's values.
            var found = false;

            foreach (System.Data.DataRow dr in ret.Rows)
            {
                // Position 0 receives the size.
                commcodes[0] = dr["Size"].ToString();
                commcodes[this.unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();

                foreach (string fg in unitConfig.GetKeyOptionList("fan_group"))
                {
                    if (fg == "M") { continue; }

                    // Reset per fan group, so each fan group can contribute its own first matching
                    // application.
                    found = false;
                    commcodes[this.unitConfig.GetKeyIndex("fan_group")] = fg;

                    foreach (string app in this.unitConfig.GetKeyOptionList("application"))
                    {
                        // Once an application has matched, the remaining applications of this fan
                        // group are skipped.
                        if (found == true) { continue; }

                        commcodes[this.unitConfig.GetKeyIndex("application")] = app;
                        if (this.unitConfig.CheckConfiguration(commcodes))
                        {
                            // The envelope version is built from application, heat_recovery,
                            // version and fan_group, the same order used by the parameterless
                            // loadEnvelopes.
                            if (loadEnvelopes(commcodes[this.unitConfig.GetKeyIndex("size")], BuildDbVersion(commcodes[this.unitConfig.GetKeyIndex("application")],
                                commcodes[this.unitConfig.GetKeyIndex("heat_recovery")],commcodes[this.unitConfig.GetKeyIndex("version")],
                                commcodes[this.unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                retList.Add(new Tuple<string, string>(this.unitConfig.UnitCode,
                                     this.unitConfig.UnitName + String.Join("", commcodes.ToArray())));
                                found = true;
                            }
                        }
                    }
                }
            }
            return retList;
        }

        public override bool hasFanSpeedControl()
        {
            // True for fan group "J", heat recovery "D" or versions "L", "E" and "N".
            return this.unitConfig.IsValue("fan_group", "J") || 
                this.unitConfig.IsValue("heat_recovery", "D") ||
                this.unitConfig.IsValue("version", "L") || 
                this.unitConfig.IsValue("version", "E") || 
                this.unitConfig.IsValue("version", "N");
        }

        /// <summary>
        /// Returns null until GetUnitData has set ke. DCPXon comes from the last calcWorkingModes
        /// run.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language=null)
        {
            if (this.ke == null || this.unitConfig == null)
            {
                return null;
            }

            // fsOnly is true without fan group "J" when DCPX is active or any of D/L/E/N applies.
            // dcpOnly requires DCPX and none of J/D/L/E/N, so dcpOnly implies fsOnly. For example,
            // version "L" with DCPX active gives fsOnly true and dcpOnly false.
            bool fsOnly = !this.unitConfig.IsValue("fan_group", "J") &&
                    (this.DCPXon || this.unitConfig.IsValue("heat_recovery", "D") ||
                    this.unitConfig.IsValue("version", "L") || this.unitConfig.IsValue("version", "E") || this.unitConfig.IsValue("version", "N"));
            bool dcpOnly = this.DCPXon && (!this.unitConfig.IsValue("fan_group", "J") &&
                    !this.unitConfig.IsValue("heat_recovery", "D") &&
                    !this.unitConfig.IsValue("version", "L") && !this.unitConfig.IsValue("version", "E") && !this.unitConfig.IsValue("version", "N"));
            
            // The pump count adds standby_pumps. With plumbing starting "D" or "B" that equals the
            // list size, so two loaded pumps report as four.
            return GetTechnicalDocument(language,this.unitConfig, "model",
                fsOnly, dcpOnly, false,
                this.ke.Results.Cooling.Capacity,
                this.ke.Results.Cooling.AirExchanger.DryTemperature,
                this.ke.Results.Cooling.WaterExchanger.InletTemperature,
                this.ke.Results.Cooling.WaterExchanger.OutletTemperature,
                this.ke.GeneralData.CoolingCircuit.CircuitNumber,
                this.ke.GeneralData.CoolingCircuit.CompressorNumber,
                this.ke.GeneralData.Cooling.AirExchanger.Number,
                this.ke.GeneralData.WaterExchanger.Connections(),
                this.unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                this.ke.Results.Cooling.Pumps.Count + this.standby_pumps,
                this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                this.ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                this.ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                this.mSystem_converter);
        }

        /// <summary>
        /// Warning notes come from the last calculation. The "no recovery" note appears when
        /// partial recovery was switched off because the dry air temperature was below 20. The XLA
        /// accessory note appears below −10 air. Non-warning notes only flag plumbing "00". The
        /// list is empty before any load.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language=null)
        {
            List<Document.baseElement> retList = new List<Document.baseElement>();
            if (this.ke == null) { return retList; }

            if (warningOnly)
            {
                if (this.unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (this.unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        retList.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }

                if (this.unitConfig.IsValue("heat_recovery", "D") && !this.ke.Results.Recovery.ToDo)
                    retList.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                if (this.DCPXon)
                    retList.Add(new Document.FormattedText(String.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                if (this.ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    retList.Add(new Document.FormattedText(String.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));

            }
            else
            {
                if (unitConfig.IsValue("plumbing", "00"))
                    retList.Add(new Document.FormattedText(String.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_PressureDropsWithoutFilter", language))));
            }

            return retList;
        }

        /// <summary>
        /// Reads with the cooling database version (version plus fan_group). Any exception yields
        /// an empty array.
        /// </summary>
        public override double[] GetGenericDiagram(string mainTag, string subTag, Generic.eCalcWhere mode = Generic.eCalcWhere.None)
        {
            //1) load the values for cooling mode
            double[] retValue;

            try
            {
                string coolingDbVersion = BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("fan_group"));
               retValue = Generic.LoadGenericDiagram_NoCatch(this.unitCode, this.unitConfig.GetKey("size"), coolingDbVersion, mainTag, subTag);
            }
            catch (Exception)
            {
                retValue = new double[0];
            }
            return retValue;
        }

        /// <summary>
        /// Only mainTag "1" with plumbing "00" in cooling mode produces a value: the first diagram
        /// entry, read with the plain version, is combined with the current cooling water flow
        /// through CalcDPx. Every other case, or any exception, returns 0.
        /// </summary>
        public override double GetGenericDiagramValue(string mainTag, string subTag, Generic.eCalcWhere mode = Generic.eCalcWhere.Cooling) 
        {
            double value = 0;
            try
            {
                if (mainTag == "1" && this.unitConfig.IsValue("plumbing", "00") && mode == Generic.eCalcWhere.Cooling)
                {
                    var df = BuildDbVersion(this.unitConfig.GetKey("version"));
                    value = Generic.LoadGenericDiagram_NoCatch(this.unitCode, this.unitConfig.GetKey("size"), df, mainTag, subTag)[0];
                    return Calculator.CalcDPx(this.ke.Results.Cooling.WaterExchanger.Flow, value);
                }

            }
            catch (Exception)
            {
                value = 0;
            }
            return value;
        }

        #region Calcs...

        private void UpdateCoolTBS(control_item tbox)
        {
            // Defaults come from Setup (−20 to 50, default 35).
            var typ_min = COOLING_AIR_MIN;
            var typ_max = COOLING_AIR_MAX;
            var typ_def = COOLING_AIR;
            // Rounding to 5 decimals is used only for the range test; tbox.value is replaced only
            // when out of range.
            var typ_val = Math.Round(tbox.value, 5);

            if (this.selType == Generic.eSelectionType.Checking)
            {
                // Checking selections use the widest air range (envelope Y axis) across all
                // cooling envelopes.
                var envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                typ_min = envs.Min(envelope => envelope.MinY());
                typ_max = envs.Max(envelope => envelope.MaxY());
            }

            // Heat recovery "T" forces the minimum to 0, even over the envelope minimum.
            if (unitConfig.IsValue("heat_recovery", "T")) typ_min = 0;

            // For example, 52 against a maximum of 50 resets the field to 35.
            if (typ_val < typ_min | typ_val > typ_max)
                tbox.value = typ_def;
            tbox.minimum_value = typ_min;
            tbox.maximum_value = typ_max;

        }

        private void UpdateCoolTWout(control_item tbox)
        {
            var typ_min = COOLING_WATER_OUT_MIN;
            var typ_max = COOLING_WATER_OUT_MAX;
            var typ_def = COOLING_WATER_OUT;
            var typ_val = Math.Round(tbox.value, 5);

            if (this.selType == Generic.eSelectionType.Checking)
            {
                // Chilled-water limits come from the envelope X axis.
                var envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                typ_min = envs.Min(envelope => envelope.MinX());
                typ_max = envs.Max(envelope => envelope.MaxX());
                // Keeps the default inside the envelope: with an envelope maximum of 5, the
                // default 7 becomes 5.
                if (typ_def > typ_max)
                    typ_def = typ_max;
            }

            if (typ_val < typ_min | typ_val > typ_max)
                tbox.value = typ_def;
            tbox.minimum_value = typ_min;
            tbox.maximum_value = typ_max;
        }

        private void UpdateRecTwRange(control_item tbox)
        {
            var typ_min = RECOVERY_WATER_OUT_MIN;
            var typ_max = RECOVERY_WATER_OUT_MAX;
            var typ_def = RECOVERY_WATER_OUT;
            var typ_val = Math.Round(tbox.value, 5);

            // With heat recovery "T", a value of 60 exceeds the lowered maximum of 55 and resets
            // to 45.
            if (unitConfig.IsValue("heat_recovery", "T")) typ_max = 55;

            if (typ_val < typ_min | typ_val > typ_max)
                tbox.value = typ_def;
            tbox.minimum_value = typ_min;
            tbox.maximum_value = typ_max;

        }

        /// <summary>
        /// Builds cooling inputs from ke's general data and the default design point, plus recovery
        /// inputs when recovery is requested. It then runs AirToWater on ke and stores its messages
        /// and DCP state. Unless the calculation mode is Basic, it continues with the energy
        /// analysis, the part-load table and IPLV, all keyed by PolynomialSearchKeys for cooling.
        /// </summary>
        private void calcWorkingModes()
        {
            var coolingUnitInfo = new AirToWater.UnitInfo();
            AirToWater ACMGF_Class;
            var recoveryUnitInfo = new AirToWater.UnitInfo();

            // Passed unchanged to the energy analysis and to the part-load calculation.
            double standbyLoad = 1;

            coolingUnitInfo.Capacity = this.ke.GeneralData.Cooling.Capacity;
            coolingUnitInfo.Power = this.ke.GeneralData.Cooling.Power;
            coolingUnitInfo.Current = this.ke.GeneralData.Cooling.Current;
            coolingUnitInfo.Air_temperature = this.COOLING_AIR;
            coolingUnitInfo.WaterOut_temperature = this.COOLING_WATER_OUT;
            coolingUnitInfo.DT = this.COOLING_WATER_DT;
            coolingUnitInfo.DT_min = this.COOLING_WATER_DT_MIN;
            coolingUnitInfo.DT_max = this.COOLING_WATER_DT_MAX;
            coolingUnitInfo.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient;
            coolingUnitInfo.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingUnitInfo.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;


            // Polynomials are read at the current dry-bulb air temperature, so ke's results must
            // already hold it.
            coolingUnitInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolingUnitInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            coolingUnitInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // Without a recovery request, recoveryUnitInfo stays a freshly constructed object and
            // is still passed to AirToWater.
            if (this.ke.Results.Recovery.ToDo)
            {
                if (this.unitConfig.IsValue("heat_recovery", "D"))
                {
                    recoveryUnitInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else
                {
                    recoveryUnitInfo.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    recoveryUnitInfo.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                    recoveryUnitInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
                }

                recoveryUnitInfo.Capacity = this.ke.GeneralData.Recovery.Capacity;
                recoveryUnitInfo.Power = this.ke.GeneralData.Recovery.Power;
                recoveryUnitInfo.WaterOut_temperature = this.RECOVERY_WATER_OUT;
                recoveryUnitInfo.DT = this.RECOVERY_WATER_DT;
                recoveryUnitInfo.DT_min = this.RECOVERY_WATER_DT_MIN;
                recoveryUnitInfo.DT_max = this.RECOVERY_WATER_DT_MAX;
                recoveryUnitInfo.Kcoefficient = this.ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryUnitInfo.Qmin = this.ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryUnitInfo.Qmax = this.ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            //calcolo unità
            ACMGF_Class = new AirToWater(
                coolingUnitInfo,
                null,
                null,
                recoveryUnitInfo,
                this.nominalVolt,
                this.unitVolt,
                ke.CalculationRule
            );

            ACMGF_Class.IsVBlock = true;
            ACMGF_Class.SkipStatusOnErrors = this.SkipStatusOnErrors;

            ACMGF_Class.Run(ke);

            // Read by TechnicalDocument and GetNotes afterwards.
            this.DCPXon = ACMGF_Class.IsDCPactive;

            ke.Messages.AddRange(ACMGF_Class.Messages);

            // Basic mode stops after the full-load run, leaving IPLV untouched.
            if (this.CalculationMode == SelectionCalculationMode.Basic) { return; }//se calcolo base

            //2) se disponibile e se scelto calcolo effettua il calcolo raffrescamento

            var cmat = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            // The energy analysis runs only when full-load cooling succeeded and part-load data
            // exist for these keys.
            if (ke.Results.Cooling.Status && 
                Aldenex.ChillerSelector.partLoad.CanPartload(this.unitCode, this.unitConfig.GetKey("size"), cmat.Item1, cmat.Item2, partLoad.OperatingMode.Cooling))
            {
                ACMGF_Class.Calculate_Cooling_EnergyAnalysis(ref ke, this.unitCode, cmat.Item1,
                    cmat.Item2, this.COOLING_WATER_DT, standbyLoad
                );
            }

            //3) effettua percentili
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {

                // A first row without a water DT receives the full-load cooling flow before the
                // part-load calculation.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                this.part_load.Calculate(
                        this.unitCode,
                        this.unitConfig.GetKey("size"),
                        cmat.Item1,
                        cmat.Item2,
                        ke.Results.Cooling.PartLoadData,
                        ke.GeneralData.Cooling.Capacity,
                        ke.GeneralData.Cooling.Power,
                        this.COOLING_WATER_DT,
                        ke.GeneralData.WaterExchanger.Kcoefficient,
                        standbyLoad,
                        ke.Results.Cooling.Pumps.DeepCopy(),
                        partLoad.OperatingMode.Cooling,
                        ke.CalculationRule
                    );

                // A 100 % row is overwritten with the full-load results, so the table's first row
                // matches the main calculation, with EER taken from COP().
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Computed in every non-basic run, even when cooling failed or no part-load rows
            // exist.
            ke.GeneralData.Cooling.IPLV = this.part_load.IPLV(
                            this.unitCode,
                            this.unitConfig.GetKey("size"),
                            cmat.Item1,
                            cmat.Item2,
                            ke.GeneralData.Cooling.Capacity,
                            ke.GeneralData.Cooling.Power,
                            this.COOLING_WATER_DT,
                            ke.GeneralData.WaterExchanger.Kcoefficient,
                            ke.Results.Cooling.Pumps.DeepCopy(),
                            AHRI_RULE_FOR_50HZ
            );
        }


        /// <summary>
        /// Convenience method to group reading of polynomial coefficients.
        /// </summary>
        /// <param name="unitType">
        /// Specify what mode should be read following <see cref="ePolyType"/> conventions.
        /// </param>
        /// <returns>
        /// Double array with coefficients.
        /// </returns>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // The temperature at which the polynomial is read: cooling and partial recovery use
            // the cooling dry air temperature, total recovery uses the recovery water outlet
            // temperature. An unmatched type reads at NaN with empty keys.
            double summerBallTemp = 0;
            Tuple<string, string> tupleKeys;
            const int PARAM_NOT_USED = 0;

            switch (unitType)
            {
                //refrigerating
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:

                    summerBallTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    tupleKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
                    break;
                //partial heat recovery
                case Generic.ePolyType.PartialRecoveryCapacity:

                    summerBallTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    tupleKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, this.unitConfig.CommercialCode);
                    break;
                //total heat recovery
                case Generic.ePolyType.TotalRecoveryCapacity:
                case Generic.ePolyType.TotalRecoveryAbsorbed:

                    summerBallTemp = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    tupleKeys = this.PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, this.unitConfig.CommercialCode);
                    break;
                default:

                    summerBallTemp = double.NaN;
                    tupleKeys = Tuple.Create(string.Empty, string.Empty);
                    break;

            }
            // Both unused parameters are passed as 0.
            return Generic.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size"), tupleKeys.Item1, tupleKeys.Item2, unitType, PARAM_NOT_USED, summerBallTemp, PARAM_NOT_USED);
        }

        private void loadPlumbingData()
        {
            // Plumbing "00" means no pumps, so standby_pumps stays 0 and ke keeps no loaded pump
            // list.
            this.standby_pumps = 0;
            if (this.unitConfig.IsValue("plumbing", "00")) { return; }
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(this.unitCode, null,
                this.unitConfig.GetKey("model"), null,
                this.unitConfig.GetKey("plumbing"), this.unitVolt);

            standby_pumps = 0;
            // Plumbing codes starting with "D" or "B" count every loaded pump again as standby.
            if (this.unitConfig.GetKey("plumbing").StartsWith("D") || this.unitConfig.GetKey("plumbing").StartsWith("B"))
                standby_pumps = ke.Results.Cooling.Pumps.Count;

            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Adds each pump's maximum current only to ratings already above 0. For example,
                // FLA 120 with two 5 A pumps becomes 130, while an FLA of 0 stays 0.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;

                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // A non-clearable message flags plumbing that matched no pumps.
            if (!ke.Results.hasPumps()) { ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false }); }
        }


        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Builds the envelope version from the current configuration's application,
            // heat_recovery, version and fan_group.
            return loadEnvelopes(this.unitConfig.GetKey("size"), 
                BuildDbVersion(this.unitConfig.GetKey("application"), 
                this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("version"), 
                this.unitConfig.GetKey("fan_group")), 
                operationMode
                );
        }

        private List<Envelope> loadEnvelopes(String unitSize, String unitVersion, Generic.eCalcWhere operationMode)
        {
            var env = Generic.LoadEnvelopes(this.unitCode, unitSize, unitVersion, operationMode);

            // For heat recovery "D", the "dcp"-tagged envelope is merged into the standard one and
            // removed, so callers see one standard envelope. If either is missing, the list is
            // returned as loaded.
            if (this.unitConfig.IsValue("heat_recovery", "D"))
            {
                var env_diagram = env.Find(env_d => env_d.Tag == "dcp");
                var env_standard = env.Find(env_d => env_d.Type == Envelope.EnvelopeType.Standard);

                if (env_standard != null & env_diagram != null)
                {
                    env_standard.MergeWith(env_diagram);
                    env.Remove(env_diagram);
                }
            }

            return env;
        }

        private double GetEfficiencyRatio(int type)
        {
            if (unitConfig.IsValue("fan_group", "J")) return 0;
            // Reads diagram "0"/"0" with the plain version and returns the entry at the given
            // index; fan group "J" short-circuits to 0.
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
        }
        #endregion
    }
}
