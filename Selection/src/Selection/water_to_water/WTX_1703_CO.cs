/*
 * Loads, caches and calculates the data for one water-cooled, cooling-only water-to-water unit,
 * using a configuration engine that parses the commercial code. Init stores the engine and unit
 * code, then Setup fixes the default water temperatures and their allowed ranges. GetUnitData
 * loads database values into DS only when the commercial code differs from oldComCode, and reuses
 * the held DS otherwise. It then runs calcWorkingModes: a full-load run, a target-capacity pass,
 * an optional part-load analysis with an envelope check, and IPLV. DS, unitConfig and oldComCode
 * are shared by all members, so Init must run before any other call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.WaterToWater;
using Generic = zentaVio.Generic;
using SessionManager = zentaVio.MySession;
using PageDocument;
using System.ComponentModel;

namespace Selection.water_to_water
{

    /// <summary>
    /// Wraps one unit model; every public override works on the DS loaded by the last successful
    /// GetUnitData.
    /// </summary>
    class WTX_1703_CO : _Base
    {
        #region VARIABLES
        /// <summary>
        /// Commercial code whose data DS currently holds; empty means nothing is held, so the next
        /// GetUnitData reloads from the database.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages are set to 400 in GetUnitData and handed to the WaterToWater constructor.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Kept from Init and passed to Calculate_TargetCapacity in calcWorkingModes.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;
        #endregion

        #region INIT

        public override void Init(string unit_code, zentaVio.Generic.eSelectionType sel_type, string commercial_code)
        {
            // Drops ".UE" from the code used for database lookups, while the engine still receives
            // the full unit_code; for example "A.UE" becomes "A".
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            // Matches are bound only when the selection type is Checking.
            unitConfig.BindToMatches = (sel_type == zentaVio.Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // An unlinked engine is owned here, so later calls overwrite its CommercialCode with
            // whatever code they are asked about.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // The bool BindToMatches is turned into 0 (false) or 1 (true) and cast straight to
            // eSelectionType.
            selType = (zentaVio.Generic.eSelectionType)Convert.ToInt32(engine.BindToMatches);
            unitConfig = engine;
            // A linked engine keeps its own commercial code; GetUnitData, PolynomialSearchKeys and
            // GetEnvelopes never reassign it.
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // A fresh partLoad on each Init, so no part-load state carries over from a previous
            // unit.
            part_load = new partLoad();

            // Outer-side defaults: outlet 35 within 15–50, thermal step 5 within 3–20;
            // calcWorkingModes copies these into the calculation input.
            COOLING_GEO_WATER_OUT_MIN = 15.0;
            COOLING_GEO_WATER_OUT_MAX = 50.0;
            COOLING_GEO_WATER_OUT = 35.0;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5.0;

            // User-side defaults: outlet 7 within 5–25, thermal step 5 within 3–10.
            COOLING_USR_WATER_OUT_MIN = 5.0;
            COOLING_USR_WATER_OUT_MAX = 25.0;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5.0;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
            UnitInfo.IsGasReversible = false;
        }
        #endregion

        #region METODI PUBBLICI
        /// <summary>
        /// Returns true when DS ends with no error messages; warnings still count as success.
        /// unitDS is replaced with DS on every path that reaches the end.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the data already held: no database access, only a recalculation when
            // CalculateToo is set.
            if (oldComCode.Equals(unitDS.CommercialCode))
            {
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Any message left in DS, not only an error, stops the call here with false,
                    // before any calculation.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // DS now takes the caller's data as the base for the new load.
                DS = unitDS;
                // Cleared first so that a failed load below is never taken as held data on the
                // next call.
                oldComCode = string.Empty;

                if(!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;

                // A code that will not parse stops the load here, before ClearData, leaving
                // oldComCode empty; a second call with that code then parses again.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;
                // Runs only once the code has parsed, so a parse failure leaves the caller's data
                // untouched.
                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                nominalVolt = 400;
                unitVolt = 400;

                // Every lookup key is built from the parsed model, exchanger and version keys; on
                // failure oldComCode stays empty, so the next call tries the load again.
                if (!DS.LoadValues(
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("exchanger")),
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("exchanger")),
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("exchanger")),
                    string.Empty,
                    string.Empty,
                    unitConfig.GetKey("model"),
                    unitConfig.GetKey("model"),
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                    Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("exchanger"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("model")))
                {
                    return false;
                }

                // Index 0 of the generic diagram row is taken as ESEER.
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                //Drawing
                if (unitConfig.IsSizeEqualToOrLessThan("2350"))
                {
                    DS.GeneralData.Dimensions.DrawingName = String.Format("WTX_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    DS.GeneralData.Dimensions.DrawingName = String.Format("WTX_Big{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                // Set only after a full successful load, which marks DS as held for this code.
                oldComCode = unitDS.CommercialCode;
            }

            // Runs on both the fresh-load path and the reuse path.
            if (CalculateToo) calcWorkingModes();

            // Working weight is filled in only when all three values are positive. The contents
            // are rounded by Convert.ToInt32, so empty 1200, outer 35.6 and inner 20.4 give 1200 +
            // 36 + 20 = 1256.
            if (DS.GeneralData.Weight_empty > 0 && DS.GeneralData.OuterExchanger.Content > 0 && DS.GeneralData.InnerExchanger.Content > 0)
            {
                DS.GeneralData.Weight_working = (DS.GeneralData.Weight_empty +
                                                            Convert.ToInt32(DS.GeneralData.OuterExchanger.Content) +
                                                            Convert.ToInt32(DS.GeneralData.InnerExchanger.Content));
            }

            unitDS = DS;

            // Success depends only on error messages; a DS that carries only warnings returns
            // true.
            return !unitDS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the fixed power key and the parsed model, or an empty pair when the object is
        /// not initialised or the code will not parse. An unlinked engine is switched to
        /// commercialCode as a side effect.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if(!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            // Fixed key string, the same one passed to Calculate_TargetCapacity.
            string power = "°";
            string model = unitConfig.GetKey("model");

            return Tuple.Create<string, string>(power, model);
        }

        /// <summary>
        /// When the engine holds the requested code, the envelopes are built locally, unfiltered
        /// and merged; otherwise the base class answers, without the extra parameters.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if(!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes();

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// B equal to 0 is treated as unknown and never too long. maxLength is scaled by 1000 in
        /// metric and by 304.8 otherwise, so maxLength 6 allows 6000 or 1828.8.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            if (DS.GeneralData.Dimensions.B == 0) return false;
            if (SessionManager.Current.AppSystem.IsMetricLength())
                return (DS.GeneralData.Dimensions.B > maxLength * 1000);
            return (DS.GeneralData.Dimensions.B > maxLength * 304.8);
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Null when there is no loaded data or no engine.
            if (DS == null || unitConfig == null) return null;
            return Generic.GetTechnicalDocument(language, unitConfig, "model",
                false, DS.Results.Cooling.Capacity,
                DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                    DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber, DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                mSystem_converter);
        }

        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<PageDocument.Document.baseElement> noteList = new List<PageDocument.Document.baseElement>();
            if (DS == null) return noteList;
            // With warningOnly false the list stays empty.
            if (warningOnly)
            {
                // Reads the first cooling envelope, so at least one must exist; a non-empty rule
                // there adds the operating-field alert plus one temperature note.
                if (!String.IsNullOrEmpty(DS.Results.Cooling.Envelopes[0].Rules))
                {
                    noteList.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
                    // An inner outlet above 14 selects the high-temperature note; exactly 14 falls
                    // to the low-temperature note.
                    if (DS.Results.Cooling.InnerExchanger.OutletTemperature > 14)
                        noteList.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
                    else
                        noteList.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
                }
                // Glycol above 20 on the user side adds the exchanger alert; 20 itself does not.
                if (DS.Results.Cooling.InnerExchanger.Glycol > 20)
                {
                    // GLYCOL
                    noteList.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
                }
            }

            return noteList;
        }
        #endregion

        #region METODI PRIVATI

        /// <summary>
        /// Expects DS to be loaded, since the exchanger coefficients, flow limits, nominal values
        /// and current results all come from DS. Any results are written back into DS.
        /// </summary>
        private void calcWorkingModes()
        {
            UnitInfo data_in = new UnitInfo();

            data_in.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            data_in.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            data_in.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            data_in.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            data_in.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            data_in.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            data_in.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            data_in.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            data_in.inner_exchanger.DT = COOLING_USR_WATER_DT;
            data_in.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            data_in.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            data_in.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            data_in.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            data_in.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // Both coefficient sets are looked up with the outer water value derived from the
            // current DS results.
            data_in.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            data_in.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            data_in.Capacity = DS.GeneralData.Cooling.Capacity;
            data_in.Power = DS.GeneralData.Cooling.Power;
            data_in.Current = DS.GeneralData.Cooling.Current;

            // Passing the user outlet temperature keeps only envelopes whose rule holds, or that
            // have no rule.
            data_in.envelopes = loadEnvelopes(DS.Results.Cooling.InnerExchanger.OutletTemperature);

            WaterToWater wtw_machine = new WaterToWater(data_in, null, null, null, null,
                nominalVolt, unitVolt, DS.CalculationRule);
            // The machine runs full load first, then the target-capacity pass; its messages are
            // appended to DS afterwards.
            wtw_machine.SkipStatusOnErrors = SkipStatusOnErrors;
            wtw_machine.Run(DS);

            // Fixed at 1 and passed to every later calculation.
            double fanSpeedPerc = 1;
            wtw_machine.Calculate_TargetCapacity(selType, DS,
                "°", unitConfig.GetKey("model"), COOLING_GEO_WATER_OUT_MIN, fanSpeedPerc);
            DS.Messages.AddRange(wtw_machine.Messages);

            Tuple<string, string> keyTuple = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            /// PART LOAD
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Standard) return;
            // Energy analysis needs a valid result, no asked capacity, and a part-load dataset for
            // these keys.
            if (DS.Results.Cooling.Status && DS.Results.Cooling.Capacity_Asked == 0 && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keyTuple.Item1, keyTuple.Item2, partLoad.OperatingMode.Cooling))
                wtw_machine.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode,
                    keyTuple.Item1, keyTuple.Item2,
                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, 1, true);

            // Row 0 gets the full-load water conditions before part_load fills in the rows.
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
                bool warning_Condenser = false;

                // With no asked capacity the plain part-load curve is used; otherwise the
                // target-capacity variant uses the asked tolerance and the reached capacity.
                if (DS.Results.Cooling.Capacity_Asked == 0)
                    part_load.Calculate(unitCode, unitConfig.GetKey("size"),
                        keyTuple.Item1, keyTuple.Item2, DS.Results.Cooling.PartLoadData,
                        DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                        COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out warning_Condenser,
                        DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                        DS.GeneralData.CoolingCircuit.ThermalDispersion, fanSpeedPerc,
                        null, null, true,
                        partLoad.OperatingMode.Cooling, DS.CalculationRule);
                else
                    part_load.CalculateWithTargetCapacity(DS.Results.Cooling.Capacity_Asked_Tolerance, DS.Results.Cooling.Capacity,
                        unitCode, unitConfig.GetKey("size"),
                        keyTuple.Item1, keyTuple.Item2, DS.Results.Cooling.PartLoadData,
                        DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                        COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN,
                        out warning_Condenser,
                        DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                        DS.GeneralData.CoolingCircuit.ThermalDispersion, fanSpeedPerc,
                        null, null, true,
                        partLoad.OperatingMode.Cooling, DS.CalculationRule);

                // A 100% first row is overwritten with the full-load results, so it agrees with
                // the main result; EER is taken from COP().
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                if (warning_Condenser)
                    DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });

                // Only the first row found outside its envelope is reported, with its load and
                // temperatures converted to the session's temperature system.
                partLoad.WaterToWaterGridRow outEnvelopeRow = checkPartLoadEnvelopes();
                if (outEnvelopeRow != null)
                {
                    string[] additionalInfo = new string[]
                    {
                        outEnvelopeRow.Load + "%",
                        Generic.ConvertTo(outEnvelopeRow.OuterWaterIn, Generic.AldenexSystem.WaterTemperature, SessionManager.Current.AppSystem.WaterTemperature).ToString(false),
                        Generic.ConvertTo(outEnvelopeRow.InnerWaterOut, Generic.AldenexSystem.WaterTemperature, SessionManager.Current.AppSystem.WaterTemperature).ToString(false)
                    };
                    DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PartLoadPointOutOfEnvelope, AdditionalInfo = additionalInfo });
                }
            }

            // Pump lists are deep-copied, so the IPLV calculation cannot change the result's
            // pumps.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"),
                keyTuple.Item1, keyTuple.Item2, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                DS.GeneralData.CoolingCircuit.ThermalDispersion,
                DS.Results.Cooling.OuterPumps.DeepCopy<List<pumpData>>(), DS.Results.Cooling.InnerPumps.DeepCopy<List<pumpData>>(),
                true, Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Uses the same keys as PolynomialSearchKeys and turns the current outer-side results into
        /// the reference value for the lookup.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            //---------- Polynomials
            Tuple<string, string> keyTuple = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            double value_real = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, OperatingMode.Cooling);
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keyTuple.Item1, keyTuple.Item2, unitType, 0, value_real, 0);
        }

        /// <summary>
        /// Returns the first part-load row lying outside the envelope for its load band, or null.
        /// Envelopes are read as bands between neighbours: a row is tested against ens[j] when its
        /// load is within (ens[j+1].Step, ens[j].Step]. With steps 1.0, 0.75 and 0.5, a 60% row is
        /// tested against the 0.75 envelope.
        /// </summary>
        private partLoad.WaterToWaterGridRow checkPartLoadEnvelopes()
        {
            List<Envelope> ens = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), Generic.eCalcWhere.Cooling);
            for (int i = 0; i < DS.Results.Cooling.PartLoadData.Count; i++)
            {
                var row = DS.Results.Cooling.PartLoadData[i];
                var row_load = row.Load / 100.0;
                for (int j = 0; j < ens.Count - 1; j++)
                {
                    if (String.IsNullOrEmpty(ens[j].Rules))
                    {
                        if (row_load <= ens[j].Step && row_load > ens[j + 1].Step)
                        {
                            // Point x is the inner outlet and y is the outer inlet plus thermal
                            // step, each rounded to one decimal; for example 7.04, 30.04 and 5.0
                            // give (7.0, 35.0).
                            if (!ens[j].Contains(new PointF((float)Math.Round(row.InnerWaterOut, 1), (float)(Math.Round(row.OuterWaterIn, 1) + Math.Round(row.OuterWaterDt, 1)))))
                                return row;
                        }
                    }
                    else
                    {
                        // A rule is evaluated with utwo as the row's inner outlet; the envelope
                        // applies only when the rule yields true, and the result is cast to bool.
                        var eval = new NCalc.Expression(ens[j].Rules) { Parameters = { ["utwo"] = row.InnerWaterOut } };
                        if ((bool)eval.Evaluate() && row_load <= ens[j].Step && row_load > ens[j + 1].Step)
                        {
                            if (!ens[j].Contains(new PointF((float)Math.Round(row.InnerWaterOut, 1), (float)(Math.Round(row.OuterWaterIn, 1) + Math.Round(row.OuterWaterDt, 1)))))
                                return row;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With no temperature, main envelopes (OrderBy below 10) are merged with the part-load
        /// envelope of the same Step and copied. With a temperature, envelopes are kept without
        /// copying when they have no rule or their rule holds.
        /// </summary>
        private List<Envelope> loadEnvelopes(double waterOutletTemperature = Double.NaN)
        {
            List<Envelope> workEnvelopes = new List<Envelope>();

            var colors = new Color[] { Envelope.GetSystemColor(Envelope.EnvelopeColor.Cooling), Color.DarkKhaki, Color.LightPink, Color.RosyBrown, Color.Thistle };
            var style = new PageDocument.Charting.MarkerStyle[] { PageDocument.Charting.MarkerStyle.Triangle, PageDocument.Charting.MarkerStyle.Star4, PageDocument.Charting.MarkerStyle.Star5, PageDocument.Charting.MarkerStyle.Star6, PageDocument.Charting.MarkerStyle.Star10 };
            var fullEnvelopes = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), Generic.eCalcWhere.Cooling);
            if (Double.IsNaN(waterOutletTemperature))
            {
                var mainEnvelopes = fullEnvelopes.Where(env => env.OrderBy < 10).ToArray();
                var partLoadEnvelopes = fullEnvelopes.Where(env => env.OrderBy >= 10).ToArray();
                foreach (var mainEnvelope in mainEnvelopes)
                {
                    // MergeWith changes the loaded main envelope before the copy is taken.
                    var pl_env = partLoadEnvelopes.FirstOrDefault(env => env.Step == mainEnvelope.Step);
                    if (pl_env != null) mainEnvelope.MergeWith(pl_env);
                    workEnvelopes.Add(mainEnvelope.DeepCopy());
                }
            }
            else
            {
                foreach (var envelope in fullEnvelopes)
                {
                    if (String.IsNullOrEmpty(envelope.Rules))
                    {
                        workEnvelopes.Add(envelope);
                        continue;
                    }

                    var eval = new NCalc.Expression(envelope.Rules) { Parameters = { ["utwo"] = waterOutletTemperature } };
                    if ((bool)eval.Evaluate()) workEnvelopes.Add(envelope);
                }
            }

            // Styling goes by position; the colour and marker arrays hold five entries each.
            for (int i = 0; i < workEnvelopes.Count; i++)
            {
                workEnvelopes[i].LocalizationTag = null;
                // The label truncates Step times 100, so 0.75 gives "75%" and 0.755 gives "75%".
                workEnvelopes[i].Description = (int)(workEnvelopes[i].Step * 100) + "%";
                workEnvelopes[i].Fill = false;
                workEnvelopes[i].BorderColor = colors[i];
                workEnvelopes[i].MarkerSize = 15;
                workEnvelopes[i].MarkerStyle = style[i];
                // Only the first envelope keeps a solid border; all later ones are dashed.
                if (i > 0)
                    workEnvelopes[i].BorderDashStyle = PageDocument.Charting.DashStyleType.Dash;
            }
            return workEnvelopes;
        }

        /// <summary>
        /// type indexes the generic diagram row found for the model and exchanger; GetUnitData uses
        /// 0 for ESEER.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("exchanger")), "0", "0")[type];
        }

        #endregion
    }
}
