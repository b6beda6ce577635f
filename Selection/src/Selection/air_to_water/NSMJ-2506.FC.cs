/*
 * Runs selection for one air-cooled free-cooling chiller line. It parses a commercial code through
 * a ConfigEngine, then loads the unit's database values, pumps and polynomials into ke. From that
 * data it computes cooling, free-cooling and optional recovery results. Init stores the engine and
 * calls Setup, which fixes the temperature limits that every later step reads. GetUnitData is the
 * main entry point: it reloads only when the commercial code changes, then calcWorkingModes builds
 * the AirToWater model and, outside Normal mode, adds part-load and IPLV figures. The other
 * overrides serve controls, envelopes, unit search, technical documents and notes from what
 * GetUnitData left in ke.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using Newtonsoft.Json;
using System.Data;

namespace Selection.air_to_water
{
    /// <summary>
    /// Each instance caches one loaded unit: the last commercial code, the voltages and standby
    /// pump count found for it, and the selection type set at Init.
    /// </summary>
    class NSMJ_2506_FC : _Base
    {
        /// <summary>
        /// Commercial code of the data now held in ke; it is reset to empty whenever a load fails,
        /// so the next GetUnitData call reloads instead of reusing half-loaded data.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Both are set to 400 on each reload and are passed to the pump lookup and to the
        /// AirToWater model.
        /// </summary>
        private Int32 unitVolt, nominalVolt;
        private Generic.eSelectionType selType;
        /// <summary>
        /// Pumps counted on top of the running ones in the technical document; set by
        /// loadPlumbingData, zero unless plumbing starts with D.
        /// </summary>
        private Int32 standby_pumps;

        /// <summary>
        /// The .UE suffix is stripped only from unitCode, which feeds database lookups, while the
        /// ConfigEngine is built from the full code. Checking selections bind the engine to
        /// matches. The engine is owned here, so later methods may rewrite its commercial code.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;
            this.unitConfig = new ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking ? true : false;
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;

            Setup();
        }
        /// <summary>
        /// Linked variant: the caller keeps the engine, so isEngineLinked is true and no method
        /// here assigns its CommercialCode. The selection type is cast from the engine's
        /// BindToMatches flag, 1 when set and 0 otherwise.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            this.selType = (Generic.eSelectionType)(engine.BindToMatches ? 1 : 0);
            this.unitConfig = engine;
            this.isEngineLinked = true;

            Setup();
        }
        /// <summary>
        /// Must run before any other call, since the limits and defaults below are read by
        /// GetUnitData, the controller updates, calcWorkingModes and loadEnvelopes.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();
            
            // Limit Information
            COOLING_AIR_MIN = -20.0;
            COOLING_AIR_MAX = 50.0;
            COOLING_AIR = 35.0;

            COOLING_WATER_OUT_MIN = -10.0;
            COOLING_WATER_OUT_MAX = 20.0;
            COOLING_WATER_OUT = 7.0;

            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 15.0;
            COOLING_WATER_DT = 5.0;

            // Free-cooling inlet limits derive from the cooling limits, so the cooling values
            // above must be set first: -10 + 3 gives -7, 20 + 15 gives 35, and the free-cooling
            // air maximum becomes 35 - 2 = 33.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20.0;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2.0;

            RECOVERY_WATER_OUT_MIN = 40.0;
            RECOVERY_WATER_OUT_MAX = 55.0;
            RECOVERY_WATER_OUT = 45.0;

            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;
        }

        /// <summary>
        /// Fills unitDS for the given commercial code. A code equal to the last successful load
        /// reuses the cached data; any other code is parsed, loaded from the database and given
        /// reference temperatures and pumps. With CalculateToo the working modes are then computed.
        /// False means a parse or load failure, a rejected recovery inlet temperature, or errors in
        /// the messages.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, Boolean CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // Keeps an owned engine in step with the code even on the cached path, since later
                // calls read keys from it.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                // Use what was previously loaded
                if (CalculateToo)
                {
                    // unitDS is refreshed through ClearAndCopyDataButKeepingPumps with ke; any
                    // messages left in ke then stop the calculation and are handed back to the
                    // caller.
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
                // Reload everything
                ke = unitDS;
                // Recorded before loading so that each failure below can clear it again.
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // Reading a key is the first use of the new code, so the engine's parse result is
                // checked right after it.
                ke.UnitSize = unitConfig.GetKey("size");

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    // Clearing the cache key forces a full reload next time rather than reusing an
                    // unparsed state.
                    oldComCode = string.Empty;
                    return false;
                }
                ke.ClearData();

                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400; // Always
                nominalVolt = 400; //Always

                // Database version keys combine the model with the fan group, plumbing, heat
                // recovery or version options; a heat_recovery value of ° passes an empty recovery
                // key. Any load failure clears the cache key and returns false.
                if (!ke.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("fan_group")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("fan_group")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("plumbing")),
                                   unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("heat_recovery")),
                                   unitConfig.GetKey("heat_recovery"),
                                   unitConfig.GetKey("model"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("fan_group")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("fan_group")), null))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet is the standard outlet plus the standard difference: 7 + 5 = 12.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                // Example: 12 air exchangers and a non-empty technical space give
                // VBlock_QEi_SP.jpg, while 10 or fewer exchangers and an empty space give
                // VBlock_QEe.jpg.
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg",
                                                            (ke.GeneralData.Cooling.AirExchanger.Number > 10) ? "i" : "e",
                                                            ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Runs only on reload, so pump currents are added to FLA and LRA once per loaded
                // code and not on every cached call.
                loadPlumbingData();
            }

            if (CalculateToo)
            {
                // With heat_recovery D and a cooling outlet below 4 °C, the recovery inlet is
                // checked. For example, outlet 3 °C with inlet 30 °C adds an error and returns
                // false, while inlet 40 °C only adds a note to the recovery results.
                if (unitConfig.IsValue("heat_recovery", "D") && ke.Results.Cooling.WaterExchanger.OutletTemperature < 4.0)
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35.0)
                    {
                        unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }
                    else
                    {
                        ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // Must follow the loading above, because the polynomials are fetched with the
                // cooling air temperature and exchanger data already in ke.
                calcWorkingModes();
            }

            // The caller receives ke; success means no error among its messages.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and fan group keys used to look up polynomial and part-load data. Both
        /// are empty when no engine or unit code is set, or when an owned engine fails to parse the
        /// code. For an owned engine it also sets the commercial code as a side effect.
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
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string model = unitConfig.GetKey("model");
            string fan_speed = unitConfig.GetKey("fan_group");

            return Tuple.Create(model, fan_speed);
        }

        /// <summary>
        /// Expects at least two controls: index 0 is the cooling air temperature box and index 1
        /// the cooling water outlet box. The code is applied first so that envelope-based limits
        /// match the selected unit.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolTBS(ctrls[0]);    // Update Limits for coolTBS controller
            UpdateCoolTWout(ctrls[1]);    // Update Limits for coolTWout controller
        }

        /// <summary>
        /// A linked engine is never reassigned, so when its code differs from the requested one the
        /// base implementation answers instead of this unit's envelopes.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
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
        /// Lists configurations that match the searched keys and the asked cooling capacity.
        /// Nothing is returned unless air_freecooling is searched and at least one of the two
        /// version keys is present. Each range row's size and version go into the engine's current
        /// options, then every fan group option is tried and kept when CheckConfiguration accepts
        /// it.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> answer = new List<Tuple<string, string>>();
            DataTable found;

            List<string> versions = new List<string>();
            Tuple<int, int> CAPACITYcooling = new Tuple<int, int>(0, 0), CAPACITYfreecooling = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_freecooling"))
            {
                return answer;
            }


            // Search keys map to version letters A and E, which BuildDbVersion then turns into
            // database keys.
            if (searchedKeys.Contains("version-highefficiency"))
            {
                versions.Add("A");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                versions.Add("E");
            }

            if (versions.Count == 0)
            {
                return answer;
            }

            for (int k = 0; k < versions.Count; k++)
            {
                versions[k] = Generic.BuildDbVersion(versions[k]);
            }
            
            // The capacity window is the asked value widened by its percentage tolerance and
            // truncated to int, so 100 with 10 % gives 90 to 110. With no asked capacity the
            // window stays (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                CAPACITYcooling = new Tuple<int, int>(
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0))));
            }
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
            {
                CAPACITYfreecooling = new Tuple<int, int>(
                    (int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1 - (referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100.0))),
                    (int)(referenceDS.Results.FreeCooling.Capacity_Asked * (1 + (referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100.0))));
            }

            found = Generic.FindUnitRange(this.unitCode, versions.ToArray(), CAPACITYcooling, null, null);
            if (found == null || found.Rows.Count == 0)
            {
                return answer;
            }

            // The chosen options list is edited in place for each row and fan group. Position 0
            // receives the size, and later rows overwrite the values left by earlier ones.
            List<string> options = unitConfig.GetChosenOptions();

            foreach (DataRow row in found.Rows)
            {
                options[0] = row["Size"].ToString();
                options[unitConfig.GetKeyIndex("version")] = row["Version"].ToString();

                foreach (var _item in unitConfig.GetKeyOptionList("fan_group"))
                {
                    options[unitConfig.GetKeyIndex("fan_group")] = _item;

                    if (unitConfig.CheckConfiguration(options))
                    {
                        {
                            // The second item is the unit name followed by every option value
                            // concatenated, in option order.
                            answer.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
                        }
                    }
                }
            }
            return answer;
        }

        /// <summary>
        /// This unit line always reports fan speed control.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return true;
        }


        /// <summary>
        /// Returns null until a unit is loaded. The reported pump count is the running pumps plus
        /// standby_pumps, for example 2 + 2 = 4 with D plumbing. With plumbing 00 no plumbing key
        /// is passed.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) { return null; }

            bool hasOptionalXP7 = false,
                 hasOptionalC = false;

            return Generic.GetTechnicalDocument(language,
                                                unitConfig,
                                                "model",
                                                hasOptionalXP7,
                                                hasOptionalC,
                                                hasOptionalXP10,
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
        /// Only warningOnly requests produce notes; otherwise the list comes back empty. One note
        /// covers a D recovery unit whose recovery is off (calcWorkingModes clears it below 20 °C
        /// air). The other asks for the XLA accessory when a K fan group runs below -10 °C air.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> tags = new List<Document.baseElement>();
            if (ke == null)
            {
                return tags;
            }

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    tags.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }
                if (unitConfig.IsValue("fan_group", "K"))
                {
                    if (ke.Results.Cooling.AirExchanger.DryTemperature < -10.0)
                        tags.Add(new Document.FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }
            }
            return tags;
        }

        //*************************************************
        // CONTROLLER implementation
        private void UpdateCoolTBS(control_item tbox)
        {
            // Limits start from the Setup range. The value is rounded to five decimals before
            // comparison, so tiny floating-point noise just past a limit does not reset it.
            double min_limit = COOLING_AIR_MIN,
                   max_limit = COOLING_AIR_MAX,
                   std_value = COOLING_AIR,
                   value = Math.Round(tbox.value, 5);

            // Checking selections take the air limits from the Y range over all cooling envelopes
            // instead.
            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min_limit = envelopes.Min(envelope => envelope.MinY());
                max_limit = envelopes.Max(envelope => envelope.MaxY());
            }

            if (unitConfig.IsValue("heat_recovery", "T"))
            {
                // When Desuperheater is requested, limit operation down to 0
                min_limit = 0.0;
            }

            // Out-of-range values reset to the standard value, for example 55 against a maximum of
            // 50 becomes 35.
            if (value < min_limit || value > max_limit)
            {
                tbox.value = std_value;
            }
            tbox.minimum_value = min_limit;
            tbox.maximum_value = max_limit;
        }
        /// <summary>
        /// Same scheme as the air box, applied to the water outlet and using the X range of the
        /// cooling envelopes when checking.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min_limit = COOLING_WATER_OUT_MIN,
                   max_limit = COOLING_WATER_OUT_MAX,
                   std_value = COOLING_WATER_OUT,
                   value = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min_limit = envelopes.Min(envelope => envelope.MinX());
                max_limit = envelopes.Max(envelope => envelope.MaxX());
                // Keeps the reset value inside a narrower envelope: a maximum of 5 turns the
                // default of 7 into 5.
                if (std_value > max_limit)
                {
                    std_value = max_limit;
                }
            }
            if (value < min_limit || value > max_limit)
            {
                tbox.value = std_value;
            }
            tbox.minimum_value = min_limit;
            tbox.maximum_value = max_limit;
        }

        //*************************************************
        // BASE LOADERS
        private void calcWorkingModes()
        {
            // Builds the cooling, free-cooling and recovery inputs and runs the AirToWater model
            // on ke. Outside Normal mode it then adds energy analyses, part-load points and IPLV.
            AirToWater wp;

            AirToWater.UnitInfo ccInfo = new AirToWater.UnitInfo(),
                                fcInfo = new AirToWater.UnitInfo(),
                                recInfo = new AirToWater.UnitInfo();
            // Full load fraction, used by every energy analysis and part-load call below.
            double fracLoad = 1.0;

            ccInfo.WaterOut_temperature = COOLING_WATER_OUT;
            ccInfo.DT = COOLING_WATER_DT;
            ccInfo.DT_min = COOLING_WATER_DT_MIN;
            ccInfo.DT_max = COOLING_WATER_DT_MAX;
            ccInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            ccInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            ccInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            ccInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            ccInfo.Power = ke.GeneralData.Cooling.Power;
            ccInfo.Current = ke.GeneralData.Cooling.Current;
            ccInfo.Air_temperature = COOLING_AIR;
            // Polynomials are fetched with the cooling air dry temperature already in ke, so
            // results must hold the requested conditions before this runs.
            ccInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            ccInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            ccInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            fcInfo.Capacity = ke.GeneralData.FreeCooling.Capacity;
            fcInfo.Power = ke.GeneralData.FreeCooling.Power;
            // The free-cooling info carries the free-cooling inlet reference in its
            // outlet-temperature field.
            fcInfo.WaterOut_temperature = FREECOOLING_WATER_IN;
            fcInfo.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            fcInfo.Air_temperature = FREECOOLING_AIR;
            fcInfo.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_AirMode);
            fcInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);

            // Recovery inputs are filled only when recovery is requested. Afterwards it stays
            // requested only at 20 °C air or above, so 15 °C turns it off and GetNotes then
            // reports it.
            if (ke.Results.Recovery.ToDo)
            {
                recInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                recInfo.Power = ke.GeneralData.Recovery.Power;
                recInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                recInfo.DT = RECOVERY_WATER_DT;
                recInfo.DT_min = RECOVERY_WATER_DT_MIN;
                recInfo.DT_max = RECOVERY_WATER_DT_MAX;
                recInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                recInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
            }
            // After the run, DCPXon takes the model's flag and the model's messages are appended
            // to ke.
            wp = new AirToWater(ccInfo, fcInfo, null, recInfo, nominalVolt, unitVolt, ke.CalculationRule);
            wp.IsVBlock = true;
            wp.HighPerformanceFan = unitConfig.IsValue("fan_group", "K");
            wp.SkipStatusOnErrors = SkipStatusOnErrors;
            wp.Run(ke);
            DCPXon = wp.IsDCPactive;

            ke.Messages.AddRange(wp.Messages);
            // Normal mode stops here, before any part-load or IPLV work.
            if (CalculationMode == SelectionCalculationMode.Normal)
            {
                return;
            }

            var poly_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // Cooling energy analysis needs a valid cooling result and part-load data for this
            // size, model and fan group. Free cooling needs only a valid result.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), poly_keys.Item1, poly_keys.Item2, partLoad.OperatingMode.Cooling))
            {
                wp.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, poly_keys.Item1, poly_keys.Item2, COOLING_WATER_DT, fracLoad, double.NaN);
            }
            if (ke.Results.FreeCooling.Status)
            {
                wp.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, poly_keys.Item1, poly_keys.Item2, COOLING_WATER_DT, fracLoad, fcInfo, ccInfo, nominalVolt, unitVolt);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first point with no water difference takes the full-load flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0.0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), poly_keys.Item1, poly_keys.Item2, ke.Results.Cooling.PartLoadData,
                                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                    fracLoad, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);
                // When the first point is full load, its figures are replaced by the main results
                // so the table matches them exactly; EER takes the cooling COP.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }
            // IPLV uses Generic.AHRI_RULE_FOR_50HZ rather than the unit's calculation rule, on a
            // copy of the pumps.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(this.unitCode, this.unitConfig.GetKey("size"), poly_keys.Item1, poly_keys.Item2,
                                                         ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                                                         ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }
        /// <summary>
        /// Loads coefficients for one polynomial type. The air temperature argument is the cooling
        /// dry temperature for cooling and recovery, 0 for free cooling and NaN for any other type.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double airTemperature;
            var poly_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case (Generic.ePolyType.CoolingCapacity):
                case (Generic.ePolyType.CoolingAbsorbed):
                    airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case (Generic.ePolyType.FreeCoolingCapacity_AirMode):
                    airTemperature = 0.0;
                    break;
                case (Generic.ePolyType.PartialRecoveryCapacity):
                    airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    airTemperature = Double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), poly_keys.Item1, poly_keys.Item2,
                                          unitType, 0, airTemperature, 0);
        }
        /// <summary>
        /// Loads the pumps for the plumbing option into the cooling results, copies them to free
        /// cooling, and adds each pump's maximum current to the electrical totals.
        /// </summary>
        private void loadPlumbingData()
        {
            // Plumbing "00" has no pumps; the pump lists are left as they are and the standby count is zero.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            // Plumbing codes starting with D count every loaded pump a second time as standby.
            if (unitConfig.GetKey("plumbing").StartsWith("D"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Only totals already above zero are increased, so a zero value stays zero.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }
            // A plumbing option with no matching pumps adds a message marked not clearable.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }
        /// <summary>
        /// FreeCooling envelopes are built in code from the Setup limits; every other mode is read
        /// from the database by size and by model plus fan group.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            switch (operationMode)
            {
                case (Generic.eCalcWhere.FreeCooling):
                    {
                        List<Envelope> answer = new List<Envelope>();

                        Envelope freeCoolingAIR = new Envelope();
                        // Points as (water inlet, air temperature): (-7, -20), (-7, -9), (35, 33),
                        // (35, -20). The upper edge keeps the air 2 °C below the water inlet.
                        freeCoolingAIR.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                        freeCoolingAIR.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2.0));
                        freeCoolingAIR.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                        freeCoolingAIR.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                        freeCoolingAIR.LocalizationTag = "std";
                        freeCoolingAIR.Type = Envelope.EnvelopeType.Standard;
                        answer.Add(freeCoolingAIR, Generic.eCalcWhere.FreeCooling);
                        return answer;
                    }
                default:
                    {
                        return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("model"), unitConfig.GetKey("fan_group")), operationMode, Generic.eCalcWhere.None);
                    }
            }
        }

    }
}
