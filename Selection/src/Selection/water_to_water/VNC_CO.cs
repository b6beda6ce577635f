/*
 * Models one water-to-water unit for the selector. It sets the unit's water temperature limits,
 * loads catalogue data for a commercial code and runs the cooling and heating calculation.
 * GetUnitData is the main entry point: it parses the code through the ConfigEngine, fills the
 * inherited DS record, remembers the loaded code in oldComCode and then calls calcWorkingModes.
 * calcWorkingModes combines the limits from Setup, the exchanger data loaded into DS, the fixed
 * polynomial sets from loadPolyData and the single envelope from loadEnvelopes, and passes them to
 * WaterToWater. An Init overload must run first, because unitConfig and the limits are assigned
 * only there.
 */
using System;
using System.Collections.Generic;
using static zentaVio.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using System.Net.NetworkInformation;
using System.Collections.Concurrent;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using System.Data.SqlTypes;

namespace Selection.water_to_water
{
    /// <summary>
    /// Variant whose Setup marks the unit as not gas reversible, and whose calculation sets
    /// WaterToWater.IsWaterReversible to true.
    /// </summary>
    class VNC_CO : _Base
    {
        private eSelectionType selType;
        private string unitVersion;
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Commercial code whose catalogue data DS currently holds. It starts empty so the first
        /// GetUnitData call takes the loading branch, unless that call also passes an empty code.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Creates a private engine for the code. BindToMatches is on only for Checking selections.
        /// isEngineLinked is false, so later calls write each incoming commercial code into this
        /// engine.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = "VNC";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }
        /// <summary>
        /// Adopts an engine owned elsewhere and derives the selection type from its BindToMatches
        /// flag. isEngineLinked is true, so no method here overwrites the engine's commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "VNC";
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Linear);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }
        /// <summary>
        /// Fills the inherited limit fields. The heating sides mirror the cooling ones: heating geo
        /// limits reuse the cooling user ranges (-6 to 15, DT 3 to 10), and heating user limits
        /// reuse the cooling geo ranges (25 to 50, DT 5 to 15). Only the defaults are set
        /// separately.
        /// </summary>
        private void Setup()
        {
            //Acqua Fredda condensatore:
            // valori (in °C):
            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 50;
            COOLING_GEO_WATER_OUT = 35;            
            COOLING_GEO_WATER_DT_MIN = 5;
            COOLING_GEO_WATER_DT_MAX = 15;
            COOLING_GEO_WATER_DT = 5;
            //Acqua Fredda evaporatore:
            COOLING_USR_WATER_OUT_MIN = -6;
            COOLING_USR_WATER_OUT_MAX = 15;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;
            //Acqua satura condensatore:
            PVALVE_WATER_DT_MIN = 10;
            PVALVE_WATER_DT_MAX = 22;
            PVALVE_WATER_DT = 19;

            //Acqua Calda condensatore:
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            // These right-hand values must already be assigned, so the cooling block has to stay
            // above this one.
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3;
            //Acqua Calda evaporatore:
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5;
            // proprietà:
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
        }

        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: the cached DS is kept and only the working
            // modes are recalculated. In this branch any message at all, not just an error, makes
            // the method return false.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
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
                // From here DS is the caller's record, so the loading steps below write straight
                // into it.
                DS = unitDS;
                // Stored only after the loading checks, so a code that fails to parse or load is
                // loaded again on the next call.
                oldComCode = string.Empty;
                if (!isEngineLinked) unitConfig.CommercialCode = DS.CommercialCode;
                // The size key is read before the parse check because reading it is what exposes a
                // parsing error through unitConfig.Message.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;                //errore nel commerciale
                DS.CommercialCode = unitConfig.CommercialCode;
                // With the valve option set to V, the displayed commercial code is rewritten by
                // text replacement after the engine has normalised it.
                if (unitConfig.IsValue("valve", "V")) DS.CommercialCode = DS.CommercialCode.Replace("°V", "+ VP");
                // The model key, with its degree signs removed, is the version key used for the
                // data load and for the ESEER curve lookup.
                unitVersion = unitConfig.GetKey("model").Replace("°", "");
                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;
                // Both voltages are fixed at 230 for this unit. They select the pump list and are
                // passed to the WaterToWater calculation.
                unitVolt = 230;
                nominalVolt = 230;
                // A failed data load adds a non-clearable message and returns before oldComCode is
                // set, so the next call retries the load.
                if (!DS.LoadOldValues(unitCode, unitVersion, string.Empty, null, null))
                {
                    DS.Messages.Add(new CalculationMessage { message = Generic.eCalcMessages.DataLoading, Clearable = false });
                    return false;
                }
                DS.GeneralData.Dimensions.DrawingName = "VNC.jpg";
                DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(unitCode, null, null, null, string.Empty, unitVolt);
                // The heating pump list is a DeepCopy of the cooling list, so both modes start
                // from the same pumps.
                DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
                // A missing pump match only adds a message. Loading continues and the code is
                // still cached, so the error shows up through HasErrors at the end.
                if (!DS.Results.hasPumps())
                {
                    DS.Messages.Add(new CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
                }
                oldComCode = unitDS.CommercialCode;
            }
            if (CalculateToo) calcWorkingModes();
            //ESEER:
            if (DS.CalculationRule == CalculationRules.EN14511_2013)
            {
                // ESEER is read only under the EN14511_2013 rule, from position [1,2,1] of the
                // curve matching this size and version. Under other rules the value already in DS
                // is left unchanged.
                ISDIAGRAMS rDimValues;
                Generic.wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out rDimValues, "1", string.Empty);
                DS.GeneralData.Cooling.ESEER = rDimValues.Curv.C[1, 2, 1];
            }

            // The caller receives DS. The result is true unless the message list reports errors,
            // so warnings alone do not fail the call.
            unitDS = DS;
            return (!unitDS.Messages.HasErrors());
        }


        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Sets the range of the first control from the condenser outlet limits and the active DT
        /// set, then resets an out-of-range value. Standard: min 25-15=10, max 50-5=45. Valve
        /// option V: min 25-22=3, max 50-10=40.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            double dt_MIN = COOLING_GEO_WATER_DT_MIN;
            double dt_MAX = COOLING_GEO_WATER_DT_MAX;
            double dt_DEF = COOLING_GEO_WATER_DT;
            control_item ctrl = ctrls[0];

            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            if (unitConfig.IsValue("valve", "V"))
            {
                dt_MIN = PVALVE_WATER_DT_MIN;
                dt_MAX = PVALVE_WATER_DT_MAX;
                dt_DEF = PVALVE_WATER_DT;
            }

            ctrl.minimum_value = COOLING_GEO_WATER_OUT_MIN - dt_MAX;
            ctrl.maximum_value = COOLING_GEO_WATER_OUT_MAX - dt_MIN;
            // Rounding to five decimals stops floating-point noise at a bound from triggering a
            // reset. For example, a value of 46 with the standard set exceeds 45 and becomes the
            // default 5.
            double tempActValue = Math.Round(ctrl.value, 5);
            if ((tempActValue < ctrl.minimum_value) || (tempActValue > ctrl.maximum_value))
            {
                ctrl.value = dt_DEF;
            }
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            // If the engine is linked and holds a different code, or the code was rejected, the
            // base class envelopes are returned instead of this unit's own.
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);
            else return base.GetEnvelopes(commercialCode, mode);
        }


        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> res = new List<Tuple<string, string>>();
            // Both keys must be among the searched keys; if either is missing, an empty list is
            // returned.
            if (!searchedKeys.Contains("water_coolingonly")) return res; //non è un chiller  --> skip
            if (!searchedKeys.Contains("version-standard")) return res; //non è standard --> skip
            List<string> defSettings = unitConfig.GetChosenOptions();  //gets the default options from engine
            foreach (string item in unitConfig.ReadSizeList())
            {
                //Item1: code, Item2: name
                defSettings[0] = item;
                // The first default option is replaced by each size in turn, and the name is
                // UnitName followed by all options joined without separators. Each entry uses the
                // same UnitCode.
                res.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", defSettings.ToArray())));
            }
            return res;
        }
        public override bool IsTooLong(int maxLength)
        {
            // The dimension C is compared with maxLength scaled to millimetres. For example,
            // maxLength 3 gives 3000 in metric, or 3 × 304.8 = 914.4 in imperial. A zero dimension
            // never counts as too long.
            int dim = DS.GeneralData.Dimensions.C;
            if ((dim != 0))
            {
                if (MySession.Current.AppSystem.IsMetricLength())
                {

                    return dim > maxLength * 1000;
                }
                else
                {

                    return dim > maxLength * 304.8;
                }
            }
            else
            {

                return false;
            }
        }

        private void calcWorkingModes()
        {
            WaterToWater waterCalcs;
            //cooling only:
            WaterToWater.UnitInfo chilUnit = new WaterToWater.UnitInfo();
            // Both exchangers take their defaults and DT ranges from Setup, and their K
            // coefficient and flow limits from the data loaded into DS.
            chilUnit.outer_exchanger.WaterOut_temperature = this.COOLING_GEO_WATER_OUT;
            // The valve option switches the condenser DT to the PVALVE set (default 19, range 10
            // to 22); otherwise it is 5 with a range of 5 to 15.
            if (unitConfig.IsValue("valve", "V"))
            {
                chilUnit.outer_exchanger.DT = PVALVE_WATER_DT;
                chilUnit.outer_exchanger.DT_min = PVALVE_WATER_DT_MIN;
                chilUnit.outer_exchanger.DT_max = PVALVE_WATER_DT_MAX;
            }
            else
            {
                chilUnit.outer_exchanger.DT = COOLING_GEO_WATER_DT;
                chilUnit.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
                chilUnit.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            }
            chilUnit.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            chilUnit.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            chilUnit.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            chilUnit.inner_exchanger.WaterOut_temperature = this.COOLING_USR_WATER_OUT;
            chilUnit.inner_exchanger.DT = this.COOLING_USR_WATER_DT;
            chilUnit.inner_exchanger.DT_min = this.COOLING_USR_WATER_DT_MIN;
            chilUnit.inner_exchanger.DT_max = this.COOLING_USR_WATER_DT_MAX;
            chilUnit.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            chilUnit.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            chilUnit.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            chilUnit.Capacity = DS.GeneralData.Cooling.Capacity;
            chilUnit.Power = DS.GeneralData.Cooling.Power;
            chilUnit.Current = DS.GeneralData.Cooling.Current;
            chilUnit.hasReversedPolinomial = false;
            // These are the fixed polynomial sets from loadPolyData; they do not depend on the
            // unit size, unlike the capacity, power and current above.
            chilUnit.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            chilUnit.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            chilUnit.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            //heating only
            WaterToWater.UnitInfo heatUnit = new WaterToWater.UnitInfo();
            // The heating unit is configured only when DS marks heating to do. Otherwise the
            // calculation receives an empty UnitInfo.
            if (DS.Results.Heating.ToDo)
            {
                // Heating starts as a DeepCopy of the cooling setup, with the same exchanger
                // settings and the cooling polynomial sets. Only the envelope is requested for
                // Heating.
                heatUnit = chilUnit.DeepCopy();
                heatUnit.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
                heatUnit.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
                heatUnit.envelopes = loadEnvelopes(eCalcWhere.Heating);
            }
            
            //calc:
            waterCalcs = new WaterToWater(chilUnit, null, heatUnit, null, null, this.nominalVolt, this.unitVolt, DS.CalculationRule);
            waterCalcs.IsWaterReversible = true;
            waterCalcs.SkipStatusOnErrors = SkipStatusOnErrors;
            waterCalcs.Run(DS);
            // Calculation messages are appended to DS, so GetUnitData's final HasErrors check also
            // covers them.
            DS.Messages.AddRange(waterCalcs.Messages);
        }
        #region "Regressioni"
        private double[] loadPolyData(ePolyType unitType)
        {
            // Holds ten coefficients. Any type not handled in the switch leaves all ten at zero.
            double[] rVal = new double[10];
            //questi sono i Kw * 1000 -->> x avere i Watt/4
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    rVal[0] = 1091.28188614796;
                    rVal[1] = 40.3676758127902;
                    rVal[2] = -14.1162983063306;
                    rVal[3] = 0.47517472753341;
                    rVal[4] = -0.0546020793415468;
                    rVal[5] = 0.203911521748951;
                    rVal[6] = 0.00154321129592198;
                    rVal[7] = -0.00275510148242041;
                    rVal[8] = -0.00272448943830033;
                    rVal[9] = -0.00262962928398652;
                    break;
                case ePolyType.CoolingAbsorbed:
                    rVal[0] = 432.578953541456;
                    rVal[1] = -1.3057809945482;
                    rVal[2] = 9.73663681740018;
                    rVal[3] = -0.118598854281652;
                    rVal[4] = 0.115632637826802;
                    rVal[5] = 0.127324246073808;
                    rVal[6] = -0.0079089500447815;
                    rVal[7] = 0.00502551042430594;
                    rVal[8] = -0.00393877536862407;
                    rVal[9] = 0.00202469149477479;
                    break;
            }
            // Every coefficient is divided by 1000. For example, 1091.28188614796 becomes
            // 1.09128188614796.
            for (int i = 0; i <= 9; i++)
            {
                rVal[i] = rVal[i] / 1000;
            }
            return rVal;
        }
        #endregion

        /// <summary>
        /// Builds one standard envelope with five points. The first coordinate spans -6 to 15,
        /// matching COOLING_USR_WATER_OUT_MIN/MAX, and the second spans 25 to 50, matching
        /// COOLING_GEO_WATER_OUT_MIN/MAX. The edge from (-6,45) to (-2,50) cuts off one corner.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere useAs)
        {
            List<Envelope> res = new List<Envelope>();
            Envelope pend = new Envelope();
            //0
            pend.Add(-6, 25);
            //1
            pend.Add(-6, 45);
            //2
            pend.Add(-2, 50);
            //3
            pend.Add(15, 50);
            //4
            pend.Add(15, 25);
            pend.Type = Envelope.EnvelopeType.Standard;
            // The mode only tags the envelope when it is added; the shape is the same for every
            // mode.
            res.Add(pend, useAs);
            return res;
        }
    }
}
