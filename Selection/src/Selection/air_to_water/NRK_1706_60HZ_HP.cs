/*
 * Sets up, loads and calculates one family of reversible air-to-water units whose data are always
 * run at 460 volts. Either Init overload attaches a configuration engine, and Setup then fixes the
 * design limits and reference conditions. GetUnitData loads database values for a commercial code
 * into the cached data set ke and records that code in oldComCode, so a repeat call with the same
 * code only recomputes. calcWorkingModes passes cooling, heating and, if requested, recovery
 * inputs to AirToWater, then adds part-load results unless only a plain calculation is asked. The
 * other overrides read the same engine and ke, so TechnicalDocument and GetNotes return content
 * only after GetUnitData has run.
 */
using Aldenex.Configurator;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using static zentaVio.Generic;

namespace Selection.air_to_water
{
    /// <summary>
    /// Each instance holds one configuration engine and one cached data set, ke. When
    /// isEngineLinked is false, every method that receives a commercial code pushes it into the
    /// engine first; when it is true, the engine's code is left as its owner set it.
    /// </summary>
    class NRK_1706_60HZ_HP : _Base
    {
        /// <summary>
        /// Supply voltage used for the pump lookup, and passed with nominalVolt to AirToWater. Both
        /// are set to 460 only when GetUnitData reloads a code, and later recomputes reuse them.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Set by both Init overloads: Checking when the engine binds to matches, otherwise
        /// Selection.
        /// </summary>
        private eSelectionType selType;
        /// <summary>
        /// Commercial code whose data are held in ke. GetUnitData compares against it to choose
        /// between recomputing and reloading, and clears it when loading fails so that code is
        /// loaded again next time.
        /// </summary>
        private string oldComCode = string.Empty;

        /// <summary>
        /// Builds a private engine from the raw unit_code, while the form without .NA is kept in
        /// unitCode for database lookups. Because this engine is not linked, later calls push each
        /// commercial code into it themselves.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // RK_1706_60HZ models never have .NA suffix
            unitCode = unit_code.Replace(".NA", string.Empty);

            selType = sel_type;

            // build from commercial code
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;

            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine whose code is already set. The selection type is read back from
        /// BindToMatches, and isEngineLinked stops the other methods from overwriting the engine's
        /// commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            // NRK_1706_60HZ models never have .NA suffix
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);

            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;

            // engine has already set commercial code
            unitConfig = engine;

            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Called last by both Init overloads, so every Init also starts with a new part-load
        /// engine.
        /// </summary>
        private void Setup()
        {
            // init part load computing engine
            part_load = new Aldenex.ChillerSelector.partLoad();

            // The reference values become the default conditions in GetUnitData and the inputs of
            // calcWorkingModes. The DT limits also go to AirToWater as DT_min and DT_max.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 48;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.67;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;

            HEATING_AIR_MIN = -20;
            HEATING_AIR_MAX = 45;
            HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 65;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            // The recovery outlet limits are the starting bounds that UpdateRecTwOut applies to
            // the recovery control. The reference and DT values feed the recovery input in
            // calcWorkingModes.
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;

            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Reloads database data only when unitDS carries a commercial code different from the
        /// cached one. For the same code it reuses ke and recomputes when CalculateToo is set.
        /// Returns false when the code fails to parse, when values fail to load, when messages
        /// remain after the cache copy, or when the final messages contain errors.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                // Re-syncs the private engine, because PolynomialSearchKeys, GetEnvelopes or
                // UpdateOptions may have pointed it at another code since the last load.
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                // NOTE
                // I commercial code non sono cambiati ma l'utente potrebbe aver modificato
                // le prestazioni desiderate (opzione Capacity_Asked) e quindi l'unitDS passata in input
                // non è identica al valore ke che ha conservato dall'ultima inizializzazione

                if (CalculateToo)
                {
                    // ricalcola dopo aver salvato i valori in cache prima del reset
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Any message left after the copy ends the call before calculation, and those
                    // messages are returned in unitDS.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // ke takes over the caller's data set and becomes the cache for this code.
                ke = unitDS;
                // This is stored before the parse check below. A code that fails to parse or load
                // is forgotten again there. If the same code comes again, it is loaded a second time.
                oldComCode = unitDS.CommercialCode;

                // set current configuration
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;
                ke.UnitSize = unitConfig.GetKey("size");

                // A code the engine cannot parse ends the call before ke is cleared or loaded.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // ClearData runs only after the code parses, so a bad code leaves ke's earlier
                // contents in place. The ten keys passed to LoadValues below are built from
                // version, fan_group, plumbing and heat_recovery. A heat_recovery value of "°"
                // gives an empty key for the heatrecovery-version slot. Any load failure clears
                // oldComCode and returns false.
                ke.ClearData();

                //load voltage
                {
                    // The voltages are fixed here, before loadPlumbingData, which reads unitVolt
                    // to pick pumps.
                    unitVolt = 460;
                    nominalVolt = 460;
                }

                // load version/fangroup feature 
                if (!ke.LoadValues(unitConfig.GetKey("version"),                    // version
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),             // version - fangroup
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),              // version - plumbing - HP
                                   unitConfig.IsValue("heat_recovery", "°") ? string.Empty : BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),   // heatrecovery - version
                                   unitConfig.GetKey("heat_recovery"),              // heatrecovery
                                   unitConfig.GetKey("version"),                    // version
                                   BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),              // version - plumbing - LWA
                                   unitConfig.GetKey("version"),                    // version
                                   BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),  // heatrecovery - version - plumbing
                                   unitConfig.GetKey("version")                     // version
                                   ))
                { oldComCode = string.Empty; return false; }

                // setup default cooling condition
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // The cooling inlet is the outlet plus DT: 6.67 + 5.56 = 12.23.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                // setup default heating condition
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1; // 1°C tolerance
                // The heating inlet is the outlet minus DT: 45 - 5 = 40.
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // setup drawing
                if (unitConfig.IsSizeEqualToOrGreaterThan("0330"))
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                else
                    ke.GeneralData.Dimensions.DrawingName = string.Format("Square_RecessedFans_QEe{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // load plumbing
                loadPlumbingData();

                // remove weight if no condenser coil
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // DCPXon is reset before any calculation. So when calcWorkingModes sets it from
            // the calculator, GetUnitData returns with that value.
            DCPXon = false;

            // perform calculation
            if (CalculateToo)
                calcWorkingModes();

            // The caller gets ke back whichever branch ran, so it sees the loaded and calculated
            // values.
            unitDS = ke;

            // Success means no error among ke's messages. These include any pump message from
            // loadPlumbingData and the messages appended from AirToWater.
            return !(ke.Messages.HasErrors());
        }

        /// <summary>
        /// Returns the model and version keys that select polynomial data. It returns empty strings
        /// when Init has not run or when an unlinked engine cannot parse the code. For an unlinked
        /// engine the call also switches the engine to commercialCode, and that code stays in
        /// effect afterwards.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            // set current configuration
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            // AIR 2 WATER required keys
            string model_key = unitConfig.GetKey("model");
            string version_key = unitConfig.GetKey("version");

            return System.Tuple.Create(model_key, version_key);
        }

        /// <summary>
        /// ctrls[0] must be the recovery outlet control and ctrls[1] the cooling setpoint control,
        /// because UpdateRecTwOut takes them in that order. A list with fewer than two items
        /// throws.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            // set current configuration
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;

            // cool setpoint and heat recovery outlet are in opposition and/or balanced
            UpdateRecTwOut(ctrls[0], ctrls[1]);
        }

        /// <summary>
        /// A linked engine never receives commercialCode, so a request for a code other than the
        /// engine's goes to the base class. Otherwise envelopes come from this unit's size and
        /// version for the given mode.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            // set current configuration
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else
                return base.GetEnvelopes(commercialCode, mode);
        }


        /// <summary>
        /// Lists units of this family that match the searched keys and asked capacities, as pairs
        /// of unit code and commercial code. The list is empty unless air_heatpump and at least one
        /// version key are searched, and empty when no table row is found.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> units = new List<Tuple<string, string>>();

            // retrieve help data
            DataTable dt;
            List<string> versions = new List<string>();
            Tuple<int, int> coolingCapacityRange = new Tuple<int, int>(0, 0);
            Tuple<int, int> heatingCapacityRange = new Tuple<int, int>(0, 0);

            // filters
            if (searchedKeys.Contains("air_heatpump") == false)
                return units;

            // get versions
            if (searchedKeys.Contains("version-standard"))
                versions.Add("°");
            if (searchedKeys.Contains("version-highefficiency"))
                versions.Add("A");

            if (versions.Count == 0)
                return units;

            // build groups for tables
            string[] version_group = versions.ToArray();
            for (int i = 0; i < version_group.Length; i++)
                version_group[i] = BuildDbVersion(version_group[i]);

            // range of capacities
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                // Each range is Capacity_Asked scaled by one minus and one plus the tolerance
                // percentage. When no capacity is asked, the range stays (0, 0).
                coolingCapacityRange = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                    );
            }
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heatingCapacityRange = new Tuple<int, int>(
                    referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)
                    );
            }

            // find units by all possible ranges
            dt = FindUnitRange(unitCode, version_group, coolingCapacityRange, heatingCapacityRange);

            // sanity check
            if (dt == null || dt.Rows.Count == 0)
                return units;

            // fill couple XOption/XValue
            List<string> options = unitConfig.GetChosenOptions();

            // One options list is reused for every row. Each row overwrites only the size at index
            // 0 and the version slot, so all other options keep the engine's currently chosen
            // values.
            foreach (DataRow item in dt.Rows)
            {
                // update CommercialCode
                // it is indipendent from all configuration, it is completely built from magic number 
                options[0] = item["Size"].ToString();
                options[unitConfig.GetKeyIndex("version")] = item["Version"].ToString();

                // Only combinations that CheckConfiguration accepts are added. The commercial code
                // is the unit name followed by every option value, joined with no separator.
                if (unitConfig.CheckConfiguration(options))
                    units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join(string.Empty, options)));
            }

            return units;
        }

        /// <summary>
        /// Fan speed control is reported only for fan group J.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return (unitConfig.IsValue("fan_group", "J"));
        }

        /// <summary>
        /// Returns null until GetUnitData has filled ke. The document uses ke's latest results, so
        /// it reflects the last calculation. The plumbing argument is null when plumbing is 00.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            return GetTechnicalDocument(
                language,
                unitConfig,
                "model",
                (!unitConfig.IsValue("fan_group", "J")), // INV -> no TDmodel
                false,
                false,
                ke.Results.Cooling.Capacity,
                ke.Results.Cooling.AirExchanger.DryTemperature,
                ke.Results.Cooling.WaterExchanger.InletTemperature,
                ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity,
                ke.Results.Heating.AirExchanger.DryTemperature,
                ke.Results.Heating.AirExchanger.WetTemperature,
                ke.Results.Heating.WaterExchanger.InletTemperature,
                ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber,
                ke.GeneralData.CoolingCircuit.CompressorNumber,
                ke.GeneralData.Cooling.AirExchanger.Number,
                ke.GeneralData.WaterExchanger.Connections(),
                (unitConfig.IsValue("plumbing", "00")) ? null : "plumbing",
                ke.Results.Cooling.Pumps.Count,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter
                );
        }

        /// <summary>
        /// Only a non-warning request can add the part-load table, so a warningOnly call returns an
        /// empty list.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> notes = new List<baseElement>();

            if (ke == null)
                return notes;

            if (!warningOnly)
            {
                // data[0] is the value that calcWorkingModes stores as IPLV. data[1] to data[4]
                // supply the EER of the four rows, and the whole table is skipped if any of them
                // is zero.
                double[] data = GetEfficiencyData("0", "0");
                if (data[1] != 0 && data[2] != 0 && data[3] != 0 && data[4] != 0)
                {
                    // setup a new converter
                    FloatingDot fd = new FloatingDot();
                    fd.SetConversions(mSystem_converter);
                    fd.SetLocalization(language);
                    fd.ParseCertifications(ke.Certifications);

                    // title
                    Table tab = new Table(GetLocalizedString(ResourceManagers.Selection, "PartLoad_Title", language));
                    tab.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);

                    // setup HP table
                    tab.BorderedRows = true;
                    tab.ShowHeaderText = true;
                    tab.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                    tab.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                    tab.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                    tab.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

                    tab.Columns[0].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tab.Columns[0].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting a dummy 1 only serves to set fd.Symbol, which gives the unit
                    // label for the column header. The same is done for the EER column.
                    fd.Convert(1, FloatingDot.Units.AirTemperature);
                    tab.Columns[1].HeaderText = GetLocalizedString(ResourceManagers.Selection, "tempAir", language);
                    tab.Columns[1].HeaderUnit = fd.Symbol;
                    tab.Columns[2].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tab.Columns[2].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
                    fd.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    tab.Columns[3].HeaderText = GetLocalizedString(ResourceManagers.Selection, "EER", language);
                    tab.Columns[3].HeaderUnit = fd.Symbol;

                    TableRow tRow = tab.NewRow();

                    // 100%
                    tRow[0].Cell.Add("100");
                    // Each row pairs a load step with a fixed air temperature converted into the
                    // chosen unit system, a fixed weight value, and the matching EER. The rows run
                    // 100, 75, 50, 25 and use data[1] to data[4] in turn.
                    fd.Convert(35, FloatingDot.Units.AirTemperature);
                    tRow[1].Cell.Add(fd.ToString());
                    tRow[2].Cell.Add("1");
                    fd.Convert(data[1], FloatingDot.Units.CoolingCOP_chiller);
                    tRow[3].Cell.Add(fd.ToString());
                    tab.Rows.Add(tRow);

                    // 75%
                    tRow = tab.NewRow();
                    tRow[0].Cell.Add("75");
                    fd.Convert(26.65, FloatingDot.Units.AirTemperature);
                    tRow[1].Cell.Add(fd.ToString());
                    tRow[2].Cell.Add("42");
                    fd.Convert(data[2], FloatingDot.Units.CoolingCOP_chiller);
                    tRow[3].Cell.Add(fd.ToString());
                    tab.Rows.Add(tRow);

                    // 50%
                    tRow = tab.NewRow();
                    tRow[0].Cell.Add("50");
                    fd.Convert(18.35, FloatingDot.Units.AirTemperature);
                    tRow[1].Cell.Add(fd.ToString());
                    tRow[2].Cell.Add("45");
                    fd.Convert(data[3], FloatingDot.Units.CoolingCOP_chiller);
                    tRow[3].Cell.Add(fd.ToString());
                    tab.Rows.Add(tRow);

                    // 25%
                    tRow = tab.NewRow();
                    tRow[0].Cell.Add("25");
                    fd.Convert(12.8, FloatingDot.Units.AirTemperature);
                    tRow[1].Cell.Add(fd.ToString());
                    tRow[2].Cell.Add("12");
                    fd.Convert(data[4], FloatingDot.Units.CoolingCOP_chiller);
                    tRow[3].Cell.Add(fd.ToString());
                    tab.Rows.Add(tRow);

                    notes.Add(tab);
                }
            }

            return notes;
        }

        /// <summary>
        /// Clamps the recovery outlet value to its limits and stores those limits on the control.
        /// The upper limit is RECOVERY_WATER_OUT_MAX unless the cooling setpoint, rounded to five
        /// decimals, is below 25; then it is 60. For example, cooling 20 and recovery 63 give
        /// maximum 60, and the value becomes 60. Cooling of exactly 25 keeps the maximum at 65. A
        /// value already in range is left as it was, not rounded.
        /// </summary>
        private void UpdateRecTwOut(control_item tbox, control_item cool_tbox)
        {
            double minimum = RECOVERY_WATER_OUT_MIN;
            double maximum = RECOVERY_WATER_OUT_MAX;
            double value = Math.Round(tbox.value, 5);

            if (Math.Round(cool_tbox.value, 5) < 25)
                maximum = 60;

            if (value < minimum)
                tbox.value = minimum;

            if (value > maximum)
                tbox.value = maximum;

            tbox.minimum_value = minimum;
            tbox.maximum_value = maximum;
        }

        /// <summary>
        /// Runs the full calculation on ke. It builds the inputs, runs AirToWater, and sets DCPXon
        /// and IPLV, then adds part-load results unless the mode is plain calculation.
        /// </summary>
        private void calcWorkingModes()
        {
            // prepare cooling data
            AirToWater.UnitInfo cool_unitInfo = new AirToWater.UnitInfo();
            {
                cool_unitInfo.Capacity = ke.GeneralData.Cooling.Capacity;
                cool_unitInfo.Power = ke.GeneralData.Cooling.Power;
                cool_unitInfo.Current = ke.GeneralData.Cooling.Current;

                cool_unitInfo.Air_temperature = COOLING_AIR;
                cool_unitInfo.WaterOut_temperature = COOLING_WATER_OUT;
                cool_unitInfo.DT = COOLING_WATER_DT;
                cool_unitInfo.DT_min = COOLING_WATER_DT_MIN;
                cool_unitInfo.DT_max = COOLING_WATER_DT_MAX;

                // Cooling uses Kcoefficient and heating uses Kcoefficient2, while both share the
                // water exchanger's flow limits.
                cool_unitInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
                cool_unitInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
                cool_unitInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

                // loadPolyData reads the air temperature from ke's current results, so the
                // coefficients follow the conditions in ke when the calculation starts.
                cool_unitInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
                cool_unitInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
                cool_unitInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling);
            }

            // prepare heating data
            AirToWater.UnitInfo heat_unitInfo = new AirToWater.UnitInfo();
            {
                heat_unitInfo.Capacity = ke.GeneralData.Heating.Capacity;
                heat_unitInfo.Power = ke.GeneralData.Heating.Power;
                heat_unitInfo.Current = ke.GeneralData.Heating.Current;

                heat_unitInfo.Air_temperature = HEATING_AIR;
                heat_unitInfo.WaterOut_temperature = HEATING_WATER_OUT;
                heat_unitInfo.DT = HEATING_WATER_DT;
                heat_unitInfo.DT_min = HEATING_WATER_DT_MIN;
                heat_unitInfo.DT_max = HEATING_WATER_DT_MAX;

                heat_unitInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
                heat_unitInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
                heat_unitInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

                heat_unitInfo.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
                heat_unitInfo.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
                heat_unitInfo.envelopes = loadEnvelopes(eCalcWhere.Heating);
            }

            // prepare heat recovery data
            AirToWater.UnitInfo recov_unitInfo = new AirToWater.UnitInfo();
            // Without a recovery request, recov_unitInfo is passed with default values.
            if (ke.Results.Recovery.ToDo)
            {
                recov_unitInfo.Capacity = ke.GeneralData.Recovery.Capacity;

                recov_unitInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                recov_unitInfo.DT = RECOVERY_WATER_DT;
                recov_unitInfo.DT_min = RECOVERY_WATER_DT_MIN;
                recov_unitInfo.DT_max = RECOVERY_WATER_DT_MAX;

                recov_unitInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recov_unitInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recov_unitInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                recov_unitInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
            }

            // The voltages are the fixed values set in GetUnitData, not values read from the
            // configuration.
            AirToWater aw = new AirToWater(cool_unitInfo, null, heat_unitInfo, recov_unitInfo, nominalVolt, unitVolt, ke.CalculationRule);
            aw.SkipStatusOnErrors = SkipStatusOnErrors;
            aw.Run(ke);

            DCPXon = aw.IsDCPactive;

            // Calculator messages are appended to those already in ke, such as the pump check,
            // rather than replacing them.
            ke.Messages.AddRange(aw.Messages);

            // SEER
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // A plain calculation stops here and skips the part-load step.
            if (CalculationMode == SelectionCalculationMode.Calculate)
                return;

            // partial loads
            Tuple<string, string> cool_key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> heat_key = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            // Part loads run only for a mode where ke already has part-load entries. The first
            // entry is set to the full-load capacity and power before Calculate4AHRI works on the
            // list. The pumps are passed as DeepCopy results rather than as the lists held in ke.
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI
                    (
                    unitCode,
                    unitConfig.GetKey("size"),
                    cool_key.Item1,
                    cool_key.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling
                    );
            }
            // Heating mirrors cooling but uses the heating keys, Kcoefficient2 and the heating
            // pumps.
            if (ke.Results.Heating.PartLoadData.Count > 0)
            {
                ke.Results.Heating.PartLoadData[0].Capacity = ke.GeneralData.Heating.Capacity;
                ke.Results.Heating.PartLoadData[0].Power = ke.GeneralData.Heating.Power;
                part_load.Calculate4AHRI
                    (
                    unitCode,
                    unitConfig.GetKey("size"),
                    heat_key.Item1,
                    heat_key.Item2,
                    ke.Results.Heating.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient2,
                    ke.Results.Heating.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Heating
                    );
            }
        }

        /// <summary>
        /// Loads coefficients for one polynomial type at an air temperature taken from ke's
        /// results. It uses the cooling dry temperature for the cooling and partial-recovery types,
        /// the heating dry temperature for the heating types, and NaN for any other type. The
        /// search keys are always fetched in cooling mode from the engine's current code.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            // air temperature
            double temp;

            Tuple<string, string> keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case zentaVio.Generic.ePolyType.CoolingCapacity:
                case zentaVio.Generic.ePolyType.CoolingAbsorbed:
                    temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case zentaVio.Generic.ePolyType.HeatingCapacity:
                case zentaVio.Generic.ePolyType.HeatingAbsorbed:
                    temp = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;

                case zentaVio.Generic.ePolyType.PartialRecoveryCapacity:
                    temp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                default:
                    temp = double.NaN;
                    break;
            }

            return LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, temp);
        }
        /// <summary>
        /// Leaves the pump lists untouched when plumbing is 00. Otherwise it loads the cooling
        /// pumps for size, plumbing and unitVolt, gives heating its own DeepCopy of them, and adds
        /// a non-clearable PumpMissedMatch message when hasPumps is false. It needs unitVolt, which
        /// GetUnitData sets before calling it.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "00"))
                return;

            ke.Results.Cooling.Pumps = LoadPumpList(
                unitCode,
                unitConfig.GetKey("size"),
                null,
                null,
                unitConfig.GetKey("plumbing"),
                unitVolt
                );

            // copy pump list for heating
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            if (!ke.Results.hasPumps())
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
        }
        /// <summary>
        /// Envelopes depend only on size and version for the requested mode.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), operationMode);
        }

        /// <summary>
        /// The first value of the efficiency diagram, which calcWorkingModes stores as IPLV.
        /// </summary>
        private double GetEfficiencyRatio()
        {
            double[] data = GetEfficiencyData("0", "0");
            return data[0];
        }
        /// <summary>
        /// GetEfficiencyRatio and GetNotes both pass curve and setpoint types "0", so they read the
        /// same diagram for this size.
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
        }
    }
}
