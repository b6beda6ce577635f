/*
 * Selects and documents a cooling-only, air-condensed chiller from its commercial code. Init binds
 * a configuration engine and Setup fixes the default temperatures and their limits, so one of them
 * must run before anything else. GetUnitData loads the unit's database values into the shared ke
 * record once per commercial code, then runs calcWorkingModes, which feeds those values,
 * polynomials and envelopes to an AirToWater calculator and then computes part-load data. The UI
 * clamp methods, GetAvailableUnits and the documentation methods read the same engine, and
 * TechnicalDocument and GetNotes also need ke, the voltages, standby_pumps and DCPXon from an
 * earlier GetUnitData call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using Newtonsoft.Json;
using static PageDocument.Document;

namespace Selection.air_to_water
{
    internal class NRB_1811_60HZ_CO : _Base
    {
        /// <summary>
        /// Commercial code whose data ke currently holds. It is reset to empty on every load
        /// failure, so the next GetUnitData call reloads instead of reusing a half-filled record.
        /// </summary>
        string oldComCode = String.Empty;
        /// <summary>
        /// Always set together with nominalVolt from the power_supply key, to the same value; both
        /// go to the AirToWater calculator, and this one also selects the pump list.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        /// <summary>
        /// Extra pumps added to the pump count printed by TechnicalDocument; loadPlumbingData
        /// recomputes it on every reload.
        /// </summary>
        int standby_pumps;
        /// <summary>
        /// Only eSelectionType.Checking matters here: it makes the UI clamps take their limits from
        /// the unit's envelopes.
        /// </summary>
        eSelectionType selType;

        #region structure

        /// <summary>
        /// Database lookups use the code without ".NA", but the engine receives the full unit_code.
        /// The engine binds to matches only for Checking, and isEngineLinked false means later
        /// calls write their commercial code into the engine themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", String.Empty);
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// The selection type is derived from the engine rather than passed in. isEngineLinked true
        /// stops every later method from overwriting the engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Easy;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Sets the defaults and limits used by the UI clamps and by calcWorkingModes; part_load is
        /// recreated on every Init.
        /// </summary>
        void Setup()
        {
            part_load = new partLoad();

            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.67;

            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;

            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Calculator.UnitInfos.Types.CoolingOnly;
            UnitInfo.DisableEN14511 = true;
        }

        #endregion

        #region dataFlow

        /// <summary>
        /// Has two paths keyed on oldComCode: an unchanged code reuses the cached ke, while a new
        /// code reloads everything from the database. Both paths end with the optional calculation
        /// and the working-weight step, and the caller's unitDS is replaced with ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes from the cached ke instead of the database. Any message already in
                    // ke makes the call fail, and those messages go back to the caller.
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
                // From here ke is the caller's record. Recording the code sends a repeat call with
                // the same code to the cached branch.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;
                ke.UnitSize = unitConfig.GetKey("size");
                // A code the engine cannot parse clears the cache marker, so the same code is
                // parsed again next time.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = String.Empty;
                    return false;
                }

                ke.ClearData();

                // Power supply key "6" gives 230 V, "8" gives 575 V and "9" gives 208 V; every
                // other key, including an empty one, gives 460 V.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "6":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "8":
                        unitVolt = 575;
                        nominalVolt = 575;
                        break;
                    case "9":
                        unitVolt = 208;
                        nominalVolt = 208;
                        break;
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }

                // Table keys are built from version, fan group, power supply, plumbing and heat
                // recovery. When heat_recovery is "°", the fourth key is an empty string. If
                // loading fails, the cache is cleared.
                if (!ke.LoadValues(BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"), unitConfig.GetKey("power_supply")), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"), unitConfig.GetKey("power_supply")),
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"),
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("plumbing")), unitConfig.GetKey("version"), BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), unitConfig.GetKey("version")))
                {
                    oldComCode = String.Empty;
                    return false;
                }

                // With the Setup defaults, the reference inlet is 6.67 + 5.56 = 12.23 and the
                // outlet is 6.67.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Four air exchangers give "VBlock_2B" plus "00" or "XX" by plumbing. Other counts
                // give "VBlock_QE" plus "i" above eight or "e" otherwise. "_SP" is added when the
                // technical space is not empty; for example, ten exchangers and an empty space
                // give "VBlock_QEi.jpg".
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_2B{0}{1}.jpg", unitConfig.IsValue("plumbing", "00") ? "00" : "XX", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", ke.GeneralData.Cooling.AirExchanger.Number > 8 ? "i" : "e", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                #region plumbing

                // Runs before the weight zeroing below and sets the voltage-dependent pump list,
                // so unitVolt must already be set.
                loadPlumbingData();

                // Coil R or S and fan group J clear the weights. A zero empty weight makes the
                // working-weight step below skip, so no weight is shown.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                #endregion
            }

            if (CalculateToo)
            {
                // Applies only to partial recovery (D) with application Y or Z. A recovery inlet
                // below 35 fails the call; otherwise only a check note is attached.
                if (unitConfig.IsValue("heat_recovery", "D") && (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new CalculationMessage { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }

                    ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }

                // Runs on both branches, so a cached unit is recalculated with the caller's
                // current conditions.
                calcWorkingModes();
            }

            // Working weight is empty weight plus exchanger water. For example, 1200 + 80 + 30
            // recovery water = 1310 when a recovery option is chosen.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        // assegno 0 anche al peso di funzionamento per non far vedere soluzioni non percorribili
                        ke.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            // The caller receives ke. The result is false only if ke's messages contain errors, so
            // warnings still count as success.
            unitDS = ke;

            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns (model, version) as keys for polynomial and part-load tables. It returns an
        /// empty pair before Init or on a parse error. When the engine is not linked, it also sets
        /// the engine's commercial code as a side effect.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(String.Empty, String.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(String.Empty, String.Empty);
            }

            var model = unitConfig.GetKey("model");
            var version = unitConfig.GetKey("version");

            // Only fan group J gets its own polynomial version key; every other fan group shares
            // the plain version key.
            if (unitConfig.IsValue("fan_group", "J"))
                version = BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            return Tuple.Create(model, version);
        }

        /// <summary>
        /// Expects at least three controls in a fixed order: air temperature, chilled-water outlet,
        /// then recovery-water outlet.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateRecTwRange(ctrls[2]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            // Local envelopes are used only when the engine actually holds the requested code. A
            // linked engine set to another code falls back to the base class.
            return unitConfig.CommercialCode == commercialCode ? loadEnvelopes(mode) : base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists every valid configuration for the searched keys. The list is empty unless
        /// "air_chiller" and at least one of the two version keys are present.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> results = new List<Tuple<string, string>>();
            DataTable dt;
            List<string> dbCodes = new List<string>();
            Tuple<int, int> capRange = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_chiller")) return results;

            // High efficiency maps to database versions A and U; low-noise high efficiency maps to
            // E and N.
            if (searchedKeys.Contains("version-highefficiency")) { dbCodes.Add("A"); dbCodes.Add("U"); }
            if (searchedKeys.Contains("version-lownoise-highefficiency")) { dbCodes.Add("E"); dbCodes.Add("N"); }

            if (dbCodes.Count == 0) return results;
            for (int i = 0; i < dbCodes.Count; i++) dbCodes[i] = BuildDbVersion(dbCodes[i]);

            // The tolerance is applied as a percentage on both sides: an asked capacity of 500
            // with 10 gives (450, 550). Without an asked capacity, the range stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capRange = new Tuple<int, int>(
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            }

            dt = FindUnitRange(unitCode, dbCodes.ToArray(), capRange, null, null);
            if (dt == null || dt.Rows.Count == 0) return results;

            // The engine's chosen options are reused as a scratch list and overwritten for every
            // row. Position 0 receives the size; other positions are found by key name.
            List<string> cfgOptions = unitConfig.GetChosenOptions();
            bool hasValidConfig = false;

            foreach (DataRow row in dt.Rows)
            {
                //#version
                cfgOptions[0] = row["Size"].ToString();
                cfgOptions[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                //#fan_group
                foreach (var fg in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Fan group M is never offered.
                    if (fg == "M") continue;

                    // Reset for each fan group, so at most one application is added per size,
                    // version and fan group. It is the first one that passes the configuration
                    // check and whose cooling envelope covers the requested outlet water
                    // temperature.
                    hasValidConfig = false;
                    cfgOptions[unitConfig.GetKeyIndex("fan_group")] = fg;

                    //#application
                    foreach (var ap in unitConfig.GetKeyOptionList("application"))
                    {
                        if (hasValidConfig) continue;

                        cfgOptions[unitConfig.GetKeyIndex("application")] = ap;
                        if (unitConfig.CheckConfiguration(cfgOptions))
                        {
                            if (loadEnvelopes(cfgOptions[unitConfig.GetKeyIndex("size")], BuildDbVersion(cfgOptions[unitConfig.GetKeyIndex("application")], cfgOptions[unitConfig.GetKeyIndex("version")], cfgOptions[unitConfig.GetKeyIndex("fan_group")]), eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                // The name is the unit name followed by every option code in
                                // order.
                                results.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", cfgOptions.ToArray())));
                                hasValidConfig = true;
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// True when any of fan group J, partial recovery D, or version E or N is configured.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") ||
                unitConfig.IsValue("heat_recovery", "D") ||
                unitConfig.IsValue("version", "E") ||
                unitConfig.IsValue("version", "N");
        }

        #endregion

        #region documentation

        /// <summary>
        /// Returns null until GetUnitData has filled ke. DCPXon comes from the last
        /// calcWorkingModes run.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) return null;

            // Fan group J always turns isDCPX off. dcpSilenced is true only when DCPXon is set and
            // none of J, D, E or N applies.
            var isDCPX = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
            var dcpSilenced = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N"));

            // The pump count includes standby pumps, and the plumbing label is omitted for
            // plumbing 00.
            return GetTechnicalDocument(language, unitConfig, "model", isDCPX, dcpSilenced, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count + standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        /// <summary>
        /// With warningOnly set, returns warning texts; otherwise it returns a part-load table, or
        /// nothing when the diagram is incomplete.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var notes = new List<baseElement>();
            if (ke == null) return notes;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D") && (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
                    notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));

                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

                if (DCPXon) notes.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                // The XLA accessory note appears for air below -10, the Setup minimum for cooling
                // air.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10) notes.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));

                if (unitConfig.GetKey("plumbing").EndsWith("I") || unitConfig.GetKey("plumbing").EndsWith("J"))
                    notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_checkConfiguration", language)));
            }
            else
            {
                // Entries 1 to 4 of this diagram are the EER values for the 100, 75, 50 and 25
                // percent rows. A zero in any of them drops the whole table.
                var genDiag = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), "0", "0");
                if (genDiag[1] == 0 || genDiag[2] == 0 || genDiag[3] == 0 || genDiag[4] == 0) return notes;

                var dot = new FloatingDot();
                dot.SetConversions(mSystem_converter);
                dot.SetLocalization(language);
                dot.ParseCertifications(ke.Certifications);

                // Four equal columns of 25: load step, air temperature, weighting coefficient and
                // EER.
                var t = new Table(GetLocalizedString(ResourceManagers.Selection, "PartLoad_Title", language));
                t.Margin = new Padding(0, 0, 0, 25);
                t.BorderedRows = true;
                t.ShowHeaderText = true;
                t.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                t.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                t.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                t.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));
                t.Columns[0].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                t.Columns[0].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
                // Converting a dummy 1 only makes dot.Symbol hold the air-temperature unit for the
                // header.
                dot.Convert(1, FloatingDot.Units.AirTemperature);
                t.Columns[1].HeaderText = GetLocalizedString(ResourceManagers.Selection, "tempAir", language);
                t.Columns[1].HeaderUnit = dot.Symbol;
                t.Columns[2].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                t.Columns[2].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
                dot.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                t.Columns[3].HeaderText = GetLocalizedString(ResourceManagers.Selection, "EER", language);
                t.Columns[3].HeaderUnit = dot.Symbol;

                TableRow row;

                // Each row has a fixed load step, air temperature and weight; only the EER comes
                // from the diagram, converted to the user's unit system.
                row = t.NewRow();
                row[0].Cell.Add("100");
                dot.Convert(35, FloatingDot.Units.AirTemperature);
                row[1].Cell.Add(dot.ToString());
                row[2].Cell.Add("1");
                dot.Convert(genDiag[1], FloatingDot.Units.CoolingCOP_chiller);
                row[3].Cell.Add(dot.ToString());
                t.Rows.Add(row);

                row = t.NewRow();
                row[0].Cell.Add("75");
                dot.Convert(26.65, FloatingDot.Units.AirTemperature);
                row[1].Cell.Add(dot.ToString());
                row[2].Cell.Add("42");
                dot.Convert(genDiag[2], FloatingDot.Units.CoolingCOP_chiller);
                row[3].Cell.Add(dot.ToString());
                t.Rows.Add(row);

                row = t.NewRow();
                row[0].Cell.Add("50");
                dot.Convert(18.35, FloatingDot.Units.AirTemperature);
                row[1].Cell.Add(dot.ToString());
                row[2].Cell.Add("45");
                dot.Convert(genDiag[3], FloatingDot.Units.CoolingCOP_chiller);
                row[3].Cell.Add(dot.ToString());
                t.Rows.Add(row);

                row = t.NewRow();
                row[0].Cell.Add("25");
                dot.Convert(12.8, FloatingDot.Units.AirTemperature);
                row[1].Cell.Add(dot.ToString());
                row[2].Cell.Add("12");
                dot.Convert(genDiag[4], FloatingDot.Units.CoolingCOP_chiller);
                row[3].Cell.Add(dot.ToString());
                t.Rows.Add(row);

                notes.Add(t);
            }

            return notes;
        }

        #endregion

        #region privateMethods

        /// <summary>
        /// The value is rounded to five decimals and reset to the default 35 if it falls outside
        /// the final range. Checking uses the envelopes' Y extents, and heat recovery T then lowers
        /// the minimum to 0. For example, envelopes spanning -5 to 46 with a value of 48 reset it
        /// to 35.
        /// </summary>
        void UpdateCoolTBS(Calculator.control_item tbox)
        {
            double minVal = COOLING_AIR_MIN;
            double maxVal = COOLING_AIR_MAX;
            double defaultVal = COOLING_AIR;
            double checkVal = System.Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                minVal = envelopes.Min(envelope => envelope.MinY());
                maxVal = envelopes.Max(envelope => envelope.MaxY());
            }

            if (unitConfig.IsValue("heat_recovery", "T")) minVal = 0;

            if (checkVal < minVal || checkVal > maxVal) tbox.value = defaultVal;
            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }

        /// <summary>
        /// Checking with application Y or Z takes the envelope X range and makes its maximum the
        /// default. Other Checking cases only raise the minimum to 4, so an entry of 2 resets to
        /// 6.67.
        /// </summary>
        void UpdateCoolTWout(Calculator.control_item tbox)
        {
            double minVal = COOLING_WATER_OUT_MIN;
            double maxVal = COOLING_WATER_OUT_MAX;
            double defaultVal = COOLING_WATER_OUT;
            double checkVal = System.Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                {
                    List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                    minVal = envelopes.Min(envelope => envelope.MinX());
                    maxVal = envelopes.Max(envelope => envelope.MaxX());
                    defaultVal = maxVal;
                }
                else
                {
                    minVal = 4;
                }
            }

            if (checkVal < minVal || checkVal > maxVal) tbox.value = defaultVal;
            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }

        /// <summary>
        /// Heat recovery T caps the maximum at 55, so an entry of 60 resets to 45; otherwise the
        /// range is 35 to 65.
        /// </summary>
        void UpdateRecTwRange(Calculator.control_item tbox)
        {
            double minVal = RECOVERY_WATER_OUT_MIN;
            double maxVal = RECOVERY_WATER_OUT_MAX;
            double defaultVal = RECOVERY_WATER_OUT;
            double checkVal = System.Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "T")) maxVal = 55;
            if (checkVal < minVal || checkVal > maxVal) tbox.value = defaultVal;
            tbox.minimum_value = minVal;
            tbox.maximum_value = maxVal;
        }

        /// <summary>
        /// Builds condition A for cooling and, only when recovery is requested, condition C; the
        /// two other calculator slots are null. After the run it stores the DCPX state, messages
        /// and IPLV, then adds part-load data unless the mode is full load.
        /// </summary>
        void calcWorkingModes()
        {
            AirToWater.UnitInfo conditionA = new AirToWater.UnitInfo();
            AirToWater calculator;
            AirToWater.UnitInfo conditionC = new AirToWater.UnitInfo();

            conditionA.Capacity = ke.GeneralData.Cooling.Capacity;
            conditionA.Power = ke.GeneralData.Cooling.Power;
            conditionA.Current = ke.GeneralData.Cooling.Current;
            conditionA.Air_temperature = COOLING_AIR;
            conditionA.WaterOut_temperature = COOLING_WATER_OUT;
            conditionA.DT = COOLING_WATER_DT;
            conditionA.DT_min = COOLING_WATER_DT_MIN;
            conditionA.DT_max = COOLING_WATER_DT_MAX;

            conditionA.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            conditionA.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            conditionA.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            conditionA.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            conditionA.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            conditionA.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // Partial recovery D loads only a capacity polynomial and turns recovery off below 20
            // degrees of dry air, which GetNotes then reports. Other recovery types load both
            // capacity and power polynomials.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    conditionC.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else
                {
                    conditionC.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    conditionC.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                }

                conditionC.Capacity = ke.GeneralData.Recovery.Capacity;
                conditionC.Power = ke.GeneralData.Recovery.Power;
                conditionC.WaterOut_temperature = RECOVERY_WATER_OUT;
                conditionC.DT = RECOVERY_WATER_DT;
                conditionC.DT_min = RECOVERY_WATER_DT_MIN;
                conditionC.DT_max = RECOVERY_WATER_DT_MAX;

                conditionC.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                conditionC.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                conditionC.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            calculator = new AirToWater(conditionA, null, null, conditionC, nominalVolt, unitVolt, ke.CalculationRule)
            {
                IsVBlock = true,
                SkipStatusOnErrors = SkipStatusOnErrors
            };

            calculator.Run(ke);
            DCPXon = calculator.IsDCPactive;
            ke.Messages.AddRange(calculator.Messages);

            // Computed before the full-load return, so IPLV is set in both calculation modes.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio(0);

            if (CalculationMode == SelectionCalculationMode.FullLoad) return;

            var partLoadKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // The first part-load entry is overwritten with the nominal capacity and power before
            // the part-load calculation runs.
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
                    partLoadKeys.Item1, partLoadKeys.Item2,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling);
            }
        }

        /// <summary>
        /// The estimate passed with the polynomial is the dry air temperature for cooling and
        /// partial recovery, the recovery outlet water temperature for total recovery, and NaN for
        /// any other type.
        /// </summary>
        double[] loadPolyData(ePolyType unitType)
        {
            var estimate = 0.0;

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.PartialRecoveryCapacity:
                    estimate = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case ePolyType.TotalRecoveryCapacity:
                case ePolyType.TotalRecoveryAbsorbed:
                    estimate = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    break;

                default:
                    estimate = Double.NaN;
                    break;
            }

            // For an unlinked engine this re-sets the engine's commercial code to the one it
            // already holds.
            var searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2,
                unitType, 0, estimate);
        }

        void loadPlumbingData()
        {
            standby_pumps = 0;
            // Plumbing 00 means no pumps, so the pump list is not touched and the standby count
            // stays at zero.
            if (unitConfig.IsValue("plumbing", "00")) return;

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

            // Plumbing codes starting with D or B count the whole loaded pump list again as
            // standby pumps.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("B")) standby_pumps = ke.Results.Cooling.Pumps.Count;

            // An empty pump match adds a message that cannot be cleared, so GetUnitData can report
            // failure.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            // The envelope version key combines application, version and fan group, unlike the
            // polynomial key.
            return loadEnvelopes(unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }

        List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            List<Envelope> results = LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);

            // With partial recovery D, the "dcp" envelope is merged into the standard one and
            // removed, so callers see one standard envelope. Nothing changes if either is missing.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                var dcp = results.Find(env => env.Tag == "dcp");
                var standard = results.Find(env => env.Type == Envelope.EnvelopeType.Standard);

                if (standard != null & dcp != null)
                {
                    standard.MergeWith(dcp);
                    results.Remove(dcp);
                }
            }

            return results;
        }

        /// <summary>
        /// Indexes the same generic diagram GetNotes reads. Index 0 gives the IPLV; indices 1 to 4
        /// are the part-load rows.
        /// </summary>
        double GetEfficiencyRatio(int type)
        {
            return LoadGenericDiagram(this.unitCode, unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), "0", "0")[type];
        }

        #endregion
    }
}
