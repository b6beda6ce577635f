/*
 * Sets up, loads and rates one water-to-water unit, in cooling, heating and heat-recovery modes.
 * Init either builds a configuration engine from a commercial code or takes an already linked one,
 * and Setup writes the default water limits and unit info. GetUnitData parses the code and loads
 * the stored data into DS, once per code, caching the code in oldComCode. It then sets the
 * refrigerant for the XP10 option and calls calcWorkingModes, which builds mode descriptions from
 * fixed polynomials and one envelope and runs the WaterToWater calculator on DS. IsTooLong,
 * TechnicalDocument and GetNotes read DS, so they depend on an earlier GetUnitData call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zentaVio;
using PageDocument;
using static PageDocument.Document;
using System.Runtime.CompilerServices;

using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

using static Aldenex.ChillerSelector.Calculator.CoolingCircuitType;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using static zentaVio.Generic;

namespace Selection.water_to_water
{
    class HWF_CO : _Base
    {
        /// <summary>
        /// Filled from the configuration database search version in GetUnitData, and used again for
        /// the ESEER curve lookup.
        /// </summary>
        string unitVersion;
        /// <summary>
        /// Both voltages are chosen from the power_supply key in GetUnitData and handed to the
        /// WaterToWater calculator.
        /// </summary>
        int unitVolt;
        int nominalVolt;

        eSelectionType selType;
        /// <summary>
        /// Commercial code whose data currently sits in DS; it stays empty until a load fully
        /// succeeds, so the next call reloads.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Refrigerant read from the loaded data, kept so it can be restored after the XP10 option
        /// has overwritten GasType with R513A.
        /// </summary>
        GasTypes standardGasType ;
        /// <summary>
        /// BindToMatches is switched on only for checking selections; with isEngineLinked false,
        /// later calls push each commercial code into the private engine themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code )
        {
            unitCode = "HWF";
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);

            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
            return;
        }

        /// <summary>
        /// The selection type is rebuilt from the engine's BindToMatches flag, true giving enum
        /// value 1 and false value 0; the engine's commercial code is left as the owner set it.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = "HWF";
            selType = (eSelectionType)(engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
            return;
        }

        /// <summary>
        /// Defaults, minimums and maximums are in degrees for outlet temperatures and thermal
        /// steps; heating's source side reuses the cooling user limits, for example -8 to 16 outlet
        /// and 3 to 10 step, while heating's user side reuses the cooling source limits of 20 to 60
        /// and 3 to 20.
        /// </summary>
        private void Setup()
        {
            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 60;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;
           
            COOLING_USR_WATER_OUT_MIN = -8;
            COOLING_USR_WATER_OUT_MAX = 16;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3;

            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Families.WaterCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;
            
            UnitInfo.IsGasReversible = false;

            // A unit code ending in ".UE" is the heating-only variant, so the cooling mode is
            // barred here and later in GetUnitData and GetNotes.
            if (unitConfig.UnitCode.EndsWith(".UE"))
                UnitInfo.NotAllowedOperatingMode = NotAllowedOperatingModes.Cooling;
        }

        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: nothing is reparsed or reloaded, and with
            // CalculateToo the caller's structure and the cached DS go through
            // ClearAndCopyDataButKeepingPumps; if DS then holds messages, they are handed back and
            // the call fails.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if(CalculateToo)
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
                // A new code makes the caller's structure the working DS; oldComCode is cleared
                // first so a failed parse or load leaves nothing cached.
                DS = unitDS;
                oldComCode = string.Empty;

                //if there is no engine, by now the commercial code is completely parsed
                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;

                DS.UnitSize = unitConfig.GetKey("size");
                // On a parse error the method returns before DS is cleared or loaded. No code is
                // cached until the data has loaded, so the next call parses again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                unitVersion = unitConfig.ReadDbSearchVersion();
                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // Supply keys "5" and "9" give a 500 V unit rated against 400 V nominal; any other
                // key gives 400 V for both.
                var volt = unitConfig.GetKey("power_supply");
                if (volt == "5" || volt == "9")
                {
                    unitVolt = 500;
                    nominalVolt = 400;
                }
                else
                {
                    unitVolt = 400;
                    nominalVolt = 400;
                }
                
                // The load depends on the heat_recovery option; a failure adds a message that
                // cannot be cleared and returns false with oldComCode still empty.
                if (!DS.LoadOldValues(unitCode, unitVersion, unitConfig.GetKey("heat_recovery")))
                {
                    DS.Messages.Add(new CalculationMessage { message = eCalcMessages.DataLoading, Clearable = false });
                    return false;
                }
    // Captured right after loading, before the XP10 override below can change the gas type.
    standardGasType = DS.GeneralData.CoolingCircuit.GasType;
                // An empty technical space gives "WF_Small.jpg", otherwise "WF_Small_SP.jpg".
                DS.GeneralData.Dimensions.DrawingName = $"WF_Small{(DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                oldComCode = unitDS.CommercialCode;
            }

            // This runs on both the cached and the freshly loaded path, so toggling the option
            // switches the refrigerant without a reload.
            if (hasOptionalXP10)
            {                
                    DS.GeneralData.CoolingCircuit.GasType = GasTypes.R513A;
            }
            else
            {
               DS.GeneralData.CoolingCircuit.GasType = standardGasType ;
            }

            //calculates operation
            if (CalculateToo)
                calcWorkingModes();

            // Under the EN14511_2013 rule ESEER is reset to 0 and filled from cell [1,2,1] of
            // curve "1" only when that curve can be read.
            if (DS.CalculationRule == Aldenex.ChillerSelector.Calculator.CalculationRules.EN14511_2013)
            {
                DS.GeneralData.Cooling.ESEER = 0;
                ISDIAGRAMS curva;
                if (wLetturaCurva(unitCode, unitConfig.GetKey("size"), unitVersion, out curva, "1", string.Empty))
                    DS.GeneralData.Cooling.ESEER = curva.Curv.C[1, 2, 1];
            }

            //heating only unit
            if (unitConfig.UnitCode.EndsWith(".UE"))
            {
                // Heating-only units drop the cooling result; if heating was not requested either,
                // the call fails before unitDS is assigned.
                DS.Results.Cooling.ToDo = false;
                if (!DS.Results.Heating.ToDo)
                    return false;
            }

            unitDS = DS;

            // Success means no error-level message, so warnings alone still return true.
            return !DS.Messages.HasErrors();
        }

        public override bool CanPartload()
        {
            // This unit type offers no part-load rating.
            return false;
        }

        /// <summary>
        /// ctrls must hold at least one item; its first item is treated as the recovery
        /// outlet-temperature box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;
            UpdateRecoveryTwout(ctrls[0]);
        }

        /// <summary>
        /// The unit's own envelope is used only when the engine now carries the requested code; a
        /// linked engine holding another code falls back to the base class, and the extra
        /// parameters are never forwarded.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>List of available models (model code, +commercial cod</summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            // Each returned pair is the unit code and the unit name followed by the concatenated
            // option keys of a configuration that passes CheckConfiguration.
            var ret = new List<Tuple<string, string>>();

            //search allowed setup
            var versions = new List<string>();
            var setups = new List<string>();

            // Without "water_chiller" among the searched keys the list comes back empty.
            if (!(searchedKeys.Contains("water_chiller")))
                return ret;

            // Version and setup are collected independently and then combined; for example,
            // "version-standard" plus "version-lownoise-highefficiency" yields versions {°, A} and
            // setups {°, L}, so four combinations are checked per size.
            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-lownoise-standard"))
                versions.Add("°");

            if (searchedKeys.Contains("version-highefficiency") || searchedKeys.Contains("version-lownoise-highefficiency"))
                versions.Add("A");

            if (searchedKeys.Contains("version-standard") || searchedKeys.Contains("version-highefficiency"))
                setups.Add("°");

            if (searchedKeys.Contains("version-lownoise-standard") || searchedKeys.Contains("version-lownoise-highefficiency"))
                setups.Add("L");


            // One option array is reused and overwritten in place for every combination; slot 0 is
            // taken as the size.
            var chosenOptions = unitConfig.GetChosenOptions();


            var sizes = unitConfig.ReadSizeList();
            foreach (var size in sizes)
            {
                chosenOptions[0] = size;
                foreach (var vers in versions)
                {
                    chosenOptions[unitConfig.GetKeyIndex("version")] = vers;
                    foreach (var setup in setups)
                    {
                        chosenOptions[unitConfig.GetKeyIndex("setup")] = setup;
                        if (unitConfig.CheckConfiguration(chosenOptions))
                            ret.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOptions.ToArray())));
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// B is compared in millimetres against maxLength in metres (times 1000) or in feet (times
        /// 304.8); for example, a metric limit of 3 allows B up to 3000. A B of 0 never counts as
        /// too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            var b = DS.GeneralData.Dimensions.B;
            if (b != 0 )
                if (MySession.Current.AppSystem.IsMetricLength())
                    return b > maxLength*1000;
                else
                    return b > maxLength*304.8;

            return false;
        }

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until both the data and the configuration engine exist.
            if (DS == null || unitConfig == null)
                return null;

            // Cooling and heating capacities and exchanger temperatures come from the last
            // calculation in DS; the null and zero arguments are passed unfilled.
            return GetTechnicalDocument(language, unitConfig, "model", hasOptionalXP10,
                                DS.Results.Cooling.Capacity, DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                DS.Results.Heating.Capacity, DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature, DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                                DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                                null, 0, 0, 0d, 0, 0d, null, 0, 0, 0d, 0, 0d, mSystem_converter);
        }

        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var notes = new List<baseElement>();
            
            // Notes are produced only for warnings; with warningOnly false, the list comes back
            // empty.
            if (DS == null)
                return notes;

            if (warningOnly)
            {
                if (unitConfig.UnitCode.EndsWith(".UE"))
                    notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_heatingOnly", language)));

                // Either requested mode with a user-side outlet below 4 degrees adds the valve
                // alert once.
                if ((DS.Results.Cooling.ToDo && DS.Results.Cooling.InnerExchanger.OutletTemperature < 4)
                    || (DS.Results.Heating.ToDo && DS.Results.Heating.InnerExchanger.OutletTemperature < 4))
                    notes.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "alert_valveX", language)));
            }

            return notes;
        }
        /// <summary>
        /// The range is 40 to 60, narrowed to 50 when heat_recovery is "D"; the value, rounded to 5
        /// decimals, is reset to the default 45 when out of range. For example, 55 with option "D"
        /// becomes 45.
        /// </summary>
        private void UpdateRecoveryTwout(control_item tbox)
        {
            double minValue = RECOVERY_WATER_OUT_MIN;
            double maxValue = RECOVERY_WATER_OUT_MAX;
            var defaultValue = RECOVERY_WATER_OUT;

            double val = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("heat_recovery", "D"))
                maxValue = 50;

            if (val < minValue | val > maxValue)
                tbox.value = defaultValue;
            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
        }
        #region calcolo prestazioni

        /// <summary>
        /// The cooling description is built first, and heating is derived from it; each description
        /// pairs exchanger limits with capacity and absorbed-power polynomials and an envelope
        /// before one WaterToWater run writes its results into DS.
        /// </summary>
        private void calcWorkingModes()
        {
            //preparazione dati
            var unitDescriptionCooling = new WaterToWater.UnitInfo();
            var unitDescriptionHeating = new WaterToWater.UnitInfo();
            var unitDescriptionRecovery = new WaterToWater.UnitInfo();
            //chiller setup
            unitDescriptionCooling.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            unitDescriptionCooling.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            unitDescriptionCooling.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            unitDescriptionCooling.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            unitDescriptionCooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            unitDescriptionCooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            unitDescriptionCooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            unitDescriptionCooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            unitDescriptionCooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
            unitDescriptionCooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            unitDescriptionCooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            unitDescriptionCooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            unitDescriptionCooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            unitDescriptionCooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            unitDescriptionCooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            unitDescriptionCooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            // The cooling polynomials are flagged as reversed, while partial recovery below sets
            // this false.
            unitDescriptionCooling.hasReversedPolinomial = true;

            // Nominal capacity, power and current come from the loaded general data in DS.
            unitDescriptionCooling.Capacity = DS.GeneralData.Cooling.Capacity;
            unitDescriptionCooling.Power = DS.GeneralData.Cooling.Power;
            unitDescriptionCooling.Current = DS.GeneralData.Cooling.Current;

            

            //chiller envelopes
            unitDescriptionCooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            // Heating starts as a deep copy of the cooling setup, so it inherits the cooling
            // exchanger limits; it then reloads the same cooling polynomials and takes the
            // envelope tagged for heating.
            if (DS.Results.Heating.ToDo)
            {
                unitDescriptionHeating = unitDescriptionCooling.DeepCopy();
                unitDescriptionHeating.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
                unitDescriptionHeating.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
                //heat pump envelopes
                unitDescriptionHeating.envelopes = loadEnvelopes(eCalcWhere.Heating);

                // When heating runs exactly at the defaults (user side 45 outlet and 5 step,
                // source side 7 outlet and 3 step, no glycol on either), the inner exchanger's
                // flow limits are set to NaN.
                if (DS.Results.Heating.OuterExchanger.OutletTemperature == HEATING_USR_WATER_OUT &&
                    DS.Results.Heating.OuterExchanger.ThermalStep == HEATING_USR_WATER_DT &&
                    DS.Results.Heating.OuterExchanger.Glycol == 0 &&
                    DS.Results.Heating.InnerExchanger.OutletTemperature == 7 &&
                    DS.Results.Heating.InnerExchanger.ThermalStep == 3 &&
                    DS.Results.Heating.InnerExchanger.Glycol == 0)
                {
                    unitDescriptionHeating.inner_exchanger.Qmin = double.NaN;
                    unitDescriptionHeating.inner_exchanger.Qmax = double.NaN;
                }
            }

            // When recovery is requested, heat_recovery "D" selects the partial-recovery
            // polynomial with Power -1 and a non-reversed flag; any other value selects the
            // total-recovery polynomial.
            if (DS.Results.Recovery.ToDo)
            {
                //recovery setup
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    unitDescriptionRecovery.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
                    unitDescriptionRecovery.hasReversedPolinomial = false;
                    unitDescriptionRecovery.Power = -1;
                }
                else
                {
                    unitDescriptionRecovery.coeff_capacity = loadPolyData(ePolyType.TotalRecoveryCapacity);
                    unitDescriptionRecovery.hasReversedPolinomial = true;
                }
                unitDescriptionRecovery.Capacity = DS.GeneralData.Recovery.Capacity;
                unitDescriptionRecovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                unitDescriptionRecovery.inner_exchanger.DT = RECOVERY_WATER_DT;
                unitDescriptionRecovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                unitDescriptionRecovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                unitDescriptionRecovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                unitDescriptionRecovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                unitDescriptionRecovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // When heating or recovery is not requested, the freshly constructed, unfilled
            // descriptions are passed unchanged.
            var cw = new WaterToWater(unitDescriptionCooling, heating: unitDescriptionHeating,
                                                    recovery: unitDescriptionRecovery,
                                                    nominalVolt: nominalVolt, unitVolt: unitVolt, calculationRule: DS.CalculationRule);

            cw.IsWaterReversible = true;
            cw.HasOptionalXP10 = hasOptionalXP10;
            cw.SkipStatusOnErrors = SkipStatusOnErrors;
            cw.Run(DS);
            // The calculator's messages are appended after any already in DS, which GetUnitData
            // then checks for errors.
            DS.Messages.AddRange(cw.Messages);
        }

        /// <summary>
        /// Each type has ten coefficients divided by 1000 for kW, so 924.006574087739 becomes about
        /// 0.924; a type not listed leaves ten zeros.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            var coeffs = new double[10];
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                    coeffs = new double[] { 924.006574087739, 2.64769636459193, 28.2989277278227, -0.226012323296166, 0.0567792997197518, 0.392152114653909, 0.00102175947558786, -0.0014089298759091, -0.00185177173523681, 0.000414397860360531 };
                    break;
                case ePolyType.CoolingAbsorbed:
                    coeffs = new double[] { 721.219295604859, -3.79828642304578, 5.82597854200353, 0.263703487707097, 0.0455555538064651, 0.35854672517155, 0.000592190070989683, -0.000729863960581585, 0.00183653339553855, -0.0161045877574367 };
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    coeffs = new double[] { -7.01275942679062, -118.766887726732, 280.090872535553, 1.64032602389366, -1.13660256572599, -5.69220778536306, -0.0116692803811514, -0.00239168862592778, 0.0151376622909189, 0.0558289561878017 };
                    break;
                case ePolyType.TotalRecoveryCapacity:
                    coeffs = new double[] { 948.328642639343, 1.70950648180865, 26.2491449466217, -0.156327955040778, 0.0584864990500747, 0.41148946982633, 0.00101336890690534, -0.00138245670518555, -0.00133651970688647, -0.00239785167195199 };
                    break;
            }
            //kWatt conversion
            for (int i = 0; i <= 9; i++)
                coeffs[i] /= 1000;


            return coeffs;
        }

        private List<Envelope> loadEnvelopes(eCalcWhere useAs)
        {
            var ebc = new List<Envelope>();

            // One standard polygon is used for every mode, and useAs only tags it when it is
            // added; its first coordinates span -8 to 16, like the cooling user outlet range, and
            // its second span 20 to 60, like the cooling source outlet range.
            Envelope ebcItem = new Envelope();
            //------------------------
            ebcItem.Add(-8, 30);
            ebcItem.Add(-8, 60);
            ebcItem.Add(16, 60);
            ebcItem.Add(16, 31.5F);
            ebcItem.Add(6, 20);
            ebcItem.Add(0, 20);
            ebcItem.Type = Envelope.EnvelopeType.Standard;
            ebc.Add(ebcItem, useAs);
            //------------------------

            return ebc;
        }
        #endregion
    }
}
