/*
 * Configures and calculates one air-cooled chiller family that has free cooling and optional heat
 * recovery. An Init overload either builds its own configuration engine from a unit code or adopts
 * one that is already linked, and Setup then fixes the temperature limits that every other method
 * reads. GetUnitData parses the commercial code through the engine and loads database values into
 * the shared data set ke only when the code differs from the last one loaded. When asked, it then
 * runs calcWorkingModes to compute full-load, part-load and IPLV results. Envelopes, polynomials
 * and pump lists are looked up by keys built from the engine's chosen options, so the engine must
 * hold the right commercial code before those helpers run.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.air_to_water
{
    /// <summary>
    /// Selector for this unit family; the search, checking, document and note overrides all read
    /// the ke and unitConfig state that GetUnitData and Init leave behind.
    /// </summary>
    class NRB_1704_FC : _Base
    {
        /// <summary>
        /// Set to 400 whenever a new code is loaded; passed to the pump lookup and to the
        /// AirToWater calculator.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Nominal voltage handed to the calculator and to the free cooling energy analysis
        /// together with unitVolt.
        /// </summary>
        private int nominalVolt;

        /// <summary>
        /// Checking mode makes the update helpers narrow input limits to the loaded envelopes
        /// instead of the Setup constants.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Standby pump count added to the duty pumps in the technical document; reset to zero
        /// every time plumbing data is loaded.
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// Commercial code of the data currently held in ke; an empty string forces the next
        /// GetUnitData call to reload from the database.
        /// </summary>
        private string oldComCode = string.Empty;
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is stripped for the database lookups keyed by unitCode, while the
            // engine still receives the full unit code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // Checking selections bind the engine to matches; the engine-based Init overload
            // reverses this mapping to recover selType.
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // Not linked means this class owns the engine and sets its CommercialCode itself
            // before each keyed lookup.
            isEngineLinked = false;

            Setup();
        }

        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // Any engine not bound to matches is treated as a Manual selection.
            selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Manual;
            unitConfig = engine;
            // Linked engines keep the caller's commercial code; the guarded assignments elsewhere
            // leave it untouched.
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Called last by both Init overloads, so the limits exist before any data load or envelope
        /// build reads them.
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
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            // Free cooling water inlet limits are outlet limits plus DT limits: with these values
            // min is -8 + 3 = -5 and max is 18 + 10 = 28, so the air maximum becomes 28 - 2 = 26.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.FreeCooling;
        }

        // Retrieve basic data and calculate unit capacity -------------------------------------------
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as last time: the database load is skipped and ke is reused, and with
            // CalculateToo the caller's data set is refilled from ke through
            // ClearAndCopyDataButKeepingPumps.
            if (oldComCode == unitDS.CommercialCode)
            {
                // Re-pointed because PolynomialSearchKeys and the update and envelope overrides
                // also set CommercialCode on an unlinked engine.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Messages left on ke end the call with false, after they are handed to the
                    // caller's data set.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // A new code rebinds ke to the caller's data set before loading. oldComCode is
                // cleared again when the parse or the load fails, so a failed load does not count as
                // loaded on the next call.
                ke = unitDS;

                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;
                // The size key is read before the parse check; a ParsingCodeError in the third
                // item of Message means the code was rejected.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Data is cleared before the rates and database values are written, so nothing
                // from the previous code survives.
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // Every key is built from engine options in a fixed argument order; a
                // heat_recovery value of "°" passes an empty key in the recovery slot instead of a
                // model, recovery and version key.
                if (!ke.LoadValues(                                                                                 // autoUnitInitNEW ver.
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),                                   // encoding
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }),        // dbKeys.EERencod
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }),        // dbKeys.EERencod
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version") }),    // dbKeys.DEScod
                    unitConfig.GetKey("heat_recovery"),                                                         // part load table code
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),                                   // dbKeys.Cooling
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),                                   // dbKeys.FreeCooling
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),                                   // dbKeys.Recovery
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing") }),       // dbKeys.Electrical
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") })                                    // dbKeys.Dimension
                    ))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The reference inlet is outlet plus DT: with Setup defaults 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // Free cooling reference air, maximum air and inlet water are copied into the
                // general data next to the cooling references.
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                // select condenser drawing
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                {
                    // Four air exchangers pick the 2B drawing, "00" when plumbing is "00" and "XX"
                    // otherwise, plus "_SP" when technical space is not empty; plumbing "00" with
                    // empty space gives VBlock_2B00.jpg.
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_2B{0}{1}.jpg",
                        unitConfig.IsValue("plumbing", "00") ? "00" : "XX",
                        ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    // Otherwise the QE drawing takes "i" when dimension C is an exact multiple of
                    // 1190 and "e" otherwise; C = 2380 gives "i", C = 2000 gives "e".
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
                        ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e",
                        ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // calcola Liters
                loadPlumbingData();

                // Coil options I, R, S and V null the gas and oil charges loaded from the
                // database, so no charge values are carried for them.
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            // Runs for both the cached and the freshly loaded code.
            if (CalculateToo)
            {
                // verifica Heat Recovery + Lead/Lag
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // With recovery D and application Y or Z, an inlet below 35 adds
                    // TooLowInletTemp_Recovery and returns false before any mode is calculated;
                    // otherwise a check note is attached to the recovery results.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        // Added on every calculating call that passes the inlet check.
                        ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // calcola 100% modes
                calcWorkingModes();
            }

            // The caller receives ke; success means no error among its messages, including those
            // added by the calculator.
            unitDS = ke;
            return !unitDS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns model and version as the polynomial keys, or a pair of empty strings when the
        /// class is not initialized or the code fails to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                // Side effect on an unlinked engine: its commercial code changes, which is why
                // GetUnitData sets it again on the cached path.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string model = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");
            return Tuple.Create(model, version);
        }

        // ZONA UPDATE PER CHECKING -----------------------------------------------------------------
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            // Expects at least two controls: index 0 is the cooling air temperature box and index
            // 1 the cooling water outlet box.
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
        }

        // inviluppo selezione condensatore
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;
            // A linked engine holding a different code makes this fall back to the base envelopes
            // instead of this unit's.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        // GET UNITS IN RANGE
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Aldenex.ChillerSelector.Calculator.sAWchiller referenceDS)
        {
            List<Tuple<string, string>> retList = new List<Tuple<string, string>>();
            DataTable dtRows;
            List<string> coolingKeys = new List<string>(),
                         freecoolingKeys = new List<string>(),
                         versionKeys = new List<string>();
            Tuple<int, int> coolingRange = new Tuple<int, int>(0, 0),
                            freeCoolingRange = new Tuple<int, int>(0, 0);
            // Without the air_freecooling key this family is never offered.
            if (!searchedKeys.Contains("air_freecooling"))
                return retList;

            // splitta le versioni
            coolingKeys.Add("F"); //low noise
            coolingKeys.Add("P"); //low noise+low consumption

            if (searchedKeys.Contains("version-highefficiency"))
            {//alta efficienza 
                versionKeys.Add("A");
                versionKeys.Add("U");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {//super low noise+alta efficienza
                versionKeys.Add("E");
                versionKeys.Add("N");
            }
            
            if (versionKeys.Count == 0)
                return retList;

            for (int i = 0; i < coolingKeys.Count; i++)
            {
                for (int j = 0; j < freecoolingKeys.Count; j++)
                {
                    versionKeys.Add(Generic.BuildDbVersion(new string[] { coolingKeys[i], freecoolingKeys[j] }));
                }
            }

            // calcola i range di ricerca
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                // Search range is asked capacity times one minus and one plus the tolerance
                // percentage; with no capacity asked it stays (0, 0).
                coolingRange = new Tuple<int, int>(
                        referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                        referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            }
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
            {
                freeCoolingRange = new Tuple<int, int>(
                        referenceDS.Results.FreeCooling.Capacity_Asked * (1 - (referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100)),
                        referenceDS.Results.FreeCooling.Capacity_Asked * (1 + (referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100)));
            }

            // perform query
            dtRows = Generic.FindUnitRange(unitCode, versionKeys.ToArray(), coolingRange, null, freeCoolingRange);
            // No matching rows, or no table at all, returns an empty list.
            if (dtRows == null || dtRows.Rows.Count == 0)
                return retList;

            // The engine's chosen option list is reused as a scratch array and overwritten for
            // each row; index 0 holds the size.
            List<string> pIDs = unitConfig.GetChosenOptions();
            bool continueTest = false;
            foreach (DataRow row in dtRows.Rows)
            {
                // The Version column holds model and version separated by a space.
                string[] versionPair = row["Version"].ToString().Split(' ');

                pIDs[0] = row["Size"].ToString();
                pIDs[unitConfig.GetKeyIndex("model")] = versionPair[0];
                pIDs[unitConfig.GetKeyIndex("version")] = versionPair[1];

                List<string> fgs= unitConfig.GetKeyOptionList("fan_group").ToList();
                foreach (string fg in fgs)
                {
                    // Fan group M is never offered in the search.
                    if (fg == "M")
                        continue;

                    // Reset per fan group, so each fan group adds at most its first application
                    // that passes both tests.
                    continueTest = false;

                    pIDs[unitConfig.GetKeyIndex("fan_group")] = fg;
                    List<string> applications = unitConfig.GetKeyOptionList("application").ToList();
                    foreach (string app in applications)
                    {
                        if (continueTest)
                            continue;

                        pIDs[unitConfig.GetKeyIndex("application")] = app;
                        // A configuration counts only if the engine accepts it and its cooling
                        // envelopes cover the requested water outlet temperature on the x axis.
                        if (unitConfig.CheckConfiguration(pIDs))
                        {
                            List<Envelope> els = loadEnvelopes(pIDs[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(new string[] { pIDs[unitConfig.GetKeyIndex("application")], pIDs[unitConfig.GetKeyIndex("model")], pIDs[unitConfig.GetKeyIndex("version")], pIDs[unitConfig.GetKeyIndex("fan_group")] }), Generic.eCalcWhere.Cooling);
                            if (els.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                            {
                                // Each entry pairs the unit code with the unit name followed by
                                // all option letters concatenated.
                                retList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", pIDs.ToArray())));
                                continueTest = true;
                            }
                        }
                    }
                }
            }

            return retList;
        }

        // Check Fan Speed Controller Presence
        public override bool hasFanSpeedControl()
        {
            // Fan group J, recovery D, or version E or N report a fan speed controller.
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N");
        }

        // ********************
        // TECHNICAL DOCUMENT *
        // ********************
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has filled ke and an engine is bound.
            if (ke == null || unitConfig == null)
                return null;

            // DCPXon comes from the last calcWorkingModes run; fan group J suppresses both extras,
            // addSound needs any of DCPXon, recovery D or versions E and N, and addElect needs
            // DCPXon with none of the others.
            bool addSound = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
            bool addElect = DCPXon && !unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "E") && !unitConfig.IsValue("version", "N");

            // Plumbing "00" passes no plumbing key; the pump count includes standby pumps.
            return Generic.GetTechnicalDocument(language, unitConfig, "model", addSound, addElect, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.FreeCooling.Capacity, ke.Results.FreeCooling.AirExchanger.DryTemperature, ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00") ? null : "plumbing", ke.Results.Cooling.Pumps.Count + standby_pumps,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        /// <summary>
        /// Only warnings are produced, so a call with warningOnly false always returns an empty
        /// list.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> list = new List<Document.baseElement>();

            if (ke == null)
                return list;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                        list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                }

                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (!ke.Results.Recovery.ToDo)
                        list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                // air temp below -10 needs accessories XLA
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                    list.Add(new Document.FormattedText(String.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }
            return list;
        }

        // ZONA SERVIZIO #########################################################

        // WORK FUNCTION
        // _______________________

        // Update Cooling Air Temperature Box
        private void UpdateCoolTBS(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            // Starts from the Setup limits; in Checking mode the limits become the lowest and
            // highest Y over all cooling envelopes, and an out-of-range value resets to 35.
            double minValue = COOLING_AIR_MIN,
                    maxValue = COOLING_AIR_MAX,
                    refValue = COOLING_AIR;

            // Rounded to five decimals so tiny floating errors at a limit do not force a reset.
            double numValue = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> Envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                minValue = Envs.Min(envelope => envelope.MinY());
                maxValue = Envs.Max(envelope => envelope.MaxY());
            }

            if ((numValue < minValue) | (numValue > maxValue))
                tbox.value = refValue;

            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }

        // Update Cooling Water Outlet Temperature Box
        private void UpdateCoolTWout(Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            // Same pattern as the air box but on the envelope X range; in Checking mode the reset
            // value is clamped to the maximum, so an envelope topping out at 5 resets to 5 instead
            // of 7.
            double minValue = COOLING_WATER_OUT_MIN,
                    maxValue = COOLING_WATER_OUT_MAX,
                    refValue = COOLING_WATER_OUT;

            double numValue = Math.Round(tbox.value, 5);
            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> Envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                minValue = Envs.Min(envelope => envelope.MinX());
                maxValue = Envs.Max(envelope => envelope.MaxX());

                // adjust for coherence with tbs
                if (refValue > maxValue)
                    refValue = maxValue;
            }

            if ((numValue < minValue) | (numValue > maxValue))
                tbox.value = refValue;

            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }

        /// <summary>
        /// Builds cooling, free cooling and recovery inputs from ke and the Setup constants, runs
        /// the AirToWater calculator, and then, unless only basic info is wanted, adds part-load
        /// results and IPLV.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater AWbasedCalculator;
            AirToWater.UnitInfo coolingInfo = new AirToWater.UnitInfo(),
                freeCoolingInfo = new AirToWater.UnitInfo(),
                recoveryInfo = new AirToWater.UnitInfo();
            // Full water flow ratio passed to every energy analysis and part-load call.
            double percFlow = 1.0;

            // FILL MODES DATA
            // COOLING DATA
            coolingInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            coolingInfo.Power = ke.GeneralData.Cooling.Power;
            coolingInfo.Current = ke.GeneralData.Cooling.Current;
            coolingInfo.Air_temperature = COOLING_AIR;
            coolingInfo.WaterOut_temperature = COOLING_WATER_OUT;
            coolingInfo.DT = COOLING_WATER_DT;
            coolingInfo.DT_min = COOLING_WATER_DT_MIN;
            coolingInfo.DT_max = COOLING_WATER_DT_MAX;
            coolingInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolingInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolingInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolingInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            coolingInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            coolingInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // FREECOOLING DATA
            freeCoolingInfo.Capacity = ke.GeneralData.FreeCooling.Capacity;
            freeCoolingInfo.Power = ke.GeneralData.FreeCooling.Power;
            freeCoolingInfo.Air_temperature = FREECOOLING_AIR;
            freeCoolingInfo.WaterOut_temperature = FREECOOLING_WATER_IN;
            freeCoolingInfo.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            freeCoolingInfo.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_AirMode);
            freeCoolingInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);

            // RECOVERY DATA
            if (ke.Results.Recovery.ToDo)
            {
                recoveryInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                // Set after the recovery polynomial is loaded: a cooling air temperature of 18
                // turns recovery off, 20 or more keeps it.
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;

                recoveryInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                recoveryInfo.Power = ke.GeneralData.Recovery.Power;
                recoveryInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryInfo.DT = RECOVERY_WATER_DT;
                recoveryInfo.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryInfo.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // RESULTS CALCULATION
            AWbasedCalculator = new AirToWater(coolingInfo, freeCoolingInfo, null, recoveryInfo, nominalVolt, unitVolt, ke.CalculationRule);
            // Run writes its results into ke; its messages are appended to ke afterwards.
            AWbasedCalculator.IsVBlock = true;
            AWbasedCalculator.SkipStatusOnErrors = SkipStatusOnErrors;
            AWbasedCalculator.Run(ke);
            
            // Stored for TechnicalDocument, which reads it to choose the sound and electrical
            // sections.
            DCPXon = AWbasedCalculator.IsDCPactive;
            ke.Messages.AddRange(AWbasedCalculator.Messages);

            // EnergyAnalysis: COOLING
            if (CalculationMode == SelectionCalculationMode.BasicInfo)
                return;

            // Keys from the engine's model and version, shared by all part-load calls below.
            Tuple<string, string> pKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // CALC PART LOAD: COOLING
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), pKeys.Item1, pKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                // Cooling analysis runs only when full-load cooling succeeded and a part-load
                // table exists for this size and keys.
                AWbasedCalculator.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, pKeys.Item1, pKeys.Item2, COOLING_WATER_DT, percFlow, ke.Results.Cooling.WaterExchanger.InletTemperature);
            }

            // CALC PART LOAD: FREECOOLING
            if (ke.Results.FreeCooling.Status)
            {
                AWbasedCalculator.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, pKeys.Item1, pKeys.Item2, COOLING_WATER_DT, percFlow, freeCoolingInfo, coolingInfo, nominalVolt, unitVolt);
            }

            // if load 100 replace with standard value
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row without a water DT takes the nominal exchanger flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }

                part_load.Calculate(unitConfig.UnitCode, unitConfig.GetKey("size"), pKeys.Item1, pKeys.Item2, ke.Results.Cooling.PartLoadData,
                        ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, percFlow,
                        ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // load 100% data are not those of nominal operation
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // The 100% row is overwritten with the full-load results, so its capacity,
                    // power and EER match the nominal operation.
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // IPLV is computed under the 50 Hz AHRI rule even when cooling failed or no part-load
            // rows exist.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), pKeys.Item1, pKeys.Item2,
                        ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(),
                        Generic.AHRI_RULE_FOR_50HZ
                ); // calculate iplv
        }

        // Load Polynomials
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // Polynomials are always searched with cooling-mode keys; rateo is the cooling dry air
            // temperature for cooling and partial recovery, 0 for free cooling air mode and NaN
            // for any other type.
            double rateo;
            // Load Polynomials
            Tuple<string, string> pKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    rateo = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.FreeCoolingCapacity_AirMode:
                    rateo = 0;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    rateo = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    rateo = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), pKeys.Item1, pKeys.Item2, unitType, 0, rateo);
        }

        // Setup Work Data for Plumbing Component
        private void loadPlumbingData()
        {
            // Reset first so a "00" plumbing code leaves zero standby pumps and no pumps loaded.
            standby_pumps = 0;
            // skip if no plumb
            if (unitConfig.IsValue("plumbing", "00"))
                return;


            // Loaded after LoadValues, since the pump currents below are added to the FLA and LRA
            // values read from the database.
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            // Free cooling receives its own deep copy of the pump list rather than sharing it.
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            // Plumbing codes starting with D or B count every listed pump again as standby.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("B"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }
            foreach (pumpData p in ke.Results.Cooling.Pumps)
            {
                // add pump consuption
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
            }
            // No pumps found adds a PumpMissedMatch message that cannot be cleared.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        // Load Envelopes
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Envelope version key joins application, model, version and fan group from the
            // current engine options.
            return loadEnvelopes(unitConfig.GetKey("size"), Generic.BuildDbVersion(new string[] { unitConfig.GetKey("application"), unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group") }), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            // Cooling envelopes are always loaded, because even the free cooling envelope is cut
            // against them.
            List<Envelope> retList = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling, Generic.eCalcWhere.None);
            // build and/or apply freecooling envelope
            if (operationMode == Generic.eCalcWhere.FreeCooling)
            {
                List<Envelope> retFreeList = new List<Envelope>();
                Envelope newEnvelope = new Envelope();
                // With Setup values the corners are (-5, -20), (-5, -7), (28, 26) and (28, -20) as
                // water inlet against air temperature.
                newEnvelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                newEnvelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                newEnvelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                newEnvelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                newEnvelope.LocalizationTag = "std";
                newEnvelope.Type = Envelope.EnvelopeType.Standard;

                if (unitConfig != null)
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        // Single throws unless exactly one standard envelope without the "lno" tag
                        // exists; Y and Z split at its max X plus 10, the others at its min X plus
                        // 3.
                        newEnvelope.SplitFromXvalue(retList.Single(e => e.Type == Envelope.EnvelopeType.Standard && e.Tag != "lno").MaxX() + COOLING_WATER_DT_MAX, 0);
                    }
                    else
                    {
                        newEnvelope.SplitFromXvalue(retList.Single(e => e.Type == Envelope.EnvelopeType.Standard && e.Tag != "lno").MinX() + COOLING_WATER_DT_MIN, 1);
                    }
                }

                retFreeList.Add(newEnvelope, Generic.eCalcWhere.FreeCooling);
                return retFreeList;
            }
            return retList;
        }
    }
}
