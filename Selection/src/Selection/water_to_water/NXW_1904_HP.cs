/*
 * Selects and calculates a single size of a water-to-water unit that works in both cooling and
 * heating, with optional heat recovery. Init binds a configuration engine, either owned here or
 * shared with the caller, and Setup fixes the default and limit water temperatures. GetUnitData
 * parses the commercial code, loads the size's values, pumps and efficiency ratio into the shared
 * datasheet DS, and then calcWorkingModes runs full-load, part-load and IPLV calculations. DS,
 * unitConfig, the two voltages and the cached commercial code are shared by all methods, so Init
 * must run before anything else and GetUnitData before calculation or document output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using zentaVio;
using System.Data;
using PageDocument;
using static PageDocument.Document;

namespace Selection.water_to_water
{
    /// <summary>
    /// Unit adapter that keeps one loaded size at a time in DS and recalculates it on request; when
    /// the engine is not linked, several public methods push a commercial code into the engine they
    /// share.
    /// </summary>
    class NXW_1904_HP : _Base
    {
        #region Properties, Variables

        /// <summary>
        /// Supply voltage handed to the pump lookup and to the calculator; set from the
        /// "power_supply" key on each new code load.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Rated voltage for the calculator; it differs from unitVolt only for option "5" (500
        /// unit, 400 nominal).
        /// </summary>
        private int nominalVolt;

        /// <summary>
        /// Chosen in Init: Checking when the engine binds to matches, otherwise Validation.
        /// </summary>
        private Generic.eSelectionType selType = Generic.eSelectionType.Validation;
        /// <summary>
        /// Reset to false by Setup and by each calcWorkingModes run; GetNotes adds the valve alert
        /// only while this is true.
        /// </summary>
        private bool showValveChange = false;

        //eventually lower values of thermostatic valve can be restored on user request
        private ThermostaticValveCollection tValves = new ThermostaticValveCollection();

        #endregion

        #region Initialization

        /// <summary>
        /// Creates and owns a fresh engine for the full unit code, so isEngineLinked is false and
        /// later calls push commercial codes into it themselves.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            // Every ".UE" is removed for database lookups, e.g. "ABC.UE" becomes "ABC", while the
            // engine still receives the unmodified unit_code.
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;

            //unit configurator
            unitConfig = new ConfigEngine(unit_code);
            // Checking selections bind the engine to matches, which is also how the other Init
            // overload derives selType back.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;

            //engine managed internally
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Adopts an engine managed by the caller; with isEngineLinked true, no method here
        /// overwrites its commercial code, so the caller must keep it current.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Validation;

            //unit configurator
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fixes default, minimum and maximum outlet temperatures and thermal steps for each mode
        /// and side, resets the valve flag and registers the thermostatic valve used for the "°"
        /// application.
        /// </summary>
        private void Setup()
        {
            //partload
            part_load = new partLoad();

            //cooling
            COOLING_GEO_WATER_OUT_MIN = 25;
            COOLING_GEO_WATER_OUT_MAX = 55;
            COOLING_GEO_WATER_OUT = 35;
            COOLING_GEO_WATER_DT_MIN = 2;
            COOLING_GEO_WATER_DT_MAX = 20;
            COOLING_GEO_WATER_DT = 5;

            COOLING_USR_WATER_OUT_MIN = -10;
            COOLING_USR_WATER_OUT_MAX = 18;
            COOLING_USR_WATER_OUT = 7;
            COOLING_USR_WATER_DT_MIN = 3;
            COOLING_USR_WATER_DT_MAX = 10;
            COOLING_USR_WATER_DT = 5;

            //heating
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

            //recovery
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 60;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            // Classifies the unit as water condensed, cooling and heating, with gas-side reversal.
            UnitInfo.Family = UnitInfos.Families.WaterCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;

            showValveChange = false;
            // Registered under the application value "°"; UpdateCoolUsrTwout and
            // UpdateHeatGeoTwout look it up by key and loadEnvelopes uses it by index 0.
            tValves.Add(new ThermostaticValve("°", 4, 1)); //e.EXE_04_0340_09
        }

        #endregion

        #region Data Loading

        /// <summary>
        /// Last commercial code whose loading finished; an equal code on the next call reuses DS
        /// instead of reloading from the database.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Two paths: a code equal to oldComCode reuses the loaded DS, while any other code adopts
        /// unitDS as DS, parses the code, reloads everything and caches the code. Either path then
        /// calculates when CalculateToo is true, hands DS back through unitDS and returns true only
        /// if DS has no error messages.
        /// </summary>
        public override bool GetUnitData(ref sWWchiller unitDS, bool CalculateToo = true)
        {
            if ((oldComCode == unitDS.CommercialCode) == true)
            {//same commercial code of my copy
                // PolynomialSearchKeys, UpdateOptions and GetEnvelopes may have pushed another
                // code into the owned engine since the last load, so it is re-parsed before reuse.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo == true)
                {
                    //copy all my values except results and messages
                    unitDS.ClearAndCopyDataButKeepingPumps(ref DS);

                    // Messages already on the cached sheet stop the call here, before
                    // recalculation and before unitDS is replaced by DS.
                    if (DS.Messages.Count > 0)
                    {
                        unitDS.Messages = DS.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // From here DS is the caller's datasheet, so everything loaded below is written
                // into it.
                DS = unitDS;

                // The code is remembered only once loading has succeeded, so a code that fails to
                // parse or load is parsed again on the next call.
                oldComCode = string.Empty;
                if (isEngineLinked == false)
                {//if engine is also managed outside, it has already to be updated

                    //parse ds commercial code in unit engine
                    unitConfig.CommercialCode = DS.CommercialCode;
                }
                //work for only one size at the time
                DS.UnitSize = unitConfig.GetKey("size");

                // A parse failure returns before ClearData, leaving oldComCode empty so the same
                // code is tried again next call.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                //reset datasheet for common properties
                DS.ClearData();

                //surcharge TARIC
                DS.rateItaly = unitConfig.UnitRateIta;
                // Surcharge rates come from the engine, not from the database load below.
                DS.rateForeign = unitConfig.UnitRateExp;

                //stored property, not in commercial code
                switch (unitConfig.GetKey("power_supply"))
                {
                    // "4" gives 230/230, "5" gives unit 500 with nominal 400, and any other value,
                    // including an absent key, gives 400/400.
                    case "4":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "5":
                        unitVolt = 500;
                        nominalVolt = 400;
                        break;
                    default:
                        unitVolt = 400;
                        nominalVolt = 400;
                        break;
                }

                //load from db all the values for the specified size
                if (DS.LoadValues(string.Empty, string.Empty, string.Empty,
                    //SEARCH_KEYS__VERSION:
                    //if valve change, recovery version is ignored in cooling
                    unitConfig.IsValue("heat_recovery", "°") == true ? string.Empty : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery")),
                    unitConfig.GetKey("heat_recovery"), 
                    string.Empty, string.Empty, 
                    //SEARCH_KEYS__VERSION:
                    //currently ignored in validation/checking
                    unitConfig.GetKey("version"), Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("pump_user"), unitConfig.GetKey("pump_geo")),
                    string.Empty, false
                    ) == false)
                    return false;

                //cooling eseer coefficient is not in the matches vector
                DS.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                //pump user
                loadPlumbingData();

                // An empty technical space gives "WaterFrames_Small.jpg"; otherwise the name gets
                // "_SP", giving "WaterFrames_Small_SP.jpg".
                DS.GeneralData.Dimensions.DrawingName = string.Format("WaterFrames_Small{0}.jpg",
                    DS.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"
                    );
                // Set only after every load step has passed; the earlier returns leave it empty.
                oldComCode = unitDS.CommercialCode;
            }
            if (CalculateToo == true)
            {
                // Runs on both the cached and the fresh path, so repeated calls with the same code
                // recalculate without reloading.
                calcWorkingModes();
            }
            // The caller receives DS whether or not errors were recorded.
            unitDS = DS;
            // Only error messages fail the call; warnings leave it true.
            return (DS.Messages.HasErrors() == false);
        }

        /// <summary>
        /// Gives the polynomial lookup keys: the engine's "model" key and an empty second key, the
        /// same for every operating mode. Returns two empty strings before Init or when the pushed
        /// code fails to parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            //do nothing, no data loaded
            if ((unitCode == null) || (unitConfig == null))
            {
                return new Tuple<string, string>(string.Empty, string.Empty);
            }

            //calling without full status
            if (isEngineLinked == false)
            {
                // Pushing the code changes the owned engine's state for later calls, which
                // GetUnitData handles by re-parsing on its cached path.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return new Tuple<string, string>(string.Empty, string.Empty);
                }
            }

            #region searchkeys

            //POLYNOM: by pump option:
            //model + water code mandatory: takes first option
            string search_key = unitConfig.GetKey("model");
            string search_key2 = string.Empty;

            #endregion

            return new Tuple<string, string>(search_key, search_key2);
        }

        /// <summary>
        /// Expects at least two controls: index 0 is the cooling user outlet temperature box and
        /// index 1 the heating geo outlet temperature box; each gets its bounds clamped and its
        /// value reset if out of range.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (isEngineLinked == false)
            {
                //update completely commercial code
                unitConfig.CommercialCode = commercial_code;
            }
            UpdateCoolUsrTwout(ctrls[0]);
            UpdateHeatGeoTwout(ctrls[1]);

        }

        /// <summary>
        /// Loads this unit's envelopes for the requested mode when the engine holds commercialCode;
        /// a linked engine holding another code falls through to the base implementation.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (isEngineLinked == false)
            {
                //update completely commercial code
                unitConfig.CommercialCode = commercialCode;
            }

            // With an owned engine the code was just pushed, so this differs only if the engine
            // normalised or rejected it.
            if (unitConfig.CommercialCode == commercialCode)
            {
                List<Envelope> envelopes = loadEnvelopes(mode);

                return envelopes;
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Lists unit configurations matching a search: only for "water_heatpump" searches, for the
        /// standard and/or low-noise versions requested, over the sizes whose capacity fits the
        /// asked windows. A size and version is added once, with its first compatible application
        /// whose envelopes contain the reference cooling user and heating geo outlet temperatures.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sWWchiller referenceDS)
        {
            List<Tuple<string, string>> elements = new List<Tuple<string, string>>();

            //verify if water heat pump
            if (searchedKeys.Contains("water_heatpump") == false)
            {
                return elements;
            }

            //create requested unit versions to control
            List<string> versions = new List<string>();
            if (searchedKeys.Contains("version-standard") == true)
            {
                // Search keys are mapped to version option values: "version-standard" to "°" and
                // "version-lownoise-standard" to "L".
                versions.Add("°");
            }
            if (searchedKeys.Contains("version-lownoise-standard") == true)
            {
                versions.Add("L");
            }

            if (versions.Count == 0)
            {
                return elements;
            }

            //create the size floor and top thresholds to check
            Tuple<int, int> cool_cap = new Tuple<int, int>(0, 0);
            // A mode with no asked capacity keeps its window at (0, 0).
            Tuple<int, int> heat_cap = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                cool_cap = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100))
                    );
            }
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heat_cap = new Tuple<int, int>(
                    referenceDS.Results.Heating.Capacity_Asked * (1 - (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + (referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100))
                    );
            }

            // Each returned row contributes its "Size" column as a candidate.
            DataTable unit_versions = Generic.FindUnitRange(unitCode, null, cool_cap, heat_cap, null);
            if ((unit_versions == null) ||
                (unit_versions.Rows.Count == 0))
            {//no sizes matching capacity
                return elements;
            }

            // The engine's current choices are the template; size, version and application are
            // overwritten in place for each combination tried.
            List<string> options = unitConfig.GetChosenOptions();

            List<Envelope> cool_envs;
            List<Envelope> heat_envs;
            foreach (DataRow row in unit_versions.Rows)
            {
                options[0] = row["Size"].ToString();
                foreach (string version in versions)
                {
                    options[unitConfig.GetKeyIndex("version")] = version;

                    // Once one application passes for this size and version, the remaining
                    // applications are skipped, so each size and version appears at most once.
                    bool isChecked = false;
                    foreach (string app in unitConfig.GetKeyOptionList("application"))
                    {
                        if (isChecked == true)
                        {
                            continue;
                        }

                        options[unitConfig.GetKeyIndex("application")] = app;
                        // Combinations rejected by the engine's configuration rules are skipped
                        // before any envelope loading.
                        if (unitConfig.CheckConfiguration(options) == false)
                        {//incompatibility
                            continue;
                        }

                        //verify envelope for given size
                        cool_envs = loadEnvelopes(options[unitConfig.GetKeyIndex("size")], string.Empty, options[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling);
                        heat_envs = loadEnvelopes(options[unitConfig.GetKeyIndex("size")], string.Empty, options[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Heating);

                        // The cooling user outlet must fall in the cooling envelopes' x range and
                        // the heating geo outlet in the heating envelopes' y range.
                        if ((cool_envs.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.InnerExchanger.OutletTemperature) == true) &&
                            (heat_envs.IsInRangeOfYaxis((float)referenceDS.Results.Heating.OuterExchanger.OutletTemperature) == true)
                            )
                        {
                            // The second item is the unit name followed by every option value
                            // joined with no separator, e.g. name "N" with options "12", "°", "A"
                            // gives "N12°A".
                            elements.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", options.ToArray())));
                            isChecked = true;
                        }
                    }
                }
            }

            return elements;
        }
        #endregion

        #region Filters

        /// <summary>
        /// Compares the loaded length C, taken as millimetres, with maxLength scaled by 1000 in
        /// metric systems or by 304.8 (millimetres per foot) otherwise; e.g. maxLength 3 allows
        /// 3000 or 914.4. A zero length is never too long.
        /// </summary>
        public override bool IsTooLong(int maxLength)
        {
            int length = DS.GeneralData.Dimensions.C; // = C
            if (length != 0)
            {
                return (zentaVio.MySession.Current.AppSystem.IsMetricLength() == true)
                    ? length > (maxLength * 1000)
                    : length > (maxLength * 304.8);
            }
            return false;
        }

        #endregion Filters

        #region Technical Document

        /// <summary>
        /// Builds the technical document from the current results and general data; returns null
        /// until a unit is loaded. A pump key is passed only when its option is not "°", together
        /// with the pump count and expansion kit data for that side.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if ((DS == null) || (unitConfig == null))
            {
                return null;
            }

            return Generic.GetTechnicalDocument(language, unitConfig, "model", false,
                DS.Results.Cooling.Capacity,
                DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                DS.Results.Cooling.InnerExchanger.InletTemperature, DS.Results.Cooling.InnerExchanger.OutletTemperature,
                DS.Results.Heating.Capacity,
                DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                DS.Results.Heating.InnerExchanger.InletTemperature, DS.Results.Heating.InnerExchanger.OutletTemperature,
                DS.GeneralData.CoolingCircuit.CircuitNumber, DS.GeneralData.CoolingCircuit.CompressorNumber,
                DS.GeneralData.OuterExchanger.Connections(), DS.GeneralData.InnerExchanger.Connections(),
                this.unitConfig.IsValue("pump_geo", "°") == true ? null : "pump_geo", DS.Results.Cooling.OuterPumps.Count,
                    DS.GeneralData.OuterExchanger.HydroKit.ExpansionNumber, DS.GeneralData.OuterExchanger.HydroKit.ExpansionCapacity, 0, 0,
                this.unitConfig.IsValue("pump_user", "°") == true ? null : "pump_user", DS.Results.Cooling.InnerPumps.Count,
                    DS.GeneralData.InnerExchanger.HydroKit.ExpansionNumber, DS.GeneralData.InnerExchanger.HydroKit.ExpansionCapacity, 0, 0,
                mSystem_converter);
        }
        /// <summary>
        /// Returns an empty list when nothing is loaded; the only note produced is the valve alert,
        /// and only for warning-only requests while showValveChange is set.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();
            if (DS == null)
            {
                return notes;
            }

            if ((warningOnly == true) && (showValveChange == true))
            {
                notes.Add(new PageDocument.Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_valveX", language)));
            }

            return notes;
        }
        #endregion Technical Document

        #region Custom Methods

        /// <summary>
        /// Clamps the cooling user outlet temperature box to -10..18 and resets an out-of-range
        /// value to the default 7; with application "°" the minimum is replaced by the valve's
        /// first slicer.
        /// </summary>
        private void UpdateCoolUsrTwout(control_item tbox)
        {
            double min_value = COOLING_USR_WATER_OUT_MIN;
            double max_value = COOLING_USR_WATER_OUT_MAX;
            double default_value = COOLING_USR_WATER_OUT;

            // Rounding to 5 decimals keeps float noise such as 18.0000000001 from counting as out
            // of range; the box keeps its unrounded value when it passes.
            double value = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "°") == true)
            {
                min_value = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            }
            // Example: 20 exceeds the maximum 18, so the box is reset to 7 and then given the new
            // bounds.
            if ((value < min_value) || (value > max_value))
            {
                tbox.value = default_value;
            }
            tbox.minimum_value = min_value;
            tbox.maximum_value = max_value;
        }

        /// <summary>
        /// Same clamping for the heating geo outlet temperature box: range -10..18, default 7,
        /// minimum replaced by the valve's first slicer with application "°".
        /// </summary>
        private void UpdateHeatGeoTwout(control_item tbox)
        {
            double min_value = HEATING_GEO_WATER_OUT_MIN;
            double max_value = HEATING_GEO_WATER_OUT_MAX;
            double default_value = HEATING_GEO_WATER_OUT;

            double value = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("application", "°") == true)
            {
                min_value = tValves.Find(unitConfig.GetKey("application")).Slicers[0];
            }
            if ((value < min_value) || (value > max_value))
            {
                tbox.value = default_value;
            }
            tbox.minimum_value = min_value;
            tbox.maximum_value = max_value;
        }


        //technical calculation
        //in this function the heartbeat x the selection program is stored:
        //  - initialization with all the necessary data, that can be loaded from matches or given as a parameter
        //  - calculation run and getting result
        private void calcWorkingModes()
        {
            //cooling (first) data
            WaterToWater.UnitInfo data1 = new WaterToWater.UnitInfo(), data2;
            //for "calculated in bordo" option
            WaterToWater.UnitInfo data4 = new WaterToWater.UnitInfo();
            // Cooling inputs go in data1, heating in data2 and recovery in data4; data4 stays
            // empty unless recovery is requested.
            WaterToWater wtw;

            // Passed unchanged to every energy-analysis, part-load and IPLV call below.
            double primarySecondaryFlowFactor = 1;

            // Cleared before each run, so the note never carries over from a previous calculation.
            showValveChange = false;

            //cooling
            data1.outer_exchanger.WaterOut_temperature = COOLING_GEO_WATER_OUT;
            data1.outer_exchanger.DT = COOLING_GEO_WATER_DT;
            data1.outer_exchanger.DT_min = COOLING_GEO_WATER_DT_MIN;
            data1.outer_exchanger.DT_max = COOLING_GEO_WATER_DT_MAX;
            // Cooling uses the first K coefficients and heating the second (Kcoefficient2), while
            // both modes share the same exchanger flow limits.
            data1.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient;
            data1.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            data1.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            data1.inner_exchanger.WaterOut_temperature = COOLING_USR_WATER_OUT;
            data1.inner_exchanger.DT = COOLING_USR_WATER_DT;
            data1.inner_exchanger.DT_min = COOLING_USR_WATER_DT_MIN;
            data1.inner_exchanger.DT_max = COOLING_USR_WATER_DT_MAX;
            data1.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient;
            data1.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            data1.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;

            //load polynomial
            data1.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            // loadPolyData reads the exchanger temperatures already in DS.Results, so the
            // polynomials are selected for the conditions on the sheet before this run overwrites
            // them.
            data1.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            // Nominal capacity, power and current from the database load go in as reference values
            // for the calculator.
            data1.Capacity = DS.GeneralData.Cooling.Capacity;
            data1.Power = DS.GeneralData.Cooling.Power;
            data1.Current = DS.GeneralData.Cooling.Current;

            data1.hasReversedPolinomial = false;

            //load envelopes
            data1.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            //heating
            data2 = new WaterToWater.UnitInfo();
            data2.outer_exchanger.WaterOut_temperature = HEATING_GEO_WATER_OUT;
            data2.outer_exchanger.DT = HEATING_GEO_WATER_DT;
            data2.outer_exchanger.DT_min = HEATING_GEO_WATER_DT_MIN;
            data2.outer_exchanger.DT_max = HEATING_GEO_WATER_DT_MAX;
            data2.outer_exchanger.Kcoefficient = DS.GeneralData.OuterExchanger.Kcoefficient2;
            data2.outer_exchanger.Qmin = DS.GeneralData.OuterExchanger.MinimumFlow;
            data2.outer_exchanger.Qmax = DS.GeneralData.OuterExchanger.MaximumFlow;
            data2.inner_exchanger.WaterOut_temperature = HEATING_USR_WATER_OUT;
            data2.inner_exchanger.DT = HEATING_USR_WATER_DT;
            data2.inner_exchanger.DT_min = HEATING_USR_WATER_DT_MIN;
            data2.inner_exchanger.DT_max = HEATING_USR_WATER_DT_MAX;
            data2.inner_exchanger.Kcoefficient = DS.GeneralData.InnerExchanger.Kcoefficient2;
            data2.inner_exchanger.Qmin = DS.GeneralData.InnerExchanger.MinimumFlow;
            data2.inner_exchanger.Qmax = DS.GeneralData.InnerExchanger.MaximumFlow;
            data2.Capacity = DS.GeneralData.Heating.Capacity;
            data2.Power = DS.GeneralData.Heating.Power;
            data2.Current = DS.GeneralData.Heating.Current;

            data2.hasReversedPolinomial = false;

            //load polynomial
            data2.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            data2.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);

            //load envelopes
            data2.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);

            //recovery
            if (DS.Results.Recovery.ToDo == true)
            {
                // Recovery capacity uses a polynomial chosen with cooling conditions, as
                // loadPolyData handles this type like the cooling ones.
                data4.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                data4.Power = -1;
                data4.Capacity = DS.GeneralData.Recovery.Capacity;

                data4.hasReversedPolinomial = false;

                data4.inner_exchanger.WaterOut_temperature = RECOVERY_WATER_OUT;
                data4.inner_exchanger.DT = RECOVERY_WATER_DT;
                data4.inner_exchanger.DT_min = RECOVERY_WATER_DT_MIN;
                data4.inner_exchanger.DT_max = RECOVERY_WATER_DT_MAX;
                data4.inner_exchanger.Kcoefficient = DS.GeneralData.RecoveryExchanger.Kcoefficient;
                data4.inner_exchanger.Qmin = DS.GeneralData.RecoveryExchanger.MinimumFlow;
                data4.inner_exchanger.Qmax = DS.GeneralData.RecoveryExchanger.MaximumFlow;

            }
            // Full-load calculation for cooling, heating and recovery; Run writes its results into
            // DS and its messages are appended to the sheet.
            wtw = new WaterToWater(data1, null, data2, data4, null, nominalVolt, unitVolt, DS.CalculationRule);
            wtw.SkipStatusOnErrors = SkipStatusOnErrors;
            wtw.Run(DS);
            DS.Messages.AddRange(wtw.Messages);

            // Rough mode stops after full load, skipping energy analysis, part load and IPLV.
            if (CalculationMode == Aldenex.ChillerSelector.Calculator.SelectionCalculationMode.Rough)
            {
                return;
            }

            //Energy analysis and IPLV must be calculated with the same polynomial
            var searchTuple = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            // PolynomialSearchKeys returns the same keys for every mode, so heating searches with
            // the cooling keys.
            var heatingSearchTuple = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            //calculation of energy analysis
            if ((DS.Results.Cooling.Status == true) &&
                (partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), searchTuple.Item1, searchTuple.Item2,
                    partLoad.OperatingMode.Cooling) == true))
            {
                // Runs only when full-load cooling succeeded and part-load data exists for this
                // size and keys.
                wtw.Calculate_Cooling_EnergyAnalysis(ref DS, unitCode, searchTuple.Item1, searchTuple.Item2,
                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, primarySecondaryFlowFactor, false);
            }

            if ((DS.Results.Heating.Status == true) &&
                (partLoad.CanPartload(unitCode, unitConfig.GetKey("size"), heatingSearchTuple.Item1, heatingSearchTuple.Item2,
                    partLoad.OperatingMode.Heating) == true))
            {
                // Same for heating, using the heating thermal steps and the heating geo minimum
                // outlet temperature.
                wtw.Calculate_Heating_EnergyAnalysis(ref DS, unitCode, heatingSearchTuple.Item1, heatingSearchTuple.Item2,
                    HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_GEO_WATER_OUT_MIN, primarySecondaryFlowFactor, false);
            }

            //preload result data
            if ((DS.Results.Cooling.PartLoadData.Count > 0) && (DS.Results.Cooling.Status == true))
            {
                // The first part-load row is seeded with the full-load exchanger flows and
                // temperatures before the part-load calculation fills the rows.
                DS.Results.Cooling.PartLoadData[0].OuterWaterFlow = DS.Results.Cooling.OuterExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].OuterWaterIn = DS.Results.Cooling.OuterExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterOut = DS.Results.Cooling.OuterExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].OuterWaterDt = DS.Results.Cooling.OuterExchanger.ThermalStep;
                DS.Results.Cooling.PartLoadData[0].InnerWaterFlow = DS.Results.Cooling.InnerExchanger.Flow;
                DS.Results.Cooling.PartLoadData[0].InnerWaterIn = DS.Results.Cooling.InnerExchanger.InletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterOut = DS.Results.Cooling.InnerExchanger.OutletTemperature;
                DS.Results.Cooling.PartLoadData[0].InnerWaterDt = DS.Results.Cooling.InnerExchanger.ThermalStep;

                bool outsideLimitTemperature;
                // Pump lists are deep-copied so the part-load calculation cannot alter the
                // full-load pump results.
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), searchTuple.Item1, searchTuple.Item2,
                    DS.Results.Cooling.PartLoadData, DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                    COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT, COOLING_GEO_WATER_OUT_MIN, out outsideLimitTemperature,
                    DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion, primarySecondaryFlowFactor,
                    DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(),
                    false, partLoad.OperatingMode.Cooling, DS.CalculationRule);

                //for 100% cap and power we take the answer at fullload
                if (DS.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    // A 100% row takes the full-load capacity, power and COP so it matches the
                    // headline results exactly.
                    DS.Results.Cooling.PartLoadData[0].Capacity = DS.Results.Cooling.Capacity;
                    DS.Results.Cooling.PartLoadData[0].Power = DS.Results.Cooling.Power;
                    DS.Results.Cooling.PartLoadData[0].EER = DS.Results.Cooling.COP();
                }

                // Reported as a cooling calculation message when the part-load calculation went
                // outside its temperature limit.
                if (outsideLimitTemperature == true)
                {
                    DS.Messages.Add(new Generic.CalculationMessage()
                    {
                        where = Generic.eCalcWhere.Cooling,
                        message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }
            }

            if ((DS.Results.Heating.PartLoadData.Count > 0) && (DS.Results.Heating.Status == true))
            {
                DS.Results.Heating.PartLoadData[0].OuterWaterFlow = DS.Results.Heating.OuterExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].OuterWaterIn = DS.Results.Heating.OuterExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterOut = DS.Results.Heating.OuterExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].OuterWaterDt = DS.Results.Heating.OuterExchanger.ThermalStep;
                DS.Results.Heating.PartLoadData[0].InnerWaterFlow = DS.Results.Heating.InnerExchanger.Flow;
                DS.Results.Heating.PartLoadData[0].InnerWaterIn = DS.Results.Heating.InnerExchanger.InletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterOut = DS.Results.Heating.InnerExchanger.OutletTemperature;
                DS.Results.Heating.PartLoadData[0].InnerWaterDt = DS.Results.Heating.InnerExchanger.ThermalStep;

                bool outsideLimitTemperature;
                // The heating call takes the second K coefficients and the user-side minimum
                // outlet temperature (25).
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), heatingSearchTuple.Item1, heatingSearchTuple.Item2,
                    DS.Results.Heating.PartLoadData, DS.GeneralData.Heating.Capacity, DS.GeneralData.Heating.Power,
                    HEATING_GEO_WATER_DT, HEATING_USR_WATER_DT, HEATING_USR_WATER_OUT_MIN, out outsideLimitTemperature,
                    DS.GeneralData.OuterExchanger.Kcoefficient2, DS.GeneralData.InnerExchanger.Kcoefficient2,
                    DS.GeneralData.CoolingCircuit.ThermalDispersion, primarySecondaryFlowFactor,
                    DS.Results.Heating.OuterPumps.DeepCopy(), DS.Results.Heating.InnerPumps.DeepCopy(),
                    false, partLoad.OperatingMode.Heating, DS.CalculationRule);

                if (DS.Results.Heating.PartLoadData[0].Load == 100)
                {
                    DS.Results.Heating.PartLoadData[0].Capacity = DS.Results.Heating.Capacity;
                    DS.Results.Heating.PartLoadData[0].Power = DS.Results.Heating.Power;
                    // The heating row stores the heating COP in its EER field.
                    DS.Results.Heating.PartLoadData[0].EER = DS.Results.Heating.COP();
                }

                if (outsideLimitTemperature == true)
                {
                    // Heating reuses the same low-temperature message code, tagged with the
                    // heating location.
                    DS.Messages.Add(new Generic.CalculationMessage()
                    {
                        where = Generic.eCalcWhere.Heating,
                        message = Generic.eCalcMessages.PartLoadLowTemperature_Condenser
                    });
                }
            }

            // Computed whenever the mode is not rough, whatever the cooling status, using the AHRI
            // rule for 50 Hz and the nominal cooling capacity and power.
            DS.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), searchTuple.Item1, searchTuple.Item2,
                DS.GeneralData.Cooling.Capacity, DS.GeneralData.Cooling.Power,
                COOLING_GEO_WATER_DT, COOLING_USR_WATER_DT,
                DS.GeneralData.OuterExchanger.Kcoefficient, DS.GeneralData.InnerExchanger.Kcoefficient,
                DS.GeneralData.CoolingCircuit.ThermalDispersion,
                DS.Results.Cooling.OuterPumps.DeepCopy(), DS.Results.Cooling.InnerPumps.DeepCopy(),
                false, Generic.AHRI_RULE_FOR_50HZ);

        }


        /// <summary>
        /// Loads polynomial coefficients for the given type with the model search keys, after
        /// working out the outer-water outlet temperature to select them. Cooling and recovery
        /// types use the cooling outer exchanger conditions, heating types the heating ones, and
        /// any other type passes NaN.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            //Energy analysis and IPLV must be calculated with the same polynomial
            var searchTuple = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            double outter_water_tOutMAXUsed;
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                // Recovery shares the cooling branch, so its polynomial is picked with cooling
                // outer-water conditions.
                case Generic.ePolyType.PartialRecoveryCapacity: //for recovery capacity is calculated by global balance in coolingmode
                    outter_water_tOutMAXUsed = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Cooling.OuterExchanger.InletTemperature, DS.Results.Cooling.OuterExchanger.OutletTemperature,
                        COOLING_GEO_WATER_DT, DS.Results.Cooling.OuterExchanger.ThermalStep, OperatingMode.Cooling);
                    break;
                case Generic.ePolyType.HeatingCapacity:
                case Generic.ePolyType.HeatingAbsorbed:
                    outter_water_tOutMAXUsed = WaterToWater.CalculatePolynomialOutletWater(DS.Results.Heating.OuterExchanger.InletTemperature, DS.Results.Heating.OuterExchanger.OutletTemperature,
                        HEATING_GEO_WATER_DT, DS.Results.Heating.OuterExchanger.ThermalStep, OperatingMode.Heating);
                    break;
                default:
                    // Types not listed above get NaN as the outlet temperature.
                    outter_water_tOutMAXUsed = Double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchTuple.Item1, searchTuple.Item2, unitType, 0, outter_water_tOutMAXUsed, 0);
        }

        /// <summary>
        /// Loads the user and geo pump lists, copies them for heating and adds each pump's maximum
        /// input current to FLA and LRA. Called once per code load in GetUnitData, so the cached
        /// path never adds the currents twice.
        /// </summary>
        private void loadPlumbingData()
        {
            // Both pump options "°" leaves the pump lists and electrical data unchanged.
            if ((unitConfig.IsValue("pump_user", "°") == true) &&
                (unitConfig.IsValue("pump_geo", "°") == true)
                )
            {
                //nothing to do
                return;
            }

            //list of available internal pump for selected unit size
            //single pump isn't set outside matches
            DS.Results.Cooling.InnerPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_user"), unitVolt);
            // Both lists are looked up with unitVolt, so the 500 V option picks pumps for 500 V,
            // not the 400 V nominal.
            DS.Results.Cooling.OuterPumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("pump_geo"), unitVolt);

            //set heating pumps
            DS.Results.Heating.InnerPumps = DS.Results.Cooling.InnerPumps.DeepCopy();
            // Deep copies keep heating and cooling pump results independent when either is
            // updated.
            DS.Results.Heating.OuterPumps = DS.Results.Cooling.OuterPumps.DeepCopy();

            //update power and current consuption if not from datasheet
            //new update for extra pump
            foreach (pumpData pump in DS.Results.Cooling.InnerPumps)
            {
                // A zero FLA or LRA stays zero; only positive values grow, e.g. FLA 40 with two
                // pumps of 2.5 A becomes 45.
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }

                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }

            //this should be obviously change for extra pump
            foreach (pumpData pump in DS.Results.Cooling.OuterPumps)
            {
                if (DS.GeneralData.Electrics.FLA > 0)
                {
                    DS.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                }

                if (DS.GeneralData.Electrics.LRA > 0)
                {
                    DS.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
                }
            }

            //all needed values loaded, SHOULD be (pd income value is grater than 0)
            if (DS.Results.hasPumps() == false)
            {
                // Not clearable, so the missing-pump message survives message clearing and
                // GetUnitData returns false.
                DS.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
            }

        }

        /// <summary>
        /// Uses the engine's current size and application with an empty version.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), string.Empty, unitConfig.GetKey("application"), operationMode);
        }
        /// <summary>
        /// Loads envelopes for the given size and mode; for the "°" application each one is split
        /// by the registered valve's slicers and envelope index.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, string unitApplication, Generic.eCalcWhere operationMode)
        {
            List<Envelope> envelopes = Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling, operationMode); //sorted by fluid max > fluid min > temperature  max > temperature min

            if (unitApplication == "°")
            {
                ThermostaticValve tQ = tValves[0]; // due to fixed application value it is not important what this index is

                foreach (Envelope e in envelopes)
                {
                    //split function of envelopes uses envelopeindex before checking the maximum of the y axis
                    e.SplitFromXvalue(tQ.Slicers, tQ.EnvelopeIndex);
                }
            }

            return envelopes;
        }

        /// <summary>
        /// Returns one entry of the size's generic diagram by index; GetUnitData uses index 0 as
        /// the cooling ESEER.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            double[] results = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");

            return results[type];
        }
        #endregion
    }
}
