/*
 * Sets up and computes one air-to-water chiller with free cooling, driven by a commercial code
 * that the ConfigEngine parses into option keys (size, model, version, plumbing, coil,
 * heat_recovery). GetUnitData is the main entry: it reloads database values only when the
 * commercial code changes, then runs calcWorkingModes. calcWorkingModes feeds polynomials from
 * loadPolyData and limits from loadEnvelopes into an AirToWater run, then adds the part-load and
 * IPLV figures. The fields oldComCode, unitVolt, nominalVolt, standby_pumps and the inherited ke
 * hold results between calls, so TechnicalDocument and GetNotes report whatever the last
 * GetUnitData call stored. Init must run before any other member, because Setup fills in the
 * temperature limits that everything else reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using Generic = zentaVio.Generic;
using NCalc;
using PageDocument;

namespace Selection.air_to_water
{
    internal class TBA_2507_FC: _Base
    {
        /// <summary>
        /// Commercial code of the data currently loaded into ke; GetUnitData compares against it to
        /// skip reloading, and resets it to empty after a failed load so the next call tries again.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Set to 400 each time GetUnitData reloads data; passed to the pump lookup and to the
        /// AirToWater calculation, together with nominalVolt.
        /// </summary>
        private int unitVolt = 0;
        private int nominalVolt = 0;
        private Generic.eSelectionType selType;
        /// <summary>
        /// Number of extra pumps to report on top of the calculated pump list; recomputed by
        /// loadPlumbingData each time data is reloaded.
        /// </summary>
        private int standby_pumps = 0;

        /// <summary>
        /// Standalone initialisation: this class owns the ConfigEngine, so later calls are free to
        /// overwrite its CommercialCode (isEngineLinked is false).
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // In Checking mode the engine binds to matches, and UpdateCoolTBS later takes its
            // input limits from the envelopes instead of the fixed defaults.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Linked initialisation: the shared engine already holds the commercial code, so
        /// isEngineLinked stops the other methods from overwriting it. The selection type is
        /// inferred back from BindToMatches.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Performance;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fixed working limits and reference points in °C; must run before any load or envelope
        /// call, because those read these values.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 44;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = 5;
            COOLING_WATER_OUT_MAX = 25;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 15;
            COOLING_WATER_DT = 5.0;

            // Free-cooling water inlet limits are derived from the chilled-water limits: 5 + 3 = 8
            // and 25 + 15 = 40.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;

            FREECOOLING_AIR_MIN = -20;
            // Air must stay at least 2 degrees below the hottest inlet water, so with the values
            // above the maximum free-cooling air temperature is 40 - 2 = 38.
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            UnitInfo.Family = Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Calculator.UnitInfos.Types.FreeCooling;
        }

        /// <summary>
        /// Loads or reuses the unit's data for unitDS.CommercialCode, optionally recalculates, and
        /// returns the result through unitDS. It returns false when the code cannot be parsed, the
        /// database load fails, or the data set has errors.
        /// </summary>
        public override bool GetUnitData(ref Calculator.sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as last time: the loaded database values in ke are reused, and only the
            // calculation is repeated.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Copies the cached data into unitDS, keeping the pumps. Any message produced
                    // here aborts the call, before calcWorkingModes runs.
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
                // New commercial code: unitDS becomes the working data set, and everything is
                // reloaded from the database.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                ke.UnitSize = unitConfig.GetKey("size");
                // A code that cannot be parsed clears the cache key, so a retry with the same code
                // is not taken for already loaded.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Both voltages are fixed here at every reload, before loadPlumbingData and the
                // AirToWater run read them.
                unitVolt = 400;
                nominalVolt = 400;

                // Each data table is looked up by a key that BuildDbVersion builds from model and
                // version, with plumbing, refrigerant or heat_recovery added where that table
                // depends on them.
                if (!ke.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   string.Empty,
                                   string.Empty,
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("refrigerant")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"))))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                // The drawing name gets the "_SP" suffix only when the technical space is not
                // empty.
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", "i", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                loadPlumbingData();

                // For the coil options R, S and V, weights and gas/oil charges are blanked, so no
                // value is reported for them.
                if (unitConfig.IsValue("coil", "R") ||
                    unitConfig.IsValue("coil", "S") ||
                    unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }

            if (CalculateToo) { calcWorkingModes(); }
            // Working weight is the empty weight plus the water exchanger content, truncated to
            // int. For example, 1200 + 85.7 gives 1285.
            if ((ke.GeneralData.Weight_empty > 0) && (ke.GeneralData.WaterExchanger.Content > 0))
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

                // When heat_recovery is not "°", the recovery exchanger content is also added; if
                // that content is 0, the working weight is set to 0 instead.
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        ke.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            // The result is returned through the ref parameter; success means the message list
            // holds no errors, even when warnings are present.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the (model, version) pair that polynomial and part-load lookups use as their
        /// key. It returns an empty pair when the class is not initialised or the code cannot be
        /// parsed.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                // A parse error is checked only when this call set the code itself; a linked
                // engine is trusted as it stands.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            return Tuple.Create(unitConfig.GetKey("model"), unitConfig.GetKey("version"));
        }

        /// <summary>
        /// Expects ctrls[0] to be the air temperature control and ctrls[1] the leaving water
        /// temperature control.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolTBS(ctrls[0], ctrls[1]);
        }

        /// <summary>
        /// Returns this unit's own envelopes only when the engine really holds commercialCode. A
        /// linked engine set to another code falls back to the base implementation.
        /// </summary>
        public override List<Calculator.Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            else
            {
                return base.GetEnvelopes(commercialCode, mode);
            }
        }

        /// <summary>
        /// Lists configurations of this unit that match the searched features and the requested
        /// capacities. Each item is the unit code paired with the unit name followed by the joined
        /// option keys.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Calculator.sAWchiller referenceDS)
        {
            var outList = new List<Tuple<string, string>>();
            DataTable unit_subset;
            var LMW_model = new List<string>();
            var LMW_versionT = new List<string>();
            var LML_versionF = new List<string>();
            var LMW_cooling_range = new Tuple<int, int>(0, 0);
            var LMW_heating_range = new Tuple<int, int>(0, 0);

            // Units without free cooling can never match, so the search ends early.
            if (!searchedKeys.Contains("air_freecooling"))
            {
                return outList;
            }

            LMW_versionT.Add("F");
            LMW_versionT.Add("P");

            // Each efficiency feature adds a model letter to the search. With neither of them
            // there is nothing to search for.
            if (searchedKeys.Contains("version-highefficiency"))
            {
                LMW_model.Add("A");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                LMW_model.Add("E");
            }

            if (LMW_model.Count == 0)
            {
                return outList;
            }

            for (int i = 0; i < LMW_versionT.Count; i++)
            {
                for (int j = 0; j < LML_versionF.Count; j++)
                {
                    LMW_model.Add(Generic.BuildDbVersion(LMW_versionT[i], LML_versionF[j]));
                }
            }

            // The capacity window is the asked value ± tolerance percent, truncated to int. For
            // example, 100 kW at 10 % gives (90, 110). A value of 0 leaves the range at (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                LMW_cooling_range = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)),
                                                        (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            }
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
            {
                LMW_heating_range = new Tuple<int, int>((int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100.0)),
                                                        (int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100.0)));
            }

            // The free-cooling range goes in the heating slot of the range search; the null slot
            // is left empty.
            unit_subset = Generic.FindUnitRange(unitCode, LMW_model.ToArray(), LMW_cooling_range, null, LMW_heating_range);

            if (unit_subset == null || unit_subset.Rows.Count == 0)
            {
                return outList;
            }

            var keys = unitConfig.GetChosenOptions();
            foreach (DataRow row in unit_subset.Rows)
            {
                // The current options are reused as a template; only size, model and version are
                // replaced per candidate row.
                keys[0] = row["Size"].ToString();
                // The Version column must hold the model and the version separated by a space; the
                // first two parts are used.
                var versions = row["Version"].ToString().Split(' ');
                keys[unitConfig.GetKeyIndex("model")] = versions[0];
                keys[unitConfig.GetKeyIndex("version")] = versions[1];

                // Only rows whose key set passes the engine's configuration check are returned.
                if (unitConfig.CheckConfiguration(keys))
                {
                    outList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", keys.ToArray())));
                }
            }
            return outList;
        }

        /// <summary>
        /// Builds the technical data sheet from the last calculation. It returns null until
        /// GetUnitData has loaded data.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            // The pump count includes the standby pumps, and the plumbing label is omitted for the
            // "00" plumbing option.
            return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false,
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
        /// Returns warning notes only when warningOnly is true; otherwise, or when no data is
        /// loaded, the list is empty.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var outList = new List<Document.baseElement>();
            if (ke == null)
            {
                return outList;
            }

            // The first cooling envelope carrying a rule means the working point needs a check.
            // The note chosen then depends on whether the leaving water is above 14 °C.
            if (warningOnly)
            {
                if (!string.IsNullOrEmpty(ke.Results.Cooling.Envelopes[0].Rules))
                {
                    outList.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));

                    if (ke.Results.Cooling.WaterExchanger.OutletTemperature > 14)
                    {
                        outList.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
                    }
                    else
                    {
                        outList.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
                    }
                }
                // Sub-zero cooling air adds a note naming an accessory that is needed.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < 0)
                {
                    outList.Add(new Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLATB")));
                }
                // Glycol above 20 % adds an alert asking to verify the exchanger.
                if (ke.Results.Cooling.WaterExchanger.Glycol > 20)
                {
                    outList.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
                }
            }

            return outList;
        }

        /// <summary>
        /// Clamps the air and leaving-water input controls to valid ranges and sets their minimum
        /// and maximum.
        /// </summary>
        private void UpdateCoolTBS(Calculator.control_item tbox, Calculator.control_item wout_tbox)
        {
            double TBmin = COOLING_AIR_MIN, TBmax = COOLING_AIR_MAX, TBdfl = COOLING_AIR;
            double WOmin = COOLING_WATER_OUT_MIN, WOmax = COOLING_WATER_OUT_MAX;
            double holder = 0;

            // In Checking mode the limits come from the union of the cooling envelopes: the Y axis
            // gives air temperature and the X axis gives leaving water temperature.
            if (selType == Generic.eSelectionType.Checking)
            {
                List<Calculator.Envelope> envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                TBmin = envs.Min(envelope => envelope.MinY());
                TBmax = envs.Max(envelope => envelope.MaxY());

                WOmin = envs.Min(envelope => envelope.MinX());
                WOmax = envs.Max(envelope => envelope.MaxX());
            }

            // Rounding to 5 decimals keeps floating-point noise at a bound from counting as out of
            // range. An air value outside the range is reset to the default (35), not clamped.
            holder = Math.Round(tbox.value, 5);
            if (holder < TBmin | holder > TBmax)
            {
                tbox.value = TBdfl;
            }
            tbox.minimum_value = TBmin;
            tbox.maximum_value = TBmax;

            // Leaving water is clamped to the nearest bound instead. For example, 3 becomes 5 and
            // 30 becomes 25 with the default limits.
            holder = Math.Round(wout_tbox.value, 5);
            if (holder < WOmin)
            {
                wout_tbox.value = WOmin;
            }
            if (holder > WOmax)
            {
                wout_tbox.value = WOmax;
            }
            wout_tbox.minimum_value = WOmin;
            wout_tbox.maximum_value = WOmax;
        }

        /// <summary>
        /// Runs the full calculation on ke. It builds cooling, free-cooling and optional recovery
        /// inputs, runs AirToWater, and then, unless the mode is simplified, adds energy analysis,
        /// part-load data and IPLV.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater unit;
            var cooling = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            var freeCool = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            var recovery = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            cooling.Power = ke.GeneralData.Cooling.Power;
            cooling.Current = ke.GeneralData.Cooling.Current;
            cooling.Air_temperature = COOLING_AIR;
            cooling.WaterOut_temperature = COOLING_WATER_OUT;
            cooling.DT = COOLING_WATER_DT;
            cooling.DT_min = COOLING_WATER_DT_MIN;
            cooling.DT_max = COOLING_WATER_DT_MAX;
            cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            // Passing the current leaving water temperature keeps only the envelopes whose rule
            // holds at that temperature.
            cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, ke.Results.Cooling.WaterExchanger.OutletTemperature);

            freeCool.Capacity = ke.GeneralData.FreeCooling.Capacity;
            freeCool.Power = ke.GeneralData.FreeCooling.Power;
            freeCool.Air_temperature = FREECOOLING_AIR;
            freeCool.WaterOut_temperature = FREECOOLING_WATER_IN;
            freeCool.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            freeCool.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_AirMode);
            // Free cooling uses the fixed envelope built in loadEnvelopes rather than database
            // envelopes.
            freeCool.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);

            // The recovery polynomial is loaded first. Recovery then stays active only when the
            // cooling air is at least 20 °C, but the recovery inputs are still filled in either
            // way.
            if (ke.Results.Recovery.ToDo)
            {
                recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;

                recovery.Capacity = ke.GeneralData.Recovery.Capacity;
                recovery.Power = ke.GeneralData.Recovery.Power;
                recovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.DT = RECOVERY_WATER_DT;
                recovery.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            unit = new AirToWater(cooling, freeCool, null, recovery, nominalVolt, unitVolt, ke.CalculationRule);

            unit.IsVBlock = true;
            unit.HighPerformanceFan = true;
            unit.SkipStatusOnErrors = SkipStatusOnErrors;
            unit.Run(ke);
            // The calculator's messages are appended to those already in ke, such as a pump
            // mismatch from loadPlumbingData.
            DCPXon = unit.IsDCPactive;
            ke.Messages.AddRange(unit.Messages);

            // Simplified mode stops after the basic run and skips all part-load and energy work.
            if (CalculationMode == Calculator.SelectionCalculationMode.Simplified)
            {
                return;
            }
            Tuple<string, string> poly_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // Cooling energy analysis runs only when the cooling result is valid and part-load
            // data exists for this size and key pair.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), poly_keys.Item1, poly_keys.Item2, partLoad.OperatingMode.Cooling))
            {
                unit.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, poly_keys.Item1, poly_keys.Item2, COOLING_WATER_DT, 1, ke.Results.Cooling.WaterExchanger.InletTemperature);
            }

            if (ke.Results.FreeCooling.Status)
            {
                unit.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, poly_keys.Item1, poly_keys.Item2, COOLING_WATER_DT, 1,
                                                          freeCool, cooling, nominalVolt, unitVolt);
            }

            // Part-load points are calculated on a copy of the pumps, so the pump results of the
            // main run are left unchanged.
            if ((ke.Results.Cooling.PartLoadData.Count > 0) && ke.Results.Cooling.Status)
            {
                // A point with no water ΔT falls back to the design water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                part_load.Calculate(unitConfig.UnitCode, unitConfig.GetKey("size"), poly_keys.Item1, poly_keys.Item2, ke.Results.Cooling.PartLoadData,
                                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                    1, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);
                // Force EER calc if at full load
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // At 100 % load the first point takes the full-load result directly instead of
                    // the part-load estimate.
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            // IPLV is calculated whenever the run is not simplified, even when the cooling status
            // is false, using the 50 Hz AHRI rule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), poly_keys.Item1, poly_keys.Item2,
                                                         ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                                         COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                                         ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Fetches polynomial coefficients for the given type, keyed by size and the model/version
        /// pair. The ambient temperature passed depends on the type.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double ambTemp;
            Tuple<string, string> poly_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingAbsorbed:
                case Generic.ePolyType.CoolingCapacity:
                    ambTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.FreeCoolingCapacity_AirMode:
                    // The free-cooling air-mode polynomial is loaded with an ambient temperature
                    // of 0.
                    ambTemp = 0;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    ambTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    // Any other type gets NaN as its ambient temperature.
                    ambTemp = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), poly_keys.Item1, poly_keys.Item2, unitType, 0, ambTemp, 0);
        }

        /// <summary>
        /// Loads the pumps for the plumbing option, counts standby pumps and adds pump current to
        /// the electrical ratings.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            // Plumbing "00" means no pumps: the lists stay as loaded and standby_pumps stays 0.
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            // Free cooling gets its own copy of the pump list, so changes made by one mode do not
            // affect the other.
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            // Plumbing codes starting with D or J count the whole pump list again as standby. For
            // example, 2 loaded pumps are reported as 4 in the technical document.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("J"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            // Each pump's maximum current is added to FLA and LRA, but only to ratings that are
            // already positive; a rating of 0 stays 0.
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }

            // A missing pump match raises a message that cannot be cleared.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Returns the working envelopes for a mode. Free cooling gets a fixed envelope; other
        /// modes are read from the database and filtered by the optional leaving water temperature.
        /// </summary>
        private List<Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, double waterOutletTemperature = double.NaN)
        {
            // The free-cooling envelope uses inlet water on X and air on Y. With the Setup values
            // its points are (8, -20), (8, 6), (40, 38) and (40, -20), so the air stays 2 degrees
            // below the water inlet.
            if (operationMode == Generic.eCalcWhere.FreeCooling)
            {
                var outValue = new List<Calculator.Envelope>();
                var env = new Calculator.Envelope();

                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                env.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                env.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                env.LocalizationTag = "std";
                env.Type = Calculator.Envelope.EnvelopeType.Standard;
                outValue.Add(env, Generic.eCalcWhere.FreeCooling);

                return outValue;
            }

            // The database lookup uses the same model/version key as the data tables in
            // GetUnitData.
            var envelopes = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"),
                                                  Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version")),
                                                  operationMode);
            var outList = new List<Calculator.Envelope>();

            // Without a temperature, at most one envelope is returned for each noise tag. When a
            // tag has two or more, the second is merged into the first and a deep copy of the
            // result is returned.
            if (double.IsNaN(waterOutletTemperature))
            {
                var filteredEnv = envelopes.Where(env => env.Tag == "highNoise").ToArray();
                if (filteredEnv.Length > 1)
                {
                    filteredEnv[0].MergeWith(filteredEnv[1]);
                }
                if (filteredEnv.Length > 0)
                {
                    outList.Add(filteredEnv[0].DeepCopy());
                }

                filteredEnv = envelopes.Where(env => env.Tag == "lowNoise").ToArray();
                if (filteredEnv.Length > 1)
                {
                    filteredEnv[0].MergeWith(filteredEnv[1]);
                }
                if (filteredEnv.Length > 0)
                {
                    outList.Add(filteredEnv[0].DeepCopy());
                }

                return outList;
            }

            // With a temperature given, envelopes without a rule are always kept.
            foreach (var envelope in envelopes)
            {
                if (string.IsNullOrEmpty(envelope.Rules))
                {
                    outList.Add(envelope);
                    continue;
                }

                // The rule is an NCalc expression that reads the leaving water temperature as
                // parameter "two" and must return a bool; the envelope is kept when it returns
                // true.
                var expr = new NCalc.Expression(envelope.Rules);
                expr.Parameters["two"] = waterOutletTemperature;
                if ((bool)expr.Evaluate())
                {
                    outList.Add(envelope);
                }
            }

            return outList;
        }
    }
}
