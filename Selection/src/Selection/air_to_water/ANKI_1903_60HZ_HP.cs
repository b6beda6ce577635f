/*
 * Wraps one reversible air-to-water heat pump model for a chiller selection tool, built on a
 * configuration engine that parses commercial codes. One of the Init overloads must run first:
 * each sets the unit code and engine and then calls Setup, which fixes the design limits and
 * reference temperatures. GetUnitData loads catalogue values for a code into the cached data set
 * ke. It then adds pump data and runs the cooling and heating calculation, which uses polynomial
 * coefficients, envelopes and part-load figures read through Generic. The other overrides reuse
 * the same engine and ke, so they reflect the last loaded code.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.AirToWater;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    class ANKI_1903_60HZ_HP : _Base
    {
        /// <summary>
        /// Both voltages are set to 230 only when GetUnitData loads a new code, and they stay zero
        /// until then; pump lookup and the AirToWater run read them.
        /// </summary>
        int unitVolt;
        int nominalVolt;
        Generic.eSelectionType selType;
        /// <summary>
        /// Commercial code whose values were last loaded into ke. GetUnitData compares against it
        /// to skip reloading the catalogue.
        /// </summary>
        string oldComCode = string.Empty;

        #region overrides

        #region Initialization

        /// <summary>
        /// The ".NA" suffix is stripped from unitCode only; the engine is built from the full code.
        /// BindToMatches is true only for a Checking selection.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            unitCode = unit_code.Replace(".NA", string.Empty);
            selType = sel_type;
            unitConfig = new ConfigEngine(unit_code);
            unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            unitConfig.CommercialCode = commercial_code;
            isEngineLinked = false;

            Setup();
        }

        /// <summary>
        /// For a shared engine, the selection type is derived back from its BindToMatches flag.
        /// isEngineLinked is set true, so later calls never write a commercial code into that
        /// engine.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            unitCode = engine.UnitCode.Replace(".NA", string.Empty);
            selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Combinations;
            unitConfig = engine;
            isEngineLinked = true;

            Setup();
        }

        /// <summary>
        /// Must run after unitCode and unitConfig are assigned, because the heating water step
        /// reads the size key and the unit code. Both Init overloads keep that order.
        /// </summary>
        void Setup()
        {
            part_load = new partLoad();

            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;
            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 20;
            COOLING_WATER_OUT = 6.7;
            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5.5;

            HEATING_AIR_MIN = -20;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 8.3;
            HEATING_WATER_OUT_MIN = 35;
            HEATING_WATER_OUT_MAX = 60;
            HEATING_WATER_OUT = 48.9;
            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            // Heating step comes from catalogue data per size, falling back to 5. The other limits
            // are fixed for every size.
            HEATING_WATER_DT = getHeatingNominalThermalStep(unitConfig.GetKey("size"));

            UnitInfo.Family = Aldenex.ChillerSelector.Calculator.UnitInfos.Families.AirCondensed;
            UnitInfo.Type = Aldenex.ChillerSelector.Calculator.UnitInfos.Types.CoolingAndHeating;
            UnitInfo.IsGasReversible = true;
            UnitInfo.DisableEN14511 = true;
        }

        #endregion

        #region Standard data

        /// <summary>
        /// Returns true only when the data set carries no error messages. The caller's reference is
        /// replaced by ke on exit, so later calls share that object.
        /// </summary>
        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the last successful load: the catalogue is not read again. Only the
            // stored data is passed back, and the calculation is repeated if asked.
            if (oldComCode == unitDS.CommercialCode)
            {
                if (!isEngineLinked) unitConfig.CommercialCode = unitDS.CommercialCode;
                if (CalculateToo)
                {
                    unitDS.ClearAndCopyDataButKeepingPumps(ref ke);
                    // Messages left on the cached set from a previous run make this call fail at
                    // once, handing those messages to the caller.
                    if (ke.Messages.Count > 0)
                    {
                        unitDS.Messages = ke.Messages;
                        return false;
                    }
                }
            }
            else
            {
                // A new code makes the caller's structure the cache. oldComCode is cleared here and
                // set only once the code has parsed and its values have loaded, so a code that
                // failed is handled again.
                ke = unitDS;
                oldComCode = string.Empty;
                if (!isEngineLinked)
                    unitConfig.CommercialCode = ke.CommercialCode;
                ke.UnitSize = unitConfig.GetKey("size");
                // A code the engine cannot parse stops here, with ke already pointing at the
                // caller's structure but not cleared.
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }
                ke.ClearData();

                unitVolt = 230;
                nominalVolt = 230;
                // The plumbing key is passed in three of the ten slots; all other selectors are
                // empty strings.
                if (!ke.LoadValues(string.Empty, string.Empty, unitConfig.GetKey("plumbing"), string.Empty, string.Empty, string.Empty, unitConfig.GetKey("plumbing"), string.Empty, unitConfig.GetKey("plumbing"), string.Empty))
                    return false;
                oldComCode = ke.CommercialCode;

                // Recomputed because the size may differ from the one Setup saw.
                HEATING_WATER_DT = getHeatingNominalThermalStep(unitConfig.GetKey("size"));

                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                // Cooling inlet is outlet plus step, e.g. 6.7 + 5.5 = 12.2.
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                // Heating reference wet bulb is taken as one degree below dry bulb, so 8.3 gives
                // 7.3. The inlet is outlet minus step, e.g. 48.9 − 5 = 43.9 with the fallback
                // step.
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // Sizes below "025" get the one-fan drawing, others the two-fan one. The "_SP"
                // suffix is added when the technical space is not empty.
                if (unitConfig.IsSizeLessThan("025"))
                    ke.GeneralData.Dimensions.DrawingName = $"FrontFans_One{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";
                else
                    ke.GeneralData.Dimensions.DrawingName = $"FrontFans_Two{(ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP")}.jpg";

                // Runs once per newly loaded code, after LoadValues has filled the electrical data
                // it adds pump currents to.
                loadPlumbingData();
            }

            if (CalculateToo)
                calcWorkingModes();
            // aggiorno il peso in funzionamento
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
                ke.GeneralData.Weight_working = (int)(ke.GeneralData.Weight_empty + ke.GeneralData.WaterExchanger.Content);
            DCPXon = false;

            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// The operating mode is not used, so cooling and heating get the same keys: the "model"
        /// key and an empty second key. Outside a linked engine this call also sets the engine's
        /// commercial code.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (unitCode == null || unitConfig == null)
                return Tuple.Create(string.Empty, string.Empty);

            if (!isEngineLinked)
            {
                unitConfig.CommercialCode = commercialCode;
                if (unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create(string.Empty, string.Empty);
                }
            }
            string key1 = unitConfig.GetKey("model");
            string key2 = string.Empty;
            return Tuple.Create(key1, key2);
        }

        /// <summary>
        /// Writes the size-dependent heating step into the first control, so the list must hold at
        /// least one item.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercial_code;
            HEATING_WATER_DT = getHeatingNominalThermalStep(unitConfig.GetKey("size"));
            ctrls[0].value = HEATING_WATER_DT;
        }

        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!isEngineLinked)
                unitConfig.CommercialCode = commercialCode;
            // A linked engine keeps its own code; if a different code is asked for, the base
            // envelopes are returned instead of this model's.
            if (unitConfig.CommercialCode != commercialCode)
                return base.GetEnvelopes(commercialCode, mode);
            return loadEnvelopes(mode);
        }

        /// <summary>
        /// Offers models only when both "air_heatpump" and "version-standard" are among the
        /// searched keys. A capacity range is built only for an asked capacity above zero;
        /// otherwise a (0,0) range is passed.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> models = new List<Tuple<string, string>>();
            Tuple<int, int> capacities_c = new Tuple<int, int>(0, 0);
            Tuple<int, int> capacities_h = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_heatpump"))
                return models;
            if (!searchedKeys.Contains("version-standard"))
                return models;

            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
                capacities_c = new Tuple<int, int>(referenceDS.Results.Cooling.Capacity_Asked * (1 - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100), referenceDS.Results.Cooling.Capacity_Asked * (1 + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100));
            if (referenceDS.Results.Heating.Capacity_Asked > 0)
                capacities_h = new Tuple<int, int>(referenceDS.Results.Heating.Capacity_Asked * (1 - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100), referenceDS.Results.Heating.Capacity_Asked * (1 + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100));

            var units = Generic.FindUnitRange(unitCode, null, capacities_c, capacities_h, null);

            if (units == null || units.Rows.Count == 0)
            {
                return models;
            }

            // The chosen option list is changed in place: slot 0 takes each size row and the
            // plumbing slot takes each plumbing option. The other chosen options stay as they are.
            List<string> units_options = unitConfig.GetChosenOptions();
            foreach (System.Data.DataRow r in units.Rows)
            {
                units_options[0] = r["Size"].ToString();
                foreach (string plumb in unitConfig.GetKeyOptionList("plumbing"))
                {
                    units_options[unitConfig.GetKeyIndex("plumbing")] = plumb;
                    if (unitConfig.CheckConfiguration(units_options))
                        models.Add(new Tuple<string, string>(unitConfig.UnitCode, unitConfig.UnitName + string.Join("", units_options.ToArray())));
                }
            }

            return models;
        }

        public override bool hasFanSpeedControl() => true;

        /// <summary>
        /// Returns null until GetUnitData has set ke. The reported figures are those of the last
        /// calculation run.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (ke == null || unitConfig == null)
                return null;

            return Generic.GetTechnicalDocument(language, unitConfig, "model", false, false, false,
                ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(),
                !unitConfig.IsValue("plumbing", "°") ? "plumbing" : null, ke.Results.Cooling.Pumps.Count,
                ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity,
                mSystem_converter);
        }

        /// <summary>
        /// With warningOnly set, or with no data loaded, the list comes back empty.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> elems = new List<baseElement>();

            if (ke == null)
                return elems;

            if (!warningOnly)
            {
                // Element 0 of this diagram is the efficiency ratio used as IPLV; elements 1 to 4
                // fill the four rows below.
                double[] eff = GetEfficiencyData("0", "0");
                // Table is built only when all four part-load efficiencies are non-zero.
                if (eff[1] != 0 && eff[2] != 0 && eff[3] != 0 && eff[4] != 0)
                {
                    FloatingDot floater = new FloatingDot();
                    floater.SetConversions(mSystem_converter);
                    floater.SetLocalization(language);
                    floater.ParseCertifications(ke.Certifications);
                    Table tbl = new Table(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_Title", language));
                    tbl.Margin = new Padding(0, 0, 0, 25);
                    tbl.BorderedRows = true;
                    tbl.ShowHeaderText = true;
                    tbl.Columns.Add(new TableTextColumn("step", 25, StringAlignment.Center));
                    tbl.Columns.Add(new TableTextColumn("air", 25, StringAlignment.Center));
                    tbl.Columns.Add(new TableTextColumn("weight", 25, StringAlignment.Center));
                    tbl.Columns.Add(new TableTextColumn("eer", 25, StringAlignment.Center));
                    tbl.Columns[0].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_LoadSteps", language);
                    tbl.Columns[0].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    // Converting a dummy value only sets floater's unit so its Symbol can label
                    // the column header.
                    floater.Convert(1, FloatingDot.Units.AirTemperature);
                    tbl.Columns[1].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "tempAir", language);
                    tbl.Columns[1].HeaderUnit = floater.Symbol;
                    tbl.Columns[2].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "PartLoad_WeightCoeff", language);
                    tbl.Columns[2].HeaderUnit = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "MSU_Percentage", language);
                    floater.Convert(1, FloatingDot.Units.CoolingCOP_chiller);
                    tbl.Columns[3].HeaderText = Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "EER", language);
                    tbl.Columns[3].HeaderUnit = floater.Symbol;

                    TableRow tbl1 = tbl.NewRow();
                    tbl1[0].Cell.Add("100");
                    // floater keeps the last converted value, so each Convert must come right
                    // before the ToString that prints it.
                    floater.Convert(35, FloatingDot.Units.AirTemperature);
                    tbl1[1].Cell.Add(floater.ToString());
                    tbl1[2].Cell.Add("1");
                    floater.Convert(eff[1], FloatingDot.Units.CoolingCOP_chiller);
                    tbl1[3].Cell.Add(floater.ToString());
                    tbl.Rows.Add(tbl1);
                    TableRow tbl2 = tbl.NewRow();
                    tbl2[0].Cell.Add("75");
                    floater.Convert(26.65, FloatingDot.Units.AirTemperature);
                    tbl2[1].Cell.Add(floater.ToString());
                    tbl2[2].Cell.Add("42");
                    floater.Convert(eff[2], FloatingDot.Units.CoolingCOP_chiller);
                    tbl2[3].Cell.Add(floater.ToString());
                    tbl.Rows.Add(tbl2);
                    TableRow tbl3 = tbl.NewRow();
                    tbl3[0].Cell.Add("50");
                    floater.Convert(18.35, FloatingDot.Units.AirTemperature);
                    tbl3[1].Cell.Add(floater.ToString());
                    tbl3[2].Cell.Add("45");
                    floater.Convert(eff[3], FloatingDot.Units.CoolingCOP_chiller);
                    tbl3[3].Cell.Add(floater.ToString());
                    tbl.Rows.Add(tbl3);
                    TableRow tbl4 = tbl.NewRow();
                    tbl4[0].Cell.Add("25");
                    floater.Convert(12.8, FloatingDot.Units.AirTemperature);
                    tbl4[1].Cell.Add(floater.ToString());
                    tbl4[2].Cell.Add("12");
                    floater.Convert(eff[4], FloatingDot.Units.CoolingCOP_chiller);
                    tbl4[3].Cell.Add(floater.ToString());
                    tbl.Rows.Add(tbl4);
                    elems.Add(tbl);
                }
            }
            return elems;
        }

        #endregion

        #endregion

        #region private methods

        /// <summary>
        /// Both working modes draw on ke's loaded data and this class's reference limits. The
        /// AirToWater run writes its results into ke, and its messages are added to ke's list.
        /// </summary>
        void calcWorkingModes()
        {
            UnitInfo inCooling = new UnitInfo
            {
                Capacity = ke.GeneralData.Cooling.Capacity,
                Power = ke.GeneralData.Cooling.Power,
                Current = ke.GeneralData.Cooling.Current,

                Air_temperature = COOLING_AIR,
                WaterOut_temperature = COOLING_WATER_OUT,
                DT = COOLING_WATER_DT,
                DT_min = COOLING_WATER_DT_MIN,
                DT_max = COOLING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,

                coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity),
                coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed),
                envelopes = loadEnvelopes(Generic.eCalcWhere.Cooling)
            };
            UnitInfo inHeating = new UnitInfo
            {
                Capacity = ke.GeneralData.Heating.Capacity,
                Power = ke.GeneralData.Heating.Power,
                Current = ke.GeneralData.Heating.Current,

                Air_temperature = HEATING_AIR,
                WaterOut_temperature = HEATING_WATER_OUT,
                DT = HEATING_WATER_DT,
                DT_min = HEATING_WATER_DT_MIN,
                DT_max = HEATING_WATER_DT_MAX,
                Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2,
                Qmin = ke.GeneralData.WaterExchanger.MinimumFlow,
                Qmax = ke.GeneralData.WaterExchanger.MaximumFlow,

                coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity),
                coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed),
                envelopes = loadEnvelopes(Generic.eCalcWhere.Heating)
            };
            // Nominal and unit voltage are passed separately, both 230 after a load.
            AirToWater results = new AirToWater(inCooling, null, inHeating, null, nominalVolt, unitVolt, ke.CalculationRule) { SkipStatusOnErrors = SkipStatusOnErrors };
            results.Run(ke);
            ke.Messages.AddRange(results.Messages);
            // IPLV is taken from the efficiency diagram, not from the part-load calculation below.
            ke.GeneralData.Cooling.IPLV = GetEfficiencyRatio();

            // In nominal mode no part-load figures are computed.
            if (CalculationMode == SelectionCalculationMode.Nominal)
                return;
            #region Part load and AHRI
            Tuple<string, string> cool_keys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> heat_keys = PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            if (ke.Results.Cooling.PartLoadData.Count > 0)
            {
                // The first part-load point is overwritten with the full-load capacity and power
                // just calculated before the part-load steps are derived.
                ke.Results.Cooling.PartLoadData[0].Capacity = ke.GeneralData.Cooling.Capacity;
                ke.Results.Cooling.PartLoadData[0].Power = ke.GeneralData.Cooling.Power;
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
                    cool_keys.Item1, cool_keys.Item2,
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
                part_load.Calculate4AHRI(unitCode, unitConfig.GetKey("size"),
                    heat_keys.Item1, heat_keys.Item2,
                    ke.Results.Heating.PartLoadData,
                    ke.GeneralData.WaterExchanger.Kcoefficient2,
                    ke.Results.Heating.Pumps.DeepCopy(),
                    partLoad.OperatingMode.Heating
                    );
            }
            #endregion
        }

        /// <summary>
        /// Keys always come from the cooling call, which returns the same keys for heating too.
        /// Types outside the four cases get NaN as the air temperature.
        /// </summary>
        double[] loadPolyData(Generic.ePolyType unitType)
        {
            var polys = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            double airT;
            switch (unitType)
            {
                case Generic.ePolyType.CoolingCapacity:
                case Generic.ePolyType.CoolingAbsorbed:
                    airT = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;
                case Generic.ePolyType.HeatingCapacity:
                case Generic.ePolyType.HeatingAbsorbed:
                    airT = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;
                default:
                    airT = double.NaN;
                    break;
            }
            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), polys.Item1, polys.Item2,
                unitType,
                0,
                airT,
                0);
        }

        /// <summary>
        /// Does nothing when plumbing is "°", so such units get no pumps and no mismatch message.
        /// </summary>
        void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "°"))
                return;

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating gets its own deep copy so the two modes do not share pump objects.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            foreach (var p in ke.Results.Cooling.Pumps)
            {
                // Each pump current is added only to figures already above zero, so unset values
                // stay zero. E.g. FLA 40 with two pumps of 2.5 becomes 45. Running this twice on
                // one load would add the pumps twice.
                if (ke.GeneralData.Electrics.FLA > 0)
                    ke.GeneralData.Electrics.FLA += p.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.LRA > 0)
                    ke.GeneralData.Electrics.LRA += p.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.MCA > 0)
                    ke.GeneralData.Electrics.MCA += p.MaximumInputCurrent;
                if (ke.GeneralData.Electrics.MOP > 0)
                    ke.GeneralData.Electrics.MOP += p.MaximumInputCurrent;
            }

            // The message is not clearable, so it stays with the result.
            if (!ke.Results.hasPumps())
                ke.Messages.Add(new Generic.CalculationMessage() { message = Generic.eCalcMessages.PumpMissedMatch, Clearable = false });
        }

        /// <summary>
        /// Takes the first value of the size's diagram for curve "50" and rounds it to two
        /// decimals. Any exception, including an empty result, gives 5.
        /// </summary>
        double getHeatingNominalThermalStep(string unit_size)
        {
            try
            {
                return Math.Round(Generic.LoadGenericDiagram(unitCode, unit_size, string.Empty, "50", "")[0], 2);
            }
            catch
            {
                return 5;
            }
        }

        List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            // Envelopes depend only on unit code, size and mode, not on plumbing.
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), string.Empty, operationMode, Generic.eCalcWhere.None);
        }

        double GetEfficiencyRatio() => GetEfficiencyData("0", "0")[0];

        /// <summary>
        /// Reads the efficiency diagram for the current size. GetNotes and the IPLV both use the
        /// "0","0" curve.
        /// </summary>
        double[] GetEfficiencyData(string curve_type, string sp_type) => 
            Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, curve_type, sp_type);

        #endregion

    }
}
