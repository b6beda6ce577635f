/*
 * Selects and calculates one water-to-water unit family that does both cooling and heating, by
 * overriding the selector base-class hooks. Either Init overload stores the configuration engine
 * and then calls Setup for the temperature limits. GetUnitData reloads unit data from the engine
 * only when the commercial code differs from the last one loaded; otherwise it refreshes the
 * caller's structure from the cached DS. calcWorkingModes then feeds the exchanger limits,
 * polynomials and envelopes into WaterToWater, with part-load and IPLV analysis after it. The
 * other overrides read the same engine and DS, so Init and a successful GetUnitData must come
 * first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using System.Windows.Forms;
using zentaVio;
using static PageDocument.Document;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.water_to_water
{
    /// <summary>
    /// Instance state (engine, cached DS, voltages) lives across calls. An Init overload must run
    /// before any other override, because most of them read unitConfig without a null check.
    /// </summary>
    class HWFG_1807_CO : _Base
    {
        #region Properties

        // Check if commercial code has changed
        private string oldComCode = string.Empty;

        /// <summary>
        /// Set to 500 or 400 from the power_supply key each time GetUnitData reloads. It is passed
        /// with nominalVolt into the WaterToWater constructor.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Stays 400 for both power_supply branches, so only unitVolt differs between the 500 and
        /// 400 supply options.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// Derived from the engine's BindToMatches flag in both Init overloads.
        /// </summary>
        private zentaVio.Generic.eSelectionType selType;
        #endregion

        #region Methods

        // INITIALIZATION METHODS
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Replace removes every ".UE" occurrence, not only a trailing one. The stripped code
            // is the key for polynomial, envelope, diagram and range lookups, while the engine
            // below still gets the full unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Only a Checking selection binds the engine to matches. The engine overload of Init
            // maps this flag back to Checking or Matching.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // Not linked means this instance owns the engine, so GetUnitData, PolynomialSearchKeys
            // and GetEnvelopes may overwrite its CommercialCode.
            isEngineLinked = false;

            // Runs last so both overloads end with identical limits, whatever engine they were
            // given.
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // The inverse of the mapping in the other overload: a bound engine means Checking, and
            // an unbound one means Matching.
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Matching;
            unitConfig = engine;
            // A linked engine's CommercialCode is not written anywhere in this class; every write
            // is guarded by !isEngineLinked.
            isEngineLinked = true;

            Setup();
        }
        private void Setup()
        {
            // A fresh part-load calculator per Setup. calcWorkingModes reuses it for both the
            // Calculate runs and the IPLV.
            this.part_load = new Aldenex.ChillerSelector.partLoad();

            // Values
            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 65;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;
            COOLING_USR_WATER_OUT_MIN = 0;
            COOLING_USR_WATER_OUT_MAX = 16;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;
            // Heating source-side limits copy the cooling user-side ones, giving an outlet range
            // of 0..16 and a DT range of 3..10. The defaults, 7 and 3, are set separately.
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3;
            // Heating user-side limits copy the cooling source-side ones: outlet 20..65, DT 3..20,
            // and DT 5 for the default on the line after the DT limits.
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = COOLING_GEO_WATER_DT;

            // Fixed classification of this family, independent of the commercial code.
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
        }

        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // The cache key is the last commercial code whose load finished. A different code
            // triggers a full reload; the same code takes the copy branch below.
            if (oldComCode != unitDS.CommercialCode)
            {
                // Assign to internal DS
                DS = unitDS;
                // Cleared before any early return, so a failed load leaves the cache invalid and
                // the next call retries.
                oldComCode = string.Empty;

                // Only an owned engine is re-parsed with the caller's code; a linked engine keeps
                // whatever code it already holds.
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                // Read before the parse-error check below, so UnitSize is set even when the method
                // returns false.
                DS.UnitSize = unitConfig.GetKey("size");

                // A code that fails to parse stops loading before DS is cleared. In that case DS
                // already points at the caller's structure, and oldComCode stays empty until the
                // data has loaded, so the next call reloads.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                // Load values from database
                DS.ClearData();                
                // Price rates come from the engine, after ClearData, so ClearData does not wipe
                // them.
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // power_supply "5" or "9" selects a 500 V unit; any other value, including an
                // empty key, falls to 400 V. Example: "9" gives unitVolt 500 and nominalVolt 400.
                string ps = unitConfig.GetKey("power_supply");
                if (ps == "5" || ps == "9")
                {
                    // 500V - 3F + N
                    unitVolt = 500;
                    nominalVolt = 400;
                }
                else
                {
                    // 400V - 3F + N
                    unitVolt = 400;
                    nominalVolt = 400;
                }

                // Set boolean parameters
                if (!DS.LoadValues(
                    unitConfig.GetKey("version"),  // standard
                    unitConfig.GetKey("version"),  // ulTemp
                    unitConfig.GetKey("version"),  // noise
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("heat_recovery")),  // rec
                    unitConfig.GetKey("heat_recovery"),  // rec_code
                    unitConfig.GetKey("version"),  // floCen
                    unitConfig.GetKey("version"),  // floCenTemp
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("setup")),  // econ
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("setup"), unitConfig.GetKey("heat_recovery")), // econREC
                    unitConfig.GetKey("version"),  // free
                    false))     // battery
                {
                    // The recovery argument is empty when heat_recovery is "°". When LoadValues
                    // fails, the method returns with oldComCode still empty and DS partly cleared,
                    // so the next call reloads.
                    return false;
                }

                // The seasonal ratio is element 0 of the generic diagram for this size and
                // version.
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);
                // The drawing is "WF_Small.jpg" when the technical space is empty, otherwise
                // "WF_Small_SP.jpg".
                DS.GeneralData.Dimensions.DrawingName = String.Format("WF_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // The cache key is stored only after every load step has succeeded.
                oldComCode = unitDS.CommercialCode;
            }
            else if (CalculateToo)
            {
                // The same code as the last load: the caller's structure is refreshed from the
                // cached DS. If CalculateToo is false and the code is unchanged, neither branch
                // runs and the cached DS is returned as it stands.
                unitDS.ClearAndCopyDataButKeepingPumps(ref DS);
                if (DS.Messages.Count > 0)
                {
                    // Messages already in the cached DS are handed to the caller, and the method
                    // stops before any calculation.
                    unitDS.Messages = DS.Messages;
                    return false;
                }
            }

            // Effettuo i calcoli solo se richiesto
            if (CalculateToo)
            {
                // Runs after either branch, so a reload with CalculateToo true is calculated at
                // once.
                calcWorkingModes();
            }

            // Calculate execution weight
            if (DS.GeneralData.Weight_empty > 0
                && DS.GeneralData.OuterExchanger.Content > 0
                && DS.GeneralData.InnerExchanger.Content > 0)
            {
                // The working weight is the empty weight plus both exchanger contents, each
                // truncated to int. Example: 1200 + 35.7 + 28.2 gives 1200 + 35 + 28 = 1263. If
                // any of the three is not positive, the loaded value is left untouched.
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty
                    + (int)DS.GeneralData.OuterExchanger.Content
                    + (int)DS.GeneralData.InnerExchanger.Content;

                // With a heat recovery option fitted, a zero recovery content zeroes the working
                // weight instead of reporting a sum without the recovery exchanger.
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (DS.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        DS.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        DS.GeneralData.Weight_working += (int)DS.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            // Returns the internal data through the ref parameter on every path that reaches here.
            unitDS = DS;

            // Success is judged only by whether DS.Messages reports errors, not by the calculation
            // status flags.
            return !DS.Messages.HasErrors();
        }

        // CALCULATION METHODS
        private void calcWorkingModes()
        {
            WaterToWater wdata;
            WaterToWater.UnitInfo cooling = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo heating = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo recovery = new WaterToWater.UnitInfo();
            // Fixed at 1.0 and passed unchanged to every energy and part-load call below.
            double antifreeze_perc = 1.0;

            // Effettuo i calcoli in raffreddamento
            cooling.outer_exchanger.WaterOut_temperature = this.COOLING_GEO_WATER_OUT;
            // In cooling, the outer exchanger uses the source-side limits and the inner exchanger
            // uses the user-side limits. K coefficients and flow bounds come from the loaded DS.
            cooling.outer_exchanger.DT = this.COOLING_GEO_WATER_DT;
            cooling.outer_exchanger.DT_min = this.COOLING_GEO_WATER_DT_MIN;
            cooling.outer_exchanger.DT_max = this.COOLING_GEO_WATER_DT_MAX;
            cooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            cooling.inner_exchanger.WaterOut_temperature = this.COOLING_USR_WATER_OUT;
            cooling.inner_exchanger.DT = this.COOLING_USR_WATER_DT;
            cooling.inner_exchanger.DT_min = this.COOLING_USR_WATER_DT_MIN;
            cooling.inner_exchanger.DT_max = this.COOLING_USR_WATER_DT_MAX;
            cooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // loadPolyData picks the polynomial by a leaving-water temperature it computes from
            // the current DS.Results exchanger values.
            cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            // Nominal capacity, power and current come from the loaded general data.
            cooling.Capacity = DS.GeneralData.Cooling.Capacity;
            cooling.Power = DS.GeneralData.Cooling.Power;
            cooling.Current = DS.GeneralData.Cooling.Current;
            cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // Effettuo i calcoli in riscaldamento
            if (DS.Results.Heating.ToDo)
            {
                // Heating starts as a deep copy of cooling, so it inherits the cooling exchanger
                // setpoints, K coefficients, flow limits and nominal values. Only polynomials and
                // envelopes are replaced.
                heating = cooling.DeepCopy();

                heating.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
                heating.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
                heating.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
            }

            // Effettuo i calcoli in recupero
            if (DS.Results.Recovery.ToDo)
            {
                // Set recover polynoms
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    // Partial recovery - cooling mode only
                    recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    // Partial recovery ("D") uses the cooling-side temperature for its polynomial,
                    // is not reversed, and gets Power -1. Total recovery leaves Power at its
                    // default.
                    recovery.hasReversedPolinomial = false;
                    recovery.Power = -1;
                }
                else
                {
                    // Total recovery - heating mode
                    recovery.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    recovery.hasReversedPolinomial = true;
                }

                // Recovery setpoints and DT limits come from the RECOVERY_* fields, which Setup
                // does not assign.
                recovery.Capacity = DS.GeneralData.Recovery.Capacity;
                recovery.inner_exchanger.WaterOut_temperature = this.RECOVERY_WATER_OUT;
                recovery.inner_exchanger.DT = this.RECOVERY_WATER_DT;
                recovery.inner_exchanger.DT_min = this.RECOVERY_WATER_DT_MIN;
                recovery.inner_exchanger.DT_max = this.RECOVERY_WATER_DT_MAX;
                recovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // Setup calculation engine
            wdata = new WaterToWater(cooling, null, heating, recovery, null, nominalVolt, unitVolt, DS.CalculationRule);
            wdata.IsWaterReversible = true;
            wdata.SkipStatusOnErrors = SkipStatusOnErrors;

            // Calculate values and add messages to standard DS message list
            wdata.Run(DS);
            DS.Messages.AddRange(wdata.Messages);

            // Esco senza eseguire i calcoli di variazione
            if (this.CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Standard) return;


            // Calcolo energetico
            Tuple<string, string> polyKeys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // Energy analysis runs only when the cooling calculation succeeded and part-load data
            // exists for this unit, size and keys.
            if (DS.Results.Cooling.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling))
            {
                wdata.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, polyKeys.Item1, polyKeys.Item2,
                    this.COOLING_GEO_WATER_DT,
                    this.COOLING_USR_WATER_DT,
                    this.COOLING_GEO_WATER_OUT_MIN,
                    antifreeze_perc, true);
            }

            if (DS.Results.Heating.Status && Aldenex.ChillerSelector.partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating))
            {
                wdata.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, polyKeys.Item1, polyKeys.Item2,
                  this.HEATING_GEO_WATER_DT,
                  this.HEATING_USR_WATER_DT,
                  this.HEATING_GEO_WATER_OUT_MIN,
                  antifreeze_perc, true);
            }

            // Point 0 is seeded with the full-load exchanger results before the part-load
            // calculator fills the list. The Count check avoids indexing an empty list.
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

                bool lwt_cond_cooling;
                // lwt_cond_cooling is set by Calculate and reported as a message below.
                this.part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, DS.Results.Cooling.PartLoadData,
                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, this.COOLING_GEO_WATER_DT,
                    this.COOLING_USR_WATER_DT, this.COOLING_GEO_WATER_OUT_MIN, out lwt_cond_cooling,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion,
                    antifreeze_perc, null, null, true, Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, DS.CalculationRule);

                // A first point at 100% load is overwritten with the full-load results, so that
                // row matches the main cooling figures exactly.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                // The flag becomes a PartLoadLowTemperature_Condenser message under Cooling.
                if (lwt_cond_cooling)
                {
                    DS.Messages.Add(new Generic.CalculationMessage()
                    {
                        where = Generic.eCalcWhere.Cooling,
                        message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }
            }

            // Same seeding as cooling, using the heating exchanger results for point 0.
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

                bool lwt_cond_heating;
                this.part_load.Calculate(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, DS.Results.Heating.PartLoadData,
                    DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, this.HEATING_GEO_WATER_DT, this.HEATING_USR_WATER_DT,
                    this.HEATING_USR_WATER_OUT_MIN, out lwt_cond_heating, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion, antifreeze_perc, null, null, true, Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, DS.CalculationRule);

                // As in cooling, a 100% first point takes the heating full-load capacity, power
                // and COP.
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                if (lwt_cond_heating)
                {
                    // The heating low-temperature flag uses the same message text as cooling,
                    // under Heating.
                    DS.Messages.Add(new Generic.CalculationMessage()
                    {
                        where = Generic.eCalcWhere.Heating,
                        message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }
            }

            // IPLV is computed whenever the mode is not Standard, even when cooling failed. It
            // receives DeepCopy results of both cooling pump lists rather than the lists
            // themselves.
            DS.GeneralData.Cooling.IPLV = this.part_load.IPLV(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, DS.GeneralData.Cooling.Capacity,
                DS.GeneralData.Cooling.Power, this.COOLING_GEO_WATER_DT, this.COOLING_USR_WATER_DT, DS.GeneralData.OuterExchanger.Kcoefficient,
                DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), true, Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Maps the requested polynomial type to a leaving-water temperature, then loads
        /// coefficients for the model and version keys.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double lwt;

            Tuple<string, string> polyKeys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                case Generic.ePolyType.PartialRecoveryCapacity:
                    // Cooling capacity, cooling absorbed and partial recovery all take their
                    // temperature from the cooling outer exchanger.
                    lwt = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature,
                    DS.Results.Cooling.OuterExchanger.OutletTemperature,
                    this.COOLING_GEO_WATER_DT,
                    DS.Results.Cooling.OuterExchanger.ThermalStep,
                    OperatingMode.Cooling);
                    break;
                case Generic.ePolyType.HeatingCapacity:
                    // Heating types are renamed to the cooling type ids before the lookup. Heating
                    // therefore reads the cooling polynomial tables, selected by a heating-mode
                    // temperature.
                    unitType = Generic.ePolyType.CoolingCapacity;
                    lwt = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                  DS.Results.Heating.OuterExchanger.OutletTemperature,
                  this.HEATING_GEO_WATER_DT,
                  DS.Results.Heating.OuterExchanger.ThermalStep,
                  OperatingMode.Heating);
                    break;
                case Generic.ePolyType.HeatingAbsorbed:
                    unitType = Generic.ePolyType.CoolingAbsorbed;
                    lwt = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                      DS.Results.Heating.OuterExchanger.OutletTemperature,
                      this.HEATING_GEO_WATER_DT,
                      DS.Results.Heating.OuterExchanger.ThermalStep,
                      OperatingMode.Heating);
                    break;
                case Generic.ePolyType.TotalRecoveryCapacity:
                    // Total recovery takes its temperature from the recovery inner exchanger, in
                    // heating mode.
                    lwt = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Recovery.InnerExchanger.InletTemperature,
                      DS.Results.Recovery.InnerExchanger.OutletTemperature,
                      this.RECOVERY_WATER_DT,
                      DS.Results.Recovery.InnerExchanger.ThermalStep,
                      OperatingMode.Heating);
                    break;
                default:
                    // Any other type gets NaN as the temperature and is still passed to
                    // LoadPolynomial.
                    lwt = Double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, unitType, 0, lwt, 0);
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere useAs)
        {
            // The table is always read as Cooling; only useAs changes between the cooling and
            // heating envelopes.
            return Generic.LoadEnvelopes(this.unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"),
                  Generic.eCalcWhere.Cooling, useAs);
        }

        /// <summary>
        /// type indexes the loaded diagram directly; the only caller here passes 0.
        /// </summary>
        private Double GetEfficiencyRatio(int type)
        {
            double[] diagram = Generic.LoadGenericDiagram(this.unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), "0", "0");
            return diagram[type];
        }

        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            // Pre fly checks
            if (unitCode == null || unitConfig == null)
            {
                // Returns an empty pair when Init has not run.
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!isEngineLinked)
            {
                // An owned engine is switched to the requested code, and a parse error yields an
                // empty pair. A linked engine ignores commercialCode and answers for the code it
                // holds.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            var version = unitConfig.GetKey("version");
            var model = unitConfig.GetKey("model");
            return Tuple.Create(model, version);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            // Load unit configurations
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // For a linked engine this matches only if the engine already holds the requested
            // code. Otherwise the base class is asked, with the extra parameters dropped.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode, new double[] { });
        }

        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            var keySets = new List<string>();
            var versions = new List<string>();
            var outputSets = new List<Tuple<string, string>>();
            var capacityRangeCooling = new Tuple<int, int>(0, 0);
            var capacityRangeHeating = new Tuple<int, int>(0, 0);

            // Without the water_chiller key, no unit of this family is offered.
            if (!searchedKeys.Contains("water_chiller")) return outputSets;

            // versions filters the database range and keySets fills the setup key. Example:
            // {"water_chiller","version-lownoise-highefficiency"} gives versions ["A"] and keySets
            // ["L"].
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-lownoise-standard")) versions.Add("°"); // No Hight efficiency pump and CE electrical panel
            if (searchedKeys.Contains("version-highefficiency") || searchedKeys.Contains("version-lownoise-highefficiency")) versions.Add("A"); // Hight efficiency pump and CE electrical panel
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency")) keySets.Add("°");
            if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency")) keySets.Add("L");

            // A range stays (0,0) when no capacity is asked for that mode.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacityRangeCooling = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                capacityRangeHeating = new Tuple<int, int>(
                    referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));

            var dt = Generic.FindUnitRange(this.unitCode, versions.ToArray(), capacityRangeCooling, capacityRangeHeating);

            // A null or empty range returns an empty list.
            if (dt == null || dt.Rows.Count == 0) return outputSets;

            // One options array is reused and overwritten for every row and setup key.
            var keyValues = unitConfig.GetChosenOptions();

            foreach (DataRow row in dt.Rows)
            {
                // Slot 0 receives the size, and the version and setup slots are looked up by key
                // name.
                keyValues[0] = row["Size"].ToString();
                keyValues[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                foreach (var key in keySets)
                {
                    keyValues[unitConfig.GetKeyIndex("setup")] = key;
                    // Only combinations the engine accepts are returned, as the unit code and the
                    // unit name followed by the joined option values.
                    if (unitConfig.CheckConfiguration(keyValues))
                    {
                        outputSets.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", keyValues.ToArray())));
                    }
                }
            }

            return outputSets;
        }

        public override bool IsTooLong(int maxLength)
        {
            var chillerLength = DS.GeneralData.Dimensions.C;
            // Zero is treated as not too long.
            if (chillerLength == 0) return false;

            // Metric systems compare against maxLength times 1000, so 3 gives 3000.
            if (MySession.Current.AppSystem.IsMetricLength()) return chillerLength > (maxLength * 1000);

            // Otherwise the factor is 304.8, so maxLength 10 compares against 3048.
            return chillerLength > (maxLength * 304.8);
        }

        public override Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null rather than an empty array before Init or load.
            if (DS == null || unitConfig == null) return null;

            return Generic.GetTechnicalDocument(language, unitConfig,
                    "model",
                    false, // Hei20Ref
                    this.DS.Results.Cooling.Capacity,
                    this.DS.Results.Cooling.OuterExchanger.InletTemperature,
                    this.DS.Results.Cooling.OuterExchanger.OutletTemperature,
                    this.DS.Results.Cooling.InnerExchanger.InletTemperature,
                    this.DS.Results.Cooling.InnerExchanger.OutletTemperature,
                    this.DS.Results.Heating.Capacity,
                    this.DS.Results.Heating.InnerExchanger.InletTemperature,
                    this.DS.Results.Heating.InnerExchanger.OutletTemperature,
                    this.DS.Results.Heating.OuterExchanger.InletTemperature,
                    this.DS.Results.Heating.OuterExchanger.OutletTemperature,
                    this.DS.GeneralData.CoolingCircuit.CircuitNumber,
                    this.DS.GeneralData.CoolingCircuit.CompressorNumber,
                    this.DS.GeneralData.OuterExchanger.Connections(),
                    this.DS.GeneralData.InnerExchanger.Connections(),
                    null, 0, 0, 0, 0, 0, null, 0, 0, 0, 0, 0,
                    mSystem_converter
                    );
        }

        /// <summary>
        /// Notes are produced only for warningOnly requests; otherwise the list is empty.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var tmp = new List<baseElement>();
            if (DS == null) return tmp;

            if (warningOnly)
            {
                // One alert when an active mode has an inner outlet below 4. Example: 3 adds the
                // alert, while exactly 4 does not.
                if ((DS.Results.Cooling.ToDo && DS.Results.Cooling.InnerExchanger.OutletTemperature < 4) ||
                    (DS.Results.Heating.ToDo && DS.Results.Heating.InnerExchanger.OutletTemperature < 4))
                {
                    tmp.Add(new FormattedText(zentaVio.Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
                }
            }

            return tmp;
        }
        #endregion
    }
}
