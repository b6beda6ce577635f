/*
 * Sizes and simulates a condenserless water-cooled chiller for the selection tool. Init binds a
 * ConfigEngine, either its own or one supplied from outside, and Setup fixes the operating limits
 * and two thermostatic valve entries. GetUnitData parses the commercial code and loads the
 * database values into the shared DS record once per code. When asked to calculate, it runs the
 * WaterToWater simulation in calcWorkingModes, which takes its polynomials and envelopes from
 * loadPolyData and loadEnvelopes. loadEnvelopes also sets showValveChange, which GetNotes reads,
 * so the valve warning follows the most recent envelope load.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PageDocument;
using static PageDocument.Document;
using PageDocument.Charting;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.ChillerSelector;
using Aldenex.Utilities;
using zentaVio;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    /// <summary>
    /// Condenserless water-to-water unit whose defaults and limits come from Setup and whose DS
    /// record is reused between GetUnitData calls that carry the same commercial code.
    /// </summary>
    internal class HWS_1603_CL : _Base
    {
        /// <summary>
        /// Commercial code whose database data DS currently holds; empty means nothing valid is
        /// cached, so the next GetUnitData reloads.
        /// </summary>
        string oldComCode = "";
        /// <summary>
        /// Supply voltage chosen from the power_supply key in GetUnitData and passed to the
        /// WaterToWater calculator along with nominalVolt.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Gas type read from the database at load time, kept so it can be restored when the XP10
        /// option is off.
        /// </summary>
        private CoolingCircuitType.GasTypes standardGasType;
        /// <summary>
        /// Set by loadEnvelopes when valve X is active and the outlet is below its first slicer;
        /// GetNotes turns it into the alert_valveX warning.
        /// </summary>
        private bool showValveChange;
        /// <summary>
        /// Thermostatic valve entries looked up by the application key; Setup adds one named "" and
        /// one named "X".
        /// </summary>
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is stripped only from unitCode, which is used for polynomial and
            // envelope lookups; the engine below still receives the full unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            // oggetto di configurazione
            unitConfig = new ConfigEngine(unit_code);
            // Match binding is enabled only for Checking selections.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // A self-owned engine means the methods below may overwrite its CommercialCode before
            // each query.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.none);
            unitConfig = engine;
            // A linked engine is treated as owned by the caller, so no method of this class
            // reassigns its CommercialCode.
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // Unlike the WS variant, this unit builds a fresh partLoad object on each Setup.
            part_load = new partLoad();

            COOLING_CONDENSING_MIN = 20;
            COOLING_CONDENSING_MAX = 65;
            COOLING_CONDENSING = 45;

            // The outlet range reaches down to -8; UpdateCoolUsrTwout can raise this minimum to
            // the valve's first slicer.
            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = 16;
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

            // Setup runs on every Init, so the warning flag starts cleared for each new binding.
            showValveChange = false;
            // These two Add calls run on every Setup, so a second Init appends another "" entry
            // and another "X" entry.
            tValves.Add(new ThermostaticValve("", 4, 1));
            tValves.Add(new ThermostaticValve("X", 4, 1));
        }

        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: the code matches the one already loaded, so the database read is skipped
            // and only the engine code and the calculation are refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // DS is refreshed through ClearAndCopyDataButKeepingPumps; if DS then carries
                    // any messages, they are handed to the caller and the call fails.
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
                DS = unitDS;
                // The cache is invalidated before loading, so an early return on a parse or load
                // failure forces a full reload on the next call.
                oldComCode = string.Empty;

                // non ricalcolare il parsing del codice se l'engine è stato imposto dall'esterno
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;

                // The size key is read before the parse check, so DS.UnitSize is set even when the
                // code fails to parse.
                DS.UnitSize = unitConfig.GetKey("size");
                // in caso di errori di parsing non andare oltre ...
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                DS.ClearData();

                // calcolo tensione unità
                switch (unitConfig.GetKey("power_supply"))
                {
                    // Example: power_supply "4" gives unitVolt 230 and nominalVolt 400; any key
                    // not listed falls to the 400/400 default.
                    case "2": // 230 MONO
                    case "4": // 230 400
                        unitVolt = 230;
                        nominalVolt = 400;
                        break;
                    case "5": // 500 400 (ATTENZIONE: in configurator il flag è 5 mentre l'iva 9)
                    case "9":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // Most LoadValues slots receive the version key. The fourth receives the plain
                // version when heat_recovery is "°" and otherwise BuildDbVersion(heat_recovery,
                // version).
                if (!DS.LoadValues(unitConfig.GetKey("version"),
                    String.Empty,
                    unitConfig.GetKey("version"),
                    (unitConfig.IsValue("heat_recovery", "°") ? unitConfig.GetKey("version") : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"))),
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version"), unitConfig.GetKey("version"),
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    String.Empty, false))
                    return false;

                standardGasType = DS.GeneralData.CoolingCircuit.GasType;
                // The drawing is "WaterFrames_Big.jpg", or "WaterFrames_Big_SP.jpg" when the
                // technical space is not empty.
                DS.GeneralData.Dimensions.DrawingName = String.Format("WaterFrames_Big{0}.jpg", (DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
                // The cache key is recorded only after a successful load.
                oldComCode = unitDS.CommercialCode;
            }

            // The gas type is set on every call, cached or not, so switching XP10 off restores the
            // database gas rather than keeping R513A from an earlier call.
            if (hasOptionalXP10)
                DS.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
            else
                DS.GeneralData.CoolingCircuit.GasType = standardGasType;

            // non ricalcolare subito (carico da database)
            if (CalculateToo) calcWorkingModes();

            // aggiungi le capacità degli scambiatori interni
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.InnerExchanger.Content > 0)
            {
                // Example: empty weight 500, outer content 30.7 and inner content 20.2 give 500 +
                // 30 + 20 = 550, because each int cast truncates. The sum is computed only when
                // the empty weight and the inner content are both positive.
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
                // The working weight is zeroed whenever heat_recovery is not "°".
                if (!unitConfig.IsValue("heat_recovery", "°"))
                    DS.GeneralData.Weight_working = 0;
            }

            unitDS = DS;
            // Only error messages fail the call; warnings still return true.
            return !DS.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Returns an empty pair when Init has not yet run.
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(String.Empty, String.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(String.Empty, String.Empty);
            }

            // The key pair is always the model key plus the fixed "N".
            var model = unitConfig.GetKey("model");
            var fan = "N";
            return Tuple.Create(model, fan);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;
            // Only the first control is handled, so ctrls must contain at least one item.
            UpdateCoolUsrTwout(ctrls[0]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)                                                                                    
                unitConfig.CommercialCode = commercialCode;

            // parameters[0] is read as the outlet temperature, so at least one parameter is
            // required. With a linked engine set to a different code, the base envelopes are
            // returned instead.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(parameters[0]);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        #region tecnical document rendering

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null) return null;
            // Returns null until GetUnitData has populated DS and an engine exists.
            return Generic.GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10,
                                                DS.Results.Cooling.Capacity,
                                                DS.Results.Cooling.OuterExchanger.CondensingTemperature,
                                                DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, String.Empty,
                                                DS.GeneralData.InnerExchanger.Connections(),
                                                mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var notes = new List<baseElement>();

            if (DS == null) return notes;

            // The valve note is added only when warnings are requested, and only if the last
            // loadEnvelopes call set showValveChange.
            if (warningOnly && showValveChange)
                notes.Add(new FormattedText(Generic.GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));

            return notes;
        }

        #endregion

        private void UpdateCoolUsrTwout(control_item tbox)
        {
            var _min = COOLING_USR_WATER_OUT_MIN;
            var _max = COOLING_USR_WATER_OUT_MAX;
            var _value = COOLING_USR_WATER_OUT;
            // Rounding to 5 decimals keeps floating-point noise from pushing a boundary value out
            // of range.
            var val = Math.Round(tbox.value, 5);
            // When application is "°", the minimum is raised to the first slicer of the valve
            // entry found for that key.
            if (unitConfig.IsValue("application", "°"))
                _min = tValves.Find(unitConfig.GetKey("application")).Slicers[0];

            // An out-of-range value is reset to the default, not clamped. Example: 20 exceeds the
            // maximum of 16, so the control becomes 7.
            if (val < _min || val > _max)
                tbox.value = _value;

            tbox.minimum_value = _min;
            tbox.maximum_value = _max;
        }

        private void calcWorkingModes()
        {
            #region inizializza il calcolatore sull'unità ws

            // Builds the cooling and recovery inputs for WaterToWater from the Setup defaults and
            // the loaded DS data, runs it on DS, and appends its messages to DS.Messages.
            DS.CalculationRule = CalculationRules.none;

            var unitInfo = new WaterToWater.UnitInfo();
            unitInfo.Condensing_temperature = COOLING_CONDENSING;

            unitInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            unitInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            unitInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            unitInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            unitInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            unitInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            unitInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            unitInfo.coeff_capacity = loadPolyData(ePolyType.CondensingCapacity);
            unitInfo.coeff_power = loadPolyData(ePolyType.CondensingAbsorbed);
            unitInfo.Capacity = DS.GeneralData.Cooling.Capacity;
            unitInfo.Power = DS.GeneralData.Cooling.Power;
            unitInfo.Current = DS.GeneralData.Cooling.Current;

            // Envelopes use the outlet temperature already in DS.Results, that is, the value from
            // before this run.
            unitInfo.envelopes = loadEnvelopes(DS.Results.Cooling.InnerExchanger.OutletTemperature);

            // Without recovery, an empty UnitInfo is still passed to the calculator.
            var unitRecovery = new WaterToWater.UnitInfo();
            if (DS.Results.Recovery.ToDo)
            {
                unitRecovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                unitRecovery.Capacity = DS.GeneralData.Recovery.Capacity;
                // Recovery power is set to -1, while the cooling side takes its power from the
                // database.
                unitRecovery.Power = -1;

                unitRecovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                unitRecovery.inner_exchanger.DT = RECOVERY_WATER_DT;
                unitRecovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                unitRecovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                unitRecovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                unitRecovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                unitRecovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }
            var unit = new WaterToWater(unitInfo, null, null, unitRecovery, null, nominalVolt, unitVolt, DS.CalculationRule);
            #endregion

            #region modifica elementi
            unit.HasOptionalXP10 = hasOptionalXP10;
            #endregion

            #region avvia simulazione e aggiungi messaggi risultanti
            unit.SkipStatusOnErrors = SkipStatusOnErrors; // not for automatic selection but should it be an alert or emitted in log only?
            unit.Run(DS);
            DS.Messages.AddRange(unit.Messages);
            #endregion
        }

        #region funzioni di caricamento dati da database

        private double[] loadPolyData(ePolyType unitType)
        {
            // With an own engine this reassigns the code it already holds; a parse error yields
            // empty keys.
            var polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // The condensing temperature is passed for the three poly types used here; any other
            // type gets NaN.
            var outWaterCondensingTemperature = (unitType == ePolyType.CondensingCapacity ||
                                                 unitType == ePolyType.CondensingAbsorbed ||
                                                 unitType == ePolyType.PartialRecoveryCapacity) ?
                                                 DS.Results.Cooling.OuterExchanger.CondensingTemperature : double.NaN;
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, temperature: outWaterCondensingTemperature);
        }

        private List<Envelope> loadEnvelopes(double outletTemperature)
        {
            // Loads the cooling envelopes for this size, then shapes them according to the valve
            // entry found for the application key.
            var envelopes = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), String.Empty, eCalcWhere.Cooling, eCalcWhere.None);
            var tv = tValves.Find(unitConfig.GetKey("application"));

            // X in options: there is no limitation for low water production but the min value stetted in TCOOL USR must be respected
            showValveChange = false;
            if (tv.Name == "X")
            {
                // Below the valve's first slicer, every envelope is drawn dashed and unfilled, and
                // the warning flag is raised.
                if (outletTemperature < tv.Slicers[0])
                {
                    foreach (Envelope e in envelopes)
                    {
                        e.BorderDashStyle = DashStyleType.Dash;
                        e.Fill = false;
                        showValveChange = true;
                    }
                }
                else
                    foreach (Envelope e in envelopes)
                    {
                        // At or above the first slicer, each envelope is split at the valve's
                        // slicers using its EnvelopeIndex.
                        e.SplitFromXvalue(tv.Slicers, tv.EnvelopeIndex);
                    }
            }
            else
            {
                foreach (Envelope e in envelopes)
                {
                    e.SplitFromXvalue(tv.Slicers, tv.EnvelopeIndex);
                }
            }

            return envelopes;
        }

        #endregion
    }
}
