/*
 * Runs selection for a heating-only water-to-water unit: Init binds a configuration engine, either
 * created here or supplied by the caller, and Setup fixes the temperature limits and unit info
 * used everywhere else. GetUnitData loads the unit record for a commercial code into the shared DS
 * field and caches it by that code, then calcWorkingModes runs the WaterToWater engine for
 * heating, checks the result against the operating envelopes and, outside Standard mode, adds
 * energy and part-load analysis. Init must run before any other member, since they all read
 * unitConfig, unitCode and DS. When the engine is not linked, GetUnitData, PolynomialSearchKeys,
 * UpdateOptions and GetEnvelopes each write their commercial code into unitConfig, so its state
 * follows the last code passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;

using zentaVio;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    /// <summary>
    /// Selection for the unit type: WWB_1801_HP
    /// </summary>
    class WWB_1801_HP : _Base
    {
        /// <summary>
        /// Commercial code of the data currently held in DS; empty means nothing valid is cached,
        /// so the next GetUnitData call reloads.
        /// </summary>
        private string oldComCode = string.Empty;
        //////
        private int unitVolt;       // power voltage
        /// <summary>
        /// Both voltages are set to 400 in GetUnitData and passed to the WaterToWater engine in
        /// calcWorkingModes.
        /// </summary>
        private int nominalVolt;    // nominal power voltage
        /// <summary>
        /// Checking makes UpdateHeatUsrTwout narrow the user outlet maximum to what the envelopes
        /// allow.
        /// </summary>
        private eSelectionType selType; // selection type

        // Constructor(s) //
        public WWB_1801_HP() : base() { }

        #region Public Routines

        /// <summary>
        /// Initialize program internal objects.
        /// </summary>
        /// <param name="unit_code">Unit code (ex: 014)</param>
        /// <param name="sel_type">Selection type. (Selection/Checking)</param>
        /// <param name="commercial_code">Unit commercial code (ex: WWB_1401)</param>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is stripped only for database lookups through unitCode; the
            // ConfigEngine below still receives the full unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new Aldenex.Configurator.ConfigEngine(unit_code);
            // BindToMatches is true only for Checking, and the engine-based Init reads this flag
            // back into selType, so both overloads map the two selection types the same way.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            // Not linked means this class owns the engine and sets its commercial code itself
            // before each lookup.
            isEngineLinked = false;

            Setup();
        }
        /// <summary>
        /// Initialize program internal objects.
        /// </summary>
        /// <param name="engine">Filled instance of ConfigEngine</param>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // Selection type is taken from the engine's BindToMatches flag, the reverse of the
            // mapping in the other overload.
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;

            unitConfig = engine;
            // A linked engine already carries its commercial code, so the methods here never
            // overwrite it.
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Initialize the fixed variables used by the selection
        /// </summary>
        private void Setup()
        {
            // A fresh part-load calculator per Init; it is used only at the end of
            // calcWorkingModes.
            part_load = new Aldenex.ChillerSelector.partLoad();
            //
            // Heating
            HEATING_GEO_WATER_IN_MAX = 45.0;
            // Outer (geo) side: outlet range 5 to 40 with default 40 and step 3 to 10 with default
            // 5; user side: outlet 55 to 80 with default 78 and step 3 to 20 with default 8. These
            // feed the engine inputs in calcWorkingModes and the control bounds in
            // UpdateHeatUsrTwout.
            HEATING_GEO_WATER_OUT_MIN = 5.0;
            HEATING_GEO_WATER_OUT_MAX = 40.0;
            HEATING_GEO_WATER_OUT = 40.0;
            HEATING_USR_WATER_OUT_MIN = 55.0;
            HEATING_USR_WATER_OUT_MAX = 80.0;
            HEATING_USR_WATER_OUT = 78.0;
            HEATING_GEO_WATER_DT_MIN = 3.0;
            HEATING_GEO_WATER_DT_MAX = 10.0;
            HEATING_GEO_WATER_DT = 5.0;
            HEATING_USR_WATER_DT_MIN = 3.0;
            HEATING_USR_WATER_DT_MAX = 20.0;
            HEATING_USR_WATER_DT = 8.0;
            //
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            // The unit only heats, so only the Heating results are calculated and documented
            // below.
            UnitInfo.Type = UnitInfos.Types.HeatingOnly;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Gets the unit informations from database.
        /// </summary>
        /// <param name="unitDS">Information reference to be filled.</param>
        /// <param name="CalculateToo">Set <b><u>true</u></b> to calculate <u>also</u> the working modes, <b><u>false</u></b> to don't.</param>
        /// <returns>Returns <b><u>true</u></b> if no error occurred, otherwise <b><u>false</u></b>.</returns>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Data is reloaded when the commercial code is not the one last loaded (a code that
            // failed to parse or load is not kept); a repeated call with that code reuses the
            // cached DS and only recalculates when CalculateToo is set.
            if (oldComCode != unitDS.CommercialCode)
            {
                // From here on DS is the working record; oldComCode is cleared first so that any
                // early return leaves nothing cached.
                DS = unitDS;
                oldComCode = string.Empty;

                if (!isEngineLinked) unitConfig.CommercialCode = DS.CommercialCode;

                // Size is read right after the code is set; the parse check below decides whether
                // the load continues.
                DS.UnitSize = unitConfig.GetKey("size");

                // A code that cannot be parsed stops the load before DS (the caller's record) is
                // cleared; oldComCode stays empty, so the next call with this code parses again.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return false;

                // Old results are cleared only after the code has parsed, so a bad code leaves the
                // previous contents in place.
                DS.ClearData();

                //
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                //
                unitVolt = 400;
                // Both voltages are fixed at 400 for this unit, so the engine sees no voltage
                // difference.
                nominalVolt = 400;

                // Only the power-supply key is passed to the load; if it fails the method returns
                // false and oldComCode stays empty.
                if (!DS.LoadValues(string.Empty, string.Empty, string.Empty, string.Empty,
                                   string.Empty, string.Empty, unitConfig.GetKey("power_supply"), string.Empty, 
                                   string.Empty, string.Empty, true)) return false;

                // Drawing name is built from the electrical_panel key plus "_SP" when the
                // technical space is not empty, e.g. a key "A" with a technical space gives
                // "WWB_A_SP.jpg".
                DS.GeneralData.Dimensions.DrawingName = string.Format("WWB_{0}{1}.jpg", unitConfig.GetKey("electrical_panel"),
                                                                                        DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // The code is cached only after every loading step has succeeded.
                oldComCode = unitDS.CommercialCode;
            }
            else if (CalculateToo)
            {
                // Repeated code: the caller's record is refilled from the cached DS; if the cached
                // load produced messages they are handed back and no calculation is run.
                unitDS.ClearAndCopyDataButKeepingPumps(ref DS);

                if (DS.Messages.Count > 0)
                {
                    unitDS.Messages = DS.Messages;
                    return false;
                }
            }

            // Both paths calculate on DS, so results always come from the cached working record.
            if (CalculateToo) calcWorkingModes();

            unitDS = DS;
            // True unless the messages include errors, so warnings alone still count as success.
            return !DS.Messages.HasErrors();
        }
        //
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Guards calls made before Init.
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                // A code that fails to parse yields two empty keys, which the lookups below
                // receive as they are.
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            // Only the "model" key selects polynomials and part-load data; the second key is
            // always empty for this unit.
            string resKey1 = unitConfig.GetKey("model");
            string resKey2 = string.Empty;

            return Tuple.Create(resKey1, resKey2);
        }
        //
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // ctrls must hold at least two items: index 0 is the user water inlet box and index 1
            // the outlet box.
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;

            // To properly update usr outlet temperature
            UpdateHeatUsrTwout(ctrls[0], ctrls[1]);
        }
        //
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

            // parameters[1] is used as the water step, so at least two parameters are required;
            // when the engine's code differs from the one asked for, the base class answers
            // instead.
            return unitConfig.CommercialCode == commercialCode ? loadEnvelopes(mode, parameters[1]) : base.GetEnvelopes(commercialCode, mode);
        }
        //
        public override bool IsTooLong(int maxLength)
        {
            // B is taken as the unit length; zero means no dimension is known and the unit is
            // never reported as too long.
            int length = DS.GeneralData.Dimensions.B;

            if (length != 0)
            {
                // Length is in millimetres: metric maxLength is in metres (3 gives 3000, so 3200
                // is too long), otherwise in feet at 304.8 mm each (10 gives 3048).
                return MySession.Current.AppSystem.IsMetricLength() ? length > maxLength * 1000 : length > maxLength * 304.8;
            }

            return false;
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Null until data is loaded; cooling values are NaN and both "after" sections are
            // empty because only heating applies.
            if (DS == null || unitConfig == null) return null;
            //
            return GetTechnicalDocument(language, unitConfig, "model", false, 0,
                                        double.NaN, double.NaN, double.NaN, double.NaN,
                                        DS.Results.Heating.Capacity, 
                                        DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, 
                                        DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                                        DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                                        DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(), 
                                        null, 0, 0, 0.0, 0, 0.0,              // cool after
                                        null, 0, 0, 0.0, 0, 0.0,              // heat after
                                        mSystem_converter);
        }

        #endregion

        #region Private Routines

        /// <summary>
        /// Will update the water user out temperature according to the given envelopes
        /// </summary>        
        private void UpdateHeatUsrTwout(control_item tbox_win, control_item tbox_wout)
        {
            // x0 and xn bound the user outlet temperature and xd is the value used when the
            // current one falls outside that range.
            double x0 = HEATING_USR_WATER_OUT_MIN,
                   xn = HEATING_USR_WATER_OUT_MAX,
                   xd = HEATING_USR_WATER_OUT;

            double current_value = Math.Round(tbox_wout.value, 5);

            if (selType == eSelectionType.Checking)
            {
                // In Checking mode the maximum becomes the highest MaxY among the envelopes for
                // the current step (outlet minus inlet), and the default is lowered to it if
                // needed.
                xn = loadEnvelopes(eCalcWhere.Cooling, Math.Round(tbox_wout.value - tbox_win.value, 5)).Max(envelope => envelope.MaxY());

                if (xd > xn) xd = (double)xn;
            }

            // Out of range resets the outlet to the default and keeps the step: inlet 45 and
            // outlet 50 give step 5, 50 is below 55, so outlet becomes 78 and inlet 73.
            if (current_value < x0 | current_value > xn)
            {
                double step = Math.Round(tbox_wout.value - tbox_win.value, 2);

                tbox_wout.value = xd;
                tbox_win.value = xd - step;
            }

            // Bounds are written even when the value was in range, so the controls always reflect
            // the current limits.
            tbox_wout.minimum_value = x0;
            tbox_wout.maximum_value = xn;
            //
            tbox_win.maximum_value = xn - HEATING_USR_WATER_DT_MIN;
        }
        //
        private void calcWorkingModes()
        {
            // Only the heating UnitInfo is supplied to the engine; every other mode slot is passed
            // as null.
            Aldenex.ChillerSelector.WaterToWater engine;
            Aldenex.ChillerSelector.WaterToWater.UnitInfo info = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            //
            double pumps_unload_factor = 1.0;
            //
            // Heating mode
            //
            info.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            // Geo side is the outer exchanger and user side the inner one; the flow limits and K
            // coefficients come from the loaded unit data.
            info.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            info.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            info.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            info.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            info.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            info.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            //
            info.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            info.inner_exchanger.DT = HEATING_USR_WATER_DT;
            info.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            info.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            info.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            info.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            info.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            //
            info.Capacity = DS.GeneralData.Heating.Capacity;
            info.Power = DS.GeneralData.Heating.Power;
            info.Current = DS.GeneralData.Heating.Current;
            //
            info.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            info.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            // When the inner side is calculated from water flow the step is unknown before the
            // run, so NaN keeps all envelopes; otherwise only the one for the requested step is
            // kept.
            info.envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlow ? double.NaN : DS.Results.Heating.InnerExchanger.ThermalStep);

            //
            engine = new Aldenex.ChillerSelector.WaterToWater(null, null, info, null, null,
                                                             nominalVolt,
                                                             unitVolt,
                                                             DS.CalculationRule);
            //
            engine.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run fills DS.Results.Heating and reports problems through engine.Messages, which are
            // appended to DS right after.
            engine.Run(DS);
            //
            DS.Messages.AddRange(engine.Messages);
            //
            if (DS.Results.Heating.InnerExchanger.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlow)
            {
                // After a flow-based run the resulting step is known, so the matching envelope is
                // loaded and the operating point is checked here instead.
                DS.Results.Heating.Envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.ThermalStep);

                // The point checked is outer outlet against inner outlet temperature; -1 adds an
                // out-of-limits message for the system-side water circuit.
                int status = CheckEnvelope((float)DS.Results.Heating.OuterExchanger.OutletTemperature, (float)DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.Envelopes);

                if (status == -1)
                {
                    DS.Messages.Add(new CalculationMessage()
                    {
                        where = eCalcWhere.Heating,
                        message = eCalcMessages.OutOfLimits,
                        AdditionalInfo = new string[] { "WaterCircuit_systemSide" }
                    });
                }
            }

            // Anything other than Standard mode continues into energy and part-load analysis.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Standard) return; // we can stop here

            //////////////////////////////////////////////////////////////

            Tuple<string, string> keyResults = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            // Energy analysis runs only when heating succeeded and part-load data exists for this
            // unit, size and model key.
            if (DS.Results.Heating.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), keyResults.Item1, keyResults.Item2,
                                                                                         Aldenex.ChillerSelector.partLoad.OperatingMode.Heating))
            {
                engine.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, keyResults.Item1, keyResults.Item2,
                                                        HEATING_GEO_WATER_DT,
                                                        HEATING_USR_WATER_DT,
                                                        HEATING_GEO_WATER_OUT_MIN,
                                                        pumps_unload_factor,
                                                        false);
            }
            
            //////////////////////////////////////////////////////////////

            if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
            {
                // The first part-load row receives the design-point water data before
                // part_load.Calculate reads the list.
                DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;

                DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;

                bool lowTemp;        
                
                // lowTemp reports whether part-load conditions went below the low-temperature
                // limit on the condenser side.
                part_load.Calculate(unitCode, 
                                    unitConfig.GetKey("size"),
                                    keyResults.Item1,
                                    keyResults.Item2,
                                    DS.Results.Heating.PartLoadData, 
                                    DS.GeneralData.Heating.Capacity, 
                                    DS.GeneralData.Heating.Power,
                                    HEATING_GEO_WATER_DT, 
                                    HEATING_USR_WATER_DT, 
                                    HEATING_USR_WATER_OUT_MIN, 
                                    out lowTemp,
                                    DS.GeneralData.OuterExchanger.Kcoefficient,
                                    DS.GeneralData.InnerExchanger.Kcoefficient,
                                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                    pumps_unload_factor, 
                                    DS.Results.Heating.OuterPumps.DeepCopy(),
                                    DS.Results.Heating.InnerPumps.DeepCopy(),
                                    false,
                                    partLoad.OperatingMode.Heating,
                                    DS.CalculationRule);

                // A 100% row is overwritten with the full-load results; its EER field receives the
                // heating COP.
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                // Low temperature is a message only; the part-load results are still kept.
                if (lowTemp) DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.PartLoadLowTemperature_Condenser });

                // The list is replaced by the result of SwapExchangers as the last step, after all
                // rows were filled with the outer/inner assignment used above.
                DS.Results.Heating.PartLoadData = DS.Results.Heating.PartLoadData.SwapExchangers();
            }                                    
        }
        //
        private double[] loadPolyData(ePolyType unitType)
        {
            // Same model key as the part-load lookups, for the current commercial code.
            Tuple<string, string> keyResults = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            
            double tOut;
            
            switch (unitType)
            {
                case ePolyType.HeatingAbsorbed:
                case ePolyType.HeatingCapacity:
                    // For heating polynomials the outlet temperature is derived from the outer
                    // exchanger inlet, outlet and step; any other type passes NaN.
                    tOut = Aldenex.ChillerSelector.WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                                                              HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep,
                                                                                              Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                default:
                    tOut = double.NaN;
                    break;
            }
            
            // The polynomial is selected by unit code, size, model key and type, with tOut as its
            // temperature input.
            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keyResults.Item1, keyResults.Item2, unitType, 0, tOut);
        }
        //
        private List<Envelope> loadEnvelopes(eCalcWhere useAs, double water_step)
        {
            // Envelopes are always read from the Heating set; useAs only labels how they will be
            // used.
            List<Envelope> envelopes = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, eCalcWhere.Heating, useAs);
            // keep only the envelope matching the water step
            if (!double.IsNaN(water_step))
            {
                // Expects two envelopes: index 0 for steps below 8 and index 1 for 8 and above, so
                // a step of 5 drops index 1; NaN keeps both.
                if (water_step < 8.0) envelopes.RemoveAt(1);
                else envelopes.RemoveAt(0);
            }

            return envelopes;
        }
        #endregion
    }
}
