/*
 * Sizes and simulates a condenserless water-cooled chiller with a narrower range than the HWS
 * unit: Setup sets condensing up to 52, user outlet from 4 to 17 and recovery outlet up to 50.
 * GetUnitData parses the commercial code and loads the database values into the shared DS record
 * once per code, keyed by oldComCode. When asked to calculate, it runs calcWorkingModes, which
 * builds the WaterToWater inputs from the limits and DS and takes polynomials and envelopes from
 * the database. Envelopes are returned unmodified, with no valve handling or notes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PageDocument;
using static PageDocument.Document;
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
    /// Condenserless water-to-water unit whose DS record is reused between GetUnitData calls that
    /// carry the same commercial code.
    /// </summary>
    internal class WS_1603_CL : _Base
    {
        /// <summary>
        /// Commercial code whose database data DS currently holds; empty forces a reload on the
        /// next GetUnitData.
        /// </summary>
        string oldComCode = "";
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Database gas type, restored on every GetUnitData when XP10 is off.
        /// </summary>
        private CoolingCircuitType.GasTypes standardGasType;

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is stripped only for database lookups; the engine keeps the full
            // unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            // oggetto di configurazione
            unitConfig = new ConfigEngine(unit_code);


            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // Own engine: the methods below may set its CommercialCode before querying keys.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.none);
            unitConfig = engine;
            // Linked engine: its CommercialCode is never reassigned here.
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // Unlike HWS_1603_CL, no partLoad object is created here.
            COOLING_CONDENSING_MIN = 20;
            COOLING_CONDENSING_MAX = 52;
            COOLING_CONDENSING = 45;

            COOLING_USR_WATER_OUT_MIN = 4;
            COOLING_USR_WATER_OUT_MAX = 17;
            COOLING_USR_WATER_OUT = 7;

            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 50;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CondenserLess;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;
        }

        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: the database read is skipped, and DS is refreshed from unitDS only when
            // CalculateToo is set.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    if (DS.Messages.Count > 0)
                    {
                        // Any message left in DS after the refresh fails the call and is handed
                        // back to the caller.
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                DS = unitDS;
                // Cleared before loading so that a failed parse or load leaves no stale cache key.
                oldComCode = string.Empty;

                // non ricalcolare il parsing del codice se l'engine è stato imposto dall'esterno
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;

                // Set before the parse check, so UnitSize is filled even on a parse error.
                DS.UnitSize = unitConfig.GetKey("size");
                // in caso di errori di parsing non andare oltre ...
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                DS.ClearData();

                // calcolo tensione unità
                switch (unitConfig.GetKey("power_supply"))
                {
                    // Example: power_supply "2" gives 230/400, "5" or "9" gives 500/400, and any
                    // other key gives 400/400.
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

                // Most LoadValues slots are empty here. The fourth gets "" when heat_recovery is
                // "°" and otherwise the heat_recovery key; the ninth gets BuildDbVersion(version,
                // heat_recovery), in the reverse argument order from HWS_1603_CL.
                if (!DS.LoadValues(String.Empty,
                    String.Empty,
                    String.Empty,
                    (unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery")),
                    unitConfig.GetKey("heat_recovery"),
                    String.Empty, String.Empty,
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("heat_recovery")),
                    String.Empty, false))
                    return false;

                standardGasType = DS.GeneralData.CoolingCircuit.GasType;
                DS.GeneralData.Dimensions.DrawingName = String.Format("WaterFrames_Big{0}.jpg", (DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
                // The cache key is stored only after a successful load.
                oldComCode = unitDS.CommercialCode;
            }

            // Applied on every call, so the gas always matches the current XP10 state even when DS
            // comes from the cache.
            if (hasOptionalXP10)
                DS.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
            else
                DS.GeneralData.CoolingCircuit.GasType = standardGasType;

            // non ricalcolare subito (carico da database)
            if (CalculateToo) calcWorkingModes();

            // aggiungi le capacità degli scambiatori interni
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.InnerExchanger.Content > 0)
            {
                // Integer casts truncate each content value before summing; the result is then
                // zeroed whenever heat_recovery is not "°".
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
                if (!unitConfig.IsValue("heat_recovery", "°"))
                    DS.GeneralData.Weight_working = 0;
            }

            unitDS = DS;
            // Warnings do not fail the call; only error messages do.
            return !DS.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Before Init there is no engine, so an empty key pair is returned.
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(String.Empty, String.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(String.Empty, String.Empty);
            }

            var model = unitConfig.GetKey("model");
            // The second key is always "N".
            var fan = "N";
            return Tuple.Create(model, fan);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // With an own engine the codes always match after the assignment above; only a linked
            // engine set to another code falls back to the base envelopes.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes();
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        #region tecnical document rendering

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Null until GetUnitData has filled DS.
            if (DS == null || unitConfig == null) return null;
            return Generic.GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10,
                                                DS.Results.Cooling.Capacity,
                                                DS.Results.Cooling.OuterExchanger.CondensingTemperature,
                                                DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, String.Empty,
                                                DS.GeneralData.InnerExchanger.Connections(),
                                                mSystem_converter);
        }

        #endregion

        private void calcWorkingModes()
        {
            #region inizializza il calcolatore sull'unità ws

            // Builds the WaterToWater inputs from the Setup limits and the DS database values,
            // runs the simulation on DS, and appends its messages to DS.Messages.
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

            // Envelopes are loaded unmodified, with no outlet-temperature argument.
            unitInfo.envelopes = loadEnvelopes();

            var unitRecovery = new WaterToWater.UnitInfo();
            // Recovery data is filled only when the recovery calculation is requested; otherwise
            // an empty UnitInfo is passed.
            if (DS.Results.Recovery.ToDo)
            {
                unitRecovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                unitRecovery.Capacity = DS.GeneralData.Recovery.Capacity;
                // Recovery power is fixed at -1.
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
            // Reuses the engine's current code; a parse error yields empty model keys.
            var polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // All three poly types loaded by calcWorkingModes take the current condensing
            // temperature; other types get NaN.
            var outWaterCondensingTemperature = (unitType == ePolyType.CondensingCapacity ||
                                                 unitType == ePolyType.CondensingAbsorbed ||
                                                 unitType == ePolyType.PartialRecoveryCapacity) ?
                                                 DS.Results.Cooling.OuterExchanger.CondensingTemperature : double.NaN;
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, temperature: outWaterCondensingTemperature);
        }

        private List<Envelope> loadEnvelopes()
        {
            // The envelope list comes straight from the database for this unit and size,
            // unmodified.
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), String.Empty, eCalcWhere.Cooling, eCalcWhere.None);
        }

        #endregion
    }
}
