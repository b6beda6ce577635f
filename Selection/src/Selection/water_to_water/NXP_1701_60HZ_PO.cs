/*
 * Selects and rates one water-to-water polyvalent unit from its commercial code. Init stores the
 * engine and the selection type, then Setup fills the outlet-temperature and
 * temperature-difference limits that every later step reads. GetUnitData loads unit data into the
 * shared DS structure once per commercial code: it picks the voltage, loads values, pumps and the
 * EER diagram, and can then run calcWorkingModes. calcWorkingModes turns those limits, exchanger
 * data, polynomials and envelopes into calculator inputs and writes the results back into DS. When
 * the engine is not linked, several public methods reset the engine's commercial code, so
 * GetUnitData sets it again before it reads anything.
 */
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.partLoad;
using System;
using System.Collections.Generic;
using System.Linq;
using zentaVio;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    /// <summary>
    /// Uses fields it does not declare here (DS, unitConfig, unitCode, isEngineLinked, the limit
    /// constants) as shared state between calls.
    /// </summary>
    class NXP_1701_60HZ_PO : _Base
    {
        /// <summary>
        /// Commercial code whose data DS currently holds. An empty value forces the next
        /// GetUnitData call to reload everything.
        /// </summary>
        private string oldComCode = string.Empty;

        private string unitVersion;
        /// <summary>
        /// Chosen from the power_supply key in GetUnitData. It is passed to the pump lookups and to
        /// the calculator.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Always set to the same value as unitVolt. It is passed separately to the calculator as
        /// the nominal voltage.
        /// </summary>
        private int nominalVolt;
        /// <summary>
        /// In Checking mode, the heating outlet limits come from the loaded envelopes instead of
        /// the fixed constants.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Loaded per size from the generic diagram. Only element 0 is used, as IPLV.
        /// </summary>
        private double[] EERs;

        /// <summary>
        /// The ".NA" suffix is stripped only from unitCode, which is used for database lookups; the
        /// engine receives the full code. BindToMatches is true only in Checking mode.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // Not linked means this object owns the engine, so its methods may overwrite the
            // engine's commercial code.
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// The selection type comes from converting BindToMatches: false becomes enum value 0 and
        /// true becomes 1. This is the reverse of the mapping in the other Init, so it depends on
        /// Checking having value 1.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            selType = (eSelectionType)Convert.ToInt32(engine.BindToMatches);
            unitConfig = engine;
            // Linked means the caller controls the engine's commercial code, so the methods below
            // leave it unchanged.
            isEngineLinked = true;
            Setup();
        }

        private void Setup()
        {
            // parametri del calcolatore
            COOLING_GEO_WATER_OUT_MIN = 20.0;
            COOLING_GEO_WATER_OUT_MAX = 60.0;
            COOLING_GEO_WATER_OUT = 35.0;
            COOLING_GEO_WATER_DT_MIN = 2.0;
            COOLING_GEO_WATER_DT_MAX = 20.0;
            COOLING_GEO_WATER_DT = 5.0;

            COOLING_USR_WATER_OUT_MIN = 4.0;
            COOLING_USR_WATER_OUT_MAX = 18.0;
            COOLING_USR_WATER_OUT = 6.7;
            COOLING_USR_WATER_DT_MIN = 3.0;
            COOLING_USR_WATER_DT_MAX = 15.0;
            COOLING_USR_WATER_DT = 5.56;

            HEATING_GEO_WATER_OUT_MIN = -8.0;
            // The heating limits reuse the cooling limits of the other side. For example, the
            // heating geo outlet maximum becomes the cooling user maximum of 18.0.
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 5.0;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 5.0;

            // The heating user outlet range becomes 20.0–60.0, copied from the cooling geo side.
            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45.0;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5.0;

            RECOVERY_WATER_OUT_MIN = 40.0;
            RECOVERY_WATER_OUT_MAX = 55.0;
            RECOVERY_WATER_OUT = 45.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            // informazioni aggiuntive
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.Polyvalent;
            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Takes one of two paths. For a cached code, it reconciles unitDS with DS and stops early
        /// if DS already holds messages. For a new code, it parses, loads and caches the data.
        /// Either path can then recalculate, update the working weight and set IPLV.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {

            if (oldComCode == unitDS.CommercialCode)
            {
                // Other public methods may have set a different code on an unlinked engine, so the
                // cached code is set again before the reconciliation.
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
                // compilazione dati
                DS = unitDS;
                // The code is cached only after loading has succeeded, so a failed parse or load is
                // retried on the next call with the same code.
                oldComCode = string.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }
                // Reading the size key exposes any parse failure. On failure the method returns
                // false with oldComCode still empty.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }
                unitVersion = unitConfig.ReadDbSearchVersion();

                DS.ClearData();
                // Maps the power_supply key to volts; for example, "8" gives 575. Any other value,
                // including an empty one, falls back to 460.
                switch (unitConfig.GetKey("power_supply"))
                {
                    // 6 = 230/1
                    case "6":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    // 8 = 575/3
                    case "8":
                        unitVolt = 575;
                        nominalVolt = 575;
                        break;
                    // 9 = 208-230/3
                    case "9":
                        unitVolt = 208;
                        nominalVolt = 208;
                        break;
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }

                // The database version string is built from the user and recovery pump keys. If
                // loading fails, the method returns false and nothing is cached, so the next call
                // retries.
                if (!DS.LoadValues(unitConfig.GetKey("power_supply"), string.Empty, string.Empty, "D", "D", string.Empty, unitConfig.GetKey("power_supply"), string.Empty, BuildDbVersion(unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_rec")), string.Empty, false))
                {
                    return false;
                }

                // Gives "WaterFrames_Small.jpg" when the technical space is empty and
                // "WaterFrames_Small_SP.jpg" otherwise.
                DS.GeneralData.Dimensions.DrawingName = $"WaterFrames_Small{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                // Must run after LoadValues, because it adds pump currents to the electrical
                // values loaded there. It runs once per load, so the additions do not pile up.
                loadPlumbingData();
                EERs = zentaVio.Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");
                oldComCode = unitDS.CommercialCode;
            }

            if (CalculateToo) //Optionals might change, but we do not want to re-calculate if not needed
            {
                // Reads the pump lists and exchanger temperatures already in DS.Results, so it
                // depends on the loading above.
                calcWorkingModes();
            }

            // Runs only when the empty weight and all three exchanger contents are positive. Each
            // content is cast to int, which truncates it. For example, 1200 + 30.7 + 25.2 + 18.9
            // gives 1200 + 30 + 25 + 18 = 1273.
            if (DS.GeneralData.Weight_empty > 0 & DS.GeneralData.OuterExchanger.Content > 0 & DS.GeneralData.InnerExchanger.Content > 0 & DS.GeneralData.RecoveryExchanger.Content > 0)
            {
                DS.GeneralData.Weight_working = DS.GeneralData.Weight_empty + (int)DS.GeneralData.OuterExchanger.Content + (int)DS.GeneralData.InnerExchanger.Content + (int)DS.GeneralData.RecoveryExchanger.Content;
            }

            // IPLV is taken from the diagram only when it is nonzero and both pump_user and
            // pump_geo are "°".
            if (EERs[0] != 0 && unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
            {
                unitDS.GeneralData.Cooling.IPLV = EERs[0];
            }

            unitDS = DS;
            // Messages that are not errors do not make the result false.
            return !DS.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            return false;
        }

        /// <summary>
        /// Ignores mode and always returns "H" and "°". An uninitialised object or a code that
        /// fails to parse returns two empty strings. An unlinked engine also has its commercial
        /// code changed as a side effect.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string gasType = "H";
            string airiaType = "°";

            return Tuple.Create(gasType, airiaType);
        }

        /// <summary>
        /// Expects at least four controls: indexes 0 and 2 are heating geo outlets, and 1 and 3 are
        /// heating user outlets. A shorter list makes the List indexer throw.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateHeatGeoTwout(ctrls[0]);

            UpdateHeatUsrTwout(ctrls[1]);

            UpdateHeatGeoTwout(ctrls[2]);

            UpdateHeatUsrTwout(ctrls[3]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            // Always true for an unlinked engine, since its code was just set. A linked engine
            // holding another code falls back to the base implementation.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        #region helpers

        /// <summary>
        /// The value is rounded to 5 decimals before the range check. A value outside the range is
        /// reset to the default, not clamped. For example, 19 with the fixed range -8..18 becomes
        /// 5.0, and the bounds become -8..18.
        /// </summary>
        private void UpdateHeatGeoTwout(control_item tbox)
        {
            double limitMin = HEATING_GEO_WATER_OUT_MIN;
            double limitMax = HEATING_GEO_WATER_OUT_MAX;
            double limitDefault = HEATING_GEO_WATER_OUT;
            double value = Math.Round(tbox.value, 5);
            // gestione limiti per il checking
            if (selType == eSelectionType.Checking)
            {
                // dalla polinomiale di riscaldamento...
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Heating);
                // gestisco i limiti
                limitMin = envelopes.Min(envelope => envelope.MinX());
                // In Checking mode, the range spans all heating envelopes along X. An empty
                // envelope list makes Min throw InvalidOperationException.
                limitMax = envelopes.Max(envelope => envelope.MaxX());
            }
            // correggo eventuali anomalie
            if (value < limitMin | value > limitMax)
            {
                tbox.value = limitDefault;
            }
            tbox.minimum_value = limitMin;
            tbox.maximum_value = limitMax;
        }

        /// <summary>
        /// Same as UpdateHeatGeoTwout but uses the envelopes' Y range and the user defaults. For
        /// example, 62 with the fixed range 20..60 is reset to 45.0.
        /// </summary>
        private void UpdateHeatUsrTwout(control_item tbox)
        {
            double limitMin = HEATING_USR_WATER_OUT_MIN;
            double limitMax = HEATING_USR_WATER_OUT_MAX;
            double limitDefault = HEATING_USR_WATER_OUT;
            double value = Math.Round(tbox.value, 5);
            // gestione limiti per il checking
            if (selType == eSelectionType.Checking)
            {
                // dalla polinomiale di riscaldamento...
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Heating);
                // gestisco i limiti
                limitMin = envelopes.Min(envelope => envelope.MinY());
                limitMax = envelopes.Max(envelope => envelope.MaxY());
            }
            // correggo eventuali anomalie
            if (value < limitMin | value > limitMax)
            {
                tbox.value = limitDefault;
            }
            tbox.minimum_value = limitMin;
            tbox.maximum_value = limitMax;
        }

        /// <summary>
        /// Builds cooling, heating, optional heating-with-cooling and recovery inputs, runs the
        /// calculator on DS and collects its messages. When a mode already has inner pumps,
        /// Kcoefficient2 is used for that exchanger instead of Kcoefficient.
        /// </summary>
        private void calcWorkingModes()
        {
            // calcolatore
            WaterToWater calc;

            // variabili di appoggio
            WaterToWater.UnitInfo dataCooling = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo dataHeatingCool = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo dataHeating = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo dataRecovery = new WaterToWater.UnitInfo();

            // parametri raffrescamento
            dataCooling.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            dataCooling.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            dataCooling.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            dataCooling.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            dataCooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            dataCooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            dataCooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            dataCooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            dataCooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
            dataCooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            dataCooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            if (DS.Results.Cooling.InnerPumps.Count > 0)
            {
                dataCooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient2;
            }
            else
            {
                dataCooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            }
            dataCooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            dataCooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            dataCooling.Capacity = DS.GeneralData.Cooling.Capacity;
            dataCooling.Power = DS.GeneralData.Cooling.Power;
            dataCooling.Current = DS.GeneralData.Cooling.Current;
            dataCooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            dataCooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            dataCooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // parametri riscaldamento
            dataHeating.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            dataHeating.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            dataHeating.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            dataHeating.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            dataHeating.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            dataHeating.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            dataHeating.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            dataHeating.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            dataHeating.inner_exchanger.DT = HEATING_USR_WATER_DT;
            dataHeating.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            dataHeating.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            if (DS.Results.Heating.InnerPumps.Count > 0)
            {
                dataHeating.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient2;
            }
            else
            {
                dataHeating.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            }
            dataHeating.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            dataHeating.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            dataHeating.Capacity = DS.GeneralData.Heating.Capacity;
            dataHeating.Power = DS.GeneralData.Heating.Power;
            dataHeating.Current = DS.GeneralData.Heating.Current;
            dataHeating.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            dataHeating.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            dataHeating.envelopes = loadEnvelopes(eCalcWhere.Heating);

            // With plant_type "2", JollyData keeps a copy of the heating results, and heating
            // results take the recovery exchangers and pumps. Otherwise, there is no
            // heating-cooling input and recovery results become a copy of heating.
            if (unitConfig.IsValue("plant_type", "2"))
            {
                DS.Results.JollyData = DS.Results.Heating.DeepCopy();
                dataHeatingCool = dataHeating.DeepCopy();
                DS.Results.Heating.OuterExchanger = DS.Results.Recovery.OuterExchanger.DeepCopy();
                DS.Results.Heating.InnerExchanger = DS.Results.Recovery.InnerExchanger.DeepCopy();
                DS.Results.Heating.InnerPumps = DS.Results.Recovery.InnerPumps.DeepCopy();
            }
            else
            {
                dataHeatingCool = null;
                DS.Results.Heating.InnerPumps = DS.Results.Recovery.InnerPumps.DeepCopy();
                DS.Results.Recovery = DS.Results.Heating.DeepCopy();
            }

            // parametri recupero
            dataRecovery.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
            dataRecovery.Capacity = DS.GeneralData.Recovery.Capacity;
            dataRecovery.Power = DS.GeneralData.Recovery.Power;
            dataRecovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
            dataRecovery.inner_exchanger.DT = RECOVERY_WATER_DT;
            dataRecovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
            dataRecovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
            if (DS.Results.Recovery.InnerPumps.Count > 0)
            {
                dataRecovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient2;
            }
            else
            {
                dataRecovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
            }
            dataRecovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
            dataRecovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;

            // avvio il calcolo
            calc = new WaterToWater(dataCooling, dataHeatingCool, dataHeating, dataRecovery, null, nominalVolt, unitVolt, DS.CalculationRule);

            calc.IsPolyvalent = true;
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            calc.Run(DS);
            // raccolgo tutti i messaggi prodotti
            DS.Messages.AddRange(calc.Messages);
        }

        /// <summary>
        /// Picks the outlet temperature for the polynomial from the current results: the outer
        /// exchanger for cooling and heating, the inner exchanger for recovery. Any other type
        /// passes NaN.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double outletTemperature;
            // Passing the engine's own current code means an unlinked engine is re-set to the same
            // code, so the state is unchanged.
            Tuple<string, string> polySearchKeys = PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    outletTemperature =
                        WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;

                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    outletTemperature =
                        WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;

                case ePolyType.TotalRecoveryCapacity:
                case ePolyType.RecoveryAbsorbed:
                    outletTemperature =
                        WaterToWater.CalculatePolynomialOutletWater(DS.Results.Recovery.InnerExchanger.InletTemperature, DS.Results.Recovery.InnerExchanger.OutletTemperature, RECOVERY_WATER_DT, DS.Results.Recovery.InnerExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;

                default:
                    outletTemperature = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polySearchKeys.Item1, polySearchKeys.Item2, unitType, 0, outletTemperature);
        }

        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            // When application is "°", cooling envelopes are returned even when heating was
            // requested. The application key is also part of the lookup.
            if (unitConfig.IsValue("application", "°"))
            {
                operationMode = eCalcWhere.Cooling;
            }

            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }

        /// <summary>
        /// Returns early when both pump_user and pump_rec are "°", leaving the pump lists and
        /// currents as loaded. Heating pumps copy the cooling list for plant_type "2" and the
        /// recovery list otherwise.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_rec", "°"))
            {
                return;
            }
            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Recovery.InnerPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("pump_rec"), unitVolt);
            if (unitConfig.IsValue("plant_type", "2"))
            {
                DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            }
            else
            {
                DS.Results.Heating.InnerPumps = DS.Results.Recovery.InnerPumps.DeepCopy();
            }
            // Adds each pump's maximum current only to ratings that are already positive. For
            // example, FLA 40 with two 2.5 A pumps becomes 45, while an MOP of 0 stays 0. The
            // heating list is a copy, so it is not counted.
            foreach (pumpData pump in DS.Results.Cooling.InnerPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }

                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }

                if (DS.GeneralData.Electrics.MCA > 0)
                {
                    DS.GeneralData.Electrics.MCA += pump.MaximumInputCurrent;
                }

                if (DS.GeneralData.Electrics.MOP > 0)
                {
                    DS.GeneralData.Electrics.MOP += pump.MaximumInputCurrent;
                }
            }
            foreach (pumpData pump in DS.Results.Recovery.InnerPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }

                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }

                if (DS.GeneralData.Electrics.MCA > 0)
                {
                    DS.GeneralData.Electrics.MCA += pump.MaximumInputCurrent;
                }

                if (DS.GeneralData.Electrics.MOP > 0)
                {
                    DS.GeneralData.Electrics.MOP += pump.MaximumInputCurrent;
                }
            }

            // The message is marked not clearable, so it stays with the results.
            if (!DS.Results.hasPumps())
            {
                // pompa non compatibile con associazione
                DS.Messages.Add(new CalculationMessage
                {
                    message = eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }

        #endregion

    }
}
