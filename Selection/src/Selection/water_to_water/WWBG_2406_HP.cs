/*
 * Sizes and checks a heating-only water-to-water unit from its commercial code. Init binds a
 * ConfigEngine and Setup fixes the water temperature limits, so one of the Init overloads must run
 * before anything else. GetUnitData loads catalogue data into the shared DS once per commercial
 * code, then calcWorkingModes runs the heating calculation with polynomial coefficients and
 * envelopes, checks the real working point and, unless part-load is disabled, adds part-load rows.
 * The GUI, envelope, length and document methods all read the same DS and unitConfig state that
 * GetUnitData fills.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using static zentaVio.Generic;
using System;
using System.Collections.Generic;
using System.Linq;
using PageDocument;
            
namespace Selection.water_to_water
{
    class WWBG_2406_HP : _Base
    {
        /// <summary>
        /// Both are set to 400 on every full data load and passed to WaterToWater as the nominal
        /// and actual unit voltage.
        /// </summary>
        int unitVolt, nominalVolt;
        /// <summary>
        /// Commercial code whose data currently sits in DS; it is cleared before a reload and set
        /// again only after LoadValues succeeds, so a failed load is retried in full on the next
        /// call.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Only Checking makes UpdateHeatUsrTwout cap the user outlet maximum from the envelopes.
        /// </summary>
        eSelectionType selType;

        /// <summary>
        /// Replace removes every ".UE" occurrence from the unit code, while the engine gets the
        /// unmodified code; isEngineLinked false means later calls push commercial codes into this
        /// engine themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Matches are bound only when checking; the engine-based Init reads this flag back to
            // rebuild selType.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // Maps BindToMatches true to enum value 1 and false to 0, the reverse of the
            // assignment in the other Init; with isEngineLinked true the caller owns the
            // commercial code and it is never overwritten here.
            selType = (eSelectionType)(engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// The geo side is the outer exchanger and the user side the inner one; each default sits
        /// inside its range, e.g. user outlet 78 within 55..80 and user Dt 8 within 3..20.
        /// </summary>
        void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();
            HEATING_GEO_WATER_IN_MAX = 45;      //[°C] Heating outer water in MAX
            HEATING_GEO_WATER_OUT_MIN = 5;      //[°C] Heating outer water out MIN
            HEATING_GEO_WATER_OUT_MAX = 40;     //[°C] Heating outer water out MAX

            HEATING_GEO_WATER_OUT = 40;         //[°C] Heating outer water out
            HEATING_USR_WATER_OUT_MIN = 55;     //[°C] Heating inner water out minimum
            HEATING_USR_WATER_OUT_MAX = 80;     //[°C] Heating inner water out maximum
            HEATING_USR_WATER_OUT = 78;         //[°C] Heating inner water out

            HEATING_GEO_WATER_DT_MIN = 3;       //[°C] Heating outer water Dt MIN
            HEATING_GEO_WATER_DT_MAX = 10;      //[°C] Heating outer water Dt MAX
            HEATING_GEO_WATER_DT = 5;           //[°C] Heating outer water Dt

            HEATING_USR_WATER_DT_MIN = 3;       //[°C] Heating inner water Dt MIN
            HEATING_USR_WATER_DT_MAX = 20;      //[°C] Heating inner water Dt MAX
            HEATING_USR_WATER_DT = 8;           //[°C] Heating inner water Dt

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.HeatingOnly;
            UnitInfo.IsGasReversible = false;
        }


        #region From DB
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as last time: catalogue data is reused and only the calculation inputs are
            // refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Calls ClearAndCopyDataButKeepingPumps on unitDS with DS by reference; any
                    // messages then held by DS are handed back and stop the call before
                    // recalculation.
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
                // A new code makes the caller's object the shared DS, so later methods read and
                // write the caller's data.
                DS = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked) unitConfig.CommercialCode = DS.CommercialCode;
                DS.UnitSize = unitConfig.GetKey("size");
                // A parse error stops here, before ClearData, leaving DS untouched apart from
                // UnitSize.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;
                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;
                unitVolt = 400;
                nominalVolt = 400;
                // Only the power supply key is passed; swap_exchangers is true, and
                // calcWorkingModes swaps the part-load rows back at its end.
                if (!DS.LoadValues(String.Empty, String.Empty,
                                    String.Empty, String.Empty,
                                    String.Empty, String.Empty,
                                    unitConfig.GetKey("power_supply"),
                                    String.Empty, String.Empty,
                                    string.Empty, swap_exchangers: true)) return false;
                // E.g. electrical_panel "A" with a non-empty technical space gives "WWB_A_SP.jpg",
                // otherwise "WWB_A.jpg".
                DS.GeneralData.Dimensions.DrawingName = String.Format("WWB_{0}{1}.jpg",
                                                                      unitConfig.GetKey("electrical_panel"),
                                                                      DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                oldComCode = unitDS.CommercialCode;
            }

            // Both branches end here, so a call with CalculateToo false returns loaded data
            // without results.
            if (CalculateToo) calcWorkingModes();
            unitDS = DS;
            // Success means no error messages; warnings do not fail the call.
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns a list of functional keys used to restrict reserch through PartLoadEngine
        ///  [0] : Main unit key used for calculation
        ///  [1]  : Additional key used for calculation
        /// </summary>
        /// <param name="mode">Working mode</param>
        /// <param name="commercialCode">Commercial code</param>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Before Init both keys are empty; the second key is always empty for this unit.
            if (unitCode == null || unitConfig == null) return Tuple.Create<string, string>(string.Empty, string.Empty);
            if (!isEngineLinked)
            {
                // A code that fails to parse gives empty keys, which later lookups receive as they
                // are.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create<string, string>(string.Empty, string.Empty);
            }
            //1st: model
            string keyId1 = unitConfig.GetKey("model"), keyId2 = string.Empty;
            return Tuple.Create(keyId1, keyId2);
        }


        #endregion

        #region From GUI
        /// <summary>
        /// ctrls[0] must be the user water inlet box and ctrls[1] the outlet box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            UpdateHeatUsrTwout(ctrls[0], ctrls[1]);
        }
        #endregion

        /// <summary>
        /// parameters[1] is used as the water thermal step, so at least two values are needed on
        /// this path.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            // With a linked engine whose code differs, the base lookup runs and the parameters are
            // not forwarded.
            if (unitConfig.CommercialCode == commercialCode)
                                return loadEnvelopes(mode, parameters[1]);
            return base.GetEnvelopes(commercialCode, mode);
        }

        public override bool IsTooLong(int maxLength)
        {
            // B is taken as millimetres and maxLength as metres or feet: 3 metric gives a limit of
            // 3000, 3 imperial gives 914.4 (304.8 mm per foot); B equal to 0 counts as not too
            // long.
            if (DS.GeneralData.Dimensions.B != 0)
                return MySession.Current.AppSystem.IsMetricLength() ? DS.GeneralData.Dimensions.B > maxLength * 1000 : DS.GeneralData.Dimensions.B > maxLength * 304.8;
            return false;
        }
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null before any unit data is loaded.
            if (DS == null || unitConfig == null) return null;
            // Only heating results are filled; the cooling slots get NaN, the two other data slots
            // get null and zeros.
            return Generic.GetTechnicalDocument(language, unitConfig, "model",
                                                false, 0, double.NaN,
                                                double.NaN, double.NaN,
                                                double.NaN,
                                                DS.Results.Heating.Capacity,
                                                DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                                                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                                                DS.GeneralData.OuterExchanger.Connections(),
                                                DS.GeneralData.InnerExchanger.Connections(),
                                                null, 0, 0, 0, 0, 0.0,
                                                null, 0, 0, 0, 0, 0.0,
                                                mSystem_converter);
        }

        #region CUSTOM
        /// <summary>
        /// Keeps the user outlet inside its range and moves the inlet with it, so the water Dt
        /// survives a reset.
        /// </summary>
        private void UpdateHeatUsrTwout(control_item tbox_win, control_item tbox_wout)
        {
            double usr_out_min = HEATING_USR_WATER_OUT_MIN;
            double usr_out_max = HEATING_USR_WATER_OUT_MAX,
                    usr_out_set = HEATING_USR_WATER_OUT;
            double usr_out = Math.Round(tbox_wout.value, 5);

            // When checking, the max becomes the highest Y over the envelopes for the current Dt,
            // and the default outlet is lowered to match if needed.
            if (selType == eSelectionType.Checking)
            {
                // The envelopes are requested with eCalcWhere.Cooling as their use, and the step
                // is the outlet minus the inlet.
                usr_out_max = loadEnvelopes(eCalcWhere.Cooling, Math.Round(tbox_wout.value - tbox_win.value, 5)).Max(envelope => envelope.MaxY());
                if (usr_out_set > usr_out_max) usr_out_set = usr_out_max;
            }

            // Example: inlet 40 and outlet 90 with max 80 give delta 50, so the outlet becomes 78
            // and the inlet 28.
            if (usr_out < usr_out_min | usr_out > usr_out_max)
            {
                double delta = Math.Round(tbox_wout.value - tbox_win.value, 2);
                tbox_wout.value = usr_out_set;
                tbox_win.value = usr_out_set - delta;
            }
            tbox_wout.minimum_value = usr_out_min;
            tbox_wout.maximum_value = usr_out_max;
            // The inlet may not exceed the outlet max less the minimum Dt, e.g. 80 - 3 = 77.
            tbox_win.maximum_value = usr_out_max - HEATING_USR_WATER_DT_MIN;
        }
        #endregion

        #region SELECTION

        /// <summary>
        /// Fills UnitInfo from the Setup limits and the DS exchanger data, runs WaterToWater on DS,
        /// checks the envelope, and then computes part-load rows when allowed.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater newUnit;
            var opInfo = new WaterToWater.UnitInfo();
            // Single-speed pump count handed to the part-load calculation.
            var pumpVFDCount = 1;//if not VFD, single speed pump

            opInfo.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            opInfo.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            opInfo.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            opInfo.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            opInfo.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            opInfo.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            opInfo.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            opInfo.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            opInfo.inner_exchanger.DT = HEATING_USR_WATER_DT;
            opInfo.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            opInfo.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            opInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            opInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            opInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            //READ ONLY
            opInfo.Capacity = DS.GeneralData.Heating.Capacity;
            opInfo.Power = DS.GeneralData.Heating.Power;
            opInfo.Current = DS.GeneralData.Heating.Current;
            // Both polynomial loads depend on the outer exchanger temperatures already in
            // DS.Results.
            opInfo.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            opInfo.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            // When the water flow drives the calculation the thermal step is not known yet, so NaN
            // keeps every envelope; otherwise the envelope list is trimmed for the given step.
            opInfo.envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlow ? Double.NaN : DS.Results.Heating.InnerExchanger.ThermalStep);

            //CALCOLO
            newUnit = new WaterToWater(null, null, opInfo, null, null, nominalVolt, unitVolt, DS.CalculationRule) { SkipStatusOnErrors = SkipStatusOnErrors};
            newUnit.Run(DS);
            DS.Messages.AddRange(newUnit.Messages);

            //CONTROLLO INVILUPPO REALE
            if (DS.Results.Heating.InnerExchanger.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlow)
            {
                DS.Results.Heating.Envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.ThermalStep);
                if (CheckEnvelope((float)DS.Results.Heating.OuterExchanger.OutletTemperature, (float)DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.Envelopes) == -1)
                {
                    DS.Messages.Add(new CalculationMessage
                    {
                        where = eCalcWhere.Heating,
                        message = eCalcMessages.OutOfLimits,
                        AdditionalInfo = new string[] { "WaterCircuit_systemSide" }//SET ERROR WHERE
                    });
                }
            }
            //PART-LOAD, if flag enabled and unit status not errored
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.NoPartLoad) return;

            var polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            // The energy analysis runs only when the heating status is good and part-load data
            // exists for size and model.
            if (DS.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, partLoad.OperatingMode.Heating))
            {
                newUnit.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, polyKeys.Item1, polyKeys.Item2,
                                                            HEATING_GEO_WATER_DT,
                                                            HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, 1d, false);
            }

            //noVFD --> one element/single state
            if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
            {
                DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;

                DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;

                // The pump lists pass through DeepCopy, and heatingLowCond reports a low condenser
                // temperature during the part-load run.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, DS.Results.Heating.PartLoadData, DS.GeneralData.Heating.Capacity, DS.GeneralData.Heating.Power, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN, out bool heatingLowCond, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, pumpVFDCount, DS.Results.Heating.OuterPumps.DeepCopy(), DS.Results.Heating.InnerPumps.DeepCopy(), false, partLoad.OperatingMode.Heating, DS.CalculationRule);

                //100% full load.. copy nonimal values, EER
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }
                if (heatingLowCond) DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.PartLoadLowTemperature_Condenser });

                //invert values in/out...
                DS.Results.Heating.PartLoadData = DS.Results.Heating.PartLoadData.SwapExchangers();
            }
        }
        /// <summary>
        /// Loads coefficients for the unit size and model key at a setpoint derived from the outer
        /// water temperatures.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double setpoint;
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            switch (unitType)
            {
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    setpoint = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                                           HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                // Any other type gets a NaN setpoint.
                default:
                    setpoint = Double.NaN;
                    break;
            }
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, setpoint, 0);
        }
        /// <summary>
        /// Always loads heating envelopes; useAs only tells the loader the purpose, and NaN skips
        /// trimming.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere useAs, double water_step)
        {
            var envelope = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, eCalcWhere.Heating, useAs);
            if (!Double.IsNaN(water_step))
            {
                // A step under 8 keeps the envelope at index 0, e.g. 5 removes index 1; 8 or more,
                // e.g. 10, removes index 0 and keeps the next one.
                if (water_step < 8.0)
                    envelope.RemoveAt(1);
                else
                    envelope.RemoveAt(0);
            }
            return envelope;

        }
        #endregion
    }
}
