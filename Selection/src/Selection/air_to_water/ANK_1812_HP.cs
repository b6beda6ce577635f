/*
 * Builds and calculates selection data for a reversible air-condensed unit that both cools and
 * heats, on top of a shared selector base class. Init fixes the limits and reference temperatures,
 * and GetUnitData then loads the catalogue data for a commercial code into the cached data set ke.
 * The data set is only reloaded when the code changes, and calcWorkingModes runs full-load and
 * part-load calculations on it. The configuration engine is the shared state that every method
 * reads option keys from. It is written to only when the engine was created here, not when it was
 * handed in.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using System;
using Aldenex.Configurator;
using static PageDocument.Document;
using FormattedText = PageDocument.Document.FormattedText;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    /// <summary>
    /// Unit-specific overrides of the selector hooks; every public entry point assumes one of the
    /// Init overloads ran first, since they all read unitConfig and unitCode.
    /// </summary>
    class ANK_1812_HP : _Base
    {
        /// <summary>
        /// Commercial code of the data currently cached in ke; an empty string forces the next
        /// GetUnitData to reload.
        /// </summary>
        private string oldComCode = string.Empty;
        /// <summary>
        /// Supply voltage chosen from the power_supply key in GetUnitData: 230 for "M", 400 for
        /// anything else; also used to pick the pump list.
        /// </summary>
        private int unitVolt = 0;
        private int nominalVolt = 0;
        private Generic.eSelectionType selType;

        /// <summary>
        /// Creates a private engine, so isEngineLinked is false and later calls push each
        /// commercial code into it; the engine binds to matches only in checking mode.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".UE", "");
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Reuses an external engine: the selection type is inferred from its BindToMatches flag,
        /// and isEngineLinked stops the other methods from overwriting its commercial code.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".UE", "");
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Selection;
            unitConfig = engine;
            isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Sets the operating limits and defaults in °C that calcWorkingModes and UpdateCoolTWout
        /// rely on; both Init overloads call it last.
        /// </summary>
        private void Setup()
        {
            part_load = new Aldenex.ChillerSelector.partLoad();
            COOLING_AIR_MIN = -10; COOLING_AIR_MAX = 46; COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -8; COOLING_WATER_OUT_MAX = 18; COOLING_WATER_OUT = 7;
            COOLING_WATER_DT_MIN = 3; COOLING_WATER_DT_MAX = 10; COOLING_WATER_DT = 5;
            HEATING_AIR_MIN = -20; HEATING_AIR_MAX = 42; HEATING_AIR = 7;
            HEATING_WATER_OUT_MIN = 25; HEATING_WATER_OUT_MAX = 60; HEATING_WATER_OUT = 45;
            HEATING_WATER_DT_MIN = 3; HEATING_WATER_DT_MAX = 10; HEATING_WATER_DT = 5;
            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
        }

        /// <summary>
        /// Works on two paths: when the code equals the last loaded one, the cached ke is reused;
        /// otherwise the catalogue values are reloaded. Both paths end in the optional calculation
        /// and hand ke back through unitDS.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    // Carries data over between the incoming set and the cache while keeping pump
                    // selections; any messages stop the call with false before calculation.
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    if (ke.Messages.Count > 0) { unitDS.Messages = ke.Messages; return false; }
                }
            }
            else
            {
                // The incoming data set becomes the new cache, so ke must not be used on the error
                // returns below without a successful reload.
                ke = unitDS;
                // The code is remembered before loading and forgotten again if parsing or loading
                // below fails, so the same code is retried.
                oldComCode = unitDS.CommercialCode;

                if (!isEngineLinked) { unitConfig.CommercialCode = ke.CommercialCode; }
                ke.UnitSize = unitConfig.GetKey("size");
                // GetKey is the first read after assigning the code, so this is where an
                // unparsable code is caught.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { oldComCode = string.Empty; return false; }
                ke.ClearData();
                ke.rateItaly = unitConfig.UnitRateIta;
                ke.rateForeign = unitConfig.UnitRateExp;
                // Example: power_supply "M" gives 230/230, while any other value such as "T" gives
                // 400/400.
                if (unitConfig.GetKey("power_supply") == "M") { unitVolt = 230; nominalVolt = 230; } else { unitVolt = 400; nominalVolt = 400; }
                // Catalogue values are keyed by power supply and plumbing; the database version
                // combines both keys.
                if (!ke.LoadValues(unitConfig.GetKey("power_supply"), string.Empty, Generic.BuildDbVersion(unitConfig.GetKey("plumbing"), unitConfig.GetKey("power_supply")), string.Empty, string.Empty, string.Empty, unitConfig.GetKey("power_supply"), string.Empty, unitConfig.GetKey("plumbing"), string.Empty))
                { oldComCode = string.Empty; return false; }
                // Reference points derived from the Setup defaults: cooling water in 7+5=12 °C,
                // out 7 °C; heating water in 45−5=40 °C, out 45 °C, air wet bulb 7−1=6 °C.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;
                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;
                // ESEER is element 0 of the generic diagram for this size and database version.
                ke.GeneralData.Cooling.ESEER = GetEfficiencyRatio(0);

                // The drawing depends on size: "020" has one front fan, sizes below "100" two
                // front fans, and larger sizes square inline fans. The "_SP" suffix is added when
                // the technical space is not empty, e.g. "FrontFans_Two_SP.jpg".
                if (unitConfig.IsSizeEqualTo("020")) { ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_One{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"); }
                else if (unitConfig.IsSizeLessThan("100")) { ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"); }
                else { ke.GeneralData.Dimensions.DrawingName = string.Format("Square_InlineFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"); }
                // Sizes above "085" lose the NF certification; sizes above "045" up to and
                // including "085" lose EHPA; smaller sizes keep both.
                if (unitConfig.IsSizeGreaterThan("085")) { ke.Certifications = ke.Certifications.Where(val => val != "NF").ToArray(); }
                else if (unitConfig.IsSizeGreaterThan("045")) { ke.Certifications = ke.Certifications.Where(val => val != "EHPA").ToArray(); }
                // Must follow LoadValues and the voltage choice, because it adds pump currents to
                // the loaded FLA/LRA and picks pumps by unitVolt.
                loadPlumbingData();
                // Coil options R and S blank both weights.
                if (unitConfig.IsValue("coil", "R") || unitConfig.IsValue("coil", "S")) { ke.GeneralData.Weight_empty = 0; ke.GeneralData.Weight_working = 0; }
            }
            // Runs on both the cached and the reloaded path, so changed operating conditions are
            // recalculated even when the code is unchanged.
            if (CalculateToo) { calcWorkingModes(); }
            unitDS = ke;
            // Success only means no error-level messages; warnings still return true.
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// The result is the model key with an empty version, and the operating mode does not
        /// change it; an empty pair signals an uninitialised selector or an unparsable code.
        /// Setting the code here also changes the engine state seen by later calls.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(Aldenex.ChillerSelector.partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null) { return Tuple.Create(string.Empty, string.Empty); }
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError) { return Tuple.Create(string.Empty, string.Empty); } }

            string uGroup = unitConfig.GetKey("model");
            string uVersion = string.Empty;
            return Tuple.Create(uGroup, uVersion);
        }
        /// <summary>
        /// Only the first control is handled, and it is treated as the cooling water outlet
        /// temperature.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<Aldenex.ChillerSelector.Calculator.control_item> ctrls)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercial_code; }
            UpdateCoolTWout(ctrls[0]);
        }
        /// <summary>
        /// If the engine ends up holding the requested code, envelopes come from this unit's size
        /// and application tables. For a linked engine the code is not assigned, so a different
        /// requested code falls back to the base implementation.
        /// </summary>
        public override List<Aldenex.ChillerSelector.Calculator.Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked) { unitConfig.CommercialCode = commercialCode; }
            if (unitConfig.CommercialCode == commercialCode)
                return loadEnvelopes(mode);
            else return base.GetEnvelopes(commercialCode, mode);
        }
        /// <summary>
        /// Returns code/name pairs of configurations that fit the requested capacities and outlet
        /// temperatures; an empty list is returned unless both the air_heatpump and
        /// version-standard search keys are present.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> units = new List<Tuple<string, string>>();
            DataTable FilteredUnits;
            // A zero pair is passed to FindUnitRange for any mode whose asked capacity is not
            // positive.
            Tuple<int, int> Crange = new Tuple<int, int>(0, 0);
            Tuple<int, int> Hrange = new Tuple<int, int>(0, 0);
            if (!searchedKeys.Contains("air_heatpump")) { return units; }
            if (!searchedKeys.Contains("version-standard")) { return units; }
            if (referenceDS.Results.Cooling.Capacity_Asked > 0) { Crange = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)); }
            if (referenceDS.Results.Heating.Capacity_Asked > 0) { Hrange = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100), referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)); }
            FilteredUnits = Generic.FindUnitRange(unitCode, null, Crange, Hrange);
            if (FilteredUnits == null || FilteredUnits.Rows.Count == 0) { return units; }

            // The current option list is used as a template and mutated in place for each
            // candidate.
            List<string> unitOptions = unitConfig.GetChosenOptions();
            List<Envelope> heatEnvelopes;
            bool found = false;
            foreach (DataRow row in FilteredUnits.Rows)
            {
                // The size is written at position 0 of the option list, which the configuration
                // check and envelope lookups below then read.
                unitOptions[0] = row["Size"].ToString();
                foreach (string plumbing in unitConfig.GetKeyOptionList("plumbing"))
                {
                    unitOptions[unitConfig.GetKeyIndex("plumbing")] = plumbing;
                    // Reset for each plumbing option, so at most one application is accepted per
                    // size and plumbing pair.
                    found = false;
                    foreach (string application in unitConfig.GetKeyOptionList("application"))
                    {
                        // After a match the remaining applications are skipped, so the first valid
                        // application in option-list order wins.
                        if (found) { continue; }
                        unitOptions[unitConfig.GetKeyIndex("application")] = application;
                        // Combinations the engine rejects are skipped before any envelope is
                        // loaded.
                        if (!unitConfig.CheckConfiguration(unitOptions)) { continue; }
                        List<Envelope> coolEnvelopes = loadEnvelopes(unitOptions[unitConfig.GetKeyIndex("size")], unitOptions[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Cooling);
                        heatEnvelopes = loadEnvelopes(unitOptions[unitConfig.GetKeyIndex("size")], unitOptions[unitConfig.GetKeyIndex("application")], Generic.eCalcWhere.Heating);
                        // A unit is accepted only if the requested cooling and heating outlet
                        // temperatures both fall inside its envelopes' water ranges: x in cooling,
                        // y in heating.
                        if (coolEnvelopes.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) && heatEnvelopes.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                        {
                            // The display name is the unit name followed directly by every option
                            // value with no separator.
                            units.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", unitOptions.ToArray())));
                            found = true;
                        }
                    }
                }
            }

            return units;
        }
        /// <summary>
        /// Uses the same size threshold as the two-front-fan drawings in GetUnitData.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return unitConfig.IsSizeLessThan("100");
        }

        /// <summary>
        /// Returns null until a data set has been loaded. The plumbing key name is passed only when
        /// the plumbing option is not "°", the same value for which loadPlumbingData loads no
        /// pumps.
        /// </summary>
        public override PageDocument.Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null) { return null; }
            return Generic.GetTechnicalDocument(language, unitConfig, "model", DCPXon, DCPXon, false, ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature, ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature, ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), unitConfig.IsValue("plumbing", "°") ? null : "plumbing", ke.Results.Cooling.Pumps.Count, ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, mSystem_converter);
        }
        /// <summary>
        /// DCPXon comes from the last calcWorkingModes run, so the accessory note reflects the
        /// latest calculation; with warningOnly false no notes are produced.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> res = new List<baseElement>();
            if (ke == null) { return res; }
            if (warningOnly && DCPXon)
                res.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
            return res;
        }
        /// <summary>
        /// Clamps the cooling outlet control to the allowed range and publishes that range as the
        /// control's limits.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            // Locals shadow the fields so envelope-derived limits in checking mode never overwrite
            // the Setup values.
            double COOLING_WATER_OUT_MIN = this.COOLING_WATER_OUT_MIN;
            double COOLING_WATER_OUT_MAX = this.COOLING_WATER_OUT_MAX;
            double COOLING_WATER_OUT = this.COOLING_WATER_OUT;
            // Rounding to five decimals keeps values that differ only by floating-point noise from
            // being judged out of range.
            double value = Math.Round(tbox.value, 5);
            if (selType == Generic.eSelectionType.Checking)
            {
                // In checking mode the range spans all cooling envelopes: the smallest MinX and
                // the largest MaxX on the water-outlet axis.
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
                COOLING_WATER_OUT_MIN = envelopes.Min(envelope => envelope.MinX());
                COOLING_WATER_OUT_MAX = envelopes.Max(envelope => envelope.MaxX());
            }
            // Example in selection mode: 20 °C exceeds 18 °C, so the value is reset to the 7 °C
            // default and the limits stay −8..18.
            if (value < COOLING_WATER_OUT_MIN | value > COOLING_WATER_OUT_MAX) { tbox.value = COOLING_WATER_OUT; }
            tbox.minimum_value = COOLING_WATER_OUT_MIN;
            tbox.maximum_value = COOLING_WATER_OUT_MAX;
        }
        /// <summary>
        /// Fills cooling and heating inputs from catalogue data and reference conditions, runs the
        /// air-to-water model on ke, then adds part-load and IPLV results unless speed mode is
        /// selected.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo CoolInfo = new AirToWater.UnitInfo();
            AirToWater calc;
            AirToWater.UnitInfo HeatInfo = new AirToWater.UnitInfo();
            CoolInfo.Capacity = ke.GeneralData.Cooling.Capacity;
            CoolInfo.Power = ke.GeneralData.Cooling.Power;
            CoolInfo.Current = ke.GeneralData.Cooling.Current;
            CoolInfo.Air_temperature = COOLING_AIR;
            CoolInfo.WaterOut_temperature = COOLING_WATER_OUT;
            CoolInfo.DT = COOLING_WATER_DT; CoolInfo.DT_min = COOLING_WATER_DT_MIN; CoolInfo.DT_max = COOLING_WATER_DT_MAX;
            CoolInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            CoolInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            CoolInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            // Polynomial coefficients are loaded before calc.Run, so loadPolyData reads the air
            // temperatures already stored in ke.Results from earlier data, not from this run.
            CoolInfo.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            CoolInfo.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            CoolInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling);
            HeatInfo.Capacity = ke.GeneralData.Heating.Capacity;
            HeatInfo.Power = ke.GeneralData.Heating.Power;
            HeatInfo.Current = ke.GeneralData.Heating.Current;
            HeatInfo.Air_temperature = HEATING_AIR;
            HeatInfo.WaterOut_temperature = HEATING_WATER_OUT;
            HeatInfo.DT = HEATING_WATER_DT; HeatInfo.DT_min = HEATING_WATER_DT_MIN; HeatInfo.DT_max = HEATING_WATER_DT_MAX;
            HeatInfo.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            HeatInfo.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            HeatInfo.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;
            HeatInfo.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            HeatInfo.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            HeatInfo.envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
            // The second and fourth arguments are passed as null for this unit.
            calc = new AirToWater(CoolInfo, null, HeatInfo, null, nominalVolt, unitVolt, ke.CalculationRule);
            calc.SkipStatusOnErrors = SkipStatusOnErrors;
            // Run writes the results into ke; its messages are appended, never replacing earlier
            // ones such as a pump mismatch.
            calc.Run(ke);
            DCPXon = calc.IsDCPactive;
            ke.Messages.AddRange(calc.Messages);
            // Speed mode stops here, leaving part-load data and IPLV untouched.
            if (CalculationMode == SelectionCalculationMode.Speed) { return; }
            Tuple<string, string> cool_key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> heat_key = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                // A first part-load point without a water DT takes the full-load water flow.
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0) { ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow; }
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), cool_key.Item1, cool_key.Item2, ke.Results.Cooling.PartLoadData, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1, ke.Results.Cooling.Pumps.DeepCopy(), partLoad.OperatingMode.Cooling, ke.CalculationRule);
                // A 100 % point is overwritten with the full-load results so the table matches the
                // main figures.
                if (ke.Results.Cooling.PartLoadData[0].Load == 100) { ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity; ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power; ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP(); }
            }
            if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
            {
                if (ke.Results.Heating.PartLoadData[0].WaterDT == 0) { ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow; }
                part_load.Calculate(unitCode, unitConfig.GetKey("size"), heat_key.Item1, heat_key.Item2, ke.Results.Heating.PartLoadData, ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power, HEATING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, 1, ke.Results.Heating.Pumps.DeepCopy(), Aldenex.ChillerSelector.partLoad.OperatingMode.Heating, ke.CalculationRule);
                // For heating the EER field also receives COP(), as for cooling.
                if (ke.Results.Heating.PartLoadData[0].Load == 100) { ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity; ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power; ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP(); }
            }
            // IPLV is calculated for cooling only and runs even when the cooling status is false,
            // using the 50 Hz AHRI rule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(unitCode, unitConfig.GetKey("size"), cool_key.Item1, cool_key.Item2, ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT, ke.GeneralData.WaterExchanger.Kcoefficient, ke.Results.Cooling.Pumps.DeepCopy(), Generic.AHRI_RULE_FOR_50HZ);
        }
        /// <summary>
        /// Coefficients are looked up by size and model key, using the air dry-bulb temperature of
        /// the matching mode; types other than the four capacity and absorbed types get NaN.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double temperature;
            // The cooling mode here has no effect, since PolynomialSearchKeys ignores the mode.
            Tuple<string, string> key = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    temperature = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.HeatingCapacity:
                case Generic.ePolyType.HeatingAbsorbed:
                    temperature = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                default:
                    temperature = double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), key.Item1, key.Item2, unitType, 0, temperature);
        }
        /// <summary>
        /// Plumbing "°" means no pump kit, so pumps and currents stay as loaded.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "°")) { return; }
            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating gets a deep copy so pump changes in one mode do not appear in the other.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();
            foreach (pumpData item in ke.Results.Cooling.Pumps)
            {
                // Each pump's maximum current is added only to nonzero totals, e.g. FLA 40 A with
                // two 2.5 A pumps becomes 45 A, while a 0 stays 0.
                if (ke.GeneralData.Electrics.FLA > 0) { ke.GeneralData.Electrics.FLA += item.MaximumInputCurrent; }
                if (ke.GeneralData.Electrics.LRA > 0) { ke.GeneralData.Electrics.LRA += item.MaximumInputCurrent; }
            }
            // The message is not clearable, so it stays in ke.Messages across recalculations.
            if (!ke.Results.hasPumps()) { ke.Messages.Add(new Generic.CalculationMessage { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false }); }
        }
        /// <summary>
        /// Uses the engine's current size, with the application option serving as the envelope
        /// version key.
        /// </summary>
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return loadEnvelopes(unitConfig.GetKey("size"), unitConfig.GetKey("application"), operationMode);
        }
        private List<Aldenex.ChillerSelector.Calculator.Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(unitCode, unitSize, unitVersion, operationMode);
        }
        /// <summary>
        /// The type indexes into the generic diagram for this size and database version; only index
        /// 0 (ESEER) is requested here.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            double[] diagram = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), Generic.BuildDbVersion(unitConfig.GetKey("plumbing"), unitConfig.GetKey("power_supply")), "0", "0");
            return diagram[type];
        }
    }
}
