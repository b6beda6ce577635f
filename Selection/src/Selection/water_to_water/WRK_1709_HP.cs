/*
 * Adapts one configurable water-to-water heat pump to the selector framework. It decodes a
 * commercial code through a ConfigEngine, loads catalogue data, pumps and operating limits into a
 * shared Calculator.sWWchiller (DS), and runs cooling, heating and optional recovery calculations
 * followed by part-load analysis. Init must run first; both overloads end in Setup, which fixes
 * the default temperatures and water steps that the rest of the class reads. GetUnitData caches
 * the loaded structure against the last commercial code, so a repeat call with that code skips the
 * reload and only recalculates. Envelope filtering by water step, polynomial lookup and pump
 * loading are private helpers shared by the calculation, option update and unit search paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Aldenex.Configurator;

using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using Aldenex.ChillerSelector;

using zentaVio;

namespace Selection.water_to_water
{
    class WRK_1709_HP : _Base
    {
        /// <summary>
        /// Supply voltage handed to pump loading and to the WaterToWater selector; GetUnitData sets
        /// it to 400 on each full reload.
        /// </summary>
        int unitVolt;
        /// <summary>
        /// Nominal voltage passed to the selector next to unitVolt, also set to 400 on each full
        /// reload.
        /// </summary>
        int nominalVolt;
        /// <summary>
        /// Selection type from Init; in Checking mode UpdateHeatUsrTwout narrows the heating outlet
        /// maximum to the envelopes.
        /// </summary>
        Generic.eSelectionType selType;

        /// <summary>
        /// Commercial code whose data is currently in DS. It stays empty until a full load
        /// succeeds, so the first call or a failed load forces a reload.
        /// </summary>
        string oldComCode = string.Empty;

        /// <summary>
        /// Builds a private engine from the unit code. The engine binds to matches only for
        /// Checking selections, and isEngineLinked false lets later methods push their own
        /// commercial code into it.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // The ".UE" suffix is stripped for database lookups, but the engine is still built
            // from the full unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine owned elsewhere. isEngineLinked true stops this class from overwriting
        /// the engine's commercial code in GetUnitData, PolynomialSearchKeys, UpdateOptions and
        /// GetEnvelopes.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            // BindToMatches true becomes enum value 1 and false becomes 0. This reverses the other
            // overload, which sets BindToMatches from the Checking type, so the two overloads
            // agree only while Checking has the value 1.
            selType = (Generic.eSelectionType)(engine.BindToMatches ? 1 : 0);
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Resets the part-load helper and sets, for each circuit, a minimum, maximum and default
        /// for the outlet temperature and the water step. calcWorkingModes feeds these into the
        /// selector and the part-load calls, and UpdateHeatUsrTwout uses the heating user triple as
        /// its control range.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            //COOLING
            COOLING_GEO_WATER_OUT_MIN = 20;
            COOLING_GEO_WATER_OUT_MAX = 60;
            COOLING_GEO_WATER_OUT = 35;

            COOLING_GEO_WATER_DT_MIN = 3;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;

            COOLING_USR_WATER_OUT_MIN = -4;
            COOLING_USR_WATER_OUT_MAX = 20;
            COOLING_USR_WATER_OUT = 7;

            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            //HEATING
            HEATING_GEO_WATER_OUT_MIN = -10;
            HEATING_GEO_WATER_OUT_MAX = 20;
            HEATING_GEO_WATER_OUT = 7;

            HEATING_USR_WATER_OUT_MIN = 20;
            HEATING_USR_WATER_OUT_MAX = 68;
            HEATING_USR_WATER_OUT = 45;

            HEATING_GEO_WATER_DT_MIN = 3;
            HEATING_GEO_WATER_DT_MAX = 10;
            HEATING_GEO_WATER_DT = 3;

            HEATING_USR_WATER_DT_MIN = 3;
            HEATING_USR_WATER_DT_MAX = 20;
            HEATING_USR_WATER_DT = 5;

            //RECOVERY
            RECOVERY_WATER_OUT_MIN = 25;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;

            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            //INFO
            UnitInfo.Family = Calculator.UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Loads and calculates the unit described by unitDS.CommercialCode. On success it returns
        /// true and points unitDS at the cached DS, which is why the parameter is ref. It returns
        /// false on a parse error, a failed LoadValues, any message on the short path, or error
        /// messages after calculation.
        /// </summary>
        public override bool GetUnitData(ref Calculator.sWWchiller unitDS, bool CalculateToo = true)
        {
            // Short path: the code matches the one already loaded, so DS is not rebuilt and only
            // the calculation inputs are refreshed.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Refreshes DS from the caller's structure while the pump lists already on it
                    // are kept. Any message produced here, not only errors, aborts and is handed
                    // back on unitDS.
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
                // DS and the caller's structure are the same object from here on, and the code is
                // remembered once loaded so that the next call with it takes the short path above.
                DS = unitDS;
                // Clearing the cache before loading means a failure at any later step leaves no
                // stale match, so the next call reloads in full.
                oldComCode = string.Empty;

                if (!isEngineLinked)
                    unitConfig.CommercialCode = DS.CommercialCode;
                // The size key is stored before the parse check below, so a failing code can still
                // leave a size on DS.
                DS.UnitSize = unitConfig.GetKey("size");
                // A code that cannot be parsed stops the load before DS is cleared. oldComCode
                // stays empty, so a repeat call with the same code parses again.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;
                // Clearing happens only after the code parsed, so a bad code does not wipe the
                // caller's data.
                DS.ClearData();

                //RATE
                DS.rateItaly = unitConfig.UnitRateIta;
                // Domestic and export rates are copied straight from the configuration engine.
                DS.rateForeign = unitConfig.UnitRateExp;

                unitVolt = 400;
                nominalVolt = 400;

                // The database version strings are built from the pump, recovery and version keys.
                // When heat_recovery holds "°", an empty string is passed in place of the recovery
                // version.
                if (!DS.LoadValues(string.Empty,
                                   Generic.BuildDbVersion(unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")),
                                   (unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"))),
                                   unitConfig.GetKey("heat_recovery"),
                                   string.Empty,
                                   string.Empty,
                                   unitConfig.GetKey("version"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")),
                                   string.Empty,
                                   false))
                    return false;

                // The first entry of the unit's generic diagram is stored as the cooling ESEER.
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // Pumps are loaded after LoadValues because their currents are added onto the
                // electrical data it fills in.
                loadPlumbingData();

                // Example: an empty technical space gives "WRK.jpg", otherwise "WRK_SP.jpg".
                DS.GeneralData.Dimensions.DrawingName = string.Format("WRK{0}.jpg", (DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
                // The code is recorded only after every load step has succeeded, which lets the
                // next call with this code take the short path.
                oldComCode = unitDS.CommercialCode;
            }

            // Both paths reach this point, so CalculateToo=false returns the loaded data without
            // running any working-mode calculation.
            if (CalculateToo)
                calcWorkingModes();

            // The caller now holds the same object as DS, so later changes on either side are
            // visible to both.
            unitDS = DS;
            return !DS.Messages.HasErrors();
        }

        /// <summary>
        /// Returns the pair of keys used to find polynomials and part-load data. Only the "model"
        /// key is read and the second key is always empty, so mode does not change the result. An
        /// empty pair comes back before Init or when an unlinked engine cannot parse the code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string Key1 = unitConfig.GetKey("model");
            string Key2 = string.Empty;

            return Tuple.Create(Key1, Key2);
        }

        /// <summary>
        /// Needs at least two controls: ctrls[0] is read as the heating inlet and ctrls[1] as the
        /// heating user outlet whose range is updated.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            UpdateHeatUsrTwout(ctrls[0], ctrls[1]);
        }

        /// <summary>
        /// parameters[1] is used as the heating water step, so callers must pass at least two
        /// values.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // A linked engine keeps its own code, so a request for a different code falls back to
            // the base implementation.
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode, parameters[1]);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists the unit codes and names that match the searched keys and the reference duty. The
        /// result is empty unless "water_heatpump" and at least one supported version key are
        /// present.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Calculator.sWWchiller referenceDS)
        {
            List<Tuple<string, string>> _units = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("water_heatpump"))
                return _units;

            List<string> vers = new List<string>();

            // Key "version-standard" maps to the engine value "°", and "version-lownoise-standard"
            // maps to "L".
            if (searchedKeys.Contains("version-standard"))
                vers.Add("°");
            if (searchedKeys.Contains("version-lownoise-standard"))
                vers.Add("L");

            if (vers.Count == 0)
                return _units;

            // A zero range is kept for any capacity not asked for, meaning that side places no
            // limit on the lookup.
            Tuple<int, int> cooling_cap_range = new Tuple<int, int>(0, 0);
            Tuple<int, int> heating_cap_range = new Tuple<int, int>(0, 0);

            // The capacity range is the asked value plus or minus the tolerance percentage,
            // truncated to int. Example: 200 with tolerance 5 gives (190, 210).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                cooling_cap_range = new Tuple<int, int>((int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                                                        (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                heating_cap_range = new Tuple<int, int>((int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)),
                                                        (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)));

            DataTable dtUnits = Generic.FindUnitRange(unitCode, null, cooling_cap_range, heating_cap_range);
            if (dtUnits == null || dtUnits.Rows.Count == 0)
                return _units;

            // The engine's current options serve as a template and are mutated in place for every
            // candidate; index 0 is assumed to hold the size.
            List<string> chosenOptions = unitConfig.GetChosenOptions();
            foreach (DataRow row in dtUnits.Rows)
            {
                chosenOptions[0] = row["Size"].ToString();   // Size

                foreach (string v in vers)
                {
                    chosenOptions[unitConfig.GetKeyIndex("version")] = v;
                    // Combinations the engine rejects are skipped before any envelope is loaded.
                    if (!unitConfig.CheckConfiguration(chosenOptions))
                        continue;

                    // Cooling envelopes are loaded with a NaN step, so they are never filtered.
                    // Heating uses the reference thermal step to pick one of the two heating
                    // envelopes.
                    var envs_c = loadEnvelopes(chosenOptions[unitConfig.GetKeyIndex("size")], string.Empty, Generic.eCalcWhere.Cooling, double.NaN);
                    var envs_h = loadEnvelopes(chosenOptions[unitConfig.GetKeyIndex("size")], string.Empty, Generic.eCalcWhere.Heating, referenceDS.Results.Heating.InnerExchanger.ThermalStep);

                    // A candidate qualifies when the reference cooling user outlet lies within the
                    // cooling envelopes' X range and the heating user outlet lies within the
                    // heating envelopes' Y range.
                    if (envs_c.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) &&
                        envs_h.IsInRangeOfYaxis((float)referenceDS.Results.Heating.InnerExchanger.OutletTemperature))
                        _units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", chosenOptions.ToArray())));
                }


            }

            return _units;
        }

        /// <summary>
        /// Returns false when length B is zero, that is when no dimension is loaded.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            if (DS.GeneralData.Dimensions.B == 0)
                return false;
            else
            {
                // Both factors convert maxLength to millimetres, 1000 per metre and 304.8 per
                // foot. Example: maxLength 3 gives 3000 in metric and 914.4 otherwise.
                if (MySession.Current.AppSystem.IsMetricLength())
                    return (DS.GeneralData.Dimensions.B > maxLength * 1000);
                else
                    return (DS.GeneralData.Dimensions.B > maxLength * 304.8);
            }
        }

        /// <summary>
        /// Returns null until both DS and the engine exist; otherwise it passes the cooling and
        /// heating duty points, circuit counts, connections and hydronic kit data to the shared
        /// document builder.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (DS == null || unitConfig == null)
                return null;

            return Generic.GetTechnicalDocument(language, unitConfig, "model", false,
                                                DS.Results.Cooling.Capacity,
                                                DS.Results.Cooling.OuterExchanger.InletTemperature,
                                                DS.Results.Cooling.OuterExchanger.OutletTemperature,
                                                DS.Results.Cooling.InnerExchanger.InletTemperature,
                                                DS.Results.Cooling.InnerExchanger.OutletTemperature,
                                                DS.Results.Heating.Capacity,
                                                DS.Results.Heating.OuterExchanger.InletTemperature,
                                                DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                DS.Results.Heating.InnerExchanger.InletTemperature,
                                                DS.Results.Heating.InnerExchanger.OutletTemperature,

                                                DS.GeneralData.CoolingCircuit.CircuitNumber,
                                                DS.GeneralData.CoolingCircuit.CompressorNumber,

                                                DS.GeneralData.OuterExchanger.Connections(),
                                                DS.GeneralData.InnerExchanger.Connections(),

                                                unitConfig.IsValue("pump_geo", "°") ? null : "pump_geo",
                                                DS.Results.Cooling.OuterPumps.Count,
                                                DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber,
                                                DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity,
                                                0,
                                                0,

                                                unitConfig.IsValue("pump_user", "°") ? null : "pump_user",
                                                DS.Results.Cooling.InnerPumps.Count,
                                                DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber,
                                                DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity,
                                                0,
                                                0,

                                                mSystem_converter);
        }

        #region PRIVATE METHODS
        /// <summary>
        /// Keeps the heating user outlet control inside its limits: the minimum and default come
        /// from Setup, and the maximum comes from Setup or, in Checking mode, from the envelopes.
        /// </summary>
        private void UpdateHeatUsrTwout(Aldenex.ChillerSelector.Calculator.control_item tbox_win, Aldenex.ChillerSelector.Calculator.control_item tbox)
        {
            double minV = HEATING_USR_WATER_OUT_MIN;
            double defV = HEATING_USR_WATER_OUT;
            double maxV = HEATING_USR_WATER_OUT_MAX;

            // Only the comparison uses the value rounded to five decimals; the envelope step below
            // reads the raw value.
            double v = Math.Round(tbox.value, 5);

            // The step is outlet minus inlet. Example: 45 and 40 give step 5, which is below 8, so
            // the first heating envelope is kept and its top Y becomes the maximum.
            if (selType == Generic.eSelectionType.Checking)
                maxV = loadEnvelopes(Generic.eCalcWhere.Heating, tbox.value - tbox_win.value).Max(envelope => envelope.MaxY());

            // An out-of-range value is reset to the default, not clamped to the nearer limit.
            if (v < minV || v > maxV) tbox.value = defV;

            tbox.minimum_value = minV;
            tbox.maximum_value = maxV;
        }

        /// <summary>
        /// Builds cooling, heating and optional recovery inputs from the Setup limits and the
        /// loaded exchanger data, runs the WaterToWater selector on DS, then adds seasonal,
        /// part-load and IPLV figures unless CalculationMode is None.
        /// </summary>
        private void calcWorkingModes()
        {
            WaterToWater.UnitInfo cooling = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo heating = new WaterToWater.UnitInfo();
            WaterToWater.UnitInfo recovery = new WaterToWater.UnitInfo();

            // Efficiency level passed unchanged to every energy analysis and part-load call below.
            double eff_level = 1.0;

            //======================================== COOLING ======================================== 
            cooling.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            cooling.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            cooling.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            cooling.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            // Cooling uses the first K coefficients of each exchanger; heating below uses
            // Kcoefficient2. Flow limits are the same in both modes.
            cooling.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            cooling.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            cooling.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            cooling.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            cooling.inner_exchanger.DT = COOLING_USR_WATER_DT;
            cooling.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            cooling.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            cooling.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            cooling.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            cooling.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            // Polynomials are looked up before Run, so their outlet-water point comes from the
            // temperatures already held in DS.Results.
            cooling.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cooling.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            cooling.Capacity = DS.GeneralData.Cooling.Capacity;
            cooling.Power = DS.GeneralData.Cooling.Power;
            cooling.Current = DS.GeneralData.Cooling.Current;

            cooling.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling, DS.Results.Cooling.InnerExchanger.ThermalStep);

            //======================================== HEATING ========================================
            heating.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            heating.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            heating.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            heating.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            heating.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient2;
            heating.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            heating.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;

            heating.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            heating.inner_exchanger.DT = HEATING_USR_WATER_DT;
            heating.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            heating.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            heating.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient2;
            heating.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            heating.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            heating.Capacity = DS.GeneralData.Heating.Capacity;
            heating.Power = DS.GeneralData.Heating.Power;
            heating.Current = DS.GeneralData.Heating.Current;

            heating.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            heating.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);

            // With the WaterFlow method the step is not known yet, so NaN keeps both heating
            // envelopes; the single envelope is chosen after the run, once the step has been
            // computed.
            heating.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating, (DS.Results.Heating.InnerExchanger.CalcMethod == Calculator.WaterExchangerResultsData.CalcWith.WaterFlow ? double.NaN : DS.Results.Heating.InnerExchanger.ThermalStep));

            //======================================== RECOVERY ========================================
            if (DS.Results.Recovery.ToDo)
            {
                recovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

                // Power -1 goes to the selector as the recovery power.
                recovery.Power = -1;
                recovery.Capacity = DS.GeneralData.Recovery.Capacity;
                recovery.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                recovery.inner_exchanger.DT = RECOVERY_WATER_DT;
                recovery.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                recovery.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                recovery.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                recovery.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                recovery.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The two null arguments are slots of the WaterToWater constructor that this unit does
            // not supply.
            WaterToWater selector = new WaterToWater(cooling, null, heating, recovery, null, nominalVolt, unitVolt, DS.CalculationRule);
            selector.SkipStatusOnErrors = SkipStatusOnErrors;
            selector.Run(DS);
            // Selector messages are appended to those already on DS, so messages from loading are
            // kept.
            DS.Messages.AddRange(selector.Messages);

            // This repeats the envelope check with the step the run just produced.
            // Calculator.CheckEnvelope returning -1 marks the outlet point as outside the chosen
            // envelope.
            if (DS.Results.Heating.InnerExchanger.CalcMethod == Calculator.WaterExchangerResultsData.CalcWith.WaterFlow)
            {
                DS.Results.Heating.Envelopes = loadEnvelopes(Generic.eCalcWhere.Heating, DS.Results.Heating.InnerExchanger.ThermalStep);
                var envCheck = Calculator.CheckEnvelope((float)DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                        (float)DS.Results.Heating.InnerExchanger.OutletTemperature,
                                                        DS.Results.Heating.Envelopes);

                if (envCheck == -1)
                    DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.OutOfLimits });
            }

            // None skips every seasonal and part-load figure, leaving only the main duty results.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.None)
                return;

            var coolSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            var heatSearchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            //================================== SEER ==================================
            if (DS.Results.Cooling.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), coolSearchKeys.Item1, coolSearchKeys.Item2, partLoad.OperatingMode.Cooling))
                selector.Calculate_Cooling_EnergyAnalysis(ref DS,
                                                          unitCode,
                                                          coolSearchKeys.Item1,
                                                          coolSearchKeys.Item2,
                                                          COOLING_GEO_WATER_DT,
                                                          COOLING_USR_WATER_DT,
                                                          COOLING_GEO_WATER_OUT_MIN,
                                                          eff_level);

            if (DS.Results.Heating.Status && partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), heatSearchKeys.Item1, heatSearchKeys.Item2, partLoad.OperatingMode.Heating))
                selector.Calculate_Heating_EnergyAnalysis(ref DS,
                                                          unitCode,
                                                          heatSearchKeys.Item1,
                                                          heatSearchKeys.Item2,
                                                          HEATING_GEO_WATER_DT,
                                                          HEATING_USR_WATER_DT,
                                                          HEATING_GEO_WATER_OUT_MIN,
                                                          eff_level);

            //================================ SEEreal =================================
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

                part_load.Calculate(unitCode,
                                    unitConfig.GetKey("size"),
                                    coolSearchKeys.Item1,
                                    coolSearchKeys.Item2,
                                    DS.Results.Cooling.PartLoadData,
                                    DS.GeneralData.Cooling.Capacity,
                                    DS.GeneralData.Cooling.Power,
                                    COOLING_GEO_WATER_DT,
                                    COOLING_USR_WATER_DT,
                                    COOLING_GEO_WATER_OUT_MIN,
                                    out bool isTempLowH,
                                    DS.GeneralData.OuterExchanger.Kcoefficient,
                                    DS.GeneralData.InnerExchanger.Kcoefficient,
                                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                    eff_level,
                                    DS.Results.Cooling.OuterPumps.DeepCopy(),
                                    DS.Results.Cooling.InnerPumps.DeepCopy(),
                                    false,
                                    partLoad.OperatingMode.Cooling,
                                    DS.CalculationRule);

                // When the first row is the 100% point, its capacity, power and EER are replaced
                // with the main results so the full-load figures match.
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                // A low-temperature warning from the part-load run is reported under Cooling.
                if (isTempLowH)
                    DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Cooling, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
            }

            // Heating mirrors the cooling block, using the heating step constants, the
            // Kcoefficient2 values and the heating pump lists.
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

                part_load.Calculate(unitCode,
                                    unitConfig.GetKey("size"),
                                    heatSearchKeys.Item1,
                                    heatSearchKeys.Item2,
                                    DS.Results.Heating.PartLoadData,
                                    DS.GeneralData.Heating.Capacity,
                                    DS.GeneralData.Heating.Power,
                                    HEATING_GEO_WATER_DT,
                                    HEATING_USR_WATER_DT,
                                    HEATING_USR_WATER_OUT_MIN,
                                    out bool isTempLowC,
                                    DS.GeneralData.OuterExchanger.Kcoefficient2,
                                    DS.GeneralData.InnerExchanger.Kcoefficient2,
                                    DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                    eff_level,
                                    DS.Results.Heating.OuterPumps.DeepCopy(),
                                    DS.Results.Heating.InnerPumps.DeepCopy(),
                                    false,
                                    partLoad.OperatingMode.Heating,
                                    DS.CalculationRule);

                // The heating 100% row stores the heating COP in the EER field.
                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                if (isTempLowC)
                    DS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Heating, message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser });
            }

            //================================= IPLV =================================
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode,
                                                         unitConfig.GetKey("size"),
                                                         coolSearchKeys.Item1,
                                                         coolSearchKeys.Item2,
                                                         DS.GeneralData.Cooling.Capacity,
                                                         DS.GeneralData.Cooling.Power,
                                                         COOLING_GEO_WATER_DT,
                                                         COOLING_USR_WATER_DT,
                                                         DS.GeneralData.OuterExchanger.Kcoefficient,
                                                         DS.GeneralData.InnerExchanger.Kcoefficient,
                                                         DS.GeneralData.CoolingCircuit.ThermalDispersion,
                                                         DS.Results.Cooling.OuterPumps.DeepCopy(),
                                                         DS.Results.Cooling.InnerPumps.DeepCopy(),
                                                         false,
                                                         Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Loads polynomial coefficients for one performance type at a derived outlet-water point.
        /// The search keys are built the same way for every type, and types other than those listed
        /// use NaN as the point.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            var searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            double wout;

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                // Partial recovery shares the cooling outer-exchanger point.
                case Generic.ePolyType.PartialRecoveryCapacity:
                    wout = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature,
                                                                       DS.Results.Cooling.OuterExchanger.OutletTemperature,
                                                                       COOLING_GEO_WATER_DT,
                                                                       DS.Results.Cooling.OuterExchanger.ThermalStep,
                                                                       Calculator.OperatingMode.Cooling);
                    break;
                case Generic.ePolyType.HeatingCapacity:
                case Generic.ePolyType.HeatingAbsorbed:
                    wout = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature,
                                                                       DS.Results.Heating.OuterExchanger.OutletTemperature,
                                                                       HEATING_GEO_WATER_DT,
                                                                       DS.Results.Heating.OuterExchanger.ThermalStep,
                                                                       Calculator.OperatingMode.Heating);
                    break;
                default:
                    wout = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, unitType, 0, wout);
        }

        /// <summary>
        /// Loads the user and source pump lists, copies them to heating, and adds each pump's
        /// maximum input current to the electrical totals. Nothing is loaded when both pump keys
        /// hold "°".
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("pump_user", "°") && unitConfig.IsValue("pump_geo", "°"))
                return;

            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("pump_user"), unitVolt);
            DS.Results.Cooling.OuterPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("pump_geo"), unitVolt);

            // Heating gets deep copies, so later changes to one mode's pumps do not affect the
            // other.
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            foreach (var item in DS.Results.Cooling.InnerPumps)
            {
                // A pump's current is added only to a total already above zero. Example: FLA 50
                // with two user pumps of 2.5 becomes 55, while an FLA of 0 stays 0.
                if (DS.GeneralData.Electrics.FLA > 0)
                    DS.GeneralData.Electrics.FLA += item.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0)
                    DS.GeneralData.Electrics.LRA += item.MaximumInputCurrent;
            }

            // Only the cooling lists are summed, so the heating copies are not counted a second
            // time.
            foreach (var item in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                    DS.GeneralData.Electrics.FLA += item.MaximumInputCurrent;
                if (DS.GeneralData.Electrics.LRA > 0)
                    DS.GeneralData.Electrics.LRA += item.MaximumInputCurrent;
            }

            // The message is marked not clearable when pumps were asked for but none were found.
            if (!DS.Results.hasPumps())
                DS.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Uses the configured size and an empty version.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode, double water_step)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), string.Empty, operationMode, water_step);
        }

        /// <summary>
        /// For heating with a known step, one of the first two envelopes is removed: a step below 8
        /// keeps the first, and 8 or more keeps the second. Example: step 5 removes index 1, step
        /// 10 removes index 0. The heating list must therefore hold at least two envelopes, or
        /// RemoveAt throws ArgumentOutOfRangeException.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode, double water_step)
        {
            var envelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode, Generic.eCalcWhere.None);

            if (operationMode == Generic.eCalcWhere.Heating && !double.IsNaN(water_step))
            {
                if (water_step < 8)
                    envelopes.RemoveAt(1);
                else
                    envelopes.RemoveAt(0);
            }

            return envelopes;
        }

        /// <summary>
        /// Returns the entry at index type from the unit's generic diagram, using the configured
        /// size with fixed "0" keys.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            var data = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");
            return data[type];
        }
        #endregion
    }
}
