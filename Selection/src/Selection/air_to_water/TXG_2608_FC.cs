/*
 * Selects and rates an air-cooled free-cooling chiller family. Init binds a configuration engine
 * to a commercial code, and Setup fixes the reference temperatures and ranges. GetUnitData loads
 * the unit's dataset into the shared field ke and then runs the cooling, free-cooling and
 * part-load calculations on it. ke and oldComCode act as a cache, so repeated calls with the same
 * commercial code skip reloading. Most other members read the model, version, size, plumbing and
 * application keys back from the engine, so the engine's code must match the dataset being
 * handled; when the engine is not linked, each entry point assigns that code first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static PageDocument.Document;
using System.Data;
using static zentaVio.Generic;
using Configurator = Aldenex.Configurator;

namespace Selection.air_to_water
{
    class TXG_2608_FC : _Base
    {
        /// <summary>
        /// Commercial code of the dataset currently held in ke. It is empty after a failed load, so
        /// the next GetUnitData with that code loads again.
        /// </summary>
        private String oldComCode = String.Empty;
        /// <summary>
        /// Unit and nominal supply voltage passed to LoadPumpList and AirToWater. Both are set to
        /// 400 whenever a dataset is loaded.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Standby pump count, added to the running pump count in TechnicalDocument.
        /// loadPlumbingData resets it on each load.
        /// </summary>
        private int standby_pumps;

        public override void Init(String unit_code, eSelectionType sel_type, String commercial_code)
        {
            // The ".UE" suffix is stripped for unitCode, which keys the database lookups, while
            // the engine is built from the unmodified code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new Configurator.ConfigEngine(unit_code);
            // In checking mode the engine binds to matching configurations. The engine-based Init
            // reads selType back from this same flag.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // A private engine: every public entry point pushes its own commercial code into it
            // before reading keys.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // The caller owns this engine and its commercial code, so later calls never overwrite
            // that code.
            selType = (engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection);
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        void Setup()
        {
            // Each Init gets a fresh part-load calculator.
            part_load = new partLoad();
            //REFERENCE COOLING
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 45;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 5;
            COOLING_WATER_OUT_MAX = 25;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 15;
            COOLING_WATER_DT = 5;
            // Derived limits: free-cooling water inlet runs from 8 (5+3) to 40 (25+15), and the
            // free-cooling air maximum is 38 (40-2).
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;
        }

        /// <summary>
        /// Returns the dataset through unitDS, and true unless it carries errors. With CalculateToo
        /// false, it only loads or reuses data and skips the calculations.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // With the same code as the cached dataset, the database is not read again and only
            // the engine code is refreshed. When calculating, ClearAndCopyDataButKeepingPumps
            // reconciles unitDS and ke first, and any message it leaves returns false before
            // calculation.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here on ke is the loaded dataset. oldComCode is set only once loading has
                // succeeded, so a failure is retried on the next call with the same code.
                ke = unitDS;
                oldComCode = String.Empty;

                if (!isEngineLinked)
                { unitConfig.CommercialCode = ke.CommercialCode; }
                ke.UnitSize = unitConfig.GetKey("size");
                // A code the engine cannot parse returns false before any data are cleared or
                // loaded.
                if (unitConfig.Message.Item3 == Configurator.ConfigEngine.MessageTypes.ParsingCodeError) { return false; }
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Both voltages are fixed at 400 and feed LoadPumpList and AirToWater.
                unitVolt = 400;
                nominalVolt = 400;

                // Database keys combine engine keys through BuildDbVersion, such as model with
                // version and version with plumbing. A failed load returns false with oldComCode
                // still empty.
                if (!ke.LoadValues(BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")), String.Empty, unitConfig.GetKey("plumbing"), String.Empty, String.Empty, BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), unitConfig.GetKey("version"), unitConfig.GetKey("version"), BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")), String.Empty))
                {
                    return false;
                }
                oldComCode = ke.CommercialCode;

                // Copies the Setup reference points into the dataset. The cooling water inlet is
                // 12 (outlet 7 plus difference 5), the cooling air is 35, the free-cooling air is
                // 2 and the free-cooling air maximum is 38.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;
                // The drawing gets the _SP suffix only when the technical space data are not
                // empty, giving VBlock_QEi.jpg or VBlock_QEi_SP.jpg.
                ke.GeneralData.Dimensions.DrawingName = String.Format("VBlock_QE{0}{1}.jpg", "i", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? String.Empty : "_SP");

                // Runs after LoadValues so pump currents are added onto the loaded FLA and LRA.
                loadPlumbingData();

                // For coil option R or V, weights are zeroed and gas and oil charges set to null.
                // This step runs after the load, so it overrides the loaded values.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "V")) //REMOTE OR VENTILATED
                {
                    //if unit without exchanger void all
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;

                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            // Runs for both the cached and the freshly loaded dataset.
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            // unitDS is handed back whatever ke now holds. The result is false whenever ke's
            // messages report errors.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the engine's model and version keys, which select polynomials and part-load
        /// data. Returns an empty pair when Init has not run or a non-linked engine fails to parse
        /// the code.
        /// </summary>
        public override Tuple<String, String> PolynomialSearchKeys(partLoad.OperatingMode mode, String commercialCode)
        {
            if (unitCode == null || unitConfig == null) { return Tuple.Create(String.Empty, String.Empty); }
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == Configurator.ConfigEngine.MessageTypes.ParsingCodeError) { return Tuple.Create(String.Empty, String.Empty); }
            }
            String searchedKey1 = unitConfig.GetKey("model");
            String searchedKey2 = unitConfig.GetKey("version");
            return Tuple.Create(searchedKey1, searchedKey2);
        }

        public override void UpdateOptions(String commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            { unitConfig.CommercialCode = commercial_code; }
            // ctrls must hold at least two items: the cooling air temperature box first, then the
            // water outlet temperature box.
            UpdateCoolTbsTwout(ctrls[0], ctrls[1]);
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }
            // An engine-linked instance keeps its own code, so a request for a different code goes
            // to the base implementation. Otherwise the code was just assigned and the local
            // envelopes are built.
            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        #region public unit interface

        /// <summary>
        /// Lists candidate units as pairs of unit code and full name. Only air free-cooling
        /// requests in the high-efficiency or low-noise high-efficiency versions yield results.
        /// </summary>
        public override List<Tuple<String, String>> GetAvailableUnits(List<String> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<String, String>> retVal = new List<Tuple<String, String>>();

            DataTable c;

            List<String> list = new List<String>();
            List<String> searched_unitOption = null;
            Tuple<int, int> capacityTolerancePair = new Tuple<int, int>(0, 0);
            // Without the free-cooling key, or without any matching version key, the result stays
            // empty.
            if (!searchedKeys.Contains("air_freecooling")) { return retVal; }

            if (searchedKeys.Contains("version-highefficiency"))
            {
                list.Add("A");
            }

            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                list.Add("E");
            }

            if (list.Count == 0) { return retVal; }

            // Each version letter is converted to its database form before the range search.
            for (int i = 0; i < list.Count; i++) { list[i] = Generic.BuildDbVersion(list[i]); }

            // With no asked capacity, the pair stays (0,0) and is passed to FindUnitRange as is.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capacityTolerancePair = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                                                            referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            c = Generic.FindUnitRange(unitCode, list.ToArray(), capacityTolerancePair);

            if (c == null || c.Rows.Count == 0) { return retVal; }

            // The engine's current options serve as a template. Position 0 takes each row's size
            // and the version position takes its version, and only combinations the engine accepts
            // are returned. The same list is reused across rows, so each name is built at once.
            searched_unitOption = unitConfig.GetChosenOptions();
            foreach (DataRow row in c.Rows)
            {
                searched_unitOption[0] = row["Size"].ToString();
                searched_unitOption[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();
                if (unitConfig.CheckConfiguration(searched_unitOption))
                {
                    retVal.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join(string.Empty, searched_unitOption.ToArray())));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns null before any dataset is loaded. The pump count includes the standby pumps set
        /// by loadPlumbingData.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) { return null; }

            return Generic.GetTechnicalDocument(language,
                                            unitConfig,
                                            "model",
                                            ke.Results.Cooling.Capacity,
                                            ke.Results.Cooling.AirExchanger.DryTemperature,
                                            ke.Results.Cooling.WaterExchanger.InletTemperature,
                                            ke.Results.Cooling.WaterExchanger.OutletTemperature,
                                            ke.Results.FreeCooling.Capacity,
                                            ke.Results.FreeCooling.AirExchanger.DryTemperature,
                                            ke.Results.FreeCooling.WaterExchanger.InletTemperature,
                                            ke.GeneralData.CoolingCircuit.CircuitNumber,
                                            ke.GeneralData.CoolingCircuit.CompressorNumber,
                                            ke.GeneralData.Cooling.AirExchanger.Number,
                                            ke.GeneralData.WaterExchanger.Connections(),
                                            unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                                            ke.Results.Cooling.Pumps.Count + standby_pumps,
                                            ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                            ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                            ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                            ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                            mSystem_converter);
        }

        /// <summary>
        /// Only warnings are produced: a glycol share above 20 adds a localized exchanger alert, so
        /// 20 adds nothing and 25 adds one. A call with warningOnly false returns an empty list.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> retVal = new List<baseElement>();
            if (ke == null) { return retVal; }
            if (warningOnly)
            {
                if (ke.Results.Cooling.WaterExchanger.Glycol > 20) { retVal.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language))); }
            }
            return retVal;
        }

        #endregion

        /// <summary>
        /// Limits come from Setup in selection mode. In checking mode they come from the cooling
        /// envelopes, where Y spans air temperature and X spans water outlet temperature.
        /// </summary>
        private void UpdateCoolTbsTwout(control_item tbox, control_item wout_tbox)
        {
            double minTa = COOLING_AIR_MIN;
            double maxTa = COOLING_AIR_MAX;
            double defaultTa = COOLING_AIR;
            double minTwout = COOLING_WATER_OUT_MIN;
            double maxTwout = COOLING_WATER_OUT_MAX;
            double currentVal = 0;

            if (selType == eSelectionType.Checking)
            {
                var _envelopes = loadEnvelopes(eCalcWhere.Cooling);
                minTa = _envelopes.Min(envelope => { return envelope.MinY(); });
                maxTa = _envelopes.Max(envelope => { return envelope.MaxY(); });
                minTwout = _envelopes.Min(envelope => { return envelope.MinX(); });
                maxTwout = _envelopes.Max(envelope => { return envelope.MaxX(); });
            }

            // Values are rounded to 5 decimals before comparison, so tiny floating errors at a
            // boundary do not count as out of range. An out-of-range air value is reset to the
            // default 35; for example, 50 against a range of -10 to 45 becomes 35.
            currentVal = Math.Round(tbox.value, 5);
            if (currentVal < minTa || currentVal > maxTa)
            {
                tbox.value = defaultTa;
            }
            tbox.minimum_value = minTa;
            tbox.maximum_value = maxTa;
            
            // Water outlet is clamped rather than reset: 30 against a maximum of 25 becomes 25,
            // and 3 against a minimum of 5 becomes 5. Both checks use the rounded original value.
            currentVal = Math.Round(wout_tbox.value, 5);
            if (currentVal < minTwout)
            {
                wout_tbox.value = minTwout;
            }
            if (currentVal > maxTwout)
            {
                wout_tbox.value = maxTwout;
            }
            wout_tbox.minimum_value = minTwout;
            wout_tbox.maximum_value = maxTwout;
        }

        /// <summary>
        /// Requires ke to be loaded. Fills ke.Results with full-load cooling and free-cooling
        /// results, the optional target-capacity and energy analyses, the part-load points and the
        /// IPLV.
        /// </summary>
        private void calcWorkingModes()
        {   
            AirToWater aw;
            AirToWater.UnitInfo cooling = new AirToWater.UnitInfo();
            AirToWater.UnitInfo freeCooling = new AirToWater.UnitInfo();

            cooling.WaterOut_temperature = COOLING_WATER_OUT;
            cooling.DT = COOLING_WATER_DT;
            cooling.DT_min = COOLING_WATER_DT_MIN;
            cooling.DT_max = COOLING_WATER_DT_MAX;
            cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;
            cooling.Air_temperature = COOLING_AIR;
            // The polynomial lookups read ke.Results.Cooling.AirExchanger.DryTemperature as they
            // run, so they use whatever value ke holds at this point.
            cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);
            
            freeCooling.Capacity = ke.GeneralData.FreeCooling.Capacity;
            freeCooling.Power = ke.GeneralData.FreeCooling.Power;
            freeCooling.Air_temperature = FREECOOLING_AIR;
            // The free-cooling water inlet temperature is passed in the WaterOut_temperature slot
            // of the free-cooling info.
            freeCooling.WaterOut_temperature = FREECOOLING_WATER_IN;
            freeCooling.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            freeCooling.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
            freeCooling.envelopes = loadEnvelopes(eCalcWhere.FreeCooling);

            aw = new AirToWater(cooling, freeCooling, null, null, nominalVolt, unitVolt, ke.CalculationRule);
            aw.IsVBlock = true;
            aw.HighPerformanceFan = true;
            aw.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run writes its results into ke, and its messages are then appended to ke's.
            aw.Run(ke);
            DCPXon = aw.IsDCPactive;
            ke.Messages.AddRange(aw.Messages);

            // The target, energy and part-load calculations below all use the model and version
            // keys of the current commercial code.
            var polyKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            aw.Calculate_TargetCapacity(selType, ke, polyKeys.Item1, polyKeys.Item2);

            // Free cooling is recalculated only when a target capacity was asked.
            if (ke.Results.Cooling.Capacity_Asked > 0)
            { aw.Calculate_FreeCooling(freeCooling, cooling, ke, 0, nominalVolt, unitVolt, ke.Results.HeightASL); }

            // With calculation mode None, the part-load section and the IPLV are skipped.
            if (CalculationMode == SelectionCalculationMode.None) { return; }
            #region PartLoadCalcs
            // Energy analyses run only when no capacity was asked. The cooling analysis also needs
            // a valid cooling result and part-load support for this size and these keys.
            if (ke.Results.Cooling.Status && ke.Results.Cooling.Capacity_Asked == 0 && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), polyKeys.Item1, polyKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                aw.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_WATER_DT);
            }

            if (ke.Results.FreeCooling.Status && ke.Results.Cooling.Capacity_Asked == 0)
            {
                aw.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, polyKeys.Item1, polyKeys.Item2, COOLING_WATER_DT, 1, freeCooling, cooling, nominalVolt, unitVolt);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first point with zero water difference takes the full-load water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                { ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow; }

                // Without a target, part load uses the fixed water difference of 5. With a target,
                // the asked tolerance and the achieved capacity are passed in as well.
                if (ke.Results.Cooling.Capacity_Asked == 0)
                {
                    part_load.Calculate(unitCode,
                                        unitConfig.GetKey("size"),
                                        polyKeys.Item1,
                                        polyKeys.Item2,
                                        ke.Results.Cooling.PartLoadData,
                                        ke.GeneralData.Cooling.Capacity,
                                        ke.GeneralData.Cooling.Power,
                                        COOLING_WATER_DT,
                                        ke.GeneralData.WaterExchanger.Kcoefficient,
                                        1,
                                        ke.Results.Cooling.Pumps.DeepCopy(),
                                        partLoad.OperatingMode.Cooling,
                                        ke.CalculationRule);
                }
                else
                {
                    part_load.CalculateWithTargetCapacity(ke.Results.Cooling.Capacity_Asked_Tolerance,
                                                          ke.Results.Cooling.Capacity,
                                                          unitCode,
                                                          unitConfig.GetKey("size"),
                                                          polyKeys.Item1,
                                                          polyKeys.Item2,
                                                          ke.Results.Cooling.PartLoadData,
                                                          ke.GeneralData.Cooling.Capacity,
                                                          ke.GeneralData.Cooling.Power,
                                                          COOLING_WATER_DT,
                                                          ke.GeneralData.WaterExchanger.Kcoefficient,
                                                          1,
                                                          ke.Results.Cooling.Pumps.DeepCopy(),
                                                          partLoad.OperatingMode.Cooling,
                                                          ke.CalculationRule);
                }

                // A first point at 100 load is overwritten with the full-load result, so its
                // capacity, power and EER equal the rated ones.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // IPLV is computed whenever the mode is not None, whichever part-load branch ran, and
            // is based on nominal capacity and power.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode,
                                                            unitConfig.GetKey("size"),
                                                            polyKeys.Item1,
                                                            polyKeys.Item2,
                                                            ke.GeneralData.Cooling.Capacity,
                                                            ke.GeneralData.Cooling.Power,
                                                            COOLING_WATER_DT,
                                                            ke.GeneralData.WaterExchanger.Kcoefficient,
                                                            ke.Results.Cooling.Pumps.DeepCopy(),
                                                            AHRI_RULE_FOR_50HZ);

            #endregion PartLoadCalcs
        }

        /// <summary>
        /// Returns polynomial coefficients for the current size, model and version. Cooling
        /// capacity and power use the current cooling dry temperature as the lookup variable,
        /// free-cooling air mode uses 0, and any other type uses NaN.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double searchedVariable;
            Tuple<string, string> applicationVersionPolyProperties = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    searchedVariable = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.FreeCoolingCapacity_AirMode:
                    searchedVariable = 0;
                    break;
                default:
                    searchedVariable = Double.NaN;
                    break;
            }
            return LoadPolynomial(unitCode,
                                    unitConfig.GetKey("size"),
                                    applicationVersionPolyProperties.Item1,
                                    applicationVersionPolyProperties.Item2,
                                    unitType,
                                    0,
                                    searchedVariable,
                                    0
                                    );
        }

        /// <summary>
        /// Loads pumps for the plumbing option into ke and adds their currents to the unit
        /// electrics. When no pump matches, it records a non-clearable message. Plumbing 00 means
        /// no pumps and zero standby.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00")) { return; }
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, null, null, null, unitConfig.GetKey("plumbing"), unitVolt);

            // For plumbing types D_ and J_, standby equals the whole loaded count, so
            // TechnicalDocument reports twice that number: 2 loaded pumps give 4.
            if (unitConfig.IsValue("plumbing_type", "D_") || unitConfig.IsValue("plumbing_type", "J_"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum current is added to FLA and LRA only when those values are
                // already above zero. For example, FLA 120 with two 5 A pumps becomes 130.
                if (ke.GeneralData.Electrics.FLA > 0) { ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.LRA > 0) { ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent; }
            }

            if (!ke.Results.hasPumps()) { ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false }); }
        }

        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            // Cooling envelopes are loaded by size and the application/version key in every mode;
            // free-cooling mode then replaces them with one polygon.
            var ret = LoadEnvelopes(unitCode, unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version")), eCalcWhere.Cooling, eCalcWhere.None);
            if (operationMode == eCalcWhere.FreeCooling)
            {
                // The polygon uses water inlet as X and air as Y. With the Setup values its
                // corners are (8,-20), (8,6), (40,38) and (40,-20), so the allowed air temperature
                // rises with inlet water.
                Envelope freeEnvelope = new Envelope();
                freeEnvelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                freeEnvelope.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                freeEnvelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                freeEnvelope.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                freeEnvelope.LocalizationTag = "std";
                freeEnvelope.Type = Envelope.EnvelopeType.Standard;
                // The polygon is split at an X taken from the standard cooling envelope. That X is
                // its maximum outlet plus 15 when application is °, otherwise its minimum outlet
                // plus 3, so a minimum of 5 gives 8.
                if (unitConfig != null)
                {
                    if (unitConfig.IsValue("application", "°"))
                    { freeEnvelope.SplitFromXvalue(ret.Find(e => e.Type == Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0); }
                    else
                    { freeEnvelope.SplitFromXvalue(ret.Find(e => e.Type == Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1); }
                }
                // The cooling envelopes were needed only for the split point, so they are dropped
                // here.
                ret.Clear();
                ret.Add(freeEnvelope, eCalcWhere.FreeCooling);
            }
            return ret;
        }
    }
}
