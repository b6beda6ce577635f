/*
 * Configures selection and rating for a reversible air-to-water heat pump on top of _Base. Init
 * binds a ConfigEngine, either created here from the unit code or linked from the caller, and
 * Setup fixes the control limits and default rating points. GetUnitData caches the last commercial
 * code in oldComCode; on a new code it parses options, picks the supply voltage, loads database
 * values into the shared data set ke and sets reference points, then calcWorkingModes feeds an
 * AirToWater worker and the part-load calculation. UpdateOptions clamps four input controls, and
 * TechnicalDocument and GetNotes read ke, so they give nothing until GetUnitData has run.
 */
namespace Selection.air_to_water
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Aldenex.ChillerSelector;
    using static Aldenex.ChillerSelector.Calculator;
    using Aldenex.Configurator;
    using zentaVio;
    using ConfigEngine = Aldenex.Configurator.ConfigEngine;
    using PageDocument;
    using static PageDocument.Document;

    class NYGM_2310_60HZ_HP : _Base
    {
        #region Class variables

        /// <summary>
        /// Supply voltage picked in GetUnitData from the power_supply option; every branch there
        /// sets nominalVolt to the same value, and both go to the AirToWater worker.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking mode replaces the fixed control limits with limits read from the loaded
        /// envelopes.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Commercial code whose data currently sits in ke; empty means nothing is cached, so the
        /// next GetUnitData call reloads from the database.
        /// </summary>
        private string oldComCode = string.Empty;

        #endregion

        #region Class constructor

        /// <summary>
        /// Creates an engine owned by this object; with isEngineLinked false, later calls write the
        /// commercial code into it themselves. BindToMatches is set only for checking selections.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code;
            this.selType = sel_type;

            this.unitConfig = new ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = (sel_type == Generic.eSelectionType.Checking);
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;
            Setup();
        }

        /// <summary>
        /// Reuses the caller's engine, whose commercial code this class then never overwrites;
        /// selType becomes the enum value 1 when BindToMatches is set, else 0.
        /// </summary>
        public override void Init(Aldenex.Configurator.ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode;
            this.selType = (Generic.eSelectionType)(engine.BindToMatches ? 1 : 0);

            this.unitConfig = engine;
            this.isEngineLinked = true;
            Setup();
        }

        /// <summary>
        /// Shared by both Init overloads, so each Init gets a fresh part_load object. The _MIN/_MAX
        /// pairs bound the input controls outside checking mode; the plain values are the reference
        /// points used in GetUnitData and calcWorkingModes.
        /// </summary>
        private void Setup()
        {
            this.part_load = new Aldenex.ChillerSelector.partLoad();

#region AHRI's limitations

            this.COOLING_AIR_MIN = -10.0;
            this.COOLING_AIR_MAX = 46.11112;
            this.COOLING_AIR = 35.0;

            this.COOLING_WATER_OUT_MIN = -6.0;
            this.COOLING_WATER_OUT_MAX = 18.0;
            this.COOLING_WATER_OUT = 6.67;
            this.COOLING_WATER_DT_MIN = 3.0;
            this.COOLING_WATER_DT_MAX = 10.0;
            this.COOLING_WATER_DT = 5.56;

            this.HEATING_AIR_MIN = -20.0;
            this.HEATING_AIR_MAX = 42.0;
            this.HEATING_AIR = 8.33;

            this.HEATING_WATER_OUT_MIN = 25.0;
            this.HEATING_WATER_OUT_MAX = 65.0;
            this.HEATING_WATER_OUT = 48.89;
            this.HEATING_WATER_DT_MIN = 3.0;
            this.HEATING_WATER_DT_MAX = 10.0;
            this.HEATING_WATER_DT = 5.96;

            this.RECOVERY_WATER_OUT_MIN = 40.0;
            this.RECOVERY_WATER_OUT_MAX = 65.0;
            this.RECOVERY_WATER_OUT = 45.0;
            this.RECOVERY_WATER_DT_MIN = 3.0;
            this.RECOVERY_WATER_DT_MAX = 15.0;
            this.RECOVERY_WATER_DT = 5.0;

            #endregion

            this.UnitInfo.Family = UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            this.UnitInfo.DisableEN14511 = true;

            UnitInfo.IsGasReversible = true;
        }

        #endregion

        #region Class overridden methods

        /// <summary>
        /// Returns false on parse, load or cached-message failure, otherwise true unless the
        /// calculated messages hold errors; unitDS always leaves holding ke when the method gets
        /// past the early returns.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as last time: the database is not read again and the cached ke is
            // refreshed from the caller's data set, keeping pump data, before recalculating.
            if (this.oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref this.ke);
                    // Messages left in ke after the copy are passed to the caller and stop the
                    // call before any calculation.
                    if (this.ke.Messages.Count > 0)
                    {
                        unitDS.Messages = this.ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // ke takes the caller's data set, so every later step fills the object that is
                // handed back at the end.
                this.ke = unitDS;
                // Stored before loading; a code that fails to parse or to load clears it again, so
                // the next call with the same code loads it again.
                this.oldComCode = unitDS.CommercialCode;

                if (!this.isEngineLinked)
                    this.unitConfig.CommercialCode = this.ke.CommercialCode;

                // Reading the size key is what reveals a parsing error; the check must follow it,
                // before ClearData wipes ke.
                this.ke.UnitSize = this.unitConfig.GetKey("size");
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    this.oldComCode = string.Empty;
                    return false;
                }

                this.ke.ClearData();

                this.ke.rateItaly = this.unitConfig.UnitRateIta;
                this.ke.rateForeign = this.unitConfig.UnitRateExp;

                // Option codes "6", "8" and "9" give 230, 575 and 208 V; any other code, including
                // an empty one, gives 460 V. Example: "8" sets unitVolt and nominalVolt to 575.
                switch (this.unitConfig.GetKey("power_supply"))
                {
                    case "6":
                        this.unitVolt = 230;
                        this.nominalVolt = 230;
                        break;
                    case "8":
                        this.unitVolt = 575;
                        this.nominalVolt = 575;
                        break;
                    case "9":
                        this.unitVolt = 208;
                        this.nominalVolt = 208;
                        break;
                    default:
                        this.unitVolt = 460;
                        this.nominalVolt = 460;
                        break;
                }

                // Version keys combine model, fan group, power supply, plant type and heat
                // recovery; a heat_recovery value of "°" sends an empty recovery version. A failed
                // load clears oldComCode so the same code is retried next time.
                if (!this.ke.LoadValues(
                    Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("power_supply")),
                    Generic.BuildDbVersion(this.unitConfig.GetKey("fan_group"), this.unitConfig.GetKey("power_supply")),
                    Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("plant_type")),
                    this.unitConfig.IsValue("heat_recovery", "°") ? "" : Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("heat_recovery")),
                    this.unitConfig.GetKey("heat_recovery"),
                    this.unitConfig.GetKey("model"),
                    Generic.BuildDbVersion(this.unitConfig.GetKey("model"), this.unitConfig.GetKey("fan_group"), this.unitConfig.GetKey("power_supply")),
                    string.Empty,
                    this.unitConfig.GetKey("fan_group"),
                    string.Empty))
                { this.oldComCode = string.Empty; return false; }

                // Inlet water is derived from the outlet and DT: cooling 6.67 + 5.56 = 12.23,
                // heating 48.89 - 5.96 = 42.93; heating wet bulb is dry bulb minus 1, so 8.33
                // gives 7.33.
                this.ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                this.ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                this.ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                this.ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                this.ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1.0;
                this.ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                this.ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // The "_SP" suffix is added only when the technical space data is not empty.
                this.ke.GeneralData.Dimensions.DrawingName = string.Format(@"MonoVBlockHighElBox{0}.jpg", (this.ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP"));
            }

            // Runs on both branches, so a cached code is still recalculated with the caller's
            // current inputs.
            if (CalculateToo)
                this.calcWorkingModes();

            unitDS = this.ke;

            return !this.ke.Messages.HasErrors();
        }

        /// <summary>
        /// Controls are read by position: 0 cooling air, 1 cooling water out, 2 heating air, 3
        /// heating water out; a list shorter than four makes the List indexer throw.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
                this.unitConfig.CommercialCode = commercial_code;

            this.UpdateCoolTBS(ctrls[0]);
            this.UpdateCoolTWout(ctrls[1]);
            this.UpdateHeatTBS(ctrls[2]);
            this.UpdateHeatTWout(ctrls[3]);
        }

        /// <summary>
        /// The mode argument is not used: the result is always "H" plus the model key. An empty
        /// pair comes back when Init has not run or, for an unlinked engine, when the code fails to
        /// parse.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (this.unitCode == null || this.unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                    return Tuple.Create(string.Empty, string.Empty);
            }

            string operation_mode = @"H";
            string unit_version = this.unitConfig.GetKey("model");

            return Tuple.Create(operation_mode, unit_version);
        }

        /// <summary>
        /// For an unlinked engine the code is assigned first, so the comparison always matches and
        /// local envelopes are returned; only a linked engine holding another code falls back to
        /// the base, without the extra parameters.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!this.isEngineLinked)
                this.unitConfig.CommercialCode = commercialCode;
            if (this.unitConfig.CommercialCode == commercialCode)
                return this.loadEnvelopes(mode);

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Candidate units are returned as pairs of unit code and unit name followed by all chosen
        /// options joined together.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();

            List<string> check_keys = new List<string>();
            Tuple<int, int> cool_range = new Tuple<int, int>(0, 0);
            Tuple<int, int> heat_range = new Tuple<int, int>(0, 0);

            // Only the "air_heatpump" search key produces results; any other search gets an empty
            // list.
            if (!searchedKeys.Contains("air_heatpump"))
                return result;

            System.Data.DataTable dt;
            // Each range is the asked capacity scaled by one minus and one plus the tolerance
            // percentage; a non-positive asked capacity leaves the range at (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                cool_range = new Tuple<int, int>(
                    referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100)
                );

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                heat_range = new Tuple<int, int>(
                    referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100),
                    referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100)
                );

            // check_keys is still empty here, so the range search filters by capacity only.
            dt = Generic.FindUnitRange(this.unitCode, check_keys.ToArray(), cool_range, heat_range);
            if (dt == null || dt.Rows.Count == 0)
                return result;

            var opts = this.unitConfig.GetChosenOptions();
            List<Envelope> envC;
            List<Envelope> envH;
            // opts is reused across rows: slot 0 is overwritten with each row's size, so slot 0 is
            // taken to hold the size option. Application and model still come from the current
            // configuration.
            foreach (System.Data.DataRow row in dt.Rows)
            {
                opts[0] = row["Size"].ToString();
                if (this.unitConfig.CheckConfiguration(opts))
                {
                    envC = this.loadEnvelopes(opts[this.unitConfig.GetKeyIndex("size")],
                        Generic.BuildDbVersion(this.unitConfig.GetKey("application"), this.unitConfig.GetKey("model")),
                        Generic.eCalcWhere.Cooling);

                    envH = this.loadEnvelopes(opts[this.unitConfig.GetKeyIndex("size")],
                         Generic.BuildDbVersion(this.unitConfig.GetKey("application"), this.unitConfig.GetKey("model")),
                         Generic.eCalcWhere.Heating);

                    // Cooling envelopes carry water outlet on the X axis and heating envelopes on
                    // the Y axis, matching UpdateCoolTWout and UpdateHeatTWout.
                    if (envC.IsInRangeOfXaxis((float)referenceDS.Results.Cooling.WaterExchanger.OutletTemperature) &&
                      envH.IsInRangeOfYaxis((float)referenceDS.Results.Heating.WaterExchanger.OutletTemperature))
                        result.Add(Tuple.Create(this.unitConfig.UnitCode, this.unitConfig.UnitName + String.Join("", opts.ToArray())));
                }
            }

            return result;
        }

        /// <summary>
        /// Reported for every configuration of this unit.
        /// </summary>
        public override bool hasFanSpeedControl()
        {
            return true;
        }

        /// <summary>
        /// Returns null until GetUnitData has set ke; all figures come from the last calculation
        /// stored there.
        /// </summary>
        public override Document.Paragraph[] TechnicalDocument(string language = null)
        {
            if (this.ke == null || this.unitConfig == null)
                return null;

            return Generic.GetTechnicalDocument(language, this.unitConfig, "model", false, false, false,
                    this.ke.Results.Cooling.Capacity, this.ke.Results.Cooling.AirExchanger.DryTemperature, this.ke.Results.Cooling.WaterExchanger.InletTemperature, this.ke.Results.Cooling.WaterExchanger.OutletTemperature,
                    this.ke.Results.Heating.Capacity, this.ke.Results.Heating.AirExchanger.DryTemperature, this.ke.Results.Heating.AirExchanger.WetTemperature, this.ke.Results.Heating.WaterExchanger.InletTemperature, this.ke.Results.Heating.WaterExchanger.OutletTemperature,
                    this.ke.GeneralData.CoolingCircuit.CircuitNumber, this.ke.GeneralData.CoolingCircuit.CompressorNumber, this.ke.GeneralData.Cooling.AirExchanger.Number, this.ke.GeneralData.WaterExchanger.Connections(),
                    null, 0, 0, 0.0, 0, 0.0,
                    this.mSystem_converter);
        }

        /// <summary>
        /// Empty list when ke is not set. The warnings-only branch adds a note when heat recovery
        /// option "D" is chosen but recovery is not active, for example after calcWorkingModes
        /// switched it off for a cool air temperature.
        /// </summary>
        public override List<Document.baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<Document.baseElement> list = new List<Document.baseElement>();
            if (this.ke == null)
                return list;

            if (warningOnly)
            {
                if (this.unitConfig.IsValue("heat_recovery", "D"))
                {
                    if (!this.ke.Results.Recovery.ToDo)
                        list.Add(new Document.FormattedText(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_NoRecoveryCapacity", language)));
                }
            }
            else
            {
                // Same diagram as GetEfficiencyRatio, whose element 0 is the value stored as IPLV;
                // elements 1 to 4 feed the four table rows, so the array needs at least five
                // entries.
                double[] effValues = Generic.LoadGenericDiagram(this.unitCode,
                                        this.unitConfig.GetKey("size"),
                                        this.unitConfig.GetKey("model"),
                                        "0",
                                        "0");

                // The table is left out when any of the four step values is zero.
                if (effValues[1] != 0 && effValues[2] != 0 && effValues[3] != 0 && effValues[4] != 0)
                {
                    FloatingDot dot = new FloatingDot();
                    dot.SetConversions(this.mSystem_converter);
                    dot.SetLocalization(language);
                    dot.ParseCertifications(this.ke.Certifications);
                    Document.TableRow row;
                    Document.Table table = new Document.Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));

                    table.Margin = new System.Windows.Forms.Padding(0, 0, 0, 25);
                    table.BorderedRows = true;
                    table.ShowHeaderText = true;

                    table.Columns.Add(new Document.TableTextColumn("step", 25, System.Drawing.StringAlignment.Center));
                    table.Columns.Add(new Document.TableTextColumn("air", 25, System.Drawing.StringAlignment.Center));
                    table.Columns.Add(new Document.TableTextColumn("weight", 25, System.Drawing.StringAlignment.Center));
                    table.Columns.Add(new Document.TableTextColumn("eer", 25, System.Drawing.StringAlignment.Center));

                    table.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    table.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    // Converting 1.0 only serves to obtain the unit symbol for the column header;
                    // the same is done for EER below.
                    dot.Convert(1.0, zentaVio.FloatingDot.Units.AirTemperature);
                    table.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    table.Columns[1].HeaderUnit = dot.Symbol;

                    table.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    table.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);

                    dot.Convert(1.0, zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    table.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    table.Columns[3].HeaderUnit = dot.Symbol;

                    // Four fixed rows for 100, 75, 50 and 25 percent load; their weights 1 + 42 +
                    // 45 + 12 add up to 100.
                    row = table.NewRow();
                    row[0].Cell.Add("100");
                    dot.Convert(35.0, zentaVio.FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dot.ToString());
                    row[2].Cell.Add("1");
                    dot.Convert(effValues[1], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dot.ToString());
                    table.Rows.Add(row);

                    row = table.NewRow();
                    row[0].Cell.Add("75");
                    dot.Convert(26.65, zentaVio.FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dot.ToString());
                    row[2].Cell.Add("42");
                    dot.Convert(effValues[2], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dot.ToString());
                    table.Rows.Add(row);

                    row = table.NewRow();
                    row[0].Cell.Add("50");
                    dot.Convert(18.35, zentaVio.FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dot.ToString());
                    row[2].Cell.Add("45");
                    dot.Convert(effValues[3], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dot.ToString());
                    table.Rows.Add(row);

                    row = table.NewRow();
                    row[0].Cell.Add("25");
                    dot.Convert(12.8, zentaVio.FloatingDot.Units.AirTemperature);
                    row[1].Cell.Add(dot.ToString());
                    row[2].Cell.Add("12");
                    dot.Convert(effValues[4], zentaVio.FloatingDot.Units.CoolingCOP_chiller);
                    row[3].Cell.Add(dot.ToString());
                    table.Rows.Add(row);

                    list.Add(table);
                }
            }

            return list;
        }

        #endregion

        #region Class private methods

        /// <summary>
        /// Checking mode takes the limits from the Y axis of the cooling envelopes, which must not
        /// be empty, as Min and Max throw on an empty sequence.
        /// </summary>
        private void UpdateCoolTBS(control_item tbox)
        {
            double low = COOLING_AIR_MIN;
            double high = COOLING_AIR_MAX;
            double val = COOLING_AIR;
            // Rounding to five decimals keeps float noise at a limit from resetting the value.
            var tempValue = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var engs = this.loadEnvelopes(Generic.eCalcWhere.Cooling);
                low = engs.Min(envelope => envelope.MinY());
                high = engs.Max(envelope => envelope.MaxY());
            }

            // An out-of-range value is reset to the default, not clamped: with limits -10 to
            // 46.11112, an entry of 50 becomes 35.
            if (tempValue < low || tempValue > high)
                tbox.value = val;

            tbox.minimum_value = low;
            tbox.maximum_value = high;
        }

        /// <summary>
        /// Heating envelopes carry air temperature on the X axis, the opposite of cooling.
        /// </summary>
        private void UpdateHeatTBS(control_item tbox)
        {
            double low = HEATING_AIR_MIN;
            double high = HEATING_AIR_MAX;
            double val = HEATING_AIR;
            var tempValue = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var engs = this.loadEnvelopes(Generic.eCalcWhere.Heating);
                low = engs.Min(envelope => envelope.MinX());
                high = engs.Max(envelope => envelope.MaxX());
            }

            if (tempValue < low || tempValue > high)
                tbox.value = val;

            tbox.minimum_value = low;
            tbox.maximum_value = high;
        }

        /// <summary>
        /// Unlike the other three updates, the raw value is compared without rounding.
        /// </summary>
        private void UpdateCoolTWout(control_item tbox)
        {
            double low = COOLING_WATER_OUT_MIN;
            double high = COOLING_WATER_OUT_MAX;
            double val = COOLING_WATER_OUT;

            if (selType == Generic.eSelectionType.Checking)
            {
                // For application "Z" the limits come from the X axis of the cooling envelopes and
                // the default becomes the upper limit; otherwise checking only raises the lower
                // limit to 4.0. Example: 3.5 in checking mode without "Z" resets to 6.67.
                if (this.unitConfig.IsValue("application", "Z"))
                {
                    var engs = this.loadEnvelopes(Generic.eCalcWhere.Cooling);
                    low = engs.Min(envelope => envelope.MinX());
                    high = engs.Max(envelope => envelope.MaxX());
                    val = high;
                }
                else
                    low = 4.0;
            }

            if (tbox.value < low || tbox.value > high)
                tbox.value = val;

            tbox.minimum_value = low;
            tbox.maximum_value = high;
        }

        /// <summary>
        /// Limits in checking mode come from the Y axis of the heating envelopes; an out-of-range
        /// value returns to HEATING_WATER_OUT.
        /// </summary>
        private void UpdateHeatTWout(control_item tbox)
        {
            double low = HEATING_WATER_OUT_MIN;
            double high = HEATING_WATER_OUT_MAX;
            double val = HEATING_WATER_OUT;
            var tempValue = Math.Round(tbox.value, 5);

            if (selType == Generic.eSelectionType.Checking)
            {
                var engs = this.loadEnvelopes(Generic.eCalcWhere.Heating);
                low = engs.Min(envelope => envelope.MinY());
                high = engs.Max(envelope => envelope.MaxY());
            }

            if (tempValue < low || tempValue > high)
                tbox.value = val;

            tbox.minimum_value = low;
            tbox.maximum_value = high;
        }

        /// <summary>
        /// Needs ke loaded by GetUnitData, since every input comes from its general data and
        /// results.
        /// </summary>
        private void calcWorkingModes()
        {
            AirToWater.UnitInfo mainUnitInfo = new AirToWater.UnitInfo();
            AirToWater.UnitInfo heatingUnitInfo = new AirToWater.UnitInfo();
            AirToWater.UnitInfo recoveryUnitInfo = new AirToWater.UnitInfo();

            // Cooling inputs pair the unit's nominal data with the fixed reference temperatures
            // and DT limits; polynomials and envelopes are looked up with the current air
            // temperatures in ke.
            mainUnitInfo.Capacity = this.ke.GeneralData.Cooling.Capacity;
            mainUnitInfo.Power = this.ke.GeneralData.Cooling.Power;
            mainUnitInfo.Current = this.ke.GeneralData.Cooling.Current;
            mainUnitInfo.Air_temperature = COOLING_AIR;
            mainUnitInfo.WaterOut_temperature = COOLING_WATER_OUT;
            mainUnitInfo.DT = COOLING_WATER_DT;
            mainUnitInfo.DT_min = COOLING_WATER_DT_MIN;
            mainUnitInfo.DT_max = COOLING_WATER_DT_MAX;
            mainUnitInfo.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient;
            mainUnitInfo.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            mainUnitInfo.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;
            mainUnitInfo.coeff_capacity = this.loadPolyData(Generic.ePolyType.CoolingCapacity);
            mainUnitInfo.coeff_power = this.loadPolyData(Generic.ePolyType.CoolingAbsorbed);
            mainUnitInfo.envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling);

            heatingUnitInfo.Capacity = this.ke.GeneralData.Heating.Capacity;
            heatingUnitInfo.Power = this.ke.GeneralData.Heating.Power;
            heatingUnitInfo.Current = this.ke.GeneralData.Heating.Current;
            heatingUnitInfo.Air_temperature = HEATING_AIR;
            heatingUnitInfo.WaterOut_temperature = HEATING_WATER_OUT;
            heatingUnitInfo.DT = HEATING_WATER_DT;
            heatingUnitInfo.DT_min = HEATING_WATER_DT_MIN;
            heatingUnitInfo.DT_max = HEATING_WATER_DT_MAX;
            // Heating uses the second water exchanger coefficient but the same minimum and maximum
            // flows as cooling.
            heatingUnitInfo.Kcoefficient = this.ke.GeneralData.WaterExchanger.Kcoefficient2;
            heatingUnitInfo.Qmin = this.ke.GeneralData.WaterExchanger.MinimumFlow;
            heatingUnitInfo.Qmax = this.ke.GeneralData.WaterExchanger.MaximumFlow;
            heatingUnitInfo.coeff_capacity = this.loadPolyData(Generic.ePolyType.HeatingCapacity);
            heatingUnitInfo.coeff_power = this.loadPolyData(Generic.ePolyType.HeatingAbsorbed);
            heatingUnitInfo.envelopes = this.loadEnvelopes(Generic.eCalcWhere.Heating);

            // Recovery inputs are filled only when recovery is requested; otherwise an empty
            // UnitInfo goes to the worker.
            if (this.ke.Results.Recovery.ToDo)
            {
                recoveryUnitInfo.coeff_capacity = this.loadPolyData(Generic.ePolyType.PartialRecoveryCapacity);

                // The recovery polynomial is loaded first, then recovery is switched off when the
                // cooling dry-bulb air is below 20: 18 gives false, 20 keeps it true.
                this.ke.Results.Recovery.ToDo = (this.ke.Results.Cooling.AirExchanger.DryTemperature >= 20);
                recoveryUnitInfo.Capacity = this.ke.GeneralData.Recovery.Capacity;
                recoveryUnitInfo.Power = this.ke.GeneralData.Recovery.Power;
                recoveryUnitInfo.WaterOut_temperature = RECOVERY_WATER_OUT;
                recoveryUnitInfo.DT = RECOVERY_WATER_DT;
                recoveryUnitInfo.DT_min = RECOVERY_WATER_DT_MIN;
                recoveryUnitInfo.DT_max = RECOVERY_WATER_DT_MAX;
                recoveryUnitInfo.Kcoefficient = this.ke.GeneralData.RecoveryExchanger.Kcoefficient;
                recoveryUnitInfo.Qmin = this.ke.GeneralData.RecoveryExchanger.MinimumFlow;
                recoveryUnitInfo.Qmax = this.ke.GeneralData.RecoveryExchanger.MaximumFlow;
            }

            // The second slot is passed as null; the worker writes its results into ke, and its
            // messages are appended after it runs.
            var worker = new Aldenex.ChillerSelector.AirToWater(mainUnitInfo, null, heatingUnitInfo, recoveryUnitInfo, this.nominalVolt, this.unitVolt, this.ke.CalculationRule);
            worker.IsVBlock = true;
            worker.SkipStatusOnErrors = SkipStatusOnErrors;
            worker.Run(this.ke);

            this.DCPXon = worker.IsDCPactive;
            this.ke.Messages.AddRange(worker.Messages);

            // Element 0 of the generic diagram is stored as IPLV even in quick mode, which returns
            // right after.
            this.ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            if (this.CalculationMode == SelectionCalculationMode.QuickAHRI)
                return;

            // Both key pairs are identical, since PolynomialSearchKeys ignores the mode.
            var keys110 = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);
            var keys210 = this.PolynomialSearchKeys(partLoad.OperatingMode.Heating, this.unitConfig.CommercialCode);

            // Row 0 of the part-load data is set to full-load capacity and power before the
            // part-load pass; the pumps are handed over through DeepCopy.
            if (this.ke.Results.Cooling.PartLoadData.Count > 0)
            {
                this.ke.Results.Cooling.PartLoadData[0].Capacity = this.ke.GeneralData.Cooling.Capacity;
                this.ke.Results.Cooling.PartLoadData[0].Power = this.ke.GeneralData.Cooling.Power;
                this.part_load.Calculate4AHRI(this.unitCode, this.unitConfig.GetKey("size"), keys110.Item1, keys110.Item2,
                    this.ke.Results.Cooling.PartLoadData, this.ke.GeneralData.WaterExchanger.Kcoefficient, this.ke.Results.Cooling.Pumps.DeepCopy<List<pumpData>>(), partLoad.OperatingMode.Cooling);
            }

            if (this.ke.Results.Heating.PartLoadData.Count > 0)
            {
                this.ke.Results.Heating.PartLoadData[0].Capacity = this.ke.GeneralData.Heating.Capacity;
                this.ke.Results.Heating.PartLoadData[0].Power = this.ke.GeneralData.Heating.Power;
                this.part_load.Calculate4AHRI(this.unitCode, this.unitConfig.GetKey("size"), keys210.Item1, keys210.Item2,
                    this.ke.Results.Heating.PartLoadData, this.ke.GeneralData.WaterExchanger.Kcoefficient2, this.ke.Results.Heating.Pumps.DeepCopy<List<pumpData>>(), partLoad.OperatingMode.Heating);
            }
        }

        /// <summary>
        /// The air temperature is the calculated dry bulb for the matching mode, with recovery
        /// using the cooling one; an unknown type passes NaN. Cooling keys serve every type, which
        /// matches heating since the keys do not depend on mode.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double air;
            var keys110 = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, this.unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    air = this.ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.HeatingCapacity:
                case Generic.ePolyType.HeatingAbsorbed:
                    air = this.ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.PartialRecoveryCapacity:
                    air = this.ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                default:
                    air = Double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(this.unitCode, this.unitConfig.GetKey("size"), keys110.Item1, keys110.Item2,
                            unitType, 0, air);
        }

        /// <summary>
        /// Envelopes for the current size, with a version built from application and model.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return this.loadEnvelopes(this.unitConfig.GetKey("size"), Generic.BuildDbVersion(this.unitConfig.GetKey("application"), this.unitConfig.GetKey("model")), operationMode);
        }

        private List<Envelope> loadEnvelopes(string unitSize, string unitVersion, Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(this.unitCode, unitSize, unitVersion, operationMode);
        }

        /// <summary>
        /// Element 0 of the diagram with curve type "0" and second type "0"; GetNotes reads
        /// elements 1 to 4 of the same data.
        /// </summary>
        private double GetEfficiencyRatio()
        {
            return this.GetEfficiencyData(@"0", @"0")[0];
        }

        private double[] GetEfficiencyData(string curve_type, string sp_type)
        {
            return Generic.LoadGenericDiagram(this.unitCode, this.unitConfig.GetKey("size"), this.unitConfig.GetKey("model"), curve_type, sp_type);
        }

        #endregion
    }
}
