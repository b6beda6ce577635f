/*
 * Loads, checks and calculates data for one condenserless, water-condensed chiller model selected
 * by commercial code. Init binds a configuration engine and Setup fixes the temperature limits and
 * the valve entries. GetUnitData loads the unit's data and pumps into DS once per commercial code,
 * then runs the cooling and recovery calculation. The other routines answer later queries from the
 * same DS and engine, so GetUnitData must run first. unitVolt and nominalVolt are set inside
 * GetUnitData before the pumps and the calculation use them. showValveChange is set by each
 * envelope load and read by GetNotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static PageDocument.Document;
using PageDocument.Charting;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using static Aldenex.ChillerSelector.partLoad;

namespace Selection.water_to_water
{
    /// <summary>
    /// Keeps the cached commercial code, the supply voltages chosen for it, the selection type and
    /// the valve entries that steer limits and envelopes.
    /// </summary>
    class NXW_1707_CL : _Base
    {

        #region "Routines"

        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is removed only from unitCode, which feeds the polynomial and
            // envelope lookups, while the engine keeps the full code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Checking mode binds the engine to matches; the engine overload below reverses this
            // mapping to get selType back.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // When false, this class owns the engine and pushes the caller's commercial code into
            // it on each call; an engine passed in already linked keeps its own code.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Standard;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // Each default lies inside its own range, e.g. user water out 7 between -10 and 18,
            // and recovery DT 5 between 3 and 15.
            COOLING_CONDENSING_MIN = 30;
            COOLING_CONDENSING_MAX = 58;
            COOLING_CONDENSING = 45;
            COOLING_USR_WATER_OUT_MIN = -10;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CondenserLess;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;

            // Starts false and is reset on each envelope load, so a valve note shows only after a
            // load that flagged it.
            showValveChange = false;
            // Entries are found by the "application" key value, so each of these three application
            // values maps to one valve entry.
            tValves.Add(new ThermostaticValve("\u00B0", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
            tValves.Add(new ThermostaticValve("Y", 4, 0));
        }

        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // The cache is keyed on the commercial code. With the same code, the data loaded
            // earlier in DS is copied back into the caller's structure, keeping its pumps. Any
            // message left on DS after the copy stops the call with false. A code that failed to
            // parse or load is not cached, so it is loaded again.
            if (oldComCode == unitDS.CommercialCode)
            {
                // On a cache hit the engine is pointed back at this code, because other routines
                // may have switched it to a different code in between.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // DS becomes the caller's structure. The cache key is cleared so that any early
                // return below leaves no cache hit for a half-loaded code.
                DS = unitDS;
                oldComCode = string.Empty;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                DS.UnitSize = unitConfig.GetKey("size");
                // A code that fails to parse stops here, before DS is cleared or loaded.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // For example "5" gives a 500 V unit rated against 400 V nominal, and "4" gives
                // 230/230. Any other value, including an empty one, gives 400/400.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "5":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                // When heat_recovery is "°", an empty string goes in the fourth slot, but the raw
                // key still goes in the fifth. A failed load returns false with the cache key
                // still empty.
                if (!DS.LoadValues(
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("heat_recovery"),
                    string.Empty,
                    string.Empty,
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("pump_user")),
                    string.Empty,
                    false
                ))
                    return false;

                // drawing file name
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Needs unitVolt from the switch above, because the pump list is looked up by
                // voltage.
                loadPlumbingData();
                // The code is cached only after parsing, loading and plumbing all succeeded.
                oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {
                // With recovery "D" and application Y or Z, a recovery inlet of 34.9 rejects the
                // selection, while 35 passes and adds a note asking to check the inlet
                // temperature.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if ((unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
                    {
                        if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
                        {
                            // On a fresh load unitDS and DS are the same object, so this message
                            // lands on DS too; on a cache hit it goes only to the caller's copy.
                            unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }
                        else
                        {
                            DS.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                        }
                    }
                }

                // The calculation reads and writes DS, so it runs after the load or the cache copy
                // above.
                calcWorkingModes();
            }

            // The caller gets DS back. The result is true only if no message in DS counts as an
            // error, including messages the calculation added.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Before Init has run, or after a parse error, an empty pair is returned instead of
            // keys.
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            // When the engine is linked, the commercialCode argument is ignored and the engine's
            // current code decides the keys.
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            var key1 = unitConfig.GetKey("evaporator");
            // Only the evaporator key selects the polynomial; the second key is always empty for
            // this unit.
            var key2 = string.Empty;
            return Tuple.Create(key1, key2);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            // Only the first control is adjusted, as the user water-out box; an empty list throws
            // from the list indexer.
            UpdateCoolUsrTwout(ctrls[0]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // A linked engine may hold a different code, and then the base routine answers.
            // Otherwise parameters[0] is the outlet temperature and must be supplied, or the array
            // index throws.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode, parameters[0]);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has filled DS.
            if (DS == null || unitConfig == null) return null;
            return Generic.GetTechnicalDocument(
                  language,
                  unitConfig,
                  "model",
                  false,
                  DS.Results.Cooling.Capacity,
                  DS.Results.Cooling.OuterExchanger.CondensingTemperature,
                  DS.Results.Cooling.InnerExchanger.InletTemperature,
                  DS.Results.Cooling.InnerExchanger.OutletTemperature,
                  DS.GeneralData.CoolingCircuit.CircuitNumber,
                  DS.GeneralData.CoolingCircuit.CompressorNumber,
                  "",
                  DS.GeneralData.InnerExchanger.Connections(),
                  unitConfig.IsValue("pump_user", "°") ? null : "pump_user",
                  DS.Results.Cooling.InnerPumps.Count,
                  DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber,
                  DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity,
                  0, 0,
                  mSystem_converter);
        }

        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var ret = new List<baseElement>();

            // Before any data is loaded there are no notes to give.
            if (DS == null) return ret;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if ((unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z")))
                    {
                        ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    }
                }

                // Reflects only the most recent envelope load, whether it came from
                // calcWorkingModes or from GetEnvelopes.
                if (showValveChange)
                {
                    ret.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
                }
            }

            return ret;
        }

        #endregion

        #region "Privates"

        /// <summary>
        /// An empty value means no code is cached, so the next GetUnitData call reloads.
        /// </summary>
        private string oldComCode = string.Empty;
        private int unitVolt;
        private int nominalVolt;
        private Generic.eSelectionType selType;
        private bool showValveChange;
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double minLimit = COOLING_USR_WATER_OUT_MIN, maxLimit = COOLING_USR_WATER_OUT_MAX, fallback = COOLING_USR_WATER_OUT;
            // Rounding to 5 decimals makes a value such as 18.000000001 count as 18, so it is not
            // pushed back to the fallback by float noise.
            double twout = Math.Round(tbox.value, 5);

            // Application Y lowers the top of the range, and the fallback, to the valve's first
            // slicer; "°" raises the bottom of the range to its first slicer instead. Any other
            // application keeps the cooling constants.
            if (unitConfig.IsValue("application", "Y"))
            {
                maxLimit = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
                fallback = maxLimit;
            }
            if (unitConfig.IsValue("application", "°"))
            {
                minLimit = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            }

            // An out-of-range value is replaced, not clamped. With the defaults, 20 becomes 7
            // rather than 18.
            if (twout < minLimit | twout > maxLimit)
            {
                tbox.value = fallback;
            }

            tbox.minimum_value = minLimit;
            tbox.maximum_value = maxLimit;
        }

        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.WaterToWater chiller;

            var inputCooling = new WaterToWater.UnitInfo();
            var inputRecovery = new WaterToWater.UnitInfo();
            // The rule is reset to none on every run and passed on to the chiller.
            DS.CalculationRule = CalculationRules.none;

            inputCooling.Condensing_temperature = COOLING_CONDENSING;
            inputCooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            inputCooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
            inputCooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            inputCooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            inputCooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            inputCooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            inputCooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            inputCooling.coeff_capacity = loadPolyData(Generic.ePolyType.CondensingCapacity);
            inputCooling.coeff_power = loadPolyData(Generic.ePolyType.CondensingAbsorbed);
            inputCooling.Capacity = DS.GeneralData.Cooling.Capacity;
            inputCooling.Power = DS.GeneralData.Cooling.Power;
            inputCooling.Current = DS.GeneralData.Cooling.Current;
            // Uses the outlet temperature already in DS results, so this call also recomputes
            // showValveChange.
            inputCooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.OutletTemperature);

            // Without recovery, inputRecovery is still passed on, holding only the values new
            // UnitInfo() gives it.
            if (DS.Results.Recovery.ToDo)
            {
                inputRecovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                inputRecovery.Power = -1;
                inputRecovery.Capacity = DS.GeneralData.Recovery.Capacity;
                inputRecovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                inputRecovery.inner_exchanger.DT = RECOVERY_WATER_DT;
                inputRecovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                inputRecovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                inputRecovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                inputRecovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                inputRecovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            chiller = new Aldenex.ChillerSelector.WaterToWater(
                  inputCooling,
                  null,
                  null,
                  inputRecovery,
                  null,
                  nominalVolt,
                  unitVolt,
                  DS.CalculationRule);
            // The error-handling flag is passed on so the chiller follows the same setting as this
            // selector.
            chiller.SkipStatusOnErrors = SkipStatusOnErrors;

            chiller.Run(DS);
            // The chiller's messages are appended to DS, so the error check at the end of
            // GetUnitData sees them.
            DS.Messages.AddRange(chiller.Messages);
        }

        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double userTemp;
            // The keys always come from Cooling mode. When the engine is not linked this re-sets
            // the engine to the code it already holds.
            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // Each of the three types requested here is looked up at the condensing temperature in
            // DS results; any other type gets NaN.
            if (unitType == Generic.ePolyType.CondensingCapacity || unitType == Generic.ePolyType.CondensingAbsorbed || unitType == Generic.ePolyType.PartialRecoveryCapacity)
            {
                userTemp = DS.Results.Cooling.OuterExchanger.CondensingTemperature;
            }
            else
            {
                userTemp = double.NaN;
            }
            return Generic.LoadPolynomial(
                unitCode, 
                unitConfig.GetKey("size"), 
                keys.Item1, 
                keys.Item2, 
                unitType, 
                0, userTemp, 0);
        }

        private void loadPlumbingData()
        {
            // With pump_user "°" no pumps are loaded, no mismatch message is added, and FLA and
            // LRA stay as they were.
            if (unitConfig.IsValue("pump_user", "°")) return;

            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList("NXW", unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_user"), unitVolt);

            foreach (var pump in DS.Results.Cooling.InnerPumps)
            {
                // Pump currents are added only to positive values, so a zero FLA or LRA stays
                // zero. For example, FLA 40 with two 3 A pumps becomes 46.
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }

                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }

            // The message cannot be cleared, so it keeps a unit with an unmatched pump flagged.
            if (!DS.Results.hasPumps())
            {
                DS.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere useAs, double outletTemperature)
        {
            // Envelope data is always read as cooling data; useAs only says how it will be used.
            var ret = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), "", Generic.eCalcWhere.Cooling, useAs);

            var cm = tValves.Find(unitConfig.GetKey("application"));
            showValveChange = false;
            // For valve "X", an outlet below its first slicer dashes and unfills every envelope
            // and sets the valve note flag; at or above that slicer the envelopes are split as for
            // other valves.
            if (cm != null && cm.Name == "X")
            {
                if (outletTemperature < cm.Slicers[0])
                {
                    foreach (var env in ret)
                    {
                        env.BorderDashStyle = DashStyleType.Dash;
                        env.Fill = false;
                        // Set inside the loop, so an empty envelope list leaves the flag false.
                        showValveChange = true;
                    }
                }
                else
                {
                    foreach (var env in ret)
                    {
                        env.SplitFromXvalue(cm.Slicers, cm.EnvelopeIndex);
                    }
                }
            }
            else if (cm != null)
            {
                foreach (var env in ret)
                {
                    env.SplitFromXvalue(cm.Slicers, cm.EnvelopeIndex);
                }
            }
            return ret;
        }

        #endregion
    }
}
