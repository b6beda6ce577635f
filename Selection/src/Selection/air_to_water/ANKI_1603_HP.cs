/*
 * Selects and rates one air-to-water heat pump range. Either Init binds a configuration engine,
 * built from a unit code or supplied already linked, and Setup fixes the temperature limits and
 * defaults. GetUnitData reuses the cached data set ke while the commercial code matches
 * oldComCode; otherwise it reloads base values, drawing, pumps and weights. calcWorkingModes then
 * runs the AirToWater calculation, part-load analysis and IPLV on ke. When isEngineLinked is
 * false, most public methods first write the incoming commercial code into unitConfig, so every
 * later key lookup reads that code.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using zentaVio;
using static PageDocument.Document;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ConfigEngine = Aldenex.Configurator.ConfigEngine;

namespace Selection.air_to_water
{
    class ANKI_1603_HP : _Base
    {
        /// <summary>
        /// Set to 230 only in the reload branch of GetUnitData, then passed to the pump lookup and
        /// to AirToWater; until the first reload it holds 0.
        /// </summary>
        private int unitVolt;
        private int nominalVolt;
        /// <summary>
        /// Checking makes UpdateHeatTBS and UpdateHeatTWout take their limits from the heating
        /// envelopes instead of the fixed Setup limits.
        /// </summary>
        private Generic.eSelectionType selType;
        /// <summary>
        /// Commercial code whose data is currently cached in ke. It is emptied at the start of a
        /// reload and set again only when the reload completes, so a reload that returns early is
        /// retried on the next call.
        /// </summary>
        string oldComCode = string.Empty;

        #region "Public Methods"
        /// <summary>
        /// The ".UE" suffix is stripped only from unitCode, which is used for table lookups, while
        /// the engine is built from the full code. Matches are bound only for Checking selections.
        /// Because isEngineLinked is false, this instance owns the engine's commercial code and
        /// rewrites it on later calls.
        /// </summary>
        public override void Init(string unit_code, Generic.eSelectionType sel_type, string commercial_code)
        {
            this.unitCode = unit_code.Replace(".UE", "");
            this.selType = sel_type;
            this.unitConfig = new ConfigEngine(unit_code);
            this.unitConfig.BindToMatches = sel_type == Generic.eSelectionType.Checking;
            this.unitConfig.CommercialCode = commercial_code;
            this.isEngineLinked = false;

            this.Setup();
        }

        /// <summary>
        /// The engine is shared, so isEngineLinked stops every method here from overwriting its
        /// commercial code. The selection type is inferred in reverse from BindToMatches: true maps
        /// to Checking, false to Evolution.
        /// </summary>
        public override void Init(ConfigEngine engine)
        {
            this.unitCode = engine.UnitCode.Replace(".UE", "");
            this.selType = engine.BindToMatches ? Generic.eSelectionType.Checking : Generic.eSelectionType.Evolution;
            this.unitConfig = engine;
            this.isEngineLinked = true;

            this.Setup();
        }

        /// <summary>
        /// The defaults give the reference conditions used in GetUnitData. Cooling water enters at
        /// 7 + 5 = 12 and leaves at 7. Heating water enters at 45 - 5 = 40 and leaves at 45.
        /// </summary>
        private void Setup()
        {
            part_load = new partLoad();

            COOLING_AIR_MIN = -20;
            COOLING_AIR_MAX = 46;
            COOLING_AIR = 35;

            COOLING_WATER_OUT_MIN = -8;
            COOLING_WATER_OUT_MAX = 20;
            COOLING_WATER_OUT = 7;

            COOLING_WATER_DT_MIN = 3;
            COOLING_WATER_DT_MAX = 10;
            COOLING_WATER_DT = 5;

            HEATING_AIR_MIN = -20;
            HEATING_AIR_MAX = 42;
            HEATING_AIR = 7;

            HEATING_WATER_OUT_MIN = 35;
            HEATING_WATER_OUT_MAX = 60;
            HEATING_WATER_OUT = 45;

            HEATING_WATER_DT_MIN = 3;
            HEATING_WATER_DT_MAX = 10;
            HEATING_WATER_DT = 5;

            this.UnitInfo.Family = UnitInfos.Families.AirCondensed;
            this.UnitInfo.Type = UnitInfos.Types.CoolingAndHeating;
            this.UnitInfo.IsGasReversible = true;
        }

        public override bool GetUnitData(ref sAWchiller unitDS, bool CalculateToo = true)
        {
            // Same code as the cached data: no reload. With CalculateToo the cached ke is copied
            // back into unitDS through ClearAndCopyDataButKeepingPumps, and any messages already
            // in ke stop the call with false before recalculating.
            if (this.oldComCode == unitDS.CommercialCode)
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
                // oldComCode is cleared before anything can fail, so the parsing-error and
                // LoadValues returns below leave the cache marked invalid.
                ke = unitDS;
                this.oldComCode = string.Empty;
                if (!this.isEngineLinked)
                {
                    this.unitConfig.CommercialCode = ke.CommercialCode;
                }
                // The size is read before the parsing error is checked, so UnitSize may be set
                // even when the call returns false.
                ke.UnitSize = this.unitConfig.GetKey("size");

                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return false;
                }

                ke.ClearData();

                ke.rateItaly = this.unitConfig.UnitRateIta;
                ke.rateForeign = this.unitConfig.UnitRateExp;

                unitVolt = 230;
                nominalVolt = 230;

                // The fan group and plumbing keys select the base values, and the plumbing key is
                // passed twice. On failure the cache stays invalid.
                if (!ke.LoadValues("",
                    unitConfig.GetKey("fan_group"),
                    unitConfig.GetKey("plumbing"),
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    unitConfig.GetKey("plumbing"),
                    string.Empty))
                {
                    return false;
                }

                // Heating wet bulb is taken as dry bulb minus one, so with the defaults it is 7
                // and 6.
                ke.GeneralData.Cooling.referenceAirTemperatureDB = COOLING_AIR;
                ke.GeneralData.Cooling.referenceWaterTemperatureIN = COOLING_WATER_OUT + COOLING_WATER_DT;
                ke.GeneralData.Cooling.referenceWaterTemperatureOUT = COOLING_WATER_OUT;

                ke.GeneralData.Heating.referenceAirTemperatureDB = HEATING_AIR;
                ke.GeneralData.Heating.referenceAirTemperatureWB = HEATING_AIR - 1;
                ke.GeneralData.Heating.referenceWaterTemperatureIN = HEATING_WATER_OUT - HEATING_WATER_DT;
                ke.GeneralData.Heating.referenceWaterTemperatureOUT = HEATING_WATER_OUT;

                // ESEER is the first value of the unit's generic diagram, read through
                // GetEfficiencyRatio(0).
                ke.GeneralData.Cooling.ESEER = this.GetEfficiencyRatio(0);

                // Sizes below "025" use the one-fan-row drawing and larger sizes the two-row one.
                // The "_SP" suffix is added when the technical space is not empty.
                if (this.unitConfig.IsSizeLessThan("025"))
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_One{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }
                else
                {
                    ke.GeneralData.Dimensions.DrawingName = string.Format("FrontFans_Two{0}.jpg", ke.GeneralData.Dimensions.IsTechnicalSpaceEmpty() ? "" : "_SP");
                }

                // Must follow LoadValues, because it adds each pump's maximum current onto the FLA
                // and LRA values that LoadValues filled.
                loadPlumbingData();

                // Fan group J zeroes both weights. The working-weight step below runs only when
                // the empty weight is above zero, so J units keep zero weights.
                if (this.unitConfig.IsValue("fan_group", "J"))
                {
                    ke.GeneralData.Weight_empty = 0;
                    ke.GeneralData.Weight_working = 0;
                }
                // Marks the cache valid only after every reload step has succeeded.
                this.oldComCode = unitDS.CommercialCode;
            }

            // Runs on both the cached and the reloaded path, so a repeated call with the same code
            // still recalculates.
            if (CalculateToo)
            {
                this.calcWorkingModes();
            }

            // Working weight is the empty weight plus the exchanger water content, truncated to
            // int. For example, 500 + 12.7 gives 512. It is rebuilt from the empty weight on each
            // call, so repeated calls do not accumulate.
            if (ke.GeneralData.Weight_empty > 0 && ke.GeneralData.WaterExchanger.Content > 0)
            {
                ke.GeneralData.Weight_working = ke.GeneralData.Weight_empty + (int)ke.GeneralData.WaterExchanger.Content;
            }

            // Applied after calcWorkingModes has set DCPXon, so J units never get the DCPX note or
            // the DCPX flags in the technical document.
            if (this.unitConfig.IsValue("fan_group", "J"))
            {
                this.DCPXon = false;
            }

            unitDS = ke;
            return !ke.Messages.HasErrors();
        }

        /// <summary>
        /// The mode argument is not used, so cooling and heating get the same key pair. The second
        /// item is always empty. An empty pair is returned when the instance is not initialised or
        /// when the code fails to parse in the unlinked case.
        /// </summary>
        public override Tuple<string, string> PolynomialSearchKeys(partLoad.OperatingMode mode, string commercialCode)
        {
            if (this.unitCode == null || this.unitConfig == null)
            {
                return Tuple.Create<string, string>(string.Empty, string.Empty);
            }

            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
                if (this.unitConfig.Message.Item3 == ConfigEngine.MessageTypes.ParsingCodeError)
                {
                    return Tuple.Create<string, string>(string.Empty, string.Empty);
                }
            }

            string chkey = this.unitConfig.GetKey("model");
            string vckey = string.Empty;

            return Tuple.Create(chkey, vckey);
        }

        /// <summary>
        /// Expects at least two controls: index 0 is the heating air temperature box and index 1
        /// the heating water outlet box.
        /// </summary>
        public override void UpdateOptions(string commercial_code, List<control_item> ctrls)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercial_code;
            }
            UpdateHeatTBS(ctrls[0]);
            UpdateHeatTWout(ctrls[1]);
        }

        /// <summary>
        /// The unit's own envelopes are returned only when the engine's code equals the requested
        /// one; otherwise the base class handles it. The extra parameters are passed to neither.
        /// </summary>
        public override List<Envelope> GetEnvelopes(string commercialCode, Generic.eCalcWhere mode, params double[] parameters)
        {
            if (!this.isEngineLinked)
            {
                this.unitConfig.CommercialCode = commercialCode;
            }

            if (this.unitConfig.CommercialCode == commercialCode)
            {
                return this.loadEnvelopes(mode);
            }

            return base.GetEnvelopes(commercialCode, mode);
        }

        /// <summary>
        /// Builds every valid code for the sizes in the asked capacity window. It returns nothing
        /// unless the search keys include both the heat pump and the standard version.
        /// </summary>
        public override List<Tuple<string, string>> GetAvailableUnits(List<string> searchedKeys, sAWchiller referenceDS)
        {
            List<Tuple<string, string>> unitList = new List<Tuple<string, string>>();

            DataTable units;
            Tuple<int, int> cool_kW = new Tuple<int, int>(0, 0);
            Tuple<int, int> heat_kW = new Tuple<int, int>(0, 0);

            if (!searchedKeys.Contains("air_heatpump"))
            {
                return unitList;
            }

            if (!searchedKeys.Contains("version-standard"))
            {
                return unitList;
            }

            // The window is the asked capacity plus or minus its tolerance percentage, truncated
            // to int. For example, 100 asked with 10 % gives (90, 110). A capacity not asked
            // leaves (0, 0).
            if (referenceDS.Results.Cooling.Capacity_Asked > 0)
            {
                cool_kW = new Tuple<int, int>(
                   (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0d - referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0d)),
                   (int)(referenceDS.Results.Cooling.Capacity_Asked * (1.0d + referenceDS.Results.Cooling.Capacity_Asked_Tolerance / 100.0d))
                  );
            }

            if (referenceDS.Results.Heating.Capacity_Asked > 0)
            {
                heat_kW = new Tuple<int, int>(
                   (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0d - referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0d)),
                   (int)(referenceDS.Results.Heating.Capacity_Asked * (1.0d + referenceDS.Results.Heating.Capacity_Asked_Tolerance / 100.0d))
                );
            }

            units = Generic.FindUnitRange(this.unitCode, null, cool_kW, heat_kW);
            if (units is null || units.Rows.Count == 0)
            {
                return unitList;
            }

            // The chosen options are edited in place for each combination. Index 0 is overwritten
            // with the row's size, so the size must be the first key. Each accepted combination is
            // concatenated after the unit name.
            List<string> opts = this.unitConfig.GetChosenOptions();
            foreach (DataRow row in units.Rows)
            {
                opts[0] = row["Size"].ToString();

                foreach (string v1 in this.unitConfig.GetKeyOptionList("fan_group"))
                {
                    // Fan option F is never offered in the list, though hasFanSpeedControl still
                    // reports it.
                    if (v1 == "F")
                    {
                        continue;
                    }

                    opts[this.unitConfig.GetKeyIndex("fan_group")] = v1;
                    foreach (string v2 in this.unitConfig.GetKeyOptionList("plumbing"))
                    {
                        opts[this.unitConfig.GetKeyIndex("plumbing")] = v2;
                        if (this.unitConfig.CheckConfiguration(opts))
                        {
                            unitList.Add(new Tuple<string, string>(this.unitConfig.UnitCode, this.unitConfig.UnitName + string.Join("", opts.ToArray())));
                        }
                    }
                }
            }

            return unitList;
        }

        public override bool hasFanSpeedControl()
        {
            return this.unitConfig.IsValue("fan_group", "F") || this.unitConfig.IsValue("fan_group", "J");
        }

        /// <summary>
        /// Returns null until GetUnitData has produced data. DCPXon fills both DCPX flags. The
        /// plumbing key name is passed only when plumbing is not "°", the same value for which
        /// loadPlumbingData loads no pumps.
        /// </summary>
        public override Paragraph[] TechnicalDocument(string language = null)
        {
            if (this.ke == null || this.unitConfig == null)
            {
                return null;
            }

            return Generic.GetTechnicalDocument(language, this.unitConfig, "model", this.DCPXon, this.DCPXon, false,
                             ke.Results.Cooling.Capacity, ke.Results.Cooling.AirExchanger.DryTemperature, ke.Results.Cooling.WaterExchanger.InletTemperature, ke.Results.Cooling.WaterExchanger.OutletTemperature,
                             ke.Results.Heating.Capacity, ke.Results.Heating.AirExchanger.DryTemperature, ke.Results.Heating.AirExchanger.WetTemperature, ke.Results.Heating.WaterExchanger.InletTemperature, ke.Results.Heating.WaterExchanger.OutletTemperature,
                             ke.GeneralData.CoolingCircuit.CircuitNumber, ke.GeneralData.CoolingCircuit.CompressorNumber, ke.GeneralData.Cooling.AirExchanger.Number, ke.GeneralData.WaterExchanger.Connections(), (unitConfig.IsValue("plumbing", "°") ? null : "plumbing"), ke.Results.Cooling.Pumps.Count,
                             ke.GeneralData.WaterExchanger.HydroKit.ExpansionNumber, ke.GeneralData.WaterExchanger.HydroKit.ExpansionCapacity, ke.GeneralData.WaterExchanger.HydroKit.TankNumber, ke.GeneralData.WaterExchanger.HydroKit.TankCapacity, this.mSystem_converter);
        }

        /// <summary>
        /// The only note produced is the DCPX accessory warning, and only when warningOnly is true
        /// and the last calculation turned DCP on. With no data yet the list is empty.
        /// </summary>
        public override List<baseElement> GetNotes(bool warningOnly, string language = null)
        {
            List<baseElement> note = new List<baseElement>();

            if (ke == null)
            {
                return note;
            }

            if (warningOnly && this.DCPXon)
            {
                note.Add(new FormattedText(string.Format(Generic.GetLocalizedString(Generic.ResourceManagers.Selection, "note_accessoryNeeded", language), "DCPX")));
            }
            return note;
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// The value is rounded to 5 decimals before the range test, so tiny float noise does not
        /// reset it. In Checking mode the limits are the widest X extent of all heating envelopes.
        /// For example, envelopes spanning -15..40 and -20..35 give -20..40, and an entry of 41 is
        /// reset to the default 7.
        /// </summary>
        private void UpdateHeatTBS(control_item tbox)
        {
            double min = HEATING_AIR_MIN;
            double max = HEATING_AIR_MAX;
            double std = HEATING_AIR;

            double kw = Math.Round(tbox.value, 5);

            if (this.selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
                min = envelopes.Min(envelope => envelope.MinX());
                max = envelopes.Max(envelope => envelope.MaxX());
            }

            if (kw < min | kw > max)
            {
                tbox.value = std;
            }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Same scheme as UpdateHeatTBS, but for the heating water outlet, using the envelopes' Y
        /// extent and defaulting to 45.
        /// </summary>
        private void UpdateHeatTWout(control_item tbox)
        {
            double min = HEATING_WATER_OUT_MIN;
            double max = HEATING_WATER_OUT_MAX;
            double std = HEATING_WATER_OUT;

            double value = Math.Round(tbox.value, 5);

            if (this.selType == Generic.eSelectionType.Checking)
            {
                List<Envelope> envelopes = loadEnvelopes(Generic.eCalcWhere.Heating);
                min = envelopes.Min(envelope => envelope.MinY());
                max = envelopes.Max(envelope => envelope.MaxY());
            }

            if (value < min | value > max)
            {
                tbox.value = std;
            }

            tbox.minimum_value = min;
            tbox.maximum_value = max;
        }

        /// <summary>
        /// Fills cooling and heating inputs from the loaded general data and the Setup defaults,
        /// runs AirToWater on ke, then adds part-load data and IPLV unless only base data is
        /// wanted. A buffer volume of 1.0 is passed to every part-load step.
        /// </summary>
        private void calcWorkingModes()
        {
            double BufferVol = 1.0d;
            AirToWater AWObj;
            AirToWater.UnitInfo cold = new AirToWater.UnitInfo();
            AirToWater.UnitInfo hot = new AirToWater.UnitInfo();

            cold.Capacity = ke.GeneralData.Cooling.Capacity;
            cold.Power = ke.GeneralData.Cooling.Power;
            cold.Current = ke.GeneralData.Cooling.Current;
            cold.Air_temperature = COOLING_AIR;
            cold.WaterOut_temperature = COOLING_WATER_OUT;
            cold.DT = COOLING_WATER_DT;
            cold.DT_min = COOLING_WATER_DT_MIN;
            cold.DT_max = COOLING_WATER_DT_MAX;
            cold.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient;
            cold.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            cold.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            // DCP set point for cooling is 20. Heating uses 15 for sizes 045 and 080 and 20
            // otherwise.
            cold.DCPsetpoint = 20.0d;

            // Polynomials read the air dry temperature currently in ke.Results, so they depend on
            // what LoadValues or the previous run left there.
            cold.coeff_capacity = loadPolyData(Generic.ePolyType.CoolingCapacity);
            cold.coeff_power = loadPolyData(Generic.ePolyType.CoolingAbsorbed);

            cold.envelopes = this.loadEnvelopes(Generic.eCalcWhere.Cooling);

            hot.Capacity = ke.GeneralData.Heating.Capacity;
            hot.Power = ke.GeneralData.Heating.Power;
            hot.Current = ke.GeneralData.Heating.Current;
            hot.Air_temperature = HEATING_AIR;

            if (this.unitConfig.GetKey("size") == "045" || this.unitConfig.GetKey("size") == "080")
            {
                hot.DCPsetpoint = 15;
            }
            else
            {
                hot.DCPsetpoint = 20;
            }
            hot.WaterOut_temperature = HEATING_WATER_OUT;
            hot.DT = HEATING_WATER_DT;
            hot.DT_min = HEATING_WATER_DT_MIN;
            hot.DT_max = HEATING_WATER_DT_MAX;
            // Heating uses the second exchanger coefficient, at full load and at part load below.
            hot.Kcoefficient = ke.GeneralData.WaterExchanger.Kcoefficient2;
            hot.Qmin = ke.GeneralData.WaterExchanger.MinimumFlow;
            hot.Qmax = ke.GeneralData.WaterExchanger.MaximumFlow;

            hot.coeff_capacity = loadPolyData(Generic.ePolyType.HeatingCapacity);
            hot.coeff_power = loadPolyData(Generic.ePolyType.HeatingAbsorbed);

            hot.envelopes = this.loadEnvelopes(Generic.eCalcWhere.Heating);

            // The two null arguments leave the second cooling and heating inputs empty. The result
            // sets DCPXon, and its messages are appended to ke's.
            AWObj = new AirToWater(cold, null, hot, null, this.nominalVolt, this.unitVolt, this.ke.CalculationRule);
            AWObj.SkipStatusOnErrors = this.SkipStatusOnErrors;
            AWObj.Run(ke);
            this.DCPXon = AWObj.IsDCPactive;
            ke.Messages.AddRange(AWObj.Messages);

            // BaseData mode stops here, skipping the energy analysis, part-load and IPLV steps.
            if (this.CalculationMode == SelectionCalculationMode.BaseData)
            {
                return;
            }

            Tuple<string, string> cool = this.PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);
            Tuple<string, string> heat = this.PolynomialSearchKeys(partLoad.OperatingMode.Heating, unitConfig.CommercialCode);

            // Energy analysis runs only when the full-load result is valid and part-load data
            // exists for this size and key pair.
            if (ke.Results.Cooling.Status && partLoad.CanPartload(
                                                unitCode, unitConfig.GetKey("size"), cool.Item1, cool.Item2,
                                                partLoad.OperatingMode.Cooling))
            {
                AWObj.Calculate_Cooling_EnergyAnalysis(ref ke, unitCode, cool.Item1, cool.Item2,
                    COOLING_WATER_DT, BufferVol, double.NaN);
            }

            if (ke.Results.Heating.Status && partLoad.CanPartload(
                                                unitCode, unitConfig.GetKey("size"), heat.Item1, heat.Item2,
                                                partLoad.OperatingMode.Heating))
            {
                AWObj.Calculate_Heating_EnergyAnalysis(ref ke, unitCode, heat.Item1, heat.Item2,
                    HEATING_WATER_DT, BufferVol, partLoad.OperatingMode.Heating);
            }


            // If the first part-load point has no water DT, it takes the full-load flow before
            // Calculate. After Calculate a 100 % point is overwritten with the full-load results,
            // so that row matches the main rating exactly.
            if (ke.Results.Cooling.PartLoadData.Count > 0 && ke.Results.Cooling.Status)
            {
                if (ke.Results.Cooling.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Cooling.PartLoadData[0].WaterFlow = ke.Results.Cooling.WaterExchanger.Flow;
                }
                part_load.Calculate(
                    unitCode, unitConfig.GetKey("size"), cool.Item1, cool.Item2,
                    ke.Results.Cooling.PartLoadData,
                    ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient, BufferVol,
                    ObjectExtensions.DeepCopy(ke.Results.Cooling.Pumps), partLoad.OperatingMode.Cooling,
                    ke.CalculationRule);
                if (ke.Results.Cooling.PartLoadData[0].Load == 100)
                {
                    ke.Results.Cooling.PartLoadData[0].Capacity = ke.Results.Cooling.Capacity;
                    ke.Results.Cooling.PartLoadData[0].Power = ke.Results.Cooling.Power;
                    ke.Results.Cooling.PartLoadData[0].EER = ke.Results.Cooling.COP();
                }
            }
            if (ke.Results.Heating.PartLoadData.Count > 0 && ke.Results.Heating.Status)
            {
                if (ke.Results.Heating.PartLoadData[0].WaterDT == 0)
                {
                    ke.Results.Heating.PartLoadData[0].WaterFlow = ke.Results.Heating.WaterExchanger.Flow;
                }
                // Heating part load uses Kcoefficient2, matching the full-load heating input. The
                // pump list is deep-copied so part-load work cannot change the result's pumps.
                part_load.Calculate(
                    unitCode, unitConfig.GetKey("size"), heat.Item1, heat.Item2,
                    ke.Results.Heating.PartLoadData,
                    ke.GeneralData.Heating.Capacity, ke.GeneralData.Heating.Power, HEATING_WATER_DT,
                    ke.GeneralData.WaterExchanger.Kcoefficient2, BufferVol,
                    ObjectExtensions.DeepCopy(ke.Results.Heating.Pumps), partLoad.OperatingMode.Heating,
                    ke.CalculationRule);
                if (ke.Results.Heating.PartLoadData[0].Load == 100)
                {
                    ke.Results.Heating.PartLoadData[0].Capacity = ke.Results.Heating.Capacity;
                    ke.Results.Heating.PartLoadData[0].Power = ke.Results.Heating.Power;
                    ke.Results.Heating.PartLoadData[0].EER = ke.Results.Heating.COP();
                }
            }

            // IPLV uses the cooling keys and is computed whatever the cooling status, with the 50
            // Hz AHRI rule.
            ke.GeneralData.Cooling.IPLV = part_load.IPLV(
                unitCode, unitConfig.GetKey("size"), cool.Item1, cool.Item2,
                ke.GeneralData.Cooling.Capacity, ke.GeneralData.Cooling.Power, COOLING_WATER_DT,
                ke.GeneralData.WaterExchanger.Kcoefficient,
                ObjectExtensions.DeepCopy(ke.Results.Cooling.Pumps),
                Generic.AHRI_RULE_FOR_50HZ);
        }

        /// <summary>
        /// Always looks up with the cooling key pair, which is the same for heating. Types outside
        /// the four handled pass NaN as the air temperature.
        /// </summary>
        private double[] loadPolyData(Generic.ePolyType unitType)
        {
            double DBTair;
            Tuple<string, string> model = PolynomialSearchKeys(partLoad.OperatingMode.Cooling, unitConfig.CommercialCode);

            switch (unitType)
            {
                case Generic.ePolyType.CoolingAbsorbed:
                case Generic.ePolyType.CoolingCapacity:
                    DBTair = ke.Results.Cooling.AirExchanger.DryTemperature;
                    break;

                case Generic.ePolyType.HeatingAbsorbed:
                case Generic.ePolyType.HeatingCapacity:
                    DBTair = ke.Results.Heating.AirExchanger.DryTemperature;
                    break;

                default:
                    DBTair = double.NaN;
                    break;
            }

            return Generic.LoadPolynomial(unitCode, unitConfig.GetKey("size"), model.Item1, model.Item2, unitType, 0, DBTair);
        }

        /// <summary>
        /// Plumbing "°" means no pumps are loaded and no pump message is added.
        /// </summary>
        private void loadPlumbingData()
        {
            if (unitConfig.IsValue("plumbing", "°"))
            {
                return;
            }

            ke.Results.Cooling.Pumps = Generic.LoadPumpList(unitCode, unitConfig.GetKey("size"), null, null, unitConfig.GetKey("plumbing"), unitVolt);
            // Heating gets its own deep copy so heating calculations cannot alter the cooling pump
            // objects.
            ke.Results.Heating.Pumps = ke.Results.Cooling.Pumps.DeepCopy();

            foreach (pumpData pmp in ke.Results.Cooling.Pumps)
            {
                // Pump current is added only to FLA or LRA values that are already positive, so a
                // missing rating stays zero. For example, FLA 40 with pumps of 2 and 3 gives 45.
                if (ke.GeneralData.Electrics.FLA > 0)
                {
                    ke.GeneralData.Electrics.FLA += pmp.MaximumInputCurrent;
                }
                if (ke.GeneralData.Electrics.LRA > 0)
                {
                    ke.GeneralData.Electrics.LRA += pmp.MaximumInputCurrent;
                }
            }

            // A configuration that expects pumps but finds none gets a non-clearable mismatch
            // message, which makes GetUnitData return false.
            if (!ke.Results.hasPumps())
            {
                ke.Messages.Add(new Generic.CalculationMessage()
                {
                    message = Generic.eCalcMessages.PumpMissedMatch,
                    Clearable = false
                });
            }
        }

        /// <summary>
        /// Envelopes are keyed by size and fan group, so the same size can have different limits
        /// per fan option.
        /// </summary>
        private List<Envelope> loadEnvelopes(Generic.eCalcWhere operationMode)
        {
            return Generic.LoadEnvelopes(unitCode, unitConfig.GetKey("size"), unitConfig.GetKey("fan_group"), operationMode);

        }

        /// <summary>
        /// type indexes directly into the loaded diagram values; only index 0 is used, for ESEER.
        /// </summary>
        private double GetEfficiencyRatio(int type)
        {
            double[] values = Generic.LoadGenericDiagram(unitCode, unitConfig.GetKey("size"), string.Empty, "0", "0");
            return values[type];
        }
        #endregion
    }
}
