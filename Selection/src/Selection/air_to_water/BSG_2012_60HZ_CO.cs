/*
 * Selects and rates a cooling-only air-condensed chiller from a commercial code. A ConfigEngine
 * parses the code into option keys such as size, version, power_supply, fan_group, application,
 * plumbing, heat_recovery and coil, and these keys drive every database lookup of unit data,
 * polynomials, envelopes, pumps and efficiency diagrams. Init must run first; it binds the engine
 * and resets the default working limits. GetUnitData keeps the loaded data in the shared ke
 * record, keyed by the last commercial code, and then can run calcWorkingModes, which feeds
 * AirToWater and fills the part-load results. The other overrides reuse the same engine and ke
 * state to clamp input controls, return envelopes, search matching units and build documents and
 * notes.
 */
namespace Selection.air_to_water
{
    using Aldenex.ChillerSelector;
    using static Aldenex.ChillerSelector.Calculator;
    using static Aldenex.ChillerSelector.Calculator.UnitInfos;
    using Aldenex.Configurator;
    using zentaVio;
    using static PageDocument.Document;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using static zentaVio.FloatingDot;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

    /// <summary>
    /// Specializes _Base for one product line: it overrides the selection hooks and keeps state
    /// across calls in the inherited unitConfig, ke, part_load and DCPXon members.
    /// </summary>
    internal class BSG_2012_60HZ_CO : _Base
    {
        /// <summary>
        /// Supply voltage chosen from the power_supply key in GetUnitData; it is passed to
        /// AirToWater and to the pump lookup. In this class nominalVolt always receives the same
        /// value.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking makes UpdateCoolTBS and UpdateCoolTWout take their limits from the unit's
        /// envelopes instead of the fixed defaults from Setup.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Compared with unitDS.CommercialCode at the start of GetUnitData to decide whether ke can
        /// be reused or must be reloaded from the database.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Initialize parameters for the selection
        /// </summary>
        /// <param name="unit_code">The unit code used to initialize the unit configurator</param>
        /// <param name="commercial_code">The commercial code used to initialize the unit configurator</param>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // isEngineLinked is false in this overload, so this class owns the engine and pushes
            // each commercial code it receives into it in later calls.
            this.unitCode = unit_code;
            this.selType = sel_type;

            this.unitConfig = new ConfigEngine(unit_code);
            // Only Checking sets BindToMatches; the other Init overload reverses this mapping to
            // recover selType from an existing engine.
            this.unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;

            // Setup runs last, so calling Init again discards earlier part-load state and restores
            // every default limit.
            this.Setup();
        }

        /// <summary>
        /// Uses an engine owned by the caller. Because isEngineLinked is true, later methods never
        /// set CommercialCode on it, so the engine must already hold the code being worked on.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode;
            this.selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            this.unitConfig = engine;
            this.isEngineLinked = true;

            this.Setup();
        }

        private void Setup()
        {
            // A fresh partLoad is created on every setup, so part-load results from a previous
            // unit do not carry over.
            this.part_load = new partLoad();
            // initializing the default working limits
            this.COOLING_AIR_MIN = -10;
            // Each default sits inside its min/max pair. These defaults are what the Update*
            // methods fall back to when a control value lies out of range.
            this.COOLING_AIR_MAX = 50;
            this.COOLING_AIR = 35;
            this.COOLING_WATER_OUT_MIN = -8;
            this.COOLING_WATER_OUT_MAX = 15;
            // With an outlet of 7 and a DT of 5, GetUnitData sets the reference water inlet to 7 +
            // 5 = 12.
            this.COOLING_WATER_OUT = 7;
            this.COOLING_WATER_DT_MIN = 3.5;
            this.COOLING_WATER_DT_MAX = 10;
            this.COOLING_WATER_DT = 5;
            this.RECOVERY_WATER_OUT_MIN = 40;
            this.RECOVERY_WATER_OUT_MAX = 55;
            this.RECOVERY_WATER_OUT = 45;
            this.RECOVERY_WATER_DT_MIN = 3;
            this.RECOVERY_WATER_DT_MAX = 15;
            this.RECOVERY_WATER_DT = 5;
            this.UnitInfo.Family = Families.AirCondensed;
            this.UnitInfo.Type = Types.CoolingOnly;
            // These UnitInfo settings are fixed for the class and do not depend on the commercial
            // code.
            this.UnitInfo.DisableEN14511 = true;   
        }

        /// <summary>
        /// Two paths: if the code equals oldComCode, the data already in ke is reused. Otherwise
        /// the code is parsed, voltage is chosen, and the DB values, reference temperatures,
        /// drawing name and pumps are loaded into ke. Both paths then optionally calculate, update
        /// the working weight and hand ke back through unitDS. The result is false on a parse or
        /// load failure, on messages found while copying, on a recovery inlet below 35, or when ke
        /// ends with error messages.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // A linked engine is never re-coded here; an unlinked one is set again because
                // other calls may have moved it to another code.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // ke is passed by reference. If ke then holds any messages, they are given to
                    // unitDS and the method fails before calculating.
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
                ke = unitDS;    // local copy used to update and then check values into the calling function
                // oldComCode is stored before the parsing and database checks below and cleared
                // again if either fails, so the next call with the same code loads it again.
                oldComCode = unitDS.CommercialCode;

                // Parsing happens when the code is assigned; the GetKey calls below read the keys
                // of this parsed code.
                if (!this.isEngineLinked)
                    this.unitConfig.CommercialCode = ke.CommercialCode;

                // The size key is read before the parse result is checked. If parsing failed, the
                // method returns at the next step anyway.
                ke.UnitSize = unitConfig.GetKey("size");

                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.ClearData();

                // Mapping of power_supply to volts: "5" or "6" gives 220, "4" or "7" gives 440,
                // and any other key, including one not set, gives 380.
                switch (this.unitConfig.GetKey("power_supply"))
                {
                    case "5":
                    case "6":
                        this.unitVolt = 220;
                        this.nominalVolt = 220;
                        break;
                    case "4":
                    case "7":
                        this.unitVolt = 440;
                        this.nominalVolt = 440;
                        break;
                    default:
                        this.unitVolt = 380;
                        this.nominalVolt = 380;
                        break;
                }

                // LOAD VALUES FROM DB
                if (!ke.LoadValues(
                        Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("power_supply"))
                        , Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("fan_group"))
                        , Generic.BuildDbVersion(this.unitConfig.GetKey("application"), this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing"))
                        , this.unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("version"))
                        , this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("version")
                        , Generic.BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("power_supply"))
                        , this.unitConfig.GetKey("version")
                        , Generic.BuildDbVersion(this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing"))
                        , string.Empty
                ))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // initializing file's data not contained into the DB
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet is outlet plus DT, e.g. 7 + 5 = 12 with the defaults.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = this.COOLING_WATER_OUT + this.COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = this.COOLING_WATER_OUT;

                // drawing file
                ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{(ke.GeneralData.Cooling.AirExchanger.Number > 10 ? "i" : "e")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                // loading plumbing data
                this.loadPlumbingData();

                // For coil values I, R or S, weights and charges are blanked. A zero Weight_empty
                // also blocks the working-weight update further down, which needs it above zero.
                if (this.unitConfig.IsValue("coil", "I") || this.unitConfig.IsValue("coil", "R") || this.unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
                // fan_group J zeroes both weights but leaves the gas and oil charges as loaded.
                if (this.unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Runs on both the reload and the cached path, so a cached unit is still recalculated
            // with the conditions now in ke.
            if (CalculateToo)
            {
                // Only heat_recovery D combined with application Y or Z is checked. Example: inlet
                // 32 gives the TooLowInletTemp_Recovery message and false, while inlet 40 passes
                // and gets the note below.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            // The message goes to unitDS.Messages, and the return comes before
                            // unitDS is reassigned from ke.
                            unitDS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }

                        // Added each time the inlet check passes, so the note goes with every
                        // accepted Y/Z partial-recovery case.
                        ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                this.calcWorkingModes();
            }

            // updating weight_working
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                        ke.GeneralData.Weight_working = 0;
                    else
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                }
            }

            // update unitDS with local copy
            unitDS = ke;

            // Only error-level messages fail the call; warnings in ke still return true.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns (model, version) keys for polynomial lookups, or two empty strings when Init
        /// hasn't run or the code fails to parse. Only Cooling mode with fan_group J changes the
        /// version key, to BuildDbVersion(version, fan_group); every other mode uses the plain
        /// version.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (this.unitCode == null || this.unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!this.isEngineLinked)
            {
                // Side effect: an unlinked engine is moved to this code, which also changes what
                // later GetKey calls in the class return.
                this.unitConfig.CommercialCode = commercialCode;
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string model_search = unitConfig.GetKey("model");
            string version_search = unitConfig.GetKey("version");

            if (mode == partLoad.OperatingMode.Cooling)
                if (unitConfig.IsValue("fan_group", "J"))
                    version_search = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            return Tuple.Create(model_search, version_search);
        }

        /// <summary>
        /// Expects at least two controls: index 0 is clamped as air temperature, index 1 as
        /// chilled-water outlet temperature.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            this.UpdateCoolTBS(ctrls[0]);
            this.UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// When the engine is linked and holds a different code, the check below fails and the base
        /// implementation is used. The extra parameters are not passed on.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                this.unitConfig.CommercialCode = commercialCode;

            if (this.unitConfig.CommercialCode == commercialCode)
                return this.loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists unit variants whose version matches the requested keys, whose capacity falls in
        /// the asked range and whose cooling envelope covers the requested water outlet
        /// temperature. Nothing is returned unless "air_chiller" is among the keys. Each result
        /// pairs UnitCode with UnitName followed by all option tags of the matching configuration.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> retval = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("air_chiller"))
                return retval;

            DataTable choosen;                          // filtered DataTable containing the searched data
            List<string> versions = new List<string>();          // possible versions available
            Tuple<int, int> capacity = new Tuple<int, int>(0, 0);           // range of product capacity

            // PRE-FILTERING

            // adding standard version
            if (searchedKeys.Contains("version-standard"))
                versions.Add("°");

            // adding the high efficiency version
            if (searchedKeys.Contains("version-highefficiency"))
            {
                versions.Add("A");
                versions.Add("U");
            }

            // adding the ultralow noise version
            if (searchedKeys.Contains("version-lownoise-standard"))
            {
                versions.Add("L");
            }

            // adding the ultralow noise high efficiency version
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versions.Add("E");
                versions.Add("N");
            }

            // Each raw version code is passed through BuildDbVersion before the range lookup, so
            // the codes match the database version format.
            for (int i = 0; i < versions.Count; i++)
                versions[i] = Generic.BuildDbVersion(versions[i]);

            // capacity range
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacity = new Tuple<int, int>(
                          referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                          , referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                      );

            // A capacity of (0, 0) is used when no capacity was asked.
            choosen = Generic.FindUnitRange(this.unitCode, versions.ToArray(), capacity);

            if (choosen == null || choosen.Rows.Count == 0)
                return retval;

            // MAIN ANALYSIS

            List<string> mUnit = this.unitConfig.GetChosenOptions();             // used to store a unit
            bool unitFound = false;

            foreach (DataRow r in choosen.Rows)
            {
                // Index 0 of the option list is written as the size, while the other keys are
                // located through GetKeyIndex.
                mUnit[0] = r["Size"].ToString();
                mUnit[this.unitConfig.GetKeyIndex("version")] = r["Version"].ToString();

                foreach (string fan in this.unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Fan option "M" is never offered as a candidate.
                    if (fan == "M")
                        continue;

                    // Reset for each fan, so at most one application, the first that passes, is
                    // recorded per size, version and fan combination.
                    unitFound = false;
                    mUnit[this.unitConfig.GetKeyIndex("fan_group")] = fan;

                    foreach (string application in this.unitConfig.GetKeyOptionList("application"))
                    {
                        if (unitFound)
                            continue;

                        mUnit[this.unitConfig.GetKeyIndex("application")] = application;

                        // The envelope X axis is water outlet temperature, the same axis
                        // UpdateCoolTWout uses for its limits. Note that loadEnvelopes still reads
                        // heat_recovery from the engine's current code, not from the candidate.
                        if (!this.unitConfig.CheckConfiguration(mUnit))
                            continue;

                        // envelopes check
                        if (!this.loadEnvelopes(mUnit[this.unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(mUnit[this.unitConfig.GetKeyIndex("application")], mUnit[this.unitConfig.GetKeyIndex("version")], mUnit[this.unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Cooling)
                                .IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            continue;

                        // found
                        retval.Add(item: new Tuple<string, string>(
                                this.unitConfig.UnitCode, this.unitConfig.UnitName + string.Join("", mUnit.ToArray())      // combination of tags
                            )
                        );
                        unitFound = true;
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// True for fan_group J or for versions L, E or N; any one of these is enough.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return this.unitConfig.IsValue("fan_group", "J")
                || this.unitConfig.IsValue("version", "L")
                || this.unitConfig.IsValue("version", "E")
                || this.unitConfig.IsValue("version", "N");
        }

        /// <summary>
        /// Returns null until GetUnitData has filled ke. DCPXon comes from the last
        /// calcWorkingModes run, so it reflects the latest calculation only.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (this.ke == null || this.unitConfig == null)
                return null;

            // With fan_group J, neither accessory is reported. Otherwise versions L, E and N
            // report only the fan accessory, and for other versions DCPXon turns on both flags.
            bool hasFantAccessory = !this.unitConfig.IsValue("fan_group", "J")
                                    && (this.DCPXon || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));

            bool hasDCPXAccessory = this.DCPXon
                                    && (!this.unitConfig.IsValue("fan_group", "J")
                                        && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N"));

            // Plumbing "00" passes null instead of the plumbing key, so the document is built
            // without it.
            return Generic.GetTechnicalDocument(language, this.unitConfig, "model", hasFantAccessory, hasDCPXAccessory, this.hasOptionalXP10
                , this.ke.Results.Cooling.Capacity
                , this.ke.Results.Cooling.AirExchanger.DryTemperature
                , this.ke.Results.Cooling.WaterExchanger.InletTemperature
                , this.ke.Results.Cooling.WaterExchanger.OutletTemperature
                , this.ke.GeneralData.CoolingCircuit.CircuitNumber, this.ke.GeneralData.CoolingCircuit.CompressorNumber, this.ke.GeneralData.Cooling.AirExchanger.Number
                , this.ke.GeneralData.WaterExchanger.Connections(), this.unitConfig.IsValue("plumbing", "00") ? null : "plumbing", this.ke.Results.Cooling.Pumps.Count
                , this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, this.ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity
                , this.ke.GeneralData.WaterExchanger.HydroKit.TankNumber, this.ke.GeneralData.WaterExchanger.HydroKit.TankCapacity
                , mSystem_converter
            );
        }

        /// <summary>
        /// With warningOnly, returns text notes for the current configuration. Otherwise it returns
        /// the part-load efficiency table, or an empty list when ke isn't loaded or any EER value
        /// is zero.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> retval = new List<baseElement>();

            if (this.ke == null)
                return retval;

            if (warningOnly)
            {
                // notes on partial recovery only operating field
                if (this.unitConfig.IsValue("heat_recovery", "D") && this.unitConfig.IsValue("application", "Z"))
                {
                    retval.Add(item: new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }

                // notes on partial heat recovery
                if (this.unitConfig.IsValue("heat_recovery", "D") && !this.ke.Results.Recovery.ToDo)
                {
                    retval.Add(item: new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                if (this.DCPXon)
                    retval.Add(item: new FormattedText($"{string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")}"));

                if (this.unitConfig.IsValue("heat_recovery", "T") && !this.unitConfig.IsValue("plumbing", "00"))
                    retval.Add(item: new FormattedText($"{Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_TotalRecoveryAndHydronicKit", language)}"));
            }
            else
            {
                // Table on European Efficiency
                double[] EERs = this.GetEfficiencyData("1", "0");
                // Curve type "1" must return at least four values, one per load step; the table is
                // built only when all four are non-zero.
                if (EERs[0] != 0 && EERs[1] != 0 && EERs[2] != 0 && EERs[3] != 0)
                {
                    // The converter is set to the caller's measurement system and language, so
                    // temperatures and EERs are shown in the chosen units.
                    FloatingDot unitConverter = new FloatingDot();
                    unitConverter.SetConversions(this.mSystem_converter);
                    unitConverter.SetLocalization(language);
                    unitConverter.ParseCertifications(this.ke.Certifications);

                    TableRow pRow;
                    Table pTable = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    pTable.Margin = new Padding(0, 0, 0, 25);
                    pTable.BorderedRows = true;
                    pTable.ShowHeaderText = true;

                    // adding columns
                    pTable.Columns.Add(new TableTextColumn("step", 25));
                    pTable.Columns.Add(new TableTextColumn("air", 25));
                    pTable.Columns.Add(new TableTextColumn("weight", 25));
                    pTable.Columns.Add(new TableTextColumn("eer", 25));

                    pTable.Columns[0].HeaderText = valnoLio.Selection.PartLoad_LoadSteps;
                    pTable.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    // Converting a dummy value only serves to read the unit Symbol for the column
                    // header.
                    unitConverter.Convert(1, Units.AirTemperature);
                    pTable.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    pTable.Columns[1].HeaderUnit = unitConverter.Symbol;

                    pTable.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    pTable.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    unitConverter.Convert(1, Units.CoolingCOP_chiller);
                    pTable.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    pTable.Columns[3].HeaderUnit = unitConverter.Symbol;

                    // adding rows
                    pRow = pTable.NewRow();
                    // Four fixed rows: load 100/75/50/25 %, air 35/27/19/13 converted to display
                    // units, weighting 1/42/45/12 (summing to 100), and EERs[0] to EERs[3] in that
                    // order.
                    pRow[0].Cell.Add("100");
                    unitConverter.Convert(35, Units.AirTemperature);
                    pRow[1].Cell.Add(unitConverter.ToString());
                    pRow[2].Cell.Add($"1");
                    unitConverter.Convert(EERs[0], Units.CoolingCOP_chiller);
                    pRow[3].Cell.Add(unitConverter.ToString());
                    pTable.Rows.Add(pRow);

                    pRow = pTable.NewRow();
                    pRow[0].Cell.Add("75");
                    unitConverter.Convert(27, Units.AirTemperature);
                    pRow[1].Cell.Add(unitConverter.ToString());
                    pRow[2].Cell.Add($"42");
                    unitConverter.Convert(EERs[1], Units.CoolingCOP_chiller);
                    pRow[3].Cell.Add(unitConverter.ToString());
                    pTable.Rows.Add(pRow);

                    pRow = pTable.NewRow();
                    pRow[0].Cell.Add("50");
                    unitConverter.Convert(19, Units.AirTemperature);
                    pRow[1].Cell.Add(unitConverter.ToString());
                    pRow[2].Cell.Add($"45");
                    unitConverter.Convert(EERs[2], Units.CoolingCOP_chiller);
                    pRow[3].Cell.Add(unitConverter.ToString());
                    pTable.Rows.Add(pRow);

                    pRow = pTable.NewRow();
                    pRow[0].Cell.Add("25");
                    unitConverter.Convert(13, Units.AirTemperature);
                    pRow[1].Cell.Add(unitConverter.ToString());
                    pRow[2].Cell.Add($"12");
                    unitConverter.Convert(EERs[3], Units.CoolingCOP_chiller);
                    pRow[3].Cell.Add(unitConverter.ToString());
                    pTable.Rows.Add(pRow);

                    retval.Add(pTable);
                }
            }

            return retval;
        }

        #region Private Methods

        /// <summary>
        /// Updates given TextBox values
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            // Clamps the air-temperature control. In Selection mode the limits are -10 to 50. In
            // Checking mode they are the lowest MinY and highest MaxY over all cooling envelopes,
            // and heat_recovery T then lowers the minimum to 0. An out-of-range value is reset to
            // 35. Example: Checking limits 10 to 46 with an input of 48 give 35.
            double def_min = this.COOLING_AIR_MIN;
            double def_max = this.COOLING_AIR_MAX;
            double def_val = this.COOLING_AIR;

            // Rounding to five decimals keeps tiny floating-point noise from pushing a value at a
            // limit outside the range.
            double val = Math.Round(tbox.value, 5);

            if (this.selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling);

                def_min = envelopes.Min(x => x.MinY());
                def_max = envelopes.Max(x => x.MaxY());
            }

            // heat recovery allows 0 °C min
            if (this.unitConfig.IsValue("heat_recovery", "T")) def_min = 0;

            if (val < def_min | val > def_max)
                tbox.value = def_val;

            tbox.minimum_value = def_min;
            tbox.maximum_value = def_max;
        }

        /// <summary>
        /// Updates given TextBox values
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            // Same clamping for water outlet temperature, using the envelope X axis in Checking
            // mode. Example: envelopes spanning -5 to 12 with an input of 14 give 7, or 12 when
            // application is Z.
            double def_min = this.COOLING_WATER_OUT_MIN;
            double def_max = this.COOLING_WATER_OUT_MAX;
            double def_val = this.COOLING_WATER_OUT;

            double val = Math.Round(tbox.value, 5);

            if (this.selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling);

                def_min = envelopes.Min(x => x.MinX());
                def_max = envelopes.Max(x => x.MaxX());

                if (this.unitConfig.IsValue("application", "Z"))
                    def_val = def_max;
            }

            if (val < def_min | val > def_max)
                tbox.value = def_val;

            tbox.minimum_value = def_min;
            tbox.maximum_value = def_max;
        }

        /// <summary>
        /// Recalculate all unit data given recovery/not recovery with Aldenex.ChillerSelector.AirToWater
        /// </summary>
        private void calcWorkingModes()
        {
            // The polynomials are loaded at ke.Results.Cooling.AirExchanger.DryTemperature, so ke
            // must already hold the requested air temperature when this runs.
            AirToWater.UnitInfo cooling = new AirToWater.UnitInfo
            {
                WaterOut_temperature = this.COOLING_WATER_OUT,
                DT = this.COOLING_WATER_DT,
                DT_min = this.COOLING_WATER_DT_MIN,
                DT_max = this.COOLING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,
                Air_temperature = this.COOLING_AIR,
                coeff_capacity = this.loadPolyData(Generic.ePolyType.CoolingCapacity),
                coeff_power = this.loadPolyData(Generic.ePolyType.CoolingAbsorbed),
                envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling)
            };

            // Left with default values when no recovery is requested; AirToWater always receives a
            // recovery object, never null.
            AirToWater.UnitInfo recovery = new AirToWater.UnitInfo();

            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // Partial recovery uses only a capacity polynomial; no absorbed-power
                    // polynomial is loaded for it.
                    recovery.coeff_capacity = this.loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

                    // partial heat recovery requires different local conditions
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else
                {
                    recovery.coeff_capacity = this.loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    recovery.coeff_power = this.loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }

                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.Power = ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = this.RECOVERY_WATER_OUT;
                recovery.DT = this.RECOVERY_WATER_DT;
                recovery.DT_min = this.RECOVERY_WATER_DT_MIN;
                recovery.DT_max = this.RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // Both voltages come from the power_supply mapping in GetUnitData.
            AirToWater eng = new AirToWater(cooling, null, null, recovery, this.nominalVolt, this.unitVolt, ke.CalculationRule) { IsVBlock = true, HasOptionalXP10 = this.hasOptionalXP10, SkipStatusOnErrors = this.SkipStatusOnErrors };

            // Run writes its results into ke; DCPXon and the messages are read from the engine
            // afterwards.
            eng.Run(ke);

            // Stored for TechnicalDocument and GetNotes, which run after this calculation.
            this.DCPXon = eng.IsDCPactive;
            ke.Messages.AddRange(eng.Messages);

            // NoCalc stops after the base run, so IPLV and part-load data are not updated.
            if (this.CalculationMode == SelectionCalculationMode.NoCalc)
                return;

            Tuple<string, string> polySearch = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // IPLV is read from the efficiency diagram (curve "0"), not derived from the part-load
            // results below.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // Performance 4 part load
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                // Row 0 is overwritten with the full-load capacity and power before the part-load
                // calculation; the pumps are passed as a deep copy.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                this.part_load.Calculate4AHRI(this.unitCode, this.unitConfig.GetKey("size"), polySearch.Item1, polySearch.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling);
            }
        }

        /// <summary>
        /// Chooses the evaluation temperature and search keys by polynomial type. Cooling and
        /// partial recovery use the air dry temperature, and total recovery uses the recovery water
        /// outlet temperature. Any other type gets NaN and empty keys. Partial recovery searches
        /// with Heating mode, so it always uses the plain version key, even with fan_group J.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double T = 0;
            Tuple<string, string> polySearch;

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    {
                        T = ke.Results.Cooling.AirExchanger.DryTemperature;
                        polySearch = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                        break;
                    }
                case Generic.ePolyType.PartialRecoveryCapacity:
                    {
                        T = ke.Results.Cooling.AirExchanger.DryTemperature;
                        polySearch = this.PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
                        break;
                    }
                case Generic.ePolyType.TotalRecoveryCapacity:
                case Generic.ePolyType.TotalRecoveryAbsorbed:
                    {
                        T = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                        polySearch = this.PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                        break;
                    }
                default:
                    T = double.NaN;
                    polySearch = Tuple.Create(string.Empty, string.Empty);
                    break;
            }

            return Generic.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size")
                , polySearch.Item1, polySearch.Item2
                , unitType, 0, T, 0);
        }

        /// <summary>
        /// Load plumbing data given unit size and recovery mode
        /// </summary>
        private void loadPlumbingData()
        {
            // With plumbing "00" no pumps are loaded, and Pumps keeps what ke already held.
            if (unitConfig.IsValue("plumbing", "00")) return;

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(this.unitCode, null, this.unitConfig.GetKey("model"), null, this.unitConfig.GetKey("plumbing"), this.unitVolt);

            // add pump assorbiment to unit's data
            foreach (var pd in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum current is added only to FLA and LRA values that are already
                // above zero; a zero stays zero. Example: FLA 120 with two pumps of 4.5 gives 129.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += pd.MaximumInputCurrent;

                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += pd.MaximumInputCurrent;
            }

            // Marked not clearable, so this message stays on the unit; a lookup that yields no
            // pumps ends up recorded in ke.Messages.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Envelope version key is BuildDbVersion(application, version, fan_group) of the
            // engine's current code.
            return this.loadEnvelopes(this.unitConfig.GetKey("size"), Generic.BuildDbVersion(this.unitConfig.GetKey("application"), this.unitConfig.GetKey("version"), this.unitConfig.GetKey("fan_group")), operationMode);
        }
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            List<Envelope> envelopes = Generic.LoadEnvelopes(this.unitCode, unitSize, unitVersion, operationMode);

            // with partial heat recovery the DCP envelope is merged into the standard one
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                // Only the first envelope tagged "dcp" and the first Standard envelope are
                // considered. The merge needs both; otherwise the list is returned as loaded.
                Envelope DCP = envelopes.Find(env => env.Tag == "dcp");
                Envelope std = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);

                if (std != null & DCP != null)
                {
                    std.MergeWith(DCP);
                    envelopes.Remove(DCP);
                }
            }

            return envelopes;
        }

        #region size & related underlying diagrams

        /// <summary>
        /// Gets Energy Efficiency Ratio to the current unit
        /// </summary>
        private double GetEfficiencyRatio()
        {
            // The first value of the curve "0" diagram, used as IPLV in calcWorkingModes.
            return this.GetEfficiencyData("0", "0")[0];
        }

        /// <summary>
        /// Gets Energy Efficiency Ratio (European and SEER) data to the current unit at fixed temperatures
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            // Looked up by size and plain version only, so fan_group and application don't change
            // the result. GetNotes uses curve type "1" for the four EERs.
            return Generic.LoadGenericDiagram(this.unitCode, this.unitConfig.GetKey("size"), this.unitConfig.GetKey("version"), curve_type, sp_type);
        }
        #endregion
        #endregion
    }
}
