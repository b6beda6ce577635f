/*
 * Selection logic for one air-to-water reversible heat pump range. It fixes default temperatures
 * and their allowed ranges, loads catalogue data from the configured option keys, looks up
 * envelopes and polynomials, and runs the cooling, heating and recovery calculation. One of the
 * Init overloads must run first, because both call Setup and set unitConfig, which nearly every
 * later member reads. GetUnitData reloads catalogue data into ke only when the commercial code
 * differs from the one cached in oldComCode, then optionally runs calcWorkingModes. That
 * calculation gets polynomials through loadPolyData and envelopes through loadEnvelopes, both of
 * which read the current option keys and the air temperatures already held in ke.Results.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using PageDocument;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selection.air_to_water
{
    /// <summary>
    /// Call one of the Init overloads before any other member, since unitConfig is read almost
    /// everywhere and is only assigned there.
    /// </summary>
    class NRB_2412S_60HZ_HP : _Base
    {
        /// <summary>
        /// Commercial code whose catalogue data is currently loaded into ke. It is cleared at the
        /// start of a reload and set again only after LoadValues succeeds, so a load that fails
        /// part way makes the next call reload rather than reuse partial data.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Both are set to the same voltage from the power_supply key in GetUnitData. unitVolt also
        /// feeds the pump lookup, and the calculator receives both.
        /// </summary>
        private int unitVolt, nominalVolt;
        /// <summary>
        /// Checking makes the three option updaters take their limits from the envelopes instead of
        /// the fixed defaults set in Setup.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Standby pump count added to the running pump count in the technical document;
        /// loadPlumbingData resets it to 0 on each reload before recomputing it.
        /// </summary>
        private int standby_pumps;

        /// <summary>
        /// Stand-alone initialisation that builds its own ConfigEngine. With isEngineLinked false,
        /// later methods push each incoming commercial code into that engine.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // PER I CONFIGURATORI
            unitCode = unit_code;

            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // BindToMatches follows the selection type, so the second overload can recover selType
            // from an engine built this way.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            // Setup does not touch the engine, but both overloads must run it so the limits and
            // part_load exist before any calculation.
            Setup();
        }

        /// <summary>
        /// Initialisation around an existing ConfigEngine. The engine keeps ownership of the
        /// commercial code, and isEngineLinked stops the other methods from overwriting it.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            // PER IL MAGSELECT
            unitCode = engine.UnitCode; selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Recreates part_load and sets the default value and allowed range of every temperature
        /// input in °C, plus the unit classification flags. Calling it again discards any earlier
        /// part-load state.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            COOLING_AIR_MIN = -10d;
            COOLING_AIR_MAX = 50d;
            COOLING_AIR = 35d;

            COOLING_WATER_OUT_MIN = -8d;
            COOLING_WATER_OUT_MAX = 18d;
            COOLING_WATER_OUT = 7d;

            COOLING_WATER_DT_MIN = 3d;
            COOLING_WATER_DT_MAX = 10d;
            COOLING_WATER_DT = 5d;

            // condenser temperature = leaving water condenser temperature: 25’C to 55’C [77’F to 131’F]
            HEATING_AIR_MIN = -15d;
            HEATING_AIR_MAX = 42d;
            HEATING_AIR = 7d;

            HEATING_WATER_OUT_MIN = 25d;
            HEATING_WATER_OUT_MAX = 55d;
            HEATING_WATER_OUT = 45d;

            HEATING_WATER_DT_MIN = 3d;
            HEATING_WATER_DT_MAX = 10d;
            HEATING_WATER_DT = 5d;

            // Recovery leaving-water limits sit above the heating ones; GetUnitData separately
            // rejects a recovery inlet below 35 °C for applications 'Y' and 'Z'.
            RECOVERY_WATER_OUT_MIN = 35d;
            RECOVERY_WATER_OUT_MAX = 65d;
            RECOVERY_WATER_OUT = 45d;

            RECOVERY_WATER_DT_MIN = 3d;
            RECOVERY_WATER_DT_MAX = 15d;
            RECOVERY_WATER_DT = 5d;

            // These classification flags are set only here and are not changed by any other method
            // in this class.
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Loads or reuses catalogue data for unitDS.CommercialCode and, when CalculateToo is true,
        /// runs the calculation. It returns false on a parsing or load failure, an unknown power
        /// supply, a too-cold recovery inlet or any error message. Only the paths that reach the
        /// end replace unitDS with ke.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: catalogue data and pumps are not reloaded,
            // and only ClearAndCopyDataButKeepingPumps is applied to ke before calculating.
            if (oldComCode == unitDS.CommercialCode)
            {
                // Re-applied because PolynomialSearchKeys, UpdateOptions or GetEnvelopes may have
                // switched a stand-alone engine to another code since the last call.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Messages raised by the copy abort the call and are handed back through
                    // unitDS.Messages.
                    if (ke.Messages.Count > 0) { unitDS.Messages = ke.Messages; return false; }
                }
            }
            else
            {
                // New code: ke takes unitDS and the cache is cleared. Any early return below
                // therefore leaves oldComCode empty and forces a full reload next time.
                ke = unitDS;
                oldComCode = string.Empty;

                // if I'm not linked to an engine, the config code must be fixed, otherwise it comes from the engine itself
                if (!isEngineLinked) { unitConfig.CommercialCode = ke.CommercialCode; }

                // GetKey parses the commercial code, and a parsing failure is only visible
                // afterwards through Message.Item3, so the check must follow it.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { return false; }
                ke.ClearData();

                // i valori del cliente devono parte col giusto piede, leggendo i valori di default dal catalogo
                // poi, se ho costi personalizzati, li prendo da qua, altrimenti parto dal catalogo per sicurezza
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Power supply key picks the voltage: '2' gives 380 V, '6' gives 230 V and '7'
                // gives 460 V. Any other key fails the load with oldComCode still empty.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "2": unitVolt = 380; nominalVolt = 380; break;
                    case "6": unitVolt = 230; nominalVolt = 230; break;
                    case "7": unitVolt = 460; nominalVolt = 460; break;
                    default: return false;
                }

                // Database version strings are built from the version key combined with
                // power_supply, plumbing or heat_recovery. When heat_recovery is '°', an empty
                // string is passed for the recovery part.
                if (!ke.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")), unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                    unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                    unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"),
                    Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                    unitConfig.GetKey("version"), unitConfig.GetKey("version"), "")) { return false; }
                // Recorded only after LoadValues succeeds, so later calls with this code take the
                // quick path above.
                oldComCode = unitDS.CommercialCode;

                // Reference conditions are derived from the defaults. Cooling inlet is outlet plus
                // DT (7 + 5 = 12 °C), heating inlet is outlet minus DT (45 − 5 = 40 °C), and
                // heating wet bulb is dry bulb minus 1 (7 − 1 = 6 °C).
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Sizes from 0502 upward get the inline-fan drawing and smaller sizes the
                // recessed-fan one; either name gains an _SP suffix when the technical space is
                // not empty.
                if (unitConfig.IsSizeEqualToOrGreaterThan("0502"))
                { ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"); }
                else
                { ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"); }

                // Plumbing data load
                loadPlumbingData();
            }

            // end update results
            if (CalculateToo)
            {
                // With heat_recovery 'D' and application 'Y' or 'Z', a recovery inlet below 35 °C
                // stops the call with a message on unitDS. Otherwise a note asking to check the
                // recovery inlet is added to the recovery results.
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                        {
                            unitDS.Messages.Add(new Generic.CalculationMessage { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                            return false;
                        }

                        ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                    }
                }

                // calcWorkingModes reads ke and the engine keys, so it must follow the load or
                // copy above.
                calcWorkingModes();
            }

            // The result is false whenever ke.Messages holds an error, including those copied in
            // from the calculator.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model key and a version used for polynomial and part-load lookups; outside
        /// Air_Recovery mode, the version also includes the fan_group key. Two empty strings come
        /// back before Init or when a stand-alone engine cannot parse the code, and a linked engine
        /// ignores commercialCode.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) { return Tuple.Create(string.Empty, string.Empty); }

            if (!isEngineLinked)
            {
                // Side effect: a stand-alone engine is switched to this code and stays on it after
                // the call returns.
                unitConfig.CommercialCode = commercialCode;

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { return Tuple.Create(string.Empty, string.Empty); }
            }

            string model = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");

            if (mode != partLoad.OperatingMode.Air_Recovery)
            { version = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")); }

            return Tuple.Create(model, version);
        }

        /// <summary>
        /// Expects at least three controls, in order: cooling air dry bulb, cooling leaving water
        /// and heating leaving water. Each is clamped to its range and given new limits.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercial_code; }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateHeatTWout(ctrls[2]);
        }

        /// <summary>
        /// A stand-alone engine is switched first, so its codes always match. A linked engine
        /// holding another code falls back to the base implementation, and the extra parameters are
        /// not passed on.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }

            if (unitConfig.CommercialCode == commercialCode) { return loadEnvelopes(mode); }
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists alternative units in this range that fit the reference data. Candidates are
        /// filtered by the heat-pump keyword, the requested versions and capacity windows. For each
        /// size and version row, the first application option that gives a valid configuration and
        /// whose envelopes contain both reference leaving-water temperatures is kept. Each entry
        /// pairs the unit code with the unit name followed by the joined option keys.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> output = new List<Tuple<string, string>>();
            DataTable unitRange; List<string> versionList = new List<string>();
            // Both capacity windows stay (0, 0) when no capacity was asked for that mode.
            Tuple<int, int> capRange = Tuple.Create(0, 0), resRange = Tuple.Create(0, 0);
            List<string> optionChain;
            List<Envelope> envC, envH;
            bool foundOne;

            // check if it's an air_heatpump
            // otherwise it's not the same product
            if (!searchedKeys.Contains("air_heatpump")) { return output; }

            // loading matching versions
            if (searchedKeys.Contains("version-standard")) { versionList.Add("°"); }
            // Version keywords map to version keys: standard to '°', high efficiency to 'A', low
            // noise to 'L', low-noise high efficiency to 'E'. With no keyword matched, the list
            // passed on is empty.
            if (searchedKeys.Contains("version-highefficiency")) { versionList.Add("A"); }
            if (searchedKeys.Contains("version-lownoise-standard")) { versionList.Add("L"); }
            if (searchedKeys.Contains("version-lownoise-highefficiency")) { versionList.Add("E"); }

            // commercial code builder
            for (int i = 0; i < versionList.Count; i++) { versionList[i] = Generic.BuildDbVersion(versionList[i]); }

            //Searching of capacity range
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                capRange = Tuple.Create(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }

            //Searching of heating capacity range
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                resRange = Tuple.Create(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100), referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));
            }

            // A null or empty range table ends the search with an empty list.
            unitRange = Generic.FindUnitRange(unitCode, versionList.ToArray(), capRange, resRange, null);
            if (unitRange == null || unitRange.Rows.Count == 0) { return output; }

            // retrieving of control items
            optionChain = unitConfig.GetChosenOptions();

            // optionChain is reused across rows. Each row overwrites slot 0 as the size plus the
            // version slot, and the application slot changes as options are tried, so every other
            // slot keeps the engine's current choices.
            foreach (DataRow rw in unitRange.Rows)
            {
                optionChain[0] = rw["Size"].ToString();

                optionChain[unitConfig.GetKeyIndex("version")] = rw["Version"].ToString();

                // foundOne allows at most one entry per row; once an application passes, the
                // remaining options are skipped.
                foundOne = false;
                foreach (var opt in unitConfig.GetKeyOptionList("application"))
                {
                    if (!foundOne)
                    {
                        optionChain[unitConfig.GetKeyIndex("application")] = opt;

                        if (unitConfig.CheckConfiguration(optionChain))
                        {
                            // These envelopes use the candidate's application, version and
                            // fan_group, not the engine's current selection.
                            envC = loadEnvelopes(optionChain[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(optionChain[unitConfig.GetKeyIndex("application")], optionChain[unitConfig.GetKeyIndex("version")], optionChain[unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Cooling);
                            envH = loadEnvelopes(optionChain[unitConfig.GetKeyIndex("size")], Generic.BuildDbVersion(optionChain[unitConfig.GetKeyIndex("application")], optionChain[unitConfig.GetKeyIndex("version")], optionChain[unitConfig.GetKeyIndex("fan_group")]), Generic.eCalcWhere.Heating);

                            // checking evap temperature
                            if (envC.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) &&
                                // checking cond temperature
                                envH.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                            {
                                // Reached only when cooling leaving water lies in the cooling
                                // envelopes' X range and heating leaving water in the heating
                                // envelopes' Y range.
                                output.Add(Tuple.Create(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", optionChain.ToArray())));
                                foundOne = true;
                            }
                        }
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Fan speed control applies to versions 'L' or 'E' only above size 0352, and always to
        /// fan_group 'J' or heat_recovery 'D'. For example, version 'L' at size 0352 with neither
        /// 'J' nor 'D' gives false.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            bool toReturn = false;

            if (unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E"))
            { toReturn = unitConfig.IsSizeGreaterThan("0352"); }

            toReturn |= unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D");

            return toReturn;
        }

        /// <summary>
        /// Builds the technical document from the last results held in ke; returns null before any
        /// data is loaded or without an engine.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) { return null; }

            // DCP is listed when the calculator switched it on, or when fan speed control exists
            // without fan_group 'J'. For example, heat_recovery 'D' with any other fan group needs
            // it.
            bool needDcp = DCPXon || (hasFanSpeedControl() && !unitConfig.IsValue("fan_group", "J"));

            return Generic.GetTechnicalDocument(language, unitConfig,
                "model",
                needDcp,
                DCPXon,
                false,      // manca ASCCU (solo x ingresso in comando)
                // dati prestazionali
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature,
                ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                // dati elettrici
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                // dati idraulici
                ke.GeneralData.WaterExchanger.Connections(),
                unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count + standby_pumps,        // prepared only
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter
            );
        }

        /// <summary>
        /// Warnings are produced only when warningOnly is true. Otherwise, or before any data is
        /// loaded, the list is empty.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var elements = new List<baseElement>();

            if (ke == null) { return elements; }

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    { elements.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language))); }
                }

                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                { elements.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language))); }

                if (DCPXon)
                { elements.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX"))); }

                // Cooling air below −10 °C adds a note that the XLA accessory is needed.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                { elements.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA"))); }
            }

            return elements;
        }

        // void --------------------------------------------------------------------------------------------------
        private void UpdateCoolTBS(control_item tbox)
        {
            double min = COOLING_AIR_MIN, max = COOLING_AIR_MAX, val = COOLING_AIR, cur = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = envs.Min(envelope => envelope.MinY());
                max = envs.Max(envelope => envelope.MaxY());
            }

            if (cur < min || cur > max) { tbox.value = val; }
            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }
        /// <summary>
        /// Same clamping for cooling leaving water, using the envelopes' X axis in Checking mode.
        /// The reset value drops to the envelope maximum when that is below 7 °C. For example, an
        /// envelope maximum of 5 °C and a current value of 12 °C reset the control to 5 °C.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            // Min value= -8 °C
            // Max value= 18 °C (Client Temperature <= Leaving Water Temperature -3 °C)

            double min = COOLING_WATER_OUT_MIN, max = COOLING_WATER_OUT_MAX, val = COOLING_WATER_OUT, cur = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var envs = loadEnvelopes(Generic.eCalcWhere.Cooling);
                min = envs.Min(envelope => envelope.MinX());
                max = envs.Max(envelope => envelope.MaxX());
                if (val > max) { val = max; }   // 08-01-18 arbitrario
            }

            if (cur < min || cur > max) { tbox.value = val; }

            tbox.minimum_value = min;   // deve essere
            tbox.maximum_value = max;   // aggiornabile
        }
        /// <summary>
        /// Heating leaving water uses the heating envelopes' Y axis in Checking mode, otherwise 25
        /// to 55 °C with a 45 °C reset value. Unlike cooling, the reset value is not capped to the
        /// envelope maximum.
        /// </summary>
        private void UpdateHeatTWout(control_item tbox)
        {
            double min = HEATING_WATER_OUT_MIN, max = HEATING_WATER_OUT_MAX, val = HEATING_WATER_OUT, cur = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var envs = loadEnvelopes(Generic.eCalcWhere.Heating);
                min = envs.Min(envelope => envelope.MinY());
                max = envs.Max(envelope => envelope.MaxY());
            }

            if (cur < min || cur > max) { tbox.value = val; }

            tbox.minimum_value = min;   // deve essere
            tbox.maximum_value = max;   // aggiornabile
        }
        /// <summary>
        /// Builds cooling, heating and optional recovery inputs from ke's catalogue data and the
        /// defaults, then runs the AirToWater calculator on ke. Unless only the operating point is
        /// wanted, it then adds energy analysis, part-load rows and the cooling IPLV.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater mCalculator;
            AirToWater.UnitInfo mCoolingInfo = new AirToWater.UnitInfo(), mHeatingInfo = new AirToWater.UnitInfo(), mRecoveryInfo = new AirToWater.UnitInfo();
            // Passed as input current to the energy analysis and part-load calls below, but not to
            // IPLV.
            double inputCurrent = 1;    // 25-08-19 viene usato quello del dcp per il consumo della pompa

            mCoolingInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            mCoolingInfo.Power = ke.GeneralData.Cooling.Power;
            mCoolingInfo.Current = ke.GeneralData.Cooling.Current;
            mCoolingInfo.Air_temperature = COOLING_AIR;
            mCoolingInfo.WaterOut_temperature = COOLING_WATER_OUT;
            mCoolingInfo.DT = COOLING_WATER_DT;
            mCoolingInfo.DT_min = COOLING_WATER_DT_MIN;
            mCoolingInfo.DT_max = COOLING_WATER_DT_MAX;
            mCoolingInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            mCoolingInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            mCoolingInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // loadPolyData reads the air temperatures already in ke.Results, so the coefficients
            // match the conditions being checked.
            mCoolingInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            mCoolingInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            mCoolingInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            mHeatingInfo.Capacity = ke.GeneralData.Heating.Capacity;
            mHeatingInfo.Power = ke.GeneralData.Heating.Power;
            mHeatingInfo.Current = ke.GeneralData.Heating.Current;
            mHeatingInfo.Air_temperature = HEATING_AIR;
            mHeatingInfo.WaterOut_temperature = HEATING_WATER_OUT;
            mHeatingInfo.DT = HEATING_WATER_DT;
            mHeatingInfo.DT_min = HEATING_WATER_DT_MIN;
            mHeatingInfo.DT_max = HEATING_WATER_DT_MAX;
            // Heating uses the water exchanger's second K coefficient and cooling the first; the
            // part-load calls below keep the same pairing.
            mHeatingInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            mHeatingInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            mHeatingInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            mHeatingInfo.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            mHeatingInfo.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            mHeatingInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

            // plumbing data ---------------------------------------------
            if (unitConfig.IsValue("plumbing", "09"))
            {
                double[] flowData = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), "", "20", "0");
                // pump absorbed power to take into account: [ 1 ] --------------------
                mCoolingInfo.Power += (int)flowData[0];
                mCoolingInfo.Current += flowData[1];
                // --------------------------------------------------------------------
                mHeatingInfo.Power += (int)flowData[0];
                mHeatingInfo.Current += flowData[1];
            }
            // -----------------------------------------------------------

            // recovery data ---------------------------------------------
            if (ke.Results.Recovery.ToDo)
            {
                // Recovery coefficients use the cooling air temperature and the Air_Recovery
                // search keys, whose version leaves out fan_group.
                mRecoveryInfo.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);   // recupero parziale

                mRecoveryInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                mRecoveryInfo.Power = ke.GeneralData.Recovery.Power;

                // Recovery gets no air temperature or current here, only its water side and
                // capacity data.
                mRecoveryInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                mRecoveryInfo.DT = RECOVERY_WATER_DT;
                mRecoveryInfo.DT_min = RECOVERY_WATER_DT_MIN;
                mRecoveryInfo.DT_max = RECOVERY_WATER_DT_MAX;
                mRecoveryInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                mRecoveryInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                mRecoveryInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                // calcolo capacità di recupero
                // da 0 a 20 °C nessun recupero
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
            }
            // ---------------------------------------------------------------

            mCalculator = new AirToWater(mCoolingInfo, null, mHeatingInfo, mRecoveryInfo, nominalVolt, unitVolt, ke.CalculationRule);
            // Run fills ke with results and messages; DCPXon is read from the calculator
            // afterwards and later used by TechnicalDocument and GetNotes.
            mCalculator.SkipStatusOnErrors = SkipStatusOnErrors;

            mCalculator.Run(ke);
            DCPXon = mCalculator.IsDCPactive;

            ke.Messages.AddRange(mCalculator.Messages);

            // In OperatingPoint mode the method stops here, skipping energy analysis, part-load
            // and IPLV.
            if (CalculationMode == SelectionCalculationMode.OperatingPoint) { return; }

            // Taken from the engine's current code; for a stand-alone engine this re-assigns the
            // code it already holds.
            var coolSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var heatSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            // Energy analysis runs only for a mode whose operating point succeeded and for which
            // CanPartload confirms data for these keys.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), coolSearchKeys.Item1, coolSearchKeys.Item2, partLoad.OperatingMode.Cooling))
            {
                mCalculator.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, coolSearchKeys.Item1, coolSearchKeys.Item2, COOLING_WATER_DT, inputCurrent);
            }

            if (ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), heatSearchKeys.Item1, heatSearchKeys.Item2, partLoad.OperatingMode.Heating))
            {
                mCalculator.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, heatSearchKeys.Item1, heatSearchKeys.Item2, HEATING_WATER_DT, inputCurrent);
            }

            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first row with zero water DT takes the full-load water flow before
                // part_load.Calculate runs.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) { ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow; }

                // Pumps are passed through DeepCopy rather than as ke's own list.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), coolSearchKeys.Item1, coolSearchKeys.Item2, ke.Results.Cooling.PartLoadData,
                                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                    inputCurrent, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // copio i valori per la pagina di riepilogo
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // At 100 % load, the first row is overwritten with the operating-point
                    // capacity, power and COP so both agree exactly.
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }

            if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
            {
                // Heating mirrors the cooling block, using the heating DT and second K
                // coefficient.
                if (ke.Results.Heating.PartLoadData[0].WaterDT == 0) { ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow; }

                part_load.Calculate(unitCode, unitConfig.GetKey("size"), heatSearchKeys.Item1, heatSearchKeys.Item2, ke.Results.Heating.PartLoadData,
                                    ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power, HEATING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient2,
                                    inputCurrent, ke.Results.Heating.Pumps.DeepCopy(), partLoad.OperatingMode.Heating, ke.CalculationRule);

                // copio i valori per la pagina di riepilogo
                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }

            // IPLV is computed for cooling only and does not depend on the Status checks above.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), coolSearchKeys.Item1, coolSearchKeys.Item2,
                                               ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power,
                                               COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient,
                                               ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Chooses the air temperature and search keys for the polynomial type, then loads the
        /// coefficients. Fouling is 0 in every branch, and an unlisted type gets NaN with empty
        /// keys.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double tSaturated, fouling; Tuple<string, string> codes;

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    tSaturated = ke.Results.Cooling.AirExchanger.DryTemperature;
                    codes = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    fouling = 0;
                    break;
                case Generic.ePolyType.HeatingCapacity:
                case Generic.ePolyType.HeatingAbsorbed:
                    tSaturated = ke.Results.Heating.AirExchanger.DryTemperature;
                    codes = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
                    fouling = 0;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    tSaturated = ke.Results.Cooling.AirExchanger.DryTemperature;
                    codes = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    fouling = 0;
                    break;
                default:
                    tSaturated = double.NaN;
                    codes = Tuple.Create(string.Empty, string.Empty);
                    fouling = 0;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), codes.Item1, codes.Item2, unitType, (int)fouling, tSaturated, 0);
        }
        /// <summary>
        /// Loads pumps for the plumbing option, sets the standby count and adds each pump's maximum
        /// current to FLA and LRA. Plumbing '00' or '09' skips all of this, leaving standby_pumps
        /// at 0.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00", "09")) { return; }

            // pumps -------------------------------------------------
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating gets its own DeepCopy of the cooling pump list.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            if (ke.Results.Cooling.Pumps.Count > 0)
            {
                int buffer = 0;
                // standby_pumps is 1 when the characters after the first form an even number: '04'
                // gives 4, so 1; '03' gives 3, so 0. A non-numeric tail leaves it at 0.
                if (int.TryParse(unitConfig.GetKey("plumbing").Substring(1), out buffer))
                    standby_pumps = (buffer % 2 == 0) ? 1 : 0;
            }

            // modifico la fla e lra del dispenser per adeguarle alle pompe !!!
            foreach (var mPump in ke.Results.Cooling.Pumps)
            {
                // A zero FLA or LRA stays zero. Since this method runs only on a reload, repeated
                // calculations on the same code do not add the pumps again.
                if (ke.GeneralData.Electrics.FLA > 0) { ke.GeneralData.Electrics.FLA += mPump.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.LRA > 0) { ke.GeneralData.Electrics.LRA += mPump.MaximumInputCurrent; }
            }

            // The pump mismatch message is marked as not clearable.
            if (!ke.Results.hasPumps())
            { ke.Messages.Add(new Generic.CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false }); }
        }

        /// <summary>
        /// Envelopes for the engine's current selection, keyed by size and a version built from the
        /// application and version keys.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"),
                Generic.BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version")),
                operationMode);
        }
        /// <summary>
        /// Loads envelopes for the given size and version. The heat_recovery test reads the
        /// engine's current selection, not these arguments, and when it applies, a 'dcp'-tagged
        /// envelope is merged into the first standard one and removed, leaving one combined
        /// standard envelope.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            var toRet = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);

            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                // elimino l'envelope di dcp-, se ne esiste una chè prevale su quella da catalogo
                var dcp_env = toRet.Find(env => env.Tag == "dcp");
                var std_env = toRet.Find(env => env.Type == Envelope.EnvelopeType.Standard);

                if (std_env != null & dcp_env != null)
                {
                    std_env.MergeWith(dcp_env);
                    toRet.Remove(dcp_env);
                }
            }

            return toRet;
        }
    }
}
