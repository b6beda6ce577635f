/*
 * Loads, caches and calculates cooling data for a water-cooled chiller with no condenser of its
 * own. Either Init overload fixes the unit code and the ConfigEngine, and records whether that
 * engine belongs to this object, then Setup sets default temperatures and their limits.
 * GetUnitData loads database values for a commercial code only when it differs from the last
 * successful load, applies the refrigerant choice, and can run calcWorkingModes. calcWorkingModes
 * feeds those defaults, polynomial coefficients and envelopes into a WaterToWater calculation and
 * appends its messages to DS. The remaining overrides read the same unitConfig and DS to supply
 * search keys, envelopes, a technical document and notes.
 */
using System;
using System.Collections.Generic;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using static PageDocument.Document;

namespace Selection.water_to_water
{
    internal class WF_1807_CL : _Base
    {
        /// <summary>
        /// Commercial code of the last load that succeeded; GetUnitData compares against it to
        /// choose between reusing DS and reloading from the database.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// In the ConfigEngine overload this is derived from BindToMatches, the reverse of the
        /// mapping in the string overload.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;
        /// <summary>
        /// Set from the power_supply key and passed to WaterToWater together with nominalVolt; for
        /// example, code "5" gives 500 and 400, while any other code gives 400 and 400.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Gas type as loaded from the database, kept so that a cached call can undo the XP10 gas
        /// override without reloading.
        /// </summary>
        Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes standardGasType;

        /// <summary>
        /// Init the engine
        /// </summary>
        /// <param name="unit_code"></param>
        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // Removes every ".UE" occurrence, so polynomial and envelope lookups use the base
            // code, while the ConfigEngine below still receives the full code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Matches are bound only in Checking mode.
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // Not linked means this object drives the commercial code, so later methods assign
            // unitConfig.CommercialCode themselves.
            isEngineLinked = false;

            Setup();

        }

        /// <summary>
        /// Inits the base using a ConfigEngine
        /// </summary>
        /// <param name="engine"></param>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? zentaVio.Generic.eSelectionType.Checking : zentaVio.Generic.eSelectionType.Selection;
            unitConfig = engine;
            // Linked means the engine's commercial code is left to its owner; GetUnitData,
            // PolynomialSearchKeys and GetEnvelopes then never overwrite it.
            isEngineLinked = true;

            Setup();

        }

        private void Setup()
        {

            // Each default lies inside its range (45 in 20..52, 7 in -6..17, 5 in 3..10);
            // calcWorkingModes passes these values to WaterToWater.
            COOLING_CONDENSING_MIN = 20d;
            COOLING_CONDENSING_MAX = 52d;
            COOLING_CONDENSING = 45d;

            COOLING_USR_WATER_OUT_MIN = -6d;
            COOLING_USR_WATER_OUT_MAX = 17d;
            COOLING_USR_WATER_OUT = 7d;

            COOLING_USR_WATER_DT_MIN = 3d;
            COOLING_USR_WATER_DT_MAX = 10d;
            COOLING_USR_WATER_DT = 5d;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CondenserLess;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;

        }

        /// <summary>
        /// Getting data from DataSet
        /// </summary>
        /// <param name="unitDS">DataSet es1200</param>
        /// <param name="CalculateToo">Eseguirà il calcolo</param>
        /// <returns></returns>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {

            // Cache hit: DS already holds values for this code, so only the copy to the caller is
            // needed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes unitDS from the cached DS; if DS carries any message, the method
                    // returns before the gas choice and the calculation.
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

                // From here on DS is the caller's object, so a failed load below still leaves it
                // partly filled.
                DS = unitDS;
                // Cached only after loading succeeds, so if parsing or LoadValues fails, a second
                // call with the same code retries instead of taking the cached branch.
                oldComCode = string.Empty;

                // Getting configuration Matches settings
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                // Getting unit size
                DS.UnitSize = unitConfig.GetKey("size");

                // Parsing errors
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    // Returns with UnitSize already set but data not cleared, and oldComCode left
                    // reset.
                    return false;
                }

                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // Getting rated voltage and compressors nominal voltage
                var power = unitConfig.GetKey("power_supply");
                // Power supply codes "5" and "9" select a 500 unit voltage; compressor nominal
                // voltage is 400 in both branches.
                if (power == "5" || power == "9")
                {
                    unitVolt = 500;
                    nominalVolt = 400;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }

                // Loadig available values
                if (DS.LoadValues(
                   unitConfig.GetKey("version"),            // Performances
                   string.Empty,                            // Outer exchangers (none: condenserless)
                   unitConfig.GetKey("version"),            // Inner exchangers
                   string.Empty,                            // Recovery exchanger (none)
                   string.Empty,                            // Recovery code
                   unitConfig.GetKey("version"),            // Cooling circuits
                   unitConfig.GetKey("version"),            // Currents
                   unitConfig.GetKey("setup"),              // Sound data
                   zentaVio.Generic.BuildDbVersion(
                      new[]{
                            unitConfig.GetKey("version"),
                            unitConfig.GetKey("setup"),
                            unitConfig.GetKey("heat_recovery")
                         }),                                // Sizes and weights
                   string.Empty,                            // Security area
                   false                                    // Exchangers not swapped
                   ))
                {
                    standardGasType = DS.GeneralData.CoolingCircuit.GasType;
                    // For example, an empty technical space gives "WF_E_Small.jpg" and an occupied
                    // one gives "WF_E_Small_SP.jpg".
                    DS.GeneralData.Dimensions.DrawingName = $"WF_E_Small{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                }
                else
                {
                    return false;
                }
                // Marks the load as reusable only after LoadValues has returned true.
                oldComCode = unitDS.CommercialCode;
            }

            // Runs on both branches on every call, so switching the XP10 option takes effect even
            // when the cached data are reused.
            if (hasOptionalXP10)
            {
                DS.GeneralData.CoolingCircuit.GasType = Aldenex.ChillerSelector.Calculator.CoolingCircuitType.GasTypes.R513A;
            }
            else
            {
                DS.GeneralData.CoolingCircuit.GasType = standardGasType;
            }

            // Calcolo
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // Whichever branch ran, the caller's reference ends up pointing at DS.
            unitDS = DS;

            // Only error messages fail the call; warnings left by the calculation still return
            // true.
            return !DS.Messages.HasErrors();

        }

        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// For IEER purpouses computing
        /// </summary>
        /// <param name="mode">Worming mode</param>
        /// <returns>Item1 => Model, Item2 => Version</returns>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            // Guards calls made before either Init overload has run.
            if (unitCode == null || unitConfig == null) { return Tuple.Create(string.Empty, string.Empty); }

            // A linked engine keeps its own code, so the commercialCode argument is ignored and
            // the keys reflect the engine's current code.
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;

                // Parsing errors
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            var model = unitConfig.GetKey("model");
            var version = unitConfig.GetKey("version");

            return Tuple.Create(model, version);

        }

        /// <summary>
        /// The local envelopes are returned only when the engine holds the requested code, for
        /// example not when a linked engine is set to another unit; the base fallback receives no
        /// parameters, whatever the caller passed.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, zentaVio.Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes();
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode, new double[] { });
            }
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Both are null before the first load, and null is returned instead of a document.
            if (DS == null || unitConfig == null)
            {
                return null;
            }

            // Only cooling results feed the document; the remaining inputs are fixed null or zero
            // values.
            return zentaVio.Generic.GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10,
               DS.Results.Cooling.Capacity,
               DS.Results.Cooling.OuterExchanger.CondensingTemperature,
               DS.Results.Cooling.InnerExchanger.InletTemperature,
               DS.Results.Cooling.InnerExchanger.OutletTemperature,
               DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
               string.Empty,
               DS.GeneralData.InnerExchanger.Connections(),
               null, 0, 0, 0d, 0, 0d, mSystem_converter);
        }

        /// <summary>
        /// Defines additional notes for special units
        /// </summary>
        /// <param name="warningOnly">Warning only</param>
        /// <returns></returns>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var retVal = new List<baseElement>();
            if (DS == null) { return retVal; }

            // The valve alert appears only in warning mode and below 4; an outlet of 3.5 adds it,
            // while 4.0 does not.
            if (warningOnly && DS.Results.Cooling.InnerExchanger.OutletTemperature < 04d)
            {
                retVal.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(zentaVio.Generic.ResourceManagers.Selection, "alert_valveX", language)));
            }

            return retVal;
        }

        /// <summary>
        /// Compute working modes changging inner settings
        /// </summary>
        private void calcWorkingModes()
        {
            // Builds the input for WaterToWater from Setup's defaults and limits, the inner
            // exchanger data from DS, two polynomial sets and the envelopes; the rule set here is
            // also passed to the calculator.
            DS.CalculationRule = Aldenex.ChillerSelector.Calculator.CalculationRules.none;

            // Setting up data
            var Info = new WaterToWater.UnitInfo
            {
                Condensing_temperature = COOLING_CONDENSING,

                inner_exchanger =
              {
                  WaterOut_temperature = COOLING_USR_WATER_OUT,
                  DT = COOLING_USR_WATER_DT,
                  DT_min = COOLING_USR_WATER_DT_MIN,
                  DT_max = COOLING_USR_WATER_DT_MAX,
                  Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient,
                  Qmin = DS.GeneralData.InnerExchanger.MinimumFlow,
                  Qmax = DS.GeneralData.InnerExchanger.MaximumFlow,
              },

                coeff_capacity = loadPolyData(zentaVio.Generic.ePolyType.CondensingCapacity),
                coeff_power = loadPolyData(zentaVio.Generic.ePolyType.CondensingAbsorbed),

                Capacity = DS.GeneralData.Cooling.Capacity,
                Power = DS.GeneralData.Cooling.Power,
                Current = DS.GeneralData.Cooling.Current,

                envelopes = loadEnvelopes()
            };

            // Adj envelope
            WaterToWater adj = new WaterToWater(Info, null, null, null, null, nominalVolt, unitVolt, DS.CalculationRule)
            {
                HasOptionalXP10 = hasOptionalXP10,
                SkipStatusOnErrors = SkipStatusOnErrors
            };

            // Running test
            adj.Run(DS);

            // The calculator's messages are appended to DS so that the HasErrors check in
            // GetUnitData decides the result.
            DS.Messages.AddRange(adj.Messages);
        }

        /// <summary>
        /// Loads chiller polyinomials and compute them if the outer temperature is specified
        /// </summary>
        /// <param name="unitType">Type_of_data</param>
        /// <returns></returns>
        private double[] loadPolyData(zentaVio.Generic.ePolyType unitType)
        {
            // Keys come from the engine's current code; for an unlinked engine this reassigns the
            // same code it already holds.
            var model = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            double outTemp;
            // The unsigned subtraction is true only for HotCapacity and the enum value right after
            // it, because lower values wrap to large numbers; those types and
            // PartialRecoveryCapacity use the condensing temperature, while every other type gets
            // NaN.
            if ((uint)(unitType - zentaVio.Generic.ePolyType.HotCapacity) <= 1u || unitType == zentaVio.Generic.ePolyType.PartialRecoveryCapacity)
            {
                outTemp = DS.Results.Cooling.OuterExchanger.CondensingTemperature;
            }
            else
            {
                outTemp = double.NaN;
            }

            // Lookup uses the base unit code, the size key and the model and version keys from
            // PolynomialSearchKeys, with a fixed 0 argument.
            return zentaVio.Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), model.Item1, model.Item2, unitType, 0, outTemp);

        }

        /// <summary>
        /// Load Unit envelopes
        /// </summary>
        /// <returns></returns>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes()
        {
            // Envelopes are looked up by base unit code and size for cooling only, with no version
            // key.
            return zentaVio.Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, zentaVio.Generic.eCalcWhere.Cooling);
        }

    }

}
