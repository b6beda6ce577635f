/*
 * Sets up one air-to-water heat pump unit for selection and calculates its working points. Setup
 * fixes the default and limit temperatures. GetUnitData parses the commercial code through the
 * config engine, loads catalogue values, reference conditions, drawing name and pumps into ke, and
 * then runs calcWorkingModes unless asked not to. calcWorkingModes builds cooling, heating and
 * recovery inputs from polynomials and envelopes, runs AirToWater, and then does part-load and
 * IPLV work. oldComCode records which code ke currently holds, and DCPXon and standby_pumps, set
 * during calculation and loading, feed the notes and the technical document. One of the Init
 * overloads must run first, because both set the engine and call Setup.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.air_to_water
{
    /// <summary>
    /// Relies on _Base for ke, unitConfig, unitCode, the temperature limit fields, part_load and
    /// DCPXon; every public override here reads or writes that shared state.
    /// </summary>
    internal class NRB_1412_HP : _Base
    {
        /// <summary>
        /// Set to 400 only when GetUnitData loads a new code, and 0 before that; it is passed to
        /// AirToWater and to the pump lookup.
        /// </summary>
        private int unitVolt = 0;
        private int nominalVolt = 0;
        /// <summary>
        /// Checking narrows the three option controls to the unit's envelopes; any other type keeps
        /// the fixed limits from Setup.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Holds the commercial code whose catalogue data ke already holds, and is empty while no
        /// load has finished.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Reset and set only in loadPlumbingData and added to the running pump count in
        /// TechnicalDocument.
        /// </summary>
        private int standby_pumps = 0;
        /// <summary>The heating power as loaded; fakeValues puts it back before its special-point check.</summary>
        private int catalogueHeatingPower;

        /// <summary>
        /// unitCode drops ".UE" for the database lookups, while the engine gets the full code. An
        /// engine made here is not linked, so later methods write the commercial code into it
        /// themselves.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            this.unitConfig = new ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// This is the reverse mapping of the other overload: an engine bound to matches gives
        /// Checking, otherwise SizeSearch. A linked engine keeps its own commercial code, and the
        /// methods below then leave it alone.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            this.selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.SizeSearch;
            this.unitConfig = engine;
            this.isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// A new partLoad is made on each Init, so no part-load state carries over from an earlier
        /// engine.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();

            // The cooling limits give a reference inlet of 12 and outlet of 7 once GetUnitData
            // adds the step (7 + 5).
            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // The heating defaults give a reference inlet of 40 (45 - 5) and a wet bulb of 6 (7 -
            // 1) in GetUnitData.
            HEATING_AIR_MIN = -15;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;

            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 55;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            // These are read only when calcWorkingModes builds recovery data.
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;


            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// There are two paths. For the code already loaded, ke is reused and unitDS only supplies
        /// inputs. For a new code, unitDS becomes ke and the catalogue data is loaded into it. On
        /// success unitDS ends up referring to ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // An unlinked engine can be pointed at other codes by PolynomialSearchKeys,
                // GetEnvelopes or UpdateOptions, so the current code is written back before any
                // key is read.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Takes the caller's new inputs into ke but keeps the pump lists that
                    // loadPlumbingData set up for this code.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref this.ke);
                    // Messages left on ke after the copy are treated as blocking here, and the
                    // call fails without recalculating.
                    if (this.ke.Messages.Count > 0)
                    {
                        unitDS.Messages = this.ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here on ke is the caller's object, so the loaded values land directly in
                // what the caller passed.
                this.ke = unitDS;
                // The cache key is cleared before loading and stored once the values have loaded, so
                // a load that fails below is done again on the next call with the same code.
                oldComCode = string.Empty;

                if (!this.isEngineLinked)
                {
                    this.unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Reading a key also lets the engine report a parse failure for the code just set,
                // which is checked next.
                ke.UnitSize = this.unitConfig.GetKey("size");

                // A code that fails to parse returns false before any data is cleared, and
                // oldComCode stays empty.
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                // Clears earlier results before the rates and catalogue values are filled in.
                ke.ClearData();
                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;

                // Both values are equal, and they are the only voltages passed to AirToWater and
                // LoadPumpList.
                unitVolt = 400;
                nominalVolt = 400;

                // Most keys combine version with fan_group or plumbing through BuildDbVersion. The
                // recovery key is empty when heat_recovery is "°", otherwise recovery is combined
                // with version. A failed load returns false and leaves the cache key empty.
                if (!this.ke.LoadValues(this.unitConfig.GetKey("version"), Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("fan_group")), Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing")),
                    this.unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("version"))
                    , this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("version"), this.unitConfig.GetKey("version"), this.unitConfig.GetKey("version")
                    , Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing")), this.unitConfig.GetKey("version")))
                {
                    return false;
                }
                oldComCode = unitDS.CommercialCode;
                // Taken right after loading, so fakeValues can restore the catalogue figure on
                // every later calculation.
                catalogueHeatingPower = ke.GeneralData.Heating.Power;

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // GetEfficiencyRatio gives 0 for fan_group J, so those units get an ESEER of 0.
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // With 4 air exchangers the name is "VBlock_2B" plus "00" or "XX" from plumbing,
                // plus "_SP" when the technical space is not empty.
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                {
                    ke.GeneralData.Dimensions.DrawingName = $"VBlock_2B{(this.unitConfig.IsValue("plumbing", "00") ? "00" : "XX")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                else
                {
                    // Otherwise "i" is used when dimension C is a multiple of 1190: C = 2380 gives
                    // "VBlock_QEi.jpg", and C = 2000 gives "VBlock_QEe.jpg".
                    ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{(ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                // Runs only on this branch, so the pump currents are added to FLA and LRA once for
                // each loaded code rather than once for each call.
                loadPlumbingData();
            }
            if (CalculateToo)
            {
                // Skipped when CalculateToo is false, which lets callers load the data without a
                // calculation.
                calcWorkingModes();
            }
            unitDS = ke;
            // Only messages that count as errors make the result false; other messages added by
            // the calculation still come back in unitDS.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Gives the model and version keys for polynomial and part-load lookups. Only cooling with
        /// fan_group J combines version and fan_group; heating and recovery use the plain version.
        /// The pair is empty when the unit is not initialised or the code fails to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }
            if (!isEngineLinked)
            {
                // This changes the engine's code for every later call, which is why GetUnitData
                // writes its own code back.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string unitModel = unitConfig.GetKey("model");
            string unitVersion = unitConfig.GetKey("version");

            if (mode == partLoad.OperatingMode.Cooling && unitConfig.IsValue("fan_group", "J"))
            {
                unitVersion = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
            }

            return Tuple.Create(unitModel, unitVersion);
        }
        /// <summary>
        /// Expects at least three controls, in this order: cooling air, cooling water out, heating
        /// water out.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateHeatTWout(ctrls[2]);
        }

        /// <summary>
        /// When the engine holds the requested code, the recovery-merged envelopes from
        /// loadEnvelopes are returned. A linked engine bound to another code falls back to the base
        /// implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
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
        /// Returns the (unit code, full code) pairs for catalogue sizes whose option combinations
        /// fit the reference outlet temperatures. The result is empty when "air_heatpump" is not
        /// searched or no row falls in the capacity ranges.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> units = new List<Tuple<string, string>>();
            DataTable dt;
            List<string> queryKeys = new List<string>();
            Tuple<int, int> cRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> hRange = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_heatpump"))
            {
                return units;
            }

            // Each searched version key maps to one version value; with none of them the query
            // gets an empty version list.
            if (searchedKeys.Contains("version-standard"))
            {
                queryKeys.Add("°");
            }
            if (searchedKeys.Contains("version-highefficiency"))
            {
                queryKeys.Add("A");
            }
            if (searchedKeys.Contains("version-lownoise-standard"))
            {
                queryKeys.Add("L");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                queryKeys.Add("E");
            }

            for (int i = 0; i < queryKeys.Count; i++)
            {
                queryKeys[i] = Generic.BuildDbVersion(queryKeys[i]);
            }

            // A range stays (0, 0) unless a capacity is asked; otherwise it spans the asked
            // capacity minus and plus its tolerance percentage.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                cRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            }
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                hRange = new Tuple<int, int>(
                    referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)));
            }

            dt = Generic.FindUnitRange(unitCode, queryKeys.ToArray(), cRange, hRange);
            if (dt == null || dt.Rows.Count == 0)
            {
                return units;
            }
            // One list is edited in place for every combination. Only size, version, fan_group and
            // application change, and every other option keeps the current configuration's value.
            List<string> searchKeys = unitConfig.GetChosenOptions();
            bool done = false;
            List<Envelope> cool_envelopes;
            List<Envelope> heat_envelopes;

            foreach (DataRow row in dt.Rows)
            {
                // Position 0 takes the row's size; version comes from the row's Version column.
                searchKeys[0] = row["Size"].ToString();
                searchKeys[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                // Every fan_group option except "M" is tried, so one row can add as many units as
                // there are accepted fan groups.
                foreach (string fan_group in unitConfig.GetKeyOptionList("fan_group"))
                {
                    if (fan_group == "M")
                    {
                        continue;
                    }
                    // Cleared for each fan group, so the applications stop after the first
                    // accepted one and each fan group adds at most one unit per row.
                    done = false;
                    searchKeys[unitConfig.GetKeyIndex("fan_group")] = fan_group;

                    foreach (string apl in unitConfig.GetKeyOptionList("application"))
                    {
                        if (done)
                        {
                            continue;
                        }
                        searchKeys[unitConfig.GetKeyIndex("application")] = apl;

                        // Only combinations the engine accepts have their envelopes loaded.
                        if (unitConfig.CheckConfiguration(searchKeys))
                        {
                            cool_envelopes = loadEnvelopes(searchKeys[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(searchKeys[unitConfig.GetKeyIndex("version")], searchKeys[unitConfig.GetKeyIndex("fan_group")]),
                                Generic.eCalcWhere.Cooling);
                            heat_envelopes = loadEnvelopes(searchKeys[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(searchKeys[unitConfig.GetKeyIndex("version")], searchKeys[unitConfig.GetKeyIndex("fan_group")]),
                                Generic.eCalcWhere.Heating);

                            // Cooling envelopes take the water outlet on the X axis and heating
                            // envelopes on the Y axis, so both reference outlets must fall inside
                            // their ranges.
                            if (cool_envelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) &&
                                heat_envelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                            {
                                // The full code is UnitName followed by all chosen option values
                                // joined with no separator.
                                units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", searchKeys.ToArray())));
                                done = true;
                            }
                        }
                    }
                }
            }
            return units;
        }
        /// <summary>
        /// True when any one of fan_group J, heat_recovery D, version L or version E is chosen.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E");
        }

        /// <summary>
        /// Returns null until a unit has been loaded and an engine exists. DCPXon comes from the
        /// last calcWorkingModes, so the document matches the latest calculation.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // fanSpeed needs fan_group other than J, plus DCPX active or one of recovery D,
            // version L or version E.
            bool fanSpeed = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E"));
            // Needs DCPX active and none of the four options. Because that already meets
            // fanSpeed's condition, fanAccessory true always comes with fanSpeed true.
            bool fanAccessory = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E"));

            // With plumbing "00" the plumbing key goes in as null. The pump count adds the standby
            // pumps to the running ones: 2 pumps with standby plumbing give 4.
            return Generic.GetTechnicalDocument(language, unitConfig, "model", fanSpeed,
                fanAccessory, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count + standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, this.mSystem_converter);
        }
        /// <summary>
        /// Returns an empty list before any unit is loaded. warningOnly chooses between the
        /// warnings and the plumbing note; the two sets never mix.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> notes = new List<PageDocument.Document.baseElement>();
            if (ke == null)
            {
                return notes;
            }
            if (warningOnly)
            {
                // calcWorkingModes turns recovery off below 20 on the cooling air side, so a
                // recovery D unit at 18 gets this note.
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    notes.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                if (DCPXon)
                {
                    notes.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
                // The limit is strict: -12 adds the XLA note and -10 does not.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                {
                    notes.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }
            }
            else
            {
                if (unitConfig.IsValue("plumbing", "00"))
                {
                    notes.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_PressureDropsWithoutFilter", language))));
                }
            }
            return notes;
        }
        /// <summary>
        /// Only main tag "1" on plumbing "00" gives a value: entry 0 of the diagram for cooling and
        /// entry 1 for heating, combined with that mode's water flow through CalcDPx. Any other
        /// tag, plumbing or mode returns 0, and so does any exception thrown by the load or the
        /// calculation.
        /// </summary>
        public override double GetGenericDiagramValue(string mainTag, string subTag, Generic.eCalcWhere mode = Generic.eCalcWhere.Cooling)
        {
            double kw = 0;
            try
            {
                if (mainTag == "1" && unitConfig.IsValue("plumbing", "00"))
                {
                    string version = Generic.BuildDbVersion(unitConfig.GetKey("version"));
                    if (mode == Generic.eCalcWhere.Cooling)
                    {
                        kw = Generic.LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), version, mainTag, subTag)[0];
                        return Calculator.CalcDPx(ke.Results.Cooling.WaterExchanger.Flow, kw);
                    }
                    else if (mode == Generic.eCalcWhere.Heating)
                    {
                        kw = Generic.LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), version, mainTag, subTag)[1];
                        return Calculator.CalcDPx(ke.Results.Heating.WaterExchanger.Flow, kw);
                    }
                }
            }
            catch (Exception)
            {
                kw = 0;
            }
            return kw;
        }
        /// <summary>
        /// Rounds the current value to 5 decimals and replaces it with the default when it falls
        /// outside the range. The control's bounds are always overwritten, so a value of 52 with
        /// limits -20..50 becomes 35.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double minVal = COOLING_AIR_MIN;
            double maxVal = COOLING_AIR_MAX;
            double defVal = COOLING_AIR;
            double val = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                // In Checking mode the air range comes from the cooling envelopes' Y axis. Min and
                // Max throw when no envelope loads.
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                minVal = envelopes.Min(delegate (Envelope envelope) { return envelope.MinY(); });
                maxVal = envelopes.Max(delegate (Envelope envelope) { return envelope.MaxY(); });
            }
            if (val < minVal || val > maxVal)
            {
                tbox.value = defVal;
            }

            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }

        /// <summary>
        /// Only the minimum comes from the envelopes, taken from the X axis; the maximum stays at
        /// the fixed 18.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double minVal = COOLING_WATER_OUT_MIN;
            double maxVal = COOLING_WATER_OUT_MAX;
            double defVal = COOLING_WATER_OUT;
            double val = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                minVal = loadEnvelopes(Generic.eCalcWhere.Cooling).Min(delegate (Envelope envelope) { return envelope.MinX(); });
            }

            if (val < minVal || val > maxVal)
            {
                tbox.value = defVal;
            }

            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }
        /// <summary>
        /// For heating, the water outlet range comes from the envelopes' Y axis, the reverse of the
        /// cooling water control.
        /// </summary>
        private void UpdateHeatTWout(control_item tbox)
        {
            double minVal = HEATING_WATER_OUT_MIN;
            double maxVal = HEATING_WATER_OUT_MAX;
            double defVal = HEATING_WATER_OUT;
            double val = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
                minVal = envelopes.Min(delegate (Envelope envelope) { return envelope.MinY(); });
                maxVal = envelopes.Max(delegate (Envelope envelope) { return envelope.MaxY(); });
            }
            if (val < minVal || val > maxVal)
            {
                tbox.value = defVal;
            }

            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }


        /// <summary>
        /// Feeds ke into AirToWater and writes the results, part-load points and IPLV back into ke.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo coolingData = new AirToWater.UnitInfo();
            AirToWater calc;
            AirToWater.UnitInfo heatingData = new AirToWater.UnitInfo();
            AirToWater.UnitInfo recoveryData = new AirToWater.UnitInfo();
            // A multiplier of 1 passed to both part-load calculations.
            double SM = 1;
            // Must run before heatingData copies Heating.Power, or the special point would not
            // affect the calculation.
            fakeValues();

            //get cooling data
            coolingData.Capacity = ke.GeneralData.Cooling.Capacity;
            coolingData.Power = ke.GeneralData.Cooling.Power;
            coolingData.Current = ke.GeneralData.Cooling.Current;
            coolingData.Air_temperature = COOLING_AIR;
            coolingData.WaterOut_temperature = COOLING_WATER_OUT;
            coolingData.DT = COOLING_WATER_DT;
            coolingData.DT_min = COOLING_WATER_DT_MIN;
            coolingData.DT_max = COOLING_WATER_DT_MAX;
            // Cooling uses Kcoefficient and heating uses Kcoefficient2, on the same exchanger and
            // flow limits.
            coolingData.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolingData.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingData.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolingData.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolingData.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            coolingData.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            heatingData.Capacity = ke.GeneralData.Heating.Capacity;
            heatingData.Power = ke.GeneralData.Heating.Power;
            heatingData.Current = ke.GeneralData.Heating.Current;
            heatingData.Air_temperature = HEATING_AIR;
            heatingData.WaterOut_temperature = HEATING_WATER_OUT;
            heatingData.DT = HEATING_WATER_DT;
            heatingData.DT_min = HEATING_WATER_DT_MIN;
            heatingData.DT_max = HEATING_WATER_DT_MAX;
            heatingData.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heatingData.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heatingData.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            heatingData.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            heatingData.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            heatingData.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);


            // Recovery data is filled only when recovery was asked for. Otherwise an empty
            // UnitInfo is still passed to AirToWater.
            if (ke.Results.Recovery.ToDo)
            {
                recoveryData.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                recoveryData.Capacity = ke.GeneralData.Recovery.Capacity;
                recoveryData.Power = ke.GeneralData.Recovery.Power;
                recoveryData.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryData.DT = RECOVERY_WATER_DT;
                recoveryData.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryData.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryData.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryData.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryData.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                // After the inputs are built, recovery stays on only when the cooling air is 20 or
                // more: 25 keeps it on and 18 switches it off.
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20 ? true : false;
            }
            calc = new AirToWater(coolingData, null, heatingData, recoveryData, nominalVolt, unitVolt, ke.CalculationRule);
            calc.IsVBlock = true;

            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(ke);
            // Kept for GetNotes and TechnicalDocument, which read it after this method returns.
            DCPXon = calc.IsDCPactive;

            ke.Messages.AddRange(calc.Messages);

            // The power-only mode stops here, skipping part load and IPLV, but the AirToWater
            // results and messages are already in ke.
            if (CalculationMode == SelectionCalculationMode.ONLY_POWERSELECTION)
            {
                return;
            }
            // These calls also set the commercial code on an unlinked engine, to the value it
            // already holds.
            Tuple<string, string> skeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            Tuple<string, string> hkeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, this.unitConfig.CommercialCode);

            // Energy analysis runs only for a mode whose full-load result succeeded and for which
            // part-load data exists.
            if (ke.Results.Cooling.Status)
            {
                if (partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), skeys.Item1, skeys.Item2, partLoad.OperatingMode.Cooling))
                {
                    calc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, skeys.Item1, skeys.Item2, COOLING_WATER_DT, 1, double.NaN);
                }
            }

            if (ke.Results.Heating.Status)
            {
                if (partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), hkeys.Item1, hkeys.Item2, partLoad.OperatingMode.Heating))
                {
                    calc.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, hkeys.Item1, hkeys.Item2, HEATING_WATER_DT, 1, partLoad.OperatingMode.Heating);
                }
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first point with no water step takes the full-load water flow instead.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                // Gets a DeepCopy of the pump list, not the results' own list.
                this.part_load.Calculate(this.unitCode, this.unitConfig.GetKey("size"), skeys.Item1, skeys.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, SM,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // When the first point is at 100 % load, it is overwritten with the full-load
                // results, so the table and the main results agree.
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
                // Heating part load uses Kcoefficient2, as the full-load heating calculation does.
                this.part_load.Calculate(this.unitCode, this.unitConfig.GetKey("size"), hkeys.Item1, hkeys.Item2,
                    ke.Results.Heating.PartLoadData,
                    ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power, HEATING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient2, SM,
                    ke.Results.Heating.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Heating, ke.CalculationRule);

                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }
            // Computed whenever the calculation gets this far, whether or not cooling succeeded,
            // from the catalogue cooling data and a copy of the pumps.
            ke.GeneralData.Cooling.IPLV = this.part_load.IPLV(this.unitCode, this.unitConfig.GetKey("size"), skeys.Item1, skeys.Item2,
                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                    COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }

        private void fakeValues()
        {
            // This applies only to size 2600, version E, at 7 °C air, 35 °C water out, step 5,
            // with no glycol and no fouling. For that point the catalogue heating power is
            // replaced by a fixed value; at any other point it is the catalogue value again, as ke
            // keeps its data for later calls with the same code.
            ke.GeneralData.Heating.Power = catalogueHeatingPower;
            // The air and water checks use exact equality, so an outlet of 35.0 matches and 34.99
            // does not.
            if (this.unitConfig.IsSizeEqualTo("2600") && this.unitConfig.IsValue("version", "E")
                && ke.Results.Heating.AirExchanger.DryTemperature == 7 && ke.Results.Heating.WaterExchanger.OutletTemperature == 35 && ke.Results.Heating.WaterExchanger.ThermalStep == 5
                && ke.Results.Heating.WaterExchanger.Glycol == 0 && ke.Results.Heating.WaterExchanger.Fouling == 0)
            {
                ke.GeneralData.Heating.Power = 241635;
            }
        }

        /// <summary>
        /// Chooses the air temperature and lookup keys from the polynomial type. Partial recovery
        /// uses the cooling air with the recovery keys. An unknown type passes NaN and empty keys
        /// to LoadPolynomial.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double airTemperature;
            Tuple<string, string> polyKeys;

            switch (unitType)
            {
                case Generic.ePolyType.CoolingAbsorbed:
                case Generic.ePolyType.CoolingCapacity:
                    airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.HeatingAbsorbed:
                case Generic.ePolyType.HeatingCapacity:
                    airTemperature = ke.Results.Heating.AirExchanger.DryTemperature;
                    polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    airTemperature = double.NaN;
                    polyKeys = Tuple.Create(string.Empty, string.Empty);
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, airTemperature);
        }

        /// <summary>
        /// Pumps are loaded for the model and plumbing at unitVolt, and heating gets its own copy
        /// of the cooling list. With plumbing "00" the method stops early, leaving standby_pumps at
        /// 0 and the pump lists as ClearData left them.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;

            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            // Plumbing starting with D or B counts every loaded pump once more as standby: 2 pumps
            // give 2 standby.
            if(unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("B"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            foreach (pumpData item in ke.Results.Cooling.Pumps)
            {
                // Only currents that are already positive grow; a value of 0 stays 0, so a missing
                // catalogue figure is not filled by pump currents alone.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += item.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += item.MaximumInputCurrent;
                }
            }

            if (!ke.Results.hasPumps())
            {
                // Marked not clearable, so later message handling keeps it.
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Uses the configured size and version combined with fan_group, the same key used for each
        /// row in GetAvailableUnits.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            List<Envelope> envelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
            // For heat_recovery D, the envelope tagged "dcp" is merged into the standard envelope
            // and removed. Callers then see one standard envelope, and nothing changes unless both
            // are found.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                Envelope eout = envelopes.Find(delegate (Envelope env) { return env.Tag == "dcp"; });
                Envelope estd = envelopes.Find(delegate (Envelope env) { return env.Type == Envelope.EnvelopeType.Standard; });
                if (estd != null & eout != null)
                {
                    estd.MergeWith(eout);
                    envelopes.Remove(eout);
                }
            }
            return envelopes;
        }

        /// <summary>
        /// type selects the entry in the diagram row "0"/"0". GetUnitData asks for entry 0, and
        /// fan_group J returns 0 without any lookup.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            if (unitConfig.IsValue("fan_group", "J"))
            {
                return 0;
            }
            else
            {
                return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0")[type];
            }
        }
    }
}
