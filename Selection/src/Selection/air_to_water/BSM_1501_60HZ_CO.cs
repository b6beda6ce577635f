/*
 * Selects and calculates one air-cooled, cooling-only chiller range from a commercial code, which
 * a ConfigEngine splits into option keys such as size, version, fan_group, application,
 * heat_recovery, plumbing and power_supply. One of the Init overloads must run first: it binds the
 * engine, records whether the engine belongs to the caller (isEngineLinked) and calls Setup, which
 * fixes the temperature limits and the valve table used to cut envelopes. GetUnitData is the main
 * path. When the code is new it reloads database values into the cached ke data set, then sets
 * voltages, pumps and weights, and optionally runs calcWorkingModes to fill the results. The other
 * overrides reuse the same engine state and ke to filter units, limit input controls and build
 * documents.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using System.Linq;
using System.Diagnostics.CodeAnalysis;

using Newtonsoft.Json;

using zentaVio;

using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;

using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    /// <summary>
    /// State is kept between calls: ke holds the last loaded data set and oldComCode the code it
    /// was loaded for, so a repeated call with the same code skips the database reads.
    /// </summary>
    class BSM_1501_60HZ_CO : _Base
    {
        //overrideable
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            //base
            unitCode = unit_code;
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Checking mode binds the engine to matches; GetAvailableUnits and the envelope-based
            // control limits depend on this mode.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        public override void Init(ConfigEngine engine)
        {
            //base
            unitCode = engine.UnitCode;
            // Recovers the selection type from the shared engine, the reverse of the mapping in
            // the other Init.
            selType = (engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection); 
            unitConfig = engine;
            // A linked engine belongs to the caller. Every method that would set
            // unitConfig.CommercialCode checks this flag first, so the caller's code is never
            // overwritten.
            isEngineLinked = true;
            Setup();
        }
        private void Setup()
        {
            //constructor
            part_load = new partLoad();

            // Each default lies inside its min/max pair. UpdateCoolTBS and UpdateCoolTWout put an
            // out-of-range control value back to the default, and calcWorkingModes feeds the
            // cooling and recovery values to the calculation.
            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -6;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3.5;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            //family
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;

            UnitInfo.DisableEN14511 = true;

            //airs
            tValves.Add(new ThermostaticValve("°", new double[] { 4, 15 }, 1));
            // There is one valve per application key. Their slicer values cut each envelope along
            // its x axis in loadEnvelopes and give the water-outlet limits in UpdateCoolTWout.
            // With these entries, application "°" limits the outlet to 4..15 in Checking mode,
            // while "Y" and "Z" cap it at 4.
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
            tValves.Add(new ThermostaticValve("Z", 4, 0));
        }
        /// <summary>
        /// An empty value means nothing is cached. It is cleared on parse or load failure so that
        /// the next call with the same code reloads.
        /// </summary>
        private string oldComCode = string.Empty;
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: no database access, only the engine code is refreshed and the cached data
            // is copied back.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes the caller's data set from the cached ke. Any message left on ke
                    // aborts the call with false, and those messages are handed to the caller.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0) { unitDS.Messages = ke.Messages; return false; }
                }
            }
            else
            {
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode; //set config engine
                // UnitSize is read before the parse check, so it is set even when the call fails
                // just below.
                ke.UnitSize = unitConfig.GetKey("size");
                
                // When the code cannot be parsed, the call stops here. oldComCode is cleared, so a
                // second call with the same code parses it again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                //reset
                ke.ClearData();

                //set voltage
                switch (unitConfig.GetKey("power_supply"))
                {
                    // Any power_supply key other than "4", "5", "6" or "7" falls to 380. Both
                    // voltages are always set together. unitVolt selects the pump list in
                    // loadPlumbingData, and both values go to AirToWater.
                    case "5":
                    case "6":
                        unitVolt = 220;
                        nominalVolt = 220;
                        break;
                        
                    case "4":
                    case "7":
                        unitVolt = 440;
                        nominalVolt = 440;
                        break;

                    default:
                        unitVolt = 380;
                        nominalVolt = 380;
                        break;
                }

                // When heat_recovery is "°" the recovery version argument is an empty string. On
                // failure oldComCode is cleared so that a retry reloads rather than reusing a
                // half-filled ke.
                if (!ke.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")), Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   (unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"))), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")), unitConfig.GetKey("version"), Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), unitConfig.GetKey("version"))) { oldComCode = string.Empty; return false; }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The reference inlet is the outlet plus the nominal rise: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Kept so the XP10 block below can restore the database gas type after an XP10
                // option is switched off.
                standardGasType = ke.GeneralData.CoolingCircuit.GasType;

                // More than 10 air exchangers selects the "i" drawing, otherwise "e". A non-empty
                // technical space adds "_SP". Example: 12 exchangers with an empty technical space
                // gives "VBlock_QEi.jpg".
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", (ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e"), (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")); //VBlock

                // Must run after the voltage switch, because the pump list is looked up by
                // unitVolt.
                loadPlumbingData();

                //ducted coils doesn't have refrigerant circuits or charge
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // Zeroing Weight_empty here also stops the Weight_working block below from
                    // running, because that block needs a positive empty weight.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                // Fan group J gets the same zero weights, so no working weight is computed for it
                // either.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            //XP10
            if (hasOptionalXP10)
                ke.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
            else ke.GeneralData.CoolingCircuit.GasType = standardGasType;


            // The recovery check is skipped when CalculateToo is false, so a data-only call never
            // rejects a low recovery inlet.
            if (CalculateToo)
            {
                //check min recovery temperature
                if (unitConfig.IsValue("heat_recovery", "D") && (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35) { unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery }); return false; }
                    else ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                // Fills ke.Results and ke.Messages and sets DCPXon. TechnicalDocument and GetNotes
                // later read those results.
                calcWorkingModes();
            }

            //Weight_working
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                // The water content is cast to int before the addition: 2000 + 150.7 gives 2150.
                // When a recovery option is fitted but its content is 0, the working weight is set
                // to 0 rather than left partly summed.
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0) ke.GeneralData.Weight_working = 0;
                    else ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                }
            }

            // Hands the cached ke back through the ref parameter, on both the cache-hit path and
            // the reload path.
            unitDS = ke; //update ref data struct

            // Messages that are not errors do not make the call fail.
            return (!ke.Messages.HasErrors()); //return true when no critical errors are met
        }
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Returns an empty pair before Init or on a parse error, and loadPolyData passes that
            // pair on to the polynomial lookup.
            if (this.unitCode == null || this.unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (isEngineLinked == false)
            {
                // When the engine is not linked, this changes the shared engine's code, and every
                // later GetKey call sees the new code.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            string _key1 = unitConfig.GetKey("model");
            string _key2 = unitConfig.GetKey("version");

            //exceptions
            if (mode == partLoad.OperatingMode.Cooling && unitConfig.IsValue("fan_group", "J")) _key2 = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            // Only Cooling mode uses the fan_group J version variant. Heating and Air_Recovery
            // keys always use the plain version.
            return Tuple.Create(_key1, _key2);
        }
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code; //set config engine

            // Expects the air-temperature control at index 0 and the water-outlet control at index
            // 1. A list with fewer than two items throws.
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode; //set config engine

            // A linked engine keeps its own code. If that code differs from the one asked for, the
            // base implementation answers instead.
            if(unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);
            return base.GetEnvelopes(commercialCode, mode);
        }
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var availableUnits = new List<Tuple<string, string>>();

            DataTable tbl;
            var versions = new List<string>();
            var tol = new Tuple<int, int>(0, 0);

            // Returns an empty list unless "air_chiller" is among the searched keys.
            if (!searchedKeys.Contains("air_chiller")) return availableUnits;

            // Each version key maps to one or two database version letters. With no version key,
            // an empty array goes to FindUnitRange.
            if (searchedKeys.Contains("version-standard")) versions.Add("°");
            if (searchedKeys.Contains("version-highefficiency")) { versions.Add("A"); versions.Add("U"); }
            if (searchedKeys.Contains("version-lownoise-standard")) versions.Add("L");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) { versions.Add("E"); versions.Add("N"); }
            for (int v = 0; v < versions.Count; v++) 
                versions[v] = Generic.BuildDbVersion(versions[v]);

            // A capacity range is passed only when a capacity was asked; otherwise the tolerance
            // stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) tol = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            tbl = Generic.FindUnitRange(unitCode, versions.ToArray(), tol, null, null);
            if (tbl == null || tbl.Rows.Count == 0) return availableUnits;

            var chosenOptions = unitConfig.GetChosenOptions();
            var ok = false;
            foreach (DataRow row in tbl.Rows)
            {
                // Each table row overwrites the size and version entries of the engine's current
                // options, and the other options keep the user's choices.
                chosenOptions[0] = row["Size"].ToString();
                chosenOptions[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                foreach (string fg in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Fan group "M" is never offered.
                    if (fg == "M") continue; //skip hidden fan groups

                    // The flag resets for each fan group, so each fan group adds at most one
                    // entry: the first application that passes both checks.
                    ok = false;
                    chosenOptions[unitConfig.GetKeyIndex("fan_group")] = fg;

                    foreach (string ap in unitConfig.GetKeyOptionList("application"))
                    {
                        if (ok) continue;
                        chosenOptions[unitConfig.GetKeyIndex("application")] = ap;

                        // An entry counts only when the engine accepts the combination and the
                        // cooling envelope for that size, version, fan group and application
                        // covers the requested water outlet temperature on its x axis.
                        if (unitConfig.CheckConfiguration(chosenOptions) && loadEnvelopes(chosenOptions[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(chosenOptions[unitConfig.GetKeyIndex("version")], chosenOptions[unitConfig.GetKeyIndex("fan_group")]), chosenOptions[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        {
                            // The listed name is the unit name followed by all chosen option
                            // values joined with no separator.
                            availableUnits.Add(Tuple.Create(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOptions.ToArray())));
                            ok = true;
                        }
                    }
                }
            }

            return availableUnits;
        }
        public override bool hasFanSpeedControl()
        {
            // True for fan group J or for versions L, E or N, regardless of DCPX.
            return (unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
        }
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has loaded ke.
            if (ke == null || unitConfig == null) return null;
            
            // DCPXon comes from the last calcWorkingModes run. Fan speed control is reported when
            // the fan group is not J and either DCPX is active or the version is L, E or N. The
            // fan limit is reported only when DCPX is active and none of J, L, E or N applies.
            var hasFscontrol = (!unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N")));
            var hasFanLimit = (DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N")));

            return Generic.GetTechnicalDocument
            (
                language,
                unitConfig, "model",
                hasFscontrol, hasFanLimit,
                hasOptionalXP10,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                (!unitConfig.IsValue("plumbing", "00") ? "plumbing" : null),
                ke.Results.Cooling.Pumps.Count, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter
            );
        }
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var ret = new List<PageDocument.Document.baseElement>();
            // Before any load, an empty list is returned for both note kinds.
            if (ke == null) return ret;

            if (warningOnly)
            {
                // These warnings read only engine options and ke results, so they reflect the last
                // GetUnitData call.
                if (unitConfig.IsValue("heat_recovery", "D") && (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
                    ret.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));

                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    ret.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

                if (DCPXon) ret.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                if (unitConfig.IsValue("heat_recovery", "T") && !unitConfig.IsValue("plumbing", "00")) ret.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_TotalRecoveryAndHydronicKit", language)));
            }
            else
            {
                var temp = GetEfficiencyData("1", "0"); //get EER part load 'zero' <- use AHRI standard values
                // The table is built only when all four part-load EER values are non-zero, so a
                // missing diagram gives no table rather than a table with zeros.
                if (temp[0] != 0 && temp[1] != 0 && temp[2] != 0 && temp[3] != 0)
                {
                    var dot = new FloatingDot(); //to convert
                    dot.SetConversions(mSystem_converter);
                    dot.SetLocalization(language);
                    dot.ParseCertifications(ke.Certifications);

                    var table = new PageDocument.Document.Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    table.Margin = new Padding(0, 0, 0, 25);
                    table.BorderedRows = true;
                    table.ShowHeaderText = true;

                    table.Columns.Add(new PageDocument.Document.TableTextColumn("step", 25, StringAlignment.Center));
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("air", 25, StringAlignment.Center));
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("weight", 25, StringAlignment.Center));
                    table.Columns.Add(new PageDocument.Document.TableTextColumn("eer", 25, StringAlignment.Center));

                    //headers
                    table.Columns[0].HeaderText = valnoLio.Selection.PartLoad_LoadSteps; table.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    // Converting the value 1 is done only to obtain the unit symbol for the
                    // header.
                    dot.Convert(1, FloatingDot.Units.AirTemperature);
                    table.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language); table.Columns[1].HeaderUnit = dot.Symbol;

                    table.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language); table.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    dot.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    table.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language); table.Columns[3].HeaderUnit = dot.Symbol;

                    //data
                    var row = table.NewRow();
                    // The four rows use fixed values for load steps 100, 75, 50 and 25, air
                    // temperatures 35, 27, 19 and 13, and weights 1, 42, 45 and 12. Only the EER
                    // values come from the diagram.
                    row[0].Cell.Add("100");
                    // Each temperature goes through dot so that it is shown in the selected
                    // measurement system.
                    dot.Convert(35, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dot.ToString());
                    row[2].Cell.Add("1");
                    dot.Convert(temp[0], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dot.ToString());
                    table.Rows.Add(row);

                    row = table.NewRow();
                    row[0].Cell.Add("75");
                    dot.Convert(27, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dot.ToString());
                    row[2].Cell.Add("42");
                    dot.Convert(temp[1], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dot.ToString());
                    table.Rows.Add(row);

                    row = table.NewRow();
                    row[0].Cell.Add("50");
                    dot.Convert(19, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dot.ToString());
                    row[2].Cell.Add("45");
                    dot.Convert(temp[2], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dot.ToString());
                    table.Rows.Add(row);

                    row = table.NewRow();
                    row[0].Cell.Add("25");
                    dot.Convert(13, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dot.ToString());
                    row[2].Cell.Add("12");
                    dot.Convert(temp[3], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dot.ToString());
                    table.Rows.Add(row);

                    ret.Add(table);
                }
            }

            return ret;
        }

        /// <summary>
        /// unitVolt and nominalVolt are set in GetUnitData and keep their values on the cached
        /// path.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Decides whether control limits come from the fixed constants (Selection) or from the
        /// unit's envelopes (Checking).
        /// </summary>
        private Generic.eSelectionType selType;
        private CoolingCircuitType.GasTypes standardGasType;

        private void UpdateCoolTBS(control_item tbox)
        {
            var minValue = COOLING_AIR_MIN;
            var maxValue = COOLING_AIR_MAX;
            var tDefault = COOLING_AIR;

            // Rounding to 5 decimals keeps float noise from pushing a boundary value out of range.
            var tSet = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                // In Checking mode the limits become the lowest MinY and highest MaxY over all
                // cooling envelopes.
                var envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                minValue = envelopes.Min(envelope => envelope.MinY());
                maxValue = envelopes.Max(envelope => envelope.MaxY());
            }

            //exceptions
            if (unitConfig.IsValue("heat_recovery", "T")) minValue = 0;

            // An out-of-range value is reset to the default 35, not clamped to the nearest limit.
            if (tSet < minValue | tSet > maxValue) tbox.value = tDefault;

            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }
        private void UpdateCoolTWout(control_item tbox)
        {
            var minValue = COOLING_WATER_OUT_MIN;
            var maxValue = COOLING_WATER_OUT_MAX;
            var tDefault = COOLING_WATER_OUT;

            var tSet = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                loadEnvelopes(Generic.eCalcWhere.Cooling);
                // Example: with application "Y" in Checking mode the range is -6..4 and the
                // default becomes 4, so a value of 7 is reset to 4. With "X", only the minimum
                // changes, to 4. With "°", the range is 4..15.
                if (unitConfig.IsValue("application", "°"))
                {
                    minValue = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    maxValue = tValves.Find(unitConfig.GetKey("application")).Slicers[1];
                }
                else if (unitConfig.IsValue("application", "Y") | unitConfig.IsValue("application", "Z"))
                {
                    maxValue = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    tDefault = maxValue;
                }
                else
                {
                    minValue = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                }
            }

            if (tSet < minValue | tSet > maxValue) tbox.value = tDefault;

            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }

        //polynomials
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // Poly types other than those listed keep NaN and empty keys when they reach
            // LoadPolynomial.
            double temp = double.NaN;
            Tuple<string, string> searchKeys = Tuple.Create(string.Empty, string.Empty);
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    // Cooling and partial-recovery polynomials are evaluated at the air dry
                    // temperature, and total recovery at the recovery water outlet. These values
                    // are read from ke.Results as they stand before AirToWater runs.
                    temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;

                case Generic.ePolyType.PartialRecoveryCapacity:
                    temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    // Partial recovery uses the Heating keys, so it never gets the fan_group J
                    // version variant.
                    searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
                    break;

                case Generic.ePolyType.TotalRecoveryCapacity:
                case Generic.ePolyType.TotalRecoveryAbsorbed:
                    temp = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, unitType, 0, temp);
        }
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00")) return; //no pumps selected
            
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing"), unitVolt);
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum input current is added to FLA and LRA, but only when the
                // base value is already positive. Example: FLA 120 with two pumps of 5 gives 130.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }

            // The message is not clearable, and it is added when no pumps result from the lookup.
            if (!ke.Results.hasPumps()) ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // The version key combines version and fan_group, the same form GetAvailableUnits
            // builds for its envelope check.
            return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), unitConfig.GetKey("application"), operationMode);
        }
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, Generic.eCalcWhere operationMode)
        {
            var envelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);

            var tValve = tValves.Find(unitApplication);
            // Every envelope is cut at the slicer values of the application's valve.
            foreach (Envelope env in envelopes) env.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);

            return envelopes;
        }
        private void calcWorkingModes()
        {
            //cooling
            AirToWater.UnitInfo _cooling_00 = new AirToWater.UnitInfo();
            // The cooling inputs always come from the class constants and ke general data, and
            // they do not depend on the recovery branch.
            _cooling_00.WaterOut_temperature = COOLING_WATER_OUT;
            _cooling_00.DT = COOLING_WATER_DT;
            _cooling_00.DT_min = COOLING_WATER_DT_MIN;
            _cooling_00.DT_max = COOLING_WATER_DT_MAX;
            _cooling_00.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            _cooling_00.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            _cooling_00.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            _cooling_00.Capacity = ke.GeneralData.Cooling.Capacity;
            _cooling_00.Power = ke.GeneralData.Cooling.Power;
            _cooling_00.Current = ke.GeneralData.Cooling.Current;
            _cooling_00.Air_temperature = COOLING_AIR;
            _cooling_00.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            _cooling_00.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            _cooling_00.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            //recovery
            AirToWater.UnitInfo _recovery = new AirToWater.UnitInfo();
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    _recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
                }
                else
                {
                    _recovery.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    _recovery.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }
                _recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                _recovery.Power = ke.GeneralData.Recovery.Power;
                _recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                _recovery.DT = RECOVERY_WATER_DT;
                _recovery.DT_min = RECOVERY_WATER_DT_MIN;
                _recovery.DT_max = RECOVERY_WATER_DT_MAX;
                _recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                _recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                _recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            AirToWater _results;
            // The two null arguments leave those AirToWater inputs unset; only cooling and
            // recovery data are given.
            _results = new AirToWater(_cooling_00, null, null, _recovery, nominalVolt, unitVolt, ke.CalculationRule);
            _results.IsVBlock = true;
            _results.HasOptionalXP10 = hasOptionalXP10;
            _results.SkipStatusOnErrors = SkipStatusOnErrors;
            _results.Run(ke);

            // Captured before the early return, so the document flags stay current in
            // OnlySelection mode as well.
            DCPXon = _results.IsDCPactive;
            ke.Messages.AddRange(_results.Messages);
            // OnlySelection stops here, leaving IPLV and the part-load data untouched.
            if (CalculationMode == SelectionCalculationMode.OnlySelection) return;

            //part load
            Tuple<string, string> searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // IPLV is the first value of diagram curve "0", "0" for the current size and version.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity; //replace single load point at 100%
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                // Part load runs only when at least one part-load point exists, and it uses the
                // same Cooling search keys as the full-load polynomials.
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling);
            }
        }
        private double GetEfficiencyRatio()
        {
            return GetEfficiencyData("0", "0")[0];
        }
        /// <summary>
        /// Returns the diagram values for the current size and version; GetNotes reads the first
        /// four entries for curve "1", "0".
        /// </summary>
        private Double[] GetEfficiencyData(String curve_type, String sp_type)
        {
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), curve_type, sp_type);
        }
    }
}
