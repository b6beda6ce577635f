/*
 * Selects and calculates a reversible air-to-water heat pump from a commercial code. Init binds a
 * ConfigEngine and Setup fixes the default and limit temperatures. GetUnitData then parses the
 * code, loads unit data into ke and runs calcWorkingModes, which builds cooling, heating and
 * optional recovery inputs for an AirToWater calculator and then adds part-load and IPLV results.
 * Loaded data is cached per commercial code in oldComCode, so repeat calls for the same code skip
 * reloading. Most other overrides read the same engine and first push their commercial code into
 * it unless it was supplied linked, so Init must run before them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using System.Runtime.CompilerServices;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static zentaVio.Generic;
using static PageDocument.Document;
using static Aldenex.ChillerSelector.AirToWater;

namespace Selection.air_to_water
{
    /// <summary>
    /// Selector for one unit family. unitVolt, nominalVolt and standby_pumps are set during
    /// GetUnitData, and DCPXon is set during calcWorkingModes; later calls to TechnicalDocument and
    /// GetNotes read those values.
    /// </summary>
    class NRG_2109_HP : _Base
    {

        /// <summary>
        /// Supply and nominal voltages handed to the AirToWater calculator and to LoadPumpList;
        /// both are assigned 400 only when GetUnitData loads a new code.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking makes the option controls take their limits from the unit's envelopes; any
        /// other type keeps the fixed Setup limits.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Extra pumps counted in the technical document. loadPlumbingData resets it to zero and
        /// sets it to the duty pump count for plumbing codes starting with D or B.
        /// </summary>
        private int standby_pumps;
        /// <summary>
        /// Builds a private engine for the unit code, bound to matches only when checking.
        /// unitCode, which keys every database lookup here, loses the ".UE" suffix, but the engine
        /// still receives the full code.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // Not linked, so later calls push each incoming commercial code into this engine
            // themselves.
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine created elsewhere and derives selType from its BindToMatches flag.
        /// Because it is linked, no member here overwrites its commercial code.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Sizing;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Resets part_load and sets the default value and min/max limits of air temperature,
        /// leaving water temperature and water temperature difference for cooling, heating and
        /// recovery. These feed the reference temperatures in GetUnitData, the control bounds in
        /// UpdateOptions and the calculator inputs in calcWorkingModes.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 49;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 20;
            COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;
            HEATING_AIR_MIN = -15;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 60;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 7;

            // Marks the unit as air-condensed, cooling-and-heating and gas reversible in UnitInfo.
            this.UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            this.UnitInfo.IsGasReversible = true;

        }
        /// <summary>
        /// Commercial code whose data is held in ke. An empty value means nothing valid is cached,
        /// so the next GetUnitData reloads.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Fills unitDS for its commercial code and returns false on a parse or load failure, on
        /// cached messages, or when messages hold errors. For the cached code it only refreshes
        /// through ClearAndCopyDataButKeepingPumps; for a new code it loads values, reference
        /// temperatures, drawing, K coefficients and pumps into unitDS, which becomes ke. Either
        /// path ends by handing ke back through unitDS.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, Boolean CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // Other members can move an unlinked engine to another code, so the cached code is
                // set on it again before any key is read.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Messages left on ke after the copy end the call with false, and those
                    // messages are handed back on unitDS.
                    if (this.ke.Messages.Count > 0)
                    {
                        unitDS.Messages = this.ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // unitDS becomes the cache from here on; oldComCode is set before LoadValues and
                // cleared again if parsing or loading fails, so a failed load is retried.
                this.ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                    this.unitConfig.CommercialCode = this.ke.CommercialCode;
                this.ke.UnitSize = this.unitConfig.GetKey("size");
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }

                this.ke.ClearData();
                this.ke.rateItaly = this.unitConfig.UnitRateIta;
                this.ke.rateForeign = this.unitConfig.UnitRateExp;
                // These values reach the AirToWater calculator and LoadPumpList, and they are
                // assigned only here.
                this.unitVolt = 400; this.nominalVolt = 400; // fixed value
                // LoadValues takes ten keys. Most are the plain version, while the fan-group and
                // plumbing entries (plumbing appears twice) use combined database versions. The
                // heat recovery entry is empty when heat_recovery is "°" and otherwise combines
                // heat_recovery with version; the raw heat_recovery value follows it.
                if (!this.ke.LoadValues(this.unitConfig.GetKey("version"), BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("fan_group")),
                                        BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing")),
                                        (unitConfig.IsValue("heat_recovery", "°")) ? "" : BuildDbVersion(this.unitConfig.GetKey("heat_recovery"), this.unitConfig.GetKey("version")), this.unitConfig.GetKey("heat_recovery"),
                                        this.unitConfig.GetKey("version"), this.unitConfig.GetKey("version"), this.unitConfig.GetKey("version"),
                                        BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("plumbing")), this.unitConfig.GetKey("version"))) { oldComCode = string.Empty; return false; }

                // Reference conditions come from the Setup defaults. Cooling water in is out plus
                // DT (7 + 5 = 12), heating water in is out minus DT (45 − 5 = 40), and the heating
                // wet bulb is one below the dry bulb (7 gives 6).
                this.ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                this.ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                this.ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                this.ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                this.ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                this.ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                this.ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // The drawing name depends on the air exchanger count. Four exchangers give
                // VBlock_2B followed by 00 for plumbing 00 or XX otherwise. Any other count gives
                // VBlock_QE followed by i when dimension C is a multiple of 1190 (for example
                // 2380) or e otherwise (for example 2000). Either name gets _SP when the technical
                // space is not empty.
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_2B{0}{1}.jpg", 
                                                                          unitConfig.IsValue("plumbing", "00")? "00" : "XX",
                                                                          ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", 
                                                                          ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e",
                                                                          ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // From size 2600 upward both K coefficients come from generic diagram "1"/"0":
                // k[0] for cooling and k[1] for heating, which calcWorkingModes uses as
                // Kcoefficient2. Smaller sizes keep what LoadValues loaded.
                if (unitConfig.IsSizeEqualToOrGreaterThan("2600"))
                {
                    double[] k = LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("version")), "1", "0");
                    ke.GeneralData.WaterExchanger.Kcoefficient = k[0];
                    ke.GeneralData.WaterExchanger.Kcoefficient2 = k[1];
                }
                // Runs only on a fresh load and after LoadValues, because it adds pump currents to
                // the loaded FLA and LRA.
                loadPlumbingData();
            }
            // Calculation runs on both the cached and the fresh path whenever CalculateToo is set.
            if (CalculateToo) calcWorkingModes();

            unitDS = this.ke;
            // Success means no error among ke's messages, including any that calcWorkingModes
            // added.
            return !this.ke.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the model and database version that key polynomial and part-load lookups. The
        /// mode argument is not read, so every mode gets the same pair. The version is the plain
        /// version code except with fan group J, where it combines version and fan group. Empty
        /// strings are returned before Init or when an unlinked engine fails to parse the code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }
            string model = this.unitConfig.GetKey("model");
            string version = this.unitConfig.GetKey("version");
            if (unitConfig.IsValue("fan_group", "J")) version = BuildDbVersion(this.unitConfig.GetKey("version"), this.unitConfig.GetKey("fan_group"));
            return Tuple.Create(model, version);
        }

        /// <summary>
        /// Bounds and resets three controls in a fixed order: ctrls[0] is the cooling air
        /// temperature, ctrls[1] the cooling water outlet and ctrls[2] the heating water outlet.
        /// The list must hold at least three items.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                this.unitConfig.CommercialCode = commercial_code;

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateHeatTWout(ctrls[2]);
        }

        /// <summary>
        /// Uses this unit's envelopes when the engine carries the requested code. A linked engine
        /// holding another code falls back to the base class, and the extra parameters are not
        /// passed on.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if(!isEngineLinked) this.unitConfig.CommercialCode = commercialCode;
            if(this.unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists configurations that match the searched keys, the reference capacity windows and
        /// the reference outlet temperatures, as pairs of unit code and unit name plus all chosen
        /// options. Nothing is returned unless air_heatpump is searched, and each version key adds
        /// its version letter as a database version.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> units = new List<Tuple<string, string>>();
            DataTable models;
            List<string> all_models = new List<string>();
            Tuple<int, int> cool_cap_range = new Tuple<int, int>(0, 0);
            Tuple<int, int> heat_cap_range = new Tuple<int, int>(0, 0);
            if (!searchedKeys.Contains("air_heatpump")) return units;
            if (searchedKeys.Contains("version-standard")) all_models.Add("°");
            if (searchedKeys.Contains("version-highefficiency")) all_models.Add("A");
            if (searchedKeys.Contains("version-lownoise-standard")) all_models.Add("L");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) all_models.Add("E");
            for (int i = 0; i < all_models.Count; i++) all_models[i] = Generic.BuildDbVersion(all_models[i]);

            // A requested capacity becomes an integer window of plus or minus the tolerance
            // percent, truncated: 100 asked with 10 gives (90, 110). An asked capacity of zero or
            // less leaves (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                cool_cap_range = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)), (int)(referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0)));
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                heat_cap_range = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)), (int)(referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0)));

            models = Generic.FindUnitRange(unitCode, all_models.ToArray(), cool_cap_range, heat_cap_range);
            if (models == null || models.Rows.Count == 0) return units;

            // Starts from the engine's current options and overwrites size, version, fan group and
            // application for each candidate; size goes to index 0.
            List<string> opts = unitConfig.GetChosenOptions();

            bool exit;
            // For each database row, every fan group except M is tried against every application.
            // exit is reset per fan group and skips the remaining applications once one qualifies,
            // so each fan group adds at most one entry per row.
            foreach (DataRow dr in models.Rows)
            {
                opts[0] = dr["Size"].ToString();
                opts[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();

                foreach (string fan in unitConfig.GetKeyOptionList("fan_group"))
                {
                    if (fan == "M") continue;
                    exit = false;
                    opts[unitConfig.GetKeyIndex("fan_group")] = fan;

                    foreach (string app in unitConfig.GetKeyOptionList("application"))
                    {
                        if (exit == true) continue;
                        opts[unitConfig.GetKeyIndex("application")] = app;
                        // Only valid configurations are checked against envelopes. Their version
                        // is built from application, version and fan group in that order, as in
                        // loadEnvelopes(eCalcWhere).
                        if (unitConfig.CheckConfiguration(opts))
                        {
                            List<Envelope> iEvCool = loadEnvelopes(opts[unitConfig.GetKeyIndex("size")],
                                                                    Generic.BuildDbVersion(opts[unitConfig.GetKeyIndex("application")],
                                                                    opts[unitConfig.GetKeyIndex("version")],
                                                                    opts[unitConfig.GetKeyIndex("fan_group")]),
                                                                    eCalcWhere.Cooling);

                            List<Envelope> iEvHeat = loadEnvelopes(opts[unitConfig.GetKeyIndex("size")],
                                        Generic.BuildDbVersion(opts[unitConfig.GetKeyIndex("application")],
                                        opts[unitConfig.GetKeyIndex("version")],
                                        opts[unitConfig.GetKeyIndex("fan_group")]),
                                        eCalcWhere.Heating);

                            // The cooling outlet is tested on the X axis of the cooling envelopes
                            // and the heating outlet on the Y axis of the heating envelopes; both
                            // must fit.
                            if (iEvCool.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) && iEvHeat.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                            {
                                units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", opts.ToArray())));
                                exit = true;
                            }
                        }
                    }
                }
            }

            return units;
        }
        /// <summary>
        /// True when the fan group is J, the heat recovery is D or the version is L or E.
        /// </summary>
        public override Boolean hasFanSpeedControl()
        {
            return unitConfig.IsValue("fan_group", "J") || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E");
        }

        /// <summary>
        /// Returns null until data is loaded. Otherwise it passes results and unit data to
        /// GetTechnicalDocument; the pump count is duty pumps plus standby_pumps, and plumbing is
        /// named only when it is not 00.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language=null)
        {
            if (this.ke == null || this.unitConfig == null) return null;
            // S1 covers units without J that need DCPX or already have speed-controlled fans,
            // and S2 covers DCPX on a unit with none of those, so DCPX there sets both.
            bool with_S1 = !unitConfig.IsValue("fan_group", "J") && (this.DCPXon || unitConfig.IsValue("heat_recovery", "D") || unitConfig.IsValue("version", "L") || unitConfig.IsValue("version", "E"));
            // Example: with DCPX on and a standard unit without J or D, both flags are true.
            // Version L with DCPX gives only S1, and fan group J gives neither.
            bool with_S2 = this.DCPXon && (!unitConfig.IsValue("fan_group", "J") && !unitConfig.IsValue("heat_recovery", "D") && !unitConfig.IsValue("version", "L") && !unitConfig.IsValue("version", "E"));

            return GetTechnicalDocument(language, unitConfig, "model", with_S1, with_S2, false, ke.Results.Cooling.Capacity,     ke.Results.Cooling.AirExchanger.DryTemperature,
                                        ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature,
                                        ke.Results.Heating.AirExchanger.WetTemperature,     ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                                        ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number,
                                        ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "00")? null : "plumbing", ke.Results.Cooling.Pumps.Count + standby_pumps,
                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                        ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, this.mSystem_converter);
        }

        /// <summary>
        /// With warningOnly, it gathers three possible warnings: recovery fitted but not
        /// calculated, the DCPX accessory, and the XLA accessory when the cooling air temperature
        /// is below -10 (for example -12). Otherwise it gives only the filter pressure-drop alert
        /// for plumbing 00 below size 2600. The list is empty when nothing is loaded.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> res = new List<baseElement>();
            if (ke == null) return res;

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    res.Add(new FormattedText(GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }

                // DCPXon holds the value from the last calcWorkingModes run.
                if (DCPXon)
                {
                    res.Add(new FormattedText(string.Format(GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
                }
                if (ke.Results.Cooling.AirExchanger.DryTemperature < -10)
                {
                    res.Add(new FormattedText(string.Format(GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLA")));
                }
            }
            else
            {
                // Pressure dropes without any filter calculation
                if (unitConfig.IsValue("plumbing", "00") && unitConfig.IsSizeLessThan("2600"))
                {
                    res.Add(new FormattedText(string.Format(GetLocalizedString(Generic.ResourceManagers.Selection, "alert_PressureDropsWithoutFilter", language))));
                }
            }
            return res;
        }
        /// <summary>
        /// Returns a water pressure drop only for main tag "1" on plumbing 00 below size 2600;
        /// every other case gives 0. Cooling uses diagram coefficient [0] with the cooling flow and
        /// heating uses [1] with the heating flow. Other modes and any exception also give 0.
        /// </summary>
        public override double GetGenericDiagramValue(string mainTag, string subTag, eCalcWhere mode = eCalcWhere.Cooling)
        {
            double A = 0;
            try
            {
                if (unitConfig.IsSizeEqualToOrGreaterThan("2600")) return 0;
                if (mainTag == "1" && unitConfig.IsValue("plumbing", "00") && unitConfig.IsSizeLessThan("2600"))
                {
                    string version = BuildDbVersion(unitConfig.GetKey("version"));


                    if (mode == eCalcWhere.Cooling)
                    {
                        A = LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), version, mainTag, subTag)[0];
                        return CalcDPx(ke.Results.Cooling.WaterExchanger.Flow, A);
                    }

                    if (mode == eCalcWhere.Heating)
                    {
                        A = LoadGenericDiagram_NoCatch(unitCode, unitConfig.GetKey("size"), version, mainTag, subTag)[1];
                        return CalcDPx(ke.Results.Heating.WaterExchanger.Flow, A);
                    }
                }
            }
            catch (Exception)
            {
                // Everithing here is optional so do nothing
                A = 0;
            }

            return A;
        }
        /// <summary>
        /// A value outside the limits is replaced by the default, not clipped. In Checking mode the
        /// limits are the lowest and highest Y across the cooling envelopes; otherwise they are the
        /// Setup limits. For example, 55 becomes 35 under limits -20 to 49. An empty envelope list
        /// makes Min and Max throw.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double min = COOLING_AIR_MIN;
            double max = COOLING_AIR_MAX;
            double defaultt = COOLING_AIR;
            // Rounding to five decimals lets 49.000001 count as 49 and stay inside a 49 limit.
            double value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinY());
                max = envelopes.Max(envelope => envelope.MaxY());
            }
            if (value < min | value > max) tbox.value = defaultt;
            tbox.minimum_value = (double?)min;
            tbox.maximum_value = (double?)max;
        }

        /// <summary>
        /// In Checking mode only the minimum comes from the envelopes (their lowest X); the maximum
        /// stays at the Setup value of 20, and a value outside either bound resets to 7.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double min = COOLING_WATER_OUT_MIN;
            double max = COOLING_WATER_OUT_MAX;
            double defaultt = COOLING_WATER_OUT;
            double value = Math.Round(tbox.value, 5);
            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                min = envelopes.Min(envelope => envelope.MinX());
                
            }
            if (value < min | value > max) tbox.value = defaultt;
            tbox.minimum_value = (double?)min;
            tbox.maximum_value = (double?)max;
        }

        /// <summary>
        /// In Checking mode the limits are the Y range of the heating envelopes; otherwise they are
        /// 25 to 60, and out-of-range values reset to 45.
        /// </summary>
        private void UpdateHeatTWout(control_item tbox)
        {
            double min = HEATING_WATER_OUT_MIN;
            double max = HEATING_WATER_OUT_MAX;
            double defaultt = HEATING_WATER_OUT;
            double value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Heating);
                min = envelopes.Min(envelope => envelope.MinY());
                max = envelopes.Max(envelope => envelope.MaxY());
            }
            if (value < min | value > max) tbox.value = defaultt;
            tbox.minimum_value = (double?)min;
            tbox.maximum_value = (double?)max;
        }

        /// <summary>
        /// Builds the cooling, heating and recovery inputs from ke and the Setup defaults, runs
        /// AirToWater on ke, and keeps its DCPX state and messages. Unless in Nominal mode, it then
        /// adds energy analysis, part-load points and the cooling IPLV. Polynomials are looked up
        /// at the air temperatures already in ke's results, so ke must be loaded first.
        /// </summary>
        private void calcWorkingModes()
        {
            UnitInfo ci = new UnitInfo();
            UnitInfo hi = new UnitInfo();
            UnitInfo ri = new UnitInfo();

            AirToWater unitCalculator;

            // Passed as the constant 1 to the energy analyses and the part-load calculation.
            const int pcent100 = 1;


            ci.Capacity = this.ke.GeneralData.Cooling.Capacity;
            ci.Power = this.ke.GeneralData.Cooling.Power;
            ci.Current = this.ke.GeneralData.Cooling.Current;
            ci.Air_temperature = COOLING_AIR;
            ci.WaterOut_temperature = COOLING_WATER_OUT;
            ci.DT = COOLING_WATER_DT;
            ci.DT_min = COOLING_WATER_DT_MIN;
            ci.DT_max = COOLING_WATER_DT_MAX;
            // Cooling uses Kcoefficient while heating uses Kcoefficient2, and both share the water
            // exchanger's flow limits.
            ci.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient;
            ci.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            ci.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;
            ci.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            ci.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            ci.envelopes = loadEnvelopes(eCalcWhere.Cooling);


            hi.Capacity = this.ke.GeneralData.Heating.Capacity;
            hi.Power = this.ke.GeneralData.Heating.Power;
            hi.Current = this.ke.GeneralData.Heating.Current;
            hi.Air_temperature = HEATING_AIR;
            hi.WaterOut_temperature = HEATING_WATER_OUT;
            hi.DT = HEATING_WATER_DT;
            hi.DT_min = HEATING_WATER_DT_MIN;
            hi.DT_max = HEATING_WATER_DT_MAX;
            hi.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient2;
            hi.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            hi.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;
            hi.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            hi.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            hi.envelopes = loadEnvelopes(eCalcWhere.Heating);

            if (ke.Results.Recovery.ToDo)
            {
                ri.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);

                ri.Capacity = this.ke.GeneralData.Recovery.Capacity;
                ri.Power = this.ke.GeneralData.Recovery.Power;
                ri.WaterOut_temperature = RECOVERY_WATER_OUT;
                ri.DT = RECOVERY_WATER_DT;
                ri.DT_min = RECOVERY_WATER_DT_MIN;
                ri.DT_max = RECOVERY_WATER_DT_MAX;
                ri.Kcoefficient = this.ke.GeneralData.RecoveryExchanger.Kcoefficient;
                ri.Qmin = this.ke.GeneralData.RecoveryExchanger.MinimumFlow;
                ri.Qmax = this.ke.GeneralData.RecoveryExchanger.MaximumFlow;
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
            }


            // No argument is given in the second slot. IsVBlock and SkipStatusOnErrors are set
            // before Run, which receives ke.
            unitCalculator = new AirToWater(ci, null, hi, ri, nominalVolt, unitVolt, ke.CalculationRule);
            unitCalculator.IsVBlock = true;
            unitCalculator.SkipStatusOnErrors = this.SkipStatusOnErrors;
            unitCalculator.Run(this.ke);

            // DCPXon is later read by TechnicalDocument and GetNotes.
            this.DCPXon = unitCalculator.IsDCPactive;

            this.ke.Messages.AddRange(unitCalculator.Messages);

            // Nominal mode stops after the full-load run and leaves the part-load data and IPLV
            // untouched.
            if (CalculationMode == SelectionCalculationMode.Nominal) return;

            // Both pairs are the same, since PolynomialSearchKeys ignores its mode. Each call also
            // pushes the current commercial code again when the engine is not linked.
            Tuple<string, string> cool_key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> heat_key = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            // Energy analysis runs only for a mode whose full-load status holds and for which
            // CanPartload accepts this size and these keys. The cooling call passes NaN as its
            // last argument, and the heating call passes the operating mode.
            if (this.ke.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), cool_key.Item1, cool_key.Item2, partLoad.OperatingMode.Cooling))
                unitCalculator.Calculate_Cooling_EnergyAnalysis(ref this.ke, unitCode, cool_key.Item1, cool_key.Item2, COOLING_WATER_DT, pcent100, Double.NaN);
            if (this.ke.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), heat_key.Item1, heat_key.Item2, partLoad.OperatingMode.Heating))
                unitCalculator.Calculate_Heating_EnergyAnalysis(ref this.ke, unitCode, heat_key.Item1, heat_key.Item2, HEATING_WATER_DT, pcent100, partLoad.OperatingMode.Heating);

            if (this.ke.Results.Cooling.PartLoadData.Count > 0 && this.ke.Results.Cooling.Status)
            {
                // When the first part-load point has no water DT, it takes the full-load water
                // flow before part_load.Calculate runs.
                if (this.ke.Results.Cooling.PartLoadData[0].WaterDT == 0) this.ke.Results.Cooling.PartLoadData[0].WaterFlow = this.ke.Results.Cooling.WaterExchanger.Flow;
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), cool_key.Item1, cool_key.Item2, this.ke.Results.Cooling.PartLoadData,
                    this.ke.GeneralData.Cooling.Capacity, this.ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                    this.ke.GeneralData.WaterExchanger.Kcoefficient, pcent100, this.ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);

                // A first point at load 100 is overwritten with the full-load capacity, power and
                // COP, so it matches the full-load result.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    this.ke.Results.Cooling.PartLoadData[0].Capacity = this.ke.Results.Cooling.Capacity;
                    this.ke.Results.Cooling.PartLoadData[0].Power = this.ke.Results.Cooling.Power;
                    this.ke.Results.Cooling.PartLoadData[0].EER = this.ke.Results.Cooling.COP();
                }
            }


            if (this.ke.Results.Heating.PartLoadData.Count > 0 && this.ke.Results.Heating.Status)
            {
                if (this.ke.Results.Heating.PartLoadData[0].WaterDT == 0) this.ke.Results.Heating.PartLoadData[0].WaterFlow = this.ke.Results.Heating.WaterExchanger.Flow;
                // Heating part load uses the heating K coefficient, as at full load.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), heat_key.Item1, heat_key.Item2, this.ke.Results.Heating.PartLoadData,
                    this.ke.GeneralData.Heating.Capacity, this.ke.GeneralData.Heating.Power, HEATING_WATER_DT,
                    this.ke.GeneralData.WaterExchanger.Kcoefficient2, pcent100, this.ke.Results.Heating.Pumps.DeepCopy(), partLoad.OperatingMode.Heating, ke.CalculationRule);



                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    this.ke.Results.Heating.PartLoadData[0].Capacity = this.ke.Results.Heating.Capacity;
                    this.ke.Results.Heating.PartLoadData[0].Power = this.ke.Results.Heating.Power;
                    this.ke.Results.Heating.PartLoadData[0].EER = this.ke.Results.Heating.COP();
                }
            }
            // IPLV is computed for cooling only, with AHRI_RULE_FOR_50HZ. It runs whatever the
            // cooling status or part-load data.
            this.ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), cool_key.Item1, cool_key.Item2, this.ke.GeneralData.Cooling.Capacity,
                    this.ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                    this.ke.GeneralData.WaterExchanger.Kcoefficient, this.ke.Results.Cooling.Pumps.DeepCopy(), AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Picks the external air temperature and search keys for the polynomial type. Cooling
        /// types and partial recovery use the cooling air temperature and heating types use the
        /// heating one. Any other type queries with empty keys and NaN.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double extT = double.NaN;
            Tuple<string, string> unitKey;
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    extT = this.ke.Results.Cooling.AirExchanger.DryTemperature;
                    unitKey = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case ePolyType.HeatingAbsorbed:
                case ePolyType.HeatingCapacity:
                    extT = this.ke.Results.Heating.AirExchanger.DryTemperature;
                    unitKey = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    extT = this.ke.Results.Cooling.AirExchanger.DryTemperature;
                    unitKey = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    extT = double.NaN;
                    unitKey = Tuple.Create(string.Empty, string.Empty);
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), unitKey.Item1, unitKey.Item2, unitType, 0, extT);
        }

        /// <summary>
        /// Loads duty pumps for the model and plumbing at unitVolt and gives heating its own list
        /// via DeepCopy. It counts standby pumps for plumbing starting with D or B and adds each
        /// pump's maximum input current to FLA and LRA only where they are already positive. For
        /// example, two pumps of 3 on an FLA of 50 give 56, while an FLA of 0 stays 0.
        /// </summary>
        private void loadPlumbingData()
        {
            // Plumbing 00 has no pumps, so the lists keep their previous values and standby_pumps is zero.
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00")) return;            // there are no pumps

            this.ke.Results.Cooling.Pumps = LoadPumpList(this.unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), this.unitVolt);
            this.ke.Results.Heating.Pumps = this.ke.Results.Cooling.Pumps.DeepCopy();
            if(unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("B"))
            {
                standby_pumps = this.ke.Results.Cooling.Pumps.Count;
            }
            foreach (pumpData pd in this.ke.Results.Cooling.Pumps)
            {
                if (this.ke.GeneralData.Electrics.FLA > 0) this.ke.GeneralData.Electrics.FLA += pd.MaximumInputCurrent;
                if (this.ke.GeneralData.Electrics.LRA > 0) this.ke.GeneralData.Electrics.LRA += pd.MaximumInputCurrent;
            }
            // When Results reports no pumps on a plumbed unit, a PumpMissedMatch message that
            // cannot be cleared is added.
            if (!this.ke.Results.hasPumps()) this.ke.Messages.Add(new CalculationMessage { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Envelopes for the engine's current configuration; the version is built from application,
        /// version and fan group.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(this.unitConfig.GetKey("size"), BuildDbVersion(unitConfig.GetKey("application"), unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), operationMode);
        }

        /// <summary>
        /// With heat recovery D, the envelope tagged dcp is merged into the standard envelope and
        /// removed, so callers see one combined standard envelope. If either envelope is missing,
        /// the list is returned as loaded.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            var evlp = LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, eCalcWhere.None);

            if (unitConfig.IsValue("heat_recovery", "D"))
            {
                Envelope dcp = evlp.Find(env => env.Tag == "dcp");
                Envelope std = evlp.Find(env => env.Type == Envelope.EnvelopeType.Standard);
                if (std != null & dcp != null)
                {
                    std.MergeWith(dcp);
                    evlp.Remove(dcp);
                }
            }

            return evlp;
        }
    }
}
