/*
 * Sets up and runs the selection of a condenserless water-to-water chiller. Init stores the unit
 * code and a configuration engine, and Setup then fixes the cooling temperature limits and the
 * unit family. GetUnitData fills DS from the database, pumps and drawing for one commercial code,
 * and caches by that code so that repeat calls only recalculate. calcWorkingModes turns DS,
 * polynomials and envelopes into cooling and optional recovery inputs for the WaterToWater
 * calculation. When the engine is not linked, several public methods first push the commercial
 * code into unitConfig, because their GetKey and IsValue reads depend on it.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using System.Linq;
using zentaVio;
using System;
using System.Collections.Generic;
using Configurator = Aldenex.Configurator;

namespace Selection.water_to_water
{
    class NGW_2411_CL : _Base
    {
        /// <summary>
        /// Commercial code last fully loaded into DS; empty forces a full reload on the next
        /// GetUnitData.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Both voltages are reset to 400 on every full load and passed to the pump lookup and the
        /// calculation.
        /// </summary>
        int unitVolt = 400;
        int nominalVolt = 400;
        /// <summary>
        /// Only Checking changes behaviour here: UpdateCoolUsrTwout then takes its limits from the
        /// envelopes.
        /// </summary>
        Generic.eSelectionType selType;

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Only unitCode loses ".UE"; the engine below still receives the full unit_code.
            unitCode = unit_code.Replace(".UE", ""); // remove Unique, UI can't accept it!
            selType = sel_type;
            unitConfig = new Configurator.ConfigEngine(unit_code)
            {
                BindToMatches = sel_type == Generic.eSelectionType.Checking,
                CommercialCode = commercial_code
            };
            // Unlinked means this class owns the engine and sets its CommercialCode itself before
            // reading keys.
            isEngineLinked = false;
            Setup();
        }
        public override void Init(Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // BindToMatches true maps back to Checking; anything else becomes the enum's default
            // value.
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : default(Generic.eSelectionType);
            unitConfig = engine;
            // A linked engine keeps the caller's commercial code; the methods below never
            // overwrite it.
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// The base fields set here are later read by calcWorkingModes and UpdateCoolUsrTwout; for
        /// example, the recommended outlet of 7 lies inside the -10..20 range.
        /// </summary>
        private void Setup() 
        {
            // condensing/evaporating temps
            COOLING_CONDENSING_MIN = 22.0;
            COOLING_CONDENSING_MAX = 62.0;
            COOLING_CONDENSING = 45.0;
            // cooling water defaults
            COOLING_USR_WATER_OUT_MIN = -10.0;
            COOLING_USR_WATER_OUT_MAX = 20.0;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 15;
            COOLING_USR_WATER_DT = 5;
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CondenserLess;
            UnitInfo.IsGasReversible = false;
            UnitInfo.DisableEN14511 = true; // Condenser less units can disable EN14511 standard 
        }

        /// <summary>
        /// A matching commercial code reuses the cached DS; any other code adopts unitDS as DS and
        /// rebuilds it. The method returns false on a parse error, a failed load or pending cached
        /// messages, and otherwise returns true unless DS holds errors.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // If DS holds messages after this copy, they are handed to unitDS and the
                    // recalculation is skipped.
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
                DS = unitDS;
                // Clearing the cache first means an early return leaves no match, so the next call
                // reloads.
                oldComCode = string.Empty;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }
                // The size key is read right after the code is assigned, so the engine's parse
                // message refers to this code.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return false;

                DS.ClearData();

                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                nominalVolt = 400;
                unitVolt = 400;
                if (!DS.LoadValues(
                    String.Empty,
                    String.Empty,
                    String.Empty,
                    unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("heat_recovery"),
                    String.Empty,
                    String.Empty,
                    String.Empty, 
                   Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("pump_user")),
                    String.Empty,
                    false))
                {
                    return false;
                }
                // A non-empty technical space adds "_SP", giving WaterFrames_Small_SP.jpg;
                // otherwise the name is WaterFrames_Small.jpg.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                // Must follow LoadValues, because it adds pump currents and weights onto the
                // loaded FLA, LRA and weights.
                loadPlumbingData();
                // The cache is set only after every load step above has succeeded.
                oldComCode = unitDS.CommercialCode;
            }
            if (CalculateToo)
            {
                calcWorkingModes();
            }
            // The caller gets DS back on both paths.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        public override bool CanPartload() { return false; }

        /// <summary>
        /// Returns the evaporator key paired with an empty fan key. It returns an empty pair if
        /// Init never ran or the code fails to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(String.Empty, String.Empty);
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Configurator.ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(String.Empty, String.Empty);
            }

            string applicationKey = unitConfig.GetKey("evaporator");
            string fanKey = string.Empty;
            return Tuple.Create(applicationKey, fanKey);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolUsrTwout(ctrls[0]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            // When unlinked this always holds after the assignment. A linked engine falls back to
            // the base class if its code differs. The own path ignores mode and always loads
            // Cooling envelopes.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(Generic.eCalcWhere.Cooling);
            }
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// C is compared as millimetres against maxLength in metres (×1000) or feet (×304.8). For
        /// example, 6 m gives 6000, and 20 ft gives 6096. A length of 0 counts as unknown and
        /// yields false.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int l = DS.GeneralData.Dimensions.C;
            if (l == 0) return false;
            if (zentaVio.MySession.Current.AppSystem.IsMetricLength())
            {
                return (l > (maxLength * 1000.0));
            }
            else
            {
                return (l > (maxLength * 304.8));
            }
        }

        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until Init has run; the values passed come from the last calculation
            // stored in DS.
            if (DS == null || unitConfig == null) return null;
            return Generic.GetTechnicalDocument(
                        language,
                        unitConfig,
                        "model",
                        false,
                        DS.Results.Cooling.Capacity,
                        DS.Results.Cooling.OuterExchanger.CondensingTemperature,
                        DS.Results.Cooling.InnerExchanger.InletTemperature,
                        DS.Results.Cooling.InnerExchanger.OutletTemperature,
                        DS.GeneralData.CoolingCircuit.CircuitNumber,
                        DS.GeneralData.CoolingCircuit.CompressorNumber,
                        "",
                        DS.GeneralData.InnerExchanger.Connections(),
                        unitConfig.IsValue("pump_user", "°") ? null : "pump_user",
                        DS.Results.Cooling.InnerPumps.Count,
                        DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber,
                        DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity,
                        0,
                        0,
                        mSystem_converter);
        }

        // aux
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            // The defaults come from Setup and apply when the selection is not Checking.
            double minTout = COOLING_USR_WATER_OUT_MIN, maxTout = COOLING_USR_WATER_OUT_MAX, RecommendedTout = COOLING_USR_WATER_OUT;
            // Rounding to 5 decimals keeps tiny float noise from tripping the range test.
            double newTout = Math.Round(tbox.value, 5);

            // The range spans the smallest MinX and largest MaxX over all cooling envelopes, so
            // Min and Max need at least one envelope.
            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> ei = loadEnvelopes(Generic.eCalcWhere.Cooling);
                minTout = ei.Min((envelope) => { return envelope.MinX(); });
                maxTout = ei.Max((envelope) => { return envelope.MaxX(); });
            }

            // validazione da envelope su updateValue
            if (newTout < minTout || newTout > maxTout)
            {
                // Example: a value of 25 with a maximum of 20 is reset to 7.
                tbox.value = RecommendedTout;
            }

            // The limits are written even when the value is kept, so the control always shows the
            // current range.
            tbox.minimum_value = minTout;
            tbox.maximum_value = maxTout;
        }

        private void calcWorkingModes()
        {
            // setting cooling mode params
            var coolInfo = new WaterToWater.UnitInfo();
            coolInfo.Condensing_temperature = COOLING_CONDENSING;
            coolInfo.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            coolInfo.inner_exchanger.DT = COOLING_USR_WATER_DT;
            coolInfo.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            coolInfo.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            coolInfo.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            coolInfo.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            coolInfo.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            coolInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CondensingCapacity);
            coolInfo.coeff_power = loadPolyData(Generic.ePolyType.CondensingAbsorbed);
            coolInfo.Capacity = DS.GeneralData.Cooling.Capacity;
            coolInfo.Power = DS.GeneralData.Cooling.Power;
            coolInfo.Current = DS.GeneralData.Cooling.Current;
            coolInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // recovery mode params
            WaterToWater.UnitInfo recovInfo = new WaterToWater.UnitInfo();
            if (DS.Results.Recovery.ToDo)
            {
                recovInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                recovInfo.Power = -1;
                recovInfo.Capacity = DS.GeneralData.Recovery.Capacity;
                recovInfo.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovInfo.inner_exchanger.DT = RECOVERY_WATER_DT;
                recovInfo.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recovInfo.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recovInfo.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recovInfo.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recovInfo.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }
            // The null slots are modes this unit does not use; the voltages come from the last
            // full load.
            WaterToWater calculation = new WaterToWater(coolInfo, null, null, recovInfo, null, nominalVolt, unitVolt, DS.CalculationRule);
            calculation.GasType = DS.GeneralData.CoolingCircuit.GasType;
            // evaporator type only for COOLING
            calculation.EvaporatorType = DS.GeneralData.InnerExchanger.Type;
            calculation.SkipStatusOnErrors = SkipStatusOnErrors;
            calculation.Run(DS);
            // Appending to DS lets GetUnitData's HasErrors check see the calculation's errors.
            DS.Messages.AddRange(calculation.Messages);
        }

        /// <summary>
        /// Each polynomial is looked up with the evaporator key from PolynomialSearchKeys.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // All three types used in this class fix the temperature at the result's condensing
            // temperature; other types pass NaN.
            double fixedTemp = (unitType == Generic.ePolyType.CondensingCapacity || unitType == Generic.ePolyType.CondensingAbsorbed || unitType == Generic.ePolyType.PartialRecoveryCapacity)
                ? DS.Results.Cooling.OuterExchanger.CondensingTemperature
                : double.NaN;
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, fixedTemp, 0);
        }

        private void loadPlumbingData()
        {
            // A pump_user value of "00" skips all pump handling and leaves InnerPumps as it was.
            if (unitConfig.IsValue("pump_user", "00")) return;
            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_user"), unitVolt);
            foreach (var p in DS.Results.Cooling.InnerPumps)
            {
                // Pump currents are added only to a positive FLA or LRA; for example, FLA 30 with
                // two 2.5 A pumps becomes 35.
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
            }
            if (DS.Results.Cooling.InnerPumps.Count() > 0 && DS.GeneralData.Weight_empty > 0)
            {
                // Each pump weight is truncated to int before it is added, so 12.7 adds 12.
                DS.Results.Cooling.InnerPumps.ForEach((p) => DS.GeneralData.Weight_empty += (int)p.Weight);
            }
            if (DS.Results.Cooling.InnerPumps.Count() > 0 && DS.GeneralData.Weight_working > 0)
            {
                DS.Results.Cooling.InnerPumps.ForEach((p) => DS.GeneralData.Weight_working += (int)p.Weight);
            }
            // The message is added as non-clearable whenever DS.Results reports no pumps after
            // loading.
            if (!DS.Results.hasPumps()) DS.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Cooling is always passed as the fourth argument, and the requested mode goes only
            // into the fifth.
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("application"), Generic.eCalcWhere.Cooling, operationMode);
        }
    }
}
