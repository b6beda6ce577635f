/*
 * Turns a commercial code into a computed water-to-water cooling selection for a unit without its
 * own condenser. Init binds a configuration engine and sets fixed temperature ranges, and it must
 * run before the other methods because they all read unitCode and unitConfig. GetUnitData loads
 * the database values into the shared DS only when the commercial code changes and otherwise
 * reuses the cached DS. calcWorkingModes then feeds polynomials, envelopes and nominal data into a
 * WaterToWater calculation and turns some evaporator flow errors into warnings. GetEnvelopes,
 * UpdateOptions and TechnicalDocument reuse the same engine keys and DS.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Aldenex.ChillerSelector;
using zentaVio;
using PageDocument;

namespace Selection.water_to_water
{
    class WFGI_2106_CL : _Base
    {
        #region Public methods

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Replace strips every ".UE" occurrence, so "X.UE" becomes "X"; unitCode is the
            // stripped form used for the polynomial and envelope lookups, while the engine still
            // gets the full code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // Checking mode binds the engine to matches, and the second Init overload maps
            // BindToMatches back to the selection type the same way.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // With no linked engine, this object owns the engine, so later calls push each
            // incoming commercial code into it before reading keys.
            isEngineLinked = false;

            Setup();
        }

        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Freeselecting;
            unitConfig = engine;
            // A linked engine is configured by its caller, so the isEngineLinked checks below
            // never overwrite its commercial code.
            isEngineLinked = true;

            Setup();
        }

        public override bool GetUnitData(ref Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {
            // Cache hit: the same code as the last successful load skips the database reload and
            // only refreshes unitDS from the cached DS.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // If the cached DS already carries messages, they are handed back on unitDS
                    // and the call fails without recalculating.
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
                // Clearing the cache key first means any early return false below leaves the cache
                // invalid, so the next call reloads from scratch.
                oldComCode = string.Empty;

                if (!isEngineLinked) unitConfig.CommercialCode = DS.CommercialCode;
                DS.UnitSize = unitConfig.GetKey("size");
                // A commercial code the engine cannot parse aborts before ClearData, so DS keeps
                // its previous contents.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return false;
                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // Both voltages are set equal and later passed to WaterToWater as nominalVolt and
                // unitVolt.
                nominalVolt = 400;
                unitVolt = 400;

                // The database version keys are built from different combinations of the engine's
                // model, version, application, refrigerant and setup keys. A failed load returns
                // false with oldComCode still empty.
                if (!DS.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("application")),
                                   string.Empty,
                                   string.Empty,
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("application"), unitConfig.GetKey("refrigerant")),
                                   unitConfig.GetKey("model"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("setup"), unitConfig.GetKey("refrigerant")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("setup")),
                                   string.Empty,
                                   false
                                  )
                )
                    return false;

                // Sizes ending in "1" or "2" use the small drawing and all others use the big one,
                // with "_SP" added when the technical space is not empty; for example, size "…2"
                // with a technical space gives "WF_E_Small_SP.jpg".
                if (DS.UnitSize.EndsWith("1"))
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_E_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else if (DS.UnitSize.EndsWith("2"))
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_E_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    DS.GeneralData.Dimensions.DrawingName = string.Format("WF_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // Set only after a full successful load, which marks DS as valid for this
                // commercial code.
                oldComCode = unitDS.CommercialCode;
            }

            // Both the cached and the reloaded paths recalculate when CalculateToo is set.
            if (CalculateToo) calcWorkingModes();

            unitDS = DS;

            // Warnings do not fail the call; only messages that HasErrors counts as errors do.
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Part-load calculation is not offered for this unit.
        /// </summary>
        public override bool CanPartload() => false;

        public override System.Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Before Init, no keys can be built, so two empty strings are returned.
            if (unitCode == null || unitConfig == null) return System.Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                // An unparsable code yields empty keys rather than keys from the previous code.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return System.Tuple.Create(string.Empty, string.Empty);
            }

            // The first key is the engine's model key, and the accessory key is always empty for
            // this unit.
            string ModelVoltage = unitConfig.GetKey("model");
            string AccessoryCode = string.Empty;

            return System.Tuple.Create(ModelVoltage, AccessoryCode);
        }

        public override void UpdateOptions(string commercial_code, List<Calculator.control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            // Only the first control is used, and it is treated as the condensing-temperature box.
            UpdateCondensingTemp(ctrls[0]);
        }

        public override List<Calculator.Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            // For an owned engine this test always holds after the assignment above; a linked
            // engine set to a different code falls back to the base implementation.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes();
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        public override bool IsTooLong(int maxLength)
        {
            // A length of zero is taken as having no length data, so the unit is never reported as
            // too long.
            int length = DS.GeneralData.Dimensions.C;

            if (length == 0) return false;

            // For example, with maxLength 3 the limit is 3000 in metric and 3 × 304.8 = 914.4
            // otherwise.
            if(MySession.Current.AppSystem.IsMetricLength())
                return length > maxLength * 1000;

            return length > maxLength * 304.8;
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has populated DS.
            if (DS == null || unitConfig == null) return null;
            // Cooling results and circuit data fill the document, and the remaining parameters are
            // passed as empty or zero.
            return Generic.GetTechnicalDocument(language, unitConfig, "model", false, DS.Results.Cooling.Capacity,
                                                                                      DS.Results.Cooling.OuterExchanger.CondensingTemperature,
                                                                                      DS.Results.Cooling.InnerExchanger.InletTemperature,
                                                                                      DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                                                                      DS.GeneralData.CoolingCircuit.CircuitNumber,
                                                                                      DS.GeneralData.CoolingCircuit.CompressorNumber,
                                                                                      "",
                                                                                      DS.GeneralData.InnerExchanger.Connections(),
                                                                                      (string)null,
                                                                                      0,0,
                                                                                      0d,
                                                                                      0,
                                                                                      0d,
                                                                                      mSystem_converter);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Both Init overloads call this, so every instance starts with the same fixed defaults and
        /// limits whatever the code is. Condensing runs 20–62 with default 45, user water outlet
        /// runs -8–20 with default 7, and the water DT runs 3–15 with default 5.
        /// </summary>
        private void Setup()
        {
            #region Valori fissi
            COOLING_CONDENSING_MIN = 20;
            COOLING_CONDENSING_MAX = 62;
            COOLING_CONDENSING = 45;

            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = 20;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 15;
            COOLING_USR_WATER_DT = 5;
            #endregion

            // Marks the unit as water-condensed and condenserless, not gas-reversible, with
            // EN14511 disabled.
            UnitInfo.Family = Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Calculator.UnitInfos.Types.CondenserLess;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Needs DS loaded by GetUnitData, because the inputs, polynomials and envelopes all read
        /// DS or the engine keys.
        /// </summary>
        private void calcWorkingModes()
        {
            // The polynomials are loaded using the condensing temperature currently in DS.Results,
            // and the flow limits come from the loaded inner-exchanger data.
            WaterToWater.UnitInfo informazioni = new WaterToWater.UnitInfo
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
                    Qmax = DS.GeneralData.InnerExchanger.MaximumFlow
                },
                coeff_capacity = loadPolyData(Generic.ePolyType.CondensingCapacity),
                coeff_power = loadPolyData(Generic.ePolyType.CondensingAbsorbed),
                Capacity = DS.GeneralData.Cooling.Capacity,
                Power = DS.GeneralData.Cooling.Power,
                Current = DS.GeneralData.Cooling.Current,
                envelopes = loadEnvelopes()
            };

            WaterToWater calcolo = new WaterToWater(informazioni,
                                                    nominalVolt: nominalVolt,
                                                    unitVolt: unitVolt,
                                                    calculationRule: DS.CalculationRule);
            calcolo.GasType = DS.GeneralData.CoolingCircuit.GasType;
            calcolo.EvaporatorType = DS.GeneralData.InnerExchanger.Type;
            // Passes the base class's SkipStatusOnErrors setting through to the calculation.
            calcolo.SkipStatusOnErrors = SkipStatusOnErrors;
            calcolo.Run(DS);

            // The calculation's messages are appended to any already on DS, not put in their
            // place.
            DS.Messages.AddRange(calcolo.Messages);

            if (DS.Messages.Count() > 0)
            {
                // Iterates a snapshot of the messages, since matching messages are changed in
                // place.
                foreach (var message in DS.Messages.ToList())
                {
                    // Downgrading applies only when cooling is being calculated and the message
                    // concerns cooling.
                    if (DS.Results.Cooling.ToDo && message.where == Generic.eCalcWhere.Cooling)
                    {
                        // A minimum-flow error becomes a warning when a minimum is defined, the
                        // thermal step is between 3 and 10 inclusive, and the flow is really below
                        // it; for example, step 5, flow 1.2 and minimum 1.5 gives a warning.
                        if (message.message == Generic.eCalcMessages.MinWaterFlow_Evaporator)
                        {
                            if (!double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow))
                            {
                                if (DS.Results.Cooling.InnerExchanger.ThermalStep >= 3 && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10)
                                {
                                    if (DS.Results.Cooling.InnerExchanger.Flow < DS.GeneralData.InnerExchanger.MinimumFlow)
                                    {
                                        // Find matches by equality against the current message, so
                                        // the flag is set on that message in DS.Messages.
                                        DS.Messages.Find(m => m == message).IsWarning = true;
                                    }
                                }
                            }
                        }

                        // Same rule as above, mirrored for the maximum flow limit.
                        if (message.message == Generic.eCalcMessages.MaxWaterFlow_Evaporator)
                        {
                            if (!double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow))
                            {
                                if (DS.Results.Cooling.InnerExchanger.ThermalStep >= 3 && DS.Results.Cooling.InnerExchanger.ThermalStep <= 10)
                                {
                                    if (DS.Results.Cooling.InnerExchanger.Flow > DS.GeneralData.InnerExchanger.MaximumFlow)
                                    {
                                        DS.Messages.Find(m => m == message).IsWarning = true;
                                    }
                                }
                            }
                        }

                        // Recomputed after each cooling message, so Status ends up true only if no
                        // non-warning cooling message remains.
                        DS.Results.Cooling.Status = DS.Messages.Where(m => m.where == Generic.eCalcWhere.Cooling && !m.IsWarning).Count() == 0 ? true : false;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the condensing control within its allowed range: 20–62 by default, or in checking
        /// mode the lowest MinY and highest MaxY across the envelopes.
        /// </summary>
        private void UpdateCondensingTemp(Calculator.control_item tbox)
        {
            double minimum = COOLING_CONDENSING_MIN;
            double maximum = COOLING_CONDENSING_MAX;
            double default_value = COOLING_CONDENSING;
            double current_value = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes();

                minimum = envelopes.Min(envelope => envelope.MinY());
                maximum = envelopes.Max(envelope => envelope.MaxY());
            }

            // The value is rounded to five decimals before the check, and an out-of-range value is
            // reset to the default of 45 rather than clamped to the nearest limit.
            if (current_value < minimum || current_value > maximum) tbox.value = default_value;

            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;
        }

        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            // Uses the engine's own current code, so on an owned engine PolynomialSearchKeys sets
            // the same code again.
            System.Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Stays NaN for any polynomial type other than the two condensing ones listed.
            double condensing = double.NaN;
            switch (unitType)
            {
                case Generic.ePolyType.CondensingCapacity:
                case Generic.ePolyType.CondensingAbsorbed: condensing = DS.Results.Cooling.OuterExchanger.CondensingTemperature; break;
            }

            return Generic.LoadPolynomial(unitCode, 
                                          unitConfig.GetKey("size"), 
                                          keys.Item1, 
                                          keys.Item2, 
                                          unitType, 
                                          step: 0,
                                          temperature: condensing, 
                                          tolerance: 0);
        }

        /// <summary>
        /// Envelopes come from the stripped unitCode, the size key and a model/version/application
        /// version key, with cooling used for both calculation-location arguments.
        /// </summary>
        private List<Calculator.Envelope> loadEnvelopes()
        {
            return Generic.LoadEnvelopes(unitCode, 
                                         unitConfig.GetKey("size"), 
                                         Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("application")),
                                         Generic.eCalcWhere.Cooling, 
                                         Generic.eCalcWhere.Cooling);
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Commercial code of the data cached in DS; empty means nothing valid is cached.
        /// </summary>
        private string oldComCode = string.Empty;

        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Set by Init; checking mode makes UpdateCondensingTemp take its limits from the
        /// envelopes.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;
        #endregion
    }
}
