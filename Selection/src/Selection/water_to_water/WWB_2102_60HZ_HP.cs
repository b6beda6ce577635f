/*
 * Sets up and rates a heating-only water-to-water unit: either Init overload configures the
 * ConfigEngine and calls Setup to fix the water limits and defaults. GetUnitData then parses the
 * commercial code, loads the record into DS with the configurator's power-supply key, and caches
 * the code in oldComCode. calcWorkingModes assembles the calculator inputs from the Setup
 * constants, loadPolyData and loadEnvelopes and runs the full-load heating point. Outside catalog
 * mode it also runs a part-load pass through Calculate4AHRI. In an unlinked engine, most public
 * methods write their commercial code into the shared engine, so the last call sets the code that
 * GetKey reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PageDocument;
using Aldenex.Utilities;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using ChillerSelector = Aldenex.ChillerSelector;
using zentaVio;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    /// <summary>
    /// Setup makes the class report a water-condensed, heating-only, non-gas-reversible unit, and
    /// only the heating side of the data record is calculated.
    /// </summary>
    internal class WWB_2102_60HZ_HP : _Base
    {
        /// <summary>
        /// Code of the last successful load, used by GetUnitData to decide between reusing DS and
        /// reloading; it is cleared at the start of each reload.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Voltages handed to the WaterToWater calculator; both are set to 460 on every fresh load.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Only Checking mode lets UpdateHeatUsrTwout cut the outlet maximum down to the envelope
        /// limits.
        /// </summary>
        private Generic.eSelectionType selType;

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // unit configurator
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            // The engine keeps the suffixed unit code; unitCode, used for lookups, has ".NA"
            // removed.
            unitConfig = new ConfigEngine(unit_code);
            // The engine-taking Init overload reads this flag back to restore selType, so Checking
            // mode and match binding stay paired.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// With a caller-owned engine, isEngineLinked stops every method here from changing its
        /// commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            // unit configurator
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.AutoSearch;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Creates the part-load calculator and sets the inherited limits and defaults; since both
        /// Init overloads call it, each Init resets them.
        /// </summary>
        private void Setup()
        {
            // used in partload class
            part_load = new ChillerSelector.partLoad();

            // tharm limits
            HEATING_GEO_WATER_IN_MAX = 45;

            // tout defaults & limits
            HEATING_GEO_WATER_OUT_MIN = 5;
            HEATING_GEO_WATER_OUT_MAX = 40;
            HEATING_GEO_WATER_OUT = 40;
            HEATING_USR_WATER_OUT_MIN = 25;          // from Architect
            HEATING_USR_WATER_OUT_MAX = 80;        // from Architect
            // The default of 78 is the value UpdateHeatUsrTwout restores when the outlet leaves
            // the 25 to 80 range.
            HEATING_USR_WATER_OUT = 78;

            // dt defaults & limits
            HEATING_GEO_WATER_DT_MIN = 3;
            HEATING_GEO_WATER_DT_MAX = 10;
            HEATING_GEO_WATER_DT = 5;
            // This minimum difference also separates the inlet maximum from the outlet maximum.
            HEATING_USR_WATER_DT_MIN = 3;
            HEATING_USR_WATER_DT_MAX = 20;
            HEATING_USR_WATER_DT = 8;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.HeatingOnly;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Loads or reuses the record for unitDS.CommercialCode, optionally calculates, and returns
        /// DS through unitDS; it returns false on a parse error, a failed load or messages found on
        /// a reused code.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // An unlinked engine may hold another code left by PolynomialSearchKeys,
                // GetEnvelopes or UpdateOptions, so the cached code is set again.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Skipped when CalculateToo is false; the caller then simply receives the
                    // cached DS.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Any message after the copy stops the call before calculating and is handed
                    // to the caller's record.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // this step is mandatory to gain access to functions from the parent class
                DS = unitDS;
                // The code is stored only after loading, so a failed parse or load is retried on
                // the next call.
                oldComCode = string.Empty;

                if (!isEngineLinked) unitConfig.CommercialCode = DS.CommercialCode;
                DS.UnitSize = unitConfig.GetKey("size");

                // Only a parsing error stops the load; other message types from the configurator
                // continue.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                // Clearing follows the parse check, so a bad code returns before any loaded data
                // is cleared.
                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;
                // Operating and nominal voltage are equal at 460.
                unitVolt = 460;
                nominalVolt = 460;

                // The power-supply key fills the first and seventh option slots, and the other
                // eight are empty; a false result returns before the drawing name and cached code
                // are set.
                if (!DS.LoadValues(unitConfig.GetKey("power_supply"), string.Empty, string.Empty, string.Empty,
                                string.Empty, string.Empty, unitConfig.GetKey("power_supply"), string.Empty,
                                string.Empty, string.Empty, true))       // Foreign unit options must be "linked" if Nominal and Operational Voltage are different
                    return false;

                // With panel key P, a filled technical space gives WWB_P_SP.jpg and an empty one
                // gives WWB_P.jpg.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WWB_{0}{1}.jpg", unitConfig.GetKey("electrical_panel"), DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                oldComCode = unitDS.CommercialCode;
            }

            // The calculation, when requested, works on DS whichever branch prepared it.
            if (CalculateToo) calcWorkingModes();
            unitDS = DS;

            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model key plus an empty second key, or two empty keys before Init or on a
        /// parse error in an unlinked engine; an unlinked engine keeps commercialCode afterwards.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return new Tuple<string, string>(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return new Tuple<string, string>(string.Empty, string.Empty);
            }

            string UnitModel = unitConfig.GetKey("model");           // e.g. WWA 1222
            string SpecialString = string.Empty;

            return new Tuple<string, string>(UnitModel, SpecialString);
        }

        /// <summary>
        /// ctrls[0] is taken as the inlet control and ctrls[1] as the outlet control, so at least
        /// two items are required.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            UpdateHeatUsrTwout(ctrls[0], ctrls[1]);
        }

        /// <summary>
        /// Needs at least two parameters, because parameters[1] is the thermal step; in a linked
        /// engine a code other than the engine's goes to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            // update configurator engine
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;

            // if no engine is bound to, code provided might be different from the one currently updated -> return nothing
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode, parameters[1]);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// maxLength becomes 1000 times larger on metric systems and 304.8 times larger otherwise,
        /// so 2 gives 2000 or 609.6 against B; a B of zero never counts as too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int b = DS.GeneralData.Dimensions.B;
            if (b != 0)
            {
                if (MySession.Current.AppSystem.IsMetricLength())
                    return b > maxLength * 1000;
                else
                    return b > maxLength * 304.8;
            }
            else
                return false;
        }

        /// <summary>
        /// Null until DS is set; the document uses the heating results, circuit counts and
        /// exchanger connections, with the other numeric arguments at NaN or zero.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
                return null;

            else
                return Generic.GetTechnicalDocument(language, unitConfig, "model", false, 0, double.NaN, double.NaN, double.NaN, double.NaN,
                    DS.Results.Heating.Capacity,
                    DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                    DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                    DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                    DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(), null, 0, 0, 0, 0, 0, null, 0, 0, 0, 0, 0, mSystem_converter);
        }

        /// <summary>
        /// Keeps the outlet control within its limits and sets those limits on the controls; the
        /// inlet follows the outlet to preserve the difference.
        /// </summary>
        private void UpdateHeatUsrTwout(ChillerSelector.Calculator.control_item tbox_win, ChillerSelector.Calculator.control_item tbox_wout)
        {
            double twout_min = HEATING_USR_WATER_OUT_MIN;
            double twout_max = HEATING_USR_WATER_OUT_MAX;
            double twout = HEATING_USR_WATER_OUT;

            double actual_twout = Math.Round(tbox_wout.value, 5);

            // Checking mode lowers the maximum to the highest envelope top for the current
            // difference; an empty envelope list makes Enumerable.Max throw.
            if (selType == Generic.eSelectionType.Checking)
            {
                // update limits
                twout_max = loadEnvelopes(Generic.eCalcWhere.Cooling, Math.Round(tbox_wout.value - tbox_win.value, 5)).Max(envelope => envelope.MaxY());

                // update control default
                if (twout > twout_max) twout = twout_max;
            }

            // update (if needed) control value
            if (actual_twout < twout_min | actual_twout > twout_max)
            {
                // Example: outlet 20 and inlet 15 fall below 25, so deltaT is 5, the outlet
                // becomes 78 and the inlet 73.
                double deltaT = Math.Round(tbox_wout.value - tbox_win.value, 2);

                tbox_wout.value = twout;
                tbox_win.value = twout - deltaT;
            }

            // update control properties
            tbox_wout.minimum_value = twout_min;
            // Outside Checking mode the inlet maximum is 80 minus 3, so 77.
            tbox_wout.maximum_value = twout_max;

            // update control properties
            tbox_win.maximum_value = twout_max - HEATING_USR_WATER_DT_MIN;
        }

        /// <summary>
        /// Runs the full-load heating point into DS and, unless the mode is CatalogFull, the
        /// part-load pass.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater.UnitInfo unitParameters = new WaterToWater.UnitInfo();
            WaterToWater calc;

            // common data
            unitParameters.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            unitParameters.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            unitParameters.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            unitParameters.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            unitParameters.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            unitParameters.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            unitParameters.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            unitParameters.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            unitParameters.inner_exchanger.DT = HEATING_USR_WATER_DT;
            unitParameters.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            unitParameters.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            unitParameters.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            unitParameters.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            unitParameters.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            unitParameters.Capacity = DS.GeneralData.Heating.Capacity;
            unitParameters.Power = DS.GeneralData.Heating.Power;
            unitParameters.Current = DS.GeneralData.Heating.Current;

            // Loaded before the run, so the polynomial search uses the outer-exchanger
            // temperatures DS holds beforehand.
            unitParameters.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);                  // Horizontal & Vertical Heat Pump
            unitParameters.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);                    // Horizontal & Vertical Heat Pump
            // In flow-based mode the thermal step is unknown before the run, so NaN keeps all
            // envelopes.
            unitParameters.envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.CalcMethod == Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.WaterFlow ? double.NaN : DS.Results.Heating.InnerExchanger.ThermalStep);

            //  *****************
            // *--** HEATING **--*
            //  *****************
            calc = new WaterToWater(null, null, unitParameters, null, null, nominalVolt, unitVolt, DS.CalculationRule);
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(DS);
            // Appended, so earlier messages on DS are kept.
            DS.Messages.AddRange(calc.Messages);

            // With the step now known from the run, the matching envelope is stored and the outer
            // and inner outlet pair is checked; a result of -1 adds an out-of-limits message.
            if (DS.Results.Heating.InnerExchanger.CalcMethod == Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.WaterFlow)
            {
                // update envelopes w/ approach step
                DS.Results.Heating.Envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.ThermalStep);
                // check inlet / outlet combination
                if (ChillerSelector.Calculator.CheckEnvelope((float)DS.Results.Heating.OuterExchanger.OutletTemperature, (float)DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.Envelopes) == -1)
                    DS.Messages.Add(new CalculationMessage { where = eCalcWhere.Heating, message = eCalcMessages.OutOfLimits });
            }

            // CatalogFull ends after the full-load point.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.CatalogFull)
                return;

            // invoke partial load calculation for unit heating
            var keys = PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            // Part load runs whenever at least one row exists, whatever the heating status.
            if (DS.Results.Heating.PartLoadData.Count > 0)
            {
                // The first row is seeded with nominal capacity and power from the loaded data,
                // not the calculated results, before Calculate4AHRI runs.
                DS.Results.Heating.PartLoadData[0].Capacity = DS.GeneralData.Heating.Capacity;
                DS.Results.Heating.PartLoadData[0].Power = DS.GeneralData.Heating.Power;
                // The reversibility flag comes from the calculator that has just run.
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.Results.Heating.PartLoadData,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    DS.Results.Heating.OuterPumps.DeepCopy(), DS.Results.Heating.InnerPumps.DeepCopy(), calc.IsWaterReversible, ChillerSelector.partLoad.OperatingMode.Heating);
            }
        }

        /// <summary>
        /// Both supported types compute the same search outlet temperature from the outer
        /// exchanger's inlet, outlet, thermal step and the geo-side default difference; other types
        /// use NaN.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double twout_polySearch;

            var keys = PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Heating, unitConfig.CommercialCode);           // 2021/02/11
            switch (unitType)
            {
                case ePolyType.HeatingCapacity:
                    twout_polySearch = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                case ePolyType.HeatingAbsorbed:
                    twout_polySearch = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                default:
                    twout_polySearch = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, twout_polySearch);
        }

        /// <summary>
        /// Loads the heating envelopes for useAs and, for a numeric step, keeps one of the first
        /// two.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere useAs, double water_step)
        {
            // no need to check -> only one set of limits, for '.HP' variants
            var res = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, eCalcWhere.Heating, useAs);
            // For example, step 7.9 removes index 1 and step 8 removes index 0; fewer than two
            // envelopes make RemoveAt throw.
            if (!double.IsNaN(water_step))
            {
                // select envelope w/ thermal step > 7.9 K
                if (water_step < 8)
                    res.RemoveAt(1);
                else
                    res.RemoveAt(0);
            }
            return res;
        }
    }
}
