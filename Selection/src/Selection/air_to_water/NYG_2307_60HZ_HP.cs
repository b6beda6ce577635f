/*
 * Sets up and runs the selection of one reversible air-to-water heat pump range, which covers
 * cooling, heating and optional heat recovery. Init stores or builds a ConfigEngine and calls
 * Setup, which fills the default temperatures and their limits. GetUnitData then parses the
 * commercial code, loads database values, pumps and drawing name into ke, and runs
 * calcWorkingModes, which feeds polynomials and envelopes into an AirToWater model. ke and the
 * cached commercial code persist between calls, so later calls with the same code reuse the loaded
 * data and only recalculate. The option, envelope, document and note methods all read the same
 * engine and ke, so they give results for the last loaded code.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using Aldenex.Configurator;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static zentaVio.Generic;
using FloatingDot = zentaVio.FloatingDot;

namespace Selection.air_to_water
{
    class NYG_2307_60HZ_HP : _Base
    {
        /// <summary>
        /// Commercial code whose data currently sits in ke; GetUnitData skips the database load
        /// while the incoming code matches it, and resets it to empty after a failed load so the
        /// next call retries.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Unit and nominal voltage are both chosen from the power_supply key in GetUnitData and
        /// always set to the same value; unitVolt also selects the pump list.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        /// <summary>
        /// Checking mode narrows the option limits to the unit's envelopes in the Update* methods;
        /// selection mode keeps the fixed range limits from Setup.
        /// </summary>
        eSelectionType selType;
        /// <summary>
        /// Extra pumps counted in the technical document on top of the cooling pump list; set only
        /// by loadPlumbingData.
        /// </summary>
        int standby_pumps;

        /// <summary>
        /// Builds a private engine from the unit code, so isEngineLinked is false and later calls
        /// push each commercial code into the engine themselves. BindToMatches is switched on only
        /// for checking.
        /// </summary>
        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code;
            selType = sel_type;

            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// Adopts an engine owned by the caller; isEngineLinked = true stops this class from
        /// overwriting its CommercialCode. The selection type is read back from BindToMatches, the
        /// reverse of the mapping in the other Init.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode;
            selType = engine.BindToMatches ? eSelectionType.Checking : eSelectionType.Selection;

            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Called by both Init overloads; it must run before GetUnitData or the Update* methods,
        /// which read these defaults and limits.
        /// </summary>
        private void Setup()
        {
            // Fresh part-load calculator per Init; calcWorkingModes uses it for the AHRI part-load
            // rows.
            part_load = new Aldenex.ChillerSelector.partLoad();

            // Cooling limits: air temperature, leaving water temperature and water temperature
            // difference, each as min, max and default. The default is also the value an
            // out-of-range option is reset to.
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 51.667;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -10;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.67;
            COOLING_WATER_DT_MIN = 3.0;
            COOLING_WATER_DT_MAX = 10.0;
            COOLING_WATER_DT = 5.56;

            // Heating limits follow the same min, max and default pattern; here the air range runs
            // below zero down to -20.
            HEATING_AIR_MIN = -20;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 25;
            HEATING_WATER_OUT_MAX = 60;
            HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3.0;
            HEATING_WATER_DT_MAX = 10.0;
            HEATING_WATER_DT = 5.0;

            // Recovery water limits only feed rcvInfo in calcWorkingModes; no option control
            // checks them.
            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 65;
            RECOVERY_WATER_OUT = 45.0;
            RECOVERY_WATER_DT_MIN = 3.0;
            RECOVERY_WATER_DT_MAX = 15.0;
            RECOVERY_WATER_DT = 5.0;

            UnitInfo.Family = Families.AirCondensed;
            UnitInfo.Type = Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;
        }

        #region [    Standard Methods    ]

        /// <summary>
        /// Returns false on a parse, load or calculation error and true when ke has no errors. On
        /// success unitDS is replaced by ke, so the caller and this class share the same data
        /// afterwards.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last load: skip parsing and database reads. With CalculateToo the
            // caller's data is copied into ke (pumps kept) and any messages already in ke stop the
            // run before calculating.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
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
                // New code: ke takes the caller's data set, and the cache key is updated before
                // loading so that each failure branch below must clear it again.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                // A parsing error leaves the engine unusable, so the cache key is cleared and the
                // method fails before any data is touched.
                ke.UnitSize = unitConfig.GetKey("size");

                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }

                ke.ClearData();
                
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;

                // Example: power_supply "8" gives 575 for both voltages; any key other than "6",
                // "8" or "9" falls back to 460. This must come before loadPlumbingData, which
                // picks pumps by unitVolt.
                switch(unitConfig.GetKey("power_supply"))
                {
                    case "6":
                        unitVolt = 230;
                        nominalVolt = 230;
                        break;
                    case "8":
                        unitVolt = 575;
                        nominalVolt = 575;
                        break;
                    case "9":
                        unitVolt = 208;
                        nominalVolt = 208;
                        break;
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }

                // Each argument is a database version built from a different combination of
                // configuration keys. When heat_recovery is "°" the fourth version is empty rather
                // than built from that key. A false return means a lookup failed and the cache key
                // is cleared.
                if (!ke.LoadValues(BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("fan_group"), unitConfig.GetKey("power_supply") }),
                                   BuildDbVersion(new[] { unitConfig.GetKey("fan_group"), unitConfig.GetKey("power_supply") }),
                                   BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("plumbing") }),
                                   unitConfig.IsValue("heat_recovery", "°") ? "" : BuildDbVersion(new[] { unitConfig.GetKey("heat_recovery") }),
                                   unitConfig.GetKey("heat_recovery"),
                                   string.Empty,
                                   BuildDbVersion(new[] { unitConfig.GetKey("model"), unitConfig.GetKey("fan_group"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("plumbing") }),
                                   string.Empty,
                                   BuildDbVersion(new[] { unitConfig.GetKey("fan_group"), unitConfig.GetKey("plumbing") }),
                                   string.Empty))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Reference points are derived from the Setup defaults. Cooling water in = 6.67 +
                // 5.56 = 12.23, heating wet bulb = 7 - 1 = 6, and heating water in = 45 - 5 = 40.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Four air exchangers choose the 2B drawing: "00" when plumbing is 00, otherwise
                // "XX". Any other count chooses QE with "i" when dimension C is a multiple of 1190
                // (2380 gives "i", 2400 gives "e"). Either name gets "_SP" when the technical
                // space is not empty.
                if (ke.GeneralData.Cooling.AirExchanger.Number == 4)
                {
                    ke.GeneralData.Dimensions.DrawingName = $"VBlock_2B{(unitConfig.IsValue("plumbing", "00") ? "00" : "XX")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = $"VBlock_QE{(ke.GeneralData.Dimensions.C % 1190 == 0 ? "i" : "e")}{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                }

                loadPlumbingData();
            }

            // Runs on both the cached and the freshly loaded path, so changing only temperatures
            // or capacities still recalculates.
            if (CalculateToo)
            {
                calcWorkingModes();
            }

            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// The mode argument is ignored: cooling and heating both get type "H" and the model key as
        /// version. An empty pair means there is no engine or the code did not parse.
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

            string unitType = "H";
            string unitVersion = unitConfig.GetKey("model");

            return Tuple.Create(unitType, unitVersion);
        }

        /// <summary>
        /// ctrls must hold at least three items, in the order cooling air, cooling leaving water,
        /// heating air; each is clamped against the current configuration.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateCoolTBS(ctrls[0]);
            UpdateCoolTWout(ctrls[1]);
            UpdateHeatTBS(ctrls[2]);
        }

        /// <summary>
        /// With a linked engine the code is not pushed, so a commercialCode different from the
        /// engine's falls through to the base envelopes instead of this unit's.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
            }

            if (unitConfig.CommercialCode == commercialCode)
            {
                return loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Returns (unit code, unit name plus concatenated options) for every size in the capacity
        /// range whose configuration is valid and whose envelopes hold the requested leaving water
        /// temperatures. The list is empty when air_heatpump is not among the searched keys.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> availableUnits = new List<Tuple<string, string>>();
            if (!searchedKeys.Contains("air_heatpump"))
            {
                return availableUnits;
            }

            // A zero range is passed when no cooling capacity is asked; heatRange below follows
            // the same rule.
            Tuple<int, int> coolRange = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                coolRange = new Tuple<int, int>
                (
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                );
            }

            Tuple<int, int> heatRange = new Tuple<int, int>(0, 0);
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heatRange = new Tuple<int, int>
                (
                    referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)
                );
            }

            DataTable sizesTb = FindUnitRange(unitCode, null, coolRange, heatRange);

            if (sizesTb == null || sizesTb.Rows.Count == 0)
            {
                return availableUnits;
            }

            // The chosen options are reused as a template and only the first entry is swapped per
            // row, which assumes the size is the first key.
            List<string> keys = unitConfig.GetChosenOptions();
            List<Envelope> tmpCooling, tmpHeating;

            foreach (DataRow row in sizesTb.Rows)
            {
                keys[0] = row["Size"].ToString();
                
                if (unitConfig.CheckConfiguration(keys))
                {
                    // The three-argument overload builds envelopes from the candidate keys without
                    // changing the engine's current code.
                    tmpCooling = loadEnvelopes(keys[unitConfig.GetKeyIndex("size")], BuildDbVersion(new[] { keys[unitConfig.GetKeyIndex("application")], keys[unitConfig.GetKeyIndex("model")], keys[unitConfig.GetKeyIndex("fan_group")] }), eCalcWhere.Cooling);
                    tmpHeating = loadEnvelopes(keys[unitConfig.GetKeyIndex("size")], BuildDbVersion(new[] { keys[unitConfig.GetKeyIndex("application")], keys[unitConfig.GetKeyIndex("model")], keys[unitConfig.GetKeyIndex("fan_group")] }), eCalcWhere.Heating);

                    // Cooling envelopes carry leaving water on the X axis and heating envelopes on
                    // the Y axis, matching the axes used by UpdateCoolTWout and UpdateHeatTBS.
                    if(tmpCooling.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) 
                        && tmpHeating.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                    {
                        availableUnits.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", keys.ToArray())));
                    }
                }
            }

            return availableUnits;
        }

        public override bool hasFanSpeedControl()
        {
            return true;
        }

        /// <summary>
        /// Returns null until GetUnitData has filled ke. The pump count adds standby_pumps, so a
        /// plumbing code with a '2' or '4' reports twice the listed pumps. The plumbing label is
        /// null for plumbing 00.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if(ke == null || unitConfig == null)
            {
                return null;
            }

            return GetTechnicalDocument(language, unitConfig, "model", false, false, false,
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
                                        unitConfig.IsValue("plumbing", "00") ? null : "plumbing",
                                        ke.Results.Cooling.Pumps.Count + standby_pumps,
                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber,
                                        ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity,
                                        ke.GeneralData.WaterExchanger.HydroKit.TankNumber,
                                        ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                                        mSystem_converter);
            
        }

        /// <summary>
        /// With warningOnly only the recovery warning can appear; otherwise only the part-load
        /// table can. Both need ke, and an empty list comes back when it is null.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> toReturn = new List<baseElement>();

            if (ke == null)
            {
                return toReturn;
            }

            if (warningOnly)
            {
                // The warning fires when heat recovery "D" is configured but calcWorkingModes
                // turned recovery off because the cooling air temperature was below 20.
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    toReturn.Add(new FormattedText(GetLocalizedString(ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }
            }
            else
            {
                // Indexes 1 to 4 hold the efficiency for the four load steps below; index 0 is the
                // value GetEfficiencyRatio returns. The table is built only when all four are
                // non-zero.
                double[] diagramData = LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), "0", "0");

                if (diagramData[1] != 0 && diagramData[2] != 0 && diagramData[3] != 0 && diagramData[4] != 0)
                {
                    // One converter is reused: each Convert call sets the value and symbol that
                    // the next ToString or Symbol read returns.
                    FloatingDot tmpFD = new FloatingDot();
                    tmpFD.SetConversions(mSystem_converter);
                    tmpFD.SetLocalization(language);
                    tmpFD.ParseCertifications(ke.Certifications);

                    Table tmp_table = new Table(GetLocalizedString(ResourceManagers.Selection, "PartLoad_Title", language));
                    tmp_table.Margin = new Padding(0, 0, 0, 25);
                    tmp_table.BorderedRows = true;
                    tmp_table.ShowHeaderText = true;
                    tmp_table.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                    tmp_table.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                    tmp_table.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                    tmp_table.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

                    tmp_table.Columns[0].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tmp_table.Columns[0].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting a dummy 1 only serves to obtain the unit symbol for the column
                    // header; the EER header below does the same.
                    tmpFD.Convert(1, FloatingDot.Units.AirTemperature);
                    tmp_table.Columns[1].HeaderText = GetLocalizedString(ResourceManagers.Selection, "tempAir", language);
                    tmp_table.Columns[1].HeaderUnit = tmpFD.Symbol;
                    tmp_table.Columns[2].HeaderText = GetLocalizedString(ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tmp_table.Columns[2].HeaderUnit = GetLocalizedString(ResourceManagers.Selection, "MSU_Percentage", language);
                    tmpFD.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    tmp_table.Columns[3].HeaderText = GetLocalizedString(ResourceManagers.Selection, "EER", language);
                    tmp_table.Columns[3].HeaderUnit = tmpFD.Symbol;

                    // Four fixed rows give load percent, air temperature, weight and the converted
                    // efficiency from diagramData in the order 100, 75, 50, 25.
                    TableRow RowCopia;
                    RowCopia = tmp_table.NewRow();
                    RowCopia[0].Cell.Add("100");
                    tmpFD.Convert(35, FloatingDot.Units.AirTemperature);
                    RowCopia[1].Cell.Add(tmpFD.ToString());
                    RowCopia[2].Cell.Add("1");
                    tmpFD.Convert(diagramData[1], FloatingDot.Units.CoolingCOP_chiller);
                    RowCopia[3].Cell.Add(tmpFD.ToString());
                    tmp_table.Rows.Add(RowCopia);

                    RowCopia = tmp_table.NewRow();
                    RowCopia[0].Cell.Add("75");
                    tmpFD.Convert(26.65, FloatingDot.Units.AirTemperature);
                    RowCopia[1].Cell.Add(tmpFD.ToString());
                    RowCopia[2].Cell.Add("42");
                    tmpFD.Convert(diagramData[2], FloatingDot.Units.CoolingCOP_chiller);
                    RowCopia[3].Cell.Add(tmpFD.ToString());
                    tmp_table.Rows.Add(RowCopia);

                    RowCopia = tmp_table.NewRow();
                    RowCopia[0].Cell.Add("50");
                    tmpFD.Convert(18.35, FloatingDot.Units.AirTemperature);
                    RowCopia[1].Cell.Add(tmpFD.ToString());
                    RowCopia[2].Cell.Add("45");
                    tmpFD.Convert(diagramData[3], FloatingDot.Units.CoolingCOP_chiller);
                    RowCopia[3].Cell.Add(tmpFD.ToString());
                    tmp_table.Rows.Add(RowCopia);

                    RowCopia = tmp_table.NewRow();
                    RowCopia[0].Cell.Add("25");
                    tmpFD.Convert(12.8, FloatingDot.Units.AirTemperature);
                    RowCopia[1].Cell.Add(tmpFD.ToString());
                    RowCopia[2].Cell.Add("12");
                    tmpFD.Convert(diagramData[4], FloatingDot.Units.CoolingCOP_chiller);
                    RowCopia[3].Cell.Add(tmpFD.ToString());
                    tmp_table.Rows.Add(RowCopia);

                    toReturn.Add(tmp_table);
                }
            }

            return toReturn;
        }

        #endregion

        /// <summary>
        /// Clamps the cooling air option. The value is rounded to 5 decimals before the check so
        /// float noise on a bound does not trigger a reset. Example with the selection limits: 55
        /// is above 51.667 and becomes 35.
        /// </summary>
        void UpdateCoolTBS( control_item tbox)
        {
            double min_air_temp = COOLING_AIR_MIN;
            double max_air_temp = COOLING_AIR_MAX;
            double reset_value = COOLING_AIR;

            double value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                // In checking mode cooling envelopes have air temperature on the Y axis, and the
                // limits span all envelopes.
                List<Aldenex.ChillerSelector.Calculator.Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                min_air_temp = envelopes.Min((envelope) => { return envelope.MinY(); });
                max_air_temp = envelopes.Max((envelope) => { return envelope.MaxY(); });
            }

            if (value < min_air_temp || value > max_air_temp)
            {
                tbox.value = reset_value;
            }

            tbox.minimum_value = min_air_temp;
            tbox.maximum_value = max_air_temp;
        }

        /// <summary>
        /// Selection mode keeps -10 to 18 with reset 6.67. Checking with application "Z" uses the
        /// envelopes' X span and resets to their maximum. Any other checking case only raises the
        /// minimum to 4.
        /// </summary>
        void UpdateCoolTWout( control_item tbox)
        {
            double min_water_from_curves = COOLING_WATER_OUT_MIN;
            double max_water_from_curves = COOLING_WATER_OUT_MAX;
            double reset_value = COOLING_WATER_OUT;

            double value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                if (unitConfig.IsValue("application", "Z"))
                {
                    List<Envelope> envelopes = loadEnvelopes(eCalcWhere.Cooling);
                    min_water_from_curves = envelopes.Min((envelope) => { return envelope.MinX(); });
                    max_water_from_curves = envelopes.Max((envelope) => { return envelope.MaxX(); });
                    reset_value = max_water_from_curves;
                }
                else
                {
                    min_water_from_curves = 4;
                }
            }

            if (value < min_water_from_curves || value > max_water_from_curves)
            {
                tbox.value = reset_value;
            }

            tbox.minimum_value = min_water_from_curves;
            tbox.maximum_value = max_water_from_curves;
        }

        /// <summary>
        /// Heating envelopes have air temperature on the X axis, the opposite of cooling; an
        /// out-of-range value resets to 7.
        /// </summary>
        void UpdateHeatTBS( control_item tbox)
        {
            double min_air_temp = HEATING_AIR_MIN;
            double max_air_temp = HEATING_AIR_MAX;
            double reset_value = HEATING_AIR;

            double value = Math.Round(tbox.value, 5);

            if (selType == eSelectionType.Checking)
            {
                List<Aldenex.ChillerSelector.Calculator.Envelope> envelopes = loadEnvelopes(eCalcWhere.Heating);
                min_air_temp = envelopes.Min((envelope) => { return envelope.MinX(); });
                max_air_temp = envelopes.Max((envelope) => { return envelope.MaxX(); });
            }

            if (value < min_air_temp || value > max_air_temp)
            {
                tbox.value = reset_value;
            }

            tbox.minimum_value = min_air_temp;
            tbox.maximum_value = max_air_temp;
        }

        /// <summary>
        /// Runs after ke is loaded: it builds cooling, heating and recovery inputs from ke and the
        /// defaults, runs the model on ke, then adds IPLV and, unless in EUROVENT mode, the AHRI
        /// part-load rows.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo coolInfo = new AirToWater.UnitInfo();
            AirToWater chModel;
            AirToWater.UnitInfo heatInfo = new AirToWater.UnitInfo();
            AirToWater.UnitInfo rcvInfo = new AirToWater.UnitInfo();

            coolInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            coolInfo.Power = ke.GeneralData.Cooling.Power;
            coolInfo.Current = ke.GeneralData.Cooling.Current;
            coolInfo.Air_temperature = COOLING_AIR;
            coolInfo.WaterOut_temperature = COOLING_WATER_OUT;
            coolInfo.DT = COOLING_WATER_DT;
            coolInfo.DT_min = COOLING_WATER_DT_MIN;
            coolInfo.DT_max = COOLING_WATER_DT_MAX;
            coolInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            coolInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            coolInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            coolInfo.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            coolInfo.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            coolInfo.envelopes = loadEnvelopes(eCalcWhere.Cooling);

            heatInfo.Capacity = ke.GeneralData.Heating.Capacity;
            heatInfo.Power = ke.GeneralData.Heating.Power;
            heatInfo.Current = ke.GeneralData.Heating.Current;
            heatInfo.Air_temperature = HEATING_AIR;
            heatInfo.WaterOut_temperature = HEATING_WATER_OUT;
            heatInfo.DT = HEATING_WATER_DT;
            heatInfo.DT_min = HEATING_WATER_DT_MIN;
            heatInfo.DT_max = HEATING_WATER_DT_MAX;
            // Heating uses the second K coefficient of the same water exchanger, and part-load
            // heating below does too.
            heatInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            heatInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            heatInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            heatInfo.coeff_capacity = loadPolyData(ePolyType.HeatingCapacity);
            heatInfo.coeff_power = loadPolyData(ePolyType.HeatingAbsorbed);
            heatInfo.envelopes = loadEnvelopes(eCalcWhere.Heating);

            // Recovery inputs are filled only when requested; rcvInfo is passed to the model even
            // when empty.
            if (ke.Results.Recovery.ToDo)
            {
                rcvInfo.Capacity = ke.GeneralData.Recovery.Capacity;
                rcvInfo.Power = ke.GeneralData.Recovery.Power;
                rcvInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                rcvInfo.DT = RECOVERY_WATER_DT;
                rcvInfo.DT_min = RECOVERY_WATER_DT_MIN;
                rcvInfo.DT_max = RECOVERY_WATER_DT_MAX;
                rcvInfo.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                rcvInfo.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                rcvInfo.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
                rcvInfo.coeff_capacity = loadPolyData(ePolyType.PartialRecoveryCapacity);

                // Recovery stays requested only when the cooling air temperature is at least 20,
                // e.g. 18 turns it off. rcvInfo is already filled at this point either way.
                ke.Results.Recovery.ToDo = ke.Results.Cooling.AirExchanger.DryTemperature >= 20;
            }

            // The second slot is passed null, and IsVBlock plus both voltages from GetUnitData go
            // into the run; Run writes its results into ke.
            chModel = new AirToWater(coolInfo, null, heatInfo, rcvInfo, 
                                     nominalVolt, unitVolt, ke.CalculationRule);
            chModel.IsVBlock = true;
            chModel.SkipStatusOnErrors = SkipStatusOnErrors;
            chModel.Run(ke);

            DCPXon = chModel.IsDCPactive;

            ke.Messages.AddRange(chModel.Messages);
            // IPLV comes from index 0 of the generic diagram, not from the model run, so it only
            // changes when size or model changes.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // EUROVENT mode stops here, leaving the part-load rows as the model left them.
            if (CalculationMode == SelectionCalculationMode.EUROVENT)
            {
                return;
            }

            Tuple<string, string> search_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> search_keysH = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            // Row 0 is overwritten with the nominal capacity and power before the AHRI
            // calculation; a copy of the pump list is passed rather than the results' own list.
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), search_keys.Item1, search_keys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling);
            }

            if (ke.Results.Heating.PartLoadData.Count > 0)
            {
                ke.Results.Heating.PartLoadData[0].Capacity = ke.GeneralData.Heating.Capacity;
                ke.Results.Heating.PartLoadData[0].Power = ke.GeneralData.Heating.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), search_keysH.Item1, search_keysH.Item2, ke.Results.Heating.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient2, ke.Results.Heating.Pumps.DeepCopy(), partLoad.OperatingMode.Heating);
            }
        }

        /// <summary>
        /// Always uses the cooling search keys, which is harmless since PolynomialSearchKeys
        /// ignores the mode. The current air temperature from ke is passed with the size, and an
        /// unknown type passes NaN.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double tempCompare;

            Tuple<string, string> search_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    tempCompare = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case ePolyType.HeatingCapacity:
                case ePolyType.HeatingAbsorbed:
                    tempCompare = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;

                case ePolyType.PartialRecoveryCapacity:
                    tempCompare = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                default:
                    tempCompare = double.NaN;
                    break;
            }

            double[] toReturn = LoadPolynomial(unitCode, unitConfig.GetKey("size"), search_keys.Item1, search_keys.Item2, unitType, 0, tempCompare);

            // Only the polyvalent air-mode recovery types with application "G" get
            // post-processing. When the heating point (air, leaving water) falls in the rectangle
            // 10–42 by 56–60, each coefficient is scaled by 0.9. Example: air 30, water 58 is
            // inside.
            if (unitType == ePolyType.PolivalentCapacity_AirModeRecovery || unitType == ePolyType.PolivalentAbsorbed_AirModeRecovery)
            {
                if (ke != null && unitConfig.IsValue("application", "G"))
                {
                    Envelope postProcessEnv = new Envelope();
                    postProcessEnv.Add(10, 56);
                    postProcessEnv.Add(10, 60);
                    postProcessEnv.Add(42, 60);
                    postProcessEnv.Add(42, 56);

                    if (postProcessEnv.Contains(new PointF((float) ke.Results.Heating.AirExchanger.DryTemperature, (float)ke.Results.Heating.WaterExchanger.OutletTemperature)))
                    {
                        for (int i = 0; i < toReturn.Length; i++)
                        {
                            toReturn[i] *= 0.9;
                        }
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Called at the end of a fresh load in GetUnitData, after unitVolt is set, and it always
        /// resets standby_pumps first so a previous code's count cannot carry over.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            // Plumbing 00, 2T and 4T carry no pumps, so the pump lists are left untouched and
            // standby_pumps stays at zero.
            if (unitConfig.IsValue("plumbing", "00") || unitConfig.IsValue("plumbing", "2T") || unitConfig.IsValue("plumbing", "4T"))
            {
                return;
            }

            // Pumps are looked up by size, plumbing key and unit voltage; heating gets its own
            // copy of the list so the two modes do not share one list.
            ke.Results.Cooling.Pumps = LoadPumpList(unitCode, unitConfig.GetKey("size"),
                                                    null,
                                                    null, unitConfig.GetKey("plumbing"), unitVolt);
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();


            // Any plumbing key containing '2' or '4' counts the whole list again as standby pumps,
            // e.g. a list of 1 gives standby_pumps = 1.
            if (unitConfig.GetKey("plumbing").IndexOfAny(new[] { '2', '4' }) != -1)
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            // An empty pump result for a plumbing option that needs pumps adds a message that
            // cannot be cleared, so GetUnitData reports failure.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// The envelope version combines application, model and fan group from the engine's current
        /// code; GetAvailableUnits builds the same version from candidate keys instead.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), BuildDbVersion(new[] { unitConfig.GetKey("application"), unitConfig.GetKey("model"), unitConfig.GetKey("fan_group") }), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, eCalcWhere operationMode)
        {
            return LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
        }

        /// <summary>
        /// Index 0 of the same diagram that GetNotes reads at indexes 1 to 4.
        /// </summary>
        private double GetEfficiencyRatio()
        {
            return GetEfficiencyData("0", "0")[0];
        }

        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), curve_type, sp_type);
        }
    }
}
