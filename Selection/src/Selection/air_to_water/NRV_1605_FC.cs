/*
 * Loads, calculates and documents one air-cooled chiller selection with free cooling, working on
 * one cached data set held in ke. Either Init overload must run first: it sets unitCode and
 * unitConfig and then calls Setup, which fills the temperature limits and thermostatic valve
 * entries that the rest of the class reads. GetUnitData loads database values once per commercial
 * code, applies option-specific adjustments, and then calls calcWorkingModes to run the AirToWater
 * calculator and, in yearly mode, the energy and part-load analyses. Envelopes are read from the
 * database, split by valve entries and merged or replaced per operating mode. GetAvailableUnits,
 * UpdateOptions and TechnicalDocument reuse those envelopes and the DCPXon flag left by the last
 * calculation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using PageDocument;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Keeps one loaded data set between calls, keyed by the last commercial code, so repeated
    /// calls with the same code skip the database load and only recalculate.
    /// </summary>
    class NRV_1605_FC : _Base
    {
        #region Special subclasses
        //###############################################
        #endregion

        #region Private fields & methods
        //###############################################
        private string oldComCode = String.Empty;
        /// <summary>
        /// Valve entries looked up by application option in loadEnvelopes; they supply the Slicers
        /// and EnvelopeIndex used to split every loaded envelope.
        /// </summary>
        private Calculator.ThermostaticValveCollection tValves = new Calculator.ThermostaticValveCollection();
        /// <summary>
        /// Both voltages are set to 400 on each fresh load in GetUnitData and are passed to
        /// AirToWater and to the free-cooling energy analysis.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking mode makes UpdateCoolTBS take its air limits from the cooling envelopes instead
        /// of the fixed defaults.
        /// </summary>
        private eSelectionType selType;

        /// <summary>
        /// Builds a private ConfigEngine; isEngineLinked is false, so later calls push each
        /// incoming commercial code into this engine.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Only unitCode loses the suffix, for example "ABC.UE" becomes "ABC"; the ConfigEngine
            // on the next lines is built from the unmodified unit_code.
            unitCode        = unit_code.Replace(".UE", ""); ;
            selType        = sel_type;
            unitConfig      = new ConfigEngine(unit_code);
            unitConfig.BindToMatches    = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked              = false;
            Setup();
        }
        /// <summary>
        /// Adopts an engine owned elsewhere. The selection type is inferred from BindToMatches, and
        /// isEngineLinked set to true stops every method here from overwriting the engine's
        /// commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode        = engine.UnitCode.Replace(".UE", ""); ;
            selType        = (engine.BindToMatches) ? eSelectionType.Checking : eSelectionType.Commercial;
            unitConfig      = engine;
            isEngineLinked  = true;

            Setup();
        }
        /// <summary>
        /// Called last by both Init overloads, after unitCode and unitConfig are set.
        /// </summary>
        private void Setup()
        {
            part_load       = new partLoad();

            // Cooling defaults: air from -10 to 48 (35 by default), leaving water from 4 to 15 (7
            // by default), water ΔT from 3 to 10 (5 by default).
            COOLING_AIR_MIN     = -10;
            COOLING_AIR_MAX     = 48.0;
            COOLING_AIR         = 35.0;
            COOLING_WATER_OUT_MIN   = 4.0;
            COOLING_WATER_OUT_MAX   = 15.0;
            COOLING_WATER_OUT       = 7.0;
            COOLING_WATER_DT_MIN    = 3.0;
            COOLING_WATER_DT_MAX    = 10.0;
            COOLING_WATER_DT        = 5.0;

            // Free-cooling inlet limits are derived from the cooling ones: minimum 4 + 3 = 7 and
            // maximum 15 + 10 = 25.
            FREECOOLING_WATER_IN_MIN  = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX  = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN       = -20.0;
            // The air ceiling sits 2 below the maximum water inlet, so 25 - 2 = 23.
            FREECOOLING_AIR_MAX       = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR           = 2.0;

            // Recovery defaults: leaving water from 40 to 65 (45 by default) and ΔT from 3 to 15
            // (5 by default).
            RECOVERY_WATER_OUT_MIN   = 40.0;
            RECOVERY_WATER_OUT_MAX   = 65.0;
            RECOVERY_WATER_OUT       = 45.0;
            RECOVERY_WATER_DT_MIN    = 3.0;
            RECOVERY_WATER_DT_MAX    = 15.0;
            RECOVERY_WATER_DT        = 5.0;

            UnitInfo.Family = Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type   = Calculator.UnitInfos.Types.FreeCooling;

            //! THERMOSTAT VALVE -------------------------
            tValves.Add(new Calculator.ThermostaticValve("°", 4.0, 1));
            // Both application options receive the same valve parameters.
            tValves.Add(new Calculator.ThermostaticValve("X", 4.0, 1));
            //! ------------------------------------------
        }
        #endregion

        #region Public stuff
        //###############################################
        public override bool GetUnitData(ref Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: ke is reused and only recalculated, with no
            // database access.
            if (oldComCode == unitDS.CommercialCode)
            {
                // Other public methods may have pushed a different code into an unlinked engine
                // since the last call, so the engine is resynchronised before calculating.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    //! Copy again 'results' because the calculator changes their local values in any case
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    // Any message left in ke after the copy is returned to the caller, and the
                    // calculation is skipped.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here on ke is the caller's data set and is filled in place; it is handed
                // back through unitDS at the end.
                ke = unitDS;

                // The code is recorded before loading; each failure path below empties it again.
                oldComCode = unitDS.CommercialCode;
                //! Don't do this 'Linking' if the unit has been already linked in order to preserve external modifications
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                // Reading the size key is followed by a check for a parsing error from the engine,
                // which aborts the load.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = String.Empty;
                    return false;
                }

                // Leftover values are cleared before the database load fills the data set.
                ke.ClearData();

                // Rates data -------------------------------
                ke.rateItaly    = unitConfig.UnitRateIta;
                // Both rates come straight from the engine after the commercial code has been
                // applied.
                ke.rateForeign  = unitConfig.UnitRateExp;
                // ------------------------------------------

                unitVolt    = 400;
                // Fixed at 400 for this unit; a cached reload does not reset them.
                nominalVolt = 400;

                // "°" is the heat_recovery option that means no recovery; with it the recovery
                // query key is left empty.
                var forbidden = "°";

                // With recovery fitted, the key joins the recovery and version options through
                // BuildDbVersion.
                var qRecovery   = (unitConfig.IsValue("heat_recovery", forbidden)) ? "" : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"));
                // The free-cooling ESEER key is built the same way whether or not recovery is
                // fitted.
                var qFreeCooling= BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"));
                // Version plus fan group is the same combination loadEnvelopes uses, so the detail
                // data and the envelopes come from matching rows.
                var qNoise      = BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

                // Ten database keys are passed in the order the inline labels show; a failed load
                // empties the cache code so the next call retries.
                if (!ke.LoadValues(
                    /* Cooling        */ unitConfig.GetKey("version"),
                    /* CoolingDetail  */ qNoise,
                    /* CoolingESEER   */ unitConfig.GetKey("version"),
                    /* Recovery       */ qRecovery,
                    /* RecoveryDetail */ unitConfig.GetKey("heat_recovery"),
                    /* RecoveryESEER  */ unitConfig.GetKey("version"),
                    /* FreeCooling    */ unitConfig.GetKey("version"),
                    /* FCoolingDetail */ unitConfig.GetKey("version"),
                    /* FCoolingESEER  */ qFreeCooling,
                    /* FCoolingEAER   */ unitConfig.GetKey("version")))
                { oldComCode = String.Empty; return false; }

                // The cooling reference inlet is the outlet plus ΔT, so 7 + 5 = 12 against an
                // outlet of 7 at 35 air.
                ke.GeneralData.Cooling.referenceAirTemperatureDB    = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN  = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // The free-cooling reference uses the default air of 2 and the air ceiling of 23
                // computed in Setup.
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB    = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN  = FREECOOLING_WATER_IN;

                // The "_SP" suffix is added only when the technical space data is not empty.
                ke.GeneralData.Dimensions.DrawingName   = $"MonoVBlock{ (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP") }.jpg";

                //! Free coil option shouldn't have dry and weights
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    // The zeroed empty weight also skips the working-weight computation below,
                    // which requires Weight_empty > 0.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
                // Fan group J zeroes only the weights; gas and oil charges are kept.
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // The calculation runs on both the cached and the fresh path, whenever the caller asks
            // for it.
            if (CalculateToo)
                calcWorkingModes();

            // Working weight is the empty weight plus the water content, cut to int: 1200 + 85.6
            // gives 1285. When recovery is fitted, its content is added too, and a zero recovery
            // content blanks the working weight instead of showing an incomplete figure.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working  = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                        ke.GeneralData.Weight_working = 0;
                    else
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                }
            }

            // The caller receives the filled set; success means the messages hold no errors, even
            // if warnings exist.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }
        /// <summary>
        /// Returns the model and version option codes used as polynomial keys. It returns an empty
        /// pair when the class is not initialised or the pushed code fails to parse. For an
        /// unlinked engine it also sets the commercial code as a side effect.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, String commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(String.Empty, String.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;

                //! Clear the user editing on 'failure'
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(String.Empty, String.Empty);
            }

            String m = unitConfig.GetKey("model");
            String v = unitConfig.GetKey("version");

            return Tuple.Create(m, v);
        }
        /// <summary>
        /// Update options and ranges according to user input
        /// </summary>
        /// <param name="commercial_code">Commercial code of the unit to evaluate</param>
        /// <param name="ctrls">Controls which user is interacting with</param>
        public override void UpdateOptions(String commercial_code, List<Calculator.control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
        }
        /// <summary>
        /// The local envelope build is used only when the engine now holds the requested code,
        /// which a linked engine may not; otherwise the base class answers. The extra parameters
        /// are not used here.
        /// </summary>
        public override List<Calculator.Envelope> GetEnvelopes(String commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }
        /// <summary>
        /// Returns an empty list unless free cooling is searched and at least one of the two
        /// high-efficiency versions is requested. Version "A" maps to the high-efficiency key and
        /// "E" to the low-noise one.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Calculator.sAWchiller referenceDS)
        {
            var unitsFound  = new List<Tuple<string, string>>();
            DataTable res   = null;
            var versions    = new List<string>();
            var coolingCapacity = Tuple.Create(0, 0);
            var freeCoolingCapacity = Tuple.Create(0, 0);

            if (!searchedKeys.Contains("air_freecooling"))
                return unitsFound;

            if (searchedKeys.Contains("version-highefficiency"))
                versions.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
                versions.Add("E");

            if (versions.Count == 0)
                return unitsFound;

            for (var i = 0; i < versions.Count; i++)
                versions[i] = BuildDbVersion(versions[i]);

            // Each window spans the asked capacity reduced and raised by its tolerance percentage.
            // It stays at (0, 0) when nothing was asked for that mode.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                coolingCapacity = Tuple.Create(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
            {
                freeCoolingCapacity = Tuple.Create(
                    referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100));
            }

            // Database sizes and versions that fall inside the requested capacity windows become
            // the candidates tried below.
            res = FindUnitRange(unitCode, versions.ToArray(), coolingCapacity, null, freeCoolingCapacity);
            if (res == null || res.Rows.Count == 0) return unitsFound;

            // The engine's current option codes are used as a template; position 0 receives the
            // size and the version slot is overwritten for each database row.
            var currentOpts = unitConfig.GetChosenOptions();
            var found       = false;
            foreach (DataRow row in res.Rows)
            {
                currentOpts[0]      = row["Size"].ToString();
                currentOpts[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                var fanGroupIndex = unitConfig.GetKeyIndex("fan_group");
                // For each size, version and fan group, applications are tried in order. The first
                // one that passes the configuration check and whose cooling envelope covers the
                // requested leaving water temperature is added, and then the application loop
                // stops.
                foreach (var fanGroup in unitConfig.GetKeyOptionList("fan_group"))
                {
                    found = false;
                    currentOpts[fanGroupIndex] = fanGroup;

                    var appIndex = unitConfig.GetKeyIndex("application");
                    foreach (var application in unitConfig.GetKeyOptionList("application"))
                    {
                        if (found) break;
                        currentOpts[appIndex] = application;

                        if (unitConfig.CheckConfiguration(currentOpts) &&
                            loadEnvelopes(
                                currentOpts[unitConfig.GetKeyIndex("size")],
                                BuildDbVersion(currentOpts[unitConfig.GetKeyIndex("version")], currentOpts[unitConfig.GetKeyIndex("fan_group")]),
                                currentOpts[unitConfig.GetKeyIndex("application")],
                                eCalcWhere.Cooling).IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                        {
                            // Each result pairs the unit code with the unit name followed by all
                            // option codes joined without separators.
                            unitsFound.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", currentOpts.ToArray())));
                            found = true;
                        }
                    }
                }
            }

            return unitsFound;
        }
        /// <summary>
        /// Fan speed control is reported for fan group J or version E.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "E");
        }
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            // VOL is shown unless fan group is J, provided DCP was active in the last calculation
            // or the version is E. DCP is shown only when it was active and neither J nor E
            // applies. DCPXon comes from calcWorkingModes, so the document reflects the last
            // GetUnitData call made with CalculateToo.
            var showVOL = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "E"));
            var showDCP = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("version", "E"));

            return GetTechnicalDocument(
                language, unitConfig, "model",
                showVOL, showDCP, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.FreeCooling.Capacity, ke.Results.FreeCooling.AirExchanger.DryTemperature, ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                null, 0, 0, 0, 0, 0,
                mSystem_converter);
        }
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var notes = new List<Document.baseElement>();

            if (ke == null)
                return notes;

            if (warningOnly && unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                notes.Add(new Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

            return notes;
        }

        #region Private to znorm
        //###############################################
        private void UpdateCoolTBS(Calculator.control_item tbox)
        {
            // Fixed limits apply by default. In checking mode the min and max are taken from the Y
            // range of all cooling envelopes, and an empty envelope list makes Min throw.
            var minTS = COOLING_AIR_MIN;
            var maxTS = COOLING_AIR_MAX;
            var TS    = COOLING_AIR;
            var value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                var envList = loadEnvelopes(eCalcWhere.Cooling);
                minTS = envList.Min(envelope => envelope.MinY());
                maxTS = envList.Max(envelope => envelope.MaxY());
            }

            // A value outside the range, after rounding to 5 decimals, is reset to the default 35,
            // even when 35 itself lies outside the envelope range.
            if (value < minTS | value > maxTS)
            {
                tbox.value = TS;
            }
            tbox.minimum_value = minTS;
            tbox.maximum_value = maxTS;
        }

        /// <summary>
        /// Specialized method that calc different working modes
        /// </summary>
        private void calcWorkingModes()
        {
            // Builds the cooling, free-cooling and recovery inputs for AirToWater from ke's
            // general data and the limits set in Setup. It then runs the calculator and, in yearly
            // mode, the ESEER, free-cooling energy, part-load and IPLV analyses, all of which
            // write into ke. derate_recovery stays at 1.0.
            AirToWater calc;
            var coolData    = new AirToWater.UnitInfo();
            var freeCooData = new AirToWater.UnitInfo();
            var mlaData     = new AirToWater.UnitInfo();
            var derate_recovery = 1.0;

            coolData.Capacity       = ke.GeneralData.Cooling.Capacity;
            coolData.Power          = ke.GeneralData.Cooling.Power;
            coolData.Current        = ke.GeneralData.Cooling.Current;
            coolData.Air_temperature    = COOLING_AIR;
            coolData.WaterOut_temperature   = COOLING_WATER_OUT;
            coolData.DT             = COOLING_WATER_DT;
            coolData.DT_min         = COOLING_WATER_DT_MIN;
            coolData.DT_max         = COOLING_WATER_DT_MAX;
            coolData.Kcoefficient   = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolData.Qmin           = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolData.Qmax           = ke.GeneralData.WaterExchanger.MaximumFlow;
            // loadPolyData reads ke.Results.Cooling.AirExchanger.DryTemperature as a cut-off, so
            // the results must already hold the requested conditions.
            coolData.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolData.coeff_power    = loadPolyData(ePolyType.CoolingAbsorbed);
            coolData.envelopes      = loadEnvelopes(eCalcWhere.Cooling);

            freeCooData.Capacity            = ke.GeneralData.FreeCooling.Capacity;
            freeCooData.Power               = ke.GeneralData.FreeCooling.Power;
            freeCooData.Air_temperature     = FREECOOLING_AIR;
            freeCooData.WaterOut_temperature= FREECOOLING_WATER_IN;
            freeCooData.Kcoefficient        = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            freeCooData.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
            freeCooData.envelopes = loadEnvelopes(eCalcWhere.FreeCooling);

            if (ke.Results.Recovery.ToDo)
            {
                mlaData.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;

                mlaData.Capacity       = ke.GeneralData.Recovery.Capacity;
                mlaData.Power          = ke.GeneralData.Recovery.Power;
                mlaData.WaterOut_temperature   = RECOVERY_WATER_OUT;
                mlaData.DT             = RECOVERY_WATER_DT;
                mlaData.DT_min         = RECOVERY_WATER_DT_MIN;
                mlaData.DT_max         = RECOVERY_WATER_DT_MAX;
                mlaData.Kcoefficient   = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                mlaData.Qmin           = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                mlaData.Qmax           = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The recovery data is passed even when recovery was not requested; it then has only
            // default fields.
            calc = new AirToWater(coolData, freeCooData, null, mlaData, nominalVolt, unitVolt, ke.CalculationRule)
            {
                IsVBlock = true,
                SkipStatusOnErrors = SkipStatusOnErrors,
            };
            calc.Run(ke);
            // Kept for TechnicalDocument and the envelope checks done after this call.
            DCPXon = calc.IsDCPactive;
            ke.Messages.AddRange(calc.Messages);

            //! At this point, if at least one of the conditions below are not satisfied the calculation should stop, except for checking selections
            if (CalculationMode == Calculator.SelectionCalculationMode.Year)
            {
                // The keys are read with the engine's own code, so an unlinked engine is not
                // changed here.
                var polynomial = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

                //! ESEER ------------------------
                if (ke.Results.Cooling.Status &&
                    partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polynomial.Item1, polynomial.Item2, partLoad.OperatingMode.Cooling))
                //! -------------------
                {
                    // The ESEER analysis runs only when the cooling calculation succeeded and
                    // part-load data exists for this size, model and version.
                    calc.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polynomial.Item1, polynomial.Item2, COOLING_WATER_DT, derate_recovery, ke.Results.Cooling.WaterExchanger.InletTemperature);
                }

                if (ke.Results.FreeCooling.Status)
                    calc.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, polynomial.Item1, polynomial.Item2, COOLING_WATER_DT, derate_recovery, freeCooData, coolData, nominalVolt, unitVolt);

                //! PART LOAD
                if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
                {
                    // A first part-load point with no ΔT takes the full-load water flow from the
                    // cooling result.
                    if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                        ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;

                    // IPLV below is computed in yearly mode whether or not this block ran.
                    part_load.Calculate(
                        unitCode, unitConfig.GetKey("size"), polynomial.Item1, polynomial.Item2, ke.Results.Cooling.PartLoadData,
                        ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                        derate_recovery, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, rule: ke.CalculationRule);

                    //! We override the 100% case with checking values
                    if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                    {
                        // The 100% point takes the full-load capacity and power, and its EER is
                        // the cooling COP value.
                        ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                        ke.Results.Cooling.PartLoadData[0].Power    = ke.Results.Cooling.Power;
                        ke.Results.Cooling.PartLoadData[0].EER      = ke.Results.Cooling.COP();
                    }
                }
                //! ---------

                ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), polynomial.Item1, polynomial.Item2,
                                                            ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                                                            ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
            }
        }

        /// <summary>
        /// The cut-off follows the polynomial type. Cooling capacity, cooling absorbed power and
        /// the free-cooling water and above-water-limit modes use the cooling air dry temperature.
        /// Free-cooling air mode uses 0, and every other type, for example partial recovery, gets
        /// NaN.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            var keys        = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var cut_off_temp= unitType == ePolyType.CoolingCapacity || unitType == ePolyType.CoolingAbsorbed ? ke.Results.Cooling.AirExchanger.DryTemperature :
                            unitType == ePolyType.FreeCoolingCapacity_AirMode ? 0 : // no limit applies
                            (unitType == ePolyType.FreeCoolingCapacity_WaterMode || unitType == ePolyType.FreeCoolingCapacity_AboveWaterLimit) ? ke.Results.Cooling.AirExchanger.DryTemperature :
                            double.NaN;

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, cut_off_temp);
        }

        /// <summary>
        /// Uses the engine's current size, application, and version combined with fan group.
        /// </summary>
        private List<Calculator.Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"),
                                 BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                 unitConfig.GetKey("application"), operationMode);
        }
        private List<Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, eCalcWhere operationMode)
        {
            // Every loaded envelope is split using the valve entry for the application; an
            // application without a valve entry has nothing to look up.
            var envelopes = LoadEnvelopes(unitCode, unitSize, unitVersion);

            var statics = tValves.Find(unitApplication);
            foreach (var item in envelopes)
                item.SplitFromXvalue(statics.Slicers, statics.EnvelopeIndex);

            //! Prepare a new envelope ------------------------------------------------
            if (operationMode == eCalcWhere.FreeCooling)
            {
                // Free cooling discards the database envelopes. The corners, as (water in, air),
                // are (7, -20), (7, 5), (25, 23) and (25, -20), so the allowed air temperature
                // rises from 5 to 23 as the inlet goes from 7 to 25.
                var feenvelope = new Calculator.Envelope();
                feenvelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                feenvelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                feenvelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                feenvelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                feenvelope.LocalizationTag = "std"; //! "Standard operability limits"
                feenvelope.Type = Calculator.Envelope.EnvelopeType.Standard;

                // Applications Y and Z split at the standard envelope's max X plus 10 with index
                // 0; other applications split at its min X plus 3 with index 1.
                if (unitConfig != null)
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        feenvelope.SplitFromXvalue(envelopes.Find(e => e.Type == Calculator.Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0);
                    else
                        feenvelope.SplitFromXvalue(envelopes.Find(e => e.Type == Calculator.Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1);
                }

                // Only the synthesised free-cooling envelope is returned.
                envelopes.Clear();
                envelopes.Add(feenvelope, eCalcWhere.FreeCooling);
            }
            else if (unitConfig.IsValue("heat_recovery", "D"))
            {
                // For recovery option D, the envelope tagged "dcp" is merged into the standard one
                // and removed, leaving one standard envelope; this happens only when both are
                // present.
                var dcpEnv      = envelopes.Find(env => env.Tag == "dcp");
                var standardEnv = envelopes.Find(env => env.Type == Calculator.Envelope.EnvelopeType.Standard);

                if (standardEnv != null && dcpEnv != null)
                {
                    standardEnv.MergeWith(dcpEnv);
                    envelopes.Remove(dcpEnv);
                }
            }
            return envelopes;
        }
        #endregion
        //###############################################

        #endregion
    }
}
