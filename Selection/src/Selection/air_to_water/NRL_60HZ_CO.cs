/*
 * Configures and evaluates one cooling-only air-to-water chiller range, unit code "NRL_60HZ", for
 * the selection program. Init binds a ConfigEngine and calls Setup, which fixes the temperature
 * limits and the thermostatic valve entries. GetUnitData reloads database values only when the
 * commercial code changes. On a reload it derives voltage, pump curve, drawing and pump data, then
 * runs calcWorkingModes, which feeds polynomial coefficients, envelopes and exchanger limits to an
 * AirToWater calculation. The fields ke, DVC, unitVersion, the voltages, showValveChange and
 * DCPXon carry results to GetNotes, TechnicalDocument and loadEnvelopes, so GetUnitData must run
 * before those.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Aldenex;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.AirToWater;

namespace Selection.air_to_water
{
    /// <summary>
    /// Implements the _Base contract for this range; every public override works on the single
    /// ConfigEngine held in unitConfig.
    /// </summary>
    class NRL_60HZ_CO : _Base 
    {
        #region Variables
        
            /// <summary>
            /// Cache key for GetUnitData. A matching code skips the database reload, and every load
            /// failure clears it so the next call with the same code reloads.
            /// </summary>
            string oldComCode = string.Empty; 
   
            /// <summary>
            /// Two curve slots. Slot 1 gets pump curve "7" or "8" in GetUnitData and is read by
            /// calcWorkingModes for the K coefficient. Slot 0 gets curve "1" in GetNotes for the
            /// part-load table.
            /// </summary>
            private Generic.ISDIAGRAMS[] DVC = new Generic.ISDIAGRAMS[2];
            /// <summary>
            /// Filled in Setup with one entry per application letter. loadEnvelopes and
            /// UpdateCoolTwout look entries up by the current application key.
            /// </summary>
            private ThermostaticValveCollection tValves = new ThermostaticValveCollection();
            /// <summary>
            /// Set from the configuration database on each reload. GetNotes also uses it for its
            /// curve read, so GetNotes(false) depends on an earlier GetUnitData.
            /// </summary>
            private string unitVersion;
            /// <summary>
            /// Set together with nominalVolt from the power_supply key, so both always hold the
            /// same value here. It selects the pump list and is passed to AirToWater.
            /// </summary>
            private int unitVolt;

                 /// <summary>
                 /// Passed to AirToWater alongside unitVolt.
                 /// </summary>
                 int nominalVolt;
            /// <summary>
            /// Checking narrows the limits in UpdateCoolTBS and UpdateCoolTwout; Selection keeps
            /// the Setup ranges.
            /// </summary>
            private Generic.eSelectionType selType;
            /// <summary>
            /// Set by loadEnvelopes when valve "X" meets an outlet temperature below its first
            /// slicer. GetNotes turns it into the alert_valveX warning.
            /// </summary>
            private bool showValveChange;
        #endregion

//================================================================0
        #region Public Methods

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // The engine is created here and owned by this object, so isEngineLinked is false and
            // later calls write the commercial code into it themselves. BindToMatches is true only
            // for checking.
            unitCode = "NRL_60HZ";
            selType = sel_type; 
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// The engine is shared with the caller. The selection type is read from its BindToMatches,
        /// and isEngineLinked stops the other methods from overwriting its commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "NRL_60HZ";
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets the ranges and defaults used both for clamping user input in the Update* methods
        /// and as inputs to calcWorkingModes.
        /// </summary>
        void Setup()
        {
            COOLING_AIR_MIN = -10; // <-- °C 
            COOLING_AIR_MAX = 46; // <-- °C 
            COOLING_AIR = 35; // <-- °C 

            COOLING_WATER_OUT_MIN = -8; // <-- °C 
            COOLING_WATER_OUT_MAX = 18; // <-- °C 
            COOLING_WATER_OUT = 6.7; // <-- °C 
            COOLING_WATER_DT_MIN = 3; // <-- °C 
            COOLING_WATER_DT_MAX = 10; // <-- °C 
            // With the default outlet of 6.7, this gives a reference inlet of 6.7 + 5.56 = 12.26
            // °C in GetUnitData.
            COOLING_WATER_DT = 5.56; // <-- °C 

            RECOVERY_WATER_OUT_MIN = 35; // <-- °C 
            RECOVERY_WATER_OUT_MAX = 65; // <-- °C 
            RECOVERY_WATER_OUT = 50;// <-- °C 
            RECOVERY_WATER_DT_MIN = 3; // <-- °C 
            RECOVERY_WATER_DT_MAX = 15; // <-- °C 
            RECOVERY_WATER_DT = 5; // <-- °C 

            // Declares the family and type as air-condensed and cooling-only, and sets
            // DisableEN14511 to true.
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
            UnitInfo.DisableEN14511 = true;

            showValveChange = false;
            // One entry each for application "°", "X" and "Y". The numeric arguments are passed as
            // given and not interpreted in this class.
            tValves.Add(new ThermostaticValve("°", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }

        /// <summary>
        /// Has a cached branch and a reload branch, chosen by oldComCode. The optional calculation
        /// follows, then the IPLV swap and the certification trim. Finally ke is handed back
        /// through unitDS. Returns true only when the resulting messages hold no errors.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {                    
                    // ke is passed by ref so the call can refresh it from the incoming data set.
                    // Any message left in ke afterwards is copied to unitDS and ends the call with
                    // false.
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
                // ke takes the incoming data set. Recording its code here makes the next call with
                // the same code take the cached branch.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked) { unitConfig.CommercialCode = ke.CommercialCode; }

                // The size is stored before the parse check below, so it is set even when parsing
                // fails.
                ke.UnitSize = unitConfig.GetKey("size");

                // A code that cannot be parsed stops here, before the version lookup and data
                // clearing. oldComCode is cleared, so a later call with the same code loads again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                { oldComCode = string.Empty; return false; }

                // Read only after the code parsed; the curve and value lookups below all use this
                // version.
                unitVersion = unitConfig.ReadDbSearchVersion();

                // Cleared before LoadOldValues so stale values from a previous unit do not survive
                // the reload.
                ke.ClearData();

                // "6" maps to 230 V and "8" to 575 V. Any other key, including an unexpected one,
                // falls to 460 V.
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
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }

                // The two arrays are passed as given. On failure a non-clearable DataLoading
                // message is added and the cache is cleared so a retry reloads.
                if (!ke.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery"), new double[] { COOLING_WATER_DT, 5, 5, 5 }, new double[] { 9.48, 9.5, 42.5, 52.5 }))
                {
                    ke.Messages.Add(new Generic.CalculationMessage()
                    {
                        message = Generic.eCalcMessages.DataLoading,
                        Clearable = false
                    });
                   
                    oldComCode = string.Empty;
                    return false;
                }

                // Reference cooling conditions come from the Setup defaults: air 35 °C, water in
                // 12.26 °C and water out 6.7 °C.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;


                // Plumbing 01/P1/02/P2 reads pump curve "7" and 03/P3/04/P4 reads "8" into DVC[1].
                // Any other code, such as "00", reads nothing and leaves DVC[1] unchanged.
                switch (unitConfig.GetKey("plumbing"))
                {
                    case "01":
                    case "P1":
                    case "02":
                    case "P2":
                        if (!Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[1], "7"))
                        {
                            ke.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.EffectivePressure_Pump });
                            oldComCode = string.Empty;
                            return false;
                        }
                        break;
                    case "03":
                    case "P3":
                    case "04":
                    case "P4":
                        if (!Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[1], "8"))
                        {
                            ke.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.None, message = Generic.eCalcMessages.EffectivePressure_Pump });
                            oldComCode = string.Empty;
                            return false;
                        }
                        break;
                }

                // RECESSED FANS - SIZES 15-20-25-30-35
                if (unitConfig.IsSizeEqualToOrLessThan("035")) { ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"); }
                // INLINE FANS - SIZES 40-50-65-75
                else if (unitConfig.IsSizeEqualToOrLessThan("075")) { ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"); }
                // SIZES 85-125 BASED ON VERSION
                else if (unitConfig.IsSizeEqualToOrLessThan("125"))
                {
                    // EXPOSED FANS
                    if (unitConfig.IsValue("version", "A") | unitConfig.IsValue("version", "E"))
                    { ke.GeneralData.Dimensions.DrawingName = string.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"); }
                    // INLINE FANS
                    else
                    { ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"); }
                }
                // SIZES 170-205 EXPOSED FANS
                else
                { ke.GeneralData.Dimensions.DrawingName = string.Format("Square_ExposedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"); }

                // Runs after unitVolt is set and after LoadOldValues has filled the electrical
                // data, because it selects pumps by voltage and adds their current to those
                // values. Running it only on reload keeps the currents from being added twice.
                loadPlumbingData();

                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    // Nessun radiatore dichiarato nel codice interno.
                    // Ignoro quello scritto sul DB.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
                if (unitConfig.IsValue("fan_group", "I"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Reset before the optional calculation, so a call with CalculateToo false leaves it
            // off; calcWorkingModes sets it from the calculation.
            DCPXon = false;
            if (CalculateToo)
            {
                // Partial recovery D with application Y or Z needs a recovery inlet of at least 35
                // °C. For example, 33 adds TooLowInletTemp_Recovery to unitDS and returns false
                // before the calculation and before unitDS = ke, while 35 passes with a note.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        
                        ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // Runs on both branches, so a cached call recalculates with the current inputs
                // without reloading data.
                calcWorkingModes();
            }

            //Forced by System to make it display IPLV.
            unitDS.GeneralData.Cooling.IPLV = unitDS.GeneralData.Cooling.ESEER;
            // The order matters: ESEER is copied into IPLV before being zeroed. This runs even
            // when CalculateToo is false.
            unitDS.GeneralData.Cooling.ESEER = 0;

            // Overrides the calculated DCP state for fan_group I, version E or heat recovery D.
            // The result feeds the DCPX note in GetNotes and the options in TechnicalDocument.
            if (unitConfig.IsValue("fan_group", "I")
                | unitConfig.IsValue("version", "E")
                | unitConfig.IsValue("heat_recovery", "D"))
            { DCPXon = false; }


            //AHRI CERTIFICATION
            if (unitConfig.IsSizeEqualToOrGreaterThan("080"))
            {
                // Sizes 080 and above, as ordered by the config engine, drop the AHRI-air-550
                // certification.
                ke.Certifications = Generic.RemoveCertification(ke.Certifications, "AHRI-air-550");
            }


            

            // The worked data goes back through the ref parameter. Every early return above skips
            // this step.
            unitDS = ke;


            // Warnings do not fail the call; only messages counted by HasErrors do.
            return !unitDS.Messages.HasErrors();
        }



        /// <summary>
        /// Always false for this range.
        /// </summary>
        public override bool CanPartload()
        { return false; }

        /// <summary>
        /// The control order is fixed: index 0 air temperature, 1 water outlet, 2 recovery outlet.
        /// A list with fewer than three items throws.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // [02] TBS
            // [03] Twout
            // [04] Tw range
            if (!isEngineLinked) { unitConfig.CommercialCode = commercial_code; }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTwout(ctrls[1]);
            UpdateRecTwRange(ctrls[2]);
        }

        /// <summary>
        /// Returns only the cooling envelope, whatever mode is asked for, and parameters are not
        /// used. When the engine is linked and holds another code, base handles the request.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(Generic.eCalcWhere.Cooling);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }


        /// <summary>
        /// Searches every size, each requested version (A, E), every fan_group option and every
        /// application option. For each size, version and fan group, the first application that
        /// passes CheckConfiguration and whose cooling envelope covers the reference outlet
        /// temperature adds one entry.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> tmpList = new List<Tuple<string, string>>();
            List<string> availableVersions = new List<string>();

            // Without "air_chiller", or with neither version key below, the result is an empty
            // list.
            if (!searchedKeys.Contains("air_chiller"))
                return tmpList;

            if (searchedKeys.Contains("version-highefficiency")) availableVersions.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) availableVersions.Add("E");


            if (availableVersions.Count == 0)
                return tmpList;

            // The chosen options are edited in place for each combination; slot 0 receives the
            // size.
            List<string> checkingCode = unitConfig.GetChosenOptions();
            bool foundIt = false;

            foreach (string _size in unitConfig.ReadSizeList())
            {
                checkingCode[0] = _size;

                foreach (string _version in availableVersions)
                {
                    checkingCode[unitConfig.GetKeyIndex("version")] = _version;

                    foreach (string _application in unitConfig.GetKeyOptionList("fan_group"))
                    {
                        // Reset per fan group, so at most one application is listed for each size,
                        // version and fan group.
                        foundIt = false;
                        checkingCode[unitConfig.GetKeyIndex("fan_group")] = _application;

                        foreach (string _pl in unitConfig.GetKeyOptionList("application"))
                        {
                            if (!foundIt)
                            {
                                checkingCode[unitConfig.GetKeyIndex("application")] = _pl;

                                if (unitConfig.CheckConfiguration(checkingCode))
                                {
                                    // loadEnvelopes also resets showValveChange and reads ke, so
                                    // this search can change the valve warning state. The outlet
                                    // temperature is cast to float for the x-axis range test.
                                    if (loadEnvelopes(checkingCode[unitConfig.GetKeyIndex("size")], checkingCode[unitConfig.GetKeyIndex("application")], checkingCode[unitConfig.GetKeyIndex("fan_group")], Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                                    {
                                        // The entry pairs the unit code with the unit name
                                        // followed by the joined option codes.
                                        tmpList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", checkingCode.ToArray())));
                                        foundIt = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return tmpList;
        }

        /// <summary>
        /// True for fan_group J, heat recovery D or version E; the bitwise ORs evaluate all three
        /// checks.
        /// </summary>
        public override bool hasFanSpeedControl()
        { return unitConfig.IsValue("fan_group", "J") | unitConfig.IsValue("heat_recovery", "D") | unitConfig.IsValue("version", "E"); }
        #endregion //================================================2
        #region Creation Methods
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) { return null; }

            bool optFS = !unitConfig.IsValue("fan_group", "I") && (DCPXon | unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E"));
            bool optDCP = DCPXon && !unitConfig.IsValue("fan_group", "I") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "E");

            return Generic.GetTechnicalDocument(language, unitConfig, "model", optFS, optDCP, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing", 
                ke.Results.Cooling.Pumps.Count, 
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, 
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }
        #endregion //================================================2
        #region Notes and Tables

/// <summary>
/// prevede una serie di controllo  ed eventualmente suggerisce di dover impostare un determinato valore.
/// </summary>
/// <param name="warningOnly">true --> ritorna soltanto le indicazioni da mettere in risalto</param>
/// <returns>Lista delegli elementi da scrivere del foglio dei risultati</returns>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            // Three outcomes: an empty list before GetUnitData; warnings only when warningOnly is
            // true; otherwise the part-load table. The table is built only if curve "1" reads into
            // DVC[0], and a failed read yields an empty list.
            List<baseElement> notes = new List<baseElement>();

            if (ke == null)
                return notes;
            else if (warningOnly == true)
            {
                // Same D plus Y or Z condition that adds the recovery inlet note in GetUnitData.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }
                if (showValveChange)
                {
                    notes.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
                }

                // Reflects DCPXon as left by the last GetUnitData, including the override for I, E
                // and D.
                if (DCPXon)
                {
                    notes.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
            }
            else if (Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out DVC[0], "1"))
            {
                // One converter is reused for every cell. Each Convert call sets the value and
                // unit, which ToString and Symbol then report in the chosen measurement system and
                // language.
                FloatingDot dot = new FloatingDot();

                dot.SetConversions(mSystem_converter);
                dot.SetLocalization(language);
                
                //PARTIAL LOADING TABLE
                {
                    // Loaded before the table so the converter knows the unit's certifications.
                    dot.ParseCertifications(ke.Certifications);                    

                    // create the table
                    Table tmpTable = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    // Four centered columns of width 25 each: load step, air temperature, weight
                    // and EER.
                    tmpTable.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                    tmpTable.BorderedRows = true;
                    tmpTable.ShowHeaderText = true;
                    tmpTable.Columns.Add(new TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    tmpTable.Columns.Add(new TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    tmpTable.Columns.Add(new TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    tmpTable.Columns.Add(new TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    tmpTable.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tmpTable.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting 1 only serves to make Symbol report the air temperature unit for
                    // the header.
                    dot.Convert(1, FloatingDot.Units.AirTemperature);
                    tmpTable.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    tmpTable.Columns[1].HeaderUnit = dot.Symbol;
                    tmpTable.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tmpTable.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Again a dummy value, used to obtain the EER unit symbol.
                    dot.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    tmpTable.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    tmpTable.Columns[3].HeaderUnit = dot.Symbol;

                    // First Row
                    TableRow tmpRow = tmpTable.NewRow();
                    // Load steps 100, 75, 50 and 25 use air temperatures of 35, 26.65, 18.35 and
                    // 12.8 °C and the weight strings "1", "42", "45" and "12". Only the
                    // temperatures and EER go through the converter.
                    tmpRow[0].Cell.Add("100");

                    dot.Convert(35, FloatingDot.Units.AirTemperature);
                    tmpRow[1].Cell.Add(dot.ToString());
                    tmpRow[2].Cell.Add("1");

                    // The EER for row n (1 to 4) is DVC[0].Curv.C[1, 2, n], so the curve must hold
                    // four values at that position.
                    dot.Convert(DVC[0].Curv.C[1, 2, 1], FloatingDot.Units.CoolingCOP_chiller);
                    tmpRow[3].Cell.Add(dot.ToString());
                    tmpTable.Rows.Add(tmpRow);

                    tmpRow = tmpTable.NewRow();
                    tmpRow[0].Cell.Add("75");

                    dot.Convert(26.65, FloatingDot.Units.AirTemperature);
                    tmpRow[1].Cell.Add(dot.ToString());
                    tmpRow[2].Cell.Add("42");

                    dot.Convert(DVC[0].Curv.C[1, 2, 2], FloatingDot.Units.CoolingCOP_chiller);
                    tmpRow[3].Cell.Add(dot.ToString());
                    tmpTable.Rows.Add(tmpRow);

                    tmpRow = tmpTable.NewRow();
                    tmpRow[0].Cell.Add("50");

                    dot.Convert(18.35, FloatingDot.Units.AirTemperature);
                    tmpRow[1].Cell.Add(dot.ToString());
                    tmpRow[2].Cell.Add("45");

                    dot.Convert(DVC[0].Curv.C[1, 2, 3], FloatingDot.Units.CoolingCOP_chiller);
                    tmpRow[3].Cell.Add(dot.ToString());
                    tmpTable.Rows.Add(tmpRow);

                    tmpRow = tmpTable.NewRow();
                    tmpRow[0].Cell.Add("25");

                    dot.Convert(12.8, FloatingDot.Units.AirTemperature);
                    tmpRow[1].Cell.Add(dot.ToString());
                    tmpRow[2].Cell.Add("12");

                    dot.Convert(DVC[0].Curv.C[1, 2, 4], FloatingDot.Units.CoolingCOP_chiller);
                    tmpRow[3].Cell.Add(dot.ToString());
                    tmpTable.Rows.Add(tmpRow);

                    notes.Add(tmpTable);
                }

            }

            // For warningOnly false with a failed curve read, this is still the empty list.
            return notes;
        }
        #endregion //================================================2
        #region Private Methods

        /// <summary>
        /// Richiama il valore minimo massimo e il preset della Temperatura minima all'ambiente per la macchina selezionata
        /// </summary>
        /// <param name="tbox"></param>
        void UpdateCoolTBS(control_item tbox)
        {
            // Starts from the Setup range of -10 to 46 °C with a default of 35.
            double _min = COOLING_AIR_MIN;
            double _max = COOLING_AIR_MAX;
            double _def = COOLING_AIR;

            // Rounding to five decimals avoids spurious out-of-range results from floating-point
            // noise at the bounds.
            double _val = Math.Round(tbox.value, 5);

            // Only checking narrows the range: fan_group "°" raises the minimum to 10, matching
            // that fan's envelope floor in loadEnvelopes; version "°" or "L" lowers the maximum to
            // 42.
            if (selType == Generic.eSelectionType.Checking)
            {
                // Aria esterna minima
                if (unitConfig.IsValue("fan_group", "°")) { _min = 10; }
                // Aria esterna massima
                if (unitConfig.IsValue("version", "°") || unitConfig.IsValue("version", "L")) { _max = 42; }
            }

            // Out-of-range input is reset to the default, not clipped to a bound. For example, 44
            // with a maximum of 42 becomes 35.
            if (_val < _min | _val > _max) { tbox.value = _def; }

            tbox.minimum_value = _min;
            tbox.maximum_value = _max;
        }
        /// <summary>
        /// Richiama il valore minimo massimo e il preset della Twout per la macchina selezionata
        /// </summary>
        /// <param name="tbox"></param>
        void UpdateCoolTwout(control_item tbox)
        {
            // Starts from -8 to 18 °C with a default of 6.7.
            double _min = COOLING_WATER_OUT_MIN;
            double _max = COOLING_WATER_OUT_MAX;
            double _def = COOLING_WATER_OUT;

            double _val = Math.Round(tbox.value, 5);

            // In checking mode, X with D and application "°" each raise the minimum to 4.
            // Application Y sets both maximum and default to the first slicer of the Y valve, so
            // an out-of-range value lands on that maximum.
            if (selType == Generic.eSelectionType.Checking)
            {
                if (unitConfig.IsValue("application", "X")
                && unitConfig.IsValue("heat_recovery", "D"))
                { _min = 4; }
				
				// curva 1
                if (unitConfig.IsValue("application", "Y"))
                { _max = tValves.Find((unitConfig.GetKey("application"))).Slicers[0]; _def = _max; }

                // curva 0
                if (unitConfig.IsValue("application", "°"))
                { _min = 4; }
            }

            // Same reset-to-default rule as UpdateCoolTBS.
            if (_val < _min | _val > _max)
            { tbox.value = _def; }

            tbox.minimum_value = _min;
            tbox.maximum_value = _max;
        }
        /// <summary>
        /// Richiama il valore minimo massimo e il preset della temperatura del recupero calore per la macchina selezionata
        /// </summary>
        /// <param name="tbox"></param>
        void UpdateRecTwRange(control_item tbox)
        {
            // Starts from 35 to 65 °C with a default of 50.
            double _min = RECOVERY_WATER_OUT_MIN;
            double _max = RECOVERY_WATER_OUT_MAX;
            double _def = RECOVERY_WATER_OUT;

            double _val = Math.Round(tbox.value, 5);

            // Heat recovery T caps the maximum at 55 in both selection types. For example, 60 then
            // resets to 50.
            if (unitConfig.IsValue("heat_recovery", "T")) { _max = 55; }

            if (_val < _min | _val > _max) { tbox.value = _def; }

            tbox.minimum_value = _min;
            tbox.maximum_value = _max;
        }
        /// <summary>
        /// Builds the cooling inputs (cond) and, when recovery is requested, the recovery inputs
        /// (hr). It runs AirToWater on ke, then takes back the DCP state and the messages.
        /// </summary>
        void calcWorkingModes()
        {
            AirToWater cooling;
            UnitInfo cond = new UnitInfo();
            UnitInfo hr = new UnitInfo();

            //VARIABILI IN INGRESSO PER CALC CONDENSNATORE
            cond.WaterOut_temperature = COOLING_WATER_OUT;
            cond.DT = COOLING_WATER_DT;
            cond.DT_min = COOLING_WATER_DT_MIN;
            cond.DT_max = COOLING_WATER_DT_MAX;

            // With pumps, the K coefficient comes from pump curve DVC[1], which the plumbing
            // switch filled. Without pumps it comes from the exchanger data.
            if (ke.Results.Cooling.Pumps.Count > 0)
            { cond.Kcoefficient = Calculator.CalcKcoeff((int)DVC[1].Curv.C[1, 1, 1], DVC[1].Curv.C[1, 2, 1]); }
            else
            { cond.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient; }

            cond.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cond.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;


            // Ten coefficients each, already divided by 1000 in loadPolyData.
            cond.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cond.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            cond.Capacity = ke.GeneralData.Cooling.Capacity;
            cond.Power = ke.GeneralData.Cooling.Power;
            cond.Current = ke.GeneralData.Cooling.Current;

            cond.Air_temperature = COOLING_AIR;

            cond.DCPsetpoint = 10;

            // Uses the current size, application and fan group; as a side effect this also
            // refreshes showValveChange.
            cond.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            //VARIABILI IN INGRESSO PER CALC RECUPERATORE
            if (ke.Results.Recovery.ToDo)
            {
                // Partial recovery D loads only capacity coefficients, and hr.coeff_power is not
                // assigned in that branch. Other recovery types load both capacity and power
                // coefficients.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    hr.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                }
                // recupero totale
                else
                {
                    hr.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    hr.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }

                hr.Capacity = ke.GeneralData.Recovery.Capacity;
                hr.Power = ke.GeneralData.Recovery.Power;

                hr.WaterOut_temperature = RECOVERY_WATER_OUT;
                hr.DT = RECOVERY_WATER_DT;
                hr.DT_min = RECOVERY_WATER_DT_MIN;
                hr.DT_max = RECOVERY_WATER_DT_MAX;

                hr.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                hr.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                hr.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // hr is passed even when recovery is not requested, and then carries only the values
            // of a fresh UnitInfo.
            cooling = new AirToWater(cond, null, null, hr, nominalVolt, unitVolt, ke.CalculationRule);

            // Copied before Run so the calculation follows the caller's setting.
            cooling.SkipStatusOnErrors = SkipStatusOnErrors;
            cooling.Run(ke);


            // This value can still be overridden in GetUnitData for fan_group I, version E or
            // recovery D.
            DCPXon = cooling.IsDCPactive;

            //Rimuovo un errore che è attivato per cicli meno energetici.
            ke.Messages.AddRange(cooling.Messages.Where(o => o.message != Generic.eCalcMessages.MaxWaterFlow_Pump).ToList());
        }
        /// <summary>
        /// Returns ten coefficients for the requested polynomial. Any type not listed stays all
        /// zero.
        /// </summary>
        double[] loadPolyData(Generic.ePolyType unitType)
        {
            double[] result = new double[10];


            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:

                    result[0] = 1186.37428918913;
                    result[1] = 27.479968978547;
                    result[2] = -2.83311624826233;
                    result[3] = 0.464104756564994;
                    result[4] = 0.0223873056565454;
                    result[5] = -0.335704606556117;
                    result[6] = -0.0139506635144594;
                    result[7] = -0.000111532311179156;
                    result[8] = -0.0003258992215179;
                    result[9] = 0.00259845148939518;

                    // Sizes above 035 with version E replace both the cooling capacity and the
                    // absorbed set. Both checks are evaluated because & does not short-circuit.
                    if (unitConfig.IsSizeGreaterThan("035") & unitConfig.IsValue("version", "E"))
                    {
                        result[0] = 1230.53020404231;
                        result[1] = 41.791442303753;
                        result[2] = -25.8655387023733;
                        result[3] = 0.208777493679238;
                        result[4] = -0.201964369485873;
                        result[5] = 0.528765995606891;
                        result[6] = -0.00526245999585591;
                        result[7] = 0.000730973170650038;
                        result[8] = -0.000797817932745706;
                        result[9] = -0.00524444443919264;
                    }

                    break;
                case Generic.ePolyType.CoolingAbsorbed:

                    result[0] = 630.890681895341;
                    result[1] = 9.19166202221348;
                    result[2] = -3.11566584076076;
                    result[3] = 0.0027815336087344;
                    result[4] = -0.00562616020684312;
                    result[5] = 0.416969239279758;
                    result[6] = -0.000158451089804721;
                    result[7] = 3.76671358211005E-05;
                    result[8] = 7.40031211981769E-05;
                    result[9] = -0.002246037751503;

                    if (unitConfig.IsSizeGreaterThan("035") & unitConfig.IsValue("version", "E"))
                    {
                        result[0] = 519.786990273254;
                        result[1] = 1.12417182910501;
                        result[2] = 26.6035893560681;
                        result[3] = 0.0111292961793247;
                        result[4] = 0.0341199942420396;
                        result[5] = -0.622852293505578;
                        result[6] = 0.00033929764892342;
                        result[7] = -0.00116841265355377;
                        result[8] = 0.00286396181335105;
                        result[9] = 0.00634074073759165;
                    }
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:

                    result[0] = 31.9333146746026;
                    result[1] = -5.84521514124199;
                    result[2] = 166.69250008687;
                    result[3] = 0.124234727935255;
                    result[4] = -4.29212232676972;
                    result[5] = -0.0668038620857006;
                    result[6] = 0.000268415082494984;
                    result[7] = 0.024185228613872;
                    result[8] = 0.00339422340428412;
                    result[9] = 0.00815599401315713;
                    break;
                case Generic.ePolyType.TotalRecoveryCapacity:
                    result[0] = 1386.20872582574;
                    result[1] = 23.3001436294446;
                    result[2] = -21.4566239155702;
                    result[3] = 0.348771622433566;
                    result[4] = -0.0156081100464357;
                    result[5] = 0.345647458789333;
                    result[6] = -0.0106717601265157;
                    result[7] = -8.51307035466567E-05;
                    result[8] = 0.000173883394604055;
                    result[9] = -0.00279999999144343;
                    break;
                case Generic.ePolyType.TotalRecoveryAbsorbed:
                    result[0] = 692.160108533713;
                    result[1] = 9.04025432876405;
                    result[2] = -9.90110463199716;
                    result[3] = 0.00349690449810757;
                    result[4] = -0.0109747960906903;
                    result[5] = 0.343127515015211;
                    result[6] = 0.00012105882795635;
                    result[7] = -0.000119809201424835;
                    result[8] = 0.000134674394817687;
                    result[9] = -0.000933333337204823;
                    break;
                default:
                    break;
            }

            //POrtata in kW
            for (int i = 0; i <= 9; i += 1) { result[i] = result[i] / 1000; }

            // Every coefficient has been divided by 1000 at this point. For example,
            // 1186.37428918913 is returned as 1.18637428918913.
            return result;
        }
        /// <summary>
        /// Plumbing "00" returns without loading pumps, which also makes calcWorkingModes use the
        /// exchanger's own K coefficient.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00")) { return; }

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);

            // Each pump's maximum input current is added only to electrical values that are
            // already positive, so a zero stays zero. For example, FLA 100 with two pumps of 3.2 A
            // becomes 106.4.
            foreach (pumpData pu in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0) { ke.GeneralData.Electrics.FLA += pu.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.LRA > 0) { ke.GeneralData.Electrics.LRA += pu.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.MCA > 0) { ke.GeneralData.Electrics.MCA += pu.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.MOP > 0) { ke.GeneralData.Electrics.MOP += pu.MaximumInputCurrent; }
            }

            // An empty pump list for a plumbing code adds a non-clearable PumpMissedMatch message.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Reads the envelope keys from the current configuration.
        /// </summary>
        List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), unitConfig.GetKey("fan_group"), operationMode);
        }
        /// <summary>
        /// Builds one standard cooling envelope. The x values (-8 to 18) are water outlet
        /// temperatures, matching the range tested against the outlet temperature elsewhere, and
        /// the y values are air temperatures.
        /// </summary>
        List<Envelope> loadEnvelopes(string unitSize, string unitApplication, string unitFan, Generic.eCalcWhere operationMode)
        {
            List<Envelope> ret = new List<Envelope>();
            Envelope ev;
            // The valve is chosen by application. Its slicers and EnvelopeIndex split the envelope
            // below, and its name decides the dashed-border case.
            ThermostaticValve tValve = tValves.Find(unitApplication);

            // Reset on every call, so the flag reflects only the most recent envelope build.
            showValveChange = false;

            ev = new Envelope();
            // Fan "°" floors the air axis at 10 °C instead of -10. Sizes 200 and above differ only
            // in the point at outlet -6, which reaches air 37 instead of 36.
            if (unitFan == "°")
            {
                if (ConfigEngine.IsSizeLessThan(unitSize, "200"))
                {
                    ev.Add(-8, 10);
                    ev.Add(-8, 33);
                    ev.Add(-6, 36);
                    ev.Add(0, 46);
                    ev.Add(7, 46);
                    ev.Add(18, 42);
                    ev.Add(18, 10);
                }
                else
                {
                    ev.Add(-8, 10);
                    ev.Add(-8, 33);
                    ev.Add(-6, 37);
                    ev.Add(0, 46);
                    ev.Add(7, 46);
                    ev.Add(18, 42);
                    ev.Add(18, 10);
                }
            }
            else
            {
                if (ConfigEngine.IsSizeLessThan(unitSize, "200"))
                {
                    ev.Add(-8, -10);
                    ev.Add(-8, 33);
                    ev.Add(-6, 36);
                    ev.Add(0, 46);
                    ev.Add(7, 46);
                    ev.Add(18, 42);
                    ev.Add(18, -10);

                }
                else
                {
                    ev.Add(-8, -10);
                    ev.Add(-8, 33);
                    ev.Add(-6, 37);
                    ev.Add(0, 46);
                    ev.Add(7, 46);
                    ev.Add(18, 42);
                    ev.Add(18, -10);
                }
            }

            ev.LocalizationTag = "std";
            ev.Type = Envelope.EnvelopeType.Standard;
            // Added as a cooling envelope; operationMode is not used in this body.
            ret.Add(ev, Generic.eCalcWhere.Cooling);

            foreach (Envelope e in ret)
            {
                // For valve X with ke set, a requested cooling whose outlet is below the first
                // slicer draws the envelope dashed and unfilled and raises showValveChange. Any
                // other case splits the envelope at the valve's slicers.
                if (tValve.Name == "X" && ke != null)
                {
                    if (ke.Results.Cooling.ToDo && ke.Results.Cooling.WaterExchanger.OutletTemperature < tValve.Slicers[0])
                    {
                        e.BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                        e.Fill = false;
                        showValveChange = true;
                    }
                    else
                    {
                        e.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
                    }
                }
                else
                {
                    e.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex);
                }
            }

            return ret;
        }
        #endregion //================================================2
    }
}
