/*
 * Computes the VXT water-to-water heat pump's cooling and heating results for one commercial code:
 * capacity, absorbed power, current, water flows, pressure drops and available pump head. Either
 * Init overload binds a configuration engine and calls Setup, which fixes the temperature ranges
 * and defaults that every later step reads. GetUnitData is the entry point. It reloads base data
 * only when the commercial code changes, then runs calc_Cooling, calc_Heating and calcPrev in that
 * order on the shared DS record, and adds pump power last. The calculation methods share PolyData
 * and LimitsBounds, which LoadPolyData overwrites before each polynomial. Out-of-range results are
 * reported by adding messages to DS.
 */
using System;
using System.Collections.Generic;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    /// <summary>
    /// Classe per VXT HP
    /// </summary>
    // ================================================================
    internal class VXT_HP : zentaVio._Base
    {
        // Variabili specifiche della serie ---------------------------------------------
        // ------------------------------------------------------------------------------

        private string unitVersion;
        /// <summary>
        /// Checking when the engine binds to matches, Unit otherwise; both Init overloads set it,
        /// the second by reading BindToMatches back from the engine.
        /// </summary>
        private eSelectionType selType;

        // Comuni delle serie CA e HP
        const double cnK = 0.95;
        /// <summary>
        /// cnK is the share of absorbed power counted on the outer side: cooling adds it to
        /// capacity (10000 W and 2000 W give 10000 + 1900 = 11900 W), heating subtracts it.
        /// waterFilter is the first argument of every detPCFA call, which is added to outer
        /// pressure drops and subtracted from pump head.
        /// </summary>
        const double waterFilter = 1.0;

        /// <summary>
        /// Set by calcPrev and added to the totals in GetUnitData. calcPrev resets them to zero
        /// before setting them.
        /// </summary>
        private int coolOuterAbsPower; // potenza assorbita dalla pompa circuito esterno
        private int coolInnerAbsPower; // potenza assorbita dalla pompa circuito interno
        private int heatOuterAbsPower; // potenza assorbita dalla pompa circuito esterno
        private int heatInnerAbsPower; // potenza assorbita dalla pompa circuito interno


        // Metodi specifici della serie  -----------------------------------------------
        // -----------------------------------------------------------------------------

        /// <summary>
        /// Inizializzazione della classe della serie
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // Used when this class owns its engine: unit_code builds a new ConfigEngine, and
            // isEngineLinked = false makes GetUnitData and UpdateOptions push each incoming
            // commercial code into it.
            unitCode = "VXT";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Binding to matches is tied to Checking mode; the other Init overload reads this flag
            // back to rebuild selType.
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Inizializzazione della classe della serie da codice commerciale
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            // Used with an engine the caller has already configured: isEngineLinked = true stops
            // GetUnitData and UpdateOptions from overwriting the engine's commercial code.
            unitCode = "VXT";
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Unit;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fills the inherited range fields on every Init. UpdateOptions, the step checks and the
        /// flow fallbacks all read them, so Setup must run before any calculation or option update.
        /// </summary>
        private void Setup()
        {
            // intervallo temperatura in ingresso circuito condensatore, ingresso circuito evaporatore, uscita circuito evaporatore
            COOLING_GEO_WATER_OUT_MIN = 25f;
            COOLING_GEO_WATER_OUT_MAX = 55f;
            COOLING_GEO_WATER_OUT = 35f;
            COOLING_GEO_WATER_DT_MIN = 5f;
            COOLING_GEO_WATER_DT_MAX = 15f;
            COOLING_GEO_WATER_DT = 5f;
            COOLING_USR_WATER_OUT_MIN = -6f;
            COOLING_USR_WATER_OUT_MAX = 18f;
            COOLING_USR_WATER_OUT = 7f;
            COOLING_USR_WATER_DT_MIN = 3f;
            COOLING_USR_WATER_DT_MAX = 10f;
            COOLING_USR_WATER_DT = 5f;

            // regolazione pressostatica
            PVALVE_WATER_DT_MIN = 15f;
            PVALVE_WATER_DT_MAX = 35f;
            PVALVE_WATER_DT = 24f;

            // riscaldamento
            // in ingresso come raffreddamento interno
            // ouput pdc geotermico con regolazione idraulica sullo stesso interno (9-45), esterno
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 10f;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3f;

            // ouput in utenza, output interno (35),esterno
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 35f;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5f;

            // tipologia refrigeratore
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;
        }


        /// <summary>
        /// Indica se l'unità supporta il carico parziale
        /// </summary>
        /// <returns></returns>
        public override bool CanPartload()
        {
            // Returns false for every configuration; no configuration key is checked.
            return false;
        }

        /// <summary>
        /// Calcolo dell'unita
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // A repeated call with the same commercial code skips reloading base data and only
            // recalculates. The else branch runs on first use or when the code changes.
            if (oldComCode == unitDS.CommercialCode)
            {
                // An unlinked engine is refreshed even on the cached path, because UpdateOptions
                // may have set a different code on it since the last load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // salvataggio nuove pompe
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
                // DS becomes the working record: calc_Cooling, calc_Heating and calcPrev read
                // their inputs from it and write their results into it.
                DS = unitDS;
                // Cleared before loading, so any early return below leaves no cached code and the
                // next call takes this full reload branch again.
                oldComCode = string.Empty;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }

                // The size key is read first. A parsing error on the engine ends the call with
                // false and adds no message to DS.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                unitVersion = unitConfig.ReadDbSearchVersion();

                DS.ClearData();
                // Later steps scale DS.GeneralData nominal values, so a failed load stops here
                // with a non-clearable DataLoading message and a false result.
                if (!DS.LoadOldValues(unitCode, unitVersion))
                {
                    DS.Messages.Add(new CalculationMessage() { message = eCalcMessages.DataLoading, Clearable = false });
                    return false;
                }

                // Load graphics and dimensions
                DS.GeneralData.Dimensions.DrawingName = "VXT.jpg";

                // Heater
                if (unitConfig.IsValue("heaters", "R"))
                {
                    // Heater power depends only on the size code, and only when heaters is R: 06
                    // gives 2000, 08 gives 3000, 10 gives 4000, and any other size 6000. Without R
                    // the loaded value stays.
                    switch (unitConfig.GetKey("size"))
                    {
                        case "06":
                            DS.Results.ElectricHeaterPower = 2000;
                            break;
                        case "08":
                            DS.Results.ElectricHeaterPower = 3000;
                            break;
                        case "10":
                            DS.Results.ElectricHeaterPower = 4000;
                            break;
                        default:
                            DS.Results.ElectricHeaterPower = 6000;
                            break;
                    }
                }
                // Stored only after a complete load, so the next call with this code takes the
                // cached branch.
                oldComCode = unitDS.CommercialCode;
            }

            // Calcolo dati unita (raffreddamento/condensazione)
            if (CalculateToo)
            {
                // Order matters: calcPrev reads the inner and outer flows that calc_Cooling and
                // calc_Heating have just stored in DS.
                calc_Cooling();
                calc_Heating();
                calcPrev();
                // The pump powers are added only after calcPrev has run, because calcPrev is what
                // sets the four pump power fields. calcPrev zeroes them first, so a pump it skips
                // adds nothing to the total.
                DS.Results.Cooling.Power += coolOuterAbsPower + coolInnerAbsPower;
                // Current is rescaled from the total that includes the pumps. With a total of zero
                // or less, the current computed in calc_Cooling stays.
                if (DS.Results.Cooling.Power > 0)
                {
                    DS.Results.Cooling.Current = Calculator.CalculateCurrent(DS.Results.Cooling.Power, DS.GeneralData.Cooling.Power, DS.GeneralData.Cooling.Current);
                }
                DS.Results.Heating.Power += heatOuterAbsPower + heatInnerAbsPower;
                if (DS.Results.Heating.Power > 0)
                {
                    DS.Results.Heating.Current = Calculator.CalculateCurrent(DS.Results.Heating.Power, DS.GeneralData.Heating.Power, DS.GeneralData.Heating.Current);
                }
            }

            // The updated record goes back to the caller through the ref parameter.
            unitDS = DS;

            // Success depends only on DS.Messages.HasErrors(); messages from the envelope, flow or
            // head checks above decide it.
            return (!DS.Messages.HasErrors());
        }


        /// <summary>
        /// Condizioni di ricerca per le condizioni estendibili
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // Defaults to the cooling outer step limits. Control 0 gets a range derived as outlet
            // limit minus step limit.
            double Tmin = COOLING_GEO_WATER_DT_MIN;
            double Tmax = COOLING_GEO_WATER_DT_MAX;
            double Tdef = COOLING_GEO_WATER_DT;
            control_item ctrl = ctrls[0];

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            // With application V the pressure-valve limits apply: the range becomes 25 − 35 = −10
            // to 55 − 15 = 40, instead of 25 − 15 = 10 to 55 − 5 = 50.
            if (unitConfig.IsValue("application", "V"))
            {
                Tmin = PVALVE_WATER_DT_MIN;
                Tmax = PVALVE_WATER_DT_MAX;
                Tdef = PVALVE_WATER_DT;
            }

            // The lowest value pairs the lowest outlet with the largest step, and the highest
            // value pairs the highest outlet with the smallest step.
            ctrl.minimum_value = (double)COOLING_GEO_WATER_OUT_MIN - Tmax;
            ctrl.maximum_value = (double)COOLING_GEO_WATER_OUT_MAX - Tmin;
            // Rounding to five decimals keeps tiny float noise in the stored value from failing
            // the range test at an exact bound.
            double value = Math.Round(ctrl.value, 5);

            // An out-of-range inlet is reset to the default outlet less the default step (30, or
            // 11 with V).
            if (value < ctrl.minimum_value || value > ctrl.maximum_value)
                ctrl.value = COOLING_GEO_WATER_OUT - Tdef;

            // aggiornamento temperatura acqua per selezione ritardata
            if (unitConfig.IsKeyChanged("application") & unitConfig.IsValue("application", "V"))
            {
                // Control 1 is set to 40 only on the call where application changes to V. Later
                // calls with V unchanged leave whatever value it then holds.
                ctrls[1].value = 40d;
            }
        }

        /// <summary>
        /// Computes cooling results. A polynomial factor times the nominal values gives capacity
        /// and power, which glycol factors and step corrections then adjust; flows, limit checks
        /// and the outer pressure drop follow. The inner step uses the evaporator factors, the
        /// outer step the condenser factors.
        /// </summary>
        private void calc_Cooling()
        {
            int CapacityTmp = 0; // Cooling capacity
            int PowerTmp = 0; // Power Input
            double CurrentTmp = 0;           // Current Consume
            int OutdoorWaterFlowTmp = 0;     // Outdoor's water flow
            int IndoorWaterFlowTmp = 0;      // Indoor's water flow
            int NominalWaterFlowTmp = 0;     // Nominal water flow
            double OutdoorDpTmp = 0;          // Condenser Pressure Drops
            double a = 0, b = 0;

            // Glycol data
            double glyccorrFreezPointCooling = 1; // Capacity coefficient
            double glycbCorrFreezPointCooling = 1; // Power coefficient
            double glycFlowCoefIndoor = 1;        // Indoor's water flow coefficient
            double glycFlowCoefOutdoor = 1;       // Outdoor's water flow coefficient
            double glycDropsCoefOutdoor = 1;      // Outdoor's pressure drops (+other alterations) coefficient

            double Tlim_evap;
            double Tlim_cond;

            // One glycolData object serves both sides. Each block sets mode, type and percentage
            // before reading coefficients, so the outer block never uses inner settings.
            glycolData unitData = new glycolData();

            // All factors start at 1, so a side without glycol leaves its results unscaled.
            glyccorrFreezPointCooling = 1.0;
            glycbCorrFreezPointCooling = 1.0;
            glycFlowCoefIndoor = 1.0;
            glycFlowCoefOutdoor = 1.0;
            glycDropsCoefOutdoor = 1.0;

            // Glicole lato interno
            if (DS.Results.Cooling.InnerExchanger.Glycol > 0)
            {
                // Glycol on the inner side is the only thing that changes cooling capacity and
                // power. The outer side changes only flow and pressure drop.
                unitData.OperatingMode = OperatingMode.Cooling;
                unitData.Glycol = DS.Results.Cooling.InnerExchanger.GlycolType;
                unitData.GlycolPercentage = DS.Results.Cooling.InnerExchanger.Glycol;

                glyccorrFreezPointCooling = unitData.GetCapacityCoefficient();
                glycbCorrFreezPointCooling = unitData.GetPowerCoefficient();

                glycFlowCoefIndoor = unitData.GetFlowCoefficient(DS.Results.Cooling.InnerExchanger.OutletTemperature);

                // The percentage is written back from unitData, so the results show the value
                // unitData holds after its coefficient calls.
                DS.Results.Cooling.InnerExchanger.Glycol = unitData.GlycolPercentage;
            }

            // Glicole lato esterno
            if (DS.Results.Cooling.OuterExchanger.Glycol > 0)
            {
                // The outer side of the cooling calculation is read in Heating mode. Its flow and
                // drops factors use the outer outlet temperature.
                unitData.OperatingMode = OperatingMode.Heating;
                unitData.Glycol = DS.Results.Cooling.OuterExchanger.GlycolType;
                unitData.GlycolPercentage = DS.Results.Cooling.OuterExchanger.Glycol;

                glycFlowCoefOutdoor = unitData.GetFlowCoefficient(DS.Results.Cooling.OuterExchanger.OutletTemperature);
                glycDropsCoefOutdoor = unitData.GetDropsCoefficient(DS.Results.Cooling.OuterExchanger.OutletTemperature);

                DS.Results.Cooling.OuterExchanger.Glycol = unitData.GlycolPercentage;
            }

            // LoadPolyData must come before CheckEnvelope and CalculatePolynomial, because both
            // read the shared LimitsBounds and PolyData arrays.
            LoadPolyData(ePolyType.CoolingCapacity);
            // The inner outlet is passed first. Outside the envelope a message is added, but the
            // calculation still continues.
            if (!Calculator.CheckEnvelope(DS.Results.Cooling.InnerExchanger.OutletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, LimitsBounds))
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.OutOfLimits });
            }
            // Receives the 35 °C and 7 °C defaults next to the actual outlets. Its result a is
            // used as a factor on nominal capacity below.
            a = Calculator.CalculatePolynomial(COOLING_GEO_WATER_OUT, COOLING_USR_WATER_OUT, DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature, PolyData);
            // Only at exactly 35 °C outer, 7 °C inner and a 5 K inner step can FanCoilFix replace
            // a with a per-size value. The test uses exact equality, so 7.0001 °C keeps the
            // polynomial.
            if (DS.Results.Cooling.OuterExchanger.OutletTemperature == 35.0 && DS.Results.Cooling.InnerExchanger.OutletTemperature == 7.0 && DS.Results.Cooling.InnerExchanger.ThermalStep == 5.0)
            {
                a = FanCoilFix(true, true, a);
            }
            // A zero factor is flagged, and capacity then comes out as 0, since it is a product of
            // a.
            if (a == 0)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.CapacityPower });
            }
            // The cast truncates: 0.98 × 10000 × 0.99 = 9702 W.
            CapacityTmp = (int)(a * DS.GeneralData.Cooling.Capacity * glyccorrFreezPointCooling);

            LoadPolyData(ePolyType.CoolingAbsorbed);
            b = Calculator.CalculatePolynomial(COOLING_GEO_WATER_OUT, COOLING_USR_WATER_OUT, DS.Results.Cooling.OuterExchanger.OutletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature, PolyData);
            if (DS.Results.Cooling.OuterExchanger.OutletTemperature == 35.0 && DS.Results.Cooling.InnerExchanger.OutletTemperature == 7.0 && DS.Results.Cooling.InnerExchanger.ThermalStep == 5.0)
            {
                b = FanCoilFix(false, true, b);
            }
            if (b == 0)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.AbsorbedPower });
            }
            PowerTmp = (int)(b * DS.GeneralData.Cooling.Power * glycbCorrFreezPointCooling);

            // When the user fixed the flow, the step is derived from capacity and flow, checked
            // against 3–10 K and stored, so the correction below uses it.
            if (DS.Results.Cooling.InnerExchanger.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlow)
            {
                a = Calculator.CalcDTx(CapacityTmp, DS.Results.Cooling.InnerExchanger.Flow);
                if (a < COOLING_USR_WATER_DT_MIN || a > COOLING_USR_WATER_DT_MAX)
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.DeltaT });
                }
                DS.Results.Cooling.InnerExchanger.ThermalStep = a;
            }
            // No correction at the 5 K default. Any other step scales capacity and power by the
            // evaporator factors relative to 5 K.
            if (DS.Results.Cooling.InnerExchanger.ThermalStep != COOLING_USR_WATER_DT)
            {
                CapacityTmp = (int)(CapacityTmp * Calculator.fcPf_Evap(DS.Results.Cooling.InnerExchanger.ThermalStep, 5.0));
                PowerTmp = (int)(PowerTmp * Calculator.fcPa_Evap(DS.Results.Cooling.InnerExchanger.ThermalStep, 5.0));
            }

            // DT Lato esterno
            if (unitConfig.IsValue("valve", "V"))    // Regolazione pressostatica
            {
                // With the valve option, a fixed outer flow gives a step derived from capacity +
                // 0.95 × power, which is checked against the 15–35 K valve range.
                if (DS.Results.Cooling.OuterExchanger.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlow)
                {
                    a = Calculator.CalcDTx((int)(CapacityTmp + PowerTmp * cnK), DS.Results.Cooling.OuterExchanger.Flow);
                    if (a < PVALVE_WATER_DT_MIN || a > PVALVE_WATER_DT_MAX)
                    {
                        DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.DeltaT });
                    }
                    DS.Results.Cooling.OuterExchanger.ThermalStep = a;
                }
                // The curves have no 24 K set: the 5 K ones are taken relative to their value at the
                // 24 K default (as the 8 K and 5.17 K sets are), so no step jumps beside it.
                if (DS.Results.Cooling.OuterExchanger.ThermalStep != PVALVE_WATER_DT)
                {
                    CapacityTmp = (int)(CapacityTmp * Calculator.fcPf_Cond(DS.Results.Cooling.OuterExchanger.ThermalStep, 5.0) / Calculator.fcPf_Cond(PVALVE_WATER_DT, 5.0));
                    PowerTmp = (int)(PowerTmp * Calculator.fcPa_Cond(DS.Results.Cooling.OuterExchanger.ThermalStep, 5.0) / Calculator.fcPa_Cond(PVALVE_WATER_DT, 5.0));
                }
            }
            else // Regolazione idraulica
            {
                if (DS.Results.Cooling.OuterExchanger.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlow)
                {
                    // Without the valve, the same derivation is checked against the 5–15 K outer
                    // range, and the correction below is taken directly relative to 5 K.
                    a = Calculator.CalcDTx((int)(CapacityTmp + PowerTmp * cnK), DS.Results.Cooling.OuterExchanger.Flow);
                    if (a < COOLING_GEO_WATER_DT_MIN || a > COOLING_GEO_WATER_DT_MAX)
                    {
                        DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.DeltaT });
                    }
                    DS.Results.Cooling.OuterExchanger.ThermalStep = a;
                }
                if (DS.Results.Cooling.OuterExchanger.ThermalStep != COOLING_GEO_WATER_DT)
                {
                    CapacityTmp = (int)(CapacityTmp * Calculator.fcPf_Cond(DS.Results.Cooling.OuterExchanger.ThermalStep, 5.0));
                    PowerTmp = (int)(PowerTmp * Calculator.fcPa_Cond(DS.Results.Cooling.OuterExchanger.ThermalStep, 5.0));
                }
            }

            // Mean side temperatures: a 7 °C inner outlet with a 5 K step gives 7 + 2.5 = 9.5 °C,
            // and a 35 °C outer outlet with 5 K gives 32.5 °C. Both feed CalcQx.
            Tlim_evap = DS.Results.Cooling.InnerExchanger.OutletTemperature + DS.Results.Cooling.InnerExchanger.ThermalStep / 2;
            Tlim_cond = DS.Results.Cooling.OuterExchanger.OutletTemperature - DS.Results.Cooling.OuterExchanger.ThermalStep / 2;

            // The nominal flow uses nominal capacity at the 5 K default step. It is the base for
            // the fallback limits when the data gives NaN.
            NominalWaterFlowTmp = Calculator.CalcQx(DS.GeneralData.Cooling.Capacity, COOLING_USR_WATER_DT, Tlim_evap);
            IndoorWaterFlowTmp = Calculator.CalcQx(CapacityTmp, DS.Results.Cooling.InnerExchanger.ThermalStep, Tlim_evap);
            // The glycol flow factor is applied before the limit checks, so the limits are tested
            // on the glycol-corrected flow.
            IndoorWaterFlowTmp = (int)(IndoorWaterFlowTmp * glycFlowCoefIndoor);
            // This current excludes the pumps; GetUnitData recomputes it after adding pump power.
            CurrentTmp = Calculator.CalculateCurrent(PowerTmp, DS.GeneralData.Cooling.Power, DS.GeneralData.Cooling.Current);
            // A NaN minimum in the data means no fixed limit. CalcQmin from the nominal flow and
            // the 10 K maximum step is used instead.
            if (double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow))
            {
                if (IndoorWaterFlowTmp < Calculator.CalcQmin(NominalWaterFlowTmp, COOLING_USR_WATER_DT_MAX))
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MinWaterFlow_Evaporator });
                }
            }
            else if (IndoorWaterFlowTmp < DS.GeneralData.InnerExchanger.MinimumFlow)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MinWaterFlow_Evaporator });
            }
            // The maximum follows the same rule, with the 3 K minimum step in the fallback.
            if (double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow))
            {
                if (IndoorWaterFlowTmp > Calculator.CalcQmax(NominalWaterFlowTmp, COOLING_USR_WATER_DT_MIN))
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MaxWaterFlow_Evaporator });
                }
            }
            else if (IndoorWaterFlowTmp > DS.GeneralData.InnerExchanger.MaximumFlow)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MaxWaterFlow_Evaporator });
            }

            // The outer nominal flow carries nominal capacity + 0.95 × nominal power at the 5 K
            // default step.
            NominalWaterFlowTmp = Calculator.CalcQx((int)(DS.GeneralData.Cooling.Capacity + DS.GeneralData.Cooling.Power * cnK), COOLING_GEO_WATER_DT, Tlim_cond);
            OutdoorWaterFlowTmp = Calculator.CalcQx((int)(CapacityTmp + PowerTmp * cnK), DS.Results.Cooling.OuterExchanger.ThermalStep, Tlim_cond);
            // The drop is taken from the flow before the glycol factor, then multiplied by the
            // glycol drops factor. Without outer glycol both factors stay 1.
            OutdoorDpTmp = Calculator.CalcDPx(OutdoorWaterFlowTmp, DS.GeneralData.OuterExchanger.Kcoefficient);
            OutdoorWaterFlowTmp = (int)(OutdoorWaterFlowTmp * glycFlowCoefOutdoor);
            OutdoorDpTmp = OutdoorDpTmp * glycDropsCoefOutdoor;
            // The outer limits follow the inner pattern, using the outer exchanger's own data or
            // fallbacks built from the 5–15 K outer step bounds.
            if (double.IsNaN(DS.GeneralData.OuterExchanger.MinimumFlow))
            {
                if (OutdoorWaterFlowTmp < Calculator.CalcQmin(NominalWaterFlowTmp, COOLING_GEO_WATER_DT_MAX))
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MinWaterFlow_Condenser });
                }
            }
            else if (OutdoorWaterFlowTmp < DS.GeneralData.OuterExchanger.MinimumFlow)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MinWaterFlow_Condenser });
            }
            if (double.IsNaN(DS.GeneralData.OuterExchanger.MaximumFlow))
            {
                if (OutdoorWaterFlowTmp > Calculator.CalcQmax(NominalWaterFlowTmp, COOLING_GEO_WATER_DT_MIN))
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MaxWaterFlow_Condenser });
                }
            }
            else if (OutdoorWaterFlowTmp > DS.GeneralData.OuterExchanger.MaximumFlow)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MaxWaterFlow_Condenser });
            }

            // The filter term is added after the limit checks and uses the glycol-corrected flow.
            OutdoorDpTmp += detPCFA(waterFilter, OutdoorWaterFlowTmp);

            DS.Results.Cooling.Capacity = CapacityTmp;
            DS.Results.Cooling.Power = PowerTmp;
            DS.Results.Cooling.Current = CurrentTmp;
            DS.Results.Cooling.InnerExchanger.Flow = IndoorWaterFlowTmp;
            DS.Results.Cooling.OuterExchanger.Flow = OutdoorWaterFlowTmp;
            DS.Results.Cooling.OuterExchanger.PressureDrops = OutdoorDpTmp;
            // Status is set true even when messages were added; GetUnitData decides success from
            // the messages, not from this flag.
            DS.Results.Cooling.Status = true;
        }


        /// <summary>
        /// Follows calc_Cooling with the sides swapped: the outer side uses the evaporator factors
        /// and HEATING_GEO limits, the inner side the condenser factors and HEATING_USR limits.
        /// Locals named Indoor hold outer-side values and Outdoor hold inner-side values, as the
        /// final assignments show.
        /// </summary>
        private void calc_Heating()
        {
            int CapacityTmp = 0; // Heating capacity
            int PowerTmp = 0; // Power Input
            double CurrentTmp = 0;           // Current Consume
            int OutdoorWaterFlowTmp = 0;     // Outdoor's water flow
            int IndoorWaterFlowTmp = 0;      // Indoor's water flow
            int NominalWaterFlowTmp = 0;     // Nominal water flow
            double IndoorDpTmp = 0;          // Pressure Drops

            double glycCorrFreezPointHeating = 1; //Corrective coefficent on capacity for the frezee point
            double glycbCorrFreezPointHeating = 1; // Corrective coefficient on power for the frezee point
            double glycFlowCoefIndoor = 1; // Percentage of change on water flow
            double glycFlowCoefOutdoor = 1;  // Percentage of change on water flow
            double glycDropsCoefIndoor = 1; //Coefficient of pressure for the Indoor

            double a = 0, b = 0;

            double Tlim_evap;
            double Tlim_cond;

            glycolData unitData = new glycolData();
            glycCorrFreezPointHeating = 1.0;
            glycbCorrFreezPointHeating = 1.0;
            glycFlowCoefIndoor = 1.0;
            glycFlowCoefOutdoor = 1.0;
            glycDropsCoefIndoor = 1.0;

            // Inner glycol scales heating capacity, power and inner flow. It is read in Heating
            // mode at the inner outlet temperature.
            if (DS.Results.Heating.InnerExchanger.Glycol > 0)
            {
                unitData.OperatingMode = OperatingMode.Heating;
                unitData.Glycol = DS.Results.Cooling.InnerExchanger.GlycolType;
                unitData.GlycolPercentage = DS.Results.Heating.InnerExchanger.Glycol;

                glycCorrFreezPointHeating = unitData.GetCapacityCoefficient();
                glycbCorrFreezPointHeating = unitData.GetPowerCoefficient();
                glycFlowCoefIndoor = unitData.GetFlowCoefficient(DS.Results.Heating.InnerExchanger.OutletTemperature);

                DS.Results.Heating.InnerExchanger.Glycol = unitData.GlycolPercentage;
            }

            // Outer glycol, read in Cooling mode, changes only the outer flow and its pressure
            // drop.
            if (DS.Results.Heating.OuterExchanger.Glycol > 0)
            {
                unitData.OperatingMode = OperatingMode.Cooling;
                unitData.Glycol = DS.Results.Cooling.OuterExchanger.GlycolType;
                unitData.GlycolPercentage = DS.Results.Heating.OuterExchanger.Glycol;

                glycFlowCoefOutdoor = unitData.GetFlowCoefficient(DS.Results.Heating.OuterExchanger.OutletTemperature);
                glycDropsCoefIndoor = unitData.GetDropsCoefficient(DS.Results.Heating.OuterExchanger.OutletTemperature);

                DS.Results.Heating.OuterExchanger.Glycol = unitData.GlycolPercentage;
            }

            LoadPolyData(ePolyType.HeatingCapacity);
            // The outer outlet is passed first, just as the cooling call passes its
            // evaporator-side (inner) outlet first.
            if (!Calculator.CheckEnvelope(DS.Results.Heating.OuterExchanger.OutletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, LimitsBounds))
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.OutOfLimits });
            }
            // The defaults here are 10 °C outer and 35 °C inner; a is a factor on nominal heating
            // capacity.
            a = Calculator.CalculatePolynomial(HEATING_GEO_WATER_OUT, HEATING_USR_WATER_OUT, DS.Results.Heating.OuterExchanger.OutletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, PolyData);
            // The per-size override applies only at exactly 45 °C inner, 10 °C outer and a 5 K
            // outer step.
            if (DS.Results.Heating.InnerExchanger.OutletTemperature == 45.0 && DS.Results.Heating.OuterExchanger.OutletTemperature == 10.0 && DS.Results.Heating.OuterExchanger.ThermalStep == 5.0)
            {
                a = FanCoilFix(true, false, a);
            }
            if (a == 0)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.CapacityPower });
            }
            CapacityTmp = (int)(a * DS.GeneralData.Heating.Capacity * glycCorrFreezPointHeating);

            LoadPolyData(ePolyType.HeatingAbsorbed);
            b = Calculator.CalculatePolynomial(HEATING_GEO_WATER_OUT, HEATING_USR_WATER_OUT, DS.Results.Heating.OuterExchanger.OutletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, PolyData);
            if (DS.Results.Heating.InnerExchanger.OutletTemperature == 45.0 && DS.Results.Heating.OuterExchanger.OutletTemperature == 10.0 && DS.Results.Heating.OuterExchanger.ThermalStep == 5.0)
            {
                b = FanCoilFix(false, false, b);
            }
            if (b == 0)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.AbsorbedPower });
            }
            PowerTmp = (int)(b * DS.GeneralData.Heating.Power * glycbCorrFreezPointHeating);

            // A fixed outer flow gives a step from capacity − 0.95 × power, for example 12000 −
            // 0.95 × 2500 = 9625 W, checked against 3–10 K.
            if (DS.Results.Heating.OuterExchanger.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlow)
            {
                a = Calculator.CalcDTx((int)(CapacityTmp - PowerTmp * cnK), DS.Results.Heating.OuterExchanger.Flow);
                if (a < HEATING_GEO_WATER_DT_MIN || a > HEATING_GEO_WATER_DT_MAX)
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.DeltaT });
                }
                DS.Results.Heating.OuterExchanger.ThermalStep = a;
            }
            // The outer correction comes before the inner one, and the inner step is derived from
            // the already corrected capacity. Changing this order changes both results. The outer
            // correction is referenced to the 3 K default, which has its own set.
            if (DS.Results.Heating.OuterExchanger.ThermalStep != HEATING_GEO_WATER_DT)
            {
                CapacityTmp = (int)(CapacityTmp * Calculator.fcPf_Evap(DS.Results.Heating.OuterExchanger.ThermalStep, HEATING_GEO_WATER_DT));
                PowerTmp = (int)(PowerTmp * Calculator.fcPa_Evap(DS.Results.Heating.OuterExchanger.ThermalStep, HEATING_GEO_WATER_DT));
            }
            // The inner step comes from CapacityTmp alone, after the outer correction, and is
            // checked against 5–15 K.
            if (DS.Results.Heating.InnerExchanger.CalcMethod == WaterExchangerResultsData.CalcWith.WaterFlow)
            {
                a = Calculator.CalcDTx(CapacityTmp, DS.Results.Heating.InnerExchanger.Flow);
                if (a < HEATING_USR_WATER_DT_MIN || a > HEATING_USR_WATER_DT_MAX)
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.DeltaT });
                }
                DS.Results.Heating.InnerExchanger.ThermalStep = a;
            }
            // The inner correction uses the condenser factors relative to 5 K and is skipped at
            // the 5 K default.
            if (DS.Results.Heating.InnerExchanger.ThermalStep != HEATING_USR_WATER_DT)
            {
                CapacityTmp = (int)(CapacityTmp * Calculator.fcPf_Cond(DS.Results.Heating.InnerExchanger.ThermalStep, 5.0));
                PowerTmp = (int)(PowerTmp * Calculator.fcPa_Cond(DS.Results.Heating.InnerExchanger.ThermalStep, 5.0));
            }

            // Mean side temperatures: a 10 °C outer outlet with a 3 K step gives 11.5 °C, and a 35
            // °C inner outlet with 5 K gives 32.5 °C.
            Tlim_evap = DS.Results.Heating.OuterExchanger.OutletTemperature + DS.Results.Heating.OuterExchanger.ThermalStep / 2;
            Tlim_cond = DS.Results.Heating.InnerExchanger.OutletTemperature - DS.Results.Heating.InnerExchanger.ThermalStep / 2;

            CurrentTmp = Calculator.CalculateCurrent(PowerTmp, DS.GeneralData.Cooling.Power, DS.GeneralData.Cooling.Current);
            // The outer nominal flow carries nominal capacity − 0.95 × nominal power at the 3 K
            // default. It is the base for the outer fallback limits built from the 3–10 K bounds.
            NominalWaterFlowTmp = Calculator.CalcQx((int)(DS.GeneralData.Heating.Capacity - DS.GeneralData.Heating.Power * cnK), HEATING_GEO_WATER_DT, Tlim_evap);
            IndoorWaterFlowTmp = Calculator.CalcQx((int)(CapacityTmp - PowerTmp * cnK), DS.Results.Heating.OuterExchanger.ThermalStep, Tlim_evap);
            // The drop uses the outer exchanger's K coefficient on the flow before the glycol
            // factor, then the glycol drops factor.
            IndoorDpTmp = Calculator.CalcDPx(IndoorWaterFlowTmp, DS.GeneralData.OuterExchanger.Kcoefficient);
            IndoorWaterFlowTmp = (int)(IndoorWaterFlowTmp * glycFlowCoefOutdoor);
            IndoorDpTmp = IndoorDpTmp * glycDropsCoefIndoor;

            // The outer side is checked with the Evaporator messages, against the outer
            // exchanger's limits or their NaN fallbacks.
            if (double.IsNaN(DS.GeneralData.OuterExchanger.MinimumFlow))
            {
                if (IndoorWaterFlowTmp < Calculator.CalcQmin(NominalWaterFlowTmp, HEATING_GEO_WATER_DT_MAX))
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MinWaterFlow_Evaporator });
                }
            }
            else if (IndoorWaterFlowTmp < DS.GeneralData.OuterExchanger.MinimumFlow)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MinWaterFlow_Evaporator });
            }
            if (double.IsNaN(DS.GeneralData.OuterExchanger.MaximumFlow))
            {
                if (IndoorWaterFlowTmp > Calculator.CalcQmax(NominalWaterFlowTmp, HEATING_GEO_WATER_DT_MIN))
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MaxWaterFlow_Evaporator });
                }
            }
            else if (IndoorWaterFlowTmp > DS.GeneralData.OuterExchanger.MaximumFlow)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MaxWaterFlow_Evaporator });
            }

            // The inner nominal flow comes from nominal heating capacity at the 5 K default. The
            // inner side uses the Condenser messages.
            NominalWaterFlowTmp = Calculator.CalcQx(DS.GeneralData.Heating.Capacity, HEATING_USR_WATER_DT, Tlim_cond);
            OutdoorWaterFlowTmp = Calculator.CalcQx(CapacityTmp, DS.Results.Heating.InnerExchanger.ThermalStep, Tlim_cond);
            OutdoorWaterFlowTmp = (int)(OutdoorWaterFlowTmp * glycFlowCoefIndoor);
            if (double.IsNaN(DS.GeneralData.InnerExchanger.MinimumFlow))
            {
                if (OutdoorWaterFlowTmp < Calculator.CalcQmin(NominalWaterFlowTmp, HEATING_USR_WATER_DT_MAX))
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MinWaterFlow_Condenser });
                }
            }
            else if (OutdoorWaterFlowTmp < DS.GeneralData.InnerExchanger.MinimumFlow)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MinWaterFlow_Condenser });
            }
            if (double.IsNaN(DS.GeneralData.InnerExchanger.MaximumFlow))
            {
                if (OutdoorWaterFlowTmp > Calculator.CalcQmax(NominalWaterFlowTmp, HEATING_USR_WATER_DT_MIN))
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MaxWaterFlow_Condenser });
                }
            }
            else if (OutdoorWaterFlowTmp > DS.GeneralData.InnerExchanger.MaximumFlow)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MaxWaterFlow_Condenser });
            }

            // The filter term goes on the outer drop only; this method sets no inner pressure
            // drop.
            IndoorDpTmp += detPCFA(waterFilter, IndoorWaterFlowTmp);

            DS.Results.Heating.Capacity = CapacityTmp;
            DS.Results.Heating.Power = PowerTmp;
            DS.Results.Heating.Current = CurrentTmp;
            // Indoor locals are written to the outer exchanger and Outdoor locals to the inner
            // one.
            DS.Results.Heating.OuterExchanger.Flow = IndoorWaterFlowTmp;
            DS.Results.Heating.OuterExchanger.PressureDrops = IndoorDpTmp;
            DS.Results.Heating.InnerExchanger.Flow = OutdoorWaterFlowTmp;
            DS.Results.Heating.Status = true;
        }


        /// <summary>
        /// Returns a fixed per-size factor in place of the polynomial result. The table is picked
        /// by capacity or power, cooling or heating, and whether power_supply is M. The M tables
        /// hold three sizes, the others five.
        /// </summary>
        private double FanCoilFix(bool Capacity, bool Cooling, double realCoeff)
        {
            int SizeIndex;
            // Every branch below assigns a table, so the null start is never indexed.
            double[] aCoeff = null;

            if (Capacity)
            {
                if (Cooling)
                {
                    if (unitConfig.IsValue("power_supply", "M"))
                    {
                        aCoeff = new double[3] { 0.713793103, 0.751428571, 0.752205882 };
                    }
                    else
                    {
                        aCoeff = new double[5] { 0.751764706, 0.812871287, 0.751824818, 0.751685393, 0.751724138 };
                    }
                }
                else
                {
                    if (unitConfig.IsValue("power_supply", "M"))
                    {
                        aCoeff = new double[3] { 0.989473684, 0.956701031, 0.990243902 };
                    }
                    else
                    {
                        aCoeff = new double[5] { 0.989473684, 0.956565657, 0.956097561, 0.990243902, 0.956451613 };
                    }
                }
            }
            else
            {
                if (Cooling)
                {
                    if (unitConfig.IsValue("power_supply", "M"))
                    {
                        aCoeff = new double[3] { 1.005882353, 1.005, 1.004 };
                    }
                    else
                    {
                        aCoeff = new double[5] { 1.00625, 1.010526316, 1.004166667, 1.006060606, 1.005714286 };
                    }
                }
                else
                {
                    if (unitConfig.IsValue("power_supply", "M"))
                    {
                        aCoeff = new double[3] { 1.38125, 1.295, 1.25 };
                    }
                    else
                    {
                        aCoeff = new double[5] { 1.29375, 1.294736842, 1.25, 1.25, 1.25 };
                    }
                }
            }

            // SizeIndex selects the entry; for example, index 1 returns the second value. −1, or
            // an index at or past the table length (3 or more for M, 5 or more otherwise), returns
            // realCoeff unchanged.
            SizeIndex = unitConfig.SizeIndex;
            if (SizeIndex != -1 && SizeIndex < aCoeff.Length)
            {
                return aCoeff[SizeIndex];
            }

            return realCoeff;
        }


        // Calcolo prevalenza utile -----------------------------------------
        private void calcPrev()
        {
            // Computes the available head for each exchanger and the pump absorbed power that
            // GetUnitData adds to the totals.
            double a = 0, b = 0;
            ISDIAGRAMS Diag;
            coolOuterAbsPower = 0;
            coolInnerAbsPower = 0;
            heatOuterAbsPower = 0;
            heatInnerAbsPower = 0;
            // Pump curves are read for the unit's size with the "7" argument. A failed read adds a
            // Generic message and skips the head calculations.
            bool curveRead = wLetturaCurva(unitCode, unitConfig.GetKey("size"), string.Empty, out Diag, "7");
            if (!curveRead)
            {
                DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.None, message = eCalcMessages.Generic });
            }

            // Pump entries are appended: one inner pump per mode, plus outer pumps only when
            // application is not V.
            DS.Results.Cooling.InnerPumps.Add(new pumpData());
            DS.Results.Heating.InnerPumps.Add(new pumpData());
            if (!unitConfig.IsValue("application", "V"))
            {
                DS.Results.Cooling.OuterPumps.Add(new pumpData());
                DS.Results.Heating.OuterPumps.Add(new pumpData());
            }

            if (curveRead && DS.Results.Cooling.ToDo)
            {
                // pump 1
                polyfit.Init();
                // Pump 1 curve: three points with x from C[1,1,n] and y from C[1,2,n], n = 1 to 3.
                // The Init call just above clears the points of any earlier fit.
                polyfit.XYAdd(Diag.Curv.C[1, 1, 1], Diag.Curv.C[1, 2, 1]);
                polyfit.XYAdd(Diag.Curv.C[1, 1, 2], Diag.Curv.C[1, 2, 2]);
                polyfit.XYAdd(Diag.Curv.C[1, 1, 3], Diag.Curv.C[1, 2, 3]);

                // Indoor
                b = DS.Results.Cooling.InnerExchanger.Flow;
                // The same flow limits, XMin[3] and XMax[3], apply to both pumps and both modes.
                if (b < Diag.Curv.XMin[3])
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MinWaterFlow_Pump });
                }
                if (b > Diag.Curv.XMax[3])
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MaxWaterFlow_Pump });
                }
                // Available head is the curve value at the exchanger flow less the filter term. A
                // negative head is flagged but still stored, rounded to one decimal.
                a = (polyfit.RegVal(b) - detPCFA(waterFilter, b));
                if (a < 0)
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.EffectivePressure_Pump });
                }
                DS.Results.Cooling.InnerExchanger.EffectivePressure = Math.Round(a, 1);

                // Absorbed power is cast from C[3,2,1], and the outer pump below reads the same
                // cell.
                coolInnerAbsPower = (int)Diag.Curv.C[3, 2, 1];

                // With application V there is no outer pump, matching the entries added above.
                if (!unitConfig.IsValue("application", "V"))
                {
                    // pump 2
                    polyfit.Init();
                    // Pump 2 uses row 2 of C in the same way, with the outer exchanger flow.
                    polyfit.XYAdd(Diag.Curv.C[2, 1, 1], Diag.Curv.C[2, 2, 1]);
                    polyfit.XYAdd(Diag.Curv.C[2, 1, 2], Diag.Curv.C[2, 2, 2]);
                    polyfit.XYAdd(Diag.Curv.C[2, 1, 3], Diag.Curv.C[2, 2, 3]);

                    // Outdoor
                    b = DS.Results.Cooling.OuterExchanger.Flow;
                    if (b < Diag.Curv.XMin[3])
                    {
                        DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MinWaterFlow_Pump });
                    }
                    if (b > Diag.Curv.XMax[3])
                    {
                        DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.MaxWaterFlow_Pump });
                    }
                    a = (polyfit.RegVal(b) - detPCFA(waterFilter, b));
                    if (a < 0)
                    {
                        DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Cooling, message = eCalcMessages.EffectivePressure_Pump });
                    }
                    DS.Results.Cooling.OuterExchanger.EffectivePressure = Math.Round(a, 1);

                    coolOuterAbsPower = (int)Diag.Curv.C[3, 2, 1];
                }
            }

            // Heating repeats the cooling sequence on the heating flows. The fit is rebuilt
            // because polyfit still holds the last pump's points.
            if (curveRead && DS.Results.Heating.ToDo)
            {
                // pump 1
                polyfit.Init();
                polyfit.XYAdd(Diag.Curv.C[1, 1, 1], Diag.Curv.C[1, 2, 1]);
                polyfit.XYAdd(Diag.Curv.C[1, 1, 2], Diag.Curv.C[1, 2, 2]);
                polyfit.XYAdd(Diag.Curv.C[1, 1, 3], Diag.Curv.C[1, 2, 3]);

                // Indoor
                b = DS.Results.Heating.InnerExchanger.Flow;
                if (b < Diag.Curv.XMin[3])
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MinWaterFlow_Pump });
                }
                if (b > Diag.Curv.XMax[3])
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MaxWaterFlow_Pump });
                }
                a = (polyfit.RegVal(b) - detPCFA(waterFilter, b));
                if (a < 0)
                {
                    DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.EffectivePressure_Pump });
                }
                DS.Results.Heating.InnerExchanger.EffectivePressure = Math.Round(a, 1);

                heatInnerAbsPower = (int)Diag.Curv.C[3, 2, 1];

                if (!unitConfig.IsValue("application", "V"))
                {
                    // pump 2
                    polyfit.Init();
                    polyfit.XYAdd(Diag.Curv.C[2, 1, 1], Diag.Curv.C[2, 2, 1]);
                    polyfit.XYAdd(Diag.Curv.C[2, 1, 2], Diag.Curv.C[2, 2, 2]);
                    polyfit.XYAdd(Diag.Curv.C[2, 1, 3], Diag.Curv.C[2, 2, 3]);

                    // Outdoor
                    b = DS.Results.Heating.OuterExchanger.Flow;
                    if (b < Diag.Curv.XMin[3])
                    {
                        DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MinWaterFlow_Pump });
                    }
                    if (b > Diag.Curv.XMax[3])
                    {
                        DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.MaxWaterFlow_Pump });
                    }
                    a = (polyfit.RegVal(b) - detPCFA(waterFilter, b));
                    if (a < 0)
                    {
                        DS.Messages.Add(new CalculationMessage() { where = eCalcWhere.Heating, message = eCalcMessages.EffectivePressure_Pump });
                    }
                    DS.Results.Heating.OuterExchanger.EffectivePressure = Math.Round(a, 1);

                    heatOuterAbsPower = (int)Diag.Curv.C[3, 2, 1];
                }
            }
        }


        // Parametri polinomi di calcolo
        private void LoadPolyData(ePolyType unitType)
        {
            // Fills the ten shared PolyData coefficients for the requested curve. An ePolyType
            // outside these four cases leaves the previous coefficients in place.
            switch (unitType)
            {
                //raffredamento
                case ePolyType.CoolingCapacity:
                    PolyData[0] = 831.60733495199;
                    PolyData[1] = -6.01724329246044;
                    PolyData[2] = 31.1203441502985;
                    PolyData[3] = -0.018812883839383;
                    PolyData[4] = -0.325266240421163;
                    PolyData[5] = 0.056228916731604;
                    PolyData[6] = -5.90579894562178E-05;
                    PolyData[7] = 0.000820487092154267;
                    PolyData[8] = 0.00121381501473696;
                    PolyData[9] = 0.00186009294836591;
                    break;

                case ePolyType.CoolingAbsorbed:
                    PolyData[0] = 570.760677140948;
                    PolyData[1] = -8.10411743040914;
                    PolyData[2] = 2.30133718584057;
                    PolyData[3] = 0.721923227339727;
                    PolyData[4] = -0.350076888734730;
                    PolyData[5] = 0.399621587491908;
                    PolyData[6] = -0.00301864452287666;
                    PolyData[7] = 0.00490226001121619;
                    PolyData[8] = -0.00805137512046581;
                    PolyData[9] = -0.00303446024227214;
                    break;


                //riscaldamento
                case ePolyType.HeatingCapacity:
                    PolyData[0] = 1045.28844493528;
                    PolyData[1] = -6.84590760341076;
                    PolyData[2] = 34.5241658758787;
                    PolyData[3] = 0.0663414322276394;
                    PolyData[4] = -0.294456057331698;
                    PolyData[5] = 0.502510288676616;
                    PolyData[6] = -0.000429498932423311;
                    PolyData[7] = 0.00169485241840866;
                    PolyData[8] = -0.00824718285822582;
                    PolyData[9] = -0.000142487770899355;
                    break;

                case ePolyType.HeatingAbsorbed:
                    PolyData[0] = 658.455912059146;
                    PolyData[1] = -12.4525368368522;
                    PolyData[2] = 11.2601328850416;
                    PolyData[3] = 0.834925306506327;
                    PolyData[4] = -0.760995178038111;
                    PolyData[5] = -0.208728188858763;
                    PolyData[6] = -0.00533099529271181;
                    PolyData[7] = 0.00953492133224984;
                    PolyData[8] = 0.00415311149336102;
                    PolyData[9] = 0.00323492774478362;
                    break;
            }

            // The envelope bounds are the same for every curve type and are rewritten on each
            // call. CheckEnvelope reads them as two rows by ten columns.
            LimitsBounds[0, 0] = -6; LimitsBounds[1, 0] = 25;
            LimitsBounds[0, 1] = -6; LimitsBounds[1, 1] = 45;
            LimitsBounds[0, 2] = 4; LimitsBounds[1, 2] = 55;
            LimitsBounds[0, 3] = 18; LimitsBounds[1, 3] = 55;
            LimitsBounds[0, 4] = 18; LimitsBounds[1, 4] = 25;
            LimitsBounds[0, 5] = 999999; LimitsBounds[1, 5] = 999999;
            LimitsBounds[0, 6] = 999999; LimitsBounds[1, 6] = 999999;
            LimitsBounds[0, 7] = 999999; LimitsBounds[1, 7] = 999999;
            LimitsBounds[0, 8] = 999999; LimitsBounds[1, 8] = 999999;
            LimitsBounds[0, 9] = 999999; LimitsBounds[1, 9] = 999999;
        }


        // Variabili locali -------------------------------------------------
        private double[] PolyData = new double[10];
        /// <summary>
        /// PolyData and LimitsBounds are shared by LoadPolyData, CheckEnvelope and
        /// CalculatePolynomial. No method keeps its own copy, so each LoadPolyData call replaces
        /// the previous values.
        /// </summary>
        private double[,] LimitsBounds = new double[2, 10];
        private string oldComCode = string.Empty; // usato per ottimizzazione nella chiamata ripetuta sullo stesso codice comerciale
        /// <summary>
        /// One fit object is reused for every pump; calcPrev calls Init before adding each pump's
        /// points.
        /// </summary>
        private PolyCalc polyfit = new PolyCalc();
    }
}
