/*
 * Configures and rates one chiller range for the selector: it parses a commercial code through a
 * ConfigEngine, loads catalogue values into the caller's unit record, and runs an AirToWater
 * calculation over polynomial coefficients and operating envelopes. One of the Init overloads must
 * run first, because each sets unitCode, selType and unitConfig and then calls Setup to set the
 * default temperatures. GetUnitData caches by commercial code, reloading only when the code
 * changes, and its calculation sets DCPXon, which TechnicalDocument and GetNotes read later.
 * Unless the engine was handed in, public methods rewrite the engine's commercial code before
 * reading keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Aldenex.Configurator;
using static Aldenex.ChillerSelector.Calculator;

using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Aldenex.ChillerSelector;

namespace Selection.air_to_water
{
    class NRB_1910_EL : _Base
    {
        /// <summary>
        /// Set together in GetUnitData: both default to 400, and unitVolt drops to 220 when
        /// power_supply is "1"; both go to the AirToWater constructor.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking mode makes UpdateCoolTBS and UpdateCoolTev take their limits from the loaded
        /// envelopes instead of the Setup defaults.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;

        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is stripped so polynomial and envelope lookups use the bare code,
            // while the engine still receives the full unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // Binding to matches is switched on only for Checking selections; the engine overload
            // below reads this flag back to recover selType.
            unitConfig.BindToMatches = sel_type == zentaVio.Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            // With a private engine, later calls may freely overwrite its CommercialCode; a linked
            // engine is left untouched.
            isEngineLinked = false;

            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // Any selection type other than Checking comes back as Normal here, because only the
            // binding flag is available.
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Normal;
            unitConfig = engine;

            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// These values are fallback limits and reset values for the option controls, and
        /// COOLING_AIR and COOLING_EVAPORATING are also the reference temperatures written into the
        /// unit data and the calculator.
        /// </summary>
        private void Setup()
        {
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;

            COOLING_EVAPORATING_MIN = -15;
            COOLING_EVAPORATING_MAX = 15;
            COOLING_EVAPORATING = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.EvaporatorLess;

            UnitInfo.DisableEN14511 = true;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: the stored values are reused and only the
            // copy and calculation steps run.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    // Any message at all, not just an error, stops here with the messages handed
                    // to the caller.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here on, ke is the same object the caller passed in, and oldComCode records
                // which code it was loaded for, once the values have loaded.
                ke = unitDS;

                // Cleared before loading so that a parse or load failure leaves no cached code,
                // and the next call reloads.
                oldComCode = string.Empty;
                
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;

                ke.UnitSize = unitConfig.GetKey("size");
                // A code that fails to parse returns false before ClearData, with ke already
                // pointing at the caller's record.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;
                // Example: power_supply "1" gives unitVolt 220 with nominalVolt 400; any other
                // value keeps both at 400.
                if (unitConfig.IsValue("power_supply", "1"))
                {
                    unitVolt = 220;
                    nominalVolt = 400;
                }

                // The main version key is reused for five of the version slots, the fan group is
                // folded in only for the database version, and the unused slots get empty strings.
                if (!ke.LoadValues(
                    unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                    string.Empty, // refrigerant version
                    string.Empty, string.Empty, //heating modes: check, bottom exchanger
                    unitConfig.GetKey("version"), // gc version
                    unitConfig.GetKey("version"), //pl version
                    unitConfig.GetKey("version"), //def version
                    unitConfig.GetKey("version"), //cmb version
                    string.Empty //version for reheating remote
                    ))
                    return false;
                // Recorded only after LoadValues succeeds, so the cache above never matches a
                // half-loaded record.
                oldComCode = unitDS.CommercialCode;

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceCondensingTemperature = COOLING_EVAPORATING;

                // modifica il drawing
                if ((unitConfig.IsSizeEqualTo("0352") && (unitConfig.IsValue("version","U") || unitConfig.IsValue("version", "N"))) || unitConfig.IsSizeEqualToOrGreaterThan("0502"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // reset dei pesi per R ed S
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }

                // reset dei pesi per J
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Runs on both the cached and the reload path, so results and DCPXon are refreshed on
            // every call with CalculateToo.
            if (CalculateToo)
                calcWorkingModes();

            unitDS = ke;
            // Warnings alone still return true; only error messages make this false.
            return !ke.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Called before Init, or when the code fails to parse on a private engine, this
            // returns two empty strings instead of throwing.
            if (unitCode == null || unitConfig == null)
                return Tuple.Create<string, string>(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create<string, string>(string.Empty, string.Empty);
            }

            string model = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");
            // Only fan group J uses the combined version key for polynomials, while loadEnvelopes
            // always combines version and fan group.
            if (unitConfig.IsValue("fan_group", "J"))
                version = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            return Tuple.Create(model, version);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            // The list must hold at least two controls: the first is the air dry-bulb box, the
            // second the evaporating temperature box.
            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTev(ctrls[1]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // On a linked engine with a different code, this falls back to the base lookup and
            // passes it no extra parameters.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        public override bool hasFanSpeedControl()
        {
            // l'unità selezionata possiede l'eventuale controllo del variatore di velocità
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N");
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            // Example: fan group J makes both flags false; version L without J makes only
            // userFanSpeed true; another version with DCPXon on makes both true.
            bool userFanSpeed = !unitConfig.IsValue("fan_group", "J") && (DCPXon || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N"));
            bool userDupt = DCPXon && (!unitConfig.IsValue("fan_group", "J") && !(unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E") || unitConfig.IsValue("version", "N")));

            return Generic.GetTechnicalDocument(language, unitConfig, "model", userFanSpeed, userDupt, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.EvaporatingTemperature,ke.Results.Cooling.AirExchanger.DryTemperature, 
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, 
                ke.GeneralData.WaterExchanger.Connections(), mSystem_converter);
        }

        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> elements = new List<PageDocument.Document.baseElement>();
            if (ke == null)
                return elements;

            if (warningOnly)
            {
                // DCPXon reflects the last calcWorkingModes run, so these warnings are only
                // current after GetUnitData with CalculateToo.
                if(DCPXon)
                    elements.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                // Strictly below -10: a dry temperature of -12 adds the note, -10 does not.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10.0)
                    elements.Add(new PageDocument.Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
            }

            return elements;
        }

        #region Control Updates
        private void UpdateCoolTBS(control_item tbox)
        {
            double minTbs = COOLING_AIR_MIN;
            double maxTbs = COOLING_AIR_MAX;
            double defTbs = COOLING_AIR;

            // Rounding to five decimals stops float noise from triggering a reset: 50.000001
            // becomes 50 and stays within the default maximum.
            double tbsValue = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                // The Y axis of the envelopes bounds air temperature; the lowest minimum and
                // highest maximum over all envelopes are used, so an empty list would throw here.
                minTbs = envelopes.Min(envelope => envelope.MinY());
                maxTbs = envelopes.Max(envelope => envelope.MaxY());
            }

            // Example in Normal mode: 55 lies above 50, so the box is reset to 35 and its limits
            // become -10 and 50.
            if ((tbsValue < minTbs) || (tbsValue > maxTbs))
                tbox.value = defTbs;

            tbox.minimum_value = minTbs;
            tbox.maximum_value = maxTbs;
        }

        private void UpdateCoolTev(control_item tbox)
        {
            double minTev = COOLING_EVAPORATING_MIN;
            double maxTev = COOLING_EVAPORATING_MAX;
            double defTev = COOLING_EVAPORATING;

            double tevValue = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                // The X axis of the envelopes bounds the evaporating temperature, the counterpart
                // of the Y axis used for air.
                minTev = envelopes.Min(envelope => envelope.MinX());
                maxTev = envelopes.Max(envelope => envelope.MaxX());
            }

            if ((tevValue < minTev) || (tevValue > maxTev))
                tbox.value = defTev;

            tbox.minimum_value = minTev;
            tbox.maximum_value = maxTev;
        }
        #endregion

        #region Private Methods
        private void calcWorkingModes()
        {
            AirToWater calc = new AirToWater(
                new AirToWater.UnitInfo()
                {
                    Capacity = ke.GeneralData.Cooling.Capacity,
                    Power = ke.GeneralData.Cooling.Power,
                    Current = ke.GeneralData.Cooling.Current,

                    Air_temperature = COOLING_AIR,
                    Evaporating_temperature = COOLING_EVAPORATING,

                    coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity),
                    coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed),

                    envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling),
                },
                null, null, null,
                nominalVolt, unitVolt, ke.CalculationRule);

            // Both polynomials and the envelopes are loaded while the calculator is built, before
            // Run touches the results.
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(ke);

            // Kept for TechnicalDocument and GetNotes, which read DCPXon without recalculating.
            DCPXon = calc.IsDCPactive;
            ke.Messages.AddRange(calc.Messages);
        }

        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double dryTemperature;
            // Passing the engine's own commercial code re-applies it on a private engine and
            // yields the model and version keys.
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    // The dry temperature is read from ke's results as they stand before calc.Run,
                    // since calcWorkingModes loads coefficients while building the calculator.
                    dryTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                default:
                    // Other polynomial types get NaN instead of a temperature.
                    dryTemperature = Double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"),
                            keys.Item1, keys.Item2, unitType, 0, dryTemperature);
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), 
                Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }
        #endregion

        /// <summary>
        /// Empty until the first successful load; compared with the incoming commercial code to
        /// decide between reuse and reload.
        /// </summary>
        private string oldComCode = string.Empty;
    }
}
