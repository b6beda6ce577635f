/*
 * Sets up a heating-only water-to-water unit, loads its data for a commercial code through a
 * configuration engine, and computes heating performance. Init must run first, since it sets the
 * engine, the selection type and the temperature limits that every later method reads. GetUnitData
 * loads data into DS, or reuses DS when the commercial code is unchanged. calcWorkingModes then
 * builds a WaterToWater model from DS, the limits, the polynomials and the envelopes, and adds a
 * part-load analysis outside design mode. UpdateOptions and GetEnvelopes use the same engine and
 * envelopes to keep the UI temperature controls inside the unit's operating range.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using PageDocument;
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.water_to_water
{
    internal class HWSG_2605_HP : _Base
    {
        #region variables

        /// <summary>
        /// Commercial code whose data DS currently holds. An empty value means nothing valid is
        /// cached, so GetUnitData does a full reload.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set to 400 on every full load together with nominalVolt. Both are passed to WaterToWater
        /// as the unit and nominal voltage.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking takes the UI temperature limits from the envelopes; any other type keeps the
        /// fixed limits set in Setup.
        /// </summary>
        private Generic.eSelectionType selType;
        
        #endregion

        #region common functions


        /// <summary>
        /// Standalone engine: the class owns it and rewrites its CommercialCode on each call. The
        /// ".UE" suffix is removed from the stored unit code but kept in the code given to the
        /// engine. BindToMatches is true only for Checking.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Linked engine: the selection type is read back from BindToMatches. isEngineLinked makes
        /// later calls leave the engine's CommercialCode unchanged.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets default limits for the source side (GEO, outer exchanger) and the user side (USR,
        /// inner exchanger). With these defaults the source water leaves at 7 and enters at 10 (7 +
        /// DT 3), and the user water leaves at 45 and enters at 40 (45 - DT 5).
        /// </summary>
        private void Setup()
        {
            // A new part-load calculator is created on each Init, so no part-load state carries
            // over from a previous unit.
            part_load = new partLoad();

            HEATING_GEO_WATER_OUT_MIN = 0;
            HEATING_GEO_WATER_OUT_MAX = 40;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = 3;
            HEATING_GEO_WATER_DT_MAX = 15;
            HEATING_GEO_WATER_DT = 3;

            HEATING_USR_WATER_OUT_MIN = 20;
            HEATING_USR_WATER_OUT_MAX = 80;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = 2;
            HEATING_USR_WATER_DT_MAX = 20;
            HEATING_USR_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.HeatingOnly;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Returns through unitDS the structure this.DS, filled for the code in
        /// unitDS.CommercialCode. It returns false on a parse or load failure, when cached messages
        /// exist, or when calculation errors occur. Pass CalculateToo = false to load data without
        /// running calcWorkingModes.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, Boolean CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // Same code as the cached data: a standalone engine is only pointed back at it,
                // and the database is not reread.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // This copies the cached results into the caller's structure but keeps the
                    // caller's pumps. Messages left on DS after the copy are returned as a failure
                    // without recalculating.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref this.DS);
                    if (this.DS.Messages.Count > 0)
                    {
                        unitDS.Messages = this.DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // A new commercial code is loaded from scratch. It is recorded in oldComCode only
                // once loaded, so a code that fails to parse or load is loaded again on the next
                // call.
                this.DS = unitDS;
                // Cleared before loading starts, so any early return leaves no code marked as
                // cached.
                oldComCode = string.Empty;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = this.DS.CommercialCode;

                // The size key is read before the parse check, so DS.UnitSize may be set even when
                // the method then returns false.
                this.DS.UnitSize = unitConfig.GetKey("size");

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                this.DS.ClearData();

                this.DS.rateItaly = unitConfig.UnitRateIta;
                this.DS.rateForeign = unitConfig.UnitRateExp;

                // Both voltages are fixed at 400 on each reload, so nothing in the commercial code
                // changes them.
                nominalVolt = 400;
                unitVolt = 400;

                // If loading fails, the method returns false with oldComCode still empty, so the
                // next call retries the load.
                if (!this.DS.LoadValues(string.Empty, string.Empty, string.Empty,
                    unitConfig.IsValue("heat_recovery", "°") ? "" : "",
                    unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("refrigerant"), string.Empty,
                    Generic.BuildDbVersion(unitConfig.GetKey("setup"), unitConfig.GetKey("refrigerant")),
                    unitConfig.GetKey("setup"), string.Empty, true)) return false;

                // Gives "WaterFrames_Big.jpg" when the technical space is empty and
                // "WaterFrames_Big_SP.jpg" otherwise.
                this.DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Big{0}.jpg",
                    this.DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                oldComCode = unitDS.CommercialCode;
            }

            // Runs on both paths. calcWorkingModes writes into this.DS, which is then handed back
            // through unitDS.
            if (CalculateToo)
                this.calcWorkingModes();

            unitDS = this.DS;
            // Only errors make this false. Warnings left in Messages still count as success here,
            // unlike the cached path, where any message fails.
            return !this.DS.Messages.HasErrors();
        }

        /// <summary>
        /// The mode argument is ignored: the first key is always the engine's "model" value and the
        /// second is always empty. Both are empty before Init or when a standalone engine cannot
        /// parse the code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                // Side effect: a standalone engine is switched to commercialCode, which also
                // changes the code later used by loadEnvelopes and loadPolyData.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string key1 = unitConfig.GetKey("model");
            string key2 = string.Empty;
            return Tuple.Create(key1, key2);
        }

        #endregion

        #region ui management
        #region global

        /// <summary>
        /// ctrls must hold at least four items: source inlet and outlet at 0 and 1, user inlet and
        /// outlet at 2 and 3. The engine is set first, because in Checking mode the limits come
        /// from envelopes looked up through its size and application keys.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            //Configuro l'engine
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            this.UpdateEvaporatorTwout(ctrls[0], ctrls[1]);
            this.UpdateCondenserTwout(ctrls[2], ctrls[3]);
        }

        /// <summary>
        /// The extra parameters are not used on either branch. A linked engine that holds a
        /// different code falls back to the base implementation instead of this unit's envelopes.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            //Configuro l'engine
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }
            if (unitConfig.CommercialCode == commercialCode)
                return this.loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Dimension C is compared in millimetres. The limit is taken as metres in metric (6 gives
        /// 6000) and as feet otherwise (6 gives 1828.8). A length of zero is treated as unknown and
        /// is never too long.
        /// </summary>
        public override Boolean IsTooLong(int maxLength)
        {
            int len = DS.GeneralData.Dimensions.C;
            if (len == 0) return false;
            if (MySession.Current.AppSystem.IsMetricLength())
                return len > maxLength * 1000;
            else
                return len > maxLength * 304.8;
        }
        #endregion

        #region technical_info
        /// <summary>
        /// Returns null until DS and the engine exist. The cooling slots are passed as NaN, and the
        /// heating capacity, the four water temperatures and the circuit data come from DS.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null) return null;

            return Generic.GetTechnicalDocument(language, unitConfig, "model", false, 0,
                                             double.NaN, double.NaN,
                                             double.NaN, double.NaN,
                                             DS.Results.Heating.Capacity,
                                             DS.Results.Heating.OuterExchanger.InletTemperature,
                                             DS.Results.Heating.OuterExchanger.OutletTemperature,
                                             DS.Results.Heating.InnerExchanger.InletTemperature,
                                             DS.Results.Heating.InnerExchanger.OutletTemperature,
                                             DS.GeneralData.CoolingCircuit.CircuitNumber,
                                             DS.GeneralData.CoolingCircuit.CompressorNumber,
                                             DS.GeneralData.OuterExchanger.Connections(),
                                             DS.GeneralData.InnerExchanger.Connections(),
                                             null, 0, 0, 0, 0, 0,
                                             null, 0, 0, 0, 0, 0,
                                             mSystem_converter);
        }
        #endregion
        #endregion

        #region functions
        #region global functions        

        /// <summary>
        /// Keeps the source outlet inside its limits, and when it moves the outlet it keeps the
        /// user's temperature drop. Example with limits 0..40: inlet 50 and outlet 45 give dt 5, so
        /// the outlet becomes 7 and the inlet 12. The inlet maximum is the outlet maximum plus
        /// DT_MAX, 55 with the defaults.
        /// </summary>
        private void UpdateEvaporatorTwout(control_item tbox_win, control_item tbox_wout)        {
            double temperature_min = this.HEATING_GEO_WATER_OUT_MIN;
            double temperature_max = this.HEATING_GEO_WATER_OUT_MAX;
            double temperature = this.HEATING_GEO_WATER_OUT;
            // Rounding to five decimals keeps tiny floating-point noise from pushing a value that
            // sits on a limit out of range.
            double out_temperature = Math.Round(tbox_wout.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var envelopes = this.loadEnvelopes(Generic.eCalcWhere.Heating);
                // In checking mode, the limits come from the envelopes. The minimum is the lowest
                // lower X bound among them, and the maximum is the highest upper X bound. The
                // default is then clamped into that range.
                temperature_min = envelopes.Min(envelope => envelope.MinX());
                temperature_max = envelopes.Max(envelope => envelope.MaxX());

                if (temperature < temperature_min) temperature = temperature_min;
                if (temperature > temperature_max) temperature = temperature_max;
            }

            if (out_temperature < temperature_min || out_temperature > temperature_max)
            {
                // On this side the inlet is warmer than the outlet, so dt is inlet minus outlet
                // and is added back to the new outlet.
                var dt = Math.Round(tbox_win.value - tbox_wout.value, 2);
                tbox_wout.value = temperature;
                tbox_win.value = temperature + dt;
            }

            tbox_wout.minimum_value = temperature_min;
            tbox_wout.maximum_value = temperature_max;
            tbox_win.maximum_value = temperature_max + this.HEATING_GEO_WATER_DT_MAX; ;
        }

        /// <summary>
        /// Same rule for the user side, where the inlet is cooler. Example with limits 20..80:
        /// outlet 85 and inlet 78 give dt 7, so the outlet becomes 45 and the inlet 38. The inlet
        /// maximum is 80 - 2 = 78.
        /// </summary>
        private void UpdateCondenserTwout(control_item tbox_win, control_item tbox_wout)
        {
            double temperature_min = this.HEATING_USR_WATER_OUT_MIN;
            double temperature_max = this.HEATING_USR_WATER_OUT_MAX;
            double temperature = this.HEATING_USR_WATER_OUT;
            double out_temperature = Math.Round(tbox_wout.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var envelopes = this.loadEnvelopes(Generic.eCalcWhere.Heating);
                // The same heating envelopes give the user outlet limits from their Y bounds,
                // while the source side uses their X bounds.
                temperature_min = envelopes.Min(envelope => envelope.MinY());
                temperature_max = envelopes.Max(envelope => envelope.MaxY());
                if (temperature < temperature_min) temperature = temperature_min;
                if (temperature > temperature_max) temperature = temperature_max;
            }

            if (out_temperature < temperature_min || out_temperature > temperature_max)
            {
                var dt = Math.Round(tbox_wout.value - tbox_win.value, 2);
                tbox_wout.value = temperature;
                tbox_win.value = temperature - dt;
            }

            tbox_wout.minimum_value = temperature_min;
            tbox_wout.maximum_value = temperature_max;
            tbox_win.maximum_value = temperature_max - this.HEATING_USR_WATER_DT_MIN;
        }
        #endregion

        #region internal
        #region Calcoli

        /// <summary>
        /// Builds the model input from the Setup limits, the exchanger and nominal data loaded into
        /// DS.GeneralData, the heating polynomials and the envelopes. It then runs WaterToWater on
        /// DS and, outside design mode, fills and completes the part-load table.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater chiller;
            WaterToWater.UnitInfo U = new WaterToWater.UnitInfo();

            U.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            U.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            U.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            U.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            U.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            U.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            U.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            U.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            U.inner_exchanger.DT = HEATING_USR_WATER_DT;
            U.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            U.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            U.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            U.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            U.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            U.Capacity = DS.GeneralData.Heating.Capacity;
            U.Power = DS.GeneralData.Heating.Power;
            U.Current = DS.GeneralData.Heating.Current;
            // The polynomials are chosen with the temperatures already in DS.Results.Heating,
            // because chiller.Run has not yet run for this call.
            U.coeff_capacity = this.loadPolyData(Generic.ePolyType.HeatingCapacity);
            U.coeff_power = this.loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            U.envelopes = this.loadEnvelopes(Generic.eCalcWhere.Heating);

            // Only the heating unit data is supplied; the other model inputs are null.
            chiller = new WaterToWater(null, null, U, null, null, nominalVolt, unitVolt, DS.CalculationRule);
            chiller.GasType = DS.GeneralData.CoolingCircuit.GasType;
            chiller.SkipStatusOnErrors = this.SkipStatusOnErrors;
            chiller.Run(DS);
            // Model messages are added to any already present in DS rather than replacing them.
            DS.Messages.AddRange(chiller.Messages);

            // Design mode stops after the design point, so no part-load data is computed.
            if (this.CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Design) return;

            Tuple<string, string> tuple = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            // The energy analysis runs only when the design point succeeded and part-load data
            // exists for this size and model key.
            if (DS.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), tuple.Item1, tuple.Item2, partLoad.OperatingMode.Heating))
            {
                chiller.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, tuple.Item1, tuple.Item2,
                    HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, 1,
                    false);
            }

            // The first part-load row takes the design-point flows, temperatures and drops, so the
            // part-load calculation starts from the computed operating point.
            if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
            {
                //Assegnazione dati di Design-Point
                DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;
                DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;

                Boolean lowTemperature;
                this.part_load.Calculate(unitCode, unitConfig.GetKey("size"), tuple.Item1, tuple.Item2,
                DS.Results.Heating.PartLoadData, DS.GeneralData.Heating.Capacity, DS.GeneralData.Heating.Power,
                     HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN, out lowTemperature,
                     DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                     DS.GeneralData.CoolingCircuit.ThermalDispersion, 1, null, null, false, partLoad.OperatingMode.Heating, DS.CalculationRule);
                //Recupero in automatico il dato di design nei punti di parzializzazione
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                if (lowTemperature)
                    DS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });

                // The list is replaced by the result of SwapExchangers, so only the reassigned
                // value stays in DS.
                DS.Results.Heating.PartLoadData = DS.Results.Heating.PartLoadData.SwapExchangers();
            }
        }

        #endregion

        #region database
        /// <summary>
        /// Loads the coefficients for the size and model key. The temperature argument is computed
        /// the same way for the capacity and absorbed-power types and is NaN for any other type.
        /// Passing the Cooling mode makes no difference, because PolynomialSearchKeys ignores its
        /// mode.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double cond;
            var Keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case Generic.ePolyType.HeatingCapacity:
                    unitType = Generic.ePolyType.HeatingCapacity;
                    cond = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                                                                    DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                                    HEATING_GEO_WATER_DT,
                                                                    DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                case Generic.ePolyType.HeatingAbsorbed:
                    unitType = Generic.ePolyType.HeatingAbsorbed;
                    cond = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                                                                    DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                                    HEATING_GEO_WATER_DT,
                                                                    DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                default:
                    cond = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), Keys.Item1, Keys.Item2, unitType, temperature: cond);
        }

        /// <summary>
        /// Reads size and application from the engine each time, so the result follows whatever
        /// commercial code the engine holds at that moment.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return this.loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
        }
        #endregion

        #endregion
        #endregion
    }
}
