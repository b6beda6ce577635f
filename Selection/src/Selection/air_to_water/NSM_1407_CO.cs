/*
 * Selects and calculates one air-condensed, cooling-only chiller family: it binds a configuration
 * engine to a commercial code, loads the unit's data set, and runs the cooling calculation,
 * optional heat recovery, part-load analysis and IPLV. Either Init overload stores the unit code
 * and engine and then calls Setup, which fixes the temperature limits and defaults and the
 * thermostatic valve table that later splits operating envelopes by application. GetUnitData is
 * the central path: it reloads base data into ke only when the commercial code changes, applies
 * the hasOptionalXP10 gas and certification switch on every call, and then calls calcWorkingModes.
 * The results it leaves in ke, DCPXon and standby_pumps feed TechnicalDocument and GetNotes. The
 * option, envelope, polynomial and unit-search methods all read option keys from the same
 * unitConfig, and when the engine is not linked most of them first set its commercial code.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// One of the Init overloads must run before any other member, since every method reads
    /// unitConfig or unitCode, and the calculation and document members also need GetUnitData to
    /// have filled ke.
    /// </summary>
    class NSM_1407_CO : _Base
    {

        /// <summary>
        /// Builds its own ConfigEngine from the unit code, so isEngineLinked is false and later
        /// calls may overwrite the engine's commercial code. Checking selections bind the engine to
        /// matches; any other selection type leaves it unbound. The ".UE" suffix is removed only
        /// from unitCode, while the engine is built from the full code.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {

            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine supplied by the caller: the selection type is derived back from
        /// BindToMatches (bound means Checking, otherwise Reporting), and isEngineLinked is set so
        /// that no method here rewrites that engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {

            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Reporting);
            unitConfig = engine;

            isEngineLinked = true;

            Setup();

        }

        /// <summary>
        /// Sets the fixed operating limits and defaults used by the option controls and
        /// calcWorkingModes, then registers the thermostatic valves. With the cooling defaults,
        /// outlet 7 and difference 5 give a reference inlet of 12 in GetUnitData.
        /// </summary>
        private void Setup()
        {

            part_load = new partLoad();
            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -8;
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

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;

            // Each valve is keyed by an application option code; its values split envelopes in
            // loadEnvelopes and bound the water outlet control in UpdateCoolTWout, and the last
            // argument is the envelope index handed to SplitFromXvalue.
            tValves.Add(new ThermostaticValve("°", new double[] { 4, 15 }, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
            tValves.Add(new ThermostaticValve("Z", 4, 0));

        }

        /// <summary>
        /// Returns false on a code parse error, a failed data load, a recovery inlet below 35, or
        /// when the calculation leaves error messages; otherwise unitDS is replaced by ke. With an
        /// unchanged commercial code the cached data is reused and, when calculating, ke is
        /// refreshed through ClearAndCopyDataButKeepingPumps, so pumps loaded earlier survive;
        /// messages raised there are passed back and stop the call.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {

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

                // A new commercial code: ke takes the caller's data set and oldComCode remembers
                // the code, so the next call with the same code skips this reload. Each failure
                // below clears oldComCode so the next call reloads instead of reusing partly
                // loaded data.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked) { unitConfig.CommercialCode = ke.CommercialCode; }

                // This is the first key read after setting the commercial code, so a parse error
                // reported by the engine is caught here, before any data is loaded.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Maps the power supply option to the unit voltage, while the nominal voltage is
                // 400 in every case. For example option "5" gives unitVolt 500, and any option not
                // listed falls back to 400.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2":
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "5":
                    case "9":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // Each argument is a version string for one data table, mostly the version key
                // combined with another option through BuildDbVersion; when heat_recovery is "°"
                // the fourth one is empty. A false result aborts the selection and forces a reload
                // on the next call.
                if (!ke.LoadValues(
                    unitConfig.GetKey("version"),
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    (unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"))),
                    unitConfig.GetKey("heat_recovery"),
                    BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("coil")),
                    unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("version")
                    ))
                { oldComCode = string.Empty; return false; }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The reference inlet is the outlet plus the nominal difference, 7 + 5 = 12 with
                // the Setup defaults.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // Certification and gas type are captured from the freshly loaded data so the
                // hasOptionalXP10 switch below can restore them on later calls that skip this
                // reload.
                isEuroventCertified = CheckCertification(ke.Certifications, "EUROVENT");
                standardGasType = ke.GeneralData.CoolingCircuit.GasType;

                //Update the drawing name of the Dimension Block
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", (ke.GeneralData.Cooling.AirExchanger.Number > 10) ? "i" : "e", (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));

                // Runs after the base data is loaded because it adds pump currents and hydronic
                // kit weights on top of the loaded electrical values and weights.
                loadPlumbingData();

                // For coils I, R, S and V and for fan group J the weights are zeroed, and these
                // coils also drop gas and oil charges; because loadPlumbingData already ran, this
                // also wipes the kit weights it added.
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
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

            }

            // Runs on every call, cached or not, so changing hasOptionalXP10 between calls
            // switches the gas to R513A and drops EUROVENT, or restores the stored gas and re-adds
            // EUROVENT only when the loaded data had it.
            if (hasOptionalXP10)
            {
                ke.GeneralData.CoolingCircuit.GasType = Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes.R513A;
                ke.Certifications = RemoveCertification(ke.Certifications, "EUROVENT");
            }
            else
            {
                //Reset standard gas...
                ke.GeneralData.CoolingCircuit.GasType = standardGasType;
                //...and EUROVENT certification if present
                if (isEuroventCertified) { ke.Certifications = AddCertification(ke.Certifications, "EUROVENT"); }
            }

            if (CalculateToo)
            {

                // Partial recovery ("D") with application Y or Z is refused when the recovery
                // inlet is below 35; at 35 or above it only adds a note asking to check the inlet.
                // On refusal the message goes on unitDS, which then is not replaced by ke.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Recovery, message = eCalcMessages.TooLowInletTemp_Recovery });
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

            // ke is handed back even when errors were added, so the caller sees every message; the
            // result is true only when none of them counts as an error.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and version keys used to look up polynomials and part-load data, or
        /// two empty strings when the unit is not initialised or the code cannot be parsed. When
        /// the engine is not linked this also sets its commercial code. Only cooling with fan group
        /// J merges the fan group into the version; other modes and fan groups get the plain
        /// version key.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {

            if (this.unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!isEngineLinked)
            {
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
                unitVersion = BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));
            }

            return Tuple.Create(unitModel, unitVersion);

        }

        /// <summary>
        /// Expects the air temperature control first and the water outlet control second, so the
        /// list needs at least two items; both updates read options after the engine's commercial
        /// code is set.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercial_code; }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        /// <summary>
        /// For an engine that is not linked the code is set first, so the comparison then matches
        /// and this unit's own envelopes are returned; only a linked engine holding a different
        /// code falls back to the base envelopes.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {

            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }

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
        /// Lists commercial codes of this family that fit the searched keys and the reference data
        /// set. Versions named by the search keys go through BuildDbVersion, a capacity window from
        /// the asked capacity and its tolerance percentage narrows the size and version rows, and
        /// each row is tried with every fan group except "M". For each fan group only the first
        /// application that passes CheckConfiguration and whose cooling envelope covers the
        /// reference water outlet temperature is added.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {

            List<Tuple<string, string>> results = new List<Tuple<string, string>>();
            DataTable availableCombinations;
            List<string> chosenVersions = new List<string>();
            Tuple<int, int> capacityRange = Tuple.Create(0, 0);

            // Without the air_chiller key this family is not searched and the list is empty.
            if (!searchedKeys.Contains("air_chiller")) { return results; }

            if (searchedKeys.Contains("version-standard")) { chosenVersions.Add("°"); }
            if (searchedKeys.Contains("version-highefficiency"))
            {
                chosenVersions.Add("A");
                chosenVersions.Add("U");
            }
            if (searchedKeys.Contains("version-lownoise-standard")) { chosenVersions.Add("L"); }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                chosenVersions.Add("E");
                chosenVersions.Add("N");
            }

            for (int i = 0; i < chosenVersions.Count; i++)
            {
                chosenVersions[i] = BuildDbVersion(chosenVersions[i]);
            }

            // With no asked capacity the range stays (0, 0) and is passed as is to FindUnitRange.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacityRange = Tuple.Create<int,int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                );
            }

            availableCombinations = FindUnitRange(unitCode, chosenVersions.ToArray<string>(), capacityRange);

            if (availableCombinations == null || availableCombinations.Rows.Count == 0) {  return results; }

            // The engine's current option list is overwritten in place for each candidate;
            // position 0 receives the size from the row.
            List<string> chosenOptions = unitConfig.GetChosenOptions();
            bool combinationFound = false;

            foreach (DataRow row in availableCombinations.Rows)
            {

                chosenOptions[0] = row["Size"].ToString();
                chosenOptions[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                foreach (string fan in unitConfig.GetKeyOptionList("fan_group"))
                {

                    if (fan == "M") { continue; }

                    combinationFound = false;
                    chosenOptions[unitConfig.GetKeyIndex("fan_group")] = fan;

                    foreach (string app in unitConfig.GetKeyOptionList("application"))
                    {

                        // Once a match is found the remaining applications are skipped; the flag
                        // is reset for each fan group.
                        if (combinationFound == true) { continue; }

                        chosenOptions[unitConfig.GetKeyIndex("application")] = app;

                        if (unitConfig.CheckConfiguration(chosenOptions) &&
                            loadEnvelopes(
                                chosenOptions[unitConfig.GetKeyIndex("size")],
                                BuildDbVersion(chosenOptions[unitConfig.GetKeyIndex("version")], chosenOptions[unitConfig.GetKeyIndex("fan_group")]),
                                chosenOptions[unitConfig.GetKeyIndex("application")],
                                eCalcWhere.Cooling).IsInRangeOfXaxis(
                                (float) referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        {

                            // The listed code is the unit name followed by all option values
                            // joined without separators.
                            results.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOptions.ToArray())));
                            combinationFound = true;

                        }

                    }

                }

            }

            return results;

        }

        /// <summary>
        /// Fan speed control is reported for fan group J and for versions L, E and N.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return (unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
        }

        /// <summary>
        /// Returns null until GetUnitData has filled ke. The pump count adds the standby pumps
        /// counted in loadPlumbingData, and plumbing "00" passes null in place of the plumbing key
        /// name.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {

            if (ke == null || unitConfig == null) { return null; }

            // DC needs DCPX active with none of J, L, E or N, and then SC holds too. SC covers
            // DCPX and those options unless fan group J is chosen. DCPXon comes from the last
            // calculation run.
            bool SC = (!unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N")));
            bool DC = (DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N")));

            return GetTechnicalDocument(
                language,
                unitConfig,
                "model",
                SC, DC,
                hasOptionalXP10,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                (unitConfig.IsValue("plumbing", "00") ? null : "plumbing"),
                (ke.Results.Cooling.Pumps.Count + standby_pumps),
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);

        }

        /// <summary>
        /// Builds warnings only when warningOnly is true; otherwise, and before any data set is
        /// loaded, the list is empty. The two accessory notes share one localized template, with
        /// DCPX or XLA inserted into it.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {

            List<baseElement> list = new List<baseElement>();

            if (ke == null) { return list; }

            if (warningOnly)
            {

                if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                {
                    list.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
                }

                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        list.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    list.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                if (DCPXon)
                {
                    list.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }

                // XLA is asked for only when the calculated dry air temperature is below -10;
                // exactly -10 adds nothing.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                {
                    list.Add(new FormattedText(string.Format(GetLocalizedString(ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }

                if (unitConfig.IsValue("heat_recovery", "T") && !unitConfig.IsValue("plumbing", "00"))
                {
                    list.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_TotalRecoveryAndHydronicKit", language)));
                }

            }

            return list;

        }

        #region "Support Methods"
        /// <summary>
        /// Commercial code of the data cached in ke; an empty value forces GetUnitData to reload on
        /// its next call.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set from the power supply option in GetUnitData and passed to the pump list and the
        /// calculator.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Set to 400 for every power supply option and passed to the calculator.
        /// </summary>
        private int nominalVolt;

        eSelectionType selType;

        /// <summary>
        /// Filled by Setup and looked up by application code in the option updates and
        /// loadEnvelopes.
        /// </summary>
        ThermostaticValveCollection tValves = new ThermostaticValveCollection();
        /// <summary>
        /// Captured at load time so switching hasOptionalXP10 off can add EUROVENT back.
        /// </summary>
        private bool isEuroventCertified;
        private Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes standardGasType;
        /// <summary>
        /// Pumps counted as standby for plumbing codes starting with D; reset to 0 at each plumbing
        /// load.
        /// </summary>
        private int standby_pumps;

        /// <summary>
        /// Checks the air temperature control and resets an out-of-range value to the default 35.
        /// In Checking mode the range becomes the lowest and highest Y value over all cooling
        /// envelopes instead of -20 to 50. Total recovery ("T") sets the lower bound to 0 in either
        /// mode. Rounding to five decimals keeps tiny floating errors from pushing a value at the
        /// edge out of range.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {

            double MIN = COOLING_AIR_MIN;
            double MAX = COOLING_AIR_MAX;
            double DEFAULT = COOLING_AIR;
            double val = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {

                var globalEnvelopes = loadEnvelopes(eCalcWhere.Cooling);
                MIN = globalEnvelopes.Min(envelope => envelope.MinY());
                MAX = globalEnvelopes.Max(envelope => envelope.MaxY());

            }

            if (unitConfig.IsValue("heat_recovery", "T")) { MIN = 0; }

            if (val < MIN | val > MAX)
            {
                tbox.value = DEFAULT;
            }

            tbox.minimum_value = MIN;
            tbox.maximum_value = MAX;

        }

        /// <summary>
        /// Same check for the water outlet control, with limits -8 to 18 and default 7 outside
        /// Checking mode. In Checking mode the chosen application's valve sets the range: "°" uses
        /// its two values as minimum and maximum, Y and Z cap the maximum and make it the default,
        /// and any other application raises the minimum. For example 10 with application Y, whose
        /// valve was registered with 4, is reset to 4.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {

            double MIN = COOLING_WATER_OUT_MIN;
            double MAX = COOLING_WATER_OUT_MAX;
            double DEFAULT = COOLING_WATER_OUT;
            double val = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {

                var globalEnvelopes = loadEnvelopes(eCalcWhere.Cooling);
                if (unitConfig.IsValue("application", "°"))
                {
                    MIN = (tValves.Find(unitConfig.GetKey("application"))).Slicers[0];
                    MAX = (tValves.Find(unitConfig.GetKey("application"))).Slicers[1];
                }
                else
                {
                    if (unitConfig.IsValue("application", "Y") | unitConfig.IsValue("application", "Z"))
                    {
                        MAX = (tValves.Find(unitConfig.GetKey("application"))).Slicers[0];
                        DEFAULT = MAX;
                    }
                    else
                    {
                        MIN = (tValves.Find(unitConfig.GetKey("application"))).Slicers[0];
                    }
                }

            }

            if (val < MIN | val > MAX)
            {
                tbox.value = DEFAULT;
            }

            tbox.minimum_value = MIN;
            tbox.maximum_value = MAX;

        }

        /// <summary>
        /// Runs the full-load calculation on ke and then, unless the calculation mode is Speed, the
        /// cooling energy analysis, part-load results and IPLV. Cooling inputs come from the Setup
        /// defaults and the exchanger data in ke; heating inputs are filled only when recovery is
        /// requested, otherwise an empty UnitInfo is passed. cooling_load stays 1 for both the
        /// energy analysis and part load.
        /// </summary>
        private void calcWorkingModes()
        {

            AirToWater.UnitInfo uInfoCooling = new AirToWater.UnitInfo();
            AirToWater.UnitInfo uInfoHeating = new AirToWater.UnitInfo();

            double cooling_load = 1;

            #region "Assegnamenti comuni"
            uInfoCooling.WaterOut_temperature = COOLING_WATER_OUT;
            uInfoCooling.DT = COOLING_WATER_DT;
            uInfoCooling.DT_min = COOLING_WATER_DT_MIN;
            uInfoCooling.DT_max = COOLING_WATER_DT_MAX;

            uInfoCooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            uInfoCooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            uInfoCooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            uInfoCooling.Capacity = ke.GeneralData.Cooling.Capacity;
            uInfoCooling.Power = ke.GeneralData.Cooling.Power;
            uInfoCooling.Current = ke.GeneralData.Cooling.Current;

            uInfoCooling.Air_temperature = COOLING_AIR;
            #endregion

            uInfoCooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            uInfoCooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            uInfoCooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // Partial recovery ("D") loads only a capacity polynomial, while any other recovery
            // option loads both capacity and absorbed power for total recovery.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    uInfoHeating.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    //Fisso che sotto i 20 °C non calcolo
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else
                {
                    uInfoHeating.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    uInfoHeating.coeff_power = loadPolyData(ePolyType.TotalRecoveryAbsorbed);
                }

                #region "Assegnamenti recupero"
                uInfoHeating.Capacity = ke.GeneralData.Recovery.Capacity;
                uInfoHeating.Power = ke.GeneralData.Recovery.Power;
                uInfoHeating.WaterOut_temperature = RECOVERY_WATER_OUT;
                uInfoHeating.DT = RECOVERY_WATER_DT;
                uInfoHeating.DT_min = RECOVERY_WATER_DT_MIN;
                uInfoHeating.DT_max = RECOVERY_WATER_DT_MAX;

                uInfoHeating.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                uInfoHeating.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                uInfoHeating.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                #endregion
            }

            // Only the cooling and recovery slots are filled; the second and third are passed as
            // null.
            var calculator = new AirToWater(uInfoCooling, (AirToWater.UnitInfo)null, (AirToWater.UnitInfo)null, uInfoHeating, nominalVolt, unitVolt, ke.CalculationRule);
            calculator.IsVBlock = true;
            calculator.HasOptionalXP10 = this.hasOptionalXP10;
            calculator.SkipStatusOnErrors = this.SkipStatusOnErrors;
            calculator.Run(ke);

            // DCPXon is kept for TechnicalDocument and GetNotes, and the calculator's messages
            // join ke.Messages so GetUnitData can report its errors.
            this.DCPXon = calculator.IsDCPactive;
            ke.Messages.AddRange(calculator.Messages);

            // Speed mode stops here, so part-load data and IPLV are not updated.
            if (CalculationMode == SelectionCalculationMode.Speed) { return; }

            Tuple<string, string> polynomialKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The energy analysis runs only when the cooling result is valid and part-load data
            // exists for these keys.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polynomialKeys.Item1, polynomialKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                calculator.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polynomialKeys.Item1, polynomialKeys.Item2, COOLING_WATER_DT, cooling_load);
            }

            part_load.hasOptionalXP10 = hasOptionalXP10;

            // A first row with WaterDT 0 receives the full-load flow before the part-load
            // calculation; afterwards a first row at load 100 is overwritten with the full-load
            // capacity, power and EER so both tables agree.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {

                //Check PartLoadData to findout 100% load data
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                part_load.Calculate(
                    unitCode,
                    unitConfig.GetKey("size"),
                    polynomialKeys.Item1,
                    polynomialKeys.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity,
                    ke.GeneralData.Cooling.Power,
                    COOLING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    cooling_load,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling,
                    ke.CalculationRule
                    );

                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {

                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();

                }

            }

            // IPLV is computed outside the status check, with the AHRI rule for 50 Hz and a copy
            // of the pumps.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(
                unitCode,
                unitConfig.GetKey("size"),
                polynomialKeys.Item1,
                polynomialKeys.Item2,
                ke.GeneralData.Cooling.Capacity,
                ke.GeneralData.Cooling.Power,
                COOLING_WATER_DT,
                ke.GeneralData.WaterExchanger.Kcoefficient,
                ke.Results.Cooling.Pumps.DeepCopy(),
                AHRI_RULE_FOR_50HZ
                );

        }

        /// <summary>
        /// Loads polynomial coefficients at the temperature each type depends on: the dry air
        /// temperature for cooling and partial recovery, the recovery water outlet for total
        /// recovery. Each type uses the search keys of its operating mode. A type not listed gets
        /// NaN and empty keys and is still passed to LoadPolynomial.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {

            double AIR_temp;
            Tuple<string, string> polynomialSearchKeys;

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    AIR_temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    polynomialSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;

                case ePolyType.PartialRecoveryCapacity:
                    AIR_temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    polynomialSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;

                case ePolyType.TotalRecoveryCapacity:
                case ePolyType.TotalRecoveryAbsorbed:
                    AIR_temp = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    polynomialSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Water_Recovery, unitConfig.CommercialCode);
                    break;

                default:
                    AIR_temp = double.NaN;
                    polynomialSearchKeys = Tuple.Create(string.Empty, string.Empty);
                    break;
            }

            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polynomialSearchKeys.Item1, polynomialSearchKeys.Item2, unitType, 0, AIR_temp);

        }

        /// <summary>
        /// Loads the pump list for the plumbing option, adds each pump's maximum current to FLA and
        /// LRA when those are already positive, then adds hydronic kit weights. Plumbing "00"
        /// returns at once, so no pumps, currents, weights or pump check apply. For codes starting
        /// with D every loaded pump counts as standby.
        /// </summary>
        private void loadPlumbingData()
        {

            bool do_weights_empty;
            bool do_weights_working;

            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00")) { return; }
                       
            ke.Results.Cooling.Pumps = zentaVio.Generic.LoadPumpList(
                       unitCode, 
                       unitConfig.GetKey("size"), 
                       unitConfig.GetKey("model"), 
                       unitConfig.GetKey("version"),
                       unitConfig.GetKey("plumbing"),
                       unitVolt);

            if (unitConfig.GetKey("plumbing").StartsWith("D"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            foreach (pumpData pp in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pp.MaximumInputCurrent;
                }

                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pp.MaximumInputCurrent;
                }
            }

            //Controllo se devo caricare i pesi contenuti nella diagram_generator_1407.
            do_weights_empty = ke.GeneralData.Weight_empty > 0;
            // A weight that loaded as 0 stays 0. Two water exchangers with two circuits add the
            // first pair twice; with three circuits they add the first and second pairs. For
            // example an empty weight of 1000 and a first value of 50 give 1100 with two
            // exchangers and two circuits. Any exception in this block zeroes both weights.
            do_weights_working = ke.GeneralData.Weight_working > 0;
            //...ed in caso lo faccio
            try
            {
                double[] weights = zentaVio.Generic.LoadGenericDiagram_NoCatch(unitCode, string.Empty, string.Empty, "50", unitConfig.GetKey("plumbing"));
                if (do_weights_empty) { ke.GeneralData.Weight_empty += (int)weights[0]; }
                if (do_weights_working) { ke.GeneralData.Weight_working += (int)weights[1]; }
                if (ke.GeneralData.WaterExchanger.Number == 2 && ke.GeneralData.CoolingCircuit.CircuitNumber == 2)
                {
                    if (do_weights_empty) { ke.GeneralData.Weight_empty += (int)weights[0]; }
                    if (do_weights_working) { ke.GeneralData.Weight_working += (int)weights[1]; }
                }
                if (ke.GeneralData.WaterExchanger.Number == 2 && ke.GeneralData.CoolingCircuit.CircuitNumber == 3)
                {
                    if (do_weights_empty) { ke.GeneralData.Weight_empty += (int)weights[2]; }
                    if (do_weights_working) { ke.GeneralData.Weight_working += (int)weights[3]; }
                }
            }
            catch (Exception)
            {
                ke.GeneralData.Weight_empty = 0;
                ke.GeneralData.Weight_working = 0;
            }

            // A missing pump match is recorded as a message that cannot be cleared, after the
            // weights are set.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }

        }

        /// <summary>
        /// Uses the current configuration, with the fan group merged into the version as in the
        /// data loads.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(
                unitConfig.GetKey("size"),
                BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                unitConfig.GetKey("application"),
                operationMode);
        }

        /// <summary>
        /// Loads envelopes for the given size and version and splits each at the values of the
        /// application's valve, using that valve's envelope index. With partial recovery ("D") the
        /// envelope tagged "dcp" is merged into the standard one and removed, leaving a single
        /// standard area; both must exist for this.
        /// </summary>
        private List<Envelope> loadEnvelopes(
            string unitSize, string unitVersion,
            string unitApplication, eCalcWhere operationMode)
        {

            List<Envelope> envelopes = zentaVio.Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
            ThermostaticValve tValve = tValves.Find(unitApplication);

            foreach (Envelope env in envelopes) { env.SplitFromXvalue(tValve.Slicers, tValve.EnvelopeIndex); }

            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                var dcp = envelopes.Find(env => env.Tag == "dcp");
                var standard = envelopes.Find(env => env.Type == Envelope.EnvelopeType.Standard);

                if (standard != null & dcp != null)
                {
                    standard.MergeWith(dcp);
                    envelopes.Remove(dcp);
                }
            }

            return envelopes;

        }

        /// <summary>
        /// Returns 0 for fan group J without reading data; otherwise the value at position type in
        /// the diagram row for size and version. GetUnitData reads position 0 for ESEER.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {

            if (unitConfig.IsValue("fan_group", "J")) { return 0; }

            return zentaVio.Generic.LoadGenericDiagram(
                unitCode,
                unitConfig.GetKey("size"),
                unitConfig.GetKey("version"),
                "0", "0")[type];

        }
        #endregion

    }
}
