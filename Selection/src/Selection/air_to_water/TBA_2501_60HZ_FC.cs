/*
 * Air-cooled free-cooling chiller model for 60 Hz supplies, plugged into the selector through the
 * _Base overrides. Init binds a configuration engine and Setup fixes the cooling and free-cooling
 * reference points and limits. GetUnitData decodes the commercial code once into the cached ke
 * data set (voltage, database values, pumps) and reuses it while the code is unchanged, then
 * calcWorkingModes runs the air-to-water calculator with polynomials and envelopes. loadEnvelopes,
 * loadPolyData and the generic diagram feed both the calculation and the options, notes and
 * technical document built later from ke.
 */
using Aldenex.ChillerSelector;
using static PageDocument.Document;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using NCalc;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static zentaVio.Generic;
using Enumerable = System.Linq.Enumerable;

namespace Selection.air_to_water
{
    class TBA_2501_60HZ_FC : _Base
    {
        /// <summary>
        /// Operating voltage passed to the calculator and the pump lookup; set together with
        /// nominalVolt from the power_supply key in GetUnitData.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        private eSelectionType selType;
        /// <summary>
        /// Commercial code whose data is cached in ke; reset to empty whenever decoding fails so
        /// the next call reloads instead of reusing half-filled data.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Number of standby pumps added to the running pump count in TechnicalDocument; set by
        /// loadPlumbingData.
        /// </summary>
        private int standby_pumps;

        public override void Init(string unit_code, eSelectionType sel_type, string commercial_code)
        {
            // The ".NA" suffix is stripped so database lookups by unitCode share one key, while
            // the engine still gets the full code.
            unitCode = unit_code.Replace(".NA", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Matching constraints are bound only for checking selections.
            unitConfig.BindToMatches = (sel_type == eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            // An engine owned here may be re-pointed at any commercial code by the other methods;
            // a linked engine is never overwritten.
            isEngineLinked = false;
            Setup();
        }

        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", "");
            // Inverse of the first Init: an engine bound to matches is treated as a checking
            // selection, any other as an upgrade.
            selType = (engine.BindToMatches) ? eSelectionType.Checking : eSelectionType.Upgrade;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fixed reference points and limits in degrees Celsius. Free-cooling water inlet limits
        /// are derived: min 5 + 3 = 8, max 25 + 15 = 40, and the free-cooling air maximum is 40 - 2
        /// = 38, keeping air at least 2 degrees below the water.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();
            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46.11112;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 5;
            COOLING_WATER_OUT_MAX = 25;
            COOLING_WATER_OUT = 6.67;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 15;
            COOLING_WATER_DT = 5.56;
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;
            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Returns true when the data set holds no error messages. Calling it again with the same
        /// commercial code skips decoding and database loading and, if CalculateToo is set, copies
        /// the cached ke into unitDS (keeping pumps) before recalculating.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Messages already stored on the cached data stop the recalculation and are
                    // handed back to the caller.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // A new commercial code: the caller's data set becomes the cache and is rebuilt
                // from the configuration.
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;
                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }
                ke.UnitSize = unitConfig.GetKey("size");
                // A code the engine cannot parse leaves nothing usable; clearing oldComCode forces
                // a full retry on the next call.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                // Power supply option "8" selects 575 V, any other value 460 V; both voltages are
                // kept equal.
                switch (unitConfig.GetKey("power_supply"))
                {
                    case "8":
                        unitVolt = 575;
                        nominalVolt = 575;
                        break;
                    default:
                        unitVolt = 460;
                        nominalVolt = 460;
                        break;
                }
                // The power_supply key is passed for both supply arguments, and the database
                // version combines power supply and plumbing.
                if (ke.LoadValues(unitConfig.GetKey("power_supply"), unitConfig.GetKey("power_supply"), unitConfig.GetKey("plumbing"), string.Empty, unitConfig.GetKey("heat_recovery"), string.Empty, Generic.BuildDbVersion(unitConfig.GetKey("power_supply"), unitConfig.GetKey("plumbing")), unitConfig.GetKey("version"), unitConfig.GetKey("version"), string.Empty) == false)
                {
                    oldComCode = string.Empty;
                    return false;
                }
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Reference inlet is outlet plus DT: 6.67 + 5.56 = 12.23.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;
                // The drawing name gets the "_SP" suffix only when technical-space dimensions are
                // present.
                ke.GeneralData.Dimensions.DrawingName = string.Format("VBlock_QE{0}{1}.jpg", "i", (ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty()) ? "" : "_SP");
                // Must run after voltage is set, as the pump list is loaded for unitVolt.
                loadPlumbingData();
                // For coil options R, S and V the weights and gas and oil charges are blanked so
                // the tabulated values are not reported.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }
            if (CalculateToo)
            {
                calcWorkingModes();
            }
            // Hands the possibly recalculated cache back to the caller.
            unitDS = ke;
            return (!ke.Messages.HasErrors());
        }

        /// <summary>
        /// Returns the model and version keys used to pick polynomials and part-load data, or two
        /// empty strings when no unit is initialised or the code cannot be parsed.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig is null)
            {
                return Tuple.Create(string.Empty, string.Empty);
            }
            if (isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }
            string model = unitConfig.GetKey("model");
            string version = unitConfig.GetKey("version");
            return Tuple.Create(model, version);
        }

        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (isEngineLinked == false)
            {
                unitConfig.CommercialCode = commercial_code;
            }
            // The first control is the air temperature box, the second the water outlet box.
            UpdateCoolTBS(ctrls[0], ctrls[1]);
        }

        /// <summary>
        /// Envelopes come from this class when the engine holds the requested code; with a linked
        /// engine holding another code the base implementation answers instead.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, eCalcWhere mode, params double[] parameters)
        {
            if (isEngineLinked == false)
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
        /// Lists matching units as (unit code, unit name plus chosen options). Nothing is returned
        /// unless free cooling is searched and at least one of the versions A or E is asked for.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> OutputList = new List<Tuple<string, string>>();
            DataTable tbl_Units = null;
            List<string> Versions = new List<string>();
            List<string> TempVersions = new List<string>();
            List<string> Accessories = new List<string>();
            var Range_Cooling = new Tuple<int, int>(0, 0);
            var Range_FreeCooling = new Tuple<int, int>(0, 0);
            if (searchedKeys.Contains("air_freecooling") == false)
            {
                return OutputList;
            }
            Versions.Add("F");
            if (searchedKeys.Contains("version-highefficiency"))
            {
                TempVersions.Add("A");
            }
            if (searchedKeys.Contains("version-lownoise-highefficiency"))
            {
                TempVersions.Add("E");
            }
            if (TempVersions.Count == 0)
            {
                return OutputList;
            }
            for (int i = 0; i < Versions.Count; i++)
            {
                for (int j = 0; j < Accessories.Count; j++)
                {
                    TempVersions.Add(Generic.BuildDbVersion(Versions[i], Accessories[j]));
                }
            }
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                // Capacity window from the asked capacity and its percentage tolerance, e.g. 500
                // with 10 gives 450 to 550; a zero asked capacity leaves the range at (0, 0).
                Range_Cooling = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)), referenceDS.Results.Cooling.Capacity_Asked * (1 + (referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)));
            }
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
            {
                Range_FreeCooling = new Tuple<int, int>(referenceDS.Results.FreeCooling.Capacity_Asked * (1 - (referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100)), referenceDS.Results.FreeCooling.Capacity_Asked * (1 + (referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100)));
            }
            tbl_Units = Generic.FindUnitRange(unitCode, TempVersions.ToArray(), Range_Cooling, null, Range_FreeCooling);
            if (tbl_Units == null || tbl_Units.Rows.Count == 0)
            {
                return OutputList;
            }
            var Options = unitConfig.GetChosenOptions();
            foreach (DataRow Row in tbl_Units.Rows)
            {
                // Each database row reuses the engine's current options, replacing option 0 with
                // the size and the model and version with the two space-separated parts of the
                // row's Version column.
                Options[0] = Row["Size"].ToString();
                var VResults = Row["Version"].ToString().Split(' ');
                Options[unitConfig.GetKeyIndex("model")] = VResults[0];
                Options[unitConfig.GetKeyIndex("version")] = VResults[1];
                // Only combinations the configurator accepts are offered.
                if (unitConfig.CheckConfiguration(Options))
                {
                    OutputList.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", Options.ToArray())));
                }
            }
            return OutputList;
        }

        /// <summary>
        /// Builds the technical document from the last results in ke; returns null before any data
        /// is loaded.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig is null)
            {
                return null;
            }
            // Plumbing is reported only when a plumbing option other than "00" is chosen, and the
            // pump count includes standby pumps.
            return Generic.GetTechnicalDocument(language, unitConfig, "model",
            false,
            false,
            false,
            ke.Results.Cooling.Capacity,
            ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
            ke.Results.FreeCooling.Capacity,
            ke.Results.FreeCooling.AirExchanger.DryTemperature, ke.Results.FreeCooling.WaterExchanger.InletTemperature,
            ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), (unitConfig.IsValue("plumbing", "00")) == true ? null : "plumbing", ke.Results.Cooling.Pumps.Count + standby_pumps, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }

        /// <summary>
        /// With warningOnly the list holds warning texts drawn from the results; otherwise it holds
        /// the part-load table, and it is empty when no data is loaded.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> elements = new List<baseElement>();
            if (ke == null)
            {
                return elements;
            }
            if (warningOnly == true)
            {
                // Rules on the first cooling envelope mean the point needs an operating-field
                // check; the extra note depends on whether the outlet water is above 14 degrees.
                if(!string.IsNullOrEmpty(ke.Results.Cooling.Envelopes[0].Rules))
                {
                    elements.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_checkOperatingField", language)));

                    if (ke.Results.Cooling.WaterExchanger.OutletTemperature > 14)
                    {
                        elements.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_highTemp", language)));
                    }
                    else
                    {
                        elements.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_TurboCor_lowTemp", language)));
                    }
                }
                // An air temperature below zero calls for the XLATB accessory.
                if (ke.Results.Cooling.AirExchanger.DryTemperature < 0)
                {
                    elements.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "XLATB")));
                }
                // Glycol percentages above 20 trigger the exchanger verification alert.
                if (ke.Results.Cooling.WaterExchanger.Glycol > 20)
                {
                    elements.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "alert_VerifyExchangerForTooMuchGlycol", language)));
                }
            }
            else
            {
                // The generic diagram holds the efficiency ratio at index 0 (see
                // GetEfficiencyRatio) and the EER at 100, 75, 50 and 25 percent load at indices 1
                // to 4; the table is drawn only when all four are nonzero.
                var values = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");
                if ((values[1] != 0 && values[2] != 0 && values[3] != 0 && values[4] != 0))
                {
                    FloatingDot myFloatingDot = new FloatingDot();
                    myFloatingDot.SetConversions(mSystem_converter);
                    myFloatingDot.SetLocalization(language);
                    myFloatingDot.ParseCertifications(ke.Certifications);

                    Table tbl = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    tbl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                    tbl.BorderedRows = true;
                    tbl.ShowHeaderText = true;
                    tbl.Columns.Add(new TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    tbl.Columns.Add(new TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    tbl.Columns.Add(new TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    tbl.Columns.Add(new TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));
                    tbl.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tbl.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting 1 is used only to obtain the air temperature unit symbol for the
                    // header.
                    myFloatingDot.Convert(1, FloatingDot.Units.AirTemperature);
                    tbl.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    tbl.Columns[1].HeaderUnit = myFloatingDot.Symbol;
                    tbl.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tbl.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    myFloatingDot.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    tbl.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    tbl.Columns[3].HeaderUnit = myFloatingDot.Symbol;

                    // Rows follow the IPLV rating points: air 35, 26.65, 18.35 and 12.8 degrees
                    // with weights 1, 42, 45 and 12, which sum to 100.
                    var row = tbl.NewRow();
                    row[0].Cell.Add("100");
                    myFloatingDot.Convert(35, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(myFloatingDot.ToString());
                    row[2].Cell.Add("1");
                    myFloatingDot.Convert(values[1], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(myFloatingDot.ToString());
                    tbl.Rows.Add(row);
                    row = tbl.NewRow();
                    row[0].Cell.Add("75");
                    myFloatingDot.Convert(26.65, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(myFloatingDot.ToString());
                    row[2].Cell.Add("42");
                    myFloatingDot.Convert(values[2], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(myFloatingDot.ToString());
                    tbl.Rows.Add(row);
                    row = tbl.NewRow();
                    row[0].Cell.Add("50");
                    myFloatingDot.Convert(18.35, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(myFloatingDot.ToString());
                    row[2].Cell.Add("45");
                    myFloatingDot.Convert(values[3], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(myFloatingDot.ToString());
                    tbl.Rows.Add(row);
                    row = tbl.NewRow();
                    row[0].Cell.Add("25");
                    myFloatingDot.Convert(12.8, FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(myFloatingDot.ToString());
                    row[2].Cell.Add("12");
                    myFloatingDot.Convert(values[4], FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(myFloatingDot.ToString());
                    tbl.Rows.Add(row);
                    elements.Add(tbl);
                }
            }
            return elements;
        }

        /// <summary>
        /// Sets the limits of the air and water outlet boxes. Defaults come from Setup; checking
        /// selections use the bounds of the cooling envelopes instead, with X as water outlet and Y
        /// as air temperature.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox, control_item wout_tbox)
        {
            double minValue = COOLING_AIR_MIN;
            double maxValue = COOLING_AIR_MAX;
            double myValue = COOLING_AIR;
            double w_minValue = COOLING_WATER_OUT_MIN;
            double w_maxValue = COOLING_WATER_OUT_MAX;
            double current_value = 0;
            if (selType == eSelectionType.Checking)
            {
                var envs = loadEnvelopes(eCalcWhere.Cooling);
                minValue = envs.Min((envelope) => { return envelope.MinY(); });
                maxValue = envs.Max((envelope) => { return envelope.MaxY(); });
                w_minValue = envs.Min((envelope) => { return envelope.MinX(); });
                w_maxValue = envs.Max((envelope) => { return envelope.MaxX(); });
            }
            // Rounding to five decimals keeps values stored at a limit such as 46.11112 from being
            // treated as out of range.
            current_value = Math.Round(tbox.value, 5);
            if ((current_value < minValue) || (current_value > maxValue))
            {
                // An out-of-range air temperature is reset to the 35 degree default, whereas the
                // water outlet below is clamped to the nearest limit.
                tbox.value = myValue;
            }
            tbox.minimum_value = minValue;
            tbox.maximum_value = maxValue;
            current_value = Math.Round(wout_tbox.value, 5);
            if (current_value < w_minValue)
            {
                wout_tbox.value = w_minValue;
            }
            if (current_value > w_maxValue)
            {
                wout_tbox.value = w_maxValue;
            }
            wout_tbox.minimum_value = w_minValue;
            wout_tbox.maximum_value = w_maxValue;
        }

        /// <summary>
        /// Runs the full calculation into ke: builds compressor and free-cooling inputs from the
        /// loaded data, runs the calculator, records messages and the efficiency ratio, then,
        /// outside nominal mode, adds part-load and free-cooling energy analysis.
        /// </summary>
        private void calcWorkingModes()
        {
            Aldenex.ChillerSelector.AirToWater Calc;
            var Compressor = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            var FreeCooling = new Aldenex.ChillerSelector.AirToWater.UnitInfo();
            Compressor.Capacity = ke.GeneralData.Cooling.Capacity;
            Compressor.Power = ke.GeneralData.Cooling.Power;
            Compressor.Current = ke.GeneralData.Cooling.Current;
            Compressor.Air_temperature = COOLING_AIR;
            Compressor.WaterOut_temperature = COOLING_WATER_OUT;
            Compressor.DT = COOLING_WATER_DT;
            Compressor.DT_min = COOLING_WATER_DT_MIN;
            Compressor.DT_max = COOLING_WATER_DT_MAX;
            Compressor.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            Compressor.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            Compressor.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            Compressor.coeff_capacity = loadPolyData(ePolyType.CoolingCapacity);
            Compressor.coeff_power = loadPolyData(ePolyType.CoolingAbsorbed);
            // Cooling envelopes are filtered by the outlet temperature already in ke's results, so
            // the rules in the database decide which envelopes apply.
            Compressor.envelopes = loadEnvelopes(eCalcWhere.Cooling, ke.Results.Cooling.WaterExchanger.OutletTemperature);
            ke.CalculationRule = CalculationRules.none;
            FreeCooling.Capacity = ke.GeneralData.FreeCooling.Capacity;
            FreeCooling.Power = ke.GeneralData.FreeCooling.Power;
            FreeCooling.Air_temperature = FREECOOLING_AIR;
            FreeCooling.WaterOut_temperature = FREECOOLING_WATER_IN;
            FreeCooling.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            FreeCooling.coeff_capacity = loadPolyData(ePolyType.FreeCoolingCapacity_AirMode);
            FreeCooling.envelopes = loadEnvelopes(eCalcWhere.FreeCooling);
            // No heat recovery inputs are given; the nominal and operating voltages come from
            // GetUnitData.
            Calc = new Aldenex.ChillerSelector.AirToWater(Compressor, FreeCooling, null, null, nominalVolt, unitVolt, CalculationRules.none);
            Calc.IsVBlock = true;
            Calc.SkipStatusOnErrors = SkipStatusOnErrors;
            Calc.Run(ke);
            // Stores whether the calculator reports DCP active.
            DCPXon = Calc.IsDCPactive;
            ke.Messages.AddRange(Calc.Messages);
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();
            if (CalculationMode == SelectionCalculationMode.Nominal)
            {
                return;
            }
            // Both later analyses look up their polynomials by the current model and version.
            var searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status == true)
            {
                // The first part-load point is forced to the nominal capacity and power before the
                // AHRI part-load calculation; it runs only when cooling succeeded and points
                // exist.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling);
            }
            if (ke.Results.FreeCooling.Status == true)
            {
                Calc.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, searchKeys.Item1, searchKeys.Item2, COOLING_WATER_DT, 1, FreeCooling, Compressor, nominalVolt, unitVolt);
            }
        }

        /// <summary>
        /// Loads the coefficients for one polynomial type. Cooling capacity, absorbed power and
        /// partial recovery use the results' air temperature, free-cooling capacity uses 0, and any
        /// other type passes NaN.
        /// </summary>
        private double[] loadPolyData(ePolyType unitType)
        {
            double envTemp;
            var searchKeys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case ePolyType.CoolingCapacity:
                case ePolyType.CoolingAbsorbed:
                    envTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case ePolyType.FreeCoolingCapacity_AirMode:
                    envTemp = 0;
                    break;
                case ePolyType.PartialRecoveryCapacity:
                    envTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    envTemp = double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), searchKeys.Item1, searchKeys.Item2, unitType, 0, envTemp);
        }

        /// <summary>
        /// Loads pumps for the plumbing option; "00" means no pumps and leaves standby_pumps at 0.
        /// </summary>
        private void loadPlumbingData()
        {
            standby_pumps = 0;
            if (unitConfig.IsValue("plumbing", "00"))
            {
                return;
            }
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("model"), null, unitConfig.GetKey("plumbing"), unitVolt);
            // Free cooling gets its own copy so calculations on one pump list do not change the
            // other.
            ke.Results.FreeCooling.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            // Plumbing options starting with D or J count the whole loaded pump list as standby.
            if (unitConfig.GetKey("plumbing").StartsWith("D") || unitConfig.GetKey("plumbing").StartsWith("J"))
            {
                standby_pumps = ke.Results.Cooling.Pumps.Count;
            }

            if (ke.Results.hasPumps() == false)
            {
                // Missing pumps raise a message that cannot be cleared, so GetUnitData reports
                // failure.
                ke.Messages.Add(new CalculationMessage() { message = eCalcMessages.PumpMissedMatch, Clearable = false });
            }
        }

        /// <summary>
        /// Without a water outlet temperature, returns at most two envelopes: the highNoise and
        /// lowNoise ones, each merged with a second of the same tag when present. With a
        /// temperature, returns every envelope whose rule holds or that has no rule. Free cooling
        /// ignores the database.
        /// </summary>
        private List<Envelope> loadEnvelopes(eCalcWhere operationMode, double waterOutletTemperature = double.NaN)
        {
            // Fixed free-cooling envelope with X as water inlet and Y as air: (8, -20), (8, 6),
            // (40, 38), (40, -20), so air stays at least 2 degrees below the inlet water along the
            // top edge.
            if (operationMode == eCalcWhere.FreeCooling)
            {
                List<Envelope> storeEnvelopes2 = new List<Envelope>();
                Envelope dummy = new Envelope();
                dummy.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                dummy.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                dummy.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                dummy.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                dummy.LocalizationTag = "std";
                dummy.Type = Envelope.EnvelopeType.Standard;
                storeEnvelopes2.Add(dummy, eCalcWhere.FreeCooling);
                return storeEnvelopes2;
            }
            var storeEnvelopes = Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("version"), operationMode);
            List<Envelope> Ret = new List<Envelope>();
            if (double.IsNaN(waterOutletTemperature) == true)
            {
                Envelope[] EnvelopeTmp;

                EnvelopeTmp = Enumerable.ToArray<Envelope>(Enumerable.Where<Envelope>(storeEnvelopes, env => env.Tag == "highNoise"));
                if (EnvelopeTmp.Length > 1)
                {
                    // The merge acts on the loaded envelope itself; only the merged result is
                    // deep-copied into the returned list.
                    EnvelopeTmp[0].MergeWith(EnvelopeTmp[1]);
                }
                if (EnvelopeTmp.Length > 0)
                {
                    Ret.Add((EnvelopeTmp[0].DeepCopy<Envelope>()));
                }

                EnvelopeTmp = Enumerable.ToArray<Envelope>(Enumerable.Where<Envelope>(storeEnvelopes, env => env.Tag == "lowNoise"));
                    if (EnvelopeTmp.Length > 1)
                    {
                    EnvelopeTmp[0].MergeWith(EnvelopeTmp[1]);
                }
                if (EnvelopeTmp.Length > 0)
                {
                    Ret.Add((EnvelopeTmp[0].DeepCopy<Envelope>()));
                }

                return Ret;
            }
            foreach (Envelope env in storeEnvelopes)
            {
                if (string.IsNullOrEmpty(env.Rules))
                {
                    Ret.Add(env);
                    continue;
                }
                // Rules are NCalc boolean expressions with the outlet temperature bound to the
                // parameter "two".
                Expression ex = new Expression(env.Rules);
                ex.Parameters["two"] = waterOutletTemperature;
                if ((bool)ex.Evaluate())
                {
                    Ret.Add(env);
                }
            }
            return Ret;
        }

        private double GetEfficiencyRatio()
        {
            // Element 0 of the generic diagram with curve and type "0"; GetUnitData stores it as
            // the IPLV.
            return GetEfficiencyData("0", "0")[0];
        }

        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
        }
    }
}
