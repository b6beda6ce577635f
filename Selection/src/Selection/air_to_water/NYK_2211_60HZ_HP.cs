using Aldenex.ChillerSelector;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Calc = Aldenex.ChillerSelector.Calculator;
using Generic = zentaVio.Generic;

namespace Selection.air_to_water
{
    using Join = Tuple<DataTable, DataColumn, DataColumn>;
    using CalcPoint = Tuple<double, double, double?>;
    using static zentaVio.Generic;
    using static Aldenex.ChillerSelector.Calculator.UnitInfos;

    internal class NYK_2211_60HZ_HP : _Base
    {

        #region Variables

        /// <summary>
        ///  keep track of the commercial code to avoid recalc twice when searchKey works twice back to back
        /// </summary>
        private string oldComCode = string.Empty;
        private Int32 unitVolt;         // in Volt
        private Int32 nominalVolt;      // in Volt

        private Generic.eSelectionType selType;

        #endregion

        /// <summary>
        /// Initialize variables to load and calculate the unit
        /// </summary>
        /// <param name="unit_code">models</param>
        /// <param name="sel_type">to check if we are doing a standard selection of a checking for a commercial code</param>
        /// <param name="commercial_code">the commercial code is used only with selType=Checking to parse it.</param>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            // build utility class that work with commercialCode
            unitConfig = new ConfigEngine(unit_code);
            // and link utility class to data
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Initialize variables to load and calculate the unit
        /// </summary>
        /// <param name="engine">Configuration engine to reuse (in alternative to the one inside sAWchiller)</param>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Standard;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        void Setup()
        {
            #region Nominal conditions

            part_load = new Aldenex.ChillerSelector.partLoad();

            //Cooling
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 48;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.67;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;

            //heating
            HEATING_AIR_MIN = -20;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 8.33;
            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 65;
            HEATING_WATER_OUT = 48.89;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5.96;

            //recovery
            RECOVERY_WATER_OUT_MIN = 35;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 48.89;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5.96;

            // Type
            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;

            #endregion
        }

        /// <summary>
        /// Calculate the results of a unit
        /// </summary>
        /// <param name="unitDS">a dataset with data needed to calculate the unit in input, and used to return calculated data in output.</param>
        /// <returns>Return true if the method calculted correctly the unit. Return false if it has NOT calculated the unit.</returns>
        public override bool GetUnitData(ref Calc.sAWchiller unitDS, Boolean CalculateToo = true)
        {
            // The last commercial code is cached so that a second call with the same code skips
            // parsing and data loading; when CalculateToo is true the cached ke is copied back
            // into the caller's dataset instead of being rebuilt.
            if (oldComCode == unitDS.CommercialCode) // Don't calcuate twice if the commercial code is the same
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Copy the results data but remember to not clean the pumps
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                    // If ClearData has generated an error, return the generated messages, and avoid to calcilate.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                #region Check if the input dataset contains all the input data needed for the calculation

                // ke is taken over from the caller's dataset before ClearData, so the cached state
                // used by later calls with the same code is this very object.
                ke = unitDS;
                // The cache key is cleared here and stored only after parsing and loading succeed,
                // so a repeated call after a failure does not take the cached branch.
                oldComCode = string.Empty;

                // When the engine is shared through Init(ConfigEngine), the commercial code is
                // owned by the caller and is not overwritten here.
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                // The size must be read before the parse check below; a parsing error stops here
                // with false and leaves ke cleared of nothing.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return false;

                #endregion

                // Previous results are cleared only after the code parses, so a bad code does not
                // wipe the last valid dataset.
                ke.ClearData();

                #region Load values

                // Unit and nominal voltage are equal, so the selection engine applies no voltage
                // correction for this 460 V model.
                unitVolt = 460;
                nominalVolt = 460;

                if (!ke.LoadValues(
                    unitConfig.GetKey("power_supply"),  // "power_supply"
                    unitConfig.GetKey("fan_group"),     // "fan_group"
                    String.Empty,                       // "avm"
                    unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"),   // "recovery"
                    unitConfig.GetKey("heat_recovery"), // "heat_recovery"
                    String.Empty,                       // "mon_vent"
                    BuildDbVersion(                    // "interAcc1"
                                             unitConfig.GetKey("fan_group"),     //fan_group
                                             unitConfig.GetKey("power_supply")   //power_supply
                                           ),
                    unitConfig.GetKey("fan_group"),     // "cond_coil"
                    BuildDbVersion(                    // "interAcc2"
                                             unitConfig.GetKey("heat_recovery"), //heat_recovery
                                             unitConfig.GetKey("power_supply"),  //power_supply
                                             unitConfig.GetKey("application")    //application
                                           ),
                    String.Empty))                      // "part_load"
                {
                    return false;
                }

                oldComCode = unitDS.CommercialCode;

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Inlet water in cooling is outlet plus delta T, for example 6.67 + 5.56 = 12.23
                // °C.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // The heating wet-bulb reference is always one degree below dry bulb, for example
                // 8.33 dry gives 7.33 wet.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                // In heating the water warms up, so inlet is outlet minus delta T, for example
                // 48.89 - 5.96 = 42.93 °C.
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // The drawing name gets the "_SP" suffix only when the technical space is not
                // empty.
                ke.GeneralData.Dimensions.DrawingName = $"MonoVBlock{ (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                // For coil options R and S, weights are zeroed and gas and oil charges set to
                // null, so these values are not reported for those variants.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                #endregion
            }

            if (CalculateToo)
            {
                calcWorkingModes();
            }

            unitDS = ke;
            // Success means only that no error messages were collected; warnings do not make this
            // return false.
            return !unitDS.Messages.HasErrors();
        }

        /// <summary>
        /// Provides the commercial code for the search of interpolation keys, given a unit identifier and a list of control keys
        /// </summary>
        /// <returns>The key for the operating code</returns>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, String commercialCode)
        {
            // Before Init has run there is no unit or engine, so empty keys are returned instead
            // of throwing.
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(String.Empty, String.Empty);

            #region Prepare configurator (if not already done) for the validation

            if(!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(String.Empty, String.Empty);
            }

            #endregion

            // Both operating modes use the same "model" key; the mode argument is not used and the
            // second key is always empty.
            string hp_fanSpeed = unitConfig.GetKey("model");
            string ap_fanSpeed = string.Empty;

            return Tuple.Create(hp_fanSpeed, ap_fanSpeed);
        }

        /// <summary>
        /// Return the envelopes to validate a selection
        /// </summary>
        /// <returns>the list will be empty if there are no envelopes</returns>
        public override List<Calc.Envelope> GetEnvelopes(String commercialCode, eCalcWhere mode, params Double[] parameters)
        {
            // uniform data
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;

            // check that the passed commercial code is the same
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);

            // If a linked engine holds a different commercial code, the envelopes of this unit are
            // not used and the base class answers instead.
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns the available compatible models for the current selection
        /// </summary>
        /// <param name="searchedKeys">List of seach keys. containing 'air_heatpump', return all compatible sizes</param>
        /// <param name="referenceDS">Input parameters. Using RealCapacity to check if the unit is big enought</param>
        /// <returns>List of notsorted compatible code models</returns>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, Calc.sAWchiller referenceDS)
        {
            List<Tuple<string, string>> retList = new List<Tuple<string, string>>();

            DataTable d;
            // A (0, 0) range is passed when no capacity is asked for that mode.
            Tuple<Int32, Int32> cond = new Tuple<Int32, Int32>(0, 0);
            Tuple<Int32, Int32> evap = new Tuple<Int32, Int32>(0, 0);

            #region Controls

            if (!searchedKeys.Contains("air_heatpump"))
                return retList;

            #endregion

            #region Calculating search range

            // The range is the asked capacity plus and minus the tolerance percent, truncated to
            // integers; for example 100 kW with 10 % gives 90 to 110.
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                cond = new Tuple<Int32, Int32>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                    );

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                evap = new Tuple<Int32, Int32>(
                    referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)
                    );

            #endregion

            // For the NYK the capacity rating is available for all the unit sizes. So the fan details must not be considered a condition.
            d = Generic.FindUnitRange(this.unitCode,null,cond,evap,null);

            if (d == null || d.Rows.Count == 0)
                return retList;

            // The chosen options are reused for every candidate, changing only index 0, which
            // holds the size; the rest of the configuration is kept so only sizes valid with the
            // same options are listed.
            List<String> ns = unitConfig.GetChosenOptions();

            foreach (DataRow r in d.Rows)
            {
                // ns is modified in place, so after the loop it still holds the size of the last
                // row.
                ns[0] = r["Size"].ToString();
                if (unitConfig.CheckConfiguration(ns))
                    retList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + String.Join("", ns.ToArray())));
            }

            return retList;
        }

        public override bool hasFanSpeedControl()
        {
            // Fan group J is the only value treated as fan speed control; the technical document
            // passes the opposite of the same test.
            return unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Return the paragraphs to be shown in the technical document
        /// </summary>
        /// <returns>Return a list of paragraph, with texts to be shown</returns>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(String language = null)
        {
            // Without a calculated dataset there are no results to describe, so null is returned
            // rather than an empty array.
            if (ke == null || unitConfig == null)
                return null;

            return GetTechnicalDocument(
                    language,
                    unitConfig,
                    "model",
                    !unitConfig.IsValue("fan_group", "J"),
                    false, // with_heat_recovery
                    false, // with_silencers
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
                    null,
                    ke.Results.Cooling.Pumps.Count,
                    ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                    ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                    ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                    ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                    mSystem_converter
                );
        }

        /// <summary>
        /// Produce the notes about the working mode set: warning regarding stuff
        /// </summary>
        /// <param name="warningOnly"> true if you want only warnings, false if you want notes</param>
        /// <param name="language"> Empty or null for english</param>
        /// <returns>A list of baseElements</returns>
        public override List<PageDocument.Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            var ret = new List<PageDocument.Document.baseElement>();

            if (ke == null)
                return ret;

            if (warningOnly)
            {
                // The recovery note is given only when the D recovery option was chosen but no
                // recovery calculation was run.
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    ret.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }
            }
            else
            {

                //---------------- Part Load table ------------------

                Double[] tableValues = GetEfficiencyData(curve_type: "0", sp_type: "0");

                // The part-load table is built only when all four step values (indexes 1 to 4) are
                // non-zero; index 0 holds the single efficiency ratio used for IPLV and is not
                // shown here, so a diagram missing any step produces no table at all.
                if (tableValues[1] != 0 && tableValues[2] != 0 && tableValues[3] != 0 && tableValues[4] != 0)
                {
                    FloatingDot floet = new FloatingDot();
                    floet.SetConversions(mSystem_converter);
                    floet.SetLocalization(language);
                    floet.ParseCertifications(ke.Certifications);

                    TableRow row;

                    // *************************************************
                    /* "Part Load" table structure
                     * 
                     * unit  | step | air | weight  | eer
                     * size  |   %  | C°  |    %    |  
                     * 
                     */
                    // *************************************************

                    Table part_load = new Table(GetLocalizedString(ResourceManagers.Selection, "PartLoad_Title", language));
                    part_load.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                    part_load.BorderedRows = true;
                    part_load.ShowHeaderText = true;

                    #region Table structure

                    // Adding the first column
                    part_load.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));

                    // Adding the second column
                    part_load.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));

                    // Adding the third column
                    part_load.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));

                    // Adding the fourth column
                    part_load.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

                    // Set the text of the first column
                    part_load.Columns[0].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    part_load.Columns[0].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);

                    // Set the text of the second column
                    floet.Convert(1, FloatingDot.Units.AirTemperature);
                    part_load.Columns[1].HeaderText = GetLocalizedString(ResourceManagers.Selection, "tempAir", language);
                    part_load.Columns[1].HeaderUnit = floet.Symbol;

                    // Set the text of the third column
                    part_load.Columns[2].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    part_load.Columns[2].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);

                    // Set the text of the fourth column
                    floet.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    part_load.Columns[3].HeaderText = GetLocalizedString(ResourceManagers.Selection, "EER", language);
                    part_load.Columns[3].HeaderUnit = floet.Symbol;

                    #endregion

                    #region Values on rows

                    // The rows use fixed load steps, air temperatures and weights 1, 42, 45, 12;
                    // the weights of the last three rows sum to 99 with the first, and the air
                    // values are converted to the user's unit system before display.
                    row = part_load.NewRow();                                                   // Esimating a full load condition at AHRI test conditions
                    row[0].Cell.Add("100");                                                     // step
                    floet.Convert(35.00, FloatingDot.Units.AirTemperature);                     // air
                    row[1].Cell.Add(floet.ToString());                                          // value
                    row[2].Cell.Add("1");                                                       // weight
                    floet.Convert(tableValues[1], FloatingDot.Units.CoolingCOP_chiller);        // eer
                    row[3].Cell.Add(floet.ToString());                                          // value
                    part_load.Rows.Add(row);                                                    // added the line to the table

                    row = part_load.NewRow();                                                   // seasonal %
                    row[0].Cell.Add("75");                                                      // step
                    floet.Convert(26.65, FloatingDot.Units.AirTemperature);                     // air
                    row[1].Cell.Add(floet.ToString());                                          // value
                    row[2].Cell.Add("42");                                                      // weight
                    floet.Convert(tableValues[2], FloatingDot.Units.CoolingCOP_chiller);        // eer
                    row[3].Cell.Add(floet.ToString());                                          // value
                    part_load.Rows.Add(row);                                                    // added the line to the table

                    row = part_load.NewRow();                                                   // seasonal %
                    row[0].Cell.Add("50");                                                      // step
                    floet.Convert(18.35, FloatingDot.Units.AirTemperature);                     // air
                    row[1].Cell.Add(floet.ToString());                                          // value
                    row[2].Cell.Add("45");                                                      // weight
                    floet.Convert(tableValues[3], FloatingDot.Units.CoolingCOP_chiller);        // eer
                    row[3].Cell.Add(floet.ToString());                                          // value
                    part_load.Rows.Add(row);                                                    // added the line to the table

                    row = part_load.NewRow();                                                   // seasonal %
                    row[0].Cell.Add("25");                                                      // step
                    floet.Convert(12.80, FloatingDot.Units.AirTemperature);                     // air
                    row[1].Cell.Add(floet.ToString());                                          // value
                    row[2].Cell.Add("12");                                                      // weight
                    floet.Convert(tableValues[4], FloatingDot.Units.CoolingCOP_chiller);        // eer
                    row[3].Cell.Add(floet.ToString());                                          // value
                    part_load.Rows.Add(row);                                                    // added the line to the table

                    #endregion

                    ret.Add(part_load);

                }

            }

            return ret;
        }

        #region Private functions

        /// <summary>
        /// Calculates the working modes.
        /// </summary>
        private void calcWorkingModes()
        {
            // Cooling and heating data are always filled; recovery data stay empty unless recovery
            // is requested, and defrost is never passed.
            Aldenex.ChillerSelector.AirToWater.UnitInfo activeInfo_cooling = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater activeSelection;
            Aldenex.ChillerSelector.AirToWater.UnitInfo activeInfo_heating = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Aldenex.ChillerSelector.AirToWater.UnitInfo activeInfo_recover = new Aldenex.ChillerSelector.AirToWater.UnitInfo();

            #region Cool
            activeInfo_cooling.Capacity = ke.GeneralData.Cooling.Capacity;
            activeInfo_cooling.Power = ke.GeneralData.Cooling.Power;
            activeInfo_cooling.Current = ke.GeneralData.Cooling.Current;

            activeInfo_cooling.Air_temperature = COOLING_AIR;
            activeInfo_cooling.WaterOut_temperature = COOLING_WATER_OUT;
            activeInfo_cooling.DT = COOLING_WATER_DT;
            activeInfo_cooling.DT_min = COOLING_WATER_DT_MIN;
            activeInfo_cooling.DT_max = COOLING_WATER_DT_MAX;

            activeInfo_cooling.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            activeInfo_cooling.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            activeInfo_cooling.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            activeInfo_cooling.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            activeInfo_cooling.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);

            activeInfo_cooling.envelopes = loadEnvelopes(eCalcWhere.Cooling);
            #endregion

            #region Heat
            activeInfo_heating.Capacity = ke.GeneralData.Heating.Capacity;
            activeInfo_heating.Power = ke.GeneralData.Heating.Power;
            activeInfo_heating.Current = ke.GeneralData.Heating.Current;

            activeInfo_heating.Air_temperature = HEATING_AIR;
            activeInfo_heating.WaterOut_temperature = HEATING_WATER_OUT;
            activeInfo_heating.DT = HEATING_WATER_DT;
            activeInfo_heating.DT_min = HEATING_WATER_DT_MIN;
            activeInfo_heating.DT_max = HEATING_WATER_DT_MAX;

            activeInfo_heating.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            activeInfo_heating.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            activeInfo_heating.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            activeInfo_heating.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            activeInfo_heating.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);

            activeInfo_heating.envelopes = loadEnvelopes(eCalcWhere.Heating);
            #endregion

            #region Recovery
            // Recovery capacity curves use the cooling air temperature, since loadPolyData groups
            // PartialRecoveryCapacity with the cooling types.
            if (ke.Results.Recovery.ToDo)
            {
                activeInfo_recover.Capacity = ke.GeneralData.Recovery.Capacity;

                activeInfo_recover.WaterOut_temperature = RECOVERY_WATER_OUT;
                activeInfo_recover.DT = RECOVERY_WATER_DT;
                activeInfo_recover.DT_min = RECOVERY_WATER_DT_MIN;
                activeInfo_recover.DT_max = RECOVERY_WATER_DT_MAX;

                activeInfo_recover.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                activeInfo_recover.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                activeInfo_recover.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;

                activeInfo_recover.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);
            }
            #endregion

            activeSelection = new Aldenex.ChillerSelector.AirToWater(
                activeInfo_cooling,
                null,
                activeInfo_heating,
                activeInfo_recover,
                nominalVolt,
                unitVolt,
                ke.CalculationRule);

            // The error-skip setting must be copied before Run, because Run produces the messages
            // it governs.
            activeSelection.SkipStatusOnErrors = SkipStatusOnErrors;
            activeSelection.Run(ke);
            DCPXon = activeSelection.IsDCPactive;
            ke.Messages.AddRange(activeSelection.Messages);

            // IPLV is set before the Basic-mode exit, so it is filled even when part-load
            // coefficients are not calculated.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            if (CalculationMode == Calculator.SelectionCalculationMode.Basic) return; // does not calculate the coefficients

            Tuple<string, string> search_keys_cool = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> search_keys_heat = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load point is reset to the nominal catalogue capacity and power
                // before the part-load calculation uses it.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;

                part_load.Calculate4AHRI(
                    this.unitCode,
                    unitConfig.GetKey("size"),
                    search_keys_cool.Item1,
                    search_keys_cool.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient,
                    ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling
                );
            }

            if (ke.Results.Heating.PartLoadData.Count > 0)
            {
                ke.Results.Heating.PartLoadData[0].Capacity = ke.GeneralData.Heating.Capacity;
                ke.Results.Heating.PartLoadData[0].Power = ke.GeneralData.Heating.Power;

                part_load.Calculate4AHRI(
                    this.unitCode,
                    unitConfig.GetKey("size"),
                    search_keys_heat.Item1,
                    search_keys_heat.Item2,
                    ke.Results.Heating.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient2,
                    ke.Results.Heating.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Heating
                );
            }
        }

        /// <summary>
        /// Load the curvers used for calculations
        /// </summary>
        /// <returns>An array of double with the coefficients. If nothing... is empty</returns>
        double[] loadPolyData(Generic.ePolyType unitType)
        {
            double airTemperature;

            // The keys are always searched in cooling mode; this gives the same result as heating
            // because PolynomialSearchKeys ignores the mode.
            Tuple<string, string> search_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {

                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                case ePolyType.PartialRecoveryCapacity:
                    airTemperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    airTemperature = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                // Any other curve type gets NaN as the air temperature passed to the polynomial
                // load.
                default:
                    airTemperature = double.NaN;
                    break;
            }

            return LoadPolynomial(
                this.unitCode,
                unitConfig.GetKey("size"),
                search_keys.Item1,
                search_keys.Item2,
                unitType,
                0,
                airTemperature
            );
        }

        /// <summary>
        /// Load the curvers used for envelopes
        /// </summary>
        /// <returns>The list of envelopes for the operation mode</returns>
        List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return LoadEnvelopes(
                this.unitCode,
                unitConfig.GetKey("size"),
                null,
                operationMode,
                Generic.eCalcWhere.None // Don't need mode
            );
        }

        Double GetEfficiencyRatio()
        {
            Double[] tableValues = GetEfficiencyData(curve_type: "0", sp_type: "0");
            // Index 0 of the efficiency diagram is the overall ratio; indexes 1 to 4 are the
            // per-step values used in the notes table.
            return tableValues[0];
        }

        /// <summary>
        /// Load the curvers used for calculations
        /// </summary>
        /// <returns>An array of double with the coefficients. If nothing... is empty</returns>
        Double[] GetEfficiencyData(String curve_type, String sp_type)
        {
            return Generic.LoadGenericDiagram(
                this.unitCode,
                unitConfig.GetKey("size"),
                String.Empty, curve_type, sp_type);
        }

        #endregion
    }
}
