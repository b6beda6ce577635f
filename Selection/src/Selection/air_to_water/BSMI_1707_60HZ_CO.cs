/*
 * Configures and calculates one cooling-only, air-condensed chiller unit type, using a
 * configuration engine that turns a commercial code into keys such as size, version, power_supply,
 * fan_group, plumbing and heat_recovery. Init stores the engine and sets fixed temperature limits.
 * GetUnitData loads database values into the cached structure ke when the commercial code changes,
 * then can run calcWorkingModes, which feeds polynomials, envelopes and exchanger data into an
 * AirToWater run and a part-load evaluation. The fields oldComCode, unitVolt, nominalVolt and
 * standardGasType are set during loading and reused on later calls for the same code, and the
 * document and note builders read ke afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using static PageDocument.Document;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

// *****************************************************
//
//  Class per Unità CO Aldenex chiller aria/acqua
//
// -----------------------------------------------------

namespace Selection.air_to_water
{
    class BSMI_1707_60HZ_CO : _Base
    {
        #region ATTRIBUTES

        /// <summary>
        /// Set in GetUnitData from the power_supply key: 440 when that key is "4" or "7", otherwise
        /// 380. It drives the pump lookup and is passed to AirToWater.
        /// </summary>
        private int unitVolt;
        /// <summary>
        /// Always set to the same value as unitVolt; AirToWater receives both values.
        /// </summary>
        private int nominalVolt;

        /// <summary>
        /// When it is Checking, UpdateCoolTBS narrows the air-temperature limits to the cooling
        /// envelopes instead of the Setup limits.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Gas type as loaded from the database. It is kept apart because the XP10 branch in
        /// GetUnitData overwrites the gas type in ke, and this value restores it when the option is
        /// off.
        /// </summary>
        private CoolingCircuitType.GasTypes standardGasType;
        /// <summary>
        /// Commercial code whose data currently sit in ke. It is empty while nothing has loaded
        /// successfully, which forces a full reload on the next GetUnitData call.
        /// </summary>
        private string oldComCode = string.Empty;
        #endregion

        #region INIT ATTRIBUTES
        /// <summary>Init. the unit setting its generics</summary>
        /// <param name="unit_code">model type (3 alpha code)</param>
        /// <param name="sel_type">selection type (0=Selezione, 1=Check)</param>
        /// <param name="commercial_code">eventually setup the unit with a commercial code (optionals)</param>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code;
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // BindToMatches is true only for Checking. The engine-based Init derives selType back
            // from this same flag, so both entry points agree.
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // Not linked means this class owns the engine, so each public method writes the
            // commercial code it receives into the engine. A linked engine keeps the caller's
            // code.
            isEngineLinked = false;

            // Setup must run after unitConfig is assigned, because it also resets part_load and
            // the limits for this unit type.
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode;
            selType = (engine.BindToMatches) ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            // Linked: the methods below never set CommercialCode on this shared engine.
            isEngineLinked = true;

            Setup();
        }

        private void Setup()
        {
            // Setup is called from both Init overloads. Besides the limits below, it gives every
            // Init a fresh part-load calculator.
            part_load = new Aldenex.ChillerSelector.partLoad();

            //Cooling 
            COOLING_AIR_MIN = -10;
            // These limits and defaults feed UpdateCoolTBS and calcWorkingModes. The reference
            // inlet water becomes COOLING_WATER_OUT + COOLING_WATER_DT, so 7 + 5 = 12.
            COOLING_AIR_MAX = 50;
            COOLING_AIR = 35;

            //Cooling Water
            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 15;
            COOLING_WATER_OUT = 7;

            //Cooling Water DT
            COOLING_WATER_DT_MIN = 3.5;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            //Heat recovery Water
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;

            //Heat recovery Water DT
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.CoolingOnly;
            UnitInfo.DisableEN14511 = true;
        }

        #endregion

        #region UNIT DATA
        /// <summary>Set the sAWchiller reference structure to get the calculated data after Calculate function</summary>
        /// <param name="unitDS" type="sAWchiller" default="null">reference for results</param>
        /// <param name="CalculateToo" type="bool" default="true">Bypass the Calculate() function</param>
        /// <returns type="bool">True if no errors detected</returns>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load, so the database is not touched again. ke is
            // refreshed from the caller's structure only when a calculation is asked for, and
            // leftover messages in ke are passed back to the caller with false.
            if (oldComCode == unitDS.CommercialCode) // Same as before
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Called only before recalculating. Without it, results from the previous run
                    // would stay in ke.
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
                // A new commercial code takes the caller's structure as the cache; the code is
                // recorded only once loading succeeds, so a failed load is retried on the next call.
                ke = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked) unitConfig.CommercialCode = ke.CommercialCode;

                // Size is read first. A parse error in the commercial code returns false here,
                // with ke already pointing at the caller's structure and oldComCode still empty.
                ke.UnitSize = unitConfig.GetKey("size");
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return false;

                ke.ClearData();
                var powerSupply = unitConfig.GetKey("power_supply");
                // Any other value, including an empty key, falls to 380.
                if (powerSupply == "4" || powerSupply == "7")
                {
                    unitVolt = 440;
                    nominalVolt = 440;
                }
                else
                {
                    unitVolt = 380;
                    nominalVolt = 380;
                }

                // LoadValues receives ten lookup keys. Most combine version with power_supply,
                // fan_group or plumbing. When heat_recovery is "°", the recovery key is empty. A
                // failure returns false before oldComCode is recorded.
                if (!ke.LoadValues(Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   (unitConfig.IsValue("heat_recovery", "°")) ? "" : Generic.BuildDbVersion(unitConfig.GetKey("heat_recovery"), unitConfig.GetKey("version")),
                                   unitConfig.GetKey("heat_recovery"),
                                   unitConfig.GetKey("version"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("power_supply")),
                                   unitConfig.GetKey("version"),
                                   Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("plumbing")),
                                   unitConfig.GetKey("version"))
                    ) return false;
                oldComCode = ke.CommercialCode;

                // The reference conditions come from the Setup defaults: air 35, water in 12,
                // water out 7.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                // Captured before the XP10 check below so that the database value is never lost.
                standardGasType = ke.GeneralData.CoolingCircuit.GasType;

                // For example, with more than 10 air exchangers and a non-empty technical space,
                // the name becomes "VBlock_QEi_SP.jpg". With 8 exchangers and an empty space, it
                // becomes "VBlock_QEe.jpg".
                ke.GeneralData.Dimensions.DrawingName = "VBlock_QE" + ((ke.GeneralData.Cooling.AirExchanger.Number > 10) ? "i" : "e")
                                                            + ((ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP")
                                                            + ".jpg";

                // Runs after the voltage is set, because the pump lookup uses unitVolt. It also
                // adds pump currents to FLA and LRA loaded just above.
                loadPlumbingData();

                // For coil values I, R, S or V, the weights are zeroed and the charges cleared. A
                // zero empty weight also skips the working-weight calculation further down.
                if (unitConfig.IsValue("coil", "I") || unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }

                //see M002X 92/T
                if (unitConfig.IsValue("fan_group", "J"))
                {
                    // Only the weights are zeroed here; the gas and oil charges are kept.
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
            }

            // Runs on every call, cached or not, so switching XP10 between calls with the same
            // code changes the gas without a reload.
            if (hasOptionalXP10)
                ke.GeneralData.CoolingCircuit.GasType = CoolingCircuitType.GasTypes.R513A;
            else
                ke.GeneralData.CoolingCircuit.GasType = standardGasType;

            if (CalculateToo)
            {
                // Applies to heat_recovery D with water outlet below 4. A recovery inlet below 35
                // is an error, otherwise only a note is added. For example, outlet 3 with inlet 30
                // returns false, while inlet 40 adds the note and continues.
                if (unitConfig.IsValue("heat_recovery", "D") && ke.Results.Cooling.WaterExchanger.OutletTemperature < 4)
                {
                    if (ke.Results.Recovery.WaterExchanger.InletTemperature < 35)
                    {
                        unitDS.Messages.Add(new Generic.CalculationMessage() { where = Generic.eCalcWhere.Recovery, message = Generic.eCalcMessages.TooLowInletTemp_Recovery });
                        return false;
                    }
                    ke.Results.Recovery.Messages.Add(new Tuple<Generic.ResourceManagers, string>(Generic.ResourceManagers.Selection, "note_checkRecoveryInletTemp"));
                }

                // Runs after the gas type is fixed, because AirToWater also receives the XP10
                // flag.
                calcWorkingModes();
            }

            // Working weight is empty weight plus water content, for example 1500 + 40 = 1540.
            // With recovery it adds the recovery content, giving 1550 for a content of 10. A
            // recovery content of 0 sets it to 0. The calculation is skipped when either input is
            // 0.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = (int)(ke.GeneralData.Weight_empty + ke.GeneralData.WaterExchanger.Content);
                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                        ke.GeneralData.Weight_working = 0;
                    else
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                }
            }

            // The caller's variable gets ke. The result is true unless ke's messages hold errors,
            // so notes alone do not fail the call.
            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>Search keys for polynomial misuration</summary>
        /// <param name="mode" type="OperatingMode"></param>
        /// <param name="commercialCode" type="string" default="string.Empty">local commercial code, bypass the unitCode.CommercialCode</param>
        /// <returns type="Tuple<string,string>">model type and version</returns>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            // Returns an empty pair when Init has not run.
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);
            if (!isEngineLinked)
            {
                // Writing the code here changes the state of an unlinked engine. loadPolyData and
                // calcWorkingModes pass the engine's own code back, so that state is unchanged for
                // them.
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) return Tuple.Create(string.Empty, string.Empty);
            }

            var model_db = unitConfig.GetKey("model");
            var version_db = unitConfig.GetKey("version");
            // Only cooling with fan_group J uses the combined version and fan_group key. Heating
            // and recovery modes always use the plain version.
            if (mode == partLoad.OperatingMode.Cooling)
                if (unitConfig.IsValue("fan_group", "J")) version_db = Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group"));

            return Tuple.Create(model_db, version_db);
        }

        /// <summary>Update qualified controls (options) to consider unit information related to its commercial code</summary>
        /// <param name="commercial_code" type="string" default="string.Empty"></param>
        /// <param name="ctrls" type="List<control_item>">optional related to the list</param>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercial_code;
            // Only the first control is used; UpdateCoolTBS treats it as the cooling
            // air-temperature box.
            UpdateCoolTBS(ctrls[0]);
        }

        /// <summary>Returns Envelopes List</summary>
        /// <param name="commercialCode" type="string">unit commercial code</param>
        /// <param name="mode" type="Generic.eCalcWhere">choose the operating mode</param>
        /// <returns type="List<Aldenex.ChillerSelector.Calculator.Envelope>"></returns>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) unitConfig.CommercialCode = commercialCode;
            // When the engine is linked and holds a different code, the base implementation is
            // used instead of this unit's envelopes.
            if (unitConfig.CommercialCode == commercialCode) return loadEnvelopes(mode);
            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>Returns a list of units</summary>
        /// <param name="searchedKeys" type="List<string>">Keys to modify the unit code (version, size, ...)</param>
        /// <param name="referenceDS" type="sAWchiller">Structure allows to get the unit reference for executing the research</param>
        /// <returns type="List<Tuple<string, string>>">CommercialCode and UnitDescription</returns>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            var resultList = new List<Tuple<string, string>>();
            DataTable resultSet;
            List<string> keys = new List<string>();
            Tuple<int, int> cap = new Tuple<int, int>(0, 0);

            // Without the air_chiller key, or without either version key below, an empty list is
            // returned.
            if (!searchedKeys.Contains("air_chiller"))
                return resultList; //Only cooling in AW type

            if (searchedKeys.Contains("version-highefficiency")) keys.Add("A");
            if (searchedKeys.Contains("version-lownoise-highefficiency")) keys.Add("E");
            if (keys.Count == 0) return resultList;

            // Each version letter is turned into its database form before the range search.
            for (int i = 0; i < keys.Count; i++) keys[i] = Generic.BuildDbVersion(keys[i]);

            // The asked capacity is bounded by its tolerance percentage on both sides. With no
            // asked capacity the range stays (0,0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                cap = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100))
                    );

            resultSet = Generic.FindUnitRange(unitCode, keys.ToArray(), cap);
            if (resultSet == null || resultSet.Rows.Count == 0) return resultList;
            //scrolling DB
            var localList = unitConfig.GetChosenOptions();
            foreach (DataRow dr in resultSet.Rows)
            {
                localList[0] = dr["Size"].ToString();
                localList[unitConfig.GetKeyIndex("version")] = dr["Version"].ToString();

                // Each database row is tried with every fan_group option. Only combinations that
                // pass CheckConfiguration are added, described as the unit name followed by the
                // concatenated option values.
                foreach (var opt in unitConfig.GetKeyOptionList("fan_group"))
                {
                    localList[unitConfig.GetKeyIndex("fan_group")] = opt;
                    if (unitConfig.CheckConfiguration(localList))
                        resultList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", localList.ToArray())));
                }
            }

            return resultList;
        }

        /// <summary>
        /// Return unit capability to manage Fan modes
        /// </summary>
        /// <returns type="bool"></returns>
        public override bool hasFanSpeedControl()
        {
            // True only for fan_group J. TechnicalDocument uses the inverse as its fan-key flag.
            return unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Defines unit's data to create documents
        /// </summary>
        /// <returns type="Paragraph[]"></returns>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            // Returns null until GetUnitData has filled ke.
            if (ke == null || unitConfig == null) return null;

            var HasFansKey = !unitConfig.IsValue("fan_group", "J");
            // The inverter flag is always false for this unit type.
            var HasInverter = false;
            return Generic.GetTechnicalDocument(language,
                                    unitConfig,
                                    "model", HasFansKey, HasInverter, hasOptionalXP10,
                                    ke.Results.Cooling.Capacity,
                                    ke.Results.Cooling.AirExchanger.DryTemperature,
                                    ke.Results.Cooling.WaterExchanger.InletTemperature,
                                    ke.Results.Cooling.WaterExchanger.OutletTemperature,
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
        /// Returns a couple of lists including Notes and Warnings
        /// </summary>
        /// <param name="warningOnly">Subdivides Notes from Warnings</param>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> resultList = new List<baseElement>();
            if (ke == null) return resultList;

            if (warningOnly)
            {
                // Applies when recovery is D but not performed, for example after calcWorkingModes
                // turns it off for air below 20.
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                    resultList.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));

                // Applies to heat_recovery T combined with any plumbing other than "00".
                if (unitConfig.IsValue("heat_recovery", "T") && !unitConfig.IsValue("plumbing", "00"))
                    resultList.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_TotalRecoveryAndHydronicKit", language)));
            }
            else
            {
                // Indices 1 to 4 hold the EER per load step, and index 0 is used by
                // GetEfficiencyRatio. The table is built only when all four steps are non-zero.
                var effData = GetEfficiencyData("0", "0");

                if (effData[1] != 0 && effData[2] != 0 && effData[3] != 0 && effData[4] != 0)
                {
                    var conv = new FloatingDot();
                    conv.SetConversions(mSystem_converter);
                    conv.SetLocalization(language);
                    conv.ParseCertifications(ke.Certifications);

                    Table PartLoadT = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    PartLoadT.Margin = new Padding(0, 0, 0, 25);
                    PartLoadT.BorderedRows = true;
                    PartLoadT.ShowHeaderText = true;
                    PartLoadT.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                    PartLoadT.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                    PartLoadT.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                    PartLoadT.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

                    PartLoadT.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    PartLoadT.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    conv.Convert(1, FloatingDot.Units.AirTemperature);
                    PartLoadT.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    PartLoadT.Columns[1].HeaderUnit = conv.Symbol;
                    PartLoadT.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    PartLoadT.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    conv.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    PartLoadT.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    PartLoadT.Columns[3].HeaderUnit = conv.Symbol;

                    // Rows are fixed at load 100/75/50/25 with air 35/26.65/18.35/12.8 and weights
                    // 1/42/45/12, which sum to 100. Only the EER column comes from the data, and
                    // the air values pass through the unit converter.
                    TableRow row = PartLoadT.NewRow();
                    row[0].Cell.Add("100"); //%
                    conv.Convert(35, FloatingDot.Units.AirTemperature); row[1].Cell.Add(conv.ToString()); //°
                    row[2].Cell.Add("1"); //%
                    conv.Convert(effData[1], FloatingDot.Units.CoolingCOP_chiller); row[3].Cell.Add(conv.ToString()); //x.x
                    PartLoadT.Rows.Add(row);

                    row = PartLoadT.NewRow();
                    row[0].Cell.Add("75"); //%
                    conv.Convert(26.65, FloatingDot.Units.AirTemperature); row[1].Cell.Add(conv.ToString()); //°
                    row[2].Cell.Add("42"); //%
                    conv.Convert(effData[2], FloatingDot.Units.CoolingCOP_chiller); row[3].Cell.Add(conv.ToString()); //x.x
                    PartLoadT.Rows.Add(row);

                    row = PartLoadT.NewRow();
                    row[0].Cell.Add("50"); //%
                    conv.Convert(18.35, FloatingDot.Units.AirTemperature); row[1].Cell.Add(conv.ToString()); //°
                    row[2].Cell.Add("45"); //%
                    conv.Convert(effData[3], FloatingDot.Units.CoolingCOP_chiller); row[3].Cell.Add(conv.ToString()); //x.x
                    PartLoadT.Rows.Add(row);

                    row = PartLoadT.NewRow();
                    row[0].Cell.Add("25"); //%
                    conv.Convert(12.8, FloatingDot.Units.AirTemperature); row[1].Cell.Add(conv.ToString()); //°
                    row[2].Cell.Add("12"); //%
                    conv.Convert(effData[4], FloatingDot.Units.CoolingCOP_chiller); row[3].Cell.Add(conv.ToString()); //x.x
                    PartLoadT.Rows.Add(row);

                    resultList.Add(PartLoadT);
                }
            }
            return resultList;
        }

        #endregion

        #region PRIV: CALCS

        /// <summary>
        /// Limits default to the Setup range -10 to 50, with 35 as the reset value.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double minTBS = COOLING_AIR_MIN;
            double maxTBS = COOLING_AIR_MAX;
            double defaultTBS = COOLING_AIR;

            // Rounding to 5 decimals keeps tiny floating-point errors from pushing a boundary
            // value out of range.
            double value = Math.Round(tbox.value, 5);
            // In Checking mode the range becomes the lowest and highest Y over all cooling
            // envelopes.
            if (selType == Generic.eSelectionType.Checking)
            {
                var envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                minTBS = envelopes.Min(envelope => envelope.MinY());
                maxTBS = envelopes.Max(envelope => envelope.MaxY());
            }

            // For example, 55 with the default limits is reset to 35. The limits are then written
            // back to the control in every case.
            if (value < minTBS | value > maxTBS)
            {
                tbox.value = defaultTBS;
            }
            tbox.minimum_value = minTBS;
            tbox.maximum_value = maxTBS;
        }

        /// <summary>
        /// Builds the base cooling input and optional recovery input, runs AirToWater on ke, then
        /// computes part load unless CalculationMode is 0.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo lSinTBase = new AirToWater.UnitInfo();
            AirToWater unitCalcs;
            AirToWater.UnitInfo heatRecovery = new AirToWater.UnitInfo();

            //Sin
            lSinTBase.WaterOut_temperature = COOLING_WATER_OUT;
            lSinTBase.DT = COOLING_WATER_DT;
            lSinTBase.DT_min = COOLING_WATER_DT_MIN;
            lSinTBase.DT_max = COOLING_WATER_DT_MAX;
            lSinTBase.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            lSinTBase.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            lSinTBase.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            lSinTBase.Capacity = ke.GeneralData.Cooling.Capacity;
            lSinTBase.Power = ke.GeneralData.Cooling.Power;
            lSinTBase.Current = ke.GeneralData.Cooling.Current;
            lSinTBase.Air_temperature = COOLING_AIR;
            lSinTBase.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            lSinTBase.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            lSinTBase.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            // When recovery is not requested, heatRecovery stays a fresh empty UnitInfo that is
            // still passed to AirToWater.
            if (ke.Results.Recovery.ToDo)
            {
                if (unitConfig.IsValue("heat_recovery", "D"))
                {
                    heatRecovery.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                    // The partial-recovery polynomial is loaded first. Recovery is then kept only
                    // when the air dry temperature is at least 20, so 18 turns it off and GetNotes
                    // warns.
                    ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
                }
                else
                {    //T
                    heatRecovery.coeff_capacity = loadPolyData(Generic.ePolyType.TotalRecoveryCapacity);
                    heatRecovery.coeff_power = loadPolyData(Generic.ePolyType.TotalRecoveryAbsorbed);
                }

                heatRecovery.Capacity = ke.GeneralData.Recovery.Capacity;
                heatRecovery.Power = ke.GeneralData.Recovery.Power;
                heatRecovery.WaterOut_temperature = RECOVERY_WATER_OUT;
                heatRecovery.DT = RECOVERY_WATER_DT;
                heatRecovery.DT_min = RECOVERY_WATER_DT_MIN;
                heatRecovery.DT_max = RECOVERY_WATER_DT_MAX;
                heatRecovery.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                heatRecovery.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                heatRecovery.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The two null slots are given no input by this unit type. Run writes its results into
            // ke.
            unitCalcs = new AirToWater(lSinTBase, null, null, heatRecovery, nominalVolt, unitVolt, ke.CalculationRule);
            unitCalcs.IsVBlock = true;
            unitCalcs.HasOptionalXP10 = hasOptionalXP10;
            unitCalcs.SkipStatusOnErrors = SkipStatusOnErrors;
            unitCalcs.Run(ke);
            // Stores whether the calculation reported DCP as active, for use outside this class.
            DCPXon = unitCalcs.IsDCPactive;
            ke.Messages.AddRange(unitCalcs.Messages);
            // IPLV comes from index 0 of the same efficiency data that GetNotes tabulates.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // CalculationMode 0 stops after the full-load results, before any part-load work.
            if (CalculationMode == 0) return;
            Tuple<string, string> prKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            part_load.hasOptionalXP10 = hasOptionalXP10;
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load entry takes the full-load capacity and power before the
                // part-load calculation. The pumps are deep-copied, so that calculation cannot
                // change ke's pump list.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), prKeys.Item1, prKeys.Item2,
                                         ke.Results.Cooling.PartLoadData,
                                         ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(),
                                         partLoad.OperatingMode.Cooling);
            }
        }

        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double temperature;
            Tuple<string, string> keys;
            switch (unitType)
            {
                // Cooling polynomials are evaluated at the air dry temperature with cooling keys,
                // which include the fan_group variant for J.
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    temperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    // Partial recovery uses the air temperature but heating-mode keys, which
                    // always carry the plain version.
                    temperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    keys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
                    break;
                case Generic.ePolyType.TotalRecoveryCapacity:
                case Generic.ePolyType.TotalRecoveryAbsorbed:
                    // Total recovery is evaluated at the recovery water outlet temperature.
                    temperature = ke.Results.Recovery.WaterExchanger.OutletTemperature;
                    keys = PolynomialSearchKeys(partLoad.OperatingMode.Air_Recovery, unitConfig.CommercialCode);
                    break;
                default:
                    // Any other type gives NaN and empty keys.
                    temperature = double.NaN;
                    keys = new Tuple<string, string>(string.Empty, string.Empty);
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2, unitType, 0, temperature, 0);
        }

        /// <summary>Initializes Pumps' lists</summary>
        private void loadPlumbingData()
        {
            // Plumbing "00" loads no pumps and adds no pump current.
            if (unitConfig.IsValue("plumbing", "00")) return;

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, null, unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            foreach (var pump in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum current is added only to FLA and LRA values that are already
                // positive, so a zero stays zero. For example, FLA 120 with two 4.5 pumps becomes
                // 129.
                if (ke.GeneralData.Electrics.FLA > 0) ke.GeneralData.Electrics.FLA += pump.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0) ke.GeneralData.Electrics.LRA += pump.MaximumInputCurrent;
            }
            // This message is marked not clearable, so the mismatch stays on ke across
            // recalculations.
            if (!ke.Results.hasPumps()) ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Envelopes are keyed by size and version only, so fan_group does not change them.
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), operationMode);
        }

        private double GetEfficiencyRatio()
        {
            // Takes only index 0 of the efficiency data, which calcWorkingModes stores as IPLV.
            return GetEfficiencyData("0", "0")[0];
        }

        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            // Efficiency data are keyed by version combined with fan_group, unlike the envelopes.
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("version"), unitConfig.GetKey("fan_group")), curve_type, sp_type);
        }
        #endregion
    }
}
