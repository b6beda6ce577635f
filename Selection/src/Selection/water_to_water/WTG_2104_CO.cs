/*
 * Selects and calculates a water-to-water, cooling-only unit for a commercial code. Init binds a
 * ConfigEngine and Setup fixes the default water temperature limits. GetUnitData then loads the
 * unit's data into the shared DS and runs calcWorkingModes for the full-load, part-load and IPLV
 * results. Envelopes, notes and the technical document are all read from that same DS and
 * configuration engine. The fields oldComCode, DS, unitConfig and isEngineLinked are shared by
 * every method, so Init must run before any other call.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using NCalc;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    /// <summary>
    /// Cooling-only unit logic built on _Base; DS holds the loaded data and results between calls,
    /// and oldComCode records the commercial code that DS currently belongs to.
    /// </summary>
    class WTG_2104_CO : _Base
    {
        /// <summary>
        /// Cache key for DS; it stays empty until a load finishes completely, so a failed or
        /// unparsable code forces a full reload on the next GetUnitData call.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages are set to 400 on each full load and passed unchanged to the WaterToWater
        /// calculation.
        /// </summary>
        int unitVolt, nominalVolt;
		/// <summary>
		/// Passed to Calculate_TargetCapacity; Checking mode is the one that makes the
		/// configuration engine bind to matches.
		/// </summary>
		eSelectionType selType;

        #region Init and Setup
        /// <summary>
        /// Builds a private ConfigEngine; isEngineLinked is false, so later calls push each
        /// commercial code into this engine themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
			// Replace drops every ".UE" occurrence anywhere in the code, e.g. "ABC.UE" becomes
			// "ABC", while the engine still receives the full unit_code.
			unitCode = unit_code.Replace(".UE", "");
			selType = sel_type;
			unitConfig = new ConfigEngine(unit_code);
			unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
			unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine owned elsewhere; isEngineLinked is true, so this class never overwrites
        /// that engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
			unitCode = engine.UnitCode.Replace(".UE", "");
			// Derives the selection type back from BindToMatches, the reverse of the mapping used
			// in the other Init.
			selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Unit;
			unitConfig = engine;

            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Resets the part-load helper and the default limits; the GEO values feed the outer
        /// exchanger and the USR values the inner one in calcWorkingModes.
        /// </summary>
        void Setup()
        {
            // A new partLoad on each Init, so part-load state is never carried over from a
            // previous unit.
            part_load = new partLoad();

            COOLING_GEO_WATER_OUT_MIN = 15;
            COOLING_GEO_WATER_OUT_MAX = 50;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;

            COOLING_USR_WATER_OUT_MIN = 5;
            COOLING_USR_WATER_OUT_MAX = 25;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingOnly;
            UnitInfo.IsGasReversible = false;
        }
        #endregion

		#region Interface
		/// <summary>
		/// Returns true when the final DS has no error messages; unitDS always receives DS before a
		/// successful return, so the caller's reference points to the cached structure.
		/// </summary>
		public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
		{
            // Same code as the last full load: the unit data is reused and only the results are
            // refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // unitDS is refreshed from the cached DS through
                    // ClearAndCopyDataButKeepingPumps; any message at all, not only an error, ends
                    // the call with false.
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
                // A new code takes over the caller's structure as DS; clearing oldComCode first
                // means any early return below leaves the cache invalid.
                DS = unitDS;
                oldComCode = string.Empty;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                // The size key is read before the parse check, so UnitSize is set even when the
                // code fails to parse.
                DS.UnitSize = unitConfig.GetKey("size");

                // After a code parse error, DS has already been swapped but no data has been
                // loaded, and oldComCode stays empty.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                DS.ClearData();

                // Italian and export price rates come straight from the configuration engine.
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                nominalVolt = 400;
                unitVolt = 400;

                // The database versions are composed from configuration keys: model+exchanger for
                // the first three, model+version and model+exchanger+version later; failure
                // returns with oldComCode still empty.
                if (!DS.LoadValues(
                        zentaVio.Generic.BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("exchanger") }),
                        zentaVio.Generic.BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("exchanger") }),
                        zentaVio.Generic.BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("exchanger") }),
                        string.Empty,
                        string.Empty,
                        unitConfig.GetKey("model"),
                        unitConfig.GetKey("model"),
                        zentaVio.Generic.BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("version") }),
                        zentaVio.Generic.BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("exchanger"), unitConfig.GetKey("version") }),
                        unitConfig.GetKey("model"),
                        false))
                {
                    return false;
                }

                // ESEER is element 0 of the generic diagram for this size and model/exchanger key.
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // Sizes up to "2490" use the small drawing and larger ones the big one; "_SP" is
                // appended when the technical space is not empty, e.g. WTX_Big_SP.jpg.
                if (unitConfig.IsSizeEqualToOrLessThan("2490"))
                    DS.GeneralData.Dimensions.DrawingName = $"WTX_Small{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                else
                    DS.GeneralData.Dimensions.DrawingName = $"WTX_Big{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                // Set only after every loading step succeeded, which makes the cache valid for the
                // next call.
                oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // Working weight needs all three values positive; each content is truncated by the int
            // cast, e.g. 1200 + 35.6 + 40.2 gives 1200 + 35 + 40 = 1275.
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0 && DS.GeneralData.InnerExchanger.Content > 0)
            {
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content;
            }

            unitDS = DS;
			return !DS.Messages.HasErrors();
		}

		/// <summary>
		/// Returns the pair ("°", model key) used to look up polynomials and part-load data, or two
		/// empty strings when the class is not initialised or the code does not parse.
		/// </summary>
		public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            // With an owned engine this sets the engine's commercial code as a side effect, which
            // also affects every later GetKey call.
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            var label = "°";
            var key = unitConfig.GetKey("model");

            return Tuple.Create(label, key);
        }

        /// <summary>
        /// For the engine's current code it returns the display envelope set; a linked engine
        /// holding a different code falls back to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                // loadEnvelopes with no temperature yields the merged standard set with chart
                // styling.
                return loadEnvelopes();
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Dimension B is compared in millimetres: a metric limit is in metres (3 gives 3000) and
        /// an imperial one in feet (10 gives 3048); B of 0 counts as unknown, not too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            var tmp = DS.GeneralData.Dimensions.B;
            if (tmp == 0)
            {
                return false;
            }

            if (MySession.Current.AppSystem.IsMetricLength())
            {
                return tmp > maxLength * 1000;
            }

            return tmp > maxLength * 304.8;
        }

        /// <summary>
        /// Returns null until both DS and the engine exist; the cooling results and the circuit
        /// data fill the document, and the two trailing groups are passed as null and zeros.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
            {
                return null;
            }

            return GetTechnicalDocument(language, unitConfig, "model", false,
                    DS.Results.Cooling.Capacity,
                    DS.Results.Cooling.OuterExchanger.InletTemperature,
                    DS.Results.Cooling.OuterExchanger.OutletTemperature,
                    DS.Results.Cooling.InnerExchanger.InletTemperature,
                    DS.Results.Cooling.InnerExchanger.OutletTemperature,
                    DS.GeneralData.CoolingCircuit.CircuitNumber,
                    DS.GeneralData.CoolingCircuit.CompressorNumber,
                    DS.GeneralData.OuterExchanger.Connections(),
                    DS.GeneralData.InnerExchanger.Connections(),
                    null, 0, 0, 0, 0, 0,
                    null, 0, 0, 0, 0, 0,
                    mSystem_converter);
        }

        /// <summary>
        /// Produces notes only in warning mode; with warningOnly false the list is always empty.
        /// </summary>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> items = new List<PageDocument.Document.baseElement>();

            if (DS == null)
            {
                return items;
            }

            if (warningOnly)
            {
                // Reads the first cooling envelope, so Results.Cooling.Envelopes needs at least
                // one entry; a rule-based first envelope triggers the operating-field alert.
                if (!string.IsNullOrEmpty(DS.Results.Cooling.Envelopes[0].Rules))
                {
                    items.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    // An inner outlet above 14 selects the high-temperature note, and 14 or below
                    // selects the low-temperature one.
                    if (DS.Results.Cooling.InnerExchanger.OutletTemperature > 14)
                    {
                        items.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
                    }
                    else
                    {
                        items.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
                    }
                }

                // Glycol above 20 in the inner circuit adds a separate exchanger alert,
                // independent of the envelope check.
                if (DS.Results.Cooling.InnerExchanger.Glycol > 20)
                {
                    items.Add(new PageDocument.Document.FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
                }
            }
            return items;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Fills the inputs of the WaterToWater calculation from the Setup limits and the loaded
        /// data, runs it into DS, then adds the energy analysis, part-load rows, envelope checks
        /// and IPLV.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater.UnitInfo unit = new WaterToWater.UnitInfo();

            unit.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            unit.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            unit.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            unit.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            unit.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            unit.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            unit.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            unit.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            unit.inner_exchanger.DT = COOLING_USR_WATER_DT;
            unit.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            unit.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            unit.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            unit.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            unit.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // Both polynomials are loaded for the outlet water derived from the current outer
            // exchanger results.
            unit.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            unit.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            unit.Capacity = DS.GeneralData.Cooling.Capacity;
            unit.Power = DS.GeneralData.Cooling.Power;
            unit.Current = DS.GeneralData.Cooling.Current;

            // Only envelopes whose rule holds for the current inner outlet temperature, or that
            // have no rule, are given to the calculation.
            unit.envelopes = loadEnvelopes(DS.Results.Cooling.InnerExchanger.OutletTemperature);

            var calc = new WaterToWater(unit, null, null, null, null, nominalVolt, unitVolt, DS.CalculationRule);
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run fills DS first; the target-capacity step and all part-load work below read the
            // results it wrote.
            calc.Run(DS);
            calc.Calculate_TargetCapacity(selType, DS, "°", unitConfig.GetKey("model"), COOLING_GEO_WATER_OUT_MIN, 1);
            DS.Messages.AddRange(calc.Messages);

            // The keys are fetched before the Simple-mode exit, so an owned engine is re-synced
            // with its own code even then.
            var khSearch = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Simple mode keeps only the full-load and target-capacity results and skips part-load
            // and IPLV.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Simple)
            {
                return;
            }

            // Energy analysis runs only for a valid result with no capacity target and when
            // part-load data exists for these keys.
            if (DS.Results.Cooling.Status && DS.Results.Cooling.Capacity_Asked == 0 && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), khSearch.Item1, khSearch.Item2, partLoad.OperatingMode.Cooling))
            {
                calc.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, khSearch.Item1, khSearch.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, 1, true);
            }

            // Part-load work needs a valid result and at least one row; row 0 first receives the
            // full-load water conditions.
            if (DS.Results.Cooling.PartLoadData.Count > 0 && DS.Results.Cooling.Status)
            {
                DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;

                DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

                bool lowTemperatureUsedInPartLoad = false;

                // A requested capacity of 0 means a plain part-load table; otherwise the rows are
                // fitted to the asked capacity within its tolerance.
                if (DS.Results.Cooling.Capacity_Asked == 0)
                {
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"), khSearch.Item1, khSearch.Item2,
                                                                            DS.Results.Cooling.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                                                                            COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                                                                            COOLING_GEO_WATER_OUT_MIN,
                                                                            out lowTemperatureUsedInPartLoad,
                                                                            DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, 1, null, null, true, partLoad.OperatingMode.Cooling, DS.CalculationRule);
                }
                else
                {
                    part_load.CalculateWithTargetCapacity(DS.Results.Cooling.Capacity_Asked_Tolerance, DS.Results.Cooling.Capacity,
                                                                            unitCode, unitConfig.GetKey("size"), khSearch.Item1, khSearch.Item2,
                                                                            DS.Results.Cooling.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                                                                            COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                                                                            COOLING_GEO_WATER_OUT_MIN,
                                                                            out lowTemperatureUsedInPartLoad,
                                                                            DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, 1, null, null, true, partLoad.OperatingMode.Cooling, DS.CalculationRule);
                }

                // At exactly 100% load, row 0 takes the full-load capacity, power and EER so the
                // table matches the main result.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                if (lowTemperatureUsedInPartLoad)
                {
                    DS.Messages.Add(new CalculationMessage
                    {
                        where = eCalcWhere.Cooling,
                        message = eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }

                // Only the first out-of-envelope row is reported, with its load and temperatures
                // converted to the session's unit system.
                var outOfEnv = checkPartLoadEnvelopes();
                if (outOfEnv != null)
                {
                    string[] values = {
                        outOfEnv.Load + "%",
                        zentaVio.Generic.ConvertTo(outOfEnv.OuterWaterIn, AldenexSystem.WaterTemperature, MySession.Current.AppSystem.WaterTemperature).ToString(false),
                        zentaVio.Generic.ConvertTo(outOfEnv.InnerWaterOut, AldenexSystem.WaterTemperature, MySession.Current.AppSystem.WaterTemperature).ToString(false)
                        };

                    DS.Messages.Add(new CalculationMessage
                    {
                        where = eCalcWhere.Cooling,
                        message = eCalcMessages.PartLoadPointOutOfEnvelope,
                        AdditionalInfo = values
                    });
                }
            }

            // IPLV is computed whenever the mode is not Simple, even after a failed result, and
            // receives deep copies of both pump lists.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), khSearch.Item1, khSearch.Item2, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                                                                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                                                                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                                                    DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), true, AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Loads the polynomial coefficients of the given type for the current size and search
        /// keys, at an outlet water derived from the outer exchanger results.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            var polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var outletWater = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT,
                                                                     DS.Results.Cooling.OuterExchanger.ThermalStep, OperatingMode.Cooling);

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, outletWater);
        }

        /// <summary>
        /// Returns the first part-load row whose point falls outside the envelope of its load band,
        /// or null if every checked row fits.
        /// </summary>
        private partLoad.WaterToWaterGridRow checkPartLoadEnvelopes()
        {
            // Envelopes are used in list order, each paired with the next one to form a load band.
            List<Envelope> envelopes = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), eCalcWhere.Cooling);
            for (int i = 0; i < DS.Results.Cooling.PartLoadData.Count; ++i)
            {
                var row = DS.Results.Cooling.PartLoadData[i];
                // Load percent becomes a fraction, e.g. 75 becomes 0.75.
                double step = row.Load / 100.0;
                for (int j = 0; j < envelopes.Count - 1; ++j)
                {
                    if (string.IsNullOrEmpty(envelopes[j].Rules))
                    {
                        // A row belongs to band j when Step[j] >= step > Step[j+1], e.g. steps
                        // 1.0, 0.75, 0.5 put 0.6 in band 1; the point is inner outlet against
                        // outer inlet plus DT, each rounded to 0.1, e.g. (7.0, 30.0 + 5.0 = 35.0).
                        if (step <= envelopes[j].Step && step > envelopes[j + 1].Step &&
                              !envelopes[j].Contains(new PointF((float)Math.Round(row.InnerWaterOut, 1), (float)(Math.Round(row.OuterWaterIn, 1) + Math.Round(row.OuterWaterDt, 1)))))
                        {
                            return row;
                        }
                    }
                    else
                    {
                        // A rule-based envelope counts only when its rule, evaluated with utwo set
                        // to the row's inner outlet, returns true; the result is cast to bool, so
                        // a rule must yield a boolean.
                        var expr = new Expression(envelopes[j].Rules);
                        expr.Parameters["utwo"] = row.InnerWaterOut;
                        if ((bool)expr.Evaluate() && step <= envelopes[j].Step && step > envelopes[j + 1].Step &&
                          !envelopes[j].Contains(new PointF((float)Math.Round(row.InnerWaterOut, 1), (float)(Math.Round(row.OuterWaterIn, 1) + Math.Round(row.OuterWaterDt, 1)))))
                        {
                            return row;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With NaN it builds the chart set of standard envelopes merged with their part-load
        /// counterparts; with a temperature it keeps the envelopes whose rule passes, plus those
        /// without a rule.
        /// </summary>
        private List<Envelope> loadEnvelopes(double waterOutletTemperature = double.NaN)
        {
            List<Envelope> envs = new List<Envelope>();

            List<Envelope> tmp = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), eCalcWhere.Cooling);

            // Five colours and five markers are indexed by position, so envs can hold at most five
            // entries.
            var cols = new Color[] { Envelope.GetSystemColor(Envelope.EnvelopeColor.Cooling), Color.DarkKhaki, Color.LightPink, Color.RosyBrown, Color.Thistle };
            var marker = new List<PageDocument.Charting.MarkerStyle>() { PageDocument.Charting.MarkerStyle.Triangle, PageDocument.Charting.MarkerStyle.Star4, PageDocument.Charting.MarkerStyle.Star5, PageDocument.Charting.MarkerStyle.Star6, PageDocument.Charting.MarkerStyle.Star10 };

            if (double.IsNaN(waterOutletTemperature))
            {
                // OrderBy below 10 marks a standard envelope and 10 or more a part-load envelope.
                var std = tmp.Where(env => env.OrderBy < 10).ToArray();
                var partLoad = tmp.Where(env => env.OrderBy >= 10).ToArray();

                foreach (var env in std)
                {
                    // The first part-load envelope with an equal Step is merged into the standard
                    // one, which is then deep-copied into the result.
                    var tmpEnv = partLoad.FirstOrDefault(item => item.Step == env.Step);
                    if (tmpEnv != null)
                    {
                        env.MergeWith(tmpEnv);
                    }
                    envs.Add(env.DeepCopy());
                }
            }
            else
            {
                foreach (var env in tmp)
                {
                    if (string.IsNullOrEmpty(env.Rules))
                    {
                        envs.Add(env);
                        continue;
                    }

                    var expr = new Expression(env.Rules);
                    expr.Parameters["utwo"] = waterOutletTemperature;
                    if ((bool)expr.Evaluate())
                    {
                        envs.Add(env);
                    }
                }
            }

            for (int i = 0; i < envs.Count; ++i)
            {
                envs[i].LocalizationTag = null;
                // The label is the truncated step percentage, e.g. 0.75 gives "75%" and 0.333
                // gives "33%".
                envs[i].Description = ((int)(envs[i].Step * 100)) + "%";
                envs[i].Fill = false;
                envs[i].BorderColor = cols[i];
                envs[i].MarkerSize = 15;
                envs[i].MarkerStyle = marker[i];
                // The first envelope keeps a solid border and every later one is dashed, which
                // sets the full-load curve apart.
                if (i > 0)
                {
                    envs[i].BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
                }
            }

            return envs;
        }

        /// <summary>
        /// Returns one value of the generic diagram for the current size and model/exchanger key;
        /// the argument is the index, and 0 is the value stored as ESEER.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), zentaVio.Generic.BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("exchanger") }), "0", "0")[type];
        }
        #endregion
    }
}
