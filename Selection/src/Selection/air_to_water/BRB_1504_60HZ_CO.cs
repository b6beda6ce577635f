/*
 * Chooses and calculates one chiller range whose unit info is set to air-condensed and cooling
 * only. A configuration engine turns a commercial code into option keys, and those keys drive the
 * database loads, the operating envelopes, the polynomial lookups and the performance run. Init
 * builds or adopts the engine and then runs Setup, so Init must come before any other call.
 * GetUnitData loads the unit into ke once per distinct commercial code and, when asked, runs
 * calcWorkingModes. The notes, the technical document and the option updates then read that same
 * ke, DCPXon and engine state, so they reflect the last unit loaded.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    class BRB_1504_60HZ_CO : _Base
    {
        /// <summary>
        /// One valve per application code "°", "X", "Y" and "Z", added in Setup. loadEnvelopes and
        /// UpdateCoolTWout look a valve up by the engine's application key to get its slicer values
        /// and envelope index.
        /// </summary>
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Set together with nominalVolt from the power_supply key in GetUnitData. Both go to the
        /// AirToWater run, and unitVolt also picks the pump list.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        /// <summary>
        /// Checking mode makes the option updates take their limits from the unit's envelopes
        /// instead of the fixed Setup ranges.
        /// </summary>
        eSelectionType selType;

        /// <summary>
        /// Commercial code behind the data now held in ke. GetUnitData skips the whole database
        /// reload while the incoming code matches it, and it is reset to empty whenever parsing or
        /// loading fails.
        /// </summary>
        string oldComCode = string.Empty;

        /// <summary>
        /// Builds a private engine for the given code. BindToMatches is true only in Checking mode.
        /// An unlinked engine gets CommercialCode rewritten by this class before most lookups.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code;
            selType = sel_type;

            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine owned elsewhere and derives the selection type from its BindToMatches
        /// flag. Being linked, its CommercialCode is never overwritten here, so the commercial code
        /// arguments of later calls are ignored.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode;
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Load work variables with other product values
        /// </summary>
        private void Setup()
        {
            // Runs on every Init, so a fresh part-load calculator replaces any earlier one.
            part_load = new partLoad();

            // Fixed limits in °C. They are used as-is in Selection mode and as the fallback value
            // in the option updates.
            COOLING_AIR_MIN = -10.0;
            COOLING_AIR_MAX = 50.0;
            COOLING_AIR = 35.0;

            // The default reference inlet in GetUnitData is COOLING_WATER_OUT + COOLING_WATER_DT,
            // for example 7 + 5 = 12.
            COOLING_WATER_OUT_MIN = -8.0;
            COOLING_WATER_OUT_MAX = 18.0;
            COOLING_WATER_OUT = 7.0;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.0;

            // These recovery values are used only when calcWorkingModes fills in the recovery
            // data.
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingOnly;
            UnitInfo.DisableEN14511 = true;

            // Setup runs on every Init, and each Init adds these four valves to the list again.
            tValves.Add(new ThermostaticValve("°", 4.0, 1));
            tValves.Add(new ThermostaticValve("X", 4.0, 1));
            tValves.Add(new ThermostaticValve("Y", 4.0, 0));
            tValves.Add(new ThermostaticValve("Z", 4.0, 0));
        }

        /// <summary>
        /// Gets all the other information of the unit
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load, so the data already in ke is reused without
            // parsing or reloading. With CalculateToo, ClearAndCopyDataButKeepingPumps is called
            // with ke by reference, and any message it leaves on ke aborts with false.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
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
                // From here on ke is the record that every later step and every other method reads
                // and fills.
                ke = unitDS;
                // The code is stored before the parse check below and cleared again when it fails
                // to parse, so a repeated call parses it again.
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Read right after the code is assigned. An unparsable code is then detected
                // through the engine's message, not by an exception.
                ke.UnitSize = unitConfig.GetKey("size");

                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.ClearData();

                // Power supply keys "5" and "6" give 220 V, "4" and "7" give 460 V, and every
                // other key, including an unexpected one, gives 380 V.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "5":
                    case "6":
                        unitVolt = 220;
                        nominalVolt = 220;
                        break;
                    case "4":
                    case "7":
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                    default:
                        unitVolt = 380;
                        nominalVolt = 380;
                        break;
                }

                // Ten database selectors are built from the option keys. The heat recovery
                // selector is an empty string when heat_recovery is "°". A false result clears the
                // cache so the next call retries.
                if (!ke.LoadValues(BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                    unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                                    unitConfig.GetKey("heat_recovery"),
                                    unitConfig.GetKey("version"),
                                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                                    unitConfig.GetKey("version"),
                                    BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                    unitConfig.GetKey("version")))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Reference conditions come from the Setup defaults, for example 35 °C air, 12 °C
                // water in and 7 °C water out.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // With 4 air exchangers, plumbing "00" and an empty technical space, the name is
                // "VBlock_2B00.jpg". Otherwise, 6 exchangers give "VBlock_QEe.jpg" and 10
                // exchangers with a technical space give "VBlock_QEi_SP.jpg".
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                {
                    ke.GeneralData.Dimensions.DrawingName = "VBlock_2B" + (unitConfig.IsValue("plumbing", "00") ? "00" : "XX") + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = "VBlock_QE" + (ke.GeneralData.Cooling.AirExchanger.Number > 8 ? "i" : "e") + (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") + ".jpg";
                }

                // Must follow LoadValues because it adds pump currents to the FLA and LRA values
                // loaded there.
                loadPlumbingData();

                //Coil Case may serve for customer need, not for mandatory condenser replacement.
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // A zero empty weight also makes the working-weight step near the end skip, so
                    // the working weight stays 0.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;

                    //Can't exactly compute gas charge, because for some sizes they change coil material instead of piping
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                // Fan group "J" zeroes both weights in the same way as the coil options above.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Runs for both a fresh load and a cached one, so the recovery check and the
            // working-mode run repeat on every calculating call.
            if (CalculateToo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        // An inlet below 35 °C is an error. The early return leaves unitDS holding
                        // the incoming data plus this message, not ke. At 35 °C or above only a
                        // note is attached to the recovery results.
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new CalculationMessage()
                            {
                                where = eCalcWhere.Recovery,
                                message = eCalcMessages.TooLowInletTemp_Recovery
                            });
                            return false;
                        }
                        else
                        {
                            ke.Results.Recovery.Messages.Add(new Tuple<ResourceManagers, string>(ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                        }
                    }
                }

                calcWorkingModes();
            }

            // The working weight is the empty weight plus the water content, truncated to int, for
            // example 2500 + 120.7 gives 2620. With any heat recovery other than "°", recovery
            // content is added too, and zero recovery content makes the working weight 0.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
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

            // Hands the shared record back to the caller, including any warnings gathered. Only
            // messages flagged as errors make the result false.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Before Init there is no engine, so empty keys are returned instead of throwing.
            if (unitCode == null || unitConfig == null) return new Tuple<string, string>(string.Empty, string.Empty);

            // When unlinked, this also changes the engine's current code for every later lookup. A
            // parse failure yields empty keys rather than stale ones.
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return new Tuple<string, string>(string.Empty, string.Empty);
                }
            }

            var modelKey = unitConfig.GetKey("model");
            var versionKey = unitConfig.GetKey("version");

            return new Tuple<string, string>(modelKey, versionKey);
        }

        /// <summary>
        /// Expects ctrls[0] to be the air temperature box and ctrls[1] the leaving water box, so
        /// the list needs at least two items.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// Local envelopes are used only when the engine now holds the requested code. A linked
        /// engine holding another code falls back to the base class, which receives only the code
        /// and the mode.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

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
        /// Returns nothing unless "air_chiller" is searched. Each search key adds its version
        /// codes, for example "version-highefficiency" adds "A" and "U", and these are converted
        /// with BuildDbVersion before the range search.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var r = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("air_chiller"))
            {
                return r;
            }

            List<string> versions = new List<string>();
            if (searchedKeys.Contains("version-standard")) versions.Add("°");
            if (searchedKeys.Contains("version-highefficiency"))
            {
                versions.Add("A");
                versions.Add("U");
            }
            if (searchedKeys.Contains("version-lownoise-standard")) versions.Add("L");
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versions.Add("E");
                versions.Add("N");
            }

            for (int i = 0; i < versions.Count; i++)
            {
                versions[i] = BuildDbVersion(versions[i]);
            }

            // A positive asked capacity becomes a window of plus or minus the tolerance
            // percentage, truncated to int, for example 500 at 10 gives (450, 550). Otherwise (0,
            // 0) is passed.
            var capacities = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacities = new Tuple<int, int>((int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1.0 - (double)referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)),
                                                 (int)((double)referenceDS.Results.Cooling.Capacity_Asked * (1.0 + (double)referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            }

            var units = FindUnitRange(unitCode, versions.ToArray(), capacities, null, null);

            if (units == null || units.Rows.Count == 0)
            {
                return r;
            }

            // One option list is edited in place for every candidate. Each match is joined into a
            // new string when it is found, so later edits do not change results already added.
            List<string> unitConfigOptions = unitConfig.GetChosenOptions();
            bool alternateGroupFound = false;
            foreach (DataRow rr in units.Rows)
            {
                // Size goes into the first option slot. Version is placed by its key index, from
                // the database row.
                unitConfigOptions[0] = rr["Size"].ToString();
                unitConfigOptions[unitConfig.GetKeyIndex("version")] = rr["Version"].ToString();
                foreach (string fg in unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Fan group "M" is never offered. For every other fan group, the applications
                    // are tried in order until one passes.
                    if (fg != "M")
                    {
                        alternateGroupFound = false;
                        unitConfigOptions[unitConfig.GetKeyIndex("fan_group")] = fg;
                        foreach (string a in unitConfig.GetKeyOptionList("application"))
                        {
                            if (!alternateGroupFound)
                            {
                                unitConfigOptions[unitConfig.GetKeyIndex("application")] = a;
                                // Skips combinations the engine rejects before any envelope is
                                // loaded.
                                if (!unitConfig.CheckConfiguration(unitConfigOptions))
                                {
                                    continue;
                                }

                                List<Envelope> envs = loadEnvelopes(unitConfigOptions[unitConfig.GetKeyIndex("size")],
                                                                    BuildDbVersion(unitConfigOptions[unitConfig.GetKeyIndex("version")], unitConfigOptions[unitConfig.GetKeyIndex("fan_group")]),
                                                                    unitConfigOptions[unitConfig.GetKeyIndex("application")],
                                                                    eCalcWhere.Cooling);

                                // The unit qualifies when the reference leaving water temperature
                                // falls on the X range of its cooling envelopes. After the first
                                // such application, the rest of that fan group is skipped, so each
                                // size, version and fan group gives at most one entry.
                                if (envs.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                                {
                                    r.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", unitConfigOptions.ToArray())));
                                    alternateGroupFound = true;
                                }
                            }
                        }
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// True for fan group "J", heat recovery "D", or version "L", "E" or "N".
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") ||
                   unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N");
        }

        /// <summary>
        /// Returns a technical description of the unit
        /// </summary>
        /// <returns></returns>
        public override global::PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null before any unit data has been loaded.
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // Fan group "J" forces both flags to false. Otherwise isLN is true when DCPXon is set
            // or any of D, L, E or N apply, and isHE is true only when DCPXon is set and none of
            // them apply, so the two are never both true.
            bool isLN = unitConfig.IsValue("fan_group", "J") ? false : (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
            bool isHE = unitConfig.IsValue("fan_group", "J") ? false : (DCPXon && (!unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N")));

            // The values come from the last GetUnitData call. DCPXon is meaningful only after a
            // calculating run.
            return zentaVio.Generic.GetTechnicalDocument(
                    language,
                    unitConfig,
                    "model",
                    isLN,
                    isHE,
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
                    ke.Results.Cooling.Pumps.Count,
                    ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                    ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                    ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                    ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                    mSystem_converter);
        }

        /// <summary>
        /// Returns the possible notes relatated to the unit
        /// </summary>
        /// <returns></returns>
        public override List<global::PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            // An empty list, not null, is returned before any unit data has been loaded.
            List<global::PageDocument.Document.baseElement> notes = new List<global::PageDocument.Document.baseElement>();

            if (ke == null)
            {
                return notes;
            }

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        notes.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    notes.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                // DCPXon comes from the last AirToWater run, so this depends on a prior
                // calculating call.
                if (DCPXon)
                {
                    notes.Add(new FormattedText(string.Format(zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }

            }
            else
            {
                if (unitConfig.IsValue("plumbing", "00"))
                {
                    notes.Add(new FormattedText(string.Format(zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "alert_PressureDropsWithoutFilter", language))));
                }

                // Curve "1" gives four part-load values, and the table is built only when all four
                // are non-zero.
                var efficiencyData = GetEfficiencyData("1", "0");
                if (efficiencyData[0] != 0 && efficiencyData[1] != 0 && efficiencyData[2] != 0 && efficiencyData[3] != 0)
                {
                    var fd = new FloatingDot();
                    fd.SetConversions(mSystem_converter);
                    fd.SetLocalization(language);
                    fd.ParseCertifications(ke.Certifications);

                    // Four columns of equal width 25 hold load step, air temperature, weighting
                    // and EER.
                    Table stepDescriptionTable = new Table(zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "PartLoad_Title", language));
                    stepDescriptionTable.Margin = new Padding(0, 0, 0, 25);
                    stepDescriptionTable.BorderedRows = true;
                    stepDescriptionTable.ShowHeaderText = true;

                    stepDescriptionTable.Columns.Add(new TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    stepDescriptionTable.Columns.Add(new TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    stepDescriptionTable.Columns.Add(new TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    stepDescriptionTable.Columns.Add(new TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    stepDescriptionTable.Columns[0].HeaderText = zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    stepDescriptionTable.Columns[0].HeaderUnit = zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);

                    // Converting a dummy value first sets fd.Symbol to the display unit used in
                    // the column header.
                    fd.Convert(1, FloatingDot.Units.AirTemperature);
                    stepDescriptionTable.Columns[1].HeaderText = zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "tempAir", language);
                    stepDescriptionTable.Columns[1].HeaderUnit = fd.Symbol;

                    stepDescriptionTable.Columns[2].HeaderText = zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    stepDescriptionTable.Columns[2].HeaderUnit = zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);

                    fd.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    stepDescriptionTable.Columns[3].HeaderText = zentaVio.Generic.GetLocalizedString(ResourceManagers.Selection, "EER", language);
                    stepDescriptionTable.Columns[3].HeaderUnit = fd.Symbol;

                    TableRow newRow = stepDescriptionTable.NewRow();

                    // The rows are 100% at 35 °C weighted 1, 75% at 27 °C weighted 42, 50% at 19
                    // °C weighted 45 and 25% at 13 °C weighted 12. The weights add up to 100.
                    newRow[0].Cell.Add("100");
                    fd.Convert(35, FloatingDot.Units.AirTemperature);
                    newRow[1].Cell.Add(fd.ToString());
                    newRow[2].Cell.Add("1");
                    fd.Convert(efficiencyData[0], FloatingDot.Units.CoolingCOP_chiller);
                    newRow[3].Cell.Add(fd.ToString());

                    stepDescriptionTable.Rows.Add(newRow);

                    newRow = stepDescriptionTable.NewRow();

                    newRow[0].Cell.Add("75");
                    fd.Convert(27, FloatingDot.Units.AirTemperature);
                    newRow[1].Cell.Add(fd.ToString());
                    newRow[2].Cell.Add("42");
                    fd.Convert(efficiencyData[1], FloatingDot.Units.CoolingCOP_chiller);
                    newRow[3].Cell.Add(fd.ToString());

                    stepDescriptionTable.Rows.Add(newRow);

                    newRow = stepDescriptionTable.NewRow();

                    newRow[0].Cell.Add("50");
                    fd.Convert(19, FloatingDot.Units.AirTemperature);
                    newRow[1].Cell.Add(fd.ToString());
                    newRow[2].Cell.Add("45");
                    fd.Convert(efficiencyData[2], FloatingDot.Units.CoolingCOP_chiller);
                    newRow[3].Cell.Add(fd.ToString());

                    stepDescriptionTable.Rows.Add(newRow);

                    newRow = stepDescriptionTable.NewRow();

                    newRow[0].Cell.Add("25");
                    fd.Convert(13, FloatingDot.Units.AirTemperature);
                    newRow[1].Cell.Add(fd.ToString());
                    newRow[2].Cell.Add("12");
                    fd.Convert(efficiencyData[3], FloatingDot.Units.CoolingCOP_chiller);
                    newRow[3].Cell.Add(fd.ToString());

                    stepDescriptionTable.Rows.Add(newRow);

                    notes.Add(stepDescriptionTable);
                }

            }
            return notes;
        }

        /// <summary>
        /// Keeps the air temperature box within the limits. The box value is rounded to 5 decimals
        /// before the check, so tiny floating errors at a bound are not reset.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            var minimumValue = COOLING_AIR_MIN;
            var maximumValue = COOLING_AIR_MAX;
            var value = COOLING_AIR;
            var boxValue = Math.Round(tbox.value, 5);

            // In Checking mode the limits are the lowest MinY and highest MaxY over all cooling
            // envelopes of the current configuration.
            if (selType == eSelectionType.Checking)
            {
                var areas = loadEnvelopes(eCalcWhere.Cooling);

                minimumValue = areas.Min(envelope => envelope.MinY());
                maximumValue = areas.Max(envelope => envelope.MaxY());
            }

            // Applied after the envelope limits, so heat recovery "T" lowers the minimum to 0 in
            // either mode.
            if (unitConfig.IsValue("heat_recovery", "T"))
            {
                minimumValue = 0.0;
            }

            // An out-of-range value is replaced by the Setup default of 35, not clamped to the
            // nearer bound.
            if (boxValue < minimumValue | boxValue > maximumValue)
            {
                tbox.value = value;
            }

            tbox.minimum_value = minimumValue;
            tbox.maximum_value = maximumValue;
        }

        /// <summary>
        /// Keeps the leaving water box within the limits. It works like UpdateCoolTBS but uses the
        /// envelopes' X axis.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            var minimumValue = COOLING_WATER_OUT_MIN;
            var maximumValue = COOLING_WATER_OUT_MAX;
            var value = COOLING_WATER_OUT;
            var boxValue = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                minimumValue = loadEnvelopes(eCalcWhere.Cooling).Min(envelope => envelope.MinX());

                // For applications "Y" and "Z", the maximum becomes the first slicer of that
                // application's valve, and the same value becomes the reset value.
                if (unitConfig.IsValue("application", "Y") | unitConfig.IsValue("application", "Z"))
                {
                    maximumValue = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                    value = maximumValue;
                }
            }

            if (boxValue < minimumValue | boxValue > maximumValue)
            {
                tbox.value = value;
            }

            tbox.minimum_value = minimumValue;
            tbox.maximum_value = maximumValue;
        }

        /// <summary>
        /// Calculates all the working mode available for the given unit
        /// </summary>
        private void calcWorkingModes()
        {
            // Cooling inputs combine the nominal data loaded in GetUnitData with the Setup
            // defaults and polynomials picked for the current air temperature.
            var cooling = new AirToWater.UnitInfo();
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
            cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // Heating is never calculated for this cooling-only range.
            AirToWater.UnitInfo heating = null;

            // Always created and passed to AirToWater, but filled only when recovery is requested.
            AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();

            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    recovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
                }
                else
                {
                    recovery.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    recovery.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                }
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

            var unit = new AirToWater(cooling, heating, null, recovery, nominalVolt, unitVolt, ke.CalculationRule);
            unit.IsVBlock = true;
            unit.SkipStatusOnErrors = SkipStatusOnErrors;
            // Writes its results into ke. The messages it collects are copied onto ke afterwards.
            unit.Run(ke);

            DCPXon = unit.IsDCPactive;

            ke.Messages.AddRange(unit.Messages);

            // Set from curve "0" before the mode check, so it is filled even when part-load is
            // skipped.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();
            if (CalculationMode == SelectionCalculationMode.None) return;

            var key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The first part-load point is overwritten with the nominal capacity and power before
            // the part-load calculation. The pumps are passed as a deep copy so that calculation
            // works on its own list.
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2, ke.Results.Cooling.PartLoadData,
                                         ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling);
            }
        }

        /// <summary>
        /// Picks the X input for the polynomial: the air dry temperature for cooling and partial
        /// recovery, the recovery leaving water for total recovery, and NaN for any other type.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double externalAirValue;
            switch (unitType)
            {
                case ePolyType.CoolingAbsorbed:
                case ePolyType.CoolingCapacity:
                case ePolyType.PartialRecoveryCapacity:
                    externalAirValue = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.TotalRecoveryCapacity:
                case ePolyType.TotalRecoveryAbsorbed:
                    externalAirValue = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    break;
                default:
                    externalAirValue = double.NaN;
                    break;
            }

            // Called with the engine's own code, so when unlinked it rewrites that same code and
            // does not switch units.
            var key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2, unitType, 0, externalAirValue);
        }

        /// <summary>
        /// Plumbing "00" loads no pumps and leaves currents untouched. Otherwise pumps are looked
        /// up by model, plumbing key and unitVolt.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

            foreach (var p in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum current is added only to values already above zero. For
                // example, FLA 120 with two 5 A pumps gives 130, while an FLA of 0 stays 0.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                }

                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                }
            }

            // No pumps found for the plumbing option adds a message flagged as not clearable.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage()
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }

        /// <summary>
        /// Uses the engine's current size, application and version combined with fan group. The
        /// overload below also serves GetAvailableUnits with candidate values.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"),
                                 BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                 unitConfig.GetKey("application"),
                                 operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, eCalcWhere operationMode)
        {
            var r = zentaVio.Generic.LoadEnvelopes(unitCode,
                                                   unitSize,
                                                   unitVersion,
                                                   operationMode,
                                                   eCalcWhere.None);

            // Each envelope is split at the application's valve slicers and tagged with its
            // envelope index.
            var valve = tValves.Find(unitApplication);
            foreach (var e in r)
            {
                e.SplitFromXvalue(valve.Slicers, valve.EnvelopeIndex);
            }

            // Heat recovery is read from the engine's current configuration, not from the
            // arguments. With "D", the envelope tagged "dcp" is merged into the first standard
            // envelope and then removed, but only when both exist.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                var dcpArea = r.Find(env => env.Tag == "dcp");

                var nDcp = r.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                {
                    if (nDcp != null & dcpArea != null)
                    {
                        nDcp.MergeWith(dcpArea);
                        r.Remove(dcpArea);//Rimuovi l'area che è stata fusa
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// The first value of curve "0" becomes the IPLV stored in calcWorkingModes.
        /// </summary>
        private double GetEfficiencyRatio()
        {
            /* EER */
            var data = GetEfficiencyData("0", "0");
            return data[0];
        }

        /// <summary>
        /// Looks up by size and version only. Fan group and application do not affect these values.
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), curve_type, sp_type);
        }
    }
}
