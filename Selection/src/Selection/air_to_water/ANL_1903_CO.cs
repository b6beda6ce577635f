/*
 * Builds catalogue data, operating limits and performance results for a cooling-only air-to-water
 * chiller, driven by a configuration engine that parses the commercial code. Init sets up or
 * adopts the engine and calls Setup, which fixes the temperature limits and defaults. GetUnitData
 * must then run: it loads catalogue data into ke once per commercial code, reuses it while the
 * code stays the same, and runs calcWorkingModes for nominal and part-load results. Later calls
 * read the state this leaves behind: ke, DCPXon and the engine's current code. These calls are
 * TechnicalDocument, GetNotes, GetEnvelopes and UpdateOptions.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.AirToWater;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using Aldenex.Configurator;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    /// <summary>
    /// Limits come from Setup and catalogue rows are looked up by unitCode. The cached data set ke
    /// and the DCPXon flag are shared by every method.
    /// </summary>
    internal class ANL_1903_CO : _Base
    {
        // FIELDS ******************************************************************************
        private int unitVolt;
        /// <summary>
        /// Set together with unitVolt in GetUnitData: 230 when the power_supply key is "M", 400
        /// otherwise. Both go to the AirToWater calculation, and unitVolt also selects the pump
        /// list.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// In UpdateCoolTWout, only Checking narrows the outlet-water limits to the loaded
        /// envelopes; other types keep the Setup limits.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Commercial code whose catalogue data is held in ke. GetUnitData reloads whenever the
        /// incoming code differs from it.
        /// </summary>
        private string oldComCode = string.Empty;

        // METHODS *****************************************************************************
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Set fields
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;
            // The engine receives the code as passed, including any ".UE" part, while unitCode
            // keeps it removed for catalogue lookups.
            unitConfig = new ConfigEngine(unit_code);
            // Checking binds the engine to matches; the engine-based Init reverses this mapping to
            // recover selType.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // False means this object owns the engine, so later methods push the incoming
            // commercial code into it before reading keys.
            this.isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine owned elsewhere. Its commercial code is left as is, and no later method
        /// overwrites it.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            // Set fields
            unitCode = engine.UnitCode.Replace(".UE", "");
            // BindToMatches true maps back to Checking, anything else to Matches.
            selType = engine.BindToMatches ?
                Generic.eSelectionType.Checking : Generic.eSelectionType.Matches;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Resets part-load state and sets limits. Cooling air runs -10 to 46 (default 35), cooling
        /// outlet water -10 to 18 (default 7), and cooling water DT 3 to 10 (default 5).
        /// </summary>
        private void Setup()
        {
            // Set fields
            part_load = new partLoad();

            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // Recovery limits are only used by calcWorkingModes when the results ask for recovery.
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 50;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // Set data for Wimbi
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            // Marks the unit as an air-condensed, cooling-only type in the shared unit info.
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
        }

        /// <summary>
        /// Update given unit code with data of the engine. Nominal data will be calculated with regards of
        /// matching options, optiona and accessories asked from engine.
        /// </summary>
        /// <param name="unitDS">Unit code to be set with new data.</param>
        /// <param name="CalculateToo">True to run calculation, false to setup the structure with catalogue data.</param>
        /// <returns>False if any error occurs, true otherwise.</returns>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last completed load: the catalogue data in ke is kept, and only its
            // results are refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                // An owned engine still gets the code, so its keys match the data set being
                // calculated.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes unitDS from the cached ke. Any message left in ke afterwards fails
                    // the call, with those messages handed back on unitDS.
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
                // ke now refers to the caller's data set, which becomes the cache for later calls
                // with the same code.
                ke = unitDS;

                // Cleared before loading and stored only once the load completes, so a load that
                // fails below is retried for the same code.
                string newComCode = unitDS.CommercialCode;
                oldComCode = string.Empty;
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;

                // Size is read before the parse check. On a parsing error the method returns false
                // with oldComCode still empty, so the next call loads again.
                ke.UnitSize = unitConfig.GetKey("size");

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                // Clear data
                ke.ClearData();
                // Price rates are copied from the engine after ClearData so they survive the
                // clear.
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Set unit voltage
                if (unitConfig.GetKey("power_supply") == "M")
                {
                    // Only supply key "M" gives 230 V; every other key gives 400 V.
                    unitVolt = 230;
                    nominalVolt = 230;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }

                    // Load unit data
                    if (!ke.LoadValues(
                        unitConfig.GetKey("power_supply"), // power supply (V/Hz/Phase)
                        string.Empty,                                             // unit category (BRAND, STANDARD)
                        unitConfig.GetKey("plumbing"),                            // hydronic solution (°=water, DP=single pump, AP=twin pump, ST=water tank, ...)
                        unitConfig.IsValue("heat_recovery", "°") ? "" :
                        unitConfig.GetKey("heat_recovery"),  // heat recovery (°, D, R)
                        unitConfig.GetKey("heat_recovery"),  // heat recovery (°=no heat recovery, D=total heat recovery, R=partial heat recovery)
                        string.Empty,                                             // compressor start (°, P, S)
                        unitConfig.GetKey("power_supply"),                        // power supply (V/Ph/Hz)
                        string.Empty,                                             // unit generation (°, CO, HP, XP, ...)
                        Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("plumbing")), // DB version
                        string.Empty                                              // out of range behavior
                        ))
                    return false;

                // Reference conditions from the Setup defaults: air 35, water in 7 + 5 = 12, water
                // out 7.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = (COOLING_WATER_OUT + COOLING_WATER_DT);
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Drawing name
                if (unitConfig.IsSizeEqualToOrLessThan("041"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_One{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else if (unitConfig.IsSizeLessThan("102"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Load plumbing data
                loadPlumbingData();

                // Coil options R and S drop the weights at any size.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            
                // From size 102 up, coil V is included too, and gas and oil charges are also
                // cleared.
                if (unitConfig.IsSizeEqualToOrGreaterThan("102"))
                {
                    if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                    {
                        ke.GeneralData.Weight_empty = 0;
                        ke.GeneralData.Weight_working = 0;
                        ke.GeneralData.CoolingCircuit.GasCharge = null;
                        ke.GeneralData.CoolingCircuit.OilCharge = null;
                    }
                }

                // Stored only after every load step succeeded.
                oldComCode = newComCode;
            }

            // With CalculateToo false, the data set keeps the catalogue values with no results
            // computed.
            if (CalculateToo)
            {
                // Perform calculation
                if (unitConfig.IsValue("heat_recovery", "D"))
                { // Total recovery
                    // Total recovery with application Y or Z needs a recovery inlet of at least
                    // 35. For example, 30 adds an error and returns before any calculation, while
                    // 40 only adds a note.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {  // High temperature recovery
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else
                        {
                            // Warn: "Avendo richiesto la recupero totale in alta temperatura, verificare la temperatura minima di funzionamento della macchina."
                            ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                        }
                    }
                }
                // Calculate nominal data
                calcWorkingModes();
            }

            // Remove DCPX if heat recovery needed
            if (unitConfig.IsValue("heat_recovery", "D")) DCPXon = false;

            // Return data set
            unitDS = ke;
            // Notes and warnings do not fail the call; only messages counted as errors do.
            return !unitDS.Messages.HasErrors();
        }

        /// <summary>
        /// This unit reports no part-load support through this check, though calcWorkingModes still
        /// runs part-load when allowed.
        /// </summary>
        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Calculate polynomials search keys
        /// </summary>
        /// <param name="mode">Mode for which to seek for polynomials</param>
        /// <param name="commercialCode">Unit code</param>
        /// <returns>Item1 = model, Item2 = version</returns>
        public override Tuple<string,string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Returns an empty pair until Init has run. Otherwise Item1 is the model key and Item2
            // is always empty.
            if (unitCode == null || unitConfig == null)
                return new Tuple<string, string>(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                // Side effect: an owned engine switches to the given code, which changes what
                // later key reads return.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return new Tuple<string, string>(string.Empty, string.Empty);
            }

            string unit_model = unitConfig.GetKey("model");
            string unit_type = string.Empty;
            return new Tuple<string, string>(unit_model, unit_type);
        }

        /// <summary>
        /// Update compatible options from the configuration engine and sets their minimum and maximum parameter. Used to limit the
        /// data in the textbox used in dynamic calculation.
        /// </summary>
        /// <param name="commercial_code">New code selected for unit.</param>
        /// <param name="ctrls">List of current controls collected in the interface.</param>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // Only the first control is adjusted, as the cooling outlet water box, so the list
            // must hold at least one item.
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            UpdateCoolTWout(ctrls[0]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            // An owned engine has just taken the code, so the check below passes. Cooling
            // envelopes for the current size and application are returned whatever mode was asked.
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode) // Fix to handle DNL accessoy
                return loadEnvelopes(Generic.eCalcWhere.Cooling);

            // Reached only when a linked engine holds a different code.
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Find filtered units suited for wimbi upgrade.
        /// </summary>
        /// <param name="searchedKeys">Keys used in this WIMBI search</param>
        /// <param name="referenceDS">Starting data set.</param>
        /// <returns>Resulting filtered units list.</returns>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            // Check search keys
            // Reject is a not-wimbi key is present
            if (searchedKeys.Contains("air_chiller") == false) return new List<Tuple<string, string>>();
            // Reject if compressor is not standard
            if (searchedKeys.Contains("version-standard") == false) return new List<Tuple<string, string>>();

            // Prepare search data
            Tuple<int, int> capacity = new Tuple<int, int>(0, 0);
            // Without an asked capacity the window stays (0, 0); otherwise it is the asked value
            // widened by the tolerance percentage on both sides.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                int capMin = referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100);
                int capMax = referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100);
                capacity = new Tuple<int, int>(capMin, capMax);
            }

            // Pre-filter models table by capacity and sizes
            DataTable filteredData = null;
            // A null or empty range ends the search with no units.
            filteredData = Generic.FindUnitRange(unitCode, null, capacity, null, null);
            if (filteredData == null || filteredData.Rows.Count == 0) return new List<Tuple<string, string>>();

            // Configure wimbi search
            List<string> selectedOptions = unitConfig.GetChosenOptions();
            // Set once an application fits for the current size and plumbing, so each size and
            // plumbing pair adds at most one unit.
            bool skip_app = false;

            // Find suitable units, filter them by size first
            List<Tuple<string, string>> foundUnits_Size = new List<Tuple<string, string>>();
            // The same option list is changed in place on every pass; slot 0 is taken as the size.
            foreach (DataRow row in filteredData.Rows)
            {
                selectedOptions[0] = row["Size"].ToString(); // Size
                // Search for plumbing options
                foreach (string plumb in unitConfig.GetKeyOptionList("plumbing"))
                {
                    // Each plumbing choice is tried with every application until one fits.
                    selectedOptions[unitConfig.GetKeyIndex("plumbing")] = plumb; // Plumbing
                    // Search for application
                    skip_app = false;
                    // A skipped application still counts as a loop step, but nothing is checked or
                    // added.
                    foreach (string app in unitConfig.GetKeyOptionList("application"))
                    {
                        if (skip_app) continue;
                        selectedOptions[unitConfig.GetKeyIndex("application")] = app; // Application

                        // Update configuration engine with new options
                        if (unitConfig.CheckConfiguration(selectedOptions))
                        {
                            // See if outlet temperature set fits the requirements, if not, stop
                            if (loadEnvelopes(selectedOptions[unitConfig.GetKeyIndex("size")], selectedOptions[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                // Unit code and name are read from the engine after
                                // CheckConfiguration, followed by all chosen options joined
                                // without separators.
                                foundUnits_Size.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", selectedOptions.ToArray())));
                                skip_app = true;
                            }
                        }
                    }
                }
            }

            // Empty when no size, plumbing and application combination passes both the
            // configuration and the outlet-temperature envelope check.
            return foundUnits_Size;
        }

        /// <summary>
        /// Informs that the unit can control fan speed to in/decrease recovery
        /// </summary>
        /// <returns>True if the heat recovery is active</returns>
        public override bool hasFanSpeedControl()
        {
            // Only total recovery (key "D") reports fan speed control.
            return unitConfig.IsValue("heat_recovery", "D");
        }

        /// **********************
        /// *** Virtual Methods ***
        /// **********************
        /// <summary>
        /// Generate an array of paragraphs to be printed in the technical document.
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Null until Init and GetUnitData have set the engine and data set.
            if (ke == null || unitConfig == null) return null;
            // The first flag is set by DCPXon or total recovery; the second only by DCPXon without
            // total recovery. The plumbing key is passed only when plumbing is not "°".
            return Generic.GetTechnicalDocument(language, unitConfig, "model", 
                DCPXon || unitConfig.IsValue("heat_recovery", "D"), 
                DCPXon && !unitConfig.IsValue("heat_recovery", "D"), 
                false, 
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "°") ? null : "plumbing", ke.Results.Cooling.Pumps.Count, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                this.mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> p = new List<baseElement>();
            // Empty before any GetUnitData call.
            if (ke == null) return p;

            // Only warnings are produced; with warningOnly false the list comes back empty.
            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        // Chek temperature field
                        p.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }
                // DCPXon comes from the last calculation and is forced off by GetUnitData for
                // total recovery.
                if (DCPXon)
                    p.Add(new FormattedText(String.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
            }

            return p;
        }

        // AUXILIARY METHODS *******************************************************************
        #region UI Update
        private void UpdateCoolTWout(control_item tbox)
        {
            // Start from the Setup limits; Checking may replace them below.
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double value = COOLING_WATER_OUT;

            // Only the comparison uses the rounded value. With limits -10 to 18, a box holding 25
            // is reset to the default 7, while 17.9999999 counts as 18 and is kept unchanged.
            double val = Math.Round(tbox.value, 5);

            // Update minimum and maximum values from envelope
            if (selType == Generic.eSelectionType.Checking)
            {
                // Limits span all loaded cooling envelopes, from the lowest MinX to the highest
                // MaxX, so at least one envelope must load.
                List<Envelope> enve = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = enve.Min(envelope => envelope.MinX());
                max = enve.Max(envelope => envelope.MaxX());

                // For applications Y and Z, an out-of-range value is reset to the envelope maximum
                // instead of 7. Both tests always run because the operator is the
                // non-short-circuit "|".
                if (unitConfig.IsValue("application", "Y") | unitConfig.IsValue("application", "Z"))
                    value = max;
            }

            // Fix value to be at least at minimum when needed
            if (val < min | val > max)
                tbox.value = value;

            // Limits are written after the value check, so the box never keeps a value outside its
            // new range.
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }
        #endregion UI Update

        #region Wimbi upgrade only
        #endregion Wimbi upgrade only

        #region Calculation & Update
        /// <summary>
        /// Fills cooling inputs from the catalogue and Setup defaults, and recovery inputs only
        /// when recovery is requested. It then runs AirToWater on ke and, unless the mode is
        /// Nominal, adds part-load rows and IPLV.
        /// </summary>
        private void calcWorkingModes()
        {
            UnitInfo coolInfo = new UnitInfo();
            UnitInfo recoveryInfo = new UnitInfo();

            // ------------------------
            // Cooling data preparation
            // ------------------------
            coolInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            coolInfo.Power = ke.GeneralData.Cooling.Power;
            coolInfo.Current = ke.GeneralData.Cooling.Current;

            coolInfo.Air_temperature = COOLING_AIR;
            coolInfo.WaterOut_temperature = COOLING_WATER_OUT;
            coolInfo.DT = COOLING_WATER_DT;
            coolInfo.DT_min = COOLING_WATER_DT_MIN;
            coolInfo.DT_max = COOLING_WATER_DT_MAX;

            coolInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;

            coolInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // Both polynomials use the same model keys and the air dry temperature currently in
            // ke's cooling results.
            coolInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            coolInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // ------------------------
            // Recovery data preparation
            // ------------------------
            if (ke.Results.Recovery.ToDo)
            {
                // When recovery is not requested, recoveryInfo stays at its defaults but is still
                // passed to the calculation.
                recoveryInfo.Capacity = ke.GeneralData.Recovery.Capacity;

                recoveryInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryInfo.DT = RECOVERY_WATER_DT;
                recoveryInfo.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryInfo.DT_max = RECOVERY_WATER_DT_MAX;

                recoveryInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;

                recoveryInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                recoveryInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
            }

            // ------------------------
            // Energy calculation
            // ------------------------
            AirToWater cw = new AirToWater(coolInfo, null, null, recoveryInfo, nominalVolt, unitVolt, ke.CalculationRule);
            // Copies the inherited setting so the calculation treats errors as this object is
            // configured to.
            cw.SkipStatusOnErrors = SkipStatusOnErrors;

            // Results are written straight into ke.
            cw.Run(ke);

            // Calculated here, but GetUnitData turns it off afterwards for total recovery.
            DCPXon = cw.IsDCPactive;
            // Appended messages decide GetUnitData's return value through HasErrors.
            ke.Messages.AddRange(cw.Messages);

            // Nominal mode leaves part-load rows and IPLV untouched.
            if (CalculationMode == SelectionCalculationMode.Nominal) return;

            // ------------------------
            // Part load calculation
            // ------------------------
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The energy analysis runs only when the full-load result succeeded and part-load data
            // exists for this size and model.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, partLoad.OperatingMode.Cooling))
                cw.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, keys.Item1, keys.Item2, COOLING_WATER_DT, 1);

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with zero DT takes its flow from the full-load water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) // OFFSET = 0
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                // Receives a DeepCopy of the pump list rather than ke's own list.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity,
                    ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1,
                    ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // A 100 % row is overwritten with the full-load capacity, power and COP, so it
                // matches the main result exactly.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // Runs whenever the mode is not Nominal, even if the status failed or no rows exist.
            // It uses the fixed 50 Hz rule instead of ke.CalculationRule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
               ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
               ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Looks up coefficients by unit code, size and model key at the current air dry
        /// temperature in ke.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType,
                0, ke.Results.Cooling.AirExchanger.DryTemperature, 0);
        }

        /// <summary>
        /// Load the plumbing data based on the supplied configuration, current size and voltage
        /// </summary>
        private void loadPlumbingData()
        {
            // Plumbing "°" leaves the pump list untouched and adds no pump message.
            if (unitConfig.IsValue("plumbing", "°"))
                return; // Plumbing not required

            // Load Pump data
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);

            // Increase unit data with pump inputs
            foreach (pumpData curr in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum current is added only to a positive FLA or LRA. For example,
                // FLA 50 with two 3.5 A pumps becomes 57, while an FLA of 0 stays 0.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += curr.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) // Not LRA = algorythm not deafined
                    ke.GeneralData.Electrics.LRA += curr.MaximumInputCurrent;
            }

            // Check of any list is empty
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Uses the engine's current size and application keys.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }

        /// <summary>
        /// The unitVersion argument carries the application key.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            List<Envelope> enve = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);
            // Total recovery folds the envelope tagged "dcp" into the standard one.
            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                // Merge DCP envelope with the only available standard envelope
                Envelope DCPEnvelope = enve.Find(env => env.Tag == "dcp");
                Envelope StandEnvelope = enve.Find(env => env.Type == Envelope.EnvelopeType.Standard);

                // Merges only when both exist, using the first match of each. The tagged envelope
                // is then removed so it is not counted twice.
                if (StandEnvelope != null & DCPEnvelope != null)
                {
                    StandEnvelope.MergeWith(DCPEnvelope);
                    enve.Remove(DCPEnvelope);
                }
            }

            // Without total recovery, the list is returned as loaded.
            return enve;
        }
        #endregion Calculation & Update
    }
}
