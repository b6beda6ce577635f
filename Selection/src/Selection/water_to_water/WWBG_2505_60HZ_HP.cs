/*
 * Sets up and rates a heating-only water-to-water unit for one commercial code. It loads the unit
 * data, runs the full-load heating calculation and, outside catalog mode, a part-load pass. One of
 * the two Init overloads must run first; each ends in Setup, which fills the inherited limit and
 * default fields that the other methods read. GetUnitData drives the work: it parses the code on
 * the ConfigEngine, loads the record into DS and caches the code in oldComCode so a repeat call
 * reuses the loaded data. It then calls calcWorkingModes, which builds the calculator inputs from
 * the Setup constants, loadPolyData and loadEnvelopes. When the engine is not linked, most public
 * methods write their commercial code into the shared engine, so the last call decides which code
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
    /// every calculation here reads and writes only the heating side of the data record.
    /// </summary>
    internal class WWBG_2505_60HZ_HP : _Base
    {
        /// <summary>
        /// Commercial code of the last successful load, which GetUnitData compares against to skip
        /// reparsing and reloading; it is reset to empty at the start of every reload attempt.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Operating and nominal voltages passed to the WaterToWater calculator; a fresh load sets
        /// both to 460, and they stay zero before that.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// In Checking mode, UpdateHeatUsrTwout narrows the outlet maximum to the loaded envelopes;
        /// any other mode keeps the fixed Setup range.
        /// </summary>
        private Generic.eSelectionType selType;

        /// <summary>
        /// Builds a private ConfigEngine, so isEngineLinked is false and later calls push their own
        /// commercial code into it.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // unit configurator
            unitCode = unit_code.Replace(".NA", "");
            selType = sel_type;
            // The engine gets the full unit code with its suffix, while unitCode, used for
            // polynomial and envelope lookups, has ".NA" removed.
            unitConfig = new ConfigEngine(unit_code);
            // Match binding is on only in Checking mode; the other Init overload reads this flag
            // back to rebuild selType.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            
            Setup();
        }

        /// <summary>
        /// Adopts an engine the caller owns; with isEngineLinked set, this class never rewrites its
        /// commercial code, so the caller must keep the code current.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            // unit configurator
            unitCode = engine.UnitCode.Replace(".NA", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.AutoSearch;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Creates the part-load calculator and fills the limits and defaults read by
        /// calcWorkingModes, UpdateHeatUsrTwout and the part-load call; both Init overloads end
        /// here, so each Init resets these values.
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
            // The user-side outlet default of 78 lies inside the 25 to 80 range;
            // UpdateHeatUsrTwout falls back to it when the entered outlet leaves that range.
            HEATING_USR_WATER_OUT = 78;

            // dt defaults & limits
            HEATING_GEO_WATER_DT_MIN = 3;
            HEATING_GEO_WATER_DT_MAX = 10;
            HEATING_GEO_WATER_DT = 5;
            // The minimum user-side difference of 3 also sets how far below the outlet maximum the
            // inlet control may go.
            HEATING_USR_WATER_DT_MIN = 3;
            HEATING_USR_WATER_DT_MAX = 20;
            HEATING_USR_WATER_DT = 8;

            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.HeatingOnly;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Loads the record for unitDS.CommercialCode into DS, optionally calculates, and hands DS
        /// back through unitDS. It returns false on a parse error, a failed load or messages found
        /// on a reused code; otherwise the result depends on whether DS.Messages has errors.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: the loaded data is reused, and only the
            // results are cleared and copied while the pumps are kept.
            if (oldComCode == unitDS.CommercialCode)
            {
                // Re-applies the code because PolynomialSearchKeys, GetEnvelopes or UpdateOptions
                // may have left a different code in an unlinked engine.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // With CalculateToo false nothing is copied, and the assignment after the
                    // branch hands the cached DS back to the caller.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                    // Any message on DS after the copy, of whatever kind, stops the call before
                    // calculating, and those messages are passed to the caller's record.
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
                // The code is stored only after loading, so a code that failed to parse or load is
                // loaded again on the next call.
                oldComCode = string.Empty;

                if (!isEngineLinked) unitConfig.CommercialCode = DS.CommercialCode;
                DS.UnitSize = unitConfig.GetKey("size");

                // Only a parsing error stops here; other configurator message types continue into
                // the load.
                if (unitConfig.Message.Item3 == Aldenex.Configurator.ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                // Clearing happens only after a successful parse, so a bad code returns with the
                // caller's record untouched and no code cached.
                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;
                // Both voltages are fixed at 460 here, so the calculator sees equal nominal and
                // operating voltage.
                nominalVolt = 460;
                unitVolt = 460;

                // A false result returns at once, before the drawing name and the cached code are
                // set.
                if (!DS.LoadValues(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, true))
                    return false;

                // The panel key plus "_SP" when the technical space is filled: for a panel key P
                // this gives WWB_P_SP.jpg, or WWB_P.jpg when the space is empty.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WWB_{0}{1}.jpg", unitConfig.GetKey("electrical_panel"), DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                oldComCode = unitDS.CommercialCode;
            }

            // Both branches meet here, so a requested calculation runs on either the freshly
            // loaded DS or the one refreshed by the copy.
            if (CalculateToo) calcWorkingModes();
            unitDS = DS;

            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model key and an empty second key. It returns two empty keys before Init, or
        /// when an unlinked engine fails to parse commercialCode. As a side effect, an unlinked
        /// engine keeps commercialCode as its current code.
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
        /// Expects ctrls[0] to be the user-side inlet control and ctrls[1] the outlet control; a
        /// list with fewer than two items throws.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            UpdateHeatUsrTwout(ctrls[0], ctrls[1]);
        }

        /// <summary>
        /// parameters[1] is taken as the thermal step, so callers must pass at least two values,
        /// and NaN there keeps every loaded envelope. A linked engine keeps its own code, so a
        /// different code falls through to the base implementation.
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
        /// Scales maxLength by 1000 on metric systems and by 304.8 otherwise before comparing it
        /// with dimension B, so maxLength 3 gives 3000 or 914.4. A B of zero counts as not too
        /// long.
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
        /// Returns null until GetUnitData has set DS; otherwise it builds the document from the
        /// heating results and exchanger data, with the remaining numeric arguments set to NaN or
        /// zero.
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
        /// Sets the outlet control's limits and pulls an out-of-range outlet back to the default,
        /// moving the inlet with it so the entered temperature difference is kept.
        /// </summary>
        private void UpdateHeatUsrTwout(ChillerSelector.Calculator.control_item tbox_win, ChillerSelector.Calculator.control_item tbox_wout)
        {
            double twout_min = HEATING_USR_WATER_OUT_MIN;
            double twout_max = HEATING_USR_WATER_OUT_MAX;
            double twout = HEATING_USR_WATER_OUT;

            double actual_twout = Math.Round(tbox_wout.value, 5);

            // In Checking mode the maximum becomes the highest top edge among the envelopes for
            // the current difference, and the default is lowered to match; Enumerable.Max throws
            // if no envelope remains.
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
                // Example: outlet 85 and inlet 75 against the range 25 to 80 give deltaT 10, so
                // the outlet becomes 78 and the inlet 68. The difference is rounded to two
                // decimals, while the range check uses five.
                double deltaT = Math.Round(tbox_wout.value - tbox_win.value, 2);

                tbox_wout.value = twout;
                tbox_win.value = twout - deltaT;
            }

            // update control properties
            tbox_wout.minimum_value = twout_min;
            // The inlet maximum sits HEATING_USR_WATER_DT_MIN below the outlet maximum, so outside
            // Checking mode it is 80 minus 3, or 77; the inlet gets no minimum here.
            tbox_wout.maximum_value = twout_max;

            // update control properties
            tbox_win.maximum_value = twout_max - HEATING_USR_WATER_DT_MIN;
        }

        /// <summary>
        /// Runs the full-load heating point on DS and then, outside CatalogFull mode, the part-load
        /// calculation; results and messages all land on DS.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater.UnitInfo unitParameters = new WaterToWater.UnitInfo();
            WaterToWater calc;
            double specialFactor_cool = 1.0;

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

            // The polynomials are loaded before the calculator runs, so they read whatever
            // outer-exchanger temperatures DS holds at this point.
            unitParameters.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);                  // Horizontal & Vertical Heat Pump
            unitParameters.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);                    // Horizontal & Vertical Heat Pump
            // When the inner side is calculated from water flow, its thermal step is not known
            // before the run, so NaN keeps every envelope; otherwise the given step selects one.
            unitParameters.envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.CalcMethod == Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.WaterFlow ? double.NaN : DS.Results.Heating.InnerExchanger.ThermalStep);

            //  *****************
            // *--** HEATING **--*
            //  *****************
            calc = new WaterToWater(null, null, unitParameters, null, null, nominalVolt, unitVolt, DS.CalculationRule);
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(DS);
            // The calculator's messages are appended, so messages already on DS remain.
            DS.Messages.AddRange(calc.Messages);

            // After the run has produced the flow-based step, the matching envelope is stored and
            // the point, outer outlet against inner outlet, is checked; a result of -1 adds an
            // out-of-limits message tagged with the system-side circuit.
            if (DS.Results.Heating.InnerExchanger.CalcMethod == Aldenex.ChillerSelector.Calculator.WaterExchangerResultsData.CalcWith.WaterFlow)
            {
                // update envelopes w/ approach step
                DS.Results.Heating.Envelopes = loadEnvelopes(eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.ThermalStep);
                // check inlet / outlet combination
                if (ChillerSelector.Calculator.CheckEnvelope((float)DS.Results.Heating.OuterExchanger.OutletTemperature, (float)DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.Envelopes) == -1)
                    DS.Messages.Add(new CalculationMessage { where = eCalcWhere.Heating, message = eCalcMessages.OutOfLimits, AdditionalInfo = new[] { "WaterCircuit_systemSide" } });
            }

            // CatalogFull stops after the full-load point and leaves the part-load rows
            // uncalculated.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.CatalogFull)
                return;

            var keys = PolynomialSearchKeys(ChillerSelector.partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            // Part load runs only when the record has at least one part-load row and the heating
            // result has a true status.
            if (DS.Results.Heating.PartLoadData.Count > 0 && DS.Results.Heating.Status)
            {
                // A first row with a zero outer or inner difference takes that exchanger's
                // full-load flow instead.
                if (DS.Results.Heating.PartLoadData[0].OuterWaterDt == 0)
                    DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                if (DS.Results.Heating.PartLoadData[0].InnerWaterDt == 0)
                    DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
                // invoke partial load calculation for unit heating
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, DS.Results.Heating.PartLoadData,
                    DS.GeneralData.Heating.Capacity, DS.GeneralData.Heating.Power, HEATING_GEO_WATER_DT,
                    HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN,
                    out var lowTemperature,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, specialFactor_cool,
                    DS.Results.Heating.OuterPumps.DeepCopy(), DS.Results.Heating.InnerPumps.DeepCopy(), false, ChillerSelector.partLoad.OperatingMode.Heating, DS.CalculationRule);

                // After Calculate, a first row at load 100 is overwritten with the full-load
                // capacity and power, and its EER field receives the heating COP.
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                // lowTemperature comes out of the part-load calculation and adds a single
                // condenser low-temperature message.
                if (lowTemperature)
                    DS.Messages.Add(new CalculationMessage { where = eCalcWhere.Heating, message = eCalcMessages.PartLoadLowTemperature_Condenser });
            }
        }

        /// <summary>
        /// Both supported types derive the same search outlet temperature from the outer
        /// exchanger's inlet, outlet, thermal step and the geo-side default difference; any other
        /// type searches with NaN.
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
        /// Loads the heating envelopes for the purpose given in useAs; a numeric water_step keeps
        /// one of the first two by removing the other.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere useAs, double water_step)
        {
            // no need to check -> only one set of limits, for '.HP' variants
            var res = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, eCalcWhere.Heating, useAs);
            // A step below 8 removes index 1, and 8 or more removes index 0, so a step of 5 drops
            // the second envelope and 10 drops the first; with fewer than two envelopes, RemoveAt
            // throws.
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
