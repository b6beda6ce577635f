/*
 * Selects and calculates a water-to-water unit that can both cool and heat, using a configuration
 * engine that parses a commercial code into option keys. Init stores the engine and sets the
 * default temperature limits. GetUnitData loads the unit's data set for a code, adds pump lists
 * and runs the cooling, heating and recovery calculations through a WaterToWater controller,
 * adding part-load and IPLV figures unless the calculation mode is standard. The data set DS and
 * the last loaded code persist between calls, so a repeat call with the same code restores from DS
 * instead of reloading.
 */
namespace Selection.water_to_water
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Data;
    using global::System.Linq;
    using Aldenex.ChillerSelector;
    using static Aldenex.ChillerSelector.Calculator;
    using Aldenex.Configurator;
    using ConfigEngine = Aldenex.Configurator.ConfigEngine;
    using zentaVio;
    using PageDocument;

    /// <summary>
    /// Each instance keeps one configuration engine and one cached data set. Every public entry
    /// point except Init reads or rewrites that shared state, so one instance should serve one
    /// selection at a time.
    /// </summary>
    internal class NGW_2410_CO : _Base
    {
        /// <summary>
        /// Supply voltage used for pump lookup and for the controller. GetUnitData sets it to 400
        /// on every fresh load, together with nominalVolt.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Chooses how the cooling outlet limits are built in UpdateCoolUsrTwout: from the
        /// envelopes when Checking, otherwise from the fixed constants.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Commercial code of the last data set that loaded in full. It stays empty until a load
        /// succeeds, which makes GetUnitData reload rather than restore.
        /// </summary>
        private string oldComCode = string.Empty;

        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Every ".UE" in the code is removed, so unitCode, the key for polynomial, pump and
            // envelope lookups, is the same with or without that suffix.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Only a Checking selection binds the engine to matches. The engine overload below
            // reverses this mapping to recover selType from the flag.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            // Not linked means this class owns the engine, so each later call pushes the caller's
            // commercial code into it before reading keys.
            isEngineLinked = false;
            Setup();
        }
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Free;
            unitConfig = engine;
            // A linked engine keeps whatever code its owner set; the guarded `CommercialCode`
            // assignments in the other methods are then skipped.
            isEngineLinked = true;
            Setup();
        }
        private void Setup()
        {
            // A new part-load calculator on each Setup, so re-initialising drops any state from a
            // previous unit.
            part_load = new Aldenex.ChillerSelector.partLoad();
            //  GEO setup
            COOLING_GEO_WATER_OUT_MIN = 20.0;
            COOLING_GEO_WATER_OUT_MAX = 60.0;
            COOLING_GEO_WATER_OUT = 35.0;
            COOLING_GEO_WATER_DT_MIN = 2.0;
            COOLING_GEO_WATER_DT_MAX = 20.0;
            COOLING_GEO_WATER_DT = 5.0;

            //  USER setup
            COOLING_USR_WATER_OUT_MIN = -10.0;
            COOLING_USR_WATER_OUT_MAX = 20.0;
            COOLING_USR_WATER_OUT = 7.0;
            COOLING_USR_WATER_DT_MIN = 2.0;
            COOLING_USR_WATER_DT_MAX = 15.0;
            COOLING_USR_WATER_DT = 5.0;

            //  HEATING setup
            HEATING_GEO_WATER_OUT_MIN = COOLING_USR_WATER_OUT_MIN;
            HEATING_GEO_WATER_OUT_MAX = COOLING_USR_WATER_OUT_MAX;
            HEATING_GEO_WATER_OUT = 7.0;
            HEATING_GEO_WATER_DT_MIN = COOLING_USR_WATER_DT_MIN;
            HEATING_GEO_WATER_DT_MAX = COOLING_USR_WATER_DT_MAX;
            HEATING_GEO_WATER_DT = 3.0;

            HEATING_USR_WATER_OUT_MIN = COOLING_GEO_WATER_OUT_MIN;
            HEATING_USR_WATER_OUT_MAX = COOLING_GEO_WATER_OUT_MAX;
            HEATING_USR_WATER_OUT = 45.0;
            HEATING_USR_WATER_DT_MIN = COOLING_GEO_WATER_DT_MIN;
            HEATING_USR_WATER_DT_MAX = COOLING_GEO_WATER_DT_MAX;
            HEATING_USR_WATER_DT = 5.0;

            //  RECOVERY setup
            RECOVERY_WATER_OUT_MIN = 40.0;
            RECOVERY_WATER_OUT_MAX = 60.0;
            RECOVERY_WATER_OUT = 45.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            //  UNIT INFO setup
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = false;
        }

        /// <summary>
        /// Returns false when the code fails to parse, when the values fail to load, when restored
        /// data carries messages, or when recovery fails its inlet check. Otherwise it returns true
        /// unless DS holds error messages, so warnings alone still give true. With CalculateToo
        /// false, it only loads or restores without running the working modes.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last full load: the cached DS is reused and the configuration is
            // not parsed again.
            if (oldComCode == unitDS.CommercialCode)
            {
                // The engine is re-pointed at the code even on this path, because other methods
                // may have left a different code in it.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    //  Restore data starting from the last selection, but keep working modes data freshly calculated.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);

                    //  Exit if unit selection results in errors.
                    if (DS.Messages.Count > 0)
                    {
                        // Messages left on DS after the copy (only non-clearable ones are kept)
                        // are returned at once, with no recalculation.
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                //  Initialize DS: default update
                DS = unitDS;
                // The code is stored only after a successful load, so a failed parse or load is
                // retried on the next call with the same code.
                oldComCode = string.Empty;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = DS.CommercialCode;
                }
                // The code is parsed when it is assigned or read, so the parse error check must
                // follow this first key read.
                DS.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;

                DS.ClearData();
                DS.rateItaly = unitConfig.UnitRateIta;
                DS.rateForeign = unitConfig.UnitRateExp;

                // The voltage must be set before loadPlumbingData, which looks up pumps by
                // unitVolt.
                unitVolt = 400;
                nominalVolt = unitVolt;
                // Any failure here returns false with oldComCode still empty, so the next call
                // retries the full load.
                if (!DS.LoadValues(string.Empty,
                        Generic.BuildDbVersion(unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")),
                        Generic.BuildDbVersion(unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")),
                        unitConfig.IsValue("heat_recovery", "°") ? string.Empty : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery")),
                        unitConfig.GetKey("heat_recovery"), string.Empty, string.Empty, string.Empty,
                        Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")),
                        string.Empty
                    ))
                {
                    return false;
                }
                // The drawing name gets the "_SP" suffix only when the technical space is not
                // empty.
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg", DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                //  Load plumbing data first, than if heat recovery is present get some data from it.
                loadPlumbingData();

                // Extras are filtered by the pump_user option. With "00" only variable-flow extras
                // remain, and with any other value only fixed-flow ones. If the main energy data
                // has the other flag, index 0 of the filtered list, the first matching extra, is
                // passed to MoveFromExtra.
                if (unitConfig.IsValue("pump_user", "00"))
                {
                    DS.EnergyData.Extras.RemoveAll(m => !m.PlantVariableFlow);
                    if (!DS.EnergyData.PlantVariableFlow) DS.EnergyData.MoveFromExtra(0);
                }
                else
                {
                    DS.EnergyData.Extras.RemoveAll(m => m.PlantVariableFlow);
                    if (DS.EnergyData.PlantVariableFlow) DS.EnergyData.MoveFromExtra(0);
                }
                // Stored last, so only a load that reached this point is reused by the cached
                // branch.
                oldComCode = unitDS.CommercialCode;
            }

            //  Calculate working modes.
            if (CalculateToo)
            {
                // With heat_recovery "D" and application "Z", a recovery inner inlet below 35
                // stops the calculation. For example, 34.9 fails and 35 passes. The failure
                // returns before unitDS is reassigned, and the message goes to the caller's
                // Messages.
                if (unitConfig.IsValue("heat_recovery", "D") && unitConfig.IsValue("application", "Z"))
                {
                    if (DS.Results.Recovery.InnerExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }

                    // When the inlet passes, a note is still attached to the recovery results, and
                    // GetNotes adds a matching alert for this option combination.
                    DS.Results.Recovery.Messages.Add(new global::System.Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }

                calcWorkingModes();
            }

            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model key as the polynomial key and always an empty version. Both are empty
        /// when the instance was never initialised or the code fails to parse. When not linked it
        /// also rewrites the engine's code as a side effect, so callers pass the current code to
        /// leave the state unchanged.
        /// </summary>
        public override global::System.Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (this.unitCode == null || this.unitConfig == null) return global::System.Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return global::System.Tuple.Create(string.Empty, string.Empty);
            }

            string version = string.Empty;

            return Tuple.Create(this.unitConfig.GetKey("model"), version);
        }

        /// <summary>
        /// Only the first control is handled and ctrls must hold at least one item; it is treated
        /// as the cooling user-side outlet temperature box.
        /// </summary>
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
            // When not linked, the code was just assigned, so the comparison matches and this
            // unit's own envelopes are returned. A linked engine holding a different code falls
            // back to the base implementation.
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }
        
        /// <summary>
        /// Lists units whose capacity lies in the asked range and whose envelopes contain the
        /// reference outlet temperatures. Each match is returned as the unit code plus the unit
        /// name followed by all chosen option values joined with no separator.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> retUnits = new List<Tuple<string, string>>();
            DataTable tbl;
            Tuple<int, int> coolingRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatingRange = new Tuple<int, int>(0, 0);

            // Without "water_chiller" among the searched keys, no unit of this class is offered.
            if (!searchedKeys.Contains("water_chiller")) return retUnits;
            // A range stays (0, 0) when no capacity is asked for that mode. That pair is passed to
            // FindUnitRange as it is.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) coolingRange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            if (referenceDS.Results.Heating.Capacity_Asked > 0) heatingRange = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100), referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));

            tbl = Generic.FindUnitRange(unitCode, null, coolingRange, heatingRange);
            if (tbl == null || tbl.Rows.Count == 0) return retUnits;

            // One option array is reused for all rows: the size is written to index 0, then each
            // application is tried in place.
            var newConfig = unitConfig.GetChosenOptions();
            bool found = false;
            foreach (DataRow row in tbl.Rows)
            {
                newConfig[0] = row["Size"].ToString();
                found = false;

                foreach (string el in unitConfig.GetKeyOptionList("application"))
                {
                    // Once a match is found the later applications are skipped, so each size adds
                    // at most one unit: the first application that fits.
                    if (found) continue;

                    newConfig[unitConfig.GetKeyIndex("application")] = el;
                    // Envelopes are loaded only for configurations the engine accepts. Cooling is
                    // tested on the inner outlet (X axis) and heating on the outer outlet (Y
                    // axis), and both must be in range.
                    if (unitConfig.CheckConfiguration(newConfig))
                    {
                        var env_cooling = loadEnvelopes(newConfig[unitConfig.GetKeyIndex("size")], newConfig[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling);
                        var env_heating = loadEnvelopes(newConfig[unitConfig.GetKeyIndex("size")], newConfig[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Heating);
                        if (env_cooling.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) && env_heating.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature))
                        {
                            retUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", newConfig.ToArray())));
                            found = true;
                        }
                    }
                }
            }

            return retUnits;
        }

        public override bool IsTooLong(int maxLength)
        {
            // A length of 0 is treated as unknown, so the unit is never too long.
            int length = DS.GeneralData.Dimensions.C;
            if (length == 0) return false;

            // The limit is maxLength × 1000 in metric and maxLength × 304.8 otherwise. For
            // example, maxLength 3 gives 3000 or 914.4, and C must be strictly greater to count as
            // too long.
            if (MySession.Current.AppSystem.IsMetricLength())
            {
                return length > maxLength * 1000;
            }
            else
            {
                return length > maxLength * 304.8;
            }
        }

        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Null instead of a document when no data set has been loaded or the unit was never
            // initialised.
            if (DS == null || unitConfig == null) return null;
            return Generic.GetTechnicalDocument(
                    language,
                    unitConfig,
                    "model",  //model
                    false,  //summer
                    DS.Results.Cooling.Capacity,
                    DS.Results.Cooling.OuterExchanger.InletTemperature,
                    DS.Results.Cooling.OuterExchanger.OutletTemperature,
                    DS.Results.Cooling.InnerExchanger.InletTemperature,
                    DS.Results.Cooling.InnerExchanger.OutletTemperature,
                    DS.Results.Heating.Capacity,
                    DS.Results.Heating.InnerExchanger.InletTemperature,
                    DS.Results.Heating.InnerExchanger.OutletTemperature,
                    DS.Results.Heating.OuterExchanger.InletTemperature,
                    DS.Results.Heating.OuterExchanger.OutletTemperature,
                    DS.GeneralData.CoolingCircuit.CircuitNumber,
                    DS.GeneralData.CoolingCircuit.CompressorNumber,
                    DS.GeneralData.OuterExchanger.Connections(),
                    DS.GeneralData.InnerExchanger.Connections(),
                    unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo",
                    DS.Results.Cooling.OuterPumps.Count,
                    DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber,
                    DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity,
                    0,
                    0.0,
                    unitConfig.IsValue("pump_user", "°") ? null : "pump_user",
                    DS.Results.Cooling.InnerPumps.Count,
                    DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber,
                    DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity,
                    0,
                    0.0,
                    mSystem_converter
                );
        }

        /// <summary>
        /// An empty list when no data set is loaded. The only note is added when warningOnly is set
        /// and heat_recovery "D" is combined with application "Z", the same case that GetUnitData
        /// checks.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> retElements = new List<Document.baseElement>();
            if (DS == null) return retElements;

            //  Extra notes
            if (warningOnly && unitConfig.IsValue("heat_recovery", "D") && unitConfig.IsValue("application", "Z"))
            {
                retElements.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));
            }

            return retElements;
        }

        /// <summary>
        /// The value is rounded to 5 decimals only for the range test; the stored value is not
        /// rewritten unless it is out of range. In Free mode with limits −10…20, entering 25 resets
        /// the box to 7 and sets its limits to −10 and 20.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double min = COOLING_USR_WATER_OUT_MIN;
            double max = COOLING_USR_WATER_OUT_MAX;
            double val = COOLING_USR_WATER_OUT;
            double chosenVal = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                // In Checking mode the limits become the lowest MinX and highest MaxX over all
                // cooling envelopes. Min and Max need a non-empty list here.
                List<Envelope> Ecooling = loadEnvelopes(Generic.eCalcWhere.Cooling);

                min = Ecooling.Min(envelope => envelope.MinX());
                max = Ecooling.Max(envelope => envelope.MaxX());
            }

            if (chosenVal < min || chosenVal > max)
            {
                tbox.value = val;
            }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Builds the input for each mode, runs the controller on DS, then fills part-load rows and
        /// IPLV. Recovery uses its own exchanger data, and the controller's messages are appended
        /// to DS.Messages.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater calcController;
            var unitInfoCooling = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            var unitInfoHeating = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            var unitInfoRecovery = new Aldenex.ChillerSelector.WaterToWater.UnitInfo();
            double DB3Coefficient = 1.0;

            // The cooling geo side, user side and limits come from the constants set in Setup.
            // Heat-transfer coefficients and flow limits come from the loaded data set.
            unitInfoCooling.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            unitInfoCooling.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            unitInfoCooling.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            unitInfoCooling.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            unitInfoCooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            unitInfoCooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            unitInfoCooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            unitInfoCooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            unitInfoCooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
            unitInfoCooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            unitInfoCooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            unitInfoCooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            unitInfoCooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            unitInfoCooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            unitInfoCooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            unitInfoCooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            unitInfoCooling.Capacity = DS.GeneralData.Cooling.Capacity;
            unitInfoCooling.Power = DS.GeneralData.Cooling.Power;
            unitInfoCooling.Current = DS.GeneralData.Cooling.Current;

            //  Load envelopes only for checking: must be observed for both cooling / heating modes
            if (DS.Results.Cooling.ToDo) unitInfoCooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
            if (DS.Results.Heating.ToDo)
            {
                // Heating starts as a deep copy of cooling, so it inherits the cooling exchanger
                // temperatures and limits, then replaces only the polynomials and envelopes.
                // Changing the heating info leaves cooling untouched.
                unitInfoHeating = unitInfoCooling.DeepCopy();
                unitInfoHeating.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
                unitInfoHeating.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
                unitInfoHeating.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
            }

            if (DS.Results.Recovery.ToDo)
            {
                unitInfoRecovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                unitInfoRecovery.Power = -1;
                unitInfoRecovery.Capacity = DS.GeneralData.Recovery.Capacity;
                unitInfoRecovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                unitInfoRecovery.inner_exchanger.DT = RECOVERY_WATER_DT;
                unitInfoRecovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                unitInfoRecovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                unitInfoRecovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                unitInfoRecovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                unitInfoRecovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // Modes not requested keep the empty UnitInfo created above. The two null slots and
            // the 400/400 volts are passed as they are.
            calcController = new WaterToWater(unitInfoCooling, null, unitInfoHeating, unitInfoRecovery, null, nominalVolt, unitVolt, DS.CalculationRule);
            calcController.IsWaterReversible = true;
            calcController.SkipStatusOnErrors = this.SkipStatusOnErrors;
            calcController.Run(DS);
            DS.Messages.AddRange(calcController.Messages);
            // StandardCalc stops after the main run, with no part-load rows and no IPLV update.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.StandardCalc) return;

            // Part-load keys are the same model/version pair as the polynomial lookup; the mode
            // argument does not change them.
            var versioned_data = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            
            //  p.l.f. calculation: cooling
            if (DS.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), versioned_data.Item1, versioned_data.Item2, partLoad.OperatingMode.Cooling))
            {
                calcController.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, versioned_data.Item1, versioned_data.Item2, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, DB3Coefficient);
            }

            //  p.l.f. calculation: heating
            if (DS.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), versioned_data.Item1, versioned_data.Item2, partLoad.OperatingMode.Heating))
            {
                calcController.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, versioned_data.Item1, versioned_data.Item2, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, DB3Coefficient);
            }

            //  energetic analysis template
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

                //  Checks pl100 temperatures
                bool _unused;
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), versioned_data.Item1, versioned_data.Item2, DS.Results.Cooling.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out _unused, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, DB3Coefficient, DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), true, partLoad.OperatingMode.Cooling, rule: DS.CalculationRule);
                //  Load duplicate data
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                // The out flag from Calculate turns into a low-temperature warning on the cooling
                // results.
                if (_unused)
                {
                    DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
                }
            }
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

                //  Fixing template table
                bool _unused;
                // The heating table is recalculated from the same seeded row 0. This call passes
                // the heating DTs, the heating user-side outlet minimum and the heating pump
                // copies.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), versioned_data.Item1, versioned_data.Item2, DS.Results.Heating.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN, out _unused, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, DB3Coefficient, DS.Results.Heating.OuterPumps.DeepCopy(), DS.Results.Heating.InnerPumps.DeepCopy(), true, partLoad.OperatingMode.Heating, rule: DS.CalculationRule);
                //  Load duplicate data
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                if (_unused)
                {
                    DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
                }
            }

            //  compute IPLV index
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), versioned_data.Item1, versioned_data.Item2, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power, COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient, DS.GeneralData.CoolingCircuit.ThermalDispersion, DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(), true, Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Returns the polynomial coefficients for one curve, with the outer water temperature the
        /// polynomial needs. Heating curves are looked up under the cooling curve types, with the
        /// temperature taken from the heating geo side. Types not listed get NaN as the
        /// temperature.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double externalTemperature;
            // Uses the engine's current code, so it reads the size and keys of the code already
            // loaded.
            var versioned_data = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                case Generic.ePolyType.PartialRecoveryCapacity:
                    //  External/Internal polynomial updates ambient temperature (DT-ext)
                    externalTemperature = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature, COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Cooling);
                    break;
                case Generic.ePolyType.HeatingCapacity:
                    // unitType is the local copy of the parameter; it is remapped so that the
                    // lookup below asks for the cooling curve type.
                    unitType = Generic.ePolyType.CoolingCapacity;
                    externalTemperature = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;
                case Generic.ePolyType.HeatingAbsorbed:
                    unitType = Generic.ePolyType.CoolingAbsorbed;
                    externalTemperature = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature, HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, Aldenex.ChillerSelector.Calculator.OperatingMode.Heating);
                    break;

                default:
                    externalTemperature = double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), versioned_data.Item1, versioned_data.Item2, unitType, 0, externalTemperature);
        }

        /// <summary>
        /// Adds pump lists, electrical currents and weights to DS. It must run after LoadValues,
        /// because it adds onto the loaded figures.
        /// </summary>
        private void loadPlumbingData()
        {
            //  Get pump permanence.
            if (unitConfig.IsValue("pump_user", "00") && unitConfig.IsValue("pump_geo", "00")) return;

            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Cooling.OuterPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_geo"), unitVolt);
            // Heating gets deep copies, so later work on the heating pump lists does not change
            // the cooling lists.
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            // Only inner and outer cooling pumps are added, once each. FLA and LRA grow only when
            // already above zero, so a zero value stays zero. For example, FLA 50 with two pumps
            // of 3.2 becomes 56.4.
            foreach (var pmp in DS.Results.Cooling.InnerPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += pmp.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += pmp.MaximumInputCurrent;
            }
            foreach (var pmp in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0) DS.GeneralData.Electrics.FLA += pmp.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0) DS.GeneralData.Electrics.LRA += pmp.MaximumInputCurrent;
            }
            //  Sums pumps weights to uint weight
            if (DS.Results.Cooling.InnerPumps.Count() > 0 && DS.GeneralData.Weight_empty > 0) DS.Results.Cooling.InnerPumps.ForEach(p => { DS.GeneralData.Weight_empty += (int)p.Weight; });
            if (DS.Results.Cooling.InnerPumps.Count() > 0 && DS.GeneralData.Weight_working > 0) DS.Results.Cooling.InnerPumps.ForEach(p => { DS.GeneralData.Weight_working += (int)p.Weight; });
            if (DS.Results.Cooling.OuterPumps.Count() > 0 && DS.GeneralData.Weight_empty > 0) DS.Results.Cooling.OuterPumps.ForEach(p => { DS.GeneralData.Weight_empty += (int)p.Weight; });
            if (DS.Results.Cooling.OuterPumps.Count() > 0 && DS.GeneralData.Weight_working > 0) DS.Results.Cooling.OuterPumps.ForEach(p => { DS.GeneralData.Weight_working += (int)p.Weight; });

            if (!DS.Results.hasPumps())
            {
                // Marked non-clearable. After a restore, GetUnitData returns false at once
                // whenever DS still holds messages.
                DS.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        //  Read envelopes
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Uses the size and application of the code currently in the engine. GetAvailableUnits
            // calls the other overload to test options not yet chosen.
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            // Cooling is always passed in the fourth argument, and the caller's mode goes in the
            // last one.
            return Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling, operationMode);
        }
    }
}
