/*
 * Models a free-cooling air-to-water chiller with V-block coils for unit selection. An Init
 * overload first binds a ConfigEngine and fixes the operating limits. GetUnitData then reads the
 * commercial code into the working dataset `ke`, loads the database values and reference
 * conditions, and rescales the noise to the requested fan pressure. It then runs calcWorkingModes,
 * which builds cooling, free-cooling and recovery inputs from polynomials and envelopes, runs the
 * AirToWater calculation and adds part-load and free-cooling energy results. Later calls reuse the
 * cached `ke` while the commercial code stays the same, and the notes and technical document are
 * built from that cached dataset.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.Calculator.UnitInfos;
using Aldenex.Configurator;
using zentaVio;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using UnitsConversion;

namespace Selection.air_to_water
{
    /// <summary>
    /// Selection model for a single unit code; every public override expects an Init overload to
    /// have run first, since each of them reads unitConfig or unitCode.
    /// </summary>
    class NYBI_2104_60HZ_FC : _Base
    {
        /// <summary>
        /// Commercial code last loaded into `ke`; GetUnitData skips reloading while it matches, and
        /// resets it to empty on any load failure so that the next call tries again.
        /// </summary>
        string oldComCode = string.Empty;
        /// <summary>
        /// Supply voltage picked from the power_supply key in GetUnitData; nominalVolt always gets
        /// the same value, and both go to AirToWater and to the free-cooling energy analysis.
        /// </summary>
        int unitVolt;
        int nominalVolt;

        Generic.eSelectionType selType = new Generic.eSelectionType();

        /// <summary>
        /// Upper bound of the fan available pressure: it is the right end of the noise
        /// interpolation and the maximum of the air-heads control.
        /// </summary>
        const double MAX_AIR_HEADS = 250.0;

        /// <summary>
        /// The ConfigEngine gets the full unit code, while unitCode drops ".NA" so that database
        /// lookups use the base code; an unlinked engine is owned here, and later calls push the
        /// commercial code into it.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            // Match binding is on only for Checking selections.
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// With an external engine this class never overwrites the engine's commercial code;
        /// selType becomes enum value 1 when BindToMatches is true, otherwise 0.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", "");
            selType = (Generic.eSelectionType)((engine.BindToMatches ? 1 : 0));
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Fixes the selection limits and defaults used by GetUnitData, calcWorkingModes,
        /// loadEnvelopes and the control ranges; it must run before any of them.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            COOLING_AIR_MIN = -10;
            COOLING_AIR_MAX = 46.0;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = 4;
            COOLING_WATER_OUT_MAX = 18;
            COOLING_WATER_OUT = 6.7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.56;

            // Free-cooling inlet limits follow from the cooling outlet plus ΔT: the minimum is 4 +
            // 3 = 7 and the maximum is 18 + 10 = 28, so the free-cooling air maximum is 28 − 2 =
            // 26.
            FREECOOLING_WATER_IN_MIN = COOLING_WATER_OUT_MIN + COOLING_WATER_DT_MIN;
            FREECOOLING_WATER_IN_MAX = COOLING_WATER_OUT_MAX + COOLING_WATER_DT_MAX;
            FREECOOLING_AIR_MIN = -20;
            FREECOOLING_AIR_MAX = FREECOOLING_WATER_IN_MAX - 2;
            FREECOOLING_AIR = 2;

            RECOVERY_WATER_OUT_MIN = 40;
            RECOVERY_WATER_OUT_MAX = 55;
            RECOVERY_WATER_OUT = 45;
            RECOVERY_WATER_DT_MIN = 3;
            RECOVERY_WATER_DT_MAX = 15;
            RECOVERY_WATER_DT = 5;

            UnitInfo.Family = UnitInfos.Families.AirCondensed;
            UnitInfo.Type = UnitInfos.Types.FreeCooling;
            // EN14511 handling is switched off for this unit type.
            UnitInfo.DisableEN14511 = true;
        }

        /// <summary>
        /// Returns false on a parse or load failure, or when the calculation left error messages;
        /// on success unitDS ends up holding `ke`.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {

            // A new commercial code forces a full reload; with an unchanged code only the
            // calculation is repeated, and only if CalculateToo is set.
            if (oldComCode != unitDS.CommercialCode)
            {
                ke = unitDS;
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked)
                {
                    unitConfig.CommercialCode = ke.CommercialCode;
                }

                // UnitSize is read before the parse check, so it can hold a value from a code that
                // failed to parse.
                ke.UnitSize = unitConfig.GetKey("size");

                // On a parse error the cache key is cleared, so the same code is parsed again on
                // the next call instead of being taken as loaded.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    oldComCode = string.Empty;
                    return false;
                }


                // Clears results from the previous code before new values are loaded.
                ke.ClearData();

                // Maps power_supply to volts: "6" → 230, "8" → 575, "9" → 208, and any other
                // value, including empty, → 460.
                switch (unitConfig.GetKey("power_supply"))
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

                // The fourth argument is empty when heat_recovery is "°", otherwise that key. The
                // DB version is built from fan_group and power_supply. A failed load clears the
                // cache key, as a parse error does.
                if (!ke.LoadValues(unitConfig.GetKey("power_supply"),
                    unitConfig.GetKey("fan_group"),
                    string.Empty,
                    unitConfig.IsValue("heat_recovery", "°") ? "" : unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("heat_recovery"),
                    string.Empty,
                    Generic.BuildDbVersion(new string[] { unitConfig.GetKey("fan_group"),  unitConfig.GetKey("power_supply") }),
                    string.Empty,
                    unitConfig.GetKey("heat_recovery"),
                    unitConfig.GetKey("version")))
                {
                    oldComCode = string.Empty;
                    return false;
                }

                // Reference inlet water is outlet plus ΔT: 6.7 + 5.56 = 12.26.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDB = FREECOOLING_AIR;
                ke.GeneralData.FreeCooling.referenceAirTemperatureDBmax = FREECOOLING_AIR_MAX;
                ke.GeneralData.FreeCooling.referenceWaterTemperatureIN = FREECOOLING_WATER_IN;

                // The drawing name gets the "_SP" suffix only when the technical space is not
                // empty.
                ke.GeneralData.Dimensions.DrawingName = string.Format("MonoVBlock{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");

                // Nominal sound is interpolated linearly between its database value at 0 pressure
                // and the full-load diagram at MAX_AIR_HEADS. For example, 125 lies halfway, so a
                // power of 80 at 0 and 90 at 250 gives 85.
                if (ke.Results.FanRequestedAvailablePressure > 0)
                {
                    double[] xData = { 0.0d, MAX_AIR_HEADS };
                    double[] yData = new double[2];
                    // Element 0 of the diagram is sound power and element i + 1 is spectrum band
                    // i, so the array must be one longer than the spectrum.
                    double[] fullLoadNoise = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"),
                        string.Empty, "80", "0");
                    SoundData sndData = ke.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Nominal);
                    yData[0] = sndData.Power;
                    yData[1] = fullLoadNoise[0];
                    sndData.Power = Calculator.InterpolazioneLineare(xData, yData, ke.Results.FanRequestedAvailablePressure);

                    for (int i = 0; i < sndData.Spectrum.spectrum.Length; i++)
                    {
                        yData[0] = sndData.Spectrum.spectrum[i];
                        yData[1] = fullLoadNoise[i + 1];
                        sndData.Spectrum.spectrum[i] = Calculator.InterpolazioneLineare(xData, yData, ke.Results.FanRequestedAvailablePressure);
                    }

                    // Recomputes the sound data from the unit dimensions after the power and
                    // spectrum have changed.
                    sndData.BoxMethod(ke.GeneralData.Dimensions);
                }


                // For coil values R, S and V, weights and charges are cleared; an empty weight of
                // 0 also skips the working-weight step below.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S") || unitConfig.IsValue("coil", "V"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                    ke.GeneralData.CoolingCircuit.GasCharge = null;
                    ke.GeneralData.CoolingCircuit.OilCharge = null;
                }
            }
            else if (CalculateToo)
            {
                // An unchanged code refreshes unitDS from the cached `ke` through
                // ClearAndCopyDataButKeepingPumps; messages left in `ke` are handed back and the
                // call fails before recalculating.
                unitDS.ClearAndCopyDataButKeepingPumps(ref ke);

                if (ke.Messages.Count > 0)
                {
                    unitDS.Messages = ke.Messages;
                    return false;
                }
            }

            if (CalculateToo)
            {
                // Runs after both the reload path and the cached path, so every call with
                // CalculateToo recalculates the operating modes.
                calcWorkingModes();
            }

            // Working weight is the empty weight plus the water content, truncated to int; for
            // example 1200 + 85.7 gives 1285. With heat recovery fitted, the recovery content is
            // added, or the weight is zeroed when that content is 0.
            if (ke.GeneralData.Weight_empty > 0 &&
                ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;

                if (!unitConfig.IsValue("heat_recovery", "°"))
                {
                    if (ke.GeneralData.RecoveryExchanger.Content == 0)
                    {
                        ke.GeneralData.Weight_working = 0;
                    }
                    else
                    {
                        ke.GeneralData.Weight_working += (int)ke.GeneralData.RecoveryExchanger.Content;
                    }
                }
            }

            unitDS = ke;

            // Success means no error messages; warnings alone do not fail the call.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// Polynomial lookups use the model key and an empty condensation key. An empty pair comes
        /// back before Init or when the code fails to parse. An unlinked engine is switched to the
        /// given commercial code as a side effect.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }

            string searchModel = unitConfig.GetKey("model");
            string searchCondensation = string.Empty;

            return Tuple.Create(searchModel, searchCondensation);
        }

        /// <summary>
        /// Only ctrls[0] is read, as the air-heads control, so the list must not be empty.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercial_code;
            }

            UpdateAirHeads(ctrls[0]);
        }
        /// <summary>
        /// Envelopes come from this class when the engine holds the requested code; otherwise the
        /// base class is asked, with no extra parameters.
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
                return base.GetEnvelopes(commercialCode, mode, new double[0]);
            }
        }

        /// <summary>
        /// Offers sizes and fan groups for free-cooling searches only. Without the
        /// "air_freecooling" key the list stays empty.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> output = new List<Tuple<string, string>>();

            if (!searchedKeys.Contains("air_freecooling"))
            {
                return output;
            }

            DataTable dataTable;
            // A (0, 0) range is kept for any capacity that was not asked.
            Tuple<int, int> chRange = Tuple.Create(0, 0);
            Tuple<int, int> frRange = Tuple.Create(0, 0);

            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                // The range is the asked capacity minus and plus its tolerance, taken as a
                // percentage.
                chRange = Tuple.Create(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            }
            if (referenceDS.Results.FreeCooling.Capacity_Asked > 0)
            {
                frRange = Tuple.Create(referenceDS.Results.FreeCooling.Capacity_Asked * (1 - referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100),
                referenceDS.Results.FreeCooling.Capacity_Asked * (1 + referenceDS.Results.FreeCooling.Capacity_Asked_Tolerance / 100));
            }
            dataTable = Generic.FindUnitRange(unitCode, null, chRange, null, frRange);

            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                return output;
            }
            // Starts from the current chosen options and edits them in place: index 0 takes the
            // size of each matching row, and the fan_group slot takes each of its options.
            List<string> myOptions = unitConfig.GetChosenOptions();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                myOptions[0] = dataRow["Size"].ToString();

                foreach (string s in unitConfig.GetKeyOptionList("fan_group"))
                {
                    myOptions[unitConfig.GetKeyIndex("fan_group")] = s;

                    // A candidate is kept only if the configuration is valid and the cooling
                    // envelope of that size covers the requested water outlet temperature on its X
                    // axis.
                    if (unitConfig.CheckConfiguration(myOptions)
                        && loadEnvelopes(myOptions[unitConfig.GetKeyIndex("size")], string.Empty, Generic.eCalcWhere.Cooling)
                        .IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature))
                    {
                        // The label is the unit name followed by all option values joined with no
                        // separator.
                        output.Add(Tuple.Create(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", myOptions.ToArray())));
                    }
                }
            }

            return output;
        }

        public override bool hasFanSpeedControl()
        {
            return true;
        }

        /// <summary>
        /// Returns null before any data is loaded; the DCP and system flags are passed as false.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
            {
                return null;
            }

            bool isSysVISxActive = false;
            bool isDCPactive = false;
            return Generic.GetTechnicalDocument(language, unitConfig, "model",
                isSysVISxActive, isDCPactive, false, ke.Results.Cooling.Capacity,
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
                (string)null, 0, 0, 0.0, 0, 0.0, mSystem_converter);
        }

        /// <summary>
        /// warningOnly returns only the missing-recovery note; otherwise it returns the part-load
        /// table alone. Both lists are empty before `ke` exists.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> output = new List<baseElement>();

            if (ke == null)
            {
                return output;
            }

            if (warningOnly)
            {
                if (unitConfig.IsValue("heat_recovery", "D") && !ke.Results.Recovery.ToDo)
                {
                    output.Add(new FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection,"note_NoRecoveryCapacity", language)));
                }
            }
            else
            {
                // Elements 1 to 4 of efficiency diagram "0" are taken as EER at 100, 75, 50 and 25
                // % load; the table is built only when all four are non-zero.
                double[] effData = GetEfficiencyData("0", "0");

                if (effData[1] != 0 && effData[2] != 0 && effData[3] != 0 && effData[4] != 0)
                {
                    zentaVio.FloatingDot fd = new zentaVio.FloatingDot();
                    fd.SetConversions(mSystem_converter);
                    fd.SetLocalization(language);
                    fd.ParseCertifications(ke.Certifications);

                    PageDocument.Document.Table pl_table = new PageDocument.Document.Table(
                        Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    pl_table.Margin = new Padding(0, 0, 0, 25);
                    pl_table.BorderedRows = true;
                    pl_table.ShowHeaderText = true;

                    pl_table.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                    pl_table.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                    pl_table.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                    pl_table.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));

                    pl_table.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    pl_table.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting 1 is done only to set fd.Symbol for the column unit.
                    fd.Convert(1, zentaVio.FloatingDot.Units.AirTemperature);
                    pl_table.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    pl_table.Columns[1].HeaderUnit = fd.Symbol;
                    pl_table.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    pl_table.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    fd.Convert(1, zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    pl_table.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    pl_table.Columns[3].HeaderUnit = fd.Symbol;

                    // The rows pair each load step with the air temperatures 35, 26.65, 18.35 and
                    // 12.8 and the weights 1, 42, 45 and 12, which add up to 100.
                    TableRow tableRow = pl_table.NewRow();
                    tableRow[0].Cell.Add("100");
                    fd.Convert(35, zentaVio.FloatingDot.Units.AirTemperature);
                    tableRow[1].Cell.Add(fd.ToString());
                    tableRow[2].Cell.Add("1");
                    fd.Convert(effData[1], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tableRow[3].Cell.Add(fd.ToString());
                    pl_table.Rows.Add(tableRow);
                    tableRow = pl_table.NewRow();
                    tableRow[0].Cell.Add("75");
                    fd.Convert(26.65, zentaVio.FloatingDot.Units.AirTemperature);
                    tableRow[1].Cell.Add(fd.ToString());
                    tableRow[2].Cell.Add("42");
                    fd.Convert(effData[2], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tableRow[3].Cell.Add(fd.ToString());
                    pl_table.Rows.Add(tableRow);
                    tableRow = pl_table.NewRow();
                    tableRow[0].Cell.Add("50");
                    fd.Convert(18.35, zentaVio.FloatingDot.Units.AirTemperature);
                    tableRow[1].Cell.Add(fd.ToString());
                    tableRow[2].Cell.Add("45");
                    fd.Convert(effData[3], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tableRow[3].Cell.Add(fd.ToString());
                    pl_table.Rows.Add(tableRow);
                    tableRow = pl_table.NewRow();
                    tableRow[0].Cell.Add("25");
                    fd.Convert(12.8, zentaVio.FloatingDot.Units.AirTemperature);
                    tableRow[1].Cell.Add(fd.ToString());
                    tableRow[2].Cell.Add("12");
                    fd.Convert(effData[4], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    tableRow[3].Cell.Add(fd.ToString());
                    pl_table.Rows.Add(tableRow);

                    output.Add(pl_table);
                }
            }

            return output;
        }

        /// <summary>
        /// Sets the fan available pressure control to 0–250, or 0–0 when fan_group is "J". The
        /// value resets to 0 when it falls outside that range or when either bound was unset; for
        /// example 50 with fan group "J" becomes 0.
        /// </summary>
        private void UpdateAirHeads(control_item tbox)
        {
            double minHeads = 0.0d;
            double maxHeads = MAX_AIR_HEADS;
            double defHeads = 0.0d;
            // The value is rounded to five decimals only for the range test; the stored value is
            // left as it is.
            double value = Math.Round(tbox.value, 5);

            if (unitConfig.IsValue("fan_group", "J"))
            {
                maxHeads = 0.0d;
            }

            if ((value < minHeads)
                | (value > maxHeads)
                | tbox.minimum_value == null 
                | tbox.maximum_value == null)
            {
                tbox.value = defHeads;
            }

            tbox.minimum_value = minHeads;
            tbox.maximum_value = maxHeads;
        }

        /// <summary>
        /// Builds the per-mode inputs, runs the AirToWater calculation into `ke`, then adds IPLV,
        /// AHRI part load and the free-cooling energy analysis. It reads limits set in Setup and
        /// data loaded by GetUnitData.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater chiller;
            AirToWater.UnitInfo chInfos = new AirToWater.UnitInfo();
            AirToWater.UnitInfo frInfos = new AirToWater.UnitInfo();
            AirToWater.UnitInfo recInfos = new AirToWater.UnitInfo();

            // Cooling
            chInfos.Capacity = ke.GeneralData.Cooling.Capacity;
            chInfos.Power = ke.GeneralData.Cooling.Power;
            chInfos.Current = ke.GeneralData.Cooling.Current;
            chInfos.Air_temperature = COOLING_AIR;
            chInfos.WaterOut_temperature = COOLING_WATER_OUT;
            chInfos.DT = COOLING_WATER_DT;
            chInfos.DT_min = COOLING_WATER_DT_MIN;
            chInfos.DT_max = COOLING_WATER_DT_MAX;
            chInfos.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            chInfos.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            chInfos.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // The polynomials take the cooling air dry temperature already in `ke`, so the results
            // from the previous step feed the next coefficients.
            chInfos.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            chInfos.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            chInfos.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);

            ke.CalculationRule = CalculationRules.none;

            // FreeCooling
            frInfos.Capacity = ke.GeneralData.FreeCooling.Capacity;
            frInfos.Power = ke.GeneralData.FreeCooling.Power;
            frInfos.Air_temperature = FREECOOLING_AIR;
            frInfos.WaterOut_temperature = FREECOOLING_WATER_IN;
            frInfos.Kcoefficient = ke.GeneralData.FreeCoolingExchanger.Kcoefficient;
            // Free-cooling inputs carry no ΔT or flow limits, only a capacity polynomial for air
            // mode and the free-cooling envelope.
            frInfos.coeff_capacity = loadPolyData(Generic.ePolyType.FreeCoolingCapacity_AirMode);
            frInfos.envelopes = loadEnvelopes(Generic.eCalcWhere.FreeCooling);

            // Recovery
            if (ke.Results.Recovery.ToDo)
            {
                recInfos.coeff_capacity = loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);
                ke.Results.Recovery.ToDo = (ke.Results.Cooling.AirExchanger.DryTemperature >= 20.0d);
                recInfos.Capacity = ke.GeneralData.Recovery.Capacity;
                recInfos.Power = ke.GeneralData.Recovery.Power;
                recInfos.WaterOut_temperature = RECOVERY_WATER_OUT;
                recInfos.DT = RECOVERY_WATER_DT;
                recInfos.DT_min = RECOVERY_WATER_DT_MIN;
                recInfos.DT_max = RECOVERY_WATER_DT_MAX;
                recInfos.Kcoefficient = ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recInfos.Qmin = ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recInfos.Qmax = ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The recovery inputs are passed even when left at defaults; the fan pressure and both
            // voltages come from GetUnitData.
            chiller = new Aldenex.ChillerSelector.AirToWater(chInfos, frInfos, null,
                recInfos, 0.0d, ke.Results.FanRequestedAvailablePressure, nominalVolt,
                unitVolt, ke.CalculationRule);

            // Fan group "M" marks the fans as ducted axial.
            if (unitConfig.IsValue("fan_group", "M"))
            {
                chiller.DuctedFan = true;
                chiller.IsAxialDucted = true;
            }

            chiller.IsVBlock = true;
            chiller.SkipStatusOnErrors = SkipStatusOnErrors;

            chiller.Run(ke);

            // The DCP state is kept from this run.
            DCPXon = chiller.IsDCPactive;

            ke.Messages.AddRange(chiller.Messages);

            // IPLV is read straight from element 0 of efficiency diagram "0", not derived from the
            // part-load results.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // In EN14511 mode the method stops here, skipping part load and the free-cooling
            // energy analysis.
            if (CalculationMode == SelectionCalculationMode.CalculationModeEN14511)
            {
                return;
            }

            var keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            // The first part-load point is overwritten with the nominal capacity and power before
            // the AHRI calculation. The pumps are passed as a DeepCopy.
            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"), keys.Item1, keys.Item2,
                    ke.Results.Cooling.PartLoadData, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Cooling);
            }

            // The energy analysis runs only when the free-cooling calculation reported a positive
            // status.
            if (ke.Results.FreeCooling.Status)
            {
                chiller.Calculate_FreeCooling_EnergyAnalysis(ref ke, unitCode, keys.Item1, keys.Item2, COOLING_WATER_DT, 1.0d, frInfos, chInfos, nominalVolt, unitVolt);
            }
        }

        /// <summary>
        /// Loads polynomial coefficients for the current size and model. The air temperature is the
        /// cooling dry temperature for cooling, absorbed-power and recovery types, 0 for
        /// free-cooling air mode and NaN for any other type.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            var ck = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            double airTemp;
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    airTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.FreeCoolingCapacity_AirMode:
                    airTemp = 0.0d;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    airTemp = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    airTemp = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(
                unitCode,
                unitConfig.GetKey("size"),
                ck.Item1,
                ck.Item2,
                unitType,
                0,
                airTemp,
                0);
        }

        /// <summary>
        /// Uses the currently configured size and an empty version.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), string.Empty, operationMode);
        }
        /// <summary>
        /// Loads the cooling envelopes first. For free cooling it replaces them with a single
        /// standard envelope through (7, −20), (7, 5), (28, 26) and (28, −20), with inlet water on
        /// X and air on Y. That envelope is split relative to the standard cooling envelope, which
        /// must be present.
        /// </summary>
        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            List<Envelope> envelopes =
                Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, Generic.eCalcWhere.Cooling, Generic.eCalcWhere.None);

            if (operationMode == Generic.eCalcWhere.FreeCooling)
            {
                Envelope fee = new Envelope();
                fee.Add((float)FREECOOLING_WATER_IN_MIN, (float)FREECOOLING_AIR_MIN);
                fee.Add((float)FREECOOLING_WATER_IN_MIN, (float)(FREECOOLING_WATER_IN_MIN - 2));
                fee.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MAX);
                fee.Add((float)FREECOOLING_WATER_IN_MAX, (float)FREECOOLING_AIR_MIN);
                fee.LocalizationTag = "std";
                fee.Type = Envelope.EnvelopeType.Standard;

                if (unitConfig != null)
                {
                    // Application "Y" or "Z" splits at the cooling envelope's maximum X plus 10,
                    // with 0 as the second argument; any other value splits at its minimum X plus
                    // 3, with 1.
                    if (unitConfig.IsValue("application", "Y") || unitConfig.IsValue("application", "Z"))
                    {
                        fee.SplitFromXvalue(envelopes.Find(e => e.Type == Envelope.EnvelopeType.Standard).MaxX() + COOLING_WATER_DT_MAX, 0);
                    }
                    else
                    {
                        fee.SplitFromXvalue(envelopes.Find(e => e.Type == Envelope.EnvelopeType.Standard).MinX() + COOLING_WATER_DT_MIN, 1);
                    }
                }

                // Only the free-cooling envelope is returned in free-cooling mode.
                envelopes.Clear();
                envelopes.Add(fee, Generic.eCalcWhere.FreeCooling);
            }
            return envelopes;
        }

        private double GetEfficiencyRatio()
        {
            var effData = GetEfficiencyData("0", "0");
            return effData[0];
        }

        /// <summary>
        /// Reads the generic diagram for the current size; GetEfficiencyRatio and GetNotes both use
        /// curve type "0" and SP type "0".
        /// </summary>
        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);
        }
    }
}
